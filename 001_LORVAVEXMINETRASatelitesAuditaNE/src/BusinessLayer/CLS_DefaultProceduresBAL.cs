/*
 * Registers two stored procedures for the SAT viewer dashboards by passing each one's name,
 * parameter list and SELECT body to CLS_Libros.Procedimiento. Both read only VisoresSAT_ENC rows
 * with NUM_DOC above zero. The second also compares those totals with GMAESTRASAT.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Procedimientos predeterminados del módulo.
    /// </summary>
    public class CLS_DefaultProceduresBAL
    {


        /// <summary>Procedimientos de los tableros de los visores del SAT: monitor y comparativo contra lo descargado.</summary>
        public void CreateProceduresVisoresSAT()
        {
            try
            {
                // @EJERCICIO defaults to NULL, and the filter "@EJERCICIO IS NULL OR EJERCICIO =
                // @EJERCICIO" then keeps every year; a given year keeps only that year, still
                // split by period, direction and CFDI type.
                CLS_Libros.Procedimiento("usp_RPT_VISORES_SAT_MONITOR", "@EJERCICIO INT = NULL",
                    "SELECT EJERCICIO, PERIODO, FACTURA_DIRECCION, CFDI_TIPO, SUM(CFDI_TOTAL) CFDI, SUM(TOTAL) TOTAL FROM VisoresSAT_ENC WHERE NUM_DOC > 0 AND (@EJERCICIO IS NULL OR EJERCICIO = @EJERCICIO) GROUP BY EJERCICIO, PERIODO, FACTURA_DIRECCION, CFDI_TIPO");
                // The correlated subquery filters GMAESTRASAT by year and origin only, not by
                // period: 'Emitidas' maps to CLIENTES and any other direction to PROVEEDORES.
                CLS_Libros.Procedimiento("usp_RPT_VISORES_SAT_VERSUS", "@EJERCICIO INT",
                    "SELECT V.PERIODO, V.FACTURA_DIRECCION, SUM(V.TOTAL) TOTAL_SAT, (SELECT SUM(G.TOTALSAT) FROM GMAESTRASAT G WHERE G.NUM_DOC > 0 AND G.ANIOSAT = @EJERCICIO AND G.ORIGENSAT = CASE V.FACTURA_DIRECCION WHEN 'Emitidas' THEN 'CLIENTES' ELSE 'PROVEEDORES' END) TOTAL_AUDITANET FROM VisoresSAT_ENC V WHERE V.NUM_DOC > 0 AND V.EJERCICIO = @EJERCICIO GROUP BY V.PERIODO, V.FACTURA_DIRECCION");
            }
            catch (Exception ex)
            {
                // The wrapper keeps only the inner message, prefixed with the method name.
                throw new Exception(String.Format("CreateProceduresVisoresSAT: {0}", ex.Message));
            }
        }
    }
}
