/*
 * Filters the items of the folder shown in the grid against the criteria stored in
 * ClassForValueStore and lists the matches. Each entry routine pairs a walker with a predicate
 * that takes a MapiMessage. The Outlook walker goes through Redemption and a temporary .msg file,
 * and the PST walker goes through Aspose. The walker turns each item into a MapiMessage, keeps a
 * grid row for each match and passes the whole list to funToShowFilterRows, which replaces the
 * grid on the UI thread. The predicates share funToContains and funToInRange, so text tests are
 * case-insensitive substring tests and date bounds cover whole days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Redemption;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        #region Filter the viewed folder
        // Each routine runs on the filter worker; it lists only the viewed folder's items that
        // meet the criteria in ClassForValueStore, all on one page.
        private void FunToFilterMailItemOutlook() { funToFilterOutlook(FunToCheckFilterMailItemAll); }

        private void FunToFilterContactItemOutlook() { funToFilterOutlook(funToCheckFilterContact); }

        private void FunToFilterCalendarItemOutlook() { funToFilterOutlook(funToCheckFilterCalendar); }

        private void FunToFilterTaskItemOutlook() { funToFilterOutlook(funToCheckFilterTask); }

        private void FunToFilterMailItemPST(FolderInfo finfo) { funToFilterPST(finfo, FunToCheckFilterMailItemAll); }

        private void FunToFilterContactItemPST(FolderInfo finfo) { funToFilterPST(finfo, funToCheckFilterContact); }

        private void FunToFilterCalendarItemPST(FolderInfo finfo) { funToFilterPST(finfo, funToCheckFilterCalendar); }

        private void FunToFilterTaskItemPST(FolderInfo finfo) { funToFilterPST(finfo, funToCheckFilterTask); }

        /// <summary>
        /// Tests each item of the viewed Outlook folder through a .msg copy. The session is
        /// logged on by the caller and stays so.
        /// </summary>
        private void funToFilterOutlook(Func<MapiMessage, bool> match)
        {
            try
            {
                // m_ViewStoreID and m_ViewFolder are entry ids, so the folder is looked up again
                // on each filter run.
                RDOItems items = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder).Items;
                // One temp file is reused for every item, so each save overwrites the previous
                // item's copy.
                string strTemp = m_TempDirectory + "\\Filter.msg";
                List<DataGridViewRow> rows = new List<DataGridViewRow>();
                // Redemption collections are 1-based, hence the loop runs from 1 through Count
                // inclusive.
                for (int i = 1; i <= items.Count; i++)
                {
                    RDOMail item = items[i];
                    // Saving as a Unicode .msg lets Aspose load the item, so the same predicates
                    // serve Outlook and PST folders.
                    item.SaveAs(strTemp, rdoSaveAsType.olMSGUnicode);
                    MapiMessage msg = MapiMessage.Load(strTemp, new MsgLoadOptions());
                    if (match(msg))
                        rows.Add(funToGridRow(msg.SenderName, msg.Subject, msg.DeliveryTime, item.EntryID));
                }
                // Rows are shown only after the whole folder is walked; an exception during the
                // walk skips this and nothing from this run is listed.
                funToShowFilterRows(rows);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Tests each item of a folder of the open m_PS, which the caller disposes.
        /// </summary>
        private void funToFilterPST(FolderInfo finfo, Func<MapiMessage, bool> match)
        {
            try
            {
                List<DataGridViewRow> rows = new List<DataGridViewRow>();
                foreach (MessageInfo info in finfo.GetContents())
                {
                    // Each message is read in full from m_PS; the row keeps EntryIdString as its
                    // Tag so it can be found in the store again.
                    MapiMessage msg = m_PS.ExtractMessage(info);
                    if (match(msg))
                        rows.Add(funToGridRow(msg.SenderName, msg.Subject, msg.DeliveryTime, info.EntryIdString));
                }
                funToShowFilterRows(rows);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // The matches on one page: "n to n items of n", paging off.
        private void funToShowFilterRows(List<DataGridViewRow> rows)
        {
            // The filter runs on a worker thread, so all grid and button changes are marshalled to
            // the UI thread in one Invoke.
            dataGridView1.Invoke(new Action(() =>
            {
                funToClearGrid();
                dataGridView1.Rows.AddRange(rows.ToArray());
                // Paging is switched off because every match is already on this single page.
                buttonForward.Enabled = false;
                buttonBack.Enabled = false;
                // With 37 matches this reads "37 to 37 items of 37"; with none, "0 to 0 items of
                // 0".
                labelCountShow.Text = rows.Count + " to " + rows.Count + " items of " + rows.Count;
            }));
        }

        /// <summary>
        /// Adds one MBOX message to the grid; its Tag is its index in the whole mailbox.
        /// </summary>
        private void toAddEMLItem(Aspose.Email.MailMessage msg, int index, string s)
        {
            dataGridView1.Invoke(new Action(() =>
            {
                // The grid is prepared only when it has no columns, so later calls append to the
                // rows already there.
                if (dataGridView1.Columns.Count == 0)
                    funToClearGrid();
                // A message without a From header gets a blank sender cell instead of failing.
                dataGridView1.Rows.Add(funToGridRow(msg.From == null ? "" : msg.From.DisplayName, msg.Subject, msg.Date, index));
            }));
        }

        /// <summary>
        /// Adds one message file to the grid; its Tag is the file's path.
        /// </summary>
        private void toAddMSGItem(MapiMessage msg, string path)
        {
            dataGridView1.Invoke(new Action(() =>
            {
                if (dataGridView1.Columns.Count == 0)
                    funToClearGrid();
                dataGridView1.Rows.Add(funToGridRow(msg.SenderName, msg.Subject, msg.DeliveryTime, path));
            }));
        }

        /// <summary>
        /// True when msg meets every mail criterion that is switched on: texts are found in the
        /// sender, recipients, subject or body (case ignored), the read state and attachments
        /// match, and the delivery date lies in the range (both days included).
        /// </summary>
        private bool FunToCheckFilterMailItemAll(MapiMessage msg)
        {
            if (ClassForValueStore.boolviewFilterFrom && !funToContains(msg.SenderName + " " + msg.SenderEmailAddress, ClassForValueStore.strFilterFrom))
                return false;
            // Only recipient addresses of the given type are searched, not their display names.
            if (ClassForValueStore.boolviewFilterTo && !funToContains(funToRecipients(msg, MapiRecipientType.MAPI_TO), ClassForValueStore.strFilterTo))
                return false;
            if (ClassForValueStore.boolviewFilterCC && !funToContains(funToRecipients(msg, MapiRecipientType.MAPI_CC), ClassForValueStore.strFilterCC))
                return false;
            if (ClassForValueStore.boolviewFilterBCC && !funToContains(funToRecipients(msg, MapiRecipientType.MAPI_BCC), ClassForValueStore.strFilterBCC))
                return false;
            if (ClassForValueStore.boolviewFilterSubject && !funToContains(msg.Subject, ClassForValueStore.strFilterSubject))
                return false;
            if (ClassForValueStore.boolviewFilterBody && !funToContains(msg.Body, ClassForValueStore.strFilterBody))
                return false;
            // With boolviewFilterRead set only read messages pass; with it cleared only unread
            // ones pass.
            if (ClassForValueStore.boolviewFilterReadUnread && (ClassForValueStore.boolviewFilterRead ? !msg.IsRead : msg.IsRead))
                return false;
            // With boolviewFilterHasAttachment set only messages with attachments pass; with it
            // cleared only those without.
            if (ClassForValueStore.boolviewFilterAttachment && (ClassForValueStore.boolviewFilterHasAttachment ? msg.Attachments.Count == 0 : msg.Attachments.Count > 0))
                return false;
            // Each end of the date range applies only when its own flag is set, so one-sided
            // ranges work.
            return !ClassForValueStore.boolviewFilterDate || funToInRange(msg.DeliveryTime, ClassForValueStore.boolviewFilterDateFrom,
                ClassForValueStore.dateFilterFrom, ClassForValueStore.boolviewFilterDateTo, ClassForValueStore.dateFilterTo);
        }

        private bool funToCheckFilterContact(MapiMessage msg)
        {
            // Items of any other kind convert to a different type or to null and are dropped.
            MapiContact contact = msg.ToMapiMessageItem() as MapiContact;
            if (contact == null)
                return false;
            // The subject is searched along with the display name.
            if (ClassForValueStore.boolviewFilterName && !funToContains(contact.DisplayName + " " + msg.Subject, ClassForValueStore.strFilterName))
                return false;
            MapiContactElectronicAddressPropertySet mails = contact.ElectronicAddresses;
            // All three e-mail slots are joined, so a match in any one of them is enough.
            return !ClassForValueStore.boolviewFilterEmail || funToContains(mails.Email1.EmailAddress + " " + mails.Email2.EmailAddress + " " + mails.Email3.EmailAddress, ClassForValueStore.strFilterEmail);
        }

        private bool funToCheckFilterCalendar(MapiMessage msg)
        {
            MapiCalendar calendar = msg.ToMapiMessageItem() as MapiCalendar;
            if (calendar == null)
                return false;
            // When the recurrence test is on, an item passes only if IsRecurring equals
            // boolviewFilterRecursive.
            if (ClassForValueStore.boolviewFilterReccurence && calendar.IsRecurring != ClassForValueStore.boolviewFilterRecursive)
                return false;
            return funToCheckFilterStartEnd(calendar.StartDate, calendar.EndDate);
        }

        private bool funToCheckFilterTask(MapiMessage msg)
        {
            MapiTask task = msg.ToMapiMessageItem() as MapiTask;
            // Tasks have no criteria besides the start and due date ranges.
            return task != null && funToCheckFilterStartEnd(task.StartDate, task.DueDate);
        }

        // The start (S) and end or due (E) date ranges of calendar items and tasks.
        private static bool funToCheckFilterStartEnd(DateTime start, DateTime end)
        {
            // The start and end ranges are tested independently, and both must pass when both are
            // on.
            if (ClassForValueStore.boolviewFilterSDate && !funToInRange(start, ClassForValueStore.boolviewFilterSDateFrom, ClassForValueStore.dateFilterSFrom,
                ClassForValueStore.boolviewFilterSDateTo, ClassForValueStore.dateFilterSTo))
                return false;
            return !ClassForValueStore.boolviewFilterEDate || funToInRange(end, ClassForValueStore.boolviewFilterEDateFrom, ClassForValueStore.dateFilterEFrom,
                ClassForValueStore.boolviewFilterEDateTo, ClassForValueStore.dateFilterETo);
        }

        private static bool funToInRange(DateTime date, bool bFrom, DateTime from, bool bTo, DateTime to)
        {
            // The lower bound is midnight of the from day. The upper bound is midnight after the
            // to day and is exclusive. For a to date of 5 March, an item at 5 March 23:59 passes
            // and one at 6 March 00:00 fails.
            return (!bFrom || date >= from.Date) && (!bTo || date < to.Date.AddDays(1));
        }

        private static bool funToContains(string strText, string strFind)
        {
            // A null text counts as empty. A null or empty search string matches everything, since
            // IndexOf of an empty string returns 0.
            return (strText ?? "").IndexOf(strFind ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static string funToRecipients(MapiMessage msg, MapiRecipientType type)
        {
            // With no recipients of the type, the result is empty and only an empty search text
            // matches it.
            return string.Join(" ", msg.Recipients.Where(r => r.RecipientType == type).Select(r => r.EmailAddress));
        }
        #endregion
    }
}
