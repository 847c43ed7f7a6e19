/*
 * Handles three toolbar tasks that act on the folders checked in treeView1: exporting data,
 * extracting attachments and extracting email addresses. Each handler follows the same path. It
 * clears the shared m_List and m_ListRoot fields, gathers the checked nodes and the root nodes,
 * and stops if nothing is checked. On a full, unexpired license it compares the selection against
 * the remaining file count and byte quota kept in CForLaunchUp. Only when that check passes does
 * it publish the selection into m_List and m_ListRoot and open the matching modal dialog.
 */
using Aspose.Email.Storage.Pst;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        #region "Export Data"
        /// <summary>
        /// Starts an export of the checked folders, or stops with a message when nothing is
        /// selected or the license quota is too small.
        /// </summary>
        private void buttonExport_Click(object sender, EventArgs e)
        {
            // Any exception thrown here, including a bad cast of a node Tag, ends up in the catch
            // below and is shown as a message box.
            try
            {
                // Both shared fields are nulled first, so an early return leaves no selection from
                // a previous click in them.
                m_List = null;
                m_ListRoot = null;
                List<TreeNode> m_ListTempChecked = new List<TreeNode>();

                // FindCheckedNodes fills the list from the whole tree, and its Count decides the
                // empty-selection check below.
                FindCheckedNodes(m_ListTempChecked, treeView1.Nodes);

                List<TreeNode> m_pstListRoot = new List<TreeNode>();
                List<TreeNode> m_Local = new List<TreeNode>();
                // Two root lists are built from the tree: one feeds the file-count check and the
                // other feeds the byte-size check.
                FindRootNodesForFile(m_pstListRoot, treeView1.Nodes);
                FindRootNodesForSize(m_Local, treeView1.Nodes);

                List<TreeNode> m_pstCheckedRootForFile = new List<TreeNode>();
                List<TreeNode> m_localCheckedRootForFile = new List<TreeNode>();

                // With nothing checked the handler returns before any license logic runs, and
                // m_List stays null.
                if (m_ListTempChecked.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // The trial notice only informs the user; execution continues and the export still
                // runs.
                if (CForLaunchUp.m_bFreeVersion)
                {
                    MessageBox.Show(this, "Trial version allows to export 25 items per folder. \nTo export complete data, purchase the full license.",
                        "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                // Narrows each root list down to its checked roots. m_ListRoot is later built from
                // these two results in this order.
                FindCheckedRootNodesFile(m_pstCheckedRootForFile, m_pstListRoot);
                FindCheckedRootNodesFile(m_localCheckedRootForFile, m_Local);

                // The size is taken from the m_Local root list, not from its checked subset.
                long m_nFileSize = FindCheckedRootNodesSize(m_Local);
                // m_nCount starts as the number of checked file roots and is reduced below for
                // roots already charged to the license.
                int m_nCount = m_pstCheckedRootForFile.Count;

                // Quota checks run only on a full, unexpired license. Trial and expired states
                // skip straight to opening the dialog.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        // A root whose RootID is already in m_UsedFiles is not counted again. For
                        // example, 3 checked roots with 1 already used gives m_nCount 2.
                        foreach (TreeNode trTemp in m_pstCheckedRootForFile)
                        {
                            FolderIdGetSet m_InFoTemp = (FolderIdGetSet)trTemp.Tag;
                            if (CForLaunchUp.m_UsedFiles.Contains(m_InFoTemp.RootID))
                            {
                                m_nCount--;
                            }
                        }
                    }
                    // Converts the licensed size from gigabytes to bytes. The L suffix keeps the
                    // product in long arithmetic, so 5 becomes 5,368,709,120 rather than
                    // overflowing int.
                    long m_nTotalSizeTemp = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;
                    // Rejects the selection when it needs more new files than remain or more bytes
                    // than remain. For example, 10 licensed files with 8 used leaves 2, so 3 new
                    // roots fail.
                    if (m_nCount > CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count ||
                        (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize) < m_nFileSize)
                    {
                        // When either remaining amount is exactly zero, the user gets a plain
                        // refusal with no offer.
                        if (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count == 0 ||
                        (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize == 0))
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.",
                                "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        // Integer division truncates at each step. For example, 3,221,225,472
                        // remaining bytes gives 3,145,728 KB, then 3072 MB, then 3 GB.
                        long m_nAvilSize = (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize) / 1024;
                        long m_nAvilSizeMB = m_nAvilSize / 1024;
                        long m_nAvilSizeGB = m_nAvilSizeMB / 1024;
                        // Whichever button the user picks, the handler returns after this prompt;
                        // only the Yes answer also opens the purchase page.
                        if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count).ToString() + " files and [" +
                        m_nAvilSize.ToString() + "KB= " + m_nAvilSizeMB.ToString() + "MB= " + m_nAvilSizeGB.ToString() + "GB].\nNeed to buy the license for additional files.\nDo you want to buy?",
                            "JalraTia Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                        {
                            Process.Start("https://www.vendor-store.example/email-exporter/buy-online.html");
                        }
                        return;
                    }
                }

                // The selection is published to the shared fields only after all checks pass, so
                // the dialog sees a validated set.
                m_List = m_ListTempChecked;
                m_ListRoot = new List<TreeNode>();
                // The checked file roots come before the checked local roots in m_ListRoot.
                m_ListRoot.AddRange(m_pstCheckedRootForFile);
                m_ListRoot.AddRange(m_localCheckedRootForFile);

                // Any m_PS instance is disposed before the dialog opens; the field itself is not
                // cleared here.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }

                // ShowDialog blocks until the dialog closes. A form shown this way is not disposed
                // on close, so Dispose is called explicitly afterwards.
                ExportFileDialogMain m_formDlgClass = new ExportFileDialogMain();
                m_formDlgClass.ShowDialog();
                m_formDlgClass.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
        #endregion
        #region "Task : Extract Attachment"
        /// <summary>
        /// Runs the same selection and license checks as the export handler, then opens the
        /// attachment-extraction dialog.
        /// </summary>
        private void buttonAttachment_Click(object sender, EventArgs e)
        {
            try
            {
                // Resets a static flag on ExtractAttachments before the dialog is created, so its
                // value from an earlier run does not carry over.
                ExtractAttachments.m_BoolFolderOpen = false;
                m_List = null;
                // Records which task was chosen in a shared field. The export handler does not set
                // this field.
                m_Choosed = "Attachment";
                m_ListRoot = null;
                List<TreeNode> m_ListTempChecked = new List<TreeNode>();

                FindCheckedNodes(m_ListTempChecked, treeView1.Nodes);

                List<TreeNode> m_pstListRoot = new List<TreeNode>();
                List<TreeNode> m_Local = new List<TreeNode>();
                FindRootNodesForFile(m_pstListRoot, treeView1.Nodes);
                FindRootNodesForSize(m_Local, treeView1.Nodes);

                List<TreeNode> m_pstCheckedRootForFile = new List<TreeNode>();
                List<TreeNode> m_localCheckedRootForFile = new List<TreeNode>();


                if (m_ListTempChecked.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "JalraTia Tool",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // As with export, the trial notice does not block the task.
                if (CForLaunchUp.m_bFreeVersion)
                {
                    MessageBox.Show(this, "Trial version allows to extract attachments from 25 items per folder. \nTo extract complete data, purchase the full license.",
                        "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                FindCheckedRootNodesFile(m_pstCheckedRootForFile, m_pstListRoot);
                FindCheckedRootNodesFile(m_localCheckedRootForFile, m_Local);

                long m_nFileSize = FindCheckedRootNodesSize(m_Local);
                int m_nCount = m_pstCheckedRootForFile.Count;

                // Uses the same quota rules as export: already-used roots are not counted, and the
                // remaining files and bytes must cover the selection.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        foreach (TreeNode trTemp in m_pstCheckedRootForFile)
                        {
                            FolderIdGetSet m_InFoTemp = (FolderIdGetSet)trTemp.Tag;
                            if (CForLaunchUp.m_UsedFiles.Contains(m_InFoTemp.RootID))
                            {
                                m_nCount--;
                            }
                        }
                    }
                    // The gigabyte value is scaled to bytes in long arithmetic before it is
                    // compared with m_UsedSize.
                    long m_nTotalSizeTemp = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;
                    if (m_nCount > CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count ||
                        (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize) < m_nFileSize)
                    {
                        // Exactly zero remaining files or bytes leads to a refusal without a
                        // purchase offer.
                        if (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count == 0 ||
                        (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize == 0))
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "JalraTia Tool"
                                , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        // Remaining bytes are shown truncated to whole KB, MB and GB.
                        long m_nAvilSize = (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize) / 1024;
                        long m_nAvilSizeMB = m_nAvilSize / 1024;
                        long m_nAvilSizeGB = m_nAvilSizeMB / 1024;
                        if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count).ToString() + " files and [" +
                        m_nAvilSize.ToString() + "KB= " + m_nAvilSizeMB.ToString() + "MB= " + m_nAvilSizeGB.ToString() + "GB].\nNeed to buy the license for additional files.\nDo you want to buy?",
                            "JalraTia Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                        {
                            Process.Start("https://www.vendor-store.example/email-exporter/buy-online.html");
                        }
                        return;
                    }
                }

                // Published only after validation; an early return leaves both fields null.
                m_List = m_ListTempChecked;
                m_ListRoot = new List<TreeNode>();
                m_ListRoot.AddRange(m_pstCheckedRootForFile);
                m_ListRoot.AddRange(m_localCheckedRootForFile);

                if (m_PS != null)
                {
                    m_PS.Dispose();
                }

                // The dialog runs modally and is disposed once it returns.
                ExtractAttachments m_formDlgClass = new ExtractAttachments();
                m_formDlgClass.ShowDialog();
                m_formDlgClass.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
        #endregion
        #region "Task : Extract Email Address"
        /// <summary>
        /// Runs the same selection and license checks, then opens the email-address extraction
        /// dialog.
        /// </summary>
        private void buttonEmail_Click(object sender, EventArgs e)
        {
            try
            {
                // Clears the static ExtractEmailAddresses flag before this run.
                ExtractEmailAddresses.m_BoolFolderOpen = false;
                m_List = null;
                m_ListRoot = null;
                // Marks the email-address task in the shared m_Choosed field.
                m_Choosed = "Email";

                List<TreeNode> m_ListTempChecked = new List<TreeNode>();

                FindCheckedNodes(m_ListTempChecked, treeView1.Nodes);

                List<TreeNode> m_pstListRoot = new List<TreeNode>();
                List<TreeNode> m_Local = new List<TreeNode>();
                FindRootNodesForFile(m_pstListRoot, treeView1.Nodes);
                FindRootNodesForSize(m_Local, treeView1.Nodes);

                List<TreeNode> m_pstCheckedRootForFile = new List<TreeNode>();
                List<TreeNode> m_localCheckedRootForFile = new List<TreeNode>();

                // An empty selection ends the handler here, before the trial notice or any quota
                // work.
                if (m_ListTempChecked.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                if (CForLaunchUp.m_bFreeVersion)
                {
                    MessageBox.Show(this, "Trial version allows to extract email addresses from 25 items per folder. \nTo extract complete data, purchase the full license."
                        , "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                FindCheckedRootNodesFile(m_pstCheckedRootForFile, m_pstListRoot);
                FindCheckedRootNodesFile(m_localCheckedRootForFile, m_Local);

                long m_nFileSize = FindCheckedRootNodesSize(m_Local);
                int m_nCount = m_pstCheckedRootForFile.Count;

                // Quota enforcement is skipped for trial and expired states, so those users reach
                // the dialog after the notice.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        // Roots already in m_UsedFiles are subtracted from the count that must fit
                        // the remaining file allowance.
                        foreach (TreeNode trTemp in m_pstCheckedRootForFile)
                        {
                            FolderIdGetSet m_InFoTemp = (FolderIdGetSet)trTemp.Tag;
                            if (CForLaunchUp.m_UsedFiles.Contains(m_InFoTemp.RootID))
                            {
                                m_nCount--;
                            }
                        }
                    }
                    long m_nTotalSizeTemp = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;
                    // Either a shortage of files or a shortage of bytes is enough to stop the
                    // task.
                    if (m_nCount > CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count ||
                        (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize) < m_nFileSize)
                    {
                        if (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count == 0 ||
                        (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize == 0))
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        // For example, 1,073,741,824 remaining bytes is shown as 1,048,576 KB,
                        // 1024 MB and 1 GB.
                        long m_nAvilSize = (m_nTotalSizeTemp - CForLaunchUp.m_UsedSize) / 1024;
                        long m_nAvilSizeMB = m_nAvilSize / 1024;
                        long m_nAvilSizeGB = m_nAvilSizeMB / 1024;
                        if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count).ToString() + " files and [" +
                        m_nAvilSize.ToString() + "KB= " + m_nAvilSizeMB.ToString() + "MB= " + m_nAvilSizeGB.ToString() + "GB].\nNeed to buy the license for additional files.\nDo you want to buy?",
                            "JalraTia Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                        {
                            Process.Start("https://www.vendor-store.example/email-exporter/buy-online.html");
                        }
                        return;
                    }
                }

                // m_List takes the checked nodes, and m_ListRoot the checked file roots followed
                // by the checked local roots.
                m_List = m_ListTempChecked;
                m_ListRoot = new List<TreeNode>();
                m_ListRoot.AddRange(m_pstCheckedRootForFile);
                m_ListRoot.AddRange(m_localCheckedRootForFile);

                if (m_PS != null)
                {
                    m_PS.Dispose();
                }

                // Modal dialog that is disposed after it closes, as in the other two handlers.
                ExtractEmailAddresses m_formDlgClass = new ExtractEmailAddresses();
                m_formDlgClass.ShowDialog();
                m_formDlgClass.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure in this handler is reported in a stop-icon message box and the task
                // does not continue.
                MessageBox.Show(this, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
        #endregion

    }
}
