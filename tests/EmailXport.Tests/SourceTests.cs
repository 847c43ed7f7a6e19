/*
 * Drives the main form through adding each kind of disk source, then through ticking and removing
 * sources, and reads the results off the node texts, the FolderIdGetSet tags and the state of
 * buttons, labels and panels. Each test builds its files in a fresh temporary folder and runs on
 * the STA thread of Ui.Run with a MainWindow. Each funToAddSource call returns a worker thread,
 * and Wait pumps the UI until that thread ends, so the tree is complete before any assert runs.
 * Paths go through Win because the form stores and compares backslash paths.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static BelsaNor.Tests.MailFiles;

namespace BelsaNor.Tests
{
    public class SourceTests
    {
        /// <summary>
        /// Casts the node's tag; a tag of any other type makes the cast throw, which fails the
        /// test.
        /// </summary>
        private static FolderIdGetSet Tag(TreeNode node) { return (FolderIdGetSet)node.Tag; }

        /// <summary>
        /// Returns the texts in collection order, so the asserts below check order as well as
        /// content.
        /// </summary>
        private static string[] Texts(TreeNodeCollection nodes) { return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray(); }

        [Fact]
        public void EachKindOfDiskSourceIsAddedAsItsTree()
        {
            // The layout includes three things that must not become nodes: a message lying in the
            // EML root itself, a folder with no mail, and plain .txt files beside the mail.
            string root = NewFolder();
            string eml = Path.Combine(root, "eml"), mboxDir = Path.Combine(root, "mboxdir"), set = Path.Combine(root, "set");
            Write(eml, "top.eml", Eml("alice@example.com", "Top"));
            Write(Path.Combine(eml, "Inbox", "Sub"), "s1.eml", Eml("carol@example.com", "Sub"));
            Directory.CreateDirectory(Path.Combine(eml, "Empty"));
            // A file with no extension ("Inbox") is still expected to be listed as a mailbox of
            // the folder, beside "Archive.mbox".
            Write(mboxDir, "Inbox", Mbox("one"));
            Write(mboxDir, "Archive.mbox", Mbox("two"));
            Write(mboxDir, "notes.txt", "not mail");
            string mboxFile = Write(root, "one.mbox", Mbox("three"));
            Write(Path.Combine(set, "a"), "x.eml", Eml("a@example.com", "x"));
            Write(Path.Combine(set, "a", "b"), "y.eml", Eml("b@example.com", "y"));
            Write(set, "readme.txt", "text");

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    // Adding the same folder a second time gives a second root named "eml(1)"; it
                    // is neither refused nor merged.
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    w.Wait(w.Form.funToAddSource("MBOX Folder", Win(mboxDir)));
                    w.Wait(w.Form.funToAddSource("MBOX File", Win(mboxFile)));
                    // An "EML File" source is given a folder, and its messages are gathered from
                    // the subfolders too, here a and a\b.
                    w.Wait(w.Form.funToAddSource("EML File", Win(set)));

                    TreeNodeCollection roots = w.Tree.Nodes;
                    Assert.Equal(new[] { "eml", "eml(1)", "mboxdir", "one.mbox", "set" }, Texts(roots));
                    // Only "Inbox" appears: top.eml lies in the root itself and "Empty" holds no
                    // mail, so neither gets a node.
                    Assert.Equal(new[] { "Inbox" }, Texts(roots[0].Nodes));
                    Assert.Equal(new[] { "Sub" }, Texts(roots[0].Nodes[0].Nodes));
                    TreeNode sub = roots[0].Nodes[0].Nodes[0];
                    Assert.Equal("EML Folder", Tag(sub).Type);
                    // Each node keeps its source's path as RootID and its own full path as Path,
                    // for example eml + "\Inbox\Sub".
                    Assert.Equal(Win(eml), Tag(sub).RootID);
                    Assert.Equal(Win(eml) + "\\Inbox\\Sub", Tag(sub).Path);

                    Assert.Equal("MBOX Folder", Tag(roots[2]).Type);
                    // Mailboxes are listed by name, so Archive.mbox comes before Inbox, and
                    // notes.txt is left out.
                    Assert.Equal(new[] { "Archive.mbox", "Inbox" }, Texts(roots[2].Nodes));
                    Assert.All(roots[2].Nodes.Cast<TreeNode>(), n => Assert.Equal("MBOX File", Tag(n).Type));
                    Assert.Equal("MBOX File", Tag(roots[3]).Type);

                    Assert.Equal("EML File", Tag(roots[4]).Type);
                    Assert.Equal(Win(set), Tag(roots[4]).Path);
                    // Only the file names are compared, after sorting, so the order of the files
                    // is not checked.
                    Assert.Equal(new[] { "x.eml", "y.eml" }, Tag(roots[4]).files.Select(f => f.Split('\\').Last()).OrderBy(f => f));

                    // Once a source exists, the main panel replaces the start panel.
                    Assert.True(w.Get<Panel>("panelMainLower").Visible);
                    Assert.False(w.Get<Panel>("panelMainBack").Visible);
                }
            });
        }

        [Fact]
        public void ATickCoversTheSubtreeWithoutTickingTheAncestorsAndRemovalTakesTheTickedSources()
        {
            string root = NewFolder();
            string eml = Path.Combine(root, "eml"), set = Path.Combine(root, "set");
            // The EML folder has two branches, Inbox\Sub and Other, so ticking Inbox still leaves
            // a sibling unticked under the root.
            Write(Path.Combine(eml, "Inbox", "Sub"), "s1.eml", Eml("carol@example.com", "Sub"));
            Write(Path.Combine(eml, "Other"), "o.eml", Eml("dave@example.com", "Other"));
            Write(set, "x.eml", Eml("a@example.com", "x"));
            string mboxFile = Write(root, "one.mbox", Mbox("one"));

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("MBOX File", Win(mboxFile)));
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    w.Wait(w.Form.funToAddSource("EML File", Win(set)));
                    // This node is tagged "Outlook" and added by hand, with no worker, so that
                    // funToRemoveSource can remove it directly further down.
                    w.Tree.Nodes.Add(new TreeNode("Mailbox") { Tag = new FolderIdGetSet { Type = "Outlook" } });
                    // Roots follow the order in which they were added: 0 one.mbox, 1 eml, 2 set, 3
                    // Mailbox.
                    TreeNode emlRoot = w.Tree.Nodes[1], inbox = emlRoot.Nodes[0], sub = inbox.Nodes[0];
                    Button selectAll = w.Get<Button>("buttonSelectAll"), remove = w.Get<Button>("buttonRemoveAll");

                    // A ticked folder with an unticked node below it is state 2; its ancestors
                    // keep their own tick.
                    w.Form.funToCheckNode(inbox, true);
                    w.Form.funToCheckNode(sub, false);
                    Assert.Equal(new[] { 0, 2, 0 }, new[] { sub.StateImageIndex, inbox.StateImageIndex, emlRoot.StateImageIndex });
                    Assert.False(emlRoot.Checked);
                    Assert.Equal(0, remove.ImageIndex);
                    // Ticking the root ticks its whole subtree. Unticking sub afterwards leaves
                    // both inbox and the root at 2, and with only part of the tree ticked the
                    // remove button reads "Remove Checked".
                    w.Form.funToCheckNode(emlRoot, true);
                    w.Form.funToCheckNode(sub, false);
                    Assert.Equal(new[] { 2, 2 }, new[] { inbox.StateImageIndex, emlRoot.StateImageIndex });
                    Assert.Equal("Remove Checked", remove.Text);

                    // Select All toggles. The first click ticks every root (state 1) and sets the
                    // remove button's image to 2; the second click clears every tick and sets its
                    // own image back to 0.
                    selectAll.PerformClick();
                    Assert.All(w.Tree.Nodes.Cast<TreeNode>(), n => Assert.Equal(1, n.StateImageIndex));
                    Assert.Equal(2, remove.ImageIndex);
                    selectAll.PerformClick();
                    Assert.All(w.Tree.Nodes.Cast<TreeNode>(), n => Assert.False(n.Checked));
                    Assert.Equal(0, selectAll.ImageIndex);

                    // Removes the hand-made Mailbox node with no confirmation, leaving roots 0 to
                    // 2.
                    w.Form.funToRemoveSource(w.Tree.Nodes[3]);
                    // The viewed file set is among the checked sources, so its view is blanked.
                    MainFormCustom.m_ViewType = "EML File";
                    // m_ViewType and m_ViewRootID are static, so setting them makes the form treat
                    // the set source as the open view. m_ViewType is cleared afterwards because
                    // static state outlives this test.
                    MainFormCustom.m_ViewRootID = Tag(w.Tree.Nodes[2]).RootID;
                    w.Get<Label>("labelCountShow").Text = "1 to 1 items of 1";
                    // Ticks eml and set. Answering's timer clicks Yes on the confirmation box
                    // while the remove click runs.
                    foreach (int i in new[] { 1, 2 })
                        w.Form.funToCheckNode(w.Tree.Nodes[i], true);
                    w.Answering("Yes", () => remove.PerformClick());
                    MainFormCustom.m_ViewType = "";

                    // One removal takes both ticked sources, and the count label is reset from the
                    // "1 to 1 items of 1" set above.
                    Assert.Equal(new[] { "one.mbox" }, Texts(w.Tree.Nodes));
                    Assert.Equal("0 to 0 items of 0", w.Get<Label>("labelCountShow").Text);

                    // With the single remaining root ticked, every source is picked and the button
                    // reads "Remove All". Removing it empties the tree, resets the button text and
                    // brings back the start panel.
                    selectAll.PerformClick();
                    Assert.Equal("Remove All", remove.Text);
                    w.Answering("Yes", () => remove.PerformClick());
                    Assert.Empty(w.Tree.Nodes);
                    Assert.Equal("Select to Remove", remove.Text);
                    Assert.True(w.Get<Panel>("panelMainBack").Visible);
                }
            });
        }

        [Fact]
        public void RemovingAnMboxFolderBlanksTheViewOfAMailboxInIt()
        {
            // a.mbox holds one message and b.mbx holds two, so the view of b.mbx has its own row
            // count. The .mbx file is also expected to be taken as a mailbox.
            string root = NewFolder(), mboxDir = Path.Combine(root, "mboxdir");
            Write(mboxDir, "a.mbox", Mbox("one"));
            Write(mboxDir, "b.mbx", Mbox("two", "three"));
            string mboxFile = Write(root, "one.mbox", Mbox("four"));

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("MBOX Folder", Win(mboxDir)));
                    w.Wait(w.Form.funToAddSource("MBOX File", Win(mboxFile)));
                    // Nodes[0].Nodes[1] is b.mbx, the second mailbox by name, and its two messages
                    // give two rows.
                    w.Form.funToOpenView(w.Tree.Nodes[0].Nodes[1]);
                    Assert.Equal(2, w.Get<DataGridView>("dataGridView1").Rows.Count);

                    // Only the folder root is ticked. Removing it must also empty the grid and
                    // reset the viewed-folder label, because the open mailbox lies inside that
                    // folder; one.mbox stays.
                    w.Form.funToCheckNode(w.Tree.Nodes[0], true);
                    w.Answering("Yes", () => w.Get<Button>("buttonRemoveAll").PerformClick());

                    Assert.Equal(new[] { "one.mbox" }, Texts(w.Tree.Nodes));
                    Assert.Equal(0, w.Get<DataGridView>("dataGridView1").Rows.Count);
                    Assert.Equal("Viewed Folder :", w.Get<Label>("labelViewedFolder").Text);
                }
            });
        }
    }
}
