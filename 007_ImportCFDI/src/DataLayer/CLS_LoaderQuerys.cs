/*
 * Runs SQL Server commands and holds the queries for a document import: UUID existence checks,
 * lookups in the dbconf_bloq/dbMaestra configuration tables, bulk inserts, folio counters and a
 * cascading delete of records whose UUIDs already exist. Each query helper comes in two forms: one
 * opens and closes its own connection from ConnectionString, and one runs on a SqlConnection or
 * SqlTransaction that the caller owns. The constructor used decides which fields are set, and so
 * which methods can work. ExecDeleteUUIDs's script reads #UUIDEXISTENTES, so CreateTableUUIDS_TMP
 * must run before it and DROPTableUUIDS_TMP after it, on the same transaction's connection. Most
 * failures surface as a new Exception whose message carries the original message and often the
 * query text.
 */
using ImportCFDI.General;
using ImportCFDI.Global;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace ImportCFDI.DataLayer
{
    /// <summary>
    /// Instances are configured by the constructor chosen. The three-argument form feeds the UUID
    /// checks. The connection-string form feeds the self-opening helpers. The transaction form
    /// feeds the temp-table, folio and identity methods. One instance can serve both roles only if
    /// both fields end up set.
    /// </summary>
    public class CLS_LoaderQuerys
    {
        /// <summary>
        /// Selects which book dictionary ExecDeleteUUIDs uses. It is compared after ToUpper, so
        /// case does not matter, but a null value makes that call throw.
        /// </summary>
        public string Product { get; set; }
        /// <summary>
        /// Used only to build the log file name for the folio methods, for example
        /// "Import_NUM_DOCS-7" when ProjectId is 7.
        /// </summary>
        public int ProjectId { get; set; }
        /// <summary>
        /// Stays null unless one of the first two constructors runs. The self-opening helpers then
        /// raise their "missing parameters" error, wrapped in their own message.
        /// </summary>
        private string ConnectionString { get; set; }
        /// <summary>
        /// Table name that ExistByUUID and GetIdByUUID insert verbatim into their SQL. It is not
        /// escaped, so it must be a valid identifier.
        /// </summary>
        private string TableName = string.Empty;
        /// <summary>
        /// Column compared against the UUID in ExistByUUID and GetIdByUUID. Like TableName, it is
        /// inserted into the query text as is.
        /// </summary>
        private string FieldName = string.Empty;
        /// <summary>
        /// Caller-owned transaction. Its Connection is reused by every transaction-form call, which
        /// is what keeps session temp tables such as #UUIDExistentes visible from one call to the
        /// next.
        /// </summary>
        private SqlTransaction sqlTransaction;

        /// <summary>
        /// Constructor clase CLS_LoaderQuerys
        /// </summary>
        /// <param name="_connectionString">Cadena de conexión</param>
        /// <param name="_TableName">Nombre de la tabla principal</param>
        /// <param name="_FieldName">Llave de la tabla principal</param>
        public CLS_LoaderQuerys(string _connectionString, string _TableName, string _FieldName)
        {
            // All three values must be set for the UUID lookups. ConnectionString is the one they
            // use, because both lookups go through the self-opening ExecuteScalar.
            this.ConnectionString = _connectionString;
            this.TableName = _TableName;
            this.FieldName = _FieldName;
        }
        /// <summary>
        /// Constructor clase CLS_LoaderQuerys
        /// </summary>
        /// <param name="ConnectionString">Cadena de conexión</param>
        public CLS_LoaderQuerys(string ConnectionString)
        {
            // With only a connection string, the methods that pass sqlTransaction directly
            // (GetNextID, the folio methods, the temp-table methods) fail, because their
            // transaction check finds null.
            this.ConnectionString = ConnectionString;
        }
        /// <summary>
        /// Constructor clase CLS_LoaderQuerys
        /// </summary>
        /// <param name="transaction">Transacción a aplicar</param>
        public CLS_LoaderQuerys(SqlTransaction transaction)
        {
            // With only a transaction, ConnectionString stays null. GetHeaderTableName and
            // GetDetailTableName still work because they switch to the transaction form.
            // GetCVE_BLOQ, GetCVE_DOC, GetFields and InsertTable(dt, table) do not switch.
            this.sqlTransaction = transaction;
        }
        /// <summary>
        /// Constructor clase CLS_LoaderQuerys
        /// </summary>
        public CLS_LoaderQuerys()
        {
        }

        /// <summary>
        /// Determina si existe un registro en el que coincida el UUID especificado
        /// </summary>
        /// <param name="_uuid">Folio Fiscal</param>
        /// <returns>True: Existe, False: No Existe</returns>
        public bool ExistByUUID(string _uuid)
        {
            // The catch rethrows a plain Exception with just the message, so the type and stack of
            // the wrapped error from ExecuteScalar are not kept.
            try
            {
                // The SELECT returns a single bit column in both branches, so the scalar is a
                // boxed bool and the cast below holds. Rows with num_doc of 0 or less are treated
                // as absent. Example: a UUID "ab'c" is sent as 'ab''c' after SqlEscape.
                string strQuery = string.Format("if exists(select num_doc from {0} where {1}='{2}' and num_doc>0) select cast(1 as bit) as [RESULTADO]; else \tselect cast(0 as bit) AS [RESULTADO]; ", TableName, FieldName, SqlEscape(_uuid));

                // Runs on a fresh connection from ConnectionString with a 1000-second timeout, not
                // inside sqlTransaction, so it does not see uncommitted rows of that transaction
                // from another session.
                return (bool)this.ExecuteScalar(strQuery, 1000);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Determina si existe un registro en el que coincida el UUID especificado
        /// </summary>
        /// <param name="_uuid">Folio Fiscal</param>
        /// <returns>Devuelve un numérico positivo si existe. 0 si no existe</returns>
        public int GetIdByUUID(string _uuid)
        {
            // When several rows match, the variable assignment keeps a value from one of them,
            // with no ORDER BY to say which. A caller wanting a specific row cannot rely on this.
            try
            {
                // Both branches return an integer: the declared @num_doc, or the literal 0. So the
                // unboxing cast to int holds, and "not found" comes back as 0 rather than null.
                string strQuery = string.Format("declare @num_doc integer; select @num_doc = num_doc from {0} where {1}='{2}' and num_doc>0; if (isnull(@num_doc,0)>0) select @num_doc as [RESULTADO]; else \tselect 0 AS [RESULTADO]; ", TableName, FieldName, SqlEscape(_uuid));

                // Uses the self-opening ExecuteScalar, so it needs ConnectionString, TableName and
                // FieldName from the three-argument constructor.
                return (int)this.ExecuteScalar(strQuery, 1000);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Ejecuta un comando que regresa un resultado simple
        /// </summary>
        /// <param name="Query">Query a ejecutar</param>
        /// <param name="CommandTimeout">Tiempo en segundos</param>
        /// <returns>Resultado requerido</returns>
        public object ExecuteScalar(string Query, Int32 CommandTimeout)
        {
            // Each call opens its own pooled connection, runs one command and disposes it. Nothing
            // here can take part in sqlTransaction.
            object result;
            SqlConnection sqlConnection;
            SqlCommand sqlCommand;
            try
            {
                // Both the query and ConnectionString must be non-empty. Otherwise the exception
                // thrown below is caught by this method's own catch and comes out wrapped with the
                // query text.
                if (!string.IsNullOrEmpty(Query) && !string.IsNullOrEmpty(this.ConnectionString))
                {
                    using (sqlConnection = new SqlConnection(this.ConnectionString))
                    {
                        sqlConnection.Open();
                        using (sqlCommand = new SqlCommand(Query))
                        {
                            sqlCommand.Connection = sqlConnection;
                            sqlCommand.CommandTimeout = CommandTimeout;
                            // SqlCommand.ExecuteScalar returns the first column of the first row.
                            // It gives null when the result set has no rows and DBNull.Value when
                            // that cell is NULL, so callers that cast must be sure a row with a
                            // value comes back.
                            result = sqlCommand.ExecuteScalar();
                        }
                        sqlConnection.Close();
                        return result;
                    }
                }
                throw new Exception("No recibí los parámetros completos.");
            }
            catch (Exception ex)
            {
                // Placeholder {1} is the inner message and {0} the query. The result reads "Error:
                // <message>. Al intentar ejecutar el siguiente query: <query> ...".
                throw new Exception(string.Format("Error: {1}. Al intentar ejecutar el siguiente query: {0} - SQLConnectedSchema.ExecuteScalar", Query, ex.Message));
            }
        }

        /// <summary>
        /// Ejecuta un comando que no devuelve un resultado
        /// </summary>
        /// <param name="Query">Query a ejecutar</param>
        /// <param name="TimeOut">Tiempo en segundos</param>
        /// <returns>Cantidad de registros afectados</returns>
        public Int32 ExecuteNonQuery(string Query, Int32 TimeOut)
        {
            Int32 result;
            SqlConnection sqlConnection;
            SqlCommand sqlCommand;
            try
            {
                // Unlike ExecuteScalar and ExecuteDatatable, this only checks that
                // ConnectionString is not null. An empty string passes here and fails at Open, and
                // that failure is wrapped in the same way.
                if (!string.IsNullOrEmpty(Query) && this.ConnectionString != null)
                {
                    using (sqlConnection = new SqlConnection(this.ConnectionString))
                    {
                        sqlConnection.Open();
                        using (sqlCommand = new SqlCommand(Query))
                        {
                            sqlCommand.Connection = sqlConnection;
                            sqlCommand.CommandTimeout = TimeOut;
                            // The return value is the row count reported by the server for the
                            // batch. For statements that affect no rows, ADO.NET reports -1.
                            result = sqlCommand.ExecuteNonQuery();
                        }
                        sqlConnection.Close();
                        return result;
                    }
                }
                // Thrown as ArgumentException but caught just below, so callers only ever see a
                // plain Exception.
                throw new ArgumentException("No recibí los parámetros completos.");
            }
            catch (Exception ex)
            {
                // All errors, including timeouts and SQL errors, are turned into one Exception
                // type. The message holds the inner message first and the full query second.
                throw new Exception(string.Format("SqlHelper.ExecuteNonQuery: {0}. Al intentar ejecutar el siguiente query: {1}", ex.Message, Query));
            }
        }

        /// <summary>
        /// Ejecuta un comando que regresa un DataTable
        /// </summary>
        /// <param name="Query">Query a ejecutar</param>
        /// <param name="TimeOut">Tiempo en segundos</param>
        /// <returns>DataTable</returns>
        public DataTable ExecuteDatatable(string Query, Int32 TimeOut)
        {
            // Opens its own connection, so it cannot see session temp tables created through
            // sqlTransaction.
            DataTable result;
            SqlConnection sqlConnection;
            SqlCommand sqlCommand;
            SqlDataAdapter sqlDataAdapter;
            try
            {
                if (!string.IsNullOrEmpty(Query) && !string.IsNullOrEmpty(this.ConnectionString))
                {
                    using (sqlConnection = new SqlConnection(this.ConnectionString))
                    {
                        sqlConnection.Open();
                        using (sqlCommand = new SqlCommand(Query))
                        {
                            sqlCommand.Connection = sqlConnection;
                            sqlCommand.CommandTimeout = TimeOut;
                            DataTable dataTable = new DataTable();
                            sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                            // Fill runs the whole batch. A statement that returns no rows, such as
                            // DDL, leaves dataTable with no columns and no rows.
                            sqlDataAdapter.Fill(dataTable);
                            sqlConnection.Close();
                            result = dataTable;
                        }
                    }
                }
                else
                {
                    throw new Exception("No recibí los parámetros completos.");
                }
            }
            catch (Exception ex)
            {
                // The wrapped message drops the query text, unlike the ExecuteNonQuery and
                // ExecuteScalar wrappers.
                throw new Exception("SqlHelper.ExecuteDatatable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Ejecuta un comando que regresa un DataTable
        /// </summary>
        /// <param name="Query">Query a ejecutar</param>
        /// <param name="Transaction">Transacción a aplicar</param>
        /// <param name="TimeOut">Tiempo en segundos</param>
        /// <returns>DataTable</returns>
        public DataTable ExecuteDatatable(string Query, SqlTransaction Transaction, Int32 TimeOut)
        {
            // Runs on Transaction.Connection inside Transaction and never opens, closes or commits
            // it. The caller owns both and must keep the connection open while the transaction
            // lives.
            DataTable result;
            SqlCommand sqlCommand;
            try
            {
                // A null transaction fails here. Methods such as CreateTableUUIDS_TMP therefore
                // need the transaction constructor.
                if (!string.IsNullOrEmpty(Query) && Transaction != null)
                {
                    DataTable dataTable = new DataTable();
                    sqlCommand = new SqlCommand(Query, Transaction.Connection, Transaction);
                    // A TimeOut of 0 leaves the command's default timeout (30 seconds in ADO.NET)
                    // in place instead of turning the limit off. The ExecuteNonQuery(Query,
                    // connection, TimeOut) overload, by contrast, passes 0 straight through.
                    if (TimeOut != 0)
                    {
                        sqlCommand.CommandTimeout = TimeOut;
                    }
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                    // CreateTableUUIDS_TMP, DROPTableUUIDS_TMP and ExecDeleteUUIDs also run their
                    // DDL and DML scripts through this overload. For those, the returned table is
                    // empty and only the side effects count.
                    sqlDataAdapter.Fill(dataTable);
                    if (sqlCommand != null)
                    {
                        sqlCommand.Dispose();
                    }
                    if (sqlDataAdapter != null)
                    {
                        sqlDataAdapter.Dispose();
                    }
                    result = dataTable;
                }
                else
                {
                    throw new Exception("No recibí los parámetros completos.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SqlHelper.ExecuteDatatable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Ejecuta un comando que regresa un DataTable, desde la conexión
        /// </summary>
        /// <param name="Query">Query a ejecutar</param>
        /// <param name="connection">Conexión en la que se ejecuta el comando</param>
        /// <param name="TimeOut">Tiempo en segundos</param>
        /// <returns>DataTable</returns>
        public DataTable ExecuteDatatable(string Query, SqlConnection connection, Int32 TimeOut)
        {
            // Works on a caller-supplied connection with no transaction. If the connection is
            // closed, DbDataAdapter.Fill opens it and closes it again afterwards.
            DataTable result;
            SqlCommand sqlCommand;
            try
            {
                if (!string.IsNullOrEmpty(Query) && connection != null)
                {
                    DataTable dataTable = new DataTable();
                    // A command with no transaction fails if the connection has a pending local
                    // transaction. Callers inside a transaction should use the SqlTransaction
                    // overload.
                    sqlCommand = new SqlCommand(Query, connection);
                    if (TimeOut != 0)
                    {
                        sqlCommand.CommandTimeout = TimeOut;
                    }
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                    sqlDataAdapter.Fill(dataTable);
                    if (sqlCommand != null)
                    {
                        sqlCommand.Dispose();
                    }
                    if (sqlDataAdapter != null)
                    {
                        sqlDataAdapter.Dispose();
                    }
                    result = dataTable;
                }
                else
                {
                    throw new Exception("No recibí los parámetros completos.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SqlHelper.ExecuteDatatable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Ejecuta un comando que no regresa un registro
        /// </summary>
        /// <param name="Query">Query a ejecutar</param>
        /// <param name="Transaction">Transacción a aplicar</param>
        /// <param name="TimeOut">Tiempo en segundos</param>
        /// <returns>Cantidad de registros afectados</returns>
        public int ExecuteNonQuery(string Query, SqlTransaction Transaction, Int32 TimeOut)
        {
            // The command is built on Transaction.Connection and Transaction, so its changes
            // commit or roll back with the caller's transaction.
            int result;
            try
            {
                if (!string.IsNullOrEmpty(Query) && Transaction != null)
                {
                    SqlCommand sqlCommand = new SqlCommand(Query, Transaction.Connection, Transaction);
                    // As in the other transaction overloads, 0 means "keep the default timeout",
                    // not "no limit".
                    if (TimeOut != 0)
                    {
                        sqlCommand.CommandTimeout = TimeOut;
                    }
                    result = sqlCommand.ExecuteNonQuery();
                }
                else
                {
                    throw new ArgumentException("No recibí los parámetros completos.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SqlHelper.ExecuteNonQuery: {0}. Al intentar ejecutar el siguiente query: {1}", ex.Message, Query));
            }
            return result;
        }

        /// <summary>
        /// Ejecuta un comando que no regresa un registro
        /// </summary>
        /// <param name="Query">Query a ejecutar</param>
        /// <param name="connection">entidad SqlConnection que contiene la cadena de conexión</param>
        /// <param name="TimeOut">Tiempo en segundos</param>
        /// <returns>Cantidad de registros afectados</returns>
        public int ExecuteNonQuery(string Query, SqlConnection connection, Int32 TimeOut)
        {
            // The connection must already be open, because ExecuteNonQuery does not open it. This
            // method also leaves it open for the caller.
            int result;
            try
            {
                if (!string.IsNullOrEmpty(Query) && connection != null)
                {
                    using (SqlCommand sqlCommand = new SqlCommand(Query))
                    {
                        sqlCommand.Connection = connection;
                        // TimeOut is applied even when it is 0, and for SqlCommand that means no
                        // time limit.
                        sqlCommand.CommandTimeout = TimeOut;
                        result = sqlCommand.ExecuteNonQuery();
                    }
                }
                else
                {
                    throw new ArgumentException("No recibí los parámetros completos.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SqlHelper.ExecuteNonQuery: {0}. Al intentar ejecutar el siguiente query: {1}", ex.Message, Query));
            }
            return result;
        }

        /// <summary>
        /// Ejecuta un comando que regresa un resultado simple
        /// </summary>
        /// <param name="Query">Query a ejecutar</param>
        /// <param name="Transaction">Transacción a aplicar</param>
        /// <param name="TimeOut">Tiempo en segundos</param>
        /// <returns>Resultado requerido</returns>
        public object ExecuteScalar(string Query, SqlTransaction Transaction, Int32 TimeOut)
        {
            // Shared by GetNextID, SetFolio, GetFolio, GetLastgMaestraId and
            // SetLastgMaestraIdInConfBloq. Each of them passes the instance's sqlTransaction.
            object result;
            try
            {
                if (!string.IsNullOrEmpty(Query) && Transaction != null)
                {
                    using (SqlCommand sqlCommand = new SqlCommand(Query, Transaction.Connection, Transaction))
                    {
                        if (TimeOut != 0)
                        {
                            sqlCommand.CommandTimeout = TimeOut;
                        }
                        // Returns the first column of the first result set. For batches that
                        // contain several statements, as the folio methods send, this is the first
                        // SELECT that produces rows.
                        result = sqlCommand.ExecuteScalar();
                    }
                }
                else
                {
                    throw new ArgumentException("No recibí los parámetros completos.");
                }
            }
            catch (Exception ex)
            {
                // Same message layout as the self-opening ExecuteScalar, so both overloads report
                // errors the same way.
                throw new Exception(string.Format("Error: {1}. Al intentar ejecutar el siguiente query: {0} - SQLConnectedSchema.ExecuteScalar", Query, ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Inserta registros en bloque mediante bulkInsert
        /// </summary>
        /// <param name="dt">Datatable con la estructura de la tabla</param>
        /// <param name="DestinationTable">Tabla en donde se realizará la inserción</param>
        /// <returns>String vacío o con error</returns>
        public string InsertTable(DataTable dt, string DestinationTable)
        {
            // A null table and an empty destination name both return string.Empty, which is also
            // the success result. A caller cannot tell "nothing done" from "copied".
            if (dt == null)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(DestinationTable))
            {
                return string.Empty;
            }
            // Opens a dedicated connection with no transaction, so the rows are committed as the
            // copy finishes, independently of any sqlTransaction.
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                sqlConnection.Open();
                using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(sqlConnection))
                {
                    try
                    {
                        // No ColumnMappings are added, so SqlBulkCopy maps columns by ordinal
                        // position. The DataTable's column order must match the destination table.
                        sqlBulkCopy.DestinationTableName = DestinationTable;
                        // BulkCopyTimeout is in seconds. 9999 seconds allows long copies before
                        // the operation is abandoned.
                        sqlBulkCopy.BulkCopyTimeout = 9999;
                        sqlBulkCopy.WriteToServer(dt);
                        sqlBulkCopy.Close();
                    }
                    catch (Exception ex)
                    {
                        // Errors are returned as text instead of thrown. The finally block still
                        // closes the connection, and dt is left untouched, with its rows kept, on
                        // this path.
                        return ex.Message;
                    }
                    finally
                    {
                        sqlConnection.Close();
                    }
                }
            }
            // After a successful copy the caller's DataTable is emptied by Clear, so a caller must
            // not expect to read those rows afterwards.
            dt.Dispose();
            dt.Clear();
            return string.Empty;
        }

        /// <summary>
        /// Inserta registros en bloque mediante bulkInsert por conexion y tabla
        /// </summary>
        /// <param name="dt">Datatable con la estructura de la tabla</param>
        /// <param name="DestinationTable">Tabla en donde se realizará la inserción</param>
        /// <param name="sqlConnection">Cadena de conexion en donde se realizará la inserción</param>
        /// <param name="transaction">Transacción abierta en esa conexión (opcional)</param>
        /// <returns>String vacío o con error</returns>
        public string InsertTable(DataTable dt, string DestinationTable, SqlConnection sqlConnection, SqlTransaction transaction = null)
        {
            // Same contract as the other overload: null input or an empty table name gives
            // string.Empty, failures give the exception message, and success gives string.Empty.
            if (dt == null)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(DestinationTable))
            {
                return string.Empty;
            }
            // The connection must already be open. It is not closed here, so it stays usable for
            // the caller's next step. With a transaction the copy runs inside it, and the NUM_DOC
            // values of the DataTable are kept (KeepIdentity).
            using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(sqlConnection, SqlBulkCopyOptions.KeepIdentity, transaction))
            {
                // Because of KeepIdentity, the caller must supply identity values that do not
                // collide with existing rows. The folio and GetNextID methods are the source of
                // such values.
                try
                {
                    sqlBulkCopy.DestinationTableName = DestinationTable;
                    sqlBulkCopy.BulkCopyTimeout = 9999;
                    sqlBulkCopy.WriteToServer(dt);
                    sqlBulkCopy.Close();
                }
                catch (Exception ex)
                {
                    // Returning here skips Dispose and Clear, so on failure dt keeps its rows. The
                    // transaction stays open for the caller to roll back.
                    return ex.Message;
                }
            }
            // Runs only after WriteToServer succeeded. Clear then removes all rows from the
            // caller's table.
            dt.Dispose();
            dt.Clear();
            return string.Empty;
        }

        /// <summary>
        /// Prepara valores para cadenas
        /// </summary>
        /// <param name="s">entrada</param>
        /// <returns>result</returns>
        public static string SqlEscape(string s)
        {
            // Returns "" for null or empty input, so a null UUID or book name is sent as the empty
            // string literal ''.
            string sTemp = "";
            int iPos = 0;
            if (!string.IsNullOrEmpty(s))
            {
                sTemp = s;
                while (true)
                {
                    // Searches from iPos. On the first pass that is 0, and afterwards it is just
                    // past the pair inserted last.
                    iPos = sTemp.IndexOf("\'", iPos);
                    if (iPos < 0)
                    {
                        break;
                    }
                    // Doubling a quote is how T-SQL escapes it inside a '...' literal. Example:
                    // "O'Neil" finds a quote at 1, becomes "O''Neil", and the search resumes at 3,
                    // where no quote is left.
                    sTemp = sTemp.Insert(iPos, "\'");
                    // Skipping both characters of the new pair stops the loop from finding the
                    // quote it just inserted, which would otherwise make it insert forever.
                    iPos += 2;
                }
            }
            return sTemp;
        }

        /// <summary>
        /// Obtener en nombre de la tabla de enclabezados
        /// </summary>
        /// <param name="BookName">Nombre del Book</param>
        /// <returns>Nombre de la tabla</returns>
        /// <exception cref="Exception"></exception>
        public string GetHeaderTableName(string BookName)
        {
            // Looks up the header table name from the active (estatus 'A') row of dbconf_bloq
            // whose des_bloq equals BookName, joined to dbMaestra on cve_bloq.
            DataTable dt = null;
            string sQuery = "";
            try
            {
                if (!string.IsNullOrWhiteSpace(BookName))
                {
                    sQuery = string.Format("select tab_enc from dbMaestra m inner join dbconf_bloq b on m.cve_bloq = b.cve_bloq where b.estatus = 'A' and b.des_bloq = '{0}';", SqlEscape(BookName));

                    // Choosing the transaction form when one is set lets this method work with
                    // either the transaction or the connection-string constructor. GetBookNames
                    // relies on this inside ExecDeleteUUIDs.
                    if (sqlTransaction != null)
                    {
                        dt = ExecuteDatatable(sQuery, sqlTransaction, 9999);
                    }
                    else
                    {
                        dt = ExecuteDatatable(sQuery, 9999);
                    }
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // When several active rows match, only the first returned row is used. The
                        // value is trimmed, so padding from the column type is removed.
                        return dt.Rows[0]["tab_enc"].ToString().Trim();
                    }
                }
                else
                {
                    // A blank name throws, while an unknown name returns "". Callers such as
                    // GetBookNames then store "" as the table name.
                    throw new Exception("GetHeaderTableName: No recibí el nombre del book a buscar.");
                }
            }
            catch (Exception)
            {
                // The bare throw keeps the original exception and stack. This method adds no
                // wrapping of its own.
                throw;
            }
            return "";
        }

        /// <summary>
        /// Obtener en nombre de la tabla de detalle
        /// </summary>
        /// <param name="BookName">Nombre del Book</param>
        /// <returns>Nombre de la tabla</returns>
        /// <exception cref="Exception"></exception>
        public string GetDetailTableName(string BookName)
        {
            // Mirrors GetHeaderTableName, but reads tab_det from the same configuration join.
            // GetBookNames uses it for keys that contain "DET".
            DataTable dt = null;
            string sQuery = "";
            try
            {
                if (!string.IsNullOrWhiteSpace(BookName))
                {
                    sQuery = string.Format("select tab_det from dbMaestra m inner join dbconf_bloq b on m.cve_bloq = b.cve_bloq where b.estatus = 'A' and b.des_bloq = '{0}';", SqlEscape(BookName));

                    if (sqlTransaction != null)
                    {
                        dt = ExecuteDatatable(sQuery, sqlTransaction, 9999);
                    }
                    else
                    {
                        dt = ExecuteDatatable(sQuery, 9999);
                    }
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Only the first matching active row is used. Its tab_det value is
                        // trimmed.
                        return dt.Rows[0]["tab_det"].ToString().Trim();
                    }
                }
                else
                {
                    // As with the header lookup, blank input throws and an unmatched name gives
                    // "".
                    throw new Exception("GetDetailTableName: No recibí el nombre del book a buscar.");
                }
            }
            catch (Exception)
            {
                throw;
            }
            return "";
        }

        /// <summary>
        /// Obtiene la clave del bloque
        /// </summary>
        /// <param name="BookName">Nombre del Book</param>
        /// <returns>Clave del bloque</returns>
        /// <exception cref="Exception"></exception>
        public Int32 GetCVE_BLOQ(string BookName)
        {
            // The query string is built before BookName is checked. SqlEscape turns a null name
            // into '' in the text, but a blank name never reaches the database because of the
            // check below.
            DataTable dt = null;
            string sQuery = "SELECT M.CVE_BLOQ AS BLOQ, TAB_ENC, TAB_DET FROM dbCONF_BLOQ Q INNER JOIN dbMAESTRA M ON M.CVE_BLOQ = Q.CVE_BLOQ WHERE Q.DES_BLOQ = '" + SqlEscape(BookName) + "' AND Q.ESTATUS = 'A'";
            try
            {
                if (!string.IsNullOrWhiteSpace(BookName))
                {
                    // Always uses the self-opening overload and ignores sqlTransaction, so it
                    // needs a connection string.
                    dt = ExecuteDatatable(sQuery, 9999);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The key comes back as text and is parsed. A non-numeric value would make
                        // Convert.ToInt32 throw a FormatException.
                        return Convert.ToInt32(dt.Rows[0]["BLOQ"].ToString().Trim());
                    }
                }
                // 0 stands for "blank name or no active row". GetFields treats a 0 key the same
                // way and returns null.
                return 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Obtiene la clave del documento
        /// </summary>
        /// <param name="BookName">Nombre del Book</param>
        /// <returns>Clave del documento</returns>
        /// <exception cref="Exception"></exception>
        public Int32 GetCVE_DOC(string BookName)
        {
            DataTable dt = null;
            // Reads CVE_DOC from the active dbCONF_BLOQ row for the book. The inner join means the
            // book must also have a dbMAESTRA row for a result.
            string sQuery = "SELECT Q.CVE_DOC AS DOC FROM dbCONF_BLOQ Q INNER JOIN dbMAESTRA M ON M.CVE_BLOQ = Q.CVE_BLOQ WHERE Q.DES_BLOQ = '" + SqlEscape(BookName) + "' AND Q.ESTATUS = 'A'";
            try
            {
                if (!string.IsNullOrWhiteSpace(BookName))
                {
                    dt = ExecuteDatatable(sQuery, 9999);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Only the first matching row is used. The value is parsed from its string
                        // form.
                        return Convert.ToInt32(dt.Rows[0]["DOC"].ToString().Trim());
                    }
                }
                // 0 means "blank name or no active row". Passing it to GetFields yields null
                // without querying.
                return 0;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Obtiene los campos del documento
        /// </summary>
        /// <param name="CVE_DOC">Clave del documento</param>
        /// <returns>Lista de campos del documento</returns>
        /// <exception cref="Exception"></exception>
        public DataTable GetFields(Int32 CVE_DOC)
        {
            // Builds one UNION of three field tables for a document. Each branch returns the
            // columns NOMBRE, SECCION, LONGITUD and TIPO, so the combined result has that shape.
            StringBuilder sQuery = new StringBuilder();
            sQuery.AppendLine("SELECT NOMBRE, TIPO_SEC AS SECCION, LONGITUD,");
            // The F_OBS codes '0' to '3' map to TEXTO, FECHA, ARCHIVO and SINO. Any other code
            // gives TIPO NULL.
            sQuery.AppendLine("CASE F_OBS");
            sQuery.AppendLine("\tWHEN '0' THEN 'TEXTO'");
            sQuery.AppendLine("\tWHEN '1' THEN 'FECHA'");
            sQuery.AppendLine("\tWHEN '2' THEN 'ARCHIVO'");
            sQuery.AppendLine("\tWHEN '3' THEN 'SINO'");
            // CVE_DOC is an Int32, so interpolating it cannot break out of the literal and needs
            // no escaping.
            sQuery.AppendLine($"\tELSE NULL END AS TIPO FROM DBDOC_GRL01 WHERE CVE_DOC = {CVE_DOC}");
            // UNION, not UNION ALL, removes rows that are identical in all four columns across the
            // three sources.
            sQuery.AppendLine("UNION");
            // Fields from DBDOC_CVE02 are labelled CLAVE with a fixed length of 0. The DBDOC_NUM03
            // branch below does the same with NUMERO.
            sQuery.AppendLine($"SELECT NOMBRE, TIPO_SEC AS SECCION, 0 AS LONGITUD, 'CLAVE' AS TIPO FROM DBDOC_CVE02 WHERE CVE_DOC = {CVE_DOC}");
            sQuery.AppendLine("UNION");
            sQuery.AppendLine($"SELECT NOMBRE, TIPO_SEC AS SECCION, 0 AS LONGITUD, 'NUMERO' AS TIPO FROM DBDOC_NUM03 WHERE CVE_DOC = {CVE_DOC}");

            string sQ = sQuery.ToString();
            DataTable dt = null;
            try
            {
                // A key of 0 skips the database and returns null, matching the "not found" value
                // of GetCVE_DOC.
                if (CVE_DOC != 0)
                {
                    dt = ExecuteDatatable(sQ, 9999);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return dt;
                    }
                }
                // Null means either a 0 key or no field rows at all. An empty DataTable is never
                // returned.
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Crear tabla temporal de UUIDS que ya existen en la tabla maestra
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void CreateTableUUIDS_TMP()
        {
            try
            {
                // A single-# temp table lives for the session of the connection that made it. It
                // must be created on sqlTransaction's connection so the overwrite script run later
                // on that same connection can read it.
                string sQ = "CREATE TABLE #UUIDExistentes(NUM_DOC numeric (9, 0), UUID NVARCHAR(50))";
                // Goes through the transaction overload of ExecuteDatatable, so a missing
                // sqlTransaction gives the wrapped "missing parameters" error.
                ExecuteDatatable(sQ, sqlTransaction, 9999);

            }
            catch (Exception ex)
            {
                // The prefix names the method in the message. The inner message already includes
                // the "SqlHelper.ExecuteDatatable: " prefix added by the helper.
                throw new Exception("CLS_gMaestra.CreateTableUUIDS_TMP: " + ex.Message);
            }
        }

        /// <summary>
        /// Eliminar tabla temporal de UUIDS que ya existen en la tabla maestra
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void DROPTableUUIDS_TMP()
        {
            try
            {
                // Removes the temp table that GetOverWriteQuery reads. The generated script drops
                // only its own work tables, so this call is what cleans up #UUIDExistentes.
                string sQ = "DROP TABLE #UUIDExistentes";
                // Dropping a temp table that does not exist raises a SQL error, which arrives here
                // wrapped twice.
                ExecuteDatatable(sQ, sqlTransaction, 9999);

            }
            catch (Exception ex)
            {
                throw new Exception("CLS_gMaestra.DROPTableUUIDS_TMP: " + ex.Message);
            }
        }

        /// <summary>
        /// Eliminar registros de los books de Auditnet y GuardaTax que contienen los UUIDS ya existentes en la tabla gMaestra
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void ExecDeleteUUIDs()
        {
            try
            {
                // Builds and runs the delete script inside sqlTransaction. The book dictionaries
                // are resolved through the same transaction, so their lookups see the
                // transaction's state.
                string sQ = string.Empty;
                Dictionary<string, string> BooksNames;

                // Only the two product values below do anything. Any other Product value falls
                // through the switch silently and deletes nothing, and a null Product throws
                // NullReferenceException.
                switch (Product.ToUpper())
                {
                    case "AUDITANET":
                        // Resolves each configured book to its physical table name. An unmatched
                        // book stays in the dictionary with "" as its name.
                        BooksNames = this.GetBookNames(CLS_BooksConfiguration.BooksAuditaNET);
                        sQ = GetOverWriteQuery(BooksNames);
                        // The whole script is sent as one batch on sqlTransaction. Any failing
                        // statement surfaces here as the wrapped ExecuteDatatable error, and the
                        // caller decides whether to roll back.
                        ExecuteDatatable(sQ, sqlTransaction, 9999);
                        break;
                    case "GUARDATA":
                        // This branch differs from the one above only in which book dictionary
                        // from CLS_BooksConfiguration feeds the same script builder.
                        BooksNames = this.GetBookNames(CLS_BooksConfiguration.BooksGuardata);
                        sQ = GetOverWriteQuery(BooksNames);
                        ExecuteDatatable(sQ, sqlTransaction, 9999);
                        break;
                }                
            }
            catch (Exception)
            {
                // Rethrown as is, so the caller sees the message already wrapped by
                // ExecuteDatatable.
                throw;
            }
        }

        /// <summary>
        /// Obtener los nombres de los books seleccioandos en la configuración del sistema
        /// </summary>
        /// <param name="Books">Diccionario de Books disponibles para importación</param>
        /// <returns>Diccionario con los Books seleccionados para importación</returns>
        public Dictionary<string, string> GetBookNames(Dictionary<string, string> Books)
        {
            // The result keeps the input's keys and replaces each value (a book name) with its
            // table name. GetOverWriteQuery indexes this dictionary by those same keys.
            Dictionary<string, string> SelectedBooks = new Dictionary<string, string>();
            //Obtener los nombres de los Books
            foreach (string Book in Books.Keys)
            {
                string Booktablename;
                // The substring test is ordinal and case-sensitive. Example: "gComprobanteDET" and
                // "ValesDeDespensaDET" resolve through tab_det, while "gComprobanteENC" and
                // "gMaestra" resolve through tab_enc.
                if (Book.Contains("DET"))
                {
                    Booktablename = GetDetailTableName(Books[Book]);
                }
                else
                {
                    Booktablename = GetHeaderTableName(Books[Book]);
                }
                // Each lookup runs one query, so a dictionary of N books costs N round trips. A
                // blank book name throws and stops the whole loop.
                SelectedBooks.Add(Book, Booktablename);
            }

            return SelectedBooks;
        }

        /// <summary>
        /// Construye el script query para eliminar registros de los books de Auditnet y GuardaTax que contienen los UUIDS ya existentes en la tabla gMaestra
        /// </summary>
        /// <param name="Books">Diccionario de books seleccionados para importación</param>
        /// <returns>Script de eliminación</returns>
        public string GetOverWriteQuery(Dictionary<string, string> Books)
        {
            // The script captures each level's NUM_DOC keys into temp tables before deleting that
            // level. After a parent row is deleted, its children can no longer be reached by
            // joining to it.
            StringBuilder OverWriteSQL = new StringBuilder();

            // #UUIDSELIMINAR holds the master NUM_DOC and UUID pairs to remove. Almost every later
            // delete joins to it, directly or through a derived key table.
            OverWriteSQL.AppendLine("CREATE TABLE #UUIDSELIMINAR(NUM_DOC INT, UUID NVARCHAR(50))");
            OverWriteSQL.AppendLine("CREATE TABLE #GCOMPENC (NUM_DOC INT , IDMAESTRASAT INT)");
            OverWriteSQL.AppendLine("CREATE TABLE #GCOMPDET (NUM_DOC INT , IDDET INT)");
            OverWriteSQL.AppendLine("CREATE TABLE #IDSPAGOS(NUM_DOC INT)");
            OverWriteSQL.AppendLine("CREATE TABLE #IDCOMERCIO (NUM_DOC INT)");
            OverWriteSQL.AppendLine("CREATE TABLE #IDCOMERCIOM (NUM_DOC INT)");
            OverWriteSQL.AppendLine("CREATE TABLE #IDVALES(NUM_DOC INT)");
            OverWriteSQL.AppendLine("CREATE TABLE #IDIMPUESTOS(NUM_DOC INT)");
            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--GMAESTRA");
            OverWriteSQL.AppendLine("INSERT INTO #UUIDSELIMINAR");
            // Matching is by prefix: a stored UUIDSAT matches when it starts with a
            // #UUIDEXISTENTES value. Example: 'ABC' matches 'ABC' and 'ABCD'. COLLATE
            // DATABASE_DEFAULT on both sides avoids collation conflicts between tempdb and the
            // user database.
            OverWriteSQL.AppendLine($"SELECT G.NUM_DOC, G.UUIDSAT FROM #UUIDEXISTENTES U INNER JOIN {Books["gMaestra"]} G ON G.UUIDSAT COLLATE DATABASE_DEFAULT LIKE U.UUID +'%' COLLATE DATABASE_DEFAULT WHERE G.NUM_DOC > 0");
            OverWriteSQL.AppendLine("");
            // Masters are deleted only after their keys are saved in #UUIDSELIMINAR, because later
            // steps join on those saved keys.
            OverWriteSQL.AppendLine($"DELETE G FROM {Books["gMaestra"]} G INNER JOIN #UUIDSELIMINAR U ON G.NUM_DOC = U.NUM_DOC ");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--GCOMPROBANTEENC");
            OverWriteSQL.AppendLine("INSERT INTO #GCOMPENC");
            // Header rows point at the master through IDGMAESTRASAT. Their own NUM_DOC values are
            // saved first so that detail and receipt rows can be found after the header delete.
            OverWriteSQL.AppendLine($"SELECT C.NUM_DOC, C.IDGMAESTRASAT FROM #UUIDSELIMINAR U INNER JOIN {Books["gComprobanteENC"]} C ON C.IDGMAESTRASAT = U.NUM_DOC ");
            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine($"DELETE C FROM {Books["gComprobanteENC"]} C INNER JOIN #GCOMPENC GC ON GC.NUM_DOC = C.NUM_DOC ");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--GCOMPROBANTEDET");
            OverWriteSQL.AppendLine("INSERT INTO #GCOMPDET");
            // Detail rows are linked to headers by NUM_DOC. IDDET is kept because product taxes
            // reference details by IDDETALLE, not by NUM_DOC.
            OverWriteSQL.AppendLine($"SELECT D.NUM_DOC, D.IDDET FROM #GCOMPENC GC INNER JOIN {Books["gComprobanteDET"]} D ON GC.NUM_DOC = D.NUM_DOC");
            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine($"DELETE D FROM {Books["gComprobanteDET"]} D INNER JOIN #GCOMPDET GC ON GC.NUM_DOC = D.NUM_DOC ");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--IMPUESTOPRODUCTO");
            // Depends on #GCOMPDET captured above, since the detail rows themselves are already
            // deleted at this point.
            OverWriteSQL.AppendLine($"DELETE P FROM {Books["ImpuestoProducto"]} P INNER JOIN #GCOMPDET D ON D.IDDET = P.IDDETALLE WHERE P.NUM_DOC >0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--IMPUESTOSTRASLADOS");
            // Transferred and withheld taxes hang directly off the master through IDCOMPROBANTE,
            // so they use #UUIDSELIMINAR without an intermediate table.
            OverWriteSQL.AppendLine($"DELETE C FROM {Books["ImpuestosTraslados"]} C INNER JOIN #UUIDSELIMINAR U ON C.IDCOMPROBANTE = U.NUM_DOC ");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--IMPUESTOSRETENCIONES");
            OverWriteSQL.AppendLine($"DELETE C FROM {Books["ImpuestosRetenciones"]} C INNER JOIN #UUIDSELIMINAR U ON C.IDCOMPROBANTE = U.NUM_DOC ");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--COMPLEMENTOSPAGOSPAGO");
            OverWriteSQL.AppendLine("INSERT INTO #IDSPAGOS");
            // Payment rows reference the master through OPERACIONIDSAT. Their NUM_DOC values are
            // kept in #IDSPAGOS so that related documents and payment taxes can be removed after
            // the payments are gone.
            OverWriteSQL.AppendLine($"SELECT P.NUM_DOC FROM {Books["ComplementosPagosPago"]} P INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = P.OPERACIONIDSAT WHERE P.NUM_DOC > 0");
            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine($"DELETE P FROM {Books["ComplementosPagosPago"]} P INNER JOIN #IDSPAGOS U ON U.NUM_DOC = P.NUM_DOC WHERE P.NUM_DOC >0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--COMPLEMENTOSPAGOSDOCTORELACIONADO");
            OverWriteSQL.AppendLine($"DELETE D FROM {Books["ComplementosPagosDoctoRelacionado"]} D INNER JOIN #IDSPAGOS U ON U.NUM_DOC = D.OPERACIONIDSAT WHERE D.NUM_DOC > 0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--COMPLEMENTOSPAGOSIMPUESTOS");
            OverWriteSQL.AppendLine("INSERT INTO #IDIMPUESTOS ");
            // Payment tax rows are keyed by payment NUM_DOC. Their own NUM_DOC values go into
            // #IDIMPUESTOS so that the transfer and withholding rows beneath them can be deleted
            // next.
            OverWriteSQL.AppendLine($"SELECT I.NUM_DOC FROM {Books["ComplementosPagosImpuestos"]} I INNER JOIN #IDSPAGOS P ON P.NUM_DOC = I.OPERACIONIDSAT WHERE I.NUM_DOC > 0");
            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine($"DELETE I FROM {Books["ComplementosPagosImpuestos"]} I INNER JOIN #IDIMPUESTOS IMP ON IMP.NUM_DOC = I.NUM_DOC");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--COMPLEMENTOSPAGOSTRASLADO");
            // Transfers and withholdings point to the payment tax row through OPERACIONIDSAT,
            // which is why #IDIMPUESTOS had to be filled before that table was deleted.
            OverWriteSQL.AppendLine($"DELETE T FROM {Books["ComplementosPagosTraslado"]} T INNER JOIN #IDIMPUESTOS IMP ON IMP.NUM_DOC = T.OPERACIONIDSAT");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--COMPLEMENTOSPAGOSRETENCION");
            OverWriteSQL.AppendLine($"DELETE R FROM {Books["ComplementosPagosRetencion"]} R INNER JOIN #IDIMPUESTOS IMP ON IMP.NUM_DOC = R.OPERACIONIDSAT");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--COMPLEMENTOSPAGOSTOTALES");
            // Totals reference the master directly, so they need only #UUIDSELIMINAR, even though
            // the payment rows are already deleted.
            OverWriteSQL.AppendLine($"DELETE D FROM {Books["ComplementosPagosTotales"]} D INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = D.OperacionIdSAT WHERE D.NUM_DOC > 0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--GRECIBOS");
            // Receipts link to comprobante headers through COMPROBANTEIDSAT, using the header keys
            // saved in #GCOMPENC.
            OverWriteSQL.AppendLine($"DELETE R FROM {Books["gRecibos"]} R INNER JOIN #GCOMPENC C ON C.NUM_DOC = R.COMPROBANTEIDSAT WHERE R.NUM_DOC >0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--COMERCIOEXTERIOR");
            OverWriteSQL.AppendLine("INSERT INTO #IDCOMERCIO ");
            // Same capture-then-delete pattern across three levels: ComercioExterior rows by
            // master, mercancía rows by those rows, and descriptions by the mercancía rows saved
            // in #IDCOMERCIOM.
            OverWriteSQL.AppendLine($"SELECT C.NUM_DOC FROM {Books["ComercioExterior"]} C INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = C.OPERACIONIDSAT WHERE C.NUM_DOC > 0");
            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine($"DELETE C FROM {Books["ComercioExterior"]} C INNER JOIN #IDCOMERCIO U ON U.NUM_DOC = C.NUM_DOC");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--COMERCIOEXTERIORMERCANCIA");
            OverWriteSQL.AppendLine("INSERT INTO #IDCOMERCIOM");
            OverWriteSQL.AppendLine($"SELECT CM.NUM_DOC FROM {Books["ComercioExteriorMercancia"]} CM INNER JOIN #IDCOMERCIO IC ON IC.NUM_DOC = CM.OPERACIONIDSAT ");
            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine($"DELETE CM FROM {Books["ComercioExteriorMercancia"]} CM INNER JOIN #IDCOMERCIOM IC ON IC.NUM_DOC = CM.NUM_DOC ");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--MERCANCIADESCRIPCIONESPECIFICA");
            OverWriteSQL.AppendLine($"DELETE MD FROM {Books["MercanciaDescripcionEspecifica"]} MD INNER JOIN #IDCOMERCIOM IC ON IC.NUM_DOC = MD.OPERACIONIDSAT ");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--ADDENDANUMORDEN");
            // These two tables are matched by exact UUID rather than NUM_DOC. The saved UUID comes
            // from the master row, so it is the full stored value, not the prefix used to find it.
            OverWriteSQL.AppendLine($"DELETE AN FROM {Books["AddendaNumOrden"]} AN INNER JOIN #UUIDSELIMINAR U ON U.UUID COLLATE DATABASE_DEFAULT = AN.UUIDSAT COLLATE DATABASE_DEFAULT");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--ESTADODECUENTACOMBUSTIBLE");
            OverWriteSQL.AppendLine($"DELETE AN FROM {Books["EstadoDeCuentaCombustible"]} AN INNER JOIN #UUIDSELIMINAR U ON U.UUID COLLATE DATABASE_DEFAULT = AN.UUID COLLATE DATABASE_DEFAULT");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--VALESDEDESPENSA");
            OverWriteSQL.AppendLine("INSERT INTO #IDVALES");
            // Header rows are found by UUID. Their NUM_DOC values in #IDVALES then drive both the
            // header delete and the detail delete that follows it.
            OverWriteSQL.AppendLine($"SELECT V.NUM_DOC FROM {Books["ValesDeDespensaENC"]} V INNER JOIN #UUIDSELIMINAR U ON U.UUID COLLATE DATABASE_DEFAULT = V.UUIDSAT COLLATE DATABASE_DEFAULT WHERE V.NUM_DOC > 0");
            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine($"DELETE V FROM {Books["ValesDeDespensaENC"]} V INNER JOIN #IDVALES IV ON IV.NUM_DOC = V.NUM_DOC ");
            OverWriteSQL.AppendLine($"DELETE DV FROM {Books["ValesDeDespensaDET"]} DV INNER JOIN #IDVALES IV ON IV.NUM_DOC = DV.NUM_DOC WHERE DV.NUM_DOC > 0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--ACUENTATERCEROS");
            OverWriteSQL.AppendLine($"DELETE CT FROM {Books["ACuentaTerceros"]} CT INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = CT.GMAESTRASATID");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--TipoRelacionCFDI");
            // Both NUM_DOC and UUID must match the master here. A row that agrees on only one of
            // them is kept.
            OverWriteSQL.AppendLine($"DELETE TRC FROM {Books["TipoRelacionCFDI"]} TRC INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = TRC.IdOperacion AND U.UUID COLLATE DATABASE_DEFAULT = TRC.UUIDMaestra COLLATE DATABASE_DEFAULT WHERE TRC.NUM_DOC > 0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--UUIDRelacionadoCFDI");
            OverWriteSQL.AppendLine($"DELETE URC FROM {Books["UUIDRelacionadoCFDI"]} URC INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = URC.IdOperacion AND U.UUID COLLATE DATABASE_DEFAULT = URC.UUIDMaestra COLLATE DATABASE_DEFAULT WHERE URC.NUM_DOC > 0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--gImpuestosLocales");
            // The three local-tax tables reference the master through IdgMaestra and skip rows
            // whose NUM_DOC is 0 or less.
            OverWriteSQL.AppendLine($"DELETE IL FROM {Books["ImpuestosLocales"]} IL INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = IL.IdgMaestra WHERE IL.NUM_DOC > 0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--gImpuestosTrasladosLocales");
            OverWriteSQL.AppendLine($"DELETE ITL FROM {Books["ImpuestosTrasladosLocales"]} ITL INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = ITL.IdgMaestra WHERE ITL.NUM_DOC > 0");

            OverWriteSQL.AppendLine("");
            OverWriteSQL.AppendLine("--gImpuestosRetencionesLocales");
            OverWriteSQL.AppendLine($"DELETE IRL FROM {Books["ImpuestosRetencionesLocales"]} IRL INNER JOIN #UUIDSELIMINAR U ON U.NUM_DOC = IRL.IdgMaestra WHERE IRL.NUM_DOC > 0");

            OverWriteSQL.AppendLine("");

            // Divisas is the only optional book. Every other key used above must be present in
            // Books, or building the script throws KeyNotFoundException before anything is sent.
            if (Books.ContainsKey("Divisas"))
            {
                OverWriteSQL.AppendLine("--Divisas");
                // The IF EXISTS test runs on the server when the batch executes. The Divisas
                // delete takes effect only if that dbo object exists in the target database.
                OverWriteSQL.AppendLine("IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[AzureServers]')) BEGIN");
                OverWriteSQL.AppendLine($"\tDELETE D FROM {Books["Divisas"]} D INNER JOIN #UUIDSELIMINAR U ON D.UUID COLLATE DATABASE_DEFAULT = U.UUID COLLATE DATABASE_DEFAULT");
                OverWriteSQL.AppendLine("END");
                OverWriteSQL.AppendLine("");
            }

            // Drops only the work tables made by this script, so a second run on the same
            // connection can create them again. #UUIDEXISTENTES is left for DROPTableUUIDS_TMP.
            OverWriteSQL.AppendLine("DROP TABLE #GCOMPENC");
            OverWriteSQL.AppendLine("DROP TABLE #GCOMPDET");
            OverWriteSQL.AppendLine("DROP TABLE #IDSPAGOS");
            OverWriteSQL.AppendLine("DROP TABLE #IDIMPUESTOS");
            OverWriteSQL.AppendLine("DROP TABLE #IDCOMERCIO");
            OverWriteSQL.AppendLine("DROP TABLE #IDCOMERCIOM");
            OverWriteSQL.AppendLine("DROP TABLE #IDVALES");
            OverWriteSQL.AppendLine("DROP TABLE #UUIDSELIMINAR");

            return OverWriteSQL.ToString();
        }

        /// <summary>
        /// Obtener el siguiente NUM_DOC para continuar con la importación
        /// </summary>
        /// <param name="BookName">Nombre de la tabla</param>
        /// <returns>Siguiente NUM_DOC</returns>
        public int GetNextID(string BookName)
        {
            try
            {
                // IDENT_CURRENT returns the last identity value generated for the named table in
                // any session. The name is escaped as a string literal, not validated as a table.
                string sQ = "SELECT IDENT_CURRENT ('" + SqlEscape(BookName) + "') AS Current_Identity;";
                var result = ExecuteScalar(sQ, sqlTransaction, 9999);

                // NULL comes back when the name does not resolve to a table with an identity
                // column. This method then starts numbering at 1.
                if (result == null || result == DBNull.Value)
                {
                    return 1;
                }
                // IDENT_CURRENT yields a numeric value, and Convert.ToInt32 accepts the boxed
                // decimal. Example: a current identity of 41 returns 42.
                return Convert.ToInt32(result) + 1;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetNextNUM_DOC: {0}", ex.Message));
            }
        }

        /// <summary>
        ///  Incrementa el folio del numero de documentos
        /// </summary>
        /// <param name="BookName">Nombre del Book</param>
        /// <param name="numdoc">Número de documentos</param>
        /// <returns>NUM_DOC actual</returns>
        public int SetFolio(string BookName, int numdoc)
        {
            try
            {
                StringBuilder sQ = new StringBuilder();

                // Adds numdoc to the active book's fol_act and reads the new value back in the
                // same batch. Example: fol_act 100 with numdoc 25 returns 125.
                sQ.AppendLine("begin tran update dbconf_bloq set fol_act = (fol_act + " + numdoc.ToString() + ") where des_bloq = '" + SqlEscape(BookName) + "' and estatus = 'A'");
                // Inside sqlTransaction, this inner BEGIN/COMMIT pair only raises and lowers
                // @@TRANCOUNT. The update becomes permanent only when the caller's outer
                // transaction commits.
                sQ.AppendLine("declare @fol as int SELECT TOP 1 @fol = fol_act FROM dbconf_bloq where des_bloq = '" + SqlEscape(BookName) + "' and estatus = 'A' select @fol commit tran");

                // If no active row matches, @fol stays NULL, ExecuteScalar returns DBNull.Value,
                // and the int cast throws an InvalidCastException.
                var result = (int) ExecuteScalar(sQ.ToString(), sqlTransaction, 9999);
                // Logs the final folio and the count added, in a file keyed by ProjectId. The
                // matching "Por importar" line comes from GetFolio.
                Functions.Log($"Resultado - Book: {BookName} -> NUM_DOC (Final): {result} <- Registros insertados: {numdoc}", $"Import_NUM_DOCS-{ProjectId}");
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        ///  Obtiene el folio del número de documento
        /// </summary>
        /// <param name="BookName">Nombre del Book</param>
        /// <returns>NUM_DOC actual</returns>
        public int GetFolio(string BookName)
        {
            try
            {
                // Reads fol_act of the active book without changing it. The BEGIN/COMMIT pair adds
                // nothing beyond the caller's transaction when one is open.
                string sQ = "begin tran declare @fol as int SELECT TOP 1 @fol = fol_act FROM dbconf_bloq where des_bloq = '" + SqlEscape(BookName) + "' and estatus = 'A' \r\n\t\t\t\t   select @fol commit tran";

                // As in SetFolio, a book with no active configuration row yields NULL, and the
                // cast fails instead of returning 0.
                var result = (int) ExecuteScalar(sQ, sqlTransaction, 9999);
                // Logs the starting folio, so the log holds a before value here and an after value
                // from SetFolio for each book.
                Functions.Log($"Por importar - Book: {BookName} -> NUM_DOC (Inicial): {result}", $"Import_NUM_DOCS-{ProjectId}");
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// obtiene el último NUM_DOC de la tabla gMaestra
        /// </summary>
        /// <returns>Último NUM_DOC más uno</returns>
        public int GetLastgMaestraId()
        {
            try
            {
                StringBuilder sQ = new StringBuilder();
                
                sQ.AppendLine("BEGIN TRAN");
                sQ.AppendLine("\tDECLARE @FOL AS INT");
                // ISNULL turns an empty table's NULL maximum into 0, so an empty gMaestraSAT gives
                // 1. The table name is fixed and is not resolved through the book configuration.
                sQ.AppendLine("\tSELECT @FOL = ISNULL(MAX(NUM_DOC), 0) FROM gMaestraSAT");                
                sQ.AppendLine("\tSELECT @FOL");
                sQ.AppendLine("COMMIT TRAN");

                // The +1 is applied in C#. Example: MAX(NUM_DOC) of 500 returns 501.
                int result = (int)ExecuteScalar(sQ.ToString(), sqlTransaction, 9999) + 1;

                return result;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Asigna a la tabla dbConf_Bloq en NUM_DOC del último registro de la tabla gMaestraSAT
        /// </summary>
        /// <param name="masterId">NUM_DOC inicial</param>
        /// <param name="num_docs">Registros insertados</param>
        /// <returns>Folio actual</returns>
        public int SetLastgMaestraIdInConfBloq(int masterId, int num_docs)
        {
            try
            {                
                // Plain sum, with no +1 or -1 adjustment. Example: masterId 501 and num_docs 10
                // store FOL_ACT 511.
                int LastgMaestraId = masterId + num_docs;

                StringBuilder sQ = new StringBuilder();

                sQ.AppendLine("BEGIN TRAN");
                sQ.AppendLine("\tDECLARE @FOL AS INT");
                // Overwrites the folio instead of incrementing it, unlike SetFolio. The value
                // comes only from the two arguments, not from the table's current contents.
                sQ.AppendLine($"   UPDATE dbCONF_BLOQ SET FOL_ACT = {LastgMaestraId} WHERE DES_BLOQ = 'gMaestraSAT' AND ESTATUS = 'A'");
                sQ.AppendLine("\tSELECT TOP 1 @FOL = FOL_ACT FROM dbCONF_BLOQ WHERE DES_BLOQ = 'gMaestraSAT' AND ESTATUS = 'A'");
                sQ.AppendLine("\tSELECT @FOL");
                sQ.AppendLine("COMMIT TRAN");

                // Reads back the stored value in the same batch. If no active gMaestraSAT row
                // exists, the update touches nothing, the result is NULL, and the cast throws.
                int result = (int)ExecuteScalar(sQ.ToString(), sqlTransaction, 9999);

                // Uses the same log file as SetFolio and GetFolio, so these records sit with the
                // other books' folio records for the project.
                Functions.Log($"Resultado - Book: gMaestraSAT -> NUM_DOC (Final): {result} <- Registros insertados: {num_docs}", $"Import_NUM_DOCS-{ProjectId}");

                return result;
            }
            catch (Exception)
            {

                throw;
            }
        }


    }
}
