/*
 * Contract for a request's verification result. It holds the package IDs both as one string and as
 * a list of IPaquete, the CFDI count, the request state and its code, a status code and message,
 * and a numeric Status with a read-only description.
 */
using System.Collections.Generic;

namespace ConnectorSATCore.EntityObjects.Interfaces
{
    public interface IVerificacion
    {
        /// <summary>
        /// UUID de la solicitud
        /// </summary>
        string IdSolicitud { get; set; }
        string RFCSolicitante { get; set; }
        string IdsPaquete { get; set; }
        int NumeroCFDIs { get; set; }
        string EstadoSolicitud { get; set; }
        string CodigoEstadoSolicitud { get; set; }
        string CodEstatus { get; set; }
        string Mensaje { get; set; }
        int Status { get; set; }
        string StatusDescription { get; }
        List<IPaquete> Paquetes { get; set; }
    }
}
