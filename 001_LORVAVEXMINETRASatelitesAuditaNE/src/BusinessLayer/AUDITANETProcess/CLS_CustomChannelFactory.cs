using System;
using System.ServiceModel;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.AUDITANETProcess
{
    /// <summary>
    /// Fábrica de canales de los servicios de descarga masiva del SAT: enlace basicHttp (Transport en https) y la
    /// dirección del servicio del contrato TChannel tomada de la configuración (Settings).
    /// </summary>
    public class CLS_CustomChannelFactory<TChannel> : ChannelFactory<TChannel>
    {
        public CLS_CustomChannelFactory() : base(CreateBinding(Address()), new EndpointAddress(Address()))
        {
        }

        private static string Address()
        {
            string contract = typeof(TChannel).Name;
            if (contract.Contains("Autenticacion")) return Settings.Default.SATUrlAutenticacion;
            if (contract.Contains("Verifica")) return Settings.Default.SATUrlVerificacion;
            if (contract.Contains("Descarga") && !contract.Contains("Solicita")) return Settings.Default.SATUrlDescarga;
            return Settings.Default.SATUrlSolicitud;
        }

        private static BasicHttpBinding CreateBinding(string address)
            => new BasicHttpBinding(address.StartsWith("https", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
    }
}
