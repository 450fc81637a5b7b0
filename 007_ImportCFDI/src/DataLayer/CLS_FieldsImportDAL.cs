/*
 * Lists the import fields configured for the product given to the constructor, which is the only
 * filter. The rows are read from the book that Book() names, and CLS_LoaderQuerys turns that book
 * into a physical table on every call.
 */
using Dapper;
using ImportCFDI.EntityObjects;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ImportCFDI.DataLayer
{
    /// <summary>
    /// Campos de importación por producto del book FieldsImport.
    /// </summary>
    public class CLS_FieldsImportDAL
    {
        private readonly string ConnectionString;
        private readonly string Producto;

        public CLS_FieldsImportDAL(string Producto, string ConnectionString)
        {
            this.Producto = Producto;
            this.ConnectionString = ConnectionString;
        }

        /// <summary>
        /// This is the book name handed to GetHeaderTableName; changing it changes which table is
        /// queried.
        /// </summary>
        public string Book()
        {
            return "FieldsImport";
        }

        public List<CLS_FieldsImportInfo> GetFieldsByProduct()
        {
            try
            {
                string table = new CLS_LoaderQuerys(ConnectionString).GetHeaderTableName(Book());
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    // Producto is sent as a parameter, and rows with NUM_DOC of zero or below are
                    // skipped. A product with no configured fields yields an empty list.
                    return connection.Query<CLS_FieldsImportInfo>($"SELECT NUM_DOC AS Id, Producto, Campo FROM {table} WHERE NUM_DOC > 0 AND Producto = @Producto", new { Producto }, commandTimeout: 900).ToList();
                }
            }
            catch (Exception ex)
            {
                // The message is prefixed with the method name, not the class name.
                throw new Exception(String.Format("GetFieldsByProduct: {0}", ex.Message));
            }
        }
    }
}
