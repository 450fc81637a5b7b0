// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_SatelliteBAL: installed
// modules and their versions, in the platform table dbSATELLITES.
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer
{
    public class CLS_SatelliteBAL
    {
        /// <summary>Null when the module is not installed.</summary>
        public CLS_SatelliteInfo GetSatellite(string code)
        {
            DataTable t = Db.Table(Db.Estuder, "SELECT CODE, VERSION FROM dbSATELLITES WHERE CODE = @CODE", "@CODE", code);
            return t.Rows.Count == 0 ? null : new CLS_SatelliteInfo { Code = Db.Str(t.Rows[0], "CODE"), Version = Db.Str(t.Rows[0], "VERSION") };
        }
    }
}
