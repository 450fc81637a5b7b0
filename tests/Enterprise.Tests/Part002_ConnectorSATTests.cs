/*
 * Exercises the SAT request class without a live service. A wrong certificate password drives
 * send, verify and download into their failure results. The SOAP template is checked for the
 * envelope it builds. Four private reply parsers are invoked by reflection on a reply that carries
 * no XML. One instance, built from the example certificate and its password, serves the reflection
 * helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using ConnectorSATCore.BusinessLayer;
using ConnectorSATCore.EntityObjects;
using Xunit;
using static ConnectorSATCore.BusinessLayer.CLS_WebService;

namespace Enterprise.Tests
{
    /// <summary>
    /// Part 002's error paths and reply parsers under Mono; its job (authenticate, request, verify,
    /// download) runs on net10.0 in tests/Enterprise.Tests.Net10, since Mono's WCF cannot build the
    /// authentication binding.
    /// </summary>
    public class Part002_ConnectorSATTests
    {
        /// <summary>
        /// Goes five levels up from the test output folder to examples/Data/SAT, where the
        /// certificate file named after the RFC is kept.
        /// </summary>
        private static readonly string Data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "examples", "Data", "SAT"));
        private const string Rfc = "EPR010101AB1", Pwd = "12345678a";
        private static readonly string Pfx = Path.Combine(Data, Rfc + ".pfx");
        private readonly CLS_SATWS_Peticiones sat = new CLS_SATWS_Peticiones(Pfx, Pwd);

        /// <summary>
        /// Finds a non-public instance method by name and invokes it on the shared instance,
        /// casting the result. A misspelled name makes GetMethod return null, and Invoke on it
        /// throws.
        /// </summary>
        private T Call<T>(string method, params object[] args) =>
            (T)typeof(CLS_SATWS_Peticiones).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sat, args);

        [Fact]
        public void Part002_WrongPfxPassword_TakesTheErrorPaths()
        {
            // A password that does not open the certificate, so each call below is expected to
            // take its failure branch.
            var wrong = new CLS_SATWS_Peticiones(Pfx, "otra");
            var solicitud = new CLS_SolicitudInfo { RFCSolicitante = Rfc, RFCReceptor = Rfc, IdSolicitud = "X", FechaInicial = new DateTime(2023, 1, 1), FechaFinal = new DateTime(2023, 1, 31) };
            // errorDescarga starts empty so that NotEmpty later proves the download wrote into it.
            // Directory.Delete at the end throws unless the download call created this fresh temp
            // folder.
            string error = null, errorDescarga = string.Empty, carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Verify reports its failure through this event as well as through its null result.
            wrong.OnRequestError += (s, e) => error = e;
            Assert.StartsWith("SendRequestWSSAT:", wrong.SendRequestWSSAT(solicitud));
            Assert.Null(wrong.VerifyRequestWSSATNew(solicitud));
            Assert.NotNull(error);
            Assert.Null(wrong.DownloadFromSWSATOneByOneNew(solicitud, carpeta, ref errorDescarga, new CLS_PaqueteInfo { IdPaquete = "X_01" }));
            Assert.NotEmpty(errorDescarga);
            Directory.Delete(carpeta, true);
        }

        [Fact]
        public void Part002_SoapTemplate_BuildsTheEnvelopeWithTheMethodAndItsParameters()
        {
            // The value containing an ampersand must come back unchanged through the default
            // namespace, which shows that parameter text is escaped into the XML rather than
            // inserted raw.
            var request = new SOAP("http://127.0.0.1/").GetRequestXml(SOAP.eSoapVersion.Soap11, "Autentica", new Dictionary<string, string> { { "rfc", Rfc }, { "nombre", "Ruiz & Hijos" } });
            Assert.Equal(Rfc, request.Descendants(XName.Get("rfc", SOAP.DefaultNameSpace)).Single().Value);
            Assert.Equal("Ruiz & Hijos", request.Descendants(XName.Get("nombre", SOAP.DefaultNameSpace)).Single().Value);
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
            // ConvertToResponseSAT takes an extra boolean and is called with true; the other three
            // take only the reply.
            Assert.Null(parser == "ConvertToResponseSAT" ? Call<object>(parser, response, true) : Call<object>(parser, response));
        }
    }
}
