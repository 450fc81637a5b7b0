using CFDI.Draberex.Core.BusinessLayer.Configuration;
using CFDI.Draberex.Core.BusinessLayer.ProcessLogs;
using CFDI.Draberex.Core.BusinessLayer.WebScraping;
using CFDI.Draberex.Core.EntityObjects.Configuration;
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.MissingInvoices;
using CFDI.Draberex.Core.EntityObjects.WebService;
using CFDI.Draberex.Core.Global;
using ConnectorSATCore.BusinessLayer;
using ConnectorSATCore.EntityObjects.Enumeradores;
using ConnectorSATCore.EntityObjects.Interfaces;
using ConnectorSATCore.Requester;
using ImportCFDI.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.PROCNASA;
using ReaderCFDI.Import;
using ReaderCFDI.Loader;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using CFDI.Draberex.Core.EntityObjects.Historics;
using CFDI.Draberex.Core.EntityObjects.WebScraping;
using Ionic.Zip;

namespace CFDI.Draberex.Core.BusinessLayer.WebService
{
    /// <summary>
    /// Downloads missing invoices one UUID at a time through the tax authority web service, imports
    /// them, and keeps the daily per-project download count that CanDownloadByUUIDProcess checks
    /// against UuidLimit.
    /// </summary>
    public class CLS_WebServiceProcesses_BAL
    {
        #region ATTRIBUTES
        private readonly CLS_ScrapingControl_BAL ScrapingControlBAL;
        private readonly CLS_ProcessLog_BAL ProcessLogBAL;
        private CLS_SATWS_Peticiones Requester;
        #endregion

        #region PROPERTIES        
        /// <summary>
        /// The temp folders are placed under the application's base directory.
        /// </summary>
        private string ExecutionPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        private string ConnectionString { get; set; }
        private int ProjectID { get; set; }
        private int UuidLimit { get; set; }
        private int VerificationsCounter { get; set; }
        public string ProcessGuid { get; set; }
        #endregion

        #region CONSTRUCTOR
        public CLS_WebServiceProcesses_BAL(int projectId, string connectionString)
        {
            ProjectID = projectId;
            ConnectionString = connectionString;
            ScrapingControlBAL = new CLS_ScrapingControl_BAL(string.Empty);
            CLS_Configuration_Info config = new CLS_Configuration_BAL().LoadFromFile();
            // When the configuration cannot be loaded, the limit falls back to 2000 UUIDs and the
            // verification attempts to 22.
            UuidLimit = config?.WebServiceLimit ?? 2000;
            VerificationsCounter = config?.VerificationsCounter ?? 22;
            ProcessLogBAL = new CLS_ProcessLog_BAL(ConnectionString);
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Procesa las entidades con UUIDs que son buscados como facturas faltantes
        /// </summary>
        /// <param name="missingInvoices">Lista con las entidades de los UUIDs sin descargar</param>
        /// <param name="startDate">Fecha inicial del periodo del UUID</param>
        /// <param name="endDate">Fecha final del periodo del UUID</param>
        /// <returns>El número de comprobantes descargados y almacenados correctamente.</returns>
        public int ProcessUUIDsByWebService(List<CLS_MissingInvoice_Info> missingInvoices, DateTime startDate, DateTime endDate)
        {
            //Obtenemos las rutas del directorio donde estan se encuentran los XMLs
            string guid = !string.IsNullOrWhiteSpace(ProcessGuid) ? ProcessGuid : Guid.NewGuid().ToString();
            // A GUID per run gives each run its own temp folders. ProcessGuid is reused when set,
            // and the same value keys the process log entries.
            string emitedFolder = Path.Combine(ExecutionPath, "TEMP", "XMLS", ProjectID.ToString(), "Emited", guid);
            Directory.CreateDirectory(emitedFolder);
            string receivedFolder = Path.Combine(ExecutionPath, "TEMP", "XMLS", ProjectID.ToString(), "Received", guid);
            Directory.CreateDirectory(receivedFolder);
            string emitedErrorFolder = Path.Combine(ExecutionPath, "TEMP", "ERRORES", ProjectID.ToString(), "Emited", guid);
            Directory.CreateDirectory(emitedErrorFolder);
            string receivedErrorFolder = Path.Combine(ExecutionPath, "TEMP", "ERRORES", ProjectID.ToString(), "Received", guid);
            Directory.CreateDirectory(receivedErrorFolder);

            try
            {
                // The daily limit is checked only when some invoice has Status set. It throws when
                // the limit is reached, and the finally block still removes the temp folders.
                if (missingInvoices.Count(x => x.Status) > 0)
                    CanDownloadByUUIDProcess(ProjectID);

                // GetCompanyInformation keeps retrying for as long as the error message contains
                // TIMEOUT, so this call can block indefinitely.
                string companyRfc = GetCompanyInformation().Rfc;
                StringComparison comparison = StringComparison.OrdinalIgnoreCase;
                var connectorSatCertificate = new CLS_Certificate_BAL().GetByConnection(ConnectionString, ProjectID);
                Requester = new CLS_SATWS_Peticiones(connectorSatCertificate);
                //Creamos los objetos del lado del SAT donde se manejaran las peticiones y descargas por WebService
                List<CLS_Request_Info> satRequests = new List<CLS_Request_Info>();
                List<CLS_Verification_Info> verifications = new List<CLS_Verification_Info>();
                List<CLS_Download_Info> downloads = new List<CLS_Download_Info>();
                //Procesamos los UUIDs y los verificamos en el SAT
                Parallel.ForEach(missingInvoices, missingUuid =>
                {
                    try
                    {
                        // Any type other than Issued is treated as Received.
                        CLS_Request_Info request = new CLS_Request_Info { RFCSolicitante = companyRfc, UUID = missingUuid.UUID, InvoiceType = missingUuid.Type == CLS_MissingInvoice_Info.InvoiceType.Issued ? InvoiceType.Emited : InvoiceType.Received };
                        lock (satRequests)
                        {
                            // Parallel.ForEach runs bodies concurrently and List is not
                            // thread-safe, so every shared list is locked. A duplicate UUID
                            // (compared ignoring case) is not added twice, but it is still sent
                            // and verified.
                            if (!satRequests.Exists(x => x.UUID.Equals(request.UUID, comparison)))
                                satRequests.Add(request);
                        }

                        //Obtenemos la respuesta de la verificacion del UUID
                        SendRequest(request);

                        //Obtenemos la respuesta de la verificacion de solicitud de descarga
                        CLS_Verification_Info verification = VerificateRequest(request);
                        lock (verifications)
                        {
                            // Verifications are kept once per IdSolicitud, compared ignoring case.
                            if (!verifications.Exists(x => x.IdSolicitud.Equals(verification.IdSolicitud, comparison)))
                                verifications.Add(verification);
                        }

                        //Validamos que la consulta del UUID y la verificacion se hayan ejecutado de forma correcta
                        if (request.Valid && verification.Valid)
                        {
                            //Si todo fue correcto descargamos el XML
                            string outputFolder = request.InvoiceType == InvoiceType.Emited ? emitedFolder : receivedFolder;
                            CLS_Download_Info download = DownloadRequest(request, verification, outputFolder);
                            lock (downloads)
                            {
                                // A download is recorded once per IdSolicitud and IdPaquete pair.
                                if (!downloads.Exists(x => x.IdSolicitud.Equals(download.IdSolicitud, comparison) && x.IdPaquete.Equals(download.IdPaquete, comparison)))
                                    downloads.Add(download);
                            }
                        }
                        else
                            missingUuid.TimeOut = true; //Marcamos el UUID con TimeOut ya que el proceso tuvo algun error y se considera timeout
                    }
                    catch (Exception ex)
                    {
                        // A failure on one UUID is logged and the other UUIDs go on. This path
                        // does not set TimeOut.
                        ProcessLogBAL.PushLog(guid, $"Descargando UUID ({missingUuid.UUID})", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                        Global.Funciones.Log($"{missingUuid.UUID}: {ex.Message}", nameof(ProcessUUIDsByWebService));
                    }
                });

                //Verificamos si se descargó algun xml
                if (downloads.Any(x => x.Valid))
                {
                    //Obtenemos los xmls de emitidos y recibidos por separado ya que buscamos crearlos por separado
                    string logs = string.Empty;
                    string emitedLog = string.Empty;
                    string receivedLog = string.Empty;
                    string filePattern = "*.xml";
                    // Downloaded flags are set from the XML files actually present, before import,
                    // so the count does not depend on the result of the import.
                    if (new DirectoryInfo(emitedFolder).GetFiles(filePattern).Any())
                    {
                        SetDownloadStatusToMissingInvoicesByOutputFolder(emitedFolder, missingInvoices);
                        emitedLog = ImportXmls(companyRfc, startDate, endDate, emitedFolder, emitedErrorFolder, true);
                        if (!string.IsNullOrWhiteSpace(emitedLog))
                            logs += emitedLog;
                    }
                    // A newline is added only after a non-empty emitted log, so the received log
                    // goes on a new line.
                    if (!string.IsNullOrWhiteSpace(emitedLog))
                        logs += Environment.NewLine;
                    if (new DirectoryInfo(receivedFolder).GetFiles(filePattern).Any())
                    {
                        SetDownloadStatusToMissingInvoicesByOutputFolder(receivedFolder, missingInvoices);
                        receivedLog = ImportXmls(companyRfc, startDate, endDate, receivedFolder, receivedErrorFolder, false);
                        if (!string.IsNullOrWhiteSpace(receivedLog))
                            logs += receivedLog;
                    }
                    // The daily counter grows by every invoice flagged Downloaded. It is updated
                    // before the import log is thrown, so the quota is recorded even when the
                    // import reports problems.
                    UpdateUUIDControl(ProjectID, missingInvoices.Count(x => x.Downloaded));

                    // A non-empty import log is turned into an exception, and the outer catch
                    // wraps it with the method name.
                    if (!string.IsNullOrWhiteSpace(logs))
                        throw new Exception(logs);
                }
                return missingInvoices.Count(x => x.Downloaded);
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"{nameof(ProcessUUIDsByWebService)}: {ex.Message}", nameof(ProcessUUIDsByWebService));
                throw new Exception($"{nameof(ProcessUUIDsByWebService)}: {ex.Message}", ex);
            }
            finally
            {
                // Cleanup errors are only logged so they do not hide the return value or the
                // original exception.
                try
                {
                    //Eliminamos los folders de los xmls descargados
                    DeleteFolder(emitedFolder, true);
                    DeleteFolder(receivedFolder, true);
                    DeleteFolder(emitedErrorFolder, true);
                    DeleteFolder(receivedErrorFolder, true);
                }
                catch (Exception ex)
                {
                    Global.Funciones.Log($"{nameof(ProcessUUIDsByWebService)}: {ex.Message}", nameof(ProcessUUIDsByWebService));
                }
            }
        }
        /// <summary>
        /// Guarda una solicitud SAT
        /// </summary>
        /// <param name="startDate">Fecha inicial del periodo buscado</param>
        /// <param name="endDate">Fecha final del periodo buscado</param>
        /// <param name="companyRfc">Rfc de la compañia</param>
        /// <param name="invoiceType">Tipo de factura</param>
        public int SaveSATRequest(DateTime startDate, DateTime endDate, string companyRfc, InvoiceType invoiceType)
        {
            // Stores the request with every catalog import turned on and files not kept. Only the
            // issuer or the receiver RFC is filled, depending on invoiceType.
            CLS_SolicitudInfo solicitud = new CLS_SolicitudInfo
            {
                RFCSolicitante = companyRfc,
                RFCEmisor = invoiceType == InvoiceType.Emited ? companyRfc : String.Empty,
                RFCReceptor = invoiceType == InvoiceType.Received ? companyRfc : String.Empty,
                FechaSolicitud = DateTime.Now,
                FechaInicial = startDate,
                FechaFinal = endDate,
                ImportClients = true,
                ImportEmployes = true,
                ImportEmployesProduct = true,
                ImportProducts = true,
                ImportSuplierProduct = true,
                ImportSuppliers = true,
                KeepFiles = false,
                Overwrite = false
            };
            CLS_Solicitud_BAL bal = new CLS_Solicitud_BAL { ConnectionString = ConnectionString };
            // The id returned by Save is both stored on the entity and returned.
            solicitud.Id = bal.Save(solicitud);
            return solicitud.Id;
        }
        /// <summary>
        /// Obtiene la información principal de la compañia
        /// </summary>
        private CLS_CompaniaInfo GetCompanyInformation()
        {
            CLS_CompaniaBAL companyBal = new CLS_CompaniaBAL { ConnectionString = ConnectionString };
            while (true)
            {
                try
                {
                    var company = companyBal.GetCompaniaInfo();
                    return company;
                }
                catch (Exception ex)
                {
                    // Only errors whose message contains "TIMEOUT" (in any case) are retried;
                    // every other error goes up to the caller.
                    if (!ex.Message.ToUpper().Contains("TIMEOUT"))
                        throw;
                }
            }
        }
        /// <summary>
        /// Obtiene el máximo de comprobantes descargables mediante UUID
        /// </summary>
        public int GetWebServiceLimit() => UuidLimit;
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Verifica una solicitud por WebService
        /// </summary>
        /// <param name="request">Request que se quiere verificar en el SAT</param>
        /// <returns>La verificación de la solicitud</returns>
        private CLS_Verification_Info VerificateRequest(CLS_Request_Info request)
        {
            int attempts = 0;
            CLS_Verification_Info verification = new CLS_Verification_Info();
            // Each pass makes one verification call. The loop ends on Error or BadSignature, on
            // StopChecking, or after VerificationsCounter passes (22 by default).
            while (KeepChecking(verification) && attempts < VerificationsCounter)
            {
                verification = new CLS_Verification_Info(Requester.VerifyRequestWSSATNew(request, TipoDescargaMasivaTerceros.CFDI, Estado_Comprobante.Vigente, Complemento.None));
                // A verification and its request count as valid only when the service reports at
                // least one CFDI; zero or -1 sends the UUID to the TimeOut branch.
                verification.Valid = verification.NumeroCFDIs > 0;
                request.Verifications++;
                request.TotalCfdi = verification.NumeroCFDIs;
                request.Valid = request.TotalCfdi > 0;
                attempts++;

                // A 404 or an "Error no controlado." reply waits a fixed 30 s and skips
                // StopChecking, so these replies only end the loop when the attempts run out.
                if (verification.CodEstatus.Equals("404") || verification.Mensaje.Equals("Error no controlado.", StringComparison.OrdinalIgnoreCase))
                    Thread.Sleep(30000);
                else
                {
                    if (verification?.EstatusAuditaNET == EstatusSolicitud.Error) break;
                    else if (verification.EstatusAuditaNET == EstatusSolicitud.BadSignature) break;
                    else
                    {
                        int timeDelay;
                        // Waits grow with the attempt number: 10 s, 20 s, 30 s, then 60 s for
                        // every later pass. With the default 22 attempts, a UUID that never
                        // becomes ready waits 10+20+30+19*60 = 1200 s, about 20 minutes, on one
                        // parallel worker.
                        switch (attempts)
                        {
                            case 1: timeDelay = 10; break;
                            case 2: timeDelay = 20; break;
                            case 3: timeDelay = 30; break;
                            default: timeDelay = 60; break;
                        }
                        Thread.Sleep(timeDelay * 1000);
                    }
                    if (StopChecking(verification)) break;
                }
            }

            // When the attempts run out, the verification and request are marked with -1 CFDIs and
            // status 6 so the caller can tell that no answer came back.
            if (attempts >= VerificationsCounter)
            {
                verification.Mensaje = "No se obtuvo respuesta en la verificacion de solicitud.";
                verification.NumeroCFDIs = -1;
                verification.Status = 6;
                request.Mensaje = "No se obtuvo respuesta en la verificacion de solicitud.";
                request.TotalCfdi = -1;
            }
            return verification;
        }

        /// <summary>
        /// Determina si se debe seguir realizando verificaciones
        /// </summary>
        /// <param name="verification">Respuesta de la verificacion realizada</param>
        private bool KeepChecking(CLS_Verification_Info verification) => verification.EstatusAuditaNET != EstatusSolicitud.Error && verification.EstatusAuditaNET != EstatusSolicitud.BadSignature;
        /// <summary>
        /// Determina si deja de realizar verificaciones
        /// </summary>
        /// <param name="verification">Respuesta de la verificacion realizada</param>
        private bool StopChecking(CLS_Verification_Info verification) => verification.EstatusAuditaNET == EstatusSolicitud.Error || verification.EstatusAuditaNET == EstatusSolicitud.BadSignature || verification.EstatusAuditaNET == EstatusSolicitud.Ready || verification.CodEstatus == "5004" || verification.CodEstatus == "5011";
        /// <summary>
        /// Descarga un paquete del SAT
        /// </summary>
        /// <param name="request">Solicitud con la que se encuentra relacionada la descarga</param>
        /// <param name="verification">Respuesta de la verificacion con la que se obtuvo el paquete a descargar</param>
        /// <param name="outputFolder">Ruta en la que se depositarán los archivos</param>
        /// <returns>La descarga del paquete</returns>
        private CLS_Download_Info DownloadRequest(CLS_Request_Info request, CLS_Verification_Info verification, string outputFolder)
        {
            string messageResponse = string.Empty;
            // Only the first package of the verification is downloaded.
            CLS_Package_Info package = new CLS_Package_Info(verification.Paquetes.FirstOrDefault());
            CLS_Download_Info download = new CLS_Download_Info(Requester.DownloadFromSWSATOneByOneNew(request, outputFolder, ref messageResponse, package));
            // A 404 or unhandled error gets exactly one retry after 30 s. The message is cleared
            // first so the retry's result is judged on its own.
            if (messageResponse.Contains("404") || messageResponse.Contains("Error no controlado"))
            {
                Thread.Sleep(30000);
                messageResponse = string.Empty;
                download = new CLS_Download_Info(Requester.DownloadFromSWSATOneByOneNew(request, outputFolder, ref messageResponse, package));
            }

            // Any remaining message returns a download that is not Valid, and the caller does not
            // add it as a success.
            if (!string.IsNullOrWhiteSpace(messageResponse))
            {
                package.Message = messageResponse;
                download.Mensaje = messageResponse;
                return download;
            }

            var downloadedFile = new FileInfo(download.RutaZip);
            if (downloadedFile == null || downloadedFile.Length <= 0)
            {
                package.Message = "El paquete no tiene ningun contenido o tamaño valido, intente descargarlo nuevamente.";
                download.Mensaje = package.Message;
                return download;
            }

            int totalEntries = 0;
            // The entry count is read by opening the zip; a zip that cannot be read counts as
            // having no entries.
            try
            {
                using (ZipFile file = ZipFile.Read(download.RutaZip))
                {
                    totalEntries = file.Entries.Count;
                    file.Dispose();
                }
            }
            catch (Exception) { }
            if (totalEntries == 0)
            {
                package.Message = "Paquete dañado o corrupto, intente descargarlo nuevamente.";
                download.Mensaje = package.Message;
                return download;
            }

            package.Downloaded = true;
            package.Message = "Paquete descargado correctamente";
            package.Valid = true;

            download.Mensaje = "Paquete descargado correctamente";
            download.Valid = true;

            //Extraemos el xml del zip descargado
            try
            {
                // The zip is extracted over any existing files of the same name in the shared
                // output folder that other workers also write to.
                using (var zipFile = ZipFile.Read(download.RutaZip))
                {
                    zipFile.ExtractAll(outputFolder, ExtractExistingFileAction.OverwriteSilently);
                    zipFile.Dispose();
                }
            }
            catch
            {
            }
            return download;
        }

        /// <summary>
        /// Importa los XML en la base de datos
        /// </summary>
        /// <param name="companyRfc">RFC de la empresa</param>
        /// <param name="startDate">Fecha inicial de las facturas</param>
        /// <param name="endDate">Fecha final de las facturas</param>
        /// <param name="outputFolder">Carpeta donde se encuentran los xmls a leer</param>
        /// <param name="errorFolder">Carpeta a donde se copiarán los xml con problemas para ser importados</param>
        /// <param name="emited">Establece si son facturas emitidas u recibidas</param>
        /// <returns>Cadena vacía si el proceso de importación se realiza exitosamente, de lo contrario retorna una cadena con el log del proceso</returns>
        private string ImportXmls(string companyRfc, DateTime startDate, DateTime endDate, string outputFolder, string errorFolder, bool emited)
        {
            // The import is limited to 750 XMLs and 7680*1024 = 7,864,320 bytes (7.5 MiB) per
            // batch.
            CLS_ImportCFDI importCfdi = new CLS_ImportCFDI(ConnectionString, "AuditaNET", ProjectID, false)
            {
                ProductName = CLS_ImportCFDI.Product.AuditaNET,
                LimitXml = 750,
                LimitXmlInBytes = 7680 * 1024
            };
            
            // Every catalog import is turned on. DateTime.MinValue dates are passed through
            // without flattening.
            LoaderSettingsDto settings = new LoaderSettingsDto
            {
                Clients = true,
                Employees = true,
                Suppliers = true,
                Products = true,
                ProductEmployees = true,
                ProductSuppliers = true,
                IdSolicitud = Guid.NewGuid().ToString(),
                ImportType = TypesEnums.TypeImport.WebService,
                KeepFiles = false,
                Overwrite = false,
                RFCCompany = companyRfc,
                User = GLOBAL.gUsuario?.Iniciales ?? "LORVAVEX",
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
        /// Determina si es posible realizar el proceso de descarga por UUID conforme con los datos registrados en la base de datos
        /// </summary>
        /// <param name="projectId">ID del proyecto</param>
        public void CanDownloadByUUIDProcess(int projectId)
        {
            CLS_ScrapingControl_Info currentControl = ScrapingControlBAL.GetCurrentEntityObject(projectId, DownloadMethod.WebService);
            // The limit applies only when today's control row exists (Id > 0). With no row,
            // downloading is allowed.
            if (currentControl.Id > 0 && currentControl.TotalDownloaded >= UuidLimit)
                throw new Exception("Se alcanzó el máximo de descargas permitadas por día mediante UUID por Web Service");
        }
        /// <summary>
        /// Envia la peticion de un UUID al SAT
        /// </summary>
        /// <param name="request">Instancia con los datos de la petición</param>
        private void SendRequest(CLS_Request_Info request)
        {
            string response = string.Empty;
            // A new request is sent only when the request has no IdSolicitud yet.
            if (string.IsNullOrWhiteSpace(request.IdSolicitud))
                response = Requester.SendRequestWSSATByUUID(request);
            // A non-empty response, a 404 or an unhandled error gets one more send after 15 s. A
            // response still non-empty after that becomes an exception, which the per-UUID catch
            // logs.
            if (!string.IsNullOrWhiteSpace(response) || request.CodEstatus == "404" || request.Mensaje.Equals("Error no controlado.", StringComparison.OrdinalIgnoreCase))
            {
                Thread.Sleep(15000);
                response = Requester.SendRequestWSSATByUUID(request);
            }
            if (!string.IsNullOrWhiteSpace(response))
                throw new Exception(response);
        }

        /// <summary>
        /// Establece el estatus de descarga de las facturas faltantes conforme con los CFDI que se encuentran en el directiorio proporcionado
        /// </summary>
        /// <param name="outputFolder">Directorio donde buscar los XMLs a verificar</param>
        /// <param name="missingInvoices">Facturas faltantes</param>
        private void SetDownloadStatusToMissingInvoicesByOutputFolder(string outputFolder, List<CLS_MissingInvoice_Info> missingInvoices)
        {
            List<FileDetail> fileDetailList = new List<FileDetail>();
            FileInfo[] xmlFiles = new DirectoryInfo(outputFolder).GetFiles("*.xml");
            XmlDocument xdoc = new XmlDocument();
            // With no XmlResolver, loading the XML does not fetch external DTDs or entities.
            xdoc.XmlResolver = null;
            string xpath = "cfdi:Comprobante/cfdi:Complemento/tfd:TimbreFiscalDigital";
            foreach (FileInfo xml in xmlFiles)
            {
                string xmlContent = File.ReadAllText(xml.FullName);
                xdoc.LoadXml(xmlContent);

                // A new namespace manager for each file, so the prefixes come only from that
                // file's own nodes.
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
                AddNamespaces(xdoc, nsmgr);

                // The UUID is read from the first TimbreFiscalDigital node. Files without one are
                // ignored.
                string uuid = xdoc.SelectNodes(xpath, nsmgr)?[0]?.Attributes?["UUID"]?.Value;
                if (!string.IsNullOrWhiteSpace(uuid))
                    fileDetailList.Add(new FileDetail(xml.Name, xml.FullName, uuid));
            }
            foreach (CLS_MissingInvoice_Info missingInvoice in missingInvoices)
            {
                // UUIDs are matched ignoring case. An invoice already flagged Downloaded stays
                // flagged.
                var fileFounded = fileDetailList.Find(x => x.InternalUUID.Equals(missingInvoice.UUID, StringComparison.OrdinalIgnoreCase));
                if (fileFounded != null)
                    missingInvoice.Downloaded = true;
            }

        }
        /// <summary>
        /// Recursively registers the prefix and namespace of every child node so the cfdi and tfd
        /// prefixes in the XPath resolve.
        /// </summary>
        private void AddNamespaces(XmlNode nodes, XmlNamespaceManager namespaceManager)
        {
            foreach (XmlNode node in nodes)
            {
                if (node.HasChildNodes)
                    AddNamespaces(node, namespaceManager);
                if (!string.IsNullOrWhiteSpace(node.Prefix) || !string.IsNullOrWhiteSpace(node.NamespaceURI))
                    namespaceManager.AddNamespace(node.Prefix, node.NamespaceURI);
            }
        }

        /// <summary>
        /// Actualiza el control de UUIDs en el proyecto
        /// </summary>
        /// <param name="projectId">ID del proyecto</param>
        /// <param name="totalDownloaded">Número de UUIDs descargados</param>
        private void UpdateUUIDControl(int projectId, int totalDownloaded)
        {
            CLS_ScrapingControl_Info currentControl = ScrapingControlBAL.GetCurrentEntityObject(projectId, DownloadMethod.WebService);
            currentControl.TotalDownloaded += totalDownloaded;
            // Available turns false once the total reaches the limit. With a limit of 2000, 1990 +
            // 15 = 2005 gives false.
            currentControl.Available = currentControl.TotalDownloaded < UuidLimit;
            currentControl.Id = ScrapingControlBAL.Save(currentControl);
        }

        /// <summary>
        /// Metodo que borra las carpetas temporales que se generaron durante el proceso de importación. 
        /// </summary>
        /// <param name="folder">Cadena que contiene el path de la carpeta que se eliminará.</param>
        private void DeleteFolder(string folder) => DeleteFolder(folder, false);
        /// <summary>
        /// Metodo que borra las carpetas temporales que se generaron durante el proceso de importación. 
        /// </summary>
        /// <param name="folder">Cadena que contiene el path de la carpeta que se eliminará.</param>
        private void DeleteFolder(string folder, bool verifyFiles)
        {
            if (Directory.Exists(folder))
            {
                // With verifyFiles set, a folder is kept when any .xml or .zip remains anywhere
                // below it; only folders left without such files are deleted.
                if (verifyFiles)
                {
                    var filesFounded = new DirectoryInfo(folder);
                    var xmls = filesFounded.GetFiles("*.xml", SearchOption.AllDirectories);
                    if (xmls != null && xmls.Any())
                        return;

                    var zips = filesFounded.GetFiles("*.zip", SearchOption.AllDirectories);
                    if (zips != null && zips.Any())
                        return;
                }

                Directory.Delete(folder, true);
            }
        }
        #endregion
    }
}
