/*
 * Describes the EstatusInvestigacion69B book, a two-column table holding a status text and its
 * description. CLS_Libros.Libro builds the layout from the field descriptors.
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
    /// Libro EstatusInvestigacion69B: estatus de investigación del artículo 69-b.
    /// </summary>
    public class CLS_EstatusInvestigacionBAL
    {
        public const string BookName = "EstatusInvestigacion69B";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The literal name repeats BookName, so renaming one without the other would point
            // callers at a different book.
            return CLS_Libros.Libro(AssemblyName, "EstatusInvestigacion69B", "Estatus de investigación del artículo 69-B", "TEXTO:ESTATUS:100", "TEXTO:DESCRIPCION:300");
        }
    }
}
