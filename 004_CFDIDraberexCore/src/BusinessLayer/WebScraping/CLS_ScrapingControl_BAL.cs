using CFDI.Draberex.Core.DataLayer.WebScraping;
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.WebScraping;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using System;
using System.Collections.Generic;

namespace CFDI.Draberex.Core.BusinessLayer.WebScraping
{
    /// <summary>
    /// Contadores diarios de descargas por proyecto y método de descarga (cuotas de Web Scraping y
    /// de Web Service), en su propio book.
    /// </summary>
    public class CLS_ScrapingControl_BAL
    {
        #region Atributtes
        public const string BookName = CLS_ScrapingControl_DAL.BookName;
        private const string TemplateVersion = "1.0.0.0";
        private readonly CLS_ScrapingControl_DAL ScrapingControlDAL;
        #endregion

        #region Constructors
        /// <summary>
        /// An empty connection string uses the system connection of the global configuration.
        /// </summary>
        public CLS_ScrapingControl_BAL(string connectionString = "")
        {
            ScrapingControlDAL = new CLS_ScrapingControl_DAL(connectionString);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Determina si aún queda cuota del día para el método de descarga. With no row for today
        /// nothing has been downloaded yet.
        /// </summary>
        public bool CanDownloadByDownloadMethod(int projectId, DownloadMethod downloadMethod, int limit)
        {
            CLS_ScrapingControl_Info currentControl = GetCurrentEntityObject(projectId, downloadMethod);
            return currentControl.Id == 0 || (currentControl.Available && currentControl.TotalDownloaded < limit);
        }

        /// <summary>
        /// El contador de hoy (hora de México); never null: with no row for today it is a new
        /// counter with Id 0.
        /// </summary>
        public CLS_ScrapingControl_Info GetCurrentEntityObject(int projectId, DownloadMethod downloadMethod)
        {
            try
            {
                DateTime today = Global.Funciones.GetDateTimeNow().Date;
                return ScrapingControlDAL.GetEntityObject(projectId, downloadMethod, today) ?? new CLS_ScrapingControl_Info()
                {
                    Id = 0,
                    ProjectId = projectId,
                    DownloadMethod = downloadMethod,
                    CurrentDay = today,
                    TotalDownloaded = 0,
                    Available = true
                };
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetCurrentEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Inserta o actualiza el contador y regresa su Id.
        /// </summary>
        public int Save(CLS_ScrapingControl_Info scrapingControl)
        {
            try
            {
                if (scrapingControl.Id == 0)
                    return ScrapingControlDAL.Insert(scrapingControl);

                ScrapingControlDAL.Update(scrapingControl);
                return scrapingControl.Id;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Save: {0}", ex.Message));
            }
        }

        public void DeleteHistoricalRegisters(DateTime upTo)
        {
            try
            {
                ScrapingControlDAL.DeleteHistoricalRegisters(upTo);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("DeleteHistoricalRegisters: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Obtiene la estructura del libro de contadores, lista para ser cargada a la base de datos
        /// </summary>
        /// <param name="AssemblyName">Nombre de la aplicación.</param>
        public static CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                CLS_BookInfo BookInfo = new CLS_BookInfo()
                {
                    Name = BookName,
                    Description = "Control de descargas diarias",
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
        /// Campos del encabezado: nombre, tipo y largo, en el orden de CLS_ScrapingControl_Info.FieldNames.
        /// </summary>
        private static CLS_Template_Field_Collection GetTemplateFieldCollection()
        {
            CLS_Template_Field_Collection TemplateFieldCollection = new CLS_Template_Field_Collection();
            List<string> Fields = new List<string>() {
                CLS_ScrapingControl_Info.FieldNames.ProjectId + ",NUMERO,50",
                CLS_ScrapingControl_Info.FieldNames.DownloadMethod + ",NUMERO,50",
                CLS_ScrapingControl_Info.FieldNames.CurrentDay + ",FECHA,50",
                CLS_ScrapingControl_Info.FieldNames.TotalDownloaded + ",NUMERO,50",
                CLS_ScrapingControl_Info.FieldNames.Available + ",SINO,1"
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
                    Width = 112,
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
