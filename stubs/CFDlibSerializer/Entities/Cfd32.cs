// Stand-in for CFDlibSerializer.Entities.Cfd32 (the maker's CFDI 3.2 classes): only the members part 005 uses,
// read from the SAT cfdv32 XML (namespace http://www.sat.gob.mx/cfd/3) with XmlSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CFDlibSerializer.Entities.Cfd32
{
    [XmlRoot("Comprobante", Namespace = "http://www.sat.gob.mx/cfd/3")]
    public class Comprobante
    {
        public Comprobante()
        {
            Emisor = new ComprobanteEmisor();
            Receptor = new ComprobanteReceptor();
            Conceptos = new List<ComprobanteConcepto>();
            Impuestos = new ComprobanteImpuestos();
            Complemento = new ComprobanteComplemento();
        }

        public ComprobanteEmisor Emisor { get; set; }
        public ComprobanteReceptor Receptor { get; set; }
        [XmlArrayItem("Concepto", IsNullable = false)]
        public List<ComprobanteConcepto> Conceptos { get; set; }
        public ComprobanteImpuestos Impuestos { get; set; }
        public ComprobanteComplemento Complemento { get; set; }

        [XmlAttribute] public string version { get; set; }
        [XmlAttribute] public string serie { get; set; }
        [XmlAttribute] public string folio { get; set; }
        [XmlAttribute] public DateTime fecha { get; set; }
        [XmlAttribute] public string formaDePago { get; set; }
        [XmlAttribute] public string condicionesDePago { get; set; }
        [XmlAttribute] public decimal subTotal { get; set; }
        [XmlAttribute] public decimal descuento { get; set; }
        [XmlAttribute] public string TipoCambio { get; set; }
        [XmlAttribute] public string Moneda { get; set; }
        [XmlAttribute] public decimal total { get; set; }
        [XmlAttribute] public ComprobanteTipoDeComprobante tipoDeComprobante { get; set; }
        [XmlAttribute] public string metodoDePago { get; set; }
        [XmlAttribute] public string LugarExpedicion { get; set; }

        public static Comprobante LoadFromFile(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
                return (Comprobante)new XmlSerializer(typeof(Comprobante)).Deserialize(reader);
            }
        }
    }

    public enum ComprobanteTipoDeComprobante { ingreso, egreso, traslado }

    public class ComprobanteEmisor
    {
        public ComprobanteEmisor() { DomicilioFiscal = new t_UbicacionFiscal(); }
        public t_UbicacionFiscal DomicilioFiscal { get; set; }
        [XmlAttribute] public string rfc { get; set; }
        [XmlAttribute] public string nombre { get; set; }
    }

    public class ComprobanteReceptor
    {
        public ComprobanteReceptor() { Domicilio = new t_Ubicacion(); }
        public t_Ubicacion Domicilio { get; set; }
        [XmlAttribute] public string rfc { get; set; }
        [XmlAttribute] public string nombre { get; set; }
    }

    public class t_Ubicacion
    {
        [XmlAttribute] public string calle { get; set; }
        [XmlAttribute] public string noExterior { get; set; }
        [XmlAttribute] public string noInterior { get; set; }
        [XmlAttribute] public string colonia { get; set; }
        [XmlAttribute] public string localidad { get; set; }
        [XmlAttribute] public string referencia { get; set; }
        [XmlAttribute] public string municipio { get; set; }
        [XmlAttribute] public string estado { get; set; }
        [XmlAttribute] public string pais { get; set; }
        [XmlAttribute] public string codigoPostal { get; set; }
    }

    public class t_UbicacionFiscal : t_Ubicacion { }

    public class ComprobanteConcepto
    {
        [XmlAttribute] public decimal cantidad { get; set; }
        [XmlAttribute] public string unidad { get; set; }
        [XmlAttribute] public string noIdentificacion { get; set; }
        [XmlAttribute] public string descripcion { get; set; }
        [XmlAttribute] public decimal valorUnitario { get; set; }
        [XmlAttribute] public decimal importe { get; set; }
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

    public enum ComprobanteImpuestosRetencionImpuesto { ISR, IVA }

    public class ComprobanteImpuestosRetencion
    {
        [XmlAttribute] public ComprobanteImpuestosRetencionImpuesto impuesto { get; set; }
        [XmlAttribute] public decimal importe { get; set; }
    }

    public enum ComprobanteImpuestosTrasladoImpuesto { IVA, IEPS }

    public class ComprobanteImpuestosTraslado
    {
        [XmlAttribute] public ComprobanteImpuestosTrasladoImpuesto impuesto { get; set; }
        [XmlAttribute] public decimal tasa { get; set; }
        [XmlAttribute] public decimal importe { get; set; }
    }

    public class ComprobanteComplemento
    {
        public ComprobanteComplemento() { Any = new List<XmlElement>(); }
        [XmlAnyElement]
        public List<XmlElement> Any { get; set; }
    }
}
