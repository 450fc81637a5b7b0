namespace ImportCFDI.EntityObjects
{
    /// <summary>
    /// Compañía del book ComCon: RFC y cadena de conexión a su base de datos.
    /// </summary>
    public class CLS_ComConInfo
    {
        public int Id { get; set; }
        public string RFC { get; set; }
        public string Conn { get; set; }
    }
}
