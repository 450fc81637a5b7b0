// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.InternalBooks.CLS_DashboardDAL:
// dashboards stored in the platform table dbDASHBOARDS.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.InternalBooks
{
    public class CLS_DashboardDAL
    {
        public IEnumerable<CLS_DashboardInfo> FindBy(CLS_DashboardInfo filter)
            => Db.Table(Db.System, "SELECT ID, NAME, XMLCONTENT FROM dbDASHBOARDS WHERE (@NAME IS NULL OR NAME = @NAME)", "@NAME", filter?.Name)
                 .Rows.Cast<DataRow>().Select(r => new CLS_DashboardInfo { Id = Db.Num(r, "ID"), Name = Db.Str(r, "NAME"), XMLContent = Db.Str(r, "XMLCONTENT") }).ToList();
    }
}
