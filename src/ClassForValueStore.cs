/*
 * Holds the filter state as process-wide statics, so all readers and writers share one copy. The
 * values outlive any single dialog and last until the process ends or something overwrites them.
 * Nothing here keeps the fields consistent with each other, for example a From date not after its
 * To date.
 */
using System;

namespace BelsaNor
{
    /// <summary>
    /// The view filter's state. M_FilterStatus is "New" for a newly opened folder, whose filter
    /// starts empty; any other value keeps the earlier choices for the filter dialogs. Each flag
    /// switches one criterion on; the values beside them are the criteria's texts and dates.
    /// </summary>
    public static class ClassForValueStore
    {
        public static string M_FilterStatus = "New";

        /// <summary>
        /// Every flag starts false because C# zeroes unset static bools, so no criterion applies
        /// until one is switched on.
        /// </summary>
        public static bool boolviewFilterFrom;
        public static bool boolviewFilterTo;
        public static bool boolviewFilterCC;
        public static bool boolviewFilterBCC;
        public static bool boolviewFilterSubject;
        public static bool boolviewFilterBody;
        public static bool boolviewFilterReadUnread;
        public static bool boolviewFilterRead;
        public static bool boolviewFilterUnread;
        public static bool boolviewFilterAttachment;
        public static bool boolviewFilterHasAttachment;
        public static bool boolviewFilterNoAttachment;
        public static bool boolviewFilterDate;
        public static bool boolviewFilterDateFrom;
        public static bool boolviewFilterDateTo;
        public static bool boolviewFilterRecursive;
        public static bool boolviewFilterNRecursive;
        public static bool boolviewFilterReccurence;
        public static bool boolviewFilterSDate;
        public static bool boolviewFilterSDateTo;
        public static bool boolviewFilterSDateFrom;
        public static bool boolviewFilterEDate;
        public static bool boolviewFilterEDateTo;
        public static bool boolviewFilterEDateFrom;
        public static bool boolviewFilterName;
        public static bool boolviewFilterEmail;

        /// <summary>
        /// The texts start as empty strings rather than null, so they can be compared or tested
        /// without a null check.
        /// </summary>
        public static string strFilterFrom = "";
        public static string strFilterTo = "";
        public static string strFilterCC = "";
        public static string strFilterBCC = "";
        public static string strFilterSubject = "";
        public static string strFilterBody = "";
        public static string strFilterName = "";
        public static string strFilterEmail = "";
        /// <summary>
        /// DateTime.Today is read once, when the class is first used, so in a session that runs
        /// past midnight these defaults keep the earlier day.
        /// </summary>
        public static DateTime dateFilterFrom = DateTime.Today;
        public static DateTime dateFilterTo = DateTime.Today;
        public static DateTime dateFilterSFrom = DateTime.Today;
        public static DateTime dateFilterSTo = DateTime.Today;
        public static DateTime dateFilterEFrom = DateTime.Today;
        public static DateTime dateFilterETo = DateTime.Today;
    }
}
