/*
 * Describes the AddendaNumOrdenSAT book, which stores a purchase order number for each voucher.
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
    /// Libro AddendaNumOrdenSAT: número de orden de compra de la addenda.
    /// </summary>
    public class CLS_AddendaNumOrden_BAL
    {
        public const string BookName = "AddendaNumOrdenSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Each row carries both IDGMAESTRASAT and UUIDSAT. UUIDSAT has 40 characters, which is
            // enough for a standard 36-character UUID.
            return CLS_Libros.Libro(AssemblyName, "AddendaNumOrdenSAT", "Número de orden de compra de la addenda", "NUMERO:IDGMAESTRASAT:18", "TEXTO:UUIDSAT:40", "TEXTO:NUMORDEN:50");
        }
    }
}
