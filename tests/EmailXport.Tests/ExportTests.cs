/*
 * End-to-end export tests that work the program through its windows. ExportRun starts a Windows
 * Forms timer and then clicks Export. On each 50 ms tick it looks at the open windows. It fills
 * the options dialog once, clicks Cancel or Done on the status window, and answers every other box
 * with Yes or OK, keeping the box's text. Each test first builds a source (an EML folder, an OLM
 * zip or a PST), adds it, and ticks nodes in the tree. Only then does it call Run. It then checks
 * the status text, the collected box texts and the files written under the destination.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Xunit;
using static BelsaNor.Tests.MailFiles;

namespace BelsaNor.Tests
{
    /// <summary>
    /// Drives one export as a user does: the Export button, the trial notice, the options dialog
    /// (format, destination, then whatever the test sets), and the status window up to Done.
    /// </summary>
    internal sealed class ExportRun
    {
        /// <summary>
        /// The status window's label text, read when its button reads Done; it stays empty if Done
        /// never appears within the deadline.
        /// </summary>
        public string Status = "";
        /// <summary>
        /// Text of each answered box, in the order answered. For an EML-folder export that runs
        /// cleanly, the tests expect this to hold only the trial notice.
        /// </summary>
        public readonly List<string> Boxes = new List<string>();
        /// <summary>
        /// When set, the status button is clicked the first time it reads Cancel. The confirmation
        /// that follows is answered Yes by the generic branch, which is why
        /// CancelStopsARunningExport finds its question in Boxes.
        /// </summary>
        public bool CancelAtStart;

        /// <summary>
        /// Searches nested containers too. Single throws when no control, or more than one, has the
        /// name, so a renamed control fails loudly.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Reads the box's private msgbox_text field by reflection when its type has one. Otherwise
        /// it falls back to the window caption.
        /// </summary>
        private static string BoxText(Form box)
        {
            FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field != null ? (string)field.GetValue(box) : box.Text;
        }

        /// <summary>
        /// Blocks until the Export click returns and returns this, so a caller can run and then
        /// read Status and Boxes. Every caller runs it inside Ui.Run with the source already added
        /// and ticked.
        /// </summary>
        public ExportRun Run(MainWindow w, string format, string destination, Action<ExportFileDialogMain> options = null)
        {
            // Several windows stay open across many ticks. These flags make each action (fill the
            // dialog, cancel, finish) happen at most once per run.
            bool set = false, cancelled = false, done = false;
            // The deadline is 30 seconds from the start of Run. After it passes, every window this
            // tick finds is disposed instead of answered.
            DateTime end = DateTime.Now.AddSeconds(30);
            // A Windows Forms timer ticks on the UI thread, and only while a message loop runs.
            // The ticks therefore depend on the windows opened by the Export click pumping
            // messages while PerformClick has not yet returned.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot, because posted clicks and disposals change
                // Application.OpenForms. The main form and hidden forms are skipped.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != w.Form && f.Visible).ToList())
                {
                    // A run that never reaches Done has its windows taken down, so the test fails
                    // on its own assertions instead of hanging.
                    if (DateTime.Now > end)
                    {
                        // The disposal is posted rather than done inline, so the loop over the
                        // snapshot is not disturbed.
                        form.BeginInvoke(new Action(form.Dispose));
                        continue;
                    }
                    // Clicks are posted, so a click that opens a modal window does not hold the tick.
                    if (form is ExportFileDialogMain dialog)
                    {
                        // After the first fill, the dialog is left alone even if it stays visible
                        // on later ticks.
                        if (set)
                            continue;
                        set = true;
                        // The format string must equal an item of the combo box, such as "EML",
                        // "PST", "MBOX", "MSG" or "HTML"; otherwise the selection does not change.
                        dialog.comboBoxFormat.SelectedItem = format;
                        dialog.textBoxDestination.Text = destination;
                        // The test's own settings run after format and destination are set, so
                        // they can also override either of them.
                        options?.Invoke(dialog);
                        dialog.BeginInvoke(new Action(dialog.buttonOK.PerformClick));
                    }
                    else if (form is Export_Operation status)
                    {
                        // The status window has one button. It reads Cancel while the export runs
                        // and Done at the end, and the branches below tell the two states apart by
                        // its text.
                        Button button = Find<Button>(status, "button1");
                        if (CancelAtStart && !cancelled && button.Text == "Cancel")
                        {
                            cancelled = true;
                            status.BeginInvoke(new Action(button.PerformClick));
                        }
                        else if (button.Text == "Done" && !done)
                        {
                            done = true;
                            // The label is read before the click is posted, while the window still
                            // shows the final status.
                            Status = Find<Label>(status, "label1").Text;
                            status.BeginInvoke(new Action(button.PerformClick));
                        }
                    }
                    else
                    {
                        // Yes wins over OK when a box has both. The '&' mnemonic marker is
                        // stripped so "&Yes" matches. A window with neither button is left
                        // untouched.
                        Button answer = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Yes")
                            ?? form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "OK");
                        if (answer != null)
                        {
                            // The text is recorded before the click, while the box is still open.
                            Boxes.Add(BoxText(form));
                            form.BeginInvoke(new Action(answer.PerformClick));
                        }
                    }
                }
            };
            // The timer must run before the click, because PerformClick does not return until the
            // export windows are finished. The finally block stops the ticks even if the click
            // throws.
            timer.Start();
            try { w.Get<Button>("buttonExport").PerformClick(); }
            finally { timer.Dispose(); }
            return this;
        }
    }

    public class ExportTests
    {
        /// <summary>
        /// Builds a minimal internet message with a fixed recipient and a +0000 offset. The date is
        /// written in the invariant culture, so 1 Mar 2025 gives "Sat, 1 Mar 2025 00:00:00 +0000",
        /// and the body reads "Body of " plus the subject.
        /// </summary>
        internal static string Eml(string from, string subject, DateTime date, string attachment = null)
        {
            string head = "From: " + from + "\r\nTo: bob@example.com\r\nSubject: " + subject + "\r\nDate: " +
                date.ToString("ddd, d MMM yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + " +0000\r\nMIME-Version: 1.0\r\n";
            if (attachment == null)
                return head + "Content-Type: text/plain\r\n\r\nBody of " + subject + "\r\n";
            // With an attachment, the message is multipart/mixed with boundary b1. It holds the
            // text body and one text part named by the argument, which contains "Attached text".
            return head + "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain\r\n\r\nBody of " + subject +
                "\r\n--b1\r\nContent-Type: text/plain; name=\"" + attachment + "\"\r\nContent-Disposition: attachment; filename=\"" + attachment +
                "\"\r\n\r\nAttached text\r\n--b1--\r\n";
        }

        /// <summary>
        /// Returns bare file names, sorted. It gives an empty array when the folder does not exist,
        /// so an assertion about missing output compares against empty rather than throwing.
        /// </summary>
        private static string[] Files(string folder, string pattern = "*")
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0];
        }

        /// <summary>Adds each source, checks the given nodes (by tree path) and runs one export.</summary>
        private static ExportRun Export(string type, string source, string[] check, string format, string destination,
            Action<ExportFileDialogMain> options = null, bool cancel = false)
        {
            ExportRun run = new ExportRun { CancelAtStart = cancel };
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    // The source is added and waited on before the tree is read, so the nodes
                    // exist when the check paths are walked.
                    w.Wait(w.Form.funToAddSource(type, Win(source)));
                    foreach (string path in check)
                    {
                        // The first segment of a check path stands for the root node and is
                        // skipped. "mail/Inbox", for example, starts at Nodes[0] and then takes
                        // its child whose text is "Inbox". Single throws when no child, or more
                        // than one, matches.
                        TreeNode node = w.Tree.Nodes[0];
                        foreach (string part in path.Split('/').Skip(1))
                            node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == part);
                        w.Form.funToCheckNode(node, true);
                    }
                    run.Run(w, format, Win(destination), options);
                }
            });
            return run;
        }

        [Fact]
        public void ExportingAFolderWritesEachMessageUnderTheDestination()
        {
            string root = NewFolder(), eml = Path.Combine(root, "mail"), dest = Path.Combine(root, "out");
            Write(eml, "a.eml", Eml("Ann <ann@example.com>", "First", new DateTime(2025, 3, 1), "note.txt"));
            Write(Path.Combine(eml, "Inbox"), "b.eml", Eml("Ben <ben@example.com>", "Second", new DateTime(2025, 3, 2)));

            // Turns on attachment saving through the options hook, which is why the expected
            // output has an Attachments_Stored folder.
            ExportRun run = Export("EML Folder", eml, new[] { "mail" }, "EML", dest, d => d.checkBoxSaveAttachment.Checked = true);

            Assert.Equal("Export Completed.", run.Status);
            // The box text must match exactly, including the "\n" line break.
            Assert.Equal(new[] { "Trial version allows to export 25 items per folder. \nTo export complete data, purchase the full license." }, run.Boxes);
            // Output files are named after the subject rather than the source file, so a.eml with
            // subject "First" becomes First.eml, and the Inbox subfolder is kept under the
            // destination.
            Assert.Equal(new[] { "First.eml" }, Files(Path.Combine(dest, "mail")));
            Assert.Equal(new[] { "note.txt" }, Files(Path.Combine(dest, "mail", "Attachments_Stored")));
            Assert.Equal(new[] { "Second.eml" }, Files(Path.Combine(dest, "mail", "Inbox")));
            Assert.Contains("Subject: Second", File.ReadAllText(Path.Combine(dest, "mail", "Inbox", "Second.eml")));
        }

        [Fact]
        public void AFolderGoneFromDiskIsReportedWhenTheExportStarts()
        {
            string root = NewFolder(), eml = Path.Combine(root, "mail");
            Write(eml, "a.eml", Eml("Ann <ann@example.com>", "First", new DateTime(2025, 3, 1)));
            ExportRun run = new ExportRun();

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    w.Form.funToCheckNode(w.Tree.Nodes[0], true);
                    // The folder is deleted after it was added and ticked, so the tree still lists
                    // it when Export is clicked.
                    Directory.Delete(eml, true);
                    run.Run(w, "EML", Win(Path.Combine(root, "out")));
                }
            });

            // Two boxes are answered. The second names the missing folder's path.
            Assert.Equal(2, run.Boxes.Count);
            Assert.Contains(eml, run.Boxes[1]);
        }

        [Fact]
        public void APstExportCanBeAddedBackAsASourceAndViewed()
        {
            string root = NewFolder(), eml = Path.Combine(root, "mail"), dest = Path.Combine(root, "out");
            Write(eml, "a.eml", Eml("Ann <ann@example.com>", "First", new DateTime(2025, 3, 1)));
            Write(Path.Combine(eml, "Inbox"), "b.eml", Eml("Ben <ben@example.com>", "Second", new DateTime(2025, 3, 2)));

            ExportRun run = Export("EML Folder", eml, new[] { "mail" }, "PST", dest);

            Assert.Equal("Export Completed.", run.Status);
            // Exactly one .pst file must appear anywhere under the destination.
            string pst = Directory.GetFiles(dest, "*.pst", SearchOption.AllDirectories).Single();
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("OST/PST", Win(pst)));
                    // Walks from the root to its first child and then to the child named Inbox. It
                    // uses the tree built for the PST, not the one from the export run.
                    TreeNode inbox = w.Tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Inbox");
                    w.Form.funToOpenView(inbox);
                    DataGridView grid = w.Get<DataGridView>("dataGridView1");
                    // The grid must hold a single row whose second cell carries the subject of the
                    // Inbox message.
                    Assert.Equal("Second", grid.Rows.Cast<DataGridViewRow>().Single().Cells[1].Value);
                }
            });
        }

        [Fact]
        public void CancelStopsARunningExport()
        {
            string root = NewFolder(), eml = Path.Combine(root, "mail"), dest = Path.Combine(root, "out");
            // 100 folders of 5 messages each make 500 messages. This keeps the export running long
            // enough for Cancel to land while the button still reads Cancel.
            for (int f = 0; f < 100; f++)
                for (int m = 0; m < 5; m++)
                    Write(Path.Combine(eml, "F" + f.ToString("000")), "m" + m + ".eml", Eml("ann@example.com", "S" + m, new DateTime(2025, 3, 1)));

            ExportRun run = Export("EML Folder", eml, new[] { "mail" }, "EML", dest, cancel: true);

            Assert.Equal("Data export aborted by the user.", run.Status);
            Assert.Contains("Do you want to stop the data export?", run.Boxes);
            // Fewer than the 500 possible files shows the export stopped before the end.
            Assert.True(Directory.GetFiles(dest, "*.eml", SearchOption.AllDirectories).Length < 500);
        }

        [Theory]
        [InlineData("OLM")]
        [InlineData("OST/PST")]
        public void AMessageThatCannotBeReadLeavesItsFoldersMboxClosed(string type)
        {
            string root = NewFolder(), dest = Path.Combine(root, "out");
            string source = type == "OLM" ? StoreSourceTests.MakeOlm(root) : StoreSourceTests.MakePst(root, 2);
            // The source is reopened as a zip archive, and an empty entry is added to Inbox. That
            // entry cannot be read as a message.
            using (ZipArchive zip = ZipFile.Open(source, ZipArchiveMode.Update))
                zip.CreateEntry(type == "OLM" ? "Inbox/zz.eml" : "Inbox/zz.msg");

            ExportRun run = Export(type, source, new[] { "mail" }, "MBOX", dest);

            Assert.Equal("Export Completed.", run.Status);
            string mbox = Directory.GetFiles(dest, "Inbox.mbox", SearchOption.AllDirectories).Single();
            // FileShare.None makes this open fail while any other handle to the mbox is still
            // open. The two Subject lines show the unreadable entry was skipped and both readable
            // messages were kept.
            using (FileStream file = File.Open(mbox, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.Equal(2, new StreamReader(file).ReadToEnd().Split('\n').Count(l => l.StartsWith("Subject:")));
        }
    }

    /// <summary>
    /// The rules the export rests on: where a partly checked folder goes, the trial cap, the date
    /// filter and naming pattern, and a run that fails.
    /// </summary>
    public class ExportRuleTests
    {
        /// <summary>
        /// Same as ExportTests.Export, but always for an EML folder. A path prefixed with '-'
        /// unticks its node instead of ticking it.
        /// </summary>
        private static ExportRun Export(string source, string[] check, string format, string destination, Action<ExportFileDialogMain> options = null)
        {
            ExportRun run = new ExportRun();
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(source)));
                    // A path written "-mail/Inbox" unticks that node.
                    foreach (string path in check)
                    {
                        TreeNode node = w.Tree.Nodes[0];
                        foreach (string part in path.TrimStart('-').Split('/').Skip(1))
                            node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == part);
                        w.Form.funToCheckNode(node, !path.StartsWith("-"));
                    }
                    run.Run(w, format, Win(destination), options);
                }
            });
            return run;
        }

        [Theory]
        [InlineData("EML")]
        [InlineData("MBOX")]
        public void APartlyCheckedFolderIsWrittenUnderTheDestinationOnce(string format)
        {
            string root = NewFolder(), eml = Path.Combine(root, "mail"), dest = Path.Combine(root, "out");
            Write(Path.Combine(eml, "Inbox"), "own.eml", ExportTests.Eml("ann@example.com", "Own", new DateTime(2025, 3, 1)));
            Write(Path.Combine(eml, "Inbox", "Sub"), "sub.eml", ExportTests.Eml("ann@example.com", "Deep", new DateTime(2025, 3, 1)));
            Write(Path.Combine(eml, "Inbox", "Other"), "other.eml", ExportTests.Eml("ann@example.com", "Left", new DateTime(2025, 3, 1)));

            // Ticking Inbox and then unticking Other leaves Inbox partly checked: its own message
            // and Sub should go out, Other should not.
            ExportRun run = Export(eml, new[] { "mail/Inbox", "-mail/Inbox/Other" }, format, dest);

            Assert.Equal("Export Completed.", run.Status);
            // The source Inbox must still hold only own.eml, so nothing was written into the
            // source.
            Assert.Equal(new[] { "own.eml" }, Directory.GetFiles(Path.Combine(eml, "Inbox")).Select(Path.GetFileName));
            string[] written = Written(dest);
            if (format == "EML")
                Assert.Equal(new[] { "mail/Inbox/Own.eml", "mail/Inbox/Sub/Deep.eml" }, written);
            else
            {
                // MBOX writes one file per folder, named after the folder, each holding one
                // message. The unticked Other gets no file.
                Assert.Equal(new[] { "mail/Inbox/Inbox.mbox", "mail/Inbox/Sub/Sub.mbox" }, written);
                Assert.Single(File.ReadAllLines(Path.Combine(dest, "mail", "Inbox", "Inbox.mbox")), l => l.StartsWith("Subject:"));
                Assert.Single(File.ReadAllLines(Path.Combine(dest, "mail", "Inbox", "Sub", "Sub.mbox")), l => l.StartsWith("Subject:"));
            }
        }

        private static string[] Written(string dest)
        {
            // Gives paths relative to the destination with '/' separators, sorted. For example,
            // out\mail\Inbox\Own.eml becomes "mail/Inbox/Own.eml".
            return Directory.GetFiles(dest, "*", SearchOption.AllDirectories).Select(f => f.Substring(dest.Length + 1).Replace('\\', '/')).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void ATickedSubfolderLeavesItsParentsUntickedAndIsExportedAlone()
        {
            string root = NewFolder(), eml = Path.Combine(root, "mail"), dest = Path.Combine(root, "out");
            Write(Path.Combine(eml, "Inbox"), "own.eml", ExportTests.Eml("ann@example.com", "Own", new DateTime(2025, 3, 1)));
            Write(Path.Combine(eml, "Inbox", "Sub"), "sub.eml", ExportTests.Eml("ann@example.com", "Deep", new DateTime(2025, 3, 1)));
            ExportRun run = new ExportRun();
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    TreeNode mail = w.Tree.Nodes[0], inbox = mail.Nodes[0];
                    w.Form.funToCheckNode(inbox.Nodes[0], true);
                    // Only the ticked Sub node shows state image 1. Its Inbox and mail parents
                    // stay at 0 and are not Checked.
                    Assert.Equal(new[] { 1, 0, 0 }, new[] { inbox.Nodes[0].StateImageIndex, inbox.StateImageIndex, mail.StateImageIndex });
                    Assert.False(inbox.Checked || mail.Checked);
                    Assert.Equal("Select to Remove", w.Get<Button>("buttonRemoveAll").Text);
                    run.Run(w, "EML", Win(dest));
                }
            });

            Assert.Equal("Export Completed.", run.Status);
            Assert.Equal(new[] { "mail/Inbox/Sub/Deep.eml" }, Written(dest));
        }

        [Fact]
        public void TheTrialWritesTwentyFiveItemsOfAFolder()
        {
            string root = NewFolder(), eml = Path.Combine(root, "mail"), dest = Path.Combine(root, "out");
            // 30 messages go into one folder, five more than the 25 the trial writes.
            for (int i = 0; i < 30; i++)
                Write(eml, "m" + i.ToString("00") + ".eml", ExportTests.Eml("ann@example.com", "S" + i.ToString("00"), new DateTime(2025, 3, 1)));

            ExportRun run = Export(eml, new[] { "mail" }, "MSG", dest);

            Assert.Equal("Export Completed.", run.Status);
            Assert.Equal(25, Directory.GetFiles(Path.Combine(dest, "mail"), "*.msg").Length);
        }

        [Fact]
        public void TheDateFilterAndTheNamingPatternShapeTheOutput()
        {
            string root = NewFolder(), eml = Path.Combine(root, "mail"), dest = Path.Combine(root, "out");
            Write(eml, "a.eml", ExportTests.Eml("Ann <ann@example.com>", "Early", new DateTime(2025, 1, 10, 12, 0, 0)));
            Write(eml, "b.eml", ExportTests.Eml("Ben <ben@example.com>", "Inside", new DateTime(2025, 2, 10, 12, 0, 0)));
            Write(eml, "c.eml", ExportTests.Eml("Cy <cy@example.com>", "Late", new DateTime(2025, 3, 10, 12, 0, 0)));

            ExportRun run = Export(eml, new[] { "mail" }, "HTML", dest, d =>
            {
                // The naming pattern at index 5 yields names like the asserted
                // "2025-02-10_Ben_Inside.html", which combine the date, the sender's display name
                // and the subject.
                d.comboBoxNaming.SelectedIndex = 5;
                d.checkBoxDateFrom.Checked = true;
                d.dateTimePickerFrom.Value = new DateTime(2025, 2, 1);
                d.checkBoxDateTo.Checked = true;
                // With the range 1 Feb to 10 Feb, Inside (10 Feb at 12:00) is exported, so the To
                // date covers its whole day. Early (10 Jan) and Late (10 Mar) fall outside.
                d.dateTimePickerTo.Value = new DateTime(2025, 2, 10);
            });

            Assert.Equal("Export Completed.", run.Status);
            Assert.Equal(new[] { "2025-02-10_Ben_Inside.html" }, Directory.GetFiles(Path.Combine(dest, "mail"), "*.html").Select(Path.GetFileName));
        }

        [Theory]
        [InlineData("MBOX")]
        [InlineData("PST")]
        public void TheDateFilterAppliesToAnOlmSource(string format)
        {
            string root = NewFolder(), dest = Path.Combine(root, "out");
            // An OLM with three Inbox messages; only Inside, dated 10 Feb, lies in the 1–28 Feb
            // range set below.
            string olm = Olm(Path.Combine(root, "box.olm"), ("Inbox/a.eml", ExportTests.Eml("ann@example.com", "Early", new DateTime(2025, 1, 10))),
                ("Inbox/b.eml", ExportTests.Eml("ann@example.com", "Inside", new DateTime(2025, 2, 10))), ("Inbox/c.eml", ExportTests.Eml("ann@example.com", "Late", new DateTime(2025, 3, 10))));
            ExportRun run = new ExportRun();
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("OLM", Win(olm)));
                    w.Form.funToCheckNode(w.Tree.Nodes[0], true);
                    run.Run(w, format, Win(dest), d =>
                    {
                        d.checkBoxDateFrom.Checked = true;
                        d.dateTimePickerFrom.Value = new DateTime(2025, 2, 1);
                        d.checkBoxDateTo.Checked = true;
                        d.dateTimePickerTo.Value = new DateTime(2025, 2, 28);
                    });
                }
            });

            Assert.Equal("Export Completed.", run.Status);
            string written = Directory.GetFiles(dest, "*." + format.ToLower(), SearchOption.AllDirectories).Single();
            if (format == "MBOX")
                Assert.Equal(new[] { "Subject: Inside" }, File.ReadAllLines(written).Where(l => l.StartsWith("Subject:")));
            else
                using (PersonalStorage pst = PersonalStorage.FromFile(written))
                    Assert.Equal("Inside", pst.ExtractMessage(pst.RootFolder.GetSubFolders().Single().GetContents().Single()).Subject);
        }

        /// <summary>
        /// Exports a source node made by hand (its kind cannot be added from disk yet) beside an
        /// EML folder, which brings up the task buttons.
        /// </summary>
        private static ExportRun ExportNode(string root, TreeNode node, string format, string destination)
        {
            ExportRun run = new ExportRun();
            // Writes one message into root/mail so the EML folder source can be added first,
            // before the hand-made node.
            Write(Path.Combine(root, "mail"), "a.eml", ExportTests.Eml("ann@example.com", "x", new DateTime(2025, 3, 1)));
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(Path.Combine(root, "mail"))));
                    // The node is added as a top-level tree node beside the EML folder's node and
                    // is the only one ticked.
                    w.Tree.Nodes.Add(node);
                    w.Form.funToCheckNode(node, true);
                    run.Run(w, format, Win(destination));
                }
            });
            return run;
        }

        [Fact]
        public void AnOlmFileIsExportedToPst()
        {
            string root = NewFolder(), olm = Path.Combine(root, "box.olm"), dest = Path.Combine(root, "out");
            // Builds an OLM as a zip by hand. Each entry's folder path becomes a mail folder, and
            // its entry name is used as the subject.
            using (ZipArchive zip = ZipFile.Open(olm, ZipArchiveMode.Create))
            {
                foreach (string entry in new[] { "Inbox/a.eml", "Inbox/b.eml", "Inbox/Work/c.eml" })
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                        writer.Write(ExportTests.Eml("ann@example.com", entry, new DateTime(2025, 3, 1)));
            }
            ExportRun run = new ExportRun();
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("OLM", Win(olm)));
                    w.Form.funToCheckNode(w.Tree.Nodes[0], true);
                    run.Run(w, "PST", Win(dest));
                }
            });

            Assert.Equal("Export Completed.", run.Status);
            using (PersonalStorage pst = PersonalStorage.FromFile(Directory.GetFiles(dest, "*.pst", SearchOption.AllDirectories).Single()))
            {
                FolderInfo inbox = pst.RootFolder.GetSubFolders().Single();
                Assert.Equal(new[] { "Inbox", "Work" }, new[] { inbox.DisplayName, inbox.GetSubFolders().Single().DisplayName });
                // Inbox keeps its two messages, and the nested Work folder keeps its one.
                Assert.Equal(new[] { 2, 1 }, new[] { inbox.ContentCount, inbox.GetSubFolders().Single().ContentCount });
            }
        }

        [Fact]
        public void ARunThatFailsStillEndsAtDone()
        {
            string root = NewFolder(), dest = Path.Combine(root, "out");
            // The tag points at a PST path under root where no file was created, so the export of
            // this node cannot read its source.
            TreeNode pst = new TreeNode("gone") { Tag = new FolderIdGetSet { Type = "OST/PST", Path = Win(Path.Combine(root, "gone.pst")), RootID = "gone", Id = "" } };

            ExportRun run = ExportNode(root, pst, "PST", dest);

            // The run still ends at Done with the error status, after two boxes have been
            // answered.
            Assert.Equal("Data export stopped by an error.", run.Status);
            Assert.Equal(2, run.Boxes.Count);
        }
    }
}
