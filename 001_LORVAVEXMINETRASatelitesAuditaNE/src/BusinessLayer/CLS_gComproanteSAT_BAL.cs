/*
 * Defines the header-and-concepts book for SAT comprobantes and the upkeep that older tables need.
 * The structure call lists the columns. AltergComprobanteENC and VerifyDetailFields add columns
 * that later versions introduced, and the index methods build lookups on them.
 * GetOrCreateDefaultFormatPrint registers a print query that joins the master GMAESTRASAT to this
 * header table. Each method wraps its work so that a failure surfaces with the method name in
 * front of the message.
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
    /// Libro gComprobanteSATENC (tablas GCOMPROBANTESATENC y GCOMPROBANTESATDET): encabezado y conceptos de los comprobantes del SAT, su formato de impresión e índices.
    /// </summary>
    public class CLS_gComproanteSAT_BAL
    {
        public const string BookName = "gComprobanteSATENC";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The first argument pairs the book name with its table name, separated by a pipe.
            // Specs with the extra "D:" prefix are the concept columns: the diesel reports read
            // CANTIDADSAT and CLAVEPRODSERVSAT from GCOMPROBANTESATDET.
            return CLS_Libros.Libro(AssemblyName, "gComprobanteSATENC|GCOMPROBANTESATENC", "Comprobantes del SAT", "NUMERO:IDGMAESTRASAT:18", "TEXTO:EMISORCALLESAT:200", "TEXTO:EMISORNOEXTERIORSAT:50", "TEXTO:EMISORCOLONIASAT:100", "TEXTO:EMISORMUNICIPIOSAT:100", "TEXTO:EMISORESTADOSAT:100", "TEXTO:EMISORPAISSAT:50", "TEXTO:RECEPTORRFCSAT:13", "TEXTO:RECEPTORRAZONSOCIALSAT:300", "TEXTO:RECEPTORCODIGOPOSTALSAT:10", "TEXTO:RECEPTORUSOCFDISAT:5", "TEXTO:REGIMENFISCAL:5", "TEXTO:REGIMENFISCALRECEPTOR:5", "TEXTO:TIPORELACIONSAT:5", "TEXTO:CFDIRELACIONADOUUIDSAT:40", "D:TEXTO:CLAVEPRODSERVSAT:20", "D:TEXTO:DESCRIPCIONSAT:1000", "D:NUMERO:CANTIDADSAT:18", "D:NUMERO:VALORUNITARIOSAT:18", "D:NUMERO:IMPORTESAT:18", "D:NUMERO:DESCUENTOSAT:18", "D:TEXTO:OBJETOIMPSAT:5");
        }

        /// <summary>Agrega los campos nuevos del encabezado.</summary>
        public void AltergComprobanteENC()
        {
            try
            {
                // These three columns also appear in the structure above. Adding them here brings
                // tables created before they existed into line, and the CFDI-related index below
                // names two of them.
                CLS_Libros.AgregaCampos(BookName, "REGIMENFISCALRECEPTOR NVARCHAR(5)", "TIPORELACIONSAT NVARCHAR(5)", "CFDIRELACIONADOUUIDSAT NVARCHAR(40)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AltergComprobanteENC: {0}", ex.Message));
            }
        }

        public int GetOrCreateDefaultFormatPrint()
        {
            try
            {
                // Joins each master row to its header through IDGMAESTRASAT = GM.NUM_DOC and skips
                // header rows whose NUM_DOC is not above zero. The single numeric @NUM_DOC
                // question, labelled "Registro", selects one master record.
                return CLS_Libros.Reporte("Formato_gComprobanteSAT", "Formato de impresión de comprobantes del SAT",
                    "SELECT GM.*, C.* FROM GMAESTRASAT GM INNER JOIN GCOMPROBANTESATENC C ON C.IDGMAESTRASAT = GM.NUM_DOC AND C.NUM_DOC > 0 WHERE GM.NUM_DOC = @NUM_DOC", CLS_Libros.Pregunta("@NUM_DOC", "Registro", "NUMERO"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultFormatPrint: {0}", ex.Message));
            }
        }

        public void CreateIdgMaestraIndex()
        {
            try
            {
                // Indexes the column that the print format and the diesel reports use to join
                // headers back to the master.
                CLS_Libros.CreaIndice(BookName, "IX_GCOMPROBANTESATENC_IDGMAESTRASAT", "IDGMAESTRASAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateIdgMaestraIndex: {0}", ex.Message));
            }
        }

        public void CreateIndexComprobanteCFDIRelacionado()
        {
            try
            {
                // Both columns are among those AltergComprobanteENC adds, so on an older table
                // that method has to run before this index can name them.
                CLS_Libros.CreaIndice(BookName, "IX_GCOMPROBANTESATENC_CFDIRELACIONADO", "CFDIRELACIONADOUUIDSAT", "TIPORELACIONSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateIndexComprobanteCFDIRelacionado: {0}", ex.Message));
            }
        }

        /// <summary>Agrega a los conceptos el campo ObjetoImp (CFDI 4.0).</summary>
        public void VerifyDetailFields()
        {
            try
            {
                // Looks up the detail table's name from the book rather than writing it out, so
                // the ALTER below targets whatever table the book maps to.
                string detail = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA().GetDetailTableName(BookName);
                // COL_LENGTH returns NULL when the column is absent, so the ALTER runs only once
                // and repeat calls do nothing. The new column is nullable, so existing concept
                // rows get NULL.
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery($"IF COL_LENGTH(N'{detail}', N'OBJETOIMPSAT') IS NULL ALTER TABLE [{detail}] ADD OBJETOIMPSAT NVARCHAR(5) NULL", CLS_Libros.ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyDetailFields: {0}", ex.Message));
            }
        }
    }
}
