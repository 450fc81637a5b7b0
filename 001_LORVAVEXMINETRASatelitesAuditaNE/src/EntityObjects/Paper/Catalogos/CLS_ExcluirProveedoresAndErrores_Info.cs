namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Paper.Catalogos
{
    /// <summary>
    /// Catálogo de exclusiones del reporte Paper: proveedores excluidos y errores marcados para no reportarse.
    /// </summary>
    public class CLS_ExcluirProveedoresAndErrores_Info
    {
        public enum TipoExclusionPaper
        {
            ExcluirProveedor,
            ExcluirError
        }

        public int Id { get; set; }
        public string RFC { get; set; }
        public TipoExclusionPaper TipoExclusion { get; set; }
    }
}
