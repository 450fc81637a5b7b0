/*
 * Sets up and sends e-mail notifications for a client's UUID reconciliation and download runs,
 * keying every code on the upper-cased client name from the configuration file.
 * VerifyDefaultNotifications is the setup path. It ensures a default sender, three process rows in
 * ProcesosModulos and a receiver group named Notificaciones_ plus the client name, then three
 * templates with their notifications, each tied to one process code and to that group. The
 * Draberex*Notification methods are the send path. Each reads the process log of a run GUID,
 * builds rows whose DetData0 to DetData4 values match the columns declared for its notification,
 * and passes a result named by the same process code to EndProcess after a StartProcess call. The
 * overloads that build and send the result catch and log their exceptions, while group creation
 * during setup rethrows.
 */
using CFDI.Draberex.Core.Properties;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.Classes;
using System.Collections.Generic;
using System;
using System.Data;
using CFDI.Draberex.Core.BusinessLayer.Configuration;
using CFDI.Draberex.Core.BusinessLayer.ProcessLogs;
using CFDI.Draberex.Core.EntityObjects.ProcessLogs;
using System.Text;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using CFDI.Draberex.Core.EntityObjects.MissingInvoices;
using CFDI.Draberex.Core.BusinessLayer.MissingInvoices;
using CFDI.Draberex.Core.BusinessLayer.Helpers;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;

namespace CFDI.Draberex.Core.BusinessLayer.Notifications
{
    /// <summary>
    /// Every code string built here (process, notification, group) starts from
    /// Configuration.ClientName upper-cased, so a null client name throws NullReferenceException in
    /// each method that reads it.
    /// </summary>
    public class CLS_Notification_BAL
    {
        #region "BAL Classes"
        LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ProcesoModulo_BAL ProcesoModuloBAL;
        /// <summary>
        /// Loads and saves e-mail templates by name in VerifyNotificationResources.
        /// </summary>
        LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_EmailTemplate EmailTemplateBAL;
        /// <summary>
        /// Used only for the NotificationExists check that keeps CreateNotification from saving a
        /// notification code twice.
        /// </summary>
        LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_Notificacion_BAL NotificacionBAL;
        /// <summary>
        /// Saves new notification definitions; the send methods create their own local
        /// CLS_Notifications_BAL for StartProcess and EndProcess instead of using this one.
        /// </summary>
        CLS_Notifications_BAL NotificationsBAL;
        /// <summary>
        /// Checked and written by CreateSender.
        /// </summary>
        LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_Sender_BAL SenderBAL;
        #endregion
        #region "Global Variables"
        /// <summary>
        /// Loaded once in the constructor; its ClientName and ProgramName feed every code, filter
        /// and group name built in this class.
        /// </summary>
        CFDI.Draberex.Core.EntityObjects.Configuration.CLS_Configuration_Info Configuration;
        #endregion
        #region "Constructors"
        /// <summary>
        /// Constructor
        /// </summary>
        public CLS_Notification_BAL()
        {
            // Each collaborator is created once per instance and reused by the setup methods,
            // while the send methods create their log, company and notification objects on every
            // call.
            ProcesoModuloBAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ProcesoModulo_BAL();
            EmailTemplateBAL = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_EmailTemplate();
            NotificacionBAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_Notificacion_BAL();
            NotificationsBAL = new CLS_Notifications_BAL();
            SenderBAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_Sender_BAL();
            Configuration = new CLS_Configuration_BAL().LoadFromFile();
        }
        #endregion
        #region "Methods"
        /// <summary>
        /// Crea el sender de notificaciones del proceso
        /// </summary>
        /// <param name="code"></param>
        /// <param name="email"></param>
        /// <param name="description"></param>
        private void CreateSender(string code, string email, string description)
        {
            //create sender
            CLS_Sender_Info senderInfo = new CLS_Sender_Info();

            senderInfo.Code = code;
            senderInfo.Email = email;
            senderInfo.Description = description;

            // Existence is checked by code only, so a sender already stored under this code keeps
            // its old e-mail and description; the values set above are used only when it is first
            // created.
            if (!SenderBAL.SenderExists(code))
            {
                SenderBAL.Save(senderInfo);
            }
        }

        /// <summary>
        /// Crea la notificación del proceso
        /// </summary>
        /// <param name="notificationInfo"></param>
        /// <param name="jsonList"></param>
        private void CreateNotification(CLS_Notificacion_Info notificationInfo, List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info> jsonList)
        {
            // The receiver group code is "Notificaciones_" followed by the upper-cased client
            // name.
            CreateNotification(notificationInfo, jsonList, "Notificaciones_" + Configuration.ClientName.ToUpper());
        }

        /// <summary>
        /// Crea la notificación del proceso
        /// </summary>
        /// <param name="notificationInfo"></param>
        /// <param name="jsonList"></param>
        /// <param name="receiverCode"></param>
        private void CreateNotification(CLS_Notificacion_Info notificationInfo, List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info> jsonList, string receiverCode)
        {
            // A null or empty field list leaves TableFieldsdetails as the caller set it; otherwise
            // the list is stored as JSON with FieldName, Description and Order for each column,
            // for example DetData0, Empresa, order 1.
            if (jsonList != null && jsonList.Count > 0)
                notificationInfo.TableFieldsdetails = CLS_Json.SerializeObject(jsonList);

            //create receivers
            CLS_DestinatariosNotificacion_Info receiver = new CLS_DestinatariosNotificacion_Info
            {
                NotificationCode = notificationInfo.NotificationCode,
                ReceiverCode = receiverCode,
                ReceiverName = "Grupo para el envío de notificaciones",
                ReceiverType = CLS_DestinatariosNotificacion_Info.eReceiverType.Group
            };

            // Replaces any receivers already on the object, so each notification made here goes to
            // exactly this one group, whose code matches the group CreateGroupDefault inserts when
            // the default code form is used.
            notificationInfo.Destinatarios = new List<CLS_DestinatariosNotificacion_Info>() { receiver };

            //Save notification
            if (!NotificacionBAL.NotificationExists(notificationInfo.NotificationCode))
                NotificationsBAL.SaveNotificationWithOutTransaction(notificationInfo);
        }

        /// <summary>
        /// Crea las notificaciones predeterminadas
        /// </summary>
        public void VerifyDefaultNotifications()
        {
            // Both values come from the configuration loaded in the constructor; the client name
            // is upper-cased so the codes built here match the ones the send methods build the
            // same way.
            string programName = Configuration.ProgramName;
            string clientName = Configuration.ClientName.ToUpper();

            // The same resource value serves as sender code and sender e-mail, and the templates
            // and notifications below refer to the sender by that value.
            CreateSender(Resources.DefaultNotificationSender, Resources.DefaultNotificationSender, "Default Sender");

            //create process
            CLS_BookDataset dtsProcess = new CLS_BookDataset("ProcesosModulos", $"num_doc > 0 and ModuleName = '{programName?.Replace("'", "''")}'");
            // The dataset holds the ProcesosModulos rows of this module, with single quotes in the
            // module name doubled for the filter; each of the three process codes is added only
            // when no loaded row has it, so repeated runs add nothing. For client name ABC the
            // codes are ABC_ERROR_NOTIFICATION, ABC_INFORMATION_NOTIFICATION and
            // ABC_GENERAL_ERROR_NOTIFICATION.
            if (dtsProcess.HeaderTable.Select("[Code] = '" + clientName + "_ERROR_NOTIFICATION" + "'").Length == 0)
            {
                DataRow drProcess = dtsProcess.HeaderTable.NewRow();
                drProcess["ModuleName"] = programName;
                drProcess["Name"] = "Errores en el proceso de cuadre por UUID";
                drProcess["Code"] = clientName + "_ERROR_NOTIFICATION";
                drProcess["Description"] = "Proceso para verificar errores en el proceso de cuadre por UUID";
                dtsProcess.HeaderTable.Rows.Add(drProcess);
            }
            if (dtsProcess.HeaderTable.Select("[Code] = '" + clientName + "_INFORMATION_NOTIFICATION" + "'").Length == 0)
            {
                DataRow drProcess = dtsProcess.HeaderTable.NewRow();
                drProcess["ModuleName"] = programName;
                drProcess["Name"] = "Envío de solicitudes por periodo";
                drProcess["Code"] = clientName + "_INFORMATION_NOTIFICATION";
                drProcess["Description"] = "Proceso para verificar envío de solicitudes por periodo";
                dtsProcess.HeaderTable.Rows.Add(drProcess);
            }
            if (dtsProcess.HeaderTable.Select("[Code] = '" + clientName + "_GENERAL_ERROR_NOTIFICATION" + "'").Length == 0)
            {
                DataRow drProcess = dtsProcess.HeaderTable.NewRow();
                drProcess["ModuleName"] = programName;
                drProcess["Name"] = "Errores en el proceso (General)";
                drProcess["Code"] = clientName + "_GENERAL_ERROR_NOTIFICATION";
                drProcess["Description"] = "Proceso para verificar errores en el proceso (General)";
                dtsProcess.HeaderTable.Rows.Add(drProcess);
            }

            // Persists any rows added above before the group and the notifications that name these
            // process codes are created.
            dtsProcess.Update();

            // Runs before VerifyNotificationResources so the receiver group exists when the
            // notifications pointing at it are saved; an exception from it leaves this method, and
            // the templates and notifications are then not checked.
            CreateGroupDefault();

            //create default resources
            VerifyNotificationResources();
        }

        /// <summary>
        /// Verifica y crea las plantillas default para las notificaciones
        /// </summary>
        private void VerifyNotificationResources()
        {
            string clientName = Configuration.ClientName.ToUpper();

            #region "1. CLIENTE - DAILY_SQUARE_ERROR"
            // An existing template with this name is loaded and overwritten, otherwise a new one
            // is built; unlike senders and notifications, templates are saved on every run, so
            // edits to these fields made elsewhere are replaced by the values here.
            CLS_EmailTemplateInfo templateInfo = EmailTemplateBAL.GetEmailTemplate("Errores en proceso de cuadre por UUID") ?? new CLS_EmailTemplateInfo();
            templateInfo.Name = "Errores en proceso de cuadre por UUID";
            templateInfo.DisplayName = "Notificación de errores de cuadre por UUID";
            templateInfo.EmailSender = Resources.DefaultNotificationSender;
            templateInfo.Subject = "Errores en proceso de cuadre por UUID";
            // Puts the [DATA0] token where the base template has the [FOOTER] token; Data0 is the
            // field DraberexErrorNotification fills with the collected error text.
            templateInfo.Body = Resources.BASIC_MAIL_TEMPLATE.Replace("[FOOTER]", "[DATA0]");
            templateInfo.SendViaConsoftWebService = false;
            EmailTemplateBAL.Save(templateInfo);

            List<CLS_Notifications_BAL.CLS_Field_Info> lstFields = new List<CLS_Notifications_BAL.CLS_Field_Info>();
            // These five columns line up with DetData0 to DetData4 filled per row in
            // DraberexErrorNotification(DateTime, DateTime, string): company, day start, day end,
            // issued or received, and missing count.
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData0", Description = "Empresa", Order = 1 });
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData1", Description = "Fecha Inicial", Order = 2 });
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData2", Description = "Fecha Final", Order = 3 });
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData3", Description = "Tipo de Comprobante", Order = 4 });
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData4", Description = "Comprobantes Faltantes", Order = 5 });

            CLS_Notificacion_Info notifcationInfo = new CLS_Notificacion_Info();
            // Notification code and process code both start with the upper-cased client name; the
            // process code is one of the three rows ensured in VerifyDefaultNotifications.
            notifcationInfo.NotificationCode = clientName + "_DAILY_SQUARE_ERROR";
            notifcationInfo.ProcessCode = clientName + "_ERROR_NOTIFICATION";
            notifcationInfo.Description = "Notificación de errores en el proceso de cuadre por UUID";
            notifcationInfo.SendingMethod = CLS_Notificacion_Info.eSendingMethod.Individual;
            notifcationInfo.Sender = Resources.DefaultNotificationSender;
            notifcationInfo.EmailTemplateName = templateInfo.Name;
            notifcationInfo.GroupFieldDetails = "DetData0";

            CreateNotification(notifcationInfo, lstFields);
            #endregion

            #region "2. CLIENTE - Displaying_Stg_Information"
            templateInfo = EmailTemplateBAL.GetEmailTemplate("Envío de solicitud(es) por período") ?? new CLS_EmailTemplateInfo();
            templateInfo.Name = "Envío de solicitud(es) por período";
            templateInfo.DisplayName = "Notificación de envío de solicitud(es) por período";
            templateInfo.EmailSender = Resources.DefaultNotificationSender;
            templateInfo.Subject = "Solicitud(es) enviada(s)";
            // Uses the base template with its HTML element of id footer removed, unlike the first
            // template, which swaps the footer token for [DATA0].
            templateInfo.Body = HtmlHelper.RemoveNodeById(Resources.BASIC_MAIL_TEMPLATE, "footer");
            templateInfo.SendViaConsoftWebService = false;
            EmailTemplateBAL.Save(templateInfo);

            lstFields = new List<CLS_Notifications_BAL.CLS_Field_Info>();
            // Four columns matching DraberexInformationNotification(List<int>), which fills
            // DetData0 to DetData3 for each request.
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData0", Description = "Empresa", Order = 1 });
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData1", Description = "Fecha Inicial", Order = 2 });
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData2", Description = "Fecha Final", Order = 3 });
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData3", Description = "Tipo de Comprobante", Order = 4 });

            notifcationInfo = new CLS_Notificacion_Info();
            notifcationInfo.NotificationCode = clientName + "_SENDING_PERIOD_REQUEST_INFORMATION";
            notifcationInfo.ProcessCode = clientName + "_INFORMATION_NOTIFICATION";
            notifcationInfo.Description = "Notificación de envío de solicitud(es) por período";
            notifcationInfo.SendingMethod = CLS_Notificacion_Info.eSendingMethod.Individual;
            notifcationInfo.Sender = Resources.DefaultNotificationSender; ;
            notifcationInfo.EmailTemplateName = templateInfo.Name;
            notifcationInfo.GroupFieldDetails = "DetData0";

            CreateNotification(notifcationInfo, lstFields);
            #endregion

            #region "3. CLIENTE - PROCESS_ERRORS"
            templateInfo = EmailTemplateBAL.GetEmailTemplate("Errores generales del proceso") ?? new CLS_EmailTemplateInfo();
            templateInfo.Name = "Errores generales del proceso";
            templateInfo.DisplayName = "Notificación de errores generales del proceso";
            templateInfo.EmailSender = Resources.DefaultNotificationSender;
            templateInfo.Subject = "No se pudo completar el proceso";
            // Same footer-less body as the period request template.
            templateInfo.Body = HtmlHelper.RemoveNodeById(Resources.BASIC_MAIL_TEMPLATE, "footer");
            templateInfo.SendViaConsoftWebService = false;
            EmailTemplateBAL.Save(templateInfo);

            lstFields = new List<CLS_Notifications_BAL.CLS_Field_Info>();
            // A single column, because DraberexDataErrorNotification puts one error message per
            // row in DetData0.
            lstFields.Add(new CLS_Notifications_BAL.CLS_Field_Info() { FieldName = "DetData0", Description = "Error(es)", Order = 1 });

            notifcationInfo = new CLS_Notificacion_Info();
            notifcationInfo.NotificationCode = clientName + "_PROCESS_ERRORS";
            notifcationInfo.ProcessCode = clientName + "_GENERAL_ERROR_NOTIFICATION";
            notifcationInfo.Description = "Notificación de errores generales del proceso";
            notifcationInfo.SendingMethod = CLS_Notificacion_Info.eSendingMethod.Individual;
            notifcationInfo.Sender = Resources.DefaultNotificationSender;
            notifcationInfo.EmailTemplateName = templateInfo.Name;
            // Uses the literal NINGUNO as the group field where the other two notifications name
            // DetData0.
            notifcationInfo.GroupFieldDetails = "NINGUNO";

            CreateNotification(notifcationInfo, lstFields);
            #endregion
        }

        /// <summary>
        /// Envia la notificación de informepor período
        /// </summary>
        /// <param name="processGuid"></param>
        public void DraberexInformationNotification(string processGuid)
        {
            CLS_ProcessLog_BAL processLogBAL = new CLS_ProcessLog_BAL("");
            List<CLS_ProcessLog_Info> lstLogsInfo = processLogBAL.GetLogsByProcessGuidAsList(processGuid);
            // Proceeds only when at least one log entry of the run carries non-blank
            // AdditionalData; a run without it sends nothing.
            if (lstLogsInfo == null || !lstLogsInfo.Any() || !lstLogsInfo.Any(x => !string.IsNullOrWhiteSpace(x.AdditionalData)))
                return;

            // Takes the AdditionalData of the last such entry and reads it as request ids
            // separated by commas or semicolons, trimming spaces, so "12, 15;20" gives 12, 15 and
            // 20. A token that is not an integer makes Convert.ToInt32 throw, and with no catch in
            // this overload the exception reaches the caller.
            List<int> ids = lstLogsInfo.LastOrDefault(x => !string.IsNullOrWhiteSpace(x.AdditionalData))?.AdditionalData?.Split(new string[] { ",", ";", ", ", "; " }, StringSplitOptions.RemoveEmptyEntries)?.ToList()?.Select(x => Convert.ToInt32(x.Trim()))?.ToList();
            DraberexInformationNotification(ids);
        }

        /// <summary>
        /// Envia la notificación de informepor período
        /// </summary>
        /// <param name="ids"></param>
        public void DraberexInformationNotification(List<int> ids)
        {
            string clientName = Configuration.ClientName.ToUpper();
            try
            {
                // A null or empty id list sends nothing.
                if (ids == null || !ids.Any())
                    return;

                //Notificacion
                CLS_Notifications_BAL _NotificationsBAL = new CLS_Notifications_BAL();
                // StartProcess is called before the rows are built and its result is handed to
                // EndProcess at the end, bracketing the run of this notification.
                CLS_StartProcess_Info StartProcessInfo = _NotificationsBAL.StartProcess();
                // The result code equals the process code ensured in VerifyDefaultNotifications
                // for the period request notification.
                CLS_ResultadoProceso_Info ResultadoProceso = new CLS_ResultadoProceso_Info(clientName + "_INFORMATION_NOTIFICATION");
                ResultadoProceso.FieldsRelations = new List<CLS_ResultadoProceso_Info.CLS_FieldRelation_Info>();

                #region "Registros en tabla"
                try
                {
                    CLS_Solicitud_BAL solicitudBAL = new CLS_Solicitud_BAL();
                    string razonSocial = new CLS_CompaniaBAL().GetCompaniaInfo().RazonSocial;
                    // Each request id becomes one row; if loading any request throws, the empty
                    // catch ends the loop there and the rows already added are still sent.
                    foreach (int solicitudId in ids)
                    {
                        var RegistroIngresos = new CLS_ResultadoProceso_Info.CLS_FieldRelation_Info();
                        var solicitudInfo = solicitudBAL.GetEntityObject(solicitudId);

                        RegistroIngresos.DetData0 = razonSocial;
                        // Written as day-month-year with a 12-hour clock and AM/PM designator, so
                        // an hour of 14:05 prints as 02:05:00 followed by the culture's PM
                        // designator.
                        RegistroIngresos.DetData1 = solicitudInfo.FechaInicial.ToString("dd-MM-yyyy hh:mm:ss tt");
                        RegistroIngresos.DetData2 = solicitudInfo.FechaFinal.ToString("dd-MM-yyyy hh:mm:ss tt");
                        // A request with a non-blank issuer RFC is labelled Emitido; any other is
                        // labelled Recibido.
                        RegistroIngresos.DetData3 = !string.IsNullOrWhiteSpace(solicitudInfo.RFCEmisor) ? "Emitido" : "Recibido";
                        ResultadoProceso.FieldsRelations.Add(RegistroIngresos);
                    }
                }
                catch
                {
                }
                #endregion

                int registrosIngresados = ResultadoProceso.FieldsRelations == null || !ResultadoProceso.FieldsRelations.Any() ? 0 : ResultadoProceso.FieldsRelations.Count;
                // Returns without calling EndProcess when no row could be built, so no
                // notification is sent.
                if (registrosIngresados <= 0)
                    return;

                ResultadoProceso.Caption = $"Períodos solicitados por descargar, para más información, favor de revisar el monitor de AuditaNET.";
                ResultadoProceso.Description = $"Se enviaron {registrosIngresados} solicitudes por período.";
                // Data0 carries the row count as text, the same number shown in the description;
                // for three ids that all load, both say 3.
                ResultadoProceso.Data0 = registrosIngresados.ToString();
                ResultadoProceso.SuccessExecution = true;
                _NotificationsBAL.EndProcess(StartProcessInfo, ResultadoProceso);
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the client name and method name as prefix and not
                // rethrown, so callers cannot tell a failed send from a skipped one.
                Global.Funciones.Log(clientName + "InformationNotification: " + ex.Message);
            }
        }

        /// <summary>
        /// Envia la notificación de errores
        /// </summary>
        public void DraberexErrorNotification(string processGuid)
        {
            CLS_ProcessLog_BAL processLogBAL = new CLS_ProcessLog_BAL("");
            List<CLS_ProcessLog_Info> lstLogsInfo = processLogBAL.GetLogsByProcessGuidAsList(processGuid);
            // Same gate as the information notification: at least one entry must carry non-blank
            // AdditionalData.
            if (lstLogsInfo == null || !lstLogsInfo.Any() || !lstLogsInfo.Any(x => !string.IsNullOrWhiteSpace(x.AdditionalData)))
                return;

            // The AdditionalData of the last such entry is split on commas or semicolons and each
            // token parsed with Convert.ToDateTime in the current culture; a token that does not
            // parse throws out of this overload.
            List<DateTime> dateList = lstLogsInfo.LastOrDefault(x => !string.IsNullOrWhiteSpace(x.AdditionalData))?.AdditionalData?.Split(new string[] { ",", ";", ", ", "; " }, StringSplitOptions.RemoveEmptyEntries)?.ToList()?.Select(x => Convert.ToDateTime(x.Trim()))?.ToList();
            // The first parsed value is the start and the last the end, so a single value makes
            // both the same; when AdditionalData held only separators the list is empty, both
            // become DateTime.MinValue and the other overload sends nothing.
            DateTime startDate = dateList?.FirstOrDefault() ?? DateTime.MinValue;
            DateTime endDate = dateList?.LastOrDefault() ?? DateTime.MinValue;

            // Only entries with an error message are kept, in date order, so messages appear in
            // the order they were logged.
            List<CLS_ProcessLog_Info> errorLogs = lstLogsInfo.OrderBy(x => x.Date).Where(x => !string.IsNullOrWhiteSpace(x.ErrorMessage)).ToList();
            string errorMessage = string.Empty;
            if (errorLogs.Any())
            {
                StringBuilder builder = new StringBuilder();
                List<string> addedMessages = new List<string>();
                foreach (CLS_ProcessLog_Info log in errorLogs)
                {
                    // Line breaks are removed before comparing, so the same message logged with
                    // and without line breaks counts once.
                    var logMessage = log.ErrorMessage.Replace(Environment.NewLine, string.Empty).Trim();
                    // For a message with a colon or equals sign, the text after the last separator
                    // is added first and then the whole message, so "Descarga: Timeout" adds
                    // "Timeout" and then "Descarga: Timeout". When that last part is blank the
                    // whole message is skipped too.
                    if (logMessage.Contains(": ") || logMessage.Contains(":") || logMessage.Contains("= ") || logMessage.Contains("="))
                    {
                        string strMessage = logMessage.Split(new string[] { ": ", ":", "= ", "=" }, StringSplitOptions.RemoveEmptyEntries)?.ToList()?.LastOrDefault();
                        if (string.IsNullOrWhiteSpace(strMessage))
                            continue;

                        // addedMessages keeps first-seen order and drops repeats across all log
                        // entries.
                        if (!addedMessages.Contains(strMessage))
                            addedMessages.Add(strMessage);
                    }

                    if (!addedMessages.Contains(logMessage))
                        addedMessages.Add(logMessage);
                }

                //Agregar mensajes
                addedMessages.ForEach(x => { builder.AppendLine(x); });

                // One message per line, each ending with a line break.
                errorMessage = builder.ToString();
            }

            // Always delegates, even with an empty error message; the other overload decides from
            // the dates whether to send.
            DraberexErrorNotification(startDate, endDate, errorMessage);
        }

        /// <summary>
        /// Envia la notificación de errores
        /// </summary>
        public void DraberexErrorNotification(DateTime startDate, DateTime endDate, string errorMessage)
        {
            string clientName = Configuration.ClientName.ToUpper();
            try
            {
                // A date left at DateTime.MinValue means no period was read, and nothing is sent.
                if (startDate == DateTime.MinValue || endDate == DateTime.MinValue)
                    return;

                //Notificacion
                CLS_Notifications_BAL _NotificationsBAL = new CLS_Notifications_BAL();
                CLS_StartProcess_Info StartProcessInfo = _NotificationsBAL.StartProcess();
                CLS_ResultadoProceso_Info ResultadoProceso = new CLS_ResultadoProceso_Info(clientName + "_ERROR_NOTIFICATION");
                ResultadoProceso.FieldsRelations = new List<CLS_ResultadoProceso_Info.CLS_FieldRelation_Info>();

                #region "Registros en tabla"
                try
                {
                    var compania = new CLS_CompaniaBAL().GetCompaniaInfo();
                    CLS_MissingInvoices_BAL missingInvoicesBAL = new CLS_MissingInvoices_BAL("");
                    // Loads the missing invoices for the company's RFC between the two dates.
                    var lstMissingInvoices = missingInvoicesBAL.GetAllMissingInvoices(startDate, endDate, compania.Rfc);
                    // Walks the distinct calendar days found in the billing dates; each day yields
                    // at most two rows, one for issued and one for received invoices.
                    foreach (DateTime date in lstMissingInvoices.GroupBy(x => x.BillingDate.Date).Select(x => x.Key).ToList())
                    {
                        // The day's bounds come from Global.Funciones and are both printed in the
                        // row and used to pick that day's invoices.
                        DateTime initialDate = Global.Funciones.GetFlatStartDate(date);
                        DateTime finalDate = Global.Funciones.GetFlatEndDate(date);
                        var lstDateMissingInvoices = lstMissingInvoices.FindAll(x => x.BillingDate >= initialDate && x.BillingDate <= finalDate);
                        if (lstDateMissingInvoices.Any())
                        {
                            var issedMisssingInvoices = lstDateMissingInvoices.FindAll(x => x.Type == CLS_MissingInvoice_Info.InvoiceType.Issued);
                            var receivedMisssingInvoices = lstDateMissingInvoices.FindAll(x => x.Type == CLS_MissingInvoice_Info.InvoiceType.Received);
                            // Invoices of a type other than Issued or Received get no row and are
                            // not counted.
                            if (issedMisssingInvoices.Any())
                            {
                                var RegistroIngresos = new CLS_ResultadoProceso_Info.CLS_FieldRelation_Info()
                                {
                                    DetData0 = compania.RazonSocial,
                                    DetData1 = initialDate.ToString("dd-MM-yyyy hh:mm:ss tt"),
                                    DetData2 = finalDate.ToString("dd-MM-yyyy hh:mm:ss tt"),
                                    DetData3 = "Emitidos",
                                    DetData4 = issedMisssingInvoices.Count.ToString()
                                };
                                ResultadoProceso.FieldsRelations.Add(RegistroIngresos);
                            }
                            if (receivedMisssingInvoices.Any())
                            {
                                var RegistroIngresos = new CLS_ResultadoProceso_Info.CLS_FieldRelation_Info()
                                {
                                    DetData0 = compania.RazonSocial,
                                    DetData1 = initialDate.ToString("dd-MM-yyyy hh:mm:ss tt"),
                                    DetData2 = finalDate.ToString("dd-MM-yyyy hh:mm:ss tt"),
                                    DetData3 = "Recibidos",
                                    DetData4 = receivedMisssingInvoices.Count.ToString()
                                };
                                ResultadoProceso.FieldsRelations.Add(RegistroIngresos);
                            }
                        }
                    }
                }
                catch
                {
                }
                #endregion

                // No row means no missing invoices were found or the lookup failed inside the
                // empty catch; either way nothing is sent.
                if ((ResultadoProceso.FieldsRelations == null || !ResultadoProceso.FieldsRelations.Any() ? 0 : ResultadoProceso.FieldsRelations.Count) <= 0)
                    return;

                // The total is the sum of the per-row counts in DetData4: a day with 3 issued and
                // 2 received missing invoices gives rows of 3 and 2, so the description reports 5
                // UUIDs.
                int registrosIngresados = ResultadoProceso.FieldsRelations.Select(x => Convert.ToInt32(x.DetData4)).Sum();
                ResultadoProceso.Caption = $"Comprobantes que no se pudieron descargar.";
                ResultadoProceso.Description = $"No se pudieron descargar {registrosIngresados} UUIDs.";
                // Data0 carries the error text gathered by the processGuid overload with the
                // prefix Error(es):, even when that text is empty.
                ResultadoProceso.Data0 = "Error(es): " + errorMessage;
                ResultadoProceso.SuccessExecution = true;
                _NotificationsBAL.EndProcess(StartProcessInfo, ResultadoProceso);
            }
            catch (Exception ex)
            {
                // Logged with a prefix, not rethrown.
                Global.Funciones.Log(clientName + "ErrorNotification: " + ex.Message);
            }
        }

        /// <summary>
        /// Envia la notificación general de errores
        /// </summary>
        public void DraberexDataErrorNotification(string processGuid)
        {
            string clientName = Configuration.ClientName.ToUpper();
            try
            {
                CLS_ProcessLog_BAL processLogBAL = new CLS_ProcessLog_BAL("");
                List<CLS_ProcessLog_Info> errorLogs = processLogBAL.GetLogsByProcessGuidAsList(processGuid);
                // Unlike the other two senders this one needs no AdditionalData; any log entry for
                // the run is enough to go on.
                if (errorLogs == null || !errorLogs.Any())
                    return;

                //Notificacion
                CLS_Notifications_BAL _NotificationsBAL = new CLS_Notifications_BAL();
                CLS_StartProcess_Info StartProcessInfo = _NotificationsBAL.StartProcess();
                CLS_ResultadoProceso_Info ResultadoProceso = new CLS_ResultadoProceso_Info(clientName + "_GENERAL_ERROR_NOTIFICATION");
                ResultadoProceso.FieldsRelations = new List<CLS_ResultadoProceso_Info.CLS_FieldRelation_Info>();

                #region "Registros en tabla"
                try
                {
                    // Keeps only entries with an error message, ordered by date; each becomes one
                    // row with the message as stored, line breaks included.
                    errorLogs = errorLogs.OrderBy(x => x.Date).Where(x => !string.IsNullOrWhiteSpace(x.ErrorMessage)).ToList();
                    foreach (CLS_ProcessLog_Info log in errorLogs)
                    {
                        var RegistroIngresos = new CLS_ResultadoProceso_Info.CLS_FieldRelation_Info()
                        {
                            DetData0 = log.ErrorMessage
                        };
                        ResultadoProceso.FieldsRelations.Add(RegistroIngresos);
                    }

                    // When the run has log entries but none with an error message, one generic row
                    // is added instead, so any run with log entries yields at least one row unless
                    // the catch is reached first.
                    if (!ResultadoProceso.FieldsRelations.Any())
                    {
                        var RegistroIngresos = new CLS_ResultadoProceso_Info.CLS_FieldRelation_Info()
                        {
                            DetData0 = "Se presentaron uno o varios errores, favor de revisar los archivos de log para más información"
                        };
                        ResultadoProceso.FieldsRelations.Add(RegistroIngresos);
                    }
                }
                catch
                {
                }
                #endregion

                int registrosIngresados = ResultadoProceso.FieldsRelations == null || !ResultadoProceso.FieldsRelations.Any() ? 0 : ResultadoProceso.FieldsRelations.Count;
                if (registrosIngresados <= 0)
                    return;

                ResultadoProceso.Caption = $"El proceso no se pudo finalizar.";
                ResultadoProceso.Description = $"Se presentaron uno o varios errores para continuar con el proceso.";
                // Data0 is the number of rows, for example 3 for three logged errors or 1 for the
                // generic row.
                ResultadoProceso.Data0 = registrosIngresados.ToString();
                ResultadoProceso.SuccessExecution = true;
                _NotificationsBAL.EndProcess(StartProcessInfo, ResultadoProceso);
            }
            catch (Exception ex)
            {
                // Logged with a prefix, not rethrown.
                Global.Funciones.Log(clientName + "DataErrorNotification: " + ex.Message);
            }
        }

        /// <summary>
        /// Crea el grupo predeterminado para los receptores
        /// </summary>
        private void CreateGroupDefault()
        {
            try
            {
                string clientName = Configuration.ClientName.ToUpper();
                // The code matches the receiverCode that CreateNotification builds by default, so
                // the notifications point at this group.
                string CLAVE = $"Notificaciones_{clientName}";

                // An existing group with this code is kept as it is; only a missing one is
                // inserted.
                if (CLS_GROUP.GetGroupByCode_(CLAVE) != null)
                    return;

                // The schedule covers days 1 to 31 of the month, 00:00 to 23:59, on every day of
                // the week.
                CLS_GROUP grupoInfo = new CLS_GROUP()
                {
                    Clave = CLAVE,
                    Descripcion = $"Descargas en tiempo real DM {clientName}",
                    Nivel = 1,
                    DiaInicio = 1,
                    DiaFin = 31,
                    HoraInicial = 0,
                    MinutoInicial = 0,
                    HoraFinal = 23,
                    MinutoFinal = 59,
                    Lunes = true,
                    Martes = true,
                    Miercoles = true,
                    Jueves = true,
                    Viernes = true,
                    Sabado = true,
                    Domingo = true
                };

                // The value returned by Insert is stored as the group's ID.
                grupoInfo.ID = grupoInfo.Insert();
            }
            catch (Exception ex)
            {
                // The new exception keeps the original message but not the original exception's
                // type or stack trace, and it propagates out of VerifyDefaultNotifications.
                throw new Exception("CreateGroupDefault: " + ex.Message);
            }
        }
        #endregion
    }
}
