/*
 * Registers or refreshes named report definitions, one per method. Each method looks its report up
 * by name with CLS_ReportBAL.GetReport, reuses the record it finds or starts a blank
 * CLS_ReportInfo, and overwrites its name, description, composition-template type and SQL text. It
 * then builds the filter questions the report prompts for. Everything is written with
 * CLS_ReportBAL.Save only when the record's ActualizarPorChk flag is set. Two methods first
 * substitute CLS_MAESTRA table names into their SQL template, and the last three also store an
 * embedded .rpt layout as an attachment keyed to the report Id.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    public partial class CLS_Reports_BAL
    {

        /// <summary>
        /// Defines the monthly summary report AuditaNet_ResumenMensual, with SQL from the
        /// scr_AuditaNet_ResumenMensual resource and four required filters: year, month, origin and
        /// initials. It returns the record's positive Id when it has one, otherwise whatever Save
        /// returned. If ActualizarPorChk is false on a record with no positive Id, nothing is
        /// stored and 0 is returned. A second call finds the record by the same name and updates
        /// it, provided GetReport returns it.
        /// </summary>
        public int GetOrCreateResumenMensual()
        {
            // Stays 0 unless Save runs or the looked-up record already has a positive Id.
            int report_id = 0;
            CLS_MAESTRA catalog_manager = new CLS_MAESTRA();
            String set_formula = Properties.Resources.scr_AuditaNet_ResumenMensual;

            CLS_ReportBAL report_bal = new CLS_ReportBAL();

            String reportName = "AuditaNet_ResumenMensual";
            // The report name is the lookup key. If this string changes, GetReport misses the
            // existing entry and a blank definition is built, and this code no longer touches the
            // entry stored under the old name.
            CLS_ReportInfo report_info = report_bal.GetReport(reportName);
            // A returned object whose Id is 0 or negative is treated like no match, so the fields
            // below go into a fresh CLS_ReportInfo.
            if (report_info == null || report_info.Id <= 0) report_info = new CLS_ReportInfo();

            // These assignments overwrite whatever the stored definition held. Any other value for
            // name, description, type or SQL is replaced whenever this method saves with the flag
            // set.
            report_info.Name = reportName;
            report_info.Description = "Reporte resumen mensual de comprobantes descargados del SAT.";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            report_info.SQLStatement = set_formula;

            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();

            // Every question sets the same five fields. FilterName carries the @ prefix, the same
            // form the EXEC statements in the later methods use for their filter references.
            CLS_ReportQuestionInfo set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ANIO";
            set_question.FilterPrompt = "Año";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            // set_question must get a new instance before each block. Reusing the object already
            // added would change the first question and put the same instance in the list twice.
            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@MES";
            set_question.FilterPrompt = "Mes";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ORIGEN";
            set_question.FilterPrompt = "Origen";
            set_question.FieldType = "TEXTO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@INICIALES";
            set_question.FilterPrompt = "Iniciales";
            set_question.FieldType = "CLAVE";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            // Save runs only when the record's ActualizarPorChk flag is true. With the flag false,
            // the definition and questions above are built in memory and never written.
            if (report_info.ActualizarPorChk)
                report_id = report_bal.Save(report_info, questions);

            // An existing positive Id takes precedence over Save's return value. For a blank
            // record, report_id keeps what Save returned unless Save also set report_info.Id.
            if (report_info.Id > 0) report_id = report_info.Id;

            return report_id;

        }

        /// <summary>
        /// Same construction as GetOrCreateResumenMensual, but for cancelled receipts. The name
        /// comes from the ResumenMensualCanceladosReportName member instead of a literal, the SQL
        /// comes from scr_AuditaNET_ResumenMensualCancelados, and the four required filters are the
        /// same (year, month, origin, initials).
        /// </summary>
        public int GetOrCreateResumenMensualCancelados()
        {
            int report_id = 0;
            CLS_MAESTRA catalog_manager = new CLS_MAESTRA();
            String set_formula = Properties.Resources.scr_AuditaNET_ResumenMensualCancelados;

            CLS_ReportBAL report_bal = new CLS_ReportBAL();

            // Because the name is read from a member, any lookup that uses the same member
            // resolves to the record stored here.
            String reportName = ResumenMensualCanceladosReportName;
            CLS_ReportInfo report_info = report_bal.GetReport(reportName);
            if (report_info == null || report_info.Id <= 0) report_info = new CLS_ReportInfo();

            report_info.Name = reportName;
            report_info.Description = "Reporte resumen mensual de comprobantes cancelados descargados del SAT.";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            report_info.SQLStatement = set_formula;

            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ANIO";
            set_question.FilterPrompt = "Año";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@MES";
            set_question.FilterPrompt = "Mes";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ORIGEN";
            set_question.FilterPrompt = "Origen";
            set_question.FieldType = "TEXTO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@INICIALES";
            set_question.FilterPrompt = "Iniciales";
            set_question.FieldType = "CLAVE";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            // As in the monthly summary, this stores nothing and returns 0 when the flag is false
            // and no record with a positive Id was found.
            if (report_info.ActualizarPorChk)
                report_id = report_bal.Save(report_info, questions);

            if (report_info.Id > 0) report_id = report_info.Id;

            return report_id;

        }

        public int GetOrCreateReporteAuditoria()
        {
            int report_id = 0;
            CLS_MAESTRA catalog_manager = new CLS_MAESTRA();

            // The SQL is taken from the resource as-is, with no placeholder substitution, unlike
            // GetOrCreateReporteAuditoria2.
            String set_formula = Properties.Resources.scr_Auditar4;


            CLS_ReportBAL report_bal = new CLS_ReportBAL();


            String reportName = "AuditaNet_Auditoria";
            CLS_ReportInfo report_info = report_bal.GetReport(reportName);
            if (report_info == null || report_info.Id <= 0) report_info = new CLS_ReportInfo();

            report_info.Name = reportName;
            report_info.Description = "Reporte principal de auditoria de comprobantes.";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            report_info.SQLStatement = set_formula;

            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ANIO";
            set_question.FilterPrompt = "Año";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@MES";
            set_question.FilterPrompt = "Mes";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@PORFECHATIMBRADO";
            set_question.FilterPrompt = "Por Fecha de Timbrado";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ORIGEN";
            set_question.FilterPrompt = "Origen";
            set_question.FieldType = "TEXTO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            if (report_info.ActualizarPorChk)
                report_id = report_bal.Save(report_info, questions);

            if (report_info.Id > 0) report_id = report_info.Id;

            return report_id;

        }

        public int GetOrCreateReporteAuditoria2()
        {
            int report_id = 0;
            CLS_MAESTRA catalog_manager = new CLS_MAESTRA();

            // GetHeaderTableName is called once per logical key, and its result is spliced into
            // the SQL text verbatim. The stored statement therefore names concrete tables rather
            // than tokens.
            var gMaestraSAT = catalog_manager.GetHeaderTableName("gMaestraSAT");
            var gMaestra = catalog_manager.GetHeaderTableName("gMaestra");

            // The two tokens cannot collide: in "@gMaestraSAT@" the text after gMaestra is "SAT@",
            // so the "@gMaestra@" pattern never matches inside it, and the order of the two
            // Replace calls does not change the result. Every occurrence of each token is
            // replaced, and a null table name would remove the token instead of raising an error.
            String set_formula = Properties.Resources.scr_Auditar2.Replace("@gMaestraSAT@", gMaestraSAT).Replace("@gMaestra@", gMaestra);


            CLS_ReportBAL report_bal = new CLS_ReportBAL();
                       

            String reportName = "AuditaNet_Auditoria2";
            CLS_ReportInfo report_info = report_bal.GetReport(reportName);
            if (report_info == null || report_info.Id <= 0) report_info = new CLS_ReportInfo();

            report_info.Name = reportName;
            report_info.Description = "Reporte principal de auditoria de comprobantes 2.";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            // The substituted SQL is what gets saved. A later change to the header table names is
            // picked up only the next time this method saves with the flag set.
            report_info.SQLStatement = set_formula;

            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@FINI";
            set_question.FilterPrompt = "Fecha Inicio";
            set_question.FieldType = "FECHA";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@FFIN";
            set_question.FilterPrompt = "Fecha Fin";
            set_question.FieldType = "FECHA";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@PORFECHATIMBRADO";
            set_question.FilterPrompt = "Por Fecha de Timbrado";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ORIGEN";
            set_question.FilterPrompt = "Origen";
            set_question.FieldType = "TEXTO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            if (report_info.ActualizarPorChk)
                report_id = report_bal.Save(report_info, questions);

            if (report_info.Id > 0) report_id = report_info.Id;

            return report_id;

        }
        public int GetOrCreateReporteAuditoriaNomina()
        {
            int report_id = 0;
            CLS_MAESTRA catalog_manager = new CLS_MAESTRA();

            var gMaestraSAT = catalog_manager.GetHeaderTableName("gMaestraSAT");
            var gComprobanteSATENC = catalog_manager.GetHeaderTableName("gComprobanteSATENC");
            var gRecibosSAT = catalog_manager.GetHeaderTableName("gRecibosSAT");


            // Only these two tokens are substituted. Any other @...@ token in the resource text
            // reaches the stored SQL unchanged.
            String set_formula = Properties.Resources.scr_AuditarNomina.Replace("@gComprobanteSATENC@", gComprobanteSATENC).Replace("@gRecibosSAT@", gRecibosSAT);


            CLS_ReportBAL report_bal = new CLS_ReportBAL();


            String reportName = "AuditaNet_AuditoriaNomina";
            CLS_ReportInfo report_info = report_bal.GetReport(reportName);
            if (report_info == null || report_info.Id <= 0) report_info = new CLS_ReportInfo();

            report_info.Name = reportName;
            report_info.Description = "Reporte de auditoria de comprobantes de nómina.";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            report_info.SQLStatement = set_formula;

            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@FINI";
            set_question.FilterPrompt = "Fecha Inicio";
            set_question.FieldType = "FECHA";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@FFIN";
            set_question.FilterPrompt = "Fecha Fin";
            set_question.FieldType = "FECHA";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            if (report_info.ActualizarPorChk)
                report_id = report_bal.Save(report_info, questions);

            if (report_info.Id > 0) report_id = report_info.Id;

            return report_id;

        }
        public int GetOrCreateReporteAuditoriaConImpuestos()
        {
            int report_id = 0;
            CLS_MAESTRA catalog_manager = new CLS_MAESTRA();

            String set_formula = Properties.Resources.scr_AuditarConImpuestos;


            CLS_ReportBAL report_bal = new CLS_ReportBAL();


            String reportName = "AuditaNet_AuditoriaConImpuestos";
            CLS_ReportInfo report_info = report_bal.GetReport(reportName);
            if (report_info == null || report_info.Id <= 0) report_info = new CLS_ReportInfo();

            report_info.Name = reportName;
            report_info.Description = "Reporte principal de auditoria de comprobantes.";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            report_info.SQLStatement = set_formula;

            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();

            CLS_ReportQuestionInfo set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ANIO";
            set_question.FilterPrompt = "Año";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@MES";
            set_question.FilterPrompt = "Mes";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@PORFECHATIMBRADO";
            set_question.FilterPrompt = "Por Fecha de Timbrado";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ORIGEN";
            set_question.FilterPrompt = "Origen";
            set_question.FieldType = "TEXTO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            if (report_info.ActualizarPorChk)
                report_id = report_bal.Save(report_info, questions);

            if (report_info.Id > 0) report_id = report_info.Id;

            return report_id;

        }

        /// <summary>
        /// Defines GetComprasAnual, whose SQL is a literal EXEC of
        /// usp_AUDITANET_GET_COMPRAS_TOTALES with one required year question. When the flag is set,
        /// it also stores the Compras_Totales02 resource as the report's Compras_Totales.rpt
        /// attachment.
        /// </summary>
        public int getOrCreateReportComprasTotales()
        {
            int report_id = 0;
            // In "@ANIO = @ANIO", the left side names the stored procedure's parameter. The right
            // side is the same text as the question's FilterName below, so renaming one without
            // the other puts them out of step.
            string set_formula = "EXEC [DBO].[usp_AUDITANET_GET_COMPRAS_TOTALES] @ANIO = @ANIO";
            var report_bo = new CLS_ReportBAL();
            string report_name = "GetComprasAnual";
            var report_info = report_bo.GetReport(report_name);
            if (report_info == null || report_info.Id <= 0)
                report_info = new CLS_ReportInfo();
            report_info.Name = report_name;
            report_info.Description = "Formato de impresion";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            report_info.SQLStatement = set_formula;

            var questions = new List<CLS_ReportQuestionInfo>();

            var set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ANIO";
            set_question.FilterPrompt = "Año";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);


            // The flag is read twice, once here for the definition and again below for the
            // attachment. Both writes therefore happen together or not at all.
            if (report_info.ActualizarPorChk)
                report_id = report_bo.Save(report_info, questions);

            // When this positive Id takes precedence, the attachment below is keyed to it.
            if (report_info.Id > 0)
            {
                report_id = report_info.Id;
                
            }
            if (report_info.ActualizarPorChk)
            {
                var FileContent = Properties.Resources.Compras_Totales02;
                var AttachmentBO = new CLS_FileAttach();
                // Attachments are looked up by the pair ("dbCONF_REPORTES", report_id), with
                // nuevo: false. A record that is found is updated in place rather than a second
                // one being added.
                var AttachmentInfo = AttachmentBO.GetFileAttach("dbCONF_REPORTES", report_id, nuevo: false);

                // A missing attachment, or one without a positive Id, is replaced by a new
                // CLS_FileAttachInfo already keyed to this report.
                if (AttachmentInfo == null || AttachmentInfo.Id <= 0)
                    AttachmentInfo = new CLS_FileAttachInfo { ProgramSec = "dbCONF_REPORTES", IdSec = report_id };

                // The keys are assigned again so that a fetched record and a new one end up with
                // the same keys. On every refresh, AttachDate takes local time from DateTime.Now,
                // and FileData is replaced with the embedded resource content.
                AttachmentInfo.ProgramSec = "dbCONF_REPORTES";
                AttachmentInfo.IdSec = report_id;
                AttachmentInfo.AttachDate = System.DateTime.Now;
                AttachmentInfo.FileName = "Compras_Totales.rpt";
                AttachmentInfo.FileData = FileContent;
                AttachmentBO.Save(AttachmentInfo);
            }

            return report_id;
        }

        /// <summary>
        /// Defines IngresoVsEgresoAnual the same way as getOrCreateReportComprasTotales. It uses an
        /// EXEC of usp_AUDITANET_GET_INGRESOS_VS_EGRESOS with a required year, and stores the
        /// ResumenIngresoVsEgreso01 resource as ResumenIngresoVsEgreso.rpt.
        /// </summary>
        public int getOrCreateReportIngresosVsEgresos()
        {
            int report_id = 0;
            string set_formula = "EXEC [DBO].[usp_AUDITANET_GET_INGRESOS_VS_EGRESOS] @ANIO = @ANIO";
            var report_bo = new CLS_ReportBAL();
            string report_name = "IngresoVsEgresoAnual";
            var report_info = report_bo.GetReport(report_name);
            if (report_info == null || report_info.Id <= 0)
                report_info = new CLS_ReportInfo();
            report_info.Name = report_name;
            report_info.Description = "Formato de impresion";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            report_info.SQLStatement = set_formula;

            var questions = new List<CLS_ReportQuestionInfo>();

            var set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@ANIO";
            set_question.FilterPrompt = "Año";
            set_question.FieldType = "NUMERO";
            set_question.CompareOperator = "=";
            set_question.Obligatorio = true;
            questions.Add(set_question);


            if (report_info.ActualizarPorChk)
                report_id = report_bo.Save(report_info, questions);

            if (report_info.Id > 0)
            {
                report_id = report_info.Id;

            }
            // This attachment refresh uses the report_id computed just above, so it has to stay
            // after the Save and Id steps.
            if (report_info.ActualizarPorChk)
            {
                var FileContent = Properties.Resources.ResumenIngresoVsEgreso01;
                var AttachmentBO = new CLS_FileAttach();
                // The lookup key is the report_id resolved above. Moving this block earlier would
                // search with the initial 0.
                var AttachmentInfo = AttachmentBO.GetFileAttach("dbCONF_REPORTES", report_id, nuevo: false);

                if (AttachmentInfo == null || AttachmentInfo.Id <= 0)
                    AttachmentInfo = new CLS_FileAttachInfo { ProgramSec = "dbCONF_REPORTES", IdSec = report_id };

                AttachmentInfo.ProgramSec = "dbCONF_REPORTES";
                AttachmentInfo.IdSec = report_id;
                AttachmentInfo.AttachDate = System.DateTime.Now;
                AttachmentInfo.FileName = "ResumenIngresoVsEgreso.rpt";
                AttachmentInfo.FileData = FileContent;
                AttachmentBO.Save(AttachmentInfo);
            }

            return report_id;
        }

        /// <summary>
        /// Defines GetVentasProducto80-20 as an EXEC of usp_AUDITANET_GET_VENTAS_POR_PRODUCTO bound
        /// to two required dates. When the flag is set, it stores the Ventas_producto_80_20
        /// resource as Ventas_Producto_80_20.rpt.
        /// </summary>
        public int getOrCreateReportVentasProducto8020()
        {
            int report_id = 0;
            // Each procedure parameter is bound to a report filter of the same name, @FechaInicial
            // and @FechaFinal, which are the FilterNames of the two questions below.
            string set_formula = "EXEC [DBO].[usp_AUDITANET_GET_VENTAS_POR_PRODUCTO] @FechaInicial = @FechaInicial,@FechaFinal = @FechaFinal";
            var report_bo = new CLS_ReportBAL();
            string report_name = "GetVentasProducto80-20";
            var report_info = report_bo.GetReport(report_name);
            if (report_info == null || report_info.Id <= 0)
            {
                report_info = new CLS_ReportInfo();
            }
            report_info.Name = report_name;
            report_info.Description = "Formato de impresion";
            report_info.ReportType = CLS_ReportInfo.eReportType.PlantillaComposicion;
            report_info.SQLStatement = set_formula;

            var questions = new List<CLS_ReportQuestionInfo>();

            var set_question = new CLS_ReportQuestionInfo();
            set_question.FilterName = "@FechaInicial";
            set_question.FilterPrompt = "Fecha de Inicio";
            set_question.FieldType = "FECHA";
            // Unlike every other question in these methods, the two dates use range operators:
            // ">=" for the start date and "<=" for the end date.
            set_question.CompareOperator = ">=";
            set_question.Obligatorio = true;
            questions.Add(set_question);

            // The second question uses its own variable, which, like re-creating set_question in
            // the earlier methods, gives the list two distinct objects.
            var set_question2 = new CLS_ReportQuestionInfo();
            set_question2.FilterName = "@FechaFinal";
            set_question2.FilterPrompt = "Fecha Final";
            set_question2.FieldType = "FECHA";
            set_question2.CompareOperator = "<=";
            set_question2.Obligatorio = true;
            questions.Add(set_question2);

            if (report_info.ActualizarPorChk)
                report_id = report_bo.Save(report_info, questions);

            if (report_info.Id > 0)
            {
                report_id = report_info.Id;

            }
            // This layout shares the "dbCONF_REPORTES" program key with the other two attachments.
            // Only report_id tells the three apart.
            if (report_info.ActualizarPorChk)
            {
                var FileContent = Properties.Resources.Ventas_producto_80_20;
                var AttachmentBO = new CLS_FileAttach();
                var AttachmentInfo = AttachmentBO.GetFileAttach("dbCONF_REPORTES", report_id, nuevo: false);

                if (AttachmentInfo == null || AttachmentInfo.Id <= 0)
                    AttachmentInfo = new CLS_FileAttachInfo { ProgramSec = "dbCONF_REPORTES", IdSec = report_id };

                AttachmentInfo.ProgramSec = "dbCONF_REPORTES";
                AttachmentInfo.IdSec = report_id;
                AttachmentInfo.AttachDate = System.DateTime.Now;
                AttachmentInfo.FileName = "Ventas_Producto_80_20.rpt";
                AttachmentInfo.FileData = FileContent;
                AttachmentBO.Save(AttachmentInfo);
            }

            return report_id;
        }



    }
}
