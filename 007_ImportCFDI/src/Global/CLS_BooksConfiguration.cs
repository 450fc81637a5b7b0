using System.Collections.Generic;

namespace ImportCFDI.Global
{
    /// <summary>
    /// Book (des_bloq) en el que se escribe cada tabla que llena ReaderCFDI, por producto. Las
    /// llaves que contienen "DET" se resuelven a la tabla de detalle (tab_det) de su book.
    /// </summary>
    public static class CLS_BooksConfiguration
    {
        /// <summary>
        /// Books de AuditaNET: los de la metadata del SAT (sufijo SAT), como gMaestraSAT,
        /// gComprobanteSATENC, gRecibosSAT o ComplementosPagosPagoSAT.
        /// </summary>
        public static Dictionary<string, string> BooksAuditaNET { get; } = new Dictionary<string, string>
        {
            { "gMaestra", "gMaestraSAT" },
            { "gComprobanteENC", "gComprobanteSATENC" },
            { "gComprobanteDET", "gComprobanteSATENC" },
            { "ImpuestoProducto", "ImpuestoProductoSAT" },
            { "ImpuestosTraslados", "ImpuestosTrasladosSAT" },
            { "ImpuestosRetenciones", "ImpuestosRetencionesSAT" },
            { "ComplementosPagosPago", "ComplementosPagosPagoSAT" },
            { "ComplementosPagosDoctoRelacionado", "ComplementosPagosDoctoRelacionadoSAT" },
            { "ComplementosPagosImpuestos", "ComplementosPagosImpuestosSAT" },
            { "ComplementosPagosTraslado", "ComplementosPagosTrasladoSAT" },
            { "ComplementosPagosRetencion", "ComplementosPagosRetencionSAT" },
            { "ComplementosPagosTotales", "ComplementosPagosTotalesSAT" },
            { "gRecibos", "gRecibosSAT" },
            { "ComercioExterior", "ComercioExteriorSAT" },
            { "ComercioExteriorMercancia", "ComercioExteriorMercanciaSAT" },
            { "MercanciaDescripcionEspecifica", "MercanciaDescripcionEspecificaSAT" },
            { "AddendaNumOrden", "AddendaNumOrdenSAT" },
            { "EstadoDeCuentaCombustible", "EstadoDeCuentaCombustibleSAT" },
            { "ValesDeDespensaENC", "ValesDeDespensaSATENC" },
            { "ValesDeDespensaDET", "ValesDeDespensaSATENC" },
            { "ACuentaTerceros", "ACuentaTercerosSAT" },
            { "TipoRelacionCFDI", "TipoRelacionCFDISAT" },
            { "UUIDRelacionadoCFDI", "UUIDRelacionadoCFDISAT" },
            { "ImpuestosLocales", "ImpuestoLocalesSAT" },
            { "ImpuestosTrasladosLocales", "ImpuestosTrasladosLocalesSAT" },
            { "ImpuestosRetencionesLocales", "ImpuestosRetencionesLocalesSAT" },
            { "Divisas", "DivisasSAT" }
        };

        /// <summary>
        /// Books de Guardata: el mismo juego de tablas con el nombre de la tabla de ReaderCFDI.
        /// </summary>
        public static Dictionary<string, string> BooksGuardata { get; } = new Dictionary<string, string>
        {
            { "gMaestra", "gMaestra" },
            { "gComprobanteENC", "gComprobante" },
            { "gComprobanteDET", "gComprobante" },
            { "ImpuestoProducto", "ImpuestoProducto" },
            { "ImpuestosTraslados", "ImpuestosTraslados" },
            { "ImpuestosRetenciones", "ImpuestosRetenciones" },
            { "ComplementosPagosPago", "ComplementosPagosPago" },
            { "ComplementosPagosDoctoRelacionado", "ComplementosPagosDoctoRelacionado" },
            { "ComplementosPagosImpuestos", "ComplementosPagosImpuestos" },
            { "ComplementosPagosTraslado", "ComplementosPagosTraslado" },
            { "ComplementosPagosRetencion", "ComplementosPagosRetencion" },
            { "ComplementosPagosTotales", "ComplementosPagosTotales" },
            { "gRecibos", "gRecibos" },
            { "ComercioExterior", "ComercioExterior" },
            { "ComercioExteriorMercancia", "ComercioExteriorMercancia" },
            { "MercanciaDescripcionEspecifica", "MercanciaDescripcionEspecifica" },
            { "AddendaNumOrden", "AddendaNumOrden" },
            { "EstadoDeCuentaCombustible", "EstadoDeCuentaCombustible" },
            { "ValesDeDespensaENC", "ValesDeDespensa" },
            { "ValesDeDespensaDET", "ValesDeDespensa" },
            { "ACuentaTerceros", "ACuentaTerceros" },
            { "TipoRelacionCFDI", "TipoRelacionCFDI" },
            { "UUIDRelacionadoCFDI", "UUIDRelacionadoCFDI" },
            { "ImpuestosLocales", "ImpuestosLocales" },
            { "ImpuestosTrasladosLocales", "ImpuestosTrasladosLocales" },
            { "ImpuestosRetencionesLocales", "ImpuestosRetencionesLocales" }
        };
    }
}
