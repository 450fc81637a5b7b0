// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_SatelliteInfo: an installed module.
namespace LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects
{
    public class CLS_SatelliteInfo
    {
        public string Code { get; set; }
        public string Version { get; set; }
    }
}
