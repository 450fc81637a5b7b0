/*
 * Reads a pipe-delimited metadata file named inside a tool's output text, keeps only the rows
 * marked cancelled, and writes their cancelled state to the database. Each public Verify method
 * takes the same path: ExtractMetaFileNameByOutput finds the file, GetCancelledData parses it, and
 * an update method looks up a table name with a scalar query and stores it in a field for the
 * per-record queries. Records already in gMaestraSAT are flagged cancelled, and missing ones are
 * inserted as new cancelled records. The two gMaestraSAT paths can hold a per-project lock file
 * around their loop. The SQL functions, global config and company RFC must be set, by constructor
 * or setters, before any Verify call.
 */
using NorlaTix.DataSource.Standard;
using SATDownloaderCore.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace SATDownloaderCore.Classes
{
    public class CancelledVerification
    {
        #region Properties

        /// <summary>
        /// Open handle on the lock file while the lock is held; disposing it in UnlockImportProcess
        /// is what lets the next waiting caller open the file.
        /// </summary>
        private FileStream reader;
        /// <summary>
        /// Sits under the machine-wide application data folder, so processes run by different users
        /// on one machine share the same lock file.
        /// </summary>
        private readonly string LockFileDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minetra", "AuditaNET", "Importaciones");
        /// <summary>
        /// True when a non-blank execution path was given; the metadata file name from the output
        /// is then resolved under that path instead of the current directory.
        /// </summary>
        private bool _overWritePath { get; set; }
        private string _executionPath { get; set; } = string.Empty;
        private SQLFunctions _sqlFunctions { get; set; }
        private Global _globalConfig { get; set; }
        private string _companyRfc { get; set; }

        /// <summary>
        /// Filled by UpdateMetadataStatus(List) before any per-record query, and read by
        /// GetInvoicegMetadatosUUID, InsertMetadata and UpdateMetadata.
        /// </summary>
        private string _metadataTableName = string.Empty;
        /// <summary>
        /// Filled by both list-level update methods and read only by Insert to find the default
        /// grouping.
        /// </summary>
        private string _groupingsTableName = string.Empty;

        #endregion
        #region Constructor

        public CancelledVerification() { }
        public CancelledVerification(Global globalConfig, SQLFunctions sqlFunctions, string companyRfc, string executionPath = "")
        {
            this._globalConfig = globalConfig;
            this._sqlFunctions = sqlFunctions;
            this._companyRfc = companyRfc;
            this._executionPath = executionPath;
            this._overWritePath = !string.IsNullOrWhiteSpace(this._executionPath);
        }

        #endregion
        #region SetConfigurations

        /// <summary>
        /// The setters serve the parameterless constructor; the update paths read the SQL functions
        /// and global config, and Insert reads the company RFC.
        /// </summary>
        public void SetSQLQuerys(SQLFunctions sqlFunctions) => this._sqlFunctions = sqlFunctions;
        /// <summary>
        /// Recomputes _overWritePath, so setting a blank path goes back to using the file name as
        /// given.
        /// </summary>
        public void SetExecutionPath(string executionPath) 
        { 
            this._executionPath = executionPath; 
            this._overWritePath = !string.IsNullOrWhiteSpace(this._executionPath);
        }
        public void SetGlobalConfig(Global globalConfig) => this._globalConfig = globalConfig;
        public void SetCompanyRfc(string companyRfc) => this._companyRfc = companyRfc;

        #endregion
        #region Verificacion

        /// <summary>
        /// This overload always takes the import lock.
        /// </summary>
        public List<string> VerifyCancelled(string output) { return VerifyCancelled(output, true); }
        public List<string> VerifyCancelled(string output, bool lockImportation)
        {
            // With execution path C:\run and output containing [METAFILE=meta.txt], this resolves
            // to C:\run\meta.txt; without an execution path it stays meta.txt, relative to the
            // current directory.
            string metadataFile = this._overWritePath ? Path.Combine(this._executionPath, this.ExtractMetaFileNameByOutput(output)) : this.ExtractMetaFileNameByOutput(output);
            List<MetadataInfo> data = this.GetCancelledData(metadataFile);

            return this.UpdateStatus(data, lockImportation);
        }
        public List<string> VerifyCancelledByUUID(string output) { return VerifyCancelledByUUID(output, true); }
        /// <summary>
        /// Same flow as VerifyCancelled, but existing rows are matched and updated by their stored
        /// UUID text rather than by document number.
        /// </summary>
        public List<string> VerifyCancelledByUUID(string output, bool lockImportation)
        {
            string metadataFile = this._overWritePath ? Path.Combine(this._executionPath, this.ExtractMetaFileNameByOutput(output)) : this.ExtractMetaFileNameByOutput(output);
            List<MetadataInfo> data = this.GetCancelledData(metadataFile);

            return this.UpdateStatusByUUID(data, lockImportation);
        }
        /// <summary>
        /// Touches only the metadata table and takes no lock.
        /// </summary>
        public void VerifyCancelledMetadata(string output)
        {
            string metadataFile = this._overWritePath ? Path.Combine(this._executionPath, this.ExtractMetaFileNameByOutput(output)) : this.ExtractMetaFileNameByOutput(output);
            List<MetadataInfo> data = this.GetCancelledData(metadataFile);

            this.UpdateMetadataStatus(data);
        }
        #endregion
        #region Auxiliar Methods

        private string ExtractMetaFileNameByOutput(string output)
        {
            // Captures everything after [METAFILE= up to the next ] or the end of the text; when
            // the marker is absent, GetCancelledData then fails because no file is found.
            System.Text.RegularExpressions.Match metaFileMatch = System.Text.RegularExpressions.Regex.Match(output, @"\[METAFILE=([^\]]*)");
            return metaFileMatch?.Groups[1].Value;
        }
        /// <summary>
        /// Throws an exception naming the path when the file is absent, before any database work.
        /// </summary>
        private List<MetadataInfo> GetCancelledData(string metadataFile)
        {
            if (!File.Exists(metadataFile))
                throw new Exception("Archivo " + metadataFile + " no existe");

            List<MetadataInfo> data = new List<MetadataInfo>();
            foreach (var line in File.ReadAllLines(metadataFile))
            {
                // A line with fewer than ten fields throws an index error and aborts the whole
                // parse, and a cancelled line also needs field 10, the cancellation date.
                string[] lineSplit = line.Split('|');
                // The match is exact and case-sensitive, so only rows spelled Cancelado are kept,
                // and the case-insensitive check below always yields 0 for them.
                if (lineSplit[9] == "Cancelado")
                {
                    // Total drops $ and commas before conversion, e.g. $1,234.50 becomes 1234.50;
                    // dates parse with the current culture, and an empty field 10 becomes
                    // DateTime.MinValue, which the insert and update methods read as no
                    // cancellation date.
                    data.Add(new MetadataInfo()
                    {
                        UUID = lineSplit[0].ToUpper(),
                        RFCEmisor = lineSplit[1],
                        NombreEmisor = lineSplit[2],
                        RFCReceptor = lineSplit[3],
                        NombreReceptor = lineSplit[4],
                        FechaEmision = Convert.ToDateTime(lineSplit[5]),
                        FechaCertificacion = Convert.ToDateTime(lineSplit[6]),
                        Total = Convert.ToDecimal(lineSplit[7]?.Replace("$", "")?.Replace(",", "") ?? "0"),
                        EfectoComprobante = lineSplit[8],
                        EstadoComprobante = (lineSplit[9].Equals("Cancelado", StringComparison.OrdinalIgnoreCase) ? 0 : 1).ToString(),
                        FechaProcesoCancelacion = string.IsNullOrEmpty(lineSplit[10]) ? DateTime.MinValue : Convert.ToDateTime(lineSplit[10])
                    });
                }
            }

            return data;
        }
        private List<string> UpdateStatus(List<MetadataInfo> data, bool lockImportation)
        {
            List<string> UUIDs = new List<string>();

            // Insert needs the groupings table name, so it is looked up once here, before the lock
            // is taken.
            string groupingsTableName = "SELECT DBM.TAB_ENC FROM dbCONF_BLOQ DBC INNER JOIN dbMAESTRA DBM ON DBC.CVE_BLOQ = DBM.CVE_BLOQ WHERE DBC.ESTATUS = 'A' AND DBC.DES_BLOQ = 'gAgrupacionesSAT' ORDER BY DBC.DES_BLOQ";
            this._groupingsTableName = (string)this._sqlFunctions.ExecuteScalar(groupingsTableName);

            // One lock file per project, e.g. ImportLock_7 for ProjectId 7, so different projects
            // do not wait on each other.
            string lockFile = Path.Combine(this.LockFileDirectoryPath, $"ImportLock_{this._globalConfig.ProjectId}");
            try
            {
                // Taken inside the try so the finally releases it even when a record update
                // throws.
                if (lockImportation)
                    this.LockImportProcess(lockFile);
                foreach (MetadataInfo info in data)
                {
                    // The per-record call returns int.MinValue after an insert and the affected
                    // row count after an update, so only existing records newly changed to
                    // cancelled are reported; Contains keeps a UUID listed once even if the file
                    // repeats it.
                    if (UpdateStatus(info) > 0 && !UUIDs.Contains(info.UUID))
                        UUIDs.Add(info.UUID);
                }
                return UUIDs;
            }
            catch (Exception) { throw; }
            finally
            {
                if (lockImportation)
                    this.UnlockImportProcess(lockFile);
            }
        }
        /// <summary>
        /// Mirrors UpdateStatus(List, bool); only the per-record matching differs.
        /// </summary>
        private List<string> UpdateStatusByUUID(List<MetadataInfo> data, bool lockImportation)
        {
            List<string> UUIDs = new List<string>();

            string groupingsTableName = "SELECT DBM.TAB_ENC FROM dbCONF_BLOQ DBC INNER JOIN dbMAESTRA DBM ON DBC.CVE_BLOQ = DBM.CVE_BLOQ WHERE DBC.ESTATUS = 'A' AND DBC.DES_BLOQ = 'gAgrupacionesSAT' ORDER BY DBC.DES_BLOQ";
            this._groupingsTableName = (string)this._sqlFunctions.ExecuteScalar(groupingsTableName);

            string lockFile = Path.Combine(this.LockFileDirectoryPath, $"ImportLock_{this._globalConfig.ProjectId}");
            try
            {
                if (lockImportation)
                    this.LockImportProcess(lockFile);
                foreach (MetadataInfo info in data)
                {
                    if (UpdateStatusByUUID(info) > 0 && !UUIDs.Contains(info.UUID))
                        UUIDs.Add(info.UUID);
                }
                return UUIDs;
            }
            catch (Exception) { throw; }
            finally
            {
                if (lockImportation)
                    this.UnlockImportProcess(lockFile);
            }
        }
        private void UpdateMetadataStatus(List<MetadataInfo> data)
        {
            // The LIKE pattern can match several configuration rows; ORDER BY fixes their order
            // for the scalar call.
            string metadataTableName = "SELECT DBM.TAB_ENC FROM dbCONF_BLOQ DBC INNER JOIN dbMAESTRA DBM ON DBC.CVE_BLOQ = DBM.CVE_BLOQ WHERE DBC.ESTATUS = 'A' AND DBC.DES_BLOQ LIKE 'gMetadatos%' ORDER BY DBC.DES_BLOQ";
            this._metadataTableName = (string)this._sqlFunctions.ExecuteScalar(metadataTableName);

            foreach (MetadataInfo info in data)
                this.UpdateMetadataStatus(info);
        }

        /// <summary>
        /// Returns int.MinValue after inserting so the caller never counts an insert; otherwise
        /// returns the update's affected row count.
        /// </summary>
        private int UpdateStatus(MetadataInfo metainfo)
        {
            List<int> updateIds = GetInvoicegMaestraIds(metainfo);
            if (updateIds.Count <= 0)
            {
                Insert(metainfo);
                return int.MinValue;
            }
            else
                return Update(updateIds, metainfo);
        }
        /// <summary>
        /// Same as UpdateStatus(MetadataInfo), but passes the matched UUID strings to UpdateByUUID.
        /// </summary>
        private int UpdateStatusByUUID(MetadataInfo metainfo)
        {
            List<string> updateIds = GetInvoicegMaestraUUIDs(metainfo);
            if (updateIds.Count <= 0)
            {
                Insert(metainfo);
                return int.MinValue;
            }
            else
                return UpdateByUUID(updateIds, metainfo);
        }
        private void UpdateMetadataStatus(MetadataInfo metainfo)
        {
            string updateIds = GetInvoicegMetadatosUUID(metainfo);
            if (!string.IsNullOrWhiteSpace(updateIds))
                UpdateMetadata(updateIds, metainfo);
            else
                InsertMetadata(metainfo);
        }

        private List<int> GetInvoicegMaestraIds(MetadataInfo metainfo)
        {
            // The trailing % matches any stored UUIDSAT that begins with this UUID, so one record
            // can match several rows; NUM_DOC > 0 skips rows without a document number.
            string query = "SELECT NUM_DOC FROM gMaestraSAT WHERE NUM_DOC > 0 AND UUIDSAT LIKE '" + this.SQLFormatText(metainfo.UUID) + "%'";
            System.Data.DataTable data = this._sqlFunctions.ExecuteDataTable(query);
            if (data != null && data.Rows.Count > 0)
                return data.Rows.OfType<System.Data.DataRow>().Select(row => Convert.ToInt32(row["NUM_DOC"])).ToList();
            return new List<int>();
        }
        private List<string> GetInvoicegMaestraUUIDs(MetadataInfo metainfo)
        {
            string query = "SELECT UUIDSAT FROM gMaestraSAT WHERE NUM_DOC > 0 AND UUIDSAT LIKE '" + this.SQLFormatText(metainfo.UUID) + "%'";
            System.Data.DataTable data = this._sqlFunctions.ExecuteDataTable(query);
            if (data == null || data.Rows.Count <= 0)
                return new List<string>();

            List<string> returnValue = new List<string>();
            foreach (System.Data.DataRow row in data.Rows)
            {
                // Each value is wrapped in single quotes here so UpdateByUUID can join them
                // straight into an IN list, e.g. 'A1','B2'.
                string rowStr = $"'{row["UUIDSAT"]}'";
                returnValue.Add(rowStr);
            }
            return returnValue;
        }
        private string GetInvoicegMetadatosUUID(MetadataInfo metainfo)
        {
            // Exact match, unlike the gMaestraSAT lookups; only rows with NUM_DOC > 0 count, which
            // is why InsertMetadata sets NUM_DOC after inserting.
            string query = "SELECT UUID FROM " + this._metadataTableName + " WHERE NUM_DOC > 0 AND UUID = '" + this.SQLFormatText(metainfo.UUID) + "'";
            System.Data.DataTable data = this._sqlFunctions.ExecuteDataTable(query);
            if (data != null && data.Rows.Count > 0)
                return data.Rows[0]["UUID"].ToString();
            return string.Empty;
        }

        private int Insert(MetadataInfo metainfo)
        {
            bool canceladoConFecha = metainfo.FechaProcesoCancelacion != DateTime.MinValue;
            bool esprov = metainfo.RFCEmisor.Trim().Equals(_companyRfc, StringComparison.OrdinalIgnoreCase);
            bool esNomina = metainfo.EfectoComprobante.Trim().Equals("Nómina", StringComparison.OrdinalIgnoreCase);
            // If the company issued the document it is a payroll receipt when the effect is Nómina
            // and a client document otherwise; any other issuer makes it a supplier document.
            string origenSat = esprov ? (esNomina ? "Recibos de Nómina" : "Clientes") : "Proveedores";
            string tipoCFDISat = GetInvoiceType(metainfo.EfectoComprobante.Substring(0, 1));

            // Finds the default Sin clasificar grouping for this origin and type; a null result
            // becomes group id 0.
            string idGrupoSQ = "SELECT NUM_DOC FROM " + this._groupingsTableName + " WHERE OrigenSAT = '" + origenSat + "' AND TipoComprobanteSAT = '" + this.SQLFormatText(tipoCFDISat) + "' AND NombreSAT = 'Sin clasificar'";
            int idGrupoSAT = Convert.ToInt32(this._sqlFunctions.ExecuteScalar(idGrupoSQ) ?? 0);

            // Reads the current folio FOL_ACT as the new NUM_DOC and then stores folio+1, so each
            // insert consumes one number. The cancellation date column and its value are added or
            // left out together so both lists keep the same length. MesSAT gets the Spanish month
            // name of the issue date.
            string query = $@"DECLARE @cve_bloq numeric;
							DECLARE @folio numeric;

							select @cve_bloq=CVE_BLOQ, @folio=FOL_ACT from dbCONF_BLOQ where DES_BLOQ = 'gMaestraSAT' AND ESTATUS = 'A'

							insert into gMaestraSAT(CVE_BLOQ,NUM_DOC,FHA_ALTA,USUARIO,OrigenSAT,RazonSocialEmisorSAT,
							RazonSocialReceptorSAT,RFCEmisorSAT,RFCReceptorSAT,UUIDSAT,MesSAT,AnioSAT,
							InformacionSAT,FechaFacturacionSAT,FechaTimbradoSAT,{(canceladoConFecha ? "FechaCancelacionSAT," : "")}FechaCambioEstatusSAT,
							CanceladoSAT,TotalSAT,TipoComprobanteSAT,AgrupacionIdSAT)
							values (@cve_bloq, @folio, GETDATE(), 'DEMO', '{origenSat}','{this.SQLFormatText(metainfo.NombreEmisor)}',
							'{this.SQLFormatText(metainfo.NombreReceptor)}','{this.SQLFormatText(metainfo.RFCEmisor)}','{this.SQLFormatText(metainfo.RFCReceptor)}','{this.SQLFormatText(metainfo.UUID)}','{this.GetMonthName(metainfo.FechaEmision)}', {metainfo.FechaEmision.Year},
							'Cancelado','{metainfo.FechaEmision:yyyy-MM-dd HH:mm:ss}','{metainfo.FechaCertificacion:yyyy-MM-dd HH:mm:ss}',{(canceladoConFecha ? $"'{metainfo.FechaProcesoCancelacion:yyyy-MM-dd HH:mm:ss}'," : "")}GETDATE(),
							1, {metainfo.Total}, '{this.SQLFormatText(metainfo.EfectoComprobante.ToLower())}', {idGrupoSAT});

							set @folio=@folio+1;
							update dbCONF_BLOQ set FOL_ACT=@folio where CVE_BLOQ=@cve_bloq";

            // Returns the affected row count, which UpdateStatus ignores.
            return this._sqlFunctions.ExecuteNonQuery(query);
        }
        private void InsertMetadata(MetadataInfo metainfo)
        {
            bool canceladoConFecha = metainfo.FechaProcesoCancelacion != DateTime.MinValue;

            // The effect is stored as its first letter, and FechaCancelacion falls back to the
            // server's current time when the file gave no date. The trailing UPDATE copies CVE_ENC
            // into NUM_DOC for this UUID so the NUM_DOC > 0 filter in GetInvoicegMetadatosUUID can
            // find the row on later runs.
            string query = $@"DECLARE @cve_bloq NUMERIC;
							SELECT @cve_bloq = CVE_BLOQ FROM dbCONF_BLOQ WHERE DES_BLOQ LIKE 'gMetadatos%' AND ESTATUS = 'A'

							INSERT INTO {this._metadataTableName} (CVE_BLOQ, FHA_ALTA, USUARIO, UUID,
							RFCEmisor, NombreEmisor, RFCReceptor, NombreReceptor, EfectoComprobante, Estatus,
							FechaCertificacionSat, FechaEmision, FechaCancelacion, Monto)
							VALUES (@cve_bloq, GETDATE(), 'DEMO', '{this.SQLFormatText(metainfo.UUID)}', '{this.SQLFormatText(metainfo.RFCEmisor)}',
							'{this.SQLFormatText(metainfo.NombreEmisor)}', '{this.SQLFormatText(metainfo.RFCReceptor)}', '{this.SQLFormatText(metainfo.NombreReceptor)}', '{this.SQLFormatText(metainfo.EfectoComprobante.Substring(0, 1))}', '{metainfo.EstadoComprobante}',
							'{metainfo.FechaCertificacion:yyyy-MM-dd HH:mm:ss}', '{metainfo.FechaEmision:yyyy-MM-dd HH:mm:ss}', 
							{(canceladoConFecha ? $"'{metainfo.FechaProcesoCancelacion:yyyy-MM-dd HH:mm:ss}'" : "GETDATE()")}, {metainfo.Total});

							UPDATE {this._metadataTableName} SET NUM_DOC = CVE_ENC WHERE UUID = '{this.SQLFormatText(metainfo.UUID)}'";
            this._sqlFunctions.ExecuteNonQuery(query);
        }
        /// <summary>
        /// Doubles single quotes so text can sit inside a quoted SQL literal, e.g. O'Neil becomes
        /// O''Neil; null input throws.
        /// </summary>
        private string SQLFormatText(string nombreReceptor) => nombreReceptor.Replace("'", "''");
        /// <summary>
        /// Spanish (Mexico) month name, e.g. March gives marzo.
        /// </summary>
        private string GetMonthName(DateTime fechaEmision) => new CultureInfo("es-MX", false).DateTimeFormat.GetMonthName(fechaEmision.Month);

        private int Update(List<int> ids, MetadataInfo metainfo)
        {
            bool canceladoConFecha = metainfo.FechaProcesoCancelacion != DateTime.MinValue;

            // The CANCELADOSAT != 1 guard leaves already-cancelled rows untouched, so a rerun
            // updates zero rows and the UUID is not reported again. FechaCambioEstatusSAT takes
            // this machine's clock, while FHA_CAMBIO takes the database server's.
            string query = $@"UPDATE gMaestraSAT SET {(canceladoConFecha ? $"FechaCancelacionSAT='{metainfo.FechaProcesoCancelacion:yyyy-MM-dd HH:mm:ss}', " : "")}
							FechaCambioEstatusSAT='{DateTime.Now:yyyy-MM-dd HH:mm:ss}', CanceladoSAT=1, InformacionSAT='Cancelado', EstatusSAT='Cancelado', FHA_CAMBIO=getdate(), ULTIMOUSR='DEMO' 
							WHERE NUM_DOC in ({string.Join(",", ids)}) AND CANCELADOSAT != 1";
            return this._sqlFunctions.ExecuteNonQuery(query);
        }
        private int UpdateByUUID(List<string> uuids, MetadataInfo metainfo)
        {
            bool canceladoConFecha = metainfo.FechaProcesoCancelacion != DateTime.MinValue;

            // Same update as Update, matched on the pre-quoted values from
            // GetInvoicegMaestraUUIDs.
            string query = $@"UPDATE gMaestraSAT SET {(canceladoConFecha ? $"FechaCancelacionSAT='{metainfo.FechaProcesoCancelacion:yyyy-MM-dd HH:mm:ss}', " : "")}
							FechaCambioEstatusSAT='{DateTime.Now:yyyy-MM-dd HH:mm:ss}', CanceladoSAT=1, InformacionSAT='Cancelado', EstatusSAT='Cancelado', FHA_CAMBIO=getdate(), ULTIMOUSR='DEMO' 
							WHERE UUIDSAT IN ({string.Join(",", uuids)}) AND CANCELADOSAT != 1";
            return this._sqlFunctions.ExecuteNonQuery(query);
        }
        private void UpdateMetadata(string uuid, MetadataInfo metainfo)
        {
            bool canceladoConFecha = metainfo.FechaProcesoCancelacion != DateTime.MinValue;

            // Estatus 0 is the value GetCancelledData gives cancelled rows; the ESTATUS != 0 guard
            // skips rows already in that state.
            string query = $@"UPDATE {this._metadataTableName} SET {(canceladoConFecha ? $"FechaCancelacion='{metainfo.FechaProcesoCancelacion:yyyy-MM-dd HH:mm:ss}', " : "")}
							Estatus=0 ,FHA_CAMBIO=getdate(), ULTIMOUSR='DEMO' 
							WHERE UUID = '{this.SQLFormatText(uuid)}' AND ESTATUS != 0";
            this._sqlFunctions.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Retries until this instance holds the lock file, with no limit. Each attempt first
        /// sleeps a random 0 to 4999 ms so competing processes spread out, and any failure waits
        /// another 10 seconds.
        /// </summary>
        private void LockImportProcess(string lockFile)
        {
            while (true)
            {
                try
                {
                    Thread.Sleep(new Random().Next(5000));
                    string directoryPath = Path.GetDirectoryName(lockFile);
                    if (!Directory.Exists(directoryPath))
                        Directory.CreateDirectory(directoryPath);
                    if (!File.Exists(lockFile))
                        File.Create(lockFile).Dispose();
                    // The handle lets others only write, while every caller asks for read access,
                    // so a second caller's open fails while this handle is held; that failure is
                    // the wait signal.
                    reader = File.Open(lockFile, FileMode.Open, FileAccess.Read, FileShare.Write);
                    break;
                }
                catch (Exception) { Thread.Sleep(10000); }
            }
        }
        private void UnlockImportProcess(string lockFile)
        {
            try
            {
                if (File.Exists(lockFile))
                {
                    // The open handle does not share delete access, so it is disposed before
                    // deleting the file.
                    this.reader?.Dispose();
                    File.Delete(lockFile);
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Maps a one-letter code to the lowercase name stored in TipoComprobanteSAT; N maps to
        /// egreso like E, and unknown codes come back lower-cased.
        /// </summary>
        private string GetInvoiceType(string type)
        {
            switch (type.ToUpper())
            {
                case "P":
                    return "pago";
                case "I":
                    return "ingreso";
                case "E":
                    return "egreso";
                case "T":
                    return "traslado";
                case "N":
                    return "egreso";
                default:
                    return type.ToLower();
            }
        }

        #endregion
    }
}
