/*
 * Turns one payroll receipt into rows of the in-memory tables gMaestra, gComprobanteENC and
 * gRecibos. A receipt in version 3.2, 3.3 or 4.0 is first brought into the 3.2 entity shape; the
 * 3.3 and 4.0 converters at the end of the file copy the fields that shape uses. The payroll
 * version read from the parsed Ds then chooses the 1.1 or 1.2 book helper, which returns a list of
 * DataTables. The first table updates the master and header rows that already exist, and each
 * later table becomes a new document through InsertGenericDOC. Every row of every table is
 * appended to gRecibos.
 */
using CFDlibSerializer.Entities;
using CFDlibSerializer.Entities.Cfd32;
using Dapper;
using ReaderCFDI.Loaderv1;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Fills gRecibos for the master row IdMaestra and the header row IdComprobante. Both are
        /// 1-based: row 1 is Rows[0] in gMaestra and gComprobanteENC. Only the comprobante whose
        /// version matches the master row's Version is read; the other two arguments can be
        /// anything for that call. Ds is the parsed document and must hold a "Nomina" table with a
        /// Version column before anything is written. Every failure inside, such as a bad row index
        /// or an unparsable number or date, is caught and thrown again as a plain Exception that
        /// carries only the original message.
        /// </summary>
        private void Load_gRecibos_32_33_40(Comprobante Comprobante32, CFDlibSerializer.Entities.Cfd33.Comprobante Comprobante33, CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, int IdMaestra, int IdComprobante, DataSet Ds)
        {
            try
            {
                // Starts as an empty Comprobante. If the master row is payroll but its Version is
                // not "3.2", "3.3" or "4.0", this empty object is what the book helpers receive.
                var comprobanteNomina32 = new Comprobante();
                string Version = "";
                // Only master rows whose Origen is exactly "Recibos de Nómina" go on. Any other
                // origin returns before any table is touched.
                if (data.Tables["gMaestra"].Rows[IdMaestra - 1]["Origen"].ToString() == "Recibos de Nómina")
                {
                    if (data.Tables["gMaestra"].Rows[IdMaestra - 1]["Version"].ToString() == "3.2")
                    {
                        comprobanteNomina32 = Comprobante32;
                    }
                    if (data.Tables["gMaestra"].Rows[IdMaestra - 1]["Version"].ToString() == "3.3")
                    {
                        // 3.3 and 4.0 receipts are converted into the 3.2 shape because both book
                        // helpers take a 3.2 Comprobante.
                        comprobanteNomina32 = LoadComprobanteNomina33to32(Comprobante33);
                    }
                    if (data.Tables["gMaestra"].Rows[IdMaestra - 1]["Version"].ToString() == "4.0")
                    {
                        comprobanteNomina32 = LoadComprobanteNomina40to32(Comprobante40);
                    }
                }
                else
                {
                    return;
                }

                // These are local copies because InsertGenericDOC takes them by ref. Later
                // documents can therefore move them forward without changing the caller's
                // IdMaestra and IdComprobante.
                var idoperation = IdMaestra;
                var id = IdComprobante;
                // Stays empty when Ds has no usable Nomina data. The loop below is then skipped
                // and the method ends without writing anything.
                var dataset = new List<DataTable>();

                //Nomina Version 1.1 and 1.2
                if (Ds != null &&  Ds.Tables.Contains("Nomina") && Ds.Tables["Nomina"].Rows.Count > 0 && Ds.Tables["Nomina"].Columns.Contains("Version"))
                {
                    // Only the exact text "1.2" chooses the 1.2 helper. Any other value, such as
                    // "1.1" or an empty string, goes to the 1.1 helper.
                    if (Ds.Tables["Nomina"].Rows[0]["Version"].ToString() == "1.2")
                    {
                        Version = "1.2";
                        // Both helpers get the master row's UUID as stored, dashes included. They
                        // return one DataTable per document to be loaded.
                        dataset = GetNomina12BookDataSet_List(comprobanteNomina32, data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString());
                    }
                    else
                    {
                        Version = "1.1";
                        dataset = GetNominaBookDataSet_List(comprobanteNomina32, data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString());
                    }

                }

                //Ds_Nomina
                if (dataset.Count > 0)
                {
                    int NumReceptores = 0;

                    int idx = 1;
                    // idx counts the tables from 1. Table 1 updates the existing master and header
                    // rows, and every later table gets a new document.
                    foreach (DataTable ds_nomina in dataset)
                    {
                        // These rows are found again by the original 1-based ids on every pass.
                        // They are not found by the ids that InsertGenericDOC may have moved
                        // forward.
                        DataRow row = data.Tables["gMaestra"].Rows[IdMaestra - 1];
                        DataRow rowenc = data.Tables["gComprobanteENC"].Rows[IdComprobante - 1];
                        // Header values for a document come from the first row of its table. A
                        // table with no rows throws here, and the catch at the end wraps that
                        // error.
                        string ClaveNomina = ds_nomina.Rows[0]["ClaveNomina"] != DBNull.Value ? ds_nomina.Rows[0]["ClaveNomina"].ToString() : string.Empty;
                        string TipoNomina = ds_nomina.Rows[0]["TipoNomina"] != DBNull.Value ? ds_nomina.Rows[0]["TipoNomina"].ToString() : string.Empty;

                        if (NumReceptores > 0)
                        {
                            // Runs only when NumReceptores is above zero. It then finds the master
                            // UUID without dashes inside ClaveNomina and appends the count right
                            // after it. For example, "...ABCD..." becomes "...ABCD2..." when the
                            // count is 2.
                            ClaveNomina = ClaveNomina.Replace(data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString().Replace("-", ""), string.Format("{0}{1}", data.Tables["gMaestra"].Rows[IdMaestra - 1]["UUID"].ToString().Replace("-", ""), NumReceptores.ToString()));
                        }

                        // Only the stored value is reformatted. "H" gives the hour in 24-hour form
                        // with no leading zero, so 09:05:07 is written as "9:05:07". A value that
                        // Convert.ToDateTime cannot parse throws.
                        string FechaPago = ds_nomina.Rows[0]["FechaPago"] != DBNull.Value ? Convert.ToDateTime(ds_nomina.Rows[0]["FechaPago"]).ToString("yyyy-MM-dd H:mm:ss") : string.Empty;
                        string PeriodicidadPago = ds_nomina.Rows[0]["PeriodicidadPago"] != DBNull.Value ? ds_nomina.Rows[0]["PeriodicidadPago"].ToString() : string.Empty;
                        double Total = ds_nomina.Rows[0]["Total"] != DBNull.Value ? Convert.ToDouble(ds_nomina.Rows[0]["Total"].ToString()) : 0;
                        double Subtotal = ds_nomina.Rows[0]["Subtotal"] != DBNull.Value ? Convert.ToDouble(ds_nomina.Rows[0]["Subtotal"].ToString()) : 0;
                        // Descuento is the gap between subtotal and total. For example, a subtotal
                        // of 12000 and a total of 10500 give a Descuento of 1500. If the total is
                        // larger, the result is negative.
                        double Descuento = Subtotal - Total;
                        if (idx == 1)
                        {
                            // The first table writes its totals, payroll key, type, periodicity
                            // and payment date onto the master row that already exists, instead of
                            // creating a new one.
                            row["Subtotal"] = Subtotal;
                            row["Total"] = Total;
                            row["Descuento"] = Descuento;
                            row["ClaveNomina"] = ClaveNomina;
                            row["TipoNomina"] = TipoNomina;
                            row["PeriodicidadPago"] = PeriodicidadPago;
                            row["FechaPago"] = FechaPago;
                            // AcceptChanges marks the edited rows as Unchanged. Any later step
                            // that looks at RowState will not see these edits as modifications.
                            data.Tables["gMaestra"].AcceptChanges();

                            rowenc["Subtotal"] = Subtotal;
                            rowenc["Total"] = Total;
                            data.Tables["gComprobanteENC"].AcceptChanges();
                        }
                        else
                        {
                            // Later documents share the master UUID and add a suffix equal to idx
                            // - 1. The second table gets "UUID-1" and the third gets "UUID-2", so
                            // the shown ids stay apart.
                            var UUIDShow = string.Format("{0}-{1}", row["UUID"].ToString(), idx - 1);
                            // idoperation and id are passed by ref. The values this call leaves in
                            // them become the IdOperation and ComprobanteId of the gRecibos rows
                            // added just below. They also carry over into the next call.
                            InsertGenericDOC(ref idoperation, ref id, row["UUID"].ToString(), UUIDShow, true, Subtotal, Total, Descuento, ClaveNomina,TipoNomina, false, DateTime.MinValue, 0, "", PeriodicidadPago, FechaPago);
                        }

                        //Nomina Receptor
                        foreach (DataRow dr_nomina in ds_nomina.Rows)
                        {
                            // The new key is the current row count plus one. For example, with 4
                            // rows already there, CVE_ENC and NUM_DOC become 5. The keys stay
                            // unique only as long as rows are appended and never removed.
                            var local_id = data.Tables["gRecibos"].Rows.Count;
                            DataRow row_nomina = data.Tables["gRecibos"].NewRow();
                            row_nomina["CVE_ENC"] = local_id + 1;
                            row_nomina["NUM_DOC"] = local_id + 1;
                            // FHA_ALTA records the local clock time at load, in the same
                            // "yyyy-MM-dd H:mm:ss" text form as FechaPago.
                            row_nomina["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            row_nomina["USUARIO"] = LoaderSettings.User;
                            row_nomina["NUMDOCPADRE"] = 0;
                            row_nomina["BLQPADRE"] = 0;
                            row_nomina["CONT_ENC"] = 1;
                            // Every row of one table gets the ClaveNomina taken from that table's
                            // first row, after the suffix rewrite above. The row's own value is
                            // not used.
                            row_nomina["ClaveNomina"] = ClaveNomina;
                            // For the first table, id is still IdComprobante. For later tables, it
                            // is whatever InsertGenericDOC set.
                            row_nomina["ComprobanteId"] = id;
                            // Each field is copied only when the source table has that column;
                            // otherwise it is set to DBNull. This lets the different column sets
                            // of the 1.1 and 1.2 tables share one copy routine. The target
                            // gRecibos must define every column named here, or the indexer throws.
                            row_nomina["TipoNomina"] = (dr_nomina.Table.Columns.Contains("TipoNomina")) ? dr_nomina["TipoNomina"] : DBNull.Value;
                            row_nomina["EmisorCurp"] = (dr_nomina.Table.Columns.Contains("EmisorCurp")) ? dr_nomina["EmisorCurp"] : DBNull.Value;
                            row_nomina["Sindicalizado"] = (dr_nomina.Table.Columns.Contains("Sindicalizado")) ? dr_nomina["Sindicalizado"] : DBNull.Value;
                            row_nomina["ClaveEntFed"] = (dr_nomina.Table.Columns.Contains("ClaveEntFed")) ? dr_nomina["ClaveEntFed"] : DBNull.Value;
                            row_nomina["SubRFCLabora"] = (dr_nomina.Table.Columns.Contains("SubRFCLabora")) ? dr_nomina["SubRFCLabora"] : DBNull.Value;
                            row_nomina["TipoOtroPago"] = (dr_nomina.Table.Columns.Contains("TipoOtroPago")) ? dr_nomina["TipoOtroPago"] : DBNull.Value;
                            row_nomina["OtroPagoClave"] = (dr_nomina.Table.Columns.Contains("OtroPagoClave")) ? dr_nomina["OtroPagoClave"] : DBNull.Value;
                            row_nomina["Version"] = (dr_nomina.Table.Columns.Contains("Version")) ? dr_nomina["Version"] : DBNull.Value;
                            row_nomina["Series_Folios"] = (dr_nomina.Table.Columns.Contains("Series_Folios")) ? dr_nomina["Series_Folios"] : DBNull.Value;
                            row_nomina["ConceptoPago"] = (dr_nomina.Table.Columns.Contains("ConceptoPago")) ? dr_nomina["ConceptoPago"] : DBNull.Value;
                            row_nomina["FormaPago"] = (dr_nomina.Table.Columns.Contains("FormaPago")) ? dr_nomina["FormaPago"] : DBNull.Value;
                            row_nomina["CondicionesDePago"] = (dr_nomina.Table.Columns.Contains("CondicionesDePago")) ? dr_nomina["CondicionesDePago"] : DBNull.Value;
                            row_nomina["MetodoPago"] = (dr_nomina.Table.Columns.Contains("MetodoPago")) ? dr_nomina["MetodoPago"] : DBNull.Value;
                            row_nomina["ErrorMessage"] = (dr_nomina.Table.Columns.Contains("ErrorMessage")) ? dr_nomina["ErrorMessage"] : DBNull.Value;
                            row_nomina["NoInterior"] = (dr_nomina.Table.Columns.Contains("NoInterior")) ? dr_nomina["NoInterior"] : DBNull.Value;
                            // IdOperation comes from the possibly moved idoperation, not from the
                            // source row.
                            row_nomina["IdOperation"] = idoperation;
                            row_nomina["Folio"] = (dr_nomina.Table.Columns.Contains("Folio")) ? dr_nomina["Folio"] : DBNull.Value;
                            row_nomina["TipoRegimen"] = (dr_nomina.Table.Columns.Contains("TipoRegimen")) ? dr_nomina["TipoRegimen"] : DBNull.Value;
                            row_nomina["TipoPercepcion_Deduccion"] = (dr_nomina.Table.Columns.Contains("TipoPercepcion_Deduccion")) ? dr_nomina["TipoPercepcion_Deduccion"] : DBNull.Value;
                            row_nomina["TipoMovimiento"] = (dr_nomina.Table.Columns.Contains("TipoMovimiento")) ? dr_nomina["TipoMovimiento"] : DBNull.Value;
                            row_nomina["TipoJornada"] = (dr_nomina.Table.Columns.Contains("TipoJornada")) ? dr_nomina["TipoJornada"] : DBNull.Value;
                            row_nomina["TipoHorasExtra"] = (dr_nomina.Table.Columns.Contains("TipoHorasExtra")) ? dr_nomina["TipoHorasExtra"] : DBNull.Value;
                            row_nomina["TipoContrato"] = (dr_nomina.Table.Columns.Contains("TipoContrato")) ? dr_nomina["TipoContrato"] : DBNull.Value;
                            row_nomina["Sucursal"] = (dr_nomina.Table.Columns.Contains("Sucursal")) ? dr_nomina["Sucursal"] : DBNull.Value;
                            row_nomina["Serie"] = (dr_nomina.Table.Columns.Contains("Serie")) ? dr_nomina["Serie"] : DBNull.Value;
                            row_nomina["RiesgoPuesto"] = (dr_nomina.Table.Columns.Contains("RiesgoPuesto")) ? dr_nomina["RiesgoPuesto"] : DBNull.Value;
                            row_nomina["RFC"] = (dr_nomina.Table.Columns.Contains("RFC")) ? dr_nomina["RFC"] : DBNull.Value;
                            row_nomina["RegistroPatronal"] = (dr_nomina.Table.Columns.Contains("RegistroPatronal")) ? dr_nomina["RegistroPatronal"] : DBNull.Value;
                            row_nomina["RfcPatronOrigen"] = (dr_nomina.Table.Columns.Contains("RfcPatronOrigen")) ? dr_nomina["RfcPatronOrigen"] : DBNull.Value;
                            row_nomina["Referencia"] = (dr_nomina.Table.Columns.Contains("Referencia")) ? dr_nomina["Referencia"] : DBNull.Value;
                            row_nomina["RazonSocial"] = (dr_nomina.Table.Columns.Contains("RazonSocial")) ? dr_nomina["RazonSocial"] : DBNull.Value;
                            row_nomina["Puesto"] = (dr_nomina.Table.Columns.Contains("Puesto")) ? dr_nomina["Puesto"] : DBNull.Value;
                            row_nomina["PeriodicidadPago"] = (dr_nomina.Table.Columns.Contains("PeriodicidadPago")) ? dr_nomina["PeriodicidadPago"] : DBNull.Value;
                            row_nomina["Pais"] = (dr_nomina.Table.Columns.Contains("Pais")) ? dr_nomina["Pais"] : DBNull.Value;
                            row_nomina["NumSeguridadSocial"] = (dr_nomina.Table.Columns.Contains("NumSeguridadSocial")) ? dr_nomina["NumSeguridadSocial"] : DBNull.Value;
                            row_nomina["NumEmpleado"] = (dr_nomina.Table.Columns.Contains("NumEmpleado")) ? dr_nomina["NumEmpleado"] : DBNull.Value;
                            row_nomina["NoExterior"] = (dr_nomina.Table.Columns.Contains("NoExterior")) ? dr_nomina["NoExterior"] : DBNull.Value;
                            row_nomina["NoControl"] = (dr_nomina.Table.Columns.Contains("NoControl")) ? dr_nomina["NoControl"] : DBNull.Value;
                            row_nomina["Municipio"] = (dr_nomina.Table.Columns.Contains("Municipio")) ? dr_nomina["Municipio"] : DBNull.Value;
                            row_nomina["Moneda"] = (dr_nomina.Table.Columns.Contains("Moneda")) ? dr_nomina["Moneda"] : DBNull.Value;
                            row_nomina["Localidad"] = (dr_nomina.Table.Columns.Contains("Localidad")) ? dr_nomina["Localidad"] : DBNull.Value;
                            row_nomina["Estado"] = (dr_nomina.Table.Columns.Contains("Estado")) ? dr_nomina["Estado"] : DBNull.Value;
                            row_nomina["Email"] = (dr_nomina.Table.Columns.Contains("Email")) ? dr_nomina["Email"] : DBNull.Value;
                            row_nomina["Departamento"] = (dr_nomina.Table.Columns.Contains("Departamento")) ? dr_nomina["Departamento"] : DBNull.Value;
                            row_nomina["CURP"] = (dr_nomina.Table.Columns.Contains("CURP")) ? dr_nomina["CURP"] : DBNull.Value;
                            row_nomina["Concepto"] = (dr_nomina.Table.Columns.Contains("Concepto")) ? dr_nomina["Concepto"] : DBNull.Value;
                            row_nomina["Colonia"] = (dr_nomina.Table.Columns.Contains("Colonia")) ? dr_nomina["Colonia"] : DBNull.Value;
                            row_nomina["CodigoPostal"] = (dr_nomina.Table.Columns.Contains("CodigoPostal")) ? dr_nomina["CodigoPostal"] : DBNull.Value;
                            row_nomina["Clave"] = (dr_nomina.Table.Columns.Contains("Clave")) ? dr_nomina["Clave"] : DBNull.Value;
                            row_nomina["CLABE"] = (dr_nomina.Table.Columns.Contains("CLABE")) ? dr_nomina["CLABE"] : DBNull.Value;
                            row_nomina["Calle"] = (dr_nomina.Table.Columns.Contains("Calle")) ? dr_nomina["Calle"] : DBNull.Value;
                            row_nomina["Banco"] = (dr_nomina.Table.Columns.Contains("Banco")) ? dr_nomina["Banco"] : DBNull.Value;
                            row_nomina["CuentaBancaria"] = (dr_nomina.Table.Columns.Contains("CuentaBancaria")) ? dr_nomina["CuentaBancaria"] : DBNull.Value;
                            row_nomina["Antiguedad"] = (dr_nomina.Table.Columns.Contains("Antiguedad")) ? dr_nomina["Antiguedad"] : DBNull.Value;
                            row_nomina["OrigenRecurso"] = (dr_nomina.Table.Columns.Contains("OrigenRecurso")) ? dr_nomina["OrigenRecurso"] : DBNull.Value;
                            row_nomina["OtroPagoConcepto"] = (dr_nomina.Table.Columns.Contains("OtroPagoConcepto")) ? dr_nomina["OtroPagoConcepto"] : DBNull.Value;
                            row_nomina["FechaPago"] = (dr_nomina.Table.Columns.Contains("FechaPago")) ? dr_nomina["FechaPago"] : DBNull.Value;
                            row_nomina["FechaInicioRelLaboral"] = (dr_nomina.Table.Columns.Contains("FechaInicioRelLaboral")) ? dr_nomina["FechaInicioRelLaboral"] : DBNull.Value;
                            // When a start date is present, it is rewritten as text in the same
                            // "yyyy-MM-dd H:mm:ss" form. A value that is present but cannot be
                            // parsed throws.
                            if (row_nomina["FechaInicioRelLaboral"] != DBNull.Value)
                            {
                                row_nomina["FechaInicioRelLaboral"] = Convert.ToDateTime(dr_nomina["FechaInicioRelLaboral"]).ToString("yyyy-MM-dd H:mm:ss");
                            }
                            // Unlike FechaInicioRelLaboral, the pay period dates are copied as
                            // they are, without reformatting.
                            row_nomina["FechaInicialPago"] = (dr_nomina.Table.Columns.Contains("FechaInicialPago")) ? dr_nomina["FechaInicialPago"] : DBNull.Value;
                            row_nomina["FechaFinalPago"] = (dr_nomina.Table.Columns.Contains("FechaFinalPago")) ? dr_nomina["FechaFinalPago"] : DBNull.Value;
                            row_nomina["IsInGuardata"] = (dr_nomina.Table.Columns.Contains("IsInGuardata")) ? dr_nomina["IsInGuardata"] : DBNull.Value;
                            row_nomina["IsCanceled"] = (dr_nomina.Table.Columns.Contains("IsCanceled")) ? dr_nomina["IsCanceled"] : DBNull.Value;
                            row_nomina["IdBitacora"] = (dr_nomina.Table.Columns.Contains("IdBitacora")) ? dr_nomina["IdBitacora"] : DBNull.Value;
                            row_nomina["Procesado"] = (dr_nomina.Table.Columns.Contains("Procesado")) ? dr_nomina["Procesado"] : DBNull.Value;
                            row_nomina["Total"] = (dr_nomina.Table.Columns.Contains("Total")) ? dr_nomina["Total"] : DBNull.Value;
                            row_nomina["TipoIncapacidad"] = (dr_nomina.Table.Columns.Contains("TipoIncapacidad")) ? dr_nomina["TipoIncapacidad"] : DBNull.Value;
                            row_nomina["TipodeCambio"] = (dr_nomina.Table.Columns.Contains("TipodeCambio")) ? dr_nomina["TipodeCambio"] : DBNull.Value;
                            row_nomina["Subtotal"] = (dr_nomina.Table.Columns.Contains("Subtotal")) ? dr_nomina["Subtotal"] : DBNull.Value;
                            row_nomina["SalarioDiarioIntegrado"] = (dr_nomina.Table.Columns.Contains("SalarioDiarioIntegrado")) ? dr_nomina["SalarioDiarioIntegrado"] : DBNull.Value;
                            row_nomina["SalarioBaseCotApor"] = (dr_nomina.Table.Columns.Contains("SalarioBaseCotApor")) ? dr_nomina["SalarioBaseCotApor"] : DBNull.Value;
                            row_nomina["NumDiasPagados"] = (dr_nomina.Table.Columns.Contains("NumDiasPagados")) ? dr_nomina["NumDiasPagados"] : DBNull.Value;
                            row_nomina["IVAImporte"] = (dr_nomina.Table.Columns.Contains("IVAImporte")) ? dr_nomina["IVAImporte"] : DBNull.Value;
                            row_nomina["ImportePagadoHorasExtra"] = (dr_nomina.Table.Columns.Contains("ImportePagadoHorasExtra")) ? dr_nomina["ImportePagadoHorasExtra"] : DBNull.Value;
                            row_nomina["ImporteGravado"] = (dr_nomina.Table.Columns.Contains("ImporteGravado")) ? dr_nomina["ImporteGravado"] : DBNull.Value;
                            row_nomina["ImporteExento"] = (dr_nomina.Table.Columns.Contains("ImporteExento")) ? dr_nomina["ImporteExento"] : DBNull.Value;
                            row_nomina["HorasExtra"] = (dr_nomina.Table.Columns.Contains("HorasExtra")) ? dr_nomina["HorasExtra"] : DBNull.Value;
                            row_nomina["DiasIncapacidad"] = (dr_nomina.Table.Columns.Contains("DiasIncapacidad")) ? dr_nomina["DiasIncapacidad"] : DBNull.Value;
                            row_nomina["DiasHorasExtra"] = (dr_nomina.Table.Columns.Contains("DiasHorasExtra")) ? dr_nomina["DiasHorasExtra"] : DBNull.Value;
                            row_nomina["DescuentoIncapacidad"] = (dr_nomina.Table.Columns.Contains("DescuentoIncapacidad")) ? dr_nomina["DescuentoIncapacidad"] : DBNull.Value;
                            row_nomina["MontoRecursoPropio"] = (dr_nomina.Table.Columns.Contains("MontoRecursoPropio")) ? dr_nomina["MontoRecursoPropio"] : DBNull.Value;
                            row_nomina["SubPorcentajeTiempo"] = (dr_nomina.Table.Columns.Contains("SubPorcentajeTiempo")) ? dr_nomina["SubPorcentajeTiempo"] : DBNull.Value;
                            row_nomina["AccionValorMercado"] = (dr_nomina.Table.Columns.Contains("AccionValorMercado")) ? dr_nomina["AccionValorMercado"] : DBNull.Value;
                            row_nomina["AccionPrecioAlOtorgarse"] = (dr_nomina.Table.Columns.Contains("AccionPrecioAlOtorgarse")) ? dr_nomina["AccionPrecioAlOtorgarse"] : DBNull.Value;
                            row_nomina["JubTotalPagado"] = (dr_nomina.Table.Columns.Contains("JubTotalPagado")) ? dr_nomina["JubTotalPagado"] : DBNull.Value;
                            row_nomina["JubTotalParcialidad"] = (dr_nomina.Table.Columns.Contains("JubTotalParcialidad")) ? dr_nomina["JubTotalParcialidad"] : DBNull.Value;
                            row_nomina["JubMontoDiario"] = (dr_nomina.Table.Columns.Contains("JubMontoDiario")) ? dr_nomina["JubMontoDiario"] : DBNull.Value;
                            row_nomina["JubIngresoAcumulable"] = (dr_nomina.Table.Columns.Contains("JubIngresoAcumulable")) ? dr_nomina["JubIngresoAcumulable"] : DBNull.Value;
                            row_nomina["JubIngresoNoAcumulable"] = (dr_nomina.Table.Columns.Contains("JubIngresoNoAcumulable")) ? dr_nomina["JubIngresoNoAcumulable"] : DBNull.Value;
                            row_nomina["SepTotalPagado"] = (dr_nomina.Table.Columns.Contains("SepTotalPagado")) ? dr_nomina["SepTotalPagado"] : DBNull.Value;
                            row_nomina["SepNumAniosServicio"] = (dr_nomina.Table.Columns.Contains("SepNumAniosServicio")) ? dr_nomina["SepNumAniosServicio"] : DBNull.Value;
                            row_nomina["SepUltimoSueldoMensOrd"] = (dr_nomina.Table.Columns.Contains("SepUltimoSueldoMensOrd")) ? dr_nomina["SepUltimoSueldoMensOrd"] : DBNull.Value;
                            row_nomina["SepIngresoAcumulable"] = (dr_nomina.Table.Columns.Contains("SepIngresoAcumulable")) ? dr_nomina["SepIngresoAcumulable"] : DBNull.Value;
                            row_nomina["SepIngresoNoAcumulable"] = (dr_nomina.Table.Columns.Contains("SepIngresoNoAcumulable")) ? dr_nomina["SepIngresoNoAcumulable"] : DBNull.Value;
                            row_nomina["OtroPagoImporte"] = (dr_nomina.Table.Columns.Contains("OtroPagoImporte")) ? dr_nomina["OtroPagoImporte"] : DBNull.Value;
                            row_nomina["OtroPagoSubsidioCausado"] = (dr_nomina.Table.Columns.Contains("OtroPagoSubsidioCausado")) ? dr_nomina["OtroPagoSubsidioCausado"] : DBNull.Value;
                            row_nomina["CompensacionSaldoAFavor"] = (dr_nomina.Table.Columns.Contains("CompensacionSaldoAFavor")) ? dr_nomina["CompensacionSaldoAFavor"] : DBNull.Value;
                            row_nomina["CompensacionAnio"] = (dr_nomina.Table.Columns.Contains("CompensacionAnio")) ? dr_nomina["CompensacionAnio"] : DBNull.Value;
                            row_nomina["CompensacionRemanenteSalFav"] = (dr_nomina.Table.Columns.Contains("CompensacionRemanenteSalFav")) ? dr_nomina["CompensacionRemanenteSalFav"] : DBNull.Value;
                            row_nomina["DeduccionImporte"] = (dr_nomina.Table.Columns.Contains("DeduccionImporte")) ? dr_nomina["DeduccionImporte"] : DBNull.Value;
                            row_nomina["ImporteMonetario"] = (dr_nomina.Table.Columns.Contains("ImporteMonetario")) ? dr_nomina["ImporteMonetario"] : DBNull.Value;
                            // The new row stays in the Added state because no AcceptChanges
                            // follows, unlike the master and header edits above.
                            data.Tables["gRecibos"].Rows.Add(row_nomina);
                        }
                        // idx moves once per table, not once per row. All rows of one table
                        // therefore belong to the same document.
                        idx++;
                    }

                }

            }
            catch (Exception ex)
            {
                // A new Exception is thrown with only the message. The original exception's type
                // and stack trace are not kept in it.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Copies a 3.3 comprobante into a 3.2 Comprobante with the fields the payroll loader
        /// reads: complement, emisor, receptor, series, folio, currency, payment fields, totals and
        /// concepts. The receptor's address is filled with empty strings. The 3.3 ClaveUnidad goes
        /// into the 3.2 unidad. A null part, or an empty concept list, throws, and the error is
        /// wrapped with the method name as a prefix.
        /// </summary>
        private Comprobante LoadComprobanteNomina33to32(CFDlibSerializer.Entities.Cfd33.Comprobante Comprobante33)
        {

            try
            {
                // The complement content is passed as it is, so the payroll complement the book
                // helpers read is the same one carried by the 3.3 object.
                var comprobanteNomina32 = new Comprobante()
                {
                    Complemento = new ComprobanteComplemento
                    {
                        Any = Comprobante33.Complemento.Any
                    },
                    Emisor = new ComprobanteEmisor
                    {
                        rfc = Comprobante33.Emisor.Rfc,
                        nombre = Comprobante33.Emisor.Nombre
                    },
                    Receptor = new ComprobanteReceptor
                    {
                        rfc = Comprobante33.Receptor.Rfc,
                        nombre = Comprobante33.Receptor.Nombre,
                        Domicilio = new t_Ubicacion()
                        {
                            calle = "",
                            noExterior = "",
                            noInterior = "",
                            referencia = "",
                            colonia = "",
                            localidad = "",
                            municipio = "",
                            estado = "",
                            pais = "",
                            codigoPostal = ""
                        }
                    },
                    serie = Comprobante33.Serie,
                    folio = Comprobante33.Folio,
                    Moneda = Comprobante33.Moneda,
                    TipoCambio = Comprobante33.TipoCambio.ToString(),
                    metodoDePago = Comprobante33.MetodoPago,
                    condicionesDePago = Comprobante33.CondicionesDePago,
                    formaDePago = Comprobante33.FormaPago,
                    subTotal = Comprobante33.SubTotal,
                    total = Comprobante33.Total,
                    Conceptos = new List<ComprobanteConcepto>()
                };
                // The concepts are copied one for one and keep their order. Each concept's
                // ClaveUnidad becomes its 3.2 unidad.
                foreach (var concepto33 in Comprobante33.Conceptos)
                {
                    var concepto32 = new CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto
                    {
                        cantidad = concepto33.Cantidad,
                        descripcion = concepto33.Descripcion,
                        importe = concepto33.Importe,
                        noIdentificacion = concepto33.NoIdentificacion,
                        unidad = concepto33.ClaveUnidad,
                        valorUnitario = concepto33.ValorUnitario
                    };
                    comprobanteNomina32.Conceptos.Add(concepto32);
                }
                // This reads index 0 of both lists. With no concepts, it throws an
                // ArgumentOutOfRangeException, which the catch below wraps.
                comprobanteNomina32.Conceptos[0].descripcion = Comprobante33.Conceptos[0].Descripcion;
                return comprobanteNomina32;
            }
            catch (Exception ex)
            {
                // The prefix names the converter that failed, so it can be told apart from the 4.0
                // one in the message that reaches Load_gRecibos_32_33_40.
                throw new Exception("LoadComprobanteNomina33to32: " + ex.Message);
            }
        }
        /// <summary>
        /// Does the same mapping as the 3.3 converter, but from a 4.0 comprobante. The complement
        /// items are copied into a new list with ToList, and MetodoPago is turned into text.
        /// formaDePago is not assigned here. A null part, or an empty concept list, throws, and the
        /// error is wrapped with the method name as a prefix.
        /// </summary>
        private Comprobante LoadComprobanteNomina40to32(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40)
        {
            try
            {
                // ToList builds a new list from the 4.0 complement items. Changes to this list
                // afterward do not touch the 4.0 object's collection.
                var comprobanteNomina32 = new Comprobante()
                {
                    Complemento = new ComprobanteComplemento
                    {
                        Any = Comprobante40.Complemento.Any.ToList()
                    },
                    Emisor = new ComprobanteEmisor
                    {
                        rfc = Comprobante40.Emisor.Rfc,
                        nombre = Comprobante40.Emisor.Nombre
                    },
                    Receptor = new ComprobanteReceptor
                    {
                        rfc = Comprobante40.Receptor.Rfc,
                        nombre = Comprobante40.Receptor.Nombre,
                        Domicilio = new t_Ubicacion()
                        {
                            calle = "",
                            noExterior = "",
                            noInterior = "",
                            referencia = "",
                            colonia = "",
                            localidad = "",
                            municipio = "",
                            estado = "",
                            pais = "",
                            codigoPostal = ""
                        }
                    },
                    serie = Comprobante40.Serie,
                    folio = Comprobante40.Folio,
                    Moneda = Comprobante40.Moneda,
                    TipoCambio = Comprobante40.TipoCambio.ToString(),
                    metodoDePago = Comprobante40.MetodoPago.ToString(),
                    condicionesDePago = Comprobante40.CondicionesDePago,
                    subTotal = Comprobante40.SubTotal,
                    total = Comprobante40.Total,
                    Conceptos = new List<ComprobanteConcepto>()
                };
                // The concepts are copied in order, and ClaveUnidad is mapped into unidad, exactly
                // as in the 3.3 converter.
                foreach (var concepto40 in Comprobante40.Conceptos)
                {
                    var concepto32 = new CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto
                    {
                        cantidad = concepto40.Cantidad,
                        descripcion = concepto40.Descripcion,
                        importe = concepto40.Importe,
                        noIdentificacion = concepto40.NoIdentificacion,
                        unidad = concepto40.ClaveUnidad,
                        valorUnitario = concepto40.ValorUnitario
                    };
                    comprobanteNomina32.Conceptos.Add(concepto32);
                }
                // This reads index 0 of both lists. With no concepts, it throws, and the catch
                // below wraps the error with this method's name.
                comprobanteNomina32.Conceptos[0].descripcion = Comprobante40.Conceptos[0].Descripcion;
                return comprobanteNomina32;
            }
            catch (Exception ex)
            {
                // The method name is added as a prefix to the original message, so the caller can
                // see that the 4.0 conversion was the step that failed.
                throw new Exception("LoadComprobanteNomina40to32: " + ex.Message);
            }
        }

    }
}
