using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The calendar filter dialog, answering as FilterMailItem does.
    /// </summary>
    public class FilterCalendarItem : Form
    {
        public FilterCalendarItem()
        {
            throw new NotImplementedException("Filter the viewed folder: the four filter dialogs and the filter routines");
        }
    }
}
