/*
 * Turns parsed CFDI data into payroll entities and import log rows for the loader.
 * CreateNomina12Object fills a NominaEntity from two sources. The top-level Nomina values,
 * Deducciones, Incapacidades and OtrosPagos come from tables of a DataSet. Emisor, Receptor and
 * Percepciones are read from the nomina12:Nomina element inside the Comprobante's Complemento.
 * Load_gBitacora appends one row each to the gBitacora and ResumeImport tables of the class's data
 * set, taking the document number and origin from the last gMaestra row. GetOrigen and its three
 * per-version wrappers label a voucher from its issuer and receiver RFCs, and the remaining
 * helpers build a payroll key, a voucher type word and a Spanish month name.
 */
using CFDlibSerializer.Entities.Cfd32;
using CFDlibSerializer.Entities.Cfd33;
using CFDlibSerializer.Entities.Cfd40;
using CFDlibSerializer.Entities.Nomina12;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Every scalar is read from row 0 of its table. A missing column leaves the entity's
        /// default value. A DBNull cell skips a numeric conversion, and for a text field it becomes
        /// an empty string, because DBNull.Value.ToString() returns "". Comprobante and its
        /// Complemento are required inputs, because the second pass reads Complemento.Any directly.
        /// </summary>
        CFDlibSerializer.Entities.Nomina12.NominaEntity CreateNomina12Object(DataSet Ds, CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante)
        {
            try
            {
                // trg is built before the checks, but it is only returned when the Nomina table
                // has rows. A null Ds, a missing Nomina table or an empty one makes the method
                // return null instead of an empty entity.
                CFDlibSerializer.Entities.Nomina12.NominaEntity trg = new CFDlibSerializer.Entities.Nomina12.NominaEntity();
                if (Ds != null && Ds.Tables.Contains("Nomina") && Ds.Tables["Nomina"].Rows.Count > 0)
                {
                    #region Datos principales del nodo Nomina

                    if (Ds.Tables["Nomina"].Columns.Contains("Version"))
                    {
                        trg.Version = Ds.Tables["Nomina"].Rows[0]["Version"].ToString();
                    }

                    if (Ds.Tables["Nomina"].Columns.Contains("TipoNomina"))
                    {
                        trg.TipoNomina = Ds.Tables["Nomina"].Rows[0]["TipoNomina"].ToString();
                    }

                    if (Ds.Tables["Nomina"].Columns.Contains("TotalPercepciones"))
                    {
                        // The DBNull check leaves TotalPercepciones at its default when the column
                        // exists but this row has no value. Text that is not numeric still makes
                        // Convert.ToDecimal throw, and that failure ends up in the outer catch.
                        if (Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"] != DBNull.Value)
                        {
                            trg.TotalPercepciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"].ToString());
                        }
                    }

                    if (Ds.Tables["Nomina"].Columns.Contains("TotalDeducciones"))
                    {
                        if (Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"] != DBNull.Value)
                        {
                            trg.TotalDeducciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"].ToString());
                        }
                    }

                    if (Ds.Tables["Nomina"].Columns.Contains("TotalOtrosPagos"))
                    {
                        if (Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"] != DBNull.Value)
                        {
                            trg.TotalOtrosPagos = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"].ToString());
                        }
                    }

                    // NumDiasPagados is converted with Convert.ToDecimal, like the totals, so it
                    // is not restricted to whole numbers.
                    if (Ds.Tables["Nomina"].Columns.Contains("NumDiasPagados"))
                    {
                        if (Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"] != DBNull.Value)
                        {
                            trg.NumDiasPagados = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"].ToString());
                        }
                    }

                    // The three dates have no DBNull check. If the column is present but the cell
                    // is empty, DateTime.Parse receives "" and throws, which aborts the whole
                    // conversion.
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaInicialPago"))
                    {
                        trg.FechaInicialPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaInicialPago"].ToString());
                    }

                    if (Ds.Tables["Nomina"].Columns.Contains("FechaFinalPago"))
                    {
                        trg.FechaFinalPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaFinalPago"].ToString());
                    }

                    if (Ds.Tables["Nomina"].Columns.Contains("FechaPago"))
                    {
                        trg.FechaPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaPago"].ToString());
                    }

                    #endregion

                    #region Datos del nodo Deducciones

                    // The Deducciones entity is only created when its table has rows, and both of
                    // its totals come from row 0 of that table.
                    if (Ds.Tables.Contains("Deducciones") && Ds.Tables["Deducciones"].Rows.Count > 0)
                    {
                        trg.Deducciones = new CFDlibSerializer.Entities.Nomina12.DeduccionesEntity();
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalImpuestosRetenidos"))
                        {
                            if (Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"] != DBNull.Value)
                            {
                                trg.Deducciones.TotalImpuestosRetenidos = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"].ToString());
                            }
                        }
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalOtrasDeducciones"))
                        {
                            if (Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"] != DBNull.Value)
                            {
                                trg.Deducciones.TotalOtrasDeducciones = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"].ToString());
                            }
                        }

                        // Every row of the Deduccion table becomes an entry, in table order, and
                        // no row is filtered by a parent key. The list therefore holds every
                        // Deduccion row the DataSet contains.
                        if (Ds.Tables.Contains("Deduccion") && Ds.Tables["Deduccion"].Rows.Count > 0)
                        {
                            trg.Deducciones.Deducciones = new List<CFDlibSerializer.Entities.Nomina12.DeduccionEntity>();
                            foreach (DataRow item in Ds.Tables["Deduccion"].Rows)
                            {
                                CFDlibSerializer.Entities.Nomina12.DeduccionEntity ded = new CFDlibSerializer.Entities.Nomina12.DeduccionEntity();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Clave"))
                                {
                                    ded.Clave = item["Clave"].ToString();
                                }

                                if (Ds.Tables["Deduccion"].Columns.Contains("Concepto"))
                                {
                                    ded.Concepto = item["Concepto"].ToString();
                                }

                                if (Ds.Tables["Deduccion"].Columns.Contains("Importe"))
                                {
                                    if (item["Importe"] != DBNull.Value)
                                    {
                                        ded.Importe = Convert.ToDecimal(item["Importe"].ToString());
                                    }
                                }

                                if (Ds.Tables["Deduccion"].Columns.Contains("TipoDeduccion"))
                                {
                                    ded.TipoDeduccion = item["TipoDeduccion"].ToString();
                                }

                                // Each entry is added even if every checked column was absent, in
                                // which case it keeps only default values.
                                trg.Deducciones.Deducciones.Add(ded);
                            }

                        }
                        else
                        {
                            // A Deducciones row with no Deduccion rows is rejected. The outer
                            // catch rewraps this message, so the caller receives it with a stack
                            // trace appended to the text.
                            throw new Exception("Este archivo no tiene nodo deduccion.");
                        }
                    }

                    #endregion

                    #region Datos del nodo Incapacidades

                    // Both the container table and the Incapacidad table must exist, and
                    // Incapacidad must have rows. Otherwise Incapacidades stays null instead of
                    // becoming an empty list.
                    if (Ds.Tables.Contains("Incapacidades") && Ds.Tables.Contains("Incapacidad") && Ds.Tables["Incapacidad"].Rows.Count > 0)
                    {
                        trg.Incapacidades = new List<CFDlibSerializer.Entities.Nomina12.IncapacidadEntity>();
                        foreach (DataRow item in Ds.Tables["Incapacidad"].Rows)
                        {
                            CFDlibSerializer.Entities.Nomina12.IncapacidadEntity incapacidad = new CFDlibSerializer.Entities.Nomina12.IncapacidadEntity();

                            if (Ds.Tables["Incapacidad"].Columns.Contains("ImporteMonetario"))
                            {
                                if (item["ImporteMonetario"] != DBNull.Value)
                                {
                                    incapacidad.ImporteMonetario = Convert.ToDecimal(item["ImporteMonetario"].ToString());
                                }
                            }

                            if (Ds.Tables["Incapacidad"].Columns.Contains("DiasIncapacidad"))
                            {
                                if (item["DiasIncapacidad"] != DBNull.Value)
                                {
                                    // The value goes through decimal before the int cast. Text
                                    // such as "3.00" becomes 3, and "2.7" is truncated to 2. Trim
                                    // strips surrounding spaces first.
                                    incapacidad.DiasIncapacidad = (int)Convert.ToDecimal(item["DiasIncapacidad"].ToString().Trim());
                                }
                            }

                            if (Ds.Tables["Incapacidad"].Columns.Contains("TipoIncapacidad"))
                            {
                                // TipoIncapacidad is copied as text with no DBNull check, so a
                                // missing value becomes "".
                                incapacidad.TipoIncapacidad = item["TipoIncapacidad"].ToString();
                            }

                            trg.Incapacidades.Add(incapacidad);

                        }
                    }

                    #endregion

                    #region Datos del nodo OtrosPagos

                    // This uses the same gate as Incapacidades. Without both tables, or with no
                    // OtroPago rows, OtrosPagos stays null.
                    if (Ds.Tables.Contains("OtrosPagos") && Ds.Tables.Contains("OtroPago") && Ds.Tables["OtroPago"].Rows.Count > 0)
                    {
                        trg.OtrosPagos = new List<CFDlibSerializer.Entities.Nomina12.OtroPagoEntity>();



                        foreach (DataRow item in Ds.Tables["OtroPago"].Rows)
                        {

                            CFDlibSerializer.Entities.Nomina12.OtroPagoEntity otroPago = new CFDlibSerializer.Entities.Nomina12.OtroPagoEntity();

                            // The four plain fields come from the current OtroPago row. The nested
                            // subsidy and balance data come from child tables, through the helper
                            // called below.
                            if (Ds.Tables["OtroPago"].Columns.Contains("TipoOtroPago"))
                            {
                                otroPago.TipoOtroPago = item["TipoOtroPago"].ToString();
                            }

                            if (Ds.Tables["OtroPago"].Columns.Contains("Clave"))
                            {
                                otroPago.Clave = item["Clave"].ToString();
                            }

                            if (Ds.Tables["OtroPago"].Columns.Contains("Concepto"))
                            {
                                otroPago.Concepto = item["Concepto"].ToString();
                            }

                            if (Ds.Tables["OtroPago"].Columns.Contains("Importe"))
                            {
                                if (item["Importe"] != DBNull.Value)
                                {
                                    otroPago.Importe = Convert.ToDecimal(item["Importe"].ToString());
                                }
                            }

                            if (Ds.Tables.Contains("SubsidioAlEmpleo"))
                            {
                                // Only the SubsidioAlEmpleo rows nested in the current OtroPago
                                // are read. Each row replaces the one before it, so the object is
                                // built from the last of them.
                                foreach (DataRow item2 in ChildRowsOfOtroPago(item, Ds.Tables["SubsidioAlEmpleo"]))
                                {
                                    CFDlibSerializer.Entities.Nomina12.SubsidioAlEmpleoEntity subsidio = new CFDlibSerializer.Entities.Nomina12.SubsidioAlEmpleoEntity();
                                    if (Ds.Tables["SubsidioAlEmpleo"].Columns.Contains("SubsidioCausado"))
                                    {
                                        if (item2["SubsidioCausado"] != DBNull.Value)
                                        {
                                            subsidio.SubsidioCausado = Convert.ToDecimal(item2["SubsidioCausado"].ToString());
                                        }
                                    }

                                    otroPago.SubsidioAlEmpleo = subsidio;
                                }
                            }

                            if (Ds.Tables.Contains("CompensacionSaldosAFavor"))
                            {
                                // Same as above: only rows nested in the current OtroPago are
                                // read, and the last of them is kept.
                                foreach (DataRow item2 in ChildRowsOfOtroPago(item, Ds.Tables["CompensacionSaldosAFavor"]))
                                {
                                    CFDlibSerializer.Entities.Nomina12.CompensacionSaldosAFavorEntity subsidio = new CFDlibSerializer.Entities.Nomina12.CompensacionSaldosAFavorEntity();
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("SaldoAFavor"))
                                    {
                                        if (item2["SaldoAFavor"] != DBNull.Value)
                                        {
                                            subsidio.SaldoAFavor = Convert.ToDecimal(item2["SaldoAFavor"].ToString());
                                        }
                                    }

                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("Año"))
                                    {
                                        if (item2["Año"] != DBNull.Value)
                                        {
                                            // Año is parsed with Convert.ToInt32, so a value with
                                            // a decimal point throws instead of being truncated.
                                            subsidio.Año = Convert.ToInt32(item2["Año"].ToString());
                                        }
                                    }

                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("RemanenteSalFav"))
                                    {
                                        if (item2["RemanenteSalFav"] != DBNull.Value)
                                        {
                                            subsidio.RemanenteSalFav = Convert.ToDecimal(item2["RemanenteSalFav"].ToString());
                                        }
                                    }

                                    otroPago.CompensacionSaldosAFavor = subsidio;
                                }
                            }

                            // Each OtroPago is added even when it has no nested SubsidioAlEmpleo
                            // or CompensacionSaldosAFavor rows, and those two properties are then
                            // left unset.
                            trg.OtrosPagos.Add(otroPago);
                        }
                    }

                    #endregion




                    #region Datos del complemento Nomina
                    // This pass does not use Ds; it reads the raw XML elements of the complement.
                    // Only elements whose qualified name is exactly nomina12:Nomina are processed,
                    // so the match depends on that prefix being used.
                    if (Comprobante.Complemento.Any != null && Comprobante.Complemento.Any.Count > 0)
                    {
                        foreach (XmlElement item in Comprobante.Complemento.Any)
                        {
                            if (item.Name == "nomina12:Nomina")
                            {

                                // GetElementsByTagName searches all descendants of the Nomina
                                // element by qualified name. Only the first Emisor match is used.
                                if (item.GetElementsByTagName("nomina12:Emisor").Count > 0)
                                {
                                    trg.Emisor = new EmisorEntity();
                                    // The Emisor element's OuterXml is parsed as an element
                                    // fragment into a new DataSet. The Emisor attributes land in
                                    // the first table, and a nested EntidadSNCF element becomes a
                                    // separate table of that DataSet.
                                    XmlTextReader reader = new XmlTextReader(item.GetElementsByTagName("nomina12:Emisor").Item(0).OuterXml, XmlNodeType.Element, null);
                                    DataSet ds = new DataSet();
                                    ds.ReadXml(reader);

                                    // If the fragment produced no tables, the attribute fields are
                                    // skipped, but trg.Emisor stays as the empty entity created
                                    // above.
                                    if (ds.Tables.Count > 0)
                                    {

                                        DataTable emisorTable = new DataTable();
                                        emisorTable = ds.Tables[0];


                                        // Each row overwrites the same three fields. With a single
                                        // Emisor element there is one row, and with more rows the
                                        // last one's values remain.
                                        foreach (DataRow item2 in emisorTable.Rows)
                                        {
                                            if (emisorTable.Columns.Contains("RfcPatronOrigen"))
                                            {
                                                trg.Emisor.RfcPatronOrigen = item2["RfcPatronOrigen"].ToString();
                                            }

                                            if (emisorTable.Columns.Contains("Curp"))
                                            {
                                                trg.Emisor.Curp = item2["Curp"].ToString();
                                            }

                                            if (emisorTable.Columns.Contains("RegistroPatronal"))
                                            {
                                                trg.Emisor.RegistroPatronal = item2["RegistroPatronal"].ToString();
                                            }
                                        }
                                    }

                                    #region Datos EntidadSNCF
                                    // EntidadSNCF is first set to an empty entity, so it is
                                    // non-null even when its table has no rows. Each row then
                                    // replaces it, and the last row's entity remains.
                                    if (ds.Tables.Contains("EntidadSNCF"))
                                    {
                                        trg.Emisor.EntidadSNCF = new EntidadSNCFEntity();
                                        foreach (DataRow item2 in ds.Tables["EntidadSNCF"].Rows)
                                        {
                                            CFDlibSerializer.Entities.Nomina12.EntidadSNCFEntity entidad = new EntidadSNCFEntity();
                                            if (ds.Tables["EntidadSNCF"].Columns.Contains("OrigenRecurso"))
                                            {
                                                entidad.OrigenRecurso = item2["OrigenRecurso"].ToString();
                                            }

                                            // A DBNull MontoRecursoPropio leaves that amount at
                                            // its default, while OrigenRecurso is still copied.
                                            if (ds.Tables["EntidadSNCF"].Columns.Contains("MontoRecursoPropio"))
                                            {
                                                if (item2["MontoRecursoPropio"] != DBNull.Value)
                                                {
                                                    entidad.MontoRecursoPropio = Convert.ToDecimal(item2["MontoRecursoPropio"].ToString());
                                                }
                                            }

                                            trg.Emisor.EntidadSNCF = entidad;
                                        }
                                    }
                                    #endregion
                                }


                                // The Receptor is handled like the Emisor, but it is read from its
                                // own fragment and its own DataSet. Nested SubContratacion
                                // elements end up in a separate table.
                                if (item.GetElementsByTagName("nomina12:Receptor").Count > 0)
                                {
                                    trg.Receptor = new ReceptorEntity();
                                    XmlTextReader reader = new XmlTextReader(item.GetElementsByTagName("nomina12:Receptor").Item(0).OuterXml, XmlNodeType.Element, null);
                                    DataSet ds = new DataSet();
                                    ds.ReadXml(reader);


                                    DataTable emisorTable = new DataTable();
                                    // Tables[0] is taken as the Receptor table. The loop below
                                    // overwrites the Receptor fields once per row, so the last
                                    // row's values remain.
                                    emisorTable = ds.Tables[0];

                                    foreach (DataRow item2 in emisorTable.Rows)
                                    {
                                        if (emisorTable.Columns.Contains("ClaveEntFed"))
                                        {
                                            trg.Receptor.ClaveEntFed = item2["ClaveEntFed"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("SalarioDiarioIntegrado"))
                                        {
                                            // Only the two salary amounts are guarded against
                                            // DBNull. Every text field becomes "" when its cell is
                                            // DBNull.
                                            if (item2["SalarioDiarioIntegrado"] != DBNull.Value)
                                            {
                                                trg.Receptor.SalarioDiarioIntegrado = Convert.ToDecimal(item2["SalarioDiarioIntegrado"].ToString());
                                            }
                                        }

                                        if (emisorTable.Columns.Contains("SalarioBaseCotApor"))
                                        {
                                            if (item2["SalarioBaseCotApor"] != DBNull.Value)
                                            {
                                                trg.Receptor.SalarioBaseCotApor = Convert.ToDecimal(item2["SalarioBaseCotApor"].ToString());
                                            }
                                        }

                                        if (emisorTable.Columns.Contains("Banco"))
                                        {
                                            trg.Receptor.Banco = item2["Banco"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("PeriodicidadPago"))
                                        {
                                            trg.Receptor.PeriodicidadPago = item2["PeriodicidadPago"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("RiesgoPuesto"))
                                        {
                                            trg.Receptor.RiesgoPuesto = item2["RiesgoPuesto"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("Puesto"))
                                        {
                                            trg.Receptor.Puesto = item2["Puesto"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("Departamento"))
                                        {
                                            trg.Receptor.Departamento = item2["Departamento"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("NumEmpleado"))
                                        {
                                            trg.Receptor.NumEmpleado = item2["NumEmpleado"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("TipoRegimen"))
                                        {
                                            trg.Receptor.TipoRegimen = item2["TipoRegimen"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("TipoJornada"))
                                        {
                                            trg.Receptor.TipoJornada = item2["TipoJornada"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("Sindicalizado"))
                                        {
                                            trg.Receptor.Sindicalizado = item2["Sindicalizado"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("TipoContrato"))
                                        {
                                            trg.Receptor.TipoContrato = item2["TipoContrato"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("Antigüedad"))
                                        {
                                            trg.Receptor.Antigüedad = item2["Antigüedad"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("FechaInicioRelLaboral"))
                                        {
                                            // FechaInicioRelLaboral has no DBNull check. An empty
                                            // value makes DateTime.Parse throw, and the outer
                                            // catch rewraps that failure.
                                            trg.Receptor.FechaInicioRelLaboral = DateTime.Parse(item2["FechaInicioRelLaboral"].ToString());
                                        }

                                        if (emisorTable.Columns.Contains("NumSeguridadSocial"))
                                        {
                                            trg.Receptor.NumSeguridadSocial = item2["NumSeguridadSocial"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("Curp"))
                                        {
                                            trg.Receptor.Curp = item2["Curp"].ToString();
                                        }

                                        if (emisorTable.Columns.Contains("CuentaBancaria"))
                                        {
                                            trg.Receptor.CuentaBancaria = item2["CuentaBancaria"].ToString();
                                        }

                                    }

                                    if (ds.Tables.Contains("SubContratacion"))
                                    {
                                        // The list is created only when the SubContratacion table
                                        // exists. Each of its rows becomes one entry, in table
                                        // order, with PorcentajeTiempo left at its default when
                                        // the cell is DBNull.
                                        trg.Receptor.SubContrataciones = new List<SubContratacionEntity>();
                                        foreach (DataRow item2 in ds.Tables["SubContratacion"].Rows)
                                        {
                                            CFDlibSerializer.Entities.Nomina12.SubContratacionEntity subContratacion = new SubContratacionEntity();
                                            if (ds.Tables["SubContratacion"].Columns.Contains("RfcLabora"))
                                            {
                                                subContratacion.RfcLabora = item2["RfcLabora"].ToString();
                                            }

                                            if (ds.Tables["SubContratacion"].Columns.Contains("PorcentajeTiempo"))
                                            {
                                                if (item2["PorcentajeTiempo"] != DBNull.Value)
                                                {
                                                    subContratacion.PorcentajeTiempo = Convert.ToDecimal(item2["PorcentajeTiempo"].ToString());
                                                }
                                            }

                                            trg.Receptor.SubContrataciones.Add(subContratacion);

                                        }
                                    }



                                }

                                // Percepciones is read straight from XML attributes rather than
                                // through a DataSet. Each attribute is matched by its exact local
                                // text, and any other attribute name falls through to the default
                                // branch and is ignored.
                                if (item.GetElementsByTagName("nomina12:Percepciones").Count > 0)
                                {
                                    trg.Percepciones = new PercepcionesEntity();

                                    // Only the first Percepciones element is read for the totals.
                                    foreach (XmlAttribute node in item.GetElementsByTagName("nomina12:Percepciones").Item(0).Attributes)
                                    {


                                        switch (node.Name)
                                        {
                                            case "TotalExento":
                                                trg.Percepciones.TotalExento = Convert.ToDecimal(node.Value);
                                                break;
                                            case "TotalGravado":
                                                trg.Percepciones.TotalGravado = Convert.ToDecimal(node.Value);
                                                break;
                                            case "TotalSueldos":
                                                trg.Percepciones.TotalSueldos = Convert.ToDecimal(node.Value);
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                    // The list is created before the search, so
                                    // Percepciones.Percepciones is an empty list rather than null
                                    // when no Percepcion element exists.
                                    trg.Percepciones.Percepciones = new List<PercepcionEntity>();

                                    // The search runs over all descendants of the Nomina element,
                                    // so Percepcion elements are collected in document order.
                                    foreach (XmlNode node in item.GetElementsByTagName("nomina12:Percepcion"))
                                    {
                                        CFDlibSerializer.Entities.Nomina12.PercepcionEntity per = new PercepcionEntity();

                                        // Each Percepcion starts from a fresh entity. Attributes
                                        // that are absent leave defaults, and an amount attribute
                                        // that is present but not numeric makes Convert.ToDecimal
                                        // throw.
                                        foreach (XmlAttribute atri in node.Attributes)
                                        {

                                            switch (atri.Name)
                                            {
                                                case "Clave":
                                                    per.Clave = atri.Value;
                                                    break;
                                                case "Concepto":
                                                    per.Concepto = atri.Value;
                                                    break;
                                                case "ImporteExento":
                                                    per.ImporteExento = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "ImporteGravado":
                                                    per.ImporteGravado = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "TipoPercepcion":
                                                    per.TipoPercepcion = atri.Value;
                                                    break;
                                                default:
                                                    break;
                                            }

                                        }

                                        #region Datos de HorasExtra
                                        // A new list is made for each Percepcion, so HorasExtra is
                                        // an empty list, not null, when there are no HorasExtra
                                        // children. Only direct children are checked.
                                        List<HorasExtraEntity> horasExtraList = new List<HorasExtraEntity>();

                                        foreach (XmlNode node2 in node.ChildNodes)
                                        {
                                            if (node2.Name.ToString() == "nomina12:HorasExtra")
                                            {

                                                CFDlibSerializer.Entities.Nomina12.HorasExtraEntity horaExtra = new HorasExtraEntity();

                                                foreach (XmlAttribute atri in node2.Attributes)
                                                {
                                                    switch (atri.Name)
                                                    {
                                                        case "TipoHoras":
                                                            horaExtra.TipoHoras = atri.Value;
                                                            break;
                                                        case "Dias":
                                                            // Dias and HorasExtra go through Convert.ToInt32, so
                                                            // a value written with a decimal point throws.
                                                            horaExtra.Dias = Convert.ToInt32(atri.Value);
                                                            break;
                                                        case "HorasExtra":
                                                            horaExtra.HorasExtra = Convert.ToInt32(atri.Value);
                                                            break;
                                                        case "ImportePagado":
                                                            horaExtra.ImportePagado = Convert.ToDecimal(atri.Value);
                                                            break;
                                                        default:
                                                            break;
                                                    }

                                                }
                                                horasExtraList.Add(horaExtra);
                                            }
                                        }

                                        per.HorasExtra = horasExtraList;
                                        #endregion


                                        #region Datos de AccionesOTitulos

                                        // A second pass over the same direct children picks out
                                        // AccionesOTitulos. If more than one is present, the last
                                        // one is kept, and with none the property is left unset.
                                        foreach (XmlNode node2 in node.ChildNodes)
                                        {
                                            if (node2.Name.ToString() == "nomina12:AccionesOTitulos")
                                            {

                                                CFDlibSerializer.Entities.Nomina12.AccionesOTitulosEntity accionesOTitulos = new AccionesOTitulosEntity();

                                                foreach (XmlAttribute atri in node2.Attributes)
                                                {
                                                    switch (atri.Name)
                                                    {
                                                        case "ValorMercado":
                                                            accionesOTitulos.ValorMercado = Convert.ToDecimal(atri.Value);
                                                            break;
                                                        case "PrecioAlOtorgarse":
                                                            accionesOTitulos.PrecioAlOtorgarse = Convert.ToDecimal(atri.Value);
                                                            break;
                                                        default:
                                                            break;
                                                    }

                                                }
                                                per.AccionesOTitulos = accionesOTitulos;
                                            }
                                        }

                                        #endregion

                                        // The Percepcion is added after both child passes, so its
                                        // HorasExtra and AccionesOTitulos are complete when it
                                        // enters the list.
                                        trg.Percepciones.Percepciones.Add(per);

                                    }

                                    #region Datos de JubilacionPensionRetiroEntity
                                    // JubilacionPensionRetiro is searched from the Nomina element,
                                    // not from a Percepcion. The property holds the entity built
                                    // from the last matching element and is left unset when there
                                    // is none.
                                    foreach (XmlNode node2 in item.GetElementsByTagName("nomina12:JubilacionPensionRetiro"))
                                    {
                                        CFDlibSerializer.Entities.Nomina12.JubilacionPensionRetiroEntity jubilacion = new CFDlibSerializer.Entities.Nomina12.JubilacionPensionRetiroEntity();

                                        foreach (XmlAttribute atri in node2.Attributes)
                                        {


                                            switch (atri.Name)
                                            {
                                                case "TotalUnaExhibicion":
                                                    jubilacion.TotalUnaExhibicion = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "TotalParcialidad":
                                                    jubilacion.TotalParcialidad = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "MontoDiario":
                                                    jubilacion.MontoDiario = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "IngresoAcumulable":
                                                    jubilacion.IngresoAcumulable = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "IngresoNoAcumulable":
                                                    jubilacion.IngresoNoAcumulable = Convert.ToDecimal(atri.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        trg.Percepciones.JubilacionPensionRetiro = jubilacion;
                                    }
                                    #endregion

                                    #region Datos de SeparacionIndemnizacionEntity
                                    // SeparacionIndemnizacion uses the same approach: the last
                                    // matching element under the Nomina element is kept.
                                    foreach (XmlNode node2 in item.GetElementsByTagName("nomina12:SeparacionIndemnizacion"))
                                    {
                                        CFDlibSerializer.Entities.Nomina12.SeparacionIndemnizacionEntity separacion = new CFDlibSerializer.Entities.Nomina12.SeparacionIndemnizacionEntity();

                                        foreach (XmlAttribute atri in node2.Attributes)
                                        {


                                            switch (atri.Name)
                                            {
                                                case "NumAñosServicio":
                                                    // NumAñosServicio is an integer parse, so a
                                                    // fractional value throws. The other four fields are
                                                    // decimal.
                                                    separacion.NumAñosServicio = Convert.ToInt32(atri.Value);
                                                    break;
                                                case "TotalPagado":
                                                    separacion.TotalPagado = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "UltimoSueldoMensOrd":
                                                    separacion.UltimoSueldoMensOrd = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "IngresoAcumulable":
                                                    separacion.IngresoAcumulable = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "IngresoNoAcumulable":
                                                    separacion.IngresoNoAcumulable = Convert.ToDecimal(atri.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        trg.Percepciones.SeparacionIndemnizacion = separacion;
                                    }
                                    #endregion
                                }


                            }
                        }
                    }
                    #endregion

                    // Reaching this point means the Nomina table had rows. The complement pass
                    // only adds to trg and never turns the result into null.
                    return trg;
                }
                return null;
            }
            catch (Exception ex)
            {
                // The new exception's text joins the original message and stack trace with a
                // newline. The original exception is not attached, so its type is not kept for the
                // caller.
                throw new Exception(ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Maps a one-letter voucher type, in either case, to a lower-case Spanish word. For
        /// example, "i" gives "ingreso", and "N" gives "egreso", the same word as "E". Any other
        /// input is returned lower-cased, so "X" gives "x" and "Ingreso" gives "ingreso". A null
        /// tipo throws on ToUpper.
        /// </summary>
        private string GetTipoComprobante(string tipo)
        {
            switch (tipo.ToUpper())
            {
                case "P":
                    return "pago";
                case "I":
                    return "ingreso";
                case "E":
                    return "egreso";
                case "T":
                    return "traslado";
                case "N":
                    return "egreso";
                default:
                    return tipo.ToLower();
            }

        }

        /// <summary>
        /// Returns the Spanish name of the date's month and ignores the day and year; a March date
        /// gives "Marzo".
        /// </summary>
        private string GetMonthName(DateTime FechaPago)
        {
            switch (FechaPago.Month)
            {
                case 1:
                    return "Enero";

                case 2:
                    return "Febrero";

                case 3:
                    return "Marzo";

                case 4:
                    return "Abril";

                case 5:
                    return "Mayo";

                case 6:
                    return "Junio";

                case 7:
                    return "Julio";

                case 8:
                    return "Agosto";

                case 9:
                    return "Septiembre";

                case 10:
                    return "Octubre";

                case 11:
                    return "Noviembre";

                case 12:
                    return "Diciembre";

                default:
                    return null;


            }
        }



        /// <summary>
        /// Builds a payroll key by concatenating parts with no separators. The order is RFC, then
        /// NumEmpleado, then both dates as eight-digit yyyyMMdd, then the UUID with its hyphens
        /// removed, then TipoNomina with its spaces removed. For example, RFC "ABC", NumEmpleado
        /// "7", UUID "a-b" and TipoNomina "O " give "ABC7", then the sixteen date digits, then "ab"
        /// and "O".
        /// </summary>
        private string CrearClaveNomina(string RFC, string NumEmpleado, DateTime FechaInicial, DateTime FechaFin, string TipoNomina, string UUID)
        {
            try
            {

                // A null or empty TipoNomina becomes an empty suffix, so the key then ends with
                // the UUID digits.
                if(!string.IsNullOrEmpty(TipoNomina))
                {
                    TipoNomina = TipoNomina.ToString().Replace(" ", "");
                }
                else
                {
                    TipoNomina = string.Empty;
                }
                // string.Format writes a null RFC or NumEmpleado as an empty string, but a null
                // UUID throws on Replace.
                return string.Format("{0}{1}{2}{3}{4}{5}", RFC, NumEmpleado, FechaInicial.ToString("yyyyMMdd"),
                    FechaFin.ToString("yyyyMMdd"), UUID.Replace("-", string.Empty), TipoNomina);
            }
            catch (Exception e)
            {

                // Only the message is carried into the new exception, so the original type and
                // stack trace do not reach the caller.
                throw new Exception(e.Message);
            }
        }


        /// <summary>
        /// Records the outcome of importing XmlFilePath, where a null or empty ErrorMssgCFDI means
        /// success. On success the UUID, document number and Origen come from gMaestra. On failure
        /// the UUID comes from UUIDActive, Origen and IdgMaestra are not written, and the error
        /// text becomes the message.
        /// </summary>
        private void Load_gBitacora(string XmlFilePath, string ErrorMssgCFDI)
        {
            try
            {
                string origen = "Desconocido";
                string uuidMostrar = string.Empty;
                int num_doc = 0;
                // The UUID is read from the last gMaestra row. On success, the gMaestra row for
                // this file therefore has to be the most recently added one for the log to point
                // at it. With an empty gMaestra, origen stays "Desconocido", num_doc stays 0 and
                // uuidMostrar stays empty.
                int LastUUIDCount = data.Tables["gMaestra"].Rows.Count;

                if (LastUUIDCount > 0)
                {
                    uuidMostrar = data.Tables["gMaestra"].Rows[LastUUIDCount - 1]["UUID"].ToString();
                    // Only the first 36 characters are kept, which is the length of a hyphenated
                    // GUID string. A shorter stored value makes Substring throw.
                    uuidMostrar = uuidMostrar.Substring(0, 36);
                    // The view filters gMaestra to rows whose UUID equals the cut value. Row 0 of
                    // the filtered result supplies NUM_DOC and Origen, so a stored UUID longer
                    // than 36 characters finds no row and the read throws.
                    DataView d = new DataView
                        (data.Tables["gMaestra"],
                        string.Format("UUID='{0}'", uuidMostrar), "UUID",
                         DataViewRowState.CurrentRows);
                    num_doc = Convert.ToInt32(d.ToTable().Rows[0]["NUM_DOC"]);
                    origen = d.ToTable().Rows[0]["Origen"].ToString();

                }

                // NUM_DOC is the number of existing log rows plus one; with 4 rows already in
                // gBitacora the new row gets 5. It follows the row count, not the largest number
                // already used.
                long indexBitacora = data.Tables["gBitacora"].Rows.Count + 1;

                DataRow r3 = data.Tables["gBitacora"].NewRow();
                r3["CVE_ENC"] = 0;
                r3["CVE_BLOQ"] = DBNull.Value;
                r3["NUM_DOC"] = indexBitacora;
                // FHA_ALTA, FechaImportacion and FechaDeEvento each take their own DateTime.Now,
                // so they can differ by a few ticks.
                r3["FHA_ALTA"] = DateTime.Now;
                r3["FHA_CAMBIO"] = DBNull.Value;
                r3["USUARIO"] = LoaderSettings.User;
                r3["ULTIMOUSR"] = DBNull.Value;
                r3["ACTUALIZADO"] = DBNull.Value;
                r3["NUMDOCPADRE"] = 0;
                r3["BLQPADRE"] = 0;
                r3["CONT_ENC"] = 1;
                r3["gUsuario"] = LoaderSettings.User;
                r3["FileName"] = Path.GetFileName(XmlFilePath);
                r3["FullFileName"] = XmlFilePath;

                // Origen is written only on success; a failed import leaves that column at the
                // table's default.
                if (string.IsNullOrEmpty(ErrorMssgCFDI))
                {
                    r3["Origen"] = origen;

                }
                // Message is "OK" on success and otherwise the error text. XML stores the file
                // name without its extension, beside FileName with the extension and FullFileName
                // with the path.
                r3["Message"] = string.IsNullOrEmpty(ErrorMssgCFDI) ? "OK" : ErrorMssgCFDI;
                r3["XML"] = Path.GetFileNameWithoutExtension(XmlFilePath);
                r3["Evento"] = "Importación";
                r3["FechaImportacion"] = DateTime.Now;
                r3["FechaDeEvento"] = DateTime.Now;

                if (string.IsNullOrEmpty(ErrorMssgCFDI))
                {
                    r3["IdgMaestra"] = num_doc;
                }

                r3["SolicitudId"] = LoaderSettings.SolicitudId;
                // UUIDActive is not set in this method, so on failure the row takes whatever value
                // that member holds at the time of the call.
                r3["UUID"] = string.IsNullOrEmpty(ErrorMssgCFDI) ? uuidMostrar : UUIDActive;
                

                // The row joins gBitacora only after all columns are filled, so a failure while
                // filling adds nothing. If the ResumeImport row then fails, this gBitacora row
                // stays added.
                r3.Table.Rows.Add(r3);

                // ResumeImport mirrors the outcome in fewer columns: IdMaestra is num_doc on
                // success and 0 on failure, and Resultado repeats the log message.
                DataRow rr = data.Tables["ResumeImport"].NewRow();

                rr["UUID"] = string.IsNullOrEmpty(ErrorMssgCFDI) ? uuidMostrar : UUIDActive;
                rr["IdMaestra"] = string.IsNullOrEmpty(ErrorMssgCFDI) ? num_doc : 0;
                rr["Resultado"] = string.IsNullOrEmpty(ErrorMssgCFDI) ? "OK" : ErrorMssgCFDI;
                rr["FileName"] = Path.GetFileName(XmlFilePath);
                rr.Table.Rows.Add(rr);

            }
            catch (Exception e)
            {

                // As in CrearClaveNomina, only the message survives the rethrow.
                throw new Exception(e.Message);
            }
        }


        /// <summary>
        /// Passes the issuer and receiver RFCs unchanged to GetOrigen. The Cfd32 classes spell the
        /// property rfc, while the Cfd33 and Cfd40 wrappers below read Rfc.
        /// </summary>
        private string GetOrigen_32(CFDlibSerializer.Entities.Cfd32.Comprobante comprobante, DataSet xmlDataSet)
        {
            return GetOrigen(comprobante.Emisor.rfc, comprobante.Receptor.rfc, xmlDataSet);
        }

        private string GetOrigen_33(CFDlibSerializer.Entities.Cfd33.Comprobante comprobante, DataSet xmlDataSet)
        {
            return GetOrigen(comprobante.Emisor.Rfc, comprobante.Receptor.Rfc, xmlDataSet);
        }

        private string GetOrigen_40(CFDlibSerializer.Entities.Cfd40.Comprobante comprobante, DataSet xmlDataSet)
        {
            return GetOrigen(comprobante.Emisor.Rfc, comprobante.Receptor.Rfc, xmlDataSet);
        }
        
        /// <summary>
        /// Labels a voucher from IsDalvatix on the issuer RFC and IsGardaZo on the receiver RFC. If
        /// either is true and the DataSet has Nomina rows, the result is "Recibos de Nómina".
        /// Otherwise an issuer match gives "Clientes", a receiver-only match gives "Proveedores",
        /// and no match throws. A voucher where both sides match but no Nomina rows exist is
        /// therefore "Clientes".
        /// </summary>
        private string GetOrigen(string rfcEmisor, string rfcReceptor, DataSet xmlDataSet)
        {
            try
            {
                // Both RFCs are trimmed before they are checked, and a null RFC throws here.
                bool IsDalvaTix = IsDalvatix(rfcEmisor.Trim());
                bool IsValida = IsGardaZo(rfcReceptor.Trim());

                // The payroll label takes priority over the other two whenever either flag is set.
                // A null xmlDataSet, or one without Nomina rows, only moves the decision to the
                // branches below and does not throw.
                if ((IsDalvaTix | IsValida) && xmlDataSet != null && xmlDataSet.Tables.Contains("Nomina") && xmlDataSet.Tables["Nomina"].Rows.Count > 0)
                {
                    return "Recibos de Nómina";
                }
                else if (IsDalvaTix)
                {

                    return "Clientes";

                }

                else if (IsValida)
                {
                    return "Proveedores";
                }

                else
                {
                    // Neither check matched, so the voucher is rejected with this message.
                    throw new Exception("Este comprobante no fue emitido por, ni para esta empresa");
                }
            }
            catch (Exception)
            {

                // throw; rethrows the same exception with its stack trace intact, unlike the
                // helpers above in this file, which wrap only the message.
                throw;
            }

        }
    }
}
