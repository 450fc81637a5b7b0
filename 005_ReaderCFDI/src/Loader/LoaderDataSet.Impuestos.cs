/*
 * Copies tax, related-CFDI and currency data from parsed CFDI objects and XML into tables of the
 * shared data DataSet, and runs the full load of a version 4.0 comprobante. Each inserted row gets
 * the same bookkeeping columns: CVE_ENC and NUM_DOC come from the target table's row count plus
 * one, FHA_ALTA is the current time, USUARIO is LoaderSettings.User, and most other audit fields
 * are null or fixed values. These keys stay unique and match row positions only while rows are
 * appended and never removed in between. Load_gMaestra_40All calls the loaders in a fixed order
 * and records the last completed step, so a failure can hand that step to RemoveRowTablesBulk.
 * Errors are rethrown as plain Exception, which loses the original exception type.
 */
using CFDlibSerializer.Entities.Cfd40;
using System;
using System.Data;
using System.Linq;
using System.Xml;

namespace ReaderCFDI.Loader
{
    /// <summary>
    /// Clase que contiene los métodos que cargan los datos del XML al DataSet
    /// </summary>
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Cargo las retenciones locales del cfdi
        /// </summary>
        /// <param name="Comprobante"></param>
        /// <param name="IdMaestra"></param>
        /// <exception cref="Exception"></exception>
        private void LoadRetencionesLocales33(CFDlibSerializer.Entities.Cfd33.Comprobante Comprobante, int IdMaestra)
        {
            // Any failure is rethrown with the prefix GetRetencionesLocales33 and the full text of
            // the exception, including its stack trace, not only its message.
            try
            {
                // A null Complemento or Any collection raises a NullReferenceException here, which
                // ends up in the wrapped exception below.
                foreach (var any in Comprobante.Complemento.Any)
                {
                    // The match is on the qualified name, so the prefix must be exactly implocal.
                    // The same element written under another prefix is skipped.
                    if (any.Name == "implocal:ImpuestosLocales" && any.GetElementsByTagName("implocal:RetencionesLocales").Count > 0)
                    {
                        // GetElementsByTagName finds matching descendants at any depth, so every
                        // RetencionesLocales element inside the complement is processed.
                        foreach (XmlNode retencion in any.GetElementsByTagName("implocal:RetencionesLocales"))
                        {
                        // The element's OuterXml is parsed again as a standalone element fragment,
                        // so that DataSet.ReadXml can infer a table from it.
                        XmlTextReader xmlReader = new XmlTextReader(retencion.OuterXml, XmlNodeType.Element, (XmlParserContext)null);
                        DataSet set = new DataSet();
                        // ReadXml infers the schema from the fragment, and the element's
                        // attributes (ImpLocRetenido, Importe) become columns of the inferred
                        // table.
                        set.ReadXml(xmlReader);
                        // Only the first inferred table is read. If the fragment yields no table,
                        // this indexer throws.
                        DataTable table = set.Tables[0];
                        string impuesto = string.Empty;
                        decimal importe = 0m;
                        foreach (DataRow lrow in table.Rows)
                        {
                            // The key comes from the current row count. For example, with 3 rows
                            // already present, the new row gets CVE_ENC and NUM_DOC 4. Each
                            // Rows.Add below raises the count for the next row.
                            int index_IRL = data.Tables["ImpuestosRetenciones"].Rows.Count;

                            DataRow drRetenidos = this.data.Tables["ImpuestosRetenciones"].NewRow();

                            // Both branches give the same result for ISN, because it is already
                            // uppercase. Any other spelling, such as isn, goes through the else
                            // branch and is stored as ISN.
                            if (lrow["ImpLocRetenido"].ToString() == "ISN")
                            {
                                impuesto = "ISN";
                                // Importe goes through decimal; a missing or non-numeric Importe throws.
                                importe = Convert.ToDecimal(lrow["Importe"]);
                            }
                            else
                            {
                                // Names other than ISN are stored uppercased. Importe must convert
                                // to decimal, or the whole method fails.
                                impuesto = lrow["ImpLocRetenido"].ToString().ToUpper();
                                importe = Convert.ToDecimal(lrow["Importe"]);
                            }

                            drRetenidos["CVE_ENC"] = index_IRL + 1;
                            drRetenidos["CVE_BLOQ"] = DBNull.Value;
                            drRetenidos["NUM_DOC"] = index_IRL + 1;
                            drRetenidos["FHA_ALTA"] = DateTime.Now;
                            drRetenidos["FHA_CAMBIO"] = DBNull.Value;
                            // Every row is stamped with the configured loader user.
                            drRetenidos["USUARIO"] = LoaderSettings.User;
                            drRetenidos["ULTIMOUSR"] = DBNull.Value;
                            drRetenidos["ACTUALIZADO"] = DBNull.Value;
                            drRetenidos["NUMDOCPADRE"] = 0;
                            drRetenidos["BLQPADRE"] = 0;
                            drRetenidos["CONT_ENC"] = 1;
                            drRetenidos["impuesto"] = impuesto;
                            // IdMaestra is stored as IdComprobante, which ties each local
                            // withholding to the master record.
                            drRetenidos["IdComprobante"] = IdMaestra;
                            drRetenidos["importe"] = importe;
                            // The row is added to the table it was created from,
                            // ImpuestosRetenciones.
                            drRetenidos.Table.Rows.Add(drRetenidos);
                        }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Wraps with string.Format of the exception object, so the message carries the
                // inner exception's ToString output.
                throw new Exception(string.Format("GetRetencionesLocales33: {0}", exception));
            }
        }

        /// <summary>
        /// Metodo para cargar los impuestos de los detalles
        /// </summary>
        /// <param name="Concepto"></param>
        /// <param name="ClaveGUIDDET"></param>
        /// <exception cref="Exception"></exception>
        private void Load_ImpuestoProducto_33(CFDlibSerializer.Entities.Cfd33.ComprobanteConcepto Concepto, string ClaveGUIDDET)
        {
            // A null Concepto.Impuestos raises a NullReferenceException, which is rethrown below
            // with its message only.
            try
            {
                //Traslados
                if (Concepto.Impuestos.Traslados != null && Concepto.Impuestos.Traslados.Count > 0)
                {
                    foreach (CFDlibSerializer.Entities.Cfd33.ComprobanteConceptoImpuestosTraslado tradet in Concepto.Impuestos.Traslados){
                        // Transfers and withholdings share one key sequence in ImpuestoProducto.
                        // For example, on an empty table 2 transfers and then 1 withholding get
                        // keys 1, 2 and 3.
                        int index_IPD = data.Tables["ImpuestoProducto"].Rows.Count;

                        DataRow drImpDet = this.data.Tables["ImpuestoProducto"].NewRow();

                        drImpDet["CVE_ENC"] = index_IPD + 1;
                        drImpDet["CVE_BLOQ"] = DBNull.Value;
                        drImpDet["NUM_DOC"] = index_IPD + 1;
                        drImpDet["FHA_ALTA"] = DateTime.Now;
                        drImpDet["FHA_CAMBIO"] = DBNull.Value;
                        drImpDet["USUARIO"] = LoaderSettings.User;
                        drImpDet["ULTIMOUSR"] = DBNull.Value;
                        drImpDet["ACTUALIZADO"] = DBNull.Value;
                        drImpDet["NUMDOCPADRE"] = 0;
                        drImpDet["BLQPADRE"] = 0;
                        drImpDet["CONT_ENC"] = 1;
                        // IdDetalle is always 0 here. The link to the concept row is ClaveGuidDet,
                        // which holds the GUID passed in by the caller.
                        drImpDet["IdDetalle"] = 0;
                        // Tipo is the only column that tells transfer rows from withholding rows
                        // in this shared table.
                        drImpDet["Tipo"] = "Traslado";
                        // Spaces anywhere in the tax code are removed before storing. A null
                        // Impuesto throws.
                        drImpDet["Impuesto"] = tradet.Impuesto.Replace(" ", "");
                        drImpDet["TipoFactor"] = tradet.TipoFactor;
                        drImpDet["Base"] = tradet.Base;
                        drImpDet["Importe"] = tradet.Importe;
                        drImpDet["TasaOCuota"] = tradet.TasaOCuota;
                        // Every tax row of one concept carries the same ClaveGUIDDET, so the
                        // caller must pass the GUID of that concept's detail row.
                        drImpDet["ClaveGuidDet"] = ClaveGUIDDET;
                        drImpDet.Table.Rows.Add(drImpDet);
                    }
                }

                //Retenciones
                if (Concepto.Impuestos.Retenciones != null && Concepto.Impuestos.Retenciones.Count > 0)
                {
                    foreach (CFDlibSerializer.Entities.Cfd33.ComprobanteConceptoImpuestosRetencion retdet in Concepto.Impuestos.Retenciones)
                    {
                        int index_IPD = data.Tables["ImpuestoProducto"].Rows.Count;

                        DataRow drImpDet = this.data.Tables["ImpuestoProducto"].NewRow();

                        drImpDet["CVE_ENC"] = index_IPD + 1;
                        drImpDet["CVE_BLOQ"] = DBNull.Value;
                        drImpDet["NUM_DOC"] = index_IPD + 1;
                        drImpDet["FHA_ALTA"] = DateTime.Now;
                        drImpDet["FHA_CAMBIO"] = DBNull.Value;
                        drImpDet["USUARIO"] = LoaderSettings.User;
                        drImpDet["ULTIMOUSR"] = DBNull.Value;
                        drImpDet["ACTUALIZADO"] = DBNull.Value;
                        drImpDet["NUMDOCPADRE"] = 0;
                        drImpDet["BLQPADRE"] = 0;
                        drImpDet["CONT_ENC"] = 1;
                        drImpDet["IdDetalle"] = 0;
                        // Same column layout as the transfer rows above, marked as a withholding.
                        drImpDet["Tipo"] = "Retencion";
                        drImpDet["Impuesto"] = retdet.Impuesto.Replace(" ", "");
                        drImpDet["TipoFactor"] = retdet.TipoFactor;
                        drImpDet["Base"] = retdet.Base;
                        drImpDet["Importe"] = retdet.Importe;
                        drImpDet["TasaOCuota"] = retdet.TasaOCuota;
                        drImpDet["ClaveGuidDet"] = ClaveGUIDDET;
                        drImpDet.Table.Rows.Add(drImpDet);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is kept, so the original type and stack trace are lost.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Metodo para cargar los cfdi relacionados
        /// </summary>
        /// <param name="Comprobante"></param>
        /// <param name="IdMaestra"></param>
        /// <exception cref="Exception"></exception>
        private void Load_CFDIRelacionados_33(CFDlibSerializer.Entities.Cfd33.Comprobante Comprobante, int IdMaestra)
        {
            try
            {
                // IdMaestra is treated as the 1-based position of the comprobante in gMaestra. For
                // example, IdMaestra 5 reads row index 4. This runs before the null check, so an
                // out-of-range id fails even when there are no related CFDIs.
                var UUIDMaestra = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();

                // Nothing is written when the related-CFDI node or its TipoRelacion is missing.
                if(Comprobante.CfdiRelacionados != null && Comprobante.CfdiRelacionados.TipoRelacion != null)
                {
                    // index_TR already includes the plus one. It is both this row's key and the
                    // IdTipo link used by the UUID rows below.
                    var index_TR = data.Tables["TipoRelacionCFDI"].Rows.Count + 1;

                    var drTipRela = this.data.Tables["TipoRelacionCFDI"].NewRow();

                    drTipRela["CVE_ENC"] = index_TR;
                    drTipRela["CVE_BLOQ"] = DBNull.Value;
                    drTipRela["NUM_DOC"] = index_TR;
                    drTipRela["FHA_ALTA"] = DateTime.Now;
                    drTipRela["FHA_CAMBIO"] = DBNull.Value;
                    drTipRela["USUARIO"] = LoaderSettings.User;
                    drTipRela["ULTIMOUSR"] = DBNull.Value;
                    drTipRela["ACTUALIZADO"] = DBNull.Value;
                    drTipRela["NUMDOCPADRE"] = 0;
                    drTipRela["BLQPADRE"] = 0;
                    drTipRela["CONT_ENC"] = 1;
                    drTipRela["Tipo"] = Comprobante.CfdiRelacionados.TipoRelacion;
                    drTipRela["UUIDMaestra"] = UUIDMaestra;
                    drTipRela["IdOperacion"] = IdMaestra;
                    drTipRela.Table.Rows.Add(drTipRela);

                    // A null CfdiRelacionado collection throws here, after the TipoRelacionCFDI
                    // row has already been added.
                    foreach (CFDlibSerializer.Entities.Cfd33.ComprobanteCfdiRelacionadosCfdiRelacionado relacionado in Comprobante.CfdiRelacionados.CfdiRelacionado)
                    {
                        // Null entries are skipped without error.
                        if (relacionado != null)
                        {
                            char[] delimitador = new char[] { ',' };
                            // Spaces are removed, the UUID value is split on commas, and empty
                            // pieces are dropped. For example, "A, ,B" yields two rows, one for A
                            // and one for B.
                            string[] ListaRelacionados = relacionado.UUID.Replace(" ", string.Empty).Split(delimitador, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string Relacionado in ListaRelacionados)
                            {
                                var index_UUIDR = data.Tables["UUIDRelacionadoCFDI"].Rows.Count + 1;

                                var drRela = this.data.Tables["UUIDRelacionadoCFDI"].NewRow();

                                drRela["CVE_ENC"] = index_UUIDR;
                                drRela["CVE_BLOQ"] = DBNull.Value;
                                drRela["NUM_DOC"] = index_UUIDR;
                                drRela["FHA_ALTA"] = DateTime.Now;
                                drRela["FHA_CAMBIO"] = DBNull.Value;
                                drRela["USUARIO"] = LoaderSettings.User;
                                drRela["ULTIMOUSR"] = DBNull.Value;
                                drRela["ACTUALIZADO"] = DBNull.Value;
                                drRela["NUMDOCPADRE"] = 0;
                                drRela["BLQPADRE"] = 0;
                                drRela["CONT_ENC"] = 1;
                                drRela["IdTipo"] = index_TR;
                                // Reads back the Tipo of row index_TR - 1, which is the row added
                                // above only while TipoRelacionCFDI has been append-only.
                                drRela["TipoRelacion"] = data.Tables["TipoRelacionCFDI"].Rows[index_TR - 1]["Tipo"].ToString();
                                drRela["UUIDMaestra"] = UUIDMaestra;
                                drRela["IdOperacion"] = IdMaestra;
                                drRela["UUIDRelacionado"] = Relacionado;
                                drRela.Table.Rows.Add(drRela);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is kept, the same as in the other 3.3 loaders.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Metodo que carga el xml al dataset para cargarlo a los datasets
        /// </summary>
        /// <param name="dataSetXml"></param>
        /// <param name="cfdi40"></param>
        private void Load_gMaestra_40All(DataSet dataSetXml, Comprobante cfdi40)
        {
            // These are declared outside the try so the catch block can report how far the load
            // got and which ids were created.
            int IdMaestra = 0;
            int IdComprobante = 0;
            int Paso = 0;

            try
            {
                IdMaestra = 0;
                IdComprobante = 0;
                Paso = 0;

                //Metodo para cargar en memoria la info del xml
                IdMaestra = Load_gMaestra_40(cfdi40, dataSetXml);
                // Paso holds the number of completed steps. For example, Paso 3 means the failure
                // happened inside Load_gComprobanteDet_40.
                Paso = 1;
                Load_CFDIRelacionados_40(cfdi40, IdMaestra);
                Paso = 2;
                // The header id returned here is used by the detail, payments and receipts steps.
                IdComprobante = Load_gComprobanteEnc_40(cfdi40, dataSetXml, IdMaestra);
                Paso = 3;
                Load_gComprobanteDet_40(cfdi40, IdComprobante);
                Paso = 4;
                LoadImpuestos40(cfdi40, IdMaestra);
                Paso = 5;
                // Addenda, food vouchers and fuel statement are read from LightXmlContent rather
                // than from the cfdi40 object.
                Load_Addenda_32_33_40(LightXmlContent, IdMaestra);
                Paso = 6;
                Load_ValesDeDespensa_32_33_40(LightXmlContent, IdMaestra);
                Paso = 7;
                CargarComplementosComercioExterior40(cfdi40, IdMaestra);
                Paso = 8;
                Load_EstadoDeCuentaCombustible_33_40(LightXmlContent, IdMaestra);
                Paso = 9;
                Load_ComplementosPagos40(cfdi40, IdMaestra, IdComprobante);
                Paso = 10;
                // Passes null for the first two arguments and the 4.0 object and parsed dataset
                // for the rest.
                Load_gRecibos_32_33_40(null, null, cfdi40, IdMaestra, IdComprobante, dataSetXml);
                Paso = 11;
                Load_ACuentaTerceros_40(cfdi40, IdMaestra);
                Paso = 12;
                // Complemento.Any is copied to a list. A null Complemento or Any throws here, at
                // step 12.
                LoadImpuestoLocales(cfdi40.Complemento.Any.ToList(), IdMaestra);
                Paso = 13;
                LoadDivisas_32_33_40(dataSetXml, IdMaestra);
                Paso = 14;

                // Origen is taken from the last gMaestra row, which is expected to be the row
                // added by Load_gMaestra_40 in this call.
                string Origen = data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["Origen"].ToString();

                // Each catalog loader below runs only when its LoaderSettings flag is on. These
                // run after step 14, so a failure in any of them reaches the catch with Paso 14.
                if (LoaderSettings.Clients)
                {
                    //Cargar Clientes
                    Load_eClient_40(cfdi40, Origen);
                }
                if (LoaderSettings.Suppliers)
                {
                    //Cargar Proveedores
                    Load_eSupplier_40(cfdi40, Origen);
                }
                if (LoaderSettings.Employees)
                {
                    //Cargar Empleados
                    Load_eEmployee_40(dataSetXml, cfdi40, Origen);
                }
                if (LoaderSettings.Products)
                {
                    //Cargar Productos
                    Load_eProduct_40(cfdi40, Origen);
                }
                if (LoaderSettings.ProductSuppliers)
                {
                    //Cargar eProductSupplier
                    Load_eProductSupplier_40(cfdi40, Origen);
                }
                if (LoaderSettings.ProductEmployees)
                {
                    //Cargar eProductEmployees
                    Load_eEmployeeConcept_40(dataSetXml, cfdi40, Origen);
                }
            }
            catch (Exception e)
            {
                // Passes the ids and the step reached to RemoveRowTablesBulk. The last argument is
                // true when the failure occurred before Load_ComplementosPagos40 finished.
                RemoveRowTablesBulk(IdMaestra, IdComprobante, Paso, Paso < 10);
                // The rethrown message keeps only the inner message, with this method's name in
                // front.
                throw new Exception("Load_gMaestra_40All: " + e.Message);
            }
        }

        /// <summary>
        /// Metodo que carga son los impuestos del cfdi
        /// </summary>
        /// <param name="cfdi40"></param>
        /// <param name="IdMaestra"></param>
        private void LoadImpuestos40(Comprobante cfdi40, int IdMaestra)
        {
            try
            {
                // Transfers are loaded before withholdings. If loading transfers fails,
                // withholdings are not loaded.
                Load_ImpuestosTraslados_40(cfdi40, IdMaestra);
                Load_ImpuestosRetenciones_40(cfdi40, IdMaestra);
            }
            catch (Exception e)
            {
                throw new Exception("LoadImpuestos40: " + e.Message);
            }
        }

        /// <summary>
        /// Metodo que carga las divisas
        /// </summary>
        /// <param name="dataSetXml"></param>
        /// <param name="IdMaestra"></param>
        /// <exception cref="Exception"></exception>
        private void LoadDivisas_32_33_40(DataSet dataSetXml, int IdMaestra)
        {
            try
            {
                // Runs only when the parsed XML produced a Divisas table. Otherwise nothing is
                // added.
                if (dataSetXml.Tables.Contains("Divisas"))
                {
                    // The key follows the same count plus one rule as the other tables.
                    int index = data.Tables["Divisas"].Rows.Count;

                    DataRow dr = data.Tables["Divisas"].NewRow();

                    dr["CVE_ENC"] = index + 1;
                    dr["CVE_BLOQ"] = DBNull.Value;
                    dr["NUM_DOC"] = index + 1;
                    dr["FHA_ALTA"] = DateTime.Now;
                    dr["FHA_CAMBIO"] = DBNull.Value;
                    dr["USUARIO"] = LoaderSettings.User;
                    dr["ULTIMOUSR"] = DBNull.Value;
                    dr["ACTUALIZADO"] = DBNull.Value;
                    dr["NUMDOCPADRE"] = 0;
                    dr["BLQPADRE"] = 0;
                    dr["CONT_ENC"] = 1;
                    dr["IdOperacion"] = IdMaestra;
                    // The UUID comes from the first TimbreFiscalDigital row. A missing table or
                    // column throws and is wrapped below.
                    dr["UUID"] = dataSetXml.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString();

                    // Only the first Divisas row is read, using the lowercase attribute names
                    // version and tipoOperacion.
                    dr["Version"] = dataSetXml.Tables["Divisas"].Rows[0]["version"].ToString();
                    dr["TipoDeOperacion"] = dataSetXml.Tables["Divisas"].Rows[0]["tipoOperacion"].ToString();

                    dr.Table.Rows.Add(dr);
                }
            }
            catch (Exception e)
            {
                // Errors are rethrown with the LoadDivisas prefix and the inner message only.
                throw new Exception("LoadDivisas: " + e.Message);
            }
        }
    }
}
