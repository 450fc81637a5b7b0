using ConnectorSATCore.Authenticator;
using ConnectorSATCore.Downloader;
using ConnectorSATCore.EntityObjects;
using ConnectorSATCore.EntityObjects.Enumeradores;
using ConnectorSATCore.EntityObjects.Interfaces;
using ConnectorSATCore.VerificaSolicitudDescargaService;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using static ConnectorSATCore.BusinessLayer.CLS_WebService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml.Linq;
using Verifier = ConnectorSATCore.Verifier;
using Solicitud = ConnectorSATCore.Solicitud;

namespace ConnectorSATCore.BusinessLayer
{
    /// <summary>
    /// Wraps the bulk-download web services (authenticate, request, verify, download) for one
    /// certificate. Every operation asks for a new token before it calls the service.
    /// </summary>
    public class CLS_SATWS_Peticiones
    {
        /// <summary>
        /// Opened Certificate to perfom operations
        /// </summary>
        private readonly ICertificate Certificate;

        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("User32.dll")]
        private static extern int FindWindow(string ClassName, string WindowName);

        /// <summary>
        /// General message
        /// </summary>
        public string MssgGral { get; set; }
        private string token = string.Empty;


        /// <summary>
        /// Event to report errors into implementer
        /// </summary>
        public event EventHandler<string> OnRequestError;

        /// <summary>
        /// The certificate's FullName and Password are read again on every call, because each
        /// signature and each token reopens the file from that path.
        /// </summary>
        public CLS_SATWS_Peticiones(ICertificate certificate)
        {
            Certificate = certificate;
        }

        /// <summary>
        /// Constructor from a pfx file
        /// </summary>
        /// <param name="FileNamePfX">PFX file path</param>
        /// <param name="PasswordPfx">Password in plain text to access key in the pfx file</param>
        /// <param name="ConnectionString">Optional connection string</param>
        public CLS_SATWS_Peticiones(string FileNamePfX, string PasswordPfx, string ConnectionString = "")
        {
            Certificate = (ICertificate)new Certificate(FileNamePfX, PasswordPfx);
        }

        /// <summary>
        /// Method to send a download request
        /// </summary>
        /// <param name="SolicitudInfo">Basic data to request</param>
        /// <param name="Tipo">Type of download</param>
        /// <param name="EstadoComprobante">Status of the receipts</param>
        /// <param name="_Complemento">Complement filter</param>
        /// <returns>Mesagge resulted of request</returns>
        public string SendRequestWSSAT(ISolicitud SolicitudInfo, SolicitaDescargaService.TipoDescargaMasivaTerceros Tipo = SolicitaDescargaService.TipoDescargaMasivaTerceros.CFDI, Estado_Comprobante EstadoComprobante = Estado_Comprobante.Vigente_Cancelado, Complemento _Complemento = Complemento.Todos)
        {
            try
            {
                // A token is fetched for every request. Nothing in this class reuses one between
                // calls.
                string str = this.GetToken(Certificate);
                SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos request1 = (SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos)null;
                SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos request2 = (SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos)null;
                bool flag;
                // A non-blank RFCEmisor selects the "issued" request; otherwise the "received"
                // request is built. Only one of request1 and request2 is ever non-null, and flag
                // records which, so the response can be read under the matching element names.
                if (!string.IsNullOrWhiteSpace(SolicitudInfo.RFCEmisor))
                {
                    request1 = new SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos()
                    {
                        EstadoComprobante = Tipo != SolicitaDescargaService.TipoDescargaMasivaTerceros.CFDI ? "Todos" : "Vigente",
                        RfcSolicitante = SolicitudInfo.RFCSolicitante,
                        RfcEmisor = SolicitudInfo.RFCEmisor,
                        RfcReceptores = string.IsNullOrEmpty(SolicitudInfo.RFCReceptor) ? new string[1] { "" } : new string[1]
                        {
                            SolicitudInfo.RFCReceptor
                        },
                        FechaInicial = Convert.ToDateTime(SolicitudInfo.FechaInicial.ToString("s")),
                        FechaFinal = Convert.ToDateTime(SolicitudInfo.FechaFinal.ToString("s")),
                        TipoSolicitud = (SolicitaDescargaService.TipoDescargaMasivaTerceros)(Tipo == SolicitaDescargaService.TipoDescargaMasivaTerceros.CFDI ? 1 : 0),
                        Signature = this.SignatureSolicitaDescargaService(Certificate)
                    };
                    flag = true;
                }
                else
                {
                    request2 = new SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos()
                    {
                        EstadoComprobante = Tipo != SolicitaDescargaService.TipoDescargaMasivaTerceros.CFDI ? "Todos" : "Vigente",
                        RfcSolicitante = SolicitudInfo.RFCSolicitante,
                        RfcReceptor = SolicitudInfo.RFCReceptor,
                        FechaInicial = Convert.ToDateTime(SolicitudInfo.FechaInicial.ToString("s")),
                        FechaFinal = Convert.ToDateTime(SolicitudInfo.FechaFinal.ToString("s")),
                        TipoSolicitud = (SolicitaDescargaService.TipoDescargaMasivaTerceros)(Tipo == SolicitaDescargaService.TipoDescargaMasivaTerceros.CFDI ? 1 : 0),
                        Signature = this.SignatureSolicitaDescargaService(Certificate)
                    };
                    flag = false;
                }
                // The enum's zero member is never sent, so that value leaves the Complemento
                // attribute out of the body.
                if (_Complemento != 0)
                {
                    if (request1 != null)
                        request1.Complemento = _Complemento.ToString();
                    if (request2 != null)
                        request2.Complemento = _Complemento.ToString();
                }
                switch (EstadoComprobante)
                {
                    case Estado_Comprobante.Cancelado:
                        // Cancelled receipts can only be asked for with a non-CFDI type. This
                        // exception is caught below and returned as the message text, not thrown
                        // to the caller.
                        if (Tipo == SolicitaDescargaService.TipoDescargaMasivaTerceros.CFDI)
                            throw new Exception("Solo se pueden obtener solicitudes de CFDIs vigentes.");
                        if (request1 != null)
                            request1.EstadoComprobante = "Cancelado";
                        if (request2 != null)
                            request2.EstadoComprobante = "Cancelado";
                        break;
                    case Estado_Comprobante.Vigente:
                        if (request1 != null)
                            request1.EstadoComprobante = "Vigente";
                        if (request2 != null)
                            request2.EstadoComprobante = "Vigente";
                        break;
                }
                SOAP soap = new SOAP("https://cfdidescargamasivasolicitud.clouda.sat.gob.mx/SolicitaDescargaService.svc?wsdl");
                // The token goes into the HTTP Authorization header. The signature goes inside the
                // SOAP body.
                SOAP.WsRequestInfo buildRequestPost = this.BuildRequestPOSTNew(request1, request2, str);
                SOAP.WsResponseInfo wsResponseInfo = new SOAP.WsResponseInfo();
                wsResponseInfo = soap.Invoke(buildRequestPost);
                // flag must match the request that was built, or the three values are looked up
                // under the wrong response element and come back empty.
                SolicitaDescargaService.RespuestaSolicitudDescMasTercero responseSat = this.ConvertToResponseSAT(wsResponseInfo, flag);
                if (responseSat == null)
                    throw new Exception("No se obtuvo la respuesta de la solicitud");
                // The outcome is written back onto the caller's SolicitudInfo, so IdSolicitud is
                // available for the later verify and download calls.
                SolicitudInfo.IdSolicitud = responseSat.IdSolicitud;
                SolicitudInfo.CodEstatus = responseSat.CodEstatus;
                SolicitudInfo.Mensaje = responseSat.Mensaje;
                // "5000" is the only status treated as success. Success returns an empty string;
                // any other status returns the service message, and a failure returns the
                // exception text prefixed with the method name. Callers must test for empty, not
                // for null.
                return SolicitudInfo.CodEstatus.Equals("5000") ? string.Empty : responseSat.Mensaje;
            }
            catch (Exception ex)
            {
                // Exceptions are never rethrown. The caller sees them only as this prefixed text.
                return string.Format("SendRequestWSSAT:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Method to set request with real params
        /// </summary>
        /// <param name="SolicitudInfo" > Basic data to request</param> 
        /// <returns> Message result</returns>
        public string SendRequestWSSATByUUID(ISolicitud SolicitudInfo)
        {
            try
            {
                // The request by folio carries only Folio and RfcSolicitante. Dates, status and
                // complement do not apply to it.
                string str = this.GetToken(Certificate);
                SolicitaDescargaService.SolicitudDescargaMasivaTerceroFolio request = new SolicitaDescargaService.SolicitudDescargaMasivaTerceroFolio
                {
                    Folio = SolicitudInfo.UUID,
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    Signature = this.SignatureSolicitaDescargaService(Certificate)
                };
                SOAP soap = new SOAP("https://cfdidescargamasivasolicitud.clouda.sat.gob.mx/SolicitaDescargaService.svc?wsdl");
                SOAP.WsRequestInfo buildUuidRequestPost = this.BuildUuidRequestPOST(request, str);
                SOAP.WsResponseInfo wsResponseInfo = new SOAP.WsResponseInfo();
                wsResponseInfo = soap.Invoke(buildUuidRequestPost);
                SolicitaDescargaService.RespuestaSolicitudDescMasTercero uuidResponseSat = this.ConvertToUuidResponseSAT(wsResponseInfo);
                if (uuidResponseSat == null)
                    throw new Exception("No se obtuvo la respuesta de la solicitud");
                SolicitudInfo.IdSolicitud = uuidResponseSat.IdSolicitud;
                SolicitudInfo.CodEstatus = uuidResponseSat.CodEstatus;
                SolicitudInfo.Mensaje = uuidResponseSat.Mensaje;
                // Same rule as the date-range request: "5000" gives an empty string, and anything
                // else gives the service message.
                return SolicitudInfo.CodEstatus.Equals("5000") ? string.Empty : uuidResponseSat.Mensaje;
            }
            catch (Exception ex)
            {
                return string.Format("SendRequestWSSATByUUID:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Method to get response from sat requestservices XML
        /// </summary>
        /// <param name="responseLorvavex">response object</param>
        private SolicitaDescargaService.RespuestaSolicitudDescMasTercero ConvertToResponseSAT(SOAP.WsResponseInfo responseLorvavex, bool isEmited)
        {
            // Returns null when there is no response, and the callers turn null into a "no
            // response" error.
            SolicitaDescargaService.RespuestaSolicitudDescMasTercero descMasTercero = (SolicitaDescargaService.RespuestaSolicitudDescMasTercero)null;
            if (responseLorvavex != null && responseLorvavex.ResponseXml != null)
            {
                string valueFromResponse1 = string.Empty;
                string valueFromResponse2 = string.Empty;
                string valueFromResponse3 = string.Empty;
                string[] tree;
                if (isEmited)
                {
                    // The first four names are nested elements with their namespaces. The last
                    // name is an attribute of the result element and has no namespace.
                    tree = new string[5]
                    {
                        "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
                        "{http://schemas.xmlsoap.org/soap/envelope/}Body",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaEmitidosResponse",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaEmitidosResult",
                        "IdSolicitud"
                    };
                    valueFromResponse1 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, tree);
                    tree = new string[5]
                    {
                        "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
                        "{http://schemas.xmlsoap.org/soap/envelope/}Body",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaEmitidosResponse",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaEmitidosResult",
                        "CodEstatus"
                    };
                    valueFromResponse2 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, tree);
                    tree = new string[5]
                    {
                        "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
                        "{http://schemas.xmlsoap.org/soap/envelope/}Body",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaEmitidosResponse",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaEmitidosResult",
                        "Mensaje"
                    };
                    valueFromResponse3 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, tree);
                }
                else
                {
                    tree = new string[5]
                    {
                        "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
                        "{http://schemas.xmlsoap.org/soap/envelope/}Body",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaRecibidosResponse",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaRecibidosResult",
                        "IdSolicitud"
                    };
                    valueFromResponse1 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, tree);
                    tree = new string[5]
                    {
                        "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
                        "{http://schemas.xmlsoap.org/soap/envelope/}Body",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaRecibidosResponse",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaRecibidosResult",
                        "CodEstatus"
                    };
                    valueFromResponse2 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, tree);
                    tree = new string[5]
                    {
                        "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
                        "{http://schemas.xmlsoap.org/soap/envelope/}Body",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaRecibidosResponse",
                        "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaRecibidosResult",
                        "Mensaje"
                    };
                    valueFromResponse3 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, tree);
                }
                // A value that is missing from the XML arrives here as an empty string, never
                // null.
                descMasTercero = new SolicitaDescargaService.RespuestaSolicitudDescMasTercero()
                {
                    IdSolicitud = valueFromResponse1,
                    CodEstatus = valueFromResponse2,
                    Mensaje = valueFromResponse3
                };
            }
            return descMasTercero;
        }

        /// <summary>
        /// Method to get response from sat requestservices XML
        /// </summary>
        /// <param name="responseLorvavex">response object</param>
        private SolicitaDescargaService.RespuestaSolicitudDescMasTercero ConvertToUuidResponseSAT(SOAP.WsResponseInfo responseLorvavex)
        {
            SolicitaDescargaService.RespuestaSolicitudDescMasTercero descMasTercero = (SolicitaDescargaService.RespuestaSolicitudDescMasTercero)null;
            if (responseLorvavex != null && responseLorvavex.ResponseXml != null)
            {
                string valueFromResponse1 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaFolioResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaFolioResult",
          "IdSolicitud"
                });
                string valueFromResponse2 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaFolioResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaFolioResult",
          "CodEstatus"
                });
                string valueFromResponse3 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaFolioResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}SolicitaDescargaFolioResult",
          "Mensaje"
                });
                descMasTercero = new SolicitaDescargaService.RespuestaSolicitudDescMasTercero()
                {
                    IdSolicitud = valueFromResponse1,
                    CodEstatus = valueFromResponse2,
                    Mensaje = valueFromResponse3
                };
            }
            return descMasTercero;
        }

        /// <summary>
        /// Method to read an xml 
        /// </summary>
        /// <param name="XD" > XML to be read</param>
        /// <param name="tree" >Tree of document</param>
        /// <returns> Criteria data</returns>
        private static string GetValueFromResponse(XDocument XD, string[] tree)
        {
            string str = string.Empty;
            XElement xelement = (XElement)null;
            int num = 0;
            foreach (string name in tree)
            {
                if (num == 0)
                    xelement = XD.Element((XName)name);
                else if (num == tree.Length - 1)
                {
                    try
                    {
                        if (xelement.Attributes((XName)name) == null)
                            return string.Empty;
                        // A missing attribute also gives an empty string.
                        str = xelement?.Attribute((XName)name)?.Value ?? string.Empty;
                    }
                    catch (Exception)
                    {
                        return string.Empty;
                    }
                }
                else
                    xelement = xelement.Element((XName)name);
                ++num;
                // This check runs after each step, so a null from the first lookup ends the walk
                // before the next Element call.
                if (xelement == null)
                    return string.Empty;
            }
            return str;
        }

        /// <summary>
        /// Method to set request in XML
        /// </summary>
        /// <param name="emitedRequest" > Issued Request</param>
        /// <param name="receivedRequest" >Received Request</param>
        /// <param name="token" >Token</param>
        /// <returns> XML Request</returns>
        private SOAP.WsRequestInfo BuildRequestPOSTNew(SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos emitedRequest, SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos receivedRequest, string token)
        {
            // Builds the raw HTTP POST and the SOAP text by hand. The SOAPAction header and the
            // body element name must both use the same "Emitidos"/"Recibidos" suffix.
            SOAP.WsRequestInfo wsRequestInfo = new SOAP.WsRequestInfo();
            string str1 = CLS_SATWS_Settings.UrlSolicitud;
            // The suffix depends only on whether emitedRequest is null, so a received request must
            // be passed with emitedRequest null.
            string str2 = emitedRequest != null ? "Emitidos" : "Recibidos";
            wsRequestInfo.SoapAction = "http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescarga" + str2;
            wsRequestInfo.MethodName = "SolicitaDescarga" + str2;
            wsRequestInfo.CustomHttpRequest = (HttpWebRequest)WebRequest.Create(str1);
            wsRequestInfo.CustomHttpRequest.UserAgent = "RalleNia";
            wsRequestInfo.CustomHttpRequest.Method = "POST";
            wsRequestInfo.CustomHttpRequest.Headers.Add("SOAPAction", "http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescarga" + str2);
            wsRequestInfo.CustomHttpRequest.Headers.Add("Authorization", string.Format("WRAP access_token=\"{0}\"", token));
            wsRequestInfo.CustomHttpRequest.ContentType = "text/xml;charset=\"utf-8\"";
            wsRequestInfo.CustomHttpRequest.Accept = "text/xml";
            // The timeout is in milliseconds: 3,600,000 ms is one hour.
            wsRequestInfo.CustomHttpRequest.Timeout = 3600000;
            StringBuilder spWs = new StringBuilder();
            spWs.AppendLine(string.Format("<?xml version=\"1.0\" encoding=\"utf - 8\"?>"));            
            spWs.AppendLine(string.Format("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"));
            spWs.AppendLine("<soap:Body>");
            spWs.AppendLine(string.Format("<SolicitaDescarga" + str2 + " xmlns=\"http://DescargaMasivaTerceros.sat.gob.mx\">"));
            // The solicitud start tag is left open. AppendSolicitudToBodyNew writes its attributes
            // and closes the tag with the ">" after RfcACuentaTerceros, so that call must come
            // before the signature is appended.
            spWs.AppendLine("<solicitud ");
            // The order of these two calls decides the layout: attributes and RfcReceptores first,
            // then Signature as the last child of solicitud.
            this.AppendSolicitudToBodyNew(ref spWs, emitedRequest, receivedRequest);
            this.AppendSignatureToBodyNew(ref spWs, emitedRequest, receivedRequest);
            spWs.AppendLine("</solicitud>");
            spWs.AppendLine(string.Format("</SolicitaDescarga" + str2 + ">"));
            spWs.AppendLine("</soap:Body>");
            spWs.AppendLine("</soap:Envelope>");
            string str3 = spWs.ToString();
            wsRequestInfo.CustomSoapRequestString = str3;
            return wsRequestInfo;
        }

        /// <summary>
        /// Method to set request in XML
        /// </summary>
        /// <param name="uuidRequest" > Request by folio</param>
        /// <param name="token" >Token</param>
        /// <returns> XML Request</returns>
        private SOAP.WsRequestInfo BuildUuidRequestPOST(SolicitaDescargaService.SolicitudDescargaMasivaTerceroFolio uuidRequest, string token)
        {
            // Same layout as BuildRequestPOSTNew, but with the folio operation name in both the
            // SOAPAction header and the body element.
            SOAP.WsRequestInfo wsRequestInfo = new SOAP.WsRequestInfo();
            string str1 = CLS_SATWS_Settings.UrlSolicitud;
            wsRequestInfo.SoapAction = "http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescargaFolio";
            wsRequestInfo.MethodName = "SolicitaDescargaFolio";
            wsRequestInfo.CustomHttpRequest = (HttpWebRequest)WebRequest.Create(str1);
            wsRequestInfo.CustomHttpRequest.UserAgent = "RalleNia";
            wsRequestInfo.CustomHttpRequest.Method = "POST";
            wsRequestInfo.CustomHttpRequest.Headers.Add("SOAPAction", "http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescargaFolio");
            wsRequestInfo.CustomHttpRequest.Headers.Add("Authorization", string.Format("WRAP access_token=\"{0}\"", token));
            wsRequestInfo.CustomHttpRequest.ContentType = "text/xml;charset=\"utf-8\"";
            wsRequestInfo.CustomHttpRequest.Accept = "text/xml";
            wsRequestInfo.CustomHttpRequest.Timeout = 3600000;
            StringBuilder spWs = new StringBuilder();
            spWs.AppendLine(string.Format("<?xml version=\"1.0\" encoding=\"utf - 8\"?>"));
            spWs.AppendLine(string.Format("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"));
            spWs.AppendLine("<soap:Body>");
            spWs.AppendLine(string.Format("<SolicitaDescargaFolio xmlns=\"http://DescargaMasivaTerceros.sat.gob.mx\">"));
            spWs.AppendLine("<solicitud ");
            // Writes the attributes of the open solicitud tag. The signature is appended right
            // after them.
            this.AppendSolicitudByUuidToBodyNew(ref spWs, uuidRequest);
            this.AppendSignatureByUuidToBodyNew(ref spWs, uuidRequest);
            spWs.AppendLine("</solicitud>");
            spWs.AppendLine("</SolicitaDescargaFolio>");
            spWs.AppendLine("</soap:Body>");
            spWs.AppendLine("</soap:Envelope>");
            string str3 = spWs.ToString();
            wsRequestInfo.CustomSoapRequestString = str3;
            return wsRequestInfo;
        }

        /// <summary>
        /// Method to set request attributes in XML
        /// </summary>
        /// <param name="spWs">Builder of the request body</param>
        private void AppendSolicitudToBodyNew(ref StringBuilder spWs, SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos emitedRequest, SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos receivedRequest)
        {
            // Each attribute goes on its own line, which is valid whitespace between XML
            // attributes. Complemento and EstadoComprobante are left out when blank.
            if (emitedRequest != null)
            {
                if (!string.IsNullOrWhiteSpace(emitedRequest.Complemento))
                    spWs.AppendLine(string.Format("Complemento=\"{0}\"", emitedRequest.Complemento));
                if (!string.IsNullOrWhiteSpace(emitedRequest.EstadoComprobante))
                    spWs.AppendLine(string.Format("EstadoComprobante=\"{0}\"", emitedRequest.EstadoComprobante));
                
                // Dates use the sortable "s" format. For example, 2023-01-31 00:00:00 is written
                // as 2023-01-31T00:00:00.
                spWs.AppendLine(string.Format("FechaInicial=\"{0}\"", emitedRequest.FechaInicial.ToString("s")));
                spWs.AppendLine(string.Format("FechaFinal=\"{0}\"", emitedRequest.FechaFinal.ToString("s")));
                // Only "&" is escaped, and only in RFC values. The other values go into the
                // attribute text unescaped.
                spWs.AppendLine(string.Format("RfcEmisor=\"{0}\"", emitedRequest.RfcEmisor).Replace("&", "&amp;"));
                spWs.AppendLine(string.Format("RfcSolicitante=\"{0}\"", emitedRequest.RfcSolicitante).Replace("&", "&amp;"));
                spWs.AppendLine(string.Format("TipoSolicitud=\"{0}\"", emitedRequest.TipoSolicitud));
                // This line writes the ">" that closes the solicitud start tag. The child elements
                // follow it.
                spWs.AppendLine(string.Format("RfcACuentaTerceros=\"{0}\">", string.Empty));

                spWs.AppendLine("<RfcReceptores>");
                // Only the first receptor is written. A null, empty or blank first entry gives an
                // empty RfcReceptor element.
                if (emitedRequest.RfcReceptores != null && emitedRequest.RfcReceptores.Length > 0 && !string.IsNullOrWhiteSpace(emitedRequest.RfcReceptores[0]?.ToString()))
                {
                    spWs.AppendLine(string.Format("<RfcReceptor>{0}</RfcReceptor>", emitedRequest.RfcReceptores[0].ToString().Replace("&", "&amp;")));
                }
                else
                {
                    spWs.AppendLine("<RfcReceptor/>");
                }
                spWs.AppendLine("</RfcReceptores>");

            }
            else
            {
                // The received branch has no child elements. The solicitud tag is closed by the
                // RfcACuentaTerceros line, and the Signature follows directly.
                if (!string.IsNullOrWhiteSpace(receivedRequest.Complemento))
                    spWs.AppendLine(string.Format("Complemento=\"{0}\"", receivedRequest.Complemento));
                if (!string.IsNullOrWhiteSpace(receivedRequest.EstadoComprobante))
                    spWs.AppendLine(string.Format("EstadoComprobante=\"{0}\"", receivedRequest.EstadoComprobante));
                spWs.AppendLine(string.Format("FechaInicial=\"{0}\"", receivedRequest.FechaInicial.ToString("s")));
                spWs.AppendLine(string.Format("FechaFinal=\"{0}\"", receivedRequest.FechaFinal.ToString("s")));
                spWs.AppendLine(string.Format("RfcReceptor=\"{0}\"", receivedRequest.RfcReceptor).Replace("&", "&amp;"));
                spWs.AppendLine(string.Format("RfcSolicitante=\"{0}\"", receivedRequest.RfcSolicitante).Replace("&", "&amp;"));
                spWs.AppendLine(string.Format("TipoSolicitud=\"{0}\"", receivedRequest.TipoSolicitud));
                spWs.AppendLine(string.Format("RfcACuentaTerceros=\"{0}\">", string.Empty));
            }

        }

        /// <summary>
        /// Method to set request attributes in XML
        /// </summary>
        /// <param name="spWs">Builder of the request body</param>
        private void AppendSolicitudByUuidToBodyNew(ref StringBuilder spWs, SolicitaDescargaService.SolicitudDescargaMasivaTerceroFolio request)
        {
            // Folio is left out when blank.
            if (!string.IsNullOrWhiteSpace(request.Folio))
                spWs.AppendLine(string.Format("Folio=\"{0}\"", request.Folio));
            spWs.AppendLine(string.Format("RfcSolicitante=\"{0}\">", request.RfcSolicitante).Replace("&", "&amp;"));
        }

        /// <summary>
        /// Method to set signature subsection in XML
        /// </summary>
        /// <param name="spWs">Builder of the request body</param>
        private void AppendSignatureToBodyNew(ref StringBuilder spWs, SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos emitedRequest, SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos receivedRequest)
        {
            // Reads the fields of the Signature object for the request that is non-null. The
            // DigestValue, SignatureValue and certificate bytes are sent as Base64.
            string str1 = string.Empty;
            string str2 = string.Empty;
            string str3 = string.Empty;
            string str4 = string.Empty;
            string str5 = string.Empty;
            if (emitedRequest != null)
            {
                str1 = Convert.ToBase64String(emitedRequest.Signature.SignedInfo.Reference.DigestValue);
                str2 = Convert.ToBase64String(emitedRequest.Signature.SignatureValue, 0, emitedRequest.Signature.SignatureValue.Length);
                str3 = emitedRequest.Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName;
                str4 = emitedRequest.Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber;
                str5 = Convert.ToBase64String(emitedRequest.Signature.KeyInfo.X509Data.X509Certificate, 0, emitedRequest.Signature.KeyInfo.X509Data.X509Certificate.Length);
            }
            else
            {
                str1 = Convert.ToBase64String(receivedRequest.Signature.SignedInfo.Reference.DigestValue);
                str2 = Convert.ToBase64String(receivedRequest.Signature.SignatureValue, 0, receivedRequest.Signature.SignatureValue.Length);
                str3 = receivedRequest.Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName;
                str4 = receivedRequest.Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber;
                str5 = Convert.ToBase64String(receivedRequest.Signature.KeyInfo.X509Data.X509Certificate, 0, receivedRequest.Signature.KeyInfo.X509Data.X509Certificate.Length);
            }
            // The Signature element declares the xmldsig namespace as its default, so its children
            // are not in the SOAP operation's namespace.
            spWs.AppendLine(string.Format("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">"));
            spWs.AppendLine("<SignedInfo>");
            spWs.AppendLine(string.Format("<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n20010315\"/>"));
            spWs.AppendLine(string.Format("<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/>"));
            spWs.AppendLine(string.Format("<Reference URI=\"\">"));
            spWs.AppendLine("<Transforms>");
            spWs.AppendLine(string.Format("<Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#envelopedsignature\"/>"));
            spWs.AppendLine("</Transforms>");
            spWs.AppendLine(string.Format("<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/>"));
            spWs.AppendLine(string.Format("<DigestValue>{0}</DigestValue>", str1));
            spWs.AppendLine("</Reference>");
            spWs.AppendLine("</SignedInfo>");
            spWs.AppendLine(string.Format("<SignatureValue>{0}</SignatureValue>", str2));
            spWs.AppendLine("<KeyInfo>");
            spWs.AppendLine("<X509Data>");
            spWs.AppendLine("<X509IssuerSerial>");
            spWs.AppendLine(string.Format("<X509IssuerName>{0}</X509IssuerName>", str3));
            spWs.AppendLine(string.Format("<X509SerialNumber>{0}</X509SerialNumber>", str4));
            spWs.AppendLine("</X509IssuerSerial>");
            spWs.AppendLine(string.Format("<X509Certificate>{0}</X509Certificate>", str5));
            spWs.AppendLine("</X509Data>");
            spWs.AppendLine("</KeyInfo>");
            spWs.AppendLine("</Signature>");
        }

        /// <summary>
        /// Method to set signature subsection in XML
        /// </summary>
        /// <param name="spWs">Builder of the request body</param>
        private void AppendSignatureByUuidToBodyNew(ref StringBuilder spWs, SolicitaDescargaService.SolicitudDescargaMasivaTerceroFolio uuidRequest)
        {
            string str1 = Convert.ToBase64String(uuidRequest.Signature.SignedInfo.Reference.DigestValue);
            string str2 = Convert.ToBase64String(uuidRequest.Signature.SignatureValue, 0, uuidRequest.Signature.SignatureValue.Length);
            string x509IssuerName = uuidRequest.Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName;
            string x509SerialNumber = uuidRequest.Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber;
            string str3 = Convert.ToBase64String(uuidRequest.Signature.KeyInfo.X509Data.X509Certificate, 0, uuidRequest.Signature.KeyInfo.X509Data.X509Certificate.Length);
            spWs.AppendLine(string.Format("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">"));
            spWs.AppendLine("<SignedInfo>");
            spWs.AppendLine(string.Format("<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n20010315\"/>"));
            spWs.AppendLine(string.Format("<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/>"));
            spWs.AppendLine(string.Format("<Reference URI=\"\">"));
            spWs.AppendLine("<Transforms>");
            spWs.AppendLine(string.Format("<Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#envelopedsignature\"/>"));
            spWs.AppendLine("</Transforms>");
            spWs.AppendLine(string.Format("<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/>"));
            spWs.AppendLine(string.Format("<DigestValue>{0}</DigestValue>", str1));
            spWs.AppendLine("</Reference>");
            spWs.AppendLine("</SignedInfo>");
            spWs.AppendLine(string.Format("<SignatureValue>{0}</SignatureValue>", str2));
            spWs.AppendLine("<KeyInfo>");
            spWs.AppendLine("<X509Data>");
            spWs.AppendLine("<X509IssuerSerial>");
            spWs.AppendLine(string.Format("<X509IssuerName>{0}</X509IssuerName>", x509IssuerName));
            spWs.AppendLine(string.Format("<X509SerialNumber>{0}</X509SerialNumber>", x509SerialNumber));
            spWs.AppendLine("</X509IssuerSerial>");
            spWs.AppendLine(string.Format("<X509Certificate>{0}</X509Certificate>", str3));
            spWs.AppendLine("</X509Data>");
            spWs.AppendLine("</KeyInfo>");            
            spWs.AppendLine("</Signature>");
        }

        /// <summary>
        /// Method to return the signature object
        /// </summary>
        /// <param name="path">Path cer certificate</param>
        /// <param name="password">Password to open certificate</param>
        /// <returns>Signature Object</returns>
        public Requester.SignatureType SignatureRequester(string path, string password)
        {
            // Each call loads the certificate again from path with password. A wrong password or a
            // missing file throws here.
            X509Certificate2 x509Certificate2 = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            return new Requester.SignatureType()
            {
                SignedInfo = new Requester.SignedInfoType()
                {
                    CanonicalizationMethod = new Requester.CanonicalizationMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    SignatureMethod = new Requester.SignatureMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    Reference = new Requester.ReferenceType()
                    {
                        DigestMethod = new Requester.DigestMethodType()
                        {
                            Algorithm = "Algorithm"
                        },
                        DigestValue = x509Certificate2.GetCertHash()
                    }
                },
                SignatureValue = x509Certificate2.GetPublicKey(),
                KeyInfo = new Requester.KeyInfoType()
                {
                    X509Data = new Requester.X509DataType()
                    {
                        X509IssuerSerial = new Requester.X509IssuerSerialType()
                        {
                            X509IssuerName = x509Certificate2.IssuerName.Name,
                            X509SerialNumber = x509Certificate2.GetSerialNumberString()
                        },
                        X509Certificate = x509Certificate2.RawData
                    }
                }
            };
        }

        /// <summary>
        /// Method using a certificate to return the signature object
        /// </summary>
        /// <param name="certificate">Certificate to sign with</param>
        /// <returns>Signature Object</returns>
        public SolicitaDescargaService.SignatureType SignatureSolicitaDescargaService(ICertificate certificate)
        {
            // Reuses the path and password held by the ICertificate.
            return this.SignatureSolicitaDescargaService(certificate.FullName, certificate.Password);
        }

        /// <summary>
        /// Method to return the signature object
        /// </summary>
        /// <param name="path">Path cer certificate</param>
        /// <param name="password">Password to open certificate</param>
        /// <returns>Signature Object</returns>
        public SolicitaDescargaService.SignatureType SignatureSolicitaDescargaService(
          string path,
          string password)
        {
            X509Certificate2 x509Certificate2 = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            return new SolicitaDescargaService.SignatureType()
            {
                SignedInfo = new SolicitaDescargaService.SignedInfoType()
                {
                    CanonicalizationMethod = new SolicitaDescargaService.CanonicalizationMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    SignatureMethod = new SolicitaDescargaService.SignatureMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    Reference = new SolicitaDescargaService.ReferenceType()
                    {
                        DigestMethod = new SolicitaDescargaService.DigestMethodType()
                        {
                            Algorithm = "Algorithm"
                        },
                        DigestValue = x509Certificate2.GetCertHash()
                    }
                },
                SignatureValue = x509Certificate2.GetPublicKey(),
                KeyInfo = new SolicitaDescargaService.KeyInfoType()
                {
                    X509Data = new SolicitaDescargaService.X509DataType()
                    {
                        X509IssuerSerial = new SolicitaDescargaService.X509IssuerSerialType()
                        {
                            X509IssuerName = x509Certificate2.IssuerName.Name,
                            X509SerialNumber = x509Certificate2.GetSerialNumberString()
                        },
                        X509Certificate = x509Certificate2.RawData
                    }
                }
            };
        }

        /// <summary>
        /// Method using a certificate to return the signature object
        /// </summary>
        /// <param name="certificate">Certificate to sign with</param>
        /// <returns>Signature Object</returns>
        public Solicitud.SignatureType SignatureSolicitaDescargaServiceNew(ICertificate certificate)
        {
            return this.SignatureSolicitaDescargaServiceNew(certificate.FullName, certificate.Password);
        }

        /// <summary>
        /// Method to return the signature object
        /// </summary>
        /// <param name="path">Path cer certificate</param>
        /// <param name="password">Password to open certificate</param>
        /// <returns>Signature Object</returns>
        public Solicitud.SignatureType SignatureSolicitaDescargaServiceNew(string path, string password)
        {
            X509Certificate2 x509Certificate2 = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            return new Solicitud.SignatureType()
            {
                SignedInfo = new Solicitud.SignedInfoType()
                {
                    CanonicalizationMethod = new Solicitud.CanonicalizationMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    SignatureMethod = new Solicitud.SignatureMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    Reference = new Solicitud.ReferenceType()
                    {
                        DigestMethod = new Solicitud.DigestMethodType()
                        {
                            Algorithm = "Algorithm"
                        },
                        DigestValue = x509Certificate2.GetCertHash()
                    }
                },
                SignatureValue = x509Certificate2.GetPublicKey(),
                KeyInfo = new Solicitud.KeyInfoType()
                {
                    X509Data = new Solicitud.X509DataType()
                    {
                        X509IssuerSerial = new Solicitud.X509IssuerSerialType()
                        {
                            X509IssuerName = x509Certificate2.IssuerName.Name,
                            X509SerialNumber = x509Certificate2.GetSerialNumberString()
                        },
                        X509Certificate = x509Certificate2.RawData
                    }
                }
            };
        }

        #region Verifier
        
        /// <summary>
        /// This method sends a request to the sat web service using the verify operation
        /// </summary>
        /// <param name="SolicitudInfo">Request Info</param>
        /// <returns>Verify response</returns>
        public IVerificacion VerifyRequestWSSAT(ISolicitud SolicitudInfo)
        {
            // Verifies through the WCF client. VerifyRequestWSSATNew does the same through a
            // hand-built SOAP POST.
            try
            {
                string token = this.GetToken(Certificate);
                VerificaSolicitudDescargaService.VerificaSolicitudDescargaMasivaTercero request = new VerificaSolicitudDescargaService.VerificaSolicitudDescargaMasivaTercero
                {
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    Signature = this.SignatureVerifierService(Certificate)
                };
                VerificaSolicitudDescargaService.VerificaSolicitudDescargaServiceClient carpDescSateliteClient = new VerificaSolicitudDescargaService.VerificaSolicitudDescargaServiceClient();
                // Send and receive timeouts are each 10 minutes.
                carpDescSateliteClient.Endpoint.Binding.SendTimeout = new TimeSpan(0, 10, 0);
                carpDescSateliteClient.Endpoint.Binding.ReceiveTimeout = new TimeSpan(0, 10, 0);
                VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero response = (VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero)null;
                // The Authorization header is attached only to calls made inside this scope, so
                // the VerificaSolicitudDescarga call must stay within it.
                using (new OperationContextScope((IContextChannel)carpDescSateliteClient.InnerChannel))
                {
                    HttpRequestMessageProperty requestMessageProperty = new HttpRequestMessageProperty();
                    requestMessageProperty.Headers["Authorization"] = "WRAP access_token=\"" + token + "\"";
                    OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessageProperty;
                    response = carpDescSateliteClient.VerificaSolicitudDescarga(request);
                }
                if (response == null)
                    throw new Exception("No se obtuvo la respuesta de la verificación");
                List<IPaquete> iPaqueteList = new List<IPaquete>();
                // IdsPaquetes is null until the service reports packages. The list is then left
                // empty and IdsPaquete is an empty string.
                if (response.IdsPaquetes != null)
                {
                    foreach (string idPaquete in response.IdsPaquetes)
                        iPaqueteList.Add((IPaquete)new CLS_PaqueteInfo()
                        {
                            IdPaquete = idPaquete
                        });
                }
                CLS_VerificacionInfo verificacionInfo = new CLS_VerificacionInfo()
                {
                    EstadoSolicitud = response.EstadoSolicitud.ToString(),
                    CodigoEstadoSolicitud = response.CodigoEstadoSolicitud,
                    CodEstatus = response.CodEstatus,
                    Mensaje = response.Mensaje,
                    NumeroCFDIs = response.NumeroCFDIs,
                    RFCSolicitante = SolicitudInfo.RFCSolicitante,
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    IdsPaquete = response.IdsPaquetes != null ? string.Join("|", response.IdsPaquetes) : string.Empty,
                    Paquetes = iPaqueteList,
                    Status = (int)response.EstadoSolicitud
                };
                SolicitudInfo.Status = verificacionInfo.Status;
                return (IVerificacion)verificacionInfo;
            }
            catch (Exception ex)
            {
                // On failure the exception itself is passed as the event sender, and the method
                // returns null, not an object carrying an error code.
                OnRequestError?.Invoke(ex, ex.Message);
                return (IVerificacion)null;
            }
        }

        /// <summary>
        /// Method to set signature object
        /// </summary>
        /// <param name="certificate" >Certificate to sign with</param>
        /// <returns> Signature object</returns>
        public Verifier.SignatureType SignatureVerifier(ICertificate certificate)
        {
            return this.SignatureVerifier(certificate.FullName, certificate.Password);
        }

        /// <summary>
        /// Method to set signature object
        /// </summary>
        /// <param name="path" > Path certificate</param>
        /// <param name="password" >Password certificate</param>
        /// <returns> Signature object</returns>
        public Verifier.SignatureType SignatureVerifier(
          string path,
          string password)
        {
            X509Certificate2 x509Certificate2 = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            return new Verifier.SignatureType()
            {
                SignedInfo = new Verifier.SignedInfoType()
                {
                    CanonicalizationMethod = new Verifier.CanonicalizationMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    SignatureMethod = new Verifier.SignatureMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    Reference = new Verifier.ReferenceType()
                    {
                        DigestMethod = new Verifier.DigestMethodType()
                        {
                            Algorithm = "Algorithm"
                        },
                        DigestValue = x509Certificate2.GetCertHash()
                    }
                },
                SignatureValue = x509Certificate2.GetPublicKey(),
                KeyInfo = new Verifier.KeyInfoType()
                {
                    X509Data = new Verifier.X509DataType()
                    {
                        X509IssuerSerial = new Verifier.X509IssuerSerialType()
                        {
                            X509IssuerName = x509Certificate2.IssuerName.Name,
                            X509SerialNumber = x509Certificate2.GetSerialNumberString()
                        },
                        X509Certificate = x509Certificate2.RawData
                    }
                }
            };
        }

        /// <summary>
        /// Method to set signature object  
        /// </summary>
        /// <param name="certificate" >Certificate to sign with</param>
        /// <returns> Signature object</returns>
        public VerificaSolicitudDescargaService.SignatureType SignatureVerifierService(ICertificate certificate)
        {
            return this.SignatureVerifierService(certificate.FullName, certificate.Password);
        }

        /// <summary>
        /// Method to set signature object
        /// </summary>
        /// <param name="path" > Path certificate</param>
        /// <param name="password" >Password certificate</param>
        /// <returns> Signature object</returns>
        public VerificaSolicitudDescargaService.SignatureType SignatureVerifierService(
          string path,
          string password)
        {
            X509Certificate2 x509Certificate2 = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            return new VerificaSolicitudDescargaService.SignatureType()
            {
                SignedInfo = new VerificaSolicitudDescargaService.SignedInfoType()
                {
                    CanonicalizationMethod = new VerificaSolicitudDescargaService.CanonicalizationMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    SignatureMethod = new VerificaSolicitudDescargaService.SignatureMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    Reference = new VerificaSolicitudDescargaService.ReferenceType()
                    {
                        DigestMethod = new VerificaSolicitudDescargaService.DigestMethodType()
                        {
                            Algorithm = "Algorithm"
                        },
                        DigestValue = x509Certificate2.GetCertHash()
                    }
                },
                SignatureValue = x509Certificate2.GetPublicKey(),
                KeyInfo = new VerificaSolicitudDescargaService.KeyInfoType()
                {
                    X509Data = new VerificaSolicitudDescargaService.X509DataType()
                    {
                        X509IssuerSerial = new VerificaSolicitudDescargaService.X509IssuerSerialType()
                        {
                            X509IssuerName = x509Certificate2.IssuerName.Name,
                            X509SerialNumber = x509Certificate2.GetSerialNumberString()
                        },
                        X509Certificate = x509Certificate2.RawData
                    }
                }
            };
        }

        /// <summary>
        /// This method sends a request to the sat web service using the verify operation
        /// </summary>
        /// <param name="SolicitudInfo">Request Info</param>
        /// <returns>Verify response</returns>
        public IVerificacion VerifyRequestWSSATNew(ISolicitud SolicitudInfo, Requester.TipoDescargaMasivaTerceros Tipo = Requester.TipoDescargaMasivaTerceros.CFDI, Estado_Comprobante EstadoComprobante = Estado_Comprobante.Vigente_Cancelado, Complemento _Complemento = Complemento.Todos)
        {
            try
            {
                // Tipo, EstadoComprobante and _Complemento are not used by the verify request.
                // Only IdSolicitud and RfcSolicitante are sent.
                string str = this.GetToken(Certificate);
                Verifier.VerificaSolicitudDescargaMasivaTercero request = new Verifier.VerificaSolicitudDescargaMasivaTercero
                {
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    RfcSolicitante = SolicitudInfo.RFCSolicitante,
                    Signature = this.SignatureVerificaSolicitudService(Certificate)
                };
                SOAP soap = new SOAP("https://cfdidescargamasivasolicitud.clouda.sat.gob.mx/VerificaSolicitudDescargaService.svc?wsdl");
                SOAP.WsRequestInfo buildVerifyPost = this.BuildVerifyPOST(request, str);
                SOAP.WsResponseInfo wsResponseInfo = new SOAP.WsResponseInfo();
                wsResponseInfo = soap.Invoke(buildVerifyPost);
                // A null result is turned into an exception and reported through OnRequestError
                // like any other failure.
                VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero responseVerifiySat = this.ConvertToResponseVerifiySAT(wsResponseInfo);
                if (responseVerifiySat == null)
                    throw new Exception("No se obtuvo la respuesta de la solicitud");
                List<IPaquete> iPaqueteList = new List<IPaquete>();
                if (responseVerifiySat.IdsPaquetes != null)
                {
                    foreach (string idPaquete in responseVerifiySat.IdsPaquetes)
                        iPaqueteList.Add((IPaquete)new CLS_PaqueteInfo()
                        {
                            IdPaquete = idPaquete
                        });
                }
                CLS_VerificacionInfo verificacionInfo = new CLS_VerificacionInfo()
                {
                    EstadoSolicitud = responseVerifiySat.EstadoSolicitud.ToString(),
                    CodigoEstadoSolicitud = responseVerifiySat.CodigoEstadoSolicitud,
                    CodEstatus = responseVerifiySat.CodEstatus,
                    Mensaje = responseVerifiySat.Mensaje,
                    NumeroCFDIs = responseVerifiySat.NumeroCFDIs,
                    RFCSolicitante = SolicitudInfo.RFCSolicitante,
                    IdSolicitud = SolicitudInfo.IdSolicitud,
                    IdsPaquete = responseVerifiySat.IdsPaquetes != null ? string.Join("|", responseVerifiySat.IdsPaquetes) : string.Empty,
                    Paquetes = iPaqueteList,
                    Status = (int)responseVerifiySat.EstadoSolicitud
                };
                SolicitudInfo.Status = verificacionInfo.Status;
                return (IVerificacion)verificacionInfo;
            }
            catch (Exception ex)
            {
                OnRequestError?.Invoke(ex, ex.Message);
                return (IVerificacion)null;
            }
        }

        /// <summary>
        /// Method to get response from sat requestservices XML
        /// </summary>
        /// <param name="responseLorvavex">response object</param>
        private VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero ConvertToResponseVerifiySAT(SOAP.WsResponseInfo responseLorvavex)
        {
            VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero descMasTercero = (VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero)null;
            // Returns null when there is no response object.
            if (responseLorvavex != null && responseLorvavex.ResponseXml != null)
            {
                string valueFromResponse1 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResult",
           "CodEstatus"
                });
                string valueFromResponse2 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResult",
          "EstadoSolicitud"
                });
                string valueFromResponse3 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResult",
          "CodigoEstadoSolicitud"
                });
                string valueFromResponse4 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResult",
          "NumeroCFDIs"
                });
                string valueFromResponse5 = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResult",
          "Mensaje"
                });
                // The last name here is an element, not an attribute. GetListValueFromResponse
                // reads the children of the element reached before it.
                List<string> listValueFromResponse = CLS_SATWS_Peticiones.GetListValueFromResponse(responseLorvavex.ResponseXml, new string[5]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResponse",
          "{http://DescargaMasivaTerceros.sat.gob.mx}VerificaSolicitudDescargaResult",
          "{http://DescargaMasivaTerceros.sat.gob.mx}IdsPaquetes"
                });
                descMasTercero = new VerificaSolicitudDescargaService.RespuestaVerificaSolicitudDescMasTercero()
                {
                    CodEstatus = valueFromResponse1,
                    EstadoSolicitud = int.Parse(valueFromResponse2),
                    CodigoEstadoSolicitud = valueFromResponse3,
                    NumeroCFDIs = !string.IsNullOrEmpty(valueFromResponse4) ? int.Parse(valueFromResponse4) : 0,
                    Mensaje = valueFromResponse5,
                    IdsPaquetes = listValueFromResponse.ToArray()
                };
            }
            return descMasTercero;
        }

        /// <summary>
        /// Method to read an xml 
        /// </summary>
        /// <param name="XD" > XML to be read</param>
        /// <param name="tree" >Tree of document</param>
        /// <returns> Criteria data</returns>
        private static List<string> GetListValueFromResponse(XDocument XD, string[] tree)
        {
            // The walk is the same as in GetValueFromResponse. At the last step the named element
            // is not descended into: each child node of the current element contributes its Value.
            // A missing element, or an element with no child elements, gives an empty list.
            List<string> stringList = new List<string>();
            XElement xelement = (XElement)null;
            int num = 0;
            foreach (string name in tree)
            {
                if (num == 0)
                    xelement = XD.Element((XName)name);
                else if (num == tree.Length - 1)
                {
                    try
                    {
                        if (!xelement.HasElements)
                            return new List<string>();
                        // Each child node is cast to XElement. If the cast fails, the exception is
                        // caught below and the result is an empty list.
                        foreach (XElement node in xelement.Nodes())
                            stringList.Add(node.Value);
                    }
                    catch (Exception)
                    {
                        return new List<string>();
                    }
                }
                else
                    xelement = xelement.Element((XName)name);
                ++num;
                if (xelement == null)
                    return new List<string>();
            }
            return stringList;
        }

        /// <summary>
        /// Method to set request in XML
        /// </summary>
        /// <param name="request" > Verify Request</param>
        /// <param name="token" >Token</param>
        /// <returns> XML Request</returns>
        private SOAP.WsRequestInfo BuildVerifyPOST(Verifier.VerificaSolicitudDescargaMasivaTercero request, string token)
        {
            SOAP.WsRequestInfo wsRequestInfo = new SOAP.WsRequestInfo();
            string str1 = CLS_SATWS_Settings.UrlVerificacion;
            wsRequestInfo.SoapAction = "http://DescargaMasivaTerceros.sat.gob.mx/IVerificaSolicitudDescargaService/VerificaSolicitudDescarga";
            wsRequestInfo.MethodName = "VerificaSolicitudDescarga";
            wsRequestInfo.CustomHttpRequest = (HttpWebRequest)WebRequest.Create(str1);
            wsRequestInfo.CustomHttpRequest.UserAgent = "RalleNia";
            wsRequestInfo.CustomHttpRequest.Method = "POST";
            wsRequestInfo.CustomHttpRequest.Headers.Add("SOAPAction", "http://DescargaMasivaTerceros.sat.gob.mx/IVerificaSolicitudDescargaService/VerificaSolicitudDescarga");
            wsRequestInfo.CustomHttpRequest.Headers.Add("Authorization", string.Format("WRAP access_token=\"{0}\"", token));
            wsRequestInfo.CustomHttpRequest.ContentType = "text/xml;charset=\"utf-8\"";
            wsRequestInfo.CustomHttpRequest.Accept = "text/xml";
            wsRequestInfo.CustomHttpRequest.Timeout = 3600000;
            StringBuilder spWs = new StringBuilder();
            spWs.AppendLine(string.Format("<?xml version=\"1.0\" encoding=\"utf - 8\"?>"));
            // This envelope binds the "des" prefix to the service namespace, and the operation
            // elements below use that prefix.
            spWs.AppendLine(string.Format("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:des=\"http://DescargaMasivaTerceros.sat.gob.mx\" xmlns:xd=\"http://www.w3.org/2000/09/xmldsig#\">")); 
            spWs.AppendLine("<soap:Body>");
            spWs.AppendLine("<des:VerificaSolicitudDescarga>");            
            // IdSolicitud is written unescaped. Only "&" in RfcSolicitante is escaped.
            spWs.AppendLine(string.Format("<des:solicitud IdSolicitud=\"{0}\" RfcSolicitante=\"{1}\">", request.IdSolicitud, request.RfcSolicitante.Replace("&", "&amp;")));
            this.AppendSignatureToBodyVerify(ref spWs, request);
            spWs.AppendLine("</des:solicitud>");
            spWs.AppendLine("</des:VerificaSolicitudDescarga>");
            spWs.AppendLine("</soap:Body>");
            spWs.AppendLine("</soap:Envelope>");
            string str3 = spWs.ToString();
            wsRequestInfo.CustomSoapRequestString = str3;
            return wsRequestInfo;
        }

        /// <summary>
        /// Method to set signature subsection in XML
        /// </summary>
        /// <param name="spWs">Builder of the request body</param>
        private void AppendSignatureToBodyVerify(ref StringBuilder spWs, Verifier.VerificaSolicitudDescargaMasivaTercero request)
        {
            string str1 = Convert.ToBase64String(request.Signature.SignedInfo.Reference.DigestValue);
            string str2 = Convert.ToBase64String(request.Signature.SignatureValue, 0, request.Signature.SignatureValue.Length);
            string x509IssuerName = request.Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName;
            string x509SerialNumber = request.Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber;
            string str3 = Convert.ToBase64String(request.Signature.KeyInfo.X509Data.X509Certificate, 0, request.Signature.KeyInfo.X509Data.X509Certificate.Length);
            spWs.AppendLine(string.Format("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">"));
            spWs.AppendLine("<SignedInfo>");
            spWs.AppendLine(string.Format("<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n20010315\"/>"));
            spWs.AppendLine(string.Format("<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/>"));
            spWs.AppendLine(string.Format("<Reference URI=\"\">"));
            spWs.AppendLine("<Transforms>");
            spWs.AppendLine(string.Format("<Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#envelopedsignature\"/>"));
            spWs.AppendLine("</Transforms>");
            spWs.AppendLine(string.Format("<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/>"));
            spWs.AppendLine(string.Format("<DigestValue>{0}</DigestValue>", str1));
            spWs.AppendLine("</Reference>");
            spWs.AppendLine("</SignedInfo>");
            spWs.AppendLine(string.Format("<SignatureValue>{0}</SignatureValue>", str2));
            spWs.AppendLine("<KeyInfo>");
            spWs.AppendLine("<X509Data>");
            spWs.AppendLine("<X509IssuerSerial>");
            spWs.AppendLine(string.Format("<X509IssuerName>{0}</X509IssuerName>", x509IssuerName));
            spWs.AppendLine(string.Format("<X509SerialNumber>{0}</X509SerialNumber>", x509SerialNumber));
            spWs.AppendLine("</X509IssuerSerial>");
            spWs.AppendLine(string.Format("<X509Certificate>{0}</X509Certificate>", str3));
            spWs.AppendLine("</X509Data>");
            spWs.AppendLine("</KeyInfo>");
            spWs.AppendLine("</Signature>");
        }

        /// <summary>
        /// Method to set signature object
        /// </summary>
        /// <param name="certificate" >Certificate to sign with</param>
        /// <returns> Signature object</returns>
        public Verifier.SignatureType SignatureVerificaSolicitudService(ICertificate certificate)
        {
            return this.SignatureVerificaSolicitudService(certificate.FullName, certificate.Password);
        }

        /// <summary>
        /// Method to set signature object
        /// </summary>
        /// <param name="path" > Path certificate</param>
        /// <param name="password" >Password certificate</param>
        /// <returns> Signature object</returns>
        public Verifier.SignatureType SignatureVerificaSolicitudService(
          string path,
          string password)
        {
            X509Certificate2 x509Certificate2 = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            return new Verifier.SignatureType()
            {
                SignedInfo = new Verifier.SignedInfoType()
                {
                    CanonicalizationMethod = new Verifier.CanonicalizationMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    SignatureMethod = new Verifier.SignatureMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    Reference = new Verifier.ReferenceType()
                    {
                        DigestMethod = new Verifier.DigestMethodType()
                        {
                            Algorithm = "Algorithm"
                        },
                        DigestValue = x509Certificate2.GetCertHash()
                    }
                },
                SignatureValue = x509Certificate2.GetPublicKey(),
                KeyInfo = new Verifier.KeyInfoType()
                {
                    X509Data = new Verifier.X509DataType()
                    {
                        X509IssuerSerial = new Verifier.X509IssuerSerialType()
                        {
                            X509IssuerName = x509Certificate2.IssuerName.Name,
                            X509SerialNumber = x509Certificate2.GetSerialNumberString()
                        },
                        X509Certificate = x509Certificate2.RawData
                    }
                }
            };
        }
        #endregion

        #region Downloader
        /// <summary>
        /// This method sends a request to the sat web service using the download operation, download one at time
        /// </summary>
        /// <param name="PathDownload">Path where the download will execute</param>
        /// <returns>Downloaded package info</returns>
        public IDescarga DownloadFromSWSATOneByOneNew(ISolicitud SolicitudInfo, string PathDownload, ref string ErrorMssgOutput, IPaquete iPaquete)
        {
            // Returns null when anything fails. The failure text is appended to ErrorMssgOutput,
            // which is never cleared here, so messages from earlier calls stay in front.
            CLS_DescargaInfo descargaInfo = (CLS_DescargaInfo)null;
            try
            {
                // Packages are saved under a folder named after IdSolicitud inside PathDownload.
                // The folder is created when it is missing.
                string path = Path.Combine(PathDownload, SolicitudInfo.IdSolicitud);
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                Downloader.PeticionDescargaMasivaTerceros request;
                try
                {
                    string str = this.GetToken(Certificate);
                    request = new PeticionDescargaMasivaTerceros
                    {
                        IdPaquete = iPaquete.IdPaquete,
                        RfcSolicitante = SolicitudInfo.RFCSolicitante,
                        Signature = this.SignatureDescargaSolicitudService(Certificate)
                    };
                    SOAP soap = new SOAP("https://cfdidescargamasiva.clouda.sat.gob.mx/DescargaMasivaService.svc?wsdl");
                    SOAP.WsRequestInfo buildDownloadPost = this.BuildDownloadPOST(request, str);
                    SOAP.WsResponseInfo wsResponseInfo = new SOAP.WsResponseInfo();
                    wsResponseInfo = soap.Invoke(buildDownloadPost);
                    Downloader.RespuestaDescargaMasivaTercerosSalida responseSat = this.ConvertToResponseDownloadSAT(wsResponseInfo);
                    if (responseSat == null)
                        throw new Exception("No se obtuvo la respuesta de la solicitud");
                    // The file name is the package id with ".zip". File.Create overwrites an
                    // existing file of that name.
                    string str1 = string.Format("{0}.zip", iPaquete.IdPaquete);
                    string str2 = Path.Combine(path, str1);

                    // Only a "5000" status carries a package; any other status is reported in
                    // ErrorMssgOutput and no zip is written.
                    if (responseSat.respuesta.CodEstatus != "5000")
                        throw new Exception(string.Format("No se pudo obtener el IdPaquete {0}.{3} CodEstatus:{1} {3} Mensaje:{2}| {3}", iPaquete.IdPaquete, responseSat.respuesta.CodEstatus, responseSat.respuesta.Mensaje, Environment.NewLine));
                    FileStream fileStream = File.Create(str2);
                    responseSat.Paquete.CopyTo((Stream)fileStream);
                    fileStream.Close();

                    descargaInfo = new CLS_DescargaInfo()
                    {
                        CodEstatus = responseSat.respuesta.CodEstatus,
                        Mensaje = responseSat.respuesta.Mensaje,
                        IdPaquete = iPaquete.IdPaquete,
                        IdSolicitud = SolicitudInfo.IdSolicitud,
                        RFCSolicitante = SolicitudInfo.RFCSolicitante,
                        NombreZip = str1,
                        RutaZip = str2
                    };
                }
                catch (Exception ex)
                {
                    ErrorMssgOutput = ErrorMssgOutput + ex.Message;
                }
            }
            catch (Exception ex)
            {
                ErrorMssgOutput = ErrorMssgOutput + ex.Message;
            }
            return (IDescarga)descargaInfo;
        }

        /// <summary>
        /// Method to get response from sat requestservices XML
        /// </summary>
        /// <param name="responseLorvavex">response object</param>
        private Downloader.RespuestaDescargaMasivaTercerosSalida ConvertToResponseDownloadSAT(SOAP.WsResponseInfo responseLorvavex)
        {
            // The status and message are read from the SOAP Header, and the package from the Body.
            Downloader.RespuestaDescargaMasivaTercerosSalida descargaMasivaTercerosSalida = (Downloader.RespuestaDescargaMasivaTercerosSalida)null;
            if (responseLorvavex != null && responseLorvavex.ResponseXml != null)
            {
                string valueFromResponse = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[4]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Header",
          "{http://DescargaMasivaTerceros.sat.gob.mx}respuesta",
          "CodEstatus"
                });
                string stringFromResponse = CLS_SATWS_Peticiones.GetValueFromResponse(responseLorvavex.ResponseXml, new string[4]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Header",
          "{http://DescargaMasivaTerceros.sat.gob.mx}respuesta",
          "Mensaje"
                });
                string stream = CLS_SATWS_Peticiones.GetValueStreamFromResponse(responseLorvavex.ResponseXml, new string[4]
                {
          "{http://schemas.xmlsoap.org/soap/envelope/}Envelope",
          "{http://schemas.xmlsoap.org/soap/envelope/}Body",
          "{http://DescargaMasivaTerceros.sat.gob.mx}RespuestaDescargaMasivaTercerosSalida",
          "Paquete"
                });
                descargaMasivaTercerosSalida = new Downloader.RespuestaDescargaMasivaTercerosSalida();

                // The respuesta object is created when it is absent, so CodEstatus and Mensaje can
                // always be assigned.
                if (descargaMasivaTercerosSalida.respuesta == null)
                {
                    descargaMasivaTercerosSalida.respuesta = new Downloader.RespuestaDescargaMasivaTerceros();
                }

                descargaMasivaTercerosSalida.respuesta.CodEstatus = valueFromResponse;
                descargaMasivaTercerosSalida.respuesta.Mensaje = stringFromResponse;
                // An empty payload decodes to a zero-length array, so a zero-byte zip is written.
                // A payload that is not valid Base64 throws here.
                byte[] inArray = Convert.FromBase64String(stream);
                descargaMasivaTercerosSalida.Paquete = (Stream)new MemoryStream(inArray);
            }
            return descargaMasivaTercerosSalida;
        }

        /// <summary>
        /// Method to read an xml 
        /// </summary>
        /// <param name="XD" > XML to be read</param>
        /// <param name="tree" >Tree of document</param>
        /// <returns> Criteria data</returns>
        private static string GetValueStreamFromResponse(XDocument XD, string[] tree)
        {
            // Walks the element chain and then returns the value of the first child node of the
            // last element reached. The final name in tree is not looked up as an element.
            string str = string.Empty;
            XElement xelement = (XElement)null;
            int num = 0;
            foreach (string name in tree)
            {
                if (num == 0)
                    xelement = XD.Element((XName)name);
                else if (num == tree.Length - 1)
                {
                    try
                    {
                        if (xelement.Attributes((XName)name) == null)
                            return string.Empty;
                        // Only the first child node is read. The loop breaks after one iteration.
                        foreach (XElement node in xelement.Nodes())
                        {
                            str = node.Value;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return string.Empty;
                    }
                }
                else
                    xelement = xelement.Element((XName)name);
                ++num;
                if (xelement == null)
                    return string.Empty;
            }
            return str;
        }

        /// <summary>
        /// Method to set request in XML
        /// </summary>
        /// <param name="request" > Download Request</param>
        /// <param name="token" >Token</param>
        /// <returns> XML Request</returns>
        private SOAP.WsRequestInfo BuildDownloadPOST(Downloader.PeticionDescargaMasivaTerceros request, string token)
        {
            SOAP.WsRequestInfo wsRequestInfo = new SOAP.WsRequestInfo();
            string str1 = CLS_SATWS_Settings.UrlDescarga;
            wsRequestInfo.SoapAction = "http://DescargaMasivaTerceros.sat.gob.mx/IDescargaMasivaTercerosService/Descargar";
            wsRequestInfo.MethodName = "Descargar";
            wsRequestInfo.CustomHttpRequest = (HttpWebRequest)WebRequest.Create(str1);
            wsRequestInfo.CustomHttpRequest.UserAgent = "RalleNia";
            wsRequestInfo.CustomHttpRequest.Method = "POST";
            wsRequestInfo.CustomHttpRequest.Headers.Add("SOAPAction", "http://DescargaMasivaTerceros.sat.gob.mx/IDescargaMasivaTercerosService/Descargar");
            wsRequestInfo.CustomHttpRequest.Headers.Add("Authorization", string.Format("WRAP access_token=\"{0}\"", token));
            wsRequestInfo.CustomHttpRequest.ContentType = "text/xml;charset=\"utf-8\"";
            wsRequestInfo.CustomHttpRequest.Accept = "text/xml";
            wsRequestInfo.CustomHttpRequest.Timeout = 3600000;
            StringBuilder spWs = new StringBuilder();
            spWs.AppendLine(string.Format("<?xml version=\"1.0\" encoding=\"utf - 8\"?>"));
            spWs.AppendLine(string.Format("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:des=\"http://DescargaMasivaTerceros.sat.gob.mx\" xmlns:xd=\"http://www.w3.org/2000/09/xmldsig#\">"));
            spWs.AppendLine("<soap:Body>");
            spWs.AppendLine("<des:PeticionDescargaMasivaTercerosEntrada>");
            // The des:peticionDescarga tag is closed here, so the signature becomes its child.
            spWs.AppendLine(string.Format("<des:peticionDescarga IdPaquete=\"{0}\" RfcSolicitante=\"{1}\">", request.IdPaquete, request.RfcSolicitante.Replace("&", "&amp;")));
            this.AppendSignatureToBodyDownload(ref spWs, request);
            spWs.AppendLine("</des:peticionDescarga>");
            spWs.AppendLine("</des:PeticionDescargaMasivaTercerosEntrada>");
            spWs.AppendLine("</soap:Body>");
            spWs.AppendLine("</soap:Envelope>");
            string str3 = spWs.ToString();
            wsRequestInfo.CustomSoapRequestString = str3;
            return wsRequestInfo;
        }

        /// <summary>
        /// Method to set signature subsection in XML
        /// </summary>
        /// <param name="spWs">Builder of the request body</param>
        private void AppendSignatureToBodyDownload(ref StringBuilder spWs, Downloader.PeticionDescargaMasivaTerceros request)
        {
            string str1 = Convert.ToBase64String(request.Signature.SignedInfo.Reference.DigestValue);
            string str2 = Convert.ToBase64String(request.Signature.SignatureValue, 0, request.Signature.SignatureValue.Length);
            string x509IssuerName = request.Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName;
            string x509SerialNumber = request.Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber;
            string str3 = Convert.ToBase64String(request.Signature.KeyInfo.X509Data.X509Certificate, 0, request.Signature.KeyInfo.X509Data.X509Certificate.Length);
            spWs.AppendLine(string.Format("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">"));
            spWs.AppendLine("<SignedInfo>");
            spWs.AppendLine(string.Format("<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n20010315\"/>"));
            spWs.AppendLine(string.Format("<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/>"));
            spWs.AppendLine(string.Format("<Reference URI=\"\">"));
            spWs.AppendLine("<Transforms>");
            spWs.AppendLine(string.Format("<Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#envelopedsignature\"/>"));
            spWs.AppendLine("</Transforms>");
            spWs.AppendLine(string.Format("<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/>"));
            spWs.AppendLine(string.Format("<DigestValue>{0}</DigestValue>", str1));
            spWs.AppendLine("</Reference>");
            spWs.AppendLine("</SignedInfo>");
            spWs.AppendLine(string.Format("<SignatureValue>{0}</SignatureValue>", str2));
            spWs.AppendLine("<KeyInfo>");
            spWs.AppendLine("<X509Data>");
            spWs.AppendLine("<X509IssuerSerial>");
            spWs.AppendLine(string.Format("<X509IssuerName>{0}</X509IssuerName>", x509IssuerName));
            spWs.AppendLine(string.Format("<X509SerialNumber>{0}</X509SerialNumber>", x509SerialNumber));
            spWs.AppendLine("</X509IssuerSerial>");
            spWs.AppendLine(string.Format("<X509Certificate>{0}</X509Certificate>", str3));
            spWs.AppendLine("</X509Data>");
            spWs.AppendLine("</KeyInfo>");
            spWs.AppendLine("</Signature>");
        }

        /// <summary>
        /// Method to set signature object with certificate
        /// </summary>
        /// <param name="certificate">Certificate to sign with</param>
        /// <returns>Signature Object</returns>
        public Downloader.SignatureType SignatureDescargaSolicitudService(ICertificate certificate)
        {
            return this.SignatureDescargaSolicitudService(certificate.FullName, certificate.Password);
        }

        /// <summary>
        /// Method to set signature object
        /// </summary>
        /// <param name="path">Path cer certificate</param>
        /// <param name="password">Password to open certificate</param>
        /// <returns>Signature Object</returns>
        public Downloader.SignatureType SignatureDescargaSolicitudService(
          string path,
          string password)
        {
            X509Certificate2 x509Certificate2 = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            return new Downloader.SignatureType()
            {
                SignedInfo = new Downloader.SignedInfoType()
                {
                    CanonicalizationMethod = new Downloader.CanonicalizationMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    SignatureMethod = new Downloader.SignatureMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    Reference = new Downloader.ReferenceType()
                    {
                        DigestMethod = new Downloader.DigestMethodType()
                        {
                            Algorithm = "Algorithm"
                        },
                        DigestValue = x509Certificate2.GetCertHash()
                    }
                },
                SignatureValue = x509Certificate2.GetPublicKey(),
                KeyInfo = new Downloader.KeyInfoType()
                {
                    X509Data = new Downloader.X509DataType()
                    {
                        X509IssuerSerial = new Downloader.X509IssuerSerialType()
                        {
                            X509IssuerName = x509Certificate2.IssuerName.Name,
                            X509SerialNumber = x509Certificate2.GetSerialNumberString()
                        },
                        X509Certificate = x509Certificate2.RawData
                    }
                }
            };
        }

        /// <summary>
        /// This method sends a request to the sat web service using the download operation
        /// </summary>
        /// <param name="PathDownload">Path where the download will execute</param>
        /// <returns>Downloaded packages info</returns>
        public List<IDescarga> DownloadFromSWSAT(ISolicitud SolicitudInfo, CLS_VerificacionInfo VerificacionInfo, string PathDownload, ref string ErrorMssgOutput)
        {
            // Downloads every package listed in VerificacionInfo through the WCF client. Packages
            // that succeed are returned; the errors for the others are appended to
            // ErrorMssgOutput.
            List<IDescarga> descargaList = new List<IDescarga>();
            try
            {
                string path = Path.Combine(PathDownload, SolicitudInfo.IdSolicitud);
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                DescargaMasivaTercerosServiceClient carpUnativoClient = new DescargaMasivaTercerosServiceClient();

                // Each entry is cast to CLS_PaqueteInfo. If the cast fails, the exception is
                // caught by the outer handler, which ends the loop for the remaining packages.
                foreach (CLS_PaqueteInfo paquete in VerificacionInfo.Paquetes)
                {
                    // Each package has its own try block, so one failed package does not stop the
                    // others.
                    try
                    {
                        // A fresh token is requested for every package.
                        string token = this.GetToken(Certificate);
                        PeticionDescargaMasivaTerceros request = new PeticionDescargaMasivaTerceros
                        {
                            IdPaquete = paquete.IdPaquete,
                            RfcSolicitante = SolicitudInfo.RFCSolicitante,
                            Signature = this.SignatureDownloader(Certificate)
                        };
                        // The Authorization header applies only to the Descargar call made inside
                        // this scope.
                        using (new OperationContextScope((IContextChannel)carpUnativoClient.InnerChannel))
                        {
                            HttpRequestMessageProperty requestMessageProperty = new HttpRequestMessageProperty();
                            requestMessageProperty.Headers["Authorization"] = "WRAP access_token=\"" + token + "\"";
                            OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessageProperty;
                            Stream Paquete;
                            Downloader.RespuestaDescargaMasivaTerceros Respuesta = carpUnativoClient.Descargar(request, out Paquete);
                            if (Respuesta == null)
                                throw new Exception(string.Format("No se pudo obtener respuesta del IdPaquete {0}|{1}", paquete.IdPaquete, Environment.NewLine));
                            if (Paquete == null)
                                throw new Exception(string.Format("No se pudo obtener el archivo zip del IdPaquete {0}|{1}", paquete.IdPaquete, Environment.NewLine));
                            // Any status other than "5000" skips the save, and the package is
                            // reported only in ErrorMssgOutput.
                            if (Respuesta.CodEstatus != "5000")
                                throw new Exception(string.Format("No se pudo obtener el IdPaquete {0}.|{3} CodEstatus:{1} |{3} Mensaje:{2}| {3}", paquete.IdPaquete, Respuesta.CodEstatus, Respuesta.Mensaje, Environment.NewLine));
                            string str1 = string.Format("{0}.zip", paquete.IdPaquete);
                            string str2 = Path.Combine(path, str1);
                            // Each zip is saved as "<folder>\<IdPaquete>.zip". An existing file is
                            // overwritten.
                            FileStream fileStream = File.Create(str2);
                            Paquete.CopyTo((Stream)fileStream);
                            fileStream.Close();
                            descargaList.Add((IDescarga)new CLS_DescargaInfo()
                            {
                                CodEstatus = Respuesta.CodEstatus,
                                Mensaje = Respuesta.Mensaje,
                                IdPaquete = paquete.IdPaquete,
                                IdSolicitud = SolicitudInfo.IdSolicitud,
                                RFCSolicitante = SolicitudInfo.RFCSolicitante,
                                NombreZip = str1,
                                RutaZip = str2
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorMssgOutput = ErrorMssgOutput + ex.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMssgOutput = ErrorMssgOutput + ex.Message;
            }
            return descargaList;
        }

        /// <summary>
        /// This method sends a request to the sat web service using the download operation, download one at time
        /// </summary>
        /// <param name="PathDownload">Path where the download will execute</param>
        /// <returns>Downloaded package info</returns>
        public IDescarga DownloadFromSWSATOneByOne(ISolicitud SolicitudInfo, string PathDownload, ref string ErrorMssgOutput, IPaquete iPaquete)
        {
            CLS_DescargaInfo descargaInfo = (CLS_DescargaInfo)null;
            try
            {
                string path = Path.Combine(PathDownload, SolicitudInfo.IdSolicitud);
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                // A WCF client is created for each call. Returns null on failure, with the error
                // text appended to ErrorMssgOutput.
                DescargaMasivaTercerosServiceClient carpUnativoClient = new DescargaMasivaTercerosServiceClient();
                try
                {
                    string token = this.GetToken(Certificate);
                    PeticionDescargaMasivaTerceros request = new PeticionDescargaMasivaTerceros()
                    {
                        IdPaquete = iPaquete.IdPaquete,
                        RfcSolicitante = SolicitudInfo.RFCSolicitante,
                        Signature = this.SignatureDownloader(Certificate)
                    };
                    using (new OperationContextScope((IContextChannel)carpUnativoClient.InnerChannel))
                    {
                        HttpRequestMessageProperty requestMessageProperty = new HttpRequestMessageProperty();
                        requestMessageProperty.Headers["Authorization"] = "WRAP access_token=\"" + token + "\"";
                        OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessageProperty;
                        Stream Paquete;
                        Downloader.RespuestaDescargaMasivaTerceros Respuesta = carpUnativoClient.Descargar(request, out Paquete);
                        if (Respuesta == null)
                            throw new Exception(string.Format("No se pudo obtener respuesta del IdPaquete {0}|{1}", iPaquete.IdPaquete, Environment.NewLine));
                        if (Paquete == null)
                            throw new Exception(string.Format("No se pudo obtener el archivo zip del IdPaquete {0}|{1}", iPaquete.IdPaquete, Environment.NewLine));
                        // The failing status is copied onto SolicitudInfo before the throw, so the
                        // caller can read it even though the result is null.
                        if (Respuesta.CodEstatus != "5000")
                            SolicitudInfo.CodEstatus = Respuesta.CodEstatus;                        
                        if (Respuesta.CodEstatus != "5000")
                            throw new Exception(string.Format("No se pudo obtener el IdPaquete {0}.{3} CodEstatus:{1} {3} Mensaje:{2}| {3}", iPaquete.IdPaquete, Respuesta.CodEstatus, Respuesta.Mensaje, Environment.NewLine));
                        string str1 = string.Format("{0}.zip", iPaquete.IdPaquete);
                        string str2 = Path.Combine(path, str1);
                        FileStream fileStream = File.Create(str2);
                        Paquete.CopyTo((Stream)fileStream);
                        fileStream.Close();
                        descargaInfo = new CLS_DescargaInfo()
                        {
                            CodEstatus = Respuesta.CodEstatus,
                            Mensaje = Respuesta.Mensaje,
                            IdPaquete = iPaquete.IdPaquete,
                            IdSolicitud = SolicitudInfo.IdSolicitud,
                            RFCSolicitante = SolicitudInfo.RFCSolicitante,
                            NombreZip = str1,
                            RutaZip = str2
                        };
                    }
                }
                catch (Exception ex)
                {
                    ErrorMssgOutput = ErrorMssgOutput + ex.Message;
                }
            }
            catch (Exception ex)
            {
                ErrorMssgOutput = ErrorMssgOutput + ex.Message;
            }
            return (IDescarga)descargaInfo;
        }

        /// <summary>
        /// Method to create the signarute for download operations
        /// </summary>
        /// <param name="certificate">Certificate to sign with</param>
        /// <returns>Return Signature Type for the download operation</returns>
        public Downloader.SignatureType SignatureDownloader(ICertificate certificate)
        {
            return this.SignatureDownloader(certificate.FullName, certificate.Password);
        }

        /// <summary>
        /// Method to create the signarute for download operations
        /// </summary>
        /// <param name="path">PFX path</param>
        /// <param name="password">PFX password</param>
        /// <returns>Return Signature Type for the download operation</returns>
        public Downloader.SignatureType SignatureDownloader(
          string path,
          string password)
        {
            // Loads the certificate from path and password on every call, in the same way as the
            // other signature builders.
            X509Certificate2 x509Certificate2 = new X509Certificate2(path, password, X509KeyStorageFlags.DefaultKeySet);
            return new Downloader.SignatureType()
            {
                SignedInfo = new Downloader.SignedInfoType()
                {
                    CanonicalizationMethod = new Downloader.CanonicalizationMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    SignatureMethod = new Downloader.SignatureMethodType()
                    {
                        Algorithm = "Algorithm"
                    },
                    Reference = new Downloader.ReferenceType()
                    {
                        DigestMethod = new Downloader.DigestMethodType()
                        {
                            Algorithm = "Algorithm"
                        },
                        DigestValue = x509Certificate2.GetCertHash()
                    }
                },
                SignatureValue = x509Certificate2.GetPublicKey(),
                KeyInfo = new Downloader.KeyInfoType()
                {
                    X509Data = new Downloader.X509DataType()
                    {
                        X509IssuerSerial = new Downloader.X509IssuerSerialType()
                        {
                            X509IssuerName = x509Certificate2.IssuerName.Name,
                            X509SerialNumber = x509Certificate2.GetSerialNumberString()
                        },
                        X509Certificate = x509Certificate2.RawData
                    }
                }
            };
        }

        #endregion

        #region Authentication
        /// <summary>
        /// Method to Get the token using an specified certificate
        /// </summary>
        /// <returns>Returns the token in string format</returns>
        public string GetToken(ICertificate certificate)
        {
            // Every operation calls this, so each operation authenticates afresh.
            return this.GetToken(certificate.FullName, certificate.Password);
        }

        /// <summary>
        /// Method to Get the token using an specified certificate
        /// </summary>
        /// <param name="FileName">Path of the certificate</param>
        /// <param name="Pass">Certificate password</param>
        /// <returns>Returns the token in string format</returns>
        public string GetToken(string FileName, string Pass)
        {
            // TransportWithMessageCredential uses HTTPS for transport and signs the SOAP message
            // with the client certificate set below.
            BasicHttpBinding binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportWithMessageCredential);
            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;
            EndpointAddress remoteAddress = new EndpointAddress(CLS_SATWS_Settings.UrlAutenticacion);

            AutenticacionClient autenticacion = new AutenticacionClient(binding, remoteAddress);
            // ServicePointManager is process-wide, so this callback applies to every HTTPS
            // connection in the process. It accepts a server certificate only when there are no
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            // MachineKeySet stores the private key in the machine key store only while this object
            // is held; it is released once the token has been obtained.
            var certx509 = new X509Certificate2(FileName, Pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
            try
            {
                autenticacion.ClientCredentials.ClientCertificate.Certificate = certx509;

                // Autentica returns the token text that the other calls place in "WRAP
                // access_token=\"...\"".
                string str = autenticacion.Autentica();
                return str;
            }
            finally
            {
                certx509.Reset();
            }
        }
        #endregion

        #region Token
        /// <summary>
        /// Combines a DER certificate and an encrypted private key into PFX bytes protected by
        /// keyPass. Any failure, including a wrong password, returns null, never throws.
        /// </summary>
        public byte[] CerKey2Pfx(byte[] DataCer, byte[] DataKey, string keyPass)
        {
            try
            {
                byte[] pfxData = null;
                X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(DataCer);
                // The same keyPass both decrypts the key and protects the PFX produced below.
                var privateKey = Org.BouncyCastle.Security.PrivateKeyFactory.DecryptKey(keyPass.ToCharArray(), new MemoryStream(DataKey));
                Org.BouncyCastle.X509.X509Certificate certificate = new Org.BouncyCastle.X509.X509Certificate(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(cert).CertificateStructure);
                var x509CertificateEntries = new Org.BouncyCastle.Pkcs.X509CertificateEntry[1];
                x509CertificateEntries[0] = new Org.BouncyCastle.Pkcs.X509CertificateEntry(certificate);

                var store = new Pkcs12Store();
                // The key entry is stored under an empty alias, with the certificate as its
                // one-element chain.
                store.SetKeyEntry("", new AsymmetricKeyEntry(privateKey), x509CertificateEntries);
                using (MemoryStream ms = new MemoryStream())
                {
                    store.Save(ms, keyPass.ToCharArray(), new SecureRandom());
                    pfxData = ms.ToArray();
                }
                // Re-encodes the PKCS#12 data with definite lengths, for readers that do not
                // accept BER indefinite-length encoding.
                byte[] pfx = Pkcs12Utilities.ConvertToDefiniteLength(pfxData, keyPass.ToCharArray());
                return pfx;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region Tag
        /// <summary>
        /// Builds the window title "text|[code]". For example, "Form" and "12" give "Form|[12]". If
        /// a window with that title already exists while a process of the given name is running,
        /// the window is brought to the front and an empty string is returned. Otherwise the title
        /// is returned for the caller to use.
        /// </summary>
        public string CreateTagForm(string _TextForm, string code)
        {
            string title = string.Format("{0}|[{1}]", _TextForm, code);
            foreach (Process process in Process.GetProcessesByName("Auditanet"))
            {
                // FindWindow searches by title only, so the loop variable is unused. The loop only
                // requires that at least one matching process is running.
                int windowName = CLS_SATWS_Peticiones.FindWindow((string)null, title);
                if (windowName != 0)
                {
                    try
                    {
                        CLS_SATWS_Peticiones.SetForegroundWindow(windowName);
                        // The value 9 is the Win32 SW_RESTORE command, which restores a minimized
                        // window before it is shown.
                        CLS_SATWS_Peticiones.ShowWindow((IntPtr)windowName, 9);
                    }
                    catch
                    {
                    }
                    // An empty return tells the caller the window already exists.
                    return string.Empty;
                }
            }
            return title;
        }
        #endregion
    }
}
