using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The task filter dialog, answering as FilterMailItem does.
    /// </summary>
    public class FilterTaskItem : Form
    {
        public FilterTaskItem()
        {
            throw new NotImplementedException("Filter the viewed folder: the four filter dialogs and the filter routines");
        }
    }
}
