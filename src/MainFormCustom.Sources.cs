using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;
using Redemption;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        #region Add sources
        /// <summary>
        /// Asks for the folder or file of the source kind in the item's Tag and adds it.
        /// </summary>
        private void addSourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string type = (string)((ToolStripMenuItem)sender).Tag;
            string path = null;
            if (type == "Outlook")
            {
                path = Microsoft.VisualBasic.Interaction.InputBox("Outlook profile name:", "EmailXport Tool", "Outlook");
            }
            else if (type == "MBOX File" || type == "OST/PST" || type == "OLM")
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Filter = type == "OST/PST" ? "Outlook data files (*.pst;*.ost)|*.pst;*.ost" : type == "OLM" ? "OLM files (*.olm)|*.olm"
                        : "MBOX files (*.mbox;*.mbx)|*.mbox;*.mbx|All files (*.*)|*.*";
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        path = dlg.FileName;
                }
            }
            else
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    dlg.Description = type.EndsWith(" File") ? "Choose the folder to search for " + type + "s" : "Choose the " + type;
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        path = dlg.SelectedPath;
                }
            }
            if (!string.IsNullOrEmpty(path))
            {
                // The code works with Windows paths; Mono's dialogs give '/' separators.
                funToAddSource(type, path.Replace('/', '\\'));
            }
        }

        /// <summary>
        /// Builds the nodes of a new source off the UI thread, as the node builders expect, then
        /// leaves the empty-tree state once the tree holds a source.
        /// </summary>
        internal Thread funToAddSource(string type, string path)
        {
            Thread t = new Thread(() =>
            {
                if (type == "MBOX File" || type == "MBOX Folder")
                    funToAddNodeFilledMBOX(path, path);
                else if (type == "OST/PST" || type == "OLM" || type == "Outlook")
                    funToAddNodeStore(type, path);
                else if (type.EndsWith(" File"))
                    funToAddNodeFilledFiles(path, type);
                else
                    funToAddNodeFilled(path, path, type);
                this.treeView1.Invoke(new Action(funToShowSources));
            });
            t.IsBackground = true;
            t.Start();
            return t;
        }

        /// <summary>
        /// Adds one root of Type "EML File", "EMLX File" or "MSG File" holding the files of that
        /// kind found in path and its subfolders. Path is the searched folder.
        /// </summary>
        private void funToAddNodeFilledFiles(string path, string type)
        {
            try
            {
                string strKind = type.Split(' ')[0];
                string[] files = new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories)
                    .Where(f => f.Extension.Equals("." + strKind, StringComparison.OrdinalIgnoreCase))
                    .Select(f => f.FullName.Replace('/', '\\')).ToArray();
                if (files.Length == 0)
                {
                    TopMostMessageBox.Show("There is no " + strKind + "'s available in specified Folder.", "EmailXport Tool",
                      MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                string name = funToEditNodeName(path.TrimEnd('\\').Split('\\').Last(), path);
                TreeNode trtoAdd = new TreeNode(name);
                trtoAdd.ImageIndex = trtoAdd.SelectedImageIndex = type == "MSG File" ? 3 : 2;
                trtoAdd.Tag = new FolderIdGetSet { Name = name, Id = "", Path = path, StoreId = "", Type = type, RootID = Guid.NewGuid().ToString(), files = files };
                trtoAdd.ContextMenuStrip = cmsRemove;
                trtoAdd.ToolTipText = "(" + type + ") " + path;
                funToSetNewNodeState(trtoAdd);
                this.treeView1.Invoke(new Action(() => { this.treeView1.Nodes.Add(trtoAdd); }));
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Adds a mail store as roots with its folder tree: a PST/OST or OLM file (path), or each
        /// store of an Outlook profile (path is the profile name, kept in m_ChoosedProfile).
        /// </summary>
        private void funToAddNodeStore(string type, string path)
        {
            try
            {
                List<TreeNode> trRoots = new List<TreeNode>();
                if (type == "OST/PST")
                {
                    using (PersonalStorage pst = PersonalStorage.FromFile(path))
                        trRoots.Add(funToPstNode(path.Split('\\').Last(), pst.RootFolder, path));
                }
                else if (type == "OLM")
                {
                    TreeNode trRoot = new TreeNode(path.Split('\\').Last());
                    trRoot.Tag = new FolderIdGetSet { Name = trRoot.Text, Id = "", Path = path, StoreId = "", Type = "OLM", RootID = path };
                    using (OlmStorage olm = OlmStorage.FromFile(path))
                        foreach (OlmFolder folder in olm.GetFolders())
                            trRoot.Nodes.Add(funToOlmNode(folder, "", path));
                    trRoots.Add(trRoot);
                }
                else
                {
                    if (m_NS == null)
                        m_NS = new RDOSession();
                    if (m_NS.LoggedOn)
                        m_NS.Logoff();
                    m_NS.Logon(path);
                    m_ChoosedProfile = path;
                    for (int i = 1; i <= m_NS.Stores.Count; i++)
                    {
                        RDOStore store = m_NS.Stores[i];
                        trRoots.Add(funToOutlookNode(store.Name, store.IPMRootFolder, store.EntryID));
                    }
                }
                foreach (TreeNode trRoot in trRoots)
                {
                    trRoot.Text = funToEditNodeName(trRoot.Text, path);
                    trRoot.ImageIndex = trRoot.SelectedImageIndex = type == "Outlook" ? 0 : type == "OLM" ? 5 : 1;
                    trRoot.ContextMenuStrip = cmsRemove;
                    trRoot.ToolTipText = "(" + type + ") " + path;
                    funToSetNewNodeState(trRoot);
                    this.treeView1.Invoke(new Action(() => { this.treeView1.Nodes.Add(trRoot); }));
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // A PST folder node: Id is the folder's entry id, Path and RootID the file.
        private TreeNode funToPstNode(string text, FolderInfo folder, string path)
        {
            TreeNode trNode = new TreeNode(text);
            trNode.ImageIndex = trNode.SelectedImageIndex = 1;
            trNode.Tag = new FolderIdGetSet { Name = text, Id = folder.EntryIdString, Path = path, StoreId = "", Type = "OST/PST", RootID = path };
            funToSetNewNodeState(trNode);
            foreach (FolderInfo sub in folder.GetSubFolders())
                trNode.Nodes.Add(funToPstNode(sub.DisplayName, sub, path));
            return trNode;
        }

        // An OLM folder node: Id and RootID are the folder's path in the file with a trailing "\".
        private TreeNode funToOlmNode(OlmFolder folder, string parentId, string path)
        {
            string id = parentId + folder.Name + "\\";
            TreeNode trNode = new TreeNode(folder.Name);
            trNode.ImageIndex = trNode.SelectedImageIndex = 5;
            trNode.Tag = new FolderIdGetSet { Name = folder.Name, Id = id, Path = path, StoreId = "", Type = "OLM", RootID = id };
            funToSetNewNodeState(trNode);
            foreach (OlmFolder sub in folder.SubFolders)
                trNode.Nodes.Add(funToOlmNode(sub, id, path));
            return trNode;
        }

        // An Outlook folder node: Id is the folder's entry id; StoreId and RootID the store's.
        private TreeNode funToOutlookNode(string text, RDOFolder folder, string storeId)
        {
            TreeNode trNode = new TreeNode(text);
            trNode.ImageIndex = trNode.SelectedImageIndex = 0;
            trNode.Tag = new FolderIdGetSet { Name = text, Id = folder.EntryID, Path = "", StoreId = storeId, Type = "Outlook", RootID = storeId };
            funToSetNewNodeState(trNode);
            for (int i = 1; i <= folder.Folders.Count; i++)
                trNode.Nodes.Add(funToOutlookNode(folder.Folders[i].Name, folder.Folders[i], storeId));
            return trNode;
        }

        /// <summary>
        /// Returns one node per subfolder of path that holds files of the type's kind itself or
        /// in a subfolder, each with its own subtree. Every node carries the root's RootID.
        /// </summary>
        private List<TreeNode> funToCollectNode(string pathRoot, string path, string type)
        {
            List<TreeNode> trList = new List<TreeNode>();
            string strPattern = "*." + type.Split(' ')[0].ToLower();
            foreach (DirectoryInfo dir in new DirectoryInfo(path).GetDirectories())
            {
                string strSubPath = path.TrimEnd('\\') + "\\" + dir.Name;
                List<TreeNode> trSubList = funToCollectNode(pathRoot, strSubPath, type);
                if (trSubList.Count == 0 && dir.GetFiles(strPattern).Where(f => f.Extension.Equals(strPattern.Substring(1), StringComparison.OrdinalIgnoreCase)).Count() == 0)
                    continue;
                TreeNode trNode = new TreeNode(dir.Name, trSubList.ToArray());
                trNode.ImageIndex = trNode.SelectedImageIndex = type == "MSG Folder" ? 3 : 2;
                trNode.Tag = new FolderIdGetSet { Name = dir.Name, Id = "", Path = strSubPath, StoreId = "", Type = type, RootID = pathRoot };
                funToSetNewNodeState(trNode);
                trList.Add(trNode);
            }
            return trList;
        }

        /// <summary>
        /// Returns the node of a mailbox source: for a file, an "MBOX File" root; for a folder,
        /// an "MBOX Folder" root with one "MBOX File" child per mailbox in it, or null when it
        /// holds none.
        /// </summary>
        private TreeNode funToCollectNodeMBOX(string pathRoot, string path)
        {
            string name = path.TrimEnd('\\').Split('\\').Last();
            TreeNode trNode = new TreeNode(name);
            trNode.ImageIndex = trNode.SelectedImageIndex = 4;
            trNode.ContextMenuStrip = cmsRemove;
            if (File.Exists(path))
            {
                trNode.Tag = new FolderIdGetSet { Name = name, Id = "", Path = path, StoreId = path, Type = "MBOX File", RootID = pathRoot };
                trNode.ToolTipText = "(MBOX File) " + path;
                return trNode;
            }
            foreach (FileInfo file in new DirectoryInfo(path).GetFiles().OrderBy(f => f.Name))
            {
                if (!funToIsMailbox(file))
                    continue;
                string strFile = path.TrimEnd('\\') + "\\" + file.Name;
                TreeNode trFile = new TreeNode(file.Name);
                trFile.ImageIndex = trFile.SelectedImageIndex = 4;
                trFile.Tag = new FolderIdGetSet { Name = file.Name, Id = "", Path = strFile, StoreId = strFile, Type = "MBOX File", RootID = pathRoot };
                funToSetNewNodeState(trFile);
                trNode.Nodes.Add(trFile);
            }
            if (trNode.Nodes.Count == 0)
                return null;
            trNode.Tag = new FolderIdGetSet { Name = name, Id = "", Path = path, StoreId = "", Type = "MBOX Folder", RootID = pathRoot };
            trNode.ToolTipText = "(MBOX Folder) " + path;
            return trNode;
        }

        /// <summary>
        /// A mailbox is a .mbox or .mbx file, or a file without extension that starts with a
        /// "From " line (as mail clients keep their folders).
        /// </summary>
        private static bool funToIsMailbox(FileInfo file)
        {
            string strExt = file.Extension.ToLower();
            if (strExt == ".mbox" || strExt == ".mbx")
                return true;
            if (strExt != "" || file.Length < 5)
                return false;
            byte[] head = new byte[5];
            using (FileStream fs = file.OpenRead())
                fs.Read(head, 0, 5);
            return System.Text.Encoding.ASCII.GetString(head) == "From ";
        }

        /// <summary>
        /// Returns the display text of a new root: name, or a name made from path when name is
        /// empty (a drive root), made unique among the roots with "(n)", since output folders are
        /// named after it.
        /// </summary>
        private string funToEditNodeName(string name, string path)
        {
            if (name == "")
                name = path.Replace(":", "").Replace("\\", " ").Trim();
            if (name == "")
                name = "Source";
            List<string> texts = new List<string>();
            this.treeView1.Invoke(new Action(() =>
            {
                foreach (TreeNode tn in this.treeView1.Nodes)
                    texts.Add(tn.Text);
            }));
            string strName = name;
            for (int n = 1; texts.Any(t => t.Equals(strName, StringComparison.OrdinalIgnoreCase)); n++)
                strName = name + "(" + n + ")";
            return strName;
        }

        /// <summary>
        /// The main view shows once the tree holds a source, the start panel when it is empty.
        /// </summary>
        private void funToShowSources()
        {
            bool bAny = treeView1.Nodes.Count > 0;
            panelMainBack.Visible = !bAny;
            panelMainLower.Visible = bAny;
            tasksToolStripMenuItem.Enabled = bAny;
            toolStripMenuItemExport.Enabled = bAny;
            funToUpdateCheckButtons();
        }
        #endregion

        #region Check and remove
        /// <summary>
        /// New nodes follow select-all: checked (state 1) while it is active.
        /// </summary>
        private void funToSetNewNodeState(TreeNode node)
        {
            node.Checked = buttonSelectAll.ImageIndex == 2;
            node.StateImageIndex = node.Checked ? 1 : 0;
        }

        /// <summary>
        /// A click on a node's check box checks or unchecks it with its subtree; a right click
        /// selects the node for the context menu.
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                treeView1.SelectedNode = e.Node;
            else if (treeView1.HitTest(e.Location).Location == TreeViewHitTestLocations.StateImage)
                funToCheckNode(e.Node, e.Node.StateImageIndex != 1);
        }

        /// <summary>
        /// Checks or unchecks node and its whole subtree (state 1 or 0). Checked stays each node's
        /// own tick: an ancestor keeps it and only its state follows, 1 when it and every node
        /// below it are ticked, 2 when it is ticked with some node below unticked, else 0.
        /// </summary>
        internal void funToCheckNode(TreeNode node, bool bCheck)
        {
            node.Checked = bCheck;
            CheckUncheckTreeNode(node.Nodes, bCheck);
            funToSetStateFromChecked(node);
            for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
                parent.StateImageIndex = !parent.Checked ? 0 : parent.Nodes.Cast<TreeNode>().All(tn => tn.StateImageIndex == 1) ? 1 : 2;
            funToUpdateCheckButtons();
        }

        private void funToSetStateFromChecked(TreeNode node)
        {
            node.StateImageIndex = node.Checked ? 1 : 0;
            foreach (TreeNode child in node.Nodes)
                funToSetStateFromChecked(child);
        }

        /// <summary>
        /// Sets select-all and remove to 0 when no source is checked, 2 when every source is
        /// wholly checked, else 1.
        /// </summary>
        private void funToUpdateCheckButtons()
        {
            int nChecked = treeView1.Nodes.Cast<TreeNode>().Count(tn => tn.Checked);
            int nFull = treeView1.Nodes.Cast<TreeNode>().Count(tn => tn.StateImageIndex == 1);
            int nIndex = nChecked == 0 ? 0 : nFull == treeView1.Nodes.Count ? 2 : 1;
            buttonSelectAll.ImageIndex = nIndex;
            buttonRemoveAll.ImageIndex = nIndex;
            buttonRemoveAll.Text = nIndex == 0 ? "Select to Remove" : nIndex == 1 ? "Remove Checked" : "Remove All";
        }

        private void cmsRemove_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = treeView1.GetNodeAt(treeView1.PointToClient(Cursor.Position));
            if (node != null)
                treeView1.SelectedNode = node;
        }

        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode != null)
                funToRemoveSource(treeView1.SelectedNode);
        }

        /// <summary>
        /// Removes the source that node belongs to. When the grid shows one of its folders, the
        /// grid and the preview are blanked first.
        /// </summary>
        internal void funToRemoveSource(TreeNode node)
        {
            while (node.Parent != null)
                node = node.Parent;
            TreeNode viewRoot = m_ViewNode;
            while (viewRoot != null && viewRoot.Parent != null)
                viewRoot = viewRoot.Parent;
            if (viewRoot == node)
            {
                string _path = m_TempDirectory + "\\Preview.html";
                File.WriteAllText(_path, "<!DOCTYPE html><html><body></body></html>");
                wB.Url = new Uri("file:///" + new FileInfo(_path).FullName);
                dataGridView1.Rows.Clear();
                labelViewedFolder.Text = "Viewed Folder :";
                labelCountShow.Text = "0 to 0 items of 0";
                buttonBack.Enabled = false;
                buttonForward.Enabled = false;
                m_ViewNode = null;
            }
            treeView1.Nodes.Remove(node);
            funToShowSources();
        }
        #endregion
    }
}
