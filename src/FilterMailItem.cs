using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The mail filter dialog: Apply stores the criteria in ClassForValueStore and sets MainFormCustom.m_BoolFilter, Reset sets MainFormCustom.m_ResetFilter.
    /// </summary>
    public class FilterMailItem : Form
    {
        public FilterMailItem()
        {
            throw new NotImplementedException("Filter the viewed folder: the four filter dialogs and the filter routines");
        }
    }
}
