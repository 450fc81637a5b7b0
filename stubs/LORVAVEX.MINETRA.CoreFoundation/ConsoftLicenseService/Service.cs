// Stand-in for the host platform's web reference LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService (generated ASMX
// proxy of the maker's licence service, the service behind 008's LicenseService2012 client): the operation the parts
// call. Its address is the application setting "ConsoftLicenseService", by default the licence stand-in (stubs/LicenseServer)
// on 127.0.0.1, which refuses every operation.
namespace LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "ServiceSoap", Namespace = "http://tempuri.org/")]
    public partial class Service : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        private AuthSoapHd authSoapHdValueField;

        public Service()
        {
            this.Url = System.Configuration.ConfigurationManager.AppSettings["ConsoftLicenseService"] ?? "http://127.0.0.1:8099/Service.asmx";
        }

        public AuthSoapHd AuthSoapHdValue
        {
            get { return this.authSoapHdValueField; }
            set { this.authSoapHdValueField = value; }
        }

        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthSoapHdValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetProject", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CLS_ProjectInfo GetProject(int ProjectId)
        {
            object[] results = this.Invoke("GetProject", new object[] { ProjectId });
            return ((CLS_ProjectInfo)(results[0]));
        }
    }
}
