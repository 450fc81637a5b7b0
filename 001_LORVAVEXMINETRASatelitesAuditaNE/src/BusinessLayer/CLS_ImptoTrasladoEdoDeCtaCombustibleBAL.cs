/*
 * Declares the ImptoTrasladoEdoDeCtaCombustibleSAT book: tax, rate or quota and amount per
 * IDCONCEPTO.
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
    /// Libro ImptoTrasladoEdoDeCtaCombustibleSAT: traslados de los conceptos de combustibles.
    /// </summary>
    public class CLS_ImptoTrasladoEdoDeCtaCombustibleBAL
    {
        /// <summary>
        /// The book name must stay equal to the literal in GetBookStructure.
        /// </summary>
        public const string BookName = "ImptoTrasladoEdoDeCtaCombustibleSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Rows carry IDCONCEPTO instead of IDGMAESTRASAT; the IMPUESTO code has size 5, and
            // the numbers have size 18.
            return CLS_Libros.Libro(AssemblyName, "ImptoTrasladoEdoDeCtaCombustibleSAT", "Traslados de los conceptos de combustibles", "NUMERO:IDCONCEPTO:18", "TEXTO:IMPUESTO:5", "NUMERO:TASAOCUOTA:18", "NUMERO:IMPORTE:18");
        }
    }
}
