// Stand-in for LicenseCore.GLOBAL of the maker's licence client: the loaded licence and the
// machine's physical address.
using System.Linq;
using System.Net.NetworkInformation;
using LicenseCore.EntityObjects;

namespace LicenseCore
{
    public static class GLOBAL
    {
        public static CLS_LicenseConfig_Info CONFIG { get; set; }

        /// <summary>
        /// MAC address of the first network interface that is up and is not a loopback.
        /// </summary>
        public static string PhysicalAddress
        {
            get
            {
                NetworkInterface Nic = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return Nic == null ? string.Empty : Nic.GetPhysicalAddress().ToString();
            }
        }
    }
}
