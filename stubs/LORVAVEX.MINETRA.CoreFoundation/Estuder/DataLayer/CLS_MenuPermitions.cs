// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.DataLayer.CLS_MenuPermitions: grants menu
// items to a user (type 1, dbPERMITMENU.INICPW), position (2, dbPPOSITIONMENU.CVEPUESS) or group (3, dbGROUPMENU.GROUP_NAME).
using System;
using System.Data;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.DataLayer
{
    public class CLS_MenuPermitions
    {
        /// <param name="data">Columns Id (int) and Estatus (bool).</param>
        public void SaveMenuPermition(string code, DataTable data, int type)
        {
            string table = type == 1 ? "dbPERMITMENU" : type == 2 ? "dbPPOSITIONMENU" : "dbGROUPMENU";
            string column = type == 1 ? "INICPW" : type == 2 ? "CVEPUESS" : "GROUP_NAME";
            foreach (DataRow r in data.Rows)
                Db.Table(Db.Estuder, $"DELETE FROM {table} WHERE {column} = @CODE AND Id_Item = @ID; INSERT INTO {table} ({column}, Id_Item, PERMISO) VALUES (@CODE, @ID, @PERMISO)",
                    "@CODE", code, "@ID", Convert.ToInt32(r["Id"]), "@PERMISO", Convert.ToBoolean(r["Estatus"]) ? 1 : 0);
        }
    }
}
