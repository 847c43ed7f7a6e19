using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The e-mail address extraction options for the selected grid rows; OK runs MigrationLevel.
    /// </summary>
    public class EmailAddressesSelected : Form
    {
        public EmailAddressesSelected()
        {
            throw new NotImplementedException("Extract attachments and e-mail addresses: the four option dialogs and MigrationLevel's run");
        }
    }
}
