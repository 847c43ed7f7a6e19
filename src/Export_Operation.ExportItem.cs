/*
 * Exports every checked source folder to the output format named in MainFormCustom.m_Choosed,
 * while all progress bar, label and message box updates go through Invoke so the work can run away
 * from the UI thread. When "PST" is chosen, each checked root becomes a new PST built with Aspose
 * PersonalStorage and filled by helper exporters, with optional size-based splitting. Any other
 * choice sends each listed node either to a recursive exporter or through the flat code here,
 * which writes one file per message. The fields m_PS and m_PSDes hold the open source and
 * destination stores between steps, and m_bool stops every loop once it is set.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using Redemption;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace BelsaNor
{
    public partial class Export_Operation : System.Windows.Forms.Form
    {       
        #region=========EXPORT DATA=========
        /// <summary>
        /// Runs the whole export in a single pass over the root nodes and returns nothing. It
        /// reports the outcome only through label1, button1, the progress bar, WriteLog and message
        /// boxes, so a caller learns whether the run finished, stopped or failed by reading the
        /// form rather than a return value.
        /// </summary>
        public void ExportItem()
        {
            // The outer try covers the entire run. Any exception that no inner handler catches
            // ends the export at once: it is logged, both store fields are disposed and the
            // message is shown, and the "Export Completed." or aborted status at the end is never
            // set.
            try
            {
                // Invoke runs the lambda on the thread that owns the control and blocks until it
                // has finished. That is what allows this method to change the form while it runs
                // on another thread, and every later UI change in the method uses the same
                // pattern.
                progressBar1.Invoke(new Action(() => { progressBar1.Minimum = 0; }));
                // m_bool is the stop flag that every loop in this method checks. Clearing it first
                // means a stop left over from an earlier run cannot end this run before it starts.
                m_bool = false;
                // Scratch variable reused for each encrypted entry in the used-file bookkeeping
                // blocks further down. It is declared once for the whole method rather than inside
                // each block.
                string encryptedPath = "";
                // Each top-level node in MainFormCustom.m_ListRoot is one source. Its Tag holds a
                // FolderIdGetSet whose Type, Path, Id, StoreId and RootID decide which branch
                // below handles it and where its data is read from.
                foreach (TreeNode nodes in MainFormCustom.m_ListRoot)
                {
                    // This check runs once per root. A stop requested partway through a root is
                    // handled by the inner loops, and this break then skips every remaining root.
                    if (m_bool)
                    {
                        break;
                    }
                    // folderObj always describes the root node, even later when a child node e is
                    // the one being exported. The flat PST branch relies on this to open the
                    // root's file, and the Outlook PST branch takes the store id from it.
                    FolderIdGetSet folderObj = (FolderIdGetSet)nodes.Tag;
                    // The used-file bookkeeping runs only when neither the free flag nor the
                    // expired flag is set. Free and expired runs skip it entirely and are instead
                    // capped at 25 items per folder in the flat branches.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        // At this point only the store types "Outlook" and "OST/PST" are recorded.
                        // MBOX sources are recorded inside their own branches, which are reached
                        // whatever output format is chosen.
                        if (folderObj.Type.Equals("Outlook") || folderObj.Type.Equals("OST/PST"))
                        {
                            // m_UsedFiles is kept as a list of root IDs with a Contains test
                            // before each Add. That keeps each source to a single entry, even when
                            // it is exported several times in one session.
                            if (!CForLaunchUp.m_UsedFiles.Contains(folderObj.RootID))
                            {
                                // The HKLM key is opened writable under the native path first. If
                                // OpenSubKey returns null because that key is missing, the same
                                // key name is tried under WOW6432Node.
                                RegistryKey hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                if (hklm32 == null)
                                    hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                // The HKCU key is opened writable at a single path, with no
                                // fallback path if it is missing.
                                RegistryKey hkcu32 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                // The root ID is added before the loop below runs, so the joined
                                // string already contains this new source along with every earlier
                                // one.
                                CForLaunchUp.m_UsedFiles.Add(folderObj.RootID);

                                string encryptedPathString = "";
                                // Each entry is encrypted on its own with the IV from funToIV and
                                // the key from funToAESKEY, and the results are joined with "_".
                                // For entries A and B the string becomes Enc(A)_Enc(B); a single
                                // entry gives just Enc(A), with no separator.
                                foreach (string path in CForLaunchUp.m_UsedFiles)
                                {
                                    encryptedPath = path;
                                    encryptedPath = AesOperation.Encrypt(encryptedPath, funToIV(), funToAESKEY());
                                    if (encryptedPathString == "")
                                        encryptedPathString = encryptedPath;
                                    else
                                        encryptedPathString = encryptedPathString + "_" + encryptedPath;                                    
                                }
                                // The whole joined string is then encrypted again, giving two
                                // layers. Reading it back would take decrypting the outer layer,
                                // splitting on "_" and decrypting each part.
                                encryptedPathString = AesOperation.Encrypt(encryptedPathString, funToIV(), funToAESKEY());
                            }
                        }
                    }
                    // m_Choosed is compared as an exact, case-sensitive string. "PST" selects this
                    // branch, and every other output value falls through to the else branch that
                    // starts further down.
                    if (MainFormCustom.m_Choosed == "PST")
                    {
                        // nodeList collects the folders whose contents go into this root's PST.
                        // For file-type roots that hand the whole node to a helper, the list is
                        // built but not read.
                        List<TreeNode> nodeList = new List<TreeNode>();
                        // StateImageIndex 1 is fully checked and 2 is partly checked. The root
                        // joins the list only in those two states, while FindCheckedNodes adds
                        // checked descendants in every case, including an unchecked root.
                        if (nodes.StateImageIndex == 1 || nodes.StateImageIndex == 2)
                        {
                            nodeList.Add(nodes);
                            FindCheckedNodes(nodeList, nodes.Nodes);
                        }
                        else
                        {
                            FindCheckedNodes(nodeList, nodes.Nodes);
                        }
                        // The output folder mirrors the root under m_MainPath. Replace binds to
                        // FullPath alone, so only the node text loses its colons: with m_MainPath
                        // "D:\Out" and a root named "Box: Main " the string is "D:\Out\Box Main ".
                        string[] strRootFolder = (MainFormCustom.m_MainPath + @"\" + nodes.FullPath.Replace(":", "")).Split('\\');                        
                        string subDirectoryPath = "";
                        // Rejoining the split segments trims the spaces from each one. "D:\Out\Box
                        // Main " therefore becomes "D:\Out\Box Main", and no folder name in the
                        // path starts or ends with a space.
                        foreach (string subDir in strRootFolder)
                        {
                            if (subDirectoryPath.Equals(""))
                                subDirectoryPath = subDir.Trim();
                            else
                                subDirectoryPath = subDirectoryPath + @"\" + subDir.Trim();
                        }
                                // The rebuilt path passes through funToMakeDirAcceptable before
                                // the existence test, so the test, the suffix loop and
                                // CreateDirectory all work on the same string.
                                subDirectoryPath = funToMakeDirAcceptable(subDirectoryPath);                        
                        // A new folder is created for every root, so a second export of the same
                        // source never writes into a folder left by an earlier run.
                        if (!Directory.Exists(subDirectoryPath))
                        {
                            Directory.CreateDirectory(subDirectoryPath);
                        }
                        else
                        {
                            // Suffixes are always added to the fixed base strNamePath rather than
                            // to the previous attempt, so they do not pile up. With "Mail" and
                            // "Mail(0)" both taken, the loop tries "Mail(0)" and then settles on
                            // "Mail(1)".
                            string strNamePath = subDirectoryPath;
                            int ifor = 0;
                            while (Directory.Exists(subDirectoryPath))
                            {                                
                                subDirectoryPath = strNamePath + "(" + ifor + ")";
                                ifor++;
                            }
                            Directory.CreateDirectory(subDirectoryPath);
                        }
                        // For a PST or OST source, the file is opened once for reading and every
                        // listed folder is copied into one new Unicode PST named after the root.
                        // Further files are created only if splitting is on.
                        if (folderObj.Type.Equals("OST/PST"))
                        {
                            // m_PS holds the open source store. It has to stay open for the whole
                            // node loop because each folder is looked up in it by id, and it is
                            // disposed only after the loop ends.
                            m_PS = PersonalStorage.FromFile(folderObj.Path);
                            // The new PST is placed inside the unique directory created above and
                            // takes the root node's text as its file name.
                            string strPstPath = funToMakeDirAcceptable(subDirectoryPath + "\\" + nodes.Text + ".pst");
                            // A path longer than 260 characters gets the \\?\ extended-length
                            // prefix. The Contains test keeps a path that already carries the
                            // prefix from gaining a second one.
                            if (strPstPath.Length > 260)
                            {
                                if (!strPstPath.Contains(@"\\?\"))
                                    strPstPath = @"\\?\" + strPstPath;
                            }
                            // m_LastCreatedPST always names the PST currently being written. The
                            // split check reads that file's size from disk through this path
                            // before each folder.
                            m_LastCreatedPST = strPstPath;
                            // FileFormatVersion.Unicode makes the new store in the Unicode PST
                            // format rather than the older ANSI one.
                            m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                            // The destination store takes the source store's display name. When
                            // that name is null or empty, the new file's name without its
                            // extension is used instead; for "D:\Out\Mail\Archive.pst" that gives
                            // "Archive".
                            string strDisName = m_PS.Store.DisplayName;
                            if (strDisName == null || strDisName == "")
                            {
                                strDisName = Path.GetFileNameWithoutExtension(strPstPath);
                            }
                            m_PSDes.Store.ChangeDisplayName(strDisName);
                            // Every folder is copied under the root of the current destination
                            // store.
                            FolderInfo destinationFolder = m_PSDes.RootFolder;

                            // Folders are copied one at a time in list order. A stop breaks out
                            // before the next folder starts, and both stores are disposed after
                            // the loop.
                            foreach (TreeNode node in nodeList)
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                // destinationFolder is reset at the top of every pass. That way a
                                // rollover in an earlier pass cannot leave a folder of an older
                                // file in use.
                                destinationFolder = m_PSDes.RootFolder;
                                // With splitting on, the current file's size is checked before
                                // each folder rather than during one. The limit is therefore
                                // tested only between folders, so one large folder can carry a
                                // file past m_FileSplitAt.
                                if (m_BoolSplitPST)
                                {
                                    FileInfo fileInfo = new FileInfo(m_LastCreatedPST);
                                    // FileSize turns the raw byte length into the value compared
                                    // with m_FileSplitAt. The test is >=, so a file that reaches
                                    // the limit exactly also starts a new one.
                                    double fileSizeInBytes = FileSize(fileInfo.Length);
                                    if (fileSizeInBytes >= m_FileSplitAt)
                                    {
                                        // The next file's path comes from FunToReturnAcceptedPath,
                                        // given the original base path strPstPath rather than the
                                        // last split file. The old store is disposed before the
                                        // new one is created, and the new store keeps the same
                                        // display name as the first.
                                        m_LastCreatedPST = FunToReturnAcceptedPath(strPstPath);
                                        m_PSDes.Dispose();
                                        m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                                        fileInfo = new FileInfo(m_LastCreatedPST);
                                        m_PSDes.Store.ChangeDisplayName(strDisName);
                                        destinationFolder = m_PSDes.RootFolder;
                                    }
                                }
                                // Each node's own Tag supplies the id of the folder to read from
                                // the shared source store m_PS.
                                FolderIdGetSet folderIdObj = (FolderIdGetSet)node.Tag;
                                FolderInfo oFolderInfo = null;
                                // Looks the node's folder up by id in the open source store.
                                // oFolderInfo is then passed on exactly as this call leaves it.
                                m_PS.TryToGetFolderById(folderIdObj.Id, out oFolderInfo);
                                // ExportSubPstToPST receives the current destination root, the
                                // source folder and the node's tree path, along with the base PST
                                // path and the display name chosen for this root.
                                ExportSubPstToPST(destinationFolder, oFolderInfo, node.FullPath, strPstPath, strDisName);
                            }
                            // Both stores are disposed once the root is finished. The cleanup
                            // after the root loop tests the fields again and disposes them if they
                            // are still set.
                            if (m_PSDes != null)
                                m_PSDes.Dispose();
                            if (m_PS != null)
                                m_PS.Dispose();
                        }
                        else if (folderObj.Type.Equals("Outlook"))
                        {
                            // For an Outlook profile the session is logged off first if it is
                            // already logged on, and then logged on again with
                            // MainFormCustom.m_ChoosedProfile. Each Outlook root therefore starts
                            // from a fresh logon.
                            if (MainFormCustom.m_NS != null)
                            {
                                if (MainFormCustom.m_NS.LoggedOn == true)
                                    MainFormCustom.m_NS.Logoff();
                            }                            
                            MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);
                            // The PST path is built the same way as in the PST branch: the unique
                            // directory, then the root text, then the \\?\ prefix for paths over
                            // 260 characters.
                            string strTempPST = funToMakeDirAcceptable(subDirectoryPath + "\\" + nodes.Text + ".pst");
                            if (strTempPST.Length > 260)
                            {
                                if (!strTempPST.Contains(@"\\?\"))
                                    strTempPST = @"\\?\" + strTempPST;
                            }
                            m_LastCreatedPST = strTempPST;

                            m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                            // The new store is named after the source store, which is looked up by
                            // StoreId through the live session.
                            m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_NS.GetStoreFromID(folderObj.StoreId).Name);
                            FolderInfo destinationFolder = m_PSDes.RootFolder;
                            foreach (TreeNode node in nodeList)
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                // The first path segment, which is the root's own text, is cut
                                // from FullPath so the path is relative to the store.
                                // "Mailbox\Inbox\Sub" becomes "Inbox\Sub", while a path with no
                                // backslash, such as the root "Mailbox" itself, stays whole.
                                string toReturnString = "";
                                string strRemoveSlash = node.FullPath;
                                char charToRemove = '\\';
                                int index = strRemoveSlash.IndexOf(charToRemove);
                                if (index != -1)
                                    toReturnString = strRemoveSlash.Substring(index + 1);
                                else
                                    toReturnString = strRemoveSlash;
                                destinationFolder = m_PSDes.RootFolder;

                                // The rollover works as in the PST branch, except that here each
                                // new file takes the current node's text as its display name
                                // instead of the store's name.
                                if (m_BoolSplitPST)
                                {
                                    FileInfo fileInfo = new FileInfo(m_LastCreatedPST);
                                    double fileSizeInBytes = FileSize(fileInfo.Length);
                                    if (fileSizeInBytes >= m_FileSplitAt)
                                    {
                                        m_LastCreatedPST = FunToReturnAcceptedPath(strTempPST);
                                        m_PSDes.Dispose();
                                        m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                                        fileInfo = new FileInfo(m_LastCreatedPST);
                                        m_PSDes.Store.ChangeDisplayName(node.Text);
                                        destinationFolder = m_PSDes.RootFolder;
                                    }
                                }
                                // folderIdObj supplies this node's folder id. The store id always
                                // comes from the root's folderObj, because every node under an
                                // Outlook root belongs to that root's store.
                                FolderIdGetSet folderIdObj = (FolderIdGetSet)node.Tag;
                                MainFormCustom.m_NS.GetStoreFromID(folderObj.StoreId).GetFolderFromID(folderObj.Id);
                                // ExportOutlookToPST receives the folder id, the store-relative
                                // path, the output directory, the current destination root, the
                                // store id, the base PST path and the full tree path.
                                ExportOutlookToPST(folderIdObj.Id, toReturnString, subDirectoryPath, destinationFolder, folderObj.StoreId, strTempPST, node.FullPath);
                            }
                            if (m_PSDes != null)
                                m_PSDes.Dispose();
                        }
                        else if (folderObj.Type.Equals("MBOX File"))
                        {
                            // For an MBOX file source the used-file bookkeeping runs first. Unlike
                            // the store block above, this one also writes the joined result to the
                            // registry.
                            if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                            {
                                // This repeats the Type test that selected the branch, so it
                                // always passes here.
                                if (folderObj.Type.Equals("MBOX File"))
                                {
                                    if (!CForLaunchUp.m_UsedFiles.Contains(folderObj.RootID))
                                    {
                                        RegistryKey hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                        if (hklm32 == null)
                                            hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                        RegistryKey hkcu32 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                        CForLaunchUp.m_UsedFiles.Add(folderObj.RootID);

                                        string encryptedPathString = "";
                                        foreach (string path in CForLaunchUp.m_UsedFiles)
                                        {
                                            encryptedPath = path;
                                            encryptedPath = AesOperation.Encrypt(encryptedPath, funToIV(), funToAESKEY());
                                            if (encryptedPathString == "")
                                                encryptedPathString = encryptedPath;
                                            else
                                                encryptedPathString = encryptedPathString + "_" + encryptedPath;                                            
                                        }
                                        // The doubly encrypted string is written as value "v11"
                                        // under both the HKLM and the HKCU key, and only when the
                                        // joined string is not empty.
                                        if (encryptedPathString != "")
                                        {
                                            encryptedPathString = AesOperation.Encrypt(encryptedPathString, funToIV(), funToAESKEY());
                                            // Both keys have to be open at this point. If neither
                                            // HKLM path exists, hklm32 is null and SetValue
                                            // throws; the outer catch then logs the error, shows
                                            // it and ends the export.
                                            hklm32.SetValue("v11", encryptedPathString);
                                            hkcu32.SetValue("v11", encryptedPathString);
                                        }
                                    }
                                }
                            }
                            // ExportMboxToPST receives the whole root node and the file's path and
                            // handles the PST side itself. nodeList plays no part for this source
                            // type.
                            ExportMboxToPST(nodes, folderObj.Path);
                        }
                        else if (folderObj.Type.Equals("MBOX Folder"))
                        {
                            // A root folder of MBOX files gets one PST, with the same path rules
                            // as the other folder branches.
                            string strTempPST = funToMakeDirAcceptable(subDirectoryPath + "\\" + nodes.Text + ".pst");
                            if (strTempPST.Length > 260)
                            {
                                if (!strTempPST.Contains(@"\\?\"))
                                    strTempPST = @"\\?\" + strTempPST;
                            }
                            m_LastCreatedPST = strTempPST;

                            m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                            // A folder root's PST is named after the root node's text.
                            m_PSDes.Store.ChangeDisplayName(nodes.Text);
                            FolderInfo destinationFolder = m_PSDes.RootFolder;
                            // Each listed node gets the stop check, the root reset and the split
                            // check before its type is examined.
                            foreach (TreeNode node in nodeList)
                            {
                                if (m_bool)
                                {
                                    break;
                                }                                
                                destinationFolder = m_PSDes.RootFolder;

                                if (m_BoolSplitPST)
                                {
                                    FileInfo fileInfo = new FileInfo(m_LastCreatedPST);
                                    double fileSizeInBytes = FileSize(fileInfo.Length);
                                    if (fileSizeInBytes >= m_FileSplitAt)
                                    {
                                        m_LastCreatedPST = FunToReturnAcceptedPath(strTempPST);
                                        m_PSDes.Dispose();
                                        m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                                        fileInfo = new FileInfo(m_LastCreatedPST);
                                        m_PSDes.Store.ChangeDisplayName(node.Text);
                                        destinationFolder = m_PSDes.RootFolder;
                                    }
                                }
                                FolderIdGetSet folderIdObj = (FolderIdGetSet)node.Tag;
                                // Only nodes typed "MBOX File" are exported. Folder nodes in the
                                // list are passed over, but the split check above still runs for
                                // them.
                                if (folderIdObj.Type == "MBOX File")
                                {
                                    // Each MBOX file gets the same bookkeeping as a root MBOX
                                    // file, keyed by the node's own RootID, and is added only if
                                    // that ID is not already recorded.
                                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                    {
                                        if (folderIdObj.Type.Equals("MBOX File"))
                                        {
                                            if (!CForLaunchUp.m_UsedFiles.Contains(folderIdObj.RootID))
                                            {
                                                RegistryKey hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                if (hklm32 == null)
                                                    hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                RegistryKey hkcu32 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                                CForLaunchUp.m_UsedFiles.Add(folderIdObj.RootID);

                                                string encryptedPathString = "";
                                                foreach (string path in CForLaunchUp.m_UsedFiles)
                                                {
                                                    encryptedPath = path;
                                                    encryptedPath = AesOperation.Encrypt(encryptedPath, funToIV(), funToAESKEY());
                                                    if (encryptedPathString == "")
                                                        encryptedPathString = encryptedPath;
                                                    else
                                                        encryptedPathString = encryptedPathString + "_" + encryptedPath;                                                        
                                                }
                                                if (encryptedPathString != "")
                                                {
                                                    encryptedPathString = AesOperation.Encrypt(encryptedPathString, funToIV(), funToAESKEY());
                                                    hklm32.SetValue("v11", encryptedPathString);
                                                    hkcu32.SetValue("v11", encryptedPathString);
                                                }
                                            }
                                        }
                                    }
                                    // Each MBOX file is exported under the current destination
                                    // root. ExportMBOXFolderToPST receives its disk path, its tree
                                    // path and the base PST path.
                                    ExportMBOXFolderToPST(folderIdObj.Path, node.FullPath, destinationFolder, strTempPST);
                                }
                            }
                            // The last PST of this root, which after splits is the newest file, is
                            // disposed if the field is set.
                            if (m_PSDes != null)
                                m_PSDes.Dispose();
                        }
                        else if (folderObj.Type.Equals("EML Folder"))
                        {
                            // EML, EMLX and MSG folder roots follow one shape: one PST per root,
                            // named after the root, with each listed node passed to the matching
                            // folder helper.
                            string strTempPST = funToMakeDirAcceptable(subDirectoryPath + "\\" + nodes.Text + ".pst");
                            if (strTempPST.Length > 260)
                            {
                                if (!strTempPST.Contains(@"\\?\"))
                                    strTempPST = @"\\?\" + strTempPST;
                            }
                            m_LastCreatedPST = strTempPST;
                            m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                            m_PSDes.Store.ChangeDisplayName(nodes.Text);
                            FolderInfo destinationFolder = m_PSDes.RootFolder;
                            foreach (TreeNode node in nodeList)
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                destinationFolder = m_PSDes.RootFolder;

                                if (m_BoolSplitPST)
                                {
                                    FileInfo fileInfo = new FileInfo(m_LastCreatedPST);
                                    double fileSizeInBytes = FileSize(fileInfo.Length);
                                    if (fileSizeInBytes >= m_FileSplitAt)
                                    {
                                        m_LastCreatedPST = FunToReturnAcceptedPath(strTempPST);
                                        m_PSDes.Dispose();
                                        m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                                        fileInfo = new FileInfo(m_LastCreatedPST);
                                        m_PSDes.Store.ChangeDisplayName(node.Text);
                                        destinationFolder = m_PSDes.RootFolder;
                                    }
                                }
                                FolderIdGetSet folderIdObj = (FolderIdGetSet)node.Tag;
                                // ExportEMLFolderToPST receives the node's disk path, its tree
                                // path, the current destination root and the base PST path used
                                // for later split names.
                                ExportEMLFolderToPST(folderIdObj.Path, node.FullPath, destinationFolder, strTempPST);
                            }
                            // m_PSDes was assigned earlier in this branch, so it is disposed here
                            // without a null test.
                            m_PSDes.Dispose();
                        }
                        else if (folderObj.Type.Equals("EMLX Folder"))
                        {
                            // This branch has the same layout as the EML folder branch, for
                            // folders of .emlx files.
                            string strTempPST = funToMakeDirAcceptable(subDirectoryPath + "\\" + nodes.Text + ".pst");
                            if (strTempPST.Length > 260)
                            {
                                if (!strTempPST.Contains(@"\\?\"))
                                    strTempPST = @"\\?\" + strTempPST;
                            }
                            m_LastCreatedPST = strTempPST;

                            m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                            m_PSDes.Store.ChangeDisplayName(nodes.Text);
                            FolderInfo destinationFolder = m_PSDes.RootFolder;
                            foreach (TreeNode node in nodeList)
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                destinationFolder = m_PSDes.RootFolder;

                                if (m_BoolSplitPST)
                                {
                                    FileInfo fileInfo = new FileInfo(m_LastCreatedPST);
                                    double fileSizeInBytes = FileSize(fileInfo.Length);
                                    if (fileSizeInBytes >= m_FileSplitAt)
                                    {
                                        m_LastCreatedPST = FunToReturnAcceptedPath(strTempPST);
                                        m_PSDes.Dispose();
                                        m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                                        fileInfo = new FileInfo(m_LastCreatedPST);
                                        m_PSDes.Store.ChangeDisplayName(node.Text);
                                        destinationFolder = m_PSDes.RootFolder;
                                    }
                                }
                                FolderIdGetSet folderIdObj = (FolderIdGetSet)node.Tag;
                                // The node's disk path goes to ExportEMLXFolderToPST together with
                                // its tree path, the current destination root and the base PST
                                // path.
                                ExportEMLXFolderToPST(folderIdObj.Path, node.FullPath, destinationFolder, strTempPST);
                            }
                            // Closes this root's current PST, which after splits is the last file
                            // created.
                            m_PSDes.Dispose();
                        }
                        else if (folderObj.Type.Equals("MSG Folder"))
                        {
                            // This branch has the same layout again, for folders of .msg files.
                            string strTempPST = funToMakeDirAcceptable(subDirectoryPath + "\\" + nodes.Text + ".pst");
                            if (strTempPST.Length > 260)
                            {
                                if (!strTempPST.Contains(@"\\?\"))
                                    strTempPST = @"\\?\" + strTempPST;
                            }
                            m_LastCreatedPST = strTempPST;
                            m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                            m_PSDes.Store.ChangeDisplayName(nodes.Text);
                            FolderInfo destinationFolder = m_PSDes.RootFolder;
                            foreach (TreeNode node in nodeList)
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                destinationFolder = m_PSDes.RootFolder;

                                if (m_BoolSplitPST)
                                {
                                    FileInfo fileInfo = new FileInfo(m_LastCreatedPST);
                                    double fileSizeInBytes = FileSize(fileInfo.Length);
                                    if (fileSizeInBytes >= m_FileSplitAt)
                                    {
                                        m_LastCreatedPST = FunToReturnAcceptedPath(strTempPST);
                                        m_PSDes.Dispose();
                                        m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                                        fileInfo = new FileInfo(m_LastCreatedPST);
                                        m_PSDes.Store.ChangeDisplayName(node.Text);
                                        destinationFolder = m_PSDes.RootFolder;
                                    }
                                }
                                FolderIdGetSet folderIdObj = (FolderIdGetSet)node.Tag;
                                // ExportMSGFolderToPST receives the same four values as the EML
                                // and EMLX helpers: disk path, tree path, destination root and
                                // base PST path.
                                ExportMSGFolderToPST(folderIdObj.Path, node.FullPath, destinationFolder, strTempPST);
                            }
                            // Closes the newest PST created for this root.
                            m_PSDes.Dispose();
                        }
                        else if (folderObj.Type.Equals("EML File"))
                        {
                            // A root typed "EML File" is handed whole to ExportEMLSearchToPST. The
                            // unique output directory created above for every PST root is made
                            // even though this code writes nothing into it.
                            ExportEMLSearchToPST(nodes);
                        }
                        else if (folderObj.Type.Equals("EMLX File"))
                        {
                            // A root typed "EMLX File" is handed whole to its own exporter, in the
                            // same way as EML files.
                            ExportEMLXSearchToPST(nodes);
                        }
                        else if (folderObj.Type.Equals("MSG File"))
                        {
                            // A root typed "MSG File" is handed whole to its own exporter.
                            ExportMSGSearchToPST(nodes);
                        }
                        else if (folderObj.Type.Equals("OLM"))
                        {
                            // As for MBOX, each fully checked OLM folder is exported with its
                            // subfolders, here into a PST of its own; partly checked folders have
                            // no OLM handler.
                            List<TreeNode> olmList = new List<TreeNode>();
                            // A fully checked root stands for itself and its subfolders. Any other
                            // root gets its checked descendants collected through
                            // FindCheckedNodesOthers.
                            if (nodes.StateImageIndex == 1)
                                olmList.Add(nodes);
                            else
                                FindCheckedNodesOthers(olmList, nodes.Nodes);
                            foreach (TreeNode node in olmList)
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                // ExportRecursiveOlmToPST receives the node, its disk path and
                                // true.
                                if (node.StateImageIndex == 1)
                                    ExportRecursiveOlmToPST(node, ((FolderIdGetSet)node.Tag).Path, true);
                            }
                        }
                    }
                    else
                    {
                        // For every output other than PST, nodeList gathers the nodes that are
                        // exported one by one below.
                        List<TreeNode> nodeList = new List<TreeNode>();
                        if (nodes.StateImageIndex == 1 || nodes.StateImageIndex == 2)
                        {
                            // A fully checked root is exported on its own. Only an MBOX folder
                            // that has children also gets its checked descendants added to the
                            // list.
                            if (nodes.StateImageIndex == 1)
                            {
                                nodeList.Add(nodes);
                                FolderIdGetSet folder = (FolderIdGetSet)nodes.Tag;
                                if (folder.Type == "MBOX Folder" && nodes.Nodes.Count > 0)
                                    FindCheckedNodesOthers(nodeList, nodes.Nodes);
                            }
                            else
                            {
                                // A partly checked root joins the list along with its checked
                                // descendants. The branch below then decides whether the root has
                                // items of its own to export.
                                nodeList.Add(nodes);
                                FindCheckedNodesOthers(nodeList, nodes.Nodes);
                            }
                        }
                        else
                        {
                            // An unchecked root contributes only its checked descendants.
                            FindCheckedNodesOthers(nodeList, nodes.Nodes);
                        }
                        // Each listed node is exported in list order and gets its own progress
                        // run.
                        foreach (TreeNode e in nodeList)
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            // The node's own Tag decides the exporter. Only the flat PST/OST
                            // branch goes back to the root's folderObj, to find the file to open.
                            FolderIdGetSet folderIdObj = (FolderIdGetSet)e.Tag;
                            // The label and its tooltip both show the node's full tree path, so a
                            // path cut off in the label can still be read from the tooltip.
                            labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = e.FullPath; }));
                            labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, e.FullPath); }));
                            // Progress is reset for each node: value 0, the shared counter
                            // iProcessing cleared, and Maximum 0 until a branch knows its item
                            // count.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));
                            iProcessing = 0;
                            progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 0; }));
                            // State 1 nodes use the recursive exporters. Other nodes are exported
                            // flat from their own contents below; a root only when it is a disk
                            // folder, as the roots of stores hold no items of their own.
                            if (e.StateImageIndex == 1)
                            {
                                // For a fully checked PST/OST node, MBOX output uses
                                // ExportRecursivePstToMBOX with true. Every other format uses
                                // ExportRecursivePST, which receives the node, its folder id and
                                // its file path.
                                if (folderIdObj.Type.Equals("OST/PST"))
                                {
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportRecursivePstToMBOX(e, folderIdObj.Id, folderIdObj.Path, true);
                                    }
                                    else                                      
                                        ExportRecursivePST(e, folderIdObj.Id, folderIdObj.Path);
                                }
                                else if (folderIdObj.Type.Equals("Outlook"))
                                {
                                    // A fully checked Outlook node is split the same way between
                                    // MBOX and the other formats, and is addressed by folder id
                                    // and store id.
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportRecursiveOutlookToMBOX(e, folderIdObj.Id, folderIdObj.StoreId, true);
                                    }
                                    else
                                        ExportRecursiveOutlook(e, folderIdObj.Id, folderIdObj.StoreId);
                                }
                                else if (folderIdObj.Type.Equals("MBOX File"))
                                {
                                    // MBOX file nodes get the used-file bookkeeping here as well,
                                    // before the export starts.
                                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                    {
                                        if (folderIdObj.Type.Equals("MBOX File"))
                                        {
                                            if (!CForLaunchUp.m_UsedFiles.Contains(folderIdObj.RootID))
                                            {
                                                RegistryKey hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                if (hklm32 == null)
                                                    hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                RegistryKey hkcu32 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                                CForLaunchUp.m_UsedFiles.Add(folderIdObj.RootID);

                                                string encryptedPathString = "";
                                                foreach (string path in CForLaunchUp.m_UsedFiles)
                                                {
                                                    encryptedPath = path;
                                                    encryptedPath = AesOperation.Encrypt(encryptedPath, funToIV(), funToAESKEY());
                                                    if (encryptedPathString == "")
                                                        encryptedPathString = encryptedPath;
                                                    else
                                                        encryptedPathString = encryptedPathString + "_" + encryptedPath;                                                    
                                                }
                                                if (encryptedPathString != "")
                                                {
                                                    encryptedPathString = AesOperation.Encrypt(encryptedPathString, funToIV(), funToAESKEY());
                                                    hklm32.SetValue("v11", encryptedPathString);
                                                    hkcu32.SetValue("v11", encryptedPathString);
                                                }
                                            }
                                        }
                                    }
                                    // MBOX-to-MBOX export takes only the node. Every other format
                                    // goes through ExportMBOXFolder with the file path.
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportMboxToMBOX(e);
                                    }
                                    else
                                        ExportMBOXFolder(e, folderIdObj.Path);
                                }
                                else if (folderIdObj.Type.Equals("EML Folder"))
                                {
                                    // For disk folder sources, MBOX output uses the matching
                                    // ToMBOX exporter with true, and every other format uses the
                                    // plain recursive exporter with the folder path.
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportRecursiveEMLFolderToMBOX(e, folderIdObj.Path, true);
                                    }
                                    else
                                        ExportRecursiveEMLFolder(e, folderIdObj.Path);
                                }
                                else if (folderIdObj.Type.Equals("EMLX Folder"))
                                {
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportRecursiveEMLXFolderToMBOX(e, folderIdObj.Path, true);
                                    }
                                    else
                                        ExportRecursiveEMLXFolder(e, folderIdObj.Path);
                                }
                                else if (folderIdObj.Type.Equals("MSG Folder"))
                                {
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportRecursiveMSGFolderToMBOX(e, folderIdObj.Path, true);
                                    }
                                    else
                                        ExportRecursiveMSGFolder(e, folderIdObj.Path);
                                }
                                else if (folderIdObj.Type.Equals("EML File"))
                                {
                                    // File-type nodes ("EML File", "MSG File", "EMLX File") use
                                    // the same exporter whatever output format is chosen, both
                                    // here and in the flat branch below.
                                    ExportSearchEMLFolder(e);
                                }
                                else if (folderIdObj.Type.Equals("MSG File"))
                                {
                                    ExportMSGFolderSearch(e);
                                }
                                else if (folderIdObj.Type.Equals("EMLX File"))
                                {
                                    ExportSearchEMLXFolder(e);
                                }
                                else if (folderIdObj.Type.Equals("OLM"))
                                {
                                    // OLM sources go to PST in the PST branch above and to MBOX
                                    // here. Any other output choice does nothing for an OLM node.
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportRecursiveOlmToMBOX(e, folderIdObj.Id, folderIdObj.Path, true);
                                    }
                                }
                            }
                            else if (e.Parent != null || folderIdObj.Type.EndsWith(" Folder"))
                            {
                                // For the flat export of one PST/OST folder, MBOX output goes to
                                // the MBOX exporter with false. Every other format writes one file
                                // per message right here.
                                if (folderIdObj.Type.Equals("OST/PST"))
                                {
                                    // This try isolates one folder. A failure is logged, and shown
                                    // unless it is an end-of-stream error, and the loop then moves
                                    // on to the next node.
                                    try
                                    {
                                        if (MainFormCustom.m_Choosed == "MBOX")
                                        {
                                            ExportRecursivePstToMBOX(e, folderIdObj.Id, folderIdObj.Path, false);
                                        }
                                        else
                                        {
                                            // The output directory mirrors the node's tree path
                                            // under m_MainPath, with colons removed from the tree
                                            // path only.
                                            string strPathTemp = MainFormCustom.m_MainPath + @"\" + e.FullPath.Replace(":", "");
                                            strPathTemp = funToMakeDirAcceptable(strPathTemp);
                                            // The source is the root's file from folderObj.Path,
                                            // because child nodes are folders inside it. The file
                                            // is opened again for each node and disposed when that
                                            // node is done.
                                            m_PS = PersonalStorage.FromFile(folderObj.Path);
                                            FolderInfo folderInfo = null;
                                            // The folder is found by the node's id. folderInfo is
                                            // used on the very next line, so a folder that is not
                                            // found ends in the catch below.
                                            m_PS.TryToGetFolderById(folderIdObj.Id, out folderInfo);
                                            MessageInfoCollection messageInfo = null;
                                            // messageInfo stays null for an empty folder. Free and
                                            // expired runs read only the first 25 items through
                                            // GetContents(0, 25), while full runs, and any folder
                                            // of 25 items or fewer, read everything.
                                            if (folderInfo.ContentCount > 0)
                                            {
                                                if (folderInfo.ContentCount > 25)
                                                {
                                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                    {
                                                        messageInfo = folderInfo.GetContents(0, 25);
                                                    }
                                                    else
                                                        messageInfo = folderInfo.GetContents();
                                                }
                                                else
                                                    messageInfo = folderInfo.GetContents();
                                            }
                                            // iTotal is the number of items that will be walked,
                                            // and 0 when nothing was read.
                                            int iTotal = 0;
                                            if (messageInfo == null || messageInfo.Count == 0)
                                            {
                                                iTotal = 0;
                                            }
                                            else
                                            {
                                                iTotal = messageInfo.Count;
                                            }
                                            string strCreateDest = "";
                                            // strToCreateDirectory receives the mirrored path and
                                            // the item count and returns the directory where every
                                            // file of this folder is written. It is called even
                                            // for an empty folder.
                                            strCreateDest = strToCreateDirectory(strPathTemp, iTotal);
                                            if (messageInfo != null && messageInfo.Count > 0)
                                            {
                                                // The bar's maximum is the item count, while the
                                                // values set run from 0 to iTotal - 1. The bar
                                                // therefore stops one step short of full until the
                                                // end-of-run code fills it.
                                                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                                                // Items are processed in batches of 1000. Worked
                                                // example: 2500 items give iLoop = 2 and iRemaining
                                                // = 500, so iBatchCount = 3 batches covering 0–999,
                                                // 1000–1999 and 2000–2499.
                                                int iLoop = iTotal / 1000;
                                                int iRemaining = iTotal % 1000;
                                                int iBatch = 0;
                                                int iBatchCount = 0;
                                                #region====Choose on Number of Files==========
                                                // iBatchCount is the number of 1000-item batches. A
                                                // folder with fewer than 1000 items is a single
                                                // batch, and an exact multiple of 1000 adds no
                                                // partial batch.
                                                if (iLoop == 0)
                                                {
                                                    iBatchCount = 1;
                                                }
                                                else if (iRemaining != 0)
                                                {
                                                    iBatchCount = iLoop + 1;
                                                }
                                                else
                                                    iBatchCount = iLoop;
                                                #endregion
                                                while (iBatchCount > iBatch)
                                                {
                                                    if (m_bool)
                                                    {
                                                        break;
                                                    }
                                                    #region=====choose number of Records======
                                                    int MinValue = 0;
                                                    int MaxValue = 0;
                                                    // Only the last batch can be short. With fewer than
                                                    // 1000 items the single batch is also the last, so
                                                    // 25 items give MinValue 0 and MaxValue 25; exactly
                                                    // 1000 items give one full batch from 0 to 999.
                                                    if (iBatchCount - 1 == iBatch)
                                                    {
                                                        if (iRemaining != 0)
                                                        {
                                                            MinValue = iBatch * (1000);
                                                            MaxValue = MinValue + iRemaining;
                                                        }
                                                        else
                                                        {
                                                            MinValue = iBatch * (1000);
                                                            MaxValue = MinValue + 1000;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        MinValue = iBatch * (1000);
                                                        MaxValue = MinValue + 1000;
                                                    }
                                                    #endregion

                                                    // Indices start at 0 here because
                                                    // MessageInfoCollection is indexed from 0.
                                                    for (int ifor = MinValue; ifor < MaxValue; ifor++)
                                                    {
                                                        if (m_bool)
                                                        {
                                                            break;
                                                        }
                                                        // The lambdas capture ifor, which is one variable
                                                        // shared by every iteration. Invoke waits until the
                                                        // UI thread has run them, so they always see the
                                                        // current index. The label shows that 0-based index,
                                                        // so the first item appears as "No.- 0".
                                                        progressBar1.Invoke(new Action(() => { progressBar1.Value = ifor; }));
                                                        label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + ifor + " of " + iTotal; }));
                                                        MessageInfo oMessageInfo = messageInfo[ifor];
                                                        // ExtractMessage loads the full message from the
                                                        // open source store, which is why m_PS must stay
                                                        // open for the whole batch loop.
                                                        MapiMessage oMapiMsg = m_PS.ExtractMessage(oMessageInfo);
                                                        bool iFilter = true;
                                                        // When a From or To date is set, funToFilterDate
                                                        // decides whether the message is kept, and "mapi"
                                                        // tells it the object is a MapiMessage. A rejected
                                                        // message is skipped and nothing is written for it.
                                                        if (m_BoolFilterFrom || m_BoolFilterTo)
                                                        {
                                                            if (!funToFilterDate(oMapiMsg, "mapi"))
                                                                iFilter = false;
                                                        }
                                                        else
                                                            iFilter = true;                                                                                                                    
                                                        if (iFilter)
                                                        {
                                                            string strFileName = "";
                                                            // The format blocks below are separate if
                                                            // statements, but m_Choosed holds a single value, so
                                                            // at most one of them runs per message.
                                                            if (MainFormCustom.m_Choosed == "PDF")
                                                            {
                                                                // When m_BoolSaveAttachment is set, attachments are
                                                                // saved into the same folder as the message file,
                                                                // using mode 1 of FunToSaveAttachment for a
                                                                // MapiMessage.
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                // The file name comes from FunToReturnNameType,
                                                                // using the naming choice in m_FileNamingIndex.
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                // Characters Windows forbids in file names, plus
                                                                // newline, tab and the control codes 1 to 3, are
                                                                // each replaced with an underscore. "Re: Plan?"
                                                                // becomes "Re_ Plan_".
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                // Any other character in
                                                                // Path.GetInvalidFileNameChars is removed outright
                                                                // by splitting on it and joining the pieces, and
                                                                // outer spaces are then trimmed.
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                // FunToReturnAcceptedPath turns the directory, name
                                                                // and extension into the path that is actually
                                                                // written.
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".pdf");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                // funToExportInPDF writes the message to that path.
                                                                // The "MSG" argument tags the source as a MAPI
                                                                // message, as in every export call below.
                                                                funToExportInPDF(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            // DOC output repeats the same steps with the .doc
                                                            // extension and funToExportInDOC.
                                                            if (MainFormCustom.m_Choosed == "DOC")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".doc");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInDOC(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            // DOCX output uses the .docx extension and
                                                            // funToExportInDOCX.
                                                            if (MainFormCustom.m_Choosed == "DOCX")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".docx");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInDOCX(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            // HTML output uses the .html extension and
                                                            // funToExportInHTML.
                                                            if (MainFormCustom.m_Choosed == "HTML")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".html");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInHTML(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            // MHT output uses the .mht extension and
                                                            // funToExportInMHT.
                                                            if (MainFormCustom.m_Choosed == "MHT")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".mht");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInMHT(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            // EML output uses the .eml extension and
                                                            // funToExportInEML.
                                                            if (MainFormCustom.m_Choosed == "EML")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".eml");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInEML(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            // MSG output uses the .msg extension and
                                                            // funToExportInMSG.
                                                            if (MainFormCustom.m_Choosed == "MSG")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".msg");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInMSG(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                        }
                                                    }

                                                    // Moves on to the next batch. After a stop inside
                                                    // the for loop, the m_bool test at the top of the
                                                    // while loop exits as well.
                                                    iBatch++;
                                                }
                                            }
                                            // Disposing m_PS and setting it to null keeps the
                                            // end-of-run cleanup and the catch handlers from
                                            // disposing this store a second time.
                                            m_PS.Dispose();
                                            m_PS = null;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The log entry holds the current time, the message and
                                        // the stack trace, followed by a line of underscores that
                                        // separates entries.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        if (m_PS != null)
                                            m_PS.Dispose();
                                        // Errors with the .NET end-of-stream message are only
                                        // logged. Every other error is shown in a message box
                                        // owned by objTop, and the loop then goes on with the next
                                        // node.
                                        if (ex.Message != "Unable to read beyond the end of the stream.")
                                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                                    }
                                }
                                else if (folderIdObj.Type.Equals("Outlook"))
                                {
                                    // For the flat export of one Outlook folder, MBOX output uses
                                    // the MBOX exporter with false. The other formats write their
                                    // files here.
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportRecursiveOutlookToMBOX(e, folderIdObj.Id, folderIdObj.StoreId, false);
                                    }
                                    else
                                    {
                                        #region ====Outlook Logic to export folder==========
                                        string strPathTemp = MainFormCustom.m_MainPath + @"\" + e.FullPath.Replace(":", "");
                                        strPathTemp = funToMakeDirAcceptable(strPathTemp);

                                        // The session is logged off if needed and logged on again
                                        // with the chosen profile before the folder is opened, and
                                        // it is logged off again once the folder is done.
                                        if (MainFormCustom.m_NS != null)
                                        {
                                            if (MainFormCustom.m_NS.LoggedOn == true)
                                                MainFormCustom.m_NS.Logoff();
                                        }                                        
                                        MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);
                                        // The folder is opened through its store id and folder id
                                        // on the live session.
                                        RDOFolder oFolderInfo = MainFormCustom.m_NS.GetStoreFromID(folderIdObj.StoreId).GetFolderFromID(folderIdObj.Id);
                                        RDOItems oItem = null;
                                        int iTotal = 0;
                                        oItem = oFolderInfo.Items;
                                        iTotal = (int)oItem.Count;
                                        // Free and expired runs are capped at 25 items; full runs
                                        // take the whole Count.
                                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                        {
                                            if (iTotal > 25)
                                            {
                                                iTotal = 25;
                                            }
                                            else
                                                iTotal = (int)oItem.Count;
                                        }
                                        string strCreateDest = "";
                                        // As in the PST branch, the output directory for this
                                        // folder comes back from strToCreateDirectory, which is
                                        // given the capped count.
                                        strCreateDest = strToCreateDirectory(strPathTemp, iTotal);
                                        // This tests oItem.Count rather than iTotal, but the two
                                        // are either both zero or both positive, because the cap
                                        // never lowers a positive count to zero.
                                        if (oItem != null && oItem.Count > 0)
                                        {
                                            progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                                            int iLoop = iTotal / 1000;
                                            int iRemaining = iTotal % 1000;
                                            int iBatch = 0;
                                            int iBatchCount = 0;
                                            #region====Choose on Number of Files==========
                                            if (iLoop == 0)
                                            {
                                                iBatchCount = 1;
                                            }
                                            else if (iRemaining != 0)
                                            {
                                                iBatchCount = iLoop + 1;
                                            }
                                            else
                                                iBatchCount = iLoop;
                                            #endregion
                                            while (iBatchCount > iBatch)
                                            {
                                                if (m_bool)
                                                {
                                                    break;
                                                }
                                                #region=====choose number of Records======
                                                int MinValue = 0;
                                                int MaxValue = 0;
                                                // Batches here are 1-based because RDOItems is
                                                // indexed from 1. With the 25-item cap the single
                                                // batch runs from 1 while ifor < 26, taking items 1
                                                // to 25; exactly 2000 items give the batches 1–1000
                                                // and 1001–2000.
                                                if (iBatchCount - 1 == iBatch)
                                                {
                                                    if (iRemaining != 0)
                                                    {
                                                        // Worked example for 1500 items. The first batch
                                                        // runs from MinValue 1 while ifor < 1001. The second
                                                        // starts at 1001 and stops before 1001 + 500 = 1501.
                                                        MinValue = iBatch * (1000) + 1;
                                                        MaxValue = MinValue + iRemaining;
                                                    }
                                                    else
                                                    {
                                                        MinValue = iBatch * (1000) + 1;
                                                        MaxValue = MinValue + 1000;
                                                    }
                                                }
                                                else
                                                {
                                                    // Full batches begin at iBatch * 1000 + 1. MaxValue
                                                    // is MinValue + 1000, and the loop condition is
                                                    // strict, so a batch takes items 1 to 1000.
                                                    MinValue = iBatch * (1000) + 1;
                                                    MaxValue = MinValue + 1000;
                                                }
                                                #endregion
                                                for (int ifor = MinValue; ifor < MaxValue; ifor++)
                                                {
                                                    if (m_bool)
                                                    {
                                                        break;
                                                    }
                                                    // As above, Invoke runs the lambdas before ifor
                                                    // changes. Here the label shows 1-based numbers that
                                                    // match the item's position.
                                                    progressBar1.Invoke(new Action(() => { progressBar1.Value = ifor; }));
                                                    label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + ifor + " of " + iTotal; }));
                                                    // Each item is fetched by its position in the
                                                    // collection.
                                                    RDOMail oMessageInfo = oItem[(object)ifor];
                                                    // This try covers a single item, so a failing
                                                    // message is logged and shown and the loop goes on
                                                    // to the next item.
                                                    try
                                                    {
                                                        // Each item is saved as a Unicode MSG to the single
                                                        // temp file TempFile.msg and loaded back through
                                                        // Aspose, so every format below works from a
                                                        // MapiMessage. The next item overwrites the same
                                                        // file.
                                                        oMessageInfo.SaveAs(MainFormCustom.m_TempDirectory + "\\" + "TempFile" + ".msg", rdoSaveAsType.olMSGUnicode);
                                                        Aspose.Email.MsgLoadOptions options = new MsgLoadOptions();
                                                        MapiMessage oMapiMsg = MapiMessage.Load(MainFormCustom.m_TempDirectory + "\\" + "TempFile" + ".msg", options);

                                                        bool iFilter = true;

                                                        // The date filter reads the RDOMail item itself,
                                                        // tagged "rdo", rather than the reloaded copy.
                                                        if (m_BoolFilterFrom || m_BoolFilterTo)
                                                        {
                                                            if (!funToFilterDate(oMessageInfo, "rdo"))
                                                                iFilter = false;
                                                        }
                                                        else
                                                            iFilter = true;
                                                        // The format blocks below match those in the PST
                                                        // branch and work on the reloaded MapiMessage.
                                                        if (iFilter)
                                                        {
                                                            string strFileName = "";
                                                            if (MainFormCustom.m_Choosed == "PDF")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".pdf");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInPDF(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "DOC")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".doc");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInDOC(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "DOCX")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".docx");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInDOCX(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "HTML")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".html");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInHTML(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "MHT")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".mht");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInMHT(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "EML")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".eml");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInEML(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "MSG")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                strFileName = String.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".msg");
                                                                if (strBodyFilePath.Length > 260)
                                                                {
                                                                    if (!strBodyFilePath.Contains(@"\\?\"))
                                                                        strBodyFilePath = @"\\?\" + strBodyFilePath;
                                                                }
                                                                funToExportInMSG(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // At item level no message text is exempted: every
                                                        // failure is shown, and the next item is tried.
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                                                    }
                                                }
                                                iBatch++;
                                            }

                                        }
                                        // The session is logged off after the batch loop, which
                                        // also runs when some items failed inside their own try.
                                        if (MainFormCustom.m_NS != null)
                                        {
                                            if (MainFormCustom.m_NS.LoggedOn == true)
                                                MainFormCustom.m_NS.Logoff();
                                        }
                                        #endregion
                                    }
                                }
                                else if (folderIdObj.Type.Equals("MBOX File"))
                                {
                                    // Flat MBOX file nodes get the same bookkeeping and the same
                                    // choice of exporter as fully checked ones.
                                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                    {
                                        if (folderIdObj.Type.Equals("MBOX File"))
                                        {
                                            if (!CForLaunchUp.m_UsedFiles.Contains(folderIdObj.RootID))
                                            {
                                                RegistryKey hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                if (hklm32 == null)
                                                    hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                RegistryKey hkcu32 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                                CForLaunchUp.m_UsedFiles.Add(folderIdObj.RootID);

                                                string encryptedPathString = "";
                                                foreach (string path in CForLaunchUp.m_UsedFiles)
                                                {
                                                    encryptedPath = path;
                                                    encryptedPath = AesOperation.Encrypt(encryptedPath, funToIV(), funToAESKEY());
                                                    if (encryptedPathString == "")
                                                        encryptedPathString = encryptedPath;
                                                    else
                                                        encryptedPathString = encryptedPathString + "_" + encryptedPath;                                                    
                                                }
                                                if (encryptedPathString != "")
                                                {
                                                    encryptedPathString = AesOperation.Encrypt(encryptedPathString, funToIV(), funToAESKEY());
                                                    hklm32.SetValue("v11", encryptedPathString);
                                                    hkcu32.SetValue("v11", encryptedPathString);
                                                }
                                            }
                                        }
                                    }
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        ExportMboxToMBOX(e);
                                    }
                                    else
                                        ExportMBOXFolder(e, folderIdObj.Path);
                                }
                                else
                                {
                                    #region======Other than PST======
                                    // For the flat export of one EML folder on disk, MBOX output
                                    // uses the MBOX exporter with false. Every other format writes
                                    // one file per .eml here.
                                    if (folderIdObj.Type.Equals("EML Folder"))
                                    {
                                        try
                                        {
                                            if (MainFormCustom.m_Choosed == "MBOX")
                                            {
                                                ExportRecursiveEMLFolderToMBOX(e, folderIdObj.Path, false);
                                            }
                                            else
                                            {
                                                // The target path mirrors the node's tree path under
                                                // m_MainPath, with each segment trimmed as for the
                                                // PST root folder.
                                                string strPathTemp = MainFormCustom.m_MainPath + @"\" + e.FullPath.Replace(":", "");
                                                string[] strTotal = strPathTemp.Split('\\');
                                                string strTemPath = "";
                                                foreach (string subTotal in strTotal)
                                                {
                                                    if (strTemPath.Equals(""))
                                                        strTemPath = subTotal.Trim();
                                                    else
                                                        strTemPath = strTemPath + @"\" + subTotal.Trim();
                                                }
                                                string strCreateDest = "";
                                                string strSearchExtension = "*.eml";
                                                // Directory.GetFiles with a three-letter extension
                                                // pattern such as "*.eml" also matches longer
                                                // extensions like ".emlx". The results are therefore
                                                // filtered again on the exact extension, ignoring
                                                // case, and the same filter is used both for
                                                // counting and for exporting.
                                                int iTotal = Directory.GetFiles(folderIdObj.Path, strSearchExtension).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)).Count();
                                                // The output directory is the folder's place under
                                                // the destination (strTemPath). The files themselves
                                                // are read from the folder's own path.
                                                strCreateDest = strToCreateDirectory(funToMakeDirAcceptable(strTemPath), iTotal);
                                                // i counts files from 1. It drives the progress
                                                // value, the label and the 25-file cap.
                                                int i = 1;
                                                // iTotalSize collects the byte lengths of the files
                                                // read in a full run.
                                                long iTotalSize = 0;
                                                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                                                foreach (string file in Directory.GetFiles(folderIdObj.Path, strSearchExtension).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    if (m_bool)
                                                    {
                                                        break;
                                                    }
                                                    // Free and expired runs stop after 25 files, when i
                                                    // reaches 26. Full runs add each file's byte length
                                                    // to iTotalSize instead.
                                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                    {
                                                        if (i > 25)
                                                            break;
                                                    }
                                                    else
                                                    {
                                                        FileInfo fileobj = new FileInfo(file);
                                                        iTotalSize = iTotalSize + (int)fileobj.Length;                                                        
                                                    }
                                                    // The bar runs from 1 to iTotal here, so the last
                                                    // file fills it.
                                                    progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));                                                    
                                                    label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + iTotal; }));
                                                    string strFileName = "";
                                                    Aspose.Email.EmlLoadOptions options = new EmlLoadOptions();
                                                    // Each .eml file is loaded as a MapiMessage with
                                                    // default EmlLoadOptions, so every output format
                                                    // works from the same type.
                                                    MapiMessage oMapiMsg = MapiMessage.Load(file, options);
                                                    bool iFiltering = true;
                                                    // The date filter works as in the store branches, on
                                                    // the loaded MapiMessage.
                                                    if (m_BoolFilterFrom || m_BoolFilterTo)
                                                    {
                                                        if (!funToFilterDate(oMapiMsg, "mapi"))
                                                            iFiltering = false;
                                                    }
                                                    else
                                                        iFiltering = true;
                                                    // A file that fails the filter writes nothing, but i
                                                    // still advances below.
                                                    if (iFiltering)
                                                    {
                                                        if (MainFormCustom.m_Choosed == "PDF")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            // In the disk folder branches the name is cut to its
                                                            // first 30 characters before the bad characters are
                                                            // replaced. A 50-character subject loses its last 20
                                                            // characters.
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            // The full path goes straight from
                                                            // FunToReturnAcceptedPath to the export call.
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".pdf");
                                                            funToExportInPDF(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "DOC")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".doc");
                                                            funToExportInDOC(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "DOCX")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".docx");
                                                            funToExportInDOCX(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "HTML")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".html");
                                                            funToExportInHTML(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "MHT")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".mht");
                                                            funToExportInMHT(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "EML")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".eml");
                                                            funToExportInEML(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "MSG")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".msg");
                                                            funToExportInMSG(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                    }
                                                    // i advances for every file, whether it was filtered
                                                    // out or not, so the 25-file cap counts files read
                                                    // rather than files written.
                                                    i++;
                                                }
                                                // In full runs the folder's byte total is added to
                                                // CForLaunchUp.m_UsedSize, and the new total, as a
                                                // decimal string, is encrypted once and written as
                                                // "v12" under both keys. A total of 0 writes
                                                // nothing.
                                                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                                {
                                                    if (iTotalSize > 0)
                                                    {
                                                        RegistryKey hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                        if (hklm32 == null)
                                                            hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                        RegistryKey hkcu32 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                                        // m_UsedSize is a running total kept across folders,
                                                        // so each write stores the sum of everything counted
                                                        // so far rather than this folder alone.
                                                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iTotalSize;
                                                        string encryptedPathString = CForLaunchUp.m_UsedSize.ToString();
                                                        if (encryptedPathString != "")
                                                        {
                                                            encryptedPathString = AesOperation.Encrypt(encryptedPathString, funToIV(), funToAESKEY());
                                                            hklm32.SetValue("v12", encryptedPathString);
                                                            hkcu32.SetValue("v12", encryptedPathString);
                                                        }
                                                    }
                                                }                                                
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // The folder's error is logged, and m_PS is disposed
                                            // if it is still set from elsewhere.
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            if (m_PS != null)
                                                m_PS.Dispose();
                                            // As in the PST branch, end-of-stream errors are
                                            // logged without a message box.
                                            if (ex.Message != "Unable to read beyond the end of the stream.")
                                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                                        }
                                    }
                                    else if (folderIdObj.Type.Equals("EMLX Folder"))
                                    {
                                        try
                                        {
                                            if (MainFormCustom.m_Choosed == "MBOX")
                                            {
                                                // EMLX folders follow the same flat layout as EML
                                                // folders.
                                                ExportRecursiveEMLXFolderToMBOX(e, folderIdObj.Path, false);
                                            }
                                            else
                                            {
                                                string strPathTemp = MainFormCustom.m_MainPath + @"\" + e.FullPath.Replace(":", "");
                                                string[] strTotal = strPathTemp.Split('\\');
                                                string strTemPath = "";
                                                foreach (string subTotal in strTotal)
                                                {
                                                    if (strTemPath.Equals(""))
                                                        strTemPath = subTotal.Trim();
                                                    else
                                                        strTemPath = strTemPath + @"\" + subTotal.Trim();
                                                }
                                                string strCreateDest = "";
                                                string strSearchExtension = "*.emlx";
                                                // Here the count uses the "*.emlx" pattern alone,
                                                // with no second extension filter.
                                                int iTotal = Directory.GetFiles(folderIdObj.Path, strSearchExtension).Length;
                                                strCreateDest = strToCreateDirectory(funToMakeDirAcceptable(strTemPath), iTotal);
                                                // i plays the same part as in the EML branch:
                                                // progress, label and the 25-file cap.
                                                int i = 1;
                                                {
                                                    // totalFileSize plays the same part as iTotalSize in
                                                    // the EML branch.
                                                    long totalFileSize = 0;
                                                    progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                                                    foreach (string file in Directory.GetFiles(folderIdObj.Path, strSearchExtension))
                                                    {
                                                        if (m_bool)
                                                        {
                                                            break;
                                                        }
                                                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                        {
                                                            if (i > 25)
                                                                break;
                                                        }
                                                        else
                                                        {
                                                            FileInfo finfo = new FileInfo(file);
                                                            totalFileSize = totalFileSize + (int)finfo.Length;
                                                        }
                                                        progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                        label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + iTotal; }));
                                                        string strFileName = "";
                                                        // EMLX files are loaded with
                                                        // PreserveEmbeddedMessageFormat set to true.
                                                        Aspose.Email.EmlxLoadOptions options = new Aspose.Email.EmlxLoadOptions();
                                                        options.PreserveEmbeddedMessageFormat = true;
                                                        MapiMessage oMapiMsg = MapiMessage.Load(file, options);
                                                        bool iFiltering = true;
                                                        if (m_BoolFilterFrom || m_BoolFilterTo)
                                                        {
                                                            if (!funToFilterDate(oMapiMsg, "mapi"))
                                                                iFiltering = false;
                                                        }
                                                        else
                                                            iFiltering = true;
                                                        if (iFiltering)
                                                        {
                                                            if (MainFormCustom.m_Choosed == "PDF")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                if (strFileName.Length > 30)
                                                                {
                                                                    strFileName = strFileName.Substring(0, 30);
                                                                }
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".pdf");
                                                                funToExportInPDF(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "DOC")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                if (strFileName.Length > 30)
                                                                {
                                                                    strFileName = strFileName.Substring(0, 30);
                                                                }
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".doc");
                                                                funToExportInDOC(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "DOCX")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                if (strFileName.Length > 30)
                                                                {
                                                                    strFileName = strFileName.Substring(0, 30);
                                                                }
                                                                // The DOCX block replaces the characters in
                                                                // Path.GetInvalidPathChars, which is a different set
                                                                // from the fixed list used by the other formats.
                                                                foreach (char ch in System.IO.Path.GetInvalidPathChars())
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".docx");
                                                                funToExportInDOCX(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "HTML")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                if (strFileName.Length > 30)
                                                                {
                                                                    strFileName = strFileName.Substring(0, 30);
                                                                }
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".html");
                                                                funToExportInHTML(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "MHT")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                if (strFileName.Length > 30)
                                                                {
                                                                    strFileName = strFileName.Substring(0, 30);
                                                                }
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".mht");
                                                                funToExportInMHT(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "EML")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                if (strFileName.Length > 30)
                                                                {
                                                                    strFileName = strFileName.Substring(0, 30);
                                                                }
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".eml");
                                                                funToExportInEML(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                            if (MainFormCustom.m_Choosed == "MSG")
                                                            {
                                                                if (m_BoolSaveAttachment)
                                                                {
                                                                    FunToSaveAttachment(oMapiMsg, strCreateDest, 1);
                                                                }
                                                                strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                                if (strFileName.Length > 30)
                                                                {
                                                                    strFileName = strFileName.Substring(0, 30);
                                                                }
                                                                foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                    strFileName = strFileName.Replace(ch, '_');
                                                                string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".msg");
                                                                funToExportInMSG(oMapiMsg, "MSG", strBodyFilePath);
                                                            }
                                                        }
                                                        // i advances once per file, as in the EML branch.
                                                        i++;
                                                    }
                                                    // The size bookkeeping matches the EML branch, using
                                                    // totalFileSize.
                                                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                                    {
                                                        if (totalFileSize > 0)
                                                        {
                                                            RegistryKey hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                            if (hklm32 == null)
                                                                hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                            RegistryKey hkcu32 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + totalFileSize;
                                                            string encryptedPathString = CForLaunchUp.m_UsedSize.ToString();
                                                            if (encryptedPathString != "")
                                                            {
                                                                encryptedPathString = AesOperation.Encrypt(encryptedPathString, funToIV(), funToAESKEY());
                                                                hklm32.SetValue("v12", encryptedPathString);
                                                                hkcu32.SetValue("v12", encryptedPathString);
                                                            }
                                                        }
                                                    }                                                    
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            if (m_PS != null)
                                                m_PS.Dispose();
                                            if (ex.Message != "Unable to read beyond the end of the stream.")
                                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                                        }
                                    }
                                    else if (folderIdObj.Type.Equals("MSG Folder"))
                                    {
                                        try
                                        {
                                            if (MainFormCustom.m_Choosed == "MBOX")
                                            {
                                                // MSG folders follow the same flat layout.
                                                ExportRecursiveMSGFolderToMBOX(e, folderIdObj.Path, false);
                                            }
                                            else
                                            {
                                                string strPathTemp = MainFormCustom.m_MainPath + @"\" + e.FullPath.Replace(":", "");
                                                string[] strTotal = strPathTemp.Split('\\');
                                                string strTemPath = "";
                                                foreach (string subTotal in strTotal)
                                                {
                                                    if (strTemPath.Equals(""))
                                                        strTemPath = subTotal.Trim();
                                                    else
                                                        strTemPath = strTemPath + @"\" + subTotal.Trim();
                                                }
                                                string strCreateDest = "";
                                                string strSearchExtension = "*.msg";
                                                // The count uses the "*.msg" pattern with no
                                                // exact-extension filter.
                                                int iTotal = Directory.GetFiles(folderIdObj.Path, strSearchExtension).Length;
                                                strCreateDest = strToCreateDirectory(funToMakeDirAcceptable(strTemPath), iTotal);
                                                int i = 1;
                                                long iTotalSize = 0;
                                                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                                                // The same pattern is listed again for the loop, so
                                                // a file added between the count and the loop can
                                                // push i past iTotal.
                                                foreach (string file in Directory.GetFiles(folderIdObj.Path, strSearchExtension))
                                                {
                                                    if (m_bool)
                                                    {
                                                        break;
                                                    }
                                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                    {
                                                        if (i > 25)
                                                            break;
                                                    }
                                                    else
                                                    {
                                                        FileInfo finfo = new FileInfo(file);
                                                        iTotalSize = iTotalSize + (int)finfo.Length;
                                                    }
                                                    progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                    label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + iTotal; }));
                                                    string strFileName = "";
                                                    Aspose.Email.MsgLoadOptions options = new Aspose.Email.MsgLoadOptions();
                                                    // Each .msg file is loaded with default
                                                    // MsgLoadOptions.
                                                    MapiMessage oMapiMsg = MapiMessage.Load(file, options);                                                    
                                                    bool iFiltering = true;
                                                    if (m_BoolFilterFrom || m_BoolFilterTo)
                                                    {
                                                        if (!funToFilterDate(oMapiMsg, "mapi"))
                                                            iFiltering = false;
                                                    }
                                                    else
                                                        iFiltering = true;
                                                    if (iFiltering)
                                                    {
                                                        if (MainFormCustom.m_Choosed == "PDF")
                                                        {
                                                            // For MSG folders, attachments are saved from a
                                                            // MailMessage converted with original addresses,
                                                            // embedded message format and RTF content kept,
                                                            // using mode 0 of FunToSaveAttachment.
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                MailConversionOptions mOptions = new MailConversionOptions();
                                                                mOptions.KeepOriginalEmailAddresses = true;
                                                                mOptions.PreserveEmbeddedMessageFormat = true;
                                                                mOptions.PreserveRtfContent = true;
                                                                // Only the attachment step uses the converted
                                                                // MailMessage. The name and the export call below
                                                                // still work on oMapiMsg.
                                                                FunToSaveAttachment(oMapiMsg.ToMailMessage(mOptions), strCreateDest, 0);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".pdf");
                                                            funToExportInPDF(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "DOC")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                MailConversionOptions mOptions = new MailConversionOptions();
                                                                mOptions.KeepOriginalEmailAddresses = true;
                                                                mOptions.PreserveEmbeddedMessageFormat = true;
                                                                mOptions.PreserveRtfContent = true;
                                                                FunToSaveAttachment(oMapiMsg.ToMailMessage(mOptions), strCreateDest, 0);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".doc");
                                                            funToExportInDOC(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "DOCX")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                MailConversionOptions mOptions = new MailConversionOptions();
                                                                mOptions.KeepOriginalEmailAddresses = true;
                                                                mOptions.PreserveEmbeddedMessageFormat = true;
                                                                mOptions.PreserveRtfContent = true;
                                                                FunToSaveAttachment(oMapiMsg.ToMailMessage(mOptions), strCreateDest, 0);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".docx");
                                                            funToExportInDOCX(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "HTML")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                MailConversionOptions mOptions = new MailConversionOptions();
                                                                mOptions.KeepOriginalEmailAddresses = true;
                                                                mOptions.PreserveEmbeddedMessageFormat = true;
                                                                mOptions.PreserveRtfContent = true;
                                                                FunToSaveAttachment(oMapiMsg.ToMailMessage(mOptions), strCreateDest, 0);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".html");
                                                            funToExportInHTML(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "MHT")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                MailConversionOptions mOptions = new MailConversionOptions();
                                                                mOptions.KeepOriginalEmailAddresses = true;
                                                                mOptions.PreserveEmbeddedMessageFormat = true;
                                                                mOptions.PreserveRtfContent = true;
                                                                FunToSaveAttachment(oMapiMsg.ToMailMessage(mOptions), strCreateDest, 0);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".mht");
                                                            funToExportInMHT(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "EML")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                MailConversionOptions mOptions = new MailConversionOptions();
                                                                mOptions.KeepOriginalEmailAddresses = true;
                                                                mOptions.PreserveEmbeddedMessageFormat = true;
                                                                mOptions.PreserveRtfContent = true;
                                                                FunToSaveAttachment(oMapiMsg.ToMailMessage(mOptions), strCreateDest, 0);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".eml");
                                                            funToExportInEML(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                        if (MainFormCustom.m_Choosed == "MSG")
                                                        {
                                                            if (m_BoolSaveAttachment)
                                                            {
                                                                MailConversionOptions mOptions = new MailConversionOptions();
                                                                mOptions.KeepOriginalEmailAddresses = true;
                                                                mOptions.PreserveEmbeddedMessageFormat = true;
                                                                mOptions.PreserveRtfContent = true;
                                                                FunToSaveAttachment(oMapiMsg.ToMailMessage(mOptions), strCreateDest, 0);
                                                            }
                                                            strFileName = FunToReturnNameType(oMapiMsg, m_FileNamingIndex, 1);
                                                            if (strFileName.Length > 30)
                                                            {
                                                                strFileName = strFileName.Substring(0, 30);
                                                            }
                                                            foreach (char ch in ("\":|<>*?/" + "\\" + "\x0A" + "\x09" + "\x01" + "\x02" + "\x03"))
                                                                strFileName = strFileName.Replace(ch, '_');
                                                            string strBodyFilePath = FunToReturnAcceptedPath(strCreateDest + "\\" + strFileName + ".msg");
                                                            funToExportInMSG(oMapiMsg, "MSG", strBodyFilePath);
                                                        }
                                                    }
                                                    // i advances for every file, as in the other disk
                                                    // branches.
                                                    i++;
                                                }
                                                // The size bookkeeping for this folder matches the
                                                // EML and EMLX branches.
                                                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                                {
                                                    if (iTotalSize > 0)
                                                    {
                                                        RegistryKey hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                        if (hklm32 == null)
                                                            hklm32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                        RegistryKey hkcu32 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iTotalSize;
                                                        string encryptedPathString = CForLaunchUp.m_UsedSize.ToString();
                                                        if (encryptedPathString != "")
                                                        {
                                                            encryptedPathString = AesOperation.Encrypt(encryptedPathString, funToIV(), funToAESKEY());
                                                            hklm32.SetValue("v12", encryptedPathString);
                                                            hkcu32.SetValue("v12", encryptedPathString);
                                                        }
                                                    }
                                                }                                                
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // This handler logs the error and reports it, unless
                                            // it is an end-of-stream error; it does not touch
                                            // m_PS.
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            if (ex.Message != "Unable to read beyond the end of the stream.")
                                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                                        }
                                    }
                                    else if (folderIdObj.Type.Equals("EML File"))
                                    {
                                        // File-type nodes use the search exporters whatever their
                                        // check state, as in the fully checked branch.
                                        ExportSearchEMLFolder(e);
                                    }
                                    else if (folderIdObj.Type.Equals("EMLX File"))
                                    {
                                        ExportSearchEMLXFolder(e);
                                    }
                                    else if (folderIdObj.Type.Equals("MSG File"))
                                    {
                                        ExportMSGFolderSearch(e);
                                    }
                                #endregion                        
                                }
                            }
                        }
                    }
                }
                // Both store fields are disposed if they are still set before the final status is
                // shown.
                if (m_PSDes != null)
                    m_PSDes.Dispose();
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                // m_bool separates a stopped run from a finished one. Both cases set the button
                // text to "Done" and fill the bar.
                if (m_bool)
                {
                    label1.Invoke(new Action(() => { label1.Text = "Data export aborted by the user."; }));
                    button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                    // A bar whose maximum is still 0, because no branch set a count, is first
                    // given a maximum of 1 so that filling it shows a full bar.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 1; }));
                        // The lambda reads progressBar1.Maximum on the UI thread after the
                        // previous Invoke has set it, so the bar is filled to the new maximum.
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                    }
                    else
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                }
                else
                {
                    // The finished case shows "Export Completed." and then fills the bar the same
                    // way.
                    label1.Invoke(new Action(() => { label1.Text = "Export Completed."; }));
                    button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 1; }));
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                    }
                    else
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));

                }
            }
            catch (Exception ex)
            {
                // This catch handles failures that no inner handler caught, including registry
                // writes on a null key and failures in the PST branch.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // Both stores are released so that the files they hold are not left open.
                if (m_PSDes != null)
                    m_PSDes.Dispose();
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                // The message box here is shown for every error, with no end-of-stream exemption.
                // The label and button keep whatever state they had, since the status code above
                // is skipped.
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
            }
        }
        #endregion



        
    }
}
