namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>Regla del visor del SAT (respuesta JSON de Bridge/ObtieneData); misma forma que CLS_RuleRegimenes.</summary>
    public class CLS_RuleMetodosPago : CLS_RuleRegimenes
    {
    }
}
