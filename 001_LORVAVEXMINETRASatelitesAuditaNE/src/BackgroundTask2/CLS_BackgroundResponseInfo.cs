namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2
{
    /// <summary>
    /// Paso y mensajes de avance de un proceso en segundo plano; es el mismo del framework (LORVAVEX.PROCNASA.BackgroundTask).
    /// </summary>
    public class CLS_BackgroundResponseInfo : LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo
    {
    }
}
