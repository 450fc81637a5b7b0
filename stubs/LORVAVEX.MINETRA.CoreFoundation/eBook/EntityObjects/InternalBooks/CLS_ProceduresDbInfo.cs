// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_ProceduresDbInfo:
// a procedure of the platform (its T-SQL body in StoredProcedure), installed as usp_&lt;Name&gt;.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_ProceduresDbInfo
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string StoredProcedure { get; set; }
    }
}
