/*
 * SMTP account settings read by Funciones.SendMail, whose login also serves as the sender address.
 */
namespace ServerZeroCore.EntityObjects
{
    public class CLS_EmailConfig_Info
    {
        public string Key { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool EnableSSL { get; set; }
    }
}
