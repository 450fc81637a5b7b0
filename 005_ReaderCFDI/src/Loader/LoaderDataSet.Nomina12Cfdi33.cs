/*
 * Builds a NominaEntity for a CFDI 3.3 payroll document from two sources. Totals, deductions,
 * disabilities and other payments come from tables of a DataSet that has already been filled. The
 * Emisor, Receptor and Percepciones parts are read from the nomina12:Nomina XmlElement in
 * Comprobante.Complemento.Any. ChildRowsOfOtroPago links each OtroPago row to its SubsidioAlEmpleo
 * and CompensacionSaldosAFavor rows. Without a non-empty Nomina table the builder returns null and
 * never reads the complement. Every exception inside is rethrown as a plain Exception whose
 * message carries the original message and stack trace as text.
 */
using CFDlibSerializer.Entities;
using CFDlibSerializer.Entities.Cfd33;
using CFDlibSerializer.Entities.ComercioExterior11;
using CFDlibSerializer.Entities.CPLeyendasFiscales10;
using CFDlibSerializer.Entities.Nomina12;
using CFDlibSerializer.Entities.ValeDeDespensa10;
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
		/// Reads only row 0 of the Nomina and Deducciones tables, while Deduccion, Incapacidad,
		/// OtroPago and SubContratacion contribute one entity per row. A column is read only if it
		/// exists. Numeric columns are also skipped when the cell holds DBNull, so their properties
		/// keep their default values.
		/// </summary>
		private NominaEntity CreateNomina12Object3_3(DataSet Ds, Comprobante Comprobante)
		{
			// Every failure below, including format errors from Convert and DateTime.Parse, ends
			// in the single catch at the bottom.
			try
			{
				// Created before the table check, but it is returned only when the Nomina table
				// has rows; otherwise the method returns null.
				NominaEntity nomina = new NominaEntity();
				if (Ds != null && Ds.Tables.Contains("Nomina") && Ds.Tables["Nomina"].Rows.Count > 0)
				{
					// nomina2 and nomina refer to the same instance, so fields set through either
					// name land on the returned object.
					NominaEntity nomina2 = nomina;
					if (Ds.Tables["Nomina"].Columns.Contains("Version"))
					{
						nomina2.Version = Ds.Tables["Nomina"].Rows[0]["Version"].ToString();
					}
					if (Ds.Tables["Nomina"].Columns.Contains("TipoNomina"))
					{
						nomina2.TipoNomina = Ds.Tables["Nomina"].Rows[0]["TipoNomina"].ToString();
					}
					// Convert.ToDecimal(string) parses with the current thread culture, so text
					// such as "1500.00" gives 1500.00m only where the culture uses a dot as its
					// decimal separator.
					if (Ds.Tables["Nomina"].Columns.Contains("TotalPercepciones") && Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"] != DBNull.Value)
					{
						nomina2.TotalPercepciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"].ToString());
					}
					if (Ds.Tables["Nomina"].Columns.Contains("TotalDeducciones") && Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"] != DBNull.Value)
					{
						nomina2.TotalDeducciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"].ToString());
					}
					if (Ds.Tables["Nomina"].Columns.Contains("TotalOtrosPagos") && Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"] != DBNull.Value)
					{
						nomina2.TotalOtrosPagos = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"].ToString());
					}
					if (Ds.Tables["Nomina"].Columns.Contains("NumDiasPagados") && Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"] != DBNull.Value)
					{
						nomina2.NumDiasPagados = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"].ToString());
					}
					// Date columns have no DBNull check: a DBNull cell gives an empty string,
					// which DateTime.Parse rejects with a FormatException that the outer catch
					// rewraps.
					if (Ds.Tables["Nomina"].Columns.Contains("FechaInicialPago"))
					{
						nomina2.FechaInicialPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaInicialPago"].ToString());
					}
					if (Ds.Tables["Nomina"].Columns.Contains("FechaFinalPago"))
					{
						nomina2.FechaFinalPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaFinalPago"].ToString());
					}
					if (Ds.Tables["Nomina"].Columns.Contains("FechaPago"))
					{
						nomina2.FechaPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaPago"].ToString());
					}
					// Deducciones is built only when its table has at least one row, and only that
					// first row supplies the two totals.
					if (Ds.Tables.Contains("Deducciones") && Ds.Tables["Deducciones"].Rows.Count > 0)
					{
						nomina.Deducciones = new DeduccionesEntity();
						if (Ds.Tables["Deducciones"].Columns.Contains("TotalImpuestosRetenidos") && Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"] != DBNull.Value)
						{
							nomina.Deducciones.TotalImpuestosRetenidos = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"].ToString());
						}
						if (Ds.Tables["Deducciones"].Columns.Contains("TotalOtrasDeducciones") && Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"] != DBNull.Value)
						{
							nomina.Deducciones.TotalOtrasDeducciones = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"].ToString());
						}
						// A Deducciones table whose Deduccion table is missing or empty stops the
						// whole build with this exception rather than yielding totals without
						// items.
						if (Ds.Tables.Contains("Deduccion") && Ds.Tables["Deduccion"].Rows.Count > 0)
						{
							nomina.Deducciones.Deducciones = new List<DeduccionEntity>();
							// Iterates every Deduccion row in the table, with no filtering by
							// parent row, so all deductions in the DataSet end up in this one
							// list.
							foreach (DataRow row in Ds.Tables["Deduccion"].Rows)
							{
								DeduccionEntity deduccionEntity = new DeduccionEntity();
								if (Ds.Tables["Deduccion"].Columns.Contains("Clave"))
								{
									deduccionEntity.Clave = row["Clave"].ToString();
								}
								if (Ds.Tables["Deduccion"].Columns.Contains("Concepto"))
								{
									deduccionEntity.Concepto = row["Concepto"].ToString();
								}
								if (Ds.Tables["Deduccion"].Columns.Contains("Importe") && row["Importe"] != DBNull.Value)
								{
									deduccionEntity.Importe = Convert.ToDecimal(row["Importe"].ToString());
								}
								if (Ds.Tables["Deduccion"].Columns.Contains("TipoDeduccion"))
								{
									deduccionEntity.TipoDeduccion = row["TipoDeduccion"].ToString();
								}
								nomina.Deducciones.Deducciones.Add(deduccionEntity);
							}
						}
						else
						{
							throw new Exception("Este archivo no tiene nodo deduccion.");
						}
					}
					// Requires both the Incapacidades container table and a non-empty Incapacidad
					// table; if either is absent, Incapacidades stays unset.
					if (Ds.Tables.Contains("Incapacidades") && Ds.Tables.Contains("Incapacidad") && Ds.Tables["Incapacidad"].Rows.Count > 0)
					{
						nomina.Incapacidades = new List<IncapacidadEntity>();
						foreach (DataRow row2 in Ds.Tables["Incapacidad"].Rows)
						{
							IncapacidadEntity incapacidadEntity = new IncapacidadEntity();
							if (Ds.Tables["Incapacidad"].Columns.Contains("ImporteMonetario") && row2["ImporteMonetario"] != DBNull.Value)
							{
								incapacidadEntity.ImporteMonetario = Convert.ToDecimal(row2["ImporteMonetario"].ToString());
							}
							if (Ds.Tables["Incapacidad"].Columns.Contains("DiasIncapacidad") && row2["DiasIncapacidad"] != DBNull.Value)
							{
								// DiasIncapacidad is parsed as Int32, so text such as "3" gives 3,
								// while a fractional value like "3.5" throws a FormatException.
								incapacidadEntity.DiasIncapacidad = Convert.ToInt32(row2["DiasIncapacidad"].ToString());
							}
							if (Ds.Tables["Incapacidad"].Columns.Contains("TipoIncapacidad"))
							{
								incapacidadEntity.TipoIncapacidad = row2["TipoIncapacidad"].ToString();
							}
							nomina.Incapacidades.Add(incapacidadEntity);
						}
					}
					// Same pairing rule as for disabilities: the OtrosPagos table must exist and
					// OtroPago must have rows.
					if (Ds.Tables.Contains("OtrosPagos") && Ds.Tables.Contains("OtroPago") && Ds.Tables["OtroPago"].Rows.Count > 0)
					{
						nomina.OtrosPagos = new List<OtroPagoEntity>();
						foreach (DataRow row3 in Ds.Tables["OtroPago"].Rows)
						{
							OtroPagoEntity otroPagoEntity = new OtroPagoEntity();
							if (Ds.Tables["OtroPago"].Columns.Contains("TipoOtroPago"))
							{
								otroPagoEntity.TipoOtroPago = row3["TipoOtroPago"].ToString();
							}
							if (Ds.Tables["OtroPago"].Columns.Contains("Clave"))
							{
								otroPagoEntity.Clave = row3["Clave"].ToString();
							}
							if (Ds.Tables["OtroPago"].Columns.Contains("Concepto"))
							{
								otroPagoEntity.Concepto = row3["Concepto"].ToString();
							}
							if (Ds.Tables["OtroPago"].Columns.Contains("Importe") && row3["Importe"] != DBNull.Value)
							{
								otroPagoEntity.Importe = Convert.ToDecimal(row3["Importe"].ToString());
							}
							// Each matching child row builds a fresh entity and assigns it, so
							// when several rows match, the last one read is what the OtroPago
							// keeps.
							if (Ds.Tables.Contains("SubsidioAlEmpleo"))
							{
								// Without a relation between the tables, the helper returns every
								// SubsidioAlEmpleo row, so each OtroPago is then given the entity
								// built from the table's last row.
								foreach (DataRow row4 in ChildRowsOfOtroPago(row3, Ds.Tables["SubsidioAlEmpleo"]))
								{
									SubsidioAlEmpleoEntity subsidioAlEmpleoEntity = new SubsidioAlEmpleoEntity();
									if (Ds.Tables["SubsidioAlEmpleo"].Columns.Contains("SubsidioCausado") && row4["SubsidioCausado"] != DBNull.Value)
									{
										subsidioAlEmpleoEntity.SubsidioCausado = Convert.ToDecimal(row4["SubsidioCausado"].ToString());
									}
									otroPagoEntity.SubsidioAlEmpleo = subsidioAlEmpleoEntity;
								}
							}
							if (Ds.Tables.Contains("CompensacionSaldosAFavor"))
							{
								foreach (DataRow row5 in ChildRowsOfOtroPago(row3, Ds.Tables["CompensacionSaldosAFavor"]))
								{
									CompensacionSaldosAFavorEntity compensacionSaldosAFavorEntity = new CompensacionSaldosAFavorEntity();
									if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("SaldoAFavor") && row5["SaldoAFavor"] != DBNull.Value)
									{
										compensacionSaldosAFavorEntity.SaldoAFavor = Convert.ToDecimal(row5["SaldoAFavor"].ToString());
									}
									// Año has no DBNull check, and Convert.ToInt32 on the empty
									// text of a DBNull cell throws a FormatException.
									if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("Año"))
									{
										compensacionSaldosAFavorEntity.Año = Convert.ToInt32(row5["Año"].ToString());
									}
									if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("RemanenteSalFav") && row5["RemanenteSalFav"] != DBNull.Value)
									{
										compensacionSaldosAFavorEntity.RemanenteSalFav = Convert.ToDecimal(row5["RemanenteSalFav"].ToString());
									}
									otroPagoEntity.CompensacionSaldosAFavor = compensacionSaldosAFavorEntity;
								}
							}
							nomina.OtrosPagos.Add(otroPagoEntity);
						}
					}
					// The complement list is walked for the Emisor, Receptor and Percepciones
					// parts, which are not taken from the DataSet Ds.
					if (Comprobante.Complemento.Any != null && Comprobante.Complemento.Any.Count > 0)
					{
						foreach (XmlElement item in Comprobante.Complemento.Any)
						{
							// Matching is on the qualified name, so the element must use exactly
							// the prefix nomina12; other elements in the complement are skipped.
							if (item.Name != "nomina12:Nomina")
							{
								continue;
							}
							// GetElementsByTagName searches all descendants by qualified name, and
							// only the first match (Item(0)) is parsed.
							if (item.GetElementsByTagName("nomina12:Emisor").Count > 0)
							{
								nomina.Emisor = new EmisorEntity();
								// The Emisor element's outer XML is loaded into a fresh DataSet
								// through ReadXml, so its attributes become columns and nested
								// elements such as EntidadSNCF become separate tables.
								XmlTextReader reader = new XmlTextReader(item.GetElementsByTagName("nomina12:Emisor").Item(0).OuterXml, XmlNodeType.Element, null);
								DataSet dataSet = new DataSet();
								dataSet.ReadXml(reader);
								DataTable dataTable = new DataTable();
								if (dataSet.Tables.Count > 0)
								{
									// Tables[0] is taken to be the Emisor element's own table; if
									// it holds several rows, later rows overwrite the fields set
									// from earlier ones.
									dataTable = dataSet.Tables[0];
									foreach (DataRow row6 in dataTable.Rows)
									{
										if (dataTable.Columns.Contains("RfcPatronOrigen"))
										{
											nomina.Emisor.RfcPatronOrigen = row6["RfcPatronOrigen"].ToString();
										}
										if (dataTable.Columns.Contains("Curp"))
										{
											nomina.Emisor.Curp = row6["Curp"].ToString();
										}
										if (dataTable.Columns.Contains("RegistroPatronal"))
										{
											nomina.Emisor.RegistroPatronal = row6["RegistroPatronal"].ToString();
										}
									}
									// When the EntidadSNCF table exists but is empty, the empty
									// entity created here is kept; otherwise each row replaces it,
									// and the last row wins.
									if (dataSet.Tables.Contains("EntidadSNCF"))
									{
										nomina.Emisor.EntidadSNCF = new EntidadSNCFEntity();
										foreach (DataRow row7 in dataSet.Tables["EntidadSNCF"].Rows)
										{
											EntidadSNCFEntity entidadSNCFEntity = new EntidadSNCFEntity();
											if (dataSet.Tables["EntidadSNCF"].Columns.Contains("OrigenRecurso"))
											{
												entidadSNCFEntity.OrigenRecurso = row7["OrigenRecurso"].ToString();
											}
											if (dataSet.Tables["EntidadSNCF"].Columns.Contains("MontoRecursoPropio") && row7["MontoRecursoPropio"] != DBNull.Value)
											{
												entidadSNCFEntity.MontoRecursoPropio = Convert.ToDecimal(row7["MontoRecursoPropio"].ToString());
											}
											nomina.Emisor.EntidadSNCF = entidadSNCFEntity;
										}
									}
								}
							}
							if (item.GetElementsByTagName("nomina12:Receptor").Count > 0)
							{
								nomina.Receptor = new ReceptorEntity();
								// Same approach as the Emisor: the first nomina12:Receptor is
								// re-read through its own DataSet, and Tables[0] supplies the
								// scalar fields.
								XmlTextReader reader2 = new XmlTextReader(item.GetElementsByTagName("nomina12:Receptor").Item(0).OuterXml, XmlNodeType.Element, null);
								DataSet dataSet2 = new DataSet();
								dataSet2.ReadXml(reader2);
								DataTable dataTable2 = new DataTable();
								if (dataSet2.Tables.Count > 0)
								{
									dataTable2 = dataSet2.Tables[0];
									// Every field is assigned inside the row loop, so with several
									// rows the values from the last row remain.
									foreach (DataRow row8 in dataTable2.Rows)
									{
										if (dataTable2.Columns.Contains("ClaveEntFed"))
										{
											nomina.Receptor.ClaveEntFed = row8["ClaveEntFed"].ToString();
										}
										if (dataTable2.Columns.Contains("SalarioDiarioIntegrado") && row8["SalarioDiarioIntegrado"] != DBNull.Value)
										{
											nomina.Receptor.SalarioDiarioIntegrado = Convert.ToDecimal(row8["SalarioDiarioIntegrado"].ToString());
										}
										if (dataTable2.Columns.Contains("SalarioBaseCotApor") && row8["SalarioBaseCotApor"] != DBNull.Value)
										{
											nomina.Receptor.SalarioBaseCotApor = Convert.ToDecimal(row8["SalarioBaseCotApor"].ToString());
										}
										if (dataTable2.Columns.Contains("Banco"))
										{
											nomina.Receptor.Banco = row8["Banco"].ToString();
										}
										if (dataTable2.Columns.Contains("PeriodicidadPago"))
										{
											nomina.Receptor.PeriodicidadPago = row8["PeriodicidadPago"].ToString();
										}
										if (dataTable2.Columns.Contains("RiesgoPuesto"))
										{
											nomina.Receptor.RiesgoPuesto = row8["RiesgoPuesto"].ToString();
										}
										if (dataTable2.Columns.Contains("Puesto"))
										{
											nomina.Receptor.Puesto = row8["Puesto"].ToString();
										}
										if (dataTable2.Columns.Contains("Departamento"))
										{
											nomina.Receptor.Departamento = row8["Departamento"].ToString();
										}
										if (dataTable2.Columns.Contains("NumEmpleado"))
										{
											nomina.Receptor.NumEmpleado = row8["NumEmpleado"].ToString();
										}
										if (dataTable2.Columns.Contains("TipoRegimen"))
										{
											nomina.Receptor.TipoRegimen = row8["TipoRegimen"].ToString();
										}
										if (dataTable2.Columns.Contains("TipoJornada"))
										{
											nomina.Receptor.TipoJornada = row8["TipoJornada"].ToString();
										}
										if (dataTable2.Columns.Contains("Sindicalizado"))
										{
											nomina.Receptor.Sindicalizado = row8["Sindicalizado"].ToString();
										}
										if (dataTable2.Columns.Contains("TipoContrato"))
										{
											nomina.Receptor.TipoContrato = row8["TipoContrato"].ToString();
										}
										if (dataTable2.Columns.Contains("Antigüedad"))
										{
											nomina.Receptor.Antigüedad = row8["Antigüedad"].ToString();
										}
										if (dataTable2.Columns.Contains("FechaInicioRelLaboral"))
										{
											// No DBNull check here either, so an empty
											// FechaInicioRelLaboral cell raises a FormatException
											// through DateTime.Parse.
											nomina.Receptor.FechaInicioRelLaboral = DateTime.Parse(row8["FechaInicioRelLaboral"].ToString());
										}
										if (dataTable2.Columns.Contains("NumSeguridadSocial"))
										{
											nomina.Receptor.NumSeguridadSocial = row8["NumSeguridadSocial"].ToString();
										}
										if (dataTable2.Columns.Contains("Curp"))
										{
											nomina.Receptor.Curp = row8["Curp"].ToString();
										}
										if (dataTable2.Columns.Contains("CuentaBancaria"))
										{
											nomina.Receptor.CuentaBancaria = row8["CuentaBancaria"].ToString();
										}
									}
									// SubContratacion rows are all added to one list, since within
									// this DataSet they can only belong to the single Receptor.
									if (dataSet2.Tables.Contains("SubContratacion"))
									{
										nomina.Receptor.SubContrataciones = new List<SubContratacionEntity>();
										foreach (DataRow row9 in dataSet2.Tables["SubContratacion"].Rows)
										{
											SubContratacionEntity subContratacionEntity = new SubContratacionEntity();
											if (dataSet2.Tables["SubContratacion"].Columns.Contains("RfcLabora"))
											{
												subContratacionEntity.RfcLabora = row9["RfcLabora"].ToString();
											}
											if (dataSet2.Tables["SubContratacion"].Columns.Contains("PorcentajeTiempo") && row9["PorcentajeTiempo"] != DBNull.Value)
											{
												subContratacionEntity.PorcentajeTiempo = Convert.ToDecimal(row9["PorcentajeTiempo"].ToString());
											}
											nomina.Receptor.SubContrataciones.Add(subContratacionEntity);
										}
									}
								}
							}
							// Percepciones is read by walking XmlAttribute collections directly
							// instead of going through a DataSet; attribute names not listed in
							// the switch are ignored.
							if (item.GetElementsByTagName("nomina12:Percepciones").Count > 0)
							{
								nomina.Percepciones = new PercepcionesEntity();
								foreach (XmlAttribute attribute in item.GetElementsByTagName("nomina12:Percepciones").Item(0).Attributes)
								{
									switch (attribute.Name)
									{
										case "TotalExento":
											nomina.Percepciones.TotalExento = Convert.ToDecimal(attribute.Value);
											break;
										case "TotalGravado":
											nomina.Percepciones.TotalGravado = Convert.ToDecimal(attribute.Value);
											break;
										case "TotalSueldos":
											nomina.Percepciones.TotalSueldos = Convert.ToDecimal(attribute.Value);
											break;
									}
								}
								// The list is created even when no nomina12:Percepcion element
								// exists, so Percepciones.Percepciones is never null once
								// Percepciones is set.
								nomina.Percepciones.Percepciones = new List<PercepcionEntity>();
								// The search runs over all descendants of the Nomina element in
								// document order, not just the direct children of Percepciones.
								foreach (XmlNode item2 in item.GetElementsByTagName("nomina12:Percepcion"))
								{
									PercepcionEntity percepcionEntity = new PercepcionEntity();
									foreach (XmlAttribute attribute2 in item2.Attributes)
									{
										switch (attribute2.Name)
										{
											case "Clave":
												percepcionEntity.Clave = attribute2.Value;
												break;
											case "Concepto":
												percepcionEntity.Concepto = attribute2.Value;
												break;
											case "ImporteExento":
												percepcionEntity.ImporteExento = Convert.ToDecimal(attribute2.Value);
												break;
											case "ImporteGravado":
												percepcionEntity.ImporteGravado = Convert.ToDecimal(attribute2.Value);
												break;
											case "TipoPercepcion":
												percepcionEntity.TipoPercepcion = attribute2.Value;
												break;
										}
									}
									// Only direct children named nomina12:HorasExtra are
									// collected. The list is assigned even when empty, so a
									// Percepcion without overtime gets an empty list rather than
									// null.
									List<HorasExtraEntity> list = new List<HorasExtraEntity>();
									foreach (XmlNode childNode in item2.ChildNodes)
									{
										if (childNode.Name.ToString() == "nomina12:HorasExtra")
										{
											HorasExtraEntity horasExtraEntity = new HorasExtraEntity();
											foreach (XmlAttribute attribute3 in childNode.Attributes)
											{
												switch (attribute3.Name)
												{
													case "TipoHoras":
														horasExtraEntity.TipoHoras = attribute3.Value;
														break;
													case "Dias":
														// Dias and HorasExtra are Int32, so "2" gives 2, and
														// a fractional value such as "1.5" throws a
														// FormatException.
														horasExtraEntity.Dias = Convert.ToInt32(attribute3.Value);
														break;
													case "HorasExtra":
														horasExtraEntity.HorasExtra = Convert.ToInt32(attribute3.Value);
														break;
													case "ImportePagado":
														horasExtraEntity.ImportePagado = Convert.ToDecimal(attribute3.Value);
														break;
												}
											}
											list.Add(horasExtraEntity);
										}
									}
									percepcionEntity.HorasExtra = list;
									// A second pass over the same children picks up
									// AccionesOTitulos; if more than one such child exists, the
									// last one replaces the earlier ones.
									foreach (XmlNode childNode2 in item2.ChildNodes)
									{
										if (childNode2.Name.ToString() == "nomina12:AccionesOTitulos")
										{
											AccionesOTitulosEntity accionesOTitulosEntity = new AccionesOTitulosEntity();
											foreach (XmlAttribute attribute4 in childNode2.Attributes)
											{
												switch (attribute4.Name)
												{
													case "ValorMercado":
														accionesOTitulosEntity.ValorMercado = Convert.ToDecimal(attribute4.Value);
														break;
													case "PrecioAlOtorgarse":
														accionesOTitulosEntity.PrecioAlOtorgarse = Convert.ToDecimal(attribute4.Value);
														break;
												}
											}
											percepcionEntity.AccionesOTitulos = accionesOTitulosEntity;
										}
									}
									nomina.Percepciones.Percepciones.Add(percepcionEntity);
								}
								// Each JubilacionPensionRetiro element found builds a new entity
								// that overwrites the property, so only the last one in document
								// order is kept.
								foreach (XmlNode item3 in item.GetElementsByTagName("nomina12:JubilacionPensionRetiro"))
								{
									JubilacionPensionRetiroEntity jubilacionPensionRetiroEntity = new JubilacionPensionRetiroEntity();
									foreach (XmlAttribute attribute5 in item3.Attributes)
									{
										switch (attribute5.Name)
										{
											case "TotalUnaExhibicion":
												jubilacionPensionRetiroEntity.TotalUnaExhibicion = Convert.ToDecimal(attribute5.Value);
												break;
											case "TotalParcialidad":
												jubilacionPensionRetiroEntity.TotalParcialidad = Convert.ToDecimal(attribute5.Value);
												break;
											case "MontoDiario":
												jubilacionPensionRetiroEntity.MontoDiario = Convert.ToDecimal(attribute5.Value);
												break;
											case "IngresoAcumulable":
												jubilacionPensionRetiroEntity.IngresoAcumulable = Convert.ToDecimal(attribute5.Value);
												break;
											case "IngresoNoAcumulable":
												jubilacionPensionRetiroEntity.IngresoNoAcumulable = Convert.ToDecimal(attribute5.Value);
												break;
										}
									}
									nomina.Percepciones.JubilacionPensionRetiro = jubilacionPensionRetiroEntity;
								}
								// SeparacionIndemnizacion follows the same rule: one entity per
								// element, and the last element wins.
								foreach (XmlNode item4 in item.GetElementsByTagName("nomina12:SeparacionIndemnizacion"))
								{
									SeparacionIndemnizacionEntity separacionIndemnizacionEntity = new SeparacionIndemnizacionEntity();
									foreach (XmlAttribute attribute6 in item4.Attributes)
									{
										switch (attribute6.Name)
										{
											case "NumAñosServicio":
												// NumAñosServicio is parsed as Int32, so "10" gives
												// 10, and a non-integer value throws a
												// FormatException.
												separacionIndemnizacionEntity.NumAñosServicio = Convert.ToInt32(attribute6.Value);
												break;
											case "TotalPagado":
												separacionIndemnizacionEntity.TotalPagado = Convert.ToDecimal(attribute6.Value);
												break;
											case "UltimoSueldoMensOrd":
												separacionIndemnizacionEntity.UltimoSueldoMensOrd = Convert.ToDecimal(attribute6.Value);
												break;
											case "IngresoAcumulable":
												separacionIndemnizacionEntity.IngresoAcumulable = Convert.ToDecimal(attribute6.Value);
												break;
											case "IngresoNoAcumulable":
												separacionIndemnizacionEntity.IngresoNoAcumulable = Convert.ToDecimal(attribute6.Value);
												break;
										}
									}
									nomina.Percepciones.SeparacionIndemnizacion = separacionIndemnizacionEntity;
								}
							}
						}
					}
					return nomina;
				}
				// Reached when Ds is null, lacks a Nomina table, or that table has no rows;
				// callers must handle null.
				return null;
			}
			catch (Exception ex)
			{
				// The new Exception keeps only text, with the original message, a newline and the
				// stack trace, so the original exception type and InnerException are not
				// preserved.
				throw new Exception(ex.Message + "\n" + ex.StackTrace);
			}
		}

		/// <summary>
		/// Returns the rows of the child table that belong to the given parent row. When no
		/// relation links the two tables, all rows of the child table are returned.
		/// </summary>
		private static DataRow[] ChildRowsOfOtroPago(DataRow parent, DataTable child)
		{
			// Only the first relation whose parent table is the given row's table is used;
			// GetChildRows then returns just the rows linked to that parent.
			foreach (DataRelation relation in child.ParentRelations)
			{
				if (relation.ParentTable == parent.Table)
				{
					return parent.GetChildRows(relation);
				}
			}
			// Select() with no filter returns every row of the child table, so each parent row
			// receives the same full set.
			return child.Select();
		}
	}
}
