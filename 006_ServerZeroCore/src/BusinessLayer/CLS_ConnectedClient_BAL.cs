using LORVAVEX.PROCNASA.BusinessLayer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Conexiones abiertas del servidor de sockets; cada una toma su Id y Alias al registrarse.
    /// </summary>
    public class CLS_ConnectedClient_BAL
    {
        private readonly List<CLS_ServerZeroClient> Clients = new List<CLS_ServerZeroClient>();

        public void Add(CLS_ServerZeroClient Client)
        {
            lock (Clients)
            {
                Clients.Add(Client);
            }
        }

        public void Remove(CLS_ServerZeroClient Client)
        {
            lock (Clients)
            {
                Clients.Remove(Client);
            }
        }

        public List<CLS_ServerZeroClient> GetClients()
        {
            lock (Clients)
            {
                return Clients.ToList();
            }
        }

        /// <summary>
        /// The newest connected client registered with the Id and, when one is given, the Alias
        /// (both compared ignoring case and surrounding spaces); null when there is none.
        /// </summary>
        public CLS_ServerZeroClient FindClient(string Id, string Alias = null)
        {
            return GetClients().LastOrDefault(x => x.IsConnected
                && x.Id != null && x.Id.Trim().Equals((Id ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrWhiteSpace(Alias) || (x.Alias ?? string.Empty).Trim().Equals(Alias.Trim(), StringComparison.OrdinalIgnoreCase)));
        }
    }
}
