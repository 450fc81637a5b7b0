// Stand-in for the SAT bulk-download web services (Descarga Masiva de CFDI): the four SOAP 1.1
// services Autenticacion, SolicitaDescargaService, VerificaSolicitudDescargaService and
// DescargaMasivaService on one port of 127.0.0.1, dispatched by SOAPAction as their contracts
// define it. Requests are answered from a folder of CFDI XML files: a request by dates or by UUID
// gets an IdSolicitud, its first verification reports it accepted (1), the next ones finished (3)
// with its package ids, and each package is a base64 zip of the matching CFDI files. Like the
// other SAT stand-ins it checks neither the WS-Security signature, the xmldsig Signature in the
// bodies nor the WRAP token; it serves CFDI packages only (no Metadata files).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SATWebServices
{
    public sealed class SATServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Auth = "http://DescargaMasivaTerceros.gob.mx";
        private static readonly XNamespace Sat = "http://DescargaMasivaTerceros.sat.gob.mx";
        private static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string Aceptada = "Solicitud Aceptada";
        // El SAT arma paquetes de hasta 200,000 CFDI.
        private const int CfdiPorPaquete = 200000;

        private readonly TcpListener listener;
        private readonly string cfdiFolder;
        private readonly X509Certificate2 tls;
        private readonly Dictionary<string, Func<XElement, XElement>> operations;
        private readonly ConcurrentDictionary<string, Solicitud> solicitudes = new ConcurrentDictionary<string, Solicitud>();
        private readonly ConcurrentDictionary<string, List<string>> paquetes = new ConcurrentDictionary<string, List<string>>();

        private class Solicitud
        {
            public string Tipo, RfcEmisor, RfcReceptor, Folio, EstadoComprobante;
            public DateTime FechaInicial, FechaFinal;
            public int Verificaciones;
            public List<string> IdsPaquetes;
            public int NumeroCFDIs;
        }

        public SATServer(int port, string cfdiFolder, X509Certificate2 tls = null)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.cfdiFolder = cfdiFolder;
            this.tls = tls;
            string solicita = "http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/";
            operations = new Dictionary<string, Func<XElement, XElement>>(StringComparer.Ordinal)
            {
                { "/Autenticacion/Autenticacion.svc|http://DescargaMasivaTerceros.gob.mx/IAutenticacion/Autentica", Autentica },
                { "/SolicitaDescargaService.svc|" + solicita + "SolicitaDescargaEmitidos", b => Solicita(b, "Emitidos") },
                { "/SolicitaDescargaService.svc|" + solicita + "SolicitaDescargaRecibidos", b => Solicita(b, "Recibidos") },
                { "/SolicitaDescargaService.svc|" + solicita + "SolicitaDescargaFolio", b => Solicita(b, "Folio") },
                // Contrato anterior de una sola operación: con RfcEmisor pide emitidos; sin él, recibidos.
                { "/SolicitaDescargaService.svc|" + solicita + "SolicitaDescarga", b => Solicita(b, string.IsNullOrEmpty((string)b.Element(Sat + "solicitud")?.Attribute("RfcEmisor")) ? "Recibidos" : "Emitidos", "SolicitaDescarga") },
                { "/VerificaSolicitudDescargaService.svc|http://DescargaMasivaTerceros.sat.gob.mx/IVerificaSolicitudDescargaService/VerificaSolicitudDescarga", Verifica },
                { "/DescargaMasivaService.svc|http://DescargaMasivaTerceros.sat.gob.mx/IDescargaMasivaTercerosService/Descargar", Descarga },
            };
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        ThreadPool.QueueUserWorkItem(_ => Serve(client));
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        #region HTTP

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    byte[] first = new byte[1];
                    // 0x16 abre un handshake TLS: con certificado se atiende https en el mismo puerto.
                    if (tls != null && client.Client.Receive(first, 1, SocketFlags.Peek) == 1 && first[0] == 0x16)
                    {
                        SslStream ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(tls, false, SslProtocols.Tls12, false);
                        stream = ssl;
                    }
                    string[] head = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    Dictionary<string, string> headers = head.Skip(1).Where(h => h.Contains(":"))
                        .ToDictionary(h => h.Substring(0, h.IndexOf(':')).Trim(), h => h.Substring(h.IndexOf(':') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
                    string value;
                    if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    // Only Content-Length sizes the body in this stub, so a chunked request is
                    // read as empty, fails to parse and is closed with no answer; the SAT services
                    // over IIS accept chunked bodies.
                    byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
                    for (int read = 0, n; read < body.Length; read += n)
                        if ((n = stream.Read(body, read, body.Length - read)) == 0)
                            throw new IOException("Cuerpo incompleto");
                    // The query string is dropped and only the path with SOAPAction selects an
                    // operation, so a GET for ?wsdl gets the ActionNotSupported fault here, while
                    // the SAT services return their WSDL.
                    string path = head[0].Split(' ')[1].Split('?')[0];
                    string action = headers.TryGetValue("SOAPAction", out value) ? value.Trim('"') : string.Empty;
                    int status = 200;
                    XElement reply;
                    Func<XElement, XElement> operation;
                    if (operations.TryGetValue(path + "|" + action, out operation))
                        reply = operation(XDocument.Parse(Encoding.UTF8.GetString(body)).Root.Element(Soap + "Body").Elements().First());
                    else
                    {
                        status = 500;
                        reply = Fault("a:ActionNotSupported", string.Format("The message with Action '{0}' cannot be processed at the receiver, due to a ContractFilter mismatch at the EndpointDispatcher.", action));
                    }
                    byte[] xml = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
                    // Each connection serves one request and is then closed, whereas the SAT
                    // services keep HTTP/1.1 connections open for further requests.
                    Write(stream, string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n", status, status == 200 ? "OK" : "Internal Server Error", xml.Length));
                    stream.Write(xml, 0, xml.Length);
                    stream.Flush();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("SATWebServices: {0}", ex.Message);
                }
            }
        }

        private static string ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            int b;
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                if ((b = stream.ReadByte()) < 0)
                    throw new IOException("Conexión cerrada");
                head.Append((char)b);
            }
            return head.ToString().TrimEnd();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static XElement Envelope(XElement header, XElement body)
        {
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap),
                header == null ? null : new XElement(Soap + "Header", header),
                new XElement(Soap + "Body", body));
        }

        private static XElement Fault(string code, string text)
        {
            return Envelope(null, new XElement(Soap + "Fault",
                new XElement("faultcode", new XAttribute(XNamespace.Xmlns + "a", "http://schemas.microsoft.com/ws/2005/05/addressing/none"), code),
                new XElement("faultstring", new XAttribute(XNamespace.Xml + "lang", "en-US"), text)));
        }

        #endregion

        #region Servicios

        private XElement Autentica(XElement body)
        {
            DateTime now = DateTime.UtcNow;
            string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            return Envelope(
                new XElement(Wsse + "Security", new XAttribute(Soap + "mustUnderstand", "1"), new XAttribute(XNamespace.Xmlns + "o", Wsse),
                    new XElement(Wsu + "Timestamp", new XAttribute(XNamespace.Xmlns + "u", Wsu), new XAttribute(Wsu + "Id", "_0"),
                        new XElement(Wsu + "Created", now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")),
                        new XElement(Wsu + "Expires", now.AddMinutes(5).ToString("yyyy-MM-ddTHH:mm:ss.fffZ")))),
                new XElement(Auth + "AutenticaResponse", new XElement(Auth + "AutenticaResult", token)));
        }

        private XElement Solicita(XElement body, string tipo, string operation = null)
        {
            XElement solicitud = body.Element(Sat + "solicitud");
            // Any request with a solicitud element is accepted with a new id and code 5000,
            // whatever its dates, RFCs or repetition; the SAT service answers a repeated request
            // with code 5005 instead.
            string id = Guid.NewGuid().ToString().ToUpperInvariant();
            string codEstatus = "5000", mensaje = Aceptada;
            if (solicitud == null)
            {
                id = string.Empty;
                codEstatus = "301";
                mensaje = "XML Mal Formado";
            }
            else
                solicitudes[id] = new Solicitud
                {
                    Tipo = tipo,
                    RfcEmisor = (string)solicitud.Attribute("RfcEmisor"),
                    // Emitidos lleva el receptor como filtro opcional en RfcReceptores/RfcReceptor.
                    RfcReceptor = (string)solicitud.Attribute("RfcReceptor") ?? (string)solicitud.Descendants(Sat + "RfcReceptor").FirstOrDefault(),
                    Folio = (string)solicitud.Attribute("Folio"),
                    EstadoComprobante = (string)solicitud.Attribute("EstadoComprobante"),
                    FechaInicial = Fecha((string)solicitud.Attribute("FechaInicial"), DateTime.MinValue),
                    FechaFinal = Fecha((string)solicitud.Attribute("FechaFinal"), DateTime.MaxValue),
                };
            operation = operation ?? "SolicitaDescarga" + tipo;
            return Envelope(null, new XElement(Sat + (operation + "Response"),
                new XElement(Sat + (operation + "Result"), new XAttribute("IdSolicitud", id), new XAttribute("CodEstatus", codEstatus), new XAttribute("Mensaje", mensaje))));
        }

        private XElement Verifica(XElement body)
        {
            string id = (string)body.Element(Sat + "solicitud")?.Attribute("IdSolicitud") ?? string.Empty;
            Solicitud solicitud;
            XElement result = new XElement(Sat + "VerificaSolicitudDescargaResult");
            if (!solicitudes.TryGetValue(id, out solicitud))
                Resultado(result, "5004", "No se encontró la solicitud", 5, "5004", 0);
            else
            {
                lock (solicitud)
                {
                    // La primera verificación encuentra la solicitud aceptada; las siguientes, terminada.
                    if (solicitud.Verificaciones++ == 0)
                        Resultado(result, "5000", Aceptada, 1, "5000", 0);
                    else
                    {
                        if (solicitud.IdsPaquetes == null)
                            ArmarPaquetes(id, solicitud);
                        if (solicitud.NumeroCFDIs == 0)
                            Resultado(result, "5000", Aceptada, 5, "5004", 0);
                        else
                        {
                            Resultado(result, "5000", Aceptada, 3, "5000", solicitud.NumeroCFDIs);
                            result.Add(solicitud.IdsPaquetes.Select(p => new XElement(Sat + "IdsPaquetes", p)));
                        }
                    }
                }
            }
            return Envelope(null, new XElement(Sat + "VerificaSolicitudDescargaResponse", result));
        }

        private static void Resultado(XElement result, string codEstatus, string mensaje, int estado, string codigoEstado, int numeroCfdis)
        {
            result.Add(new XAttribute("CodEstatus", codEstatus), new XAttribute("EstadoSolicitud", estado),
                new XAttribute("CodigoEstadoSolicitud", codigoEstado), new XAttribute("NumeroCFDIs", numeroCfdis), new XAttribute("Mensaje", mensaje));
        }

        private XElement Descarga(XElement body)
        {
            string id = (string)body.Element(Sat + "peticionDescarga")?.Attribute("IdPaquete") ?? string.Empty;
            List<string> files;
            string codEstatus = "5004", mensaje = "No se encontró la información", paquete = string.Empty;
            if (paquetes.TryGetValue(id, out files))
            {
                using (MemoryStream zip = new MemoryStream())
                {
                    using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                        foreach (string file in files)
                            using (Stream entry = archive.CreateEntry(Uuid(XDocument.Load(file)) + ".xml").Open())
                            using (FileStream source = File.OpenRead(file))
                                source.CopyTo(entry);
                    paquete = Convert.ToBase64String(zip.ToArray());
                }
                codEstatus = "5000";
                mensaje = Aceptada;
            }
            return Envelope(
                new XElement(Sat + "respuesta", new XAttribute(XNamespace.Xmlns + "h", Sat), new XAttribute("CodEstatus", codEstatus), new XAttribute("Mensaje", mensaje)),
                new XElement(Sat + "RespuestaDescargaMasivaTercerosSalida", new XElement(Sat + "Paquete", paquete)));
        }

        #endregion

        #region CFDI

        private void ArmarPaquetes(string id, Solicitud solicitud)
        {
            List<string> files = Directory.GetFiles(cfdiFolder, "*.xml").OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => Coincide(XDocument.Load(f), solicitud)).ToList();
            solicitud.NumeroCFDIs = files.Count;
            solicitud.IdsPaquetes = new List<string>();
            for (int i = 0; i * CfdiPorPaquete < files.Count; i++)
            {
                string idPaquete = string.Format("{0}_{1:00}", id, i + 1);
                paquetes[idPaquete] = files.Skip(i * CfdiPorPaquete).Take(CfdiPorPaquete).ToList();
                solicitud.IdsPaquetes.Add(idPaquete);
            }
        }

        private static bool Coincide(XDocument cfdi, Solicitud solicitud)
        {
            XElement timbre = cfdi.Descendants().FirstOrDefault(e => e.Name.LocalName == "TimbreFiscalDigital");
            if (cfdi.Root.Name.LocalName != "Comprobante" || timbre == null)
                return false;
            if (solicitud.Tipo == "Folio")
                return string.Equals((string)timbre.Attribute("UUID"), solicitud.Folio, StringComparison.OrdinalIgnoreCase);
            // Los CFDI de la carpeta están vigentes: una solicitud de cancelados no encuentra ninguno.
            if (solicitud.EstadoComprobante == "Cancelado")
                return false;
            string emisor = (string)cfdi.Root.Elements().FirstOrDefault(e => e.Name.LocalName == "Emisor")?.Attribute("Rfc");
            string receptor = (string)cfdi.Root.Elements().FirstOrDefault(e => e.Name.LocalName == "Receptor")?.Attribute("Rfc");
            // El periodo se aplica a la fecha de certificación del SAT (FechaTimbrado).
            DateTime fecha = Fecha((string)timbre.Attribute("FechaTimbrado"), DateTime.MinValue);
            bool rfc = solicitud.Tipo == "Emitidos"
                ? emisor == solicitud.RfcEmisor && (string.IsNullOrEmpty(solicitud.RfcReceptor) || receptor == solicitud.RfcReceptor)
                : receptor == solicitud.RfcReceptor;
            return rfc && fecha >= solicitud.FechaInicial && fecha <= solicitud.FechaFinal;
        }

        private static string Uuid(XDocument cfdi)
        {
            return (string)cfdi.Descendants().First(e => e.Name.LocalName == "TimbreFiscalDigital").Attribute("UUID");
        }

        private static DateTime Fecha(string value, DateTime valorDefault)
        {
            DateTime fecha;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha) ? fecha : valorDefault;
        }

        #endregion
    }
}
