// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.CLS_ProductBAL: the products book eProduct.
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks
{
    public class CLS_ProductBAL
    {
        public const string BookName = "eProduct";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Productos", "TEXTO:CLAVE:50", "TEXTO:DESCRIPCION:1000", "TEXTO:CLAVEPRODSERV:20", "TEXTO:UNIDAD:20", "NUMERO:PRECIO:18");

        public void CreateIndexProductosNUM_DOCAndClave(string connectionString)
        {
            string table = new DataLayer.CLS_MAESTRA { ConnectionString = connectionString }.GetHeaderTableName(BookName);
            SqlHelper.ExecuteNonQuery($"IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_{table}_NUM_DOC_CLAVE') CREATE NONCLUSTERED INDEX [IX_{table}_NUM_DOC_CLAVE] ON [{table}] (NUM_DOC, CLAVE)", connectionString);
        }
    }
}
