/*
 * Points the generic receipt field names at the SAT receipt book: the constructor overwrites the
 * inherited book name and the maestra-id, payment-date and total perception and deduction column
 * names with their SAT columns.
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
    /// Nombres del libro y columnas de gRecibosSAT para los reportes genéricos.
    /// </summary>
    public class CLS_RecbioSATFieldNames : Guardata.Core.EntityObjects.CLS_ReciboFieldNames
    {
        /// <summary>
        /// Reports built from this instance read gRecibosSAT.
        /// </summary>
        public CLS_RecbioSATFieldNames()
        {
            BookName = "gRecibosSAT";
            IdMaestra = "IDGMAESTRASAT";
            FechaPago = "FECHAPAGOSAT";
            TotalPercepciones = "TOTALPERCEPCIONESSAT";
            TotalDeducciones = "TOTALDEDUCCIONESSAT";
        }
    }
}
