/*
 * Either writes a set of ServerZero task definitions into its CONFIG folder, or triggers one of
 * them through a running ServerZero and shows what it logged. Configuration goes through
 * CLS_Configuration_DAL: each record is inserted when its key is absent and updated otherwise, so
 * running config again updates instead of adding. Running connects two clients: the application
 * that the monitoring and notification tasks point at, and a GUI client that sends PERFORM_TASK.
 * It then polls the day's bitácora file for that run's entries. The keys accepted by run are the
 * scheduled-task keys that Configure saves.
 */
using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.DataLayer;
using ServerZeroCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient;
using static ServerZeroCore.Global.Enumeradores;

namespace Examples
{
    /// <summary>
    /// Each kind of task, run by ServerZero on a client's request.
    /// "config [serverzero-dir] [smtp-port] [services-url]" writes the tasks, their scheduled
    /// tasks, the e-mail account and template through CLS_Configuration_DAL into ServerZero's
    /// CONFIG (do it before starting ServerZero). "run &lt;scheduled-task&gt; [serverzero-dir] [host]
    /// [port]" connects as the GUI and as the client application "Ejemplo", asks ServerZero to run
    /// the scheduled task (PERFORM_TASK) and prints the bitácora entries that run saved. The mail,
    /// push, notification and statistics services are the stand-in stubs/NotificationServices.
    /// </summary>
    public static class ServerZeroTasks
    {
        /// <summary>
        /// The client-application identity named by the tarea-aplicacion-cliente and
        /// tarea-notificacion tasks, and the one RunTask connects with.
        /// </summary>
        private const string AppId = "0e5a7c1d-4b2f-4f7e-9d3a-6c8b1e2f3a4d";
        private const string AppAlias = "Ejemplo";
        /// <summary>
        /// Identity of the second client that RunTask connects, flagged IsGUI; this client sends
        /// the PERFORM_TASK request.
        /// </summary>
        private const string GuiId = "9f3b2c1a-5d4e-4f6a-8b7c-0d1e2f3a4b5c";

        public static void Run(string[] args)
        {
            // In config mode the folder is the second argument. The default is ServerZero's build
            // output, relative to the working directory.
            string Dir = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine("ServerZero", "bin", "Debug", "net48"));
            if (args.Length > 0 && args[0] == "config")
            {
                // The SMTP port defaults to 2525 and the services base URL to the local port 8095.
                Configure(Dir, args.Length > 2 ? int.Parse(args[2]) : 2525, args.Length > 3 ? args[3] : "http://127.0.0.1:8095/");
            }
            else if (args.Length > 1 && args[0] == "run")
            {
                // In run mode the second argument is the scheduled-task key, so the folder is
                // taken again, this time from the third argument.
                Dir = Path.GetFullPath(args.Length > 2 ? args[2] : Path.Combine("ServerZero", "bin", "Debug", "net48"));
                RunTask(args[1], Dir, args.Length > 3 ? args[3] : "127.0.0.1", args.Length > 4 ? int.Parse(args[4]) : 3578);
            }
            else
            {
                Console.WriteLine("ServerZeroTasks config [serverzero-dir] [smtp-port] [services-url]");
                Console.WriteLine("ServerZeroTasks run aplicacion|lista|equipo|equipo-inexistente|base-de-datos|aplicacion-cliente|push|proceso|proceso-remoto|draberex-chk|draberex-cfdidown|draberex-opcion [serverzero-dir] [host] [port]");
            }
        }

        private static void Configure(string Dir, int SmtpPort, string ServicesUrl)
        {
            CLS_Configuration_DAL Dal = new CLS_Configuration_DAL(Path.Combine(Dir, "CONFIG"));

            // Reusing the stored mail config's Key turns this into an update. When no config
            // exists, Key stays null and a new record is inserted.
            CLS_EmailConfig_Info Mail = new CLS_EmailConfig_Info { Key = Dal.GetEntityMailConfig()?.Key, Server = "127.0.0.1", Port = SmtpPort, Login = "serverzero@example.com", Password = "secreto" };
            if (Mail.Key == null) Dal.InsertMailConfig(Mail); else Dal.UpdateMailConfig(Mail);
            CLS_EmailTemplate_Info Template = new CLS_EmailTemplate_Info { Key = "resultados", Receivers = "operador@example.com", CC = "supervisor@example.com", Subject = "Resultado de tareas de ServerZero", Body = "<p>Se adjunta el resultado de las tareas.</p>" };
            if (Dal.GetEntityEmailTemplate(Template.Key) == null) Dal.InsertEmailTemplate(Template); else Dal.UpdateEmailTemplate(Template);

            // Used by both the local and the remote EJECUTAR_PROCESO task, each passing &EXECKEY
            // as its parameters.
            string DllWithoutClsExecute = Path.Combine(Dir, "LicenseCore.dll");
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-aplicacion", TaskType = eTipoTarea.EJECUTAR_APLICACION, TaskDescription = "Abrir un programa", Path = "/bin/sleep", Parameters = "5" }, "aplicacion");
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-equipo", TaskType = eTipoTarea.MONITOREAR_EQUIPO_EN_RED, TaskDescription = "Este equipo", Server = "127.0.0.1" }, "equipo");
            // The only task whose scheduled task gets retries (2); all the other scheduled tasks
            // get 0.
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-equipo-inexistente", TaskType = eTipoTarea.MONITOREAR_EQUIPO_EN_RED, TaskDescription = "Equipo que no existe", Server = "equipo-inexistente.invalid" }, "equipo-inexistente", 2);
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-base-de-datos", TaskType = eTipoTarea.MONITOREAR_BASE_DE_DATOS, TaskDescription = "Base de datos", Server = "127.0.0.1", User = "sa", Password = "secreto", DataBase = "master" }, "base-de-datos");
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-aplicacion-cliente", TaskType = eTipoTarea.MONITOREAR_APLICACION, TaskDescription = "Aplicación Ejemplo", AppId = AppId, Title = AppAlias }, "aplicacion-cliente");
            // The push users go as one string, with one user per line.
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-push", TaskType = eTipoTarea.ENVIAR_NOTIFICACION_PUSH, TaskDescription = "Aviso push", Index = 2, User = "jugador-1" + Environment.NewLine + "jugador-2", AppId = "app-ejemplo", Authorization = "clave-rest", Title = "ServerZero", Message = "Hubo tareas con error", Description = "Resultado de las tareas", Parameters = "Alta" }, "push");
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-proceso", TaskType = eTipoTarea.EJECUTAR_PROCESO, TaskDescription = "Proceso (DLL sin CLS_Execute)", Path = DllWithoutClsExecute, Parameters = "&EXECKEY" }, "proceso");
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-proceso-remoto", TaskType = eTipoTarea.EJECUTAR_PROCESO, TaskDescription = "Proceso remoto (DLL sin CLS_Execute)", Path = DllWithoutClsExecute, Parameters = "&EXECKEY", RemoteExecution = true }, "proceso-remoto");
            // The Draberex plug-in as part 004 builds it, with its files beside it (Lorvavex.sys, ControlFile.txt).
            string PlugIn = Path.GetFullPath(Path.Combine("004_CFDIDraberexCore", "bin", "Debug", "net48", "CFDI.Draberex.Core.dll"));
            // The three Draberex tasks run the same plug-in and differ only in Parameters: CHK,
            // CFDIDOWN 1 or NOEXISTE after the user and password words.
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-draberex-chk", TaskType = eTipoTarea.EJECUTAR_PROCESO, TaskDescription = "Draberex: estructura", Path = PlugIn, Parameters = "user pwd CHK" }, "draberex-chk");
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-draberex-cfdidown", TaskType = eTipoTarea.EJECUTAR_PROCESO, TaskDescription = "Draberex: descarga de CFDI", Path = PlugIn, Parameters = "user pwd CFDIDOWN 1" }, "draberex-cfdidown");
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-draberex-opcion", TaskType = eTipoTarea.EJECUTAR_PROCESO, TaskDescription = "Draberex: opción inexistente", Path = PlugIn, Parameters = "user pwd NOEXISTE" }, "draberex-opcion");
            // These three get no scheduled task of their own; they run only as items of
            // tarea-lista.
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-notificacion", TaskType = eTipoTarea.SOLICITUD_DE_NOTIFICACION, TaskDescription = "Notificar a Ejemplo", AppId = AppId, Title = AppAlias, Index = 1 }, null);
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-notificacion-ws", TaskType = eTipoTarea.SOLICITUD_DE_NOTIFICACION_POR_WEB_SERVICE, TaskDescription = "Notificar al servicio web", URL = ServicesUrl.TrimEnd('/') + "/TellMe/ProcessNotificationByRequest", Index = 2 }, null);
            SaveTask(Dal, new CLS_Task_Info { Key = "tarea-correo", TaskType = eTipoTarea.ENVIAR_CORREO, TaskDescription = "Correo con resultados", EmailTemplateKey = Template.Key, BackgroundApp = true }, null);

            // The list; when its base-de-datos item fails the client application is checked, and
            // when the whole list fails a push notification goes out.
            SaveTask(Dal, new CLS_Task_Info
            {
                Key = "tarea-lista",
                TaskType = eTipoTarea.LISTA_DE_TAREAS,
                TaskDescription = "Lista de tareas",
                TasksList = new[] { "tarea-equipo", "tarea-base-de-datos", "tarea-notificacion", "tarea-notificacion-ws", "tarea-correo" }.Select(x => new CLS_Task_Info.CLS_TaskList_Info { TaskKey = x }).ToList()
            }, null);
            // The list items were saved with only a TaskKey, so the item's own Key is read back
            // after the list is stored. The conditional task below needs that Key to target the
            // base-de-datos item, so this call must come after tarea-lista is saved.
            string DataBaseItemKey = Dal.GetEntityTask("tarea-lista").TasksList.First(x => x.TaskKey == "tarea-base-de-datos").Key;
            SaveScheduledTask(Dal, "lista", "tarea-lista", 0, new List<CLS_ConditionalTask_Info>
            {
                new CLS_ConditionalTask_Info { ConditionalTaskKey = "tarea-aplicacion-cliente", TaskListItemKey = DataBaseItemKey, Condition = eTaskStatus.ERROR },
                new CLS_ConditionalTask_Info { ConditionalTaskKey = "tarea-push", Condition = eTaskStatus.ERROR }
            });
            Console.WriteLine($"Configuración escrita en {Path.Combine(Dir, "CONFIG")}");
        }

        /// <summary>
        /// Inserts or updates the task by its Key. A null ScheduledTaskKey saves the task alone;
        /// otherwise a daily scheduled task with that key and the given retries is saved, pointing
        /// at the task.
        /// </summary>
        private static void SaveTask(CLS_Configuration_DAL Dal, CLS_Task_Info Task, string ScheduledTaskKey, int Retries = 0)
        {
            if (Dal.GetEntityTask(Task.Key) == null) Dal.InsertTask(Task); else Dal.UpdateTask(Task);
            if (ScheduledTaskKey != null)
            {
                SaveScheduledTask(Dal, ScheduledTaskKey, Task.Key, Retries, null);
            }
        }

        private static void SaveScheduledTask(CLS_Configuration_DAL Dal, string Key, string TaskKey, int Retries, List<CLS_ConditionalTask_Info> ConditionalTasks)
        {
            // Every scheduled task here is daily with RetryTime 1. ConditionalTasks is null for
            // all of them except lista.
            CLS_ScheduledTask_Info ScheduledTask = new CLS_ScheduledTask_Info { Key = Key, TaskKey = TaskKey, Periodicity = ePeriodicidad.DIARIO, Retries = Retries, RetryTime = 1, ConditionalTasks = ConditionalTasks };
            if (Dal.GetEntityScheduledTask(Key) == null) Dal.InsertScheduledTask(ScheduledTask); else Dal.UpdateScheduledTask(ScheduledTask);
        }

        /// <summary>
        /// Order matters here. The application client subscribes and connects before the GUI sends
        /// PERFORM_TASK, so tasks that address it find it connected. Start is taken before the
        /// request, so older entries of the same scheduled task are ignored when the bitácora is
        /// read.
        /// </summary>
        private static void RunTask(string ScheduledTaskKey, string Dir, string Host, int Port)
        {
            CLS_ServerZeroClient App = new CLS_ServerZeroClient(AppId, AppAlias) { HostName = Host, Port = Port };
            App.OnRequestReceived += (sender, e) =>
            {
                Console.WriteLine($"{AppAlias} <- {e.Request.ResquestType}: {e.Request.Description}");
                // Only PROCESS_TELLME_VARIABLE gets a reply; other requests are printed and
                // e.Response is left untouched.
                if (e.Request.ResquestType == eRequestType.PROCESS_TELLME_VARIABLE)
                {
                    DataSet Variables = new DataSet();
                    // Data carries a DataSet serialized as XML. It is expected to hold a Variables
                    // table with VariableId, Status and Message columns.
                    Variables.ReadXml(new StringReader(e.Request.Data));
                    foreach (DataRow Row in Variables.Tables["Variables"].Rows)
                    {
                        Console.WriteLine($"    variable {Row["VariableId"]}: {Row["Status"]} {Row["Message"]}");
                    }
                    e.Response = new Response { OK = true, Description = $"{AppAlias} procesó {Variables.Tables["Variables"].Rows.Count} variable(s)." };
                }
            };
            App.Connect();
            CLS_ServerZeroClient Gui = new CLS_ServerZeroClient(GuiId, "GUI") { IsGUI = true, HostName = Host, Port = Port };
            Gui.OnResponseReceived += (sender, e) =>
            {
                // Of the responses the GUI receives, only those with Id CLIENT_RESPONSE are
                // printed.
                if (e.Id == "CLIENT_RESPONSE") Console.WriteLine($"GUI <- {e.Description}");
            };
            Gui.Connect();

            DateTime Start = DateTime.Now;
            Response Perform = Gui.SendRequest(new Request { ResquestType = eRequestType.PERFORM_TASK, Data = ScheduledTaskKey });
            // The null-conditional reads print blanks when no response object came back.
            Console.WriteLine($"PERFORM_TASK {ScheduledTaskKey}: OK={Perform?.OK} {Perform?.Description}");

            List<CLS_Bitacora_Info> Entries = WaitForBitacora(Dir, ScheduledTaskKey, Start);
            Console.WriteLine(Entries.Count == 0 ? "No se encontró la entrada de bitácora." : $"Bitácora ({Path.Combine(Dir, "BITACORA")}):");
            foreach (CLS_Bitacora_Info Entry in Entries)
            {
                Console.WriteLine($"  {Entry.ExecutingMode} {Entry.TaskType} {Entry.TaskKey} (intento {Entry.AttemptNumber}): {Entry.Status} {Entry.Message}");
            }
            // Both clients are disconnected only after the bitácora wait, so the application can
            // still answer requests while the task runs.
            Gui.Disconnect();
            App.Disconnect();
        }

        /// <summary>
        /// The entries saved with the run's execution key, once the run's own entry is in the
        /// bitácora (up to 2 minutes).
        /// </summary>
        private static List<CLS_Bitacora_Info> WaitForBitacora(string Dir, string ScheduledTaskKey, DateTime Start)
        {
            // The file is named by the current date in yyyy-MM-dd form. The name is computed once,
            // so every poll reads the same file.
            string FileName = Path.Combine(Dir, "BITACORA", $"{DateTime.Now:yyyy-MM-dd}.txt");
            // Thread.Sleep sits in the loop's iteration step, so it also runs after the continue
            // when the file is missing. 240 passes of 500 ms give the two-minute limit.
            for (int i = 0; i < 240; i++, Thread.Sleep(500))
            {
                if (!File.Exists(FileName)) continue;
                // Each line of the file is one JSON-serialized CLS_Bitacora_Info, and the whole
                // file is reread on every pass.
                List<CLS_Bitacora_Info> Entries = File.ReadAllLines(FileName).Select(x => (CLS_Bitacora_Info)CLS_Json.DeserializeObject(x, typeof(CLS_Bitacora_Info))).ToList();
                // The run's own entry is the latest one for this scheduled task logged at or after
                // Start in user or retry mode. Modes are stored as the enum names, hence nameof.
                CLS_Bitacora_Info Run = Entries.LastOrDefault(x => x.ScheduledTaskKey == ScheduledTaskKey && x.ExecutionDate >= Start
                    && (x.ExecutingMode == nameof(eModoEjecucion.POR_USUARIO) || x.ExecutingMode == nameof(eModoEjecucion.REINTENTO)));
                if (Run != null)
                {
                    // Every entry that shares the run's ExecutionKey is returned, so other entries
                    // logged under the same execution appear with it.
                    return Entries.Where(x => x.ExecutionKey == Run.ExecutionKey).ToList();
                }
            }
            // After 240 passes with no matching entry, the empty list makes RunTask print that no
            // entry was found.
            return new List<CLS_Bitacora_Info>();
        }
    }
}
