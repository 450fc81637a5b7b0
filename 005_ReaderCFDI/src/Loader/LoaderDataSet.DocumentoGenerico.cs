/*
 * Fills tables of the shared DataSet data for the loader. LoadImpuestoLocales turns the first
 * implocal:ImpuestosLocales element of a body into one header row plus one child row per local
 * transfer or withholding, linked by the header's number. InsertGenericDOC clones the rows of an
 * already loaded document into a new document. It finds them by old master number, voucher number,
 * UUID or detail GUID, and passes each table to CopyRow, which duplicates matching rows and
 * overwrites chosen columns. Parents are copied before children so each child copy can point at
 * its parent's new number, and new numbers come from each table's current row count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        #region Methods

        #region Implements

        /// <summary>
        /// Only the first element named implocal:ImpuestosLocales is used, because the break at the
        /// end of its branch leaves the loop over Body. IdMaestra is stored as IdgMaestra in the
        /// header and in every child row.
        /// </summary>
        private void LoadImpuestoLocales(List<XmlElement> Body, int IdMaestra)
        {
            try
            {
                foreach (XmlElement Node in Body)
                {
                    if (Node.Name == "implocal:ImpuestosLocales")
                    {
                        // The header number is the row count plus one, so 2 existing rows give
                        // CVE_ENC and NUM_DOC 3. The same value links the child rows through
                        // IdImpuestoLocal, and it is set before the attribute check, so children
                        // get it whether or not a header row is added.
                        int IdLocal = data.Tables["ImpuestosLocales"].Rows.Count + 1;
                        if (Node.Attributes.Count > 0)
                        {
                            DataRow Local = data.Tables["ImpuestosLocales"].NewRow();
                            Local["CVE_ENC"] = IdLocal;
                            Local["CVE_BLOQ"] = DBNull.Value;
                            Local["NUM_DOC"] = IdLocal;
                            Local["FHA_ALTA"] = DateTime.Now;
                            Local["FHA_CAMBIO"] = DBNull.Value;
                            Local["USUARIO"] = LoaderSettings.User;
                            Local["ULTIMOUSR"] = DBNull.Value;
                            Local["ACTUALIZADO"] = DBNull.Value;
                            Local["NUMDOCPADRE"] = 0;
                            Local["BLQPADRE"] = 0;
                            Local["CONT_ENC"] = 1;
                            Local["IdgMaestra"] = IdMaestra;

                            foreach (XmlAttribute atr in Node.Attributes)
                            {
                                // Attribute names are compared in lower case, so Version, version
                                // and VERSION all land in the same column. Values are stored as
                                // the raw attribute text, and any other attribute is ignored.
                                switch (atr.Name.ToLower())
                                {
                                    case "version":
                                        Local["Version"] = atr.Value;
                                        break;

                                    case "totalderetenciones":
                                        Local["TotaldeRetenciones"] = atr.Value;
                                        break;

                                    case "totaldetraslados":
                                        Local["TotaldeTraslados"] = atr.Value;
                                        break;
                                }
                            }

                            Local.Table.Rows.Add(Local);
                        }

                        // With no child nodes this break exits the loop over Body, which ends the
                        // method.
                        if (!Node.HasChildNodes)
                            break;

                        foreach (XmlNode Child in Node.ChildNodes)
                        {
                            // Only children with the implocal prefix are read, and the comparison
                            // is case-sensitive; whitespace text nodes have an empty prefix and
                            // are skipped.
                            if (Child.Prefix.Equals("implocal"))
                            {
                                if (Child.Name == "implocal:TrasladosLocales")
                                {
                                    // Each transfer row is numbered from the table's count at the
                                    // moment it is built, so successive transfers get consecutive
                                    // numbers past the existing rows: 4 rows mean the next
                                    // transfer gets CVE_ENC and NUM_DOC 5. Withholdings below are
                                    // numbered the same way in their own table.
                                    int IdTraslados = data.Tables["ImpuestosTrasladosLocales"].Rows.Count;
                                    DataRow Traslado = data.Tables["ImpuestosTrasladosLocales"].NewRow();
                                    Traslado["CVE_ENC"] = IdTraslados + 1;
                                    Traslado["CVE_BLOQ"] = DBNull.Value;
                                    Traslado["NUM_DOC"] = IdTraslados + 1;
                                    Traslado["FHA_ALTA"] = DateTime.Now;
                                    Traslado["FHA_CAMBIO"] = DBNull.Value;
                                    Traslado["USUARIO"] = LoaderSettings.User;
                                    Traslado["ULTIMOUSR"] = DBNull.Value;
                                    Traslado["ACTUALIZADO"] = DBNull.Value;
                                    Traslado["NUMDOCPADRE"] = 0;
                                    Traslado["BLQPADRE"] = 0;
                                    Traslado["CONT_ENC"] = 1;
                                    Traslado["IdgMaestra"] = IdMaestra;
                                    Traslado["IdImpuestoLocal"] = IdLocal;

                                    foreach (XmlAttribute atrL in Child.Attributes)
                                    {
                                        switch (atrL.Name.ToLower())
                                        {
                                            case "imploctrasladado":
                                                // The tax name is upper-cased only for matching.
                                                // DERSAN and DERECHO DE SANEAMIENTO, in any case,
                                                // both give the alias DERSAN, any other name becomes
                                                // its own alias, and ImpLocTrasladado keeps the
                                                // original text.
                                                switch (atrL.Value.ToUpper())
                                                {
                                                    case "DERSAN":
                                                        Traslado["TextAlias"] = "DERSAN";
                                                        break;

                                                    case "DERECHO DE SANEAMIENTO":
                                                        Traslado["TextAlias"] = "DERSAN";
                                                        break;

                                                    default:
                                                        Traslado["TextAlias"] = atrL.Value;
                                                        break;
                                                }

                                                Traslado["ImpLocTrasladado"] = atrL.Value;
                                                break;

                                            case "tasadetraslado":
                                                Traslado["TasadeTraslado"] = atrL.Value;
                                                break;

                                            case "importe":
                                                Traslado["Importe"] = atrL.Value;
                                                break;
                                        }
                                    }

                                    Traslado.Table.Rows.Add(Traslado);
                                }

                                if (Child.Name == "implocal:RetencionesLocales")
                                {
                                    int IdRetenciones = data.Tables["ImpuestosRetencionesLocales"].Rows.Count;
                                    DataRow Retencion = data.Tables["ImpuestosRetencionesLocales"].NewRow();
                                    Retencion["CVE_ENC"] = IdRetenciones + 1;
                                    Retencion["CVE_BLOQ"] = DBNull.Value;
                                    Retencion["NUM_DOC"] = IdRetenciones + 1;
                                    Retencion["FHA_ALTA"] = DateTime.Now;
                                    Retencion["FHA_CAMBIO"] = DBNull.Value;
                                    Retencion["USUARIO"] = LoaderSettings.User;
                                    Retencion["ULTIMOUSR"] = DBNull.Value;
                                    Retencion["ACTUALIZADO"] = DBNull.Value;
                                    Retencion["NUMDOCPADRE"] = 0;
                                    Retencion["BLQPADRE"] = 0;
                                    Retencion["CONT_ENC"] = 1;
                                    Retencion["IdgMaestra"] = IdMaestra;
                                    Retencion["IdImpuestoLocal"] = IdLocal;

                                    foreach (XmlAttribute atrL in Child.Attributes)
                                    {
                                        switch (atrL.Name.ToLower())
                                        {
                                            case "implocretenido":
                                                // Withholdings use the same aliasing with only ISN
                                                // normalised, so isn gives alias ISN while
                                                // ImpLocRetenido stays isn.
                                                if (atrL.Value.ToUpper() == "ISN")
                                                {
                                                    Retencion["TextAlias"] = "ISN";
                                                }
                                                else
                                                {
                                                    Retencion["TextAlias"] = atrL.Value;
                                                }    
                                                Retencion["ImpLocRetenido"] = atrL.Value;
                                                break;

                                            case "tasaderetencion":
                                                Retencion["TasadeRetencion"] = atrL.Value;
                                                break;

                                            case "importe":
                                                Retencion["Importe"] = atrL.Value;
                                                break;
                                        }
                                    }

                                    Retencion.Table.Rows.Add(Retencion);
                                }
                            }
                        }

                        // Leaves the Body loop once the first local-taxes element has been
                        // handled.
                        break;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Ex is formatted with its ToString, so the message keeps the inner exception's
                // full text and stack trace after the method name.
                throw new Exception(string.Format("LoadImpuestoLocales: {0}", Ex));
            }
        }

        /// <summary>
        /// Copies the document numbered IdMaestra and IdComprobante, whose UUID is UUID, as a new
        /// document under UUIDGeneric. The new master and voucher numbers are the given ones plus
        /// one. They are written back through the ref parameters only after every table has been
        /// copied, so on failure they stay unchanged, but rows already appended remain in data.
        /// Nomina and Pago choose master column overrides; with both true, the second Add of
        /// FechaPago throws and the call fails.
        /// </summary>
        private void InsertGenericDOC(ref int IdMaestra, ref int IdComprobante, string UUID, string UUIDGeneric, bool Nomina, double subtotalNomina, double totalNomina, double descuentoNomina, string ClaveNomina, string TipoNomina,
            bool Pago, DateTime FechaPago, decimal MontoPago, string VersionPago, string Periodicidad, string sFechaPago)
        {
            try
            {
                Dictionary<string, string> gMaestra = new Dictionary<string, string>();
                Dictionary<string, string> gComprobanteENC = new Dictionary<string, string>();
                Dictionary<string, string> gComprobanteDET = new Dictionary<string, string>();
                Dictionary<string, string> ImpuestoProducto = new Dictionary<string, string>();
                Dictionary<string, string> ImpuestosTraslados = new Dictionary<string, string>();
                Dictionary<string, string> ImpuestosRetenciones = new Dictionary<string, string>();
                Dictionary<string, string> ImpuestosTotales = new Dictionary<string, string>();
                Dictionary<string, string> ValesDespensaENC = new Dictionary<string, string>();
                Dictionary<string, string> ValesDeDespensaDET = new Dictionary<string, string>();
                Dictionary<string, string> ComercioExterior = new Dictionary<string, string>();
                Dictionary<string, string> ComercioExteriorMercancia = new Dictionary<string, string>();
                Dictionary<string, string> MercanciaDescripcionEspecifica = new Dictionary<string, string>();
                Dictionary<string, string> ComplementosPagosTotales = new Dictionary<string, string>();
                // The given numbers select the source rows, and the incremented copies label the
                // new rows.
                int nIdMaestra = IdMaestra;
                int nIdComprobante = IdComprobante;
                nIdMaestra++;
                // The payroll copy takes the given totals, keys, periodicity and payment date
                // instead of the source values, and its Xml is emptied. The doubles are turned
                // into text with the current culture.
                if (Nomina)
                {
                    gMaestra.Add("Subtotal", subtotalNomina.ToString());
                    gMaestra.Add("Total", totalNomina.ToString());
                    gMaestra.Add("Descuento", descuentoNomina.ToString());
                    gMaestra.Add("ClaveNomina", ClaveNomina.ToString());
                    gMaestra.Add("TipoNomina", TipoNomina.ToString());
                    gMaestra.Add("PeriodicidadPago", Periodicidad.ToString());
                    gMaestra.Add("FechaPago", sFechaPago.ToString());
                    gMaestra.Add("Xml", "");

                }
                if (Pago)
                {

                    // Only version 2.0 payments copy total rows. These are found by OperacionId
                    // equal to the source master number and are re-pointed to the new master
                    // number.
                    if (VersionPago == "2.0")
                    {


                        // The next NUM_DOC after the table's rows is the copies' first one.
                        int IDCF = data.Tables["ComplementosPagosTotales"].Rows.Count + 1;
                        ComplementosPagosTotales.Add("OperacionId", nIdMaestra.ToString());
                        CopyRow("ComplementosPagosTotales", IDCF, "NUM_DOC", ComplementosPagosTotales, "OperacionId", IdMaestra.ToString(), "NUMERO");
                    }
                    // FechaPago and MontoPago are turned into text with the current culture, and
                    // Xml is emptied as for payroll.
                    gMaestra.Add("FechaPago", FechaPago.ToString());
                    gMaestra.Add("MontoPago", MontoPago.ToString());
                    gMaestra.Add("Xml", "");
                }

                gMaestra.Add("UUID", UUIDGeneric);
                gMaestra.Add("NUM_DOC", nIdMaestra.ToString());
                // IdMaestra is passed as the numbering start, but the NUM_DOC entry in gMaestra is
                // written afterwards and wins. With IdMaestra 7, the source row with NUM_DOC 7 is
                // copied, first given NUM_DOC 7 and then 8 from the dictionary.
                CopyRow("gMaestra", IdMaestra, "NUM_DOC", gMaestra, "NUM_DOC", IdMaestra.ToString(), "NUMERO");

                nIdComprobante++;
                if (Nomina)
                {
                    gComprobanteENC.Add("Subtotal", subtotalNomina.ToString());
                    gComprobanteENC.Add("Total", totalNomina.ToString());
                }
                gComprobanteENC.Add("UUID", UUIDGeneric);
                gComprobanteENC.Add("NUM_DOC", nIdComprobante.ToString());
                gComprobanteENC.Add("IdgMaestra", nIdMaestra.ToString());
                // The voucher header follows the same pattern: the source row numbered
                // IdComprobante is copied with the new voucher number, the new UUID and an
                // IdgMaestra that points at the new master row.
                CopyRow("gComprobanteENC", IdComprobante, "NUM_DOC", gComprobanteENC, "NUM_DOC", IdComprobante.ToString(), "NUMERO");

                // Details are handled one at a time because each needs its own fresh GUID, the key
                // that ties a detail to its ImpuestoProducto rows.
                DataRow[] GComprobanteDet = data.Tables["gComprobanteDET"].Select(string.Format("{0}={1}", "NUM_DOC", IdComprobante));

                if (GComprobanteDet != null && GComprobanteDet.Length > 0)
                {
                    foreach (DataRow dt in GComprobanteDet)
                    {
                        Guid newGuid = Guid.NewGuid();
                        string oldGuid = dt["ClaveGuidDet"].ToString();
                        // The dictionary is reused across details, and indexer assignment
                        // overwrites the earlier values where Add would throw.
                        gComprobanteDET["NUM_DOC"] = nIdComprobante.ToString();
                        gComprobanteDET["ClaveGuidDet"] = newGuid.ToString();

                        // IdTable 0 turns numbering off, so the copy keeps every column except
                        // NUM_DOC and ClaveGuidDet. The source detail is found by its old GUID.
                        CopyRow("gComprobanteDET", 0, "", gComprobanteDET, "ClaveGuidDet", oldGuid, "TEXTO");

                        // That detail's product tax rows are copied with NUM_DOCs from count plus
                        // one and re-pointed to the new GUID.
                        int IDCF = data.Tables["ImpuestoProducto"].Rows.Count + 1;

                        ImpuestoProducto["ClaveGuidDet"] = newGuid.ToString();
                        CopyRow("ImpuestoProducto", IDCF, "NUM_DOC", ImpuestoProducto, "ClaveGuidDet", oldGuid, "TEXTO");
                    }
                }

                // Transfer and withholding tax rows are matched by an IdComprobante equal to the
                // source master number, not the voucher number, and are moved to the new master
                // number.
                int ITS = data.Tables["ImpuestosTraslados"].Rows.Count + 1;
                ImpuestosTraslados.Add("IdComprobante", nIdMaestra.ToString());
                CopyRow("ImpuestosTraslados", ITS, "NUM_DOC", ImpuestosTraslados, "IdComprobante", IdMaestra.ToString(), "NUMERO");

                int IRT = data.Tables["ImpuestosRetenciones"].Rows.Count + 1;
                ImpuestosRetenciones.Add("IdComprobante", nIdMaestra.ToString());
                CopyRow("ImpuestosRetenciones", IRT, "NUM_DOC", ImpuestosRetenciones, "IdComprobante", IdMaestra.ToString(), "NUMERO");

                // AddendaNumOrden rows are found by the source UUID, copied under the new UUID and
                // numbered from count plus one.
                int ANO = data.Tables["AddendaNumOrden"].Rows.Count + 1;
                ImpuestosTotales.Add("UUID", UUIDGeneric);
                CopyRow("AddendaNumOrden", ANO, "NUM_DOC", ImpuestosTotales, "UUID", UUID, "TEXTO");

                // Each matching header gets the next number after the row count, which is read
                // once before the loop and then incremented. With 3 rows and 2 matches, the copies
                // get 4 and 5. The DET rows of each header, matched by its old NUM_DOC, are copied
                // with the new number.
                DataRow[] VDDENC = data.Tables["ValesDeDespensaENC"].Select("UUID = '" + UUID + "'");

                if (VDDENC != null && VDDENC.Length > 0)
                {
                    int IVDD = data.Tables["ValesDeDespensaENC"].Rows.Count;
                    foreach (DataRow dt in VDDENC)
                    {
                        IVDD++;
                        int IDOld = Convert.ToInt32(dt["NUM_DOC"]);

                        ValesDespensaENC["NUM_DOC"] = IVDD.ToString();
                        ValesDespensaENC["UUID"] = UUIDGeneric;

                        // IdTable 0 means NUM_DOC comes only from the dictionary.
                        CopyRow("ValesDeDespensaENC", 0, "", ValesDespensaENC, "NUM_DOC", IDOld.ToString(), "NUMERO");

                        ValesDeDespensaDET["NUM_DOC"] = IVDD.ToString();

                        CopyRow("ValesDeDespensaDET", 0, "", ValesDeDespensaDET, "NUM_DOC", IDOld.ToString(), "NUMERO");
                    }
                }

                // Foreign-trade data is a three-level chain. Each ComercioExterior row of the
                // source master gets a new NUM_DOC and the new master number. Its
                // ComercioExteriorMercancia rows, whose OperacionId is the old parent NUM_DOC, are
                // copied to point at the new one, and each goods row's
                // MercanciaDescripcionEspecifica rows follow the same way.
                DataRow[] ComEx = data.Tables["ComercioExterior"].Select(string.Format("{0}={1}", "OperacionId", IdMaestra));

                if (ComEx != null && ComEx.Length > 0)
                {
                    int ICE = data.Tables["ComercioExterior"].Rows.Count;
                    foreach (DataRow dt in ComEx)
                    {
                        ICE++;
                        int IDOld = Convert.ToInt32(dt["NUM_DOC"]);

                        ComercioExterior["NUM_DOC"] = ICE.ToString();
                        ComercioExterior["OperacionId"] = nIdMaestra.ToString();

                        CopyRow("ComercioExterior", 0, "", ComercioExterior, "NUM_DOC", IDOld.ToString(), "NUMERO");

                        DataRow[] ComMer = data.Tables["ComercioExteriorMercancia"].Select(string.Format("{0}={1}", "OperacionId", IDOld));

                        if (ComMer != null && ComMer.Length > 0)
                        {
                            // This count is read again for each parent, so it already includes
                            // goods rows copied for earlier parents.
                            int ICEM = data.Tables["ComercioExteriorMercancia"].Rows.Count;

                            foreach (DataRow dtm in ComMer)
                            {
                                ICEM++;
                                int IDCEMOld = Convert.ToInt32(dtm["NUM_DOC"]);

                                ComercioExteriorMercancia["NUM_DOC"] = ICEM.ToString();
                                ComercioExteriorMercancia["OperacionId"] = ICE.ToString();

                                CopyRow("ComercioExteriorMercancia", 0, "", ComercioExteriorMercancia, "NUM_DOC", IDCEMOld.ToString(), "NUMERO");

                                // Descriptions start at count plus one and use CopyRow's own
                                // numbering, so several descriptions of one goods row get
                                // consecutive NUM_DOCs.
                                int IMDE = data.Tables["MercanciaDescripcionEspecifica"].Rows.Count + 1;

                                MercanciaDescripcionEspecifica["OperacionId"] = ICEM.ToString();

                                CopyRow("MercanciaDescripcionEspecifica", IMDE, "NUM_DOC", MercanciaDescripcionEspecifica, "OperacionId", IDCEMOld.ToString(), "NUMERO");
                            }
                        }
                    }
                }

                Dictionary<string, string> ECDC = new Dictionary<string, string>();
                ECDC.Add("UUID", UUIDGeneric);
                // Numbering here starts at the row count itself rather than count plus one, so
                // with 5 rows the first copy gets NUM_DOC 5.
                int IECDC = data.Tables["EstadoDeCuentaCombustible"].Rows.Count;
                CopyRow("EstadoDeCuentaCombustible", IECDC, "NUM_DOC", ECDC, "UUID", UUID, "TEXTO");
                // These are written back last, so the caller sees the new numbers only after a
                // complete copy.
                IdMaestra = nIdMaestra;
                IdComprobante = nIdComprobante;
            }
            catch (Exception Ex)
            {
                // Only the message is kept; the inner exception and its stack trace are dropped.
                throw new Exception("InsertGenericDOC: " + Ex.Message);
            }
        }

        /// <summary>
        /// Duplicates every row of Table where ConditionField equals ValueField and appends the
        /// copies to the same table. TypeField sets the filter form: TEXTO or FECHA quote the
        /// value, NUMERO uses it bare, and any other value leaves the filter empty, which selects
        /// every row. When IdTable is positive and FieldId is given, copies are numbered IdTable,
        /// IdTable+1 and so on in FieldId. Param entries are written last and override both copied
        /// and numbered values.
        /// </summary>
        private void CopyRow(string Table, int IdTable, string FieldId, Dictionary<string, string> Param, string ConditionField, string ValueField, string TypeField)
        {
            try
            {
                string Condition = "";

                if (TypeField.ToUpper() == "TEXTO" || TypeField.ToUpper() == "FECHA")
                {
                    // ValueField goes between single quotes exactly as given, as in
                    // ClaveGuidDet='<guid text>'.
                    Condition = ConditionField + "='" + ValueField + "'";
                }
                else if (TypeField.ToUpper() == "NUMERO")
                {
                    Condition = ConditionField + "=" + ValueField;
                }

                // Select returns an array snapshot, so copies appended in the loop are not matched
                // again.
                DataRow[] Rows = data.Tables[Table].Select(Condition).ToArray();

                if (Rows != null && Rows.Length > 0)
                {
                    foreach (DataRow r in Rows)
                    {
                        DataRow nc = data.Tables[Table].NewRow();
                        // ItemArray copies every column value, including the key and parent
                        // columns that Param may then replace.
                        nc.ItemArray = r.ItemArray;

                        if (IdTable > 0 && !string.IsNullOrEmpty(FieldId))
                        {
                            // Post-increment gives the first copy IdTable and each following copy
                            // one more.
                            nc[FieldId] = IdTable++;
                        }

                        foreach (var item in Param)
                        {
                            // Values are assigned as strings, and the DataRow converts them to
                            // each column's type, so text that does not parse for that type
                            // throws.
                            nc[item.Key.ToString()] = item.Value.ToString();
                        }

                        data.Tables[Table].Rows.Add(nc);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Rethrows with the message only, and rows already added by this call stay in the
                // table.
                throw new Exception(Ex.Message);
            }

        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Plain settings holder with no behaviour of its own. Its flags choose what to import and how
    /// files are handled, alongside request identifiers, company RFC, date range, groupings, user
    /// and connection string.
    /// </summary>
    public class LoaderSettingsDto
    {

        #region Properties
        public bool Clients { get; set; }

        public bool Suppliers { get; set; }

        public bool Employees { get; set; }

        public bool Products { get; set; }

        public bool ProductSuppliers { get; set; }

        public bool ProductEmployees { get; set; }

        public bool KeepFiles { get; set; }

        public bool Overwrite { get; set; }

        public string FolderErrorsDefault { get; set; }

        public string IdSolicitud { get; set; }

        public int SolicitudId { get; set; }

        public string RFCCompany { get; set; }

        public string TipoFecha { get; set; }

        public Import.TypesEnums.TypeImport ImportType { get; set; }

        public List<Import.AroupingsDto> Aroupings { get; set; }

        public string User { get; set; }

        public DateTime FechaInicial { get; set; }

        public DateTime FechaFinal { get; set; }

        public bool Emitidos { get; set; }

        public string ConnectionString { get; set; }
        #endregion

    }
}
