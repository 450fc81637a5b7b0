/*
 * Builds a payroll entity of type Nomina12 NominaEntity for a Cfd40 Comprobante from two sources.
 * The first is a DataSet whose Nomina, Deducciones, Deduccion, Incapacidad, OtroPago and related
 * tables hold the complement's values. The second is the Comprobante's Complemento XML elements,
 * which supply the Emisor, Receptor and Percepciones parts. Small helpers around that builder test
 * whether an RFC belongs to the configured company or companies, look up the id of the 'Sin
 * clasificar' grouping for an origin and voucher type, and replace out-of-range dates with the
 * current time. GetAgrupacionId loads the groupings on its first call and stores them in
 * LoaderSettings.Aroupings, so later calls through the same settings object reuse that list.
 */
using CFDlibSerializer;
using CFDlibSerializer.Entities.Cfd40;
using CFDlibSerializer.Entities.Nomina12;
using ReaderCFDI.Import;
using ReaderCFDI.SQL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace ReaderCFDI.Loader
{
    /// <summary>
    /// Carga una colección de Datasets a la base de datos.  Dependiento de la propiedad LoaderSettings.LoaderAs indica en que formato se realizará la carga.
    /// Al utilizar LoaderAs = Star, la carga se realiza directamente en el modelo hechos y dimensiones sin llevarla a las tablas de mas atómicas.
    /// Al utilizar LoaderAs = Database, la carga se realiza en dos fases, primero en las tablas embebidas al entorno de la aplicación por medio de Dapper
    /// despúes que los datos de la carga se listan en las tablas de forma relacional personalizada, se realiza una segunda carga de los datos a 
    /// el modelo de Hechos y Dimensiones (Modelo Estrella).
    /// </summary>
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Determina si el registro Patronal proveniente del XML de nómina es administrado por la compañia patronal especificada en el objeto LoaderSettings.
        /// </summary>
        /// <param name="rfcEmisor">RFC local a comparar el que proviene de el XML de nómina.</param>
        private bool IsDalvatix(string rfcEmisor)
        {
            // _CompConInfos takes precedence: when it holds at least one entry, RFCCompany is not
            // consulted at all. Only the stored RFC is trimmed, so rfcEmisor must arrive without
            // surrounding spaces. Case is ignored, so 'abc010101ab1' matches 'ABC010101AB1'.
            if (_CompConInfos != null && _CompConInfos.Any())
            {
                // Exists runs over a copy of the list and returns true at the first company whose
                // trimmed RFC matches. A null rfcEmisor compares unequal to every entry, so the
                // result is false.
                return _CompConInfos.ToList().Exists(x => x.RFC.Trim().Equals(rfcEmisor, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                // This is the fallback when no company list is loaded. RFCCompany must be non-null
                // here, because Trim is called on it directly.
                return LoaderSettings.RFCCompany.Trim().Equals(rfcEmisor, StringComparison.OrdinalIgnoreCase);
            }


        }

		/// <summary>
		/// Determina tal part (RFC local) tiene los datos comunes para realizar la busqueda del mismo en el RFC de la nómina.
		/// </summary>
		/// <param name="rfcReceptor">RFC local</param>
		private bool IsGardaZo(string rfcReceptor)
        {
            // Same test as IsDalvatix, applied to the receiver RFC. It matches any company in
            // _CompConInfos, or RFCCompany when that list is null or empty.
            if (_CompConInfos != null && _CompConInfos.Any())
            {
                // As in the emitter test, only the stored RFC is trimmed. A receiver RFC with
                // trailing spaces therefore finds no match, even when its letters are equal.
                return _CompConInfos.ToList().Exists(x => x.RFC.Trim().Equals(rfcReceptor, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                // The single configured RFC is used only when the company list is null or empty.
                return LoaderSettings.RFCCompany.Trim().Equals(rfcReceptor, StringComparison.OrdinalIgnoreCase);
            }

        }

        /// <summary>
        /// Obtiene las configuraciones de la agrupación asociada a la compañia local especificada en el LoaderSettings.
        /// </summary>
        /// <param name="origen"> Registro Patronal</param>
        /// <param name="tipoComprobante">Tipo de comprobante asociado al Xml de la Nomina</param>
        private int GetAgrupacionId(string origen, string tipoComprobante)
        {
            AroupingsDto Agrupaciones;
            // LoaderSettings.Aroupings doubles as a cache. Once it is set, every later call
            // searches the stored list and does not call LoaderQuerys again.
            if (LoaderSettings.Aroupings != null)
            {

                // All three conditions use ordinal, case-sensitive string equality. The grouping
                // must be named exactly 'Sin clasificar', and its Source and TypeCFDI must match
                // origen and tipoComprobante character for character. Find returns the first match
                // in list order.
                Agrupaciones = LoaderSettings.Aroupings.Find(x => x.Source == origen && x.TypeCFDI == tipoComprobante && x.Name == "Sin clasificar");
                if (Agrupaciones == null)
                {
                    // 0 means that no unclassified grouping exists for this origin and voucher
                    // type. Callers receive it as an ordinary id value, not as an error.
                    return 0;
                }
                else
                {
                    return Agrupaciones.Id;
                }
            }
            else
            {
                // On the first call, the unclassified groupings are fetched and kept on
                // LoaderSettings, so the branch above serves every later lookup.
                LoaderSettings.Aroupings = LoaderQuerys.GetAgrupacionSinClasificar();
                Agrupaciones = LoaderSettings.Aroupings.Find(x => x.Source == origen && x.TypeCFDI == tipoComprobante && x.Name == "Sin clasificar");
                if (Agrupaciones == null)
                {
                    // This branch has the same no-match result as above, so a freshly loaded list
                    // that lacks the combination also yields 0.
                    return 0;
                }
                else
                {
                    return Agrupaciones.Id;
                }
            }


        }

        /// <summary>
        /// Returns null when Ds is null, has no Nomina table, or that table is empty. Otherwise the
        /// header comes from row 0 of Nomina, and deductions, disabilities and other payments come
        /// from Ds. Emisor, Receptor and Percepciones come from parsing the nomina12:Nomina element
        /// in Comprobante.Complemento.Any. Every failure reaches the caller as a plain Exception
        /// from the catch at the end.
        /// </summary>
        private CFDlibSerializer.Entities.Nomina12.NominaEntity CreateNomina12Object4_0(DataSet Ds, Comprobante Comprobante)
        {
            try
            {
                CFDlibSerializer.Entities.Nomina12.NominaEntity nominaEntity = new CFDlibSerializer.Entities.Nomina12.NominaEntity();
                // Only the first Nomina row is read for the header values, so a DataSet carrying
                // several Nomina rows contributes just its first.
                if (Ds != null && Ds.Tables.Contains("Nomina") && Ds.Tables["Nomina"].Rows.Count > 0)
                {

                    if (Ds.Tables["Nomina"].Columns.Contains("Version"))
                    {
                        // Text columns are copied through ToString, so a DBNull value becomes an
                        // empty string rather than null.
                        nominaEntity.Version = Ds.Tables["Nomina"].Rows[0]["Version"].ToString();
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("TipoNomina"))
                    {
                        nominaEntity.TipoNomina = Ds.Tables["Nomina"].Rows[0]["TipoNomina"].ToString();
                    }
                    // Decimal fields need both the column and a non-DBNull value; otherwise the
                    // property keeps its default. Convert.ToDecimal(string) parses with the
                    // current culture, so the decimal separator in the data must match that
                    // culture.
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalPercepciones") && Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"] != DBNull.Value)
                    {
                        nominaEntity.TotalPercepciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"].ToString());
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalDeducciones") && Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"] != DBNull.Value)
                    {
                        nominaEntity.TotalDeducciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"].ToString());
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalOtrosPagos") && Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"] != DBNull.Value)
                    {
                        nominaEntity.TotalOtrosPagos = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"].ToString());
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("NumDiasPagados") && Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"] != DBNull.Value)
                    {
                        nominaEntity.NumDiasPagados = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"].ToString());
                    }
                    // Date columns are checked for presence only. A DBNull value turns into an
                    // empty string, which DateTime.Parse rejects with a FormatException that the
                    // catch below rewraps.
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaInicialPago"))
                    {
                        nominaEntity.FechaInicialPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaInicialPago"].ToString());
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaFinalPago"))
                    {
                        nominaEntity.FechaFinalPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaFinalPago"].ToString());
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaPago"))
                    {
                        nominaEntity.FechaPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaPago"].ToString());
                    }
                    // When the Deducciones table is absent or empty, nominaEntity.Deducciones
                    // stays unset and the Deduccion table is not read at all.
                    if (Ds.Tables.Contains("Deducciones") && Ds.Tables["Deducciones"].Rows.Count > 0)
                    {
                        nominaEntity.Deducciones = new DeduccionesEntity();
                        // Only row 0 of Deducciones supplies the two totals. Further rows are
                        // ignored.
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalImpuestosRetenidos") && Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"] != DBNull.Value)
                        {
                            nominaEntity.Deducciones.TotalImpuestosRetenidos = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"].ToString());
                        }
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalOtrasDeducciones") && Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"] != DBNull.Value)
                        {
                            nominaEntity.Deducciones.TotalOtrasDeducciones = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"].ToString());
                        }

                        // Every row in the Deduccion table is added, with no filter by parent row,
                        // so the list holds all deduction rows present in Ds.
                        if (Ds.Tables.Contains("Deduccion") && Ds.Tables["Deduccion"].Rows.Count > 0)
                        {
                            nominaEntity.Deducciones.Deducciones = new List<DeduccionEntity>();
                            foreach (DataRow item in Ds.Tables["Deduccion"].Rows)
                            {
                                DeduccionEntity deduccion = new DeduccionEntity();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Clave"))
                                {
                                    deduccion.Clave = item["Clave"].ToString();
                                }
                                if (Ds.Tables["Deduccion"].Columns.Contains("Concepto"))
                                {
                                    deduccion.Concepto = item["Concepto"].ToString();
                                }
                                // The amount follows the same guard as the header decimals. A row
                                // with a DBNull Importe is still added, with Importe left at its
                                // default.
                                if (Ds.Tables["Deduccion"].Columns.Contains("Importe") && item["Importe"] != DBNull.Value)
                                {
                                    deduccion.Importe = Convert.ToDecimal(item["Importe"].ToString());
                                }
                                if (Ds.Tables["Deduccion"].Columns.Contains("TipoDeduccion"))
                                {
                                    deduccion.TipoDeduccion = item["TipoDeduccion"].ToString();
                                }
                                nominaEntity.Deducciones.Deducciones.Add(deduccion);

                            }
                        }
                        else
                        {
                            // A Deducciones node without any Deduccion rows stops the whole build.
                            // This exception is caught by the outer catch and rethrown with its
                            // stack trace appended to the message.
                            throw new Exception("Este archivo no tiene nodo deduccion.");
                        }

                    }
                    // Both the container table Incapacidades and the item table Incapacidad must
                    // exist. Rows of Incapacidad alone are not enough, and in that case
                    // Incapacidades stays unset.
                    if (Ds.Tables.Contains("Incapacidades") && Ds.Tables.Contains("Incapacidad") && Ds.Tables["Incapacidad"].Rows.Count > 0)
                    {
                        nominaEntity.Incapacidades = new List<IncapacidadEntity>();

                        foreach (DataRow item in Ds.Tables["Incapacidad"].Rows)
                        {
                            IncapacidadEntity incapacidad = new IncapacidadEntity();
                            if (Ds.Tables["Incapacidad"].Columns.Contains("ImporteMonetario") && item["ImporteMonetario"] != DBNull.Value)
                            {
                                incapacidad.ImporteMonetario = Convert.ToDecimal(item["ImporteMonetario"].ToString());
                            }
                            if (Ds.Tables["Incapacidad"].Columns.Contains("DiasIncapacidad") && item["DiasIncapacidad"] != DBNull.Value)
                            {
                                // Convert.ToInt32 parses the text as an integer, so a fractional
                                // value such as '3.5' throws a FormatException and aborts the
                                // build.
                                incapacidad.DiasIncapacidad = Convert.ToInt32(item["DiasIncapacidad"].ToString());
                            }
                            if (Ds.Tables["Incapacidad"].Columns.Contains("TipoIncapacidad"))
                            {
                                incapacidad.TipoIncapacidad = item["TipoIncapacidad"].ToString();
                            }

                            nominaEntity.Incapacidades.Add(incapacidad);

                        }
                    }

                    // This uses the same container-plus-item requirement as the disabilities
                    // block, with OtrosPagos and OtroPago. Every OtroPago row yields one entry.
                    if (Ds.Tables.Contains("OtrosPagos") && Ds.Tables.Contains("OtroPago") && Ds.Tables["OtroPago"].Rows.Count > 0)
                    {

                        nominaEntity.OtrosPagos = new List<OtroPagoEntity>();

                        foreach (DataRow item in Ds.Tables["OtroPago"].Rows)
                        {

                            OtroPagoEntity otroPago = new OtroPagoEntity();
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
                            if (Ds.Tables["OtroPago"].Columns.Contains("Importe") && item["Importe"] != DBNull.Value)
                            {
                                otroPago.Importe = Convert.ToDecimal(item["Importe"].ToString());
                            }


                            // Unlike the top-level lists, subsidy rows are limited to those that
                            // ChildRowsOfOtroPago returns for the current OtroPago row. Each
                            // returned row overwrites the previous one, so the last is kept. With
                            // none, SubsidioAlEmpleo stays unset.
                            if (Ds.Tables.Contains("SubsidioAlEmpleo"))
                            {
                                foreach (DataRow subsidioR in ChildRowsOfOtroPago(item, Ds.Tables["SubsidioAlEmpleo"]))
                                {
                                    SubsidioAlEmpleoEntity subsdioEmpleo = new SubsidioAlEmpleoEntity();
                                    if (Ds.Tables["SubsidioAlEmpleo"].Columns.Contains("SubsidioCausado") && subsidioR["SubsidioCausado"] != DBNull.Value)
                                    {
                                        subsdioEmpleo.SubsidioCausado = Convert.ToDecimal(subsidioR["SubsidioCausado"].ToString());
                                    }

                                    otroPago.SubsidioAlEmpleo = subsdioEmpleo;
                                }

                            }

                            // Compensation rows are matched to the current OtroPago the same way,
                            // with the same rule that the last row is kept.
                            if (Ds.Tables.Contains("CompensacionSaldosAFavor"))
                            {
                                foreach (DataRow compensacionR in ChildRowsOfOtroPago(item, Ds.Tables["CompensacionSaldosAFavor"]))
                                {
                                    CompensacionSaldosAFavorEntity compensacion = new CompensacionSaldosAFavorEntity();
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("SaldoAFavor") && compensacionR["SaldoAFavor"] != DBNull.Value)
                                    {
                                        compensacion.SaldoAFavor = Convert.ToDecimal(compensacionR["SaldoAFavor"].ToString());
                                    }
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("Año"))
                                    {
                                        // Año has no DBNull check, so an empty value makes
                                        // int.Parse throw, which ends the build through the outer
                                        // catch.
                                        compensacion.Año = int.Parse(compensacionR["Año"].ToString());
                                    }
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("RemanenteSalFav") && compensacionR["RemanenteSalFav"] != DBNull.Value)
                                    {
                                        compensacion.RemanenteSalFav = Convert.ToDecimal(compensacionR["RemanenteSalFav"].ToString());
                                    }

                                    otroPago.CompensacionSaldosAFavor = compensacion;
                                }

                            }

                            // The entry is added even when it carries none of the known columns,
                            // so the list length always equals the OtroPago row count.
                            nominaEntity.OtrosPagos.Add(otroPago);

                        }

                    }
                    // Comprobante and its Complemento must be non-null here; a null reference
                    // throws inside the try and is rewrapped. A null or empty Any array skips all
                    // XML parsing, which leaves Emisor, Receptor and Percepciones unset.
                    if (Comprobante.Complemento.Any != null)
                    {
                        if (Comprobante.Complemento.Any.Length > 0)
                        {
                            foreach (XmlElement element in Comprobante.Complemento.Any)
                            {
                                // The test is on the qualified name including the prefix, so the
                                // complement is found only when the document uses the nomina12
                                // prefix. If several such elements appear, later ones overwrite
                                // the parts set by earlier ones.
                                if (element.Name == "nomina12:Nomina")
                                {
                                    // GetElementsByTagName searches all descendants, and only the
                                    // first nomina12:Emisor found is parsed.
                                    if (element.GetElementsByTagName("nomina12:Emisor").Count > 0)
                                    {
                                        nominaEntity.Emisor = new EmisorEntity();
                                        // The element's markup is read again as a fragment into a
                                        // fresh DataSet. ReadXml then infers a table for the
                                        // Emisor attributes and further tables for nested
                                        // elements.
                                        XmlTextReader readers = new XmlTextReader(element.GetElementsByTagName("nomina12:Emisor").Item(0).OuterXml, XmlNodeType.Element, null);
                                        DataSet dataSet = new DataSet();
                                        dataSet.ReadXml(readers);
                                        if (dataSet.Tables.Count > 0)
                                        {
                                            DataTable dtEmisor = new DataTable();
                                            dtEmisor = dataSet.Tables[0];
                                            // Each row writes the same three properties, so if the
                                            // table held more than one row, the last row's values
                                            // would remain.
                                            foreach (DataRow dr in dtEmisor.Rows)
                                            {
                                                if (dtEmisor.Columns.Contains("RfcPatronOrigen"))
                                                    nominaEntity.Emisor.RfcPatronOrigen = dr["RfcPatronOrigen"].ToString();
                                                if (dtEmisor.Columns.Contains("Curp"))
                                                    nominaEntity.Emisor.Curp = dr["Curp"].ToString();
                                                if (dtEmisor.Columns.Contains("RegistroPatronal"))
                                                    nominaEntity.Emisor.RegistroPatronal = dr["RegistroPatronal"].ToString();
                                            }

                                        }
                                        // Nodo EntidadSNCF
                                        if (dataSet.Tables.Contains("EntidadSNCF"))
                                        {
                                            // The placeholder set here is replaced by the entity
                                            // built for each EntidadSNCF row, so the last row is
                                            // kept. With no rows, the empty placeholder remains.
                                            nominaEntity.Emisor.EntidadSNCF = new EntidadSNCFEntity();
                                            foreach (DataRow item in dataSet.Tables["EntidadSNCF"].Rows)
                                            {
                                                EntidadSNCFEntity entidadSNCF = new EntidadSNCFEntity();
                                                if (dataSet.Tables["EntidadSNCF"].Columns.Contains("OrigenRecurso"))
                                                {
                                                    entidadSNCF.OrigenRecurso = item["OrigenRecurso"].ToString();
                                                }
                                                if (dataSet.Tables["EntidadSNCF"].Columns.Contains("MontoRecursoPropio") && item["MontoRecursoPropio"] != DBNull.Value)
                                                {
                                                    entidadSNCF.MontoRecursoPropio = Convert.ToDecimal(item["MontoRecursoPropio"].ToString());
                                                }
                                                // This assignment replaces, rather than collects,
                                                // which differs from how SubContratacion rows are
                                                // handled below.
                                                nominaEntity.Emisor.EntidadSNCF = entidadSNCF;
                                            }
                                        }
                                    }
                                    if (element.GetElementsByTagName("nomina12:Receptor").Count > 0)
                                    {
                                        nominaEntity.Receptor = new ReceptorEntity();
                                        XmlTextReader readers = new XmlTextReader(element.GetElementsByTagName("nomina12:Receptor").Item(0).OuterXml, XmlNodeType.Element, null);
                                        DataSet dataSet = new DataSet();
                                        dataSet.ReadXml(readers);
                                        DataTable dtReceptor = new DataTable();
                                        // Tables[0] is read without the count check used for
                                        // Emisor. This branch therefore expects ReadXml to have
                                        // produced at least one table; an empty result throws, and
                                        // the outer catch rewraps it.
                                        dtReceptor = dataSet.Tables[0];
                                        foreach (DataRow dr in dtReceptor.Rows)
                                        {
                                            if (dtReceptor.Columns.Contains("ClaveEntFed"))
                                                nominaEntity.Receptor.ClaveEntFed = dr["ClaveEntFed"].ToString();

                                            // Salaries use the same DBNull guard as the other
                                            // decimals and parse with the current culture.
                                            if (dtReceptor.Columns.Contains("SalarioDiarioIntegrado") && dr["SalarioDiarioIntegrado"] != DBNull.Value)
                                                nominaEntity.Receptor.SalarioDiarioIntegrado = Convert.ToDecimal(dr["SalarioDiarioIntegrado"].ToString());

                                            if (dtReceptor.Columns.Contains("SalarioBaseCotApor") && dr["SalarioBaseCotApor"] != DBNull.Value)
                                                nominaEntity.Receptor.SalarioBaseCotApor = Convert.ToDecimal(dr["SalarioBaseCotApor"].ToString());

                                            if (dtReceptor.Columns.Contains("Banco"))
                                                nominaEntity.Receptor.Banco = dr["Banco"].ToString();

                                            if (dtReceptor.Columns.Contains("PeriodicidadPago"))
                                                nominaEntity.Receptor.PeriodicidadPago = dr["PeriodicidadPago"].ToString();

                                            if (dtReceptor.Columns.Contains("RiesgoPuesto"))
                                                nominaEntity.Receptor.RiesgoPuesto = dr["RiesgoPuesto"].ToString();

                                            if (dtReceptor.Columns.Contains("Puesto"))
                                                nominaEntity.Receptor.Puesto = dr["Puesto"].ToString();

                                            if (dtReceptor.Columns.Contains("Departamento"))
                                                nominaEntity.Receptor.Departamento = dr["Departamento"].ToString();

                                            if (dtReceptor.Columns.Contains("NumEmpleado"))
                                                nominaEntity.Receptor.NumEmpleado = dr["NumEmpleado"].ToString();

                                            if (dtReceptor.Columns.Contains("TipoRegimen"))
                                                nominaEntity.Receptor.TipoRegimen = dr["TipoRegimen"].ToString();

                                            if (dtReceptor.Columns.Contains("TipoJornada"))
                                                nominaEntity.Receptor.TipoJornada = dr["TipoJornada"].ToString();

                                            if (dtReceptor.Columns.Contains("Sindicalizado"))
                                                nominaEntity.Receptor.Sindicalizado = dr["Sindicalizado"].ToString();

                                            if (dtReceptor.Columns.Contains("TipoContrato"))
                                                nominaEntity.Receptor.TipoContrato = dr["TipoContrato"].ToString();

                                            // The column name contains the ü character, so it must
                                            // match the attribute name exactly as written in the
                                            // XML.
                                            if (dtReceptor.Columns.Contains("Antigüedad"))
                                                nominaEntity.Receptor.Antigüedad = dr["Antigüedad"].ToString();

                                            // Only the column's presence is checked. An empty or
                                            // DBNull start date makes DateTime.Parse throw and
                                            // aborts the whole build.
                                            if (dtReceptor.Columns.Contains("FechaInicioRelLaboral"))
                                                nominaEntity.Receptor.FechaInicioRelLaboral = DateTime.Parse(dr["FechaInicioRelLaboral"].ToString());

                                            if (dtReceptor.Columns.Contains("NumSeguridadSocial"))
                                                nominaEntity.Receptor.NumSeguridadSocial = dr["NumSeguridadSocial"].ToString();

                                            if (dtReceptor.Columns.Contains("Curp"))
                                                nominaEntity.Receptor.Curp = dr["Curp"].ToString();

                                            if (dtReceptor.Columns.Contains("CuentaBancaria"))
                                                nominaEntity.Receptor.CuentaBancaria = dr["CuentaBancaria"].ToString();


                                        }
                                        //SubContratacion
                                        if (dataSet.Tables.Contains("SubContratacion"))
                                        {
                                            // Unlike EntidadSNCF, every SubContratacion row is
                                            // kept in the list, in table order.
                                            nominaEntity.Receptor.SubContrataciones = new List<SubContratacionEntity>();
                                            foreach (DataRow item in dataSet.Tables["SubContratacion"].Rows)
                                            {
                                                SubContratacionEntity subContratacion = new SubContratacionEntity();
                                                if (dataSet.Tables["SubContratacion"].Columns.Contains("RfcLabora"))
                                                {
                                                    subContratacion.RfcLabora = item["RfcLabora"].ToString();
                                                }
                                                if (dataSet.Tables["SubContratacion"].Columns.Contains("PorcentajeTiempo") && item["PorcentajeTiempo"] != DBNull.Value)
                                                {
                                                    subContratacion.PorcentajeTiempo = Convert.ToDecimal(item["PorcentajeTiempo"].ToString());
                                                }
                                                nominaEntity.Receptor.SubContrataciones.Add(subContratacion);

                                            }
                                        }
                                    }
                                    // Percepciones is read straight from the DOM rather than
                                    // through a DataSet. Attributes are matched by name in the
                                    // switch, and any attribute not listed is ignored.
                                    if (element.GetElementsByTagName("nomina12:Percepciones").Count > 0)
                                    {
                                        nominaEntity.Percepciones = new PercepcionesEntity();
                                        foreach (XmlAttribute item in element.GetElementsByTagName("nomina12:Percepciones").Item(0).Attributes)
                                        {
                                            switch (item.Name)
                                            {
                                                case "TotalExento":
                                                    nominaEntity.Percepciones.TotalExento = Convert.ToDecimal(item.Value);
                                                    break;
                                                case "TotalGravado":
                                                    nominaEntity.Percepciones.TotalGravado = Convert.ToDecimal(item.Value);
                                                    break;
                                                case "TotalSueldos":
                                                    nominaEntity.Percepciones.TotalSueldos = Convert.ToDecimal(item.Value);
                                                    break;
                                            }
                                        }

                                        // The list is created even when no nomina12:Percepcion
                                        // elements exist, so callers see an empty list rather than
                                        // null.
                                        nominaEntity.Percepciones.Percepciones = new List<PercepcionEntity>();

                                        // The tag match is exact, so the container
                                        // nomina12:Percepciones is not picked up. Matches are
                                        // taken from the whole Nomina element, in document order.
                                        foreach (XmlNode item in element.GetElementsByTagName("nomina12:Percepcion"))
                                        {
                                            PercepcionEntity percepcion = new PercepcionEntity();
                                            // Perception amounts go through Convert.ToDecimal with
                                            // the current culture; a missing attribute leaves its
                                            // property at the default.
                                            foreach (XmlAttribute itemAttribute in item.Attributes)
                                            {
                                                switch (itemAttribute.Name)
                                                {
                                                    case "Clave":
                                                        percepcion.Clave = itemAttribute.Value;
                                                        break;
                                                    case "Concepto":
                                                        percepcion.Concepto = itemAttribute.Value;
                                                        break;
                                                    case "ImporteExento":
                                                        percepcion.ImporteExento = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "ImporteGravado":
                                                        percepcion.ImporteGravado = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "TipoPercepcion":
                                                        percepcion.TipoPercepcion = itemAttribute.Value;
                                                        break;
                                                }
                                            }

                                            List<HorasExtraEntity> horasExtraEntity;
                                            {
                                                // HorasExtra is always assigned, as an empty list
                                                // when the perception has no overtime children.
                                                horasExtraEntity = new List<HorasExtraEntity>();

                                                // Only direct children are inspected, so each
                                                // overtime element is attached to the perception
                                                // that contains it.
                                                foreach (XmlNode itemHorasExtra in item.ChildNodes)
                                                {
                                                    if (itemHorasExtra.Name.ToString() == "nomina12:HorasExtra")
                                                    {
                                                        HorasExtraEntity HoraExtra = new HorasExtraEntity();

                                                        foreach (XmlAttribute attributeHorasExtra in itemHorasExtra.Attributes)
                                                        {
                                                            switch (attributeHorasExtra.Name)
                                                            {
                                                                case "TipoHoras":
                                                                    HoraExtra.TipoHoras = attributeHorasExtra.Value;
                                                                    break;
                                                                case "Dias":
                                                                    // Dias and HorasExtra go through Convert.ToInt32, so
                                                                    // a non-integer value throws and aborts the build.
                                                                    HoraExtra.Dias = Convert.ToInt32(attributeHorasExtra.Value);
                                                                    break;
                                                                case "HorasExtra":
                                                                    HoraExtra.HorasExtra = Convert.ToInt32(attributeHorasExtra.Value);
                                                                    break;
                                                                case "ImportePagado":
                                                                    HoraExtra.ImportePagado = Convert.ToDecimal(attributeHorasExtra.Value);
                                                                    break;
                                                            }
                                                        }
                                                        horasExtraEntity.Add(HoraExtra);
                                                    }
                                                }

                                                percepcion.HorasExtra = horasExtraEntity;
                                            }

                                            // A second pass over the same children picks up
                                            // AccionesOTitulos. If more than one is present, the
                                            // last one is kept.
                                            foreach (XmlNode itemAccionesOTitulos in item.ChildNodes)
                                            {
                                                if (itemAccionesOTitulos.Name.ToString() == "nomina12:AccionesOTitulos")
                                                {
                                                    AccionesOTitulosEntity AccionesOTitulos = new AccionesOTitulosEntity();
                                                    foreach (XmlAttribute attributeHorasExtra in itemAccionesOTitulos.Attributes)
                                                    {
                                                        switch (attributeHorasExtra.Name)
                                                        {
                                                            case "ValorMercado":
                                                                AccionesOTitulos.ValorMercado = Convert.ToDecimal(attributeHorasExtra.Value);
                                                                break;
                                                            case "PrecioAlOtorgarse":
                                                                AccionesOTitulos.PrecioAlOtorgarse = Convert.ToDecimal(attributeHorasExtra.Value);
                                                                break;
                                                        }
                                                    }
                                                    percepcion.AccionesOTitulos = AccionesOTitulos;
                                                }
                                            }

                                            // Each Percepcion element adds exactly one entry,
                                            // whether or not it had overtime or shares children.
                                            nominaEntity.Percepciones.Percepciones.Add(percepcion);
                                        }

                                        // This loop runs only inside the Percepciones branch and
                                        // searches the whole Nomina element. Each match replaces
                                        // the previous one, so only the last
                                        // JubilacionPensionRetiro element ends up on Percepciones.
                                        foreach (XmlNode item in element.GetElementsByTagName("nomina12:JubilacionPensionRetiro"))
                                        {
                                            JubilacionPensionRetiroEntity jubilacionPensionRetiro = new JubilacionPensionRetiroEntity();

                                            foreach (XmlAttribute itemAttribute in item.Attributes)
                                            {
                                                switch (itemAttribute.Name)
                                                {
                                                    case "TotalUnaExhibicion":
                                                        jubilacionPensionRetiro.TotalUnaExhibicion = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "TotalParcialidad":
                                                        jubilacionPensionRetiro.TotalParcialidad = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "MontoDiario":
                                                        jubilacionPensionRetiro.MontoDiario = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "IngresoAcumulable":
                                                        jubilacionPensionRetiro.IngresoAcumulable = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "IngresoNoAcumulable":
                                                        jubilacionPensionRetiro.IngresoNoAcumulable = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                }
                                            }
                                            nominaEntity.Percepciones.JubilacionPensionRetiro = jubilacionPensionRetiro;
                                        }
                                        // Separación Indemnizacion
                                        foreach (XmlNode item in element.GetElementsByTagName("nomina12:SeparacionIndemnizacion"))
                                        {
                                            // SeparacionIndemnizacion follows the same pattern:
                                            // the last element wins, and NumAñosServicio is parsed
                                            // as an integer, so a fractional value throws.
                                            SeparacionIndemnizacionEntity separacion = new SeparacionIndemnizacionEntity();

                                            foreach (XmlAttribute itemAttribute in item.Attributes)
                                            {
                                                switch (itemAttribute.Name)
                                                {
                                                    case "NumAñosServicio":
                                                        separacion.NumAñosServicio = Convert.ToInt32(itemAttribute.Value);
                                                        break;
                                                    case "TotalPagado":
                                                        separacion.TotalPagado = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "UltimoSueldoMensOrd":
                                                        separacion.UltimoSueldoMensOrd = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "IngresoAcumulable":
                                                        separacion.IngresoAcumulable = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                    case "IngresoNoAcumulable":
                                                        separacion.IngresoNoAcumulable = Convert.ToDecimal(itemAttribute.Value);
                                                        break;
                                                }
                                            }
                                            nominaEntity.Percepciones.SeparacionIndemnizacion = separacion;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    // This is reached only when the Nomina table had rows. The entity may still
                    // lack any part whose source table or XML element was absent.
                    return nominaEntity;
                }
                return null;
            }
            catch (Exception ex)
            {

                // The rethrown Exception keeps the original message and stack trace only as text.
                // The original type and inner exception are not carried along, so callers can
                // catch only Exception.
                throw new Exception(ex.Message + "\n" + ex.StackTrace);
            }

        }

        /// <summary>
        /// Keeps a date only when it lies strictly between DateTime.MinValue and DateTime.MaxValue.
        /// For example, an unset DateTime, whose default equals MinValue, comes back as the current
        /// time, while any ordinary date is returned unchanged.
        /// </summary>
        private DateTime ValidDate(DateTime date)
        {
            if (date > DateTime.MinValue && date < DateTime.MaxValue)
            {
                return date;
            }
            else
            {
                // DateTime.Now is local time, so the substitute value depends on the clock and
                // time zone of the machine running the load.
                return DateTime.Now;
            }

        }

    }
}
