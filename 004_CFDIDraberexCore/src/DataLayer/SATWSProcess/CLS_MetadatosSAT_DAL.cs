/*
 * Reads and writes SAT metadata records in the header table behind the "gMetadatosSAT" book, and
 * compares them with the gMaestraSAT table to count, reconcile and mark cancelled documents. The
 * constructor and the ConnectionString setter resolve the header table name through CLS_MAESTRA.
 * Most methods then build SQL text around that name and send it through SqlHelper. Records are
 * logically deleted by negating NUM_DOC, so most reads keep only NUM_DOC > 0. "Emitted" queries
 * filter on the issuer RFC. "Received" queries filter on the receptor RFC, and most of them also
 * exclude rows the same RFC issued. Text values go through EscapeSqlValue, and dates are formatted
 * into quoted literals.
 */
using CFDI.Draberex.Core.EntityObjects.SATWSProcess;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace CFDI.Draberex.Core.DataLayer.SATWSProcess
{
    /// <summary>
    /// Data access for one eBOOK book and its related gMaestraSAT table. An instance holds a
    /// connection string and the header table name resolved from it. Some methods take their own
    /// connection string and ignore the instance's.
    /// </summary>
    public class CLS_MetadatosSAT_DAL
    {
        /// <summary>
        /// Rebuilt whenever a connection string is assigned, so its lookups always run against the
        /// current database. It is used to resolve book names into header table names.
        /// </summary>
        LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA MaestraDal;
        /// <summary>
        /// Book key passed to GetHeaderTableName. The physical table name comes back from that
        /// lookup and is not this string.
        /// </summary>
        public const string BookName = "gMetadatosSAT";
        private string _ConnectionString;
        /// <summary>
        /// Assigning this property keeps three things in step: the stored string, MaestraDal and
        /// HeaderTableName. Setting _ConnectionString directly would leave the other two pointing
        /// at the previous database.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return _ConnectionString;
            }
            set
            {
                _ConnectionString = value;
                // A new CLS_MAESTRA is built on every assignment, so no lookup state carries over
                // from the old connection.
                MaestraDal = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA
                {
                    ConnectionString = _ConnectionString
                };
                // Re-resolved here because every query that uses HeaderTableName must target the
                // table of the new database.
                HeaderTableName = MaestraDal.GetHeaderTableName(BookName);
            }
        }
        /// <summary>
        /// Empty until the constructor or the setter resolves it. GetEntityObject(int), Insert and
        /// Update check for empty and then return null or 0 instead of querying. Other methods
        /// concatenate it into SQL without checking.
        /// </summary>
        public string HeaderTableName = string.Empty;
        /// <summary>
        /// Timeout argument passed to most SqlHelper calls. A few calls pass a literal 900, and
        /// some pass no timeout at all.
        /// </summary>
        private readonly int CommandTimeOut = 900;

        /// <summary>
        /// An empty or whitespace argument, including the default "", falls back to the system
        /// connection string from global configuration. Any other value is used as given.
        /// </summary>
        public CLS_MetadatosSAT_DAL(string ConnectionString = "")
        {
            if (string.IsNullOrWhiteSpace(ConnectionString))
            {
                // The constructor writes the backing field directly and then repeats the setter's
                // two steps by hand, so MaestraDal and HeaderTableName are still initialised.
                _ConnectionString = LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
            }
            else
            {
                _ConnectionString = ConnectionString;
            }
            MaestraDal = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA
            {
                ConnectionString = this.ConnectionString
            };
            HeaderTableName = MaestraDal.GetHeaderTableName(BookName);
        }

        /// <summary>
        /// Loads one record by NUM_DOC. It returns null when the header name is empty or no row
        /// matches. A logically deleted record can still be read by passing its negated id: after
        /// Delete(15), GetEntityObject(-15) returns that record.
        /// </summary>
        public CLS_MetadatoSAT_Info GetEntityObject(int Id)
        {
            if (!string.IsNullOrEmpty(HeaderTableName))
            {

                // The integer is formatted straight into the statement. If several rows shared one
                // NUM_DOC, only the first returned row would be mapped.
                string Commandtext = string.Format("SELECT * FROM {0} WHERE NUM_DOC = {1};", HeaderTableName, Id);
                DataTable dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(Commandtext, ConnectionString, CommandTimeOut);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return GetEntityObject(dt.Rows[0]);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a row selected with SELECT * into an entity. Each column is copied only when it is
        /// not DBNull, so a NULL column leaves the property at its default. A row without one of
        /// these columns makes the DataRow indexer throw. A null row throws ArgumentNullException.
        /// </summary>
        public CLS_MetadatoSAT_Info GetEntityObject(DataRow row)
        {
            if (row != null)
            {
                CLS_MetadatoSAT_Info entity = new CLS_MetadatoSAT_Info();
                if (row["NUM_DOC"] != DBNull.Value) { entity.Id = Convert.ToInt32(row["NUM_DOC"]); }
                if (row["UUID"] != DBNull.Value) { entity.UUID = row["UUID"].ToString(); }
                if (row["RFCEmisor"] != DBNull.Value) { entity.RFCEmisor = row["RFCEmisor"].ToString(); }
                if (row["NombreEmisor"] != DBNull.Value) { entity.NombreEmisor = row["NombreEmisor"].ToString(); }
                if (row["RfcReceptor"] != DBNull.Value) { entity.RfcReceptor = row["RfcReceptor"].ToString(); }
                if (row["NombreReceptor"] != DBNull.Value) { entity.NombreReceptor = row["NombreReceptor"].ToString(); }
                if (row["RfcPac"] != DBNull.Value) { entity.RfcPac = row["RfcPac"].ToString(); }
                // The column FechaCertificacionSat feeds the property FechaCertificacion.
                // Convert.ToDateTime reads the stored value as a date.
                if (row["FechaCertificacionSat"] != DBNull.Value) { entity.FechaCertificacion = Convert.ToDateTime(row["FechaCertificacionSat"]); }
                if (row["FechaEmision"] != DBNull.Value) { entity.FechaEmision = Convert.ToDateTime(row["FechaEmision"]); }
                // Monto is kept as text, so its formatting is whatever ToString of the database
                // value gives under the current culture.
                if (row["Monto"] != DBNull.Value) { entity.Monto = row["Monto"].ToString(); }
                if (row["EfectoComprobante"] != DBNull.Value) { entity.EfectoComprobante = row["EfectoComprobante"].ToString(); }
                if (row["Estatus"] != DBNull.Value) { entity.Estatus = row["Estatus"].ToString(); }
                // This value is first turned into a string and then parsed with the current
                // culture. A date stored as text must therefore match that culture's format.
                if (row["FechaCancelacion"] != DBNull.Value) { entity.FechaCancelacion = Convert.ToDateTime(row["FechaCancelacion"].ToString()); }
                return entity;
            }
            throw new ArgumentNullException("El Valor del registro especificado está vacio.");
        }

        /// <summary>
        /// Inserts a record through the eBOOK InsertinBook function and returns what that function
        /// returns. It returns 0 when the entity is null or the header name is empty.
        /// </summary>
        public int Insert(CLS_MetadatoSAT_Info MetadatoSAT)
        {
            try
            {
                if (MetadatoSAT != null)
                {
                    // Dates are sent as DateTime.ToString() text in the current culture. Only
                    // FechaCertificacionSat and FechaEmision are tagged with the Date field type.
                    // FechaCancelacion goes as plain text.
                    List<CLS_FieldValues> Header = new List<CLS_FieldValues>
                            {
                                new CLS_FieldValues("UUID", MetadatoSAT.UUID),
                                new CLS_FieldValues("RFCEmisor", MetadatoSAT.RFCEmisor),
                                new CLS_FieldValues("NombreEmisor", MetadatoSAT.NombreEmisor),
                                new CLS_FieldValues("RfcReceptor", MetadatoSAT.RfcReceptor),
                                new CLS_FieldValues("NombreReceptor", MetadatoSAT.NombreReceptor),
                                new CLS_FieldValues("RfcPac", MetadatoSAT.RfcPac),
                                new CLS_FieldValues("FechaCertificacionSat", MetadatoSAT.FechaCertificacion.ToString(), LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Date),
                                new CLS_FieldValues("FechaEmision", MetadatoSAT.FechaEmision.ToString().Trim(), LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Date),
                                new CLS_FieldValues("Monto", MetadatoSAT.Monto),
                                new CLS_FieldValues("EfectoComprobante", MetadatoSAT.EfectoComprobante),
                                new CLS_FieldValues("Estatus", MetadatoSAT.Estatus),
                                new CLS_FieldValues("FechaCancelacion", MetadatoSAT.FechaCancelacion.ToString())
                            };
                    // The header name is checked only after the field list is built. An empty name
                    // skips the write and falls through to return 0.
                    if (!string.IsNullOrEmpty(HeaderTableName))
                    {
                        return LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.Functions.InsertinBook(BookName, Header, null, ConnectionString);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a new Exception carrying only the message. The
                // original exception is not attached as an inner exception.
                throw new Exception(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Updates the record whose NUM_DOC equals MetadatoSAT.Id with the same twelve fields
        /// Insert writes. It returns UpdateinBook's result, or 0 when the entity is null or the
        /// header name is empty.
        /// </summary>
        public int Update(CLS_MetadatoSAT_Info MetadatoSAT)
        {
            try
            {
                if (MetadatoSAT != null)
                {
                    // The field list matches Insert's, except that FechaCertificacionSat is passed
                    // here without a field type.
                    List<CLS_FieldValues> Header = new List<CLS_FieldValues>
                            {
                                new CLS_FieldValues("UUID", MetadatoSAT.UUID),
                                new CLS_FieldValues("RFCEmisor", MetadatoSAT.RFCEmisor),
                                new CLS_FieldValues("NombreEmisor", MetadatoSAT.NombreEmisor),
                                new CLS_FieldValues("RfcReceptor", MetadatoSAT.RfcReceptor),
                                new CLS_FieldValues("NombreReceptor", MetadatoSAT.NombreReceptor),
                                new CLS_FieldValues("RfcPac", MetadatoSAT.RfcPac),
                                new CLS_FieldValues("FechaCertificacionSat", MetadatoSAT.FechaCertificacion.ToString()),
                                new CLS_FieldValues("FechaEmision", MetadatoSAT.FechaEmision.ToString().Trim(), LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Date),
                                new CLS_FieldValues("Monto", MetadatoSAT.Monto),
                                new CLS_FieldValues("EfectoComprobante", MetadatoSAT.EfectoComprobante),
                                new CLS_FieldValues("Estatus", MetadatoSAT.Estatus),
                                new CLS_FieldValues("FechaCancelacion", MetadatoSAT.FechaCancelacion.ToString())
                            };
                    if (!string.IsNullOrEmpty(HeaderTableName))
                    {
                        // The record is addressed by the entity's Id. Callers must therefore load
                        // or set Id before updating, or the eBOOK call receives the default value.
                        return LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.Functions.UpdateinBook(BookName, Header, null, MetadatoSAT.Id, ConnectionString);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Logical delete: NUM_DOC is multiplied by -1, so record 42 becomes -42 and drops out of
        /// every NUM_DOC &gt; 0 filter. A second call with 42 matches nothing, because the row now
        /// has -42. The return value is SqlHelper.ExecuteNonQuery's result converted to int.
        /// </summary>
        public int Delete(int Id)
        {
            return Convert.ToInt32(LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(string.Format("UPDATE {0} SET NUM_DOC = NUM_DOC * -1 WHERE NUM_DOC = {1}; SELECT @@RowCount ", HeaderTableName, Id), ConnectionString));
        }

        /// <summary>
        /// Counts metadata rows whose UUID also appears as UUIDSAT in a live gMaestraSAT row, in
        /// the origin chosen by TipoComprobante. Any other TipoComprobante value throws. The error
        /// is rewrapped with the method name.
        /// </summary>
        public int GetCountImportedMetadata(DateTime FechaInicial, DateTime FechaFinal, int TipoComprobante)
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDal = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                maestraDal.ConnectionString = ConnectionString;
                string HeaderName = MaestraDal.GetHeaderTableName(BookName);
                // The gMaestraSAT book's header table is resolved by name too, so the join uses
                // the physical table rather than the literal book key.
                string HeaderNameMaestraSAT = MaestraDal.GetHeaderTableName("gMaestraSAT");
                // The NUM_DOC > 0 tests sit in the ON clause of an inner join. For this join they
                // filter the same way WHERE conditions would.
                string Comando = "SELECT COUNT(M.UUID) AS REGISTROS FROM " + HeaderName + " AS M INNER JOIN "
                    + HeaderNameMaestraSAT + " AS MA ON M.UUID = MA.UUIDSAT AND M.NUM_DOC > 0 AND MA.NUM_DOC > 0 WHERE ";

                // 0 selects rows with MA.OrigenSAT 'Clientes', and 1 selects 'Proveedores'. The
                // text after the switch assumes one of these branches has already appended a
                // condition.
                switch (TipoComprobante)
                {
                    case 0: //Clientes
                        Comando = Comando + "MA.OrigenSAT = 'Clientes' ";
                        break;
                    case 1://Proveedores
                        Comando = Comando + "MA.OrigenSAT = 'Proveedores' ";
                        break;
                    default:
                        throw new Exception("Tipo de comprobante no valido.");
                }
                // The dates are formatted with DateTime's default ToString, so the literal follows
                // the current culture and SQL Server must be able to read it. BETWEEN includes
                // both ends.
                Comando = Comando + string.Format("AND M.FechaEmision BETWEEN '{0}' AND '{1}'", FechaInicial, FechaFinal);
                DataTable dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(Comando, ConnectionString);
                // COUNT always returns exactly one row, so reading row 0 is guaranteed to find a
                // value, 0 when nothing matches.
                return Convert.ToInt32(dt.Rows[0]["REGISTROS"]);
            }
            catch (Exception Ex)
            {
                throw new Exception("GetCountImportedMetadata: " + Ex.Message);
            }
        }
        /// <summary>
        /// Returns UUID, FechaEmision and FechaCancelacion of metadata rows the given RFC issued
        /// that have Estatus 0. Estatus 0 is the value UpdateMetadataByUUID writes on cancellation.
        /// FechaEmision must fall inside the inclusive range.
        /// </summary>
        public DataTable GetCanceledEmited(DateTime initialDate, DateTime finalDate, string rfc)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.AppendLine("UUID");
                sql.AppendLine(",FechaEmision");
                sql.AppendLine(",FechaCancelacion");
                sql.AppendLine("FROM " + this.HeaderTableName);
                sql.AppendLine("WHERE ");
                sql.AppendLine("Estatus = 0");
                // The RFC is trimmed and quote-escaped. A null rfc throws NullReferenceException
                // on Trim, which the catch rewraps.
                sql.AppendLine("AND RFCEmisor = '" + EscapeSqlValue(rfc.Trim()) + "'");
                sql.AppendLine("AND FechaEmision BETWEEN");
                // Both bounds are formatted to whole seconds. Because BETWEEN includes both ends,
                // a row stamped exactly at finalDate is returned.
                sql.AppendLine(String.Format("'{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}'", initialDate, finalDate));

                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("GetCanceledReceived: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Same as GetCanceledEmited, but selects documents received by the RFC. The issuer test on
        /// the next condition drops documents the company issued to itself.
        /// </summary>
        public DataTable GetCanceledReceived(DateTime initialDate, DateTime finalDate, string rfc)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.AppendLine("UUID");
                sql.AppendLine(",FechaEmision");
                sql.AppendLine(",FechaCancelacion");
                sql.AppendLine("FROM " + this.HeaderTableName);
                sql.AppendLine("WHERE ");
                sql.AppendLine("Estatus = 0");
                sql.AppendLine("AND RfcReceptor = '" + EscapeSqlValue(rfc.Trim()) + "'");
                // Without this condition, a self-issued document would appear both as emitted and
                // as received.
                sql.AppendLine("AND RFCEmisor <> '" + EscapeSqlValue(rfc.Trim()) + "'");
                sql.AppendLine("AND FechaEmision BETWEEN");
                sql.AppendLine(String.Format("'{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}'", initialDate, finalDate));
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("GetCanceledReceived: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the earliest FechaFacturacionSAT in the literal gMaestraSAT table, or
        /// DateTime.MinValue when there is none. MIN over an empty table still yields one row
        /// holding NULL. NULL's ToString is empty, which gives MinValue.
        /// </summary>
        public DateTime GetFirstInvoice()
        {
            try
            {
                DataTable dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable("SELECT TOP 1 MIN(FechaFacturacionSAT) as FechaFacturacionSAT FROM gMaestraSAT;", ConnectionString, 900);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The date is round-tripped through text, so Convert.ToDateTime parses it with
                    // the current culture.
                    return (string.IsNullOrWhiteSpace(dt.Rows[0]["FechaFacturacionSAT"].ToString()) ? DateTime.MinValue : Convert.ToDateTime(dt.Rows[0]["FechaFacturacionSAT"].ToString()));
                }
                return DateTime.MinValue;
            }
            catch (Exception ex)
            {
                throw new Exception("GetFirstInvoice: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// True when a live gMaestraSAT row (num_doc &gt; 0) has this UUIDSAT. The SQL always
        /// selects exactly one bit, which is cast to bool. The table is addressed by its literal
        /// book name here, not through GetHeaderTableName.
        /// </summary>
        public bool ExistUUID(string UUID)
        {
            try
            {
                string sBookName = "gMaestraSAT";
                return (bool)LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteScalar(string.Format("if exists(select num_doc from {0} where UUIDSAT='{1}' and num_doc>0) select cast(1 as bit) as [RESULTADO]; else 	select cast(0 as bit) AS [RESULTADO]; ", sBookName, EscapeSqlValue(UUID)), ConnectionString, 900);
            }
            catch (Exception ex)
            {
                throw new Exception("ExistUUID: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Same check against the metadata header table's UUID column. Logically deleted rows,
        /// whose num_doc is negative, do not count as existing.
        /// </summary>
        public bool ExistUUIDInMetadatos(string UUID)
        {
            try
            {
                return (bool)LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteScalar(string.Format("if exists(select num_doc from {0} where UUID='{1}' and num_doc>0) select cast(1 as bit) as [RESULTADO]; else 	select cast(0 as bit) AS [RESULTADO]; ", HeaderTableName, EscapeSqlValue(UUID)), ConnectionString, 900);
            }
            catch (Exception ex)
            {
                throw new Exception("ExistUUIDInMetadatos: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Creates nonclustered indexes on the metadata header table and on gMaestraSAT in one
        /// batch. Each index is created only if no index of that name exists anywhere in
        /// sys.indexes, so running this again skips indexes already present. It returns true once
        /// the batch has run; SQL errors come out of SqlHelper uncaught.
        /// </summary>
        public bool CreateIndexgMetadatosSAT()
        {
            string sBookName = "gMaestraSAT";
            if (!string.IsNullOrWhiteSpace(sBookName))
            {
                StringBuilder sql = new StringBuilder();
                // The existence test matches the index name only, not the table. An index of the
                // same name on another table would make this CREATE be skipped.
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMetadatosSAT_EmitedMetadata')");
                // Keys follow the filters used by the emitted metadata queries: FechaEmision,
                // NUM_DOC and RFCEmisor. Monto is included so its IS NOT NULL test can be answered
                // from the index.
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMetadatosSAT_EmitedMetadata] ON [dbo].[" + this.HeaderTableName + "] ([FechaEmision], [NUM_DOC], [RFCEmisor])");
                sql.AppendLine("INCLUDE ([Monto])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMetadatosSAT_ReceivedMetadata')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMetadatosSAT_ReceivedMetadata] ON [dbo].[" + this.HeaderTableName + "] ([FechaEmision], [NUM_DOC], [RfcReceptor])");
                sql.AppendLine("INCLUDE ([Monto], [RFCEmisor])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMetadatosSAT_ConteoMetadatos')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMetadatosSAT_ConteoMetadatos] ON [dbo].[" + this.HeaderTableName + "] ([FechaEmision], [NUM_DOC], [RFCEmisor], [RfcReceptor])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                // gMaestraSAT indexes are keyed on FechaFacturacionSAT and the RFC columns,
                // matching the per-day counts in ConsultarEmitidosBD and ConsultarRecibidosBD.
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMaestraSAT_ConsultarEmitidosBD')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMaestraSAT_ConsultarEmitidosBD] ON [dbo].[" + sBookName + "] ([FechaFacturacionSAT], [RFCEmisorSAT])");
                sql.AppendLine("INCLUDE ([NUM_DOC], [UUIDSAT])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMaestraSAT_ConsultarRecibidosBD')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMaestraSAT_ConsultarRecibidosBD] ON [dbo].[" + sBookName + "] ([FechaFacturacionSAT], [RFCReceptorSAT], [RFCEmisorSAT])");
                sql.AppendLine("INCLUDE ([NUM_DOC], [UUIDSAT])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMetadatosSAT_TotalComprobantes')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMetadatosSAT_TotalComprobantes] ON [dbo].[" + this.HeaderTableName + "] ([FechaEmision], [RfcEmisor], [RfcReceptor])");
                sql.AppendLine("INCLUDE ([NUM_DOC], [UUID])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                // Both sides of GetMissingEmitedUUIDs get an index keyed on date, issuer RFC and
                // UUID, so each temp-table fill can seek on its filter.
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMetadatosSAT_GetMissingEmitedUUIDs')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMetadatosSAT_GetMissingEmitedUUIDs] ON [dbo].[" + this.HeaderTableName + "] ([FechaEmision], [RFCEmisor], [UUID])");
                sql.AppendLine("INCLUDE ([NUM_DOC])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMaestraSAT_GetMissingEmitedUUIDs')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMaestraSAT_GetMissingEmitedUUIDs] ON [dbo].[" + sBookName + "] ([FechaFacturacionSAT], [RFCEmisorSAT], [UUIDSAT])");
                sql.AppendLine("INCLUDE ([NUM_DOC])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMetadatosSAT_GetMissingReceivedUUIDs')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMetadatosSAT_GetMissingReceivedUUIDs] ON [dbo].[" + this.HeaderTableName + "] ([FechaEmision], [RfcReceptor], [UUID])");
                sql.AppendLine("INCLUDE ([NUM_DOC])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMaestraSAT_GetMissingReceivedUUIDs')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMaestraSAT_GetMissingReceivedUUIDs] ON [dbo].[" + sBookName + "] ([FechaFacturacionSAT], [RFCReceptorSAT], [UUIDSAT])");
                sql.AppendLine("INCLUDE ([NUM_DOC])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMaestraSAT_GetDBMissingInvoicesByDates')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMaestraSAT_GetDBMissingInvoicesByDates] ON [dbo].[" + sBookName + "] ([FECHAFACTURACIONSAT], [RFCEMISORSAT], [UUIDSAT])");
                sql.AppendLine("INCLUDE ([MESSAT], [FECHATIMBRADOSAT], [ANIOSAT])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMetadatosSAT_GetDBMissingInvoicesByDates')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMetadatosSAT_GetDBMissingInvoicesByDates] ON [dbo].[" + this.HeaderTableName + "] ([FECHAEMISION], [RFCEMISOR], [UUID])");
                sql.AppendLine("INCLUDE ([NOMBREEMISOR], [RFCRECEPTOR], [NOMBRERECEPTOR], [RFCPAC], [EFECTOCOMPROBANTE], [ESTATUS], [FECHACANCELACION], [MONTO], [FECHACERTIFICACIONSAT])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                // Serves GetCanceledEmitedOnDb and GetCanceledReceivedOnDb, which filter on
                // FECHAFACTURACIONSAT, RFCEMISORSAT and CANCELADOSAT and read UUIDSAT.
                sql.AppendLine("IF NOT EXISTS (SELECT name FROM sys.indexes WHERE name = 'IX_gMaestraSAT_GetCanceledEmitedAndReceivedOnDb')");
                sql.AppendLine("CREATE NONCLUSTERED INDEX [IX_gMaestraSAT_GetCanceledEmitedAndReceivedOnDb] ON [dbo].[" + sBookName + "] ([FECHAFACTURACIONSAT], [RFCEMISORSAT], [CANCELADOSAT])");
                sql.AppendLine("INCLUDE ([UUIDSAT])");
                sql.AppendLine("WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF) ON [PRIMARY];");
                // The whole script runs as one command. If one CREATE fails, the error surfaces
                // from here, and the indexes created before it stay in place.
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql.ToString(), ConnectionString, CommandTimeOut);
                return true;
            }
            throw new Exception(string.Format("No fue posible encontrar la tabla del book [{0}]", sBookName));
        }
        #region New Methods
        /// <summary>
        /// Ejecuta la actualización de la tabla gMaestraSAT de los UUID cancelados.
        /// </summary>
        /// <param name="uuid">UUID del proceso de descarga de cancelados.</param>
        /// <param name="lastUser">Última usuario / Proceso de descarga.</param>
        /// <param name="cancellationDate">Fecha de calcelación dada por el SAT.</param>
        public int UpdateGMaestraByUUID(string uuid, string lastUser, object cancellationDate)
        {
            try
            {
                // One timestamp is taken and used for both FechaCambioEstatusSAT and FHA_CAMBIO,
                // so the two columns carry the same value.
                var now = Global.Funciones.GetDateTimeNow();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("UPDATE gMaestraSAT SET ");
                // ToSqlDateLiteral turns null or DBNull into SQL NULL. It turns a DateTime or
                // parseable text into a quoted literal. Unparseable text throws before any SQL is
                // sent.
                sql.AppendLine(String.Format("FechaCancelacionSAT = {0}, ", ToSqlDateLiteral(cancellationDate)));
                sql.AppendLine(String.Format("FechaCambioEstatusSAT = '{0:yyyy-MM-dd HH:mm:ss}', ", now));
                sql.AppendLine("CanceladoSAT = 1, ");
                sql.AppendLine("InformacionSAT = 'Cancelado', ");
                sql.AppendLine("EstatusSAT = 'Cancelado', ");
                sql.AppendLine(String.Format("FHA_CAMBIO = '{0:yyyy-MM-dd HH:mm:ss}', ", now));
                sql.AppendLine("ULTIMOUSR = '" + EscapeSqlValue(lastUser) + "' ");
                // Only an exact UUIDSAT match is updated.
                sql.AppendLine("WHERE UUIDSAT = '" + EscapeSqlValue(uuid) + "'");
                // Rows already marked CanceladoSAT = 1 are skipped, so repeating the call returns
                // 0 and keeps the first cancellation date. A row whose CanceladoSAT is NULL also
                // fails this comparison in SQL and is not updated.
                sql.AppendLine("AND CanceladoSAT != 1");
                // The return value is the count from SqlHelper.ExecuteNonQuery. For a single UUID
                // it is normally 0 or 1.
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateGMaestraByUUIS: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Ejecuta la actualización del book de Metadatos del UUID de un proceso de descarga de cancelados.
        /// </summary>
        /// <param name="uuid">UUID del proceso de descarga de cancelados.</param>
        /// <param name="lastUser">Última usuario / Proceso de descarga.</param>
        /// <param name="cancellationDate">Fecha de calcelación dada por el SAT.</param>
        public int UpdateMetadataByUUID(string uuid, string lastUser, object cancellationDate)
        {
            try
            {
                // As in UpdateGMaestraByUUID, a single timestamp is reused for FHA_CAMBIO.
                var now = Global.Funciones.GetDateTimeNow();
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("UPDATE " + this.HeaderTableName + " SET ");
                sql.AppendLine(String.Format("FechaCancelacion = {0}, ", ToSqlDateLiteral(cancellationDate)));
                // Estatus 0 is the cancelled state the other metadata queries in this class look
                // for with Estatus = 0.
                sql.AppendLine("Estatus = 0, ");
                sql.AppendLine(String.Format("FHA_CAMBIO = '{0:yyyy-MM-dd HH:mm:ss}', ", now));
                sql.AppendLine("ULTIMOUSR = '" + EscapeSqlValue(lastUser) + "' ");
                // Only an exact UUID match is updated here, as on gMaestraSAT.
                sql.AppendLine("WHERE UUID = '" + EscapeSqlValue(uuid) + "'");
                sql.AppendLine("AND");
                // Guards against re-cancelling, so a second call does not overwrite
                // FechaCancelacion and affects no rows. Rows whose Estatus is NULL also fail this
                // test.
                sql.AppendLine("Estatus != 0");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateMetadataByUUIS: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Returns UUID, Estatus and FechaCancelacion of metadata rows the RFC issued, within the
        /// inclusive FechaEmision range, whose UUID appears in the UUID column of
        /// MetadataCanceledWS. That table must have a UUID column. A null table throws, and the
        /// error is rewrapped.
        /// </summary>
        public DataTable GetUUIDAndStatusMetadataEmited(DateTime initialDate, DateTime finalDate, string rfc, DataTable MetadataCanceledWS)
        {
            try
            {
                // Each UUID becomes one ('value') row of a VALUES list, read as a derived table so
                // the 1000-row limit of INSERT ... VALUES does not apply. An empty table skips the
                // INSERT, so the join returns no rows.
                var uuids = string.Join(",", MetadataCanceledWS.AsEnumerable().Select(row => $"('{EscapeSqlValue(row["UUID"].ToString().Trim())}')"));

                // Construir el bloque VALUES como parte de la consulta SQL
                StringBuilder sql = new StringBuilder();
                // A table variable lives only for this batch, so nothing needs dropping and
                // concurrent calls do not collide.
                sql.AppendLine("DECLARE @UUIDs TABLE (UUID NVARCHAR(MAX));");
                if (uuids.Length > 0) sql.AppendLine($"INSERT INTO @UUIDs (UUID) SELECT UUID FROM (VALUES {uuids}) AS v(UUID);");
                sql.AppendLine("SELECT");
                sql.AppendLine("m.UUID, ");
                sql.AppendLine("m.Estatus, ");
                sql.AppendLine("m.FechaCancelacion");
                sql.AppendLine("FROM " + this.HeaderTableName + " m");
                // The inner join keeps only UUIDs present in both places. A UUID listed twice in
                // MetadataCanceledWS returns its metadata row twice.
                sql.AppendLine("INNER JOIN @UUIDs u ON m.UUID = u.UUID");
                sql.AppendLine("WHERE");
                sql.AppendLine("m.RFCEmisor = '" + EscapeSqlValue(rfc.Trim()) + "'");
                sql.AppendLine("AND m.FechaEmision BETWEEN");
                sql.AppendLine(String.Format("'{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}'", initialDate, finalDate));

                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("GetUUIDAndEstatusMetadataEmited: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Received counterpart of GetUUIDAndStatusMetadataEmited: matches receptor RFC and
        /// excludes rows issued by that same RFC.
        /// </summary>
        public DataTable GetUUIDAndStatusMetadataReceived(DateTime initialDate, DateTime finalDate, string rfc, DataTable MetadataCanceledWS)
        {
            try
            {
                // The same VALUES list is built as in the emitted query, with the same handling of
                // an empty or large table.
                var uuids = string.Join(",", MetadataCanceledWS.AsEnumerable().Select(row => $"('{EscapeSqlValue(row["UUID"].ToString().Trim())}')"));

                // Construir el bloque VALUES como parte de la consulta SQL
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("DECLARE @UUIDs TABLE (UUID NVARCHAR(MAX));");
                if (uuids.Length > 0) sql.AppendLine($"INSERT INTO @UUIDs (UUID) SELECT UUID FROM (VALUES {uuids}) AS v(UUID);");
                sql.AppendLine("SELECT");
                sql.AppendLine("m.UUID, ");
                sql.AppendLine("m.Estatus, ");
                sql.AppendLine("m.FechaCancelacion");
                sql.AppendLine("FROM " + this.HeaderTableName + " m");
                sql.AppendLine("INNER JOIN @UUIDs u ON m.UUID = u.UUID");
                sql.AppendLine("WHERE");
                sql.AppendLine("m.RfcReceptor = '" + EscapeSqlValue(rfc.Trim()) + "'");
                sql.AppendLine("AND m.RFCEmisor <> '" + EscapeSqlValue(rfc.Trim()) + "'");
                sql.AppendLine("AND m.FechaEmision BETWEEN");
                sql.AppendLine(String.Format("'{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}'", initialDate, finalDate));
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("GetUUIDAndEstatusMetadataReceived: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Looks up the listed UUIDs in the literal gMaestraSAT table and returns UUIDSAT,
        /// CanceladoSAT and FechaCancelacionSAT for those issued by the RFC. It filters by UUID and
        /// RFC only, with no date range and no NUM_DOC condition.
        /// </summary>
        public DataTable GetUUIDSatAndCanceledSatCFDIEmited(string rfc, DataTable MetadataCanceledWS)
        {
            try
            {
                // The same VALUES list is built and inserted as in the metadata queries.
                var uuids = string.Join(",", MetadataCanceledWS.AsEnumerable().Select(row => $"('{EscapeSqlValue(row["UUID"].ToString().Trim())}')"));

                // Construir el bloque VALUES como parte de la consulta SQL
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("DECLARE @UUIDs TABLE (UUID NVARCHAR(MAX));");
                if (uuids.Length > 0) sql.AppendLine($"INSERT INTO @UUIDs (UUID) SELECT UUID FROM (VALUES {uuids}) AS v(UUID);");
                // The UUIDs are matched against UUIDSAT, so the input table's UUID values must be
                // written the way gMaestraSAT stores them for the join to hit.
                sql.AppendLine("SELECT g.UUIDSAT, g.CanceladoSAT, g.FechaCancelacionSAT FROM gMaestraSAT g");
                sql.AppendLine("INNER JOIN @UUIDs u ON g.UUIDSAT = u.UUID");
                sql.AppendLine("WHERE");
                sql.AppendLine("g.RFCEmisorSAT = '" + EscapeSqlValue(rfc.Trim()) + "';");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("GetUUIDSatAndCanceladosSatCFDIEmited: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Received counterpart of GetUUIDSatAndCanceledSatCFDIEmited: receptor RFC must match and
        /// issuer RFC must differ.
        /// </summary>
        public DataTable GetUUIDSatAndCanceledSatCfdiReceived(string rfc, DataTable MetadataCanceledWS)
        {
            try
            {
                // The same VALUES list is built and inserted as in the metadata queries.
                var uuids = string.Join(",", MetadataCanceledWS.AsEnumerable().Select(row => $"('{EscapeSqlValue(row["UUID"].ToString().Trim())}')"));

                // Construir el bloque VALUES como parte de la consulta SQL
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("DECLARE @UUIDs TABLE (UUID NVARCHAR(MAX));");
                if (uuids.Length > 0) sql.AppendLine($"INSERT INTO @UUIDs (UUID) SELECT UUID FROM (VALUES {uuids}) AS v(UUID);");
                sql.AppendLine("SELECT g.UUIDSAT, g.CanceladoSAT, g.FechaCancelacionSAT FROM gMaestraSAT g");
                sql.AppendLine("INNER JOIN @UUIDs u ON g.UUIDSAT = u.UUID");
                sql.AppendLine("WHERE");
                sql.AppendLine("g.RFCReceptorSAT = '" + EscapeSqlValue(rfc.Trim()) + "' AND");
                sql.AppendLine("g.RFCEmisorSAT <> '" + EscapeSqlValue(rfc.Trim()) + "'");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("GetUUIDSatAndCanceladosSatCfdiReceived: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Loads live metadata with a non-null Monto whose FechaEmision falls on any day from
        /// InitialDate to FinalDate. It uses the builderconnection argument for both the name
        /// lookup and the query, not the instance's connection. It throws when the book's header
        /// table cannot be resolved.
        /// </summary>
        public List<CLS_MetadatoSAT_Info> GetEntityObjectByRankandproject(DateTime InitialDate, DateTime FinalDate, string builderconnection)
        {
            try
            {
                List<CLS_MetadatoSAT_Info> list = new List<CLS_MetadatoSAT_Info>();
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA mAESTRA = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA
                {
                    ConnectionString = builderconnection
                };
                string headerTableName = mAESTRA.GetHeaderTableName("gMetadatosSAT");
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // The time of day is dropped from both bounds, and the upper bound is moved
                    // one day later. With bounds D1 and D2, the filter is >= D1 at midnight and <
                    // the day after D2 at midnight, so all of D2 is included.
                    string Commandtext = string.Format("SELECT * FROM {0} WHERE {1}>='{2}' AND {1}<'{3}' AND NUM_DOC>0 AND {4} is not null", headerTableName, "FechaEmision", InitialDate.ToString("yyyy-MM-dd"), FinalDate.AddDays(1.0).ToString("yyyy-MM-dd"), "Monto");
                    DataTable dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(Commandtext, builderconnection);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // Each row goes through GetEntityObject(DataRow). A missing column or
                            // an unconvertible value therefore aborts the whole load.
                            list.Add(GetEntityObject(row));
                        }
                    }
                    return list;
                }
                // This throw is caught just below and rewrapped with the "GetEntityObjectByRank"
                // prefix, so callers see both messages joined.
                throw new Exception($"No encontré la tabla de encabezado del book [{"gMetadatosSAT"}].");
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectByRank: {ex.Message}");
            }
        }

        /// <summary>
        /// Same day-based range and filters as GetEntityObjectByRankandproject, but using the
        /// instance connection and CommandTimeOut.
        /// </summary>
        public List<CLS_MetadatoSAT_Info> GetEntityObjectByRankFechas(DateTime InitialDate, DateTime FinalDate)
        {
            try
            {
                List<CLS_MetadatoSAT_Info> Lista = new List<CLS_MetadatoSAT_Info>();
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDal = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                string HeaderName = maestraDal.GetHeaderTableName(BookName);
                if (!string.IsNullOrEmpty(this.HeaderTableName))
                {
                    string Commandtext = string.Format("SELECT * FROM {0} WHERE {1}>='{2}' AND {1}<'{3}' AND NUM_DOC>0 AND {4} is not null"
                                    , HeaderName, "FechaEmision", InitialDate.ToString("yyyy-MM-dd"), FinalDate.AddDays(1).ToString("yyyy-MM-dd"), "Monto");
                    DataTable dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(Commandtext, this.ConnectionString, this.CommandTimeOut);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        { Lista.Add(GetEntityObject(row)); }
                    }
                    return Lista;
                }
                else
                {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjectByRank: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns every column of live metadata the RFC issued that has a non-null Monto, in a
        /// second-precision range that includes both ends. The header name is resolved fresh on
        /// each call, and a blank name throws.
        /// </summary>
        public DataTable GetEmitedMetadataByDates(DateTime StartDate, DateTime EndDate, string RFC)
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDal = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                string HeaderName = maestraDal.GetHeaderTableName(BookName);
                if (string.IsNullOrWhiteSpace(HeaderName)) { throw new Exception("No se cargo el nombre del encabezado del book"); }

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT * FROM " + HeaderName + " WHERE NUM_DOC > 0 AND");
                // The "s" format gives yyyy-MM-ddTHH:mm:ss, which SQL Server reads the same way
                // whatever the session language. Fractions of a second are dropped.
                sql.AppendLine("FechaEmision >= '" + StartDate.ToString("s") + "' AND");
                // Adding one second and using < makes EndDate inclusive at second precision. An
                // EndDate of 23:59:59 becomes < 00:00:00 of the next day, so rows stamped in that
                // last second are kept.
                sql.AppendLine("FechaEmision < '" + EndDate.AddSeconds(1).ToString("s") + "' AND");
                sql.AppendLine("Monto IS NOT NULL AND");
                // The RFC is escaped but not trimmed, so padding in the argument must match the
                // stored value exactly.
                sql.AppendLine("RFCEmisor = '" + EscapeSqlValue(RFC) + "'");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("GetMetadatosByFechas: " + ex.Message);
            }
        }

        /// <summary>
        /// Received counterpart of GetEmitedMetadataByDates with the same range rules. It drops
        /// rows the company issued to itself.
        /// </summary>
        public DataTable GetReceivedMetadataByDates(DateTime StartDate, DateTime EndDate, string RFC)
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDal = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA() { ConnectionString = this.ConnectionString };
                string HeaderName = maestraDal.GetHeaderTableName(BookName);
                if (string.IsNullOrWhiteSpace(HeaderName)) { throw new Exception("No se cargo el nombre del encabezado del book"); }

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT * FROM " + HeaderName + " WHERE NUM_DOC > 0 AND");
                sql.AppendLine("FechaEmision >= '" + StartDate.ToString("s") + "' AND");
                sql.AppendLine("FechaEmision < '" + EndDate.AddSeconds(1).ToString("s") + "' AND");
                sql.AppendLine("Monto IS NOT NULL AND");
                sql.AppendLine("RfcReceptor = '" + EscapeSqlValue(RFC) + "' AND");
                sql.AppendLine("RFCEmisor <> '" + EscapeSqlValue(RFC) + "'");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex)
            {
                throw new Exception("GetMetadatosByFechas: " + ex.Message);
            }
        }

        /// <summary>
        /// Counts live metadata the RFC issued whose FechaEmision falls on the calendar day of
        /// Fecha. It fetches the rows and counts them on the client. Fecha is parsed with the
        /// current culture, and any time part it carries is dropped by the day formatting.
        /// </summary>
        public int ConteoMetadatosEmitidos(string Fecha, string RFCEmisor, string Connection)
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDal =
                    new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA() { ConnectionString = Connection };
                string HeaderName = maestraDal.GetHeaderTableName(BookName);
                DateTime Fechainicial = Convert.ToDateTime(Fecha);

                // In a .NET custom format, "/" is replaced by the current culture's date
                // separator. The yyyy/MM/dd literals therefore depend on the thread culture as
                // well as on how SQL Server reads them.
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(string.Format(" select * FROM {0} where NUM_DOC > 0 AND {1}= '{3}' and {2} >= '{4}' and {2} < '{5}'"
                   , HeaderName, "RFCEmisor", "FechaEmision", EscapeSqlValue(RFCEmisor), Fechainicial.ToString("yyyy/MM/dd"), Fechainicial.AddDays(1).ToString("yyyy/MM/dd")), Connection).Rows.Count;
            }
            catch (Exception ex)
            {
                throw new Exception("ConteoMetadatosEmitidos: " + ex.Message);
            }
        }

        /// <summary>
        /// Same one-day count for documents received by the RFC. It filters on RfcReceptor only, so
        /// self-issued documents are included in this count.
        /// </summary>
        public int ConteoMetadatosRecibidos(string Fecha, string RFCReceptor, string Connection)
        {
            try
            {
                DateTime Fechainicial = Convert.ToDateTime(Fecha);
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDal = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA() { ConnectionString = Connection };
                string HeaderName = maestraDal.GetHeaderTableName(BookName);
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(string.Format(" select * FROM {0} where NUM_DOC > 0 AND {1}= '{3}' and {2} >= '{4}' and {2} < '{5}'"
                    , HeaderName, "RfcReceptor", "FechaEmision", EscapeSqlValue(RFCReceptor), Fechainicial.ToString("yyyy/MM/dd"), Fechainicial.AddDays(1).ToString("yyyy/MM/dd")), Connection).Rows.Count;
            }
            catch (Exception ex)
            {
                throw new Exception("ConteoMetadatosEmitidos: " + ex.Message);
            }
        }
        /// <summary>
        /// Day-granular overload; same as passing specifyHours = false.
        /// </summary>
        public DataTable ConsultarEmitidosBD(DateTime FechaInicial, DateTime FechaFinal, string CompanyRFC, string Connection)
        {
            return this.ConsultarEmitidosBD(FechaInicial, FechaFinal, CompanyRFC, Connection, false);
        }
        /// <summary>
        /// Returns one row per calendar day, Fecha and Cantidad, counting live gMaestraSAT
        /// documents the company issued. Days with no documents do not appear. The Connection
        /// argument is used instead of the instance's connection.
        /// </summary>
        public DataTable ConsultarEmitidosBD(DateTime FechaInicial, DateTime FechaFinal, string CompanyRFC, string Connection, bool specifyHours)
        {
            try
            {
                // Fecha Facturación SAT podría venir con horas
                string initialDate = specifyHours ? string.Format("FechaFacturacionSAT >= '{0:yyyy-MM-dd HH:mm:ss}'", FechaInicial) : string.Format("CONVERT(DATE,FechaFacturacionSAT) >= '{0:yyyy-MM-dd}'", FechaInicial);
                // With specifyHours false, both bounds compare dates only, so any time on
                // FechaFinal's day is counted. With true, bounds are exact timestamps: a
                // FechaFinal at 10:00 excludes documents billed later that day.
                string finalDate = specifyHours ? string.Format("FechaFacturacionSAT <= '{0:yyyy-MM-dd HH:mm:ss}'", FechaFinal) : string.Format("CONVERT(DATE,FechaFacturacionSAT) <= '{0:yyyy-MM-dd}'", FechaFinal);
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.AppendLine("    CONVERT(DATE,FechaFacturacionSAT) as Fecha");
                sql.AppendLine("    ,COUNT(NUM_DOC) AS Cantidad");
                sql.AppendLine("FROM gMaestraSAT");
                sql.AppendLine("WHERE NUM_DOC > 0");
                sql.AppendLine("AND " + initialDate + " AND " + finalDate);
                // Length 36 is the hyphenated GUID form, so blank or shorter UUIDSAT values are
                // not counted.
                sql.AppendLine("AND LEN(UUIDSAT) = 36");
                // Both sides are trimmed, so stored RFCs with surrounding spaces still match.
                sql.AppendLine("AND LTRIM(RTRIM(RFCEmisorSAT)) = '" + EscapeSqlValue(CompanyRFC.Trim()) + "'");
                sql.AppendLine("GROUP BY CONVERT(DATE,FechaFacturacionSAT)");
                sql.AppendLine("ORDER BY Fecha");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), Connection, this.CommandTimeOut);
            }
            catch (Exception ex) { throw new Exception("ConsultarEmitidosBD: " + ex.Message); }
        }
        /// <summary>
        /// Day-granular overload; same as passing specifyHours = false.
        /// </summary>
        public DataTable ConsultarRecibidosBD(DateTime FechaInicial, DateTime FechaFinal, string CompanyRFC, string Connection)
        {
            return this.ConsultarRecibidosBD(FechaInicial, FechaFinal, CompanyRFC, Connection, false);
        }
        /// <summary>
        /// Received counterpart of ConsultarEmitidosBD with the same bound rules. It also drops
        /// documents issued by the company to itself.
        /// </summary>
        public DataTable ConsultarRecibidosBD(DateTime FechaInicial, DateTime FechaFinal, string CompanyRFC, string Connection, bool specifyHours)
        {
            try
            {
                // Fecha Facturación SAT podría venir con horas
                string initialDate = specifyHours ? string.Format("FechaFacturacionSAT >= '{0:yyyy-MM-dd HH:mm:ss}'", FechaInicial) : string.Format("CONVERT(DATE,FechaFacturacionSAT) >= '{0:yyyy-MM-dd}'", FechaInicial);
                string finalDate = specifyHours ? string.Format("FechaFacturacionSAT <= '{0:yyyy-MM-dd HH:mm:ss}'", FechaFinal) : string.Format("CONVERT(DATE,FechaFacturacionSAT) <= '{0:yyyy-MM-dd}'", FechaFinal);
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.AppendLine("    CONVERT(DATE,FechaFacturacionSAT) AS Fecha");
                sql.AppendLine("    ,COUNT(NUM_DOC) AS Cantidad");
                sql.AppendLine("FROM gMaestraSAT");
                sql.AppendLine("WHERE NUM_DOC > 0");
                sql.AppendLine("AND " + initialDate + " AND " + finalDate);
                sql.AppendLine("AND LEN(UUIDSAT) = 36");
                sql.AppendLine("AND LTRIM(RTRIM(RFCReceptorSAT)) = '" + EscapeSqlValue(CompanyRFC.Trim()) + "'");
                sql.AppendLine("AND LTRIM(RTRIM(RFCEmisorSAT)) <> '" + EscapeSqlValue(CompanyRFC.Trim()) + "'");
                sql.AppendLine("GROUP BY CONVERT(DATE,FechaFacturacionSAT)");
                sql.AppendLine("ORDER BY Fecha");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), Connection, this.CommandTimeOut);
            }
            catch (Exception ex) { throw new Exception("ConsultarRecibidosBD: " + ex.Message); }
        }
        /// <summary>
        /// Day-granular overload; same as passing specifyHours = false.
        /// </summary>
        public DataTable GetTableEmitidos(DateTime FechaInicial, DateTime FechaFinal, string CompanyRFC)
        {
            return this.GetTableEmitidos(FechaInicial, FechaFinal, CompanyRFC, false);
        }
        /// <summary>
        /// Per-day counts like ConsultarEmitidosBD, but read from the metadata header table by
        /// FechaEmision with the instance connection. The two results can be compared day by day
        /// because both produce Fecha and Cantidad columns.
        /// </summary>
        public DataTable GetTableEmitidos(DateTime FechaInicial, DateTime FechaFinal, string CompanyRFC, bool specifyHours)
        {
            try
            {
                // Fecha Emisión venir con horas
                string emissionField = specifyHours ? "FechaEmision" : "(Convert(date,FechaEmision))";
                string initialDate = specifyHours ? string.Format("{0:yyyy-MM-dd HH:mm:ss}", FechaInicial) : string.Format("{0:yyyy-MM-dd}", FechaInicial);
                string finalDate = specifyHours ? string.Format("{0:yyyy-MM-dd HH:mm:ss}", FechaFinal) : string.Format("{0:yyyy-MM-dd}", FechaFinal);

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.AppendLine("    CONVERT(date,FechaEmision) as Fecha,");
                sql.AppendLine("    COUNT(NUM_DOC) as Cantidad");
                sql.AppendLine("FROM " + this.HeaderTableName);
                sql.AppendLine("WHERE NUM_DOC > 0");
                sql.AppendLine("AND LTRIM(RTRIM(RFCEmisor)) = '" + EscapeSqlValue(CompanyRFC.Trim()) + "'");
                sql.AppendLine("AND " + emissionField + " BETWEEN '" + initialDate + "' AND '" + finalDate + "'");
                sql.AppendLine("AND LEN(UUID) = 36");
                sql.AppendLine("GROUP BY (Convert(date,FechaEmision))");
                sql.AppendLine("ORDER BY Fecha");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex) { throw new Exception("ConsultarEmitidosBD: " + ex.Message); }
        }
        /// <summary>
        /// Day-granular overload; same as passing specifyHours = false.
        /// </summary>
        public DataTable GetTableRecibidos(DateTime FechaInicial, DateTime FechaFinal, string CompanyRFC)
        {
            return this.GetTableRecibidos(FechaInicial, FechaFinal, CompanyRFC, false);
        }
        /// <summary>
        /// Received counterpart of GetTableEmitidos: receptor RFC must match after trimming, and
        /// issuer RFC must differ.
        /// </summary>
        public DataTable GetTableRecibidos(DateTime FechaInicial, DateTime FechaFinal, string CompanyRFC, bool specifyHours)
        {
            try
            {
                // Fecha Emisión venir con horas
                string emissionField = specifyHours ? "FechaEmision" : "(Convert(date,FechaEmision))";
                string initialDate = specifyHours ? string.Format("{0:yyyy-MM-dd HH:mm:ss}", FechaInicial) : string.Format("{0:yyyy-MM-dd}", FechaInicial);
                string finalDate = specifyHours ? string.Format("{0:yyyy-MM-dd HH:mm:ss}", FechaFinal) : string.Format("{0:yyyy-MM-dd}", FechaFinal);

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.AppendLine("    CONVERT(date,FechaEmision) as Fecha,");
                sql.AppendLine("    COUNT(NUM_DOC) as Cantidad");
                sql.AppendLine("FROM " + this.HeaderTableName);
                sql.AppendLine("WHERE NUM_DOC > 0");
                sql.AppendLine("AND LTRIM(RTRIM(RfcReceptor)) = '" + EscapeSqlValue(CompanyRFC.Trim()) + "'");
                sql.AppendLine("AND LTRIM(RTRIM(RFCEmisor)) <> '" + EscapeSqlValue(CompanyRFC.Trim()) + "'");
                sql.AppendLine("AND " + emissionField + " BETWEEN '" + initialDate + "' AND '" + finalDate + "'");
                sql.AppendLine("AND LEN(UUID) = 36");
                sql.AppendLine("GROUP BY (Convert(date,FechaEmision))");
                sql.AppendLine("ORDER BY Fecha");
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
            }
            catch (Exception ex) { throw new Exception("GetTableRecibidosBD: " + ex.Message); }
        }
        /// <summary>
        /// Returns the UUIDs of live metadata the company issued, dated inside the inclusive range,
        /// that have no live gMaestraSAT row with the same UUIDSAT billed inside the same range. A
        /// document whose gMaestraSAT billing date falls outside the window is therefore reported
        /// as missing.
        /// </summary>
        public DataTable GetMissingEmitedUUIDs(DateTime StartDate, DateTime EndDate, string CompanyRFC)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // Temp tables left from an earlier batch on the same session are dropped first, so
                // the SELECT INTO statements that follow can create them again.
                sql.AppendLine("IF (OBJECT_ID('TEMPDB.DBO.#METADATA')) IS NOT NULL");
                sql.AppendLine("	DROP TABLE #METADATA");
                sql.AppendLine("IF (OBJECT_ID('TEMPDB.DBO.#GMASTERSAT')) IS NOT NULL");
                sql.AppendLine("	DROP TABLE #MASTERSAT");
                sql.AppendLine("IF (OBJECT_ID('TEMPDB.DBO.#RESULT')) IS NOT NULL");
                sql.AppendLine("	DROP TABLE #RESULT");
                sql.AppendLine("");
                // SELECT INTO creates #METADATA with just the UUID column. Everything runs as one
                // batch on one connection, so the temp tables are visible to the later statements.
                sql.AppendLine("SELECT M.UUID INTO #METADATA FROM " + this.HeaderTableName + " M");
                sql.AppendLine(String.Format("WHERE M.{0} BETWEEN '{1:yyyy-MM-dd HH:mm:ss}' AND '{2:yyyy-MM-dd HH:mm:ss}'", "FechaEmision", StartDate, EndDate));
                sql.AppendLine("AND M.RFCEmisor = '" + EscapeSqlValue(CompanyRFC) + "' AND M.NUM_DOC > 0");
                sql.AppendLine("");
                // The master side keeps only live rows with 36-character UUIDs. The metadata side
                // keeps only live rows too, so logically deleted metadata is not reported missing.
                sql.AppendLine(string.Format("SELECT G.UUIDSAT INTO #MASTERSAT FROM gMaestraSAT G WHERE G.FECHAFACTURACIONSAT BETWEEN '{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}'", StartDate, EndDate));
                sql.AppendLine("AND G.NUM_DOC > 0 AND LEN(G.UUIDSAT) = 36 AND G.RFCEMISORSAT = '" + EscapeSqlValue(CompanyRFC) + "'");
                sql.AppendLine("");
                // The left join keeps every metadata UUID, and the IS NULL test keeps only those
                // with no match. A UUID stored twice in metadata appears twice in the result.
                sql.AppendLine("SELECT M.UUID INTO #RESULT FROM #METADATA M LEFT JOIN #MASTERSAT G ON M.UUID = G.UUIDSAT WHERE G.UUIDSAT IS NULL");
                sql.AppendLine("");
                sql.AppendLine("SELECT * FROM #RESULT");
                sql.AppendLine("");
                // The temp tables are dropped once the final SELECT has produced its result.
                sql.AppendLine("DROP TABLE #METADATA");
                sql.AppendLine("DROP TABLE #MASTERSAT");
                sql.AppendLine("DROP TABLE #RESULT");
                var dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
                return dt;
            }
            catch (Exception ex) { throw new Exception("GetMissingEmitedUUIDs: " + ex.Message); }
        }
        /// <summary>
        /// Ejecuta el SP que calcula lo que hace en SQL
        /// </summary>
        public DataTable ExecuteGetMissingCfdis(DateTime startDate, DateTime endDate, string RFC, string ConnectionString)
        {
            try
            {
                // Values travel as named parameters in a Hashtable rather than as text in the
                // statement. The method's ConnectionString parameter hides the instance property,
                // so the connection the caller passes is used.
                string cmdText = "EXEC usp_GetMissingCfdis @startDate, @endDate, @CompanyRFC";
                Hashtable parametros = new Hashtable();
                parametros.Add("@startDate", startDate);
                parametros.Add("@endDate", endDate);
                parametros.Add("@CompanyRFC", RFC);
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(cmdText, parametros, ConnectionString, 900);
            }
            catch (Exception ex)
            { throw new Exception("ExecuteGetMissingCfdis: " + ex.Message); }
        }
        /// <summary>
        /// Runs the comparison procedure with the range, the RFC and an OnlyMissing flag, and
        /// returns its result set. As in ExecuteGetMissingCfdis, the ConnectionString parameter
        /// hides the instance property.
        /// </summary>
        public DataTable ExecuteSpSatMetadataVsCfidsGmaestra(DateTime startDate, DateTime endDate, string RFC, string ConnectionString, bool OnlyMissing = false)
        {
            try
            {
                string cmdText = "EXEC usp_SatMetadataVsCfidsGmaestra @startDate, @endDate, @CompanyRFC, @OnlyMissing";
                Hashtable parametros = new Hashtable();
                parametros.Add("@startDate", startDate);
                parametros.Add("@endDate", endDate);
                parametros.Add("@CompanyRFC", RFC);
                // The bool is sent as 1 or 0 rather than as a bool value.
                parametros.Add("@OnlyMissing", OnlyMissing ? 1 : 0);
                return LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(cmdText, parametros, ConnectionString, 900);
            }
            catch (Exception ex)
            { throw new Exception("ExecuteSpSatMetadataVsCfidsGmaestra: " + ex.Message); }
        }
        /// <summary>
        /// Received counterpart of GetMissingEmitedUUIDs. Both the metadata side and the
        /// gMaestraSAT side drop documents issued by the company to itself, so only documents
        /// received from others are compared.
        /// </summary>
        public DataTable GetMissingReceivedUUIDs(DateTime StartDate, DateTime EndDate, string CompanyRFC)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("IF (OBJECT_ID('TEMPDB.DBO.#METADATA')) IS NOT NULL");
                sql.AppendLine(" DROP TABLE #METADATA");
                sql.AppendLine("IF (OBJECT_ID('TEMPDB.DBO.#GMASTERSAT')) IS NOT NULL");
                sql.AppendLine("	DROP TABLE #MASTERSAT");
                sql.AppendLine("IF (OBJECT_ID('TEMPDB.DBO.#RESULT')) IS NOT NULL");
                sql.AppendLine("	DROP TABLE #RESULT");
                sql.AppendLine("");
                sql.AppendLine("SELECT M.UUID INTO #METADATA FROM " + this.HeaderTableName + " M");
                sql.AppendLine(String.Format("WHERE M.{0} BETWEEN '{1:yyyy-MM-dd HH:mm:ss}' AND '{2:yyyy-MM-dd HH:mm:ss}'", "FechaEmision", StartDate, EndDate));
                // The metadata side filters by receptor and excludes the same issuer, mirroring
                // the RFC conditions applied to gMaestraSAT below.
                sql.AppendLine("AND M.RfcReceptor = '" + EscapeSqlValue(CompanyRFC) + "' AND M.RFCEmisor <> '" + EscapeSqlValue(CompanyRFC) + "' AND M.NUM_DOC > 0");
                sql.AppendLine("");
                sql.AppendLine(string.Format("SELECT G.UUIDSAT INTO #MASTERSAT FROM gMaestraSAT G WHERE G.FECHAFACTURACIONSAT BETWEEN '{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}'", StartDate, EndDate));
                sql.AppendLine("AND G.NUM_DOC > 0 AND LEN(G.UUIDSAT) = 36 AND G.RFCRECEPTORSAT = '" + EscapeSqlValue(CompanyRFC) + "' AND G.RFCEMISORSAT <> '" + EscapeSqlValue(CompanyRFC) + "'");
                sql.AppendLine("");
                sql.AppendLine("SELECT M.UUID INTO #RESULT FROM #METADATA M LEFT JOIN #MASTERSAT G ON M.UUID = G.UUIDSAT WHERE G.UUIDSAT IS NULL");
                sql.AppendLine("");
                sql.AppendLine("SELECT * FROM #RESULT");
                sql.AppendLine("");
                sql.AppendLine("DROP TABLE #METADATA");
                sql.AppendLine("DROP TABLE #MASTERSAT");
                sql.AppendLine("DROP TABLE #RESULT");
                var dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
                return dt;
            }
            catch (Exception ex) { throw new Exception("GetMissingReceivedUUIDs: " + ex.Message); }
        }

        /// <summary>
        /// Crea el SP para hacer BulkInsert en la table temporal y en la table de metadatos
        /// </summary>
        public void CreateSPToBulkMetadata(int ProjectID)
        {
            try
            {
                // The procedure text comes from an embedded resource. @HEADERTABLE and
                // @TEMPTABLENAME are plain text tokens replaced before execution, not SQL
                // parameters.
                string spText = Properties.Resources.SP_BulkInsertMetadata;
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA maestraDal = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                string HeaderName = maestraDal.GetHeaderTableName(BookName);
                spText = spText.Replace("@HEADERTABLE", HeaderName);
                // The temp table name carries the project id: ProjectID 7 gives
                // #TEMP_gMetadatosSAT_7.
                spText = spText.Replace("@TEMPTABLENAME", string.Format("#TEMP_{0}_{1}", BookName, ProjectID));

                // If the procedure already exists, CREATE is rewritten to ALTER, so running this
                // again replaces its body instead of failing. Replace changes every occurrence of
                // "CREATE PROCEDURE" in the script.
                if (LORVAVEX.PROCNASA.DataAccess.SqlHelper.StoreProcedureExists("SP_BulkInsertMetadata"))
                    spText = spText.Replace("CREATE PROCEDURE", "ALTER PROCEDURE");

                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(spText, ConnectionString, CommandTimeOut);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Returns UUIDSAT values of live gMaestraSAT documents the company issued that are marked
        /// CANCELADOSAT = 1, which UpdateGMaestraByUUID sets, billed inside the inclusive range.
        /// Any error is swallowed, so a failure looks the same as an empty result.
        /// </summary>
        public List<string> GetCanceledEmitedOnDb(DateTime startDate, DateTime endDate, string companyRfc)
        {
            List<string> uuids = new List<string>();
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT UUIDSAT FROM gMaestraSAT WHERE CANCELADOSAT = 1 AND");
                sql.AppendLine("RFCEMISORSAT = '" + EscapeSqlValue(companyRfc.Trim()) + "' AND FECHAFACTURACIONSAT BETWEEN");
                sql.AppendLine(string.Format("'{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}' AND", startDate, endDate));
                sql.AppendLine("LEN(UUIDSAT) = 36 AND NUM_DOC > 0");
                var dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
                foreach (DataRow item in dt.Rows)
                {
                    uuids.Add(item["UUIDSAT"].ToString());
                }
                return uuids;
            }
            catch (Exception) { return uuids; }
        }

        /// <summary>
        /// Received counterpart of GetCanceledEmitedOnDb, excluding self-issued documents. Errors
        /// are swallowed the same way.
        /// </summary>
        public List<string> GetCanceledReceivedOnDb(DateTime startDate, DateTime endDate, string companyRfc)
        {
            List<string> uuids = new List<string>();
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT UUIDSAT FROM gMaestraSAT WHERE CANCELADOSAT = 1 AND");
                sql.AppendLine("RFCRECEPTORSAT = '" + EscapeSqlValue(companyRfc.Trim()) + "' AND RFCEMISORSAT <> '" + EscapeSqlValue(companyRfc.Trim()) + "' AND");
                sql.AppendLine(string.Format("FECHAFACTURACIONSAT BETWEEN '{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}' AND", startDate, endDate));
                sql.AppendLine("LEN(UUIDSAT) = 36 AND NUM_DOC > 0");
                var dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
                foreach (DataRow item in dt.Rows)
                {
                    uuids.Add(item["UUIDSAT"].ToString());
                }
                return uuids;
            }
            catch (Exception) { return uuids; }
        }
        /// <summary>
        /// Reads the same cancellation state from the metadata side: live metadata rows the company
        /// issued with ESTATUS = 0. These can be set against GetCanceledEmitedOnDb's list to find
        /// cancellations recorded in only one table.
        /// </summary>
        public List<string> GetCanceledEmitedOnSAT(DateTime startDate, DateTime endDate, string companyRfc)
        {
            List<string> uuids = new List<string>();
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT UUID FROM " + this.HeaderTableName + " WHERE ESTATUS = 0 AND");
                sql.AppendLine("RFCEMISOR = '" + EscapeSqlValue(companyRfc.Trim()) + "' AND FECHAEMISION BETWEEN");
                sql.AppendLine(string.Format("'{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}' AND", startDate, endDate));
                sql.AppendLine("NUM_DOC > 0");
                var dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
                foreach (DataRow item in dt.Rows)
                {
                    uuids.Add(item["UUID"].ToString());
                }
                return uuids;
            }
            catch (Exception) { return uuids; }
        }
        /// <summary>
        /// Received counterpart of GetCanceledEmitedOnSAT. Errors likewise produce an empty or
        /// partial list instead of an exception.
        /// </summary>
        public List<string> GetCanceledReceivedOnSAT(DateTime startDate, DateTime endDate, string companyRfc)
        {
            List<string> uuids = new List<string>();
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT UUID FROM " + this.HeaderTableName + " WHERE ESTATUS = 0 AND");
                sql.AppendLine("RFCRECEPTOR = '" + EscapeSqlValue(companyRfc.Trim()) + "' AND RFCEMISOR <> '" + EscapeSqlValue(companyRfc.Trim()) + "' AND");
                sql.AppendLine(string.Format("FECHAEMISION BETWEEN '{0:yyyy-MM-dd HH:mm:ss}' AND '{1:yyyy-MM-dd HH:mm:ss}' AND", startDate, endDate));
                sql.AppendLine("NUM_DOC > 0");
                var dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), this.ConnectionString, this.CommandTimeOut);
                foreach (DataRow item in dt.Rows)
                {
                    uuids.Add(item["UUID"].ToString());
                }
                return uuids;
            }
            catch (Exception) { return uuids; }
        }
        #endregion

        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' SQL literal: O'Neil becomes
        /// O''Neil. Null stays null, and when C# concatenates null into the SQL text it adds
        /// nothing.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Turns a cancellation date of any shape into SQL text. Null, DBNull and the word NULL
        /// become the unquoted keyword NULL. A DateTime or parseable text becomes a quoted literal
        /// to the second. Anything else throws ArgumentException.
        /// </summary>
        private static string ToSqlDateLiteral(object value)
        {
            if (value == null || value == DBNull.Value) { return "NULL"; }
            if (value is DateTime date) { return string.Format("'{0:yyyy-MM-dd HH:mm:ss}'", date); }
            string text = value.ToString().Trim();
            // One pair of surrounding quotes is stripped first, so a value that is already quoted,
            // or a quoted 'NULL', is handled the same as the bare text.
            if (text.Length >= 2 && text.StartsWith("'") && text.EndsWith("'")) { text = text.Substring(1, text.Length - 2).Trim(); }
            if (text.Equals("NULL", StringComparison.OrdinalIgnoreCase)) { return "NULL"; }
            DateTime parsed;
            // TryParse uses the current culture, so text dates must be in that culture's format.
            // Fractions of a second are dropped by the output format.
            if (DateTime.TryParse(text, out parsed)) { return string.Format("'{0:yyyy-MM-dd HH:mm:ss}'", parsed); }
            throw new ArgumentException("La fecha de cancelación especificada no es válida.");
        }
    }
}
