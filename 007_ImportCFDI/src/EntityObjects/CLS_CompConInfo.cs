namespace ImportCFDI.EntityObjects
{
    /// <summary>
    /// RFC y cadena de conexión de cada compañía del book ComCon (lista de CLS_ComConBAL).
    /// </summary>
    public class CLS_CompConInfo
    {
        public string RFC { get; set; }
        public string Conn { get; set; }
    }
}
