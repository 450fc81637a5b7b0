// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_DashboardInfo.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_DashboardInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string XMLContent { get; set; }
    }
}
