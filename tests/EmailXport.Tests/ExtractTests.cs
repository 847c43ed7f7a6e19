/*
 * Drives the attachment-extraction and address-extraction tasks of the application end to end
 * through its windows. Each test writes mail sources into a new folder, adds them to a MainWindow
 * and ticks nodes of its source tree. It then starts a task through RunTask, whose timer answers
 * every message box and option dialog the run raises and records what appeared in a TaskRun. The
 * tests compare that record, and the files written under the chosen output folder, with what is
 * expected. RunOnOutlookFolder and the colon-folder theory set a process environment variable and
 * static fields of MainFormCustom, and put them back in finally blocks so later tests start alike.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static BelsaNor.Tests.MailFiles;

namespace BelsaNor.Tests
{
    /// <summary>
    /// Every test does its window work inside Ui.Run and disposes its MainWindow before asserting.
    /// The assertions therefore read only values copied out into locals, such as a TaskRun or the
    /// files on disk.
    /// </summary>
    public class ExtractTests
    {
        /// <summary>
        /// These are the first lines of the notice each task raises in the trial. Tests compare
        /// only the first line of each recorded message, trimmed, so any text on later lines does
        /// not affect them.
        /// </summary>
        private const string TrialAttachments = "Trial version allows to extract attachments from 25 items per folder.";
        private const string TrialAddresses = "Trial version allows to extract email addresses from 25 items per folder.";

        /// <summary>What a task showed: the message boxes it raised, whether its option dialog
        /// opened, and MigrationLevel's status line when Done was clicked.</summary>
        private sealed class TaskRun
        {
            /// <summary>
            /// Texts are kept in the order the timer found the boxes. The option dialog and the
            /// MigrationLevel window are never added here; only other forms are.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// This is set the first time either option dialog is seen. From then on, each new
            /// sighting of a dialog is answered with Cancel instead of OK.
            /// </summary>
            public bool DialogShown;
            /// <summary>
            /// The status stays null when no run window reached Done, as happens for runs refused
            /// before the worker starts.
            /// </summary>
            public string Status;
        }

        /// <summary>
        /// The search covers all descendants, not only direct children. Single throws when no
        /// control or more than one control has the name, so a renamed control fails the test at
        /// once rather than being passed over.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        // The text of a message box: Mono draws it from a field of its message box form.
        private static string MessageText(Form box)
        {
            // When the form type has no such field, the form's own Text, its caption, is recorded
            // instead of the message.
            FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return field != null ? (string)field.GetValue(box) : box.Text;
        }

        /// <summary>
        /// Starts a task and plays the user until it ends: message boxes are answered Yes or OK,
        /// the option dialog gets setOptions and OK (seen again, it refused OK and is cancelled),
        /// the run's window gets onRun once and Done when its worker has ended. Clicks that open
        /// a modal window are posted, so the timer keeps ticking inside it.
        /// </summary>
        private static TaskRun RunTask(MainWindow w, Action start, Action<Form> setOptions, Action<MigrationLevel> onRun = null)
        {
            // All state below is captured by the tick handler and lives only for this one call.
            TaskRun run = new TaskRun();
            // A form recorded here is skipped on later ticks, since it can still be listed among
            // the open forms while it closes. Option dialogs are never added, which is how a
            // second sighting of a dialog is noticed.
            HashSet<Form> answered = new HashSet<Form>();
            // This becomes true on the first tick that sees a MigrationLevel window, so onRun is
            // posted at most once per call.
            bool runSeen = false;
            // A Windows Forms timer ticks on the thread that owns it, including inside a modal
            // window's message loop. That lets this handler act while start is blocked in a dialog
            // the task opened.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The list is copied with ToList before acting, because clicking buttons closes
                // forms and would change OpenForms during the enumeration. The main window and
                // hidden forms are left out.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != w.Form && f.Visible && !answered.Contains(f)).ToList())
                {
                    // The run window is handled on every tick until it is answered. This includes
                    // ticks while its worker is still busy, when nothing is clicked.
                    if (form is MigrationLevel level)
                    {
                        Button button1 = Find<Button>(level, "button1");
                        // onRun is posted rather than called, so a modal box it opens, such as a
                        // stop question, runs its own loop after this tick returns. The timer then
                        // answers that box as well.
                        if (onRun != null && !runSeen)
                            level.BeginInvoke(new Action(() => onRun(level)));
                        else if (button1.Text == "Done" && !level.m_ThreadWorker.IsAlive)
                        {
                            // The status line is read before Done is clicked, while the window is
                            // still open.
                            run.Status = Find<Label>(level, "label1").Text;
                            answered.Add(level);
                            // The window is closed only once button1 reads Done and the worker
                            // thread is no longer alive. The status therefore reflects the
                            // finished run.
                            level.BeginInvoke(new Action(button1.PerformClick));
                        }
                        // This is set after the first handling even when onRun was null, so later
                        // ticks go to the Done branch.
                        runSeen = true;
                    }
                    else if (form is ExtractAttachments || form is ExtractEmailAddresses)
                    {
                        // Options are applied only on the first sighting. Entering the same input
                        // again would just be refused again.
                        if (!run.DialogShown)
                            setOptions(form);
                        // Seeing the dialog again means it refused OK. For example, with an empty
                        // output path: the first tick fills the dialog and posts OK, a later tick
                        // answers the refusal box, and the next tick finds the dialog still open
                        // and cancels it, ending the task.
                        Button button = Find<Button>(form, run.DialogShown ? "buttonCancel" : "buttonOK");
                        run.DialogShown = true;
                        // The click is posted because OK may open a modal box or start the run
                        // window. Either would block this tick if it were clicked directly.
                        form.BeginInvoke(new Action(button.PerformClick));
                    }
                    else
                    {
                        // Any other visible form is treated as a message box, and its text is
                        // recorded before it is closed.
                        run.Messages.Add(MessageText(form));
                        answered.Add(form);
                        // The mnemonic ampersand is removed before comparing. Yes is preferred, so
                        // questions are accepted; otherwise OK is pressed. First throws when
                        // neither button exists, which fails the test. This click is direct
                        // because answering a box opens nothing modal of its own.
                        Button[] buttons = form.Controls.OfType<Button>().ToArray();
                        (buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes") ?? buttons.First(b => b.Text.Replace("&", "") == "OK")).PerformClick();
                    }
                }
            };
            // start runs on this thread and returns only after the modal windows it opened have
            // closed, so the task has ended when the finally block runs. Disposing the timer stops
            // its ticks before another RunTask creates its own.
            timer.Start();
            try { start(); }
            finally { timer.Dispose(); }
            return run;
        }

        /// <summary>
        /// This overload starts the task by clicking the named button of the main window, such as
        /// buttonAttachment or buttonEmail.
        /// </summary>
        private static TaskRun RunTask(MainWindow w, string taskButton, Action<Form> setOptions, Action<MigrationLevel> onRun = null)
        {
            return RunTask(w, () => w.Get<Button>(taskButton).PerformClick(), setOptions, onRun);
        }

        /// <summary>Adds the sources, checks each whole, and runs the task on them.</summary>
        private static TaskRun RunOn(string[][] sources, string taskButton, Action<Form> setOptions, Action<MigrationLevel> onRun = null)
        {
            // The result is assigned inside the Ui.Run action and returned once Ui.Run comes back.
            TaskRun run = null;
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    // Each source is a pair of the source type label and a path. Waiting on what
                    // funToAddSource returns finishes each add before the next one and before any
                    // node is ticked.
                    foreach (string[] source in sources)
                        w.Wait(w.Form.funToAddSource(source[0], Win(source[1])));
                    // Only the top-level nodes are ticked, one per source, so every source is
                    // taken whole.
                    foreach (TreeNode node in w.Tree.Nodes)
                        w.Form.funToCheckNode(node, true);
                    run = RunTask(w, taskButton, setOptions, onRun);
                }
            });
            return run;
        }

        /// <summary>
        /// Adds the Outlook profile P of the given profiles folder, ticks its store's folder of
        /// that name and runs the task; then puts the profile setting and the session back.
        /// </summary>
        private static TaskRun RunOnOutlookFolder(string profiles, string folder, string taskButton, Action<Form> setOptions)
        {
            TaskRun run = null;
            // The earlier value, which may be null, is kept because environment changes last for
            // the whole test process.
            string profilesBefore = Environment.GetEnvironmentVariable("EMAILXPORT_OUTLOOK_PROFILES");
            try
            {
                // The profiles folder is handed to the application through this variable before
                // any window opens.
                Environment.SetEnvironmentVariable("EMAILXPORT_OUTLOOK_PROFILES", profiles);
                Ui.Run(() =>
                {
                    using (MainWindow w = new MainWindow())
                    {
                        // For this source type the second argument is the profile name "P", not a
                        // path.
                        w.Wait(w.Form.funToAddSource("Outlook", "P"));
                        // The store is the only top-level node. Single requires exactly one of its
                        // child folders to carry the given name, and only that folder is ticked.
                        w.Form.funToCheckNode(w.Tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == folder), true);
                        run = RunTask(w, taskButton, setOptions);
                    }
                });
            }
            finally
            {
                // The variable is restored even when the task or an assertion inside Ui.Run
                // throws.
                Environment.SetEnvironmentVariable("EMAILXPORT_OUTLOOK_PROFILES", profilesBefore);
                // These static fields of MainFormCustom outlive the window, so they are reset
                // here. A later test then does not begin with the values this run left.
                MainFormCustom.m_NS = null;
                MainFormCustom.m_ChoosedProfile = "";
            }
            return run;
        }

        /// <summary>
        /// This returns the setOptions callback RunTask calls on the dialog. It first fills
        /// textBoxPath, then applies each setting in order by control name: a bool ticks a check
        /// box or radio button, and a string becomes any other control's Text. For example,
        /// ("checkBoxFilter", true) and ("textBoxExtensions", ".pdf") tick the filter and then type
        /// the list. A value of the wrong type throws a cast error.
        /// </summary>
        private static Action<Form> Options(string output, params (string name, object value)[] settings)
        {
            return form =>
            {
                Find<TextBox>(form, "textBoxPath").Text = output;
                foreach ((string name, object value) in settings)
                {
                    Control control = Find<Control>(form, name);
                    if (control is CheckBox box)
                        box.Checked = (bool)value;
                    else if (control is RadioButton radio)
                        radio.Checked = (bool)value;
                    else
                        control.Text = (string)value;
                }
            };
        }

        // The files under folder, as sorted relative paths with '/'.
        private static string[] Files(string folder)
        {
            // A missing folder gives an empty list, so a test can assert that nothing was written
            // even if the task never created the folder.
            if (!Directory.Exists(folder))
                return new string[0];
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(folder.Length + 1).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        // Writes the message of the EML text as name in folder, in the form its extension names.
        private static void Message(string folder, string name, string eml)
        {
            // A .msg name goes through Msg. An .emlx name is written as the EML length, a newline,
            // then the EML, so a 300-character EML starts with "300" and a newline. Any other name
            // gets the EML text unchanged.
            if (name.EndsWith(".msg"))
                Msg(folder, name, eml);
            else
                Write(folder, name, name.EndsWith(".emlx") ? eml.Length + "\n" + eml : eml);
        }

        /// <summary>
        /// There are two sources: an EML folder with a subfolder Inbox, and an MBOX file. The
        /// output copies each source under a folder of its name, with the MBOX messages in a folder
        /// mbox below "one.mbox".
        /// </summary>
        [Fact]
        public void AttachmentsOfTheCheckedFoldersAreSavedInACopyOfTheirTree()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml"), output = Path.Combine(root, "out");
            Write(eml, "top.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Top", "a.pdf", "b.txt"));
            Write(Path.Combine(eml, "Inbox"), "in.eml", EmlWithAttachments("carol@example.com", "bob@example.com", null, "In", "c.pdf"));
            string mbox = Write(root, "one.mbox", MboxOf(EmlWithAttachments("dave@example.com", "bob@example.com", null, "Box", "d.pdf", "e.txt")));

            // The output folder does not exist beforehand; the task creates it along with the
            // copied tree.
            TaskRun run = RunOn(new[] { new[] { "EML Folder", eml }, new[] { "MBOX File", mbox } }, "buttonAttachment", Options(output));

            // One trial notice is shown for the whole run, even though two sources are extracted.
            Assert.Equal(new[] { TrialAttachments }, run.Messages.Select(m => m.Split('\n')[0].Trim()));
            Assert.Equal("Extraction Completed.", run.Status);
            // The expected listing is in the ordinal order Files produces, which puts the
            // capitalised Inbox before the lowercase file names.
            Assert.Equal(new[] { "eml/Inbox/c.pdf", "eml/a.pdf", "eml/b.txt", "one.mbox/mbox/d.pdf", "one.mbox/mbox/e.txt" }, Files(output));
            // Spot checks of content confirm that each attachment is written with its own body and
            // not just its name.
            Assert.Equal("Content of c.pdf", File.ReadAllText(Path.Combine(output, "eml", "Inbox", "c.pdf")));
            Assert.Equal("Content of e.txt", File.ReadAllText(Path.Combine(output, "one.mbox", "mbox", "e.txt")));
        }

        [Fact]
        public void AttachmentsWhoseSavedNamesMeetAreAllKept()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml"), output = Path.Combine(root, "out");
            // Names too long for the folder are cut to their first 10 characters.
            string first = "Quarterly_" + new string('x', 200) + "1.pdf", second = "Quarterly_" + new string('y', 200) + "2.pdf";
            Write(eml, "long.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Long", first, second));

            // One source holds a single message with two attachments whose names differ only after
            // the tenth character.
            TaskRun run = RunOn(new[] { new[] { "EML Folder", eml } }, "buttonAttachment", Options(output));

            Assert.Equal("Extraction Completed.", run.Status);
            // Both names are cut to the same "Quarterly_" start and saved as "(Sorted)" with a
            // ".temp" extension. The second one to be saved gets "(1)" instead of replacing the
            // first.
            Assert.Equal(new[] { "eml/Quarterly_(Sorted)(1).temp", "eml/Quarterly_(Sorted).temp" }, Files(output));
            // The numbered file holds the y attachment, showing the later attachment is the one
            // renamed.
            Assert.Equal("Content of " + second, File.ReadAllText(Path.Combine(output, "eml", "Quarterly_(Sorted)(1).temp")));
        }

        [Fact]
        public void APngWithoutExtensionIsKeptBesideAPngOfTheSameName()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml"), output = Path.Combine(root, "out");
            // Two PNG images: the signature, a different byte, and the IEND chunk.
            Func<byte, string> png = b => Convert.ToBase64String(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, b, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 });
            Func<string, string> text = name => Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("Content of " + name));
            // The generated text bodies of the two attachments are found by their Base64 text and
            // replaced with the two images. The attachment named "pic", which has no extension,
            // therefore carries image bytes.
            Write(eml, "pic.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Pictures", "pic.png", "pic")
                .Replace(text("pic.png"), png(1)).Replace(text("pic"), png(2)));

            // checkBoxWithoutExtension is ticked, so the nameless-extension attachment is saved as
            // a .png. It meets the existing pic.png and is numbered "(1)".
            TaskRun run = RunOn(new[] { new[] { "EML Folder", eml } }, "buttonAttachment", Options(output, ("checkBoxWithoutExtension", true)));

            Assert.Equal("Extraction Completed.", run.Status);
            Assert.Equal(new[] { "eml/pic(1).png", "eml/pic.png" }, Files(output));
            // Byte 11 is where the two images differ. Reading 1 there shows pic.png kept the
            // attachment that already had the name, while the extensionless one became the
            // numbered copy.
            Assert.Equal(1, File.ReadAllBytes(Path.Combine(output, "eml", "pic.png"))[11]);
        }

        [Fact]
        public void ARootTickedWithASubfolderUntickedGivesItsOwnItemsAndTheTickedSubfolders()
        {
            // Three folders are made: the root's own message, Sub, which stays ticked, and Other,
            // which is unticked.
            string root = NewFolder(), mail = Path.Combine(root, "mail"), dest = Path.Combine(root, "out"), output = Path.Combine(root, "att");
            Write(mail, "own.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Own", "r.txt"));
            Write(Path.Combine(mail, "Sub"), "sub.eml", EmlWithAttachments("carol@example.com", "bob@example.com", null, "Deep", "s.txt"));
            Write(Path.Combine(mail, "Other"), "o.eml", EmlWithAttachments("dave@example.com", "bob@example.com", null, "Left", "o.txt"));
            ExportRun export = new ExportRun();
            TaskRun run = null;
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(mail)));
                    TreeNode node = w.Tree.Nodes[0];
                    w.Form.funToCheckNode(node, true);
                    // Unticking Other after ticking the root leaves the root with its own items
                    // and Sub still ticked.
                    w.Form.funToCheckNode(node.Nodes.Cast<TreeNode>().Single(n => n.Text == "Other"), false);
                    // The root's state image must read 2 before either task runs on these ticks.
                    Assert.Equal(2, node.StateImageIndex);
                    // An EML export runs first on the same ticks. Its files are named after the
                    // subjects Own and Deep, and it leaves out Other just as the extraction does.
                    export.Run(w, "EML", Win(dest));
                    run = RunTask(w, "buttonAttachment", Options(output));
                }
            });

            // The export's status is checked separately from the extraction that follows in the
            // same window.
            Assert.Equal("Export Completed.", export.Status);
            Assert.Equal(new[] { "mail/Own.eml", "mail/Sub/Deep.eml" }, Files(dest));
            Assert.Equal("Extraction Completed.", run.Status);
            // The root's own r.txt and Sub's s.txt are extracted, but nothing comes from Other.
            Assert.Equal(new[] { "mail/Sub/s.txt", "mail/r.txt" }, Files(output));
        }

        /// <summary>The mail source "mail" holds the folder ":" and below it "Sub" with one
        /// message; whole ticks the source, else Sub alone is ticked.</summary>
        [Theory]
        [InlineData("EML Folder", "buttonAttachment", false)]
        [InlineData("EML Folder", "buttonEmail", false)]
        [InlineData("EMLX Folder", "buttonAttachment", false)]
        [InlineData("MSG Folder", "buttonAttachment", false)]
        [InlineData("Outlook", "buttonAttachment", false)]
        [InlineData("Outlook", "buttonAttachment", true)]
        [InlineData("Outlook", "buttonEmail", true)]
        [InlineData("OST/PST", "buttonEmail", true)]
        [InlineData("OST/PST", "buttonEmail", false)]
        [InlineData("OST/PST", "buttonAttachment", true)]
        [InlineData("OST/PST", "buttonAttachment", false)]
        public void AFolderNamedOnlyWithColonsKeepsThePathAboveIt(string type, string job, bool whole)
        {
            // Every case uses a fresh root, so the output and the profiles folder never hold files
            // from another case.
            string root = NewFolder(), profiles = Path.Combine(root, "Profiles"), output = Path.Combine(root, "out");
            // The Outlook profile P holds the store "mail"; any other source is the folder or file "mail".
            string mail = Path.Combine(type == "Outlook" ? Path.Combine(profiles, "P") : root, "mail");
            // ':' is left out of output folder names, so this folder's name is empty there.
            string sub = Path.Combine(mail, ":", "Sub"), message = EmlWithAttachments("alice@example.com", "bob@example.com", null, "Sub", "s.txt");
            // Each branch stores the same message in the form its source type reads. These are an
            // emlx with a length prefix, an .msg converted through Aspose.Email, a Unicode PST
            // with the folders ":" and then "Sub", and otherwise a plain .eml under mail/:/Sub.
            if (type == "EMLX Folder")
                Write(sub, "s.emlx", message.Length + "\n" + message);
            else if (type == "MSG Folder")
                Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(Write(root, "s.eml", message), new Aspose.Email.EmlLoadOptions()))
                    .Save(Path.Combine(Directory.CreateDirectory(sub).FullName, "s.msg"), Aspose.Email.SaveOptions.DefaultMsgUnicode);
            else if (type == "OST/PST")
            {
                // For this type, the path mail is the PST file itself, not a folder.
                using (Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.Create(mail, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode))
                    pst.RootFolder.AddSubFolder(":", true).AddSubFolder("Sub", true).AddMessage(
                        Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(Write(root, "s.eml", message), new Aspose.Email.EmlLoadOptions())));
            }
            else
                Write(sub, "s.eml", message);
            // The variable is set for every source type, and restored below exactly as
            // RunOnOutlookFolder does.
            TaskRun run = null;
            string profilesBefore = Environment.GetEnvironmentVariable("EMAILXPORT_OUTLOOK_PROFILES");
            try
            {
                Environment.SetEnvironmentVariable("EMAILXPORT_OUTLOOK_PROFILES", profiles);
                Ui.Run(() =>
                {
                    using (MainWindow w = new MainWindow())
                    {
                        w.Wait(w.Form.funToAddSource(type, type == "Outlook" ? "P" : Win(mail)));
                        // When the source is not ticked whole, Sub is reached by position: the
                        // source's first child is ":", and Sub is its first child.
                        w.Form.funToCheckNode(whole ? w.Tree.Nodes[0] : w.Tree.Nodes[0].Nodes[0].Nodes[0], true);
                        // For the address task, one file per folder is chosen so the CSV lands in
                        // Sub's output folder rather than at the top.
                        run = RunTask(w, job, job == "buttonEmail" ? Options(output, ("checkBoxOneFilePerFolder", true)) : Options(output));
                    }
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("EMAILXPORT_OUTLOOK_PROFILES", profilesBefore);
                // The MainFormCustom statics are reset so a later Outlook test starts without the
                // session this case opened.
                MainFormCustom.m_NS = null;
                MainFormCustom.m_ChoosedProfile = "";
            }

            Assert.Equal("Extraction Completed.", run.Status);
            // In every case ":" adds no level, so output is mail/Sub both when the source is
            // ticked whole and when Sub alone is ticked.
            Assert.Equal(new[] { job == "buttonEmail" ? "mail/Sub/Email Addresses.csv" : "mail/Sub/s.txt" }, Files(output));
        }

        [Fact]
        public void ASourceNamedOnlyWithColonsIsSavedInTheOutputFolderItself()
        {
            // The source folder itself is named ":".
            string root = NewFolder(), mail = Path.Combine(root, ":"), output = Path.Combine(root, "out");
            Write(mail, "t.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Top", "t.txt"));
            Write(Path.Combine(mail, "Sub"), "s.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Sub", "s.txt"));

            TaskRun run = RunOn(new[] { new[] { "EML Folder", mail } }, "buttonAttachment", Options(output));

            Assert.Equal("Extraction Completed.", run.Status);
            // The source's own output name is empty, so t.txt lands directly in out and Sub sits
            // right below it.
            Assert.Equal(new[] { "Sub/s.txt", "t.txt" }, Files(output));
        }

        [Fact]
        public void AddressesOfTheCheckedFoldersAreSavedInOneFile()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml"), output = Path.Combine(root, "out");
            Write(eml, "top.eml", EmlWithAttachments("alice@example.com", "bob@example.com", "carol@example.com", "Top"));
            Write(Path.Combine(eml, "Inbox"), "in.eml", EmlWithAttachments("Dave <dave@example.com>", "Bob Smith <BOB@example.com>, erin@example.com", null, "In"));
            string mbox = Write(root, "one.mbox", MboxOf(EmlWithAttachments("frank@example.com", "bob@example.com", "gina@example.com", "Box")));

            // BCC is unticked and a single file is chosen for all sources.
            TaskRun run = RunOn(new[] { new[] { "EML Folder", eml }, new[] { "MBOX File", mbox } }, "buttonEmail",
                Options(output, ("checkBoxBCC", false), ("checkBoxOneFilePerFolder", false)));

            // Again, one notice is shown for the run across both sources.
            Assert.Equal(new[] { TrialAddresses }, run.Messages.Select(m => m.Split('\n')[0].Trim()));
            Assert.Equal("Extraction Completed.", run.Status);
            Assert.Contains("Email Addresses.csv", Files(output));
            // Rows group by To, CC, then From, and within a group they are not alphabetical (gina
            // before carol, frank before alice), so the exact order is asserted. bob appears once
            // although three messages name him, one in capitals, and display names are dropped.
            Assert.Equal(new[]
            {
                "Type,Email Address",
                "To,bob@example.com", "To,erin@example.com",
                "CC,gina@example.com", "CC,carol@example.com",
                "From,frank@example.com", "From,alice@example.com", "From,dave@example.com",
            }, File.ReadAllLines(Path.Combine(output, "Email Addresses.csv")));
        }

        [Theory]
        [InlineData("buttonAttachment")]
        [InlineData("buttonEmail")]
        public void AFolderGoneFromDiskIsReportedWhenTheTaskStarts(string taskButton)
        {
            // The folder is created with a message so that adding the source succeeds before the
            // folder is removed.
            string root = NewFolder(), eml = Path.Combine(root, "eml");
            Write(eml, "a.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "A", "c.pdf"));
            TaskRun run = null;

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    w.Form.funToCheckNode(w.Tree.Nodes[0], true);
                    // The folder is deleted after adding and ticking, so the tree still lists a
                    // source that is gone from disk.
                    Directory.Delete(eml, true);
                    run = RunTask(w, taskButton, Options(Path.Combine(root, "out")));
                }
            });

            // Two boxes are seen, and the second names the missing folder's path. The dialog never
            // opens, so the check happens when the task starts, before any options are asked for.
            Assert.Equal(2, run.Messages.Count);
            Assert.Contains(eml, run.Messages[1]);
            Assert.False(run.DialogShown);
        }

        [Fact]
        public void AnAddressBeyondAsciiIsSavedAsItIsWritten()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml"), output = Path.Combine(root, "out");
            // Sender and subject contain characters outside ASCII.
            Write(eml, "m.eml", EmlWithAttachments("jörg@exämple.com", "bob@example.com", null, "Grüße"));

            // Unticking To leaves the sender as the only address the message gives.
            TaskRun run = RunOn(new[] { new[] { "EML Folder", eml } }, "buttonEmail", Options(output, ("checkBoxTo", false)));

            // ReadAllLines detects the encoding from a byte order mark and otherwise reads UTF-8.
            // The address must come back with its umlauts as written.
            Assert.Equal(new[] { "Type,Email Address", "From,jörg@exämple.com" }, File.ReadAllLines(Path.Combine(output, "Email Addresses.csv")));
        }

        [Fact]
        public void ExtractionFromSelectedRowsIsRefusedByTheTrial()
        {
            TaskRun attachments = null, addresses = null;
            // The static m_Choosed is saved so the test can check that the refused commands leave
            // it unchanged.
            string chosen = MainFormCustom.m_Choosed;
            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    DataGridView grid = w.Get<DataGridView>("dataGridView1");
                    ContextMenuStrip menu = grid.ContextMenuStrip;
                    // Both context menu items of the grid are tried in turn in the same window,
                    // attachments first.
                    foreach (string item in new[] { "extractAttachmentsToolStripMenuItem", "extractEmailAddressesToolStripMenuItem" })
                    {
                        // The menu is shown at a point on the grid and the item is clicked inside
                        // start, so the timer answers any box it raises.
                        TaskRun run = RunTask(w, () =>
                        {
                            menu.Show(grid, new Point(10, 10));
                            menu.Items[item].PerformClick();
                        }, form => { });
                        // The first run is the attachment item, following the order of the array
                        // above.
                        if (attachments == null) attachments = run; else addresses = run;
                    }
                }
            });

            foreach (TaskRun run in new[] { attachments, addresses })
            {
                // Each command shows only the refusal, opens no dialog and no run window, so no
                // status is recorded.
                Assert.Equal(new[] { "This feature is not available in Trial Version Tool." }, run.Messages);
                Assert.False(run.DialogShown);
                Assert.Null(run.Status);
            }
            Assert.Equal(chosen, MainFormCustom.m_Choosed);
        }

        [Fact]
        public void TheExtensionFilterKeepsOnlyOrLeavesOutTheListedTypesInAnyCase()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml");
            // "C.PDF" differs from the other PDFs only in case.
            Write(eml, "top.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Top", "a.pdf", "b.txt", "C.PDF"));
            string mbox = Write(root, "one.mbox", MboxOf(EmlWithAttachments("dave@example.com", "bob@example.com", null, "Box", "d.pdf", "e.txt")));
            string[][] sources = { new[] { "EML Folder", eml }, new[] { "MBOX File", mbox } };

            // The include filter is given ".pdf" with a leading dot.
            RunOn(sources, "buttonAttachment", Options(Path.Combine(root, "only"), ("checkBoxFilter", true), ("radioButtonInclude", true), ("textBoxExtensions", ".pdf")));
            // The exclude filter is given "PDF" in capitals and without a dot.
            RunOn(sources, "buttonAttachment", Options(Path.Combine(root, "but"), ("checkBoxFilter", true), ("radioButtonExclude", true), ("textBoxExtensions", "PDF")));

            // C.PDF matches ".pdf", and both runs treat "PDF" and ".pdf" alike, so case is ignored
            // and the leading dot is optional.
            Assert.Equal(new[] { "eml/C.PDF", "eml/a.pdf", "one.mbox/mbox/d.pdf" }, Files(Path.Combine(root, "only")));
            Assert.Equal(new[] { "eml/b.txt", "one.mbox/mbox/e.txt" }, Files(Path.Combine(root, "but")));
        }

        [Fact]
        public void OneFilePerFolderGivesEachFolderItsOwnAddressesInACopyOfTheTree()
        {
            // set holds its only message one level down, in a subfolder a.
            string root = NewFolder(), eml = Path.Combine(root, "eml"), set = Path.Combine(root, "set"), output = Path.Combine(root, "out");
            Write(eml, "top.eml", EmlWithAttachments("alice@example.com", "bob@example.com", "bob@example.com, carol@example.com", "Top"));
            Write(Path.Combine(eml, "Inbox"), "in.eml", EmlWithAttachments("dave@example.com", "erin@example.com", null, "In"));
            Write(Path.Combine(set, "a"), "x.eml", EmlWithAttachments("frank@example.com", "gina@example.com", null, "X"));

            // The "EML File" source takes the set folder, and radioButtonOutlook chooses the
            // "Outlook Contacts.csv" layout.
            TaskRun run = RunOn(new[] { new[] { "EML Folder", eml }, new[] { "EML File", set } }, "buttonEmail",
                Options(output, ("checkBoxOneFilePerFolder", true), ("radioButtonOutlook", true)));

            Assert.Equal("Extraction Completed.", run.Status);
            // The file-set source gets a single CSV for itself, even though its message sits in
            // subfolder a. Each folder of the EML source gets its own CSV.
            Assert.Equal(new[] { "eml/Inbox/Outlook Contacts.csv", "eml/Outlook Contacts.csv", "set/Outlook Contacts.csv" }, Files(output));
            // bob is both To and CC of one message, so he forms one row whose Categories joins the
            // kinds with ";". With no display name given, the address is repeated in that column.
            Assert.Equal(new[]
            {
                "E-mail Address,E-mail Display Name,Categories",
                "bob@example.com,bob@example.com,To;CC",
                "carol@example.com,carol@example.com,CC",
                "alice@example.com,alice@example.com,From",
            }, File.ReadAllLines(Path.Combine(output, "eml", "Outlook Contacts.csv")));
            // Only the address column is compared here; To rows still come before From rows.
            Assert.Equal(new[] { "erin@example.com", "dave@example.com" }, File.ReadAllLines(Path.Combine(output, "eml", "Inbox", "Outlook Contacts.csv")).Skip(1).Select(l => l.Split(',')[0]));
            Assert.Equal(new[] { "gina@example.com", "frank@example.com" }, File.ReadAllLines(Path.Combine(output, "set", "Outlook Contacts.csv")).Skip(1).Select(l => l.Split(',')[0]));
        }

        [Fact]
        public void AnOlmFolderGivesItsAttachmentsInExcludeModeAndTheAddressesOfItsSubfolders()
        {
            string root = NewFolder(), output = Path.Combine(root, "out");
            // The Olm helper builds the archive file from entries of a path inside it and the EML
            // text.
            string olm = Olm(Path.Combine(root, "mail.olm"),
                ("Inbox/m1.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "M1", "a.pdf", "b.txt")),
                ("Inbox/Sub/m2.eml", EmlWithAttachments("carol@example.com", "dave@example.com", null, "M2", "c.txt")),
                ("Inbox/Other/m3.eml", EmlWithAttachments("erin@example.com", "frank@example.com", null, "M3")));
            TaskRun attachments = null, addresses = null;

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("OLM", Win(olm)));
                    // Other is found by name under Inbox, which is the first folder of the
                    // archive's top node.
                    TreeNode other = w.Tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Other");
                    // Inbox is ticked without Other: it is partly checked and gives only its own items.
                    w.Form.funToCheckNode(w.Tree.Nodes[0].Nodes[0], true);
                    w.Form.funToCheckNode(other, false);

                    // The exclude filter drops a.pdf, leaving b.txt from Inbox and c.txt from Sub.
                    attachments = RunTask(w, "buttonAttachment", Options(output, ("checkBoxFilter", true), ("radioButtonExclude", true), ("textBoxExtensions", ".pdf")));
                    // The second task runs in the same window with the same ticks and the same
                    // output folder, so the listing below holds both runs' files.
                    addresses = RunTask(w, "buttonEmail", Options(output, ("checkBoxOneFilePerFolder", true)));
                }
            });

            Assert.Equal(new[] { TrialAttachments }, attachments.Messages.Select(m => m.Split('\n')[0].Trim()));
            Assert.Equal(new[] { TrialAddresses }, addresses.Messages.Select(m => m.Split('\n')[0].Trim()));
            // Other adds nothing to either run. Inbox and Sub each get their own address CSV and
            // attachments.
            Assert.Equal(new[] { "mail.olm/Inbox/Email Addresses.csv", "mail.olm/Inbox/Sub/Email Addresses.csv", "mail.olm/Inbox/Sub/c.txt", "mail.olm/Inbox/b.txt" }, Files(output));
            // Sub's CSV holds only m2's addresses, To before From.
            Assert.Equal(new[] { "Type,Email Address", "To,dave@example.com", "From,carol@example.com" }, File.ReadAllLines(Path.Combine(output, "mail.olm", "Inbox", "Sub", "Email Addresses.csv")));
        }

        [Fact]
        public void ACheckedOlmFileGivesTheAttachmentsOfEachOfItsFolders()
        {
            string root = NewFolder(), output = Path.Combine(root, "out");
            // Twelve Archive messages, each with one attachment, are added after the two Inbox
            // ones so that the cap applies to Archive only.
            string olm = Olm(Path.Combine(root, "arch.olm"), new[]
            {
                ("Inbox/m1.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "M1", "a.pdf", "b.txt")),
                ("Inbox/Sub/m2.eml", EmlWithAttachments("carol@example.com", "bob@example.com", null, "M2", "c.txt")),
            }.Concat(Enumerable.Range(1, 12).Select(i => ("Archive/m" + i + ".eml", EmlWithAttachments("dave@example.com", "bob@example.com", null, "A" + i, "n" + i + ".txt")))).ToArray());

            TaskRun run = RunOn(new[] { new[] { "OLM", olm } }, "buttonAttachment", Options(output));

            string[] files = Files(output);
            Assert.Equal("Extraction Completed.", run.Status);
            // Inbox's own attachments and Sub's are all present, since each folder has fewer than
            // the capped number of items.
            Assert.Equal(new[] { "arch.olm/Inbox/Sub/c.txt", "arch.olm/Inbox/a.pdf", "arch.olm/Inbox/b.txt" }, files.Where(f => f.StartsWith("arch.olm/Inbox/")));
            // The trial reads 10 items of each OLM folder.
            Assert.Equal(10, files.Count(f => f.StartsWith("arch.olm/Archive/")));
            // Every file holds exactly the text its own name was generated with, so no attachment
            // took another's content.
            Assert.All(files, f => Assert.Equal(System.Text.Encoding.ASCII.GetBytes("Content of " + Path.GetFileName(f)), File.ReadAllBytes(Path.Combine(output, f))));
        }

        [Theory]
        [InlineData("IPM.TaskRequest", "Task")]
        [InlineData("IPM.Schedule.Meeting.Request", "Calendar")]
        public void TheRecipientsOfAnOutlookRequestAreAddressesOfItsKind(string messageClass, string kind)
        {
            // The profile P holds a store named Store, whose folder Tasks receives the request.
            string root = NewFolder(), profiles = Path.Combine(root, "Profiles"), tasks = Path.Combine(profiles, "P", "Store", "Tasks"), output = Path.Combine(root, "out");
            Directory.CreateDirectory(tasks);
            string eml = Write(root, "t.eml", EmlWithAttachments("alice@example.com", "bob@example.com", "carol@example.com", "Task"));
            Aspose.Email.Mapi.MapiMessage request = Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(eml, new Aspose.Email.EmlLoadOptions()));
            // Only the message class changes; the To and CC recipients of the loaded EML stay as
            // they were.
            request.MessageClass = messageClass;
            request.Save(Path.Combine(tasks, "t.msg"), Aspose.Email.SaveOptions.DefaultMsgUnicode);
            // To, CC, BCC and From are all unticked, so any row written must come from the
            // request's own kind.
            TaskRun run = RunOnOutlookFolder(profiles, "Tasks", "buttonEmail", Options(output, ("checkBoxTo", false), ("checkBoxCC", false), ("checkBoxBCC", false), ("checkBoxFrom", false)));

            Assert.Equal("Extraction Completed.", run.Status);
            // Both bob (To) and carol (CC) are listed under the request's kind, and the sender
            // alice is absent.
            Assert.Equal(new[] { "Type,Email Address", kind + ",bob@example.com", kind + ",carol@example.com" }, File.ReadAllLines(Path.Combine(output, "Email Addresses.csv")));
        }

        [Fact]
        public void TheCcRecipientsOfAnOutlookMailAreCcAddresses()
        {
            string root = NewFolder(), profiles = Path.Combine(root, "Profiles"), output = Path.Combine(root, "out");
            // A plain EML in the Inbox of the store is enough for this source.
            Write(Path.Combine(profiles, "P", "Store", "Inbox"), "m.eml", EmlWithAttachments("alice@example.com", "bob@example.com", "carol@example.com", "Mail"));
            // To and From are unticked, which leaves carol's CC as the only address the message
            // gives.
            TaskRun run = RunOnOutlookFolder(profiles, "Inbox", "buttonEmail", Options(output, ("checkBoxTo", false), ("checkBoxFrom", false)));

            Assert.Equal("Extraction Completed.", run.Status);
            Assert.Equal(new[] { "Type,Email Address", "CC,carol@example.com" }, File.ReadAllLines(Path.Combine(output, "Email Addresses.csv")));
        }

        [Fact]
        public void TheAttachmentsOfAnOutlookMeetingRequestAreSaved()
        {
            string root = NewFolder(), profiles = Path.Combine(root, "Profiles"), inbox = Path.Combine(profiles, "P", "Store", "Inbox"), output = Path.Combine(root, "out");
            string eml = Write(root, "m.eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Meeting", "agenda.txt"));
            Aspose.Email.Mapi.MapiMessage request = Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(eml, new Aspose.Email.EmlLoadOptions()));
            // The meeting request class is set on the message that carries agenda.txt.
            request.MessageClass = "IPM.Schedule.Meeting.Request";
            Directory.CreateDirectory(inbox);
            request.Save(Path.Combine(inbox, "m.msg"), Aspose.Email.SaveOptions.DefaultMsgUnicode);
            TaskRun run = RunOnOutlookFolder(profiles, "Inbox", "buttonAttachment", Options(output));

            Assert.Equal("Extraction Completed.", run.Status);
            // The output path starts at the store folder Store, not at the profile, followed by
            // Inbox.
            Assert.Equal(new[] { "Store/Inbox/agenda.txt" }, Files(output));
        }

        [Fact]
        public void TheTrialCapsTheItemsOfEachFolder()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml");
            // Thirty messages each have one attachment and a distinct sender, so counting files or
            // From rows counts messages.
            string[] messages = Enumerable.Range(1, 30).Select(i => EmlWithAttachments("sender" + i + "@example.com", "bob@example.com", null, "M" + i, "n" + i + ".txt")).ToArray();
            // Two-digit names m00 to m29 keep the files in the same order as their numbers.
            for (int i = 0; i < 30; i++)
                Write(eml, "m" + i.ToString("00") + ".eml", messages[i]);
            // The same thirty messages also go into a single MBOX file.
            string mbox = Write(root, "big.mbox", MboxOf(messages));
            string[][] sources = { new[] { "EML Folder", eml }, new[] { "MBOX File", mbox } };

            RunOn(sources, "buttonAttachment", Options(Path.Combine(root, "attachments")));
            // With To unticked and one file per folder, each source's CSV holds one From row per
            // message read.
            RunOn(sources, "buttonEmail", Options(Path.Combine(root, "addresses"), ("checkBoxTo", false), ("checkBoxOneFilePerFolder", true)));

            string[] files = Files(Path.Combine(root, "attachments"));
            // Of thirty messages, twenty-five are read in the EML folder and in the MBOX, for
            // attachments and for addresses alike.
            Assert.Equal(25, files.Count(f => f.StartsWith("eml/")));
            Assert.Equal(25, files.Count(f => f.StartsWith("big.mbox/mbox/")));
            Assert.Equal(25, File.ReadAllLines(Path.Combine(root, "addresses", "eml", "Email Addresses.csv")).Count(l => l.StartsWith("From,")));
            Assert.Equal(25, File.ReadAllLines(Path.Combine(root, "addresses", "big.mbox", "mbox", "Email Addresses.csv")).Count(l => l.StartsWith("From,")));
        }

        [Fact]
        public void CancelStopsTheRunAtTheUsersYes()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml"), output = Path.Combine(root, "out");
            // Twenty folders of twenty-five messages each make 500 attachments in all.
            for (int f = 0; f < 20; f++)
                for (int i = 0; i < 25; i++)
                    Write(Path.Combine(eml, "F" + f), "m" + i + ".eml", EmlWithAttachments("alice@example.com", "bob@example.com", null, "M", "n" + i + ".txt"));

            // onRun presses button1 once, when the run window is first seen. RunTask answers the
            // stop question with Yes.
            TaskRun run = RunOn(new[] { new[] { "EML Folder", eml } }, "buttonAttachment", Options(output),
                level => Find<Button>(level, "button1").PerformClick());

            // The stop question is the last box, after any earlier notice.
            Assert.Equal("Do you want to stop the data extraction?", run.Messages.Last());
            Assert.Equal("Data extraction aborted by the user.", run.Status);
            // Fewer than the 500 attachments shows the stop took effect; zero is also accepted.
            Assert.InRange(Files(output).Length, 0, 499);
        }

        [Fact]
        public void TheDialogAsksAgainForWhatIsMissingAndAFailedRunStillEndsInDone()
        {
            string root = NewFolder(), eml = Path.Combine(root, "eml");
            Write(Path.Combine(eml, "Inbox"), "in.eml", EmlWithAttachments("dave@example.com", "erin@example.com", null, "In", "c.pdf"));
            Write(Path.Combine(eml, "Inbox", "Sub"), "s.eml", EmlWithAttachments("dave@example.com", "erin@example.com", null, "Sub"));
            Write(Path.Combine(eml, "Inbox", "Sub2"), "t.eml", EmlWithAttachments("dave@example.com", "erin@example.com", null, "Sub2"));
            TaskRun noFolder = null, noExtension = null, noKind = null, failed = null;

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    // Inbox is ticked, and then its first subfolder is unticked.
                    w.Form.funToCheckNode(w.Tree.Nodes[0].Nodes[0], true);
                    w.Form.funToCheckNode(w.Tree.Nodes[0].Nodes[0].Nodes[0], false);
                    // An empty output path is refused. RunTask then sees the dialog again and
                    // cancels it.
                    noFolder = RunTask(w, "buttonAttachment", Options(""));
                    // An extension list of only a space, a semicolon and a space counts as no
                    // extensions.
                    noExtension = RunTask(w, "buttonAttachment", Options(Path.Combine(root, "out"), ("checkBoxFilter", true), ("textBoxExtensions", " ; ")));
                    // Every kind of address is unticked, including the contact, calendar, task and
                    // journal kinds.
                    noKind = RunTask(w, "buttonEmail", Options(Path.Combine(root, "out"), ("checkBoxTo", false), ("checkBoxCC", false), ("checkBoxBCC", false),
                        ("checkBoxFrom", false), ("checkBoxContact", false), ("checkBoxCalendar", false), ("checkBoxTask", false), ("checkBoxJournal", false)));

                    // Inbox is partly checked (one subfolder unticked), so the run lists Inbox's own
                    // messages first, and Inbox is deleted while the dialog is open.
                    failed = RunTask(w, "buttonEmail", form =>
                    {
                        // Inbox is deleted while the dialog is open, before the options are
                        // filled. The dialog's OK then starts a run on a folder that is gone.
                        Directory.Delete(Path.Combine(eml, "Inbox"), true);
                        Options(Path.Combine(root, "failed"))(form);
                    });
                }
            });

            // Each refusal is the last box its run recorded before the dialog was cancelled.
            Assert.Equal("Please choose the folder to save the extracted data in.", noFolder.Messages.Last());
            Assert.StartsWith("Please enter the extensions", noExtension.Messages.Last());
            Assert.Equal("Please select at least one kind of address to extract.", noKind.Messages.Last());
            // None of the three refused runs reached Done, and none created the output folder.
            Assert.All(new[] { noFolder, noExtension, noKind }, run => Assert.Null(run.Status));
            Assert.False(Directory.Exists(Path.Combine(root, "out")));

            // The error is shown, and the window still reaches Done.
            Assert.Equal(2, failed.Messages.Count);
            // The run that failed still reaches Done, with a status that reports the error.
            Assert.Equal("Extraction stopped by an error.", failed.Status);
        }
    

        [Fact]
        public void ADamagedMessageEndsOnlyItsFolderAndTheRunGoesOn()
        {
            string root = NewFolder(), msg = Path.Combine(root, "msg"), eml = Path.Combine(root, "eml"), output = Path.Combine(root, "out");
            // Msg writes an .msg file built from the EML and returns its path, which is then
            // overwritten with damaged bytes.
            string bad = Msg(msg, "bad.msg", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Bad", "x.txt"));
            File.WriteAllBytes(bad, Damaged(File.ReadAllBytes(bad)));
            Msg(Path.Combine(msg, "Sub"), "s.msg", EmlWithAttachments("carol@example.com", "bob@example.com", null, "Sub", "s.txt"));
            Msg(Path.Combine(msg, "Other"), "o.msg", EmlWithAttachments("dave@example.com", "bob@example.com", null, "Other", "o.txt"));
            Write(eml, "top.eml", EmlWithAttachments("erin@example.com", "bob@example.com", null, "Top", "a.txt"));
            TaskRun run = null;

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    // The MSG source is added first, so it is the first top-level node used below.
                    w.Wait(w.Form.funToAddSource("MSG Folder", Win(msg)));
                    w.Wait(w.Form.funToAddSource("EML Folder", Win(eml)));
                    foreach (TreeNode node in w.Tree.Nodes)
                        w.Form.funToCheckNode(node, true);
                    // msg is partly checked, so its own messages are read first, and one is damaged.
                    w.Form.funToCheckNode(w.Tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Other"), false);
                    run = RunTask(w, "buttonAttachment", Options(output));
                }
            });

            // The damage is shown as a box with exactly this text.
            Assert.Contains("Invalid storage type: 9.", run.Messages);
            Assert.Equal("Extraction Completed.", run.Status);
            // Nothing comes from the msg folder's own messages or from Other, while Sub and the
            // EML source still give theirs, so the run completes.
            Assert.Equal(new[] { "eml/a.txt", "msg/Sub/s.txt" }, Files(output));
        }

        [Fact]
        public void ADamagedMessageOfACheckedMsgFolderLeavesItsOtherMessagesAndSubfolders()
        {
            string root = NewFolder(), msg = Path.Combine(root, "msg"), output = Path.Combine(root, "out");
            string bad = Msg(msg, "bad.msg", EmlWithAttachments("alice@example.com", "bob@example.com", null, "Bad", "x.txt"));
            File.WriteAllBytes(bad, Damaged(File.ReadAllBytes(bad)));
            // A good message sits beside the damaged one in the same folder.
            Msg(msg, "good.msg", EmlWithAttachments("carol@example.com", "bob@example.com", null, "Good", "g.txt"));
            Msg(Path.Combine(msg, "Sub"), "s.msg", EmlWithAttachments("dave@example.com", "bob@example.com", null, "Sub", "s.txt"));

            // Here the folder is ticked whole, unlike the test above.
            TaskRun run = RunOn(new[] { new[] { "MSG Folder", msg } }, "buttonAttachment", Options(output));

            Assert.Contains("Invalid storage type: 9.", run.Messages);
            // Both the good message beside the damaged one and the subfolder still give their
            // attachments.
            Assert.Equal(new[] { "msg/Sub/s.txt", "msg/g.txt" }, Files(output));
        }

        [Theory]
        [InlineData("EML File", "buttonAttachment")]
        [InlineData("EMLX File", "buttonAttachment")]
        [InlineData("MSG File", "buttonAttachment")]
        [InlineData("EML File", "buttonEmail")]
        public void EachUnreadableFileOfAFileSetIsShownAndTheOthersAreRead(string type, string job)
        {
            string root = NewFolder(), set = Path.Combine(root, "set"), output = Path.Combine(root, "out");
            // The extension comes from the first word of the type label, so "EML File" gives
            // ".eml".
            string ext = "." + type.Split(' ')[0].ToLowerInvariant();
            // Two empty files count as messages that cannot be read.
            Write(set, "a" + ext, "");
            Write(set, "b" + ext, "");
            // Message writes c in the form of its extension.
            Message(set, "c" + ext, EmlWithAttachments("alice@example.com", "bob@example.com", null, "C", "c.txt"));

            TaskRun run = RunOn(new[] { new[] { type, set } }, job, job == "buttonEmail" ? Options(output, ("checkBoxTo", false)) : Options(output));

            // Each empty file raises one box with this text, two in all; other boxes, such as the
            // trial notice, are not counted.
            Assert.Equal(2, run.Messages.Count(m => m == "End of stream."));
            if (job == "buttonEmail")
                Assert.Equal(new[] { "Type,Email Address", "From,alice@example.com" }, File.ReadAllLines(Path.Combine(output, "Email Addresses.csv")));
            else
                Assert.Equal(new[] { "set/c.txt" }, Files(output));
        }

        /// <summary>The folder In of the source "mail" holds two empty files, which are no
        /// messages, and one from carol; below it Sub holds one from dave and Other one from erin.
        /// whole ticks In; else Other is left unticked, so In's own messages are read apart. An
        /// OLM source is the file "mail" holding these folders.</summary>
        [Theory]
        [InlineData("EMLX Folder", "buttonAttachment", true)]
        [InlineData("EMLX Folder", "buttonAttachment", false)]
        [InlineData("EML Folder", "buttonEmail", true)]
        [InlineData("EML Folder", "buttonEmail", false)]
        [InlineData("EMLX Folder", "buttonEmail", false)]
        [InlineData("MSG Folder", "buttonEmail", false)]
        [InlineData("OLM", "buttonAttachment", true)]
        [InlineData("OLM", "buttonEmail", true)]
        [InlineData("OLM", "buttonEmail", false)]
        public void EachUnreadableMessageOfAFolderIsShownAndItsOtherMessagesAndSubfoldersAreRead(string type, string job, bool whole)
        {
            string root = NewFolder(), mail = Path.Combine(root, "mail"), output = Path.Combine(root, "out");
            // An OLM source holds .eml entries. source starts as the folder and changes only for
            // OLM.
            string ext = type == "OLM" ? ".eml" : "." + type.Split(' ')[0].ToLowerInvariant(), folder = Path.Combine(mail, "In"), source = mail;
            // As in the file-set test, two empty files stand for unreadable messages.
            Write(folder, "a" + ext, "");
            Write(folder, "b" + ext, "");
            Message(folder, "c" + ext, EmlWithAttachments("carol@example.com", "bob@example.com", null, "C", "c.txt"));
            Message(Path.Combine(folder, "Sub"), "d" + ext, EmlWithAttachments("dave@example.com", "bob@example.com", null, "D", "d.txt"));
            Message(Path.Combine(folder, "Other"), "e" + ext, EmlWithAttachments("erin@example.com", "bob@example.com", null, "E", "e.txt"));
            // For OLM, the whole tree is zipped into a file named "mail" inside a folder olm, and
            // that file becomes the source. The tree still shows the folder In.
            if (type == "OLM")
                ZipFile.CreateFromDirectory(mail, source = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "olm")).FullName, "mail"));
            TaskRun run = null;

            Ui.Run(() =>
            {
                using (MainWindow w = new MainWindow())
                {
                    w.Wait(w.Form.funToAddSource(type, Win(source)));
                    // In is found by name among the children of the source's top node.
                    TreeNode node = w.Tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "In");
                    w.Form.funToCheckNode(node, true);
                    // If the source is not ticked whole, unticking Other makes In's own messages
                    // read apart from Sub.
                    if (!whole)
                        w.Form.funToCheckNode(node.Nodes.Cast<TreeNode>().Single(n => n.Text == "Other"), false);
                    run = RunTask(w, job, job == "buttonEmail" ? Options(output, ("checkBoxTo", false)) : Options(output));
                }
            });

            // Each empty file is reported once whichever way In was ticked.
            Assert.Equal(2, run.Messages.Count(m => m == "End of stream."));
            Assert.Equal("Extraction Completed.", run.Status);
            // The address rows are sorted before comparing, so only which senders appear is
            // asserted, not their order.
            if (job == "buttonEmail")
                Assert.Equal(whole ? new[] { "From,carol@example.com", "From,dave@example.com", "From,erin@example.com" } : new[] { "From,carol@example.com", "From,dave@example.com" },
                    File.ReadAllLines(Path.Combine(output, "Email Addresses.csv")).Skip(1).OrderBy(l => l, StringComparer.Ordinal));
            else
                Assert.Equal(whole ? new[] { "mail/In/Other/e.txt", "mail/In/Sub/d.txt", "mail/In/c.txt" } : new[] { "mail/In/Sub/d.txt", "mail/In/c.txt" }, Files(output));
        }

        [Fact]
        public void AnUnreadableItemOfAPstFolderLeavesItsOtherItemsAndSubfolders()
        {
            string root = NewFolder(), output = Path.Combine(root, "out");
            // MakePst with 2 returns a path that is opened below as a zip archive holding entries
            // such as "Inbox/000001.msg".
            string pst = StoreSourceTests.MakePst(root, 2);
            // The first item of Inbox (from alice) is damaged.
            using (ZipArchive zip = ZipFile.Open(pst, ZipArchiveMode.Update))
            {
                // The entry is read whole into memory first, then opened again and overwritten
                // from its start with the damaged bytes of the original length.
                ZipArchiveEntry entry = zip.GetEntry("Inbox/000001.msg");
                MemoryStream bytes = new MemoryStream();
                using (Stream stream = entry.Open())
                    stream.CopyTo(bytes);
                using (Stream stream = entry.Open())
                    stream.Write(Damaged(bytes.ToArray()), 0, (int)bytes.Length);
            }

            TaskRun run = RunOn(new[] { new[] { "OST/PST", pst } }, "buttonEmail", Options(output));

            Assert.Equal("Extraction Completed.", run.Status);
            // alice's damaged item contributes nothing, and the other items of the store still
            // give their addresses.
            Assert.Equal(new[] { "Type,Email Address", "To,bob@example.com", "From,bob@example.com", "From,carol@example.com" },
                File.ReadAllLines(Path.Combine(output, "Email Addresses.csv")));
        }

        [Fact]
        public void TheContactsOfAJournalEntryAreJournalAddresses()
        {
            string root = NewFolder(), pst = Path.Combine(root, "journal.pst"), output = Path.Combine(root, "out");
            string eml = Write(root, "j.eml", EmlWithAttachments("alice@example.com", "bob@example.com, carol@example.com", null, "Call"));
            Aspose.Email.Mapi.MapiMessage entry = Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(eml, new Aspose.Email.EmlLoadOptions()));
            // IPM.Activity is set on the message, and it is stored in a folder of class
            // IPF.Journal.
            entry.MessageClass = "IPM.Activity";
            using (Aspose.Email.Storage.Pst.PersonalStorage storage = Aspose.Email.Storage.Pst.PersonalStorage.Create(pst, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode))
                storage.RootFolder.AddSubFolder("Journal", "IPF.Journal").AddMessage(entry);

            // All four message address kinds are unticked, so only the entry's own kind can
            // produce rows.
            TaskRun run = RunOn(new[] { new[] { "OST/PST", pst } }, "buttonEmail",
                Options(output, ("checkBoxTo", false), ("checkBoxCC", false), ("checkBoxBCC", false), ("checkBoxFrom", false)));

            Assert.Equal("Extraction Completed.", run.Status);
            // Both recipients of the entry are written as Journal addresses, and the sender alice
            // is not.
            Assert.Equal(new[] { "Type,Email Address", "Journal,bob@example.com", "Journal,carol@example.com" }, File.ReadAllLines(Path.Combine(output, "Email Addresses.csv")));
        }
}
}
