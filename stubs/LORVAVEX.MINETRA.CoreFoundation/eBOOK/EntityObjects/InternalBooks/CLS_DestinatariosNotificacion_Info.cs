// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_DestinatariosNotificacion_Info:
// a recipient of a notification (table dbDESTINATARIOSNOTIFICACION): a group, a user, a position or an area.
namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks
{
    public class CLS_DestinatariosNotificacion_Info
    {
        public enum eReceiverType
        {
            Group,
            USUARIO,
            PUESTO,
            AREA
        }

        public int Id { get; set; }
        public string NotificationCode { get; set; }
        public string ReceiverCode { get; set; }
        public string ReceiverName { get; set; }
        public eReceiverType ReceiverType { get; set; }
    }
}
