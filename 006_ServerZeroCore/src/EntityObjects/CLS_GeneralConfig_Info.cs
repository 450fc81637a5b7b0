/*
 * Settings record: service port, client host, port and alias, a monitorable flag and a Windows
 * user name.
 */
namespace ServerZeroCore.EntityObjects
{
    public class CLS_GeneralConfig_Info
    {
        public int ServicePort { get; set; }
        public string ClientHostName { get; set; }
        public int ClientPort { get; set; }
        public bool IsMonitorable { get; set; }
        public string WinUser { get; set; }
        public string ClientAlias { get; set; }
    }
}
