/*
 * Points the generic voucher field names at gComprobanteSATENC: the constructor replaces the
 * inherited book name, the maestra-id column (IDGMAESTRASAT) and the CFDI use column with their
 * SAT names, and any other inherited name is left as the base class sets it.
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
    /// Nombres del libro y columnas de gComprobanteSATENC para los reportes genéricos.
    /// </summary>
    public class CLS_gComprobanteSATFieldNames : Guardata.Core.EntityObjects.CLS_gComprobanteFieldNames
    {
        public CLS_gComprobanteSATFieldNames()
        {
            BookName = "gComprobanteSATENC";
            IdMaestra = "IDGMAESTRASAT";
            UsoCFDI = "RECEPTORUSOCFDISAT";
        }
    }
}
