/*
 * Describes the HistorialVerificacionArticulo69 book, which keeps one row per RFC verification
 * with its date and result text.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Articulo69
{
    /// <summary>
    /// Libro HistorialVerificacionArticulo69: historial de verificaciones del artículo 69.
    /// </summary>
    public class CLS_HistorialVerificacionArticulo69BAL
    {
        /// <summary>
        /// This constant and the literal passed to CLS_Libros.Libro below must stay identical.
        /// </summary>
        public const string BookName = "HistorialVerificacionArticulo69";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // RFC has 13 characters, the same size as the RFC column of the Articulo69 and
            // Articulo69B books.
            return CLS_Libros.Libro(AssemblyName, "HistorialVerificacionArticulo69", "Historial de verificaciones del artículo 69", "TEXTO:RFC:13", "FECHA:FECHAVERIFICACION:10", "TEXTO:RESULTADO:100");
        }
    }
}
