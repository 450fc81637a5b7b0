/*
 * Maps the inherited field names for related documents of payment complements to the SAT book
 * ComplementosPagosDoctoRelacionadoSAT and its SAT-suffixed columns, so shared code can read that
 * book through the base class.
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
    /// Nombres del libro y columnas de los documentos relacionados del complemento de pagos del SAT.
    /// </summary>
    public class CLS_DoctoRelacionadoSATFieldsName : Guardata.Core.EntityObjects.CLS_DoctoRelacionadoFieldsName
    {
        public CLS_DoctoRelacionadoSATFieldsName()
        {
            BookName = "ComplementosPagosDoctoRelacionadoSAT";
            // OperacionId uses OPERACIONIDSAT, the same column name that CLS_PagoSATFieldsName
            // gives the payment book's OperacionId.
            OperacionId = "OPERACIONIDSAT";
            IdDocumento = "IDDOCUMENTOSAT";
            NumParcialidad = "NUMPARCIALIDADSAT";
            ImpPagado = "IMPPAGADOSAT";
            ImpSaldoInsoluto = "IMPSALDOINSOLUTOSAT";
        }
    }
}
