/*
 * Points the inherited master-table field-name properties at the SAT book gMaestraSAT and its
 * SAT-suffixed columns. Code that reads book and column names through the base class then works
 * against that book.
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
    /// Nombres del libro y columnas de gMaestraSAT para los reportes genéricos.
    /// </summary>
    public class CLS_gMaestraSATFieldNames : Guardata.Core.EntityObjects.CLS_gMaestraFieldNames
    {
        /// <summary>
        /// The base constructor runs before this body, so any inherited name not assigned here
        /// keeps its base value. A column added to the base class needs a line here if the SAT book
        /// names it differently.
        /// </summary>
        public CLS_gMaestraSATFieldNames()
        {
            BookName = "gMaestraSAT";
            UUID = "UUIDSAT";
            Origen = "ORIGENSAT";
            TipoComprobante = "TIPOCOMPROBANTESAT";
            RFCEmisor = "RFCEMISORSAT";
            RazonSocialEmisor = "RAZONSOCIALEMISORSAT";
            RFCReceptor = "RFCRECEPTORSAT";
            RazonSocialReceptor = "RAZONSOCIALRECEPTORSAT";
            FechaFacturacion = "FECHAFACTURACIONSAT";
            Anio = "ANIOSAT";
            Mes = "MESSAT";
            Serie = "SERIESAT";
            Folio = "FOLIOSAT";
            Subtotal = "SUBTOTALSAT";
            Iva = "IVASAT";
            Total = "TOTALSAT";
            Cancelado = "CANCELADOSAT";
        }
    }
}
