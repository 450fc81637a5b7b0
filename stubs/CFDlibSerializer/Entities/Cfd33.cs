// Stand-in for CFDlibSerializer.Entities.Cfd33 (the maker's CFDI 3.3 classes): only the members part 005 uses,
// read from the SAT cfdv33 XML (namespace http://www.sat.gob.mx/cfd/3) with XmlSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CFDlibSerializer.Entities.Cfd33
{
    [XmlRoot("Comprobante", Namespace = "http://www.sat.gob.mx/cfd/3")]
    public class Comprobante
    {
        public Comprobante()
        {
            CfdiRelacionados = new ComprobanteCfdiRelacionados();
            Emisor = new ComprobanteEmisor();
            Receptor = new ComprobanteReceptor();
            Conceptos = new List<ComprobanteConcepto>();
            Impuestos = new ComprobanteImpuestos();
            Complemento = new ComprobanteComplemento();
        }

        public ComprobanteCfdiRelacionados CfdiRelacionados { get; set; }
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
        [XmlAttribute] public string MetodoPago { get; set; }
        [XmlAttribute] public string LugarExpedicion { get; set; }
        [XmlAttribute] public string Confirmacion { get; set; }

        public static Comprobante LoadFromFile(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
                return (Comprobante)new XmlSerializer(typeof(Comprobante)).Deserialize(reader);
            }
        }
    }

    public enum ComprobanteTipoDeComprobante { I, E, T, N, P }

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
    }

    public class ComprobanteReceptor
    {
        [XmlAttribute] public string Rfc { get; set; }
        [XmlAttribute] public string Nombre { get; set; }
        [XmlAttribute] public string ResidenciaFiscal { get; set; }
        [XmlAttribute] public string NumRegIdTrib { get; set; }
        [XmlAttribute] public string UsoCFDI { get; set; }
    }

    public class ComprobanteConcepto
    {
        public ComprobanteConcepto()
        {
            Impuestos = new ComprobanteConceptoImpuestos();
            InformacionAduanera = new List<ComprobanteConceptoInformacionAduanera>();
        }
        public ComprobanteConceptoImpuestos Impuestos { get; set; }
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
        [XmlAttribute] public string Impuesto { get; set; }
        [XmlAttribute] public string TipoFactor { get; set; }
        [XmlAttribute] public decimal TasaOCuota { get; set; }
        [XmlAttribute] public decimal Importe { get; set; }
    }

    public class ComprobanteComplemento
    {
        public ComprobanteComplemento() { Any = new List<XmlElement>(); }
        [XmlAnyElement]
        public List<XmlElement> Any { get; set; }
    }
}
