/*
 * Handles the view-settings button: it shows a filter dialog that fits the items in the folder
 * being viewed, then either applies the chosen filter or resets the view. Either action runs on a
 * worker thread while a modal wait form holds the UI. The source read depends on the string in
 * m_ViewType: a Redemption session for an Outlook profile, an Aspose PersonalStorage for OST/PST
 * files, an Mbox reader, or loose EML, EMLX and MSG files. The dialogs report their outcome
 * through the shared fields m_BoolFilter and m_ResetFilter, which the handler clears before each
 * dialog and reads after it closes. In the file views, matching messages are chosen by
 * FunToCheckFilterMailItemAll and added to dataGridView1 through toAddEMLItem or toAddMSGItem. A
 * reset always runs NodeDualclick, and m_instanceBool is true while a worker runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using Microsoft.Win32;
using Redemption;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Every branch keeps one order: show the filter dialog modally, test m_BoolFilter first
        /// and m_ResetFilter only if it is false, start a worker thread for that action, then block
        /// on the wait form until the worker closes it. The wait form's ShowDialog does not return
        /// before the worker's Close call. So code after a branch, such as the logoff or the PST
        /// dispose, runs only once the work has finished.
        /// </summary>
        private void buttonSettingView_Click(object sender, EventArgs e)
        {
            // The criteria are cleared only when M_FilterStatus is "New", so the dialog starts
            // blank; for any other status the flags keep whatever the last dialog stored. This
            // call sits outside the try block, so a null M_FilterStatus throws out of the handler
            // instead of reaching the catch at its end.
            if (ClassForValueStore.M_FilterStatus.Equals("New"))
            {
                //Load Filter Properties
                ClassForValueStore.boolviewFilterFrom = false;
                // The handler only writes these flags and never reads them; every flag in this
                // block is false before any dialog opens.
                ClassForValueStore.boolviewFilterTo = false;
                ClassForValueStore.boolviewFilterCC = false;
                ClassForValueStore.boolviewFilterBCC = false;
                ClassForValueStore.boolviewFilterSubject = false;
                ClassForValueStore.boolviewFilterBody = false;
                ClassForValueStore.boolviewFilterReadUnread = false;
                // Read and Unread are cleared along with their ReadUnread group flag. The
                // attachment and date groups below follow the same pattern of a group flag plus
                // its choices, so no choice stays set under a cleared group.
                ClassForValueStore.boolviewFilterRead = false;
                ClassForValueStore.boolviewFilterUnread = false;
                ClassForValueStore.boolviewFilterAttachment = false;
                ClassForValueStore.boolviewFilterHasAttachment = false;
                ClassForValueStore.boolviewFilterNoAttachment = false;
                ClassForValueStore.boolviewFilterDate = false;
                ClassForValueStore.boolviewFilterDateFrom = false;
                ClassForValueStore.boolviewFilterDateTo = false;
                ClassForValueStore.boolviewFilterRecursive = false;
                ClassForValueStore.boolviewFilterNRecursive = false;
                ClassForValueStore.boolviewFilterReccurence = false;
                // The SDate and EDate groups each carry a From and a To flag, cleared together
                // with the group flag.
                ClassForValueStore.boolviewFilterSDate = false;
                ClassForValueStore.boolviewFilterSDateTo = false;
                ClassForValueStore.boolviewFilterSDateFrom = false;
                ClassForValueStore.boolviewFilterEDate = false;
                ClassForValueStore.boolviewFilterEDateTo = false;
                ClassForValueStore.boolviewFilterEDateFrom = false;
                ClassForValueStore.boolviewFilterName = false;
                ClassForValueStore.boolviewFilterEmail = false;
            }

            // Nothing in this handler sets these two flags to true; they are only read after a
            // dialog closes. Clearing them here means that closing a dialog without a choice runs
            // neither the filter nor the reset, instead of repeating the previous click's action.
            m_ResetFilter = false; m_BoolFilter = false;
            try
            {
                // Each view type is matched with case-sensitive string Equals against fixed names.
                // A value that matches no branch falls through and no dialog is shown.
                if (m_ViewType.Equals("Outlook"))
                {
                    // Any session still logged on is closed first, so the Logon below starts from
                    // the profile in m_ChoosedProfile rather than from whatever the last session
                    // used.
                    if (m_NS != null)
                    {
                        if (m_NS.LoggedOn)
                        {
                            m_NS.Logoff();
                        }
                    }
                    m_NS.Logon(m_ChoosedProfile);
                    // Store and folder are resolved from the entry IDs in m_ViewStoreID and
                    // m_ViewFolder after the fresh logon. The RDOFolder is used here only to read
                    // its DefaultMessageClass.
                    Redemption.RDOFolder folder = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                    string messageClass = folder.DefaultMessageClass;
                    // Message classes are compared case-sensitively, which is why both "IPM.Note"
                    // and "IPM.NOTE" are listed; IMAP and post folders are handled as mail. A
                    // class that matches none of the four groups shows no dialog and goes straight
                    // to the logoff below.
                    if (messageClass == "IPM.Note" || messageClass == "IPM.Imap" || messageClass == "IPM.NOTE" || messageClass == "IPM.Post")
                    {
                        // ShowDialog blocks until the user closes the dialog; only then are the
                        // two outcome flags read.
                        FilterMailItem fi = new FilterMailItem();
                        fi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            // Filter runs pass 8 to WaitForm and reset runs pass 10, the same in
                            // every branch of this handler.
                            WaitForm progressDialog = new WaitForm(8);
                            // A new Thread is created for each run and not stored anywhere. The
                            // handler learns that it has finished only through the wait form
                            // closing.
                            Thread t = new Thread(() =>
                            {
                                // m_instanceBool is true from the start of the work until after
                                // the wait form is told to close, which marks a run in progress on
                                // shared form state.
                                m_instanceBool = true;
                                // FunToFilterMailItemOutlook is called with no arguments, unlike
                                // the PST variants, which receive the FolderInfo found in that
                                // branch.
                                FunToFilterMailItemOutlook();
                                // Invoke marshals Close onto the UI thread that owns the wait form
                                // and waits for it to run. This is the call that lets the
                                // ShowDialog below return.
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            // While modal, ShowDialog keeps the message loop running, which is
                            // what lets the worker's Invoke calls execute on the UI thread.
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            // The reset path has the same shape as the filter path, with
                            // NodeDualclick as the work and 10 passed to the wait form.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                // NodeDualclick is the reset action in every view type, so one
                                // method serves Outlook, PST and file views alike.
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    else if (messageClass == "IPM.Contact")
                    {
                        // Contact folders get the contact dialog and
                        // FunToFilterContactItemOutlook; the outcome flags are read in the same
                        // order as for mail.
                        FilterContactItem ct = new FilterContactItem();
                        ct.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                FunToFilterContactItemOutlook();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    else if (messageClass == "IPM.Appointment")
                    {
                        // Appointment folders use the calendar dialog and
                        // FunToFilterCalendarItemOutlook.
                        FilterCalendarItem ca = new FilterCalendarItem();
                        ca.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                FunToFilterCalendarItemOutlook();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    else if (messageClass == "IPM.Task")
                    {
                        // Task folders are the last class checked; any other message class is left
                        // without a dialog.
                        FilterTaskItem ts = new FilterTaskItem();
                        ts.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                FunToFilterTaskItemOutlook();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    // Logoff runs after whichever branch ran has had its wait form closed, and
                    // also when no class matched. A normal return therefore leaves no session
                    // logged on.
                    if (m_NS != null)
                    {
                        if (m_NS.LoggedOn)
                        {
                            m_NS.Logoff();
                        }
                    }
                }
                else if (m_ViewType.Equals("OST/PST"))
                {
                    // The PST or OST file named in m_ViewFile is opened into the shared m_PS
                    // field, which the outer catch also disposes if anything below throws.
                    m_PS = PersonalStorage.FromFile(m_ViewFile, false);
                    FolderInfo fInfo = m_PS.GetFolderById(m_ViewFolder);
                    FolderInfo finfo;
                    // When m_ViewFolder names no folder in this file, finfo stays null. No dialog
                    // opens then, and the file is closed straight away.
                    m_PS.TryToGetFolderById(m_ViewFolder, out finfo);
                    if (finfo != null)
                    {
                        // This branch tests the folder's ContainerClass (IPF.*), not a message
                        // class as the Outlook branch does.
                        string ClassType = finfo.ContainerClass;
                        // An empty ContainerClass is treated as mail, so a folder that carries no
                        // class gets the mail dialog. The comparison is case-sensitive, like the
                        // Outlook one.
                        if (ClassType == "IPF.Note" || ClassType == "IPF.Imap" || ClassType == "IPF.NOTE" || ClassType == "")
                        {
                            FilterMailItem fi = new FilterMailItem();
                            fi.ShowDialog();
                            if (m_BoolFilter)
                            {
                                WaitForm progressDialog = new WaitForm(8);
                                Thread t = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    // finfo is captured by the lambda and passed to the filter
                                    // method, so the worker reads the folder found here while m_PS
                                    // stays open until the dispose below.
                                    FunToFilterMailItemPST(finfo);
                                    progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                    m_instanceBool = false;
                                });
                                t.Start();
                                // As in the Outlook branch, this call holds the handler until the
                                // worker closes the form.
                                progressDialog.ShowDialog();

                            }
                            else if (m_ResetFilter)
                            {
                                WaitForm progressDialog = new WaitForm(10);
                                Thread t = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    NodeDualclick();
                                    progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                    m_instanceBool = false;
                                });
                                t.Start();
                                progressDialog.ShowDialog();

                            }
                        }
                        else if (ClassType == "IPF.Contact")
                        {
                            FilterContactItem ct = new FilterContactItem();
                            ct.ShowDialog();
                            do
                            {
                            }
                            while (ct.Visible);
                            if (m_BoolFilter)
                            {
                                WaitForm progressDialog = new WaitForm(8);
                                Thread t = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    // Contacts use FunToFilterContactItemPST with the same
                                    // captured finfo.
                                    FunToFilterContactItemPST(finfo);
                                    progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                    m_instanceBool = false;
                                });
                                t.Start();
                                progressDialog.ShowDialog();

                            }
                            else if (m_ResetFilter)
                            {
                                WaitForm progressDialog = new WaitForm(10);
                                Thread t = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    NodeDualclick();
                                    progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                    m_instanceBool = false;
                                });
                                t.Start();
                                progressDialog.ShowDialog();

                            }
                        }
                        else if (ClassType == "IPF.Appointment")
                        {
                            FilterCalendarItem ca = new FilterCalendarItem();
                            ca.ShowDialog();
                            if (m_BoolFilter)
                            {
                                WaitForm progressDialog = new WaitForm(8);
                                Thread t = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    // Appointments are filtered by FunToFilterCalendarItemPST on
                                    // the captured folder.
                                    FunToFilterCalendarItemPST(finfo);
                                    progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                    m_instanceBool = false;
                                });
                                t.Start();
                                progressDialog.ShowDialog();

                            }
                            else if (m_ResetFilter)
                            {
                                WaitForm progressDialog = new WaitForm(10);
                                Thread t = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    NodeDualclick();
                                    progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                    m_instanceBool = false;
                                });
                                t.Start();
                                progressDialog.ShowDialog();

                            }
                        }
                        else if (ClassType == "IPF.Task")
                        {
                            FilterTaskItem ts = new FilterTaskItem();
                            ts.ShowDialog();
                            if (m_BoolFilter)
                            {
                                WaitForm progressDialog = new WaitForm(8);
                                Thread t = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    // Tasks are filtered by FunToFilterTaskItemPST on the captured
                                    // folder.
                                    FunToFilterTaskItemPST(finfo);
                                    progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                    m_instanceBool = false;
                                });
                                t.Start();
                                progressDialog.ShowDialog();

                            }
                            else if (m_ResetFilter)
                            {
                                WaitForm progressDialog = new WaitForm(10);
                                Thread t = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    NodeDualclick();
                                    progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                    m_instanceBool = false;
                                });
                                t.Start();
                                progressDialog.ShowDialog();

                            }
                        }
                    }
                    // The storage is disposed and the field cleared only after the wait form
                    // returns, so it is never closed under a running worker. Clearing the field
                    // also keeps the outer catch from disposing it a second time.
                    if (m_PS != null) { m_PS.Dispose(); m_PS = null; }
                }
                else if (m_ViewType.Equals("MBOX") || m_ViewType.Equals("MBOX File") || m_ViewType.Equals("MBOX Folder"))
                {
                    // MBOX, MBOX File and MBOX Folder share this branch. The Tag cast runs before
                    // the inner try, so a Tag of another type is caught by the outer catch at the
                    // end of the handler.
                    FolderIdGetSet folderIdGetSet = (FolderIdGetSet)m_ViewNode.Tag;
                    // The inner try catches failures while showing the dialog or starting the
                    // thread, logs them and shows them, so they never reach the outer catch.
                    try
                    {
                        FilterMailItem fi = new FilterMailItem();
                        fi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    // The reader opens the mbox file at folderIdGetSet.Path. The
                                    // using block disposes it whether filtering completes or
                                    // throws into the catch below.
                                    using (var MboxReader = MboxStorageReader.CreateReader(folderIdGetSet.Path, false))
                                    {
                                        // When the file reports no messages nothing else happens,
                                        // and the grid, buttons and label keep what they showed
                                        // before the filter.
                                        int totalCount = MboxReader.GetTotalItemsCount();
                                        if (totalCount > 0)
                                        {
                                            List<Aspose.Email.MailMessage> listMail = new List<Aspose.Email.MailMessage>();
                                            List<int> numList = new List<int>();
                                            // Every message is read into memory before filtering.
                                            // The loop below indexes this list up to totalCount,
                                            // so it relies on the enumeration yielding at least
                                            // that many messages.
                                            List<Aspose.Email.MailMessage> mailColl = MboxReader.EnumerateMessages().ToList();
                                            for (int iCO = 0; iCO < totalCount; iCO++)
                                            {
                                                // FunToCheckFilterMailItemAll takes a MapiMessage,
                                                // so each MailMessage is converted just for the
                                                // test. The original MailMessage is the one kept for
                                                // display.
                                                if (FunToCheckFilterMailItemAll(MapiMessage.FromMailMessage(mailColl[iCO])))
                                                {
                                                    listMail.Add(mailColl[iCO]);
                                                    // numList holds each match's position in the
                                                    // mailbox, kept in step with listMail. If messages 0
                                                    // and 3 of five match, listMail holds those two
                                                    // messages and numList holds 0 and 3.
                                                    numList.Add(iCO);
                                                }
                                            }
                                            // These controls belong to the UI thread, so the
                                            // worker changes them through Invoke. Rows are cleared
                                            // and both paging buttons disabled, since every match
                                            // is shown at once.
                                            dataGridView1.Invoke(new Action(() => dataGridView1.Rows.Clear()));
                                            buttonForward.Invoke(new Action(() => buttonForward.Enabled = false));
                                            buttonBack.Invoke(new Action(() => buttonBack.Enabled = false));
                                            // The match count appears three times: seven matches
                                            // read "7 to 7 items of 7", and zero matches read "0
                                            // to 0 items of 0" over an empty grid.
                                            labelCountShow.Invoke(new Action(() => labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString()));
                                            if (listMail.Count > 0)
                                            {
                                                for (int iCO = 0; iCO < listMail.Count; iCO++)
                                                {
                                                    // toAddEMLItem receives the message, its mailbox
                                                    // position from numList and an empty string as the
                                                    // third argument.
                                                    toAddEMLItem(listMail[iCO], numList[iCO], "");
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // This nested try swallows any failure while logging or
                                    // showing the error. The worker still reaches the Close call
                                    // below, so the wait form does not stay open.
                                    try
                                    {
                                        // A log entry is the current time, three underscores, the
                                        // message and the stack trace, followed by a line of
                                        // underscores and blank lines as a separator.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch (Exception exx)
                                    {
                                    }
                                }
                                // Close sits after the catch, so the wait form closes after
                                // success and after a caught failure alike.
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    catch (Exception exz)
                    {
                        // Errors raised outside the worker are logged the same way but shown with
                        // an information icon; errors inside the worker use an error icon.
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + exz.Message + "\n" + exz.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(exz.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception exx)
                        {
                        }
                    }
                }
                else if (m_ViewType.Equals("EML Folder"))
                {
                    // EML Folder casts the Tag like the other file views, but the directory
                    // scanned below is the path held in m_ViewFolder.
                    FolderIdGetSet folderIdGetSet = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fi = new FilterMailItem();
                        fi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    // Creating the DirectoryInfo does not check that the folder
                                    // exists. A missing folder makes GetFiles throw, and the
                                    // worker's catch logs and reports it.
                                    DirectoryInfo folderInfo = new DirectoryInfo(m_ViewFolder);
                                    // Only the top folder is searched, not subfolders. A pattern
                                    // with a three-letter extension also matches longer extensions
                                    // that start with it, so ".emlx" files are left out by name.
                                    FileInfo[] files = folderInfo.GetFiles("*.eml").Where(f => f.Extension.Equals(".eml", StringComparison.OrdinalIgnoreCase)).ToArray(); //or some other filter
                                    // With no .eml files the run ends without touching the grid,
                                    // as in the MBOX branch.
                                    int totalCount = files.Length;
                                    if (totalCount > 0)
                                    {
                                        // listMail and numList receive only files that pass the
                                        // filter, and are used once the loop has ended.
                                        List<Aspose.Email.Mapi.MapiMessage> listMail = new List<Aspose.Email.Mapi.MapiMessage>();
                                        List<string> numList = new List<string>();
                                        for (int iCO = 0; iCO < totalCount; iCO++)
                                        {
                                            // A new options object is created for each file with
                                            // PreserveTnefAttachments set, and passed to
                                            // MapiMessage.Load.
                                            EmlLoadOptions eml1 = new EmlLoadOptions();
                                            eml1.PreserveTnefAttachments = true;
                                            // Each file is loaded fully before the test. A file
                                            // that fails to load throws out of the loop into the
                                            // catch, so the files after it are not checked and the
                                            // grid is not cleared.
                                            MapiMessage msg1 = MapiMessage.Load(files[iCO].FullName, eml1);
                                            if (FunToCheckFilterMailItemAll(msg1))
                                            {
                                                listMail.Add(msg1);
                                                // numList stores the full path of each match,
                                                // index-matched with listMail, and that path is what
                                                // toAddMSGItem receives.
                                                numList.Add(files[iCO].FullName);
                                            }
                                        }
                                        dataGridView1.Invoke(new Action(() => dataGridView1.Rows.Clear()));
                                        buttonForward.Invoke(new Action(() => buttonForward.Enabled = false));
                                        buttonBack.Invoke(new Action(() => buttonBack.Enabled = false));
                                        labelCountShow.Invoke(new Action(() => labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString()));
                                        if (listMail.Count > 0)
                                        {
                                            for (int iCO = 0; iCO < listMail.Count; iCO++)
                                            {
                                                // Each match goes through toAddMSGItem, the same
                                                // helper the EMLX and MSG branches use, because
                                                // every one of them holds MapiMessage objects by
                                                // this point.
                                                toAddMSGItem(listMail[iCO], numList[iCO]);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch (Exception exx)
                                    {
                                    }
                                }
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    catch (Exception exz)
                    {
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + exz.Message + "\n" + exz.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(exz.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception exx)
                        {
                        }
                    }
                }
                else if (m_ViewType.Equals("EMLX Folder"))
                {
                    FolderIdGetSet folderIdGetSet = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fi = new FilterMailItem();
                        fi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    DirectoryInfo folderInfo = new DirectoryInfo(m_ViewFolder);
                                    // This four-letter pattern needs no extra extension check,
                                    // unlike the EML branch; again only the top folder is read.
                                    FileInfo[] files = folderInfo.GetFiles("*.emlx"); //or some other filter
                                    int totalCount = files.Length;
                                    if (totalCount > 0)
                                    {
                                        List<Aspose.Email.Mapi.MapiMessage> listMail = new List<Aspose.Email.Mapi.MapiMessage>();
                                        List<string> numList = new List<string>();
                                        for (int iCO = 0; iCO < totalCount; iCO++)
                                        {
                                            // EMLX files use EmlxLoadOptions with
                                            // PreserveEmbeddedMessageFormat set, instead of the
                                            // TNEF option used for EML and MSG.
                                            EmlxLoadOptions emlx1 = new EmlxLoadOptions();
                                            emlx1.PreserveEmbeddedMessageFormat = true;
                                            MapiMessage msg1 = MapiMessage.Load(files[iCO].FullName, emlx1);
                                            // The same filter test as the other file branches
                                            // decides which loaded messages are kept.
                                            if (FunToCheckFilterMailItemAll(msg1))
                                            {
                                                listMail.Add(msg1);
                                                numList.Add(files[iCO].FullName);
                                            }
                                        }
                                        dataGridView1.Invoke(new Action(() => dataGridView1.Rows.Clear()));
                                        buttonForward.Invoke(new Action(() => buttonForward.Enabled = false));
                                        buttonBack.Invoke(new Action(() => buttonBack.Enabled = false));
                                        labelCountShow.Invoke(new Action(() => labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString()));
                                        if (listMail.Count > 0)
                                        {
                                            for (int iCO = 0; iCO < listMail.Count; iCO++)
                                            {
                                                toAddMSGItem(listMail[iCO], numList[iCO]);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch (Exception exx)
                                    {
                                    }
                                }
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    catch (Exception exz)
                    {
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + exz.Message + "\n" + exz.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(exz.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception exx)
                        {
                        }
                    }
                }
                else if (m_ViewType.Equals("MSG Folder"))
                {
                    FolderIdGetSet folderIdGetSet = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fi = new FilterMailItem();
                        fi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    DirectoryInfo folderInfo = new DirectoryInfo(m_ViewFolder);
                                    // As in the EMLX branch, only the top folder is scanned, and
                                    // every returned file goes straight to MapiMessage.Load with
                                    // no further extension test.
                                    FileInfo[] files = folderInfo.GetFiles("*.msg"); //or some other filter
                                    int totalCount = files.Length;
                                    if (totalCount > 0)
                                    {
                                        List<Aspose.Email.Mapi.MapiMessage> listMail = new List<Aspose.Email.Mapi.MapiMessage>();
                                        List<string> numList = new List<string>();
                                        for (int iCO = 0; iCO < totalCount; iCO++)
                                        {
                                            // MSG files use MsgLoadOptions with
                                            // PreserveTnefAttachments set, one options object per
                                            // file.
                                            MsgLoadOptions msgOptions = new MsgLoadOptions();
                                            msgOptions.PreserveTnefAttachments = true;
                                            MapiMessage msg1 = MapiMessage.Load(files[iCO].FullName, msgOptions);
                                            if (FunToCheckFilterMailItemAll(msg1))
                                            {
                                                listMail.Add(msg1);
                                                numList.Add(files[iCO].FullName);
                                            }
                                        }
                                        dataGridView1.Invoke(new Action(() => dataGridView1.Rows.Clear()));
                                        buttonForward.Invoke(new Action(() => buttonForward.Enabled = false));
                                        buttonBack.Invoke(new Action(() => buttonBack.Enabled = false));
                                        labelCountShow.Invoke(new Action(() => labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString()));
                                        if (listMail.Count > 0)
                                        {
                                            for (int iCO = 0; iCO < listMail.Count; iCO++)
                                            {
                                                toAddMSGItem(listMail[iCO], numList[iCO]);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch (Exception exx)
                                    {
                                    }
                                }
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    catch (Exception exz)
                    {
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + exz.Message + "\n" + exz.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(exz.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception exx)
                        {
                        }
                    }
                }
                else if (m_ViewType.Equals("EML File"))
                {
                    // File views take their files from folderIdGetSet.files on the tree node
                    // rather than scanning a folder, so m_ViewFolder plays no part here.
                    FolderIdGetSet folderIdGetSet = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fi = new FilterMailItem();
                        fi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    // Each entry is used as a full path. A null array throws when
                                    // Length is read, and the catch below reports it.
                                    string[] files = folderIdGetSet.files;
                                    int totalCount = files.Length;
                                    if (totalCount > 0)
                                    {
                                        // The two lists are filled in step, so a message and its
                                        // source path share the same index.
                                        List<Aspose.Email.Mapi.MapiMessage> listMail = new List<Aspose.Email.Mapi.MapiMessage>();
                                        List<string> numList = new List<string>();
                                        for (int iCO = 0; iCO < totalCount; iCO++)
                                        {
                                            EmlLoadOptions eml1 = new EmlLoadOptions();
                                            eml1.PreserveTnefAttachments = true;

                                            MapiMessage msg1 = MapiMessage.Load(files[iCO], eml1);
                                            if (FunToCheckFilterMailItemAll(msg1))
                                            {
                                                listMail.Add(msg1);
                                                // The stored value is the path exactly as held in
                                                // files, not a FileInfo.FullName as in the folder
                                                // branches.
                                                numList.Add(files[iCO]);
                                            }
                                        }
                                        dataGridView1.Invoke(new Action(() => dataGridView1.Rows.Clear()));
                                        buttonForward.Invoke(new Action(() => buttonForward.Enabled = false));
                                        buttonBack.Invoke(new Action(() => buttonBack.Enabled = false));
                                        labelCountShow.Invoke(new Action(() => labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString()));
                                        if (listMail.Count > 0)
                                        {
                                            for (int iCO = 0; iCO < listMail.Count; iCO++)
                                            {
                                                toAddMSGItem(listMail[iCO], numList[iCO]);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch (Exception exx)
                                    {
                                    }
                                }
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    catch (Exception exz)
                    {
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + exz.Message + "\n" + exz.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(exz.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception exx)
                        {
                        }
                    }
                }
                else if (m_ViewType.Equals("EMLX File"))
                {
                    FolderIdGetSet folderIdGetSet = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fi = new FilterMailItem();
                        fi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    string[] files = folderIdGetSet.files;
                                    int totalCount = files.Length;
                                    if (totalCount > 0)
                                    {
                                        List<Aspose.Email.Mapi.MapiMessage> listMail = new List<Aspose.Email.Mapi.MapiMessage>();
                                        List<string> numList = new List<string>();
                                        for (int iCO = 0; iCO < totalCount; iCO++)
                                        {
                                            EmlxLoadOptions emlx1 = new EmlxLoadOptions();
                                            emlx1.PreserveEmbeddedMessageFormat = true;
                                            // Each listed EMLX path is loaded with its own
                                            // EmlxLoadOptions, as in the EMLX Folder branch.
                                            MapiMessage msg1 = MapiMessage.Load(files[iCO], emlx1);
                                            if (FunToCheckFilterMailItemAll(msg1))
                                            {
                                                listMail.Add(msg1);
                                                numList.Add(files[iCO]);
                                            }
                                        }
                                        dataGridView1.Invoke(new Action(() => dataGridView1.Rows.Clear()));
                                        buttonForward.Invoke(new Action(() => buttonForward.Enabled = false));
                                        buttonBack.Invoke(new Action(() => buttonBack.Enabled = false));
                                        labelCountShow.Invoke(new Action(() => labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString()));
                                        if (listMail.Count > 0)
                                        {
                                            for (int iCO = 0; iCO < listMail.Count; iCO++)
                                            {
                                                toAddMSGItem(listMail[iCO], numList[iCO]);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch (Exception exx)
                                    {
                                    }
                                }
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    catch (Exception exz)
                    {
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + exz.Message + "\n" + exz.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(exz.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception exx)
                        {
                        }

                    }
                }
                else if (m_ViewType.Equals("MSG File"))
                {
                    // MSG File is the last view type; any other m_ViewType value reaches none of
                    // these branches and the handler simply returns.
                    FolderIdGetSet folderIdGetSet = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fi = new FilterMailItem();
                        fi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    string[] files = folderIdGetSet.files;
                                    int totalCount = files.Length;
                                    if (totalCount > 0)
                                    {
                                        List<Aspose.Email.Mapi.MapiMessage> listMail = new List<Aspose.Email.Mapi.MapiMessage>();
                                        List<string> numList = new List<string>();
                                        for (int iCO = 0; iCO < totalCount; iCO++)
                                        {
                                            MsgLoadOptions msgOptions = new MsgLoadOptions();
                                            msgOptions.PreserveTnefAttachments = true;

                                            // Paths from the node's list are loaded as MSG files
                                            // with the TNEF option set.
                                            MapiMessage msg1 = MapiMessage.Load(files[iCO], msgOptions);
                                            if (FunToCheckFilterMailItemAll(msg1))
                                            {
                                                listMail.Add(msg1);
                                                numList.Add(files[iCO]);
                                            }
                                        }
                                        dataGridView1.Invoke(new Action(() => dataGridView1.Rows.Clear()));
                                        buttonForward.Invoke(new Action(() => buttonForward.Enabled = false));
                                        buttonBack.Invoke(new Action(() => buttonBack.Enabled = false));
                                        labelCountShow.Invoke(new Action(() => labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString()));
                                        if (listMail.Count > 0)
                                        {
                                            for (int iCO = 0; iCO < listMail.Count; iCO++)
                                            {
                                                toAddMSGItem(listMail[iCO], numList[iCO]);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch (Exception exx)
                                    {
                                    }
                                }
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            // The handler waits here for the MSG filter worker, as in every other
                            // branch.
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                                m_instanceBool = false;
                            });
                            t.Start();
                            progressDialog.ShowDialog();


                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        catch (Exception exx)
                        {
                        }
                    }
                }
            }
            catch (System.Exception exp)
            {
                // If any branch throws, the Redemption session is logged off and the PST/OST file
                // closed here as well, so a failure leaves neither open.
                if (m_NS != null)
                {
                    if (m_NS.LoggedOn)
                    {
                        m_NS.Logoff();
                    }
                }
                if (m_PS != null) { m_PS.Dispose(); m_PS = null; }
                // Only exceptions thrown on the UI thread arrive here. Code inside the started
                // threads runs outside this try, so errors there are handled only by the catches
                // inside those lambdas, where a lambda has one.
                WriteLog(DateTime.Now.ToString() + "___" + exp.Message + "\n" + exp.StackTrace + "\n______________________________________\n\n\n");
                // This box is owned by the form through MessageBox.Show(this, ...), unlike the
                // TopMostMessageBox calls used elsewhere in this handler.
                MessageBox.Show(this, exp.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
