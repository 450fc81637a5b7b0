// Stand-in for LicenseCore.BusinessLayer.CLS_LicenseServiceProxy, the client of the maker's licence
// server. No licence server exists here; the stand-in always refuses.
namespace LicenseCore.BusinessLayer
{
    public class CLS_LicenseServiceProxy
    {
        /// <summary>
        /// Empty means the licence is in force; the stand-in always returns the refusal.
        /// </summary>
        public string VerifyLicenseExpiration(string License)
        {
            return "Licencia rechazada: no hay servidor de licencias disponible.";
        }
    }
}
