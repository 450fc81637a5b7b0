/*
 * Describes the Digitalizador69 book, which links a named document to an RFC and keeps the file
 * itself in an IMAGEN field.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Articulo69.Digitalizador
{
    /// <summary>
    /// Libro Digitalizador69: documentos digitalizados de los contribuyentes de los listados.
    /// </summary>
    public class CLS_Digitalizador_BAL
    {
        public const string BookName = "Digitalizador69";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // ARCHIVO is the only IMAGEN field and the only field in this layout declared with
            // size 0.
            return CLS_Libros.Libro(AssemblyName, "Digitalizador69", "Documentos digitalizados", "TEXTO:RFC:13", "TEXTO:DOCUMENTO:200", "IMAGEN:ARCHIVO:0");
        }
    }
}
