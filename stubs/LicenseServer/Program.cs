// Stand-in for the maker's licence web service (the SOAP service behind 008's LicenseService2012.ServiceSoapClient).
// It listens on 127.0.0.1 and answers every operation with a SOAP fault: the licence is always refused.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public static class Program
    {
        /// <summary>mono LicenseServer.exe [prefix], e.g. http://127.0.0.1:8099/ ; Enter stops it.</summary>
        public static void Main(string[] args)
        {
            var listener = Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8099/");
            Console.WriteLine("Servidor de licencias (siempre rechaza) en " + string.Join(", ", listener.Prefixes));
            Console.ReadLine();
            listener.Stop();
        }

        /// <summary>Starts listening on the prefix (it must name 127.0.0.1) and answers each request on a worker thread.</summary>
        public static HttpListener Start(string prefix)
        {
            if (new Uri(prefix).Host != "127.0.0.1")
                throw new ArgumentException("The licence stand-in listens on 127.0.0.1 only.", nameof(prefix));
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                Refuse(context);
            }
        }

        static void Refuse(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                reader.ReadToEnd();
            var action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            var operation = action.Substring(action.LastIndexOf('/') + 1);
            var body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>"
                + "<faultcode>soap:Client</faultcode>"
                + "<faultstring>" + SecurityElement.Escape("Licencia rechazada: el servidor de licencias no autoriza la operación " + operation + ".") + "</faultstring>"
                + "</soap:Fault></soap:Body></soap:Envelope>";
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = 500;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
