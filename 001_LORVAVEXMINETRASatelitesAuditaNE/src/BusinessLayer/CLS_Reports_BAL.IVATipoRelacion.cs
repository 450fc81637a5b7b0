/*
 * Registers report and stored-procedure definitions for the dashboard, IVA and tipo-relación
 * sections, and builds SQL text for nonclustered indexes. Each GetOrCreate method assembles a list
 * of report filters or program parameters, pairs it with a SQL script read from the project
 * resources, and hands both to the report or procedure layer, which returns the record id. The
 * tipo-relación methods depend on one another: the two procedure methods save the main and detail
 * scripts under fixed names, ExecuteProceduresTipoRelacion reloads those records by the same
 * names, and GetOrCreateReportTipoRelacionSAT registers reports whose SQL executes "usp_" plus
 * those names. GetQueryVersion reads a version tag from a script's comment header so procedure
 * descriptions show it. Each GetOrCreate method and ExecuteProceduresTipoRelacion rethrows any
 * failure as a plain Exception whose message is prefixed with the name of the method that threw.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    public partial class CLS_Reports_BAL
    {
        #region Dashboard

        /// <summary>
        /// Método que inserta el reporte, si este no existe, de los query's que intervienen en la sección de resumenes y totales
        /// </summary>
        /// <returns>id del reporte creado o detectado</returns>
        public int GetOrCreateReportVentasComprasResumenEntidadesFederativas()
        {
            // The whole body sits in one try block, so a failure in the help lookups, the resource
            // read or the data layer surfaces through the single catch below.
            try
            {
                // Four mandatory filters are declared, all compared with "Igual a" and with an
                // empty default. Only @ORIGEN and @USAR_DESC_SAT get a help id, looked up by its
                // help key when this list is built, so each call queries the help table twice. The
                // two date filters have no help entry.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                { // Solo que sea igual a uno de los siguientes resultados (evaluado caso por caso)
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Origen SAT: ", FilterName = "@ORIGEN", FieldType = "TEXTO", CompareOperator="Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina")
                    },
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Inicial: ",FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator="Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Final: ",FilterName = "@FECHA_FINAL", FieldType = "FECHA", CompareOperator="Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Usar Descripción SAT: ", FilterName= "@USAR_DESC_SAT", FieldType = "TEXTO", CompareOperator="Igual a",
                        HelpId= new CLS_HELP().GetHelpId("AYUDA-SioNo")
                    },
                };
                // The resource script names one stored procedure and this Replace rewrites it to
                // another before saving. String.Replace returns the text unchanged if the resource
                // no longer contains the first name, so a renamed resource would silently keep its
                // own procedure.
                string SQLStatement = Properties.Resources.Get_Report_ClaveProdServ_ComprasVentas_EntidadesFederativas_80_20.Replace("usp_RPT_RPT_CLAVEPRODSERV_VENTAS_COMPRAS_DEV", "usp_RPT_RPT_VENTAS_COMPRAS_CLAVEPRODSERV");

                // The report name comes from a class field and is the key used to find an existing
                // report; the last argument is only the human-readable description. The returned
                // int is the id of the found or newly created report.
                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportDashboardVentasComprasEdos8020, SQLStatement, ReportParameters, "Reporte de compras o ventas 80/20 de las entidades federativas");
            }
            catch (Exception ex)
            {
                // Callers receive only a message string such as "MethodName: original message";
                // the original exception is not attached as the inner exception, so they cannot
                // catch it by its original type.
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que inserta el reporte, si este no existe, de los query's que intervienen en la sección de resumenes y totales
        /// </summary>
        /// <returns>id del reporte creado o detectado</returns>
        public int GetOrCreateReportVentasComprasResumenRFCRazones()
        {
            try
            {
                // Same four filters as GetOrCreateReportVentasComprasResumenEntidadesFederativas;
                // only the resource script, the report-name field and the description differ.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                { // Solo que sea igual a uno de los siguientes resultados (evaluado caso por caso)
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Origen SAT: ", FilterName = "@ORIGEN", FieldType = "TEXTO", CompareOperator="Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina")
                    },
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Inicial: ",FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator="Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Final: ",FilterName = "@FECHA_FINAL", FieldType = "FECHA", CompareOperator="Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Usar Descripción SAT: ", FilterName= "@USAR_DESC_SAT", FieldType = "TEXTO", CompareOperator="Igual a",
                        HelpId= new CLS_HELP().GetHelpId("AYUDA-SioNo")
                    },
                };
                // Applies the same procedure-name substitution as the federal-entities report,
                // this time to the RFC script.
                string SQLStatement = Properties.Resources.Get_Report_ClaveProdServ_ComprasVentas_RFCRazones_80_20.Replace("usp_RPT_RPT_CLAVEPRODSERV_VENTAS_COMPRAS_DEV", "usp_RPT_RPT_VENTAS_COMPRAS_CLAVEPRODSERV");

                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportDashboardVentasComprasRFC8020, SQLStatement, ReportParameters, "Reporte de compras o ventas 80/20 de los RFC's");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que inserta el reporte, si este no existe, de los query's que intervienen en la sección de resumenes y totales
        /// </summary>
        /// <returns>id del reporte creado o detectado</returns>
        public int GetOrCreateReportVentasComprasResumenDescripcionProdServ()
        {
            try
            {
                // Third copy of the same filter set; a change to one of these three dashboard
                // filter lists usually needs to be repeated in the other two.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                { // Solo que sea igual a uno de los siguientes resultados (evaluado caso por caso)
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Origen SAT: ", FilterName = "@ORIGEN", FieldType = "TEXTO", CompareOperator="Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina")
                    },
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Inicial: ",FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator="Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Final: ",FilterName = "@FECHA_FINAL", FieldType = "FECHA", CompareOperator="Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Usar Descripción SAT: ", FilterName= "@USAR_DESC_SAT", FieldType = "TEXTO", CompareOperator="Igual a",
                        HelpId= new CLS_HELP().GetHelpId("AYUDA-SioNo")
                    },
                };
                // Applies the same procedure-name substitution, this time to the product and
                // service description script.
                string SQLStatement = Properties.Resources.Get_Report_ClaveProdServ_ComprasVentas_DescripcionProdServ_80_20.Replace("usp_RPT_RPT_CLAVEPRODSERV_VENTAS_COMPRAS_DEV", "usp_RPT_RPT_VENTAS_COMPRAS_CLAVEPRODSERV");

                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportDashboardVentasComprasDescripcion8020, SQLStatement, ReportParameters, "Reporte de compras o ventas 80/20 de las descripciones de los productos y servicios");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        #endregion

        #region IVA

        /// <summary>
        /// Método que crea el reporte de IVA master si no existe en la base de datos
        /// </summary>
        /// <returns>id del registro</returns>
        public int GetOrCreateReportIVAMaster()
        {
            try
            {
                // Three mandatory filters with no help ids. @TIPO_SALIDA is free text, so whatever
                // the user types is passed to the script unchecked at this level.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                { // Solo que sea igual a uno de los siguientes resultados (evaluado caso por caso)
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Inicial", FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator="Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Final", FilterName= "@FECHA_FINAL", FieldType = "FECHA", CompareOperator="Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Tipo Salida", FilterName= "@TIPO_SALIDA", FieldType = "TEXTO", CompareOperator="Igual a"},
                };
                // Unlike the dashboard reports, the IVA master script is stored exactly as it
                // appears in the resources, with no text substitution.
                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportNameIVAMaster, Properties.Resources.Get_Report_IVA_Master, ReportParameters, "Proceso del cálculo para el IVA");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que inserta el reporte, si este no existe, para el reporte de resumen de IVA
        /// </summary>
        /// <returns>id del reporte creado</returns>
        public int GetOrCreateReportSummaryPerMonth()
        {
            try
            {
                // A single numeric year filter backed by the year help list, so the user picks the
                // year from help rather than entering a date range.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Año", FilterName = "@ANIO", FieldType = "NUMERO", CompareOperator = "Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-Anios")
                    }
                };

                // The description states that the summary table has already been computed, so this
                // report only reads results that the master IVA process must have produced first.
                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportNameIVASummaryPerMonth, Properties.Resources.Get_Report_IVA_Summary_Per_Month, ReportParameters, "Obtiene la tabla resumen del IVA previamente calculada");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que inserta el reporte, si este no existe, para el reporte de resumen de IVA agrupado por tablero
        /// </summary>
        /// <returns>id del reporte creado</returns>
        public int GetOrCreateReportSummaryPerMonthGroup()
        {
            try
            {
                // Same single @ANIO filter as the monthly summary; only the script and the
                // report-name field differ.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Año", FilterName = "@ANIO", FieldType = "NUMERO", CompareOperator = "Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-Anios")
                    }
                };

                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportNameIVASummaryPerMonthGrouped, Properties.Resources.Get_Report_IVA_Summary_Per_Month_Grouped, ReportParameters, "Obtiene la tabla resumen del IVA para el dashboard 1er nivel");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que inserta el reporte, si este no existe, para el reporte de detalle de impuestos de IVA
        /// </summary>
        /// <returns>id del reporte creado</returns>
        public int GetOrCreateReportDetailPerTaxes()
        {
            try
            {
                // Year plus month. The month is a TEXTO field with HelpId explicitly set to 0,
                // meaning it gets no help list.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Año", FilterName = "@ANIO", FieldType = "NUMERO", CompareOperator = "Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-Anios")
                    },
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Mes", FilterName = "@MES", FieldType = "TEXTO", CompareOperator = "Igual a",HelpId=0}
                };

                // Reads previously computed per-tax detail for the chosen year and month.
                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportNameIVADetailPerTaxes, Properties.Resources.Get_Report_IVA_Detail_Per_Taxes, ReportParameters, "Obtiene la tabla detalle de impuestos del IVA previamente calculada");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que inserta el reporte, si este no existe, para el reporte de detalle de impuestos de IVA agrupado
        /// </summary>
        /// <returns>id del reporte creado</returns>
        public int GetOrCreateReportDetailPerTaxesGroup()
        {
            try
            {
                // Same year and month filters as GetOrCreateReportDetailPerTaxes.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Año", FilterName = "@ANIO", FieldType = "NUMERO", CompareOperator = "Igual a",
                        HelpId = new CLS_HELP().GetHelpId("AYUDA-Anios")
                    },
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Mes", FilterName = "@MES", FieldType = "TEXTO", CompareOperator = "Igual a",HelpId=0}
                };

                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportNameIVADetailPerTaxesGrouped, Properties.Resources.Get_Report_IVA_Detail_Per_Taxes_Grouped, ReportParameters, "Obtiene la tabla detalle de impuestos del IVA para el dashboard 2do nivel");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que inserta el reporte, si este no existe, para el reporte de detalle por CFDI de los impuestos de IVA
        /// </summary>
        /// <returns>id del reporte creado</returns>
        public int GetOrCreateReportDetailPerCFDI()
        {
            try
            {
                // Only a date range, with no origin or year filter. These prompts have no trailing
                // colon, unlike the dashboard prompts.
                List<CLS_ReportQuestionInfo> ReportParameters = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Inicial", FilterName = "@FECHA_INICIAL", FieldType = "FECHA", CompareOperator = "Igual a"},
                    new CLS_ReportQuestionInfo {Obligatorio = true, DefaultValue="", FilterPrompt="Fecha Final", FilterName = "@FECHA_FINAL", FieldType = "FECHA", CompareOperator = "Igual a"},
                };

                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportNameIVADetailPerCFDI, Properties.Resources.Get_Report_IVA_Detail_Per_CFDI, ReportParameters, "Obtiene la tabla detalle por comprobantes del IVA previamente calculada");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que inserta el reporte, si este no existe, de las instrucciones para la estructura de la ventana que muestra el detalle del IVA x CFDI
        /// </summary>
        /// <returns>id del reporte creado</returns>
        public int GetOrCreateReportIVADetailCFDIStructure()
        {
            try
            {
                // This overload of GetOrCreateReport takes no filter list, because the stored
                // script describes a window's structure rather than a filtered query.
                return (new Guardata.Core.DataLayer.CLS_ReportsDAL()).GetOrCreateReport(ReportIVADetailCFDIStructure, Properties.Resources.Get_Report_IVA_Detail_CFDI_Structure, "Control de la ventana xANR170010 (IVA x CFDI)");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }
        #endregion

        #region Query's para M5

        /// <summary>
        /// Método que genera el query principal o maestro para los tipos de relación (clientes y proveedores)
        /// </summary>
        /// <returns>id del procedimiento</returns>
        public int GetOrCreateProcedureTipoRelacionMainCommon()
        {
            try
            {
                // Used only to resolve the physical header table name for the gComprobanteSAT
                // book, which is then placed in the script.
                CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA DaoGuardata = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                int ProcedureId = 0;
                // Define the string de procedure based on main
                string ProcedureName = ProcedureTipoRelCommonMain;
                // Define the string de query/SP
                string ProcedureScript = string.Format(AuditaNET.Core.Properties.Resources.Get_Subset_AN_Tipo_Relacion_Main,
                    (new AuditaNET.Core.DataLayer.CLS_gMaestraSAT_DAL()).BookName, 
                            DaoGuardata.GetHeaderTableName($"{new AuditaNET.Core.DataLayer.CLS_gComprobanteSAT_DAL().BookName}"));

                // The procedure record is looked up by name, so the name field acts as the key
                // that later calls and ExecuteProceduresTipoRelacion rely on.
                CLS_ProceduresDbBAL ProcedureBal = new CLS_ProceduresDbBAL();
                CLS_ProceduresDbInfo ProcedureInfo = ProcedureBal.GetEntityObjectsByName(ProcedureName);
                CLS_ProgramParametersBAL BalParameter = new CLS_ProgramParametersBAL();

                // A missing record, or one with Id <= 0, is replaced by a fresh object so Save
                // inserts it. Otherwise the loaded record is updated in place and keeps its Id.
                if ((ProcedureInfo == null) || ProcedureInfo.Id <= 0) ProcedureInfo = new CLS_ProceduresDbInfo();

                ProcedureInfo.Code = ProcedureName;
                ProcedureInfo.Name = ProcedureName;
                // The description carries the version read from the script header, for example
                // "(v2.1.0) <name>", or "(v1.0.0) <name>" when the script has no tag.
                ProcedureInfo.Description = $"({GetQueryVersion(ProcedureScript)}) {ProcedureName}";
                ProcedureInfo.StoredProcedure = ProcedureScript;
                // The procedure must be saved before its parameters, because each parameter below
                // is linked to the ProcedureId returned here.
                ProcedureId = ProcedureBal.Save(ProcedureInfo);

                #region Define the filterInfo
                // The existing parameter is fetched by name and procedure id so that its Id can be
                // reused; passing 0 when none exists makes Save insert it, so rerunning this
                // method updates parameters rather than adding duplicates.
                CLS_ProgramParametersInfo ParamOrigen = BalParameter.GetEntityObjects("@ORIGEN", ProcedureId);
                BalParameter.Save(new CLS_ProgramParametersInfo()
                {
                    Id = ParamOrigen != null ? ParamOrigen.Id : 0,
                    ProcedureId = ProcedureId,
                    Name = "@ORIGEN",
                    Description = "Origen",
                    FieldType = "TEXTO",
                    Comparator = "=",
                    Type = "ENTRADA",
                    Mandatory = true,
                    IdHelp = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina")
                });

                // The date parameters are named @FHA_INIT and @FHA_END, which are the same names
                // GetOrCreateReportTipoRelacionSAT passes in the main report's EXECUTE text and
                // filter list.
                CLS_ProgramParametersInfo ParamFechaInicial = BalParameter.GetEntityObjects("@FHA_INIT", ProcedureId);
                BalParameter.Save(new CLS_ProgramParametersInfo()
                {
                    Id = ParamFechaInicial != null ? ParamFechaInicial.Id : 0,
                    ProcedureId = ProcedureId,
                    Name = "@FHA_INIT",
                    Description = "Fecha Inicial",
                    FieldType = "FECHA",
                    Comparator = "=",
                    Type = "ENTRADA",
                    Mandatory = true,
                });

                // Same upsert-by-name pattern for the end date. The method registers these three
                // parameters but does not remove any other parameters already linked to the
                // procedure.
                CLS_ProgramParametersInfo ParamFechaFinal = BalParameter.GetEntityObjects("@FHA_END", ProcedureId);
                BalParameter.Save(new CLS_ProgramParametersInfo()
                {
                    Id = ParamFechaFinal != null ? ParamFechaFinal.Id : 0,
                    ProcedureId = ProcedureId,
                    Name = "@FHA_END",
                    Description = "Fecha Final",
                    FieldType = "FECHA",
                    Comparator = "=",
                    Type = "ENTRADA",
                    Mandatory = true,
                });
                #endregion

                // Returns the id of the saved procedure record, whether it was newly inserted or
                // already existed.
                return ProcedureId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que genera el query de detalle o maestro dependiendo del caso del subconjunto
        /// </summary>
        /// <returns>id del procedimiento</returns>
        public int GetOrCreateProcedureTipoRelacionDetCommon()
        {
            try
            {
                // Mirrors the main method, but the detail script takes its arguments in the
                // opposite order, as shown below.
                CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA DaoGuardata = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                int ProcedureId = 0;
                // Define the string de procedure based on detail
                string ProcedureName = ProcedureTipoRelCommonDet;
                // Define the string de query/SP
                string ProcedureScript = string.Format(AuditaNET.Core.Properties.Resources.Get_Subset_AN_Tipo_Relacion_Detail,
                    DaoGuardata.GetHeaderTableName($"{new AuditaNET.Core.DataLayer.CLS_gComprobanteSAT_DAL().BookName}"),
                    (new AuditaNET.Core.DataLayer.CLS_gMaestraSAT_DAL()).BookName);

                CLS_ProceduresDbBAL ProcedureBal = new CLS_ProceduresDbBAL();
                CLS_ProceduresDbInfo ProcedureInfo = ProcedureBal.GetEntityObjectsByName(ProcedureName);
                CLS_ProgramParametersBAL BalParameter = new CLS_ProgramParametersBAL();

                // Same insert-or-update rule as the main procedure: a missing record, or one with
                // Id <= 0, is replaced by a fresh object.
                if ((ProcedureInfo == null) || ProcedureInfo.Id <= 0) ProcedureInfo = new CLS_ProceduresDbInfo();

                ProcedureInfo.Code = ProcedureName;
                ProcedureInfo.Name = ProcedureName;
                ProcedureInfo.Description = $"({GetQueryVersion(ProcedureScript)}) {ProcedureName}";
                ProcedureInfo.StoredProcedure = ProcedureScript;
                // Saved first so that ProcedureId is available for the parameter row.
                ProcedureId = ProcedureBal.Save(ProcedureInfo);

                #region Define the filterInfo
                // The detail procedure takes only @ORIGEN, with no date range; this matches the
                // detail report, whose EXECUTE text passes only the origin.
                CLS_ProgramParametersInfo ParamOrigen = BalParameter.GetEntityObjects("@ORIGEN", ProcedureId);
                BalParameter.Save(new CLS_ProgramParametersInfo()
                {
                    Id = ParamOrigen != null ? ParamOrigen.Id : 0,
                    ProcedureId = ProcedureId,
                    Name = "@ORIGEN",
                    Description = "Origen",
                    FieldType = "TEXTO",
                    Comparator = "=",
                    Type = "ENTRADA",
                    Mandatory = true,
                    IdHelp = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina")
                });
                #endregion

                return ProcedureId;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que ejecuta los procedimientos o actualiza los procedimientos que hay en la base de datos
        /// </summary>
        public void ExecuteProceduresTipoRelacion()
        {
            // Both procedure records are loaded by the same name fields the two
            // GetOrCreateProcedure methods save under, so those methods should run first for the
            // latest scripts to be passed on.
            try
            {
                // Actualizar el stored procedure
                new CLS_ProceduresDbBAL().UpdateBaseStoredProcedure(new CLS_ProceduresDbBAL().GetEntityObjects(ProcedureTipoRelCommonMain));
                // The detail procedure is handled after the main one; if the first call throws,
                // the second never runs.
                new CLS_ProceduresDbBAL().UpdateBaseStoredProcedure(new CLS_ProceduresDbBAL().GetEntityObjects(ProcedureTipoRelCommonDet));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que actualiza o guarda el reporte necesario/faltante SAT
        /// </summary>
        /// <param name="typeReport">tipo de reporte que desea guardar (main/detail)</param>
        /// <param name="origin">origen del subconjunto (clientes/proveedores)</param>
        /// <returns>identificador del reporte guardado</returns>
        public int GetOrCreateReportTipoRelacionSAT(string typeReport, string origin)
        {
            try
            {
                // Remains 0 when the report has no Id and is not saved, which happens when
                // ActualizarPorChk is false on a new record.
                int id = 0;
                string NameSubset = null;
                // The report calls "usp_" plus the procedure name, for example "usp_" +
                // ProcedureTipoRelCommonMain.
                string NameProc = "usp_";
                string cmdRun = null;

                // typeReport and origin are compared case-sensitively. Values other than
                // "main"/"detail" and "clientes"/"proveedores" leave NameSubset null, which is
                // then passed to GetReport.
                if (typeReport == "main")
                {
                    NameProc += $"{ProcedureTipoRelCommonMain}";
                    // The origin is embedded as a SQL literal with its single quotes doubled. For
                    // origin "clientes" this gives "'clientes', @FHA_INIT, @FHA_END". A null
                    // origin throws here and is rethrown by the catch.
                    cmdRun = $"'{origin.Replace("'", "''")}', @FHA_INIT, @FHA_END";

                    if (origin == "clientes")
                        NameSubset = $"{ReportSubsetTipoRelClienteMain}";

                    if (origin == "proveedores")
                        NameSubset = $"{ReportSubsetTipoRelProveedorMain}";
                }

                if (typeReport == "detail")
                {
                    NameProc += $"{ProcedureTipoRelCommonDet}";
                    // The detail call passes only the quoted origin, matching the single @ORIGEN
                    // parameter registered for the detail procedure.
                    cmdRun = $"'{origin.Replace("'", "''")}'";

                    if (origin == "clientes")
                        NameSubset = $"{ReportSubsetTipoRelClienteDet}";

                    if (origin == "proveedores")
                        NameSubset = $"{ReportSubsetTipoRelProveedorDet}";
                }

                CLS_ReportBAL ObjBAL = new CLS_ReportBAL();
                // The report is looked up by its subset name, which is the key that decides
                // whether this updates an existing report or creates a new one.
                CLS_ReportInfo ObjInf = ObjBAL.GetReport(NameSubset);
                if ((ObjInf == null) || ObjInf.Id <= 0) ObjInf = new CLS_ReportInfo();

                ObjInf.Name = NameSubset;
                // The description includes both inputs in upper case; typeReport.ToUpper throws if
                // typeReport is null.
                ObjInf.Description = $"(v1.0.0) Reporte para el subconjunto de tipo relacion SAT: {typeReport.ToUpper()} | {origin.ToUpper()} | {NameProc}";
                ObjInf.ReportType = CLS_ReportInfo.eReportType.SQL;
                // Example: main with "proveedores" gives "EXECUTE usp_<main procedure>
                // 'proveedores', @FHA_INIT, @FHA_END".
                ObjInf.SQLStatement = $"EXECUTE {NameProc} {cmdRun}";
                // The report's own procedure name is derived from the subset name with the
                // "usp_RPT_" prefix, separate from the procedure it executes.
                ObjInf.StoredProcedure = $"usp_RPT_{NameSubset}";

                // Actualizar los Parámetros
                if (ObjInf.ActualizarPorChk)
                {
                    // Only the main report gets the two date filters. A detail report is saved
                    // with an empty filter list.
                    List<CLS_ReportQuestionInfo> lstReportQuestionInfo = new List<CLS_ReportQuestionInfo>();
                    if (typeReport == "main")
                    {
                        lstReportQuestionInfo.Add(new CLS_ReportQuestionInfo() { Obligatorio = true, DefaultValue = "", FilterPrompt = "FECHA INICIAL: ", FilterName = "@FHA_INIT", FieldType = "FECHA", CompareOperator = "Igual a" });
                        lstReportQuestionInfo.Add(new CLS_ReportQuestionInfo() { Obligatorio = true, DefaultValue = "", FilterPrompt = "FECHA FINAL: ", FilterName = "@FHA_END", FieldType = "FECHA", CompareOperator = "Igual a" });
                    }

                    // The report, including the description and SQL set above, is saved only when
                    // ActualizarPorChk is true on the loaded or new record; otherwise those
                    // changes are not persisted by this method.
                    id = ObjBAL.Save(ObjInf, lstReportQuestionInfo);
                }

                // An existing Id takes precedence over the value returned by Save, so an
                // already-registered report always returns its stored id.
                if (ObjInf.Id > 0)
                    id = ObjInf.Id;

                return id;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", ex.TargetSite.Name, ex.Message));
            }
        }

        /// <summary>
        /// Método que obtiene la versión del script para el SP
        /// </summary>
        /// <param name="Resource">script a revisar</param>
        /// <returns>version del script</returns>
        public string GetQueryVersion(string Resource)
        {
            // Multiline mode lets ^ match the start of any line, so the first line such as
            // "--Version: !v2.3.1" matches, and splitting on '!' keeps "v2.3.1". The dots in the
            // pattern match any single character, and a leading capital V is kept as written.
            string ResourceVersion = Regex.Match(Resource, @"^--\w*:*\s{0,}![vV]\d{1,}.\d{1,}.\d{1,}\b", RegexOptions.Multiline).Value.Split('!').Last();

            // With no match, Value is empty, Split yields a single empty string and Last returns
            // it, so the default "v1.0.0" is used.
            return string.IsNullOrEmpty(ResourceVersion) ? "v1.0.0" : ResourceVersion;
        }

        #endregion

        #region INDEXES

        /// <summary>
        /// Método que genera u obtiene el frame de SQL para el index nonclustered para las tablas del sistema AN
        /// </summary>
        /// <param name="BookName">nombre de la tabla</param>
        /// <param name="Sufix">sufijo del nombre del índice</param>
        /// <param name="FieldsList">campos clave del índice con su orden</param>
        /// <param name="IncludesList">campos incluidos en el índice</param>
        /// <returns>script SQL para crear el índice</returns>
        public string GenerateSQLNonClusteredIndex(string BookName, string Sufix, Dictionary<string, string> FieldsList, List<string> IncludesList = null)
        {
            // Key columns are joined as "[name] order". For example, {IdgMaestraSAT: ASC, CVE_ENC:
            // ASC} becomes "[IdgMaestraSAT] ASC, [CVE_ENC] ASC".
            string strKeyIndex= "";
            string strIncludes = "";

            foreach (var field in FieldsList)
            {
                // A separator is added after every key except the last. Dictionary enumeration and
                // Keys follow the same order, so the final entry is recognised correctly; an empty
                // dictionary leaves the key list empty.
                strKeyIndex += $"[{field.Key}] {field.Value}{(field.Key.Equals(FieldsList.Keys.Last()) ? "" : ", ")}";
            }

            // A null include list leaves strIncludes empty, so the {3} placeholder is replaced
            // with nothing.
            if (IncludesList != null)
            {
                foreach (var field in IncludesList)
                {
                    // Included columns are bracketed and comma-separated in list order. For
                    // example, ["A", "B"] becomes "[A], [B]".
                    strIncludes += $"[{field}]{(field.Equals(IncludesList.Last()) ? "" : ", ")}";
                }
            }

            // The placeholders are filled with Replace, so braces inside the values cannot break
            // formatting. The outer String.Format has no arguments: it only collapses doubled
            // braces in the resulting text and throws a FormatException if a lone brace remains.
            return String.Format(Resources.scr_Create_NonClustered_Indexes.Replace("{0}", BookName).Replace("{1}", Sufix).Replace("{2}", strKeyIndex).Replace("{3}", strIncludes));

        }

        /// <summary>
        /// Builds the index script for the gComprobanteSAT book: four ascending key columns and
        /// RegimenFiscalReceptor as the only included column, named with the ReportDashboardUsoCFDI
        /// suffix.
        /// </summary>
        public string BuildIndexgComprobante()
        {
            return GenerateSQLNonClusteredIndex($"{new AuditaNET.Core.DataLayer.CLS_gComprobanteSAT_DAL().BookName}", ReportDashboardUsoCFDI, new Dictionary<string, string>() { { "IdgMaestraSAT", "ASC" }, { "CVE_ENC", "ASC" }, { "ReceptorUsoCFDISAT", "ASC" }, { "Num_Doc", "ASC" } }, new List<string>() { "RegimenFiscalReceptor" });
        }

        /// <summary>
        /// Builds the index script for the gMaestraSAT book with the same suffix: five ascending
        /// key columns led by TipoComprobanteSAT, OrigenSAT and FechaFacturacionSAT, plus twelve
        /// included columns.
        /// </summary>
        public string BuildIndexgMaestra()
        {
            return GenerateSQLNonClusteredIndex(new AuditaNET.Core.DataLayer.CLS_gMaestraSAT_DAL().BookName, ReportDashboardUsoCFDI, new Dictionary<string, string>() { { "TipoComprobanteSAT", "ASC" }, { "OrigenSAT", "ASC" }, { "FechaFacturacionSAT", "ASC" }, { "CanceladoSAT", "ASC" }, { "Num_doc", "ASC" } }, new List<string>() { "RazonSocialReceptorSAT", "RFCReceptorSAT", "CVE_ENC", "UUIDSAT", "MesSAT", "MetodoDePagoSAT", "VersionSAT", "IvaSAT", "SubtotalSAT", "TotalSAT", "AnioSAT", "DescuentoSAT" });

        }

        #endregion

    }

}
