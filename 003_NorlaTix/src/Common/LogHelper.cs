/*
 * Writes, reads and deletes rows in the log table for stored files, one row per saved file.
 * Register inserts a row into the table named by the document or its configuration. The read and
 * delete methods use the filter's LogTableName and build their SQL with GetCommand, which ignores
 * rows flagged Deleted. When a filter has no log table name, these methods return an empty, null
 * or false result, or do nothing, without touching the database. Every command runs either on the
 * connection string or on the transaction given to the constructor.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using NorlaTix.Entities;
using NorlaTix.Properties;

namespace NorlaTix.Common
{
    /// <summary>Bitácora de los archivos guardados: una fila por archivo en la tabla LogTableName de la configuración.</summary>
    class LogHelper
    {
        readonly string _connectionString;
        readonly SqlTransaction _transaction;

        public LogHelper(string connectionString)
        {
            _connectionString = connectionString;
        }

        public LogHelper(SqlTransaction transaction)
        {
            _transaction = transaction;
        }

        public void Register(Document document, DocumentConnection config)
        {
            // The document's own table name wins over the configuration's; for example, an empty
            // document value with a configuration of "FileLog" writes to "FileLog".
            var logTableName = string.IsNullOrEmpty(document.LogTableName) ? config.LogTableName : document.LogTableName;
            // The table name is put into the script text with string.Format because SQL Server
            // cannot take a table name as a parameter.
            var command = new SqlCommand(string.Format(Resources.InsertStorageFile, logTableName));
            AddKeyParameters(command, document);
            command.Parameters.Add(new SqlParameter("@FileName", SqlDbType.NVarChar) { Value = document.FileName ?? string.Empty });
            command.Parameters.Add(new SqlParameter("@FolderOrTable", SqlDbType.NVarChar) { Value = document.FolderOrTable ?? string.Empty });
            command.Parameters.Add(new SqlParameter("@NumericId", SqlDbType.Int) { Value = document.NumericId });
            command.Parameters.Add(new SqlParameter("@StringId", SqlDbType.NVarChar) { Value = document.StringId ?? string.Empty });
            // The bit is true when either KeepFileName or UseOriginalFileName is set.
            command.Parameters.Add(new SqlParameter("@UseOriginalFileName", SqlDbType.Bit) { Value = document.KeepFileName || document.UseOriginalFileName });
            command.Parameters.Add(new SqlParameter("@FileSize", SqlDbType.Float) { Value = document.FileSize });
            command.Parameters.Add(new SqlParameter("@FileExtension", SqlDbType.NVarChar) { Value = document.FileExtension });
            command.Parameters.Add(new SqlParameter("@UserName", SqlDbType.NVarChar) { Value = document.UserName ?? string.Empty });
            ExecuteNonQuery(command);
        }

        /// <summary>Los datos con que se guardó el archivo; vacío si no hay registro.</summary>
        public Filter GetSavedFilter(Filter filter)
        {
            var saved = new Filter();
            if (string.IsNullOrEmpty(filter.LogTableName))
            {
                return saved;
            }

            // TOP 1 with ORDER BY Id DESC picks the newest matching row that has not been deleted.
            var command = GetCommand("SELECT TOP 1 FileName, FolderOrTable, NumericId, StringId, UseOriginalFileName FROM [{0}] {1} ORDER BY Id DESC", filter);
            var data = _transaction == null ? SqlHelper.ExecuteDataTable(command, _connectionString) : SqlHelper.ExecuteDataTable(command, _transaction);
            if (data.Rows.Count > 0)
            {
                var row = data.Rows[0];
                saved.FileName = row["FileName"].ToString();
                saved.FolderOrTable = row["FolderOrTable"].ToString();
                saved.NumericId = Convert.ToInt32(row["NumericId"]);
                saved.StringId = row["StringId"].ToString();
                saved.UseOriginalFileName = Convert.ToBoolean(row["UseOriginalFileName"]);
            }
            return saved;
        }

        public string GetDocumentOwnerByFilter(Filter filter)
        {
            if (string.IsNullOrEmpty(filter.LogTableName))
            {
                return null;
            }
            // The null-conditional call keeps a null scalar as null instead of calling ToString on
            // it.
            return ExecuteScalar(GetCommand("SELECT TOP 1 UserName FROM [{0}] {1} ORDER BY Id DESC", filter))?.ToString();
        }

        public bool Exists(Filter filter)
        {
            if (string.IsNullOrEmpty(filter.LogTableName))
            {
                return false;
            }
            // The row count becomes a yes/no answer: any count above zero means a log row exists.
            return Convert.ToInt32(ExecuteScalar(GetCommand("SELECT COUNT(*) FROM [{0}] {1}", filter))) > 0;
        }

        public void Delete(Filter filter)
        {
            if (!string.IsNullOrEmpty(filter.LogTableName))
            {
                // This removes the rows for good, while DeleteLogic only flags them.
                ExecuteNonQuery(GetCommand("DELETE FROM [{0}] {1}", filter));
            }
        }

        public void DeleteLogic(Filter filter)
        {
            if (!string.IsNullOrEmpty(filter.LogTableName))
            {
                // Rows flagged Deleted = 1 here drop out of every later query, because GetCommand
                // always adds Deleted = 0.
                ExecuteNonQuery(GetCommand("UPDATE [{0}] SET Deleted = 1 {1}", filter));
            }
        }

        /// <summary>Arma el comando sobre la tabla de bitácora con las condiciones del filtro.</summary>
        SqlCommand GetCommand(string script, Filter filter)
        {
            // Book, section and field name are always matched; the later checks narrow the match
            // further.
            var where = "WHERE Deleted = 0 AND BookId = @BookId AND Section = @Section AND FieldName = @FieldName";
            // A DocumentId of 0 or less adds no document condition, so the query matches every
            // document for that book, section and field.
            if (filter.DocumentId > 0)
            {
                where += " AND DocumentId = @DocumentId";
            }
            if (!string.IsNullOrEmpty(filter.FileName))
            {
                where += " AND FileName = @FileName";
            }

            // {0} takes the log table name and {1} takes the WHERE clause built above.
            var command = new SqlCommand(string.Format(script, filter.LogTableName, where));
            AddKeyParameters(command, filter);
            // @DocumentId and @FileName are always added, even when the WHERE clause does not use
            // them.
            command.Parameters.Add(new SqlParameter("@FileName", SqlDbType.NVarChar) { Value = filter.FileName ?? string.Empty });
            return command;
        }

        /// <summary>
        /// Register passes a Document here, so Document must be a Filter or convert to one.
        /// </summary>
        void AddKeyParameters(SqlCommand command, Filter filter)
        {
            command.Parameters.Add(new SqlParameter("@BookId", SqlDbType.Int) { Value = filter.BookId });
            command.Parameters.Add(new SqlParameter("@Section", SqlDbType.NVarChar) { Value = filter.BookSection ?? string.Empty });
            command.Parameters.Add(new SqlParameter("@FieldName", SqlDbType.NVarChar) { Value = filter.FieldName ?? string.Empty });
            command.Parameters.Add(new SqlParameter("@DocumentId", SqlDbType.Int) { Value = filter.DocumentId });
        }

        /// <summary>
        /// The same rule as the other methods: the transaction is used when present, otherwise the
        /// connection string.
        /// </summary>
        object ExecuteScalar(SqlCommand command)
        {
            return _transaction == null ? SqlHelper.ExecuteScalar(command, _connectionString) : SqlHelper.ExecuteScalar(command, _transaction);
        }

        void ExecuteNonQuery(SqlCommand command)
        {
            if (_transaction == null)
            {
                SqlHelper.ExecuteNonQuery(command, _connectionString);
            }
            else
            {
                SqlHelper.ExecuteNonQuery(command, _transaction);
            }
        }
    }
}
