/*
 * Describes the ConceptoEdoDeCtaCombustibleSAT book: fuel statement concepts for each RFC, with
 * date, station key, quantity and amount.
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
    /// Libro ConceptoEdoDeCtaCombustibleSAT: conceptos del estado de cuenta de combustibles.
    /// </summary>
    public class CLS_ConceptoEdoDeCtaCombustibleBAL
    {
        /// <summary>
        /// Must match the literal passed to CLS_Libros.Libro below.
        /// </summary>
        public const string BookName = "ConceptoEdoDeCtaCombustibleSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // IDESTADODECUENTA (18 digits) carries the id of the statement that each concept row
            // belongs to.
            return CLS_Libros.Libro(AssemblyName, "ConceptoEdoDeCtaCombustibleSAT", "Conceptos del estado de cuenta de combustibles", "NUMERO:IDESTADODECUENTA:18", "TEXTO:RFC:13", "FECHA:FECHA:10", "TEXTO:CLAVEESTACION:20", "NUMERO:CANTIDAD:18", "NUMERO:IMPORTE:18");
        }
    }
}
