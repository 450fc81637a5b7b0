/*
 * Runs three independent checks in turn, each catching its own expected exception type so that a
 * failure in one still lets the next run. The licence server is started on a free loopback port
 * and is stopped in the finally block whatever happens. The PHP step is given a temporary folder,
 * and the cancelled-CFDI check reads one metadata file written into that same folder.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;

using NorlaTix.DataSource.Standard;
using SATDownloaderCore.Classes;
using SATDownloaderCore.Entities;
using SATDownloaderCore.LicenseService2012;

namespace Examples
{
    /// <summary>
    /// Part 008: the licence client against its stand-in on 127.0.0.1 (always refuses), the PHP downloader (cmd.exe, not here)
    /// and the cancelled-CFDI check (SQL Server, not here). Args: [sql server connection string].
    /// </summary>
    public static class SATDownloader
    {
        public static void Run(string[] args)
        {
            var sql = args.Length > 0 ? args[0] : "Data Source=127.0.0.1;Initial Catalog=AuditaNET;User ID=sa;Password=;Connect Timeout=3";

            var port = FreePort();
            var server = LicenseServer.Program.Start($"http://127.0.0.1:{port}/");
            try
            {
                // The client endpoint uses the same port the server was started on, with the
                // Service.asmx path appended.
                var client = new ServiceSoapClient(new BasicHttpBinding(), new EndpointAddress($"http://127.0.0.1:{port}/Service.asmx"));
                client.VerifyLicenseExpiration(new AuthSoapHd(), "SERIE-DE-PRUEBA");
            }
            catch (FaultException ex) { Console.WriteLine("Servidor de licencias: " + ex.Message); }
            finally { server.Stop(); }

            var output = Path.Combine(Path.GetTempPath(), "satdownloader-example");
            try
            {
                // Asks for the received CFDI of the last seven days, up to today.
                new PhpProcess().RunProcess(new DownloadInfo { StartDate = DateTime.Today.AddDays(-7), EndDate = DateTime.Today, Received = true, OutputFolder = output, CerFolder = output }, false, false, 1);
            }
            catch (Exception ex) { Console.WriteLine("PHP (cmd.exe): " + ex.Message); }

            var metadata = Path.Combine(output, "metadata.txt");
            // One pipe-separated record whose receiver RFC matches the RFC given to
            // CancelledVerification and whose status is Cancelado.
            File.WriteAllText(metadata, "5D1A6C2B-0000-4000-8000-000000000001|AAA010101AAA|Emisor|BBB010101BBB|Receptor|2024-01-05 10:00:00|2024-01-05 10:01:00|$1,160.00|Ingreso|Cancelado|2024-02-01 09:00:00\n");
            try
            {
                new CancelledVerification(new Global { ProjectId = 1 }, new SQLFunctions(sql), "BBB010101BBB").VerifyCancelled("[METAFILE=" + metadata + "]", false);
            }
            catch (SqlException ex) { Console.WriteLine("Cancelados -> SQL Server: " + ex.Message); }
        }

        static int FreePort()
        {
            // Port 0 lets the system pick an unused port; the listener is stopped at once so the
            // licence server can bind to that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
