using ServerZeroCore.Global;
using System;

namespace ServerZeroCore.EntityObjects
{
    /// <summary>
    /// Tarea que se ejecuta cuando la tarea programada (o el elemento de la lista TaskListItemKey)
    /// termina con el estatus Condition.
    /// </summary>
    public class CLS_ConditionalTask_Info : ICloneable
    {
        public string Key { get; set; }
        public string ScheduledTaskKey { get; set; }
        public string ConditionalTaskKey { get; set; }
        public string TaskListItemKey { get; set; }
        public Enumeradores.eTaskStatus Condition { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
