/*
 * Registers the CFDI module with the host's assembly framework. Its name and description come from
 * a configuration file loaded at construction, and its default book structures cover SAT metadata,
 * process logs and scraping control. ExecuteAssemblyBookStructure runs the structure check over
 * connections and transactions opened by CLS_CHKConnections and published through
 * SqlHelper.CHKConnections. After the base run it widens EmailTemplate_Sist.Body, creates the
 * bulk-metadata stored procedure for the configured project and verifies the default
 * notifications, then commits. Any error triggers a rollback and is rethrown.
 */
using CFDI.Draberex.Core.BusinessLayer.Configuration;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.PROCNASA.Clases;
using LORVAVEX.PROCNASA.DataAccess;
using static LORVAVEX.PROCNASA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CFDI.Draberex.Core.BusinessLayer
{
    public class ChkDraberex : CLS_AssemblyStructure
    {
        private CFDI.Draberex.Core.EntityObjects.Configuration.CLS_Configuration_Info Configuration;

        public const string AssemblyName = "CFDI";

        public ChkDraberex()
            : base()
        {
            // Read once here; the name, description and book-structure methods all read from it.
            Configuration = new CLS_Configuration_BAL().LoadFromFile();
        }

        public override string GetAssemblyDescription()
        {
            return "Descargas en tiempo real de " + Configuration.ClientName;
        }

        public override Image GetAssemblyIcon()
        {
            return null;
        }

        public override string GetAssemblyName()
        {
           return Configuration.ProgramName;
        }

        public override string GetAssemblyUrl()
        {
            return "";
        }

        public override List<LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure> GetDefaultBookStruct()
        {
            string programName = Configuration.ProgramName;
            List<LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure> lista;
            // Each of the three helpers receives the same program name from the configuration.
            lista = new List<LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure>() {                
                CFDI.Draberex.Core.BusinessLayer.SATWSProcess.CLS_MetadatosSAT_BAL.GetBookStructure(programName),
                CFDI.Draberex.Core.BusinessLayer.ProcessLogs.CLS_ProcessLog_BAL.GetBookStructure(programName),
                CFDI.Draberex.Core.BusinessLayer.WebScraping.CLS_ScrapingControl_BAL.GetBookStructure(programName)
            };
            return lista;
        }

        public override int ExecuteAssemblyBookStructure()
        {
            var chkConnection = new CLS_CHKConnections();

            int result = 0;
            try
            {
                //Inicializar la conexion de SystemConnection y su transaccion, para que el CHK se realice en una misma bd y nunca se pierda esa transaccion
                chkConnection.StartConnectionsAndTransactions();

                // Reflection checks that at least one public property of chkConnection is
                // non-null. If every one is null, no step runs and result stays 0.
                if (!chkConnection.GetType().GetProperties().All(p => p.GetValue(chkConnection) == null))
                {
                    // The static assignment comes before every database step below, and the commit
                    // comes only after the last of them.
                    SqlHelper.CHKConnections = chkConnection;
                    result = base.ExecuteAssemblyBookStructure();

                    AlterFieldBodyOnEmailTemplate();

                    var bal = new SATWSProcess.CLS_MetadatosSAT_BAL("");
                    // ProjectCode must parse as an int; otherwise Convert.ToInt32 throws and the
                    // catch rolls back.
                    bal.CreateSPToBulkMetadata(Convert.ToInt32(CONFIG.ProjectCode));

                    VerifyDefaultNotifications();

                    chkConnection.CloseWithCommit();
                    return result;
                }
            }
            catch (Exception ex)
            {
                //Hacer un rollback de SystemConnection
                if (SqlHelper.CHKConnections != null)
                {
                    chkConnection.CloseWithRollBack();
                }
                // The caught exception is replaced by a new one that keeps only its message,
                // prefixed with the method name.
                throw new Exception(String.Format("ExecuteAssemblyBookStructure: {0}", ex.Message));
            }
            // Reached only when every chkConnection property was null, so it returns 0.
            return result;
        }

        /*
         * void VerifyDefaultNotifications
         * ===========================================================================
         * Verifica que existan todas las notificaciones por defecto de Draberex.
         * *************************************************************************/
        private void VerifyDefaultNotifications()
        {
            var bal = new Notifications.CLS_Notification_BAL();
            bal.VerifyDefaultNotifications();
        }

        private void AlterFieldBodyOnEmailTemplate()
        {
            try
            {
                string table = "EmailTemplate_Sist";
                string field = "Body";

                StringBuilder sqlCommand = new StringBuilder();
                // In INFORMATION_SCHEMA, a CHARACTER_MAXIMUM_LENGTH of -1 marks a MAX column. The
                // ALTER therefore runs only while Body is not yet NVARCHAR(MAX), so repeated
                // checks change nothing.
                sqlCommand.AppendLine("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + table + "' AND COLUMN_NAME = '" + field + "' AND CHARACTER_MAXIMUM_LENGTH = -1) BEGIN");
                sqlCommand.AppendLine("   ALTER TABLE " + table + " ALTER COLUMN [" + field + "] NVARCHAR(MAX)");
                sqlCommand.AppendLine("END");

                // Runs against CONFIG.SystemConnectionString directly, with a timeout argument of
                // 120.
                SqlHelper.ExecuteNonQuery(sqlCommand.ToString(), CONFIG.SystemConnectionString, 120);
            }
            catch (Exception)
            {
                // Rethrowing unchanged lets the failure reach ExecuteAssemblyBookStructure, which
                // rolls back.
                throw;
            }
        }

    }
}
