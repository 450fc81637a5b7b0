// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_TAB_EST: the helps table dbTAB_EST.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_TAB_EST
    {
        public int Insert(CLS_TabEstInfo info) => Save(new CLS_TabEstInfo
        {
            Code = info.Code, Description = info.Description, Header1 = info.Header1, Field1 = info.Field1,
            Header2 = info.Header2, Field2 = info.Field2, TableName = info.TableName, FilterId = info.FilterId
        });

        /// <summary>Id &gt; 0 updates the help, otherwise inserts it; returns its id.</summary>
        public int Save(CLS_TabEstInfo info)
            => Db.Save(Db.System, "dbTAB_EST", info.Id, "CODE", info.Code, "DESCRIPTION", info.Description, "HEADER1", info.Header1, "FIELD1", info.Field1,
                       "HEADER2", info.Header2, "FIELD2", info.Field2, "TABLENAME", info.TableName, "FILTERID", info.FilterId);

        /// <summary>Helps whose description (when given) and code (when given) match.</summary>
        public List<CLS_TabEstInfo> FindBy(CLS_TabEstInfo filter)
            => Db.Table(Db.System, "SELECT * FROM dbTAB_EST WHERE (@DESCRIPTION IS NULL OR DESCRIPTION = @DESCRIPTION) AND (@CODE IS NULL OR CODE = @CODE)",
                        "@DESCRIPTION", filter?.Description, "@CODE", filter?.Code)
                 .Rows.Cast<DataRow>().Select(r => new CLS_TabEstInfo
                 {
                     Id = Db.Num(r, "ID"), Code = Db.Str(r, "CODE"), Description = Db.Str(r, "DESCRIPTION"), Header1 = Db.Str(r, "HEADER1"), Field1 = Db.Str(r, "FIELD1"),
                     Header2 = Db.Str(r, "HEADER2"), Field2 = Db.Str(r, "FIELD2"), TableName = Db.Str(r, "TABLENAME"), FilterId = Db.Num(r, "FILTERID")
                 }).ToList();
    }
}
