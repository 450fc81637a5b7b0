// Stand-in for the host platform's notifications data layer (CLS_Notifications_BAL.m_Notifications_DAL): the notifications
// of the process of an execution and their recipients.
using System.Data;

namespace LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer
{
    public class CLS_Notifications_DAL
    {
        private const string Notifications = "SELECT N.* FROM dbNOTIFICACIONES N WHERE N.PROCESSCODE IN (SELECT R.PROCESSCODE FROM dbRESULTADOPROCESO R WHERE R.EXECUTIONKEY = @KEY)";

        /// <summary>Tables "Notificaciones" and "Destinatarios" of the execution's process.</summary>
        public DataSet GetNotifications(string executionKey)
        {
            DataSet ds = new DataSet();
            DataTable notifications = Db.Table(Db.System, Notifications, "@KEY", executionKey);
            notifications.TableName = "Notificaciones";
            DataTable receivers = Db.Table(Db.System, $"SELECT D.* FROM dbDESTINATARIOSNOTIFICACION D WHERE D.NOTIFICATIONCODE IN (SELECT NOTIFICATIONCODE FROM ({Notifications}) N)", "@KEY", executionKey);
            receivers.TableName = "Destinatarios";
            ds.Tables.Add(notifications);
            ds.Tables.Add(receivers);
            return ds;
        }
    }
}
