/*
 * Keeps one connection string and passes each raw query to SqlHelper, so every call runs on its
 * own new connection with no shared transaction.
 */
using System.Data;

using NorlaTix.Common;

namespace NorlaTix.DataSource.Standard
{
    /// <summary>Consultas SQL Server sobre una cadena de conexión.</summary>
    public class SQLFunctions
    {
        readonly string _connectionString;

        public SQLFunctions(string connectionString)
        {
            _connectionString = connectionString;
        }

        public object ExecuteScalar(string query)
        {
            // Returns null both when there are no rows and when the value is NULL.
            return SqlHelper.ExecuteScalar(query, _connectionString);
        }

        public DataTable ExecuteDataTable(string query)
        {
            return SqlHelper.ExecuteDataTable(query, _connectionString);
        }

        public int ExecuteNonQuery(string query)
        {
            return SqlHelper.ExecuteNonQuery(query, _connectionString);
        }
    }
}
