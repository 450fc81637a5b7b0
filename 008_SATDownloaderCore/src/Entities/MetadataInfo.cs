/*
 * Holds the fields of one metadata line as typed values.
 */
using System;

namespace SATDownloaderCore.Entities
{
    /// <summary>Una línea del archivo de metadatos que deja el proceso PHP.</summary>
    public class MetadataInfo
    {
        public string UUID { get; set; }
        public string RFCEmisor { get; set; }
        public string NombreEmisor { get; set; }
        public string RFCReceptor { get; set; }
        public string NombreReceptor { get; set; }
        public DateTime FechaEmision { get; set; }
        public DateTime FechaCertificacion { get; set; }
        public decimal Total { get; set; }
        public string EfectoComprobante { get; set; }
        public string EstadoComprobante { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so a line with no cancellation date keeps
        /// default(DateTime) unless the parser sets it.
        /// </summary>
        public DateTime FechaProcesoCancelacion { get; set; }
    }
}
