// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_Email (maker's framework): e-mail address check and sending by SMTP
// (System.Net.Mail).
using System;
using System.Net;
using System.Net.Mail;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class CLS_Email
    {
        public static bool IsValidEmailAddress(string address)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(address) && new MailAddress(address).Address == address.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static void SendEmailMessage(string server, int port, string login, string password, string from, string displayName, string[] to, string subject, string body,
                                            bool highPriority, bool isHtml, string[] attachments, bool enableSsl, bool requestReceipt)
        {
            using (MailMessage message = new MailMessage { From = new MailAddress(from, displayName), Subject = subject, Body = body, IsBodyHtml = isHtml, Priority = highPriority ? MailPriority.High : MailPriority.Normal })
            using (SmtpClient client = new SmtpClient(server, port) { EnableSsl = enableSsl, Credentials = new NetworkCredential(login, password) })
            {
                foreach (string address in to ?? new string[0])
                    message.To.Add(address);
                foreach (string file in attachments ?? new string[0])
                    message.Attachments.Add(new Attachment(file));
                if (requestReceipt)
                    message.Headers.Add("Disposition-Notification-To", from);
                client.Send(message);
            }
        }
    }
}
