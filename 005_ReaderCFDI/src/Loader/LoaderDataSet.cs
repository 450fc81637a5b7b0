/*
 * Stages CFDI XML files of versions 3.2, 3.3 and 4.0 into an in-memory DataSet for import. Callers
 * construct it with a connection string, call SetConfigImport to set LoaderSettings and register
 * catalog books, then InitConfig to build the staging DataSet and prefetch master summaries when a
 * date range is set, and then Load or LoadFile per path. Each file is read, its first Conceptos
 * node, Addenda and most complements are stripped, and its version is detected by substring. It is
 * then parsed into a per-file DataSet and a typed Comprobante, checked against existing and
 * already staged UUIDs, and handed to version-specific row loaders. Afterwards the file is
 * deleted, kept or moved to the error folder, and the outcome is passed to Load_gBitacora.
 */
using CFDlibSerializer.Entities.Cfd32;
using CFDlibSerializer.Entities.Cfd33;
using CFDlibSerializer.Entities.Cfd40;
using CFDlibSerializer.Serializer;
using Dapper;
using ReaderCFDI.BusinessLayer;
using ReaderCFDI.BusinessLayer.SQL;
using ReaderCFDI.Import;
using ReaderCFDI.SQL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Staging DataSet that all row loaders write into; InitConfig replaces it with a fresh
        /// schema, so InitConfig must run before any Load.
        /// </summary>
        private DataSet data;
        /// <summary>
        /// Catalog-book DataSet created once in the constructor; BookAdditional registers books
        /// through AddBookAditionalToImport, and GetDsAditionals returns this same instance.
        /// </summary>
        private readonly DataSet dataAditionals;
        private readonly IList<ComConEncDto> _CompConInfos;
        /// <summary>
        /// UUID of the file being loaded; cleared at the start of each file in Load(string) and set
        /// by the LoadCFDI methods once the TimbreFiscalDigital row is read.
        /// </summary>
        private string UUIDActive;
        /// <summary>
        /// Query helper; the constructor builds it from the connection string, and SetLoaderQuery
        /// replaces it with a table- and field-specific one.
        /// </summary>
        private CLS_LoaderQuerys LoaderQuerys;
        /// <summary>
        /// Prefetched summaries for the date range in LoaderSettings, filled by InitConfig and
        /// emptied at the end of Load(List); CanContinueByUUID searches it instead of the database
        /// when both dates are set.
        /// </summary>
        private IEnumerable<MasterSummaryDto> MasterRegisters;
        /// <summary>
        /// Suffix counter shared by Tables_CollectionChanging and Relations_CollectionChanged; each
        /// LoadCFDI method resets it to 0 per file.
        /// </summary>
        private int DataSetCounter;
        private string XmlContent { get; set; }
        /// <summary>
        /// Copy of the file with its first cfdi:Conceptos removed, taken before IsValid strips
        /// Addenda and complements, so Load_Addenda_32_33_40 and Load_ValesDeDespensa_32_33_40
        /// still see those nodes.
        /// </summary>
        private string LightXmlContent { get; set; }
        /// <summary>
        /// NUM_DOC and UUID of documents that already exist and will be overwritten;
        /// CanContinueByUUID adds to it when Overwrite is on, and InitConfig resets it.
        /// </summary>
        public DataTable dtUUIDsExistentes { get; set; }
        public LoaderSettingsDto LoaderSettings { get; set; }
        public ImportMessagesDto ImportMessage { get; set; }
        /// <summary>
        /// Running count of paths handled by Load(List), incremented before each file loads, so
        /// failed files are counted too; shown in ImportMessage against ImportMessage.Total.
        /// </summary>
        public int Counter { get; set; }
        /// <summary>
        /// When false, InitConfig drops the DocumentsToImportInBlobStorage table from the staging
        /// schema.
        /// </summary>
        public bool FillDocumentTableToImport { get; set; }
        public string ConnectionString { get; set; }

        /// <summary>
        /// Only prepares the query helper and the catalog DataSet; the staging DataSet stays null
        /// until InitConfig runs.
        /// </summary>
        public LoaderDataSet(string connectionString, bool fillDocumentTableToImport = false)
        {
            FillDocumentTableToImport = fillDocumentTableToImport;
            ConnectionString = connectionString;
            LoaderQuerys = new CLS_LoaderQuerys(ConnectionString);
            dataAditionals = TablesSchemas.StructureAditionalsDataset();
        }
        /// <summary>
        /// Reads LoaderSettings, so SetConfigImport must run first; otherwise reading the dates
        /// throws a NullReferenceException.
        /// </summary>
        public void InitConfig()
        {
            data = TablesSchemas.StructureGenericDataset();
            if (FillDocumentTableToImport == false)
            {
                if (data.Tables.Contains("DocumentsToImportInBlobStorage"))
                {
                    data.Tables.Remove("DocumentsToImportInBlobStorage");
                }
            }
            dtUUIDsExistentes = TablesSchemas.UUIDExistentes();
            // The prefetch happens only when both dates are set; CanContinueByUUID uses the same
            // test to choose between this list and a per-UUID query, so InitConfig must run before
            // loading whenever both dates are set.
            if (LoaderSettings.FechaInicial != DateTime.MinValue && LoaderSettings.FechaFinal != DateTime.MinValue)
            {
                MasterRegisters = LoaderQuerys.GetMasterSummaryBySatRequest(LoaderSettings.FechaInicial, LoaderSettings.FechaFinal, LoaderSettings.Emitidos, LoaderSettings.RFCCompany);
            }
        }
        /// <summary>
        /// Stores the settings, registers the catalog books chosen by its flags, and makes sure the
        /// error folder exists before any file can be moved there.
        /// </summary>
        public void SetConfigImport(LoaderSettingsDto loaderSettings)
        {
            LoaderSettings = loaderSettings;
            BookAdditional();
            InitFolders();
        }
        private void InitFolders()
        {
            // Directory.CreateDirectory also builds any missing parent folders.
            if (!Directory.Exists(LoaderSettings.FolderErrorsDefault))
            {
                Directory.CreateDirectory(LoaderSettings.FolderErrorsDefault);
            }
        }
        /// <summary>
        /// Each enabled flag registers one book with its key column names, e.g. eProductSupplier
        /// keyed by Clave plus RFCProveedor; Load_gMaestra_32All checks the same flags before
        /// filling these books.
        /// </summary>
        private void BookAdditional()
        {
            if (LoaderSettings.Clients)
            {
                AddBookAditionalToImport("eClient", new string[] { "RFC" }, false);
            }
            if (LoaderSettings.Suppliers)
            {
                AddBookAditionalToImport("eSupplier", new string[] { "RFC" }, false);
            }
            if (LoaderSettings.Employees)
            {
                AddBookAditionalToImport("eEmployee", new string[] { "NumEmpleado" }, false);
            }
            if (LoaderSettings.Products)
            {
                AddBookAditionalToImport("eProduct", new string[] { "Clave" }, false);
            }
            if (LoaderSettings.ProductSuppliers)
            {
                AddBookAditionalToImport("eProductSupplier", new string[] { "Clave", "RFCProveedor" }, false);
            }
            if (LoaderSettings.ProductEmployees)
            {
                AddBookAditionalToImport("eProductTrabajador", new string[] { "Clave", "CodigoProducto" }, false);
            }
        }
        /// <summary>
        /// Replaces the helper used for UUID lookups; if called after InitConfig, MasterRegisters
        /// still holds rows fetched through the previous helper.
        /// </summary>
        public void SetLoaderQuery(string _connectionString, string _tableName, string _fieldName)
        {
            LoaderQuerys = new CLS_LoaderQuerys(_connectionString, _tableName, _fieldName);
        }
        public DataSet GetDsAditionals()
        {
            return dataAditionals;
        }
        /// <summary>
        /// Precondition: ImportMessage must be set, since its Title is written before the loop. A
        /// file that throws is only written to the console and the loop moves on, so one bad path
        /// does not stop the batch.
        /// </summary>
        public DataSet Load(List<string> xmlPaths)
        {
            try
            {
                ImportMessage.Title = $"Cargando archivos...";
                foreach (string xmlPath in xmlPaths)
                {
                    try
                    {
                        string fileName = Path.GetFileNameWithoutExtension(xmlPath);
                        Counter++;
                        ImportMessage.Content = $"{fileName} [{Counter} de {ImportMessage.Total}]";
                        Load(xmlPath);
                        // Pauses 10 ms after each file, so a batch of 1,000 files spends at least
                        // 10 seconds sleeping.
                        Thread.Sleep(10);
                    }
                    catch (Exception)
                    {
                        Console.WriteLine(xmlPath);
                    }
                }
                // Emptying the prefetched list means a later load with both dates set finds no
                // existing UUIDs until InitConfig fetches them again.
                MasterRegisters = Enumerable.Empty<MasterSummaryDto>();
                return data;
            }
            catch (Exception ex)
            {
                // The new exception carries only the message text with a prefix, not the original
                // as InnerException.
                throw new Exception("LoadDataSet: " + ex.Message);
            }
            finally
            {
                // Forces a collection after each batch, on success or failure, to release the
                // per-file DataSets and XML strings.
                GC.Collect();
            }
        }
        /// <summary>
        /// Loads one file into the existing staging DataSet and returns it; unlike Load(List) it
        /// neither touches ImportMessage nor clears MasterRegisters, so rows from earlier calls
        /// accumulate.
        /// </summary>
        public DataSet LoadFile(string xmlPath)
        {
            Load(xmlPath);
            return data;
        }
        /// <summary>
        /// Retries only on memory errors. A direct OutOfMemoryException increments intentos and
        /// then sets mostrarMensaje to intentos == maxIntentos, so the first one (intentos 2)
        /// retries silently and the second (intentos 3) logs and stops. An exception whose inner
        /// inner exception is OutOfMemoryException compares before incrementing, which allows three
        /// tries. Any other outcome, success included, keeps mostrarMensaje true and ends the loop
        /// after one try.
        /// </summary>
        private void Load(string xmlPath)
        {
            string msgErrorGeneral = string.Empty;
            string fileName = Path.GetFileName(xmlPath);
            int intentos = 1;
            int maxIntentos = 3;
            bool mostrarMensaje = true;
            // Each file logs its own UUID: one that fails before its UUID is read logs none.
            UUIDActive = string.Empty;
            while (intentos <= maxIntentos)
            {
                try
                {
                    // Each try starts clean, so a try that succeeds after a memory retry ends the
                    // loop as a success instead of loading the file again.
                    mostrarMensaje = true;
                    msgErrorGeneral = string.Empty;
                    string XmlContentLight = string.Empty;
                    XmlContent = string.Empty;
                    // A missing file still reaches the finally block with mostrarMensaje true; the
                    // file-handling block is skipped, so the message is logged without a path
                    // suffix.
                    if (!File.Exists(xmlPath))
                    {
                        throw new Exception("Por error del SAT, el archivo no se descargó.");
                    }
                    string XmlContent_Raw = File.ReadAllText(xmlPath, System.Text.Encoding.UTF8);
                    XmlContent = XmlContent_Raw;
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(XmlContent_Raw);
                    // Only the first cfdi:Conceptos match is removed, which shrinks the text used
                    // for the DataSet; the LoadCFDI methods read the typed Comprobante from
                    // xmlPath, so concept data is still available from the full file.
                    XmlNodeList conceptos = doc.DocumentElement.GetElementsByTagName("cfdi:Conceptos");
                    if (conceptos != null && conceptos.Count > 0)
                    {
                        doc.DocumentElement.RemoveChild(conceptos[0]);
                    }
                    LightXmlContent = doc.InnerXml;
                    XmlContentLight = doc.InnerXml;
                    // IsValid rewrites XmlContentLight in place through ref and either returns
                    // true or throws, so a failure arrives here as an exception prefixed IsValid:.
                    if (IsValid(ref XmlContentLight) == false)
                    {
                        throw new Exception("Este documento no es valido.");
                    }
                    // GetVersion returns an empty string when no known version attribute is found,
                    // which falls to the default case.
                    switch (GetVersion(XmlContentLight))
                    {
                        case "3.2":
                            LoadCFDI32(xmlPath, XmlContentLight);
                            break;
                        case "3.3":
                            LoadCFDI33(xmlPath, XmlContentLight);
                            break;
                        case "4.0":
                            LoadCFDI40(xmlPath, XmlContentLight);
                            break;
                        default:
                            throw new Exception("No se pudo identificar la version del xml");
                    }
                    // Drops references to the parsed document and large strings before the next
                    // file, so the collector can reclaim them.
                    doc = new XmlDocument();
                    XmlContentLight = string.Empty;
                    LightXmlContent = string.Empty;
                    XmlContent = string.Empty;
                    XmlContent_Raw = string.Empty;
                    conceptos = null;
                }
                catch (OutOfMemoryException oEx)
                {
                    intentos++;
                    mostrarMensaje = intentos == maxIntentos;
                    msgErrorGeneral = oEx.Message;
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    if (ex.InnerException?.InnerException?.GetType() == typeof(OutOfMemoryException))
                    {
                        mostrarMensaje = intentos == maxIntentos;
                        intentos++;
                    }
                    msgErrorGeneral = ex.Message.ToString();
                }
                finally
                {
                    // Nothing is moved or logged during a silent memory retry, so the file is
                    // still at xmlPath for the next try.
                    if (mostrarMensaje)
                    {
                        if (File.Exists(xmlPath))
                        {
                            // Any earlier copy in the error folder is deleted first, even on
                            // success, because File.Move fails when the destination already
                            // exists.
                            string targetPath = Path.Combine(LoaderSettings.FolderErrorsDefault, fileName);
                            if (File.Exists(targetPath)) { File.Delete(targetPath); }
                            // Success and duplicates are handled alike: the source is deleted
                            // unless KeepFiles is set. Every other error moves the file to the
                            // error folder.
                            if (string.IsNullOrEmpty(msgErrorGeneral) || msgErrorGeneral.Contains("El comprobante ya existe"))
                            {
                                if (LoaderSettings.KeepFiles == false)
                                {
                                    if (File.Exists(xmlPath)) { File.Delete(xmlPath); }
                                }
                            }
                            else
                            {
                                if (File.Exists(xmlPath)) { File.Move(xmlPath, targetPath); }
                            }
                            if (!string.IsNullOrEmpty(msgErrorGeneral))
                            {
                                // Duplicate messages arrive wrapped in method prefixes such as
                                // LoadCFDI33:, so they are cut back to the bare text; other errors
                                // get the error-folder path appended in brackets.
                                if (msgErrorGeneral.Contains("El comprobante ya existe"))
                                {
                                    msgErrorGeneral = "El comprobante ya existe";
                                }
                                else
                                {
                                    msgErrorGeneral = $"{msgErrorGeneral} [{targetPath}]";
                                }
                            }
                        }
                        // Called on success as well, with an empty message.
                        Load_gBitacora(xmlPath, msgErrorGeneral);
                    }
                }
                // Leaves the retry loop unless a silent memory retry is pending.
                if (mostrarMensaje)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Normalizes the text and strips the Addenda and unwanted complements; there is no false
        /// path, since it returns true or throws with an IsValid: prefix.
        /// </summary>
        private bool IsValid(ref string XmlContent)
        {
            try
            {
                // Replaces the two listed character sequences with ü and Ü, then collapses each
                // double space in a single pass, so four spaces become two, not one.
                XmlContent = XmlContent.Replace("Ã¼", "ü").Replace("Ãœ", "Ü");
                XmlContent = XmlContent.Replace("  ", " ");
                // For each NumeroPedimento attribute, Index moves 18 past its start, one character
                // into the value because the prefix is 17 characters long. Spaces are then
                // inserted before value offsets 3, 7 and 13, each counted after the previous
                // insert. Traced: 23 47 3807 8003456 becomes 23  47  3807  8003456, doubling the
                // spaces the previous Replace collapsed. The next search starts from Index, past
                // the current attribute, so the loop ends.
                int Index = 0;
                while (true)
                {
                    if (XmlContent.IndexOf("NumeroPedimento=\"", Index) == -1)
                    {
                        break;
                    }
                    Index = XmlContent.IndexOf("NumeroPedimento=\"", Index);
                    Index += 18;
                    XmlContent = XmlContent.Insert(Index + 2, " ");
                    XmlContent = XmlContent.Insert(Index + 6, " ");
                    XmlContent = XmlContent.Insert(Index + 12, " ");
                }
                // Addenda removal runs first and reserializes the document; RemoveComplementosNode
                // then parses that output again.
                RemoveAddendaNode(ref XmlContent);
                RemoveComplementosNode(ref XmlContent);

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("IsValid: " + ex.Message);
            }
        }
        /// <summary>
        /// Rewrites xmlContent only when GetAddendaNode finds a non-empty Addenda child of the
        /// root. The new text comes from that method's document, so it also carries its
        /// Antigüedad-to-Antiguedad replacement; otherwise the text is returned unchanged, still
        /// holding Antigüedad.
        /// </summary>
        private static void RemoveAddendaNode(ref string xmlContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(xmlContent))
                {
                    throw new Exception("El comprobante no tiene Contenido.");
                }
                XmlNode addendaNode = GetAddendaNode(xmlContent);
                if (addendaNode != null)
                {
                    XmlNode root = addendaNode.ParentNode;
                    XmlDocument xmlDoc = root.OwnerDocument;
                    root.RemoveChild(addendaNode);
                    StringWriter stringWriter = new StringWriter();
                    XmlWriter xmlWiter = new XmlTextWriter(stringWriter);
                    xmlDoc.WriteTo(xmlWiter);
                    xmlContent = stringWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("RemoveAddendaNode: " + ex.Message);
            }
        }
        /// <summary>
        /// Searches only the root's direct children and returns the first whose name contains
        /// Addenda and that has children, so an empty Addenda element stays in place. A root with
        /// no children throws El XML no es válido.
        /// </summary>
        private static XmlNode GetAddendaNode(string XmlContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(XmlContent))
                {
                    throw new Exception("No recibí los parámetros necesarios para ejecutar esta función.");
                }
                // The replacement is made on the local copy, so the returned node belongs to a
                // document parsed from the altered text.
                XmlContent = XmlContent.Replace("Antigüedad", "Antiguedad");
                XmlDocument xmlDoc = new XmlDocument();
                try
                {
                    xmlDoc.LoadXml(XmlContent);
                }
                catch (Exception ex)
                {
                    throw new Exception("Error al cargar el XML: " + ex.Message);
                }

                if (xmlDoc != null && xmlDoc.DocumentElement != null)
                {
                    XmlNode rootNode = xmlDoc.DocumentElement;
                    if (rootNode != null && rootNode.ChildNodes != null && rootNode.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode xNode in rootNode.ChildNodes)
                        {
                            if (xNode.Name.Contains("Addenda") && xNode.HasChildNodes)
                            {
                                return xNode;
                            }
                        }
                    }
                    else throw new Exception("El XML no es válido.");
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetAddendaNode: " + ex.Message);
            }
        }
        /// <summary>
        /// Under each cfdi:Complemento child of the root, keeps only children whose upper-cased
        /// name contains nomina:Nomina, nomina12:Nomina, TimbreFiscalDigital, Pagos,
        /// ImpuestosLocales or Divisas, and removes the rest. For example, cce11:ComercioExterior
        /// is removed while pago20:Pagos stays because it contains PAGOS. Inside each cfdi:Concepto
        /// under cfdi:Conceptos, every ComplementoConcepto is removed. The text is rewritten only
        /// when something was removed.
        /// </summary>
        private static void RemoveComplementosNode(ref string xmlContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(xmlContent))
                {
                    throw new Exception("No recibí todos los parámetros para ejecutar esta función.");
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlContent);
                XmlElement rootNode = xmlDoc.DocumentElement;
                if (rootNode == null)
                {
                    throw new Exception("El XML no es válido.");
                }
                bool modified = false;
                List<XmlNode> removeNodes = new List<XmlNode>();
                foreach (XmlNode iNode in rootNode.ChildNodes)
                {
                    if (iNode.Name.Contains("cfdi:Complemento") && iNode.HasChildNodes)
                    {
                        foreach (XmlNode nodeComplemento in iNode.ChildNodes)
                        {
                            if (!nodeComplemento.Name.ToUpper().Contains("nomina:Nomina".ToUpper())
                                && !nodeComplemento.Name.ToUpper().Contains("nomina12:Nomina".ToUpper())
                                && !nodeComplemento.Name.ToUpper().Contains("tfd:TimbreFiscalDigital".ToUpper())
                                && !nodeComplemento.Name.ToUpper().Contains("TimbreFiscalDigital".ToUpper())
                                && !nodeComplemento.Name.ToUpper().Contains("pagos10:Pagos".ToUpper())
                                && !nodeComplemento.Name.ToUpper().Contains("pagos20:Pagos".ToUpper())
                                && !nodeComplemento.Name.ToUpper().Contains("Pagos".ToUpper())
                                && !nodeComplemento.Name.ToUpper().Contains("implocal:ImpuestosLocales".ToUpper())
                                && !nodeComplemento.Name.ToUpper().Contains("ImpuestosLocales".ToUpper())
                                && !nodeComplemento.Name.ToString().ToUpper().Contains("divisas:Divisas".ToUpper())
                                && !nodeComplemento.Name.ToString().ToUpper().Contains("Divisas".ToUpper()))
                            { removeNodes.Add(nodeComplemento); }
                        }
                        modified = removeNodes.Any();
                        // Removal waits until the foreach over ChildNodes ends, since removing
                        // during enumeration would disturb the live node list.
                        removeNodes.ForEach((x) => iNode.RemoveChild(x));
                    }
                    if (iNode.Name.Contains("cfdi:Conceptos") && iNode.HasChildNodes)
                    {
                        foreach (XmlNode nodeComplemento in iNode.ChildNodes)
                        {
                            // Cleared per concept so each RemoveChild targets a child of the
                            // current concept; once modified is true it stays true.
                            removeNodes.Clear();
                            if (nodeComplemento.Name.ToUpper().Contains("cfdi:Concepto".ToUpper()))
                            {
                                foreach (XmlNode iNodo in nodeComplemento.ChildNodes)
                                {
                                    if (iNodo.Name.ToUpper().Contains("cfdi:ComplementoConcepto".ToUpper())
                                        || iNodo.Name.ToUpper().Contains("ComplementoConcepto".ToUpper()))
                                    { removeNodes.Add(iNodo); }
                                }
                            }
                            if (!modified) { modified = removeNodes.Any(); }
                            removeNodes.ForEach((x) => nodeComplemento.RemoveChild(x));
                        }
                    }
                }
                // Unmodified input is returned as given, without reserialization.
                if (modified)
                {
                    StringWriter stringWriter = new StringWriter();
                    XmlTextWriter xmlWiter = new XmlTextWriter(stringWriter);
                    xmlDoc.WriteTo(xmlWiter);
                    xmlContent = stringWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("RemoveComplementosNode: " + ex.Message);
            }
        }
        /// <summary>
        /// Fires before each table is added while ReadXml infers the schema; a table whose
        /// namespace prefix is terceros gets the counter appended, so a table named X becomes X0
        /// and the next one gets 1.
        /// </summary>
        private void Tables_CollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            DataTable table = (DataTable)e.Element;
            if (table.Prefix.Equals(@"terceros"))
            {
                table.TableName += DataSetCounter.ToString();
                DataSetCounter++;
            }
        }
        /// <summary>
        /// Runs after each relation is added; when its child table is named exactly
        /// PorCuentadeTerceros, both that table and the relation get the current counter, e.g.
        /// PorCuentadeTerceros0, and the counter advances. It shares DataSetCounter with the table
        /// handler, so suffixes interleave between them.
        /// </summary>
        private void Relations_CollectionChanged(object sender, EventArgs e)
        {
            DataRelation relation = (DataRelation)((CollectionChangeEventArgs)e).Element;
            if (relation.ChildTable.TableName.Equals("PorCuentadeTerceros"))
            {
                relation.ChildTable.TableName = relation.ChildTable.TableName + DataSetCounter.ToString();
                relation.RelationName = relation.RelationName + DataSetCounter.ToString();
                DataSetCounter++;
            }
        }
        /// <summary>
        /// Plain substring test over the light XML in the order 3.2, 3.3, 4.0, with three casings
        /// each; the first hit wins, so text containing both Version="3.3" and Version="4.0" yields
        /// 3.3.
        /// </summary>
        private string GetVersion(string XmlContent)
        {
            string ver = string.Empty;
            if (XmlContent.Contains(@"VERSION=""3.2"""))
            {
                return @"3.2";
            }
            else if (XmlContent.Contains(@"Version=""3.2"""))
            {
                return @"3.2";
            }
            else if (XmlContent.Contains(@"version=""3.2"""))
            {
                return @"3.2";
            }
            else if (XmlContent.Contains(@"VERSION=""3.3"""))
            {
                return @"3.3";
            }
            else if (XmlContent.Contains(@"Version=""3.3"""))
            {
                return @"3.3";
            }
            else if (XmlContent.Contains(@"version=""3.3"""))
            {
                return @"3.3";
            }
            else if (XmlContent.Contains(@"VERSION=""4.0"""))
            {
                return @"4.0";
            }
            else if (XmlContent.Contains(@"Version=""4.0"""))
            {
                return @"4.0";
            }
            else if (XmlContent.Contains(@"version=""4.0"""))
            {
                return @"4.0";
            }
            return ver;
        }
        /// <summary>
        /// Appends one FailImportXml row; NUM_DOC is the row count plus one, e.g. 4 existing rows
        /// give 5, and the bookkeeping fields take constants or DBNull.
        /// </summary>
        private void Load_FailImport(string UUID, string Path, string Content, string Message)
        {
            try
            {
                int _count = data.Tables["FailImportXml"].Rows.Count + 1;
                DataRow row_gMaestra = data.Tables["FailImportXml"].NewRow();
                row_gMaestra["CVE_ENC"] = 0;
                row_gMaestra["CVE_BLOQ"] = DBNull.Value;
                row_gMaestra["FHA_ALTA"] = DateTime.Now;
                row_gMaestra["FHA_CAMBIO"] = DBNull.Value;
                row_gMaestra["USUARIO"] = LoaderSettings.User;
                row_gMaestra["ULTIMOUSR"] = DBNull.Value;
                row_gMaestra["ACTUALIZADO"] = DBNull.Value;
                row_gMaestra["NUMDOCPADRE"] = 0;
                row_gMaestra["BLQPADRE"] = 0;
                row_gMaestra["CONT_ENC"] = 1;
                row_gMaestra["NUM_DOC"] = _count;
                row_gMaestra["UUID"] = UUID;
                row_gMaestra["Path"] = Path;
                row_gMaestra["Content"] = Content;
                row_gMaestra["ErrorMessage"] = Message;
                row_gMaestra.Table.Rows.Add(row_gMaestra);
            }
            catch (Exception ex)
            {
                throw new Exception("Load_FailImport: " + ex.Message);
            }
        }
        /// <summary>
        /// Handlers are attached before ReadXml so table and relation renames happen during schema
        /// inference, with the counter reset to 0 per file. The UUID comes from the first
        /// TimbreFiscalDigital row. A match in the database or prefetched list, or among rows
        /// already staged in gMaestra, throws El comprobante ya existe, which Load treats as a
        /// duplicate. The typed Comprobante is read from xmlPath, the full file, not from the
        /// stripped text.
        /// </summary>
        private void LoadCFDI32(string xmlPath, string xmlContent)
        {
            try
            {
                DataSet dataSetXml = new DataSet();
                DataSetCounter = 0;
                dataSetXml.Tables.CollectionChanging += new CollectionChangeEventHandler(Tables_CollectionChanging);
                dataSetXml.Relations.CollectionChanged += new CollectionChangeEventHandler(Relations_CollectionChanged);
                dataSetXml.ReadXml(new StringReader(xmlContent));
                string UUID = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                UUIDActive = UUID;
                if (CanContinueByUUID(UUID) == false)
                {
                    throw new Exception(@"El comprobante ya existe");
                }
                if (CanContinueByUUIDInDataTable(UUID) == false)
                {
                    throw new Exception(@"El comprobante ya existe");
                }
                CFDlibSerializer.Entities.Cfd32.Comprobante cfdi32 = CFDlibSerializer.Entities.Cfd32.Comprobante.LoadFromFile(xmlPath);
                Load_gMaestra_32All(dataSetXml, cfdi32);
            }
            catch (Exception ex)
            {
                // Keeps the original as InnerException, so Load can look two levels down for an
                // OutOfMemoryException.
                throw new Exception("LoadCFDI32: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Same steps as LoadCFDI32, with the 3.3 types and Load_gMaestra_33All.
        /// </summary>
        private void LoadCFDI33(string xmlPath, string xmlContent)
        {
            try
            {
                DataSet dataSetXml = new DataSet();
                DataSetCounter = 0;
                dataSetXml.Tables.CollectionChanging += new CollectionChangeEventHandler(Tables_CollectionChanging);
                dataSetXml.Relations.CollectionChanged += new CollectionChangeEventHandler(Relations_CollectionChanged);
                dataSetXml.ReadXml(new StringReader(xmlContent));
                string UUID = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                UUIDActive = UUID;
                if (CanContinueByUUID(UUID) == false)
                {
                    throw new Exception(@"El comprobante ya existe");
                }
                if (CanContinueByUUIDInDataTable(UUID) == false)
                {
                    throw new Exception(@"El comprobante ya existe");
                }
                CFDlibSerializer.Entities.Cfd33.Comprobante cfdi33 = CFDlibSerializer.Entities.Cfd33.Comprobante.LoadFromFile(xmlPath);
                Load_gMaestra_33All(dataSetXml, cfdi33);
            }
            catch (Exception ex)
            {
                throw new Exception("LoadCFDI33: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Same steps as LoadCFDI32, with the 4.0 types; the typed object comes from
        /// V40.DeserializeFromFile.
        /// </summary>
        private void LoadCFDI40(string xmlPath, string xmlContent)
        {
            try
            {
                DataSet dataSetXml = new DataSet();
                DataSetCounter = 0;
                dataSetXml.Tables.CollectionChanging += new CollectionChangeEventHandler(Tables_CollectionChanging);
                dataSetXml.Relations.CollectionChanged += new CollectionChangeEventHandler(Relations_CollectionChanged);
                dataSetXml.ReadXml(new StringReader(xmlContent));
                string UUID = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                UUIDActive = UUID;
                if (CanContinueByUUID(UUID) == false)
                {
                    throw new Exception(@"El comprobante ya existe");
                }
                if (CanContinueByUUIDInDataTable(UUID) == false)
                {
                    throw new Exception(@"El comprobante ya existe");
                }
                CFDlibSerializer.Entities.Cfd40.Comprobante cfdi40 = new CFDlibSerializer.Entities.Cfd40.Comprobante();
                cfdi40 = V40.DeserializeFromFile(xmlPath);
                Load_gMaestra_40All(dataSetXml, cfdi40);
            }
            catch (Exception ex)
            {
                throw new Exception("LoadCFDI40: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Searches staged gMaestra rows by trimmed UUID and returns 0 when none match. NUM_DOC is
        /// normalized so a match never yields 0: null or DBNull become 1, 0 becomes 1, and
        /// negatives take their absolute value, so -7 gives 7. With several matches the largest
        /// normalized value wins, e.g. 3, -9 and DBNull give 9. Math.Abs throws OverflowException
        /// for int.MinValue.
        /// </summary>
        private int GetIdByUUIDInDataTable(string UUID)
        {
            try
            {
                // Setting CaseSensitive changes comparisons for the whole table, not only for this
                // Select.
                data.Tables["gMaestra"].CaseSensitive = false;
                DataRow[] dataRows = data.Tables["gMaestra"].Select("UUID = '" + UUID?.Trim() + "'");
                if (dataRows == null || dataRows.Length == 0)
                {
                    return 0;
                }
                if (dataRows.Length == 1)
                {
                    object y = dataRows[0]["NUM_DOC"];
                    y = (y == null || y == DBNull.Value) ? 1 : y;
                    int _y = Convert.ToInt32(y);
                    return _y == 0 ? 1 : (_y < 0) ? Math.Abs(_y) : _y;
                }
                List<int> yy = new List<int>();
                foreach (DataRow DRow in dataRows)
                {
                    object y = DRow["NUM_DOC"];
                    y = (y == null || y == DBNull.Value) ? 1 : y;
                    int _y = Convert.ToInt32(y);
                    _y = _y == 0 ? 1 : (_y < 0) ? Math.Abs(_y) : _y;
                    yy.Add(_y);
                }
                var Ids = yy.OrderByDescending(x => x).ToList();
                return Ids.FirstOrDefault();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// True means the UUID is not yet staged in the current staging DataSet.
        /// </summary>
        private bool CanContinueByUUIDInDataTable(string UUID)
        {
            try
            {
                return GetIdByUUIDInDataTable(UUID) == 0;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// With both dates set, looks the trimmed UUID up in MasterRegisters ignoring case;
        /// otherwise asks the database and treats an Id of 0 or less as absent. An existing
        /// document blocks the load unless Overwrite is set; in that case its NUM_DOC and the UUID
        /// as received, untrimmed, are recorded in dtUUIDsExistentes and loading continues.
        /// </summary>
        private bool CanContinueByUUID(string UUID)
        {
            try
            {
                MasterSummaryDto Master = null;
                if (LoaderSettings.FechaInicial != DateTime.MinValue && LoaderSettings.FechaFinal != DateTime.MinValue)
                {
                    Master = MasterRegisters.FirstOrDefault((x) => x.UUID.Equals(UUID.Trim(), StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    int Id = LoaderQuerys.GetIdByUUID(UUID.Trim());
                    Master = Id <= 0 ? null : new MasterSummaryDto { NUM_DOC = Id, UUID = UUID.Trim() };
                }
                if (Master != null)
                {
                    if (LoaderSettings.Overwrite)
                    {
                        DataRow _dRow = dtUUIDsExistentes.NewRow();
                        _dRow["NUM_DOC"] = Master.NUM_DOC;
                        _dRow["UUID"] = UUID;
                        dtUUIDsExistentes.Rows.Add(_dRow);
                        return true;
                    }
                    else { return false; };
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Fills the staging tables in a fixed order: the gMaestra row number returned first feeds
        /// every later step, and the gComprobanteEnc row feeds the details and receipts. _estapa
        /// records the last step reached. On failure RemoveRowTablesBulk receives both row numbers,
        /// the step and a flag that is true only while the step is below 10, that is, when the
        /// failure happened at or before Load_gRecibos_32_33_40. The rethrown exception carries
        /// only the message, prefixed Load_gMaestra_32All:.
        /// </summary>
        private void Load_gMaestra_32All(DataSet dataSetXml, CFDlibSerializer.Entities.Cfd32.Comprobante cfdi32)
        {
            int _rowGMaestra = 0;
            int _rowGComprobanteEnc = 0;
            int _estapa = 0;
            try
            {
                _rowGMaestra = 0; _rowGComprobanteEnc = 0; _estapa = 0;
                _rowGMaestra = Load_gMaestra_32(cfdi32, dataSetXml);
                _estapa = 1;
                _rowGComprobanteEnc = Load_gComprobanteEnc_32(cfdi32, dataSetXml, _rowGMaestra);
                _estapa = 3;
                Load_gComprobanteDet_32(cfdi32, _rowGComprobanteEnc);
                _estapa = 4;
                LoadImpuestos32(cfdi32, _rowGMaestra);
                _estapa = 5;
                Load_Addenda_32_33_40(LightXmlContent, _rowGMaestra);
                _estapa = 6;
                Load_ValesDeDespensa_32_33_40(LightXmlContent, _rowGMaestra);
                _estapa = 7;
                Load_ComplementosComercioExterior_32(cfdi32, _rowGMaestra);
                _estapa = 8;
                Load_gRecibos_32_33_40(cfdi32, null, null, _rowGMaestra, _rowGComprobanteEnc, dataSetXml);
                _estapa = 11;
                LoadImpuestoLocales(cfdi32.Complemento.Any.ToList().ToList(), _rowGMaestra);
                _estapa = 13;
                LoadDivisas_32_33_40(dataSetXml, _rowGMaestra);
                _estapa = 14;
                //EmitidoRecibido
                string EmiRec = data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["Origen"].ToString();
                // Catalog loaders run only for books enabled by the same flags BookAdditional
                // used, and each receives this document's Origen value.
                if (LoaderSettings.Clients) { Load_eClient_32(cfdi32, EmiRec); }
                if (LoaderSettings.Suppliers) { Load_eSupplier_32(cfdi32, EmiRec); }
                if (LoaderSettings.Employees) { Load_eEmployee_32(dataSetXml, cfdi32, EmiRec); }
                if (LoaderSettings.Products) { Load_eProduct_32(cfdi32, EmiRec); }
                if (LoaderSettings.ProductSuppliers) { Load_eProductSupplier_32(cfdi32, EmiRec); }
                if (LoaderSettings.ProductEmployees) { Load_eEmployeeConcept_32(dataSetXml, cfdi32, EmiRec); }
            }
            catch (Exception ex)
            {
                RemoveRowTablesBulk(_rowGMaestra, _rowGComprobanteEnc, _estapa, _estapa < 10);
                throw new Exception("Load_gMaestra_32All: " + ex.Message);
            }
        }
    }
}
