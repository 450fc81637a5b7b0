/*
 * Declares the UserSucursal book through CLS_Libros.Libro. Each record pairs a user with one
 * allowed branch.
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
    /// Libro UserSucursal: sucursales permitidas por usuario.
    /// </summary>
    public class CLS_UserSucursalBAL
    {
        public const string BookName = "UserSucursal";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // A user with several branches needs one record per branch. USUARIO is sized 50 and
            // SUCURSAL 20, and the name literal must match BookName.
            return CLS_Libros.Libro(AssemblyName, "UserSucursal", "Sucursales permitidas por usuario", "TEXTO:USUARIO:50", "TEXTO:SUCURSAL:20");
        }
    }
}
