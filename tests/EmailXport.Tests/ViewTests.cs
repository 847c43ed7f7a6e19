/*
 * Opens views of an EML folder and of a 60-message mbox. It checks the count label, the row tags,
 * the preview file written for the selected row, and paging with the back and forward buttons.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static BelsaNor.Tests.MailFiles;

namespace BelsaNor.Tests
{
    public class ViewTests
    {
        [Fact]
        public void AFolderIsShownInPagesAndTheSelectedItemInThePreview()
        {
            string root = NewFolder();
            string eml = Path.Combine(root, "eml");
            foreach (int i in new[] { 1, 2, 3 })
                Write(eml, i + ".eml", Eml("alice@example.com", "Message " + i));
            // Sixty messages are more than one page of 50, so the mbox view has two pages: 1 to 50
            // and 51 to 60.
            string mbox = Write(root, "big.mbox", Mbox(Enumerable.Range(1, 60).Select(i => "Mail " + i).ToArray()));

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    w.Wait(w.Form.funToAddSource("MBOX File", Win(mbox)));
                    DataGridView grid = w.Get<DataGridView>("dataGridView1");
                    Label count = w.Get<Label>("labelCountShow");
                    Button back = w.Get<Button>("buttonBack"), forward = w.Get<Button>("buttonForward");

                    w.Form.funToOpenView(w.Tree.Nodes[0]);
                    Assert.Equal("1 to 3 items of 3", count.Text);
                    Assert.Equal("EML Folder", MainFormCustom.m_ViewType);
                    // EML rows are tagged with the message file's path. Row 1 is 2.eml, so the
                    // rows follow file-name order here.
                    Assert.Equal(Win(eml) + "\\2.eml", grid.Rows[1].Tag);

                    // Selecting a row writes Preview.html in m_TempDirectory with that message's
                    // subject and body.
                    grid.CurrentCell = grid.Rows[1].Cells[0];
                    string preview = File.ReadAllText(Path.Combine(MainFormCustom.m_TempDirectory, "Preview.html"));
                    Assert.Contains("Message 2", preview);
                    Assert.Contains("Body of Message 2", preview);

                    w.Form.funToOpenView(w.Tree.Nodes[1]);
                    Assert.Equal("1 to 50 items of 60", count.Text);
                    Assert.False(back.Enabled);
                    forward.PerformClick();
                    Assert.Equal("51 to 60 items of 60", count.Text);
                    // Mbox rows are tagged with the zero-based message index, so the first row of
                    // page two, message 51, carries 50. On the last page forward is disabled, as
                    // back was on the first page.
                    Assert.Equal(50, grid.Rows[0].Tag);
                    Assert.False(forward.Enabled);
                    back.PerformClick();
                    Assert.Equal("1 to 50 items of 60", count.Text);
                }
            });
        }
    }
}
