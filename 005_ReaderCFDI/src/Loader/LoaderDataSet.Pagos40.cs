/*
 * Reads the payments complement of a CFDI 4.0 voucher and spreads it over tables of the shared
 * data set. Each totals element becomes one Totales row and each payment one Pago row, followed by
 * rows for its related documents and for document-level and payment-level withholdings and
 * transfers. Every row is numbered from its table's current row count, so rows are added one at a
 * time, parents before their children, to keep the numbers sequential. Children point to their
 * parent through OperacionId. The first payment fills the payment date and amount on the last
 * gMaestra row, and each further payment creates a new generic document through InsertGenericDOC
 * with a suffixed UUID.
 */
using CFDlibSerializer.Entities.Cfd40;
using System;
using System.Data;
using System.Linq;
using System.Xml;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Se encarga de separar las partes del XML CFDI 4.0 con complemento de pagos
        /// </summary>
        private void Load_ComplementosPagos40(Comprobante Comprobante40, int IdgMaestra, int IdComprobante) {
            // Any exception raised while reading, including a null Complemento on the voucher,
            // ends in the catch at the bottom of the method.
            try {
                // Nothing is written when the complement holds no elements; a null Any and an
                // empty Any are treated the same way.
                if (Comprobante40.Complemento.Any != null && Comprobante40.Complemento.Any.Length != 0) {
                    // Prefixes in this list are skipped unless they also occur inside sMeta, as
                    // tested below.
                    string[] Complementos = new string[] { "tfd", "registrofiscal" };
                    string sPrefix = "";
                    string sMeta = "pago20";

                    foreach (XmlElement nodo_Complemento in Comprobante40.Complemento.Any) {
                        sPrefix = nodo_Complemento.Prefix;
                        // sMeta.Contains is a substring search, so an unprefixed element (empty
                        // prefix) and prefixes such as "pago" or "pago20" always pass. For
                        // example, prefix "tfd" is not inside "pago20" but is listed, so it is
                        // skipped, while a prefix that is not listed is processed.
                        if (sMeta.Contains(sPrefix) || !Complementos.Contains(sPrefix)) {
                            // The prefix becomes part of every qualified name searched below:
                            // "pago20" turns into "pago20:", so lookups ask for "pago20:Totales",
                            // while an unprefixed element keeps "" and matches bare names.
                            if (sPrefix != "") {
                                sPrefix = sPrefix + ":";
                            }
                            else {
                                sPrefix = "";
                            }

                            #region Totales
                            // GetElementsByTagName matches on the qualified name and searches all
                            // descendants, so Totales elements at any depth under this complement
                            // are found, in document order.
                            XmlNodeList dataTotales = nodo_Complemento.GetElementsByTagName(sPrefix + "Totales");
                            if (dataTotales.Count==0) {
                                dataTotales = nodo_Complemento.GetElementsByTagName(sPrefix + "Totales");
                            }

                            // IdOperacion and IdDocumento start from the incoming ids and are
                            // later passed by ref to InsertGenericDOC. Totales rows are written
                            // before any such call, so they always carry the incoming IdgMaestra.
                            int IdOperacion = IdgMaestra;
                            int IdDocumento = IdComprobante;

                            foreach (XmlNode nodoTotales in dataTotales) {
                                // The row number is taken from the count before the row is added.
                                // For example, with 2 existing rows, CVE_ENC and NUM_DOC both
                                // become 3. Numbers stay unique only while rows of this table are
                                // appended one at a time and none are removed.
                                int iddetalle = data.Tables["ComplementosPagosTotales"].Rows.Count;

                                DataRow Totales = data.Tables["ComplementosPagosTotales"].NewRow();
                                Totales["CVE_ENC"] = iddetalle + 1;
                                Totales["CVE_BLOQ"] = DBNull.Value;
                                Totales["NUM_DOC"] = iddetalle + 1;
                                // Local clock time at the moment each row is built, so rows of one
                                // voucher may differ slightly.
                                Totales["FHA_ALTA"] = DateTime.Now;
                                Totales["FHA_CAMBIO"] = DBNull.Value;
                                Totales["USUARIO"] = LoaderSettings.User;
                                Totales["ULTIMOUSR"] = DBNull.Value;
                                Totales["ACTUALIZADO"] = DBNull.Value;
                                // Fixed bookkeeping values shared by every row type in this
                                // method: no parent document, no parent block and CONT_ENC set to
                                // 1.
                                Totales["NUMDOCPADRE"] = 0;
                                Totales["BLQPADRE"] = 0;
                                Totales["CONT_ENC"] = 1;
                                Totales["OperacionId"] = IdOperacion;

                                // Attribute names are lowercased before matching, so their casing
                                // does not matter. Unknown attributes are ignored, and columns
                                // with no matching attribute keep the default value of a new row.
                                foreach (XmlAttribute nodoattr in nodoTotales.Attributes) {
                                    switch (nodoattr.Name.ToLower()) {
                                        case "totalretencionesiva":
                                            // Values are stored as the attribute text. If a column
                                            // has a non-string type, the DataRow converts the
                                            // text, and a value that cannot be converted raises an
                                            // exception.
                                            Totales["TotalRetencionesIVA"] = nodoattr.Value;
                                            break;
                                        case "totalretencionesisr":
                                            Totales["TotalRetencionesISR"] = nodoattr.Value;
                                            break;
                                        case "totalretencionesieps":
                                            Totales["TotalRetencionesIEPS"] = nodoattr.Value;
                                            break;
                                        case "totaltrasladosbaseiva16":
                                            Totales["TotalTrasladosBaseIVA16"] = nodoattr.Value;
                                            break;
                                        case "totaltrasladosimpuestoiva16":
                                            Totales["TotalTrasladosImpuestoIVA16"] = nodoattr.Value;
                                            break;
                                        case "totaltrasladosbaseiva8":
                                            Totales["TotalTrasladosBaseIVA8"] = nodoattr.Value;
                                            break;
                                        case "totaltrasladosimpuestoiva8":
                                            Totales["TotalTrasladosImpuestoIVA8"] = nodoattr.Value;
                                            break;
                                        case "totaltrasladosbaseiva0":
                                            Totales["TotalTrasladosBaseIVA0"] = nodoattr.Value;
                                            break;
                                        case "totaltrasladosimpuestoiva0":
                                            Totales["TotalTrasladosImpuestoIVA0"] = nodoattr.Value;
                                            break;
                                        case "totaltrasladosbaseivaexento":
                                            Totales["TotalTrasladosBaseIVAExento"] = nodoattr.Value;
                                            break;
                                        case "montototalpagos":
                                            Totales["MontoTotalPagos"] = nodoattr.Value;
                                            break;
                                    }
                                }

                                // The row is added only after all its attributes are set, so the
                                // next iteration's count includes it.
                                Totales.Table.Rows.Add(Totales);
                            }
                            #endregion

                            #region Pago
                            // Every Pago element under the complement, at any depth, becomes one
                            // row in document order.
                            XmlNodeList dataPagos = nodo_Complemento.GetElementsByTagName(sPrefix + "Pago");
                            if (dataPagos.Count == 0) {
                                dataPagos = nodo_Complemento.GetElementsByTagName(sPrefix + "Pago");
                            }

                            // The UUID is read from the gMaestra row at position IdgMaestra - 1,
                            // so IdgMaestra is used as a 1-based row number. It is read once
                            // before the loop and stays the base for all suffixed UUIDs, even
                            // after InsertGenericDOC adds rows.
                            string sUUIDDOCGlobal = data.Tables["gMaestra"].Rows[IdgMaestra - 1]["UUID"].ToString();
                            // Counts the payments already handled: 0 marks the first one, and
                            // later values become the UUID suffix.
                            Int16 iconperiod = 0;
                            foreach (XmlNode nodoPago in dataPagos) {
                                // Unlike the Totales block, the +1 is applied here at once, so
                                // iddetalle is both this row's number and the parent id that
                                // related documents and payment-level taxes store in OperacionId.
                                int iddetalle = data.Tables["ComplementosPagosPago"].Rows.Count + 1;
                                DataRow Pago = data.Tables["ComplementosPagosPago"].NewRow();
                                Pago["CVE_ENC"] = iddetalle;
                                Pago["CVE_BLOQ"] = DBNull.Value;
                                Pago["NUM_DOC"] = iddetalle;
                                Pago["FHA_ALTA"] = DateTime.Now;
                                Pago["FHA_CAMBIO"] = DBNull.Value;
                                Pago["USUARIO"] = LoaderSettings.User;
                                Pago["ULTIMOUSR"] = DBNull.Value;
                                Pago["ACTUALIZADO"] = DBNull.Value;
                                Pago["NUMDOCPADRE"] = 0;
                                Pago["BLQPADRE"] = 0;
                                Pago["CONT_ENC"] = 1;
                                // The version is always written as "2.0"; no attribute of the
                                // element changes it.
                                Pago["Version"] = "2.0";

                                foreach (XmlAttribute nodoattr in nodoPago.Attributes) {
                                    switch (nodoattr.Name.ToLower()) {
                                        case "fechapago":
                                            Pago["FechaPago"] = nodoattr.Value;
                                            break;
                                        case "formadepagop":
                                            Pago["FormaDePagoP"] = nodoattr.Value;
                                            break;
                                        case "monedap":
                                            Pago["MonedaP"] = nodoattr.Value;
                                            break;
                                        case "tipocambiop":
                                            Pago["TipoCambioP"] = nodoattr.Value;
                                            break;
                                        case "monto":
                                            Pago["Monto"] = nodoattr.Value;
                                            break;
                                        case "numoperacion":
                                            Pago["NumOperacion"] = nodoattr.Value;
                                            break;
                                        case "rfcemisorctaord":
                                            Pago["RfcEmisorCtaOrd"] = nodoattr.Value;
                                            break;
                                        case "nombancoordext":
                                            Pago["NomBancoOrdExt"] = nodoattr.Value;
                                            break;
                                        case "ctaordenante":
                                            Pago["CtaOrdenante"] = nodoattr.Value;
                                            break;
                                        case "rfcemisorctaben":
                                            Pago["RfcEmisorCtaBen"] = nodoattr.Value;
                                            break;
                                        case "ctabeneficiario":
                                            Pago["CtaBeneficiario"] = nodoattr.Value;
                                            break;
                                        case "tipocadpago":
                                            Pago["TipoCadPago"] = nodoattr.Value;
                                            break;
                                        case "certpago":
                                            Pago["CertPago"] = nodoattr.Value;
                                            break;
                                        case "cadpago":
                                            Pago["CadPago"] = nodoattr.Value;
                                            break;
                                        case "sellopago":
                                            Pago["SelloPago"] = nodoattr.Value;
                                            break;
                                    }
                                }

                                // Only the first payment is merged into the existing master
                                // record. Its date and amount go to the last row currently in
                                // gMaestra, and if either attribute was missing the row's default
                                // value is copied.
                                if (iconperiod == 0) {
                                    data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["FechaPago"] = Pago["FechaPago"];
                                    data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["MontoPago"] = Pago["Monto"];
                                }
                                else {
                                    // For later payments the date and amount are converted with
                                    // the current culture. A missing attribute (DBNull) or text
                                    // that cannot be parsed throws, and the catch at the bottom
                                    // turns that into the method's exception.
                                    DateTime dFechaPago = Convert.ToDateTime(Pago["FechaPago"]);
                                    decimal dMontoPago = Convert.ToDecimal(Pago["Monto"]);
                                    string sUUIDDOC = "";

                                    //Si ya se insertó un registro, se inserta un nuevo documento con la información básica y con el UUID cambiante
                                    sUUIDDOC = string.Format("{0}-{1}", sUUIDDOCGlobal, iconperiod);

                                    // Passes the base and suffixed UUIDs, the payment date, the
                                    // amount and version "2.0". IdOperacion and IdDocumento go by
                                    // ref, so this payment and all later ones use whatever values
                                    // the call leaves in them.
                                    InsertGenericDOC(ref IdOperacion, ref IdDocumento, sUUIDDOCGlobal, sUUIDDOC, false, 0.0, 0, 0.0, "", "", true, dFechaPago, dMontoPago, "2.0", "", "");
                                }
                                // OperacionId is set only after the possible InsertGenericDOC
                                // call, so an additional payment links to the operation that call
                                // produced. Moving this line above the if would link it to the
                                // previous operation.
                                Pago["OperacionId"] = IdOperacion;
                                Pago.Table.Rows.Add(Pago);

                                #region DoctoRelacionado
                                // Only direct children of the payment are examined. Each child is
                                // tested against both the DoctoRelacionado and the ImpuestosP
                                // names, and any other child is ignored. Element names are
                                // compared case-sensitively and with the prefix, unlike attribute
                                // names.
                                foreach (XmlNode nodoDoctoRelacionado in nodoPago.ChildNodes) {
                                    if (nodoDoctoRelacionado.Name == sPrefix + "DoctoRelacionado") {
                                        int idDetalleDoctoRela = data.Tables["ComplementosPagosDoctoRelacionado"].Rows.Count + 1;
                                        DataRow DoctoRelacionado = data.Tables["ComplementosPagosDoctoRelacionado"].NewRow();
                                        DoctoRelacionado["CVE_ENC"] = idDetalleDoctoRela;
                                        DoctoRelacionado["CVE_BLOQ"] = DBNull.Value;
                                        DoctoRelacionado["NUM_DOC"] = idDetalleDoctoRela;
                                        DoctoRelacionado["FHA_ALTA"] = DateTime.Now;
                                        DoctoRelacionado["FHA_CAMBIO"] = DBNull.Value;
                                        DoctoRelacionado["USUARIO"] = LoaderSettings.User;
                                        DoctoRelacionado["ULTIMOUSR"] = DBNull.Value;
                                        DoctoRelacionado["ACTUALIZADO"] = DBNull.Value;
                                        DoctoRelacionado["NUMDOCPADRE"] = 0;
                                        DoctoRelacionado["BLQPADRE"] = 0;
                                        DoctoRelacionado["CONT_ENC"] = 1;
                                        // Links the related document to its payment through the
                                        // payment row's number, not through IdOperacion.
                                        DoctoRelacionado["OperacionId"] = iddetalle;

                                        foreach (XmlAttribute nodoattr in nodoDoctoRelacionado.Attributes) {
                                            switch (nodoattr.Name.ToLower()) {
                                                case "iddocumento":
                                                    // The document id is trimmed, so surrounding spaces
                                                    // do not reach the table.
                                                    DoctoRelacionado["IdDocumento"] = Convert.ToString(nodoattr.Value).Trim();
                                                    break;
                                                case "serie":
                                                    DoctoRelacionado["Serie"] = nodoattr.Value;
                                                    break;
                                                case "folio":
                                                    DoctoRelacionado["Folio"] = nodoattr.Value;
                                                    break;
                                                case "monedadr":
                                                    DoctoRelacionado["MonedaDR"] = nodoattr.Value;
                                                    break;
                                                case "equivalenciadr":
                                                    // The equivalence attribute is stored in the
                                                    // TipoCambioDR column.
                                                    DoctoRelacionado["TipoCambioDR"] = nodoattr.Value;
                                                    break;
                                                case "numparcialidad":
                                                    DoctoRelacionado["NumParcialidad"] = nodoattr.Value;
                                                    break;
                                                case "impsaldoant":
                                                    // Amounts are trimmed; the null-conditional operator
                                                    // leaves a null value as null.
                                                    DoctoRelacionado["ImpSaldoAnt"] = nodoattr.Value?.Trim();
                                                    break;
                                                case "imppagado":
                                                    DoctoRelacionado["ImpPagado"] = nodoattr.Value?.Trim();
                                                    break;
                                                case "impsaldoinsoluto":
                                                    DoctoRelacionado["ImpSaldoInsoluto"] = nodoattr.Value?.Trim();
                                                    break;
                                                case "objetoimpdr":
                                                    DoctoRelacionado["ObjetoImpDR"] = nodoattr.Value;
                                                    break;
                                            }
                                        }
                                        // The row is added before its taxes are read, so
                                        // idDetalleDoctoRela already equals this row's number when
                                        // the tax rows reference it.
                                        DoctoRelacionado.Table.Rows.Add(DoctoRelacionado);

                                        #region ImpuestoDR
                                        foreach (XmlNode nodoImpuestosDR in nodoDoctoRelacionado.ChildNodes) {
                                            // Only an ImpuestosDR element with children is read.
                                            // The two loops below walk the same child list, one
                                            // for RetencionesDR and one for TrasladosDR, so all
                                            // withholdings of a document are added before its
                                            // transfers, whatever their order in the XML.
                                            if (nodoImpuestosDR.Name == sPrefix + "ImpuestosDR" && nodoImpuestosDR.HasChildNodes) {
                                                //Retenciones
                                                #region Retenciones
                                                foreach (XmlNode nodoRetenciones in nodoImpuestosDR.ChildNodes) {
                                                    if (nodoRetenciones.Name == sPrefix + "RetencionesDR" && nodoRetenciones.HasChildNodes) {
                                                        foreach (XmlNode Retencion in nodoRetenciones.ChildNodes) {
                                                            // Uses the count before adding and then +1, the same
                                                            // numbering as Totales.
                                                            int iddetalleretencion = data.Tables["ComplementosPagosRetencion"].Rows.Count;

                                                            DataRow detalleretencion = data.Tables["ComplementosPagosRetencion"].NewRow();
                                                            detalleretencion["CVE_ENC"] = iddetalleretencion + 1;
                                                            detalleretencion["CVE_BLOQ"] = DBNull.Value;
                                                            detalleretencion["NUM_DOC"] = iddetalleretencion + 1;
                                                            detalleretencion["FHA_ALTA"] = DateTime.Now;
                                                            detalleretencion["FHA_CAMBIO"] = DBNull.Value;
                                                            detalleretencion["USUARIO"] = LoaderSettings.User;
                                                            detalleretencion["ULTIMOUSR"] = DBNull.Value;
                                                            detalleretencion["ACTUALIZADO"] = DBNull.Value;
                                                            detalleretencion["NUMDOCPADRE"] = 0;
                                                            detalleretencion["BLQPADRE"] = 0;
                                                            detalleretencion["CONT_ENC"] = 1;
                                                            //Se coloca con el id del padre.
                                                            detalleretencion["OperacionId"] = idDetalleDoctoRela;
                                                            // "DR" marks document-level rows, and "P" marks
                                                            // payment-level rows in the same table. For "DR"
                                                            // rows OperacionId is a related-document number, and
                                                            // for "P" rows it is a payment number, so this
                                                            // column tells which table the id refers to.
                                                            detalleretencion["Retencion"] = "DR";

                                                            foreach (XmlAttribute nodoattr in Retencion.Attributes) {
                                                                switch (nodoattr.Name.ToLower()) {
                                                                    case "basedr":
                                                                        // Values are trimmed before storing; the
                                                                        // null-conditional chain leaves a null value as
                                                                        // null.
                                                                        detalleretencion["Base"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                    case "impuestodr":
                                                                        detalleretencion["Impuesto"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                    case "tipofactordr":
                                                                        detalleretencion["TipoFactor"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                    case "tasaocuotadr":
                                                                        detalleretencion["TasaOCuota"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                    case "importedr":
                                                                        detalleretencion["Importe"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                }
                                                            }
                                                            detalleretencion.Table.Rows.Add(detalleretencion);
                                                        }
                                                    }
                                                }
                                                #endregion

                                                //Traslados
                                                #region Traslado
                                                foreach (XmlNode nodoTraslados in nodoImpuestosDR.ChildNodes) {
                                                    // Same pattern as the withholdings above: every
                                                    // child of a TrasladosDR element with children
                                                    // becomes one transfer row, and it is linked to the
                                                    // related document.
                                                    if (nodoTraslados.Name == sPrefix + "TrasladosDR" && nodoTraslados.HasChildNodes) {
                                                        foreach (XmlNode Traslados in nodoTraslados.ChildNodes) {
                                                            int iddetalleTraslados = data.Tables["ComplementosPagosTraslado"].Rows.Count;

                                                            DataRow dettraslado = data.Tables["ComplementosPagosTraslado"].NewRow();
                                                            dettraslado["CVE_ENC"] = iddetalleTraslados + 1;
                                                            dettraslado["CVE_BLOQ"] = DBNull.Value;
                                                            dettraslado["NUM_DOC"] = iddetalleTraslados + 1;
                                                            dettraslado["FHA_ALTA"] = DateTime.Now;
                                                            dettraslado["FHA_CAMBIO"] = DBNull.Value;
                                                            dettraslado["USUARIO"] = LoaderSettings.User;
                                                            dettraslado["ULTIMOUSR"] = DBNull.Value;
                                                            dettraslado["ACTUALIZADO"] = DBNull.Value;
                                                            dettraslado["NUMDOCPADRE"] = 0;
                                                            dettraslado["BLQPADRE"] = 0;
                                                            dettraslado["CONT_ENC"] = 1;
                                                            //Se coloca con el id del padre.
                                                            dettraslado["OperacionId"] = idDetalleDoctoRela;
                                                            // Marks the transfer as document-level, so its
                                                            // OperacionId refers to a related-document row.
                                                            dettraslado["Traslado"] = "DR";

                                                            foreach (XmlAttribute nodoattr in Traslados.Attributes) {
                                                                switch (nodoattr.Name.ToLower()) {
                                                                    case "basedr":
                                                                        dettraslado["Base"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                    case "impuestodr":
                                                                        dettraslado["Impuesto"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                    case "tipofactordr":
                                                                        dettraslado["TipoFactor"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                    case "tasaocuotadr":
                                                                        dettraslado["TasaOCuota"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                    case "importedr":
                                                                        dettraslado["Importe"] = nodoattr.Value?.Trim()?.ToString();
                                                                        break;
                                                                }
                                                            }
                                                            dettraslado.Table.Rows.Add(dettraslado);
                                                        }
                                                    }
                                                }
                                                #endregion
                                            }
                                        }
                                        #endregion
                                    }

                                    #region ImpuestosP
                                    // ImpuestosP is a sibling of DoctoRelacionado under the
                                    // payment, so it is checked on the same child node. Its tax
                                    // rows are linked to the payment through iddetalle.
                                    if (nodoDoctoRelacionado.Name == sPrefix + "ImpuestosP" && nodoDoctoRelacionado.HasChildNodes) {
                                        foreach (XmlNode nodoImpuestosP in nodoDoctoRelacionado.ChildNodes) {
                                            //Retenciones
                                            #region Retenciones
                                            if (nodoImpuestosP.Name == sPrefix + "RetencionesP" && nodoImpuestosP.HasChildNodes) {
                                                // Every child of RetencionesP becomes one
                                                // withholding row; no element name is checked at
                                                // this level.
                                                foreach (XmlNode Retenciones in nodoImpuestosP.ChildNodes) {
                                                    int iddetalleretencion = data.Tables["ComplementosPagosRetencion"].Rows.Count;

                                                    DataRow detalleretencion = data.Tables["ComplementosPagosRetencion"].NewRow();
                                                    detalleretencion["CVE_ENC"] = iddetalleretencion + 1;
                                                    detalleretencion["CVE_BLOQ"] = DBNull.Value;
                                                    detalleretencion["NUM_DOC"] = iddetalleretencion + 1;
                                                    detalleretencion["FHA_ALTA"] = DateTime.Now;
                                                    detalleretencion["FHA_CAMBIO"] = DBNull.Value;
                                                    detalleretencion["USUARIO"] = LoaderSettings.User;
                                                    detalleretencion["ULTIMOUSR"] = DBNull.Value;
                                                    detalleretencion["ACTUALIZADO"] = DBNull.Value;
                                                    detalleretencion["NUMDOCPADRE"] = 0;
                                                    detalleretencion["BLQPADRE"] = 0;
                                                    detalleretencion["CONT_ENC"] = 1;
                                                    //Se coloca con el id del padre.
                                                    detalleretencion["OperacionId"] = iddetalle;
                                                    // Marks the withholding as payment-level, so its
                                                    // OperacionId refers to a payment row.
                                                    detalleretencion["Retencion"] = "P";

                                                    foreach (XmlAttribute nodoattr in Retenciones.Attributes) {
                                                        switch (nodoattr.Name.ToLower()) {
                                                            case "impuestop":
                                                                // The tax code is mapped to a name: 001 to ISR, 002
                                                                // to IVA and 003 to IEPS. Any other code leaves
                                                                // Impuesto unset, and the code is not trimmed here,
                                                                // unlike the transfer mapping below.
                                                                switch (nodoattr.Value.ToString()) {
                                                                    case "001":
                                                                        detalleretencion["Impuesto"] = "ISR";
                                                                        break;
                                                                    case "002":
                                                                        detalleretencion["Impuesto"] = "IVA";
                                                                        break;
                                                                    case "003":
                                                                        detalleretencion["Impuesto"] = "IEPS";
                                                                        break;
                                                                }
                                                                break;
                                                            case "importep":
                                                                // The amount is stored untrimmed.
                                                                detalleretencion["Importe"] = nodoattr.Value;
                                                                break;
                                                        }
                                                    }
                                                    detalleretencion.Table.Rows.Add(detalleretencion);
                                                }
                                            }
                                            #endregion

                                            //Traslados
                                            #region Traslado
                                            if (nodoImpuestosP.Name == sPrefix + "TrasladosP" && nodoImpuestosP.HasChildNodes) {
                                                foreach (XmlNode Traslados in nodoImpuestosP.ChildNodes) {
                                                    // Only children named TrasladoP with the prefix
                                                    // become rows; other child nodes of TrasladosP are
                                                    // skipped.
                                                    if (Traslados.Name == sPrefix + "TrasladoP") {
                                                        int iddetalleTraslados = data.Tables["ComplementosPagosTraslado"].Rows.Count;

                                                        DataRow dettraslado = data.Tables["ComplementosPagosTraslado"].NewRow();
                                                        dettraslado["CVE_ENC"] = iddetalleTraslados + 1;
                                                        dettraslado["CVE_BLOQ"] = DBNull.Value;
                                                        dettraslado["NUM_DOC"] = iddetalleTraslados + 1;
                                                        dettraslado["FHA_ALTA"] = DateTime.Now;
                                                        dettraslado["FHA_CAMBIO"] = DBNull.Value;
                                                        dettraslado["USUARIO"] = LoaderSettings.User;
                                                        dettraslado["ULTIMOUSR"] = DBNull.Value;
                                                        dettraslado["ACTUALIZADO"] = DBNull.Value;
                                                        dettraslado["NUMDOCPADRE"] = 0;
                                                        dettraslado["BLQPADRE"] = 0;
                                                        dettraslado["CONT_ENC"] = 1;
                                                        //Se coloca con el id del padre.
                                                        dettraslado["OperacionId"] = iddetalle;
                                                        dettraslado["Traslado"] = "P";

                                                        foreach (XmlAttribute nodoattr in Traslados.Attributes) {
                                                            switch (nodoattr.Name.ToLower()) {
                                                                case "impuestop":
                                                                    // The code is trimmed before mapping, so a value
                                                                    // padded with spaces still maps to its tax name,
                                                                    // with the same three codes as the withholdings.
                                                                    string stImpuesto = nodoattr.Value?.Trim()?.ToString();
                                                                    switch (stImpuesto) {
                                                                        case "001":
                                                                            dettraslado["Impuesto"] = "ISR";
                                                                            break;
                                                                        case "002":
                                                                            dettraslado["Impuesto"] = "IVA";
                                                                            break;
                                                                        case "003":
                                                                            dettraslado["Impuesto"] = "IEPS";
                                                                            break;
                                                                    }
                                                                    break;
                                                                case "importep":
                                                                    // Amount, factor type, rate and base are stored
                                                                    // trimmed.
                                                                    dettraslado["Importe"] = nodoattr.Value?.Trim();
                                                                    break;
                                                                case "tipofactorp":
                                                                    dettraslado["TipoFactor"] = nodoattr.Value?.Trim();
                                                                    break;
                                                                case "tasaocuotap":
                                                                    dettraslado["TasaOCuota"] = nodoattr.Value?.Trim();
                                                                    break;
                                                                case "basep":
                                                                    dettraslado["Base"] = nodoattr.Value?.Trim();
                                                                    break;
                                                            }
                                                        }
                                                        // Each payment-level transfer is added as soon as
                                                        // its attributes are read, so the next one's count
                                                        // includes it.
                                                        dettraslado.Table.Rows.Add(dettraslado);
                                                    }
                                                }
                                            }
                                            #endregion
                                        }
                                    }
                                    #endregion
                                }
                                #endregion

                                // Incremented after every payment, whether or not it had children,
                                // so the payment at 0-based position n gets suffix n.
                                iconperiod += 1;
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Callers receive a plain Exception carrying only the message text; the original
                // exception type and stack trace are not attached to it.
                throw new Exception(ex.Message);
            }
        }
    }
}
