using System.Configuration;

namespace ConnectorSATCore.BusinessLayer
{
    /// <summary>
    /// Direcciones de los servicios de descarga masiva. Se leen del appSettings del .config del
    /// programa (claves SATWS_UrlAutenticacion, SATWS_UrlSolicitud, SATWS_UrlVerificacion,
    /// SATWS_UrlDescarga); cuando una clave no está queda la dirección del SAT.
    /// </summary>
    public static class CLS_SATWS_Settings
    {
        public static string UrlAutenticacion { get; set; } = Leer("SATWS_UrlAutenticacion", "https://cfdidescargamasivasolicitud.clouda.sat.gob.mx/Autenticacion/Autenticacion.svc");

        public static string UrlSolicitud { get; set; } = Leer("SATWS_UrlSolicitud", "https://cfdidescargamasivasolicitud.clouda.sat.gob.mx/SolicitaDescargaService.svc?WSDL");

        public static string UrlVerificacion { get; set; } = Leer("SATWS_UrlVerificacion", "https://cfdidescargamasivasolicitud.clouda.sat.gob.mx/VerificaSolicitudDescargaService.svc?wsdl");

        public static string UrlDescarga { get; set; } = Leer("SATWS_UrlDescarga", "https://cfdidescargamasiva.clouda.sat.gob.mx/DescargaMasivaService.svc?wsdl");

        private static string Leer(string clave, string valorDefault)
        {
            return ConfigurationManager.AppSettings[clave] ?? valorDefault;
        }
    }
}
