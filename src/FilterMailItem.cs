/*
 * Shows the mail filter dialog as rows built by FilterDialog, each filled from the matching
 * ClassForValueStore flag and value, and on Apply copies every row back into those same fields
 * through StoreCriteria. The two choice rows store each answer as a pair of complementary flags.
 * Reset clears only flags, leaving texts and dates for the next time the dialog opens with stored
 * values.
 */
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The mail filter dialog: sender, recipients, subject and body texts, read state,
    /// attachments and a delivery date range.
    /// </summary>
    public class FilterMailItem : FilterDialog
    {
        private CheckBox checkFrom, checkTo, checkCC, checkBCC, checkSubject, checkBody, checkRead, checkAttachment, checkDate, checkDateFrom, checkDateTo;
        private TextBox textFrom, textTo, textCC, textBCC, textSubject, textBody;
        private RadioButton radioRead, radioHasAttachment;
        private DateTimePicker dateFrom, dateTo;

        public FilterMailItem() : base("Filter Mail Items")
        {
            checkFrom = AddText("From", ClassForValueStore.boolviewFilterFrom, ClassForValueStore.strFilterFrom, out textFrom);
            checkTo = AddText("To", ClassForValueStore.boolviewFilterTo, ClassForValueStore.strFilterTo, out textTo);
            checkCC = AddText("CC", ClassForValueStore.boolviewFilterCC, ClassForValueStore.strFilterCC, out textCC);
            checkBCC = AddText("BCC", ClassForValueStore.boolviewFilterBCC, ClassForValueStore.strFilterBCC, out textBCC);
            checkSubject = AddText("Subject", ClassForValueStore.boolviewFilterSubject, ClassForValueStore.strFilterSubject, out textSubject);
            checkBody = AddText("Body", ClassForValueStore.boolviewFilterBody, ClassForValueStore.strFilterBody, out textBody);
            // "Read" is selected unless the stored Unread flag is set, so after ClearCriteria sets
            // both flags false the dialog opens on "Read".
            checkRead = AddChoice("Read state", ClassForValueStore.boolviewFilterReadUnread, "Read", "Unread", !ClassForValueStore.boolviewFilterUnread, out radioRead);
            // The same rule applies here: "Has attachment" is picked unless NoAttachment was
            // stored as true.
            checkAttachment = AddChoice("Attachments", ClassForValueStore.boolviewFilterAttachment, "Has attachment", "No attachment", !ClassForValueStore.boolviewFilterNoAttachment, out radioHasAttachment);
            // The from and to dates each have their own check box, so a range can be open at
            // either end; while the filter status is "New", both pickers start at today.
            checkDate = AddDates("Date", ClassForValueStore.boolviewFilterDate, ClassForValueStore.boolviewFilterDateFrom, ClassForValueStore.dateFilterFrom,
                ClassForValueStore.boolviewFilterDateTo, ClassForValueStore.dateFilterTo, out checkDateFrom, out dateFrom, out checkDateTo, out dateTo);
        }

        protected override void StoreCriteria()
        {
            ClassForValueStore.boolviewFilterFrom = checkFrom.Checked;
            ClassForValueStore.boolviewFilterTo = checkTo.Checked;
            ClassForValueStore.boolviewFilterCC = checkCC.Checked;
            ClassForValueStore.boolviewFilterBCC = checkBCC.Checked;
            ClassForValueStore.boolviewFilterSubject = checkSubject.Checked;
            ClassForValueStore.boolviewFilterBody = checkBody.Checked;
            // Texts are stored even for unchecked rows, so they reappear if the row is switched on
            // later.
            ClassForValueStore.strFilterFrom = textFrom.Text;
            ClassForValueStore.strFilterTo = textTo.Text;
            ClassForValueStore.strFilterCC = textCC.Text;
            ClassForValueStore.strFilterBCC = textBCC.Text;
            ClassForValueStore.strFilterSubject = textSubject.Text;
            ClassForValueStore.strFilterBody = textBody.Text;
            ClassForValueStore.boolviewFilterReadUnread = checkRead.Checked;
            // The pair is written together, so exactly one of Read and Unread is true after Apply;
            // for example, choosing Unread stores Read false and Unread true.
            ClassForValueStore.boolviewFilterRead = radioRead.Checked;
            ClassForValueStore.boolviewFilterUnread = !radioRead.Checked;
            ClassForValueStore.boolviewFilterAttachment = checkAttachment.Checked;
            ClassForValueStore.boolviewFilterHasAttachment = radioHasAttachment.Checked;
            ClassForValueStore.boolviewFilterNoAttachment = !radioHasAttachment.Checked;
            ClassForValueStore.boolviewFilterDate = checkDate.Checked;
            ClassForValueStore.boolviewFilterDateFrom = checkDateFrom.Checked;
            ClassForValueStore.boolviewFilterDateTo = checkDateTo.Checked;
            // .Date cuts the picker's time to midnight, so only the day takes part in the range.
            ClassForValueStore.dateFilterFrom = dateFrom.Value.Date;
            ClassForValueStore.dateFilterTo = dateTo.Value.Date;
        }

        protected override void ClearCriteria()
        {
            ClassForValueStore.boolviewFilterFrom = ClassForValueStore.boolviewFilterTo = ClassForValueStore.boolviewFilterCC = false;
            ClassForValueStore.boolviewFilterBCC = ClassForValueStore.boolviewFilterSubject = ClassForValueStore.boolviewFilterBody = false;
            // Clearing both answers of each pair, as well as the row flag, leaves neither answer
            // set until the next Apply.
            ClassForValueStore.boolviewFilterReadUnread = ClassForValueStore.boolviewFilterRead = ClassForValueStore.boolviewFilterUnread = false;
            ClassForValueStore.boolviewFilterAttachment = ClassForValueStore.boolviewFilterHasAttachment = ClassForValueStore.boolviewFilterNoAttachment = false;
            ClassForValueStore.boolviewFilterDate = ClassForValueStore.boolviewFilterDateFrom = ClassForValueStore.boolviewFilterDateTo = false;
        }
    }
}
