/*
 * Imports Divisas complement data from stored SAT invoice XML into a bulk-insert table, and
 * describes the book and template that hold it. LoadData walks a date range on a background task
 * and pulls XML rows from CLS_Divisas_DAL in pages. It passes each document to addDivisa, which
 * cleans it through IsValid (accent and spacing fixes, Addenda removal, pruning of complements)
 * and then has LoadDivisas append one row to the shared data set. After each page the collected
 * Divisas rows are bulk-inserted and the buffer is cleared. Progress and errors go back through
 * the callback as SetMessageToSplash and MessageShowError events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.Divisas;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Divisas;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BackgroundTask;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.Divisas
{
    public class CLS_Divisas_BAL
    {
        #region "Public Const and Vars"
        public const string TemplateVersion = "0.0.0.2";

        /// <summary>
        /// The value is stored in the DAL, not here: setting it changes the connection DivisasDAL
        /// uses, and LoadData copies it onto the extra instances it creates for inserts.
        /// </summary>
        public string ConnectionString
        {
            get { return DivisasDAL.ConnectionString; }
            set { DivisasDAL.ConnectionString = value; }
        }

        /// <summary>
        /// Used as the book name and the header table name; the detail table name is this plus DET.
        /// </summary>
        public const string BookName = "DivisasSAT";
        #endregion

        #region "Private Const and Vars"
        private CLS_Divisas_DAL DivisasDAL;
        /// <summary>
        /// Buffer of parsed rows. LoadDivisas appends to its Divisas table, and LoadData flushes
        /// and clears it after each page, so between flushes it holds at most one page's rows. It
        /// belongs to the instance, so two LoadData runs on the same instance would mix their rows
        /// in it.
        /// </summary>
        private DataSet data;
        #endregion

        #region Constructores y Destructores

        public CLS_Divisas_BAL()
        {
            DivisasDAL = new CLS_Divisas_DAL();

            // The dataset must include a table named Divisas with the columns LoadDivisas sets;
            // otherwise NewRow there fails.
            data = CLS_SchemaTables.StructureGenericDataset();
        }
        
        #endregion

        #region Metodos Base Divisas

        /// <summary>
        /// An Id above zero means an existing record and goes to Update; anything else goes to
        /// Insert, and the DAL's return value is passed back. A null argument returns 0 without
        /// touching the database. Errors are rethrown carrying only the original message.
        /// </summary>
        public int Save(CLS_Divisas_Info Divisas_Info)
        {
            try
            {
                if (Divisas_Info != null)
                {
                    if (Divisas_Info.Id > 0)
                        return DivisasDAL.Update(Divisas_Info);
                    else
                        return DivisasDAL.Insert(Divisas_Info);
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }

            return 0;
        }

        #endregion

        #region MetodosColecciones Divisas

        /// <summary>
        /// A null or empty table is ignored; otherwise the whole table goes to the DAL in one bulk
        /// call, and failures come back prefixed with "Insert: ".
        /// </summary>
        public void Insert(DataTable dtdivisas)
        {
            try
            {
                if (dtdivisas != null && dtdivisas.Rows.Count > 0)
                    DivisasDAL.InsertBulk(dtdivisas);
            }
            catch (Exception ex)
            {
                throw new Exception("Insert: " + ex.Message);
            }
        }

        #endregion

        #region Metodos Comunes

        /// <summary>
        /// Returns a running task that catches its own exceptions and reports them as a
        /// MessageShowError event, so the task completes normally even when the load fails. Because
        /// addDivisa throws on a bad document, one failing XML stops the rest of the range.
        /// </summary>
        public Task LoadData(CLS_BackgroundCallBack CallBack, DateTime FechaInicial, DateTime FechaFinal)
        {
            return Task.Run(() =>
            {
                try
                {
                    int total;
                    // dt moves by whole days and keeps FechaInicial's time of day, so the range is
                    // inclusive only up to that time: starting on day 1 at 10:00 with FechaFinal
                    // at 00:00 on day 3 processes days 1 and 2 only. If FechaInicial is later than
                    // FechaFinal, no day runs and only the final message is sent.
                    for (DateTime dt = FechaInicial; dt <= FechaFinal; dt = dt.AddDays(1))
                    {
                        bool exist = true;
                        int paginador = 1;
                        // total adds up the rows of all pages of the current day, while i below
                        // restarts on each page; with two full pages, the second page shows
                        // 1/16000 up to 8000/16000.
                        total = 0;
                        SetMessageToSplash(CallBack, "Procesando Fecha... " + dt.ToString("yyyy - MM - dd"));

                        // Page numbers start at 1 and grow by one per full page.
                        DataTable tablaDatos = DivisasDAL.GetXML(dt, paginador);

                        // A page of exactly 8000 rows counts as full, so another page is fetched;
                        // a shorter page, an empty one or null ends the loop and is handled after
                        // it. For 20,000 rows, the first two pages of 8000 run here and the
                        // 4000-row third page runs below. For exactly 16,000 rows, the third fetch
                        // is empty and nothing more runs.
                        while (exist)
                            if (tablaDatos != null && tablaDatos.Rows.Count != 0 && tablaDatos.Rows.Count == 8000)
                            {
                                // NUM_DOC is read as decimal, so the column must come back with
                                // that type or Field throws.
                                List<string> uuids = tablaDatos.AsEnumerable().Select(row => row.Field<decimal>("NUM_DOC").ToString()).ToList();

                                DivisasDAL.ExistUUID(uuids);
                                int i = 0;
                                total = total + tablaDatos.Rows.Count;
                                foreach (DataRow row in tablaDatos.Rows)
                                {
                                    i++;
                                    SetMessageToSplash(CallBack, string.Format("Procesando...{0}/{1}", i, total));


                                    // Rows with empty XML add nothing to the batch, but they still
                                    // count in i and total.
                                    string xml = row["XMLSAT"].ToString();
                                    if (string.IsNullOrEmpty(xml))
                                    {
                                        continue;
                                    }
                                    // addDivisa appends at most one row to data's Divisas table,
                                    // tied to this NUM_DOC.
                                    addDivisa(xml, Convert.ToInt32(row["NUM_DOC"].ToString()));
                                }
                                DataTable dtDivisasInsert = data.Tables["Divisas"];
                                if (dtDivisasInsert != null && dtDivisasInsert.Rows.Count > 0)
                                {
                                    // The batch is written through a fresh instance rather than
                                    // this one's DivisasDAL, on this instance's connection.
                                    CLS_Divisas_BAL Divisas_BAL = new CLS_Divisas_BAL { ConnectionString = ConnectionString };

                                    Divisas_BAL.Insert(dtDivisasInsert);

                                    // Clearing here empties the buffer, so the next page does not
                                    // insert these rows again.
                                    data.Clear();
                                    dtDivisasInsert.Clear();
                                }

                                tablaDatos.Clear();

                                paginador++;

                                tablaDatos = DivisasDAL.GetXML(dt, paginador);
                            }
                            else
                            {
                                exist = false;
                            }

                        // The last, shorter page of the day gets the same processing as a full
                        // page, but no further page is requested.
                        if (tablaDatos != null && tablaDatos.Rows.Count != 0)
                        {
                            List<string> uuids = tablaDatos.AsEnumerable().Select(row => row.Field<decimal>("NUM_DOC").ToString()).ToList();

                            DivisasDAL.ExistUUID(uuids);
                            int i = 0;
                            total = total + tablaDatos.Rows.Count;
                            foreach (DataRow row in tablaDatos.Rows)
                            {
                                i++;
                                SetMessageToSplash(CallBack, string.Format("Procesando...{0}/{1}", i, total));


                                string xml = row["XMLSAT"].ToString();
                                if (string.IsNullOrEmpty(xml))
                                {
                                    continue;
                                }
                                addDivisa(xml, Convert.ToInt32(row["NUM_DOC"].ToString()));
                            }
                            DataTable dtDivisasInsert = data.Tables["Divisas"];
                            if (dtDivisasInsert != null && dtDivisasInsert.Rows.Count > 0)
                            {
                                CLS_Divisas_BAL Divisas_BAL = new CLS_Divisas_BAL { ConnectionString = ConnectionString };

                                Divisas_BAL.Insert(dtDivisasInsert);

                                data.Clear();
                                dtDivisasInsert.Clear();
                            }

                            tablaDatos.Clear();
                        }
                    }
                    // Sent only after every day has finished without an exception.
                    SetMessageToSplash(CallBack, "Proceso Finalizado");
                }
                catch (Exception ex)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "MessageShowError", MssgGral = "LoadData: " + ex.Message });
                }
            });
        }

        /// <summary>
        /// IsValid rewrites XmlContent through ref, so the dataset is read from the cleaned text,
        /// not the original. Documents without a Divisas table after parsing are skipped without
        /// error. Any failure, including an invalid document, is rethrown prefixed with "addDivisa:
        /// ", which ends LoadData.
        /// </summary>
        private void addDivisa(string XmlContent, int id)
        {
            try
            {
                //Validamos el XML
                if (!IsValid(ref XmlContent))
                    throw new Exception("El XML no es válido.");

                DataSet dataSetXml = new DataSet();

                dataSetXml.ReadXml(new StringReader(XmlContent));


                if (dataSetXml.Tables.Contains("Divisas"))
                {
                    //Cargar los datos de la Maestra
                    LoadDivisas(dataSetXml, id);
                }
                else
                {
                    return;
                }

                CLS_Divisas_Info Divisas_Info = new CLS_Divisas_Info();


            }
            catch (Exception ex)
            {
                throw new Exception("addDivisa: " + ex.Message);
            }
        }

        ///Cargamos los datos de la Maestra Divisas
        private void LoadDivisas(DataSet dataSetXml, int IdMaestra)
        {
            // Builds one row per document. The fixed bookkeeping columns get constants or nulls,
            // USUARIO gets the current login and IdOperacion the source NUM_DOC. UUID, Version and
            // TipoDeOperacion come from the first row of the parsed TimbreFiscalDigital and
            // Divisas tables. The row is only added to data's Divisas table; nothing is written to
            // the database here.
            try
            {
                if (dataSetXml.Tables.Contains("Divisas"))
                {
                    DataRow NewRow = data.Tables["Divisas"].NewRow();

                    NewRow["CVE_ENC"] = 1;
                    NewRow["CVE_BLOQ"] = DBNull.Value;
                    NewRow["NUM_DOC"] = 1;
                    NewRow["FHA_ALTA"] = DateTime.Now;
                    NewRow["FHA_CAMBIO"] = DBNull.Value;
                    NewRow["USUARIO"] = GLOBAL.gUsuario.Login;
                    NewRow["ULTIMOUSR"] = DBNull.Value;
                    NewRow["ACTUALIZADO"] = DBNull.Value;
                    NewRow["NUMDOCPADRE"] = 0;
                    NewRow["BLQPADRE"] = 0;
                    NewRow["CONT_ENC"] = 1;
                    NewRow["IdOperacion"] = IdMaestra;

                    // If the document has no TimbreFiscalDigital table, the indexer yields null
                    // and this line throws, failing the whole document; with several stamps or
                    // Divisas entries, only the first row is used.
                    NewRow["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                    NewRow["Version"] = dataSetXml.Tables["Divisas"].Rows[0]["version"].ToString();
                    NewRow["TipoDeOperacion"] = dataSetXml.Tables["Divisas"].Rows[0]["tipoOperacion"].ToString();
                    NewRow.Table.Rows.Add(NewRow);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("LoadDivisas: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends progress text as a SetMessageToSplash event; Callback must not be null.
        /// </summary>
        private void SetMessageToSplash(CLS_BackgroundCallBack Callback, string Mensaje)
        {
            Callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SetMessageToSplash", MssgGral = Mensaje });
        }

        /// <summary>
        /// Returns true or throws; it never returns false. Through ref it hands back the cleaned
        /// text that addDivisa then parses: the mis-encoded ü and Ü pairs are fixed, double spaces
        /// collapsed, spaces put into NumeroPedimento values, the Addenda removed and the
        /// complements pruned. The final ReadXml only checks that the text loads as a dataset; its
        /// tables are then discarded.
        /// </summary>
        private bool IsValid(ref string XmlContent)
        {
            try
            {
                //Corregimos los acentos
                XmlContent = XmlContent.Replace("Ã¼", "ü").Replace("Ãœ", "Ü");

                ///Corregimos los espacios invalidas                
                XmlContent = XmlContent.Replace("  ", " ");
                // The single Replace pass above turns four spaces into two, not one. Below, the
                // attribute text searched for is 17 characters long, so +18 points at the second
                // character of the value; spaces go in at that point plus 2, 6 and 12, each offset
                // counted in the string as already changed. The next search starts from
                // positionIndex, so each occurrence is handled once.
                var positionIndex = 0;
                while (true)
                {
                    if (XmlContent.IndexOf("NumeroPedimento=\"", positionIndex) == -1)
                        break;
                    positionIndex = XmlContent.IndexOf("NumeroPedimento=\"", positionIndex) + 18;
                    XmlContent = XmlContent.Insert(positionIndex + 2, " ");
                    XmlContent = XmlContent.Insert(positionIndex + 6, " ");
                    XmlContent = XmlContent.Insert(positionIndex + 12, " ");
                }

                //*************************************************************
                //PROCESO PARA ELIMINAR EL NODO ADDENDA ANTES DE PROCESAR CFDI
                //*************************************************************
                RemoveAddendaNode(ref XmlContent);
                //Removemos el Nodo para evitar que el Duplicar cuando hay muchos complementos
                RemoveComplementosNode(ref XmlContent);
                //*************************************************************

                ///Cargamos el XML para aplicar la valgerga final
                StringReader TheReader = new StringReader(XmlContent);
                DataSet dataSetXml = new DataSet();
                // The handlers rename terceros tables and PorCuentadeTerceros relations as ReadXml
                // creates them, giving each a numbered name.
                dataSetXml.Tables.CollectionChanging += Tables_CollectionChanging;
                dataSetXml.Relations.CollectionChanged += Relations_CollectionChanged;

                //Cargamos los datos del XML en tablas.
                dataSetXml.ReadXml(TheReader);

                // Throws only when a Receptor table exists and no Emisor table does; a document
                // with neither passes.
                if (!dataSetXml.Tables.Contains("Emisor") && dataSetXml.Tables.Contains("Receptor"))
                    throw new Exception("Este documento no es valido.");

                //Retornamos el OK
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("IsValid: " + ex.Message);
            }
        }

        /// <summary>
        /// Funcion que busca un nodo Addenda en un documento xml y lo remueve.
        /// </summary>
        private static void RemoveAddendaNode(ref string xmlContent)
        {
            // Empty or whitespace text throws. When GetAddendaNode finds an Addenda, the node is
            // removed from its document and xmlContent is replaced by that document serialized;
            // with no Addenda, the text stays as it came in. The document was parsed from
            // GetAddendaNode's copy, so the rewritten text also carries its Antigüedad to
            // Antiguedad change.
            try
            {
                System.Xml.XmlNode nodoAddendaDoc;

                if (String.IsNullOrWhiteSpace(xmlContent))
                    throw new Exception("El comprobante no tiene Contenido.");

                nodoAddendaDoc = GetAddendaNode(xmlContent);
                if (nodoAddendaDoc != null)
                {
                    System.Xml.XmlNode nodoHijo = nodoAddendaDoc.ParentNode;
                    System.Xml.XmlDocument docXml = nodoHijo.OwnerDocument;

                    nodoHijo.RemoveChild(nodoAddendaDoc);

                    System.IO.StringWriter sw = new System.IO.StringWriter();
                    System.Xml.XmlWriter writter = new System.Xml.XmlTextWriter(
                                                          sw);

                    docXml.WriteTo(writter);

                    xmlContent = sw.ToString();


                }
            }
            catch (Exception ex)
            {
                throw new Exception("RemoveAddendaNode: " + ex.Message);
            }
        }

        /// <summary>
        /// Parses its own copy of the text after replacing Antigüedad with Antiguedad, and looks
        /// only at direct children of the root, so a nested Addenda is not found. It returns the
        /// first child whose name contains Addenda and that has children, still tied to the parsed
        /// document; an empty Addenda, or none, gives null. A root with no children throws.
        /// </summary>
        private static System.Xml.XmlNode GetAddendaNode(string XmlContent)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(XmlContent))
                    throw new Exception("No recibí los parámetros necesarios para ejecutar esta función.");

                XmlContent = XmlContent.Replace("Antigüedad", "Antiguedad");
                System.Xml.XmlDocument oXmlDoc = new System.Xml.XmlDocument();

                try
                {
                    oXmlDoc.LoadXml(XmlContent);
                }
                catch (Exception ex)
                {
                    throw new Exception("Error al cargar el XML: " + ex.Message);
                }

                // Returns the first child of the root whose name contains "Addenda" and that has
                // children; any other document yields null.
                if (oXmlDoc != null && oXmlDoc.DocumentElement != null)
                {
                    System.Xml.XmlNode node = oXmlDoc.DocumentElement;


                    if (node != null && node.ChildNodes != null && node.ChildNodes.Count > 0)
                    {

                        foreach (System.Xml.XmlNode docNode in node.ChildNodes)
                        {
                            //hijos del root del documento
                            if (docNode.Name.Contains("Addenda"))
                            {
                                if (docNode.HasChildNodes)
                                    return docNode;

                            }
                        }
                    }
                    else
                    {
                        throw new Exception("El XML no es válido.");
                    }
                }

                return null;

            }
            catch (Exception ex)
            {
                throw new Exception("GetAddendaNode: " + ex.Message);
            }
        }

        /// <summary>
        /// busca un nodo Complemento en un documento xml y lo remueve.
        /// </summary>
        private static bool RemoveComplementosNode(ref string xmlContent)
        {
            // Returns true on every path that does not throw. If a Nomina or nomina12 Nomina node
            // appears under a Complemento, it returns at once and leaves xmlContent untouched;
            // otherwise it ends by rewriting xmlContent from the changed document. Under each root
            // child whose name contains cfdi:Complemento, children whose upper-cased name contains
            // TIMBREFISCALDIGITAL, PAGOS, IMPUESTOSLOCALES or DIVISAS are kept and the rest
            // removed, which keeps the tables that addDivisa and LoadDivisas read.
            try
            {
                ///Validamos si no es nulo o vasio nuestro Contenido
                if (String.IsNullOrWhiteSpace(xmlContent))
                    throw new Exception("No recibí todos los parámetros para ejecutar esta función.");

                System.Xml.XmlDocument oXmlDoc;

                //cargamos en un documento oXmlDoc
                oXmlDoc = new System.Xml.XmlDocument();
                oXmlDoc.LoadXml(xmlContent);

                //Validamos que el XML no este vasio y sea valido
                System.Xml.XmlNode node = oXmlDoc.DocumentElement;
                if (node == null)
                    throw new Exception("El XML no es válido.");

                foreach (System.Xml.XmlNode docNode in node.ChildNodes)
                {
                    //nivel 1 del XML cfdi:Comprobante
                    if (docNode.Name.ToString().Contains("cfdi:Complemento"))
                    {
                        //si tiene nodos hijos
                        if (docNode.HasChildNodes)
                        {
                            //List.remove
                            List<System.Xml.XmlNode> matches = new List<System.Xml.XmlNode>();
                            // remueve los elementos absorbidos por otros schemas
                            foreach (System.Xml.XmlNode nodo in docNode.ChildNodes)
                            {
                                //Por mientras en lo que desarrollan nomina12 ponemos la valgerga de que si existe nomina regresemos true y no haga nada mas
                                if (nodo.Name.ToString().ToUpper().Contains("nomina:Nomina".ToUpper()) || nodo.Name.ToString().ToUpper().Contains("nomina12:Nomina".ToUpper()))
                                    return true;

                                //Exclusiones de Nodos
                                if (!nodo.Name.ToString().ToUpper().Contains("tfd:TimbreFiscalDigital".ToUpper()) && !nodo.Name.ToString().ToUpper().Contains("TimbreFiscalDigital".ToUpper())
                                    && !nodo.Name.ToString().ToUpper().Contains("pagos10:Pagos".ToUpper()) && !nodo.Name.ToString().ToUpper().Contains("Pagos".ToUpper()))
                                {
                                    if (nodo.Name.ToString().ToUpper().Contains("implocal:ImpuestosLocales".ToUpper()) || nodo.Name.ToString().ToUpper().Contains("ImpuestosLocales".ToUpper()))
                                        continue;

                                    if (nodo.Name.ToString().ToUpper().Contains("divisas:Divisas".ToUpper()) || nodo.Name.ToString().ToUpper().Contains("Divisas".ToUpper()))
                                        continue;

                                    matches.Add(nodo);
                                }
                            }
                            // Removal waits until the loop ends because removing children while
                            // walking ChildNodes would change the collection being walked.
                            matches.ForEach(x => docNode.RemoveChild(x));
                        }
                    }

                    if (docNode.Name.ToString().Contains("cfdi:Conceptos"))
                    {
                        if (docNode.HasChildNodes)
                        {
                            foreach (System.Xml.XmlNode conceptos in docNode.ChildNodes)
                            {
                                if (conceptos.Name.ToString().ToUpper().Contains("cfdi: Concepto".ToUpper()))
                                {
                                    foreach (System.Xml.XmlNode compConceptos in conceptos.ChildNodes)
                                    {
                                        if (compConceptos.Name.ToString().ToUpper().Contains("cfdi:ComplementoConcepto".ToUpper()) || compConceptos.Name.ToString().ToUpper().Contains("ComplementoConcepto".ToUpper()))
                                        {
                                            conceptos.RemoveChild(compConceptos);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }

                #region trasformar XML

                System.IO.StringWriter sw = new System.IO.StringWriter();
                System.Xml.XmlWriter writter = new System.Xml.XmlTextWriter(sw);

                oXmlDoc.WriteTo(writter);

                xmlContent = sw.ToString();

                return true;
                #endregion
            }
            catch (Exception ex)
            {
                throw new Exception("RemoveComplementosNode: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs as ReadXml adds each table in IsValid. A table with the terceros prefix gets
        /// DataSetCounter appended to its name before it is added, and the counter then advances,
        /// so the first becomes name0 and the next name1.
        /// </summary>
        private void Tables_CollectionChanging(object sender, System.ComponentModel.CollectionChangeEventArgs e)
        {
            DataTable tbl = (DataTable)e.Element;
            if (tbl.Prefix.Equals("terceros"))
            {
                tbl.TableName = tbl.TableName + DataSetCounter;
                DataSetCounter++;
            }
        }
        /// <summary>
        /// Shared by both handlers and kept across documents, since it lives on the instance and is
        /// never reset, so the suffixes keep growing through a whole LoadData run.
        /// </summary>
        private int DataSetCounter = 0;
        /// <summary>
        /// Applies the same numbering to relations whose child table is PorCuentadeTerceros: the
        /// child table and the relation both get the current counter, then it advances. The cast
        /// assumes the event args are CollectionChangeEventArgs.
        /// </summary>
        private void Relations_CollectionChanged(object sender, EventArgs e)
        {
            System.ComponentModel.CollectionChangeEventArgs data = (System.ComponentModel.CollectionChangeEventArgs)e;
            DataRelation rel = ((DataRelation)data.Element);
            if (rel.ChildTable.TableName.Equals("PorCuentadeTerceros"))
            {
                rel.ChildTable.TableName = rel.ChildTable.TableName + DataSetCounter;
                rel.RelationName = rel.RelationName + DataSetCounter;
                DataSetCounter++;
            }
        }

        /// <summary>
        /// Delegates to the DAL; failures are rethrown prefixed with "DeleteExistTable: ".
        /// </summary>
        public void RenameExistTable()
        {
            try
            {
                DivisasDAL.RenameExistTable();
            }
            catch (Exception ex)
            {
                throw new Exception("DeleteExistTable: " + ex.Message);
            }
        }
        #endregion

        #region Eventos

        /// <summary>
        /// Describes the DivisasSAT book: a header table named after BookName, a detail table with
        /// DET appended, and a template at TemplateVersion holding the fields from
        /// GetTemplateFields. Failures are rethrown prefixed with "GetBookStructure: ".
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var BookInfo = new CLS_BookInfo();


                BookInfo.Name = BookName;
                BookInfo.Description = "Almacena las divisas de las Facturas";
                BookInfo.IsForModule = true;
                BookInfo.Status = CLS_BookInfo.eStatus.Activo;
                BookInfo.HeaderTableName = BookName;
                BookInfo.DetailTableName = BookName + "DET";

                var Template = new CLS_Template()
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields(),
                };

                return new CLS_BookStructure(AssemblyName, BookInfo, "Book para almacenar las divisas", Template);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Four header-section fields (type E) stacked in one column: X stays 5, Y steps by 25 from
        /// 30 to 105, TabIndex by 4 from 4 to 16, and BaseField goes from 2 to 5; none is
        /// mandatory. Their names match the columns LoadDivisas fills, and UUID's length of 36 fits
        /// the standard hyphenated UUID text.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            CLS_Template_Field_Collection fields = new CLS_Template_Field_Collection();
            CLS_Template_Fields f;
            //*****************
            f = new CLS_Template_Fields();
            f.SectionType = Char.Parse("E");
            f.FieldType = "NUMERO";
            f.FieldName = "IdOperacion";
            f.Description = "IdOperacion";
            f.Coord_X = 5;
            f.Coord_Y = 30;
            f.isMandatory = false;
            f.BaseField = 2;
            f.Width = 112;
            f.ActualizaChecka = true;
            f.TabIndex = 4;
            f.Length = 10;
            fields.Add(f);

            f = new CLS_Template_Fields();
            f.SectionType = Char.Parse("E");
            f.FieldType = "TEXTO";
            f.FieldName = "UUID";
            f.Description = "UUID del SAT";
            f.Coord_X = 5;
            f.Coord_Y = 55;
            f.isMandatory = false;
            f.BaseField = 3;
            f.Width = 112;
            f.ActualizaChecka = true;
            f.TabIndex = 8;
            f.Length = 36;
            fields.Add(f);

            f = new CLS_Template_Fields();
            f.SectionType = Char.Parse("E");
            f.FieldType = "TEXTO";
            f.FieldName = "TipoDeOperacion";
            f.Description = "Tipo de Operacion";
            f.Coord_X = 5;
            f.Coord_Y = 80;
            f.isMandatory = false;
            f.BaseField = 4;
            f.Width = 112;
            f.ActualizaChecka = true;
            f.TabIndex = 12;
            f.Length = 10;
            fields.Add(f);

            f = new CLS_Template_Fields();
            f.SectionType = Char.Parse("E");
            f.FieldType = "TEXTO";
            f.FieldName = "Version";
            f.Description = "Version";
            f.Coord_X = 5;
            f.Coord_Y = 105;
            f.isMandatory = false;
            f.BaseField = 5;
            f.Width = 112;
            f.ActualizaChecka = true;
            f.TabIndex = 16;
            f.Length = 10;
            fields.Add(f);
            return fields;
        }

        #endregion



    }

}
