/*
 * Signs in to the SAT invoice-viewer portal with the user's FIEL e-signature in a hidden
 * WebBrowser, queries the portal's JSON endpoints and writes per-period totals into two book
 * tables. The flow moves forward one page load at a time. On each DocumentCompleted event, the
 * handler that matches the loaded URL first parses the body and may move the static CurrentStep,
 * and a switch on that step then starts the next navigation. The RFC-ampliado response supplies
 * regime codes, and GenerateMasterRulesFilters crosses them with the rule lists into RulesGlobal.
 * Each rule is then posted in turn and its JSON is stored by rule index until the simplified
 * viewer book can be built. After that the general income viewer is loaded and saved, and the
 * session is logged out; on failure, methods set MensajeError, log out and rethrow with their own
 * name as a prefix.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.WebBrowser;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Depends on members that are not declared here and so come from CLS_SatWebBase:
    /// HideWebBrowser, Wait, ProcessError, ProcessFinished, EFirmaLogin, DownloadCerKey,
    /// FielConfig, TimeOut, WaitForFinish, IsFinished and ErrorMessage. It overrides the base Start
    /// method and the DocumentCompleted hook.
    /// </summary>
    public class CLS_VisoresSATEndpointBAL : CLS_SatWebBase
    {

        #region variables locales
        /// <summary>
        /// Fixed pages that loaded URLs are compared against by prefix: the two login pages guard
        /// the first two steps, VisorRoot starts the flow and prefixes the viewer result paths, and
        /// LogOut ends the session.
        /// </summary>
        private struct Links
        {
            public const string LoginCiecPage = "https://loginda.siat.sat.gob.mx/nidp/wsfed/ep?id=ciec&sid=0&option=credential&sid=0";
            public const string LoginFielPage = "https://loginda.siat.sat.gob.mx/nidp/app/login?id=fiel&sid=0&option=credential&sid=0";
            public const string VisorRoot = "https://ptcvisorcfdiingegr.clouda.sat.gob.mx";
            public const string LogOut = "https://loginda.siat.sat.gob.mx/nidp/app/plogout";
        }

        /// <summary>
        /// Viewer endpoints. The ones ending in a query parameter are completed by appending an
        /// RFC-derived value, while ConsultaIngresoEgreso receives its parameters as form-encoded
        /// POST data.
        /// </summary>
        private struct Endpoints
        {
            public const string ConsultaIngresoEgreso = "https://ptcvisorcfdiingegr.clouda.sat.gob.mx/Bridge/ConsultaIngresoEgreso/";
            public const string ObtieneRegimenes = "https://ptcvisorcfdiingegr.clouda.sat.gob.mx/Bridge/ObtieneRegimenes/?rfc=";
            public const string ObtieneData = "https://ptcvisorcfdiingegr.clouda.sat.gob.mx/Bridge/ObtieneData/?rfc=";
            public const string RFCAmpliado = "https://ptcvisorcfdiingegr.clouda.sat.gob.mx/Session/RFCAmpliado/?requestString=";
        }

        /// <summary>
        /// Body texts that mark a response as unusable: the exact literal null, or any body that
        /// contains the no-permission message.
        /// </summary>
        private struct InvalidResponse
        {
            public const string NoAccessRFC = "Este rfc no cuenta con los permisos de acceso";
            public const string Null = "null";
        }
        #endregion


        #region STEPS
        /// <summary>
        /// Steps in the order the normal run visits them. VisorFacturasSimplificado repeats once
        /// per rule in RulesGlobal, and LogOut is entered through the private LogOut method, which
        /// both the success path and the handlers' error paths call.
        /// </summary>
        public enum Steps
        {
            InitialPage,
            FielLogin,
            RFCAmpliado,
            RegimenesDelVisor,
            VisorFacturasSimplificado,
            VisorFacturasGeneral,
            LogOut
        }
        /// <summary>
        /// Static, so every instance of this class reads and writes the same step.
        /// DocumentCompleted's guards and switch read it to decide what a loaded page means and
        /// what to request next.
        /// </summary>
        public static Steps CurrentStep;
        #endregion

        /// <value>Si es el objeto que regresa el back ground task</value>
        public LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundCallBack callback;

        //:::::: Declaración de las propiedades del usuario ::::::::
        #region INFORMACION DEL USUARIO

        /// <summary>
        /// Obtiene o establece el Ejercicio.
        /// </summary>		
        public int Ejercicio { get; set; }

        /// <summary>
        /// Obtiene o establece el RFC.
        /// </summary>
		public string RFC { get; set; }

        /// <summary>
        /// Obtiene o establece el mensaje de error.
        /// </summary>		
        public string MensajeError { get; set; }

        #endregion

        /// <summary>
        /// Both constructors create the two dictionaries, so the response handlers can add to them
        /// without null checks.
        /// </summary>
        public CLS_VisoresSATEndpointBAL()
        {
            VisorJSONCollection = new Dictionary<int, string>();
            RegimenesAmpliadoCollection = new Dictionary<int, string>();
        }

        #region CONTRUCTOR PARA WEBBROWSER LIBRARY
        /// <summary>
        /// Constructor requerido para herencia de la libreria
        /// </summary>
        /// <param name="webBrowser"></param>
        public CLS_VisoresSATEndpointBAL(System.Windows.Forms.WebBrowser webBrowser) : base(webBrowser) { VisorJSONCollection = new Dictionary<int, string>(); RegimenesAmpliadoCollection = new Dictionary<int, string>(); }
        #endregion

        #region STEPS LOGIC VARS
        /// <summary>
        /// Counts consecutive error pages seen at the FIEL login step and is reset to zero once a
        /// usable page loads.
        /// </summary>
        private int LoginAttempts = 0;
        private int IndexRegimenRule = 0;
        /// <summary>
        /// Index in RulesGlobal of the rule whose request is in flight. It starts at
        /// RulesGlobal.Count and is decremented before each request, so requests run from the last
        /// rule down to index 0.
        /// </summary>
        private int IndexRulesGlobal = 0;
        /// <summary>
        /// Short description of the rule last requested, shown in the progress message.
        /// </summary>
        private string QueringVisor = null;
        /// <summary>
        /// Number of rule responses rejected as empty, null or no-access. It is subtracted from the
        /// rule count to tell when every response has been accounted for.
        /// </summary>
        private int RejectedResponsesVisorER = 0;
        private List<CLS_ObtieneRegimenesEndpointInfo> RegimenesRulesData = null;
        /// <summary>
        /// Rules built by GenerateMasterRulesFilters. A rule's list index is the key used in
        /// VisorJSONCollection, so the list must stay unchanged while responses are being
        /// collected.
        /// </summary>
        private List<CLS_RuleGlobal> RulesGlobal = null;
        /// <summary>
        /// Holds the deserialized response currently being written to the book.
        /// </summary>
        private CLS_VisoresSATEndpointInfo VisorERData = null;
        /// <summary>
        /// Raw JSON bodies, each keyed by its rule's index in RulesGlobal.
        /// </summary>
        private Dictionary<int, string> VisorJSONCollection = null;
        /// <summary>
        /// Map from position to regime code, taken from the RFC-ampliado response. Every entry
        /// multiplies the number of requests built from the regime rules.
        /// </summary>
        private Dictionary<int, string> RegimenesAmpliadoCollection = null;
        #endregion

        #region BASIC STEPS LOGIC

        /// <summary>
        /// Saves the FIEL settings, prepares them through DownloadCerKey and, when that succeeds,
        /// starts at the viewer root; from then on DocumentCompleted drives the flow. With
        /// WaitForFinish set this method blocks. A TimeOut above zero waits that long and reports a
        /// timeout if IsFinished is still false, while zero or less waits until completion. A
        /// non-empty ErrorMessage is then thrown, and any exception leaves with the prefix 'Start:
        /// '.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo _FielConfig)
        {
            try
            {
                //Inicia el flujo de navegación 
                //Guardar los datos de la fiel para la descarga
                FielConfig = _FielConfig;
                // Only a true result from DownloadCerKey starts the browser flow.
                if (DownloadCerKey(FielConfig))
                {
                    //Bandera
                    IsFinished = false;
                    //Establece el paso inicial
                    CurrentStep = Steps.InitialPage;
                    //Navega a la página principal 
                    HideWebBrowser.Navigate(Links.VisorRoot);
                    //Espera a que termine el proceso
                    if (WaitForFinish)
                    {
                        //Espera el tiempo establecido para finalizar la descarga en caso de ser 0 espera indefinidamente a que termine el proceso de descarga
                        if (TimeOut > 0)
                        {
                            Wait(TimeOut);
                            // IsFinished is cleared above before navigating, so only a completed
                            // run can have set it by this point.
                            if (!IsFinished)
                            {
                                ProcessError("Tiempo de espera finalizado.");
                            }
                        }
                        else
                        {
                            WaitToComplete();
                        }

                        // A message left in ErrorMessage during the flow is turned into an
                        // exception for the caller.
                        if (!string.IsNullOrEmpty(ErrorMessage))
                        {
                            throw new Exception(ErrorMessage);
                        }
                    }
                }
                else
                {
                    // No navigation is started in this branch, so no step ever runs.
                    ProcessError("No se pudieron descargar correctamente los archivos de la Fiel.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Start: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Runs on every page load and is the only place the flow moves forward. The guards drop
        /// loads whose document is missing or not complete, loads that belong to a frame, and, in
        /// the two login steps, any page other than the expected login page.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (HideWebBrowser.Document == null) return;
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete) return;
                // A frame's load reports the frame's own URL, which differs from the browser's
                // top-level URL, so only top-level loads pass.
                if (e.Url.AbsolutePath != (sender as System.Windows.Forms.WebBrowser).Url.AbsolutePath) return;
                // In the first step only the CIEC login page is acted on; any other page that
                // loads while in this step is ignored.
                if (CurrentStep == Steps.InitialPage && !e.Url.AbsoluteUri.StartsWith(Links.LoginCiecPage)) return;
                // In the same way, the FIEL step waits for the FIEL login page, which the script
                // injected by PerformInitialStep navigates to.
                if (CurrentStep == Steps.FielLogin && !e.Url.AbsoluteUri.StartsWith(Links.LoginFielPage)) return;

                //Successful Request
                if (e.Url.AbsoluteUri.StartsWith(Links.VisorRoot + "/Session/RFCAmpliado/?requestString="))
                {
                    // Parses the regime codes and moves to RegimenesDelVisor, so the switch below
                    // requests the rules in this same call.
                    AddResponseRFCAmpliadoToCollection();
                }
                if (e.Url.AbsoluteUri.StartsWith(Links.VisorRoot + "/Bridge/ObtieneData/?rfc="))
                {
                    // Builds RulesGlobal and moves to VisorFacturasSimplificado, so the switch
                    // below sends the first rule request.
                    GenerateMasterRulesFilters();
                }
                if (e.Url.AbsoluteUri.StartsWith(Links.VisorRoot + "/Bridge/ConsultaIngresoEgreso/"))
                {
                    // Stores one rule's response. When the last outstanding response arrives it
                    // also builds the book and moves to VisorFacturasGeneral.
                    AddResponseVisorERJSONToCollection();
                }
                if (e.Url.AbsoluteUri.StartsWith("https://ptscvisorcfdi.clouda.sat.gob.mx/Bridge/ConsultaIngreso/?rfc="))
                {
                    // The general income viewer response is saved to its own book, after which
                    // LogOut() moves the step to LogOut.
                    CreateOrUpdateDataVisorGeneralBook();
                }

                //First Request
                Wait(1);
                // Dispatches on the step as left by the handlers above, so a step set inside a
                // handler takes effect on the same page load. Every progress event is fired only
                // when callback is set.
                switch (CurrentStep)
                {
                    //Documento de origen inicial
                    case Steps.InitialPage:
                        if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Redireccionado a eFirma...", MssgGral = "Por favor espere..." });
                        PerformInitialStep();
                        break;
                    case Steps.FielLogin:
                        if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Cargando Pag. eFirma...", MssgGral = "Por favor espere..." });
                        PerformLoginByFiel();
                        break;
                    // RFCAmpliado is reached after EFirmaLogin. This step has no URL guard, so any
                    // top-level page load while in it sends the RFC-ampliado request.
                    case Steps.RFCAmpliado:
                        if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Consultando info del RFC Ampliado (" + RFC + ")...", MssgGral = "Por favor espere..." });
                        GetDataRFCAmpliadoEndpoint();
                        break;
                    case Steps.RegimenesDelVisor:
                        if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Consultando reglas del Visor...", MssgGral = "Por favor espere..." });
                        GetDataGlobalRulesEndpoint();
                        break;
                    case Steps.VisorFacturasSimplificado:
                        GetDataVisorEREndpoint();
                        // The progress event fires after the request, so QueringVisor already
                        // names the rule just sent.
                        if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Consultando" + (QueringVisor == null ? "" : ": " + QueringVisor), MssgGral = "Por favor espere..." });
                        break;
                    case Steps.VisorFacturasGeneral:
                        if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Consultando Visor General", MssgGral = "Por favor espere..." });
                        // Requests every year (ejercicio=0); the Ejercicio filter is applied
                        // later, when the response is saved.
                        HideWebBrowser.Navigate("https://ptscvisorcfdi.clouda.sat.gob.mx/Bridge/ConsultaIngreso/?rfc=" + RFC + "&ejercicio=0");
                        break;
                    case Steps.LogOut:
                        if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Cerrando sesión...", MssgGral = "Por favor espere..." });
                        // Ends the run through ProcessFinished. This step has no URL guard, so the
                        // first top-level load after LogOut() is enough.
                        PerformLogOut();
                        break;
                    default: break;
                }

            }
            catch (Exception ex)
            {
                // Exceptions from handlers and steps end up here: the run is finished through
                // PerformLogOut and the prefixed message goes to ProcessError. The RFC-ampliado,
                // rules, rule-request and simplified-book methods have already called LogOut()
                // before rethrowing.
                PerformLogOut();
                ProcessError(string.Format("SATWebBrowser_DocumentCompleted: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Sends a POST to the RFC-ampliado session endpoint, because passing postData to Navigate
        /// makes the request a POST. The body is the bytes of '@' with a JSON content type. The
        /// query string is ComputeMD5 of the RFC, then '|', then the RFC itself, and
        /// AddResponseRFCAmpliadoToCollection handles the page when it loads.
        /// </summary>
        public void GetDataRFCAmpliadoEndpoint()
        {
            HideWebBrowser.Navigate(Endpoints.RFCAmpliado + new CLS_Funciones().ComputeMD5(RFC) + "|" + RFC, "", Encoding.UTF8.GetBytes("@"), "Content-Type: application/json; charset=utf-8\r\n");
        }

        /// <summary>
        /// Rejects empty, null or no-access bodies and responses without regimes, and keeps only
        /// each regime's ClaveRegimen. Any failure logs out and rethrows with this method's name as
        /// a prefix.
        /// </summary>
        public void AddResponseRFCAmpliadoToCollection()
        {
            try
            {
                // The browser shows the JSON response as the page body, so OuterText is the raw
                // response text.
                string JsonResponse = HideWebBrowser.Document.Body.OuterText;

                //Valida la respuesta del sat y el contenido
                if (string.IsNullOrEmpty(JsonResponse.Trim()) || JsonResponse == InvalidResponse.Null || JsonResponse.Contains(InvalidResponse.NoAccessRFC))
                {
                    MensajeError = "La respuesta del endpoint con la info ampliada es invalida para el RFC '" + RFC + "' solicitado";
                    throw new Exception(MensajeError);
                }

                //Convierte el objeto Json recibido de la respuesta del endpoint
                var Response = Newtonsoft.Json.JsonConvert.DeserializeObject<CLS_RFCAmpliadoEndpointInfo>(JsonResponse);
                // A result whose Regimenes is null makes Count() throw, which also ends in the
                // catch below.
                if (Response == null || Response.Regimenes.Count() == 0)
                {
                    MensajeError = "La respuesta obtenida no contiene regimen(es) para el RFC '" + RFC + "' solicitado";
                    throw new Exception(MensajeError);
                }
                // Keys are positions in response order; for example, regimes with codes A and B
                // become {0: A, 1: B}. Only the values are used later, and this dictionary
                // replaces the one created by the constructor.
                RegimenesAmpliadoCollection = Response.Regimenes.Select(ra => ra.ClaveRegimen).ToList().Select((r, i) => new { r, i }).ToDictionary(r => r.i, r => r.r);
                CurrentStep = Steps.RegimenesDelVisor;
            }
            catch (Exception ex)
            {
                LogOut();
                throw new Exception(string.Format("AddResponseRFCAmpliadoToCollection: {0}", ex.Message));
            }

        }

        //DEPRECATED
        public void GetDataRegimenesEndpoint()
        {
            HideWebBrowser.Navigate(Endpoints.ObtieneRegimenes + new CLS_Funciones().GetDimStringSAT(RFC), "", Encoding.UTF8.GetBytes("@"), "Content-Type: application/json; charset=utf-8\r\n");
        }

        //DEPRECATED
        public void GenerateMasterRegimenFilters()
        {
            try
            {
                string JsonResponse = HideWebBrowser.Document.Body.OuterText;

                //Valida la respuesta del sat y el contenido
                if (string.IsNullOrEmpty(JsonResponse) || JsonResponse == InvalidResponse.Null || JsonResponse.Contains(InvalidResponse.NoAccessRFC))
                {
                    MensajeError = "La respuesta del endpoint con las reglas del visor es invalido para el RFC '" + RFC + "' solicitado";
                    throw new Exception(MensajeError);
                }

                //Convierte el objeto Json recibido de la respuesta del endpoint
                List<CLS_ObtieneRegimenesEndpointInfo> Response = JsonConvert.DeserializeObject<List<CLS_ObtieneRegimenesEndpointInfo>>(JsonResponse);
                if (Response == null || Response.Count == 0)
                {
                    MensajeError = "Las reglas del visor no contiene ninguna regla para el RFC '" + RFC + "' solicitado";
                    throw new Exception(MensajeError);
                }
                if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Generando reglas aplicables al visor...", MssgGral = "Por favor espere..." });

                //Agrupa las reglas para sólo obtener los registros únicos
                RegimenesRulesData = Response
                    .Select(r => new CLS_ObtieneRegimenesEndpointInfo()
                    {
                        Id = r.Id,
                        Valor = r.Valor,
                        Activo = r.Activo,
                        Ejercicio = r.Ejercicio,
                        IngresoEgreso = r.IngresoEgreso,
                        FasePrecarga = null
                    })
                    .GroupBy(r => new
                    {
                        r.Id,
                        r.Valor,
                        r.Activo,
                        r.Ejercicio,
                        r.IngresoEgreso
                    })
                    .Select(r => r.FirstOrDefault())
                    .ToList();

                if (Ejercicio == 0) RegimenesRulesData = RegimenesRulesData.Where(r => r.Activo).ToList();
                if (Ejercicio > 0) RegimenesRulesData = RegimenesRulesData.Where(r => r.Ejercicio == Ejercicio && r.Activo).ToList();

                //Agrega los parámetros del visor
                if (RulesGlobal == null || RulesGlobal.Count() == 0)
                {
                    MensajeError = "El ejercicio " + (Ejercicio == 0 ? "Todos" : Ejercicio.ToString()) + " no contiene filtros aplicables para ser consultado en el visor";
                    throw new Exception(MensajeError);
                }
                var FindAllRule = RulesGlobal.GroupBy(r => new { r.Ejercicio, r.IngresoEgreso }).Select(g => new { g.Key, cnt = g.Count() }).Where(g => g.cnt >= 2);
                if (FindAllRule != null && FindAllRule.Count() > 0)
                {
                    foreach (var r in FindAllRule)
                    {
                        RegimenesRulesData.Add(new CLS_ObtieneRegimenesEndpointInfo
                        {
                            Id = "",
                            Valor = "Todos",
                            Activo = true,
                            Ejercicio = r.Key.Ejercicio,
                            IngresoEgreso = r.Key.IngresoEgreso,
                            FasePrecarga = null
                        });
                    }
                }

                //Tmp world collection
                List<CLS_ObtieneRegimenesEndpointInfo> RegimenesTMPCollection = new List<CLS_ObtieneRegimenesEndpointInfo>();

                //Iterate amplied's
                foreach (var ra in RegimenesAmpliadoCollection)
                {
                    //iterate whit stock regimenes 
                    foreach (var r in RegimenesRulesData)
                    {
                        RegimenesTMPCollection.Add(new CLS_ObtieneRegimenesEndpointInfo
                        {
                            Id = r.Id,
                            Valor = r.Valor.Trim(),
                            Activo = r.Activo,
                            Ejercicio = r.Ejercicio,
                            IngresoEgreso = r.IngresoEgreso,
                            RegimenIDC = ra.Value
                        });
                    }
                }
                RegimenesRulesData = RegimenesTMPCollection;
                IndexRegimenRule = RulesGlobal.Count();
                CurrentStep = Steps.VisorFacturasSimplificado;
            }
            catch (Exception ex)
            {
                LogOut();
                throw new Exception(string.Format("GenerateMasterRegimenFilters: {0}", ex.Message));
            }
        }

        /// <summary>
        /// POSTs the same '@' body to the rules endpoint, with GetDimStringSAT of the RFC appended
        /// to the query string. GenerateMasterRulesFilters handles the page when it loads.
        /// </summary>
        public void GetDataGlobalRulesEndpoint()
        {
            HideWebBrowser.Navigate(Endpoints.ObtieneData + new CLS_Funciones().GetDimStringSAT(RFC), "", Encoding.UTF8.GetBytes("@"), "Content-Type: application/json; charset=utf-8\r\n");
        }

        /// <summary>
        /// Turns the rules response into RulesGlobal, the list of requests to send. Each of the
        /// three rule lists (regimes, payment methods and PODEBI marks) is deduplicated, filtered
        /// by Ejercicio and must be non-empty. Every regime rule that has a matching entry in both
        /// other lists is then paired with every RFC-ampliado code. Ends by pointing
        /// IndexRulesGlobal past the last rule and moving to VisorFacturasSimplificado.
        /// </summary>
        public void GenerateMasterRulesFilters()
        {

            try
            {
                string JsonResponse = HideWebBrowser.Document.Body.OuterText;

                //Valida la respuesta del sat y el contenido
                if (string.IsNullOrEmpty(JsonResponse) || JsonResponse == InvalidResponse.Null || JsonResponse.Contains(InvalidResponse.NoAccessRFC))
                {
                    MensajeError = "La respuesta del endpoint con las reglas del visor es invalido para el RFC '" + RFC + "' solicitado";
                    throw new Exception(MensajeError);
                }

                if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Extrayendo reglas aplicables al visor...", MssgGral = "Por favor espere..." });

                //Convierte el objeto Json recibido de la respuesta del endpoint
                var Response = JsonConvert.DeserializeObject<CLS_ObtieneDataEndpointInfo>(JsonResponse);
                // Only a null result is rejected here. An object with a null list fails at the
                // first LINQ call on that list and goes to the catch.
                if (Response == null)
                {
                    MensajeError = "Las reglas del visor no contiene ninguna regla para el RFC '" + RFC + "' solicitado";
                    throw new Exception(MensajeError);
                }
                if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Generando reglas aplicables al visor...", MssgGral = "Por favor espere..." });

                // Before grouping, each record is copied with FasePrecarga cleared, then grouped
                // on its remaining fields. Anonymous-type keys compare by value, so identical
                // records collapse to the first; for example, two regime records equal in all
                // seven key fields leave one.
                List<CLS_RuleRegimenes> rulesRegimenes = Response.Regimenes;
                List<CLS_RuleMetodosPago> rulesMetodosPago = Response.MetodosPago;
                List<CLS_RuleMarcasPODEBI> rulesMarcasPODEBI = Response.MarcasPODEBI;

                //Encuentra los registros duplicados y extre los unicos
                rulesRegimenes = rulesRegimenes
                   .Select(r => new CLS_RuleRegimenes()
                   {
                       Id = r.Id,
                       Valor = r.Valor,
                       Activo = r.Activo,
                       Ejercicio = r.Ejercicio,
                       IngresoEgreso = r.IngresoEgreso,
                       FasePrecarga = null,
                       MetodoPago = r.MetodoPago,
                       MarcaPODEBI = r.MarcaPODEBI
                   })
                   .GroupBy(r => new
                   {
                       r.Id,
                       r.Valor,
                       r.Activo,
                       r.Ejercicio,
                       r.IngresoEgreso,
                       r.MetodoPago,
                       r.MarcaPODEBI
                   })
                   .Select(r => r.FirstOrDefault()).ToList();

                // Payment-method and PODEBI records also drop Valor, so records that differ only
                // in Valor count as duplicates.
                rulesMetodosPago = rulesMetodosPago
                   .Select(r => new CLS_RuleMetodosPago()
                   {
                       Id = r.Id,
                       Valor = null,
                       Activo = r.Activo,
                       Ejercicio = r.Ejercicio,
                       IngresoEgreso = r.IngresoEgreso,
                       FasePrecarga = null,
                       MetodoPago = r.MetodoPago,
                       MarcaPODEBI = r.MarcaPODEBI
                   })
                   .GroupBy(r => new
                   {
                       r.Id,
                       r.Activo,
                       r.Ejercicio,
                       r.IngresoEgreso,
                       r.MetodoPago,
                       r.MarcaPODEBI
                   })
                   .Select(r => r.FirstOrDefault()).ToList();

                rulesMarcasPODEBI = rulesMarcasPODEBI
                   .Select(r => new CLS_RuleMarcasPODEBI()
                   {
                       Id = r.Id,
                       Valor = null,
                       Activo = r.Activo,
                       Ejercicio = r.Ejercicio,
                       IngresoEgreso = r.IngresoEgreso,
                       FasePrecarga = null,
                       MetodoPago = r.MetodoPago,
                       MarcaPODEBI = r.MarcaPODEBI
                   })
                   .GroupBy(r => new
                   {
                       r.Id,
                       r.Activo,
                       r.Ejercicio,
                       r.IngresoEgreso,
                       r.MetodoPago,
                       r.MarcaPODEBI
                   })
                   .Select(r => r.FirstOrDefault()).ToList();

                //Filtra por el ejercicio apropiado
                if (Ejercicio == 0)
                {
                    // Ejercicio 0 keeps active rules from every year, a value above zero keeps
                    // active rules of that year only, and a negative value applies neither filter.
                    rulesRegimenes = rulesRegimenes.Where(r => r.Activo).ToList();
                    rulesMetodosPago = rulesMetodosPago.Where(r => r.Activo).ToList();
                    rulesMarcasPODEBI = rulesMarcasPODEBI.Where(r => r.Activo).ToList();
                }
                if (Ejercicio > 0)
                {
                    rulesRegimenes = rulesRegimenes.Where(r => r.Activo && r.Ejercicio == Ejercicio).ToList();
                    rulesMetodosPago = rulesMetodosPago.Where(r => r.Activo && r.Ejercicio == Ejercicio).ToList();
                    rulesMarcasPODEBI = rulesMarcasPODEBI.Where(r => r.Activo && r.Ejercicio == Ejercicio).ToList();
                }

                //Valida que existan las 3 variables de las reglas de filtro de visor
                if (rulesRegimenes == null || rulesRegimenes.Count() == 0)
                {
                    // After ToList the lists are never null, so an empty list is what triggers
                    // each of these errors; all three lists need at least one rule for the chosen
                    // year.
                    MensajeError = "El ejercicio " + (Ejercicio == 0 ? "Todos" : Ejercicio.ToString()) + " no contiene filtros de 'Regimenes' aplicables para ser consultado en el visor";
                    throw new Exception(MensajeError);
                }
                if (rulesMetodosPago == null || rulesMetodosPago.Count() == 0)
                {
                    MensajeError = "El ejercicio " + (Ejercicio == 0 ? "Todos" : Ejercicio.ToString()) + " no contiene filtros de 'Métodos de Pago' aplicables para ser consultado en el visor";
                    throw new Exception(MensajeError);
                }
                if (rulesMarcasPODEBI == null || rulesMarcasPODEBI.Count() == 0)
                {
                    MensajeError = "El ejercicio " + (Ejercicio == 0 ? "Todos" : Ejercicio.ToString()) + " no contiene filtros de 'Marcas PODEBI' aplicables para ser consultado en el visor";
                    throw new Exception(MensajeError);
                }

                //Agrega los parámetros del visor
                int Cnt_RulesRegimenes = 0;
                // Cnt_RulesRegimenes ends up counting matching payment-method rules, and
                // Cnt_RulesMetodosPago counts matching PODEBI rules.
                int Cnt_RulesMetodosPago = 0;
                // Rebuilt from scratch on every rules response.
                RulesGlobal = new List<CLS_RuleGlobal>();
                //Iterate amplied's
                foreach (var ra in RegimenesAmpliadoCollection)
                {
                    //iterate whit stock regimenes 
                    foreach (var ruleReg in rulesRegimenes)
                    {
                        //Comprueba las relaciones entre las reglas para crear la peticion optima
                        Cnt_RulesRegimenes = rulesMetodosPago
                            .Where(
                                r =>
                                r.Id == ruleReg.Id
                                && r.Ejercicio == ruleReg.Ejercicio
                                && r.IngresoEgreso == ruleReg.IngresoEgreso
                                && r.MetodoPago == ruleReg.MetodoPago
                                && r.MarcaPODEBI == ruleReg.MarcaPODEBI
                            ).Count();
                        Cnt_RulesMetodosPago = rulesMarcasPODEBI
                            .Where(
                                r =>
                                r.Id == ruleReg.Id
                                && r.Ejercicio == ruleReg.Ejercicio
                                && r.IngresoEgreso == ruleReg.IngresoEgreso
                                && r.MetodoPago == ruleReg.MetodoPago
                                && r.MarcaPODEBI == ruleReg.MarcaPODEBI
                            ).Count();

                        // A regime rule becomes a request only when both other lists confirm it on
                        // all five fields: Id, Ejercicio, IngresoEgreso, MetodoPago and
                        // MarcaPODEBI. For example, 2 RFC-ampliado codes and 3 regime rules of
                        // which 2 are confirmed give 2 × 2 = 4 entries, each carrying its code as
                        // RegimenIDC.
                        if (Cnt_RulesRegimenes >= 1 && Cnt_RulesMetodosPago >= 1)
                        {

                            // Valor is trimmed because it is later written to the REGIMEN column
                            // and used in the book's row filter.
                            RulesGlobal.Add(new CLS_RuleGlobal
                            {
                                Id = ruleReg.Id,
                                Valor = ruleReg.Valor.Trim(),
                                Ejercicio = ruleReg.Ejercicio,
                                IngresoEgreso = ruleReg.IngresoEgreso,
                                RegimenIDC = ra.Value,
                                MetodoPago = ruleReg.MetodoPago,
                                MarcaPODEBI = ruleReg.MarcaPODEBI
                            });
                        }
                    }
                }

                // GetDataVisorEREndpoint decrements before use, so with 4 rules the requests go to
                // indexes 3, 2, 1 and 0. With no rules the count is 0, the first call drops it to
                // -1 and no request is sent.
                IndexRulesGlobal = RulesGlobal.Count();
                CurrentStep = Steps.VisorFacturasSimplificado;

            }
            catch (Exception ex)
            {
                LogOut();
                throw new Exception(string.Format("GenerateMasterRulesFilters: {0}", ex.Message));
            }
        }


        //DEPRECATED
        private void GetDataVisorEndpoint()
        {
            try
            {
                IndexRegimenRule--;
                if (IndexRegimenRule > -1)
                {
                    CLS_RuleGlobal RuleInfo = RulesGlobal[IndexRegimenRule];
                    PostDataVisoresSAT Post = new PostDataVisoresSAT
                    {
                        RFC = RFC,
                        Ejercicio = RuleInfo.Ejercicio.ToString(),
                        RegimenIDC = RuleInfo.RegimenIDC,
                        Regimen = RuleInfo.Id,
                        TipoFactura = RuleInfo.FacturaDireccionShort.ToString(),
                        TipoJSON = RuleInfo.CFDITipoShort.ToString(),
                    };
                    QueringVisor = RuleInfo.QueringDescriptionShort;
                    HideWebBrowser.Navigate(Endpoints.ConsultaIngresoEgreso, "", Encoding.UTF8.GetBytes(Post.StringPost), "Content-Type: application/x-www-form-urlencoded\r\n");
                }
            }
            catch (Exception ex)
            {
                LogOut();
                throw new Exception(string.Format("GetDataVisorEndpoint: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Sends the next rule, working backwards through RulesGlobal. The index is decremented,
        /// and while it is 0 or more that rule's fields, including payment method and PODEBI mark,
        /// are posted form-encoded through StringPostExtended. Once the index is below zero, calls
        /// do nothing.
        /// </summary>
        private void GetDataVisorEREndpoint()
        {
            try
            {
                IndexRulesGlobal--;
                if (IndexRulesGlobal > -1)
                {
                    CLS_RuleGlobal RuleInfo = RulesGlobal[IndexRulesGlobal];
                    PostDataVisoresSAT Post = new PostDataVisoresSAT
                    {
                        RFC = RFC,
                        Ejercicio = RuleInfo.Ejercicio.ToString(),
                        RegimenIDC = RuleInfo.RegimenIDC,
                        Regimen = RuleInfo.Id,
                        TipoFactura = RuleInfo.FacturaDireccionShort.ToString(),
                        TipoJSON = RuleInfo.CFDITipoShort.ToString(),
                        MetodoPago = RuleInfo.MetodoPago,
                        MarcaPODEBI = RuleInfo.MarcaPODEBI
                    };
                    QueringVisor = RuleInfo.QueringDescriptionShort;
                    HideWebBrowser.Navigate(Endpoints.ConsultaIngresoEgreso, "", Encoding.UTF8.GetBytes(Post.StringPostExtended), "Content-Type: application/x-www-form-urlencoded\r\n");
                }
            }
            catch (Exception ex)
            {
                LogOut();
                throw new Exception(string.Format("GetDataVisorEREndpoint: {0}", ex.Message));
            }
        }

        //DEPRECATED
        protected void AddResponseVisorJSONToCollection()
        {
            //Succesfull response; create data visor era
            string JsonBody = HideWebBrowser.Document.Body.OuterText;
            if (IndexRegimenRule > -1 && !string.IsNullOrEmpty(JsonBody.Trim()) && !JsonBody.Contains(InvalidResponse.NoAccessRFC) && JsonBody != InvalidResponse.Null)
            {
                VisorJSONCollection.Add(IndexRegimenRule, JsonBody);
                CurrentStep = Steps.VisorFacturasSimplificado;
            }
            else
            {
                RejectedResponsesVisorER++;
            }

            //Create visor
            if ((RulesGlobal.Count - RejectedResponsesVisorER) == VisorJSONCollection.Count())
            {
                CreateOrUpdateDataVisorBook();
            }
        }

        /// <summary>
        /// Called on each ConsultaIngresoEgreso load. A usable body is stored under the index of
        /// the rule just requested, while an empty, null or no-access body only counts as rejected.
        /// The book is built once stored plus rejected responses equal the number of rules. For
        /// example, with 3 rules and index 1 rejected, after the third response 3 − 1 = 2 equals
        /// the 2 stored bodies.
        /// </summary>
        protected void AddResponseVisorERJSONToCollection()
        {
            //Succesfull response; create data visor era
            string JsonBody = HideWebBrowser.Document.Body.OuterText;
            // IndexRulesGlobal still names the answered rule, because the next request is sent
            // only after this handler returns.
            if (IndexRulesGlobal > -1 && !string.IsNullOrEmpty(JsonBody.Trim()) && !JsonBody.Contains(InvalidResponse.NoAccessRFC) && JsonBody != InvalidResponse.Null)
            {
                // Dictionary.Add throws if the same index arrives twice, and that exception ends
                // in DocumentCompleted's handler.
                VisorJSONCollection.Add(IndexRulesGlobal, JsonBody);
                CurrentStep = Steps.VisorFacturasSimplificado;
            }
            else
            {
                RejectedResponsesVisorER++;
            }

            //Create visor
            if ((RulesGlobal.Count - RejectedResponsesVisorER) == VisorJSONCollection.Count())
            {
                CreateOrUpdateDataVisorBook();
            }
        }

        /// <summary>
        /// Writes every stored rule response into the VisoresSAT_ENC book, one row per rule and
        /// period, then records the earliest cut-off date and moves to VisorFacturasGeneral.
        /// Requires RulesGlobal and VisorJSONCollection to be non-empty, and any failure logs out
        /// and rethrows with this method's name.
        /// </summary>
        public void CreateOrUpdateDataVisorBook()
        {
            try
            {
                //Valida que existan las reglas del visor
                if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Cargando visores...", MssgGral = "Por favor espere..." });
                if (RulesGlobal == null || RulesGlobal.Count() == 0)
                {
                    MensajeError = "No existe datos en las reglas del visor para crear o actualizar los registros del book";
                    throw new Exception(MensajeError);
                }
                if (VisorJSONCollection == null || VisorJSONCollection.Count() == 0)
                {
                    MensajeError = "No existe datos del visor para crear o actualizar los registros del book";
                    throw new Exception(MensajeError);
                }

                //Carga el Book y la lógica de carga
                CLS_BookDataset bookDataset = new CLS_BookDataset("VisoresSAT_ENC", "NUM_DOC > 0");
                CLS_VisoresSATDataBAL DataBAL = new CLS_VisoresSATDataBAL();

                //Para generar las fechas de corte
                List<DateTime?> Dates = new List<DateTime?>();

                //Itera de nuevo para insertar los registros
                if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Importando visores...", MssgGral = "Por favor espere..." });
                List<CLS_SetPeriodo> Periodos = null;
                // Each key is an index into RulesGlobal, so every response is paired with the rule
                // that produced it. FloatParseHandling.Decimal makes Json.NET read floating-point
                // numbers as decimal rather than double.
                foreach (var KVP in VisorJSONCollection)
                {
                    //Libera lo capturado anteriormente
                    VisorERData = Newtonsoft.Json.JsonConvert.DeserializeObject<CLS_VisoresSATEndpointInfo>(KVP.Value, new Newtonsoft.Json.JsonSerializerSettings
                    {
                        FloatParseHandling = FloatParseHandling.Decimal
                    });

                    //Agrega las Esto es para las fechas de corte
                    Dates.Add(VisorERData.Data.Factura.FechaCorte);

                    // Passes the rule's identifying fields and, as a separate object, the
                    // response's cut-off and generation dates to FindAndSave.
                    DataBAL.FindAndSave(
                        new CLS_VisoresSATDataInfo
                        {
                            FacturaDireccion = RulesGlobal[KVP.Key].FacturaDireccionLong,
                            CFDITipo = RulesGlobal[KVP.Key].CFDITipoLong,
                            Regimen = RulesGlobal[KVP.Key].Valor,
                            Ejercicio = RulesGlobal[KVP.Key].Ejercicio,
                            VisorTipo = CLS_VisoresSATDataInfo.TipoVisorEnum.Factura.ToString(),
                            MetodoDePago = RulesGlobal[KVP.Key].MetodoPago,
                            ConLeyendaFiscalPODEBI = RulesGlobal[KVP.Key].MarcaPODEBI
                        },
                        new CLS_VisoresSATDataInfo
                        {
                            FechaDeCorte = VisorERData.Data.Factura.FechaCorte,
                            FechaDeGeneracion = VisorERData.Data.Factura.FechaGeneracion
                        }
                      );
                    // Takes the periods of the first year, first receipt type and first value set
                    // only. An empty level makes First() throw, which ends in the catch.
                    Periodos = VisorERData.Data.Factura.SetEjercicio.First().SetTipoComprobantes.First().SetValores.First().SetPeriodo;

                    //Itera los períodos mensuales y busca un registro con el formato de tipo EJERCICIO-PERIODO-FACTURA_DIRECCION-CFDI_TIPO
                    foreach (var sp in Periodos)
                    {
                        // Looks for an existing row with the same direction, CFDI type, regime,
                        // year, payment method, PODEBI mark and period. Text values are quoted in
                        // the filter, while the year is compared as a number.
                        var matchdRows = bookDataset.HeaderTable.Select("FACTURA_DIRECCION = '" + RulesGlobal[KVP.Key].FacturaDireccionLong + "' AND CFDI_TIPO = '" + RulesGlobal[KVP.Key].CFDITipoLong + "' AND REGIMEN = '" + RulesGlobal[KVP.Key].Valor + "' AND " +
                            String.Format("{0} = {1} AND ", "EJERCICIO", RulesGlobal[KVP.Key].Ejercicio) +
                            "METODO_DE_PAGO = '" + RulesGlobal[KVP.Key].MetodoPago + "' AND CON_LEYENDA_FISCAL_PODEBI = '" + RulesGlobal[KVP.Key].MarcaPODEBI + "' AND PERIODO = '" + sp.NombrePeriodo + "'");
                        // An existing row is updated in place, with its key columns rewritten to
                        // the same values; otherwise a new row is added. Null sums are stored as
                        // 0, while the three CFDI counts are copied as they come.
                        if (matchdRows.Count() > 0)
                        {
                            if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Actualizando Visor ER " + sp.NombrePeriodo + "|" + RulesGlobal[KVP.Key].QueringDescriptionShort, MssgGral = "Por favor espere..." });

                            matchdRows.First()["FACTURA_DIRECCION"] = RulesGlobal[KVP.Key].FacturaDireccionLong;
                            matchdRows.First()["CFDI_TIPO"] = RulesGlobal[KVP.Key].CFDITipoLong;
                            matchdRows.First()["REGIMEN"] = RulesGlobal[KVP.Key].Valor;
                            matchdRows.First()["METODO_DE_PAGO"] = RulesGlobal[KVP.Key].MetodoPago;
                            matchdRows.First()["CON_LEYENDA_FISCAL_PODEBI"] = RulesGlobal[KVP.Key].MarcaPODEBI;

                            matchdRows.First()["EJERCICIO"] = RulesGlobal[KVP.Key].Ejercicio;
                            matchdRows.First()["PERIODO"] = sp.NombrePeriodo;
                            matchdRows.First()["CANCELADAS"] = sp.CFDICancelados;
                            matchdRows.First()["VIGENTES"] = sp.CFDIVigentes;
                            matchdRows.First()["CFDI_TOTAL"] = sp.CFDITotal;
                            matchdRows.First()["INGRESOS_COBRADOS_SIN_IMPUESTOS"] = sp.SumIngCobSinImp ?? 0;
                            matchdRows.First()["IMPORTE_PAGADO_SIN_IMPUESTOS"] = sp.SumImporPagSinImp ?? 0;
                            matchdRows.First()["IMPORTE_PAGADO"] = sp.SumImportePagado ?? 0;
                            matchdRows.First()["SUBTOTAL"] = sp.SumSubTotal ?? 0;
                            matchdRows.First()["DESCUENTO"] = sp.SumDescuento ?? 0;
                            matchdRows.First()["SUBTOTAL_NETO"] = sp.SumSubTotalNeto ?? 0;
                            matchdRows.First()["TOTAL"] = sp.SumTotal ?? 0;

                            matchdRows.First()["RET_ISR"] = sp.SumRetISR ?? 0;
                            matchdRows.First()["RET_IVA"] = sp.SumRetIVA ?? 0;
                            matchdRows.First()["RET_IEPS"] = sp.SumRetIEPS ?? 0;
                            matchdRows.First()["RET_TOTAL"] = sp.SumRetTotal ?? 0;
                            matchdRows.First()["TRAS_IVA_BASE_PODEBI"] = sp.SumTrasBaseIVAPODEBI ?? 0;
                            matchdRows.First()["TRAS_IVA_BASE_NO_OBJETO"] = sp.SumTrasIVANoObjeto ?? 0;
                            matchdRows.First()["TRAS_IVA_BASE_EXENTO"] = sp.SumTrasIVAExento ?? 0;
                            matchdRows.First()["TRAS_IVA_BASE_0"] = sp.SumTrasIVATasaBase0 ?? 0;
                            matchdRows.First()["TRAS_IVA_BASE_8"] = sp.SumTrasIVATasaBase08 ?? 0;
                            matchdRows.First()["TRAS_IVA_BASE_16"] = sp.SumTrasIVATasaBase16 ?? 0;
                            matchdRows.First()["TRAS_IVA_IMPUESTO_8"] = sp.SumTrasIVATasa08 ?? 0;
                            matchdRows.First()["TRAS_IVA_IMPUESTO_16"] = sp.SumTrasIVATasa16 ?? 0;
                            matchdRows.First()["TRAS_IVA"] = sp.SumTrasIVA ?? 0;
                            matchdRows.First()["TRAS_IEPS_BASE"] = sp.SumTrasIEPSBase ?? 0;
                            matchdRows.First()["TRAS_IEPS_IMPUESTO"] = sp.SumTrasIEPS ?? 0;
                            matchdRows.First()["TRAS_TOTAL"] = sp.SumTrasTotal ?? 0;
                        }
                        else
                        {
                            if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Guardando Visor ER " + sp.NombrePeriodo + "|" + RulesGlobal[KVP.Key].QueringDescriptionShort, MssgGral = "Por favor espere..." });

                            DataRow NewRow = bookDataset.HeaderTable.NewRow();
                            NewRow["FACTURA_DIRECCION"] = RulesGlobal[KVP.Key].FacturaDireccionLong;
                            NewRow["CFDI_TIPO"] = RulesGlobal[KVP.Key].CFDITipoLong;
                            NewRow["REGIMEN"] = RulesGlobal[KVP.Key].Valor;
                            NewRow["METODO_DE_PAGO"] = RulesGlobal[KVP.Key].MetodoPago;
                            NewRow["CON_LEYENDA_FISCAL_PODEBI"] = RulesGlobal[KVP.Key].MarcaPODEBI;
                            NewRow["EJERCICIO"] = RulesGlobal[KVP.Key].Ejercicio;
                            NewRow["PERIODO"] = sp.NombrePeriodo;
                            NewRow["CANCELADAS"] = sp.CFDICancelados;
                            NewRow["VIGENTES"] = sp.CFDIVigentes;
                            NewRow["CFDI_TOTAL"] = sp.CFDITotal;
                            NewRow["INGRESOS_COBRADOS_SIN_IMPUESTOS"] = sp.SumIngCobSinImp ?? 0;
                            NewRow["IMPORTE_PAGADO_SIN_IMPUESTOS"] = sp.SumImporPagSinImp ?? 0;
                            NewRow["IMPORTE_PAGADO"] = sp.SumImportePagado ?? 0;
                            NewRow["SUBTOTAL"] = sp.SumSubTotal ?? 0;
                            NewRow["DESCUENTO"] = sp.SumDescuento ?? 0;
                            NewRow["SUBTOTAL_NETO"] = sp.SumSubTotalNeto ?? 0;
                            NewRow["TOTAL"] = sp.SumTotal ?? 0;

                            NewRow["RET_ISR"] = sp.SumRetISR ?? 0;
                            NewRow["RET_IVA"] = sp.SumRetIVA ?? 0;
                            NewRow["RET_IEPS"] = sp.SumRetIEPS ?? 0;
                            NewRow["RET_TOTAL"] = sp.SumRetTotal ?? 0;

                            NewRow["TRAS_IVA_BASE_PODEBI"] = sp.SumTrasBaseIVAPODEBI ?? 0;
                            NewRow["TRAS_IVA_BASE_NO_OBJETO"] = sp.SumTrasIVANoObjeto ?? 0;
                            NewRow["TRAS_IVA_BASE_EXENTO"] = sp.SumTrasIVAExento ?? 0;
                            NewRow["TRAS_IVA_BASE_0"] = sp.SumTrasIVATasaBase0 ?? 0;
                            NewRow["TRAS_IVA_BASE_8"] = sp.SumTrasIVATasaBase08 ?? 0;
                            NewRow["TRAS_IVA_BASE_16"] = sp.SumTrasIVATasaBase16 ?? 0;
                            NewRow["TRAS_IVA_IMPUESTO_8"] = sp.SumTrasIVATasa08 ?? 0;
                            NewRow["TRAS_IVA_IMPUESTO_16"] = sp.SumTrasIVATasa16 ?? 0;
                            NewRow["TRAS_IVA"] = sp.SumTrasIVA ?? 0;
                            NewRow["TRAS_IEPS_BASE"] = sp.SumTrasIEPSBase ?? 0;
                            NewRow["TRAS_IEPS_IMPUESTO"] = sp.SumTrasIEPS ?? 0;
                            NewRow["TRAS_TOTAL"] = sp.SumTrasTotal ?? 0;

                            bookDataset.HeaderTable.Rows.Add(NewRow);
                        }
                        // Clearing these variables does not stop the loop, whose enumerator
                        // already holds the period list, and VisorERData is not read again for
                        // this response.
                        VisorERData = null;
                        Periodos = null;
                        // Update runs once per period, not once per response.
                        bookDataset.Update();
                    }
                }

                //Importa la fecha de actualización
                CLS_VisoresSATBAL VisoresBAL = new CLS_VisoresSATBAL();
                // Picks the earliest cut-off across all responses. A null date sorts before any
                // value, so one missing date yields DateTime.MinValue.
                VisoresBAL.SetVarEnvLastUpdate(Dates.OrderBy(f => f).First() ?? DateTime.MinValue);
                // The switch in DocumentCompleted then requests the general viewer within the same
                // call.
                CurrentStep = Steps.VisorFacturasGeneral;
            }
            catch (Exception ex)
            {
                LogOut();
                throw new Exception(string.Format("CreateOrUpdateDataVisorBook: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Saves the general income viewer response into the VisorIngresoPortalSAT book, one row
        /// per year and period, and then logs out. With Ejercicio above zero only that year is
        /// saved; with zero or less, every year in the response is saved.
        /// </summary>
        private void CreateOrUpdateDataVisorGeneralBook()
        {
            try
            {
                CLS_BookDataset bookDataset = new CLS_BookDataset("VisorIngresoPortalSAT", "NUM_DOC > 0");
                if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Cargando Visor General...", MssgGral = "Por favor espere..." });

                CLS_VisoresSATDataBAL DataBAL = new CLS_VisoresSATDataBAL();
                CLS_VisorPortalSATBAL VisorPortalBAL = new CLS_VisorPortalSATBAL();
                var GeneralVisor = Newtonsoft.Json.JsonConvert.DeserializeObject<LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisorIngresos.CLS_RootJsonInfo>(HideWebBrowser.Document.Body.OuterText, new Newtonsoft.Json.JsonSerializerSettings
                {
                    FloatParseHandling = FloatParseHandling.Decimal
                });
                // A null response or a missing ingresos list saves nothing but still reaches
                // LogOut().
                if (GeneralVisor != null && GeneralVisor.ingresos != null)
                {
                    if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Importando Visor General...", MssgGral = "Por favor espere..." });
                    List<LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisorIngresos.CLS_EjercicioEinfo> EjerciciosToInsert = new List<LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisorIngresos.CLS_EjercicioEinfo>();

                    foreach (var data in GeneralVisor.ingresos)
                    {

                        // When a year is set, entries that lack it are skipped entirely.
                        if (data.setEjercicio.FindAll(x => x.ejercicio == this.Ejercicio.ToString()).Count() == 0 && this.Ejercicio > 0) continue;

                        EjerciciosToInsert = data.setEjercicio;
                        if (this.Ejercicio > 0) EjerciciosToInsert = data.setEjercicio.FindAll(x => x.ejercicio == this.Ejercicio.ToString());
                        // Called once per entry, each time with that entry's cut-off date.
                        VisorPortalBAL.SetVarEnvLastUpdate(data.fechaCorte);

                        foreach (var ej in EjerciciosToInsert)
                        {

                            int BBDDE;
                            // BBDDE stays 0 when the year text does not parse. The row lookup uses
                            // this number, while new rows store the original text.
                            int.TryParse(ej.ejercicio, out BBDDE);

                            //Solo para verificar que exista la variables de ambiente
                            DataBAL.FindAndSave(
                                new CLS_VisoresSATDataInfo
                                {
                                    FacturaDireccion = CLS_VisoresSATDataInfo.FacturaDireccionEnum.Todas.ToString(),
                                    CFDITipo = CLS_VisoresSATDataInfo.CFDITipoEnum.Todos.ToString(),
                                    Regimen = "Todos",
                                    Ejercicio = BBDDE,
                                    VisorTipo = CLS_VisoresSATDataInfo.TipoVisorEnum.Ingreso.ToString(),
                                    MetodoDePago = null,
                                    ConLeyendaFiscalPODEBI = null
                                },
                                new CLS_VisoresSATDataInfo
                                {
                                    FechaDeCorte = data.fechaCorte,
                                    FechaDeGeneracion = null
                                }
                              );

                            foreach (var period in ej.setPeriodo)
                            {
                                System.Data.DataRow[] Result = new System.Data.DataRow[0];
                                // Rows are matched on year and period only; a match is
                                // overwritten, otherwise a new row is added. Values are copied as
                                // deserialized, with no null-to-zero defaults.
                                Result = bookDataset.HeaderTable.Select(string.Format("{0} = '{1}' AND {2} = '{3}'"
                                    , "EJERCICIO", BBDDE, "PERIODO", period.namePeriodo
                                ));
                                if (Result.Count() > 0)
                                {
                                    if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = $"Actualizando Visor General {BBDDE}|{period.namePeriodo}...", MssgGral = "Por favor espere..." });

                                    Result[0]["VIGENTES"] = period.cfdiVigentes;
                                    Result[0]["CANCELADOS"] = period.cfdiCancelados;
                                    Result[0]["TOTAL"] = period.cfdiTotal;
                                    Result[0]["TOTAL_MONETARIO"] = period.sumTotal;
                                    Result[0]["SUBTOTAL"] = period.sumSubTotal;
                                    Result[0]["DESCUENTO"] = period.sumDescuento;

                                    //Agrega los parametros extendidos de los niveles RET, RET_ISR, RET_IVA, RET_IEPS
                                    Result[0]["RET_ISR"] = period.sumRetISR;
                                    Result[0]["RET_IVA"] = period.sumRetIVA;
                                    Result[0]["RET_IEPS"] = period.sumRetIEPS;
                                    Result[0]["RET_TOTAL"] = period.sumRetTotal;


                                    //Agrega los parametros extendidos de los niveles TRAS, TRAS_IVA y TRAS_IEPS
                                    Result[0]["TRAS_IVA"] = period.sumTrasIVA;
                                    Result[0]["TRAS_IEPS"] = period.sumTrasIEPS;
                                    Result[0]["TRAS_TOTAL"] = period.sumTrasTotal;
                                }
                                else
                                {

                                    if (callback != null) callback.FireEvent(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = $"Guardando Visor General {BBDDE}|{period.namePeriodo}...", MssgGral = "Por favor espere..." });

                                    System.Data.DataRow NewRow = bookDataset.HeaderTable.NewRow();

                                    NewRow["PERIODO"] = period.namePeriodo;
                                    NewRow["EJERCICIO"] = ej.ejercicio;
                                    NewRow["VIGENTES"] = period.cfdiVigentes;
                                    NewRow["CANCELADOS"] = period.cfdiCancelados;
                                    NewRow["TOTAL"] = period.cfdiTotal;
                                    NewRow["SUBTOTAL"] = period.sumSubTotal;
                                    NewRow["DESCUENTO"] = period.sumDescuento;
                                    NewRow["TOTAL_MONETARIO"] = period.sumTotal;

                                    //Agrega los parametros extendidos de los niveles RET, RET_ISR, RET_IVA, RET_IEPS
                                    NewRow["RET_ISR"] = period.sumRetISR;
                                    NewRow["RET_IVA"] = period.sumRetIVA;
                                    NewRow["RET_IEPS"] = period.sumRetIEPS;
                                    NewRow["RET_TOTAL"] = period.sumRetTotal;

                                    //Agrega los parametros extendidos de los niveles TRAS, TRAS_IVA y TRAS_IEPS
                                    NewRow["TRAS_IVA"] = period.sumTrasIVA;
                                    NewRow["TRAS_IEPS"] = period.sumTrasIEPS;
                                    NewRow["TRAS_TOTAL"] = period.sumTrasTotal;

                                    bookDataset.HeaderTable.Rows.Add(NewRow);
                                }
                            }
                            // Update runs once per year, after all of that year's periods.
                            bookDataset.Update();
                        }

                    }
                }
                // Moves to the LogOut step and starts the logout navigation; the page load that
                // follows ends the run.
                LogOut();
            }
            catch (Exception ex)
            {
                // The stack trace is added to the message. No LogOut() happens here, so
                // DocumentCompleted's handler finishes the run through PerformLogOut.
                throw new Exception("CreateOrUpdateDataVisorGeneralBook: " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        #endregion

        #region STEPS METHODS
        /// <summary>
        /// Leaves the CIEC login page for the FIEL login. A script defining OpenEFirma, which sets
        /// document.location to the FIEL login path, is appended to the page head and invoked. The
        /// page that loads next is accepted only if it is the FIEL login page.
        /// </summary>
        private void PerformInitialStep()
        {
            try
            {
                //Redirige a la eFirma con JS
                HtmlElement js_point = HideWebBrowser.Document.CreateElement("script");
                // HtmlElement has no setter for a script's type or text, so the element's
                // underlying IHTMLScriptElement is used.
                mshtml.IHTMLScriptElement js_method = (mshtml.IHTMLScriptElement)js_point.DomElement;
                js_method.type = "text/javascript";
                js_method.text = "function OpenEFirma() {document.location.href='/nidp/app/login?id=fiel&sid=0&option=credential&sid=0'}";
                HtmlElement head = HideWebBrowser.Document.GetElementsByTagName("head")[0];
                head.AppendChild(js_point);
                HideWebBrowser.Document.InvokeScript("OpenEFirma");

                //Regresa el paso esperado
                CurrentStep = Steps.FielLogin;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("PerformInitialStep: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Checks the FIEL page for the two error texts first. On an error page the flow restarts
        /// from the viewer root and InitialPage, up to five times, and the sixth error page in a
        /// row throws. For example, LoginAttempts 0 to 4 each trigger a retry and become 1 to 5,
        /// and at 5 the exception is raised. A normal page resets the counter, signs in through
        /// EFirmaLogin with the callback and moves to RFCAmpliado.
        /// </summary>
        private void PerformLoginByFiel()
        {
            try
            {

                if (HideWebBrowser.Document.Body.InnerText.Contains("File or directory not found.") || HideWebBrowser.Document.Body.InnerText.Contains("Can’t reach this page"))
                {
                    if (LoginAttempts >= 5)
                    {
                        throw new Exception("No se logro iniciar sesión, el portal del sat no responde.");
                    }
                    else
                    {
                        LoginAttempts++;
                        // Loading the root again ends on the CIEC login page, where InitialPage
                        // injects the redirect script once more.
                        HideWebBrowser.Navigate(Links.VisorRoot + "");
                        CurrentStep = Steps.InitialPage;
                        return;
                    }
                }

                LoginAttempts = 0;

                //Hace login con la fiel
                EFirmaLogin(callback);


                //Regresa el paso esperado
                CurrentStep = Steps.RFCAmpliado;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("PerformLoginByFiel: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Finishes the run through ProcessFinished. It is used both by the LogOut step and by
        /// DocumentCompleted's error handler.
        /// </summary>
        public void PerformLogOut()
        {
            ProcessFinished();
        }

        /// <summary>
        /// Calls DownloadCerKey again with the saved FIEL settings, pauses, switches to the LogOut
        /// step and navigates to the logout page. The LogOut case in DocumentCompleted then
        /// finishes the run.
        /// </summary>
        private void LogOut()
        {
            DownloadCerKey(FielConfig);
            Wait(1);
            // The step changes before the navigation, so a logout page that loads during the
            // pause below already finds LogOut.
            CurrentStep = Steps.LogOut;
            HideWebBrowser.Navigate(Links.LogOut);
            // Pause after starting the logout navigation.
            Wait(3);
        }

        #endregion

    }
}
