/*
 * Runs a TCP listener on Port and accepts connections on a background thread. Each connection is
 * wrapped in a CLS_ServerZeroClient and kept in ConnectedClientBal until it disconnects. Incoming
 * requests reach Client_OnRequestReceived, which sets e.Response by request type: registration
 * records the client's Id, Alias and GUI flag, PERFORM_TASK is passed to OnPerformTask
 * subscribers, and TASK_RESULT is attached to a request stored earlier with
 * AddStoredExecuteTaskRequestId. Outgoing traffic goes through SendRequest, SendResponse and
 * SendResponseToGUI, which look clients up in ConnectedClientBal. Port must be set before Start.
 */
using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.EntityObjects;
using ServerZeroCore.Global;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Servidor de sockets del servicio (puerto de la configuración). Los clientes (GUI, bandeja,
    /// ejecutor remoto, aplicaciones) se registran con su Id y Alias; el servidor les envía
    /// solicitudes y atiende las suyas: ECHO, PERFORM_TASK (ejecutar una tarea programada por su
    /// llave) y TASK_RESULT (resultado de una ejecución remota).
    /// </summary>
    public class CLS_SocketServer
    {
        /// <summary>
        /// TcpListener that tells whether it is listening.
        /// </summary>
        public class CLS_Listener : TcpListener
        {
            /// <summary>
            /// Listens on every local address of the machine, as Start passes IPAddress.Any.
            /// </summary>
            public CLS_Listener(IPAddress Address, int Port) : base(Address, Port)
            {
            }

            /// <summary>
            /// Exposes the protected Active flag, which is true between Start and Stop.
            /// AcceptClients loops on it.
            /// </summary>
            public bool Listening
            {
                get { return Active; }
            }
        }

        #region Propiedades
        /// <summary>
        /// Must be set before Start. A value of 0 lets the operating system choose a free port.
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// May stay null, in which case registration tells every client it is not monitored.
        /// </summary>
        public CLS_Configuration_BAL ConfigurationBal { get; set; }
        public CLS_Listener Server { get; private set; }
        public CLS_ConnectedClient_BAL ConnectedClientBal { get; } = new CLS_ConnectedClient_BAL();

        /// <summary>
        /// Un cliente pidió ejecutar la tarea programada con la llave recibida.
        /// </summary>
        public event EventHandler<string> OnPerformTask;

        /// <summary>
        /// Ids added through AnonymousClient_Add and matched case-insensitively. Adding an Id twice
        /// stores it twice, so a single Remove leaves it still matched.
        /// </summary>
        private readonly List<string> AnonymousClients = new List<string>();
        /// <summary>
        /// Keyed by request Id. An entry starts empty and receives the TASK_RESULT request that
        /// answers it, until RemoveStoredExecuteTaskRequestId drops it.
        /// </summary>
        private readonly Dictionary<string, CLS_StoredRequest_Info> StoredExecuteTaskRequests = new Dictionary<string, CLS_StoredRequest_Info>();
        #endregion

        #region Servidor
        public void Start()
        {
            try
            {
                CLS_Listener Listener = new CLS_Listener(IPAddress.Any, Port);
                Listener.Start();
                // Server is assigned only after the listener starts, so a failed bind leaves the
                // previous value in place.
                Server = Listener;
                // A background thread does not keep the process alive. It ends when Stop makes
                // Listening false.
                new Thread(() => AcceptClients(Listener)) { IsBackground = true, Name = "CLS_SocketServer" }.Start();
                Funciones.Log($"Servidor de sockets escuchando en el puerto {Port}", EventLogEntryType.Information, 0);
            }
            catch (Exception ex)
            {
                // The original exception type and stack are dropped, leaving only the message
                // prefixed with Start.
                throw new Exception(string.Format("Start: {0}", ex.Message));
            }
        }

        public void Stop()
        {
            if (Server != null)
            {
                // Stopping the listener makes the blocked AcceptTcpClient throw. Because Listening
                // is then false, the accept loop exits without logging.
                Server.Stop();
            }
            foreach (CLS_ServerZeroClient Client in ConnectedClientBal.GetClients())
            {
                ConnectedClientBal.Remove(Client);
                Client.Disconnect();
            }
        }

        private void AcceptClients(CLS_Listener Listener)
        {
            while (Listener.Listening)
            {
                try
                {
                    // Blocks until a connection arrives. Handlers are attached and the client is
                    // listed before BeginReceive, so a request arriving right away is already
                    // handled.
                    CLS_ServerZeroClient Client = new CLS_ServerZeroClient(Listener.AcceptTcpClient());
                    Client.OnRequestReceived += Client_OnRequestReceived;
                    // Disconnected clients remove themselves, so later lookups stop finding them.
                    Client.OnDisconnected += (sender, e) => ConnectedClientBal.Remove((CLS_ServerZeroClient)sender);
                    ConnectedClientBal.Add(Client);
                    Client.BeginReceive();
                }
                catch (Exception ex)
                {
                    // Exceptions caused by Stop are expected and not logged. Others are logged and
                    // the loop keeps accepting.
                    if (Listener.Listening)
                    {
                        Funciones.Log($"AcceptClients: {ex.Message}", EventLogEntryType.Error, 0);
                    }
                }
            }
        }

        private void Client_OnRequestReceived(object sender, RequestReceivedEventArgs e)
        {
            CLS_ServerZeroClient Client = (CLS_ServerZeroClient)sender;
            switch (e.Request.ResquestType)
            {
                case eRequestType.REGISTER_CLIENT:
                    // Null Data is read as empty text. A body that does not yield a Client_Info
                    // gives null, and the registration is rejected.
                    Client_Info ClientInfo = CLS_Json.DeserializeObject(e.Request.Data ?? string.Empty, typeof(Client_Info)) as Client_Info;
                    if (ClientInfo == null || string.IsNullOrWhiteSpace(ClientInfo.Id))
                    {
                        e.Response = new Response { OK = false, Description = "No se recibió el Id del cliente." };
                        break;
                    }
                    // Anonymous clients (plug-in runs) are not kept as applications.
                    if (!IsAnonymousClient(ClientInfo.Id))
                    {
                        CLS_LorvavexApplication_BAL.SaveApplication(ClientInfo, out bool IsNew);
                    }
                    // These values identify the connection for later lookups by Id and Alias. The
                    // GUI flag selects the targets of SendResponseToGUI and GUIIsConnected.
                    Client.Id = ClientInfo.Id;
                    Client.Alias = ClientInfo.Alias;
                    Client.IsGUI = ClientInfo.IsGUI;
                    // Data tells the client whether an enabled scheduled task monitors it.
                    e.Response = new Response
                    {
                        OK = true,
                        Description = "Cliente registrado.",
                        Data = (ConfigurationBal != null && ConfigurationBal.ApplicationIsMonitoring(ClientInfo.Id, ClientInfo.Alias)).ToString()
                    };
                    // Data carries the text True or False, from bool.ToString.
                    break;

                case eRequestType.ECHO:
                    e.Response = new Response { OK = true, Description = "ServerZero en línea." };
                    break;

                case eRequestType.PERFORM_TASK:
                    // Subscribers run before the response is built. With no subscribers, the
                    // request is still acknowledged with OK and its key echoed back.
                    OnPerformTask?.Invoke(this, e.Request.Data);
                    e.Response = new Response { OK = true, Description = "Solicitud de ejecución recibida.", Data = e.Request.Data };
                    break;

                case eRequestType.TASK_RESULT:
                    // The remote executor sends its result under the Id of the request that asked for it.
                    CLS_StoredRequest_Info StoredRequest = FindStoredExecuteTaskRequestInfo(e.Request.Id);
                    if (StoredRequest == null)
                    {
                        e.Response = new Response { OK = false, Description = "No se encontró la solicitud de ejecución." };
                        break;
                    }
                    // The holder of the stored entry sees the result by reading its request field.
                    StoredRequest.request = e.Request;
                    e.Response = new Response { OK = true, Description = "Resultado recibido." };
                    break;

                default:
                    e.Response = new Response { OK = false, Description = "Solicitud no soportada por el servidor." };
                    break;
            }
        }
        #endregion

        #region Envíos a clientes
        /// <summary>
        /// Sends the request to the client with that Id (and Alias, when given) and waits up to
        /// TimeOut seconds; null when the client is not connected or did not answer.
        /// </summary>
        public Response SendRequest(string ClientId, string Alias, Request Request, int TimeOut = 30)
        {
            // The default TimeOut waits up to 30 seconds for the client's answer.
            CLS_ServerZeroClient Client = ConnectedClientBal.FindClient(ClientId, Alias);
            if (Client == null)
            {
                return null;
            }
            try
            {
                return Client.SendRequest(Request, TimeOut);
            }
            catch
            {
                // A timeout or send failure returns null just like a missing client, so callers
                // cannot tell them apart.
                return null;
            }
        }

        public void SendResponse(string ClientId, string Alias, Response Response)
        {
            // Does nothing when no client matches. Unlike SendResponseToGUI, exceptions from the
            // send are not caught here.
            CLS_ServerZeroClient Client = ConnectedClientBal.FindClient(ClientId, Alias);
            if (Client != null)
            {
                Client.SendResponse(Response);
            }
        }

        public void SendResponseToGUI(Response Response)
        {
            // Each connected GUI client gets the same response, and a failure with one does not
            // stop the rest.
            foreach (CLS_ServerZeroClient Client in ConnectedClientBal.GetClients().Where(x => x.IsGUI && x.IsConnected))
            {
                try
                {
                    Client.SendResponse(Response);
                }
                catch
                {
                }
            }
        }

        public bool GUIIsConnected()
        {
            return ConnectedClientBal.GetClients().Any(x => x.IsGUI && x.IsConnected);
        }
        #endregion

        #region Clientes anónimos y solicitudes guardadas
        public void AnonymousClient_Add(string ClientId)
        {
            lock (AnonymousClients)
            {
                // The lock guards the list, which the request handler reads while outside callers
                // add and remove Ids.
                AnonymousClients.Add(ClientId);
            }
        }

        public void AnonymousClient_Remove(string ClientId)
        {
            lock (AnonymousClients)
            {
                AnonymousClients.Remove(ClientId);
            }
        }

        private bool IsAnonymousClient(string ClientId)
        {
            lock (AnonymousClients)
            {
                return AnonymousClients.Contains(ClientId, StringComparer.OrdinalIgnoreCase);
            }
        }

        public void AddStoredExecuteTaskRequestId(string RequestId)
        {
            lock (StoredExecuteTaskRequests)
            {
                // Assigning by index replaces an existing entry with the same Id and discards any
                // result it held. A null RequestId throws here, while Remove and Find map null to
                // an empty key.
                StoredExecuteTaskRequests[RequestId] = new CLS_StoredRequest_Info { requestId = RequestId };
            }
        }

        public void RemoveStoredExecuteTaskRequestId(string RequestId)
        {
            lock (StoredExecuteTaskRequests)
            {
                StoredExecuteTaskRequests.Remove(RequestId ?? string.Empty);
            }
        }

        public CLS_StoredRequest_Info FindStoredExecuteTaskRequestInfo(string RequestId)
        {
            lock (StoredExecuteTaskRequests)
            {
                // StoredRequest stays null when the Id is unknown.
                StoredExecuteTaskRequests.TryGetValue(RequestId ?? string.Empty, out CLS_StoredRequest_Info StoredRequest);
                return StoredRequest;
            }
        }
        #endregion
    }
}
