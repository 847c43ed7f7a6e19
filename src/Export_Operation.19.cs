using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        private const string m_IssueExport = "Export the checked folders: ExportFileDialogMain, Export_Operation's run, and the writers behind it";

        // objTop owns the message boxes that the worker raises through Invoke.
        private Form objTop;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelMigratingFolder;
        private System.Windows.Forms.ToolTip toolTip1;
        public int iProcessing;
        // The source PST being read, and the destination PST being written.
        private PersonalStorage m_PS = null;
        private PersonalStorage m_PSDes = null;
        private OlmStorage m_OLM = null;

        public Export_Operation()
        {
            InitializeComponent();
            objTop = this;
            m_BoolFolderOpened = true;
        }

        private void MigrationLevel_Load(object sender, EventArgs e)
        {
            throw new NotImplementedException(m_IssueExport);
        }

        private void MigrationLevel_FormClosing(object sender, FormClosingEventArgs e)
        {
            throw new NotImplementedException(m_IssueExport);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException(m_IssueExport);
        }

        private void progressBar1_Click(object sender, EventArgs e)
        {
        }

        // The folder, path and log helpers are MigrationLevel's and MainFormCustom's, shared here.
        public string strToCreateDirectory(string strDownload, int iTotal)
        {
            return MigrationLevel.strToCreateDirectory(strDownload, iTotal, objTop);
        }

        public string funToMakeDirAcceptable(string strPath)
        {
            return MigrationLevel.funToMakeDirAcceptable(strPath);
        }

        public void WriteLog(string strLog)
        {
            MigrationLevel.WriteLog(strLog);
        }

        private void FindCheckedNodes(List<TreeNode> list, TreeNodeCollection nodes)
        {
            MainFormCustom.FindCheckedNodes(list, nodes);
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
    }
}
