/*
 * Registers report definitions, a help lookup, an OLAP cube and a stored procedure for product,
 * purchase, client/supplier comparison and paper reports. Each report method looks a report up by
 * a fixed name and reuses the record when it has a positive Id. It then overwrites the name,
 * description, type and SQL, builds a list of prompted filters named after the @-placeholders in
 * that SQL, and saves both only when ActualizarPorChk is true on the loaded record. Most of these
 * methods then store a Crystal Reports .rpt from the embedded Resources as an attachment keyed by
 * "dbCONF_REPORTES" and the report id. Table names come from CLS_MAESTRA.GetHeaderTableName and
 * are spliced into SQL text by string replacement; CreateProductsCube takes its source report from
 * getOrCreateReportProducts.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using System.Data;
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    public partial class CLS_Reports_BAL
    {
        #region Reporte Compras 8020
        /// <summary>
        /// Defines the report "GetComprasProducto80-20" over usp_AUDITANET_GET_COMPRAS_POR_PRODUCTO
        /// with a required date range, and returns its id, or 0 when the record has no positive Id
        /// and is not saved.
        /// </summary>
        public int getOrCreateReportComprasProducto8020()
        {
            int reportId = 0;

            // In each pair the left name is the procedure's parameter and the right one is the
            // placeholder that matches the FilterName of a question below, so renaming a
            // placeholder means renaming its question too.
            string sql = "EXEC [DBO].[usp_AUDITANET_GET_COMPRAS_POR_PRODUCTO] " +
                "@FechaInicial = @FechaInicial," +
                "@FechaFinal = @FechaFinal";

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string reportName = "GetComprasProducto80-20";
            CLS_ReportInfo reportInfo = bal.GetReport(reportName);
            // A null result and a record without a positive Id both fall back to a fresh
            // CLS_ReportInfo, so the properties below are set either way; an existing record keeps
            // its Id, which the Save call below receives.
            if (reportInfo == null || reportInfo.Id <= 0)
                reportInfo = new CLS_ReportInfo();

            reportInfo.Name = reportName;
            reportInfo.Description = "Formato de impresion";
            reportInfo.ReportType = CLS_ReportInfo.eReportType.CrystalReport;
            reportInfo.SQLStatement = sql;

            List<CLS_ReportQuestionInfo> lstReportQuestions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@FechaInicial";
            reportQuestionInfo.FilterPrompt = "Fecha de Inicio";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = ">=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@FechaFinal";
            reportQuestionInfo.FilterPrompt = "Fecha Final";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = "<=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            // ActualizarPorChk is read from the record just loaded, or from the defaults of a new
            // one; when it is false nothing is written, neither the definition nor the .rpt below.
            if (reportInfo.ActualizarPorChk)
                reportId = bal.Save(reportInfo, lstReportQuestions);

            // A positive stored Id takes precedence over the value returned by Save; for a record
            // with Id 0 the returned id is kept, e.g. Save returning 57 yields 57.
            if (reportInfo.Id > 0)
                reportId = reportInfo.Id;
            if (reportInfo.ActualizarPorChk)
            {
                // Looking up the attachment by "dbCONF_REPORTES" and reportId lets an existing
                // attachment record be reused instead of adding a second one; ProgramSec and IdSec
                // are set again afterwards so a reused record is also bound to this report.
                byte[] binarySource = Resources.Compras_Producto_80_20_04;
                CLS_FileAttach file = new CLS_FileAttach();
                CLS_FileAttachInfo fileInfo = file.GetFileAttach("dbCONF_REPORTES", reportId, false);
                if (fileInfo == null || fileInfo.Id <= 0)
                    fileInfo = new CLS_FileAttachInfo() { ProgramSec = "dbCONF_REPORTES", IdSec = reportId };

                fileInfo.ProgramSec = "dbCONF_REPORTES";
                fileInfo.IdSec = reportId;
                // AttachDate is refreshed on every save, so it shows when the embedded layout was
                // last written, not when the report was first created.
                fileInfo.AttachDate = DateTime.Now;
                fileInfo.FileName = "Compras_Producto_80_20_04.rpt";
                fileInfo.FileData = binarySource;

                file.Save(fileInfo);
            }
            return reportId;
        }
        #endregion

        public int getOrCreateReportComparativoClient()
        {
            int reportId = 0;
            CLS_MAESTRA cls = new CLS_MAESTRA();
            string gComprobanteSATENC = cls.GetHeaderTableName("gComprobanteSATENC");
            // string.Replace is ordinal and case-sensitive, so the token must appear exactly as
            // "@ComprobanteENC" in the resource; it is a table-name token resolved here, not a
            // prompted filter like @pInit1, @pFin1, @pInit2 or @pFin2.
            string sql = Resources.ReporteComparativo_Cliente_Proveedor.Replace("@ComprobanteENC", gComprobanteSATENC);

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string reportName = "ReporteComparativoClientes";
            CLS_ReportInfo reportInfo = bal.GetReport(reportName);
            if (reportInfo == null || reportInfo.Id <= 0)
                reportInfo = new CLS_ReportInfo();

            reportInfo.Name = reportName;
            reportInfo.Description = "Reporte comparativo entre periodos de las ventas realizadas a clientes.";
            reportInfo.ReportType = CLS_ReportInfo.eReportType.CrystalReport;
            reportInfo.SQLStatement = sql;

            List<CLS_ReportQuestionInfo> lstReportQuestions = new List<CLS_ReportQuestionInfo>();

            // Four required FECHA questions give two ranges: @pInit1 to @pFin1 for the first
            // period and @pInit2 to @pFin2 for the second.
            CLS_ReportQuestionInfo reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@pInit1";
            reportQuestionInfo.FilterPrompt = "Fecha de Inicio de Primer Periodo";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = ">=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@pFin1";
            reportQuestionInfo.FilterPrompt = "Fecha Final de Primer Periodo";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = "<=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@pInit2";
            reportQuestionInfo.FilterPrompt = "Fecha de Inicio de Segundo Periodo";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = ">=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@pFin2";
            reportQuestionInfo.FilterPrompt = "Fecha Final de Segundo Periodo";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = "<=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            if (reportInfo.ActualizarPorChk)
                reportId = bal.Save(reportInfo, lstReportQuestions);

            if (reportInfo.Id > 0)
                reportId = reportInfo.Id;
            if (reportInfo.ActualizarPorChk)
            {
                // Stored as ReporteComparativoClientes.rpt under the same report id, reusing any
                // attachment record found for it.
                byte[] binarySource = Resources.ReportComparativoClientes;
                CLS_FileAttach file = new CLS_FileAttach();
                CLS_FileAttachInfo fileInfo = file.GetFileAttach("dbCONF_REPORTES", reportId, false);
                if (fileInfo == null || fileInfo.Id <= 0)
                    fileInfo = new CLS_FileAttachInfo() { ProgramSec = "dbCONF_REPORTES", IdSec = reportId };

                fileInfo.ProgramSec = "dbCONF_REPORTES";
                fileInfo.IdSec = reportId;
                fileInfo.AttachDate = DateTime.Now;
                fileInfo.FileName = "ReporteComparativoClientes.rpt";
                fileInfo.FileData = binarySource;

                file.Save(fileInfo);
            }
            return reportId;
        }

        public int getOrCreateReportComparativoSupplier()
        {
            int reportId = 0;
            CLS_MAESTRA cls = new CLS_MAESTRA();
            string gComprobanteSATENC = cls.GetHeaderTableName("gComprobanteSATENC");
            string sql = Resources.ReporteComparativo_Cliente_Proveedor.Replace("@ComprobanteENC", gComprobanteSATENC);
            // The order of replacements matters: "clientes" is rewritten first, so an "eclientes"
            // in the script becomes "eproveedores" and is not matched by the "eclient" replacement
            // that follows. Replacements are case-sensitive, so "Clientes" is left unchanged.
            sql = sql.Replace("clientes", "proveedores").Replace("rfcreceptorsat", "rfcemisorsat");
            string eSupplier = cls.GetHeaderTableName("eSupplier");
            sql = sql.Replace("eclient", eSupplier);

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string reportName = "ReporteComparativoSupplier";
            CLS_ReportInfo reportInfo = bal.GetReport(reportName);
            // Same fallback as the client report, but the record is looked up under its own name,
            // so the client and supplier reports are stored as separate records.
            if (reportInfo == null || reportInfo.Id <= 0)
            {
                reportInfo = new CLS_ReportInfo();
            }

            reportInfo.Name = reportName;
            reportInfo.Description = "Reporte comparativo entre periodos de las compras realizadas a proveedores.";
            reportInfo.ReportType = CLS_ReportInfo.eReportType.CrystalReport;
            reportInfo.SQLStatement = sql;

            List<CLS_ReportQuestionInfo> lstReportQuestions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@pInit1";
            reportQuestionInfo.FilterPrompt = "Fecha de Inicio de Primer Periodo";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = ">=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@pFin1";
            reportQuestionInfo.FilterPrompt = "Fecha Final de Primer Periodo";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = "<=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@pInit2";
            reportQuestionInfo.FilterPrompt = "Fecha de Inicio de Segundo Periodo";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = ">=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@pFin2";
            reportQuestionInfo.FilterPrompt = "Fecha Final de Segundo Periodo";
            reportQuestionInfo.FieldType = "FECHA";
            reportQuestionInfo.CompareOperator = "<=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);


            // The questions are the same as in the client report; only the SQL, name, description
            // and attached layout differ.
            if (reportInfo.ActualizarPorChk)
                reportId = bal.Save(reportInfo, lstReportQuestions);

            if (reportInfo.Id > 0)
                reportId = reportInfo.Id;
            if (reportInfo.ActualizarPorChk)
            {
                // Uses the ReportComparativoSuppliers resource but stores it under the file name
                // ReporteComparativoProveedores.rpt.
                byte[] binarySource = Resources.ReportComparativoSuppliers;
                CLS_FileAttach file = new CLS_FileAttach();
                CLS_FileAttachInfo fileInfo = file.GetFileAttach("dbCONF_REPORTES", reportId, false);
                if (fileInfo == null || fileInfo.Id <= 0)
                    fileInfo = new CLS_FileAttachInfo() { ProgramSec = "dbCONF_REPORTES", IdSec = reportId };

                fileInfo.ProgramSec = "dbCONF_REPORTES";
                fileInfo.IdSec = reportId;
                fileInfo.AttachDate = DateTime.Now;
                fileInfo.FileName = "ReporteComparativoProveedores.rpt";
                fileInfo.FileData = binarySource;

                file.Save(fileInfo);
            }
            return reportId;
        }

        #region Resumen Anual de Productos
        
        /// <summary>
        /// Obtenemos o creamos el reporte para ResumenAnual de Productos
        /// </summary>
        public int getOrCreateReportProducts()
        {
            int reportId = 0;
            CLS_ReportBAL bal = new CLS_ReportBAL();
            string reportName = "GetProductosAnual";
            CLS_ReportInfo reportInfo = bal.GetReport(reportName);
            if (reportInfo == null || reportInfo.Id <= 0)
                reportInfo = new CLS_ReportInfo();

            reportInfo.Name = reportName;
            reportInfo.Description = "Formato de impresion";
            reportInfo.ReportType = CLS_ReportInfo.eReportType.CrystalReport;
            // The SQL comes directly from the aud_query_productosanual resource, with no
            // table-name substitution.
            reportInfo.SQLStatement = Resources.aud_query_productosanual;

            List<CLS_ReportQuestionInfo> lstReportQuestions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo reportQuestionInfo = new CLS_ReportQuestionInfo();
            // @ANIO is a required NUMERO filter; @ORIGEN below is a required TEXTO filter whose
            // help lookup comes from GetOrCreateReportHelp.
            reportQuestionInfo.FilterName = "@ANIO";
            reportQuestionInfo.FilterPrompt = "AÑO";
            reportQuestionInfo.FieldType = "NUMERO";
            reportQuestionInfo.CompareOperator = "=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@ORIGEN";
            reportQuestionInfo.FilterPrompt = "ORIGEN";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            // GetOrCreateReportHelp runs on every call, even when ActualizarPorChk is false and
            // this list is discarded, so it may insert the help record as a side effect; it gives
            // 0 when no gOrigen table name is returned.
            reportQuestionInfo.HelpId = this.GetOrCreateReportHelp();
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            if (reportInfo.ActualizarPorChk)
                reportId = bal.Save(reportInfo, lstReportQuestions);

            if (reportInfo.Id > 0)
                reportId = reportInfo.Id;
            // Unlike the other report methods, no .rpt attachment is written here; only the
            // definition and its questions are saved.
            return reportId;
        }
        /// <summary>
        /// Finds or creates the help entry described as "AYUDA-OrigenComprobante", which lists the
        /// Nombre and Descripcion columns of the gOrigen table, and returns its id, or 0 when
        /// GetHeaderTableName yields null or empty for gOrigen.
        /// </summary>
        private int GetOrCreateReportHelp()
        {
            CLS_Book cls = new CLS_Book();
            int bookId = cls.GetBookId("gOrigen");
            CLS_MAESTRA maestra = new CLS_MAESTRA();
            String tableName = maestra.GetHeaderTableName("gOrigen");

            int helpId = 0;
            if (!string.IsNullOrEmpty(tableName))
            {
                CLS_HELP helpBAL = new CLS_HELP();
                CLS_TabEstInfo helpInfo = new CLS_TabEstInfo()
                {
                    Description = "AYUDA-OrigenComprobante"
                };
                // The lookup filters by Description only, and the first entry returned wins when
                // several share that description.
                List<CLS_TabEstInfo> lstHelp = helpBAL.FindBy(helpInfo);
                if (lstHelp != null && lstHelp.Count > 0)
                    helpId = lstHelp[0].Id;
                else
                {
                    helpInfo.Field1 = "Nombre";
                    helpInfo.Field2 = "Descripcion";
                    // Code is "AF4-" followed by the book id for the resolved table name; e.g. a
                    // book id of 12 gives "AF4-12".
                    helpInfo.Code = string.Format("AF4-{0}", maestra.GetBookIdbyTableName(tableName));
                    helpInfo.Header1 = "Nombre";
                    helpInfo.Header2 = "Descripcion";
                    helpInfo.TableName = tableName;
                    // Insert is called through helpBAL cast to CLS_TAB_EST; the returned id is
                    // written back to helpInfo and returned.
                    helpInfo.Id = ((CLS_TAB_EST)helpBAL).Insert(helpInfo);
                    helpId = helpInfo.Id;
                }
            }
            return helpId;
        }

        /// <summary>
        /// Creamos un Cubo para ResumenAnualProductos
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void CreateProductsCube()
        {
            // Creates the ResumenAnualProductos cube only once: if FindBy returns any cube with
            // that name nothing is changed, so later edits to the CuboProductos resource or the
            // source report are not applied to an existing cube.
            try
            {
                CLS_OLAPCubeInfo infCube = new CLS_OLAPCubeInfo();
                infCube.Name = "ResumenAnualProductos";

                CLS_OLAPCube cubeBAL = new CLS_OLAPCube();
                List<CLS_OLAPCubeInfo> lstInf =  cubeBAL.FindBy(infCube);

                if (lstInf == null || lstInf.Count <= 0)
                {
                    int cubeId = 0;
                    // A fresh object is used for saving, so no search values from the lookup carry
                    // over.
                    infCube = new CLS_OLAPCubeInfo();

                    infCube.Name = "ResumenAnualProductos";
                    infCube.Description = infCube.Name;
                    // The cube's data source is the GetProductosAnual report; if that method
                    // returns 0 because nothing was saved, the cube is saved with ReportSourceId
                    // 0.
                    infCube.ReportSourceId = this.getOrCreateReportProducts();
                    infCube.AllowExportExcel = true;
                    infCube.AllowPrintPreview = true;

                    // The id returned by Save keys the layout attachment below, under program
                    // "OlapCubeLayout" rather than "dbCONF_REPORTES".
                    cubeId = cubeBAL.Save(infCube);
                    infCube.Id = cubeId;

                    CLS_FileAttach fileAttachBAL = new CLS_FileAttach();
                    // The layout resource is text, stored as UTF-8 bytes; no existing attachment
                    // is looked up here, since this branch runs only when no cube with this name
                    // was found.
                    CLS_FileAttachInfo archivo = new CLS_FileAttachInfo()
                    {
                        ProgramSec = "OlapCubeLayout"
                        ,
                        IdSec = cubeId
                        ,
                        AttachDate = DateTime.Now
                        ,
                        FileName = "layout"
                        ,
                        FileData = System.Text.Encoding.UTF8.GetBytes(Resources.CuboProductos)
                    };
                    fileAttachBAL.Save(archivo);

                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from saving the report, help entry or cube, is
                // rethrown as a plain Exception whose message is prefixed with the class and
                // method name; only ex.Message is carried over, not the inner exception or its
                // stack trace.
                string message = string.Format("CLS_ReportsBAl.CreateProductsCube: {0}", ex.Message);
                throw new Exception(message);
            }
        }

        /// <summary>
        /// A second annual products report, "GetProductosAnual2", which runs
        /// SP_AUD_RESUMENPRODUCTOSANUAL directly instead of using the resource query, and which
        /// attaches a Crystal layout.
        /// </summary>
        public int getOrCreateReportProductsAnual()
        {
            int reportId = 0;
            string sql = "EXEC [DBO].[SP_AUD_RESUMENPRODUCTOSANUAL] " +
                "@ORIGEN=@ORIGEN, " +
                "@ANIO = @ANIO";

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string reportName = "GetProductosAnual2";
            CLS_ReportInfo reportInfo = bal.GetReport(reportName);
            if (reportInfo == null || reportInfo.Id <= 0)
                reportInfo = new CLS_ReportInfo();

            reportInfo.Name = reportName;
            reportInfo.Description = "GetProductosAnual2";
            reportInfo.ReportType = CLS_ReportInfo.eReportType.CrystalReport;
            reportInfo.SQLStatement = sql;

            List<CLS_ReportQuestionInfo> lstReportQuestions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo reportQuestionInfo = new CLS_ReportQuestionInfo();
            // @ORIGEN comes before @ANIO here, the reverse of getOrCreateReportProducts, and in
            // the same order as the parameters in the EXEC text.
            reportQuestionInfo.FilterName = "@ORIGEN";
            reportQuestionInfo.FilterPrompt = "Origen";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            reportQuestionInfo.Obligatorio = true;
            // This shares the help record with getOrCreateReportProducts; whichever runs second
            // finds it by description instead of inserting it again.
            reportQuestionInfo.HelpId = this.GetOrCreateReportHelp();
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@ANIO";
            reportQuestionInfo.FilterPrompt = "Año";
            reportQuestionInfo.FieldType = "NUMERO";
            reportQuestionInfo.CompareOperator = "=";
            reportQuestionInfo.Obligatorio = true;
            lstReportQuestions.Add(reportQuestionInfo);

            if (reportInfo.ActualizarPorChk)
                reportId = bal.Save(reportInfo, lstReportQuestions);

            if (reportInfo.Id > 0)
                reportId = reportInfo.Id;
            if (reportInfo.ActualizarPorChk)
            {
                // The layout is stored as rpt_aud_products01_0_2.rpt under this report id, reusing
                // any attachment record already there.
                byte[] binarySource = Resources.rpt_aud_products01_0_2;
                CLS_FileAttach file = new CLS_FileAttach();
                CLS_FileAttachInfo fileInfo = file.GetFileAttach("dbCONF_REPORTES", reportId, false);
                if (fileInfo == null || fileInfo.Id <= 0)
                    fileInfo = new CLS_FileAttachInfo() { ProgramSec = "dbCONF_REPORTES", IdSec = reportId };

                fileInfo.ProgramSec = "dbCONF_REPORTES";
                fileInfo.IdSec = reportId;
                fileInfo.AttachDate = DateTime.Now;
                fileInfo.FileName = "rpt_aud_products01_0_2.rpt";
                fileInfo.FileData = binarySource;

                file.Save(fileInfo);
            }

            return reportId;
        }
        #endregion

        #region Reporte Paper
        /// <summary>
        /// Defines "ReportePaper" over SP_Audi_ReportesPaper with ten TEXTO filters, one per
        /// procedure parameter, and attaches RPT_Paper14.rpt.
        /// </summary>
        public int getCreateReportPaper()
        {
            int reportId = 0;

            // There are ten name=placeholder pairs, and each placeholder has a question below with
            // the same FilterName, so adding a procedure parameter needs both a new pair here and
            // a new question.
            string sql = "EXEC [DBO].[SP_Audi_ReportesPaper] " +
                "@FHAINI=@FHAINI,@FHAFIN=@FHAFIN,@CampoFecha=@CampoFecha," +
                "@RFCBusqueda=@RFCBusqueda,@UUIDBusqueda=@UUIDBusqueda,@NumRegistroBusqueda=@NumRegistroBusqueda,@Tipo=@Tipo,@Usuario=@Usuario,@TIPOUUID=@TIPOUUID,@TIPOREGBUS=@TIPOREGBUS";

            CLS_ReportBAL bal = new CLS_ReportBAL();
            string reportName = "ReportePaper";
            CLS_ReportInfo reportInfo = bal.GetReport(reportName);
            if (reportInfo == null || reportInfo.Id <= 0)
                reportInfo = new CLS_ReportInfo();

            reportInfo.Name = reportName;
            reportInfo.Description = "ReportePaper";
            reportInfo.ReportType = CLS_ReportInfo.eReportType.CrystalReport;
            reportInfo.SQLStatement = sql;

            List<CLS_ReportQuestionInfo> lstReportQuestions = new List<CLS_ReportQuestionInfo>();

            // Unlike the other reports, these questions never set Obligatorio, and even the date
            // bounds @FHAINI and @FHAFIN are typed TEXTO rather than FECHA.
            CLS_ReportQuestionInfo reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@FHAINI";
            reportQuestionInfo.FilterPrompt = "FechaInicio";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@FHAFIN";
            reportQuestionInfo.FilterPrompt = "FechaFin";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            // @CampoFecha is prompted separately from the date bounds and passed to the procedure
            // alongside @FHAINI and @FHAFIN.
            reportQuestionInfo.FilterName = "@CampoFecha";
            reportQuestionInfo.FilterPrompt = "CampoFecha";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@RFCBusqueda";
            reportQuestionInfo.FilterPrompt = "RFC";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@UUIDBusqueda";
            reportQuestionInfo.FilterPrompt = "UUID";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@NumRegistroBusqueda";
            reportQuestionInfo.FilterPrompt = "NumRegistroBusqueda";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@Tipo";
            reportQuestionInfo.FilterPrompt = "TipoReporte";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@Usuario";
            reportQuestionInfo.FilterPrompt = "NombreUsuario";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@TIPOUUID";
            reportQuestionInfo.FilterPrompt = "TipoUUID";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            reportQuestionInfo = new CLS_ReportQuestionInfo();
            reportQuestionInfo.FilterName = "@TIPOREGBUS";
            reportQuestionInfo.FilterPrompt = "TipoNumeroReferencia";
            reportQuestionInfo.FieldType = "TEXTO";
            reportQuestionInfo.CompareOperator = "=";
            lstReportQuestions.Add(reportQuestionInfo);

            if (reportInfo.ActualizarPorChk)
                reportId = bal.Save(reportInfo, lstReportQuestions);

            // As in the other methods, a positive stored Id overrides the id returned by Save.
            if (reportInfo.Id > 0)
                reportId = reportInfo.Id;

            if (reportInfo.ActualizarPorChk)
            {
                // The RPT_Paper14 resource is written as RPT_Paper14.rpt for this report id.
                byte[] binarySource = Resources.RPT_Paper14;
                CLS_FileAttach file = new CLS_FileAttach();
                CLS_FileAttachInfo fileInfo = file.GetFileAttach("dbCONF_REPORTES", reportId, false);
                if (fileInfo == null || fileInfo.Id <= 0)
                    fileInfo = new CLS_FileAttachInfo() { ProgramSec = "dbCONF_REPORTES", IdSec = reportId };

                fileInfo.ProgramSec = "dbCONF_REPORTES";
                fileInfo.IdSec = reportId;
                fileInfo.AttachDate = DateTime.Now;
                fileInfo.FileName = "RPT_Paper14.rpt";
                fileInfo.FileData = binarySource;

                file.Save(fileInfo);
            }

            return reportId;
        }

        /// <summary>
        /// Generamos procedimiento sp_ReportesPaper
        /// </summary>
        public void VerifyDefaultProceduresPaper()
        {
            // Creates or alters SP_Audi_ReportesPaper from the Get_ReportePaper resource after
            // putting the actual header table names in place of five placeholders; the
            // ReportePaper report above executes a procedure of this name.
            CLS_MAESTRA cls = new CLS_MAESTRA();
            var ComplementosPagosDoctoRelacionadoSAT = cls.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
            var ComplementosPagosPagoSAT = cls.GetHeaderTableName("ComplementosPagosPagoSAT");
            var gMaestraSAT = cls.GetHeaderTableName("gMaestraSAT");
            var MaestraSAP = cls.GetHeaderTableName("MaestraSAP");
            var MaestraB2B = cls.GetHeaderTableName("MaestraB2B");
            string spComplementosImpuestos = "";

            // Each Replace rewrites every occurrence of its placeholder, case-sensitively, and
            // works on the result of the previous one; e.g. "DocRel" becomes the
            // ComplementosPagosDoctoRelacionadoSAT table name and "TEMP_MaestraPaper" the
            // MaestraSAP one.
            spComplementosImpuestos = Resources.Get_ReportePaper.Replace("gMaestraSAT", gMaestraSAT);
            spComplementosImpuestos = spComplementosImpuestos.Replace("DocRel", ComplementosPagosDoctoRelacionadoSAT);
            spComplementosImpuestos = spComplementosImpuestos.Replace("PagosPago", ComplementosPagosPagoSAT);
            spComplementosImpuestos = spComplementosImpuestos.Replace("TEMP_B2BPaper", MaestraB2B);
            spComplementosImpuestos = spComplementosImpuestos.Replace("TEMP_MaestraPaper", MaestraSAP);
            
            // Running CREATE PROCEDURE for a procedure that already exists fails in SQL Server, so
            // the script is switched to ALTER; every "CREATE PROCEDURE" in the script is replaced,
            // and the check looks only at SP_Audi_ReportesPaper.
            if (this.verifyIfStoredExists("SP_Audi_ReportesPaper"))
                spComplementosImpuestos = spComplementosImpuestos.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            // The finished script is executed with SqlHelper on ConnectionString; no exception is
            // caught here, so a failure reaches the caller.
            SqlHelper.ExecuteNonQuery(spComplementosImpuestos, ConnectionString);
        }
        #endregion


    }

}
