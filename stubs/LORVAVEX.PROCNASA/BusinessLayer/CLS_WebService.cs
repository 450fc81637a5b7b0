// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_WebService of the maker's framework (part 002 carries a fuller copy as
// ConnectorSATCore.BusinessLayer.CLS_WebService): SOAP 1.1 calls that post a ready envelope.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public class CLS_WebService
    {
        public class SOAP
        {
            public SOAP(string url)
            {
                Url = url;
            }

            public string Url { get; }

            /// <summary>
            /// Posts the request's envelope (CustomSoapRequestString) through its CustomHttpRequest, or to Url with its
            /// SoapAction; the reply is read also when the server answers with an HTTP error (a SOAP fault).
            /// </summary>
            public WsResponseInfo Invoke(ref WsRequestInfo requestInfo)
            {
                try
                {
                    if (requestInfo == null) throw new Exception("No se recibió el parámetro correcto <RequestInfo>.");
                    if (string.IsNullOrWhiteSpace(requestInfo.MethodName)) throw new Exception("No se recibió el nombre del método a consumir.");
                    WsResponseInfo responseInfo = new WsResponseInfo { RequestXml = XDocument.Parse(requestInfo.CustomSoapRequestString) };
                    HttpWebRequest request = requestInfo.CustomHttpRequest;
                    if (request == null)
                    {
                        request = (HttpWebRequest)WebRequest.Create(Url);
                        request.Method = "POST";
                        request.ContentType = "text/xml;charset=\"utf-8\"";
                        request.Headers.Add("SOAPAction", requestInfo.SoapAction);
                    }
                    byte[] body = Encoding.UTF8.GetBytes(requestInfo.CustomSoapRequestString);
                    using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                    HttpWebResponse response;
                    try
                    {
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    catch (WebException ex) when (ex.Response != null)
                    {
                        response = (HttpWebResponse)ex.Response;
                    }
                    using (response)
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        responseInfo.StatusCode = response.StatusCode;
                        string text = reader.ReadToEnd();
                        responseInfo.ResponseXml = string.IsNullOrWhiteSpace(text) ? null : XDocument.Parse(text);
                    }
                    return responseInfo;
                }
                catch (Exception ex)
                {
                    throw new Exception("Invoke: " + ex.Message);
                }
            }

            public class WsRequestInfo
            {
                public string SoapAction { get; set; }
                public string MethodName { get; set; }
                public string CustomSoapRequestString { get; set; }
                public HttpWebRequest CustomHttpRequest { get; set; }
            }

            public class WsResponseInfo
            {
                public HttpStatusCode StatusCode { get; set; }
                public XDocument RequestXml { get; set; }
                public XDocument ResponseXml { get; set; }
            }
        }
    }
}
