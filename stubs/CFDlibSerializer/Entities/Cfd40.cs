// Stand-in for CFDlibSerializer.Entities.Cfd40 (the maker's CFDI 4.0 classes): only the members part 005 uses,
// read from the SAT cfdv40 XML (namespace http://www.sat.gob.mx/cfd/4) with XmlSerializer (see Serializer.V40).
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace CFDlibSerializer.Entities.Cfd40
{
    [XmlRoot("Comprobante", Namespace = "http://www.sat.gob.mx/cfd/4")]
    public class Comprobante
    {
        public Comprobante()
        {
            CfdiRelacionados = new List<ComprobanteCfdiRelacionados>();
            Emisor = new ComprobanteEmisor();
            Receptor = new ComprobanteReceptor();
            Conceptos = new List<ComprobanteConcepto>();
            Complemento = new ComprobanteComplemento();
        }

        public ComprobanteInformacionGlobal InformacionGlobal { get; set; }
        [XmlElement("CfdiRelacionados")]
        public List<ComprobanteCfdiRelacionados> CfdiRelacionados { get; set; }
        public ComprobanteEmisor Emisor { get; set; }
        public ComprobanteReceptor Receptor { get; set; }
        [XmlArrayItem("Concepto", IsNullable = false)]
        public List<ComprobanteConcepto> Conceptos { get; set; }
        public ComprobanteImpuestos Impuestos { get; set; }
        public ComprobanteComplemento Complemento { get; set; }

        [XmlAttribute] public string Version { get; set; }
        [XmlAttribute] public string Serie { get; set; }
        [XmlAttribute] public string Folio { get; set; }
        [XmlAttribute] public DateTime Fecha { get; set; }
        [XmlAttribute] public string FormaPago { get; set; }
        [XmlAttribute] public string NoCertificado { get; set; }
        [XmlAttribute] public string CondicionesDePago { get; set; }
        [XmlAttribute] public decimal SubTotal { get; set; }
        [XmlAttribute] public decimal Descuento { get; set; }
        [XmlAttribute] public string Moneda { get; set; }
        [XmlAttribute] public decimal TipoCambio { get; set; }
        [XmlAttribute] public decimal Total { get; set; }
        [XmlAttribute] public ComprobanteTipoDeComprobante TipoDeComprobante { get; set; }
        [XmlAttribute] public string Exportacion { get; set; }
        [XmlAttribute] public string MetodoPago { get; set; }
        [XmlAttribute] public string LugarExpedicion { get; set; }
        [XmlAttribute] public string Confirmacion { get; set; }
    }

    public enum ComprobanteTipoDeComprobante { I, E, T, N, P }

    public class ComprobanteInformacionGlobal
    {
        [XmlAttribute] public string Periodicidad { get; set; }
        [XmlAttribute] public string Meses { get; set; }
        [XmlAttribute("Año")] public string Año { get; set; }
    }

    public class ComprobanteCfdiRelacionados
    {
        public ComprobanteCfdiRelacionados() { CfdiRelacionado = new List<ComprobanteCfdiRelacionadosCfdiRelacionado>(); }
        [XmlElement("CfdiRelacionado")]
        public List<ComprobanteCfdiRelacionadosCfdiRelacionado> CfdiRelacionado { get; set; }
        [XmlAttribute] public string TipoRelacion { get; set; }
    }

    public class ComprobanteCfdiRelacionadosCfdiRelacionado
    {
        [XmlAttribute] public string UUID { get; set; }
    }

    public class ComprobanteEmisor
    {
        [XmlAttribute] public string Rfc { get; set; }
        [XmlAttribute] public string Nombre { get; set; }
        [XmlAttribute] public string RegimenFiscal { get; set; }
        [XmlAttribute] public string FacAtrAdquirente { get; set; }
    }

    public class ComprobanteReceptor
    {
        [XmlAttribute] public string Rfc { get; set; }
        [XmlAttribute] public string Nombre { get; set; }
        [XmlAttribute] public string DomicilioFiscalReceptor { get; set; }
        [XmlAttribute] public string ResidenciaFiscal { get; set; }
        [XmlAttribute] public string NumRegIdTrib { get; set; }
        [XmlAttribute] public string RegimenFiscalReceptor { get; set; }
        [XmlAttribute] public string UsoCFDI { get; set; }
    }

    public class ComprobanteConcepto
    {
        public ComprobanteConcepto() { InformacionAduanera = new List<ComprobanteConceptoInformacionAduanera>(); }
        public ComprobanteConceptoImpuestos Impuestos { get; set; }
        public ComprobanteConceptoACuentaTerceros ACuentaTerceros { get; set; }
        [XmlElement("InformacionAduanera")]
        public List<ComprobanteConceptoInformacionAduanera> InformacionAduanera { get; set; }
        [XmlAttribute] public string ClaveProdServ { get; set; }
        [XmlAttribute] public string NoIdentificacion { get; set; }
        [XmlAttribute] public decimal Cantidad { get; set; }
        [XmlAttribute] public string ClaveUnidad { get; set; }
        [XmlAttribute] public string Unidad { get; set; }
        [XmlAttribute] public string Descripcion { get; set; }
        [XmlAttribute] public decimal ValorUnitario { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
        [XmlAttribute] public decimal Descuento { get; set; }
        [XmlAttribute] public string ObjetoImp { get; set; }
    }

    public class ComprobanteConceptoImpuestos
    {
        public ComprobanteConceptoImpuestos()
        {
            Traslados = new List<ComprobanteConceptoImpuestosTraslado>();
            Retenciones = new List<ComprobanteConceptoImpuestosRetencion>();
        }
        [XmlArrayItem("Traslado", IsNullable = false)]
        public List<ComprobanteConceptoImpuestosTraslado> Traslados { get; set; }
        [XmlArrayItem("Retencion", IsNullable = false)]
        public List<ComprobanteConceptoImpuestosRetencion> Retenciones { get; set; }
    }

    public class ComprobanteConceptoImpuestosTraslado
    {
        [XmlAttribute] public decimal Base { get; set; }
        [XmlAttribute] public string Impuesto { get; set; }
        [XmlAttribute] public string TipoFactor { get; set; }
        [XmlAttribute] public decimal TasaOCuota { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
    }

    public class ComprobanteConceptoImpuestosRetencion
    {
        [XmlAttribute] public decimal Base { get; set; }
        [XmlAttribute] public string Impuesto { get; set; }
        [XmlAttribute] public string TipoFactor { get; set; }
        [XmlAttribute] public decimal TasaOCuota { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
    }

    public class ComprobanteConceptoACuentaTerceros
    {
        [XmlAttribute] public string RfcACuentaTerceros { get; set; }
        [XmlAttribute] public string NombreACuentaTerceros { get; set; }
        [XmlAttribute] public string RegimenFiscalACuentaTerceros { get; set; }
        [XmlAttribute] public string DomicilioFiscalACuentaTerceros { get; set; }
    }

    public class ComprobanteConceptoInformacionAduanera
    {
        [XmlAttribute] public string NumeroPedimento { get; set; }
    }

    public class ComprobanteImpuestos
    {
        public ComprobanteImpuestos()
        {
            Retenciones = new List<ComprobanteImpuestosRetencion>();
            Traslados = new List<ComprobanteImpuestosTraslado>();
        }
        [XmlArrayItem("Retencion", IsNullable = false)]
        public List<ComprobanteImpuestosRetencion> Retenciones { get; set; }
        [XmlArrayItem("Traslado", IsNullable = false)]
        public List<ComprobanteImpuestosTraslado> Traslados { get; set; }
    }

    public class ComprobanteImpuestosRetencion
    {
        [XmlAttribute] public string Impuesto { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
    }

    public class ComprobanteImpuestosTraslado
    {
        [XmlAttribute] public decimal Base { get; set; }
        [XmlAttribute] public string Impuesto { get; set; }
        [XmlAttribute] public string TipoFactor { get; set; }
        [XmlAttribute] public decimal TasaOCuota { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
    }

    public class ComprobanteComplemento
    {
        public ComprobanteComplemento() { Any = new XmlElement[0]; }
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }
    }
}
