/*
 * Declares the ImpuestosTrasladosSAT book: transferred tax code, factor type, rate, base and
 * amount per IDGMAESTRASAT.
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
    /// Libro ImpuestosTrasladosSAT: impuestos trasladados por comprobante.
    /// </summary>
    public class CLS_ImpuestosTrasladosBAL
    {
        /// <summary>
        /// BookName holds only the part before the pipe in the name passed to CLS_Libros.Libro.
        /// </summary>
        public const string BookName = "ImpuestosTrasladosSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Compared with the withholdings book, this adds TIPOFACTORSAT (size 10) and
            // TASAOCUOTASAT, and it uses the same pipe-separated name form.
            return CLS_Libros.Libro(AssemblyName, "ImpuestosTrasladosSAT|IMPUESTOSTRASLADOSSAT", "Impuestos trasladados por comprobante", "NUMERO:IDGMAESTRASAT:18", "TEXTO:IMPUESTOSAT:5", "TEXTO:TIPOFACTORSAT:10", "NUMERO:TASAOCUOTASAT:18", "NUMERO:BASESAT:18", "NUMERO:IMPORTESAT:18");
        }
    }
}
