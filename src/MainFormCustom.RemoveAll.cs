/*
 * Removes loaded sources (the root nodes of treeView1), checks or unchecks the whole tree, and
 * starts an export. The remove handler uses buttonRemoveAll.ImageIndex to pick its mode: remove
 * only the checked roots, clear the whole tree, or ask the user to check something. When the
 * source on view is removed, the preview is reset: Preview.html in m_TempDirectory is rewritten as
 * an empty HTML page, the browser control wB is pointed at it, and the message grid, labels and
 * back/forward buttons are cleared. The export handler collects checked and root nodes and applies
 * file-count and size limits for a licensed, unexpired copy. It then passes the node lists to a
 * modal export dialog through the m_List and m_ListRoot fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Each of the three ImageIndex paths has its own try/catch, which shows the exception text
        /// in a stop box. The outer catch reports anything those inner handlers let through, such
        /// as a failure inside one of their own message boxes.
        /// </summary>
        private void buttonRemoveAll_Click(object sender, EventArgs e)
        {
            try
            {
                // ImageIndex 1 selects the checked-removal path. The same property is set back to
                // 0 once a confirmed removal ends.
                if (buttonRemoveAll.ImageIndex == 1)
                {
                    try
                    {
                        // A No answer skips everything below, so nothing is removed and the
                        // buttons keep their current mode.
                        if (MessageBox.Show(this, "Do you want to remove checked files?", "JalraTia Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // treeNodeCollection is the live root collection of treeView1, not a
                            // snapshot. Every Remove below shrinks it at once and moves each later
                            // root down one position.
                            TreeNodeCollection treeNodeCollection = treeView1.Nodes;
                            // The walk runs from the last root down to the first, because removing
                            // the node at nIndex - 1 leaves the roots still to be visited at their
                            // positions. With roots A, B, C it visits C, then B, then A. With no
                            // roots the loop is skipped and the empty-tree reset further down
                            // runs.
                            int nIndex = treeNodeCollection.Count;
                            while (nIndex > 0)
                            {
                                // Stops reading nodes once the tree is empty, which can happen
                                // after the Outlook branch removes several roots at once. nIndex
                                // still counts down, so the loop ends.
                                if (treeView1.Nodes.Count > 0)
                                {
                                    // Nodes are read by position from the live collection, so
                                    // nIndex must always match the current count of roots still to
                                    // visit.
                                    TreeNode trNode = treeNodeCollection[nIndex - 1];
                                    if (trNode != null)
                                    {
                                        // The Tag is cast directly. A Tag of another type makes
                                        // the cast throw, and a null Tag throws when Type is read
                                        // for a checked root. Either case ends the loop and shows
                                        // the message, and roots already removed stay removed.
                                        FolderIdGetSet folderIdGetSet = (FolderIdGetSet)trNode.Tag;
                                        // A root's own Checked flag decides whether it is removed,
                                        // whatever the state of its children. Unchecked roots are
                                        // kept.
                                        if ((trNode.Level == 0) && trNode.Checked)
                                        {
                                            // The branch is picked by an exact, case-sensitive
                                            // comparison of Type. A checked root whose Type
                                            // matches none of the branches stays in the tree. Each
                                            // branch first tests whether this source is the one on
                                            // view, and the test differs per type.
                                            if (folderIdGetSet.Type == "OST/PST")
                                            {
                                                // A PST/OST source counts as on view only when
                                                // m_ViewFile equals its Path exactly. String == in
                                                // C# is ordinal, so a difference in letter case
                                                // means no match.
                                                if (m_ViewFile == folderIdGetSet.Path)
                                                {
                                                    // The file is deleted and then recreated, so
                                                    // whatever the preview file held before is replaced
                                                    // by an empty page.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    // Right after a successful delete the file no longer
                                                    // exists, so this write always runs. A Delete that
                                                    // fails throws before reaching it.
                                                    if (!File.Exists(_path))
                                                    {
                                                        // StreamWriter creates the file with its default
                                                        // UTF-8 encoding. Close flushes the single line to
                                                        // disk before the browser is pointed at it, so the
                                                        // page it loads is complete.
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    // Invoke runs each delegate synchronously on the
                                                    // thread that owns wB, which from this click handler
                                                    // is the UI thread itself. The three calls run in
                                                    // order: set the address, refresh, then show the
                                                    // control.
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    // Nothing is on view after the reset, so the grid is
                                                    // emptied, the count label reads "0 to 0 items of 0"
                                                    // and both navigation buttons are disabled.
                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                // The node is removed whether or not it was on view.
                                                // Removing it also removes its whole subtree from
                                                // the tree.
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "Outlook")
                                            {
                                                // For Outlook sources the on-view test checks only
                                                // the view type. No store or root id is compared, so
                                                // any Outlook view is blanked.
                                                if (m_ViewType == "Outlook")
                                                {
                                                    // Same blank-page reset as in the PST/OST branch.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                // Roots are copied into a separate list first and
                                                // removed from that list, so the removals don't
                                                // happen while treeView1.Nodes itself is being
                                                // enumerated.
                                                List<TreeNode> m_ListFind = new List<TreeNode>();
                                                foreach (TreeNode tn in treeView1.Nodes)
                                                {
                                                    if (tn.Level == 0)
                                                    {
                                                        m_ListFind.Add(tn);
                                                    }
                                                }
                                                if (m_ListFind.Count > 0)
                                                {
                                                    // Every Outlook root is removed here, checked or
                                                    // not, including trNode itself. Example: with roots
                                                    // A (Outlook), B (PST) and C (Outlook, checked),
                                                    // nIndex is 3. A is at index 0, which is below 2, so
                                                    // nIndex drops to 2 and A is removed. C is now at
                                                    // index 1, which is not below 1, so it is removed
                                                    // without a change. The decrement at the loop end
                                                    // gives 1, so B at index 0 is visited next.
                                                    for (int i = 0; i < m_ListFind.Count; i++)
                                                    {
                                                        FolderIdGetSet folderIdGetSet1 = (FolderIdGetSet)m_ListFind[i].Tag;
                                                        if (folderIdGetSet1.Type == "Outlook")
                                                        {
                                                            // nIndex drops once per extra removed root
                                                            // before the current one, so the backward walk
                                                            // stays in step with the shrinking collection.
                                                            if (m_ListFind[i].Index < nIndex - 1)
                                                                nIndex--;
                                                            // Index is read before each removal, so it already
                                                            // reflects any Outlook roots removed earlier in this
                                                            // loop.
                                                            treeView1.Nodes.Remove(m_ListFind[i]);
                                                        }
                                                    }
                                                }
                                            }
                                            else if (folderIdGetSet.Type == "MBOX File")
                                            {
                                                // MBOX File sources match on view type plus StoreId
                                                // against m_ViewStoreID. The folder and file-set
                                                // types below compare RootID instead.
                                                if (m_ViewType == "MBOX File" && folderIdGetSet.StoreId == m_ViewStoreID)
                                                {
                                                    // Same blank-page reset as above, used only when
                                                    // this store is the one on view.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                // The node is removed whether or not it was on view.
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "MBOX Folder")
                                            {
                                                // An MBOX Folder also counts as on view when the
                                                // view type is MBOX File, provided its RootID equals
                                                // m_ViewRootID.
                                                if ((m_ViewType == "MBOX Folder" || m_ViewType == "MBOX File") && folderIdGetSet.RootID == m_ViewRootID)
                                                {
                                                    // Same blank-page reset as above.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                // The node is removed whether or not it was on view.
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "EML Folder")
                                            {
                                                // EML, MSG and EMLX folder sources each match only
                                                // on their own view type together with a RootID
                                                // equal to m_ViewRootID.
                                                if (m_ViewType == "EML Folder" && folderIdGetSet.RootID == m_ViewRootID)
                                                {
                                                    // Same blank-page reset as above.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                // The node is removed whether or not it was on view.
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "MSG Folder")
                                            {
                                                // A MSG folder counts as on view only under view
                                                // type "MSG Folder", so a matching RootID seen under
                                                // another type does not blank the page.
                                                if (m_ViewType == "MSG Folder" && folderIdGetSet.RootID == m_ViewRootID)
                                                {
                                                    // Same blank-page reset as above.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "EMLX Folder")
                                            {
                                                // An EMLX folder matches under view type "EMLX
                                                // Folder" with an equal RootID.
                                                if (m_ViewType == "EMLX Folder" && folderIdGetSet.RootID == m_ViewRootID)
                                                {
                                                    // Same blank-page reset as above.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "EML File")
                                            {
                                                // A file-set source is previewed under its own Type
                                                // as the view type.
                                                if (m_ViewType == "EML File" && folderIdGetSet.RootID == m_ViewRootID)
                                                {
                                                    // Same blank-page reset as above, used only when the
                                                    // EML file set is on view.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "EMLX File")
                                            {
                                                // An EMLX file set matches under its own Type and an
                                                // equal RootID.
                                                if (m_ViewType == "EMLX File" && folderIdGetSet.RootID == m_ViewRootID)
                                                {
                                                    // Same blank-page reset as above.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "MSG File")
                                            {
                                                // A MSG file set matches under its own Type and an
                                                // equal RootID.
                                                if (m_ViewType == "MSG File" && folderIdGetSet.RootID == m_ViewRootID)
                                                {
                                                    // Same blank-page reset as above.
                                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                    {
                                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                                    }
                                                    string _path = m_TempDirectory + "\\Preview.html";
                                                    if (!File.Exists(_path))
                                                    {
                                                        StreamWriter sw = new StreamWriter(_path);
                                                        sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                                        sw.Close();
                                                    }

                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                                    wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                                    wB.Invoke(new Action(() => { wB.Show(); }));

                                                    dataGridView1.Rows.Clear();
                                                    labelViewedFolder.Text = "Viewed Folder :";
                                                    labelCountShow.Text = "0 to 0 items of 0";
                                                    buttonBack.Enabled = false;
                                                    buttonForward.Enabled = false;
                                                }
                                                // The node is removed whether or not it was on view.
                                                treeView1.Nodes.Remove(trNode);
                                            }
                                            else if (folderIdGetSet.Type == "OLM")
                                            {
                                                // An OLM file blanks the view when one of its
                                                // folders is shown, as a single removal does.
                                                funToRemoveSource(trNode);
                                            }
                                        }
                                    }
                                }
                                // Runs on every pass, whether the root was removed, kept or
                                // unreadable. The Outlook branch may already have lowered nIndex
                                // for roots removed ahead of this one.
                                nIndex--;
                            }

                            // The button modes are reset after every confirmed removal, even when
                            // checked roots of an unrecognised type stayed in the tree.
                            buttonRemoveAll.ImageIndex = 0;
                            buttonSelectAll.ImageIndex = 0;
                            buttonRemoveAll.Text = "Select to Remove";

                            // The form returns to its start state only when no roots are left.
                            // Otherwise the remaining sources stay, and the preview was reset only
                            // if a branch above found the removed source on view.
                            if (treeView1.Nodes.Count <= 0)
                            {
                                // Blank-page reset once more, because the last source is gone.
                                if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                {
                                    File.Delete(m_TempDirectory + "\\Preview.html");
                                }
                                string _path = m_TempDirectory + "\\Preview.html";
                                if (!File.Exists(_path))
                                {
                                    StreamWriter sw = new StreamWriter(_path);
                                    sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                    sw.Close();
                                }

                                System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                                wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                                wB.Invoke(new Action(() => { wB.Refresh(); }));
                                wB.Invoke(new Action(() => { wB.Show(); }));

                                dataGridView1.Rows.Clear();
                                labelViewedFolder.Text = "Viewed Folder :";
                                labelCountShow.Text = "0 to 0 items of 0";
                                buttonBack.Enabled = false;
                                buttonForward.Enabled = false;

                                // Clearing an already empty collection has no effect. The panels
                                // then go back to the start layout, and disabling both menu items
                                // keeps tasks and export from being chosen with nothing loaded.
                                treeView1.Nodes.Clear();
                                panelMainBack.Visible = true;
                                panelMainLower.Visible = false;
                                tasksToolStripMenuItem.Enabled = false;
                                toolStripMenuItemExport.Enabled = false;
                                buttonRemoveAll.ImageIndex = 0;
                                buttonSelectAll.ImageIndex = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // When an exception is caught here, nodes removed before it stay removed
                        // and the button modes are not reset, so ImageIndex is still 1.
                        MessageBox.Show(this, ex.Message, "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
                else if (buttonRemoveAll.ImageIndex == 2)
                {
                    try
                    {
                        // ImageIndex 2 means every node is checked, so the whole tree is cleared
                        // after a Yes answer.
                        if (MessageBox.Show(this, "Do you want to remove all the files?", "JalraTia Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // Same blank-page reset as in the per-type branches, run whatever is
                            // on view, since every source goes.
                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                            {
                                File.Delete(m_TempDirectory + "\\Preview.html");
                            }
                            string _path = m_TempDirectory + "\\Preview.html";
                            if (!File.Exists(_path))
                            {
                                StreamWriter sw = new StreamWriter(_path);
                                sw.WriteLine("<!DOCTYPE html><html><body></body></html>");
                                sw.Close();
                            }

                            System.IO.FileInfo fInfo = new System.IO.FileInfo(_path);
                            wB.Invoke(new Action(() => { wB.Url = new Uri("file:///" + fInfo.FullName); }));
                            wB.Invoke(new Action(() => { wB.Refresh(); }));
                            wB.Invoke(new Action(() => { wB.Show(); }));

                            dataGridView1.Rows.Clear();
                            labelViewedFolder.Text = "Viewed Folder :";
                            labelCountShow.Text = "0 to 0 items of 0";
                            buttonBack.Enabled = false;
                            buttonForward.Enabled = false;

                            // All roots are cleared in one call instead of being walked, so no
                            // per-type handling runs on this path, including funToRemoveSource.
                            treeView1.Nodes.Clear();
                            panelMainBack.Visible = true;
                            panelMainLower.Visible = false;
                            tasksToolStripMenuItem.Enabled = false;
                            toolStripMenuItemExport.Enabled = false;
                            buttonRemoveAll.ImageIndex = 0;
                            buttonSelectAll.ImageIndex = 0;
                            // On this path the button text is reset only inside the Yes branch. A
                            // No answer leaves the tree and all button state unchanged.
                            buttonRemoveAll.Text = "Select to Remove";
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
                else
                {
                    // Any other ImageIndex, including 0, only shows an information prompt and
                    // changes nothing.
                    try
                    {
                        MessageBox.Show(this, "Please check at least one item to remove.", "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        //Core sub method to Check/Uncheck all the treenode
        private void CheckUncheckTreeNode(TreeNodeCollection trNodeCollection, bool isCheck)
        {
            try
            {
                // Works depth-first: each node gets its new state before the walk descends into
                // its children, and the recursion goes as deep as the tree. An empty collection
                // does nothing. Exceptions are swallowed without a message, so a failure stops the
                // walk where it happened, with earlier nodes changed and later ones not.
                foreach (TreeNode tn in trNodeCollection)
                {
                    tn.Checked = isCheck;
                    if (tn.Nodes.Count > 0)
                    {
                        CheckUncheckTreeNode(tn.Nodes, isCheck);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The whole tree gets its new state first. Then each root goes through
        /// funToSetStateFromChecked, and funToUpdateCheckButtons runs last, so both helpers see the
        /// final check state.
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            // Checks every node when select-all is not active yet, else unchecks them all.
            bool isCheck = buttonSelectAll.ImageIndex != 2;
            // The recursive call reaches every level, not just the roots.
            CheckUncheckTreeNode(treeView1.Nodes, isCheck);
            foreach (TreeNode tn in treeView1.Nodes)
            {
                funToSetStateFromChecked(tn);
            }
            funToUpdateCheckButtons();
        }

        /// <summary>
        /// Empty handler: clicking grid cell content triggers no action here.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Empty handler: the tree panel does no custom painting.
        /// </summary>
        private void panelTreeview_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Empty handler: choosing the tasks menu item runs nothing here.
        /// </summary>
        private void tasksToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Export proceeds only if at least one node is checked and, for a licensed unexpired copy,
        /// the selection fits the remaining file and size allowance. The node lists are then stored
        /// in fields and a modal export dialog opens.
        /// </summary>
        private void toolStripMenuItemExport_Click(object sender, EventArgs e)
        {
            try
            {
                // Both fields are cleared first, so any early return or exception before the
                // dialog leaves them null rather than holding nodes from an earlier export.
                m_List = null;
                m_ListRoot = null;

                //To check if atleast one item is check to continue
                List<TreeNode> m_FindCheckedNodes = new List<TreeNode>();
                // The helper fills m_FindCheckedNodes from the whole tree. An empty result ends
                // the export with the prompt below, before any license check.
                FindCheckedNodes(m_FindCheckedNodes, treeView1.Nodes);

                List<TreeNode> m_RootNodesFile = new List<TreeNode>();
                List<TreeNode> m_RootNodesSize = new List<TreeNode>();
                FindRootNodesForFile(m_RootNodesFile, treeView1.Nodes);
                FindRootNodesForSize(m_RootNodesSize, treeView1.Nodes);

                List<TreeNode> m_CheckedNodesFile = new List<TreeNode>();
                List<TreeNode> m_CheckedNodesSize = new List<TreeNode>();

                // Nothing checked: the export stops here and both fields stay null.
                if (m_FindCheckedNodes.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                //To check if atleast one item is check for license limit, if exceeds then request to take license
                if (CForLaunchUp.m_bFreeVersion == true)
                {
                    // The trial notice is only informational, and the export carries on. The count
                    // and size limits below apply only to a licensed copy that has not expired.
                    MessageBox.Show(this, "Trial version allows to export 25 items per folder. \nTo export complete data, purchase the full license.", "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // The same helper fills the checked file-root and size-root lists. fSize is
                // computed from the full size-root list.
                FindCheckedRootNodesFile(m_CheckedNodesFile, m_RootNodesFile);
                FindCheckedRootNodesFile(m_CheckedNodesSize, m_RootNodesSize);
                long fSize = FindCheckedRootNodesSize(m_RootNodesSize);

                // Roots whose RootID is already in m_UsedFiles were counted before and are not
                // counted again. Example: 3 checked roots, one of them already used, gives
                // nCountRoots 2.
                int nCountRoots = m_CheckedNodesFile.Count;
                if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                {
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        foreach (TreeNode tn in m_CheckedNodesFile)
                        {
                            FolderIdGetSet folderIdGetSet = (FolderIdGetSet)tn.Tag;
                            if (CForLaunchUp.m_UsedFiles.Contains(folderIdGetSet.RootID) == true)
                            {
                                nCountRoots = nCountRoots - 1;
                            }
                        }
                    }

                    // The 1024L literals make the multiplication run in long. A total of 5 gives
                    // 5,368,709,120 bytes, which is beyond the range of int. m_UsedSize is
                    // subtracted from this directly, so it is in bytes too.
                    long TotalGB = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;

                    // The export is blocked when there are more new roots than files left, or
                    // fewer bytes left than fSize. Example: 10 licensed files with 8 used leaves
                    // 2, so 3 new roots are refused.
                    if (nCountRoots > (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) || ((TotalGB - CForLaunchUp.m_UsedSize) < fSize))
                    {
                        // When either allowance is exactly zero, the user gets a plain stop
                        // message with no offer to buy.
                        if (((CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) == 0) || ((TotalGB - CForLaunchUp.m_UsedSize) == 0))
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "JalraTia Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        else
                        {
                            // Each step uses integer division and truncates. 1,610,612,736 bytes
                            // left shows as 1,572,864 KB, 1,536 MB and 1 GB.
                            long fSizeKB = (TotalGB - CForLaunchUp.m_UsedSize) / 1024;
                            long fSizeMB = fSizeKB / 1024;
                            long fSizeGB = fSizeMB / 1024;
                            DialogResult result = MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count).ToString() + " files and [" + fSizeKB + "KB= " + fSizeMB + "MB= " + fSizeGB + "GB].\nNeed to buy the license for additional files.\nDo you want to buy?", "JalraTia Tool",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                            if (result == DialogResult.Yes)
                            {
                                // A Yes answer opens the purchase page through the shell. The
                                // export ends after either answer.
                                System.Diagnostics.Process.Start("https://www.vendor.example/email-exporter/buy-online.html");
                            }
                            return;
                        }
                    }
                }

                //procees to select format if atleast one item is checked
                m_List = m_FindCheckedNodes;
                // m_ListRoot holds the checked file roots followed by the checked size roots, in
                // that order.
                m_ListRoot = new List<TreeNode>();
                m_ListRoot.AddRange(m_CheckedNodesFile);
                m_ListRoot.AddRange(m_CheckedNodesSize);
                // If m_PS is set, it is disposed before the dialog opens.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                // The dialog is created only after m_List and m_ListRoot are filled.
                ExportFileDialogMain exportFile = new ExportFileDialogMain();
                // The dialog is modal, so this handler waits until it closes. Any failure in this
                // method is shown in a message box.
                exportFile.ShowDialog();
                // A form shown with ShowDialog is hidden, not disposed, when the user closes it,
                // so this Dispose call is what releases it.
                exportFile.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure in the checks or the dialog ends the export with its message shown.
                MessageBox.Show(this, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
    }
}
