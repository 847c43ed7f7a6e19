/*
 * UI tests for the mail, calendar and contact filter dialogs. Each test writes sample EML files or
 * builds a PST with Aspose from MsgKit-made .msg files, then adds it as a source in a MainWindow
 * inside Ui.Run and opens a folder view. It opens the filter dialog with the buttonSettingView
 * button and drives it through Handling, where the first delegate works on the dialog and the
 * second opens it. Results are checked through the labelCountShow text and the rows of
 * dataGridView1.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Xunit;
using static BelsaNor.Tests.MailFiles;

namespace BelsaNor.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Walks the whole control tree depth first and clicks every Button whose text matches
        /// exactly, so a dialog with two "Apply" buttons would get both clicks. A matching button's
        /// own children are not searched.
        /// </summary>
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

        /// <summary>
        /// Ticks "checkBox"+check and fills "textBox"+check before clicking Apply. Find searches
        /// nested controls, and [0] throws if no control has that name.
        /// </summary>
        private static void Apply(Form dialog, string check, string text)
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

                    // The filter text is upper case while the addresses are lower case, so the two
                    // alice messages still matching shows that the From filter ignores case.
                    w.Handling<FilterMailItem>(d => Apply(d, "From", "ALICE"), () => filter.PerformClick());
                    Assert.Equal("2 to 2 items of 2", w.Get<Label>("labelCountShow").Text);
                    Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Contains("alice", r.Cells[0].Value.ToString()));

                    // Cancel must leave the applied filter in place, so the grid still has the two
                    // alice rows.
                    w.Handling<FilterMailItem>(d => Click(d, "Cancel"), () => filter.PerformClick());
                    Assert.Equal(2, grid.Rows.Count);

                    // Reset brings back all three messages, which the label reports as "1 to 3
                    // items of 3".
                    w.Handling<FilterMailItem>(d => Click(d, "Reset"), () => filter.PerformClick());
                    Assert.Equal("1 to 3 items of 3", w.Get<Label>("labelCountShow").Text);
                }
            });
        }
    
        /// <summary>
        /// The .msg file is named after the subject, so two appointments with the same subject in
        /// one folder would overwrite each other on disk before loading.
        /// </summary>
        private static MapiMessage Appointment(string folder, string subject, DateTime start)
        {
            string path = Path.Combine(folder, subject + ".msg");
            using (MsgKit.Appointment appointment = new MsgKit.Appointment(new MsgKit.Sender("alice@example.com", "Alice"), subject))
            {
                appointment.MeetingStart = start;
                appointment.MeetingEnd = start.AddHours(1);
                appointment.Save(path);
            }
            return MapiMessage.Load(path, new MsgLoadOptions());
        }

        [Fact]
        public void CalendarItemsInAPstAreFilteredByTheirStartDate()
        {
            string folder = NewFolder();
            string pst = Path.Combine(folder, "calendar.pst");
            // The using block disposes the storage before the window adds it as a source, so the
            // PST is closed when the application reads it.
            using (PersonalStorage storage = PersonalStorage.Create(pst, FileFormatVersion.Unicode))
            {
                FolderInfo calendar = storage.RootFolder.AddSubFolder("Calendar", "IPF.Appointment");
                calendar.AddMessage(Appointment(folder, "March", new DateTime(2025, 3, 1, 10, 0, 0)));
                calendar.AddMessage(Appointment(folder, "April", new DateTime(2025, 4, 1, 10, 0, 0)));
            }

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("OST/PST", Win(pst)));
                    // The calendar is the first child of the PST's root node, so it is opened by
                    // its nested tree node.
                    w.Form.funToOpenView(w.Tree.Nodes[0].Nodes[0]);
                    Assert.Equal("1 to 2 items of 2", w.Get<Label>("labelCountShow").Text);

                    w.Handling<FilterCalendarItem>(d =>
                    {
                        ((CheckBox)d.Controls.Find("checkBoxStart", true)[0]).Checked = true;
                        ((CheckBox)d.Controls.Find("checkBoxStartFrom", true)[0]).Checked = true;
                        ((DateTimePicker)d.Controls.Find("dateStartFrom", true)[0]).Value = new DateTime(2025, 3, 15);
                        Click(d, "Apply");
                    }, () => w.Get<Button>("buttonSettingView").PerformClick());

                    DataGridView grid = w.Get<DataGridView>("dataGridView1");
                    Assert.Equal("1 to 1 items of 1", w.Get<Label>("labelCountShow").Text);
                    // Cell 1 holds the subject, so the one row left must be "April".
                    Assert.Equal("April", grid.Rows[0].Cells[1].Value);
                }
            });
        }

        private static MapiMessage Contact(string folder, string name, string email)
        {
            string path = Path.Combine(folder, name + ".msg");
            using (MsgKit.Contact contact = new MsgKit.Contact(new MsgKit.Sender("alice@example.com", "Alice"), name))
            {
                contact.Email1 = new MsgKit.Address(email, name, MsgKit.Enums.AddressType.Smtp);
                contact.Save(path);
            }
            return MapiMessage.Load(path, new MsgLoadOptions());
        }

        [Fact]
        public void ANewlyOpenedContactFolderStartsWithAnUntickedFilter()
        {
            string folder = NewFolder();
            string pst = Path.Combine(folder, "contacts.pst");
            using (PersonalStorage storage = PersonalStorage.Create(pst, FileFormatVersion.Unicode))
            {
                foreach (string name in new[] { "Contacts", "Friends" })
                {
                    FolderInfo contacts = storage.RootFolder.AddSubFolder(name, "IPF.Contact");
                    // Each folder gets one contact at contacts.test and one at example.com, so an
                    // E-mail filter of "contacts.test" keeps exactly one contact per folder.
                    contacts.AddMessage(Contact(folder, name + " A", "a@contacts.test"));
                    contacts.AddMessage(Contact(folder, name + " B", "b@example.com"));
                }
            }
            // Captured inside the dialog handler and checked only after Ui.Run returns; if the
            // handler never runs it stays null and the final assertion fails.
            bool[] ticks = null;

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("OST/PST", Win(pst)));
                    Button filter = w.Get<Button>("buttonSettingView");
                    w.Form.funToOpenView(w.Tree.Nodes[0].Nodes[0]);
                    w.Handling<FilterContactItem>(d => Apply(d, "E-mail", "contacts.test"), () => filter.PerformClick());
                    Assert.Equal("1 to 1 items of 1", w.Get<Label>("labelCountShow").Text);

                    // Opens the second contact folder after the first one was filtered. Its dialog
                    // is only read and then cancelled.
                    w.Form.funToOpenView(w.Tree.Nodes[0].Nodes[1]);
                    w.Handling<FilterContactItem>(d =>
                    {
                        ticks = new[] { "Name", "E-mail" }.Select(c => ((CheckBox)d.Controls.Find("checkBox" + c, true)[0]).Checked).ToArray();
                        Click(d, "Cancel");
                    }, () => filter.PerformClick());
                }
            });

            // Both boxes unticked shows that the filter set on the first folder does not carry
            // over to the newly opened folder.
            Assert.Equal(new[] { false, false }, ticks);
        }
    }
}
