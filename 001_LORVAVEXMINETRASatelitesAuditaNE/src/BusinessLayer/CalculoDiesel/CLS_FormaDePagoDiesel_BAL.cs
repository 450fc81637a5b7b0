/*
 * Catalog of the payment-form codes for the diesel stimulus: declares the book, seeds four codes
 * with their descriptions, and exposes the book through a subset.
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
    /// Libro FormaDePagoDiesel: formas de pago que admite el estímulo del diésel.
    /// </summary>
    public class CLS_FormaDePagoDiesel_BAL
    {
        public const string BookName = "FormaDePagoDiesel";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // FORMADEPAGO is a TEXTO column of length 5, so codes such as "02" keep their leading
            // zero.
            return CLS_Libros.Libro(AssemblyName, "FormaDePagoDiesel", "Formas de pago del diésel", "TEXTO:FORMADEPAGO:5", "TEXTO:DESCRIPCION:200");
        }

        public int FillDefaultDatabase()
        {
            try
            {
                // Each object array follows the column order of the names array: the code first,
                // then the description. The codes are strings, not numbers, so "02" and "03" are
                // stored as written.
                return CLS_Libros.InsertaRegistros(BookName, new[] { "FORMADEPAGO", "DESCRIPCION" }, new object[] { "02", "Cheque nominativo" }, new object[] { "03", "Transferencia electrónica de fondos" }, new object[] { "04", "Tarjeta de crédito" }, new object[] { "28", "Tarjeta de débito" });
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
                return CLS_Libros.SubsetLibro("Subset_FormaDePagoDiesel", "Formas de pago del diésel", BookName);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultSubset: {0}", ex.Message));
            }
        }
    }
}
