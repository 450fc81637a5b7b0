// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_gComprobanteDetalleFieldNames:
// columns of the receipt concepts (detail of gComprobanteENC by default) for the generic reports.
namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    public class CLS_gComprobanteDetalleFieldNames
    {
        public string BookName { get; set; } = "gComprobanteENC";
        public string ClaveProdServ { get; set; } = "CLAVEPRODSERV";
        public string Descripcion { get; set; } = "DESCRIPCION";
        public string Cantidad { get; set; } = "CANTIDAD";
        public string Importe { get; set; } = "IMPORTE";
    }
}
