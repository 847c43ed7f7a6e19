using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The e-mail address extraction options for the checked folders; OK runs MigrationLevel.
    /// </summary>
    public class ExtractEmailAddresses : Form
    {
        public static bool m_BoolFolderOpen = false;
        // True: one address file per mailbox folder, in a mirrored folder tree.
        public static bool m_BoolOmitStructure = false;
        public static bool m_BoolEmptyFolder = false;

        public ExtractEmailAddresses()
        {
            throw new NotImplementedException("Extract attachments and e-mail addresses: the four option dialogs and MigrationLevel's run");
        }
    }
}
