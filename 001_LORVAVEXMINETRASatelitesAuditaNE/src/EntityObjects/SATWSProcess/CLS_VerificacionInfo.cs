using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess
{
    /// <summary>
    /// Verificación de una solicitud de descarga masiva (libro VerificacionSAT): estado, número de CFDI y paquetes.
    /// </summary>
    public class CLS_VerificacionInfo
    {
        public string RFCSolicitante { get; set; }
        public string IdSolicitud { get; set; }
        public string EstadoSolicitud { get; set; }
        public string CodigoEstadoSolicitud { get; set; }
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
        public int NumeroCFDIs { get; set; }
        /// <summary>Identificadores de los paquetes separados por "|".</summary>
        public string IdsPaquete { get; set; }
        public List<CLS_PaqueteInfo> Paquetes { get; set; } = new List<CLS_PaqueteInfo>();
        public int EstatusAuditaNET { get; set; }
    }
}
