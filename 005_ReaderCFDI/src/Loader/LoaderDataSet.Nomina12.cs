/*
 * Turns the nomina12 payroll complement of a parsed CFDI Comprobante into typed entities, then
 * into one flat DataRow per payroll. CreateNomina12Object_List walks Complemento.Any and builds
 * one NominaEntity for each nomina12:Nomina element. It reads attributes by lower-cased name and
 * uses GetElementsByTagName to load the Emisor, Receptor, Percepciones, Deducciones, OtrosPagos
 * and Incapacidades sections. FillRowInfoNomina12 takes one such entity with its Comprobante and
 * UUID and writes payroll, employer, employee, address and total columns into a row supplied by
 * the caller. It finishes with a ClaveNomina key built from columns it has already written.
 */
using CFDlibSerializer.Entities.Cfd32;
using CFDlibSerializer.Entities.Nomina12;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using ReaderCFDI.SQL;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        #region "Nómina 1.2"
        /// <summary>
        /// Fills the supplied row in place and returns the same instance. Nomina supplies the
        /// payroll columns, Comprobante supplies series, folio, currency, payment and receiver
        /// address data, and UUID is used only for the ClaveNomina key. The row's table must define
        /// every column named below, because the DataRow string indexer throws ArgumentException
        /// for an unknown column. Inside the Emisor and Receptor branches, a null string is written
        /// as DBNull.Value.ToString(), which is String.Empty and not a database null. Real DBNull
        /// is written only in the else branches and for a few fixed columns.
        /// </summary>
        private DataRow FillRowInfoNomina12(Comprobante Comprobante, NominaEntity Nomina, DataRow Row, string UUID)
        {

            // Version and TipoNomina are copied without a null check. A missing attribute
            // therefore stores whatever the entity holds.
            Row["Version"] = Nomina.Version;
            Row["TipoNomina"] = Nomina.TipoNomina;
            // Any payment date whose year is below 1753 is replaced by 1754-01-01. For example,
            // 0001-01-01 has Year 1 and is stored as 1754-01-01, while 2018-08-15 is stored
            // unchanged. The same rule is applied to the initial and final period dates.
            Row["FechaPago"] = Nomina.FechaPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaPago;
            Row["FechaInicialPago"] = Nomina.FechaInicialPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaInicialPago;
            Row["FechaFinalPago"] = Nomina.FechaFinalPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaFinalPago;
            // NumDiasPagados holds the decimal parsed from the numdiaspagados attribute, so
            // fractional day counts such as 15.5 survive.
            Row["NumDiasPagados"] = Nomina.NumDiasPagados;
            // When the payroll has no Emisor, all five employer columns get real DBNull. The
            // employer branch writes empty strings for missing text attributes instead.
            if (Nomina.Emisor != null)
            {
                // A null CURP becomes an empty string here, so a consumer cannot use a database
                // null check to tell "no emitter CURP" apart from "no emitter section".
                Row["EmisorCurp"] = Nomina.Emisor.Curp == null ? DBNull.Value.ToString() : Nomina.Emisor.Curp;
                Row["RegistroPatronal"] = Nomina.Emisor.RegistroPatronal == null ? DBNull.Value.ToString() : Nomina.Emisor.RegistroPatronal;
                Row["RfcPatronOrigen"] = Nomina.Emisor.RfcPatronOrigen == null ? DBNull.Value.ToString() : Nomina.Emisor.RfcPatronOrigen;
                // OrigenRecurso and MontoRecursoPropio come only from the nested EntidadSNCF
                // object. If it is null, both columns get real DBNull.
                if (Nomina.Emisor.EntidadSNCF != null)
                {
                    Row["OrigenRecurso"] = Nomina.Emisor.EntidadSNCF.OrigenRecurso == null ? DBNull.Value.ToString() : Nomina.Emisor.EntidadSNCF.OrigenRecurso;
                    // A zero amount is treated as absent and stored as DBNull. The (object) cast
                    // gives both branches of the conditional a common type, so DBNull and decimal
                    // can share one expression.
                    Row["MontoRecursoPropio"] = Nomina.Emisor.EntidadSNCF.MontoRecursoPropio == 0 ? (object)DBNull.Value : Nomina.Emisor.EntidadSNCF.MontoRecursoPropio;
                }
                else
                {
                    Row["OrigenRecurso"] = DBNull.Value;
                    Row["MontoRecursoPropio"] = DBNull.Value;
                }
            }
            else
            {
                // No Emisor section, so the employer columns are cleared with true DBNull values.
                Row["EmisorCurp"] = DBNull.Value;
                Row["RegistroPatronal"] = DBNull.Value;
                Row["RfcPatronOrigen"] = DBNull.Value;
                Row["OrigenRecurso"] = DBNull.Value;
                Row["MontoRecursoPropio"] =DBNull.Value;
            }

            // Employee columns follow the same pattern: text attributes fall back to an empty
            // string, and the whole group becomes DBNull only when Receptor itself is null.
            if (Nomina.Receptor != null)
            {
                // The CURP column here is the employee's. The emitter's CURP goes to EmisorCurp
                // above.
                Row["CURP"] = Nomina.Receptor.Curp == null ? DBNull.Value.ToString() : Nomina.Receptor.Curp;
                Row["NumSeguridadSocial"] = Nomina.Receptor.NumSeguridadSocial == null ? DBNull.Value.ToString() : Nomina.Receptor.NumSeguridadSocial;
                // The start-of-employment date gets the same year-below-1753 clamp to 1754-01-01
                // as the payment dates.
                Row["FechaInicioRelLaboral"] = Nomina.Receptor.FechaInicioRelLaboral.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.Receptor.FechaInicioRelLaboral;
                Row["Antiguedad"] = Nomina.Receptor.Antigüedad == null ? DBNull.Value.ToString() : Nomina.Receptor.Antigüedad;
                // TipoContrato was already trimmed at parse time. Trimming again here keeps the
                // stored value free of surrounding spaces even if the entity was filled another
                // way.
                Row["TipoContrato"] = Nomina.Receptor.TipoContrato == null ? DBNull.Value.ToString() : Nomina.Receptor.TipoContrato?.Trim();
                Row["Sindicalizado"] = Nomina.Receptor.Sindicalizado == null ? DBNull.Value.ToString() : Nomina.Receptor.Sindicalizado;
                Row["TipoJornada"] = Nomina.Receptor.TipoJornada == null ? DBNull.Value.ToString() : Nomina.Receptor.TipoJornada;
                Row["TipoRegimen"] = Nomina.Receptor.TipoRegimen == null ? DBNull.Value.ToString() : Nomina.Receptor.TipoRegimen;
                Row["NumEmpleado"] = Nomina.Receptor.NumEmpleado == null ? DBNull.Value.ToString() : Nomina.Receptor.NumEmpleado;
                Row["Departamento"] = Nomina.Receptor.Departamento == null ? DBNull.Value.ToString() : Nomina.Receptor.Departamento;
                // Only Puesto goes through CLS_LoaderQuerys.sqlEscape before storage. Every other
                // text column in this method is stored exactly as read.
                Row["Puesto"] = Nomina.Receptor.Puesto == null ? DBNull.Value.ToString() : CLS_LoaderQuerys.sqlEscape(Nomina.Receptor.Puesto);
                Row["RiesgoPuesto"] = Nomina.Receptor.RiesgoPuesto == null ? DBNull.Value.ToString() : Nomina.Receptor.RiesgoPuesto;
                Row["PeriodicidadPago"] = Nomina.Receptor.PeriodicidadPago == null ? DBNull.Value.ToString() : Nomina.Receptor.PeriodicidadPago;
                Row["Banco"] = Nomina.Receptor.Banco == null ? DBNull.Value.ToString() : Nomina.Receptor.Banco;
                Row["CuentaBancaria"] = Nomina.Receptor.CuentaBancaria == null ? DBNull.Value.ToString() : Nomina.Receptor.CuentaBancaria;
                // Salary amounts keep zero as zero, unlike MontoRecursoPropio above, which maps
                // zero to DBNull. Both salary columns therefore always hold a decimal when
                // Receptor exists.
                Row["SalarioBaseCotApor"] = Nomina.Receptor.SalarioBaseCotApor == decimal.Zero ? decimal.Zero : Nomina.Receptor.SalarioBaseCotApor;
                Row["SalarioDiarioIntegrado"] = Nomina.Receptor.SalarioDiarioIntegrado == decimal.Zero ? decimal.Zero : Nomina.Receptor.SalarioDiarioIntegrado;
                // ClaveEntFed is trimmed both here and at parse time, like TipoContrato.
                Row["ClaveEntFed"] = Nomina.Receptor.ClaveEntFed == null ? DBNull.Value.ToString() : Nomina.Receptor.ClaveEntFed?.Trim();
            }
            else
            {
                // Without a Receptor section, every employee column including the salary amounts
                // becomes DBNull. This is also why the later ClaveNomina call sees an empty
                // employee number.
                Row["CURP"] = DBNull.Value;
                Row["NumSeguridadSocial"] = DBNull.Value;
                // The start date is DBNull here, while the Receptor branch always writes a date,
                // clamped if needed.
                Row["FechaInicioRelLaboral"] = DBNull.Value;
                Row["Antiguedad"] = DBNull.Value;
                Row["TipoContrato"] = DBNull.Value;
                Row["Sindicalizado"] = DBNull.Value;
                Row["TipoJornada"] = DBNull.Value;
                Row["TipoRegimen"] = DBNull.Value;
                Row["NumEmpleado"] = DBNull.Value;
                Row["Departamento"] = DBNull.Value;
                Row["Puesto"] = DBNull.Value;
                Row["RiesgoPuesto"] = DBNull.Value;
                Row["PeriodicidadPago"] = DBNull.Value;
                Row["Banco"] = DBNull.Value;
                Row["CuentaBancaria"] = DBNull.Value;
                Row["SalarioBaseCotApor"] = DBNull.Value;
                Row["SalarioDiarioIntegrado"] = DBNull.Value;
                Row["ClaveEntFed"] = DBNull.Value;
                // SubRFCLabora and SubPorcentajeTiempo are written only in this branch. When
                // Receptor exists this method leaves them as the row already had them and does not
                // read Receptor.SubContrataciones.
                Row["SubRFCLabora"] = DBNull.Value;
                Row["SubPorcentajeTiempo"] = DBNull.Value;
            }
            // String concatenation treats a null serie or folio as empty. For example, serie "A"
            // and folio "123" give "A123", and a null serie with folio "123" gives "123".
            Row["Series_Folios"] = Comprobante.serie + Comprobante.folio;
            Row["Folio"] = Comprobante.folio;
            Row["Serie"] = Comprobante.serie;
            // Sucursal is always the constant 1 for rows filled here.
            Row["Sucursal"] = 1;
            Row["Moneda"] = Comprobante.Moneda;
            // Only TipoCambio is null-checked among the Comprobante fields. Moneda, the payment
            // fields and the receiver fields are copied as they are.
            Row["TipodeCambio"] = Comprobante.TipoCambio == null ? DBNull.Value.ToString() : Comprobante.TipoCambio;
            // NoControl, Email and IVAImporte are always DBNull for payroll rows filled by this
            // method.
            Row["NoControl"] = DBNull.Value;
            Row["MetodoPago"] = Comprobante.metodoDePago;
            Row["CondicionesDePago"] = Comprobante.condicionesDePago;
            Row["FormaPago"] = Comprobante.formaDePago;
            // This line and the address block below need Comprobante.Receptor, and
            // Receptor.Domicilio, to be non-null. Otherwise the property access throws
            // NullReferenceException.
            Row["RFC"] = Comprobante.Receptor.rfc;
            Row["RazonSocial"] = Comprobante.Receptor.nombre;

            #region "****** 03/08/2018  7:50:54 p. m. *******"
            // The receiver address is copied field by field from the Comprobante's
            // Receptor.Domicilio with no null or empty handling.
            Row["Calle"] = Comprobante.Receptor.Domicilio.calle;
            Row["NoExterior"] = Comprobante.Receptor.Domicilio.noExterior;
            Row["NoInterior"] = Comprobante.Receptor.Domicilio.noInterior;
            Row["Referencia"] = Comprobante.Receptor.Domicilio.referencia;
            Row["Colonia"] = Comprobante.Receptor.Domicilio.colonia;
            Row["Localidad"] = Comprobante.Receptor.Domicilio.localidad;
            Row["Municipio"] = Comprobante.Receptor.Domicilio.municipio;
            Row["Estado"] = Comprobante.Receptor.Domicilio.estado;
            Row["Pais"] = Comprobante.Receptor.Domicilio.pais;
            Row["CodigoPostal"] = Comprobante.Receptor.Domicilio.codigoPostal;
            #endregion

            Row["Email"] = DBNull.Value;
            // Subtotal adds perceptions and other payments but leaves deductions out. For example,
            // TotalPercepciones 10000 and TotalOtrosPagos 500 give 10500.
            Row["Subtotal"] = Nomina.TotalPercepciones + Nomina.TotalOtrosPagos;
            Row["IVAImporte"] = DBNull.Value;
            // The status text is set unconditionally here. Any failure earlier in this method
            // throws before reaching this line.
            Row["ErrorMessage"] = "Importado OK";
            // Total is perceptions plus other payments minus deductions. Continuing the example,
            // 10000 + 500 - 1500 = 9000.
            Row["Total"] = Nomina.TotalPercepciones + 
                        Nomina.TotalOtrosPagos - 
                        Nomina.TotalDeducciones;
            // Only the first concepto's description is used, so the Comprobante must have at least
            // one concepto, or the index throws.
            Row["ConceptoPago"] = Comprobante.Conceptos[0].descripcion;
            // The key is built from values read back from the row after they were written, so this
            // line must stay after RFC, NumEmpleado and ConceptoPago are set. When Receptor is
            // null, NumEmpleado holds DBNull, whose ToString is empty. The period dates are passed
            // as parsed, not as the clamped values stored in the row.
            Row["ClaveNomina"] = CrearClaveNomina(Row["RFC"].ToString().Trim(), Row["NumEmpleado"].ToString().Trim(), Nomina.FechaInicialPago, Nomina.FechaFinalPago, Row["ConceptoPago"].ToString().Trim(), UUID);

            // The overtime and incapacity columns always receive the string "0". The parsed
            // HorasExtra and Incapacidades lists are not read by this method.
            Row["DiasHorasExtra"] = "0";
            Row["HorasExtra"] = "0";
            Row["ImportePagadoHorasExtra"] = "0";
            Row["HorasExtra"] = "0";
            Row["TipoHorasExtra"] = "0";
            Row["DescuentoIncapacidad"] = "0";
            Row["DiasIncapacidad"] = "0";
            Row["TipoIncapacidad"] = "0";
            // Returns the same row it was given, now filled. It is not added to any table here.
            return Row;
        }
        /// <summary>
        /// Returns null when Complemento.Any is null or empty. It returns an empty list when
        /// elements exist but none is named nomina12:Nomina, and otherwise one entity per
        /// nomina12:Nomina element in document order. Attribute names are lower-cased before
        /// matching, so their casing in the XML does not matter, and attributes with no matching
        /// case are ignored. Child searches start from the current Nomina element, so data from two
        /// payroll complements never mixes.
        /// </summary>
        private List<NominaEntity> CreateNomina12Object_List(Comprobante Comprobante)
        {
            // Every failure inside, such as a FormatException from Convert.ToDecimal on
            // non-numeric text, ends up in the catch below.
            try
            {
                // Collects one entity per payroll complement. It is returned even if it stays
                // empty.
                List<NominaEntity> NominaComp = new List<NominaEntity>();

                // A missing or empty Any list yields null rather than an empty list, so callers
                // must handle both results.
                if (Comprobante.Complemento.Any == null)
                {
                    return null;
                }
                if (Comprobante.Complemento.Any.Count == 0)
                {
                    return null;
                }
                // Each item of Any is cast to XmlElement as the loop runs. Elements with other
                // names are skipped by the check below.
                foreach (XmlElement it in Comprobante.Complemento.Any)
                {
                    // The comparison uses the qualified name, so the complement must use exactly
                    // the nomina12 prefix to be recognised.
                    if (it.Name == "nomina12:Nomina")
                    {
                        NominaEntity Nomina = new NominaEntity();

                        // Reads the root Nomina attributes. Amounts go through Convert.ToDecimal
                        // and dates through Convert.ToDateTime, both of which throw on text they
                        // cannot parse.
                        foreach (XmlAttribute item in it.Attributes)
                        {

                            // Lower-casing lets, for example, TotalPercepciones and
                            // totalpercepciones both hit the same case.
                            switch (item.Name.ToLower())
                            {
                                case "version":
                                    Nomina.Version = item.Value;
                                    break;
                                case "tiponomina":
                                    Nomina.TipoNomina = item.Value;
                                    break;
                                case "totalpercepciones":
                                    // The three totals read here feed Subtotal and Total in
                                    // FillRowInfoNomina12.
                                    Nomina.TotalPercepciones = Convert.ToDecimal(item.Value);
                                    break;
                                case "totaldeducciones":
                                    Nomina.TotalDeducciones = Convert.ToDecimal(item.Value);
                                    break;
                                case "totalotrospagos":
                                    Nomina.TotalOtrosPagos = Convert.ToDecimal(item.Value);
                                    break;
                                case "numdiaspagados":
                                    Nomina.NumDiasPagados = Convert.ToDecimal(item.Value);
                                    break;
                                case "fechainicialpago":
                                    // The period dates feed both the clamped date columns and the
                                    // ClaveNomina key in FillRowInfoNomina12.
                                    Nomina.FechaInicialPago = Convert.ToDateTime(item.Value);
                                    break;
                                case "fechafinalpago":
                                    Nomina.FechaFinalPago = Convert.ToDateTime(item.Value);
                                    break;
                                case "fechapago":
                                    Nomina.FechaPago = Convert.ToDateTime(item.Value);
                                    break;
                                default:
                                    // Inside this switch, continue moves straight to the next
                                    // attribute. Here that has the same effect as break, so
                                    // unknown attributes are ignored.
                                    continue;

                            }
                        }
                        #region "Carga Emisor"
                        // GetElementsByTagName returns matching descendants at any depth below the
                        // Nomina element. If more than one Emisor matches, each overwrites
                        // Nomina.Emisor and the last one wins.
                        foreach (XmlElement item in it.GetElementsByTagName("nomina12:Emisor"))
                        {

                            // Re-checks the qualified name of each match before reading it. The
                            // same guard pattern repeats for every section below.
                            if(item.Name == "nomina12:Emisor")
                            {
                                EmisorEntity Emisor = new EmisorEntity();
                                // Only curp, rfcpatronorigen and registropatronal are read from
                                // the Emisor. Other attributes fall to the default case.
                                foreach (XmlAttribute emisorAtt in item.Attributes)
                                {
                                    switch (emisorAtt.Name.ToLower())
                                    {
                                        case "curp":
                                            Emisor.Curp = emisorAtt.Value;
                                            break;
                                        case "rfcpatronorigen":
                                            Emisor.RfcPatronOrigen = emisorAtt.Value;
                                            break;
                                        case "registropatronal":
                                            Emisor.RegistroPatronal = emisorAtt.Value;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                // Searches for EntidadSNCF below this Emisor. Its two attributes
                                // are parsed into a temporary entity first.
                                foreach (XmlElement item1 in item.GetElementsByTagName("nomina12:EntidadSNCF"))
                                {
                                    if(item1.Name == "nomina12:EntidadSNCF")
                                    {
                                        EntidadSNCFEntity EntidadSNCF = new EntidadSNCFEntity();
                                        foreach (XmlAttribute item2 in item1.Attributes)
                                        {
                                            switch (item2.Name.ToLower())
                                            {
                                                case "origenrecurso":
                                                    EntidadSNCF.OrigenRecurso = item2.Value;
                                                    break;
                                                case "montorecursopropio":
                                                    EntidadSNCF.MontoRecursoPropio = Convert.ToDecimal(item2.Value);
                                                    break;
                                                default:
                                                    break;
                                            }

                                        }


                                        // The parsed values are copied onto Emisor.EntidadSNCF
                                        // rather than replacing it, so that property must be
                                        // non-null on a new EmisorEntity whenever this element is
                                        // present.
                                        Emisor.EntidadSNCF.OrigenRecurso = EntidadSNCF.OrigenRecurso;
                                        Emisor.EntidadSNCF.MontoRecursoPropio = EntidadSNCF.MontoRecursoPropio;
                                    }
                                }
                                // Assigned after all Emisor attributes and EntidadSNCF are read,
                                // so the Nomina never holds a half-filled Emisor from this loop.
                                Nomina.Emisor = Emisor;

                            }
                               
                        }
                        #endregion
                        #region Carga Receptor
                        // As with the Emisor, a repeated Receptor match overwrites the earlier
                        // one, and the last one wins.
                        foreach (XmlElement item in it.GetElementsByTagName("nomina12:Receptor"))
                        {
                            if (item.Name == "nomina12:Receptor")
                            {
                                ReceptorEntity Receptor = new ReceptorEntity();
                                // A fresh list is created per Receptor, so SubContrataciones is an
                                // empty list, never null, when none are present.
                                List<SubContratacionEntity> SubContrataciones = new List<SubContratacionEntity>();
                                foreach (XmlAttribute Receptorlle in item.Attributes)
                                {
                                    switch (Receptorlle.Name.ToLower())
                                    {
                                        case "curp":
                                            Receptor.Curp = Receptorlle.Value;
                                            break;
                                        case "numseguridadsocial":
                                            Receptor.NumSeguridadSocial = Receptorlle.Value;
                                            break;
                                        case "fechainiciorellaboral":
                                            // Convert.ToDateTime parses the start date. An
                                            // unparsable value throws and aborts the whole list
                                            // build.
                                            Receptor.FechaInicioRelLaboral = Convert.ToDateTime(Receptorlle.Value);
                                            break;
                                        // Lower-casing keeps the ü, so the case label must keep it
                                        // too for the attribute to match.
                                        case "antigüedad":
                                            Receptor.Antigüedad = Receptorlle.Value;
                                            break;
                                        case "tipocontrato":
                                            // The null-conditional trim keeps a null value null
                                            // instead of throwing.
                                            Receptor.TipoContrato = Receptorlle.Value?.Trim();
                                            break;
                                        case "sindicalizado":
                                            Receptor.Sindicalizado = Receptorlle.Value;
                                            break;
                                        case "tipojornada":
                                            Receptor.TipoJornada = Receptorlle.Value;
                                            break;
                                        case "tiporegimen":
                                            Receptor.TipoRegimen = Receptorlle.Value;
                                            break;
                                        case "numempleado":
                                            Receptor.NumEmpleado = Receptorlle.Value;
                                            break;
                                        case "departamento":
                                            Receptor.Departamento = Receptorlle.Value;
                                            break;
                                        case "puesto":
                                            Receptor.Puesto = Receptorlle.Value;
                                            break;
                                        case "riesgopuesto":
                                            Receptor.RiesgoPuesto = Receptorlle.Value;
                                            break;
                                        case "periodicidadpago":
                                            Receptor.PeriodicidadPago = Receptorlle.Value;
                                            break;
                                        case "banco":
                                            Receptor.Banco = Receptorlle.Value;
                                            break;
                                        case "cuentabancaria":
                                            Receptor.CuentaBancaria = Receptorlle.Value;
                                            break;
                                        case "salariobasecotapor":
                                            // Both salary amounts are parsed as decimals.
                                            // FillRowInfoNomina12 writes them as numbers even when
                                            // they are zero.
                                            Receptor.SalarioBaseCotApor = Convert.ToDecimal(Receptorlle.Value);
                                            break;
                                        case "salariodiariointegrado":
                                            Receptor.SalarioDiarioIntegrado = Convert.ToDecimal(Receptorlle.Value);
                                            break;
                                        case "claveentfed":
                                            Receptor.ClaveEntFed = Receptorlle.Value?.Trim();
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                // Each SubContratacion found below this Receptor becomes one list
                                // entry, in document order.
                                foreach (XmlElement subcon in item.GetElementsByTagName("nomina12:SubContratacion"))
                                {
                                    if (subcon.Name == "nomina12:SubContratacion")
                                    {
                                        SubContratacionEntity SubContratacion = new SubContratacionEntity();
                                        foreach (XmlAttribute attr in subcon.Attributes)
                                        {
                                            switch (attr.Name.ToLower())
                                            {
                                                case "rfclabora":
                                                    SubContratacion.RfcLabora = attr.Value;
                                                    break;
                                                case "porcentajetiempo":
                                                    SubContratacion.PorcentajeTiempo = Convert.ToDecimal(attr.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        SubContrataciones.Add(SubContratacion);
                                    }
                                }
                                // The list is attached even when empty.
                                Receptor.SubContrataciones = SubContrataciones;
                                // The Receptor is set last, after its attributes and
                                // subcontracting entries are complete.
                                Nomina.Receptor = Receptor;
                            }
                            
                        }
                        #endregion

                        #region Carga Percepciones
                        // One PercepcionesEntity is built per Percepciones match, and a later
                        // match replaces an earlier one on Nomina.
                        foreach (XmlElement item in it.GetElementsByTagName("nomina12:Percepciones"))
                        {
                            if (item.Name == "nomina12:Percepciones")
                            {

                                PercepcionesEntity Percepciones = new PercepcionesEntity();
                                // The list is created before any Add, so the Percepcion loop below
                                // can append without a null check.
                                Percepciones.Percepciones = new List<PercepcionEntity>();
                                foreach (XmlAttribute percAtt in item.Attributes)
                                {
                                    switch (percAtt.Name.ToLower())
                                    {
                                        case "totalsueldos":
                                            Percepciones.TotalSueldos = Convert.ToDecimal(percAtt.Value);
                                            break;
                                        case "totalseparacionindemnizacion":
                                            Percepciones.TotalSeparacionIndemnizacion = Convert.ToDecimal(percAtt.Value);
                                            break;
                                        case "totaljubilacionpensionretiro":
                                            Percepciones.TotalJubilacionPensionRetiro = Convert.ToDecimal(percAtt.Value);
                                            break;
                                        case "totalgravado":
                                            Percepciones.TotalGravado = Convert.ToDecimal(percAtt.Value);
                                            break;
                                        case "totalexento":
                                            Percepciones.TotalExento = Convert.ToDecimal(percAtt.Value);
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                #region Carga Percepcion
                                // The tag match is exact, so this finds Percepcion children and
                                // not the Percepciones element itself.
                                foreach (XmlElement percepcion in item.GetElementsByTagName("nomina12:Percepcion"))
                                {
                                    if (percepcion.Name == "nomina12:Percepcion")
                                    {
                                        PercepcionEntity Percepcion = new PercepcionEntity();
                                        // Each Percepcion gets its own HorasExtra list before its
                                        // children are read.
                                        Percepcion.HorasExtra = new List<HorasExtraEntity>();
                                        foreach (XmlAttribute perc in percepcion.Attributes)
                                        {

                                            switch (perc.Name.ToLower())
                                            {
                                                case "tipopercepcion":
                                                    Percepcion.TipoPercepcion = perc.Value;
                                                    break;
                                                case "clave":
                                                    Percepcion.Clave = perc.Value;
                                                    break;
                                                case "concepto":
                                                    Percepcion.Concepto = perc.Value;
                                                    break;
                                                case "importegravado":
                                                    Percepcion.ImporteGravado = Convert.ToDecimal(perc.Value);
                                                    break;
                                                case "importeexento":
                                                    Percepcion.ImporteExento = Convert.ToDecimal(perc.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        #region Carga Acciones
                                        // AccionesOTitulos is a single object per Percepcion, so
                                        // if several match, the last one read wins.
                                        foreach (XmlElement acciones in percepcion.GetElementsByTagName("nomina12:AccionesOTitulos"))
                                        {
                                            if (acciones.Name == "nomina12:AccionesOTitulos")
                                            {
                                                AccionesOTitulosEntity Acciones = new AccionesOTitulosEntity();
                                                foreach (XmlAttribute attr in acciones.Attributes)
                                                {
                                                    switch (attr.Name.ToLower())
                                                    {
                                                        case "valormercado":
                                                            Acciones.ValorMercado = Convert.ToDecimal(attr.Value);
                                                            break;
                                                        case "precioalotorgarse":
                                                            Acciones.PrecioAlOtorgarse = Convert.ToDecimal(attr.Value);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                                // Only ValorMercado and PrecioAlOtorgarse are read.
                                                // Unknown attributes are skipped.
                                                Percepcion.AccionesOTitulos = Acciones;
                                            }
                                        }
                                        #endregion

                                        #region Carga Horas extra
                                        // Unlike AccionesOTitulos, every HorasExtra match is
                                        // appended, so a Percepcion can carry several.
                                        foreach (XmlElement horasextra in percepcion.GetElementsByTagName("nomina12:HorasExtra"))
                                        {
                                            if (horasextra.Name == "nomina12:HorasExtra")
                                            {
                                                HorasExtraEntity HorasExtra = new HorasExtraEntity();
                                                foreach (XmlAttribute attrH in horasextra.Attributes)
                                                {

                                                    switch (attrH.Name.ToLower())
                                                    {
                                                        case "dias":
                                                            // Dias and HorasExtra use Convert.ToInt32, so a
                                                            // fractional value such as "1.5" throws
                                                            // FormatException.
                                                            HorasExtra.Dias = Convert.ToInt32(attrH.Value);
                                                            break;
                                                        case "tipohoras":
                                                            HorasExtra.TipoHoras = attrH.Value;
                                                            break;
                                                        case "horasextra":
                                                            HorasExtra.HorasExtra = Convert.ToInt32(attrH.Value);
                                                            break;
                                                        case "importepagado":
                                                            HorasExtra.ImportePagado = Convert.ToDecimal(attrH.Value);
                                                            break;
                                                        default:
                                                            break;

                                                    }
                                                }
                                                // Each overtime entry is appended to its own
                                                // Percepcion's list.
                                                Percepcion.HorasExtra.Add(HorasExtra);

                                            }
                                        }
                                        #endregion

                                        Percepciones.Percepciones.Add(Percepcion);
                                    }
                                    

                                
                                }
                                #endregion


                                #region Carga Jubilacion
                                // JubilacionPensionRetiro is searched below Percepciones. It is a
                                // single object, so the last match wins.
                                foreach (XmlElement jubilacion in item.GetElementsByTagName("nomina12:JubilacionPensionRetiro"))
                                {
                                    if (jubilacion.Name == "nomina12:JubilacionPensionRetiro")
                                    {
                                        JubilacionPensionRetiroEntity JubilacionPensionRetiro = new JubilacionPensionRetiroEntity(); 
                                        foreach (XmlAttribute attrJ in jubilacion.Attributes)
                                        {
                                            switch (attrJ.Name.ToLower())
                                            {
                                                case "totalunaexhibicion":
                                                    JubilacionPensionRetiro.TotalUnaExhibicion = Convert.ToDecimal(attrJ.Value);
                                                    break;
                                                case "totalparcialidad":
                                                    JubilacionPensionRetiro.TotalParcialidad = Convert.ToDecimal(attrJ.Value);
                                                    break;
                                                case "montodiario":
                                                    JubilacionPensionRetiro.MontoDiario = Convert.ToDecimal(attrJ.Value);
                                                    break;
                                                case "ingresoacumulable":
                                                    JubilacionPensionRetiro.IngresoAcumulable = Convert.ToDecimal(attrJ.Value);
                                                    break;
                                                case "ingresonoacumulable":
                                                    JubilacionPensionRetiro.IngresoNoAcumulable = Convert.ToDecimal(attrJ.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        // Attached to the Percepciones entity, not to an
                                        // individual Percepcion.
                                        Percepciones.JubilacionPensionRetiro = JubilacionPensionRetiro;
                                    }
                                }
                                #endregion
                                #region Carga separacion
                                // SeparacionIndemnizacion follows the same single-object,
                                // last-match-wins rule as the pension node.
                                foreach (XmlElement separacion in item.GetElementsByTagName("nomina12:SeparacionIndemnizacion"))
                                {
                                    if (separacion.Name == "nomina12:SeparacionIndemnizacion")
                                    {
                                        SeparacionIndemnizacionEntity SeparacionIndemnizacion = new SeparacionIndemnizacionEntity();

                                        foreach (XmlAttribute attrS in separacion.Attributes)
                                        {
                                            switch (attrS.Name.ToLower())
                                            {
                                                case "totalpagado":
                                                    SeparacionIndemnizacion.TotalPagado 
                                                        = Convert.ToDecimal(attrS.Value);
                                                    break;
                                                // The lower-cased attribute name keeps the ñ.
                                                // NumAñosServicio is parsed as an integer, so a
                                                // decimal value throws.
                                                case "numañosservicio":
                                                    SeparacionIndemnizacion.NumAñosServicio
                                                        = Convert.ToInt32(attrS.Value);
                                                    break;
                                                case "ultimosueldomensord":
                                                    SeparacionIndemnizacion.UltimoSueldoMensOrd
                                                        = Convert.ToDecimal(attrS.Value);
                                                    break;
                                                case "ingresoacumulable":
                                                    SeparacionIndemnizacion.IngresoAcumulable
                                                        = Convert.ToDecimal(attrS.Value);
                                                    break;
                                                case "ingresonoacumulable":
                                                    SeparacionIndemnizacion.IngresoNoAcumulable 
                                                        = Convert.ToDecimal(attrS.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }


                                        Percepciones.SeparacionIndemnizacion = SeparacionIndemnizacion;
                                    }
                                    
                                }
                                // Assigned once per Percepciones match after its list, pension and
                                // separation data are filled.
                                Nomina.Percepciones = Percepciones;
                                #endregion
                            }
                            
                        }
                        #endregion

                        #region Carga Deducciones
                        // Deducciones mirrors Percepciones: one entity per match, and a later
                        // match replaces an earlier one.
                        foreach (XmlElement item in it.GetElementsByTagName("nomina12:Deducciones"))
                        {
                            if(item.Name == "nomina12:Deducciones")
                            {
                                DeduccionesEntity Deducciones = new DeduccionesEntity();
                                // The list is initialised up front so the Add calls below cannot
                                // hit a null list.
                                Deducciones.Deducciones = new List<DeduccionEntity>();
                                foreach (XmlAttribute item2 in item.Attributes)
                                {
                                    switch (item2.Name.ToLower())
                                    {
                                        case "totalotrasdeducciones":
                                            Deducciones.TotalOtrasDeducciones = Convert.ToDecimal(item2.Value);
                                            break;
                                        case "totalimpuestosretenidos":
                                            Deducciones.TotalImpuestosRetenidos = Convert.ToDecimal(item2.Value);
                                            break;
                                        default:
                                            break;
                                    }

                                }
                                // Each Deduccion below this Deducciones element is appended in
                                // document order with its type, key, concept and decimal amount.
                                foreach (XmlElement item2 in item.GetElementsByTagName("nomina12:Deduccion"))
                                {
                                    if(item2.Name == "nomina12:Deduccion")
                                    {
                                        DeduccionEntity Deduccion = new DeduccionEntity();
                                        foreach (XmlAttribute att in item2.Attributes)
                                        {
                                            switch (att.Name.ToLower())
                                            {                                                  
                                                case "tipodeduccion":
                                                    Deduccion.TipoDeduccion = att.Value;
                                                    break;
                                                case "clave":
                                                    Deduccion.Clave = att.Value;
                                                    break;
                                                case "concepto":
                                                    Deduccion.Concepto = att.Value;
                                                    break;
                                                case "importe":
                                                    Deduccion.Importe =Convert.ToDecimal(att.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        Deducciones.Deducciones.Add(Deduccion);

                                    }
                                }
                                // Set inside the name check, so Nomina.Deducciones stays as the
                                // entity left it when no Deducciones element exists.
                                Nomina.Deducciones = Deducciones;
                            }
                            #endregion
                        
                        }

                        #region Carga Otros Pagos
                        // Other payments are stored as a plain list on Nomina rather than as a
                        // wrapper entity like Percepciones or Deducciones.
                        foreach (XmlElement item in it.GetElementsByTagName("nomina12:OtrosPagos"))
                        {
                            if(item.Name == "nomina12:OtrosPagos")
                            {
                                // A new list per OtrosPagos match, so a later match replaces the
                                // earlier list entirely.
                                List<OtroPagoEntity> OtrosPagos = new List<OtroPagoEntity>();

                                foreach (XmlElement item2 in item.GetElementsByTagName("nomina12:OtroPago"))
                                {
                                    if (item2.Name == "nomina12:OtroPago")
                                    {
                                        OtroPagoEntity OtroPago = new OtroPagoEntity();
                                        foreach (XmlAttribute att in item2.Attributes)
                                        {
                                            switch (att.Name.ToLower())
                                            {
                                                case "tipootropago":
                                                    OtroPago.TipoOtroPago = att.Value;
                                                    break;
                                                case "clave":
                                                    OtroPago.Clave = att.Value;
                                                    break;
                                                case "concepto":
                                                    OtroPago.Concepto = att.Value;
                                                    break;
                                                case "importe":
                                                    OtroPago.Importe = Convert.ToDecimal(att.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }

                                        // Only subsidiocausado is read from SubsidioAlEmpleo. A
                                        // repeated element overwrites the earlier one on the same
                                        // OtroPago.
                                        foreach (XmlElement item3 in item2.GetElementsByTagName("nomina12:SubsidioAlEmpleo"))
                                        {
                                            if(item3.Name == "nomina12:SubsidioAlEmpleo" )
                                            {
                                                SubsidioAlEmpleoEntity SubsidioAlEmpleo = new SubsidioAlEmpleoEntity();
                                                foreach (XmlAttribute att in item3.Attributes)
                                                {
                                                    switch (att.Name.ToLower())
                                                    {
                                                        case "subsidiocausado":
                                                            SubsidioAlEmpleo.SubsidioCausado = Convert.ToDecimal(att.Value);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                                // Attached to the OtroPago currently being built,
                                                // before that payment is added to the list.
                                                OtroPago.SubsidioAlEmpleo = SubsidioAlEmpleo;
                                            }
                                        }

                                        // CompensacionSaldosAFavor is another single child per
                                        // OtroPago, and the last match wins.
                                        foreach (XmlElement item3 in item2.GetElementsByTagName("nomina12:CompensacionSaldosAFavor"))
                                        {
                                            if(item3.Name == "nomina12:CompensacionSaldosAFavor")
                                            {
                                                CompensacionSaldosAFavorEntity Saldos = new CompensacionSaldosAFavorEntity();
                                                foreach (XmlAttribute att in item3.Attributes)
                                                {
                                                    switch (att.Name.ToLower())
                                                    {
                                                        case "saldoafavor":
                                                            Saldos.SaldoAFavor = Convert.ToDecimal(att.Value);
                                                            break;
                                                        case "año":
                                                            // Año is parsed as an integer and the two balances
                                                            // as decimals. Any unparsable value throws.
                                                            Saldos.Año = Convert.ToInt32(att.Value);
                                                            break;
                                                        case "remanentesalfav":
                                                            Saldos.RemanenteSalFav = Convert.ToDecimal(att.Value);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                                OtroPago.CompensacionSaldosAFavor = Saldos;
                                            }
                                        }

                                        // The payment is added only after its attributes and both
                                        // optional child nodes are read.
                                        OtrosPagos.Add(OtroPago);
                                    }
                                }
                                // Assigned inside the name check, so the property is left
                                // untouched when no OtrosPagos element exists.
                                Nomina.OtrosPagos = OtrosPagos;
                            }
                            #endregion

                        }

                        #region Carga Incapacidades
                        // Incapacidades follows the same list-per-match pattern as OtrosPagos.
                        foreach (XmlElement item in it.GetElementsByTagName("nomina12:Incapacidades"))
                        {
                            if (item.Name == "nomina12:Incapacidades")
                            {

                                // Created per Incapacidades match and attached even if it ends up
                                // empty.
                                List<IncapacidadEntity> Incapacidades = new List<IncapacidadEntity>();
                                #region Carga Incapacidad

                                // Each Incapacidad below this element becomes one entry in
                                // document order.
                                foreach (XmlElement item2 in item.GetElementsByTagName("nomina12:Incapacidad"))
                                {
                                    if (item2.Name == "nomina12:Incapacidad")
                                    {
                                        IncapacidadEntity Incapacidad = new IncapacidadEntity();
                                        
                                        foreach (XmlAttribute attInca in item2.Attributes)
                                        {
                                            switch (attInca.Name.ToLower())
                                            {
                                                case "diasincapacidad":
                                                    // DiasIncapacidad is parsed as an integer, and
                                                    // ImporteMonetario below as a decimal.
                                                    Incapacidad.DiasIncapacidad = Convert.ToInt32(attInca.Value);
                                                    break;
                                                case "tipoincapacidad":
                                                    Incapacidad.TipoIncapacidad = attInca.Value;
                                                    break;
                                                case "importemonetario":
                                                    Incapacidad.ImporteMonetario = Convert.ToDecimal(attInca.Value);
                                                    break;
                                                default:
                                                    break;

                                            }
                                        }
                                        // Each entry is appended after all of its attributes are
                                        // read.
                                        Incapacidades.Add(Incapacidad);
                                    }
                }
                                #endregion
                        
                        // Assigned after the Incapacidad loop finishes, still inside the
                        // Incapacidades name check.
                        Nomina.Incapacidades = Incapacidades;

                    }
                }
                #endregion
                // The entity is added only after every section has been processed, so a parse
                // failure in any section leaves no partial entry behind.
                NominaComp.Add(Nomina);
                    }
                }
                // This point is reached only when Any had elements. The list may still be empty if
                // none of them was a nomina12:Nomina.
                return NominaComp;
            }
            catch (Exception e)
            {
                // Wraps the failure in a new plain Exception whose message joins the original
                // message and stack trace with a newline. The original exception type and inner
                // exception are not carried over.
                throw new Exception(e.Message + "\n" + e.StackTrace);
            }
        }

        #endregion
    }
}
