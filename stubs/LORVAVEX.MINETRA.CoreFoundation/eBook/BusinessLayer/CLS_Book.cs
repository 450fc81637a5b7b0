// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_Book: reads a book of the catalog.
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_Book
    {
        public string ConnectionString { get; set; } = Db.System;

        /// <summary>Null when the book is not in the catalog.</summary>
        public CLS_BookInfo GetBook(string bookName)
        {
            DataTable t = Db.Table(ConnectionString, "SELECT Q.CVE_BLOQ, Q.DES_BLOQ, Q.DESCRIPCION, M.TAB_ENC, M.TAB_DET FROM dbCONF_BLOQ Q INNER JOIN dbMAESTRA M ON M.CVE_BLOQ = Q.CVE_BLOQ WHERE Q.DES_BLOQ = @BOOK AND Q.ESTATUS = 'A'", "@BOOK", bookName);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_BookInfo { Id = Db.Num(r, "CVE_BLOQ"), TemplateId = Db.Num(r, "CVE_BLOQ"), Name = Db.Str(r, "DES_BLOQ"), Description = Db.Str(r, "DESCRIPCION"), HeaderTableName = Db.Str(r, "TAB_ENC"), DetailTableName = Db.Str(r, "TAB_DET") };
        }

        public int GetBookId(string bookName) => GetBook(bookName)?.Id ?? 0;
    }
}
