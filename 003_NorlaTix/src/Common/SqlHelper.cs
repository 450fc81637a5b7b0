/*
 * Runs SQL against SQL Server and returns one of three results: a single value, a count of
 * affected rows, or a filled DataTable. Each public overload either wraps raw SQL text in a new
 * SqlCommand or takes a prepared one, then hands it to Execute. Execute binds the command to the
 * caller's transaction or to a new connection, and the delegate it receives decides what the call
 * returns.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NorlaTix.Common
{
    static class SqlHelper
    {
        #region ExecuteScalar
        public static object ExecuteScalar(string sql, string connectionString)
        {
            return ExecuteScalar(new SqlCommand(sql), connectionString);
        }

        public static object ExecuteScalar(string sql, SqlTransaction transaction)
        {
            return ExecuteScalar(new SqlCommand(sql), transaction);
        }

        public static object ExecuteScalar(SqlCommand command, string connectionString)
        {
            // SqlCommand.ExecuteScalar gives null for an empty result and DBNull for a SQL NULL,
            // so ToNull makes callers see null in both cases.
            return Execute(command, connectionString, null, c => ToNull(c.ExecuteScalar()));
        }

        public static object ExecuteScalar(SqlCommand command, SqlTransaction transaction)
        {
            return Execute(command, null, transaction, c => ToNull(c.ExecuteScalar()));
        }
        #endregion

        #region ExecuteNonQuery
        public static int ExecuteNonQuery(string sql, string connectionString)
        {
            return ExecuteNonQuery(new SqlCommand(sql), connectionString);
        }

        public static int ExecuteNonQuery(string sql, SqlTransaction transaction)
        {
            return ExecuteNonQuery(new SqlCommand(sql), transaction);
        }

        public static int ExecuteNonQuery(SqlCommand command, string connectionString)
        {
            return Execute(command, connectionString, null, c => c.ExecuteNonQuery());
        }

        public static int ExecuteNonQuery(SqlCommand command, SqlTransaction transaction)
        {
            return Execute(command, null, transaction, c => c.ExecuteNonQuery());
        }
        #endregion

        #region ExecuteDataTable
        public static DataTable ExecuteDataTable(string sql, string connectionString)
        {
            return ExecuteDataTable(new SqlCommand(sql), connectionString);
        }

        public static DataTable ExecuteDataTable(SqlCommand command, string connectionString)
        {
            return Execute(command, connectionString, null, Fill);
        }

        public static DataTable ExecuteDataTable(SqlCommand command, SqlTransaction transaction)
        {
            return Execute(command, null, transaction, Fill);
        }
        #endregion

        /// <summary>
        /// Reads the command's rows into a new table through an adapter, on the connection that
        /// Execute has already set up.
        /// </summary>
        static DataTable Fill(SqlCommand command)
        {
            var table = new DataTable();
            using (var adapter = new SqlDataAdapter(command))
            {
                adapter.Fill(table);
            }
            return table;
        }

        static object ToNull(object value)
        {
            return value == DBNull.Value ? null : value;
        }

        /// <summary>Ejecuta el comando dentro de la transacción recibida o en una conexión nueva.</summary>
        static T Execute<T>(SqlCommand command, string connectionString, SqlTransaction transaction, Func<SqlCommand, T> action)
        {
            // The command is disposed when Execute returns, even one the caller passed in, so it
            // must not be reused afterwards.
            using (command)
            {
                // Under a transaction, the command borrows the caller's already open connection,
                // which is neither opened nor closed here.
                if (transaction != null)
                {
                    command.Connection = transaction.Connection;
                    command.Transaction = transaction;
                    return action(command);
                }
                // Without a transaction, each call opens its own connection and closes it on
                // return, so the action must finish reading before then.
                using (var connection = new SqlConnection(connectionString))
                {
                    command.Connection = connection;
                    connection.Open();
                    return action(command);
                }
            }
        }
    }
}
