using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The attachment extraction options for the selected grid rows; OK runs MigrationLevel.
    /// </summary>
    public class AttachmentExtractSelected : Form
    {
        public static bool m_BoolFolderOpen = false;

        public AttachmentExtractSelected()
        {
            throw new NotImplementedException("Extract attachments and e-mail addresses: the four option dialogs and MigrationLevel's run");
        }
    }
}
