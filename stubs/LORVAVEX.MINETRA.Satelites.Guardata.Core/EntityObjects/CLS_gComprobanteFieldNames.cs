// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_gComprobanteFieldNames: book
// and columns of the receipt headers (gComprobanteENC by default) for the generic reports.
namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    public class CLS_gComprobanteFieldNames
    {
        public string BookName { get; set; } = "gComprobanteENC";
        public string IdMaestra { get; set; } = "IDGMAESTRA";
        public string UsoCFDI { get; set; } = "RECEPTORUSOCFDI";
    }
}
