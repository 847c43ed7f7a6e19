/*
 * Collects email addresses from the rows the user selected in the main view and shows progress on
 * this form. ExtractEmailSelected first records licence usage in the registry for some source
 * types and empties the address collections. It then branches on MainFormCustom.m_ViewType:
 * Outlook items go through a Redemption session to GetEmailAndAddEX, while OLM, MBOX, EML/EMLX,
 * MSG and OST/PST items become Aspose MapiMessage objects and are sorted by message class. Each
 * category switched on by an m_Bool flag passes its addresses to add_address_to_list with a label
 * such as "To" or "Calendar". The m_bool cancel flag, the caps for free or expired copies and the
 * per-item catch blocks decide how far a loop gets, and a closing block sets the label, button and
 * progress bar to their end state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Redemption;
using System.Reflection;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using System.Diagnostics.PerformanceData;
using System.Globalization;
using System.Linq;
using Aspose.Email.Storage.Olm;
using Microsoft.VisualBasic;
using System.Net.NetworkInformation;
using System.Management;
using System.Web;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {

        #region ExtractEmailSelected

        /// <summary>
        /// Runs one full extraction pass over MainFormCustom.m_DGV_Selected. Every control change
        /// goes through Invoke, so each change runs on the thread that owns the control whichever
        /// thread runs this method. Errors in one item are caught inside that item's loop pass, and
        /// anything that escapes a branch lands in the outer catch at the end.
        /// </summary>
        private void ExtractEmailSelected()
        {
            // The outer try covers the registry step, the source branch and the final status
            // block. If something throws past the inner handlers, the final status block is
            // skipped, so the label keeps its last progress text and the button is not changed to
            // "Done".
            try
            {
                // Usage tracking applies only when both flags are false, that is, to licensed
                // copies. Free and expired copies skip this block and go straight to clearing the
                // collections.
                if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                {
                    // Only the Outlook, OST/PST and MBOX File views record their root ID here. The
                    // EML, EMLX and MSG views record byte counts after their loops instead, and
                    // the OLM view writes no usage value in this method.
                    if (MainFormCustom.m_ViewType.Equals("Outlook") || MainFormCustom.m_ViewType.Equals("OST/PST") || MainFormCustom.m_ViewType.Equals("MBOX File"))
                    {
                        // A root ID that is already in m_UsedFiles leaves the registry untouched,
                        // so opening the same source a second time does not rewrite the v11 value.
                        if (!CForLaunchUp.m_UsedFiles.Contains(MainFormCustom.m_ViewRootID))
                        {
                            // The key is opened writable, as the second argument is true. When
                            // this path returns null, the WOW6432Node path below is tried before
                            // anything is written.
                            RegistryKey kernel_global = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (kernel_global == null)
                            {
                                // This fallback is only used when the first OpenSubKey call
                                // returned null, so the value lands under whichever of the two
                                // machine paths exists first.
                                kernel_global = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            // A second copy of the value is kept under the current user's hive,
                            // and both keys are written together at the end of this block.
                            RegistryKey kernel_local = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);

                            // The new ID goes into the set before the string is rebuilt, so the
                            // value written below covers every ID recorded so far, including this
                            // one.
                            CForLaunchUp.m_UsedFiles.Add(MainFormCustom.m_ViewRootID);
                            // USEDFILE gathers the encrypted IDs. It starts empty so that the
                            // first ID can be taken as it is and each later one joined with an
                            // underscore.
                            string USEDFILE = "";

                            foreach (string ID in CForLaunchUp.m_UsedFiles)
                            {
                                string strEncyString = ID;
                                // Each ID is encrypted on its own with the IV from funToIV and the
                                // key from funToAESKEY. Example: with IDs A and B in the set, the
                                // loop builds E(A) + "_" + E(B), where E is this Encrypt call.
                                strEncyString = AesOperation.Encrypt(strEncyString, funToIV(), funToAESKEY());

                                // Testing for the empty start value is how the first piece is told
                                // apart from the rest, so the result has no leading underscore.
                                if (USEDFILE == "")
                                {
                                    USEDFILE = strEncyString;
                                }
                                else
                                {
                                    // Later pieces are appended after an underscore, so three IDs
                                    // give E(A)_E(B)_E(C) before the outer pass.
                                    USEDFILE = USEDFILE + "_" + strEncyString;
                                }
                            }
                            // The joined string is encrypted again as a whole, with the same IV
                            // and key. For A and B the stored value is E(E(A) + "_" + E(B)), so
                            // turning it back into IDs takes the outer decryption first and then
                            // one decryption per underscore-separated piece.
                            USEDFILE = AesOperation.Encrypt(USEDFILE, funToIV(), funToAESKEY());

                            // The machine key and the user key get the same text under the name
                            // v11, so both copies always change together here.
                            kernel_global.SetValue("v11", USEDFILE);
                            kernel_local.SetValue("v11", USEDFILE);
                        }
                    }
                }

                // Each collection is emptied at the start of the run, so whatever an earlier pass
                // left in them is gone before the first item of this selection is read.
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
                // emailAddressesCounter is cleared with the EA collections, so it too starts this
                // run empty.
                emailAddressesCounter.Clear();

                // The status label and its tooltip get the same text, each through its own Invoke
                // call on the label.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = "Extracting items from selected items."; }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(this.labelMigratingFolder, "Extracting items from selected items."); }));

                // The bar is set back to zero before its maximum is changed, so a bar left full by
                // an earlier run does not show old progress while this one starts.
                progressBar1.Invoke(new Action(() => { progressBar1.Minimum = 0; }));
                progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));

                // iProcessing is set back to zero at the start of every run.
                iProcessing = 0;
                // Maximum is the number of selected rows, and each loop sets Value to its 1-based
                // counter i. With 40 rows selected, the seventh item shows as 7 of 40. A capped or
                // cancelled run leaves the bar short of the end, and the closing block fills it.
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = MainFormCustom.m_DGV_Selected.Count; }));
                // m_bool is the cancel flag. It is cleared here and tested inside the loop of each
                // source.
                m_bool = false;

                // Outlook view: items are read through the Redemption session in
                // MainFormCustom.m_NS and each item is handed whole to GetEmailAndAddEX, so the
                // address work for this source is done there and not inline as in the branches
                // below.
                if (MainFormCustom.m_ViewType == "Outlook")
                {
                    // i counts items from 1. It drives the cap for free or expired copies, the
                    // progress value and the item number in the label.
                    int i = 1;
                    // Any session still logged on is logged off first, so the Logon below always
                    // starts a fresh session with the profile chosen for this run.
                    if (MainFormCustom.m_NS != null)
                    {
                        if (MainFormCustom.m_NS.LoggedOn)
                        {
                            MainFormCustom.m_NS.Logoff();
                        }
                    }

                    // Logs on with m_ChoosedProfile; the other optional COM parameters are passed
                    // as Type.Missing so their defaults apply.
                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    // The store is looked up by m_ViewStoreID, and each selected row's Tag holds
                    // an entry ID within that store.
                    RDOStore rdoSource = MainFormCustom.m_NS.GetStoreFromID(MainFormCustom.m_ViewStoreID, Type.Missing);

                    // Rows are walked in the order of m_DGV_Selected, one Redemption lookup per
                    // row.
                    foreach (DataGridViewRow message in MainFormCustom.m_DGV_Selected)
                    {
                        // For free or expired copies the cap is tested before the row is read, so
                        // the row at i = 26 is never opened and at most 25 rows are handled.
                        // Failed rows count toward the 25 because i grows after the catch as well.
                        if ((CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) && i > 25) { break; }

                        try
                        {
                            // The row's Tag is cast to string and used as the entry ID. The lookup
                            // happens before the cancel test, so a cancel set during the previous
                            // item still costs one lookup before the loop stops.
                            RDOMail mail = rdoSource.GetMessageFromID((string)message.Tag, Type.Missing);

                            // The cancel test sits inside the try, after the lookup and before any
                            // progress update, so a cancelled item is neither shown nor processed.
                            if (m_bool) { break; }

                            // Value is set to i before the work, so the bar shows the item being
                            // read, not the number already finished.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                            // The text reads like "Extracting item No.- 3 of 40". The total is the
                            // full selection count, so a capped run of a large selection still
                            // shows the full total.
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                            // GetEmailAndAddEX receives the RDOMail directly; the Aspose branches
                            // below do the address work inline on a MapiMessage.
                            GetEmailAndAddEX(mail);
                        }
                        catch (Exception e)
                        {
                            // The caught exception is kept in MEEE, which the log line and the
                            // message box lambda below both read.
                            Exception MEEE = e;

                            // The log entry is the current time, three underscores, the message, a
                            // newline, the stack trace and a line of underscores with blank lines
                            // after it. Every catch in this method writes this same layout.
                            WriteLog(DateTime.Now.ToString() + "___" + MEEE.Message + "\n" + MEEE.StackTrace + "\n______________________________________\n\n\n");

                            // objTop.Invoke waits until the delegate returns, and MessageBox.Show
                            // waits for the user, so the loop does not move on until the box is
                            // closed. A run with ten failing rows asks for ten clicks.
                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, MEEE.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));

                        }

                        // i grows after the try and catch, so a failed row still uses up one place
                        // under the cap and one step on the bar.
                        i++;
                    }

                    // The session is logged off after the loop, whether the loop ran to the end,
                    // reached the cap or was cancelled.
                    if (MainFormCustom.m_NS != null)
                    {
                        if (MainFormCustom.m_NS.LoggedOn)
                        {
                            MainFormCustom.m_NS.Logoff();
                        }
                    }
                }
                else if (MainFormCustom.m_ViewType == "OLM")
                {
                    #region OLM

                    {
                        // The OLM loop keeps its own counter from 1, with a cap of 10 items for
                        // free or expired copies.
                        int i = 1;
                        // The OLM file in m_ViewFile is opened once into the m_OLM field and stays
                        // open for the whole loop; it is disposed and cleared after the last row.
                        m_OLM = OlmStorage.FromFile(MainFormCustom.m_ViewFile);

                        // Each row's Tag holds an OlmMessageInfo, which is cast back below and
                        // used to pull the full message out of the open file.
                        foreach (DataGridViewRow olkmessage in MainFormCustom.m_DGV_Selected)
                        {
                            // With the cap at 10, the row at i = 11 ends the loop before anything
                            // is read from it.
                            if ((CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) && i > 10) { break; }

                            try
                            {
                                // Here the cancel test comes first inside the try, so a cancelled
                                // run stops before any progress update or read for the next row.
                                if (m_bool) { break; }

                                // Value is set to i before the message is read, as in the Outlook
                                // loop.
                                progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                                // ExtractMapiMessage turns the OLM entry into a MapiMessage, so
                                // the message-class dispatch below can work on it in the same way
                                // as the PST, MBOX, EML and MSG branches do.
                                Aspose.Email.Mapi.MapiMessage Am_newMsg = m_OLM.ExtractMapiMessage((Aspose.Email.Storage.Olm.OlmMessageInfo)olkmessage.Tag);

                                // strMC selects the branch. All branches after mail and post
                                // compare exactly and with case, so "IPM.Contact" matches but
                                // "IPM.Contact.Custom" or "ipm.contact" does not. A class that
                                // matches no branch, such as "IPM.StickyNote", adds nothing and
                                // raises no error.
                                string strMC = Am_newMsg.MessageClass;
                                // Mail and posts are matched by prefix in any case, so a derived
                                // class such as "IPM.Note.SMIME" is read as mail too.
                                if (strMC.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase) || strMC.StartsWith("IPM.Post", StringComparison.OrdinalIgnoreCase))
                                {
                                    #region Email

                                    // systemMessage is a second name for Am_newMsg; every read in
                                    // the mail section uses it.
                                    Aspose.Email.Mapi.MapiMessage systemMessage = Am_newMsg;

                                    // Each category runs only when its own flag is set. With only
                                    // m_BoolFrom on, none of the recipient-table loops run and
                                    // only the sender properties are read.
                                    if (m_BoolBCC)
                                    {
                                        #region BCC

                                        // BCC addresses come from two places: the recipient rows
                                        // typed MAPI_BCC, and the BCC display string read after
                                        // this loop.
                                        if (systemMessage.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                            {
                                                // Each row is tested for its type. A message with To
                                                // A, CC B and BCC C gives only C here; A and B are
                                                // left to their own sections.
                                                if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                {
                                                    string strBCC = recipient.EmailAddress;
                                                    // A BCC row whose EmailAddress is null is skipped
                                                    // rather than passed on.
                                                    if (strBCC != null)
                                                    {
                                                        add_address_to_list(strBCC, "BCC");
                                                    }
                                                }
                                            }
                                        }

                                        // The display string is read even when the loop above
                                        // already added addresses, so one BCC recipient can reach
                                        // add_address_to_list twice: once from its row and once
                                        // within the display text.
                                        Aspose.Email.Mapi.MapiProperty propBCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_BCC_W];
                                        if (propBCC != null)
                                        {
                                            // The property holds UTF-16 text, so its bytes are
                                            // decoded as Unicode and any NUL, such as the
                                            // terminating one, is removed. Display strings can
                                            // hold several names, and they are passed on as one
                                            // string.
                                            string strBCC = System.Text.Encoding.Unicode.GetString(propBCC.Data, 0, propBCC.Data.Length).Replace("\0", "");
                                            // The whole decoded display text goes in as one value
                                            // with the "BCC" label, the same label as the
                                            // recipient rows.
                                            add_address_to_list(strBCC, "BCC");
                                        }

                                        #endregion
                                    }

                                    // CC follows the same two-step pattern as BCC: first the
                                    // MAPI_CC rows, then PR_DISPLAY_CC_W.
                                    if (m_BoolCC)
                                    {
                                        #region CC

                                        if (systemMessage.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                            {
                                                // Only MAPI_CC rows pass this test; To and BCC rows
                                                // on the same message are handled by their own
                                                // flags.
                                                if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_CC))
                                                {
                                                    string strCC = recipient.EmailAddress;
                                                    // A CC row with a null address is skipped.
                                                    if (strCC != null)
                                                    {
                                                        add_address_to_list(strCC, "CC");
                                                    }
                                                }
                                            }
                                        }

                                        // When the lookup gives null, the message carries no CC
                                        // display string and nothing more is added.
                                        Aspose.Email.Mapi.MapiProperty propCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_CC_W];
                                        if (propCC != null)
                                        {
                                            // Worked decode: the bytes 61 00 40 00 62 00 00 00
                                            // read as UTF-16 give "a@b" followed by one NUL, and
                                            // the Replace leaves "a@b".
                                            string strCC = System.Text.Encoding.Unicode.GetString(propCC.Data, 0, propCC.Data.Length).Replace("\0", "");
                                            add_address_to_list(strCC, "CC");
                                        }
                                        #endregion
                                    }

                                    // The To section reads four sources, all labelled "To": the
                                    // MAPI_TO rows, the To display string, the
                                    // received-representing address and the received-by address.
                                    if (m_BoolTo)
                                    {
                                        #region TO

                                        if (systemMessage.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                            {
                                                // Only rows typed MAPI_TO are taken, so on a message
                                                // with no To rows this loop adds nothing.
                                                if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                                {
                                                    string strTo = recipient.EmailAddress;
                                                    if (strTo != null)
                                                    {
                                                        add_address_to_list(strTo, "To");
                                                    }
                                                }
                                            }
                                        }

                                        // The To display string is added as one value, as for BCC
                                        // and CC.
                                        Aspose.Email.Mapi.MapiProperty propTO = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_TO_W];
                                        if (propTO != null)
                                        {
                                            string strTo = System.Text.Encoding.Unicode.GetString(propTO.Data, 0, propTO.Data.Length).Replace("\0", "");
                                            add_address_to_list(strTo, "To");
                                        }
                                        // Unlike its neighbours, this tag has no _W suffix, so its
                                        // 8-bit text is decoded with the ANSI code page.
                                        Aspose.Email.Mapi.MapiProperty propRcvdRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                                        if (propRcvdRepEmail != null)
                                        {
                                            string strRcvdRepEmail = System.Text.Encoding.Default.GetString(propRcvdRepEmail.Data, 0, propRcvdRepEmail.Data.Length).Replace("\0", "");
                                            // The representing address is filed under "To" with
                                            // the real recipients, so nothing later tells the two
                                            // apart.
                                            add_address_to_list(strRcvdRepEmail, "To");
                                        }
                                        // PR_RECEIVED_BY_EMAIL_ADDRESS_W holds the address of the
                                        // mailbox that received the message, so a received message
                                        // with no To rows can still give one "To" entry when this
                                        // property is set.
                                        Aspose.Email.Mapi.MapiProperty propRecEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                        if (propRecEmail != null)
                                        {
                                            // The received-by address is read as UTF-16, like the
                                            // other _W properties.
                                            string strRecEmail = System.Text.Encoding.Unicode.GetString(propRecEmail.Data, 0, propRecEmail.Data.Length).Replace("\0", "");
                                            add_address_to_list(strRecEmail, "To");
                                        }
                                        #endregion
                                    }

                                    // The From section reads no recipient rows. It takes up to
                                    // three sender properties, each labelled "From".
                                    if (m_BoolFrom)
                                    {
                                        #region FROM

                                        // PR_SENDER_EMAIL_ADDRESS_W gives the sender address in
                                        // whatever address type the message stored.
                                        Aspose.Email.Mapi.MapiProperty propSendEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                        if (propSendEmail != null)
                                        {
                                            string strSendEmail = System.Text.Encoding.Unicode.GetString(propSendEmail.Data, 0, propSendEmail.Data.Length).Replace("\0", "");
                                            add_address_to_list(strSendEmail, "From");
                                        }
                                        // The sent-representing address is the mailbox the message
                                        // was sent on behalf of. When it is the same mailbox as
                                        // the sender, both reads succeed and one address reaches
                                        // add_address_to_list twice.
                                        Aspose.Email.Mapi.MapiProperty propSendRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                        if (propSendRepEmail != null)
                                        {
                                            string strSendRepEmail = System.Text.Encoding.Unicode.GetString(propSendRepEmail.Data, 0, propSendRepEmail.Data.Length).Replace("\0", "");
                                            add_address_to_list(strSendRepEmail, "From");
                                        }
                                        // The SMTP form of the representing address is read as
                                        // well, so a message whose other sender properties hold a
                                        // non-SMTP address type can still give an SMTP address
                                        // here.
                                        Aspose.Email.Mapi.MapiProperty propSendRepSmtp = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                        if (propSendRepSmtp != null)
                                        {
                                            string strSendRepSmtp = System.Text.Encoding.Unicode.GetString(propSendRepSmtp.Data, 0, propSendRepSmtp.Data.Length).Replace("\0", "");
                                            add_address_to_list(strSendRepSmtp, "From");
                                        }
                                        #endregion
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.Contact")) //Contact
                                {
                                    #region
                                    // Contact cards and distribution lists are both controlled by
                                    // m_BoolContact.
                                    if (m_BoolContact)
                                    {
                                        // The cast sits outside the inner try blocks, so if
                                        // ToMapiMessageItem returns some other type, the
                                        // InvalidCastException goes to the per-item catch and
                                        // shows a message box.
                                        Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)Am_newMsg.ToMapiMessageItem();
                                        // Email1, Email2 and Email3 each get their own try, so a
                                        // contact with only Email1 set still yields it even if
                                        // reading an empty slot throws.
                                        try
                                        {
                                            string strEmail = contact.ElectronicAddresses.Email1.EmailAddress;
                                            if (strEmail != null)
                                            {
                                                add_address_to_list(strEmail, "Contact");
                                            }

                                        }
                                        catch (Exception exc)
                                        {
                                            // Errors in a slot are only logged; no box is shown,
                                            // and the next slot is still read.
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            // The second address slot is read in the same way,
                                            // under the same "Contact" label.
                                            string strEmail = contact.ElectronicAddresses.Email2.EmailAddress;
                                            if (strEmail != null)
                                            {
                                                add_address_to_list(strEmail, "Contact");
                                            }

                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            // The third slot is the last; a contact with more
                                            // addresses than these three gives only these three
                                            // here.
                                            string strEmail = contact.ElectronicAddresses.Email3.EmailAddress;
                                            if (strEmail != null)
                                            {
                                                add_address_to_list(strEmail, "Contact");
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.DistList")) //Contact List
                                {
                                    #region
                                    if (m_BoolContact)
                                    {
                                        // The distribution list is cast outside the try, so a cast
                                        // failure ends this item in the per-item catch.
                                        Aspose.Email.Mapi.MapiDistributionList contaclist = (Aspose.Email.Mapi.MapiDistributionList)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            // One try covers the whole member list, so a failure
                                            // on the fifth member keeps the four already added and
                                            // skips the rest of that list.
                                            if (contaclist.Members.Count > 0)
                                            {
                                                foreach (Aspose.Email.Mapi.MapiDistributionListMember member in contaclist.Members)
                                                {
                                                    if (member.EmailAddress != null)
                                                    {
                                                        // Members get the "Contact" label, the same as
                                                        // contact-card addresses.
                                                        add_address_to_list(member.EmailAddress, "Contact");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.Task")) //Assigned Tasks
                                {
                                    #region
                                    // Tasks are read only when m_BoolTask is set.
                                    if (m_BoolTask)
                                    {
                                        // As with contacts, the cast is outside the inner tries,
                                        // so a wrong item type ends in the per-item catch.
                                        Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            // task.Users.Attendees and task.Recipients are read in
                                            // separate tries, so one failing does not stop the
                                            // other, and an address present in both lists is
                                            // passed twice.
                                            foreach (Aspose.Email.Mapi.MapiRecipient user in task.Users.Attendees)
                                            {
                                                if (user.EmailAddress != null)
                                                {
                                                    add_address_to_list(user.EmailAddress, "Task");
                                                }
                                            }

                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            // The task's own recipient table is the second source,
                                            // also labelled "Task".
                                            foreach (Aspose.Email.Mapi.MapiRecipient user in task.Recipients)
                                            {
                                                if (user.EmailAddress != null)
                                                {
                                                    add_address_to_list(user.EmailAddress, "Task");
                                                }
                                            }

                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.Appointment")) //Calendar
                                {
                                    #region
                                    // Calendar items are read only when m_BoolCalendar is set,
                                    // from three sources in three separate tries.
                                    if (m_BoolCalendar)
                                    {
                                        Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            // When Organizer is null, reading its address throws.
                                            // The error is logged and the recipient lists below
                                            // are still read.
                                            string strOrganizer = calendar.Organizer.EmailAddress;
                                            if (strOrganizer != null)
                                            {
                                                add_address_to_list(strOrganizer, "Calendar");
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            // The appointment's recipient table is read next; each
                                            // non-null address is labelled "Calendar".
                                            foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Recipients)
                                            {
                                                if (user.EmailAddress != null)
                                                {
                                                    add_address_to_list(user.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            // Attendees.AppointmentRecipients is the third list. A
                                            // person found both here and in Recipients is passed
                                            // twice.
                                            foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Attendees.AppointmentRecipients)
                                            {
                                                if (user.EmailAddress != null)
                                                {
                                                    add_address_to_list(user.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.Activity")) //Journal
                                {
                                    #region
                                    if (m_BoolJournal)
                                    {
                                        // For journal items, the recipients typed as To are
                                        // taken: they are the entry's contacts. Other recipient
                                        // types on a journal entry are ignored.
                                        Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            // The Count test only wraps the loop; a journal with
                                            // no recipients adds nothing either way.
                                            if (journal.Recipients.Count > 0)
                                            {
                                                foreach (Aspose.Email.Mapi.MapiRecipient recipient in journal.Recipients)
                                                {
                                                    // Only MAPI_TO rows are taken from the journal, as
                                                    // the note above the cast states.
                                                    if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                                    {
                                                        string strJournal = recipient.EmailAddress;
                                                        if (strJournal != null)
                                                        {
                                                            add_address_to_list(strJournal, "Journal");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                            }
                            catch (Exception exc)
                            {
                                // Per-item catch for OLM: anything the inner handlers did not
                                // catch, such as a failed extract or cast, is logged and shown,
                                // and the loop goes on with the next row.
                                Exception MEEE = exc;

                                WriteLog(DateTime.Now.ToString() + "___" + MEEE.Message + "\n" + MEEE.StackTrace + "\n______________________________________\n\n\n");

                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, MEEE.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                            }

                            // i grows whether or not the item succeeded, so the cap of 10 counts
                            // failed rows too.
                            i++;
                        }
                        // Disposing releases the OLM file after the loop; setting the field to
                        // null leaves no disposed storage in m_OLM.
                        m_OLM.Dispose();
                        m_OLM = null;
                    }
                    #endregion

                }
                else if (MainFormCustom.m_ViewType == "MBOX File")
                {
                    #region MBOX File

                    try
                    {
                        Aspose.Email.Storage.Mbox.MboxLoadOptions lo = new Aspose.Email.Storage.Mbox.MboxLoadOptions();
                        lo.LeaveOpen = false;
                        lo.PreferredTextEncoding = System.Text.Encoding.Unicode;

                        // The reader sits in a using block, so it is disposed when the branch
                        // leaves it, including through an exception caught below.
                        using (Aspose.Email.Storage.Mbox.MboxStorageReader SR = Aspose.Email.Storage.Mbox.MboxStorageReader.CreateReader(MainFormCustom.m_ViewFile, false))
                        {
                            // A mailbox with no items skips the loop entirely, and the run then
                            // ends as "Extraction Completed." with nothing added.
                            if (SR.GetTotalItemsCount() > 0)
                            {
                                // All messages are read into a list up front so that each row can
                                // reach its message by position; the whole mailbox is held in
                                // memory while the loop runs.
                                var messages = SR.EnumerateMessages().ToList();

                                // The MBOX counter starts at 1 and is capped at 10 for free or
                                // expired copies, so the row at i = 11 ends the loop.
                                int i = 1;
                                // The cancel flag is checked before each item, as in the OLM
                                // and OST/PST loops.
                                foreach (DataGridViewRow mail in MainFormCustom.m_DGV_Selected)
                                {
                                    if ((CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) && i > 10) break;

                                    // This cancel test sits before the try, so it is checked even
                                    // for a row whose read would fail.
                                    if (m_bool) { break; }

                                    try
                                    {
                                        // Progress shows the item being read, as in the other
                                        // loops.
                                        progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                        label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                                        // The row's Tag is an int index into the list in file
                                        // order: Tag 0 is the first message and Tag 4 the fifth.
                                        // An index past the end throws, which the per-item catch
                                        // handles. FromMailMessage turns the MailMessage into a
                                        // MapiMessage so that the dispatch below matches the other
                                        // branches.
                                        Aspose.Email.Mapi.MapiMessage Am_newMsg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messages[(int)mail.Tag]);
                                        string strMC = Am_newMsg.MessageClass;
                                        // The same prefix test as in the OLM branch picks mail and
                                        // posts; the converted message's class decides the branch.
                                        if (strMC.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase) || strMC.StartsWith("IPM.Post", StringComparison.OrdinalIgnoreCase))
                                        {
                                            #region Email

                                            // systemMessage again names the converted message for
                                            // the mail section.
                                            Aspose.Email.Mapi.MapiMessage systemMessage = Am_newMsg;

                                            if (m_BoolBCC)
                                            {
                                                #region BCC

                                                // The recipient table read here is the one
                                                // FromMailMessage built for the converted message.
                                                if (systemMessage.Recipients.Count > 0)
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                                    {
                                                        // Only rows typed MAPI_BCC are added in this step.
                                                        if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                        {
                                                            string strBCC = recipient.EmailAddress;
                                                            if (strBCC != null)
                                                            {
                                                                add_address_to_list(strBCC, "BCC");
                                                            }
                                                        }
                                                    }
                                                }

                                                // If the converted message has no BCC display
                                                // property, the lookup gives null and only the rows
                                                // above count.
                                                Aspose.Email.Mapi.MapiProperty propBCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_BCC_W];
                                                if (propBCC != null)
                                                {
                                                    string strBCC = System.Text.Encoding.Unicode.GetString(propBCC.Data, 0, propBCC.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strBCC, "BCC");
                                                }

                                                #endregion
                                            }

                                            if (m_BoolCC)
                                            {
                                                #region CC

                                                // CC rows from the converted message are taken
                                                // first, then the CC display string.
                                                if (systemMessage.Recipients.Count > 0)
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                                    {
                                                        if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_CC))
                                                        {
                                                            string strCC = recipient.EmailAddress;
                                                            if (strCC != null)
                                                            {
                                                                add_address_to_list(strCC, "CC");
                                                            }
                                                        }
                                                    }
                                                }

                                                // The CC display text is decoded as UTF-16 and added
                                                // as one value.
                                                Aspose.Email.Mapi.MapiProperty propCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_CC_W];
                                                if (propCC != null)
                                                {
                                                    string strCC = System.Text.Encoding.Unicode.GetString(propCC.Data, 0, propCC.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strCC, "CC");
                                                }
                                                #endregion
                                            }

                                            if (m_BoolTo)
                                            {
                                                #region TO

                                                // The four "To" sources are read in the same order
                                                // as in the OLM branch.
                                                if (systemMessage.Recipients.Count > 0)
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                                    {
                                                        if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                                        {
                                                            string strTo = recipient.EmailAddress;
                                                            if (strTo != null)
                                                            {
                                                                add_address_to_list(strTo, "To");
                                                            }
                                                        }
                                                    }
                                                }

                                                Aspose.Email.Mapi.MapiProperty propTO = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_TO_W];
                                                if (propTO != null)
                                                {
                                                    string strTo = System.Text.Encoding.Unicode.GetString(propTO.Data, 0, propTO.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strTo, "To");
                                                }
                                                // The received-representing property has no _W
                                                // suffix here either, so it is decoded with
                                                // Encoding.Default.
                                                Aspose.Email.Mapi.MapiProperty propRcvdRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                                                if (propRcvdRepEmail != null)
                                                {
                                                    string strRcvdRepEmail = System.Text.Encoding.Default.GetString(propRcvdRepEmail.Data, 0, propRcvdRepEmail.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strRcvdRepEmail, "To");
                                                }
                                                // The received-by address adds one more "To" entry
                                                // when the converted message carries it.
                                                Aspose.Email.Mapi.MapiProperty propRecEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                                if (propRecEmail != null)
                                                {
                                                    string strRecEmail = System.Text.Encoding.Unicode.GetString(propRecEmail.Data, 0, propRecEmail.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strRecEmail, "To");
                                                }
                                                #endregion
                                            }

                                            if (m_BoolFrom)
                                            {
                                                #region FROM

                                                // The sender properties of the converted message are
                                                // read in the same order as for OLM: sender,
                                                // sent-representing, then its SMTP form.
                                                Aspose.Email.Mapi.MapiProperty propSendEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                                if (propSendEmail != null)
                                                {
                                                    string strSendEmail = System.Text.Encoding.Unicode.GetString(propSendEmail.Data, 0, propSendEmail.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strSendEmail, "From");
                                                }
                                                Aspose.Email.Mapi.MapiProperty propSendRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                                if (propSendRepEmail != null)
                                                {
                                                    string strSendRepEmail = System.Text.Encoding.Unicode.GetString(propSendRepEmail.Data, 0, propSendRepEmail.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strSendRepEmail, "From");
                                                }
                                                Aspose.Email.Mapi.MapiProperty propSendRepSmtp = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                                if (propSendRepSmtp != null)
                                                {
                                                    string strSendRepSmtp = System.Text.Encoding.Unicode.GetString(propSendRepSmtp.Data, 0, propSendRepSmtp.Data.Length).Replace("\0", "");
                                                    add_address_to_list(strSendRepSmtp, "From");
                                                }
                                                #endregion
                                            }
                                            #endregion
                                        }
                                        else if (strMC.Equals("IPM.Contact")) //Contact
                                        {
                                            #region
                                            if (m_BoolContact)
                                            {
                                                // A contact in an MBOX file is handled like an OLM
                                                // contact: cast outside the tries, then one try per
                                                // address slot.
                                                Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)Am_newMsg.ToMapiMessageItem();
                                                try
                                                {
                                                    string strEmail = contact.ElectronicAddresses.Email1.EmailAddress;
                                                    if (strEmail != null)
                                                    {
                                                        add_address_to_list(strEmail, "Contact");
                                                    }

                                                }
                                                catch (Exception exc)
                                                {
                                                    // A slot failure is only logged, and the next slot
                                                    // is still tried.
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                                try
                                                {
                                                    string strEmail = contact.ElectronicAddresses.Email2.EmailAddress;
                                                    if (strEmail != null)
                                                    {
                                                        add_address_to_list(strEmail, "Contact");
                                                    }

                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                                try
                                                {
                                                    string strEmail = contact.ElectronicAddresses.Email3.EmailAddress;
                                                    if (strEmail != null)
                                                    {
                                                        add_address_to_list(strEmail, "Contact");
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                            }
                                            #endregion
                                        }
                                        else if (strMC.Equals("IPM.DistList")) //Contact List
                                        {
                                            #region
                                            if (m_BoolContact)
                                            {
                                                // Distribution list members from the mailbox are
                                                // labelled "Contact", with one try for the whole
                                                // list.
                                                Aspose.Email.Mapi.MapiDistributionList contaclist = (Aspose.Email.Mapi.MapiDistributionList)Am_newMsg.ToMapiMessageItem();
                                                try
                                                {
                                                    if (contaclist.Members.Count > 0)
                                                    {
                                                        foreach (Aspose.Email.Mapi.MapiDistributionListMember member in contaclist.Members)
                                                        {
                                                            if (member.EmailAddress != null)
                                                            {
                                                                add_address_to_list(member.EmailAddress, "Contact");
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                            }
                                            #endregion
                                        }
                                        else if (strMC.Equals("IPM.Task")) //Assigned Tasks
                                        {
                                            #region
                                            if (m_BoolTask)
                                            {
                                                // Task attendees and recipients are read in two
                                                // separate tries, both labelled "Task".
                                                Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)Am_newMsg.ToMapiMessageItem();
                                                try
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiRecipient user in task.Users.Attendees)
                                                    {
                                                        if (user.EmailAddress != null)
                                                        {
                                                            add_address_to_list(user.EmailAddress, "Task");
                                                        }
                                                    }

                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                                try
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiRecipient user in task.Recipients)
                                                    {
                                                        if (user.EmailAddress != null)
                                                        {
                                                            add_address_to_list(user.EmailAddress, "Task");
                                                        }
                                                    }

                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                            }
                                            #endregion
                                        }
                                        else if (strMC.Equals("IPM.Appointment")) //Calendar
                                        {
                                            #region
                                            if (m_BoolCalendar)
                                            {
                                                // Organizer, recipients and appointment recipients
                                                // are each read in their own try, so one failure
                                                // does not stop the others.
                                                Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)Am_newMsg.ToMapiMessageItem();
                                                try
                                                {
                                                    string strOrganizer = calendar.Organizer.EmailAddress;
                                                    if (strOrganizer != null)
                                                    {
                                                        add_address_to_list(strOrganizer, "Calendar");
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                                try
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Recipients)
                                                    {
                                                        if (user.EmailAddress != null)
                                                        {
                                                            add_address_to_list(user.EmailAddress, "Calendar");
                                                        }
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                                try
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Attendees.AppointmentRecipients)
                                                    {
                                                        if (user.EmailAddress != null)
                                                        {
                                                            add_address_to_list(user.EmailAddress, "Calendar");
                                                        }
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                            }
                                            #endregion
                                        }
                                        else if (strMC.Equals("IPM.Activity")) //Journal
                                        {
                                            #region
                                            if (m_BoolJournal)
                                            {
                                                // Journal entries give only their MAPI_TO rows,
                                                // labelled "Journal".
                                                Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)Am_newMsg.ToMapiMessageItem();
                                                try
                                                {
                                                    if (journal.Recipients.Count > 0)
                                                    {
                                                        foreach (Aspose.Email.Mapi.MapiRecipient recipient in journal.Recipients)
                                                        {
                                                            if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                                            {
                                                                string strJournal = recipient.EmailAddress;
                                                                if (strJournal != null)
                                                                {
                                                                    add_address_to_list(strJournal, "Journal");
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                                    string strMessage = exc.Message;
                                                }
                                            }
                                            #endregion
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // An item that fails is logged and shown, and the loop
                                        // goes on with the next one.
                                        Exception MEEE = exc;

                                        // The per-item log entry keeps the usual timestamp,
                                        // message and stack trace layout.
                                        WriteLog(DateTime.Now.ToString() + "___" + MEEE.Message + "\n" + MEEE.StackTrace + "\n______________________________________\n\n\n");

                                        // The box is shown through objTop.Invoke, so the loop
                                        // waits for the user before the next row.
                                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, MEEE.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                    }
                                    // i grows after the catch, so failed rows count toward the cap
                                    // of 10.
                                    i++;
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure to open or read the mailbox ends the MBOX branch here. It is
                        // logged and shown with TopMostMessageBox, and the run then goes on to the
                        // closing block, which reports the run as completed.
                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                        TopMostMessageBox.Show(exc.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    #endregion
                }
                else if (MainFormCustom.m_ViewType == "EML Folder" || MainFormCustom.m_ViewType == "EML File" ||
                    MainFormCustom.m_ViewType == "EMLX Folder" || MainFormCustom.m_ViewType == "EMLX File")
                {
                    #region EML

                    // uploaded totals the byte sizes of the files visited, for licensed copies
                    // only; it is written to the registry after the loop.
                    long uploaded = 0;
                    // The counter starts at 1 and serves the cap, the progress value and the
                    // label.
                    int i = 1;
                    // The cancel flag is checked before each file. A file that fails to load is
                    // logged and shown, and the loop goes on with the next one.
                    foreach (DataGridViewRow mail in MainFormCustom.m_DGV_Selected)
                    {
                        // A free or expired copy stops after 25 files here: the pass with i = 26
                        // breaks. The other sources stop after 25 or 10.
                        if ((CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) && i > 25) break;

                        // Cancel is tested before the file size is counted, so a file reached
                        // after a cancel is not added to uploaded.
                        if (m_bool) { break; }

                        if (!(CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true))
                        {
                            // Each row's Tag is a file path. The size is taken before the try, so
                            // a file that then fails to parse still counts. Example: files of
                            // 1,200 and 3,400 bytes give uploaded = 4,600. A missing file makes
                            // Length throw outside the per-item try, which ends the whole run in
                            // the outer catch before the size is stored.
                            FileInfo theFile = new FileInfo((string)mail.Tag);
                            uploaded += (int)theFile.Length;
                        }

                        try
                        {
                            // Progress is set before the file is loaded, as in the other loops.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                            // .emlx rows are loaded with the EMLX options, .eml rows with TNEF
                            // attachments preserved, so the MapiMessage keeps the form the file
                            // stored.
                            Aspose.Email.Mapi.MapiMessage Am_newMsg;
                            // The loader is chosen by the view type for the whole run, not by each
                            // file's extension.
                            if (MainFormCustom.m_ViewType == "EMLX Folder" || MainFormCustom.m_ViewType == "EMLX File")
                            {
                                Aspose.Email.EmlxLoadOptions eloEMLX = new Aspose.Email.EmlxLoadOptions();
                                eloEMLX.PreserveEmbeddedMessageFormat = true;
                                // PreserveEmbeddedMessageFormat is set on the EMLX options before
                                // the file at the row's path is loaded.
                                Am_newMsg = Aspose.Email.Mapi.MapiMessage.Load((string)mail.Tag, eloEMLX);
                            }
                            else
                            {
                                Aspose.Email.EmlLoadOptions eloEML = new Aspose.Email.EmlLoadOptions();
                                eloEML.PreserveTnefAttachments = true;
                                // .eml files are loaded with PreserveTnefAttachments on, then go
                                // through the same message-class dispatch.
                                Am_newMsg = Aspose.Email.Mapi.MapiMessage.Load((string)mail.Tag, eloEML);
                            }

                            // The message class of the loaded file picks the branch; a file that
                            // parses as a plain mail normally falls into the mail section.
                            string strMC = Am_newMsg.MessageClass;
                            if (strMC.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase) || strMC.StartsWith("IPM.Post", StringComparison.OrdinalIgnoreCase))
                            {
                                #region Email

                                // systemMessage names the loaded file's message for the mail
                                // section.
                                Aspose.Email.Mapi.MapiMessage systemMessage = Am_newMsg;

                                if (m_BoolBCC)
                                {
                                    #region BCC

                                    // BCC rows from the loaded file come first, then its BCC
                                    // display string.
                                    if (systemMessage.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                        {
                                            if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                            {
                                                string strBCC = recipient.EmailAddress;
                                                if (strBCC != null)
                                                {
                                                    add_address_to_list(strBCC, "BCC");
                                                }
                                            }
                                        }
                                    }

                                    // Files whose BCC display property is missing skip this second
                                    // BCC step.
                                    Aspose.Email.Mapi.MapiProperty propBCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_BCC_W];
                                    if (propBCC != null)
                                    {
                                        string strBCC = System.Text.Encoding.Unicode.GetString(propBCC.Data, 0, propBCC.Data.Length).Replace("\0", "");
                                        add_address_to_list(strBCC, "BCC");
                                    }

                                    #endregion
                                }

                                if (m_BoolCC)
                                {
                                    #region CC

                                    // CC rows and the CC display string are read in the same two
                                    // steps.
                                    if (systemMessage.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                        {
                                            if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_CC))
                                            {
                                                string strCC = recipient.EmailAddress;
                                                if (strCC != null)
                                                {
                                                    add_address_to_list(strCC, "CC");
                                                }
                                            }
                                        }
                                    }

                                    // The CC display string is added as one value, even if it
                                    // lists several names.
                                    Aspose.Email.Mapi.MapiProperty propCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_CC_W];
                                    if (propCC != null)
                                    {
                                        string strCC = System.Text.Encoding.Unicode.GetString(propCC.Data, 0, propCC.Data.Length).Replace("\0", "");
                                        add_address_to_list(strCC, "CC");
                                    }
                                    #endregion
                                }

                                if (m_BoolTo)
                                {
                                    #region TO

                                    // MAPI_TO rows are the first of the four "To" sources for a
                                    // file.
                                    if (systemMessage.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                        {
                                            if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                            {
                                                string strTo = recipient.EmailAddress;
                                                if (strTo != null)
                                                {
                                                    add_address_to_list(strTo, "To");
                                                }
                                            }
                                        }
                                    }

                                    // The To display string of the file is added as one value.
                                    Aspose.Email.Mapi.MapiProperty propTO = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_TO_W];
                                    if (propTO != null)
                                    {
                                        string strTo = System.Text.Encoding.Unicode.GetString(propTO.Data, 0, propTO.Data.Length).Replace("\0", "");
                                        add_address_to_list(strTo, "To");
                                    }
                                    // The received-representing address uses Encoding.Default,
                                    // like in the other branches.
                                    Aspose.Email.Mapi.MapiProperty propRcvdRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                                    if (propRcvdRepEmail != null)
                                    {
                                        string strRcvdRepEmail = System.Text.Encoding.Default.GetString(propRcvdRepEmail.Data, 0, propRcvdRepEmail.Data.Length).Replace("\0", "");
                                        add_address_to_list(strRcvdRepEmail, "To");
                                    }
                                    // The received-by address is the last "To" source for the
                                    // file.
                                    Aspose.Email.Mapi.MapiProperty propRecEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                    if (propRecEmail != null)
                                    {
                                        string strRecEmail = System.Text.Encoding.Unicode.GetString(propRecEmail.Data, 0, propRecEmail.Data.Length).Replace("\0", "");
                                        add_address_to_list(strRecEmail, "To");
                                    }
                                    #endregion
                                }

                                if (m_BoolFrom)
                                {
                                    #region FROM

                                    // The file's sender address is the first "From" source.
                                    Aspose.Email.Mapi.MapiProperty propSendEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                    if (propSendEmail != null)
                                    {
                                        string strSendEmail = System.Text.Encoding.Unicode.GetString(propSendEmail.Data, 0, propSendEmail.Data.Length).Replace("\0", "");
                                        add_address_to_list(strSendEmail, "From");
                                    }
                                    // The sent-representing address can repeat the sender's
                                    // address, in which case the same address is passed twice.
                                    Aspose.Email.Mapi.MapiProperty propSendRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                    if (propSendRepEmail != null)
                                    {
                                        string strSendRepEmail = System.Text.Encoding.Unicode.GetString(propSendRepEmail.Data, 0, propSendRepEmail.Data.Length).Replace("\0", "");
                                        add_address_to_list(strSendRepEmail, "From");
                                    }
                                    // The SMTP form of the representing address is the third
                                    // "From" source.
                                    Aspose.Email.Mapi.MapiProperty propSendRepSmtp = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                    if (propSendRepSmtp != null)
                                    {
                                        string strSendRepSmtp = System.Text.Encoding.Unicode.GetString(propSendRepSmtp.Data, 0, propSendRepSmtp.Data.Length).Replace("\0", "");
                                        add_address_to_list(strSendRepSmtp, "From");
                                    }
                                    #endregion
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.Contact")) //Contact
                            {
                                #region
                                if (m_BoolContact)
                                {
                                    // A contact saved as an EML file is cast and read through the
                                    // three address slots, each in its own try.
                                    Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        string strEmail = contact.ElectronicAddresses.Email1.EmailAddress;
                                        if (strEmail != null)
                                        {
                                            add_address_to_list(strEmail, "Contact");
                                        }

                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        string strEmail = contact.ElectronicAddresses.Email2.EmailAddress;
                                        if (strEmail != null)
                                        {
                                            add_address_to_list(strEmail, "Contact");
                                        }

                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        string strEmail = contact.ElectronicAddresses.Email3.EmailAddress;
                                        if (strEmail != null)
                                        {
                                            add_address_to_list(strEmail, "Contact");
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.DistList")) //Contact List
                            {
                                #region
                                if (m_BoolContact)
                                {
                                    // A distribution list file gives its members under the
                                    // "Contact" label, with one try for all members.
                                    Aspose.Email.Mapi.MapiDistributionList contaclist = (Aspose.Email.Mapi.MapiDistributionList)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        if (contaclist.Members.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiDistributionListMember member in contaclist.Members)
                                            {
                                                if (member.EmailAddress != null)
                                                {
                                                    add_address_to_list(member.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.Task")) //Assigned Tasks
                            {
                                #region
                                if (m_BoolTask)
                                {
                                    // A task file yields its attendees and recipients in two
                                    // separate tries.
                                    Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient user in task.Users.Attendees)
                                        {
                                            if (user.EmailAddress != null)
                                            {
                                                add_address_to_list(user.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient user in task.Recipients)
                                        {
                                            if (user.EmailAddress != null)
                                            {
                                                add_address_to_list(user.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.Appointment")) //Calendar
                            {
                                #region
                                if (m_BoolCalendar)
                                {
                                    // An appointment file yields its organizer, recipients and
                                    // appointment recipients in three tries.
                                    Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        string strOrganizer = calendar.Organizer.EmailAddress;
                                        if (strOrganizer != null)
                                        {
                                            add_address_to_list(strOrganizer, "Calendar");
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Recipients)
                                        {
                                            if (user.EmailAddress != null)
                                            {
                                                add_address_to_list(user.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Attendees.AppointmentRecipients)
                                        {
                                            if (user.EmailAddress != null)
                                            {
                                                add_address_to_list(user.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.Activity")) //Journal
                            {
                                #region
                                if (m_BoolJournal)
                                {
                                    // A journal file yields only its MAPI_TO rows.
                                    Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        if (journal.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient recipient in journal.Recipients)
                                            {
                                                if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                                {
                                                    string strJournal = recipient.EmailAddress;
                                                    if (strJournal != null)
                                                    {
                                                        add_address_to_list(strJournal, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }

                        }
                        catch (Exception exc)
                        {
                            // Per-file catch: a file that fails to load or cast is logged and
                            // shown, and the loop goes on with the next file.
                            Exception MEEE = exc;

                            WriteLog(DateTime.Now.ToString() + "___" + MEEE.Message + "\n" + MEEE.StackTrace + "\n______________________________________\n\n\n");

                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, MEEE.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                        // i grows after every file, failed or not, so failed files count toward
                        // the cap of 25.
                        i++;
                    }

                    // After the loop, licensed copies add the counted bytes to m_UsedSize. Within
                    // this branch only the EML and EMLX names can match the test below; the MSG
                    // names in it matter in the MSG branch.
                    if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") ||
                            MainFormCustom.m_ViewType.Equals("EMLX Folder") ||
                            MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") ||
                            MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            // A run that counted nothing, because no rows were selected or the
                            // cancel came before the first file, leaves the registry alone.
                            if (uploaded > 0)
                            {
                                // The machine key is opened writable, with the WOW6432Node path
                                // tried when the first returns null, as in the v11 block.
                                RegistryKey kernel_global = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                if (kernel_global == null)
                                {
                                    kernel_global = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                }
                                RegistryKey kernel_local = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                // Example: m_UsedSize 10,000 plus uploaded 4,600 gives 14,600,
                                // which is then stored as the encrypted text of "14600".
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + uploaded;

                                string strEncyString = CForLaunchUp.m_UsedSize.ToString();
                                // The running total is encrypted once, with the same IV and key as
                                // the v11 value.
                                strEncyString = AesOperation.Encrypt(strEncyString, funToIV(), funToAESKEY());
                                // Both hives get the same v12 text, so the machine and user copies
                                // of the size total change together.
                                kernel_global.SetValue("v12", strEncyString);
                                kernel_local.SetValue("v12", strEncyString);
                            }
                        }
                    }

                    #endregion
                }
                else if (MainFormCustom.m_ViewType == "MSG Folder" || MainFormCustom.m_ViewType == "MSG File")
                {
                    #region MSG

                    // The MSG branch follows the same pattern as the EML branch: size counting for
                    // licensed copies, a 25-file cap for free and expired copies, a per-item try
                    // and a cancel check.
                    long uploaded = 0;

                    // The MSG counter starts at 1; it serves the cap of 25, the bar and the label.
                    int i = 1;

                    // Each row's Tag is the path of one .msg file.
                    foreach (DataGridViewRow mail in MainFormCustom.m_DGV_Selected)
                    {
                        if ((CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) && i > 25) break;

                        // Cancel is tested before the size is counted, so the file reached after a
                        // cancel adds no bytes.
                        if (m_bool) { break; }

                        if (!(CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true))
                        {
                            // The size is read before the try, so a file that fails to load still
                            // adds its bytes, and a missing file makes Length throw into the outer
                            // catch.
                            FileInfo theFile = new FileInfo((string)mail.Tag);
                            uploaded += (int)theFile.Length;
                        }

                        try
                        {
                            // Progress shows the file being loaded.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                            Aspose.Email.MsgLoadOptions loMsg = new Aspose.Email.MsgLoadOptions();
                            loMsg.PreserveTnefAttachments = true;
                            // The .msg file is loaded with PreserveTnefAttachments on before its
                            // class is read.
                            Aspose.Email.Mapi.MapiMessage Am_newMsg = Aspose.Email.Mapi.MapiMessage.Load((string)mail.Tag, loMsg);

                            string strMC = Am_newMsg.MessageClass;
                            // Mail and posts are matched by prefix here too; the other classes
                            // must match exactly.
                            if (strMC.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase) || strMC.StartsWith("IPM.Post", StringComparison.OrdinalIgnoreCase))
                            {
                                #region Email

                                // systemMessage names the loaded .msg message for the mail
                                // section.
                                Aspose.Email.Mapi.MapiMessage systemMessage = Am_newMsg;

                                if (m_BoolBCC)
                                {
                                    #region BCC

                                    // The .msg file's own recipient table is read first for BCC.
                                    if (systemMessage.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                        {
                                            if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                            {
                                                string strBCC = recipient.EmailAddress;
                                                if (strBCC != null)
                                                {
                                                    add_address_to_list(strBCC, "BCC");
                                                }
                                            }
                                        }
                                    }

                                    // The BCC display string adds a second BCC value when the
                                    // property is present.
                                    Aspose.Email.Mapi.MapiProperty propBCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_BCC_W];
                                    if (propBCC != null)
                                    {
                                        string strBCC = System.Text.Encoding.Unicode.GetString(propBCC.Data, 0, propBCC.Data.Length).Replace("\0", "");
                                        add_address_to_list(strBCC, "BCC");
                                    }

                                    #endregion
                                }

                                if (m_BoolCC)
                                {
                                    #region CC

                                    // CC rows first, then the CC display string.
                                    if (systemMessage.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                        {
                                            if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_CC))
                                            {
                                                string strCC = recipient.EmailAddress;
                                                if (strCC != null)
                                                {
                                                    add_address_to_list(strCC, "CC");
                                                }
                                            }
                                        }
                                    }

                                    Aspose.Email.Mapi.MapiProperty propCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_CC_W];
                                    if (propCC != null)
                                    {
                                        string strCC = System.Text.Encoding.Unicode.GetString(propCC.Data, 0, propCC.Data.Length).Replace("\0", "");
                                        add_address_to_list(strCC, "CC");
                                    }
                                    #endregion
                                }

                                if (m_BoolTo)
                                {
                                    #region TO

                                    // MAPI_TO rows come first among the four "To" sources for a
                                    // .msg file.
                                    if (systemMessage.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                        {
                                            if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                            {
                                                string strTo = recipient.EmailAddress;
                                                if (strTo != null)
                                                {
                                                    add_address_to_list(strTo, "To");
                                                }
                                            }
                                        }
                                    }

                                    // The To display string of the .msg file is added as one
                                    // value.
                                    Aspose.Email.Mapi.MapiProperty propTO = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_TO_W];
                                    if (propTO != null)
                                    {
                                        string strTo = System.Text.Encoding.Unicode.GetString(propTO.Data, 0, propTO.Data.Length).Replace("\0", "");
                                        add_address_to_list(strTo, "To");
                                    }
                                    // The received-representing address is decoded with
                                    // Encoding.Default, as elsewhere.
                                    Aspose.Email.Mapi.MapiProperty propRcvdRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                                    if (propRcvdRepEmail != null)
                                    {
                                        string strRcvdRepEmail = System.Text.Encoding.Default.GetString(propRcvdRepEmail.Data, 0, propRcvdRepEmail.Data.Length).Replace("\0", "");
                                        add_address_to_list(strRcvdRepEmail, "To");
                                    }
                                    // The received-by address gives one more "To" value when set.
                                    Aspose.Email.Mapi.MapiProperty propRecEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                    if (propRecEmail != null)
                                    {
                                        string strRecEmail = System.Text.Encoding.Unicode.GetString(propRecEmail.Data, 0, propRecEmail.Data.Length).Replace("\0", "");
                                        add_address_to_list(strRecEmail, "To");
                                    }
                                    #endregion
                                }

                                if (m_BoolFrom)
                                {
                                    #region FROM

                                    // The sender address of the .msg file is the first "From"
                                    // value.
                                    Aspose.Email.Mapi.MapiProperty propSendEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                    if (propSendEmail != null)
                                    {
                                        string strSendEmail = System.Text.Encoding.Unicode.GetString(propSendEmail.Data, 0, propSendEmail.Data.Length).Replace("\0", "");
                                        add_address_to_list(strSendEmail, "From");
                                    }
                                    // The sent-representing address may repeat the sender's
                                    // address.
                                    Aspose.Email.Mapi.MapiProperty propSendRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                    if (propSendRepEmail != null)
                                    {
                                        string strSendRepEmail = System.Text.Encoding.Unicode.GetString(propSendRepEmail.Data, 0, propSendRepEmail.Data.Length).Replace("\0", "");
                                        add_address_to_list(strSendRepEmail, "From");
                                    }
                                    // The SMTP form of the representing address is read last.
                                    Aspose.Email.Mapi.MapiProperty propSendRepSmtp = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                    if (propSendRepSmtp != null)
                                    {
                                        string strSendRepSmtp = System.Text.Encoding.Unicode.GetString(propSendRepSmtp.Data, 0, propSendRepSmtp.Data.Length).Replace("\0", "");
                                        add_address_to_list(strSendRepSmtp, "From");
                                    }
                                    #endregion
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.Contact")) //Contact
                            {
                                #region
                                if (m_BoolContact)
                                {
                                    // A .msg contact is cast outside the tries and then read slot
                                    // by slot.
                                    Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        string strEmail = contact.ElectronicAddresses.Email1.EmailAddress;
                                        if (strEmail != null)
                                        {
                                            add_address_to_list(strEmail, "Contact");
                                        }

                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        string strEmail = contact.ElectronicAddresses.Email2.EmailAddress;
                                        if (strEmail != null)
                                        {
                                            add_address_to_list(strEmail, "Contact");
                                        }

                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        string strEmail = contact.ElectronicAddresses.Email3.EmailAddress;
                                        if (strEmail != null)
                                        {
                                            add_address_to_list(strEmail, "Contact");
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.DistList")) //Contact List
                            {
                                #region
                                if (m_BoolContact)
                                {
                                    // A .msg distribution list gives its members under "Contact"
                                    // within one try.
                                    Aspose.Email.Mapi.MapiDistributionList contaclist = (Aspose.Email.Mapi.MapiDistributionList)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        if (contaclist.Members.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiDistributionListMember member in contaclist.Members)
                                            {
                                                if (member.EmailAddress != null)
                                                {
                                                    add_address_to_list(member.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.Task")) //Assigned Tasks
                            {
                                #region
                                if (m_BoolTask)
                                {
                                    // A .msg task gives attendees and recipients in two tries,
                                    // both labelled "Task".
                                    Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient user in task.Users.Attendees)
                                        {
                                            if (user.EmailAddress != null)
                                            {
                                                add_address_to_list(user.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient user in task.Recipients)
                                        {
                                            if (user.EmailAddress != null)
                                            {
                                                add_address_to_list(user.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.Appointment")) //Calendar
                            {
                                #region
                                if (m_BoolCalendar)
                                {
                                    // A .msg appointment gives organizer, recipients and
                                    // appointment recipients in three tries.
                                    Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        string strOrganizer = calendar.Organizer.EmailAddress;
                                        if (strOrganizer != null)
                                        {
                                            add_address_to_list(strOrganizer, "Calendar");
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Recipients)
                                        {
                                            if (user.EmailAddress != null)
                                            {
                                                add_address_to_list(user.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Attendees.AppointmentRecipients)
                                        {
                                            if (user.EmailAddress != null)
                                            {
                                                add_address_to_list(user.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                            else if (strMC.Equals("IPM.Activity")) //Journal
                            {
                                #region
                                if (m_BoolJournal)
                                {
                                    // A .msg journal entry gives only its MAPI_TO rows.
                                    Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)Am_newMsg.ToMapiMessageItem();
                                    try
                                    {
                                        if (journal.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient recipient in journal.Recipients)
                                            {
                                                if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                                {
                                                    string strJournal = recipient.EmailAddress;
                                                    if (strJournal != null)
                                                    {
                                                        add_address_to_list(strJournal, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strMessage = exc.Message;
                                    }
                                }
                                #endregion
                            }
                        }
                        catch (Exception exc)
                        {
                            // Per-file catch for MSG: the error is logged and shown, and the loop
                            // moves on.
                            Exception MEEE = exc;

                            WriteLog(DateTime.Now.ToString() + "___" + MEEE.Message + "\n" + MEEE.StackTrace + "\n______________________________________\n\n\n");

                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, MEEE.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                        }
                        // i grows after every file, so failed files count toward the cap.
                        i++;
                    }

                    // Licensed copies store the MSG byte total after the loop; here only the MSG
                    // names in the test below can match.
                    if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") ||
                            MainFormCustom.m_ViewType.Equals("EMLX Folder") ||
                            MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") ||
                            MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            // No counted bytes means no registry write.
                            if (uploaded > 0)
                            {
                                RegistryKey kernel_global = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                if (kernel_global == null)
                                {
                                    kernel_global = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                }
                                RegistryKey kernel_local = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                // The bytes of this run are added to the running total before it
                                // is encrypted and stored.
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + uploaded;

                                string strEncyString = CForLaunchUp.m_UsedSize.ToString();
                                strEncyString = AesOperation.Encrypt(strEncyString, funToIV(), funToAESKEY());
                                // The v12 value is written to both hives, replacing the previous
                                // total.
                                kernel_global.SetValue("v12", strEncyString);
                                kernel_local.SetValue("v12", strEncyString);
                            }
                        }
                    }

                    #endregion
                }
                else if (MainFormCustom.m_ViewType == "OST/PST")
                {
                    #region OST/PST

                    // OST is declared before the try so the catch below can dispose it when the
                    // run fails after the file was opened.
                    Aspose.Email.Storage.Pst.PersonalStorage OST = null;
                    try
                    {
                        // The counter starts at 1 and is capped at 10 for free or expired copies.
                        int i = 1;
                        // The OST or PST file in m_ViewFile is opened once for the whole loop.
                        OST = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(MainFormCustom.m_ViewFile);

                        foreach (DataGridViewRow message in MainFormCustom.m_DGV_Selected)
                        {
                            // The row at i = 11 ends the loop for free or expired copies before it
                            // is read.
                            if ((CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) && i > 10) { break; }
                            try
                            {
                                // Cancel is tested first inside the try, before any progress
                                // update or read.
                                if (m_bool) { break; }

                                progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                                // The row's Tag is an entry ID string, and ExtractMessage pulls
                                // that message out of the open storage as a MapiMessage.
                                Aspose.Email.Mapi.MapiMessage Am_newMsg = OST.ExtractMessage((string)message.Tag);
                                string strMC = Am_newMsg.MessageClass;

                                // The same message-class dispatch as in the other Aspose branches
                                // picks the section.
                                if (strMC.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase) || strMC.StartsWith("IPM.Post", StringComparison.OrdinalIgnoreCase))
                                {
                                    #region Email

                                    // systemMessage names the extracted message for the mail
                                    // section.
                                    Aspose.Email.Mapi.MapiMessage systemMessage = Am_newMsg;

                                    if (m_BoolBCC)
                                    {
                                        #region BCC

                                        // BCC rows from the storage message come first.
                                        if (systemMessage.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                            {
                                                if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                {
                                                    string strBCC = recipient.EmailAddress;
                                                    if (strBCC != null)
                                                    {
                                                        add_address_to_list(strBCC, "BCC");
                                                    }
                                                }
                                            }
                                        }

                                        // Then the BCC display string is added when present.
                                        Aspose.Email.Mapi.MapiProperty propBCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_BCC_W];
                                        if (propBCC != null)
                                        {
                                            string strBCC = System.Text.Encoding.Unicode.GetString(propBCC.Data, 0, propBCC.Data.Length).Replace("\0", "");
                                            add_address_to_list(strBCC, "BCC");
                                        }

                                        #endregion
                                    }

                                    if (m_BoolCC)
                                    {
                                        #region CC

                                        // CC rows first, then the CC display string.
                                        if (systemMessage.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                            {
                                                if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_CC))
                                                {
                                                    string strCC = recipient.EmailAddress;
                                                    if (strCC != null)
                                                    {
                                                        add_address_to_list(strCC, "CC");
                                                    }
                                                }
                                            }
                                        }

                                        Aspose.Email.Mapi.MapiProperty propCC = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_CC_W];
                                        if (propCC != null)
                                        {
                                            string strCC = System.Text.Encoding.Unicode.GetString(propCC.Data, 0, propCC.Data.Length).Replace("\0", "");
                                            add_address_to_list(strCC, "CC");
                                        }
                                        #endregion
                                    }

                                    if (m_BoolTo)
                                    {
                                        #region TO

                                        // MAPI_TO rows are the first of the four "To" sources.
                                        if (systemMessage.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient recipient in systemMessage.Recipients)
                                            {
                                                if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                                {
                                                    string strTo = recipient.EmailAddress;
                                                    if (strTo != null)
                                                    {
                                                        add_address_to_list(strTo, "To");
                                                    }
                                                }
                                            }
                                        }

                                        // The To display string is added as one value.
                                        Aspose.Email.Mapi.MapiProperty propTO = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_TO_W];
                                        if (propTO != null)
                                        {
                                            string strTo = System.Text.Encoding.Unicode.GetString(propTO.Data, 0, propTO.Data.Length).Replace("\0", "");
                                            add_address_to_list(strTo, "To");
                                        }
                                        // The received-representing address is decoded with
                                        // Encoding.Default.
                                        Aspose.Email.Mapi.MapiProperty propRcvdRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                                        if (propRcvdRepEmail != null)
                                        {
                                            string strRcvdRepEmail = System.Text.Encoding.Default.GetString(propRcvdRepEmail.Data, 0, propRcvdRepEmail.Data.Length).Replace("\0", "");
                                            add_address_to_list(strRcvdRepEmail, "To");
                                        }
                                        // The received-by address adds one more "To" value when
                                        // set.
                                        Aspose.Email.Mapi.MapiProperty propRecEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                        if (propRecEmail != null)
                                        {
                                            string strRecEmail = System.Text.Encoding.Unicode.GetString(propRecEmail.Data, 0, propRecEmail.Data.Length).Replace("\0", "");
                                            add_address_to_list(strRecEmail, "To");
                                        }
                                        #endregion
                                    }

                                    if (m_BoolFrom)
                                    {
                                        #region FROM

                                        // The sender address is the first "From" value.
                                        Aspose.Email.Mapi.MapiProperty propSendEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                        if (propSendEmail != null)
                                        {
                                            string strSendEmail = System.Text.Encoding.Unicode.GetString(propSendEmail.Data, 0, propSendEmail.Data.Length).Replace("\0", "");
                                            add_address_to_list(strSendEmail, "From");
                                        }
                                        // The sent-representing address may repeat the sender's
                                        // address.
                                        Aspose.Email.Mapi.MapiProperty propSendRepEmail = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                        if (propSendRepEmail != null)
                                        {
                                            string strSendRepEmail = System.Text.Encoding.Unicode.GetString(propSendRepEmail.Data, 0, propSendRepEmail.Data.Length).Replace("\0", "");
                                            add_address_to_list(strSendRepEmail, "From");
                                        }
                                        // The SMTP form of the representing address is read last.
                                        Aspose.Email.Mapi.MapiProperty propSendRepSmtp = systemMessage.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                        if (propSendRepSmtp != null)
                                        {
                                            string strSendRepSmtp = System.Text.Encoding.Unicode.GetString(propSendRepSmtp.Data, 0, propSendRepSmtp.Data.Length).Replace("\0", "");
                                            add_address_to_list(strSendRepSmtp, "From");
                                        }
                                        #endregion
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.Contact")) //Contact
                                {
                                    #region
                                    if (m_BoolContact)
                                    {
                                        // A contact from the storage is cast outside the tries, so
                                        // a wrong type ends in the per-item catch.
                                        Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            string strEmail = contact.ElectronicAddresses.Email1.EmailAddress;
                                            if (strEmail != null)
                                            {
                                                add_address_to_list(strEmail, "Contact");
                                            }

                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            string strEmail = contact.ElectronicAddresses.Email2.EmailAddress;
                                            if (strEmail != null)
                                            {
                                                add_address_to_list(strEmail, "Contact");
                                            }

                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            string strEmail = contact.ElectronicAddresses.Email3.EmailAddress;
                                            if (strEmail != null)
                                            {
                                                add_address_to_list(strEmail, "Contact");
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.DistList")) //Contact List
                                {
                                    #region
                                    if (m_BoolContact)
                                    {
                                        // Distribution list members are read inside one try, under
                                        // "Contact".
                                        Aspose.Email.Mapi.MapiDistributionList contaclist = (Aspose.Email.Mapi.MapiDistributionList)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            if (contaclist.Members.Count > 0)
                                            {
                                                foreach (Aspose.Email.Mapi.MapiDistributionListMember member in contaclist.Members)
                                                {
                                                    if (member.EmailAddress != null)
                                                    {
                                                        add_address_to_list(member.EmailAddress, "Contact");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.Task")) //Assigned Tasks
                                {
                                    #region
                                    if (m_BoolTask)
                                    {
                                        // Task attendees and recipients are read in two separate
                                        // tries.
                                        Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient user in task.Users.Attendees)
                                            {
                                                if (user.EmailAddress != null)
                                                {
                                                    add_address_to_list(user.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient user in task.Recipients)
                                            {
                                                if (user.EmailAddress != null)
                                                {
                                                    add_address_to_list(user.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.Appointment")) //Calendar
                                {
                                    #region
                                    if (m_BoolCalendar)
                                    {
                                        // Organizer, recipients and appointment recipients are
                                        // each read in their own try.
                                        Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            string strOrganizer = calendar.Organizer.EmailAddress;
                                            if (strOrganizer != null)
                                            {
                                                add_address_to_list(strOrganizer, "Calendar");
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Recipients)
                                            {
                                                if (user.EmailAddress != null)
                                                {
                                                    add_address_to_list(user.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient user in calendar.Attendees.AppointmentRecipients)
                                            {
                                                if (user.EmailAddress != null)
                                                {
                                                    add_address_to_list(user.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                                else if (strMC.Equals("IPM.Activity")) //Journal
                                {
                                    #region
                                    if (m_BoolJournal)
                                    {
                                        // Only the MAPI_TO rows of a journal entry are taken.
                                        Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)Am_newMsg.ToMapiMessageItem();
                                        try
                                        {
                                            if (journal.Recipients.Count > 0)
                                            {
                                                foreach (Aspose.Email.Mapi.MapiRecipient recipient in journal.Recipients)
                                                {
                                                    if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                                    {
                                                        string strJournal = recipient.EmailAddress;
                                                        if (strJournal != null)
                                                        {
                                                            add_address_to_list(strJournal, "Journal");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                            string strMessage = exc.Message;
                                        }
                                    }
                                    #endregion
                                }
                            }
                            catch (Exception exc)
                            {
                                // Per-item catch for OST/PST: the error is logged and shown, and
                                // the loop goes on.
                                Exception MEEE = exc;

                                WriteLog(DateTime.Now.ToString() + "___" + MEEE.Message + "\n" + MEEE.StackTrace + "\n______________________________________\n\n\n");

                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, MEEE.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                            }

                            // i grows after every row, failed or not.
                            i++;
                        }
                        // The storage is disposed when the loop completes, or in the catch below
                        // when the run fails after the file was opened.
                        OST.Dispose();
                        // The field is set to null after disposal so the catch below does not
                        // dispose it again.
                        OST = null;
                    }
                    catch (Exception exc)
                    {
                        // The null test keeps the catch from calling Dispose when FromFile itself
                        // failed and nothing was opened.
                        if (OST != null)
                        {
                            OST.Dispose();
                        }
                        OST = null;
                        Exception MEEE = exc;

                        // The failure is logged with the usual layout before the box is shown.
                        WriteLog(DateTime.Now.ToString() + "___" + MEEE.Message + "\n" + MEEE.StackTrace + "\n______________________________________\n\n\n");

                        // After the box closes, the run goes on to the closing block like any
                        // other branch.
                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, MEEE.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                    }

                    #endregion

                }

                // m_PS is set to null after every branch, whichever source was read.
                m_PS = null;

                // m_bool still holds the cancel state of the loop, so the closing text reports a
                // cancel or a normal end.
                if (m_bool)
                {
                    // A cancelled run still sets the button to "Done", the same as a finished one.
                    label1.Invoke(new Action(() => { label1.Text = "Data extraction aborted by the user."; }));
                    button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                    // Maximum is 0 only when no rows were selected. It is raised to 1 so the bar
                    // can be shown full; with a maximum of 0, Value = Maximum would leave the bar
                    // empty.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 1; }));
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                    }
                    else
                    {
                        // Otherwise the bar is filled to its maximum. Example: a free copy with
                        // 100 rows selected stops at 10, and the bar jumps from 10 to 100 here.
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                    }
                }
                else
                {
                    // A run that was not cancelled reports completion even when some items failed
                    // or a branch's outer catch ran.
                    label1.Invoke(new Action(() => { label1.Text = "Extraction Completed."; }));
                    button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                    // The same zero-maximum case as above: with no rows selected, Maximum becomes
                    // 1 so the bar ends full.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 1; }));
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                    }
                    else
                    {
                        // The bar is filled to the end, covering rows skipped by a cap.
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                    }
                }

            }
            catch (Exception exc)
            {
                // The outer catch takes anything thrown outside the branch handlers, such as a
                // registry write, a failed Outlook logon or a missing EML or MSG file.
                Exception MEEE = exc;

                // The error is logged in the same layout as the per-item catches.
                WriteLog(DateTime.Now.ToString() + "___" + MEEE.Message + "\n" + MEEE.StackTrace + "\n______________________________________\n\n\n");

                // The box is shown through objTop.Invoke; the closing status block was skipped, so
                // the label and button stay as the run left them.
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, MEEE.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
        #endregion

    }
}
