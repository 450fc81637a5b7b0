using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess
{
    /// <summary>
    /// Solicitud de descarga masiva al SAT (libro SolicitudSAT) con la respuesta del SAT y el estatus de AuditaNET.
    /// </summary>
    public class CLS_SolicitudInfo
    {
        /// <summary>Estado de la solicitud; los valores son los de EstadoSolicitud del SAT.</summary>
        public enum Estatus
        {
            Aceptada = 1,
            EnProceso = 2,
            Terminada = 3,
            Error = 4,
            Rechazada = 5,
            Vencida = 6
        }

        public int Id { get; set; }
        public string RFCSolicitante { get; set; }
        public string RFCEmisor { get; set; }
        public string RFCReceptor { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public string IdSolicitud { get; set; }
        public string CodEstatus { get; set; }
        public string Mensaje { get; set; }
        public Estatus EstatusAuditaNET { get; set; }
        public string DescEstatusAuditaNET { get; set; }
        public DateTime FechaSolicitud { get; set; }
        public bool ImportClients { get; set; }
        public bool ImportEmployes { get; set; }
        public bool ImportEmployesProduct { get; set; }
        public bool ImportProducts { get; set; }
        public bool ImportSuplierProduct { get; set; }
        public bool ImportSuppliers { get; set; }
        public bool KeepFiles { get; set; }
        public bool Overwrite { get; set; }
    }
}
