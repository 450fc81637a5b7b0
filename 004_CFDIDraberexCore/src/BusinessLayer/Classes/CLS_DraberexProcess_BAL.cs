/*
 * Runs one time-limited pass that keeps a company's invoice data complete for a window ending now.
 * It downloads issued and received metadata, asks which invoices are still missing, and then tries
 * to fetch them by web scraping, by web service per UUID, or by sending period requests, depending
 * on which download method the scraping control allows. ExecuteProcess starts the work on a
 * background task under a timeout token and waits for it, then adds abort handling and cleanup.
 * Every step appends a CLS_TrackingProcess_Info entry to ProcessResults, and later branches decide
 * what to do by reading those entries. Progress and errors go to a process log keyed by
 * ProcessGuid, which is read to set the final status and is deleted at the end of each
 * ExecuteProcess call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CFDI.Draberex.Core.BusinessLayer.Configuration;
using CFDI.Draberex.Core.BusinessLayer.MissingInvoices;
using CFDI.Draberex.Core.BusinessLayer.Notifications;
using CFDI.Draberex.Core.BusinessLayer.ProcessLogs;
using CFDI.Draberex.Core.BusinessLayer.WebScraping;
using CFDI.Draberex.Core.BusinessLayer.WebService;
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.MissingInvoices;
using CFDI.Draberex.Core.EntityObjects.ProcessLogs;

namespace CFDI.Draberex.Core.BusinessLayer.Classes
{
    /// <summary>
    /// Holds the collaborators and the per-run state that ExecuteProcess, the background task and
    /// the helper methods share. One instance keeps the same ProcessGuid across repeated
    /// ExecuteProcess calls.
    /// </summary>
    public class CLS_DraberexProcess_BAL
    {
        /// <summary>
        /// The data-access collaborators are all built in the constructor from the same resolved
        /// connection string. The two download collaborators also receive the resolved project id.
        /// </summary>
        private readonly CLS_MissingInvoices_BAL       MissingInvoicesBAL;
        private readonly CLS_WebScrapingProcesses_BAL  WebScrapingProcessesBAL;
        private readonly CLS_WebServiceProcesses_BAL   WebServiceProcessesBAL;
        private readonly CLS_ProcessLog_BAL            ProcessLogBAL;
        private readonly CLS_Notification_BAL          NotificationBAL;
        private readonly CLS_ScrapingControl_BAL       ScrapingControlBAL;

        /// <summary>
        /// Resolved once in the constructor. It is used to ask the scraping control whether each
        /// download method is still allowed for this project.
        /// </summary>
        private int    ProjectId { get; set; }
        private string ConnectionString { get; set; }
        private string ProcessGuid { get; set; }
        /// <summary>
        /// Assigned by ExecuteProcess before the background task starts. ExecuteDraberexProcess
        /// reads it through this property, so both threads check the same timeout token.
        /// </summary>
        private CancellationToken CancellationToken { get; set; }

        /// <summary>
        /// Sets how far back the window starts, counted from midnight. For example, with BackDays =
        /// 1 and a run at 10:15, the window runs from 00:00 of the previous day to 10:15 today.
        /// </summary>
        public int BackDays { get; set; } = 1;

        /// <summary>
        /// Filled by the background task and by ValidateMissings, and read by later steps and by
        /// the finally block of ExecuteProcess. It is cleared at the end of every ExecuteProcess
        /// call, so each run starts empty.
        /// </summary>
        private readonly List<CLS_TrackingProcess_Info> ProcessResults = new List<CLS_TrackingProcess_Info>();

        /// <summary>
        /// Each argument left at its default falls back to a value. An empty or whitespace
        /// connection string and a projectId of zero or less use global configuration, and an empty
        /// GUID is replaced with a new one.
        /// </summary>
        public CLS_DraberexProcess_BAL(string connectionString = "", int projectId = 0, string processGuid = "")
        {
            ConnectionString = string.IsNullOrWhiteSpace(connectionString) ? LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString : connectionString;
            ProjectId = projectId <= 0 ? Convert.ToInt32(LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode) : projectId;
            ProcessGuid = string.IsNullOrWhiteSpace(processGuid) ? Guid.NewGuid().ToString() : processGuid;
            WebScrapingProcessesBAL = new CLS_WebScrapingProcesses_BAL(ProjectId, ConnectionString);
            WebServiceProcessesBAL = new CLS_WebServiceProcesses_BAL(ProjectId, ConnectionString);
            ScrapingControlBAL = new CLS_ScrapingControl_BAL(ConnectionString);
            ProcessLogBAL = new CLS_ProcessLog_BAL(ConnectionString);
            MissingInvoicesBAL = new CLS_MissingInvoices_BAL(ConnectionString);
            NotificationBAL = new CLS_Notification_BAL();
        }

        public void ExecuteProcess()
        {
            // The timeout in minutes comes from the configuration file. If LoadFromFile returns
            // null, 30 is used. The token source cancels itself once that span has passed, and
            // disposing it at the end of the using block ends that timer.
            using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromMinutes(new CLS_Configuration_BAL().LoadFromFile()?.MaximumExecutionTimeOfTheMainProcess ?? 30)))
            {
                CancellationToken = cancellationTokenSource.Token;

                // The window is computed once and handed to the task, so every step of the run,
                // including abort-time validation, queries the same range.
                var now = Global.Funciones.GetDateTimeNow();
                var startDate = now.Date.AddDays(-BackDays);
                var endDate = now;
                // This call is outside the try block. If it throws, the exception leaves
                // ExecuteProcess, and the finally block and cleanup never run.
                var companyRfc = WebScrapingProcessesBAL.GetCompanyInformation().Rfc;
                var executing = false; // Para que no se ejecute más de una vez

                var exit = false;
                Task draberexTask = null;

                try
                {
                    // The loop keeps the calling thread checking, with no pause, until the task
                    // sets exit or the token fires. When the token fires, the while condition
                    // usually ends the loop without throwing.
                    while (!CancellationToken.IsCancellationRequested)
                    {
                        CancellationToken.ThrowIfCancellationRequested();

                        // exit is a captured local that the task lambda sets.
                        // ExecuteDraberexProcess catches its own exceptions, so exit is set even
                        // when the run fails.
                        if (exit)
                            break;

                        if (!executing)
                        {
                            executing = true;
                            // The task is started with the same token, so it is never started if
                            // the limit has already passed. Once it is running, it stops only at
                            // the ThrowIfCancellationRequested checks inside
                            // ExecuteDraberexProcess.
                            draberexTask = Task.Factory.StartNew(() =>
                            {
                                ExecuteDraberexProcess(startDate, endDate, companyRfc);
                                // Setting exit here is what releases the polling loop in the
                                // normal, non-timeout path.
                                exit = true;
                                return;
                            }, CancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached mainly when the check on the next line inside the loop throws
                    // because cancellation arrived between the loop condition and that check. The
                    // error is written both to the file log and to the process log.
                    Global.Funciones.Log($"{nameof(ExecuteProcess)}: {ex.Message}", nameof(ExecuteProcess));
                    ProcessLogBAL.PushLog(ProcessGuid, "Error general", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                }
                finally
                {
                    // The background task is awaited so it has stopped before the shared results
                    // and this run's logs are used below.
                    try
                    {
                        // Wait has no time limit. After a timeout it blocks until the task reaches
                        // its next cancellation check or finishes its current step. An
                        // AggregateException is thrown if the task was cancelled before it
                        // started, and it is ignored here.
                        draberexTask?.Wait();
                    }
                    catch (AggregateException)
                    {
                    }

                    // This is checked after the wait. It is true whenever the limit has passed by
                    // this point, even if the task managed to finish its work.
                    if (CancellationToken.IsCancellationRequested)
                    {
                        var message = "El proceso fue detenido tras 30 minutos de ejecución.";

                        Global.Funciones.Log($"{nameof(ExecuteProcess)}: {message}", nameof(ExecuteProcess));

                        ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.AbortingExecution, false));
                        ProcessLogBAL.PushLog(ProcessGuid, "Error general", false, message, "", eLogType.Error, eLogLevel.Support, true);

                        // If no validation step has already succeeded in this run,
                        // ValidateMissings runs now so missing invoices are still reported. If
                        // validation did succeed, only the data-error notification is sent.
                        if (!ProcessResults.Any(x => x.Step == ProcessStep.ValidatingMissingInvoices && x.Result))
                        {
                            ValidateMissings(ProcessGuid, startDate, endDate, companyRfc);
                        }
                        else
                        {
                            TryToSendNotification(ProcessGuid, NotificationType.DataError);
                        }
                    }

                    // This runs on every exit path of the try block, whether it finished normally,
                    // timed out or failed. It removes this run's logs, so anything that needs them
                    // must read them before this point.
                    ExecuteAdditionalProcesses(ProcessGuid);

                    // Clearing here keeps entries from this run out of the checks made by the next
                    // call on the same instance.
                    ProcessResults.Clear();
                }
            }
        }

        /// <summary>
        /// Does the work of one run in fixed order: initialisation, metadata download, the
        /// missing-invoice query, one download strategy, optional validation, then a final status.
        /// A cancellation check comes before each costly step. Any exception, including the
        /// OperationCanceledException from those checks, is caught at the bottom and logged as a
        /// general error, so the task itself completes without faulting.
        /// </summary>
        private void ExecuteDraberexProcess(DateTime startDate, DateTime endDate, string companyRfc)
        {
            var processGuid = string.IsNullOrWhiteSpace(ProcessGuid) ? Guid.NewGuid().ToString() : ProcessGuid;

            if (string.IsNullOrWhiteSpace(ProcessGuid))
                ProcessGuid = processGuid;

            try
            {
                CancellationToken.ThrowIfCancellationRequested();
                // Both limits are read before any logging. They are used only later, when the
                // scraping control decides which download methods are allowed.
                var webScrapingLimit = WebScrapingProcessesBAL.GetWebScrapingLimit();
                var webServiceLimit = WebServiceProcessesBAL.GetWebServiceLimit();

                ProcessLogBAL.PushLog(processGuid, "Iniciando proceso", true);
                ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.InitializatingProcess, true));

                CancellationToken.ThrowIfCancellationRequested();
                // A failed metadata download is recorded but does not stop the run. The
                // missing-invoice steps still run on whatever data is present.
                var resultIssued = DownloadMetadata(processGuid, startDate, endDate, InvoiceType.Emited);
                ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.DownloadingMetadata, resultIssued));

                CancellationToken.ThrowIfCancellationRequested();
                var resultReceived = DownloadMetadata(processGuid, startDate, endDate, InvoiceType.Received);
                ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.DownloadingMetadata, resultReceived));

                ProcessLogBAL.PushLog(processGuid, "Recuperando información de facturas faltantes", true);
                CancellationToken.ThrowIfCancellationRequested();
                // A null result means every query attempt failed. It is recorded as a failed step
                // and then replaced with an empty list, so the download branches below find
                // nothing to do.
                var missingInvoices = GetMissingInvoices(processGuid, startDate, endDate, companyRfc);
                ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.GettingMissingInvoices, missingInvoices != null));

                if (missingInvoices == null)
                    missingInvoices = new List<CLS_MissingInvoice_Info>();

                var canScraping = ScrapingControlBAL.CanDownloadByDownloadMethod(ProjectId, DownloadMethod.WebScraping, webScrapingLimit);
                var canService = ScrapingControlBAL.CanDownloadByDownloadMethod(ProjectId, DownloadMethod.WebService, webServiceLimit);

                // Decides whether validation runs at the end. When scraping is allowed, any
                // missing invoice is enough. Otherwise at least one must have Status set. For
                // example, with two missing invoices and neither having Status, isOk is false
                // unless scraping is allowed. The else branch below forces it to false in any
                // case.
                var isOk = canScraping ? missingInvoices.Any() : missingInvoices.Any(x => x.Status);

                var missingByIssued = missingInvoices.FindAll(x => x.Type == CLS_MissingInvoice_Info.InvoiceType.Issued);
                var missingByReceived = missingInvoices.FindAll(x => x.Type == CLS_MissingInvoice_Info.InvoiceType.Received);

                // Scraping takes priority. Service-only download is tried only when scraping is
                // not allowed, and period requests only when neither method is.
                if (canScraping)
                {
                    if (missingByIssued.Any())
                    {
                        CancellationToken.ThrowIfCancellationRequested();
                        var downloadedMissingsByWebScraping = DownloadMissingInvoicesByWebScraping(processGuid, startDate, endDate, missingByIssued, InvoiceType.Emited);
                        ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.DownloadingMissingInvoices, downloadedMissingsByWebScraping));
                    }

                    if (missingByReceived.Any())
                    {
                        CancellationToken.ThrowIfCancellationRequested();
                        var downloadedMissingsByWebScraping = DownloadMissingInvoicesByWebScraping(processGuid, startDate, endDate, missingByReceived, InvoiceType.Received);
                        ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.DownloadingMissingInvoices, downloadedMissingsByWebScraping));
                    }

                    // This looks at every missing-invoice download step recorded in this run. If
                    // any of them failed, the missing list is queried again and the invoices with
                    // Status are sent to the web service. This fallback does not consult
                    // canService.
                    if (ProcessResults.Any(x => x.Step == ProcessStep.DownloadingMissingInvoices && x.Result == false))
                    {
                        CancellationToken.ThrowIfCancellationRequested();
                        missingInvoices = GetMissingInvoices(processGuid, startDate, endDate, companyRfc);
                        ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.RetryingDownload, missingInvoices != null));

                        if (missingInvoices != null)
                        {
                            // The re-queried list may differ from the first one, because scraping
                            // may have imported some of the invoices in the meantime.
                            var missingInvoicesByWSStatus = missingInvoices.FindAll(x => x.Status);
                            var downloadedMissingsByWebService = DownloadMissingInvoicesByWebService(processGuid, startDate, endDate, missingInvoicesByWSStatus);
                            ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.DownloadingMissingInvoices, downloadedMissingsByWebService));
                        }
                    }
                }
                else if (canService)
                {
                    // Only invoices with Status are passed to the web service. If none have it,
                    // nothing is downloaded and nothing is recorded for this step.
                    var missingInvoicesByWebServiceStatus = missingInvoices.FindAll(x => x.Status);

                    if (missingInvoicesByWebServiceStatus.Any())
                    {
                        CancellationToken.ThrowIfCancellationRequested();
                        var downloadedMissingsByWebService = DownloadMissingInvoicesByWebService(processGuid, startDate, endDate, missingInvoicesByWebServiceStatus);
                        ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.DownloadingMissingInvoices, downloadedMissingsByWebService));
                    }
                }
                else
                {
                    // Neither download method is allowed in this branch, so no invoice is fetched
                    // here. Validation is skipped because the period requests can only be answered
                    // later.
                    isOk = false;
                    var requestId = 0;
                    var requestSentIds = new List<int>();

                    ProcessLogBAL.PushLog(processGuid, "Enviando solicitudes por Web Service (Periodo)", true);

                    if (missingByIssued.Any())
                    {
                        CancellationToken.ThrowIfCancellationRequested();
                        // A request is sent only for invoice types that actually have missing
                        // entries. A returned id of 0 or less marks a failed request.
                        requestId = SaveSATRequestByDemand(processGuid, companyRfc, startDate, endDate, InvoiceType.Emited);
                        ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.SendingPeriodRequests, requestId > 0));

                        // The same id is never listed twice, even if both requests return the same
                        // value.
                        if (requestId > 0 && !requestSentIds.Contains(requestId))
                            requestSentIds.Add(requestId);
                    }

                    if (missingByReceived.Any())
                    {
                        CancellationToken.ThrowIfCancellationRequested();
                        requestId = SaveSATRequestByDemand(processGuid, companyRfc, startDate, endDate, InvoiceType.Received);
                        ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.SendingPeriodRequests, requestId > 0));

                        if (requestId > 0 && !requestSentIds.Contains(requestId))
                            requestSentIds.Add(requestId);
                    }

                    if (requestSentIds.Any())
                    {
                        CancellationToken.ThrowIfCancellationRequested();

                        // The sent request ids are written to the log joined by semicolons, for
                        // example "12;15".
                        ProcessLogBAL.PushLog(processGuid, "Enviando notificación de solicitudes enviadas", true, "", string.Join(";", requestSentIds));

                        var notificationSent = TryToSendNotification(processGuid, NotificationType.Information);
                        ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.SendingNotifications, notificationSent));
                    }

                    // This error entry carries a message, so it also makes hasErrors true when the
                    // final status is computed.
                    if (ProcessResults.Any(x => x.Step == ProcessStep.SendingPeriodRequests && x.Result == false))
                    {
                        var message = "No se pudieron crear todas las solicitudes por período";
                        ProcessLogBAL.PushLog(processGuid, "Validando solicitudes por periodo", false, message, "", eLogType.Error, eLogLevel.Support, true);
                    }
                }

                if (isOk)
                {
                    CancellationToken.ThrowIfCancellationRequested();
                    // Runs after the downloads, so the query sees whatever they imported. Its own
                    // errors and notifications are logged before hasErrors is computed below.
                    ValidateMissings(processGuid, startDate, endDate, companyRfc);
                }

                ProcessLogBAL.PushLog(processGuid, "Finalizando proceso", true);

                // Any log entry of this run with a non-empty error message marks the run as having
                // errors. The one exception is the notification-retry entry, which
                // TryToSendNotification logs with this exact description.
                var hasErrors = ProcessLogBAL
                    .GetLogsByProcessGuidAsList(processGuid)
                    .Any(x => !string.IsNullOrWhiteSpace(x.ErrorMessage) &&
                        !x.DescriptionStep.Equals("Error al enviar la notificación, reintento en 1 minuto.", StringComparison.OrdinalIgnoreCase));

                ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.FinishingProcess, !hasErrors));

                var finalMessage = hasErrors ? "El proceso finalizó pero se presentaron uno o varios errores, favor de revisar los logs para obtener más información" : "Proceso finalizado correctamente";

                ProcessLogBAL.PushLog(processGuid, finalMessage, true);
            }
            catch (Exception ex)
            {
                // This is also where timeouts end up. The step records the abort as a general
                // error, and the task then finishes normally with exit set.
                ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.CatchingUncaughedException, false));
                ProcessLogBAL.PushLog(processGuid, "Error general", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
            }
        }

        /// <summary>
        /// Returns true whenever the import did not throw, even if it imported nothing. The
        /// imported count, left at 0 on failure, is always written to the file log in the finally
        /// block.
        /// </summary>
        private bool DownloadMetadata(string processGuid, DateTime startDate, DateTime endDate, InvoiceType invoiceType)
        {
            var invoicesImported = 0;
            var invoiceTypeText = invoiceType == InvoiceType.Emited ? "emitidos" : "recibidos";

            ProcessLogBAL.PushLog(processGuid, $"Descargando metadatos {invoiceTypeText}", true);

            try
            {
                invoicesImported = WebScrapingProcessesBAL.DownloadAndImportMetadata(startDate, endDate, invoiceType);
                return true;
            }
            catch (Exception ex)
            {
                ProcessLogBAL.PushLog(processGuid, $"Error al descargar los metadatos {invoiceTypeText}", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                return false;
            }
            finally
            {
                Global.Funciones.Log($"Metadatos {invoiceTypeText} encontrados e importados del {startDate:s} al {endDate:s} (General): {invoicesImported}", nameof(ExecuteProcess));
            }
        }

        /// <summary>
        /// Tries the query up to three times. After each failure it logs the error and sleeps a
        /// full minute, including after the last failure, so a total failure takes about three
        /// minutes and returns null. The sleep does not observe the timeout token.
        /// </summary>
        private List<CLS_MissingInvoice_Info> GetMissingInvoices(string processGuid, DateTime startDate, DateTime endDate, string companyRfc)
        {
            var attempts = 3;
            List<CLS_MissingInvoice_Info> missingInvoices = null;

            while (attempts > 0)
            {
                try
                {
                    missingInvoices = MissingInvoicesBAL.GetAllMissingInvoices(startDate, endDate, companyRfc);
                }
                catch (Exception ex)
                {
                    attempts--;
                    ProcessLogBAL.PushLog(processGuid, "Error al recuperar los comprobantes faltantes, reintento en 1 minuto.", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                    Thread.Sleep(60000);
                    continue;
                }
                // A successful call leaves the loop right away, even if it returned null. The
                // caller treats that null the same as a failure.
                break;
            }

            if (missingInvoices != null)
            {
                // The per-type counts go only to the file log. Callers split the list again on
                // their own.
                var missingIssued = missingInvoices.FindAll(x => x.Type == CLS_MissingInvoice_Info.InvoiceType.Issued);

                Global.Funciones.Log($"Comprobantes emitidos faltantes del {startDate:s} al {endDate:s}: {missingIssued.Count}", nameof(ExecuteProcess));

                var missingReceived = missingInvoices.FindAll(x => x.Type == CLS_MissingInvoice_Info.InvoiceType.Received);

                Global.Funciones.Log($"Comprobantes recibidos faltantes del {startDate:s} al {endDate:s}: {missingReceived.Count}", nameof(ExecuteProcess));
            }

            return missingInvoices;
        }

        /// <summary>
        /// Returns false when the call throws or when the flags on the passed items show that
        /// nothing was downloaded or that everything timed out. An empty list skips both checks and
        /// returns true.
        /// </summary>
        private bool DownloadMissingInvoicesByWebScraping(string processGuid, DateTime startDate, DateTime endDate, List<CLS_MissingInvoice_Info> missingInvoices, InvoiceType invoiceType)
        {
            var invoicesProcessed = 0;
            var invoiceTypeText = invoiceType == InvoiceType.Emited ? "emitidos" : "recibidos";
            var errorMessage = string.Empty;

            ProcessLogBAL.PushLog(processGuid, $"Descargando {invoiceTypeText} faltantes por Web Scraping", true);

            try
            {
                // The scraping collaborator is given this run's GUID before the call, so the log
                // entries it writes belong to the same process log.
                WebScrapingProcessesBAL.ProcessGuid = processGuid;
                invoicesProcessed = WebScrapingProcessesBAL.ProcessUUIDsByWebScraping(missingInvoices, startDate, endDate, invoiceType);

                if (missingInvoices.Any() && missingInvoices.All(x => !x.Downloaded))
                {
                    errorMessage = "Se ha alcanzado el máximo de descargas por Web Scraping.";
                }

                // This check comes after the download-limit check and overwrites its message. For
                // example, if every item is both undownloaded and timed out, the timeout message
                // is the one logged.
                if (missingInvoices.Any() && missingInvoices.All(x => x.TimeOut))
                {
                    errorMessage = "Se ha alcanzado el tiempo máximo de ejecución del proceso por Web Scraping.";
                }

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    throw new Exception(errorMessage);
                }

                return true;
            }
            catch (Exception ex)
            {
                ProcessLogBAL.PushLog(processGuid, $"Error al descargar los {invoiceTypeText} faltantes", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                return false;
            }
            finally
            {
                // Uses Count in the finally block, so the list must not be null. Every caller
                // passes a list built by FindAll.
                Global.Funciones.Log($"Comprobantes {invoiceTypeText} del {startDate:s} al {endDate:s} a descargar (Web Scraping): {missingInvoices.Count}", nameof(ExecuteProcess));
                Global.Funciones.Log($"Comprobantes {invoiceTypeText} del {startDate:s} al {endDate:s} descargados e importados (Web Scraping): {invoicesProcessed}", nameof(ExecuteProcess));
            }
        }

        /// <summary>
        /// Follows the same rules as the scraping download: false on an exception, when no item was
        /// downloaded, or when all items timed out, and true for an empty list. Issued and received
        /// invoices are handled in one call.
        /// </summary>
        private bool DownloadMissingInvoicesByWebService(string processGuid, DateTime startDate, DateTime endDate, List<CLS_MissingInvoice_Info> missingInvoices)
        {
            var invoicesProcessed = 0;
            var errorMessage = string.Empty;

            ProcessLogBAL.PushLog(processGuid, "Descargando facturas faltantes por Web Service (UUIDs)", true);

            try
            {
                WebServiceProcessesBAL.ProcessGuid = processGuid;
                invoicesProcessed = WebServiceProcessesBAL.ProcessUUIDsByWebService(missingInvoices, startDate, endDate);

                if (missingInvoices.Any() && missingInvoices.All(x => !x.Downloaded))
                {
                    errorMessage = "Se ha alcanzado el máximo de descargas por Web Service.";
                }

                if (missingInvoices.Any() && missingInvoices.All(x => x.TimeOut))
                {
                    errorMessage = "Se ha alcanzado el tiempo máximo de ejecución del proceso por Web Service.";
                }

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    throw new Exception(errorMessage);
                }

                return true;
            }
            catch (Exception ex)
            {
                ProcessLogBAL.PushLog(processGuid, "Error al descargar las facturas faltantes por Web Service", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                return false;
            }
            finally
            {
                Global.Funciones.Log($"Comprobantes del {startDate:s} al {endDate:s} a descargar (Web Service): {missingInvoices.Count}", nameof(ExecuteProcess));
                Global.Funciones.Log($"Comprobantes del {startDate:s} al {endDate:s} descargados e importados (Web Service): {invoicesProcessed}", nameof(ExecuteProcess));
            }
        }

        /// <summary>
        /// Returns the id of the saved request, or 0 when saving throws. Callers count only ids
        /// greater than zero as sent, so a zero or negative id returned without an exception is
        /// also a failure.
        /// </summary>
        private int SaveSATRequestByDemand(string processGuid, string companyRfc, DateTime startDate, DateTime endDate, InvoiceType invoiceType)
        {
            var invoiceTypeText = invoiceType == InvoiceType.Emited ? "emitidos" : "recibidos";

            ProcessLogBAL.PushLog(processGuid, $"Enviando solicitud de {invoiceTypeText}", true);

            try
            {
                return WebServiceProcessesBAL.SaveSATRequest(startDate, endDate, companyRfc, invoiceType);
            }
            catch (Exception ex)
            {
                ProcessLogBAL.PushLog(processGuid, $"Error al tratar de guardar la solicitud de {invoiceTypeText}", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                return 0;
            }
        }

        /// <summary>
        /// Manda a llamar un tipo de notificación, si falla reintenta en 1 minuto y lo hace 3 veces como máximo.
        /// </summary>
        /// <param name="processGuid">Guid del proceso.</param>
        /// <param name="notificationType">Tipo de notificación (Error / Aviso).</param>
        /// <returns>Bool, dependiendo si se mandó correctamente la notificación.</returns>
        private bool TryToSendNotification(string processGuid, NotificationType notificationType)
        {
            // Each failure costs a minute of sleep, so three failures take about three minutes
            // before false is returned.
            var attempts = 3;
            var isError = false;

            while (attempts > 0)
            {
                try
                {
                    // A notification type that is not listed here sends nothing and is reported as
                    // sent.
                    switch (notificationType)
                    {
                        case NotificationType.DataError:
                            NotificationBAL.DraberexDataErrorNotification(processGuid);
                            break;
                        case NotificationType.SquareError:
                            NotificationBAL.DraberexErrorNotification(processGuid);
                            break;
                        case NotificationType.Information:
                            NotificationBAL.DraberexInformationNotification(processGuid);
                            break;
                    }

                    // Resetting the flag here makes a success after an earlier failed attempt
                    // return true.
                    isError = false;
                }
                catch (Exception ex)
                {
                    isError = true;
                    attempts--;
                    // The loop in ExecuteDraberexProcess that computes hasErrors matches this exact
                    // step text. Changing it here would make retried notifications count as
                    // errors.
                    ProcessLogBAL.PushLog(processGuid, "Error al enviar la notificación, reintento en 1 minuto.", false, ex.Message, "", eLogType.Error, eLogLevel.Support, true);
                    Thread.Sleep(60000);
                    continue;
                }
                break;
            }

            return !isError;
        }

        /// <summary>
        /// Queries the missing invoices again. If any remain, it logs the reported range and sends
        /// the missing-invoice notification. Recording ValidatingMissingInvoices as true here is
        /// what stops ExecuteProcess from validating a second time after a timeout.
        /// </summary>
        private void ValidateMissings(string processGuid, DateTime startDate, DateTime endDate, string companyRfc)
        {
            // The flattened end date is used only in the range text written to the log. The query
            // itself still uses endDate.
            var flatEndDate = Global.Funciones.GetFlatEndDate(endDate);

            ProcessLogBAL.PushLog(processGuid, "Validando UUIDs Faltantes", true);
            var missingInvoices = GetMissingInvoices(processGuid, startDate, endDate, companyRfc);

            ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.ValidatingMissingInvoices, missingInvoices != null));

            if (missingInvoices == null)
                missingInvoices = new List<CLS_MissingInvoice_Info>();

            if (missingInvoices.Any())
            {
                var start = $"{startDate:yyyy-MM-dd HH:mm:ss}";
                var end = $"{flatEndDate:yyyy-MM-dd HH:mm:ss}";

                // The range is logged as two values joined by a semicolon, in the form "yyyy-MM-dd
                // HH:mm:ss;yyyy-MM-dd HH:mm:ss".
                ProcessLogBAL.PushLog(processGuid, "Enviando notificación de faltantes", true, "", $"{start};{end}");

                var notificationSent = TryToSendNotification(processGuid, NotificationType.SquareError);
                ProcessResults.Add(new CLS_TrackingProcess_Info(ProcessStep.SendingNotifications, notificationSent));
            }
        }

        /// <summary>
        /// Cleanup that runs after every ExecuteProcess. It deletes this run's process logs and the
        /// scraping-control rows up to the end of the previous month. Failures only reach the file
        /// log and never stop the caller.
        /// </summary>
        private void ExecuteAdditionalProcesses(string processGuid)
        {
            try
            {
                ProcessLogBAL.DeleteLogsByProcessGuid(processGuid);

                var now = Global.Funciones.GetDateTimeNow();
                // This gives the last second of the previous month. For example, any moment in
                // month M gives 23:59:59 on the last day of month M-1, and a moment in January
                // gives the end of December of the year before.
                var beforeMonth = new DateTime(now.Year, now.Month, 1, 0, 0, 0).AddSeconds(-1);

                ScrapingControlBAL.DeleteHistoricalRegisters(beforeMonth);
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"{processGuid}: {ex.Message}", nameof(ExecuteProcess));
            }
        }
    }
}
