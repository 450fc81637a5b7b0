/*
 * Data holder implementing IVerificacion for a verification result and its package list; its only
 * logic derives CodEstatus from CodigoEstadoSolicitud and casts the integer Status to
 * EstatusSolicitud.
 */
using ConnectorSATCore.EntityObjects.Enumeradores;
using ConnectorSATCore.EntityObjects.Interfaces;
using System;
using System.Collections.Generic;

namespace ConnectorSATCore.EntityObjects
{
    public class CLS_VerificacionInfo : IVerificacion
    {
        public string IdSolicitud { set; get; }
        public string RFCSolicitante { set; get; }
        public string IdsPaquete { set; get; }
        public int NumeroCFDIs { set; get; }
        public string EstadoSolicitud { set; get; }
        public string CodigoEstadoSolicitud { set; get; }
        private string CodeStatus;
        public string CodEstatus
        {
            get
            {
                // Reading can overwrite the stored field: a non-blank CodigoEstadoSolicitud such
                // as "5002" becomes CodEstatus even after a setter call, while a blank one or
                // "5000" returns the last set value.
                if (!string.IsNullOrWhiteSpace(CodigoEstadoSolicitud) && !CodigoEstadoSolicitud.Equals("5000"))
                {
                    CodeStatus = CodigoEstadoSolicitud;
                }
                return CodeStatus;
            }
            set
            {
                CodeStatus = value;
            }
        }
        public string Mensaje { set; get; }
        public int Status { set; get; }
        public EstatusSolicitud EstatusAuditaNET { get { return (EstatusSolicitud)Status; } }
        public string StatusDescription { get { return Enum.GetName(typeof(EstatusSolicitud), Status); } }
        public List<IPaquete> Paquetes { set; get; }
    }
}
