using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ConnectorSATCore.Downloader
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://DescargaMasivaTerceros.sat.gob.mx")]
    public class PeticionDescargaMasivaTerceros : INotifyPropertyChanged
    {

        private SignatureType signatureField;

        private string idPaqueteField;

        private string rfcSolicitanteField;

        [XmlElement(Namespace = "http://www.w3.org/2000/09/xmldsig#", Order = 0)]
        public SignatureType Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
                this.RaisePropertyChanged("Signature");
            }
        }

        [XmlAttribute()]
        public string IdPaquete
        {
            get
            {
                return this.idPaqueteField;
            }
            set
            {
                this.idPaqueteField = value;
                this.RaisePropertyChanged("IdPaquete");
            }
        }

        [XmlAttribute()]
        public string RfcSolicitante
        {
            get
            {
                return this.rfcSolicitanteField;
            }
            set
            {
                this.rfcSolicitanteField = value;
                this.RaisePropertyChanged("RfcSolicitante");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;

            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
