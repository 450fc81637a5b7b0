/*
 * Declares the RegistroComprobantesDescargados book: request ID, UUIDSAT, download date and an
 * IMPORTADO flag per downloaded receipt.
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
    /// Libro RegistroComprobantesDescargados: registro de comprobantes descargados por solicitud.
    /// </summary>
    public class CLS_RegistroComprobantesDescargados_BAL
    {
        /// <summary>
        /// The book name must stay equal to the literal in GetBookStructure.
        /// </summary>
        public const string BookName = "RegistroComprobantesDescargados";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // IDSOLICITUD and UUIDSAT are both text of size 40; IMPORTADO is a LOGICO column of
            // size 1.
            return CLS_Libros.Libro(AssemblyName, "RegistroComprobantesDescargados", "Registro de comprobantes descargados por solicitud", "TEXTO:IDSOLICITUD:40", "TEXTO:UUIDSAT:40", "FECHA:FECHADESCARGA:10", "LOGICO:IMPORTADO:1");
        }
    }
}
