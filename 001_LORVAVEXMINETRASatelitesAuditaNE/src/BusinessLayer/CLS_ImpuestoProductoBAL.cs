/*
 * Declares the ImpuestoProductoSAT book: tax rows that carry both IDGMAESTRASAT and IDCONCEPTO,
 * with type, tax code, rate, base and amount.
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
    /// Libro ImpuestoProductoSAT: impuestos por concepto.
    /// </summary>
    public class CLS_ImpuestoProductoBAL
    {
        /// <summary>
        /// The book name must stay equal to the literal in GetBookStructure.
        /// </summary>
        public const string BookName = "ImpuestoProductoSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // IDCONCEPTO is declared with size 10, while IDGMAESTRASAT and the amounts use size
            // 18.
            return CLS_Libros.Libro(AssemblyName, "ImpuestoProductoSAT", "Impuestos por concepto", "NUMERO:IDGMAESTRASAT:18", "NUMERO:IDCONCEPTO:10", "TEXTO:TIPO:20", "TEXTO:IMPUESTOSAT:5", "NUMERO:TASAOCUOTASAT:18", "NUMERO:BASESAT:18", "NUMERO:IMPORTESAT:18");
        }
    }
}
