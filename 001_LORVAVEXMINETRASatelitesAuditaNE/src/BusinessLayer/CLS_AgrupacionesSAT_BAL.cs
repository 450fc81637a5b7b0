/*
 * Describes the gAgrupacionesSAT book and seeds it with three default groupings.
 * FillDefaulDataBase passes the column names and one object array per row to
 * CLS_Libros.InsertaRegistros and returns its result.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Libro gAgrupacionesSAT: agrupaciones de comprobantes del SAT y sus registros predeterminados.
    /// </summary>
    public class CLS_AgrupacionesSAT_BAL
    {
        public const string BookName = "gAgrupacionesSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "gAgrupacionesSAT", "Agrupaciones de comprobantes del SAT", "TEXTO:NOMBRE:100", "TEXTO:DESCRIPCION:300");
        }

        public int FillDefaulDataBase()
        {
            try
            {
                // Each row array lines up with the column array, with NOMBRE first and DESCRIPCION
                // second. Adding a column therefore means extending every row, e.g. { "General",
                // "Agrupación general" } would need a third value.
                return CLS_Libros.InsertaRegistros(BookName, new[] { "NOMBRE", "DESCRIPCION" }, new object[] { "General", "Agrupación general" }, new object[] { "Gastos", "Comprobantes de gastos" },
                    new object[] { "Inversiones", "Comprobantes de inversiones" });
            }
            catch (Exception ex)
            {
                // Failures are rethrown with the method name in front of the original message.
                throw new Exception(String.Format("FillDefaulDataBase: {0}", ex.Message));
            }
        }
    }
}
