namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>
    /// e.firma temporal (libro FielTemporal): certificado, llave privada y contraseña con que se inicia sesión en el portal del SAT.
    /// </summary>
    public class CLS_FielTemporalInfo
    {
        public int Id { get; set; }
        public string RFC { get; set; }
        public byte[] Certificado { get; set; }
        public byte[] Llave { get; set; }
        public string Password { get; set; }
    }
}
