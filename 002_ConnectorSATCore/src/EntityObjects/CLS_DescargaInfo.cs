/*
 * Data holder implementing IDescarga for one download's identifiers, status code, message and zip
 * file name and path; it has no logic.
 */
using ConnectorSATCore.EntityObjects.Interfaces;

namespace ConnectorSATCore.EntityObjects
{
    public class CLS_DescargaInfo : IDescarga
    {
        public string IdSolicitud { set; get; }
        public string RFCSolicitante { set; get; }
        public string IdPaquete { set; get; }
        public string CodEstatus { set; get; }
        public string Mensaje { set; get; }
        public string NombreZip { set; get; }
        public string RutaZip { set; get; }
    }
}
