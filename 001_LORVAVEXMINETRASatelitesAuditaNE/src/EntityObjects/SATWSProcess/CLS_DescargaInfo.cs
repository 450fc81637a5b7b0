namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess
{
    /// <summary>
    /// Paquete descargado de una solicitud (libro DescargaSAT): respuesta del SAT y archivo zip guardado.
    /// </summary>
    public class CLS_DescargaInfo
    {
        public string RFCSolicitante { get; set; }
        public string IdSolicitud { get; set; }
        public string IdPaquete { get; set; }
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
        public string NombreZip { get; set; }
        public string RutaZip { get; set; }
    }
}
