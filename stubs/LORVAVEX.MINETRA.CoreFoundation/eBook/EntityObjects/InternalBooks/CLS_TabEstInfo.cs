// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_TabEstInfo:
// a help (look-up list over a table) of the report engine, row of dbTAB_EST.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_TabEstInfo
    {
        public int Id { get; set; }
        public int FilterId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Header1 { get; set; }
        public string Field1 { get; set; }
        public string Header2 { get; set; }
        public string Field2 { get; set; }
        public string TableName { get; set; }
    }
}
