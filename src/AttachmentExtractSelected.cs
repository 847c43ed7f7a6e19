using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The attachment extraction options for the selected grid rows; OK runs MigrationLevel. The
    /// choices are those of ExtractAttachments, whose filter statics the run reads, except the
    /// empty-folder one: the attachments of selected rows are saved straight into the folder.
    /// </summary>
    public class AttachmentExtractSelected : ExtractAttachments
    {
        public static new bool m_BoolFolderOpen = false;

        public AttachmentExtractSelected()
        {
            Name = "AttachmentExtractSelected";
            Text = "Extract Attachments from Selected Items";
            checkBoxSkipEmptyFolders.Checked = false;
            checkBoxSkipEmptyFolders.Visible = false;
            checkBoxOpenFolder.Location = checkBoxSkipEmptyFolders.Location;
            funToCloseGap(this, 1, buttonOK, buttonCancel);
        }

        protected override bool funToSetOptions()
        {
            if (!base.funToSetOptions())
                return false;
            m_BoolFolderOpen = checkBoxOpenFolder.Checked;
            return true;
        }
    }
}
