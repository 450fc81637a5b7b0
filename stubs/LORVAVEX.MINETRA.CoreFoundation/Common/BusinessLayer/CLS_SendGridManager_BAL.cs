// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer.CLS_SendGridManager_BAL: sends a
// mail through the SendGrid v3 web API (https://api.sendgrid.com/v3/mail/send) with the key of the application setting
// "SendGridApiKey".
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace LORVAVEX.MINETRA.CoreFoundation.Common.BusinessLayer
{
    public class CLS_SendGridManager_BAL
    {
        private readonly string Sender;

        public CLS_SendGridManager_BAL(string sender)
        {
            Sender = sender;
        }

        public void SendMail(string displayName, List<string> to, string subject, string body, bool highPriority, bool isHtml, List<string> attachments)
        {
            string apiKey = ConfigurationManager.AppSettings["SendGridApiKey"];
            if (string.IsNullOrWhiteSpace(apiKey))
                throw new Exception("SendMail: No está configurada la llave de SendGrid (SendGridApiKey).");

            var mail = new
            {
                personalizations = new[] { new { to = to.Select(x => new { email = x }).ToArray() } },
                from = new { email = Sender, name = displayName },
                subject,
                content = new[] { new { type = isHtml ? "text/html" : "text/plain", value = body } },
                attachments = (attachments ?? new List<string>()).Count == 0 ? null : attachments.Select(f => new { content = Convert.ToBase64String(File.ReadAllBytes(f)), filename = Path.GetFileName(f) }).ToArray(),
                headers = highPriority ? new Dictionary<string, string> { { "Importance", "high" } } : null
            };
            using (HttpClient client = new HttpClient())
            using (StringContent content = new StringContent(CLS_Json.SerializeObject(mail), Encoding.UTF8, "application/json"))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
                HttpResponseMessage response = client.PostAsync("https://api.sendgrid.com/v3/mail/send", content).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                    throw new Exception($"SendMail: {(int)response.StatusCode} {response.Content.ReadAsStringAsync().GetAwaiter().GetResult()}");
            }
        }
    }
}
