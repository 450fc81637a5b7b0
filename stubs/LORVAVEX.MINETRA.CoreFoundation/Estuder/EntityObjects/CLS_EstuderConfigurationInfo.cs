// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects.CLS_EstuderConfigurationInfo:
// the client configuration (theme, background image, menu item run at start-up).
namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_EstuderConfigurationInfo
    {
        public int Id { get; set; }
        public string Theme { get; set; }
        public string ImageName { get; set; }
        /// <summary>Menu item (its id) run when the client starts.</summary>
        public int OptionTypeId { get; set; }
        public string AdministratorEmail { get; set; }
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpLogin { get; set; }
        public string SmtpPass { get; set; }
        public bool SmtpSSL { get; set; }
    }
}
