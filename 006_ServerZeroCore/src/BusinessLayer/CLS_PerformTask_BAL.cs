/*
 * Runs configured tasks of many kinds, turns each outcome into a task result and a bitácora entry,
 * and keeps retry and occurrence counters for scheduled runs. PerformTask is the main entry point.
 * It dispatches on the task type to one Perform or Monitoring method, then updates the
 * CLS_Execution_Info, launches conditional follow-up tasks, and builds and saves the bitácora
 * entry. Task lists and conditional tasks call PerformTask again on the same instance, so
 * BitacoraListInfo, TaskResultListInfo and CurrentExecutionKey build up across those nested calls.
 * The mail, push and notification-request tasks later read that gathered state. Local processes
 * run a DLL on a background thread while a second task echoes the process client and forwards its
 * status to the GUI.
 */
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.DataLayer;
using ServerZeroCore.EntityObjects;
using ServerZeroCore.Global;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient;
using static ServerZeroCore.EntityObjects.CLS_Task_Info;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Not thread-aware. The result lists and CurrentExecutionKey are plain instance state that
    /// nested PerformTask calls read and write, so one instance should drive a single execution
    /// tree at a time.
    /// </summary>
    public class CLS_PerformTask_BAL
    {
        #region "Properties"
        /// <summary>
        /// Public field set by the caller. PerformTask uses it to persist the execution state
        /// through SaveFile when a scheduled task runs in PROGRAMADO or POR_USUARIO mode, so it
        /// must be assigned before such a call.
        /// </summary>
        public CLS_Execution_BAL ExecutionBal;
        /// <summary>
        /// Source of task, e-mail configuration and template definitions, looked up by key.
        /// PerformTask throws at once if this is null.
        /// </summary>
        public CLS_Configuration_BAL ConfigurationBal { get; set; }
        /// <summary>
        /// Every bitácora entry created by PerformTask on this instance, nested list items and
        /// conditional tasks included. They are saved as a batch by the outermost scheduled, user,
        /// retry or remote call, and are also sent as the Tasks payload of push notifications and
        /// read by GetNotificationRequest.
        /// </summary>
        public List<CLS_Bitacora_Info> BitacoraListInfo = new List<CLS_Bitacora_Info>();
        /// <summary>
        /// Every task result produced on this instance, in completion order. PerformSendMail uses
        /// it to build its spreadsheet, and GetNotificationRequest falls back to it when no
        /// bitácora entries exist yet.
        /// </summary>
        public List<CLS_TaskResult_Info> TaskResultListInfo = new List<CLS_TaskResult_Info>();

        /// <summary>
        /// Generated once per instance and shared by all nested tasks, so a list and its items log
        /// under one key. A failed retry replaces it with the key stored in ExecutionInfo, so every
        /// attempt of the same run shares it. It is also injected into parameters that contain
        /// &amp;EXECKEY.
        /// </summary>
        private String CurrentExecutionKey = Funciones.GenerateId();
        /// <summary>
        /// Taken from the global socket server when the instance is built. Later changes to
        /// GeneralProperties.SocketServer do not reach an existing instance.
        /// </summary>
        private CLS_SocketServer Server { get; set; } = GeneralProperties.SocketServer;
        #endregion

        #region "Constructors"
        /// <summary>
        /// Builds its own configuration object when the caller does not supply one.
        /// </summary>
        public CLS_PerformTask_BAL()
        {
            ConfigurationBal = new CLS_Configuration_BAL();
        }

        /// <summary>
        /// Lets nested or cooperating instances share one configuration. A null argument is
        /// accepted here but makes PerformTask throw.
        /// </summary>
        public CLS_PerformTask_BAL(CLS_Configuration_BAL ConfigurationBal)
        {
            this.ConfigurationBal = ConfigurationBal;
        }
        #endregion

        #region "Ejecución de tareas"
        /// <summary>
        /// Executes one task and returns its bitácora entry. TaskListItemKey identifies the item
        /// when the call comes from a task list, and it selects which conditional tasks apply.
        /// ModoEjecucion decides whether execution state is updated (PROGRAMADO, POR_USUARIO),
        /// which conditional tasks run, and whether the gathered bitácora entries are saved.
        /// </summary>
        public CLS_Bitacora_Info PerformTask(CLS_Task_Info TaskInfo, CLS_ScheduledTask_Info ScheduledTaskInfo, CLS_Execution_Info ExecutionInfo, Enumeradores.eModoEjecucion ModoEjecucion, String TaskListItemKey)
        {
            if (ConfigurationBal == null)
                throw new Exception("No se recibió la configuración de tareas.");

            // Captured before the task runs, so both the result and the bitácora carry the start
            // time rather than the end time.
            var ExecutionDate = DateTime.Now;
            CLS_TaskResult_Info TaskResultInfo = null;
            if (TaskInfo != null)
            {
                // Each branch returns a fresh result object. A task type with no case leaves
                // TaskResultInfo null, which the block below turns into an ERROR result.
                switch (TaskInfo.TaskType)
                {
                    case Enumeradores.eTipoTarea.EJECUTAR_APLICACION:
                        TaskResultInfo = PerformExecuteApplication(TaskInfo);
                        break;
                    case Enumeradores.eTipoTarea.LISTA_DE_TAREAS:
                        TaskResultInfo = PerformTaskList(ScheduledTaskInfo, TaskInfo, ExecutionInfo);
                        break;
                    case Enumeradores.eTipoTarea.ENVIAR_CORREO:
                        TaskResultInfo = PerformSendMail(TaskInfo);
                        break;
                    case Enumeradores.eTipoTarea.ENVIAR_NOTIFICACION_PUSH:
                        TaskResultInfo = PerformPushNotification(TaskInfo);
                        break;
                    case Enumeradores.eTipoTarea.MONITOREAR_APLICACION:
                        TaskResultInfo = MonitoringApplication(TaskInfo);
                        break;
                    case Enumeradores.eTipoTarea.MONITOREAR_BASE_DE_DATOS:
                        TaskResultInfo = MonitoringDataBaseStatus(TaskInfo);
                        break;
                    case Enumeradores.eTipoTarea.MONITOREAR_EQUIPO_EN_RED:
                        TaskResultInfo = MonitoringHostStatus(TaskInfo);
                        break;
                    case Enumeradores.eTipoTarea.EJECUTAR_PROCESO:
                        // RemoteExecution sends the whole task definition to a remote client.
                        // Otherwise the DLL is loaded in this process.
                        if (TaskInfo.RemoteExecution)
                        {
                            TaskResultInfo = PerformExecuteProcess_Remote(ScheduledTaskInfo, TaskInfo, TaskListItemKey);
                        }
                        else
                        {
                            TaskResultInfo = PerformExecuteProcess(ScheduledTaskInfo, TaskInfo, TaskListItemKey);
                        }
                        break;
                    case Enumeradores.eTipoTarea.SOLICITUD_DE_NOTIFICACION:
                        // The notification request uses IsScheduled to choose between a single
                        // placeholder row and rows built from the accumulated results. POR_USUARIO
                        // does not count as scheduled.
                        TaskResultInfo = PerformNotificationRequest(TaskInfo, IsScheduled(ModoEjecucion));
                        break;
                    case Enumeradores.eTipoTarea.SOLICITUD_DE_NOTIFICACION_POR_WEB_SERVICE:
                        TaskResultInfo = PerformNotificationRequestWs(TaskInfo, IsScheduled(ModoEjecucion));
                        break;
                }
            }
            else
            {
                // A placeholder task stands in for a missing definition so the code below can
                // dereference TaskInfo. Its TaskType of NINGUNO matches no case, and the task is
                // logged as not found with an ERROR result.
                TaskInfo = new CLS_Task_Info();
                TaskInfo.Key = string.Empty;
                TaskInfo.TaskType = Enumeradores.eTipoTarea.NINGUNO;
                TaskInfo.TaskDescription = "Tarea no encontrada";
            }

            // Covers both a missing task and an unhandled task type, so the result list and the
            // bitácora hold an entry for every call.
            if (TaskResultInfo == null)
            {
                TaskResultInfo = new CLS_TaskResult_Info();
                TaskResultInfo.Status = Enumeradores.eTaskStatus.ERROR;
                TaskResultInfo.Message = "Resultado inesperado";
            }

            TaskResultInfo.ExecutionDate = ExecutionDate;
            TaskResultInfo.TaskInfo = TaskInfo;
            // HasScheduled marks results that belong to a scheduled run. PerformSendMail only puts
            // those in its spreadsheet, so conditional tasks, which run with no schedule, are left
            // out.
            TaskResultInfo.HasScheduled = ScheduledTaskInfo != null;

            // Added before any conditional task runs. A conditional send-mail or notification task
            // therefore sees this result.
            TaskResultListInfo.Add(TaskResultInfo);

            // Set only by the retry rules below. It gates conditional tasks whose condition is a
            // specific status.
            bool ConditionalTasksAllowed = false;
            // Read before the counter is reset or incremented below, so the bitácora records the
            // attempt number this run started with. A first run logs 0.
            var CurrentAttempt = ExecutionInfo == null ? 0 : ExecutionInfo.CurrentAttempt;
            // Only top-level scheduled or user-started runs touch the execution state. List items,
            // conditional tasks and remote runs leave the counters alone.
            if (ModoEjecucion == Enumeradores.eModoEjecucion.PROGRAMADO || ModoEjecucion == Enumeradores.eModoEjecucion.POR_USUARIO)
            {
                if (ScheduledTaskInfo != null)
                {
                    try
                    {
                        // If ExecutionInfo is null here, the dereference throws. The catch only
                        // logs it, and the following assignments to ExecutionInfo then throw out
                        // of PerformTask.
                        if (ExecutedSuccessfully(TaskResultInfo.Status))
                        {
                            // A task that succeeds after earlier failures is relabelled RETRY_OK.
                            // The first failure leaves CurrentAttempt at 1, and each further
                            // failure adds one.
                            if (ExecutionInfo.CurrentAttempt > 0)
                            {
                                TaskResultInfo.Status = Enumeradores.eTaskStatus.RETRY_OK;
                            }
                            ConditionalTasksAllowed = true;
                            // Success ends any retry streak. The counter goes back to 0 and this
                            // run's key becomes the last execution key.
                            ExecutionInfo.CurrentAttempt = 0;
                            ExecutionInfo.LastExecutionKey = CurrentExecutionKey;
                        }
                        else
                        {
                            // A nonzero counter means earlier attempts already failed, so this
                            // failure is a retry. The mode is switched to REINTENTO, which the
                            // conditional-task filter and the bitácora's ExecutingMode then use.
                            if (ExecutionInfo.CurrentAttempt > 0)
                            {
                                ModoEjecucion = Enumeradores.eModoEjecucion.REINTENTO;
                                // Status conditions fire once per full round of retries. With
                                // Retries = 3 the counter reads 0, 1, 2, 3 on four consecutive
                                // failures, and only the fourth failure passes (3 % 3 == 0). With
                                // Retries at 0 or less they fire on every failure.
                                if (ScheduledTaskInfo.Retries <= 0 || ExecutionInfo.CurrentAttempt % ScheduledTaskInfo.Retries == 0)
                                {
                                    ConditionalTasksAllowed = true;
                                }

                                // The first retry keeps the key of the run that started the
                                // streak. Later retries adopt that stored key, so all attempts of
                                // one run share an execution key in the bitácora.
                                if (String.IsNullOrWhiteSpace(ExecutionInfo.LastExecutionKey))
                                    ExecutionInfo.LastExecutionKey = CurrentExecutionKey;
                                else
                                    CurrentExecutionKey = ExecutionInfo.LastExecutionKey;

                            }
                            else
                            {
                                // First failure. This run's key starts the streak. Status
                                // conditions fire here only when no retries are configured.
                                ExecutionInfo.LastExecutionKey = CurrentExecutionKey;
                                if (ScheduledTaskInfo.Retries <= 0)
                                {
                                    ConditionalTasksAllowed = true;
                                }
                            }
                            // Counts this failure. The next run reads it as a retry.
                            ExecutionInfo.CurrentAttempt++;
                        }

                        // Checked again after the relabelling above, so RETRY_OK also counts as an
                        // occurrence.
                        if (ExecutedSuccessfully(TaskResultInfo.Status))
                        {
                            ExecutionInfo.Ocurrences += 1;
                        }

                        ExecutionInfo.HasLastExecution = true;
                    }
                    catch (Exception ex)
                    {
                        // Counter-update failures are only logged. The state is still stamped and
                        // saved below.
                        Funciones.Log(String.Format("PerformTask: {0}", ex.Message), EventLogEntryType.Error);
                    }

                    // Runs even after a logged failure, so the execution is always marked finished
                    // and persisted for scheduled runs with ExecutionInfo present.
                    ExecutionInfo.LastExecutionEndDate = DateTime.Now;
                    ExecutionInfo.Executing = false;
                    ExecutionBal.SaveFile(ExecutionInfo);
                }
            }

            // Top-level conditional tasks, meaning those with no TaskListItemKey. REINTENTO is
            // included because a failed retry switched the mode above.
            if (ModoEjecucion == Enumeradores.eModoEjecucion.PROGRAMADO ||
                ModoEjecucion == Enumeradores.eModoEjecucion.POR_USUARIO ||
                ModoEjecucion == Enumeradores.eModoEjecucion.REINTENTO)
            {
                if (ScheduledTaskInfo != null)
                {
                    if (ScheduledTaskInfo.ConditionalTasks != null && ScheduledTaskInfo.ConditionalTasks.Count > 0)
                    {
                        // Conditional tasks tied to a list item are handled in the LISTA_DE_TAREAS
                        // block instead.
                        var ConditionalTaskList = ScheduledTaskInfo.ConditionalTasks.FindAll(x => String.IsNullOrWhiteSpace(x.TaskListItemKey));
                        if (ConditionalTaskList != null && ConditionalTaskList.Count > 0)
                        {
                            foreach (var Task in ConditionalTaskList)
                            {
                                // TIME_OUT conditions are fired by PerformExecuteProcess while it
                                // waits, not here.
                                if (Task.Condition != Enumeradores.eTaskStatus.TIME_OUT)
                                {
                                    // NINGUNO means "run regardless of outcome". Any other
                                    // condition needs both a matching status and the retry gate.
                                    // Example: a task with condition ERROR and Retries = 3 runs
                                    // only on the fourth consecutive failure.
                                    if (Task.Condition == Enumeradores.eTaskStatus.NINGUNO || (ConditionalTasksAllowed && TaskResultInfo.Status == Task.Condition))
                                    {
                                        // The conditional task runs synchronously in CONDICIONAL
                                        // mode with no schedule. Its bitácora and result are
                                        // appended to this instance's lists before this call adds
                                        // its own.
                                        PerformConditionalTask(Task, ExecutionInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // List items match conditional tasks by their item key, compared case-insensitively.
            if (ModoEjecucion == Enumeradores.eModoEjecucion.LISTA_DE_TAREAS)
            {
                if (ScheduledTaskInfo != null)
                {
                    if (ScheduledTaskInfo.ConditionalTasks != null && ScheduledTaskInfo.ConditionalTasks.Count > 0)
                    {
                        var ConditionalTaskList = ScheduledTaskInfo.ConditionalTasks.FindAll(x => !String.IsNullOrWhiteSpace(x.TaskListItemKey) && !String.IsNullOrWhiteSpace(TaskListItemKey) && x.TaskListItemKey.Equals(TaskListItemKey, StringComparison.OrdinalIgnoreCase));
                        if (ConditionalTaskList != null && ConditionalTaskList.Count > 0)
                        {
                            foreach (var Task in ConditionalTaskList)
                            {
                                if (Task.Condition != Enumeradores.eTaskStatus.TIME_OUT)
                                {
                                    // The retry gate does not apply to list items. A matching
                                    // status is enough.
                                    if (Task.Condition == Enumeradores.eTaskStatus.NINGUNO || TaskResultInfo.Status == Task.Condition)
                                    {
                                        PerformConditionalTask(Task, ExecutionInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Built even when logging fails, so callers such as PerformTaskList can still read
            // Success.
            var BitacoraInfo = new CLS_Bitacora_Info();
            BitacoraInfo.Data = TaskResultInfo.Data;
            try
            {
                if (ScheduledTaskInfo != null)
                {
                    BitacoraInfo.ScheduledTaskKey = ScheduledTaskInfo.Key;
                    // Enum names are stored as text, so the bitácora shows, for example,
                    // PROGRAMADO rather than a number.
                    BitacoraInfo.Periodicity = Enum.GetName(ScheduledTaskInfo.Periodicity.GetType(), ScheduledTaskInfo.Periodicity);
                }
                BitacoraInfo.ExecutingMode = Enum.GetName(ModoEjecucion.GetType(), ModoEjecucion);
                BitacoraInfo.TaskKey = TaskInfo.Key;
                BitacoraInfo.TaskType = Enum.GetName(TaskInfo.TaskType.GetType(), TaskInfo.TaskType);
                BitacoraInfo.Description = TaskInfo.TaskDescription;
                BitacoraInfo.ExecutionDate = ExecutionDate;
                // The status text depends on both the status and the task type.
                BitacoraInfo.Status = Funciones.GetStatusDescription(TaskResultInfo.Status, TaskInfo.TaskType);
                BitacoraInfo.Success = ExecutedSuccessfully(TaskResultInfo.Status);
                BitacoraInfo.Message = TaskResultInfo.Message;
                // May be the key inherited from an earlier attempt when this run is a retry.
                BitacoraInfo.ExecutionKey = CurrentExecutionKey;
                // Recorded from the value captured before this run's counter update.
                BitacoraInfo.AttemptNumber = CurrentAttempt;
                BitacoraInfo.StatusId = (Int32)TaskResultInfo.Status;

                BitacoraListInfo.Add(BitacoraInfo);

                // Nested calls (LISTA_DE_TAREAS, CONDICIONAL) only accumulate entries. The
                // outermost call saves them all together.
                if (ModoEjecucion == Enumeradores.eModoEjecucion.PROGRAMADO ||
                    ModoEjecucion == Enumeradores.eModoEjecucion.POR_USUARIO ||
                    ModoEjecucion == Enumeradores.eModoEjecucion.REINTENTO ||
                    ModoEjecucion == Enumeradores.eModoEjecucion.REMOTO)
                {
                    // Every gathered entry, including those from list items and conditional tasks,
                    // is stamped with this call's execution key before saving, so one run is
                    // grouped under one key.
                    foreach (var Info in BitacoraListInfo)
                    {
                        Info.ExecutionKey = BitacoraInfo.ExecutionKey;
                        CLS_Bitacora_BAL.Save(Info);
                    }
                }
            }
            catch (Exception ex)
            {
                // A logging failure does not change the returned entry or the task outcome.
                Funciones.Log(String.Format("Error al guardar en bitácora. {0}", ex.Message), EventLogEntryType.Error);
            }

            return BitacoraInfo;
        }
        /// <summary>
        /// Looks up the follow-up task by key and runs it in CONDICIONAL mode with no schedule.
        /// With no schedule it cannot update counters or trigger further conditional tasks. Missing
        /// keys and failures are only logged.
        /// </summary>
        public void PerformConditionalTask(CLS_ConditionalTask_Info ConditionalTask, CLS_Execution_Info ExecutionInfo)
        {
            try
            {
                if (ConditionalTask == null) return;
                if (String.IsNullOrWhiteSpace(ConditionalTask.ConditionalTaskKey)) return;

                var TaskInfo = ConfigurationBal.GetEntityTask(ConditionalTask.ConditionalTaskKey);
                if (TaskInfo == null)
                {
                    throw new Exception(String.Format("No se encontró la tarea condicional con la clave {0}", ConditionalTask.ConditionalTaskKey));
                }

                // ExecutionInfo is passed through but goes unused in CONDICIONAL mode, because the
                // counter block requires a scheduled task.
                PerformTask(TaskInfo, null, ExecutionInfo, Enumeradores.eModoEjecucion.CONDICIONAL, null);
            }
            catch (Exception ex)
            {
                Funciones.Log(String.Format("Tarea condicional. {0}", ex.Message), EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Asks a client over the socket server to start an application, then waits on the returned
        /// process id. The result is OK only if the client reports success, returns a pid, and the
        /// process exits within TimeOut minutes.
        /// </summary>
        public CLS_TaskResult_Info PerformExecuteApplication(CLS_Task_Info TaskInfo)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                Request Request = new Request();
                Request.ResquestType = eRequestType.OPEN_PROGRAM;
                Request.RequestDate = DateTime.Now;
                Request.Description = "ServerZero está solicitando ejecutar una aplicación.";

                // The &EXECKEY marker is swapped for this instance's key. For a parameter string
                // of just "&EXECKEY", the application receives "EXECKEY=" followed by the key.
                string _Params = TaskInfo.Parameters;
                if (!string.IsNullOrWhiteSpace(_Params))
                {
                    if (_Params.Contains("&EXECKEY"))
                    {
                        _Params = _Params.Replace("&EXECKEY", "EXECKEY=" + CurrentExecutionKey);
                    }
                }

                var ExecuteApp = new CLS_ExcuteApp_Info() { ApplicationPath = TaskInfo.Path, Params = _Params };
                Request.Data = CLS_Json.SerializeObject(ExecuteApp);

                try
                {
                    // VerifyTray is attempted up to three times through the nested catches. A
                    // third failure escapes to the outer catch and the task ends as ERROR without
                    // a request being sent.
                    try
                    {
                        CLS_Tray_BAL.VerifyTray(ConfigurationBal);
                    }
                    catch
                    {
                        CLS_Tray_BAL.VerifyTray(ConfigurationBal);
                    }
                }
                catch
                {
                    CLS_Tray_BAL.VerifyTray(ConfigurationBal);
                }

                var Response = Server.SendRequest("6c959444-97b6-4ff5-aed1-c99302e9132e", null, Request, 300);
                if (Response == null)
                {
                    throw new Exception("No fue posible verificar la ejecución de la aplicación");
                }
                // The client's description becomes the message whatever the outcome.
                result.Message = Response.Description;
                result.Status = Response.OK ? Enumeradores.eTaskStatus.OK : Enumeradores.eTaskStatus.ERROR;

                if (result.Status == Enumeradores.eTaskStatus.OK)
                {
                    if (string.IsNullOrWhiteSpace(Response.Data))
                    {
                        throw new Exception("No se recibió el Id del proceso ejecutado.");
                    }
                    try
                    {
                        // Response.Data must hold a numeric process id. A non-numeric value, or a
                        // process that already exited, throws and is reported as a tracking
                        // failure.
                        var _Process = Process.GetProcessById(Convert.ToInt32(Response.Data));
                        if (TaskInfo.TimeOut > 0)
                        {
                            // TimeOut is in minutes. For example, 5 gives a wait of 300000 ms. A
                            // process still running after that is killed and the task fails.
                            // TimeOut of 0 or less waits with no limit.
                            if (!_Process.WaitForExit(TaskInfo.TimeOut * 60000))
                            {
                                _Process.Kill();
                                throw new Exception("La aplicación tardó mucho en finalizar. Proceso cancelado por configuración de usuario.");
                            }
                        }
                        else
                        {
                            _Process.WaitForExit();
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(String.Format("No fue posible dar seguimiento a la aplicación debido al siguiente conflicto: {0}", ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }
        /// <summary>
        /// Runs each list item through PerformTask in LISTA_DE_TAREAS mode with the list's schedule
        /// and execution state. The list is OK only if no item's bitácora reports failure.
        /// </summary>
        public CLS_TaskResult_Info PerformTaskList(CLS_ScheduledTask_Info ScheduledTaskInfo, CLS_Task_Info TaskInfo, CLS_Execution_Info ExecutionInfo)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                // An empty or missing list is an ERROR result, not a trivial success.
                if (TaskInfo.TasksList == null || TaskInfo.TasksList.Count <= 0)
                {
                    throw new Exception("La lista de tareas está vacia");
                }

                bool TasksSuccsess = true;
                foreach (var TaskList in TaskInfo.TasksList)
                {
                    try
                    {
                        // A key with no definition yields a null task. PerformTask logs that item
                        // as not found, and its failed bitácora clears TasksSuccsess.
                        CLS_Task_Info Task = ConfigurationBal.GetEntityTask(TaskList.TaskKey);
                        var Bitacora = PerformTask(Task, ScheduledTaskInfo, ExecutionInfo, Enumeradores.eModoEjecucion.LISTA_DE_TAREAS, TaskList.Key);
                        if (Bitacora != null)
                        {
                            if (!Bitacora.Success)
                            {
                                TasksSuccsess = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception escaping PerformTask for an item is only logged. It does
                        // not clear TasksSuccsess, and the remaining items still run.
                        Funciones.Log(String.Format("Ejecutar lista de tareas. {0}. {1}", TaskInfo.TaskDescription, ex.Message), EventLogEntryType.Error);
                    }
                }
                if (TasksSuccsess)
                {
                    result.Status = Enumeradores.eTaskStatus.OK;
                    result.Message = Funciones.GetStatusDescription(result.Status, Enumeradores.eTipoTarea.LISTA_DE_TAREAS);
                }
                else
                {
                    throw new Exception("No todas las tareas se ejecutaron correctamente");
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }
        /// <summary>
        /// Sends the e-mail template configured for the task. When BackgroundApp is set it first
        /// writes the scheduled results gathered so far to a spreadsheet and attaches it, then
        /// deletes the file whatever the send outcome.
        /// </summary>
        public CLS_TaskResult_Info PerformSendMail(CLS_Task_Info TaskInfo)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                List<string> FilesToSend = null;
                if (TaskInfo.BackgroundApp)
                {
                    try
                    {
                        // Names the file after a scheduled task-list result if one is already
                        // recorded, otherwise after the first recorded result. Inside a list the
                        // list's own result is not recorded yet, so the fallback usually applies.
                        var ResultInfo = TaskResultListInfo.Find(x => x.TaskInfo.TaskType == Enumeradores.eTipoTarea.LISTA_DE_TAREAS && x.HasScheduled);
                        if (ResultInfo == null)
                        {
                            // With no results recorded this throws. The catch below only writes to
                            // the console, FilesToSend stays null, and the mail goes out without
                            // an attachment.
                            ResultInfo = TaskResultListInfo[0];
                        }

                        var _FileName = "ResultadoTarea_" + ResultInfo.TaskInfo.Key;
                        var _Directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TEMP");
                        FilesToSend = new List<string> { Path.Combine(_Directory, _FileName + ".xls") };
                        if (!Directory.Exists(_Directory))
                        {
                            Directory.CreateDirectory(_Directory);
                        }

                        DataTable dt = new DataTable();
                        dt.Columns.Add("TaskKey", typeof(String)).Caption = "Clave de tarea";
                        dt.Columns.Add("TaskType", typeof(String)).Caption = "Tipo de tarea";
                        dt.Columns.Add("Description", typeof(String)).Caption = "Descripción";
                        dt.Columns.Add("ExecutionDate", typeof(String)).Caption = "Fecha de ejecución";
                        dt.Columns.Add("Status", typeof(String)).Caption = "Estatus";
                        dt.Columns.Add("Success", typeof(String)).Caption = "Correcto";
                        dt.Columns.Add("Message", typeof(String)).Caption = "Mensaje";

                        // Rows are ordered by execution (start) date and limited to scheduled
                        // results, so conditional tasks are left out.
                        var ResultList = TaskResultListInfo.OrderBy(x => x.ExecutionDate).ToList();
                        foreach (var Info in ResultList)
                        {
                            if (Info.HasScheduled)
                            {
                                DataRow dr = dt.NewRow();
                                dr.BeginEdit();

                                dr["TaskKey"] = Info.TaskInfo.Key;
                                dr["TaskType"] = Info.TaskInfo.TaskType;
                                dr["Description"] = Info.TaskInfo.TaskDescription;
                                dr["ExecutionDate"] = Info.ExecutionDate;
                                dr["Status"] = Funciones.GetStatusDescription(Info.Status, Info.TaskInfo.TaskType);
                                dr["Success"] = ExecutedSuccessfully(Info.Status) ? "Sí" : "No";
                                dr["Message"] = Info.Message;

                                dr.EndEdit();
                                dt.Rows.Add(dr);
                            }
                        }

                        // Presumably writes _FileName with the .xls extension under _Directory,
                        // matching the path placed in FilesToSend above.
                        CLS_Excel.Save2ExcelFile(dt, _Directory, _FileName);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("PerformSendMail: " + ex.Message);
                    }
                }

                try
                {
                    var EmailConfig = ConfigurationBal.GetEntityEmailConfig();
                    var EmailTemplate = ConfigurationBal.GetEntityEmailTemplate(TaskInfo.EmailTemplateKey);
                    // A false return is turned into an exception so the outer catch reports ERROR.
                    if (Funciones.SendMail(EmailConfig, EmailTemplate, FilesToSend))
                    {
                        result.Status = Enumeradores.eTaskStatus.OK;
                        result.Message = Funciones.GetStatusDescription(result.Status, Enumeradores.eTipoTarea.ENVIAR_CORREO);
                    }
                    else
                    {
                        throw new Exception("Error desconocido. El correo no pudo ser enviado");
                    }
                }
                finally
                {
                    // Cleanup runs after both success and failure. Deletion errors only reach the
                    // console and do not change the result.
                    try
                    {
                        if (FilesToSend != null && FilesToSend.Count > 0)
                        {
                            foreach (var _File in FilesToSend)
                            {
                                if (File.Exists(_File))
                                {
                                    File.Delete(_File);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("PerformSendMail: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }
        /// <summary>
        /// Sends one push notification built from the task fields, with the bitácora entries
        /// gathered so far as its task data. Index picks the audience. Any Index other than 0, 1 or
        /// 2 sends nothing but still reports OK.
        /// </summary>
        public CLS_TaskResult_Info PerformPushNotification(CLS_Task_Info TaskInfo)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                CLS_PushNotifications.PushNotificationInfo PushNotificationInfo = new CLS_PushNotifications.PushNotificationInfo();
                PushNotificationInfo.Authorization = TaskInfo.Authorization;
                PushNotificationInfo.App_Id = TaskInfo.AppId;

                PushNotificationInfo.Message = TaskInfo.Message;
                PushNotificationInfo.DataInfo = new CLS_PushNotifications.PushNotificationDataInfo();
                PushNotificationInfo.DataInfo.Title = TaskInfo.Title;
                PushNotificationInfo.DataInfo.Description = TaskInfo.Description;
                PushNotificationInfo.DataInfo.NotificationDate = DateTime.Now;
                // The priority shown in the notification data comes from the task's Parameters
                // field, not from its Priority field. Priority is used only for filtering in case
                // 1.
                PushNotificationInfo.DataInfo.Priority = TaskInfo.Parameters;
                PushNotificationInfo.DataInfo.Tasks = BitacoraListInfo;


                var TypeTask = TaskInfo.Index;
                switch (TypeTask)
                {
                    case 0:
                        // Case 0: one send per user line, each filtered by project and the user
                        // name trimmed and upper-cased. Blank lines are skipped, and a null User
                        // throws, which ends as ERROR.
                        foreach (var _User in TaskInfo.User.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (!string.IsNullOrWhiteSpace(_User))
                            {
                                PushNotificationInfo.Filters = CLS_PushNotifications.GetProjectUserFilter(TaskInfo.ProjectId, _User.Trim().ToUpper());
                                CLS_PushNotifications.SendPushNotification(PushNotificationInfo);
                            }
                        }
                        break;
                    case 1:
                        // Case 1: a single send to everyone in the project with the given
                        // priority.
                        PushNotificationInfo.Filters = CLS_PushNotifications.GetProjectPriorityFilter(TaskInfo.ProjectId, TaskInfo.Priority);
                        CLS_PushNotifications.SendPushNotification(PushNotificationInfo);
                        break;
                    case 2:
                        // Obtener usuarios distintos
                        PushNotificationInfo.UsersTokens = new List<String>();
                        foreach (var _User in TaskInfo.User.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Case 2: one send addressed directly to the listed tokens. Duplicates
                            // are dropped case-insensitively, so "Abc" and "abc" produce one
                            // token.
                            if (!PushNotificationInfo.UsersTokens.Contains(_User.Trim(), StringComparer.OrdinalIgnoreCase))
                            {
                                PushNotificationInfo.UsersTokens.Add(_User.Trim());
                            }
                        }
                        CLS_PushNotifications.SendPushNotification(PushNotificationInfo);
                        break;
                }
                result.Status = Enumeradores.eTaskStatus.OK;
                result.Message = Funciones.GetStatusDescription(result.Status, Enumeradores.eTipoTarea.ENVIAR_NOTIFICACION_PUSH);
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }
        /// <summary>
        /// Reports OK when a connection built from the task's server, user, password and database
        /// can be opened. Otherwise the message from IsDataBaseAvailable becomes the error message.
        /// </summary>
        public CLS_TaskResult_Info MonitoringDataBaseStatus(CLS_Task_Info TaskInfo)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                string ErrorMessage;
                String ConnectionString = Funciones.BuildSQLConnectionString(TaskInfo.Server, TaskInfo.User, TaskInfo.Password, TaskInfo.DataBase);
                if (CLS_SqlConnection_DAL.IsDataBaseAvailable(ConnectionString, out ErrorMessage))
                {
                    result.Status = Enumeradores.eTaskStatus.OK;
                    result.Message = Funciones.GetStatusDescription(result.Status, Enumeradores.eTipoTarea.MONITOREAR_BASE_DE_DATOS);
                }
                else
                {
                    throw new Exception(ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }
        /// <summary>
        /// Checks reachability of TaskInfo.Server. The message from IsHostAvailable becomes the
        /// error message when the host is down.
        /// </summary>
        public CLS_TaskResult_Info MonitoringHostStatus(CLS_Task_Info TaskInfo)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                string ErrorMessage;
                if (Funciones.IsHostAvailable(TaskInfo.Server, out ErrorMessage))
                {
                    result.Status = Enumeradores.eTaskStatus.OK;
                    result.Message = Funciones.GetStatusDescription(result.Status, Enumeradores.eTipoTarea.MONITOREAR_EQUIPO_EN_RED);
                }
                else
                {
                    throw new Exception(ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }
        /// <summary>
        /// Sends an ECHO request to the client identified by AppId and Title. No reply means ERROR.
        /// Otherwise the client's OK flag and description become the result.
        /// </summary>
        public CLS_TaskResult_Info MonitoringApplication(CLS_Task_Info TaskInfo)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                Request Request = new Request();
                Request.ResquestType = eRequestType.ECHO;
                Request.RequestDate = DateTime.Now;
                Request.Description = "ServerZero está solicitando el estatus de la aplicación.";

                var Response = Server.SendRequest(TaskInfo.AppId, TaskInfo.Title, Request);
                if (Response == null)
                {
                    throw new Exception("La aplicación no respondió, verifique que se encuentre en ejecución.");
                }
                result.Message = Response.Description;
                result.Status = Response.OK ? Enumeradores.eTaskStatus.OK : Enumeradores.eTaskStatus.ERROR;
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }
        #endregion

        #region "Procesos"
        /// <summary>
        /// Sends the whole task definition to a remote executor client, then polls until that
        /// client posts the task's result for this request id. The remote result is returned as
        /// this task's result, and the client gets an acknowledgement.
        /// </summary>
        public CLS_TaskResult_Info PerformExecuteProcess_Remote(CLS_ScheduledTask_Info ScheduledTaskInfo, CLS_Task_Info TaskInfo, String TaskListItemKey)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            var RequestId = String.Empty;
            try
            {
                Request Request = new Request();
                Request.ResquestType = eRequestType.OPEN_PROGRAM;
                Request.Description = "EXECUTE_TASK";

                // The task travels as JSON in Request.Data.
                Request.Data = CLS_Json.SerializeObject(TaskInfo);
                CLS_Json.DeserializeObject(Request.Data, typeof(CLS_Task_Info));

                var Response = Server.SendRequest("d2446d26-a181-41bb-a9cf-fc366c723d4f", String.Empty, Request);
                if (Response == null)
                {
                    throw new Exception("No fue posible obtener una respuesta para ejecutar el proceso de forma remota.");
                }
                else if (!Response.OK)
                {
                    throw new Exception(String.Format("La ejecución remota no fue posible debido al siguiente error: {0}", Response.Description));
                }

                // The request id is registered after the executor accepts the request. The polling
                // loop below looks up the stored reply under this id, and the finally block
                // unregisters it.
                RequestId = Request.Id;
                Server.AddStoredExecuteTaskRequestId(RequestId);

                // The worker signals this event from its finally, so WaitOne returns on success,
                // on failure and on the early return. ResultTask.Result is then "OK" or an error
                // message.
                using (ManualResetEvent RequestReceivedDone = new ManualResetEvent(false))
                {
                    Task<string> ResultTask = Task.Run(() =>
                    {
                        try
                        {
                            CLS_StoredRequest_Info _Response;
                            do
                            {
                                // Polls every 100 ms with no overall time limit. It stops only
                                // when the executor disconnects, the stored request disappears, or
                                // a reply arrives.
                                System.Threading.Thread.Sleep(100);

                                var _Client = Server.ConnectedClientBal.FindClient("d2446d26-a181-41bb-a9cf-fc366c723d4f");
                                if (_Client == null)
                                {
                                    throw new Exception("Se ha perdido la comunicación con la applicación remota que se encarga de ejecutar la tarea.");
                                }

                                _Response = Server.FindStoredExecuteTaskRequestInfo(RequestId);
                                if (_Response == null)
                                {
                                    return "No es posible obtener una respuesta remota, no se encontró la solicitud de ejecución";
                                }
                                else if (_Response.request != null)
                                {
                                    break;
                                }
                            } while (true);

                            // Replaces the captured result object with the deserialized remote
                            // result. That object is what the method returns on success.
                            result = CLS_Json.DeserializeObject(_Response.request.Data, typeof(CLS_TaskResult_Info)) as CLS_TaskResult_Info;

                            var ResponseSnapshot = new Response();
                            ResponseSnapshot.OK = true;
                            ResponseSnapshot.Description = "Resultado de la tarea recibida correctamente.";
                            Server.SendResponse("d2446d26-a181-41bb-a9cf-fc366c723d4f", null, ResponseSnapshot);

                            return "OK";
                        }
                        catch (Exception ex)
                        {
                            Funciones.Log(ex.Message, EventLogEntryType.Error);
                            return ex.Message;
                        }
                        finally
                        {
                            RequestReceivedDone.Set();
                        }
                    });

                    // Wait till it's ready
                    RequestReceivedDone.WaitOne();

                    // Any message other than "OK" becomes the exception message and leads to an
                    // ERROR result.
                    if (ResultTask.Result != "OK")
                    {
                        throw new Exception(ResultTask.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            finally
            {
                // Runs even if the request failed before registration, in which case RequestId is
                // still empty.
                Server.RemoveStoredExecuteTaskRequestId(RequestId);
            }
            return result;
        }
        /// <summary>
        /// Runs the task's DLL on a background thread while a monitor task reports the process
        /// client's status to the GUI. It waits up to TimeOut minutes, firing TIME_OUT conditional
        /// tasks on expiry, and then either aborts or keeps waiting depending on KillOnTimeOut.
        /// </summary>
        public CLS_TaskResult_Info PerformExecuteProcess(CLS_ScheduledTask_Info ScheduledTaskInfo, CLS_Task_Info TaskInfo, String TaskListItemKey)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            var CancelMonitoring = new CancellationTokenSource();
            var Response = new Response();
            try
            {
                Response.Id = "CLIENT_RESPONSE";
                Response.Description = "Proceso iniciado";
                // The scheduled task key goes in Data so the GUI can tell which schedule the
                // progress messages belong to. An empty string is sent when there is no schedule.
                Response.Data = ScheduledTaskInfo == null ? string.Empty : ScheduledTaskInfo.Key;
                if (Server != null)
                {
                    Server.SendResponseToGUI(Response);
                    // The result's Id doubles as the client id. The DLL receives it in
                    // ExecuteOption and MonitoringProcess echoes it, so the process can be tracked
                    // as an anonymous client.
                    Server.AnonymousClient_Add(result.Id.ToString());
                }

                var ExecuteProcessDone = new ManualResetEvent(false);
                var BackgroundCallBack = new CLS_BackgroundCallBack();
                // The worker fills the same result object this method returns and signals
                // ExecuteProcessDone when it finishes.
                BackgroundCallBack.RunMethod(new Thread(() => { ExecuteProcess(ExecuteProcessDone, result, TaskInfo, ScheduledTaskInfo); }));

                MonitoringProcess(result.Id.ToString(), Response.Data, CancelMonitoring.Token);
                // For example, TimeOut = 2 waits 120000 ms. TimeOut of 0 or less waits without
                // limit, so the timeout path cannot be reached.
                if (!ExecuteProcessDone.WaitOne(TaskInfo.TimeOut > 0 ? 60000 * TaskInfo.TimeOut : Timeout.Infinite))
                {
                    result.TimeOut = true;
                    if (ScheduledTaskInfo != null)
                    {
                        if (ScheduledTaskInfo.ConditionalTasks != null && ScheduledTaskInfo.ConditionalTasks.Count > 0)
                        {
                            List<CLS_ConditionalTask_Info> ConditionalTaskList = null;
                            // Top-level tasks take TIME_OUT conditions with no item key. List
                            // items take those whose item key matches TaskListItemKey
                            // case-insensitively.
                            if (String.IsNullOrWhiteSpace(TaskListItemKey))
                            {
                                ConditionalTaskList = ScheduledTaskInfo.ConditionalTasks.FindAll(x => x.Condition == Enumeradores.eTaskStatus.TIME_OUT && String.IsNullOrWhiteSpace(x.TaskListItemKey));
                            }
                            else
                            {
                                ConditionalTaskList = ScheduledTaskInfo.ConditionalTasks.FindAll(x => x.Condition == Enumeradores.eTaskStatus.TIME_OUT && !String.IsNullOrWhiteSpace(x.TaskListItemKey) && !String.IsNullOrWhiteSpace(TaskListItemKey) && x.TaskListItemKey.Equals(TaskListItemKey, StringComparison.OrdinalIgnoreCase));
                            }
                            if (ConditionalTaskList != null && ConditionalTaskList.Count > 0)
                            {
                                foreach (var Task in ConditionalTaskList)
                                {
                                    // These run while the process is still running, before the
                                    // abort or continue decision.
                                    PerformConditionalTask(Task, null);
                                }
                            }
                        }
                    }

                    // With KillOnTimeOut the worker is aborted and the task ends as TIME_OUT.
                    // Otherwise it waits without limit, and the outcome is whatever the worker
                    // writes, so a late success still counts as OK.
                    if (TaskInfo.KillOnTimeOut)
                    {
                        BackgroundCallBack.Abort();
                        throw new Exception("El proceso tardó mucho en responder. Proceso cancelado por configuración de usuario.");
                    }
                    else
                    {
                        ExecuteProcessDone.WaitOne();
                    }
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                // TimeOut is set only on the expired-wait path, so the KillOnTimeOut exception is
                // reported as TIME_OUT and other failures as ERROR.
                if (result.TimeOut)
                {
                    result.Status = Enumeradores.eTaskStatus.TIME_OUT;
                }
                else
                {
                    result.Status = Enumeradores.eTaskStatus.ERROR;
                }
            }
            finally
            {
                // Stops the monitor loop, unregisters the anonymous client and tells the GUI the
                // final message whatever the outcome.
                CancelMonitoring.Cancel();

                Response.Description = String.Format("Proceso finalizado: {0}", result.Message);
                if (Server != null)
                {
                    Server.AnonymousClient_Remove(result.Id.ToString());
                    Server.SendResponseToGUI(Response);
                }
            }

            return result;
        }
        /// <summary>
        /// Starts a background loop that is not awaited. Each cycle waits up to 10 s for the client
        /// to connect, echoes it, forwards the reply or any error text to the GUI when connected,
        /// then sleeps 5 s until cancelled.
        /// </summary>
        void MonitoringProcess(String ClientId, String ScheduledTaskKey, CancellationToken cancellationToken)
        {
            var MonitoringTask = Task.Run(() =>
            {
                try
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        string MessageToSend = String.Empty;

                        try
                        {
                            if (Server == null)
                            {
                                throw new Exception("Servidor de comunicación por sockets no encontrado.");
                            }

                            int RetryCount = 10;
                            var ClientFound = false;
                            // Up to 10 one-second tries. If the client never appears, no echo is
                            // sent and nothing is forwarded for that cycle.
                            while (RetryCount > 0 && !ClientFound)
                            {
                                ClientFound = Server.ConnectedClientBal.FindClient(ClientId) != null;
                                if (ClientFound || cancellationToken.IsCancellationRequested) break;

                                RetryCount--;
                                System.Threading.Thread.Sleep(1000);
                            }
                            // The break still passes through the finally below, so the 5 s sleep
                            // there also runs and the task can outlive cancellation by about 5
                            // seconds.
                            if (cancellationToken.IsCancellationRequested) break;

                            Response Response = null;
                            if (ClientFound)
                            {
                                Request Request = new Request();
                                Request.ResquestType = eRequestType.ECHO;
                                Request.RequestDate = DateTime.Now;
                                Request.Description = "ServerZero está solicitando el estatus de la aplicación.";
                                Response = Server.SendRequest(ClientId, null, Request);
                            }

                            if (Response != null)
                                MessageToSend = Response.Description;
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged and also forwarded to the GUI as this cycle's
                            // message. The loop keeps going.
                            Funciones.Log(ex.Message, EventLogEntryType.Error);
                            MessageToSend = ex.Message;
                        }
                        finally
                        {
                            if (!String.IsNullOrWhiteSpace(MessageToSend) && Server != null && Server.GUIIsConnected())
                            {
                                var ResponseSnapshot = new Response() { Id = "CLIENT_RESPONSE", OK = true, Description = MessageToSend, Data = ScheduledTaskKey };
                                Server.SendResponseToGUI(ResponseSnapshot);
                            }

                            System.Threading.Thread.Sleep(5000);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Funciones.Log(String.Format("MonitoringProcess: {0}", ex.Message), EventLogEntryType.Error);
                }
            });
        }
        /// <summary>
        /// Worker body for PerformExecuteProcess. It resolves the DLL path, loads it, runs its
        /// option with the parameters, always unloads it, and writes the outcome into the shared
        /// result. It signals ExecuteProcessDone in every case.
        /// </summary>
        void ExecuteProcess(ManualResetEvent ExecuteProcessDone, CLS_TaskResult_Info result, CLS_Task_Info TaskInfo, CLS_ScheduledTask_Info ScheduledTaskInfo)
        {
            try
            {
                var _FileInfo = new FileInfo(TaskInfo.Path);
                var Versions = Funciones.GetVersions(TaskInfo.Path);
                string AssemblyPath = String.Empty;
                // Path choice: Title names a file in the directory of TaskInfo.Path. Otherwise the
                // first entry from GetVersions is used. Otherwise TaskInfo.Path itself is used.
                if (!String.IsNullOrWhiteSpace(TaskInfo.Title))
                {
                    AssemblyPath = Path.Combine(_FileInfo.DirectoryName, TaskInfo.Title);
                }
                else if (Versions != null && Versions.Count > 0)
                {
                    AssemblyPath = Versions[0].FileName;
                }
                if (String.IsNullOrWhiteSpace(AssemblyPath)) AssemblyPath = _FileInfo.FullName;

                if (!File.Exists(AssemblyPath)) throw new Exception("El archivo DLL especificado no existe");
                // Empty Parameters are rejected, but whitespace-only parameters pass this check.
                if (string.IsNullOrEmpty(TaskInfo.Parameters)) throw new Exception("No se recibieron los parámetros para la ejecución");

                var AssemblyManager = new CLS_AssemblyManager();
                AssemblyManager.ScheduledTaskInfo = ScheduledTaskInfo;
                // Progress events from the DLL are relayed to the GUI tagged with the scheduled
                // task's key.
                AssemblyManager.OnReceiveFeedBack += AssemblyManager_OnReceiveFeedBack;

                Response ExecutionResponse = null;
                try
                {
                    AssemblyManager.LoadAssembly("ExecuteProcess", AssemblyPath);

                    var _Params = TaskInfo.Parameters;
                    if (!string.IsNullOrWhiteSpace(_Params))
                    {
                        if (_Params.Contains("&EXECKEY"))
                        {
                            // Same &EXECKEY substitution as for applications, using this
                            // instance's execution key.
                            _Params = _Params.Replace("&EXECKEY", "EXECKEY=" + CurrentExecutionKey);
                        }
                    }

                    ExecutionResponse = AssemblyManager.ExecuteOption(result.Id.ToString(), _Params);
                }
                finally
                {
                    // Unloading happens even when loading or execution throws. A null response is
                    // checked only afterwards.
                    AssemblyManager.UnloadAssembly();
                }

                if (ExecutionResponse == null)
                {
                    throw new Exception("No se obtuvo una respuesta después de ejecutar el proceso.");
                }

                var Response = new Response();
                // Only OK, Description and Data are copied, by property name. A property whose
                // value is not of the expected type throws an InvalidCastException, and the task
                // ends as ERROR.
                foreach (PropertyInfo Property in ExecutionResponse.GetType().GetProperties())
                {
                    var Value = Property.GetValue(ExecutionResponse);
                    switch (Property.Name)
                    {
                        case "OK":
                            Response.OK = (bool)Value;
                            break;
                        case "Description":
                            Response.Description = (string)Value;
                            break;
                        case "Data":
                            Response.Data = (string)Value;
                            break;
                    }
                }

                // The serialized response is kept as the task's Data. It travels to the bitácora
                // entry, and GetNotificationRequest reads its Data as XML for EJECUTAR_PROCESO
                // entries.
                result.Data = CLS_Json.SerializeObject(Response);
                if (Response.OK)
                {
                    result.Message = String.Format("DLL ejecutado: {0}. Resultado: {1}", Path.GetFileName(AssemblyPath), Response.Description);
                    result.Status = Enumeradores.eTaskStatus.OK;
                }
                else
                {
                    // A reply with OK false fails the task with the DLL's own description as the
                    // message.
                    throw new Exception(Response.Description);
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            finally
            {
                // Always signalled, so PerformExecuteProcess is not left waiting forever on a
                // worker that threw.
                ExecuteProcessDone.Set();
            }
        }
        #endregion

        #region "Incidente"
        /// <summary>
        /// Sends the variable table from GetNotificationRequest to the client identified by AppId
        /// and Title. No reply is an ERROR, and otherwise the client's OK flag decides the status.
        /// </summary>
        public CLS_TaskResult_Info PerformNotificationRequest(CLS_Task_Info TaskInfo, Boolean IsScheduledTask)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                var Request = GetNotificationRequest(TaskInfo, IsScheduledTask);

                var Response = Server.SendRequest(TaskInfo.AppId, TaskInfo.Title, Request);
                if (Response == null)
                {
                    throw new Exception("La aplicación no respondió, verifique que se encuentre en ejecución.");
                }
                result.Message = Response.Description;
                result.Status = Response.OK ? Enumeradores.eTaskStatus.OK : Enumeradores.eTaskStatus.ERROR;
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }

        /// <summary>
        /// Posts the same variable request as JSON to the task's web service URL. Whatever
        /// ProcessNotificationByRequest returns becomes the message with status OK, and only an
        /// exception makes it ERROR.
        /// </summary>
        public CLS_TaskResult_Info PerformNotificationRequestWs(CLS_Task_Info TaskInfo, Boolean IsScheduledTask)
        {
            CLS_TaskResult_Info result = new CLS_TaskResult_Info();
            try
            {
                if (string.IsNullOrWhiteSpace(TaskInfo.URL))
                {
                    throw new Exception("No se recibió el URL del web service");
                }
                var ObjRq = GetNotificationRequest(TaskInfo, IsScheduledTask);
                var Request = CLS_Json.SerializeObject(ObjRq);

                result.Message = CLS_TellMe_BAL.ProcessNotificationByRequest(TaskInfo.URL, Request);
                result.Status = Enumeradores.eTaskStatus.OK;
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
                result.Status = Enumeradores.eTaskStatus.ERROR;
            }
            return result;
        }

        /// <summary>
        /// Builds a PROCESS_TELLME_VARIABLE request whose Data is the XML of a "Variables" table.
        /// Each row is tagged with TaskInfo.Index as VariableId. The request is rejected when no
        /// rows were gathered.
        /// </summary>
        private Request GetNotificationRequest(CLS_Task_Info TaskInfo, Boolean IsScheduledTask)
        {
            try
            {
                Request Request = new Request();
                Request.ResquestType = eRequestType.PROCESS_TELLME_VARIABLE;
                Request.RequestDate = DateTime.Now;
                Request.Description = "ServerZero está solicitando procesar una variable.";

                using (DataTable dt = new DataTable("Variables"))
                {
                    dt.Columns.Add("VariableId", typeof(int));
                    // Scheduled runs send one layout row with empty success and message fields,
                    // and the description is set to "SKIP" instead of using the gathered results.
                    if (IsScheduledTask)
                    {
                        Request.Description = "SKIP";
                        // The table key comes from DateToStringNumber for the current time.
                        var dtBitacoraInfo = CLS_TellMe_BAL.GetTableLayout(DateToStringNumber(DateTime.Now), "", "");
                        if (!dtBitacoraInfo.Columns.Contains("VariableId")) dtBitacoraInfo.Columns.Add("VariableId", typeof(int));
                        if (dtBitacoraInfo.Rows.Count > 0)
                        {
                            foreach (DataRow row in dtBitacoraInfo.Rows)
                            {
                                row["VariableId"] = TaskInfo.Index;
                            }
                            // Merge matches columns by name. Incoming columns that dt lacks are
                            // added, since the default schema action is to add.
                            dt.Merge(dtBitacoraInfo);
                        }
                    }
                    else
                    {
                        if (BitacoraListInfo != null && BitacoraListInfo.Count > 0)
                        {
                            foreach (var Bitacora in BitacoraListInfo)
                            {
                                try
                                {
                                    // Process results whose Data holds a serialized Response
                                    // contribute the rows of the XML dataset in that Response's
                                    // Data. All other entries contribute a single layout row with
                                    // their success flag and "status. message".
                                    if (!String.IsNullOrWhiteSpace(Bitacora.TaskType) &&
                                        Bitacora.TaskType.Trim().Equals("EJECUTAR_PROCESO", StringComparison.OrdinalIgnoreCase)
                                        && Bitacora.Data != null && !String.IsNullOrWhiteSpace(Bitacora.Data.ToString()))
                                    {
                                        // The raw data is appended only when TableResponse.txt
                                        // already exists in the base directory. The file is never
                                        // created here.
                                        if (File.Exists(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TableResponse.txt")))
                                        {
                                            File.AppendAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "TableResponse.txt"), Bitacora.Data.ToString() + Environment.NewLine);
                                        }

                                        Response _ResponseInfo = CLS_Json.DeserializeObject(Bitacora.Data.ToString(), typeof(Response)) as Response;
                                        if (_ResponseInfo != null && !String.IsNullOrWhiteSpace(_ResponseInfo.Data))
                                        {
                                            var DS = new DataSet();
                                            var SR = new StringReader(_ResponseInfo.Data);
                                            DS.ReadXml(SR);
                                            // Only the first table of the dataset is used, and a
                                            // dataset with no tables contributes nothing.
                                            if (DS.Tables.Count > 0)
                                            {
                                                if (!DS.Tables[0].Columns.Contains("VariableId")) DS.Tables[0].Columns.Add("VariableId", typeof(int));
                                                if (DS.Tables[0].Rows.Count > 0)
                                                {
                                                    foreach (DataRow row in DS.Tables[0].Rows)
                                                    {
                                                        row["VariableId"] = TaskInfo.Index;
                                                    }
                                                    dt.Merge(DS.Tables[0]);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var dtBitacoraInfo = CLS_TellMe_BAL.GetTableLayout(DateToStringNumber(DateTime.Now), Bitacora.Success.ToString(), $"{Bitacora.Status}. {Bitacora.Message}");
                                        if (!dtBitacoraInfo.Columns.Contains("VariableId")) dtBitacoraInfo.Columns.Add("VariableId", typeof(int));
                                        if (dtBitacoraInfo.Rows.Count > 0)
                                        {
                                            foreach (DataRow row in dtBitacoraInfo.Rows)
                                            {
                                                row["VariableId"] = TaskInfo.Index;
                                            }
                                            dt.Merge(dtBitacoraInfo);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure while merging one entry is logged and skipped, so
                                    // the other entries still contribute rows.
                                    Funciones.Log($"Error al combinar tabla para enviar variable a TellMe:  {ex.Message}", EventLogEntryType.Error);
                                }
                            }
                        }
                        else
                        {
                            // With no bitácora entries yet, each recorded task result contributes
                            // a row with its status name and message.
                            foreach (var TaskResult in TaskResultListInfo)
                            {
                                var dtTaskResultInfo = CLS_TellMe_BAL.GetTableLayout(DateToStringNumber(DateTime.Now), TaskResult.Status.ToString(), TaskResult.Message);
                                if (!dtTaskResultInfo.Columns.Contains("VariableId")) dtTaskResultInfo.Columns.Add("VariableId", typeof(int));
                                if (dtTaskResultInfo.Rows.Count > 0)
                                {
                                    foreach (DataRow row in dtTaskResultInfo.Rows)
                                    {
                                        row["VariableId"] = TaskInfo.Index;
                                    }
                                    dt.Merge(dtTaskResultInfo);
                                }
                            }
                        }
                    }
                    // The table is added to a dataset named ServerZero so the XML has a fixed
                    // root. An empty table is an error instead of an empty payload.
                    if (dt.Rows.Count > 0)
                    {
                        using (DataSet DS = new DataSet("ServerZero"))
                        {
                            DS.Tables.Add(dt);
                            Request.Data = DS.GetXml();
                        }
                    }
                    else
                    {
                        throw new Exception("No se recibió la tabla necesaria para enviar la variable.");
                    }
                }
                return Request;
            }
            catch (Exception ex)
            {
                // Only the message survives. The caller wraps it into an ERROR result.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// RETRY_OK counts as success, so retried successes increment occurrences and are marked
        /// successful in the bitácora.
        /// </summary>
        public Boolean ExecutedSuccessfully(Enumeradores.eTaskStatus status)
        {
            if (status == Enumeradores.eTaskStatus.OK || status == Enumeradores.eTaskStatus.RETRY_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// POR_USUARIO is not included, so user-started runs build the variable table from the
        /// gathered results.
        /// </summary>
        Boolean IsScheduled(Enumeradores.eModoEjecucion ModoEjecucion)
        {
            if (ModoEjecucion == Enumeradores.eModoEjecucion.PROGRAMADO ||
                ModoEjecucion == Enumeradores.eModoEjecucion.TAREA_DEL_TIEMPO ||
                ModoEjecucion == Enumeradores.eModoEjecucion.REINTENTO)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Produces the absolute whole-day difference from the reference day followed by the time
        /// as HHmmss. For example, a moment ten days after the reference day at 14:05:09 gives
        /// "10140509".
        /// </summary>
        public static String DateToStringNumber(DateTime dateTime)
        {
            var _Time = dateTime - new DateTime(2020, 1, 1);
            return String.Format("{0}{1}", Math.Abs(_Time.Days), dateTime.ToString("HHmmss"));
        }
        #endregion

        #region "EVENTOS"
        /// <summary>
        /// Relays DLL feedback to the GUI when it is connected. The sender is cast to
        /// CLS_ScheduledTask_Info and its Key is sent as Data. A sender of another type throws, and
        /// that error only reaches the console.
        /// </summary>
        private void AssemblyManager_OnReceiveFeedBack(object sender, CLS_AssemblyManager.FeedBackInfo e)
        {
            try
            {
                var entity = (CLS_ScheduledTask_Info)sender;
                if (entity != null)
                {
                    if (Server != null && Server.GUIIsConnected())
                    {
                        var Response = new Response() { Id = "CLIENT_RESPONSE", OK = true, Description = e.Description, Data = entity.Key };
                        Server.SendResponseToGUI(Response);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("AssemblyManager_OnReceiveFeedBack: " + ex.Message);
            }
        }
        #endregion
    }
}
