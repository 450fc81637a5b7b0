// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL: the receipts
// master book (gMaestra) and the generic reports built over any receipts master from its field names (product 1 =
// AuditaNET reports "AuditaNET_<name>", otherwise "Guardata_<name>").
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_gMaestraBAL
    {
        public const string BookName = "gMaestra";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName + "|GMAESTRA", "Maestra de comprobantes", "TEXTO:UUID:40", "TEXTO:ORIGEN:20", "TEXTO:TIPOCOMPROBANTE:20", "TEXTO:RFCEMISOR:13",
                            "TEXTO:RAZONSOCIALEMISOR:300", "TEXTO:RFCRECEPTOR:13", "TEXTO:RAZONSOCIALRECEPTOR:300", "FECHA:FECHAFACTURACION:10", "NUMERO:ANIO:4", "NUMERO:MES:2",
                            "TEXTO:SERIE:25", "TEXTO:FOLIO:40", "NUMERO:SUBTOTAL:18", "NUMERO:IVA:18", "NUMERO:TOTAL:18", "LOGICO:CANCELADO:1");

        /// <summary>Adds the fields of the current master that an older table lacks.</summary>
        public void AltergMaestra() => Books.AddColumns(BookName, "ANIO INT", "MES INT", "CANCELADO BIT");

        /// <summary>dbo.fn_GUARDATA_Signo(tipo): -1 for expense receipts, 1 otherwise.</summary>
        public void VerifyDefaultFunctions()
            => SqlHelper.ExecuteNonQuery("CREATE OR ALTER FUNCTION dbo.fn_GUARDATA_Signo(@TIPO NVARCHAR(20)) RETURNS INT AS BEGIN RETURN CASE WHEN UPPER(@TIPO) = 'EGRESO' THEN -1 ELSE 1 END; END", Books.System);

        private static string Name(int id, string name) => (id == 1 ? "AuditaNET_" : "Guardata_") + name;
        private static string T(string book) => Books.Table(book);
        private static CLS_ReportQuestionInfo Q(string name, string prompt, string type) => new CLS_ReportQuestionInfo { FilterName = name, FilterPrompt = prompt, FieldType = type, CompareOperator = "=", Obligatorio = true };
        private static readonly CLS_ReportQuestionInfo[] Fechas = { Q("@FECHA_INICIAL", "Fecha inicial", "FECHA"), Q("@FECHA_FINAL", "Fecha final", "FECHA") };
        private static readonly CLS_ReportQuestionInfo[] Anio = { Q("@ANIO", "Año", "NUMERO") };
        /// <summary>The report's origin (CLIENTES, PROVEEDORES...): a read-only prompt whose default value is passed as @ORIGEN.</summary>
        private static CLS_ReportQuestionInfo[] Con(CLS_ReportQuestionInfo[] q, string origen)
        {
            CLS_ReportQuestionInfo o = Q("@ORIGEN", "Origen", "TEXTO");
            o.DefaultValue = origen;
            o.SoloLectura = true;
            return new List<CLS_ReportQuestionInfo>(q) { o }.ToArray();
        }
        private static int Report(string name, string description, string sql, params CLS_ReportQuestionInfo[] q) => new CLS_ReportsDAL().GetOrCreateReport(name, sql, new List<CLS_ReportQuestionInfo>(q), description);
        private static string Between(CLS_gMaestraFieldNames m) => $"CAST(GM.{m.FechaFacturacion} AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL";
        private static string Join(CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c) => $"[{T(m.BookName)}] GM INNER JOIN [{T(c.BookName)}] C ON C.{c.IdMaestra} = GM.NUM_DOC AND C.NUM_DOC > 0";
        private static string Detail(CLS_gComprobanteDetalleFieldNames d) => $"INNER JOIN [{new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA().GetDetailTableName(d.BookName)}] D ON D.NUM_DOC = C.NUM_DOC";

        public int GetOrCreateReportDashBoardEmpresasVsSATAnual()
            => Report("Guardata_EmpresasVsSATAnual", "Comprobantes registrados contra descargados del SAT por mes",
                      "SELECT MONTH(G.FECHAFACTURACION) MES, COUNT(G.NUM_DOC) EMPRESA, COUNT(S.NUM_DOC) SAT FROM GMAESTRA G LEFT JOIN GMAESTRASAT S ON S.UUIDSAT = G.UUID AND S.NUM_DOC > 0 " +
                      "WHERE G.NUM_DOC > 0 AND YEAR(G.FECHAFACTURACION) = @ANIO GROUP BY MONTH(G.FECHAFACTURACION)", Anio);

        public int GetOrCreateGetGenericPayments(int id)
            => Report(Name(id, "Pagos"), "Pagos registrados", $"SELECT * FROM [{T("ComplementosPagosPagoSAT")}] WHERE NUM_DOC > 0 AND CAST(FECHAPAGOSAT AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL", Fechas);

        public int GetOrCreateReportIngresosVsEgresosGeneric(int id)
            => Report(Name(id, "IngresosVsEgresos"), "Ingresos contra egresos por mes",
                      "SELECT MESSAT MES, SUM(CASE WHEN ORIGENSAT = 'CLIENTES' THEN TOTALSAT ELSE 0 END) INGRESOS, SUM(CASE WHEN ORIGENSAT = 'PROVEEDORES' THEN TOTALSAT ELSE 0 END) EGRESOS " +
                      "FROM GMAESTRASAT WHERE NUM_DOC > 0 AND ANIOSAT = @ANIO AND TIPOCOMPROBANTESAT = 'INGRESO' GROUP BY MESSAT", Anio);

        public int GetOrCreateGetGenericRecibosDuplicados(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c, CLS_ReciboFieldNames r)
            => Report(Name(id, "RecibosDuplicados"), "Recibos de nómina del mismo receptor y fecha de pago",
                      $"SELECT GM.{m.RFCReceptor}, R.{r.FechaPago}, COUNT(*) RECIBOS FROM [{T(m.BookName)}] GM INNER JOIN [{T(r.BookName)}] R ON R.{r.IdMaestra} = GM.NUM_DOC AND R.NUM_DOC > 0 " +
                      $"WHERE GM.NUM_DOC > 0 AND {Between(m)} GROUP BY GM.{m.RFCReceptor}, R.{r.FechaPago} HAVING COUNT(*) > 1", Fechas);

        public int GetOrCreateGetGenericGetNominaExcel(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c, CLS_ReciboFieldNames r)
            => Report(Name(id, "NominaExcel"), "Recibos de nómina para Excel",
                      $"SELECT GM.{m.UUID}, GM.{m.RFCReceptor}, GM.{m.RazonSocialReceptor}, R.{r.FechaPago}, R.{r.TotalPercepciones}, R.{r.TotalDeducciones} FROM [{T(m.BookName)}] GM " +
                      $"INNER JOIN [{T(r.BookName)}] R ON R.{r.IdMaestra} = GM.NUM_DOC AND R.NUM_DOC > 0 WHERE GM.NUM_DOC > 0 AND {Between(m)}", Fechas);

        private static string Pagos(CLS_gMaestraFieldNames m, CLS_PagoFieldsName p, CLS_DoctoRelacionadoFieldsName d)
            => $"FROM [{T(m.BookName)}] GM INNER JOIN [{T(p.BookName)}] P ON P.{p.IdMaestra} = GM.NUM_DOC AND P.NUM_DOC > 0 INNER JOIN [{T(d.BookName)}] D ON D.{d.OperacionId} = P.{p.OperacionId} AND D.NUM_DOC > 0 " +
               $"WHERE GM.NUM_DOC > 0 AND GM.{m.Origen} = @ORIGEN AND CAST(P.{p.FechaPago} AS DATE) BETWEEN @FECHA_INICIAL AND @FECHA_FINAL";

        public int GetOrCreateGenericPagosProveedoresClientes(int id, string origen, CLS_gMaestraFieldNames m, CLS_PagoFieldsName p, CLS_DoctoRelacionadoFieldsName d)
            => Report(Name(id, "Pagos" + origen), "Pagos de " + origen,
                      $"SELECT GM.{m.UUID}, GM.{m.RFCEmisor}, GM.{m.RFCReceptor}, P.{p.FechaPago}, P.{p.Monto}, D.{d.IdDocumento}, D.{d.NumParcialidad}, D.{d.ImpPagado}, D.{d.ImpSaldoInsoluto} " + Pagos(m, p, d), Con(Fechas, origen));

        public int GetOrCreateGenericFacturasPagosProveedoresClientes(int id, string origen, CLS_gMaestraFieldNames m, CLS_PagoFieldsName p, CLS_DoctoRelacionadoFieldsName d)
            => Report(Name(id, "FacturasPagos" + origen), "Facturas pagadas de " + origen,
                      $"SELECT D.{d.IdDocumento}, SUM(D.{d.ImpPagado}) PAGADO, MIN(D.{d.ImpSaldoInsoluto}) SALDO " + Pagos(m, p, d) + $" GROUP BY D.{d.IdDocumento}", Con(Fechas, origen));

        public int GerCreateGenericComprobantes(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c)
            => Report(Name(id, "Comprobantes"), "Comprobantes con su encabezado",
                      $"SELECT GM.*, C.{c.UsoCFDI} FROM {Join(m, c)} WHERE GM.NUM_DOC > 0 AND {Between(m)}", Fechas);

        public int GetOrCreateGetReporteFacturasDetallado(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c, CLS_gComprobanteDetalleFieldNames d)
            => Report(Name(id, "FacturasDetallado"), "Facturas con sus conceptos",
                      $"SELECT GM.{m.UUID}, GM.{m.RFCEmisor}, GM.{m.RFCReceptor}, GM.{m.FechaFacturacion}, D.{d.ClaveProdServ}, D.{d.Descripcion}, D.{d.Cantidad}, D.{d.Importe} FROM {Join(m, c)} {Detail(d)} WHERE GM.NUM_DOC > 0 AND {Between(m)}", Fechas);

        public int GetOrCreateGetReporteFacturasResumen(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c)
            => Report(Name(id, "FacturasResumen"), "Facturas por tipo y origen",
                      $"SELECT GM.{m.Origen}, GM.{m.TipoComprobante}, COUNT(*) COMPROBANTES, SUM(GM.{m.Total}) TOTAL FROM {Join(m, c)} WHERE GM.NUM_DOC > 0 AND {Between(m)} GROUP BY GM.{m.Origen}, GM.{m.TipoComprobante}", Fechas);

        private int Top(int id, string name, string description, string select, string from, string where, string group)
            => Report(Name(id, name), description, $"SELECT {select} {from} WHERE GM.NUM_DOC > 0 AND {where} GROUP BY {group} ORDER BY 2 DESC", Fechas);

        public int GetOrCreateGetReporteGetVentasCliente_100(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c)
            => Top(id, "VentasCliente_100", "Ventas por cliente", $"GM.{m.RFCReceptor}, SUM(GM.{m.Total}) TOTAL", "FROM " + Join(m, c), $"GM.{m.Origen} = 'CLIENTES' AND {Between(m)}", $"GM.{m.RFCReceptor}");

        public int GetOrCreateGetReporteGetComprasProveedor_100(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c)
            => Top(id, "ComprasProveedor_100", "Compras por proveedor", $"GM.{m.RFCEmisor}, SUM(GM.{m.Total}) TOTAL", "FROM " + Join(m, c), $"GM.{m.Origen} = 'PROVEEDORES' AND {Between(m)}", $"GM.{m.RFCEmisor}");

        public int GetOrCreateGetReporteGetComprasProducto_100(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c, CLS_gComprobanteDetalleFieldNames d)
            => Top(id, "ComprasProducto_100", "Compras por producto", $"D.{d.ClaveProdServ}, SUM(D.{d.Importe}) IMPORTE", $"FROM {Join(m, c)} {Detail(d)}", $"GM.{m.Origen} = 'PROVEEDORES' AND {Between(m)}", $"D.{d.ClaveProdServ}");

        public int GetOrCreateGetReporteGetVentasProducto_100(int id, CLS_gMaestraFieldNames m)
            => Top(id, "VentasProducto_100", "Ventas por tipo de comprobante", $"GM.{m.TipoComprobante}, SUM(GM.{m.Total}) TOTAL", $"FROM [{T(m.BookName)}] GM", $"GM.{m.Origen} = 'CLIENTES' AND {Between(m)}", $"GM.{m.TipoComprobante}");

        public int GetOrCreateGetReporteGetFacturasDuplicadas(int id, CLS_gMaestraFieldNames m)
            => Report(Name(id, "FacturasDuplicadas"), "Facturas con el mismo emisor, serie, folio y total",
                      $"SELECT GM.{m.RFCEmisor}, GM.{m.Serie}, GM.{m.Folio}, GM.{m.Total}, COUNT(*) VECES FROM [{T(m.BookName)}] GM WHERE GM.NUM_DOC > 0 AND {Between(m)} " +
                      $"GROUP BY GM.{m.RFCEmisor}, GM.{m.Serie}, GM.{m.Folio}, GM.{m.Total} HAVING COUNT(*) > 1", Fechas);

        private int Anual(int id, string name, string description, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c, string origen)
            => Report(Name(id, name), description, $"SELECT GM.{m.Mes}, COUNT(*) COMPROBANTES, SUM(GM.{m.Subtotal}) SUBTOTAL, SUM(GM.{m.Iva}) IVA, SUM(GM.{m.Total}) TOTAL FROM {Join(m, c)} " +
                      $"WHERE GM.NUM_DOC > 0 AND GM.{m.Origen} = @ORIGEN AND GM.{m.Anio} = @ANIO GROUP BY GM.{m.Mes} ORDER BY GM.{m.Mes}", Con(Anio, origen));

        public int GetOrCreateGetReporteVentasAnualGeneric(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c) => Anual(id, "VentasAnual", "Ventas por mes del año", m, c, "CLIENTES");

        public int GetOrCreateGetReporteComprasAnualGeneric(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c) => Anual(id, "ComprasAnual", "Compras por mes del año", m, c, "PROVEEDORES");

        private int R8020(int id, string name, string description, string key, string amount, string from, string where)
            => Report(Name(id, name), description, $"SELECT {key} CLAVE, SUM({amount}) IMPORTE, CASE WHEN SUM(SUM({amount})) OVER (ORDER BY SUM({amount}) DESC ROWS UNBOUNDED PRECEDING) - SUM({amount}) " +
                      $"< 0.8 * SUM(SUM({amount})) OVER () THEN '80' ELSE '20' END GRUPO {from} WHERE GM.NUM_DOC > 0 AND {where} GROUP BY {key}", Fechas);

        public int GetOrCreateReportVentasCliente8020Generic(int id, CLS_gMaestraFieldNames m)
            => R8020(id, "VentasCliente8020", "Ventas 80/20 por cliente", $"GM.{m.RFCReceptor}", $"GM.{m.Total}", $"FROM [{T(m.BookName)}] GM", $"GM.{m.Origen} = 'CLIENTES' AND {Between(m)}");

        public int GetOrCreateReportComprasProveedores8020Generic(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c)
            => R8020(id, "ComprasProveedores8020", "Compras 80/20 por proveedor", $"GM.{m.RFCEmisor}", $"GM.{m.Total}", "FROM " + Join(m, c), $"GM.{m.Origen} = 'PROVEEDORES' AND {Between(m)}");

        public int GetOrCreateReportComprasProductos8020Generic(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c, CLS_gComprobanteDetalleFieldNames d)
            => R8020(id, "ComprasProductos8020", "Compras 80/20 por producto", $"D.{d.ClaveProdServ}", $"D.{d.Importe}", $"FROM {Join(m, c)} {Detail(d)}", $"GM.{m.Origen} = 'PROVEEDORES' AND {Between(m)}");

        public int GetOrCreateReportVentasProducto8020Generic(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteDetalleFieldNames d)
            => R8020(id, "VentasProducto8020", "Ventas 80/20 por producto", $"D.{d.ClaveProdServ}", $"D.{d.Importe}",
                     $"FROM [{T(m.BookName)}] GM INNER JOIN [{T(d.BookName)}] C ON C.IDGMAESTRASAT = GM.NUM_DOC AND C.NUM_DOC > 0 {Detail(d)}", $"GM.{m.Origen} = 'CLIENTES' AND {Between(m)}");

        /// <summary>Products by month of a year and origin; returns the report id (its @ORIGEN prompt gets a help afterwards).</summary>
        public int GetOrCreateReportProductsAnual2Generic(int id, CLS_gMaestraFieldNames m, CLS_gComprobanteFieldNames c, CLS_gComprobanteDetalleFieldNames d)
            => Report(Name(id, "ProductosAnual2"), "Productos por mes del año", $"SELECT GM.{m.Mes}, D.{d.ClaveProdServ}, SUM(D.{d.Cantidad}) CANTIDAD, SUM(D.{d.Importe}) IMPORTE FROM {Join(m, c)} {Detail(d)} " +
                      $"WHERE GM.NUM_DOC > 0 AND GM.{m.Anio} = @ANIO AND GM.{m.Origen} = @ORIGEN GROUP BY GM.{m.Mes}, D.{d.ClaveProdServ}", Q("@ANIO", "Año", "NUMERO"), Q("@ORIGEN", "Origen", "TEXTO"));

        /// <summary>Cube of customers and suppliers by month over the generic receipts report.</summary>
        public int GetCreateClientSupplierCube(int id, CLS_gMaestraFieldNames m)
        {
            var cubes = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_OLAPCube();
            string name = Name(id, "CuboClientesProveedores");
            var found = cubes.FindBy(new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_OLAPCubeInfo { Name = name });
            if (found.Count > 0) return found[0].Id;
            int report = Report(Name(id, "ClientesProveedores"), "Comprobantes por cliente y proveedor",
                                $"SELECT GM.{m.Anio}, GM.{m.Mes}, GM.{m.Origen}, GM.{m.RFCEmisor}, GM.{m.RFCReceptor}, GM.{m.Total} FROM [{T(m.BookName)}] GM WHERE GM.NUM_DOC > 0 AND GM.{m.Anio} = @ANIO", Anio);
            return cubes.Save(new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_OLAPCubeInfo { Name = name, Description = name, ReportSourceId = report, AllowExportExcel = true, AllowPrintPreview = true });
        }
    }
}
