using System.Drawing;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// A modal "please wait" box shown while a worker filters (8) or reloads (10) the viewed
    /// folder. The worker closes it through Invoke; the user cannot.
    /// </summary>
    public class WaitForm : Form
    {
        private Label labelWait;

        public WaitForm(int nTask)
        {
            labelWait = new Label();
            labelWait.Dock = DockStyle.Fill;
            labelWait.TextAlign = ContentAlignment.MiddleCenter;
            labelWait.Text = nTask == 8 ? "Please wait, filtering the items..." : nTask == 10 ? "Please wait, loading the items..." : "Please wait...";
            Controls.Add(labelWait);
            ClientSize = new Size(300, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "EmailXport Tool";
            // The handle is made here, on the UI thread, so a worker that ends before ShowDialog
            // can already Invoke the Close; it then runs inside the modal loop.
            CreateHandle();
        }
    }
}
