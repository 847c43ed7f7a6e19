/*
 * Builds a PST through Aspose.Email and an OLM as a ZIP of .eml entries, adds them and the
 * "Outlook" profile as sources, and checks that the ids in each node's tag lead back to the right
 * folder in its store. The "Outlook" tests expect that profile to hold an Inbox with a "Projects"
 * subfolder and three items. Message boxes and dialogs that open while a source loads or a view
 * opens are answered by MainWindow's timers, so the UI thread does not block.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Xunit;
using static BelsaNor.Tests.MailFiles;

namespace BelsaNor.Tests
{
    public class StoreSourceTests
    {
        private static FolderIdGetSet Tag(TreeNode node) { return (FolderIdGetSet)node.Tag; }

        /// <summary>A PST made with the stand-in's own calls, as an export to PST makes it.</summary>
        internal static string MakePst(string folder, int messages)
        {
            // Each message is first written as its own .eml file in a separate temporary folder,
            // then loaded and converted to a MAPI message for the store.
            string emlFolder = NewFolder();
            string path = Path.Combine(folder, "mail.pst");
            // The store is disposed before the path is returned, so the file is complete and
            // closed when the form opens it.
            using (PersonalStorage pst = PersonalStorage.Create(path, FileFormatVersion.Unicode))
            {
                FolderInfo inbox = pst.RootFolder.AddSubFolder("Inbox", true);
                FolderInfo sub = inbox.AddSubFolder("Sub", true);
                // Senders alternate by number: with messages = 2, "PST 1" is from alice and "PST
                // 2" is from bob. Sub always gets one more message, "PST sub".
                for (int i = 1; i <= messages; i++)
                    inbox.AddMessage(MapiMessage.FromMailMessage(MailMessage.Load(Write(emlFolder, i + ".eml", Eml(i % 2 == 0 ? "bob@example.com" : "alice@example.com", "PST " + i)), new EmlLoadOptions())));
                sub.AddMessage(MapiMessage.FromMailMessage(MailMessage.Load(Write(emlFolder, "s.eml", Eml("carol@example.com", "PST sub")), new EmlLoadOptions())));
            }
            return path;
        }

        /// <summary>An OLM file made by hand: a ZIP of folders holding .eml messages.</summary>
        internal static string MakeOlm(string folder)
        {
            string path = Path.Combine(folder, "mail.olm");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Folders exist only as prefixes of the entry paths, so Inbox and Inbox/Sub come
                // from the names alone. Each subject is "OLM " plus the entry path.
                foreach (string entry in new[] { "Inbox/a.eml", "Inbox/b.eml", "Inbox/Sub/c.eml" })
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                        writer.Write(Eml("alice@example.com", "OLM " + entry));
            }
            return path;
        }

        [Fact]
        public void PstOlmAndOutlookSourcesAreAddedWithTheirFoldersAndRemoved()
        {
            string root = NewFolder();
            string pst = MakePst(root, 2), olm = MakeOlm(root);

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("OST/PST", Win(pst)));
                    w.Wait(w.Form.funToAddSource("OLM", Win(olm)));
                    w.Wait(w.Form.funToAddSource("Outlook", "Outlook"));

                    TreeNode pstRoot = w.Tree.Nodes[0], olmRoot = w.Tree.Nodes[1], outlookRoot = w.Tree.Nodes[2];
                    Assert.Equal("Inbox", pstRoot.Nodes[0].Text);
                    Assert.Equal("Sub", pstRoot.Nodes[0].Nodes[0].Text);
                    // Opening the PST again shows that the Id kept in Sub's tag is the store's own
                    // id for that folder.
                    using (PersonalStorage storage = PersonalStorage.FromFile(pst))
                        Assert.Equal("Sub", storage.GetFolderById(Tag(pstRoot.Nodes[0].Nodes[0]).Id).DisplayName);
                    Assert.All(new[] { pstRoot, pstRoot.Nodes[0] }, n => Assert.Equal(Win(pst), Tag(n).RootID));

                    Assert.Equal("OLM", Tag(olmRoot).Type);
                    // An OLM folder's Id is its entry-path prefix with backslashes and a trailing
                    // separator; for this node RootID holds the same value.
                    Assert.Equal("Inbox\\Sub\\", Tag(olmRoot.Nodes[0].Nodes[0]).Id);
                    Assert.Equal(Tag(olmRoot.Nodes[0].Nodes[0]).Id, Tag(olmRoot.Nodes[0].Nodes[0]).RootID);

                    Assert.Equal("Outlook", MainFormCustom.m_ChoosedProfile);
                    Assert.Equal("Outlook", Tag(outlookRoot).Type);
                    // The Inbox is found by its text, not by its position among the profile's
                    // folders.
                    TreeNode inbox = outlookRoot.Nodes.Cast<TreeNode>().Single(n => n.Text == "Inbox");
                    // Child folders carry the store id of their root. That store id together with
                    // the child's Id resolves through m_NS to the folder "Projects".
                    Assert.Equal(Tag(outlookRoot).StoreId, Tag(inbox.Nodes[0]).StoreId);
                    Assert.Equal("Projects", MainFormCustom.m_NS.GetStoreFromID(Tag(inbox).StoreId).GetFolderFromID(Tag(inbox.Nodes[0]).Id).Name);

                    foreach (TreeNode node in new[] { pstRoot, olmRoot, outlookRoot })
                        w.Form.funToCheckNode(node, true);
                    // One confirmation removes all three kinds of source at once.
                    w.Answering("Yes", () => w.Get<Button>("buttonRemoveAll").PerformClick());
                    Assert.Empty(w.Tree.Nodes);
                }
            });
        }

        [Fact]
        public void AMistypedOutlookProfileLeavesTheOutlookSourceAlreadyAddedWorking()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("Outlook", "Outlook"));
                    // Any box raised by the unknown profile is answered OK. Wait runs inside
                    // Answering, so the timer ticks while the worker's UI is pumped.
                    w.Answering("OK", () => w.Wait(w.Form.funToAddSource("Outlook", "NoSuchProfile")));
                    // The failed add leaves the first "Outlook" root as the only node.
                    Assert.Single(w.Tree.Nodes);

                    TreeNode inbox = w.Tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Inbox");
                    // The first profile still serves its Inbox: three items on one page.
                    w.Answering("OK", () => w.Form.funToOpenView(inbox));
                    Assert.Equal("1 to 3 items of 3", w.Get<Label>("labelCountShow").Text);
                }
            });
        }

        [Fact]
        public void TheOutlookPreviewStillShowsTheSelectedItemAfterTheFilterDialog()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("Outlook", "Outlook"));
                    w.Form.funToOpenView(w.Tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Inbox"));
                    // Handling's timer cancels the FilterMailItem dialog that the settings button
                    // opens. The test then checks that selecting a row still writes the preview.
                    w.Handling<FilterMailItem>(d => d.CancelButton.PerformClick(), () => w.Get<Button>("buttonSettingView").PerformClick());

                    DataGridView grid = w.Get<DataGridView>("dataGridView1");
                    // Setting CurrentCell selects row 1, and Preview.html in the temporary folder
                    // is expected to contain that row's second-column value.
                    grid.CurrentCell = grid.Rows[1].Cells[0];
                    Assert.Contains((string)grid.Rows[1].Cells[1].Value, File.ReadAllText(Path.Combine(MainFormCustom.m_TempDirectory, "Preview.html")));
                }
            });
        }
    }
}
