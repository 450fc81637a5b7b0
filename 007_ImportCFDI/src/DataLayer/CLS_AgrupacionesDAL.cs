/*
 * Reads voucher groupings with Dapper, picking the table and column names from the product given
 * to the constructor. GetList builds one SELECT over the header table that CLS_LoaderQuerys
 * resolves and joins it to a filter fragment from the caller. The two public lookups each pass
 * their own fragment. Every call opens and disposes its own connection.
 */
using Dapper;
using ReaderCFDI.EntityObjects;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ImportCFDI.DataLayer
{
    /// <summary>
    /// Agrupaciones de comprobantes del book gAgrupaciones; en AuditaNET el book y sus columnas
    /// llevan el sufijo SAT (gAgrupacionesSAT: OrigenSAT, TipoComprobanteSAT, NombreSAT, IsDefaultSAT).
    /// </summary>
    public class CLS_AgrupacionesDAL
    {
        private readonly string ConnectionString;
        private readonly string Sufijo;

        public CLS_AgrupacionesDAL(string Producto, string ConnectionString)
        {
            this.ConnectionString = ConnectionString;
            // The check ignores case, so "auditanet" also gets the suffix. For that product,
            // Nombre{Sufijo} becomes NombreSAT; for any other product it stays Nombre.
            Sufijo = Producto.Equals("AuditaNET", StringComparison.OrdinalIgnoreCase) ? "SAT" : string.Empty;
        }

        /// <summary>
        /// The where text is pasted as raw SQL after "NUM_DOC &gt; 0 AND", so it must be a complete
        /// condition; values go in parameters, which may be null when the text has no placeholders.
        /// </summary>
        private List<CLS_AgrupacionesInfo> GetList(string where, object parameters)
        {
            try
            {
                string table = new CLS_LoaderQuerys(ConnectionString).GetHeaderTableName("gAgrupaciones" + Sufijo);
                string sQuery = $"SELECT NUM_DOC AS Id, Nombre{Sufijo} AS Nombre, Origen{Sufijo} AS Origen, TipoComprobante{Sufijo} AS TipoComprobante FROM {table} WHERE NUM_DOC > 0 AND {where}";
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    return connection.Query<CLS_AgrupacionesInfo>(sQuery, parameters, commandTimeout: 900).ToList();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the table lookup, is rethrown as a plain Exception
                // carrying only the message, so the original type and stack trace are dropped.
                throw new Exception(String.Format("CLS_AgrupacionesDAL: {0}", ex.Message));
            }
        }

        public CLS_AgrupacionesInfo GetAgrupacionSinClasificar(string Origen, string TipoComprobante)
        {
            // Matches the literal name 'Sin clasificar'. When no row matches, it returns a new
            // empty object rather than null.
            return GetList($"Origen{Sufijo} = @Origen AND TipoComprobante{Sufijo} = @TipoComprobante AND Nombre{Sufijo} = 'Sin clasificar'", new { Origen, TipoComprobante }).FirstOrDefault() ?? new CLS_AgrupacionesInfo();
        }

        public List<CLS_AgrupacionesInfo> GetAgrupacionesDefault()
        {
            return GetList($"IsDefault{Sufijo} = 1", null);
        }
    }
}
