namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>Regla de régimen de la respuesta JSON de Bridge/ObtieneRegimenes (en desuso), con el régimen ampliado al que aplica.</summary>
    public class CLS_ObtieneRegimenesEndpointInfo : CLS_RuleRegimenes
    {
        public string RegimenIDC { get; set; }
    }
}
