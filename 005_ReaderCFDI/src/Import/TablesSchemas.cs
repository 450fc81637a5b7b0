/*
 * Builds new, empty DataSets and DataTables whose column lists come from a few shared arrays.
 * Every column gets its type from one rule: a name found in IntColumns becomes int, a name found
 * in DateColumns becomes DateTime, and any other name becomes string. IsValid and Overwrite are
 * switched to bool right after their tables are made. Most tables begin with the Audit control
 * columns, trimmed by Without where a table needs fewer, and Address expands the repeated address
 * groups. No primary keys, constraints or relations are set, and each call returns fresh objects,
 * so callers never share rows.
 */
using System;
using System.Data;
using System.Linq;

namespace ReaderCFDI.Import
{
    /// <summary>
    /// Estructuras de las tablas en memoria que llena LoaderDataSet: el DataSet genérico de
    /// comprobantes, el DataSet de catálogos adicionales, la tabla de UUIDs existentes y la
    /// plantilla de recibos de nómina. Las llaves y ligas son enteras (Select las compara como
    /// números), las fechas de control son DateTime y el resto de los campos son texto.
    /// </summary>
    public static class TablesSchemas
    {
        #region Columnas

        /// <summary>
        /// Control columns that open most tables, in this order. CVE_ENC, CVE_BLOQ, NUM_DOC,
        /// NUMDOCPADRE, BLQPADRE and CONT_ENC come out int; FHA_ALTA, FHA_CAMBIO and ACTUALIZADO
        /// come out DateTime; USUARIO and ULTIMOUSR come out string.
        /// </summary>
        private static readonly string[] Audit = { "CVE_ENC", "CVE_BLOQ", "NUM_DOC", "FHA_ALTA", "FHA_CAMBIO", "USUARIO", "ULTIMOUSR", "ACTUALIZADO", "NUMDOCPADRE", "BLQPADRE", "CONT_ENC" };

        /// <summary>
        /// Names are matched by exact, case-sensitive spelling and without regard to the table, so
        /// adding a name here retypes that column in every table that has it. "idDet" and
        /// "IdDetalle" are separate entries because casing and spelling must match.
        /// </summary>
        private static readonly string[] IntColumns = { "CVE_ENC", "CVE_BLOQ", "NUM_DOC", "NUMDOCPADRE", "BLQPADRE", "CONT_ENC", "OperacionId", "IdComprobante", "IdgMaestra", "IdOperacion", "IdTipo", "gMaestraID", "IdDetalle", "idDet", "IdImpuestoLocal", "MasterId", "IdMaestra", "ComprobanteId", "IdOperation", "IdBitacora", "AgrupacionId", "SolicitudId" };

        /// <summary>
        /// Checked only after IntColumns, so a name in both lists would become int. Names that are
        /// not listed, such as FechaPago or FechaInicioRelLaboral, stay string.
        /// </summary>
        private static readonly string[] DateColumns = { "FHA_ALTA", "FHA_CAMBIO", "ACTUALIZADO", "FechaTimbrado", "FechaFacturacion", "FechaImportacion", "FechaDeEvento" };

        /// <summary>
        /// The five tax fields appended after the identifying columns of ImpuestoProducto,
        /// ComplementosPagosRetencion and ComplementosPagosTraslado.
        /// </summary>
        private static readonly string[] Impuesto = { "Impuesto", "Importe", "TipoFactor", "TasaOCuota", "Base" };

        /// <summary>
        /// Keeps the original order and ignores names that are not present. For example,
        /// Without(Audit, "CVE_ENC") gives the other ten Audit columns, starting with CVE_BLOQ.
        /// </summary>
        private static string[] Without(string[] columns, params string[] removed)
        {
            return columns.Where(x => !removed.Contains(x)).ToArray();
        }

        /// <summary>
        /// Prefixes the ten address fields; Address("Emisor") yields EmisorCalle,
        /// EmisorNumeroExterior and so on through EmisorCodigoPostal.
        /// </summary>
        private static string[] Address(string prefix)
        {
            return new[] { "Calle", "NumeroExterior", "NumeroInterior", "Colonia", "Localidad", "Referencia", "Municipio", "Estado", "Pais", "CodigoPostal" }.Select(x => prefix + x).ToArray();
        }

        /// <summary>
        /// Adds the first list, then the rest, in order. A name that appears twice across both
        /// lists makes Columns.Add throw DuplicateNameException, so Audit names must not be
        /// repeated in a table's own list.
        /// </summary>
        private static DataTable CreateTable(string tableName, string[] first, params string[] columns)
        {
            DataTable table = new DataTable(tableName);
            foreach (string column in first.Concat(columns))
            {
                // For example, "NUM_DOC" is int. "FHA_ALTA" is not in IntColumns but is in
                // DateColumns, so it is DateTime. "Subtotal" is in neither list, so it is string.
                Type type = IntColumns.Contains(column) ? typeof(int) : DateColumns.Contains(column) ? typeof(DateTime) : typeof(string);
                table.Columns.Add(column, type);
            }
            return table;
        }

        #endregion

        #region DataSets

        /// <summary>
        /// Tablas de comprobantes que se llenan por cada XML y que se escriben en la base de datos.
        /// </summary>
        public static DataSet StructureGenericDataset()
        {
            // Every E_Tables name is added to this DataSet under the same text, so renaming a
            // table here must be matched there.
            DataSet ds = new DataSet("Generic");
            // IsValid is created as string by CreateTable because it is in neither type list; the
            // step after this one retypes it.
            DataTable gMaestra = CreateTable("gMaestra", Audit, "Version", "UUID", "Serie", "Folio", "TipoComprobante", "FechaTimbrado", "FechaFacturacion", "RFCEmisor", "RazonSocialEmisor", "RFCReceptor", "RazonSocialReceptor",
                "Subtotal", "Descuento", "Iva", "Total", "Moneda", "TipoCambio", "FormaDePago", "MetodoDePago", "LugarExpedicion", "Anio", "Mes", "Origen", "AgrupacionId", "IsValid", "Estatus", "Cancelado", "Sucursal",
                "RFCProvCertif", "Leyenda", "FechaPago", "MontoPago", "ClaveNomina", "TipoNomina", "PeriodicidadPago", "Xml");
            // This works only because the table has no rows yet; DataColumn.DataType cannot be
            // changed once the column holds data.
            gMaestra.Columns["IsValid"].DataType = typeof(bool);
            ds.Tables.Add(gMaestra);
            ds.Tables.Add(CreateTable("gComprobanteENC", Audit, "IdgMaestra", "UUID", "Serie", "Folio", "FechaTimbrado", "NoCertificado", "NoCertificadoCFDI", "Sello", "SelloCFD", "FormaDePago", "CondicionesDePago",
                "Subtotal", "Descuento", "Iva", "Total", "Confirmacion", "TipoRelacion", "CfdiRelacionadoUUID", "EmisorRFC", "EmisorRazonSocial", "RegimenFiscal", "EmisorFacAtrAdquirente", "EmisorCalle", "EmisorNoExterior",
                "EmisorColonia", "EmisorMunicipio", "EmisorEstado", "EmisorPais", "EmisorCodigoPostal", "ReceptorRFC", "ReceptorRazonSocial", "ReceptorUsoCFDI", "ReceptorResidenciafiscal", "ReceptorNumRegIdTrib",
                "DomicilioFiscalReceptor", "RegimenFiscalReceptor", "ReceptorCalle", "ReceptorNoExterior", "ReceptorColonia", "ReceptorMunicipio", "ReceptorEstado", "ReceptorPais", "ReceptorCodigoPostal",
                "Exportacion", "Periodicidad", "Meses", "Anio"));
            // Without leaves seven control columns here: CVE_BLOQ, NUM_DOC, FHA_ALTA, FHA_CAMBIO,
            // USUARIO, ACTUALIZADO and CONT_ENC. idDet is int.
            ds.Tables.Add(CreateTable("gComprobanteDET", Without(Audit, "CVE_ENC", "ULTIMOUSR", "NUMDOCPADRE", "BLQPADRE"), "idDet", "ClaveGuidDet", "ClaveProducto", "ClaveProdServ", "noIdentificacion", "Descripcion",
                "Cantidad", "ClaveUnidad", "unidad", "valorUnitario", "Importe", "DescuentoConcepto", "ObjetoImp", "NumeroPedimento", "TrasladoBase", "TrasladoImpuesto", "TrasladoTipoFactor", "TrasladoTasaoCuota",
                "TrasladoImporte", "RetencionBase", "RetencionImpuesto", "RetencionTipoFactor", "RetencionTasaoCuota", "RetencionImporte", "IvaTraslado", "IEPSTraslado"));
            ds.Tables.Add(CreateTable("ImpuestosTraslados", Audit, "IdComprobante", "Clave_Impuesto", "impuesto", "Base", "tasa", "importe", "tipoFactor", "Tipo Factor"));
            ds.Tables.Add(CreateTable("ImpuestosRetenciones", Audit, "IdComprobante", "Clave_Impuesto", "impuesto", "Base", "TasaOCuota", "TipoFactor", "importe"));
            // The array is passed as the params argument, so the columns are IdDetalle (int),
            // ClaveGuidDet and Tipo, followed by the five Impuesto fields.
            ds.Tables.Add(CreateTable("ImpuestoProducto", Audit, new[] { "IdDetalle", "ClaveGuidDet", "Tipo" }.Concat(Impuesto).ToArray()));
            ds.Tables.Add(CreateTable("TipoRelacionCFDI", Audit, "IdOperacion", "UUIDMaestra", "Tipo"));
            ds.Tables.Add(CreateTable("UUIDRelacionadoCFDI", Audit, "IdOperacion", "IdTipo", "UUIDMaestra", "TipoRelacion", "UUIDRelacionado"));
            ds.Tables.Add(CreateTable("ACuentaTerceros", Audit, "gMaestraID", "RfcACuentaTerceros", "NombreACuentaTerceros", "RegimenFiscalACuentaTerceros", "DomicilioFiscalACuentaTerceros"));
            // Each ComplementosPagos table carries OperacionId as an int link column right after
            // the Audit columns.
            ds.Tables.Add(CreateTable("ComplementosPagosPago", Audit, "OperacionId", "Version", "FechaPago", "FormaDePagoP", "MonedaP", "TipoCambioP", "Monto", "NumOperacion", "RfcEmisorCtaOrd", "NomBancoOrdExt",
                "CtaOrdenante", "RfcEmisorCtaBen", "CtaBeneficiario", "TipoCadPago", "CertPago", "CadPago", "SelloPago"));
            ds.Tables.Add(CreateTable("ComplementosPagosDoctoRelacionado", Audit, "OperacionId", "IdDocumento", "Serie", "Folio", "MonedaDR", "TipoCambioDR", "MetodoDePagoDR", "NumParcialidad", "ImpSaldoAnt",
                "ImpPagado", "ImpSaldoInsoluto", "ObjetoImpDR"));
            ds.Tables.Add(CreateTable("ComplementosPagosImpuestos", Audit, "OperacionId", "TotalImpuestosRetenidos", "TotalImpuestosTrasladados"));
            ds.Tables.Add(CreateTable("ComplementosPagosRetencion", Audit, new[] { "OperacionId", "Retencion" }.Concat(Impuesto).ToArray()));
            ds.Tables.Add(CreateTable("ComplementosPagosTraslado", Audit, new[] { "OperacionId", "Traslado" }.Concat(Impuesto).ToArray()));
            ds.Tables.Add(CreateTable("ComplementosPagosTotales", Audit, "OperacionId", "TotalRetencionesIVA", "TotalRetencionesISR", "TotalRetencionesIEPS", "TotalTrasladosBaseIVA16", "TotalTrasladosImpuestoIVA16",
                "TotalTrasladosBaseIVA8", "TotalTrasladosImpuestoIVA8", "TotalTrasladosBaseIVA0", "TotalTrasladosImpuestoIVA0", "TotalTrasladosBaseIVAExento", "MontoTotalPagos"));
            // Columns follow the concatenation order: fourteen general fields, ten Emisor address
            // fields, four owner and receiver fields, ten Receptor address fields, four addressee
            // fields and ten Destinatario address fields. All of these come after the ten control
            // columns left by Without, and OperacionId is the only int among them.
            ds.Tables.Add(CreateTable("ComercioExterior", Without(Audit, "CVE_ENC"), new[] { "OperacionId", "Version", "MotivoTraslado", "TipoOperacion", "ClaveDePedimento", "CertificadoOrigen", "NumCertificadoOrigen",
                "NumeroExportadorConfiable", "Incoterm", "Subdivision", "Observaciones", "TipoCambioUSD", "TotalUSD", "EmisorCurp" }.Concat(Address("Emisor"))
                .Concat(new[] { "PropietarioNumRegIdTrib", "PropietarioResidenciaFiscal", "ReceptorCurp", "ReceptorNumRegIdTrib" }).Concat(Address("Receptor"))
                .Concat(new[] { "DestinatarioCurp", "DestinatarioNumRegIdTrib", "DestinatarioRfc", "DestinatarioNombre" }).Concat(Address("Destinatario")).ToArray()));
            ds.Tables.Add(CreateTable("ComercioExteriorMercancia", Without(Audit, "CVE_ENC"), "OperacionId", "NoIdentificacion", "FraccionArancelaria", "CantidadAduana", "UnidadAduana", "ValorUnitarioAduana", "ValorDolares"));
            ds.Tables.Add(CreateTable("MercanciaDescripcionEspecifica", Without(Audit, "CVE_ENC"), "OperacionId", "Marca", "Modelo", "SubModelo", "NumeroSerie"));
            ds.Tables.Add(CreateTable("ValesDeDespensaENC", Without(Audit, "CVE_ENC"), "UUID", "version", "tipoOperacion", "registroPatronal", "numeroDeCuenta", "total"));
            // Uses its own control list, with ACTUALIZADO before USUARIO and without ULTIMOUSR,
            // NUMDOCPADRE or BLQPADRE. Types still follow IntColumns and DateColumns.
            ds.Tables.Add(CreateTable("ValesDeDespensaDET", new[] { "CVE_ENC", "CVE_BLOQ", "NUM_DOC", "FHA_ALTA", "FHA_CAMBIO", "ACTUALIZADO", "USUARIO", "CONT_ENC" }, "identificador", "fecha", "rfc", "curp", "nombre",
                "numSeguridadSocial", "importe"));
            ds.Tables.Add(CreateTable("EstadoDeCuentaCombustible", Audit, "UUID", "TipoOperacion", "NumeroDeCuenta", "SubTotal", "Total"));
            ds.Tables.Add(CreateTable("AddendaNumOrden", Audit, "UUID", "numOrden"));
            ds.Tables.Add(CreateTable("Divisas", Audit, "IdOperacion", "UUID", "Version", "TipoDeOperacion"));
            ds.Tables.Add(CreateTable("ImpuestosLocales", Audit, "IdgMaestra", "Version", "TotaldeRetenciones", "TotaldeTraslados"));
            ds.Tables.Add(CreateTable("ImpuestosTrasladosLocales", Audit, "IdgMaestra", "IdImpuestoLocal", "TextAlias", "ImpLocTrasladado", "TasadeTraslado", "Importe"));
            ds.Tables.Add(CreateTable("ImpuestosRetencionesLocales", Audit, "IdgMaestra", "IdImpuestoLocal", "TextAlias", "ImpLocRetenido", "TasadeRetencion", "Importe"));
            // Starts from the gRecibos template, whose columns are all string, and appends control
            // and link columns after them using the same type rule as CreateTable. CVE_ENC,
            // NUM_DOC, NUMDOCPADRE, BLQPADRE, CONT_ENC, ComprobanteId, IdOperation and IdBitacora
            // become int, FHA_ALTA becomes DateTime, and USUARIO, IsInGuardata and IsCanceled stay
            // string.
            DataTable recibos = gRecibos();
            foreach (string column in new[] { "CVE_ENC", "NUM_DOC", "FHA_ALTA", "USUARIO", "NUMDOCPADRE", "BLQPADRE", "CONT_ENC", "ComprobanteId", "IdOperation", "IsInGuardata", "IsCanceled", "IdBitacora" })
            {
                recibos.Columns.Add(column, IntColumns.Contains(column) ? typeof(int) : DateColumns.Contains(column) ? typeof(DateTime) : typeof(string));
            }
            ds.Tables.Add(recibos);
            // SolicitudId is int, FechaImportacion and FechaDeEvento are DateTime, and the
            // remaining fields are string.
            ds.Tables.Add(CreateTable("gBitacora", Audit, "IdgMaestra", "UUID", "FileName", "FullFileName", "XML", "Origen", "Evento", "Message", "gUsuario", "SolicitudId", "FechaImportacion", "FechaDeEvento"));
            // An empty first list gives a table without control columns; IdMaestra is still int.
            ds.Tables.Add(CreateTable("ResumeImport", new string[0], "FileName", "UUID", "IdMaestra", "Resultado"));
            ds.Tables.Add(CreateTable("FailImportXml", Audit, "UUID", "Path", "Content", "ErrorMessage"));
            // Also without control columns; MasterId is int and the rest are string.
            ds.Tables.Add(CreateTable("DocumentsToImportInBlobStorage", new string[0], "MasterId", "UUID", "Xml"));
            return ds;
        }

        /// <summary>
        /// Catálogos que se extraen de los comprobantes (clientes, proveedores, empleados y productos)
        /// y la relación de libros adicionales a importar.
        /// </summary>
        public static DataSet StructureAditionalsDataset()
        {
            // Shared leading columns of eClient and eSupplier, all of them string.
            string[] client = { "RFC", "RazonSocial", "NombreComercial", "Calle", "NoExterior", "NoInterior", "Colonia", "Localidad", "Referencia", "Municipio", "Estado", "Pais", "CodigoPostal" };
            string[] product = { "Clave", "Descripcion", "Medida", "ValorUnitario" };
            DataSet ds = new DataSet("Aditionals");
            // Overwrite is created as string by CreateTable and is switched to bool before any
            // rows exist.
            DataTable books = CreateTable("AditionalBooksMaster", new string[0], "Book", "TableTemp", "FieldsKey", "Overwrite");
            books.Columns["Overwrite"].DataType = typeof(bool);
            ds.Tables.Add(books);
            // FechaFacturacion is DateTime in eClient, eSupplier and eEmployee because it is in
            // DateColumns; the other catalog columns are string.
            ds.Tables.Add(CreateTable("eClient", client, "UsoCFDI", "NumRegIdTrib", "ResidenciaFiscal", "RegimenFiscalReceptor", "FechaFacturacion"));
            ds.Tables.Add(CreateTable("eSupplier", client, "RegimenFiscalReceptor", "FechaFacturacion"));
            ds.Tables.Add(CreateTable("eEmployee", new[] { "RFC", "Nombre", "RFCEmpresa", "RazonSocial", "MetodoDePago", "FechaFacturacion", "EstatusMigracionEspirit", "CodigoPostal", "RegimenFiscalReceptor" },
                "Curp", "NumSeguridadSocial", "FechaInicioRelLaboral", "Antiguedad", "TipoContrato", "Sindicalizado", "TipoJornada", "TipoRegimen", "NumEmpleado", "Departamento", "Puesto", "RiesgoPuesto",
                "PeriodicidadPago", "Banco", "CuentaBancaria", "SalarioBaseCotApor", "SalarioDiarioIntegrado", "ClaveEntFed"));
            // No extra names are passed, so eProduct has just the four product columns.
            ds.Tables.Add(CreateTable("eProduct", product));
            ds.Tables.Add(CreateTable("eProductSupplier", product, "RFCProveedor", "RazonSocialProveedor"));
            ds.Tables.Add(CreateTable("eProductTrabajador", product, "CodigoProducto"));
            return ds;
        }

        /// <summary>
        /// UUIDs ya registrados que se sobrescriben; coincide con #UUIDExistentes(NUM_DOC, UUID).
        /// </summary>
        public static DataTable UUIDExistentes()
        {
            // NUM_DOC is int because it is in IntColumns, and UUID is string; each call returns a
            // new table.
            return CreateTable("UUIDExistentes", new string[0], "NUM_DOC", "UUID");
        }

        /// <summary>
        /// Plantilla de un recibo de nómina: un renglón por movimiento (percepción, deducción,
        /// horas extra, incapacidad, otro pago...) con los datos del receptor repetidos.
        /// </summary>
        public static DataTable gRecibos()
        {
            // None of these names is in IntColumns or DateColumns, so every column is string,
            // including dates and amounts. Each call returns a separate instance, and the generic
            // DataSet adds its own copy with extra columns.
            return CreateTable("gRecibos", new string[0], "AccionPrecioAlOtorgarse", "AccionValorMercado", "Antiguedad", "Banco", "Calle", "CLABE", "Clave", "ClaveEntFed", "ClaveNomina", "CodigoPostal",
                "Colonia", "CompensacionAnio", "CompensacionRemanenteSalFav", "CompensacionSaldoAFavor", "Concepto", "ConceptoPago", "CondicionesDePago", "CuentaBancaria", "CURP", "DeduccionImporte",
                "Departamento", "DescuentoIncapacidad", "DiasHorasExtra", "DiasIncapacidad", "Email", "EmisorCurp", "ErrorMessage", "Estado", "FechaFinalPago", "FechaInicialPago", "FechaInicioRelLaboral",
                "FechaPago", "Folio", "FormaPago", "HorasExtra", "ImporteExento", "ImporteGravado", "ImporteMonetario", "ImportePagadoHorasExtra", "IVAImporte", "JubIngresoAcumulable", "JubIngresoNoAcumulable",
                "JubMontoDiario", "JubTotalPagado", "JubTotalParcialidad", "Localidad", "MetodoPago", "Moneda", "MontoRecursoPropio", "Municipio", "NoControl", "NoExterior", "NoInterior", "NumDiasPagados",
                "NumEmpleado", "NumSeguridadSocial", "OrigenRecurso", "OtroPagoClave", "OtroPagoConcepto", "OtroPagoImporte", "OtroPagoSubsidioCausado", "Pais", "PeriodicidadPago", "Procesado", "Puesto",
                "RazonSocial", "Referencia", "RegistroPatronal", "RFC", "RfcPatronOrigen", "RiesgoPuesto", "SalarioBaseCotApor", "SalarioDiarioIntegrado", "SepIngresoAcumulable", "SepIngresoNoAcumulable",
                "SepNumAniosServicio", "SepTotalPagado", "SepUltimoSueldoMensOrd", "Serie", "Series_Folios", "Sindicalizado", "SubPorcentajeTiempo", "SubRFCLabora", "Subtotal", "Sucursal", "TipoContrato",
                "TipoHorasExtra", "TipoIncapacidad", "TipoJornada", "TipoMovimiento", "TipoNomina", "TipoOtroPago", "TipoPercepcion_Deduccion", "TipoRegimen", "TipodeCambio", "Total", "Version");
        }

        #endregion
    }
}
