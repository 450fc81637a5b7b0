/*
 * Declares the FielTemporal book with RFC, certificate, key and password columns. CLS_FIEL_BAL
 * reads the newest row of this book through BookName.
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
    /// Libro FielTemporal: e.firma temporal para el portal del sat.
    /// </summary>
    public class CLS_FielTemporal_BAL
    {
        /// <summary>
        /// CLS_FIEL_BAL resolves the header table from this constant, so it must match the literal
        /// below.
        /// </summary>
        public const string BookName = "FielTemporal";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // IMAGEN columns are declared with size 0; RFC gets size 13 and PASSWORD size 200.
            return CLS_Libros.Libro(AssemblyName, "FielTemporal", "e.firma temporal para el portal del SAT", "TEXTO:RFC:13", "IMAGEN:CERTIFICADO:0", "IMAGEN:LLAVE:0", "TEXTO:PASSWORD:200");
        }
    }
}
