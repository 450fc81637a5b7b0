/*
 * Turns the payroll complements of a comprobante into data rows. CreateNominaObject_List walks the
 * complement's XML elements named nomina:Nomina and builds one NominaEntity per element, with its
 * deductions, perceptions, disabilities and overtime. FillRowInfo copies one Comprobante plus one
 * such entity into a header-style DataRow, deriving subtotal, total and a payroll key.
 * GetNomina12BookDataSet_List handles Nomina12 entities and produces one gRecibos table per
 * entity: each row repeats the shared header from FillRowInfoNomina12 and adds a single movement
 * tagged by a TipoMovimiento letter. XML parsing failures are rethrown, while any failure in the
 * table builder yields null.
 */
using CFDlibSerializer.Entities;
using CFDlibSerializer.Entities.Cfd32;
using CFDlibSerializer.Entities.Nomina;
using CFDlibSerializer.Helpers;
using CFDlibSerializer.Manager;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        /// <summary>
        /// Fills the caller's row in place and returns that same row. Comprobante columns come
        /// first, then Nomina columns, then fixed placeholders. The row must already carry every
        /// column named here, since assigning an unknown column name throws.
        /// </summary>
        private DataRow FillRowInfo(Comprobante Comprobante, NominaEntity Nomina, DataRow Row, string UUID)
        {
            // The four accumulators start at 0, so an absent Percepciones or Deducciones block
            // contributes nothing to Subtotal or Total instead of failing.
            double percepcionesExentas = 0;
            double percepcionesGravadas = 0;
            double deduccionesExentas = 0;
            double deduccionesGravadas = 0;

            if (Nomina.PercepcionesEntity != null)
            {
                // The totals are read as decimals on the entity and converted to double here, so
                // the row columns receive double arithmetic results.
                percepcionesExentas = Convert.ToDouble(Nomina.PercepcionesEntity.TotalExento);
                percepcionesGravadas = Convert.ToDouble(Nomina.PercepcionesEntity.TotalGravado);
            }

            // The plain string concatenation treats a null serie or folio as empty. Serie "A" with
            // folio "123" gives "A123", and a null serie with folio "123" gives "123".
            Row["Series_Folios"] = Comprobante.serie + Comprobante.folio;
            Row["Folio"] = Comprobante.folio;
            Row["Serie"] = Comprobante.serie;
            // Sucursal is written as the constant 1 for every imported receipt. Nothing in the
            // comprobante feeds it.
            Row["Sucursal"] = 1;
            Row["Moneda"] = Comprobante.Moneda;
            // TipoCambio is written only when its text parses as a double. An absent, empty or
            // non-numeric exchange rate leaves the column at whatever the row already held.
            if (Comprobante.TipoCambio != null && !string.IsNullOrEmpty(Comprobante.TipoCambio.ToString()) && double.TryParse(Comprobante.TipoCambio.ToString(), out double doblesito))
            {
                Row["TipodeCambio"] = Convert.ToDouble(Comprobante.TipoCambio);
            }
            // NoControl, Email and IVAImporte are set to DBNull explicitly, so these columns are
            // stored as database nulls rather than left unset.
            Row["NoControl"] = DBNull.Value;
            Row["MetodoPago"] = Comprobante.metodoDePago;
            Row["CondicionesDePago"] = Comprobante.condicionesDePago;
            Row["FormaPago"] = Comprobante.formaDePago;
            // Receptor and its Domicilio are dereferenced without checks, so both must be present
            // on the comprobante for the fill to succeed.
            Row["RFC"] = Comprobante.Receptor.rfc;
            Row["RazonSocial"] = Comprobante.Receptor.nombre;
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
            Row["Email"] = DBNull.Value;
            // Subtotal is the sum of exempt and taxed perceptions. For example, TotalExento 1000
            // and TotalGravado 4000 give 5000.
            Row["Subtotal"] = percepcionesExentas + percepcionesGravadas;
            Row["IVAImporte"] = DBNull.Value;
            // Every row produced by this method is marked "Importado OK". No error path here
            // writes a different message.
            Row["ErrorMessage"] = "Importado OK";

            // Deduction totals are read after the Subtotal assignment but before Total. Only Total
            // needs them.
            if (Nomina.DeduccionesEntity != null)
            {
                deduccionesExentas = Convert.ToDouble(Nomina.DeduccionesEntity.TotalExento);
                deduccionesGravadas = Convert.ToDouble(Nomina.DeduccionesEntity.TotalGravado);
            }
            // Total is perceptions minus deductions. With perceptions 1000 + 4000 and deductions
            // 200 + 300, Total is 5000 - 500 = 4500.
            Row["Total"] = percepcionesExentas + percepcionesGravadas - (deduccionesExentas + deduccionesGravadas);

            // Only the first concept's description is used as the payment concept. The Conceptos
            // collection needs at least one entry.
            Row["ConceptoPago"] = Comprobante.Conceptos[0].descripcion;

            Row["RegistroPatronal"] = Nomina.RegistroPatronal;
            Row["NumEmpleado"] = Nomina.NumEmpleado;
            Row["CURP"] = Nomina.Curp;
            Row["TipoRegimen"] = Nomina.TipoRegimen;
            Row["NumSeguridadSocial"] = Nomina.NumSeguridadSocial;
            // A date below year 1753, such as a DateTime still at its default year 1 because the
            // attribute was missing, is replaced by 1 January 1754. Any date from 1753 on passes
            // through unchanged. The same rule is applied to the other three payroll dates below.
            Row["FechaPago"] = Nomina.FechaPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaPago;
            Row["FechaInicialPago"] = Nomina.FechaInicialPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaInicialPago;
            Row["FechaFinalPago"] = Nomina.FechaFinalPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaFinalPago;
            Row["NumDiasPagados"] = Nomina.NumDiasPagados;
            Row["Departamento"] = Nomina.Departamento;
            Row["CLABE"] = Nomina.Clabe;
            Row["Banco"] = Nomina.Banco;
            Row["FechaInicioRelLaboral"] = Nomina.FechaInicioRelLaboral.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaInicioRelLaboral;
            Row["Antiguedad"] = Nomina.Antiguedad;
            Row["Puesto"] = Nomina.Puesto;
            // The null-conditional Trim keeps a missing TipoContrato as null instead of throwing.
            // The value was already trimmed when it was parsed.
            Row["TipoContrato"] = Nomina.TipoContrato?.Trim();
            Row["TipoJornada"] = Nomina.TipoJornada;
            Row["PeriodicidadPago"] = Nomina.PeriodicidadPago;
            // The key is built from values already written into this row (RFC, NumEmpleado,
            // ConceptoPago), so it has to stay after those assignments. Moving it earlier would
            // read empty or stale columns.
            Row["ClaveNomina"] = CrearClaveNomina(Row["RFC"].ToString(), Row["NumEmpleado"].ToString(), Nomina.FechaInicialPago, Nomina.FechaFinalPago, Row["ConceptoPago"].ToString(), UUID);
            // The entity property SalarioBaseCotApoor feeds the column SalarioBaseCotApor; the two
            // names differ by one letter.
            Row["SalarioBaseCotApor"] = Nomina.SalarioBaseCotApoor;
            Row["RiesgoPuesto"] = Nomina.RiesgoPuesto;
            Row["SalarioDiarioIntegrado"] = Nomina.SalarioDiarioIntegrado;

            // The overtime columns are filled with the string "0" rather than with data from
            // Nomina.HorasExtraEntity, so this row format never carries real overtime values.
            Row["DiasHorasExtra"] = "0";
            Row["HorasExtra"] = "0";
            Row["ImportePagadoHorasExtra"] = "0";
            Row["HorasExtra"] = "0";
            Row["TipoHorasExtra"] = "0";

            // The disability columns likewise receive the string "0" rather than values from
            // Nomina.IncapacidadEntity.
            Row["DescuentoIncapacidad"] = "0";
            Row["DiasIncapacidad"] = "0";
            Row["TipoIncapacidad"] = "0";

            return Row;
        }

        /// <summary>
        /// Returns null when the complement holds no elements at all. Otherwise it returns a list
        /// with one NominaEntity per nomina:Nomina element, which is empty when the complement
        /// holds other elements only. Elements are read attribute by attribute, then their
        /// Deducciones, Percepciones, Incapacidades and HorasExtra descendants.
        /// </summary>
        private List<NominaEntity> CreateNominaObject_List(Comprobante Comprobante)
        {
            try
            {
                List<NominaEntity> lNomina = new List<NominaEntity>();
                // Complement.Any is dereferenced directly, so the comprobante must have a
                // Complemento object even when it carries no payroll.
                if (Comprobante.Complemento.Any == null)
                {
                    return null;
                }
                if (Comprobante.Complemento.Any.Count == 0)
                {
                    return null;
                }

                // Other complements, such as the timbre or tax complements, sit in the same Any
                // collection and are skipped by the name test below.
                foreach (XmlElement item in Comprobante.Complemento.Any)
                {
                    // The match is on the exact qualified name, prefix included. A payroll element
                    // written with a different namespace prefix is not recognised.
                    if (item.Name != "nomina:Nomina")
                    {
                        continue;
                    }

                    NominaEntity Nomina = new NominaEntity();
                    foreach (XmlAttribute XmlAtt in item.Attributes)
                    {
                        // Lower-casing the attribute name makes the switch case-insensitive.
                        // Attributes not listed fall through to default and are ignored.
                        switch (XmlAtt.Name.ToLower())
                        {
                            case "version":
                                Nomina.Version = XmlAtt.Value;
                                break;
                            case "antiguedad":
                                // Convert.ToInt32, ToDecimal and ToDateTime on strings use the
                                // current culture and throw on malformed text. Such a failure ends
                                // the whole parse through the catch below.
                                Nomina.Antiguedad = Convert.ToInt32(XmlAtt.Value);
                                break;
                            case "banco":
                                Nomina.Banco = XmlAtt.Value;
                                break;
                            case "clabe":
                                Nomina.Clabe = XmlAtt.Value;
                                break;
                            case "curp":
                                Nomina.Curp = XmlAtt.Value;
                                break;
                            case "departamento":
                                Nomina.Departamento = XmlAtt.Value;
                                break;
                            case "fechafinalpago":
                                // Dates are kept only when the attribute is present. A missing one
                                // leaves the entity's own initial value, which FillRowInfo then
                                // screens with its year-1753 rule.
                                Nomina.FechaFinalPago = Convert.ToDateTime(XmlAtt.Value);
                                break;
                            case "fechainicialpago":
                                Nomina.FechaInicialPago = Convert.ToDateTime(XmlAtt.Value);
                                break;
                            case "fechainiciorellaboral":
                                Nomina.FechaInicioRelLaboral = Convert.ToDateTime(XmlAtt.Value);
                                break;
                            case "fechapago":
                                Nomina.FechaPago = Convert.ToDateTime(XmlAtt.Value);
                                break;
                            case "numdiaspagados":
                                Nomina.NumDiasPagados = Convert.ToDecimal(XmlAtt.Value);
                                break;
                            case "numempleado":
                                Nomina.NumEmpleado = XmlAtt.Value;
                                break;
                            case "numseguridadsocial":
                                Nomina.NumSeguridadSocial = XmlAtt.Value;
                                break;
                            case "periodicidadpago":
                                Nomina.PeriodicidadPago = XmlAtt.Value;
                                break;
                            case "puesto":
                                Nomina.Puesto = XmlAtt.Value;
                                break;
                            case "registropatronal":
                                Nomina.RegistroPatronal = XmlAtt.Value;
                                break;
                            case "riesgopuesto":
                                Nomina.RiesgoPuesto = XmlAtt.Value;
                                break;
                            case "salariobasecotapor":
                                Nomina.SalarioBaseCotApoor = Convert.ToDecimal(XmlAtt.Value);
                                break;
                            case "salariodiariointegrado":
                                Nomina.SalarioDiarioIntegrado = Convert.ToDecimal(XmlAtt.Value);
                                break;
                            case "tipocontrato":
                                // TipoContrato is trimmed as it is stored, so surrounding spaces
                                // in the XML do not reach the entity.
                                Nomina.TipoContrato = XmlAtt.Value?.Trim();
                                break;
                            case "tipojornada":
                                Nomina.TipoJornada = XmlAtt.Value;
                                break;
                            case "tiporegimen":
                                Nomina.TipoRegimen = Convert.ToInt32(XmlAtt.Value);
                                break;
                            default:
                                break;
                        }
                    }

                    // GetElementsByTagName searches every descendant of the payroll element, not
                    // only its direct children. The name check inside repeats the same exact-name
                    // test.
                    foreach (XmlElement elementSub in item.GetElementsByTagName("nomina:Deducciones"))
                    {
                        if (elementSub.Name == "nomina:Deducciones")
                        {
                            // The detail list is created up front, so a Deducciones block without
                            // Deduccion children yields an empty list rather than null.
                            DeduccionesEntity DeduccionesEntity = new DeduccionesEntity()
                            {
                                DeduccionEntity = new List<DeduccionEntity>()
                            };
                            foreach (XmlAttribute SubAtt in elementSub.Attributes)
                            {
                                switch (SubAtt.Name.ToLower())
                                {
                                    case "totalexento":
                                        DeduccionesEntity.TotalExento = Convert.ToDecimal(SubAtt.Value);
                                        break;
                                    case "totalgravado":
                                        DeduccionesEntity.TotalGravado = Convert.ToDecimal(SubAtt.Value);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Each Deduccion child becomes one DeduccionEntity in document order.
                            // Only the five listed attributes are read.
                            foreach (XmlElement subelementSub in elementSub.GetElementsByTagName("nomina:Deduccion"))
                            {
                                if (subelementSub.Name == "nomina:Deduccion")
                                {
                                    DeduccionEntity DeduccionEntity = new DeduccionEntity();
                                    foreach (XmlAttribute SubSubAtt in subelementSub.Attributes)
                                    {
                                        switch (SubSubAtt.Name.ToLower())
                                        {
                                            case "clave":
                                                DeduccionEntity.Clave = SubSubAtt.Value;
                                                break;
                                            case "concepto":
                                                DeduccionEntity.Concepto = SubSubAtt.Value;
                                                break;
                                            case "importeexento":
                                                DeduccionEntity.ImporteExento = Convert.ToDecimal(SubSubAtt.Value);
                                                break;
                                            case "importegravado":
                                                DeduccionEntity.ImporteGravado = Convert.ToDecimal(SubSubAtt.Value);
                                                break;
                                            case "tipodeduccion":
                                                DeduccionEntity.TipoDeduccion = SubSubAtt.Value;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    DeduccionesEntity.DeduccionEntity.Add(DeduccionEntity);
                                }
                            }
                            // If more than one Deducciones element is found, each iteration
                            // replaces the previous assignment, so the last one in document order
                            // is kept.
                            Nomina.DeduccionesEntity = DeduccionesEntity;
                        }
                    }

                    // Perceptions are parsed with the same pattern as deductions. Exempt and taxed
                    // totals come from the container's attributes, and the details from its
                    // Percepcion children.
                    foreach (XmlElement elementSub in item.GetElementsByTagName("nomina:Percepciones"))
                    {
                        if (elementSub.Name == "nomina:Percepciones")
                        {
                            PercepcionesEntity PercepcionesEntity = new PercepcionesEntity()
                            {
                                PersepcionEntity = new List<PercepcionEntity>()
                            };
                            foreach (XmlAttribute SubAtt in elementSub.Attributes)
                            {
                                switch (SubAtt.Name.ToLower())
                                {
                                    case "totalexento":
                                        PercepcionesEntity.TotalExento = Convert.ToDecimal(SubAtt.Value);
                                        break;
                                    case "totalgravado":
                                        PercepcionesEntity.TotalGravado = Convert.ToDecimal(SubAtt.Value);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            foreach (XmlElement subelementSub in elementSub.GetElementsByTagName("nomina:Percepcion"))
                            {
                                if (subelementSub.Name == "nomina:Percepcion")
                                {
                                    PercepcionEntity PercepcionEntity = new PercepcionEntity();
                                    foreach (XmlAttribute SubSubAtt in subelementSub.Attributes)
                                    {
                                        switch (SubSubAtt.Name.ToLower())
                                        {
                                            case "clave":
                                                PercepcionEntity.Clave = SubSubAtt.Value;
                                                break;
                                            case "concepto":
                                                PercepcionEntity.Concepto = SubSubAtt.Value;
                                                break;
                                            case "importeexento":
                                                PercepcionEntity.ImporteExento = Convert.ToDecimal(SubSubAtt.Value);
                                                break;
                                            case "importegravado":
                                                PercepcionEntity.ImporteGravado = Convert.ToDecimal(SubSubAtt.Value);
                                                break;
                                            case "tipopercepcion":
                                                PercepcionEntity.TipoPercepcion = SubSubAtt.Value;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    PercepcionesEntity.PersepcionEntity.Add(PercepcionEntity);
                                }
                            }
                            // As with deductions, a later Percepciones element overwrites an
                            // earlier one on the entity.
                            Nomina.PercepcionesEntity = PercepcionesEntity;
                        }
                    }

                    // Each Incapacidades container builds its own list. With several containers,
                    // only the last list stays on the entity.
                    foreach (XmlElement elementSub in item.GetElementsByTagName("nomina:Incapacidades"))
                    {
                        if (elementSub.Name == "nomina:Incapacidades")
                        {
                            List<IncapacidadEntity> lIncapacidad = new List<IncapacidadEntity>();
                            foreach (XmlElement SubElement in elementSub.GetElementsByTagName("nomina:Incapacidad"))
                            {
                                if (SubElement.Name == "nomina:Incapacidad")
                                {
                                    IncapacidadEntity IncapacidadEntity = new IncapacidadEntity();
                                    foreach (XmlAttribute SubAtt in SubElement.Attributes)
                                    {
                                        switch (SubAtt.Name.ToLower())
                                        {
                                            case "descuento":
                                                IncapacidadEntity.Descuento = Convert.ToDecimal(SubAtt.Value);
                                                break;
                                            case "diasincapacidad":
                                                IncapacidadEntity.DiasIncapacidad = Convert.ToDecimal(SubAtt.Value);
                                                break;
                                            case "tipoincapacidad":
                                                // TipoIncapacidad is parsed as an integer, so a
                                                // non-numeric value throws here.
                                                IncapacidadEntity.TipoIncapacidad = Convert.ToInt32(SubAtt.Value);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    lIncapacidad.Add(IncapacidadEntity);
                                }
                            }
                            Nomina.IncapacidadEntity = lIncapacidad;
                        }
                    }

                    // One overtime list is shared across every HorasExtra element found anywhere
                    // under the payroll element, including ones nested inside Percepcion elements.
                    List<HoraExtraEntity> lHorasExtra = new List<HoraExtraEntity>();
                    foreach (XmlElement elementSub in item.GetElementsByTagName("nomina:HorasExtra"))
                    {
                        if (elementSub.Name == "nomina:HorasExtra")
                        {
                            HoraExtraEntity HoraExtraEntity = new HoraExtraEntity();
                            foreach (XmlAttribute SubAtt in elementSub.Attributes)
                            {
                                switch (SubAtt.Name.ToLower())
                                {
                                    case "dias":
                                        HoraExtraEntity.Dias = Convert.ToInt32(SubAtt.Value);
                                        break;
                                    case "horasextra":
                                        HoraExtraEntity.HorasExtra = Convert.ToInt32(SubAtt.Value);
                                        break;
                                    case "importepagado":
                                        HoraExtraEntity.ImportePagado = Convert.ToDecimal(SubAtt.Value);
                                        break;
                                    case "tipohoras":
                                        HoraExtraEntity.TipoHoras = SubAtt.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            lHorasExtra.Add(HoraExtraEntity);
                        }
                    }
                    // The list is attached only when at least one HorasExtra element was read.
                    // Otherwise HorasExtraEntity keeps whatever the NominaEntity constructor gave
                    // it.
                    if (lHorasExtra.Count > 0)
                    {
                        Nomina.HorasExtraEntity = lHorasExtra;
                    }
                    // The entity is added even when it has no attributes or sub-blocks matched, so
                    // every nomina:Nomina element yields exactly one list entry.
                    lNomina.Add(Nomina);
                }
                return lNomina;
            }
            catch (Exception ex)
            {
                // Any parsing or conversion error is rethrown as a plain Exception whose message
                // carries the original message and stack trace joined by a newline. The original
                // exception type is not preserved.
                throw new Exception(ex.Message + "\n" + ex.StackTrace);
            }
        }

        private List<DataTable> GetNomina12BookDataSet_List(Comprobante Comprobante, string UUID)
        {
            List<DataTable> dtListNomina = new List<DataTable>();
            try
            {
                // The counter advances for every entity, including those whose table ends up empty
                // and is dropped. Table names therefore follow entity position, not list position.
                int i = 0;
                foreach (CFDlibSerializer.Entities.Nomina12.NominaEntity item in CreateNomina12Object_List(Comprobante))
                {
                    i++;
                    // Each entity gets its own table from the gRecibos schema, so rows from
                    // different receipts never share a table.
                    DataTable dt = Import.TablesSchemas.gRecibos();
                    // The first entity's table is named gRecibos1, the second gRecibos2, and so
                    // on.
                    dt.TableName = string.Format("gRecibos{0}", i);
                    #region subcontratacion
                    // Row order in the table follows the order of the blocks below:
                    // subcontracting, deductions, then each percepción followed by its H rows (the
                    // first one also by the J and S rows), then other payments and disabilities.
                    if (item.Receptor.SubContrataciones != null)
                    {
                        // One row per subcontracting entry. Only the RFC and time percentage are
                        // added to the header, and neither TipoMovimiento nor Procesado is set for
                        // these rows.
                        foreach (CFDlibSerializer.Entities.Nomina12.SubContratacionEntity sub in item.Receptor.SubContrataciones)
                        {
                            DataRow dr = FillRowInfoNomina12(Comprobante, item, dt.NewRow(), UUID);
                            dr["SubRFCLabora"] = sub.RfcLabora;
                            dr["SubPorcentajeTiempo"] = sub.PorcentajeTiempo;

                            dt.Rows.Add(dr);
                        }
                    }
                    #endregion

                    // Percepciones/Deducciones
                    #region deducciones
                    if (item.Deducciones != null)
                    {
                        // Entities without deductions, or with an empty list, add no D rows.
                        if (item.Deducciones.Deducciones.Count > 0)
                        {

                            foreach (CFDlibSerializer.Entities.Nomina12.DeduccionEntity ded in item.Deducciones.Deducciones)
                            {
                                DataRow dr = FillRowInfoNomina12(Comprobante, item, dt.NewRow(), UUID);
                                dr["TipoMovimiento"] = "D";
                                dr["TipoPercepcion_Deduccion"] = ded.TipoDeduccion;
                                dr["Clave"] = ded.Clave;
                                dr["Concepto"] = ded.Concepto;
                                // A deduction row carries a single Importe in DeduccionImporte.
                                // The exempt and taxed amount columns are used only by
                                // perception-based rows.
                                dr["DeduccionImporte"] = ded.Importe;
                                dr["Procesado"] = 1;

                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    #endregion


                    #region percepciones
                    if (item.Percepciones != null)
                    {
                        if (item.Percepciones.Percepciones.Count > 0)
                        {
                            foreach (CFDlibSerializer.Entities.Nomina12.PercepcionEntity per in item.Percepciones.Percepciones)
                            {
                                DataRow dr = FillRowInfoNomina12(Comprobante, item, dt.NewRow(), UUID);
                                // Every perception row is tagged P and marked Procesado = 1, like
                                // the deduction, other-payment and disability rows.
                                dr["TipoMovimiento"] = "P";
                                dr["TipoPercepcion_Deduccion"] = per.TipoPercepcion;
                                dr["Clave"] = per.Clave;
                                dr["Concepto"] = per.Concepto;
                                dr["ImporteExento"] = per.ImporteExento;
                                dr["ImporteGravado"] = per.ImporteGravado;
                                dr["Procesado"] = 1;

                                // Share-grant values are written only when the perception carries
                                // AccionesOTitulos. Otherwise those two columns keep their
                                // default.
                                if (per.AccionesOTitulos != null)
                                {
                                    dr["AccionValorMercado"] = per.AccionesOTitulos.ValorMercado;
                                    dr["AccionPrecioAlOtorgarse"] = per.AccionesOTitulos.PrecioAlOtorgarse;
                                }

                                // The P row is added before its H rows, so each perception's
                                // overtime detail follows it directly in the table.
                                dt.Rows.Add(dr);

                                // One H row is written per overtime entry of this perception. For
                                // example, a perception with two HorasExtra entries yields one P
                                // row followed by two H rows.
                                if (per.HorasExtra != null)
                                {
                                    foreach (CFDlibSerializer.Entities.Nomina12.HorasExtraEntity hsExtra in per.HorasExtra)
                                    {
                                        DataRow dr2 = FillRowInfoNomina12(Comprobante, item, dt.NewRow(), UUID);
                                        // H rows repeat the parent perception's type, key, concept
                                        // and amounts, so each H row can be read without looking
                                        // up its P row.
                                        dr2["TipoPercepcion_Deduccion"] = per.TipoPercepcion;
                                        dr2["Clave"] = per.Clave;
                                        dr2["Concepto"] = per.Concepto;
                                        dr2["ImporteExento"] = per.ImporteExento;
                                        dr2["ImporteGravado"] = per.ImporteGravado;
                                        dr2["Procesado"] = 1;
                                        dr2["TipoMovimiento"] = "H";
                                        dr2["DiasHorasExtra"] = hsExtra.Dias;
                                        dr2["TipoHorasExtra"] = hsExtra.TipoHoras;
                                        dr2["HorasExtra"] = hsExtra.HorasExtra;
                                        dr2["ImportePagadoHorasExtra"] = hsExtra.ImportePagado;
                                        dt.Rows.Add(dr2);
                                    }
                                }

                                // This block sits inside the per-percepción loop, so the J row is
                                // emitted only alongside the first Percepcion. With 3 percepciones
                                // and one JubilacionPensionRetiro, the table gets one J row.
                                if (item.Percepciones.JubilacionPensionRetiro != null && ReferenceEquals(per, item.Percepciones.Percepciones.First()))
                                {
                                    // The J row carries only header columns plus the retirement
                                    // figures. It has no perception key or amounts of its own.
                                    DataRow dr2 = FillRowInfoNomina12(Comprobante, item, dt.NewRow(), UUID);
                                    dr2["TipoMovimiento"] = "J";
                                    dr2["JubTotalPagado"] = (item.Percepciones.JubilacionPensionRetiro.TotalUnaExhibicion == 0 ? 0 : item.Percepciones.JubilacionPensionRetiro.TotalUnaExhibicion);
                                    dr2["JubTotalParcialidad"] = item.Percepciones.JubilacionPensionRetiro.TotalParcialidad == 0 ? 0 : item.Percepciones.JubilacionPensionRetiro.TotalParcialidad;
                                    dr2["JubMontoDiario"] = item.Percepciones.JubilacionPensionRetiro.MontoDiario == 0 ? 0 : item.Percepciones.JubilacionPensionRetiro.MontoDiario;
                                    dr2["JubIngresoAcumulable"] = item.Percepciones.JubilacionPensionRetiro.IngresoAcumulable == 0 ? 0 : item.Percepciones.JubilacionPensionRetiro.IngresoAcumulable;
                                    dr2["JubIngresoNoAcumulable"] = item.Percepciones.JubilacionPensionRetiro.IngresoNoAcumulable == 0 ? 0 : item.Percepciones.JubilacionPensionRetiro.IngresoNoAcumulable;

                                    dt.Rows.Add(dr2);
                                }

                                // Like the J block above, this runs only for the first Percepcion.
                                // The S row therefore appears once.
                                if (item.Percepciones.SeparacionIndemnizacion != null && ReferenceEquals(per, item.Percepciones.Percepciones.First()))
                                {
                                    // The S row likewise holds only header columns and the
                                    // separation figures.
                                    DataRow dr2 = FillRowInfoNomina12(Comprobante, item, dt.NewRow(), UUID);
                                    dr2["TipoMovimiento"] = "S";
                                    dr2["SepTotalPagado"] = item.Percepciones.SeparacionIndemnizacion.TotalPagado == 0 ? 0 : item.Percepciones.SeparacionIndemnizacion.TotalPagado;
                                    dr2["SepNumAniosServicio"] = item.Percepciones.SeparacionIndemnizacion.NumAñosServicio == 0 ? 0 : item.Percepciones.SeparacionIndemnizacion.NumAñosServicio;
                                    dr2["SepUltimoSueldoMensOrd"] = item.Percepciones.SeparacionIndemnizacion.UltimoSueldoMensOrd == 0 ? 0 : item.Percepciones.SeparacionIndemnizacion.UltimoSueldoMensOrd;
                                    dr2["SepIngresoAcumulable"] = item.Percepciones.SeparacionIndemnizacion.IngresoAcumulable == 0 ? 0 : item.Percepciones.SeparacionIndemnizacion.IngresoAcumulable;
                                    dr2["SepIngresoNoAcumulable"] = item.Percepciones.SeparacionIndemnizacion.IngresoNoAcumulable == 0 ? 0 : item.Percepciones.SeparacionIndemnizacion.IngresoNoAcumulable;

                                    dt.Rows.Add(dr2);
                                }

                            }
                        }
                    }
                    #endregion

                    //otros pagos
                    #region otros pagos
                    if (item.OtrosPagos != null)
                    {
                        // Entities without other payments, or with an empty list, add no O rows.
                        if (item.OtrosPagos.Count > 0)
                        {
                            foreach (CFDlibSerializer.Entities.Nomina12.OtroPagoEntity oPag in item.OtrosPagos)
                            {
                                DataRow dr = FillRowInfoNomina12(Comprobante, item, dt.NewRow(), UUID);
                                dr["TipoMovimiento"] = "O";
                                dr["TipoOtroPago"] = oPag.TipoOtroPago;
                                dr["OtroPagoClave"] = oPag.Clave;
                                dr["OtroPagoConcepto"] = oPag.Concepto;
                                dr["OtroPagoImporte"] = oPag.Importe;
                                dr["Procesado"] = 1;
                                // The subsidy column is filled only for payments with a
                                // SubsidioAlEmpleo node. Other O rows leave it at its default.
                                if (oPag.SubsidioAlEmpleo != null)
                                    dr["OtroPagoSubsidioCausado"] = oPag.SubsidioAlEmpleo.SubsidioCausado;
                                // Compensation year, remainder and balance are written together,
                                // and only when the payment carries CompensacionSaldosAFavor.
                                if (oPag.CompensacionSaldosAFavor != null)
                                {
                                    dr["CompensacionAnio"] = oPag.CompensacionSaldosAFavor.Año;
                                    dr["CompensacionRemanenteSalFav"] = oPag.CompensacionSaldosAFavor.RemanenteSalFav;
                                    dr["CompensacionSaldoAFavor"] = oPag.CompensacionSaldosAFavor.SaldoAFavor;
                                }

                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    #endregion

                    // incapacidades
                    #region incapacidades
                    if (item.Incapacidades != null)
                    {
                        if (item.Incapacidades.Count > 0)
                        {
                            foreach (CFDlibSerializer.Entities.Nomina12.IncapacidadEntity inc in item.Incapacidades)
                            {
                                DataRow dr = FillRowInfoNomina12(Comprobante, item, dt.NewRow(), UUID);
                                dr["TipoMovimiento"] = "I";
                                dr["DiasIncapacidad"] = inc.DiasIncapacidad;
                                dr["TipoIncapacidad"] = inc.TipoIncapacidad;
                                dr["ImporteMonetario"] = inc.ImporteMonetario;
                                dr["Procesado"] = 1;
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    #endregion

                    // A table with no rows is left out of the result. If the second of three
                    // entities yields nothing, the list holds gRecibos1 and gRecibos3.
                    if (dt.Rows.Count > 0)
                    {
                        dtListNomina.Add(dt);
                    }

                }
                return dtListNomina;
            }
            catch (Exception)
            {
                // Any failure, including a null list from CreateNomina12Object_List or a failing
                // row fill, makes the caller receive null instead of the tables built so far.
                return null;
            }
        }
    }
}
