/*
 * Runs CLS_SATWS_Peticiones through a full bulk download against a local SATServer over https. The
 * constructor trusts the test certificate in the current user's Root store, picks a free loopback
 * port, starts the server over the sample CFDI folder and points the four CLS_SATWS_Settings URLs
 * at it. Dispose undoes these steps in turn: it stops the server, removes the certificate and
 * deletes the download folder. The test authenticates, asks for one month of received CFDI,
 * verifies twice to see the request go from accepted to finished, and then downloads the single
 * package.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using ConnectorSATCore.BusinessLayer;
using ConnectorSATCore.EntityObjects;
using ConnectorSATCore.EntityObjects.Enumeradores;
using ConnectorSATCore.EntityObjects.Interfaces;
using SATWebServices;
using Xunit;

namespace Enterprise.Tests.Net10
{
    /// <summary>
    /// Part 002's job through its public calls against the SAT stand-in, served over https with the
    /// self-signed certificate of examples/Data/SAT, trusted in the user's Root store while the test runs.
    /// </summary>
    public class Part002_ConnectorSATJobTests : IDisposable
    {
        /// <summary>
        /// Resolved five folders up from the test output folder, so changing how deep the binaries
        /// land breaks every certificate and CFDI path below.
        /// </summary>
        private static readonly string Data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "examples", "Data", "SAT"));
        private const string Rfc = "EPR010101AB1", Pwd = "12345678a";
        private readonly X509Certificate2 tls = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(Data, "tls-127.0.0.1.pfx"), Pwd);
        private readonly X509Certificate2 root = X509CertificateLoader.LoadCertificateFromFile(Path.Combine(Data, "tls-127.0.0.1.crt"));
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own download folder,
        /// which Dispose deletes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly SATServer server;

        public Part002_ConnectorSATJobTests()
        {
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(root);
            }
            // Binding to port 0 lets the system pick a free port; the listener is stopped again so
            // SATServer can bind that same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new SATServer(port, Path.Combine(Data, "CFDI"), tls);
            server.Start();
            string url = "https://127.0.0.1:" + port;
            // The ?WSDL and ?wsdl suffixes do no harm, because the server drops the query string
            // before it picks an operation by path and SOAPAction.
            CLS_SATWS_Settings.UrlAutenticacion = url + "/Autenticacion/Autenticacion.svc";
            CLS_SATWS_Settings.UrlSolicitud = url + "/SolicitaDescargaService.svc?WSDL";
            CLS_SATWS_Settings.UrlVerificacion = url + "/VerificaSolicitudDescargaService.svc?wsdl";
            CLS_SATWS_Settings.UrlDescarga = url + "/DescargaMasivaService.svc?wsdl";
        }

        public void Dispose()
        {
            server.Dispose();
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(root);
            }
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void Part002_SolicitaRecibidos_VerificaHastaTerminarYDescargaElZip()
        {
            var sat = new CLS_SATWS_Peticiones(Path.Combine(Data, Rfc + ".pfx"), Pwd);
            // The server's Autentica returns a fresh random base64 token without checking the
            // signature, so a non-empty token is all that can be asserted.
            Assert.False(string.IsNullOrEmpty(sat.GetToken(new Certificate(Path.Combine(Data, Rfc + ".pfx"), Pwd))));

            // Recibidos en enero de 2023: un CFDI de la carpeta.
            var solicitud = new CLS_SolicitudInfo { RFCSolicitante = Rfc, RFCReceptor = Rfc, FechaInicial = new DateTime(2023, 1, 1), FechaFinal = new DateTime(2023, 1, 31, 23, 59, 59) };
            // An empty return means success; the call also stores the server's new IdSolicitud on
            // the request object.
            Assert.Equal(string.Empty, sat.SendRequestWSSAT(solicitud));
            Assert.False(string.IsNullOrEmpty(solicitud.IdSolicitud));

            // The server counts verifications per request: the first reports Aceptada, and only
            // the second builds the packages.
            IVerificacion verificacion = sat.VerifyRequestWSSATNew(solicitud);
            Assert.Equal((int)EstatusSolicitud.Aceptada, verificacion.Status);
            // On this second call the server matches the folder's CFDI against the RFC and the
            // January period, so it reports Terminada with one CFDI and one package id.
            verificacion = sat.VerifyRequestWSSATNew(solicitud);
            Assert.Equal((int)EstatusSolicitud.Terminada, verificacion.Status);
            Assert.Equal(1, verificacion.NumeroCFDIs);

            string error = string.Empty;
            // Paquetes.Single() also checks that one CFDI gives exactly one package, since the
            // server puts up to 200,000 files in each.
            var descarga = sat.DownloadFromSWSATOneByOneNew(solicitud, folder, ref error, verificacion.Paquetes.Single());
            Assert.Equal(string.Empty, error);
            // The server names package i as IdSolicitud + "_" + i formatted as two digits,
            // starting at 1, so the only package ends in "_01"; the client saves it under a
            // subfolder named after the request.
            Assert.Equal(Path.Combine(folder, solicitud.IdSolicitud, solicitud.IdSolicitud + "_01.zip"), descarga.RutaZip);
            // The server names each zip entry after the TimbreFiscalDigital UUID of its CFDI plus
            // ".xml".
            using (var zip = ZipFile.OpenRead(descarga.RutaZip))
                Assert.Equal(new[] { "C4D5E6F7-A8B9-4C0D-8E1F-2A3B4C5D6E43.xml" }, zip.Entries.Select(e => e.Name));
        }
    }
}
