/*
 * Declares the ConciliacionManualREP book through CLS_Libros.Libro. Each record holds a UUID, a
 * SAT operation id, an amount and the user who made the manual conciliation.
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
    /// Libro ConciliacionManualREP: conciliaciones manuales de complementos de pago.
    /// </summary>
    public class CLS_ConciliacionManualREP_BAL
    {
        public const string BookName = "ConciliacionManualREP";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The name literal here must stay equal to BookName. Each descriptor reads as a type,
            // a column name and a size joined by colons.
            return CLS_Libros.Libro(AssemblyName, "ConciliacionManualREP", "Conciliación manual de complementos de pago", "TEXTO:UUID:40", "TEXTO:OPERACIONIDSAT:40", "NUMERO:MONTO:18", "TEXTO:USUARIOCONCILIA:50");
        }
    }
}
