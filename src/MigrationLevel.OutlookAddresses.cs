/*
 * Collects e-mail addresses from Outlook items read through Redemption and passes each one, with a
 * source tag, to add_address_to_list. GetEmailAndAddEX reads the item's MessageClass late-bound
 * and tests it against class fragments in a fixed order. It casts the item to the matching RDO
 * type and, for each part switched on by an m_Bool* flag, reads the sender or walks the
 * recipients. Resolved recipients are filtered by address-entry type, and unresolved ones fall
 * back to SMTPAddress. A failure on one recipient is written with WriteLog and retried once
 * through SMTPAddress. If the retry also fails, the error is shown in a message box on objTop's
 * thread, and the loop goes on with the other recipients.
 */
using System;
using System.Windows.Forms;
using Redemption;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using Aspose.Email.Mapi;
using Aspose.Email;
using System.Runtime.InteropServices.ComTypes;

namespace BelsaNor
{
    public partial class MigrationLevel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Adds the addresses on one Outlook item to the export list through add_address_to_list,
        /// tagging each one with where it came from ("From", "To", "CC", "BCC", "Contact",
        /// "Calendar" or "Task"). The item's MessageClass picks the branch, and the
        /// m_Bool* flags pick which parts are read. An item whose class matches no branch adds
        /// nothing.
        /// </summary>
        public void GetEmailAndAddEX(object item)
        {
            // The outer try catches anything the inner handlers do not, such as an item with no
            // MessageClass, a null item (dynamic binding on null throws) or a failing read outside
            // the per-recipient blocks. It logs the error, shows it, and skips the rest of that
            // item.
            try
            {
                // MessageClass is read through dynamic, so any COM object that exposes it can be
                // passed in. Both sides are upper-cased and compared with Contains, so case does
                // not matter and derived classes also match: "IPM.Note.SMIME" becomes
                // "IPM.NOTE.SMIME", which contains "IPM.NOTE".
                if (((dynamic)item).MessageClass.ToString().ToUpper().Contains("IPM.note".ToUpper()))
                {
                    // as gives null when item is not an RDOMail. The Sender reads below then fail
                    // inside swallowing catches, and the SenderEmailAddress read or a Recipients
                    // loop throws into the outer catch.
                    RDOMail objEmail = (item as RDOMail);
                    // Each part of a message has its own flag, so any mix of From, To, CC and BCC
                    // can be collected from one message.
                    if (m_BoolFrom)
                    {
                        // emailForm records that a Sender object exists, senderAddrUser that it is
                        // an Exchange user and serviceAddrEntry that it is a remote user. All
                        // three start false, so a failed read leaves the SenderEmailAddress path
                        // selected.
                        bool emailForm = false;
                        bool senderAddrUser = false;
                        bool serviceAddrEntry = false;

                        try
                        {
                            // Any exception while reading Sender is swallowed by the outer empty
                            // catch, which leaves all three flags false.
                            if (null != objEmail.Sender)
                            {
                                emailForm = true;
                                try
                                {
                                    // Each type test has its own try, so a failure in the
                                    // Exchange-user check still lets the remote-user check run,
                                    // and the reverse.
                                    if (objEmail.Sender.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                    {
                                        senderAddrUser = true;
                                    }
                                }
                                catch { }
                                try
                                {
                                    if (objEmail.Sender.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                    {
                                        serviceAddrEntry = true;
                                    }
                                }
                                catch { }
                            }
                        }
                        catch { }
                        // Exchange-user and remote-user senders take their address from
                        // Sender.Address. Every other case, including no sender or a failed type
                        // read, uses SenderEmailAddress. Example: a sender of type
                        // olExchangeUserAddressEntry sets senderAddrUser and takes this branch,
                        // while an SMTP sender sets neither flag and goes to the else.
                        if ((emailForm && serviceAddrEntry) || senderAddrUser)
                        {
                            // This read is outside any inner try. If Sender.Address throws, the
                            // outer catch is reached and the To, CC and BCC parts of this message
                            // are never processed.
                            string senderaddr = objEmail.Sender.Address;

                            // A null address adds nothing and writes no log entry, so that sender
                            // is just left off the list.
                            if (senderaddr != null)
                            {
                                string txtsenderaddr = senderaddr;
                                if (null != txtsenderaddr && txtsenderaddr != null)
                                {
                                    add_address_to_list(txtsenderaddr, "From");
                                }
                            }
                        }
                        else
                        {
                            // This read is also outside an inner try, so a failure here ends work
                            // on the whole item through the outer catch.
                            string sendereadd = objEmail.SenderEmailAddress;
                            if (sendereadd != null)
                            {
                                add_address_to_list(sendereadd, "From");
                            }
                        }
                    }
                    // The Recipients collection is walked once for each enabled kind, so with To,
                    // CC and BCC all on it is scanned three times. Each pass keeps only recipients
                    // of its own Type value, so a recipient is tagged at most once.
                    if (m_BoolTo)
                    {
                        // The collection is indexed from 1 here, so the loop runs from 1 to Count
                        // inclusive, re-reading Count on each pass. An empty collection means the
                        // body never runs.
                        for (int i = 1; i <= objEmail.Recipients.Count; i++)
                        {
                            // Type 1 is the MAPI To recipient type. The CC and BCC passes below
                            // use 2 and 3.
                            if (objEmail.Recipients[i].Type == 1)
                            {
                                // The try covers a single recipient, so a failure is logged and
                                // retried for that recipient only, and the loop moves on.
                                try
                                {
                                    // A recipient with a resolved address entry is filtered by
                                    // entry type. One without an entry goes to the else and is
                                    // added by SMTPAddress directly.
                                    if (objEmail.Recipients[i].AddressEntry != null)
                                    {
                                        // Only SMTP, Exchange-user and remote-user entries pass. A
                                        // resolved entry of any other type adds nothing and gets
                                        // no fallback, because the else branch is reached only
                                        // when AddressEntry is null.
                                        if ((objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry) ||
                                            (objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry) ||
                                            (objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry))
                                        {
                                            // Every accepted type is recorded by SMTPAddress, so
                                            // an Exchange recipient appears in its SMTP form
                                            // rather than by its entry's Address, unlike the
                                            // Exchange sender branch above.
                                            string smtp = objEmail.Recipients[i].SMTPAddress;

                                            if (smtp != null)
                                            {
                                                string txtsmtp = smtp;
                                                if (null != txtsmtp && txtsmtp != null)
                                                {
                                                    add_address_to_list(txtsmtp, "To");
                                                }
                                            }
                                        }
                                    }
                                    else if (objEmail.Recipients[i].SMTPAddress != null)
                                    {
                                        // An unresolved recipient is kept whenever its SMTPAddress
                                        // is non-null, with no type check.
                                        add_address_to_list(objEmail.Recipients[i].SMTPAddress, "To");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The log entry holds the current time, three underscores, the
                                    // message, the stack trace and a separator line. Every handler
                                    // in this method uses the same format.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    // The retry skips the type filter and adds SMTPAddress
                                    // directly. If the first failure came from add_address_to_list
                                    // itself, it is called a second time here with the same
                                    // address.
                                    try
                                    {
                                        if (objEmail.Recipients[i].SMTPAddress != null)
                                        {
                                            add_address_to_list(objEmail.Recipients[i].SMTPAddress, "To");
                                        }
                                    }
                                    catch (Exception ex1)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                        // Control.Invoke runs the message box on objTop's UI
                                        // thread and does not return until the user closes it.
                                        // After that the loop continues with the next recipient.
                                        objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex1.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                    }
                                }
                            }
                        }
                    }
                    // This pass is gated by m_BoolCC and runs separately from the To pass, with a
                    // different Type filter.
                    if (m_BoolCC)
                    {
                        for (int i = 1; i <= objEmail.Recipients.Count; i++)
                        {
                            // Type 2 selects CC recipients.
                            if (objEmail.Recipients[i].Type == 2)
                            {
                                try
                                {
                                    // CC recipients follow the rule of To. A resolved entry adds
                                    // its address when it is SMTP, an Exchange user or a remote
                                    // user.
                                    if (objEmail.Recipients[i].AddressEntry != null)
                                    {

                                        // These are the same three flags as in the sender check,
                                        // read here from this recipient's address entry.
                                        bool emailForm = false;
                                        bool senderAddrUser = false;
                                        bool serviceAddrEntry = false;
                                        // Each type test sits in its own swallowing try, so a
                                        // failed read leaves that flag false. The SMTP test in the
                                        // condition below reads the type outside these tries, so a
                                        // throw there goes to the catch further down, which logs
                                        // and retries by SMTPAddress. Example: an Exchange user
                                        // sets senderAddrUser and short-circuits before that read,
                                        // while an SMTP entry sets neither flag and does reach it.
                                        try
                                        {
                                            if (null != objEmail.Recipients[i].AddressEntry)
                                            {
                                                emailForm = true;
                                                try
                                                {
                                                    if (objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        senderAddrUser = true;
                                                    }
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        serviceAddrEntry = true;
                                                    }
                                                }
                                                catch { }
                                                emailForm = true;

                                                try { var test1 = objEmail.Recipients[i].AddressEntry.AddressEntryUserType; } catch { }
                                            }
                                        }
                                        catch { }
                                        // emailForm is always true inside this block, so in
                                        // practice the result depends only on the entry type.
                                        if (emailForm && (serviceAddrEntry || senderAddrUser || objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                        {
                                            // As in the To pass, the SMTP form of the address is
                                            // what gets recorded.
                                            string receiver = objEmail.Recipients[i].SMTPAddress;
                                            if (null != receiver)
                                            {
                                                string txtsmtp = receiver;
                                                if (null != txtsmtp && txtsmtp != null)
                                                {
                                                    add_address_to_list(txtsmtp, "CC");
                                                }
                                            }
                                        }
                                    }
                                    else if (objEmail.Recipients[i].SMTPAddress != null)
                                    {
                                        // Unresolved CC recipients are added by SMTPAddress with
                                        // no type check.
                                        add_address_to_list(objEmail.Recipients[i].SMTPAddress, "CC");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure anywhere in this recipient's handling, including
                                    // the type read in the condition above, is logged before the
                                    // retry.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    // The retry ignores entry type, so a recipient whose type read
                                    // failed can still be added as CC.
                                    try
                                    {
                                        if (objEmail.Recipients[i].SMTPAddress != null)
                                        {
                                            add_address_to_list(objEmail.Recipients[i].SMTPAddress, "CC");
                                        }
                                    }
                                    catch (Exception ex1)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                        // Only a second failure reaches the user. A recipient that
                                        // succeeds on the retry leaves only a log entry.
                                        objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex1.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                    }
                                }
                            }
                        }
                    }
                    // This pass is gated by m_BoolBCC and selects Type 3. It matches the CC pass
                    // step for step, with "BCC" as the tag.
                    if (m_BoolBCC)
                    {
                        // Runs from 1 to Count inclusive, as in the To and CC passes.
                        for (int i = 1; i <= objEmail.Recipients.Count; i++)
                        {
                            if (objEmail.Recipients[i].Type == 3)
                            {
                                try
                                {
                                    // BCC uses the same rule as CC: a resolved entry adds its
                                    // address only if it is SMTP, Exchange or remote, and an
                                    // unresolved one falls back to SMTPAddress.
                                    if (objEmail.Recipients[i].AddressEntry != null)
                                    {
                                        bool emailForm = false;
                                        bool senderAddrUser = false;
                                        bool serviceAddrEntry = false;
                                        try
                                        {
                                            if (objEmail.Recipients[i].AddressEntry != null)
                                            {
                                                emailForm = true;
                                                try
                                                {
                                                    if (objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        senderAddrUser = true;
                                                    }
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        serviceAddrEntry = true;
                                                    }
                                                }
                                                catch { }
                                                emailForm = true;

                                                try { var test1 = objEmail.Recipients[i].AddressEntry.AddressEntryUserType; } catch { }
                                            }
                                        }
                                        catch { }
                                        // As in the CC pass, Exchange and remote entries
                                        // short-circuit before the SMTP type read, and a throw
                                        // from that read goes to the catch below.
                                        if (emailForm && (serviceAddrEntry || senderAddrUser || objEmail.Recipients[i].AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                        {
                                            // SMTPAddress is recorded for every accepted entry
                                            // type. A null value adds nothing.
                                            string receiver = objEmail.Recipients[i].SMTPAddress;
                                            if (null != receiver)
                                            {
                                                string txtsmtp = receiver;
                                                if (null != txtsmtp && txtsmtp != null)
                                                {
                                                    add_address_to_list(txtsmtp, "BCC");
                                                }
                                            }
                                        }
                                    }
                                    else if (objEmail.Recipients[i].SMTPAddress != null)
                                    {
                                        // Unresolved BCC recipients are added by SMTPAddress
                                        // alone.
                                        add_address_to_list(objEmail.Recipients[i].SMTPAddress, "BCC");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logged in the shared format before the SMTPAddress retry.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    try
                                    {
                                        if (objEmail.Recipients[i].SMTPAddress != null)
                                        {
                                            // Because the retry does not check entry type, it can
                                            // add a recipient that the type filter would have
                                            // skipped.
                                            add_address_to_list(objEmail.Recipients[i].SMTPAddress, "BCC");
                                        }
                                    }
                                    catch (Exception ex1)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                        // Shown on objTop's thread only when the retry fails as
                                        // well.
                                        objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex1.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when the class does not contain "IPM.NOTE". The checks that
                    // follow form one else-if chain, so the first fragment found in MessageClass
                    // decides the branch, and at most one branch handles the item.
                    if (((dynamic)item).MessageClass.ToString().ToUpper().Contains("IPM.post".ToUpper()))
                    {
                        // Post items give only their sender. No recipients are read for them.
                        if (m_BoolFrom)
                        {
                            // A failed cast gives null, and this property read then throws into
                            // the outer catch.
                            string email = (item as RDOPostItem).SenderEmailAddress;
                            if (email != null)
                            {
                                add_address_to_list(email, "From");
                            }
                        }
                    }
                    else if (((dynamic)item).MessageClass.ToString().ToUpper().Contains("IPM.contact".ToUpper()))
                    {
                        // Contacts and distribution lists are both gated by m_BoolContact and both
                        // tagged "Contact".
                        if (m_BoolContact)
                        {
                            // Each of the three address fields is checked separately. A contact
                            // with only Email2Address set adds one entry, and one with all three
                            // set adds three, and a repeated address is passed to
                            // add_address_to_list each time it appears.
                            RDOContactItem contact = (item as RDOContactItem);
                            string email1 = contact.Email1Address;
                            if (email1 != null)
                            {
                                add_address_to_list(email1, "Contact");
                            }
                            string email2 = contact.Email2Address;
                            if (email2 != null)
                            {
                                add_address_to_list(email2, "Contact");
                            }
                            string email3 = contact.Email3Address;
                            if (email3 != null)
                            {
                                add_address_to_list(email3, "Contact");
                            }
                        }
                    }
                    else if (((dynamic)item).MessageClass.ToString().ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        // Members of a distribution list are read as recipients and tagged as
                        // contacts.
                        if (m_BoolContact)
                        {
                            RDODistListItem distlist = item as RDODistListItem;

                            // With zero members nothing is added and nothing is logged.
                            if (distlist.Recipients.Count > 0)
                            {
                                // Members are indexed from 1 to Count inclusive.
                                for (int i = 1; i <= distlist.Recipients.Count; i++)
                                {
                                    // The member is fetched once and reused for every read below,
                                    // unlike the message passes, which index Recipients on each
                                    // access.
                                    RDORecipient objEmail = distlist.Recipients[i];
                                    // Failures are handled per member, so one unreadable member
                                    // does not stop the rest of the list.
                                    try
                                    {
                                        // A resolved member is filtered by entry type. An
                                        // unresolved one goes to the SMTPAddress branch.
                                        if (objEmail.AddressEntry != null)
                                        {
                                            bool emailForm = false;
                                            bool senderAddrUser = false;
                                            bool serviceAddrEntry = false;
                                            // The flag reads are swallowed individually, but the
                                            // SMTP type test in the condition below is not. If
                                            // that read throws, the catch further down logs it and
                                            // retries the member by SMTPAddress.
                                            try
                                            {
                                                if (objEmail.AddressEntry != null)
                                                {
                                                    emailForm = true;
                                                    try
                                                    {
                                                        if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                        {
                                                            senderAddrUser = true;
                                                        }
                                                    }
                                                    catch { }
                                                    try
                                                    {
                                                        if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                        {
                                                            serviceAddrEntry = true;
                                                        }
                                                    }
                                                    catch { }
                                                    emailForm = true;

                                                    try { var test1 = objEmail.AddressEntry.AddressEntryUserType; } catch { }
                                                }
                                            }
                                            catch { }
                                            // A member adds its address only if it is an SMTP,
                                            // Exchange user or remote user entry, or if it has no
                                            // entry but does have an SMTPAddress.
                                            if (emailForm && (serviceAddrEntry || senderAddrUser || objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                            {
                                                // Accepted members are recorded by SMTPAddress. A
                                                // null value adds nothing.
                                                string senderaddr = objEmail.SMTPAddress;
                                                if (null != senderaddr)
                                                {
                                                    string txtsmtp = senderaddr;
                                                    if (null != txtsmtp && txtsmtp != null)
                                                    {
                                                        add_address_to_list(txtsmtp, "Contact");
                                                    }
                                                }
                                            }
                                        }
                                        else if (objEmail.SMTPAddress != null)
                                        {
                                            // An unresolved member is added whenever its
                                            // SMTPAddress is non-null.
                                            add_address_to_list(objEmail.SMTPAddress, "Contact");
                                        }
                                    }
                                    catch (Exception ex1)
                                    {

                                        // Logged in the shared format, then the member is retried
                                        // by SMTPAddress without a type check.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");

                                        try
                                        {
                                            if (objEmail.SMTPAddress != null)
                                            {
                                                add_address_to_list(objEmail.SMTPAddress, "Contact");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            // A second failure for the same member is shown on
                                            // objTop's thread, and the loop then goes on with the
                                            // next member.
                                            objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (((dynamic)item).MessageClass.ToString().ToUpper().Contains("IPM.appointment".ToUpper()))
                    {
                        // Only the recipients of an appointment are read. They are gated by
                        // m_BoolCalendar and tagged "Calendar".
                        if (m_BoolCalendar)
                        {
                            // A failed cast leaves objApp null, and enumerating its Recipients
                            // then throws into the outer catch.
                            var objApp = item as RDOAppointmentItem;
                            // foreach enumerates the collection instead of indexing from 1. Each
                            // recipient goes through the same type filter as in the CC pass.
                            foreach (RDORecipient objEmail in objApp.Recipients)
                            {
                                // One try per recipient, so a failing attendee is logged and
                                // retried while the others are still processed.
                                try
                                {
                                    if (objEmail.AddressEntry != null)
                                    {
                                        bool emailForm = false;
                                        bool senderAddrUser = false;
                                        bool serviceAddrEntry = false;
                                        try
                                        {
                                            if (null != objEmail.AddressEntry)
                                            {
                                                emailForm = true;
                                                try
                                                {
                                                    if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        senderAddrUser = true;
                                                    }
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        serviceAddrEntry = true;
                                                    }
                                                }
                                                catch { }
                                                emailForm = true;

                                                try { var test1 = objEmail.AddressEntry.AddressEntryUserType; } catch { }
                                            }
                                        }
                                        catch { }

                                        // As with CC, only SMTP, Exchange and remote entries, or
                                        // entries with no address entry, add an address.
                                        if (emailForm && (serviceAddrEntry || senderAddrUser || objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                        {
                                            // Accepted entries are recorded by SMTPAddress. A null
                                            // value adds nothing.
                                            string senderaddr = objEmail.SMTPAddress;

                                            if (null != senderaddr)
                                            {
                                                string txtsmtp = senderaddr;
                                                if (null != txtsmtp && txtsmtp != null)
                                                {
                                                    add_address_to_list(txtsmtp, "Calendar");
                                                }
                                            }
                                        }
                                    }
                                    else if (objEmail.SMTPAddress != null)
                                    {
                                        // Unresolved attendees are added by SMTPAddress alone.
                                        add_address_to_list(objEmail.SMTPAddress, "Calendar");
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    // Logged before the type-free SMTPAddress retry below.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                    try
                                    {
                                        if (objEmail.SMTPAddress != null)
                                        {
                                            add_address_to_list(objEmail.SMTPAddress, "Calendar");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        // Only a failed retry reaches the user, through objTop's
                                        // thread.
                                        objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                    }
                                }
                            }
                        }
                    }
                    else if (((dynamic)item).MessageClass.ToString().ToUpper().Contains("IPM.Schedule.Meeting".ToUpper()))
                    {
                        // Items whose class contains "IPM.Schedule.Meeting" are handled like
                        // appointments and share both the m_BoolCalendar flag and the "Calendar"
                        // tag.
                        if (m_BoolCalendar)
                        {
                            // The item is cast to RDOMeetingItem. A null result makes the
                            // Recipients read throw into the outer catch.
                            var objApp = item as RDOMeetingItem;
                            foreach (RDORecipient objEmail in objApp.Recipients)
                            {
                                try
                                {
                                    if (objEmail.AddressEntry != null)
                                    {
                                        bool emailForm = false;
                                        bool senderAddrUser = false;
                                        bool serviceAddrEntry = false;
                                        try
                                        {
                                            if (objEmail.AddressEntry != null)
                                            {
                                                emailForm = true;
                                                try
                                                {
                                                    if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        senderAddrUser = true;
                                                    }
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        serviceAddrEntry = true;
                                                    }
                                                }
                                                catch { }
                                                emailForm = true;

                                                try { var test1 = objEmail.AddressEntry.AddressEntryUserType; } catch { }
                                            }
                                        }
                                        catch { }

                                        // Same filter as the appointment branch: Exchange and
                                        // remote entries short-circuit, and only other entries
                                        // reach the SMTP type read, which can throw into the catch
                                        // below.
                                        if (emailForm && (serviceAddrEntry || senderAddrUser || objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                        {
                                            string senderaddr = objEmail.SMTPAddress;

                                            if (null != senderaddr)
                                            {
                                                string txtsmtp = senderaddr;
                                                if (null != txtsmtp && txtsmtp != null)
                                                {
                                                    add_address_to_list(txtsmtp, "Calendar");
                                                }
                                            }
                                        }
                                    }
                                    else if (objEmail.SMTPAddress != null)
                                    {
                                        // Unresolved meeting recipients are added by SMTPAddress
                                        // alone.
                                        add_address_to_list(objEmail.SMTPAddress, "Calendar");
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                    try
                                    {
                                        if (objEmail.SMTPAddress != null)
                                        {
                                            // The retry adds SMTPAddress without checking entry
                                            // type.
                                            add_address_to_list(objEmail.SMTPAddress, "Calendar");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        // A second failure is shown on objTop's thread, and the
                                        // loop continues.
                                        objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                    }
                                }
                            }
                        }
                    }
                    else if (((dynamic)item).MessageClass.ToString().ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        // This test comes before the "IPM.task" branch because Contains would also
                        // find "IPM.TASK" inside "IPM.TASKREQUEST". With the order reversed, task
                        // requests would be cast to RDOTaskItem.
                        if (m_BoolTask)
                        {
                            // The recipients of the request are read and tagged "Task", gated by
                            // m_BoolTask.
                            var taskRequest = item as RDOTaskRequestItem;
                            // foreach enumerates the recipients. A null cast result throws into
                            // the outer catch.
                            foreach (RDORecipient objEmail in taskRequest.Recipients)
                            {
                                try
                                {
                                    // Unlike the other recipient loops, there is no null-entry
                                    // check outside this block. Both branches below add
                                    // SMTPAddress, so every task-request recipient with a non-null
                                    // SMTPAddress is added as "Task", whatever its entry type.
                                    bool emailForm = false;
                                    bool senderAddrUser = false;
                                    bool serviceAddrEntry = false;
                                    // Here the null test on AddressEntry sits inside the
                                    // swallowing try, so an entry that cannot be read just leaves
                                    // the flags false.
                                    try
                                    {
                                        if (objEmail.AddressEntry != null)
                                        {
                                            emailForm = true;
                                            try
                                            {
                                                if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                {
                                                    senderAddrUser = true;
                                                }
                                            }
                                            catch { }
                                            try
                                            {
                                                if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                {
                                                    serviceAddrEntry = true;
                                                }
                                            }
                                            catch { }
                                            emailForm = true;

                                            try { var test1 = objEmail.AddressEntry.AddressEntryUserType; } catch { }
                                        }
                                    }
                                    catch { }

                                    // This condition reads no entry type outside the tries, so
                                    // unlike the other recipient passes it cannot throw into the
                                    // catch below.
                                    if (emailForm && (serviceAddrEntry || senderAddrUser))
                                    {
                                        string senderaddr = objEmail.SMTPAddress;

                                        if (null != senderaddr)
                                        {
                                            string txtsmtp = senderaddr;
                                            if (null != txtsmtp && txtsmtp != null)
                                            {
                                                add_address_to_list(txtsmtp, "Task");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Taken alike by SMTP entries, other entry types and
                                        // recipients with no entry.
                                        string senderaddr = objEmail.SMTPAddress;

                                        if (null != senderaddr)
                                        {
                                            add_address_to_list(senderaddr, "Task");
                                        }
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    // Reached only when reading or adding SMTPAddress fails, since
                                    // the flag reads are all inside swallowing tries.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                    try
                                    {
                                        // The retry reads SMTPAddress again and adds it if it is
                                        // non-null.
                                        string senderaddr = objEmail.SMTPAddress;

                                        if (null != senderaddr)
                                        {
                                            add_address_to_list(senderaddr, "Task");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        // The message box is shown only when objTop is set.
                                        if (objTop != null)
                                        { objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error))); }
                                    }
                                }
                            }
                        }
                    }
                    else if (((dynamic)item).MessageClass.ToString().ToUpper().Contains("IPM.task".ToUpper()))
                    {
                        // Reached for classes that contain "IPM.TASK" but not "IPM.TASKREQUEST".
                        // Task recipients are tagged "Task" under m_BoolTask.
                        if (m_BoolTask)
                        {
                            // A failed cast gives null, and enumerating Recipients then throws
                            // into the outer catch.
                            var task = item as RDOTaskItem;
                            foreach (RDORecipient objEmail in task.Recipients)
                            {
                                try
                                {
                                    // A resolved entry is filtered by type. An unresolved one
                                    // falls to the SMTPAddress branch.
                                    if (objEmail.AddressEntry != null)
                                    {
                                        bool emailForm = false;
                                        bool senderAddrUser = false;
                                        bool serviceAddrEntry = false;
                                        try
                                        {
                                            if (objEmail.AddressEntry != null)
                                            {
                                                emailForm = true;
                                                try
                                                {
                                                    if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        senderAddrUser = true;
                                                    }
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        serviceAddrEntry = true;
                                                    }
                                                }
                                                catch { }
                                                emailForm = true;

                                                try { var test1 = objEmail.AddressEntry.AddressEntryUserType; } catch { }
                                            }
                                        }
                                        catch { }

                                        // Only SMTP, Exchange and remote entries, or entries with
                                        // no address entry, add an address here.
                                        if (emailForm && (serviceAddrEntry || senderAddrUser || objEmail.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                        {
                                            // Accepted entries are recorded by SMTPAddress. A null
                                            // value adds nothing.
                                            string senderaddr = objEmail.SMTPAddress;

                                            if (null != senderaddr)
                                            {
                                                string txtsmtp = senderaddr;
                                                if (null != txtsmtp && txtsmtp != null)
                                                {
                                                    add_address_to_list(txtsmtp, "Task");
                                                }
                                            }
                                        }
                                    }
                                    else if (objEmail.SMTPAddress != null)
                                    {
                                        // Unresolved task recipients are added by SMTPAddress
                                        // alone.
                                        add_address_to_list(objEmail.SMTPAddress, "Task");
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                    try
                                    {
                                        if (objEmail.SMTPAddress != null)
                                        {
                                            // The retry adds SMTPAddress with no type check.
                                            add_address_to_list(objEmail.SMTPAddress, "Task");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        // Only the second failure for a recipient is shown to the
                                        // user.
                                        objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch ends the call. Addresses already passed to add_address_to_list
                // stay added, and whatever remained of the item is skipped.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // Invoke shows the box on objTop's UI thread, and this call returns only after the
                // box is closed.
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }
    }
}
