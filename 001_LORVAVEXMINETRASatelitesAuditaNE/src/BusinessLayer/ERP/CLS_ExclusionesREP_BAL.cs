using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    /// <summary>
    /// Libro ExclusionesREP: facturas excluidas de la revisión de complementos de pago (REP).
    /// </summary>
    public class CLS_ExclusionesREP_BAL
    {
        public const string BookName = "ExclusionesREP";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "ExclusionesREP", "Exclusiones de complementos de pago", "TEXTO:UUID:40", "TEXTO:RFC:13", "TEXTO:MOTIVO:300");
        }

        /// <summary>Campos de la vista de pagos del ERP para REP 1.4.</summary>
        public void AlterColumns()
        {
            try
            {
                CLS_Libros.AgregaCampos(BookName, "RFC NVARCHAR(13)", "MOTIVO NVARCHAR(300)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AlterColumns: {0}", ex.Message));
            }
        }
    }
}
