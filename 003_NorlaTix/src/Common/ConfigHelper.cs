/*
 * Looks up the storage configuration for a book id and field name by running the resource script
 * GetConnectionScript. The script runs either on a new connection from the connection string or on
 * an existing transaction, depending on which constructor was used. The public methods only pull
 * BookId and FieldName out of a filter, filter connection or document and pass them to
 * GetConfiguration.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using NorlaTix.Entities;
using NorlaTix.Properties;

namespace NorlaTix.Common
{
    class ConfigHelper
    {
        /// <summary>
        /// Each constructor sets only one of these two fields, so the other stays null; a null
        /// _transaction sends the query through _connectionString.
        /// </summary>
        readonly string _connectionString;
        readonly SqlTransaction _transaction;

        public ConfigHelper(string connectionString)
        {
            _connectionString = connectionString;
        }

        public ConfigHelper(SqlTransaction transaction)
        {
            _transaction = transaction;
        }

        public DocumentConnection GetOrDefaultConfiguration(FilterConnection filterConnection)
        {
            return GetConfiguration(filterConnection.BookId, filterConnection.FieldName);
        }

        public DocumentConnection GetConnectionByFilter(Filter filter)
        {
            return GetConfiguration(filter.BookId, filter.FieldName);
        }

        public DocumentConnection GetOrDefaultConfigurationByDocument(Document document)
        {
            return GetConfiguration(document.BookId, document.FieldName);
        }

        public string GetLogTableName(Filter filter)
        {
            // In the LEGACY fallback the log table name is never set, so callers get whatever
            // default DocumentConnection gives it.
            return GetConnectionByFilter(filter).LogTableName;
        }

        /// <summary>La configuración del libro y campo; si no tiene, la marcada por defecto; si no hay ninguna, las tablas de siempre (LEGACY).</summary>
        DocumentConnection GetConfiguration(int bookId, string fieldName)
        {
            var command = new SqlCommand(Resources.GetConnectionScript);
            command.Parameters.Add(new SqlParameter("@BookId", SqlDbType.Int) { Value = bookId });
            // A null field name is sent as an empty string so the parameter always carries a
            // value.
            command.Parameters.Add(new SqlParameter("@FieldName", SqlDbType.NVarChar) { Value = fieldName ?? string.Empty });
            var data = _transaction == null ? SqlHelper.ExecuteDataTable(command, _connectionString) : SqlHelper.ExecuteDataTable(command, _transaction);
            // With no rows the result is LEGACY, and its ConnectionString, Container and
            // LogTableName are left unset.
            if (data.Rows.Count == 0)
            {
                return new DocumentConnection { Type = DocumentConnection.ConnectionType.LEGACY };
            }

            var row = data.Rows[0];
            return new DocumentConnection
            {
                Type = (DocumentConnection.ConnectionType)Enum.Parse(typeof(DocumentConnection.ConnectionType), row["Type"].ToString().Trim(), true),
                ConnectionString = row["ConnectionString"].ToString(),
                Container = row["Container"].ToString(),
                LogTableName = row["LogTableName"].ToString()
            };
        }
    }
}
