namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Divisas
{
    /// <summary>
    /// Registro del libro DivisasSAT: complemento de divisas de un comprobante (Id = NUM_DOC del registro).
    /// </summary>
    public class CLS_Divisas_Info
    {
        public int Id { get; set; }
        public int IdOperacion { get; set; }
        public string UUID { get; set; }
        public string TipoDeOperacion { get; set; }
        public string Version { get; set; }
    }
}
