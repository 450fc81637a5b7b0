/*
 * Contract for a download result: request ID, requesting RFC, package ID, status code and message,
 * plus the name and path of a zip file.
 */
namespace ConnectorSATCore.EntityObjects.Interfaces
{
    public interface IDescarga
    {
        /// <summary>
        /// UUID de la solicitud
        /// </summary>
        string IdSolicitud { get; set; }
        string RFCSolicitante { get; set; }
        string IdPaquete { get; set; }
        string CodEstatus { get; set; }
        string Mensaje { get; set; }
        string NombreZip { get; set; }
        string RutaZip { get; set; }
    }
}
