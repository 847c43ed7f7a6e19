using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class Export_Operation
    {
        /// <summary>
        /// Exports the .emlx files of sDir into one MBOX named after sDir under dDir, then recurses
        /// into subfolders when asked. Progress controls are updated through Invoke, so this can
        /// run off the UI thread.
        /// </summary>
        public void ExportRecurseEMLXFolderToMBOX(string dDir, string sDir, bool recursive)
        {
            // Declared outside the try so the catch can close a partly written MBOX.
            Aspose.Email.Storage.Mbox.MboxrdStorageWriter mbWriter = null;
            try
            {
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = (sDir);
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, (sDir));
                }));
                string strDestinationPath = "";
                string strmPath = "*.emlx";
                string[] strFileArr = Directory.GetFiles(sDir, strmPath);
                int iTotal = strFileArr.Length;
                strDestinationPath = strToCreateDirectory(dDir, iTotal);

                // A folder with no files creates no MBOX, but its subfolders are still visited
                // below.
                if (iTotal > 0)
                {
                    int i = 1; long fileLength = 0;
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Maximum = iTotal;
                    }));
                
                    mbWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(FunToReturnAcceptedPath(strDestinationPath + "\\" + System.IO.Path.GetFileNameWithoutExtension(sDir) + ".mbox"), false);

                    foreach (string strFile in strFileArr)
                    {
                        // m_bool is the stop flag. Breaking here still disposes the writer, so
                        // messages already written stay in the file.
                        if (m_bool)
                            break;

                        // Free or expired runs stop once i passes 25, so at most 25 files per
                        // folder are exported. They also skip the size count, so the registry
                        // total only grows in full runs.
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (i > 25)
                                break;
                        }
                        else
                        {
                            // The size is added before the message is loaded or date-filtered, so
                            // files the filter drops still count toward the total. If a later file
                            // fails to load, the catch skips the registry update for the whole
                            // folder.
                            System.IO.FileInfo objFileInfo = new System.IO.FileInfo(strFile);
                            fileLength = fileLength + (int)objFileInfo.Length;
                        }
                        // Control.Invoke is synchronous, so the closure reads i before the i++
                        // below changes it.
                        progressBar1.Invoke(new Action(() =>
                        {
                            progressBar1.Value = i;
                        }));
                        label1.Invoke(new Action(() =>
                        {
                            label1.Text = ("Exporting item No.- " + i.ToString() + " of " + iTotal.ToString());
                        }));

                        Aspose.Email.EmlxLoadOptions mylo = new Aspose.Email.EmlxLoadOptions();
                        mylo.PreserveEmbeddedMessageFormat = true;
                        Aspose.Email.MailMessage mm = Aspose.Email.MailMessage.Load(strFile, mylo);
                        if (m_BoolFilterFrom || m_BoolFilterTo)
                        {
                            if (funToFilterDate(mm, "mail"))
                                mbWriter.WriteMessage(mm);

                        }
                        else
                        {
                            mbWriter.WriteMessage(mm);
                        }
                        i++;
                    }
                    // Here the writer is closed before the size bookkeeping, so a registry failure
                    // does not leave it open.
                    if (mbWriter != null)
                        mbWriter.Dispose();

                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {
                    }
                    else if (fileLength > 0)
                    {
                        // The key is tried in the native registry view first, then under
                        // WOW6432Node, which is where a 32-bit view keeps it.
                        Microsoft.Win32.RegistryKey myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (myKey == null)
                        {
                            myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        }

                        Microsoft.Win32.RegistryKey myKey1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);

                        // m_UsedSize is a running total across folders and runs, written once for
                        // each folder with files. For example, a stored 1000 plus two files of 300
                        // and 200 bytes gives 1500.
                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + fileLength;
                        string sa = CForLaunchUp.m_UsedSize.ToString();
                        if (sa != "")
                        {
                            // The same encrypted value goes to both the machine-wide and the
                            // per-user key.
                            sa = AesOperation.Encrypt(sa, funToIV(), funToAESKEY());
                            myKey.SetValue("v12", sa);
                            myKey1.SetValue("v12", sa);
                        }
                    }
                }
                // Subfolders are handled after this folder's own files. Each call has its own
                // catch, so a failing child folder does not stop its siblings.
                if (recursive)
                {
                    string[] directoryNames = Directory.GetDirectories(sDir);
                    foreach (string s1 in directoryNames)
                    {
                        if (m_bool)
                            break;
                        // The last path segment names the destination subfolder, so the output
                        // mirrors the source tree. For example, source ...\A\B maps to dDir\B.
                        string[] arr = s1.Split('\\');
                        string outlookFolderName = arr[arr.Length - 1];

                        ExportRecurseEMLXFolderToMBOX(dDir + "\\" + outlookFolderName, s1, recursive);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(System.DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                if (mbWriter != null)
                    mbWriter.Dispose();
                objTop.Invoke(new Action(() => {
                    MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }

        /// <summary>
        /// Same flow as the EMLX export, but for .eml files, and TNEF attachments are kept on load.
        /// </summary>
        public void ExportRecurseEMLFolderToMBOX(string dDir, string sDir, bool recursive)
        {
            Aspose.Email.Storage.Mbox.MboxrdStorageWriter mbWriter = null;
            try
            {
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = (sDir);
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, (sDir));
                }));
                string strDestinationPath = "";
                string strmPath = "*.eml";
                // On Windows a "*.eml" pattern also returns files whose extension only starts with
                // ".eml", such as ".emlx", so this filter keeps exact ".eml" matches, in any
                // letter case.
                string[] strFileArr = Directory.GetFiles(sDir, strmPath).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)).ToArray();
                int iTotal = strFileArr.Length;
                strDestinationPath = strToCreateDirectory(dDir,iTotal);

                if (iTotal>0)
                {
                    int i = 1;
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Maximum = iTotal;
                    }));
                    
                    mbWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(FunToReturnAcceptedPath(strDestinationPath + "\\" + System.IO.Path.GetFileNameWithoutExtension(sDir) + ".mbox"), false);
                    long fileLength = 0;

                    foreach (string strFile in strFileArr)
                    {
                        if (m_bool)
                            break;

                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (i > 25)
                                break;
                        }
                        else
                        {
                            // As in the EMLX export, the size is counted before load and
                            // filtering, and only in full runs.
                            System.IO.FileInfo objFileInfo = new System.IO.FileInfo(strFile);
                            fileLength = fileLength + (int)objFileInfo.Length;
                        }

                        progressBar1.Invoke(new Action(() =>
                        {
                            progressBar1.Value = i;
                        }));
                        label1.Invoke(new Action(() =>
                        {
                            label1.Text = ("Exporting item No.- " + i.ToString() + " of " + iTotal.ToString());
                        }));

                        Aspose.Email.EmlLoadOptions mylo = new Aspose.Email.EmlLoadOptions();
                        mylo.PreserveTnefAttachments = true;
                        mylo.PreserveEmbeddedMessageFormat = true;
                        Aspose.Email.MailMessage mm = Aspose.Email.MailMessage.Load(strFile, mylo);
                        if (m_BoolFilterFrom || m_BoolFilterTo)
                        {
                            if (funToFilterDate(mm, "mail"))
                                mbWriter.WriteMessage(mm);

                        }
                        else
                        {
                            mbWriter.WriteMessage(mm);
                        }
                        i++;
                    }

                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {
                        
                    }
                    else if (fileLength > 0)
                    {
                        Microsoft.Win32.RegistryKey myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (myKey == null)
                        {
                            myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        }

                        Microsoft.Win32.RegistryKey myKey1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);

                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + fileLength;
                        string sa = CForLaunchUp.m_UsedSize.ToString();
                        if (sa != "")
                        {
                            sa = AesOperation.Encrypt(sa, funToIV(), funToAESKEY());
                            myKey.SetValue("v12", sa);
                            myKey1.SetValue("v12", sa);
                        }
                    }

                    // This writer is closed only after the registry write. If that write throws,
                    // the catch disposes it instead.
                    if (mbWriter != null)
                        mbWriter.Dispose();
                }
                if (recursive)
                {
                    string[] directoryNames = Directory.GetDirectories(sDir);
                    foreach (string s1 in directoryNames)
                    {
                        if (m_bool)
                            break;
                        string[] arr = s1.Split('\\');
                        string outlookFolderName = arr[arr.Length - 1];

                        ExportRecurseEMLFolderToMBOX(dDir + "\\" + outlookFolderName, s1, recursive);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(System.DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                if (mbWriter != null)
                    mbWriter.Dispose();
                objTop.Invoke(new Action(() => {
                    MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }

        /// <summary>
        /// Builds the destination from m_MainPath plus the tree node's path, with colons dropped
        /// and each segment trimmed. For example, m_MainPath D:\Out and FullPath "C:\Mail\ Inbox"
        /// give D:\Out\C\Mail\Inbox.
        /// </summary>
        public void ExportRecursiveMSGFolderToMBOX(TreeNode tr, string path, bool recursive)
        {
            try
            {
                string[] arr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strDirTarget = "";
                foreach (string flag in arr)
                {
                    if (strDirTarget.Equals(""))
                    {
                        strDirTarget = flag.Trim();
                    }
                    else
                    {
                        strDirTarget = strDirTarget + "\\" + flag.Trim();
                    }
                }
                strDirTarget = funToMakeDirAcceptable(strDirTarget);


                ExportRecurseMSGFolderToMBOX(strDirTarget, path, recursive);
            }
            catch (Exception e)
            {
                WriteLog(System.DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => {
                    MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }
        
        /// <summary>
        /// Same flow as the EMLX export, but for .msg files, loaded with default MsgLoadOptions.
        /// </summary>
        public void ExportRecurseMSGFolderToMBOX(string dDir, string sDir, bool recursive)
        {
            Aspose.Email.Storage.Mbox.MboxrdStorageWriter mbWriter = null;
            try
            {
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = (sDir);
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, (sDir));
                }));
                string strDestinationPath = "";
                string strmPath = "*.msg";
                string[] strFileArr = Directory.GetFiles(sDir, strmPath);
                int iTotal = strFileArr.Length;
                strDestinationPath = strToCreateDirectory(dDir,iTotal);

                if (iTotal>0)
                {
                    int i = 1;long fileLength = 0;
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Maximum = iTotal;
                    }));
                    
                    mbWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(FunToReturnAcceptedPath(strDestinationPath + "\\" + System.IO.Path.GetFileNameWithoutExtension(sDir) + ".mbox"), false);
                    foreach (string strFile in strFileArr)
                    {
                        if (m_bool)
                            break;

                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (i > 25)
                                break;
                        }
                        else
                        {
                            // Counted before load and filtering, so a file that fails to load also
                            // skips this folder's registry update.
                            System.IO.FileInfo objFileInfo = new System.IO.FileInfo(strFile);
                            fileLength = fileLength + (int)objFileInfo.Length;
                        }

                        progressBar1.Invoke(new Action(() =>
                        {
                            progressBar1.Value = i;
                        }));
                        label1.Invoke(new Action(() =>
                        {
                            label1.Text = ("Exporting item No.- " + i.ToString() + " of " + iTotal.ToString());
                        }));

                        Aspose.Email.MsgLoadOptions mylo = new Aspose.Email.MsgLoadOptions();
                        Aspose.Email.MailMessage mm = Aspose.Email.MailMessage.Load(strFile, mylo);
                        if (m_BoolFilterFrom || m_BoolFilterTo)
                        {
                            if (funToFilterDate(mm, "mail"))
                                mbWriter.WriteMessage(mm);

                        }
                        else
                        {
                            mbWriter.WriteMessage(mm);
                        }
                        i++;
                    }
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {

                    }
                    else if (fileLength > 0)
                    {
                        Microsoft.Win32.RegistryKey myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (myKey == null)
                        {
                            myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        }

                        Microsoft.Win32.RegistryKey myKey1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);

                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + fileLength;
                        string sa = CForLaunchUp.m_UsedSize.ToString();
                        if (sa != "")
                        {
                            sa = AesOperation.Encrypt(sa, funToIV(), funToAESKEY());
                            myKey.SetValue("v12", sa);
                            myKey1.SetValue("v12", sa);
                        }
                    }

                    if (mbWriter != null)
                        mbWriter.Dispose();
                }
                if (recursive)
                {
                    string[] directoryNames = Directory.GetDirectories(sDir);
                    foreach (string s1 in directoryNames)
                    {
                        if (m_bool)
                            break;

                        string[] arr = s1.Split('\\');
                        string outlookFolderName = arr[arr.Length - 1];

                        ExportRecurseMSGFolderToMBOX(dDir + "\\" + outlookFolderName, s1, recursive);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(System.DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                if (mbWriter != null)
                    mbWriter.Dispose();
                objTop.Invoke(new Action(() => {
                    MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }

        /// <summary>
        /// Copies one MBOX file, taken from the node's FolderIdGetSet tag, into a new MBOX in a
        /// fresh folder under m_MainPath.
        /// </summary>
        public void ExportMboxToMBOX(TreeNode tr)
        {
            Aspose.Email.Storage.Mbox.MboxrdStorageWriter mbWriter = null;
            try
            {
                // Tag must hold a FolderIdGetSet. Any other value throws here, and the catch
                // reports it.
                FolderIdGetSet objGS = (FolderIdGetSet)tr.Tag;
                string[] arr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strDirTarget = "";
                foreach (string flag in arr)
                {
                    if (strDirTarget.Equals(""))
                    {
                        strDirTarget = flag.Trim();
                    }
                    else
                    {
                        strDirTarget = strDirTarget + "\\" + flag.Trim();
                    }
                }
                strDirTarget = funToMakeDirAcceptable(strDirTarget);

                if (!(Directory.Exists(strDirTarget)))
                {
                    Directory.CreateDirectory(strDirTarget);
                }
                else
                {
                    string dirName = strDirTarget;
                    int i = 0;
                    // Picks an unused folder name by adding "(0)", "(1)" and so on to the name.
                    // For example, if Box and Box(0) exist, the export goes to Box(1).
                    while (Directory.Exists(strDirTarget))
                    {
                        strDirTarget = dirName + "(" + i + ")";
                        i++;
                    }
                    Directory.CreateDirectory(strDirTarget);
                }

                string mboxFileName = tr.Text; ;
                // These characters are removed so the node text can serve as a file name.
                if (mboxFileName.Contains(":") || mboxFileName.Contains("/") || mboxFileName.Contains("?") || mboxFileName.Contains("*") || mboxFileName.Contains("<") || mboxFileName.Contains(">") || mboxFileName.Contains("|"))
                {
                    mboxFileName = mboxFileName.Replace("?", "");
                    mboxFileName = mboxFileName.Replace("/", "");
                    mboxFileName = mboxFileName.Replace("*", "");
                    mboxFileName = mboxFileName.Replace("<", "");
                    mboxFileName = mboxFileName.Replace(">", "");
                    mboxFileName = mboxFileName.Replace("|", "");
                    mboxFileName = mboxFileName.Replace(":", "");
                }

                mbWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(strDirTarget + "\\" + mboxFileName + ".mbox", false);

                Aspose.Email.Storage.Mbox.MboxLoadOptions mb = new Aspose.Email.Storage.Mbox.MboxLoadOptions
                {
                    LeaveOpen = false,
                    PreferredTextEncoding = System.Text.Encoding.Unicode
                };

                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = (tr.FullPath);
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                }));
                using (Aspose.Email.Storage.Mbox.MboxStorageReader reader = Aspose.Email.Storage.Mbox.MboxStorageReader.CreateReader(objGS.Path, false))
                {
                    int iCount = reader.GetTotalItemsCount();
                    if (iCount > 0)
                    {
                        // The whole mailbox is read into memory before writing, so memory grows
                        // with its size.
                        List<Aspose.Email.MailMessage> listI = reader.EnumerateMessages().ToList();
                        int i = 1;
                        progressBar1.Invoke(new Action(() =>
                        {
                            progressBar1.Maximum = iCount;
                        }));
                        foreach (Aspose.Email.MailMessage mmMailMessage in listI)
                        {
                            if (m_bool)
                                break;

                            // The same 25-message limit as the folder exports applies.
                            if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && i > 25)
                                break;
                            progressBar1.Invoke(new Action(() =>
                            {
                                progressBar1.Value = i;
                            }));
                            label1.Invoke(new Action(() =>
                            {
                                label1.Text = ("Exporting item No.- " + i.ToString() + " of " + iCount.ToString());
                            }));
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (funToFilterDate(mmMailMessage, "mail"))
                                    mbWriter.WriteMessage(mmMailMessage);

                            }
                            else
                            {
                                mbWriter.WriteMessage(mmMailMessage);
                            }
                            i++;
                        }
                    }
                }
                // Runs after the reader's using block has closed the source.
                mbWriter.Dispose();
            }
            catch (Exception e)
            {
                WriteLog(System.DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                if (mbWriter != null)
                    mbWriter.Dispose();
                objTop.Invoke(new Action(() => {
                    MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }
        /// <summary>
        /// Creates a Unicode PST named after the node and fills it from the OLM file at path,
        /// starting either at the whole store or at the folder the node points to.
        /// </summary>
        public void ExportRecursiveOlmToPST(TreeNode tr, string path, bool recursive)
        {
            Aspose.Email.Storage.Pst.PersonalStorage m_OPST = null;
            try
            {
                string[] arr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strDirTarget = "";
                foreach (string flag in arr)
                {
                    if (strDirTarget.Equals(""))
                    {
                        strDirTarget = flag.Trim();
                    }
                    else
                    {
                        strDirTarget = strDirTarget + "\\" + flag.Trim();
                    }
                }
                strDirTarget = funToMakeDirAcceptable(strDirTarget);

                if (!(Directory.Exists(strDirTarget)))
                {
                    Directory.CreateDirectory(strDirTarget);
                }
                string strDirTarget1 = funToMakeDirAcceptable(strDirTarget + "\\" + tr.Text + ".pst");
                // Paths longer than 260 characters get the \\?\ prefix so the Windows API accepts
                // them beyond MAX_PATH. It is added only once.
                if (strDirTarget1.Length > 260 && !strDirTarget1.Contains(@"\\?\"))
                {
                    strDirTarget1 =@"\\?\" + strDirTarget1;
                } 
                m_OPST = Aspose.Email.Storage.Pst.PersonalStorage.Create(strDirTarget1, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);

                Aspose.Email.Storage.Pst.FolderInfo created_f = m_OPST.RootFolder;

                // m_OLM is a field because ExportRecurseOlmToPST reads it to extract messages. It
                // must be open before that call and stay open until the call returns.
                m_OLM = Aspose.Email.Storage.Olm.OlmStorage.FromFile(path);
                // The root node has no parent and exports every top-level OLM folder. Any other
                // node is found by walking its tree path, using GetFolder for the first segment
                // and GetSubFolder for each later one.
                if (tr.Parent == null)
                {
                    foreach (Aspose.Email.Storage.Olm.OlmFolder m_OLMSub in m_OLM.GetFolders())
                    {
                        if (m_bool)
                            break;
                        ExportRecurseOlmToPST(m_OLMSub, ref created_f, recursive, tr.FullPath);
                    }
                }
                else
                {
                    Aspose.Email.Storage.Olm.OlmFolder m_OLMSub = null;
                    foreach (string s in tr.FullPath.Substring(0, tr.FullPath.Length).Split('\\'))
                    {
                        if (m_OLMSub == null)
                            m_OLMSub = m_OLM.GetFolder(s, true);
                        else
                            m_OLMSub = m_OLMSub.GetSubFolder(s, true);

                    }
                    ExportRecurseOlmToPST(m_OLMSub, ref created_f, recursive, tr.FullPath);
                }
                m_OPST.Dispose();
                // The field is cleared after a normal finish. The catch disposes it only if an
                // error stopped the export first.
                m_OLM.Dispose(); m_OLM = null;
            }
            catch (Exception e)
            {
                WriteLog(System.DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                if (m_OPST != null)
                {
                    m_OPST.Dispose();
                }
                if (m_OLM != null)
                {
                    m_OLM.Dispose();
                }
                objTop.Invoke(new Action(() => {
                    MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }

        /// <summary>
        /// Adds fI as a subfolder of created_f and copies its messages into it, then recurses into
        /// its subfolders when recursive is true. strView is only the path shown in the UI.
        /// </summary>
        public void ExportRecurseOlmToPST(Aspose.Email.Storage.Olm.OlmFolder fI, ref Aspose.Email.Storage.Pst.FolderInfo created_f, bool recursive, string strView)
        {
            try
            {
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = (strView);
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, (strView));
                }));
                progressBar1.Invoke(new Action(() =>
                {
                    progressBar1.Value = 0;
                }));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() =>
                {
                    progressBar1.Maximum = 0;
                }));

                List<Aspose.Email.Storage.Olm.OlmMessageInfo> objlistOfmessageInfo = null;

                if (fI.MessageCount > 0)
                {
                    // Free or expired runs read only the first 10 messages of each OLM folder.
                    // Folders with 10 or fewer messages are read whole either way.
                    if (fI.MessageCount > 10)
                    {
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            objlistOfmessageInfo = fI.EnumerateMessages(0, 10).ToList();
                        }
                        else
                        {
                            objlistOfmessageInfo = fI.EnumerateMessages().ToList();
                        }
                    }
                    else
                    {
                        objlistOfmessageInfo = fI.EnumerateMessages().ToList();
                    }
                }
                int iTotal = 0;
                if (objlistOfmessageInfo == null || objlistOfmessageInfo.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = objlistOfmessageInfo.Count;
                }

                Aspose.Email.Storage.Pst.FolderInfo strTemp = null;
                // When m_BoolEmptyFolder is set, a folder with no messages to export and no
                // subfolders is skipped before any PST folder is made. iTotal already reflects the
                // 10-message limit.
                if (m_BoolEmptyFolder)
                {
                    if (iTotal > 0 || fI.SubFolders.Count > 0)
                        strTemp = created_f.AddSubFolder(fI.Name, "IPF.Note");
                    else
                        return;
                }
                else
                {
                    strTemp = created_f.AddSubFolder(fI.Name, "IPF.Note");
                }

                progressBar1.Invoke(new Action(() =>
                {
                    progressBar1.Maximum = iTotal;
                }));


                // Messages are walked in batches of 1000 whose index ranges cover 0 to iTotal-1
                // exactly once. For example, 2500 gives i1 = 2, iMod = 500 and iCount = 3, so the
                // ranges are [0,1000), [1000,2000) and [2000,2500). Exactly 2000 gives iCount = 2,
                // and the last batch is a full 1000.
                int i1 = iTotal / 1000;
                int iMod = iTotal % 1000;

                int i = 0, iCount = 0;
                // With fewer than 1000 messages there is a single batch. With zero messages this
                // still sets iCount to 1, but the iTotal > 0 check below skips the loop.
                if (i1 == 0)
                    iCount = 1;
                else
                {
                    if (iMod != 0)
                        iCount = i1 + 1;
                    else
                        iCount = i1;
                }

                if (iTotal > 0)
                {
                    for (; i < iCount; i++)
                    {
                        if (m_bool)
                            break;
                        int x = 0, y = 0;
                        if (iCount - 1 == i)
                        {
                            if (iMod != 0)
                            {
                                x = i * 1000;
                                y = x + iMod;
                            }
                            else
                            {
                                x = i * 1000;
                                y = x + 1000;
                            }
                        }
                        else
                        {
                            x = i * 1000;
                            y = x + 1000;
                        }

                        for (int i2 = x; i2 < y; i2++)
                        {
                            if (m_bool)
                                break;

                            progressBar1.Invoke(new Action(() =>
                            {
                                // i2 is zero-based, so the label reads 0 of N for the first
                                // message and N-1 of N for the last.
                                progressBar1.Value = i2;
                            }));
                            label1.Invoke(new Action(() =>
                            {
                                label1.Text = ("Exporting item No.- " + i2.ToString() + " of " + iTotal.ToString());
                            }));
                            Aspose.Email.Storage.Olm.OlmMessageInfo mI = objlistOfmessageInfo[i2];
                            // Extraction runs outside the inner try. A failure here reaches the
                            // outer catch and ends this folder and its subfolders, while a failure
                            // in AddMessage skips only this message.
                            Aspose.Email.Mapi.MapiMessage mapiMessage = m_OLM.ExtractMapiMessage(mI);
                            try
                            {
                                if (m_BoolFilterFrom || m_BoolFilterTo)
                                {
                                    if (funToFilterDate(mapiMessage, "mapi"))
                                        strTemp.AddMessage(mapiMessage);
                                }
                                else
                                {
                                    strTemp.AddMessage(mapiMessage);
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                // Errors with this exact message text are logged without a dialog.
                                // The check compares text, so a different or localized message
                                // will still show a dialog.
                                if (ex.Message != "Unable to read beyond the end of the stream.")
                                {
                                    objTop.Invoke(new Action(() => {
                                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }));
                                }
                            }
                        }
                    }
                }

                // Children are added under strTemp, the PST folder just made for fI, so the PST
                // keeps the OLM hierarchy.
                if (recursive && fI.SubFolders.Count > 0)
                {
                    foreach (Aspose.Email.Storage.Olm.OlmFolder m_OLM1 in fI.SubFolders)
                    {
                        if (m_bool)
                            break;
                        ExportRecurseOlmToPST(m_OLM1, ref strTemp, recursive, strView + "\\" + m_OLM1.Name);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(System.DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                if (e.Message != "Unable to read beyond the end of the stream.")
                {
                    objTop.Invoke(new Action(() => {
                        MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }
            }
        }
    }
}
