using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Redemption;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {

        #region Shared state
        // Checked roots that a task walks: file-count roots first, then size roots.
        public static List<TreeNode> m_ListRoot;
        // Every checked node at any depth.
        public static List<TreeNode> m_List;
        // The chosen task or export format.
        public static string m_Choosed = "";
        // The output root folder, set by the task dialogs.
        public static string m_MainPath = "";
        public static string m_TempDirectory;
        public static string m_logFilePath;
        public static RDOSession m_NS;
        public static string m_ChoosedProfile = "";
        public static DataGridViewSelectedRowCollection m_DGV_Selected;
        // What the grid shows: the viewed node's Type, its source file, store and root.
        public static string m_ViewType = "";
        public static string m_ViewFile = "";
        public static string m_ViewStoreID = "";
        public static string m_ViewRootID = "";
        // Set by the filter dialogs: Apply sets m_BoolFilter, Reset sets m_ResetFilter.
        public static bool m_BoolFilter;
        public static bool m_ResetFilter;
        private string m_ViewFolder = "";
        private TreeNode m_ViewNode;
        private PersonalStorage m_PS;
        // True while a filter or reset worker runs.
        private volatile bool m_instanceBool;
        private Semaphore smp = new Semaphore(1, 1);
        #endregion

        public MainFormCustom()
        {
            InitializeComponent();
            m_TempDirectory = Path.Combine(Path.GetTempPath(), "EmailXport");
            Directory.CreateDirectory(m_TempDirectory);
            m_logFilePath = Path.Combine(m_TempDirectory, "Log", "EmailXport.log");
            m_ViewType = "";
            ClassForValueStore.M_FilterStatus = "New";
        }

        /// <summary>
        /// Draws a check box picture: 0 empty, 1 ticked, 2 partly (a filled square).
        /// </summary>
        private static Bitmap CheckBoxImage(int nState)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.White, 2, 2, 12, 12);
                g.DrawRectangle(Pens.DimGray, 2, 2, 11, 11);
                if (nState == 1)
                {
                    using (Pen pen = new Pen(Color.Black, 2))
                    {
                        g.DrawLines(pen, new[] { new Point(4, 8), new Point(7, 11), new Point(12, 4) });
                    }
                }
                else if (nState == 2)
                {
                    g.FillRectangle(Brushes.Black, 5, 5, 6, 6);
                }
            }
            return bmp;
        }

        #region Tree selection
        /// <summary>
        /// Adds every checked node at any depth, in tree order.
        /// </summary>
        public static void FindCheckedNodes(List<TreeNode> list, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked)
                {
                    list.Add(node);
                }
                FindCheckedNodes(list, node.Nodes);
            }
        }

        /// <summary>
        /// Adds, in tree order, the nodes whose own items a non-PST task handles: a fully checked
        /// node (state 1) is added without its subtree, which its recursive exporter walks itself;
        /// a partly checked node (state 2) is added and its subtree searched on.
        /// </summary>
        public static void FindCheckedNodesOthers(List<TreeNode> list, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.StateImageIndex == 1)
                {
                    list.Add(node);
                }
                else
                {
                    if (node.StateImageIndex == 2)
                    {
                        list.Add(node);
                    }
                    FindCheckedNodesOthers(list, node.Nodes);
                }
            }
        }

        /// <summary>
        /// Adds the roots counted by file against the licence: mail stores and mailbox files.
        /// </summary>
        private void FindRootNodesForFile(List<TreeNode> list, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                string strType = ((FolderIdGetSet)node.Tag).Type;
                if (strType == "Outlook" || strType == "OST/PST" || strType == "OLM" || strType == "MBOX File" || strType == "MBOX Folder")
                {
                    list.Add(node);
                }
            }
        }

        /// <summary>
        /// Adds the roots counted by size against the licence: EML, EMLX and MSG folders and file
        /// sets.
        /// </summary>
        private void FindRootNodesForSize(List<TreeNode> list, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                string strType = ((FolderIdGetSet)node.Tag).Type;
                if (strType.EndsWith(" Folder") && strType != "MBOX Folder" || strType.EndsWith(" File") && strType != "MBOX File")
                {
                    list.Add(node);
                }
            }
        }

        /// <summary>
        /// Copies the roots that take part in a task: those checked themselves or holding a
        /// checked descendant.
        /// </summary>
        private void FindCheckedRootNodesFile(List<TreeNode> dest, List<TreeNode> roots)
        {
            foreach (TreeNode root in roots)
            {
                List<TreeNode> checkedNodes = new List<TreeNode>();
                FindCheckedNodes(checkedNodes, root.Nodes);
                if (root.Checked || checkedNodes.Count > 0)
                {
                    dest.Add(root);
                }
            }
        }

        /// <summary>
        /// Returns the bytes of the mail files in the checked part of the given size roots.
        /// </summary>
        private long FindCheckedRootNodesSize(List<TreeNode> roots)
        {
            long lSize = 0;
            foreach (TreeNode root in roots)
            {
                lSize += CheckedNodeSize(root);
            }
            return lSize;
        }

        private long CheckedNodeSize(TreeNode node)
        {
            FolderIdGetSet folderIdGetSet = (FolderIdGetSet)node.Tag;
            long lSize = 0;
            if (node.Checked)
            {
                if (folderIdGetSet.files != null)
                {
                    foreach (string strFile in folderIdGetSet.files)
                    {
                        lSize += new FileInfo(strFile).Length;
                    }
                }
                else
                {
                    // A fully checked folder is exported with its whole directory tree.
                    string strPattern = "*." + folderIdGetSet.Type.Split(' ')[0].ToLower();
                    SearchOption option = node.StateImageIndex == 1 ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                    foreach (FileInfo file in new DirectoryInfo(folderIdGetSet.Path).GetFiles(strPattern, option))
                    {
                        lSize += file.Length;
                    }
                    if (node.StateImageIndex == 1)
                    {
                        return lSize;
                    }
                }
            }
            foreach (TreeNode child in node.Nodes)
            {
                lSize += CheckedNodeSize(child);
            }
            return lSize;
        }
        #endregion
    }
}
