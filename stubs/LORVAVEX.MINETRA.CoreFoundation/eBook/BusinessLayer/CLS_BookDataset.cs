// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookDataset: loads the
// header rows of a book that match a filter and writes back the changes (new rows get the book's next folio).
using System;
using System.Data;
using System.Data.SqlClient;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_BookDataset
    {
        private readonly SqlDataAdapter adapter;

        public CLS_BookDataset(string bookName, string rowFilter)
        {
            CLS_MAESTRA maestra = new CLS_MAESTRA();
            // Se acepta el nombre del book o el de su tabla de encabezado.
            string table = maestra.GetHeaderTableName(bookName) ?? (maestra.GetBookIdbyTableName(bookName) > 0 ? bookName : null);
            if (string.IsNullOrEmpty(table)) throw new Exception($"CLS_BookDataset: No existe el book '{bookName}'");
            adapter = new SqlDataAdapter($"SELECT * FROM [{table}] WHERE {rowFilter}", Db.System);
            new SqlCommandBuilder(adapter);
            HeaderTable = new DataTable(table);
            adapter.Fill(HeaderTable);
        }

        public DataTable HeaderTable { get; }

        public void Update()
        {
            foreach (DataRow row in HeaderTable.Rows)
            {
                if (row.RowState != DataRowState.Added) continue;
                if (HeaderTable.Columns.Contains("NUM_DOC") && row["NUM_DOC"] == DBNull.Value)
                    row["NUM_DOC"] = Db.Int(Db.System, "UPDATE Q SET FOL_ACT = FOL_ACT + 1 OUTPUT inserted.FOL_ACT FROM dbCONF_BLOQ Q INNER JOIN dbMAESTRA M ON M.CVE_BLOQ = Q.CVE_BLOQ WHERE M.TAB_ENC = @TABLE AND Q.ESTATUS = 'A'", "@TABLE", HeaderTable.TableName);
                if (HeaderTable.Columns.Contains("FHA_ALTA") && row["FHA_ALTA"] == DBNull.Value) row["FHA_ALTA"] = DateTime.Now;
                if (HeaderTable.Columns.Contains("USUARIO") && row["USUARIO"] == DBNull.Value) row["USUARIO"] = GLOBAL.gUsuario?.Login;
            }
            adapter.Update(HeaderTable);
        }
    }
}
