// Stand-in for DevExpress.XtraWaitForm.WaitForm (DevExpress WinForms): a small borderless form that shows a caption and
// a description while a long task runs.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraWaitForm
{
    public class WaitForm : Form
    {
        private readonly Label caption = new Label { Dock = DockStyle.Top, Height = 24, Text = "Por favor espere..." };
        private readonly Label description = new Label { Dock = DockStyle.Fill, Text = "Cargando..." };

        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new Size(260, 70);
            Controls.Add(description);
            Controls.Add(caption);
        }

        public virtual void SetCaption(string text) => caption.Text = text;

        public virtual void SetDescription(string text) => description.Text = text;
    }
}
