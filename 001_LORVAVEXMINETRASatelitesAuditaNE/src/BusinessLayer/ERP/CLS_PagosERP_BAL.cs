/*
 * Defines the PagosERP book of payments recorded in the ERP. It registers, through
 * CLS_Libros.Procedimiento, stored procedures that query PAGOSERP alone or against
 * COMPLEMENTOSPAGOSDOCTORELACIONADOSAT, COMPLEMENTOSPAGOSPAGOSAT and GMAESTRASAT. Two of these
 * procedures are executed by reports in CLS_PagoConciliado_BAL, so their names and parameter order
 * must stay in step with those report texts. Date-range procedures compare only the date part, and
 * every query ignores rows whose NUM_DOC is not positive.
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
    /// Libro PagosERP: pagos registrados en el ERP y los procedimientos que los comparan con los complementos de pago del SAT.
    /// </summary>
    public class CLS_PagosERP_BAL
    {
        public const string BookName = "PagosERP";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // UUID links a payment to IDDOCUMENTOSAT in the SAT related-document table. ORIGEN is
            // the column the executive summary groups by.
            return CLS_Libros.Libro(AssemblyName, "PagosERP", "Pagos registrados en el ERP", "TEXTO:UUID:40", "TEXTO:RFC:13", "FECHA:FECHAPAGO:10", "NUMERO:MONTO:18", "TEXTO:MONEDA:5", "TEXTO:REFERENCIA:100", "TEXTO:ORIGEN:20");
        }

        /// <summary>Pagos del ERP entre dos fechas.</summary>
        public void VerifyDefaultStored()
        {
            try
            {
                // Both bounds are inclusive because FECHAPAGO is cast to DATE before the BETWEEN
                // comparison.
                CLS_Libros.Procedimiento("usp_AUDITANET_GET_PAGOSERP", "@FECHA_INICIAL DATETIME, @FECHA_FINAL DATETIME", "SELECT * FROM PAGOSERP WHERE NUM_DOC > 0 AND CAST(FECHAPAGO AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyDefaultStored: {0}", ex.Message));
            }
        }

        /// <summary>Pagos del ERP contra lo pagado en los complementos del SAT.</summary>
        public void VerifyStoredProcedureComparativa()
        {
            try
            {
                // The LEFT JOIN keeps ERP payments with no SAT match and leaves their MONTO_SAT
                // NULL. Otherwise the SAT paid amounts are summed: an ERP payment of 1000 against
                // installments of 400 and 600 shows MONTO_SAT 1000. Grouping by UUID and MONTO
                // merges ERP rows that share both values.
                CLS_Libros.Procedimiento("usp_AUDITANET_PAGOS_COMPARATIVA", "@FECHA_INICIAL DATETIME, @FECHA_FINAL DATETIME", "SELECT E.UUID, E.MONTO MONTO_ERP, SUM(D.IMPPAGADOSAT) MONTO_SAT FROM PAGOSERP E LEFT JOIN COMPLEMENTOSPAGOSDOCTORELACIONADOSAT D ON D.IDDOCUMENTOSAT = E.UUID AND D.NUM_DOC > 0 WHERE E.NUM_DOC > 0 AND CAST(E.FECHAPAGO AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL GROUP BY E.UUID, E.MONTO");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedureComparativa: {0}", ex.Message));
            }
        }

        /// <summary>Pagos de los complementos del SAT entre dos fechas.</summary>
        public void VerifyStoredProcedurePagosSAT()
        {
            try
            {
                // Filters on the SAT payment date rather than any ERP date, and returns every
                // column of the SAT payment rows.
                CLS_Libros.Procedimiento("usp_AUDITANET_PAGOS_SAT", "@FECHA_INICIAL DATETIME, @FECHA_FINAL DATETIME", "SELECT P.* FROM COMPLEMENTOSPAGOSPAGOSAT P WHERE P.NUM_DOC > 0 AND CAST(P.FECHAPAGOSAT AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedurePagosSAT: {0}", ex.Message));
            }
        }

        /// <summary>Pagos del ERP sin complemento de pago emitido.</summary>
        public void VerifyStoredProcedurePagosERPNoEmitidos()
        {
            try
            {
                // An ERP payment counts as not emitted when no live SAT related-document row
                // carries its UUID. The amounts are not compared.
                CLS_Libros.Procedimiento("usp_AUDITANET_PAGOSERP_NOEMITIDOS", "@FECHA_INICIAL DATETIME, @FECHA_FINAL DATETIME", "SELECT E.* FROM PAGOSERP E WHERE E.NUM_DOC > 0 AND CAST(E.FECHAPAGO AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL AND NOT EXISTS (SELECT 1 FROM COMPLEMENTOSPAGOSDOCTORELACIONADOSAT D WHERE D.IDDOCUMENTOSAT = E.UUID AND D.NUM_DOC > 0)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedurePagosERPNoEmitidos: {0}", ex.Message));
            }
        }

        /// <summary>Facturas PPD sin complemento de pago.</summary>
        public void VerifyStoredProcedureFacturasNoEmitidosComplementarios()
        {
            try
            {
                // Lists only invoices whose METODODEPAGOSAT is 'PPD', that were issued in the
                // range, and that have no live related-document row.
                CLS_Libros.Procedimiento("usp_AUDITANET_FACTURAS_SINCOMPLEMENTO", "@FECHA_INICIAL DATETIME, @FECHA_FINAL DATETIME", "SELECT GM.UUIDSAT, GM.RFCRECEPTORSAT, GM.TOTALSAT FROM GMAESTRASAT GM WHERE GM.NUM_DOC > 0 AND GM.METODODEPAGOSAT = 'PPD' AND CAST(GM.FECHAFACTURACIONSAT AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL AND NOT EXISTS (SELECT 1 FROM COMPLEMENTOSPAGOSDOCTORELACIONADOSAT D WHERE D.IDDOCUMENTOSAT = GM.UUIDSAT AND D.NUM_DOC > 0)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedureFacturasNoEmitidosComplementarios: {0}", ex.Message));
            }
        }

        /// <summary>Pagos del ERP por mes del año.</summary>
        public void VerifyStoredProcedureResumidoAnualPagos()
        {
            try
            {
                // Months with no payments are absent rather than zero. A year with payments only
                // in March returns a single row with MES 3.
                CLS_Libros.Procedimiento("usp_AUDITANET_PAGOS_RESUMENANUAL", "@ANIO INT", "SELECT MONTH(FECHAPAGO) MES, COUNT(*) PAGOS, SUM(MONTO) MONTO FROM PAGOSERP WHERE NUM_DOC > 0 AND YEAR(FECHAPAGO) = @ANIO GROUP BY MONTH(FECHAPAGO)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedureResumidoAnualPagos: {0}", ex.Message));
            }
        }

        /// <summary>Resumen ejecutivo de pagos del ERP.</summary>
        public void VerifyStoredProcedureERPPagosEjecutivo()
        {
            try
            {
                // Uses the same year filter as the monthly summary but groups by ORIGEN. Payments
                // with a NULL origin form their own group.
                CLS_Libros.Procedimiento("usp_AUDITANET_PAGOS_EJECUTIVO", "@ANIO INT", "SELECT ORIGEN, COUNT(*) PAGOS, SUM(MONTO) MONTO FROM PAGOSERP WHERE NUM_DOC > 0 AND YEAR(FECHAPAGO) = @ANIO GROUP BY ORIGEN");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedureERPPagosEjecutivo: {0}", ex.Message));
            }
        }
    }
}
