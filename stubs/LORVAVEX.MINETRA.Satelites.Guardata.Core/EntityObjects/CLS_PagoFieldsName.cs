// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_PagoFieldsName: book and columns
// of the payments of the payment complement for the generic reports.
namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    public class CLS_PagoFieldsName
    {
        public string BookName { get; set; } = "ComplementosPagosPago";
        public string IdMaestra { get; set; } = "IDGMAESTRA";
        public string OperacionId { get; set; } = "OPERACIONID";
        public string FechaPago { get; set; } = "FECHAPAGO";
        public string Monto { get; set; } = "MONTO";
    }
}
