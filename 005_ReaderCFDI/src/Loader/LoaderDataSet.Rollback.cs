/*
 * Loads the tax retentions of a 3.2 invoice and three XML complements (order-number addenda, food
 * vouchers and fuel account statements) into the shared DataSet tables, and runs a whole 3.3
 * invoice load through a fixed series of loaders. Load_gMaestra_33All counts the finished steps in
 * LevelOfDeletion. On an exception it passes that level to RemoveRowTablesBulk, which removes this
 * invoice's rows table by table for each level reached, matching them by the gMaestra NUM_DOC, the
 * header NUM_DOC or the invoice UUID. New rows take their NUM_DOC from the table's row count plus
 * one. The complement loaders read the invoice UUID from the gMaestra row at position IdMaestra -
 * 1, so gMaestra rows are expected to be numbered in table order. The XML loaders parse the light
 * XML text themselves and ignore parse errors, which leaves an empty document that yields no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using CFDlibSerializer.Entities.Cfd32;
using CFDIReader.Model.Dto;

namespace ReaderCFDI.Loader
{
    /// <summary>
    /// LoaderDataSet
    /// </summary>
    public partial class LoaderDataSet
    {
        #region Retenciones Impuestos

        /// <summary>
        /// Adds one ImpuestosRetenciones row per retention of the 3.2 invoice and links it to the
        /// invoice by IdComprobante = IdMaestra. CVE_ENC and NUM_DOC both come from the current row
        /// count: with 2 rows already in the table, the next retention gets 3 for both.
        /// </summary>
        private void Load_ImpuestosRetenciones_32(Comprobante Comprobante32, int IdMaestra)
        {
            try
            {
                // The empty fallback covers only a null Retenciones list. A null Impuestos throws
                // here, and the catch below rethrows it as a plain Exception with the same
                // message.
                foreach (ComprobanteImpuestosRetencion ret in Comprobante32.Impuestos.Retenciones ?? Enumerable.Empty<ComprobanteImpuestosRetencion>())
                {
                    int rowIndex = data.Tables["ImpuestosRetenciones"].Rows.Count;

                    DataRow dr = data.Tables["ImpuestosRetenciones"].NewRow();

                    dr["CVE_ENC"] = rowIndex + 1;
                    dr["CVE_BLOQ"] = DBNull.Value;
                    dr["NUM_DOC"] = rowIndex + 1;
                    dr["FHA_ALTA"] = DateTime.Now;
                    dr["FHA_CAMBIO"] = DBNull.Value;
                    dr["USUARIO"] = LoaderSettings.User;
                    dr["ULTIMOUSR"] = DBNull.Value;
                    dr["ACTUALIZADO"] = DBNull.Value;
                    dr["NUMDOCPADRE"] = 0;
                    dr["BLQPADRE"] = 0;
                    dr["CONT_ENC"] = 1;
                    // The tax code text is written to both impuesto and Clave_Impuesto, so the two
                    // columns always match for 3.2 rows.
                    dr["impuesto"] = ret.impuesto.ToString();
                    dr["IdComprobante"] = IdMaestra;
                    dr["importe"] = ret.importe;

                    dr["Clave_Impuesto"] = ret.impuesto.ToString();
                    // Only impuesto and importe are read from a 3.2 retention. The rate, factor
                    // type and base columns get empty strings rather than DBNull.
                    dr["TasaOCuota"] = string.Empty;
                    dr["TipoFactor"] = string.Empty;
                    dr["Base"] = string.Empty;

                    dr.Table.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // Only the message passes on; the original exception's type and stack trace are
                // not kept.
                throw new Exception(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Loads transferred taxes and then retentions, both linked by IdMaestra in IdComprobante,
        /// the column the level-5 cleanup matches on. Any error comes back prefixed with this
        /// method's name.
        /// </summary>
        private void LoadImpuestos32(Comprobante cfdi32, int IdMaestra)
        {

            try
            {

                // Transfers go first, so if they throw, no retentions are loaded for this invoice.
                Load_ImpuestosTraslados_32(cfdi32,IdMaestra);
                Load_ImpuestosRetenciones_32(cfdi32, IdMaestra);

            }
            catch (Exception ex)
            {
                throw new Exception("LoadImpuestos32: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the 3.3 loaders in a fixed order. The gMaestra row comes first because its id links
        /// every later table. The header comes next because its id is needed by the detail, payment
        /// and receipt loaders. LevelOfDeletion is raised only after each step returns, so when an
        /// exception reaches the catch it holds the number of the last step that finished.
        /// </summary>
        private void Load_gMaestra_33All(DataSet dataSetXml, CFDlibSerializer.Entities.Cfd33.Comprobante cfdi33)
        {
            // These are declared outside the try so the catch can pass the ids and the level to
            // the rollback. A failure in the first loader leaves level 0, and the rollback then
            // removes nothing.
            int gMaestraId = 0;
            int gComprobanteENCId = 0;
            int LevelOfDeletion = 0;

            try
            {
                gMaestraId = 0;
                gComprobanteENCId = 0;
                LevelOfDeletion = 0;

                // The rollback treats this id as the gMaestra NUM_DOC, and the complement loaders
                // treat it as a one-based row position in gMaestra.
                gMaestraId = Load_gMaestra_33(cfdi33, dataSetXml);
                LevelOfDeletion = 1;

                Load_CFDIRelacionados_33(cfdi33, gMaestraId);//<cfdi:CfdiRelacionados>
                LevelOfDeletion = 2;

                // The rollback matches this header id against gComprobanteENC.NUM_DOC at levels 3
                // and 4. The detail loader receives it instead of gMaestraId.
                gComprobanteENCId = Load_gComprobanteEnc_33(cfdi33, dataSetXml, gMaestraId);
                LevelOfDeletion = 3;

                Load_gComprobanteDet_33(cfdi33, gComprobanteENCId);
                LevelOfDeletion = 4;

                LoadImpuestos33(cfdi33, gMaestraId);
                LevelOfDeletion = 5;

                // The addenda, voucher and fuel statement loaders read LightXmlContent, the raw
                // XML text, instead of the deserialized object. Their rows carry the invoice UUID,
                // and the rollback finds them by it.
                Load_Addenda_32_33_40(LightXmlContent, gMaestraId);
                LevelOfDeletion = 6;

                Load_ValesDeDespensa_32_33_40(LightXmlContent, gMaestraId);
                LevelOfDeletion = 7;

                Load_ComplementosComercioExterior_33(cfdi33, gMaestraId);
                LevelOfDeletion = 8;

                Load_EstadoDeCuentaCombustible_33_40(LightXmlContent, gMaestraId);
                LevelOfDeletion = 9;

                // The payment loader gets both ids. At level 10 the rollback finds payment rows by
                // OperacionId = gMaestra NUM_DOC.
                Load_ComplementosPagos_33(cfdi33, gMaestraId, gComprobanteENCId);
                LevelOfDeletion = 10;

                // Level 11 of the rollback finds the receipt rows through the header id, which is
                // stored in gRecibos.ComprobanteId.
                Load_gRecibos_32_33_40(null, cfdi33, null, gMaestraId, gComprobanteENCId, dataSetXml);
                LevelOfDeletion = 11;

                // A null Complemento throws here and rolls back at level 11. After this step the
                // level jumps from 11 to 13, so reaching it also makes the rollback clear
                // ACuentaTerceros (level 12) together with the local tax tables.
                LoadImpuestoLocales(cfdi33.Complemento.Any, gMaestraId);
                LevelOfDeletion = 13;

                LoadDivisas_32_33_40(dataSetXml, gMaestraId);
                LevelOfDeletion = 14;

                // Origen is read from the last gMaestra row, which is taken to be the one this
                // load added. It is handed to each optional entity loader below.
                string Origen = data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count - 1]["Origen"].ToString();

                // The entity loaders run only when their setting is on, and only after the level
                // has reached 14. A failure in any of them therefore rolls back with level 14.
                if (LoaderSettings.Clients)
                {
                    Load_eClient_33(cfdi33, Origen);
                }
                if (LoaderSettings.Suppliers)
                {
                    Load_eSupplier_33(cfdi33, Origen);
                }
                if(LoaderSettings.Employees)
                {
                    Load_eEmployee_33(dataSetXml, cfdi33, Origen);
                }
                if (LoaderSettings.Products)
                {
                    Load_eProduct_33(cfdi33, Origen);
                }
                if(LoaderSettings.ProductSuppliers)
                {
                    Load_eProductSupplier_33(cfdi33, Origen);
                }
                if(LoaderSettings.ProductEmployees)
                {
                    Load_eEmployeeConcept_33(dataSetXml, cfdi33, Origen);
                }
                

            }
            catch (Exception e)
            {
                // Rollback clears the rows of the steps that finished. Below level 10 the invoice's
                // own gMaestra, header and detail rows go too; levels 10 and 11 remove them in their
                // recursive call, which first looks the gMaestra row up. Above 11 they stay: the
                // rows of levels 10 and 11 are not cleared there and would pass to the next
                // invoice, which takes the same number. It runs before the rethrow, so the caller
                // receives the error only after cleanup.
                RemoveRowTablesBulk(gMaestraId, gComprobanteENCId, LevelOfDeletion, LevelOfDeletion < 10);
                // The message is prefixed with the method name; the original exception is not
                // attached as an inner exception.
                throw new Exception("Load_gMaestra_33All: " + e.Message);
            }
        }

        //Elimina un Registro de todas las Tablas

        private void RemoveRowTablesBulk(int IdgMaestra, int IdComprobante = 0, int LevelOfRemove = 0, bool remove = false)
        {
            // Removes one invoice's rows level by level. Level n clears the tables of the step
            // that set LevelOfDeletion to n, and level 12 clears ACuentaTerceros. Most checks use
            // >=, so a higher level also clears the lower ones; levels 10 and 11 use == instead.
            // IdgMaestra matches the gMaestra NUM_DOC and the link columns IdOperacion,
            // IdComprobante, OperacionId, gMaestraID and IdgMaestra. IdComprobante matches the
            // header NUM_DOC. The remove flag decides whether the gMaestra, header and detail rows
            // go. Each loop runs over the array that Select returns rather than over Rows, so
            // removing rows mid-loop does not break the iteration.
            try
            {
                // UUID stays empty unless a gMaestra row matches at level 1. The UUID-keyed levels
                // 6, 7 and 9 and the lookups at levels 10 and 11 use it.
                string UUID = string.Empty;
                //Elimina en Tabla de gMaestra
                if (LevelOfRemove >= 1)
                {
                    // The UUID is read before the row can be removed. It is read even when remove
                    // is false, because the UUID-keyed levels below need it in either case.
                    DataRow[] result = data.Tables["gMaestra"].Select(string.Format("{0} = {1}", "NUM_DOC", IdgMaestra));
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                UUID = row["UUID"].ToString();
                                if (remove)
                                {
                                    data.Tables["gMaestra"].Rows.Remove(row);
                                }

                                // Queued blob-storage entries with this UUID are removed whether
                                // or not the gMaestra row is, and only when the DataSet holds that
                                // table.
                                if (data.Tables.Contains("DocumentsToImportInBlobStorage"))
                                {
                                    DataRow[] result2 = data.Tables["DocumentsToImportInBlobStorage"].Select($"UUID = '{UUID}'");
                                    if (result2 != null)
                                    {
                                        if (result2.Length > 0)
                                        {
                                            foreach (DataRow row2 in result2)
                                            {
                                                data.Tables["DocumentsToImportInBlobStorage"].Rows.Remove(row2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (LevelOfRemove >= 2)
                {
                    // Related-CFDI type and UUID rows link to the invoice through IdOperacion,
                    // which holds the gMaestra id.
                    DataRow[] result = data.Tables["TipoRelacionCFDI"].Select(string.Format("{0} = {1}", "IdOperacion", IdgMaestra));
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["TipoRelacionCFDI"].Rows.Remove(row);
                            }
                        }
                    }

                    result = data.Tables["UUIDRelacionadoCFDI"].Select(string.Format("{0} = {1}", "IdOperacion", IdgMaestra));
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["UUIDRelacionadoCFDI"].Rows.Remove(row);
                            }
                        }
                    }
                }

                // Header and detail rows are removed only when remove is true: in the loaders' own
                // rollback calls below level 10, and in the recursive calls made from levels 10
                // and 11.
                if (LevelOfRemove >= 3 && remove)
                {
                    // Header rows are matched by their own NUM_DOC, the IdComprobante argument,
                    // not by the gMaestra id.
                    DataRow[] result = data.Tables["gComprobanteENC"].Select(string.Format("{0} = {1}", "NUM_DOC", IdComprobante));
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["gComprobanteENC"].Rows.Remove(row);
                            }
                        }
                    }
                }

                if (LevelOfRemove >= 4 && remove)
                {
                    // Detail rows share the header's NUM_DOC, so one header id selects all lines
                    // of the invoice.
                    DataRow[] result = data.Tables["gComprobanteDET"].Select(string.Format("{0} = {1}", "NUM_DOC", IdComprobante));

                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                // Each line's ImpuestoProducto rows are found by the quoted
                                // ClaveGuidDet value and removed first, while the detail row is
                                // still in the table to read the key from.
                                DataRow[] result2 = data.Tables["ImpuestoProducto"].Select(string.Format("{0} = '{1}'", "ClaveGuidDet", row["ClaveGuidDet"]));

                                if (result2 != null)
                                {
                                    if (result2.Length > 0)
                                    {
                                        foreach (DataRow row2 in result2)
                                        {
                                            data.Tables["ImpuestoProducto"].Rows.Remove(row2);
                                        }
                                    }
                                }

                                data.Tables["gComprobanteDET"].Rows.Remove(row);
                            }
                        }
                    }
                }

                if (LevelOfRemove >= 5)
                {
                    // The tax tables store the gMaestra id in IdComprobante, as
                    // Load_ImpuestosRetenciones_32 writes IdMaestra there. That is why IdgMaestra
                    // is used here and not the header id.
                    DataRow[] result = data.Tables["ImpuestosTraslados"].Select(string.Format("{0} = {1}", "IdComprobante", IdgMaestra));

                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["ImpuestosTraslados"].Rows.Remove(row);
                            }
                        }
                    }

                    result = data.Tables["ImpuestosRetenciones"].Select(string.Format("{0} = {1}", "IdComprobante", IdgMaestra));

                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["ImpuestosRetenciones"].Rows.Remove(row);
                            }
                        }
                    }
                }

                if (LevelOfRemove >= 6)
                {
                    // Addenda rows carry no gMaestra id, only the UUID that Load_Addenda_32_33_40
                    // copies in, so they are found by UUID.
                    DataRow[] result = data.Tables["AddendaNumOrden"].Select($"UUID = '{UUID}'");
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["AddendaNumOrden"].Rows.Remove(row);
                            }
                        }
                    }
                }

                if (LevelOfRemove >= 7)
                {
                    // Voucher headers carry the UUID only when their XML node had a total
                    // attribute; headers without one are not found here.
                    DataRow[] result = data.Tables["ValesDeDespensaENC"].Select($"UUID = '{UUID}'");
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                // Voucher details share their header's NUM_DOC, as
                                // Load_ValesDeDespensa_32_33_40 sets it. They are removed before
                                // their header.
                                DataRow[] result2 = data.Tables["ValesDeDespensaDET"].Select($"NUM_DOC = {row["NUM_DOC"].ToString()}");
                                if (result2 != null)
                                {
                                    if (result2.Length > 0)
                                    {
                                        foreach (DataRow row2 in result2)
                                        {
                                            data.Tables["ValesDeDespensaDET"].Rows.Remove(row2);
                                        }
                                    }
                                }
                                data.Tables["ValesDeDespensaENC"].Rows.Remove(row);
                            }
                        }
                    }
                }

                // Foreign-trade goods are matched by the parent foreign-trade row's NUM_DOC in
                // OperacionId, their specific descriptions by the goods row's NUM_DOC, and they are
                // removed from the innermost table outward.
                if (LevelOfRemove >= 8)
                {
                    DataRow[] result = data.Tables["ComercioExterior"].Select(string.Format("{0} = {1}", "OperacionId", IdgMaestra));
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                DataRow[] result2 = data.Tables["ComercioExteriorMercancia"].Select($"OperacionId = {row["NUM_DOC"].ToString()}");
                                if (result2 != null)
                                {
                                    if (result2.Length > 0)
                                    {
                                        foreach (DataRow row2 in result2)
                                        {
                                            DataRow[] result3 = data.Tables["MercanciaDescripcionEspecifica"].Select($"OperacionId = {row2["NUM_DOC"].ToString()}");
                                            if (result3 != null)
                                            {
                                                if (result3.Length > 0)
                                                {
                                                    foreach (DataRow row3 in result3)
                                                    {
                                                        data.Tables["MercanciaDescripcionEspecifica"].Rows.Remove(row3);
                                                    }
                                                }
                                            }
                                            data.Tables["ComercioExteriorMercancia"].Rows.Remove(row2);
                                        }
                                    }
                                }
                                data.Tables["ComercioExterior"].Rows.Remove(row);
                            }
                        }
                    }
                }

                if (LevelOfRemove >= 9)
                {
                    // Fuel statement rows, like the vouchers, get a UUID only from the total
                    // attribute and are found by it.
                    DataRow[] result = data.Tables["EstadoDeCuentaCombustible"].Select($"UUID = '{UUID}'");
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["EstadoDeCuentaCombustible"].Rows.Remove(row);
                            }
                        }
                    }
                }

                if (LevelOfRemove == 10)
                {
                    // The LIKE match picks up every gMaestra row whose UUID contains this
                    // invoice's UUID. This can be several rows, and each one is cleared in turn.
                    // An empty UUID is matched by NUM_DOC instead.
                    DataRow[] result = data.Tables["gMaestra"].Select(string.IsNullOrEmpty(UUID) ? $"NUM_DOC = {IdgMaestra}" : $"UUID like '%{UUID}%'");
                    // The NUM_DOCs are copied to a list first because the level-9 calls below
                    // remove these gMaestra rows. For example, a UUID matching gMaestra rows 4 and
                    // 9 gives two rounds of payment cleanup, each followed by its own level-9
                    // call.
                    List<int> gMaestras = new List<int>();
                    foreach (DataRow row in result)
                    {
                        gMaestras.Add(Convert.ToInt32(row["NUM_DOC"]));
                    }

                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (int NumDoc in gMaestras)
                            {
                                // Payment totals link to the gMaestra NUM_DOC through OperacionId.
                                DataRow[] result2 = data.Tables["ComplementosPagosTotales"].Select(string.Format("{0} = {1}", "OperacionId", NumDoc));
                                if (result2 != null)
                                {
                                    if (result2.Length > 0)
                                    {
                                        foreach (DataRow row2 in result2)
                                        {
                                            data.Tables["ComplementosPagosTotales"].Rows.Remove(row2);
                                        }
                                    }
                                }

                                // The header is looked up by IdgMaestra so that its NUM_DOC, taken
                                // from the first match, can be passed to the recursive call, which
                                // then clears the header and detail rows.
                                DataRow[] result3 = data.Tables["gComprobanteENC"].Select(string.Format("{0} = {1}", "IdgMaestra", NumDoc));

                                // In the payment tree, each Pago's NUM_DOC is the OperacionId of
                                // its related documents and tax groups. Each tax group's NUM_DOC
                                // is the OperacionId of its retentions and transfers. Children are
                                // removed before their parents.
                                DataRow[] result4 = data.Tables["ComplementosPagosPago"].Select(string.Format("{0} = {1}", "OperacionId", NumDoc));
                                if (result4 != null)
                                {
                                    if (result4.Length > 0)
                                    {
                                        foreach (DataRow row4 in result4)
                                        {
                                            DataRow[] result5 = data.Tables["ComplementosPagosDoctoRelacionado"].Select($"OperacionId = {row4["NUM_DOC"].ToString()}");
                                            if (result5 != null)
                                            {
                                                if (result5.Length > 0)
                                                {
                                                    foreach (DataRow row5 in result5)
                                                    {
                                                        data.Tables["ComplementosPagosDoctoRelacionado"].Rows.Remove(row5);
                                                    }
                                                }
                                            }

                                            DataRow[] result6 = data.Tables["ComplementosPagosImpuestos"].Select($"OperacionId = {row4["NUM_DOC"].ToString()}");
                                            if (result6 != null)
                                            {
                                                if (result6.Length > 0)
                                                {
                                                    foreach (DataRow row6 in result6)
                                                    {
                                                        DataRow[] result7 = data.Tables["ComplementosPagosRetencion"].Select($"OperacionId = {row6["NUM_DOC"].ToString()}");
                                                        if (result7 != null)
                                                        {
                                                            if (result7.Length > 0)
                                                            {
                                                                foreach (DataRow row7 in result7)
                                                                {
                                                                    data.Tables["ComplementosPagosRetencion"].Rows.Remove(row7);
                                                                }
                                                            }
                                                        }

                                                        DataRow[] result8 = data.Tables["ComplementosPagosTraslado"].Select($"OperacionId = {row6["NUM_DOC"].ToString()}");
                                                        if (result8 != null)
                                                        {
                                                            if (result8.Length > 0)
                                                            {
                                                                foreach (DataRow row8 in result8)
                                                                {
                                                                    data.Tables["ComplementosPagosTraslado"].Rows.Remove(row8);
                                                                }
                                                            }
                                                        }
                                                        data.Tables["ComplementosPagosImpuestos"].Rows.Remove(row6);
                                                    }
                                                }
                                            }


                                            data.Tables["ComplementosPagosPago"].Rows.Remove(row4);
                                        }
                                    }

                                    // With LevelOfRemove at 10 the ternary yields 9, so the inner
                                    // call clears levels 1 to 9 for this gMaestra row with remove
                                    // true and cannot enter the 10 or 11 branches again. Select
                                    // never returns null, so this call runs for every NumDoc. It
                                    // needs a gComprobanteENC row for that NumDoc; without one,
                                    // result3[0] throws and the catch rethrows the message.
                                    RemoveRowTablesBulk(NumDoc, Convert.ToInt32(result3[0]["NUM_DOC"]),
                                        LevelOfRemove == 11 || LevelOfRemove == 10 ? 9 : LevelOfRemove - 1, true);
                                }
                            }
                        }
                    }
                }

                if (LevelOfRemove == 11)
                {
                    // This is the same lookup as level 10: by UUID when one was read, otherwise by
                    // NUM_DOC.
                    DataRow[] result = data.Tables["gMaestra"].Select(string.IsNullOrEmpty(UUID) ? $"NUM_DOC = {IdgMaestra}" : $"UUID like '%{UUID}%'");
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                DataRow[] result2 = data.Tables["gComprobanteENC"].Select(string.Format("{0} = {1}", "IdgMaestra", row["NUM_DOC"]));
                                // This stays 0 when the gMaestra row has no header. gRecibos is
                                // then searched with ComprobanteId = 0, and the recursive call
                                // receives header id 0.
                                int IdComprobanteENC = 0;
                                if (result2 != null)
                                {
                                    if (result2.Length > 0)
                                    {
                                        IdComprobanteENC = Convert.ToInt32(result2[0]["NUM_DOC"]);
                                    }
                                }

                                // Receipt rows link to the header NUM_DOC through ComprobanteId.
                                DataRow[] result3 = data.Tables["gRecibos"].Select(string.Format("{0} = {1}", "ComprobanteId", IdComprobanteENC));
                                if (result3 != null)
                                {
                                    if (result3.Length > 0)
                                    {
                                        foreach (DataRow row3 in result3)
                                        {
                                            data.Tables["gRecibos"].Rows.Remove(row3);
                                        }
                                    }
                                }

                                // This again passes level 9 with remove true, so each matched
                                // gMaestra row loses its gMaestra, header, detail and complement
                                // rows. The result array is a snapshot, so removing gMaestra rows
                                // inside the call does not disturb this loop.
                                RemoveRowTablesBulk(Convert.ToInt32(row["NUM_DOC"]), IdComprobanteENC,
                                    LevelOfRemove == 11 ? 9 : LevelOfRemove - 1, true);

                            }
                        }
                    }
                }

                if (LevelOfRemove >= 12)
                {
                    // Load_gMaestra_33All never sets level 12, so these third-party rows are
                    // removed from level 13 upward.
                    DataRow[] result = data.Tables["ACuentaTerceros"].Select(string.Format("{0} = {1}", "gMaestraID", IdgMaestra));
                    
                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["ACuentaTerceros"].Rows.Remove(row);

                            }
                        }
                    }
                }

                if (LevelOfRemove >= 13)
                {
                    // The three local-tax tables are each matched on IdgMaestra, the gMaestra id.
                    DataRow[] result = data.Tables["ImpuestosLocales"].Select(string.Format("{0} = {1}", "IdgMaestra", IdgMaestra));

                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["ImpuestosLocales"].Rows.Remove(row);
                            }
                        }
                    }

                    result = data.Tables["ImpuestosRetencionesLocales"].Select(string.Format("{0} = {1}", "IdgMaestra", IdgMaestra));

                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["ImpuestosRetencionesLocales"].Rows.Remove(row);
                            }
                        }
                    }

                    result = data.Tables["ImpuestosTrasladosLocales"].Select(string.Format("{0} = {1}", "IdgMaestra", IdgMaestra));

                    if (result != null)
                    {
                        if (result.Length > 0)
                        {
                            foreach (DataRow row in result)
                            {
                                data.Tables["ImpuestosTrasladosLocales"].Rows.Remove(row);
                            }
                        }
                    }
                }
            }
            catch (Exception exProc)
            {
                // Rows already removed before a failure stay removed, because nothing is restored.
                // The message is rethrown with a trailing space.
                throw new Exception(exProc.Message + " ");
            }
        }

        /// <summary>
        /// Stores the first non-blank numOrden element's text as one AddendaNumOrden row tagged
        /// with the invoice UUID. This method has no catch around the row building, so an error
        /// there reaches Load_gMaestra_33All and its rollback.
        /// </summary>
        private void Load_Addenda_32_33_40(string xmlContent, int IdMaestra)
        {
            string numOrden = string.Empty;

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // A parse failure is ignored and leaves the document without a root element.
                xmlDoc.LoadXml(xmlContent);
            }
            catch (Exception) { }

            // DocumentElement is null when the text did not parse, and then no row is added.
            if (xmlDoc != null && xmlDoc.DocumentElement != null)
            {
                // GetElementsByTagName matches the qualified name, so only unprefixed numOrden
                // elements count. The loop stops at the first non-blank text; if all are blank,
                // numOrden ends blank and no row is added.
                foreach (XmlNode node in xmlDoc.GetElementsByTagName("numOrden"))
                {
                    numOrden = node.InnerText;
                    if (!string.IsNullOrWhiteSpace(numOrden))
                    {
                        break;
                    }
                }

                if (!string.IsNullOrWhiteSpace(numOrden))
                {
                    int rowIndex = data.Tables["AddendaNumOrden"].Rows.Count;

                    DataRow dr = data.Tables["AddendaNumOrden"].NewRow();
                    dr["CVE_ENC"] = rowIndex + 1;
                    dr["CVE_BLOQ"] = DBNull.Value;
                    dr["NUM_DOC"] = rowIndex + 1;
                    dr["FHA_ALTA"] = DateTime.Now;
                    dr["FHA_CAMBIO"] = DBNull.Value;
                    dr["USUARIO"] = LoaderSettings.User;
                    dr["ULTIMOUSR"] = DBNull.Value;
                    dr["ACTUALIZADO"] = DBNull.Value;
                    dr["NUMDOCPADRE"] = 0;
                    dr["BLQPADRE"] = 0;
                    dr["CONT_ENC"] = 1;
                    dr["numOrden"] = numOrden;
                    // The UUID comes from the gMaestra row at position IdMaestra - 1. For example,
                    // IdMaestra 3 reads Rows[2].
                    dr["UUID"] = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();

                    dr.Table.Rows.Add(dr);
                }
            }
        }
        /// <summary>
        /// Adds one ValesDeDespensaENC row per voucher complement node and one ValesDeDespensaDET
        /// row per concept in the first Conceptos element. Errors other than XML parse errors are
        /// rethrown with the method name prefixed.
        /// </summary>
        private void Load_ValesDeDespensa_32_33_40(string xmlContent, int IdMaestra)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(xmlContent);
            }
            catch (Exception) { }

            try
            {
                // The qualified-name match means the complement must use exactly this prefix. A
                // document that failed to parse yields no nodes.
                foreach (XmlNode node in xmlDoc.GetElementsByTagName("valesdedespensa:ValesDeDespensa"))
                {
                    // NUM_DOC is the row count plus one; CVE_ENC is left unset on these header
                    // rows.
                    int NUM_DOC = data.Tables["ValesDeDespensaENC"].Rows.Count + 1;

                    DataRow dr = data.Tables["ValesDeDespensaENC"].NewRow();
                    dr["CVE_BLOQ"] = DBNull.Value;
                    dr["NUM_DOC"] = NUM_DOC;
                    dr["FHA_ALTA"] = DateTime.Now;
                    dr["FHA_CAMBIO"] = DBNull.Value;
                    dr["USUARIO"] = LoaderSettings.User;
                    dr["ULTIMOUSR"] = DBNull.Value;
                    dr["ACTUALIZADO"] = DBNull.Value;
                    dr["NUMDOCPADRE"] = 0;
                    dr["BLQPADRE"] = 0;
                    dr["CONT_ENC"] = 1;

                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        // Attribute names are lowered before matching, so their case does not
                        // matter, and attributes not listed are ignored.
                        switch (attribute.Name.ToLower())
                        {
                            case "version":
                                dr["version"] = Convert.ToDouble(attribute.Value);
                                break;
                            case "tipooperacion":
                                dr["tipoOperacion"] = attribute.Value;
                                break;
                            case "registropatronal":
                                dr["registroPatronal"] = attribute.Value;
                                break;
                            case "numerodecuenta":
                                dr["numeroDeCuenta"] = attribute.Value;
                                break;
                            case "total":
                                dr["total"] = Convert.ToDouble(attribute.Value);
                                // The UUID is set only in the total case. A header without a total
                                // attribute keeps no UUID, and the level-7 rollback cannot find it
                                // by UUID.
                                dr["UUID"] = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();
                                break;
                        }
                    }

                    dr.Table.Rows.Add(dr);
                }

                var detalleConceptos = xmlDoc.GetElementsByTagName("valesdedespensa:Conceptos");
                if (detalleConceptos != null && detalleConceptos.Count > 0)
                {
                    // Only the first Conceptos element is read, and concepts are searched for only
                    // inside it.
                    XmlElement detConceptos = (XmlElement)detalleConceptos[0];
                    foreach (XmlNode nodeConcepto in detConceptos.GetElementsByTagName("valesdedespensa:Concepto"))
                    {
                        int rowIndex = data.Tables["ValesDeDespensaDET"].Rows.Count;
                        int rowIndexEnc = data.Tables["ValesDeDespensaENC"].Rows.Count;

                        DataRow dr = data.Tables["ValesDeDespensaDET"].NewRow();
                        dr["CVE_BLOQ"] = DBNull.Value;
                        dr["CVE_ENC"] = rowIndex + 1;
                        // Each concept is linked to the last row in ValesDeDespensaENC, which is
                        // the header added above when the document has one. The level-7 rollback
                        // finds details through this shared NUM_DOC.
                        dr["NUM_DOC"] = data.Tables["ValesDeDespensaENC"].Rows[rowIndexEnc - 1]["NUM_DOC"];
                        dr["FHA_ALTA"] = DateTime.Now;
                        dr["FHA_CAMBIO"] = DBNull.Value;
                        dr["ACTUALIZADO"] = DBNull.Value;
                        dr["USUARIO"] = LoaderSettings.User;
                        dr["CONT_ENC"] = 1;

                        foreach (XmlAttribute attribute in nodeConcepto.Attributes)
                        {
                            switch (attribute.Name.ToLower())
                            {
                                case "identificador":
                                    dr["identificador"] = attribute.Value;
                                    break;
                                case "fecha":
                                    // A date equal to the minimum DateTime text is stored as
                                    // DBNull; any other value goes through Convert.ToDateTime.
                                    if (attribute.Value != "0001-01-01T00:00:00")
                                    {
                                        dr["fecha"] = Convert.ToDateTime(attribute.Value);
                                    }
                                    else
                                    {
                                        dr["fecha"] = DBNull.Value;
                                    }
                                    break;
                                case "rfc":
                                    dr["rfc"] = attribute.Value;
                                    break;
                                case "curp":
                                    dr["curp"] = attribute.Value;
                                    break;
                                case "nombre":
                                    dr["nombre"] = attribute.Value;
                                    break;
                                case "numseguridadsocial":
                                    dr["numSeguridadSocial"] = attribute.Value;
                                    break;
                                case "importe":
                                    dr["importe"] = Convert.ToDouble(attribute.Value);
                                    break;
                            }
                        }
                        dr.Table.Rows.Add(dr);
                    }
                }

            }
            catch (Exception ex)
            {
                // The original exception is replaced by a new one that carries only its message,
                // with the method name prefixed.
                throw new Exception("Load_ValesDeDespensa_32__33_40: " + ex.Message);
            }

        }

        /// <summary>
        /// Adds one EstadoDeCuentaCombustible row per fuel statement node and copies the invoice
        /// UUID from the gMaestra row at position IdMaestra - 1.
        /// </summary>
        private void Load_EstadoDeCuentaCombustible_33_40(string xmlContent, int IdMaestra)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(xmlContent);
            }
            catch (Exception) { }

            // The empty catch below swallows every error, so a failure here never reaches
            // Load_gMaestra_33All, and LevelOfDeletion still moves on to 9. Rows added for earlier
            // nodes stay. The failing node's row is not added, since Rows.Add runs last.
            try
            {
                XmlNodeList EstadoDeCuentaCombustible = null;
                EstadoDeCuentaCombustible = xmlDoc.GetElementsByTagName("ecc12:EstadoDeCuentaCombustible");

                if (EstadoDeCuentaCombustible.Count == 0)
                {
                    // The ecc11 prefix is tried only when no ecc12 node exists, so a document is
                    // read under one prefix only.
                    EstadoDeCuentaCombustible = xmlDoc.GetElementsByTagName("ecc11:EstadoDeCuentaCombustible");
                }

                foreach (XmlNode node in EstadoDeCuentaCombustible)
                {
                    int rowIndex = data.Tables["EstadoDeCuentaCombustible"].Rows.Count;

                    DataRow dr2 = data.Tables["EstadoDeCuentaCombustible"].NewRow();
                    dr2["CVE_ENC"] = rowIndex + 1;
                    dr2["CVE_BLOQ"] = DBNull.Value;
                    dr2["NUM_DOC"] = rowIndex + 1;
                    dr2["FHA_ALTA"] = DateTime.Now;
                    dr2["FHA_CAMBIO"] = DBNull.Value;
                    dr2["USUARIO"] = LoaderSettings.User;
                    dr2["ULTIMOUSR"] = DBNull.Value;
                    dr2["ACTUALIZADO"] = DBNull.Value;
                    dr2["NUMDOCPADRE"] = 0;
                    dr2["BLQPADRE"] = 0;
                    dr2["CONT_ENC"] = 1;

                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        switch (attribute.Name.ToLower())
                        {
                            case "tipooperacion":
                                dr2["TipoOperacion"] = attribute.Value;
                                break;
                            case "numerodecuenta":
                                dr2["NumeroDeCuenta"] = attribute.Value;
                                break;
                            case "subtotal":
                                dr2["SubTotal"] = Convert.ToDouble(attribute.Value);
                                break;
                            case "total":
                                dr2["Total"] = Convert.ToDouble(attribute.Value);
                                // As with the vouchers, the UUID is written only when the node has
                                // a total attribute, and the level-9 rollback finds these rows by
                                // UUID.
                                dr2["UUID"] = data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString();
                                break;
                        }
                    }

                    dr2.Table.Rows.Add(dr2);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
