// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo: a project of the
// installation (Projects.sys): its databases, server and credentials, and licence data.
namespace LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects
{
    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public int IdSerial { get; set; }
        public int LicenseObjectId { get; set; }
        public string ProjectCode { get; set; }
        public string ConfigurationName { get; set; }
        public string EbookDatabase { get; set; }
        public string EstuderDatabase { get; set; }
        public string PasswordDatabase { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
        public string LicenseSerial { get; set; }
    }
}
