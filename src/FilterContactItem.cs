using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The contact filter dialog, answering as FilterMailItem does.
    /// </summary>
    public class FilterContactItem : Form
    {
        public FilterContactItem()
        {
            throw new NotImplementedException("Filter the viewed folder: the four filter dialogs and the filter routines");
        }
    }
}
