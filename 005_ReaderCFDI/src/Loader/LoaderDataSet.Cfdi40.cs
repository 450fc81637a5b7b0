/*
 * Turns a parsed CFDI 4.0 invoice into rows of the shared `data` DataSet. It uses both the typed
 * `Comprobante` object and a DataSet read from the same XML, which holds the `Comprobante` and
 * `TimbreFiscalDigital` tables. Load_gMaestra_40 writes the master row and returns its NUM_DOC.
 * Load_gComprobanteEnc_40 needs that number as IdMaestra, because it reads the master row back to
 * copy its Iva. CargarComplementosComercioExterior40 stores that number in OperacionId and then
 * walks the foreign-trade complement XML into three linked tables. Every NUM_DOC is the target
 * table's row count plus one, so a row's position is NUM_DOC minus one only while rows are
 * appended and never removed.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml;
using System.Data.SqlClient;
using CFDlibSerializer.Entities.Cfd40;
using ReaderCFDI.Loader.Entities.Ninja;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Cryptography;
using Dapper;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Reads every `cce11:ComercioExterior` element in the invoice's complements. Each element
        /// gives one ComercioExterior row, one ComercioExteriorMercancia row per `cce11:Mercancia`,
        /// and one MercanciaDescripcionEspecifica row per `cce11:DescripcionesEspecificas`. Each
        /// child row points to its parent through OperacionId, which holds the parent's NUM_DOC.
        /// </summary>
        private void CargarComplementosComercioExterior40(
            Comprobante Comprobante40,
            int IdMaestra)
        {
            // Any failure while reading, including a bad number conversion, is rethrown as a plain
            // Exception that carries only the original message.
            try
            {
                // Returns without touching any table when the complement list is null, is empty,
                // or has no element whose qualified name matches `cce11:ComercioExterior` in any
                // letter case. Only that exact prefix matches, so a foreign-trade element written
                // with another prefix is not read.
                if (Comprobante40.Complemento.Any == null ||
                    !Comprobante40.Complemento.Any.Any() ||
                    !Comprobante40.Complemento.Any.ToList().FindAll(x => x.Name.Equals("cce11:ComercioExterior", StringComparison.OrdinalIgnoreCase)).Any())
                {
                    return;
                }

                // The filter from the guard is run again here. Each matching element gets its own
                // ComercioExterior row, so two complements give two rows with consecutive NUM_DOC
                // values.
                foreach (XmlElement node in Comprobante40.Complemento.Any.ToList().FindAll(x => x.Name.Equals("cce11:ComercioExterior", StringComparison.OrdinalIgnoreCase)))
                {
                    // The row number is taken before the row is added. Three existing rows give
                    // index 4, and that value is both this row's NUM_DOC and the OperacionId
                    // written on its goods rows below.
                    var index = data.Tables["ComercioExterior"].Rows.Count + 1;
                    var dr = data.Tables["ComercioExterior"].NewRow();
                    // These audit columns follow the same pattern in every table this code fills:
                    // CVE_BLOQ, FHA_CAMBIO, ULTIMOUSR and ACTUALIZADO are null; FHA_ALTA is the
                    // local load time; USUARIO is the configured user; NUMDOCPADRE and BLQPADRE
                    // are 0; CONT_ENC is 1.
                    dr["CVE_BLOQ"] = System.DBNull.Value;
                    dr["NUM_DOC"] = index;
                    dr["FHA_ALTA"] = DateTime.Now;
                    dr["FHA_CAMBIO"] = System.DBNull.Value;
                    dr["USUARIO"] = LoaderSettings.User;
                    dr["ULTIMOUSR"] = System.DBNull.Value;
                    dr["ACTUALIZADO"] = System.DBNull.Value;
                    dr["NUMDOCPADRE"] = 0;
                    dr["BLQPADRE"] = 0;
                    dr["CONT_ENC"] = 1;
                    // Links the complement row to the master gMaestra row through the NUM_DOC
                    // returned by Load_gMaestra_40.
                    dr["OperacionId"] = IdMaestra;

                    // Attribute names are lower-cased before the switch, so `TipoOperacion` and
                    // `tipooperacion` both land in the same column. Any attribute not listed is
                    // ignored, and its column keeps the table's default.
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        switch (attribute.Name.ToLower())
                        {
                            case "certificadoorigen":
                                // Convert.ToInt32 throws on text that is not an integer. The catch
                                // below then rethrows that error, and no row for this complement
                                // is added.
                                dr["CertificadoOrigen"] = Convert.ToInt32(attribute.Value);
                                break;
                            case "clavedepedimento":
                                dr["ClaveDePedimento"] = attribute.Value;
                                break;
                            case "incoterm":
                                // Only Incoterm is trimmed; every other text attribute is copied
                                // exactly as it appears in the XML.
                                dr["Incoterm"] = attribute.Value.Trim();
                                break;
                            case "motivotraslado":
                                dr["MotivoTraslado"] = attribute.Value;
                                break;
                            case "numcertificadoorigen":
                                dr["NumCertificadoOrigen"] = attribute.Value;
                                break;
                            case "numeroexportadorconfiable":
                                dr["NumeroExportadorConfiable"] = attribute.Value;
                                break;
                            case "subdivision":
                                dr["Subdivision"] = Convert.ToInt32(attribute.Value);
                                break;
                            case "tipocambiousd":
                                // Convert.ToDecimal reads the text with the thread's current
                                // culture, and TotalUSD below is read the same way.
                                dr["TipoCambioUSD"] = Convert.ToDecimal(attribute.Value);
                                break;
                            case "tipooperacion":
                                dr["TipoOperacion"] = attribute.Value;
                                break;
                            case "totalusd":
                                dr["TotalUSD"] = Convert.ToDecimal(attribute.Value);
                                break;
                            case "version":
                                dr["Version"] = attribute.Value;
                                break;
                            case "observaciones":
                                dr["Observaciones"] = attribute.Value;
                                break;
                        }
                    }

                    // GetElementsByTagName searches all descendants by exact qualified name. If
                    // the complement holds more than one matching element, later ones overwrite
                    // the same columns, and the last one read wins.
                    var rowEmisor = node.GetElementsByTagName("cce11:Emisor");
                    foreach (XmlNode node1 in rowEmisor)
                    {
                        foreach (XmlAttribute attribute in node1.Attributes)
                        {
                            // From the issuer element itself only the CURP is kept; its address
                            // comes from the Domicilio child handled next.
                            if (attribute.Name.ToLower() == "curp")
                            {
                                dr["EmisorCurp"] = attribute.Value;
                            }
                        }

                        // Only direct children are scanned here, and the name comparison is
                        // case-sensitive, unlike the attribute switch.
                        foreach (XmlNode node2 in node1.ChildNodes)
                        {
                            if (node2.Name == "cce11:Domicilio")
                            {
                                foreach (XmlAttribute attribute in node2.Attributes)
                                {
                                    switch (attribute.Name.ToLower())
                                    {
                                        case "calle":
                                            dr["EmisorCalle"] = attribute.Value;
                                            break;
                                        case "numeroexterior":
                                            dr["EmisorNumeroExterior"] = attribute.Value;
                                            break;
                                        case "numerointerior":
                                            dr["EmisorNumeroInterior"] = attribute.Value;
                                            break;
                                        case "colonia":
                                            dr["EmisorColonia"] = attribute.Value;
                                            break;
                                        case "localidad":
                                            dr["EmisorLocalidad"] = attribute.Value;
                                            break;
                                        case "referencia":
                                            dr["EmisorReferencia"] = attribute.Value;
                                            break;
                                        case "municipio":
                                            dr["EmisorMunicipio"] = attribute.Value;
                                            break;
                                        case "estado":
                                            dr["EmisorEstado"] = attribute.Value;
                                            break;
                                        case "pais":
                                            dr["EmisorPais"] = attribute.Value;
                                            break;
                                        case "codigopostal":
                                            dr["EmisorCodigoPostal"] = attribute.Value;
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // Owner data has no address block; only the tax ID and fiscal residence are
                    // mapped into the complement row.
                    var rowPropietario = node.GetElementsByTagName("cce11:Propietario");
                    foreach (XmlNode node1 in rowPropietario)
                    {
                        foreach (XmlAttribute attribute in node1.Attributes)
                        {
                            switch (attribute.Name.ToLower())
                            {

                                case "numregidtrib":
                                    dr["PropietarioNumRegIdTrib"] = attribute.Value;
                                    break;
                                case "residenciafiscal":
                                    dr["PropietarioResidenciaFiscal"] = attribute.Value;
                                    break;
                            }
                        }
                    }

                    // The receptor is read like the issuer. It also keeps NumRegIdTrib, and its
                    // Domicilio fills the Receptor address columns.
                    var rowReceptor = node.GetElementsByTagName("cce11:Receptor");
                    foreach (XmlNode node1 in rowReceptor)
                    {
                        foreach (XmlAttribute attribute in node1.Attributes)
                        {
                            switch (attribute.Name.ToLower())
                            {
                                case "curp":
                                    dr["ReceptorCurp"] = attribute.Value;
                                    break;
                                case "numregidtrib":
                                    dr["ReceptorNumRegIdTrib"] = attribute.Value;
                                    break;
                            }
                        }

                        foreach (XmlNode node2 in node1.ChildNodes)
                        {
                            if (node2.Name == "cce11:Domicilio")
                            {
                                foreach (XmlAttribute attribute in node2.Attributes)
                                {
                                    switch (attribute.Name.ToLower())
                                    {
                                        case "calle":
                                            dr["ReceptorCalle"] = attribute.Value;
                                            break;
                                        case "numeroexterior":
                                            dr["ReceptorNumeroExterior"] = attribute.Value;
                                            break;
                                        case "numerointerior":
                                            dr["ReceptorNumeroInterior"] = attribute.Value;
                                            break;
                                        case "colonia":
                                            dr["ReceptorColonia"] = attribute.Value;
                                            break;
                                        case "localidad":
                                            dr["ReceptorLocalidad"] = attribute.Value;
                                            break;
                                        case "referencia":
                                            dr["ReceptorReferencia"] = attribute.Value;
                                            break;
                                        case "municipio":
                                            dr["ReceptorMunicipio"] = attribute.Value;
                                            break;
                                        case "estado":
                                            dr["ReceptorEstado"] = attribute.Value;
                                            break;
                                        case "pais":
                                            dr["ReceptorPais"] = attribute.Value;
                                            break;
                                        case "codigopostal":
                                            dr["ReceptorCodigoPostal"] = attribute.Value;
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // The recipient also maps Rfc and Nombre. Several recipient elements overwrite
                    // one another, so the row keeps the values of the last one.
                    var rowDestinatario = node.GetElementsByTagName("cce11:Destinatario");
                    foreach (XmlNode node1 in rowDestinatario)
                    {
                        foreach (XmlAttribute attribute in node1.Attributes)
                        {
                            switch (attribute.Name.ToLower())
                            {
                                case "curp":
                                    dr["DestinatarioCurp"] = attribute.Value;
                                    break;
                                case "numregidtrib":
                                    dr["DestinatarioNumRegIdTrib"] = attribute.Value;
                                    break;
                                case "rfc":
                                    dr["DestinatarioRfc"] = attribute.Value;
                                    break;
                                case "nombre":
                                    dr["DestinatarioNombre"] = attribute.Value;
                                    break;
                            }
                        }

                        foreach (XmlNode node2 in node1.ChildNodes)
                        {
                            if (node2.Name == "cce11:Domicilio")
                            {
                                foreach (XmlAttribute attribute in node2.Attributes)
                                {
                                    switch (attribute.Name.ToLower())
                                    {
                                        case "calle":
                                            dr["DestinatarioCalle"] = attribute.Value;
                                            break;
                                        case "numeroexterior":
                                            dr["DestinatarioNumeroExterior"] = attribute.Value;
                                            break;
                                        case "numerointerior":
                                            dr["DestinatarioNumeroInterior"] = attribute.Value;
                                            break;
                                        case "colonia":
                                            dr["DestinatarioColonia"] = attribute.Value;
                                            break;
                                        case "localidad":
                                            dr["DestinatarioLocalidad"] = attribute.Value;
                                            break;
                                        case "referencia":
                                            dr["DestinatarioReferencia"] = attribute.Value;
                                            break;
                                        case "municipio":
                                            dr["DestinatarioMunicipio"] = attribute.Value;
                                            break;
                                        case "estado":
                                            dr["DestinatarioEstado"] = attribute.Value;
                                            break;
                                        case "pais":
                                            dr["DestinatarioPais"] = attribute.Value;
                                            break;
                                        case "codigopostal":
                                            dr["DestinatarioCodigoPostal"] = attribute.Value;
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // The complement row is added before its goods are read. From here on its
                    // NUM_DOC equals the table's row count, so later complements get the next
                    // number.
                    dr.Table.Rows.Add(dr);

                    // se ingresa los datos de mercancia
                    var rowMercancia = node.GetElementsByTagName("cce11:Mercancia");
                    // Every `cce11:Mercancia` anywhere under this complement becomes its own goods
                    // row.
                    foreach (XmlNode node1 in rowMercancia)
                    {
                        // Computed before the goods row is added. The description rows created
                        // inside this loop take this number as their OperacionId.
                        var indexMercancia = data.Tables["ComercioExteriorMercancia"].Rows.Count + 1;
                        var drMercancia = data.Tables["ComercioExteriorMercancia"].NewRow();
                        drMercancia["CVE_BLOQ"] = System.DBNull.Value;
                        drMercancia["NUM_DOC"] = indexMercancia;
                        drMercancia["FHA_ALTA"] = DateTime.Now;
                        drMercancia["FHA_CAMBIO"] = System.DBNull.Value;
                        drMercancia["USUARIO"] = LoaderSettings.User;
                        drMercancia["ULTIMOUSR"] = System.DBNull.Value;
                        drMercancia["ACTUALIZADO"] = System.DBNull.Value;
                        drMercancia["NUMDOCPADRE"] = 0;
                        drMercancia["BLQPADRE"] = 0;
                        drMercancia["CONT_ENC"] = 1;
                        // Uses the complement row's NUM_DOC, not IdMaestra, so goods link to the
                        // ComercioExterior row and through it to the master row.
                        drMercancia["OperacionId"] = index;

                        foreach (XmlAttribute attribute in node1.Attributes)
                        {
                            switch (attribute.Name.ToLower())
                            {
                                case "noidentificacion":
                                    drMercancia["NoIdentificacion"] = attribute.Value;
                                    break;
                                case "fraccionarancelaria":
                                    drMercancia["FraccionArancelaria"] = attribute.Value;
                                    break;
                                case "cantidadaduana":
                                    // CantidadAduana, ValorUnitarioAduana and ValorDolares are
                                    // parsed as decimals with the current culture. A non-numeric
                                    // value throws and stops the whole load.
                                    drMercancia["CantidadAduana"] = Convert.ToDecimal(attribute.Value);
                                    break;
                                case "unidadaduana":
                                    drMercancia["UnidadAduana"] = attribute.Value;
                                    break;
                                case "valorunitarioaduana":
                                    drMercancia["ValorUnitarioAduana"] = Convert.ToDecimal(attribute.Value);
                                    break;
                                case "valordolares":
                                    drMercancia["ValorDolares"] = Convert.ToDecimal(attribute.Value);
                                    break;
                            }
                        }

                        // Each DescripcionesEspecificas child gives one description row. A goods
                        // item with none adds nothing to MercanciaDescripcionEspecifica.
                        foreach (XmlNode node2 in node1.ChildNodes)
                        {
                            if (node2.Name == "cce11:DescripcionesEspecificas")
                            {
                                var drDescripcionesEspecificasMercancia = data.Tables["MercanciaDescripcionEspecifica"].NewRow();
                                // NewRow does not attach the row to the table, so reading the
                                // count after it still gives count plus one. For example, five
                                // existing descriptions give number 6.
                                var drDescripcionesEspecificasMercanciaIndex = data.Tables["MercanciaDescripcionEspecifica"].Rows.Count + 1;
                                drDescripcionesEspecificasMercancia["CVE_BLOQ"] = System.DBNull.Value;
                                drDescripcionesEspecificasMercancia["NUM_DOC"] = drDescripcionesEspecificasMercanciaIndex;
                                drDescripcionesEspecificasMercancia["FHA_ALTA"] = DateTime.Now;
                                drDescripcionesEspecificasMercancia["FHA_CAMBIO"] = System.DBNull.Value;
                                drDescripcionesEspecificasMercancia["USUARIO"] = LoaderSettings.User;
                                drDescripcionesEspecificasMercancia["ULTIMOUSR"] = System.DBNull.Value;
                                drDescripcionesEspecificasMercancia["ACTUALIZADO"] = System.DBNull.Value;
                                drDescripcionesEspecificasMercancia["NUMDOCPADRE"] = 0;
                                drDescripcionesEspecificasMercancia["BLQPADRE"] = 0;
                                drDescripcionesEspecificasMercancia["CONT_ENC"] = 1;
                                // Links the description to its goods row by the goods NUM_DOC
                                // computed above.
                                drDescripcionesEspecificasMercancia["OperacionId"] = indexMercancia;

                                foreach (XmlAttribute attribute in node2.Attributes)
                                {
                                    switch (attribute.Name.ToLower())
                                    {
                                        case "marca":
                                            drDescripcionesEspecificasMercancia["Marca"] = attribute.Value;
                                            break;
                                        case "modelo":
                                            drDescripcionesEspecificasMercancia["Modelo"] = attribute.Value;
                                            break;
                                        case "submodelo":
                                            drDescripcionesEspecificasMercancia["SubModelo"] = attribute.Value;
                                            break;
                                        case "numeroserie":
                                            drDescripcionesEspecificasMercancia["NumeroSerie"] = attribute.Value;
                                            break;
                                    }
                                }

                                // Description rows are added before their parent goods row. The
                                // parent's number was fixed earlier, so the link still holds.
                                drDescripcionesEspecificasMercancia.Table.Rows.Add(drDescripcionesEspecificasMercancia);
                            }
                        }
                        // The goods row is added after its descriptions, which gives it the number
                        // reserved at the start of this pass.
                        drMercancia.Table.Rows.Add(drMercancia);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds one gMaestra row from the invoice and returns its NUM_DOC for use as IdMaestra.
        /// It needs the TimbreFiscalDigital table to have at least one row with FechaTimbrado, UUID
        /// and RFCProvCertif. It needs the Comprobante table to have a `fecha` column. A missing
        /// table or row raises an exception, which is rethrown with its message only.
        /// </summary>
        private int Load_gMaestra_40(Comprobante Comprobante40, DataSet dataSetXml)
        {
            try
            {
                //NUM_DOC consecutivo que sirve como id 
                var index = data.Tables["gMaestra"].Rows.Count + 1;
                // The master row also keeps the full XML text from the shared XmlContent field, so
                // that field must hold the document being loaded.
                DataRow DrMaestra = data.Tables["gMaestra"].NewRow();
                DrMaestra["CVE_BLOQ"] = System.DBNull.Value;
                DrMaestra["NUM_DOC"] = index;
                DrMaestra["FHA_ALTA"] = DateTime.Now;
                DrMaestra["FHA_CAMBIO"] = System.DBNull.Value;
                DrMaestra["USUARIO"] = LoaderSettings.User;
                DrMaestra["ULTIMOUSR"] = System.DBNull.Value;
                DrMaestra["ACTUALIZADO"] = System.DBNull.Value;
                DrMaestra["NUMDOCPADRE"] = 0;
                DrMaestra["BLQPADRE"] = 0;
                DrMaestra["CONT_ENC"] = 1;
                DrMaestra["Serie"] = Comprobante40.Serie;
                DrMaestra["Version"] = Comprobante40.Version;
                
                // The invoice type enum is turned into text by GetTipoComprobante, and the same
                // text is later used to pick the grouping id.
                string TipoComprobante = GetTipoComprobante(Comprobante40.TipoDeComprobante.ToString());

                DrMaestra["TipoComprobante"] = TipoComprobante;
                DrMaestra["Folio"] = Comprobante40.Folio;
                DrMaestra["Xml"] = XmlContent;

                // Reformats the parsed date with the custom format "%K", which gives an offset or
                // "Z" when the text had a zone and an empty string when it had none. With a zone,
                // the value is converted to UTC: 10:00 with offset -06:00 is stored as 16:00.
                // Without one, the local wall time is stored unchanged.
                if (!string.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).ToString("%K")))
                {
                    DrMaestra["FechaTimbrado"] = DateTimeOffset.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).UtcDateTime;
                }
                else 
                {
                    DrMaestra["FechaTimbrado"] = DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                }
                
                // The invoice date follows the same rule, read from the Comprobante table's
                // `fecha` column rather than from the typed object.
                if (!string.IsNullOrEmpty(DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).ToString("%K")))
                {
                    DrMaestra["FechaFacturacion"] = DateTimeOffset.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).UtcDateTime;
                }
                else 
                {
                    DrMaestra["FechaFacturacion"] = DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString());
                }
                

                DrMaestra["RFCEmisor"] = Comprobante40.Emisor.Rfc;
                DrMaestra["RFCReceptor"] = Comprobante40.Receptor.Rfc;
                DrMaestra["Subtotal"] = Convert.ToDouble(Comprobante40.SubTotal);
                DrMaestra["Total"] = Convert.ToDouble(Comprobante40.Total);
                DrMaestra["Descuento"] = Convert.ToDouble(Comprobante40.Descuento);
                DrMaestra["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                DrMaestra["Iva"] = Convert.ToDouble(Comprobante40?.Impuestos?.Traslados?.FindAll(x => x.Impuesto.Trim().Equals("002", StringComparison.OrdinalIgnoreCase))?.Sum(x => x.Importe));

                // Chooses which stored date sets the year and month columns. The value "Fecha de
                // Timbrado", or an empty setting, picks the stamping date; any other value picks
                // the invoice date. Both dates are already UTC-converted when the source had an
                // offset, so the year and month come from the converted value.
                var fecha = LoaderSettings.TipoFecha.Equals("Fecha de Timbrado")
                     ? Convert.ToDateTime(DrMaestra["FechaTimbrado"])
                     : string.IsNullOrEmpty(LoaderSettings.TipoFecha)
                     ? Convert.ToDateTime(DrMaestra["FechaTimbrado"])
                     : Convert.ToDateTime(DrMaestra["FechaFacturacion"]);

                DrMaestra["RazonSocialEmisor"] = Comprobante40.Emisor.Nombre;
                DrMaestra["RazonSocialReceptor"] = Comprobante40.Receptor.Nombre;
                DrMaestra["Anio"] = fecha.Year;
                // Mes holds the name returned by GetMonthName, not the month number.
                DrMaestra["Mes"] = GetMonthName(fecha);
                // Null or empty strings become "" in Moneda and in the payment and place columns
                // below, so these columns are never left null.
                DrMaestra["Moneda"] = (!string.IsNullOrEmpty(Comprobante40.Moneda)) ? Comprobante40.Moneda : "";

                // TipoCambio is written only when its text is non-empty and parses as a double
                // that is not NaN. Otherwise the column is left unassigned. For example, 17.5 is
                // stored as 17.5.
                if (!string.IsNullOrEmpty(Comprobante40.TipoCambio.ToString()))
                {
                    if (double.TryParse(Comprobante40.TipoCambio.ToString(), out double Tc))
                    {
                        DrMaestra["TipoCambio"] = (!double.IsNaN(Tc)) ? Convert.ToDouble(Comprobante40.TipoCambio) : 0.0;
                    }
                }

                DrMaestra["FormaDePago"] = (!string.IsNullOrEmpty(Comprobante40.FormaPago)) ? Comprobante40.FormaPago : "";
                DrMaestra["MetodoDePago"] = (!string.IsNullOrEmpty(Comprobante40.MetodoPago)) ? Comprobante40.MetodoPago : "";
                DrMaestra["LugarExpedicion"] = (!string.IsNullOrEmpty(Comprobante40.LugarExpedicion)) ? Comprobante40.LugarExpedicion : "";

                // The origin comes from GetOrigen_40. Together with the invoice type it selects
                // the AgrupacionId.
                string Origen = GetOrigen_40(Comprobante40, dataSetXml);

                DrMaestra["Origen"] = Origen;
                DrMaestra["AgrupacionId"] = GetAgrupacionId(Origen, TipoComprobante);
                DrMaestra["IsValid"] = true;
                // This overwrites the header Descuento written earlier with the sum of positive
                // per-concept discounts. Null concepts or a null list give 0.
                DrMaestra["Descuento"] = Convert.ToDouble(Comprobante40?.Conceptos?.FindAll(x => x?.Descuento > 0)?.Sum(x => x?.Descuento) ?? 0);
                DrMaestra["Estatus"] = "0"; // pendiente
                // Runs one query per invoice against the configured database to fill the
                // cancellation flag. It is 1 if SAT metadata marks the UUID as cancelled, and 0
                // otherwise.
                DrMaestra["Cancelado"] = GetStatus(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString(), LoaderSettings.ConnectionString);
                DrMaestra["Sucursal"] = 0; // valor por default
                DrMaestra["RFCProvCertif"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["RFCProvCertif"].ToString();

                // Leyenda is copied only when the stamp table has that column, so stamps without
                // it leave the master column unassigned.
                if (dataSetXml.Tables["TimbreFiscalDigital"].Columns.Contains("Leyenda"))
                {
                    DrMaestra["Leyenda"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["Leyenda"].ToString();
                }

                DrMaestra.Table.Rows.Add(DrMaestra);

                // When the dataset defines DocumentsToImportInBlobStorage, a row keyed by the
                // master NUM_DOC and UUID also keeps the raw XML.
                if (data.Tables.Contains("DocumentsToImportInBlobStorage"))
                {
                    DataRow XMLBlobStorage = data.Tables["DocumentsToImportInBlobStorage"].NewRow();
                    XMLBlobStorage["MasterId"] = index;
                    XMLBlobStorage["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                    XMLBlobStorage["Xml"] = XmlContent;
                    XMLBlobStorage.Table.Rows.Add(XMLBlobStorage);
                }

                // The passed DataSet is disposed only on the success path; if an exception is
                // thrown above, it is not disposed here.
                dataSetXml.Dispose();
                // The value returned is the NUM_DOC written to the master row.
                // Load_gComprobanteEnc_40 relies on it equalling the row's position plus one.
                return index;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds the gComprobanteENC header row for the invoice, linked to its master row through
        /// IdgMaestra, and returns the header's own NUM_DOC. It must run after Load_gMaestra_40 has
        /// added the row numbered IdMaestra.
        /// </summary>
        private int Load_gComprobanteEnc_40(Comprobante Comprobante40, DataSet dataSetXml, int IdMaestra)
        {
            try
            {
                // NUM_DOC consecutivo que sirve como id
                var index = data.Tables["gComprobanteENC"].Rows.Count + 1;
                DataRow DrComprobanteENC = data.Tables["gComprobanteENC"].NewRow();
                DrComprobanteENC["CVE_BLOQ"] = System.DBNull.Value;
                DrComprobanteENC["NUM_DOC"] = index;
                DrComprobanteENC["FHA_ALTA"] = DateTime.Now;
                DrComprobanteENC["FHA_CAMBIO"] = System.DBNull.Value;
                DrComprobanteENC["USUARIO"] = LoaderSettings.User;
                DrComprobanteENC["ULTIMOUSR"] = System.DBNull.Value;
                DrComprobanteENC["ACTUALIZADO"] = System.DBNull.Value;
                DrComprobanteENC["NUMDOCPADRE"] = 0;
                DrComprobanteENC["BLQPADRE"] = 0;
                DrComprobanteENC["CONT_ENC"] = 1;
                // Descuento here is the header value from the invoice, not the per-concept sum
                // that the master row ends up with.
                DrComprobanteENC["CondicionesDePago"] = Comprobante40.CondicionesDePago;
                DrComprobanteENC["Descuento"] = Comprobante40.Descuento;
                // The address columns for issuer and receptor are always written as null; this
                // method maps only names, RFCs and tax data from the invoice.
                DrComprobanteENC["EmisorCalle"] = System.DBNull.Value;
                DrComprobanteENC["EmisorCodigoPostal"] = System.DBNull.Value;
                DrComprobanteENC["EmisorColonia"] = System.DBNull.Value;
                DrComprobanteENC["EmisorEstado"] = System.DBNull.Value;
                DrComprobanteENC["EmisorMunicipio"] = System.DBNull.Value;
                DrComprobanteENC["EmisorNoExterior"] = System.DBNull.Value;
                DrComprobanteENC["EmisorPais"] = System.DBNull.Value;
                DrComprobanteENC["EmisorRazonSocial"] = Comprobante40.Emisor.Nombre;
                DrComprobanteENC["EmisorRFC"] = Comprobante40.Emisor.Rfc;
                DrComprobanteENC["FormaDePago"] = Comprobante40.FormaPago;
                // NoCertificado keeps the SAT certificate number from the stamp. The issuer's
                // certificate number goes to NoCertificadoCFDI further down.
                DrComprobanteENC["NoCertificado"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["NoCertificadoSAT"].ToString();
                DrComprobanteENC["ReceptorCalle"] = System.DBNull.Value;
                DrComprobanteENC["ReceptorCodigoPostal"] = System.DBNull.Value;
                DrComprobanteENC["ReceptorColonia"] = System.DBNull.Value;
                DrComprobanteENC["ReceptorEstado"] = System.DBNull.Value;
                DrComprobanteENC["ReceptorMunicipio"] = System.DBNull.Value;
                DrComprobanteENC["ReceptorNoExterior"] = System.DBNull.Value;
                DrComprobanteENC["ReceptorPais"] = System.DBNull.Value;
                DrComprobanteENC["ReceptorRazonSocial"] = Comprobante40.Receptor.Nombre;
                DrComprobanteENC["ReceptorRFC"] = Comprobante40.Receptor.Rfc;
                DrComprobanteENC["Serie"] = Comprobante40.Serie;
                DrComprobanteENC["Folio"] = Comprobante40.Folio;
                DrComprobanteENC["Confirmacion"] = Comprobante40.Confirmacion;

                // Only the first related-documents group and its first related UUID are stored,
                // even when the invoice lists more.
                if (Comprobante40.CfdiRelacionados != null && Comprobante40.CfdiRelacionados.Count > 0)
                {
                    DrComprobanteENC["TipoRelacion"] = Comprobante40.CfdiRelacionados.Count > 0 ? Comprobante40.CfdiRelacionados.ElementAt(0).TipoRelacion.ToString() : string.Empty;
                    DrComprobanteENC["CfdiRelacionadoUUID"] = Comprobante40.CfdiRelacionados.ElementAt(0).CfdiRelacionado[0].UUID;
                }
             
                DrComprobanteENC["ReceptorResidenciafiscal"] = Comprobante40.Receptor.ResidenciaFiscal;
                DrComprobanteENC["ReceptorNumRegIdTrib"] = Comprobante40.Receptor.NumRegIdTrib;
                DrComprobanteENC["ReceptorUsoCFDI"] = Comprobante40.Receptor.UsoCFDI;
                // The stamping date is stored as the raw text from the stamp, without the UTC
                // conversion used for the master row.
                DrComprobanteENC["FechaTimbrado"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString();
                DrComprobanteENC["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                DrComprobanteENC["IdgMaestra"] = IdMaestra;
                // Reads Iva back from the master row by position: master NUM_DOC 3 is Rows[2].
                // This works only because NUM_DOC equals row count plus one and rows are never
                // removed.
                DrComprobanteENC["Iva"] = Convert.ToDouble(data.Tables["gMaestra"].Rows[IdMaestra - 1]["Iva"].ToString());
                DrComprobanteENC["Subtotal"] = Comprobante40.SubTotal;
                DrComprobanteENC["Total"] = Comprobante40.Total;
                DrComprobanteENC["SelloCFD"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloCFD"].ToString();
                DrComprobanteENC["Sello"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloSAT"].ToString();

                // Periodicidad, Meses and Anio are filled only for invoices that carry
                // InformacionGlobal; otherwise the columns keep their defaults.
                if (Comprobante40.InformacionGlobal != null)
                {
                    DrComprobanteENC["Periodicidad"] = Comprobante40.InformacionGlobal?.Periodicidad;
                    DrComprobanteENC["Meses"] = Comprobante40.InformacionGlobal?.Meses;
                    DrComprobanteENC["Anio"] = Comprobante40.InformacionGlobal?.Año;
                }

                // A null or empty FacAtrAdquirente is stored as an empty string rather than null.
                DrComprobanteENC["EmisorFacAtrAdquirente"] = (!string.IsNullOrEmpty(Comprobante40.Emisor.FacAtrAdquirente)) ? Comprobante40.Emisor.FacAtrAdquirente : string.Empty;

                DrComprobanteENC["Exportacion"] = Comprobante40.Exportacion;
                DrComprobanteENC["DomicilioFiscalReceptor"] = Comprobante40.Receptor.DomicilioFiscalReceptor;
                // Removes any "Item" text from the enum's name. A member named Item601 is stored
                // as "601".
                DrComprobanteENC["RegimenFiscalReceptor"] = Comprobante40.Receptor.RegimenFiscalReceptor.ToString().Replace("Item", string.Empty);
                DrComprobanteENC["NoCertificadoCFDI"] = dataSetXml.Tables["Comprobante"].Rows[0]["NoCertificado"].ToString();
                // The issuer's regime is trimmed. If Emisor or RegimenFiscal is null, the column
                // gets null.
                DrComprobanteENC["RegimenFiscal"] = Comprobante40?.Emisor?.RegimenFiscal?.Trim();
                DrComprobanteENC.Table.Rows.Add(DrComprobanteENC);

                // The header's own NUM_DOC is returned, computed the same way as for the master
                // row.
                return index;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Estatus de cancelación del comprobante según la metadata del SAT (gMaestraSAT.CanceladoSAT):
        /// 1 cancelado, 0 vigente o sin registro.
        /// </summary>
        private int GetStatus(string uuid, string connectionString)
        {
            // Connection or query errors are rethrown with a "GetStatus: " prefix, so the caller
            // can tell where the failure happened.
            try
            {
                using (IDbConnection cn = new SqlConnection(connectionString))
                {
                    // Reads CanceladoSAT cast to int for the first gMaestraSAT row whose UUIDSAT
                    // matches and whose NUM_DOC is positive. The UUID is trimmed, and null is sent
                    // as an empty string. The command timeout is 900 seconds.
                    int? cancelado = cn.ExecuteScalar<int?>(new CommandDefinition("SELECT TOP 1 CAST(CanceladoSAT AS int) FROM gMaestraSAT WHERE UUIDSAT = @uuid AND NUM_DOC > 0",
                        new { uuid = uuid?.Trim() ?? string.Empty }, commandTimeout: 900));
                    // When no row matches, Dapper returns null, which is reported as 0, the same
                    // as not cancelled.
                    return cancelado ?? 0;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetStatus: " + ex.Message);
            }
        }
    }
}
