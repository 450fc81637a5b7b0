using System;
using System.Data;
using System.Net;
using System.Text;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Solicitudes de notificación hacia un servicio web (URL de la tarea).
    /// </summary>
    public static class CLS_TellMe_BAL
    {
        /// <summary>
        /// Posts the request JSON to the URL and returns the service's answer.
        /// </summary>
        public static string ProcessNotificationByRequest(string URL, string Request)
        {
            try
            {
                using (WebClient Client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    Client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return Client.UploadString(URL, Request);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ProcessNotificationByRequest: {0}", ex.Message));
            }
        }

        /// <summary>
        /// One row of the Variables table sent with a notification request.
        /// </summary>
        public static DataTable GetTableLayout(string Id, string Status, string Message)
        {
            DataTable Table = new DataTable("Variables");
            Table.Columns.Add("Id", typeof(string));
            Table.Columns.Add("Status", typeof(string));
            Table.Columns.Add("Message", typeof(string));
            Table.Rows.Add(Id, Status, Message);
            return Table;
        }
    }
}
