using System.Configuration;

namespace ServerZeroCore.Global.Authorization
{
    /// <summary>
    /// Credenciales del servicio de estadísticas. Las del fabricante no están en el repositorio; se
    /// leen de appSettings (StatisticalServiceUsername / StatisticalServicePassword).
    /// </summary>
    public class StatisticalServiceCredentials
    {
        public string Username { get; set; } = ConfigurationManager.AppSettings["StatisticalServiceUsername"] ?? string.Empty;
        public string Password { get; set; } = ConfigurationManager.AppSettings["StatisticalServicePassword"] ?? string.Empty;
    }
}
