using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>Respuesta JSON de Session/RFCAmpliado del visor del SAT: regímenes del contribuyente.</summary>
    public class CLS_RFCAmpliadoEndpointInfo
    {
        public class CLS_RegimenInfo
        {
            public string ClaveRegimen { get; set; }
        }

        public IEnumerable<CLS_RegimenInfo> Regimenes { get; set; } = new List<CLS_RegimenInfo>();
    }
}
