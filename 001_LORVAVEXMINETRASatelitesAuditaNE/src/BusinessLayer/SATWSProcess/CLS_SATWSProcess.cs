/*
 * Talks to the SAT bulk-download web services in three stages: it sends a download request,
 * verifies that request, and then downloads the resulting zip packages. Before each stage,
 * GetOrCreatePFX writes the FIEL certificate to disk as a PFX and stores its path and password in
 * the static FileNamePfX and PasswordPfx. GetToken and the Signature* builders then read those
 * static values, so GetOrCreatePFX must run first. The request id comes back into the caller's
 * CLS_SolicitudInfo and is passed on to verification; the verification results, loaded from
 * storage, supply the package ids to download. Failures come back as a prefixed error string, a
 * null result, or text appended to an error output parameter, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.AUDITANETProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using ConnectorSATCore.Authenticator;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using System.Net.Security;
using SATVerifier = ConnectorSATCore.VerificaSolicitudDescargaService;
using SATRequester = AuditaNET.Requester;
using SATDownloader = ConnectorSATCore.Downloader;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService;
using VerificaSolicitudDescargaService = ConnectorSATCore.VerificaSolicitudDescargaService;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess
{
    /// <summary>
    /// Holds static SAT operations plus one instance member, CreateTagForm. Because the PFX path
    /// and password are static, they are shared by every caller in the process, and each call to
    /// GetOrCreatePFX overwrites them.
    /// </summary>
    public class CLS_SATWSProcess
    {
        //Variables globales

        public string MssgGral { get; set; }
        /// <summary>
        /// Set only as a side effect of GetOrCreatePFX. It must match the file in FileNamePfX, or
        /// loading the certificate in GetToken or a Signature* builder throws.
        /// </summary>
        public static string PasswordPfx { get; set; }
        /// <summary>
        /// Path of the PFX returned by GetOrCreatePFX. Each public operation reassigns it before
        /// building its signature and token.
        /// </summary>
        public static string FileNamePfX { get; set; }



        //Funciones generales

        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);

        /// <summary>
        /// Used by CreateTagForm, right after SetForegroundWindow, to change the state of the
        /// window it found.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Win32 lookup of a top-level window by its exact title. It returns 0 when no such window
        /// exists, and CreateTagForm relies on that to decide whether to return the title.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int FindWindow(string ClassName, string WindowName);

        #region "MANEJO DE SOLICITUDES DE DESCARGA"


        #region "SAT.SOLICITAR - OLD"
        /// <summary>
        /// The Obsolete attribute makes every call site compile with a warning. This version sends
        /// the request through the generated WCF client of the aliased requester namespace instead
        /// of through hand-written SOAP, and defaults to CFDI.
        /// </summary>
        [Obsolete("Este método quedó en desuso, ya que en 2022 el SAT cambió internamente sus WebServices y agregó nuevos parámetros a la solicitud, y cambiamos el código, pero con la misma url. (A este le pusimos OLD para marcarlo)")]
        public static string SendRequestWSSAT_OLD(ref CLS_SolicitudInfo SolicitudInfo, SATRequester.TipoDescargaMasivaTerceros Tipo = SATRequester.TipoDescargaMasivaTerceros.CFDI)
        {
            // Any exception, whether from PFX creation, authentication or the service call, is
            // turned into the returned string. An empty string therefore means success.
            try
            {
                // The call order matters: GetOrCreatePFX sets PasswordPfx, and GetToken on the
                // next line reads it.
                FileNamePfX = GetOrCreatePFX();
                string Token = GetToken(FileNamePfX, PasswordPfx);
                // The dates pass through the "s" format and back, which drops fractional seconds;
                // for example, 10:20:30.456 becomes 10:20:30. The round trip also leaves the
                // DateTime without an offset.
                SATRequester.SolicitudDescargaMasivaTercero soliD = new SATRequester.SolicitudDescargaMasivaTercero
                {
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    RfcEmisor = SolicitudInfo.RFCEmisor,
                    RfcReceptor = SolicitudInfo.RFCReceptor,
                    FechaInicial = Convert.ToDateTime(SolicitudInfo.FechaInicial.ToString("s")),
                    FechaFinal = Convert.ToDateTime(SolicitudInfo.FechaFinal.ToString("s")),
                    TipoSolicitud = Tipo,
                    Signature = SignatureRequester(FileNamePfX, PasswordPfx),
                };

                // Stays null unless the call inside the scope below returns. The null check after
                // the scope covers that case.
                SATRequester.RespuestaSolicitudDescMasTercero respuestaD = null;

                // The binding is taken from the factory's endpoint and cast to BasicHttpBinding.
                // If the endpoint uses any other binding type, the cast throws and the error ends
                // up in the returned string.
                CLS_CustomChannelFactory<SATRequester.ISolicitaDescargaService> spC = new CLS_CustomChannelFactory<SATRequester.ISolicitaDescargaService>();
                BasicHttpBinding oB = (BasicHttpBinding)spC.Endpoint.Binding;
                // Open, close and send each get ten minutes. Both size limits are set to
                // 1,073,741,824 bytes (1 GiB); for a buffered WCF binding the buffer size must
                // equal the maximum message size, so the two values are changed together.
                oB.CloseTimeout = new TimeSpan(0, 10, 0);
                oB.OpenTimeout = new TimeSpan(0, 10, 0);
                oB.SendTimeout = new TimeSpan(0, 10, 0);
                oB.MaxReceivedMessageSize = 1073741824L;
                oB.MaxBufferSize = 1073741824;
                // The client is built from the modified binding and the factory's address, so it
                // picks up the limits set above.
                SATRequester.SolicitaDescargaServiceClient cliS = new SATRequester.SolicitaDescargaServiceClient(oB, spC.Endpoint.Address);


                // Outgoing message properties only apply to calls made on this channel while the
                // scope is open. The Authorization header therefore has to be attached inside the
                // scope and before SolicitaDescarga.
                using (new OperationContextScope(cliS.InnerChannel))
                {
                    System.ServiceModel.Channels.HttpRequestMessageProperty httpRequest = new System.ServiceModel.Channels.HttpRequestMessageProperty();
                    // The header value has the form WRAP access_token="<token>". In this method
                    // the token is URL-decoded first.
                    httpRequest.Headers["Authorization"] = "WRAP access_token=\"" + System.Web.HttpUtility.UrlDecode(Token) + "\"";
                    OperationContext.Current.OutgoingMessageProperties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name] = httpRequest;

                    // The WCF client itself serializes soliD, including the Signature object built
                    // by SignatureRequester.
                    respuestaD = cliS.SolicitaDescarga(soliD);

                }

                // A null response becomes an exception, which is caught below and returned as
                // text.
                if (respuestaD == null)
                    throw new Exception("No se obtuvo la respuesta de la solicitud");

                // The results are copied into the caller's object through ref. The IdSolicitud
                // written here is what VerifyRequestWSSAT_OLD and the download methods send later.
                SolicitudInfo.IdSolicitud = respuestaD.IdSolicitud;
                SolicitudInfo.CodEstatus = respuestaD.CodEstatus;
                SolicitudInfo.Mensaje = respuestaD.Mensaje;


                // An empty string is the success signal; callers must check it rather than rely on
                // an exception.
                return String.Empty;

            }
            catch (Exception ex)
            {
                // Both request methods use the same "SendRequestWSSAT:" prefix, so the returned
                // text does not show which one failed.
                return String.Format("SendRequestWSSAT:{0}", ex.Message);
            }
        }
        #endregion

        #region "SAT.SOLICITAR"
        /// <summary>
        /// Same contract as the older method: it fills IdSolicitud, CodEstatus and Mensaje through
        /// ref and returns an empty string on success. The difference is that the SOAP envelope is
        /// written by hand and posted through CLS_WebService.SOAP. An empty RFCReceptor becomes a
        /// one-element array holding "", which AppendSolicitudToBody writes as an empty RfcReceptor
        /// element. TipoSolicitud is cast numerically: CFDI becomes 1 and any other value becomes
        /// 0, so the mapping depends on the numeric values of the SolicitaDescargaService enum.
        /// </summary>
        public static string SendRequestWSSAT(ref CLS_SolicitudInfo SolicitudInfo, SATRequester.TipoDescargaMasivaTerceros Tipo = SATRequester.TipoDescargaMasivaTerceros.CFDI)
        {
            /*
             *  En un lapso de pocas semanas, el SAT hizo cambios en sus webservices que nos tomó totalmente por sorpresa,
             *  como los clientes locos querían tener descarga, nos pusimos a actualizar todo el código el mismo día para poder tener
             *  nuevamente la funcionalidad, que para nuestra suerte el SAT no cambió la URL de los archivos wsdl de sus WebServices,
             *  si no que hizo los cambios en los objetos que requiere el WebService.
             *  
             *  Fecha del cambio: 08/11/2022
             *  
             * */

            try
            {
                // This must run before GetToken and SignatureSolicitaDescargaService, because both
                // read the PFX path and password it stores.
                FileNamePfX = GetOrCreatePFX();
                // The token is passed to BuildRequestPOST unchanged, without URL-decoding.
                string Token = GetToken(FileNamePfX, PasswordPfx);

                #region Body/cuerpo
                //https://developercenter.clouda.sat.gob.mx
                //Solicitud a realizar
                SolicitaDescargaService.SolicitudDescargaMasivaTercero soliD = new SolicitaDescargaService.SolicitudDescargaMasivaTercero
                {
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    RfcEmisor = SolicitudInfo.RFCEmisor,
                    RfcReceptores = String.IsNullOrEmpty(SolicitudInfo.RFCReceptor) ? new string[] { "" } : new string[] { SolicitudInfo.RFCReceptor },
                    FechaInicial = Convert.ToDateTime(SolicitudInfo.FechaInicial.ToString("s")),
                    FechaFinal = Convert.ToDateTime(SolicitudInfo.FechaFinal.ToString("s")),
                    TipoSolicitud = (SolicitaDescargaService.TipoDescargaMasivaTerceros)(Tipo == SATRequester.TipoDescargaMasivaTerceros.CFDI ? 1 : 0),
                    FechaFinalSpecified = true,
                    FechaInicialSpecified = true,
                    Signature = SignatureSolicitaDescargaService(FileNamePfX, PasswordPfx)
                };
                #endregion

                #region Inicializamos el WS POST

                // The SOAP helper receives the same configured URL that BuildRequestPOST reads
                // again for its HttpWebRequest.
                PROCNASA.BusinessLayer.CLS_WebService.SOAP ws = new PROCNASA.BusinessLayer.CLS_WebService.SOAP(Properties.Settings.Default.SATUrlSolicitud);
                // Produces the HttpWebRequest with its headers and the complete XML body; nothing
                // is serialized from soliD after this point.
                var wsRequestInfo = BuildRequestPOST(soliD, Token);
                var wsResponseInfo = new PROCNASA.BusinessLayer.CLS_WebService.SOAP.WsResponseInfo();
                // The request info is passed by ref, so the helper may modify it. Only the
                // returned ResponseXml is used afterwards.
                wsResponseInfo = ws.Invoke(ref wsRequestInfo);
                // Returns null when the response or its XML is missing, which leads to the
                // exception below.
                var request = ConvertToResponseSAT(wsResponseInfo);

                #endregion

                // Only renames the converted response so the code below reads the same as in the
                // older method.
                SolicitaDescargaService.RespuestaSolicitudDescMasTercero respuestaD = request;

                // The only failure this code detects is a response with no XML. A SOAP reply
                // missing the expected elements still produces an object whose fields are empty
                // strings.
                if (respuestaD == null)
                    throw new Exception("No se obtuvo la respuesta de la solicitud");

                // The three values come from XML attributes, so each one is a string and is empty
                // when its attribute was absent.
                SolicitudInfo.IdSolicitud = respuestaD.IdSolicitud;
                SolicitudInfo.CodEstatus = respuestaD.CodEstatus;
                SolicitudInfo.Mensaje = respuestaD.Mensaje;


                // An empty string means success, as in the older method.
                return String.Empty;

            }
            catch (Exception ex)
            {
                // The exception message is kept and its type and stack trace are dropped.
                return String.Format("SendRequestWSSAT:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Reads IdSolicitud, CodEstatus and Mensaje as attributes of SolicitaDescargaResult, which
        /// sits under Envelope, Body and SolicitaDescargaResponse. The result is null only when
        /// there is no response or no XML; a missing element or attribute gives an empty field
        /// instead.
        /// </summary>
        private static SolicitaDescargaService.RespuestaSolicitudDescMasTercero ConvertToResponseSAT(SOAP.WsResponseInfo responseLorvavex)
        {
            SolicitaDescargaService.RespuestaSolicitudDescMasTercero res = null;
            if (responseLorvavex != null && responseLorvavex.ResponseXml != null)
            {
                // Every path entry except the last is an XName written as "{namespace}local", for
                // the SOAP envelope namespace or the service namespace. The last entry is an
                // attribute name without a namespace, so an attribute in any namespace would not
                // match.
                var idSol = GetValueFromResponse(responseLorvavex.ResponseXml, new string[] { "{http://schemas.xmlsoap.org/soap/envelope/}Envelope", "{http://schemas.xmlsoap.org/soap/envelope/}Body", "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResponse", "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResult", "IdSolicitud" });
                var estatus = GetValueFromResponse(responseLorvavex.ResponseXml, new string[] { "{http://schemas.xmlsoap.org/soap/envelope/}Envelope", "{http://schemas.xmlsoap.org/soap/envelope/}Body", "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResponse", "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResult", "CodEstatus" });
                var mensaje = GetValueFromResponse(responseLorvavex.ResponseXml, new string[] { "{http://schemas.xmlsoap.org/soap/envelope/}Envelope", "{http://schemas.xmlsoap.org/soap/envelope/}Body", "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResponse", "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaResult", "Mensaje" });
                // All three values are the raw attribute strings; no numeric parsing is done here.
                res = new SolicitaDescargaService.RespuestaSolicitudDescMasTercero { IdSolicitud = idSol, CodEstatus = estatus, Mensaje = mensaje };
            }

            return res;
        }

        /// <summary>
        /// Walks a path from the document root: entry 0 must be the root element, the middle
        /// entries are child elements in order, and the last entry is an attribute of the element
        /// reached. For example, with five entries, steps 0 to 3 reach Envelope, Body,
        /// SolicitaDescargaResponse and SolicitaDescargaResult, and step 4 reads the IdSolicitud
        /// attribute. Any missing step returns an empty string, and so does a path of zero or one
        /// entries.
        /// </summary>
        private static String GetValueFromResponse(XDocument XD, String[] tree)
        {
            var res = String.Empty;

            XElement elmOriginal = null;
            var i = 0;
            foreach (var element in tree)
            {
                // XDocument.Element only sees the root element, so entry 0 matches only if it
                // names the root, not a deeper element.
                if (i == 0)
                    elmOriginal = XD.Element(element);
                else if (i == tree.Length - 1)
                {
                    // Counting the matching attributes first avoids calling Value on the null that
                    // Attribute returns for a missing name.
                    if (elmOriginal.Attributes(element).Count() == 0)
                        return res = String.Empty;
                    else
                        res = elmOriginal.Attribute(element).Value;
                }
                else
                    elmOriginal = elmOriginal.Element(element);
                // The counter advances before the null check. A missing element at any middle step
                // therefore returns at once, and after the last step the element is still the
                // parent, which is non-null.
                i++;

                // Catches a root or child element that was not found, before the next pass
                // dereferences it.
                if (elmOriginal == null)
                    return res = String.Empty;
            }

            return res;
        }

        /// <summary>
        /// Builds everything the POST needs: the SOAP action, the method name, an HttpWebRequest
        /// with the headers set, and the full body text in CustomSoapRequestString. The token goes
        /// into the WRAP Authorization header exactly as given.
        /// </summary>
        private static SOAP.WsRequestInfo BuildRequestPOST(SolicitaDescargaService.SolicitudDescargaMasivaTercero request, string token)
        {
            var requestPost = new SOAP.WsRequestInfo();
            var url = Properties.Settings.Default.SATUrlSolicitud;
            // The same action URI is also added as the SOAPAction HTTP header below; if one is
            // changed, the other must be changed too.
            requestPost.SoapAction = @"http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescarga";
            requestPost.MethodName = @"SolicitaDescarga";
            requestPost.CustomHttpRequest = (HttpWebRequest)WebRequest.Create(url);
            requestPost.CustomHttpRequest.UserAgent = "SampleAgent";
            requestPost.CustomHttpRequest.Method = "POST";
            requestPost.CustomHttpRequest.Headers.Add("SOAPAction", @"http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescarga");
            // Same WRAP access_token format as the WCF paths, taken from the token string as
            // passed in.
            requestPost.CustomHttpRequest.Headers.Add("Authorization", $"WRAP access_token=\"{token}\"");
            requestPost.CustomHttpRequest.ContentType = "text/xml;charset=\"utf-8\"";
            requestPost.CustomHttpRequest.Accept = "text/xml";
            // HttpWebRequest.Timeout is in milliseconds, so 3,600,000 allows one hour.
            requestPost.CustomHttpRequest.Timeout = 3600000;

            // The envelope is assembled as text, so the order of the appends is the structure.
            // "<solicitud " is left open on purpose: AppendSolicitudToBody adds its attributes and
            // the ">" that closes the tag, then AppendSignatureToBody writes the Signature inside
            // solicitud.
            StringBuilder spWs = new StringBuilder();
            spWs.AppendLine(String.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>"));
            spWs.AppendLine(String.Format(@"<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">"));
            spWs.AppendLine(String.Format(@"<soap:Body>"));
            spWs.AppendLine(String.Format(@"<SolicitaDescarga xmlns=""http://DescargaMasivaTerceros.sat.gob.mx"">"));
            spWs.AppendLine(String.Format(@"<solicitud "));
            // Must come before AppendSignatureToBody, because it writes the attributes and the
            // closing ">" of the solicitud start tag.
            AppendSolicitudToBody(ref spWs, request);
            AppendSignatureToBody(ref spWs, request);
            spWs.AppendLine(String.Format(@"</solicitud>"));
            spWs.AppendLine(String.Format(@"</SolicitaDescarga>"));
            spWs.AppendLine(String.Format(@"</soap:Body>"));
            spWs.AppendLine(String.Format(@"</soap:Envelope>"));
            // The body is stored as a string; CLS_WebService.SOAP.Invoke sends it.
            var stringbody = spWs.ToString();
            requestPost.CustomSoapRequestString = stringbody;

            return requestPost;
        }

        /// <summary>
        /// Writes the solicitud attributes one per line, then the RfcReceptores child. In the RFC
        /// values only '&amp;' is replaced with &amp;amp;.
        /// </summary>
        private static void AppendSolicitudToBody(ref StringBuilder spWs, SolicitaDescargaService.SolicitudDescargaMasivaTercero request)
        {
            // "s" gives yyyy-MM-ddTHH:mm:ss with no offset or fractional seconds, matching how the
            // dates were truncated when the request was built.
            spWs.AppendLine(String.Format("FechaInicial=\"{0}\"", request.FechaInicial.ToString("s")));
            spWs.AppendLine(String.Format("FechaFinal=\"{0}\"", request.FechaFinal.ToString("s")));
            // A null RfcEmisor yields an empty attribute, because String.Format prints null as
            // empty. RfcSolicitante has no null check, so a null value throws and SendRequestWSSAT
            // returns the error text.
            spWs.AppendLine(String.Format("RfcEmisor=\"{0}\"", request.RfcEmisor?.Replace("&", "&amp;")));
            spWs.AppendLine(String.Format("RfcSolicitante=\"{0}\"", request.RfcSolicitante.Replace("&", "&amp;")));
            // String.Format writes the enum by member name, not by its number.
            spWs.AppendLine(String.Format("TipoSolicitud=\"{0}\"", request.TipoSolicitud));
            // RfcACuentaTerceros is always written empty, and the ">" at the end of this line
            // closes the solicitud start tag.
            spWs.AppendLine(String.Format("RfcACuentaTerceros=\"{0}\">", String.Empty));

            spWs.AppendLine(String.Format(@"<RfcReceptores>"));
            // Only the first receptor is written. A null array, an empty array or a blank first
            // entry all produce an empty RfcReceptor element.
            if (request.RfcReceptores != null && request.RfcReceptores.Length > 0
                && !String.IsNullOrWhiteSpace(request.RfcReceptores[0]?.ToString()))
            {
                spWs.AppendLine(String.Format(@"<RfcReceptor>{0}</RfcReceptor>", request.RfcReceptores[0].ToString().Replace("&", "&amp;")));
            }
            else
            {
                spWs.AppendLine(String.Format(@"<RfcReceptor/>"));
            }

            spWs.AppendLine(String.Format(@"</RfcReceptores>"));
        }

        /// <summary>
        /// Copies the fields of the Signature object into an XML-DSig block. The algorithm URIs are
        /// fixed text here; the Algorithm properties on the object are never read. Every part of
        /// Signature, SignedInfo, Reference and KeyInfo is dereferenced without checks, so any
        /// missing piece throws into the SendRequestWSSAT error string.
        /// </summary>
        private static void AppendSignatureToBody(ref StringBuilder spWs, SolicitaDescargaService.SolicitudDescargaMasivaTercero request)
        {
            // The digest bytes become Base64 text inside DigestValue.
            String Digest = Convert.ToBase64String(request.Signature.SignedInfo.Reference.DigestValue);
            // The offset 0 and full length encode the whole array, the same as the one-argument
            // overload.
            String SigValue = Convert.ToBase64String(request.Signature.SignatureValue, 0, request.Signature.SignatureValue.Length);

            string X509IssuerName = request.Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName;
            string X509SerialNumber = request.Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber;
            // The DER bytes of the certificate, Base64-encoded, go into X509Certificate.
            string X509Certificate = Convert.ToBase64String(request.Signature.KeyInfo.X509Data.X509Certificate, 0, request.Signature.KeyInfo.X509Data.X509Certificate.Length);

            // Declares the xmldsig namespace as the default for Signature and everything it
            // contains, so these children are not in the service namespace.
            spWs.AppendLine(String.Format(@"<Signature xmlns=""http://www.w3.org/2000/09/xmldsig#"">"));//- Inicio Signature
            spWs.AppendLine(String.Format(@"<SignedInfo>"));//- Inicio SignedInfo
            spWs.AppendLine(String.Format(@"<CanonicalizationMethod Algorithm=""http://www.w3.org/TR/2001/REC-xml-c14n20010315""/>"));
            spWs.AppendLine(String.Format(@"<SignatureMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#rsa-sha1""/>"));
            spWs.AppendLine(String.Format(@"<Reference URI="""">"));
            spWs.AppendLine(String.Format(@"<Transforms>"));
            spWs.AppendLine(String.Format(@"<Transform Algorithm=""http://www.w3.org/2000/09/xmldsig#envelopedsignature""/>"));
            spWs.AppendLine(String.Format(@"</Transforms>"));
            spWs.AppendLine(String.Format(@"<DigestMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#sha1""/>"));
            spWs.AppendLine(String.Format(@"<DigestValue>{0}</DigestValue>", Digest));
            spWs.AppendLine(String.Format(@"</Reference>"));
            spWs.AppendLine(String.Format(@"</SignedInfo>"));//- Fin SignedInfo
            spWs.AppendLine(String.Format(@"<SignatureValue>{0}</SignatureValue>", SigValue));
            spWs.AppendLine(String.Format(@"<KeyInfo>"));
            spWs.AppendLine(String.Format(@"<X509Data>"));
            spWs.AppendLine(String.Format(@"<X509IssuerSerial>"));
            spWs.AppendLine(String.Format(@"<X509IssuerName>{0}</X509IssuerName>", X509IssuerName));
            spWs.AppendLine(String.Format(@"<X509SerialNumber>{0}</X509SerialNumber>", X509SerialNumber));
            spWs.AppendLine(String.Format(@"</X509IssuerSerial>"));
            spWs.AppendLine(String.Format(@"<X509Certificate>{0}</X509Certificate>", X509Certificate));
            spWs.AppendLine(String.Format(@"</X509Data>"));
            spWs.AppendLine(String.Format(@"</KeyInfo>"));
            spWs.AppendLine(String.Format(@"</Signature>"));//- Fin Signature
        }
        #endregion

        /// <summary>
        /// Builds the Signature for the older requester client from the PFX at path. DigestValue is
        /// GetCertHash (the SHA-1 hash of the certificate), SignatureValue is the public key bytes,
        /// and KeyInfo carries the issuer name, serial number and raw certificate. The other three
        /// Signature* builders fill the same fields the same way, each against its own proxy types.
        /// </summary>
        public static SATRequester.SignatureType SignatureRequester(string path, string password)
        {
            // Throws, for example, when the file is missing or the password does not open it.
            // Callers catch the exception in their own way.
            X509Certificate2 cert = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            SATRequester.SignatureType signatureType = new SATRequester.SignatureType();
            signatureType.SignedInfo = new SATRequester.SignedInfoType();
            signatureType.SignedInfo.CanonicalizationMethod = new SATRequester.CanonicalizationMethodType();
            signatureType.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.SignatureMethod = new SATRequester.SignatureMethodType();
            signatureType.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.Reference = new SATRequester.ReferenceType
            {
                DigestMethod = new SATRequester.DigestMethodType { Algorithm = "Algorithm" },
                DigestValue = cert.GetCertHash()
            };

            // GetPublicKey returns the encoded public key bytes.
            signatureType.SignatureValue = cert.GetPublicKey();
            // GetSerialNumberString returns the serial number as a hexadecimal string. RawData is
            // the DER encoding of the certificate.
            signatureType.KeyInfo = new SATRequester.KeyInfoType()
            {
                X509Data = new SATRequester.X509DataType
                {
                    X509IssuerSerial = new SATRequester.X509IssuerSerialType
                    {
                        X509IssuerName = cert.IssuerName.Name,
                        X509SerialNumber = cert.GetSerialNumberString()
                    },
                    X509Certificate = cert.RawData
                }
            };

            // A new object is built on every call, so nothing is cached between requests.
            return signatureType;
        }

        /// <summary>
        /// Same field layout as SignatureRequester, built against the SolicitaDescargaService
        /// types. AppendSignatureToBody reads DigestValue, SignatureValue and the KeyInfo fields
        /// from the result.
        /// </summary>
        public static LORVAVEX.MINETRA.Satelites.AuditaNET.Core.SolicitaDescargaService.SignatureType SignatureSolicitaDescargaService(string path, string password)
        {
            // Loads the PFX again from disk on every call, using the static path and password.
            X509Certificate2 cert = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            SolicitaDescargaService.SignatureType signatureType = new SolicitaDescargaService.SignatureType();
            signatureType.SignedInfo = new SolicitaDescargaService.SignedInfoType();
            signatureType.SignedInfo.CanonicalizationMethod = new SolicitaDescargaService.CanonicalizationMethodType();
            signatureType.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.SignatureMethod = new SolicitaDescargaService.SignatureMethodType();
            signatureType.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.Reference = new SolicitaDescargaService.ReferenceType
            {
                DigestMethod = new SolicitaDescargaService.DigestMethodType { Algorithm = "Algorithm" },
                DigestValue = cert.GetCertHash()
            };

            signatureType.SignatureValue = cert.GetPublicKey();
            signatureType.KeyInfo = new SolicitaDescargaService.KeyInfoType()
            {
                X509Data = new SolicitaDescargaService.X509DataType
                {
                    X509IssuerSerial = new SolicitaDescargaService.X509IssuerSerialType
                    {
                        X509IssuerName = cert.IssuerName.Name,
                        X509SerialNumber = cert.GetSerialNumberString()
                    },
                    X509Certificate = cert.RawData
                }
            };

            return signatureType;
        }
        #endregion

        #region "SAT.VERIFICAR - OLD"
        /// <summary>
        /// Verifica la solicitud hacia SAT y actualiza los parámetros en objeto "SolicitudInfo"
        /// </summary>
        /// <param name="SolicitudInfo"></param>
        /// <returns></returns>
        [Obsolete("Este método quedó en desuso, ya que en 2022 el SAT cambió internamente sus WebServices, y cambiamos el código, pero con la misma url. (A este le pusimos OLD para marcarlo)")]
        public static CLS_VerificacionInfo VerifyRequestWSSAT_OLD(ref CLS_SolicitudInfo SolicitudInfo)
        {
            // Any failure, from the PFX, the token, the service or the mapping, returns null and
            // the exception message is discarded.
            try
            {
                // Must precede GetToken and SignatureVerifier, which read the static path and
                // password it sets.
                FileNamePfX = GetOrCreatePFX();
                var Token = GetToken(FileNamePfX, PasswordPfx);

                // IdSolicitud must be the value SendRequestWSSAT wrote back into SolicitudInfo.
                SATVerifier.VerificaSolicitudDescargaMasivaTercero peticion = new SATVerifier.VerificaSolicitudDescargaMasivaTercero
                {
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    Signature = SignatureVerifier(FileNamePfX, PasswordPfx),
                };

                // This older path uses the factory's binding as supplied, without the ten-minute
                // timeouts and 1 GiB limits set elsewhere.
                CLS_CustomChannelFactory<SATVerifier.IVerificaSolicitudDescargaService> spC = new CLS_CustomChannelFactory<SATVerifier.IVerificaSolicitudDescargaService>();
                SATVerifier.VerificaSolicitudDescargaServiceClient cliVerD = new SATVerifier.VerificaSolicitudDescargaServiceClient((BasicHttpBinding)spC.Endpoint.Binding, spC.Endpoint.Address);

                SATVerifier.RespuestaVerificaSolicitudDescMasTercero respuesta = null;
                using (new OperationContextScope(cliVerD.InnerChannel))
                {
                    System.ServiceModel.Channels.HttpRequestMessageProperty httpRequest = new System.ServiceModel.Channels.HttpRequestMessageProperty();
                    // The token is sent without URL-decoding.
                    httpRequest.Headers["Authorization"] = "WRAP access_token=\"" + Token + "\"";
                    OperationContext.Current.OutgoingMessageProperties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name] = httpRequest;

                    respuesta = cliVerD.VerificaSolicitudDescarga(peticion);
                }

                // A null response becomes an exception and ends as a null return.
                if (respuesta == null)
                    throw new Exception("No se obtuvo la respuesta de la verificación");

                // Each package id returned by the service becomes its own CLS_PaqueteInfo. With no
                // ids, the list stays empty rather than null.
                List<CLS_PaqueteInfo> sPaquetes = new List<CLS_PaqueteInfo>();
                if (respuesta.IdsPaquetes != null)
                {
                    foreach (var idPa in respuesta.IdsPaquetes)
                        sPaquetes.Add(new CLS_PaqueteInfo { IdPaquete = idPa });
                }

                // IdsPaquete joins the ids with "|"; for example, ids A and B give "A|B". It is an
                // empty string when the service sent none.
                CLS_VerificacionInfo respuestaInfo = new CLS_VerificacionInfo
                {
                    EstadoSolicitud = respuesta.EstadoSolicitud.ToString(),
                    CodigoEstadoSolicitud = respuesta.CodigoEstadoSolicitud,
                    CodEstatus = respuesta.CodEstatus,
                    Mensaje = respuesta.Mensaje,
                    NumeroCFDIs = respuesta.NumeroCFDIs,
                    RFCSolicitante = SolicitudInfo.RFCSolicitante,
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    IdsPaquete = respuesta.IdsPaquetes == null ? String.Empty : String.Join("|", respuesta.IdsPaquetes),
                    Paquetes = sPaquetes,
                    EstatusAuditaNET = respuesta.EstadoSolicitud
                };

                // EstadoSolicitud is cast numerically to CLS_SolicitudInfo.Estatus, so the two
                // enums must share values. Enum.GetName returns null for a value that enum does
                // not define.
                SolicitudInfo.EstatusAuditaNET = (CLS_SolicitudInfo.Estatus)respuestaInfo.EstatusAuditaNET;
                SolicitudInfo.DescEstatusAuditaNET = Enum.GetName(typeof(CLS_SolicitudInfo.Estatus), SolicitudInfo.EstatusAuditaNET);

                // The same status also goes back through ref into SolicitudInfo.
                return respuestaInfo;
            }
            catch (Exception ex)
            {
                // The caller only sees null and must treat that as "verification unavailable".
                return null;
            }
        }
        #endregion

        #region "SAT.VERIFICAR"
        /// <summary>
        /// Verifica la solicitud hacia SAT y actualiza los parámetros en objeto "SolicitudInfo"
        /// </summary>
        /// <param name="SolicitudInfo"></param>
        /// <returns></returns>
        public static CLS_VerificacionInfo VerifyRequestWSSAT(ref CLS_SolicitudInfo SolicitudInfo)
        {
            /*
             *  En un lapso de pocas semanas, el SAT hizo cambios en sus webservices que nos tomó totalmente por sorpresa,
             *  como los clientes locos querían tener descarga, nos pusimos a actualizar todo el código el mismo día para poder tener
             *  nuevamente la funcionalidad, que para nuestra suerte el SAT no cambió la URL de los archivos wsdl de sus WebServices,
             *  si no que hizo los cambios en los objetos que requiere el WebService.
             *  
             *  Fecha del cambio: 08/11/2022
             *  
             * */

            try
            {
                // Same flow and result mapping as the older version, but with
                // SignatureVerifierService and a binding given ten-minute timeouts and 1 GiB
                // limits. Any exception still ends in a null return.
                FileNamePfX = GetOrCreatePFX();
                var Token = GetToken(FileNamePfX, PasswordPfx);

                VerificaSolicitudDescargaService.VerificaSolicitudDescargaMasivaTercero peticion = new VerificaSolicitudDescargaService.VerificaSolicitudDescargaMasivaTercero
                {
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    Signature = SignatureVerifierService(FileNamePfX, PasswordPfx),
                };


                // The factory supplies the endpoint address and binding for the verification
                // contract.
                CLS_CustomChannelFactory<VerificaSolicitudDescargaService.IVerificaSolicitudDescargaService> spC = new CLS_CustomChannelFactory<VerificaSolicitudDescargaService.IVerificaSolicitudDescargaService>();

                #region Configuración del headers
                // Timeouts and size limits are set before the client is created so the client uses
                // them; the buffer size and maximum message size stay equal.
                BasicHttpBinding oB = (BasicHttpBinding)spC.Endpoint.Binding;
                oB.CloseTimeout = new TimeSpan(0, 10, 0);
                oB.OpenTimeout = new TimeSpan(0, 10, 0);
                oB.SendTimeout = new TimeSpan(0, 10, 0);
                oB.MaxReceivedMessageSize = 1073741824L;
                oB.MaxBufferSize = 1073741824;
                #endregion


                // The client is built from the modified binding and the factory's address.
                VerificaSolicitudDescargaService.VerificaSolicitudDescargaServiceClient cliVerD = new VerificaSolicitudDescargaService.VerificaSolicitudDescargaServiceClient(oB, spC.Endpoint.Address);

                VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero respuesta = null;
                // The Authorization property only applies to calls made inside this scope on this
                // channel.
                using (new OperationContextScope(cliVerD.InnerChannel))
                {
                    System.ServiceModel.Channels.HttpRequestMessageProperty httpRequest = new System.ServiceModel.Channels.HttpRequestMessageProperty();
                    // The token is sent raw in the WRAP header.
                    httpRequest.Headers["Authorization"] = "WRAP access_token=\"" + Token + "\"";
                    OperationContext.Current.OutgoingMessageProperties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name] = httpRequest;
                    // The call runs inside the scope so the header travels with it.
                    respuesta = cliVerD.VerificaSolicitudDescarga(peticion);
                }

                // A null response becomes an exception and the method returns null.
                if (respuesta == null)
                    throw new Exception("No se obtuvo la respuesta de la verificación");

                // An empty list, never null, when the service returns no package ids.
                List<CLS_PaqueteInfo> sPaquetes = new List<CLS_PaqueteInfo>();
                if (respuesta.IdsPaquetes != null)
                {
                    foreach (var idPa in respuesta.IdsPaquetes)
                        sPaquetes.Add(new CLS_PaqueteInfo { IdPaquete = idPa });
                }

                // IdsPaquete is the ids joined with "|", or an empty string when there are none.
                CLS_VerificacionInfo respuestaInfo = new CLS_VerificacionInfo
                {
                    EstadoSolicitud = respuesta.EstadoSolicitud.ToString(),
                    CodigoEstadoSolicitud = respuesta.CodigoEstadoSolicitud,
                    CodEstatus = respuesta.CodEstatus,
                    Mensaje = respuesta.Mensaje,
                    NumeroCFDIs = respuesta.NumeroCFDIs,
                    RFCSolicitante = SolicitudInfo.RFCSolicitante,
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    IdsPaquete = respuesta.IdsPaquetes == null ? String.Empty : String.Join("|", respuesta.IdsPaquetes),
                    Paquetes = sPaquetes,
                    EstatusAuditaNET = respuesta.EstadoSolicitud
                };

                // Numeric cast between enums; DescEstatusAuditaNET becomes null if the value has
                // no name in CLS_SolicitudInfo.Estatus.
                SolicitudInfo.EstatusAuditaNET = (CLS_SolicitudInfo.Estatus)respuestaInfo.EstatusAuditaNET;
                SolicitudInfo.DescEstatusAuditaNET = Enum.GetName(typeof(CLS_SolicitudInfo.Estatus), SolicitudInfo.EstatusAuditaNET);

                // The same status has also been written back to SolicitudInfo through ref.
                return respuestaInfo;
            }
            catch (Exception ex)
            {
                // Exception details are dropped here; only the null return reaches the caller.
                return null;
            }
        }
        #endregion

        /// <summary>
        /// SATVerifier and VerificaSolicitudDescargaService are both aliases for
        /// ConnectorSATCore.VerificaSolicitudDescargaService. This method and
        /// SignatureVerifierService therefore build identical objects of the same type.
        /// </summary>
        public static SATVerifier.SignatureType SignatureVerifier(string path, string password)
        {
            // A wrong password or missing file throws, and the verify methods turn that into null.
            X509Certificate2 cert = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            SATVerifier.SignatureType signatureType = new SATVerifier.SignatureType();
            signatureType.SignedInfo = new SATVerifier.SignedInfoType();
            signatureType.SignedInfo.CanonicalizationMethod = new SATVerifier.CanonicalizationMethodType();
            signatureType.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.SignatureMethod = new SATVerifier.SignatureMethodType();
            signatureType.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.Reference = new SATVerifier.ReferenceType
            {
                DigestMethod = new SATVerifier.DigestMethodType { Algorithm = "Algorithm" },
                DigestValue = cert.GetCertHash()
            };

            // SignatureValue holds the public key bytes, as in the other builders.
            signatureType.SignatureValue = cert.GetPublicKey();
            signatureType.KeyInfo = new SATVerifier.KeyInfoType()
            {
                X509Data = new SATVerifier.X509DataType
                {
                    X509IssuerSerial = new SATVerifier.X509IssuerSerialType
                    {
                        X509IssuerName = cert.IssuerName.Name,
                        X509SerialNumber = cert.GetSerialNumberString()
                    },
                    X509Certificate = cert.RawData
                }
            };

            // A fresh object on each call; nothing is cached.
            return signatureType;
        }

        /// <summary>
        /// Genera el objeto signature para el webservice de .net de verificar del SAT
        /// </summary>
        /// <param name="path"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static VerificaSolicitudDescargaService.SignatureType SignatureVerifierService(string path, string password)
        {
            // Loads the same PFX each call from the static path and password passed in by
            // VerifyRequestWSSAT.
            X509Certificate2 cert = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            VerificaSolicitudDescargaService.SignatureType signatureType = new VerificaSolicitudDescargaService.SignatureType();
            signatureType.SignedInfo = new VerificaSolicitudDescargaService.SignedInfoType();
            signatureType.SignedInfo.CanonicalizationMethod = new VerificaSolicitudDescargaService.CanonicalizationMethodType();
            signatureType.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.SignatureMethod = new VerificaSolicitudDescargaService.SignatureMethodType();
            signatureType.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.Reference = new VerificaSolicitudDescargaService.ReferenceType
            {
                DigestMethod = new VerificaSolicitudDescargaService.DigestMethodType { Algorithm = "Algorithm" },
                DigestValue = cert.GetCertHash()
            };

            // SignatureValue holds the public key bytes, as in the other builders.
            signatureType.SignatureValue = cert.GetPublicKey();
            signatureType.KeyInfo = new VerificaSolicitudDescargaService.KeyInfoType()
            {
                X509Data = new VerificaSolicitudDescargaService.X509DataType
                {
                    X509IssuerSerial = new VerificaSolicitudDescargaService.X509IssuerSerialType
                    {
                        X509IssuerName = cert.IssuerName.Name,
                        X509SerialNumber = cert.GetSerialNumberString()
                    },
                    X509Certificate = cert.RawData
                }
            };

            // Returned to VerifyRequestWSSAT for the WCF client to serialize.
            return signatureType;
        }

        #region "SAT.DESCARGAR"
        /// <summary>
        /// Downloads every package listed in the stored verification for SolicitudInfo.IdSolicitud.
        /// Each package is written as
        /// &lt;PathDownload&gt;\&lt;IdSolicitud&gt;\&lt;IdPaquete&gt;.zip. A failure on one package
        /// is appended to ErrorMssgOutput and the loop moves on, so the returned list holds only
        /// the packages that succeeded. A failure before the loop returns an empty list.
        /// </summary>
        public static List<CLS_DescargaInfo> DownloadFromSWSAT(ref CLS_SolicitudInfo SolicitudInfo, string PathDownload, ref string ErrorMssgOutput)
        {
            List<CLS_DescargaInfo> peticiones = new List<CLS_DescargaInfo>();

            try
            {
                #region ObtenerVerificacionInfo
                CLS_Verificacion_BAL spBVer = new CLS_Verificacion_BAL();
                // The filter is a text condition "IdSolicitud='<id>'" with single quotes doubled;
                // for example, O'X becomes 'O''X'. A null id gives an empty value between the
                // quotes.
                var Verificacion = spBVer.GetEntityObjectByFilter(String.Format("{0}='{1}'", "IdSolicitud", SolicitudInfo.IdSolicitud?.Replace("'", "''")));

                // A missing verification, a null package list and an empty package list all throw
                // into the outer catch, which leaves the result list empty.
                if (Verificacion == null)
                    throw new Exception("No se encontró la información de la verificación de la solicitud");

                if (Verificacion.Paquetes == null)
                    throw new Exception("No se encontraron los paquetes de la solicitud");

                if (Verificacion.Paquetes.Count == 0)
                    throw new Exception("No se encontraron los paquetes de la solicitud");

                #endregion

                // Only the PFX is prepared here; a token is requested inside the loop, once per
                // package.
                FileNamePfX = GetOrCreatePFX();

                // Path.Combine throws on a null IdSolicitud, and that error goes to
                // ErrorMssgOutput.
                var Path = System.IO.Path.Combine(PathDownload, SolicitudInfo.IdSolicitud);

                if (!Directory.Exists(Path))
                    Directory.CreateDirectory(Path);

                SATDownloader.PeticionDescargaMasivaTerceros request;

                // One factory and one client serve all packages in the loop.
                CLS_CustomChannelFactory<SATDownloader.IDescargaMasivaTercerosService> spC = new CLS_CustomChannelFactory<SATDownloader.IDescargaMasivaTercerosService>();


                #region Configuración Descarga
                // Ten-minute timeouts, and 1 GiB message and buffer limits kept equal for the
                // buffered binding.
                BasicHttpBinding oB = (BasicHttpBinding)spC.Endpoint.Binding;
                oB.CloseTimeout = new TimeSpan(0, 10, 0);
                oB.OpenTimeout = new TimeSpan(0, 10, 0);
                oB.SendTimeout = new TimeSpan(0, 10, 0);
                oB.MaxReceivedMessageSize = 1073741824L;
                oB.MaxBufferSize = 1073741824;
                #endregion

                // The client is reused; each package opens its own OperationContextScope on its
                // channel.
                SATDownloader.DescargaMasivaTercerosServiceClient cliD = new SATDownloader.DescargaMasivaTercerosServiceClient(oB, spC.Endpoint.Address);

                SATDownloader.RespuestaDescargaMasivaTerceros result = null;
                // Packages are processed in the order stored in the verification.
                foreach (var package in Verificacion.Paquetes)
                {
                    try
                    {
                        // A new token and signature are created for every package, so each
                        // download authenticates again.
                        var Token = GetToken(FileNamePfX, PasswordPfx);
                        request = new SATDownloader.PeticionDescargaMasivaTerceros
                        {
                            IdPaquete = package.IdPaquete,
                            RfcSolicitante = SolicitudInfo.RFCSolicitante,
                            Signature = SignatureDownloader(FileNamePfX, PasswordPfx),
                        };

                        // The Authorization header only applies to calls made within this scope.
                        using (new OperationContextScope(cliD.InnerChannel))
                        {
                            System.ServiceModel.Channels.HttpRequestMessageProperty httpRequest = new System.ServiceModel.Channels.HttpRequestMessageProperty();
                            httpRequest.Headers["Authorization"] = "WRAP access_token=\"" + Token + "\"";
                            OperationContext.Current.OutgoingMessageProperties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name] = httpRequest;
                            // The zip content arrives as a stream through the out parameter of
                            // Descargar.
                            System.IO.Stream resStream;
                            result = cliD.Descargar(request, out resStream);

                            // A null result, a null stream and a non-"5000" CodEstatus each throw.
                            // The inner catch records the message, and no file is written for that
                            // package.
                            if (result == null)
                                throw new Exception(String.Format("No se pudo obtener respuesta del IdPaquete {0}|{1}", package.IdPaquete, Environment.NewLine));

                            if (resStream == null)
                                throw new Exception(String.Format("No se pudo obtener el archivo zip del IdPaquete {0}|{1}", package.IdPaquete, Environment.NewLine));

                            // The message includes the package id, CodEstatus and Mensaje, each
                            // separated by a newline.
                            if (result.CodEstatus != "5000")
                                throw new Exception(String.Format("No se pudo obtener el IdPaquete {0}.{3} CodEstatus:{1} {3} Mensaje:{2}| {3}", package.IdPaquete, result.CodEstatus, result.Mensaje, Environment.NewLine));

                            // The file name is the package id plus ".zip". The path uses a literal
                            // backslash separator instead of Path.Combine.
                            var nomZip = String.Format("{0}.zip", package.IdPaquete);
                            var rutaZip = String.Format("{0}\\{1}", Path, nomZip);

                            // File.Create replaces any existing file with the same name, so
                            // downloading a package again overwrites its zip.
                            FileStream writeStream = File.Create(rutaZip);
                            resStream.CopyTo(writeStream);
                            writeStream.Close();

                            // Only packages that passed every check above are added.
                            peticiones.Add(new CLS_DescargaInfo { CodEstatus = result.CodEstatus, Mensaje = result.Mensaje, IdPaquete = package.IdPaquete, IdSolicitud = SolicitudInfo.IdSolicitud, RFCSolicitante = SolicitudInfo.RFCSolicitante, NombreZip = nomZip, RutaZip = rutaZip });
                        }
                        // Processes pending Windows Forms messages between packages. Handlers may
                        // therefore run in the middle of this method.
                        Application.DoEvents();
                    }
                    catch (Exception ex)
                    {
                        // Messages from all failed packages are concatenated in order; += also
                        // works when ErrorMssgOutput starts as null.
                        ErrorMssgOutput += ex.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors before the loop, such as a missing verification or a PFX or directory
                // failure, land here.
                ErrorMssgOutput += ex.Message;
            }

            // May be shorter than the package list, or empty, while ErrorMssgOutput explains what
            // is missing.
            return peticiones;
        }



        /// <summary>
        /// Downloads the single package iPaquete, with the same steps and checks as one pass of the
        /// DownloadFromSWSAT loop, but without reading the stored verification. On any failure it
        /// returns the empty CLS_DescargaInfo created at the start, not null, and the message is
        /// appended to ErrorMssgOutput.
        /// </summary>
        public static CLS_DescargaInfo DownloadFromSWSATOneByOne(ref CLS_SolicitudInfo SolicitudInfo, string PathDownload, ref string ErrorMssgOutput, CLS_PaqueteInfo iPaquete)
        {
            // Kept as the return value when anything fails, so callers must check its fields or
            // ErrorMssgOutput, not test for null.
            CLS_DescargaInfo peticione = new CLS_DescargaInfo();
            try
            {
                // Sets the static PFX path and password before GetToken and SignatureDownloader
                // read them.
                FileNamePfX = GetOrCreatePFX();
                // The target folder is <PathDownload>\<IdSolicitud>, the same layout as
                // DownloadFromSWSAT.
                var Path = System.IO.Path.Combine(PathDownload, SolicitudInfo.IdSolicitud);

                if (!Directory.Exists(Path))
                    Directory.CreateDirectory(Path);

                SATDownloader.PeticionDescargaMasivaTerceros request;

                CLS_CustomChannelFactory<SATDownloader.IDescargaMasivaTercerosService> spC = new CLS_CustomChannelFactory<SATDownloader.IDescargaMasivaTercerosService>();
                // Ten-minute timeouts and 1 GiB limits, matching DownloadFromSWSAT.
                BasicHttpBinding oB = (BasicHttpBinding)spC.Endpoint.Binding;
                oB.CloseTimeout = new TimeSpan(0, 10, 0);
                oB.OpenTimeout = new TimeSpan(0, 10, 0);
                oB.SendTimeout = new TimeSpan(0, 10, 0);
                oB.MaxReceivedMessageSize = 1073741824L;
                oB.MaxBufferSize = 1073741824;

                // A new client is created for each call of this method.
                SATDownloader.DescargaMasivaTercerosServiceClient cliD = new SATDownloader.DescargaMasivaTercerosServiceClient(oB, spC.Endpoint.Address);

                SATDownloader.RespuestaDescargaMasivaTerceros result = null;
                try
                {
                    // A fresh token for this package.
                    var Tokenn = GetToken(FileNamePfX, PasswordPfx);
                    request = new SATDownloader.PeticionDescargaMasivaTerceros
                    {
                        IdPaquete = iPaquete.IdPaquete,
                        RfcSolicitante = SolicitudInfo.RFCSolicitante,
                        Signature = SignatureDownloader(FileNamePfX, PasswordPfx),
                    };

                    // Header and call both go inside this scope on the client's channel.
                    using (new OperationContextScope(cliD.InnerChannel))
                    {
                        System.ServiceModel.Channels.HttpRequestMessageProperty httpRequest = new System.ServiceModel.Channels.HttpRequestMessageProperty();
                        httpRequest.Headers["Authorization"] = "WRAP access_token=\"" + Tokenn + "\"";
                        OperationContext.Current.OutgoingMessageProperties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name] = httpRequest;
                        System.IO.Stream resStream;
                        // The zip arrives as a stream through the out parameter.
                        result = cliD.Descargar(request, out resStream);

                        // Null result, null stream and a CodEstatus other than "5000" each throw
                        // to the inner catch.
                        if (result == null)
                            throw new Exception(String.Format("No se pudo obtener respuesta del IdPaquete {0}|{1}", iPaquete.IdPaquete, Environment.NewLine));

                        if (resStream == null)
                            throw new Exception(String.Format("No se pudo obtener el archivo zip del IdPaquete {0}|{1}", iPaquete.IdPaquete, Environment.NewLine));

                        if (result.CodEstatus != "5000")
                            throw new Exception(String.Format("No se pudo obtener el IdPaquete {0}.{3} CodEstatus:{1} {3} Mensaje:{2}| {3}", iPaquete.IdPaquete, result.CodEstatus, result.Mensaje, Environment.NewLine));

                        // Same naming as the batch method, so a package downloaded both ways goes
                        // to the same file and is overwritten.
                        var nomZip = String.Format("{0}.zip", iPaquete.IdPaquete);
                        var rutaZip = String.Format("{0}\\{1}", Path, nomZip);

                        // File.Create replaces any existing zip with this name.
                        FileStream writeStream = File.Create(rutaZip);
                        resStream.CopyTo(writeStream);
                        writeStream.Close();

                        // Only reached when every check passed; this replaces the empty object
                        // returned on failure.
                        peticione = new CLS_DescargaInfo { CodEstatus = result.CodEstatus, Mensaje = result.Mensaje, IdPaquete = iPaquete.IdPaquete, IdSolicitud = SolicitudInfo.IdSolicitud, RFCSolicitante = SolicitudInfo.RFCSolicitante, NombreZip = nomZip, RutaZip = rutaZip };
                    }
                    // Processes pending Windows Forms messages before returning.
                    Application.DoEvents();
                }
                catch (Exception ex)
                {
                    // Call failures, failed status checks and file errors are appended here.
                    ErrorMssgOutput += ex.Message;
                }
            }
            catch (Exception ex)
            {
                // PFX, path and binding errors are appended here.
                ErrorMssgOutput += ex.Message;
            }

            return peticione;
        }

        /// <summary>
        /// Builds the Signature for the download client with the same field values as the other
        /// builders: the certificate hash, the public key bytes, the issuer name, the serial number
        /// and the raw certificate.
        /// </summary>
        public static SATDownloader.SignatureType SignatureDownloader(string path, string password)
        {
            // Throws if the PFX cannot be opened; the download methods record that in
            // ErrorMssgOutput.
            X509Certificate2 cert = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            SATDownloader.SignatureType signatureType = new SATDownloader.SignatureType();
            signatureType.SignedInfo = new SATDownloader.SignedInfoType();
            signatureType.SignedInfo.CanonicalizationMethod = new SATDownloader.CanonicalizationMethodType();
            signatureType.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.SignatureMethod = new SATDownloader.SignatureMethodType();
            signatureType.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            signatureType.SignedInfo.Reference = new SATDownloader.ReferenceType
            {
                DigestMethod = new SATDownloader.DigestMethodType { Algorithm = "Algorithm" },
                DigestValue = cert.GetCertHash()
            };

            // SignatureValue holds the public key bytes, as in the other builders.
            signatureType.SignatureValue = cert.GetPublicKey();
            signatureType.KeyInfo = new SATDownloader.KeyInfoType()
            {
                X509Data = new SATDownloader.X509DataType
                {
                    X509IssuerSerial = new SATDownloader.X509IssuerSerialType
                    {
                        X509IssuerName = cert.IssuerName.Name,
                        X509SerialNumber = cert.GetSerialNumberString()
                    },
                    X509Certificate = cert.RawData
                }
            };

            // A new object is built for every package downloaded.
            return signatureType;
        }

        #endregion

        #region "SAT.AUTENTICAR"
        /// <summary>
        /// Authenticates against the SAT authentication service, with the PFX at FileName as the
        /// client certificate, and returns the token string that Autentica gives back. Every caller
        /// wraps this token in a WRAP Authorization header.
        /// </summary>
        public static string GetToken(string FileName, string Pass)
        {
            // The factory supplies the endpoint for the IAutenticacion contract; its binding is
            // then changed below.
            CLS_CustomChannelFactory<IAutenticacion> CustomSpc = new CLS_CustomChannelFactory<IAutenticacion>();
            #region Opciones del header
            BasicHttpBinding oB = (BasicHttpBinding)CustomSpc.Endpoint.Binding;
            oB.CloseTimeout = new TimeSpan(0, 10, 0);
            oB.OpenTimeout = new TimeSpan(0, 10, 0);
            oB.SendTimeout = new TimeSpan(0, 10, 0);
            oB.MaxReceivedMessageSize = 1073741824L;
            oB.MaxBufferSize = 1073741824;
            // TransportWithMessageCredential uses HTTPS for the transport and attaches the client
            // certificate to the message. Certificate credentials are set for both the message and
            // the transport.
            oB.Security = new BasicHttpSecurity
            {
                Message = new BasicHttpMessageSecurity
                {
                    ClientCredentialType = BasicHttpMessageCredentialType.Certificate
                },
                Mode = BasicHttpSecurityMode.TransportWithMessageCredential,
                Transport = new HttpTransportSecurity
                {
                    ClientCredentialType = HttpClientCredentialType.Certificate
                }
            };
            #endregion

            // The client is created with the binding that now has the security settings above.
            AutenticacionClient ClientA = new AutenticacionClient(oB, CustomSpc.Endpoint.Address);
            // This replaces the process-wide server certificate callback, so every later HTTPS
            // connection in the process accepts a server certificate only when there are no SSL
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)((s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
            // Loads the PFX on each call; a wrong password or missing file throws to the caller.
            X509Certificate2 cert = new X509Certificate2(FileName, Pass, X509KeyStorageFlags.DefaultKeySet);
            ClientA.ClientCredentials.ClientCertificate.Certificate = cert;
            // No caching: every call performs a new authentication round trip.
            string token = ClientA.Autentica();
            return token;
        }
        #endregion

        #region Utilerias

        //Crear o retornar la ruta de la FIEL PFX extraída
        public static string GetOrCreatePFX()
        {
            // Gets the PFX from CLS_FIEL_BAL, writes it to disk so that X509Certificate2 can load
            // it by path, stores its password in PasswordPfx, and returns the file path. Any
            // failure is rethrown with the "GetOrCreatePFX:" prefix.
            try
            {
                CLS_FIEL_BAL spBFIEL = new CLS_FIEL_BAL("");
                // A null return is treated as a failure to build the PFX.
                LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_FIEL_Info.PFX objPfx = spBFIEL.GetPfx();//obtener .pfx

                // This message tells the user to check the FIEL files and password, since those
                // are the inputs used to build the PFX.
                if (objPfx == null)
                    throw new Exception("No fue posible generar el PFX. Favor de revisar sus archivos de fiel, y que la contraseña sea correcta.");

                // The file must exist on disk before the path is returned, because callers open it
                // by that path.
                objPfx.SaveToDisk();//Guardamos al disco

                // Setting this static is the side effect that GetToken and the Signature* builders
                // depend on.
                PasswordPfx = objPfx.Password;

                // Stored by callers in FileNamePfX.
                return objPfx.PfxFilePath;

            }
            catch (Exception ex)
            {
                // Only the message is kept; the original exception is not attached as the inner
                // exception.
                throw new Exception(String.Format("GetOrCreatePFX: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Combines DER certificate bytes and an encrypted private key into PKCS#12 bytes. The PFX
        /// is protected with the same password that decrypts the key. Any failure, such as a wrong
        /// password or unreadable input, returns null.
        /// </summary>
        public static byte[] CerKey2Pfx(byte[] DataCer, byte[] DataKey, string keyPass)
        {
            try
            {
                byte[] pfxBin = null;

                // Parses the certificate bytes with .NET before handing the certificate to
                // BouncyCastle.
                X509Certificate2 cert = new X509Certificate2(DataCer);
                // Decrypts the private key with keyPass; a wrong password throws and the method
                // returns null.
                Org.BouncyCastle.Crypto.AsymmetricKeyParameter bcKey = Org.BouncyCastle.Security.PrivateKeyFactory.DecryptKey(keyPass.ToCharArray(), new MemoryStream(DataKey));
                // Converts the .NET certificate into its BouncyCastle form so it can be stored in
                // the Pkcs12Store.
                var bcCert = new Org.BouncyCastle.X509.X509Certificate(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).CertificateStructure);

                // The chain stored with the key holds exactly one certificate.
                var certs = new Org.BouncyCastle.Pkcs.X509CertificateEntry[1];
                certs[0] = new Org.BouncyCastle.Pkcs.X509CertificateEntry(bcCert);


                var pfxStore = new Org.BouncyCastle.Pkcs.Pkcs12Store();
                // Pairs the decrypted key with the one-certificate chain in a single key entry.
                pfxStore.SetKeyEntry("", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(bcKey), certs);

                using (MemoryStream ms = new MemoryStream())
                {
                    // Saves the store protected with keyPass, using a SecureRandom for the random
                    // values encryption needs.
                    pfxStore.Save(ms, keyPass.ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
                    pfxBin = ms.ToArray();
                }

                // Re-encodes the PKCS#12 bytes with definite-length encoding, using the same
                // password.
                var az = Org.BouncyCastle.Pkcs.Pkcs12Utilities.ConvertToDefiniteLength(pfxBin, keyPass.ToCharArray());

                return az;
            }
            catch (Exception ex)
            {
                // Callers only see null on failure; the cause is discarded.
                return null;
            }
        }

        /// <summary>
        /// Verifica la existencia de una ventana según el código otorgado, y si existe la hace enfocar en la vista y cambia su estado a Restore
        /// </summary>
        /// <param name="_TextForm"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public string CreateTagForm(string _TextForm, string code)
        {
            // Builds the title "<text>|[<code>]"; for example, text Clientes and code 7 give
            // "Clientes|[7]". If a window with exactly that title exists, the method brings it
            // forward and returns an empty string; otherwise it returns the title.
            string titleToFind = String.Format("{0}|[{1}]", _TextForm, code);
            // With no process of this name running, the loop is skipped and the title is returned.
            Process[] ps = Process.GetProcessesByName("Auditanet");
            // FindWindow does not use p, so every pass searches all top-level windows for the same
            // title, and the first match returns.
            foreach (Process p in ps)
            {
                // Matching is on the exact window title; a window with any other title returns 0.
                int hWnd = FindWindow(null, titleToFind);
                if (hWnd != 0)
                {
                    // Errors while focusing or showing the window are ignored, and the method
                    // still reports the window as found.
                    try
                    {
                        SetForegroundWindow(hWnd);
                        ShowWindow((IntPtr)hWnd, 9);
                    }
                    catch
                    {
                    }
                    // An empty string tells the caller that the window already exists.
                    return String.Empty;
                }
            }

            // Reached when no window with this title was found; the title is returned to the
            // caller.
            return titleToFind;
        }

        #endregion

    }
}
