using System;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The e-mail address extraction options for the checked folders; OK runs MigrationLevel.
    /// </summary>
    public partial class ExtractEmailAddresses : Form
    {
        public static bool m_BoolFolderOpen = false;
        // True: one address file per mailbox folder, in a mirrored folder tree.
        public static bool m_BoolOmitStructure = false;
        public static bool m_BoolEmptyFolder = false;

        public ExtractEmailAddresses()
        {
            InitializeComponent();
            textBoxPath.Text = ExtractAttachments.funToShownPath(MainFormCustom.m_MainPath);
            funToEnableFolderOptions();
        }

        // The folder can only be opened at the end when it holds one file per folder (the
        // Done button of MigrationLevel opens it only then).
        private void funToEnableFolderOptions()
        {
            checkBoxOpenFolder.Enabled = checkBoxOneFilePerFolder.Checked;
            if (!checkBoxOneFilePerFolder.Checked)
                checkBoxOpenFolder.Checked = false;
        }

        private void checkBoxOneFilePerFolder_CheckedChanged(object sender, EventArgs e)
        {
            funToEnableFolderOptions();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            ExtractAttachments.funToBrowse(this, textBoxPath);
        }

        /// <summary>
        /// Checks the choices and sets every static the run reads from them. Returns false, after
        /// telling the user why, when a choice is missing.
        /// </summary>
        protected virtual bool funToSetOptions()
        {
            string strPath = ExtractAttachments.funToMainPath(this, textBoxPath.Text);
            if (strPath == null)
                return false;
            CheckBox[] kinds = { checkBoxTo, checkBoxCC, checkBoxBCC, checkBoxFrom, checkBoxContact, checkBoxCalendar, checkBoxTask, checkBoxJournal };
            if (!kinds.Any(c => c.Checked))
            {
                MessageBox.Show(this, "Please select at least one kind of address to extract.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            MainFormCustom.m_MainPath = strPath;
            MigrationLevel.m_BoolTo = checkBoxTo.Checked;
            MigrationLevel.m_BoolCC = checkBoxCC.Checked;
            MigrationLevel.m_BoolBCC = checkBoxBCC.Checked;
            MigrationLevel.m_BoolFrom = checkBoxFrom.Checked;
            MigrationLevel.m_BoolContact = checkBoxContact.Checked;
            MigrationLevel.m_BoolCalendar = checkBoxCalendar.Checked;
            MigrationLevel.m_BoolTask = checkBoxTask.Checked;
            MigrationLevel.m_BoolJournal = checkBoxJournal.Checked;
            MigrationLevel.m_SaveFormat = radioButtonOutlook.Checked ? "outlook" : "csv";
            m_BoolOmitStructure = checkBoxOneFilePerFolder.Checked;
            m_BoolEmptyFolder = checkBoxSkipEmptyFolders.Checked;
            // strToCreateDirectory reads the export's flag.
            Export_Operation.m_BoolEmptyFolder = checkBoxSkipEmptyFolders.Checked;
            m_BoolFolderOpen = checkBoxOpenFolder.Checked;
            return true;
        }

        /// <summary>
        /// Runs the extraction in MigrationLevel, modally, in place of this dialog, which closes
        /// when the run's window does.
        /// </summary>
        protected void buttonOK_Click(object sender, EventArgs e)
        {
            if (!funToSetOptions())
                return;
            Hide();
            using (MigrationLevel formRun = new MigrationLevel())
            {
                formRun.ShowDialog(this);
            }
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
