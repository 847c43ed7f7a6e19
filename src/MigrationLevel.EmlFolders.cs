/*
 * Handles the progress window's Done/Stop button and its closing, and extracts attachments from
 * folders of message files. ExportRecursiveEMLXFolder and ExportRecursiveEMLFolder turn a tree
 * node's path into an output folder under MainFormCustom.m_MainPath. They then hand it to a
 * recursive walk that loads each .emlx or .eml file with Aspose.Email, filters its attachments by
 * extension using the ExtractAttachments settings, saves them, and then descends into each
 * subfolder. The walks and the button share the m_bool flag: the button or the closing handler
 * sets it, and the walks test it before each message and each subfolder. ReadAttachments and
 * SaveAttachment do the same job for one folder of MSG files, using AttachmentFilter to pick
 * attachments and returning success plus an error text. In the paid edition each folder walk adds
 * the bytes of the message files it reached to a shared total, which is encrypted and written to
 * the registry.
 */
using Aspose.Email.Storage.Pst;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Microsoft.Win32;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        #region
        /// <summary>
        /// Serves as both the Done and the Stop button, chosen by its caption. On Done it may first
        /// open the output folder, depending on which kind of extraction MainFormCustom.m_Choosed
        /// names, and then closes. On any other caption it only asks, and on Yes it sets m_bool so
        /// the running export loops stop at their next check.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                // The button reads "Done" once extraction has finished. Otherwise the same click
                // asks whether to stop. Done closes the window, which the dialog that showed it
                // disposes; disposing it here, inside its own ShowDialog, leaves the windows that
                // ShowDialog disabled disabled under Mono.
                if (button1.Text == "Done")
                {
                    // For email extraction the folder is opened only when both the omit-structure
                    // option and the open-folder option are set; every other combination just
                    // closes the window.
                    if (MainFormCustom.m_Choosed == "Email")
                    {
                        if (ExtractEmailAddresses.m_BoolOmitStructure)
                        {
                            if (ExtractEmailAddresses.m_BoolFolderOpen)
                            {
                                // When the output path does not exist, a notice is shown instead
                                // of opening a folder, and the window still closes afterwards.
                                if (Directory.Exists(MainFormCustom.m_MainPath))
                                    funToOpenFolder(MainFormCustom.m_MainPath);
                                else
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, "No data found, so there is nothing to display.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information); }));
                                // The flag is cleared before closing, so the closing handler
                                // does not open the output folder a second time.
                                m_BoolFolderOpened = false;
                                // Close raises FormClosing, which now sees the flag cleared and
                                // lets the window go without a second folder opening or a
                                // question.
                                this.Close();
                            }
                            else
                                this.Close();
                        }
                        else
                            this.Close();
                    }
                    else if (MainFormCustom.m_Choosed == "Attachment")
                    {
                        // Attachment extraction reads its own open-folder option from
                        // ExtractAttachments; the path check, the notice and the flag clearing
                        // follow the email branch.
                        if (ExtractAttachments.m_BoolFolderOpen)
                        {
                            if (Directory.Exists(MainFormCustom.m_MainPath))
                                funToOpenFolder(MainFormCustom.m_MainPath);
                            else
                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, "No data found, so there is nothing to display.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information); }));
                            m_BoolFolderOpened = false;
                            // Same clearing as in the email branch, so FormClosing does nothing
                            // further for attachment extraction.
                            this.Close();
                        }
                        else
                            this.Close();
                    }
                    else if (MainFormCustom.m_Choosed == "Attachment_Selected")
                    {
                        // Extraction of selected attachments reads the option from
                        // AttachmentExtractSelected instead; otherwise the steps match the
                        // attachment branch.
                        if (AttachmentExtractSelected.m_BoolFolderOpen)
                        {
                            if (Directory.Exists(MainFormCustom.m_MainPath))
                                funToOpenFolder(MainFormCustom.m_MainPath);
                            else
                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, "No data found, so there is nothing to display.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information); }));
                            m_BoolFolderOpened = false;
                            this.Close();
                        }
                        else
                            this.Close();
                    }
                    else
                        this.Close();
                }
                else
                {
                    // Invoke runs the dialog synchronously on the thread that owns objTop, so dg
                    // already holds the answer when the next line tests it. A No, or a dialog
                    // closed without Yes, leaves m_bool unchanged and the extraction running.
                    DialogResult dg = DialogResult.None;
                    objTop.Invoke(new Action(() => { dg = MessageBox.Show(objTop, "Do you want to stop the data extraction?", "EmailXport Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Question); }));
                    if (dg == DialogResult.Yes)
                        m_bool = true;
                }
            }
            catch (Exception ex)
            {
                // Any error here is written to the log with the time and stack trace and also
                // shown to the user; the window stays open.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
        /// <summary>
        /// Runs on every close attempt, including the window's close box, but does nothing unless
        /// m_BoolFolderOpened is still set. A Done click clears that flag before closing, so this
        /// handler acts only when the window is closed some other way.
        /// </summary>
        private void MigrationLevel_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (m_BoolFolderOpened)
                {
                    // With the caption at Done the close goes ahead, after the output folder is
                    // opened under the same option checks as in the Done click.
                    if (button1.Text == "Done")
                    {
                        if (MainFormCustom.m_Choosed == "Email")
                        {
                            // Both email options must be set here, matching the nested checks in
                            // the Done click.
                            if (ExtractEmailAddresses.m_BoolOmitStructure && ExtractEmailAddresses.m_BoolFolderOpen)
                            {
                                // A missing output folder gives the notice instead, and the close
                                // still proceeds because e.Cancel is left unset.
                                if (Directory.Exists(MainFormCustom.m_MainPath))
                                    funToOpenFolder(MainFormCustom.m_MainPath);
                                else
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, "No data found, so there is nothing to display.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information); }));
                            }
                        }
                        else if (MainFormCustom.m_Choosed == "Attachment")
                        {
                            // Attachment mode checks ExtractAttachments.m_BoolFolderOpen alone,
                            // with no structure option involved.
                            if (ExtractAttachments.m_BoolFolderOpen)
                            {
                                if (Directory.Exists(MainFormCustom.m_MainPath))
                                    funToOpenFolder(MainFormCustom.m_MainPath);
                                else
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, "No data found, so there is nothing to display.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information); }));
                            }
                        }
                        else if (MainFormCustom.m_Choosed == "Attachment_Selected")
                        {
                            if (AttachmentExtractSelected.m_BoolFolderOpen)
                            {
                                if (Directory.Exists(MainFormCustom.m_MainPath))
                                    funToOpenFolder(MainFormCustom.m_MainPath);
                                else
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, "No data found, so there is nothing to display.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information); }));
                            }
                        }
                    }
                    else
                    {
                        // The close is cancelled before the question is asked, so the window stays
                        // open whatever the answer. Yes only sets m_bool, leaving the export loops
                        // to stop at their next check.
                        e.Cancel = true;
                        DialogResult dg = DialogResult.Abort;
                        objTop.Invoke(new Action(() => { dg = MessageBox.Show(objTop, "Do you want to stop the data extraction?", "EmailXport Tool", MessageBoxButtons.YesNo, MessageBoxIcon.Question); }));
                        if (dg == DialogResult.Yes)
                            m_bool = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown; since e.Cancel may or may not have been set before
                // the failure, the window can still close.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
        private void progressBar1_Click(object sender, EventArgs e)
        {

        }
        // function to check weather attachment is selected or not
        private bool AttachmentFilter(string strFileName)
        {
            // Decides from its extension and the ExtractAttachments filter settings whether an
            // attachment with the given file name should be saved. A name without an extension
            // ignores the filter and follows m_boolWithoutExtension. In exclude mode a match
            // rejects the name and anything else passes. In include mode only a match passes. With
            // filtering off, or with neither mode set, every name passes.
            try
            {
                // GetExtension supplies the value that is compared with the entries of
                // ExtractAttachments.m_ExtFilter.
                string extension = GetExtension(strFileName);// get the extension of the file name
                // An empty extension is decided before the filter is consulted, so the include and
                // exclude lists never see it.
                if (extension == "")
                    return m_boolWithoutExtension;
                if (ExtractAttachments.m_BoolFilter)
                {
                    if (ExtractAttachments.m_BoolExclude)
                    {
                        foreach (var item in ExtractAttachments.m_ExtFilter)
                        {
                            // The comparison uses ==, so it is exact and case-sensitive: a list
                            // entry does not match the same extension written in another letter
                            // case.
                            if (extension == item)
                                return false;
                        }
                    }
                    else if (ExtractAttachments.m_BoolInclude)
                    {
                        foreach (var item in ExtractAttachments.m_ExtFilter)
                        {
                            if (extension == item)
                                return true;
                        }
                        // No entry matched, so in include mode the attachment is left out.
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // A failure while checking counts as not selected, so the attachment is skipped
                // rather than saved.
                return false;
            }
        }
        // function to read msg file attachments
        private bool ReadAttachments(string strSrcPath, string strDestPath, string strFileExtension, ref string strError)
        {
            // Loads each file directly in strSrcPath whose extension matches strFileExtension as
            // an MSG message, and saves its attachments to strDestPath through SaveAttachment.
            // Subfolders are not visited. strError keeps only the message of the latest failure,
            // because each failure overwrites the one before.
            try
            {
                // Stays true only while every load and save succeeds; a failed one is reported
                // through strError and the result, and the remaining files are still read.
                bool blSaved = true;
                // A missing source folder makes GetFiles throw, which the outer catch turns into a
                // false result with its message in strError.
                DirectoryInfo dir = new DirectoryInfo(strSrcPath);
                foreach (FileInfo file in dir.GetFiles())
                {
                    // FileInfo.Extension includes the leading dot and is compared exactly, so
                    // strFileExtension must be given as, for example, ".msg" in the same letter
                    // case as the files.
                    if (file.Extension == strFileExtension)
                    {
                        MsgLoadOptions msgLoadOptions = new MsgLoadOptions();
                        msgLoadOptions.PreserveTnefAttachments = true;
                        MapiMessage mapiMessage;
                        try
                        {
                            mapiMessage = MapiMessage.Load(file.FullName, msgLoadOptions);
                        }
                        catch (Exception ex)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            strError = ex.Message;
                            blSaved = false;
                            continue;
                        }
                        // A message without attachments is skipped without calling SaveAttachment,
                        // so the destination folder is not created on its account.
                        if (mapiMessage.Attachments.Count > 0)
                            if (!SaveAttachment(strDestPath, mapiMessage.Attachments, ref strError))
                                blSaved = false;
                    }
                }
                return blSaved;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                strError = ex.Message;
                // An error outside a single load ends the whole scan and reports false, even if
                // some attachments were already saved.
                return false;
            }
        }
        // function to save attachment to given path
        private bool SaveAttachment(string strDestPath, List<MapiAttachment> mapiAttachment, ref string strError)
        {
            // Writes each selected attachment of one message into strDestPath, creating the folder
            // first if needed. Selection goes through AttachmentFilter on the display name, and
            // characters not allowed in file names are replaced by underscores, so on Windows
            // "report?.pdf" becomes "report_.pdf".
            try
            {
                // The folder is created before any filtering, so it appears for a message that has
                // attachments even when the filter then selects none of them.
                if (!Directory.Exists(strDestPath))
                    Directory.CreateDirectory(strDestPath);
                foreach (MapiAttachment item in mapiAttachment)
                {
                    // Filtering here uses DisplayName, while the folder walks below use
                    // LongFileName with their own case-insensitive comparison.
                    if (AttachmentFilter(item.DisplayName))
                    {
                        var attachmentName = item.DisplayName;
                        // Each invalid character is replaced wherever it occurs, so a name made
                        // only of such characters becomes a run of underscores.
                        foreach (var c in Path.GetInvalidFileNameChars())
                        {
                            if (attachmentName.Contains(c))
                                attachmentName = attachmentName.Replace(c, '_');
                        }
                        // A name already taken in the folder gets (1), (2) and so on. A failed save
                        // ends the loop for this message's remaining attachments and returns false,
                        // with the error in strError.
                        string strSavePath = Path.Combine(strDestPath, attachmentName);
                        // The counter restarts at 1 for every attachment, and the loop ends at the
                        // first candidate path that does not exist yet.
                        for (int n = 1; File.Exists(strSavePath); n++)
                            strSavePath = Path.Combine(strDestPath, GetFileNameWithoutExtension(attachmentName) + "(" + n + ")" + GetExtension(attachmentName));
                        item.Save(strSavePath);
                    }
                }
                // True means every selected attachment was written; attachments the filter
                // rejected are not counted as errors.
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                strError = ex.Message;
                return false;
            }
        }
        // Export EMLX Folder
        public void ExportRecursiveEMLXFolder(TreeNode tr, string path)
        {
            // Builds the output folder for a tree node and starts the .emlx walk at path. Only the
            // node's FullPath loses its colons; the colon in m_MainPath stays. Each segment is
            // trimmed, so with m_MainPath "D:\Out" and FullPath "C:\Mail \Inbox" the assembled
            // path is "D:\Out\C\Mail\Inbox".
            try
            {
                string[] sSplit = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string finalname = "";
                foreach (var split in sSplit)
                {
                    // An empty segment, from a leading or doubled backslash, keeps the result built
                    // so far; a leading one gives "\". A path starting with "\\server" therefore
                    // rebuilds as "\\server".
                    if (split == "")
                        finalname = finalname == "" ? @"\" : finalname;
                    else if (finalname == "")
                        finalname = split.Trim();
                    else
                        finalname = finalname + "\\" + split.Trim();
                }
                // funToMakeDirAcceptable receives the assembled path, and its result becomes the
                // dDir of the top-level walk.
                finalname = funToMakeDirAcceptable(finalname);
                // The source path is passed unchanged; only the destination is derived from the
                // tree node.
                ExportRecurseEMLXFolder(finalname, path);
            }
            catch (Exception Ex)
            {
                // Errors are logged and shown, and the export of this node ends without starting
                // the walk.
                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, Ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
        //  recursive method for exporting emlx folder (given by user)
        public void ExportRecurseEMLXFolder(string dDir, string sDir)
        {
            // Walks one folder of .emlx files and then its subfolders depth first, mirroring the
            // source tree under dDir. For each message it updates the progress bar and label,
            // loads the file, and saves the attachments that pass the filter into the folder
            // returned by strToCreateDirectory. LengthOfAttachmentSize sums the sizes of this
            // folder's message files only; subfolders keep their own totals in their own calls.
            long LengthOfAttachmentSize = 0;
            try
            {
                // Control updates go through Invoke so they run on the thread that owns each
                // control.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = sDir; }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, sDir); }));
                // get folder name
                string sName = String.Empty;
                string searchPattern = "*.emlx";
                // The count comes from a separate listing taken before the loop; it sets the
                // progress bar maximum and the "of" figure in the label.
                int iTotal = Directory.GetFiles(sDir, searchPattern).Length;
                // The message count is passed along with the target path, and this folder's
                // attachments are saved under the returned path sName.
                sName = strToCreateDirectory(dDir, iTotal);
                int i = 1;
                // i stays within 1 to iTotal, and so within the bar's range, as long as the folder
                // does not change between the two listings. An empty folder sets the maximum to 0
                // and skips the loop.
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                // iterating file
                foreach (string sFile in Directory.GetFiles(sDir, searchPattern))
                {
                    // Once the stop flag is set, this folder ends and its subfolders are skipped,
                    // but the size bookkeeping below still runs for the messages already counted.
                    if (m_bool)
                        break;
                    // In the free or expired edition each folder stops after 25 messages. i starts
                    // at 1 and breaks once it passes 25, and every recursive call starts its own
                    // count, so each subfolder gets its own 25.
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        if (i > 25)
                            break;
                    // add file in folder
                    FileInfo finfo = new FileInfo(sFile);

                    // Each message's file size is added before the file is loaded, so a message
                    // that then fails to load still counts toward the total.
                    LengthOfAttachmentSize = LengthOfAttachmentSize + (int)finfo.Length;

                    // i starts at 1, so the third of forty files shows the bar at 3 and the label
                    // "Exporting item No.- 3 of 40".
                    progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                    label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));
                    try
                    {
                        EmlxLoadOptions emlxLoadOptions = new EmlxLoadOptions();
                        emlxLoadOptions.PreserveEmbeddedMessageFormat = true;
                        // The whole file is parsed into a MapiMessage, but only its attachment
                        // list is used afterwards.
                        var mapiMessage = MapiMessage.Load(sFile, emlxLoadOptions);
                        var mapiAttachments = mapiMessage.Attachments;
                        if (mapiAttachments.Count > 0)
                        {
                            foreach (MapiAttachment mapiAttachment in mapiAttachments)
                            {
                                // Attachments without a long file name are skipped entirely,
                                // whatever the filter settings say.
                                if (!string.IsNullOrEmpty(mapiAttachment.LongFileName))
                                {
                                    // With filtering on, include mode saves only attachments whose
                                    // extension equals a list entry, ignoring case under the
                                    // current culture. Any other mode is handled as exclusion,
                                    // which drops matches and saves the rest. With filtering off,
                                    // every named attachment is saved.
                                    if (ExtractAttachments.m_BoolFilter)
                                    {
                                        if (ExtractAttachments.m_BoolInclude)
                                        {
                                            bool blCheck = false;
                                            // GetExtension is recomputed for each list entry, and
                                            // a match only ever sets blCheck, so one matching
                                            // entry is enough.
                                            foreach (var item in ExtractAttachments.m_ExtFilter)
                                            {
                                                string fileName = GetExtension(mapiAttachment.LongFileName);
                                                if (System.String.Compare(fileName, item, StringComparison.CurrentCultureIgnoreCase) == 0)
                                                    blCheck = true;
                                            }
                                            if (blCheck)
                                            {
                                                try
                                                {
                                                    // Characters invalid in file names are replaced by
                                                    // underscores before the name is joined to sName.
                                                    var attachmentName = mapiAttachment.LongFileName;
                                                    foreach (var c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                    }
                                                    // Attachments whose BinaryData is null are passed
                                                    // over without raising an error.
                                                    if (mapiAttachment.BinaryData != null)
                                                        FunToSaveAttachmentUnique(sName + "\\" + attachmentName, "MSG", mapiAttachment);
                                                }
                                                catch (Exception ex)
                                                {
                                                    // A failed save is logged and shown, and the loop
                                                    // goes on to the next attachment.
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Starts as selected and is cleared by any matching
                                            // entry. This branch runs whenever filtering is on and
                                            // include mode is off, even if the exclude flag itself
                                            // is false.
                                            bool blCheck = true;
                                            foreach (var item in ExtractAttachments.m_ExtFilter)
                                            {
                                                string fileName = GetExtension(mapiAttachment.LongFileName);
                                                if (System.String.Compare(fileName, item, StringComparison.CurrentCultureIgnoreCase) == 0)
                                                    blCheck = false;
                                            }
                                            if (blCheck)
                                            {
                                                try
                                                {
                                                    var attachmentName = mapiAttachment.LongFileName;
                                                    foreach (var c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                    }
                                                    if (mapiAttachment.BinaryData != null)
                                                        FunToSaveAttachmentUnique(sName + "\\" + attachmentName, "MSG", mapiAttachment);
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Filtering off: every attachment that has a long file
                                        // name and data is saved.
                                        try
                                        {
                                            var attachmentName = mapiAttachment.LongFileName;
                                            foreach (var c in Path.GetInvalidFileNameChars())
                                            {
                                                if (attachmentName.Contains(c))
                                                    attachmentName = attachmentName.Replace(c, '_');
                                            }
                                            if (mapiAttachment.BinaryData != null)
                                                FunToSaveAttachmentUnique(sName + "\\" + attachmentName, "MSG", mapiAttachment);
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A message that fails to load is logged and shown, and the loop moves on to the
                        // next one, so the folder's size and its subfolders still follow.
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                    }
                    // i advances even for messages that failed to load, so the progress display
                    // and the free-edition limit count files tried, not files read.
                    i++;
                }
                // Only the edition that is neither free nor expired keeps a usage total, and only
                // when the current view type is one of the six file or folder types listed.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                    {
                        // A folder with no message files, or only empty ones, writes nothing. For
                        // example, three messages of 1,000, 2,500 and 500 bytes add 4,000 to
                        // CForLaunchUp.m_UsedSize; if it held 10,000, the string "14000" is
                        // encrypted and stored.
                        if (LengthOfAttachmentSize > 0)
                        {
                            // The HKLM key is opened for writing at its usual path and, if that
                            // returns null, at the WOW6432Node path.
                            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);

                            if (regKey == null)
                                regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);

                            RegistryKey regKeyInHkcu = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // m_UsedSize is updated in memory before either registry write, and
                            // the same encrypted string goes to the value "v12" under both keys.
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + LengthOfAttachmentSize;
                            var val12 = CForLaunchUp.m_UsedSize.ToString();
                            val12 = AesOperation.Encrypt(val12, funToIV(), funToAESKEY());
                            regKey.SetValue("v12", val12);
                            regKeyInHkcu.SetValue("v12", val12);
                        }
                    }
                }


                //subfolder all files
                foreach (string subDir in Directory.GetDirectories(sDir))
                {
                    // The stop flag is checked before each subfolder, so no new subfolder starts
                    // once it is set.
                    if (m_bool)
                        break;
                    // The last segment of the source subfolder path, split on either kind of
                    // slash, becomes the name of the matching output subfolder under dDir.
                    string[] splits = subDir.Split('\\', '/');
                    string sSubfolderName = splits[splits.Length - 1];
                    // Each subfolder call starts its own size total, progress maximum and message
                    // count, and the recursion depth follows the depth of the source tree.
                    ExportRecurseEMLXFolder(dDir + "\\" + sSubfolderName, subDir);
                }
            }
            catch (Exception ex)
            {
                // An error outside the per-message and per-attachment handlers ends this folder
                // and all of its subfolders. The parent folder carries on with its next subfolder.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
        // Export EML Folder
        public void ExportRecursiveEMLFolder(TreeNode tr, string path)
        {
            // Same as the .emlx entry point, but starts the .eml walk; the destination is built
            // the same way from the node path and m_MainPath.
            try
            {
                string[] sSplit = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string finalname = "";
                foreach (var split in sSplit)
                {
                    if (split == "")
                        finalname = finalname == "" ? @"\" : finalname;
                    else if (finalname == "")
                        finalname = split.Trim();
                    else
                        finalname = finalname + "\\" + split.Trim();
                }
                finalname = funToMakeDirAcceptable(finalname);
                ExportRecurseEMLFolder(finalname, path);
            }
            catch (Exception Ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, Ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
        //  recursive method for exporting eml folder (given by user)
        public void ExportRecurseEMLFolder(string dDir, string sDir)
        {
            // Runs the same walk as ExportRecurseEMLXFolder, but for .eml files. The only
            // difference in file matching is that the results of the "*.eml" pattern are filtered
            // to names whose extension is exactly .eml, ignoring case.
            long LengthOfAttachmentSize = 0;
            try
            {
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = sDir; }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, sDir); }));
                // get folder name
                string sName = String.Empty;
                string searchPattern = "*.eml";
                // On Windows a three-letter pattern such as "*.eml" also matches longer extensions
                // that begin with it, so without the Where filter .emlx files would be counted and
                // loaded here too.
                int iTotal = Directory.GetFiles(sDir, searchPattern).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)).Count();
                // Because the count uses the same filter as the loop below, the progress maximum
                // matches the files actually walked.
                sName = strToCreateDirectory(dDir, iTotal);
                int i = 1;
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                // iterating file
                foreach (string sFile in Directory.GetFiles(sDir, searchPattern).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)))
                {
                    if (m_bool)
                        break;
                    // The limit is the same as for .emlx: at most 25 messages per folder in the
                    // free or expired edition, counted again for each subfolder.
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        if (i > 25)
                            break;
                    // add file in folder
                    FileInfo finfo = new FileInfo(sFile);

                    // As in the .emlx walk, the size is added before loading, so messages that
                    // fail to load still count.
                    LengthOfAttachmentSize = LengthOfAttachmentSize + (int)finfo.Length;

                    progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                    label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));
                    try
                    {
                        EmlLoadOptions emlLoadOptions = new EmlLoadOptions();
                        // Messages are loaded with EML options; every later step matches the .emlx
                        // walk.
                        emlLoadOptions.PreserveTnefAttachments = true;
                        var mapiMessage = MapiMessage.Load(sFile, emlLoadOptions);
                        var mapiAttachments = mapiMessage.Attachments;
                        if (mapiAttachments.Count > 0)
                        {
                            foreach (MapiAttachment mapiAttachment in mapiAttachments)
                            {
                                if (!string.IsNullOrEmpty(mapiAttachment.LongFileName))
                                {
                                    // The filter rules match the .emlx walk: include mode keeps
                                    // only case-insensitive matches, and any other filtered mode
                                    // drops them.
                                    if (ExtractAttachments.m_BoolFilter)
                                    {
                                        if (ExtractAttachments.m_BoolInclude)
                                        {
                                            bool blCheck = false;
                                            foreach (var item in ExtractAttachments.m_ExtFilter)
                                            {
                                                string fileName = GetExtension(mapiAttachment.LongFileName);
                                                if (System.String.Compare(fileName, item, StringComparison.CurrentCultureIgnoreCase) == 0)
                                                    blCheck = true;
                                            }
                                            if (blCheck)
                                            {
                                                try
                                                {
                                                    var attachmentName = mapiAttachment.LongFileName;
                                                    foreach (var c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                    }
                                                    // A null BinaryData means no file is written and no
                                                    // error is raised.
                                                    if (mapiAttachment.BinaryData != null)
                                                        FunToSaveAttachmentUnique(sName + "\\" + attachmentName, "MSG", mapiAttachment);
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Exclusion applies whenever filtering is on and
                                            // include mode is off, even if the exclude flag itself
                                            // is false.
                                            bool blCheck = true;
                                            foreach (var item in ExtractAttachments.m_ExtFilter)
                                            {
                                                string fileName = GetExtension(mapiAttachment.LongFileName);
                                                if (System.String.Compare(fileName, item, StringComparison.CurrentCultureIgnoreCase) == 0)
                                                    blCheck = false;
                                            }
                                            if (blCheck)
                                            {
                                                try
                                                {
                                                    var attachmentName = mapiAttachment.LongFileName;
                                                    foreach (var c in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (attachmentName.Contains(c))
                                                            attachmentName = attachmentName.Replace(c, '_');
                                                    }
                                                    if (mapiAttachment.BinaryData != null)
                                                        FunToSaveAttachmentUnique(sName + "\\" + attachmentName, "MSG", mapiAttachment);
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            var attachmentName = mapiAttachment.LongFileName;
                                            foreach (var c in Path.GetInvalidFileNameChars())
                                            {
                                                if (attachmentName.Contains(c))
                                                    attachmentName = attachmentName.Replace(c, '_');
                                            }
                                            if (mapiAttachment.BinaryData != null)
                                                FunToSaveAttachmentUnique(sName + "\\" + attachmentName, "MSG", mapiAttachment);
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A message that fails to load is logged and shown, and the loop moves on to the
                        // next one, so the folder's size and its subfolders still follow.
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                    }
                    // As in the .emlx walk, i advances for every file tried, including ones that
                    // failed to load.
                    i++;
                }
                // The usage total is written once per folder call, so a tree of nested folders
                // produces one registry update for each folder that held message data.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                    {
                        if (LengthOfAttachmentSize > 0)
                        {
                            // This uses the same key lookup and WOW6432Node fallback as the .emlx
                            // walk.
                            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);

                            if (regKey == null)
                                regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);

                            RegistryKey regKeyInHkcu = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // m_UsedSize is shared, so the .eml and .emlx walks and every folder
                            // level add to one running total.
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + LengthOfAttachmentSize;
                            var val12 = CForLaunchUp.m_UsedSize.ToString();
                            val12 = AesOperation.Encrypt(val12, funToIV(), funToAESKEY());
                            regKey.SetValue("v12", val12);
                            regKeyInHkcu.SetValue("v12", val12);
                        }
                    }
                }


                //subfolder all files
                foreach (string subDir in Directory.GetDirectories(sDir))
                {
                    // As in the .emlx walk, a set stop flag skips the remaining subfolders.
                    if (m_bool)
                        break;
                    string[] splits = subDir.Split('\\', '/');
                    string sSubfolderName = splits[splits.Length - 1];
                    // The output subfolder takes the source subfolder's last path segment as its
                    // name under dDir.
                    ExportRecurseEMLFolder(dDir + "\\" + sSubfolderName, subDir);
                }
            }
            catch (Exception ex)
            {
                // Errors reaching here end this folder and its subfolders; because the exception
                // is caught here, the caller carries on with its next subfolder.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

        #endregion
    }
}
