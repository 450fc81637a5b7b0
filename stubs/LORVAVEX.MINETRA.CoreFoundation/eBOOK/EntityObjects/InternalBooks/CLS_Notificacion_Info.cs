// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_Notificacion_Info:
// a notification of a process (table dbNOTIFICACIONES): template, sender, detail fields, sending rule and recipients.
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks
{
    public class CLS_Notificacion_Info
    {
        public enum eSendingMethod
        {
            Individual,
            CORREOGENERAL,
            SENDGRID
        }

        public int Id { get; set; }
        public string NotificationCode { get; set; }
        public string ProcessCode { get; set; }
        public string Description { get; set; }
        public string Sender { get; set; }
        public string EmailTemplateName { get; set; }
        public string GroupFieldDetails { get; set; }
        public string TableFieldsdetails { get; set; }
        public string SendingRule { get; set; }
        public int NumberFieldsToDisplay { get; set; }
        public eSendingMethod SendingMethod { get; set; }
        public List<CLS_DestinatariosNotificacion_Info> Destinatarios { get; set; } = new List<CLS_DestinatariosNotificacion_Info>();
    }
}
