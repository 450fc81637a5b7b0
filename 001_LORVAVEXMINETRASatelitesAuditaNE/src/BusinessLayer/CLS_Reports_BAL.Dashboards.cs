/*
 * Builds and registers the definitions of several tax and dashboard reports in the report catalog,
 * and returns the stored report id where a method returns one. Most methods follow the same
 * sequence. They look the report up by name through CLS_ReportBAL.GetReport and fall back to a
 * fresh CLS_ReportInfo. They then overwrite its name, description, type, SQL text and
 * stored-procedure name, and build the list of prompts. They save only when ActualizarPorChk is
 * true and return the id they know. The SQL comes from Resources or a StringBuilder, with names
 * from CLS_MAESTRA spliced in. Three methods instead pass name, SQL, prompts and description to
 * CLS_ReportsDAL.GetOrCreateReport, and three void methods forward to ReportsGBAL.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using System;
using System.Collections.Generic;
using System.Text;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    public partial class CLS_Reports_BAL
    {
        /// <summary>
        /// Defines the local-taxes report and returns its id, or 0 when the report neither exists
        /// nor gets saved. The same steps are repeated, with small changes, by the methods that
        /// follow.
        /// </summary>
        public int GetOrCreateReportImpuestosLocales()
        {
            try
            {
                int ReportId = 0;
                CLS_MAESTRA cls_maestra = new CLS_MAESTRA();

                // The resource text must contain a {0} placeholder for the table name, and any
                // literal braces in it must be doubled, because string.Format is applied to it.
                string query = Resources.GetImpuestosLocales;

                // Only the header table name for "ImpuestosTrasladosLocalesSAT" is substituted, so
                // the resource must not use a {1} placeholder or string.Format throws a
                // FormatException.
                query = string.Format(query, cls_maestra.GetHeaderTableName("ImpuestosTrasladosLocalesSAT"));
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                // The lookup key is the class member named GetImpuestosLocales, not the resource
                // of the same name that supplies the SQL.
                CLS_ReportInfo reportInfo = reportBAL.GetReport(GetImpuestosLocales);

                // A null result and a non-positive Id are both treated as "not found", and a blank
                // object replaces them so the fields set below start clean.
                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                }

                // These assignments run even for an existing report, so every call re-applies the
                // current name, description, SQL and procedure name to the in-memory object before
                // the save decision.
                reportInfo.Name = GetImpuestosLocales;
                reportInfo.Description = "Reporte usado para la ventana xANC11011 para obtener los impuestos locales";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Simple;
                reportInfo.SQLStatement = query;
                // The procedure name is the fixed prefix plus the report name; for a report named
                // "X" it becomes "usp_RPT_X".
                reportInfo.StoredProcedure = "usp_RPT_" + GetImpuestosLocales;

                // All three prompts are mandatory with empty defaults. FilterName keeps the
                // leading @ that SQL parameters use.
                List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Mostrar en Moneda Nacional", FilterName = "@EN_MONEDA_NACIONAL",
                        FieldType = "NUMERO", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Inicial", FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Final", FilterName = "@FECHA_FINAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    }
                };
                // The prompts are built even when no save happens. Save runs only when
                // ActualizarPorChk is true, and for a fresh object that is whatever value it was
                // constructed with.
                if (reportInfo.ActualizarPorChk) ReportId = reportBAL.Save(reportInfo, reportQuestions);

                // A positive Id on the object overrides the value returned by Save. For an
                // existing report with Id 12, the method returns 12 whether or not it saved. For a
                // new, unsaved one it returns 0.
                if (reportInfo.Id > 0) ReportId = reportInfo.Id;
                return ReportId;
            }
            catch (Exception ex)
            {
                // TargetSite is the method where the exception was raised, which may be a callee,
                // so the message reads "<thrower>: <message>" and the original exception is not
                // attached.
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Defines the SAT-taxes report and follows the same lookup, overwrite and conditional-save
        /// steps as the local-taxes method.
        /// </summary>
        public int GetOrCreateReportImpuestosSAT()
        {
            try
            {
                int ReportId = 0;
                CLS_MAESTRA cls_maestra = new CLS_MAESTRA();

                string query = Resources.GetImpuestosSAT;
                // Two placeholders are filled here: {0} gets the header table name and {1} the
                // detail table name for "gComprobanteSATENC".
                query = string.Format(query, cls_maestra.GetHeaderTableName("gComprobanteSATENC"), cls_maestra.GetDetailTableName("gComprobanteSATENC"));
                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(GetImpuestosSAT);

                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                }

                reportInfo.Name = GetImpuestosSAT;
                reportInfo.Description = "Reporte usado para la ventana xANC11011 para obtener los impuestos SAT";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Simple;
                reportInfo.SQLStatement = query;
                reportInfo.StoredProcedure = "usp_RPT_" + GetImpuestosSAT;

                List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Mostrar en Moneda Nacional", FilterName = "@EN_MONEDA_NACIONAL",
                        FieldType = "NUMERO", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Inicial", FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Final", FilterName = "@FECHA_FINAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    }
                };
                // Save depends only on ActualizarPorChk, so an existing report whose flag is false
                // keeps the stored definition and only its Id is returned.
                if (reportInfo.ActualizarPorChk) ReportId = reportBAL.Save(reportInfo, reportQuestions);

                if (reportInfo.Id > 0) ReportId = reportInfo.Id;
                return ReportId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Defines the report that counts comprobantes for analysis. Its SQL resource is used
        /// as-is, with no table names substituted.
        /// </summary>
        public int GetOrCreateReportAnalisisDescargadoSAT()
        {
            try
            {
                int ReportId = 0;

                string reportName = ReportAnalisisDescargado;
                // No string.Format or Replace is applied, so any placeholders in this resource
                // reach the stored SQLStatement literally.
                string query = Resources.Get_Report_Analisis_Descargado;

                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(reportName);

                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                }

                reportInfo.Name = reportName;
                reportInfo.Description = "Conteo de comprobantes de la gMaestraSAT para el analisis";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Simple;
                reportInfo.SQLStatement = query;
                reportInfo.StoredProcedure = "usp_RPT_" + reportName;

                // Five prompts are defined. Direction and the two dates are mandatory, while RFC
                // and Licencia are optional, and the date parameters here are named @FHA_INICIAL
                // and @FHA_FINAL.
                List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Direccion del CFDI: ", FilterName = "@DIRECCION_CFDI", FieldType = "TEXTO", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Inicial: ", FilterName = "@FHA_INICIAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Final: ", FilterName = "@FHA_FINAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = false, DefaultValue = "", FilterPrompt = "RFC", FilterName = "@RFC", FieldType = "TEXTO", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = false, DefaultValue = "", FilterPrompt = "Licencia", FilterName = "@LICENCIA", FieldType = "TEXTO", CompareOperator = "Igual a"
                    },
                };
                if (reportInfo.ActualizarPorChk) ReportId = reportBAL.Save(reportInfo, reportQuestions);

                if (reportInfo.Id > 0) ReportId = reportInfo.Id;
                return ReportId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Defines the income/expense dashboard report on CFDI, partial payments and payment
        /// methods. The prompt list is built only when a save will happen.
        /// </summary>
        public int GetOrCreateReportDashboardCFDIParcialidades()
        {
            try
            {
                int ReportId = 0;

                string reportName = ReportDashboardCFDIParcialidades;
                string querySql = Resources.Get_Dashboard_AN_CFDI_Parcialidades;

                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(reportName);

                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                }

                reportInfo.Name = reportName;
                // The description is prefixed with the version text that GetQueryVersion extracts
                // from the SQL, in parentheses, so the catalog shows which query revision is
                // stored.
                reportInfo.Description = "(" + GetQueryVersion(querySql) + ") Reporte para los Dashboards Ingreso / Egreso de AuditaNet sobre CFDI, Parcialidades & Metodos de Pago";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Simple;
                // This uses Replace rather than string.Format: only the literal "{0}" is swapped
                // for the report name, and any other braces in the SQL are left untouched.
                reportInfo.SQLStatement = querySql.Replace("{0}", reportName);
                reportInfo.StoredProcedure = "usp_RPT_" + reportName;

                // When ActualizarPorChk is false, nothing is saved and the field changes above
                // stay only in memory, so the stored definition remains as it was.
                if (reportInfo.ActualizarPorChk)
                {
                    List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>()
                    {
                        new CLS_ReportQuestionInfo()
                        {
                            // The type prompt is fixed to "Ingreso" and marked SoloLectura, so
                            // users run this report for that type unless the value is changed
                            // elsewhere.
                            Obligatorio = true, DefaultValue = "Ingreso", FilterPrompt = "TIPO: ", FilterName = "@TIPO", FieldType = "TEXTO", CompareOperator = "Igual a",
                            SoloLectura = true,
                        },
                        new CLS_ReportQuestionInfo()
                        {
                            Obligatorio = true, DefaultValue = "", FilterPrompt = "FECHA INICIAL: ", FilterName = "@FHA_INIT", FieldType = "FECHA", CompareOperator = "Igual a"
                        },
                        new CLS_ReportQuestionInfo()
                        {
                            Obligatorio = true, DefaultValue = "", FilterPrompt = "FECHA FINAL: ", FilterName = "@FHA_END", FieldType = "FECHA", CompareOperator = "Igual a"
                        },
                        new CLS_ReportQuestionInfo()
                        {
                            Obligatorio = true, DefaultValue = "", FilterPrompt = "ORIGEN: ", FilterName = "@ORIGEN", FieldType = "TEXTO", CompareOperator = "Igual a",
                            HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina"),
                        },
                    };
                    // The result of Save becomes the return value unless the object already
                    // carries a positive Id, which the next step prefers.
                    ReportId = reportBAL.Save(reportInfo, reportQuestions);
                }

                if (reportInfo.Id > 0) ReportId = reportInfo.Id;
                return ReportId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Defines the Uso de CFDI dashboard report and follows the conditional build-and-save
        /// pattern of the previous method, without name substitution in the SQL.
        /// </summary>
        public int GetOrCreateReportDashboardUsoCFDI()
        {
            try
            {
                int ReportId = 0;

                string reportName = ReportDashboardUsoCFDI;
                string querySql = Resources.Get_Dashboard_AN_Uso_CFDI_Common;

                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(reportName);

                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                }

                reportInfo.Name = reportName;
                reportInfo.Description = "(" + GetQueryVersion(querySql) + ") Reporte para los Dashboards de AuditaNet sobre Uso de CFDI General & Uso CFDI Incidencias";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Simple;
                reportInfo.SQLStatement = querySql;
                reportInfo.StoredProcedure = "usp_RPT_" + reportName;

                if (reportInfo.ActualizarPorChk)
                {
                    List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>()
                    {
                        new CLS_ReportQuestionInfo()
                        {
                            // The origin defaults to "Proveedores". Fiscal regime is the only
                            // optional prompt, and @MODO is numeric.
                            Obligatorio = true, DefaultValue = "Proveedores", FilterPrompt = "ORIGEN: ", FilterName = "@ORIGEN", FieldType = "TEXTO", CompareOperator = "Igual a",
                            HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina"),
                        },
                        new CLS_ReportQuestionInfo()
                        {
                            Obligatorio = true, DefaultValue = "", FilterPrompt = "FECHA INICIAL: ", FilterName = "@FHA_INIT", FieldType = "FECHA", CompareOperator = "Igual a"
                        },
                        new CLS_ReportQuestionInfo()
                        {
                            Obligatorio = true, DefaultValue = "", FilterPrompt = "FECHA FINAL: ", FilterName = "@FHA_END", FieldType = "FECHA", CompareOperator = "Igual a"
                        },
                        new CLS_ReportQuestionInfo()
                        {
                            Obligatorio = false, DefaultValue = "", FilterPrompt = "REGIMEN FISCAL: ", FilterName = "@MI_REGIMEN", FieldType = "TEXTO", CompareOperator = "Igual a",
                        },
                        new CLS_ReportQuestionInfo()
                        {
                            Obligatorio = true, DefaultValue = "", FilterPrompt = "MODO: ", FilterName = "@MODO", FieldType = "NUMERO", CompareOperator = "Igual a",
                        },
                    };
                    ReportId = reportBAL.Save(reportInfo, reportQuestions);
                }

                if (reportInfo.Id > 0) ReportId = reportInfo.Id;
                return ReportId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Defines the dashboard report by product/service key, building its prompts one property
        /// at a time instead of with initializers.
        /// </summary>
        public int GetOrCreateReporteDashBoardReporteClaveProductoServicio()
        {
            try
            {
                int ReportId = 0;

                string reportName = ReportDashboardClaveProdServ;
                string querySql = Resources.Get_Dashboard_AN_Clave_Producto_Servicio;

                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(reportName);

                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                }

                reportInfo.Name = reportName;
                reportInfo.Description = "(" + GetQueryVersion(querySql) + ") Reporte para el dashboard de ingresos y egresos por clave producto o servicio";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Simple;
                reportInfo.SQLStatement = querySql;
                reportInfo.StoredProcedure = "usp_RPT_" + reportName;

                // Unlike the other methods, these prompts use the symbols "=", ">=" and "<=" as
                // CompareOperator rather than "Igual a".
                List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>();

                // The single variable is reassigned to a new instance before each Add. Setting
                // fields on the same instance would add three references to one prompt, all
                // holding the last values.
                CLS_ReportQuestionInfo question = new CLS_ReportQuestionInfo();
                question.FilterName = "@ORIGEN";
                question.FilterPrompt = "ORIGEN";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina");
                question.Obligatorio = true;
                reportQuestions.Add(question);

                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@FECHAINICIAL";
                question.FilterPrompt = "FECHA INICIAL";
                question.FieldType = "FECHA";
                question.CompareOperator = ">=";
                question.Obligatorio = true;
                reportQuestions.Add(question);

                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@FECHAFINAL";
                question.FilterPrompt = "FECHA FINAL";
                question.FieldType = "FECHA";
                question.CompareOperator = "<=";
                question.Obligatorio = true;
                reportQuestions.Add(question);

                // The prompts are always built, but they are saved only when ActualizarPorChk is
                // true, as in the first three methods.
                if (reportInfo.ActualizarPorChk) ReportId = reportBAL.Save(reportInfo, reportQuestions);

                if (reportInfo.Id > 0) ReportId = reportInfo.Id;
                return ReportId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Defines the report comparing ERP payments with AuditaNET. Unlike the others, it forces
        /// saving for new reports and returns early for existing ones that must not be updated.
        /// </summary>
        public int GetOrCreateReportDashboardPagosERPvsAuditaNET()
        {
            try
            {
                string reportName = ReportDashboardERPvsAuditaNET;
                // ToString is applied to the resource value before it is stored as SQL.
                string querySql = Resources.RPT_PagosERPvsAuditaNET.ToString();

                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo reportInfo = reportBAL.GetReport(reportName);

                // A missing report gets a new object with ActualizarPorChk set true, so it is
                // always saved. An existing report with the flag false returns its stored Id at
                // once, skipping the rest.
                if (reportInfo == null || reportInfo.Id <= 0)
                {
                    reportInfo = new CLS_ReportInfo();
                    reportInfo.ActualizarPorChk = true;
                }
                else if (false == reportInfo.ActualizarPorChk) return reportInfo.Id;

                reportInfo.Name = reportName;
                reportInfo.Description = "(" + GetQueryVersion(querySql) + ") Reporte para comparar los Pagos ERP con AuditaNET";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.Simple;
                reportInfo.SQLStatement = querySql;
                reportInfo.StoredProcedure = "usp_RPT_" + reportName;

                List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>();

                CLS_ReportQuestionInfo question = new CLS_ReportQuestionInfo();
                // Year and month are mandatory numeric prompts, each tied to a help list, followed
                // by a mandatory origin prompt.
                question.FilterName = "@ANIO";
                question.FilterPrompt = "Año";
                question.FieldType = "NUMERO";
                question.CompareOperator = "=";
                question.Obligatorio = true;
                question.HelpId = new CLS_HELP().GetHelpId("AYUDA-Anios");
                reportQuestions.Add(question);

                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@MES";
                question.FilterPrompt = "Mes";
                question.FieldType = "NUMERO";
                question.CompareOperator = "=";
                question.Obligatorio = true;
                question.HelpId = new CLS_HELP().GetHelpId("AYUDA-Meses-");
                reportQuestions.Add(question);

                question = new CLS_ReportQuestionInfo();
                question.FilterName = "@ORIGEN";
                question.FilterPrompt = "Origen";
                question.FieldType = "TEXTO";
                question.CompareOperator = "=";
                question.Obligatorio = true;
                question.HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina");
                reportQuestions.Add(question);

                // The method returns whatever Save returns, with no override from reportInfo.Id,
                // because every path that reaches this point has decided to save.
                return reportBAL.Save(reportInfo, reportQuestions);
            }
            catch (Exception ex)
            {
                // The prefix is the fixed method name, not TargetSite, so the message names this
                // method even when the failure came from a callee.
                throw new Exception("GetOrCreateReportDashboardPagosERPvsAuditaNET: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards to ReportsGBAL with no wrapping or error translation, and gives callers no
        /// report id.
        /// </summary>
        public void GetOrCreateGroupReportsDashboardVisorSAT()
        {
            ReportsGBAL.GetOrCreateGroupReportsDashboardVisorSAT();
        }

        /// <summary>
        /// Same plain forwarding to ReportsGBAL as the method above.
        /// </summary>
        public void CreateGroupReportsDashboardVisoresSAT()
        {
            ReportsGBAL.CreateGroupReportsDashboardVisoresSAT();
        }

        /// <summary>
        /// Defines the report that counts current, cancelled and total SAT metadata, and leaves the
        /// lookup and save decision to CLS_ReportsDAL.GetOrCreateReport.
        /// </summary>
        public int GetOrCreateReportgMetadatosForVisorSAT()
        {
            try
            {
                List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Tipo CFDI: ", FilterName = "@TIPO", FieldType = "TEXTO", CompareOperator = "Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-gTipoComprobanteFiltradoIE"),
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Origen SAT: ", FilterName = "@ORIGEN", FieldType = "TEXTO", CompareOperator = "Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina"),
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Inicial: ", FilterName = "@FHA_INIT", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Final: ", FilterName = "@FHA_END", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                };
                CLS_MAESTRA cls_maestra = new CLS_MAESTRA();
                // {0} receives the header table name for "eFact_CompanyInfo" and {1} the one for
                // "gMetadatosSAT". Literal braces in the resource must be doubled for
                // string.Format to succeed.
                string querySql = string.Format(Resources.Get_Visor_gMetadatos, cls_maestra.GetHeaderTableName("eFact_CompanyInfo"), cls_maestra.GetHeaderTableName("gMetadatosSAT"));

                CLS_ReportsDAL reportsDAL = new CLS_ReportsDAL();
                // The id comes straight from the data layer, which receives the name, SQL, prompts
                // and description in one call. ActualizarPorChk is not consulted in this method.
                int reportId = reportsDAL.GetOrCreateReport(ReportDashboardMetaSAT, querySql, reportQuestions, "Genera numero de control de VIGENTES, CANCELADOS & TOTAL para cuadrar como el VisorIngresoSAT");

                return reportId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Defines a report listing UUIDs whose comprobante header has no fiscal regime. Its SQL is
        /// assembled inline rather than read from Resources.
        /// </summary>
        public int GetOrCreateReportCFDINoHasRegimenFiscal()
        {
            try
            {
                // Both dates are optional here because the SQL below fills an empty value from the
                // data. The FilterName values match the @FECHA_INICIAL and @FECHA_FINAL parameters
                // used in that SQL.
                List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = false, DefaultValue = "", FilterPrompt = "Fecha Inicial: ", FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = false, DefaultValue = "", FilterPrompt = "Fecha Final: ", FilterName = "@FECHA_FINAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                };
                CLS_MAESTRA cls_maestra = new CLS_MAESTRA();
                StringBuilder sb = new StringBuilder();
                // The first line of the query is a comment carrying the version marker.
                sb.AppendLine("--VERSION: !v1.0.0");
                // A null or empty start date is replaced by the earliest FECHAFACTURACIONSAT in
                // gMaestraSAT, and the next line does the same for the end date with the latest
                // value. With both prompts blank, the report therefore covers all the data.
                sb.AppendLine("IF (ISNULL(@FECHA_INICIAL, '') = '') BEGIN SELECT TOP 1 @FECHA_INICIAL = MIN(FECHAFACTURACIONSAT) FROM gMaestraSAT END");
                sb.AppendLine("IF (ISNULL(@FECHA_FINAL, '') = '') BEGIN SELECT TOP 1 @FECHA_FINAL = MAX(FECHAFACTURACIONSAT) FROM gMaestraSAT END");
                // Each row yields the lowercase UUID, the ANIOSAT year and the month number of the
                // invoicing date.
                sb.AppendLine("SELECT LOWER(GM.UUIDSAT) [UUID], GM.ANIOSAT [ANIO], MONTH(GM.FECHAFACTURACIONSAT) [MES_ID] FROM gMaestraSAT GM");
                // The LEFT JOIN keeps gMaestraSAT rows that have no header row. Together with
                // REGIMENFISCAL IS NULL, this selects both missing headers and headers with an
                // empty regime.
                sb.AppendLine("LEFT JOIN " + cls_maestra.GetHeaderTableName("gComprobanteSATENC") + " GENC ON GENC.UUIDSAT = GM.UUIDSAT");
                // Version 3.2 comprobantes and rows without XML are excluded.
                sb.AppendLine("WHERE GM.VERSIONSAT <> '3.2' AND GM.XMLSAT IS NOT NULL AND GENC.REGIMENFISCAL IS NULL AND");
                // Both sides are cast to DATE, so the time of day is dropped and both limits are
                // inclusive: a comprobante stamped late on the final day still qualifies.
                sb.AppendLine("CAST(GM.FECHAFACTURACIONSAT AS DATE) >= CAST(@FECHA_INICIAL AS DATE) AND CAST(GM.FECHAFACTURACIONSAT AS DATE) <= CAST(@FECHA_FINAL AS DATE)");
                // Rows are ordered by year, then by month.
                sb.AppendLine("ORDER BY GM.ANIOSAT ASC, MONTH(GM.FECHAFACTURACIONSAT) ASC");
                string querySql = sb.ToString();
                CLS_ReportsDAL reportsDAL = new CLS_ReportsDAL();
                int reportId = reportsDAL.GetOrCreateReport(ReportCFDINoHasRegimenFiscal, querySql, reportQuestions, "Reporte para obtener los UUID's que NO tienen RegimenFiscal");
                return reportId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Forwards to ReportsGBAL and returns nothing.
        /// </summary>
        public void CreateGroupHelpers()
        {
            ReportsGBAL.CreateGroupHelpers();
        }

        /// <summary>
        /// Defines the purchases or sales report by product/service key and registers it through
        /// the data layer, like the metadata report.
        /// </summary>
        public int GetOrCreateReportVentasCompras()
        {
            try
            {
                List<CLS_ReportQuestionInfo> reportQuestions = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo()
                    {
                        // All four prompts are mandatory. Origin and the yes/no flag for using the
                        // SAT description each get a help id looked up by name.
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Origen SAT: ", FilterName = "@ORIGEN", FieldType = "TEXTO", CompareOperator = "Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina"),
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Inicial: ", FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Fecha Final: ", FilterName = "@FECHA_FINAL", FieldType = "FECHA", CompareOperator = "Igual a"
                    },
                    new CLS_ReportQuestionInfo()
                    {
                        Obligatorio = true, DefaultValue = "", FilterPrompt = "Usar Descripción SAT: ", FilterName = "@USAR_DESC_SAT", FieldType = "TEXTO", CompareOperator = "Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-SioNo")
                    },
                };
                CLS_MAESTRA cls_maestra = new CLS_MAESTRA();
                // Token replacement puts the header and detail table names for
                // "gComprobanteSATENC" and the header table name for "eSupplier" into the SQL.
                // Replace fails on no braces, and a missing token is simply left alone.
                string querySql = Resources.Get_Report_ClaveProdServ_ComprasVentas.Replace("DBENC71", cls_maestra.GetHeaderTableName("gComprobanteSATENC")).
                    Replace("DBDET71", cls_maestra.GetDetailTableName("gComprobanteSATENC")).Replace("DBENC91", cls_maestra.GetHeaderTableName("eSupplier"));

                CLS_ReportsDAL reportsDAL = new CLS_ReportsDAL();
                // Returns whatever id the data layer produces for this name and SQL.
                int reportId = reportsDAL.GetOrCreateReport(ReportDashboardVentasCompras, querySql, reportQuestions, "Reporte de compras o ventas usando claves de producto servicio");
                return reportId;
            }
            catch (Exception ex)
            {
                // Wrapped with the name of the method that threw, as in the other methods here.
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }
    }
}
