/*
 * Business layer for SAT invoice metadata records. Most methods pass straight through to
 * CLS_MetadatosSAT_DAL, which also holds the connection string this class exposes. The larger
 * parts are a bulk import pipeline and the definition of the gMetadatosSAT book. ImportMetadata
 * first takes a per-project file lock and splits the incoming table into chunks of 50,000 rows.
 * For each chunk it opens a connection, builds a session temp table from the book's template
 * (CreateBookTemp), bulk copies the rows after normalizing cancellation dates (InsertTable), and
 * runs SP_BulkInsertMetadata on that same connection. GetTemplateFieldCollection sets the 'E'
 * section marks and upper-case type names that CreateBookTemp later matches, and methods taking an
 * InvoiceType send Emited to the emitted query and any other value to the received one.
 */
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.SATWSProcess;
using CFDI.Draberex.Core.Global;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;

namespace CFDI.Draberex.Core.BusinessLayer.SATWSProcess
{
    /// <summary>
    /// An instance owns one DAL and at most one open lock handle in fileStream, so overlapping
    /// ImportMetadata calls on the same instance would share that field.
    /// </summary>
    public class CLS_MetadatosSAT_BAL
    {
        #region Atributtes
        /// <summary>
        /// Used as the book lookup key, as part of the temp table name and as the book and template
        /// name in GetBookStructure; the stored procedure call passes the literal 'gMetadatosSAT'
        /// instead of this constant, so the two must stay equal.
        /// </summary>
        public const string BookName = "gMetadatosSAT";
        DataLayer.SATWSProcess.CLS_MetadatosSAT_DAL MetadatosSATDAL;
        /// <summary>
        /// Folder under the machine-wide application data folder that holds one
        /// "&lt;projectId&gt;.lock" file per project being imported, so every process using this
        /// path sees the same locks.
        /// </summary>
        private readonly string CONTROL_FILE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Consoft", "AuditaNET", "Importaciones", "Metadatos");
        /// <summary>
        /// Handle opened by LockImportation and disposed by UnlockImportation; while it is open,
        /// other importers of the same project keep retrying.
        /// </summary>
        private FileStream fileStream;
        #endregion

        #region Properties
        //Atributtes
        private const string TemplateVersion = "1.0.0.4";

        public string ConnectionString
        {
            // There is no backing field: reads and writes go to the DAL, so the property only
            // works once the constructor has created MetadatosSATDAL.
            get { return MetadatosSATDAL.ConnectionString; }
            set { MetadatosSATDAL.ConnectionString = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public CLS_MetadatosSAT_BAL(string ConnectionString = "")
        {
            // With no connection string, the DAL is built with an empty one and whatever
            // connection string it then reports is written back through the property; otherwise
            // the given string goes to the DAL as is.
            if (String.IsNullOrWhiteSpace(ConnectionString))
            {
                this.MetadatosSATDAL = new DataLayer.SATWSProcess.CLS_MetadatosSAT_DAL("");
                this.ConnectionString = this.MetadatosSATDAL.ConnectionString;
            }
            else
            {
                this.MetadatosSATDAL = new DataLayer.SATWSProcess.CLS_MetadatosSAT_DAL(ConnectionString);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Obtiene un metdato de sat a partir de la Clave
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public CLS_MetadatoSAT_Info GetEntityObject(int Id)
        {
            try
            {
                var entity = MetadatosSATDAL.GetEntityObject(Id);
                // A found record must have a positive Id; a null entity, or one whose Id is 0 or
                // negative, is reported as null.
                return entity != null && entity.Id > 0 ? entity : null;
            }
            catch (Exception ex)
            {
                // DAL failures are rethrown as a plain Exception that carries only the original
                // message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Obtiene la entidad a partir de un DataRow
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public CLS_MetadatoSAT_Info GetEntityObject(DataRow row)
        {
            try
            {
                return MetadatosSATDAL.GetEntityObject(row);
            }
            catch (Exception ex)
            {
                // The prefix marks that the failure came from turning a DataRow into an entity.
                throw new Exception("BuildMetadatoSatInfo: " + ex.Message);
            }
        }

        /// <summary>
        /// Inserta o actualiza una entidad MetadatoSAT
        /// </summary>
        /// <param name="MetadatosSATInfo"></param>
        /// <returns>Si Existe un id regresara un registro</returns>
        public int Save(CLS_MetadatoSAT_Info MetadatosSATInfo)
        {
            try
            {

                if (MetadatosSATInfo != null)
                {
                    // Id 0 means a new record and goes to Insert; any other Id, negative ones
                    // included, goes to Update. The DAL's return value is passed back, and a null
                    // entity falls through to return 0.
                    if (MetadatosSATInfo.Id == 0)
                    {
                        return MetadatosSATDAL.Insert(MetadatosSATInfo);
                    }
                    else
                    {
                        return MetadatosSATDAL.Update(MetadatosSATInfo);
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
        /// Elimina un registro de la tabla CLS_MetadatoSAT
        /// </summary>
        /// <param name="Id">Recibe el id a eliminar</param>
        /// <returns></returns>
        public int Delete(int Id)
        {
            // No try/catch here, so DAL exceptions reach the caller unchanged.
            return MetadatosSATDAL.Delete(Id);
        }

        /// <summary>
        /// Carga la metadata a tablas temporales dividiendo las cargas por 50000 metadatos
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ProjectId"></param>
        public void ImportMetadata(DataTable data, int ProjectId)
        {
            // Blocks until this project's lock file can be opened, retrying without limit, so only
            // one import per project runs at a time on the machine.
            LockImportation(ProjectId);
            try
            {
                // Example: 120,000 rows give three chunks of 50,000, 50,000 and 20,000 rows, each
                // processed with its own connection.
                DataSet MetadataDivided = SplitMetadataDataTable(data, 50000);
                if (MetadataDivided != null && MetadataDivided.Tables.Count > 0)
                {
                    foreach (DataTable item in MetadataDivided.Tables)
                    {
                        // A "#" temp table belongs to the session that created it, so each chunk
                        // opens its own connection and can create the same table name again.
                        SqlConnection connection = new SqlConnection(ConnectionString);
                        if (connection != null)
                        {
                            connection.Open();
                        }

                        // Example: ProjectId 7 gives "#TEMP_gMetadatosSAT_7"; the name repeats for
                        // every chunk of the same project.
                        string TableNameTemp = $"#TEMP_" + BookName + "_" + ProjectId;

                        // An empty result means no data column matched the template, and the whole
                        // import stops; chunks already handled have been sent to the procedure.
                        if (string.IsNullOrWhiteSpace(CreateBookTemp(BookName, TableNameTemp, ref connection, item)))
                        {
                            throw new Exception("FIELDS NO ENCONTRADOS");
                        }

                        // A non-empty return is the SqlBulkCopy error message; it is thrown and
                        // reaches the catch below.
                        string ReturnTemp = InsertTable(item, TableNameTemp, ref connection);

                        if (!string.IsNullOrWhiteSpace(ReturnTemp))
                        {
                            throw new Exception(ReturnTemp);
                        }

                        DataTable _result = new DataTable();
                        // The procedure runs on the same connection, inside the session that can
                        // see the temp table, with a 9999-second timeout and the current user's
                        // initials or an empty string.
                        using (SqlCommand command = new SqlCommand("EXEC [dbo].[SP_BulkInsertMetadata] @Iniciales, 'gMetadatosSAT'", connection) { CommandTimeout = 9999 })
                        {
                            command.Parameters.AddWithValue("@Iniciales", GLOBAL.gUsuario.Iniciales ?? string.Empty);
                            using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                            {
                                adapter.Fill(_result);
                            }
                        }
                        // A non-blank ERRORMESSAGE in the first result row is only logged to the
                        // project's log; the loop goes on with the next chunk.
                        if (_result.Rows.Count > 0)
                        {
                            if (!String.IsNullOrWhiteSpace(_result.Rows[0]["ERRORMESSAGE"].ToString()))
                            {
                                Global.Funciones.Log($"SP_BulkInsertToTables: {_result.Rows[0]["ERRORMESSAGE"]}", $"DescargarMetadatos_{ProjectId}");
                            }
                        }

                        if (connection != null)
                        {
                            connection.Close();
                        }

                        connection?.Dispose();
                        // Clearing and disposing the chunk lets its rows be released before the
                        // next chunk is built.
                        item?.Rows?.Clear();
                        item?.Dispose();
                    }
                }
                MetadataDivided?.Dispose();
            }
            catch (Exception ex)
            {
                // Every failure is logged under "DescargarMetadatos_<ProjectId>" and rethrown with
                // the "ImportMetadata:" prefix; the finally block releases the lock in both cases.
                Global.Funciones.Log($"ERROR: {ex.Message}", $"DescargarMetadatos_{ProjectId}");
                throw new Exception($"ImportMetadata: {ex.Message}");
            }
            finally
            {
                UnlockImportation(ProjectId);
            }
        }

        /// <summary>
        /// Rewrites FechaCancelacion in place, then bulk copies twelve named columns. Returns an
        /// empty string on success or the copy error's message. A null table or an empty
        /// destination returns an empty string without copying, which callers treat as success.
        /// </summary>
        public string InsertTable(DataTable dt, string DestinationTable, ref SqlConnection connection)
        {
            if (dt == null) return string.Empty;
            if (string.IsNullOrEmpty(DestinationTable)) return string.Empty;

            foreach (DataRow row in dt.Rows)
            {
                // Every row must have a FechaCancelacion column; the DataRow indexer throws
                // ArgumentException when it is missing.
                string _FechaCancelacion = row["FechaCancelacion"].ToString();
                if (!String.IsNullOrWhiteSpace(_FechaCancelacion))
                {
                    try
                    {
                        // Parsing uses the current culture; text that does not parse throws
                        // FormatException, which is rethrown and ends the import. A valid date
                        // becomes "yyyy-MM-dd HH:mm:ss" text, and one before 1900, such as
                        // DateTime.MinValue (year 1), becomes null.
                        DateTime _Date = Convert.ToDateTime(_FechaCancelacion);
                        row["FechaCancelacion"] = _Date.ToString("yyyy-MM-dd HH:mm:ss");
                        if (_Date.Year < 1900)
                        {
                            row["FechaCancelacion"] = DBNull.Value;
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    // Blank or whitespace cancellation dates are stored as DBNull rather than
                    // empty text.
                    row["FechaCancelacion"] = DBNull.Value;
                }
            }

            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection))
            {
                try
                {
                    // Mappings are by name on both sides: the source table needs all twelve
                    // columns and the destination needs the same names. A column that
                    // CreateBookTemp left out makes WriteToServer fail, and that message is
                    // returned.
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("UUID", "UUID"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("RFCEmisor", "RFCEmisor"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("NombreEmisor", "NombreEmisor"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("RfcReceptor", "RfcReceptor"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("NombreReceptor", "NombreReceptor"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("RfcPac", "RfcPac"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("FechaEmision", "FechaEmision"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("FechaCertificacionSat", "FechaCertificacionSat"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Monto", "Monto"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("EfectoComprobante", "EfectoComprobante"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("Estatus", "Estatus"));
                    bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("FechaCancelacion", "FechaCancelacion"));

                    // The timeout is 28,000 seconds, so very large chunks can keep the connection
                    // busy for hours.
                    bulkCopy.BulkCopyTimeout = 28000;
                    bulkCopy.DestinationTableName = DestinationTable;
                    bulkCopy.WriteToServer(dt);
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// En esta función se crea la Tabla que Recibira los datos de Sat
        /// </summary>
        /// <param name="BookName">Nombre del libro</param>
        /// <param name="TableNameTemp">Nombre de la tabla temporal</param>
        /// <param name="connection">Conexión</param>
        /// <param name="data"> Datos a importar</param>
        public string CreateBookTemp(string BookName, string TableNameTemp, ref SqlConnection connection, DataTable data)
        {
            // Loads the book by name and its template, maps each data column that is a section 'E'
            // template field to a SQL column type, creates the temp table with a UUID index, and
            // returns the comma-joined field names.
            List<string> Querys = new List<string>();
            List<string> FieldNames = new List<string>();
            var _CLS_BookInfo = new CLS_Book() { ConnectionString = this.ConnectionString }.GetBook(BookName);
            CLS_Template template = new CLS_Template(_CLS_BookInfo.TemplateId, ConnectionString);
            template.ConnectionString = ConnectionString;

            if (template == null)
            {
                return string.Empty;
            }

            foreach (DataColumn column in data.Columns)
            {
                // Data columns unknown to the template, or not in section 'E', are left out of the
                // temp table.
                if (template.Fields.Contains(column.ColumnName))
                {
                    CLS_Template_Fields CLS_Template_Fields = template.Fields.GetField(column.ColumnName, 'E');
                    if (CLS_Template_Fields != null)
                    {
                        FieldNames.Add(CLS_Template_Fields.FieldName);
                        switch (CLS_Template_Fields.FieldType.ToUpper())
                        {
                            case "TEXTO":
                            case "CLAVE":
                            case "ARCHIVO":
                                // A hyphenated GUID in text form is 36 characters. The primary key
                                // makes a UUID repeated within one chunk fail the bulk copy, which
                                // then stops the import.
                                if (CLS_Template_Fields.FieldName == "UUID")
                                {
                                    Querys.Add(string.Format("{0} {1}({2}) PRIMARY KEY", CLS_Template_Fields.FieldName, "nvarchar", 36));
                                }
                                else
                                {
                                    // Every other text, key or file field becomes nvarchar(256),
                                    // whatever length the template field declares.
                                    Querys.Add(string.Format("{0} {1}({2})", CLS_Template_Fields.FieldName, "nvarchar", 256));
                                }
                                break;
                            case "NUMERO":
                                Querys.Add(string.Format("{0} {1}", CLS_Template_Fields.FieldName, "float"));
                                break;
                            case "FECHA":
                                Querys.Add(string.Format("{0} {1}", CLS_Template_Fields.FieldName, "datetime"));
                                break;
                            case "SINO":
                                Querys.Add(string.Format("{0} {1}", CLS_Template_Fields.FieldName, "bit"));
                                break;
                            // An unrecognized type creates no column, but its name was already
                            // added to FieldNames, so the returned list can name a column the
                            // table lacks.
                            default:
                                break;
                        }
                    }
                }
            }

            // The index name drops the "#": "#TEMP_gMetadatosSAT_7" gives
            // "idx_TEMP_gMetadatosSAT_7_UUID". The index statement needs a UUID column, so data
            // without one fails here.
            SqlHelper.ExecuteNonQuery($"CREATE TABLE [dbo].[{TableNameTemp}] ({string.Join(",", Querys)});", connection, null);
            SqlHelper.ExecuteNonQuery($"CREATE INDEX idx_{TableNameTemp.Replace("#", string.Empty)}_UUID ON {TableNameTemp} ([UUID])", connection, null);
            // Example return: "UUID,RFCEmisor,NombreEmisor"; ImportMetadata only checks whether it
            // is empty.
            return string.Join(",", FieldNames);
        }

        /// <summary>
        /// Obtiene la metadata del sat y las compara con las importaciones de facturación (Genera UUID's consecutivos a los que si existen)
        /// </summary>
        /// <param name="StartingDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="connectionString"></param>
        /// <param name="OnlyMissing"></param>
        /// <returns></returns>
        public DataTable GetSatMetadataVsCfidsGmaestra(DateTime StartingDate, DateTime EndDate, string connectionString, bool OnlyMissing = false)
        {
            try
            {
                // A reversed range is rejected before any database call.
                if (StartingDate > EndDate)
                {
                    throw new Exception("La Fecha Inicial no puede ser mayor a la Fecha Final");
                }

                // The company record read through the given connection supplies the RFC to compare
                // against; without it the call fails.
                CLS_CompaniaInfo _CLS_CompaniaInfo = new CLS_CompaniaBAL() { ConnectionString = connectionString }.GetCompaniaInfo();
                if (_CLS_CompaniaInfo == null)
                {
                    throw new Exception("No se ha configurado los datos de la empresa");
                }

                if (EndDate > DateTime.Today)
                {
                    // An end date after today is cut to 23:59:59 of today (Today plus one day
                    // minus one second), so the range never reaches future days.
                    EndDate = DateTime.Today.AddDays(1).AddSeconds(-1);
                }

                return MetadatosSATDAL.ExecuteSpSatMetadataVsCfidsGmaestra(StartingDate, EndDate, _CLS_CompaniaInfo.Rfc,
                    connectionString, OnlyMissing);
            }
            catch (Exception ex)
            {
                // Any failure, including the validation errors above, comes back with the
                // "GetLightweightMetadata:" prefix.
                throw new Exception("GetLightweightMetadata: " + ex.Message);
            }
        }

        /// <summary>
        /// Consulta en la base de datos los Metadatos Emitidos
        /// </summary>
        /// <param name="FechaInicial"></param>
        /// <param name="FechaFinal"></param>
        /// <param name="RFC"></param>
        /// <param name="BuilderConneccion"></param>
        /// <returns></returns>
        public DataTable ConsultarEmitidosBD(DateTime FechaInicial, DateTime FechaFinal, string RFC, string BuilderConneccion) => MetadatosSATDAL.ConsultarEmitidosBD(FechaInicial, FechaFinal, RFC, BuilderConneccion, false);

        /// <summary>
        /// The four-argument overloads of these queries pass specifyHours as false.
        /// </summary>
        public DataTable ConsultarEmitidosBD(DateTime FechaInicial, DateTime FechaFinal, string RFC, string BuilderConneccion, bool specifyHours) => MetadatosSATDAL.ConsultarEmitidosBD(FechaInicial, FechaFinal, RFC, BuilderConneccion, specifyHours);
        public DataTable ConsultarRecibidosBD(DateTime FechaInicial, DateTime FechaFinal, string RFC, string BuilderConneccion) => MetadatosSATDAL.ConsultarRecibidosBD(FechaInicial, FechaFinal, RFC, BuilderConneccion, false);
        public DataTable ConsultarRecibidosBD(DateTime FechaInicial, DateTime FechaFinal, string RFC, string BuilderConneccion, bool specifyHours) => MetadatosSATDAL.ConsultarRecibidosBD(FechaInicial, FechaFinal, RFC, BuilderConneccion, specifyHours);

        public List<CLS_MetadatoSAT_Info> GetEntityObjectByRankandProject(DateTime InitialDate, DateTime FinalDate, string builderconnection)
        {
            try
            {
                // DAL failures are wrapped with the "GetEntityObjectByRank:" prefix; the next
                // method uses the same prefix.
                return MetadatosSATDAL.GetEntityObjectByRankandproject(InitialDate, FinalDate, builderconnection);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectByRank: {ex.Message}");
            }
        }

        public List<CLS_MetadatoSAT_Info> GetEntityObjectByRankFechas(DateTime InitialDate, DateTime FinalDate)
        {
            try
            {
                return MetadatosSATDAL.GetEntityObjectByRankFechas(InitialDate, FinalDate);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObjectByRank: {ex.Message}");
            }
        }

        public DataTable GetEmitedMetadataByDates(DateTime FechaInicial, DateTime FechaFinal, string RFC) => MetadatosSATDAL.GetEmitedMetadataByDates(FechaInicial, FechaFinal, RFC);

        public DataTable GetReceivedMetadataByDate(DateTime FechaInicial, DateTime FechaFinal, string RFC) => MetadatosSATDAL.GetReceivedMetadataByDates(FechaInicial, FechaFinal, RFC);

        public int ConteoMetadatosEmitidos(string FechaEmision, string RFCEmitido, string Connection)
        {
            try
            {
                // The date and RFC arrive as strings and go to the DAL untouched; failures carry a
                // "ConteoMetadatosEmitidos:" prefix.
                return MetadatosSATDAL.ConteoMetadatosEmitidos(FechaEmision, RFCEmitido, Connection);
            }
            catch (Exception ex)
            {
                throw new Exception("ConteoMetadatosEmitidos: " + ex.Message);
            }
        }

        public int ConteoMetadatosRecibidos(string FechaEmision, string RFCEmitido, string Connection)
        {
            try
            {
                return MetadatosSATDAL.ConteoMetadatosRecibidos(FechaEmision, RFCEmitido, Connection);
            }
            catch (Exception ex)
            {
                throw new Exception("ConteoMetadatosEmitidos: " + ex.Message);
            }
        }

        public DateTime GetFirstInvoice()
        {
            return MetadatosSATDAL.GetFirstInvoice();
        }

        public bool ExistUUID(string UUID) => MetadatosSATDAL.ExistUUID(UUID);
        public bool ExistUUIDInMetadatos(string UUID) => MetadatosSATDAL.ExistUUIDInMetadatos(UUID);

        public bool CreateIndexgMetadatosSAT() => MetadatosSATDAL.CreateIndexgMetadatosSAT();

        public DataTable GetUUIDSatAndCanceledSatCFDI(InvoiceType invoice, string rfc, DataTable MetadataCanceledWS)
        {
            // Only InvoiceType.Emited selects the emitted query; every other value uses the
            // received one.
            if (invoice == InvoiceType.Emited)
            {
                return MetadatosSATDAL.GetUUIDSatAndCanceledSatCFDIEmited(rfc, MetadataCanceledWS);
            }
            else
            {
                return MetadatosSATDAL.GetUUIDSatAndCanceledSatCfdiReceived(rfc, MetadataCanceledWS);
            }
        }

        public DataTable GetUUIDAndStatusMetadata(InvoiceType invoice, DateTime initialDate, DateTime finalDate, string rfc, DataTable MetadataCanceled)
        {
            // Same rule: Emited goes to the emitted query and every other value to the received
            // one.
            if (invoice == InvoiceType.Emited)
            {
                return MetadatosSATDAL.GetUUIDAndStatusMetadataEmited(initialDate, finalDate, rfc, MetadataCanceled);
            }
            else
            {
                return MetadatosSATDAL.GetUUIDAndStatusMetadataReceived(initialDate, finalDate, rfc, MetadataCanceled);
            }
        }

        public int UpdateGMaestraByUUID(string uuid, String lastUser, Object cancellationDate)
        {
            // cancellationDate is typed object and is handed to the DAL without any check or
            // conversion here.
            return MetadatosSATDAL.UpdateGMaestraByUUID(uuid, lastUser, cancellationDate);
        }

        public int UpdateMetadataByUUID(string uuid, String lastUser, Object cancellationDate)
        {
            return MetadatosSATDAL.UpdateMetadataByUUID(uuid, lastUser, cancellationDate);
        }

        /// <summary>
        /// Obtiene las diferencias entre las CFDIS emitidas o recibidas del SAT y lo que se tiene importado en el sistema
        /// </summary>
        /// <param name="StartingDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public DataTable GetMissingCfdis(DateTime StartingDate, DateTime EndDate, string connectionString)
        {
            try
            {
                // The company is read through the given connection string, not this instance's,
                // and its RFC decides whose CFDIs are compared.
                var companyBal = new CLS_CompaniaBAL() { ConnectionString = connectionString };
                var company = companyBal.GetCompaniaInfo();

                return MetadatosSATDAL.ExecuteGetMissingCfdis(StartingDate, EndDate, company.Rfc, connectionString);
            }
            catch (Exception ex)
            {
                // Failures, including a missing company record, are wrapped with the
                // "ExecuteGetMissingCfdis:" prefix.
                throw new Exception("ExecuteGetMissingCfdis: " + ex.Message);
            }
        }

        public DataTable GetTableEmitidos(DateTime fechaInicial, DateTime fechaFinal, string rfc) => MetadatosSATDAL.GetTableEmitidos(fechaInicial, fechaFinal, rfc, false);
        /// <summary>
        /// The three-argument forms of these table queries pass specifyHours as false.
        /// </summary>
        public DataTable GetTableEmitidos(DateTime fechaInicial, DateTime fechaFinal, string rfc, bool specifyHours) => MetadatosSATDAL.GetTableEmitidos(fechaInicial, fechaFinal, rfc, specifyHours);

        public DataTable GetTableRecibidos(DateTime fechaInicial, DateTime fechaFinal, string rfc) => MetadatosSATDAL.GetTableRecibidos(fechaInicial, fechaFinal, rfc, false);
        public DataTable GetTableRecibidos(DateTime fechaInicial, DateTime fechaFinal, string rfc, bool specifyHours) => MetadatosSATDAL.GetTableRecibidos(fechaInicial, fechaFinal, rfc, specifyHours);

        /// <summary>
        /// Holds one day's counts from the SAT and from the database for emitted and received
        /// documents, plus three flags of type TiposComprobante. A new instance starts with every
        /// count at zero and every flag at Ninguno.
        /// </summary>
        public class Diario
        {
            public Diario(DateTime Fecha)
            {
                this.Fecha = Fecha;
                this.CantidadEmitidosSAT = 0;
                this.CantidadRecibidoSAT = 0;
                this.CantidadEmitidosBD = 0;
                this.CantidadRecibidosBD = 0;

                this.AnalisisExecutado = TiposComprobante.Ninguno;
                this.Actualizado = TiposComprobante.Ninguno;
                this.MasQuinientos = TiposComprobante.Ninguno;
            }

            public DateTime Fecha { get; set; }
            public int CantidadEmitidosSAT { get; set; }
            public int CantidadRecibidoSAT { get; set; }
            public int CantidadEmitidosBD { get; set; }
            public int CantidadRecibidosBD { get; set; }

            public TiposComprobante AnalisisExecutado { get; set; }
            public TiposComprobante Actualizado { get; set; }
            public TiposComprobante MasQuinientos { get; set; }

            public enum TiposComprobante
            {
                Ninguno,
                Emitidos,
                Recibidos,
                Ambos
            }
        }

        public DataTable GetMissingEmitedUUIDs(DateTime StartDate, DateTime EndDate, string CompanyRFC) => MetadatosSATDAL.GetMissingEmitedUUIDs(StartDate, EndDate, CompanyRFC);
        public DataTable GetMissingReceivedUUIDs(DateTime StartDate, DateTime EndDate, string CompanyRFC) => MetadatosSATDAL.GetMissingReceivedUUIDs(StartDate, EndDate, CompanyRFC);

        public void CreateSPToBulkMetadata(int ProjectID) => MetadatosSATDAL.CreateSPToBulkMetadata(ProjectID);
        #endregion

        public List<string> GetCanceledOnDb(DateTime startDate, DateTime endDate, InvoiceType invoiceType, string companyRfc)
        {
            // Emited reads the emitted cancellations and any other value the received ones.
            if (invoiceType == InvoiceType.Emited)
            {
                return MetadatosSATDAL.GetCanceledEmitedOnDb(startDate, endDate, companyRfc);
            }
            else
            {
                return MetadatosSATDAL.GetCanceledReceivedOnDb(startDate, endDate, companyRfc);
            }
        }
        /// <summary>
        /// Loops until it holds the lock. Each try waits a random 0 to 5 seconds, creates the
        /// folder and an empty lock file if needed, then opens the file. Any exception waits 10
        /// seconds and retries.
        /// </summary>
        private void LockImportation(int projectId)
        {
            while (true)
            {
                try
                {
                    string fileName = Path.Combine(CONTROL_FILE_PATH, $"{projectId}.lock");
                    // The random delay spreads out importers that start at the same moment.
                    System.Threading.Thread.Sleep(new Random().Next(5000));

                    string dirName = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }

                    if (!File.Exists(fileName))
                    {
                        File.Create(fileName).Dispose();
                    }

                    // Read access shared only for writing means another opener asking for read
                    // access is refused with an IOException while this handle is open. That
                    // exception sends it to the 10-second retry.
                    fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Write);
                    break;
                }
                catch (Exception)
                {
                    Thread.Sleep(10000);
                }
            }
        }
        /// <summary>
        /// Disposes the handle and deletes the lock file; if the file no longer exists it returns
        /// at once without touching fileStream.
        /// </summary>
        private void UnlockImportation(int projectId)
        {
            try
            {
                string fileName = Path.Combine(CONTROL_FILE_PATH, $"{projectId}.lock");

                if (!File.Exists(fileName))
                {
                    return;
                }
                // The handle is closed before deleting because it was opened without delete
                // sharing, so File.Delete would fail while it is open.
                fileStream?.Dispose();
                File.Delete(fileName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the rows into tables of at most rowsPerDataTable rows, named Split1, Split2 and
        /// so on. An empty table or a non-positive size gives an empty DataSet, and ImportMetadata
        /// then only locks and unlocks. A null table is rethrown with the "SplitMetadataDataTable:"
        /// prefix.
        /// </summary>
        private DataSet SplitMetadataDataTable(DataTable metadata, int rowsPerDataTable)
        {
            try
            {
                DataSet dsSegmentedData = new DataSet("MetadataDivisions");
                if (metadata.Rows.Count > 0 && rowsPerDataTable > 0)
                {
                    // Integer division, then any non-zero IEEERemainder, positive or negative,
                    // adds one table. 120,000 rows give 2 + 1 = 3 tables; 100,000 rows give
                    // exactly 2.
                    double tablesDataSate = metadata.Rows.Count / rowsPerDataTable;
                    double moddedTablesDataSate = Math.IEEERemainder(metadata.Rows.Count, rowsPerDataTable);
                    int totalDataTable = Convert.ToInt32(tablesDataSate) + (moddedTablesDataSate == 0 ? 0 : 1);

                    var AsEnumerable = metadata.AsEnumerable();
                    for (int i = 0; i < totalDataTable; i++)
                    {
                        int rowsToSkipp = i * rowsPerDataTable;
                        // Each table keeps the source schema through CopyToDataTable and takes the
                        // next block of rows in order.
                        DataTable dtInformacion = AsEnumerable.Skip(rowsToSkipp).Take(rowsPerDataTable).CopyToDataTable();
                        dtInformacion.TableName = $"Split{i + 1}";
                        if (dtInformacion.Rows.Count > 0)
                        {
                            dsSegmentedData.Tables.Add(dtInformacion);
                        }
                    }
                }

                return dsSegmentedData;
            }
            catch (Exception exc)
            {
                throw new Exception("SplitMetadataDataTable: " + exc.Message, exc);
            }
        }

        /// <summary>
        /// Obtiene una estructura de libro definida con datos predeterminado, listo para ser cargado a la base de datos
        /// </summary>
        /// <param name="AssemblyName">Nombre de la aplicación.</param>
        /// <returns>Objeto de la clase CLS_BookStructure que representa la estructura del libro definida programáticamente.</returns>
        public static CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Builds the book entirely in memory, with no database call. The header table is
            // gMetadatosSAT and the detail table is gMetadatosSATDET, and the template is named
            // after the book and stamped with TemplateVersion.
            try
            {
                CLS_BookInfo BookInfo = new CLS_BookInfo()
                {
                    Name = BookName,
                    Description = BookName,
                    HeaderTableName = BookName,
                    DetailTableName = "gMetadatosSATDET",
                    IsForModule = true
                };

                CLS_Template Template = new CLS_Template(BookName)
                {
                    Description = BookName,
                    Fields = GetTemplateFieldCollection(),
                    Version = TemplateVersion
                };

                CLS_BookStructure BookStructure = new CLS_BookStructure(AssemblyName, BookInfo, BookName, Template);
                return BookStructure;
            }
            catch (Exception ex)
            {
                throw new Exception($"GetBookStructure:  {ex.Message}");
            }
        }

        /// <summary>
        /// Crea una colección de campos de plantilla a partir de una lista de cadenas
        /// que representan la configuración de cada campo.
        /// </summary>
        /// <returns>Colección de campos de plantilla creada a partir de la lista de cadenas.</returns>
        private static CLS_Template_Field_Collection GetTemplateFieldCollection()
        {
            // Turns each descriptor string into one template field, assigning tab order, type,
            // width, length, flags and section.
            CLS_Template_Field_Collection TemplateFieldCollection = new CLS_Template_Field_Collection();

            // Each entry has fourteen comma-separated parts: X, Y, field name, description, type,
            // length, mandatory, base field, hidden, multiline, read-only, email, default value
            // and section letter. Because of this, no part may contain a comma.
            List<string> Fields = new List<string>() {
            "14,15,UUID,UUID,Texto,50,No,0,No,No,No,No, ,E",
            "14,38,RFCEmisor,RFCEmisor,Texto,50,No,0,No,No,No,No, ,E",
            "268,40,NombreEmisor,NombreEmisor,Texto,500,No,0,No,No,No,No, ,E",
            "14,62,RfcReceptor,RfcReceptor,Texto,50,No,0,No,No,No,No, ,E",
            "269,62,NombreReceptor,NombreReceptor,Texto,500,No,0,No,No,No,No, ,E",
            "12,94,RfcPac,RfcPac,Texto,50,No,0,No,No,No,No, ,E",
            "4,155,FechaCertificacionSat,FechaCertificacionSat,Fecha,50,No,0,No,No,No,No, ,E",
            "10,130,FechaEmision,FechaEmision,Fecha,50,No,0,No,No,No,No, ,E",
            "11,208,Monto,Monto,Numero,50,No,0,No,No,No,No, ,E",
            "11,233,EfectoComprobante,EfectoComprobante,Texto,50,No,0,No,No,No,No, ,E",
            "13,259,Estatus,Estatus,Texto,50,No,0,No,No,No,No, ,E",
            "12,285,FechaCancelacion,FechaCancelacion,Fecha,50,No,0,No,No,No,No, ,E"

        };

            int index = 0;
            int tabSize = 5;

            foreach (string itemFields in Fields)
            {
                CLS_Template_Fields Template_Field = new CLS_Template_Fields();
                string[] Attributes = itemFields.Split(',');
                // The index grows before it is used, so the twelve fields get tab indexes 5, 10,
                // ... 60.
                index = index + tabSize;


                Template_Field.Coord_X = Convert.ToInt32(Attributes[0]);
                Template_Field.Coord_Y = Convert.ToInt32(Attributes[1]);
                Template_Field.TabIndex = index;
                Template_Field.FieldName = Attributes[2];
                Template_Field.Description = Attributes[3];

                // Type names are matched exactly and stored in upper case, which CreateBookTemp
                // compares against; an unknown type leaves FieldType unset. Numero also clears
                // Letter.
                switch (Attributes[4])
                {
                    case "Texto":
                        Template_Field.FieldType = "TEXTO";
                        break;
                    case "Clave":
                        Template_Field.FieldType = "CLAVE";
                        break;
                    case "Numero":
                        Template_Field.FieldType = "NUMERO";
                        Template_Field.Letter = "";
                        break;
                    case "Fecha":
                        Template_Field.FieldType = "FECHA";
                        break;
                    case "Archivo":
                        Template_Field.FieldType = "ARCHIVO";
                        break;
                    case "SINO":
                        Template_Field.FieldType = "SINO";
                        break;
                }

                //Width
                Template_Field.Width = (Convert.ToInt32(Attributes[5]) > 112) ? ((Convert.ToInt32(Attributes[5]) > 500) ? 500 : Convert.ToInt32(Attributes[5])) : 112;
                //Largo
                if (Attributes[5] != "0")
                {
                    Template_Field.Length = Convert.ToInt32(Attributes[5]);
                }

                // Only the exact text "Si" turns a flag on; every entry here uses "No", so all
                // these flags stay false.
                Template_Field.isMandatory = Attributes[6] == "Si";
                if (Attributes[7] != "0")
                {
                    Template_Field.BaseField = Convert.ToInt32(Attributes[7]);
                }

                Template_Field.Hide = Attributes[8] == "Si";
                Template_Field.MultiLine = Attributes[9] == "Si";
                Template_Field.Read_Only = Attributes[10] == "Si";

                Template_Field.IsEmail = Attributes[11] == "Si";

                //Default Value
                Template_Field.DefaultValue = Attributes[12];

                //Tipo
                switch (Attributes[13])
                {
                    case "E":
                        Template_Field.SectionType = 'E';
                        Template_Field.ActualizaChecka = true;
                        break;
                    case "D":
                        Template_Field.SectionType = 'D';
                        Template_Field.ActualizaChecka = true;
                        break;
                }

                TemplateFieldCollection.Add(Template_Field);
            }

            return TemplateFieldCollection;
        }
    }
}
