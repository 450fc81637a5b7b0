namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Acceso a datos del libro gMaestraSAT (maestra de comprobantes descargados del SAT; tabla GMAESTRASAT).
    /// </summary>
    public class CLS_gMaestraSAT_DAL
    {
        public string BookName => "gMaestraSAT";
    }
}
