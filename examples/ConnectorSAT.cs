using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;

using ConnectorSATCore.BusinessLayer;
using ConnectorSATCore.EntityObjects;
using ConnectorSATCore.EntityObjects.Enumeradores;
using ConnectorSATCore.EntityObjects.Interfaces;

namespace Examples
{
    /// <summary>
    /// Part 002 against the SAT stand-in (start it first with the README's command): authenticate, request by dates
    /// and by UUID, verify until finished, download the packages; then the same request with a wrong PFX password.
    /// Args: [stand-in address, http://127.0.0.1:8443] [pfx] [password] [download folder].
    /// </summary>
    public static class ConnectorSAT
    {
        public static void Run(string[] args)
        {
            var url = (args.Length > 0 ? args[0] : "http://127.0.0.1:8443").TrimEnd('/');
            var pfx = args.Length > 1 ? args[1] : "examples/Data/SAT/EPR010101AB1.pfx";
            var password = args.Length > 2 ? args[2] : "12345678a";
            var folder = args.Length > 3 ? args[3] : Path.Combine(Path.GetTempPath(), "ConnectorSAT");
            const string rfc = "EPR010101AB1";

            // The host's .config part: the four addresses (the authentication one is https, as WCF requires).
            CLS_SATWS_Settings.UrlAutenticacion = new UriBuilder(url) { Scheme = "https" }.Uri + "Autenticacion/Autenticacion.svc";
            CLS_SATWS_Settings.UrlSolicitud = url + "/SolicitaDescargaService.svc?WSDL";
            CLS_SATWS_Settings.UrlVerificacion = url + "/VerificaSolicitudDescargaService.svc?wsdl";
            CLS_SATWS_Settings.UrlDescarga = url + "/DescargaMasivaService.svc?wsdl";

            var sat = new CLS_SATWS_Peticiones(pfx, password);
            sat.OnRequestError += (sender, message) => Console.WriteLine("  OnRequestError: " + message);

            // 1. Authentication
            try { Console.WriteLine("Token: " + sat.GetToken(new Certificate(pfx, password))); }
            catch (Exception ex) { Console.WriteLine("GetToken: " + ex.GetType().Name + ": " + ex.Message); }

            // 2. Requests: received and issued in January 2023, and one CFDI by UUID
            var solicitudes = new[]
            {
                new CLS_SolicitudInfo { RFCSolicitante = rfc, RFCReceptor = rfc, FechaInicial = new DateTime(2023, 1, 1), FechaFinal = new DateTime(2023, 1, 31, 23, 59, 59) },
                new CLS_SolicitudInfo { RFCSolicitante = rfc, RFCEmisor = rfc, FechaInicial = new DateTime(2023, 1, 1), FechaFinal = new DateTime(2023, 1, 31, 23, 59, 59) },
                new CLS_SolicitudInfo { RFCSolicitante = rfc, UUID = "0A1B2C3D-4E5F-4A6B-9C7D-8E9F0A1B2C32" },
            };
            foreach (var solicitud in solicitudes)
            {
                var result = solicitud.UUID == null ? sat.SendRequestWSSAT(solicitud) : sat.SendRequestWSSATByUUID(solicitud);
                Console.WriteLine("Request {0}: {1}", solicitud.UUID ?? (solicitud.RFCEmisor == null ? "received" : "issued"),
                    result.Length == 0 ? "IdSolicitud " + solicitud.IdSolicitud : result);
                if (result.Length > 0)
                    continue;

                // 3. Verify until the request is finished (or rejected / failed)
                IVerificacion verificacion = null;
                for (var attempt = 0; attempt < 10; attempt++)
                {
                    verificacion = sat.VerifyRequestWSSATNew(solicitud);
                    if (verificacion == null)
                        break;
                    Console.WriteLine("  Verify: {0} CodEstatus {1} NumeroCFDIs {2}", verificacion.StatusDescription, verificacion.CodEstatus, verificacion.NumeroCFDIs);
                    if (verificacion.Status != (int)EstatusSolicitud.Aceptada && verificacion.Status != (int)EstatusSolicitud.EnProceso)
                        break;
                    Thread.Sleep(1000);
                }

                // 4. Download each package as <folder>/<IdSolicitud>/<IdPaquete>.zip
                if (verificacion?.Status == (int)EstatusSolicitud.Ready)
                    foreach (var paquete in verificacion.Paquetes)
                    {
                        var error = string.Empty;
                        var descarga = sat.DownloadFromSWSATOneByOneNew(solicitud, folder, ref error, paquete);
                        if (descarga == null)
                            Console.WriteLine("  Download {0}: {1}", paquete.IdPaquete, error);
                        else
                            using (var zip = ZipFile.OpenRead(descarga.RutaZip))
                                Console.WriteLine("  Download {0}: {1} [{2}]", paquete.IdPaquete, descarga.RutaZip, String.Join(", ", zip.Entries.Select(e => e.Name)));
                    }
            }

            // 5. A wrong PFX password takes the error path
            Console.WriteLine("Wrong password: " + new CLS_SATWS_Peticiones(pfx, "wrong").SendRequestWSSAT(solicitudes[0]));
        }
    }
}
