using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The attachment extraction options for the checked folders; OK runs MigrationLevel.
    /// </summary>
    public partial class ExtractAttachments : Form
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
            InitializeComponent();
            textBoxPath.Text = funToShownPath(MainFormCustom.m_MainPath);
            funToEnableFilter();
        }

        /// <summary>
        /// m_MainPath as the user types it: the platform's separators.
        /// </summary>
        internal static string funToShownPath(string strMainPath)
        {
            return (strMainPath ?? "").Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The chosen folder in the program's own form (the one m_MainPath holds): '\' separators
        /// and no trailing separator. Returns null, after telling the user why, when no full path
        /// was given.
        /// </summary>
        internal static string funToMainPath(Form owner, string strTyped)
        {
            string strPath = (strTyped ?? "").Trim();
            bool bFullPath = strPath.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.IsPathRooted(strPath);
            strPath = strPath.Replace('/', '\\').TrimEnd('\\');
            // A drive or file-system root alone is refused too: every output path is m_MainPath
            // plus '\' and the folder's path.
            if (!bFullPath || strPath == "" || strPath.EndsWith(":"))
            {
                MessageBox.Show(owner, "Please choose the folder to save the extracted data in.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            return strPath;
        }

        /// <summary>
        /// The extensions typed in the box, separated by ';', ',' or spaces, each with one leading
        /// dot: "pdf; *.TXT" gives ".pdf" and ".TXT". Repeats (in any case) are left out.
        /// </summary>
        internal static List<string> funToExtensions(string strTyped)
        {
            List<string> lstExt = new List<string>();
            foreach (string strPart in (strTyped ?? "").Split(new[] { ';', ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string strExt = "." + strPart.Trim().TrimStart('*').TrimStart('.');
                if (strExt.Length > 1 && !lstExt.Any(e => e.Equals(strExt, StringComparison.OrdinalIgnoreCase)))
                    lstExt.Add(strExt);
            }
            return lstExt;
        }

        private void funToEnableFilter()
        {
            radioButtonInclude.Enabled = checkBoxFilter.Checked;
            radioButtonExclude.Enabled = checkBoxFilter.Checked;
            textBoxExtensions.Enabled = checkBoxFilter.Checked;
        }

        private void checkBoxFilter_CheckedChanged(object sender, EventArgs e)
        {
            funToEnableFilter();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            funToBrowse(this, textBoxPath);
        }

        /// <summary>
        /// Lets the user pick the output folder for textBoxPath, starting at the one typed there.
        /// </summary>
        internal static void funToBrowse(Form owner, TextBox textBoxPath)
        {
            using (FolderBrowserDialog dlgFolder = new FolderBrowserDialog())
            {
                dlgFolder.Description = "Choose the folder to save the extracted data in.";
                if (Directory.Exists(textBoxPath.Text))
                    dlgFolder.SelectedPath = textBoxPath.Text;
                if (dlgFolder.ShowDialog(owner) == DialogResult.OK)
                    textBoxPath.Text = dlgFolder.SelectedPath;
            }
        }

        /// <summary>
        /// Closes the gap that hidden option rows leave: the buttons and the window's bottom move
        /// up by nRows rows.
        /// </summary>
        internal static void funToCloseGap(Form form, int nRows, params Button[] buttons)
        {
            foreach (Button button in buttons)
                button.Top -= 23 * nRows;
            form.ClientSize = new System.Drawing.Size(form.ClientSize.Width, form.ClientSize.Height - 23 * nRows);
        }

        /// <summary>
        /// Checks the choices and sets every static the run reads from them. Returns false, after
        /// telling the user why, when a choice is missing.
        /// </summary>
        protected virtual bool funToSetOptions()
        {
            string strPath = funToMainPath(this, textBoxPath.Text);
            if (strPath == null)
                return false;
            List<string> lstExt = funToExtensions(textBoxExtensions.Text);
            if (checkBoxFilter.Checked && lstExt.Count == 0)
            {
                MessageBox.Show(this, "Please enter the extensions to filter by, for example .pdf; .docx", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            MainFormCustom.m_MainPath = strPath;
            m_BoolFilter = checkBoxFilter.Checked;
            m_BoolInclude = radioButtonInclude.Checked;
            m_BoolExclude = !radioButtonInclude.Checked;
            m_ExtFilter = lstExt;
            m_BoolEmptyFolder = checkBoxSkipEmptyFolders.Checked;
            // strToCreateDirectory reads the export's flag.
            Export_Operation.m_BoolEmptyFolder = checkBoxSkipEmptyFolders.Checked;
            m_BoolFolderOpen = checkBoxOpenFolder.Checked;
            MigrationLevel.m_boolWithoutExtension = checkBoxWithoutExtension.Checked;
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
