using System;
using System.IO;
using System.Windows.Forms;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.WebBrowser
{
    /// <summary>
    /// Base de los procesos que navegan el portal del SAT con un WebBrowser oculto: guarda la e.firma en disco,
    /// inicia sesión con ella y espera a que el proceso termine o marque un error.
    /// </summary>
    public abstract class CLS_SatWebBase
    {
        #region Propiedades
        public System.Windows.Forms.WebBrowser HideWebBrowser { get; }
        public CLS_FielTemporalInfo FielConfig { get; set; }
        public bool IsFinished { get; set; } = true;
        public bool WaitForFinish { get; set; }
        /// <summary>Segundos de espera; 0 espera hasta que termine.</summary>
        public int TimeOut { get; set; }
        public string ErrorMessage { get; set; }
        public string CerPath { get; private set; }
        public string KeyPath { get; private set; }
        #endregion

        #region Constructores
        protected CLS_SatWebBase() : this(new System.Windows.Forms.WebBrowser { ScriptErrorsSuppressed = true })
        {
        }

        protected CLS_SatWebBase(System.Windows.Forms.WebBrowser webBrowser)
        {
            HideWebBrowser = webBrowser;
            HideWebBrowser.DocumentCompleted += SATWebBrowser_DocumentCompleted;
        }
        #endregion

        public abstract void Start(CLS_FielTemporalInfo _FielConfig);

        protected abstract void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e);

        /// <summary>Guarda el certificado y la llave de la e.firma en archivos temporales; false si faltan.</summary>
        public bool DownloadCerKey(CLS_FielTemporalInfo fiel)
        {
            try
            {
                if (fiel == null || fiel.Certificado == null || fiel.Llave == null) return false;
                CerPath = Path.Combine(Path.GetTempPath(), $"FIEL_{fiel.RFC}.cer");
                KeyPath = Path.Combine(Path.GetTempPath(), $"FIEL_{fiel.RFC}.key");
                File.WriteAllBytes(CerPath, fiel.Certificado);
                File.WriteAllBytes(KeyPath, fiel.Llave);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Inicia sesión en la página de e.firma con los archivos guardados por DownloadCerKey.</summary>
        public void EFirmaLogin(BackgroundTask2.CLS_BackgroundCallBack callback)
        {
            if (callback != null) callback.FireEvent(new BackgroundTask2.CLS_BackgroundResponseInfo { StepCustom = "SHOWLOADING", MssgDet = "Iniciando sesión con e.firma...", MssgGral = "Por favor espere..." });
            HtmlDocument doc = HideWebBrowser.Document;
            doc.GetElementById("certificate")?.SetAttribute("value", Convert.ToBase64String(File.ReadAllBytes(CerPath)));
            doc.GetElementById("privateKey")?.SetAttribute("value", Convert.ToBase64String(File.ReadAllBytes(KeyPath)));
            doc.GetElementById("privateKeyPassword")?.SetAttribute("value", FielConfig.Password);
            HtmlElement submit = doc.GetElementById("submit");
            if (submit == null) throw new Exception("No se encontró el formulario de e.firma.");
            submit.InvokeMember("click");
        }

        /// <summary>Atiende los eventos del navegador durante los segundos indicados.</summary>
        public void Wait(int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end && !IsFinished)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        public void WaitToComplete()
        {
            while (!IsFinished)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        public void ProcessError(string message)
        {
            ErrorMessage = message;
            IsFinished = true;
        }

        public void ProcessFinished()
        {
            IsFinished = true;
        }
    }
}
