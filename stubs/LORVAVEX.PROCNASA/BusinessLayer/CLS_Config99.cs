// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_Config99 (maker's framework): the project configuration (connection strings, project and licence codes).
namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public class CLS_Config99
    {
        public CLS_Config99(string app, string path)
        {
            App = app;
            Path = path;
        }

        public string App { get; }
        public string Path { get; }
        public string SystemConnectionString { get; set; }
        public string EstuderConnectionString { get; set; }
        public string PassConnectionString { get; set; }
        public string CONN_STRING_BOOK { get; set; }
        public string ProjectCode { get; set; }
        public string LicenseSerial { get; set; }
    }
}
