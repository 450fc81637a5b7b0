namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core
{
    /// <summary>
    /// Pantalla de espera del proceso de verificación de estructuras.
    /// </summary>
    public partial class WaitForm1 : DevExpress.XtraWaitForm.WaitForm
    {
        public WaitForm1()
        {
            SetCaption("Por favor espere...");
            SetDescription("Cargando...");
        }
    }
}
