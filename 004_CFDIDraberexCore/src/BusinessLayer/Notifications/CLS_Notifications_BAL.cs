/*
 * Closes a scheduler run and mails the notifications configured for its execution key. EndProcess
 * stamps and saves the process result and marks the control record finished. Only for runs flagged
 * as new does it collect the attachment files that exist and call SendNotification.
 * SendNotification reads the notification and recipient tables and handles each notification in
 * turn: it checks an optional stored-procedure rule, builds the recipient list, and fills the
 * subject and body through ReplaceTemplateData. It can then swap a placeholder table for detail
 * rows built by CreateDtDetails, AddRowResultDetails and ReplaceTableHTML before sending by the
 * configured method. Failures of single notifications are gathered and thrown together after the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace CFDI.Draberex.Core.BusinessLayer.Notifications
{
    /// <summary>
    /// Esta clase administra las notificaciones 
    /// </summary>
    public class CLS_Notifications_BAL : LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL
    {
        /// <summary>
        /// Termina el proceso que se ejecuta en el Scheduler y envía correos de acuerdo a las notificaciones que existan para el proceso
        /// </summary>
        /// <param name="start_info">Información del Proceso</param>
        /// <param name="result_info">Resultado del Proceso</param>
        /// <param name="emails">Destinatarios</param>
        public void EndProcess(LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_StartProcess_Info start_info, LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ResultadoProceso_Info result_info, List<string> emails)
        {
            // Passes addReceivers as false, so SendNotification mails only the addresses in emails
            // and adds none of the recipients configured per notification. Notifications that
            // their rule or a missing template rules out are still skipped.
            this.EndProcess(start_info, result_info, emails, false);
        }

        /// <summary>
        /// Termina el proceso que se ejecuta en el Scheduler y envía correos de acuerdo a las notificaciones que existan para el proceso
        /// </summary>
        /// <param name="start_info">Información del Proceso</param>
        /// <param name="result_info">Resultado del Proceso</param>
        /// <param name="Emails">Destinatarios</param>
        /// <param name="addReceivers">Agregar destinatarios de la notificación</param>
        public void EndProcess(LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_StartProcess_Info start_info, LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ResultadoProceso_Info result_info, List<string> Emails,bool addReceivers)
        {
            // Order matters here: the result is saved before the control record is closed, and
            // mail is sent only after both saves, so a failing save stops the method before any
            // notification goes out.
            try
            {
                // Configura el tiempo final
                if (result_info.EndDate == DateTime.MinValue)
                    result_info.EndDate = DateTime.Now;

                // The control record for the run is looked up by the execution key from
                // start_info. The result, its details and the notifications below are all tied to
                // that same key.
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ControlProceso_BAL _cp_BAL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ControlProceso_BAL();
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ControlProceso_Info _cp_Info = _cp_BAL.GetEntityObject(start_info.ExecutionKey);

                // A missing record, or one whose Id is 0, leads to the base StartProcess being
                // called with the key and true. The record is then read again, so the steps below
                // work on the record as stored after that call.
                if (_cp_Info == null || _cp_Info.Id == 0)
                {
                    this.StartProcess(start_info.ExecutionKey, true);
                    _cp_Info = _cp_BAL.GetEntityObject(start_info.ExecutionKey);
                }

                LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ResultadoProceso_BAL _rp_BLL = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ResultadoProceso_BAL();

                // The result takes the run's execution key and the project number from
                // configuration, overwriting whatever the caller set. Convert.ToInt32 throws on a
                // non-numeric project code, which ends the method before anything is saved.
                result_info.ExecutionKey = start_info.ExecutionKey;
                result_info.ProjectId = Convert.ToInt32(LORVAVEX.PROCNASA.GLOBAL.CONFIG.ProjectCode);

                if (result_info.FieldsRelations != null && result_info.FieldsRelations.Count > 0)
                { 
                    // Detail entries that arrive without their own key take the run key, so each
                    // one saved with the result carries the same execution key. Entries that
                    // already hold a non-blank key keep it.
                    foreach (var item in result_info.FieldsRelations)
                    {
                        if (String.IsNullOrWhiteSpace(item.DetExecutionKey))
                        {
                            item.DetExecutionKey = result_info.ExecutionKey;
                        }
                    }
                }
                // Guarda el resultado del proceso
                _rp_BLL.Save(result_info);

                // The control record is closed with the same end time as the result. That time was
                // set to now above when the caller left it at DateTime.MinValue.
                _cp_Info.EndDate = result_info.EndDate;
                _cp_Info.Finished = true;
                // Save returns the record Id, which is written back so that UpdateSend below marks
                // the right row.
                _cp_Info.Id = _cp_BAL.Save(_cp_Info);


                // Only runs flagged as new send mail. Any other run skips notifications entirely,
                // and its result is saved a second time through the overload that takes a
                // connection string.
                if (start_info.IsNew)
                {
                    List<string> paths = new List<string>();
                    // AttachedFiles is a semicolon-separated list, and each part is kept only if a
                    // file exists at that exact path, with no trimming. For example, "a.pdf;b.pdf"
                    // with only a.pdf present yields one attachment, and the missing file is
                    // dropped without error.
                    if (!String.IsNullOrWhiteSpace(result_info.AttachedFiles))
                    {
                        foreach (var file in result_info.AttachedFiles.Split(';'))
                        {
                            if (System.IO.File.Exists(file))
                                paths.Add(file);
                        }
                    }

                    // addReceivers decides whether the recipients configured for each notification
                    // are added to Emails. With false, only the passed addresses receive mail.
                    this.SendNotification(start_info.ExecutionKey, Emails, paths, addReceivers);

                    _cp_Info.NotificationSent = true; ;
                    // The control record is marked as sent once SendNotification returns, even if
                    // individual notifications were skipped inside it; one that failed makes it
                    // throw instead.
                    _cp_BAL.UpdateSend(_cp_Info.Id);

                }
                else
                {
                    // This second save goes to the connection string from corporate configuration,
                    // not the default one used by the first save above.
                    _rp_BLL.Save(result_info, LORVAVEX.PROCNASA.GLOBAL.CONFIG_CORP.DbConsoftConnectionString);
                }
            }
            catch (Exception ex)
            {
                // The wrapper keeps the original exception as its inner exception. Messages from
                // SendNotification arrive already prefixed, giving for example "EndProcess:
                // SendNotification: ...".
                throw new Exception("EndProcess: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Envía los correos que se tengan que enviar para esa ejecución del SCHEDULER
        /// </summary>
        /// <param name="executionKey">Llave de ejecución</param>
        /// <param name="emails">Corses de los destinatarios</param>
        /// <param name="attachFileList">Lista de archivos adjuntos</param>
        /// <param name="addReceivers">Agregar destinatarios</param>
        public void SendNotification(string executionKey, List<string> emails, List<string> attachFileList,bool addReceivers)
        {
            // Each notification row is handled on its own: an optional rule decides whether it is
            // sent, the template fills subject and body, an optional detail table is built, and
            // the mail goes out by the notification's method. A failure while one notification is
            // built or sent is recorded and does not stop the others.
            try
            {
                // A null list ends the method before anything is read, so nothing is sent even
                // when addReceivers would add configured recipients. An empty list still goes on.
                if (emails == null)
                    return;

                // Snapshot of the caller's addresses, taken before the loop because emails is
                // reassigned inside it.
                List<string> _baseEmails = new List<string>(emails);
                // Errors of the notifications that could not be built or sent.
                string _errores = string.Empty;

                // The dataset is read through two tables: "Notificaciones", with one row per
                // notification, and "Destinatarios", whose rows carry a NotificationCode linking
                // them to a notification.
                DataSet _DsNotificacion = this.m_Notifications_DAL.GetNotifications(executionKey);

                // No dataset means no notifications for this key, and the method returns without
                // error.
                if (_DsNotificacion == null)
                    return;

                //Hago recorrido para todas las notificaciones
                foreach (DataRow _drNotificacion in _DsNotificacion.Tables["Notificaciones"].Rows)
                {
                    // The template is looked up by name for every notification before its rule is
                    // checked. A missing template is only acted on later, once the rule says to
                    // send.
                    LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_Notificacion_Info _notification_info = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_Notificacion_BAL().GetEntityHeader(_drNotificacion);
                    LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_EmailTemplateInfo _email_template = new LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer.InternalBooks.CLS_EmailTemplate().GetEmailTemplate(_notification_info.EmailTemplateName);

                    // Sending is the default. Only a rule whose stored procedure runs and returns
                    // no rows turns it off.
                    bool sendNotification = true;

                    #region Evalua la regla que indica si se envía o no la notificación

                    if (!string.IsNullOrWhiteSpace(_notification_info.SendingRule))
                    {
                        try
                        {

                            LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_ProceduresDbBAL _cl_sp_function_bal = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_ProceduresDbBAL();
                            LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_ProgramParametersBAL _cl_sp_parameter_bal = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_ProgramParametersBAL();


                            // For a rule named R, the procedure metadata is looked up as
                            // "Procedure_R", while the procedure executed below is "usp_R". Both
                            // names come from the same SendingRule text.
                            LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_ProceduresDbInfo _proceduresDbInfo = _cl_sp_function_bal.GetEntityObjects(("Procedure_" + _notification_info.SendingRule));

                            List<LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_ProgramParametersInfo> _program_parameters_info = null;
                            // Without procedure metadata, or without declared parameters, the rule
                            // is not executed and the notification is sent.
                            if (_proceduresDbInfo != null)
                            {
                                _program_parameters_info = _cl_sp_parameter_bal.GetEntityObjectsList(_proceduresDbInfo.Id);
                            }
                            if (_program_parameters_info != null && _program_parameters_info.Count > 0)
                            {
                                // Every declared parameter gets the execution key as its value,
                                // whatever its name. Hashtable.Add throws on a repeated name,
                                // which lands in the catch below and lets the notification be
                                // sent.
                                System.Collections.Hashtable _htFunctionParams = new System.Collections.Hashtable();
                                foreach (var parameter in _program_parameters_info)
                                {
                                    _htFunctionParams.Add(parameter.Name, executionKey);
                                }
                                //Ejecuto el procedimiento almacenado del parametro de envio
                                DataTable dt_result = LORVAVEX.PROCNASA.DataAccess.SqlHelper.GetTableFromStoredProcedure(String.Format("usp_{0}", _notification_info.SendingRule),
                                                                                                                     _htFunctionParams,
                                                                                                                     LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString,
                                                                                                                     0);
                                // The rule passes only when the procedure returns at least one
                                // row. A null table or zero rows suppresses this notification
                                // without recording an error.
                                sendNotification = dt_result != null && dt_result.Rows.Count > 0;
                            }

                        }
                        catch //Si entra aqui fue por que no existe el procedimiento almacenado. Se envía el correo por defecto.
                        {
                            // Any failure while looking up or running the rule falls back to
                            // sending, not only a missing procedure.
                            sendNotification = true;
                        }
                    }
                    #endregion

                    if (sendNotification)
                    {
                        //La plantilla no existe salir
                        if (_email_template == null)
                            continue;

                        // Failures from here to the send are recorded in _errores instead of being
                        // thrown, so one bad notification does not stop the loop. The continue
                        // statements inside this block skip a notification without recording
                        // anything.
                        try
                        {
                            // The recipients are added to a copy of the list that was passed in,
                            // made again for every notification in the loop, so addresses
                            // gathered for one notification do not carry over to the ones that
                            // follow.
                            if (addReceivers)
                            {
                                emails = new List<string>(_baseEmails);

                                // Recipient rows are filtered by this notification's code. Single
                                // quotes are doubled, so the code A'B becomes the filter literal
                                // 'A''B', and a null code matches only rows whose code is empty.
                                DataRow[] _dr = _DsNotificacion.Tables["Destinatarios"].Select("NotificationCode = '" + (_notification_info.NotificationCode ?? String.Empty).Replace("'", "''") + "'");
                                // When recipient rows exist, each row adds addresses according to
                                // its type. When there are none, the administrator addresses from
                                // client configuration are used instead.
                                if (_dr != null && _dr.Count() > 0)
                                {

                                    foreach (DataRow item in _dr)
                                    {
                                        var _destinatarios_notificacion_info = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_DestinatariosNotificacion_BAL().GetEntityHeader(item);

                                        DataTable _dt = null;


                                        // Receiver types other than USUARIO, PUESTO and AREA add
                                        // no address.
                                        switch (_destinatarios_notificacion_info.ReceiverType)
                                        {
                                            // One user is looked up by ReceiverCode, and their
                                            // address is appended without checking whether the
                                            // list already holds it, unlike the PUESTO and AREA
                                            // cases.
                                            case LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_DestinatariosNotificacion_Info.eReceiverType.USUARIO:
                                                //Cargar el usuario 
                                                LORVAVEX.PROCNASA.Classes.CLS_USUARIO _usuario_info = LORVAVEX.PROCNASA.Classes.CLS_USUARIO.GetUsuaurioByIniciales_(_destinatarios_notificacion_info.ReceiverCode);
                                                if (_usuario_info != null)
                                                    emails.Add(_usuario_info.Correo);
                                                break;
                                            // Every user returned for the ReceiverCode is added
                                            // unless the list already holds the same address,
                                            // compared ignoring case. This way two rows for
                                            // overlapping groups do not repeat a recipient.
                                            case LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_DestinatariosNotificacion_Info.eReceiverType.PUESTO:
                                                //Cargar por cada usuario de X área.
                                                _dt = LORVAVEX.PROCNASA.Classes.CLS_USUARIO.GetAllUserByClavePuesto_(_destinatarios_notificacion_info.ReceiverCode);

                                                if (_dt != null && _dt.Rows.Count > 0)
                                                {
                                                    foreach (DataRow iUser in _dt.Rows)
                                                    {
                                                        //Evito agregar el mismo usuario 
                                                        List<string> result = emails.FindAll(x => x.Equals(iUser["EMAIL"].ToString(), StringComparison.OrdinalIgnoreCase));
                                                        if (result == null || result.Count <= 0)
                                                            emails.Add(iUser["EMAIL"].ToString());
                                                    }
                                                }
                                                break;
                                            // Same case-insensitive duplicate check as PUESTO,
                                            // applied to the users returned for the group code.
                                            case LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_DestinatariosNotificacion_Info.eReceiverType.AREA:
                                                //Cargar por cada usuario en el área por cada puesto en un área.
                                                _dt = LORVAVEX.PROCNASA.Classes.CLS_USUARIO.GetAllUserByClaveGroups_(_destinatarios_notificacion_info.ReceiverCode);

                                                if (_dt != null && _dt.Rows.Count > 0)
                                                {
                                                    foreach (DataRow iUser in _dt.Rows)
                                                    {
                                                        //Evito agregar el mismo usuario 
                                                        List<string> result = emails.FindAll(x => x.Equals(iUser["EMAIL"].ToString(), StringComparison.OrdinalIgnoreCase));
                                                        if (result == null || result.Count <= 0)
                                                            emails.Add(iUser["EMAIL"].ToString());
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Fallback used when the notification has no recipient rows of
                                    // its own.
                                    var estuder_configuration_info = new LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer.CLS_ClientConfiguration().GetConfig();

                                    // Without configuration or administrator addresses, the
                                    // notification is skipped through continue. That bypasses the
                                    // error list, so nothing is reported for it.
                                    if (estuder_configuration_info == null || string.IsNullOrWhiteSpace(estuder_configuration_info.AdministratorEmail))
                                        continue;

                                    // Each semicolon-separated part is validated in its trimmed
                                    // form, but the untrimmed part is what gets added, so a part
                                    // that follows "; " keeps its leading space.
                                    foreach (var item in estuder_configuration_info.AdministratorEmail.Split(';'))
                                    {
                                        //Valido si es correo válido.
                                        if (LORVAVEX.PROCNASA.BusinessLayer.CLS_Email.IsValidEmailAddress(item.Trim()))
                                        {
                                            emails.Add(item);
                                        }
                                    }
                                }
                            }


                            // The template object was loaded fresh for this notification, so
                            // overwriting its Body and Subject does not affect the notifications
                            // that follow.
                            string _Contenido_html = _email_template.Body;
                            string _Subject = _email_template.Subject;

                            //Reemplaza datos en el html y subject
                            this.ReplaceTemplateData(executionKey, ref _Subject, ref _Contenido_html);

                            //Actualiza campos en el email
                            _email_template.Body = _Contenido_html;
                            _email_template.Subject = _Subject;

                            #region Arma el detalle de información

                            // Detail processing runs only when the notification defines detail
                            // fields. Otherwise any table placeholder in the template stays as
                            // written.
                            if (!String.IsNullOrWhiteSpace(_notification_info.TableFieldsdetails))
                            {
                                // TableFieldsdetails is a JSON list of field entries. The same
                                // text defines the columns here and the values copied for each row
                                // in AddRowResultDetails, so columns and values match by name.
                                var _dtDetail = CreateDtDetails(_notification_info.TableFieldsdetails);
                                // NumberFieldsToDisplay is handed to the result query unchanged.
                                // Each returned result may carry its own list of detail records.
                                var result_info = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ResultadoProceso_BAL().GetProcessResultAndDetails(executionKey,_notification_info.NumberFieldsToDisplay);

                                // With no results, the body keeps its placeholders. The table and
                                // the [DETAILCOUNT] marker are replaced only when at least one
                                // result comes back.
                                if (result_info != null && result_info.Count > 0)
                                {

                                    //Agrego la fila a la tabla
                                    foreach (var item in result_info)
                                    {
                                        if (item.FieldsRelations != null && item.FieldsRelations.Count > 0)
                                        {
                                            // Each detail of each result becomes one row, so 3
                                            // results with 4 details each give 12 rows, and the
                                            // JSON field list is parsed again for every row.
                                            foreach (var detail in item.FieldsRelations)
                                                this.AddRowResultDetails(_notification_info.TableFieldsdetails, ref _dtDetail, detail);
                                        }
                                    }

                                    //Hago reemplazo de la Tabla en el HTML 
                                    _Contenido_html = _email_template.Body;
                                    // The body is reread from the template, which already has its
                                    // data placeholders filled, before the placeholder table is
                                    // swapped for the detail rows.
                                    this.ReplaceTableHTML(ref _Contenido_html, _dtDetail, _notification_info.GroupFieldDetails);
                                    // The count is the total number of detail rows across all
                                    // results, 12 in the example above, not the number of results.
                                    this.ReplaceDetailCountHTML(ref _Contenido_html, _dtDetail.Rows.Count);
                                    _email_template.Body = _Contenido_html;
                                }
                            }


                            #endregion


                            //Valido los destinatarios
                            switch (_notification_info.SendingMethod)
                            {
                                // General mail uses the SMTP settings from client configuration,
                                // with the login doubling as the sender address. If the
                                // configuration cannot be read, nothing is sent and no error is
                                // recorded.
                                case LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_Notificacion_Info.eSendingMethod.CORREOGENERAL:
                                    //este bloque es para enviar el correo del programa
                                    var _estuder_configuration_info = new LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer.CLS_ClientConfiguration().GetConfig();
                                    if (_estuder_configuration_info != null)
                                    {
                                        LORVAVEX.PROCNASA.BusinessLayer.CLS_Email.SendEmailMessage(_estuder_configuration_info.SmtpServer,
                                                                                               _estuder_configuration_info.SmtpPort,
                                                                                               _estuder_configuration_info.SmtpLogin,
                                                                                               _estuder_configuration_info.SmtpPass,
                                                                                               _estuder_configuration_info.SmtpLogin,
                                                                                               _email_template.DisplayName,
                                                                                               emails.ToArray(),
                                                                                               _email_template.Subject,
                                                                                               _email_template.Body,
                                                                                               false,
                                                                                               true,
                                                                                               attachFileList.ToArray(),
                                                                                               _estuder_configuration_info.SmtpSSL,
                                                                                               false);
                                    }
                                    break;
                                // Sends through SendGrid using the sender set on the notification
                                // itself, with recipients and attachments passed as lists. A
                                // sending method matching neither case sends nothing and records
                                // no error.
                                case LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_Notificacion_Info.eSendingMethod.SENDGRID:
                                    //Este bloque es para enviar de acuerdo a la configuración en la notificación
                                    new LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_SendGridManager_BAL(_notification_info.Sender).SendMail(_email_template.DisplayName, emails, _email_template.Subject, _email_template.Body, false, true, attachFileList);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while building or sending one notification is kept so
                            // that the remaining notifications are still processed, and is
                            // reported once they are.
                            _errores += ex.Message + " ";
                            continue;
                        }
                    }
                }
                // The collected messages are joined by spaces and trimmed, so two failures read as
                // "first second". The outer catch then adds the "SendNotification: " prefix.
                if (!string.IsNullOrEmpty(_errores))
                    throw new Exception(_errores.Trim());
            }
            catch (Exception ex)
            {
                // Messages thrown above, including the joined error list, leave the method
                // carrying the "SendNotification: " prefix.
                throw new Exception("SendNotification: " + ex.Message);
            }
        }

        /// <summary>
        /// Hace el reemplazo de datos en el html
        /// </summary>
        /// <param name="executionKey">Llave de ejecución</param>
        /// <param name="subject">Asunto del correo</param>
        /// <param name="body">Contenido html del correo</param>
        private void ReplaceTemplateData(string executionKey, ref string subject, ref string body)
        {
            // Fills square-bracket placeholders in the subject and body from the first row of the
            // process result, one placeholder per column. Both strings are then passed to the base
            // class for its conditional replacements.
            try
            {
                DataTable _dt = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ResultadoProceso_BAL().GetProcessResult(executionKey);

                // With no result row, the method returns early and both strings keep all their
                // placeholders, because the base conditional call is skipped as well.
                if (_dt == null || _dt.Rows.Count <= 0)
                    return;

                foreach (DataColumn iDataColumn in _dt.Columns)
                {
                    // Only row 0 is used, and any further rows in the result are ignored.
                    string _value = _dt.Rows[0][iDataColumn.ColumnName].ToString();

                    // Boolean columns are shown as Si or No. Any other text in such a column
                    // passes through unchanged.
                    if (iDataColumn.DataType == typeof(bool))
                    {
                        if (_value.ToUpper().Equals("TRUE"))
                        {
                            _value = "Si";
                        }
                        else if (_value.ToUpper().Equals("FALSE"))
                        {
                            _value = "No";
                        }
                    }

                    // Placeholders are matched by the column name in upper case, and the match is
                    // case-sensitive. A column named Description fills [DESCRIPTION] but leaves
                    // [Description] untouched.
                    body = body.Replace("[" + iDataColumn.ColumnName.ToUpper() + "]", _value);
                    subject = subject.Replace("[" + iDataColumn.ColumnName.ToUpper() + "]", _value);
                }

                // The conditional replacements run after the plain ones, on the same result table,
                // so they see text that is already filled.
                base.ReplaceTemplateDataConditional(_dt, ref body);
                base.ReplaceTemplateDataConditional(_dt, ref subject);
            }
            catch (Exception ex)
            {
                throw new Exception("ReplaceTemplateData: " + ex.Message);
            }
        }


        /// <summary>
        /// Crear el Data table en base a los campos
        /// </summary>
        private DataTable CreateDt(string tableFields)
        {
            // Builds an empty table named Resultados whose columns follow the JSON field list in
            // order. Each known field name gets a fixed type, and the field's Description becomes
            // the column caption.
            try
            {
                // Blank field text returns null, not an empty table.
                if (!String.IsNullOrWhiteSpace(tableFields))
                {
                    var _fields = (List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info>)LORVAVEX.PROCNASA.BusinessLayer.CLS_Json.DeserializeObject(tableFields, typeof(List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info>));
                    DataTable _dt = new DataTable();
                    _dt.TableName = "Resultados";

                    foreach (LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info iField in _fields)
                    {
                        // Names missing from the switch produce no column. A name listed twice
                        // makes Columns.Add throw, and the error is rethrown with a CreateDt
                        // prefix.
                        switch (iField.FieldName)
                        {
                            case "ExecutionKey":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "ProcessCode":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            // StartDate and EndDate are typed as DateTime, SuccessExecution as
                            // bool and ProjectId as int. Every other recognised field is a string
                            // column.
                            case "StartDate":
                                _dt.Columns.Add(iField.FieldName, typeof(DateTime)).Caption = iField.Description;
                                break;
                            case "EndDate":
                                _dt.Columns.Add(iField.FieldName, typeof(DateTime)).Caption = iField.Description;
                                break;
                            case "Description":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "SuccessExecution":
                                _dt.Columns.Add(iField.FieldName, typeof(bool)).Caption = iField.Description;
                                break;
                            case "AttachedFiles":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data0":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data1":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data2":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data3":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data4":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data5":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data6":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data7":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data8":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "Data9":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "ProjectId":
                                _dt.Columns.Add(iField.FieldName, typeof(int)).Caption = iField.Description;
                                break;
                        }
                    }

                    return _dt;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateDt: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Crear el Data table en base a los campos
        /// </summary>
        private DataTable CreateDtDetails(string tableFields)
        {
            // Builds the detail table from the JSON field list. Each recognised name,
            // DetExecutionKey or DetData0 to DetData19, becomes a string column captioned with the
            // field's Description, in list order.
            try
            {
                // Blank field text returns null. SendNotification calls this only after checking
                // that the text is not blank.
                if (!String.IsNullOrWhiteSpace(tableFields))
                {
                    var _fields = (List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info>)LORVAVEX.PROCNASA.BusinessLayer.CLS_Json.DeserializeObject(tableFields, typeof(List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info>));
                    DataTable _dt = new DataTable();
                    _dt.TableName = "Resultados";


                    foreach (LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info iField in _fields)
                    {
                        // Unrecognised names add no column. A repeated name throws from
                        // Columns.Add and reaches the caller as a CreateDtDetails error.
                        switch (iField.FieldName)
                        {
                            case "DetExecutionKey":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData0":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData1":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData2":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData3":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData4":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData5":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData6":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData7":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData8":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData9":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData10":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData11":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData12":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData13":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData14":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData15":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData16":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData17":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData18":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                            case "DetData19":
                                _dt.Columns.Add(iField.FieldName, typeof(string)).Caption = iField.Description;
                                break;
                        }
                    }

                    return _dt;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateDtDetails: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Agrega las filas con el contenido de los resultados
        /// </summary>
        private bool AddRowResult(string dableFields, ref DataTable dt, DataRow dtRow)
        {
            // Appends one row to dt, copying each recognised field by name from dtRow. dt must
            // already hold those columns, the way CreateDt builds them from the same field text.
            try
            {
                // Blank field text adds no row yet still returns true. The method only ever
                // returns true or throws.
                if (!String.IsNullOrWhiteSpace(dableFields))
                {
                    var _fields = (List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info>)LORVAVEX.PROCNASA.BusinessLayer.CLS_Json.DeserializeObject(dableFields, typeof(List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info>));
                    var _dr = dt.NewRow();

                    foreach (LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info iField in _fields)
                    {
                        // A field whose column is missing from dt or dtRow throws from the indexer
                        // and is rethrown with an AddRowResult prefix.
                        switch (iField.FieldName)
                        {
                            case "ExecutionKey":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "ProcessCode":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "StartDate":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "EndDate":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Description":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "SuccessExecution":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "AttachedFiles":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data0":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data1":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data2":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data3":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data4":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data5":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data6":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data7":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data8":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "Data9":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                            case "ProjectId":
                                _dr[iField.FieldName] = dtRow[iField.FieldName];
                                break;
                        }
                    }
                    // The row is added only after every field is set, so a failure midway leaves
                    // dt unchanged.
                    dt.Rows.Add(_dr);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AddRowResult: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Agrega las filas con el contenido de los resultados
        /// </summary>
        private bool AddRowResultDetails(string tableFields, ref DataTable dt, LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ResultadoProceso_Info.CLS_FieldRelation_Info detail)
        {
            // Appends one row per call, taking each recognised field's value from the matching
            // property of detail. The field list is parsed again on every call, so the cost grows
            // with the number of detail rows.
            try
            {
                // Blank field text adds nothing and still returns true.
                if (!String.IsNullOrWhiteSpace(tableFields))
                {
                    var _fields = (List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info>)LORVAVEX.PROCNASA.BusinessLayer.CLS_Json.DeserializeObject(tableFields, typeof(List<LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info>));
                    // The row is created from dt, so it has exactly the columns CreateDtDetails
                    // built from the same field text.
                    var _dr = dt.NewRow();

                    foreach (LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL.CLS_Field_Info iField in _fields)
                    {
                        switch (iField.FieldName)
                        {
                            case "DetExecutionKey":
                                _dr[iField.FieldName] = detail.DetExecutionKey;
                                break;
                            case "DetData0":
                                _dr[iField.FieldName] = detail.DetData0;
                                break;
                            case "DetData1":
                                _dr[iField.FieldName] = detail.DetData1;
                                break;
                            case "DetData2":
                                _dr[iField.FieldName] = detail.DetData2;
                                break;
                            case "DetData3":
                                _dr[iField.FieldName] = detail.DetData3;
                                break;
                            case "DetData4":
                                _dr[iField.FieldName] = detail.DetData4;
                                break;
                            case "DetData5":
                                _dr[iField.FieldName] = detail.DetData5;
                                break;
                            case "DetData6":
                                _dr[iField.FieldName] = detail.DetData6;
                                break;
                            case "DetData7":
                                _dr[iField.FieldName] = detail.DetData7;
                                break;
                            case "DetData8":
                                _dr[iField.FieldName] = detail.DetData8;
                                break;
                            case "DetData9":
                                _dr[iField.FieldName] = detail.DetData9;
                                break;
                            case "DetData10":
                                _dr[iField.FieldName] = detail.DetData10;
                                break;
                            case "DetData11":
                                _dr[iField.FieldName] = detail.DetData11;
                                break;
                            case "DetData12":
                                _dr[iField.FieldName] = detail.DetData12;
                                break;
                            case "DetData13":
                                _dr[iField.FieldName] = detail.DetData13;
                                break;
                            case "DetData14":
                                _dr[iField.FieldName] = detail.DetData14;
                                break;
                            case "DetData15":
                                _dr[iField.FieldName] = detail.DetData15;
                                break;
                            case "DetData16":
                                _dr[iField.FieldName] = detail.DetData16;
                                break;
                            case "DetData17":
                                _dr[iField.FieldName] = detail.DetData17;
                                break;
                            case "DetData18":
                                _dr[iField.FieldName] = detail.DetData18;
                                break;
                            case "DetData19":
                                _dr[iField.FieldName] = detail.DetData19;
                                break;
                        }
                    }
                    // The new row goes in only after every field is set, so a failing field leaves
                    // dt unchanged.
                    dt.Rows.Add(_dr);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AddRowResultDetails: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Reemplaza la tabla que está en el html por el que se encontró en la notificación del proceso
        /// </summary>
        private void ReplaceTableHTML(ref string plantilla_html, DataTable dt, string groupFieldDetails)
        {
            // Parses the body, finds the placeholder with SearchTableHtml, and either swaps it for
            // a table built from dt or deletes it when there is nothing to show. When no
            // placeholder is found, the body comes back unchanged.
            try
            {
                HtmlAgilityPack.HtmlDocument _HtmlDocument = new HtmlAgilityPack.HtmlDocument();
                _HtmlDocument.OptionDefaultStreamEncoding = System.Text.Encoding.UTF8;
                _HtmlDocument.LoadHtml(plantilla_html);

                // The node may be a real table or, as a fallback, any element whose own text holds
                // [TABLEDETAILS]. Both are replaced the same way.
                HtmlAgilityPack.HtmlNode _tableNode = this.SearchTableHtml(_HtmlDocument);

                if (_tableNode != null)
                {
                    //Se crea el nuevo elemento
                    string newTable = String.Empty;

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The placeholder's own markup is passed along so its attributes can style
                        // the new table.
                        newTable = this.CreateNewTableHtml(dt, _tableNode.OuterHtml, groupFieldDetails);
                    }

                    // An empty result, whether from no rows or from the builder, removes the
                    // placeholder instead of leaving the marker in the mail.
                    if (!String.IsNullOrWhiteSpace(newTable))
                    {
                        // CreateNode parses the generated markup into a node that takes the
                        // placeholder's place in its parent.
                        HtmlAgilityPack.HtmlNode p = HtmlAgilityPack.HtmlNode.CreateNode(newTable);
                        _tableNode.ParentNode.ReplaceChild(p, _tableNode);
                        // The body is rebuilt from the whole parsed document, including the parts
                        // outside the table.
                        plantilla_html = _HtmlDocument.DocumentNode.OuterHtml;
                    }
                    else
                    {
                        _tableNode.Remove();
                        plantilla_html = _HtmlDocument.DocumentNode.OuterHtml;
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Exception("ReplaceTableHTML: " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces the [DETAILCOUNT] marker with the detail row count, so a count of 12 becomes
        /// the text 12. The replacement runs only when the marker appears in some element's text.
        /// </summary>
        private void ReplaceDetailCountHTML(ref string plantilla_html, int count)
        {
            try
            {

                HtmlAgilityPack.HtmlDocument _HtmlDocument = new HtmlAgilityPack.HtmlDocument();
                _HtmlDocument.OptionDefaultStreamEncoding = System.Text.Encoding.UTF8;
                _HtmlDocument.LoadHtml(plantilla_html);

                // The XPath matches elements with a direct text node containing the marker. A
                // marker that appears only inside an attribute is not found, so nothing is
                // replaced.
                HtmlAgilityPack.HtmlNodeCollection _detailCountNodes = _HtmlDocument.DocumentNode.SelectNodes("//*[text()[contains(., '[DETAILCOUNT]')]]");

                if (_detailCountNodes != null && _detailCountNodes.Count > 0)
                {
                    // Once the marker is found, every occurrence in the raw string is replaced,
                    // including any inside attributes. The original string is edited, not the
                    // parsed document.
                    plantilla_html = plantilla_html.Replace("[DETAILCOUNT]", count.ToString());
                }

            }
            catch (Exception ex)
            {
                throw new Exception("ReplaceDetailCountHTML: " + ex.Message);
            }
        }

        /// <summary>
        /// Busca la tabla que se encontró en el Html
        /// </summary>
        private HtmlAgilityPack.HtmlNode SearchTableHtml(HtmlAgilityPack.HtmlDocument htmlDocument)
        {
            // Finds the table that detail rows will replace. A table qualifies in two layouts: a
            // one-cell header row holding [TABLEDETAILS] over one single-cell body row, or two
            // single-cell body rows where one cell holds the marker. Otherwise the first element
            // whose own text contains the marker is returned, or null if there is none.
            try
            {
                var _tableNodes = htmlDocument.DocumentNode.SelectNodes("//table");

                if (_tableNodes != null && (_tableNodes.Any()))
                {
                    foreach (var tableNode in _tableNodes)
                    {
                        // Number of body rows the table must have: 2 by default, and 1 when the
                        // header row itself carries the marker.
                        int rows_1 = 2;

                        HtmlAgilityPack.HtmlNodeCollection _tr_nodes = null;
                        HtmlAgilityPack.HtmlNode _thead_node = tableNode.SelectSingleNode("thead");
                        if (_thead_node != null)
                        {
                            _tr_nodes = _thead_node.SelectNodes("tr");

                            // A header with no row, or with more than one row, disqualifies the
                            // table outright.
                            if (_tr_nodes == null || (_tr_nodes.Count != 1))
                                continue;

                            HtmlAgilityPack.HtmlNodeCollection _row_values = _tr_nodes.First().SelectNodes("th|td");
                            // The header cell must read exactly [TABLEDETAILS], ignoring case but
                            // not surrounding spaces.
                            if (_row_values != null && _row_values.Count == 1
                                && _row_values.First().InnerText.Equals("[TABLEDETAILS]", StringComparison.OrdinalIgnoreCase))
                            {
                                rows_1 = 1;
                            }
                        }

                        HtmlAgilityPack.HtmlNode _tbody_node = tableNode.SelectSingleNode("tbody");
                        // Rows directly under the table are used, unless a tbody exists, in which
                        // case its rows replace them.
                        _tr_nodes = tableNode.SelectNodes("tr");
                        if (_tbody_node != null)
                        {
                            _tr_nodes = _tbody_node.SelectNodes("tr");
                        }


                        // The body row count must match exactly, so a table with a third row never
                        // qualifies.
                        if (_tr_nodes != null && _tr_nodes.Count == rows_1)
                        {

                            // Header layout: the single body row only needs one cell, and its
                            // content is not checked.
                            if (rows_1 == 1)
                            {
                                var _row_values = _tr_nodes.First().SelectNodes("th|td");
                                if (_row_values == null || _row_values.Count != 1)
                                    continue;

                                return tableNode;
                            }
                            else
                            {
                                // Two-row layout: whichever row holds the marker in its only cell,
                                // the second row must also have exactly one cell. That second row
                                // later supplies the body cell style.
                                foreach (var tr in _tr_nodes)
                                {
                                    var _row_values = tr.SelectNodes("th|td");

                                    if (_row_values != null && _row_values.Count == 1)
                                    {
                                        foreach (var row in _row_values)
                                        {
                                            if (row.InnerText.Equals("[TABLEDETAILS]", StringComparison.OrdinalIgnoreCase))
                                            {
                                                _row_values = _tr_nodes[1].SelectNodes("th|td");

                                                if (_row_values != null && _row_values.Count == 1)
                                                {
                                                    return tableNode;
                                                }
                                            }
                                        }
                                    }
                                }


                            }
                        }


                    }

                }

                // Fallback: the first element in document order with a direct text node containing
                // the marker. Here the marker is matched as a case-sensitive substring, unlike the
                // exact, case-insensitive checks above.
                var _detailTableNodes = htmlDocument.DocumentNode.SelectNodes("//*[text()[contains(., '[TABLEDETAILS]')]]");

                if (_detailTableNodes != null && _detailTableNodes.Count > 0)
                {
                    return _detailTableNodes.First();
                }

                return null;
            }
            catch (Exception ex)
            {

                throw new Exception("SearchTableHtml: " + ex.Message);
            }
        }

        /// <summary>
        /// Crea la nueva tabla que se va a reemplazar
        /// </summary>
        /// <param name="dt">Datos del detalle</param>
        /// <param name="tableHtml">Tabla que está en la plantilla</param>
        /// <param name="groupFieldDetails">Campo por el que se agrupa</param>
        private string CreateNewTableHtml(DataTable dt, string tableHtml, string groupFieldDetails)
        {
            // Attribute strings copied from the template: the table tag, the first row, the first
            // row's cell for header cells, and the second row's cell for body cells.
            StringBuilder style_table = new StringBuilder();
            StringBuilder style_tr = new StringBuilder();
            StringBuilder style_td_col = new StringBuilder();
            StringBuilder style_td = new StringBuilder();

            StringBuilder sb = new StringBuilder();

            try
            {
                // Cree un nuevo documento HTML.
                HtmlAgilityPack.HtmlDocument _HtmlDocument = new HtmlAgilityPack.HtmlDocument();
                // The placeholder markup is parsed on its own here, separately from the body
                // document.
                _HtmlDocument.LoadHtml(tableHtml);

                HtmlAgilityPack.HtmlNode _TableNode = _HtmlDocument.DocumentNode.SelectSingleNode("//table");

                if (_TableNode != null)
                {
                    // Styles are read only when the template holds exactly two rows in total,
                    // counting header and body rows. Otherwise the new tags are written without
                    // copied attributes.
                    var _tr_nodes = _HtmlDocument.DocumentNode.SelectNodes("//tr");
                    if (_tr_nodes != null && _tr_nodes.Count == 2)
                    {
                        //Obtengo los atributos del primer tr para el detalle.
                        var _row_values = _tr_nodes[0].SelectNodes("th|td");

                        if (_row_values != null && _row_values.Count == 1)
                        {

                            // Attributes are copied as name="value" pairs, each followed by a
                            // space; for example border="1" gives border="1" plus a trailing
                            // space.
                            if (_TableNode.Attributes.Count > 0)
                                _TableNode.Attributes.ToList().ForEach(n => { style_table.AppendFormat("{0}=\"{1}\" ", n.Name, n.Value); });

                            if (_tr_nodes[0].Attributes.Count > 0)
                                _tr_nodes[0].Attributes.ToList().ForEach(n => { style_tr.AppendFormat("{0}=\"{1}\" ", n.Name, n.Value); });

                            // The width attribute is dropped from both cell styles; all other cell
                            // attributes are kept.
                            if (_row_values[0].Attributes.Count > 0)
                                _row_values[0].Attributes.ToList().ForEach(n => { if (!n.Name.Equals("width", StringComparison.OrdinalIgnoreCase)) style_td_col.AppendFormat("{0}=\"{1}\" ", n.Name, n.Value); });
                        }

                        //Obtengo los atributos del segundo tr para las columnas.
                        _row_values = _tr_nodes[1].SelectNodes("th|td");
                        if (_row_values != null && _row_values.Count == 1)
                        {
                            if (_row_values[0].Attributes.Count > 0)
                                _row_values[0].Attributes.ToList().ForEach(n => { if (!n.Name.Equals("width", StringComparison.OrdinalIgnoreCase)) style_td.AppendFormat("{0}=\"{1}\" ", n.Name, n.Value); });
                        }
                    }
                }
                else
                {
                    // When the placeholder was not a table, as with the text-element fallback, a
                    // fixed set of table attributes is used instead.
                    style_table.Append("id=\"customers\" cellspacing=\"0\" width=\"100%\"");
                }

                // Grouping is on when a group field is given and it is not NINGUNO, compared in
                // any case.
                bool agrupar = !String.IsNullOrWhiteSpace(groupFieldDetails) && !groupFieldDetails.Equals("NINGUNO", StringComparison.OrdinalIgnoreCase);
                bool first = false;

                // The header row has one cell per column, in the table's column order.
                sb.AppendFormat("<table {0}> <thead> <tr>", style_table.ToString());

                foreach (var column in dt.Columns)
                {
                    if (agrupar)
                    {
                        // The group column gets an empty header cell without a right border in
                        // place of its caption.
                        if (((System.Data.DataColumn)(column)).ColumnName.Equals(groupFieldDetails, StringComparison.OrdinalIgnoreCase))
                        {
                            sb.Append("<th style=\"border-right:none;\"></th>");
                            continue;
                        }
                        else
                        {
                            // When the template gave no header cell style, a style without a left
                            // border is created here and reused for the remaining header cells.
                            if (style_td_col.Length <= 0)
                            {
                                first = true;
                                style_td_col.Append("style=\"border-left:none;\"");
                            }

                            if (!first)
                                style_td_col.Insert(style_td_col.Length - 1, "border-left:none;", 1).ToString();
                        }
                    }
                    // Other header cells take the header style and the column's Caption, so the
                    // Description from the JSON field list becomes the heading.
                    sb.AppendFormat("<th {0}>{1}</th>", style_td_col.ToString(), ((System.Data.DataColumn)(column)).Caption);
                }
                sb.Append("</tr> </thead> <tbody>");


                if (agrupar)
                {
                    // Rows are grouped by their value in the group column, and groups come out in
                    // the order their first row appears. A group name that is not a column makes
                    // the row indexer throw, rethrown with a CreateNewTableHtml prefix.
                    var query = from row in dt.Rows.OfType<System.Data.DataRow>()
                                group row by row[groupFieldDetails] into Grupo
                                select Grupo;

                    if (query != null)
                    {
                        bool firstRow = false;
                        foreach (var grupo in query)
                        {
                            // Each group opens with a bold, shaded row that spans every column and
                            // shows the group value. A DBNull value gives an empty label.
                            sb.AppendFormat("<tr style=\"background-color: #f2f2f2;text-align:left;font-weight:bold;\"><td colspan=\"{0}\">{1}</td></tr>", dt.Columns.Count, grupo.Key.ToString());

                            foreach (var row in grupo)
                            {
                                //agrego fila
                                sb.Append("<tr>");
                                foreach (var column in dt.Columns)
                                {
                                    // Inside a group, the group column is written as an empty
                                    // cell, because the group row already shows its value.
                                    if (((System.Data.DataColumn)(column)).ColumnName.Equals(groupFieldDetails, StringComparison.OrdinalIgnoreCase))
                                    {
                                        sb.Append("<td style=\"border-right:none;\"></td>");
                                        continue;
                                    }
                                    else
                                    {
                                        // As in the header, a missing body cell style is replaced
                                        // by one without a left border, reused for the cells that
                                        // follow.
                                        if (style_td.Length <= 0)
                                        {
                                            firstRow = true;
                                            style_td.Append("style=\"border-left:none;\"");
                                        }

                                        if (!firstRow)
                                            style_td.Insert(style_td.Length - 1, "border-left:none;", 1).ToString();

                                        // Cell text is the value's ToString, written into the
                                        // markup unchanged.
                                        sb.AppendFormat("<td {0}>{1}</td>", style_td.ToString(), ((DataRow)row)[((DataColumn)(column)).ColumnName].ToString());
                                    }
                                }
                                sb.Append("</tr>");

                            }
                        }
                    }
                }
                else
                {
                    // Without grouping, every row and column is written in table order, each cell
                    // carrying the copied body cell style.
                    foreach (DataRow iRow in dt.Rows)
                    {
                        //agrego fila
                        sb.Append("<tr>");
                        foreach (DataColumn column in dt.Columns)
                        {
                            sb.AppendFormat("<td {0}>{1}</td>", style_td.ToString(), iRow[column.ColumnName].ToString());
                        }
                        sb.Append("</tr>");
                    }
                }

                sb.Append("</tbody> </table>");
            }
            catch (Exception ex)
            {
                throw new Exception("CreateNewTableHtml: " + ex.Message);
            }

            // The markup is returned only after the try completes. Any failure above throws
            // instead, so the caller never receives a partial table.
            return sb.ToString();
        }
    }
}
