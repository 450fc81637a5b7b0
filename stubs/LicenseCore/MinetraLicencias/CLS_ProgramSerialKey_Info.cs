// Stand-in for the service-reference type LicenseCore.MinetraLicencias.CLS_ProgramSerialKey_Info
// of the maker's licence service.
namespace LicenseCore.MinetraLicencias
{
    public class CLS_ProgramSerialKey_Info
    {
        public bool IsActive { get; set; }
    }
}
