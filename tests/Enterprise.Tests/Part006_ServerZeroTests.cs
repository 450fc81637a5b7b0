/*
 * Drives the scheduling service both end to end and in pieces. Socket tests write a fresh
 * configuration through the DAL on a free port and start the monitor with new global socket
 * objects. They then talk to it through a client and poll for execution files and bitácora lines
 * under the output folder. Other tests call the schedule calculator, the execution-state reader
 * and the task runner directly with fixed dates. Tests that start the monitor share the one
 * configuration file and the GeneralProperties sockets, so each writes its configuration first and
 * stops the monitor in a finally block.
 */
using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.BusinessLayer;
using ServerZeroCore.DataLayer;
using ServerZeroCore.EntityObjects;
using ServerZeroCore.Global;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient;
using static ServerZeroCore.Global.Enumeradores;

namespace Enterprise.Tests
{
    /// <summary>
    /// Holds no instance state: every helper is static and works through the shared configuration
    /// file and GeneralProperties.
    /// </summary>
    public class Part006_ServerZeroTests
    {
        /// <summary>
        /// The test output folder. CONFIG, CONFIG/EXECUTION, BITACORA and the TEMP queues read by
        /// these tests are all under it.
        /// </summary>
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// A fresh configuration on a free port holding one scheduled task that is due every
        /// minute; returns the scheduled task's key.
        /// </summary>
        private static string Configure(int Port)
        {
            // Dated a day back with MONITOREO periodicity, so the task is already due when the
            // monitor starts. The returned key names the execution file that the first socket test
            // waits for.
            CLS_Configuration_DAL Dal = NewConfiguration(Port);
            string TaskKey = Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.MONITOREAR_EQUIPO_EN_RED, TaskDescription = "Equipo local", Server = "127.0.0.1" });
            return Dal.InsertScheduledTask(new CLS_ScheduledTask_Info { TaskKey = TaskKey, Periodicity = ePeriodicidad.MONITOREO, Date = DateTime.Now.AddDays(-1) });
        }

        /// <summary>
        /// A fresh configuration file whose service listens on the port, written through the DAL.
        /// </summary>
        private static CLS_Configuration_DAL NewConfiguration(int Port)
        {
            // Removing the saved file keeps the new DAL from loading tasks written by a previous
            // test. File.Delete does not throw when the file is missing.
            File.Delete(Path.Combine(BaseDir, "CONFIG", "ServerZeroConfig.xml"));
            CLS_Configuration_DAL Dal = new CLS_Configuration_DAL();
            // Only the ports are set. ClientPort is fixed, while ServicePort is the port
            // StartMonitor waits to see bound.
            Dal.SaveGeneralConfig(new CLS_GeneralConfig_Info { ServicePort = Port, ClientPort = 3578 });
            return Dal;
        }

        private static CLS_Monitor_BAL StartMonitor(int Port)
        {
            // New global socket objects on every start, because StopMonitor stopped the previous
            // server. The wait below reads the listener back from these same globals.
            GeneralProperties.SocketServer = new CLS_SocketServer();
            GeneralProperties.SocketClient = new CLS_ServerZeroClient();
            CLS_Monitor_BAL Monitor = new CLS_Monitor_BAL { InstallInfo = new CLS_Install_Info { InstallationDate = DateTime.Now, LastVerificationDate = DateTime.Now } };
            Monitor.Start();
            // Polls up to about 10 s until the global server is listening. The port check ties
            // that listener to the port NewConfiguration saved.
            Assert.True(WaitFor(() => GeneralProperties.SocketServer.Server != null && GeneralProperties.SocketServer.Server.Listening
                && ((IPEndPoint)GeneralProperties.SocketServer.Server.LocalEndpoint).Port == Port));
            return Monitor;
        }

        private static void StopMonitor(CLS_Monitor_BAL Monitor)
        {
            // Stops the monitor first, then the global socket server, which the monitor's Stop is
            // not relied on to close.
            Monitor.Stop();
            GeneralProperties.SocketServer.Stop();
        }

        private static bool WaitFor(Func<bool> Condition, int Tries = 100)
        {
            // Checks before each sleep, so a condition that is already true returns at once. With
            // the default 100 tries it waits at most about 10 s. The final call decides the
            // result, so a condition that turns true during the last sleep still counts.
            for (int i = 0; i < Tries && !Condition(); i++)
            {
                Thread.Sleep(100);
            }
            return Condition();
        }

        private static int FreePort()
        {
            // Port 0 makes the OS choose a free loopback port. Its number is read and the listener
            // released so the service can bind that port.
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();
            return Port;
        }

        [Fact]
        public void Start_ServerListensOnConfiguredPort_AnswersClientAndRunsRequestedTask()
        {
            int Port = FreePort();
            string ScheduledTaskKey = Configure(Port);
            CLS_Monitor_BAL Monitor = StartMonitor(Port);
            try
            {
                // The same id as ClientAppId.
                CLS_ServerZeroClient Client = new CLS_ServerZeroClient("5b1f0d2e-8c3a-4e6b-a7d9-2f4c6e8a0b1d", "Part006") { HostName = "127.0.0.1", Port = Port };
                Client.Connect();
                // ECHO only shows that the server answers. PERFORM_TASK carries the scheduled task
                // key as its data.
                Response Echo = Client.SendRequest(new Request { ResquestType = eRequestType.ECHO });
                Response Perform = Client.SendRequest(new Request { ResquestType = eRequestType.PERFORM_TASK, Data = ScheduledTaskKey });
                Client.Disconnect();

                Assert.True(Echo.OK);
                Assert.True(Perform.OK);
                // The run completes after the reply, so the test polls for the execution state
                // file named after the scheduled key.
                Assert.True(WaitFor(() => File.Exists(Path.Combine(BaseDir, "CONFIG", "EXECUTION", ScheduledTaskKey + ".json"))));
            }
            finally
            {
                StopMonitor(Monitor);
            }
        }

        [Fact]
        public void Configuration_LockedFile_FailsTheLoadInsteadOfStartingEmpty()
        {
            // The DAL built over a temp folder writes ServerZeroConfig.xml there. Holding that
            // file open with FileShare.None makes a second DAL's load fail. That failure must
            // surface as an Exception with the LoadConfiguration prefix rather than an empty
            // configuration.
            string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            new CLS_Configuration_DAL(Folder).SaveGeneralConfig(new CLS_GeneralConfig_Info { ServicePort = 4000, ClientPort = 3578 });
            using (File.Open(Path.Combine(Folder, "ServerZeroConfig.xml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.StartsWith("CLS_Configuration_DAL: LoadConfiguration: ", Assert.Throws<Exception>(() => new CLS_Configuration_DAL(Folder)).Message);
            }
            // Runs only after leaving the using block has released the exclusive handle.
            Directory.Delete(Folder, true);
        }

        [Fact]
        public void Licence_WithoutLicenceFile_IsRefusedAndTimerRunsNoTask()
        {
            int Port = FreePort();
            string ScheduledTaskKey = Configure(Port);
            CLS_Monitor_BAL Monitor = StartMonitor(Port);
            try
            {
                // Gives the monitor's timer time to act. With no ServerZero.sys in the output
                // folder, the licence stays invalid and no execution file appears, even though the
                // task is due.
                Thread.Sleep(2500);
                Assert.False(File.Exists(Path.Combine(BaseDir, "ServerZero.sys")));
                // LicenseIsValid is private, so it is read by reflection.
                Assert.False((bool)typeof(CLS_Monitor_BAL).GetField("LicenseIsValid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Monitor));
                Assert.False(File.Exists(Path.Combine(BaseDir, "CONFIG", "EXECUTION", ScheduledTaskKey + ".json")));
            }
            finally
            {
                StopMonitor(Monitor);
            }
        }

        /// <summary>
        /// UNA_VEZ returns its start once that moment has passed and null before it. MONITOREO
        /// every 5 minutes from 09:00, asked at 09:17:30, gives 09:15. Every 2 days from 01-01
        /// gives 01-03 at 08:59 on 01-05, but 01-05 itself at 09:00, so the bound is inclusive.
        /// Every 2 weeks, asked on 01-12, gives Friday 01-05, skipping the off week. Asked at 10:00
        /// on 01-15, it gives Monday 01-15 at 09:00.
        /// </summary>
        [Theory]
        [InlineData(ePeriodicidad.UNA_VEZ, 1, 1, "", "", eReglasMensuales.DIA_EXACTO, "2024-01-10 09:00", "2024-03-01 00:00", "2024-01-10 09:00")]
        [InlineData(ePeriodicidad.UNA_VEZ, 1, 1, "", "", eReglasMensuales.DIA_EXACTO, "2024-01-10 09:00", "2024-01-10 08:59", null)]
        [InlineData(ePeriodicidad.MONITOREO, 1, 5, "", "", eReglasMensuales.DIA_EXACTO, "2024-01-01 09:00", "2024-01-01 09:17:30", "2024-01-01 09:15")]
        [InlineData(ePeriodicidad.DIARIO, 2, 1, "", "", eReglasMensuales.DIA_EXACTO, "2024-01-01 09:00", "2024-01-05 08:59", "2024-01-03 09:00")]
        [InlineData(ePeriodicidad.DIARIO, 2, 1, "", "", eReglasMensuales.DIA_EXACTO, "2024-01-01 09:00", "2024-01-05 09:00", "2024-01-05 09:00")]
        [InlineData(ePeriodicidad.SEMANAL, 2, 1, "15", "", eReglasMensuales.DIA_EXACTO, "2024-01-01 09:00", "2024-01-12 12:00", "2024-01-05 09:00")]
        [InlineData(ePeriodicidad.SEMANAL, 2, 1, "15", "", eReglasMensuales.DIA_EXACTO, "2024-01-01 09:00", "2024-01-15 10:00", "2024-01-15 09:00")]
        [InlineData(ePeriodicidad.MENSUAL, 1, 1, "", "31", eReglasMensuales.DIA_EXACTO, "2024-01-31 09:00", "2024-05-15 00:00", "2024-03-31 09:00")]
        [InlineData(ePeriodicidad.MENSUAL, 1, 1, "", "31", eReglasMensuales.AJUSTAR_AL_ULTIMO_DIA, "2024-01-31 09:00", "2024-05-15 00:00", "2024-04-30 09:00")]
        [InlineData(ePeriodicidad.MENSUAL, 2, 1, "", "1,15", eReglasMensuales.DIA_EXACTO, "2024-01-01 08:00", "2024-04-20 00:00", "2024-03-15 08:00")]
        public void Schedule_LastScheduledDate(ePeriodicidad Periodicity, int Frequency, int MonitorTime, string DaysOfWeek, string DaysOfMonth, eReglasMensuales MonthRule, string Start, string Now, string Expected)
        {
            // Date and Time come from the same start string, with Date truncated to midnight. The
            // day lists are parsed from their comma or digit strings.
            CLS_ScheduledTask_Info Task = new CLS_ScheduledTask_Info
            {
                Periodicity = Periodicity,
                Frequency = Frequency,
                MonitorTime = MonitorTime,
                DaysOfWeek = Funciones.GetSelectedDaysOfWeek(DaysOfWeek).ToArray(),
                DaysOfMonth = Funciones.GetSelectedDaysOfMonth(DaysOfMonth).ToArray(),
                MonthRule = MonthRule,
                Date = DateTime.Parse(Start).Date,
                Time = DateTime.Parse(Start)
            };

            // Monthly on the 31st from 01-31, asked on 05-15: DIA_EXACTO skips April, which has no
            // 31st, and gives 03-31. AJUSTAR_AL_ULTIMO_DIA moves April's run to 04-30. Every 2
            // months on the 1st and 15th from January runs in January, March and May, so 04-20
            // gives 03-15 at 08:00.
            DateTime? Result = new CLS_Execution_BAL().GetLastScheduledDate(Task, DateTime.Parse(Now));

            // A null Expected means no occurrence has been reached yet.
            Assert.Equal(Expected == null ? (DateTime?)null : DateTime.Parse(Expected), Result);
        }

        /// <summary>
        /// Daily at 09:00 from 2024-01-01, 2 retries every 15 minutes, at most 3 good runs; the
        /// state is saved, then read through the same instance or (Reload) a new one.
        /// </summary>
        [Theory]
        [InlineData(null, 0, 0, false, 0, false, "2024-01-02 10:00", true)]
        [InlineData("2024-01-02 09:00:05", 0, 0, false, 1, false, "2024-01-02 10:00", false)]
        [InlineData("2024-01-01 09:00:05", 0, 0, false, 1, false, "2024-01-02 09:00:01", true)]
        [InlineData("2024-01-02 09:00:05", 1, 0, false, 0, false, "2024-01-02 09:10", false)]
        [InlineData("2024-01-02 09:00:05", 1, 0, false, 0, false, "2024-01-02 09:15:10", true)]
        [InlineData("2024-01-02 09:00:05", 3, 2, false, 0, false, "2024-01-02 12:00", false)]
        [InlineData("2024-01-01 09:00:05", 0, 0, true, 1, false, "2024-01-02 10:00", false)]
        [InlineData("2024-01-01 09:00:05", 0, 0, true, 1, true, "2024-01-02 10:00", true)]
        [InlineData("2024-01-01 09:00:05", 0, 0, false, 3, false, "2024-01-02 10:00", false)]
        public void Schedule_IsTimeToExecute_RetriesExecutingAndOcurrences(string LastExecution, int CurrentAttempt, int RetryNumber, bool Executing, int Ocurrences, bool Reload, string Now, bool Expected)
        {
            // A unique folder per row under TEMP/Part006, so saved states never mix.
            string Path = System.IO.Path.Combine(BaseDir, "TEMP", "Part006", Guid.NewGuid().ToString());
            // Retries 2, RetryTime 15 and Ocurrences 3 drive the rows. A failed run at 09:00:05
            // with attempt 1 is not due at 09:10 but is due at 09:15:10. Attempt 3 with
            // RetryNumber 2 is not due at 12:00, even though the day's time has passed.
            CLS_ScheduledTask_Info Task = new CLS_ScheduledTask_Info { Key = "T", Periodicity = ePeriodicidad.DIARIO, Date = new DateTime(2024, 1, 1), Time = new DateTime(2024, 1, 1, 9, 0, 0), Retries = 2, RetryTime = 15, Ocurrences = 3 };
            CLS_Execution_BAL ExecutionBal = new CLS_Execution_BAL { ExecutionPath = Path };
            // LastExecutionEndDate is five seconds after LastExecution. HasLastExecution false
            // with MinValue dates stands for a task that never ran, and row one finds it due at
            // 01-02 10:00.
            ExecutionBal.SaveFile(new CLS_Execution_Info
            {
                ScheduledTaskKey = Task.Key,
                HasLastExecution = LastExecution != null,
                LastExecution = LastExecution == null ? DateTime.MinValue : DateTime.Parse(LastExecution),
                LastExecutionEndDate = LastExecution == null ? DateTime.MinValue : DateTime.Parse(LastExecution).AddSeconds(5),
                CurrentAttempt = CurrentAttempt,
                RetryNumber = RetryNumber,
                Executing = Executing,
                Ocurrences = Ocurrences
            });
            // The two Executing rows differ only here: the instance that saved the state answers
            // false, while a new instance over the same folder answers true.
            if (Reload)
            {
                ExecutionBal = new CLS_Execution_BAL { ExecutionPath = Path };
            }

            // A run at 09:00:05 on 01-02 makes 10:00 that day not due. A run on 01-01 makes
            // 09:00:01 on 01-02 due. A saved count of three good runs reaches Ocurrences and stops
            // further runs.
            Assert.Equal(Expected, ExecutionBal.IsTimeToExecuteTask(Task, DateTime.Parse(Now)).IsTimeToExecute);
            Directory.Delete(Path, true);
        }
    

        /// <summary>
        /// The MONITOREAR_APLICACION row and the list's SOLICITUD_DE_NOTIFICACION task target this
        /// id, so they reach the client that PerformThroughSocket connects.
        /// </summary>
        private const string ClientAppId = "5b1f0d2e-8c3a-4e6b-a7d9-2f4c6e8a0b1d";

        /// <summary>
        /// Asks the running server, as the GUI does, to run the scheduled task (PERFORM_TASK) and
        /// returns the bitácora entries saved under that run's execution key, the run's own last.
        /// The client is also the application "Part006" (ClientAppId); Setup may handle its requests.
        /// </summary>
        private static List<CLS_Bitacora_Info> PerformThroughSocket(int Port, string ScheduledTaskKey, EventHandler<RequestReceivedEventArgs> Setup = null)
        {
            // IsGUI and the fixed id let server-side tasks that target ClientAppId reach this
            // client. A null Setup adds no handler.
            CLS_ServerZeroClient Client = new CLS_ServerZeroClient(ClientAppId, "Part006") { IsGUI = true, HostName = "127.0.0.1", Port = Port };
            Client.OnRequestReceived += Setup;
            Client.Connect();
            // Taken before the request, so only bitácora lines written for this run pass the
            // ExecutionDate filter.
            DateTime Start = DateTime.Now;
            Assert.True(Client.SendRequest(new Request { ResquestType = eRequestType.PERFORM_TASK, Data = ScheduledTaskKey }).OK);
            // The day's bitácora file holds one JSON object per line.
            string FileName = Path.Combine(BaseDir, "BITACORA", $"{DateTime.Now:yyyy-MM-dd}.txt");
            List<CLS_Bitacora_Info> Entries = null;
            CLS_Bitacora_Info Run = null;
            // Re-reads the whole file on each poll, for up to 600 tries (about a minute). It keeps
            // the last line for this scheduled key written since Start in POR_USUARIO or REINTENTO
            // mode, which is the run's own line.
            Assert.True(WaitFor(() => File.Exists(FileName)
                && (Run = (Entries = File.ReadAllLines(FileName).Select(x => (CLS_Bitacora_Info)CLS_Json.DeserializeObject(x, typeof(CLS_Bitacora_Info))).ToList())
                    .LastOrDefault(x => x.ScheduledTaskKey == ScheduledTaskKey && x.ExecutionDate >= Start && (x.ExecutingMode == "POR_USUARIO" || x.ExecutingMode == "REINTENTO"))) != null, 600));
            Client.Disconnect();
            // Returns every line that shares the run's ExecutionKey, in file order, so list items
            // and conditional tasks come before the run itself.
            return Entries.Where(x => x.ExecutionKey == Run.ExecutionKey).ToList();
        }

        /// <summary>
        /// Each kind of task configured through the DAL and asked through the socket; the program
        /// is opened by the tray that VerifyTray starts, the remote process by the remote executor,
        /// a DLL without CLS_Execute takes the plug-in host's error path, and the Draberex plug-in,
        /// loaded from part 004's own folder, answers its login failure (no SQL Server here).
        /// </summary>
        [Theory]
        [InlineData("{TaskType:'EJECUTAR_APLICACION',Path:'/bin/sleep',Parameters:'3'}", eTaskStatus.OK, "iniciada (proceso")]
        [InlineData("{TaskType:'MONITOREAR_APLICACION',AppId:'" + ClientAppId + "',Title:'Part006'}", eTaskStatus.OK, "En línea.")]
        [InlineData("{TaskType:'MONITOREAR_BASE_DE_DATOS',Server:'127.0.0.1',User:'sa',Password:'secreto',DataBase:'master'}", eTaskStatus.ERROR, "")]
        [InlineData("{TaskType:'MONITOREAR_EQUIPO_EN_RED',Server:'127.0.0.1'}", eTaskStatus.OK, "disponible en la red")]
        [InlineData("{TaskType:'MONITOREAR_EQUIPO_EN_RED',Server:'equipo-inexistente.invalid'}", eTaskStatus.ERROR, "equipo-inexistente.invalid")]
        [InlineData("{TaskType:'EJECUTAR_PROCESO',Path:'%BASE%/LicenseCore.dll',Parameters:'&EXECKEY'}", eTaskStatus.ERROR, "No existe la clase \"CLS_Execute\"")]
        [InlineData("{TaskType:'EJECUTAR_PROCESO',Path:'%BASE%/LicenseCore.dll',Parameters:'&EXECKEY',RemoteExecution:true}", eTaskStatus.ERROR, "No existe la clase \"CLS_Execute\"")]
        [InlineData("{TaskType:'EJECUTAR_PROCESO',Path:'%BASE%/../../../../../004_CFDIDraberexCore/bin/Debug/net48/CFDI.Draberex.Core.dll',Parameters:'user pwd CHK'}", eTaskStatus.ERROR, "No fue posible conectarse con los datos de conexion: Draberex")]
        public void Task_AskedThroughSocket_RunsAndSavesBitacora(string TaskJson, eTaskStatus Expected, string Message)
        {
            int Port = FreePort();
            // %BASE% becomes the output folder with forward slashes and no trailing separator, so
            // '%BASE%/LicenseCore.dll' forms a single valid path.
            CLS_Task_Info Task = (CLS_Task_Info)CLS_Json.DeserializeObject(TaskJson.Replace("%BASE%", BaseDir.TrimEnd('/', '\\').Replace("\\", "/")), typeof(CLS_Task_Info));
            CLS_Configuration_DAL Dal = NewConfiguration(Port);
            // The scheduled task has no settings beyond its task key; the run is started by
            // request, not by its schedule.
            string ScheduledTaskKey = Dal.InsertScheduledTask(new CLS_ScheduledTask_Info { TaskKey = Dal.InsertTask(Task) });
            CLS_Monitor_BAL Monitor = StartMonitor(Port);
            try
            {
                // Remote execution needs the tray running in remote mode against this port. The
                // test waits until the server lists the client with that fixed id before asking
                // for the run.
                if (Task.RemoteExecution)
                {
                    // Dispose releases only the Process handle; the tray keeps running.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.Combine(BaseDir, "ServerZeroTray.exe"), $"remoto 127.0.0.1 {Port}") { UseShellExecute = false })?.Dispose();
                    Assert.True(WaitFor(() => GeneralProperties.SocketServer.ConnectedClientBal.FindClient("d2446d26-a181-41bb-a9cf-fc366c723d4f") != null));
                }

                // The last entry of the run's lines is the run itself.
                CLS_Bitacora_Info Run = PerformThroughSocket(Port, ScheduledTaskKey).Last();

                // Message is matched as a substring, so the database row's empty Message only
                // requires an ERROR status.
                Assert.Equal((int)Expected, Run.StatusId);
                Assert.Contains(Message, Run.Message);
                Assert.Equal(Task.TaskType.ToString(), Run.TaskType);
                if (Task.Path?.EndsWith("CFDI.Draberex.Core.dll") == true)
                {
                    // The plug-in's own answer, read back as the notification request reads it.
                    System.Data.DataSet Answer = new System.Data.DataSet();
                    // Two layers: Run.Data is the JSON of a Response, and that Response's Data is
                    // DataSet XML.
                    Answer.ReadXml(new StringReader(((Response)CLS_Json.DeserializeObject(Run.Data.ToString(), typeof(Response))).Data));
                    // The first three columns of the first Response row must be 1, False and the
                    // same text the bitácora stored as Message.
                    Assert.Equal(new object[] { "1", "False", Run.Message }, Answer.Tables["Response"].Rows[0].ItemArray.Take(3).ToArray());
                }
            }
            finally
            {
                StopMonitor(Monitor);
            }
        }

        /// <summary>
        /// A list whose database item fails: the client application gets the results as variables,
        /// the notification web service and the mail (results attached as a spreadsheet) go out,
        /// the item's conditional push and the list's conditional task run.
        /// </summary>
        [Fact]
        public void TaskList_AskedThroughSocket_NotifiesMailsResultsAndRunsConditionalTasks()
        {
            int Port = FreePort();
            // The notification services and the SMTP receiver each take their own free port. The
            // push URL below points at the local service, which records each call's path, status,
            // body and answer.
            string Url = $"http://127.0.0.1:{FreePort()}/";
            NotificationServices.Program Services = NotificationServices.Program.Start(Url);
            NotificationServices.SmtpReceiver Smtp = NotificationServices.SmtpReceiver.Start(FreePort());
            CLS_PushNotifications.PushNotificationsUrl = Url + "api/v1/notifications";
            CLS_Configuration_DAL Dal = NewConfiguration(Port);
            // The mail configuration uses the port the SMTP receiver actually bound, read from its
            // listener.
            Dal.InsertMailConfig(new CLS_EmailConfig_Info { Server = "127.0.0.1", Port = ((IPEndPoint)Smtp.Listener.LocalEndpoint).Port, Login = "serverzero@example.com", Password = "secreto" });
            Dal.InsertEmailTemplate(new CLS_EmailTemplate_Info { Key = "resultados", Receivers = "operador@example.com", Subject = "Resultados", Body = "<p>Resultados</p>" });
            string Host = Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.MONITOREAR_EQUIPO_EN_RED, TaskDescription = "Equipo local", Server = "127.0.0.1" });
            string DataBase = Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.MONITOREAR_BASE_DE_DATOS, Server = "127.0.0.1", User = "sa", Password = "secreto" });
            // Two player ids separated by a newline. The push body must carry them as the
            // include_player_ids array.
            string Push = Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.ENVIAR_NOTIFICACION_PUSH, Index = 2, User = "jugador-1" + Environment.NewLine + "jugador-2", AppId = "app", Authorization = "clave", Message = "Error" });
            // List items in order: the host check, the database check that errors here, the
            // notification to this client, the web-service notification, and the mail. Both
            // notifications have Index 7.
            string List = Dal.InsertTask(new CLS_Task_Info
            {
                TaskType = eTipoTarea.LISTA_DE_TAREAS,
                TasksList = new[]
                {
                    Host, DataBase,
                    Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.SOLICITUD_DE_NOTIFICACION, AppId = ClientAppId, Title = "Part006", Index = 7 }),
                    Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.SOLICITUD_DE_NOTIFICACION_POR_WEB_SERVICE, URL = Url + "TellMe", Index = 7 }),
                    Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.ENVIAR_CORREO, EmailTemplateKey = "resultados", BackgroundApp = true })
                }.Select(x => new CLS_Task_Info.CLS_TaskList_Info { TaskKey = x }).ToList()
            });
            // Inserting the list gives each item its own key. The conditional push is tied to the
            // database item's key, not to the task's key.
            string DataBaseItem = Dal.GetEntityTask(List).TasksList.Single(x => x.TaskKey == DataBase).Key;
            // With Retries 0 the first failure triggers both conditionals. The push fires on that
            // item's ERROR, and the host check fires on the list's ERROR.
            string ScheduledTaskKey = Dal.InsertScheduledTask(new CLS_ScheduledTask_Info
            {
                TaskKey = List,
                Retries = 0,
                ConditionalTasks = new List<CLS_ConditionalTask_Info>
                {
                    new CLS_ConditionalTask_Info { ConditionalTaskKey = Push, TaskListItemKey = DataBaseItem, Condition = eTaskStatus.ERROR },
                    new CLS_ConditionalTask_Info { ConditionalTaskKey = Host, Condition = eTaskStatus.ERROR }
                }
            });
            CLS_Monitor_BAL Monitor = StartMonitor(Port);
            try
            {
                System.Data.DataSet Variables = new System.Data.DataSet();
                // Answers the server's request to this client by loading its DataSet XML into
                // Variables.
                List<CLS_Bitacora_Info> Entries = PerformThroughSocket(Port, ScheduledTaskKey, (sender, e) =>
                {
                    Variables.ReadXml(new StringReader(e.Request.Data));
                    e.Response = new Response { OK = true, Description = "Variables recibidas" };
                });

                Assert.Equal((int)eTaskStatus.ERROR, Entries.Last().StatusId);
                // The push line comes right after the host item and before the failing database
                // item's own line. The list-level conditional comes after the mail. The run's own
                // line is last, with ERROR because one item failed.
                Assert.Equal(new[] { "LISTA_DE_TAREAS:MONITOREAR_EQUIPO_EN_RED:OK", "CONDICIONAL:ENVIAR_NOTIFICACION_PUSH:OK", "LISTA_DE_TAREAS:MONITOREAR_BASE_DE_DATOS:ERROR",
                    "LISTA_DE_TAREAS:SOLICITUD_DE_NOTIFICACION:OK", "LISTA_DE_TAREAS:SOLICITUD_DE_NOTIFICACION_POR_WEB_SERVICE:OK", "LISTA_DE_TAREAS:ENVIAR_CORREO:OK",
                    "CONDICIONAL:MONITOREAR_EQUIPO_EN_RED:OK", "POR_USUARIO:LISTA_DE_TAREAS:ERROR" },
                    Entries.Select(x => $"{x.ExecutingMode}:{x.TaskType}:{(eTaskStatus)x.StatusId}"));
                // The client received three Variables rows, each with VariableId 7.
                Assert.Equal(new[] { 7, 7, 7 }, Variables.Tables["Variables"].Rows.Cast<System.Data.DataRow>().Select(x => Convert.ToInt32(x["VariableId"])));
                // The web-service notification reached /TellMe, and the service answered that it
                // got 4 variables.
                Assert.Contains(Services.Calls, x => x.Path == "/TellMe" && x.Status == 200 && x.Answer.Contains("4 variable(s)"));
                Assert.Contains(Services.Calls, x => x.Path == "/api/v1/notifications" && x.Status == 200 && x.Body.Contains("\"include_player_ids\":[\"jugador-1\",\"jugador-2\"]"));
                // Takes the base64 body of the attachment ResultadoTarea_<host task key>.xls from
                // the raw message, removes its line breaks and decodes it as UTF-8. The sheet must
                // contain a header cell and the host task's description.
                System.Text.RegularExpressions.Match Attachment = System.Text.RegularExpressions.Regex.Match(Smtp.Messages.Single().Data, "filename=\"?ResultadoTarea_" + Host + ".xls\"?\r\n\r\n([A-Za-z0-9+/=\r\n]+?)\r\n\r\n");
                string Sheet = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Attachment.Groups[1].Value.Replace("\r\n", string.Empty)));
                Assert.Contains("Clave de tarea", Sheet);
                Assert.Contains("Equipo local", Sheet);
            }
            finally
            {
                StopMonitor(Monitor);
                Services.Stop();
                Smtp.Stop();
            }
        }

        /// <summary>
        /// Checks that an earlier run could not send are sent again by the monitor to the statistics
        /// service, which stores them; the queue then keeps only its header.
        /// </summary>
        [Fact]
        public void Statistics_QueuedChecks_AreSentByMonitor()
        {
            string Url = $"http://127.0.0.1:{FreePort()}/";
            NotificationServices.Program Services = NotificationServices.Program.Start(Url);
            LicenseCore.CLS_StatisticalService.ServiceUrl = Url + "Statistics";
            // A pipe-separated header with seven columns. <EOL> joins the header to one pending
            // check with seven matching fields.
            const string Header = "Hash|Producto|LicenciaMinetra|LicenciaProducto|FechaVerificacion|Referencia|Reintentos";
            string Queue = Path.Combine(BaseDir, "TEMP", "LOGSTAT", "LOGSTAT_SEND", "LOGSTAT.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(Queue));
            File.WriteAllText(Queue, $"{Header}<EOL>abc123|ServerZero|LIC-1|SERIE-1|{DateTime.Now}|equipo|3");
            int Port = FreePort();
            // Configure only gives the monitor a port and a due task; the queued check is sent by
            // the monitor itself.
            Configure(Port);
            CLS_Monitor_BAL Monitor = StartMonitor(Port);
            try
            {
                // Once the check is sent, the queue file is rewritten to the header alone.
                Assert.True(WaitFor(() => File.ReadAllText(Queue) == Header));
                // The submitted body carries the queued hash, and the service's answer carries Id
                // 1.
                Assert.Contains(Services.Calls, x => x.Path == "/Statistics/SubmitCheck" && x.Body.Contains("\"Hash\":\"abc123\"") && x.Answer.Contains("\"Id\":1"));
            }
            finally
            {
                StopMonitor(Monitor);
                Services.Stop();
            }
        }

        [Fact]
        public void RegisteredClient_IsSavedUnderNasaAppsAndFoundAgain()
        {
            int Port = FreePort();
            Configure(Port);
            CLS_Monitor_BAL Monitor = StartMonitor(Port);
            string Id = Guid.NewGuid().ToString();
            try
            {
                // One id connects three times. The last alias differs from the first only in case
                // and surrounding spaces.
                foreach (string Alias in new[] { "Caja 1", "Caja 2", " caja 1 " })
                {
                    CLS_ServerZeroClient Client = new CLS_ServerZeroClient(Id, Alias) { HostName = "127.0.0.1", Port = Port };
                    Client.Connect();
                    Client.Disconnect();
                }

                // The stored application keeps the last alias exactly as sent, spaces included.
                Assert.Equal(" caja 1 ", CLS_LorvavexApplication_BAL.GetLorvavexApplication(Id).Alias);
                // ' caja 1 ' adds no alias entry of its own, so the history holds Caja 1 and Caja
                // 2 once each.
                Assert.Equal(new[] { "Caja 1", "Caja 2" }, CLS_LorvavexApplication_BAL.LoadLorvavexApplicationsAlias(Id));
                Assert.Contains(CLS_LorvavexApplication_BAL.LoadLorvavexApplications(), x => x.Id == Id);
            }
            finally
            {
                StopMonitor(Monitor);
            }
        }

        /// <summary>
        /// Retry bookkeeping and conditional tasks of a requested run: a success after earlier
        /// failures is RETRY_OK; a failure counts one more attempt and, after the first,
        /// runs as REINTENTO under the chain's execution key; conditional tasks of the failing
        /// status run on the first failure only without retries, then every Retries attempts;
        /// NINGUNO always runs, TIME_OUT never here.
        /// </summary>
        [Theory]
        [InlineData(true, 2, 0, eTaskStatus.OK, eTaskStatus.OK, 0, "POR_USUARIO", true)]
        [InlineData(true, 2, 1, eTaskStatus.RETRY_OK, eTaskStatus.RETRY_OK, 0, "POR_USUARIO", true)]
        [InlineData(false, 2, 0, eTaskStatus.ERROR, eTaskStatus.ERROR, 1, "POR_USUARIO", false)]
        [InlineData(false, 0, 0, eTaskStatus.ERROR, eTaskStatus.ERROR, 1, "POR_USUARIO", true)]
        [InlineData(false, 2, 1, eTaskStatus.ERROR, eTaskStatus.ERROR, 2, "REINTENTO", false)]
        [InlineData(false, 2, 2, eTaskStatus.ERROR, eTaskStatus.ERROR, 3, "REINTENTO", true)]
        [InlineData(false, 2, 1, eTaskStatus.NINGUNO, eTaskStatus.ERROR, 2, "REINTENTO", true)]
        [InlineData(false, 0, 2, eTaskStatus.TIME_OUT, eTaskStatus.ERROR, 3, "REINTENTO", false)]
        public void Rules_RetryBookkeepingAndConditionalTasks(bool Succeeds, int Retries, int AttemptBefore, eTaskStatus Condition, eTaskStatus Expected, int AttemptAfter, string Mode, bool ConditionalRuns)
        {
            // Only the follow-up task is saved, because conditional tasks are looked up by key.
            // The task under test and its schedule are passed to PerformTask directly, without a
            // monitor.
            CLS_Configuration_DAL Dal = NewConfiguration(FreePort());
            string FollowUp = Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.MONITOREAR_EQUIPO_EN_RED, Server = "127.0.0.1" });
            // The host decides success or failure: loopback answers, while a name under the
            // reserved .invalid domain cannot resolve.
            CLS_Task_Info Task = new CLS_Task_Info { Key = "T", TaskType = eTipoTarea.MONITOREAR_EQUIPO_EN_RED, Server = Succeeds ? "127.0.0.1" : "equipo-inexistente.invalid" };
            CLS_ScheduledTask_Info Scheduled = new CLS_ScheduledTask_Info { Key = "S", TaskKey = "T", Retries = Retries, ConditionalTasks = new List<CLS_ConditionalTask_Info> { new CLS_ConditionalTask_Info { ConditionalTaskKey = FollowUp, Condition = Condition } } };
            // An earlier attempt brings the chain key 'cadena', which a failing retry reuses as
            // its ExecutionKey.
            CLS_Execution_Info Execution = new CLS_Execution_Info { ScheduledTaskKey = "S", CurrentAttempt = AttemptBefore, LastExecutionKey = AttemptBefore > 0 ? "cadena" : null };
            string ExecutionPath = Path.Combine(BaseDir, "TEMP", "Part006", Guid.NewGuid().ToString());
            CLS_PerformTask_BAL PerformTaskBal = new CLS_PerformTask_BAL { ExecutionBal = new CLS_Execution_BAL { ExecutionPath = ExecutionPath } };

            // A success after 0 earlier attempts is OK, and after 1 it is RETRY_OK; both reset the
            // attempt count to 0. A failure moves the count 0→1 as POR_USUARIO and 1→2 or 2→3 as
            // REINTENTO. The ERROR follow-up runs at once with Retries 0. With Retries 2 it stays
            // off at counts 1 and 2 and runs at 3.
            CLS_Bitacora_Info Run = PerformTaskBal.PerformTask(Task, Scheduled, Execution, eModoEjecucion.POR_USUARIO, null);

            Assert.Equal((int)Expected, Run.StatusId);
            Assert.Equal(AttemptAfter, Execution.CurrentAttempt);
            Assert.Equal(Mode, Run.ExecutingMode);
            // AttemptNumber holds the count before this run; Execution.CurrentAttempt holds the
            // count after it.
            Assert.Equal(AttemptBefore, Run.AttemptNumber);
            Assert.Equal(!Succeeds && AttemptBefore > 0, Run.ExecutionKey == "cadena");
            Assert.Equal(ConditionalRuns, PerformTaskBal.BitacoraListInfo.Any(x => x.ExecutingMode == "CONDICIONAL"));
            // Executing is cleared on return in every row, whether the run succeeded or failed.
            Assert.False(Execution.Executing);
            Directory.Delete(ExecutionPath, true);
        }
    }
}
