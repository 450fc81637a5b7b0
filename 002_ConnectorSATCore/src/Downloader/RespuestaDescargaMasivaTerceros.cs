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
    public class RespuestaDescargaMasivaTerceros : INotifyPropertyChanged
    {

        private string codEstatusField;

        private string mensajeField;

        [XmlAttribute()]
        public string CodEstatus
        {
            get
            {
                return this.codEstatusField;
            }
            set
            {
                this.codEstatusField = value;
                this.RaisePropertyChanged("CodEstatus");
            }
        }

        [XmlAttribute()]
        public string Mensaje
        {
            get
            {
                return this.mensajeField;
            }
            set
            {
                this.mensajeField = value;
                this.RaisePropertyChanged("Mensaje");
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
