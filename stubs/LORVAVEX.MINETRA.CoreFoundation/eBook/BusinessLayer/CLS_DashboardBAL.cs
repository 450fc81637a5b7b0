// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_DashboardBAL: dashboards in dbDASHBOARDS.
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_DashboardBAL
    {
        /// <summary>0 when no dashboard has that name.</summary>
        public int GetId(string dashboardName) => Db.Int(Db.System, "SELECT TOP 1 ID FROM dbDASHBOARDS WHERE NAME = @NAME", "@NAME", dashboardName);

        public int Save(CLS_DashboardInfo info) => info.Id = Db.Save(Db.System, "dbDASHBOARDS", info.Id, "NAME", info.Name, "XMLCONTENT", info.XMLContent);
    }
}
