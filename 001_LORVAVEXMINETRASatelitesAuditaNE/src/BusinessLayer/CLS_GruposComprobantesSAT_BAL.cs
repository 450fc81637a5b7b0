/*
 * Declares the gGruposComprobantesSAT book, one row per GRUPO and UUIDSAT pair.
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
    /// Libro gGruposComprobantesSAT: grupos de comprobantes del sat.
    /// </summary>
    public class CLS_GruposComprobantesSAT_BAL
    {
        /// <summary>
        /// The book name must stay equal to the literal in GetBookStructure.
        /// </summary>
        public const string BookName = "gGruposComprobantesSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // GRUPO has size 100, the same as GRUPO in gGruposNombresSAT, so a group name that
            // fits one book fits the other; UUIDSAT has size 40.
            return CLS_Libros.Libro(AssemblyName, "gGruposComprobantesSAT", "Grupos de comprobantes del SAT", "TEXTO:GRUPO:100", "TEXTO:UUIDSAT:40");
        }
    }
}
