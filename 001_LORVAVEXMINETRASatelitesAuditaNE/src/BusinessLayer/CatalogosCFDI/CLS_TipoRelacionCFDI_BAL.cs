/*
 * Declares the book of relation types for related CFDI, with each row pointing to its master
 * comprobante through IDGMAESTRASAT.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CatalogosCFDI
{
    /// <summary>
    /// Libro TipoRelacionCFDISAT: tipos de relación de los CFDI relacionados.
    /// </summary>
    public class CLS_TipoRelacionCFDI_BAL
    {
        public const string BookName = "TipoRelacionCFDISAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // TIPORELACIONSAT has the same length, 5, as the column of that name added to the
            // header table.
            return CLS_Libros.Libro(AssemblyName, "TipoRelacionCFDISAT", "Tipo de relación de CFDI", "NUMERO:IDGMAESTRASAT:18", "TEXTO:TIPORELACIONSAT:5");
        }
    }
}
