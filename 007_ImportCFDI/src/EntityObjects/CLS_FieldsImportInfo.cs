namespace ImportCFDI.EntityObjects
{
    /// <summary>
    /// Campo de importación configurado para un producto.
    /// </summary>
    public class CLS_FieldsImportInfo
    {
        public int Id { get; set; }
        public string Producto { get; set; }
        public string Campo { get; set; }
    }
}
