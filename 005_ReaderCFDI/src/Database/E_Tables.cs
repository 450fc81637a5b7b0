namespace ReaderCFDI.Database
{
    /// <summary>
    /// Nombres de las tablas del DataSet genérico (ToString() da el nombre de la DataTable).
    /// </summary>
    public enum E_Tables
    {
        gMaestra,
        gComprobanteDET,
        ImpuestosTraslados,
        ImpuestosRetenciones,
        ImpuestoProducto,
        ACuentaTerceros,
        TipoRelacionCFDI,
        UUIDRelacionadoCFDI
    }

    /// <summary>
    /// Nombres de las tablas del DataSet de catálogos adicionales.
    /// </summary>
    public enum E_Tables_Aditional
    {
        eClient,
        eSupplier,
        eEmployee,
        eProduct,
        eProductSupplier
    }

    /// <summary>
    /// Origen del comprobante respecto a la empresa (mismo texto que devuelve GetOrigen).
    /// </summary>
    public enum Origen
    {
        Clientes,
        Proveedores
    }
}
