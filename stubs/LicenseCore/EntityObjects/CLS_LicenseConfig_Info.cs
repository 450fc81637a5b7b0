// Stand-in for LicenseCore.EntityObjects.CLS_LicenseConfig_Info of the maker's licence client.
// The licence file (<program>.sys next to the program) is issued by the maker in a format that is
// not known here; this stand-in reads none, so Load always refuses and no licence is ever loaded.
using System;
using System.IO;

namespace LicenseCore.EntityObjects
{
    public class CLS_LicenseConfig_Info
    {
        public string ProgramName { get; private set; }
        public string License { get; set; }
        public string ProgramCode { get; set; }
        public string ProgramSerialKey { get; set; }
        public string PcMac { get; set; }

        public CLS_LicenseConfig_Info(string ProgramName)
        {
            this.ProgramName = ProgramName;
        }

        public void Load()
        {
            string LicenseFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{ProgramName}.sys");
            if (!File.Exists(LicenseFile))
            {
                throw new Exception($"No se encontró el archivo de licencia {ProgramName}.sys.");
            }
            throw new Exception($"El archivo de licencia {ProgramName}.sys no es válido.");
        }
    }
}
