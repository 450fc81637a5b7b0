// Stand-in for the SAT bulk-download web services (Descarga Masiva de CFDI): starts SATServer on
// 127.0.0.1 and serves until the process is ended.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace SATWebServices
{
    public static class Program
    {
        /// <summary>
        /// SATWebServices.exe &lt;puerto&gt; &lt;carpeta-cfdi&gt; [pfx-tls contraseña-tls]
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Uso: SATWebServices.exe <puerto> <carpeta-cfdi> [pfx-tls contraseña-tls]");
                Environment.Exit(1);
            }
            X509Certificate2 tls = args.Length > 3 ? new X509Certificate2(args[2], args[3]) : null;
            SATServer server = new SATServer(int.Parse(args[0]), args[1], tls);
            server.Start();
            Console.WriteLine("Servicios SAT en 127.0.0.1:{0} ({1}), CFDI de {2}", args[0], tls == null ? "http" : "http y https", args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
