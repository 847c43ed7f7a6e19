using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        // objTop owns the message boxes that the worker raises through Invoke.
        private Form objTop;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelMigratingFolder;
        private System.Windows.Forms.ToolTip toolTip1;
        public int iProcessing;
        // The source PST being read, and the destination PST being written.
        private PersonalStorage m_PS = null;
        private PersonalStorage m_PSDes = null;
        private OlmStorage m_OLM = null;

        public Export_Operation()
        {
            InitializeComponent();
            objTop = this;
            m_BoolFolderOpened = true;
        }

        /// <summary>
        /// Starts the run on a worker thread once the window exists, so the window keeps pumping
        /// for the worker's Invoke calls.
        /// </summary>
        private void Export_Operation_Load(object sender, EventArgs e)
        {
            Thread worker = new Thread(funToRunExport);
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>
        /// Runs ExportItem and then makes sure the window reaches "Done": ExportItem's outer catch
        /// reports a failure but leaves the button at "Cancel", which could then never close.
        /// </summary>
        private void funToRunExport()
        {
            try
            {
                ExportItem();
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
            try
            {
                button1.Invoke(new Action(() =>
                {
                    if (button1.Text != "Done")
                    {
                        label1.Text = "Data export stopped by an error.";
                        button1.Text = "Done";
                        progressBar1.Maximum = Math.Max(progressBar1.Maximum, 1);
                        progressBar1.Value = progressBar1.Maximum;
                    }
                }));
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Opens the destination folder when the user asked for it, or says there is nothing to show.
        /// </summary>
        private void funToOpenFolder()
        {
            if (!m_BoolFolderOpen)
                return;
            if (Directory.Exists(MainFormCustom.m_MainPath))
                MigrationLevel.funToOpenFolder(MainFormCustom.m_MainPath, objTop);
            else
                MessageBox.Show(objTop, "No data found, so there is nothing to display.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void Export_Operation_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The flag is cleared once the folder has been offered, so closing after a Done
                // click does nothing more.
                if (m_BoolFolderOpened)
                {
                    if (button1.Text == "Done")
                    {
                        m_BoolFolderOpened = false;
                        funToOpenFolder();
                    }
                    else
                    {
                        // A running export is not closed; Yes only asks it to stop, and the window
                        // stays until the run reports back.
                        e.Cancel = true;
                        if (MessageBox.Show(objTop, "Do you want to stop the data export?", "EmailXport Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            m_bool = true;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The button reads "Done" once the run has ended; until then it asks whether to stop.
            if (button1.Text == "Done")
            {
                try
                {
                    m_BoolFolderOpened = false;
                    funToOpenFolder();
                }
                catch (Exception ex)
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                this.Close();
            }
            else if (MessageBox.Show(objTop, "Do you want to stop the data export?", "EmailXport Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The export loops read the flag between items and folders.
                m_bool = true;
            }
        }

        private void progressBar1_Click(object sender, EventArgs e)
        {
        }

        // The folder, path and log helpers are MigrationLevel's and MainFormCustom's, shared here.
        public string strToCreateDirectory(string strDownload, int iTotal)
        {
            return MigrationLevel.strToCreateDirectory(strDownload, iTotal, objTop);
        }

        public string funToMakeDirAcceptable(string strPath)
        {
            return MigrationLevel.funToMakeDirAcceptable(strPath);
        }

        public void WriteLog(string strLog)
        {
            MigrationLevel.WriteLog(strLog);
        }

        private void FindCheckedNodes(List<TreeNode> list, TreeNodeCollection nodes)
        {
            MainFormCustom.FindCheckedNodes(list, nodes);
        }

        private void FindCheckedNodesOthers(List<TreeNode> list, TreeNodeCollection nodes)
        {
            MainFormCustom.FindCheckedNodesOthers(list, nodes);
        }

        /// <summary>
        /// The disk listings the export code reads. The code takes the paths apart at '\\' to
        /// mirror the source tree; Mono joins a listed name with '/', so the listings are given
        /// here in the program's Windows form (MONO_IOMAP lets such paths work).
        /// </summary>
        private static class Directory
        {
            private static string[] funToWinPaths(string[] paths)
            {
                return paths.Select(p => p.Replace('/', '\\')).ToArray();
            }

            public static bool Exists(string path)
            {
                return System.IO.Directory.Exists(path);
            }

            public static DirectoryInfo CreateDirectory(string path)
            {
                return System.IO.Directory.CreateDirectory(path);
            }

            public static string[] GetFiles(string path, string searchPattern)
            {
                return funToWinPaths(System.IO.Directory.GetFiles(path, searchPattern));
            }

            public static string[] GetDirectories(string path)
            {
                return funToWinPaths(System.IO.Directory.GetDirectories(path));
            }
        }

        // The licence's IV and key; a trial has none.
        private byte[] funToIV()
        {
            return CForLaunchUp.m_AESIV;
        }

        private byte[] funToAESKEY()
        {
            return CForLaunchUp.m_AESKey;
        }
    }
}
