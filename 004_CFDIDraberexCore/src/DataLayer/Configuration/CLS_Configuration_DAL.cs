using CFDI.Draberex.Core.EntityObjects.Configuration;
using LORVAVEX.PROCNASA.BusinessLayer;
using System;
using System.IO;

namespace CFDI.Draberex.Core.DataLayer.Configuration
{
    /// <summary>
    /// Reads and writes the configuration file (JSON). By default the file is the one named by the
    /// resource ConfigurationFileName, next to this assembly.
    /// </summary>
    public class CLS_Configuration_DAL
    {
        #region Atributos

        private readonly string PathFile;

        /// <summary>
        /// Valores predeterminados, usados cuando no existe el archivo de configuración.
        /// </summary>
        public readonly CLS_Configuration_Info DEFAULT_CONFIGURATION = new CLS_Configuration_Info()
        {
            WebScrapingLimit = 2000,
            WebServiceLimit = 2000,
            SleepTime = 1,
            VerificationsCounter = 22,
            MinutesForCanceledProcess = 20,
            MaximumExecutionTimeOfTheMainProcess = 30,
            ProgramName = "Draberex",
            ClientName = "Cliente",
            SatPortalUrl = "https://portalcfdi.facturaelectronica.sat.gob.mx/",
            SatLoginUrl = "https://cfdiau.sat.gob.mx/nidp/app/login?id=SATx509Custom&sid=0&option=credential&sid=0"
        };

        #endregion Atributos

        #region Constructores

        /// <summary>
        /// The file next to this assembly where it was loaded from (its code base, which stays the
        /// same when the assembly is shadow-copied).
        /// </summary>
        public CLS_Configuration_DAL()
            : this(Path.Combine(Path.GetDirectoryName(new Uri(typeof(CLS_Configuration_DAL).Assembly.CodeBase).LocalPath), Properties.Resources.ConfigurationFileName))
        {
        }

        public CLS_Configuration_DAL(string pathFile)
        {
            PathFile = pathFile;
        }

        #endregion Constructores

        #region Métodos

        /// <summary>
        /// The file's configuration, or the default one when there is no file.
        /// </summary>
        public CLS_Configuration_Info GetConfiguration()
        {
            return LoadFromFile() ?? DEFAULT_CONFIGURATION;
        }

        public void SaveToFile(CLS_Configuration_Info configuration)
        {
            try
            {
                File.WriteAllText(PathFile, CLS_Json.SerializeObject(configuration));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("SaveToFile: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Null when the file does not exist or cannot be read.
        /// </summary>
        public CLS_Configuration_Info LoadFromFile()
        {
            try
            {
                if (!File.Exists(PathFile))
                    return null;

                return (CLS_Configuration_Info)CLS_Json.DeserializeObject(File.ReadAllText(PathFile), typeof(CLS_Configuration_Info));
            }
            catch (Exception ex)
            {
                Global.Funciones.Log(String.Format("LoadFromFile: {0}", ex.Message), "Configuration");
                return null;
            }
        }

        #endregion Métodos
    }
}
