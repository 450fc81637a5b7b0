using LORVAVEX.PROCNASA.BusinessLayer;
using System;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient;

namespace Examples
{
    /// <summary>
    /// Connects a client to a running ServerZero and sends an ECHO; with a scheduled-task key it
    /// also asks the server to run that task. Arguments: [host] [port] [scheduledTaskKey].
    /// </summary>
    public static class ServerZeroClient
    {
        public static void Run(string[] args)
        {
            CLS_ServerZeroClient Client = new CLS_ServerZeroClient("0e5a7c1d-4b2f-4f7e-9d3a-6c8b1e2f3a4d", "Ejemplo")
            {
                HostName = args.Length > 0 ? args[0] : "127.0.0.1",
                Port = args.Length > 1 ? int.Parse(args[1]) : 3578
            };
            Client.Connect();
            Response Echo = Client.SendRequest(new Request { ResquestType = eRequestType.ECHO, Description = "Ejemplo" });
            Console.WriteLine($"ECHO: OK={Echo?.OK} {Echo?.Description}");
            if (args.Length > 2)
            {
                Response Perform = Client.SendRequest(new Request { ResquestType = eRequestType.PERFORM_TASK, Data = args[2] });
                Console.WriteLine($"PERFORM_TASK: OK={Perform?.OK} {Perform?.Description}");
            }
            Client.Disconnect();
        }
    }
}
