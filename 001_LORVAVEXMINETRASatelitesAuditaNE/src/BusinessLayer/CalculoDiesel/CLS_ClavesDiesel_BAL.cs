/*
 * Holds the product keys that count as diesel. Both diesel stimulus reports inner-join concept
 * lines to this table on CLAVEPRODSERV, so only lines whose key is listed here add liters. A seed
 * method loads two keys, and a subset exposes the book.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CalculoDiesel
{
    /// <summary>
    /// Libro ClavesDiesel: claves de producto del diésel para el cálculo del estímulo IEPS.
    /// </summary>
    public class CLS_ClavesDiesel_BAL
    {
        public const string BookName = "ClavesDiesel";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "ClavesDiesel", "Claves de producto del diésel", "TEXTO:CLAVEPRODSERV:10", "TEXTO:DESCRIPCION:200");
        }

        public int FillDefaultDatabase()
        {
            try
            {
                // Each object array follows the column order given in the names array. Because the
                // reports join on CLAVEPRODSERV, a key removed from this book stops counting at
                // once.
                return CLS_Libros.InsertaRegistros(BookName, new[] { "CLAVEPRODSERV", "DESCRIPCION" }, new object[] { "15101505", "Combustible diesel" }, new object[] { "15101508", "Diesel marino" });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("FillDefaultDatabase: {0}", ex.Message));
            }
        }

        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            try
            {
                // Builds the subset directly on the book by its constant name.
                return CLS_Libros.SubsetLibro("Subset_ClavesDiesel", "Claves de diésel", BookName);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultSubset: {0}", ex.Message));
            }
        }
    }
}
