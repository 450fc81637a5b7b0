namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Acceso a datos del libro gComprobanteSATENC (encabezado y conceptos de los comprobantes del SAT).
    /// </summary>
    public class CLS_gComprobanteSAT_DAL
    {
        public string BookName => "gComprobanteSATENC";
    }
}
