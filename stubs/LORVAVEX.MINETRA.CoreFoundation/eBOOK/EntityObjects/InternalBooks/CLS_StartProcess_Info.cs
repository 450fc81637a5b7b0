// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_StartProcess_Info:
// the execution key of a started process and whether the execution is new.
namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks
{
    public class CLS_StartProcess_Info
    {
        public string ExecutionKey { get; set; }
        public bool IsNew { get; set; }
    }
}
