using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The attachment extraction options for the checked folders; OK runs MigrationLevel.
    /// </summary>
    public class ExtractAttachments : Form
    {
        public static bool m_BoolFolderOpen = false;
        public static bool m_BoolFilter = false;
        public static bool m_BoolInclude = false;
        public static bool m_BoolExclude = false;
        public static bool m_BoolEmptyFolder = false;
        // Extensions with a leading dot, e.g. ".pdf".
        public static List<string> m_ExtFilter = new List<string>();

        public ExtractAttachments()
        {
            throw new NotImplementedException("Extract attachments and e-mail addresses: the four option dialogs and MigrationLevel's run");
        }
    }
}
