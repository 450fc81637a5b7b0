// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ControlProceso_BAL:
// the control rows of process executions (table dbCONTROLPROCESO of the system database).
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks
{
    public class CLS_ControlProceso_BAL
    {
        /// <summary>The control row of the execution, or null.</summary>
        public CLS_ControlProceso_Info GetEntityObject(string executionKey)
        {
            DataTable t = Db.Table(Db.System, "SELECT TOP 1 * FROM dbCONTROLPROCESO WHERE EXECUTIONKEY = @KEY ORDER BY ID DESC", "@KEY", executionKey);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_ControlProceso_Info
            {
                Id = Db.Num(r, "ID"), ExecutionKey = Db.Str(r, "EXECUTIONKEY"), Finished = Db.Bool(r, "FINISHED"), NotificationSent = Db.Bool(r, "NOTIFICATIONSENT"),
                StartDate = r["STARTDATE"] as System.DateTime? ?? default(System.DateTime), EndDate = r["ENDDATE"] as System.DateTime? ?? default(System.DateTime)
            };
        }

        public int Save(CLS_ControlProceso_Info info)
            => info.Id = Db.Save(Db.System, "dbCONTROLPROCESO", info.Id, "EXECUTIONKEY", info.ExecutionKey, "STARTDATE", Date(info.StartDate), "ENDDATE", Date(info.EndDate),
                                 "FINISHED", info.Finished, "NOTIFICATIONSENT", info.NotificationSent);

        public void UpdateSend(int id) => Db.Table(Db.System, "UPDATE dbCONTROLPROCESO SET NOTIFICATIONSENT = 1 WHERE ID = @ID", "@ID", id);

        private static object Date(System.DateTime date) => date == default(System.DateTime) ? (object)System.DBNull.Value : date;
    }
}
