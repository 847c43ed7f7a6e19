/*
 * Exports mail into PST files through Aspose.Email, from an mbox file, a folder of .msg files, or
 * lists of EML or EMLX paths stored on a tree node. The two folder methods add one subfolder to a
 * store the caller already holds and, when splitting, swap the shared store m_PSDes for a new
 * file. The three TreeNode methods create, fill and close their own PST under a directory that
 * mirrors the node's path. Each loop applies the same stop flag, a 25-item limit for free or
 * expired licences, an optional date filter and, when splitting is on, a size check every ten
 * items. The .msg, EML and EMLX exports also add the bytes read by paid licences to a usage total
 * kept in the registry, and all errors are logged and shown on objTop rather than rethrown.
 */
namespace BelsaNor
{
    #region Using Directives
    using System;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using Microsoft.Win32;

    using Aspose.Email.Storage.Pst;
    using Aspose.Email.Storage.Mbox;
    using Aspose.Email;
    using Aspose.Email.Mapi;
    using System.Net.NetworkInformation;
    using System.Web;
    using System.Security.Cryptography;
    using System.Linq;
    #endregion

    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Copies the messages of the mbox file sDir into a new subfolder strFCreate under fRoot.
        /// The split check measures m_LastCreatedPST and, on a split, disposes m_PSDes, so the code
        /// assumes fRoot lives in m_PSDes and that m_LastCreatedPST is its file. After a split,
        /// fRoot is reassigned only locally, so the caller must read m_PSDes again afterwards. This
        /// method never disposes the store.
        /// </summary>
        public void ExportMBOXFolderToPST(string sDir, string strFCreate, FolderInfo fRoot, string strFileCreatedBackup)
        {
            try
            {
                // The label shows the target folder name, while the tooltip holds the full source
                // path. Every control update goes through Invoke so that the method can run off
                // the UI thread.
                labelMigratingFolder.Invoke((MethodInvoker)(() => { labelMigratingFolder.Text = strFCreate; }));
                labelMigratingFolder.Invoke((MethodInvoker)(() => { toolTip1.SetToolTip(labelMigratingFolder, sDir); }));
                FolderInfo iFolderInfo = null;
                iFolderInfo = fRoot.AddSubFolder(strFCreate, true);
                // IPF.Note marks the new folder as one that holds mail items.
                iFolderInfo.ChangeContainerClass("IPF.Note");

                MboxLoadOptions iMBoxLoadOption = new MboxLoadOptions();
                iMBoxLoadOption.LeaveOpen = false;
                iMBoxLoadOption.PreferredTextEncoding = System.Text.Encoding.Unicode;

                using (var reader = MboxStorageReader.CreateReader(sDir, false))
                {
                    // The count sets the progress maximum. An empty mbox skips the loop and leaves
                    // the new subfolder empty.
                    int iCount = reader.GetTotalItemsCount();
                    if (iCount > 0)
                    {
                        // ToList reads every message into memory before any is written, so memory
                        // use grows with the size of the mailbox.
                        List<MailMessage> messages = reader.EnumerateMessages().ToList();
                        int i = 0;
                        progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Maximum = iCount; }));
                        int iIncludeCount = 0;
                        foreach (var message in messages)
                        {
                            // && binds tighter than ||, so this reads m_bool || ((free || expired)
                            // && i >= 25). m_bool stops any run, and a free or expired licence
                            // stops after indexes 0 to 24, which is 25 messages.
                            if (m_bool || (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && i >= 25)
                                break;
                            // i is zero-based, and Invoke waits for the UI thread, so the lambda
                            // sees i before the increment below. For 40 messages the bar runs from
                            // 0 to 39 against a maximum of 40.
                            progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Value = i; }));
                            label1.Invoke((MethodInvoker)(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iCount.ToString(); }));

                            // When either date bound is on, funToFilterDate decides for each
                            // message. A rejected message is skipped but still counts toward i and
                            // toward the split counter.
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (funToFilterDate(message, "mail"))
                                    iFolderInfo.AddMessage(MapiMessage.FromMailMessage(message));
                            }
                            else
                            {
                                iFolderInfo.AddMessage(MapiMessage.FromMailMessage(message));
                            }
                            i++;
                            // Every ten loop items, whether or not they were added, the current
                            // PST file is measured with FileSize and compared with m_FileSplitAt.
                            if (m_BoolSplitPST)
                            {
                                iIncludeCount++;
                                if (iIncludeCount == 10)
                                {
                                    // The path comes from m_LastCreatedPST rather than a local
                                    // name because the store is the shared m_PSDes, whose file an
                                    // earlier call may already have replaced.
                                    FileInfo iFinfo = new FileInfo(m_LastCreatedPST);
                                    if (FileSize(iFinfo.Length) >= m_FileSplitAt)
                                    {
                                        // On a split the display name is kept and the full store
                                        // is closed. A new Unicode PST, at a path that
                                        // FunToReturnAcceptedPath derives from
                                        // strFileCreatedBackup, takes its place, and the folder is
                                        // recreated there so the remaining messages continue in
                                        // the new file.
                                        string l_SaveName = m_PSDes.Store.DisplayName;
                                        string l_PSDesgFileNamBackup = FunToReturnAcceptedPath(strFileCreatedBackup);
                                        m_PSDes.Dispose();
                                        m_PSDes = PersonalStorage.Create(l_PSDesgFileNamBackup, FileFormatVersion.Unicode);
                                        iFinfo = new FileInfo(l_PSDesgFileNamBackup);

                                        // Recording the new path keeps later size checks, here and
                                        // in the other exports, aimed at the file now being
                                        // written.
                                        m_LastCreatedPST = l_PSDesgFileNamBackup;
                                        m_PSDes.Store.ChangeDisplayName(l_SaveName);
                                        fRoot = m_PSDes.RootFolder;
                                        iFolderInfo = fRoot.AddSubFolder(strFCreate, "IPF.Note");
                                    }
                                    // The counter resets even when no split happened, so the next
                                    // check comes ten items later.
                                    iIncludeCount = 0;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends this folder's export. It is logged with the time, message and
                // stack trace, and shown in a modal box owned by objTop. The exception is not
                // rethrown, so the caller carries on.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke((MethodInvoker)(() => { System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

        /// <summary>
        /// Adds the .msg files found directly inside sDir to a new subfolder strFCreate under
        /// fRoot, splitting through m_PSDes and m_LastCreatedPST in the same way as the mbox folder
        /// export. For paid licences it also totals the bytes of the files it reads and saves the
        /// running usage total in the registry.
        /// </summary>
        public void ExportMSGFolderToPST(string sDir, string strFCreate, FolderInfo fRoot, string strFileCreatedBackup)
        {
            try
            {
                // Unlike the mbox export, the label shows the source directory here, not the
                // folder name.
                labelMigratingFolder.Invoke((MethodInvoker)(() => { labelMigratingFolder.Text = sDir; }));
                labelMigratingFolder.Invoke((MethodInvoker)(() => { toolTip1.SetToolTip(labelMigratingFolder, sDir); }));

                // The search covers only the top directory, with no recursion. Under Windows
                // pattern rules, a three-letter extension pattern such as *.msg also matches
                // longer extensions that begin with msg.
                string[] filesMBX = Directory.GetFiles(sDir, "*.msg");
                int iTotal = filesMBX.Length;

                FolderInfo iFolderInfo = null;
                // With m_BoolEmptyFolder set, a directory that has no .msg files and no
                // subdirectories gets no PST folder, and the method returns at once. A directory
                // that holds only subdirectories still gets a folder.
                if (m_BoolEmptyFolder)
                {
                    if (iTotal > 0 || Directory.GetDirectories(sDir).Length != 0)
                    {
                        iFolderInfo = fRoot.AddSubFolder(strFCreate, true);
                        iFolderInfo.ChangeContainerClass("IPF.Note");
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    iFolderInfo = fRoot.AddSubFolder(strFCreate, true);
                    iFolderInfo.ChangeContainerClass("IPF.Note");
                }
                string l_PSDesgFileNamBackup = strFileCreatedBackup;

                FileInfo iFinfo = null;
                int iIncludeCount = 0;

                // i starts at 1 here, unlike in the other loops, so it also serves as the item
                // number shown to the user.
                int i = 1;

                // Holds the total bytes of the .msg files processed. It is counted only for paid
                // licences and added to the registry total after the loop.
                long iFileSize = 0;

                progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Maximum = iTotal; }));
                foreach (string iFile in filesMBX)
                {
                    if (m_bool)
                        break;
                    // The free or expired limit breaks when i exceeds 25, which again allows 25
                    // files (i = 1 to 25).
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {
                        if (i > 25)
                            break;
                    }
                    else
                    {
                        // The size is taken before the file is loaded.
                        FileInfo iFInfo = new FileInfo(iFile);
                        iFileSize = iFileSize + (int)iFInfo.Length;
                    }
                    // The split check runs before the current file is loaded, so after a split the
                    // new store receives this file as its first item.
                    if (m_BoolSplitPST)
                    {
                        iIncludeCount++;
                        if (iIncludeCount == 10)
                        {
                            iFinfo = new FileInfo(m_LastCreatedPST);
                            if (FileSize(iFinfo.Length) >= m_FileSplitAt)
                            {
                                string l_SaveName = m_PSDes.Store.DisplayName;
                                l_PSDesgFileNamBackup = FunToReturnAcceptedPath(strFileCreatedBackup);
                                m_PSDes.Dispose();
                                m_PSDes = PersonalStorage.Create(l_PSDesgFileNamBackup, FileFormatVersion.Unicode);
                                iFinfo = new FileInfo(l_PSDesgFileNamBackup);

                                m_LastCreatedPST = l_PSDesgFileNamBackup;
                                m_PSDes.Store.ChangeDisplayName(l_SaveName);
                                fRoot = m_PSDes.RootFolder;
                                iFolderInfo = fRoot.AddSubFolder(strFCreate, true);
                                iFolderInfo.ChangeContainerClass("IPF.Note");
                            }
                            iIncludeCount = 0;
                        }
                    }

                    // Progress is 1-based here: with 8 files the bar runs from 1 to 8 against a
                    // maximum of 8.
                    progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Value = i; }));
                    label1.Invoke((MethodInvoker)(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));
                    // There is no per-file try here. If one .msg file fails to load, the outer
                    // catch takes over and the rest of the folder is abandoned.
                    MsgLoadOptions iLoadOpt = new MsgLoadOptions();
                    MailMessage msg = MailMessage.Load(iFile, iLoadOpt);

                    // Same date-filter rule as in the mbox loop: a rejected file is skipped but
                    // still counted.
                    if (m_BoolFilterFrom || m_BoolFilterTo)
                    {
                        if (funToFilterDate(msg, "mail"))
                            iFolderInfo.AddMessage(MapiMessage.FromMailMessage(msg));
                    }
                    else
                    {
                        iFolderInfo.AddMessage(MapiMessage.FromMailMessage(msg));
                    }
                    i++;
                }

                // After the loop, a paid run that read any bytes adds iFileSize to
                // CForLaunchUp.m_UsedSize. It then encrypts the new total with AesOperation, using
                // funToIV and funToAESKEY, and writes it as value v12 under one HKLM key and one
                // HKCU key.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && iFileSize > 0)
                {
                    // The HKLM key is tried first under SOFTWARE\Microsoft and then under the
                    // WOW6432Node view. Both keys are opened for writing.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                    if (key == null)
                        key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                    RegistryKey key2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                    // The stored value is the running total in m_UsedSize, not just the bytes from
                    // this folder.
                    CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iFileSize;
                    string l_StrLeftSize = CForLaunchUp.m_UsedSize.ToString();
                    if (l_StrLeftSize != "")
                    {
                        l_StrLeftSize = AesOperation.Encrypt(l_StrLeftSize, funToIV(), funToAESKEY());
                        key.SetValue("v12", l_StrLeftSize);
                        key2.SetValue("v12", l_StrLeftSize);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke((MethodInvoker)(() => { System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
        /// <summary>
        /// Builds a separate PST for one mbox file at path. The output directory mirrors the tree
        /// node's path under MainFormCustom.m_MainPath, the file is named after the node text, and
        /// the messages go into one subfolder named after the mbox file. This method owns its store
        /// in l_PSD and disposes it itself, and it never touches m_PSDes, though it does update
        /// m_LastCreatedPST on a split.
        /// </summary>
        public void ExportMboxToPST(TreeNode tr, string path)
        {
            PersonalStorage l_PSD = null;
            try
            {
                // Colons are removed from the node path only, and each segment is then trimmed and
                // rejoined. For example, m_MainPath "D:\Out" with node path "C:\Mail \Inbox"
                // splits into "D:", "Out", "C", "Mail ", "Inbox" and becomes
                // "D:\Out\C\Mail\Inbox".
                string[] iPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string l_sPath = "";
                foreach (string l_PathIncrement in iPath)
                {
                    // Leading segments that are empty or only whitespace trim to "", so they are
                    // dropped.
                    if (l_sPath.Equals(""))
                        l_sPath = l_PathIncrement.Trim();
                    else
                    {
                        l_sPath = l_sPath + @"\" + l_PathIncrement.Trim();
                    }
                }

                l_sPath = funToMakeDirAcceptable(l_sPath);
                // The directory is created if it is missing, so that PersonalStorage.Create has a
                // parent folder to write into.
                if (!Directory.Exists(l_sPath))
                {
                    Directory.CreateDirectory(l_sPath);
                }

                string l_PSDesgFileName = funToMakeDirAcceptable(l_sPath + @"\" + tr.Text + ".pst");

                // Paths longer than 260 characters get the \\?\ extended-length prefix, unless
                // they already contain it, so Windows accepts the long name.
                if (l_PSDesgFileName.Length > 260 && !l_PSDesgFileName.Contains(@"\\?\"))
                {
                    l_PSDesgFileName = @"\\?\" + l_PSDesgFileName;
                }

                // l_PSDesgFileNamBackup tracks the file currently being written, and it is what
                // the split check measures. l_PSDesgFileName stays the first file's name and is
                // the base handed to FunToReturnAcceptedPath on every split.
                string l_PSDesgFileNamBackup = l_PSDesgFileName;
                l_PSD = PersonalStorage.Create(l_PSDesgFileName, FileFormatVersion.Unicode);
                FileInfo iFinfo = null;
                // The node text becomes the store's display name, and it is reapplied to every
                // split file.
                l_PSD.Store.ChangeDisplayName(tr.Text);

                FolderInfo l_RootFolder = l_PSD.RootFolder;

                MboxLoadOptions iMBoxLoadOption = new MboxLoadOptions();
                iMBoxLoadOption.LeaveOpen = false;
                iMBoxLoadOption.PreferredTextEncoding = System.Text.Encoding.Unicode;

                // The label and tooltip both show the source mbox path.
                labelMigratingFolder.Invoke((MethodInvoker)(() => { labelMigratingFolder.Text = path; }));
                labelMigratingFolder.Invoke((MethodInvoker)(() => { toolTip1.SetToolTip(labelMigratingFolder, path); }));
                using (var reader = MboxStorageReader.CreateReader(path, false))
                {
                    int iCount = reader.GetTotalItemsCount();
                    if (iCount > 0)
                    {
                        List<MailMessage> messages = reader.EnumerateMessages().ToList();
                        int i = 0;
                        progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Maximum = iCount; }));
                        // The subfolder is added only when the mbox has items, so an empty mbox
                        // gives a PST with no subfolder.
                        FolderInfo l_FolderInfoNew = l_RootFolder.AddSubFolder(Path.GetFileNameWithoutExtension(path), "IPF.Note");
                        int l_iCountInc = 0;
                        foreach (var message in messages)
                        {
                            // Same precedence as in the folder export: a free or expired licence
                            // stops after 25 messages, and m_bool stops any run.
                            if (m_bool || (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && i >= 25)
                                break;
                            progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Value = i; }));
                            label1.Invoke((MethodInvoker)(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iCount.ToString(); }));
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (funToFilterDate(message, "mail"))
                                    l_FolderInfoNew.AddMessage(MapiMessage.FromMailMessage(message));
                            }
                            else
                            {
                                l_FolderInfoNew.AddMessage(MapiMessage.FromMailMessage(message));
                            }

                            i++;
                            if (m_BoolSplitPST)
                            {
                                l_iCountInc++;
                                if (l_iCountInc == 10)
                                {
                                    // The file is measured after every tenth processed message.
                                    // For example, after messages 10, 20 and so on, a split
                                    // happens only if FileSize of the current file has reached
                                    // m_FileSplitAt.
                                    iFinfo = new FileInfo(l_PSDesgFileNamBackup);
                                    if (FileSize(iFinfo.Length) >= m_FileSplitAt)
                                    {
                                        l_PSDesgFileNamBackup = FunToReturnAcceptedPath(l_PSDesgFileName);
                                        // The full store is disposed before the next one is
                                        // created, so each file is closed before writing moves on.
                                        l_PSD.Dispose();
                                        l_PSD = PersonalStorage.Create(l_PSDesgFileNamBackup, FileFormatVersion.Unicode);
                                        iFinfo = new FileInfo(l_PSDesgFileNamBackup);

                                        m_LastCreatedPST = l_PSDesgFileNamBackup;
                                        l_PSD.Store.ChangeDisplayName(tr.Text);
                                        l_RootFolder = l_PSD.RootFolder;
                                        // After a split, the folder again takes the mbox file's
                                        // name, as in the first file.
                                        l_FolderInfoNew = l_RootFolder.AddSubFolder(Path.GetFileNameWithoutExtension(path), "IPF.Note");
                                    }
                                    // The counter resets whether or not a split occurred.
                                    l_iCountInc = 0;
                                }
                            }
                        }
                    }
                    // Disposing inside the using block closes the PST after the reader finishes.
                    // When iCount is 0, the empty PST created above is still left on disk.
                    l_PSD.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The error is logged first. Then whichever store is current is disposed, so the
                // partial file is closed with everything written so far.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (l_PSD != null)
                {
                    l_PSD.Dispose();
                }
                objTop.Invoke((MethodInvoker)(() => { System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

        /// <summary>
        /// Creates a PST for a tree node whose Tag is a FolderIdGetSet, holding EML file paths in
        /// files and a source path in Path. It uses the same directory mirroring, naming and
        /// splitting as ExportMboxToPST. Each file is loaded inside its own try, so one unreadable
        /// file is reported and skipped instead of ending the export, and paid runs add the file
        /// sizes to the registry usage total.
        /// </summary>
        public void ExportEMLSearchToPST(TreeNode tr)
        {
            PersonalStorage l_PSD = null;
            try
            {
                // The cast throws if Tag holds any other type, and the outer catch reports this
                // before any directory or PST is created.
                FolderIdGetSet fd = (FolderIdGetSet)tr.Tag;
                string[] iPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string l_sPath = "";
                foreach (string l_PathIncrement in iPath)
                {
                    if (l_sPath.Equals(""))
                        l_sPath = l_PathIncrement.Trim();
                    else
                    {
                        l_sPath = l_sPath + @"\" + l_PathIncrement.Trim();
                    }
                }

                l_sPath = funToMakeDirAcceptable(l_sPath);
                if (!Directory.Exists(l_sPath))
                {
                    Directory.CreateDirectory(l_sPath);
                }

                string l_PSDesgFileName = funToMakeDirAcceptable(l_sPath + @"\" + tr.Text + ".pst");

                if (l_PSDesgFileName.Length > 260 && !l_PSDesgFileName.Contains(@"\\?\"))
                {
                    l_PSDesgFileName = @"\\?\" + l_PSDesgFileName;
                }

                string l_PSDesgFileNamBackup = l_PSDesgFileName;
                l_PSD = PersonalStorage.Create(l_PSDesgFileName, FileFormatVersion.Unicode);
                FileInfo iFinfo = null;
                l_PSD.Store.ChangeDisplayName(tr.Text);

                FolderInfo l_RootFolder = l_PSD.RootFolder;

                MboxLoadOptions iMBoxLoadOption = new MboxLoadOptions();
                iMBoxLoadOption.LeaveOpen = false;
                iMBoxLoadOption.PreferredTextEncoding = System.Text.Encoding.Unicode;

                // Here the label and tooltip show the node's full tree path.
                labelMigratingFolder.Invoke((MethodInvoker)(() => { labelMigratingFolder.Text = tr.FullPath; }));
                labelMigratingFolder.Invoke((MethodInvoker)(() => { toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath); }));
                string[] iFiles = fd.files;
                int iCount = iFiles.Length;
                // With no files, no subfolder is added and the usage total is left unchanged, but
                // an empty PST is still created and closed.
                if (iCount > 0)
                {
                    int i = 0;
                    progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Maximum = iCount; }));
                    // The subfolder is named after the last segment of fd.Path, without its
                    // extension.
                    FolderInfo l_FolderInfoNew = l_RootFolder.AddSubFolder(Path.GetFileNameWithoutExtension(fd.Path), "IPF.Note");
                    int l_iCountInc = 0;
                    long iFileSize = 0;
                    foreach (string iPathStr in iFiles)
                    {
                        if (m_bool)
                            break;
                        // Here i counts only files that loaded and were processed, because i++
                        // sits inside the try. A failed file therefore does not use up one of the
                        // 25 free slots.
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (i >= 25)
                                break;
                        }
                        else
                        {
                            // The size is added before loading, so a file that then fails to load
                            // still counts toward the usage total.
                            FileInfo iFInfo = new FileInfo(iPathStr);
                            iFileSize = iFileSize + (int)iFInfo.Length;
                        }
                        try
                        {
                            EmlLoadOptions iOption = new EmlLoadOptions();
                            // PreserveTnefAttachments is set only in this EML export, not in the
                            // EMLX one.
                            iOption.PreserveTnefAttachments = true;
                            MailMessage message = MailMessage.Load(iPathStr, iOption);
                            // Progress and the label are updated only after a successful load, so
                            // they show the count of processed files.
                            progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Value = i; }));
                            label1.Invoke((MethodInvoker)(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iCount.ToString(); }));
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (funToFilterDate(message, "mail"))
                                    l_FolderInfoNew.AddMessage(MapiMessage.FromMailMessage(message));
                            }
                            else
                            {
                                l_FolderInfoNew.AddMessage(MapiMessage.FromMailMessage(message));
                            }

                            i++;
                            // The split rule is the same as in ExportMboxToPST: a size check every
                            // ten processed files, measured on l_PSDesgFileNamBackup.
                            if (m_BoolSplitPST)
                            {
                                l_iCountInc++;
                                if (l_iCountInc == 10)
                                {
                                    iFinfo = new FileInfo(l_PSDesgFileNamBackup);
                                    if (FileSize(iFinfo.Length) >= m_FileSplitAt)
                                    {
                                        l_PSDesgFileNamBackup = FunToReturnAcceptedPath(l_PSDesgFileName);
                                        l_PSD.Dispose();
                                        l_PSD = PersonalStorage.Create(l_PSDesgFileNamBackup, FileFormatVersion.Unicode);
                                        iFinfo = new FileInfo(l_PSDesgFileNamBackup);

                                        m_LastCreatedPST = l_PSDesgFileNamBackup;
                                        l_PSD.Store.ChangeDisplayName(tr.Text);
                                        l_RootFolder = l_PSD.RootFolder;
                                        l_FolderInfoNew = l_RootFolder.AddSubFolder(Path.GetFileNameWithoutExtension(l_PSDesgFileName), "IPF.Note");
                                    }
                                    l_iCountInc = 0;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one file is logged and shown, and the loop moves on to
                            // the next path. The modal box blocks this thread until it is
                            // dismissed, because Invoke waits for it.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke((MethodInvoker)(() => { System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                    }

                    // The usage total is written once, after the loop, so it includes the sizes of
                    // files that failed to load.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && iFileSize > 0)
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (key == null)
                            key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        RegistryKey key2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iFileSize;
                        string l_StrLeftSize = CForLaunchUp.m_UsedSize.ToString();
                        if (l_StrLeftSize != "")
                        {
                            l_StrLeftSize = AesOperation.Encrypt(l_StrLeftSize, funToIV(), funToAESKEY());
                            key.SetValue("v12", l_StrLeftSize);
                            key2.SetValue("v12", l_StrLeftSize);
                        }
                    }
                }
                // In the normal path the store is closed here, after the registry update.
                l_PSD.Dispose();
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // A failure outside the per-file try closes the current store before the message
                // is shown.
                if (l_PSD != null)
                {
                    l_PSD.Dispose();
                }
                objTop.Invoke((MethodInvoker)(() => { System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

        /// <summary>
        /// Follows the same flow as ExportEMLSearchToPST, for a node whose FolderIdGetSet lists
        /// EMLX paths. In the shown code the only difference is that the loader uses default
        /// EmlLoadOptions, without PreserveTnefAttachments.
        /// </summary>
        public void ExportEMLXSearchToPST(TreeNode tr)
        {
            PersonalStorage l_PSD = null;
            try
            {
                // As in the EML export, a Tag of any other type throws here and is reported by the
                // outer catch.
                FolderIdGetSet fd = (FolderIdGetSet)tr.Tag;
                string[] iPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string l_sPath = "";
                foreach (string l_PathIncrement in iPath)
                {
                    if (l_sPath.Equals(""))
                        l_sPath = l_PathIncrement.Trim();
                    else
                    {
                        l_sPath = l_sPath + @"\" + l_PathIncrement.Trim();
                    }
                }

                l_sPath = funToMakeDirAcceptable(l_sPath);
                if (!Directory.Exists(l_sPath))
                {
                    Directory.CreateDirectory(l_sPath);
                }

                string l_PSDesgFileName = funToMakeDirAcceptable(l_sPath + @"\" + tr.Text + ".pst");

                if (l_PSDesgFileName.Length > 260 && !l_PSDesgFileName.Contains(@"\\?\"))
                {
                    l_PSDesgFileName = @"\\?\" + l_PSDesgFileName;
                }

                string l_PSDesgFileNamBackup = l_PSDesgFileName;
                l_PSD = PersonalStorage.Create(l_PSDesgFileName, FileFormatVersion.Unicode);
                FileInfo iFinfo = null;
                l_PSD.Store.ChangeDisplayName(tr.Text);

                FolderInfo l_RootFolder = l_PSD.RootFolder;

                MboxLoadOptions iMBoxLoadOption = new MboxLoadOptions();
                iMBoxLoadOption.LeaveOpen = false;
                iMBoxLoadOption.PreferredTextEncoding = System.Text.Encoding.Unicode;

                labelMigratingFolder.Invoke((MethodInvoker)(() => { labelMigratingFolder.Text = tr.FullPath; }));
                labelMigratingFolder.Invoke((MethodInvoker)(() => { toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath); }));
                string[] iFiles = fd.files;
                int iCount = iFiles.Length;
                if (iCount > 0)
                {
                    int i = 0;
                    progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Maximum = iCount; }));
                    FolderInfo l_FolderInfoNew = l_RootFolder.AddSubFolder(Path.GetFileNameWithoutExtension(fd.Path), "IPF.Note");
                    int l_iCountInc = 0;
                    long iFileSize = 0;
                    foreach (string iPathStr in iFiles)
                    {
                        // m_bool is checked before each file, so the export stops between files,
                        // never partway through one.
                        if (m_bool)
                            break;
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            // As in the EML export, only successfully processed files advance i,
                            // so 25 must load before the free limit stops the loop.
                            if (i >= 25)
                                break;
                        }
                        else
                        {
                            FileInfo iFInfo = new FileInfo(iPathStr);
                            iFileSize = iFileSize + (int)iFInfo.Length;
                        }
                        try
                        {
                            EmlLoadOptions iOption = new EmlLoadOptions();
                            // EMLX paths are read with EmlLoadOptions through MailMessage.Load,
                            // the same loader call the EML export uses.
                            MailMessage message = MailMessage.Load(iPathStr, iOption);
                            progressBar1.Invoke((MethodInvoker)(() => { progressBar1.Value = i; }));
                            label1.Invoke((MethodInvoker)(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iCount.ToString(); }));
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (funToFilterDate(message, "mail"))
                                    l_FolderInfoNew.AddMessage(MapiMessage.FromMailMessage(message));
                            }
                            else
                            {
                                l_FolderInfoNew.AddMessage(MapiMessage.FromMailMessage(message));
                            }

                            i++;
                            if (m_BoolSplitPST)
                            {
                                l_iCountInc++;
                                if (l_iCountInc == 10)
                                {
                                    iFinfo = new FileInfo(l_PSDesgFileNamBackup);
                                    if (FileSize(iFinfo.Length) >= m_FileSplitAt)
                                    {
                                        // Each split name is derived again from the first file's
                                        // name, l_PSDesgFileName, not from the previous split
                                        // file.
                                        l_PSDesgFileNamBackup = FunToReturnAcceptedPath(l_PSDesgFileName);
                                        l_PSD.Dispose();
                                        l_PSD = PersonalStorage.Create(l_PSDesgFileNamBackup, FileFormatVersion.Unicode);
                                        iFinfo = new FileInfo(l_PSDesgFileNamBackup);

                                        m_LastCreatedPST = l_PSDesgFileNamBackup;
                                        l_PSD.Store.ChangeDisplayName(tr.Text);
                                        l_RootFolder = l_PSD.RootFolder;
                                        l_FolderInfoNew = l_RootFolder.AddSubFolder(Path.GetFileNameWithoutExtension(l_PSDesgFileName), "IPF.Note");
                                    }
                                    l_iCountInc = 0;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed file is logged and shown, and the loop continues with the
                            // next path.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke((MethodInvoker)(() => { System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                    }

                    // As with the other exports, only paid runs that counted bytes update the
                    // encrypted v12 values in the registry.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && iFileSize > 0)
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (key == null)
                            key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        RegistryKey key2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iFileSize;
                        string l_StrLeftSize = CForLaunchUp.m_UsedSize.ToString();
                        if (l_StrLeftSize != "")
                        {
                            l_StrLeftSize = AesOperation.Encrypt(l_StrLeftSize, funToIV(), funToAESKEY());
                            key.SetValue("v12", l_StrLeftSize);
                            key2.SetValue("v12", l_StrLeftSize);
                        }
                    }
                }
                // The store is closed on normal completion, including when no files were listed.
                l_PSD.Dispose();
            }
            catch (Exception ex)
            {
                // Any outer failure is logged, the current store is closed, and the error is shown
                // without being rethrown.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (l_PSD != null)
                {
                    l_PSD.Dispose();
                }
                objTop.Invoke((MethodInvoker)(() => { System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
    }
}
