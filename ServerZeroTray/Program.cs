using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.BusinessLayer;
using ServerZeroCore.EntityObjects;
using ServerZeroCore.Global;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient;

namespace ServerZeroTray
{
    /// <summary>
    /// Bandeja de ServerZero: se registra con el Id de la bandeja y abre los programas que pide el
    /// servicio (OPEN_PROGRAM). Con el argumento "remoto" es el ejecutor remoto: recibe la tarea
    /// (EXECUTE_TASK), la ejecuta aquí y devuelve su resultado (TASK_RESULT). Argumentos:
    /// [bandeja|remoto] [host] [puerto]; sin puerto toma el del servicio de la configuración
    /// junto al programa. Termina al perder la conexión.
    /// </summary>
    internal static class Program
    {
        private const string RemoteExecutorId = "d2446d26-a181-41bb-a9cf-fc366c723d4f";

        private static int Main(string[] args)
        {
            bool Remote = args.Length > 0 && args[0].Equals("remoto", StringComparison.OrdinalIgnoreCase);
            CLS_ServerZeroClient Client = new CLS_ServerZeroClient(Remote ? RemoteExecutorId : CLS_Tray_BAL.TrayClientId, Remote ? "Ejecutor remoto" : "Bandeja")
            {
                HostName = args.Length > 1 ? args[1] : "127.0.0.1",
                Port = args.Length > 2 ? int.Parse(args[2]) : new CLS_Configuration_BAL().GetEntityGeneralConfig().ServicePort
            };
            Client.OnRequestReceived += (sender, e) =>
            {
                if (e.Request.ResquestType == eRequestType.OPEN_PROGRAM)
                {
                    e.Response = Remote ? ExecuteTask(Client, e.Request) : OpenProgram(e.Request);
                }
            };

            for (int Attempt = 1; !Client.IsConnected; Attempt++)
            {
                try
                {
                    Client.Connect();
                }
                catch (Exception ex)
                {
                    if (Attempt == 5)
                    {
                        Funciones.Log($"ServerZeroTray: {ex.Message}", EventLogEntryType.Error);
                        return 1;
                    }
                    Thread.Sleep(1000);
                }
            }
            Console.WriteLine($"{Client.Alias}: conectado a ServerZero en {Client.HostName}:{Client.Port}");
            while (Client.IsConnected)
            {
                Thread.Sleep(500);
            }
            return 0;
        }

        /// <summary>
        /// Abre el programa y responde el Id de su proceso, que el servicio sigue hasta que termina.
        /// </summary>
        private static Response OpenProgram(Request Request)
        {
            CLS_ExcuteApp_Info App = (CLS_ExcuteApp_Info)CLS_Json.DeserializeObject(Request.Data, typeof(CLS_ExcuteApp_Info));
            using (Process Started = Process.Start(new ProcessStartInfo(App.ApplicationPath, App.Params ?? string.Empty) { UseShellExecute = false }))
            {
                return new Response { OK = true, Description = $"Aplicación {Path.GetFileName(App.ApplicationPath)} iniciada (proceso {Started.Id}).", Data = Started.Id.ToString() };
            }
        }

        /// <summary>
        /// Acepta la tarea y la ejecuta después de responder; el resultado va con el Id de la
        /// solicitud recibida. The service registers that Id only after this answer reaches it, so
        /// a result it does not find yet is sent again.
        /// </summary>
        private static Response ExecuteTask(CLS_ServerZeroClient Client, Request Request)
        {
            CLS_Task_Info TaskInfo = (CLS_Task_Info)CLS_Json.DeserializeObject(Request.Data, typeof(CLS_Task_Info));
            TaskInfo.RemoteExecution = false;
            Task.Run(() =>
            {
                CLS_PerformTask_BAL PerformTaskBal = new CLS_PerformTask_BAL();
                PerformTaskBal.PerformTask(TaskInfo, null, null, Enumeradores.eModoEjecucion.REMOTO, null);
                Request Result = new Request { Id = Request.Id, ResquestType = eRequestType.TASK_RESULT, Description = "Resultado de la tarea", Data = CLS_Json.SerializeObject(PerformTaskBal.TaskResultListInfo[0]) };
                for (int Attempt = 0; Attempt < 10 && Client.SendRequest(Result)?.OK != true; Attempt++)
                {
                    Thread.Sleep(500);
                }
            });
            return new Response { OK = true, Description = $"Tarea {TaskInfo.TaskDescription} recibida para su ejecución." };
        }
    }
}
