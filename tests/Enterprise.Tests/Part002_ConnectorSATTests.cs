using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using ConnectorSATCore.BusinessLayer;
using ConnectorSATCore.EntityObjects;
using ConnectorSATCore.EntityObjects.Enumeradores;
using SATWebServices;
using Xunit;
using static ConnectorSATCore.BusinessLayer.CLS_WebService;

namespace Enterprise.Tests
{
    /// <summary>
    /// Part 002 against the SAT stand-in (stubs/SATWebServices) on a free port of 127.0.0.1.
    /// Every public call authenticates first through WCF, and Mono's WCF cannot build
    /// BasicHttpBinding(TransportWithMessageCredential): under Mono the public calls stop at
    /// GetToken (their error paths are tested), so the request, verify and download tests drive
    /// each call's hand-built half (its Build*POST, SOAP.Invoke and Convert* parser, reached by
    /// reflection) with a placeholder token.
    /// </summary>
    public class Part002_ConnectorSATTests : IDisposable
    {
        private static readonly string Data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "examples", "Data", "SAT"));
        private const string Rfc = "EPR010101AB1", Pwd = "12345678a";
        private static readonly string Pfx = Path.Combine(Data, Rfc + ".pfx");
        private readonly SATServer server;
        private readonly CLS_SATWS_Peticiones sat = new CLS_SATWS_Peticiones(Pfx, Pwd);

        public Part002_ConnectorSATTests()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new SATServer(port, Path.Combine(Data, "CFDI"));
            server.Start();
            string url = "http://127.0.0.1:" + port;
            CLS_SATWS_Settings.UrlAutenticacion = "https://127.0.0.1:" + port + "/Autenticacion/Autenticacion.svc";
            CLS_SATWS_Settings.UrlSolicitud = url + "/SolicitaDescargaService.svc?WSDL";
            CLS_SATWS_Settings.UrlVerificacion = url + "/VerificaSolicitudDescargaService.svc?wsdl";
            CLS_SATWS_Settings.UrlDescarga = url + "/DescargaMasivaService.svc?wsdl";
        }

        public void Dispose() => server.Dispose();

        private T Call<T>(string method, params object[] args) =>
            (T)typeof(CLS_SATWS_Peticiones).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sat, args);

        private SOAP.WsResponseInfo Post(string build, object request) =>
            new SOAP(string.Empty).Invoke(Call<SOAP.WsRequestInfo>(build, request, "token"));

        private string Solicitar(DateTime inicio, DateTime fin, string emisor, string receptor)
        {
            var emitidos = emisor == null ? null : new ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos { RfcEmisor = emisor, RfcReceptores = new[] { receptor }, RfcSolicitante = Rfc, FechaInicial = inicio, FechaFinal = fin, EstadoComprobante = "Vigente", TipoSolicitud = ConnectorSATCore.SolicitaDescargaService.TipoDescargaMasivaTerceros.CFDI, Signature = sat.SignatureSolicitaDescargaService(Pfx, Pwd) };
            var recibidos = emisor != null ? null : new ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos { RfcReceptor = receptor, RfcSolicitante = Rfc, FechaInicial = inicio, FechaFinal = fin, EstadoComprobante = "Vigente", TipoSolicitud = ConnectorSATCore.SolicitaDescargaService.TipoDescargaMasivaTerceros.CFDI, Signature = sat.SignatureSolicitaDescargaService(Pfx, Pwd) };
            SOAP.WsResponseInfo response = new SOAP(string.Empty).Invoke(Call<SOAP.WsRequestInfo>("BuildRequestPOSTNew", emitidos, recibidos, "token"));
            var respuesta = Call<ConnectorSATCore.SolicitaDescargaService.RespuestaSolicitudDescMasTercero>("ConvertToResponseSAT", response, emisor != null);
            Assert.Equal("5000", respuesta.CodEstatus);
            return respuesta.IdSolicitud;
        }

        private ConnectorSATCore.VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero Verificar(string idSolicitud) =>
            Call<ConnectorSATCore.VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero>("ConvertToResponseVerifiySAT",
                Post("BuildVerifyPOST", new ConnectorSATCore.Verifier.VerificaSolicitudDescargaMasivaTercero { IdSolicitud = idSolicitud, RfcSolicitante = Rfc, Signature = sat.SignatureVerificaSolicitudService(Pfx, Pwd) }));

        private ConnectorSATCore.Downloader.RespuestaDescargaMasivaTercerosSalida Descargar(string idPaquete) =>
            Call<ConnectorSATCore.Downloader.RespuestaDescargaMasivaTercerosSalida>("ConvertToResponseDownloadSAT",
                Post("BuildDownloadPOST", new ConnectorSATCore.Downloader.PeticionDescargaMasivaTerceros { IdPaquete = idPaquete, RfcSolicitante = Rfc, Signature = sat.SignatureDescargaSolicitudService(Pfx, Pwd) }));

        [Fact]
        public void Part002_GetToken_MonoWcfCannotBuildTheBinding()
        {
            // Mono's BasicHttpBinding(TransportWithMessageCredential) is an AsymmetricSecurityBindingElement without
            // token parameters: no channel is made and nothing reaches the stand-in.
            var ex = Assert.Throws<InvalidOperationException>(() => sat.GetToken(new Certificate(Pfx, Pwd)));
            Assert.Equal("The binding does not support any of the channel types that the contract 'IAutenticacion' allows.", ex.Message);
        }

        [Fact]
        public void Part002_WrongPfxPassword_TakesTheErrorPaths()
        {
            var wrong = new CLS_SATWS_Peticiones(Pfx, "otra");
            var solicitud = new CLS_SolicitudInfo { RFCSolicitante = Rfc, RFCReceptor = Rfc, IdSolicitud = "X", FechaInicial = new DateTime(2023, 1, 1), FechaFinal = new DateTime(2023, 1, 31) };
            string error = null, errorDescarga = string.Empty, carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            wrong.OnRequestError += (s, e) => error = e;
            Assert.StartsWith("SendRequestWSSAT:", wrong.SendRequestWSSAT(solicitud));
            Assert.Null(wrong.VerifyRequestWSSATNew(solicitud));
            Assert.NotNull(error);
            Assert.Null(wrong.DownloadFromSWSATOneByOneNew(solicitud, carpeta, ref errorDescarga, new CLS_PaqueteInfo { IdPaquete = "X_01" }));
            Assert.NotEmpty(errorDescarga);
            Directory.Delete(carpeta, true);
        }

        [Theory]
        [InlineData(Rfc, "", 1)]   // emitidos en enero: un CFDI (el de febrero queda fuera)
        [InlineData(null, Rfc, 1)] // recibidos en enero
        [InlineData(Rfc, "XAXX010101000", 0)]
        public void Part002_SolicitaPorFechas_VerificaYCuentaLosCfdi(string emisor, string receptor, int cfdis)
        {
            string id = Solicitar(new DateTime(2023, 1, 1), new DateTime(2023, 1, 31, 23, 59, 59), emisor, receptor);
            Assert.False(string.IsNullOrEmpty(id));
            Assert.Equal((int)EstatusSolicitud.Aceptada, Verificar(id).EstadoSolicitud);
            var terminada = Verificar(id);
            Assert.Equal(cfdis, terminada.NumeroCFDIs);
            Assert.Equal(cfdis > 0 ? EstatusSolicitud.Ready : EstatusSolicitud.Rechazada, (EstatusSolicitud)terminada.EstadoSolicitud);
        }

        [Fact]
        public void Part002_SolicitaPorUuid_EsUnXmlValido()
        {
            var respuesta = Call<ConnectorSATCore.SolicitaDescargaService.RespuestaSolicitudDescMasTercero>("ConvertToUuidResponseSAT",
                Post("BuildUuidRequestPOST", new ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroFolio { Folio = "C4D5E6F7-A8B9-4C0D-8E1F-2A3B4C5D6E43", RfcSolicitante = Rfc, Signature = sat.SignatureSolicitaDescargaService(Pfx, Pwd) }));
            Assert.Equal("5000", respuesta.CodEstatus);
            Verificar(respuesta.IdSolicitud);
            Assert.Equal(new[] { respuesta.IdSolicitud + "_01" }, Verificar(respuesta.IdSolicitud).IdsPaquetes);
        }

        [Fact]
        public void Part002_Descarga_ZipConLosCfdiDelPaquete()
        {
            string id = Solicitar(new DateTime(2023, 1, 1), new DateTime(2023, 12, 31), Rfc, "");
            Verificar(id);
            var salida = Descargar(Verificar(id).IdsPaquetes.Single());
            Assert.Equal("5000", salida.respuesta.CodEstatus);
            using (var zip = new ZipArchive(salida.Paquete))
                Assert.Equal(new[] { "0A1B2C3D-4E5F-4A6B-9C7D-8E9F0A1B2C32.xml", "6B9F1C2E-3D4A-4E5B-8C6D-7E8F9A0B1C21.xml" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
        }

        [Theory]
        [InlineData("ConvertToResponseSAT")]
        [InlineData("ConvertToUuidResponseSAT")]
        [InlineData("ConvertToResponseVerifiySAT")]
        [InlineData("ConvertToResponseDownloadSAT")]
        public void Part002_Parsers_SinXmlDeRespuesta_DevuelvenNull(string parser)
        {
            // A reply that is not XML (an HTML error page) leaves ResponseXml null.
            var response = new SOAP.WsResponseInfo { RequestXml = XDocument.Parse("<a/>"), StatusCode = HttpStatusCode.BadGateway };
            Assert.Null(parser == "ConvertToResponseSAT" ? Call<object>(parser, response, true) : Call<object>(parser, response));
        }

        [Fact]
        public void Part002_Descarga_PaqueteInexistente_CodEstatusNo5000SinPaquete()
        {
            var salida = Descargar("NO-EXISTE_01");
            Assert.Equal("5004", salida.respuesta.CodEstatus);
            Assert.Equal(0, salida.Paquete.Length);
        }
    }
}
