/*
 * Installs SQL Server stored procedures and registers named, parameterised reports in the report
 * catalog through CLS_ReportBAL. Most report methods share one path: they resolve logical table
 * keys to physical names with CLS_MAESTRA, substitute those names into a SQL script taken from
 * Resources (or from CLS_Bitacora_UpdateAndExclude_PaperBAL), and load the report by name. They
 * then reuse the report or start a fresh one, overwrite its name, description, type and SQL, and
 * build its filter questions. They save only when ActualizarPorChk is true and return the report
 * Id. The two Verify methods instead execute a CREATE PROCEDURE script directly on
 * ConnectionString, switching it to ALTER when verifyIfStoredExists finds the procedure.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Paper.Catalogos;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    public partial class CLS_Reports_BAL
    {
        /// <summary>
        /// Builds and installs SP_Aud_PaperComparativo02 from the Get_ReportePaper02 resource. It
        /// resolves twelve logical table keys to physical names, reads the company RFC, substitutes
        /// all of them into the script text, and executes the result. Because of the existence
        /// check, a repeated call redefines the procedure instead of issuing a second CREATE, which
        /// SQL Server would reject for an existing object.
        /// </summary>
        public void VerifyDefaultProcedurePaper02()
        {
            CLS_MAESTRA TablaMaestra = new CLS_MAESTRA();

            string DocRel = TablaMaestra.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
            string PagosPP = TablaMaestra.GetHeaderTableName("ComplementosPagosPagoSAT");
            string gMaestraSAT = TablaMaestra.GetHeaderTableName("gMaestraSAT");
            string MaestraSAP = TablaMaestra.GetHeaderTableName("MaestraSAP");
            string DirCont = TablaMaestra.GetHeaderTableName("PContacto");
            string CatProv = TablaMaestra.GetHeaderTableName("PProveedor");
            string ConfigP = TablaMaestra.GetHeaderTableName("Config_Paper");
            string EmailPaper = TablaMaestra.GetHeaderTableName("OutBoxIPaper");
            string CompSAT = TablaMaestra.GetHeaderTableName("gComprobanteSATENC");
            string Errores_P = TablaMaestra.GetHeaderTableName("Errores_Paper");
            string ExclPaperBook = TablaMaestra.GetHeaderTableName("ExcluirComplementosPaper");
            string ExcProvErrorPaper = TablaMaestra.GetHeaderTableName("ExcluirProveedoresAndErrores");


            // The freshly constructed CLS_CompaniaInfo is replaced at once by GetCompaniaInfo's
            // result; only its Rfc is used below.
            CLS_CompaniaBAL Comp = new CLS_CompaniaBAL();
            CLS_CompaniaInfo Cinfo = new CLS_CompaniaInfo();
            Cinfo = Comp.GetCompaniaInfo();


            // The RFC is pasted into the procedure text as literal SQL, not passed as a parameter.
            // If it were null, String.Replace would simply delete every "Comp_RFC" occurrence.
            string Comp_RFC = Cinfo.Rfc;

            // String.Replace is ordinal and case-sensitive and replaces every occurrence, so each
            // token is a bare substring of the script, not a delimited placeholder. For example,
            // "DirCon" is the token that receives the PContacto name held in DirCont.
            // @ValorExclusion receives the enum member's name, "ExcluirProveedor", not its numeric
            // value.
            string SP_ReportPaper02 = Resources.Get_ReportePaper02
                .Replace("gMaestraSAT", gMaestraSAT)
                .Replace("DocRel", DocRel)
                .Replace("PagosPP", PagosPP)
                .Replace("MaestraSAP", MaestraSAP)
                .Replace("ConfigP", ConfigP)
                .Replace("EmailPaper", EmailPaper)
                .Replace("DirCon", DirCont)
                .Replace("CatProv", CatProv)
                .Replace("CompSAT", CompSAT)
                .Replace("Errores_P", Errores_P)
                .Replace("BookExcluir", ExclPaperBook)
                .Replace("ExcProvError", ExcProvErrorPaper)
                .Replace("@ValorExclusion", CLS_ExcluirProveedoresAndErrores_Info.TipoExclusionPaper.ExcluirProveedor.ToString())
                .Replace("Comp_RFC", Comp_RFC);

            // Replaces every "CREATE PROCEDURE" in the script. The name checked here must be the
            // one the script creates; otherwise the switch to ALTER would not track the real
            // procedure.
            if (verifyIfStoredExists("SP_Aud_PaperComparativo02"))
                SP_ReportPaper02 = SP_ReportPaper02.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            // The whole substituted script is sent as one command; the value returned by
            // ExecuteNonQuery is discarded.
            SqlHelper.ExecuteNonQuery(SP_ReportPaper02, ConnectionString);

        }

        /// <summary>
        /// Applies the same create-or-alter pattern to the truncate helper procedure, whose name
        /// comes from TruncateTableSpName. The usp_TruncateTable script is used as stored, with no
        /// table-name substitution.
        /// </summary>
        public void VerifyTruncateTableSP()
        {
            string scrTrun = Resources.usp_TruncateTable;

            if (verifyIfStoredExists(TruncateTableSpName))
                scrTrun = scrTrun.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

            SqlHelper.ExecuteNonQuery(scrTrun, ConnectionString);
        }

        /// <summary>
        /// Registers the payment-Id correction procedure as a report named by
        /// UpdatePaymentIdReportName. Unlike the audit reports, its script scr_CorreccionPagosId is
        /// used verbatim, and CLS_MAESTRA is constructed but never consulted.
        /// </summary>
        public int GetOrCreateUpdatePaymentId()
        {
            int resultado = 0;
            CLS_MAESTRA TablaMaestra = new CLS_MAESTRA();
            string scrp_Auditoria = Resources.scr_CorreccionPagosId;


            // create or update report
            CLS_ReportBAL RepBal = new CLS_ReportBAL();
            var rep_name = UpdatePaymentIdReportName;
            CLS_ReportInfo CLS_Report = RepBal.GetReport(rep_name);

            // The null test runs first and short-circuits, so Id is never read on a null result. A
            // report that is found but has an Id of zero or less is discarded and replaced by an
            // empty CLS_ReportInfo. Either way its properties are overwritten in memory below;
            // nothing is persisted unless the save branch runs.
            if (CLS_Report == null || !(CLS_Report.Id > 0))
                CLS_Report = new CLS_ReportInfo();
            CLS_Report.Name = rep_name;
            CLS_Report.Description = "Proceso para corregir los Ids de Pagos.";
            CLS_Report.ReportType = CLS_ReportInfo.eReportType.eSP;
            CLS_Report.SQLStatement = scrp_Auditoria;

            // report questions
            List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();

            // Both date filters are mandatory and use "=" as their compare operator.
            CLS_ReportQuestionInfo FirstQuestion = new CLS_ReportQuestionInfo();
            FirstQuestion.FilterName = "@FHA_ALTA_INIPARAM";
            FirstQuestion.FilterPrompt = "Fecha Inicial";
            FirstQuestion.FieldType = "FECHA";
            FirstQuestion.CompareOperator = "=";
            FirstQuestion.Obligatorio = true;
            Questions.Add(FirstQuestion);

            CLS_ReportQuestionInfo SecondQuestion = new CLS_ReportQuestionInfo();
            SecondQuestion.FilterName = "@FHA_ALTA_FINPARAM";
            SecondQuestion.FilterPrompt = "Fecha Final";
            SecondQuestion.FieldType = "FECHA";
            SecondQuestion.CompareOperator = "=";
            SecondQuestion.Obligatorio = true;
            Questions.Add(SecondQuestion);



            // The save runs only when ActualizarPorChk is true. When it is false, the report and
            // question list built above are thrown away.
            if (CLS_Report.ActualizarPorChk)
                resultado = RepBal.Save(CLS_Report, Questions);

            // A positive Id overrides whatever Save returned. For example, an existing report with
            // Id 42 returns 42 whether or not it was saved. A new report that is not saved returns
            // 0 unless its fresh object already carries a positive Id.
            if (CLS_Report.Id > 0)
                resultado = CLS_Report.Id;

            return resultado;
        }

        /// <summary>
        /// Registers the "AuditaNet_Auditoria3" report. It fills scr_Auditar3 with six resolved
        /// table names and asks for year, month, a stamping-date switch and origin, all mandatory.
        /// </summary>
        public int GetOrCreateReporteAuditoria3()
        {
            int resultado = 0;

            CLS_MAESTRA TablaMaestra = new CLS_MAESTRA();

            // init parameters
            string gMaestraSAT = TablaMaestra.GetHeaderTableName("gMaestraSAT");
            string gMaestra = TablaMaestra.GetHeaderTableName("gMaestra");
            string gRecibos = TablaMaestra.GetHeaderTableName("gRecibos");
            string gRecibosSAT = TablaMaestra.GetHeaderTableName("gRecibosSAT");
            string gComprobanteENC = TablaMaestra.GetHeaderTableName("gComprobanteENC");
            string gComprobanteSATENC = TablaMaestra.GetHeaderTableName("gComprobanteSATENC");

            // populate report query
            string scrp_Auditoria = Resources.scr_Auditar3;

            // Each token is wrapped in @ on both sides, so "@gMaestra@" cannot match inside
            // "@gMaestraSAT@", and these six replacements give the same result in any order.
            scrp_Auditoria = scrp_Auditoria.Replace("@gMaestraSAT@", gMaestraSAT);
            scrp_Auditoria = scrp_Auditoria.Replace("@gMaestra@", gMaestra);
            scrp_Auditoria = scrp_Auditoria.Replace("@gComprobanteSATENC@", gComprobanteSATENC);
            scrp_Auditoria = scrp_Auditoria.Replace("@gRecibosSAT@", gRecibosSAT);
            scrp_Auditoria = scrp_Auditoria.Replace("@gComprobanteENC@", gComprobanteENC);
            scrp_Auditoria = scrp_Auditoria.Replace("@gRecibos@", gRecibos);

            // create or update report
            CLS_ReportBAL RepBal = new CLS_ReportBAL();
            var rep_name = "AuditaNet_Auditoria3";
            CLS_ReportInfo CLS_Report = RepBal.GetReport(rep_name);

            if (CLS_Report == null || !(CLS_Report.Id > 0))
                CLS_Report = new CLS_ReportInfo();
            CLS_Report.Name = rep_name;
            CLS_Report.Description = "Reporte principal de auditoria de comprobantes 3.";
            CLS_Report.ReportType = CLS_ReportInfo.eReportType.eSP;
            CLS_Report.SQLStatement = scrp_Auditoria;

            // report questions
            List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo FirstQuestion = new CLS_ReportQuestionInfo();
            FirstQuestion.FilterName = "@ANIO";
            FirstQuestion.FilterPrompt = "Año";
            FirstQuestion.FieldType = "NUMERO";
            FirstQuestion.CompareOperator = "=";
            FirstQuestion.Obligatorio = true;
            Questions.Add(FirstQuestion);

            CLS_ReportQuestionInfo SecondQuestion = new CLS_ReportQuestionInfo();
            SecondQuestion.FilterName = "@MES";
            SecondQuestion.FilterPrompt = "Mes";
            SecondQuestion.FieldType = "NUMERO";
            SecondQuestion.CompareOperator = "=";
            SecondQuestion.Obligatorio = true;
            Questions.Add(SecondQuestion);

            // The stamping-date choice is declared as a NUMERO field, so the user supplies it as a
            // number rather than as text.
            CLS_ReportQuestionInfo ThirdQuestion = new CLS_ReportQuestionInfo();
            ThirdQuestion.FilterName = "@PORFECHATIMBRADO";
            ThirdQuestion.FilterPrompt = "Por Fecha de Timbrado";
            ThirdQuestion.FieldType = "NUMERO";
            ThirdQuestion.CompareOperator = "=";
            ThirdQuestion.Obligatorio = true;
            Questions.Add(ThirdQuestion);

            CLS_ReportQuestionInfo FourthQuestion = new CLS_ReportQuestionInfo();
            FourthQuestion.FilterName = "@ORIGEN";
            FourthQuestion.FilterPrompt = "Origen";
            FourthQuestion.FieldType = "TEXTO";
            FourthQuestion.CompareOperator = "=";
            FourthQuestion.Obligatorio = true;
            Questions.Add(FourthQuestion);

            if (CLS_Report.ActualizarPorChk)
                resultado = RepBal.Save(CLS_Report, Questions);

            if (CLS_Report.Id > 0)
                resultado = CLS_Report.Id;

            return resultado;
        }

        /// <summary>
        /// Registers the SAP modifications log report. Its SQL comes from
        /// ScriptsBitacoraModificaciones rather than from a resource, and no table names are
        /// substituted here.
        /// </summary>
        public int getOrCreateReportBitacoraModificaciones()
        {
            int resultado = 0;
            var bitacoraBAL = new CLS_Bitacora_UpdateAndExclude_PaperBAL();

            // create or update report
            var ReportBAL = new CLS_ReportBAL();
            var report_name = "BitacoradeModificacionesInterfaseSAP";
            var reportInfo = ReportBAL.GetReport(report_name);

            if (reportInfo == null || !(reportInfo.Id > 0))
                reportInfo = new CLS_ReportInfo();

            reportInfo.Name = report_name;
            reportInfo.Description = "Bitacora de Modificaciones de registros SAP Paper";
            reportInfo.ReportType = CLS_ReportInfo.eReportType.eSP;
            reportInfo.SQLStatement = bitacoraBAL.ScriptsBitacoraModificaciones();

            // report questions
            var Questions = new List<CLS_ReportQuestionInfo>();

            // None of these six questions sets Obligatorio, so each keeps the
            // CLS_ReportQuestionInfo default. Their operators are worded ("Mayor Igual a", "Igual
            // a") rather than written as the symbols the other reports use.
            var FechaInicialQuestion = new CLS_ReportQuestionInfo();
            var FechaFinalQuestion = new CLS_ReportQuestionInfo();
            var cfdiNumeroRegistroQuestion = new CLS_ReportQuestionInfo();
            var paymentNumeroRegistroQuestion = new CLS_ReportQuestionInfo();
            var cfdiFechasQuestion = new CLS_ReportQuestionInfo();
            var cfdiUUIDQuestion = new CLS_ReportQuestionInfo();

            FechaInicialQuestion.FilterName = "@FHAINI";
            FechaInicialQuestion.FilterPrompt = "Fecha Inicial";
            FechaInicialQuestion.FieldType = "FECHA";
            FechaInicialQuestion.CompareOperator = "Mayor Igual a";
            Questions.Add(FechaInicialQuestion);

            FechaFinalQuestion.FilterName = "@FHAFIN";
            FechaFinalQuestion.FilterPrompt = "Fecha Final";
            FechaFinalQuestion.FieldType = "FECHA";
            FechaFinalQuestion.CompareOperator = "Menor Igual a";
            Questions.Add(FechaFinalQuestion);

            cfdiNumeroRegistroQuestion.FilterName = "@CFDINUM";
            cfdiNumeroRegistroQuestion.FilterPrompt = "CfdiNumRegistroSAP";
            cfdiNumeroRegistroQuestion.FieldType = "TEXTO";
            cfdiNumeroRegistroQuestion.CompareOperator = "Igual a";
            Questions.Add(cfdiNumeroRegistroQuestion);

            paymentNumeroRegistroQuestion.FilterName = "@PAYMENTNUM";
            paymentNumeroRegistroQuestion.FilterPrompt = "PaymentNumRegistroSAP";
            paymentNumeroRegistroQuestion.FieldType = "TEXTO";
            paymentNumeroRegistroQuestion.CompareOperator = "Igual a";
            Questions.Add(paymentNumeroRegistroQuestion);

            cfdiFechasQuestion.FilterName = "@FXFECHAS";
            cfdiFechasQuestion.FilterPrompt = "Filtrar por Fechas (S ó N)";
            cfdiFechasQuestion.FieldType = "TEXTO";
            cfdiFechasQuestion.CompareOperator = "Igual a";
            // Pre-fills the date-filter switch with "S"; the prompt tells the user it accepts S or
            // N.
            cfdiFechasQuestion.DefaultValue = "S";
            Questions.Add(cfdiFechasQuestion);

            cfdiUUIDQuestion.FilterName = "@UUID";
            cfdiUUIDQuestion.FilterPrompt = "CfdiUUID";
            cfdiUUIDQuestion.FieldType = "TEXTO";
            cfdiUUIDQuestion.CompareOperator = "Igual a";
            Questions.Add(cfdiUUIDQuestion);

            if (reportInfo.ActualizarPorChk)
                resultado = ReportBAL.Save(reportInfo, Questions);

            if (reportInfo.Id > 0)
                resultado = reportInfo.Id;

            return resultado;
        }

        /// <summary>
        /// Mirrors the modifications log report question for question. It differs only in report
        /// name, description and script, which comes from ScriptsBitacoraExclusiones.
        /// </summary>
        public int getOrCreateReportBitacoraExclusiones()
        {
            int resultado = 0;
            var bitacoraBAL = new CLS_Bitacora_UpdateAndExclude_PaperBAL();

            // create or update report
            var ReportBAL = new CLS_ReportBAL();
            var report_name = "ReporteBitacoraExclusiones";
            var reportInfo = ReportBAL.GetReport(report_name);

            if (reportInfo == null || !(reportInfo.Id > 0))
                reportInfo = new CLS_ReportInfo();

            reportInfo.Name = report_name;
            reportInfo.Description = "Bitacora de Exclusiones de Pagos Paper";
            reportInfo.ReportType = CLS_ReportInfo.eReportType.eSP;
            reportInfo.SQLStatement = bitacoraBAL.ScriptsBitacoraExclusiones();

            // report questions
            var Questions = new List<CLS_ReportQuestionInfo>();

            var FechaInicialQuestion = new CLS_ReportQuestionInfo();
            var FechaFinalQuestion = new CLS_ReportQuestionInfo();
            var cfdiNumeroRegistroQuestion = new CLS_ReportQuestionInfo();
            var paymentNumeroRegistroQuestion = new CLS_ReportQuestionInfo();
            var cfdiFechasQuestion = new CLS_ReportQuestionInfo();
            var cfdiUUIDQuestion = new CLS_ReportQuestionInfo();

            FechaInicialQuestion.FilterName = "@FHAINI";
            FechaInicialQuestion.FilterPrompt = "Fecha Inicial";
            FechaInicialQuestion.FieldType = "FECHA";
            FechaInicialQuestion.CompareOperator = "Mayor Igual a";
            Questions.Add(FechaInicialQuestion);

            FechaFinalQuestion.FilterName = "@FHAFIN";
            FechaFinalQuestion.FilterPrompt = "Fecha Final";
            FechaFinalQuestion.FieldType = "FECHA";
            FechaFinalQuestion.CompareOperator = "Menor Igual a";
            Questions.Add(FechaFinalQuestion);

            cfdiNumeroRegistroQuestion.FilterName = "@CFDINUM";
            cfdiNumeroRegistroQuestion.FilterPrompt = "CfdiNumRegistroSAP";
            cfdiNumeroRegistroQuestion.FieldType = "TEXTO";
            cfdiNumeroRegistroQuestion.CompareOperator = "Igual a";
            Questions.Add(cfdiNumeroRegistroQuestion);

            paymentNumeroRegistroQuestion.FilterName = "@PAYMENTNUM";
            paymentNumeroRegistroQuestion.FilterPrompt = "PaymentNumRegistroSAP";
            paymentNumeroRegistroQuestion.FieldType = "TEXTO";
            paymentNumeroRegistroQuestion.CompareOperator = "Igual a";
            Questions.Add(paymentNumeroRegistroQuestion);

            cfdiFechasQuestion.FilterName = "@FXFECHAS";
            cfdiFechasQuestion.FilterPrompt = "Filtrar por Fechas (S ó N)";
            cfdiFechasQuestion.FieldType = "TEXTO";
            cfdiFechasQuestion.CompareOperator = "Igual a";
            cfdiFechasQuestion.DefaultValue = "S";
            Questions.Add(cfdiFechasQuestion);

            cfdiUUIDQuestion.FilterName = "@UUID";
            cfdiUUIDQuestion.FilterPrompt = "CfdiUUID";
            cfdiUUIDQuestion.FieldType = "TEXTO";
            cfdiUUIDQuestion.CompareOperator = "Igual a";
            Questions.Add(cfdiUUIDQuestion);

            if (reportInfo.ActualizarPorChk)
                resultado = ReportBAL.Save(reportInfo, Questions);

            if (reportInfo.Id > 0)
                resultado = reportInfo.Id;

            return resultado;
        }

        /// <summary>
        /// Registers "AuditaNet_Auditoria_FenreVik" from scr_Auditar_FenreVik, filling in three
        /// resolved table names and the literal observations key. It uses the same four mandatory
        /// questions as the Auditoria3 report.
        /// </summary>
        public int GetOrCreateReporteAuditoriaFenreVik()
        {
            int resultado = 0;

            CLS_MAESTRA TablaMaestra = new CLS_MAESTRA();

            // init parameters
            string gMaestraSAT = TablaMaestra.GetHeaderTableName("gMaestraSAT");
            string gMaestra = TablaMaestra.GetHeaderTableName("gMaestra");
            string gObserv_gMaestra = TablaMaestra.GetHeaderTableName("gMaestraObservaciones".ToString());

            // populate report query
            string scrp_Auditoria = Resources.scr_Auditar_FenreVik;

            scrp_Auditoria = scrp_Auditoria.Replace("@gMaestraSAT@", gMaestraSAT);
            scrp_Auditoria = scrp_Auditoria.Replace("@gMaestra@", gMaestra);
            // This must run before the "@Observ" replacement, because "@Observ" is a prefix of
            // "@Observ_gMaestra". Reversed, the longer token would turn into
            // "gMaestraObservaciones_gMaestra" and never receive the resolved table name.
            scrp_Auditoria = scrp_Auditoria.Replace("@Observ_gMaestra", gObserv_gMaestra);
            // Inserts the literal key text "gMaestraObservaciones", not the physical name that
            // GetHeaderTableName resolved for that key.
            scrp_Auditoria = scrp_Auditoria.Replace("@Observ", "gMaestraObservaciones".ToString());

            // create or update report
            CLS_ReportBAL RepBal = new CLS_ReportBAL();
            var rep_name = "AuditaNet_Auditoria_FenreVik";
            CLS_ReportInfo CLS_Report = RepBal.GetReport(rep_name);

            if (CLS_Report == null || !(CLS_Report.Id > 0))
                CLS_Report = new CLS_ReportInfo();
            CLS_Report.Name = rep_name;
            CLS_Report.Description = "Reporte principal de auditoria de comprobantes fenreVik.";
            CLS_Report.ReportType = CLS_ReportInfo.eReportType.eSP;
            CLS_Report.SQLStatement = scrp_Auditoria;

            // report questions
            List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo FirstQuestion = new CLS_ReportQuestionInfo();
            FirstQuestion.FilterName = "@ANIO";
            FirstQuestion.FilterPrompt = "Año";
            FirstQuestion.FieldType = "NUMERO";
            FirstQuestion.CompareOperator = "=";
            FirstQuestion.Obligatorio = true;
            Questions.Add(FirstQuestion);

            CLS_ReportQuestionInfo SecondQuestion = new CLS_ReportQuestionInfo();
            SecondQuestion.FilterName = "@MES";
            SecondQuestion.FilterPrompt = "Mes";
            SecondQuestion.FieldType = "NUMERO";
            SecondQuestion.CompareOperator = "=";
            SecondQuestion.Obligatorio = true;
            Questions.Add(SecondQuestion);

            CLS_ReportQuestionInfo ThirdQuestion = new CLS_ReportQuestionInfo();
            ThirdQuestion.FilterName = "@PORFECHATIMBRADO";
            ThirdQuestion.FilterPrompt = "Por Fecha de Timbrado";
            ThirdQuestion.FieldType = "NUMERO";
            ThirdQuestion.CompareOperator = "=";
            ThirdQuestion.Obligatorio = true;
            Questions.Add(ThirdQuestion);

            CLS_ReportQuestionInfo FourthQuestion = new CLS_ReportQuestionInfo();
            FourthQuestion.FilterName = "@ORIGEN";
            FourthQuestion.FilterPrompt = "Origen";
            FourthQuestion.FieldType = "TEXTO";
            FourthQuestion.CompareOperator = "=";
            FourthQuestion.Obligatorio = true;
            Questions.Add(FourthQuestion);

            if (CLS_Report.ActualizarPorChk)
                resultado = RepBal.Save(CLS_Report, Questions);

            if (CLS_Report.Id > 0)
                resultado = CLS_Report.Id;

            return resultado;
        }


        /// <summary>
        /// Registers the SAT VAT refund calculation report. It is static, so it can be called
        /// without an instance; it touches no instance members. Five resolved table names fill
        /// @-delimited tokens, and two mandatory date questions use "=".
        /// </summary>
        public static int GetOrCreateReportedevoluciónIVASAT()
        {
            int resultado = 0;

            CLS_MAESTRA TablaMaestra = new CLS_MAESTRA();

            // init parameters
            string gPagosERP = TablaMaestra.GetHeaderTableName("PagosERP");
            string gPagosDoctoRelacionadoSAT = TablaMaestra.GetHeaderTableName("ComplementosPagosDoctoRelacionadoSAT");
            string gPolizasSat = TablaMaestra.GetHeaderTableName("ContaNET_NewPolizasSAT");
            string gComplementosPagosPagoSAT = TablaMaestra.GetHeaderTableName("ComplementosPagosPagoSAT");
            // Despite its variable name, this holds the header table for the gComprobanteSATENC
            // key, which fills the @GCOMPROBANTE@ token.
            string gComprobanteENC_RECIBOS = TablaMaestra.GetHeaderTableName("gComprobanteSATENC");

            // populate report query
            string scrp = Resources.rpt_aud_DevolucionIVASAT;

            scrp = scrp.Replace("@PagosERP@", gPagosERP);
            scrp = scrp.Replace("@PagosDoctoRelacionado@", gPagosDoctoRelacionadoSAT);
            scrp = scrp.Replace("@PolizasSAT@", gPolizasSat);
            scrp = scrp.Replace("@CompPagosPago@", gComplementosPagosPagoSAT);
            scrp = scrp.Replace("@GCOMPROBANTE@", gComprobanteENC_RECIBOS);


            // create or update report
            CLS_ReportBAL RepBal = new CLS_ReportBAL();
            var rep_name = "AuditaNet_ReporteDevoluciónIVASAT";
            CLS_ReportInfo CLS_Report = RepBal.GetReport(rep_name);

            if (CLS_Report == null || !(CLS_Report.Id > 0))
                CLS_Report = new CLS_ReportInfo();
            CLS_Report.Name = rep_name;
            CLS_Report.Description = "Cálculo del IVA SAT.";
            CLS_Report.ReportType = CLS_ReportInfo.eReportType.eSP;
            CLS_Report.SQLStatement = scrp;

            // report questions
            List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo Question0 = new CLS_ReportQuestionInfo();
            Question0.FilterName = "@FHAINI";
            Question0.FilterPrompt = "Fecha Inicial";
            Question0.FieldType = "FECHA";
            Question0.CompareOperator = "=";
            Question0.Obligatorio = true;
            Questions.Add(Question0);

            CLS_ReportQuestionInfo Question1 = new CLS_ReportQuestionInfo();
            Question1.FilterName = "@FHAFIN";
            Question1.FilterPrompt = "Fecha final";
            Question1.FieldType = "FECHA";
            Question1.CompareOperator = "=";
            Question1.Obligatorio = true;
            Questions.Add(Question1);

            if (CLS_Report.ActualizarPorChk)
                resultado = RepBal.Save(CLS_Report, Questions);

            if (CLS_Report.Id > 0)
                resultado = CLS_Report.Id;

            return resultado;
        }

        /// <summary>
        /// Registers "Comprobantes_Con_Detalle_SAT". It fills scr_ComprobantesDetalladoSAT with
        /// header and detail table names and asks for a date range, origin and type (both
        /// mandatory, with help lists), and optional issuer and receiver RFCs.
        /// </summary>
        public int GetOrCreateReporteComprobantesDetalladoSAT()
        {
            int resultado = 0;

            CLS_MAESTRA TablaMaestra = new CLS_MAESTRA();

            // init parameters
            string gMaestraSAT = TablaMaestra.GetHeaderTableName("gMaestraSAT");
            string gComprobanteSATENC = TablaMaestra.GetHeaderTableName("gComprobanteSATENC");
            // GetDetailTableName with the same key returns the detail counterpart of
            // gComprobanteSATENC, which fills GCOMPROBANTESATDET. The bare uppercase tokens share
            // prefixes but none contains another, so the order of the replacements below does not
            // change the result.
            string gComprobanteSATDET = TablaMaestra.GetDetailTableName("gComprobanteSATENC");
            string gComplementosPagosPagoSAT = TablaMaestra.GetHeaderTableName("ComplementosPagosPagoSAT");

            // populate report query
            string scrp = Resources.scr_ComprobantesDetalladoSAT
                                            .Replace("GMAESTRASAT", gMaestraSAT)
                                            .Replace("GCOMPROBANTESATENC", gComprobanteSATENC)
                                            .Replace("GCOMPROBANTESATDET", gComprobanteSATDET)
                                            .Replace("COMPLEMENTOSPAGOSPAGOSAT", gComplementosPagosPagoSAT);


            // create or update report
            CLS_ReportBAL RepBal = new CLS_ReportBAL();
            var rep_name = "Comprobantes_Con_Detalle_SAT";
            CLS_ReportInfo CLS_Report = RepBal.GetReport(rep_name);

            if (CLS_Report == null || !(CLS_Report.Id > 0))
                CLS_Report = new CLS_ReportInfo();
            CLS_Report.Name = rep_name;
            CLS_Report.Description = "Reporte con detalles SAT";
            CLS_Report.ReportType = CLS_ReportInfo.eReportType.eSP;
            CLS_Report.SQLStatement = scrp;

            // report questions
            List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo Question0 = new CLS_ReportQuestionInfo();
            Question0.FilterName = "@FHAINI";
            Question0.FilterPrompt = "FECHA INICIO";
            Question0.FieldType = "FECHA";
            // This report uses the symbols ">=" and "<=" to bound the date range, where the other
            // reports use "=" or worded operators.
            Question0.CompareOperator = ">=";
            Question0.Obligatorio = true;
            Questions.Add(Question0);

            CLS_ReportQuestionInfo Question1 = new CLS_ReportQuestionInfo();
            Question1.FilterName = "@FHAFIN";
            Question1.FilterPrompt = "FECHA FINAL";
            Question1.FieldType = "FECHA";
            Question1.CompareOperator = "<=";
            Question1.Obligatorio = true;
            Questions.Add(Question1);


            CLS_ReportQuestionInfo Question2 = new CLS_ReportQuestionInfo();
            Question2.FilterName = "@ORIGEN";
            Question2.FilterPrompt = "ORIGEN";
            Question2.FieldType = "CLAVE";
            Question2.CompareOperator = "=";
            // GetOrCreateHelp runs while the questions are being built, so it executes on every
            // call, even when ActualizarPorChk is false and the report is never saved. The same
            // holds for the type help below.
            Question2.HelpId = new CLS_gOrigen().GetOrCreateHelp();
            Question2.Obligatorio = true;
            Questions.Add(Question2);

            CLS_ReportQuestionInfo Question3 = new CLS_ReportQuestionInfo();
            Question3.FilterName = "@TIPO";
            Question3.FilterPrompt = "TIPO";
            Question3.FieldType = "CLAVE";
            Question3.CompareOperator = "=";
            Question3.HelpId = new CLS_gTipoComprobante().GetOrCreateHelp();
            Question3.Obligatorio = true;
            Questions.Add(Question3);

            // The issuer and receiver RFC filters are explicitly optional; every other question in
            // this report is mandatory.
            CLS_ReportQuestionInfo Question4 = new CLS_ReportQuestionInfo();
            Question4.FilterName = "@RFC_EMISOR";
            Question4.FilterPrompt = "EMISOR";
            Question4.FieldType = "CLAVE";
            Question4.CompareOperator = "=";
            Question4.Obligatorio = false;
            Questions.Add(Question4);

            CLS_ReportQuestionInfo Question5 = new CLS_ReportQuestionInfo();
            Question5.FilterName = "@RFC_RECEPTOR";
            Question5.FilterPrompt = "RECEPTOR";
            Question5.FieldType = "CLAVE";
            Question5.CompareOperator = "=";
            Question5.Obligatorio = false;
            Questions.Add(Question5);

            // Returns as the other report methods do: the saved result, replaced by the report's
            // Id whenever that Id is positive.
            if (CLS_Report.ActualizarPorChk)
                resultado = RepBal.Save(CLS_Report, Questions);

            if (CLS_Report.Id > 0)
                resultado = CLS_Report.Id;

            return resultado;
        }
    }
}
