using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.BusinessLayer;
using ServerZeroCore.DataLayer;
using ServerZeroCore.EntityObjects;
using ServerZeroCore.Global;
using System;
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
    public class Part006_ServerZeroTests
    {
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// A fresh configuration on a free port holding one scheduled task that is due every
        /// minute; returns the scheduled task's key.
        /// </summary>
        private static string Configure(int Port)
        {
            File.Delete(Path.Combine(BaseDir, "CONFIG", "ServerZeroConfig.xml"));
            CLS_Configuration_DAL Dal = new CLS_Configuration_DAL();
            Dal.SaveGeneralConfig(new CLS_GeneralConfig_Info { ServicePort = Port, ClientPort = 3578 });
            string TaskKey = Dal.InsertTask(new CLS_Task_Info { TaskType = eTipoTarea.MONITOREAR_EQUIPO_EN_RED, TaskDescription = "Equipo local", Server = "127.0.0.1" });
            return Dal.InsertScheduledTask(new CLS_ScheduledTask_Info { TaskKey = TaskKey, Periodicity = ePeriodicidad.MONITOREO, Date = DateTime.Now.AddDays(-1) });
        }

        private static CLS_Monitor_BAL StartMonitor(int Port)
        {
            GeneralProperties.SocketServer = new CLS_SocketServer();
            GeneralProperties.SocketClient = new CLS_ServerZeroClient();
            CLS_Monitor_BAL Monitor = new CLS_Monitor_BAL { InstallInfo = new CLS_Install_Info { InstallationDate = DateTime.Now, LastVerificationDate = DateTime.Now } };
            Monitor.Start();
            Assert.True(WaitFor(() => GeneralProperties.SocketServer.Server != null && GeneralProperties.SocketServer.Server.Listening
                && ((IPEndPoint)GeneralProperties.SocketServer.Server.LocalEndpoint).Port == Port));
            return Monitor;
        }

        private static void StopMonitor(CLS_Monitor_BAL Monitor)
        {
            Monitor.Stop();
            GeneralProperties.SocketServer.Stop();
        }

        private static bool WaitFor(Func<bool> Condition)
        {
            for (int i = 0; i < 100 && !Condition(); i++)
            {
                Thread.Sleep(100);
            }
            return Condition();
        }

        private static int FreePort()
        {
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
                CLS_ServerZeroClient Client = new CLS_ServerZeroClient("5b1f0d2e-8c3a-4e6b-a7d9-2f4c6e8a0b1d", "Part006") { HostName = "127.0.0.1", Port = Port };
                Client.Connect();
                Response Echo = Client.SendRequest(new Request { ResquestType = eRequestType.ECHO });
                Response Perform = Client.SendRequest(new Request { ResquestType = eRequestType.PERFORM_TASK, Data = ScheduledTaskKey });
                Client.Disconnect();

                Assert.True(Echo.OK);
                Assert.True(Perform.OK);
                Assert.True(WaitFor(() => File.Exists(Path.Combine(BaseDir, "CONFIG", "EXECUTION", ScheduledTaskKey + ".json"))));
            }
            finally
            {
                StopMonitor(Monitor);
            }
        }

        [Fact]
        public void Licence_WithoutLicenceFile_IsRefusedAndTimerRunsNoTask()
        {
            int Port = FreePort();
            string ScheduledTaskKey = Configure(Port);
            CLS_Monitor_BAL Monitor = StartMonitor(Port);
            try
            {
                Thread.Sleep(2500);
                Assert.False(File.Exists(Path.Combine(BaseDir, "ServerZero.sys")));
                Assert.False((bool)typeof(CLS_Monitor_BAL).GetField("LicenseIsValid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Monitor));
                Assert.False(File.Exists(Path.Combine(BaseDir, "CONFIG", "EXECUTION", ScheduledTaskKey + ".json")));
            }
            finally
            {
                StopMonitor(Monitor);
            }
        }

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

            DateTime? Result = new CLS_Execution_BAL().GetLastScheduledDate(Task, DateTime.Parse(Now));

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
            string Path = System.IO.Path.Combine(BaseDir, "TEMP", "Part006", Guid.NewGuid().ToString());
            CLS_ScheduledTask_Info Task = new CLS_ScheduledTask_Info { Key = "T", Periodicity = ePeriodicidad.DIARIO, Date = new DateTime(2024, 1, 1), Time = new DateTime(2024, 1, 1, 9, 0, 0), Retries = 2, RetryTime = 15, Ocurrences = 3 };
            CLS_Execution_BAL ExecutionBal = new CLS_Execution_BAL { ExecutionPath = Path };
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
            if (Reload)
            {
                ExecutionBal = new CLS_Execution_BAL { ExecutionPath = Path };
            }

            Assert.Equal(Expected, ExecutionBal.IsTimeToExecuteTask(Task, DateTime.Parse(Now)).IsTimeToExecute);
            Directory.Delete(Path, true);
        }
    }
}
