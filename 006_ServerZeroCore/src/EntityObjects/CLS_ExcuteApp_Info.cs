namespace ServerZeroCore.EntityObjects
{
    /// <summary>
    /// Programa que la bandeja debe abrir en el escritorio del usuario.
    /// </summary>
    public class CLS_ExcuteApp_Info
    {
        public string ApplicationPath { get; set; }
        public string Params { get; set; }
    }
}
