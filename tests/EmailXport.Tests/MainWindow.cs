using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BelsaNor.Tests
{
    /// <summary>
    /// The main window shown on the test's UI thread, with access to its controls by name.
    /// </summary>
    internal sealed class MainWindow : IDisposable
    {
        public readonly MainFormCustom Form = new MainFormCustom();

        public MainWindow()
        {
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string name) where T : Control
        {
            return (T)Form.Controls.Find(name, true).Single();
        }

        public TreeView Tree { get { return Get<TreeView>("treeView1"); } }

        /// <summary>
        /// Keeps the UI thread pumping until the worker has ended, as the program's own loop does.
        /// </summary>
        public void Wait(Thread worker)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (worker.IsAlive && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Answers every message box that opens while action runs with the button of that text.
        /// </summary>
        public void Answering(string button, Action action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Visible).ToList())
                {
                    Button answer = box.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == button);
                    if (answer != null)
                        answer.PerformClick();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
        }

        /// <summary>
        /// Hands the first form of type T that opens while action runs to handle, once.
        /// </summary>
        public void Handling<T>(Action<T> handle, Action action) where T : Form
        {
            bool handled = false;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null && !handled)
                {
                    handled = true;
                    handle(form);
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }
}
