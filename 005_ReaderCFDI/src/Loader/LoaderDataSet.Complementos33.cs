/*
 * Copies two kinds of XML complement from a parsed comprobante into rows of the loader's shared
 * data tables. One method walks Pago elements and their DoctoRelacionado, Impuestos, Retencion and
 * Traslado children. The other walks cce11:ComercioExterior elements, their Emisor, Propietario,
 * Receptor and Destinatario parts, and their Mercancia and DescripcionesEspecificas entries. Each
 * new row gets a 1-based NUM_DOC, which is its table's row count plus one. Child rows point to
 * their parent through OperacionId, which holds the parent's number. Each parent number must
 * therefore be computed before its children are built.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using CFDlibSerializer.Entities.v3;
using ReaderCFDI.Entities.LoaderEntities;
using ContaDBF.Entities;
using CFDlibSerializer.Entities.Cfd33;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Reads the first complement element whose prefix passes the filter below. Each Pago under
        /// it becomes a ComplementosPagosPago row, with rows for its related documents, tax totals,
        /// withholdings and transfers. IdMaestra is used as a 1-based index into gMaestra to fetch
        /// the invoice UUID, so that row must already be present. IdComprobante is only handed on
        /// to InsertGenericDOC for the second and later Pago elements.
        /// </summary>
        private void Load_ComplementosPagos_33(CFDlibSerializer.Entities.Cfd33.Comprobante comprobante, int IdMaestra, int IdComprobante)
        {
            try
            {
                // Nothing is written when the complement list is null or empty. Complemento itself
                // is dereferenced before the test, so it has to be non-null.
                if (comprobante.Complemento.Any != null && comprobante.Complemento.Any.Count() > 0)
                {
                    // Prefixes in this array mark complements to skip, unless the payment test
                    // below accepts them first.
                    string[] tfd = new string[] { "tfd", "registrofiscal" };
                    string Prefix = "";
                    string pagos = "pago10";
                    // Each element is a whole complement; the break at the end of the processing
                    // block stops this loop after the first accepted one.
                    foreach (XmlElement complemento in comprobante.Complemento.Any)
                    {
                        Prefix = complemento.Prefix;
                        // A complement is processed when its prefix is a substring of "pago10" or
                        // is not in the skip list. "tfd" fails both tests and is skipped, while
                        // "pago10" passes the first. An unprefixed element has Prefix "", which is
                        // a substring of every string, so it always passes.
                        if (pagos.Contains(Prefix) || !tfd.Contains(Prefix))
                        {
                            // Tag and child names below are compared as qualified names, so the
                            // prefix and a colon are prepended. With prefix "pago10" the search is
                            // for "pago10:Pago"; with no prefix it is for plain "Pago".
                            if (Prefix != "")
                            {
                                Prefix = Prefix + ":";
                            }
                            else
                            {
                                Prefix = "";
                            }
                            // GetElementsByTagName matches by qualified name among all descendants
                            // of the complement. Pago elements at any depth are returned in
                            // document order.
                            XmlNodeList Pagos = complemento.GetElementsByTagName(Prefix + "Pago");
                            if (Pagos.Count == 0)
                            {
                                Pagos = complemento.GetElementsByTagName(Prefix + "Pago");
                            }
                            // Counts the Pago elements already handled. Zero marks the first Pago,
                            // which takes a different path below and also decides the suffix of
                            // generated document ids.
                            Int16 ctrpagos = 0;
                            // These copies are passed by ref to InsertGenericDOC. Whatever value
                            // that call leaves in OperacionIdMaestra carries into later iterations
                            // and into each later Pago row's OperacionId.
                            int OperacionIdMaestra = IdMaestra;
                            int OperacionIdComprobante = IdComprobante;
                            // IdMaestra - 1 treats IdMaestra as the 1-based position of the master
                            // row, so IdMaestra 3 reads row index 2. The UUID is read once and
                            // reused for every Pago of this complement.
                            string UuidFactura = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();
                            foreach (XmlNode Pago in Pagos)
                            {
                                // NUM_DOC is this row's 1-based number in ComplementosPagosPago;
                                // with 4 rows already present it is 5. It is also stored as
                                // OperacionId on the DoctoRelacionado and Impuestos rows built for
                                // this Pago, which is how those rows refer back to it.
                                int NUM_DOC = data.Tables["ComplementosPagosPago"].Rows.Count + 1;
                                DataRow rowPago = data.Tables["ComplementosPagosPago"].NewRow();
                                rowPago["CVE_ENC"] = NUM_DOC;
                                rowPago["CVE_BLOQ"] = DBNull.Value;
                                rowPago["NUM_DOC"] = NUM_DOC;
                                // The creation stamp is the local time of loading, not a value
                                // from the XML. The change-tracking columns start as DBNull.
                                rowPago["FHA_ALTA"] = DateTime.Now;
                                rowPago["FHA_CAMBIO"] = DBNull.Value;
                                rowPago["USUARIO"] = this.LoaderSettings.User;
                                rowPago["ULTIMOUSR"] = DBNull.Value;
                                rowPago["ACTUALIZADO"] = DBNull.Value;
                                // Parent-link and counter columns take fixed values for every Pago
                                // row.
                                rowPago["NUMDOCPADRE"] = 0;
                                rowPago["BLQPADRE"] = 0;
                                rowPago["CONT_ENC"] = 1;
                                // The version column is fixed to "1.0" instead of being read from
                                // the element.
                                rowPago["Version"] = "1.0";
                                // Attribute names are lowercased before matching, so differences
                                // in letter case are accepted. Attributes not listed are ignored,
                                // and their columns keep what NewRow gave them. Each listed value
                                // is assigned as the attribute's string text.
                                foreach (XmlAttribute atr in Pago.Attributes)
                                {
                                    switch (atr.Name.ToLower())
                                    {
                                        case "fechapago":
                                            rowPago["FechaPago"] = atr.Value;
                                            break;
                                        case "formadepagop":
                                            rowPago["FormaDePagoP"] = atr.Value;
                                            break;
                                        case "monedap":
                                            rowPago["MonedaP"] = atr.Value;
                                            break;
                                        case "tipocambiop":
                                            rowPago["TipoCambioP"] = atr.Value;
                                            break;
                                        case "monto":
                                            rowPago["Monto"] = atr.Value;
                                            break;
                                        case "numoperacion":
                                            rowPago["NumOperacion"] = atr.Value;
                                            break;
                                        case "rfcemisorctaord":
                                            rowPago["RfcEmisorCtaOrd"] = atr.Value;
                                            break;
                                        case "nombancoordext":
                                            rowPago["NomBancoOrdExt"] = atr.Value;
                                            break;
                                        case "ctaordenante":
                                            rowPago["CtaOrdenante"] = atr.Value;
                                            break;
                                        case "rfcemisorctaben":
                                            rowPago["RfcEmisorCtaBen"] = atr.Value;
                                            break;
                                        case "ctabeneficiario":
                                            rowPago["CtaBeneficiario"] = atr.Value;
                                            break;
                                        case "tipocadpago":
                                            rowPago["TipoCadPago"] = atr.Value;
                                            break;
                                        case "certpago":
                                            rowPago["CertPago"] = atr.Value;
                                            break;
                                        case "cadpago":
                                            rowPago["CadPago"] = atr.Value;
                                            break;
                                        case "sellopago":
                                            rowPago["SelloPago"] = atr.Value;
                                            break;
                                    }
                                }
                                // The first Pago's date and amount go onto the last gMaestra row,
                                // not onto row IdMaestra - 1 read above. No extra document is
                                // inserted for it.
                                if (ctrpagos == 0)
                                {
                                    data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["FechaPago"] = rowPago["FechaPago"];
                                    data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["MontoPago"] = rowPago["Monto"];
                                }
                                else
                                {
                                    // Every later Pago is recorded through InsertGenericDOC with
                                    // its own date and amount. Convert parses the strings just
                                    // copied from the attributes using the current culture.
                                    // FechaPago and Monto must therefore be present and readable,
                                    // otherwise the conversion throws and the catch below rethrows
                                    // it.
                                    DateTime FechaOperacion = Convert.ToDateTime(rowPago["FechaPago"]);
                                    decimal Monto = Convert.ToDecimal(rowPago["Monto"]);
                                    // The generated document id is the invoice UUID, a dash and
                                    // the Pago's position. For the third Pago, ctrpagos is 2, so
                                    // the id is the UUID followed by "-2".
                                    string iddocumento = string.Format("{0}-{1}", UuidFactura, ctrpagos);
                                    InsertGenericDOC(ref OperacionIdMaestra, ref OperacionIdComprobante, UuidFactura, iddocumento, false, 0, 0, 0, "", "", true, FechaOperacion, Monto, "1.0", "", "");
                                }
                                // For the first Pago this is the IdMaestra received by the method.
                                // For later ones it is the value InsertGenericDOC left in the ref
                                // variable.
                                rowPago["OperacionId"] = OperacionIdMaestra;
                                // The Pago row is added before its children are built. Children
                                // refer to it only through NUM_DOC, computed above.
                                rowPago.Table.Rows.Add(rowPago);

                                // Only direct children of the Pago count here, and only those
                                // named with the same prefix plus DoctoRelacionado. Each match
                                // becomes its own row.
                                foreach (XmlNode nodePagosDoctoRelacionado in Pago.ChildNodes)
                                {
                                    if (nodePagosDoctoRelacionado.Name == Prefix + "DoctoRelacionado")
                                    {
                                        // Numbered from its own table's count, so a Pago with two
                                        // related documents produces two consecutive numbers in
                                        // ComplementosPagosDoctoRelacionado.
                                        int NUM_DOCPagoDoctoRelacionado = data.Tables["ComplementosPagosDoctoRelacionado"].Rows.Count + 1;
                                        DataRow rowPagoDoctoRelacionado = data.Tables["ComplementosPagosDoctoRelacionado"].NewRow();
                                        rowPagoDoctoRelacionado["CVE_ENC"] = NUM_DOCPagoDoctoRelacionado;
                                        rowPagoDoctoRelacionado["CVE_BLOQ"] = DBNull.Value;
                                        rowPagoDoctoRelacionado["NUM_DOC"] = NUM_DOCPagoDoctoRelacionado;
                                        rowPagoDoctoRelacionado["FHA_ALTA"] = DateTime.Now;
                                        rowPagoDoctoRelacionado["FHA_CAMBIO"] = DBNull.Value;
                                        rowPagoDoctoRelacionado["USUARIO"] = this.LoaderSettings.User;
                                        rowPagoDoctoRelacionado["ULTIMOUSR"] = DBNull.Value;
                                        rowPagoDoctoRelacionado["ACTUALIZADO"] = DBNull.Value;
                                        rowPagoDoctoRelacionado["NUMDOCPADRE"] = 0;
                                        rowPagoDoctoRelacionado["BLQPADRE"] = 0;
                                        rowPagoDoctoRelacionado["CONT_ENC"] = 1;
                                        // Links the related-document row to its Pago row through
                                        // the Pago's NUM_DOC.
                                        rowPagoDoctoRelacionado["OperacionId"] = NUM_DOC;
                                        foreach (XmlAttribute atr in nodePagosDoctoRelacionado.Attributes)
                                        {
                                            switch (atr.Name.ToLower())
                                            {
                                                case "iddocumento":
                                                    // The document id is trimmed, and so are the three
                                                    // amounts below. The other related-document values
                                                    // are stored as read.
                                                    rowPagoDoctoRelacionado["IdDocumento"] = Convert.ToString(atr.Value).Trim();
                                                    break;
                                                case "serie":
                                                    rowPagoDoctoRelacionado["Serie"] = atr.Value;
                                                    break;
                                                case "folio":
                                                    rowPagoDoctoRelacionado["Folio"] = atr.Value;
                                                    break;
                                                case "monedadr":
                                                    rowPagoDoctoRelacionado["MonedaDR"] = atr.Value;
                                                    break;
                                                case "tipocambiodr":
                                                    rowPagoDoctoRelacionado["TipoCambioDR"] = atr.Value;
                                                    break;
                                                case "metododepagodr":
                                                    rowPagoDoctoRelacionado["MetodoDePagoDR"] = atr.Value;
                                                    break;
                                                case "numparcialidad":
                                                    rowPagoDoctoRelacionado["NumParcialidad"] = atr.Value;
                                                    break;
                                                case "impsaldoant":
                                                    rowPagoDoctoRelacionado["ImpSaldoAnt"] = atr.Value?.Trim();
                                                    break;
                                                case "imppagado":
                                                    rowPagoDoctoRelacionado["ImpPagado"] = atr.Value?.Trim();
                                                    break;
                                                case "impsaldoinsoluto":
                                                    rowPagoDoctoRelacionado["ImpSaldoInsoluto"] = atr.Value?.Trim();
                                                    break;
                                            }
                                        }
                                        // Added right after filling, so the next related document
                                        // of the same Pago sees a count one higher.
                                        rowPagoDoctoRelacionado.Table.Rows.Add(rowPagoDoctoRelacionado);
                                    }
                                }
                                // A second pass over the same children picks out Impuestos
                                // elements. All DoctoRelacionado rows of a Pago are therefore
                                // added before any of its tax rows.
                                foreach (XmlNode nodesComplementosPagosImpuestos in Pago.ChildNodes)
                                {
                                    if (nodesComplementosPagosImpuestos.Name == Prefix + "Impuestos")
                                    {
                                        // NUM_DOCPagosImpuestos is this tax row's number. It also
                                        // becomes the OperacionId of the Retencion and Traslado
                                        // rows found inside this Impuestos element.
                                        int NUM_DOCPagosImpuestos = data.Tables["ComplementosPagosImpuestos"].Rows.Count + 1;
                                        DataRow rowPagosImpuestos = data.Tables["ComplementosPagosImpuestos"].NewRow();
                                        rowPagosImpuestos["CVE_ENC"] = NUM_DOCPagosImpuestos;
                                        rowPagosImpuestos["CVE_BLOQ"] = DBNull.Value;
                                        rowPagosImpuestos["NUM_DOC"] = NUM_DOCPagosImpuestos;
                                        rowPagosImpuestos["FHA_ALTA"] = DateTime.Now;
                                        rowPagosImpuestos["FHA_CAMBIO"] = DBNull.Value;
                                        rowPagosImpuestos["USUARIO"] = this.LoaderSettings.User;
                                        rowPagosImpuestos["ULTIMOUSR"] = DBNull.Value;
                                        rowPagosImpuestos["ACTUALIZADO"] = DBNull.Value;
                                        rowPagosImpuestos["NUMDOCPADRE"] = 0;
                                        rowPagosImpuestos["BLQPADRE"] = 0;
                                        rowPagosImpuestos["CONT_ENC"] = 1;
                                        // Like the related documents, the tax-total row points at
                                        // its Pago through NUM_DOC.
                                        rowPagosImpuestos["OperacionId"] = NUM_DOC;
                                        foreach (XmlAttribute atr in nodesComplementosPagosImpuestos.Attributes)
                                        {
                                            switch (atr.Name.ToLower())
                                            {
                                                case "totalimpuestosretenidos":
                                                    rowPagosImpuestos["TotalImpuestosRetenidos"] = atr.Value;
                                                    break;
                                                case "totalimpuestostrasladados":
                                                    rowPagosImpuestos["TotalImpuestosTrasladados"] = atr.Value;
                                                    break;
                                            }
                                        }
                                        // The Impuestos row is added before its withholding and
                                        // transfer rows, which only need its number.
                                        rowPagosImpuestos.Table.Rows.Add(rowPagosImpuestos);
                                        if (nodesComplementosPagosImpuestos.HasChildNodes)
                                        {
                                            // Retencion elements are collected from all
                                            // descendants of this Impuestos element, whether or
                                            // not a wrapper element sits between them.
                                            foreach (XmlNode nodeComplementosPagosRetencion in ((XmlElement)nodesComplementosPagosImpuestos).GetElementsByTagName(Prefix + "Retencion"))
                                            {
                                                if (nodeComplementosPagosRetencion.Name == Prefix + "Retencion")
                                                {
                                                    // This count is kept without the +1, and the offset
                                                    // is added at each use; the resulting number is the
                                                    // same 1-based value as in the other tables.
                                                    int CountComplementosPagosRetencion = data.Tables["ComplementosPagosRetencion"].Rows.Count;
                                                    DataRow rowPagosImpuestosRetencion = data.Tables["ComplementosPagosRetencion"].NewRow();
                                                    rowPagosImpuestosRetencion["CVE_ENC"] = CountComplementosPagosRetencion + 1;
                                                    rowPagosImpuestosRetencion["CVE_BLOQ"] = DBNull.Value;
                                                    rowPagosImpuestosRetencion["NUM_DOC"] = CountComplementosPagosRetencion + 1;
                                                    rowPagosImpuestosRetencion["FHA_ALTA"] = DateTime.Now;
                                                    rowPagosImpuestosRetencion["FHA_CAMBIO"] = DBNull.Value;
                                                    rowPagosImpuestosRetencion["USUARIO"] = this.LoaderSettings.User;
                                                    rowPagosImpuestosRetencion["ULTIMOUSR"] = DBNull.Value;
                                                    rowPagosImpuestosRetencion["ACTUALIZADO"] = DBNull.Value;
                                                    rowPagosImpuestosRetencion["NUMDOCPADRE"] = 0;
                                                    rowPagosImpuestosRetencion["BLQPADRE"] = 0;
                                                    rowPagosImpuestosRetencion["CONT_ENC"] = 1;
                                                    // Withholding rows link to the Impuestos row, not
                                                    // directly to the Pago.
                                                    rowPagosImpuestosRetencion["OperacionId"] = NUM_DOCPagosImpuestos;
                                                    foreach (XmlAttribute atr in nodeComplementosPagosRetencion.Attributes)
                                                    {
                                                        switch (atr.Name.ToLower())
                                                        {
                                                            // Tax codes become short names: "001" is ISR, "002"
                                                            // is IVA and "003" is IEPS. Any other code leaves
                                                            // the Impuesto column unset.
                                                            case "impuesto":
                                                                switch (atr.Value.ToString())
                                                                {
                                                                    case "001":
                                                                        rowPagosImpuestosRetencion["Impuesto"] = "ISR";
                                                                        break;
                                                                    case "002":
                                                                        rowPagosImpuestosRetencion["Impuesto"] = "IVA";
                                                                        break;
                                                                    case "003":
                                                                        rowPagosImpuestosRetencion["Impuesto"] = "IEPS";
                                                                        break;
                                                                }
                                                                break;
                                                            // The amount is kept as its string text, without
                                                            // trimming.
                                                            case "importe":
                                                                rowPagosImpuestosRetencion["Importe"] = atr.Value;
                                                                break;
                                                        }
                                                    }
                                                    rowPagosImpuestosRetencion.Table.Rows.Add(rowPagosImpuestosRetencion);
                                                }
                                            }
                                        }
                                        // Traslado rows are gathered after all Retencion rows of
                                        // this Impuestos element. They use the same descendant
                                        // search and the same link to NUM_DOCPagosImpuestos.
                                        if (nodesComplementosPagosImpuestos.HasChildNodes)
                                        {
                                            foreach (XmlNode nodeComplementosPagosTraslado in ((XmlElement)nodesComplementosPagosImpuestos).GetElementsByTagName(Prefix + "Traslado"))
                                            {
                                                if (nodeComplementosPagosTraslado.Name == Prefix + "Traslado")
                                                {
                                                    // Numbered like the withholding rows: the stored
                                                    // count plus one at each use.
                                                    int CountComplementosPagosTraslado = data.Tables["ComplementosPagosTraslado"].Rows.Count;
                                                    DataRow rowPagosImpuestosTraslado = data.Tables["ComplementosPagosTraslado"].NewRow();
                                                    rowPagosImpuestosTraslado["CVE_ENC"] = CountComplementosPagosTraslado + 1;
                                                    rowPagosImpuestosTraslado["CVE_BLOQ"] = DBNull.Value;
                                                    rowPagosImpuestosTraslado["NUM_DOC"] = CountComplementosPagosTraslado + 1;
                                                    rowPagosImpuestosTraslado["FHA_ALTA"] = DateTime.Now;
                                                    rowPagosImpuestosTraslado["FHA_CAMBIO"] = DBNull.Value;
                                                    rowPagosImpuestosTraslado["USUARIO"] = this.LoaderSettings.User;
                                                    rowPagosImpuestosTraslado["ULTIMOUSR"] = DBNull.Value;
                                                    rowPagosImpuestosTraslado["ACTUALIZADO"] = DBNull.Value;
                                                    rowPagosImpuestosTraslado["NUMDOCPADRE"] = 0;
                                                    rowPagosImpuestosTraslado["BLQPADRE"] = 0;
                                                    rowPagosImpuestosTraslado["CONT_ENC"] = 1;
                                                    rowPagosImpuestosTraslado["OperacionId"] = NUM_DOCPagosImpuestos;
                                                    foreach (XmlAttribute atr in nodeComplementosPagosTraslado.Attributes)
                                                    {
                                                        switch (atr.Name.ToLower())
                                                        {
                                                            // Uses the same code-to-name mapping as the
                                                            // withholdings, with the same unset column for any
                                                            // other code.
                                                            case "impuesto":
                                                                switch (atr.Value.ToString())
                                                                {
                                                                    case "001":
                                                                        rowPagosImpuestosTraslado["Impuesto"] = "ISR";
                                                                        break;
                                                                    case "002":
                                                                        rowPagosImpuestosTraslado["Impuesto"] = "IVA";
                                                                        break;
                                                                    case "003":
                                                                        rowPagosImpuestosTraslado["Impuesto"] = "IEPS";
                                                                        break;
                                                                }
                                                                break;
                                                            case "importe":
                                                                rowPagosImpuestosTraslado["Importe"] = atr.Value;
                                                                break;
                                                            // Only transfer rows carry TipoFactor and
                                                            // TasaOCuota; withholding rows read just Impuesto
                                                            // and Importe.
                                                            case "tipofactor":
                                                                rowPagosImpuestosTraslado["TipoFactor"] = atr.Value;
                                                                break;
                                                            case "tasaocuota":
                                                                rowPagosImpuestosTraslado["TasaOCuota"] = atr.Value;
                                                                break;
                                                        }
                                                    }
                                                    rowPagosImpuestosTraslado.Table.Rows.Add(rowPagosImpuestosTraslado);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Advances after all of a Pago's child rows are added, so the next
                                // Pago takes the InsertGenericDOC path and gets the next id
                                // suffix.
                                ctrpagos++;
                            }
                            // Leaving the complement loop here means only the first complement
                            // that passes the prefix test is read. Complement elements after it
                            // are never looked at.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception that carries only the message text. The
                // original exception type, inner exception and stack trace are not kept.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Turns each complement element named cce11:ComercioExterior, compared case-insensitively,
        /// into one ComercioExterior row. Party and address columns come from its Emisor,
        /// Propietario, Receptor and Destinatario descendants. Each Mercancia adds a
        /// ComercioExteriorMercancia row, with MercanciaDescripcionEspecifica rows under it.
        /// IdMaestra is stored as the header row's OperacionId, and gMaestra is not read here.
        /// </summary>
        private void Load_ComplementosComercioExterior_33(CFDlibSerializer.Entities.Cfd33.Comprobante comprobante, int IdMaestra)
        {
            try
            {
                // Returns without touching any table when the list is null, empty or has no such
                // element. The test compares the full qualified name, so only elements written
                // with the cce11 prefix qualify.
                if (comprobante.Complemento.Any == null || !comprobante.Complemento.Any.Any() || !comprobante.Complemento.Any.FindAll(x => x.Name.Equals("cce11:ComercioExterior", StringComparison.OrdinalIgnoreCase)).Any())
                {
                    return;
                }

                // The same filter runs again to iterate the matches. Several ComercioExterior
                // elements would each produce their own header row.
                foreach (var complementoCexterior in comprobante.Complemento.Any.FindAll(x => x.Name.Equals("cce11:ComercioExterior", StringComparison.OrdinalIgnoreCase)))
                {

                    // Count is the header's 1-based NUM_DOC and also the OperacionId of every
                    // Mercancia row under this complement. With 2 rows already in
                    // ComercioExterior, both values are 3.
                    int Count = data.Tables["ComercioExterior"].Rows.Count + 1;
                    DataRow row_CExterior = data.Tables["ComercioExterior"].NewRow();
                    row_CExterior["CVE_BLOQ"] = DBNull.Value;
                    row_CExterior["NUM_DOC"] = Count;
                    row_CExterior["FHA_ALTA"] = DateTime.Now;
                    row_CExterior["FHA_CAMBIO"] = DBNull.Value;
                    row_CExterior["USUARIO"] = this.LoaderSettings.User;
                    row_CExterior["ULTIMOUSR"] = DBNull.Value;
                    row_CExterior["ACTUALIZADO"] = DBNull.Value;
                    row_CExterior["NUMDOCPADRE"] = 0;
                    row_CExterior["BLQPADRE"] = 0;
                    row_CExterior["CONT_ENC"] = 1;
                    // The header links to the master record through the id passed in by the
                    // caller, not through a row lookup.
                    row_CExterior["OperacionId"] = IdMaestra;
                    foreach (XmlAttribute atr in complementoCexterior.Attributes)
                    {
                        switch (atr.Name.ToLower())
                        {
                            case "certificadoorigen":
                                // Numeric attributes are converted with Convert, which uses the
                                // current culture and throws on empty or malformed text. Such an
                                // exception leaves this method through the catch below, possibly
                                // after some rows have already been added.
                                row_CExterior["CertificadoOrigen"] = Convert.ToInt32(atr.Value);
                                break;
                            case "clavedepedimento":
                                row_CExterior["ClaveDePedimento"] = atr.Value;
                                break;
                            case "incoterm":
                                // Only Incoterm is trimmed among the header's string values.
                                row_CExterior["Incoterm"] = atr.Value.Trim();
                                break;
                            case "motivotraslado":
                                row_CExterior["MotivoTraslado"] = atr.Value;
                                break;
                            case "numcertificadoorigen":
                                row_CExterior["NumCertificadoOrigen"] = atr.Value;
                                break;
                            case "numeroexportadorconfiable":
                                row_CExterior["NumeroExportadorConfiable"] = atr.Value;
                                break;
                            case "subdivision":
                                row_CExterior["Subdivision"] = Convert.ToInt32(atr.Value);
                                break;
                            case "tipocambiousd":
                                row_CExterior["TipoCambioUSD"] = Convert.ToDecimal(atr.Value);
                                break;
                            case "tipooperacion":
                                row_CExterior["TipoOperacion"] = atr.Value;
                                break;
                            case "totalusd":
                                row_CExterior["TotalUSD"] = Convert.ToDecimal(atr.Value);
                                break;
                            case "version":
                                row_CExterior["Version"] = atr.Value;
                                break;
                            case "observaciones":
                                row_CExterior["Observaciones"] = atr.Value;
                                break;
                        }
                    }
                    // Child lookups use the literal cce11 prefix and search all descendants. Every
                    // match writes into the same header row, so with more than one Emisor the
                    // later one's values overwrite the earlier.
                    foreach (XmlNode cexteriorEmisor in complementoCexterior.GetElementsByTagName("cce11:Emisor"))
                    {
                        foreach (XmlAttribute atrEmisor in cexteriorEmisor.Attributes)
                        {
                            // Only the CURP is taken from the Emisor's own attributes; its address
                            // comes from a Domicilio child.
                            if (atrEmisor.Name.ToLower() == "curp")
                            {
                                row_CExterior["EmisorCurp"] = atrEmisor.Value;
                            }
                        }
                        // Only direct children are checked, so an address is read only when
                        // Domicilio sits immediately under Emisor.
                        foreach (XmlNode cexteriorEmisorDomicilio in cexteriorEmisor.ChildNodes)
                        {
                            if (cexteriorEmisorDomicilio.Name == "cce11:Domicilio")
                            {
                                // Address attributes fill the Emisor-prefixed columns. Attributes
                                // missing from the XML leave their columns as NewRow created them.
                                foreach (XmlAttribute atrDomicilioE in cexteriorEmisorDomicilio.Attributes)
                                {
                                    switch (atrDomicilioE.Name.ToLower())
                                    {
                                        case "calle":
                                            row_CExterior["EmisorCalle"] = atrDomicilioE.Value;
                                            break;
                                        case "numeroexterior":
                                            row_CExterior["EmisorNumeroExterior"] = atrDomicilioE.Value;
                                            break;
                                        case "numerointerior":
                                            row_CExterior["EmisorNumeroInterior"] = atrDomicilioE.Value;
                                            break;
                                        case "colonia":
                                            row_CExterior["EmisorColonia"] = atrDomicilioE.Value;
                                            break;
                                        case "localidad":
                                            row_CExterior["EmisorLocalidad"] = atrDomicilioE.Value;
                                            break;
                                        case "referencia":
                                            row_CExterior["EmisorReferencia"] = atrDomicilioE.Value;
                                            break;
                                        case "municipio":
                                            row_CExterior["EmisorMunicipio"] = atrDomicilioE.Value;
                                            break;
                                        case "estado":
                                            row_CExterior["EmisorEstado"] = atrDomicilioE.Value;
                                            break;
                                        case "pais":
                                            row_CExterior["EmisorPais"] = atrDomicilioE.Value;
                                            break;
                                        case "codigopostal":
                                            row_CExterior["EmisorCodigoPostal"] = atrDomicilioE.Value;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    // Propietario supplies only the tax registration number and tax residence.
                    // When several exist, the values of the last one in document order remain.
                    foreach (XmlNode cexteriorEmisorPropietario in complementoCexterior.GetElementsByTagName("cce11:Propietario"))
                    {
                        foreach (XmlAttribute atrEmisorP in cexteriorEmisorPropietario.Attributes)
                        {
                            switch (atrEmisorP.Name.ToLower())
                            {
                                case "numregidtrib":
                                    row_CExterior["PropietarioNumRegIdTrib"] = atrEmisorP.Value;
                                    break;
                                case "residenciafiscal":
                                    row_CExterior["PropietarioResidenciaFiscal"] = atrEmisorP.Value;
                                    break;
                            }
                        }
                    }
                    // The Receptor's CURP and registration number, then its direct Domicilio
                    // child, fill the Receptor columns, matched the same way as for the Emisor.
                    foreach (XmlNode cexteriorReceptor in complementoCexterior.GetElementsByTagName("cce11:Receptor"))
                    {
                        foreach (XmlAttribute atrReceptor in cexteriorReceptor.Attributes)
                        {
                            switch (atrReceptor.Name.ToLower())
                            {
                                case "curp":
                                    row_CExterior["ReceptorCurp"] = atrReceptor.Value;
                                    break;
                                case "numregidtrib":
                                    row_CExterior["ReceptorNumRegIdTrib"] = atrReceptor.Value;
                                    break;
                            }
                        }
                        foreach (XmlNode cexteriorReceptorDomicilio in cexteriorReceptor.ChildNodes)
                        {
                            if (cexteriorReceptorDomicilio.Name == "cce11:Domicilio")
                            {
                                // Same ten address attributes as the Emisor, written to the
                                // Receptor-prefixed columns.
                                foreach (XmlAttribute atrDomicilioRe in cexteriorReceptorDomicilio.Attributes)
                                {
                                    switch (atrDomicilioRe.Name.ToLower())
                                    {
                                        case "calle":
                                            row_CExterior["ReceptorCalle"] = atrDomicilioRe.Value;
                                            break;
                                        case "numeroexterior":
                                            row_CExterior["ReceptorNumeroExterior"] = atrDomicilioRe.Value;
                                            break;
                                        case "numerointerior":
                                            row_CExterior["ReceptorNumeroInterior"] = atrDomicilioRe.Value;
                                            break;
                                        case "colonia":
                                            row_CExterior["ReceptorColonia"] = atrDomicilioRe.Value;
                                            break;
                                        case "localidad":
                                            row_CExterior["ReceptorLocalidad"] = atrDomicilioRe.Value;
                                            break;
                                        case "referencia":
                                            row_CExterior["ReceptorReferencia"] = atrDomicilioRe.Value;
                                            break;
                                        case "municipio":
                                            row_CExterior["ReceptorMunicipio"] = atrDomicilioRe.Value;
                                            break;
                                        case "estado":
                                            row_CExterior["ReceptorEstado"] = atrDomicilioRe.Value;
                                            break;
                                        case "pais":
                                            row_CExterior["ReceptorPais"] = atrDomicilioRe.Value;
                                            break;
                                        case "codigopostal":
                                            row_CExterior["ReceptorCodigoPostal"] = atrDomicilioRe.Value;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    // The Destinatario adds a name and RFC to the CURP and registration number. As
                    // with the other parties, a later Destinatario overwrites an earlier one's
                    // columns.
                    foreach (XmlNode cexteriorDestinatario in complementoCexterior.GetElementsByTagName("cce11:Destinatario"))
                    {
                        foreach (XmlAttribute atrDestinatario in cexteriorDestinatario.Attributes)
                        {
                            switch (atrDestinatario.Name.ToLower())
                            {
                                case "curp":
                                    row_CExterior["DestinatarioCurp"] = atrDestinatario.Value;
                                    break;
                                case "numregidtrib":
                                    row_CExterior["DestinatarioNumRegIdTrib"] = atrDestinatario.Value;
                                    break;
                                case "rfc":
                                    row_CExterior["DestinatarioRfc"] = atrDestinatario.Value;
                                    break;
                                case "nombre":
                                    row_CExterior["DestinatarioNombre"] = atrDestinatario.Value;
                                    break;
                            }
                        }
                        foreach (XmlNode cexteriorDestinatarioDomicilio in cexteriorDestinatario.ChildNodes)
                        {
                            if (cexteriorDestinatarioDomicilio.Name == "cce11:Domicilio")
                            {
                                // Same address mapping again, into the Destinatario-prefixed
                                // columns.
                                foreach (XmlAttribute atrDomicilioD in cexteriorDestinatarioDomicilio.Attributes)
                                {
                                    switch (atrDomicilioD.Name.ToLower())
                                    {
                                        case "calle":
                                            row_CExterior["DestinatarioCalle"] = atrDomicilioD.Value;
                                            break;
                                        case "numeroexterior":
                                            row_CExterior["DestinatarioNumeroExterior"] = atrDomicilioD.Value;
                                            break;
                                        case "numerointerior":
                                            row_CExterior["DestinatarioNumeroInterior"] = atrDomicilioD.Value;
                                            break;
                                        case "colonia":
                                            row_CExterior["DestinatarioColonia"] = atrDomicilioD.Value;
                                            break;
                                        case "localidad":
                                            row_CExterior["DestinatarioLocalidad"] = atrDomicilioD.Value;
                                            break;
                                        case "referencia":
                                            row_CExterior["DestinatarioReferencia"] = atrDomicilioD.Value;
                                            break;
                                        case "municipio":
                                            row_CExterior["DestinatarioMunicipio"] = atrDomicilioD.Value;
                                            break;
                                        case "estado":
                                            row_CExterior["DestinatarioEstado"] = atrDomicilioD.Value;
                                            break;
                                        case "pais":
                                            row_CExterior["DestinatarioPais"] = atrDomicilioD.Value;
                                            break;
                                        case "codigopostal":
                                            row_CExterior["DestinatarioCodigoPostal"] = atrDomicilioD.Value;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    // The header row is added only after all party columns are set, and before any
                    // Mercancia rows, which carry Count as their OperacionId.
                    row_CExterior.Table.Rows.Add(row_CExterior);
                    // Each Mercancia anywhere under the complement yields its own row, in document
                    // order.
                    foreach (XmlNode cexteriorMercancia in complementoCexterior.GetElementsByTagName("cce11:Mercancia"))
                    {
                        // CountMercancia is both this row's NUM_DOC and the OperacionId of its
                        // DescripcionesEspecificas rows.
                        int CountMercancia = data.Tables["ComercioExteriorMercancia"].Rows.Count + 1;
                        DataRow rowMercancia = data.Tables["ComercioExteriorMercancia"].NewRow();
                        rowMercancia["CVE_BLOQ"] = DBNull.Value;
                        rowMercancia["NUM_DOC"] = CountMercancia;
                        rowMercancia["FHA_ALTA"] = DateTime.Now;
                        rowMercancia["FHA_CAMBIO"] = DBNull.Value;
                        rowMercancia["USUARIO"] = this.LoaderSettings.User;
                        rowMercancia["ULTIMOUSR"] = DBNull.Value;
                        rowMercancia["ACTUALIZADO"] = DBNull.Value;
                        rowMercancia["NUMDOCPADRE"] = 0;
                        rowMercancia["BLQPADRE"] = 0;
                        rowMercancia["CONT_ENC"] = 1;
                        rowMercancia["OperacionId"] = Count;
                        foreach (XmlAttribute atrMercancia in cexteriorMercancia.Attributes)
                        {
                            switch (atrMercancia.Name.ToLower())
                            {
                                case "noidentificacion":
                                    rowMercancia["NoIdentificacion"] = atrMercancia.Value;
                                    break;
                                case "fraccionarancelaria":
                                    rowMercancia["FraccionArancelaria"] = atrMercancia.Value;
                                    break;
                                case "cantidadaduana":
                                    // Quantities and values are converted to decimal using the
                                    // current culture. Attributes not listed are ignored.
                                    rowMercancia["CantidadAduana"] = Convert.ToDecimal(atrMercancia.Value);
                                    break;
                                case "unidadaduana":
                                    rowMercancia["UnidadAduana"] = atrMercancia.Value;
                                    break;
                                case "valorunitarioaduana":
                                    rowMercancia["ValorUnitarioAduana"] = Convert.ToDecimal(atrMercancia.Value);
                                    break;
                                case "valordolares":
                                    rowMercancia["ValorDolares"] = Convert.ToDecimal(atrMercancia.Value);
                                    break;
                            }
                        }
                        // Only direct DescripcionesEspecificas children of this Mercancia are
                        // read, and each becomes one row.
                        foreach (XmlNode cexteriorMercanciaDescripEspecifica in cexteriorMercancia.ChildNodes)
                        {
                            if (cexteriorMercanciaDescripEspecifica.Name == "cce11:DescripcionesEspecificas")
                            {
                                // NewRow does not add the row to its table. Counting after it
                                // still gives the existing rows plus one, for example 1 for an
                                // empty table.
                                DataRow rowDescripEspecificas = data.Tables["MercanciaDescripcionEspecifica"].NewRow();
                                int CountDescripEspecifica = data.Tables["MercanciaDescripcionEspecifica"].Rows.Count + 1;
                                rowDescripEspecificas["CVE_BLOQ"] = DBNull.Value;
                                rowDescripEspecificas["NUM_DOC"] = CountDescripEspecifica;
                                rowDescripEspecificas["FHA_ALTA"] = DateTime.Now;
                                rowDescripEspecificas["FHA_CAMBIO"] = DBNull.Value;
                                rowDescripEspecificas["USUARIO"] = this.LoaderSettings.User;
                                rowDescripEspecificas["ULTIMOUSR"] = DBNull.Value;
                                rowDescripEspecificas["ACTUALIZADO"] = DBNull.Value;
                                rowDescripEspecificas["NUMDOCPADRE"] = 0;
                                rowDescripEspecificas["BLQPADRE"] = 0;
                                rowDescripEspecificas["CONT_ENC"] = 1;
                                // Links the description row to its goods row through the number
                                // computed before either was added.
                                rowDescripEspecificas["OperacionId"] = CountMercancia;
                                foreach (XmlAttribute atrMercanciaDescripEspecifica in cexteriorMercanciaDescripEspecifica.Attributes)
                                {
                                    switch (atrMercanciaDescripEspecifica.Name.ToLower())
                                    {
                                        case "marca":
                                            rowDescripEspecificas["Marca"] = atrMercanciaDescripEspecifica.Value;
                                            break;
                                        case "modelo":
                                            rowDescripEspecificas["Modelo"] = atrMercanciaDescripEspecifica.Value;
                                            break;
                                        case "submodelo":
                                            rowDescripEspecificas["SubModelo"] = atrMercanciaDescripEspecifica.Value;
                                            break;
                                        case "numeroserie":
                                            rowDescripEspecificas["NumeroSerie"] = atrMercanciaDescripEspecifica.Value;
                                            break;
                                    }
                                }
                                // Description rows are added before their Mercancia row, which is
                                // added after this loop. The link depends only on CountMercancia,
                                // so this order does not change it.
                                rowDescripEspecificas.Table.Rows.Add(rowDescripEspecificas);
                            }
                        }
                        // The Mercancia row goes in last, so the next Mercancia sees a count one
                        // higher and gets the next number.
                        rowMercancia.Table.Rows.Add(rowMercancia);
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the payment loader, the original exception is replaced by a plain
                // Exception with the same message and no stack trace.
                throw new Exception(ex.Message);
            }
        }
    }
}
