/*
 * Defines the master book of comprobantes downloaded from the SAT and everything built over it. It
 * declares the columns, adds the ones that older tables lack, and registers a date-ranged payments
 * report and a stored procedure filtered by origin. It also creates indexes shaped after the
 * filters that these queries and the diesel reports apply. The header, complement and diesel books
 * all join back to this table through its NUM_DOC.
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
    /// Libro gMaestraSAT (tabla GMAESTRASAT): maestra de los comprobantes descargados del SAT, sus campos nuevos, índices, reporte de pagos y procedimiento.
    /// </summary>
    public class CLS_gMaestraSAT_BAL
    {
        public const string BookName = "gMaestraSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // XMLSAT is declared with length 0, and AltergMaestra adds that same column as
            // NVARCHAR(MAX). Dates use FECHA with length 10, and the cancelled flag uses LOGICO
            // with length 1.
            return CLS_Libros.Libro(AssemblyName, "gMaestraSAT|GMAESTRASAT", "Maestra de comprobantes del SAT", "TEXTO:UUIDSAT:40", "TEXTO:VERSIONSAT:5", "TEXTO:TIPOCOMPROBANTESAT:20", "TEXTO:ORIGENSAT:20", "TEXTO:RFCEMISORSAT:13", "TEXTO:RAZONSOCIALEMISORSAT:300", "TEXTO:RFCRECEPTORSAT:13", "TEXTO:RAZONSOCIALRECEPTORSAT:300", "FECHA:FECHAFACTURACIONSAT:10", "FECHA:FECHATIMBRADOSAT:10", "FECHA:FECHAPAGOSAT:10", "NUMERO:ANIOSAT:4", "NUMERO:MESSAT:2", "TEXTO:SERIESAT:25", "TEXTO:FOLIOSAT:40", "NUMERO:SUBTOTALSAT:18", "NUMERO:DESCUENTOSAT:18", "NUMERO:IVASAT:18", "NUMERO:TOTALSAT:18", "TEXTO:MONEDASAT:5", "NUMERO:TIPOCAMBIOSAT:18", "TEXTO:METODODEPAGOSAT:5", "TEXTO:FORMADEPAGOSAT:5", "LOGICO:CANCELADOSAT:1", "TEXTO:ESTATUSSAT:20", "TEXTO:XMLSAT:0");
        }

        /// <summary>Agrega los campos nuevos que no tenga una tabla de versiones anteriores.</summary>
        public void AltergMaestra()
        {
            try
            {
                // Adds the three newest columns for tables created from an earlier structure.
                // FECHAPAGOSAT is added as DATETIME, and XMLSAT is unbounded.
                CLS_Libros.AgregaCampos(BookName, "FECHAPAGOSAT DATETIME", "ESTATUSSAT NVARCHAR(20)", "XMLSAT NVARCHAR(MAX)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AltergMaestra: {0}", ex.Message));
            }
        }

        public int CreateReportComprobantes_de_Pago()
        {
            try
            {
                // Lists only rows whose type is exactly 'PAGO'. Casting FECHAFACTURACIONSAT to
                // DATE drops the time, so a comprobante stamped late on the final day still falls
                // inside the range, and BETWEEN includes both ends.
                return CLS_Libros.Reporte("AuditaNET_ComprobantesDePago", "Comprobantes de pago del SAT",
                    "SELECT UUIDSAT, ORIGENSAT, RFCEMISORSAT, RFCRECEPTORSAT, FECHAFACTURACIONSAT, FECHAPAGOSAT, TOTALSAT FROM GMAESTRASAT WHERE NUM_DOC > 0 AND TIPOCOMPROBANTESAT = 'PAGO' AND CAST(FECHAFACTURACIONSAT AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL",
                    CLS_Libros.Pregunta("@FECHA_INICIAL", "Fecha inicial", "FECHA"), CLS_Libros.Pregunta("@FECHA_FINAL", "Fecha final", "FECHA"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateReportComprobantes_de_Pago: {0}", ex.Message));
            }
        }

        /// <summary>Procedimiento de los comprobantes del SAT de un origen entre dos fechas.</summary>
        public void VerifyStoredProcedureComprobantesSAT()
        {
            try
            {
                // The procedure takes the two dates and an origin, and compares ORIGENSAT for
                // exact equality; the diesel reports pass 'PROVEEDORES' in the same column. It
                // applies the same date-only, inclusive range as the payments report.
                CLS_Libros.Procedimiento("usp_AUDITANET_GET_COMPROBANTESSAT", "@FECHA_INICIAL DATETIME, @FECHA_FINAL DATETIME, @ORIGEN NVARCHAR(20)",
                    "SELECT * FROM GMAESTRASAT WHERE NUM_DOC > 0 AND ORIGENSAT = @ORIGEN AND CAST(FECHAFACTURACIONSAT AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedureComprobantesSAT: {0}", ex.Message));
            }
        }

        public void CreateAnioMesOrigenIndex()
        {
            try
            {
                // The three columns are passed as one comma-separated string. Their order matches
                // the filters in the diesel reports, which fix ORIGENSAT and ANIOSAT, and also
                // MESSAT in the monthly one.
                CLS_Libros.CreaIndice(BookName, "IX_GMAESTRASAT_ANIO_MES_ORIGEN", "ANIOSAT, MESSAT, ORIGENSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateAnioMesOrigenIndex: {0}", ex.Message));
            }
        }

        public void CreateResumenAnualIndex()
        {
            try
            {
                // The second list names the amount columns, beside the year, origin and type key
                // given first.
                CLS_Libros.CreaIndice(BookName, "IX_GMAESTRASAT_RESUMENANUAL", "ANIOSAT, ORIGENSAT, TIPOCOMPROBANTESAT", "SUBTOTALSAT, DESCUENTOSAT, IVASAT, TOTALSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateResumenAnualIndex: {0}", ex.Message));
            }
        }

        public void CreateComprobantesImportadosIndex()
        {
            try
            {
                // Leads with the invoice date and origin, the two filters of the stored procedure,
                // and lists the identity columns and the total in the second argument.
                CLS_Libros.CreaIndice(BookName, "IX_GMAESTRASAT_IMPORTADOS", "FECHAFACTURACIONSAT, ORIGENSAT", "UUIDSAT, RFCEMISORSAT, RFCRECEPTORSAT, TOTALSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateComprobantesImportadosIndex: {0}", ex.Message));
            }
        }

        public void CreateComprobantesConPagoIndex()
        {
            try
            {
                // Leads with the comprobante type, matching the 'PAGO' filter of the payments
                // report, followed by the payment date.
                CLS_Libros.CreaIndice(BookName, "IX_GMAESTRASAT_CONPAGO", "TIPOCOMPROBANTESAT, FECHAPAGOSAT", "UUIDSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateComprobantesConPagoIndex: {0}", ex.Message));
            }
        }
    }
}
