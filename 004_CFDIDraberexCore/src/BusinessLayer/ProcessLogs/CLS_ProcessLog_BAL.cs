using CFDI.Draberex.Core.DataLayer.ProcessLogs;
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.ProcessLogs;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using System;
using System.Collections.Generic;

namespace CFDI.Draberex.Core.BusinessLayer.ProcessLogs
{
    /// <summary>
    /// Bitácora de los pasos de cada ejecución, agrupados por ProcessGuid, en su propio book.
    /// </summary>
    public class CLS_ProcessLog_BAL
    {
        #region Atributtes
        public const string BookName = CLS_ProcessLog_DAL.BookName;
        private const string TemplateVersion = "1.0.0.0";
        private readonly CLS_ProcessLog_DAL ProcessLogDAL;
        #endregion

        #region Constructors
        /// <summary>
        /// An empty connection string uses the system connection of the global configuration.
        /// </summary>
        public CLS_ProcessLog_BAL(string connectionString = "")
        {
            ProcessLogDAL = new CLS_ProcessLog_DAL(connectionString);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Registra un paso del proceso. A log that cannot be stored is written to the text log
        /// instead, so logging never stops the process; writeTextLog also copies it there.
        /// </summary>
        public void PushLog(string processGuid, string descriptionStep, bool resultStep, string errorMessage = "", string additionalData = "", eLogType logType = eLogType.Information, eLogLevel logLevel = eLogLevel.UserAndSupport, bool writeTextLog = false)
        {
            string textLog = $"{processGuid}: {descriptionStep}{(string.IsNullOrWhiteSpace(errorMessage) ? string.Empty : " - " + errorMessage)}";
            try
            {
                ProcessLogDAL.Insert(new CLS_ProcessLog_Info()
                {
                    ProcessGuid = processGuid,
                    Date = Global.Funciones.GetDateTimeNow(),
                    DescriptionStep = descriptionStep,
                    ResultStep = resultStep,
                    ErrorMessage = errorMessage ?? string.Empty,
                    AdditionalData = additionalData ?? string.Empty,
                    LogType = logType,
                    LogLevel = logLevel
                });

                if (writeTextLog)
                    Global.Funciones.Log(textLog, nameof(PushLog));
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"{textLog} ({ex.Message})", nameof(PushLog));
            }
        }

        /// <summary>
        /// Pasos de una ejecución, del más antiguo al más reciente.
        /// </summary>
        public List<CLS_ProcessLog_Info> GetLogsByProcessGuidAsList(string processGuid)
        {
            try
            {
                return ProcessLogDAL.GetLogsByProcessGuid(processGuid);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetLogsByProcessGuidAsList: {0}", ex.Message));
            }
        }

        public int DeleteLogsByProcessGuid(string processGuid)
        {
            try
            {
                return ProcessLogDAL.DeleteLogsByProcessGuid(processGuid);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("DeleteLogsByProcessGuid: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Obtiene la estructura del libro de bitácora, lista para ser cargada a la base de datos
        /// </summary>
        /// <param name="AssemblyName">Nombre de la aplicación.</param>
        public static CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                CLS_BookInfo BookInfo = new CLS_BookInfo()
                {
                    Name = BookName,
                    Description = "Bitácora de procesos",
                    HeaderTableName = BookName,
                    DetailTableName = BookName + "DET",
                    IsForModule = true
                };

                CLS_Template Template = new CLS_Template(BookName)
                {
                    Description = BookName,
                    Fields = GetTemplateFieldCollection(),
                    Version = TemplateVersion
                };

                return new CLS_BookStructure(AssemblyName, BookInfo, BookName, Template);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetBookStructure:  {ex.Message}");
            }
        }

        /// <summary>
        /// Campos del encabezado: nombre, tipo y largo, en el orden de CLS_ProcessLog_Info.FieldNames.
        /// </summary>
        private static CLS_Template_Field_Collection GetTemplateFieldCollection()
        {
            CLS_Template_Field_Collection TemplateFieldCollection = new CLS_Template_Field_Collection();
            List<string> Fields = new List<string>() {
                CLS_ProcessLog_Info.FieldNames.ProcessGuid + ",TEXTO,50",
                CLS_ProcessLog_Info.FieldNames.Date + ",FECHA,50",
                CLS_ProcessLog_Info.FieldNames.DescriptionStep + ",TEXTO,500",
                CLS_ProcessLog_Info.FieldNames.ResultStep + ",SINO,1",
                CLS_ProcessLog_Info.FieldNames.ErrorMessage + ",TEXTO,4000",
                CLS_ProcessLog_Info.FieldNames.AdditionalData + ",TEXTO,4000",
                CLS_ProcessLog_Info.FieldNames.LogType + ",NUMERO,50",
                CLS_ProcessLog_Info.FieldNames.LogLevel + ",NUMERO,50"
            };

            int index = 0;
            foreach (string itemFields in Fields)
            {
                string[] Attributes = itemFields.Split(',');
                int length = Convert.ToInt32(Attributes[2]);
                // Tab indexes go up in steps of 5 and each field takes its own line of the form.
                index = index + 5;
                TemplateFieldCollection.Add(new CLS_Template_Fields()
                {
                    Coord_X = 14,
                    Coord_Y = index * 5,
                    TabIndex = index,
                    FieldName = Attributes[0],
                    Description = Attributes[0],
                    FieldType = Attributes[1],
                    Letter = "",
                    Width = length > 112 ? (length > 500 ? 500 : length) : 112,
                    Length = length,
                    DefaultValue = " ",
                    SectionType = 'E',
                    ActualizaChecka = true
                });
            }

            return TemplateFieldCollection;
        }
        #endregion
    }
}
