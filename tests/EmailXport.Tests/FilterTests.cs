using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static BelsaNor.Tests.MailFiles;

namespace BelsaNor.Tests
{
    public class FilterTests
    {
        private static void Click(Control dialog, string text)
        {
            foreach (Control control in dialog.Controls)
            {
                if (control is Button && control.Text == text)
                    ((Button)control).PerformClick();
                else
                    Click(control, text);
            }
        }

        private static void Apply(FilterMailItem dialog, string check, string text)
        {
            ((CheckBox)dialog.Controls.Find("checkBox" + check, true)[0]).Checked = true;
            dialog.Controls.Find("textBox" + check, true)[0].Text = text;
            Click(dialog, "Apply");
        }

        [Fact]
        public void TheViewedFolderIsFilteredAndResetToAllItems()
        {
            string eml = NewFolder();
            Write(eml, "1.eml", Eml("alice@example.com", "Hello one"));
            Write(eml, "2.eml", Eml("bob@example.com", "Hello two"));
            Write(eml, "3.eml", Eml("alice@example.com", "Other"));

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    w.Form.funToOpenView(w.Tree.Nodes[0]);
                    DataGridView grid = w.Get<DataGridView>("dataGridView1");
                    Button filter = w.Get<Button>("buttonSettingView");

                    w.Handling<FilterMailItem>(d => Apply(d, "From", "ALICE"), () => filter.PerformClick());
                    Assert.Equal("2 to 2 items of 2", w.Get<Label>("labelCountShow").Text);
                    Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Contains("alice", r.Cells[0].Value.ToString()));

                    w.Handling<FilterMailItem>(d => Click(d, "Cancel"), () => filter.PerformClick());
                    Assert.Equal(2, grid.Rows.Count);

                    w.Handling<FilterMailItem>(d => Click(d, "Reset"), () => filter.PerformClick());
                    Assert.Equal("1 to 3 items of 3", w.Get<Label>("labelCountShow").Text);
                }
            });
        }
    }
}
