namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess
{
    /// <summary>
    /// Paquete (zip) de una solicitud de descarga masiva verificada.
    /// </summary>
    public class CLS_PaqueteInfo
    {
        public string IdPaquete { get; set; }
    }
}
