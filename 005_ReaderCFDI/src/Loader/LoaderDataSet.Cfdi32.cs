/*
 * Copies a Comprobante from the Cfd32 entity namespace, together with the DataSet read from the
 * same XML, into tables of the shared data DataSet, one table per kind of record. Each loader
 * creates a row with NewRow, fills the common audit columns (NUM_DOC, FHA_ALTA from the local
 * clock, USUARIO from LoaderSettings.User, the rest null or fixed), copies invoice values, then
 * adds the row. Keys are 1-based positions taken from the target table's Rows.Count before the
 * add, so they match row positions only while rows are appended and none removed. Load_gMaestra_32
 * returns the position of its row, and Load_gComprobanteEnc_32 reads that row's Iva back at
 * IdMaestra - 1, so the gMaestra row for an invoice must be added first. Every method catches any
 * exception and rethrows a plain Exception holding only the original message.
 */
using CFDlibSerializer;
using CFDlibSerializer.Entities.Cfd32;
using System;
using System.Data;
using System.Linq;
using System.Xml;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Adds one ComercioExterior row per complement element named cce11:ComercioExterior, then
        /// one ComercioExteriorMercancia row per cce11:Mercancia inside it, and one
        /// MercanciaDescripcionEspecifica row per cce11:DescripcionesEspecificas child of a good.
        /// The three tables form a chain: each child row's OperacionId is the NUM_DOC of its parent
        /// row, while the top row's OperacionId is IdMaestra.
        /// </summary>
        private void Load_ComplementosComercioExterior_32(Comprobante Comprobante32, int IdMaestra)
        {
            try
            {
                // An absent or empty Any list means the invoice has no extra complement elements,
                // so nothing is written.
                if (Comprobante32.Complemento.Any == null || !Comprobante32.Complemento.Any.Any())
                {
                    return;
                }

                // XmlNode.Name is the qualified name, so the match needs the cce11 prefix, though
                // case is ignored; an element with another prefix is not picked up.
                if (!Comprobante32.Complemento.Any.FindAll(x => x.Name.Equals("cce11:ComercioExterior", StringComparison.OrdinalIgnoreCase)).Any())
                {
                    return;
                }

                // One invoice with two matching elements yields two header rows, NUM_DOC n+1 and
                // n+2, both with OperacionId equal to IdMaestra.
                foreach (var item in Comprobante32.Complemento.Any.FindAll(x => x.Name.Equals("cce11:ComercioExterior", StringComparison.OrdinalIgnoreCase)))
                {
                    // With 2 rows already in ComercioExterior this row gets 3. The number is kept
                    // in it and later becomes the OperacionId of every Mercancia row under this
                    // element.
                    var it = data.Tables["ComercioExterior"].Rows.Count + 1;
                    var dataComercioExterior = data.Tables["ComercioExterior"].NewRow();

                    // Audit columns: creation time is the local clock, the user comes from
                    // LoaderSettings, and the change and parent columns start as DBNull or 0.
                    dataComercioExterior["CVE_BLOQ"] = DBNull.Value;
                    dataComercioExterior["NUM_DOC"] = it;
                    dataComercioExterior["FHA_ALTA"] = DateTime.Now;
                    dataComercioExterior["FHA_CAMBIO"] = DBNull.Value;
                    dataComercioExterior["USUARIO"] = LoaderSettings.User;
                    dataComercioExterior["ULTIMOUSR"] = DBNull.Value;
                    dataComercioExterior["ACTUALIZADO"] = DBNull.Value;
                    dataComercioExterior["NUMDOCPADRE"] = 0;
                    dataComercioExterior["BLQPADRE"] = 0;
                    dataComercioExterior["CONT_ENC"] = 1;
                    dataComercioExterior["OperacionId"] = IdMaestra;

                    // Attribute names are lowered before the switch, so any casing is accepted;
                    // names not listed are ignored and their columns keep what NewRow gave them.
                    foreach (XmlAttribute atributo in item.Attributes)
                    {
                        switch (atributo.Name.ToLower())
                        {
                            case "certificadoorigen":
                                // Convert.ToInt32 throws for non-numeric text, which ends the
                                // method through the catch; rows already added for earlier
                                // complement elements stay in their tables.
                                dataComercioExterior["CertificadoOrigen"] = Convert.ToInt32(atributo.Value);
                                break;
                            case "clavedepedimento":
                                dataComercioExterior["ClaveDePedimento"] = atributo.Value;
                                break;
                            case "incoterm":
                                // Only Incoterm is trimmed; the other text attributes are stored
                                // exactly as read.
                                dataComercioExterior["Incoterm"] = atributo.Value.Trim();
                                break;
                            case "motivotraslado":
                                dataComercioExterior["MotivoTraslado"] = atributo.Value;
                                break;
                            case "numcertificadoorigen":
                                dataComercioExterior["NumCertificadoOrigen"] = atributo.Value;
                                break;
                            case "numeroexportadorconfiable":
                                dataComercioExterior["NumeroExportadorConfiable"] = atributo.Value;
                                break;
                            case "subdivision":
                                dataComercioExterior["Subdivision"] = Convert.ToInt32(atributo.Value);
                                break;
                            case "tipocambiousd":
                                // Convert.ToDecimal(string) parses with the current culture's
                                // number format, so the decimal separator read depends on that
                                // culture.
                                dataComercioExterior["TipoCambioUSD"] = Convert.ToDecimal(atributo.Value);
                                break;
                            case "tipooperacion":
                                dataComercioExterior["TipoOperacion"] = atributo.Value;
                                break;
                            case "totalusd":
                                dataComercioExterior["TotalUSD"] = Convert.ToDecimal(atributo.Value);
                                break;
                            case "version":
                                dataComercioExterior["Version"] = atributo.Value;
                                break;
                            case "observaciones":
                                dataComercioExterior["Observaciones"] = atributo.Value;
                                break;
                            default:
                                break;
                        }
                    }

                    // GetElementsByTagName searches all descendants of the complement element by
                    // exact qualified name, which is case-sensitive unlike the attribute switch.
                    // Each Emisor found writes into this one row, so a later one overwrites the
                    // columns of an earlier one.
                    foreach (XmlNode emisor in item.GetElementsByTagName("cce11:Emisor"))
                    {
                        foreach (XmlAttribute atributo in emisor.Attributes)
                        {
                            // Only the Curp attribute of the Emisor element itself is read; its
                            // address comes from the Domicilio child below.
                            if (atributo.Name.ToLower() == "curp")
                            {
                                dataComercioExterior["EmisorCurp"] = atributo.Value;
                            }
                        }

                        // ChildNodes holds direct children only, and the name check runs before
                        // Attributes is read because text and comment nodes have a null Attributes
                        // collection.
                        foreach (XmlNode nodeEmisor in emisor.ChildNodes)
                        {
                            if (nodeEmisor.Name != "cce11:Domicilio")
                                continue;

                            foreach (XmlAttribute atributo in nodeEmisor.Attributes)
                            {
                                switch (atributo.Name.ToLower())
                                {
                                    case "calle":
                                        dataComercioExterior["EmisorCalle"] = atributo.Value;
                                        break;
                                    case "numeroexterior":
                                        dataComercioExterior["EmisorNumeroExterior"] = atributo.Value;
                                        break;
                                    case "numerointerior":
                                        dataComercioExterior["EmisorNumeroInterior"] = atributo.Value;
                                        break;
                                    case "colonia":
                                        dataComercioExterior["EmisorColonia"] = atributo.Value;
                                        break;
                                    case "localidad":
                                        dataComercioExterior["EmisorLocalidad"] = atributo.Value;
                                        break;
                                    case "referencia":
                                        dataComercioExterior["EmisorReferencia"] = atributo.Value;
                                        break;
                                    case "municipio":
                                        dataComercioExterior["EmisorMunicipio"] = atributo.Value;
                                        break;
                                    case "estado":
                                        dataComercioExterior["EmisorEstado"] = atributo.Value;
                                        break;
                                    case "pais":
                                        dataComercioExterior["EmisorPais"] = atributo.Value;
                                        break;
                                    case "codigopostal":
                                        dataComercioExterior["EmisorCodigoPostal"] = atributo.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    // Propietario carries no address; only its tax ID and fiscal residence
                    // attributes are copied.
                    foreach (XmlNode propietario in item.GetElementsByTagName("cce11:Propietario"))
                    {
                        foreach (XmlAttribute atributo in propietario.Attributes)
                        {
                            switch (atributo.Name.ToLower())
                            {
                                case "numregidtrib":
                                    dataComercioExterior["PropietarioNumRegIdTrib"] = atributo.Value;
                                    break;
                                case "residenciafiscal":
                                    dataComercioExterior["PropietarioResidenciaFiscal"] = atributo.Value;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // Same pattern as the Emisor block, but Receptor adds NumRegIdTrib to Curp and
                    // fills the Receptor columns.
                    foreach (XmlNode receptor in item.GetElementsByTagName("cce11:Receptor"))
                    {
                        foreach (XmlAttribute atributo in receptor.Attributes)
                        {
                            switch (atributo.Name.ToLower())
                            {
                                case "curp":
                                    dataComercioExterior["ReceptorCurp"] = atributo.Value;
                                    break;
                                case "numregidtrib":
                                    dataComercioExterior["ReceptorNumRegIdTrib"] = atributo.Value;
                                    break;
                                default:
                                    break;
                            }
                        }

                        foreach (XmlNode nodeReceptor in receptor.ChildNodes)
                        {
                            if (nodeReceptor.Name != "cce11:Domicilio")
                                continue;

                            foreach (XmlAttribute atributo in nodeReceptor.Attributes)
                            {
                                switch (atributo.Name.ToLower())
                                {
                                    case "calle":
                                        dataComercioExterior["ReceptorCalle"] = atributo.Value;
                                        break;
                                    case "numeroexterior":
                                        dataComercioExterior["ReceptorNumeroExterior"] = atributo.Value;
                                        break;
                                    case "numerointerior":
                                        dataComercioExterior["ReceptorNumeroInterior"] = atributo.Value;
                                        break;
                                    case "colonia":
                                        dataComercioExterior["ReceptorColonia"] = atributo.Value;
                                        break;
                                    case "localidad":
                                        dataComercioExterior["ReceptorLocalidad"] = atributo.Value;
                                        break;
                                    case "referencia":
                                        dataComercioExterior["ReceptorReferencia"] = atributo.Value;
                                        break;
                                    case "municipio":
                                        dataComercioExterior["ReceptorMunicipio"] = atributo.Value;
                                        break;
                                    case "estado":
                                        dataComercioExterior["ReceptorEstado"] = atributo.Value;
                                        break;
                                    case "pais":
                                        dataComercioExterior["ReceptorPais"] = atributo.Value;
                                        break;
                                    case "codigopostal":
                                        dataComercioExterior["ReceptorCodigoPostal"] = atributo.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    // Destinatario also reads Rfc and Nombre; its Domicilio children fill the
                    // Destinatario address columns.
                    foreach (XmlNode destinatario in item.GetElementsByTagName("cce11:Destinatario"))
                    {
                        foreach (XmlAttribute atributo in destinatario.Attributes)
                        {
                            switch (atributo.Name.ToLower())
                            {
                                case "curp":
                                    dataComercioExterior["DestinatarioCurp"] = atributo.Value;
                                    break;
                                case "numregidtrib":
                                    dataComercioExterior["DestinatarioNumRegIdTrib"] = atributo.Value;
                                    break;
                                case "rfc":
                                    dataComercioExterior["DestinatarioRfc"] = atributo.Value;
                                    break;
                                case "nombre":
                                    dataComercioExterior["DestinatarioNombre"] = atributo.Value;
                                    break;
                                default:
                                    break;
                            }
                        }

                        // If several Domicilio children exist, the last one's attributes win,
                        // because each child writes the same columns of this row.
                        foreach (XmlNode nodeDestinatario in destinatario.ChildNodes)
                        {
                            if (nodeDestinatario.Name != "cce11:Domicilio")
                                continue;

                            foreach (XmlAttribute atributo in nodeDestinatario.Attributes)
                            {
                                switch (atributo.Name.ToLower())
                                {
                                    case "calle":
                                        dataComercioExterior["DestinatarioCalle"] = atributo.Value;
                                        break;
                                    case "numeroexterior":
                                        dataComercioExterior["DestinatarioNumeroExterior"] = atributo.Value;
                                        break;
                                    case "numerointerior":
                                        dataComercioExterior["DestinatarioNumeroInterior"] = atributo.Value;
                                        break;
                                    case "colonia":
                                        dataComercioExterior["DestinatarioColonia"] = atributo.Value;
                                        break;
                                    case "localidad":
                                        dataComercioExterior["DestinatarioLocalidad"] = atributo.Value;
                                        break;
                                    case "referencia":
                                        dataComercioExterior["DestinatarioReferencia"] = atributo.Value;
                                        break;
                                    case "municipio":
                                        dataComercioExterior["DestinatarioMunicipio"] = atributo.Value;
                                        break;
                                    case "estado":
                                        dataComercioExterior["DestinatarioEstado"] = atributo.Value;
                                        break;
                                    case "pais":
                                        dataComercioExterior["DestinatarioPais"] = atributo.Value;
                                        break;
                                    case "codigopostal":
                                        dataComercioExterior["DestinatarioCodigoPostal"] = atributo.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    // The header row is added before the goods loop; children take their parent
                    // key from the saved it rather than from the table.
                    dataComercioExterior.Table.Rows.Add(dataComercioExterior);

                    // Goods are searched only under this complement element, so each Mercancia row
                    // links to the ComercioExterior row just added.
                    foreach (XmlNode mercancia in item.GetElementsByTagName("cce11:Mercancia"))
                    {
                        // The Mercancia row is added only at the end of its iteration, after its
                        // description rows, so by the next good the count is already one higher
                        // and NUM_DOC keeps rising by one.
                        var it2 = data.Tables["ComercioExteriorMercancia"].Rows.Count + 1;
                        var dataMercancia = data.Tables["ComercioExteriorMercancia"].NewRow();

                        dataMercancia["CVE_BLOQ"] = DBNull.Value;
                        dataMercancia["NUM_DOC"] = it2;
                        dataMercancia["FHA_ALTA"] = DateTime.Now;
                        dataMercancia["FHA_CAMBIO"] = DBNull.Value;
                        dataMercancia["USUARIO"] = LoaderSettings.User;
                        dataMercancia["ULTIMOUSR"] = DBNull.Value;
                        dataMercancia["ACTUALIZADO"] = DBNull.Value;
                        dataMercancia["NUMDOCPADRE"] = 0;
                        dataMercancia["BLQPADRE"] = 0;
                        dataMercancia["CONT_ENC"] = 1;
                        // The parent key is the ComercioExterior NUM_DOC, not IdMaestra.
                        dataMercancia["OperacionId"] = it;

                        foreach (XmlAttribute atributo in mercancia.Attributes)
                        {
                            switch (atributo.Name.ToLower())
                            {
                                case "noidentificacion":
                                    dataMercancia["NoIdentificacion"] = atributo.Value;
                                    break;
                                case "fraccionarancelaria":
                                    dataMercancia["FraccionArancelaria"] = atributo.Value;
                                    break;
                                case "cantidadaduana":
                                    dataMercancia["CantidadAduana"] = Convert.ToDecimal(atributo.Value);
                                    break;
                                case "unidadaduana":
                                    dataMercancia["UnidadAduana"] = atributo.Value;
                                    break;
                                case "valorunitarioaduana":
                                    dataMercancia["ValorUnitarioAduana"] = Convert.ToDecimal(atributo.Value);
                                    break;
                                case "valordolares":
                                    dataMercancia["ValorDolares"] = Convert.ToDecimal(atributo.Value);
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Each direct child named cce11:DescripcionesEspecificas becomes its own
                        // row, so a good with three such children gets three description rows.
                        foreach (XmlNode nodeDescripcion in mercancia.ChildNodes)
                        {
                            if (nodeDescripcion.Name != "cce11:DescripcionesEspecificas")
                                continue;

                            // NewRow does not put the row in the table, so reading Rows.Count
                            // after it still gives the count before this description is added.
                            var dataDescripcion = data.Tables["MercanciaDescripcionEspecifica"].NewRow();
                            var it3 = data.Tables["MercanciaDescripcionEspecifica"].Rows.Count + 1;

                            dataDescripcion["CVE_BLOQ"] = DBNull.Value;
                            dataDescripcion["NUM_DOC"] = it3;
                            dataDescripcion["FHA_ALTA"] = DateTime.Now;
                            dataDescripcion["FHA_CAMBIO"] = DBNull.Value;
                            dataDescripcion["USUARIO"] = LoaderSettings.User;
                            dataDescripcion["ULTIMOUSR"] = DBNull.Value;
                            dataDescripcion["ACTUALIZADO"] = DBNull.Value;
                            dataDescripcion["NUMDOCPADRE"] = 0;
                            dataDescripcion["BLQPADRE"] = 0;
                            dataDescripcion["CONT_ENC"] = 1;
                            // OperacionId points to the parent good through its NUM_DOC it2,
                            // although that Mercancia row is added only after this loop.
                            dataDescripcion["OperacionId"] = it2;

                            foreach (XmlAttribute atributo in nodeDescripcion.Attributes)
                            {
                                switch (atributo.Name.ToLower())
                                {
                                    case "marca":
                                        dataDescripcion["Marca"] = atributo.Value;
                                        break;
                                    case "modelo":
                                        dataDescripcion["Modelo"] = atributo.Value;
                                        break;
                                    case "submodelo":
                                        dataDescripcion["SubModelo"] = atributo.Value;
                                        break;
                                    case "numeroserie":
                                        dataDescripcion["NumeroSerie"] = atributo.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            dataDescripcion.Table.Rows.Add(dataDescripcion);
                        }

                        dataMercancia.Table.Rows.Add(dataMercancia);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, such as a missing table or column or an unparsable number, surfaces
                // as a new Exception with the same message and no inner exception.
                throw new Exception($"{exception.Message}");
            }
        }

        /// <summary>
        /// Adds the gMaestra summary row and returns its NUM_DOC, the row's 1-based position, which
        /// is passed on as IdMaestra. Values come from the deserialized Comprobante and from row 0
        /// of the TimbreFiscalDigital and Comprobante tables in dataSetXml, so both tables need at
        /// least one row.
        /// </summary>
        private int Load_gMaestra_32(Comprobante Comprobante32, DataSet dataSetXml)
        {
            try
            {
                // With an empty gMaestra table the first invoice gets 1.
                var it = data.Tables["gMaestra"].Rows.Count + 1;
                var dataMaestra = data.Tables["gMaestra"].NewRow();

                dataMaestra["CVE_BLOQ"] = DBNull.Value;
                dataMaestra["NUM_DOC"] = it;
                dataMaestra["FHA_ALTA"] = DateTime.Now;
                dataMaestra["FHA_CAMBIO"] = DBNull.Value;
                dataMaestra["USUARIO"] = LoaderSettings.User;
                dataMaestra["ULTIMOUSR"] = DBNull.Value;
                dataMaestra["ACTUALIZADO"] = DBNull.Value;
                dataMaestra["NUMDOCPADRE"] = 0;
                dataMaestra["BLQPADRE"] = 0;
                dataMaestra["CONT_ENC"] = 1;

                dataMaestra["Serie"] = Comprobante32.serie;
                dataMaestra["Version"] = Comprobante32.version;
                var tipoComprobante = Comprobante32.tipoDeComprobante;
                // The enum text is stored lower-cased, and the same lowered text is later passed
                // to GetAgrupacionId.
                var lowerTipoComprobante = tipoComprobante.ToString().ToLower();
                dataMaestra["TipoComprobante"] = lowerTipoComprobante;
                dataMaestra["Folio"] = Comprobante32.folio;
                dataMaestra["Xml"] = XmlContent;

                // DateTime.Parse gives Kind Unspecified for text without a zone and another Kind
                // for text ending in Z or an offset; the K format is empty only for Unspecified. A
                // zoned stamp is therefore re-read with DateTimeOffset and stored in UTC, for
                // example 10:00 at offset -06:00 becomes 16:00, while unzoned text is stored as
                // written.
                var fechaTimbrado = DateTime.Parse(dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                if (!string.IsNullOrEmpty(fechaTimbrado.ToString("%K")))
                {
                    dataMaestra["FechaTimbrado"] = DateTimeOffset.Parse(
                        dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString()).UtcDateTime;
                }
                else
                {
                    dataMaestra["FechaTimbrado"] = DateTime.Parse(
                        dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString());
                }

                // The issue date from the Comprobante table's fecha column goes through the same
                // zone test, reusing the variable, and fills FechaFacturacion.
                fechaTimbrado = DateTime.Parse(dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString());
                if (!string.IsNullOrEmpty(fechaTimbrado.ToString("%K")))
                {
                    dataMaestra["FechaFacturacion"] = DateTimeOffset.Parse(
                        dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString()).UtcDateTime;
                }
                else
                {
                    dataMaestra["FechaFacturacion"] = DateTime.Parse(
                        dataSetXml.Tables["Comprobante"].Rows[0]["fecha"].ToString());
                }

                // Emisor and Receptor are dereferenced directly, so both must be present or the
                // catch is reached.
                dataMaestra["RFCEmisor"] = Comprobante32.Emisor.rfc;
                dataMaestra["RFCReceptor"] = Comprobante32.Receptor.rfc;
                dataMaestra["Subtotal"] = Convert.ToDouble(Comprobante32.subTotal);
                dataMaestra["Total"] = Convert.ToDouble(Comprobante32.total);
                dataMaestra["Descuento"] = Convert.ToDouble(Comprobante32.descuento);
                dataMaestra["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();

                var iva = Convert.ToDouble(Comprobante32?.Impuestos?.Traslados
                    ?.FindAll(x => x.impuesto.ToString().Equals("IVA",
                    StringComparison.OrdinalIgnoreCase))?.Sum(x => x.importe));

                dataMaestra["Iva"] = iva;

                // The reporting date is FechaTimbrado when TipoFecha is exactly "Fecha de
                // Timbrado" or empty, and FechaFacturacion for any other value. It is read back
                // from the row just filled, so it already carries the UTC conversion above.
                var fechaComprobacion = LoaderSettings.TipoFecha.Equals("Fecha de Timbrado") ?
                    Convert.ToDateTime(dataMaestra["FechaTimbrado"]) :
                    (string.IsNullOrEmpty(LoaderSettings.TipoFecha) ? Convert.ToDateTime(dataMaestra["FechaTimbrado"]) :
                    Convert.ToDateTime(dataMaestra["FechaFacturacion"]));

                dataMaestra["RazonSocialEmisor"] = Comprobante32.Emisor.nombre;
                dataMaestra["RazonSocialReceptor"] = Comprobante32.Receptor.nombre;
                // Anio and Mes follow that chosen date, so they can differ from the stamp date.
                dataMaestra["Anio"] = fechaComprobacion.Year;
                dataMaestra["Mes"] = GetMonthName(fechaComprobacion);
                // Moneda and the three payment and place columns below get an empty string instead
                // of null when the source is empty.
                dataMaestra["Moneda"] = !string.IsNullOrEmpty(Comprobante32.Moneda) ? Comprobante32.Moneda : "";

                double TipoCambio;
                // TipoCambio is written only when its text parses as a double; otherwise the
                // column is left as NewRow created it. Text that parses to NaN is stored as 0.
                if (Comprobante32.TipoCambio != null
                    && !string.IsNullOrEmpty(Comprobante32.TipoCambio.ToString())
                    && double.TryParse(Comprobante32.TipoCambio.ToString(), out TipoCambio))
                {
                    dataMaestra["TipoCambio"] = !Double.IsNaN(TipoCambio) ? Convert.ToDouble(Comprobante32.TipoCambio) : 0;
                }

                dataMaestra["FormaDePago"] = !string.IsNullOrEmpty(Comprobante32.formaDePago) ? Comprobante32.formaDePago : "";
                dataMaestra["MetodoDePago"] = !string.IsNullOrEmpty(Comprobante32.metodoDePago) ? Comprobante32.metodoDePago : "";
                dataMaestra["LugarExpedicion"] = !string.IsNullOrEmpty(Comprobante32.LugarExpedicion) ? Comprobante32.LugarExpedicion : "";

                // Origen comes from both the object and the XML DataSet, and together with the
                // lowered type it selects AgrupacionId.
                var origen = GetOrigen_32(Comprobante32, dataSetXml);
                dataMaestra["Origen"] = origen;
                dataMaestra["AgrupacionId"] = GetAgrupacionId(origen, lowerTipoComprobante);
                dataMaestra["IsValid"] = true;
                // This second assignment replaces the double written earlier with descuento as the
                // Comprobante holds it.
                dataMaestra["Descuento"] = Comprobante32.descuento;

                // New rows start valid, not cancelled, with status text "0" and branch 0.
                dataMaestra["Estatus"] = "0";
                dataMaestra["Cancelado"] = 0;
                dataMaestra["Sucursal"] = 0;
                // RFCProvCertif and Leyenda are copied only when the TimbreFiscalDigital table has
                // such a column, since indexing a missing column would throw.
                if (dataSetXml.Tables["TimbreFiscalDigital"].Columns.Contains("RFCProvCertif"))
                {
                    dataMaestra["RFCProvCertif"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["RFCProvCertif"].ToString();
                }

                if (dataSetXml.Tables["TimbreFiscalDigital"].Columns.Contains("Leyenda"))
                {
                    dataMaestra["Leyenda"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["Leyenda"].ToString();
                }

                dataMaestra.Table.Rows.Add(dataMaestra);
                // The returned number equals the stored NUM_DOC and the row's position, which
                // Load_gComprobanteEnc_32 relies on when it indexes gMaestra.
                return it;
            }
            catch (Exception exception)
            {
                throw new Exception($"{exception.Message}");
            }
        }

        /// <summary>
        /// Adds the gComprobanteENC header row, linked to gMaestra through IdgMaestra, and returns
        /// its own NUM_DOC. Emisor.DomicilioFiscal and Receptor.Domicilio are read directly, so
        /// both must be present or the call ends in the catch.
        /// </summary>
        private int Load_gComprobanteEnc_32(Comprobante Comprobante32, DataSet dataSetXml, int IdMaestra)
        {
            try
            {
                // NUM_DOC numbers this table on its own, so it can differ from IdMaestra.
                var it = data.Tables["gComprobanteENC"].Rows.Count + 1;
                var dataMaestra = data.Tables["gComprobanteENC"].NewRow();
                dataMaestra["CVE_BLOQ"] = DBNull.Value;
                dataMaestra["NUM_DOC"] = it;
                dataMaestra["FHA_ALTA"] = DateTime.Now;
                dataMaestra["FHA_CAMBIO"] = DBNull.Value;
                dataMaestra["USUARIO"] = LoaderSettings.User;
                dataMaestra["ULTIMOUSR"] = DBNull.Value;
                dataMaestra["ACTUALIZADO"] = DBNull.Value;
                dataMaestra["NUMDOCPADRE"] = 0;
                dataMaestra["BLQPADRE"] = 0;
                dataMaestra["CONT_ENC"] = 1;

                dataMaestra["CondicionesDePago"] = Comprobante32.condicionesDePago;
                dataMaestra["Descuento"] = Comprobante32.descuento;
                dataMaestra["EmisorCalle"] = Comprobante32.Emisor.DomicilioFiscal.calle;
                dataMaestra["EmisorCodigoPostal"] = Comprobante32.Emisor.DomicilioFiscal.codigoPostal;
                dataMaestra["EmisorColonia"] = Comprobante32.Emisor.DomicilioFiscal.colonia;
                dataMaestra["EmisorEstado"] = Comprobante32.Emisor.DomicilioFiscal.estado;
                dataMaestra["EmisorMunicipio"] = Comprobante32.Emisor.DomicilioFiscal.municipio;
                dataMaestra["EmisorNoExterior"] = Comprobante32.Emisor.DomicilioFiscal.noExterior;
                dataMaestra["EmisorPais"] = Comprobante32.Emisor.DomicilioFiscal.pais;
                dataMaestra["EmisorRazonSocial"] = Comprobante32.Emisor.nombre;
                dataMaestra["EmisorRFC"] = Comprobante32.Emisor.rfc;
                dataMaestra["FormaDePago"] = Comprobante32.formaDePago;
                // Two certificate numbers are kept: NoCertificado takes NoCertificadoSAT from the
                // stamp, and NoCertificadoCFDI further down takes NoCertificado from the
                // Comprobante table.
                dataMaestra["NoCertificado"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["NoCertificadoSAT"].ToString();
                dataMaestra["ReceptorCalle"] = Comprobante32.Receptor.Domicilio.calle;
                dataMaestra["ReceptorCodigoPostal"] = Comprobante32.Receptor.Domicilio.codigoPostal;
                dataMaestra["ReceptorColonia"] = Comprobante32.Receptor.Domicilio.colonia;
                dataMaestra["ReceptorEstado"] = Comprobante32.Receptor.Domicilio.estado;
                dataMaestra["ReceptorMunicipio"] = Comprobante32.Receptor.Domicilio.municipio;
                dataMaestra["ReceptorNoExterior"] = Comprobante32.Receptor.Domicilio.noExterior;
                dataMaestra["ReceptorPais"] = Comprobante32.Receptor.Domicilio.pais;
                dataMaestra["ReceptorRazonSocial"] = Comprobante32.Receptor.nombre;
                dataMaestra["ReceptorRFC"] = Comprobante32.Receptor.rfc;
                dataMaestra["Serie"] = Comprobante32.serie;
                dataMaestra["Folio"] = Comprobante32.folio;
                // Fields this Comprobante type does not carry are set to DBNull so every named
                // column gets an explicit value.
                dataMaestra["Confirmacion"] = DBNull.Value;
                dataMaestra["TipoRelacion"] = DBNull.Value;
                dataMaestra["CfdiRelacionadoUUID"] = DBNull.Value;
                dataMaestra["ReceptorResidenciafiscal"] = DBNull.Value;
                dataMaestra["ReceptorNumRegIdTrib"] = DBNull.Value;
                dataMaestra["ReceptorUsoCFDI"] = DBNull.Value;
                // Unlike gMaestra, FechaTimbrado is stored here as the raw stamp text, with no
                // zone conversion.
                dataMaestra["FechaTimbrado"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["FechaTimbrado"].ToString();
                dataMaestra["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();
                dataMaestra["IdgMaestra"] = IdMaestra;
                // Iva is copied from the gMaestra row at index IdMaestra - 1; with IdMaestra 4 it
                // reads Rows[3]. That is the right row only while gMaestra positions and NUM_DOC
                // agree.
                dataMaestra["Iva"] = Convert.ToDouble(data.Tables["gMaestra"].Rows[IdMaestra - 1]["Iva"].ToString());
                dataMaestra["Subtotal"] = Comprobante32.subTotal;
                dataMaestra["Total"] = Comprobante32.total;
                dataMaestra["Periodicidad"] = DBNull.Value;
                dataMaestra["Meses"] = DBNull.Value;
                dataMaestra["Anio"] = DBNull.Value;
                dataMaestra["EmisorFacAtrAdquirente"] = DBNull.Value;
                dataMaestra["Exportacion"] = DBNull.Value;
                dataMaestra["DomicilioFiscalReceptor"] = DBNull.Value;
                dataMaestra["RegimenFiscalReceptor"] = DBNull.Value;
                // Both seals come from the stamp; SelloSAT is stored in the Sello column.
                dataMaestra["SelloCFD"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloCFD"].ToString();
                dataMaestra["Sello"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["SelloSAT"].ToString();
                dataMaestra["NoCertificadoCFDI"] = dataSetXml.Tables["Comprobante"].Rows[0]["NoCertificado"].ToString();

                dataMaestra.Table.Rows.Add(dataMaestra);
                return it;
            }
            catch (Exception exception)
            {
                throw new Exception($"{exception.Message}");
            }
        }

        /// <summary>
        /// Adds one gComprobanteDET row per concepto. All rows of an invoice share NUM_DOC equal to
        /// IdComprobante, and each gets a fresh GUID in ClaveGuidDet to tell them apart.
        /// </summary>
        private void Load_gComprobanteDet_32(Comprobante Comprobante32, int IdComprobante)
        {
            try
            {
                foreach (var concepto in Comprobante32.Conceptos)
                {
                    var guid = Guid.NewGuid();
                    var dataDetalle = data.Tables["gComprobanteDET"].NewRow();
                    dataDetalle["CVE_BLOQ"] = DBNull.Value;
                    dataDetalle["NUM_DOC"] = IdComprobante;
                    dataDetalle["FHA_ALTA"] = DateTime.Now;
                    dataDetalle["FHA_CAMBIO"] = DBNull.Value;
                    dataDetalle["ACTUALIZADO"] = DBNull.Value;
                    dataDetalle["USUARIO"] = LoaderSettings.User;
                    // Unlike the other loaders, ULTIMOUSR, NUMDOCPADRE and BLQPADRE are not set
                    // here, so they keep what NewRow gave them.
                    dataDetalle["CONT_ENC"] = 1;

                    dataDetalle["Descripcion"] = concepto.descripcion;
                    dataDetalle["noIdentificacion"] = concepto.noIdentificacion;
                    dataDetalle["unidad"] = concepto.unidad;
                    // Product and unit keys and the per-line tax breakdown have no source in these
                    // conceptos and are filled with DBNull.
                    dataDetalle["ClaveProducto"] = DBNull.Value;
                    dataDetalle["ClaveProdServ"] = DBNull.Value;
                    dataDetalle["ClaveUnidad"] = DBNull.Value;
                    dataDetalle["TrasladoImpuesto"] = DBNull.Value;
                    dataDetalle["TrasladoTipoFactor"] = DBNull.Value;
                    dataDetalle["RetencionImpuesto"] = DBNull.Value;
                    dataDetalle["RetencionTipoFactor"] = DBNull.Value;
                    // Cantidad, Importe and valorUnitario are stored as the concepto holds them,
                    // without conversion.
                    dataDetalle["Cantidad"] = concepto.cantidad;
                    dataDetalle["Importe"] = concepto.importe;
                    dataDetalle["valorUnitario"] = concepto.valorUnitario;
                    dataDetalle["DescuentoConcepto"] = DBNull.Value;
                    dataDetalle["TrasladoBase"] = DBNull.Value;
                    dataDetalle["TrasladoTasaoCuota"] = DBNull.Value;
                    dataDetalle["TrasladoImporte"] = DBNull.Value;
                    dataDetalle["IvaTraslado"] = DBNull.Value;
                    dataDetalle["IEPSTraslado"] = DBNull.Value;
                    dataDetalle["RetencionBase"] = DBNull.Value;
                    dataDetalle["RetencionTasaoCuota"] = DBNull.Value;
                    dataDetalle["RetencionImporte"] = DBNull.Value;
                    dataDetalle["ObjetoImp"] = DBNull.Value;
                    dataDetalle["ClaveGuidDet"] = guid.ToString();
                    dataDetalle.Table.Rows.Add(dataDetalle);
                }
            }
            catch (Exception exception)
            {
                throw new Exception($"{exception.Message}");
            }
        }

        /// <summary>
        /// Writes one row for each invoice-level traslado; without Traslados no row is written.
        /// CVE_ENC and NUM_DOC both take the next 1-based position.
        /// </summary>
        private void Load_ImpuestosTraslados_32(Comprobante Comprobante32, int IdMaestra)
        {
            try
            {
                // The ?? only covers a null Traslados list; Impuestos itself is read without a
                // check and must be non-null.
                foreach (var concepto in Comprobante32.Impuestos.Traslados ?? Enumerable.Empty<ComprobanteImpuestosTraslado>())
                {
                    // The count includes all rows already in the table, so numbering continues
                    // from whatever earlier calls added instead of restarting per invoice.
                    var itDetalle = data.Tables["ImpuestosTraslados"].Rows.Count;
                    var dataDetalle = data.Tables["ImpuestosTraslados"].NewRow();

                    dataDetalle["CVE_ENC"] = itDetalle + 1;
                    dataDetalle["CVE_BLOQ"] = DBNull.Value;
                    dataDetalle["NUM_DOC"] = itDetalle + 1;
                    dataDetalle["FHA_ALTA"] = DateTime.Now;
                    dataDetalle["FHA_CAMBIO"] = DBNull.Value;
                    dataDetalle["USUARIO"] = LoaderSettings.User;
                    dataDetalle["ULTIMOUSR"] = DBNull.Value;
                    dataDetalle["ACTUALIZADO"] = DBNull.Value;
                    dataDetalle["NUMDOCPADRE"] = 0;
                    dataDetalle["BLQPADRE"] = 0;
                    dataDetalle["CONT_ENC"] = 1;

                    // IdComprobante receives the gMaestra position passed in as IdMaestra, not a
                    // gComprobanteENC number.
                    dataDetalle["IdComprobante"] = IdMaestra;
                    dataDetalle["tasa"] = concepto.tasa;
                    dataDetalle["importe"] = concepto.importe;
                    // Base has no source and is DBNull; both factor columns, spelled two ways, get
                    // empty strings, and impuesto and Clave_Impuesto both hold the enum text of
                    // the tax.
                    dataDetalle["Base"] = DBNull.Value;
                    dataDetalle["impuesto"] = concepto.impuesto.ToString();
                    dataDetalle["tipoFactor"] = string.Empty;
                    dataDetalle["Clave_Impuesto"] = concepto.impuesto.ToString();
                    dataDetalle["Tipo Factor"] = string.Empty;
                    dataDetalle.Table.Rows.Add(dataDetalle);
                }
            }
            catch (Exception exception)
            {
                throw new Exception($"{exception.Message}");
            }
        }
    }
}
