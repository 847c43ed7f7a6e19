using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        private const string m_IssueExtract = "Extract attachments and e-mail addresses: the four option dialogs and MigrationLevel's run";

        #region Veriables
        // The addresses collected per kind, saved by save_email_addresses.
        public static List<string> EAContact = new List<string>();
        public static List<string> EACalendar = new List<string>();
        public static List<string> EATask = new List<string>();
        public static List<string> EAFrom = new List<string>();
        public static List<string> EATo = new List<string>();
        public static List<string> EABCC = new List<string>();
        public static List<string> EACC = new List<string>();
        public static List<string> EAMH = new List<string>();
        public static List<string> EAMB = new List<string>();
        public static List<string> EAJornal = new List<string>();
        public static List<int> emailAddressesCounter = new List<int>();

        /// <summary>
        /// The address kinds to collect, the address file format and the attachment options,
        /// set by the extraction dialogs. m_bool is the stop flag of this run.
        /// </summary>
        public static bool m_BoolFolderOpened = true;
        public static bool m_BoolContact = false;
        public static bool m_BoolJournal = false;
        public static bool m_BoolCalendar = false;
        public static bool m_BoolTask = false;
        public static bool m_BoolTo = false;
        public static bool m_BoolCC = false;
        public static bool m_BoolBCC = false;
        public static bool m_BoolFrom = false;
        public static bool m_boolWithoutExtension = false;
        public static string m_SaveFormat = "";
        public volatile bool m_bool = false;
        #endregion

        public string strToCreateDirectory(string strDownload, int iTotal)
        {
            return strToCreateDirectory(strDownload, iTotal, objTop);
        }

        private void FindCheckedNodesOthers(List<TreeNode> list, TreeNodeCollection nodes)
        {
            MainFormCustom.FindCheckedNodesOthers(list, nodes);
        }

        // The licence's IV and key; a trial has none.
        private byte[] funToIV()
        {
            return CForLaunchUp.m_AESIV;
        }

        private byte[] funToAESKEY()
        {
            return CForLaunchUp.m_AESKey;
        }

        /// <summary>
        /// Returns the extension with its dot, or "" when there is none. Unlike Path.GetExtension
        /// it never throws on characters that are not allowed in a path.
        /// </summary>
        public string GetExtension(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
                return "";
            int nDot = strPath.LastIndexOf('.');
            if (nDot < 0 || nDot < strPath.LastIndexOf('\\') || nDot == strPath.Length - 1)
                return "";
            return strPath.Substring(nDot);
        }

        public string GetFileNameWithoutExtension(string strPath)
        {
            string strName = strPath.Substring(strPath.LastIndexOf('\\') + 1);
            return strName.Substring(0, strName.Length - GetExtension(strName).Length);
        }

        public string GetDirectoryName(string strPath)
        {
            int nSep = strPath.LastIndexOf('\\');
            return nSep < 0 ? "" : strPath.Substring(0, nSep);
        }

        private void MigrationLevel_Load(object sender, EventArgs e)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void add_address_to_list(string strText, string strCategory)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void save_email_addresses(string strDir)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void save_email_addressescsv(string strDir)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportMBOXFolder(TreeNode tr, string id, string path)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportMBOXFolderAdd(TreeNode tr, string id, string path)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportRecursiveEMLFolderAdd(TreeNode tr, string path)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportRecursiveEMLXFolderAdd(TreeNode tr, string path)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportRecursiveMSGFolderAdd(TreeNode tr, string path)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportRecursiveOLMAdd(TreeNode tr, string id, string path)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportSearchEMLFolderAdd(TreeNode tr)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportSearchEMLXFolderAdd(TreeNode tr)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportSearchMSGFolderAdd(TreeNode tr)
        {
            throw new NotImplementedException(m_IssueExtract);
        }

        private void ExportSearchMSGFolder(TreeNode tr)
        {
            throw new NotImplementedException(m_IssueExtract);
        }
    }
}
