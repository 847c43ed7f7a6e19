/*
 * Starts the program through its assembly entry point on a Ui.Run thread and inspects the main
 * form once, on the first Application.Idle, then closes the form so the entry point returns. The
 * results go into locals that start at the opposite of the expected values, so a handler that
 * never runs fails the asserts instead of passing them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BelsaNor.Tests
{
    public class StartTests
    {
        [Fact]
        public void ProgramStartShowsTheMainWindowInItsEmptyState()
        {
            bool visible = false, startPanel = false, mainPanel = true, exportMenu = true;
            string[] missing = null;
            int stateImages = 0;
            Ui.Run(() =>
            {
                EventHandler idle = null;
                idle = (s, e) =>
                {
                    // The handler removes itself first so it runs only on the first idle. Closing
                    // the form ends the message loop that the entry point started.
                    Application.Idle -= idle;
                    MainFormCustom form = Application.OpenForms.OfType<MainFormCustom>().Single();
                    visible = form.Visible;
                    missing = new[] { "treeView1", "dataGridView1", "wB", "buttonSelectAll", "buttonRemoveAll", "buttonExport", "buttonAttachment", "buttonEmail", "buttonSettingView" }
                        .Where(name => form.Controls.Find(name, true).Length == 0).ToArray();
                    stateImages = ((TreeView)form.Controls.Find("treeView1", true)[0]).StateImageList.Images.Count;
                    startPanel = form.Controls.Find("panelMainBack", true)[0].Visible;
                    mainPanel = form.Controls.Find("panelMainLower", true)[0].Visible;
                    exportMenu = ((MenuStrip)form.MainMenuStrip).Items["toolStripMenuItemExport"].Enabled;
                    form.Close();
                };
                Application.Idle += idle;
                typeof(MainFormCustom).Assembly.EntryPoint.Invoke(null, null);
            });

            Assert.True(visible);
            Assert.Empty(missing);
            // Three state images, one for each of the tick states 0, 1 and 2 used in the tree
            // tests.
            Assert.Equal(3, stateImages);
            Assert.True(startPanel);
            Assert.False(mainPanel);
            Assert.False(exportMenu);
            Assert.True(Directory.Exists(MainFormCustom.m_TempDirectory));
            Assert.Equal("", MainFormCustom.m_ViewType);
        }
    }
}
