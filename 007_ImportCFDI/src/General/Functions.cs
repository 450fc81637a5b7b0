using System;
using System.Diagnostics;
using System.IO;

namespace ImportCFDI.General
{
    /// <summary>
    /// Utilerías generales de la importación.
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// Agrega el mensaje con fecha y hora a Temp/Logs/yyyy-MM-dd/{logName}.txt bajo la carpeta
        /// de la aplicación; un error al escribir va a Trace y no se lanza.
        /// </summary>
        public static void Log(string message, string logName)
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "Logs", $"{DateTime.Now:yyyy-MM-dd}");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                File.AppendAllText(Path.Combine(path, logName + ".txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss fff} - {message}{Environment.NewLine}");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LOG: " + ex.Message);
            }
        }
    }
}
