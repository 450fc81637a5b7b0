/*
 * Keeps a local file queue of license verification records and submits them to a statistical
 * service. SendStatistics merges the pending queue LOGSTAT.txt into LOGSTAT_SEND/LOGSTAT.txt, adds
 * a check for the current run, submits the whole list, then rewrites the send file with the older
 * records still unconfirmed and appends a failed new check back to the queue; StatSendErrors
 * repeats only the submit-and-rewrite part. Both files share one text format: ProductCheckHeader,
 * then records each prefixed by "<EOL>" with fields split by "|". ConvertToLineProductCheck writes
 * that format and GetProductsCheck reads it back. A completed SendStatistics stamps
 * TEMP/LastVerify.date, which GetLastProductVerification falls back to when the service gives no
 * date.
 */
using LicenseCore;
using LicenseCore.EntityObjects;
using Microsoft.Win32;
using ServerZeroCore.Global;
using ServerZeroCore.Global.Authorization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ServerZeroCore.BusinessLayer
{
    internal class CLS_Estadisticas_BAL
    {
        /// <summary>
        /// Folder for LastVerify.date; SendStatistics creates it if it is missing before writing
        /// the date.
        /// </summary>
        private string TempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TEMP");
        /// <summary>
        /// Folder holding the pending queue LOGSTAT.txt and the LOGSTAT_SEND subfolder with the
        /// file that gets resubmitted.
        /// </summary>
        private string LogStatPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TEMP", "LOGSTAT");
        private const string LastVerifyDateFileName = "LastVerify.date";
        private const string LogStatFileName = "LOGSTAT.txt";
        /// <summary>
        /// First text of both queue files; its column order matches the order
        /// ConvertToLineProductCheck writes fields, and GetProductsCheck maps columns to properties
        /// by it. SendStatistics strips it from the queue text before appending to the send file,
        /// so only one header remains.
        /// </summary>
        public const string ProductCheckHeader = "Hash|Producto|LicenciaMinetra|LicenciaProducto|FechaVerificacion|Referencia|Reintentos";

        /// <summary>
        /// Builds a new FileInfo on each access, so Exists and Directory reflect the file at the
        /// time of the call rather than state cached from an earlier read.
        /// </summary>
        public FileInfo LogStatFullPath
        {
            get { return new FileInfo(Path.Combine(this.LogStatPath, CLS_Estadisticas_BAL.LogStatFileName)); }
        }

        /// <summary>
        /// Runs only when ServerZero.sys exists beside the application and a program serial key is
        /// configured; otherwise it returns without sending or stamping the date. Exceptions from
        /// the service or the final writes are rethrown prefixed with "SendStatistics: ", and then
        /// LastVerify.date is not updated.
        /// </summary>
        public void SendStatistics(DateTime check_date)
        {
            try
            {
                if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerZero.sys")))
                {
                    return;
                }

                // Reloads the global license config when it is absent or has no license, setting
                // ProgramCode to "ServerZero" after Load.
                if (GLOBAL.CONFIG == null || string.IsNullOrWhiteSpace(GLOBAL.CONFIG.License))
                {
                    GLOBAL.CONFIG = new CLS_LicenseConfig_Info("ServerZero");
                    GLOBAL.CONFIG.Load();
                    GLOBAL.CONFIG.ProgramCode = "ServerZero";
                }

                if (string.IsNullOrWhiteSpace(GLOBAL.CONFIG.ProgramSerialKey))
                {
                    return;
                }

                string FolderToSend = Path.Combine(this.LogStatPath, "LOGSTAT_SEND");
                string FileToSend = Path.Combine(FolderToSend, CLS_Estadisticas_BAL.LogStatFileName);
                // Merge step: errors here are swallowed, so a failed move leaves the queue file in
                // place for the next run and the send file as it was.
                try
                {
                    //Si hay más datos de los que se han podido enviar, es necesario intentar enviarlos.
                    if (this.LogStatFullPath.Exists)
                    {
                        if (!Directory.Exists(FolderToSend))
                        {
                            Directory.CreateDirectory(FolderToSend);
                        }

                        // When a send file already exists, the queue is moved to a temp file, its
                        // header text removed and the rest appended; that rest still starts with
                        // "<EOL>", so its records join the existing ones without a second header.
                        if (File.Exists(FileToSend))
                        {
                            string FileTemp = Path.Combine(FolderToSend, "LOGSTAT_TEMP.txt");
                                  
                            File.Move(LogStatFullPath.FullName, FileTemp);

                            var temp = File.ReadAllText(FileTemp);
                            temp = temp.Replace(CLS_Estadisticas_BAL.ProductCheckHeader, string.Empty);
                            Funciones.FileAppendAllText(FileToSend, temp, 10000d);
                            File.Delete(FileTemp);
                        }
                        else
                        {
                            // With no send file yet, the queue file simply becomes the send file,
                            // header included.
                            File.Move(LogStatFullPath.FullName, FileToSend);
                        }
                    }
                }
                catch { }

                // A missing or unreadable send file leaves data empty, so only the current check
                // is submitted.
                string data = string.Empty;
                try
                {
                    data = File.ReadAllText(FileToSend);
                }
                catch { }

                List<CLS_StatisticalService.CLS_ProductCheck_Info> ProductsCheck = null;
                if (!string.IsNullOrWhiteSpace(data))
                {
                    ProductsCheck = GetProductsCheck(data);
                }

                if (ProductsCheck == null) { ProductsCheck = new List<CLS_StatisticalService.CLS_ProductCheck_Info>(); }

                // The current run's check, marked isNew with zero retries; the hash is SHA-256 of
                // the serial key, the same value GetLastProductVerification queries by.
                CLS_StatisticalService.CLS_ProductCheck_Info CurrentProductCheck = new CLS_StatisticalService.CLS_ProductCheck_Info()
                {
                    Hash = LORVAVEX.PROCNASA.Funciones.GetHash_SHA256(GLOBAL.CONFIG.ProgramSerialKey),
                    Producto = GLOBAL.CONFIG.ProgramCode,
                    LicenciaMinetra = GLOBAL.CONFIG.License,
                    LicenciaProducto = GLOBAL.CONFIG.ProgramSerialKey,
                    FechaVerificacion = check_date,
                    Referencia = SystemInformation.ComputerName,
                    Reintentos = 0,
                    isNew = true
                };
                ProductsCheck.Add(CurrentProductCheck);

                StatisticalServiceCredentials cred = new StatisticalServiceCredentials();
                CLS_StatisticalService ts = new CLS_StatisticalService(cred.Username, cred.Password);
                // The returned list replaces the local one; below, an Id above zero is taken as
                // confirmation that the service stored the record.
                ProductsCheck = ts.SubmitCheck(ProductsCheck);

                // Rebuilt send file content: the header plus only the older records still
                // unconfirmed.
                StringBuilder sFileToSendContent = new StringBuilder();
                sFileToSendContent.Append(CLS_Estadisticas_BAL.ProductCheckHeader);
                foreach (var d in ProductsCheck)
                {
                    try
                    {

                        // A new check that the service did not confirm is not kept in the send
                        // file; it is appended to the queue file, so the next SendStatistics
                        // merges it back. Example: first run, no queue and no send file, service
                        // unreachable, Id 0, so LOGSTAT.txt is created holding the header and this
                        // one record.
                        if (d.isNew)
                        {
                            //Si el producto ha sido transmitido y ha retornado un id correspondiente a la BD, se omite el guardado.
                            if (d.Id > 0)
                            {
                                continue;
                            }

                            //Fue imposible transmitir y se guarda en la cola de transmisión
                            if (!this.LogStatFullPath.Directory.Exists)
                            {
                                Directory.CreateDirectory(this.LogStatFullPath.DirectoryName);
                            }

                            StringBuilder sLogStat = new StringBuilder();
                            // The header is written only when the queue file does not exist yet,
                            // so repeated failures append records under one header.
                            if (!this.LogStatFullPath.Exists)
                            {
                                sLogStat.Append(CLS_Estadisticas_BAL.ProductCheckHeader);
                            }

                            d.Reintentos = 0;
                            sLogStat.Append(this.ConvertToLineProductCheck(d));
                            Funciones.FileAppendAllText(LogStatFullPath.FullName, sLogStat.ToString(), 10000d);
                            continue;

                        }

                        // Older records stay only while unconfirmed and with fewer than 50
                        // retries; one with Reintentos 50 or more is dropped from the file even
                        // though never confirmed.
                        if (!d.isNew && d.Id <= 0 && d.Reintentos < 50)
                        {
                            sFileToSendContent.Append(this.ConvertToLineProductCheck(d));
                        }
                    }
                    catch { }

                }

                // Rewritten only if the send file exists; when everything it held was confirmed,
                // it is left holding just the header.
                if (File.Exists(FileToSend))
                {
                    Funciones.FileWriteAllText(FileToSend, sFileToSendContent.ToString(), 10000d);
                }

                // Stamps the check date in the fixed format yyyy-MM-dd HH:mm:ss, which
                // GetLastLocalProductVerificationDate parses back.
                string file = Path.Combine(this.TempPath, CLS_Estadisticas_BAL.LastVerifyDateFileName);
                if (!Directory.Exists(this.TempPath))
                {
                    Directory.CreateDirectory(this.TempPath);
                }
                Funciones.FileWriteAllText(file, check_date.ToString("yyyy-MM-dd HH:mm:ss"), 10000d);
            }
            catch (Exception ex)
            {
                throw new Exception("SendStatistics: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Retries only the send file; it does not merge the queue or add a new check. On failure
        /// the message is tagged "StatSendErrors".
        /// </summary>
        public void StatSendErrors()
        {
            // Captured once and used only for the log entry.
            DateTime datetime = DateTime.Now;
            try
            {

                string FileToSend = Path.Combine(Path.Combine(this.LogStatPath, "LOGSTAT_SEND"), CLS_Estadisticas_BAL.LogStatFileName);
                if (!File.Exists(FileToSend))
                {
                    return;
                }

                string data = string.Empty;
                try
                {
                    data = File.ReadAllText(FileToSend);
                }
                catch { }

                List<CLS_StatisticalService.CLS_ProductCheck_Info> ProductsCheck = null;
                if (!string.IsNullOrWhiteSpace(data))
                {
                    ProductsCheck = GetProductsCheck(data);
                }

                // Nothing to retry when the file holds only a header or no rows; no log entry or
                // submission happens then.
                if (ProductsCheck == null || ProductsCheck.Count <= 0)
                {
                    return;
                }

                Funciones.Log(string.Format("{0}: {1}", "StatSendErrors", datetime.ToString("yyyy-MM-dd HH:mm:ss")), EventLogEntryType.Information, 0);

                StatisticalServiceCredentials cred = new StatisticalServiceCredentials();
                CLS_StatisticalService ts = new CLS_StatisticalService(cred.Username, cred.Password);
                ProductsCheck = ts.SubmitCheck(ProductsCheck);

                StringBuilder sFileToSendContent = new StringBuilder();
                sFileToSendContent.Append(CLS_Estadisticas_BAL.ProductCheckHeader);
                foreach (var d in ProductsCheck)
                {
                    try
                    {

                        // Unlike SendStatistics, isNew is not checked here: every unconfirmed
                        // record under 50 retries is kept and the rest are dropped.
                        if (d.Id <= 0 && d.Reintentos < 50)
                        {
                            sFileToSendContent.Append(this.ConvertToLineProductCheck(d));
                        }

                    }
                    catch { }

                }

                if (File.Exists(FileToSend))
                {
                    Funciones.FileWriteAllText(FileToSend, sFileToSendContent.ToString(), 10000d);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("StatSendErrors: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Prefers the date the statistical service holds for this product and serial-key hash;
        /// falls back to the local stamp when ServerZero.sys is missing, no serial key is set, the
        /// service throws, or it returns DateTime.MinValue. The result is DateTime.MinValue when
        /// neither source has a date.
        /// </summary>
        public DateTime GetLastProductVerification()
        {
            try
            {
                if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerZero.sys")))
                {
                    return this.GetLastLocalProductVerificationDate();
                }

                if (GLOBAL.CONFIG == null || string.IsNullOrWhiteSpace(GLOBAL.CONFIG.License))
                {
                    GLOBAL.CONFIG = new CLS_LicenseConfig_Info("ServerZero");
                    GLOBAL.CONFIG.Load();
                    GLOBAL.CONFIG.ProgramCode = "ServerZero";
                }

                if (string.IsNullOrWhiteSpace(GLOBAL.CONFIG.ProgramSerialKey))
                {
                    return this.GetLastLocalProductVerificationDate();
                }

                DateTime last_verify_date = DateTime.MinValue;
                try
                {
                    StatisticalServiceCredentials cred = new StatisticalServiceCredentials();
                    CLS_StatisticalService ss = new CLS_StatisticalService(cred.Username, cred.Password);
                    last_verify_date = ss.GetLastProductVerification(GLOBAL.CONFIG.ProgramCode, LORVAVEX.PROCNASA.Funciones.GetHash_SHA256(GLOBAL.CONFIG.ProgramSerialKey));
                    if (last_verify_date != DateTime.MinValue)
                    {
                        return last_verify_date;
                    }
                }
                catch { }

                last_verify_date = this.GetLastLocalProductVerificationDate();
                return last_verify_date;

            }
            catch (Exception ex)
            {
                // Rethrown with a prefix but without the inner exception, so only the message
                // survives.
                throw new Exception("GetLastProductVerification: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the date stamped by SendStatistics; a missing file, unparseable text or any read
        /// error yields DateTime.MinValue.
        /// </summary>
        private DateTime GetLastLocalProductVerificationDate()
        {
            try
            {
                DateTime last_verify_date = DateTime.MinValue;

                string file = Path.Combine(this.TempPath, CLS_Estadisticas_BAL.LastVerifyDateFileName);

                if (File.Exists(file))
                {
                    // TryParse sets last_verify_date to DateTime.MinValue on failure, so a corrupt
                    // file reads the same as no file.
                    DateTime.TryParse(Funciones.FileReadAllText(file, 10000d), out last_verify_date);
                }

                return last_verify_date;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns null for blank input and an empty list when the text holds only a header.
        /// </summary>
        public List<CLS_StatisticalService.CLS_ProductCheck_Info> GetProductsCheck(string datos)
        {
            if (string.IsNullOrWhiteSpace(datos)) { return null; }

            // Records are split on the "<EOL>" marker with empty pieces dropped, so the marker
            // leading the first record does not create an empty row.
            var d = datos.Split(new string[] { "<EOL>" }, StringSplitOptions.RemoveEmptyEntries);
            var ColumnsEnum = new string[] { "HASH", "PRODUCTO", "LICENCIAMINETRA", "LICENCIAPRODUCTO", "FECHAVERIFICACION", "REFERENCIA", "REINTENTOS" };
            List<string> HeaderFields = new List<string>();
            List<CLS_StatisticalService.CLS_ProductCheck_Info> ProductsCheck = new List<CLS_StatisticalService.CLS_ProductCheck_Info>();

            bool FirstRow = true;
            foreach (var row in d)
            {
                // The first piece is the header: names are trimmed and upper-cased, and only known
                // column names are kept, in header order, to map row fields by position.
                if (FirstRow)
                {
                    FirstRow = false;
                    foreach (var f in row.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (ColumnsEnum.Contains(f.Trim().ToUpper()))
                        {
                            HeaderFields.Add(f.Trim().ToUpper());
                        }
                    }
                    continue;
                }

                var ProductCheck = new CLS_StatisticalService.CLS_ProductCheck_Info();
                try
                {
                    // Empty fields are kept so positions line up with HeaderFields. Example: with
                    // the standard header, the row "h|ServerZero|L|K|<date>|PC1|3" gives Hash "h",
                    // Referencia "PC1" and Reintentos 3.
                    var f = row.Split(new string[] { "|" }, StringSplitOptions.None);
                    for (int i = 0; i < HeaderFields.Count; i++)
                    {
                        this.SetPropertyValue(ProductCheck, HeaderFields[i], f[i]);
                    }

                }
                catch { }
                finally
                {
                    // The record is added even when a field fails to convert or the row is short,
                    // keeping whatever fields were set before the failure.
                    ProductsCheck.Add(ProductCheck);
                }

            }

            return ProductsCheck;
        }

        /// <summary>
        /// Matches the column name case-insensitively and assigns the trimmed value; blank values
        /// become empty strings. Conversion errors from the date or integer columns reach the
        /// caller, which in GetProductsCheck stops filling that record.
        /// </summary>
        private void SetPropertyValue(CLS_StatisticalService.CLS_ProductCheck_Info ProductCheck, string property_name, string value)
        {
            try
            {
                if (ProductCheck == null || string.IsNullOrWhiteSpace(property_name)) { return; }
                if (string.IsNullOrWhiteSpace(value)) { value = string.Empty; }

                if (property_name.ToUpper() == "HASH")
                {
                    ProductCheck.Hash = value.Trim();
                }
                else
                if (property_name.ToUpper() == "PRODUCTO")
                {
                    ProductCheck.Producto = value.Trim();
                }
                else
                if (property_name.ToUpper() == "LICENCIAMINETRA")
                {
                    ProductCheck.LicenciaMinetra = value.Trim();
                }
                else
                if (property_name.ToUpper() == "LICENCIAPRODUCTO")
                {
                    ProductCheck.LicenciaProducto = value.Trim();
                }
                else
                if (property_name.ToUpper() == "FECHAVERIFICACION")
                {
                    // Parsed with the current culture, matching the default format
                    // ConvertToLineProductCheck writes the date in.
                    ProductCheck.FechaVerificacion = Convert.ToDateTime(value.Trim());
                }
                else
                if (property_name.ToUpper() == "REFERENCIA")
                {
                    ProductCheck.Referencia = value.Trim();
                }
                else
                if (property_name.ToUpper() == "REINTENTOS")
                {
                    // A blank retry count reads as 0.
                    ProductCheck.Reintentos = string.IsNullOrWhiteSpace(value) ? 0 : Convert.ToInt32(value.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Produces one record: "&lt;EOL&gt;" then seven fields separated by "|" in header order,
        /// with no separator after Reintentos; null input yields an empty string.
        /// </summary>
        public string ConvertToLineProductCheck(CLS_StatisticalService.CLS_ProductCheck_Info ProductCheck)
        {
            StringBuilder s = new StringBuilder();
            try
            {
                if (ProductCheck != null)
                {
                    s.Append("<EOL>");
                    s.AppendFormat("{0}|", ProductCheck.Hash);
                    s.AppendFormat("{0}|", ProductCheck.Producto);
                    s.AppendFormat("{0}|", ProductCheck.LicenciaMinetra);
                    s.AppendFormat("{0}|", ProductCheck.LicenciaProducto);
                    // Written with DateTime's default current-culture format, which
                    // Convert.ToDateTime reads back in SetPropertyValue.
                    s.AppendFormat("{0}|", ProductCheck.FechaVerificacion);
                    s.AppendFormat("{0}|", ProductCheck.Referencia);
                    s.AppendFormat("{0}", ProductCheck.Reintentos);

                }
            }
            catch { }
            return s.ToString();
        }
    }
}
