// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA: physical table
// names of a book from the platform catalog (dbCONF_BLOQ + dbMAESTRA).
namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer
{
    public class CLS_MAESTRA
    {
        private const string Query = "SELECT TOP 1 M.{0} FROM dbCONF_BLOQ Q INNER JOIN dbMAESTRA M ON M.CVE_BLOQ = Q.CVE_BLOQ WHERE Q.DES_BLOQ = @BOOK AND Q.ESTATUS = 'A'";

        public string ConnectionString { get; set; } = Db.System;

        public string GetHeaderTableName(string bookName) => Db.Scalar(ConnectionString, string.Format(Query, "TAB_ENC"), "@BOOK", bookName)?.ToString();

        public string GetDetailTableName(string bookName) => Db.Scalar(ConnectionString, string.Format(Query, "TAB_DET"), "@BOOK", bookName)?.ToString();

        public int GetBookIdbyTableName(string tableName)
            => Db.Int(ConnectionString, "SELECT TOP 1 CVE_BLOQ FROM dbMAESTRA WHERE TAB_ENC = @TABLE OR TAB_DET = @TABLE", "@TABLE", tableName);
    }
}
