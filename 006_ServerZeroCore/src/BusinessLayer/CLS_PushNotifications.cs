/*
 * Builds push notification requests and posts them as JSON to the provider URL read from
 * configuration. Callers fill a PushNotificationInfo. When no device tokens are given,
 * GetProjectUserFilter or GetProjectPriorityFilter can supply the Filters list.
 * SendPushNotification turns the info into a dictionary body, adds a Basic Authorization header
 * and uploads it. Both filter builders share the private Tag and Operator helpers, which produce
 * the comparison and operator entries of a filter list.
 */
using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Notificaciones push por la API REST del proveedor (App_Id y Authorization de la tarea). La
    /// dirección se toma de appSettings PushNotificationsUrl; sin ella el envío falla.
    /// </summary>
    public static class CLS_PushNotifications
    {
        /// <summary>
        /// Read when the class is first used, and a missing key yields an empty string. The setter
        /// is public, so code may replace the address before sending.
        /// </summary>
        public static string PushNotificationsUrl { get; set; } = ConfigurationManager.AppSettings["PushNotificationsUrl"] ?? string.Empty;

        /// <summary>
        /// Everything one send needs. UsersTokens takes precedence over Filters whenever it holds
        /// at least one entry.
        /// </summary>
        public class PushNotificationInfo
        {
            /// <summary>
            /// Put after "Basic " in the Authorization header exactly as given, so it must already
            /// be in the form the provider expects.
            /// </summary>
            public string Authorization { get; set; }
            public string App_Id { get; set; }
            public string Message { get; set; }
            /// <summary>
            /// Placed whole under the body's data key, and its Title also becomes the English
            /// heading.
            /// </summary>
            public PushNotificationDataInfo DataInfo { get; set; }
            public List<Dictionary<string, string>> Filters { get; set; }
            public List<string> UsersTokens { get; set; }
        }

        public class PushNotificationDataInfo
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public string Priority { get; set; }
            public DateTime NotificationDate { get; set; }
            public List<CLS_Bitacora_Info> Tasks { get; set; }
        }

        /// <summary>
        /// Users tagged with the project and the user name.
        /// </summary>
        public static List<Dictionary<string, string>> GetProjectUserFilter(int ProjectId, string User)
        {
            // Example: ProjectId 7 and User "admin" give three entries: tag ProjectId = "7",
            // operator AND, tag User = "admin".
            return new List<Dictionary<string, string>> { Tag("ProjectId", ProjectId.ToString()), Operator("AND"), Tag("User", User) };
        }

        /// <summary>
        /// Users tagged with the project and the priority.
        /// </summary>
        public static List<Dictionary<string, string>> GetProjectPriorityFilter(int ProjectId, int Priority)
        {
            // Priority is compared as text, so 2 matches only users whose Priority tag is exactly
            // "2".
            return new List<Dictionary<string, string>> { Tag("ProjectId", ProjectId.ToString()), Operator("AND"), Tag("Priority", Priority.ToString()) };
        }

        /// <summary>
        /// Sends to the listed tokens when there are any, otherwise to the users that match the filters.
        /// </summary>
        public static void SendPushNotification(PushNotificationInfo PushNotificationInfo)
        {
            try
            {
                // A null Title or Message becomes an empty string, so headings and contents always
                // carry an en entry. A null DataInfo is still placed under data.
                Dictionary<string, object> Body = new Dictionary<string, object>
                {
                    ["app_id"] = PushNotificationInfo.App_Id,
                    ["headings"] = new Dictionary<string, string> { ["en"] = PushNotificationInfo.DataInfo?.Title ?? string.Empty },
                    ["contents"] = new Dictionary<string, string> { ["en"] = PushNotificationInfo.Message ?? string.Empty },
                    ["data"] = PushNotificationInfo.DataInfo
                };
                // An empty token list counts as absent, so the request falls back to Filters. If
                // Filters is also null, the filters key holds null.
                if (PushNotificationInfo.UsersTokens != null && PushNotificationInfo.UsersTokens.Count > 0)
                {
                    Body["include_player_ids"] = PushNotificationInfo.UsersTokens;
                }
                else
                {
                    Body["filters"] = PushNotificationInfo.Filters;
                }

                using (WebClient Client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    Client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                    // The provider is authenticated per request with the key carried in the info,
                    // not with one from configuration.
                    Client.Headers[HttpRequestHeader.Authorization] = $"Basic {PushNotificationInfo.Authorization}";
                    Client.UploadString(PushNotificationsUrl, CLS_Json.SerializeObject(Body));
                }
            }
            catch (Exception ex)
            {
                // Only the message survives. The original exception type and stack are dropped, so
                // callers see a plain Exception prefixed with the method name.
                throw new Exception(string.Format("SendPushNotification: {0}", ex.Message));
            }
        }

        private static Dictionary<string, string> Tag(string Key, string Value)
        {
            // Each entry asks for users whose tag named Key equals Value.
            return new Dictionary<string, string> { ["field"] = "tag", ["key"] = Key, ["relation"] = "=", ["value"] = Value };
        }

        private static Dictionary<string, string> Operator(string Value)
        {
            // Sits between two tag entries to join them, as AND does in both filter builders.
            return new Dictionary<string, string> { ["operator"] = Value };
        }
    }
}
