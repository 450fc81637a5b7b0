/*
 * Declares the SupplierERP book through CLS_Libros.Libro. Each record maps a supplier RFC to its
 * ERP key and business name.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    /// <summary>
    /// Libro SupplierERP: proveedores registrados en el ERP.
    /// </summary>
    public class CLS_SupplierERP_BAL
    {
        public const string BookName = "SupplierERP";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The literal book name must stay equal to BookName. RFC is sized 13 and RAZONSOCIAL
            // 300.
            return CLS_Libros.Libro(AssemblyName, "SupplierERP", "Proveedores del ERP", "TEXTO:RFC:13", "TEXTO:CLAVEERP:50", "TEXTO:RAZONSOCIAL:300");
        }
    }
}
