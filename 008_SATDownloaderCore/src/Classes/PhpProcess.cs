/*
 * Builds command lines for a bundled php.exe running one of three scripts (download, cancelled,
 * UUID) and runs them through cmd.exe, returning the script's standard output. The three builder
 * methods resolve the interpreter and script paths, check the output folder and create it if it is
 * missing, then remove double quotes from user values before quoting them. The resulting string
 * goes to RunProcess(string, int). The execution path, set by the constructor or SetExecutionPath,
 * is shared state that roots both the resolved file paths and the child's working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using SATDownloaderCore.Entities;
using SATDownloaderCore.Entities.Enums;

namespace SATDownloaderCore.Classes
{
    public class PhpProcess
    {
        private const string _scriptFileName = @"scripts\download.php";
        private const string _scriptCancellatedFileName = @"scripts\cancellated.php";
        private const string _scriptUUIDFileName = @"scripts\uuid.php";
        private const string _phpFileName = @"php\php.exe";
        /// <summary>
        /// True only for a non-blank execution path; otherwise relative paths resolve against the
        /// current directory.
        /// </summary>
        private bool _overwritePath { get; set; }
        private string _executionPath { get; set; } = string.Empty;
        public PhpProcess(string executionPath = "") 
        {
            _executionPath = executionPath;
            _overwritePath = !string.IsNullOrWhiteSpace(_executionPath);
        }
        public void SetExecutionPath(string executionPath)
        {
            _executionPath = executionPath;
            _overwritePath = !string.IsNullOrWhiteSpace(_executionPath);
        }
        public string RunProcess(DownloadInfo downloadInfo, bool isCiecAuth, bool isCancellated, int timeInMinutes = 0)
        {
            string parameters = GetParameters(downloadInfo, isCiecAuth, isCancellated);
            return RunProcess(parameters, timeInMinutes);
        }

        public string RunProcess(string parameters, int timeInMinutes = 0)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            // The parameters begin with the quoted php.exe path, and an extra quote is placed in
            // front of them for cmd.exe's /C handling.
            p.StartInfo.Arguments = "/C \"" + parameters;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.WorkingDirectory = (this._overwritePath) ? this._executionPath : Environment.CurrentDirectory;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // Standard output is read asynchronously before waiting, so the child can keep writing
            // to the pipe while this method waits for it to exit.
            var output = p.StandardOutput.ReadToEndAsync();
            if (timeInMinutes > 0)
            {
                // Minutes become milliseconds; for example, 5 gives 300000.
                if (!p.WaitForExit(timeInMinutes * 60000))
                {
                    p.Kill();
                    // After a timeout kill, output is returned only if the read had already
                    // finished; otherwise the result is an empty string.
                    return output.IsCompleted ? output.Result : string.Empty;
                }
            }
            else
                p.WaitForExit();
            return output.Result;
        }

        private string GetParameters(DownloadInfo downloadInfo, bool isCiecAuth, bool isCancellated)
        {
            string phpFile = (this._overwritePath) ? new FileInfo(Path.Combine(this._executionPath, _phpFileName)).FullName : new FileInfo(_phpFileName).FullName;
            // Picks the cancelled script when isCancellated is set and the download script
            // otherwise, each rooted at the execution path when one is set.
            string script = (isCancellated) ? (this._overwritePath) ? new FileInfo(Path.Combine(this._executionPath, _scriptCancellatedFileName)).FullName : new FileInfo(_scriptCancellatedFileName).FullName : (this._overwritePath) ? new FileInfo(Path.Combine(this._executionPath, _scriptFileName)).FullName : new FileInfo(_scriptFileName).FullName;
            // Each date is wrapped in quotes below because the format contains a space.
            string startDate = downloadInfo.StartDate.ToString("dd-MM-yyyy HH:mm:ss");
            string endDate = downloadInfo.EndDate.ToString("dd-MM-yyyy HH:mm:ss");
            int emited = (downloadInfo.Emited ? 1 : 0);
            int received = (downloadInfo.Received ? 1 : 0);
            string outputPath = downloadInfo.OutputFolder;
            // An output folder that is null, empty or whitespace is rejected; a valid one is
            // created if it does not exist.
            if (string.IsNullOrEmpty(outputPath?.Trim()))
                throw new Exception("Se requiere definir la ruta donde almacenar los archivos.");
            this.VerifyFolder(outputPath);
            string cerPath = downloadInfo.CerFolder;
            // The FIEL folder is required even for CIEC authentication, although only the FIEL
            // branch appends it.
            if (string.IsNullOrEmpty(cerPath?.Trim()))
                throw new Exception("Se requiere definir la ruta donde se recuperaran los archivos de la FIEL.");
            // The order is php, script, start, end, emitted flag, received flag, numeric type and
            // output folder, followed by the authentication arguments; the trailing space
            // separates them.
            string arguments = $"\"{phpFile}\" \"{script}\" \"{startDate}\" \"{endDate}\" {emited} {received} {(int)downloadInfo.DownloadType} \"{StripQuotes(outputPath)}\" ";
            if(isCiecAuth)
            {
                if (String.IsNullOrEmpty(downloadInfo.Rfc) || String.IsNullOrEmpty(downloadInfo.Ciec))
                {
                    throw new Exception("Se requiere tener configurado el RFC y CIEC");
                }
                arguments += $"\"{StripQuotes(downloadInfo.Rfc)}\" \"{StripQuotes(downloadInfo.Ciec)}\"";
            }
            else
            {
                arguments += $"\"{StripQuotes(cerPath)}\"";
            }
            return arguments;
        }

        /// <summary>
        /// Uses the same positional layout for uuid.php with CIEC credentials; rfc and ciec are not
        /// checked here.
        /// </summary>
        public string GetUUIDParametersCIEC(string uuidFile, bool isEmited, string outputPath, string rfc, string ciec, DownloadType downloadType)
        {
            string phpFile = (_overwritePath) ? new FileInfo(Path.Combine(_executionPath, _phpFileName)).FullName : new FileInfo(_phpFileName).FullName;
            string script = (_overwritePath) ? new FileInfo(Path.Combine(_executionPath, _scriptUUIDFileName)).FullName : new FileInfo(_scriptUUIDFileName).FullName;

            if (string.IsNullOrEmpty(outputPath?.Trim()))
                throw new Exception("Se requiere definir la ruta donde almacenar los archivos.");
            this.VerifyFolder(outputPath);

            return $"\"{phpFile}\" \"{script}\" \"{StripQuotes(uuidFile)}\" {(isEmited ? 1 : 0)} {(int)downloadType} \"{StripQuotes(outputPath)}\" \"{StripQuotes(rfc)}\" \"{StripQuotes(ciec)}\"";
        }

        /// <summary>
        /// The FIEL variant places the output folder and the FIEL folder last and requires both to
        /// be non-blank.
        /// </summary>
        public string GetUUIDParameters(string uuidFile, bool isEmited, string outputPath, string cerPath, DownloadType downloadType)
        {
            string phpFile = (this._overwritePath) ? new FileInfo(Path.Combine(this._executionPath, _phpFileName)).FullName : new FileInfo(_phpFileName).FullName;
            string script = (this._overwritePath) ? new FileInfo(Path.Combine(this._executionPath, _scriptUUIDFileName)).FullName : new FileInfo(_scriptUUIDFileName).FullName;
            string arguments = $"\"{phpFile}\" \"{script}\" \"{StripQuotes(uuidFile)}\" {(isEmited ? 1 : 0)} {(int)downloadType} ";
            
            if (string.IsNullOrEmpty(outputPath?.Trim()))
                throw new Exception("Se requiere definir la ruta donde almacenar los archivos.");
            this.VerifyFolder(outputPath);
            if (string.IsNullOrEmpty(cerPath?.Trim()))
                throw new Exception("Se requiere definir la ruta donde se recuperaran los archivos de la FIEL.");
            arguments += $"\"{StripQuotes(outputPath)}\" \"{StripQuotes(cerPath)}\"";
            return arguments;
        }
        private void VerifyFolder(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        /// <summary>
        /// Removing quotes keeps a value from closing its surrounding quotes early; null stays null
        /// and interpolates as empty.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value?.Replace("\"", string.Empty);
        }
    }
}
