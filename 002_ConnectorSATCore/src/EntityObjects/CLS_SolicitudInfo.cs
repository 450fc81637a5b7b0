/*
 * Data holder implementing ISolicitud for a request's dates, RFC values, id, status code and
 * message, plus an integer Status that is read back as an EstatusSolicitud name.
 */
using ConnectorSATCore.EntityObjects.Enumeradores;
using ConnectorSATCore.EntityObjects.Interfaces;
using System;

namespace ConnectorSATCore.EntityObjects
{
    public class CLS_SolicitudInfo : ISolicitud
    {
        public DateTime FechaSolicitud { get; set; }

        public DateTime FechaInicial { get; set; }

        public DateTime FechaFinal { get; set; }

        public string RFCSolicitante { get; set; }

        public string RFCEmisor { get; set; }

        public string RFCReceptor { get; set; }

        public string IdSolicitud { get; set; }

        public string CodEstatus { get; set; }

        public string Mensaje { get; set; }

        public int Status { get; set; }

        public string DescripcionStatus
        {
            get
            {
                // Enum.GetName returns null when Status matches no defined EstatusSolicitud
                // member, so callers may get null here.
                return Enum.GetName(typeof(EstatusSolicitud), Status);
            }
        }

        public string UUID { get; set; }

    }
}
