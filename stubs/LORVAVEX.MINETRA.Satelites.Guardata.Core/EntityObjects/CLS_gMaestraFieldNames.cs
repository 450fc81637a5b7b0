// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_gMaestraFieldNames: book and
// column names of a receipts master (gMaestra by default) from which the generic reports are built.
namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    public class CLS_gMaestraFieldNames
    {
        public string BookName { get; set; } = "gMaestra";
        public string UUID { get; set; } = "UUID";
        public string Origen { get; set; } = "ORIGEN";
        public string TipoComprobante { get; set; } = "TIPOCOMPROBANTE";
        public string RFCEmisor { get; set; } = "RFCEMISOR";
        public string RazonSocialEmisor { get; set; } = "RAZONSOCIALEMISOR";
        public string RFCReceptor { get; set; } = "RFCRECEPTOR";
        public string RazonSocialReceptor { get; set; } = "RAZONSOCIALRECEPTOR";
        public string FechaFacturacion { get; set; } = "FECHAFACTURACION";
        public string Anio { get; set; } = "ANIO";
        public string Mes { get; set; } = "MES";
        public string Serie { get; set; } = "SERIE";
        public string Folio { get; set; } = "FOLIO";
        public string Subtotal { get; set; } = "SUBTOTAL";
        public string Iva { get; set; } = "IVA";
        public string Total { get; set; } = "TOTAL";
        public string Cancelado { get; set; } = "CANCELADO";
    }
}
