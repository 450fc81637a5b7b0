/*
 * Reads from SQL Server over short-lived connections. The UUID lookups query the table and column
 * given to the three-argument constructor. GetMasterSummaryBySatRequest goes through Dapper. The
 * grouping and company queries first call GetBloq to find their header table name, then map rows
 * through SerializeEntity by column name. Each call opens and disposes its own connection, so one
 * instance holds no open state between calls.
 */
using ReaderCFDI.BusinessLayer.SQL;
using ReaderCFDI.Import;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace ReaderCFDI.SQL
{
    public class CLS_LoaderQuerys
    {
        /// <summary>
        /// Only the three-argument constructor sets these. ExistByUUID and GetIdByUUID put them
        /// straight into their SQL, so those two methods need that constructor.
        /// </summary>
        private string TableName = string.Empty, FieldName = string.Empty;
        private readonly string ConnectionString = string.Empty;
        public CLS_LoaderQuerys(
            string _connectionString
            , string _TableName
            , string _FieldName)
        {
            ConnectionString = _connectionString;
            TableName = _TableName;
            FieldName = _FieldName;
        }

        /// <summary>
        /// Sets only the connection string; TableName and FieldName stay empty.
        /// </summary>
        public CLS_LoaderQuerys(string ConnectionString) => this.ConnectionString = ConnectionString;

        public bool ExistByUUID(string _uuid)
        {
            try
            {
                // The query returns a bit, which SqlClient hands back as a bool, so the cast holds
                // for either branch. Rows with num_doc of zero or less do not count as existing. A
                // null uuid is sent as an empty string.
                var sql = $"if exists(select num_doc from {TableName} where {FieldName}=@uuid and num_doc>0) select cast(1 as bit) as [RESULTADO]; else " +
                          $"\tselect cast(0 as bit) AS [RESULTADO]; ";
                var result = (bool)ExecuteScalar(sql, ConnectionString, 900, new SqlParameter("@uuid", _uuid ?? string.Empty));
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int GetIdByUUID(string _uuid)
        {
            try
            {
                // When several rows match, the variable keeps the value from one of them, with no
                // defined order. No match or a non-positive num_doc leaves @num_doc null or zero,
                // and the query then returns 0.
                var sql =
                $"declare @num_doc integer; select @num_doc = num_doc from {TableName} where {FieldName}=@uuid and num_doc>0; if (isnull(@num_doc,0)>0) select @num_doc as [RESULTADO]; else " +
                $"select 0 AS [RESULTADO]; ";
                // Both branches yield an integer, so the unboxing cast to int holds. The caller
                // gets 0 for "not found".
                var result = (int)ExecuteScalar(sql, ConnectionString, 900, new SqlParameter("@uuid", _uuid ?? string.Empty));
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public IEnumerable<MasterSummaryDto> GetMasterSummaryBySatRequest(DateTime startDate, DateTime endDate, bool emited, string companyRfc)
        {
            var query = new StringBuilder();
            query.AppendLine("SELECT NUM_DOC, UUIDSAT AS [UUID]");
            query.AppendLine("FROM gMaestraSAT");
            // The dates are written into the SQL as literals, not parameters. BETWEEN includes
            // both endpoints down to the second.
            query.AppendLine($"WHERE FECHAFACTURACIONSAT BETWEEN '{startDate:yyyy-MM-dd HH:mm:ss}' AND '{endDate:yyyy-MM-dd HH:mm:ss}'");
            // emited picks the issuer RFC column, otherwise the receiver column. Only the column
            // side is trimmed, so companyRfc must arrive without padding.
            query.AppendLine($"AND LTRIM(RTRIM({(emited ? "RFCEMISORSAT" : "RFCRECEPTORSAT")})) = @companyRfc");
            // Keeps only UUIDs exactly 36 characters long, the length of the hyphenated form, and
            // only rows with a positive NUM_DOC.
            query.AppendLine("AND LEN(UUIDSAT) = 36 AND NUM_DOC > 0");

            var sql = query.ToString();
            using (IDbConnection cn = new SqlConnection(ConnectionString))
            {
                // CommandFlags.Buffered reads every row into memory before the connection is
                // disposed. That is what lets the result be enumerated after the using block ends.
                var result = cn.Query<MasterSummaryDto>(new CommandDefinition(sql, new { companyRfc = companyRfc ?? string.Empty }, commandTimeout: 999, flags: CommandFlags.Buffered));
                return result;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null if no row comes back. An empty query
        /// or connection string raises an error. Every failure, including that one, reaches the
        /// caller as a plain Exception whose message holds the query text, after being written to
        /// the console.
        /// </summary>
        private object ExecuteScalar(string Query, string ConnectionString, int CommandTimeout, params SqlParameter[] parameters)
        {
            try
            {
                if (!string.IsNullOrEmpty(Query) && !string.IsNullOrEmpty(ConnectionString))
                {
                    object resultado = null;
                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    {
                        connection.Open();

                        using (SqlCommand command = new SqlCommand(Query))
                        {
                            command.Connection = connection;
                            command.CommandTimeout = CommandTimeout;
                            if (parameters != null)
                            {
                                command.Parameters.AddRange(parameters);
                            }
                            resultado = command.ExecuteScalar();
                            connection.Close();
                        }
                    }
                    return resultado;
                }
                else
                {
                    throw new Exception("No recibí los parámetros completos.");
                }
            }
            catch (Exception ex)
            {
                var errorMessage = $"Error: {ex.Message}. Al intentar ejecutar el siguiente query: {Query} - SQLConnectedSchema.ExecuteScalar";
                System.Console.WriteLine(errorMessage);
                throw new Exception(errorMessage);
            }
        }
        /// <summary>
        /// Same flow as ExecuteScalar but with no parameters. It also runs ExecuteScalar, so it
        /// returns the first column of the first row.
        /// </summary>
        private object Execute(string Query, string ConnectionString, int CommandTimeout)
        {
            try
            {
                if (!string.IsNullOrEmpty(Query) && !string.IsNullOrEmpty(ConnectionString))
                {
                    object resultado = null;
                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    {
                        connection.Open();
                        using (SqlCommand command = new SqlCommand(Query))
                        {
                            command.Connection = connection;
                            command.CommandTimeout = CommandTimeout;
                            resultado = command.ExecuteScalar();
                            connection.Close();
                        }
                    }
                    return resultado;
                }
                else
                {
                    throw new Exception("No recibí los parámetros completos.");
                }
            }
            catch (Exception ex)
            {
                var errorMessage = $"Error: {ex.Message}. Al intentar ejecutar el siguiente query: {Query} - SQLConnectedSchema.ExecuteScalar";
                System.Console.WriteLine(errorMessage);
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Fills a DataTable from the query; SqlDataAdapter.Fill opens and closes the connection
        /// itself. A timeOut of 0 keeps the command's default timeout.
        /// </summary>
        private DataTable ExecuteDatatable(string query, string connectionString, int timeOut)
        {
            try
            {
                if (string.IsNullOrEmpty(query) || string.IsNullOrWhiteSpace(connectionString))
                {
                    throw new Exception("No recibí los parámetros completos.");
                }

                var result = new DataTable();

                using (var connection = new SqlConnection(this.ConnectionString))
                {
                    using (var command = new SqlCommand(query, connection))
                    {
                        if (timeOut != 0)
                        {
                            command.CommandTimeout = timeOut;
                        }

                        using (var adapter = new SqlDataAdapter(command))
                        {
                            adapter.Fill(result);
                        }
                    }
                }

                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks up an active block (ESTATUS 'A') by its description and joins dbMAESTRA to get its
        /// header (TAB_ENC) and detail (TAB_DET) table names. When nothing matches, Serialize
        /// returns a new DBConfBloqDto with null table names, not null.
        /// </summary>
        public DBConfBloqDto GetBloq(String Des_bloq)
        {
            StringBuilder join = new StringBuilder();

            join.AppendLine("SELECT ");
            join.AppendLine("Q.CVE_BLOQ,");
            join.AppendLine("Q.DES_BLOQ,");
            join.AppendLine("Q.FOL_ACT,");
            join.AppendLine("M.TAB_ENC,");
            join.AppendLine("M.TAB_DET ");
            join.AppendLine("FROM dbCONF_BLOQ Q ");
            join.AppendLine("INNER JOIN dbMAESTRA M ON M.CVE_BLOQ = Q.CVE_BLOQ");
            join.AppendLine("WHERE ");
            // Des_bloq is quoted as a literal, so sqlEscape doubles any apostrophe in it.
            join.AppendLine("Q.DES_BLOQ = '" + sqlEscape(Des_bloq) + "' ");
            join.AppendLine("AND Q.ESTATUS = 'A' ");

            SerializeEntity<DBConfBloqDto> serializeEAI = new SerializeEntity<DBConfBloqDto>();
            return serializeEAI.Serialize(ConnectionString, join.ToString(), typeof(DBConfBloqDto));
        }

        /// <summary>
        /// Returns one grouping named 'Sin clasificar' for the given source and voucher type. TOP 1
        /// has no ORDER BY, so if several rows match, any one may come back. The filters use the
        /// plain columns, while the output comes from the SAT-suffixed ones, aliased to the DTO
        /// property names that SetProperty matches on.
        /// </summary>
        public AroupingsDto GetAgrupacionSinClasificar(String Source, String TypeCFDI)
        {
            DBConfBloqDto DBConfBloq = GetBloq("gAgrupacionesSAT");
            StringBuilder join = new StringBuilder();
            join.AppendLine("SELECT ");
            join.AppendLine("TOP 1 ");
            join.AppendLine("NUM_DOC [Id], ");
            join.AppendLine("OrigenSAT [Source], ");
            join.AppendLine("TipoComprobanteSAT [TypeCFDI], ");
            join.AppendLine("NombreSAT [Name] ");
            // The table name comes from GetBloq. If the "gAgrupacionesSAT" block is missing,
            // TAB_ENC is null and concatenates as empty, so the query fails.
            join.AppendLine("FROM " + DBConfBloq.TAB_ENC + " ");
            join.AppendLine("WHERE ");
            join.AppendLine("Origen = '" + sqlEscape(Source) + "' ");
            join.AppendLine("AND TipoComprobante = '" + sqlEscape(TypeCFDI) + "' ");
            join.AppendLine("AND Nombre = 'Sin clasificar' ");
            join.AppendLine("AND NUM_DOC >0 ");
            SerializeEntity<AroupingsDto> serializeEAI = new SerializeEntity<AroupingsDto>();
            return serializeEAI.Serialize(ConnectionString, join.ToString(), typeof(AroupingsDto));
        }

        /// <summary>
        /// This overload returns every row flagged IsDefaultSAT = 1, not only those named 'Sin
        /// clasificar'.
        /// </summary>
        public List<AroupingsDto> GetAgrupacionSinClasificar()
        {
            DBConfBloqDto DBConfBloq = GetBloq("gAgrupacionesSAT");
            StringBuilder join = new StringBuilder();
            join.AppendLine("SELECT ");
            join.AppendLine("NUM_DOC [Id], ");
            join.AppendLine("OrigenSAT [Source], ");
            join.AppendLine("TipoComprobanteSAT [TypeCFDI], ");
            join.AppendLine("NombreSAT [Name] ");
            join.AppendLine("FROM " + DBConfBloq.TAB_ENC + " ");
            join.AppendLine("WHERE ");
            join.AppendLine("NUM_DOC > 0 AND IsDefaultSAT = 1");

            SerializeEntity<AroupingsDto> serializeEAI = new SerializeEntity<AroupingsDto>();
            IList<AroupingsDto> Lista = serializeEAI.SerializeList(ConnectionString, join.ToString(), typeof(AroupingsDto));
            if (Lista == null) return null;
            return Lista.ToList();
        }


        /// <summary>
        /// Returns the RFC and Conn columns of every row with a positive NUM_DOC in the header
        /// table registered for the "ComConENC" block.
        /// </summary>
        public IList<ComConEncDto> GetComConEncDto()
        {
            DBConfBloqDto DBConfBloq = GetBloq("ComConENC");
            StringBuilder join = new StringBuilder();
            join.AppendLine("SELECT ");
            join.AppendLine("RFC, ");
            join.AppendLine("Conn ");
            join.AppendLine("FROM " + DBConfBloq.TAB_ENC + " ");
            join.AppendLine("WHERE ");
            join.AppendLine("NUM_DOC >0 ");
            
            SerializeEntity<ComConEncDto> serializeEAI = new SerializeEntity<ComConEncDto>();
            return serializeEAI.SerializeList(ConnectionString, join.ToString(), typeof(ComConEncDto));
        }


        /// <summary>
        /// Doubles each apostrophe so the value can sit inside a single-quoted SQL literal; null or
        /// empty input gives "". Example: "it's" has an apostrophe at index 2; inserting one there
        /// gives "it''s", idx moves to 4, and no further match ends the loop. Stepping by 2 skips
        /// the inserted apostrophe so it is not found again.
        /// </summary>
        public static string sqlEscape(string s)
        {
            string result = "";
            int idx = 0;
            if (!String.IsNullOrEmpty(s))
            {
                result = s;
                while (true)
                {
                    idx = result.IndexOf("'", idx);
                    if (idx < 0)
                        break;
                    result = result.Insert(idx, "'");
                    idx += 2;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The property names equal the column names selected in GetBloq, which is how SerializeEntity
    /// fills them.
    /// </summary>
    public class DBConfBloqDto
    {
        public int CVE_BLOQ
        {
            get; set;
        }

        public string DES_BLOQ
        {
            get; set;
        }

        public int FOL_ACT
        {
            get; set;
        }

        public string TAB_ENC
        {
            get; set;
        }

        public string TAB_DET
        {
            get; set;
        }
    }
}
