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
        public string CONN_STRING_SIST { get; set; }
        public string CONN_STRING_PASS { get; set; }
        public string CLAVE_SISTEMA { get; set; }
        public string ProjectName { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string DbSystem { get; set; }
        public string DbEstuder { get; set; }
        public string DbPass { get; set; }
        public string LicenseCode { get; set; }
        public int? LicenseObjectId { get; set; }

        /// <summary>
        /// Lee la configuración del archivo "&lt;App&gt;.sys" de Path (XML, o el XML cifrado con AES256) y arma las
        /// cadenas de conexión: con usuario y contraseña, o con seguridad integrada cuando no hay usuario.
        /// </summary>
        public void Read()
        {
            string file = System.IO.Path.Combine(Path ?? string.Empty, App + ".sys");
            if (!System.IO.File.Exists(file))
                throw new System.Exception($"No existe el archivo de configuración {file}");
            string content = System.IO.File.ReadAllText(file).Trim();
            System.Xml.Linq.XElement xml = System.Xml.Linq.XElement.Parse(content.StartsWith("<") ? content : CLS_Encryption.AES256_Decrypt(content));
            string Value(string name) => xml.Element(name)?.Value?.Trim() ?? string.Empty;
            Server = Value("Server");
            Username = Value("Username");
            Password = Value("Password");
            DbSystem = Value("DbSystem");
            DbEstuder = Value("DbEstuder");
            DbPass = Value("DbPass");
            ProjectName = Value("ProjectName");
            ProjectCode = Value("ProjectCode");
            LicenseCode = Value("LicenseCode");
            LicenseSerial = Value("LicenseSerial");
            string ConnectionString(string db) => string.IsNullOrWhiteSpace(Username)
                ? $"Persist Security Info=False; Integrated Security=True; Initial Catalog={db}; Server={Server}"
                : $"server={Server};uid={Username};pwd={Password};database={db}";
            SystemConnectionString = ConnectionString(DbSystem);
            EstuderConnectionString = ConnectionString(DbEstuder);
            PassConnectionString = ConnectionString(DbPass);
            CONN_STRING_BOOK = SystemConnectionString;
        }
    }
}
