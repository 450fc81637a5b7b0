/*
 * Describes the ConfPaper book (key, company RFC, directory, send-mail flag) through CLS_Libros
 * and seeds it with a default row. The row that FillDefaultDAtabase inserts uses columns that
 * GetBookStructure declares.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper
{
    /// <summary>
    /// Libro ConfPaper: configuración del reporte Paper (un solo registro).
    /// </summary>
    public class CLS_ConfPaper_BAL
    {
        public const string BookName = "ConfPaper";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "ConfPaper", "Configuración del reporte Paper", "TEXTO:CLAVE:20", "TEXTO:RFCEMPRESA:13", "TEXTO:DIRECTORIO:500", "LOGICO:ENVIARCORREO:1");
        }

        public int FillDefaultDAtabase()
        {
            try
            {
                // Values pair with columns by position: CLAVE becomes "GENERAL" and ENVIARCORREO
                // false. RFCEMPRESA and DIRECTORIO are not given values here.
                return CLS_Libros.InsertaRegistros(BookName, new[] { "CLAVE", "ENVIARCORREO" }, new object[] { "GENERAL", false });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("FillDefaultDAtabase: {0}", ex.Message));
            }
        }
    }
}
