/*
 * Collects e-mail addresses from the tree nodes selected under each root in
 * MainFormCustom.m_ListRoot and files each one under a category such as "To", "BCC" or "Contact"
 * through add_address_to_list. Outlook items go to GetEmailAndAddEX instead. A node in state 1 is
 * handed to the recursive helper for its source type. Any other node is read here one folder at a
 * time, from a PST/OST store, an EML, EMLX or MSG folder, an OLM store, an MBOX file or an Outlook
 * profile through Redemption. With ExtractEmailAddresses.m_BoolOmitStructure set, the shared EA*
 * lists are cleared for each node and saved per output folder.
 */
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
       
        /// <summary>
        /// Runs the whole extraction in one call and takes no arguments. Its inputs are the roots
        /// in MainFormCustom.m_ListRoot with each node's tree state, the m_BoolBCC, m_BoolCC,
        /// m_BoolTo, m_BoolFrom, m_BoolContact, m_BoolTask, m_BoolCalendar and m_BoolJournal flags,
        /// and the CForLaunchUp state. Results leave through add_address_to_list, GetEmailAndAddEX,
        /// save_email_addresses, the helpers it calls, the registry and the form's controls. It
        /// returns nothing.
        /// </summary>
        public void ExtractEmails()
        {
            try
            {
                // Every address list and emailAddressesCounter are emptied before any root is
                // read, so nothing gathered by an earlier run on this form reaches this run's
                // output. The per-node clearing further down happens only when the structure is
                // omitted, but this clearing happens on every run.
                EAJournal.Clear();
                EABCC.Clear();
                EACalendar.Clear();

                EACC.Clear();
                EATask.Clear();
                EAContact.Clear();
                EATo.Clear();
                EAFrom.Clear();
                EAMH.Clear();
                EAMB.Clear();
                emailAddressesCounter.Clear();
                // Invoke runs the delegate on the thread that owns the control and waits for it to
                // finish, so this method can run on a worker thread. Every control update in this
                // method goes through Invoke for that reason.
                progressBar1.Invoke(new Action(delegate ()
                {
                    // Minimum is set once for the run. The per-node code below changes only Value
                    // and Maximum, and it keeps Value inside 0..Maximum, because a ProgressBar
                    // rejects a Value outside its range.
                    this.progressBar1.Minimum = 0;
                }));
                // m_bool is reset before the loops and tested between roots, between nodes, and in
                // the batch and item loops of the PST, OLM and Outlook branches. The EML, EMLX,
                // MSG and MBOX file loops do not test it, so a cancel there takes effect once that
                // folder is finished.
                this.m_bool = false;

                // Roots are handled in list order. For each root the registry bookkeeping runs
                // first, then its selected nodes are collected and processed one by one.
                foreach (TreeNode parentNode in MainFormCustom.m_ListRoot)
                {
                    // A cancel seen here stops before the next root, so no registry write and no
                    // node collection happen for that root.
                    if (m_bool)
                    {
                        break;
                    }

                    // The Tag must hold a FolderIdGetSet; any other Tag makes this cast throw, and
                    // the outer catch ends the run. Its Type string chooses the handler, and its
                    // RootID is the key recorded in m_UsedFiles.
                    FolderIdGetSet objGS = (FolderIdGetSet)parentNode.Tag;

                    // Only when neither m_bFreeVersion nor m_bExpiredVersion is set is a root's
                    // RootID recorded. The Contains test keeps each RootID in m_UsedFiles once, so
                    // the registry is written only the first time a RootID is seen in the run.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        // At root level only Outlook and OST/PST roots are recorded. MBOX File
                        // sources are recorded later, in the branches that read them, and no other
                        // type is recorded at all.
                        if (objGS.Type.Equals("Outlook") || objGS.Type.Equals("OST/PST"))
                        {
                            if (!CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                            {
                                // The HKLM key is tried under SOFTWARE\Microsoft first and then
                                // under the WOW6432Node path, and both are opened writable. If
                                // neither opens, rk stays null, the SetValue call below throws,
                                // and the outer catch receives the exception.
                                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                if (rk == null)
                                {
                                    rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                }
                                // A second writable key under HKCU receives the same value as the
                                // HKLM key, so the list is stored in both hives.
                                RegistryKey rkDefault = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                // The RootID joins the in-memory list before the value is built,
                                // so the new entry is part of what gets written. If the registry
                                // write then throws, the entry stays in m_UsedFiles, and the
                                // Contains test skips this RootID for later nodes.
                                CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                // The stored value is built in three steps. Each recorded RootID
                                // is encrypted on its own with funToIV() and funToAESKEY(), the
                                // results are joined with "_", and the joined string is encrypted
                                // once more. For list entries A and B the value is
                                // Encrypt(Encrypt(A) + "_" + Encrypt(B)).
                                string strCommaSeparatedvalue = "";

                                // The loop walks the whole list, not only the new entry, so the
                                // value written always holds every RootID recorded so far in the
                                // order they were added.
                                foreach (string s in CForLaunchUp.m_UsedFiles)
                                {
                                    string strValue = s;
                                    strValue = AesOperation.Encrypt(strValue, funToIV(), funToAESKEY());

                                    // The first part is taken as it is, and each later part gets a
                                    // "_" in front of it, so the joined string neither starts nor
                                    // ends with a separator.
                                    if (strCommaSeparatedvalue == "")
                                    {
                                        strCommaSeparatedvalue = strValue;
                                    }
                                    else
                                    {
                                        strCommaSeparatedvalue = strCommaSeparatedvalue + "_" + strValue;
                                    }
                                }

                                strCommaSeparatedvalue = AesOperation.Encrypt(strCommaSeparatedvalue, funToIV(), funToAESKEY());
                                // Both keys get the same string under the value name "v11",
                                // replacing what was stored there. The HKLM write comes first, so
                                // if it throws, the HKCU value is left as it was.
                                rk.SetValue("v11", strCommaSeparatedvalue);
                                rkDefault.SetValue("v11", strCommaSeparatedvalue);
                            }
                        }
                    }

                    // Holds the nodes to process for this root, in the order they are added. The
                    // root itself, when added, comes first, and FindCheckedNodesOthers appends
                    // what it finds in the child collection it is given.
                    List<TreeNode> childCheckedNodes = new List<TreeNode>();

                    // State 1 adds the root and searches the children only for an MBOX Folder that
                    // has any. State 2 adds the root and always searches the children. Any other
                    // state searches only the children, so the root itself is not processed.
                    if (parentNode.StateImageIndex == 1 || parentNode.StateImageIndex == 2)
                    {
                        if (parentNode.StateImageIndex == 1)
                        {
                            childCheckedNodes.Add(parentNode);

                            // For a state-1 root of any other type, the children are not searched
                            // here. Only the root goes into the list, and the state-1 branch below
                            // passes it to the recursive helper for its type.
                            if (((FolderIdGetSet)parentNode.Tag).Type == "MBOX Folder")
                            {
                                if (parentNode.Nodes.Count > 0)
                                {
                                    FindCheckedNodesOthers(childCheckedNodes, parentNode.Nodes);
                                }
                            }
                        }
                        else
                        {
                            childCheckedNodes.Add(parentNode);
                            FindCheckedNodesOthers(childCheckedNodes, parentNode.Nodes);
                        }
                    }
                    else
                    {
                        FindCheckedNodesOthers(childCheckedNodes, parentNode.Nodes);
                    }

                    // Each collected node is handled in turn. The node's own StateImageIndex, not
                    // the root's, decides between the recursive helpers and the folder-by-folder
                    // code further down.
                    foreach (var trAll in childCheckedNodes)
                    {
                        // With m_BoolOmitStructure set, every list and the counter are emptied
                        // before each node, so the save made for a folder writes only that
                        // folder's addresses. Without it, the lists are not cleared again in this
                        // method, and they gather addresses across the whole run.
                        if (ExtractEmailAddresses.m_BoolOmitStructure)
                        {
                            EABCC.Clear();
                            EACalendar.Clear();
                            EACC.Clear();
                            EATask.Clear();
                            EAContact.Clear();
                            EATo.Clear();
                            EAFrom.Clear();
                            EAMH.Clear();
                            EAMB.Clear();
                            EAJournal.Clear();
                            emailAddressesCounter.Clear();
                        }

                        // The cancel test comes after the clearing, so a cancelled run with the
                        // structure omitted still empties the lists and then stops before this
                        // node is read.
                        if (m_bool)
                        {
                            break;
                        }
                        // tr is captured by the delegates below. Because Invoke waits for each
                        // delegate, the label and the tooltip show this node's FullPath before any
                        // work on the node starts.
                        var tr = trAll;
                        labelMigratingFolder.Invoke(new Action(delegate ()
                        {
                            labelMigratingFolder.Text = tr.FullPath;
                        }));

                        labelMigratingFolder.Invoke(new Action(delegate
                        {
                            toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath);
                        }));
                        // Value is set to 0 before Maximum is set to 0, so the bar never holds a
                        // Value above its Maximum. Each branch that later writes a Value first
                        // sets Maximum to its own item count.
                        progressBar1.Invoke(new Action(delegate
                        {
                            this.progressBar1.Value = 0;
                        }));
                        iProcessing = 0;

                        progressBar1.Invoke(new Action(delegate
                        {
                            this.progressBar1.Maximum = 0;
                        }));

                        // objGS now describes the node being processed rather than its root. The
                        // registry check and every branch below read the node's Type, Id, Path,
                        // RootID and StoreId from it.
                        objGS = (FolderIdGetSet)tr.Tag;

                        // The node gets the same registry bookkeeping as its root, keyed by the
                        // node's own RootID. A RootID already recorded, for example by the root
                        // just above, causes no second write.
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            if (objGS.Type.Equals("Outlook") || objGS.Type.Equals("OST/PST"))
                            {
                                if (!CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                                {
                                    // The key order is the same as for the root: the
                                    // SOFTWARE\Microsoft path under HKLM, then the WOW6432Node
                                    // path, plus the HKCU key opened next.
                                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                    if (rk == null)
                                    {
                                        rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                    }
                                    RegistryKey rkDefault = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                    CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                    string strCommaSeparatedvalue = "";

                                    // The full value is rebuilt from every recorded RootID and
                                    // encrypted twice, exactly as for the root, and then written
                                    // to "v11" in both keys.
                                    foreach (string s in CForLaunchUp.m_UsedFiles)
                                    {
                                        string strValue = s;
                                        strValue = AesOperation.Encrypt(strValue, funToIV(), funToAESKEY());

                                        if (strCommaSeparatedvalue == "")
                                        {
                                            strCommaSeparatedvalue = strValue;
                                        }
                                        else
                                        {
                                            strCommaSeparatedvalue = strCommaSeparatedvalue + "_" + strValue;
                                        }
                                    }

                                    strCommaSeparatedvalue = AesOperation.Encrypt(strCommaSeparatedvalue, funToIV(), funToAESKEY());
                                    rk.SetValue("v11", strCommaSeparatedvalue);
                                    rkDefault.SetValue("v11", strCommaSeparatedvalue);
                                }
                            }
                        }

                        // A node in state 1 goes to the helper for its Type, and the else branch,
                        // which holds the folder-by-folder code, is skipped for it. A Type that
                        // matches none of the tests below gets no work in this branch.
                        if (tr.StateImageIndex == 1)
                        {
                            if (objGS.Type.Equals("OST/PST"))
                            {
                                // The OST/PST and OLM helpers take the folder id and the storage
                                // file path. The MBOX helper takes the same pair, Outlook takes
                                // the folder id with the store id, and the EML, EMLX and MSG
                                // folder helpers take only the directory.
                                ExtractRecursivePSTAdd(tr, objGS.Id, objGS.Path);
                            }
                            else if (objGS.Type.Equals("EML Folder"))
                            {
                                ExportRecursiveEMLFolderAdd(tr, objGS.Path);
                            }
                            else if (objGS.Type.Equals("EMLX Folder"))
                            {
                                ExportRecursiveEMLXFolderAdd(tr, objGS.Path);
                            }
                            else if (objGS.Type.Equals("MSG Folder"))
                            {
                                ExportRecursiveMSGFolderAdd(tr, objGS.Path);
                            }
                            else if (objGS.Type.Equals("OLM"))
                            {
                                ExportRecursiveOLMAdd(tr, objGS.Id, objGS.Path);
                            }
                            else if (objGS.Type.Equals("MBOX File"))
                            {
                                // An MBOX File node records its RootID in the registry right
                                // before its helper is called, under the same free/expired and
                                // Contains tests used for the other types.
                                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                {
                                    if (objGS.Type.Equals("MBOX File"))
                                    {
                                        if (!CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                                        {
                                            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                            if (rk == null)
                                            {
                                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                            }
                                            RegistryKey rkDefault = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                            // Adding the RootID before the value is rebuilt puts
                                            // it at the end of the joined string.
                                            CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                            string strCommaSeparatedvalue = "";

                                            foreach (string s in CForLaunchUp.m_UsedFiles)
                                            {
                                                string strValue = s;
                                                strValue = AesOperation.Encrypt(strValue, funToIV(), funToAESKEY());

                                                if (strCommaSeparatedvalue == "")
                                                {
                                                    strCommaSeparatedvalue = strValue;
                                                }
                                                else
                                                {
                                                    strCommaSeparatedvalue = strCommaSeparatedvalue + "_" + strValue;
                                                }
                                            }

                                            strCommaSeparatedvalue = AesOperation.Encrypt(strCommaSeparatedvalue, funToIV(), funToAESKEY());
                                            rk.SetValue("v11", strCommaSeparatedvalue);
                                            rkDefault.SetValue("v11", strCommaSeparatedvalue);
                                        }

                                    }
                                }

                                // The MBOX helper runs whether or not a registry write happened,
                                // including in the free or expired state.
                                ExportMBOXFolderAdd(tr, objGS.Id, objGS.Path);
                            }
                            else if (objGS.Type.Equals("Outlook"))
                            {
                                // A live Outlook folder is found by its entry id and its store id
                                // rather than by a file path.
                                ExtractRecursiveOutlookAdd(tr, objGS.Id, objGS.StoreId);
                            }

                            else if (objGS.Type.Equals("EML File"))
                            {
                                // A single EML, EMLX or MSG file is passed as the whole node to
                                // its search helper, with no path or id.
                                ExportSearchEMLFolderAdd(tr);
                            }
                            else if (objGS.Type.Equals("EMLX File"))
                            {
                                ExportSearchEMLXFolderAdd(tr);
                            }
                            else if (objGS.Type.Equals("MSG File"))
                            {
                                ExportSearchMSGFolderAdd(tr);
                            }
                        }
                        else
                        {
                            // Mirrors the tree path under m_MainPath as the output directory.
                            // Colons are stripped from the tree path and each path segment is
                            // trimmed. For example, m_MainPath "D:\Out" and FullPath
                            // "C:\Mail\Inbox " become "D:\Out\C\Mail\Inbox" before
                            // funToMakeDirAcceptable is applied. An empty segment at the start (of
                            // a "\\server" or Mono's "\tmp" root) gives "\", as in the other
                            // exporters, so the root is kept; one further on is skipped.
                            var parentnode = tr.Parent;
                            string[] saFSEntries = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                            string strPath = "";

                            foreach (string name in saFSEntries)
                            {
                                if (name == "")
                                {
                                    strPath = strPath == "" ? @"\" : strPath;
                                }
                                else if (strPath.Equals(""))
                                {
                                    strPath = name.Trim();
                                }
                                else
                                {
                                    strPath = strPath + "\\" + name.Trim();
                                }
                            }
                            // strPath is the output folder that each branch passes to
                            // strToCreateDirectory. The MBOX branch appends one more segment to it
                            // first, and the OLM branch passes it through funToMakeDirAcceptable
                            // once more.
                            strPath = funToMakeDirAcceptable(strPath);
                            // Only a node with a parent node is read here. A root that reaches
                            // this branch in a state other than 1 gets no extraction and no save.
                            if (parentnode != null)
                            {
                                // strCompleteFolPath takes the value strToCreateDirectory returns
                                // for this node, and save_email_addresses writes to that folder. A
                                // branch that never sets it leaves it "" for the save at the end
                                // of the branches.
                                string strCompleteFolPath = "";

                                if (objGS.Type.Equals("OST/PST"))
                                {
                                    PersonalStorage pst = null;
                                    try
                                    {
                                        // The PST is opened for each folder and disposed after the
                                        // item loop, or in the catch when the folder fails.
                                        pst = PersonalStorage.FromFile(objGS.Path);

                                        Aspose.Email.Storage.Pst.FolderInfo fi;
                                        pst.TryToGetFolderById(objGS.Id, out fi);
                                        List<Aspose.Email.Storage.Pst.MessageInfo> OutlookEmails2 = null;

                                        // OutlookEmails2 stays null for an empty folder. With more
                                        // than 25 items in the free or expired state, only the
                                        // first 25 are listed, starting at index 0; otherwise
                                        // every item is listed. A folder of 40 items gives 25
                                        // entries in the free state and 40 otherwise.
                                        if (fi.ContentCount > 0)
                                        {
                                            if (fi.ContentCount > 25)
                                            {
                                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                {
                                                    OutlookEmails2 = fi.GetContents(0, 25).ToList();
                                                }
                                                else
                                                {
                                                    OutlookEmails2 = fi.GetContents().ToList();
                                                }
                                            }
                                            else
                                            {
                                                OutlookEmails2 = fi.GetContents().ToList();
                                            }
                                        }

                                        // iTotal is the number of listed items, or 0 for a null or
                                        // empty list. It bounds every index used below, so
                                        // OutlookEmails2[i] always falls within the list.
                                        int iTotal = 0;
                                        if (OutlookEmails2 == null)
                                        {
                                            iTotal = 0;
                                        }
                                        else if (OutlookEmails2.Count == 0)
                                        {
                                            iTotal = 0;
                                        }
                                        else
                                        {
                                            iTotal = OutlookEmails2.Count;
                                        }

                                        // The output folder is requested before any item is read,
                                        // and strToCreateDirectory receives the item count
                                        // together with the path, even when that count is 0.
                                        strCompleteFolPath = strToCreateDirectory(strPath, iTotal);
                                        // Maximum is set to the listed count before the loop, so
                                        // every Value written below, from 0 to iTotal - 1, stays
                                        // inside the bar's range.
                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            this.progressBar1.Maximum = iTotal;
                                        }));
                                        // Items are visited in batches of 1000, and iForOST is the
                                        // number of batches, rounded up. For iTotal 2500,
                                        // iFullBatches is 2 and iRemainder is 500, so iForOST is
                                        // 3. For 2000 it is 2, and for 300 it is 1, because
                                        // iFullBatches is 0.
                                        var iFullBatches = iTotal / 1000;
                                        var iRemainder = iTotal % 1000;
                                        int k1 = 0;
                                        int iForOST = 0;

                                        if (iFullBatches == 0)
                                        {
                                            iForOST = 1;
                                        }
                                        else if (iRemainder != 0)
                                        {
                                            iForOST = iFullBatches + 1;
                                        }
                                        else
                                        {
                                            iForOST = iFullBatches;
                                        }

                                        // This guard is needed because, with iTotal 0, the count
                                        // above still gives one batch. With iRemainder 0, that
                                        // batch would cover indices 0 to 999 of a null or empty
                                        // list.
                                        if (iTotal > 0)
                                        {
                                            for (; iForOST > k1; k1++)
                                            {
                                                // The cancel flag is tested before each batch as
                                                // well as before each item inside it.
                                                if (m_bool)
                                                {
                                                    break;
                                                }
                                                int iStartOST = 0;
                                                int iEndOST = 0;

                                                // Only the last batch can be short. For iTotal 2500
                                                // the batches cover indices 0 to 999, 1000 to 1999
                                                // and 2000 to 2499. For iTotal 2000 the last batch
                                                // is a full 1000 starting at 1000, so every index
                                                // from 0 to iTotal - 1 is visited exactly once.
                                                if ((iForOST - 1) == k1)
                                                {
                                                    if (iRemainder != 0)
                                                    {
                                                        iStartOST = (k1 * 1000 + 0);
                                                        iEndOST = (iStartOST + iRemainder);
                                                    }
                                                    else
                                                    {
                                                        iStartOST = (k1 * 1000 + 0);
                                                        iEndOST = (iStartOST + 1000);
                                                    }
                                                }
                                                else
                                                {
                                                    iStartOST = (k1 * 1000 + 0);
                                                    iEndOST = (iStartOST + 1000);
                                                }

                                                // Because of the per-item test, a cancel takes
                                                // effect before the next item rather than at the end
                                                // of a batch.
                                                for (int i = iStartOST; i < iEndOST; i++)
                                                {
                                                    if (m_bool)
                                                    {
                                                        break;
                                                    }
                                                    // These delegates capture the loop variable i.
                                                    // Invoke waits for them to run, so they always see
                                                    // the number of the current item, never a later one.
                                                    progressBar1.Invoke(new Action(delegate
                                                    {
                                                        this.progressBar1.Value = i;
                                                    }));
                                                    label1.Invoke(new Action(delegate ()
                                                    {
                                                        // The label shows the zero-based index, so the first
                                                        // item reads as "item No.- 0 of" the total, and the
                                                        // last one as iTotal - 1.
                                                        label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString();
                                                    }));

                                                    // Each item has its own try, so one failing item is
                                                    // logged, or shown in a dialog, and the loop moves
                                                    // to the next index while the PST stays open.
                                                    try
                                                    {
                                                        // The message class comes from the folder listing
                                                        // and decides how, and whether, the full item is
                                                        // extracted.
                                                        Aspose.Email.Storage.Pst.MessageInfo mi = OutlookEmails2[i];
                                                        string strClass = mi.MessageClass;

                                                        // Mail and posts are matched by prefix in any case,
                                                        // so derived classes such as "IPM.Note.SMIME" count
                                                        // as mail. Other classes are routed to the branches
                                                        // below, and unknown classes are skipped.
                                                        if (strClass.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase) || strClass.StartsWith("IPM.Post", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            // ExtractMessage reads the full item from the open
                                                            // storage, and ToMapiMessageItem returns its typed
                                                            // form. If the returned item is not a MapiMessage,
                                                            // the cast throws into the item catch below.
                                                            MapiMessage msg = (MapiMessage)pst.ExtractMessage(mi).ToMapiMessageItem();
                                                            // Each of m_BoolBCC, m_BoolCC, m_BoolTo and
                                                            // m_BoolFrom adds its own category independently.
                                                            // Each enabled recipient flag walks msg.Recipients
                                                            // again and keeps only its own recipient type.
                                                            if (m_BoolBCC)
                                                            {
                                                                if (msg.Recipients.Count > 0)
                                                                {
                                                                    // Each BCC recipient's EmailAddress is added under
                                                                    // "BCC", and a recipient whose address is null is
                                                                    // skipped. The display property below is read even
                                                                    // when the recipient list is empty.
                                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                                    {
                                                                        MapiRecipientType recipientType = objRec.RecipientType;

                                                                        if (recipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                                        {
                                                                            string strTemp = objRec.EmailAddress;

                                                                            if (strTemp != null)
                                                                            {
                                                                                add_address_to_list(strTemp, "BCC");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // PR_DISPLAY_BCC_W is decoded and passed as one
                                                                // whole string. A message with both BCC recipients
                                                                // and this property therefore calls
                                                                // add_address_to_list for "BCC" from both sources.
                                                                MapiProperty prBcc = msg.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                                                                if (prBcc != null)
                                                                {
                                                                    // The property bytes are UTF-16 text, so they are
                                                                    // decoded as Unicode, and any NUL character, such
                                                                    // as the terminating one, is removed.
                                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prBcc.Data, 0, prBcc.Data.Length).Replace("\0", "");
                                                                    add_address_to_list(strTemp, "BCC");
                                                                }
                                                            }
                                                            // CC uses the same two sources as BCC: the MAPI_CC
                                                            // recipients first, then the PR_DISPLAY_CC_W string.
                                                            if (m_BoolCC)
                                                            {
                                                                if (msg.Recipients.Count > 0)
                                                                {
                                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                                    {
                                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                                        if (recipientType.Equals(MapiRecipientType.MAPI_CC))
                                                                        {
                                                                            string strTemp = objRec.EmailAddress;
                                                                            if (strTemp != null)
                                                                            {
                                                                                add_address_to_list(strTemp, "CC");
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                MapiProperty prCC = msg.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                                                                if (prCC != null)
                                                                {
                                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prCC.Data, 0, prCC.Data.Length).Replace("\0", "");
                                                                    add_address_to_list(strTemp, "CC");
                                                                }
                                                            }
                                                            // The To category draws on four sources: MAPI_TO
                                                            // recipients, the PR_DISPLAY_TO_W string, and the
                                                            // received-representing and received-by address
                                                            // properties. Each source that is present is added
                                                            // under "To".
                                                            if (m_BoolTo)
                                                            {
                                                                if (msg.Recipients.Count > 0)
                                                                {
                                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                                    {
                                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                                        if (recipientType.Equals(MapiRecipientType.MAPI_TO))
                                                                        {
                                                                            string strTemp = objRec.EmailAddress;
                                                                            if (strTemp != null)
                                                                            {
                                                                                add_address_to_list(strTemp, "To");
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                MapiProperty prTo = msg.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                                                                if (prTo != null)
                                                                {
                                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prTo.Data, 0, prTo.Data.Length).Replace("\0", "");
                                                                    add_address_to_list(strTemp, "To");
                                                                }

                                                                // In this branch the received-representing address
                                                                // is read from the 8-bit tag and decoded with
                                                                // Encoding.Default. The EML, EMLX, MSG, OLM and MBOX
                                                                // branches read its _W tag as UTF-16 instead. NUL
                                                                // characters are removed in both cases.
                                                                MapiProperty prRec = msg.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                                                                if (prRec != null)
                                                                {
                                                                    string strTemp = System.Text.Encoding.Default.GetString(prRec.Data, 0, prRec.Data.Length).Replace("\0", "");
                                                                    add_address_to_list(strTemp, "To");
                                                                }

                                                                MapiProperty prRecBy = msg.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                                                if (prRecBy != null)
                                                                {
                                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prRecBy.Data, 0, prRecBy.Data.Length).Replace("\0", "");
                                                                    add_address_to_list(strTemp, "To");
                                                                }
                                                            }
                                                            // From uses no recipient list. It reads the sender
                                                            // address, the sent-representing address and the
                                                            // SMTP form of the sent-representing address, and
                                                            // adds each one present under "From".
                                                            if (m_BoolFrom)
                                                            {
                                                                MapiProperty msgFrom = msg.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                                                if (msgFrom != null)
                                                                {
                                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFrom.Data, 0, msgFrom.Data.Length).Replace("\0", "");
                                                                    add_address_to_list(strTemp, "From");
                                                                }

                                                                MapiProperty msgFromRep = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                                                if (msgFromRep != null)
                                                                {
                                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRep.Data, 0, msgFromRep.Data.Length).Replace("\0", "");
                                                                    add_address_to_list(strTemp, "From");
                                                                }

                                                                // Because the SMTP form is read as well, a message
                                                                // carrying both forms of the sent-representing
                                                                // address passes both strings under "From".
                                                                MapiProperty msgFromRepSmtp = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                                                if (msgFromRepSmtp != null)
                                                                {
                                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRepSmtp.Data, 0, msgFromRepSmtp.Data.Length).Replace("\0", "");
                                                                    add_address_to_list(strTemp, "From");
                                                                }
                                                            }
                                                        }
                                                        else if (strClass.Equals("IPM.Contact"))
                                                        {
                                                            // Unlike the mail test, the other classes are
                                                            // compared exactly and case-sensitively, so a
                                                            // derived class such as "IPM.Contact.Custom" matches
                                                            // no branch and is skipped. An item is extracted
                                                            // only when its category flag is set, so with
                                                            // m_BoolContact off a contact is never read.
                                                            if (m_BoolContact)
                                                            {
                                                                MapiContact msg = (MapiContact)pst.ExtractMessage(mi).ToMapiMessageItem();
                                                                // The three e-mail slots are read in separate try
                                                                // blocks, so an exception on Email1 is logged and
                                                                // Email2 and Email3 are still tried. These inner
                                                                // errors go to the log only and never open a dialog.
                                                                try
                                                                {
                                                                    string strTemp = msg.ElectronicAddresses.Email1.EmailAddress;
                                                                    if (strTemp != null)
                                                                    {
                                                                        add_address_to_list(strTemp, "Contact");
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    // Each log entry holds the current time, "___", the
                                                                    // message, the stack trace and a separator line.
                                                                    // Every error in this method is logged in this
                                                                    // format.
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                                try
                                                                {
                                                                    string strTemp = msg.ElectronicAddresses.Email2.EmailAddress;
                                                                    if (strTemp != null)
                                                                    {
                                                                        add_address_to_list(strTemp, "Contact");
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                                try
                                                                {
                                                                    string strTemp = msg.ElectronicAddresses.Email3.EmailAddress;
                                                                    if (strTemp != null)
                                                                    {
                                                                        add_address_to_list(strTemp, "Contact");
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                            }
                                                        }
                                                        else if (strClass.Equals("IPM.DistList"))
                                                        {
                                                            // A distribution list also counts under "Contact".
                                                            // Each member with a non-null EmailAddress is added,
                                                            // but one try covers the whole member list, so an
                                                            // exception stops the remaining members of that
                                                            // list.
                                                            if (m_BoolContact)
                                                            {
                                                                MapiDistributionList msg = (MapiDistributionList)pst.ExtractMessage(mi).ToMapiMessageItem();
                                                                try
                                                                {
                                                                    if (msg.Members.Count > 0)
                                                                    {
                                                                        foreach (MapiDistributionListMember objRec in msg.Members)
                                                                        {
                                                                            if (objRec.EmailAddress != null)
                                                                            {
                                                                                add_address_to_list(objRec.EmailAddress, "Contact");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                            }
                                                        }
                                                        else if (strClass.Equals("IPM.Task"))
                                                        {
                                                            // Task addresses come from two sources in separate
                                                            // tries: the attendees in msg.Users and the task's
                                                            // recipients. Both are added under "Task" without
                                                            // any recipient-type filter.
                                                            if (m_BoolTask)
                                                            {
                                                                MapiTask msg = (MapiTask)pst.ExtractMessage(mi).ToMapiMessageItem();
                                                                try
                                                                {
                                                                    foreach (MapiRecipient objRec in msg.Users.Attendees)
                                                                    {
                                                                        if (objRec.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(objRec.EmailAddress, "Task");
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                                try
                                                                {
                                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                                    {
                                                                        if (objRec.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(objRec.EmailAddress, "Task");
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                            }
                                                        }
                                                        else if (strClass.Equals("IPM.Appointment"))
                                                        {
                                                            // A calendar item gives the organizer, all
                                                            // recipients of any type and the appointment
                                                            // recipients in msg.Attendees, each read in its own
                                                            // try and added under "Calendar". An address found
                                                            // in two of these sources is passed twice.
                                                            if (m_BoolCalendar)
                                                            {
                                                                MapiCalendar msg = (MapiCalendar)pst.ExtractMessage(mi).ToMapiMessageItem();
                                                                try
                                                                {
                                                                    string strTemp = msg.Organizer.EmailAddress;
                                                                    if (strTemp != null)
                                                                    {
                                                                        add_address_to_list(strTemp, "Calendar");
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                                try
                                                                {
                                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                                    {
                                                                        if (objRec.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(objRec.EmailAddress, "Calendar");
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                                try
                                                                {
                                                                    foreach (MapiRecipient objRec in msg.Attendees.AppointmentRecipients)
                                                                    {
                                                                        if (objRec.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(objRec.EmailAddress, "Calendar");
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                            }
                                                        }
                                                        else if (strClass.Equals("IPM.Activity"))
                                                        {
                                                            if (m_BoolJournal)
                                                            {
                                                                // The recipients of a journal item are its contacts,
                                                                // typed as To, and they are added under "Journal".
                                                                MapiJournal msg = (MapiJournal)pst.ExtractMessage(mi).ToMapiMessageItem();
                                                                // One try covers the whole recipient loop, so an
                                                                // exception leaves the later recipients of this
                                                                // journal item unread.
                                                                try
                                                                {
                                                                    if (msg.Recipients.Count > 0)
                                                                    {
                                                                        foreach (MapiRecipient objRec in msg.Recipients)
                                                                        {
                                                                            MapiRecipientType recipientType = objRec.RecipientType;
                                                                            if (recipientType.Equals(MapiRecipientType.MAPI_TO))
                                                                            {
                                                                                string strTemp = objRec.EmailAddress;
                                                                                if (strTemp != null)
                                                                                {
                                                                                    add_address_to_list(strTemp, "Journal");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception excp)
                                                                {
                                                                    WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                    var strError = excp.Message;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // An item that cannot be read is reported as the catch of this
                                                        // folder reports it, but the loop goes on with the next item.
                                                        if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                                                        {
                                                            // An error whose message matches one of these three
                                                            // texts is only logged. Any other error is logged
                                                            // and also shown in a modal box owned by objTop, and
                                                            // because Invoke waits, the item loop pauses until
                                                            // the box is closed.
                                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                        }
                                                        else
                                                        {
                                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                            objTop.Invoke(new Action(delegate
                                                            {
                                                                MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            }));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // On success the storage is disposed here; on failure the
                                        // catch below disposes it.
                                        pst.Dispose();
                                        pst = null;
                                    }
                                    catch (Exception ex)
                                    {
                                        // pst is null when PersonalStorage.FromFile itself failed,
                                        // so there is nothing to dispose. Otherwise the storage is
                                        // released before the error is reported.
                                        if (pst != null)
                                        {
                                            pst.Dispose();
                                        }
                                        pst = null;
                                        // A failure at folder level ends the work on this folder
                                        // only. The node loop continues with the next node, and
                                        // the save after the branches still runs with whatever
                                        // strCompleteFolPath holds.
                                        if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                                        {
                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        else
                                        {
                                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(delegate
                                            {
                                                MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }));
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("EML Folder"))
                                {
                                    // For an EML folder the label shows the directory path on disk
                                    // instead of the tree path set earlier.
                                    labelMigratingFolder.Invoke(new Action(delegate ()
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));
                                    labelMigratingFolder.Invoke(new Action(delegate
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));
                                    strCompleteFolPath = "";
                                    string pEML = "*.eml";
                                    // GetFiles with a three-letter extension pattern such as
                                    // "*.eml" also matches longer extensions that begin with it,
                                    // such as ".emlx". The exact-extension filter therefore keeps
                                    // only .eml files, ignoring case. For a folder holding a.eml,
                                    // b.EML and c.emlx, iEmailCount is 2.
                                    int iEmailCount = Directory.GetFiles(objGS.Path, pEML).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)).Count();
                                    strCompleteFolPath = strToCreateDirectory(strPath, iEmailCount);
                                    // i counts from 1, so the progress Value and the label run
                                    // from 1 to iEmailCount, and that top value equals the Maximum
                                    // set below.
                                    int i = 1;
                                    progressBar1.Invoke(new Action(delegate
                                    {
                                        this.progressBar1.Maximum = iEmailCount;
                                    }));
                                    foreach (var eachEmlFile in Directory.GetFiles(objGS.Path, pEML).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)))
                                    {
                                        // In the free or expired state the loop stops after 25
                                        // files: i is 26 on the 26th file, so it breaks before any
                                        // work on that file.
                                        if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && (i > 25))
                                        {
                                            break;
                                        }

                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            this.progressBar1.Value = i;
                                        }));
                                        label1.Invoke(new Action(delegate ()
                                        {
                                            label1.Text = "Extracting item No.- " + i.ToString() + " of " + iEmailCount.ToString();
                                        }));

                                        try
                                        {
                                            string[] strName = eachEmlFile.Split('\\');

                                            Aspose.Email.EmlLoadOptions oEmlOptions = new Aspose.Email.EmlLoadOptions();
                                            oEmlOptions.PreserveTnefAttachments = true;
                                            // PreserveTnefAttachments is set before loading, and
                                            // the loaded MailMessage is converted with
                                            // MapiMessage.FromMailMessage. That conversion lets
                                            // the same MAPI recipient and property reads serve
                                            // EML, EMLX, MSG and MBOX input.
                                            MapiMessage msg = MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(eachEmlFile, oEmlOptions));

                                            if (m_BoolBCC)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "BCC");
                                                            }
                                                        }
                                                    }
                                                }
                                                MapiProperty prBcc = msg.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                                                if (prBcc != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prBcc.Data, 0, prBcc.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "BCC");
                                                }
                                            }
                                            if (m_BoolCC)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_CC))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "CC");
                                                            }
                                                        }
                                                    }
                                                }

                                                MapiProperty prCC = msg.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                                                if (prCC != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prCC.Data, 0, prCC.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "CC");
                                                }
                                            }
                                            if (m_BoolTo)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_TO))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "To");
                                                            }
                                                        }
                                                    }
                                                }

                                                MapiProperty prTo = msg.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                                                if (prTo != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prTo.Data, 0, prTo.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }

                                                // The file-based branches read the _W form of the
                                                // received-representing tag and decode it as UTF-16,
                                                // like the other address properties.
                                                MapiProperty prRec = msg.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W];
                                                if (prRec != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prRec.Data, 0, prRec.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }

                                                MapiProperty prRecBy = msg.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                                if (prRecBy != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prRecBy.Data, 0, prRecBy.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }
                                            }
                                            if (m_BoolFrom)
                                            {
                                                MapiProperty msgFrom = msg.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                                if (msgFrom != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFrom.Data, 0, msgFrom.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }

                                                MapiProperty msgFromRep = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                                if (msgFromRep != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRep.Data, 0, msgFromRep.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }

                                                MapiProperty msgFromRepSmtp = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                                if (msgFromRepSmtp != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRepSmtp.Data, 0, msgFromRepSmtp.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A message that cannot be read is reported as the catch of the
                                            // run reports it, but the loop goes on with the next file.
                                            if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                            else
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                objTop.Invoke(new Action(delegate
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }));
                                            }
                                        }
                                        // i is incremented after the catch, so a file that threw
                                        // still counts toward the 25-file limit and still advances
                                        // the progress value.
                                        i++;
                                    }

                                    // With the structure omitted, this folder's addresses are
                                    // saved to its own output folder here. The save after the
                                    // branches then calls save_email_addresses again with the same
                                    // strCompleteFolPath.
                                    if (ExtractEmailAddresses.m_BoolOmitStructure)
                                    {
                                        save_email_addresses(strCompleteFolPath);
                                    }
                                }
                                else if (objGS.Type.Equals("EMLX Folder"))
                                {
                                    labelMigratingFolder.Invoke(new Action(delegate ()
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));
                                    labelMigratingFolder.Invoke(new Action(delegate
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));
                                    strCompleteFolPath = "";
                                    string pEML = "*.emlx";
                                    // The pattern "*.emlx" has a four-letter extension, which
                                    // GetFiles matches exactly, so no extra extension filter is
                                    // needed.
                                    int iEmailCount = Directory.GetFiles(objGS.Path, pEML).Length;
                                    strCompleteFolPath = strToCreateDirectory(strPath, iEmailCount);
                                    int i = 1;
                                    progressBar1.Invoke(new Action(delegate
                                    {
                                        this.progressBar1.Maximum = iEmailCount;
                                    }));
                                    foreach (var eachEmlFile in Directory.GetFiles(objGS.Path, pEML))
                                    {
                                        // This loop uses the same 25-file limit as the EML branch,
                                        // and as there, it does not test the cancel flag.
                                        if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && (i > 25))
                                        {
                                            break;
                                        }

                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            this.progressBar1.Value = i;
                                        }));
                                        label1.Invoke(new Action(delegate ()
                                        {
                                            label1.Text = "Extracting item No.- " + i.ToString() + " of " + iEmailCount.ToString();
                                        }));

                                        try
                                        {
                                            string[] strName = eachEmlFile.Split('\\');

                                            Aspose.Email.EmlxLoadOptions options = new Aspose.Email.EmlxLoadOptions();

                                            // EMLX files load with PreserveEmbeddedMessageFormat
                                            // set, then go through the same MapiMessage conversion
                                            // as EML files.
                                            options.PreserveEmbeddedMessageFormat = true;



                                            MapiMessage msg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(eachEmlFile, options));

                                            if (m_BoolBCC)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "BCC");
                                                            }
                                                        }
                                                    }
                                                }
                                                MapiProperty prBcc = msg.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                                                if (prBcc != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prBcc.Data, 0, prBcc.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "BCC");
                                                }
                                            }
                                            if (m_BoolCC)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_CC))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "CC");
                                                            }
                                                        }
                                                    }
                                                }

                                                MapiProperty prCC = msg.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                                                if (prCC != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prCC.Data, 0, prCC.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "CC");
                                                }
                                            }
                                            if (m_BoolTo)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_TO))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "To");
                                                            }
                                                        }
                                                    }
                                                }

                                                MapiProperty prTo = msg.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                                                if (prTo != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prTo.Data, 0, prTo.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }

                                                MapiProperty prRec = msg.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W];
                                                if (prRec != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prRec.Data, 0, prRec.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }

                                                MapiProperty prRecBy = msg.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                                if (prRecBy != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prRecBy.Data, 0, prRecBy.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }
                                            }
                                            if (m_BoolFrom)
                                            {
                                                MapiProperty msgFrom = msg.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                                if (msgFrom != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFrom.Data, 0, msgFrom.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }

                                                MapiProperty msgFromRep = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                                if (msgFromRep != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRep.Data, 0, msgFromRep.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }

                                                MapiProperty msgFromRepSmtp = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                                if (msgFromRepSmtp != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRepSmtp.Data, 0, msgFromRepSmtp.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A message that cannot be read is reported as the catch of the
                                            // run reports it, but the loop goes on with the next file.
                                            if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                            else
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                objTop.Invoke(new Action(delegate
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }));
                                            }
                                        }
                                        i++;
                                    }

                                    // As in the EML branch, the per-folder save happens here and
                                    // is followed by the save after the branches.
                                    if (ExtractEmailAddresses.m_BoolOmitStructure)
                                    {
                                        save_email_addresses(strCompleteFolPath);
                                    }
                                }
                                else if (objGS.Type.Equals("MSG Folder"))
                                {
                                    labelMigratingFolder.Invoke(new Action(delegate ()
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));
                                    labelMigratingFolder.Invoke(new Action(delegate
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));
                                    string pEML = "*.msg";
                                    // MSG files are counted and listed with "*.msg" and no further
                                    // filter, and both GetFiles calls use the same pattern.
                                    int iEmailCount = Directory.GetFiles(objGS.Path, pEML).Length;
                                    strCompleteFolPath = strToCreateDirectory(strPath, iEmailCount);
                                    int i = 1;
                                    progressBar1.Invoke(new Action(delegate
                                    {
                                        this.progressBar1.Maximum = iEmailCount;
                                    }));
                                    foreach (var eachEmlFile in Directory.GetFiles(objGS.Path, pEML))
                                    {
                                        if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && (i > 25))
                                        {
                                            break;
                                        }

                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            this.progressBar1.Value = i;
                                        }));
                                        label1.Invoke(new Action(delegate ()
                                        {
                                            label1.Text = "Extracting item No.- " + i.ToString() + " of " + iEmailCount.ToString();
                                        }));

                                        try
                                        {
                                            string[] strName = eachEmlFile.Split('\\');

                                            Aspose.Email.MsgLoadOptions msgLoad = new Aspose.Email.MsgLoadOptions();

                                            msgLoad.PreserveTnefAttachments = true;

                                            // MSG files are loaded as a MailMessage with
                                            // MsgLoadOptions, with PreserveTnefAttachments set,
                                            // and then converted to a MapiMessage in the same way
                                            // as EML and EMLX input.
                                            MapiMessage msg = MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(eachEmlFile, msgLoad));

                                            if (m_BoolBCC)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "BCC");
                                                            }
                                                        }
                                                    }
                                                }
                                                MapiProperty prBcc = msg.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                                                if (prBcc != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prBcc.Data, 0, prBcc.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "BCC");
                                                }
                                            }
                                            if (m_BoolCC)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_CC))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "CC");
                                                            }
                                                        }
                                                    }
                                                }

                                                MapiProperty prCC = msg.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                                                if (prCC != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prCC.Data, 0, prCC.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "CC");
                                                }
                                            }
                                            if (m_BoolTo)
                                            {
                                                if (msg.Recipients.Count > 0)
                                                {
                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                    {
                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                        if (recipientType.Equals(MapiRecipientType.MAPI_TO))
                                                        {
                                                            string strTemp = objRec.EmailAddress;
                                                            if (strTemp != null)
                                                            {
                                                                add_address_to_list(strTemp, "To");
                                                            }
                                                        }
                                                    }
                                                }

                                                MapiProperty prTo = msg.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                                                if (prTo != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prTo.Data, 0, prTo.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }

                                                MapiProperty prRec = msg.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W];
                                                if (prRec != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prRec.Data, 0, prRec.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }

                                                MapiProperty prRecBy = msg.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                                if (prRecBy != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(prRecBy.Data, 0, prRecBy.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "To");
                                                }
                                            }
                                            if (m_BoolFrom)
                                            {
                                                MapiProperty msgFrom = msg.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                                if (msgFrom != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFrom.Data, 0, msgFrom.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }

                                                MapiProperty msgFromRep = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                                if (msgFromRep != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRep.Data, 0, msgFromRep.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }

                                                MapiProperty msgFromRepSmtp = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                                if (msgFromRepSmtp != null)
                                                {
                                                    string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRepSmtp.Data, 0, msgFromRepSmtp.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTemp, "From");
                                                }
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            // A message that cannot be read is reported as the catch of the
                                            // run reports it, but the loop goes on with the next file.
                                            if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                            else
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                objTop.Invoke(new Action(delegate
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }));
                                            }
                                        }
                                        i++;
                                    }
                                    if (ExtractEmailAddresses.m_BoolOmitStructure)
                                    {
                                        // The MSG folder is saved here when the structure is
                                        // omitted, and again by the save after the branches.
                                        save_email_addresses(strCompleteFolPath);
                                    }
                                }
                                else if (objGS.Type.Equals("OLM"))
                                {
                                    labelMigratingFolder.Invoke(new Action(delegate ()
                                    {
                                        // The label shows strPath without the m_MainPath prefix
                                        // and its backslash. For m_MainPath "D:\Out" and strPath
                                        // "D:\Out\C\Mail\Inbox", it shows "C\Mail\Inbox".
                                        labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
                                    }));
                                    labelMigratingFolder.Invoke(new Action(delegate
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                                    }));

                                    strPath = funToMakeDirAcceptable(strPath);
                                    progressBar1.Invoke(new Action(delegate
                                    {
                                        this.progressBar1.Value = 0;
                                    }));
                                    // The bar is reset again because this branch computes its own
                                    // total further down, after the storage is opened.
                                    iProcessing = 0;
                                    progressBar1.Invoke(new Action(delegate
                                    {
                                        this.progressBar1.Maximum = 0;
                                    }));
                                    // The OLM storage is kept in the m_OLM field. The one left
                                    // open by an earlier folder is disposed first, so only one
                                    // handle is held at a time.
                                    if (m_OLM != null)
                                    {
                                        m_OLM.Dispose();
                                    }
                                    m_OLM = Aspose.Email.Storage.Olm.OlmStorage.FromFile(objGS.Path);

                                    Aspose.Email.Storage.Olm.OlmFolder fi = null;

                                    // RootID is read as a backslash-separated folder path whose
                                    // last character is dropped. For RootID "Inbox\Projects\", the
                                    // walk gets "Inbox" from the storage, then its subfolder
                                    // "Projects", and fi ends on the last folder named.
                                    foreach (string item in objGS.RootID.Substring(0, objGS.RootID.Length - 1).Split('\\'))
                                    {
                                        if (fi == null)
                                        {
                                            fi = m_OLM.GetFolder(item, true);
                                        }
                                        else
                                        {
                                            fi = fi.GetSubFolder(item, true);
                                        }
                                    }

                                    List<Aspose.Email.Storage.Olm.OlmMessageInfo> OutlookEmails2 = null;

                                    if (fi.MessageCount > 0)
                                    {
                                        // OLM listing caps at 10 items in the free or expired
                                        // state, where the PST branch caps at 25. A folder of 30
                                        // messages gives 10 entries then and 30 otherwise, and an
                                        // empty folder leaves the list null.
                                        if (fi.MessageCount > 10)
                                        {
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                OutlookEmails2 = fi.EnumerateMessages(0, 10).ToList();
                                            }
                                            else
                                            {
                                                OutlookEmails2 = fi.EnumerateMessages().ToList();
                                            }
                                        }
                                        else
                                        {
                                            OutlookEmails2 = fi.EnumerateMessages().ToList();
                                        }
                                    }
                                    // iTotal again bounds every index, and the batch arithmetic
                                    // below matches the PST branch, with each batch starting at k1
                                    // * 1000.
                                    int iTotal = 0;
                                    if (OutlookEmails2 == null)
                                    {
                                        iTotal = 0;
                                    }
                                    else if (OutlookEmails2.Count == 0)
                                    {
                                        iTotal = 0;
                                    }
                                    else
                                    {
                                        iTotal = OutlookEmails2.Count;
                                    }

                                    // The output folder is requested even when iTotal is 0, so an
                                    // empty OLM folder still gets its directory.
                                    strCompleteFolPath = strToCreateDirectory(strPath, iTotal);
                                    progressBar1.Invoke(new Action(delegate
                                    {
                                        this.progressBar1.Maximum = iTotal;
                                    }));
                                    var iFullBatches = iTotal / 1000;
                                    var iRemainder = iTotal % 1000;
                                    int k1 = 0;

                                    int iForOST = 0;

                                    if (iFullBatches == 0)
                                    {
                                        iForOST = 1;
                                    }
                                    else if (iRemainder != 0)
                                    {
                                        iForOST = iFullBatches + 1;
                                    }
                                    else
                                    {
                                        iForOST = iFullBatches;
                                    }

                                    // This guard keeps an empty folder from reaching
                                    // OutlookEmails2[0], as in the PST branch.
                                    if (iTotal > 0)
                                    {
                                        for (; iForOST > k1; k1++)
                                        {
                                            if (m_bool)
                                            {
                                                break;
                                            }
                                            int iStartOST = 0;
                                            int iEndOST = 0;

                                            if ((iForOST - 1) == k1)
                                            {
                                                if (iRemainder != 0)
                                                {
                                                    iStartOST = (k1 * 1000 + 0);
                                                    iEndOST = (iStartOST + iRemainder);
                                                }
                                                else
                                                {
                                                    iStartOST = (k1 * 1000 + 0);
                                                    iEndOST = (iStartOST + 1000);
                                                }
                                            }
                                            else
                                            {
                                                iStartOST = (k1 * 1000 + 0);
                                                iEndOST = (iStartOST + 1000);
                                            }

                                            for (int i = iStartOST; i < iEndOST; i++)
                                            {
                                                if (m_bool)
                                                {
                                                    break;
                                                }
                                                progressBar1.Invoke(new Action(delegate
                                                {
                                                    this.progressBar1.Value = i;
                                                }));
                                                label1.Invoke(new Action(delegate ()
                                                {
                                                    // As in the PST branch, the label counts from 0, and
                                                    // the bar's Value ends at iTotal - 1.
                                                    label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString();
                                                }));

                                                try
                                                {
                                                    Aspose.Email.Storage.Olm.OlmMessageInfo mi = OutlookEmails2[i];
                                                    m_OLM.ExtractMapiMessage(mi);

                                                    Aspose.Email.Mapi.MailConversionOptions emlOptions = new Aspose.Email.Mapi.MailConversionOptions();

                                                    emlOptions.KeepOriginalEmailAddresses = true;
                                                    emlOptions.PreserveEmbeddedMessageFormat = true;
                                                    emlOptions.PreserveRtfContent = true;

                                                    string strClass = mi.MessageClass;
                                                    // Class routing matches the PST branch: mail and
                                                    // post by prefix in any case, the other classes by
                                                    // exact match, and each class gated by its category
                                                    // flag.
                                                    if (strClass.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase) || strClass.StartsWith("IPM.Post", StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        // ExtractMapiMessage returns the MAPI form of the
                                                        // OLM item, and ToMapiMessageItem gives the typed
                                                        // item used for the cast.
                                                        MapiMessage msg = (MapiMessage)m_OLM.ExtractMapiMessage(mi).ToMapiMessageItem();
                                                        if (m_BoolBCC)
                                                        {
                                                            if (msg.Recipients.Count > 0)
                                                            {
                                                                foreach (MapiRecipient objRec in msg.Recipients)
                                                                {
                                                                    MapiRecipientType recipientType = objRec.RecipientType;
                                                                    if (recipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                                    {
                                                                        string strTemp = objRec.EmailAddress;
                                                                        if (strTemp != null)
                                                                        {
                                                                            add_address_to_list(strTemp, "BCC");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            MapiProperty prBcc = msg.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                                                            if (prBcc != null)
                                                            {
                                                                string strTemp = System.Text.Encoding.Unicode.GetString(prBcc.Data, 0, prBcc.Data.Length).Replace("\0", "");
                                                                add_address_to_list(strTemp, "BCC");
                                                            }
                                                        }
                                                        if (m_BoolCC)
                                                        {
                                                            if (msg.Recipients.Count > 0)
                                                            {
                                                                foreach (MapiRecipient objRec in msg.Recipients)
                                                                {
                                                                    MapiRecipientType recipientType = objRec.RecipientType;
                                                                    if (recipientType.Equals(MapiRecipientType.MAPI_CC))
                                                                    {
                                                                        string strTemp = objRec.EmailAddress;
                                                                        if (strTemp != null)
                                                                        {
                                                                            add_address_to_list(strTemp, "CC");
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            MapiProperty prCC = msg.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                                                            if (prCC != null)
                                                            {
                                                                string strTemp = System.Text.Encoding.Unicode.GetString(prCC.Data, 0, prCC.Data.Length).Replace("\0", "");
                                                                add_address_to_list(strTemp, "CC");
                                                            }
                                                        }
                                                        if (m_BoolTo)
                                                        {
                                                            if (msg.Recipients.Count > 0)
                                                            {
                                                                foreach (MapiRecipient objRec in msg.Recipients)
                                                                {
                                                                    MapiRecipientType recipientType = objRec.RecipientType;
                                                                    if (recipientType.Equals(MapiRecipientType.MAPI_TO))
                                                                    {
                                                                        string strTemp = objRec.EmailAddress;
                                                                        if (strTemp != null)
                                                                        {
                                                                            add_address_to_list(strTemp, "To");
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            MapiProperty prTo = msg.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                                                            if (prTo != null)
                                                            {
                                                                string strTemp = System.Text.Encoding.Unicode.GetString(prTo.Data, 0, prTo.Data.Length).Replace("\0", "");
                                                                add_address_to_list(strTemp, "To");
                                                            }

                                                            MapiProperty prRec = msg.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W];
                                                            if (prRec != null)
                                                            {
                                                                string strTemp = System.Text.Encoding.Unicode.GetString(prRec.Data, 0, prRec.Data.Length).Replace("\0", "");
                                                                add_address_to_list(strTemp, "To");
                                                            }

                                                            MapiProperty prRecBy = msg.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                                            if (prRecBy != null)
                                                            {
                                                                string strTemp = System.Text.Encoding.Unicode.GetString(prRecBy.Data, 0, prRecBy.Data.Length).Replace("\0", "");
                                                                add_address_to_list(strTemp, "To");
                                                            }
                                                        }
                                                        if (m_BoolFrom)
                                                        {
                                                            MapiProperty msgFrom = msg.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                                            if (msgFrom != null)
                                                            {
                                                                string strTemp = System.Text.Encoding.Unicode.GetString(msgFrom.Data, 0, msgFrom.Data.Length).Replace("\0", "");
                                                                add_address_to_list(strTemp, "From");
                                                            }

                                                            MapiProperty msgFromRep = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                                            if (msgFromRep != null)
                                                            {
                                                                string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRep.Data, 0, msgFromRep.Data.Length).Replace("\0", "");
                                                                add_address_to_list(strTemp, "From");
                                                            }

                                                            MapiProperty msgFromRepSmtp = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                                            if (msgFromRepSmtp != null)
                                                            {
                                                                string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRepSmtp.Data, 0, msgFromRepSmtp.Data.Length).Replace("\0", "");
                                                                add_address_to_list(strTemp, "From");
                                                            }
                                                        }
                                                    }
                                                    else if (strClass.Equals("IPM.Contact"))
                                                    {
                                                        if (m_BoolContact)
                                                        {
                                                            // A contact is read as in the PST branch, with each
                                                            // of the three e-mail slots guarded on its own.
                                                            MapiContact msg = (MapiContact)m_OLM.ExtractMapiMessage(mi).ToMapiMessageItem();
                                                            try
                                                            {
                                                                string strTemp = msg.ElectronicAddresses.Email1.EmailAddress;
                                                                if (strTemp != null)
                                                                {
                                                                    add_address_to_list(strTemp, "Contact");
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                            try
                                                            {
                                                                string strTemp = msg.ElectronicAddresses.Email2.EmailAddress;
                                                                if (strTemp != null)
                                                                {
                                                                    add_address_to_list(strTemp, "Contact");
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                            try
                                                            {
                                                                string strTemp = msg.ElectronicAddresses.Email3.EmailAddress;
                                                                if (strTemp != null)
                                                                {
                                                                    add_address_to_list(strTemp, "Contact");
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                        }
                                                    }
                                                    else if (strClass.Equals("IPM.DistList"))
                                                    {
                                                        if (m_BoolContact)
                                                        {
                                                            // Members of a distribution list are added under
                                                            // "Contact", with one try around the whole member
                                                            // list.
                                                            MapiDistributionList msg = (MapiDistributionList)m_OLM.ExtractMapiMessage(mi).ToMapiMessageItem();
                                                            try
                                                            {
                                                                if (msg.Members.Count > 0)
                                                                {
                                                                    foreach (MapiDistributionListMember objRec in msg.Members)
                                                                    {
                                                                        if (objRec.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(objRec.EmailAddress, "Contact");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                        }
                                                    }
                                                    else if (strClass.Equals("IPM.Task"))
                                                    {
                                                        if (m_BoolTask)
                                                        {
                                                            // A task adds its users' attendees and its
                                                            // recipients, each source in its own try.
                                                            MapiTask msg = (MapiTask)m_OLM.ExtractMapiMessage(mi).ToMapiMessageItem();
                                                            try
                                                            {
                                                                foreach (MapiRecipient objRec in msg.Users.Attendees)
                                                                {
                                                                    if (objRec.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(objRec.EmailAddress, "Task");
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                            try
                                                            {
                                                                foreach (MapiRecipient objRec in msg.Recipients)
                                                                {
                                                                    if (objRec.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(objRec.EmailAddress, "Task");
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                        }
                                                    }
                                                    else if (strClass.Equals("IPM.Appointment"))
                                                    {
                                                        if (m_BoolCalendar)
                                                        {
                                                            // A calendar item adds its organizer, recipients and
                                                            // appointment recipients, each in its own try.
                                                            MapiCalendar msg = (MapiCalendar)m_OLM.ExtractMapiMessage(mi).ToMapiMessageItem();
                                                            try
                                                            {
                                                                string strTemp = msg.Organizer.EmailAddress;
                                                                if (strTemp != null)
                                                                {
                                                                    add_address_to_list(strTemp, "Calendar");
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                            try
                                                            {
                                                                foreach (MapiRecipient objRec in msg.Recipients)
                                                                {
                                                                    if (objRec.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(objRec.EmailAddress, "Calendar");
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                            try
                                                            {
                                                                foreach (MapiRecipient objRec in msg.Attendees.AppointmentRecipients)
                                                                {
                                                                    if (objRec.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(objRec.EmailAddress, "Calendar");
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                        }
                                                    }
                                                    else if (strClass.Equals("IPM.Activity"))
                                                    {
                                                        if (m_BoolJournal)
                                                        {
                                                            // Only MAPI_TO recipients of a journal item are
                                                            // added, under "Journal".
                                                            MapiJournal msg = (MapiJournal)m_OLM.ExtractMapiMessage(mi).ToMapiMessageItem();
                                                            try
                                                            {
                                                                if (msg.Recipients.Count > 0)
                                                                {
                                                                    foreach (MapiRecipient objRec in msg.Recipients)
                                                                    {
                                                                        MapiRecipientType recipientType = objRec.RecipientType;
                                                                        if (recipientType.Equals(MapiRecipientType.MAPI_TO))
                                                                        {
                                                                            string strTemp = objRec.EmailAddress;
                                                                            if (strTemp != null)
                                                                            {
                                                                                add_address_to_list(strTemp, "Journal");
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                            }
                                                            catch (Exception excp)
                                                            {
                                                                WriteLog(DateTime.Now + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
                                                                var strError = excp.Message;
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // A message that cannot be read is reported as the catch of the
                                                    // run reports it, but the loop goes on with the next item.
                                                    if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                                                    {
                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                    else
                                                    {
                                                        // The logging and dialog rule is the same as in the
                                                        // PST item catch, and the loop goes on with the next
                                                        // index.
                                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                        objTop.Invoke(new Action(delegate
                                                        {
                                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }));
                                                    }
                                                }
                                            }
                                        }

                                        // For OLM the per-folder save sits inside the iTotal > 0
                                        // block, so an empty OLM folder is saved only by the save
                                        // after the branches.
                                        if (ExtractEmailAddresses.m_BoolOmitStructure)
                                        {
                                            save_email_addresses(strCompleteFolPath);
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("MBOX File"))
                                {
                                    // An MBOX File read here records its RootID under the same
                                    // conditions as in the state-1 branch, before the file is
                                    // opened.
                                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                                    {
                                        if (objGS.Type.Equals("MBOX File"))
                                        {
                                            if (!CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                                            {
                                                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                if (rk == null)
                                                {
                                                    rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                                }
                                                RegistryKey rkDefault = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                                // The new RootID is added before the value is
                                                // rebuilt, so it is the last part of the joined
                                                // string.
                                                CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                                string strCommaSeparatedvalue = "";

                                                foreach (string s in CForLaunchUp.m_UsedFiles)
                                                {
                                                    string strValue = s;
                                                    strValue = AesOperation.Encrypt(strValue, funToIV(), funToAESKEY());

                                                    if (strCommaSeparatedvalue == "")
                                                    {
                                                        strCommaSeparatedvalue = strValue;
                                                    }
                                                    else
                                                    {
                                                        strCommaSeparatedvalue = strCommaSeparatedvalue + "_" + strValue;
                                                    }
                                                }

                                                strCommaSeparatedvalue = AesOperation.Encrypt(strCommaSeparatedvalue, funToIV(), funToAESKEY());
                                                rk.SetValue("v11", strCommaSeparatedvalue);
                                                rkDefault.SetValue("v11", strCommaSeparatedvalue);
                                            }

                                        }
                                    }

                                    Aspose.Email.Storage.Mbox.MboxLoadOptions oOption = new Aspose.Email.Storage.Mbox.MboxLoadOptions();

                                    oOption.LeaveOpen = false;
                                    oOption.PreferredTextEncoding = System.Text.Encoding.Unicode;

                                    labelMigratingFolder.Invoke(new Action(delegate ()
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));
                                    labelMigratingFolder.Invoke(new Action(delegate
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));

                                    // The using block disposes the reader when this branch ends,
                                    // whether it ends normally or through an exception.
                                    using (Aspose.Email.Storage.Mbox.MboxStorageReader reader = Aspose.Email.Storage.Mbox.MboxStorageReader.CreateReader(objGS.Path, false))
                                    {
                                        // GetTotalItemsCount gives the count used to create the
                                        // folder, to set the bar's Maximum and to label the
                                        // progress.
                                        int iCount = reader.GetTotalItemsCount();
                                        // The output folder gets one more segment: the part of the
                                        // file name after its last dot, or the whole name when it
                                        // has no dot. For "C:\Mail\Archive.mbox" this appends
                                        // "mbox", and for "C:\Mail\Inbox" it appends "Inbox".
                                        string[] strFolder = objGS.Path.Split('\\');
                                        var fName = strFolder[(strFolder.Length) - 1];
                                        string[] strSubFolder = fName.Split('.');
                                        fName = strSubFolder[(strSubFolder.Length) - 1];
                                        strPath = strPath + "\\" + fName;
                                        strCompleteFolPath = strToCreateDirectory(strPath, iCount);

                                        // An empty file skips the listing, the loop and the
                                        // per-folder save, but the save after the branches still
                                        // runs.
                                        if (iCount > 0)
                                        {
                                            // All messages are enumerated into a list before the
                                            // loop, so the whole file is read even when the free
                                            // or expired state stops after 25 messages.
                                            List<Aspose.Email.MailMessage> OutlookEmails2 = reader.EnumerateMessages().ToList();

                                            // i starts at 0 here, so the limit test is i == 25,
                                            // which lets indices 0 to 24 through. The progress
                                            // Value runs from 0 to iCount - 1.
                                            int i = 0;
                                            progressBar1.Invoke(new Action(delegate
                                            {
                                                this.progressBar1.Maximum = iCount;
                                            }));

                                            foreach (var message in OutlookEmails2)
                                            {
                                                if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && (i == 25))
                                                {
                                                    break;
                                                }

                                                progressBar1.Invoke(new Action(delegate
                                                {
                                                    this.progressBar1.Value = i;
                                                }));
                                                label1.Invoke(new Action(delegate ()
                                                {
                                                    // Like the PST and OLM labels, this label counts
                                                    // from 0.
                                                    label1.Text = "Extracting item No.- " + i.ToString() + " of " + iCount.ToString();
                                                }));

                                                // No try surrounds the per-message work in this
                                                // branch. An exception here leaves the branch
                                                // through the using block and reaches the method's
                                                // outer catch, which ends the run.
                                                MapiMessage msg = MapiMessage.FromMailMessage(message);
                                                // The category blocks match those of the file-based
                                                // branches and read from the MapiMessage converted
                                                // from each MailMessage.
                                                if (m_BoolBCC)
                                                {
                                                    if (msg.Recipients.Count > 0)
                                                    {
                                                        foreach (MapiRecipient objRec in msg.Recipients)
                                                        {
                                                            MapiRecipientType recipientType = objRec.RecipientType;
                                                            if (recipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                            {
                                                                string strTemp = objRec.EmailAddress;
                                                                if (strTemp != null)
                                                                {
                                                                    add_address_to_list(strTemp, "BCC");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    MapiProperty prBcc = msg.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                                                    if (prBcc != null)
                                                    {
                                                        string strTemp = System.Text.Encoding.Unicode.GetString(prBcc.Data, 0, prBcc.Data.Length).Replace("\0", "");
                                                        add_address_to_list(strTemp, "BCC");
                                                    }
                                                }
                                                if (m_BoolCC)
                                                {
                                                    if (msg.Recipients.Count > 0)
                                                    {
                                                        foreach (MapiRecipient objRec in msg.Recipients)
                                                        {
                                                            MapiRecipientType recipientType = objRec.RecipientType;
                                                            if (recipientType.Equals(MapiRecipientType.MAPI_CC))
                                                            {
                                                                string strTemp = objRec.EmailAddress;
                                                                if (strTemp != null)
                                                                {
                                                                    add_address_to_list(strTemp, "CC");
                                                                }
                                                            }
                                                        }
                                                    }

                                                    MapiProperty prCC = msg.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                                                    if (prCC != null)
                                                    {
                                                        string strTemp = System.Text.Encoding.Unicode.GetString(prCC.Data, 0, prCC.Data.Length).Replace("\0", "");
                                                        add_address_to_list(strTemp, "CC");
                                                    }
                                                }
                                                if (m_BoolTo)
                                                {
                                                    if (msg.Recipients.Count > 0)
                                                    {
                                                        foreach (MapiRecipient objRec in msg.Recipients)
                                                        {
                                                            MapiRecipientType recipientType = objRec.RecipientType;
                                                            if (recipientType.Equals(MapiRecipientType.MAPI_TO))
                                                            {
                                                                string strTemp = objRec.EmailAddress;
                                                                if (strTemp != null)
                                                                {
                                                                    add_address_to_list(strTemp, "To");
                                                                }
                                                            }
                                                        }
                                                    }

                                                    MapiProperty prTo = msg.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                                                    if (prTo != null)
                                                    {
                                                        string strTemp = System.Text.Encoding.Unicode.GetString(prTo.Data, 0, prTo.Data.Length).Replace("\0", "");
                                                        add_address_to_list(strTemp, "To");
                                                    }

                                                    MapiProperty prRec = msg.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W];
                                                    if (prRec != null)
                                                    {
                                                        string strTemp = System.Text.Encoding.Unicode.GetString(prRec.Data, 0, prRec.Data.Length).Replace("\0", "");
                                                        add_address_to_list(strTemp, "To");
                                                    }

                                                    MapiProperty prRecBy = msg.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                                    if (prRecBy != null)
                                                    {
                                                        string strTemp = System.Text.Encoding.Unicode.GetString(prRecBy.Data, 0, prRecBy.Data.Length).Replace("\0", "");
                                                        add_address_to_list(strTemp, "To");
                                                    }
                                                }
                                                if (m_BoolFrom)
                                                {
                                                    MapiProperty msgFrom = msg.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                                    if (msgFrom != null)
                                                    {
                                                        string strTemp = System.Text.Encoding.Unicode.GetString(msgFrom.Data, 0, msgFrom.Data.Length).Replace("\0", "");
                                                        add_address_to_list(strTemp, "From");
                                                    }

                                                    MapiProperty msgFromRep = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                                    if (msgFromRep != null)
                                                    {
                                                        string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRep.Data, 0, msgFromRep.Data.Length).Replace("\0", "");
                                                        add_address_to_list(strTemp, "From");
                                                    }

                                                    MapiProperty msgFromRepSmtp = msg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                                    if (msgFromRepSmtp != null)
                                                    {
                                                        string strTemp = System.Text.Encoding.Unicode.GetString(msgFromRepSmtp.Data, 0, msgFromRepSmtp.Data.Length).Replace("\0", "");
                                                        add_address_to_list(strTemp, "From");
                                                    }
                                                }

                                                i++;
                                            }
                                            if (ExtractEmailAddresses.m_BoolOmitStructure)
                                            {
                                                save_email_addresses(strCompleteFolPath);
                                            }
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("Outlook"))
                                {
                                    // Any open session on m_NS is logged off, and a new one is
                                    // opened with m_ChoosedProfile, so each Outlook node starts
                                    // from a fresh logon.
                                    if (MainFormCustom.m_NS != null)
                                    {
                                        if (MainFormCustom.m_NS.LoggedOn)
                                        {
                                            MainFormCustom.m_NS.Logoff();
                                        }
                                    }

                                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);

                                    // The folder is looked up by store id and entry id in the new
                                    // session, and OutlookEmails2 is its item collection.
                                    Redemption.RDOFolder iterator = MainFormCustom.m_NS.GetStoreFromID(objGS.StoreId).GetFolderFromID(objGS.Id);
                                    Redemption.RDOItems OutlookEmails2 = null;

                                    OutlookEmails2 = iterator.Items;
                                    int iTotal = OutlookEmails2.Count;
                                    // In the free or expired state iTotal is capped at 25;
                                    // otherwise it is the full count. A folder of 40 items gives
                                    // 25, and one of 12 stays at 12.
                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                    {
                                        if (iTotal > 25)
                                        {
                                            iTotal = 25;
                                        }
                                        else
                                        {
                                            iTotal = OutlookEmails2.Count;
                                        }
                                    }

                                    // The output folder is requested before the count check, so an
                                    // empty Outlook folder still gets its directory.
                                    strCompleteFolPath = strToCreateDirectory(strPath, iTotal);
                                    // The collection's own count is 0 exactly when iTotal is 0, so
                                    // the batch loop never runs on an empty folder.
                                    if (OutlookEmails2.Count > 0)
                                    {
                                        progressBar1.Invoke(new Action(delegate
                                        {
                                            this.progressBar1.Maximum = iTotal;
                                        }));

                                        // Batches are counted from iTotal as in the PST branch,
                                        // but each one starts at k1 * 1000 + 1 because RDOItems is
                                        // indexed from 1. For iTotal 1500 the batches are 1 to
                                        // 1000 and 1001 to 1500, and for 25 the single batch is 1
                                        // to 25.
                                        int iFullBatches = iTotal / 1000;
                                        int iRemainder = iTotal % 1000;
                                        int k1 = 0;

                                        int iForOST = 0;

                                        if (iFullBatches == 0)
                                        {
                                            iForOST = 1;
                                        }
                                        else if (iRemainder != 0)
                                        {
                                            iForOST = iFullBatches + 1;
                                        }
                                        else
                                        {
                                            iForOST = iFullBatches;
                                        }

                                        for (; iForOST > k1; k1++)
                                        {
                                            if (m_bool)
                                            {
                                                break;
                                            }
                                            int iStartOST = 0;
                                            int iEndOST = 0;

                                            if ((iForOST - 1) == k1)
                                            {
                                                if (iRemainder != 0)
                                                {
                                                    iStartOST = (k1 * 1000 + 1);
                                                    iEndOST = (iStartOST + iRemainder);
                                                }
                                                else
                                                {
                                                    iStartOST = (k1 * 1000 + 1);
                                                    iEndOST = (iStartOST + 1000);
                                                }
                                            }
                                            else
                                            {
                                                iStartOST = (k1 * 1000 + 1);
                                                iEndOST = (iStartOST + 1000);
                                            }

                                            for (int i = iStartOST; i < iEndOST; i++)
                                            {
                                                if (m_bool)
                                                {
                                                    break;
                                                }
                                                // Value runs from 1 to iTotal, which stays inside
                                                // the Maximum set above.
                                                progressBar1.Invoke(new Action(delegate
                                                {
                                                    this.progressBar1.Value = i;
                                                }));
                                                label1.Invoke(new Action(delegate ()
                                                {
                                                    label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString();
                                                }));

                                                // Each item is fetched by its 1-based index and
                                                // handed to GetEmailAndAddEX, which replaces the
                                                // inline category code used in the other branches.
                                                Redemption.RDOMail message = OutlookEmails2[i];
                                                GetEmailAndAddEX(message);
                                            }
                                        }
                                    }
                                    // The session opened for this folder is logged off once the
                                    // folder has been walked.
                                    if (MainFormCustom.m_NS != null)
                                    {
                                        if (MainFormCustom.m_NS.LoggedOn)
                                        {
                                            MainFormCustom.m_NS.Logoff();
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("EML File"))
                                {
                                    // Single EML, EMLX and MSG files go to the same search helpers
                                    // here as in the state-1 branch.
                                    ExportSearchEMLFolderAdd(tr);
                                }
                                else if (objGS.Type.Equals("EMLX File"))
                                {
                                    ExportSearchEMLXFolderAdd(tr);
                                }
                                else if (objGS.Type.Equals("MSG File"))
                                {
                                    ExportSearchMSGFolderAdd(tr);
                                }
                                // This common save runs after every type in the non-recursive
                                // branch. The file-set types save their own folder, so for them
                                // strCompleteFolPath is "" here and nothing more is written.
                                if (ExtractEmailAddresses.m_BoolOmitStructure)
                                {
                                    // strCompleteFolPath holds whatever the branch above set. It
                                    // is "" for the single-file types and for a Type that matches
                                    // no branch.
                                    save_email_addresses(strCompleteFolPath);
                                }
                            }
                        }
                    }
                }
                // After all roots are done, m_bool chooses the final message. Both outcomes set
                // button1 to "Done" and fill the bar.
                if (m_bool)
                {
                    label1.Invoke(new Action(delegate ()
                    {
                        label1.Text = "Data extraction aborted by the user.";
                    }));
                    button1.Invoke(new Action(delegate ()
                    {
                        button1.Text = "Done";
                    }));
                    // A Maximum of 0 is first raised to 1, so setting Value to Maximum draws a
                    // full bar rather than an empty one.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(delegate
                        {
                            this.progressBar1.Maximum = 1;
                        }));
                        progressBar1.Invoke(new Action(delegate
                        {
                            this.progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                    else
                    {
                        progressBar1.Invoke(new Action(delegate
                        {
                            this.progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                }
                else
                {
                    // This message is reached when the root loop ends without a cancel. Errors
                    // handled inside the loops do not change it.
                    label1.Invoke(new Action(delegate ()
                    {
                        label1.Text = "Extraction Completed.";
                    }));
                    button1.Invoke(new Action(delegate ()
                    {
                        button1.Text = "Done";
                    }));
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(delegate
                        {
                            this.progressBar1.Maximum = 1;
                        }));
                        progressBar1.Invoke(new Action(delegate
                        {
                            this.progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                    else
                    {
                        progressBar1.Invoke(new Action(delegate
                        {
                            this.progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escaped the inner handlers lands here, after which no further
                // node is processed and the final label, button and bar updates are skipped. The
                // same three-text rule decides between logging only and logging with a dialog.
                if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                {
                    WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                }
                else
                {
                    WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    objTop.Invoke(new Action(delegate
                    {
                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }
            }
        }
    }
}
