// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_ReciboFieldNames: book and
// columns of the payroll receipts (gRecibos by default) for the generic reports.
namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    public class CLS_ReciboFieldNames
    {
        public string BookName { get; set; } = "gRecibos";
        public string IdMaestra { get; set; } = "IDGMAESTRA";
        public string FechaPago { get; set; } = "FECHAPAGO";
        public string TotalPercepciones { get; set; } = "TOTALPERCEPCIONES";
        public string TotalDeducciones { get; set; } = "TOTALDEDUCCIONES";
    }
}
