/*
 * Models the nested ConsultaIngresoEgreso response. The path to the totals is
 * Data.Factura.SetEjercicio[].SetTipoComprobantes[].SetValores[].SetPeriodo[], which ends in
 * CLS_SetPeriodo, so reaching one period takes four list levels.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>Respuesta JSON de Bridge/ConsultaIngresoEgreso: Data.Factura con ejercicios, tipos de comprobante, valores y periodos.</summary>
    public class CLS_VisoresSATEndpointInfo
    {
        /// <summary>
        /// No list is initialized, so any level may be null; walk the path with null checks.
        /// </summary>
        public class CLS_DataInfo { public CLS_FacturaInfo Factura { get; set; } }
        public class CLS_FacturaInfo
        {
            /// <summary>
            /// Both dates are nullable, so a missing cut-off or generation date stays null.
            /// </summary>
            public DateTime? FechaCorte { get; set; }
            public DateTime? FechaGeneracion { get; set; }
            public List<CLS_SetEjercicio> SetEjercicio { get; set; }
        }
        public class CLS_SetEjercicio { public List<CLS_SetTipoComprobante> SetTipoComprobantes { get; set; } }
        public class CLS_SetTipoComprobante { public List<CLS_SetValores> SetValores { get; set; } }
        public class CLS_SetValores { public List<CLS_SetPeriodo> SetPeriodo { get; set; } }

        public CLS_DataInfo Data { get; set; }
    }
}
