/*
 * Checks whether a SQL Server connection string can be opened, reporting any failure as false plus
 * the exception message instead of throwing.
 */
using System;
using System.Data.SqlClient;

namespace ServerZeroCore.DataLayer
{
    public static class CLS_SqlConnection_DAL
    {
        /// <summary>
        /// True when a connection opens; otherwise false with the server's error message.
        /// </summary>
        public static bool IsDataBaseAvailable(string ConnectionString, out string ErrorMessage)
        {
            // Out parameters must be set on every path, so on success it stays empty.
            ErrorMessage = string.Empty;
            try
            {
                using (SqlConnection Connection = new SqlConnection(ConnectionString))
                {
                    Connection.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
