using CFDI.Draberex.Core.BusinessLayer.Configuration;
using CFDI.Draberex.Core.BusinessLayer.ProcessLogs;
using CFDI.Draberex.Core.BusinessLayer.SATWSProcess;
using CFDI.Draberex.Core.EntityObjects.Configuration;
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.MissingInvoices;
using CFDI.Draberex.Core.EntityObjects.WebScraping;
using CFDI.Draberex.Core.EntityObjects.WebService;
using ConnectorSATCore.BusinessLayer;
using ConnectorSATCore.EntityObjects.Enumeradores;
using ConnectorSATCore.EntityObjects.Interfaces;
using HtmlAgilityPack;
using ImportCFDI.BusinessLayer;
using Ionic.Zip;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using ReaderCFDI.Import;
using ReaderCFDI.Loader;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace CFDI.Draberex.Core.BusinessLayer.WebScraping
{
    /// <summary>
    /// Descarga los metadatos de un periodo por medio del Web Service del SAT y los importa al book
    /// de metadatos; descarga las facturas faltantes una por una desde el portal de facturas del SAT
    /// (Web Scraping, con sesión iniciada con la e.firma de la empresa), las importa y lleva el
    /// conteo diario por proyecto que CanDownloadByDownloadMethod compara con WebScrapingLimit.
    /// The portal's addresses are settings of the configuration file.
    /// </summary>
    public class CLS_WebScrapingProcesses_BAL
    {
        #region ATTRIBUTES
        private readonly CLS_ScrapingControl_BAL ScrapingControlBAL;
        private readonly CLS_ProcessLog_BAL ProcessLogBAL;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// The temp folders are placed under the application's base directory.
        /// </summary>
        private string ExecutionPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        private string ConnectionString { get; set; }
        private int ProjectID { get; set; }
        private int ScrapingLimit { get; set; }
        /// <summary>
        /// Pausa en segundos entre consultas al portal.
        /// </summary>
        private int SleepTime { get; set; }
        private int MinutesForCanceledProcess { get; set; }
        private int VerificationsCounter { get; set; }
        private string PortalUrl { get; set; }
        private string LoginUrl { get; set; }
        public string ProcessGuid { get; set; }
        #endregion

        #region CONSTRUCTOR
        public CLS_WebScrapingProcesses_BAL(int projectId, string connectionString)
        {
            ProjectID = projectId;
            ConnectionString = connectionString;
            ScrapingControlBAL = new CLS_ScrapingControl_BAL(connectionString);
            ProcessLogBAL = new CLS_ProcessLog_BAL(connectionString);

            CLS_Configuration_BAL configurationBAL = new CLS_Configuration_BAL();
            CLS_Configuration_Info defaultConfig = configurationBAL.GetDefaultConfiguration();
            CLS_Configuration_Info config = configurationBAL.LoadFromFile() ?? defaultConfig;
            ScrapingLimit = config.WebScrapingLimit;
            SleepTime = config.SleepTime;
            MinutesForCanceledProcess = config.MinutesForCanceledProcess;
            VerificationsCounter = config.VerificationsCounter;
            PortalUrl = string.IsNullOrWhiteSpace(config.SatPortalUrl) ? defaultConfig.SatPortalUrl : config.SatPortalUrl;
            LoginUrl = string.IsNullOrWhiteSpace(config.SatLoginUrl) ? defaultConfig.SatLoginUrl : config.SatLoginUrl;
            if (!PortalUrl.EndsWith("/"))
                PortalUrl += "/";
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Obtiene el máximo de comprobantes descargables por día mediante Web Scraping
        /// </summary>
        public int GetWebScrapingLimit() => ScrapingLimit;

        /// <summary>
        /// Obtiene la información principal de la compañia
        /// </summary>
        public CLS_CompaniaInfo GetCompanyInformation()
        {
            CLS_CompaniaBAL companyBal = new CLS_CompaniaBAL { ConnectionString = ConnectionString };
            while (true)
            {
                try
                {
                    return companyBal.GetCompaniaInfo();
                }
                catch (Exception ex)
                {
                    // Only errors whose message contains "TIMEOUT" (in any case) are retried.
                    if (!ex.Message.ToUpper().Contains("TIMEOUT"))
                        throw;
                }
            }
        }

        /// <summary>
        /// Solicita al Web Service del SAT los metadatos del periodo, espera a que la solicitud
        /// termine, descarga sus paquetes y los importa al book de metadatos.
        /// </summary>
        /// <returns>El número de metadatos importados.</returns>
        public int DownloadAndImportMetadata(DateTime startDate, DateTime endDate, InvoiceType invoiceType)
        {
            string guid = !string.IsNullOrWhiteSpace(ProcessGuid) ? ProcessGuid : Guid.NewGuid().ToString();
            string metadataFolder = Path.Combine(ExecutionPath, "TEMP", "METADATOS", ProjectID.ToString(), invoiceType.ToString(), guid);
            Directory.CreateDirectory(metadataFolder);

            try
            {
                string companyRfc = GetCompanyInformation().Rfc;
                CLS_SATWS_Peticiones requester = new CLS_SATWS_Peticiones(new CLS_Certificate_BAL().GetByConnection(ConnectionString, ProjectID));
                CLS_Request_Info request = new CLS_Request_Info
                {
                    RFCSolicitante = companyRfc,
                    RFCEmisor = invoiceType == InvoiceType.Emited ? companyRfc : string.Empty,
                    RFCReceptor = invoiceType == InvoiceType.Received ? companyRfc : string.Empty,
                    FechaSolicitud = DateTime.Now,
                    FechaInicial = startDate,
                    FechaFinal = endDate,
                    InvoiceType = invoiceType
                };

                //Enviamos la solicitud de metadatos del periodo
                string response = requester.SendRequestWSSAT(request, ConnectorSATCore.SolicitaDescargaService.TipoDescargaMasivaTerceros.Metadata, Estado_Comprobante.Vigente_Cancelado, Complemento.Todos);
                if (!string.IsNullOrWhiteSpace(response))
                    throw new Exception(response);

                //Verificamos la solicitud hasta que el SAT la termine, con esperas de 10, 20, 30 y luego 60 segundos
                CLS_Verification_Info verification = new CLS_Verification_Info();
                for (int attempts = 1; attempts <= VerificationsCounter; attempts++)
                {
                    verification = new CLS_Verification_Info(requester.VerifyRequestWSSATNew(request, ConnectorSATCore.Requester.TipoDescargaMasivaTerceros.Metadata));
                    if (verification.EstatusAuditaNET == EstatusSolicitud.Terminada || verification.EstatusAuditaNET == EstatusSolicitud.Error
                        || verification.EstatusAuditaNET == EstatusSolicitud.Rechazada || verification.EstatusAuditaNET == EstatusSolicitud.Vencida)
                        break;
                    Thread.Sleep((attempts < 4 ? attempts * 10 : 60) * 1000);
                }
                if (verification.EstatusAuditaNET != EstatusSolicitud.Terminada)
                    throw new Exception(string.IsNullOrWhiteSpace(verification.Mensaje) ? "No se obtuvo respuesta en la verificacion de solicitud." : verification.Mensaje);

                //Descargamos los paquetes y leemos sus metadatos
                DataTable metadata = CreateMetadataTable();
                foreach (IPaquete package in verification.Paquetes ?? new List<IPaquete>())
                {
                    string messageResponse = string.Empty;
                    CLS_Download_Info download = new CLS_Download_Info(requester.DownloadFromSWSATOneByOneNew(request, metadataFolder, ref messageResponse, package));
                    if (!string.IsNullOrWhiteSpace(messageResponse))
                        throw new Exception(messageResponse);
                    ReadMetadataPackage(download.RutaZip, metadata);
                }

                if (metadata.Rows.Count > 0)
                    new CLS_MetadatosSAT_BAL(ConnectionString).ImportMetadata(metadata, ProjectID);

                return metadata.Rows.Count;
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"{nameof(DownloadAndImportMetadata)}: {ex.Message}", nameof(DownloadAndImportMetadata));
                throw new Exception($"{nameof(DownloadAndImportMetadata)}: {ex.Message}", ex);
            }
            finally
            {
                DeleteFolder(metadataFolder, false);
            }
        }

        /// <summary>
        /// Descarga desde el portal del SAT los XML de las facturas faltantes y los importa. Sets
        /// Downloaded on the invoices whose XML was saved, and TimeOut on those left when
        /// MinutesForCanceledProcess runs out; the day's quota ends the downloads early.
        /// </summary>
        /// <returns>El número de comprobantes descargados y almacenados.</returns>
        public int ProcessUUIDsByWebScraping(List<CLS_MissingInvoice_Info> missingInvoices, DateTime startDate, DateTime endDate, InvoiceType invoiceType)
        {
            string guid = !string.IsNullOrWhiteSpace(ProcessGuid) ? ProcessGuid : Guid.NewGuid().ToString();
            string outputFolder = Path.Combine(ExecutionPath, "TEMP", "SCRAPING", ProjectID.ToString(), invoiceType.ToString(), guid);
            Directory.CreateDirectory(outputFolder);
            string errorFolder = Path.Combine(ExecutionPath, "TEMP", "ERRORES", ProjectID.ToString(), invoiceType.ToString(), guid);
            Directory.CreateDirectory(errorFolder);

            try
            {
                CLS_ScrapingControl_Info currentControl = ScrapingControlBAL.GetCurrentEntityObject(ProjectID, DownloadMethod.WebScraping);
                string companyRfc = GetCompanyInformation().Rfc;
                ICertificate certificate = new CLS_Certificate_BAL().GetByConnection(ConnectionString, ProjectID);

                using (HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { Timeout = TimeSpan.FromMinutes(2) })
                {
                    Login(client, certificate, companyRfc);

                    Stopwatch stopwatch = Stopwatch.StartNew();
                    int downloaded = 0;
                    foreach (CLS_MissingInvoice_Info missingInvoice in missingInvoices)
                    {
                        //Cuota del día alcanzada: los restantes quedan sin descargar
                        if (currentControl.TotalDownloaded + downloaded >= ScrapingLimit)
                            break;
                        //Tiempo máximo alcanzado: los restantes se marcan con TimeOut
                        if (stopwatch.Elapsed.TotalMinutes >= MinutesForCanceledProcess)
                        {
                            missingInvoice.TimeOut = true;
                            continue;
                        }

                        try
                        {
                            string xmlUrl = SearchXmlUrl(client, missingInvoice.UUID, invoiceType);
                            if (string.IsNullOrWhiteSpace(xmlUrl))
                                throw new Exception("El portal del SAT no regresó el comprobante.");

                            File.WriteAllBytes(Path.Combine(outputFolder, $"{missingInvoice.UUID}.xml"), client.GetByteArrayAsync(xmlUrl).GetAwaiter().GetResult());
                            downloaded++;
                        }
                        catch (Exception ex)
                        {
                            // A failure on one UUID is logged and the other UUIDs go on.
                            ProcessLogBAL.PushLog(guid, $"Descargando UUID ({missingInvoice.UUID})", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                        }
                        Thread.Sleep(SleepTime * 1000);
                    }
                }

                //Marcamos como descargados los UUIDs cuyo XML quedó en la carpeta
                SetDownloadStatusToMissingInvoicesByOutputFolder(outputFolder, missingInvoices);
                string logs = string.Empty;
                if (missingInvoices.Any(x => x.Downloaded))
                    logs = ImportXmls(companyRfc, startDate, endDate, outputFolder, errorFolder, invoiceType == InvoiceType.Emited);

                // The day's counter is updated before the import log is thrown, so the quota is
                // recorded even when the import reports problems.
                currentControl.TotalDownloaded += missingInvoices.Count(x => x.Downloaded);
                currentControl.Available = currentControl.TotalDownloaded < ScrapingLimit;
                currentControl.Id = ScrapingControlBAL.Save(currentControl);

                if (!string.IsNullOrWhiteSpace(logs))
                    throw new Exception(logs);

                return missingInvoices.Count(x => x.Downloaded);
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"{nameof(ProcessUUIDsByWebScraping)}: {ex.Message}", nameof(ProcessUUIDsByWebScraping));
                throw new Exception($"{nameof(ProcessUUIDsByWebScraping)}: {ex.Message}", ex);
            }
            finally
            {
                try
                {
                    DeleteFolder(outputFolder, true);
                    DeleteFolder(errorFolder, true);
                }
                catch (Exception ex)
                {
                    Global.Funciones.Log($"{nameof(ProcessUUIDsByWebScraping)}: {ex.Message}", nameof(ProcessUUIDsByWebScraping));
                }
            }
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Inicia sesión en el portal con la e.firma: firma el reto (guid) de la página de acceso y
        /// envía al portal el formulario que regresa el acceso.
        /// </summary>
        private void Login(HttpClient client, ICertificate certificate, string companyRfc)
        {
            Get(client, PortalUrl);

            HtmlNode certForm = LoadHtml(Get(client, LoginUrl)).GetElementbyId("certform");
            if (certForm == null)
                throw new Exception("No se encontró el formulario de acceso con e.firma del portal del SAT.");
            Dictionary<string, string> inputs = GetFormInputs(certForm);
            string tokenUuid = inputs.ContainsKey("guid") ? inputs["guid"] : string.Empty;

            using (X509Certificate2 x509 = new X509Certificate2(certificate.FullName, certificate.Password, X509KeyStorageFlags.Exportable))
            {
                // The SAT serial number is the ASCII text held in the certificate's serial bytes.
                string serialHex = x509.SerialNumber;
                StringBuilder serial = new StringBuilder();
                for (int i = 0; i + 1 < serialHex.Length; i += 2)
                    serial.Append((char)Convert.ToByte(serialHex.Substring(i, 2), 16));

                string source = $"{tokenUuid}|{companyRfc}|{serial}";
                byte[] signature = x509.GetRSAPrivateKey().SignData(Encoding.UTF8.GetBytes(source), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                string signatureText = Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToBase64String(signature)));
                inputs["token"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(source)) + "#" + signatureText));
                inputs["guid"] = tokenUuid;
                inputs["fert"] = x509.NotAfter.ToUniversalTime().ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
            }

            HtmlNode autoSubmitForm = LoadHtml(Post(client, LoginUrl, inputs)).DocumentNode.SelectSingleNode("//form");
            string mainPage = autoSubmitForm == null ? string.Empty : Post(client, PortalUrl, GetFormInputs(autoSubmitForm));
            if (!mainPage.Contains("RFC Autenticado: " + companyRfc))
                throw new Exception("No fue posible iniciar sesión en el portal del SAT con la e.firma.");
        }

        /// <summary>
        /// Consulta un folio fiscal en el portal y regresa la dirección de su XML, o vacío.
        /// </summary>
        private string SearchXmlUrl(HttpClient client, string uuid, InvoiceType invoiceType)
        {
            string pageUrl = PortalUrl + (invoiceType == InvoiceType.Emited ? "ConsultaEmisor.aspx" : "ConsultaReceptor.aspx");

            // Campos del formulario de consulta, sin sus botones
            HtmlNode form = LoadHtml(Get(client, pageUrl)).DocumentNode.SelectSingleNode("//form");
            if (form == null)
                throw new Exception("No se encontró el formulario de consulta del portal del SAT.");
            Dictionary<string, string> inputs = GetFormInputs(form)
                .Where(x => !x.Key.StartsWith("ctl00$MainContent$Btn") && x.Key != "seleccionador")
                .ToDictionary(x => x.Key, x => x.Value);

            // Se elige la consulta por folio fiscal; la respuesta parcial trae el nuevo estado de la página
            inputs["__ASYNCPOST"] = "true";
            inputs["__EVENTARGUMENT"] = string.Empty;
            inputs["__EVENTTARGET"] = "ctl00$MainContent$RdoFolioFiscal";
            inputs["__LASTFOCUS"] = string.Empty;
            inputs["ctl00$MainContent$FiltroCentral"] = "RdoFolioFiscal";
            inputs["ctl00$ScriptManager1"] = "ctl00$MainContent$UpnlBusqueda|ctl00$MainContent$RdoFolioFiscal";
            string[] delta = Post(client, pageUrl, inputs).Split('|');
            for (int i = 0; i + 2 < delta.Length; i++)
            {
                if (delta[i] == "hiddenField")
                    inputs[delta[i + 1]] = delta[i + 2];
            }

            // Búsqueda del folio
            inputs["ctl00$MainContent$TxtUUID"] = uuid.ToLower();
            inputs["ctl00$MainContent$BtnBusqueda"] = "Buscar CFDI";
            HtmlNode downloadButton = LoadHtml(Post(client, pageUrl, inputs)).DocumentNode.SelectSingleNode("//table[@id='ctl00_MainContent_tblResult']//span[@id='BtnDescarga']");

            // El botón de descarga llama AccionCfdi('RecuperaCfdi.aspx?Datos=...','Recuperacion')
            Match match = Regex.Match(downloadButton?.GetAttributeValue("onclick", string.Empty) ?? string.Empty, @"AccionCfdi\('([^']+)'");
            return match.Success ? PortalUrl + WebUtility.HtmlDecode(match.Groups[1].Value) : string.Empty;
        }

        private string Get(HttpClient client, string url)
        {
            using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }

        private string Post(HttpClient client, string url, Dictionary<string, string> inputs)
        {
            // The body is encoded by hand, since the view state is longer than the framework's
            // form encoder accepts.
            string body = string.Join("&", inputs.Select(x => WebUtility.UrlEncode(x.Key) + "=" + WebUtility.UrlEncode(x.Value ?? string.Empty)));
            using (StringContent content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded"))
            using (HttpResponseMessage response = client.PostAsync(url, content).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }

        private HtmlDocument LoadHtml(string html)
        {
            HtmlDocument document = new HtmlDocument() { OptionDefaultStreamEncoding = Encoding.UTF8 };
            document.LoadHtml(html ?? string.Empty);
            return document;
        }

        /// <summary>
        /// Named input values of a form; checkboxes and radio buttons only when checked.
        /// </summary>
        private Dictionary<string, string> GetFormInputs(HtmlNode form)
        {
            Dictionary<string, string> inputs = new Dictionary<string, string>();
            foreach (HtmlNode input in form.SelectNodes(".//input") ?? Enumerable.Empty<HtmlNode>())
            {
                string name = input.GetAttributeValue("name", string.Empty);
                string type = input.GetAttributeValue("type", "text").ToLower();
                if (string.IsNullOrWhiteSpace(name) || ((type == "checkbox" || type == "radio") && !input.Attributes.Contains("checked")))
                    continue;
                inputs[name] = WebUtility.HtmlDecode(input.GetAttributeValue("value", string.Empty));
            }
            return inputs;
        }

        /// <summary>
        /// Columns of the metadata book that ImportMetadata copies.
        /// </summary>
        private DataTable CreateMetadataTable()
        {
            DataTable metadata = new DataTable(CLS_MetadatosSAT_BAL.BookName);
            foreach (string column in new[] { "UUID", "RFCEmisor", "NombreEmisor", "RfcReceptor", "NombreReceptor", "RfcPac", "FechaEmision", "FechaCertificacionSat", "Monto", "EfectoComprobante", "Estatus", "FechaCancelacion" })
            {
                Type type = column == "FechaEmision" || column == "FechaCertificacionSat" ? typeof(DateTime) : column == "Monto" ? typeof(double) : typeof(string);
                metadata.Columns.Add(column, type);
            }
            return metadata;
        }

        /// <summary>
        /// Reads the '~'-separated text files of a metadata package into the table; the first
        /// line of each file names the columns.
        /// </summary>
        private void ReadMetadataPackage(string zipPath, DataTable metadata)
        {
            using (ZipFile zipFile = ZipFile.Read(zipPath))
            {
                foreach (ZipEntry entry in zipFile.Entries.Where(x => x.FileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)))
                {
                    using (StreamReader reader = new StreamReader(entry.OpenReader(), Encoding.UTF8))
                    {
                        string[] headers = (reader.ReadLine() ?? string.Empty).Split('~').Select(x => x.Trim()).ToArray();
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (string.IsNullOrWhiteSpace(line))
                                continue;
                            string[] values = line.Split('~');
                            DataRow row = metadata.NewRow();
                            foreach (DataColumn column in metadata.Columns)
                            {
                                int index = Array.FindIndex(headers, x => x.Equals(column.ColumnName, StringComparison.OrdinalIgnoreCase));
                                string value = index >= 0 && index < values.Length ? values[index].Trim() : string.Empty;
                                if (column.DataType == typeof(DateTime))
                                    row[column] = string.IsNullOrWhiteSpace(value) ? (object)DBNull.Value : DateTime.Parse(value, CultureInfo.InvariantCulture);
                                else if (column.DataType == typeof(double))
                                    row[column] = string.IsNullOrWhiteSpace(value) ? (object)DBNull.Value : double.Parse(value, CultureInfo.InvariantCulture);
                                else
                                    row[column] = value;
                            }
                            metadata.Rows.Add(row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Establece el estatus de descarga conforme con los CFDI de la carpeta (UUID del timbre fiscal).
        /// </summary>
        private void SetDownloadStatusToMissingInvoicesByOutputFolder(string outputFolder, List<CLS_MissingInvoice_Info> missingInvoices)
        {
            HashSet<string> uuids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (FileInfo xml in new DirectoryInfo(outputFolder).GetFiles("*.xml"))
            {
                try
                {
                    XmlDocument xdoc = new XmlDocument() { XmlResolver = null };
                    xdoc.Load(xml.FullName);
                    XmlElement stamp = xdoc.GetElementsByTagName("TimbreFiscalDigital", "http://www.sat.gob.mx/TimbreFiscalDigital").OfType<XmlElement>().FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(stamp?.GetAttribute("UUID")))
                        uuids.Add(stamp.GetAttribute("UUID"));
                }
                catch (Exception)
                {
                    // A file that is not a stamped CFDI does not count as downloaded.
                }
            }
            foreach (CLS_MissingInvoice_Info missingInvoice in missingInvoices)
            {
                if (uuids.Contains(missingInvoice.UUID))
                    missingInvoice.Downloaded = true;
            }
        }

        /// <summary>
        /// Importa los XML en la base de datos
        /// </summary>
        /// <returns>Cadena vacía si el proceso de importación se realiza exitosamente, de lo contrario retorna una cadena con el log del proceso</returns>
        private string ImportXmls(string companyRfc, DateTime startDate, DateTime endDate, string outputFolder, string errorFolder, bool emited)
        {
            CLS_ImportCFDI importCfdi = new CLS_ImportCFDI(ConnectionString, "AuditaNET", ProjectID, false)
            {
                ProductName = CLS_ImportCFDI.Product.AuditaNET,
                LimitXml = 750,
                LimitXmlInBytes = 7680 * 1024
            };

            LoaderSettingsDto settings = new LoaderSettingsDto
            {
                Clients = true,
                Employees = true,
                Suppliers = true,
                Products = true,
                ProductEmployees = true,
                ProductSuppliers = true,
                IdSolicitud = Guid.NewGuid().ToString(),
                ImportType = TypesEnums.TypeImport.Scrapping,
                KeepFiles = false,
                Overwrite = false,
                RFCCompany = companyRfc,
                User = LORVAVEX.PROCNASA.GLOBAL.gUsuario?.Iniciales ?? "LORVAVEX",
                TipoFecha = "Fecha de Facturación",
                FolderErrorsDefault = errorFolder,
                SolicitudId = 0,
                FechaInicial = startDate != DateTime.MinValue ? Global.Funciones.GetFlatStartDate(startDate) : DateTime.MinValue,
                FechaFinal = endDate != DateTime.MinValue ? Global.Funciones.GetFlatEndDate(endDate) : DateTime.MinValue,
                Emitidos = emited
            };
            return importCfdi.ImportCFDI(outputFolder, settings);
        }

        /// <summary>
        /// Borra una carpeta temporal; with verifyFiles set, a folder that still holds an .xml or
        /// .zip is kept.
        /// </summary>
        private void DeleteFolder(string folder, bool verifyFiles)
        {
            if (!Directory.Exists(folder))
                return;
            if (verifyFiles && new DirectoryInfo(folder).EnumerateFiles("*.*", SearchOption.AllDirectories).Any(x => x.Extension.Equals(".xml", StringComparison.OrdinalIgnoreCase) || x.Extension.Equals(".zip", StringComparison.OrdinalIgnoreCase)))
                return;
            Directory.Delete(folder, true);
        }
        #endregion
    }
}
