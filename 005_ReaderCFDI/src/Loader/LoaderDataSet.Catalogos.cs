/*
 * Fills the catalog tables of the shared dataAditionals DataSet from parsed CFDI comprobantes, and
 * builds per-receipt movement tables for Nómina 1.1. Clients and their products come from the
 * receiver and concept lines. Suppliers and supplier products come from the issuer. Employees and
 * the payroll concept catalog come from a Nómina 1.2 object derived from Ds and the comprobante.
 * Each loader runs only when the origen argument equals one exact import label; any other value
 * adds nothing, so several loaders can be called for the same comprobante.
 * AddBookAditionalToImport records each import book in AditionalBooksMaster, and
 * GetNominaBookDataSet_List returns its own list of gRecibos tables instead of writing to
 * dataAditionals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ReaderCFDI.Import;
using Nomina11 = CFDlibSerializer.Entities.Nomina;
using System.Xml.Serialization;
using Dapper;
using CFDlibSerializer.Entities.Cfd32;
using CFDlibSerializer.Entities.Nomina12;
using Cfd33 = CFDlibSerializer.Entities.Cfd33;
using Cfd40 = CFDlibSerializer.Entities.Cfd40;

namespace ReaderCFDI.Loader
{
    public partial class LoaderDataSet
    {
        private void Load_eEmployeeConcept_32(DataSet Ds, Comprobante Comprobante32, string origen)
        {
            try
            {
                // String == is ordinal and case-sensitive, so only the exact text "Recibos de
                // Nómina", accent included and in the same Unicode form, enables loading. Any
                // other origen returns without touching the tables.
                if (origen == "Recibos de Nómina")
                {
                    var nomina = CreateNomina12Object(Ds, Comprobante32);

                    // When CreateNomina12Object returns null, nothing is added and no error is
                    // raised.
                    if (nomina != null)
                    {
                        // Each level of the nested collection is null-checked before Count is
                        // read. A receipt with no Percepciones node therefore adds no P or H rows
                        // instead of throwing.
                        if (nomina.Percepciones != null && nomina.Percepciones.Percepciones != null && nomina.Percepciones.Percepciones.Count > 0)
                        {
                            foreach (PercepcionEntity percepcion in nomina.Percepciones.Percepciones)
                            {
                                // Rows are appended without looking for an existing Clave. The
                                // same perception seen on ten receipts, or twice on one, yields
                                // one row per occurrence.
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = percepcion.Clave;
                                dr["Descripcion"] = percepcion.Concepto;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "P";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);

                                // Overtime rows are added right after their parent perception row,
                                // so in the table each P row is followed by its H rows. TipoHoras
                                // fills both Clave and Descripcion.
                                if (percepcion.HorasExtra != null && percepcion.HorasExtra.Count > 0)
                                {
                                    foreach (HorasExtraEntity horasExtra in percepcion.HorasExtra)
                                    {
                                        // Reassigning dr is harmless because the perception row
                                        // has already been added to the table.
                                        dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                        dr["Clave"] = horasExtra.TipoHoras;
                                        dr["Descripcion"] = horasExtra.TipoHoras;
                                        dr["Medida"] = "Servicio";
                                        dr["CodigoProducto"] = "H";
                                        dr["ValorUnitario"] = 0;

                                        dr.Table.Rows.Add(dr);
                                    }
                                }
                            }
                        }

                        // Deductions carry their own Clave and Concepto like perceptions, but have
                        // no nested entries, so each one adds exactly one D row.
                        if (nomina.Deducciones != null && nomina.Deducciones.Deducciones != null && nomina.Deducciones.Deducciones.Count > 0)
                        {
                            foreach (DeduccionEntity deduccion in nomina.Deducciones.Deducciones)
                            {
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = deduccion.Clave;
                                dr["Descripcion"] = deduccion.Concepto;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "D";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);
                            }
                        }

                        // Incapacidades is a flat list on the nomina, not wrapped in a container
                        // as Percepciones and Deducciones are, so a single null check covers it.
                        // TipoIncapacidad fills both Clave and Descripcion.
                        if (nomina.Incapacidades != null && nomina.Incapacidades.Count > 0)
                        {
                            foreach (IncapacidadEntity incapacidad in nomina.Incapacidades)
                            {
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = incapacidad.TipoIncapacidad;
                                dr["Descripcion"] = incapacidad.TipoIncapacidad;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "I";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any failure, such as an unknown table or column name in dataAditionals or a null
                // node in the comprobante, is rethrown as a plain Exception carrying only the
                // original message. The original exception type, stack trace and inner exception
                // are not attached, so callers can only inspect the text.
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Adds one eClient row per call from the receiver (Receptor) of a CFDI 3.3 comprobante
        /// when origen is "Clientes". Nombre fills both RazonSocial and NombreComercial. Fecha is
        /// stored as is in FechaFacturacion. Nothing checks for an RFC already in the table, so
        /// repeated invoices to the same client add repeated rows.
        /// </summary>
        private void Load_eClient_33(Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    DataRow dr = dataAditionals.Tables["eClient"].NewRow();

                    // A null Receptor throws NullReferenceException here, which the catch turns
                    // into a plain Exception.
                    dr["RFC"] = Comprobante33.Receptor.Rfc;
                    dr["RazonSocial"] = Comprobante33.Receptor.Nombre;
                    dr["NombreComercial"] = Comprobante33.Receptor.Nombre;
                    dr["UsoCFDI"] = Comprobante33.Receptor.UsoCFDI;
                    dr["NumRegIdTrib"] = Comprobante33.Receptor.NumRegIdTrib;
                    dr["ResidenciaFiscal"] = Comprobante33.Receptor.ResidenciaFiscal;
                    dr["FechaFacturacion"] = Comprobante33.Fecha;

                    dr.Table.Rows.Add(dr);
                }
            }
            catch (Exception Ex)
            {
                // Same rethrow-by-message behaviour as in the payroll loader.
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Adds one eSupplier row from the issuer (Emisor) when origen is "Proveedores". Unlike the
        /// client row, it carries no UsoCFDI, NumRegIdTrib or ResidenciaFiscal.
        /// </summary>
        private void Load_eSupplier_33(Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Proveedores")
                {
                    DataRow dr = dataAditionals.Tables["eSupplier"].NewRow();

                    dr["RFC"] = Comprobante33.Emisor.Rfc;
                    dr["RazonSocial"] = Comprobante33.Emisor.Nombre;
                    dr["NombreComercial"] = Comprobante33.Emisor.Nombre;
                    // The issuer's RegimenFiscal is stored in the column named
                    // RegimenFiscalReceptor.
                    dr["RegimenFiscalReceptor"] = Comprobante33.Emisor.RegimenFiscal;
                    dr["FechaFacturacion"] = Comprobante33.Fecha;

                    dr.Table.Rows.Add(dr);
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Adds one eEmployee row per payroll receipt. Identity (RFC, Nombre) comes from the
        /// comprobante Receptor, employment details from the receptor of the Nómina 1.2 object
        /// built by CreateNomina12Object3_3, and employer data from Emisor. The same employee paid
        /// across several periods produces one row per receipt.
        /// </summary>
        private void Load_eEmployee_33(DataSet Ds, Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    // The nomina object is built here and built again by Load_eEmployeeConcept_33
                    // for the same comprobante. Each loader is independent and can be called
                    // alone.
                    var nomina = CreateNomina12Object3_3(Ds, Comprobante33);

                    if (nomina != null)
                    {
                        DataRow dr = dataAditionals.Tables["eEmployee"].NewRow();

                        dr["RFC"] = Comprobante33.Receptor.Rfc;
                        dr["Nombre"] = Comprobante33.Receptor.Nombre;
                        dr["NumEmpleado"] = nomina.Receptor.NumEmpleado;
                        dr["Curp"] = nomina.Receptor.Curp;
                        dr["Departamento"] = nomina.Receptor.Departamento;
                        dr["Puesto"] = nomina.Receptor.Puesto;
                        dr["Antiguedad"] = nomina.Receptor.Antigüedad;
                        dr["NumSeguridadSocial"] = nomina.Receptor.NumSeguridadSocial;
                        dr["RiesgoPuesto"] = nomina.Receptor.RiesgoPuesto;
                        dr["TipoRegimen"] = nomina.Receptor.TipoRegimen;
                        dr["TipoJornada"] = nomina.Receptor.TipoJornada;
                        // TipoContrato and ClaveEntFed are trimmed through ?., so a null value
                        // passes through instead of throwing. The other text fields are copied
                        // untrimmed.
                        dr["TipoContrato"] = nomina.Receptor.TipoContrato?.Trim();
                        dr["Sindicalizado"] = nomina.Receptor.Sindicalizado;
                        // Of the dates in this row, only FechaInicioRelLaboral goes through
                        // ValidDate. The comprobante Fecha further down is assigned directly.
                        dr["FechaInicioRelLaboral"] = ValidDate(nomina.Receptor.FechaInicioRelLaboral);
                        dr["PeriodicidadPago"] = nomina.Receptor.PeriodicidadPago;
                        dr["SalarioBaseCotApor"] = nomina.Receptor.SalarioBaseCotApor;
                        dr["SalarioDiarioIntegrado"] = nomina.Receptor.SalarioDiarioIntegrado;
                        dr["CuentaBancaria"] = nomina.Receptor.CuentaBancaria;
                        dr["Banco"] = nomina.Receptor.Banco;
                        dr["ClaveEntFed"] = nomina.Receptor.ClaveEntFed?.Trim();
                        dr["RFCEmpresa"] = Comprobante33.Emisor.Rfc;
                        dr["RazonSocial"] = Comprobante33.Emisor.Nombre;
                        dr["MetodoDePago"] = Comprobante33.MetodoPago;
                        dr["FechaFacturacion"] = Comprobante33.Fecha;
                        // Every new employee row starts with EstatusMigracionEspirit set to 0.
                        dr["EstatusMigracionEspirit"] = 0;

                        dr.Table.Rows.Add(dr);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Adds one eProduct row per concept line of a 3.3 comprobante when origen is "Clientes",
        /// copying description, unit and unit value.
        /// </summary>
        private void Load_eProduct_33(Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    // A null Conceptos collection makes foreach throw, and the catch converts that
                    // into a plain Exception. An empty collection simply adds nothing.
                    foreach (Cfd33.ComprobanteConcepto concepto in Comprobante33.Conceptos)
                    {
                        DataRow dr = dataAditionals.Tables["eProduct"].NewRow();

                        // Example: NoIdentificacion " A-100 " is stored as "A-100". Null, "" or "
                        // " all become "Sin Clasificar", so every unidentified concept shares that
                        // one key.
                        dr["Clave"] = (!string.IsNullOrWhiteSpace(concepto.NoIdentificacion) ? concepto.NoIdentificacion.Trim() : "Sin Clasificar");
                        dr["Descripcion"] = concepto.Descripcion;
                        dr["Medida"] = concepto.Unidad;
                        dr["ValorUnitario"] = concepto.ValorUnitario;

                        dr.Table.Rows.Add(dr);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Same per-concept mapping as Load_eProduct_33, but for "Proveedores" and into
        /// eProductSupplier. Each row also carries the issuer's RFC and name, so identical Clave
        /// values from different suppliers stay distinguishable by RFCProveedor.
        /// </summary>
        private void Load_eProductSupplier_33(Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Proveedores")
                {
                    foreach (Cfd33.ComprobanteConcepto concepto in Comprobante33.Conceptos)
                    {
                        DataRow dr = dataAditionals.Tables["eProductSupplier"].NewRow();

                        dr["Clave"] = (!string.IsNullOrWhiteSpace(concepto.NoIdentificacion) ? concepto.NoIdentificacion.Trim() : "Sin Clasificar");
                        dr["Descripcion"] = concepto.Descripcion;
                        dr["Medida"] = concepto.Unidad;
                        dr["ValorUnitario"] = concepto.ValorUnitario;
                        dr["RFCProveedor"] = Comprobante33.Emisor.Rfc;
                        dr["RazonSocialProveedor"] = Comprobante33.Emisor.Nombre;

                        dr.Table.Rows.Add(dr);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        private void Load_eEmployeeConcept_33(DataSet Ds, Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    // A null result leaves eProductTrabajador untouched, as in the 3.2 loader.
                    var nomina = CreateNomina12Object3_3(Ds, Comprobante33);

                    if (nomina != null)
                    {
                        if (nomina.Percepciones != null && nomina.Percepciones.Percepciones != null && nomina.Percepciones.Percepciones.Count > 0)
                        {
                            foreach (PercepcionEntity percepcion in nomina.Percepciones.Percepciones)
                            {
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = percepcion.Clave;
                                dr["Descripcion"] = percepcion.Concepto;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "P";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);

                                if (percepcion.HorasExtra != null && percepcion.HorasExtra.Count > 0)
                                {
                                    foreach (HorasExtraEntity horasExtra in percepcion.HorasExtra)
                                    {
                                        dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                        dr["Clave"] = horasExtra.TipoHoras;
                                        dr["Descripcion"] = horasExtra.TipoHoras;
                                        dr["Medida"] = "Servicio";
                                        dr["CodigoProducto"] = "H";
                                        dr["ValorUnitario"] = 0;

                                        dr.Table.Rows.Add(dr);
                                    }
                                }
                            }
                        }

                        if (nomina.Deducciones != null && nomina.Deducciones.Deducciones != null && nomina.Deducciones.Deducciones.Count > 0)
                        {
                            foreach (DeduccionEntity deduccion in nomina.Deducciones.Deducciones)
                            {
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = deduccion.Clave;
                                dr["Descripcion"] = deduccion.Concepto;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "D";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);
                            }
                        }

                        if (nomina.Incapacidades != null && nomina.Incapacidades.Count > 0)
                        {
                            foreach (IncapacidadEntity incapacidad in nomina.Incapacidades)
                            {
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = incapacidad.TipoIncapacidad;
                                dr["Descripcion"] = incapacidad.TipoIncapacidad;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "I";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// CFDI 4.0 version of the client loader. Besides the 3.3 fields, it stores the receiver's
        /// DomicilioFiscalReceptor as CodigoPostal and its RegimenFiscalReceptor.
        /// </summary>
        private void Load_eClient_40(Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    DataRow dr = dataAditionals.Tables["eClient"].NewRow();

                    dr["RFC"] = Comprobante40.Receptor.Rfc;
                    dr["RazonSocial"] = Comprobante40.Receptor.Nombre;
                    dr["NombreComercial"] = Comprobante40.Receptor.Nombre;
                    dr["UsoCFDI"] = Comprobante40.Receptor.UsoCFDI;
                    dr["NumRegIdTrib"] = Comprobante40.Receptor.NumRegIdTrib;
                    dr["ResidenciaFiscal"] = Comprobante40.Receptor.ResidenciaFiscal;
                    dr["CodigoPostal"] = Comprobante40.Receptor.DomicilioFiscalReceptor;
                    dr["RegimenFiscalReceptor"] = Comprobante40.Receptor.RegimenFiscalReceptor;
                    dr["FechaFacturacion"] = Comprobante40.Fecha;
                    dr.Table.Rows.Add(dr);
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// CFDI 4.0 supplier row. CodigoPostal comes from the comprobante's LugarExpedicion, and
        /// the issuer's RegimenFiscal again goes into the column RegimenFiscalReceptor.
        /// </summary>
        private void Load_eSupplier_40(Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Proveedores")
                {
                    DataRow dr = dataAditionals.Tables["eSupplier"].NewRow();

                    dr["RFC"] = Comprobante40.Emisor.Rfc;
                    dr["RazonSocial"] = Comprobante40.Emisor.Nombre;
                    dr["NombreComercial"] = Comprobante40.Emisor.Nombre;
                    dr["RegimenFiscalReceptor"] = Comprobante40.Emisor.RegimenFiscal;
                    dr["CodigoPostal"] = Comprobante40.LugarExpedicion; 
                    dr["FechaFacturacion"] = Comprobante40.Fecha;

                    dr.Table.Rows.Add(dr);
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// CFDI 4.0 version of the employee loader, using CreateNomina12Object4_0. It writes the
        /// same columns as Load_eEmployee_33 plus CodigoPostal and RegimenFiscalReceptor.
        /// </summary>
        private void Load_eEmployee_40(DataSet Ds, Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    var nomina = CreateNomina12Object4_0(Ds, Comprobante40);

                    if (nomina != null)
                    {
                        DataRow dr = dataAditionals.Tables["eEmployee"].NewRow();

                        dr["RFC"] = Comprobante40.Receptor.Rfc;
                        dr["Nombre"] = Comprobante40.Receptor.Nombre;
                        dr["NumEmpleado"] = nomina.Receptor.NumEmpleado;
                        dr["Curp"] = nomina.Receptor.Curp;
                        dr["Departamento"] = nomina.Receptor.Departamento;
                        dr["Puesto"] = nomina.Receptor.Puesto;
                        dr["Antiguedad"] = nomina.Receptor.Antigüedad;
                        dr["NumSeguridadSocial"] = nomina.Receptor.NumSeguridadSocial;
                        dr["RiesgoPuesto"] = nomina.Receptor.RiesgoPuesto;
                        dr["TipoRegimen"] = nomina.Receptor.TipoRegimen;
                        dr["TipoJornada"] = nomina.Receptor.TipoJornada;
                        dr["TipoContrato"] = nomina.Receptor.TipoContrato?.Trim();
                        dr["Sindicalizado"] = nomina.Receptor.Sindicalizado;
                        dr["FechaInicioRelLaboral"] = ValidDate(nomina.Receptor.FechaInicioRelLaboral);
                        dr["PeriodicidadPago"] = nomina.Receptor.PeriodicidadPago;
                        dr["SalarioBaseCotApor"] = nomina.Receptor.SalarioBaseCotApor;
                        dr["SalarioDiarioIntegrado"] = nomina.Receptor.SalarioDiarioIntegrado;
                        dr["CuentaBancaria"] = nomina.Receptor.CuentaBancaria;
                        dr["Banco"] = nomina.Receptor.Banco;
                        dr["ClaveEntFed"] = nomina.Receptor.ClaveEntFed?.Trim();
                        dr["RFCEmpresa"] = Comprobante40.Emisor.Rfc;
                        dr["RazonSocial"] = Comprobante40.Emisor.Nombre;
                        dr["MetodoDePago"] = Comprobante40.MetodoPago;
                        // These two values come from the comprobante Receptor, not from
                        // nomina.Receptor.
                        dr["CodigoPostal"] = Comprobante40.Receptor.DomicilioFiscalReceptor;
                        dr["RegimenFiscalReceptor"] = Comprobante40.Receptor.RegimenFiscalReceptor;
                        dr["FechaFacturacion"] = Comprobante40.Fecha;
                        dr["EstatusMigracionEspirit"] = 0;

                        dr.Table.Rows.Add(dr);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// CFDI 4.0 client products, with the same mapping and "Sin Clasificar" fallback as
        /// Load_eProduct_33.
        /// </summary>
        private void Load_eProduct_40(Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    foreach (Cfd40.ComprobanteConcepto concepto in Comprobante40.Conceptos)
                    {
                        DataRow dr = dataAditionals.Tables["eProduct"].NewRow();

                        dr["Clave"] = (!string.IsNullOrWhiteSpace(concepto.NoIdentificacion) ? concepto.NoIdentificacion.Trim() : "Sin Clasificar");
                        dr["Descripcion"] = concepto.Descripcion;
                        dr["Medida"] = concepto.Unidad;
                        dr["ValorUnitario"] = concepto.ValorUnitario;

                        dr.Table.Rows.Add(dr);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// CFDI 4.0 supplier products, with the same mapping as Load_eProductSupplier_33, including
        /// the issuer RFC and name on every row.
        /// </summary>
        private void Load_eProductSupplier_40(Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Proveedores")
                {
                    foreach (Cfd40.ComprobanteConcepto concepto in Comprobante40.Conceptos)
                    {
                        DataRow dr = dataAditionals.Tables["eProductSupplier"].NewRow();

                        dr["Clave"] = (!string.IsNullOrWhiteSpace(concepto.NoIdentificacion) ? concepto.NoIdentificacion.Trim() : "Sin Clasificar");
                        dr["Descripcion"] = concepto.Descripcion;
                        dr["Medida"] = concepto.Unidad;
                        dr["ValorUnitario"] = concepto.ValorUnitario;
                        dr["RFCProveedor"] = Comprobante40.Emisor.Rfc;
                        dr["RazonSocialProveedor"] = Comprobante40.Emisor.Nombre;

                        dr.Table.Rows.Add(dr);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// CFDI 4.0 version of the payroll concept catalog. Its rows are identical to the 3.2 and
        /// 3.3 loaders apart from the nomina source, CreateNomina12Object4_0.
        /// </summary>
        private void Load_eEmployeeConcept_40(DataSet Ds, Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    var nomina = CreateNomina12Object4_0(Ds, Comprobante40);

                    if (nomina != null)
                    {
                        if (nomina.Percepciones != null && nomina.Percepciones.Percepciones != null && nomina.Percepciones.Percepciones.Count > 0)
                        {
                            foreach (PercepcionEntity percepcion in nomina.Percepciones.Percepciones)
                            {
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = percepcion.Clave;
                                dr["Descripcion"] = percepcion.Concepto;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "P";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);

                                if (percepcion.HorasExtra != null && percepcion.HorasExtra.Count > 0)
                                {
                                    foreach (HorasExtraEntity horasExtra in percepcion.HorasExtra)
                                    {
                                        dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                        dr["Clave"] = horasExtra.TipoHoras;
                                        dr["Descripcion"] = horasExtra.TipoHoras;
                                        dr["Medida"] = "Servicio";
                                        dr["CodigoProducto"] = "H";
                                        dr["ValorUnitario"] = 0;

                                        dr.Table.Rows.Add(dr);
                                    }
                                }
                            }
                        }

                        if (nomina.Deducciones != null && nomina.Deducciones.Deducciones != null && nomina.Deducciones.Deducciones.Count > 0)
                        {
                            foreach (DeduccionEntity deduccion in nomina.Deducciones.Deducciones)
                            {
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = deduccion.Clave;
                                dr["Descripcion"] = deduccion.Concepto;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "D";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);
                            }
                        }

                        if (nomina.Incapacidades != null && nomina.Incapacidades.Count > 0)
                        {
                            foreach (IncapacidadEntity incapacidad in nomina.Incapacidades)
                            {
                                DataRow dr = dataAditionals.Tables["eProductTrabajador"].NewRow();

                                dr["Clave"] = incapacidad.TipoIncapacidad;
                                dr["Descripcion"] = incapacidad.TipoIncapacidad;
                                dr["Medida"] = "Servicio";
                                dr["CodigoProducto"] = "I";
                                dr["ValorUnitario"] = 0;

                                dr.Table.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Records one import book in AditionalBooksMaster: the book name, a generated temp table
        /// name, the key fields and the overwrite flag. It only adds the row and creates no table.
        /// Unlike the loaders it has no try/catch, so exceptions reach the caller unchanged.
        /// </summary>
        private void AddBookAditionalToImport(string BookName, string[] fieldsKey, bool overwrite)
        {
            // Date and time parts are appended as plain integers without zero padding, so
            // different moments can produce the same name. Month 1 day 12 and month 11 day 2 both
            // give "112". Two calls for the same book within one second also collide, and because
            // DateTime.Now is read six times, a call that crosses a second boundary can mix parts
            // of two moments.
            string tableTemp = "#" + BookName + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second;

            DataRow drBook = dataAditionals.Tables["AditionalBooksMaster"].NewRow();

            drBook["Book"] = BookName;
            drBook["TableTemp"] = tableTemp;
            // Example: {"RFC","Clave"} is stored as "RFC,Clave", and an empty array gives "". A
            // null array makes string.Join throw ArgumentNullException.
            drBook["FieldsKey"] = string.Join(",", fieldsKey);
            drBook["Overwrite"] = overwrite;

            dataAditionals.Tables["AditionalBooksMaster"].Rows.Add(drBook);
        }

        /// <summary>
        /// Turns each Nómina 1.1 complement of a 3.2 comprobante, as listed by
        /// CreateNominaObject_List, into its own gRecibos table with one row per movement.
        /// FillRowInfo fills the receipt-level columns, UUID included, before the movement columns
        /// are set. The method returns the list of non-empty tables, an empty list when no receipt
        /// has movements, and null when anything throws.
        /// </summary>
        private List<DataTable> GetNominaBookDataSet_List(Comprobante Comprobante, string UUID)
        {
            List<DataTable> listDt = new List<DataTable>();

            try
            {
                // x counts every nomina, including ones that produce no rows, so table names can
                // skip numbers. With three nominas where the second has no movements, the list
                // holds gRecibos1 and gRecibos3.
                int x = 0;

                foreach (Nomina11.NominaEntity nominaEntity in CreateNominaObject_List(Comprobante))
                {
                    x++;

                    // Each nomina gets a fresh table from TablesSchemas.gRecibos, so rows from
                    // different receipts never share a table.
                    DataTable gRecibos = TablesSchemas.gRecibos();
                    gRecibos.TableName = string.Format("gRecibos{0}", x);

                    if (nominaEntity.DeduccionesEntity != null)
                    {
                        // Only DeduccionesEntity is checked for null. Its DeduccionEntity list is
                        // read for Count directly, so a null list throws and the catch turns the
                        // whole call into null.
                        if (nominaEntity.DeduccionesEntity.DeduccionEntity.Count > 0)
                        {
                            foreach (Nomina11.DeduccionEntity deduccionEntity in nominaEntity.DeduccionesEntity.DeduccionEntity)
                            {
                                // FillRowInfo fills a fresh row; only the returned row is
                                // added.
                                DataRow drnew = FillRowInfo(Comprobante, nominaEntity, gRecibos.NewRow(), UUID);

                                // Within a table, rows appear in the order D, then P, then H, then
                                // I, whatever their order in the source. Every row is marked
                                // Procesado 1.
                                drnew["TipoMovimiento"] = "D";
                                drnew["TipoPercepcion_Deduccion"] = deduccionEntity.TipoDeduccion;
                                drnew["Concepto"] = deduccionEntity.Concepto;
                                drnew["Clave"] = deduccionEntity.Clave;
                                drnew["ImporteExento"] = deduccionEntity.ImporteExento;
                                drnew["ImporteGravado"] = deduccionEntity.ImporteGravado;
                                drnew["Procesado"] = 1;

                                gRecibos.Rows.Add(drnew);
                            }
                        }
                    }

                    if (nominaEntity.PercepcionesEntity != null)
                    {
                        // The same rule applies as for deductions: only the container is
                        // null-checked before PersepcionEntity.Count is read.
                        if (nominaEntity.PercepcionesEntity.PersepcionEntity.Count > 0)
                        {
                            foreach (Nomina11.PercepcionEntity percepcionEntity in nominaEntity.PercepcionesEntity.PersepcionEntity)
                            {
                                DataRow drnew = FillRowInfo(Comprobante, nominaEntity, gRecibos.NewRow(), UUID);

                                drnew["TipoMovimiento"] = "P";
                                drnew["TipoPercepcion_Deduccion"] = percepcionEntity.TipoPercepcion;
                                drnew["Concepto"] = percepcionEntity.Concepto;
                                drnew["Clave"] = percepcionEntity.Clave;
                                drnew["ImporteExento"] = percepcionEntity.ImporteExento;
                                drnew["ImporteGravado"] = percepcionEntity.ImporteGravado;
                                drnew["Procesado"] = 1;

                                gRecibos.Rows.Add(drnew);
                            }
                        }
                    }

                    // In Nómina 1.1, overtime belongs to the nomina itself rather than to a
                    // perception. H rows here are therefore independent of P rows, unlike the 1.2
                    // catalog loaders, which nest them under each perception.
                    if (nominaEntity.HorasExtraEntity != null && nominaEntity.HorasExtraEntity.Count > 0)
                    {
                        foreach (Nomina11.HoraExtraEntity horaExtraEntity in nominaEntity.HorasExtraEntity)
                        {
                            DataRow drnew = FillRowInfo(Comprobante, nominaEntity, gRecibos.NewRow(), UUID);

                            drnew["TipoMovimiento"] = "H";
                            drnew["DiasHorasExtra"] = horaExtraEntity.Dias;
                            drnew["HorasExtra"] = horaExtraEntity.HorasExtra;
                            drnew["ImportePagadoHorasExtra"] = horaExtraEntity.ImportePagado;
                            drnew["TipoHorasExtra"] = horaExtraEntity.TipoHoras;
                            drnew["Procesado"] = 1;

                            gRecibos.Rows.Add(drnew);
                        }
                    }

                    // Disability rows carry the discount, days and type. The deduction and
                    // perception columns are not assigned here.
                    if (nominaEntity.IncapacidadEntity != null && nominaEntity.IncapacidadEntity.Count > 0)
                    {
                        foreach (Nomina11.IncapacidadEntity incapacidadEntity in nominaEntity.IncapacidadEntity)
                        {
                            DataRow drnew = FillRowInfo(Comprobante, nominaEntity, gRecibos.NewRow(), UUID);

                            drnew["TipoMovimiento"] = "I";
                            drnew["DescuentoIncapacidad"] = incapacidadEntity.Descuento;
                            drnew["DiasIncapacidad"] = incapacidadEntity.DiasIncapacidad;
                            drnew["TipoIncapacidad"] = incapacidadEntity.TipoIncapacidad;
                            drnew["Procesado"] = 1;

                            gRecibos.Rows.Add(drnew);
                        }
                    }

                    // A nomina that produced no rows adds no table but has still used up its
                    // number x.
                    if (gRecibos.Rows.Count > 0)
                    {
                        listDt.Add(gRecibos);
                    }
                }

                return listDt;
            }
            catch (Exception)
            {
                // The exception is swallowed and any tables already built are discarded. Callers
                // must tell null (failure) apart from an empty list (no movements).
                return null;
            }
        }
    }
}
