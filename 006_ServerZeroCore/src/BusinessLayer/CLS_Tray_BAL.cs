using ServerZeroCore.EntityObjects;
using ServerZeroCore.Global;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// La bandeja (TrayFileName, junto al servicio) corre en el escritorio del usuario de Windows y
    /// se conecta al servidor de sockets con el Id TrayClientId; abre los programas que piden las
    /// tareas.
    /// </summary>
    public static class CLS_Tray_BAL
    {
        public const string TrayClientId = "6c959444-97b6-4ff5-aed1-c99302e9132e";
        public const string TrayFileName = "ServerZeroTray.exe";

        private static readonly object TrayLock = new object();

        /// <summary>
        /// Returns when the tray is connected; otherwise starts it in the session of the configured
        /// user (the console user when none is set) and waits up to 30 s for it to connect. Throws
        /// when that can't be done. Outside Windows there are no user sessions: the tray is started
        /// as a plain process. One caller at a time, so the monitor and a task don't both start it.
        /// </summary>
        public static void VerifyTray(CLS_Configuration_BAL ConfigurationBal)
        {
            lock (TrayLock)
            {
                StartTray(ConfigurationBal);
            }
        }

        private static void StartTray(CLS_Configuration_BAL ConfigurationBal)
        {
            if (IsTrayConnected())
            {
                return;
            }

            string TrayPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TrayFileName);
            if (!File.Exists(TrayPath))
            {
                throw new Exception($"No se encontró la aplicación de la bandeja ({TrayPath}).");
            }

            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                Process.Start(new ProcessStartInfo(TrayPath) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(TrayPath) })?.Dispose();
            }
            else
            {
                CLS_GeneralConfig_Info GeneralConfig = ConfigurationBal?.GetEntityGeneralConfig();
                string WinUser = string.IsNullOrWhiteSpace(GeneralConfig?.WinUser) ? Funciones.GetWindowsCurrentUserName() : GeneralConfig.WinUser.Trim();
                int SessionId = Funciones.GetWindowsUserSessionId(WinUser);
                if (SessionId < 0)
                {
                    throw new Exception($"El usuario {WinUser} no tiene una sesión iniciada.");
                }

                // One tray per session: one that is already running only gets time to connect.
                if (!Process.GetProcessesByName(Path.GetFileNameWithoutExtension(TrayFileName)).Any(x => x.SessionId == SessionId))
                {
                    StartInSession(TrayPath, SessionId);
                }
            }

            DateTime Limit = DateTime.Now.AddSeconds(30);
            while (!IsTrayConnected())
            {
                if (DateTime.Now > Limit)
                {
                    throw new Exception("La aplicación de la bandeja no se conectó al servidor.");
                }
                Thread.Sleep(500);
            }
        }

        private static bool IsTrayConnected()
        {
            return GeneralProperties.SocketServer != null && GeneralProperties.SocketServer.ConnectedClientBal.FindClient(TrayClientId) != null;
        }

        private static void StartInSession(string FilePath, int SessionId)
        {
            if (!WTSQueryUserToken(SessionId, out IntPtr Token))
            {
                throw new Win32Exception();
            }
            try
            {
                STARTUPINFO StartupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = @"winsta0\default" };
                if (!CreateProcessAsUser(Token, FilePath, null, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, Path.GetDirectoryName(FilePath), ref StartupInfo, out PROCESS_INFORMATION ProcessInfo))
                {
                    throw new Win32Exception();
                }
                CloseHandle(ProcessInfo.hProcess);
                CloseHandle(ProcessInfo.hThread);
            }
            finally
            {
                CloseHandle(Token);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(int SessionId, out IntPtr Token);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CreateProcessAsUser(IntPtr Token, string ApplicationName, string CommandLine, IntPtr ProcessAttributes, IntPtr ThreadAttributes, bool InheritHandles, uint CreationFlags, IntPtr Environment, string CurrentDirectory, ref STARTUPINFO StartupInfo, out PROCESS_INFORMATION ProcessInformation);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr Handle);
    }
}
