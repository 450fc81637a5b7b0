using System;

namespace ServerZeroCore.EntityObjects
{
    /// <summary>
    /// Estado de ejecución de una tarea programada, guardado por CLS_Execution_BAL.
    /// </summary>
    public class CLS_Execution_Info
    {
        public string ScheduledTaskKey { get; set; }
        public bool IsTimeToExecute { get; set; }
        public bool Executing { get; set; }
        public bool HasLastExecution { get; set; }
        public DateTime LastExecution { get; set; }
        public DateTime LastExecutionEndDate { get; set; }
        /// <summary>
        /// Ejecuciones fallidas seguidas (la tarea de ejecución la pone en 0 al terminar bien).
        /// </summary>
        public int CurrentAttempt { get; set; }
        /// <summary>
        /// Reintentos hechos desde la última ejecución programada.
        /// </summary>
        public int RetryNumber { get; set; }
        /// <summary>
        /// Ejecuciones correctas.
        /// </summary>
        public int Ocurrences { get; set; }
        public string LastExecutionKey { get; set; }
    }
}
