namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2
{
    /// <summary>
    /// Canal de avance de los procesos en segundo plano del módulo; es el mismo del framework (LORVAVEX.PROCNASA.BackgroundTask).
    /// </summary>
    public class CLS_BackgroundCallBack : LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack
    {
    }
}
