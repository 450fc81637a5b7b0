/*
 * Declares the ImpuestosRetencionesSAT book: withheld tax code, base and amount per IDGMAESTRASAT.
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
    /// Libro ImpuestosRetencionesSAT: impuestos retenidos por comprobante.
    /// </summary>
    public class CLS_ImpuestosRetencionesBAL
    {
        /// <summary>
        /// BookName holds only the part before the pipe in the name passed to CLS_Libros.Libro.
        /// </summary>
        public const string BookName = "ImpuestosRetencionesSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The name carries an upper-case second part after a pipe. gRecibosSAT uses the same
            // form, and the receipt queries read that book's second part, GRECIBOSSAT, as the
            // table name.
            return CLS_Libros.Libro(AssemblyName, "ImpuestosRetencionesSAT|IMPUESTOSRETENCIONESSAT", "Impuestos retenidos por comprobante", "NUMERO:IDGMAESTRASAT:18", "TEXTO:IMPUESTOSAT:5", "NUMERO:BASESAT:18", "NUMERO:IMPORTESAT:18");
        }
    }
}
