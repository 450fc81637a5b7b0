// Stand-in for the result type of GetProject in the host platform's web reference
// LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService (generated ASMX proxy of the maker's licence service); the service
// spells the Estuder database field "EstuderDatabsase".
namespace LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public partial class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public int LicenseObjectId { get; set; }
        public string ProjectCode { get; set; }
        public string ConfigurationName { get; set; }
        public string EbookDatabase { get; set; }
        public string EstuderDatabsase { get; set; }
        public string PasswordDatabase { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
    }
}
