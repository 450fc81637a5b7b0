// Stand-in for LORVAVEX.PROCNASA.DataAccess.SqlHelper (maker's framework): runs T-SQL on SQL Server, inside the
// structure check's transaction while CHKConnections is set.
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using LORVAVEX.PROCNASA.Clases;

namespace LORVAVEX.PROCNASA.DataAccess
{
    public static class SqlHelper
    {
        public static CLS_CHKConnections CHKConnections { get; set; }

        public static int ExecuteNonQuery(string sql, string connectionString, int timeout = 30)
            => Run(sql, null, connectionString, timeout, cmd => cmd.ExecuteNonQuery());

        public static object ExecuteScalar(string sql, string connectionString, int timeout = 30)
            => Run(sql, null, connectionString, timeout, cmd => cmd.ExecuteScalar());

        public static DataTable ExecuteDatatable(string sql, string connectionString, int timeout = 30)
            => ExecuteDatatable(sql, null, connectionString, timeout);

        public static DataTable ExecuteDatatable(string sql, Hashtable parameters, string connectionString, int timeout)
            => Run(sql, parameters, connectionString, timeout, cmd =>
            {
                DataTable table = new DataTable();
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd)) adapter.Fill(table);
                return table;
            });

        /// <summary>True when a connection opens with the given connection string.</summary>
        public static bool VerifyDatabaseConnection(string connectionString)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Whether the procedure exists in the system database of the configuration.</summary>
        public static bool StoreProcedureExists(string name)
            => ExecuteDatatable("SELECT 1 FROM sys.procedures WHERE name = @NAME", new Hashtable { { "@NAME", name } }, GLOBAL.CONFIG?.SystemConnectionString, 30).Rows.Count > 0;

        /// <summary>Runs the command on a connection the caller opened, in its transaction (or none).</summary>
        public static int ExecuteNonQuery(string sql, SqlConnection connection, SqlTransaction transaction)
        {
            using (SqlCommand cmd = new SqlCommand(sql, connection, transaction))
                return cmd.ExecuteNonQuery();
        }

        public static DataTable GetTableFromStoredProcedure(string procedure, Hashtable parameters, string connectionString, int timeout)
            => Run(procedure, parameters, connectionString, timeout, cmd =>
            {
                cmd.CommandType = CommandType.StoredProcedure;
                DataTable table = new DataTable();
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd)) adapter.Fill(table);
                return table;
            });

        private static T Run<T>(string sql, Hashtable parameters, string connectionString, int timeout, Func<SqlCommand, T> action)
        {
            SqlTransaction tran = CHKConnections?.GetTransaction(connectionString);
            SqlConnection conn = tran != null ? tran.Connection : new SqlConnection(connectionString);
            try
            {
                if (tran == null) conn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, conn, tran) { CommandTimeout = timeout })
                {
                    if (parameters != null)
                        foreach (DictionaryEntry p in parameters)
                            cmd.Parameters.AddWithValue(p.Key.ToString(), p.Value ?? DBNull.Value);
                    return action(cmd);
                }
            }
            finally
            {
                if (tran == null) conn.Dispose();
            }
        }
    }
}
