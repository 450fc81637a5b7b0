// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo: a
// subset (grid view) over a book or a report (dbSUBSETS).
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_SubsetInfo
    {
        public enum eSubSetSourceType { BOOK, QUERY }

        public int Id { get; set; }
        public int SourceId { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowNew { get; set; }
        public bool ReadOnly { get; set; }
        public bool DisplayEmailButton { get; set; }
        public bool DisplayExcelButton { get; set; }
        public bool DisplayPreviewButton { get; set; }
        public eSubSetSourceType SourceType { get; set; }
    }
}
