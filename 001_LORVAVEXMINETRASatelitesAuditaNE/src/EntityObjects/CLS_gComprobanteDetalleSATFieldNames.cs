/*
 * Points the generic voucher-line field names at the SAT voucher book: the constructor replaces
 * the inherited book name and the product key, description, quantity and amount column names with
 * their SAT columns in gComprobanteSATENC.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>
    /// Nombres de las columnas de los conceptos de gComprobanteSATENC para los reportes genéricos.
    /// </summary>
    public class CLS_gComprobanteDetalleSATFieldNames : Guardata.Core.EntityObjects.CLS_gComprobanteDetalleFieldNames
    {
        public CLS_gComprobanteDetalleSATFieldNames()
        {
            // Same book as CLS_gComprobanteSATFieldNames, since header and lines share
            // gComprobanteSATENC.
            BookName = "gComprobanteSATENC";
            ClaveProdServ = "CLAVEPRODSERVSAT";
            Descripcion = "DESCRIPCIONSAT";
            Cantidad = "CANTIDADSAT";
            Importe = "IMPORTESAT";
        }
    }
}
