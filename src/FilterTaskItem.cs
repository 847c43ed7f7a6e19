namespace BelsaNor
{
    /// <summary>
    /// The task filter dialog: start and due date ranges, kept in the calendar's start and end
    /// criteria.
    /// </summary>
    public class FilterTaskItem : FilterCalendarItem
    {
        public FilterTaskItem() : base("Filter Tasks", "Due")
        {
        }
    }
}
