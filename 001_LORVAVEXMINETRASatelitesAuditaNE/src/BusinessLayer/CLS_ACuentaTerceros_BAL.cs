/*
 * Describes the ACuentaTercerosSAT book. It holds the third-party RFC, name and tax regime of
 * concepts billed on behalf of others.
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
    /// Libro ACuentaTercerosSAT: conceptos a cuenta de terceros.
    /// </summary>
    public class CLS_ACuentaTerceros_BAL
    {
        public const string BookName = "ACuentaTercerosSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // IDGMAESTRASAT is the same 18-digit column that the addenda and payment complement
            // books carry. The regime code is limited to 5 characters.
            return CLS_Libros.Libro(AssemblyName, "ACuentaTercerosSAT", "Conceptos a cuenta de terceros", "NUMERO:IDGMAESTRASAT:18", "TEXTO:RFCACUENTATERCEROS:13", "TEXTO:NOMBREACUENTATERCEROS:300", "TEXTO:REGIMENFISCALACUENTATERCEROS:5");
        }
    }
}
