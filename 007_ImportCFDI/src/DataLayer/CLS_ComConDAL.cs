/*
 * Reads companies from the ComConENC header table, whose physical name CLS_LoaderQuerys resolves
 * on each call. A generic Query helper takes a column list and a filter fragment as raw SQL, and
 * the two GetEntityObject overloads supply their own.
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
    /// Compañías (RFC y conexión) del book ComConENC.
    /// </summary>
    public class CLS_ComConDAL
    {
        private readonly string ConnectionString;

        public CLS_ComConDAL(string ConnectionString)
        {
            this.ConnectionString = ConnectionString;
        }

        /// <summary>
        /// The columns are mapped onto T by alias, so "NUM_DOC AS Id" is what fills Id; renaming an
        /// alias leaves that property at its default.
        /// </summary>
        private List<T> Query<T>(string columns, string where, object parameters)
        {
            try
            {
                string table = new CLS_LoaderQuerys(ConnectionString).GetHeaderTableName("ComConENC");
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    return connection.Query<T>($"SELECT {columns} FROM {table} WHERE {where}", parameters, commandTimeout: 900).ToList();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CLS_ComConDAL: {0}", ex.Message));
            }
        }

        public CLS_ComConInfo GetEntityObject(int Id)
        {
            // Returns null when no row has that NUM_DOC, unlike the grouping lookup, which returns
            // an empty object.
            return Query<CLS_ComConInfo>("NUM_DOC AS Id, RFC, Conn", "NUM_DOC = @Id", new { Id }).FirstOrDefault();
        }

        public List<CLS_CompConInfo> GetEntityObject()
        {
            // This overload maps to CLS_CompConInfo, not CLS_ComConInfo, and returns every row
            // with NUM_DOC above zero.
            return Query<CLS_CompConInfo>("RFC, Conn", "NUM_DOC > 0", null);
        }
    }
}
