// Stand-in for the SOAP header type of the host platform's web reference LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService
// (generated ASMX proxy of the maker's licence service): the service credentials.
namespace LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", IsNullable = false)]
    public partial class AuthSoapHd : System.Web.Services.Protocols.SoapHeader
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
