// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_Notificacion_BAL:
// the notifications of the processes (table dbNOTIFICACIONES, recipients in dbDESTINATARIOSNOTIFICACION).
using System;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks
{
    public class CLS_Notificacion_BAL
    {
        public bool NotificationExists(string notificationCode)
            => Db.Int(Db.System, "SELECT COUNT(*) FROM dbNOTIFICACIONES WHERE NOTIFICATIONCODE = @CODE", "@CODE", notificationCode) > 0;

        /// <summary>The notification of a row of dbNOTIFICACIONES.</summary>
        public CLS_Notificacion_Info GetEntityHeader(DataRow r) => new CLS_Notificacion_Info
        {
            Id = Db.Num(r, "ID"), NotificationCode = Db.Str(r, "NOTIFICATIONCODE"), ProcessCode = Db.Str(r, "PROCESSCODE"), Description = Db.Str(r, "DESCRIPTION"),
            Sender = Db.Str(r, "SENDER"), EmailTemplateName = Db.Str(r, "EMAILTEMPLATENAME"), GroupFieldDetails = Db.Str(r, "GROUPFIELDDETAILS"),
            TableFieldsdetails = Db.Str(r, "TABLEFIELDSDETAILS"), SendingRule = Db.Str(r, "SENDINGRULE"), NumberFieldsToDisplay = Db.Num(r, "NUMBERFIELDSTODISPLAY"),
            SendingMethod = (CLS_Notificacion_Info.eSendingMethod)Db.Num(r, "SENDINGMETHOD")
        };

        /// <summary>Saves the notification with its recipients; returns its id.</summary>
        public int Save(CLS_Notificacion_Info info)
        {
            info.Id = Db.Save(Db.System, "dbNOTIFICACIONES", info.Id, "NOTIFICATIONCODE", info.NotificationCode, "PROCESSCODE", info.ProcessCode, "DESCRIPTION", info.Description,
                              "SENDER", info.Sender, "EMAILTEMPLATENAME", info.EmailTemplateName, "GROUPFIELDDETAILS", info.GroupFieldDetails, "TABLEFIELDSDETAILS", info.TableFieldsdetails,
                              "SENDINGRULE", info.SendingRule, "NUMBERFIELDSTODISPLAY", info.NumberFieldsToDisplay, "SENDINGMETHOD", (int)info.SendingMethod);
            Db.Table(Db.System, "DELETE FROM dbDESTINATARIOSNOTIFICACION WHERE NOTIFICATIONCODE = @CODE", "@CODE", info.NotificationCode);
            foreach (var receiver in info.Destinatarios)
                Db.Save(Db.System, "dbDESTINATARIOSNOTIFICACION", 0, "NOTIFICATIONCODE", info.NotificationCode, "RECEIVERCODE", receiver.ReceiverCode,
                        "RECEIVERNAME", receiver.ReceiverName, "RECEIVERTYPE", (int)receiver.ReceiverType);
            return info.Id;
        }
    }
}
