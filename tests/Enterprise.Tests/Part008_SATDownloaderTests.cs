/*
 * Checks SATDownloaderCore pieces up to the point where they would need real services. The licence
 * SOAP client is run against a local licence server. PhpProcess is tested on its settings checks
 * and command-line building. CancelledVerification reads a metafile and then reaches an
 * unreachable SQL Server, and a last test round-trips an encryption. Each test instance gets its
 * own new temp folder through the _folder initializer.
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
using SATDownloaderCore.Entities.Enums;
using SATDownloaderCore.LicenseService2012;
using Xunit;

namespace Enterprise.Tests
{
    public class Part008SATDownloaderTests
    {
        /// <summary>
        /// Loopback on the default port with a three-second timeout; the test expects a
        /// SqlException from it.
        /// </summary>
        const string NoSqlServer = "Data Source=127.0.0.1;Initial Catalog=AuditaNET;User ID=sa;Password=;Connect Timeout=3";
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets a new folder.
        /// </summary>
        readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void Part008_LicenceClient_IsRefusedByTheLicenceServer()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped so the licence
            // server can bind to that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = LicenseServer.Program.Start($"http://127.0.0.1:{port}/");
            try
            {
                var client = new ServiceSoapClient(new BasicHttpBinding(), new EndpointAddress($"http://127.0.0.1:{port}/Service.asmx"));
                // The server answers this call with a SOAP fault whose message names GetProject.
                Assert.Contains("GetProject", Assert.Throws<FaultException>(() => client.GetProject(new AuthSoapHd(), 1)).Message);
            }
            finally { server.Stop(); }
        }

        [Theory]
        [InlineData(null, false, "Se requiere definir la ruta donde almacenar los archivos.")]
        [InlineData("out", true, "Se requiere tener configurado el RFC y CIEC")]
        public void Part008_PhpProcess_RefusesIncompleteSettings(string output, bool ciec, string message)
        {
            // A null output gives the storage-path message. With "out" and CIEC on, the missing
            // RFC and CIEC are reported instead.
            var info = new DownloadInfo { OutputFolder = output == null ? null : Path.Combine(_folder, output), CerFolder = _folder };
            Assert.Equal(message, Assert.Throws<Exception>(() => new PhpProcess(_folder).RunProcess(info, ciec, false)).Message);
        }

        [Fact]
        public void Part008_PhpProcess_UuidArguments_AndCmdIsNotHere()
        {
            var process = new PhpProcess(_folder);
            // Quotes inside the file name and the key are dropped, so "uu\"ids.txt" comes out as
            // "uuids.txt" and "cl\"ave" as "clave".
            var args = process.GetUUIDParametersCIEC("uu\"ids.txt", true, Path.Combine(_folder, "out"), "AAA010101AAA", "cl\"ave", DownloadType.Metadata);
            Assert.EndsWith($"\"uuids.txt\" 1 2 \"{Path.Combine(_folder, "out")}\" \"AAA010101AAA\" \"clave\"", args);
            // The interpreter's path is quoted, so a folder with spaces stays one argument.
            Assert.StartsWith("\"" + new FileInfo(Path.Combine(_folder, @"php\php.exe")).FullName + "\" ", args);
            // The new folder has no php\php.exe, so starting the process throws Win32Exception.
            Assert.Throws<System.ComponentModel.Win32Exception>(() => process.RunProcess(args, 1));
        }

        [Fact]
        public void Part008_CancelledVerification_ReadsTheMetafileThenReachesSqlServer()
        {
            var verification = new CancelledVerification(new Global { ProjectId = 1 }, new SQLFunctions(NoSqlServer), "BBB010101BBB");
            // The metafile is passed as a [METAFILE=path] token. A missing file gives a message
            // starting with "Archivo ".
            Assert.StartsWith("Archivo ", Assert.Throws<Exception>(() => verification.VerifyCancelled("[METAFILE=" + Path.Combine(_folder, "no.txt") + "]", false)).Message);
            var metafile = Path.Combine(_folder, "meta.txt");
            // One pipe-separated record, enough for the file to be read before the database
            // lookup.
            File.WriteAllText(metafile, "5d1a6c2b-0000-4000-8000-000000000001|AAA010101AAA|Emisor|BBB010101BBB|Receptor|2024-01-05 10:00:00|2024-01-05 10:01:00|$1,160.00|Ingreso|Cancelado|\n");
            // Once the file has been parsed, the database step fails with a SqlException.
            Assert.Throws<SqlException>(() => verification.VerifyCancelled("[METAFILE=" + metafile + "]", false));
        }

        [Fact]
        public void Part008_Encryption_RoundTripWithGivenParameters()
        {
            var cipher = Encryption.Encrypt("texto", "frase", "sal-1234", "SHA256", 2, "0123456789abcdef", 256);
            // Decrypt with the same six settings as Encrypt must return the original text.
            Assert.Equal("texto", Encryption.Decrypt(cipher, "frase", "sal-1234", "SHA256", 2, "0123456789abcdef", 256));
        }
    }
}
