/*
 * Declares the ProveedoresFactorajeERP book, which pairs a supplier RFC with the factor's RFC and
 * name. It also registers a default subset over the book through CLS_Libros.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    /// <summary>
    /// Libro ProveedoresFactorajeERP: proveedores cuyos pagos hace un factor financiero.
    /// </summary>
    public class CLS_ProveedoresFactorajeERP_BAL
    {
        public const string BookName = "ProveedoresFactorajeERP";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The name literal must equal BookName, which the subset below refers to.
            return CLS_Libros.Libro(AssemblyName, "ProveedoresFactorajeERP", "Proveedores con factoraje", "TEXTO:RFC:13", "TEXTO:RFCFACTOR:13", "TEXTO:NOMBREFACTOR:300");
        }

        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            try
            {
                // The subset is tied to this book through BookName. Its id and caption are fixed
                // text.
                return CLS_Libros.SubsetLibro("Subset_ProveedoresFactoraje", "Proveedores con factoraje", BookName);
            }
            catch (Exception ex)
            {
                // Only the original message survives, prefixed with the method name.
                throw new Exception(String.Format("GetOrCreateDefaultSubset: {0}", ex.Message));
            }
        }
    }
}
