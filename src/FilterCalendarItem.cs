/*
 * Builds the calendar filter dialog from FilterDialog rows and moves their values to and from
 * ClassForValueStore: the constructors fill the rows from stored flags and dates, Apply calls
 * StoreCriteria to write them back, and Reset calls ClearCriteria. The protected constructor
 * builds only the start and end date rows, so FilterTaskItem reuses it with a "Due" label and the
 * same stored fields. The public constructor also adds the recurrence row.
 */
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The calendar filter dialog: recurring or not, and start and end date ranges.
    /// </summary>
    public class FilterCalendarItem : FilterDialog
    {
        private CheckBox checkRecurrence, checkStart, checkStartFrom, checkStartTo, checkEnd, checkEndFrom, checkEndTo;
        private RadioButton radioRecurring;
        private DateTimePicker dateStartFrom, dateStartTo, dateEndFrom, dateEndTo;

        /// <summary>
        /// The chained constructor runs first, so the recurrence row is added below the start and
        /// end rows. "Recurring" is selected unless the stored not-recurring flag is set, so after
        /// ClearCriteria sets both flags false the dialog opens on "Recurring".
        /// </summary>
        public FilterCalendarItem() : this("Filter Calendar Items", "End")
        {
            checkRecurrence = AddChoice("Recurrence", ClassForValueStore.boolviewFilterReccurence, "Recurring", "Not recurring", !ClassForValueStore.boolviewFilterNRecursive, out radioRecurring);
        }

        protected FilterCalendarItem(string strTitle, string strEnd) : base(strTitle)
        {
            checkStart = AddDates("Start", ClassForValueStore.boolviewFilterSDate, ClassForValueStore.boolviewFilterSDateFrom, ClassForValueStore.dateFilterSFrom,
                ClassForValueStore.boolviewFilterSDateTo, ClassForValueStore.dateFilterSTo, out checkStartFrom, out dateStartFrom, out checkStartTo, out dateStartTo);
            checkEnd = AddDates(strEnd, ClassForValueStore.boolviewFilterEDate, ClassForValueStore.boolviewFilterEDateFrom, ClassForValueStore.dateFilterEFrom,
                ClassForValueStore.boolviewFilterEDateTo, ClassForValueStore.dateFilterETo, out checkEndFrom, out dateEndFrom, out checkEndTo, out dateEndTo);
        }

        protected override void StoreCriteria()
        {
            // This is null when only the protected constructor built the dialog, as FilterTaskItem
            // does, because then there is no recurrence row to read.
            if (checkRecurrence != null)
            {
                ClassForValueStore.boolviewFilterReccurence = checkRecurrence.Checked;
                ClassForValueStore.boolviewFilterRecursive = radioRecurring.Checked;
                ClassForValueStore.boolviewFilterNRecursive = !radioRecurring.Checked;
            }
            ClassForValueStore.boolviewFilterSDate = checkStart.Checked;
            ClassForValueStore.boolviewFilterSDateFrom = checkStartFrom.Checked;
            ClassForValueStore.boolviewFilterSDateTo = checkStartTo.Checked;
            // .Date drops the time of day, so a picker value of 14:30 on some day is stored as
            // midnight of that day.
            ClassForValueStore.dateFilterSFrom = dateStartFrom.Value.Date;
            ClassForValueStore.dateFilterSTo = dateStartTo.Value.Date;
            ClassForValueStore.boolviewFilterEDate = checkEnd.Checked;
            ClassForValueStore.boolviewFilterEDateFrom = checkEndFrom.Checked;
            ClassForValueStore.boolviewFilterEDateTo = checkEndTo.Checked;
            ClassForValueStore.dateFilterEFrom = dateEndFrom.Value.Date;
            ClassForValueStore.dateFilterETo = dateEndTo.Value.Date;
        }

        protected override void ClearCriteria()
        {
            // Only the on/off flags are reset and the stored dates keep their values; the
            // recurrence flags are cleared here even for the task dialog.
            ClassForValueStore.boolviewFilterReccurence = ClassForValueStore.boolviewFilterRecursive = ClassForValueStore.boolviewFilterNRecursive = false;
            ClassForValueStore.boolviewFilterSDate = ClassForValueStore.boolviewFilterSDateFrom = ClassForValueStore.boolviewFilterSDateTo = false;
            ClassForValueStore.boolviewFilterEDate = ClassForValueStore.boolviewFilterEDateFrom = ClassForValueStore.boolviewFilterEDateTo = false;
        }
    }
}
