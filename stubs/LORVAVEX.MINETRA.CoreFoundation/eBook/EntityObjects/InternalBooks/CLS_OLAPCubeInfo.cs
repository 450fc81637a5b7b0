// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_OLAPCubeInfo: an OLAP cube over a saved report.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_OLAPCubeInfo
    {
        public int Id { get; set; }
        public int ReportSourceId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool AllowExportExcel { get; set; }
        public bool AllowPrintPreview { get; set; }
    }
}
