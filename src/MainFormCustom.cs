/*
 * Adds top-level nodes to treeView1 for folders of EML, EMLX or MSG files and for MBOX sources,
 * and briefly swaps two labels. For the folder types, funToCollectNode first gathers child nodes.
 * If any come back, a node holding them is added. If none do, the folder's own files with the
 * matching extension are counted, and a childless node is added only when that count is above
 * zero. Each folder node built here carries a FolderIdGetSet in its Tag, the cmsRemove menu, and a
 * checked state taken from buttonSelectAll's image. Nodes are built on the calling thread and
 * attached only through treeView1.Invoke, while errors are logged and shown rather than passed to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Handles only the three type strings tested below, compared exactly and case-sensitively.
        /// Any other value falls through every branch and does nothing, with no message shown.
        /// </summary>
        public void funToAddNodeFilled(string pathRoot, string path, string type)
        {

            try
            {

                if (type == "EML Folder")
                {

                    // The list is used only for its Count and as the new node's children. A null
                    // result would throw at Count and end in the catch, so no node is added.
                    List<TreeNode> trSubList = funToCollectNode(pathRoot, path, type);

                    // Takes the last backslash-separated segment as the display name. For example,
                    // C:\Mail\Inbox gives Inbox, while a path ending in a backslash gives an empty
                    // last segment.
                    string[] patharr = path.Split('\\');

                    string name = patharr[patharr.Length - 1];
                    // The edited name is used both as the node text and as FolderIdGetSet.Name, so
                    // the two stay identical.
                    string nodeName = funToEditNodeName(name, path);

                    if (trSubList.Count > 0)
                    {
                        TreeNode trtoAdd = new TreeNode(nodeName);
                        // The state image starts at 0 and is replaced below by the select-all
                        // check. Image 2 marks EML and EMLX folders, and MSG folders use image 3.
                        trtoAdd.StateImageIndex = 0;
                        trtoAdd.ImageIndex = 2;
                        trtoAdd.SelectedImageIndex = 2;

                        // The Tag is the record attached to the node. Here Name, Path, Type and
                        // RootID describe the folder, and Type repeats the branch's type string.
                        FolderIdGetSet folderIdGetSet = new FolderIdGetSet();
                        folderIdGetSet.Name = nodeName;
                        folderIdGetSet.Id = "";
                        folderIdGetSet.Path = path;
                        folderIdGetSet.StoreId = "";
                        folderIdGetSet.Type = "EML Folder";
                        folderIdGetSet.RootID = pathRoot;
                        trtoAdd.Tag = folderIdGetSet;

                        // Right-clicking the node opens cmsRemove, and the tooltip shows the
                        // folder type followed by the full path.
                        trtoAdd.ContextMenuStrip = cmsRemove;
                        trtoAdd.ToolTipText = "(EML Folder) " + path;

                        // The children are attached before the node joins treeView1, so the whole
                        // subtree appears with the single Nodes.Add below. Checked is set on this
                        // node only, and the children keep whatever state funToCollectNode gave
                        // them.
                        trtoAdd.Nodes.AddRange(trSubList.ToArray());

                        // buttonSelectAll's image index acts as the select-all flag. At image 2
                        // the new node starts checked with state image 1; otherwise it starts
                        // unchecked with state image 0.
                        if (buttonSelectAll.ImageIndex == 2)
                        {
                            trtoAdd.StateImageIndex = 1;
                            trtoAdd.Checked = true;
                        }
                        else
                        {
                            trtoAdd.StateImageIndex = 0;
                            trtoAdd.Checked = false;
                        }

                        // Invoke runs the add on the thread that owns treeView1 and blocks until
                        // it finishes. So the node is in the tree before this method returns.
                        this.treeView1.Invoke(new Action(() =>
                        {
                            this.treeView1.Nodes.Add(trtoAdd);
                        }));
                    }
                    else
                    {
                        // The search is non-recursive. Only files directly in this folder count,
                        // since subfolders were already covered by funToCollectNode. GetFiles
                        // throws for a missing or inaccessible folder, and that lands in the catch
                        // below, so nothing is added and the error is shown.
                        DirectoryInfo dir = new DirectoryInfo(path);
                        // On Windows, a search pattern with a three-letter extension also matches
                        // longer extensions, so *.eml returns .emlx files too. The Where keeps
                        // exact .eml matches, ignoring case. For example, a.eml and b.emlx are
                        // both returned, but fileCount is 1.
                        int fileCount = dir.GetFiles("*.eml").Where(f => f.Extension.Equals(".eml", StringComparison.OrdinalIgnoreCase)).Count();
                        if (fileCount > 0)
                        {
                            if (fileCount > 0)
                            {
                                TreeNode trtoAdd = new TreeNode(nodeName);
                                trtoAdd.StateImageIndex = 0;
                                trtoAdd.ImageIndex = 2;
                                trtoAdd.SelectedImageIndex = 2;

                                FolderIdGetSet folderIdGetSet = new FolderIdGetSet();
                                folderIdGetSet.Name = nodeName;
                                folderIdGetSet.Id = "";
                                folderIdGetSet.Path = path;
                                folderIdGetSet.StoreId = "";
                                folderIdGetSet.Type = "EML Folder";
                                folderIdGetSet.RootID = pathRoot;
                                trtoAdd.Tag = folderIdGetSet;

                                trtoAdd.ContextMenuStrip = cmsRemove;
                                trtoAdd.ToolTipText = "(EML Folder) " + path;
                                if (buttonSelectAll.ImageIndex == 2)
                                {
                                    trtoAdd.StateImageIndex = 1;
                                    trtoAdd.Checked = true;
                                }
                                else
                                {
                                    trtoAdd.StateImageIndex = 0;
                                    trtoAdd.Checked = false;
                                }

                                this.treeView1.Invoke(new Action(() =>
                                {
                                    this.treeView1.Nodes.Add(trtoAdd);
                                }));
                            }
                        }
                        else
                        {
                            // Reached when there are no child nodes and no .eml files, so no node
                            // is added. The box is shown from the current thread, not through
                            // Invoke.
                            TopMostMessageBox.Show("There is no EML's available in specified Folder.", "EmailXport Tool",
                              MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
                else if (type == "EMLX Folder")
                {

                    // Same flow as the EML branch, but for EMLX folders with their own tooltip,
                    // message and Type string.
                    List<TreeNode> trSubList = funToCollectNode(pathRoot, path, type);

                    string[] patharr = path.Split('\\');

                    string name = patharr[patharr.Length - 1];
                    string nodeName = funToEditNodeName(name, path);

                    if (trSubList.Count > 0)
                    {
                        TreeNode trtoAdd = new TreeNode(nodeName);
                        trtoAdd.StateImageIndex = 0;
                        trtoAdd.ImageIndex = 2;
                        trtoAdd.SelectedImageIndex = 2;

                        FolderIdGetSet folderIdGetSet = new FolderIdGetSet();
                        folderIdGetSet.Name = nodeName;
                        folderIdGetSet.Id = "";
                        folderIdGetSet.Path = path;
                        folderIdGetSet.StoreId = "";
                        folderIdGetSet.Type = "EMLX Folder";
                        folderIdGetSet.RootID = pathRoot;
                        trtoAdd.Tag = folderIdGetSet;

                        trtoAdd.ContextMenuStrip = cmsRemove;
                        trtoAdd.ToolTipText = "(EMLX Folder) " + path;

                        trtoAdd.Nodes.AddRange(trSubList.ToArray());

                        if (buttonSelectAll.ImageIndex == 2)
                        {
                            trtoAdd.StateImageIndex = 1;
                            trtoAdd.Checked = true;
                        }
                        else
                        {
                            trtoAdd.StateImageIndex = 0;
                            trtoAdd.Checked = false;
                        }


                        this.treeView1.Invoke(new Action(() =>
                        {
                            this.treeView1.Nodes.Add(trtoAdd);
                        }));
                    }
                    else
                    {
                        DirectoryInfo dir = new DirectoryInfo(path);
                        // The count here is the raw length of the pattern match, with no extension
                        // filter afterwards.
                        int fileCount = dir.GetFiles("*.emlx").Length;
                        if (fileCount > 0)
                        {
                            if (fileCount > 0)
                            {
                                TreeNode trtoAdd = new TreeNode(nodeName);
                                trtoAdd.StateImageIndex = 0;
                                trtoAdd.ImageIndex = 2;
                                trtoAdd.SelectedImageIndex = 2;

                                FolderIdGetSet folderIdGetSet = new FolderIdGetSet();
                                folderIdGetSet.Name = nodeName;
                                folderIdGetSet.Id = "";
                                folderIdGetSet.Path = path;
                                folderIdGetSet.StoreId = "";
                                folderIdGetSet.Type = "EMLX Folder";
                                folderIdGetSet.RootID = pathRoot;
                                trtoAdd.Tag = folderIdGetSet;

                                trtoAdd.ContextMenuStrip = cmsRemove;
                                trtoAdd.ToolTipText = "(EMLX Folder) " + path;
                                // When the image index is not 2, nothing is assigned here. The
                                // node keeps StateImageIndex 0 from above and Checked stays at the
                                // TreeNode default of false, which is the same result as the other
                                // branches.
                                if (buttonSelectAll.ImageIndex == 2)
                                {
                                    if (buttonSelectAll.ImageIndex == 2)
                                    {
                                        trtoAdd.StateImageIndex = 1;
                                        trtoAdd.Checked = true;
                                    }
                                    else
                                    {
                                        trtoAdd.StateImageIndex = 0;
                                        trtoAdd.Checked = false;
                                    }
                                }

                                this.treeView1.Invoke(new Action(() =>
                                {
                                    this.treeView1.Nodes.Add(trtoAdd);
                                }));
                            }
                        }
                        else
                        {
                            TopMostMessageBox.Show("There is no EMLX's available in specified Folder.", "EmailXport Tool",
                              MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
                else if (type == "MSG Folder")
                {

                    // Same flow as the EML branch for MSG folders, except that image index 3 is
                    // used.
                    List<TreeNode> trSubList = funToCollectNode(pathRoot, path, type);

                    string[] patharr = path.Split('\\');

                    string name = patharr[patharr.Length - 1];
                    string nodeName = funToEditNodeName(name, path);

                    if (trSubList.Count > 0)
                    {
                        TreeNode trtoAdd = new TreeNode(nodeName);
                        trtoAdd.StateImageIndex = 0;
                        trtoAdd.ImageIndex = 3;
                        trtoAdd.SelectedImageIndex = 3;

                        FolderIdGetSet folderIdGetSet = new FolderIdGetSet();
                        folderIdGetSet.Name = nodeName;
                        folderIdGetSet.Id = "";
                        folderIdGetSet.Path = path;
                        folderIdGetSet.StoreId = "";
                        folderIdGetSet.Type = "MSG Folder";
                        folderIdGetSet.RootID = pathRoot;
                        trtoAdd.Tag = folderIdGetSet;

                        trtoAdd.ContextMenuStrip = cmsRemove;
                        trtoAdd.ToolTipText = "(MSG Folder) " + path;
                        trtoAdd.Nodes.AddRange(trSubList.ToArray());

                        if (buttonSelectAll.ImageIndex == 2)
                        {
                            trtoAdd.StateImageIndex = 1;
                            trtoAdd.Checked = true;
                        }
                        else
                        {
                            trtoAdd.StateImageIndex = 0;
                            trtoAdd.Checked = false;
                        }

                        this.treeView1.Invoke(new Action(() =>
                        {
                            this.treeView1.Nodes.Add(trtoAdd);
                        }));
                    }
                    else
                    {
                        DirectoryInfo dir = new DirectoryInfo(path);
                        // As in the EMLX branch, this counts pattern matches directly without
                        // filtering by exact extension.
                        int fileCount = dir.GetFiles("*.msg").Length;
                        if (fileCount > 0)
                        {
                            if (fileCount > 0)
                            {
                                TreeNode trtoAdd = new TreeNode(nodeName);
                                trtoAdd.StateImageIndex = 0;
                                trtoAdd.ImageIndex = 3;
                                trtoAdd.SelectedImageIndex = 3;

                                FolderIdGetSet folderIdGetSet = new FolderIdGetSet();
                                folderIdGetSet.Name = nodeName;
                                folderIdGetSet.Id = "";
                                folderIdGetSet.Path = path;
                                folderIdGetSet.StoreId = "";
                                folderIdGetSet.Type = "MSG Folder";
                                folderIdGetSet.RootID = pathRoot;
                                trtoAdd.Tag = folderIdGetSet;

                                trtoAdd.ContextMenuStrip = cmsRemove;
                                trtoAdd.ToolTipText = "(MSG Folder) " + path;

                                if (buttonSelectAll.ImageIndex == 2)
                                {
                                    trtoAdd.StateImageIndex = 1;
                                    trtoAdd.Checked = true;
                                }
                                else
                                {
                                    trtoAdd.StateImageIndex = 0;
                                    trtoAdd.Checked = false;
                                }

                                this.treeView1.Invoke(new Action(() =>
                                {
                                    this.treeView1.Nodes.Add(trtoAdd);
                                }));
                            }
                        }
                        else
                        {
                            TopMostMessageBox.Show("There is no MSG's available in specified Folder.", "EmailXport Tool",
                              MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the branches above ends here, so the caller never sees it.
                // Causes include GetFiles on a missing folder, a null list, or an Invoke on a
                // disposed tree. The log entry joins the timestamp, message, stack trace and a
                // separator line before the message box shows the error text.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Unlike the folder types, the whole node is built by funToCollectNodeMBOX. A null result
        /// is treated as nothing found.
        /// </summary>
        public void funToAddNodeFilledMBOX(string pathRoot, string path)
        {
            try
            {
                TreeNode trSub = funToCollectNodeMBOX(pathRoot, path);

                if (trSub != null)
                {
                    // Uses the same select-all rule as the folder nodes: image 2 means checked
                    // with state image 1, otherwise unchecked with state image 0.
                    if (buttonSelectAll.ImageIndex == 2)
                    {
                        trSub.StateImageIndex = 1;
                        trSub.Checked = true;
                    }
                    else
                    {
                        trSub.StateImageIndex = 0;
                        trSub.Checked = false;
                    }
                    // The returned text is trimmed and then passed with the full path through
                    // funToEditNodeName, so MBOX nodes get the same name treatment as folder
                    // nodes.
                    trSub.Text = funToEditNodeName(trSub.Text.Trim(), path);
                    // The add is done through Invoke so it runs on treeView1's thread. Invoke
                    // blocks until the node is attached.
                    this.treeView1.Invoke(new Action(() =>
                    {
                        this.treeView1.Nodes.Add(trSub);
                    }));
                }
                else
                {
                    // Shown from the current thread when funToCollectNodeMBOX returns null; no
                    // node is added in that case.
                    TopMostMessageBox.Show("There is no MBOX File's available in specified Folder.", "EmailXport Tool",
                      MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // Same handling as the folder method: the error is logged with its stack trace,
                // then shown, and never rethrown.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }



        /// <summary>
        /// Shows label1A in place of label2A for about three seconds, then restores label2A.
        /// Thread.Sleep blocks the calling thread for that time, so calling this on the UI thread
        /// would freeze the form.
        /// </summary>
        public void WorkerMethod()
        {
            // Waiting on smp means concurrent calls take turns, as far as smp's count allows, so
            // their label swaps overlap less. The matching Release is in the finally block.
            smp.WaitOne();
            try
            {
                // Each label change goes through that label's Invoke, because this method is meant
                // to run away from the thread that owns the controls.
                label2A.Invoke(new Action(() =>
                {
                    label2A.Visible = false;
                }));
                label1A.Invoke(new Action(() =>
                {
                    label1A.Visible = true;
                }));
                // The pause happens outside any Invoke, so the UI thread stays free while label1A
                // is visible.
                Thread.Sleep(3000);
                label1A.Invoke(new Action(() =>
                {
                    label1A.Visible = false;
                }));

                // If an earlier Invoke throws, this step is skipped and label2A may stay hidden.
                label2A.Invoke(new Action(() =>
                {
                    label2A.Visible = true;
                }));
            }
            catch (Exception ex)
            {
                // The exception text is stored in a local and not used further, so nothing reaches
                // the caller or the log.
                string str = ex.Message;
            }
            finally
            {
                // Release sits in finally so smp is returned even when an Invoke throws. Otherwise
                // later callers would wait on it.
                smp.Release();
            }
        }
    }
}
