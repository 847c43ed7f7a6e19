using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Mapi;
using Aspose.Email;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        #region delegates
        private void amq()
        {
            this.progressBar1.Maximum = 1;
        }

        private void amr()
        {
            this.progressBar1.Value = this.progressBar1.Maximum;
        }

        private void ams()
        {
            this.progressBar1.Value = this.progressBar1.Maximum;
        }

        private void amt()
        {
            this.label1.Text = "Export Completed.";
        }

        private void amu()
        {
            this.button1.Text = "Done";
        }

        private void amv()
        {
            this.progressBar1.Maximum = 1;
        }

        private void amw()
        {
            this.progressBar1.Value = this.progressBar1.Maximum;
        }

        private void amx()
        {
            this.progressBar1.Value = this.progressBar1.Maximum;
        }

        private void aml()
        {
            this.progressBar1.Minimum = 0;
        }

        private void amm()
        {
            this.progressBar1.Value = 0;
        }

        private void amn()
        {
            this.progressBar1.Maximum = 0;
        }

        private void amo()
        {
            this.label1.Text = "Data export aborted by the user.";
        }

        private void amp()
        {
            this.button1.Text = "Done";
        }
        #endregion

        #region Variables
        public static List<string> EAContact = new List<string>();
        public static List<string> EACalendar = new List<string>();
        public static List<string> EATask = new List<string>();
        public static List<string> EAFrom = new List<string>();
        public static List<string> EATo = new List<string>();
        public static List<string> EABCC = new List<string>();
        public static List<string> EACC = new List<string>();
        public static List<string> EAMH = new List<string>();
        public static List<string> EAMB = new List<string>();
        public static List<string> EAJournal = new List<string>();

        /// <summary>
        /// These static settings are shared by every instance and keep their values between
        /// exports.
        /// </summary>
        public static bool m_BoolFolderOpen = false;
        public static bool m_BoolFolderOpened = true;
        public static bool m_BoolFilterTo = false;
        public static bool m_BoolFilterFrom = false;
        public static DateTime m_DateFilterFrom = DateTime.Now;
        public static DateTime m_DateFilterTo = DateTime.Now;
        public static bool m_BoolLogReport = false;
        public static int m_FileNamingIndex = 0;
        public static int m_FileEmailClient = 0;
        public static int m_FileSplitAt = 0;
        public static bool m_BoolEmptyFolder = false;
        public static bool m_BoolSplitPST = false;
        public static bool m_BoolSaveAttachment = false;
        public static bool m_BoolContact = false;
        public static bool m_BoolJournal = false;
        public static bool m_BoolCalendar = false;
        public static bool m_BoolTask = false;
        public static bool m_BoolTo = false;
        public static bool m_BoolCC = false;
        public static bool m_BoolBCC = false;
        public static bool m_BoolFrom = false;
        public static bool m_BoolMB = false;
        public static bool m_BoolMH = false;
        public static bool m_BoolMail = false;
        public static bool m_bool = false;
        public static bool m_boolWithoutExtension = false;
        public static string m_LastCreatedPST = "";
        public static List<int> emailAddressesCounter = new List<int>();
        #endregion

        /// <summary>
        /// Exports the .msg files listed in the node's FolderIdGetSet into a new Unicode PST under
        /// the main path, one subfolder per node. Control updates go through Invoke because this
        /// runs off the UI thread.
        /// </summary>
        public void ExportMSGSearchToPST(TreeNode tr)
        {
            PersonalStorage pst = null;
            try
            {
                FolderIdGetSet objFgs = (FolderIdGetSet)tr.Tag;
                // Colons are stripped from the tree path so a drive-letter node does not produce
                // an invalid directory name; each segment is then trimmed and rejoined.
                String[] strt = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strFolderPath = "";
                foreach (string strt1 in strt)
                {
                    if (strFolderPath.Equals(""))
                        strFolderPath = strt1.Trim();
                    else
                        strFolderPath = strFolderPath + "\\" + strt1.Trim();
                }
                strFolderPath = funToMakeDirAcceptable(strFolderPath);
                if (!Directory.Exists(strFolderPath))
                    Directory.CreateDirectory(strFolderPath);

                string strPropPath = funToMakeDirAcceptable(strFolderPath + "\\" + tr.Text + ".pst");
                // Paths over 260 characters get the \\?\ prefix so Windows does not reject them
                // for exceeding MAX_PATH.
                if (strPropPath.Length > 260 && !strPropPath.Contains(@"\\?\"))
                    strPropPath = @"\\?\" + strPropPath;

                string strGPropPath = strPropPath;

                pst = PersonalStorage.Create(strPropPath, FileFormatVersion.Unicode);
                FileInfo f = null;

                pst.Store.ChangeDisplayName(tr.Text);

                FolderInfo fldr = pst.RootFolder;
                MboxLoadOptions objLoadOptionsLocal = new MboxLoadOptions();
                objLoadOptionsLocal.LeaveOpen = false;
                objLoadOptionsLocal.PreferredTextEncoding = System.Text.Encoding.Unicode;

                this.labelMigratingFolder.Invoke(new Action(() => { this.labelMigratingFolder.Text = tr.FullPath; }));
                this.labelMigratingFolder.Invoke(new Action(() => { this.toolTip1.SetToolTip(this.labelMigratingFolder, tr.FullPath); }));

                string[] strr = objFgs.files;
                int iCount = strr.Length;

                if (iCount > 0)
                {
                    int i = 0;
                    // Value is set to i before it is incremented, so the bar and label run from 0
                    // to iCount - 1 and the label shows "item No.- 0" first.
                    this.progressBar1.Invoke(new Action(() => { this.progressBar1.Maximum = iCount; }));

                    FolderInfo RootMailFolder = fldr.AddSubFolder(System.IO.Path.GetFileNameWithoutExtension(objFgs.Path), "IPF.Note");
                    int iSplCount = 0;
                    long lnSize = 0;

                    foreach (string strM in strr)
                    {
                        // Cancel is checked only between messages; the current archive is still
                        // disposed after the loop.
                        if (m_bool)
                            break;

                        // For free or expired users the limit is 25 counted items. i advances only
                        // after a message loads without throwing, so failed files do not count
                        // toward the 25.
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (i >= 25)
                                break;
                        }
                        else
                        {
                            FileInfo ff = new FileInfo(strM);
                            // Size is added before loading, so files that later fail or are
                            // filtered out still count toward the recorded volume.
                            lnSize = lnSize + ff.Length;
                        }

                        try
                        {
                            MsgLoadOptions objLoadOptions = new MsgLoadOptions();
                            MapiMessage email = MapiMessage.Load(strM, objLoadOptions);

                            this.progressBar1.Invoke(new Action(() => {this.progressBar1.Value = i;}));
                            this.label1.Invoke(new Action(() => { this.label1.Text = "Exporting item No.- " + i.ToString() + " of " +iCount.ToString(); }));
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                // Messages outside the date filter are skipped but still advance i
                                // and the split counter.
                                if (funToFilterDate(email, "mapi"))
                                    RootMailFolder.AddMessage(email);
                            }
                            else
                                RootMailFolder.AddMessage(email);
                            // An exception in Load or AddMessage skips this increment, and the
                            // catch lets the loop go on with the next file.
                            i++;

                            if (m_BoolSplitPST)
                            {
                                iSplCount++;
                                // Size is checked only every tenth message, so an archive can pass
                                // the limit by up to ten messages before a new one starts.
                                if (iSplCount == 10)
                                {
                                    f = new FileInfo(strGPropPath);
                                    // FileSize returns whole gigabytes, so m_FileSplitAt is in GB
                                    // and any file under 1 GiB reads as 0.
                                    if (FileSize(f.Length) >= m_FileSplitAt)
                                    {
                                        // The new path is built from the first archive's path, not
                                        // the current one. The old store is disposed before the
                                        // next is created.
                                        strGPropPath = FunToReturnAcceptedPath(strPropPath);
                                        pst.Dispose();
                                        pst = PersonalStorage.Create(strGPropPath, FileFormatVersion.Unicode);
                                        f = new FileInfo(strGPropPath);
                                        // Only archives created by a split are recorded here; the
                                        // first archive is never stored in m_LastCreatedPST.
                                        m_LastCreatedPST = strGPropPath;
                                        pst.Store.ChangeDisplayName(tr.Text);
                                        fldr = pst.RootFolder;
                                        // Split archives name their subfolder from the PST file
                                        // name, while the first archive uses objFgs.Path.
                                        RootMailFolder = fldr.AddSubFolder(System.IO.Path.GetFileNameWithoutExtension(strPropPath), "IPF.Note");
                                    }
                                    iSplCount = 0;
                                }
                            }
                        }

                        catch (Exception ex)
                        {
                            WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                    }

                    // Volume is recorded only for licensed users and only when some bytes were
                    // counted. The running total is encrypted and written to both the machine and
                    // user keys.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && lnSize > 0)
                    {
                        Microsoft.Win32.RegistryKey regCheck = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\" + "KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (regCheck == null)
                            regCheck = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\" + "KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);

                        Microsoft.Win32.RegistryKey regCheckCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\" + "KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);

                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + lnSize;
                        string strFirstRun = CForLaunchUp.m_UsedSize.ToString();

                        if (strFirstRun != "")
                        {
                            string rtnResult = AesOperation.Encrypt(strFirstRun, funToIV(), funToAESKEY());

                            regCheck.SetValue("v12", rtnResult);
                            regCheckCU.SetValue("v12", rtnResult);
                        }
                    }
                }

                pst.Dispose();
            }

            catch (Exception ex)
            {
                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (pst != null)
                    pst.Dispose();
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

        /// <summary>
        /// Integer division truncates at each step, so 1,610,612,736 bytes (1.5 GiB) gives 1 and
        /// 1,073,741,823 gives 0.
        /// </summary>
        public long FileSize(long fi)
        {
            return (fi / 1024) / 1024 / 1024;
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Export_Operation));
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelMigratingFolder = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(182, 80);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(413, 19);
            this.label1.TabIndex = 7;
            this.label1.Text = "Please wait, process is ongoing";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 31);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(413, 23);
            this.progressBar1.TabIndex = 5;
            this.progressBar1.Click += new System.EventHandler(this.progressBar1_Click);
            // 
            // labelMigratingFolder
            // 
            this.labelMigratingFolder.Location = new System.Drawing.Point(12, 9);
            this.labelMigratingFolder.Name = "labelMigratingFolder";
            this.labelMigratingFolder.Size = new System.Drawing.Size(413, 13);
            this.labelMigratingFolder.TabIndex = 9;
            this.labelMigratingFolder.Text = "Exporting Folder";
            this.labelMigratingFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Export_Operation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(438, 119);
            this.Controls.Add(this.labelMigratingFolder);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Export_Operation";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Status";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Export_Operation_FormClosing);
            this.Load += new System.EventHandler(this.Export_Operation_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
