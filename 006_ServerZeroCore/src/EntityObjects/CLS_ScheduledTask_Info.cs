/*
 * Describes when and how a scheduled task runs: the task key it points to, its periodicity, start
 * date and time, weekday, month-day and monthly rules, retry and monitor settings, and any
 * conditional tasks. Numeric settings are clamped to a floor in both setter and getter, and the
 * array properties never return null. Clone yields a copy whose conditional-task list holds cloned
 * entries.
 */
using ServerZeroCore.Global;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerZeroCore.EntityObjects
{
    public class CLS_ScheduledTask_Info : ICloneable
    {
        public class FieldName
        {
            public const string Id = "NUM_DOC";
            public const string Key = "Key";
            public const string TaskKey = "TaskKey";
            public const string Periodicity = "Periodicity";
            public const string Frequency = "Frequency";
            public const string Ocurrences = "Ocurrences";
            public const string Date = "Date";
            public const string Time = "Time";
            public const string Retries = "Retries";
            public const string RetryTime = "RetryTime";
            public const string MonitorTime = "MonitorTime";
            public const string DaysOfWeek = "DaysOfWeek";
            public const string DaysOfMonth = "DaysOfMonth";
            public const string MonthRule = "MonthRule";
            public const string Enabled = "Enabled";
        }

        /// <summary>
        /// Backing arrays start empty, and the properties below swap any null for a fresh empty
        /// array on both set and get.
        /// </summary>
        private DayOfWeek[] m_DaysOfWeek = new DayOfWeek[0];
        private int[] m_DaysOfMonth = new int[0];

        public int Id { get; set; }
        public string Key { get; set; }
        public string TaskKey { get; set; }
        public bool Enabled { get; set; } = true;
        public Enumeradores.ePeriodicidad Periodicity { get; set; } = Enumeradores.ePeriodicidad.DIARIO;
        /// <summary>
        /// Both defaults are read when the object is built: Date is today at midnight, and Time is
        /// the full current date and time.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.Now.Date;
        public DateTime Time { get; set; } = DateTime.Now;
        public DayOfWeek[] DaysOfWeek
        {
            get { return m_DaysOfWeek == null ? new DayOfWeek[0] : m_DaysOfWeek; }
            set { m_DaysOfWeek = value == null ? new DayOfWeek[0] : value; }
        }
        public int[] DaysOfMonth
        {
            get { return m_DaysOfMonth == null ? new int[0] : m_DaysOfMonth; }
            set { m_DaysOfMonth = value == null ? new int[0] : value; }
        }
        public Enumeradores.eReglasMensuales MonthRule { get; set; }
        public List<CLS_ConditionalTask_Info> ConditionalTasks { get; set; }
        
        /// <summary>
        /// Frequency and the numeric settings below clamp on set and get: Frequency, RetryTime and
        /// MonitorTime to at least 1, and Ocurrences and Retries to at least 0. For example,
        /// setting Frequency to 0 stores 1, and setting Retries to -5 stores 0.
        /// </summary>
        private int m_Frequency = 1;
        public int Frequency
        {
            get { return m_Frequency < 1 ? 1 : m_Frequency; }
            set { m_Frequency = value < 1 ? 1 : value; }
        }
        private int m_Ocurrences = 0;
        public int Ocurrences
        {
            get { return m_Ocurrences < 0 ? 0 : m_Ocurrences; }
            set { m_Ocurrences = value < 0 ? 0 : value; }
        }
        private int m_Retries = 3;
        public int Retries
        {
            get { return m_Retries < 0 ? 0 : m_Retries; }
            set { m_Retries = value < 0 ? 0 : value; }
        }
        private int m_RetryTime = 15;
        public int RetryTime
        {
            get { return m_RetryTime < 1 ? 1 : m_RetryTime; }
            set { m_RetryTime = value < 1 ? 1 : value; }
        }
        private int m_MonitorTime = 1;
        public int MonitorTime
        {
            get { return m_MonitorTime < 1 ? 1 : m_MonitorTime; }
            set { m_MonitorTime = value < 1 ? 1 : value; }
        }

        public object Clone()
        {
            // MemberwiseClone copies fields shallowly, so the DaysOfWeek and DaysOfMonth arrays
            // stay shared with the original; only ConditionalTasks is rebuilt, and a null list
            // stays null.
            var obj = this.MemberwiseClone() as CLS_ScheduledTask_Info;
            if (obj.ConditionalTasks != null)
                obj.ConditionalTasks = obj.ConditionalTasks.Select(x => x.Clone() as CLS_ConditionalTask_Info).ToList();
            return obj;
        }
    }
}
