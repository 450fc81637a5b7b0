/*
 * Declares the gGruposNombresSAT book, which pairs a GRUPO with its DESCRIPCION.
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
    /// Libro gGruposNombresSAT: nombres de grupos de comprobantes del sat.
    /// </summary>
    public class CLS_GruposNombresSAT_BAL
    {
        /// <summary>
        /// The book name must stay equal to the literal in GetBookStructure.
        /// </summary>
        public const string BookName = "gGruposNombresSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // GRUPO has size 100, matching gGruposComprobantesSAT; DESCRIPCION allows size 300.
            return CLS_Libros.Libro(AssemblyName, "gGruposNombresSAT", "Nombres de grupos de comprobantes del SAT", "TEXTO:GRUPO:100", "TEXTO:DESCRIPCION:300");
        }
    }
}
