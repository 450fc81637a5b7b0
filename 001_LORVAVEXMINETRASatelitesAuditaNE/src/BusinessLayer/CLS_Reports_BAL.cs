/*
 * Provisions SQL Server stored procedures and registers report definitions. The constructor reads
 * a global connection string. The existence check and VerifyDefaultProcedures use it to run raw
 * SQL: each embedded procedure script gets its table-name placeholders swapped for names resolved
 * through CLS_MAESTRA, then runs as CREATE, or as ALTER when an object of that name already
 * exists. Each get-or-create method looks up a report by a fixed name, refills its fields and
 * prompt list, and saves it only while its ActualizarPorChk flag is set; three of them also save
 * an embedded layout file. Each returns the resulting report Id.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Web Service Report reports business layer
    /// </summary>
    public partial class CLS_Reports_BAL
    {
        #region Private Variabls

        //Reports global instance
        private Guardata.Core.BusinessLayer.CLS_ReportsBAL ReportsGBAL = null;

        #endregion

        #region Rerpots Variables
        //Stored Procedure name to truncate table
        public const string TruncateTableSpName = "usp_TruncateTable";


        /// <summary>
        /// These const strings are compiled into every assembly that reads them, so an assembly
        /// that references one only sees a changed value after it is rebuilt.
        /// </summary>
        public const string UpdatePaymentIdReportName = "AuditaNet_ActualizarIdPago";
        public const string ResumenMensualCanceladosReportName = "AuditaNET_ResumenMensualCancelados";
        public const string ReportAnalisisDescargado = "ANALISIS_DESCARGADO_MAESTRA";

        public const string ReportDashboardCFDIParcialidades = "RPT_AN_CFDI_PARCIALIDADES";
        public const string ReportDashboardUsoCFDI = "RPT_AN_USO_CFDI_COMMON";
        public const string ReportDashboardClaveProdServ = "RPT_AN_CLAVEPRODUCTOSERVICIO";
        public const string ReportDashboardERPvsAuditaNET = "RPT_AN_PAGOSERPVSAUDITANET";
        public const string ProcedureTipoRelCommonMain = "PROC_AN_TIPO_RELA_MAIN_COMMON";
        public const string ProcedureTipoRelCommonDet = "PROC_AN_TIPO_RELA_DET_COMMON";
        public const string ReportSubsetTipoRelClienteMain = "RPT_AN_TIPO_RELA_MAIN_CLIENTE";
        public const string ReportSubsetTipoRelClienteDet = "RPT_AN_TIPO_RELA_DETAIL_CLIENTE";
        public const string ReportSubsetTipoRelProveedorMain = "RPT_AN_TIPO_RELA_MAIN_PROVEEDOR";
        public const string ReportSubsetTipoRelProveedorDet = "RPT_AN_TIPO_RELA_DETAIL_PROVEEDOR";

        public const string ReportDashboardMetaSAT = "RPT_GMETADATOS_SAT";
        public const string ReportDashboardVentasCompras = "RPT_VENTAS_COMPRAS_CLAVEPRODSERV";
        public const string ReportDashboardVentasComprasEdos8020 = "RPT_VENTAS_COMPRAS_SUMMARY_ESTADOS_80_20";
        public const string ReportDashboardVentasComprasRFC8020 = "RPT_VENTAS_COMPRAS_SUMMARY_RFC_80_20";
        public const string ReportDashboardVentasComprasDescripcion8020 = "RPT_VENTAS_COMPRAS_SUMMARY_DESCRIPCION_80_20";

        public const string ReportCFDINoHasRegimenFiscal = "RPT_CFDI_NO_HAS_REGIMEN_FISCAL";

        /// <summary>
        /// The IVA names come as a per-month summary and a per-tax detail, each with a _GROUPING
        /// counterpart, plus CFDI-level detail and structure entries.
        /// </summary>
        public const string ReportNameIVAMaster = "GET_IVA_CALCULO_MASTER";
        public const string ReportNameIVASummaryPerMonth = "GET_IVA_CALCULO_RESUMEN_MENSUAL";
        public const string ReportNameIVADetailPerTaxes = "GET_IVA_CALCULO_DETALLE_IMPUESTOS";
        public const string ReportNameIVASummaryPerMonthGrouped = "GET_IVA_CALCULO_RESUMEN_MENSUAL_GROUPING";
        public const string ReportNameIVADetailPerTaxesGrouped = "GET_IVA_CALCULO_DETALLE_IMPUESTOS_GROUPING";
        public const string ReportNameIVADetailPerCFDI = "GET_IVA_CALCULO_DETALLE_CFDI";
        public const string ReportIVADetailCFDIStructure = "GET_IVA_CFDI_STRUCTURE";
        public const string BusquedaAvanzadaComprobantesImportadosSAT = "BusquedaAvanzadaComprobantesImportadosSAT";
        /// <summary>
        /// The value of this constant carries an extra suffix that its field name lacks, so refer
        /// to it by the constant rather than rebuilding the string from the field name.
        /// </summary>
        public const string BusquedaAvanzadaComprobantesImportados = "BusquedaAvanzadaComprobantesImportadosSATGuardata";
        
        public const string GetImpuestosLocales = "GET_IMPUESTOS_LOCALES";
        public const string GetImpuestosSAT = "GET_IMPUESTOS_SAT";

        /// <summary>
        /// These six constants form three pairs, and the two members of a pair differ only by the
        /// trailing SAT in both field name and value.
        /// </summary>
        public const string BusquedaAvanzadaMejoradaComprobantesImportadosSAT = "BusquedaAvanzadaMejoradaComprobantesImportadosSAT";
        public const string BusquedaAvanzadaMejoradaComprobantesImportados = "BusquedaAvanzadaMejoradaComprobantesImportados";
        public const string ResumenBusquedaAvanzadaMejoradaSAT = "ResumenBusquedaAvanzadaMejoradaSAT";
        public const string ResumenBusquedaAvanzadaMejorada = "ResumenBusquedaAvanzadaMejorada";
        public const string AutoayudaBusquedaAvanzadaMejoradaSAT = "AutoayudaBusquedaAvanzadaMejoradaSAT";
        public const string AutoayudaBusquedaAvanzadaMejorada = "AutoayudaBusquedaAvanzadaMejorada";
        #endregion

        /// <summary>
        /// Reports business layer default constructor
        /// </summary>
        public CLS_Reports_BAL()
        {
            #region Set Global connection string

            // The connection string is read once here from global configuration. Because the
            // property has a public setter, a caller can point one instance at another database
            // after construction, and the raw-SQL methods below follow it. The report and
            // file-attach business objects in the get-or-create methods are built without this
            // value, so changing it does not affect them.
            this.ConnectionString = PROCNASA.GLOBAL.CONFIG.SystemConnectionString;

            #endregion


            // Each instance builds its own ReportsGBAL, and nothing in this class shares it
            // between instances.
            this.ReportsGBAL = new Guardata.Core.BusinessLayer.CLS_ReportsBAL();
        }

        #region Public Properties

        /// <summary>
        /// Connection string
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Indy if requested store exists or not
        /// </summary>
        /// <param name="StoredName">Stored name</param>
        /// <returns>True if exists, False if not eixts</returns>
        private bool verifyIfStoredExists(string StoredName)
        {

            // The query tests sysobjects by name alone, so an object of any type with that name,
            // such as a table, view or function, counts as existing.
            try
            {
                System.Text.StringBuilder SqlQuery = new System.Text.StringBuilder();

                // A null name becomes an empty string, and single quotes are doubled so the name
                // stays inside the literal: a name ab'c is sent as 'ab''c'.
                SqlQuery.AppendLine("IF EXISTS (SELECT * FROM sysobjects WHERE name='" + (StoredName ?? "").Replace("'", "''") + "') BEGIN");

                // Both branches return a single scalar, 1 or 0, so the whole batch always produces
                // exactly one value.
                SqlQuery.AppendLine("SELECT 1");

                SqlQuery.AppendLine("END");
                SqlQuery.AppendLine("ELSE BEGIN");

                SqlQuery.AppendLine("SELECT 0");

                SqlQuery.AppendLine("END");

                // The scalar is an int, so Convert.ToBoolean maps 1 to true and 0 to false.
                return System.Convert.ToBoolean(
                                                PROCNASA.DataAccess.SqlHelper.ExecuteScalar(SqlQuery.ToString(),
                                                                                            this.ConnectionString)
                                                );
            }
            catch (System.Exception e)
            {
                // Any failure while building or running the query reaches the caller as a plain
                // System.Exception that carries only the original message, without the original
                // exception type, stack or inner exception.
                throw new System.Exception(e.Message);
            }
        }

        /// <summary>
        /// Verifiy if already set default procedures, if no, create them.
        /// </summary>
        public void VerifyDefaultProcedures()
        {

            // Logical table keys are resolved here to physical names through CLS_MAESTRA. The
            // resolved names are then spliced into the scripts below by plain text replacement.
            CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraData = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();

            System.String dbCOMPROBANTEENC = maestraData.GetHeaderTableName("gComprobanteSATENC");
            System.String dbCOMPROBANTEDET = maestraData.GetDetailTableName("gComprobanteSATENC");
            System.String dbPAGDOCRELSAT = maestraData.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
            System.String dbPAGPAGSAT = maestraData.GetHeaderTableName("ComplementosPagosPagoSAT");
            System.String dbMAESTRASAT = maestraData.GetHeaderTableName("gMaestraSAT");
            System.String dbMAESTRASAP = maestraData.GetHeaderTableName("MaestraSAP");
            System.String dbMAESTRAB2B = maestraData.GetHeaderTableName("MaestraB2B");
            System.String dbQRCode = maestraData.GetHeaderTableName("eFact_QRCode");
            System.String dbCOMEXT = maestraData.GetHeaderTableName("ComercioExteriorSAT");
            System.String dbMERC = maestraData.GetHeaderTableName("ComercioExteriorMercanciaSAT");
            System.String dbAudRetenciones = maestraData.GetHeaderTableName("Aud_ImpuestosRetenciones");
            
            System.String dbMAESTRA = maestraData.GetHeaderTableName("gMaestra");


            System.String SpObjectCreationQuery = "";


            // Every block follows the same four steps: load the script text from embedded
            // resources, replace placeholders, switch CREATE PROCEDURE to ALTER PROCEDURE if the
            // checked name exists, and execute. A second run of this method therefore sends ALTER
            // for each object the check finds.
            SpObjectCreationQuery = Properties.Resources.SP_get_Company_Info;

            // string.Replace is ordinal and case-sensitive and replaces every occurrence. The
            // switch to ALTER only happens for the exact upper-case text CREATE PROCEDURE with one
            // space; a script written as create procedure would still be sent as CREATE.
            if (this.verifyIfStoredExists("usp_AUDITANET_GET_COMPANY_INFO"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            // The steps run one after another with no transaction or catch here. An exception from
            // any script stops all later ones and leaves the earlier ones applied.
            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);


            // Same pattern with no placeholders: only the CREATE/ALTER switch is applied before
            // execution.
            SpObjectCreationQuery = Properties.Resources.SP_AUD_GETIMPUESTOSXCOMPROBANTE;

            if (this.verifyIfStoredExists("SP_AUD_GETIMPUESTOSXCOMPROBANTE"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);

            SpObjectCreationQuery = Properties.Resources.RPT_USP_GetReciboNomina;

            // The existence check here uses RPT_USP_GetReciboAuditaNET, which differs from the
            // resource name RPT_USP_GetReciboNomina. Whether CREATE or ALTER is sent therefore
            // depends on an object with the former name.
            if (this.verifyIfStoredExists("RPT_USP_GetReciboAuditaNET"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);


            SpObjectCreationQuery = Properties.Resources.RPT_USP_GetPercepcionesAuditaNET;

            if (this.verifyIfStoredExists("RPT_USP_GetPercepcionesAuditaNET"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);


            SpObjectCreationQuery = Properties.Resources.RPT_USP_GetDeduccionesAuditaNET;

            if (this.verifyIfStoredExists("RPT_USP_GetDeduccionesAuditaNET"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);

            // Every occurrence of the token dbQRCode in the script is replaced with the resolved
            // table name. Because Replace matches anywhere, the token is also rewritten when it
            // appears inside a longer identifier.
            SpObjectCreationQuery = Properties.Resources.SP_GetQRCode.Replace("dbQRCode", dbQRCode);

            if (this.verifyIfStoredExists("RPT_USP_GetQRCode"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);

            // Three tokens are replaced in turn. For example, if the lookups returned T1, T2 and
            // T3, every PAGDOCRELSAT becomes T1, every PAGPAGSAT becomes T2 and every gMaestraSAT
            // becomes T3.
            SpObjectCreationQuery = Properties.Resources.usp_RPT_GET_PAGOSSAT.Replace(@"PAGDOCRELSAT", dbPAGDOCRELSAT);
            SpObjectCreationQuery = SpObjectCreationQuery.Replace(@"PAGPAGSAT", dbPAGPAGSAT);
            SpObjectCreationQuery = SpObjectCreationQuery.Replace(@"gMaestraSAT", dbMAESTRASAT);

            if (this.verifyIfStoredExists("usp_RPT_GET_PAGOSSAT"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);


            SpObjectCreationQuery = Properties.Resources.usp_RPT_GET_FACTURABYPAGOSSAT.Replace(@"PAGDOCRELSAT", dbPAGDOCRELSAT);
            SpObjectCreationQuery = SpObjectCreationQuery.Replace(@"PAGPAGSAT", dbPAGPAGSAT);
            // This script's token is the upper-case GMAESTRASAT, unlike gMaestraSAT in the
            // previous block. With case-sensitive Replace, each script must contain exactly the
            // spelling its block searches for, or the token is left in the SQL unchanged.
            SpObjectCreationQuery = SpObjectCreationQuery.Replace(@"GMAESTRASAT", dbMAESTRASAT);

            if (this.verifyIfStoredExists("usp_RPT_GET_FACTURABYPAGOSSAT"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);


            // Neither dbCOMEXT nor dbMERC contains the other as text, so the order of these two
            // replacements does not change the result.
            SpObjectCreationQuery = Properties.Resources.usp_RPT_GET_COMERCIOEXTERIORSAT.Replace(@"dbCOMEXT", dbCOMEXT);
            SpObjectCreationQuery = SpObjectCreationQuery.Replace(@"dbMERC", dbMERC);

            if (this.verifyIfStoredExists("usp_RPT_GET_COMERCIOEXTERIORSAT"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);


            // The placeholder here is the short token Aud_IR, replaced by the name resolved for
            // Aud_ImpuestosRetenciones. Any other text in the script containing Aud_IR is
            // rewritten too.
            SpObjectCreationQuery = Properties.Resources.usp_RPT_AuditanetRetenciones.Replace(@"Aud_IR", dbAudRetenciones);

            if (this.verifyIfStoredExists("usp_RPT_AuditanetRetenciones"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);

            SpObjectCreationQuery = Properties.Resources.SP_BulkInsertToTables;

            // The check name is written in upper case. Whether it matches a differently cased
            // object name depends on the database collation.
            if (this.verifyIfStoredExists("SP_BULKINSERTTOTABLES"))
                SpObjectCreationQuery = SpObjectCreationQuery.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(SpObjectCreationQuery, this.ConnectionString);

        }


        /// <summary>
        /// Creates report and file attach if not exists.
        /// </summary>
        /// <returns>Report Id</returns>
        public int getOrCreateReportVentasCliente8020()
        {
            // reportId stays 0 if no save runs and the looked-up report has no positive Id.
            int reportId = 0;
            // Each @X = @X pair names the procedure parameter on the left and a placeholder on the
            // right. The placeholders carry the same names as the FilterName values added below,
            // so keep the two sides equal when renaming either.
            string reportSPName = "EXEC [DBO].[usp_AUDITANET_GET_VENTAS_POR_CLIENTE] @FechaInicial = @FechaInicial,@FechaFinal = @FechaFinal";

            CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL ReportBAL = new CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();

            string reportName = "GetVentasCliente80-20";

            // The definition is looked up by its fixed name. A null result or a non-positive Id is
            // replaced by a fresh object, so the rest of the method always has an object to fill.
            CoreFoundation.eBook.EntityObjects.CLS_ReportInfo cls_reportInfo = ReportBAL.GetReport(reportName);
            if (cls_reportInfo == null || cls_reportInfo.Id <= 0)
            {
                cls_reportInfo = new CoreFoundation.eBook.EntityObjects.CLS_ReportInfo();
            }
            // Name, description, type and SQL text are overwritten on every call, even for an
            // existing report. They only reach storage if the save below runs.
            cls_reportInfo.Name = reportName;
            cls_reportInfo.Description = "Formato de impresion";
            cls_reportInfo.ReportType = CoreFoundation.eBook.EntityObjects.CLS_ReportInfo.eReportType.SP;
            cls_reportInfo.SQLStatement = reportSPName;

            // The prompt list is rebuilt from scratch on every call and handed to Save as a whole.
            System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo> cls_reportQuestionInfoList = new System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo>();

            #region Fecha Inicio

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_FechaInicio = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            // FilterName must equal the right-hand placeholder @FechaInicial in the EXEC text
            // above.
            cls_reportQuestionInfo_FechaInicio.FilterName = "@FechaInicial";
            cls_reportQuestionInfo_FechaInicio.FilterPrompt = "Fecha de Inicio";
            cls_reportQuestionInfo_FechaInicio.FieldType = "FECHA";
            // The start prompt is marked >= and the end prompt <=, so the pair describes an
            // inclusive range. Both are mandatory through Obligatorio.
            cls_reportQuestionInfo_FechaInicio.CompareOperator = ">=";
            cls_reportQuestionInfo_FechaInicio.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_FechaInicio);

            #endregion

            #region Fecha Final

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_FechaFinal = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_FechaFinal.FilterName = "@FechaFinal";
            cls_reportQuestionInfo_FechaFinal.FilterPrompt = "Fecha Final";
            cls_reportQuestionInfo_FechaFinal.FieldType = "FECHA";
            cls_reportQuestionInfo_FechaFinal.CompareOperator = "<=";
            cls_reportQuestionInfo_FechaFinal.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_FechaFinal);

            #endregion

            // Save runs only when ActualizarPorChk is set on the found or new object. Otherwise
            // nothing about the definition is written, and the prompt list built above is
            // discarded.
            if (cls_reportInfo.ActualizarPorChk)
                reportId = ReportBAL.Save(cls_reportInfo, cls_reportQuestionInfoList);


            // For an existing report the stored Id wins over Save's return value, while for a new
            // one Save's value is kept. Example: a found report with Id 42 returns 42 whatever
            // Save returned. A new object whose Id stays 0, with Save returning 57, returns 57.
            if (cls_reportInfo.Id > 0)
            {
                reportId = cls_reportInfo.Id;
            }

            // The attachment is keyed by the section "dbCONF_REPORTES" and reportId, so this block
            // must run after reportId is settled above. If reportId were still 0, the lookup and
            // the save would use IdSec 0.
            if (cls_reportInfo.ActualizarPorChk)
            {
                // The layout bytes come from embedded resources and replace any stored file
                // content each time this block runs.
                byte[] reportData = Properties.Resources.Ventas_Cliente_80_20;


                CoreFoundation.eBook.BusinessLayer.CLS_FileAttach fileAttachBAL = new CoreFoundation.eBook.BusinessLayer.CLS_FileAttach();

                // An existing attachment is reused so that its Id travels into Save. A new object
                // is created only when none is found or its Id is not positive.
                CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo fileAttachInfo = fileAttachBAL.GetFileAttach("dbCONF_REPORTES", reportId, false);

                if (fileAttachInfo == null || fileAttachInfo.Id <= 0)
                    fileAttachInfo = new CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = reportId
                    };

                // These are assigned again after the initializer so that a reused attachment also
                // points at this section and report Id.
                fileAttachInfo.ProgramSec = "dbCONF_REPORTES";
                fileAttachInfo.IdSec = reportId;
                // AttachDate records local time from DateTime.Now, not UTC.
                fileAttachInfo.AttachDate = System.DateTime.Now;
                fileAttachInfo.FileName = "Ventas_Cliente_80_20.rpt";
                fileAttachInfo.FileData = reportData;

                // Save's result, if it has one, is not used, and reportId is returned unchanged.
                fileAttachBAL.Save(fileAttachInfo);
            }

            // The result is either Save's return value, the stored Id, or 0 when neither applied.
            return reportId;
        }

        /// <summary>
        /// Creates report and file attach if not exists.
        /// </summary>
        /// <returns>Report Id</returns>
        public int getOrCreateReportComprasProveedor8020()
        {
            int reportId = 0;
            // Same flow as getOrCreateReportVentasCliente8020, with a different procedure, report
            // name, layout resource and file name. The same two mandatory date prompts are used.
            string reportSPName = "EXEC [DBO].[usp_AUDITANET_GET_COMPRAS_POR_PROVEEDOR] @FechaInicial = @FechaInicial,@FechaFinal = @FechaFinal";

            CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL ReportBAL = new CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();

            string reportName = "GetComprasProveedor80-20";

            CoreFoundation.eBook.EntityObjects.CLS_ReportInfo cls_reportInfo = ReportBAL.GetReport(reportName);
            if (cls_reportInfo == null || cls_reportInfo.Id <= 0)
            {
                cls_reportInfo = new CoreFoundation.eBook.EntityObjects.CLS_ReportInfo();
            }
            cls_reportInfo.Name = reportName;
            cls_reportInfo.Description = "Formato de impresion";
            cls_reportInfo.ReportType = CoreFoundation.eBook.EntityObjects.CLS_ReportInfo.eReportType.SP;
            cls_reportInfo.SQLStatement = reportSPName;

            System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo> cls_reportQuestionInfoList = new System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo>();

            #region Fecha Inicio

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_FechaInicio = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_FechaInicio.FilterName = "@FechaInicial";
            cls_reportQuestionInfo_FechaInicio.FilterPrompt = "Fecha de Inicio";
            cls_reportQuestionInfo_FechaInicio.FieldType = "FECHA";
            cls_reportQuestionInfo_FechaInicio.CompareOperator = ">=";
            cls_reportQuestionInfo_FechaInicio.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_FechaInicio);

            #endregion

            #region Fecha Final

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_FechaFinal = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_FechaFinal.FilterName = "@FechaFinal";
            cls_reportQuestionInfo_FechaFinal.FilterPrompt = "Fecha Final";
            cls_reportQuestionInfo_FechaFinal.FieldType = "FECHA";
            cls_reportQuestionInfo_FechaFinal.CompareOperator = "<=";
            cls_reportQuestionInfo_FechaFinal.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_FechaFinal);

            #endregion

            // As in the sales version, the definition is only written while ActualizarPorChk is
            // set.
            if (cls_reportInfo.ActualizarPorChk)
                reportId = ReportBAL.Save(cls_reportInfo, cls_reportQuestionInfoList);


            // A positive stored Id overrides Save's return value, as in the sales version.
            if (cls_reportInfo.Id > 0)
            {
                reportId = cls_reportInfo.Id;
            }

            if (cls_reportInfo.ActualizarPorChk)
            {
                // The supplier layout bytes are embedded and overwrite the stored file content on
                // each save.
                byte[] reportData = Properties.Resources.Compras_Proveedores_80_20;


                CoreFoundation.eBook.BusinessLayer.CLS_FileAttach fileAttachBAL = new CoreFoundation.eBook.BusinessLayer.CLS_FileAttach();

                CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo fileAttachInfo = fileAttachBAL.GetFileAttach("dbCONF_REPORTES", reportId, false);

                if (fileAttachInfo == null || fileAttachInfo.Id <= 0)
                    fileAttachInfo = new CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = reportId
                    };

                fileAttachInfo.ProgramSec = "dbCONF_REPORTES";
                fileAttachInfo.IdSec = reportId;
                fileAttachInfo.AttachDate = System.DateTime.Now;
                // The file name stored for the attachment matches the layout resource used above.
                fileAttachInfo.FileName = "Compras_Proveedores_80_20.rpt";
                fileAttachInfo.FileData = reportData;

                fileAttachBAL.Save(fileAttachInfo);
            }

            return reportId;
        }

        /// <summary>
        /// Creates report and file attach if not exists.
        /// </summary>
        /// <returns>Report Id</returns>
        public int getOrCreateReportVentasTotales()
        {
            int reportId = 0;
            // This report takes a single @ANIO parameter, prompted as a mandatory NUMERO field
            // compared with =.
            string reportSPName = "EXEC [DBO].[usp_AUDITANET_GET_VENTAS_TOTALES] @ANIO = @ANIO";

            CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL ReportBAL = new CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();

            string reportName = "GetVentasAnual";

            CoreFoundation.eBook.EntityObjects.CLS_ReportInfo cls_reportInfo = ReportBAL.GetReport(reportName);
            // A missing or non-positive report is replaced by a new object before its fields are
            // filled.
            if (cls_reportInfo == null || cls_reportInfo.Id <= 0)
                cls_reportInfo = new CoreFoundation.eBook.EntityObjects.CLS_ReportInfo();
            
            cls_reportInfo.Name = reportName;
            cls_reportInfo.Description = "Formato de impresion";
            cls_reportInfo.ReportType = CoreFoundation.eBook.EntityObjects.CLS_ReportInfo.eReportType.SP;
            cls_reportInfo.SQLStatement = reportSPName;

            System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo> cls_reportQuestionInfoList = new System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo>();

            #region Año

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Anio = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Anio.FilterName = "@ANIO";
            cls_reportQuestionInfo_Anio.FilterPrompt = "Año";
            cls_reportQuestionInfo_Anio.FieldType = "NUMERO";
            cls_reportQuestionInfo_Anio.CompareOperator = "=";
            cls_reportQuestionInfo_Anio.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Anio);

            #endregion

            // Save runs only while ActualizarPorChk is set; the prompt list is otherwise unused.
            if (cls_reportInfo.ActualizarPorChk)
                reportId = ReportBAL.Save(cls_reportInfo, cls_reportQuestionInfoList);


            // A positive stored Id takes precedence over Save's return value.
            if (cls_reportInfo.Id > 0)
            {
                reportId = cls_reportInfo.Id;
            }

            if (cls_reportInfo.ActualizarPorChk)
            {
                // The embedded resource Ventas_Totales03 is saved under the different file name
                // Ventas_Totales.rpt, so the stored name does not reveal which resource produced
                // it.
                byte[] reportData = Properties.Resources.Ventas_Totales03;


                CoreFoundation.eBook.BusinessLayer.CLS_FileAttach fileAttachBAL = new CoreFoundation.eBook.BusinessLayer.CLS_FileAttach();

                CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo fileAttachInfo = fileAttachBAL.GetFileAttach("dbCONF_REPORTES", reportId, false);

                if (fileAttachInfo == null || fileAttachInfo.Id <= 0)
                    fileAttachInfo = new CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo
                    {
                        ProgramSec = "dbCONF_REPORTES",
                        IdSec = reportId
                    };

                fileAttachInfo.ProgramSec = "dbCONF_REPORTES";
                fileAttachInfo.IdSec = reportId;
                fileAttachInfo.AttachDate = System.DateTime.Now;
                fileAttachInfo.FileName = "Ventas_Totales.rpt";
                fileAttachInfo.FileData = reportData;

                fileAttachBAL.Save(fileAttachInfo);
            }

            return reportId;
        }

        /// <summary>
        /// Get Or Create Resumen Anual
        /// </summary>
        /// <returns></returns>
        public int GetOrCreateResumenAnual()
        {
            int reportId = 0;
            //Stored Procedure Name
            CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA clsMaestraData = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();

            // Here the SQL statement is the full text of an embedded script rather than a one-line
            // EXEC call. Unlike the payment variants, no placeholder is replaced in it.
            string reportSPName = Properties.Resources.scr_ResumenAnual;

            CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL ReportBAL = new CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();

            string reportName = "AuditaNet_ResumenAnual";

            // Lookup by the fixed name AuditaNet_ResumenAnual. A missing or non-positive result is
            // replaced by a fresh object.
            CoreFoundation.eBook.EntityObjects.CLS_ReportInfo cls_reportInfo = ReportBAL.GetReport(reportName);
            if (cls_reportInfo == null || cls_reportInfo.Id <= 0)
                cls_reportInfo = new CoreFoundation.eBook.EntityObjects.CLS_ReportInfo();

            cls_reportInfo.Name = reportName;
            // The description is overwritten on every call, like the other fields below.
            cls_reportInfo.Description = "Reporte resumen anual de comprobantes descargados del SAT.";
            cls_reportInfo.ReportType = CoreFoundation.eBook.EntityObjects.CLS_ReportInfo.eReportType.SP;
            cls_reportInfo.SQLStatement = reportSPName;

            System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo> cls_reportQuestionInfoList = new System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo>();

            #region Año

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Anio = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Anio.FilterName = "@ANIO";
            cls_reportQuestionInfo_Anio.FilterPrompt = "Año";
            cls_reportQuestionInfo_Anio.FieldType = "NUMERO";
            cls_reportQuestionInfo_Anio.CompareOperator = "=";
            cls_reportQuestionInfo_Anio.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Anio);

            #endregion

            #region Origen

            // Origen is a mandatory free-text prompt compared with =.
            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Origen = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Origen.FilterName = "@ORIGEN";
            cls_reportQuestionInfo_Origen.FilterPrompt = "Origen";
            cls_reportQuestionInfo_Origen.FieldType = "TEXTO";
            cls_reportQuestionInfo_Origen.CompareOperator = "=";
            cls_reportQuestionInfo_Origen.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Origen);

            #endregion

            #region Iniciales

            // Iniciales uses the CLAVE field type, unlike the NUMERO and TEXTO prompts above, and
            // is also mandatory.
            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Iniciales = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Iniciales.FilterName = "@INICIALES";
            cls_reportQuestionInfo_Iniciales.FilterPrompt = "Iniciales";
            cls_reportQuestionInfo_Iniciales.FieldType = "CLAVE";
            cls_reportQuestionInfo_Iniciales.CompareOperator = "=";
            cls_reportQuestionInfo_Iniciales.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Iniciales);

            #endregion

            // This method stores only the definition and its three prompts; it attaches no layout
            // file.
            if (cls_reportInfo.ActualizarPorChk)
                reportId = ReportBAL.Save(cls_reportInfo, cls_reportQuestionInfoList);

            // A positive stored Id wins over Save's return value, as in the methods above.
            if (cls_reportInfo.Id > 0)
                reportId = cls_reportInfo.Id;

            // Returns 0 when no save ran and the report has no positive Id.
            return reportId;
        }

        /// <summary>
        /// Get or create resumen anual pagos
        /// </summary>
        /// <returns></returns>
        public int GetOrCreateResumenAnualPagos()
        {
            int reportId = 0;
            //Stored Procedure Name
            CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA clsMaestraData = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();

            // The SQL statement is the text of an embedded script that may contain the token
            // gGeneralConfigTableName.
            string reportSPName = Properties.Resources.scr_ResumenAnualPagos;

            // The physical name for the general configuration table is resolved through
            // CLS_MAESTRA before the report text is stored.
            string gGeneralConfigTableName = clsMaestraData.GetHeaderTableName("gGeneralConfig");

            // The token is replaced only when a name came back. For a null or empty result, the
            // literal text gGeneralConfigTableName stays in the stored SQL. Example: a lookup
            // returning T9 turns every occurrence into T9.
            if (!System.String.IsNullOrEmpty(gGeneralConfigTableName))
                reportSPName = reportSPName.Replace("gGeneralConfigTableName", gGeneralConfigTableName);

            CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL ReportBAL = new CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();

            string reportName = "AuditaNet_ResumenAnualPagos";

            CoreFoundation.eBook.EntityObjects.CLS_ReportInfo cls_reportInfo = ReportBAL.GetReport(reportName);
            // A missing or non-positive report is replaced by a new object before its fields are
            // filled.
            if (cls_reportInfo == null || cls_reportInfo.Id <= 0)
                cls_reportInfo = new CoreFoundation.eBook.EntityObjects.CLS_ReportInfo();

            cls_reportInfo.Name = reportName;
            cls_reportInfo.Description = "Reporte resumen anual de Pagos descargados del SAT.";
            cls_reportInfo.ReportType = CoreFoundation.eBook.EntityObjects.CLS_ReportInfo.eReportType.SP;
            cls_reportInfo.SQLStatement = reportSPName;

            System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo> cls_reportQuestionInfoList = new System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo>();

            #region Año

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Anio = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Anio.FilterName = "@ANIO";
            cls_reportQuestionInfo_Anio.FilterPrompt = "Año";
            cls_reportQuestionInfo_Anio.FieldType = "NUMERO";
            cls_reportQuestionInfo_Anio.CompareOperator = "=";
            cls_reportQuestionInfo_Anio.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Anio);

            #endregion

            #region Origen

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Origen = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Origen.FilterName = "@ORIGEN";
            cls_reportQuestionInfo_Origen.FilterPrompt = "Origen";
            cls_reportQuestionInfo_Origen.FieldType = "TEXTO";
            cls_reportQuestionInfo_Origen.CompareOperator = "=";
            cls_reportQuestionInfo_Origen.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Origen);

            #endregion

            #region Iniciales

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Iniciales = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Iniciales.FilterName = "@INICIALES";
            cls_reportQuestionInfo_Iniciales.FilterPrompt = "Iniciales";
            cls_reportQuestionInfo_Iniciales.FieldType = "CLAVE";
            cls_reportQuestionInfo_Iniciales.CompareOperator = "=";
            cls_reportQuestionInfo_Iniciales.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Iniciales);

            #endregion

            #region FechaPago

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_FechaPago = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            // FECHAPAGO is declared with field type TEXTO rather than FECHA, so it is prompted as
            // text like Origen.
            cls_reportQuestionInfo_FechaPago.FilterName = "@FECHAPAGO";
            cls_reportQuestionInfo_FechaPago.FilterPrompt = "FechaPago";
            cls_reportQuestionInfo_FechaPago.FieldType = "TEXTO";
            cls_reportQuestionInfo_FechaPago.CompareOperator = "=";
            cls_reportQuestionInfo_FechaPago.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_FechaPago);

            #endregion

            // Only while ActualizarPorChk is set are the definition and all four prompts saved
            // together.
            if (cls_reportInfo.ActualizarPorChk)
                reportId = ReportBAL.Save(cls_reportInfo, cls_reportQuestionInfoList);

            // A positive stored Id overrides Save's return value.
            if (cls_reportInfo.Id > 0)
                reportId = cls_reportInfo.Id;

            return reportId;
        }

        /// <summary>
        /// Get or create resumen anual pagos variante 2
        /// </summary>
        /// <returns></returns>
        public int GetOrCreateResumenAnualPagos2()
        {
            int reportId = 0;
            //Stored Procedure Name
            CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA clsMaestraData = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();

            // This variant differs from GetOrCreateResumenAnualPagos only in its script resource,
            // report name and description. The placeholder substitution and the four prompts are
            // the same.
            string reportSPName = Properties.Resources.scr_ResumenAnualPagos2;
            
            string gGeneralConfigTableName = clsMaestraData.GetHeaderTableName("gGeneralConfig");

            // As in the first payment variant, an empty lookup leaves the gGeneralConfigTableName
            // token in the SQL text.
            if(!System.String.IsNullOrEmpty(gGeneralConfigTableName))
                reportSPName = reportSPName.Replace("gGeneralConfigTableName", gGeneralConfigTableName);

            CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL ReportBAL = new CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL();

            string reportName = "AuditaNet_ResumenAnualPagos2";

            // The distinct name AuditaNet_ResumenAnualPagos2 keeps this definition separate from
            // the first payment summary.
            CoreFoundation.eBook.EntityObjects.CLS_ReportInfo cls_reportInfo = ReportBAL.GetReport(reportName);
            if (cls_reportInfo == null || cls_reportInfo.Id <= 0)
                cls_reportInfo = new CoreFoundation.eBook.EntityObjects.CLS_ReportInfo();

            cls_reportInfo.Name = reportName;
            cls_reportInfo.Description = "Reporte resumen anual de Pagos descargados del SAT. 2";
            cls_reportInfo.ReportType = CoreFoundation.eBook.EntityObjects.CLS_ReportInfo.eReportType.SP;
            cls_reportInfo.SQLStatement = reportSPName;

            System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo> cls_reportQuestionInfoList = new System.Collections.Generic.List<CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo>();

            #region Año

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Anio = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Anio.FilterName = "@ANIO";
            cls_reportQuestionInfo_Anio.FilterPrompt = "Año";
            cls_reportQuestionInfo_Anio.FieldType = "NUMERO";
            cls_reportQuestionInfo_Anio.CompareOperator = "=";
            cls_reportQuestionInfo_Anio.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Anio);

            #endregion

            #region Origen

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Origen = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Origen.FilterName = "@ORIGEN";
            cls_reportQuestionInfo_Origen.FilterPrompt = "Origen";
            cls_reportQuestionInfo_Origen.FieldType = "TEXTO";
            cls_reportQuestionInfo_Origen.CompareOperator = "=";
            cls_reportQuestionInfo_Origen.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Origen);

            #endregion

            #region Iniciales

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_Iniciales = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_Iniciales.FilterName = "@INICIALES";
            cls_reportQuestionInfo_Iniciales.FilterPrompt = "Iniciales";
            cls_reportQuestionInfo_Iniciales.FieldType = "CLAVE";
            cls_reportQuestionInfo_Iniciales.CompareOperator = "=";
            cls_reportQuestionInfo_Iniciales.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_Iniciales);

            #endregion

            #region FechaPago

            CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo cls_reportQuestionInfo_FechaPago = new CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo();
            cls_reportQuestionInfo_FechaPago.FilterName = "@FECHAPAGO";
            cls_reportQuestionInfo_FechaPago.FilterPrompt = "FechaPago";
            cls_reportQuestionInfo_FechaPago.FieldType = "TEXTO";
            cls_reportQuestionInfo_FechaPago.CompareOperator = "=";
            cls_reportQuestionInfo_FechaPago.Obligatorio = true;
            cls_reportQuestionInfoList.Add(cls_reportQuestionInfo_FechaPago);

            #endregion

            // Definition and prompts are written only while ActualizarPorChk is set.
            if (cls_reportInfo.ActualizarPorChk)
                reportId = ReportBAL.Save(cls_reportInfo, cls_reportQuestionInfoList);

            // A positive stored Id takes precedence over Save's return value, and 0 is returned
            // when neither is available.
            if (cls_reportInfo.Id > 0)
                reportId = cls_reportInfo.Id;

            return reportId;
        }

        #endregion
    }
}
