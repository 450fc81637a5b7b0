/*
 * Maps the inherited payment field names to the SAT book ComplementosPagosPagoSAT. Only the
 * properties assigned in this constructor change; the rest keep the values set by the base
 * constructor.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos
{
    /// <summary>
    /// Nombres del libro y columnas de los pagos del complemento de pagos del SAT.
    /// </summary>
    public class CLS_PagoSATFieldsName : Guardata.Core.EntityObjects.CLS_PagoFieldsName
    {
        public CLS_PagoSATFieldsName()
        {
            BookName = "ComplementosPagosPagoSAT";
            // IdMaestra maps to IDGMAESTRASAT, not to a name formed from the property.
            IdMaestra = "IDGMAESTRASAT";
            OperacionId = "OPERACIONIDSAT";
            FechaPago = "FECHAPAGOSAT";
            Monto = "MONTOSAT";
        }
    }
}
