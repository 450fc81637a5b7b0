using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.BusinessLayer;

namespace ServerZeroCore.Global
{
    /// <summary>
    /// Instancias compartidas del servicio: el servidor de sockets y el cliente hacia el monitor central.
    /// </summary>
    public static class GeneralProperties
    {
        public static CLS_SocketServer SocketServer { get; set; }
        public static CLS_ServerZeroClient SocketClient { get; set; }
    }
}
