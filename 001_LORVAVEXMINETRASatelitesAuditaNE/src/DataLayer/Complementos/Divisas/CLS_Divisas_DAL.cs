/*
 * Reads and writes the DivisasSAT book and pages through the gMaestraSAT XML it is filled from.
 * Physical table names are resolved per call through CLS_MAESTRA, and every query uses the
 * ConnectionString property, taken from GLOBAL.CONFIG when that exists. A caller can page with
 * GetXML, check with ExistUUID which documents already have a row, and then store new rows one at
 * a time with Insert or in bulk with InsertBulk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Divisas;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.Divisas
{
    /// <summary>
    /// Acceso a datos del libro DivisasSAT y a los XML de gMaestraSAT de los que se extrae el complemento.
    /// </summary>
    public class CLS_Divisas_DAL
    {
        public const string BookName = "DivisasSAT";
        /// <summary>
        /// Rows per GetXML page.
        /// </summary>
        public const int PageSize = 8000;

        public string ConnectionString { get; set; }

        public CLS_Divisas_DAL()
        {
            // Without GLOBAL.CONFIG the property stays null until the caller sets it.
            if (GLOBAL.CONFIG != null) ConnectionString = GLOBAL.CONFIG.SystemConnectionString;
        }

        private string Table(string book) => new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(book);

        private object Scalar(string sql, Dictionary<string, object> parameters)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                // Null values are sent as DBNull; each call opens its own connection and returns
                // the first column of the first row.
                foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        public int Insert(CLS_Divisas_Info info)
        {
            try
            {
                // One batch reserves and uses the next folio: the UPDATE raises FOL_ACT of this
                // book's active dbCONF_BLOQ row and copies the new value into @NUM_DOC, the INSERT
                // uses it and the final SELECT returns it; e.g. FOL_ACT 41 becomes 42 and the row
                // gets NUM_DOC 42. Without an active row @NUM_DOC stays NULL.
                return Convert.ToInt32(Scalar($"DECLARE @NUM_DOC INT; UPDATE dbCONF_BLOQ SET @NUM_DOC = FOL_ACT = FOL_ACT + 1 WHERE DES_BLOQ = '{BookName}' AND ESTATUS = 'A'; " +
                    $"INSERT INTO [{Table(BookName)}] (NUM_DOC, FHA_ALTA, USUARIO, IdOperacion, UUID, TipoDeOperacion, Version) VALUES (@NUM_DOC, GETDATE(), @USUARIO, @IdOperacion, @UUID, @TipoDeOperacion, @Version); SELECT @NUM_DOC",
                    new Dictionary<string, object> { { "@USUARIO", GLOBAL.gUsuario?.Login }, { "@IdOperacion", info.IdOperacion }, { "@UUID", info.UUID }, { "@TipoDeOperacion", info.TipoDeOperacion }, { "@Version", info.Version } }));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Insert: {0}", ex.Message));
            }
        }

        public int Update(CLS_Divisas_Info info)
        {
            try
            {
                Scalar($"UPDATE [{Table(BookName)}] SET FHA_CAMBIO = GETDATE(), ULTIMOUSR = @USUARIO, IdOperacion = @IdOperacion, UUID = @UUID, TipoDeOperacion = @TipoDeOperacion, Version = @Version WHERE NUM_DOC = @NUM_DOC",
                    new Dictionary<string, object> { { "@USUARIO", GLOBAL.gUsuario?.Login }, { "@IdOperacion", info.IdOperacion }, { "@UUID", info.UUID }, { "@TipoDeOperacion", info.TipoDeOperacion }, { "@Version", info.Version }, { "@NUM_DOC", info.Id } });
                // Returns the Id passed in whether or not a row matched.
                return info.Id;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Update: {0}", ex.Message));
            }
        }

        /// <summary>Copia las filas de la tabla "Divisas" de CLS_SchemaTables al libro.</summary>
        public void InsertBulk(DataTable data)
        {
            try
            {
                using (SqlBulkCopy bulk = new SqlBulkCopy(ConnectionString) { DestinationTableName = Table(BookName) })
                {
                    // Columns are mapped by identical name, so every column of data must exist
                    // under the same name in the book's table.
                    foreach (DataColumn column in data.Columns) bulk.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                    bulk.WriteToServer(data);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("InsertBulk: {0}", ex.Message));
            }
        }

        /// <summary>Página (de PageSize filas, desde 1) de los XML de gMaestraSAT facturados el día dado: NUM_DOC (decimal) y XMLSAT.</summary>
        public DataTable GetXML(DateTime day, int page)
        {
            try
            {
                // Ordering by NUM_DOC keeps pages stable between calls, and comparing only the
                // date part of FECHAFACTURACIONSAT takes the whole day.
                string sql = $"SELECT CAST(NUM_DOC AS DECIMAL(18, 0)) NUM_DOC, XMLSAT FROM [{Table("gMaestraSAT")}] WHERE NUM_DOC > 0 AND CAST(FECHAFACTURACIONSAT AS DATE) = @DIA " +
                             "ORDER BY NUM_DOC OFFSET @SKIP ROWS FETCH NEXT @TAKE ROWS ONLY";
                // Page numbers start at 1: page 1 skips 0 rows, page 3 skips 16000 and takes the
                // next 8000.
                return SqlHelper.ExecuteDatatable(sql, new System.Collections.Hashtable { { "@DIA", day.Date }, { "@SKIP", (page - 1) * PageSize }, { "@TAKE", PageSize } }, ConnectionString, 600);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetXML: {0}", ex.Message));
            }
        }

        /// <summary>De los NUM_DOC de gMaestraSAT dados, los que ya tienen registro de divisas.</summary>
        public List<string> ExistUUID(List<string> numDocs)
        {
            try
            {
                // Going through decimal accepts the DECIMAL(18,0) NUM_DOC text GetXML produces as
                // well as plain integers.
                List<long> ids = numDocs.Select(n => Convert.ToInt64(Convert.ToDecimal(n))).ToList();
                List<string> existentes = new List<string>();
                // Un comando admite 2100 parámetros: los NUM_DOC van de 2000 en 2000.
                for (int i = 0; i < ids.Count; i += 2000)
                {
                    // 4500 ids give three queries of 2000, 2000 and 500 parameters; an empty list
                    // runs none and returns an empty list.
                    List<long> lote = ids.Skip(i).Take(2000).ToList();
                    System.Collections.Hashtable parameters = new System.Collections.Hashtable();
                    for (int j = 0; j < lote.Count; j++) parameters.Add("@ID" + j, lote[j]);
                    DataTable dt = SqlHelper.ExecuteDatatable($"SELECT IdOperacion FROM [{Table(BookName)}] WHERE IdOperacion IN ({string.Join(",", Enumerable.Range(0, lote.Count).Select(j => "@ID" + j))})", parameters, ConnectionString, 30);
                    // Results are IdOperacion values as text, so they come back in the column's
                    // formatting rather than the caller's.
                    existentes.AddRange(dt.AsEnumerable().Select(r => r[0].ToString()));
                }
                return existentes;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("ExistUUID: {0}", ex.Message));
            }
        }

        /// <summary>Renombra a DivisasSAT la tabla "Divisas" de versiones anteriores, si existe y el libro aún no tiene tabla.</summary>
        public void RenameExistTable()
        {
            // Renames only when Divisas exists and DivisasSAT does not, so repeated calls after
            // the first do nothing.
            SqlHelper.ExecuteNonQuery($"IF OBJECT_ID(N'Divisas', N'U') IS NOT NULL AND OBJECT_ID(N'{BookName}', N'U') IS NULL EXEC sp_rename N'Divisas', N'{BookName}'", ConnectionString);
        }
    }
}
