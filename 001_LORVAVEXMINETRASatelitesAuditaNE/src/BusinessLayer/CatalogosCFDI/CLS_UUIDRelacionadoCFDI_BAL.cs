/*
 * Declares the book of related CFDI UUIDs, one row per related folio, each tied to a master
 * comprobante and its relation type.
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
    /// Libro UUIDRelacionadoCFDISAT: folios fiscales de los CFDI relacionados.
    /// </summary>
    public class CLS_UUIDRelacionadoCFDI_BAL
    {
        public const string BookName = "UUIDRelacionadoCFDISAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // UUIDRELACIONADOSAT allows 40 characters, like UUIDSAT in the master, so one master
            // record can have several rows here.
            return CLS_Libros.Libro(AssemblyName, "UUIDRelacionadoCFDISAT", "CFDI relacionados", "NUMERO:IDGMAESTRASAT:18", "TEXTO:TIPORELACIONSAT:5", "TEXTO:UUIDRELACIONADOSAT:40");
        }
    }
}
