// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ProcesoModulo_BAL:
// the processes of the modules (book ProcesosModulos). The parts only create it; its rows are written through CLS_BookDataset.
namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks
{
    public class CLS_ProcesoModulo_BAL
    {
        public const string BookName = "ProcesosModulos";
    }
}
