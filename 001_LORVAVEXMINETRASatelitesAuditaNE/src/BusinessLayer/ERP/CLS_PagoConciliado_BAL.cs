/*
 * Defines the PagoConciliado book and registers, through CLS_Libros, the reports and stored
 * procedures that match ERP payments (PAGOSERP) against the related documents of SAT payment
 * complements. usp_AUDITANET_CONCILIA_PAGOS writes the PAGOCONCILIADO rows that the reports and
 * usp_AUDITANET_GET_PAGOCONCILIADO read later. Two reports execute procedures created in
 * CLS_PagosERP_BAL, so those procedures must exist in the database before the reports run. Every
 * query keeps only rows with NUM_DOC > 0.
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
    /// Libro PagoConciliado: conciliación de pagos del ERP con los complementos de pago del SAT, sus reportes y procedimientos.
    /// </summary>
    public class CLS_PagoConciliado_BAL
    {
        public const string BookName = "PagoConciliado";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // ESTATUS receives 'CONCILIADO' or 'DIFERENCIA' from the conciliation procedure. The
            // name literal must stay equal to BookName.
            return CLS_Libros.Libro(AssemblyName, "PagoConciliado", "Pagos conciliados", "TEXTO:UUID:40", "NUMERO:IDPAGOERP:18", "TEXTO:OPERACIONIDSAT:40", "NUMERO:MONTO:18", "FECHA:FECHACONCILIACION:10", "TEXTO:ESTATUS:20");
        }

        public int GetOrCreateReportPagosERPConciliados()
        {
            try
            {
                // Casting FECHACONCILIACION to DATE drops the time part, so a row stamped late on
                // the final day still falls inside the BETWEEN range.
                return CLS_Libros.Reporte("AuditaNET_PagosERPConciliados", "Pagos del ERP conciliados", "SELECT * FROM PAGOCONCILIADO WHERE NUM_DOC > 0 AND CAST(FECHACONCILIACION AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL", CLS_Libros.Pregunta("@FECHA_INICIAL", "Fecha inicial", "FECHA"), CLS_Libros.Pregunta("@FECHA_FINAL", "Fecha final", "FECHA"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateReportPagosERPConciliados: {0}", ex.Message));
            }
        }

        public int GetOrCreateReportPagosERPNoEmitidos()
        {
            try
            {
                // Executes usp_AUDITANET_PAGOSERP_NOEMITIDOS, which
                // CLS_PagosERP_BAL.VerifyStoredProcedurePagosERPNoEmitidos creates. The arguments
                // are positional, so their order must match that procedure's parameter list.
                return CLS_Libros.Reporte("AuditaNET_PagosERPNoEmitidos", "Pagos del ERP sin complemento emitido", "EXEC [dbo].[usp_AUDITANET_PAGOSERP_NOEMITIDOS] @FECHA_INICIAL, @FECHA_FINAL", CLS_Libros.Pregunta("@FECHA_INICIAL", "Fecha inicial", "FECHA"), CLS_Libros.Pregunta("@FECHA_FINAL", "Fecha final", "FECHA"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateReportPagosERPNoEmitidos: {0}", ex.Message));
            }
        }

        public int GetOrCreateReportPagosERPEstatusRFC()
        {
            try
            {
                // The LEFT JOIN keeps ERP payments that have no conciliation row. These group
                // under a NULL ESTATUS, so each RFC shows its unmatched payments next to its
                // CONCILIADO and DIFERENCIA ones.
                return CLS_Libros.Reporte("AuditaNET_PagosERPEstatusRFC", "Pagos del ERP por RFC y estatus", "SELECT E.RFC, C.ESTATUS, COUNT(*) PAGOS, SUM(E.MONTO) MONTO FROM PAGOSERP E LEFT JOIN PAGOCONCILIADO C ON C.IDPAGOERP = E.NUM_DOC AND C.NUM_DOC > 0 WHERE E.NUM_DOC > 0 AND CAST(E.FECHAPAGO AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL GROUP BY E.RFC, C.ESTATUS", CLS_Libros.Pregunta("@FECHA_INICIAL", "Fecha inicial", "FECHA"), CLS_Libros.Pregunta("@FECHA_FINAL", "Fecha final", "FECHA"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateReportPagosERPEstatusRFC: {0}", ex.Message));
            }
        }

        public int GetOrCreateReportFacturasERPNoEmitidosComplementarios()
        {
            try
            {
                // Executes usp_AUDITANET_FACTURAS_SINCOMPLEMENTO, which
                // CLS_PagosERP_BAL.VerifyStoredProcedureFacturasNoEmitidosComplementarios creates.
                // The dates filter on the invoice date inside that procedure, not on a payment
                // date.
                return CLS_Libros.Reporte("AuditaNET_FacturasERPNoEmitidosComplementarios", "Facturas PPD sin complemento de pago", "EXEC [dbo].[usp_AUDITANET_FACTURAS_SINCOMPLEMENTO] @FECHA_INICIAL, @FECHA_FINAL", CLS_Libros.Pregunta("@FECHA_INICIAL", "Fecha inicial", "FECHA"), CLS_Libros.Pregunta("@FECHA_FINAL", "Fecha final", "FECHA"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateReportFacturasERPNoEmitidosComplementarios: {0}", ex.Message));
            }
        }

        /// <summary>Concilia los pagos del ERP del periodo con los documentos pagados del SAT.</summary>
        public void VerifyStoredProcedureConciliacionPagosSAT()
        {
            try
            {
                // New NUM_DOC values continue after the current maximum, numbered in ERP NUM_DOC
                // order: with a maximum of 10 and three matches they become 11, 12 and 13, and an
                // empty table starts at 1 through ISNULL. A SAT paid amount equal to the ERP
                // amount gives 'CONCILIADO'; any difference gives 'DIFERENCIA'. NOT EXISTS skips
                // ERP payments that already have a row, so rerunning a period adds only new ones.
                // Each ERP–SAT pair joined on the UUID inserts one row.
                CLS_Libros.Procedimiento("usp_AUDITANET_CONCILIA_PAGOS", "@FECHA_INICIAL DATETIME, @FECHA_FINAL DATETIME", "INSERT INTO PAGOCONCILIADO (NUM_DOC, UUID, IDPAGOERP, OPERACIONIDSAT, MONTO, FECHACONCILIACION, ESTATUS) SELECT (SELECT ISNULL(MAX(NUM_DOC), 0) FROM PAGOCONCILIADO) + ROW_NUMBER() OVER (ORDER BY E.NUM_DOC), E.UUID, E.NUM_DOC, D.OPERACIONIDSAT, D.IMPPAGADOSAT, GETDATE(), CASE WHEN D.IMPPAGADOSAT = E.MONTO THEN 'CONCILIADO' ELSE 'DIFERENCIA' END FROM PAGOSERP E INNER JOIN COMPLEMENTOSPAGOSDOCTORELACIONADOSAT D ON D.IDDOCUMENTOSAT = E.UUID AND D.NUM_DOC > 0 WHERE E.NUM_DOC > 0 AND CAST(E.FECHAPAGO AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL AND NOT EXISTS (SELECT 1 FROM PAGOCONCILIADO C WHERE C.IDPAGOERP = E.NUM_DOC AND C.NUM_DOC > 0)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedureConciliacionPagosSAT: {0}", ex.Message));
            }
        }

        /// <summary>Parcialidades pagadas de una factura.</summary>
        public void VerifyStoredProcedureConciliacionPagosParcialidadSAT()
        {
            try
            {
                // Rows are ordered by installment number and give the previous balance, the paid
                // amount and the remaining balance of each installment.
                CLS_Libros.Procedimiento("usp_AUDITANET_CONCILIA_PARCIALIDADES", "@UUID NVARCHAR(40)", "SELECT D.NUMPARCIALIDADSAT, D.IMPSALDOANTSAT, D.IMPPAGADOSAT, D.IMPSALDOINSOLUTOSAT FROM COMPLEMENTOSPAGOSDOCTORELACIONADOSAT D WHERE D.IDDOCUMENTOSAT = @UUID AND D.NUM_DOC > 0 ORDER BY D.NUMPARCIALIDADSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedureConciliacionPagosParcialidadSAT: {0}", ex.Message));
            }
        }

        /// <summary>Conciliación de una factura.</summary>
        public void verifyDefaultStoredProcedures()
        {
            try
            {
                // Returns every live conciliation row of the UUID, so an invoice with several rows
                // yields several.
                CLS_Libros.Procedimiento("usp_AUDITANET_GET_PAGOCONCILIADO", "@UUID NVARCHAR(40)", "SELECT * FROM PAGOCONCILIADO WHERE UUID = @UUID AND NUM_DOC > 0");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("verifyDefaultStoredProcedures: {0}", ex.Message));
            }
        }
    }
}
