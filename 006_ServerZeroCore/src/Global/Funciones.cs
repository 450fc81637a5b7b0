/*
 * Static helpers shared by the service. They cover file I/O that retries while another process
 * holds the file, logging to the console and the Windows event log, Spanish status texts, and the
 * text encodings of schedule days. They also list copies of a file by version, send SMTP mail,
 * build SQL connection strings, ping hosts, and find Windows session users through WTS and WMI.
 * The three file helpers all go through RetryWhileLocked, and the WTS lookups all go through
 * GetWindowsSessions and GetSessionUserName, which free the native buffers in finally blocks. Log
 * swallows its own failures, while most Windows-user wrappers rethrow with the method name
 * prefixed.
 */
using ServerZeroCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;

namespace ServerZeroCore.Global
{
    public static class Funciones
    {
        #region Archivos
        /// <summary>
        /// The file helpers retry while the file is locked by another process, for up to TimeOut
        /// milliseconds; a missing file or folder fails at once.
        /// </summary>
        public static string FileReadAllText(string FilePath, double TimeOut = 10000)
        {
            // Returns the text once the file is readable; once the deadline passes, the last
            // locking IOException propagates to the caller.
            return RetryWhileLocked(() => File.ReadAllText(FilePath), TimeOut);
        }

        public static void FileWriteAllText(string FilePath, string Content, double TimeOut = 10000)
        {
            // The lambda returns a dummy true only because RetryWhileLocked is generic over a
            // result.
            RetryWhileLocked(() => { File.WriteAllText(FilePath, Content); return true; }, TimeOut);
        }

        public static void FileAppendAllText(string FilePath, string Content, double TimeOut = 10000)
        {
            // Creates the file if it is absent, as File.AppendAllText does; only locking errors
            // are retried.
            RetryWhileLocked(() => { File.AppendAllText(FilePath, Content); return true; }, TimeOut);
        }

        /// <summary>
        /// Generic, so value-returning reads and void writes share one retry loop.
        /// </summary>
        private static T RetryWhileLocked<T>(Func<T> Action, double TimeOut)
        {
            // The deadline is fixed once, before the first try: with the default 10000, attempts
            // stop about 10 s after the call, not 10 s after each failure.
            DateTime Limit = DateTime.Now.AddMilliseconds(TimeOut);
            while (true)
            {
                try
                {
                    // The first success returns at once; the only cap on retries is time.
                    return Action();
                }
                catch (IOException ex) when (!(ex is FileNotFoundException) && !(ex is DirectoryNotFoundException) && DateTime.Now < Limit)
                {
                    // The filter lets non-IO exceptions, missing-path errors and any IOException
                    // after the deadline escape immediately; otherwise it waits 50 ms and tries
                    // again, which is roughly 200 tries in 10 s.
                    Thread.Sleep(50);
                }
            }
        }
        #endregion

        #region Bitácora del sistema
        /// <summary>
        /// Event source registered under the Application log on first use.
        /// </summary>
        private const string EventSource = "ServerZero";

        /// <summary>
        /// Escribe en la consola y en el registro de eventos de Windows; nunca lanza excepciones.
        /// </summary>
        public static void Log(string Message, EventLogEntryType Type, int EventId = 0)
        {
            // The console line is written before and outside the try, so it still appears when the
            // event log cannot be used.
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{Type}] {Message}");
            try
            {
                // Creating a source needs administrative rights; if that or the write fails, the
                // empty catch drops the entry.
                if (!EventLog.SourceExists(EventSource))
                {
                    EventLog.CreateEventSource(EventSource, "Application");
                }
                EventLog.WriteEntry(EventSource, Message, Type, EventId);
            }
            catch
            {
            }
        }
        #endregion

        #region Tareas
        /// <summary>
        /// New random GUID as text in its default hyphenated 36-character form.
        /// </summary>
        public static string GenerateId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Only OK varies by task type; an unlisted task type gets "Correcto.", and NINGUNO or an
        /// unknown status gets "Sin estatus.".
        /// </summary>
        public static string GetStatusDescription(Enumeradores.eTaskStatus Status, Enumeradores.eTipoTarea TaskType)
        {
            switch (Status)
            {
                case Enumeradores.eTaskStatus.OK:
                    switch (TaskType)
                    {
                        case Enumeradores.eTipoTarea.EJECUTAR_APLICACION: return "Aplicación ejecutada correctamente.";
                        case Enumeradores.eTipoTarea.LISTA_DE_TAREAS: return "Lista de tareas ejecutada correctamente.";
                        case Enumeradores.eTipoTarea.ENVIAR_CORREO: return "Correo enviado correctamente.";
                        case Enumeradores.eTipoTarea.ENVIAR_NOTIFICACION_PUSH: return "Notificación push enviada correctamente.";
                        case Enumeradores.eTipoTarea.MONITOREAR_APLICACION: return "La aplicación está en ejecución.";
                        case Enumeradores.eTipoTarea.MONITOREAR_BASE_DE_DATOS: return "La base de datos está disponible.";
                        case Enumeradores.eTipoTarea.MONITOREAR_EQUIPO_EN_RED: return "El equipo está disponible en la red.";
                        case Enumeradores.eTipoTarea.EJECUTAR_PROCESO: return "Proceso ejecutado correctamente.";
                        // Both notification-request types share one message.
                        case Enumeradores.eTipoTarea.SOLICITUD_DE_NOTIFICACION:
                        case Enumeradores.eTipoTarea.SOLICITUD_DE_NOTIFICACION_POR_WEB_SERVICE: return "Solicitud de notificación enviada correctamente.";
                        default: return "Correcto.";
                    }
                case Enumeradores.eTaskStatus.RETRY_OK: return "Correcto después de reintentar.";
                case Enumeradores.eTaskStatus.ERROR: return "Error.";
                case Enumeradores.eTaskStatus.TIME_OUT: return "Tiempo de espera agotado.";
                default: return "Sin estatus.";
            }
        }

        /// <summary>
        /// Copies of the file with the same name in its folder and subfolders, newest file version
        /// first (then newest write).
        /// </summary>
        public static List<CLS_Version_Info> GetVersions(string FilePath)
        {
            // Returns an empty list, not null, when the path is blank or its folder does not
            // exist.
            List<CLS_Version_Info> Versions = new List<CLS_Version_Info>();
            if (string.IsNullOrWhiteSpace(FilePath) || !Directory.Exists(Path.GetDirectoryName(FilePath)))
            {
                return Versions;
            }
            // The file name itself is the search pattern, so every same-named file in the folder
            // and all its subfolders is found.
            foreach (string File in Directory.GetFiles(Path.GetDirectoryName(FilePath), Path.GetFileName(FilePath), SearchOption.AllDirectories))
            {
                // A missing or unparsable FileVersion leaves FileVersion null, so 0.0 is used and
                // such files sort below any higher version.
                Version.TryParse(FileVersionInfo.GetVersionInfo(File).FileVersion, out Version FileVersion);
                Versions.Add(new CLS_Version_Info { FileName = File, Version = FileVersion ?? new Version(0, 0) });
            }
            // Ties on version are broken by each file's last write time, newest first.
            return Versions.OrderByDescending(x => x.Version).ThenByDescending(x => System.IO.File.GetLastWriteTime(x.FileName)).ToList();
        }

        /// <summary>
        /// Days of week are stored as one digit per day (DayOfWeek value), e.g. Monday and Friday
        /// as "15".
        /// </summary>
        public static IEnumerable<string> ConvertSelectedDaysOfWeek(DayOfWeek[] DaysOfWeek)
        {
            // Duplicates are removed and the days sorted, so a selection always encodes the same
            // way: {Friday, Monday, Friday} yields "1","5", and null yields nothing.
            return (DaysOfWeek ?? new DayOfWeek[0]).Distinct().OrderBy(x => x).Select(x => ((int)x).ToString());
        }

        public static IEnumerable<DayOfWeek> GetSelectedDaysOfWeek(string DaysOfWeek)
        {
            // Inverse of the encoding: each character '0'..'6' becomes the DayOfWeek with that
            // number and any other character is ignored, e.g. "1,5" gives Monday and Friday.
            return (DaysOfWeek ?? string.Empty).Where(x => x >= '0' && x <= '6').Select(x => (DayOfWeek)(x - '0')).Distinct();
        }

        /// <summary>
        /// Days of month are stored comma-separated, e.g. "1,15,31"; values outside 1-31 are dropped.
        /// </summary>
        public static IEnumerable<int> GetSelectedDaysOfMonth(string DaysOfMonth)
        {
            // Null or empty input yields nothing, and empty pieces such as the gap in ",," are
            // skipped.
            foreach (string Day in (DaysOfMonth ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Pieces that are not numbers, or fall outside 1-31, are dropped without notice,
                // e.g. " 1, x,32,15" yields 1 and 15; duplicates are kept.
                if (int.TryParse(Day.Trim(), out int Value) && Value >= 1 && Value <= 31)
                {
                    // Lazy iterator: the string is parsed again each time the result is
                    // enumerated.
                    yield return Value;
                }
            }
        }

        public static string GetMonthString(int Month)
        {
            // Mexican Spanish month name, ignoring user overrides of the culture; these names come
            // in lowercase.
            string Name = new CultureInfo("es-MX", false).DateTimeFormat.GetMonthName(Month);
            // Capitalizes the first letter only, e.g. 3 gives "Marzo"; an empty name is returned
            // unchanged.
            return string.IsNullOrEmpty(Name) ? Name : char.ToUpper(Name[0]) + Name.Substring(1);
        }
        #endregion

        #region Correo, red y base de datos
        /// <summary>
        /// Sends the template as HTML through the configured SMTP server. Receivers and CC take
        /// several addresses separated by ';' or ','. Attachments that do not exist are skipped.
        /// </summary>
        public static bool SendMail(CLS_EmailConfig_Info EmailConfig, CLS_EmailTemplate_Info EmailTemplate, List<string> Attachments)
        {
            // Missing configuration or template throws rather than returning false; SMTP errors
            // also propagate, so true means Send completed.
            if (EmailConfig == null)
            {
                throw new Exception("No se encontró la configuración de correo.");
            }
            if (EmailTemplate == null)
            {
                throw new Exception("No se encontró la plantilla de correo.");
            }

            char[] Separators = new char[] { ';', ',' };
            // Disposing both at the end also releases the attachments' file handles.
            using (MailMessage Mail = new MailMessage())
            using (SmtpClient Smtp = new SmtpClient(EmailConfig.Server, EmailConfig.Port))
            {
                // Login doubles as the sender address, so it must be a valid e-mail address or
                // MailAddress throws before anything is sent.
                Mail.From = new MailAddress(EmailConfig.Login);
                foreach (string Address in (EmailTemplate.Receivers ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A malformed address throws FormatException, and nothing is sent.
                    Mail.To.Add(Address.Trim());
                }
                foreach (string Address in (EmailTemplate.CC ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries))
                {
                    Mail.CC.Add(Address.Trim());
                }
                Mail.Subject = EmailTemplate.Subject;
                Mail.Body = EmailTemplate.Body;
                Mail.IsBodyHtml = true;
                if (Attachments != null)
                {
                    // Existence is checked when sending; a missing path is skipped without notice.
                    foreach (string Attachment in Attachments.Where(File.Exists))
                    {
                        Mail.Attachments.Add(new Attachment(Attachment));
                    }
                }

                Smtp.EnableSsl = EmailConfig.EnableSSL;
                // Authenticates with the same login used as the From address.
                Smtp.Credentials = new NetworkCredential(EmailConfig.Login, EmailConfig.Password);
                Smtp.Send(Mail);
            }
            return true;
        }

        /// <summary>
        /// SQL Server login when a user is given, Windows authentication otherwise.
        /// </summary>
        public static string BuildSQLConnectionString(string Server, string User, string Password, string DataBase)
        {
            // Connection timeout of 15 seconds; a null server becomes an empty data source.
            SqlConnectionStringBuilder Builder = new SqlConnectionStringBuilder { DataSource = Server ?? string.Empty, ConnectTimeout = 15 };
            // A blank database leaves the login's default database in effect.
            if (!string.IsNullOrWhiteSpace(DataBase))
            {
                Builder.InitialCatalog = DataBase;
            }
            // No user means Windows authentication, and the password is ignored; e.g. ("srv", "",
            // "x", "db") gives integrated security on catalog db.
            if (string.IsNullOrWhiteSpace(User))
            {
                Builder.IntegratedSecurity = true;
            }
            else
            {
                Builder.UserID = User;
                Builder.Password = Password ?? string.Empty;
            }
            return Builder.ConnectionString;
        }

        /// <summary>
        /// Returns false with a reason both when a reply arrives without success and when the ping
        /// throws, for example on an unknown host name.
        /// </summary>
        public static bool IsHostAvailable(string Host, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            try
            {
                using (Ping Ping = new Ping())
                {
                    // Waits up to 5000 ms for the echo reply.
                    IPStatus Status = Ping.Send(Host, 5000).Status;
                    if (Status == IPStatus.Success)
                    {
                        return true;
                    }
                    ErrorMessage = $"El equipo {Host} no respondió ({Status}).";
                }
            }
            catch (Exception ex)
            {
                // Ping wraps lower-level failures in PingException, so the inner exception's
                // message is used when one exists.
                ErrorMessage = $"El equipo {Host} no respondió: {(ex.InnerException ?? ex).Message}";
            }
            return false;
        }
        #endregion

        #region Usuarios de Windows
        /// <summary>
        /// Usuario de la sesión activa de la consola (WTS).
        /// </summary>
        public static string GetWindowsCurrentUserName()
        {
            try
            {
                // Reads the user of the physical console session through the WTS query; errors are
                // rethrown as a plain Exception with the method name prefixed.
                return GetSessionUserName((int)WTSGetActiveConsoleSessionId());
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetWindowsCurrentUserName: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Usuarios con sesión iniciada en el equipo (WTS), sin repetir.
        /// </summary>
        public static List<string> GetWindowsUsersNames()
        {
            try
            {
                // Comparison ignores case, so a user with several sessions appears once.
                return GetWindowsSessions().Select(x => x.Value).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetWindowsUsersNames: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Sesión (WTS) del usuario indicado; -1 si no tiene sesión iniciada.
        /// </summary>
        public static int GetWindowsUserSessionId(string UserName)
        {
            // Returns the first matching session in enumeration order, ignoring case; WTS errors
            // propagate unwrapped here.
            foreach (KeyValuePair<int, string> Session in GetWindowsSessions())
            {
                if (Session.Value.Equals(UserName, StringComparison.OrdinalIgnoreCase))
                {
                    return Session.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Dueño del proceso (WMI Win32_Process.GetOwner).
        /// </summary>
        public static string GetProcessUserName(int ProcessId)
        {
            try
            {
                // ProcessId is an int, so the query text always contains a plain number.
                using (ManagementObjectSearcher Searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Process WHERE ProcessId = {ProcessId}"))
                {
                    foreach (ManagementObject Process in Searcher.Get())
                    {
                        string[] Owner = new string[2];
                        // GetOwner fills the array with user then domain and returns 0 on success;
                        // any other code moves on to the next result.
                        if (Convert.ToInt32(Process.InvokeMethod("GetOwner", Owner)) == 0)
                        {
                            return Owner[0];
                        }
                    }
                }
                // Null when no process has that id or its owner could not be read.
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetProcessUserName: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Session id and user name of each session with a user.
        /// </summary>
        private static List<KeyValuePair<int, string>> GetWindowsSessions()
        {
            List<KeyValuePair<int, string>> Sessions = new List<KeyValuePair<int, string>>();
            // On failure, Win32Exception picks up the error code that SetLastError preserved from
            // this call.
            if (!WTSEnumerateSessions(IntPtr.Zero, 0, 1, out IntPtr SessionInfo, out int Count))
            {
                throw new System.ComponentModel.Win32Exception();
            }
            try
            {
                // The native buffer is an array of Count WTS_SESSION_INFO structs, so entry i is
                // read at the base address plus i * Size.
                int Size = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                for (int i = 0; i < Count; i++)
                {
                    WTS_SESSION_INFO Info = (WTS_SESSION_INFO)Marshal.PtrToStructure(new IntPtr(SessionInfo.ToInt64() + i * Size), typeof(WTS_SESSION_INFO));
                    // Sessions whose user name is blank are skipped; a failing name query throws
                    // out of the loop, and the finally still frees the array.
                    string User = GetSessionUserName(Info.SessionId);
                    if (!string.IsNullOrWhiteSpace(User))
                    {
                        Sessions.Add(new KeyValuePair<int, string>(Info.SessionId, User));
                    }
                }
            }
            finally
            {
                // The array belongs to WTS and must be released with WTSFreeMemory, even when
                // reading it throws.
                WTSFreeMemory(SessionInfo);
            }
            return Sessions;
        }

        private static string GetSessionUserName(int SessionId)
        {
            const int WTSUserName = 5;
            if (!WTSQuerySessionInformation(IntPtr.Zero, SessionId, WTSUserName, out IntPtr Buffer, out int Bytes))
            {
                throw new System.ComponentModel.Win32Exception();
            }
            try
            {
                // The buffer holds a null-terminated UTF-16 string because the import is declared
                // Unicode.
                return Marshal.PtrToStringUni(Buffer);
            }
            finally
            {
                // Freed only after the string has been copied into managed memory, so the returned
                // value stays valid.
                WTSFreeMemory(Buffer);
            }
        }

        /// <summary>
        /// Sequential layout keeps the fields in native order for PtrToStructure; WinStationName
        /// stays a raw pointer and is never read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WTS_SESSION_INFO
        {
            public int SessionId;
            public IntPtr WinStationName;
            public int State;
        }

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        /// <summary>
        /// SetLastError keeps the failure code for Win32Exception.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSEnumerateSessions(IntPtr Server, int Reserved, int Version, out IntPtr SessionInfo, out int Count);

        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr Server, int SessionId, int InfoClass, out IntPtr Buffer, out int Bytes);

        /// <summary>
        /// Releases buffers allocated by the two WTS calls above.
        /// </summary>
        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr Memory);
        #endregion
    }
}
