/*
 * Declares the EstadoDeCuentaCombustibleSAT book: an IDGMAESTRASAT number, an account number text
 * and subtotal and total amounts.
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
    /// Libro EstadoDeCuentaCombustibleSAT: complemento de estado de cuenta de combustibles.
    /// </summary>
    public class CLS_EstadoDeCuentaCombustibleBAL
    {
        /// <summary>
        /// The same name is written again as a literal in GetBookStructure, so a rename must change
        /// both.
        /// </summary>
        public const string BookName = "EstadoDeCuentaCombustibleSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Each column spec is written as type:name:size; for example,
            // "TEXTO:NUMERODECUENTA:50" is a text column of size 50.
            return CLS_Libros.Libro(AssemblyName, "EstadoDeCuentaCombustibleSAT", "Complemento de estado de cuenta de combustibles", "NUMERO:IDGMAESTRASAT:18", "TEXTO:NUMERODECUENTA:50", "NUMERO:SUBTOTAL:18", "NUMERO:TOTAL:18");
        }
    }
}
