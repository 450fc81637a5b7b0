/*
 * Turns one parsed CFDI 3.3 invoice, plus the DataSet read from its XML, into rows of the shared
 * `data` DataSet. Load_gMaestra_33 appends the master row and returns its id.
 * Load_gComprobanteEnc_33 takes that id, appends a header row and returns the header id.
 * Load_gComprobanteDet_33 takes the header id and appends one detail row per concept.
 * LoadImpuestos33 and LoadTrasladosLocales33 add tax rows keyed by the master id. Every id is the
 * target table's row count plus one, and later steps find earlier rows by index id − 1, so these
 * calls must run in this order and rows may only be appended. Each method rethrows any failure as
 * a new plain Exception.
 */
using CFDlibSerializer.Entities.Cfd33;
using ReaderCFDI.Loader.Settings;
using System;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ReaderCFDI.Loader
{
    /// <summary>
    /// LoaderDataSet
    /// </summary>
    public partial class LoaderDataSet
    {
        /// <summary>
        /// get IdMasetra  para poder calcular el iva y sub total y descuento.
        /// </summary>
        /// <param name="comprobante"></param>
        /// <param name="dataSetXml"></param>
        /// <returns></returns>
        private int Load_gMaestra_33(Comprobante comprobante, DataSet dataSetXml)
        {
            try
            {
                // The id is the row count plus one: with 4 master rows already present, this
                // invoice gets 5. The same number fills CVE_ENC and NUM_DOC.
                // Load_gComprobanteEnc_33 later reads this row back at index id − 1, which matches
                // only while gMaestra rows are appended and never removed.
                int IdMaestra = data.Tables["gMaestra"].Rows.Count + 1;

                var newGMaestra = data.Tables["gMaestra"].NewRow();

                newGMaestra["CVE_ENC"] = IdMaestra;
                newGMaestra["CVE_BLOQ"] = DBNull.Value;
                newGMaestra["NUM_DOC"] = IdMaestra;
                newGMaestra["FHA_ALTA"] = DateTime.Now;
                newGMaestra["FHA_CAMBIO"] = DBNull.Value;
                newGMaestra["USUARIO"] = this.LoaderSettings.User;
                newGMaestra["ULTIMOUSR"] = DBNull.Value;
                newGMaestra["ACTUALIZADO"] = DBNull.Value;
                newGMaestra["NUMDOCPADRE"] = 0;
                newGMaestra["BLQPADRE"] = 0;
                newGMaestra["CONT_ENC"] = 1;

                newGMaestra["Serie"] = comprobante.Serie;
                newGMaestra["Version"] = comprobante.Version;

                // The converted type is kept in a local because GetAgrupacionId also uses it
                // further down.
                var TipoComprobante = GetTipoComprobante(comprobante.TipoDeComprobante.ToString());

                newGMaestra["TipoComprobante"] = TipoComprobante;
                newGMaestra["Folio"] = comprobante.Folio;

                // The stamp time from the first TimbreFiscalDigital row is parsed as a DateTime,
                // and the "%K" format prints its zone part. The result is empty when the text
                // carries no offset or "Z". In that case the time is stored as written. Otherwise
                // it is reparsed as a DateTimeOffset and stored in UTC, so 10:00 at offset -06:00
                // becomes 16:00. A missing stamp table or row throws here and aborts the whole
                // load.
                if (!string.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).ToString("%K")))
                {//Incluye zona horaria
                    newGMaestra["FechaTimbrado"] = DateTimeOffset.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).UtcDateTime;
                }
                else
                {//No Incluye zona horaria
                    newGMaestra["FechaTimbrado"] = DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                }

                // The invoice date from the first Comprobante row goes through the same zone test
                // as the stamp date. A value with an offset is stored in UTC, and a value without
                // one is stored unchanged.
                if (!string.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).ToString("%K")))
                {//Incluye zona horaria
                    newGMaestra["FechaFacturacion"] = DateTimeOffset.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).UtcDateTime;
                }
                else
                {//No Incluye zona horaria
                    newGMaestra["FechaFacturacion"] = DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString());
                }

                newGMaestra["RFCEmisor"] = comprobante.Emisor.Rfc;
                newGMaestra["RFCReceptor"] = comprobante.Receptor.Rfc;
                // The decimal amounts are stored as doubles. The Descuento written here is
                // replaced further down by the sum of the concept-level discounts.
                newGMaestra["Subtotal"] = Convert.ToDouble(comprobante.SubTotal);
                newGMaestra["Total"] = Convert.ToDouble(comprobante.Total);
                newGMaestra["Descuento"] = Convert.ToDouble(comprobante.Descuento);
                newGMaestra["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                newGMaestra["Xml"] = XmlContent;
                double Iva = Convert.ToDouble(comprobante?.Impuestos?.Traslados?.FindAll(x => x.Impuesto.Trim().Equals(value: "002", comparisonType: StringComparison.OrdinalIgnoreCase))?.Sum(x => x.Importe));

                newGMaestra["Iva"] = Iva;

                // Set  Fecha
                DateTime fecha = LoaderSettings.TipoFecha.Equals("Fecha de Timbrado") ? Convert.ToDateTime(newGMaestra["FechaTimbrado"]) :
                    string.IsNullOrEmpty(LoaderSettings.TipoFecha) ? Convert.ToDateTime(newGMaestra["FechaTimbrado"]) :
                    Convert.ToDateTime(newGMaestra["FechaFacturacion"]);

                newGMaestra["RazonSocialEmisor"] = comprobante.Emisor.Nombre;
                newGMaestra["RazonSocialReceptor"] = comprobante.Receptor.Nombre;
                // fecha is the stamp date when the TipoFecha setting is "Fecha de Timbrado" or
                // empty, and the invoice date for any other value. Anio and Mes both come from it,
                // so the setting decides which period the invoice falls into.
                newGMaestra["Anio"] = fecha.Year;
                newGMaestra["Mes"] = GetMonthName(fecha);
                // A null or empty currency is stored as an empty string rather than as a null
                // column.
                newGMaestra["Moneda"] = !string.IsNullOrEmpty(comprobante.Moneda) ? comprobante.Moneda : "";

                //Validar que el atributo TipoCambio no sea nulo o este vacio
                if (!string.IsNullOrEmpty(comprobante.TipoCambio.ToString()))
                {
                    // TipoCambio is written only when its text parses as a double. Otherwise the
                    // column keeps the new row's default.
                    if (double.TryParse(comprobante.TipoCambio.ToString(), out _))
                    {
                        newGMaestra["TipoCambio"] = Convert.ToDouble(comprobante.TipoCambio);
                    }
                }

                // As with Moneda, missing payment form, payment method and place of issue become
                // empty strings.
                newGMaestra["FormaDePago"] = !string.IsNullOrEmpty(comprobante.FormaPago) ? comprobante.FormaPago : "";
                newGMaestra["MetodoDePago"] = !string.IsNullOrEmpty(comprobante.MetodoPago) ? comprobante.MetodoPago : "";
                newGMaestra["LugarExpedicion"] = !string.IsNullOrEmpty(comprobante.LugarExpedicion) ? comprobante.LugarExpedicion : "";
                // The origin and the invoice type from GetTipoComprobante together select the
                // grouping id.
                string Origen = GetOrigen_33(comprobante, dataSetXml);
                newGMaestra["Origen"] = Origen;
                newGMaestra["AgrupacionId"] = GetAgrupacionId(Origen, TipoComprobante);
                newGMaestra["IsValid"] = true;
                // Adds up only the concept discounts above zero. For example, concepts with 10.00,
                // 0 and 5.50 give 15.5. A null Conceptos list yields 0. This sum, not the
                // document-level Descuento, is what the master row finally keeps.
                double DescuentoConcepto = Convert.ToDouble(comprobante?.Conceptos?.FindAll(x => x.Descuento > 0.00m)?.Sum(x => x.Descuento));
                newGMaestra["Descuento"] = DescuentoConcepto;
                // New rows always start as not cancelled and not tied to any branch.
                newGMaestra["Estatus"] = "0"; //Vigente
                newGMaestra["Cancelado"] = 0;
                newGMaestra["Sucursal"] = 0;
                // The certifying provider's RFC is taken from the first stamp row, like the UUID
                // above.
                newGMaestra["RFCProvCertif"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["RFCProvCertif"].ToString();
                // Leyenda is an optional stamp attribute. Its column exists in the XML DataSet
                // only when the attribute was present, and indexing a missing column would throw,
                // so the column is checked first.
                if (dataSetXml.Tables["TimbreFiscalDigital"].Columns.Contains("Leyenda"))
                {
                    newGMaestra["Leyenda"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["Leyenda"].ToString();
                }

                // The row count grows only after this add, which is what gives the next invoice
                // the next id.
                newGMaestra.Table.Rows.Add(newGMaestra);

                // The blob-import table is optional. When it exists, the raw XML is queued there
                // under the same master id and UUID.
                if (data.Tables.Contains("DocumentsToImportInBlobStorage"))
                {
                    var docToImportInBlobStorage = data.Tables["DocumentsToImportInBlobStorage"].NewRow();
                    docToImportInBlobStorage["MasterId"] = IdMaestra;
                    docToImportInBlobStorage["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                    docToImportInBlobStorage["Xml"] = XmlContent;
                    docToImportInBlobStorage.Table.Rows.Add(docToImportInBlobStorage);
                }

                return IdMaestra;
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is carried into the new one.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// get IdgComprobanteENC
        /// </summary>
        /// <param name="Comprobante"></param>
        /// <returns></returns>
        private int Load_gComprobanteEnc_33(Comprobante Comprobante, DataSet dataSetXml, int IdMaestra)
        {
            try
            {
                // The header id uses the same count-plus-one rule on gComprobanteENC.
                // Load_gComprobanteDet_33 later uses it to find this row at index id − 1.
                int IdgComprobanteENC = data.Tables["gComprobanteENC"].Rows.Count + 1;
                var newGComprobanteENC = data.Tables["gComprobanteENC"].NewRow();

                newGComprobanteENC["CVE_ENC"] = IdgComprobanteENC;
                newGComprobanteENC["CVE_BLOQ"] = DBNull.Value;
                newGComprobanteENC["NUM_DOC"] = IdgComprobanteENC;
                newGComprobanteENC["FHA_ALTA"] = DateTime.Now;
                newGComprobanteENC["FHA_CAMBIO"] = DBNull.Value;
                newGComprobanteENC["USUARIO"] = this.LoaderSettings.User;
                newGComprobanteENC["ULTIMOUSR"] = DBNull.Value;
                newGComprobanteENC["ACTUALIZADO"] = DBNull.Value;
                newGComprobanteENC["NUMDOCPADRE"] = 0;
                newGComprobanteENC["BLQPADRE"] = 0;
                newGComprobanteENC["CONT_ENC"] = 1;

                newGComprobanteENC["CondicionesDePago"] = Comprobante.CondicionesDePago;
                // Unlike the master row, the header keeps the document-level Descuento exactly as
                // it appears in the invoice.
                newGComprobanteENC["Descuento"] = Comprobante.Descuento;
                // The issuer and receiver address columns are always written as null by this
                // loader.
                newGComprobanteENC["EmisorCalle"] = DBNull.Value;
                newGComprobanteENC["EmisorCodigoPostal"] = DBNull.Value;
                newGComprobanteENC["EmisorColonia"] = DBNull.Value;
                newGComprobanteENC["EmisorEstado"] = DBNull.Value;
                newGComprobanteENC["EmisorMunicipio"] = DBNull.Value;
                newGComprobanteENC["EmisorNoExterior"] = DBNull.Value;
                newGComprobanteENC["EmisorPais"] = DBNull.Value;
                newGComprobanteENC["EmisorRazonSocial"] = Comprobante.Emisor.Nombre;
                newGComprobanteENC["EmisorRFC"] = Comprobante.Emisor.Rfc;
                newGComprobanteENC["FormaDePago"] = Comprobante.FormaPago;
                newGComprobanteENC["NoCertificado"] = Comprobante.NoCertificado;
                newGComprobanteENC["ReceptorCalle"] = DBNull.Value;
                newGComprobanteENC["ReceptorCodigoPostal"] = DBNull.Value;
                newGComprobanteENC["ReceptorColonia"] = DBNull.Value;
                newGComprobanteENC["ReceptorEstado"] = DBNull.Value;
                newGComprobanteENC["ReceptorMunicipio"] = DBNull.Value;
                newGComprobanteENC["ReceptorNoExterior"] = DBNull.Value;
                newGComprobanteENC["ReceptorPais"] = DBNull.Value;
                newGComprobanteENC["ReceptorRazonSocial"] = Comprobante.Receptor.Nombre;
                newGComprobanteENC["ReceptorRFC"] = Comprobante.Receptor.Rfc;
                newGComprobanteENC["Serie"] = Comprobante.Serie;
                newGComprobanteENC["Folio"] = Comprobante.Folio;
                newGComprobanteENC["Confirmacion"] = Comprobante.Confirmacion;
                // CfdiRelacionados is optional. If it is null, the relation columns stay unset.
                if (Comprobante.CfdiRelacionados != null)
                {
                    newGComprobanteENC["TipoRelacion"] = Comprobante.CfdiRelacionados.TipoRelacion;
                }

                if (Comprobante.CfdiRelacionados?.CfdiRelacionado != null && Comprobante.CfdiRelacionados.CfdiRelacionado.Count > 0)
                {
                    // Only the first related UUID is stored, and any others in the list are not
                    // kept.
                    newGComprobanteENC["CfdiRelacionadoUUID"] = Comprobante.CfdiRelacionados.CfdiRelacionado.ElementAt(0).UUID;
                }
                newGComprobanteENC["ReceptorResidenciafiscal"] = Comprobante.Receptor.ResidenciaFiscal;
                newGComprobanteENC["ReceptorNumRegIdTrib"] = Comprobante.Receptor.NumRegIdTrib;
                newGComprobanteENC["ReceptorUsoCFDI"] = Comprobante.Receptor.UsoCFDI;
                // The stamp date is stored here as the raw attribute text, without the UTC
                // conversion applied to the master row.
                newGComprobanteENC["FechaTimbrado"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString();
                newGComprobanteENC["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                newGComprobanteENC["SelloCFD"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloCFD"].ToString();
                // The Sello column receives the SAT seal, while SelloCFD above holds the issuer's
                // seal.
                newGComprobanteENC["Sello"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloSAT"].ToString();
                newGComprobanteENC["IdgMaestra"] = IdMaestra;
                // Reads back the IVA that Load_gMaestra_33 stored, from the master row at index
                // IdMaestra − 1. For IdMaestra 5 that is row index 4. The master row must
                // therefore already have been added.
                newGComprobanteENC["Iva"] = Convert.ToDouble(data.Tables["gMaestra"].Rows[IdMaestra - 1]["Iva"].ToString());
                newGComprobanteENC["Subtotal"] = Comprobante.SubTotal;
                newGComprobanteENC["Total"] = Comprobante.Total;
                newGComprobanteENC["Periodicidad"] = DBNull.Value;
                newGComprobanteENC["Meses"] = DBNull.Value;
                newGComprobanteENC["Anio"] = DBNull.Value;
                newGComprobanteENC["EmisorFacAtrAdquirente"] = DBNull.Value;
                newGComprobanteENC["Exportacion"] = DBNull.Value;
                newGComprobanteENC["DomicilioFiscalReceptor"] = DBNull.Value;
                newGComprobanteENC["RegimenFiscalReceptor"] = DBNull.Value;
                // Stores the issuer's tax regime as trimmed text. If Emisor is null, the column
                // gets null.
                newGComprobanteENC["RegimenFiscal"] = Comprobante?.Emisor?.RegimenFiscal.ToString()?.Trim();

                newGComprobanteENC.Table.Rows.Add(newGComprobanteENC);
                return IdgComprobanteENC;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// get gComprobanteDET
        /// </summary>
        private void Load_gComprobanteDet_33(Comprobante Comprobante, int IdComprobante)
        {
            try
            {
                // Each concept adds one detail row. If Conceptos is null, the loop throws and the
                // error is rethrown below.
                foreach (var k in Comprobante.Conceptos)
                {
                    // This GUID ties the detail row to the product-tax rows that
                    // Load_ImpuestoProducto_33 writes for the same concept.
                    Guid Claveguid = Guid.NewGuid();
                    int num_doc = data.Tables["gComprobanteDET"].Rows.Count;
                    var gComprobanteDet = data.Tables["gComprobanteDET"].NewRow();
                    gComprobanteDet["CVE_BLOQ"] = DBNull.Value;
                    gComprobanteDet["NUM_DOC"] = IdComprobante;
                    gComprobanteDet["FHA_ALTA"] = DateTime.Now;
                    gComprobanteDet["FHA_CAMBIO"] = DBNull.Value;
                    gComprobanteDet["ACTUALIZADO"] = DBNull.Value;
                    gComprobanteDet["USUARIO"] = this.LoaderSettings.User;
                    gComprobanteDet["CONT_ENC"] = 1;
                    // Replaces the NUM_DOC set above with the NUM_DOC of the header row at index
                    // IdComprobante − 1. For header id 3 that is row index 2. Because the header's
                    // NUM_DOC was set to its own id, the values match while header rows are only
                    // appended.
                    gComprobanteDet["NUM_DOC"] = Convert.ToInt32(data.Tables["gComprobanteENC"].Rows[IdComprobante - 1]["NUM_DOC"]);
                    gComprobanteDet["Descripcion"] = k.Descripcion;
                    gComprobanteDet["noIdentificacion"] = k.NoIdentificacion;
                    gComprobanteDet["unidad"] = k.Unidad;
                    gComprobanteDet["ClaveProducto"] = DBNull.Value;
                    gComprobanteDet["ClaveProdServ"] = k.ClaveProdServ;
                    gComprobanteDet["ClaveUnidad"] = k.ClaveUnidad;
                    gComprobanteDet["ClaveGuidDet"] = Claveguid.ToString();
                    // Only the first customs entry's pedimento number is kept.
                    if (k.InformacionAduanera != null && k.InformacionAduanera.Count > 0)
                    {
                        gComprobanteDet["NumeroPedimento"] = k.InformacionAduanera[0].NumeroPedimento;
                    }
                    // The per-concept Traslado columns describe only the first transferred tax.
                    // All of them are still summed into IvaTraslado and IEPSTraslado below.
                    if (k.Impuestos?.Traslados != null && k.Impuestos.Traslados.Count > 0)
                    {
                        ComprobanteConceptoImpuestosTraslado Traslado = k.Impuestos.Traslados.ElementAt(0);
                        gComprobanteDet["TrasladoImpuesto"] = Traslado.Impuesto;
                        gComprobanteDet["TrasladoTipoFactor"] = Traslado.TipoFactor;
                        gComprobanteDet["TrasladoBase"] = Traslado.Base;
                        gComprobanteDet["TrasladoTasaoCuota"] = Traslado.TasaOCuota;
                        gComprobanteDet["TrasladoImporte"] = Traslado.Importe;
                    }
                    // Likewise, only the first withholding of the concept fills the Retencion
                    // columns.
                    if (k.Impuestos?.Retenciones != null && k.Impuestos.Retenciones.Count > 0)
                    {
                        ComprobanteConceptoImpuestosRetencion Retencion = k.Impuestos.Retenciones.ElementAt(0);
                        gComprobanteDet["RetencionImpuesto"] = Retencion.Impuesto;
                        gComprobanteDet["RetencionTipoFactor"] = Retencion.TipoFactor;
                        gComprobanteDet["RetencionBase"] = Retencion.Base;
                        gComprobanteDet["RetencionTasaoCuota"] = Retencion.TasaOCuota;
                        gComprobanteDet["RetencionImporte"] = Retencion.Importe;
                    }
                    gComprobanteDet["Cantidad"] = k.Cantidad;
                    gComprobanteDet["Importe"] = k.Importe;
                    gComprobanteDet["valorUnitario"] = k.ValorUnitario;
                    gComprobanteDet["DescuentoConcepto"] = k.Descuento;
                    // Sums this concept's transferred taxes by code. For example, 16.00 under
                    // "002" and 8.00 under "003" give IvaTraslado 16 and IEPSTraslado 8. A concept
                    // without taxes gets 0 in both.
                    double Traslado_IVA = Convert.ToDouble(k?.Impuestos?.Traslados?.FindAll(x => x.Impuesto.Equals(value: "002", comparisonType: StringComparison.OrdinalIgnoreCase))?.Sum(x => x.Importe));
                    gComprobanteDet["IvaTraslado"] = Traslado_IVA; //Para Iva debe ser Igual a 002
                    double Traslado_IEPS = Convert.ToDouble(k?.Impuestos?.Traslados?.FindAll(x => x.Impuesto.Equals(value: "003", comparisonType: StringComparison.OrdinalIgnoreCase))?.Sum(x => x.Importe));
                    gComprobanteDet["IEPSTraslado"] = Traslado_IEPS; //Para IEPS debe ser igual a 003
                    gComprobanteDet["ObjetoImp"] = DBNull.Value;
                    if (k.InformacionAduanera != null && k.InformacionAduanera.Count > 0)
                    {
                        gComprobanteDet["NumeroPedimento"] = k.InformacionAduanera[0].NumeroPedimento;
                    }
                    // The detail row is added before its product taxes, which are written only for
                    // concepts that have an Impuestos element.
                    gComprobanteDet.Table.Rows.Add(gComprobanteDet);
                    if (k.Impuestos != null)
                    {
                        Load_ImpuestoProducto_33(k, Claveguid.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// LoadImpuestos
        /// </summary>
        /// <param name="cfdi33"></param>
        /// <param name="IdMaestra"></param>
        private void LoadImpuestos33(Comprobante cfdi33, int IdMaestra)
        {
            try
            {
                // Document-level transferred taxes are written first and then withholdings, both
                // keyed by the master id. Any failure is rethrown with this method's name as a
                // prefix.
                Load_ImpuestosTraslados_33(cfdi33, IdMaestra);
                Load_ImpuestosRetenciones_33(cfdi33, IdMaestra);
            }
            catch (Exception e)
            {
                throw new Exception(message: "LoadImpuestos33: " + e.Message);
            }
        }

        /// <summary>
        /// load Impuestos Traslados
        /// </summary>
        /// <param name="Comprobante"></param>
        /// <param name="idMaestra"></param>
        private void Load_ImpuestosTraslados_33(Comprobante Comprobante, int idMaestra)
        {
            try
            {
                // An invoice without document-level transferred taxes stores no rows.
                if (Comprobante.Impuestos?.Traslados == null)
                {
                    return;
                }
                foreach (var item in Comprobante.Impuestos.Traslados)
                {
                    // CVE_ENC and NUM_DOC continue from the table's current row count.
                    // LoadTrasladosLocales33 appends to the same table, so its rows carry on the
                    // numbering: two rows here would be numbered 1 and 2, and the next local tax
                    // 3.
                    var counter = data.Tables["ImpuestosTraslados"].Rows.Count;
                    var newImpuestosTraslados = data.Tables["ImpuestosTraslados"].NewRow();
                    newImpuestosTraslados["CVE_ENC"] = counter + 1;
                    newImpuestosTraslados["CVE_BLOQ"] = DBNull.Value;
                    newImpuestosTraslados["NUM_DOC"] = counter + 1;
                    newImpuestosTraslados["FHA_ALTA"] = DateTime.Now;
                    newImpuestosTraslados["FHA_CAMBIO"] = DBNull.Value;
                    newImpuestosTraslados["USUARIO"] = this.LoaderSettings.User;
                    newImpuestosTraslados["ULTIMOUSR"] = DBNull.Value;
                    newImpuestosTraslados["ACTUALIZADO"] = DBNull.Value;
                    newImpuestosTraslados["NUMDOCPADRE"] = 0;
                    newImpuestosTraslados["BLQPADRE"] = 0;
                    newImpuestosTraslados["CONT_ENC"] = 1;
                    // The tax row points at the master id, not at the header id.
                    newImpuestosTraslados["IdComprobante"] = idMaestra;
                    newImpuestosTraslados["tasa"] = item.TasaOCuota;
                    newImpuestosTraslados["importe"] = item.Importe;
                    newImpuestosTraslados["Base"] = DBNull.Value;
                    // Codes "001", "002" and "003" get readable names. Any other code leaves
                    // impuesto unset, and only Clave_Impuesto records it.
                    switch (item.Impuesto.Trim())
                    {
                        case "001":
                            newImpuestosTraslados["impuesto"] = "ISR";
                            break;
                        case "002":
                            newImpuestosTraslados["impuesto"] = "IVA";
                            break;
                        case "003":
                            newImpuestosTraslados["impuesto"] = "IEPS";
                            break;
                    }
                    // The factor type is written to both the "tipoFactor" and the "Tipo Factor"
                    // columns.
                    newImpuestosTraslados["tipoFactor"] = item.TipoFactor.ToString();
                    newImpuestosTraslados["Clave_Impuesto"] = item.Impuesto;
                    newImpuestosTraslados["Tipo Factor"] = item.TipoFactor.ToString();
                    newImpuestosTraslados.Table.Rows.Add(newImpuestosTraslados);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// load Impuestos Retenciones
        /// </summary>
        /// <param name="Comprobante"></param>
        /// <param name="IdMaestra"></param>
        private void Load_ImpuestosRetenciones_33(Comprobante Comprobante, int IdMaestra)
        {
            try
            {
                // As with transferred taxes, an invoice without document-level withholdings adds
                // no rows.
                if (Comprobante.Impuestos?.Retenciones == null)
                {
                    return;
                }
                foreach (var item in Comprobante.Impuestos.Retenciones)
                {
                    var counter = data.Tables["ImpuestosRetenciones"].Rows.Count;
                    var newImpuestosRetenciones = data.Tables["ImpuestosRetenciones"].NewRow();
                    newImpuestosRetenciones["CVE_ENC"] = counter + 1;
                    newImpuestosRetenciones["CVE_BLOQ"] = DBNull.Value;
                    newImpuestosRetenciones["NUM_DOC"] = counter + 1;
                    newImpuestosRetenciones["FHA_ALTA"] = DateTime.Now;
                    newImpuestosRetenciones["FHA_CAMBIO"] = DBNull.Value;
                    newImpuestosRetenciones["USUARIO"] = this.LoaderSettings.User;
                    newImpuestosRetenciones["ULTIMOUSR"] = DBNull.Value;
                    newImpuestosRetenciones["ACTUALIZADO"] = DBNull.Value;
                    newImpuestosRetenciones["NUMDOCPADRE"] = 0;
                    newImpuestosRetenciones["BLQPADRE"] = 0;
                    newImpuestosRetenciones["CONT_ENC"] = 1;
                    // Same code-to-name mapping as for transferred taxes. An unknown code leaves
                    // impuesto unset.
                    switch (item.Impuesto.Trim())
                    {
                        case "001":
                            newImpuestosRetenciones["impuesto"] = "ISR";
                            break;
                        case "002":
                            newImpuestosRetenciones["impuesto"] = "IVA";
                            break;
                        case "003":
                            newImpuestosRetenciones["impuesto"] = "IEPS";
                            break;
                    }
                    newImpuestosRetenciones["IdComprobante"] = IdMaestra;
                    newImpuestosRetenciones["importe"] = item.Importe;
                    newImpuestosRetenciones["Clave_Impuesto"] = item.Impuesto;
                    // Withholding rows store empty strings for rate, factor type and base, keeping
                    // only the amount and the tax code.
                    newImpuestosRetenciones["TasaOCuota"] = string.Empty;
                    newImpuestosRetenciones["TipoFactor"] = string.Empty;
                    newImpuestosRetenciones["Base"] = string.Empty;
                    newImpuestosRetenciones.Table.Rows.Add(newImpuestosRetenciones);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        ///LoadTrasladosLocales33
        /// </summary>
        /// <param name="Comprobante"></param>
        /// <param name="IdMaestra"></param>
        private void LoadTrasladosLocales33(Comprobante Comprobante, int IdMaestra)
        {
            try
            {
                // Scans every element in the complement for the local-taxes node. The match uses
                // the exact qualified name, so it works only with the "implocal" prefix.
                foreach (XmlElement impuestosLocalesElement in Comprobante.Complemento.Any)
                {
                    if (impuestosLocalesElement.Name == "implocal:ImpuestosLocales" && impuestosLocalesElement.GetElementsByTagName("implocal:TrasladosLocales").Count > 0)
                    {
                        // Each TrasladosLocales element is handled separately, since there may be
                        // more than one.
                        for (int i = 0; i < impuestosLocalesElement.GetElementsByTagName("implocal:TrasladosLocales").Count; i++)
                        {
                            // The element's XML is read as a fragment into a fresh DataSet.
                            // ReadXml infers a table from it, whose columns include the
                            // ImpLocTrasladado and Importe attributes read below.
                            var textReader = new XmlTextReader(impuestosLocalesElement.GetElementsByTagName("implocal:TrasladosLocales").Item(i).OuterXml, XmlNodeType.Element, null);
                            var ds = new DataSet();
                            ds.ReadXml(textReader);
                            var dt = ds.Tables[0];

                            float Tasa = 0;
                            decimal Importe = 0m;
                            string impuesto = string.Empty;
                            foreach (DataRow row in dt.Rows)
                            {
                                var counter = data.Tables["ImpuestosTraslados"].Rows.Count;
                                var newImpuestosTraslados = data.Tables["ImpuestosTraslados"].NewRow();
                                // Names are compared in upper case. "DERSAN" and "Derecho de
                                // saneamiento" are both stored as "DERSAN", and any other name is
                                // stored upper-cased, so "ish" becomes "ISH". Tasa is 0 in every
                                // branch.
                                switch (row["ImpLocTrasladado"].ToString().ToUpper())
                                {
                                    case "DERSAN":
                                        impuesto = "DERSAN";
                                        // The amount goes through decimal, so it keeps its cents.
                                        Importe = Convert.ToDecimal(row["Importe"]);
                                        Tasa = 0;
                                        break;
                                    case "DERECHO DE SANEAMIENTO":
                                        impuesto = "DERSAN";
                                        Importe = Convert.ToDecimal(row["Importe"]);
                                        Tasa = 0;
                                        break;
                                    default:
                                        impuesto = row["ImpLocTrasladado"].ToString().ToUpper();
                                        Importe = Convert.ToDecimal(row["Importe"]);
                                        Tasa = 0;
                                        break;
                                }
                                // Numbering continues from whatever rows the table already holds,
                                // including the federal transferred taxes.
                                newImpuestosTraslados["CVE_ENC"] = counter + 1;
                                newImpuestosTraslados["CVE_BLOQ"] = DBNull.Value;
                                newImpuestosTraslados["NUM_DOC"] = counter + 1;
                                newImpuestosTraslados["FHA_ALTA"] = DateTime.Now;
                                newImpuestosTraslados["FHA_CAMBIO"] = DBNull.Value;
                                newImpuestosTraslados["USUARIO"] = this.LoaderSettings.User;
                                newImpuestosTraslados["ULTIMOUSR"] = DBNull.Value;
                                newImpuestosTraslados["ACTUALIZADO"] = DBNull.Value;
                                newImpuestosTraslados["NUMDOCPADRE"] = 0;
                                newImpuestosTraslados["BLQPADRE"] = 0;
                                newImpuestosTraslados["CONT_ENC"] = 1;
                                newImpuestosTraslados["impuesto"] = impuesto;
                                // Local tax rows leave tipoFactor empty and Clave_Impuesto unset,
                                // which tells them apart from federal rows.
                                newImpuestosTraslados["tipoFactor"] = "";
                                newImpuestosTraslados["IdComprobante"] = IdMaestra;
                                newImpuestosTraslados["tasa"] = Tasa;
                                newImpuestosTraslados["importe"] = Importe;
                                newImpuestosTraslados["Base"] = DBNull.Value;
                                newImpuestosTraslados.Table.Rows.Add(newImpuestosTraslados);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other loaders, this one puts the full exception text, stack trace
                // included, into the new message.
                throw new Exception(string.Format("SetTrasladosLocales33: {0}", ex));
            }
        }
    }
}
