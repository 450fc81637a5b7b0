/*
 * Decides when each scheduled task is due and keeps its execution state. IsTimeToExecuteTask loads
 * the state through GetExecution (first from the cache, else from the JSON file), asks
 * GetLastScheduledDate for the latest scheduled moment, and sets IsTimeToExecute and RetryNumber
 * on the cached object it returns. SaveFile puts an updated state into the cache and its file, and
 * RemoveOld prunes states of tasks gone from the configuration. Because callers receive the cached
 * instance itself, their changes are visible to later checks even before SaveFile. Errors are
 * rethrown with the method name and only the original message.
 */
using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.DataLayer;
using ServerZeroCore.EntityObjects;
using ServerZeroCore.Global;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Reglas del calendario de las tareas programadas y su estado de ejecución, guardado en
    /// CONFIG/EXECUTION/&lt;ScheduledTaskKey&gt;.json. One instance is shared by the monitor and the
    /// task threads, so every access goes through one lock.
    /// </summary>
    public class CLS_Execution_BAL
    {
        #region Propiedades
        /// <summary>
        /// Changing this does not reload states already cached; only files read or written
        /// afterwards use the new folder.
        /// </summary>
        public string ExecutionPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CONFIG", "EXECUTION");

        /// <summary>
        /// Keys are compared ignoring case, so keys that differ only in casing share one entry.
        /// Entries are loaded lazily by GetExecution.
        /// </summary>
        private readonly Dictionary<string, CLS_Execution_Info> Executions = new Dictionary<string, CLS_Execution_Info>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards both the dictionary and the JSON files.
        /// </summary>
        private readonly object ExecutionsLock = new object();
        #endregion

        #region Calendario
        /// <summary>
        /// Uses local DateTime.Now, so schedule times are compared in local time.
        /// </summary>
        public CLS_Execution_Info IsTimeToExecuteTask(CLS_ScheduledTask_Info ScheduledTaskInfo)
        {
            return IsTimeToExecuteTask(ScheduledTaskInfo, DateTime.Now);
        }

        /// <summary>
        /// Due when not already running, the occurrence limit (Ocurrences, 0 = none) is not reached,
        /// and either a scheduled date has come since the last execution, or the last execution
        /// failed and RetryTime minutes have passed since it ended, up to Retries retries per
        /// scheduled date.
        /// </summary>
        public CLS_Execution_Info IsTimeToExecuteTask(CLS_ScheduledTask_Info ScheduledTaskInfo, DateTime Now)
        {
            try
            {
                lock (ExecutionsLock)
                {
                    // This is the cached object itself, so the flags set below are seen by every
                    // holder of it.
                    CLS_Execution_Info ExecutionInfo = GetExecution(ScheduledTaskInfo.Key);
                    // Reset on every check so a true left over from an earlier call is never
                    // returned.
                    ExecutionInfo.IsTimeToExecute = false;

                    // While Executing is set the task is never due, so runs do not overlap.
                    if (ExecutionInfo.Executing
                        || (ScheduledTaskInfo.Ocurrences > 0 && ExecutionInfo.Ocurrences >= ScheduledTaskInfo.Ocurrences))
                    {
                        return ExecutionInfo;
                    }

                    DateTime? LastScheduledDate = GetLastScheduledDate(ScheduledTaskInfo, Now);
                    // Example: a daily task at 10:00 last ran at 10:00:05 the previous day, and
                    // Now is 10:01. The last scheduled date is today at 10:00, which is later than
                    // the last execution, so the task is due. Once a run at 10:01 is recorded, it
                    // stays not due until the next day's 10:00.
                    if (LastScheduledDate.HasValue
                        && (!ExecutionInfo.HasLastExecution || ExecutionInfo.LastExecution < LastScheduledDate.Value))
                    {
                        ExecutionInfo.IsTimeToExecute = true;
                        // A new scheduled date starts a fresh retry count.
                        ExecutionInfo.RetryNumber = 0;
                    }
                    else if (ExecutionInfo.CurrentAttempt > 0
                        && ExecutionInfo.RetryNumber < ScheduledTaskInfo.Retries
                        && Now >= ExecutionInfo.LastExecutionEndDate.AddMinutes(ScheduledTaskInfo.RetryTime))
                    {
                        ExecutionInfo.IsTimeToExecute = true;
                        // Counted when the retry is granted, not when it ends. With Retries 3 and
                        // RetryTime 5, each retry comes at least 5 minutes after the recorded end
                        // and RetryNumber goes 1, 2, 3. After that, only the next scheduled date
                        // makes the task due.
                        ExecutionInfo.RetryNumber++;
                    }

                    return ExecutionInfo;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("IsTimeToExecuteTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The latest scheduled date at or before Now, counting from Date + Time; null when none has
        /// come yet. Frequency counts days (DIARIO), weeks from the week of the start, Sunday first
        /// (SEMANAL), or months from the month of the start (MENSUAL). With no days selected, the
        /// start's day of week or day of month is used.
        /// </summary>
        public DateTime? GetLastScheduledDate(CLS_ScheduledTask_Info ScheduledTaskInfo, DateTime Now)
        {
            // Only the time of day of Time and the date part of Date are used.
            TimeSpan Time = ScheduledTaskInfo.Time.TimeOfDay;
            DateTime Start = ScheduledTaskInfo.Date.Date + Time;
            int Frequency = ScheduledTaskInfo.Frequency;
            // Before the first start nothing is due, so every case below can assume Now is at or
            // after Start.
            if (Now < Start)
            {
                return null;
            }

            switch (ScheduledTaskInfo.Periodicity)
            {
                case Enumeradores.ePeriodicidad.UNA_VEZ:
                    // A one-off task keeps reporting Start; the LastExecution comparison in
                    // IsTimeToExecuteTask keeps it from rerunning.
                    return Start;

                case Enumeradores.ePeriodicidad.MONITOREO:
                    // Rounds the elapsed minutes down to a multiple of MonitorTime, which must be
                    // positive. Example: MonitorTime 15 and Now 47 minutes after Start give Start
                    // plus 45 minutes.
                    return Start.AddMinutes(Math.Floor((Now - Start).TotalMinutes / ScheduledTaskInfo.MonitorTime) * ScheduledTaskInfo.MonitorTime);

                case Enumeradores.ePeriodicidad.DIARIO:
                    {
                        int Days = (Now.Date - Start.Date).Days;
                        // Rounds the day count down to a multiple of Frequency, which must be at
                        // least 1. Example: Frequency 3 with a start at 10:00 on day 0. At 09:00
                        // on day 7, Days is 7 and the candidate is day 6 at 10:00, which is
                        // returned. At 09:00 on day 6, the candidate day 6 at 10:00 is still
                        // ahead, so day 3 at 10:00 is returned instead.
                        DateTime Scheduled = Start.AddDays(Days - Days % Frequency);
                        // The earlier candidate gives null when it falls before Start.
                        return Scheduled <= Now ? Scheduled : Scheduled.AddDays(-Frequency) >= Start ? Scheduled.AddDays(-Frequency) : (DateTime?)null;
                    }

                case Enumeradores.ePeriodicidad.SEMANAL:
                    {
                        // With no days selected, the task runs on the start's weekday.
                        DayOfWeek[] DaysOfWeek = ScheduledTaskInfo.DaysOfWeek.Length > 0 ? ScheduledTaskInfo.DaysOfWeek : new DayOfWeek[] { Start.DayOfWeek };
                        // The Sunday of the start's week; weeks are counted from it, so the
                        // start's own week is week 0.
                        DateTime FirstWeek = Start.Date.AddDays(-(int)Start.DayOfWeek);
                        // Walks back one day at a time from today to the start date, so the first
                        // match is the latest one. With no match, the loop covers every day since
                        // Start.
                        for (DateTime Day = Now.Date; Day >= Start.Date; Day = Day.AddDays(-1))
                        {
                            DateTime Scheduled = Day + Time;
                            // Example: Frequency 2, weekly on Wednesday. Wednesdays in weeks 0, 2
                            // and 4 qualify, and those in odd weeks are skipped. Scheduled <= Now
                            // drops today when its time has not come yet, and Scheduled >= Start
                            // drops days of week 0 before the start.
                            if ((Day - FirstWeek).Days / 7 % Frequency == 0 && DaysOfWeek.Contains(Day.DayOfWeek) && Scheduled <= Now && Scheduled >= Start)
                            {
                                return Scheduled;
                            }
                        }
                        return null;
                    }

                case Enumeradores.ePeriodicidad.MENSUAL:
                    {
                        // With no days selected, the start's day of the month is used.
                        int[] DaysOfMonth = ScheduledTaskInfo.DaysOfMonth.Length > 0 ? ScheduledTaskInfo.DaysOfMonth : new int[] { Start.Day };
                        DateTime FirstMonth = new DateTime(Start.Year, Start.Month, 1);
                        for (DateTime Month = new DateTime(Now.Year, Now.Month, 1); Month >= FirstMonth; Month = Month.AddMonths(-1))
                        {
                            // Only every Frequency-th month counted from the start's month
                            // qualifies; with Frequency 3, months 0, 3 and 6 after the start month
                            // do.
                            if (((Month.Year - FirstMonth.Year) * 12 + Month.Month - FirstMonth.Month) % Frequency != 0)
                            {
                                continue;
                            }
                            int LastDay = DateTime.DaysInMonth(Month.Year, Month.Month);
                            // Days past the month's end are moved to its last day under
                            // AJUSTAR_AL_ULTIMO_DIA and dropped otherwise. Example: day 31 in a
                            // 30-day month becomes 30, or is skipped, in which case that month may
                            // have no date from that entry.
                            IEnumerable<int> Days = DaysOfMonth
                                .Select(x => x > LastDay && ScheduledTaskInfo.MonthRule == Enumeradores.eReglasMensuales.AJUSTAR_AL_ULTIMO_DIA ? LastDay : x)
                                .Where(x => x <= LastDay);
                            // Latest day first, so the first date at or before Now is the latest
                            // in the month; an earlier month is tried only when none fits.
                            foreach (int Day in Days.OrderByDescending(x => x))
                            {
                                // Day 1 maps to the first of the month.
                                DateTime Scheduled = Month.AddDays(Day - 1) + Time;
                                if (Scheduled <= Now && Scheduled >= Start)
                                {
                                    return Scheduled;
                                }
                            }
                        }
                        return null;
                    }

                default:
                    // Any other periodicity never has a scheduled date, so only the retry branch
                    // can make such a task due.
                    return null;
            }
        }
        #endregion

        #region Estado de ejecución
        public void SaveFile(CLS_Execution_Info ExecutionInfo)
        {
            try
            {
                lock (ExecutionsLock)
                {
                    // The cache is updated before the write, so a failed write still leaves the
                    // new state in memory.
                    Executions[ExecutionInfo.ScheduledTaskKey] = ExecutionInfo;
                    if (!Directory.Exists(ExecutionPath))
                    {
                        Directory.CreateDirectory(ExecutionPath);
                    }
                    // The file is named after the key, which is how GetExecution and RemoveOld
                    // find it.
                    Funciones.FileWriteAllText(GetExecutionFile(ExecutionInfo.ScheduledTaskKey), CLS_Json.SerializeObject(ExecutionInfo), 10000);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SaveFile: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Drops the state of scheduled tasks that are no longer in the configuration.
        /// </summary>
        public void RemoveOld(DS_Configuration.ScheduledTaskDataTable ScheduledTaskTable)
        {
            try
            {
                lock (ExecutionsLock)
                {
                    // Keys from the configuration, compared ignoring case like the cache.
                    HashSet<string> Keys = new HashSet<string>(ScheduledTaskTable.Select(x => x.Key), StringComparer.OrdinalIgnoreCase);
                    // ToList copies the matching keys first, because removing entries while
                    // enumerating the dictionary's Keys would throw.
                    foreach (string Key in Executions.Keys.Where(x => !Keys.Contains(x)).ToList())
                    {
                        Executions.Remove(Key);
                    }
                    if (Directory.Exists(ExecutionPath))
                    {
                        // Any .json file in the folder whose name without extension is not a
                        // current key is deleted, whether or not SaveFile wrote it.
                        foreach (string File in Directory.GetFiles(ExecutionPath, "*.json").Where(x => !Keys.Contains(Path.GetFileNameWithoutExtension(x))))
                        {
                            System.IO.File.Delete(File);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("RemoveOld: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The saved state, or a new one. A saved Executing flag belongs to a run of an earlier
        /// process, which is over, so it is cleared when the file is read.
        /// </summary>
        private CLS_Execution_Info GetExecution(string ScheduledTaskKey)
        {
            // Called only from inside ExecutionsLock; the file is read only on the first lookup of
            // a key.
            if (!Executions.TryGetValue(ScheduledTaskKey, out CLS_Execution_Info ExecutionInfo))
            {
                string File = GetExecutionFile(ScheduledTaskKey);
                // A missing file, or JSON that does not yield a CLS_Execution_Info, gives a new
                // default state.
                ExecutionInfo = System.IO.File.Exists(File)
                    ? CLS_Json.DeserializeObject(Funciones.FileReadAllText(File, 10000), typeof(CLS_Execution_Info)) as CLS_Execution_Info
                    : null;
                if (ExecutionInfo == null)
                {
                    ExecutionInfo = new CLS_Execution_Info();
                }
                // The key is taken from the lookup, so a state read from a file always carries the
                // name it was found under.
                ExecutionInfo.ScheduledTaskKey = ScheduledTaskKey;
                // Cleared only here, on first load; cached states keep their Executing flag
                // between checks.
                ExecutionInfo.Executing = false;
                Executions[ScheduledTaskKey] = ExecutionInfo;
            }
            return ExecutionInfo;
        }

        private string GetExecutionFile(string ScheduledTaskKey)
        {
            return Path.Combine(ExecutionPath, $"{ScheduledTaskKey}.json");
        }
        #endregion
    }
}
