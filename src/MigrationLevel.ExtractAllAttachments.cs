/*
 * Walks the checked folder nodes under each root in MainFormCustom.m_ListRoot and saves the
 * attachments of their messages to disk, reading OST/PST, EML, EMLX, MSG, OLM and MBOX sources
 * through Aspose.Email and "Outlook" profile folders through Redemption. Each node is either
 * handed, with its subtree, to a recursive or search exporter, or has its own items read here,
 * filtered by the extension settings in ExtractAttachments and written through
 * FunToSaveAttachmentUnique into the folder that strToCreateDirectory returns. The loops share the
 * m_bool stop flag, the m_PS and m_OLM storage fields and the CForLaunchUp flags that cap item
 * counts and record used sources in the registry. Every control update goes through Invoke. Nested
 * try blocks keep a failure at the level of one attachment, one message, one folder or the whole
 * run; each failure is logged with WriteLog and most are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Redemption;
using Aspose.Email.Mapi;
using Exception = System.Exception;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Mbox;
using MapiAttachment = Aspose.Email.Mapi.MapiAttachment;
using Attachment = Aspose.Email.Attachment;
using MailMessage = Aspose.Email.MailMessage;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Takes no arguments and returns nothing: its results are the saved attachment files, the
        /// progress bar, the two status labels and the button caption. It reads the tree, the
        /// output root MainFormCustom.m_MainPath and the filter statics in ExtractAttachments, and
        /// it sets m_PS back to null before it finishes normally. Because every control change is
        /// sent through Invoke, it can run from a worker thread as well as from the UI thread.
        /// </summary>
        public void ExtractAllAttachments()
        {
            // This outer try covers everything in the method, including the registry writes and
            // the building of the node lists, which have no try of their own. A failure in those
            // parts ends the whole run in the catch at the bottom.
            try
            {
                // Control.Invoke runs the delegate on the thread that owns the control and waits
                // until it finishes. For that reason, each progress or label change in this method
                // is complete before the next line runs.
                progressBar1.Invoke(new Action(delegate
                {
                    progressBar1.Minimum = 0;
                }));
                // Clears the stop flag before the run starts. The flag is read at the start of
                // each root, each node, each 1000-item chunk and each item in the chunked loops.
                // When it is set, those loops break, and the closing block reports an abort
                // instead of completion.
                m_bool = false;

                // Each top-level node is one loaded source, such as a store, a file or a disk
                // folder. All of the work for that source, from the registry record to the
                // attachment export of its checked folders, is done before the loop moves on to
                // the next root.
                foreach (TreeNode trProcessingNode in MainFormCustom.m_ListRoot)
                {


                    // Checked once for each root, so a stop request that is seen here skips all
                    // remaining sources. A stop request that arrives during a root is handled by
                    // the inner checks.
                    if (m_bool)
                    {
                        break;
                    }
                    // The Tag of each root node must hold a FolderIdGetSet. If it does not, the
                    // cast throws and the whole run ends in the outer catch. Type selects the
                    // branch, and RootID names the source in the used-files record.
                    FolderIdGetSet fgSet = (FolderIdGetSet)trProcessingNode.Tag;

                    // The used-files record is kept only when neither the free flag nor the
                    // expired flag is set. In the free or expired case, nothing is written to the
                    // registry here, and the item caps further down apply instead.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        // At root level, only the "Outlook" and "OST/PST" sources are recorded.
                        // "MBOX File" nodes get the same record further down, when they are
                        // reached one by one. Other types are never recorded.
                        if (fgSet.Type.Equals("Outlook") || fgSet.Type.Equals("OST/PST"))
                        {
                            // The Contains test makes the record grow by at most one entry for
                            // each distinct RootID. A source that was already recorded, in this
                            // run or earlier, writes nothing again.
                            if (!CForLaunchUp.m_UsedFiles.Contains(fgSet.RootID))
                            {
                                // Opened with writable set to true, because SetValue is called on
                                // it below. RegistryKey.OpenSubKey returns null when the key does
                                // not exist, and that null is what selects the fallback path.
                                RegistryKey rkSoftware = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                // When the key is not found in the native view, the same name is
                                // tried under WOW6432Node. That is where the 32-bit registry view
                                // of HKLM\SOFTWARE lives on 64-bit Windows.
                                if (rkSoftware == null)
                                {
                                    rkSoftware = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                }

                                // The same record is also written under HKEY_CURRENT_USER, so the
                                // list is stored in two places with the same value.
                                RegistryKey regCurrentUser = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);

                                // The new RootID is added before the list is serialized, so the
                                // value written below already contains it.
                                CForLaunchUp.m_UsedFiles.Add(fgSet.RootID);
                                // Builds a string from the whole used-files list. Each entry is
                                // encrypted on its own, and the results are joined with "_". With
                                // entries A and B, the string becomes Enc(A) + "_" + Enc(B).
                                string setToReg = "";

                                foreach (string s in CForLaunchUp.m_UsedFiles)
                                {
                                    string str = s;
                                    // The IV and key come from funToIV and funToAESKEY, and these
                                    // same two calls are used for both encryption layers.
                                    str = AesOperation.Encrypt(str, funToIV(), funToAESKEY());
                                    // The empty-string test stops a leading separator. The first
                                    // entry starts the string, and each later entry is appended
                                    // after "_". With a single entry, the string has no separator
                                    // at all.
                                    if (setToReg == "")
                                    {
                                        setToReg = str;
                                    }
                                    else
                                    {
                                        setToReg = setToReg + "_" + str;
                                    }
                                }
                                // The joined string is encrypted a second time as a whole. The
                                // stored value is therefore Enc(Enc(A) + "_" + Enc(B)), not a
                                // plain list of single entries.
                                setToReg = AesOperation.Encrypt(setToReg, funToIV(), funToAESKEY());
                                // The same value "v11" is written to both keys, the local-machine
                                // key first. If the local-machine write throws, the current-user
                                // write does not run, and the exception ends the run in the outer
                                // catch.
                                rkSoftware.SetValue("v11", setToReg);
                                regCurrentUser.SetValue("v11", setToReg);
                            }
                        }
                    }
                    // Builds the list of folder nodes to process for this root. StateImageIndex 1
                    // means the node itself is processed. StateImageIndex 2 means the node is
                    // processed and its child nodes are also searched for checked folders. Any
                    // other state adds only what FindCheckedNodesOthers finds among the children.
                    // An OLM file has no recursive routine below, so each of its checked folders,
                    // at any depth, is collected and read on its own by the per-folder OLM block.
                    List<TreeNode> list = new List<TreeNode>();
                    if (fgSet.Type.Equals("OLM"))
                        MainFormCustom.FindCheckedNodes(list, trProcessingNode.Nodes);
                    else if (trProcessingNode.StateImageIndex == 1 || trProcessingNode.StateImageIndex == 2)
                    {
                        if (trProcessingNode.StateImageIndex == 1)
                        {
                            list.Add(trProcessingNode);
                            // The dispatcher below has no case for "MBOX Folder", in either the
                            // state-1 path or the per-folder path. For such a node, only the
                            // checked children collected here produce output.
                            if (((FolderIdGetSet)trProcessingNode.Tag).Type == "MBOX Folder" && trProcessingNode.Nodes.Count > 0)
                                FindCheckedNodesOthers(list, trProcessingNode.Nodes);
                        }
                        else
                        {
                            // State 2 adds the node and then searches its children. Checked
                            // descendants therefore reach the loop below as separate entries after
                            // their parent.
                            list.Add(trProcessingNode);
                            FindCheckedNodesOthers(list, trProcessingNode.Nodes);
                        }
                    }
                    else
                    {
                        // The root itself is not added here. If the search finds no checked child,
                        // the list stays empty and the root produces no work.
                        FindCheckedNodesOthers(list, trProcessingNode.Nodes);
                    }
                    // Each collected node is handled in one of two ways. State 1 goes to the
                    // recursive exporters. Any other state exports only that folder's own items,
                    // for a root only when it is a disk folder.
                    foreach (TreeNode tr in list)
                    {
                        // This try is for one node. A failure that is not caught closer in is
                        // logged and shown, and the loop then continues with the next node in the
                        // list.
                        try
                        {
                            // A stop that is seen here skips the rest of this root's list. The
                            // root check above then ends the run.
                            if (m_bool)
                            {
                                break;
                            }

                            // The label and its tooltip show the tree path of the node before any
                            // work starts. Several branches below replace this text with the file
                            // system path.
                            labelMigratingFolder.Invoke(new Action(delegate
                            {
                                labelMigratingFolder.Text = tr.FullPath;
                            }));
                            labelMigratingFolder.Invoke(new Action(delegate
                            {
                                toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath);
                            }));

                            // The bar is cleared, and its Maximum is set to 0 for each node, so a
                            // node with no items leaves an empty bar. The branches below raise
                            // Maximum to their own item count once they know it.
                            progressBar1.Invoke(new Action(delegate
                            {
                                progressBar1.Value = 0;
                            }));
                            iProcessing = 0;
                            progressBar1.Invoke(new Action(delegate
                            {
                                progressBar1.Maximum = 0;
                            }));
                            // The Tag of the current node gives the source file or folder in Path,
                            // the item id in Id, and for "Outlook" nodes the store in StoreId.
                            FolderIdGetSet objGS = (FolderIdGetSet)tr.Tag;

                            // State 1 means the whole subtree is exported. Each type is handed to
                            // its own recursive or search routine. OLM has none: its folders go
                            // to the per-folder path below.
                            if (tr.StateImageIndex == 1 && !objGS.Type.Equals("OLM"))
                            {

                                if (objGS.Type.Equals("OST/PST"))
                                {

                                    // The PST exporter receives the tree node, the folder id
                                    // inside the store and the path of the store file.
                                    ExtractRecursivePST(tr, objGS.Id, objGS.Path);
                                }
                                else if (objGS.Type.Equals("EML Folder"))
                                {
                                    // The disk-folder exporters for EML, EMLX and MSG receive only
                                    // the node and its folder path, because there is no store id
                                    // to resolve.
                                    ExportRecursiveEMLFolder(tr, objGS.Path);
                                }
                                else if (objGS.Type.Equals("EMLX Folder"))
                                {
                                    ExportRecursiveEMLXFolder(tr, objGS.Path);
                                }
                                else if (objGS.Type.Equals("MSG Folder"))
                                {
                                    ExportRecursiveMSGFolder(tr, objGS.Path);
                                }
                                else if (objGS.Type.Equals("MBOX File"))
                                {
                                    // This is the same used-files record as at root level, but
                                    // keyed on the RootID of this MBOX node. It runs for paid,
                                    // non-expired runs before ExportMBOXFolder, so the record is
                                    // written even if the export fails.
                                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                    {
                                        if (objGS.Type.Equals("MBOX File") && !CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                                        {
                                            RegistryKey rkSoftware = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                            if (rkSoftware == null)
                                            {
                                                rkSoftware = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                            }

                                            RegistryKey regCurrentUser = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);

                                            // As at root level, the new RootID goes into the list
                                            // before serialization. For example, a list holding X
                                            // gets Y added, and the stored value becomes
                                            // Enc(Enc(X) + "_" + Enc(Y)).
                                            CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                            string setToReg = "";
                                            foreach (string s in CForLaunchUp.m_UsedFiles)
                                            {
                                                string str = s;
                                                str = AesOperation.Encrypt(str, funToIV(), funToAESKEY());
                                                if (setToReg == "")
                                                {
                                                    setToReg = str;
                                                }
                                                else
                                                {
                                                    setToReg = setToReg + "_" + str;
                                                }
                                            }
                                            setToReg = AesOperation.Encrypt(setToReg, funToIV(), funToAESKEY());
                                            rkSoftware.SetValue("v11", setToReg);
                                            regCurrentUser.SetValue("v11", setToReg);
                                        }
                                    }
                                    // The MBOX exporter receives the node id and the path of the
                                    // mbox file.
                                    ExportMBOXFolder(tr, objGS.Id, objGS.Path);
                                }
                                else if (objGS.Type.Equals("Outlook"))
                                {
                                    // An "Outlook" node is resolved through its store id and
                                    // folder id, not through a file path.
                                    ExtractRecursiveOutlook(tr, objGS.Id, objGS.StoreId);
                                }
                                else if (objGS.Type.Equals("EML File"))
                                {
                                    // The "File" node types go to the search exporters, which
                                    // receive only the tree node. The per-folder path below uses
                                    // the same calls, so these types are handled the same way in
                                    // both paths.
                                    ExportSearchEMLFolder(tr);
                                }
                                else if (objGS.Type.Equals("EMLX File"))
                                {
                                    ExportSearchEMLXFolder(tr);
                                }
                                else if (objGS.Type.Equals("MSG File"))
                                {
                                    ExportSearchMSGFolder(tr);
                                }
                            }
                            else
                            {
                                // A root is read here for its own items only when it is a
                                // disk folder, as the roots of stores hold none. Its checked
                                // children, collected into the list, follow one at a time.
                                if (tr.Parent != null || objGS.Type.EndsWith(" Folder"))
                                {
                                    // Each type branch below reads only this folder's own items
                                    // and not its subfolders. Checked subfolders were already
                                    // added to the list as their own entries.
                                    if (objGS.Type.Equals("OST/PST"))
                                    {
                                        try
                                        {
                                            // The output path repeats the tree path under the
                                            // output root, with colons removed, because a colon is
                                            // not allowed in a Windows path segment. For example,
                                            // a node text "Store: Main" becomes "Store Main".
                                            string strPath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                                            // funToMakeDirAcceptable adjusts the path before it is
                                            // used as a directory. Its result, not the raw path,
                                            // is what strToCreateDirectory receives.
                                            strPath = funToMakeDirAcceptable(strPath);
                                            // The store file is opened again for each PST folder.
                                            // Any storage still held in m_PS is disposed first, so
                                            // only one PST handle is held at a time.
                                            if (m_PS != null)
                                            {
                                                m_PS.Dispose();
                                            }
                                            m_PS = PersonalStorage.FromFile(objGS.Path);
                                            // The folder is looked up by its id in the store that
                                            // was just opened. If the lookup does not return a
                                            // folder, objchild stays null, and the ContentCount
                                            // read below throws into this branch's catch.
                                            m_PS.TryToGetFolderById(objGS.Id, out FolderInfo objchild);
                                            MessageInfoCollection coll = null;
                                            // A folder with no items leaves coll null. The null
                                            // test below then gives a total of 0, so only the
                                            // output folder is prepared and no messages are read.
                                            if (objchild.ContentCount > 0)
                                            {
                                                // In a free or expired run, a folder with more than
                                                // 25 items gives only the first 25. For example,
                                                // with 40 items, GetContents(0, 25) returns items 0
                                                // to 24. Folders with 25 or fewer items are read in
                                                // full in every case.
                                                if (objchild.ContentCount > 25)
                                                {
                                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                    {
                                                        coll = objchild.GetContents(0, 25);
                                                    }
                                                    else
                                                    {
                                                        coll = objchild.GetContents();
                                                    }
                                                }
                                                else
                                                {
                                                    coll = objchild.GetContents();
                                                }
                                            }
                                            // iTotal is the number of items that will really be
                                            // processed, so the free cap is already included. It
                                            // sizes both the output folder request and the
                                            // progress bar.
                                            int iTotal = 0;
                                            if (coll == null || coll.Count == 0)
                                            {
                                                iTotal = 0;
                                            }
                                            else
                                            {
                                                iTotal = coll.Count;
                                            }
                                            string strFolderPath = "";
                                            // The directory is requested even for an empty folder,
                                            // because strToCreateDirectory is called before the
                                            // item test. Its returned path is the base for every
                                            // attachment file saved from this folder.
                                            strFolderPath = strToCreateDirectory(strPath, iTotal);

                                            if (coll != null && coll.Count > 0)
                                            {
                                                progressBar1.Invoke(new Action(delegate
                                                {
                                                    progressBar1.Maximum = iTotal;
                                                }));
                                                // Splits the items into chunks of 1000. For 2500
                                                // items, LTotal is 2 and remainder is 500, so there
                                                // are 3 chunks. For 2000 items there are 2 chunks,
                                                // and for 300 items there is 1.
                                                int LTotal = iTotal / 1000; ;
                                                int remainder = iTotal % 1000;
                                                int intIterator = 0;
                                                int subLoopTotal = 0;
                                                if (LTotal == 0)
                                                {
                                                    subLoopTotal = 1;
                                                }
                                                else
                                                {
                                                    if (remainder != 0)
                                                    {
                                                        subLoopTotal = LTotal + 1;
                                                    }
                                                    else
                                                    {
                                                        subLoopTotal = LTotal;
                                                    }
                                                }
                                                // For each chunk, the stop flag is checked and an
                                                // index range is worked out. The inner loop then
                                                // reads coll at those indexes.
                                                for (; subLoopTotal > intIterator; intIterator++)
                                                {
                                                    if (m_bool)
                                                    {
                                                        break;
                                                    }
                                                    int loopStart = 0;
                                                    int loopEnd = 0;
                                                    // Only the last chunk can be short. With 2500 items,
                                                    // the ranges are 0 to 1000, 1000 to 2000 and 2000 to
                                                    // 2500, always with the end excluded. With 2000
                                                    // items, the last range is 1000 to 2000, and with
                                                    // 300 items the only range is 0 to 300.
                                                    if (subLoopTotal - 1 == intIterator)
                                                    {
                                                        if (remainder != 0)
                                                        {
                                                            loopStart = intIterator * 1000;
                                                            loopEnd = loopStart + remainder;
                                                        }
                                                        else
                                                        {
                                                            loopStart = intIterator * 1000;
                                                            loopEnd = loopStart + 1000;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        loopStart = (intIterator * 1000);
                                                        loopEnd = loopStart + 1000;
                                                    }
                                                    // The indexes start at 0 because
                                                    // MessageInfoCollection is indexed from 0. The bar
                                                    // shows i, so the last item sets the value to iTotal
                                                    // - 1.
                                                    for (int i = loopStart; i < loopEnd; i++)
                                                    {
                                                        if (m_bool)
                                                        {
                                                            break;
                                                        }
                                                        // The delegate captures the loop variable i. Because
                                                        // Invoke waits for the delegate to finish, the bar
                                                        // and the label read the current value before i
                                                        // changes.
                                                        progressBar1.Invoke(new Action(delegate
                                                        {
                                                            progressBar1.Value = i;
                                                        }));
                                                        label1.Invoke(new Action(delegate
                                                        {
                                                            label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                                        }));
                                                        // Only the MessageInfo entry is taken from the
                                                        // collection. The attachments are then pulled
                                                        // through the open store, so m_PS must stay open for
                                                        // the whole chunk loop.
                                                        MessageInfo objItem = coll[i];
                                                        // The attachments of a single item are read by
                                                        // m_PS.ExtractAttachments, which is called with the
                                                        // entry that coll[i] returned. A failure in this
                                                        // call is not caught per item, so it ends the whole
                                                        // folder in the branch catch.
                                                        MapiAttachmentCollection attachments = m_PS.ExtractAttachments(objItem);
                                                        if (attachments.Count != 0)
                                                        {
                                                            foreach (MapiAttachment attachment in attachments)
                                                            {
                                                                // In this branch, only LongFileName is tested and
                                                                // used. An attachment whose long name is null or
                                                                // empty is skipped without a message.
                                                                if (!string.IsNullOrEmpty(attachment.LongFileName))
                                                                {
                                                                    // When the filter is on, m_BoolInclude picks the
                                                                    // mode. In include mode, only extensions listed in
                                                                    // m_ExtFilter are saved. In exclude mode, only
                                                                    // extensions that are not listed are saved. When the
                                                                    // filter is off, every named attachment is saved.
                                                                    if (ExtractAttachments.m_BoolFilter)
                                                                    {
                                                                        if (ExtractAttachments.m_BoolInclude)
                                                                        {
                                                                            // Include mode: found starts false and becomes true
                                                                            // when any entry matches. With an empty filter list,
                                                                            // nothing is saved in this mode.
                                                                            bool found = false;
                                                                            foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                            {
                                                                                // The comparison ignores case under the current
                                                                                // culture, so the output of GetExtension and the
                                                                                // filter entries match whatever their case. The loop
                                                                                // goes on after a match, but that does not change
                                                                                // the result.
                                                                                if (GetExtension(attachment.LongFileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                                {
                                                                                    found = true;
                                                                                }
                                                                            }
                                                                            if (found)
                                                                            {
                                                                                try
                                                                                {
                                                                                    // Each character that is invalid in a Windows file
                                                                                    // name is replaced with '_', one character at a
                                                                                    // time. For example, "a/b?.pdf" becomes "a_b_.pdf".
                                                                                    // The name is cleaned only, not shortened.
                                                                                    string attachmentName = attachment.LongFileName;
                                                                                    foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                                    {
                                                                                        if (attachmentName.Contains(myChar))
                                                                                        {
                                                                                            attachmentName = attachmentName.Replace(myChar, '_');
                                                                                        }
                                                                                    }
                                                                                    // An attachment with no BinaryData is skipped. The
                                                                                    // second argument of FunToSaveAttachmentUnique tells
                                                                                    // it which kind of attachment object it receives:
                                                                                    // "MSG" for MapiAttachment and "MAILMESSAGE" for the
                                                                                    // Attachment type used in the OLM branch.
                                                                                    if (attachment.BinaryData != null)
                                                                                    {
                                                                                        FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName,"MSG", attachment);
                                                                                    }
                                                                                }
                                                                                catch (Exception exp)
                                                                                {
                                                                                    // A failure while saving one attachment is logged
                                                                                    // and shown, and the loop moves on to the next
                                                                                    // attachment. Because Invoke waits, the extraction
                                                                                    // pauses until the message box is closed.
                                                                                    Exception ex = exp;
                                                                                    WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                                    objTop.Invoke(new Action(delegate
                                                                                    {
                                                                                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                                    }));
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Exclude mode: found starts true and turns false on
                                                                            // any match. With an empty filter list, every named
                                                                            // attachment is saved.
                                                                            bool found = true;

                                                                            foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                            {

                                                                                if (GetExtension(attachment.LongFileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                                {
                                                                                    found = false;
                                                                                }
                                                                            }
                                                                            if (found)
                                                                            {
                                                                                try
                                                                                {
                                                                                    // Here the name is cleaned and saved in the same way
                                                                                    // as in include mode.
                                                                                    string attachmentName = attachment.LongFileName;
                                                                                    foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                                    {
                                                                                        if (attachmentName.Contains(myChar))
                                                                                        {
                                                                                            attachmentName = attachmentName.Replace(myChar, '_');
                                                                                        }
                                                                                    }
                                                                                    if (attachment.BinaryData != null)
                                                                                    {
                                                                                        FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName,"MSG", attachment);
                                                                                    }
                                                                                }
                                                                                catch (Exception exp)
                                                                                {
                                                                                    Exception ex = exp;
                                                                                    WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                                    objTop.Invoke(new Action(delegate
                                                                                    {
                                                                                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                                    }));
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // With the filter off, every attachment that has a
                                                                        // long name and binary data is saved, with the same
                                                                        // name cleaning as in the filtered modes.
                                                                        try
                                                                        {
                                                                            string attachmentName = attachment.LongFileName;
                                                                            foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                            {
                                                                                if (attachmentName.Contains(myChar))
                                                                                {
                                                                                    attachmentName = attachmentName.Replace(myChar, '_');
                                                                                }
                                                                            }
                                                                            if (attachment.BinaryData != null)
                                                                            {
                                                                                FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName,"MSG", attachment);
                                                                            }
                                                                        }
                                                                        catch (Exception exp)
                                                                        {
                                                                            Exception ex = exp;
                                                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                            objTop.Invoke(new Action(delegate
                                                                            {
                                                                                System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                            }));
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // The storage is released as soon as the folder's
                                                // items are finished, so the next folder starts with
                                                // no open handle. A folder with no items skips this
                                                // step, and the release after the main loop covers
                                                // that case.
                                                m_PS.Dispose();
                                                m_PS = null;
                                            }
                                        }
                                        catch (Exception exp)
                                        {
                                            // A failure at folder level ends only this PST folder.
                                            // The storage is disposed, but m_PS keeps the
                                            // reference until the next folder or the end of the
                                            // run replaces or clears it.
                                            Exception ex = exp;
                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            if (m_PS != null)
                                            {
                                                m_PS.Dispose();
                                            }

                                            // Only an exception whose message equals this exact
                                            // text is logged and not shown. Every other message
                                            // also opens a box on the UI thread.
                                            if (ex.Message != "Unable to read beyond the end of the stream.")
                                            {
                                                objTop.Invoke(new Action(delegate
                                                {
                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }));
                                            }
                                        }
                                    }
                                    else if (objGS.Type.Equals("EMLX Folder"))
                                    {
                                        try
                                        {
                                            // Builds the output path from the tree path, as in the
                                            // PST branch. Files are read from objGS.Path on disk,
                                            // not from the tree path.
                                            string strPath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                                            strPath = funToMakeDirAcceptable(strPath);
                                            // For disk-folder types, the label and tooltip are
                                            // replaced with the source folder path on disk, in
                                            // place of the tree path set at the start of the node.
                                            labelMigratingFolder.Invoke(new Action(delegate
                                            {
                                                labelMigratingFolder.Text = objGS.Path;
                                            }));
                                            labelMigratingFolder.Invoke(new Action(delegate
                                            {
                                                toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                            }));
                                            string strFolderPath = "";
                                            // The search pattern has a four-character extension,
                                            // so Directory.GetFiles matches ".emlx" names only.
                                            // The folder is listed once to count the files and
                                            // once more to loop over them.
                                            string extension = "*.emlx";

                                            int iTotal = Directory.GetFiles(objGS.Path, extension).Length;
                                            // The count that is passed here is the full file
                                            // count, even in a free or expired run where the loop
                                            // stops after 25 files.
                                            strFolderPath = strToCreateDirectory(strPath, iTotal);
                                            // iCnt numbers the files from 1. The bar and the label
                                            // show that number, so the bar reaches iTotal on the
                                            // last file.
                                            int iCnt = 1;
                                            progressBar1.Invoke(new Action(delegate
                                            {
                                                progressBar1.Maximum = iTotal;
                                            }));
                                            foreach (string file in Directory.GetFiles(objGS.Path, extension))
                                            {
                                                // In a free or expired run, the loop stops before
                                                // the 26th file, so at most 25 files are read. Paid
                                                // runs read every matching file.
                                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                {
                                                    if (iCnt > 25)
                                                    {
                                                        break;
                                                    }
                                                }
                                                progressBar1.Invoke(new Action(delegate
                                                {
                                                    progressBar1.Value = iCnt;
                                                }));
                                                label1.Invoke(new Action(delegate
                                                {
                                                    label1.Text = "Exporting item No.- " + iCnt + " of " + iTotal;
                                                }));
                                                // The EMLX load keeps embedded messages in their
                                                // original format, so an attached message comes out
                                                // as an attachment of that message, not as converted
                                                // content.
                                                Aspose.Email.EmlxLoadOptions options = new Aspose.Email.EmlxLoadOptions();
                                                options.PreserveEmbeddedMessageFormat = true;
                                                // A message that fails to load is logged and shown,
                                                // and the loop moves on to the next file.
                                                MapiAttachmentCollection attachments = null;
                                                try
                                                {
                                                    attachments = MapiMessage.Load(file, options).Attachments;
                                                }
                                                catch (Exception exp)
                                                {
                                                    Exception ex = exp;
                                                    WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(delegate
                                                    {
                                                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }));
                                                }
                                                // After a failed load, attachments stays null, and
                                                // this test skips straight to the next file. A
                                                // message with no attachments is skipped the same
                                                // way.
                                                if (attachments != null && attachments.Count != 0)
                                                {

                                                    foreach (MapiAttachment attachment in attachments)
                                                    {
                                                        // In the disk-file branches, the FileName of the
                                                        // attachment is tested and used, not its
                                                        // LongFileName, and the Content of the attachment
                                                        // stands in for BinaryData.
                                                        if (!string.IsNullOrEmpty(attachment.FileName))
                                                        {
                                                            if (ExtractAttachments.m_BoolFilter)
                                                            {
                                                                if (ExtractAttachments.m_BoolInclude)
                                                                {
                                                                    bool found = false;
                                                                    foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                    {

                                                                        if (GetExtension(attachment.FileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                        {
                                                                            found = true;
                                                                        }
                                                                    }
                                                                    if (found)
                                                                    {
                                                                        try
                                                                        {
                                                                            string attachmentName = attachment.FileName;
                                                                            foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                            {
                                                                                if (attachmentName.Contains(myChar))
                                                                                {
                                                                                    attachmentName = attachmentName.Replace(myChar, '_');
                                                                                }
                                                                            }
                                                                            // An attachment with null Content is skipped without
                                                                            // a message, and the rest of the attachments in this
                                                                            // message are still processed.
                                                                            if (attachment.Content != null)
                                                                            {
                                                                                FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName,"MSG", attachment);
                                                                            }
                                                                        }
                                                                        catch (Exception exp)
                                                                        {
                                                                            Exception ex = exp;
                                                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                            objTop.Invoke(new Action(delegate
                                                                            {
                                                                                System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                            }));
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    bool found = true;
                                                                    foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                    {

                                                                        if (GetExtension(attachment.FileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                        {
                                                                            found = false;
                                                                        }
                                                                    }
                                                                    if (found)
                                                                    {
                                                                        try
                                                                        {
                                                                            string attachmentName = attachment.FileName;
                                                                            foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                            {
                                                                                if (attachmentName.Contains(myChar))
                                                                                {
                                                                                    attachmentName = attachmentName.Replace(myChar, '_');
                                                                                }
                                                                            }
                                                                            if (attachment.Content != null)
                                                                            {
                                                                                FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName,"MSG", attachment);
                                                                            }
                                                                        }
                                                                        catch (Exception exp)
                                                                        {
                                                                            Exception ex = exp;
                                                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                            objTop.Invoke(new Action(delegate
                                                                            {
                                                                                System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                            }));
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                try
                                                                {
                                                                    string attachmentName = attachment.FileName;
                                                                    foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                    {
                                                                        if (attachmentName.Contains(myChar))
                                                                        {
                                                                            attachmentName = attachmentName.Replace(myChar, '_');
                                                                        }
                                                                    }
                                                                    if (attachment.Content != null)
                                                                    {
                                                                        FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                    }
                                                                }
                                                                catch (Exception exp)
                                                                {
                                                                    Exception ex = exp;
                                                                    WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                    objTop.Invoke(new Action(delegate
                                                                    {
                                                                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                    }));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // The counter moves on for each file that is
                                                // visited, whether it loaded or not, so the label
                                                // keeps in step with the file list.
                                                iCnt++;
                                            }
                                        }
                                        catch (Exception exp)
                                        {
                                            // A failure in the EMLX folder outside the per-file
                                            // and per-attachment tries ends that folder only. The
                                            // list loop goes on to the next node.
                                            Exception ex = exp;
                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(delegate
                                            {
                                                System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }));
                                        }
                                    }
                                    else if (objGS.Type.Equals("EML Folder"))
                                    {
                                        // This EML branch has no try of its own. A failure outside
                                        // the per-file and per-attachment tries ends this folder
                                        // through the catch of the list loop.
                                        string strPath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                                        strPath = funToMakeDirAcceptable(strPath);
                                        labelMigratingFolder.Invoke(new Action(delegate
                                        {
                                            labelMigratingFolder.Text = objGS.Path;
                                        }));
                                        labelMigratingFolder.Invoke(new Action(delegate
                                        {
                                            toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                        }));
                                        string strFolderPath = "";
                                        string extension = "*.eml";

                                        // A search pattern with a three-character extension also
                                        // matches longer extensions that start with those
                                        // characters, so "*.eml" on its own would also return
                                        // ".emlx" files. The Where clause keeps only names whose
                                        // extension is exactly ".eml", ignoring case.
                                        int iTotal = Directory.GetFiles(objGS.Path, extension).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)).Count();
                                        strFolderPath = strToCreateDirectory(strPath, iTotal);

                                        int iCnt = 1;
                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            progressBar1.Maximum = iTotal;
                                        }));
                                        // The folder is listed again with the same filter, so the
                                        // loop sees the same set of files that was counted above,
                                        // unless the folder changes between the two calls.
                                        foreach (string file in Directory.GetFiles(objGS.Path, extension).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)))
                                        {
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                if (iCnt > 25)
                                                {
                                                    break;
                                                }
                                            }
                                            progressBar1.Invoke(new Action(delegate
                                            {
                                                progressBar1.Value = iCnt;
                                            }));
                                            label1.Invoke(new Action(delegate
                                            {
                                                label1.Text = "Exporting item No.- " + iCnt + " of " + iTotal;
                                            }));

                                            // The EML load keeps TNEF attachments as they are, so
                                            // a TNEF attachment is saved as an attachment and not
                                            // expanded into its parts.
                                            Aspose.Email.EmlLoadOptions options = new Aspose.Email.EmlLoadOptions();
                                            options.PreserveTnefAttachments = true;
                                            // A message that fails to load is logged and shown, and
                                            // the loop moves on to the next file.
                                            MapiAttachmentCollection attachments = null;
                                            try
                                            {
                                                // Each file is loaded as a MapiMessage, so the
                                                // filter and save code below works on MapiAttachment
                                                // objects, as in the EMLX and MSG branches.
                                                attachments = MapiMessage.Load(file, options).Attachments;
                                            }
                                            catch (Exception exp)
                                            {
                                                Exception ex = exp;
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                objTop.Invoke(new Action(delegate
                                                {
                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }));
                                            }
                                            if (attachments != null && attachments.Count != 0)
                                            {

                                                foreach (MapiAttachment attachment in attachments)
                                                {
                                                    // An attachment with no FileName is skipped whatever
                                                    // filter mode is set.
                                                    if (!string.IsNullOrEmpty(attachment.FileName))
                                                    {
                                                        if (ExtractAttachments.m_BoolFilter)
                                                        {
                                                            if (ExtractAttachments.m_BoolInclude)
                                                            {
                                                                bool found = false;
                                                                foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                {

                                                                    if (GetExtension(attachment.FileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                    {
                                                                        found = true;
                                                                    }
                                                                }
                                                                if (found)
                                                                {
                                                                    try
                                                                    {
                                                                        string attachmentName = attachment.FileName;
                                                                        foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                        {
                                                                            if (attachmentName.Contains(myChar))
                                                                            {
                                                                                attachmentName = attachmentName.Replace(myChar, '_');
                                                                            }
                                                                        }
                                                                        if (attachment.Content != null)
                                                                        {
                                                                            // The loaded message goes out of scope after its
                                                                            // attachments are saved. Nothing from it is kept
                                                                            // between files.
                                                                            FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName,"MSG", attachment);
                                                                        }
                                                                    }
                                                                    catch (Exception exp)
                                                                    {
                                                                        Exception ex = exp;
                                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                        objTop.Invoke(new Action(delegate
                                                                        {
                                                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                        }));
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                bool found = true;
                                                                foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                {

                                                                    if (GetExtension(attachment.FileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                    {
                                                                        found = false;
                                                                    }
                                                                }
                                                                if (found)
                                                                {
                                                                    try
                                                                    {
                                                                        string attachmentName = attachment.FileName;
                                                                        foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                        {
                                                                            if (attachmentName.Contains(myChar))
                                                                            {
                                                                                attachmentName = attachmentName.Replace(myChar, '_');
                                                                            }
                                                                        }
                                                                        if (attachment.Content != null)
                                                                        {
                                                                            FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                        }
                                                                    }
                                                                    catch (Exception exp)
                                                                    {
                                                                        Exception ex = exp;
                                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                        objTop.Invoke(new Action(delegate
                                                                        {
                                                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                        }));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            try
                                                            {
                                                                string attachmentName = attachment.FileName;
                                                                foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                {
                                                                    if (attachmentName.Contains(myChar))
                                                                    {
                                                                        attachmentName = attachmentName.Replace(myChar, '_');
                                                                    }
                                                                }
                                                                if (attachment.Content != null)
                                                                {
                                                                    FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                }
                                                            }
                                                            catch (Exception exp)
                                                            {
                                                                Exception ex = exp;
                                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                objTop.Invoke(new Action(delegate
                                                                {
                                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                }));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The file counter moves on after all of the
                                            // attachments of a file are handled. It is the only
                                            // number that the free-version test above reads.
                                            iCnt++;
                                        }
                                    }
                                    else if (objGS.Type.Equals("MSG Folder"))
                                    {
                                        // MSG folders are handled like EML folders, with no try of
                                        // their own. A failure outside the per-file and
                                        // per-attachment tries ends this folder through the catch
                                        // of the list loop.
                                        string strPath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                                        strPath = funToMakeDirAcceptable(strPath);
                                        labelMigratingFolder.Invoke(new Action(delegate
                                        {
                                            labelMigratingFolder.Text = objGS.Path;
                                        }));
                                        labelMigratingFolder.Invoke(new Action(delegate
                                        {
                                            toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                        }));
                                        string strFolderPath = "";
                                        string extension = "*.msg";
                                        // Unlike the EML branch, the count and the loop use the
                                        // raw "*.msg" pattern with no extension filter.
                                        int iTotal = Directory.GetFiles(objGS.Path, extension).Length;
                                        strFolderPath = strToCreateDirectory(strPath, iTotal);

                                        int iCnt = 1;
                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            progressBar1.Maximum = iTotal;
                                        }));
                                        foreach (string file in Directory.GetFiles(objGS.Path, extension))
                                        {
                                            // In a free or expired run, the cap stops the loop
                                            // once iCnt passes 25, which is the same 25-file limit
                                            // as the other disk-folder branches.
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                if (iCnt > 25)
                                                {
                                                    break;
                                                }
                                            }
                                            progressBar1.Invoke(new Action(delegate
                                            {
                                                progressBar1.Value = iCnt;
                                            }));
                                            label1.Invoke(new Action(delegate
                                            {
                                                label1.Text = "Extracting item No.- " + iCnt + " of " + iTotal;
                                            }));

                                            // Setting options to preserve embedded oxtnef attachments.
                                            Aspose.Email.MsgLoadOptions options = new Aspose.Email.MsgLoadOptions();
                                            options.PreserveTnefAttachments = true;

                                            // A message that fails to load is logged and shown, and
                                            // the loop moves on to the next file.
                                            MapiAttachmentCollection attachments = null;
                                            try
                                            {
                                                // A file that cannot be loaded leaves attachments
                                                // null. The test below then skips it, and iCnt still
                                                // moves on.
                                                attachments = MapiMessage.Load(file, options).Attachments;
                                            }
                                            catch (Exception exp)
                                            {
                                                Exception ex = exp;
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                objTop.Invoke(new Action(delegate
                                                {
                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }));
                                            }
                                            if (attachments != null && attachments.Count != 0)
                                            {

                                                foreach (MapiAttachment attachment in attachments)
                                                {
                                                    // The filter, name cleaning and save code below is
                                                    // the same as in the EML branch, using the FileName
                                                    // and Content of each attachment.
                                                    if (!string.IsNullOrEmpty(attachment.FileName))
                                                    {
                                                        if (ExtractAttachments.m_BoolFilter)
                                                        {
                                                            if (ExtractAttachments.m_BoolInclude)
                                                            {
                                                                bool found = false;
                                                                foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                {

                                                                    if (GetExtension(attachment.FileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                    {
                                                                        found = true;
                                                                    }
                                                                }
                                                                if (found)
                                                                {
                                                                    try
                                                                    {
                                                                        string attachmentName = attachment.FileName;
                                                                        foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                        {
                                                                            if (attachmentName.Contains(myChar))
                                                                            {
                                                                                attachmentName = attachmentName.Replace(myChar, '_');
                                                                            }
                                                                        }
                                                                        if (attachment.Content != null)
                                                                        {
                                                                            FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                        }
                                                                    }
                                                                    catch (Exception exp)
                                                                    {
                                                                        Exception ex = exp;
                                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                        objTop.Invoke(new Action(delegate
                                                                        {
                                                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                        }));
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                bool found = true;
                                                                foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                {

                                                                    if (GetExtension(attachment.FileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                    {
                                                                        found = false;
                                                                    }
                                                                }
                                                                if (found)
                                                                {
                                                                    try
                                                                    {
                                                                        string attachmentName = attachment.FileName;
                                                                        foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                        {
                                                                            if (attachmentName.Contains(myChar))
                                                                            {
                                                                                attachmentName = attachmentName.Replace(myChar, '_');
                                                                            }
                                                                        }
                                                                        if (attachment.Content != null)
                                                                        {
                                                                            FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                        }
                                                                    }
                                                                    catch (Exception exp)
                                                                    {
                                                                        Exception ex = exp;
                                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                        objTop.Invoke(new Action(delegate
                                                                        {
                                                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                        }));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            try
                                                            {
                                                                string attachmentName = attachment.FileName;
                                                                foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                {
                                                                    if (attachmentName.Contains(myChar))
                                                                    {
                                                                        attachmentName = attachmentName.Replace(myChar, '_');
                                                                    }
                                                                }
                                                                if (attachment.Content != null)
                                                                {
                                                                    FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                }
                                                            }
                                                            catch (Exception exp)
                                                            {
                                                                Exception ex = exp;
                                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                objTop.Invoke(new Action(delegate
                                                                {
                                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                }));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The counter moves on once per listed file, including
                                            // files that were skipped because they did not load.
                                            iCnt++;
                                        }
                                    }
                                    else if (objGS.Type.Equals("OLM"))
                                    {
                                        // OLM folders reach this branch one at a time, because the
                                        // list-building step collected each checked OLM folder as
                                        // its own node.
                                        string strPath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                                        strPath = funToMakeDirAcceptable(strPath);
                                        labelMigratingFolder.Invoke(new Action(delegate
                                        {
                                            // The label shows the output path with the output root
                                            // removed. For example, with root "D:\Out" and path
                                            // "D:\Out\Mail\Inbox", the label reads "Mail\Inbox".
                                            labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
                                        }));
                                        labelMigratingFolder.Invoke(new Action(delegate
                                        {
                                            toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                                        }));
                                        // funToMakeDirAcceptable is applied to the path a second
                                        // time before strToCreateDirectory receives it, so the
                                        // final directory name is the one produced by this second
                                        // call.
                                        strPath = funToMakeDirAcceptable(strPath);
                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            progressBar1.Value = 0;
                                        }));
                                        // The progress bar is reset again here, after the label
                                        // change, before the OLM folder is opened.
                                        iProcessing = 0;
                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            progressBar1.Maximum = 0;
                                        }));
                                        // m_OLM is opened for each OLM folder. The storage left
                                        // open by an earlier folder is disposed first, so only one
                                        // handle is held at a time.
                                        if (m_OLM != null)
                                        {
                                            m_OLM.Dispose();
                                        }
                                        // The archive file is opened from the source path of this
                                        // node. The folder is then found by name, because OLM
                                        // folders are addressed by path and not by id.
                                        m_OLM = OlmStorage.FromFile(objGS.Path);
                                        OlmFolder objchild = null;
                                        // RootID holds the folder path inside the archive. Its
                                        // last character is dropped, and the rest is split on
                                        // backslashes and walked from the top. For example,
                                        // "Inbox\Projects\" gives "Inbox" and then "Projects".
                                        foreach (string folder in objGS.RootID.Substring(0, objGS.RootID.Length - 1).Split(new char[] { '\\' }))
                                        {
                                            if (objchild == null)
                                            {
                                                // The first name is looked up at the top of the
                                                // archive. Each later name is looked up as a
                                                // subfolder of the previous match, so the walk
                                                // follows the path one level at a time.
                                                objchild = m_OLM.GetFolder(folder, true);
                                            }
                                            else
                                            {
                                                objchild = objchild.GetSubFolder(folder, true);
                                            }
                                        }

                                        List<OlmMessageInfo> coll = null;
                                        // The free cap for OLM folders is 10 messages, not 25. In
                                        // a free or expired run, a folder with more than 10
                                        // messages gives only the first 10. For example, 30
                                        // messages give EnumerateMessages(0, 10).
                                        if (objchild.MessageCount > 0)
                                        {
                                            if (objchild.MessageCount > 10)
                                            {
                                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                {
                                                    coll = objchild.EnumerateMessages(0, 10).ToList();
                                                }
                                                else
                                                {
                                                    coll = objchild.EnumerateMessages().ToList();
                                                }
                                            }
                                            else
                                            {
                                                coll = objchild.EnumerateMessages().ToList();
                                            }
                                        }
                                        // iTotal is the number of entries in the list that was
                                        // really taken, so it already includes the 10-message cap.
                                        // It sizes the output folder and the progress bar.
                                        int iTotal = 0;
                                        if (coll == null || coll.Count == 0)
                                        {
                                            iTotal = 0;
                                        }
                                        else
                                        {
                                            iTotal = coll.Count;
                                        }
                                        string strFolderPath = "";
                                        strFolderPath = strToCreateDirectory(strPath, iTotal);

                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            progressBar1.Maximum = iTotal;
                                        }));
                                        // Uses the same chunk rule as the PST branch. For 1500
                                        // messages there are 2 chunks, 0 to 1000 and 1000 to 1500,
                                        // both with the end excluded.
                                        int LTotal = iTotal / 1000;
                                        int remainder = iTotal % 1000;
                                        int intIterator = 0;
                                        int subLoopTotal = 0;
                                        if (LTotal == 0)
                                        {
                                            subLoopTotal = 1;
                                        }
                                        else
                                        {
                                            if (remainder != 0)
                                            {
                                                subLoopTotal = LTotal + 1;
                                            }
                                            else
                                            {
                                                subLoopTotal = LTotal;
                                            }
                                        }
                                        // For an empty folder, the chunk loop is skipped here,
                                        // because subLoopTotal is 1 even when iTotal is 0.
                                        if (iTotal > 0)
                                        {
                                            for (; subLoopTotal > intIterator; intIterator++)
                                            {
                                                if (m_bool)
                                                {
                                                    break;
                                                }

                                                int loopStart = 0;
                                                int loopEnd = 0;
                                                if (subLoopTotal - 1 == intIterator)
                                                {
                                                    if (remainder != 0)
                                                    {
                                                        loopStart = (intIterator * 1000);
                                                        loopEnd = loopStart + remainder;
                                                    }
                                                    else
                                                    {
                                                        loopStart = (intIterator * 1000);
                                                        loopEnd = loopStart + 1000;
                                                    }
                                                }
                                                else
                                                {
                                                    loopStart = intIterator * 1000;
                                                    loopEnd = loopStart + 1000;
                                                }

                                                for (int i = loopStart; i < loopEnd; i++)
                                                {
                                                    if (m_bool)
                                                    {
                                                        break;
                                                    }
                                                    progressBar1.Invoke(new Action(delegate
                                                    {
                                                        progressBar1.Value = i;
                                                    }));
                                                    label1.Invoke(new Action(delegate
                                                    {
                                                        label1.Text = "Exporting item No.- " + i + " of " + iTotal + "";
                                                    }));
                                                    // The list is indexed from 0, and the chunk bounds
                                                    // never go past iTotal, so each index within the
                                                    // bounds points to a real entry.
                                                    OlmMessageInfo objItem = coll[(i)];

                                                    // Each OLM item is turned into a MAPI message and
                                                    // then into a MailMessage. Attachments are read from
                                                    // the MailMessage, so their name is Attachment.Name
                                                    // and their data is ContentStream.
                                                    // A message that fails to load is logged and shown,
                                                    // and the loop moves on to the next item.
                                                    MapiMessage mm;
                                                    try
                                                    {
                                                        mm = m_OLM.ExtractMapiMessage(objItem);
                                                    }
                                                    catch (Exception exp)
                                                    {
                                                        Exception ex = exp;
                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                        objTop.Invoke(new Action(delegate
                                                        {
                                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }));
                                                        // If extraction fails, continue skips to the next
                                                        // index. Only this message is lost, and the for loop
                                                        // still moves i on.
                                                        continue;
                                                    }
                                                    // The conversion keeps the original email addresses,
                                                    // embedded message formats and RTF content when the
                                                    // MAPI message is turned into a MailMessage.
                                                    Aspose.Email.Mapi.MailConversionOptions options = new Aspose.Email.Mapi.MailConversionOptions();
                                                    options.KeepOriginalEmailAddresses = true;
                                                    options.PreserveEmbeddedMessageFormat = true;
                                                    options.PreserveRtfContent = true;

                                                    // The attachments come from the converted
                                                    // MailMessage, so their type is
                                                    // Aspose.Email.Attachment and not MapiAttachment,
                                                    // and the save calls below pass "MAILMESSAGE".
                                                    System.Collections.ObjectModel.Collection<Attachment> attachments = mm.ToMailMessage(options).Attachments;
                                                    if (attachments.Count != 0)
                                                    {
                                                        foreach (Attachment attachment in attachments)
                                                        {
                                                            // An attachment with no Name is skipped. The same
                                                            // include, exclude and no-filter rules as the other
                                                            // branches then apply to Name.
                                                            if (!string.IsNullOrEmpty(attachment.Name))
                                                            {
                                                                if (ExtractAttachments.m_BoolFilter)
                                                                {
                                                                    if (ExtractAttachments.m_BoolInclude)
                                                                    {
                                                                        bool found = false;
                                                                        foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                        {

                                                                            if (GetExtension(attachment.Name).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                            {
                                                                                found = true;
                                                                            }
                                                                        }
                                                                        if (found)
                                                                        {
                                                                            try
                                                                            {
                                                                                string attachmentName = attachment.Name;
                                                                                foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                                {
                                                                                    if (attachmentName.Contains(myChar))
                                                                                    {
                                                                                        attachmentName = attachmentName.Replace(myChar, '_');
                                                                                    }
                                                                                }
                                                                                // An attachment is saved only when it has a
                                                                                // ContentStream. One with no stream is skipped
                                                                                // without a message.
                                                                                if (attachment.ContentStream != null)
                                                                                {
                                                                                    FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MAILMESSAGE", attachment);
                                                                                }
                                                                            }
                                                                            catch (Exception exp)
                                                                            {
                                                                                Exception ex = exp;
                                                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                                objTop.Invoke(new Action(delegate
                                                                                {
                                                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                                }));
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        bool found = true;
                                                                        foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                        {

                                                                            if (GetExtension(attachment.Name).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                            {
                                                                                found = false;
                                                                            }
                                                                        }
                                                                        if (found)
                                                                        {
                                                                            try
                                                                            {
                                                                                string attachmentName = attachment.Name;
                                                                                foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                                {
                                                                                    if (attachmentName.Contains(myChar))
                                                                                    {
                                                                                        attachmentName = attachmentName.Replace(myChar, '_');
                                                                                    }
                                                                                }
                                                                                if (attachment.ContentStream != null)
                                                                                {
                                                                                    FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MAILMESSAGE", attachment);
                                                                                }
                                                                            }
                                                                            catch (Exception exp)
                                                                            {
                                                                                Exception ex = exp;
                                                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                                objTop.Invoke(new Action(delegate
                                                                                {
                                                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                                }));
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    try
                                                                    {
                                                                        string attachmentName = attachment.Name;
                                                                        foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                        {
                                                                            if (attachmentName.Contains(myChar))
                                                                            {
                                                                                attachmentName = attachmentName.Replace(myChar, '_');
                                                                            }
                                                                        }
                                                                        if (attachment.ContentStream != null)
                                                                        {
                                                                            FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName,"MAILMESSAGE", attachment);
                                                                        }
                                                                    }
                                                                    catch (Exception exp)
                                                                    {
                                                                        Exception ex = exp;
                                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                        objTop.Invoke(new Action(delegate
                                                                        {
                                                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                        }));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (objGS.Type.Equals("MBOX File"))
                                    {
                                        // When an "MBOX File" node reaches the per-folder path, it
                                        // writes the same used-files record as in the state-1
                                        // path. The Contains test makes sure each RootID is
                                        // written only once in either path.
                                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                        {
                                            if (objGS.Type.Equals("MBOX File") && !CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                                            {
                                                RegistryKey rkSoftware = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                if (rkSoftware == null)
                                                {
                                                    rkSoftware = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                }

                                                RegistryKey regCurrentUser = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);

                                                CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                                string setToReg = "";
                                                foreach (string s in CForLaunchUp.m_UsedFiles)
                                                {
                                                    string str = s;
                                                    str = AesOperation.Encrypt(str, funToIV(), funToAESKEY());
                                                    if (setToReg == "")
                                                    {
                                                        setToReg = str;
                                                    }
                                                    else
                                                    {
                                                        setToReg = setToReg + "_" + str;
                                                    }
                                                }
                                                setToReg = AesOperation.Encrypt(setToReg, funToIV(), funToAESKEY());
                                                rkSoftware.SetValue("v11", setToReg);
                                                regCurrentUser.SetValue("v11", setToReg);
                                            }
                                        }

                                        // Builds the output path from the tree path. A further
                                        // segment taken from the mbox file name is added to it
                                        // below.
                                        string strPath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                                        strPath = funToMakeDirAcceptable(strPath);
                                        MboxLoadOptions options = new MboxLoadOptions();
                                        options.LeaveOpen = false;
                                        options.PreferredTextEncoding = Encoding.Unicode;

                                        labelMigratingFolder.Invoke(new Action(delegate
                                        {
                                            labelMigratingFolder.Text = objGS.Path;
                                        }));
                                        labelMigratingFolder.Invoke(new Action(delegate
                                        {
                                            toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                        }));
                                        // The reader is opened on the mbox file at objGS.Path, and
                                        // the using block disposes it when the block ends, even
                                        // when an exception leaves the branch.
                                        using (MboxStorageReader reader = MboxStorageReader.CreateReader(objGS.Path, false))
                                        {
                                            // The item count from the reader sizes the output
                                            // folder and the progress bar. The free cap is applied
                                            // only inside the loop.
                                            int iCount = reader.GetTotalItemsCount();
                                            // Adds a segment taken from the text after the last
                                            // dot of the file name. For example,
                                            // "C:\mail\Saved.mbox" adds "mbox", and a file named
                                            // "Inbox" with no dot adds "Inbox".
                                            string[] pathFile = objGS.Path.Split(new char[] { '\\' });
                                            string setupPathFile = pathFile[pathFile.Length - 1];
                                            string[] newPath = setupPathFile.Split(new char[] { '.' });
                                            setupPathFile = newPath[newPath.Length - 1];
                                            strPath = strPath + "\\" + setupPathFile;
                                            string strFolderPath = "";
                                            strFolderPath = strToCreateDirectory(strPath, iCount);
                                            if (iCount > 0)
                                            {
                                                // All messages are read into a list before the first
                                                // one is processed, so the read finishes before any
                                                // attachment is saved, and the loop below works on
                                                // the list in memory.
                                                List<MailMessage> mes = reader.EnumerateMessages().ToList();
                                                // itr numbers the messages from 0 and is used for
                                                // both the bar value and the label text.
                                                int itr = 0;
                                                progressBar1.Invoke(new Action(delegate
                                                {
                                                    progressBar1.Maximum = iCount;
                                                }));
                                                foreach (MailMessage message in mes)
                                                {
                                                    // In a free or expired run, the loop stops once 25
                                                    // messages, 0 to 24, have been handled.
                                                    if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && itr == 25)
                                                    {
                                                        break;
                                                    }
                                                    progressBar1.Invoke(new Action(delegate
                                                    {
                                                        progressBar1.Value = itr;
                                                    }));
                                                    label1.Invoke(new Action(delegate
                                                    {
                                                        label1.Text = "Extracting item No.- " + itr + " of " + iCount + "";
                                                    }));
                                                    // Each MailMessage is turned into a MapiMessage, so
                                                    // the code below reads FileName and Content from
                                                    // MapiAttachment objects, as in the disk-file
                                                    // branches.
                                                    MapiAttachmentCollection attachments = MapiMessage.FromMailMessage(message).Attachments;
                                                    if (attachments.Count != 0)
                                                    {
                                                        foreach (MapiAttachment attachment in attachments)
                                                        {
                                                            // The filter and save code below is the same as in
                                                            // the EML, EMLX and MSG branches.
                                                            if (!string.IsNullOrEmpty(attachment.FileName))
                                                            {
                                                                if (ExtractAttachments.m_BoolFilter)
                                                                {
                                                                    if (ExtractAttachments.m_BoolInclude)
                                                                    {
                                                                        bool found = false;
                                                                        foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                        {

                                                                            if (GetExtension(attachment.FileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                            {
                                                                                found = true;
                                                                            }
                                                                        }
                                                                        if (found)
                                                                        {
                                                                            try
                                                                            {
                                                                                string attachmentName = attachment.FileName;
                                                                                foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                                {
                                                                                    if (attachmentName.Contains(myChar))
                                                                                    {
                                                                                        attachmentName = attachmentName.Replace(myChar, '_');
                                                                                    }
                                                                                }
                                                                                if (attachment.Content != null)
                                                                                {
                                                                                    FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                                }
                                                                            }
                                                                            catch (Exception exp)
                                                                            {
                                                                                Exception ex = exp;
                                                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                                objTop.Invoke(new Action(delegate
                                                                                {
                                                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                                }));
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        bool found = true;
                                                                        foreach (string str in ExtractAttachments.m_ExtFilter)
                                                                        {

                                                                            if (GetExtension(attachment.FileName).Equals(str, StringComparison.CurrentCultureIgnoreCase))
                                                                            {
                                                                                found = false;
                                                                            }
                                                                        }
                                                                        if (found)
                                                                        {
                                                                            try
                                                                            {
                                                                                string attachmentName = attachment.FileName;
                                                                                foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                                {
                                                                                    if (attachmentName.Contains(myChar))
                                                                                    {
                                                                                        attachmentName = attachmentName.Replace(myChar, '_');
                                                                                    }
                                                                                }
                                                                                if (attachment.Content != null)
                                                                                {
                                                                                    FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                                }
                                                                            }
                                                                            catch (Exception exp)
                                                                            {
                                                                                Exception ex = exp;
                                                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                                objTop.Invoke(new Action(delegate
                                                                                {
                                                                                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                                }));
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    try
                                                                    {
                                                                        string attachmentName = attachment.FileName;
                                                                        foreach (char myChar in System.IO.Path.GetInvalidFileNameChars())
                                                                        {
                                                                            if (attachmentName.Contains(myChar))
                                                                            {
                                                                                attachmentName = attachmentName.Replace(myChar, '_');
                                                                            }
                                                                        }
                                                                        if (attachment.Content != null)
                                                                        {
                                                                            FunToSaveAttachmentUnique(strFolderPath + "\\" + attachmentName, "MSG", attachment);
                                                                        }
                                                                    }
                                                                    catch (Exception exp)
                                                                    {
                                                                        Exception ex = exp;
                                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                        objTop.Invoke(new Action(delegate
                                                                        {
                                                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                        }));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // The counter moves on after every message, whether
                                                    // it had attachments or not, so it always matches
                                                    // the position in the list.
                                                    itr++;
                                                }
                                            }
                                        }
                                    }
                                    else if (objGS.Type.Equals("Outlook"))
                                    {
                                        // Output paths for profile folders follow the tree path,
                                        // as for the other types.
                                        string strPath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                                        strPath = funToMakeDirAcceptable(strPath);

                                        // Any current session is logged off before logging on
                                        // again, so each "Outlook" folder starts a fresh session
                                        // on the chosen profile.
                                        if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                                        {
                                            MainFormCustom.m_NS.Logoff();
                                        }
                                        // Logs on to the profile in
                                        // MainFormCustom.m_ChoosedProfile. The other optional
                                        // arguments are passed as Type.Missing, so the session
                                        // uses their default values.
                                        MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                                        // The folder is resolved by store id first and then by
                                        // folder id inside that store. Both come from the Tag of
                                        // the node.
                                        RDOFolder folder = MainFormCustom.m_NS.GetStoreFromID(objGS.StoreId).GetFolderFromID(objGS.Id);
                                        RDOItems items = default(RDOItems);
                                        items = folder.Items;
                                        int iTotal = items.Count;
                                        // In a free or expired run, iTotal is capped at 25, while
                                        // items.Count is left as it is. The chunk bounds below are
                                        // built from iTotal, so the cap limits how many items are
                                        // read.
                                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                        {
                                            if (iTotal > 25)
                                            {
                                                iTotal = 25;
                                            }
                                            else
                                            {
                                                iTotal = items.Count;
                                            }
                                        }
                                        string strFolderPath = "";
                                        strFolderPath = strToCreateDirectory(strPath, iTotal);
                                        // This test reads the real item count, not the capped
                                        // total. A folder with no items still gets its output
                                        // directory from the call above.
                                        if (items.Count > 0)
                                        {
                                            progressBar1.Invoke(new Action(delegate
                                            {
                                                progressBar1.Maximum = iTotal;
                                            }));
                                            // Uses the same 1000-item chunk rule as the PST
                                            // branch, applied to the capped total.
                                            int LTotal = iTotal / 1000;
                                            int remainder = iTotal % 1000;
                                            int intIterator = 0;
                                            int subLoopTotal = 0;
                                            if (LTotal == 0)
                                            {
                                                subLoopTotal = 1;
                                            }
                                            else
                                            {
                                                if (remainder != 0)
                                                {
                                                    subLoopTotal = LTotal + 1;
                                                }
                                                else
                                                {
                                                    subLoopTotal = LTotal;
                                                }
                                            }
                                            for (; subLoopTotal > intIterator; intIterator++)
                                            {
                                                if (m_bool)
                                                {
                                                    break;
                                                }

                                                int loopStart = 0;
                                                int loopEnd = 0;
                                                if (subLoopTotal - 1 == intIterator)
                                                {
                                                    if (remainder != 0)
                                                    {
                                                        // The start is shifted by one because RDOItems is
                                                        // indexed from 1. For 2500 items, the ranges are 1
                                                        // to 1001, 1001 to 2001 and 2001 to 2501, with the
                                                        // end excluded, so items 1 to 2500 are read. A free
                                                        // run with 25 items reads 1 to 25.
                                                        loopStart = (intIterator * 1000) + 1;
                                                        loopEnd = loopStart + remainder;
                                                    }
                                                    else
                                                    {
                                                        loopStart = (intIterator * 1000) + 1;
                                                        loopEnd = loopStart + 1000;
                                                    }
                                                }
                                                else
                                                {
                                                    loopStart = (intIterator * 1000) + 1;
                                                    loopEnd = loopStart + 1000;
                                                }

                                                for (int i = loopStart; i < loopEnd; i++)
                                                {
                                                    if (m_bool)
                                                    {
                                                        break;
                                                    }
                                                    progressBar1.Invoke(new Action(delegate
                                                    {
                                                        progressBar1.Value = i;
                                                    }));
                                                    label1.Invoke(new Action(delegate
                                                    {
                                                        label1.Text = "Extracting item No.- " + i + " of " + iTotal + "";
                                                    }));
                                                    // Each item is fetched by its index from 1.
                                                    // funToSaveAttachmentOut then handles the
                                                    // attachments of that item on its own.
                                                    RDOMail item = items[i];
                                                    try
                                                    {
                                                        // Attachment saving for a profile item is done by
                                                        // funToSaveAttachmentOut, using the output directory
                                                        // of this folder. That means the extension filter in
                                                        // this method is not used for "Outlook" items here.
                                                        funToSaveAttachmentOut(strFolderPath, item);
                                                    }
                                                    catch (Exception exp)
                                                    {
                                                        // A failure while saving one item is logged and
                                                        // shown, and the loop goes on with the next index.
                                                        Exception ex = exp;
                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                        objTop.Invoke(new Action(delegate
                                                        {
                                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }));
                                                    }
                                                }
                                            }
                                        }
                                        // The session is logged off after the folder is done. If
                                        // an exception leaves the branch before this point, the
                                        // session stays logged on until the next "Outlook" folder
                                        // logs it off.
                                        if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                                        {
                                            MainFormCustom.m_NS.Logoff();
                                        }
                                    }
                                    else if (objGS.Type.Equals("EML File"))
                                    {
                                        // In the per-folder path, the "File" node types are passed
                                        // to the same search exporters as in the state-1 path.
                                        ExportSearchEMLFolder(tr);
                                    }
                                    else if (objGS.Type.Equals("EMLX File"))
                                    {
                                        ExportSearchEMLXFolder(tr);
                                    }
                                    else if (objGS.Type.Equals("MSG File"))
                                    {
                                        ExportSearchMSGFolder(tr);
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            // A failure in one folder ends that folder only, as in the EMLX
                            // branch. The list loop goes on to the next node.
                            Exception ex = exp;
                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(delegate
                            {
                                System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }));
                        }
                    }
                }
                // Releases the storage that the last PST folder left open (a folder with no items
                // skips the Dispose after its chunk loop) and clears the reference, so a later run
                // does not try to dispose a handle left from this one.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                m_PS = null;

                // The closing text depends only on whether the stop flag is set at this point.
                // Either way, the button caption becomes "Done" and the bar is shown full.
                if (m_bool)
                {
                    label1.Invoke(new Action(delegate
                    {
                        label1.Text = "Data extraction aborted by the user.";
                    }));
                    button1.Invoke(new Action(delegate
                    {
                        button1.Text = "Done";
                    }));
                    // A bar with Minimum 0 and Maximum 0 shows as empty even at its maximum.
                    // Maximum is raised to 1 first, so setting Value to Maximum fills the bar.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(delegate
                        {
                            progressBar1.Maximum = 1;
                        }));
                        progressBar1.Invoke(new Action(delegate
                        {
                            progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                    else
                    {
                        progressBar1.Invoke(new Action(delegate
                        {
                            progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                }
                else
                {
                    // When the run is not stopped, the same steps run with the completion text, so
                    // the bar looks full whatever the size of the last folder.
                    label1.Invoke(new Action(delegate
                    {
                        label1.Text = "Extraction Completed.";
                    }));
                    button1.Invoke(new Action(delegate
                    {
                        button1.Text = "Done";
                    }));
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(delegate
                        {
                            progressBar1.Maximum = 1;
                        }));
                        progressBar1.Invoke(new Action(delegate
                        {
                            progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                    else
                    {
                        progressBar1.Invoke(new Action(delegate
                        {
                            progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                }
            }
            catch (Exception exp)
            {
                Exception ex = exp;
                // Failures that reach this point ended the whole run. Messages that contain "is
                // not supported by now" or "Invalid", or that equal the end-of-stream text, are
                // only logged, and all others are also shown. Reaching this catch skips the
                // closing status text and the release of m_PS above.
                if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                {
                    WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                }
                else
                {
                    WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    objTop.Invoke(new Action(delegate
                    {
                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }
            }
        }
    }
}
