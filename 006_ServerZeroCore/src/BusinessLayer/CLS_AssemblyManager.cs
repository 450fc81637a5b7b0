using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.EntityObjects;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Threading;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Hosts one plug-in in its own AppDomain so it can be dropped with UnloadAssembly; the plug-in
    /// is reached only through a proxy created inside that domain.
    /// </summary>
    public class CLS_AssemblyManager
    {
        /// <summary>
        /// Derives from MarshalByRefObject so CreateInstanceAndUnwrap hands back a remote reference
        /// and the plug-in assembly loads only into the child domain, not the caller's.
        /// </summary>
        private class CLS_AssemblyProxy : MarshalByRefObject
        {
            //Referencia al DLL cargado
            private Assembly LoadedAssembly;

            /// <summary>
            /// The proxy lives until its domain is unloaded, so it never expires between runs.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }

            /// <summary>
            /// Raised with the plug-in path as sender; it has no null check, so a plug-in that
            /// reports feedback before anything subscribes throws inside the handler, where the
            /// exception is caught and written to the console.
            /// </summary>
            public event EventHandler<FeedBackInfo> OnReceiveFeedBack;

            /// <summary>
            /// Carga en memoria el DLL especificado
            /// </summary>
            /// <param name="AssemblyPath">La ubicación del DLL</param>
            public void LoadAssembly(string AssemblyPath)
            {
                // The extension is checked before existence, so a missing file with a wrong
                // extension reports the extension error.
                FileInfo f = new FileInfo(AssemblyPath);

                if (f.Extension.ToLower() != ".dll")
                {
                    throw new Exception("El archivo seleccionado no es un DLL.");
                }
                if (!f.Exists)
                {
                    throw new Exception("El archivo DLL no existe.");
                }

                // LoadFrom runs inside the child domain because this proxy lives there.
                LoadedAssembly = Assembly.LoadFrom(AssemblyPath);
            }

            /// <summary>
            /// Trae el tipo de clase "CLS_Execute" del DLL previamente cargado
            /// </summary>
            /// <returns>El tipo de la clase "CLS_Execute"</returns>
            private Type GetClsExecuteType()
            {
                if (LoadedAssembly == null)
                {
                    throw new Exception("No se ha cargado el DLL necesario.");
                }

                //Tipos dentro del DLL cargado
                Type[] types = (from x in LoadedAssembly.GetTypes()
                                where x.Name == "CLS_Execute"
                                select x).ToArray();

                // Matching is by simple name only, so a class named CLS_Execute in any namespace
                // qualifies; when several exist, the first returned by GetTypes is used.
                if (types.Length == 0)
                {
                    throw new Exception("No existe la clase \"CLS_Execute\" en el DLL especificado.");
                }

                return types[0];

            }

            /// <summary>
            /// Trae la metadata de la función "ExecuteOption" de la clase "CLS_Execute"
            /// </summary>
            /// <param name="ExecuteType">El tipo de la clase "CLS_Execute"</param>
            /// <returns>El medatada de la función "ExecuteOption"</returns>
            private MethodInfo GetDefaultMethodInfo(Type ExecuteType)
            {
                // Voy a usar por defecto el método operacional ExecuteOption(Id, Args, Path)
                MethodInfo method = ExecuteType.GetMethod("ExecuteOption");
                // GetMethod by name alone throws AmbiguousMatchException if the class has
                // overloads of ExecuteOption.
                if (method == null)
                {
                    throw new Exception("No existe la función \"ExecuteOption\" en la clase \"CLS_Execute\" dentro del DLL especificado.");
                }


                var paramsInfo = method.GetParameters();
                // The contract is exactly three string parameters: Id, Args and the plug-in's own
                // folder.
                if (paramsInfo.Length != 3)
                {
                    throw new Exception("La función \"ExecuteOption\" debe recibir 3 parámetros \"ExecuteOption(String Id, String Args, String Path)\" dentro del DLL especificado.");
                }

                if (paramsInfo[0].ParameterType != typeof(string))
                {
                    throw new Exception("La función \"ExecuteOption\" debe recibir como primer parámetro una cadena (String) dentro del DLL especificado.");
                }

                if (paramsInfo[1].ParameterType != typeof(string))
                {
                    throw new Exception("La función \"ExecuteOption\" debe recibir como segundo parámetro una cadena (String) dentro del DLL especificado.");
                }

                if (paramsInfo[2].ParameterType != typeof(string))
                {
                    throw new Exception("La función \"ExecuteOption\" debe recibir como tercer parámetro una cadena (String) dentro del DLL especificado.");
                }

                return method;
            }

            /// <summary>
            /// Runs the same lookups as ExecuteOption without creating an instance, so a plug-in
            /// can be rejected before it is run.
            /// </summary>
            public void VerifyAssemblyRequirements()
            {
                Type ExecuteType = GetClsExecuteType();
                GetDefaultMethodInfo(ExecuteType);
            }

            public string ExecuteOption(String Id, String Params)
            {
                Type ExecuteType = GetClsExecuteType();
                MethodInfo ExecuteTypeMethodInfo = GetDefaultMethodInfo(ExecuteType);

                // CLS_Execute must have a public parameterless constructor; a new instance is
                // created on every call, so no state carries over between runs.
                object ExecuteClassObject = ExecuteType.GetConstructor(Type.EmptyTypes).Invoke(null);
                // Feedback is wired before Invoke so progress sent during the run reaches the
                // caller.
                SetFeedBackEvent(ExecuteType, ExecuteClassObject);

                // The third argument is the folder the plug-in was loaded from, letting it find
                // files placed next to it.
                var d = ExecuteTypeMethodInfo.Invoke(ExecuteClassObject, new object[] { Id, Params, Path.GetDirectoryName(LoadedAssembly.Location) });
                // The result crosses the domain boundary as a JSON string, so the plug-in's return
                // type never has to be loaded in the caller's domain.
                string dataReceived = CLS_Json.SerializeObject(d);
                return dataReceived;
            }

            /// <summary>
            /// Se vincula el evento OnSendFeedBack de la clase AssemblyFeedBack (tipificada "Object")
            /// al evento Assembly_OnReceiveFeedBack de esta instancia, permitiendo el consumo del evento OnSendFeedBack.
            /// </summary>
            /// <param name="ExecuteType"></param>
            /// <param name="ExecuteClassObject"></param>
            private void SetFeedBackEvent(Type ExecuteType, object ExecuteClassObject)
            {
                // Feedback is optional: a missing AssemblyFeedBack property, a null value or a
                // missing OnSendFeedBack event leaves the run without progress reporting.
                try
                {
                    PropertyInfo AssemblyFeedBackProp = ExecuteType.GetProperty("AssemblyFeedBack");
                    if (AssemblyFeedBackProp != null)
                    {
                        object AssemblyFeedBack = AssemblyFeedBackProp.GetValue(ExecuteClassObject, null);
                        if (AssemblyFeedBack != null)
                        {
                            EventInfo MyAssemblyFeedBackEvent = AssemblyFeedBack.GetType().GetEvent("OnSendFeedBack");
                            if (MyAssemblyFeedBackEvent != null)
                            {
                                MethodInfo AssemblyEventHandler = typeof(CLS_AssemblyProxy).GetMethod("Assembly_OnReceiveFeedBack", BindingFlags.NonPublic | BindingFlags.Instance);
                                // The event's handler type must be compatible with (object,
                                // string), the signature of Assembly_OnReceiveFeedBack, or
                                // CreateDelegate throws.
                                var del = Delegate.CreateDelegate(MyAssemblyFeedBackEvent.EventHandlerType, this, AssemblyEventHandler);
                                MyAssemblyFeedBackEvent.AddEventHandler(AssemblyFeedBack, del);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message survives; the inner exception and stack trace are dropped.
                    throw new Exception(ex.Message);
                }
            }

            /// <summary>
            /// Evento escuchado por el DLL seleccionado
            /// </summary>
            /// <param name="e">Json del evento con la información de retorno</param>
            private void Assembly_OnReceiveFeedBack(object sender, string e)
            {
                try
                {
                    if (e != null)
                    {
                        // Feedback arrives as JSON text, so the plug-in and the host never share a
                        // FeedBackInfo instance across domains.
                        var o = CLS_Json.DeserializeObject(e, typeof(FeedBackInfo));
                        var info = (FeedBackInfo)o;
                        RaiseOnReceiveFeedBack(LoadedAssembly.Location, info);
                    }
                }
                catch (Exception ex)
                {
                    // Errors in deserialising or relaying feedback are swallowed so they cannot
                    // fail the plug-in's running method.
                    Console.WriteLine(ex.Message);
                }
            }

            protected void RaiseOnReceiveFeedBack(object sender, FeedBackInfo e)
            {
                OnReceiveFeedBack.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Lives in the caller's domain and re-raises the remote proxy's event as its own, through
        /// the inherited RaiseOnReceiveFeedBack.
        /// </summary>
        private class CLS_FeedBackProxy : CLS_AssemblyProxy
        {
            public CLS_AssemblyProxy AssemblyProxy;

            public CLS_FeedBackProxy(CLS_AssemblyProxy AssemblyProxy)
            {
                this.AssemblyProxy = AssemblyProxy;
                // Subscribing passes a delegate to this local object across the boundary; the
                // remote proxy calls back into the caller's domain through it.
                this.AssemblyProxy.OnReceiveFeedBack += new EventHandler<FeedBackInfo>(RaiseOnReceiveFeedBack);
            }
        }

        private AppDomain LoadedAssembly;
        private CLS_AssemblyProxy proxy;
        private CLS_FeedBackProxy FeedBackProxy;
        public SynchronizationContext SyncContext = null;
        public CLS_ScheduledTask_Info ScheduledTaskInfo { get; set; }

        public event EventHandler<FeedBackInfo> OnReceiveFeedBack;

        /// <summary>
        /// Serializable so a plug-in can hold and use it from its own domain; SendFeedBack turns
        /// the info into JSON before raising the event.
        /// </summary>
        [Serializable]
        public class FeedBack
        {
            public event EventHandler<string> OnSendFeedBack;

            /// <summary>
            /// Función utilizada por el DLL cargado, para enviarle información a las instancias de objetos proxy.
            /// </summary>
            /// <param name="FeedBackInfo">Datos a enviar</param>
            public void SendFeedBack(FeedBackInfo FeedBackInfo)
            {
                if (FeedBackInfo != null)
                {
                    string dataOut = CLS_Json.SerializeObject(FeedBackInfo);
                    // Throws NullReferenceException when nothing has subscribed; a null
                    // FeedBackInfo is ignored silently.
                    OnSendFeedBack.Invoke(null, dataOut);
                }
            }
        }

        [Serializable]
        public class FeedBackInfo: EventArgs
        {
            public string Caption { get; set; }
            public string Description { get; set; }
            public string Progress { get; set; }
            public string Data { get; set; }
        }

        public void LoadAssembly(string DomainName, string AssemblyPath)
        {
            try
            {
                //Se trae el nombre completo del presente dll
                string CurrentAssemblyFileFullPath = Assembly.GetExecutingAssembly().FullName;
                //Configuración para el dominio
                AppDomainSetup Setup = new AppDomainSetup();
                // The child domain resolves assemblies from the host's base folder and uses the
                // host's config file, so host dependencies such as CLS_Json can be found.
                Setup.ApplicationBase = System.AppDomain.CurrentDomain.BaseDirectory;
                Setup.DisallowBindingRedirects = false;
                Setup.DisallowCodeDownload = true;
                Setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                //Información de evidencia del dominio actual
                Evidence evidence = new Evidence(AppDomain.CurrentDomain.Evidence);
                //Creando el dominio
                LoadedAssembly = AppDomain.CreateDomain(DomainName, evidence, Setup);
                //Creando la instancia del proxy
                proxy = (CLS_AssemblyProxy)LoadedAssembly.CreateInstanceAndUnwrap(CurrentAssemblyFileFullPath, typeof(CLS_AssemblyProxy).FullName);
                //Vinculando el evento de respuesta del DLL
                FeedBackProxy = new CLS_FeedBackProxy(proxy);
                // The handler is attached before the plug-in is loaded, so no feedback can come
                // before there is a listener.
                FeedBackProxy.OnReceiveFeedBack += new EventHandler<FeedBackInfo>(FeedBackProxy_OnReceiveFeedBack);
                //Se carga el DLL
                proxy.LoadAssembly(AssemblyPath);
            }
            catch (Exception ex)
            {
                // The original exception is not kept; only its message with a method prefix is
                // rethrown.
                throw new Exception(string.Format("LoadAssembly: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Descarga el dominio cargado en memoria para el DLL establecido
        /// </summary>
        public void UnloadAssembly()
        {
            try
            {
                if (LoadedAssembly != null)
                {
                    // Errors from Unload are swallowed. The field is not cleared, so calling again
                    // targets an already unloaded domain, and the proxy stays set.
                    AppDomain.Unload(LoadedAssembly);
                    // The relay's lease never expires, so it is released here with its domain.
                    if (FeedBackProxy != null) System.Runtime.Remoting.RemotingServices.Disconnect(FeedBackProxy);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Valida que el dll cumpla con los requisitos mínimos para el funcionamiento
        /// </summary>
        public void VerifyRequirements()
        {
            try
            {
                if (proxy == null)
                {
                    throw new Exception("No ha cargado un dll.");
                }

                proxy.VerifyAssemblyRequirements();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("VerifyRequirements: {0}", ex.Message));
            }
        }

        public CLS_ServerZeroClient.Response ExecuteOption(String Id, String Params)
        {
            try
            {
                if (proxy == null)
                {
                    throw new Exception("No ha cargado un dll.");
                }

                string dataReceived = proxy.ExecuteOption(Id, Params);

                return CLS_Json.DeserializeObject(dataReceived, typeof(CLS_ServerZeroClient.Response)) as CLS_ServerZeroClient.Response;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ExecuteOption: {0}", (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).Message), ex);
            }
        }

        /// <summary>
        /// Se encarga de recibir el evento que envia el DLL (del proxy) y se encarga de propagarlo a los suscriptores de esta instancia.
        /// </summary>
        /// <param name="sender">Origen del evento</param>
        /// <param name="e">Información de retorno del evento</param>
        private void FeedBackProxy_OnReceiveFeedBack(object sender, FeedBackInfo e)
        {
            // Without a SynchronizationContext the event runs on the thread that raised it; with
            // one it is posted asynchronously, for example to a Windows Forms UI thread.
            if (SyncContext == null)
            {
                // Sender is ScheduledTaskInfo, not the plug-in path, so subscribers can tell which
                // task reported.
                OnReceiveFeedBack(ScheduledTaskInfo, e);
            }
            else
            {
                SyncContext.Post(new SendOrPostCallback(x => {
                    OnReceiveFeedBack(ScheduledTaskInfo, e);
                }), null);

            }
        }
    }
}
