/*
 * Registers the report definitions behind the advanced searches over imported comprobantes, and
 * builds index text for two tables whose names come from CLS_ComplementosPagosSATDAL. The two
 * plain GetOrCreate methods look a report up by name through CLS_ReportBAL, overwrite its name,
 * description, type and SQL with an embedded Resources script, attach eight filter questions, and
 * save only when the report's ActualizarPorChk flag is set. The three "Mejorada" methods instead
 * pass a name, script, question list and description to CLS_ReportsDAL.GetOrCreateReport and
 * return its int result. The AuditaNET and Guardata variants of each pair differ only in script
 * resource, report-name constant and description text.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.Pagos;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    public partial class CLS_Reports_BAL
    {
        #region Públicos        

        /// <summary>
        /// Returns the string produced by GenerateSQLNonClusteredIndex for the table named by
        /// BookName2, keyed on Num_Doc then OperacionIdSAT, both ascending, with FHA_ALTA passed as
        /// the extra column list.
        /// </summary>
        public string BuildIndexComplementoPago()
        {            
            // The dictionary's insertion order is the order in which the two key columns are
            // handed over, so swapping the entries changes the column order passed to the
            // generator.
            return GenerateSQLNonClusteredIndex(
                    new CLS_ComplementosPagosSATDAL().BookName2,
                    ReportDashboardCFDIParcialidades,
                    new Dictionary<string, string>
                        {
                            { "Num_Doc", "ASC" },
                            { "OperacionIdSAT", "ASC" }
                        },
                     new List<string>
                        {
                            "FHA_ALTA"
                        }
                );
        }

        /// <summary>
        /// Same generator as BuildIndexComplementoPago but for the table named by BookName3, keyed
        /// on IdDocumentoSAT then OperacionIdSAT ascending.
        /// </summary>
        public string BuildIndexComplementoPagoDoctoRel()
        {
            // Null is passed where the other builder passes its FHA_ALTA list, so this index gets
            // no extra columns from the caller.
            return GenerateSQLNonClusteredIndex(
                    new CLS_ComplementosPagosSATDAL().BookName3,
                    ReportDashboardCFDIParcialidades,
                    new Dictionary<string, string>
                        {
                            { "IdDocumentoSAT", "ASC" },
                            { "OperacionIdSAT", "ASC" }
                        },
                    null
                );
        }

        /// <summary>
        /// Ensures the AuditaNET advanced-search report exists with current settings and returns an
        /// id-like int. An existing report is reused and has its fields overwritten every call; a
        /// missing one starts as a fresh CLS_ReportInfo. The question list is built every time but
        /// only reaches storage through Save, which runs only when ActualizarPorChk is true.
        /// </summary>
        public int GetOrCreateBusquedaAvanzada()
        {
            // Stays 0 when Save is skipped and the report has no positive Id, which is how a
            // caller sees that nothing was registered.
            int _resReturn = 0;
            CLS_MAESTRA _cmdMaestra = new CLS_MAESTRA();
            // The SQL text comes from an embedded resource, so changing the query means editing
            // the resource, not this method.
            var scr_BusquedaAvanzada = Resources.scr_AuditaNET_BusquedaAvanzada;
            var _REPORTBAL = new CLS_ReportBAL();
            var _nameReport = BusquedaAvanzadaComprobantesImportadosSAT;
            // Lookup is by report name, so the name constant is the key that ties later calls to
            // the same stored report.
            CLS_ReportInfo _report = _REPORTBAL.GetReport(_nameReport);
            // Both a missing report and one with Id zero or less are replaced by a new object,
            // discarding whatever was loaded.
            if(_report == null || !(_report.Id > 0))
                _report = new CLS_ReportInfo();

            // These assignments run for existing reports too, so a stored description or SQL that
            // differs is overwritten on the next save.
            _report.Name = _nameReport;
            _report.Description = "Busqueda Avanzada de Comprobantes Importados SAT.";
            _report.ReportType = CLS_ReportInfo.eReportType.Sistema;
            _report.SQLStatement = scr_BusquedaAvanzada;
            // Eight questions, all required, all compared with "="; every one except
            // @ChkRangoFecha is typed TEXTO, including the two dates.
            var _reportQuestionList = new List<CLS_ReportQuestionInfo>();
            var _chkFechaISSDT = new CLS_ReportQuestionInfo { FilterName = "@FINI", FilterPrompt = "Fecha Inicial", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkFechaISSDT);
            var _chkFechaISSDT1 = new CLS_ReportQuestionInfo { FilterName = "@FFINAL", FilterPrompt = "Fecha Final", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkFechaISSDT1);
            var _chkValores = new CLS_ReportQuestionInfo { FilterName = "@Valores", FilterPrompt = "Valores", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkValores);
            var _chkOrigen = new CLS_ReportQuestionInfo { FilterName = "@Origen", FilterPrompt = "Origen", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkOrigen);
            // The only question typed NUMERO; the others are passed as text.
            var _chkRangoFecha = new CLS_ReportQuestionInfo { FilterName = "@ChkRangoFecha", FilterPrompt = "Rango de Fecha RFC", FieldType = "NUMERO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkRangoFecha);

            var _chkBUSPOR = new CLS_ReportQuestionInfo { FilterName = "@BusquedaPor", FilterPrompt = "Buscar por", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkBUSPOR);
            var _chkUser = new CLS_ReportQuestionInfo { FilterName = "@USR", FilterPrompt = "USR", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkUser);
            var _chkCampoFecha = new CLS_ReportQuestionInfo { FilterName = "@CampoFecha", FilterPrompt = "CampoFecha", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkCampoFecha);

            // Save runs only when the report's ActualizarPorChk flag is true; otherwise the stored
            // questions and SQL are left as they are.
            if (_report.ActualizarPorChk)
                _resReturn = _REPORTBAL.Save(_report, _reportQuestionList);
            // A positive Id overrides the Save result. Example: a stored report with Id 42 returns
            // 42 whether or not Save ran; a new report keeps the Save return value unless Save set
            // a positive Id on it.
            if (_report.Id > 0)
                _resReturn = _report.Id;

            // Returns 0 when the flag was false and no positive Id exists.
            return _resReturn;
        }

        /// <summary>
        /// Guardata counterpart of GetOrCreateBusquedaAvanzada: same eight required questions, same
        /// save rule and same return logic, but using the Guardata script, the
        /// BusquedaAvanzadaComprobantesImportados name and its own description.
        /// </summary>
        public int GetOrCreateBusquedaAvanzadaGuardata()
        {
            int _resReturn = 0;
            CLS_MAESTRA _cmdMaestra = new CLS_MAESTRA();
            var scr_BusquedaAvanzadaGuardata = Resources.scr_Guardata_BusquedaAvanzada;
            var _REPORTBAL = new CLS_ReportBAL();
            var _nameReport = BusquedaAvanzadaComprobantesImportados;
            CLS_ReportInfo _report = _REPORTBAL.GetReport(_nameReport);
            // As in the AuditaNET variant, a loaded report with a non-positive Id is thrown away
            // and replaced.
            if (_report == null || !(_report.Id > 0))
                _report = new CLS_ReportInfo();

            _report.Name = _nameReport;
            _report.Description = "Busqueda Avanzada de Comprobantes Importados.";
            _report.ReportType = CLS_ReportInfo.eReportType.Sistema;
            _report.SQLStatement = scr_BusquedaAvanzadaGuardata;
            var _reportQuestionList = new List<CLS_ReportQuestionInfo>();
            var _chkFechaISSDT = new CLS_ReportQuestionInfo { FilterName = "@FINI", FilterPrompt = "Fecha Inicial", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkFechaISSDT);
            var _chkFechaISSDT1 = new CLS_ReportQuestionInfo { FilterName = "@FFINAL", FilterPrompt = "Fecha Final", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkFechaISSDT1);
            var _chkValores = new CLS_ReportQuestionInfo { FilterName = "@Valores", FilterPrompt = "Valores", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkValores);
            var _chkOrigen = new CLS_ReportQuestionInfo { FilterName = "@Origen", FilterPrompt = "Origen", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkOrigen);
            var _chkRangoFecha = new CLS_ReportQuestionInfo { FilterName = "@ChkRangoFecha", FilterPrompt = "Rango de Fecha RFC", FieldType = "NUMERO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkRangoFecha);

            var _chkBUSPOR = new CLS_ReportQuestionInfo { FilterName = "@BusquedaPor", FilterPrompt = "Buscar por", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkBUSPOR);
            var _chkUser = new CLS_ReportQuestionInfo { FilterName = "@USR", FilterPrompt = "USR", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkUser);
            var _chkCampoFecha = new CLS_ReportQuestionInfo { FilterName = "@CampoFecha", FilterPrompt = "CampoFecha", FieldType = "TEXTO", CompareOperator = "=", Obligatorio = true };
            _reportQuestionList.Add(_chkCampoFecha);

            // Without ActualizarPorChk set, the freshly built questions are never stored and only
            // an existing positive Id can be returned.
            if (_report.ActualizarPorChk)
                _resReturn = _REPORTBAL.Save(_report, _reportQuestionList);
            if (_report.Id > 0)
                _resReturn = _report.Id;

            return _resReturn;
        }

        /// <summary>
        /// Registers the AuditaNET improved advanced-search report by handing the name constant,
        /// embedded script, question list and description to CLS_ReportsDAL.GetOrCreateReport,
        /// whose int result is returned unchanged.
        /// </summary>
        public int GetOrCreateBusquedaAvanzadaMejorada()
        {
            try
            {
                // Seventeen questions; only @TIPOFECHA, @ORIGEN, @TIPO and @ESTATUS are required,
                // the rest are optional with an empty default. All use the operator text "Igual a"
                // rather than "=" as in the older reports, and the last two (@NUMPAGINA and
                // @PAGINAR) carry paging input.
                var _reportQuestionList = new List<CLS_ReportQuestionInfo>()
                {
                    //Parametros para búsquedas avanzadas mejoradas.
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Tipo de fecha",FilterName="@TIPOFECHA"        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="ANIO",FilterName="@ANIO"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="MES",FilterName="@MES"                        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Fecha Inicial",FilterName="@FHAINI"          ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Fecha Final",FilterName="@FHAFIN"            ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Origen",FilterName="@ORIGEN"                  ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Tipo",FilterName="@TIPO"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="RFC Emisor",FilterName="@RFCEMISOR"            ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="RFC Receptor",FilterName="@RFCRECEPTOR"        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Estatus",FilterName="@ESTATUS"                ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Serie",FilterName="@SERIE"                    ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="FOLIO",FilterName="@FOLIO"                    ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="SIGNO",FilterName="@SIGNO"                    ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="CANTIDAD",FilterName="@CANTIDAD"              ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Numero de pagina",FilterName="@NUMPAGINA"      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="UUID",FilterName="@UUID"                        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Cantidad de comprobantes por pagina",FilterName="@PAGINAR"                        ,FieldType="TEXTO",CompareOperator = "Igual a"}
                };

                var scr_BusquedaAvanzadaMejorada = Resources.scr_AuditaNet_BusquedaAvanzadaMejorada;
                CLS_ReportsDAL _report = new CLS_ReportsDAL();
                // Lookup, creation and any update of the stored report are all done inside
                // GetOrCreateReport; this method only supplies the definition.
                return _report.GetOrCreateReport(BusquedaAvanzadaMejoradaComprobantesImportadosSAT, scr_BusquedaAvanzadaMejorada, _reportQuestionList, "Busqueda Avanzada Mejorada de Comprobantes Importados SAT");
            }
            catch (Exception exe)
            {
                // Rethrows as a plain Exception whose message is the failing method's name, a
                // colon and the original message; for a method named Load failing with "timeout"
                // the text is "Load: timeout". Only the text is carried over, since the caught
                // exception is not attached as inner exception.
                throw new Exception(string.Format("{0}: {1}", exe.TargetSite.Name, exe.Message));
            }
        }

        /// <summary>
        /// Guardata counterpart of GetOrCreateBusquedaAvanzadaMejorada, with the same seventeen
        /// questions, the Guardata script and the BusquedaAvanzadaMejoradaComprobantesImportados
        /// name.
        /// </summary>
        public int GetOrCreateBusquedaAvanzadaMejoradaGuardata()
        {
            try
            {
                // Same list and same four required filters as the AuditaNET version; keeping the
                // two lists in step keeps both reports asking for the same inputs.
                var _reportQuestionList = new List<CLS_ReportQuestionInfo>()
                {
                    //Parametros para búsquedas avanzadas mejoradas.
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Tipo de fecha",FilterName="@TIPOFECHA"        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="ANIO",FilterName="@ANIO"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="MES",FilterName="@MES"                        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Fecha Inicial",FilterName="@FHAINI"          ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Fecha Final",FilterName="@FHAFIN"            ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Origen",FilterName="@ORIGEN"                  ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Tipo",FilterName="@TIPO"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="RFC Emisor",FilterName="@RFCEMISOR"            ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="RFC Receptor",FilterName="@RFCRECEPTOR"          ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Estatus",FilterName="@ESTATUS"                  ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Serie",FilterName="@SERIE"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="FOLIO",FilterName="@FOLIO"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="SIGNO",FilterName="@SIGNO"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="CANTIDAD",FilterName="@CANTIDAD"                ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Numero de pagina",FilterName="@NUMPAGINA"        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="UUID",FilterName="@UUID"                          ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Cantidad de comprobantes por pagina",FilterName="@PAGINAR"                        ,FieldType="TEXTO",CompareOperator = "Igual a"}
                };

                var scr_BusquedaAvanzadaMejorada = Resources.scr_Guardata_BusquedaAvanzadaMejorada;
                CLS_ReportsDAL _report = new CLS_ReportsDAL();
                // Only the name constant, script resource and description differ from the
                // AuditaNET call.
                return _report.GetOrCreateReport(BusquedaAvanzadaMejoradaComprobantesImportados, scr_BusquedaAvanzadaMejorada, _reportQuestionList, "Busqueda Avanzada Mejorada de Comprobantes Importados");
            }
            catch (Exception exe)
            {
                // Same wrapping as the other Mejorada methods: method name and message joined by
                // ": ", with the original exception dropped.
                throw new Exception(string.Format("{0}: {1}", exe.TargetSite.Name, exe.Message));
            }
        }

        /// <summary>
        /// Registers the AuditaNET monthly summary report for the improved search through the same
        /// GetOrCreateReport path, with fifteen questions instead of seventeen.
        /// </summary>
        public int GetOrCreateResumenBusquedaAvanzadaMejorada()
        {
            try
            {
                // Identical to the improved-search list except that @NUMPAGINA and @PAGINAR are
                // left out, so this report takes no paging input.
                var _reportQuestionList = new List<CLS_ReportQuestionInfo>()
                {
                    //Parametros para resumen mensual de búsquedas avanzadas mejoradas.
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Tipo de fecha",FilterName="@TIPOFECHA"        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="ANIO",FilterName="@ANIO"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="MES",FilterName="@MES"                        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Fecha Inicial",FilterName="@FHAINI"          ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Fecha Final",FilterName="@FHAFIN"            ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Origen",FilterName="@ORIGEN"                  ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Tipo",FilterName="@TIPO"                      ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="RFC Emisor",FilterName="@RFCEMISOR"            ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="RFC Receptor",FilterName="@RFCRECEPTOR"        ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = true ,   DefaultValue = "",FilterPrompt="Estatus",FilterName="@ESTATUS"                ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="Serie",FilterName="@SERIE"                    ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="FOLIO",FilterName="@FOLIO"                    ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="SIGNO",FilterName="@SIGNO"                    ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="CANTIDAD",FilterName="@CANTIDAD"              ,FieldType="TEXTO",CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo { Obligatorio = false ,  DefaultValue = "",FilterPrompt="UUID",FilterName="@UUID"                        ,FieldType="TEXTO",CompareOperator = "Igual a"}
                };

                // Uses the monthly-summary script resource, not the improved-search one, while
                // sharing its filter names.
                var scr_ResumenBusquedaAvanzadaMejorada = Resources.scr_AuditaNet_ResumenMensualBusquedaAvanzadaMejorada;
                CLS_ReportsDAL _report = new CLS_ReportsDAL();
                // Stored under the ResumenBusquedaAvanzadaMejoradaSAT name constant, which keeps
                // it separate from the non-summary report.
                return _report.GetOrCreateReport(ResumenBusquedaAvanzadaMejoradaSAT, scr_ResumenBusquedaAvanzadaMejorada, _reportQuestionList, "Resumen Busqueda Avanzada Mejorada de Comprobantes Importados SAT");
            }
            catch (Exception exe)
            {
                // Same message format as the other wrappers: method name, colon, original message.
                throw new Exception(string.Format("{0}: {1}", exe.TargetSite.Name, exe.Message));
            }
        }
        #endregion Públicos
    }
}
