/*
 * Declares the gRecibosSAT book, with header columns plus detail columns marked by a "D:" prefix.
 * On top of it, it registers a print format, a date-range report, a stored procedure and two
 * indexes. The report and the procedure read table GRECIBOSSAT, the name after the pipe in the
 * book declaration. The report joins receipts to GMAESTRASAT through IDGMAESTRASAT = NUM_DOC. Each
 * method hands its pieces to CLS_Libros and rethrows failures prefixed with its name.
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
    /// Libro gRecibosSAT (tablas GRECIBOSSAT y GRECIBOSSATDET): recibos de nómina descargados del SAT con percepciones y deducciones.
    /// </summary>
    public class CLS_ReciboSAT_BAL
    {
        /// <summary>
        /// The index methods pass this constant, so it must name the same book as the
        /// pipe-separated literal.
        /// </summary>
        public const string BookName = "gRecibosSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Entries starting with "D:" declare detail columns, and the detail repeats
            // IDGMAESTRASAT; header dates are FECHA columns of size 10.
            return CLS_Libros.Libro(AssemblyName, "gRecibosSAT|GRECIBOSSAT", "Recibos de nómina del SAT", "NUMERO:IDGMAESTRASAT:18", "TEXTO:CLAVENOMINASAT:20", "FECHA:FECHAPAGOSAT:10", "FECHA:FECHAINICIALPAGOSAT:10", "FECHA:FECHAFINALPAGOSAT:10", "NUMERO:NUMDIASPAGADOSSAT:10", "NUMERO:TOTALPERCEPCIONESSAT:18", "NUMERO:TOTALDEDUCCIONESSAT:18", "D:NUMERO:IDGMAESTRASAT:18", "D:TEXTO:CLASESAT:20", "D:TEXTO:TIPOSAT:5", "D:TEXTO:CLAVESAT:20", "D:TEXTO:CONCEPTOSAT:200", "D:NUMERO:IMPORTEGRAVADOSAT:18", "D:NUMERO:IMPORTEEXENTOSAT:18");
        }

        public int GetOrCreateDefaultFormatPrint()
        {
            try
            {
                // The @IDGMAESTRASAT name in the EXEC text must match the one declared through
                // Pregunta, which asks for a NUMERO value labelled Comprobante.
                return CLS_Libros.Reporte("Formato_gReciboSAT", "Formato de impresión de recibos de nómina del SAT", "EXEC [dbo].[RPT_USP_GetReciboAuditaNET] @IDGMAESTRASAT", CLS_Libros.Pregunta("@IDGMAESTRASAT", "Comprobante", "NUMERO"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultFormatPrint: {0}", ex.Message));
            }
        }

        public int GetOrCreateReportReporteNominasImportadasSAT()
        {
            try
            {
                // This key is the report that the CLS_EmployeeSAT_BAL buttons open. Casting
                // FECHAPAGOSAT to DATE drops the time, and BETWEEN includes both ends, so a
                // payment made late on the final date is still listed.
                return CLS_Libros.Reporte("AuditaNET_NominasImportadasSAT", "Recibos de nómina importados del SAT",
                    "SELECT GM.UUIDSAT, GM.RFCRECEPTORSAT, GM.RAZONSOCIALRECEPTORSAT, R.FECHAPAGOSAT, R.TOTALPERCEPCIONESSAT, R.TOTALDEDUCCIONESSAT FROM GMAESTRASAT GM INNER JOIN GRECIBOSSAT R ON R.IDGMAESTRASAT = GM.NUM_DOC AND R.NUM_DOC > 0 WHERE GM.NUM_DOC > 0 AND CAST(R.FECHAPAGOSAT AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL",
                    CLS_Libros.Pregunta("@FECHA_INICIAL", "Fecha inicial", "FECHA"), CLS_Libros.Pregunta("@FECHA_FINAL", "Fecha final", "FECHA"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateReportReporteNominasImportadasSAT: {0}", ex.Message));
            }
        }

        /// <summary>Procedimiento de los recibos pagados entre dos fechas.</summary>
        public void VerifyDefaultStored()
        {
            try
            {
                // Uses the same date filter as the report but takes DATETIME parameters. SELECT *
                // returns every GRECIBOSSAT column, so columns added to the book appear in its
                // result.
                CLS_Libros.Procedimiento("usp_AUDITANET_GET_RECIBOS", "@FECHA_INICIAL DATETIME, @FECHA_FINAL DATETIME",
                    "SELECT * FROM GRECIBOSSAT WHERE NUM_DOC > 0 AND CAST(FECHAPAGOSAT AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyDefaultStored: {0}", ex.Message));
            }
        }

        public void CreateIdComprobanteIndex()
        {
            try
            {
                // Indexes IDGMAESTRASAT, the column the report's join to GMAESTRASAT uses.
                CLS_Libros.CreaIndice(BookName, "IX_GRECIBOSSAT_IDGMAESTRASAT", "IDGMAESTRASAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateIdComprobanteIndex: {0}", ex.Message));
            }
        }

        public void CreateClaveNominaIndex()
        {
            try
            {
                // Indexes CLAVENOMINASAT under the name IX_GRECIBOSSAT_CLAVENOMINA.
                CLS_Libros.CreaIndice(BookName, "IX_GRECIBOSSAT_CLAVENOMINA", "CLAVENOMINASAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateClaveNominaIndex: {0}", ex.Message));
            }
        }
    }
}
