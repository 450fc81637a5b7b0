/*
 * Wraps CLS_Configuration_DAL: the constructor builds the DAL, and every property and method
 * forwards to it unchanged, so this class keeps no state of its own. A failure while building the
 * DAL is rethrown with the class name and only the original message.
 */
using ServerZeroCore.DataLayer;
using ServerZeroCore.EntityObjects;
using System;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Configuración de tareas leída del archivo al crear la instancia (CLS_Configuration_DAL).
    /// </summary>
    public class CLS_Configuration_BAL
    {
        #region Propiedades
        /// <summary>
        /// Set only in the constructor, so it is never null once construction has succeeded.
        /// </summary>
        public CLS_Configuration_DAL ConfigurationDal { get; private set; }
        /// <summary>
        /// Read from the DAL on every access, so it returns whatever DataSet the DAL holds at that
        /// moment.
        /// </summary>
        public DS_Configuration Configuration
        {
            get { return ConfigurationDal.Configuration; }
        }
        #endregion

        #region Constructores
        public CLS_Configuration_BAL()
        {
            try
            {
                ConfigurationDal = new CLS_Configuration_DAL();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CLS_Configuration_BAL: {0}", ex.Message));
            }
        }
        #endregion

        #region Funciones y Métodos
        public CLS_GeneralConfig_Info GetEntityGeneralConfig()
        {
            return ConfigurationDal.GetEntityGeneralConfig();
        }

        public CLS_ScheduledTask_Info GetEntityScheduledTask(DS_Configuration.ScheduledTaskRow ScheduledTaskRow)
        {
            return ConfigurationDal.GetEntityScheduledTask(ScheduledTaskRow);
        }

        public CLS_Task_Info GetEntityTask(string TaskKey)
        {
            return ConfigurationDal.GetEntityTask(TaskKey);
        }

        public CLS_EmailConfig_Info GetEntityEmailConfig()
        {
            // Forwards to the DAL's GetEntityMailConfig, whose name differs from this method's.
            return ConfigurationDal.GetEntityMailConfig();
        }

        public CLS_EmailTemplate_Info GetEntityEmailTemplate(string EmailTemplateKey)
        {
            return ConfigurationDal.GetEntityEmailTemplate(EmailTemplateKey);
        }

        public bool ApplicationIsMonitoring(string ApplicationId, string ApplicationAlias)
        {
            return ConfigurationDal.ApplicationIsMonitoring(ApplicationId, ApplicationAlias);
        }
        #endregion
    }
}
