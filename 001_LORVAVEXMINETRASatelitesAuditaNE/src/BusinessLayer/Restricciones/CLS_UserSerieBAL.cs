/*
 * Declares the UserSerie book through CLS_Libros.Libro. Each record pairs a user with one allowed
 * series.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Restricciones
{
    /// <summary>
    /// Libro UserSerie: series permitidas por usuario.
    /// </summary>
    public class CLS_UserSerieBAL
    {
        public const string BookName = "UserSerie";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // A user with several series needs one record per series. USUARIO is sized 50 and
            // SERIE 25, and the name literal must match BookName.
            return CLS_Libros.Libro(AssemblyName, "UserSerie", "Series permitidas por usuario", "TEXTO:USUARIO:50", "TEXTO:SERIE:25");
        }
    }
}
