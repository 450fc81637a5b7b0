// Stand-in for LicenseCore.BusinessLayer.CLS_LicenciasProxy, the client of the maker's licence
// server for program serial keys. No licence server exists here; no serial key is ever found.
using LicenseCore.MinetraLicencias;

namespace LicenseCore.BusinessLayer
{
    public class CLS_LicenciasProxy
    {
        public CLS_ProgramSerialKey_Info GetProgramSerialKey(string License, string ProgramCode, string ProgramSerialKey)
        {
            return null;
        }

        public CLS_ProgramSerialKey_Info GetProgramSerialKeyByPcMac(string License, string ProgramCode, string PcMac)
        {
            return null;
        }
    }
}
