using System;
using System.IO;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The export options dialog: format, destination and the options the export reads; OK runs
    /// Export_Operation.
    /// </summary>
    public partial class ExportFileDialogMain : Form
    {
        // The formats in the order the list shows them; each is the m_Choosed value the export
        // code tests.
        internal static readonly string[] m_Formats = { "PST", "MBOX", "PDF", "DOC", "DOCX", "HTML", "MHT", "EML", "MSG" };

        // The file naming patterns of FunToReturnNameType, by index 0 to 8.
        internal static readonly string[] m_NamingPatterns =
        {
            "Subject",
            "Subject_dd-MM-yyyy",
            "Sender_Subject_yyyy-MM-dd",
            "Sender_Subject_dd-MM-yyyy",
            "dd-MM-yyyy_Sender_Subject",
            "yyyy-MM-dd_Sender_Subject",
            "yyyy-MM-dd-HH-mm-ss_Subject",
            "Sender_yyyy-MM-dd-HH-mm-ss",
            "MM-dd-yyyy_Subject_Sender"
        };

        public ExportFileDialogMain()
        {
            InitializeComponent();
            comboBoxFormat.Items.AddRange(m_Formats);
            comboBoxNaming.Items.AddRange(m_NamingPatterns);
            comboBoxNaming.SelectedIndex = 0;
            dateTimePickerFrom.Value = DateTime.Today.AddMonths(-1);
            dateTimePickerTo.Value = DateTime.Today;
            funToEnableOptions();
        }

        /// <summary>
        /// Only the options the chosen format reads can be set: naming and attachments belong to
        /// the file formats, the split to PST; the dates follow their check boxes.
        /// </summary>
        private void funToEnableOptions()
        {
            string strFormat = comboBoxFormat.SelectedItem as string;
            bool bFiles = strFormat != null && strFormat != "PST" && strFormat != "MBOX";
            comboBoxNaming.Enabled = bFiles;
            labelNaming.Enabled = bFiles;
            checkBoxSaveAttachment.Enabled = bFiles;
            checkBoxSplitPST.Enabled = strFormat == "PST";
            numericUpDownSplitSize.Enabled = strFormat == "PST" && checkBoxSplitPST.Checked;
            dateTimePickerFrom.Enabled = checkBoxDateFrom.Checked;
            dateTimePickerTo.Enabled = checkBoxDateTo.Checked;
        }

        private void comboBoxFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            funToEnableOptions();
        }

        private void checkBoxOption_CheckedChanged(object sender, EventArgs e)
        {
            funToEnableOptions();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Choose the folder the export writes into.";
                if (Directory.Exists(textBoxDestination.Text))
                    dlg.SelectedPath = textBoxDestination.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    textBoxDestination.Text = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Checks the choices, stores every option the export reads (all of them, every time,
        /// because they are static and outlive the run), then runs the export modally and closes.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            string strFormat = comboBoxFormat.SelectedItem as string;
            if (strFormat == null)
            {
                MessageBox.Show(this, "Please choose the format to export to.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The export code joins paths with '\', so the destination is kept in that form
            // (MONO_IOMAP lets such paths work off Windows) and without a closing separator.
            string strPath = textBoxDestination.Text.Trim().Replace('/', '\\').TrimEnd('\\');
            // The code also splits paths at '\' and joins the parts again, which drops an empty
            // first part: off Windows a path rooted at '/' keeps that '/', or it would turn
            // relative.
            if (Path.DirectorySeparatorChar == '/' && strPath.StartsWith("\\"))
                strPath = "/" + strPath.TrimStart('\\');
            if (strPath == "" || strPath == "/")
            {
                MessageBox.Show(this, "Please choose the destination folder.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                Directory.CreateDirectory(strPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The destination folder cannot be created: " + ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            bool bFiles = strFormat != "PST" && strFormat != "MBOX";
            if (checkBoxDateFrom.Checked && checkBoxDateTo.Checked && dateTimePickerFrom.Value.Date > dateTimePickerTo.Value.Date)
            {
                MessageBox.Show(this, "The From date is after the To date.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            MainFormCustom.m_Choosed = strFormat;
            MainFormCustom.m_MainPath = strPath;
            Export_Operation.m_FileNamingIndex = bFiles && comboBoxNaming.SelectedIndex >= 0 ? comboBoxNaming.SelectedIndex : 0;
            Export_Operation.m_BoolSaveAttachment = bFiles && checkBoxSaveAttachment.Checked;
            Export_Operation.m_BoolSplitPST = strFormat == "PST" && checkBoxSplitPST.Checked;
            // FileSize rounds down to whole GB, so a size below 1 would split at every check.
            Export_Operation.m_FileSplitAt = Math.Max(1, (int)numericUpDownSplitSize.Value);
            // The filter compares whole times: From starts its day, To ends its day.
            Export_Operation.m_BoolFilterFrom = checkBoxDateFrom.Checked;
            Export_Operation.m_DateFilterFrom = dateTimePickerFrom.Value.Date;
            Export_Operation.m_BoolFilterTo = checkBoxDateTo.Checked;
            Export_Operation.m_DateFilterTo = dateTimePickerTo.Value.Date.AddDays(1).AddTicks(-1);
            Export_Operation.m_BoolEmptyFolder = checkBoxSkipEmptyFolders.Checked;
            Export_Operation.m_BoolFolderOpen = checkBoxOpenFolder.Checked;

            this.Hide();
            using (Export_Operation objExport = new Export_Operation())
            {
                objExport.ShowDialog();
            }
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
