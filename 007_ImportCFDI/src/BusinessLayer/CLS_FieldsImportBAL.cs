/*
 * Supplies the import field list and book name for one product, each call passing through to a
 * data-access object built in the constructor.
 */
using ImportCFDI.DataLayer;
using ImportCFDI.EntityObjects;
using System.Collections.Generic;

namespace ImportCFDI.BusinessLayer
{
    public class CLS_FieldsImportBAL
    {
        public string ConnectionString { get; set; }

        private readonly CLS_FieldsImportDAL FieldsImportDAL;

        /// <summary>
        /// Both arguments must be non-blank, or the data-access field stays null and both methods
        /// throw when used.
        /// </summary>
        public CLS_FieldsImportBAL(string Producto, string ConnectionString)
        {
            if (!string.IsNullOrWhiteSpace(Producto) && !string.IsNullOrWhiteSpace(ConnectionString))
            {
                this.ConnectionString = ConnectionString;
                FieldsImportDAL = new CLS_FieldsImportDAL(Producto, ConnectionString);
            }
        }

        public List<CLS_FieldsImportInfo> GetFieldsByProduct()
        {
            return FieldsImportDAL.GetFieldsByProduct();
        }

        public string BookName()
        {
            return FieldsImportDAL.Book();
        }

    }
}
