/*
 * Copies parsed CFDI invoice objects into in-memory DataSet tables. For 4.0 invoices it fills
 * `data` with line items (conceptos), their per-item taxes, invoice-level transferred and withheld
 * taxes, third-party-account rows and related-CFDI links. For 3.2 invoices it fills
 * `dataAditionals` with client, supplier, employee and product rows, chosen by the `origen`
 * string. The 4.0 loaders derive row keys from the target table's current row count, so keys match
 * row positions only while rows are just appended. Detail rows reach their tax rows through a
 * per-concepto GUID string, and every method rethrows failures as a new Exception carrying only
 * the original message.
 */
using CFDlibSerializer.Entities.Cfd32;
using CFDlibSerializer.Entities.Cfd40;
using CFDlibSerializer.Entities.Nomina12;
using CFDlibSerializer.Support;
using Dapper;
using ReaderCFDI.Database;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        private void Load_gComprobanteDet_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, int IdComprobante)
        {
            try
            {
                // Conceptos del comprobante
                foreach (var concepto in Comprobante40.Conceptos)
                {
                    // This GUID is the only link between the detail row and its ImpuestoProducto
                    // rows, since those rows get IdDetalle 0 rather than idDet.
                    var NuevoGuidDet = Guid.NewGuid();

                    // idDet is the row count plus one, so with 3 rows already in the table the new
                    // row gets 4; numbering runs on across every invoice added to the same table.
                    int Lastid = data.Tables[E_Tables.gComprobanteDET.ToString()].Rows.Count + 1;
                    DataRow newRow = data.Tables[E_Tables.gComprobanteDET.ToString()].NewRow();

                    newRow["idDet"] = Lastid;
                    newRow["CVE_BLOQ"] = DBNull.Value;
                    newRow["NUM_DOC"] = IdComprobante;
                    newRow["FHA_ALTA"] = DateTime.Now;
                    newRow["FHA_CAMBIO"] = DBNull.Value;
                    newRow["ACTUALIZADO"] = DBNull.Value;
                    newRow["USUARIO"] = LoaderSettings.User;
                    newRow["CONT_ENC"] = 1;
                    newRow["Descripcion"] = concepto.Descripcion;
                    newRow["noIdentificacion"] = concepto.NoIdentificacion;
                    newRow["unidad"] = concepto.Unidad;

                    // ClaveProducto is left null; only the ClaveProdServ and ClaveUnidad read from
                    // the concepto are stored.
                    newRow["ClaveProducto"] = DBNull.Value;
                    newRow["ClaveProdServ"] = concepto.ClaveProdServ;
                    newRow["ClaveUnidad"] = concepto.ClaveUnidad;

                    newRow["Cantidad"] = concepto.Cantidad;
                    newRow["Importe"] = concepto.Importe;
                    newRow["valorUnitario"] = concepto.ValorUnitario;
                    newRow["DescuentoConcepto"] = concepto.Descuento;

                    newRow["ClaveGuidDet"] = NuevoGuidDet.ToString();

                    // Only the first InformacionAduanera entry supplies NumeroPedimento; later
                    // entries are not stored, and with none the column keeps its default.
                    if (concepto.InformacionAduanera != null && (concepto.InformacionAduanera.Count > 0))
                    {
                        newRow["NumeroPedimento"] = concepto.InformacionAduanera[0].NumeroPedimento;
                    }

                    if (concepto.Impuestos != null)
                    {
                        if ((concepto.Impuestos.Traslados != null) && (concepto.Impuestos.Traslados.Count > 0))
                        {
                            // ElementAt(0) takes just the first traslado: with an IVA traslado
                            // followed by an IEPS one, only the IVA values land in these columns,
                            // although both still count in the totals below.
                            var ListaTraslados = concepto.Impuestos.Traslados.ElementAt(0);

                            newRow["TrasladoImpuesto"] = ListaTraslados.Impuesto;
                            newRow["TrasladoTipoFactor"] = ListaTraslados.TipoFactor;
                            newRow["TrasladoBase"] = ListaTraslados.Base;
                            newRow["TrasladoTasaoCuota"] = ListaTraslados.TasaOCuota;
                            newRow["TrasladoImporte"] = ListaTraslados.Importe;

                        }

                        if ((concepto.Impuestos.Retenciones != null) && (concepto.Impuestos.Retenciones.Count > 0))
                        {
                            var ListaRetenidos = concepto.Impuestos.Retenciones.ElementAt(0);

                            newRow["RetencionImpuesto"] = ListaRetenidos.Impuesto;
                            newRow["RetencionTipoFactor"] = ListaRetenidos.TipoFactor;
                            newRow["RetencionBase"] = ListaRetenidos.Base;
                            newRow["RetencionTasaoCuota"] = ListaRetenidos.TasaOCuota;
                            newRow["RetencionImporte"] = ListaRetenidos.Importe;
                        }
                    }

                    decimal? SumIva;
                    decimal? SumIEPS;
                    double TrasladoIVA;
                    double TrasladoIEPS;

                    // The null-conditional chain yields null when Impuestos or Traslados is
                    // missing. For example, IVA ("002") traslados with Importe 16.00 and 4.00 sum
                    // to 20.00, and any code other than 002 is excluded.
                    SumIva = concepto?.Impuestos?.Traslados?.FindAll(x => x.Impuesto.Equals("002", StringComparison.OrdinalIgnoreCase))?.Sum(x => x.Importe);
                    // A null sum (no taxes or no traslados) becomes 0 before conversion, so the
                    // column always receives a number.
                    TrasladoIVA = Convert.ToDouble(SumIva ?? 0);
                    newRow["IvaTraslado"] = TrasladoIVA;

                    // The IEPS total is built the same way, from traslados whose code is "003".
                    SumIEPS = concepto?.Impuestos?.Traslados?.FindAll(x => x.Impuesto.Equals("003", StringComparison.OrdinalIgnoreCase))?.Sum(x => x.Importe);
                    TrasladoIEPS = Convert.ToDouble(SumIEPS ?? 0);

                    newRow["IEPSTraslado"] = TrasladoIEPS;
                    newRow["ObjetoImp"] = concepto.ObjetoImp;

                    if (concepto.InformacionAduanera != null && (concepto.InformacionAduanera.Count > 0))
                    {
                        newRow["NumeroPedimento"] = concepto.InformacionAduanera[0].NumeroPedimento;
                    }

                    // The detail row is added before its tax rows are written, so if
                    // Load_ImpuestoProducto_40 fails, this row stays in the table.
                    newRow.Table.Rows.Add(newRow);

                    // This guard is required because Load_ImpuestoProducto_40 reads
                    // Concepto.Impuestos without a null check.
                    if (concepto.Impuestos != null)
                        Load_ImpuestoProducto_40(concepto, NuevoGuidDet.ToString());
                }
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception with the message only; the original exception type
                // and stack trace are not attached as an inner exception.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Writes one ImpuestosTraslados row per invoice-level transferred tax, linked to the
        /// master by IdComprobante. With no Impuestos node or no Traslados nothing is written.
        /// </summary>
        private void Load_ImpuestosTraslados_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, int idMaestra)
        {
            try
            {
                var MaestraCount = data.Tables[E_Tables.gMaestra.ToString()].Rows.Count;

                if (Comprobante40.Impuestos?.Traslados != null)
                {
                    foreach (var ItemTraslado in Comprobante40.Impuestos.Traslados)
                    {
                        // CVE_ENC and NUM_DOC both take the row count plus one, so the first row
                        // ever added gets 1 in both columns.
                        var LastId = data.Tables[E_Tables.ImpuestosTraslados.ToString()].Rows.Count;
                        DataRow newRow = data.Tables[E_Tables.ImpuestosTraslados.ToString()].NewRow();
                        newRow["CVE_ENC"] = LastId + 1;
                        newRow["CVE_BLOQ"] = DBNull.Value;
                        newRow["NUM_DOC"] = LastId + 1;
                        newRow["FHA_ALTA"] = DateTime.Now;
                        newRow["FHA_CAMBIO"] = DBNull.Value;
                        newRow["USUARIO"] = LoaderSettings.User;
                        newRow["ULTIMOUSR"] = DBNull.Value;
                        newRow["ACTUALIZADO"] = DBNull.Value;
                        newRow["NUMDOCPADRE"] = 0;
                        newRow["BLQPADRE"] = 0;
                        newRow["CONT_ENC"] = 1;

                        // IdComprobante is the only column that ties this tax row to its invoice.
                        newRow["IdComprobante"] = idMaestra;
                        newRow["tasa"] = ItemTraslado.TasaOCuota;
                        newRow["importe"] = ItemTraslado.Importe;

                        // The code is trimmed before matching, so "002 " still maps to IVA; any
                        // code other than 001, 002 or 003 leaves the impuesto column unset.
                        switch (ItemTraslado.Impuesto.Trim())
                        {
                            case "001":
                                newRow["impuesto"] = "ISR";
                                break;
                            case "002":
                                newRow["impuesto"] = "IVA";
                                break;
                            case "003":
                                newRow["impuesto"] = "IEPS";
                                break;
                        }

                        // The trimmed TipoFactor is written to two columns, tipoFactor and "Tipo
                        // Factor" (with a space); both must exist in the table schema or the
                        // assignment throws.
                        newRow["tipoFactor"] = ItemTraslado.TipoFactor.Trim();
                        newRow["Base"] = ItemTraslado.Base;
                        // Clave_Impuesto keeps the raw, untrimmed code, unlike the mapped name
                        // above.
                        newRow["Clave_Impuesto"] = ItemTraslado.Impuesto;
                        newRow["Tipo Factor"] = ItemTraslado.TipoFactor.Trim();

                        newRow.Table.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Writes one ImpuestosRetenciones row per invoice-level withholding. With no Impuestos
        /// node or no Retenciones nothing is written.
        /// </summary>
        private void Load_ImpuestosRetenciones_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, int idMaestra)
        {
            try
            {
                var MaestraCount = data.Tables[E_Tables.gMaestra.ToString()].Rows.Count;

                if (Comprobante40.Impuestos?.Retenciones != null)
                {
                    foreach (var ItemRetencion in Comprobante40.Impuestos.Retenciones)
                    {
                        // Keys follow the same count-plus-one rule as the traslado rows, but they
                        // are counted in the ImpuestosRetenciones table.
                        var LastId = data.Tables[E_Tables.ImpuestosRetenciones.ToString()].Rows.Count;
                        DataRow newRow = data.Tables[E_Tables.ImpuestosRetenciones.ToString()].NewRow();
                        newRow["CVE_ENC"] = LastId + 1;
                        newRow["CVE_BLOQ"] = DBNull.Value;
                        newRow["NUM_DOC"] = LastId + 1;
                        newRow["FHA_ALTA"] = DateTime.Now;
                        newRow["FHA_CAMBIO"] = DBNull.Value;
                        newRow["USUARIO"] = LoaderSettings.User;
                        newRow["ULTIMOUSR"] = DBNull.Value;
                        newRow["ACTUALIZADO"] = DBNull.Value;
                        newRow["NUMDOCPADRE"] = 0;
                        newRow["BLQPADRE"] = 0;
                        newRow["CONT_ENC"] = 1;

                        // The code maps to a name as for traslados; unknown codes leave impuesto
                        // unset.
                        switch (ItemRetencion.Impuesto.Trim())
                        {
                            case "001":
                                newRow["impuesto"] = "ISR";
                                break;
                            case "002":
                                newRow["impuesto"] = "IVA";
                                break;
                            case "003":
                                newRow["impuesto"] = "IEPS";
                                break;
                        }

                        newRow["IdComprobante"] = idMaestra;
                        newRow["importe"] = ItemRetencion.Importe;
                        newRow["Clave_Impuesto"] = ItemRetencion.Impuesto;

                        // These three columns always get empty strings; the withholding's own
                        // rate, factor and base are not copied.
                        newRow["TasaOCuota"] = string.Empty;
                        newRow["TipoFactor"] = string.Empty;
                        newRow["Base"] = string.Empty;

                        newRow.Table.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Writes ImpuestoProducto rows for one concepto: first one row per Traslado, then one per
        /// Retencion, told apart by Tipo and tied to the detail row by ClaveGuidDet. The caller
        /// must ensure Concepto.Impuestos is not null.
        /// </summary>
        private void Load_ImpuestoProducto_40(CFDlibSerializer.Entities.Cfd40.ComprobanteConcepto Concepto, string ClaveGUIDDET)
        {
            try
            {
                if (Concepto.Impuestos.Traslados != null && Concepto.Impuestos.Traslados.Count > 0)
                {
                    foreach (var Traslado in Concepto.Impuestos.Traslados)
                    {
                        // Traslado and retencion rows share one key sequence from this table's
                        // count; for example, 2 traslados then 1 retencion on an empty table get
                        // CVE_ENC 1, 2 and 3.
                        var LastId = data.Tables[E_Tables.ImpuestoProducto.ToString()].Rows.Count;
                        DataRow newRow = data.Tables[E_Tables.ImpuestoProducto.ToString()].NewRow();

                        newRow["CVE_ENC"] = LastId + 1;
                        newRow["CVE_BLOQ"] = DBNull.Value;
                        newRow["NUM_DOC"] = LastId + 1;
                        newRow["FHA_ALTA"] = DateTime.Now;
                        newRow["FHA_CAMBIO"] = DBNull.Value;
                        newRow["USUARIO"] = LoaderSettings.User;
                        newRow["ULTIMOUSR"] = DBNull.Value;
                        newRow["ACTUALIZADO"] = DBNull.Value;
                        newRow["NUMDOCPADRE"] = 0;
                        newRow["BLQPADRE"] = 0;
                        newRow["CONT_ENC"] = 1;

                        // IdDetalle is always 0 here, so rows are joined to their detail only
                        // through ClaveGuidDet.
                        newRow["IdDetalle"] = 0;
                        newRow["Tipo"] = "Traslado";

                        // Replace removes every space, not only the outer ones, so " 002 " becomes
                        // "002"; TipoFactor below is only trimmed.
                        newRow["Impuesto"] = Traslado.Impuesto.Replace(" ", "");
                        newRow["TipoFactor"] = Traslado.TipoFactor.Trim();
                        newRow["Base"] = Traslado.Base;
                        newRow["Importe"] = Traslado.Importe;
                        newRow["TasaOCuota"] = Traslado.TasaOCuota;

                        newRow["ClaveGuidDet"] = ClaveGUIDDET;

                        newRow.Table.Rows.Add(newRow);
                    }
                }

                // A concepto with only retenciones still gets rows here, because each list is
                // checked on its own.
                if (Concepto.Impuestos.Retenciones != null && Concepto.Impuestos.Retenciones.Count > 0)
                {
                    foreach (var Retencion in Concepto.Impuestos.Retenciones)
                    {
                        var LastId = data.Tables[E_Tables.ImpuestoProducto.ToString()].Rows.Count;
                        DataRow newRow = data.Tables[E_Tables.ImpuestoProducto.ToString()].NewRow();

                        newRow["CVE_ENC"] = LastId + 1;
                        newRow["CVE_BLOQ"] = DBNull.Value;
                        newRow["NUM_DOC"] = LastId + 1;
                        newRow["FHA_ALTA"] = DateTime.Now;
                        newRow["FHA_CAMBIO"] = DBNull.Value;
                        newRow["USUARIO"] = LoaderSettings.User;
                        newRow["ULTIMOUSR"] = DBNull.Value;
                        newRow["ACTUALIZADO"] = DBNull.Value;
                        newRow["NUMDOCPADRE"] = 0;
                        newRow["BLQPADRE"] = 0;
                        newRow["CONT_ENC"] = 1;

                        newRow["IdDetalle"] = 0;
                        newRow["Tipo"] = "Retencion";

                        newRow["Impuesto"] = Retencion.Impuesto.Replace(" ", "");
                        newRow["TipoFactor"] = Retencion.TipoFactor.Trim();
                        newRow["Base"] = Retencion.Base;
                        newRow["Importe"] = Retencion.Importe;
                        newRow["TasaOCuota"] = Retencion.TasaOCuota;

                        newRow["ClaveGuidDet"] = ClaveGUIDDET;

                        newRow.Table.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one ACuentaTerceros row for each concepto that carries third-party-account data,
        /// all linked to the invoice through gMaestraID; conceptos without it are skipped. One
        /// invoice can therefore produce several rows.
        /// </summary>
        private void Load_ACuentaTerceros_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, int IdMaestra)
        {
            try
            {
                foreach (var concepto in Comprobante40.Conceptos)
                {
                    if (concepto.ACuentaTerceros != null)
                    {
                        // Llenado de la Tabla ACuentaTerceros
                        var LastId = data.Tables[E_Tables.ACuentaTerceros.ToString()].Rows.Count;
                        DataRow newRow = data.Tables[E_Tables.ACuentaTerceros.ToString()].NewRow();

                        // The key is the row count plus one, shared by CVE_ENC and NUM_DOC.
                        newRow["CVE_ENC"] = LastId + 1;
                        newRow["CVE_BLOQ"] = DBNull.Value;
                        newRow["NUM_DOC"] = LastId + 1;
                        newRow["FHA_ALTA"] = DateTime.Now;
                        newRow["FHA_CAMBIO"] = DBNull.Value;
                        newRow["USUARIO"] = LoaderSettings.User;
                        newRow["ULTIMOUSR"] = DBNull.Value;
                        newRow["ACTUALIZADO"] = DBNull.Value;
                        newRow["NUMDOCPADRE"] = 0;
                        newRow["BLQPADRE"] = 0;
                        newRow["CONT_ENC"] = 1;

                        newRow["gMaestraID"] = IdMaestra;
                        newRow["NombreACuentaTerceros"] = concepto.ACuentaTerceros.NombreACuentaTerceros;
                        newRow["RfcACuentaTerceros"] = concepto.ACuentaTerceros.RfcACuentaTerceros;
                        newRow["RegimenFiscalACuentaTerceros"] = concepto.ACuentaTerceros.RegimenFiscalACuentaTerceros;
                        newRow["DomicilioFiscalACuentaTerceros"] = concepto.ACuentaTerceros.DomicilioFiscalACuentaTerceros;

                        newRow.Table.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// For each related-CFDI group with a TipoRelacion, adds a TipoRelacionCFDI row, then one
        /// UUIDRelacionadoCFDI row per related UUID in that group. Both rows carry the invoice's
        /// UUID and IdMaestra.
        /// </summary>
        private void Load_CFDIRelacionados_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, int IdMaestra)
        {
            try
            {
                // IdMaestra is taken as the 1-based position of the invoice row in gMaestra:
                // IdMaestra 5 reads Rows[4]. The gMaestra row must already be added before this
                // call, or the index throws.
                var UUIDFac = data.Tables[E_Tables.gMaestra.ToString()].Rows[IdMaestra - 1]["UUID"].ToString();
                foreach (var CFDIR in Comprobante40.CfdiRelacionados)
                {
                    // Groups with no TipoRelacion are skipped together with all of their UUIDs.
                    if (CFDIR != null && CFDIR.TipoRelacion != null)
                    {
                        // Insert a la tabla de TipoRelacionCFDI
                        var LastId = data.Tables[E_Tables.TipoRelacionCFDI.ToString()].Rows.Count + 1;
                        DataRow newRow = data.Tables[E_Tables.TipoRelacionCFDI.ToString()].NewRow();

                        newRow["CVE_ENC"] = LastId;
                        newRow["CVE_BLOQ"] = DBNull.Value;
                        newRow["NUM_DOC"] = LastId;
                        newRow["FHA_ALTA"] = DateTime.Now;
                        newRow["FHA_CAMBIO"] = DBNull.Value;
                        newRow["USUARIO"] = LoaderSettings.User;
                        newRow["ULTIMOUSR"] = DBNull.Value;
                        newRow["ACTUALIZADO"] = DBNull.Value;
                        newRow["NUMDOCPADRE"] = 0;
                        newRow["BLQPADRE"] = 0;
                        newRow["CONT_ENC"] = 1;

                        // "Item" is removed from the TipoRelacion value's name, so a value named
                        // Item04 is stored as "04".
                        newRow["Tipo"] = CFDIR.TipoRelacion.ToString().Replace("Item", string.Empty);
                        newRow["UUIDMaestra"] = UUIDFac;
                        newRow["IdOperacion"] = IdMaestra;
                        newRow.Table.Rows.Add(newRow);

                        // Insert a la tabla de UUIDRelacionadoCFDI
                        foreach (var CFDIRRel in CFDIR.CfdiRelacionado)
                        {
                            // Null entries in the group are skipped without adding a row.
                            if (CFDIRRel != null)
                            {
                                var LastIdUUIDR = data.Tables[E_Tables.UUIDRelacionadoCFDI.ToString()].Rows.Count + 1;
                                DataRow newRowUUIDR = data.Tables[E_Tables.UUIDRelacionadoCFDI.ToString()].NewRow();

                                newRowUUIDR["CVE_ENC"] = LastIdUUIDR;
                                newRowUUIDR["CVE_BLOQ"] = DBNull.Value;
                                newRowUUIDR["NUM_DOC"] = LastIdUUIDR;
                                newRowUUIDR["FHA_ALTA"] = DateTime.Now;
                                newRowUUIDR["FHA_CAMBIO"] = DBNull.Value;
                                newRowUUIDR["USUARIO"] = LoaderSettings.User;
                                newRowUUIDR["ULTIMOUSR"] = DBNull.Value;
                                newRowUUIDR["ACTUALIZADO"] = DBNull.Value;
                                newRowUUIDR["NUMDOCPADRE"] = 0;
                                newRowUUIDR["BLQPADRE"] = 0;
                                newRowUUIDR["CONT_ENC"] = 1;

                                newRowUUIDR["IdTipo"] = LastId;
                                // This reads the group row back at position LastId - 1, which is
                                // the row just added only while keys equal row positions; for
                                // example, LastId 3 reads Rows[2].
                                newRowUUIDR["TipoRelacion"] = data.Tables[E_Tables.TipoRelacionCFDI.ToString()].Rows[LastId - 1]["Tipo"].ToString();
                                newRowUUIDR["UUIDMaestra"] = UUIDFac;
                                newRowUUIDR["IdOperacion"] = IdMaestra;
                                newRowUUIDR["UUIDRelacionado"] = CFDIRRel.UUID;

                                newRowUUIDR.Table.Rows.Add(newRowUUIDR);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one eClient row from the 3.2 Receptor, but only when origen equals the name of
        /// Origen.Clientes; for any other origen, nothing is written.
        /// </summary>
        private void Load_eClient_32(CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == Origen.Clientes.ToString())
                {
                    // eClient
                    var newRow = dataAditionals.Tables[E_Tables_Aditional.eClient.ToString()].NewRow();

                    newRow["RFC"] = Comprobante32.Receptor.rfc;
                    newRow["RazonSocial"] = Comprobante32.Receptor.nombre;
                    // The 3.2 Receptor's single nombre fills both RazonSocial and NombreComercial.
                    newRow["NombreComercial"] = Comprobante32.Receptor.nombre;
                    // Domicilio is optional; when it is missing, each address column gets null
                    // through the null-conditional access.
                    newRow["Calle"] = Comprobante32.Receptor.Domicilio?.calle;
                    newRow["CodigoPostal"] = Comprobante32.Receptor.Domicilio?.codigoPostal;
                    newRow["Colonia"] = Comprobante32.Receptor.Domicilio?.colonia;
                    newRow["Estado"] = Comprobante32.Receptor.Domicilio?.estado;
                    newRow["Localidad"] = Comprobante32.Receptor.Domicilio?.localidad;
                    newRow["Municipio"] = Comprobante32.Receptor.Domicilio?.municipio;
                    newRow["NoExterior"] = Comprobante32.Receptor.Domicilio?.noExterior;
                    newRow["NoInterior"] = Comprobante32.Receptor.Domicilio?.noInterior;
                    newRow["Pais"] = Comprobante32.Receptor.Domicilio?.pais;
                    newRow["Referencia"] = Comprobante32.Receptor.Domicilio?.referencia;
                    newRow["FechaFacturacion"] = Comprobante32.fecha;

                    newRow.Table.Rows.Add(newRow);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one eSupplier row from the 3.2 Emisor and its DomicilioFiscal, but only when origen
        /// equals the name of Origen.Proveedores.
        /// </summary>
        private void Load_eSupplier_32(CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == Origen.Proveedores.ToString())
                {
                    // eSupplier
                    var newRow = dataAditionals.Tables[E_Tables_Aditional.eSupplier.ToString()].NewRow();

                    // RFC and nombre are read without a null check, so a missing Emisor throws and
                    // the error is rethrown.
                    newRow["RFC"] = Comprobante32.Emisor.rfc;
                    newRow["RazonSocial"] = Comprobante32.Emisor.nombre;
                    newRow["NombreComercial"] = Comprobante32.Emisor.nombre;
                    newRow["Calle"] = Comprobante32.Emisor.DomicilioFiscal?.calle;
                    newRow["CodigoPostal"] = Comprobante32.Emisor.DomicilioFiscal?.codigoPostal;
                    newRow["Colonia"] = Comprobante32.Emisor.DomicilioFiscal?.colonia;
                    newRow["Estado"] = Comprobante32.Emisor.DomicilioFiscal?.estado;
                    newRow["Localidad"] = Comprobante32.Emisor.DomicilioFiscal?.localidad;
                    newRow["Municipio"] = Comprobante32.Emisor.DomicilioFiscal?.municipio;
                    newRow["NoExterior"] = Comprobante32.Emisor.DomicilioFiscal?.noExterior;
                    newRow["NoInterior"] = Comprobante32.Emisor.DomicilioFiscal?.noInterior;
                    newRow["Pais"] = Comprobante32.Emisor.DomicilioFiscal?.pais;
                    newRow["Referencia"] = Comprobante32.Emisor.DomicilioFiscal?.referencia;
                    newRow["FechaFacturacion"] = Comprobante32.fecha;

                    newRow.Table.Rows.Add(newRow);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds an eEmployee row only when origen is exactly "Recibos de Nómina" and
        /// CreateNomina12Object returns an object built from Ds and the invoice. The RFC, name and
        /// company columns come from the CFDI itself, even when the payroll Receptor is absent.
        /// </summary>
        private void Load_eEmployee_32(DataSet Ds, CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    // eEmployee
                    NominaEntity Nomina12 = CreateNomina12Object(Ds, Comprobante32);

                    if (Nomina12 != null)
                    {
                        var newRow = dataAditionals.Tables[E_Tables_Aditional.eEmployee.ToString()].NewRow();

                        newRow["RFC"] = Comprobante32.Receptor.rfc;
                        newRow["Nombre"] = Comprobante32.Receptor.nombre;

                        // Without a payroll Receptor, all employee-specific columns keep their
                        // defaults, but the row is still added.
                        if (Nomina12.Receptor != null)
                        {
                            newRow["NumEmpleado"] = Nomina12.Receptor.NumEmpleado;
                            newRow["Curp"] = Nomina12.Receptor.Curp;
                            newRow["Departamento"] = Nomina12.Receptor.Departamento;
                            newRow["Puesto"] = Nomina12.Receptor.Puesto;
                            newRow["Antiguedad"] = Nomina12.Receptor.Antigüedad;
                            newRow["NumSeguridadSocial"] = Nomina12.Receptor.NumSeguridadSocial;
                            newRow["RiesgoPuesto"] = Nomina12.Receptor.RiesgoPuesto;
                            newRow["TipoRegimen"] = Nomina12.Receptor.TipoRegimen;
                            newRow["TipoJornada"] = Nomina12.Receptor.TipoJornada;
                            // TipoContrato and ClaveEntFed are trimmed only when present; null
                            // stays null.
                            newRow["TipoContrato"] = Nomina12.Receptor.TipoContrato?.Trim();
                            newRow["Sindicalizado"] = Nomina12.Receptor.Sindicalizado;
                            newRow["FechaInicioRelLaboral"] = ValidDate(Nomina12.Receptor.FechaInicioRelLaboral);
                            newRow["PeriodicidadPago"] = Nomina12.Receptor.PeriodicidadPago;
                            newRow["SalarioBaseCotApor"] = Nomina12.Receptor.SalarioBaseCotApor;
                            newRow["SalarioDiarioIntegrado"] = Nomina12.Receptor.SalarioDiarioIntegrado;
                            newRow["CuentaBancaria"] = Nomina12.Receptor.CuentaBancaria;
                            newRow["Banco"] = Nomina12.Receptor.Banco;
                            newRow["ClaveEntFed"] = Nomina12.Receptor.ClaveEntFed?.Trim();
                        }

                        newRow["RFCEmpresa"] = Comprobante32.Emisor.rfc;
                        newRow["RazonSocial"] = Comprobante32.Emisor.nombre;
                        newRow["MetodoDePago"] = Comprobante32.metodoDePago;
                        newRow["FechaFacturacion"] = Comprobante32.fecha;
                        newRow["EstatusMigracionEspirit"] = 0;

                        newRow.Table.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one eProduct row per concepto of a 3.2 invoice, only when origen is
        /// Origen.Clientes. No duplicate check is made, so the same product on several invoices
        /// gives several rows.
        /// </summary>
        private void Load_eProduct_32(CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == Origen.Clientes.ToString())
                {
                    // eProduct
                    foreach (var concepto in Comprobante32.Conceptos)
                    {
                        var newRow = dataAditionals.Tables[E_Tables_Aditional.eProduct.ToString()].NewRow();

                        // A blank or whitespace-only noIdentificacion becomes "Sin Clasificar", so
                        // all unkeyed products share that Clave; "  A1 " is stored as "A1".
                        newRow["Clave"] = !string.IsNullOrWhiteSpace(concepto.noIdentificacion) ? concepto.noIdentificacion.Trim() : "Sin Clasificar";
                        newRow["Descripcion"] = concepto.descripcion;
                        newRow["Medida"] = concepto.unidad;
                        newRow["ValorUnitario"] = concepto.valorUnitario;

                        newRow.Table.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Adds one eProductSupplier row per concepto, only when origen is Origen.Proveedores,
        /// using the same Clave rule as eProduct and stamping each row with the issuer's RFC and
        /// name.
        /// </summary>
        private void Load_eProductSupplier_32(CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante32, string origen)
        {
            try
            {
                if (origen == Origen.Proveedores.ToString())
                {
                    foreach (var concepto in Comprobante32.Conceptos)
                    {
                        var newRow = dataAditionals.Tables[E_Tables_Aditional.eProductSupplier.ToString()].NewRow();

                        newRow["Clave"] = !string.IsNullOrWhiteSpace(concepto.noIdentificacion) ? concepto.noIdentificacion.Trim() : "Sin Clasificar";
                        newRow["Descripcion"] = concepto.descripcion;
                        newRow["Medida"] = concepto.unidad;
                        newRow["ValorUnitario"] = concepto.valorUnitario;

                        // Every product row from one invoice repeats the same supplier RFC and
                        // name, taken from the Emisor.
                        newRow["RFCProveedor"] = Comprobante32.Emisor.rfc;
                        newRow["RazonSocialProveedor"] = Comprobante32.Emisor.nombre;

                        newRow.Table.Rows.Add(newRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
