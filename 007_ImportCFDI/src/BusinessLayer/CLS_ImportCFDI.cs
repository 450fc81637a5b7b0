using ImportCFDI.DataLayer;
using ImportCFDI.General;
using ImportCFDI.Global;
using ReaderCFDI.Import;
using ReaderCFDI.Loader;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace ImportCFDI.BusinessLayer
{
    /// <summary>
    /// Importa los XML de una carpeta: los lee por lotes con LoaderDataSet (ReaderCFDI) y escribe en
    /// los books del producto, dentro de una transacción por lote, las tablas que regresa.
    /// </summary>
    public class CLS_ImportCFDI
    {
        #region Variables Globales

        public enum Product
        {
            AuditaNET,
            Guardata
        }

        public Product ProductName { get; set; }
        /// <summary>
        /// Máximo de XML por lote (0: sin límite).
        /// </summary>
        public int LimitXml { get; set; }
        /// <summary>
        /// Máximo de bytes de XML por lote (0: sin límite); un XML más grande forma su propio lote.
        /// </summary>
        public int LimitXmlInBytes { get; set; }

        private readonly string ConnectionString;
        private readonly string Producto;
        private readonly int ProjectId;
        private readonly bool FillDocumentTableToImport;

        /// <summary>
        /// Ligas entre tablas del DataSet: tabla, columna y tabla a cuyo NUM_DOC apunta. El loader
        /// numera cada tabla desde 1; al escribir, cada liga se recorre lo mismo que su destino.
        /// "Pagos" es el padre de un impuesto de pago según su tipo (DR, P o el Impuestos de 3.3).
        /// </summary>
        private static readonly string[,] Links =
        {
            { "gComprobanteENC", "IdgMaestra", "gMaestra" },
            { "gComprobanteDET", "NUM_DOC", "gComprobanteENC" },
            { "ImpuestosTraslados", "IdComprobante", "gMaestra" },
            { "ImpuestosRetenciones", "IdComprobante", "gMaestra" },
            { "TipoRelacionCFDI", "IdOperacion", "gMaestra" },
            { "UUIDRelacionadoCFDI", "IdOperacion", "gMaestra" },
            { "UUIDRelacionadoCFDI", "IdTipo", "TipoRelacionCFDI" },
            { "ACuentaTerceros", "gMaestraID", "gMaestra" },
            { "ComplementosPagosPago", "OperacionId", "gMaestra" },
            { "ComplementosPagosTotales", "OperacionId", "gMaestra" },
            { "ComplementosPagosDoctoRelacionado", "OperacionId", "ComplementosPagosPago" },
            { "ComplementosPagosImpuestos", "OperacionId", "ComplementosPagosPago" },
            { "ComplementosPagosRetencion", "OperacionId", "Pagos" },
            { "ComplementosPagosTraslado", "OperacionId", "Pagos" },
            { "ComercioExterior", "OperacionId", "gMaestra" },
            { "ComercioExteriorMercancia", "OperacionId", "ComercioExterior" },
            { "MercanciaDescripcionEspecifica", "OperacionId", "ComercioExteriorMercancia" },
            { "ValesDeDespensaDET", "NUM_DOC", "ValesDeDespensaENC" },
            { "ImpuestosLocales", "IdgMaestra", "gMaestra" },
            { "ImpuestosTrasladosLocales", "IdgMaestra", "gMaestra" },
            { "ImpuestosTrasladosLocales", "IdImpuestoLocal", "ImpuestosLocales" },
            { "ImpuestosRetencionesLocales", "IdgMaestra", "gMaestra" },
            { "ImpuestosRetencionesLocales", "IdImpuestoLocal", "ImpuestosLocales" },
            { "gRecibos", "IdOperation", "gMaestra" },
            { "gRecibos", "ComprobanteId", "gComprobanteENC" },
            { "Divisas", "IdOperacion", "gMaestra" },
            { "DocumentsToImportInBlobStorage", "MasterId", "gMaestra" }
        };

        #endregion

        #region Metodos

        public CLS_ImportCFDI(string ConnectionString, string Producto, int ProjectId, bool FillDocumentTableToImport)
        {
            this.ConnectionString = ConnectionString;
            this.Producto = Producto;
            this.ProjectId = ProjectId;
            this.FillDocumentTableToImport = FillDocumentTableToImport;
        }

        /// <summary>
        /// Importa todos los XML de la carpeta. Los archivos importados (o ya existentes) se borran,
        /// los que fallan pasan a settings.FolderErrorsDefault.
        /// </summary>
        /// <returns>Cadena vacía si todo se importó; si no, el log con un renglón por error</returns>
        public string ImportCFDI(string outputFolder, LoaderSettingsDto settings)
        {
            StringBuilder log = new StringBuilder();
            try
            {
                if (string.IsNullOrWhiteSpace(outputFolder) || !Directory.Exists(outputFolder))
                {
                    throw new Exception($"No existe la carpeta {outputFolder}");
                }
                if (string.IsNullOrEmpty(settings.ConnectionString))
                {
                    settings.ConnectionString = ConnectionString;
                }
                List<List<string>> batches = GetBatches(Directory.GetFiles(outputFolder, "*.xml"));
                for (int i = 0; i < batches.Count; i++)
                {
                    Functions.Log($"Lote {i + 1} de {batches.Count}: {batches[i].Count} XML de {outputFolder}", $"Import-{ProjectId}");
                    log.Append(ImportBatch(batches[i], settings));
                }
            }
            catch (Exception ex)
            {
                log.AppendLine(String.Format("ImportCFDI: {0}", ex.Message));
            }
            return log.ToString();
        }

        /// <summary>
        /// Parte los archivos, en orden de nombre, en lotes de a lo más LimitXml archivos y
        /// LimitXmlInBytes bytes.
        /// </summary>
        private List<List<string>> GetBatches(IEnumerable<string> files)
        {
            List<List<string>> batches = new List<List<string>>();
            List<string> batch = new List<string>();
            long bytes = 0;
            foreach (string file in files.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
            {
                long length = new FileInfo(file).Length;
                if (batch.Count > 0 && ((LimitXml > 0 && batch.Count >= LimitXml) || (LimitXmlInBytes > 0 && bytes + length > LimitXmlInBytes)))
                {
                    batches.Add(batch);
                    batch = new List<string>();
                    bytes = 0;
                }
                batch.Add(file);
                bytes += length;
            }
            if (batch.Count > 0)
            {
                batches.Add(batch);
            }
            return batches;
        }

        /// <summary>
        /// Carga un lote con LoaderDataSet y escribe lo cargado. El duplicado por UUID se busca en
        /// gMaestraSAT.UUIDSAT (o en el resumen de las fechas de settings). El loader conserva los
        /// XML que carga: se borran al confirmarse el lote; si no se confirma, pasan a la carpeta de
        /// errores, como los que falla el loader.
        /// </summary>
        private string ImportBatch(List<string> files, LoaderSettingsDto settings)
        {
            StringBuilder log = new StringBuilder();
            bool keepFiles = settings.KeepFiles, loading = false, committed = false;
            try
            {
                settings.KeepFiles = true;
                LoaderDataSet loader = new LoaderDataSet(ConnectionString, FillDocumentTableToImport);
                loader.SetConfigImport(settings);
                loader.SetLoaderQuery(ConnectionString, "gMaestraSAT", "UUIDSAT");
                loader.InitConfig();
                loader.ImportMessage = new ImportMessagesDto { Total = files.Count };
                loading = true;
                DataSet data = loader.Load(files);

                // Los ya existentes no son error: el loader los trata como importados.
                foreach (DataRow row in data.Tables["ResumeImport"].Rows)
                {
                    string resultado = row["Resultado"].ToString();
                    if (resultado != "OK" && resultado != "El comprobante ya existe")
                    {
                        log.AppendLine($"{row["FileName"]}: {resultado}");
                    }
                }
                if (data.Tables["gMaestra"].Rows.Count > 0)
                {
                    WriteBatch(data, loader.GetDsAditionals(), loader.dtUUIDsExistentes);
                }
                committed = true;
            }
            catch (Exception ex)
            {
                log.AppendLine(String.Format("ImportBatch: {0}", ex.Message));
            }
            finally
            {
                settings.KeepFiles = keepFiles;
                foreach (string file in files.Where(x => loading && File.Exists(x)))
                {
                    if (!committed)
                    {
                        string target = Path.Combine(settings.FolderErrorsDefault, Path.GetFileName(file));
                        if (File.Exists(target)) { File.Delete(target); }
                        File.Move(file, target);
                    }
                    else if (!keepFiles)
                    {
                        File.Delete(file);
                    }
                }
            }
            Functions.Log(log.Length == 0 ? $"Lote importado: {files.Count} XML" : log.ToString(), $"Import-{ProjectId}");
            return log.ToString();
        }

        /// <summary>
        /// En una transacción: borra los comprobantes a sobrescribir, numera los renglones a partir
        /// del siguiente NUM_DOC de cada book, los inserta (SqlBulkCopy), avanza los folios e
        /// inserta los catálogos nuevos (clientes, proveedores, empleados, productos).
        /// </summary>
        private void WriteBatch(DataSet data, DataSet aditionals, DataTable existentes)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                try
                {
                    CLS_LoaderQuerys loaderQuerys = new CLS_LoaderQuerys(transaction) { Product = ProductName.ToString(), ProjectId = ProjectId };
                    Dictionary<string, string> configured = ProductName == Product.Guardata ? CLS_BooksConfiguration.BooksGuardata : CLS_BooksConfiguration.BooksAuditaNET;
                    Dictionary<string, string> books = loaderQuerys.GetBookNames(configured);

                    if (existentes != null && existentes.Rows.Count > 0)
                    {
                        loaderQuerys.CreateTableUUIDS_TMP();
                        string error = loaderQuerys.InsertTable(existentes, "#UUIDExistentes", connection, transaction);
                        if (!string.IsNullOrEmpty(error))
                        {
                            throw new Exception("#UUIDExistentes: " + error);
                        }
                        loaderQuerys.ExecDeleteUUIDs();
                        loaderQuerys.DROPTableUUIDS_TMP();
                    }

                    Dictionary<string, int> offsets = new Dictionary<string, int>();
                    foreach (string book in books.Keys.Where(x => !x.Contains("DET") && data.Tables.Contains(x) && data.Tables[x].Rows.Count > 0))
                    {
                        offsets[book] = (book == "gMaestra" ? loaderQuerys.GetLastgMaestraId() : loaderQuerys.GetNextID(books[book])) - 1;
                    }
                    Renumber(data, offsets);

                    foreach (KeyValuePair<string, string> book in books.Where(x => data.Tables.Contains(x.Key) && data.Tables[x.Key].Rows.Count > 0))
                    {
                        int rows = data.Tables[book.Key].Rows.Count;
                        string error = loaderQuerys.InsertTable(data.Tables[book.Key], book.Value, connection, transaction);
                        if (!string.IsNullOrEmpty(error))
                        {
                            throw new Exception($"{book.Key}: {error}");
                        }
                        if (book.Key == "gMaestra")
                        {
                            loaderQuerys.SetLastgMaestraIdInConfBloq(offsets[book.Key] + 1, rows);
                        }
                        else if (!book.Key.Contains("DET"))
                        {
                            loaderQuerys.SetFolio(configured[book.Key], rows);
                        }
                    }

                    WriteAditionals(aditionals, loaderQuerys, connection, transaction);
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new Exception(String.Format("WriteBatch: {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Cada catálogo de AditionalBooksMaster pasa por su tabla temporal y se insertan en su book
        /// los renglones cuya llave (FieldsKey) no existe; con Overwrite se reemplazan.
        /// </summary>
        private void WriteAditionals(DataSet aditionals, CLS_LoaderQuerys loaderQuerys, SqlConnection connection, SqlTransaction transaction)
        {
            foreach (DataRow book in aditionals.Tables["AditionalBooksMaster"].Rows)
            {
                DataTable table = aditionals.Tables[book["Book"].ToString()];
                if (table == null || table.Rows.Count == 0)
                {
                    continue;
                }
                string bookTable = loaderQuerys.GetHeaderTableName(book["Book"].ToString());
                string temp = book["TableTemp"].ToString();
                string keys = book["FieldsKey"].ToString();
                string join = string.Join(" AND ", keys.Split(',').Select(k => $"B.{k} COLLATE DATABASE_DEFAULT = T.{k} COLLATE DATABASE_DEFAULT"));
                string columns = string.Join(", ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));

                loaderQuerys.ExecuteNonQuery($"CREATE TABLE {temp} ({string.Join(", ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + " NVARCHAR(4000)"))})", transaction, 9999);
                string error = loaderQuerys.InsertTable(table, temp, connection, transaction);
                if (!string.IsNullOrEmpty(error))
                {
                    throw new Exception($"{book["Book"]}: {error}");
                }
                StringBuilder sQuery = new StringBuilder();
                if (Convert.ToBoolean(book["Overwrite"]))
                {
                    sQuery.AppendLine($"DELETE B FROM {bookTable} B INNER JOIN {temp} T ON {join}");
                }
                sQuery.AppendLine($"INSERT INTO {bookTable} ({columns}) SELECT {columns} FROM (SELECT *, ROW_NUMBER() OVER (PARTITION BY {keys} ORDER BY (SELECT 0)) AS RENGLON FROM {temp}) T");
                sQuery.AppendLine($"WHERE T.RENGLON = 1 AND NOT EXISTS (SELECT 1 FROM {bookTable} B WHERE {join})");
                sQuery.AppendLine($"DROP TABLE {temp}");
                loaderQuerys.ExecuteNonQuery(sQuery.ToString(), transaction, 9999);
            }
        }

        /// <summary>
        /// Suma a cada NUM_DOC el desplazamiento de su tabla y a cada liga el de la tabla a la que
        /// apunta (los detalles llevan el NUM_DOC de su encabezado). Las ligas se recorren antes que
        /// los NUM_DOC.
        /// </summary>
        private static void Renumber(DataSet data, Dictionary<string, int> offsets)
        {
            for (int i = 0; i < Links.GetLength(0); i++)
            {
                DataTable table = data.Tables[Links[i, 0]];
                if (table == null)
                {
                    continue;
                }
                foreach (DataRow row in table.Rows)
                {
                    string target = Links[i, 2];
                    if (target == "Pagos")
                    {
                        string tipo = row[table.Columns.Contains("Retencion") ? "Retencion" : "Traslado"].ToString();
                        target = tipo == "DR" ? "ComplementosPagosDoctoRelacionado" : tipo == "P" ? "ComplementosPagosPago" : "ComplementosPagosImpuestos";
                    }
                    if (row[Links[i, 1]] != DBNull.Value && offsets.ContainsKey(target))
                    {
                        row[Links[i, 1]] = Convert.ToInt32(row[Links[i, 1]]) + offsets[target];
                    }
                }
            }
            foreach (KeyValuePair<string, int> offset in offsets.Where(x => data.Tables.Contains(x.Key)))
            {
                foreach (DataRow row in data.Tables[offset.Key].Rows)
                {
                    row["NUM_DOC"] = Convert.ToInt32(row["NUM_DOC"]) + offset.Value;
                }
            }
        }

        #endregion
    }
}
