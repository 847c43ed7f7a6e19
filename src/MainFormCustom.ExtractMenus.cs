/*
 * Runs the main form's extraction menu commands, each of which checks licence quotas before
 * opening a modal dialog. Limits and usage come from static CForLaunchUp fields: a file count, a
 * size in gigabytes (scaled to bytes with 1024³), the set of already-used root IDs and the bytes
 * used so far. Checks run only for licensed, non-expired users. When every check passes, the
 * handler stores its selection in form fields (m_List, m_ListRoot, m_Choosed, m_DGV_Selected) and
 * then shows the dialog. The same file also holds the tree tooltip handler, two log writers that
 * share m_logFilePath, and window setup at load time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using System.Diagnostics;
using System.Windows.Forms.VisualStyles;
using Aspose.Email.Storage.Mbox;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Words;
using static System.Runtime.CompilerServices.RuntimeHelpers;
using System.Net.Mail;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Checks the ticked folders against the licence's file and size limits, then opens the
        /// attachment extraction dialog. Trial users are only warned about the per-folder item cap,
        /// and expired users pass with no limit check here. Any exception is shown in a message
        /// box.
        /// </summary>
        private void toolStripMenuItemAttachment_Click(object sender, EventArgs e)
        {
            try
            {
                // Resets this static flag on the dialog class before anything else, so a value
                // left over from an earlier run does not carry into this one.
                ExtractAttachments.m_BoolFolderOpen = false;
                // Create the list to hold selected nodes
                m_List = null;
                m_Choosed = "Attachment";
                m_ListRoot = null;

                System.Collections.Generic.List<TreeNode> myListAll = new System.Collections.Generic.List<TreeNode>();
                // myListAll collects the nodes later handed over as m_List, and an empty result
                // stops the command before any licence logic runs.
                FindCheckedNodes(myListAll, treeView1.Nodes);


                System.Collections.Generic.List<TreeNode> myListTemp = new System.Collections.Generic.List<TreeNode>();
                System.Collections.Generic.List<TreeNode> myList = new System.Collections.Generic.List<TreeNode>();
                // These two passes walk the same tree into separate lists, one used for the file
                // count and one for the byte total.
                FindRootNodesForFile(myListTemp, treeView1.Nodes);
                FindRootNodesForSize(myList, treeView1.Nodes);


                System.Collections.Generic.List<TreeNode> myListZero = new System.Collections.Generic.List<TreeNode>();
                System.Collections.Generic.List<TreeNode> myListZeroSize = new System.Collections.Generic.List<TreeNode>();

                if (myListAll.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(this, "Please select at least one folder to continue.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                    return;
                }

                // Trial users only see this notice and carry on, because the quota block below is
                // skipped for them.
                if (CForLaunchUp.m_bFreeVersion)
                {
                    System.Windows.Forms.MessageBox.Show(this, "Trial version allows to extract attachments from 25 items per folder. \nTo extract complete data, purchase the full license.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }

                // Filters each candidate list again with FindCheckedRootNodesFile, and both
                // results are merged into m_ListRoot on success.
                FindCheckedRootNodesFile(myListZero, myListTemp);
                FindCheckedRootNodesFile(myListZeroSize, myList);

                // lSize is compared with the remaining bytes, so it must be in bytes, the same
                // unit as m_UsedSize.
                long lSize = FindCheckedRootNodesSize(myList);

                // Starts as the number of checked roots, then drops by one for each root already
                // recorded as used, because a file counted once does not use quota again.
                int m_SelectedFiles = myListZero.Count;

                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    // When nothing has been used yet, no selected root can be a repeat, so the
                    // loop is skipped.
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        foreach (TreeNode m in myListZero)
                        {
                            FolderIdGetSet folderIds = m.Tag as FolderIdGetSet;

                            // Assumes every checked root node carries a FolderIdGetSet tag. Any
                            // other tag makes this throw, and the catch below then shows the
                            // error.
                            if (CForLaunchUp.m_UsedFiles.Contains(folderIds.RootID))
                                m_SelectedFiles--;
                        }
                    }

                    // The 1024L literals force long arithmetic, because a quota of 4 gives
                    // 4294967296 bytes, which is more than int can hold.
                    long m_AvailableSize = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;

                    // Fails when either limit is exceeded. Example: quota 5 files with 2 used
                    // leaves 3; selecting 3 roots, one of them already used, counts as 2, which
                    // passes; the size test then needs lSize no larger than the remaining bytes.
                    if ((m_SelectedFiles > CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) || (m_AvailableSize - CForLaunchUp.m_UsedSize) < lSize)
                    {
                        // The purchase prompt appears only when both remaining amounts are
                        // non-zero; if either is exactly zero, the plain limit message is shown
                        // instead.
                        if ((CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) != 0 && (m_AvailableSize - CForLaunchUp.m_UsedSize) != 0)
                        {
                            // Integer division truncates each unit. Example: 1610612736 bytes
                            // remaining shows as 1572864KB, 1536MB and 1GB.
                            long m_AvailableSizeKB = (m_AvailableSize - CForLaunchUp.m_UsedSize) / 1024;
                            long m_AvailableSizeMB = m_AvailableSizeKB / 1024;
                            long m_AvailableSizeGB = m_AvailableSizeMB / 1024;
                            if (DialogResult.Yes == System.Windows.Forms.MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) + " files and [" + m_AvailableSizeKB+ "KB= "+ m_AvailableSizeMB+ "MB= "+ m_AvailableSizeGB+ "GB]."+ "\nNeed to buy the license for additional files.\nDo you want to buy?", "JalraTia Tool", MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information))
                            {
                                // Opens the purchase page through the shell only when the user
                                // answers Yes. Either way the command then returns without
                                // extracting.
                                Process.Start(@"https://www.license-store.example/buy-online.html");
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        }

                        return;
                    }
                }               

                // The roots from both filtered lists are stored together, and the file-count roots
                // are added first.
                m_List = myListAll;
                m_ListRoot = new System.Collections.Generic.List<TreeNode>();
                m_ListRoot.AddRange(myListZero);
                m_ListRoot.AddRange(myListZeroSize);
                if (m_PS != null)
                {
                    // Releases whatever m_PS holds before the extraction dialog opens.
                    m_PS.Dispose();
                }

                ExtractAttachments form2 = new ExtractAttachments();
                form2.ShowDialog();
                // A form shown with ShowDialog is hidden, not disposed, when it closes, so it is
                // disposed here explicitly.
                form2.Dispose();
            }
            catch (Exception ex)
            {
                // Catches failures from the checks and the dialog alike, including a checked root
                // whose tag is not a FolderIdGetSet.
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
            }
        }

      
        private void MainFormCustom_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        private void treeView1_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {
            // Only top-level nodes show a tooltip. A top-level node with empty tooltip text
            // neither shows nor hides one, so any tooltip already showing stays up.
            if (e.Node.Level == 0)
            {
                if (!string.IsNullOrEmpty(e.Node.ToolTipText))
                {
                    this.toolTip1.Show(e.Node.ToolTipText, this.treeView1);
                }
            }
            else
            {
                // Hovering any deeper node hides the tooltip left over from a top-level node.
                this.toolTip1.Hide(this.treeView1);
            }
        }

        private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
        }

        private void extractAttachmentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Trial and expired users get only the notice in the else branch; the
                // selected-item extraction is never offered to them.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    // For the three mailbox view types, only the file count is checked, and only
                    // when the current root is not yet in the used set; the size quota is not
                    // checked here.
                    if (m_ViewType.Equals("MBOX File") || m_ViewType.Equals("OST/PST") || m_ViewType.Equals("Outlook"))
                    {
                        if (!CForLaunchUp.m_UsedFiles.Contains(m_ViewRootID))
                        {
                            // A result of zero or below means no file slot is left for a new root.
                            if (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count <= 0)
                            {
                                System.Windows.Forms.MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                return;
                            }
                        }
                    }
                    else
                    {
                        long lTotal = 0;
                        // For other views, each row's Tag holds a file path, and the combined file
                        // length is checked against the remaining size quota. A missing file
                        // throws, and the outer catch shows the error.
                        foreach (DataGridViewRow drItem in dataGridView1.SelectedRows)
                        {
                            FileInfo fileInfo = new FileInfo(drItem.Tag.ToString());
                            lTotal += fileInfo.Length;
                        }

                        // Tested before the zero case, so a selection whose total is 0 bytes
                        // against 0 remaining bytes skips this branch and falls to the next one.
                        // Example: remaining 0, total 0 gives 0 < 0, which is false.
                        if ((CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L - CForLaunchUp.m_UsedSize) < lTotal)
                        {
                            long m_AvailableSizeKB = (CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L - CForLaunchUp.m_UsedSize) / 1024;
                            long m_AvailableSizeMB = m_AvailableSizeKB / 1024;
                            long m_AvailableSizeGB = m_AvailableSizeMB / 1024;
                            if (DialogResult.Yes == System.Windows.Forms.MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) + " files and [" + m_AvailableSizeKB + "KB= " + m_AvailableSizeMB + "MB= " + m_AvailableSizeGB + "GB]." + "\nNeed to buy the license for additional files.\nDo you want to buy?", "JalraTia Tool", MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information))
                            {
                                Process.Start(@"https://www.license-store.example/buy-online.html");
                            }

                            return;
                        }
                        else if ((CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L - CForLaunchUp.m_UsedSize) == 0)
                        {
                            System.Windows.Forms.MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                            return;
                        }
                    }

                    // The mode string and the grid's selected rows are stored on the form before
                    // the dialog is shown, which lets them be read while it is open.
                    m_Choosed = "Attachment_Selected";

                    m_DGV_Selected = dataGridView1.SelectedRows;

                    // Unlike the folder-based command, this dialog is not disposed after it
                    // closes.
                    AttachmentExtractSelected form2 = new AttachmentExtractSelected();
                    form2.ShowDialog();
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(this, "This feature is not available in Trial Version Tool.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
            }
        }        

        private void extractEmailAddressesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the same licence checks as the attachment command above and differs only in
                // the mode string and the dialog it opens.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (m_ViewType.Equals("MBOX File") || m_ViewType.Equals("OST/PST") || m_ViewType.Equals("Outlook"))
                    {
                        if (!CForLaunchUp.m_UsedFiles.Contains(m_ViewRootID))
                        {
                            if (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count <= 0)
                            {
                                System.Windows.Forms.MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                return;
                            }
                        }
                    }
                    else
                    {
                        long lTotal = 0;
                        // Each selected row's Tag is read as a file path, and a missing file
                        // throws into the catch below.
                        foreach (DataGridViewRow drItem in dataGridView1.SelectedRows)
                        {
                            FileInfo fileInfo = new FileInfo(drItem.Tag.ToString());
                            lTotal += fileInfo.Length;
                        }

                        // Compares the remaining bytes with the selection's combined length; the
                        // zero-quota case is tested only when this comparison passes.
                        if ((CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L - CForLaunchUp.m_UsedSize) < lTotal)
                        {
                            long m_AvailableSizeKB = (CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L - CForLaunchUp.m_UsedSize) / 1024;
                            long m_AvailableSizeMB = m_AvailableSizeKB / 1024;
                            long m_AvailableSizeGB = m_AvailableSizeMB / 1024;

                            if (DialogResult.Yes == System.Windows.Forms.MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) + " files and [" + m_AvailableSizeKB + "KB= " + m_AvailableSizeMB + "MB= " + m_AvailableSizeGB + "GB]." + "\nNeed to buy the license for additional files.\nDo you want to buy?", "JalraTia Tool", MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information))
                            {
                                Process.Start(@"https://www.license-store.example/buy-online.html");
                            }
                            return;
                        }
                        else if ((CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L - CForLaunchUp.m_UsedSize) == 0)
                        {
                            System.Windows.Forms.MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                            return;
                        }
                    }

                    // Records that addresses are being taken from the selected grid rows rather
                    // than from checked tree folders.
                    m_Choosed = "Email_Selected";

                    m_DGV_Selected = dataGridView1.SelectedRows;

                    EmailAddressesSelected form2 = new EmailAddressesSelected();
                    form2.ShowDialog();
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(this, "This feature is not available in Trial Version Tool.", "JalraTia Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Appends one line to the log file at m_logFilePath, creating the folder and file when
        /// needed. Every exception is swallowed, so a failed write is silent.
        /// </summary>
        public static void WriteLog(string strLog)
        {
            try
            {
                //create log folder and file path
                FileStream logFileStream = null;
                DirectoryInfo logDirInfo = null;
                System.IO.FileInfo logFileInfo = new FileInfo(m_logFilePath);

                logDirInfo = new DirectoryInfo(logFileInfo.DirectoryName);
                // The folder must exist before the file can be created inside it.
                if (!logDirInfo.Exists)
                {
                    logDirInfo.Create();
                }
                if (!logFileInfo.Exists)
                {
                    // FileInfo.Create makes a new file, and an existing file is opened in Append
                    // mode so earlier lines are kept.
                    logFileStream = logFileInfo.Create();
                }
                else
                {
                    logFileStream = new FileStream(m_logFilePath, FileMode.Append);
                }
                StreamWriter log = new StreamWriter(logFileStream);
                log.WriteLine(strLog);
                // Closing the writer also closes the FileStream under it, which releases the file
                // before the next call opens it again.
                log.Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Does the same steps as WriteLog but has no catch, so any file-system error reaches the
        /// caller.
        /// </summary>
        public static void WriteLogOrThrow(string strLog)
        {
            //create log folder and file path
            FileStream logFileStream = null;
            DirectoryInfo logDirInfo = null;

            FileInfo logFileInfo = new FileInfo(m_logFilePath);

            logDirInfo = new DirectoryInfo(logFileInfo.DirectoryName);
            if (!logDirInfo.Exists)
            {
                logDirInfo.Create();
            }
            if (!logFileInfo.Exists)
            {
                logFileStream = logFileInfo.Create();
            }
            else
            {
                logFileStream = new FileStream(m_logFilePath, FileMode.Append);
            }

            // The caller must expect errors from opening, writing or closing the file.
            StreamWriter log = new StreamWriter(logFileStream);
            log.WriteLine(strLog);
            log.Close();
        }

        private void MainFormCustom_Load(object sender, EventArgs e)
        {
            // Limits maximizing to the working area of the screen holding the form, which leaves
            // out space reserved by the taskbar.
            this.MaximizedBounds = Screen.FromHandle(this.Handle).WorkingArea;
            // Gives the tree its node icons when the form loads.
            treeView1.ImageList = imageList2;
        }
    }

}
