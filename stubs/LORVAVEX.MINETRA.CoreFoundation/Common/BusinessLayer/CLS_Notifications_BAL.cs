// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_Notifications_BAL: starts and
// ends a process execution (control row and stored result), stores notifications, and fills templates from a result.
// The platform's scheduler sends the mails of the stored results.
using System;
using System.Data;
using System.Text.RegularExpressions;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer
{
    public class CLS_Notifications_BAL
    {
        /// <summary>A column of a notification's detail table.</summary>
        public class CLS_Field_Info
        {
            public string FieldName { get; set; }
            public string Description { get; set; }
            public int Order { get; set; }
        }

        protected CLS_Notifications_DAL m_Notifications_DAL = new CLS_Notifications_DAL();

        /// <summary>Starts a new execution with a new key.</summary>
        public CLS_StartProcess_Info StartProcess() => StartProcess(Guid.NewGuid().ToString(), true);

        /// <summary>Registers the execution's control row (when missing).</summary>
        public CLS_StartProcess_Info StartProcess(string executionKey, bool isNew)
        {
            CLS_ControlProceso_BAL control = new CLS_ControlProceso_BAL();
            if (control.GetEntityObject(executionKey) == null)
                control.Save(new CLS_ControlProceso_Info { ExecutionKey = executionKey, StartDate = DateTime.Now });
            return new CLS_StartProcess_Info { ExecutionKey = executionKey, IsNew = isNew };
        }

        /// <summary>Stores the execution's result and marks its control row finished.</summary>
        public void EndProcess(CLS_StartProcess_Info startInfo, CLS_ResultadoProceso_Info resultInfo)
        {
            try
            {
                if (resultInfo.EndDate == DateTime.MinValue)
                    resultInfo.EndDate = DateTime.Now;
                resultInfo.ExecutionKey = startInfo.ExecutionKey;
                new CLS_ResultadoProceso_BAL().Save(resultInfo);

                CLS_ControlProceso_BAL control = new CLS_ControlProceso_BAL();
                CLS_ControlProceso_Info info = control.GetEntityObject(startInfo.ExecutionKey) ?? new CLS_ControlProceso_Info { ExecutionKey = startInfo.ExecutionKey, StartDate = DateTime.Now };
                info.EndDate = resultInfo.EndDate;
                info.Finished = true;
                control.Save(info);
            }
            catch (Exception ex)
            {
                throw new Exception("EndProcess: " + ex.Message, ex);
            }
        }

        public void SaveNotificationWithOutTransaction(CLS_Notificacion_Info notificationInfo) => new CLS_Notificacion_BAL().Save(notificationInfo);

        /// <summary>
        /// Conditional sections "[SI:COLUMN]...[/SI:COLUMN]": kept (without their markers) when the column's value in the
        /// first result row is filled and not false or 0, removed otherwise.
        /// </summary>
        protected void ReplaceTemplateDataConditional(DataTable result, ref string text)
        {
            if (result == null || result.Rows.Count == 0 || string.IsNullOrEmpty(text))
                return;
            foreach (DataColumn column in result.Columns)
            {
                string value = result.Rows[0][column].ToString().Trim();
                bool keep = value.Length > 0 && !value.Equals("False", StringComparison.OrdinalIgnoreCase) && value != "0";
                string name = Regex.Escape(column.ColumnName.ToUpper());
                text = Regex.Replace(text, $@"\[SI:{name}\](.*?)\[/SI:{name}\]", m => keep ? m.Groups[1].Value : string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }
        }
    }
}
