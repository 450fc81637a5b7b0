/*
 * Registers three saved database reports for advanced search, or fetches them if they already
 * exist. Each method builds a list of filter-parameter definitions, loads a script text from the
 * project resources, and passes both to a new CLS_ReportsDAL's GetOrCreateReport, with a report
 * constant and a description. Each method returns the integer that GetOrCreateReport gives back.
 * The methods share no state and can be called in any order.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    using System.Collections.Generic;
    using CoreFoundation.eBook.EntityObjects;
    using Guardata.Core.DataLayer;
    using Core.Properties;

    /// <summary>
    /// Métodos relacionados a los reportes guardados de base de datos
    /// </summary>
    public partial class CLS_Reports_BAL
    {
        /// <summary>
        /// Builds the monthly summary report over imported vouchers, with fifteen text filters, and
        /// returns the integer from GetOrCreateReport.
        /// </summary>
        public int GetOrCreateResumenBusquedaAvanzadaMejoradaGuardata()
        {
            try
            {
                List<CLS_ReportQuestionInfo> clsrqilLista;
                // Four filters are required: @TIPOFECHA, @ORIGEN, @TIPO and @ESTATUS; the other
                // eleven are optional. Every entry is of type TEXTO, compares with "Igual a" and
                // defaults to an empty string. The date filters (@ANIO, @MES, @FHAINI, @FHAFIN)
                // are text too, so no date typing happens in this list.
                clsrqilLista = new List<CLS_ReportQuestionInfo>()
                    {
                        new CLS_ReportQuestionInfo() { Obligatorio = true, DefaultValue = "", FilterPrompt = "Tipo de fecha", FilterName = "@TIPOFECHA", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "ANIO", FilterName = "@ANIO", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "MES", FilterName = "@MES", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "Fecha Inicial", FilterName = "@FHAINI", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "Fecha Final", FilterName = "@FHAFIN", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = true, DefaultValue = "", FilterPrompt = "Origen", FilterName = "@ORIGEN", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = true, DefaultValue = "", FilterPrompt = "Tipo", FilterName = "@TIPO", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "RFC Emisor", FilterName = "@RFCEMISOR", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "RFC Receptor", FilterName = "@RFCRECEPTOR", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = true, DefaultValue = "", FilterPrompt = "Estatus", FilterName = "@ESTATUS", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "Serie", FilterName = "@SERIE", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "FOLIO", FilterName = "@FOLIO", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "SIGNO", FilterName = "@SIGNO", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "CANTIDAD", FilterName = "@CANTIDAD", FieldType = "TEXTO", CompareOperator = "Igual a" },
                        new CLS_ReportQuestionInfo() { Obligatorio = false, DefaultValue = "", FilterPrompt = "UUID", FilterName = "@UUID", FieldType = "TEXTO", CompareOperator = "Igual a" },
                    };

                // The script comes from the compiled resources, so changing the report logic means
                // editing that resource, not this method.
                string scr = Core.Properties.Resources.scr_Guardata_ResumenMensualBusquedaAvanzadaMejorada;

                // The first argument is the report constant. The list and the script are passed
                // together, so the FilterName values here must match the parameter names the
                // script expects.
                return new CLS_ReportsDAL().GetOrCreateReport(ResumenBusquedaAvanzadaMejorada, scr, clsrqilLista, "Resumen Busqueda Avanzada Mejorada de Comprobantes Importados");
            }
            catch (System.Exception exc)
            {
                // Wraps any failure in a new exception whose message is the failing method's name
                // and the original message. For example, TargetSite.Name "ExecuteReader" and the
                // message "Timeout" give "ExecuteReader: Timeout". The original exception is not
                // attached as an inner exception.
                throw new System.Exception(string.Format("{0}: {1}", exc.TargetSite.Name, exc.Message));
            }
        }

        public int GetOrCreateAutoayudaBusquedaAvanzadaMejoradaSAT()
        {
            try
            {
                // Only one filter is defined, so all filter data reaches the script through
                // @DATOSFILTROS.
                List<CLS_ReportQuestionInfo> clsrqilLista = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo() { Obligatorio = true, DefaultValue = "", FilterPrompt = "Datos del Filtro", FilterName = "@DATOSFILTROS", FieldType = "TEXTO", CompareOperator = "Igual a" },
                };

                string scr = Core.Properties.Resources.SP_AuditaNet_AutoayudaBusquedaAvanzadaMejorada;

                // The description text passed here is the only other difference from
                // GetOrCreateAutoayudaBusquedaAvanzadaMejorada, besides the constant and the
                // script.
                return new CLS_ReportsDAL().GetOrCreateReport(AutoayudaBusquedaAvanzadaMejoradaSAT, scr, clsrqilLista, "Autoayuda para los campos abiertos de Busqueda Avanzada Mejorada de Comprobantes Importados SAT");
            }
            catch (System.Exception)
            {
                // A bare throw rethrows the exception unchanged, keeping its original stack trace.
                // Unlike the summary method, this one does not rewrap the message.
                throw;
            }
        }

        public int GetOrCreateAutoayudaBusquedaAvanzadaMejorada()
        {
            try
            {
                List<CLS_ReportQuestionInfo> clsrqilLista = new List<CLS_ReportQuestionInfo>()
                {
                    new CLS_ReportQuestionInfo() { Obligatorio = true, DefaultValue = "", FilterPrompt = "Datos del Filtro", FilterName = "@DATOSFILTROS", FieldType = "TEXTO", CompareOperator = "Igual a" },
                };

                string scr = Core.Properties.Resources.SP_GUARDATA_AutoayudaBusquedaAvanzadaMejorada;

                return new CLS_ReportsDAL().GetOrCreateReport(AutoayudaBusquedaAvanzadaMejorada, scr, clsrqilLista, "Autoayuda para los campos abiertos de Busqueda Avanzada Mejorada de Comprobantes Importados");
            }
            catch (System.Exception)
            {
                // Rethrows as is, so callers get the exception from CLS_ReportsDAL or the resource
                // lookup directly.
                throw;
            }
        }
    }
}
