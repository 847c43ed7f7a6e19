/*
 * Exports mail folders from four kinds of source into mbox files, one file per folder, written
 * with MboxrdStorageWriter under a directory tree that mirrors the folder tree. The sources are a
 * live MAPI session through Redemption, OLM files, PST files, and EML or EMLX folders. Each
 * tree-node entry method builds a target path from MainFormCustom.m_MainPath and the node's
 * FullPath and opens the source. It then calls a recursive worker per folder, which updates the
 * progress bar and labels on the UI thread, writes messages in batches of 1000, and descends into
 * subfolders. The OLM and PST workers read the shared fields m_OLM and m_PS, so the matching entry
 * method must open them first. The flag m_bool is polled throughout to stop early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelsaNor;
using System.Threading;
using Redemption;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Olm;
using Aspose.Email;
using System.Runtime.Remoting.Channels;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Exports one folder of the logged-on MAPI store to an mbox file, then, if recursive, each
        /// subfolder in turn. The folder is found by store ID and entry ID. strfull is the target
        /// directory path for this folder. Failures are logged and shown in a message box, and the
        /// method does not rethrow them.
        /// </summary>
        public void ExportRecurseOutlookToMBOX(string id, string strfull, string strStoreID, bool recursive)
        {
            string strPath = String.Empty;
            RDOFolder fs = null;
            MboxrdStorageWriter writer = null;
            try
            {
                // The session is always logged off and on again with
                // MainFormCustom.m_ChoosedProfile before the folder is opened. Each recursive call
                // does the same, which is why the caller fetches its own folder again after every
                // child call.
                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                {
                    MainFormCustom.m_NS.Logoff();

                }
                // If m_NS is null, this line throws and the outer catch reports it. Because fs
                // then stays null, no subfolders are visited.
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);
                fs = MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);
                // A stop request seen here returns before any UI update, file creation or
                // recursion.
                if (m_bool)
                {
                    return;
                }

                // The path is split on backslashes, each part is trimmed, and the parts are joined
                // again. For example, "C:\Out\ Inbox " becomes "C:\Out\Inbox". Leading empty parts
                // are skipped, because the first non-empty trimmed part starts the path.
                string[] splittedarray = strfull.Split('\\');

                foreach (string name in splittedarray)
                {
                    if (strPath.Equals(String.Empty))
                    {
                        strPath = name.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + name.Trim();
                    }
                }
                // The label and tooltip show the path relative to m_MainPath. They are set before
                // sanitizing, so they show the folder name as it is in the store.
                labelMigratingFolder.Invoke(new System.Action(() =>
                {
                    labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
                }));
                labelMigratingFolder.Invoke(new System.Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                }));
                // From here on, strPath is the cleaned form. It is used both for the directory and
                // as the base of every child path in the recursion below.
                strPath = funToMakeDirAcceptable(strPath);

                progressBar1.Invoke(new System.Action(() => {
                    progressBar1.Value = 0;
                }));
                iProcessing = 0;

                progressBar1.Invoke(new System.Action(() => {
                    progressBar1.Maximum = 0; ;
                }));



                RDOItems pItems = null;
                pItems = fs.Items;

                int iTotal = pItems.Count;
                // When either the free or the expired flag is set, the export count is capped at
                // 25. A folder with 300 items then exports only items 1 to 25.
                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                {
                    if (iTotal > 25)
                        iTotal = 25;
                    else
                        iTotal = pItems.Count;
                }

                progressBar1.Invoke(new System.Action(() => {
                    progressBar1.Maximum = iTotal;
                }));

                // The item range is split into batches of 1000. For example, 2500 items give
                // quotient 2 and remainder 500, so there are 3 batches. 2000 items give 2 batches
                // with no remainder. Anything under 1000, including the capped 25, gives one
                // batch.
                int iQuotient = iTotal / 1000;
                int iRemainder = iTotal % 1000;
                int iStart = 0;
                int iLoop = 0;
                if (iQuotient == 0)
                {
                    iLoop = 1;
                }
                else if (iRemainder != 0)
                {
                    iLoop = iQuotient + 1;
                }
                else
                {
                    iLoop = iQuotient;
                }
                string stgoutlookdir = "";


                // The directory is prepared even when the folder has no items. The mbox file
                // itself is only created under the Count check below.
                stgoutlookdir = strToCreateDirectory(strPath, iTotal);

                if (pItems.Count > 0)
                {
                    // The mbox file takes the folder's display name and is placed in the prepared
                    // directory. The whole path is then passed through funToMakeDirAcceptable.
                    string destMboxPath = ((stgoutlookdir + "\\" + fs.Name)+".mbox");
                    destMboxPath = funToMakeDirAcceptable(destMboxPath);
                    // Paths longer than 260 characters get the Windows extended-length prefix \\?\
                    // so the file can still be created. The Contains check keeps the prefix from
                    // being added twice.
                    if (destMboxPath.Length > 260)
                    {
                        if (!destMboxPath.Contains("\\\\?\\"))
                        {
                            destMboxPath = "\\\\?\\" + destMboxPath;
                        }
                    }
                    // The writer is passed false for its second argument, and it is disposed after
                    // the batch loops end. An exception before that point leaves it to the outer
                    // catch, which disposes it.
                    writer = new MboxrdStorageWriter(destMboxPath, false);
                    
                    if (pItems.Count > 0)
                    {
                        for (; iLoop > iStart; iStart++)
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            int iInnerFrom = 0;
                            int iInnerTo = 0;
                            // Item indices here are 1-based, matching the Redemption items
                            // collection. For 2500 items the batches cover 1 to 1000, 1001 to
                            // 2000, and 2001 to 2500, the last one being 2001 plus the remainder
                            // of 500, exclusive. With a zero remainder the last batch is a full
                            // 1000.
                            if ((iLoop - 1) == iStart)
                            {
                                if (iRemainder != 0)
                                {
                                    iInnerFrom = (iStart * 1000) + 1;
                                    iInnerTo = iInnerFrom + iRemainder;
                                }
                                else
                                {
                                    iInnerFrom = (iStart * 1000) + 1;
                                    iInnerTo = iInnerFrom + 1000;
                                }
                            }
                            else
                            {
                                iInnerFrom = (iStart * 1000) + 1;
                                iInnerTo = iInnerFrom + 1000;
                            }
                            for (int i = iInnerFrom; i < iInnerTo; i++)
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                // Invoke runs synchronously on the UI thread, so the lambda reads
                                // the current value of i. The progress value therefore runs from 1
                                // up to iTotal.
                                progressBar1.Invoke(new System.Action(() => {
                                    progressBar1.Value = i;
                                }));
                                label1.Invoke(new System.Action(() =>
                                {
                                    label1.Text = "Exporting item No.- " + i + " of " + iTotal;
                                }));
                                
                                // Each item is round-tripped through a Unicode MSG file saved at
                                // the same temp path and overwritten every time. That file is then
                                // loaded as a MailMessage for the mbox writer.
                                RDOMail oMail = pItems[i];

                                try
                                {
                                    oMail.SaveAs(MainFormCustom.m_TempDirectory + "\\TempFile.msg", rdoSaveAsType.olMSGUnicode);
                                    MsgLoadOptions msgoption = new MsgLoadOptions();
                                    MailMessage mail =
                                    MailMessage.Load(MainFormCustom.m_TempDirectory + "\\TempFile.msg", msgoption);

                                    // When a From or To date filter is active, funToFilterDate
                                    // decides per message whether it is written. Otherwise every
                                    // loaded message goes into the file.
                                    if (m_BoolFilterFrom || m_BoolFilterTo)
                                    {
                                        if (funToFilterDate(mail, "mail"))
                                        {
                                            writer.WriteMessage(mail);
                                        }
                                    }
                                    else
                                    {
                                        writer.WriteMessage(mail);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure on one item is logged and shown in a modal message
                                    // box. Invoke waits for the box to close, and then the loop
                                    // continues with the next item.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    objTop.Invoke(new System.Action(() =>
                                    {
                                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }));
                                }
                            }

                        }

                    }
                    writer.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the per-item handler ends this folder's export. It disposes
                // the writer if one was opened. Subfolders are still visited below, provided the
                // folder itself was opened.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (writer != null)
                {
                    writer.Dispose();
                }
                objTop.Invoke(new System.Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }

            // The recursion runs after the try block, so it runs whether or not this folder's own
            // export succeeded.
            if (recursive && fs != null)
            {
                try
                {
                    if (fs.Folders.Count > 0)
                    {

                        RDOFolders localFolders = fs.Folders;

                        // The folders collection is indexed from 1, so offset 0 reads element 1.
                        // localFolders.Count is read again on every pass, after the collection has
                        // been fetched anew.
                        int iFirstIndex = 1;
                        for (int iOffset = 0; iOffset < localFolders.Count; iOffset++)
                        {
                            RDOFolder localFolder = localFolders[iFirstIndex + iOffset];
                            if (m_bool)
                            {
                                break;
                            }
                            // The child path extends the cleaned parent path with the subfolder's
                            // name, with colons removed.
                            string strPathl = strPath + "\\" + localFolder.Name.Replace(":", "");
                            // When a subfolder's entry ID equals this folder's own id, the session
                            // is restarted after a five-second pause. The folder and the subfolder
                            // at the same offset are then fetched again before the call.
                            if (localFolder.EntryID == id)
                            {
                                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                                {
                                    MainFormCustom.m_NS.Logoff();

                                }
                                Thread.Sleep(5000);
                                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);
                                fs = MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);
                                localFolders = fs.Folders;
                                localFolder = localFolders[iFirstIndex + iOffset];

                            }
                            // The recursive call ends with the session logged on again. The old fs
                            // and localFolders are therefore not reused after it.
                            ExportRecurseOutlookToMBOX(localFolder.EntryID, strPathl, strStoreID, recursive);
                            // The call logs off and on again, so the folder and its subfolders are
                            // fetched again from the new session.
                            fs = MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);
                            localFolders = fs.Folders;

                        }
                    }

                }
                catch (Exception ex)
                {
                    // A failure while walking subfolders stops the remaining siblings at this
                    // level. It is logged and shown, and it does not propagate to the caller.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                    objTop.Invoke(new System.Action(() =>
                    {
                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }
            }
        }

        /// <summary>
        /// Opens the OLM file at path into the shared field m_OLM and exports either all top-level
        /// folders or the one folder the tree node stands for. It disposes the storage at the end.
        /// </summary>
        public void ExportRecursiveOlmToMBOX(System.Windows.Forms.TreeNode tr, string id, string path, bool recursive)
        {
            try
            {

                // The target root is m_MainPath joined with the node's full tree path, with colons
                // removed. The parts are trimmed and rejoined in the same way as in the workers.
                string[] splittedarray = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strPath = String.Empty;

                foreach (string name in splittedarray)
                {
                    if (strPath.Equals(String.Empty))
                    {
                        strPath = name.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + name.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                // m_OLM must be set before ExportRecurseOlmToMBOX runs, because the worker
                // extracts every message through this field rather than through the folder object.
                m_OLM = OlmStorage.FromFile(path);

                // A node without a parent is the file's root. Every top-level folder is exported
                // under its own name, and a stop request ends the loop.
                if (tr.Parent == null)
                {

                    foreach (OlmFolder objChild in m_OLM.GetFolders())
                    {
                        if (m_bool)
                        {
                            break;
                        }

                        string strPathNew = strPath + "\\" + objChild.Name.Replace(":", "");
                        ExportRecurseOlmToMBOX(objChild, strPathNew, recursive);

                    }
                }
                else
                {
                    // The final character of id is dropped before splitting. With an id of
                    // "Inbox\Work\", the walk opens Inbox with GetFolder and then its Work
                    // subfolder with GetSubFolder.
                    string[] idarray = id.Substring(0, id.Length - 1).Split('\\');
                    OlmFolder foldIn = null;
                    foreach (string name in idarray)
                    {
                        if (foldIn == null)
                            foldIn = m_OLM.GetFolder(name, true);
                        else
                            foldIn = foldIn.GetSubFolder(name, true);
                    }
                    ExportRecurseOlmToMBOX(foldIn, strPath, recursive);
                }



                // The storage is disposed and the field cleared only after the whole recursion has
                // finished.
                m_OLM.Dispose();
                m_OLM = null;

            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_OLM != null)
                {
                    m_OLM.Dispose();
                }
                objTop.Invoke(new System.Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }

        /// <summary>
        /// Writes one OLM folder to an mbox file and then, if recursive, each subfolder. It reads
        /// messages through the shared m_OLM, which must already be open.
        /// </summary>
        public void ExportRecurseOlmToMBOX(OlmFolder fI, string strfull, bool recursive)
        {
            string[] splittedarray = strfull.Split('\\');
            string strPath = String.Empty;
            MboxrdStorageWriter writer = null;
            try
            {



                foreach (string name in splittedarray)
                {
                    if (strPath.Equals(String.Empty))
                    {
                        strPath = name.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + name.Trim();
                    }
                }
                labelMigratingFolder.Invoke(new System.Action(() =>
                {
                    labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
                }));
                labelMigratingFolder.Invoke(new System.Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                }));
                strPath = funToMakeDirAcceptable(strPath);
                progressBar1.Invoke(new System.Action(() => {
                    progressBar1.Value = 0;
                }));
                iProcessing = 0;

                progressBar1.Invoke(new System.Action(() => {
                    progressBar1.Maximum = 0; ;
                }));



                List<OlmMessageInfo> foundMsgs = null;
                // When either version flag is set, folders with more than 10 messages are cut to
                // the first 10. Smaller folders and unrestricted runs enumerate every message.
                if (fI.MessageCount > 0)
                {
                    if (fI.MessageCount > 10)
                    {
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            foundMsgs = fI.EnumerateMessages(0, 10).ToList();
                        else
                            foundMsgs = fI.EnumerateMessages().ToList();
                    }
                    else
                        foundMsgs = fI.EnumerateMessages().ToList();
                }

                int iTotal = 0;

                if (foundMsgs == null || foundMsgs.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = foundMsgs.Count;
                }

                // Unlike the Outlook and PST paths, the mbox file is created here even when the
                // folder has no messages.
                string strToGenerateFile = strToCreateDirectory(strPath, iTotal) + "\\" + fI.Name + ".mbox";
                strToGenerateFile = funToMakeDirAcceptable(strToGenerateFile);

                if (strToGenerateFile.Length > 260 && !strToGenerateFile.Contains("\\\\?\\"))
                {
                    strToGenerateFile = "\\\\?\\" + strToGenerateFile;
                }
                writer = new MboxrdStorageWriter(strToGenerateFile, false);


                progressBar1.Invoke(new System.Action(() =>
                {
                    progressBar1.Maximum = iTotal;
                }));
                int iQuotient = iTotal / 1000;
                int iRemainder = iTotal % 1000;
                int iStart = 0;
                int iLoop = 0;
                if (iQuotient == 0)
                {
                    iLoop = 1;
                }
                else if (iRemainder != 0)
                {
                    iLoop = iQuotient + 1;
                }
                else
                {
                    iLoop = iQuotient;
                }

                // The batch ranges here are zero-based, because foundMsgs is a List. For 2500
                // messages they are 0 to 999, 1000 to 1999, and 2000 to 2499. For 10 messages, i
                // runs 0 to 9, and the label and progress bar show those same values.
                if (iTotal > 0)
                {
                    for (; iLoop > iStart; iStart++)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        int iInnerFrom = 0;
                        int iInnerTo = 0;
                        if ((iLoop - 1) == iStart)
                        {
                            if (iRemainder != 0)
                            {
                                iInnerFrom = (iStart * 1000);
                                iInnerTo = iInnerFrom + iRemainder;
                            }
                            else
                            {
                                iInnerFrom = (iStart * 1000);
                                iInnerTo = iInnerFrom + 1000;
                            }
                        }
                        else
                        {
                            iInnerFrom = (iStart * 1000);
                            iInnerTo = iInnerFrom + 1000;
                        }
                        for (int i = iInnerFrom; i < iInnerTo; i++)
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            progressBar1.Invoke(new Action(() =>
                            {
                                progressBar1.Value = i;
                            }));
                            label1.Invoke(new Action(() =>
                            {
                                label1.Text = "Exporting item No.- " + i + " of " + iTotal;
                            }));
                            OlmMessageInfo foundMsg = foundMsgs[i];

                            // Extraction and conversion sit outside the per-message try. A failure
                            // in either reaches the outer catch and ends this folder's remaining
                            // messages.
                            MapiMessage msg = m_OLM.ExtractMapiMessage(foundMsg);

                            MailConversionOptions options =
                            new MailConversionOptions();

                            // Conversion keeps the original addresses, embedded message formats
                            // and RTF body content in the MailMessage that is written.
                            options.KeepOriginalEmailAddresses = true;
                            options.PreserveEmbeddedMessageFormat = true;
                            options.PreserveRtfContent = true;

                            MailMessage mail = msg.ToMailMessage(options);

                            try
                            {
                                if (m_BoolFilterFrom || m_BoolFilterTo)
                                {
                                    if (funToFilterDate(mail, "mail"))
                                    {
                                        writer.WriteMessage(mail);
                                    }
                                }
                                else
                                {
                                    writer.WriteMessage(mail);
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                                // A failure with exactly this message text is only logged. Any
                                // other text is also shown in a modal box, and the loop then goes
                                // on to the next message.
                                if (ex.Message != "Unable to read beyond the end of the stream.")
                                {
                                    objTop.Invoke(new Action(() =>
                                    {
                                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }));
                                }
                            }
                        }

                    }
                }
                writer.Dispose();
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (writer != null)
                {
                    writer.Dispose();
                }
                // After a failure of this folder, the method returns without visiting subfolders,
                // unless the message is the end-of-stream text. In that case the failure stays
                // silent and the recursion below still runs.
                if (ex.Message != "Unable to read beyond the end of the stream.")
                {
                    objTop.Invoke(new Action(() =>
                    {
                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                    return;
                }
            }

            // Each subfolder path extends the cleaned parent path with the subfolder name, with
            // colons removed. A stop request returns at once, with no further siblings visited.
            if (recursive && fI.SubFolders.Count > 0)
            {
                foreach (OlmFolder fls in fI.SubFolders)
                {
                    if (m_bool)
                    {
                        return;
                    }
                    string strPathNew = strPath + "\\" + fls.Name.Replace(":", "");

                    ExportRecurseOlmToMBOX(fls, strPathNew, recursive);
                }
            }
        }

        /// <summary>
        /// Opens the PST file at path into the shared field m_PS and exports either all folders
        /// under the root or the one folder named by the node's tag. It disposes the storage at the
        /// end.
        /// </summary>
        public void ExportRecursivePstToMBOX(System.Windows.Forms.TreeNode tr, string id, string path, bool recursive)
        {
            try
            {
                // The node's Tag must hold a FolderIdGetSet. A Tag of any other type makes the
                // cast throw, which the catch reports.
                FolderIdGetSet objFID = (FolderIdGetSet)tr.Tag;
                string[] splittedarray = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strPath = String.Empty;

                foreach (string name in splittedarray)
                {
                    if (strPath.Equals(String.Empty))
                    {
                        strPath = name.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + name.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                // Any storage still held in m_PS from an earlier call is disposed before the new
                // file is opened.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }


                m_PS = PersonalStorage.FromFile(path);

                if (tr.Parent == null)
                {


                    foreach (FolderInfo objChild in m_PS.RootFolder.GetSubFolders())
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        string strPathNew = strPath + "\\" + objChild.DisplayName.Replace(":", "");
                        ExportRecursePstToMBOX(objChild, strPathNew, recursive);

                    }
                }
                else
                {
                    FolderInfo foldIn = null;
                    // If no folder matches the tag's Id, nothing is exported and no message is
                    // shown.
                    if (m_PS.TryToGetFolderById(objFID.Id, out foldIn))
                    {
                        ExportRecursePstToMBOX(foldIn, strPath, recursive);
                    }

                }

                // The storage is disposed and the field cleared only after the recursion has
                // finished, because the worker extracts messages through m_PS.
                m_PS.Dispose();
                m_PS = null;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                objTop.Invoke(new System.Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }



        /// <summary>
        /// Writes one PST folder to an mbox file and then, if recursive, each subfolder. It reads
        /// messages through the shared m_PS, which must already be open.
        /// </summary>
        public void ExportRecursePstToMBOX(FolderInfo fI, string strfull, bool recursive)
        {
            string[] splittedarray = strfull.Split('\\');
            string strPath = String.Empty;
            MboxrdStorageWriter writer = null;
            try
            {

                foreach (string name in splittedarray)
                {
                    if (strPath.Equals(String.Empty))
                    {
                        strPath = name.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + name.Trim();
                    }
                }
                labelMigratingFolder.Invoke(new System.Action(() =>
                {
                    labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
                }));
                labelMigratingFolder.Invoke(new System.Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                }));
                strPath = funToMakeDirAcceptable(strPath);
                progressBar1.Invoke(new System.Action(() => {
                    progressBar1.Value = 0;
                }));
                iProcessing = 0;

                progressBar1.Invoke(new System.Action(() => {
                    progressBar1.Maximum = 0; ;
                }));
                MessageInfoCollection foundMsgs = null;
                if (fI.ContentCount > 0)
                {
                    // When either version flag is set, folders with more than 25 items are cut to
                    // the first 25 by GetContents(0, 25).
                    if (fI.ContentCount > 25)
                    {
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            foundMsgs = fI.GetContents(0, 25);
                        else
                            foundMsgs = fI.GetContents();
                    }
                    else
                        foundMsgs = fI.GetContents();
                }

                int iTotal = 0;

                if (foundMsgs == null || foundMsgs.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = foundMsgs.Count;
                }

                string strDestFile = "";


                // The directory is prepared for every folder, including empty ones. The mbox file
                // is only created when there is at least one item.
                strDestFile = strToCreateDirectory(strPath, iTotal);

                if (iTotal > 0)
                {
                    string strDN = fI.DisplayName;
                    // The file name is the display name with the characters ?, /, *, <, >, | and :
                    // removed. These replacements run only when the name contains one of the six
                    // characters tested here, so a | is removed only in that case.
                    if (strDN.Contains(':') || strDN.Contains('/') || strDN.Contains('?')
                        || strDN.Contains('*') || strDN.Contains('>') || strDN.Contains('<'))
                    {
                        strDN = strDN.Replace("?", "");
                        strDN = strDN.Replace("/", "");
                        strDN = strDN.Replace("*", "");
                        strDN = strDN.Replace("<", "");
                        strDN = strDN.Replace(">", "");
                        strDN = strDN.Replace("|", "");
                        strDN = strDN.Replace(":", "");
                    }
                    // This file path is built from the cleaned display name and is not passed
                    // through funToMakeDirAcceptable. The long-path prefix rule is the same as in
                    // the other workers.
                    string strToGenerateIndivFile = strDestFile + "\\" + strDN + ".mbox";
                    if (strToGenerateIndivFile.Length > 260 && !strToGenerateIndivFile.Contains("\\\\?\\"))
                    {
                        strToGenerateIndivFile = "\\\\?\\" + strToGenerateIndivFile;
                    }
                    writer = new MboxrdStorageWriter(strToGenerateIndivFile, false);
                    progressBar1.Invoke(new System.Action(() => {
                        progressBar1.Maximum = iTotal;
                    }));
                    int iQuotient = iTotal / 1000;
                    int iRemainder = iTotal % 1000;
                    int iStart = 0;
                    int iLoop = 0;
                    if (iQuotient == 0)
                    {
                        iLoop = 1;
                    }
                    else if (iRemainder != 0)
                    {
                        iLoop = iQuotient + 1;
                    }
                    else
                    {
                        iLoop = iQuotient;
                    }


                    if (iTotal > 0)
                    {
                        for (; iLoop > iStart; iStart++)
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            int iInnerFrom = 0;
                            int iInnerTo = 0;
                            // The batch ranges are zero-based indices into the
                            // MessageInfoCollection. For 1500 items they are 0 to 999 and then
                            // 1000 to 1499.
                            if ((iLoop - 1) == iStart)
                            {
                                if (iRemainder != 0)
                                {
                                    iInnerFrom = (iStart * 1000);
                                    iInnerTo = iInnerFrom + iRemainder;
                                }
                                else
                                {
                                    iInnerFrom = (iStart * 1000);
                                    iInnerTo = iInnerFrom + 1000;
                                }
                            }
                            else
                            {
                                iInnerFrom = (iStart * 1000);
                                iInnerTo = iInnerFrom + 1000;
                            }
                            for (int i = iInnerFrom; i < iInnerTo; i++)
                            {
                                if (m_bool)
                                {
                                    break;
                                }

                                progressBar1.Invoke(new Action(() =>
                                {
                                    progressBar1.Value = i;
                                }));
                                label1.Invoke(new Action(() =>
                                {
                                    label1.Text = "Exporting item No.- " + i + " of " + iTotal;
                                }));
                                MessageInfo foundMsg = foundMsgs[i];

                                // Extraction and conversion are outside the per-item try. A
                                // failure in either reaches the outer catch and stops this
                                // folder's remaining items.
                                MapiMessage msg = m_PS.ExtractMessage(foundMsg);

                                MailConversionOptions options =
                                new MailConversionOptions();

                                options.KeepOriginalEmailAddresses = true;
                                options.PreserveEmbeddedMessageFormat = true;
                                options.PreserveRtfContent = true;

                                MailMessage mail = msg.ToMailMessage(options);

                                try
                                {
                                    if (m_BoolFilterFrom || m_BoolFilterTo)
                                    {

                                        if (funToFilterDate(mail, "mail"))
                                        {
                                            writer.WriteMessage(mail);
                                        }
                                    }
                                    else
                                    {
                                        writer.WriteMessage(mail);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    // Only failures whose message is not the end-of-stream text
                                    // are shown to the user. All failures are logged, and the loop
                                    // continues with the next item.
                                    if (ex.Message != "Unable to read beyond the end of the stream.")
                                    {
                                        objTop.Invoke(new Action(() =>
                                        {
                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }));
                                    }
                                }
                            }

                        }


                    }
                    writer.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (writer != null)
                {
                    writer.Dispose();
                }
                // Apart from the end-of-stream case, a failure returns before the subfolders are
                // visited. With that message, the recursion still runs after logging.
                if (ex.Message != "Unable to read beyond the end of the stream.")
                {
                    objTop.Invoke(new Action(() =>
                    {
                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                    return;
                }
            }


            // Subfolders are visited depth first. Each child path extends the cleaned parent path
            // with the child's display name, with colons removed.
            if (recursive && fI.HasSubFolders)
            {

                foreach (FolderInfo fls in fI.GetSubFolders())
                {
                    if (m_bool)
                    {
                        return;
                    }
                    string strPathNew = strPath + "\\" + fls.DisplayName.Replace(":", "");

                    ExportRecursePstToMBOX(fls, strPathNew, recursive);
                }
            }
        }

        /// <summary>
        /// Builds the target path for an EML folder node under m_MainPath, with colons removed and
        /// parts trimmed. It passes that path and the source path to ExportRecurseEMLFolderToMBOX.
        /// </summary>
        public void ExportRecursiveEMLFolderToMBOX(System.Windows.Forms.TreeNode tr, string path, bool recursive)
        {

            try
            {
                string[] splittedarray = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strPath = String.Empty;

                foreach (string name in splittedarray)
                {
                    if (strPath.Equals(String.Empty))
                    {
                        strPath = name.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + name.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                // Note the argument order: the target path comes first and the source folder path
                // second.
                ExportRecurseEMLFolderToMBOX(strPath, path, recursive);

            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }

        /// <summary>
        /// Builds the target path for an EMLX folder node in the same way as the EML entry. It
        /// hands the path and the source to ExportRecurseEMLXFolderToMBOX.
        /// </summary>
        public void ExportRecursiveEMLXFolderToMBOX(System.Windows.Forms.TreeNode tr, string path, bool recursive)
        {

            try
            {
                string[] splittedarray = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strPath = String.Empty;

                foreach (string name in splittedarray)
                {
                    if (strPath.Equals(String.Empty))
                    {
                        strPath = name.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + name.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                // Failures thrown out of the worker are caught below, logged and shown in a modal
                // message box, and are not rethrown.
                ExportRecurseEMLXFolderToMBOX(strPath, path, recursive);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }
    }
}
