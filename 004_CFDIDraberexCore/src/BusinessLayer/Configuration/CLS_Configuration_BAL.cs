/*
 * Passes configuration reads and writes straight to a CLS_Configuration_DAL that is created in the
 * constructor, with or without a file path, and kept for the life of the instance.
 */
using CFDI.Draberex.Core.DataLayer.Configuration;
using CFDI.Draberex.Core.EntityObjects.Configuration;
using System;

namespace CFDI.Draberex.Core.BusinessLayer.Configuration
{
    public class CLS_Configuration_BAL
    {
        #region Atributos

        private CLS_Configuration_DAL _Configuration_DAL;

        #endregion Atributos

        #region Constructores

        public CLS_Configuration_BAL()
        {
            _Configuration_DAL = new CLS_Configuration_DAL();
        }

        public CLS_Configuration_BAL(string pathFile)
        {
            _Configuration_DAL = new CLS_Configuration_DAL(pathFile);
        }

        #endregion Constructores

        #region Métodos

        public CLS_Configuration_Info GetConfiguration()
        {
            return _Configuration_DAL.GetConfiguration();
        }

        /// <summary>
        /// Returns the data layer's DEFAULT_CONFIGURATION member as it is, without reading any
        /// file.
        /// </summary>
        public CLS_Configuration_Info GetDefaultConfiguration()
        {
            return _Configuration_DAL.DEFAULT_CONFIGURATION;
        }

        /// <summary>
        /// Only saving wraps failures: it prefixes "SaveToFile: " and keeps the original as the
        /// inner exception, while the read methods let exceptions through unchanged.
        /// </summary>
        public void SaveToFile(CLS_Configuration_Info configuration)
        {
            try
            {
                _Configuration_DAL.SaveToFile(configuration);
            }
            catch (Exception ex)
            {
                throw new Exception("SaveToFile: " + ex.Message, ex);
            }
        }

        public CLS_Configuration_Info LoadFromFile()
        {
            return _Configuration_DAL.LoadFromFile();
        }

        #endregion Métodos
    }
}
