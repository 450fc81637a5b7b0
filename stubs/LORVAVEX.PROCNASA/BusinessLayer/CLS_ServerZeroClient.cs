// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient of the maker's framework: the
// request/response types of the task server and one end of its socket link. The maker's wire
// format is not known; this stand-in's own is one JSON Packet per line (UTF-8) over TCP, and the
// same class serves both ends: a client connects and registers (Id, Alias), and the server wraps
// each accepted connection in one. Either end can send a Request and wait for its Response, and
// answers the Requests it receives through OnRequestReceived.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public class CLS_ServerZeroClient
    {
        #region Tipos
        public enum eRequestType
        {
            ECHO,
            OPEN_PROGRAM,
            PROCESS_TELLME_VARIABLE,
            REGISTER_CLIENT,
            PERFORM_TASK,
            TASK_RESULT
        }

        public class Request
        {
            public string Id { get; set; } = Guid.NewGuid().ToString();
            public eRequestType ResquestType { get; set; }
            public DateTime RequestDate { get; set; } = DateTime.Now;
            public string Description { get; set; }
            public string Data { get; set; }
        }

        public class Response
        {
            public string Id { get; set; }
            public bool OK { get; set; }
            public string Description { get; set; }
            public string Data { get; set; }
        }

        public class Client_Info
        {
            public string Id { get; set; }
            public string Alias { get; set; }
            public bool IsGUI { get; set; }
        }

        /// <summary>
        /// One line on the wire: a Request, or a Response with the Id of the Request it answers
        /// (none for a Response sent on its own).
        /// </summary>
        public class Packet
        {
            public Request Request { get; set; }
            public Response Response { get; set; }
            public string RequestId { get; set; }
        }

        public class RequestReceivedEventArgs : EventArgs
        {
            public Request Request { get; internal set; }
            /// <summary>
            /// La respuesta que se devuelve a quien envió la solicitud.
            /// </summary>
            public Response Response { get; set; }
        }
        #endregion

        #region Propiedades
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Alias { get; set; }
        public bool IsGUI { get; set; }
        public string HostName { get; set; }
        public int Port { get; set; }
        public bool IsConnected { get { return bConnected; } }

        /// <summary>
        /// Solicitudes recibidas; el manejador llena e.Response. Sin respuesta, un ECHO se contesta OK
        /// y cualquier otra solicitud se rechaza.
        /// </summary>
        public event EventHandler<RequestReceivedEventArgs> OnRequestReceived;
        /// <summary>
        /// Respuestas que no contestan una solicitud propia (avisos del servidor).
        /// </summary>
        public event EventHandler<Response> OnResponseReceived;
        public event EventHandler OnDisconnected;

        private TcpClient Client;
        private StreamWriter Writer;
        private readonly object WriteLock = new object();
        private readonly object ConnectLock = new object();
        private readonly ConcurrentDictionary<string, TaskCompletionSource<Response>> PendingRequests = new ConcurrentDictionary<string, TaskCompletionSource<Response>>();
        private volatile bool bConnected;
        #endregion

        #region Constructores
        public CLS_ServerZeroClient()
        {
        }

        public CLS_ServerZeroClient(string Id, string Alias)
        {
            this.Id = Id;
            this.Alias = Alias;
        }

        /// <summary>
        /// Server side: wraps an accepted connection; Id and Alias arrive with the registration.
        /// </summary>
        public CLS_ServerZeroClient(TcpClient AcceptedClient)
        {
            this.Id = null;
            this.Client = AcceptedClient;
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Connects to HostName:Port and registers Id and Alias; throws when refused.
        /// </summary>
        public void Connect()
        {
            lock (ConnectLock)
            {
                if (IsConnected)
                {
                    return;
                }
                Client = new TcpClient();
                Client.Connect(HostName, Port);
                BeginReceive();
            }

            Request Register = new Request
            {
                ResquestType = eRequestType.REGISTER_CLIENT,
                Description = "Registro de cliente",
                Data = CLS_Json.SerializeObject(new Client_Info { Id = Id, Alias = Alias, IsGUI = IsGUI })
            };
            Response Registered = SendRequest(Register, 10);
            if (Registered == null || !Registered.OK)
            {
                Disconnect();
                throw new Exception($"No se pudo registrar el cliente en {HostName}:{Port}. {Registered?.Description}");
            }
        }

        /// <summary>
        /// Starts reading the connection (called by Connect, or by the server for an accepted one).
        /// </summary>
        public void BeginReceive()
        {
            NetworkStream Stream = Client.GetStream();
            Writer = new StreamWriter(Stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            StreamReader Reader = new StreamReader(Stream, new UTF8Encoding(false));
            TcpClient Current = Client;
            bConnected = true;
            new Thread(() => ReceiveLoop(Current, Reader)) { IsBackground = true, Name = "CLS_ServerZeroClient" }.Start();
        }

        public void Disconnect()
        {
            Close(Client);
        }

        /// <summary>
        /// Sends the request and waits up to TimeOut seconds; null when no answer came.
        /// </summary>
        public Response SendRequest(Request Request, int TimeOut = 30)
        {
            TaskCompletionSource<Response> Waiter = new TaskCompletionSource<Response>();
            PendingRequests[Request.Id] = Waiter;
            try
            {
                Send(new Packet { Request = Request });
                return Waiter.Task.Wait(TimeSpan.FromSeconds(TimeOut)) ? Waiter.Task.Result : null;
            }
            finally
            {
                PendingRequests.TryRemove(Request.Id, out Waiter);
            }
        }

        public void SendResponse(Response Response, string RequestId = null)
        {
            Send(new Packet { Response = Response, RequestId = RequestId });
        }

        private void Send(Packet Packet)
        {
            if (!IsConnected)
            {
                throw new Exception("No hay conexión.");
            }
            string Line = CLS_Json.SerializeObject(Packet);
            lock (WriteLock)
            {
                Writer.WriteLine(Line);
            }
        }

        private void ReceiveLoop(TcpClient Current, StreamReader Reader)
        {
            try
            {
                string Line;
                while ((Line = Reader.ReadLine()) != null)
                {
                    Packet Packet = null;
                    try
                    {
                        Packet = CLS_Json.DeserializeObject(Line, typeof(Packet)) as Packet;
                    }
                    catch
                    {
                        continue;
                    }

                    if (Packet?.Request != null)
                    {
                        // Answered off the reading thread, so a handler may itself wait on a request.
                        Request Received = Packet.Request;
                        ThreadPool.QueueUserWorkItem(x => AnswerRequest(Received));
                    }
                    else if (Packet?.Response != null)
                    {
                        TaskCompletionSource<Response> Waiter;
                        if (Packet.RequestId != null && PendingRequests.TryGetValue(Packet.RequestId, out Waiter))
                        {
                            Waiter.TrySetResult(Packet.Response);
                        }
                        else
                        {
                            OnResponseReceived?.Invoke(this, Packet.Response);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (Close(Current))
                {
                    OnDisconnected?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void AnswerRequest(Request Received)
        {
            RequestReceivedEventArgs e = new RequestReceivedEventArgs { Request = Received };
            try
            {
                OnRequestReceived?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                e.Response = new Response { OK = false, Description = ex.Message };
            }

            if (e.Response == null)
            {
                e.Response = Received.ResquestType == eRequestType.ECHO
                    ? new Response { OK = true, Description = "En línea." }
                    : new Response { OK = false, Description = "Solicitud no atendida." };
            }
            if (e.Response.Id == null)
            {
                e.Response.Id = Received.Id;
            }

            try
            {
                SendResponse(e.Response, Received.Id);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closes the given connection; only the current one marks this end disconnected and
        /// releases the waiting requests. Returns whether it was the current one.
        /// </summary>
        private bool Close(TcpClient Which)
        {
            lock (ConnectLock)
            {
                try
                {
                    Which?.Close();
                }
                catch
                {
                }
                if (Which == null || Which != Client || !bConnected)
                {
                    return false;
                }
                bConnected = false;
            }
            foreach (TaskCompletionSource<Response> Waiter in PendingRequests.Values)
            {
                Waiter.TrySetResult(null);
            }
            return true;
        }
        #endregion
    }
}
