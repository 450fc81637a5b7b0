// Stand-in for the outside HTTP services that part 006 calls, on one 127.0.0.1 prefix:
// - the push-notification provider's REST API (CLS_PushNotifications, OneSignal-style
//   POST .../notifications with app_id, contents, data and include_player_ids or filters);
// - the notification web service that CLS_TellMe_BAL posts a request to (the task's URL): the
//   request JSON whose Data is the DataSet "ServerZero" with its table Variables;
// - the usage-statistics service of LicenseCore's CLS_StatisticalService (POST
//   .../SubmitCheck and .../GetLastProductVerification).
// It keeps what it receives (Calls) and prints each call. The exe also starts the mail receiver
// (SmtpReceiver) when given an SMTP port.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace NotificationServices
{
    public class Program
    {
        public class Call
        {
            public string Path { get; set; }
            public string Authorization { get; set; }
            public string Body { get; set; }
            public int Status { get; set; }
            public string Answer { get; set; }
        }

        public HttpListener Listener { get; private set; }
        public List<Call> Calls { get; } = new List<Call>();
        private readonly List<JObject> ProductChecks = new List<JObject>();

        /// <summary>mono NotificationServices.exe [prefix] [smtp-port], e.g. http://127.0.0.1:8095/ 2525 ; runs until stopped.</summary>
        public static void Main(string[] args)
        {
            Program Services = Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8095/");
            Console.WriteLine("Servicios de notificación y estadísticas en " + string.Join(", ", Services.Listener.Prefixes));
            if (args.Length > 1)
            {
                SmtpReceiver.Start(int.Parse(args[1]));
                Console.WriteLine("Servidor de correo (SMTP) en 127.0.0.1:" + args[1]);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts listening on the prefix (it must name 127.0.0.1) and answers each request in turn.</summary>
        public static Program Start(string Prefix)
        {
            if (new Uri(Prefix).Host != "127.0.0.1")
                throw new ArgumentException("The stand-in listens on 127.0.0.1 only.", nameof(Prefix));
            Program Services = new Program { Listener = new HttpListener() };
            Services.Listener.Prefixes.Add(Prefix);
            Services.Listener.Start();
            new Thread(Services.Serve) { IsBackground = true }.Start();
            return Services;
        }

        public void Stop()
        {
            Listener.Stop();
        }

        private void Serve()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext Context;
                try { Context = Listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }

                Call Call = new Call { Path = Context.Request.Url.AbsolutePath, Authorization = Context.Request.Headers["Authorization"] };
                using (StreamReader Reader = new StreamReader(Context.Request.InputStream, Encoding.UTF8))
                    Call.Body = Reader.ReadToEnd();
                try
                {
                    string Operation = Call.Path.TrimEnd('/').Split('/').Last();
                    if (Operation.Equals("notifications", StringComparison.OrdinalIgnoreCase)) Push(Call);
                    else if (Operation.Equals("SubmitCheck", StringComparison.OrdinalIgnoreCase)) SubmitCheck(Call);
                    else if (Operation.Equals("GetLastProductVerification", StringComparison.OrdinalIgnoreCase)) GetLastProductVerification(Call);
                    else NotificationRequest(Call);
                }
                catch (Exception ex)
                {
                    Call.Status = 400;
                    Call.Answer = ex.Message;
                }
                lock (Calls) Calls.Add(Call);
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} POST {Call.Path} -> {Call.Status} {Call.Answer}");

                byte[] Bytes = Encoding.UTF8.GetBytes(Call.Answer);
                Context.Response.StatusCode = Call.Status;
                Context.Response.ContentType = Call.Answer.StartsWith("{") || Call.Answer.StartsWith("[") || Call.Answer.StartsWith("\"") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                Context.Response.ContentLength64 = Bytes.Length;
                Context.Response.OutputStream.Write(Bytes, 0, Bytes.Length);
                Context.Response.Close();
            }
        }

        /// <summary>
        /// As the provider: the REST key (Basic) and app_id are required, and the audience is the
        /// player ids or the tag filters; answers the notification id and how many players it reached.
        /// </summary>
        private static void Push(Call Call)
        {
            JObject Body = JObject.Parse(Call.Body);
            string Error = null;
            if (string.IsNullOrWhiteSpace((string)Body["app_id"])) Error = "app_id not found";
            else if (Call.Authorization == null || !Call.Authorization.StartsWith("Basic ") || Call.Authorization.Substring(6).Trim().Length == 0)
                Error = "Please include a case-sensitive header of Authorization: Basic <YOUR-REST-API-KEY-HERE> with a valid REST API key.";
            else if (!(Body["include_player_ids"] is JArray) && !(Body["filters"] is JArray))
                Error = "You must include which players, segments, or tags you wish to send this notification to.";
            Call.Status = Error == null ? 200 : 400;
            Call.Answer = Error == null
                ? JsonConvert.SerializeObject(new { id = Guid.NewGuid().ToString(), recipients = (Body["include_player_ids"] as JArray)?.Count ?? 0 })
                : JsonConvert.SerializeObject(new { errors = new[] { Error } });
        }

        /// <summary>
        /// Stores each product check under a new Id and answers the list with the Ids set.
        /// </summary>
        private void SubmitCheck(Call Call)
        {
            JArray Checks = JArray.Parse(Call.Body);
            lock (ProductChecks)
            {
                foreach (JObject Check in Checks.Cast<JObject>())
                {
                    ProductChecks.Add(Check);
                    Check["Id"] = ProductChecks.Count;
                }
            }
            Call.Status = 200;
            Call.Answer = Checks.ToString(Formatting.None);
        }

        /// <summary>
        /// The latest verification date stored for the program and hash (DateTime.MinValue when none).
        /// </summary>
        private void GetLastProductVerification(Call Call)
        {
            JObject Body = JObject.Parse(Call.Body);
            DateTime Last;
            lock (ProductChecks)
            {
                Last = ProductChecks.Where(x => (string)x["Producto"] == (string)Body["ProgramCode"] && (string)x["Hash"] == (string)Body["Hash"])
                    .Select(x => (DateTime)x["FechaVerificacion"]).DefaultIfEmpty(DateTime.MinValue).Max();
            }
            Call.Status = 200;
            Call.Answer = JsonConvert.SerializeObject(Last);
        }

        /// <summary>
        /// Reads the variables of the request (table Variables of the DataSet in Data) and answers
        /// how many it processed.
        /// </summary>
        private static void NotificationRequest(Call Call)
        {
            JObject Request = JObject.Parse(Call.Body);
            DataSet Data = new DataSet();
            Data.ReadXml(new StringReader((string)Request["Data"] ?? string.Empty));
            if (!Data.Tables.Contains("Variables"))
                throw new Exception("La solicitud no trae la tabla Variables.");
            Call.Status = 200;
            Call.Answer = $"Solicitud {Request["Id"]} procesada: {Data.Tables["Variables"].Rows.Count} variable(s).";
        }
    }
}
