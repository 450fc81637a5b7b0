/*
 * Carries the outcome of one task run: status, message, data, timeout flag, task definition,
 * scheduled flag and run date.
 */
using ServerZeroCore.Global;
using System;

namespace ServerZeroCore.EntityObjects
{
    public class CLS_TaskResult_Info
    {
        /// <summary>
        /// Each instance gets a new Guid at construction, and the private setter keeps it fixed
        /// from outside.
        /// </summary>
        public Guid Id { get; private set; } = Guid.NewGuid();
        public Enumeradores.eTaskStatus Status { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
        public bool TimeOut { get; set; }
        public CLS_Task_Info TaskInfo { get; set; }
        public bool HasScheduled { get; set; }
        public DateTime ExecutionDate { get; set; } 
    }
}
