using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.BusinessLayer;
using ServerZeroCore.Global;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace ServerZero
{
    /// <summary>
    /// Inicio del servidor de tareas en consola: corre el monitor hasta Ctrl+C o SIGTERM.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            GeneralProperties.SocketServer = new CLS_SocketServer();
            GeneralProperties.SocketClient = new CLS_ServerZeroClient();
            CLS_Monitor_BAL Monitor = new CLS_Monitor_BAL { InstallInfo = LoadInstallInfo() };

            using (ManualResetEvent Stopped = new ManualResetEvent(false))
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    Stopped.Set();
                };
                StopOnSignals(Stopped);

                Monitor.Start();
                Funciones.Log("ServerZero iniciado", EventLogEntryType.Information, 0);
                Stopped.WaitOne();
            }

            Monitor.Stop();
            GeneralProperties.SocketServer.Stop();
            GeneralProperties.SocketClient.Disconnect();
            Funciones.Log("ServerZero detenido", EventLogEntryType.Information, 0);
            // The monitor's threads may still be sleeping (CheckTray waits 60 s after an abort): end them with the process.
            Environment.Exit(0);
        }

        /// <summary>
        /// Without the install information the licence check never passes; the monitor still runs.
        /// </summary>
        private static ServerZeroCore.EntityObjects.CLS_Install_Info LoadInstallInfo()
        {
            try
            {
                return CLS_WinRegistry_BAL.LoadDemoInfo();
            }
            catch (Exception ex)
            {
                Funciones.Log(ex.Message, EventLogEntryType.Error, 0);
                return null;
            }
        }

        /// <summary>
        /// Under Mono, SIGTERM and SIGINT are caught with Mono.Posix from the GAC (loaded by name,
        /// since the reference assemblies do not hold it; Mono raises CancelKeyPress only on a
        /// terminal); elsewhere Ctrl+C stops the program.
        /// </summary>
        private static void StopOnSignals(EventWaitHandle Stopped)
        {
            try
            {
                Assembly MonoPosix = Assembly.Load("Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
                Type UnixSignal = MonoPosix.GetType("Mono.Unix.UnixSignal", true);
                Type Signum = MonoPosix.GetType("Mono.Unix.Native.Signum", true);
                Array Signals = Array.CreateInstance(UnixSignal, 2);
                Signals.SetValue(Activator.CreateInstance(UnixSignal, Enum.Parse(Signum, "SIGTERM")), 0);
                Signals.SetValue(Activator.CreateInstance(UnixSignal, Enum.Parse(Signum, "SIGINT")), 1);
                MethodInfo WaitAny = UnixSignal.GetMethod("WaitAny", new Type[] { Signals.GetType() });
                new Thread(() =>
                {
                    WaitAny.Invoke(null, new object[] { Signals });
                    Stopped.Set();
                }) { IsBackground = true }.Start();
            }
            catch (Exception)
            {
            }
        }
    }
}
