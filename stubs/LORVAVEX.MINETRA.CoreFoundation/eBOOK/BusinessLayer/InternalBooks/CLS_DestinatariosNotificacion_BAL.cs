// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_DestinatariosNotificacion_BAL:
// the recipients of the notifications (table dbDESTINATARIOSNOTIFICACION).
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks
{
    public class CLS_DestinatariosNotificacion_BAL
    {
        public CLS_DestinatariosNotificacion_Info GetEntityHeader(DataRow r) => new CLS_DestinatariosNotificacion_Info
        {
            Id = Db.Num(r, "ID"), NotificationCode = Db.Str(r, "NOTIFICATIONCODE"), ReceiverCode = Db.Str(r, "RECEIVERCODE"), ReceiverName = Db.Str(r, "RECEIVERNAME"),
            ReceiverType = (CLS_DestinatariosNotificacion_Info.eReceiverType)Db.Num(r, "RECEIVERTYPE")
        };
    }
}
