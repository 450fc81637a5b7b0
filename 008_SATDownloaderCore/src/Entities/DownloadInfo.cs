using System;
using SATDownloaderCore.Entities.Enums;

namespace SATDownloaderCore.Entities
{
    /// <summary>Datos de una descarga del SAT que se pasan al proceso PHP.</summary>
    public class DownloadInfo
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool Emited { get; set; }
        public bool Received { get; set; }
        public DownloadType DownloadType { get; set; }
        public string OutputFolder { get; set; }
        public string CerFolder { get; set; }
        public string Rfc { get; set; }
        public string Ciec { get; set; }
    }
}
