// Stand-in for DevExpress.XtraSplashScreen.SplashScreenManager (DevExpress WinForms): shows a wait form over the
// calling thread's UI while a long task runs and lets the task update its text.
using System;
using System.Windows.Forms;
using DevExpress.XtraWaitForm;

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager
    {
        private readonly Type waitFormType;
        private WaitForm form;

        private SplashScreenManager(Type waitFormType)
        {
            this.waitFormType = waitFormType;
        }

        /// <summary>The manager of the wait form shown by ShowForm; null before the first one.</summary>
        public static SplashScreenManager Default { get; private set; }

        public bool IsSplashFormVisible => form != null && !form.IsDisposed && form.Visible;

        public static void ShowForm(Form parentForm, Type waitFormType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened)
        {
            if (Default != null && Default.IsSplashFormVisible)
            {
                if (throwExceptionIfAlreadyOpened) throw new InvalidOperationException("Splash Form has already been opened");
                return;
            }
            Default = new SplashScreenManager(waitFormType);
            Default.ShowWaitForm();
        }

        public static void CloseForm() => Default?.CloseWaitForm();

        public void ShowWaitForm()
        {
            if (IsSplashFormVisible) return;
            form = (WaitForm)Activator.CreateInstance(waitFormType);
            form.Show();
            Application.DoEvents();
        }

        public void SetWaitFormDescription(string description)
        {
            form?.SetDescription(description);
            Application.DoEvents();
        }

        public void CloseWaitForm()
        {
            form?.Close();
            form = null;
        }
    }
}
