/*
 * Plain data record for one task-execution log entry: which execution, scheduled task and task it
 * belongs to, how and when it ran, its outcome and attempt number.
 */
using System;

namespace ServerZeroCore.EntityObjects
{
    /// <summary>
    /// Entrada de la bitácora de ejecución de tareas.
    /// </summary>
    public class CLS_Bitacora_Info
    {
        public string ExecutionKey { get; set; }
        public string ScheduledTaskKey { get; set; }
        public string Periodicity { get; set; }
        public string ExecutingMode { get; set; }
        public string TaskKey { get; set; }
        public string TaskType { get; set; }
        public string Description { get; set; }
        public DateTime ExecutionDate { get; set; }
        public string Status { get; set; }
        public int StatusId { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public int AttemptNumber { get; set; }
        /// <summary>
        /// Typed as object, so it can hold any result value, or null.
        /// </summary>
        public object Data { get; set; }
    }
}
