// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_DoctoRelacionadoFieldsName: book
// and columns of the documents paid by the payment complement for the generic reports.
namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    public class CLS_DoctoRelacionadoFieldsName
    {
        public string BookName { get; set; } = "ComplementosPagosDoctoRelacionado";
        public string OperacionId { get; set; } = "OPERACIONID";
        public string IdDocumento { get; set; } = "IDDOCUMENTO";
        public string NumParcialidad { get; set; } = "NUMPARCIALIDAD";
        public string ImpPagado { get; set; } = "IMPPAGADO";
        public string ImpSaldoInsoluto { get; set; } = "IMPSALDOINSOLUTO";
    }
}
