using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// A message box that stays above other windows, shown with its own hidden TopMost owner form.
    /// It may be called from a worker thread. The box is then shown on the thread of the first open
    /// form (the main window): under Mono a modal loop disables every open form, whatever thread
    /// made it, so a worker's box that opened just before a wait form's ShowDialog would stay
    /// disabled, and neither OK nor Return would close it.
    /// </summary>
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (main != null && main.InvokeRequired)
                return (DialogResult)main.Invoke(new Func<DialogResult>(() => Show(text, caption, buttons, icon)));
            using (Form owner = new Form())
            {
                owner.TopMost = true;
                owner.ShowInTaskbar = false;
                owner.FormBorderStyle = FormBorderStyle.None;
                owner.StartPosition = FormStartPosition.Manual;
                owner.Location = new Point(-32000, -32000);
                owner.Size = new Size(1, 1);
                owner.Show();
                return MessageBox.Show(owner, text, caption, buttons, icon);
            }
        }
    }
}
