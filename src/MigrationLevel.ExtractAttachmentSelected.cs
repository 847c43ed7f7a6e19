/*
 * Extracts attachments from the mail items selected in a grid and writes them as files under one
 * output folder. The branch is chosen by the view type string: an Outlook profile read through
 * Redemption, or OLM, MBOX, EML, EMLX, MSG or personal-storage files read through Aspose.Email.
 * The row Tag holds an entry ID, an OlmMessageInfo, a list index or a file path, depending on the
 * branch. Progress and status reach the form through Invoke, and the m_bool flag stops a run
 * between rows. Licensed runs record encrypted usage values under two registry keys, and free or
 * expired runs stop after 10 or 25 rows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Redemption;
using BelsaNor;
using Aspose.Email;
using System.Security.Principal;
using System.Linq;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Reads every input from static state on MainFormCustom, CForLaunchUp and
        /// ExtractAttachments, and writes its results only as files, registry values and control
        /// updates. It takes no arguments and returns nothing. All UI work goes through Invoke, so
        /// the method can run on a worker thread while the form stays responsive. Each row,
        /// attachment and source has its own catch, so one bad item is logged and shown and the run
        /// moves on.
        /// </summary>
        private void ExtractAttachmentSelected()
        {
            // Any exception that no inner catch handles lands in the catch at the end of the
            // method. That includes errors while recording used sources, opening a source, or
            // sizing an EML, EMLX or MSG file. In that case the closing "Done" and status updates
            // are skipped.
            try
            {
                // Used sources are recorded only for licensed runs: neither free nor expired. Free
                // and expired runs are limited by row counts inside each branch instead.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    // Only the three store-like view types are recorded by root ID here. The
                    // file-based types (EML, EMLX and MSG) are recorded later by total byte size
                    // as the "v12" value.
                    if (MainFormCustom.m_ViewType.Equals("Outlook") || MainFormCustom.m_ViewType.Equals("OST/PST") || MainFormCustom.m_ViewType.Equals("MBOX File"))
                    {
                        // A source already in m_UsedFiles is not added or written again. Running
                        // the same root twice leaves the list and both registry values unchanged.
                        if (!(CForLaunchUp.m_UsedFiles.Contains(MainFormCustom.m_ViewRootID)))
                        {
                            // The second argument opens the key for writing. OpenSubKey returns
                            // null when the path does not exist, which is why the next step tries
                            // the WOW6432Node path. A denied open throws instead, and the outer
                            // catch then handles it.
                            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (key == null)
                            {
                                // This is the same subkey under the 32-bit registry view on 64-bit
                                // Windows. Whichever path exists is the one the "v11" value is
                                // written to.
                                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            // A second copy goes under the current user's hive, so the value is
                            // kept in two places. Both copies get the same string below.
                            Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // The root ID is added to the in-memory list before the registry is
                            // written. If a write below throws, the list still holds the new entry
                            // for the rest of the session.
                            CForLaunchUp.m_UsedFiles.Add(MainFormCustom.m_ViewRootID);
                            string p = "";
                            // Each entry is encrypted on its own and the results are joined with
                            // "_". For entries A and B the joined string is Enc(A) + "_" + Enc(B),
                            // and a single entry gives only Enc(A) with no separator. The whole
                            // list is rewritten each time, not just the new entry.
                            foreach (string str in CForLaunchUp.m_UsedFiles)
                            {
                                string t = str;
                                t = AesOperation.Encrypt(t, funToIV(), funToAESKEY());
                                if (p == "")
                                {
                                    p = t;
                                }
                                else
                                {
                                    p = p + "_" + t;
                                }
                            }
                            // The joined string is encrypted once more with the same IV and key
                            // from funToIV and funToAESKEY. Reading the value back means
                            // decrypting the outer layer, splitting on "_", then decrypting each
                            // part.
                            p = AesOperation.Encrypt(p, funToIV(), funToAESKEY());
                            // Both keys get the identical value named "v11". A null key here
                            // throws, and the outer catch ends the method before any extraction
                            // starts.
                            key.SetValue("v11", p);
                            key2.SetValue("v11", p);
                        }
                    }
                }
                // Each control update is posted to the UI thread through Invoke. The tooltip
                // carries the same text as the label, so a label too short for it can still show
                // it on hover.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = "Extracting items from selected items."; }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(this.labelMigratingFolder, "Extracting items from selected items."); }));
                // The bar is reset to 0 to N, where N is the number of selected rows. Each loop
                // then sets Value to its 1-based row counter, so the last processed row fills the
                // bar.
                progressBar1.Invoke(new Action(() => progressBar1.Minimum = 0));
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                // The iProcessing field is reset for this run and is not changed again in this
                // method.
                iProcessing = 0;
                // With no rows selected, Maximum becomes 0. The code at the end handles that by
                // raising Maximum to 1, so the bar still shows as full.
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = MainFormCustom.m_DGV_Selected.Count));
                // m_bool is the abort flag. It is cleared here, so an abort from an earlier run
                // does not stop this one. The loop of each source checks it between rows.
                m_bool = false;
                // Every branch writes attachments directly into this one folder with no
                // subfolders. Attachment names from different messages therefore share one
                // namespace, and FunToSaveAttachmentUnique is given that full path.
                string fullpath = MainFormCustom.m_MainPath;
                // The folder is created before any branch runs. CreateDirectory also makes any
                // missing parent folders, so a nested m_MainPath works on first use.
                if (!Directory.Exists(MainFormCustom.m_MainPath))
                {
                    Directory.CreateDirectory(MainFormCustom.m_MainPath);
                }
                // The chain compares exact, case-sensitive strings. A view type that matches none
                // of the named cases falls to the final else and is opened as a personal storage
                // file.
                if (System.Convert.ToString(MainFormCustom.m_ViewType) == "Outlook")
                {
                    // iFor is both the 1-based row number shown to the user and the trial counter.
                    // It goes up for every row attempted, whether or not that row succeeded.
                    int iFor = 1;
                    // Any existing session is closed first, so Logon always starts a fresh session
                    // on the chosen profile rather than reusing one from another profile.
                    if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                    {
                        MainFormCustom.m_NS.Logoff();
                    }
                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);
                    // The store is looked up once by m_ViewStoreID. Every selected row is then
                    // read from this same store, so all rows must belong to it.
                    RDOStore rRDOStore = MainFormCustom.m_NS.GetStoreFromID(MainFormCustom.m_ViewStoreID);
                    foreach (DataGridViewRow drow in MainFormCustom.m_DGV_Selected)
                    {
                        // Free and expired runs stop once iFor passes 25, so rows 1 to 25 are
                        // processed. With 40 rows selected, the loop breaks at row 26, and the bar
                        // is filled at the end regardless.
                        if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && iFor > 25)
                        {
                            break;
                        }
                        try
                        {
                            // The abort flag is checked inside the row try. A break here skips
                            // iFor++, which has no effect because the loop ends.
                            if (m_bool)
                            {
                                break;
                            }
                            // Invoke blocks until the UI thread has run the lambda. The captured
                            // iFor is therefore read before the iFor++ below, and the label shows,
                            // for example, "Extracting item No.- 3 of 40" for the third row.
                            progressBar1.Invoke(new Action(() => progressBar1.Value = iFor));
                            label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + iFor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                            // In this branch the row Tag must be a string entry ID. A Tag of any
                            // other type throws an InvalidCastException, which the row catch below
                            // handles.
                            RDOMail rRDOMail = rRDOStore.GetMessageFromID((string)drow.Tag);
                            try
                            {
                                // The Outlook branch hands the whole message to
                                // funToSaveAttachmentOut instead of running the inline extension
                                // filter and name cleanup used by the Aspose branches below.
                                funToSaveAttachmentOut(fullpath, rRDOMail);
                            }
                            catch (Exception ex)
                            {
                                // Each log entry is the timestamp, "___", the message, a newline,
                                // the stack trace and a separator line followed by blank lines.
                                // This same format is used by every catch in the method.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                // The dialog is shown with objTop as owner, through Invoke, so it
                                // appears on the UI thread. The run resumes only after the user
                                // closes it, because Invoke waits.
                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // This catch covers the message lookup and the progress updates. A row
                            // whose entry ID no longer resolves is logged and shown, and the loop
                            // continues with the next row.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                        // The counter advances after both success and failure, so failed rows
                        // still count toward the 25-row trial limit and the progress position.
                        iFor++;
                    }
                    // The session is closed after the loop. If Logon or GetStoreFromID throws,
                    // control jumps to the outer catch and this logoff does not run.
                    if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                    {
                        MainFormCustom.m_NS.Logoff();
                    }
                }
                else if (System.Convert.ToString(MainFormCustom.m_ViewType) == "OLM")
                {
                    int iFor = 1;
                    // The OLM file is opened once into the m_OLM field and kept for the whole
                    // loop. Every row's message is read from this one storage object.
                    m_OLM = OlmStorage.FromFile(MainFormCustom.m_ViewFile);
                    foreach (DataGridViewRow drow in MainFormCustom.m_DGV_Selected)
                    {
                        // The OLM trial limit is 10: rows 1 to 10 are processed and row 11 breaks
                        // the loop. Here the limit is checked before the abort flag, and outside
                        // the row try.
                        if ((CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion)) && (iFor > 10))
                        {
                            break;
                        }
                        try
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            progressBar1.Invoke(new Action(() => progressBar1.Value = iFor));
                            label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + iFor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                            // The row Tag must be an OlmMessageInfo. The whole message is rebuilt
                            // as a MapiMessage only to reach its attachment collection.
                            MapiAttachmentCollection objAttachlist = m_OLM.ExtractMapiMessage((OlmMessageInfo)drow.Tag).Attachments;
                            if (objAttachlist.Count != 0)
                            {
                                foreach (MapiAttachment objAttach in objAttachlist)
                                {
                                    // Attachments with an empty or null long file name are skipped
                                    // completely, because the output file name is built from it.
                                    if (!(string.IsNullOrEmpty(objAttach.LongFileName)))
                                    {
                                        // m_BoolFilter turns extension filtering on. m_BoolInclude
                                        // picks between keeping only the listed extensions and
                                        // keeping everything except them.
                                        if (ExtractAttachments.m_BoolFilter)
                                        {
                                            if (ExtractAttachments.m_BoolInclude)
                                            {
                                                // found starts false and turns true on any match,
                                                // and the loop does not stop at the first hit. With
                                                // filters {A, B} and an extension equal to B,
                                                // ignoring case, found ends true and the attachment
                                                // is saved. With an empty filter list, nothing is
                                                // saved.
                                                bool found = false;
                                                foreach (String ext in ExtractAttachments.m_ExtFilter)
                                                {
                                                    if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        found = true;
                                                    }
                                                }
                                                if (found)
                                                {
                                                    try
                                                    {
                                                        // Each invalid file-name character is replaced with
                                                        // '_'. For example, "a/b:c.txt" becomes "a_b_c.txt".
                                                        // A name that holds a backslash becomes a single
                                                        // file name instead of a path to a subfolder under
                                                        // fullpath.
                                                        string attachmentName = objAttach.LongFileName;
                                                        foreach (char c in Path.GetInvalidFileNameChars())
                                                        {
                                                            if (attachmentName.Contains(c))
                                                            {
                                                                attachmentName = attachmentName.Replace(c, '_');
                                                            }
                                                        }
                                                        // Attachments without binary data produce no file.
                                                        // They are skipped silently, with no log entry.
                                                        if (objAttach.BinaryData != null)
                                                        {
                                                            // The type argument is "OST/PST" here and in every
                                                            // inline save in this method, whatever the actual
                                                            // source format. The target is fullpath, a backslash
                                                            // and the cleaned name.
                                                            FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // This catch logs and shows the error and moves on
                                                        // to the next attachment.
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Exclude mode is the mirror of include mode. found
                                                // starts true and turns false on any match, so with
                                                // an empty filter list every named attachment is
                                                // saved.
                                                bool found = true;
                                                foreach (String ext in ExtractAttachments.m_ExtFilter)
                                                {
                                                    if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        found = false;
                                                    }
                                                }
                                                if (found)
                                                {
                                                    try
                                                    {
                                                        string attachmentName = objAttach.LongFileName;
                                                        foreach (char c in Path.GetInvalidFileNameChars())
                                                        {
                                                            if (attachmentName.Contains(c))
                                                            {
                                                                attachmentName = attachmentName.Replace(c, '_');
                                                            }
                                                        }
                                                        if (objAttach.BinaryData != null)
                                                        {
                                                            FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With filtering off, every attachment that has a name
                                            // and binary data is saved.
                                            try
                                            {
                                                string attachmentName = objAttach.LongFileName;
                                                foreach (char c in Path.GetInvalidFileNameChars())
                                                {
                                                    if (attachmentName.Contains(c))
                                                    {
                                                        attachmentName = attachmentName.Replace(c, '_');
                                                    }
                                                }
                                                if (objAttach.BinaryData != null)
                                                {
                                                    FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // This catch covers the rebuild of the OLM message and the progress
                            // updates. A row that fails is logged and shown, and the loop moves
                            // on.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                        iFor++;
                    }
                    // The storage is released after the loop and the field cleared. If
                    // OlmStorage.FromFile throws, the outer catch runs instead, and m_OLM is not
                    // disposed there.
                    m_OLM.Dispose();
                    m_OLM = null;
                }
                else if (System.Convert.ToString(MainFormCustom.m_ViewType) == "MBOX File")
                {
                    try
                    {
                        MboxLoadOptions loadOptions = new MboxLoadOptions();
                        loadOptions.LeaveOpen = false;
                        loadOptions.PreferredTextEncoding = Encoding.Unicode;
                        // The reader is opened on m_ViewFile and disposed by the using block when
                        // the branch ends, including when a row throws out of the loop into the
                        // catch below.
                        using (var reader = MboxStorageReader.CreateReader(MainFormCustom.m_ViewFile, false))
                        {
                            // An empty MBOX skips the loop entirely. The end of the method still
                            // reports completion and fills the bar.
                            if (reader.GetTotalItemsCount() > 0)
                            {
                                // All messages are read into memory at once, so a row is found by
                                // position. A row whose Tag is 3 reads the fourth message of this
                                // enumeration.
                                List<MailMessage> lstItems = reader.EnumerateMessages().ToList();
                                int iFor = 1;
                                foreach (DataGridViewRow drow in MainFormCustom.m_DGV_Selected)
                                {
                                    // Unlike the OLM branch, the abort flag is checked before the
                                    // trial limit. The limit is again 10 rows.
                                    if (m_bool)
                                    {
                                        break;
                                    }
                                    if ((CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion)) && (iFor > 10))
                                    {
                                        break;
                                    }
                                    // A message that fails here is logged and shown, and the loop
                                    // moves on to the next row.
                                    progressBar1.Invoke(new Action(() => progressBar1.Value = iFor));
                                    label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + iFor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                                    MapiAttachmentCollection objAttachlist = null;
                                    try
                                    {
                                        // The row Tag must be an int index into lstItems. An index
                                        // out of range, or a conversion failure, is caught below
                                        // and the row is skipped with objAttachlist left null.
                                        objAttachlist = MapiMessage.FromMailMessage(lstItems[(int)drow.Tag]).Attachments;
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                    }
                                    // The null check covers a failed conversion above. A message
                                    // with no attachments is also skipped here.
                                    if (objAttachlist != null && objAttachlist.Count != 0)
                                    {
                                        foreach (MapiAttachment objAttach in objAttachlist)
                                        {
                                            if (!(string.IsNullOrEmpty(objAttach.LongFileName)))
                                            {
                                                if (ExtractAttachments.m_BoolFilter)
                                                {
                                                    if (ExtractAttachments.m_BoolInclude)
                                                    {
                                                        bool found = false;
                                                        foreach (String ext in ExtractAttachments.m_ExtFilter)
                                                        {
                                                            if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                found = true;
                                                            }
                                                        }
                                                        if (found)
                                                        {
                                                            try
                                                            {
                                                                string attachmentName = objAttach.LongFileName;
                                                                foreach (char c in Path.GetInvalidFileNameChars())
                                                                {
                                                                    if (attachmentName.Contains(c))
                                                                    {
                                                                        attachmentName = attachmentName.Replace(c, '_');
                                                                    }
                                                                }
                                                                if (objAttach.BinaryData != null)
                                                                {
                                                                    FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        bool found = true;
                                                        foreach (String ext in ExtractAttachments.m_ExtFilter)
                                                        {
                                                            if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                found = false;
                                                            }
                                                        }
                                                        if (found)
                                                        {
                                                            try
                                                            {
                                                                string attachmentName = objAttach.LongFileName;
                                                                foreach (char c in Path.GetInvalidFileNameChars())
                                                                {
                                                                    if (attachmentName.Contains(c))
                                                                    {
                                                                        attachmentName = attachmentName.Replace(c, '_');
                                                                    }
                                                                }
                                                                if (objAttach.BinaryData != null)
                                                                {
                                                                    FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        string attachmentName = objAttach.LongFileName;
                                                        foreach (char c in Path.GetInvalidFileNameChars())
                                                        {
                                                            if (attachmentName.Contains(c))
                                                            {
                                                                attachmentName = attachmentName.Replace(c, '_');
                                                            }
                                                        }
                                                        if (objAttach.BinaryData != null)
                                                        {
                                                            FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    iFor++;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch ends the whole MBOX branch, for example when the file cannot
                        // be opened. The method then still falls through to the completion status
                        // below.
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        // Unlike the other handlers, this one calls TopMostMessageBox.Show
                        // directly, without Invoke and without objTop as owner.
                        TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if (System.Convert.ToString(MainFormCustom.m_ViewType) == "EML Folder" || System.Convert.ToString(MainFormCustom.m_ViewType) == "EML File")
                {
                    // iFileSize sums the on-disk size of each EML file processed in a licensed
                    // run. It feeds the "v12" usage value written after the loop.
                    long iFileSize = 0;
                    int iFor = 1;
                    foreach (DataGridViewRow drow in MainFormCustom.m_DGV_Selected)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        // Trial limit for EML is checked with iFor > 25, so items 1 to 25 are
                        // extracted and the 26th stops the loop, as in the Outlook branch.
                        if (CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion))
                        {
                            if (iFor > 25)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // The size is read before the file is loaded, so a file that fails to
                            // load below is still counted. If the file at Tag is missing,
                            // FileInfo.Length throws, and with no row catch around this step the
                            // run ends in the outer catch.
                            FileInfo fi = new FileInfo((string)drow.Tag);
                            iFileSize = iFileSize + fi.Length;
                        }
                        progressBar1.Invoke(new Action(() => progressBar1.Value = iFor));
                        label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + iFor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                        // A new options object is built for each row, so every file is loaded with
                        // the same settings and none carry over from the row before.
                        EmlLoadOptions objOption = new EmlLoadOptions();
                        objOption.PreserveTnefAttachments = true;
                        // A file that fails to load is logged and shown, and the loop moves on
                        // to the next row.
                        MapiAttachmentCollection objAttachlist = null;
                        try
                        {
                            // The row Tag must be a full file path. MapiMessage.Load parses the
                            // file with these EML options, and only its attachment collection is
                            // kept.
                            objAttachlist = MapiMessage.Load((string)drow.Tag, objOption).Attachments;
                        }
                        catch (Exception ex)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                        // objAttachlist stays null when the load above fails, so a bad file adds
                        // to iFileSize but produces no attachments.
                        if (objAttachlist != null && objAttachlist.Count != 0)
                        {
                            foreach (MapiAttachment objAttach in objAttachlist)
                            {
                                if (!(string.IsNullOrEmpty(objAttach.LongFileName)))
                                {
                                    if (ExtractAttachments.m_BoolFilter)
                                    {
                                        if (ExtractAttachments.m_BoolInclude)
                                        {
                                            bool found = false;
                                            foreach (String ext in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    found = true;
                                                }
                                            }
                                            if (found)
                                            {
                                                try
                                                {
                                                    string attachmentName = objAttach.LongFileName;
                                                    foreach (char c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                        {
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                        }
                                                    }
                                                    if (objAttach.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            bool found = true;
                                            foreach (String ext in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    found = false;
                                                }
                                            }
                                            if (found)
                                            {
                                                try
                                                {
                                                    string attachmentName = objAttach.LongFileName;
                                                    foreach (char c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                        {
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                        }
                                                    }
                                                    if (objAttach.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            string attachmentName = objAttach.LongFileName;
                                            foreach (char c in Path.GetInvalidFileNameChars())
                                            {
                                                if (attachmentName.Contains(c))
                                                {
                                                    attachmentName = attachmentName.Replace(c, '_');
                                                }
                                            }
                                            if (objAttach.BinaryData != null)
                                            {
                                                FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                        }
                                    }
                                }
                            }
                        }
                        // Rows that fail to load still advance iFor, so they count toward the
                        // 25-row trial limit.
                        iFor++;
                    }
                    // Size is recorded only for licensed runs. Trial runs never read file sizes,
                    // so their iFileSize stays 0.
                    if (!(CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion)))
                    {
                        // Within this branch the view type is always "EML Folder" or "EML File",
                        // so this test reduces to iFileSize > 0. A run with no rows, or one
                        // aborted before its first row, writes nothing.
                        if (((System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EML Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("MSG Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EMLX Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EML File") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("MSG File") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EMLX File"))) && (iFileSize > 0))
                        {
                            // The same two registry keys are opened here as for the "v11" value,
                            // with the same WOW6432Node fallback for the machine key.
                            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (key == null)
                            {
                                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // The running total carries across runs in the session. For example,
                            // files of 1000, 2500 and 500 bytes give an iFileSize of 4000, and a
                            // previous m_UsedSize of 10000 becomes 14000.
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iFileSize;
                            string p = CForLaunchUp.m_UsedSize.ToString();
                            // The decimal text of the total, such as "14000", is encrypted once
                            // with the IV and key from funToIV and funToAESKEY, with no joining
                            // step as in "v11".
                            p = AesOperation.Encrypt(p, funToIV(), funToAESKEY());
                            // The whole total is rewritten under "v12" in both keys, replacing the
                            // previous value rather than adding to it in the registry.
                            key.SetValue("v12", p);
                            key2.SetValue("v12", p);
                        }
                    }
                }
                else if (System.Convert.ToString(MainFormCustom.m_ViewType) == "EMLX Folder" ||  System.Convert.ToString(MainFormCustom.m_ViewType) == "EMLX File")
                {
                    // EMLX branch: the same structure and the same 25-item trial limit as EML,
                    // with the size counted from each file in Tag.
                    long iFileSize = 0;
                    int iFor = 1;
                    foreach (DataGridViewRow drow in MainFormCustom.m_DGV_Selected)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        if (CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion))
                        {
                            if (iFor > 25)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // The size is read before loading, as in the EML branch. A missing
                            // file throws here, outside any row catch.
                            FileInfo fi = new FileInfo((string)drow.Tag);
                            iFileSize = iFileSize + fi.Length;
                        }
                        progressBar1.Invoke(new Action(() => progressBar1.Value = iFor));
                        label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + iFor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                        // EMLX files are loaded with EmlxLoadOptions, with
                        // PreserveEmbeddedMessageFormat turned on, instead of the TNEF option used
                        // for EML and MSG.
                        EmlxLoadOptions objOption = new EmlxLoadOptions();
                        objOption.PreserveEmbeddedMessageFormat = true;
                        MapiAttachmentCollection objAttachlist = null;
                        try
                        {
                            // The row Tag must be a full file path. A load failure leaves
                            // objAttachlist null, and the row is logged, shown and skipped.
                            objAttachlist = MapiMessage.Load((string)drow.Tag, objOption).Attachments;
                        }
                        catch (Exception ex)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                        if (objAttachlist != null && objAttachlist.Count != 0)
                        {
                            foreach (MapiAttachment objAttach in objAttachlist)
                            {
                                if (!(string.IsNullOrEmpty(objAttach.LongFileName)))
                                {
                                    if (ExtractAttachments.m_BoolFilter)
                                    {
                                        if (ExtractAttachments.m_BoolInclude)
                                        {
                                            bool found = false;
                                            foreach (String ext in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    found = true;
                                                }
                                            }
                                            if (found)
                                            {
                                                try
                                                {
                                                    string attachmentName = objAttach.LongFileName;
                                                    foreach (char c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                        {
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                        }
                                                    }
                                                    if (objAttach.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            bool found = true;
                                            foreach (String ext in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    found = false;
                                                }
                                            }
                                            if (found)
                                            {
                                                try
                                                {
                                                    string attachmentName = objAttach.LongFileName;
                                                    foreach (char c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                        {
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                        }
                                                    }
                                                    if (objAttach.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            string attachmentName = objAttach.LongFileName;
                                            foreach (char c in Path.GetInvalidFileNameChars())
                                            {
                                                if (attachmentName.Contains(c))
                                                {
                                                    attachmentName = attachmentName.Replace(c, '_');
                                                }
                                            }
                                            if (objAttach.BinaryData != null)
                                            {
                                                FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                        }
                                    }
                                }
                            }
                        }
                        iFor++;
                    }
                    // The EMLX total is added to the same m_UsedSize and "v12" value as EML and
                    // MSG, so all three file formats share one usage figure.
                    if (!(CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion)))
                    {
                        if (((System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EML Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("MSG Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EMLX Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EML File") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("MSG File") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EMLX File"))) && (iFileSize > 0))
                        {
                            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (key == null)
                            {
                                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // The same addition as in the EML branch: the session total grows by
                            // this run's bytes before it is encrypted and written.
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iFileSize;
                            string p = CForLaunchUp.m_UsedSize.ToString();
                            p = AesOperation.Encrypt(p, funToIV(), funToAESKEY());
                            key.SetValue("v12", p);
                            key2.SetValue("v12", p);
                        }
                    }
                }
                else if (System.Convert.ToString(MainFormCustom.m_ViewType) == "MSG File" || System.Convert.ToString(MainFormCustom.m_ViewType) == "MSG Folder")
                {
                    // MSG branch: the same structure and the same 25-item trial limit as EML, with
                    // the size counted from each file in Tag.
                    long iFileSize = 0;
                    int iFor = 1;
                    foreach (DataGridViewRow drow in MainFormCustom.m_DGV_Selected)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        if (CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion))
                        {
                            if (iFor > 25)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Sizes are summed before each load, as in the other file branches, so
                            // a file that later fails to load is still counted.
                            FileInfo fi = new FileInfo((string)drow.Tag);
                            iFileSize = iFileSize + fi.Length;
                        }
                        progressBar1.Invoke(new Action(() => progressBar1.Value = iFor));
                        label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + iFor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                        // MSG files are loaded with MsgLoadOptions and PreserveTnefAttachments
                        // turned on, the same flag as in the EML branch.
                        MsgLoadOptions objOption = new MsgLoadOptions();
                        objOption.PreserveTnefAttachments = true;
                        MapiAttachmentCollection objAttachlist = null;
                        try
                        {
                            // The row Tag must be a full file path. A load failure leaves
                            // objAttachlist null, and the row is logged, shown and skipped.
                            objAttachlist = MapiMessage.Load((string)drow.Tag, objOption).Attachments;
                        }
                        catch (Exception ex)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                        if (objAttachlist != null && objAttachlist.Count != 0)
                        {
                            foreach (MapiAttachment objAttach in objAttachlist)
                            {
                                if (!(string.IsNullOrEmpty(objAttach.LongFileName)))
                                {
                                    if (ExtractAttachments.m_BoolFilter)
                                    {
                                        if (ExtractAttachments.m_BoolInclude)
                                        {
                                            bool found = false;
                                            foreach (String ext in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    found = true;
                                                }
                                            }
                                            if (found)
                                            {
                                                try
                                                {
                                                    string attachmentName = objAttach.LongFileName;
                                                    foreach (char c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                        {
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                        }
                                                    }
                                                    if (objAttach.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            bool found = true;
                                            foreach (String ext in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    found = false;
                                                }
                                            }
                                            if (found)
                                            {
                                                try
                                                {
                                                    string attachmentName = objAttach.LongFileName;
                                                    foreach (char c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                        {
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                        }
                                                    }
                                                    if (objAttach.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            string attachmentName = objAttach.LongFileName;
                                            foreach (char c in Path.GetInvalidFileNameChars())
                                            {
                                                if (attachmentName.Contains(c))
                                                {
                                                    attachmentName = attachmentName.Replace(c, '_');
                                                }
                                            }
                                            if (objAttach.BinaryData != null)
                                            {
                                                FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                        }
                                    }
                                }
                            }
                        }
                        iFor++;
                    }
                    // As in the other file branches, the total is written only for licensed runs
                    // that counted at least one byte.
                    if (!(CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion)))
                    {
                        if (((System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EML Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("MSG Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EMLX Folder") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EML File") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("MSG File") || System.Convert.ToString(MainFormCustom.m_ViewType).Equals("EMLX File"))) && (iFileSize > 0))
                        {
                            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (key == null)
                            {
                                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // The MSG total adds to the same shared session figure as EML and EMLX
                            // before it is written under "v12".
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iFileSize;
                            string p = CForLaunchUp.m_UsedSize.ToString();
                            p = AesOperation.Encrypt(p, funToIV(), funToAESKEY());
                            key.SetValue("v12", p);
                            key2.SetValue("v12", p);
                        }
                    }
                }
                else
                {
                    // This branch handles "OST/PST" and any view type not matched above. It is
                    // declared outside the try, so the catch can dispose a storage that was opened
                    // before the failure.
                    PersonalStorage objPersonalStorage = null;
                    try
                    {
                        int iFor = 1;
                        // The storage file is opened once for the whole loop. If FromFile throws,
                        // objPersonalStorage stays null, and the catch below only logs and shows
                        // the error.
                        objPersonalStorage = PersonalStorage.FromFile(MainFormCustom.m_ViewFile);
                        foreach (DataGridViewRow drow in MainFormCustom.m_DGV_Selected)
                        {
                            // The trial limit here is 10 rows, checked before the abort flag and
                            // outside the row try, as in the OLM branch.
                            if ((CForLaunchUp.m_bFreeVersion || (CForLaunchUp.m_bExpiredVersion)) && (iFor > 10))
                            {
                                break;
                            }
                            try
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                progressBar1.Invoke(new Action(() => progressBar1.Value = iFor));
                                label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + iFor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                                // The row Tag must be a string entry ID. Attachments are taken
                                // straight from the storage by that ID, without first building a
                                // full message object.
                                MapiAttachmentCollection objAttachlist = objPersonalStorage.ExtractAttachments((string)drow.Tag);
                                if (objAttachlist.Count != 0)
                                {
                                    foreach (MapiAttachment objAttach in objAttachlist)
                                    {
                                        if (!(string.IsNullOrEmpty(objAttach.LongFileName)))
                                        {
                                            if (ExtractAttachments.m_BoolFilter)
                                            {
                                                if (ExtractAttachments.m_BoolInclude)
                                                {
                                                    bool found = false;
                                                    foreach (String ext in ExtractAttachments.m_ExtFilter)
                                                    {
                                                        if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            found = true;
                                                        }
                                                    }
                                                    if (found)
                                                    {
                                                        try
                                                        {
                                                            string attachmentName = objAttach.LongFileName;
                                                            foreach (char c in Path.GetInvalidFileNameChars())
                                                            {
                                                                if (attachmentName.Contains(c))
                                                                {
                                                                    attachmentName = attachmentName.Replace(c, '_');
                                                                }
                                                            }
                                                            if (objAttach.BinaryData != null)
                                                            {
                                                                FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    bool found = true;
                                                    foreach (String ext in ExtractAttachments.m_ExtFilter)
                                                    {
                                                        if (GetExtension(objAttach.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            found = false;
                                                        }
                                                    }
                                                    if (found)
                                                    {
                                                        try
                                                        {
                                                            string attachmentName = objAttach.LongFileName;
                                                            foreach (char c in Path.GetInvalidFileNameChars())
                                                            {
                                                                if (attachmentName.Contains(c))
                                                                {
                                                                    attachmentName = attachmentName.Replace(c, '_');
                                                                }
                                                            }
                                                            if (objAttach.BinaryData != null)
                                                            {
                                                                FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    string attachmentName = objAttach.LongFileName;
                                                    foreach (char c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                        {
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                        }
                                                    }
                                                    if (objAttach.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(fullpath + "\\" + attachmentName, "OST/PST", objAttach);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // This catch covers a bad entry ID or a failed attachment read for
                                // one row. The loop continues, and the storage stays open for the
                                // next rows.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                            }
                            // Failed rows still advance iFor and so count toward the 10-row trial
                            // limit.
                            iFor++;
                        }
                        // The storage is disposed once after the loop, or in the catch below when
                        // the run fails. The local is cleared so both paths leave it in the same
                        // state.
                        objPersonalStorage.Dispose();
                        objPersonalStorage = null;
                    }
                    catch (Exception ex)
                    {
                        // Reaching this catch means the open or the loop itself failed. Disposing
                        // here keeps the file from staying open after the run.
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        if (objPersonalStorage != null)
                        {
                            objPersonalStorage.Dispose();
                        }
                        objPersonalStorage = null;
                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                    }
                }
                // The m_PS field is cleared after every branch, whichever source type ran.
                m_PS = null;
                // m_bool is still true only if an abort was requested during this run, because it
                // was cleared at the start. That decides which final message is shown.
                if (m_bool)
                {
                    label1.Invoke(new Action(() => label1.Text = "Data extraction aborted by the user."));
                    // The button reads "Done" after both an abort and a normal finish.
                    button1.Invoke(new Action(() => button1.Text = "Done"));
                    // A Maximum of 0 means no rows were selected. Raising it to 1 and setting
                    // Value to 1 shows a full bar, instead of an empty one that looks unfinished.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => progressBar1.Maximum = 1));
                        progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
                    }
                    else
                    {
                        // The bar is filled even when the loop stopped early at a trial limit or
                        // an abort. For 10 of 40 rows, Value jumps from 10 to 40.
                        progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
                    }
                }
                else
                {
                    // This status is shown whenever the run was not aborted, even if individual
                    // rows, a whole MBOX source or a storage open failed and were only logged.
                    label1.Invoke(new Action(() => label1.Text = "Extraction Completed."));
                    button1.Invoke(new Action(() => button1.Text = "Done"));
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => progressBar1.Maximum = 1));
                        progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
                    }
                    else
                    {
                        progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
                    }
                }
            }
            catch (Exception ex)
            {
                // This is the last resort for failures outside the per-row handlers, such as
                // registry writes, Outlook logon, opening an OLM file, or a missing EML, EMLX or
                // MSG file. The final status and button updates above are skipped in that case.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
    }
}
