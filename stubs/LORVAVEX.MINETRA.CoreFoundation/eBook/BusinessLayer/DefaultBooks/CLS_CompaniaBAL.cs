// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_CompaniaBAL: the
// company book (eFact_CompanyInfo) of the platform.
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    public class CLS_CompaniaBAL
    {
        public const string BookName = "eFact_CompanyInfo";

        public string ConnectionString { get; set; } = Db.System;

        public CLS_BookStructure GetCompanyInfoBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Datos de la empresa", new[] { "TEXTO:RFC:13", "TEXTO:RAZONSOCIAL:300", "TEXTO:REGIMENFISCAL:10" }.Concat(Books.Direccion.Split(',')).ToArray());

        /// <summary>The company row; an empty company when the book has no row.</summary>
        public CLS_CompaniaInfo GetCompaniaInfo()
        {
            string table = new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(BookName);
            DataTable t = Db.Table(ConnectionString, $"SELECT TOP 1 RFC, RAZONSOCIAL FROM [{table}] WHERE NUM_DOC > 0 ORDER BY NUM_DOC");
            return t.Rows.Count == 0 ? new CLS_CompaniaInfo() : new CLS_CompaniaInfo { Rfc = Db.Str(t.Rows[0], "RFC"), RazonSocial = Db.Str(t.Rows[0], "RAZONSOCIAL") };
        }
    }
}
