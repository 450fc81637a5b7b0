using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Net;
using System.Text;
using System.IO;
using System.Linq;

namespace ConnectorSATCore.BusinessLayer
{
    /// <summary>
    /// Container for the hand-built SOAP client. It builds envelopes as text and posts them with
    /// HttpWebRequest, without WCF.
    /// </summary>
    public class CLS_WebService
    {
        /// <summary>
        /// Metodos de servicios web bajo el protocolo SOAP.
        /// </summary>
        public class SOAP
        {
            /// <summary>
            /// Namespace por default que se utilizará para ejecutar los web services.
            /// </summary>
            public const string DefaultNameSpace = "http://tempuri.org/";

            #region Enums

            /// <summary>
            /// Versiones del protocolo SOAP disponibles.
            /// </summary>
            public enum eSoapVersion
            {
                /// <summary>
                /// Soap 1.1
                /// </summary>
                Soap11 = 0,
                /// <summary>
                /// Soap 1.2
                /// </summary>
                Soap12 = 1
            }

            #endregion

            #region Constructors
            /// <summary>
            /// Inicializa una nueva instancia de la clase Soap.
            /// </summary>
            /// <param name="url">Dirección url del servicio web.</param>
            public SOAP(string url)
            {
                m_Url = url;
            }
            /// <summary>
            /// Inicializa una nueva instancia de la clase Soap.
            /// </summary>
            /// <param name="url">Dirección url del servicio web.</param>
            /// <param name="Xmlns">Dirección namespace requerida.</param>
            public SOAP(string url, string Xmlns)
            {
                m_Url = url;
                // A blank namespace keeps DefaultNameSpace.
                if (!string.IsNullOrWhiteSpace(Xmlns))
                {
                    m_Xmlns = Xmlns;
                }
            }
            /// <summary>
            /// Inicializa una nueva instancia de la clase Soap.
            /// </summary>
            /// <param name="url">Dirección url del servicio web.</param>
            /// <param name="SoapVersion">Versión del protocolo Soap.</param>
            public SOAP(string url, eSoapVersion SoapVersion)
            {
                m_Url = url;
                m_SoapVersion = SoapVersion;
            }

            /// <summary>
            /// Inicializa una nueva instancia de la clase Soap.
            /// </summary>
            /// <param name="url">Dirección url del servicio web.</param>
            /// <param name="Xmlns">Dirección namespace requerida.</param>
            /// <param name="SoapVersion">Versión del protocolo Soap.</param>
            public SOAP(string url, string Xmlns, eSoapVersion SoapVersion)
            {
                m_Url = url;
                m_SoapVersion = SoapVersion;
                if (!string.IsNullOrWhiteSpace(Xmlns))
                {
                    m_Xmlns = Xmlns;
                }
            }

            #endregion

            #region Properties
            /// <summary>
            /// Versión del proptocolo Soap.
            /// </summary>
            public eSoapVersion SoapVersion
            {
                get
                {
                    return m_SoapVersion;
                }
            }
            /// <summary>
            /// Constructors that take no version use SOAP 1.1.
            /// </summary>
            private eSoapVersion m_SoapVersion = eSoapVersion.Soap11;

            /// <summary>
            /// Url del servicio web.
            /// </summary>
            public string Url
            {
                get
                {
                    return m_Url;
                }
            }
            private string m_Url;

            /// <summary>
            /// Url del Namespace del servicio web.
            /// </summary>
            public string Xmlns
            {
                get
                {
                    return m_Xmlns;
                }
            }
            private string m_Xmlns = DefaultNameSpace;
            #endregion

            #region Methods

            /// <summary>
            /// Ejecuta el servicio web relacionado.
            /// </summary>
            /// <param name="RequestInfo">Información para ejecutar el servicio web.</param>
            /// <returns>Regresa la respuesta de la ejecución del web service.</returns>
            public WsResponseInfo Invoke(WsRequestInfo RequestInfo)
            {
                // Flow: take or build the envelope, post it, then read the response in finally. A
                // WebException becomes a result with ResponseExceptionInfo plus the error body if
                // one was sent. Any other exception is rethrown with an "Invoke:" prefix.
                StringBuilder requestString = null;
                /* Variable para crear el handler*/
                HttpWebResponse response = null;
                /* Variable para alojar la respuesta del servicio web*/
                WsResponseInfo ResponseInfo = null;

                #region "Create web request"

                try
                {
                    if (RequestInfo == null)
                        throw new Exception("No se recibió el parámetro correcto <RequestInfo>.");
                    // MethodName is required even when a custom request string or HttpWebRequest
                    // is supplied.
                    if (string.IsNullOrWhiteSpace(RequestInfo.MethodName))
                        throw new Exception("No se recibió el nombre del método a consumir.");

                    /* Elemento que guarda la cadena xml a enviar como request*/
                    requestString = new StringBuilder(RequestInfo.CustomSoapRequestString);
                    // A non-blank CustomSoapRequestString takes precedence. Otherwise the envelope
                    // is built from the header, method and parameter fields.
                    if (string.IsNullOrWhiteSpace(requestString.ToString()))
                    {
                        requestString = new StringBuilder(GetRequestString(m_SoapVersion, RequestInfo.HeaderName, RequestInfo.HeaderParams, RequestInfo.MethodName, RequestInfo.Params, RequestInfo.Encode));
                    }
                    else
                    {
                        // Parsing rejects a malformed custom envelope, which surfaces as an
                        // "Invoke:" exception. Re-serializing changes its formatting to indented
                        // XML.
                        XDocument DocXml = XDocument.Parse(requestString.ToString());
                        requestString = null;
                        if (DocXml.Declaration != null && string.IsNullOrWhiteSpace(DocXml.Declaration.ToString()))
                        {
                            requestString = new StringBuilder(requestString + "\n" + DocXml.Declaration?.ToString());
                        }
                        requestString = new StringBuilder(requestString + "\n" + DocXml.ToString());
                    }

                    /* Se crea el handler para comunicar con el servicio web*/
                    HttpWebRequest request = RequestInfo.CustomHttpRequest;
                    // A supplied CustomHttpRequest is used as is. No user agent, method,
                    // SOAPAction or content type is set on it here, so the caller must configure
                    // all of them.
                    if (request == null)
                    {
                        request = (HttpWebRequest)WebRequest.Create(this.Url);
                        request.UserAgent = string.IsNullOrWhiteSpace(RequestInfo.UserAgent) ? "RalleNia" : RequestInfo.UserAgent;
                        request.Method = "POST";
                        switch (m_SoapVersion)
                        {
                            case eSoapVersion.Soap11:
                                /* Se agrega la ruta del servicio web*/
                                if (RequestInfo.SoapAction == null)
                                {
                                    if (!Xmlns.Last().Equals('/'))
                                        m_Xmlns += "/";
                                    request.Headers.Add("SOAPAction", string.Format("{0}{1}", Xmlns.Trim(), RequestInfo.MethodName.Trim()));
                                }
                                else
                                {
                                    // Only a null SoapAction triggers the default, so an empty
                                    // string is sent as an empty header.
                                    request.Headers.Add("SOAPAction", RequestInfo.SoapAction.Trim());
                                }
                                /* Se indica la versión del web service*/
                                request.ContentType = "text/xml;charset=utf-8";
                                request.Accept = "text/xml";
                                break;
                            // No SOAPAction header is added for SOAP 1.2.
                            case eSoapVersion.Soap12:
                                /* Se indica la versión del web service*/
                                request.ContentType = "application/soap+xml;charset=utf-8";
                                request.Accept = "application/soap+xml";
                                break;
                        }
                    }


                    /* Se indica los datos para enviar en la Request*/
                    using (Stream stream = request.GetRequestStream())
                    {
                        // Disposing the writer closes the request stream, and that must happen
                        // before GetResponse. StreamWriter writes UTF-8 by default, matching the
                        // declared charset.
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            writer.Write(requestString.ToString());
                        }
                    }


                    /* Se obtiene la respuesta de la Request*/
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException webE)
                {
                    // GetResponse throws for 4xx and 5xx statuses, so error bodies such as SOAP
                    // faults are read through webE.Response in finally.
                    ResponseInfo = new WsResponseInfo();
                    ResponseInfo.RequestString = requestString.ToString();
                    ResponseInfo.ResponseExceptionInfo = new WsResponseExceptionInfo();
                    ResponseInfo.ResponseExceptionInfo.Status = webE.Status;
                    // The inner exception's message takes precedence when present.
                    if (webE.InnerException != null && !string.IsNullOrWhiteSpace(webE.InnerException.Message))
                    {
                        ResponseInfo.ResponseExceptionInfo.Message = webE.InnerException.Message;
                    }
                    else
                    {
                        ResponseInfo.ResponseExceptionInfo.Message = webE.Message;
                    }
                    /* Se obtiene la respuesta*/
                    response = (HttpWebResponse)webE.Response;
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Invoke: {0}", ex.Message));
                }
                finally
                {
                    #region "Obtención de repuesta"

                    // finally runs for success, for WebException and before the rethrow of other
                    // exceptions. When no response exists, e.g. on a DNS failure, only the
                    // exception info is returned.
                    if (response != null)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            if (ResponseInfo == null)
                                ResponseInfo = new WsResponseInfo();

                            /* Se rellena el objeto WsResponseInfo*/
                            ResponseInfo.StatusCode = response.StatusCode;
                            ResponseInfo.RequestString = requestString.ToString();
                            // RequestXml is parsed again from the exact string that was sent.
                            ResponseInfo.RequestXml = XDocument.Parse(requestString.ToString());
                            ResponseInfo.ResponseString = reader.ReadToEnd();
                            try
                            {
                                // On success the response text is replaced by its reformatted XML.
                                // A non-XML body, e.g. an HTML error page, leaves both ResponseXml
                                // and ResponseString null, but StatusCode is still set.
                                ResponseInfo.ResponseXml = XDocument.Parse(ResponseInfo.ResponseString);
                                ResponseInfo.ResponseString = string.Empty;
                                if (ResponseInfo.ResponseXml.Declaration != null && string.IsNullOrWhiteSpace(ResponseInfo.ResponseXml.Declaration.ToString()))
                                {
                                    ResponseInfo.ResponseString = ResponseInfo.ResponseXml.Declaration.ToString() + "\n";
                                }
                                ResponseInfo.ResponseString = ResponseInfo.ResponseString + ResponseInfo.ResponseXml.ToString();
                            }
                            catch (Exception)
                            {
                                ResponseInfo.ResponseXml = null;
                                ResponseInfo.ResponseString = null;
                            }
                        }

                        response.Dispose();
                    }

                    #endregion
                }
                #endregion

                // Never null here: the success path creates it in finally and a WebException
                // creates it in catch.
                return ResponseInfo;
            }

            /// <summary>
            /// Obtiene una cadena de texto que puede servir para realizar un Request a un servicio web.
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo del Soap.</param>
            /// <param name="MethodName">Nombre del método a solicitar.</param>
            /// <returns>Devuelve una cadena rellenada.</returns>
            public string GetRequestString(eSoapVersion SoapVersion, string MethodName)
            {
                // Defaults: no header and encoded parameters.
                return GetRequestString(SoapVersion, MethodName, null, true);
            }

            /// <summary>
            /// Obtiene una cadena de texto que puede servir para realizar un Request a un servicio web.
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo del Soap.</param>
            /// <param name="MethodName">Nombre del método a solicitar.</param>
            /// <param name="Params">Parámetros del método. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <returns>Devuelve una cadena rellenada.</returns>
            public string GetRequestString(eSoapVersion SoapVersion, string MethodName, Dictionary<string, string> Params)
            {
                return GetRequestString(SoapVersion, MethodName, Params, true);
            }

            /// <summary>
            /// Obtiene una cadena de texto que puede servir para realizar un Request a un servicios web.
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo del Soap.</param>
            /// <param name="MethodName">Nombre del método a solicitar.</param>
            /// <param name="BodyParams">Parámetros del método. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <param name="Encode">Determina si los valores se deben de encodar y si los nombres de los parámetros se deben de "limpiar"</param>
            /// <returns>Devuelve una cadena rellenada.</returns>
            public string GetRequestString(eSoapVersion SoapVersion, string MethodName, Dictionary<string, string> BodyParams, bool Encode)
            {
                // Without a header name, GetRequestXml leaves out the header section.
                return GetRequestString(SoapVersion, string.Empty, null, MethodName, BodyParams, Encode);
            }

            /// <summary>
            /// Obtiene una cadena de texto que puede servir para realizar un Request a un servicios web.
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo del Soap.</param>
            /// <param name="HeaderName">Nombre de la cabecera de Request.</param>
            /// <param name="HeaderParams">Parámetros de la cabecera.  En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <param name="MethodName">Nombre del método a solicitar.</param>
            /// <param name="BodyParams">Parámetros del método. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <param name="Encode">Determina si los valores se deben de encodar y si los nombres de los parámetros se deben de "limpiar"</param>
            /// <returns>Devuelve una cadena rellenada.</returns>
            public string GetRequestString(eSoapVersion SoapVersion, string HeaderName, Dictionary<string, string> HeaderParams, string MethodName, Dictionary<string, string> BodyParams, bool Encode)
            {
                // XDocument.ToString omits the XML declaration, so it is put back on its own line
                // when present.
                XDocument XmlRequest = GetRequestXml(SoapVersion, HeaderName, HeaderParams, MethodName, BodyParams, Encode);
                string Result = string.Empty;

                if (XmlRequest.Declaration != null && !string.IsNullOrWhiteSpace(XmlRequest.Declaration.ToString()))
                {
                    Result = XmlRequest.Declaration.ToString() + "\n";
                }
                Result += XmlRequest.ToString();

                return Result;
            }

            /// <summary>
            /// Obtiene una cadena de texto que puede servir para realizar un Request a un servicio web.
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo del Soap.</param>
            /// <param name="MethodName">Nombre del método a solicitar.</param>
            /// <returns>Devuelve una cadena rellenada.</returns>
            public XDocument GetRequestXml(eSoapVersion SoapVersion, string MethodName)
            {
                return GetRequestXml(SoapVersion, MethodName, null, true);
            }

            /// <summary>
            /// Obtiene una estructura de tipo XDocument que puede servir para realizar un Request a un servicio web.
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo del Soap.</param>
            /// <param name="MethodName">Nombre del método a solicitar.</param>
            /// <param name="Params">Parámetros del método. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <returns>Devuelve una estructura de tipo XDocument rellenada.</returns>
            public XDocument GetRequestXml(eSoapVersion SoapVersion, string MethodName, Dictionary<string, string> Params)
            {
                return GetRequestXml(SoapVersion, MethodName, Params, true);
            }

            /// <summary>
            /// Obtiene una estructura de tipo XDocument que puede servir para realizar un Request a un servicios web.
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo del Soap.</param>
            /// <param name="MethodName">Nombre del método a solicitar.</param>
            /// <param name="Params">Parámetros del método. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <param name="Encode">Determina si los valores se deben de encodar y si los nombres de los parámetros se deben de "limpiar"</param>
            /// <returns>Devuelve una estructura de tipo XDocument rellenada.</returns>
            public XDocument GetRequestXml(eSoapVersion SoapVersion, string MethodName, Dictionary<string, string> Params, bool Encode)
            {
                return GetRequestXml(SoapVersion, string.Empty, null, MethodName, Params, Encode);
            }

            /// <summary>
            /// Obtiene una estructura de tipo XDocument que puede servir para realizar un Request a un servicios web.
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo del Soap.</param>
            /// <param name="HeaderName">Nombre de la cabecera de Request.</param>
            /// <param name="HeaderParams">Parámetros de la cabecera. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <param name="MethodName">Nombre del método a solicitar.</param>
            /// <param name="BodyParams">Parámetros del método. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <param name="Encode">Determina si los valores se deben de encodar y si los nombres de los parámetros se deben de "limpiar"</param>
            /// <returns>Devuelve una estructura de tipo XDocument rellenada.</returns>
            public XDocument GetRequestXml(eSoapVersion SoapVersion, string HeaderName, Dictionary<string, string> HeaderParams, string MethodName, Dictionary<string, string> BodyParams, bool Encode)
            {
                try
                {
                    // The header section is included only when HeaderName is non-blank and
                    // HeaderParams has at least one entry. Otherwise HeaderParams are ignored.
                    string XmlRequest = GetSoapRequestTemplate(SoapVersion, !string.IsNullOrWhiteSpace(HeaderName) && HeaderParams != null && HeaderParams.Count > 0);

                    // Replacements are plain text applied in this order, so a header value
                    // containing "METHOD_NAME" or "BODY_CONTENT" is substituted by the later steps
                    // as well.
                    XmlRequest = XmlRequest.Replace("NAME_SPACE", Xmlns.Trim());
                    XmlRequest = XmlRequest.Replace("HEADER_NAME", HeaderName);
                    XmlRequest = XmlRequest.Replace("HEADER_CONTENT", GetParamsString(HeaderParams, Encode));
                    XmlRequest = XmlRequest.Replace("METHOD_NAME", MethodName.Trim());
                    XmlRequest = XmlRequest.Replace("BODY_CONTENT", GetParamsString(BodyParams, Encode));

                    // Parsing throws if the filled template is not well-formed, e.g. a raw '<' or
                    // '&' in a value when Encode is false. The error is rethrown with a
                    // "GetRequestXml:" prefix.
                    return XDocument.Parse(XmlRequest);
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("GetRequestXml: {0}", ex.Message));
                }
            }

            /// <summary>
            /// Obtiene una cadena de texto rellenada con los parámetros de entrada, en la forma de:
            /// <br />
            /// <example><param_name1>param_value1</param_name1><param_name2>param_value2</param_name2><param_name3>param_value3</param_name3></example>
            /// </summary>
            /// <param name="Params">Parámetros del método. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.</param>
            /// <param name="Encode">Determina si los valores se deben de encodar y si los nombres de los parámetros se deben de "limpiar"</param>
            /// <returns>Devuelve una cadena rellenada.</returns>
            public static string GetParamsString(Dictionary<string, string> Params, bool Encode)
            {
                try
                {
                    string Result = string.Empty;
                    // A null or empty dictionary yields "", leaving the method or header element
                    // empty.
                    if (Params != null && Params.Count > 0)
                    {
                        //Se recorren los parámetros del método
                        foreach (KeyValuePair<string, string> param in Params)
                        {
                            //Se agregan los parámetros del método
                            if (Encode)
                            {
                                // Names are cleaned with UrlEncode; values are XML-escaped, so
                                // "a b&c" reaches the server as "a b&c".
                                Result += string.Format("<{0}>{1}</{0}>", WebUtility.UrlEncode(param.Key.Trim()), System.Security.SecurityElement.Escape(param.Value.Trim()));
                            }
                            else
                            {
                                // Without encoding, names and values are inserted verbatim, so
                                // markup in a value becomes child elements. A null value throws on
                                // Trim, and the error is rethrown with a "GetParamsString:"
                                // prefix.
                                Result += string.Format("<{0}>{1}</{0}>", param.Key.Trim(), param.Value.Trim());
                            }
                        }
                    }
                    return Result;
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("GetParamsString: {0}", ex.Message));
                }

            }

            /// <summary>
            /// Obtiene un template de cadena de texto que servirá para realizar un request a un servicios web.
            /// <br />
            /// <example>
            /// <soap12:Envelope xmlns:xsi=http://www.w3.org/2001/XMLSchema-instance xmlns:xsd=http://www.w3.org/2001/XMLSchema xmlns:soap12=http://www.w3.org/2003/05/soap-envelope>
            ///     <soap12:Body>
            ///         <METHOD_NAME xmlns=NAME_SPACE>
            ///             BODY_CONTENT
            ///         </METHOD_NAME>
            ///     </soap12:Body>
            /// </soap12:Envelope>
            /// <br />
            /// <br />            
            /// <soap12:Envelope xmlns:xsi=http://www.w3.org/2001/XMLSchema-instance xmlns:xsd=http://www.w3.org/2001/XMLSchema xmlns:soap12=http://www.w3.org/2003/05/soap-envelope>
            ///     <soap12:Header>
            ///         <HEADER_NAME xmlns=NAME_SPACE>
            ///             HEADER_CONTENT
            ///         </HEADER_NAME>
            ///     <soap12:Header>
            ///     <soap12:Body>
            ///         <METHOD_NAME xmlns=NAME_SPACE>
            ///             BODY_CONTENT
            ///         </METHOD_NAME>
            ///     </soap12:Body>
            /// </soap12:Envelope>
            /// </example>
            /// </summary>
            /// <param name="SoapVersion">Versión del protocolo Soap.</param>
            /// <param name="UseHeader">Indica si el template representa un uso con Header o no.</param>
            /// <returns></returns>
            public static string GetSoapRequestTemplate(eSoapVersion SoapVersion, bool UseHeader)
            {
                try
                {
                    StringBuilder Template = new StringBuilder();

                    // Each part goes on its own line. The placeholders are later replaced by plain
                    // string substitution in GetRequestXml.
                    Template.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

                    switch (SoapVersion)
                    {
                        case eSoapVersion.Soap11:
                            Template.AppendLine("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");

                            if (UseHeader)
                            {
                                Template.AppendLine("    <soap:Header>");
                                Template.AppendLine("        <HEADER_NAME xmlns=\"NAME_SPACE\">");
                                Template.AppendLine("            HEADER_CONTENT");
                                Template.AppendLine("        </HEADER_NAME>");
                                Template.AppendLine("    </soap:Header>");
                            }
                            Template.AppendLine("    <soap:Body>");
                            Template.AppendLine("        <METHOD_NAME xmlns=\"NAME_SPACE\">");
                            Template.AppendLine("            BODY_CONTENT");
                            Template.AppendLine("        </METHOD_NAME>");
                            Template.AppendLine("    </soap:Body>");
                            Template.AppendLine("</soap:Envelope>");

                            break;
                        case eSoapVersion.Soap12:
                            Template.AppendLine("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");

                            if (UseHeader)
                            {
                                Template.AppendLine("    <soap12:Header>");
                                Template.AppendLine("        <HEADER_NAME xmlns=\"NAME_SPACE\">");
                                Template.AppendLine("            HEADER_CONTENT");
                                Template.AppendLine("        </HEADER_NAME>");
                                Template.AppendLine("    </soap12:Header>");
                            }
                            Template.AppendLine("    <soap12:Body>");
                            Template.AppendLine("        <METHOD_NAME xmlns=\"NAME_SPACE\">");
                            Template.AppendLine("            BODY_CONTENT");
                            Template.AppendLine("        </METHOD_NAME>");
                            Template.AppendLine("    </soap12:Body>");
                            Template.AppendLine("</soap12:Envelope>");

                            break;
                        // Reachable only with an integer cast to eSoapVersion that has no named
                        // member.
                        default:
                            throw new Exception("Versión SOAP no válida.");
                    }

                    return Template.ToString();
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("GetSoapRequestTemplate: {0}", ex.Message));
                }
            }

            #endregion

            #region SubClass

            /// <summary>
            /// Input for Invoke. The custom fields override the generated envelope or request, but
            /// MethodName is still required.
            /// </summary>
            public class WsRequestInfo
            {
                /// <summary>
                /// Directiva SOAP a enviar. EX. http://discoveryweb.gob.mx/defTramites/SNA.ConsultarMetaServicios
                /// </summary>
                public string SoapAction { get; set; }

                /// <summary>
                /// Nombre de la cabecera de Request.
                /// </summary>
                public string HeaderName { get; set; }

                /// <summary>
                /// Parámetros de la cabecera. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.
                /// </summary>
                public Dictionary<string, string> HeaderParams { get; set; }

                /// <summary>
                /// Nombre del método a solicitar.
                /// </summary>
                public string MethodName { get; set; }

                /// <summary>
                /// Parámetros del método. En donde el "key" es el nombre del parámetro y el "value" es el valor del parámetro.
                /// </summary>
                public Dictionary<string, string> Params { get; set; }

                /// <summary>
                /// Determina si los valores se deben de encodar y si los nombres de los parámetros se deben de "limpiar".
                /// </summary>
                public bool Encode { get; set; }

                /// <summary>
                /// Nombre del User Agent que realizará la solicitud al servicio web.
                /// </summary>
                public string UserAgent { get; set; }

                /// <summary>
                /// Cuando se rellena este campo se ignoran las propiedades; SoapVersion, GetRequestString(), HeaderName, HeaderParams, MethodName, Params y Encode.
                /// Este campo se utiliza para enviar una solicitud personalizada.
                /// </summary>
                public HttpWebRequest CustomHttpRequest { get; set; }

                /// <summary>
                /// Cuando se rellena este campo se ignoran las propiedades; SoapVersion, HeaderName, HeaderParams, MethodName, Params y Encode.
                /// Este campo se utiliza para enviar un SOAP customizado.
                /// </summary>
                public string CustomSoapRequestString { get; set; }
            }

            /// <summary>
            /// Result of Invoke. After a response that is not XML, ResponseString and ResponseXml
            /// are both null.
            /// </summary>
            public class WsResponseInfo
            {
                /// <summary>
                /// Código numérico de la respuesta http.
                /// </summary>
                public HttpStatusCode StatusCode { get; set; }

                /// <summary>
                /// Cadena de la respuesta con los formatos requeridos.
                /// </summary>
                public string ResponseString { get; set; }

                /// <summary>
                /// Estructura XML de la respuesta con los formatos requeridos.
                /// </summary>
                public XDocument ResponseXml { get; set; }

                /// <summary>
                /// Cadena del request con el formato requerido.
                /// </summary>
                public string RequestString { get; set; }

                /// <summary>
                /// Estructura XML del request con el formato requerido.
                /// </summary>
                public XDocument RequestXml { get; set; }

                /// <summary>
                /// Información en caso de error al realizar la ejecución de un servicios web.
                /// </summary>
                public WsResponseExceptionInfo ResponseExceptionInfo { get; set; }
            }

            /// <summary>
            /// Set only when a WebException occurred. After a successful call ResponseExceptionInfo
            /// is null.
            /// </summary>
            public class WsResponseExceptionInfo
            {
                /// <summary>
                /// Código del error presentado.
                /// </summary>
                public WebExceptionStatus Status { get; set; }

                /// <summary>
                /// Mensaje en caso de error.
                /// </summary>
                public string Message { get; set; }
            }

            #endregion
        }
    }
}
