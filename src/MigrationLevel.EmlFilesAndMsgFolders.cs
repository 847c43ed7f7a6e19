/*
 * Saves the attachments of email messages to disk, one folder at a time, for EML and EMLX messages
 * listed on a tree node and for MSG files found by walking a directory tree. Each export first
 * turns the node's tree path into an output path under MainFormCustom.m_MainPath.
 * strToCreateDirectory then gives the folder to write into. Each message is loaded with
 * Aspose.Email, its attachments are filtered by extension under the shared ExtractAttachments
 * settings, and each kept attachment is written through FunToSaveAttachmentUnique. Progress
 * reaches the form's bar and labels through Invoke, and the shared m_bool flag stops the work
 * between messages. Free and expired runs stop after 25 messages per folder, while licensed runs
 * add the size of the files they read to CForLaunchUp.m_UsedSize and store the encrypted total in
 * the registry.
 */
#region NameSpaces
using Aspose.Email.Mapi;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Windows.Forms;
#endregion

namespace BelsaNor
{
    #region MigrationLevel
    public partial class MigrationLevel : Form
    {
        #region EML
        // Export EML folder from tree view window
        public void ExportSearchEMLFolder(TreeNode tr)
        {
            // Counts the bytes of the source files read in this call. It stays 0 on free and
            // expired runs, and that 0 skips the registry update at the end.
            long UsedSizeForTrial = 0;
            // This outer try covers building the output path and reading the node's Tag. A failure
            // there is logged and shown, and nothing is exported for the node.
            try
            {
                // Directory to export contents of PST Folder after replacing " \\". 
                string dir = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                // Only the node path loses its colons, not m_MainPath. With m_MainPath "D:\Out"
                // and a node path "C:\Mail\ Inbox ", dir is "D:\Out\C\Mail\ Inbox ". Splitting it
                // lets each folder name be trimmed on its own before the loop below joins the
                // pieces again.
                string[] strFinalFolderName = dir.Split('\\');
                string strNewDir = "";
                // Tracing the example, the pieces "D:", "Out", "C", "Mail" and " Inbox " give
                // "D:\Out\C\Mail\Inbox". A network path such as "\\host\share" first splits into
                // two empty pieces, which leave strNewDir as "\". The next piece then adds
                // "\host", so the leading double backslash is kept.
                foreach (string str in strFinalFolderName)
                {
                    // An empty segment comes from a leading or doubled backslash. A leading one
                    // starts the path with a single "\"; any other keeps the path built so far.
                    if (str == "")// For Root folder name without slashes
                    {
                        // An empty piece in the middle, such as the one left by a trailing
                        // backslash on m_MainPath, is dropped here instead of producing a doubled
                        // separator.
                        strNewDir = strNewDir == "" ? "\\" : strNewDir;
                    }
                    else
                    {
                        // Only the first non-empty piece takes this branch, and only when no
                        // leading backslash came before it. Trimming turns a piece such as " Inbox
                        // " into "Inbox".
                        if (strNewDir == "")// starting without slash
                            strNewDir = str.Trim();// deleting start and end spaces of folder name
                        else
                            strNewDir = strNewDir + "\\" + str.Trim();// Subfolder name

                    }
                }
                // The rebuilt path passes through funToMakeDirAcceptable, and its result, not dir,
                // is the path handed to strToCreateDirectory below.
                strNewDir = funToMakeDirAcceptable(strNewDir);
                // The node's Tag must hold a FolderIdGetSet whose files array lists the message
                // paths. Any other object makes the cast throw, and the outer catch reports it.
                FolderIdGetSet folder_GetSet;

                // It will get all the files present under the particular folder
                folder_GetSet = (FolderIdGetSet)tr.Tag;

                #region All Item Type
                // Migrating EML folder level at a time
                try
                {
                    // Control.Invoke runs each delegate on the thread that owns the control and
                    // waits for it. That lets this method run off the UI thread while the label
                    // and tooltip show the full node path.
                    labelMigratingFolder.Invoke(new Action(delegate ()
                    {
                        labelMigratingFolder.Text = tr.FullPath;
                    }));
                    labelMigratingFolder.Invoke(new Action(delegate ()
                    {
                        this.toolTip1.SetToolTip(this.labelMigratingFolder, tr.FullPath);
                    }));

                    string strFolderPath = "";

                    // The count covers every listed file, even on free and expired runs that stop
                    // at 25. For a folder of 40 files, the label reads "of 40" while only 25 are
                    // handled.
                    int iTotal = folder_GetSet.files.Length;
                    // strToCreateDirectory gets the rebuilt path and the file count. The path it
                    // returns is where every attachment of this folder is saved.
                    strFolderPath = strToCreateDirectory(strNewDir, iTotal);

                    // The counter starts at 1 because it feeds the progress bar value and the
                    // label directly. After n messages it equals n + 1.
                    int i = 1;

                    #region Progressbar
                    // Assign n value to progress bar i.e. 100 value to progress bar		
                    progressBar1.Invoke(new Action(delegate ()
                    {
                        // For an empty folder the maximum becomes 0 and the loop below never runs.
                        // Otherwise each value i set later lies between 1 and iTotal, so the bar
                        // never gets a value above its maximum.
                        progressBar1.Maximum = iTotal;
                    }));

                    // Files are handled in the order of folder_GetSet.files, one message at a
                    // time. All attachments of a message are saved before the counter moves on.
                    foreach (string a in folder_GetSet.files)
                    {
                        // m_bool is read before each message, so setting it elsewhere stops the
                        // export between messages. Attachments already saved stay on disk, and the
                        // bytes counted so far still reach the registry update below.
                        if (m_bool == true)
                            break;
                        //Trial limitation
                        if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                        {
                            // Because the counter starts at 1 and the check runs before any work,
                            // free and expired runs handle at most 25 messages per folder. The
                            // counter resets on each call, so the cap applies to each folder, not
                            // to the whole run.
                            if (i > 25)
                                break;
                        }
                        else
                        {
                            // Licensed runs add the full size of each source file before it is
                            // loaded. Three files of 1,000, 2,500 and 500 bytes add 4,000 to
                            // UsedSizeForTrial.
                            FileInfo fi = new FileInfo(a);
                            UsedSizeForTrial += fi.Length;
                        }

                        // The bar and label are updated before the message is loaded, so they show
                        // the item being worked on, not the last one finished.
                        progressBar1.Invoke(new Action(delegate ()
                        {
                            progressBar1.Value = i;
                        }));
                        label1.Invoke((MethodInvoker)delegate
                        {
                            label1.Text = "Exporting item No.- " + (i).ToString() + " of " + iTotal.ToString();
                        });



                        string[] EmlFileName = a.Split('\\');

                        // A new options object is built for each message and passed to
                        // MapiMessage.Load. Load reads the EML file as a MAPI message, so its
                        // attachments come back as a MapiAttachmentCollection.
                        var loadOptions = new Aspose.Email.EmlLoadOptions();
                        loadOptions.PreserveTnefAttachments = true;
                        // A message that fails to load is logged and shown, and the loop moves on
                        // to the next one, so the size of the messages read is still recorded.
                        MapiAttachmentCollection attachments = null;
                        try
                        {
                            // Only the attachment collection is kept; the loaded message itself is
                            // not stored anywhere.
                            attachments = Aspose.Email.Mapi.MapiMessage.Load(a, loadOptions).Attachments;
                        }
                        catch (Exception e)
                        {
                            Exception ex = e;
                            // Every error handler in this file writes the same log entry through
                            // WriteLog: a timestamp, the message, the stack trace and a separator
                            // line. It then shows the message in a box owned by objTop, invoked on
                            // objTop's thread.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(delegate ()
                            {
                                MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }));
                        }
                        // iterate through all attachments in the message
                        if (attachments != null && attachments.Count != 0)
                        {
                            // attachments is still null here only when loading failed. An empty
                            // collection also skips this loop, so such a message only advances the
                            // counter.
                            foreach (MapiAttachment attachment in attachments)
                            {
                                // Attachments with no LongFileName are skipped without a log
                                // entry, because the saved file is named after that value.
                                if (String.IsNullOrEmpty(attachment.LongFileName) == false)
                                {
                                    // save an attachment to directory
                                    if (ExtractAttachments.m_BoolFilter == true)
                                    {
                                        // With filtering on, m_BoolInclude picks between two modes
                                        // over the same m_ExtFilter list: include mode saves only
                                        // the listed extensions, and exclude mode saves all but
                                        // them. With filtering off, the outer else further down
                                        // saves every named attachment.
                                        if (ExtractAttachments.m_BoolInclude == true)
                                        {
                                            // Include mode starts from "do not save", and any
                                            // matching entry turns saving on. With an empty
                                            // m_ExtFilter, nothing is saved in this mode.
                                            bool flagToSaveAttachment = false;
                                            foreach (string fileExt in ExtractAttachments.m_ExtFilter)
                                            {
                                                // The comparison ignores case under the current
                                                // culture, so "PDF" matches "pdf". An entry matches
                                                // only if it has the same form that GetExtension
                                                // returns, with or without a leading dot. The loop
                                                // does not stop at the first match; a later match
                                                // only sets the flag again.
                                                if (GetExtension(attachment.LongFileName).Equals(fileExt, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    flagToSaveAttachment = true;
                                                }
                                            }
                                            if (flagToSaveAttachment == true)
                                            {
                                                try
                                                {
                                                    // Each character found in
                                                    // Path.GetInvalidFileNameChars becomes an
                                                    // underscore, so "a/b?.pdf" turns into "a_b_.pdf".
                                                    // The result can then be joined to the folder path
                                                    // as a single file name.
                                                    string filename = attachment.LongFileName;
                                                    foreach (char cc in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (filename.Contains(cc))
                                                        {
                                                            filename = filename.Replace(cc, '_');
                                                        }
                                                    }
                                                    // Attachments without binary data are skipped, so
                                                    // nothing is written for them and no error is
                                                    // raised.
                                                    if (attachment.BinaryData != null)
                                                    {
                                                        // FunToSaveAttachmentUnique gets the cleaned full
                                                        // target path, the "MSG" tag and the attachment.
                                                        // This file passes the same tag for all three source
                                                        // formats.
                                                        FunToSaveAttachmentUnique(strFolderPath + "\\" + filename, "MSG", attachment);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // A failed save is logged and shown for that one
                                                    // attachment, and the loop moves on.
                                                    Exception ex = e;
                                                    // This entry records only the attachment that
                                                    // failed. The next attachment of the same message is
                                                    // still tried.
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(delegate ()
                                                    {
                                                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Exclude mode starts from "save", and any matching
                                            // entry turns saving off. With an empty m_ExtFilter,
                                            // every named attachment is saved, the same as with
                                            // filtering off.
                                            bool flagToSaveAttachment = true;
                                            foreach (string fileExt in ExtractAttachments.m_ExtFilter)
                                            {
                                                // Matching works as in include mode:
                                                // case-insensitive under the current culture, in the
                                                // same form GetExtension returns, with no early
                                                // exit.
                                                if (GetExtension(attachment.LongFileName).Equals(fileExt, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    flagToSaveAttachment = false;
                                                }
                                            }
                                            if (flagToSaveAttachment == true)
                                            {
                                                try
                                                {
                                                    // The cleanup, the BinaryData check, the save and
                                                    // the error handling here repeat the include branch.
                                                    // A change to one of these blocks needs the same
                                                    // change in the other two copies and in the EMLX and
                                                    // MSG exports.
                                                    string filename = attachment.LongFileName;
                                                    foreach (char cc in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (filename.Contains(cc))
                                                        {
                                                            filename = filename.Replace(cc, '_');
                                                        }
                                                    }
                                                    if (attachment.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(strFolderPath + "\\" + filename, "MSG", attachment);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    Exception ex = e;
                                                    // A failed save is logged and shown for this
                                                    // attachment only, and the loop goes on with the
                                                    // next one.
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(delegate ()
                                                    {
                                                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With filtering off, every attachment that has a
                                        // LongFileName and binary data is saved, using the same
                                        // name cleanup.
                                        try
                                        {
                                            string filename = attachment.LongFileName;
                                            foreach (char cc in Path.GetInvalidFileNameChars())
                                            {
                                                if (filename.Contains(cc))
                                                {
                                                    filename = filename.Replace(cc, '_');
                                                }
                                            }
                                            if (attachment.BinaryData != null)
                                            {
                                                FunToSaveAttachmentUnique(strFolderPath + "\\" + filename, "MSG", attachment);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Exception ex = e;
                                            // As in the filtered branches, one failed save does
                                            // not stop the remaining attachments of the message.
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(delegate ()
                                            {
                                                MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }));
                                        }
                                    }
                                }
                            }
                        }
                        // The counter moves on even when the load or a save failed. The progress
                        // bar and the 25-message cap therefore count attempts, not successes.
                        i++;

                    }
                    // The size is recorded only for licensed runs. It is written once per call,
                    // after the whole folder loop, so one pair of registry writes covers every
                    // message of the folder.
                    if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                    {
                        // The view type must be one of the six listed file or folder views. In any
                        // other view, the bytes gathered above are dropped.
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            // A folder with no files, or one stopped before its first message,
                            // adds 0 bytes and skips the registry writes.
                            if (UsedSizeForTrial > 0)
                            {
                                // The machine-wide key is tried first under the plain SOFTWARE
                                // path and then under WOW6432Node, where 64-bit Windows keeps the
                                // registry view of 32-bit programs. Both tries open the key for
                                // writing.
                                RegistryKey Key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                if (Key == null)
                                {
                                    Key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                }
                                // A second copy of the value is kept in the current user's hive,
                                // also opened for writing.
                                RegistryKey key3 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                // The shared running total grows first, so the stored value is the
                                // whole total so far, not this folder's share. For example, 10,000
                                // bytes already counted plus 4,000 from this folder stores 14,000.
                                CForLaunchUp.m_UsedSize += UsedSizeForTrial;
                                string strUsedSize = CForLaunchUp.m_UsedSize.ToString();
                                // The decimal text of the total is encrypted with
                                // AesOperation.Encrypt, using the IV and key returned by funToIV
                                // and funToAESKEY. The registry therefore holds ciphertext, not
                                // the number itself.
                                strUsedSize = AesOperation.Encrypt(strUsedSize, funToIV(), funToAESKEY());
                                Key.SetValue("v12", strUsedSize);
                                key3.SetValue("v12", strUsedSize);
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception exe)
                {
                    // A failure anywhere in the folder loop or the registry update ends this
                    // folder. Attachments saved before it stay on disk.
                    Exception ex = exe;
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    objTop.Invoke(new Action(delegate ()
                    {
                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));

                }
                #endregion

            }
            catch (Exception e)
            {
                Exception ex = e;
                // Failures from building the path or casting the Tag end up here, before any
                // message has been read.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(delegate ()
                {
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));

            }
        }

        #endregion
        #region EMLX
        // Export EMLX folder from tree view window
        public void ExportSearchEMLXFolder(TreeNode tr)
        {
            // Reads the node's EMLX files in the same steps as the EML export: path rebuild, file
            // list from the Tag, per-message load, extension filter, save, and a byte tally for
            // licensed runs. This tally likewise stays 0 on free and expired runs.
            long UsedSizeForTrial = 0;
            try
            {
                // Directory to export contents of PST Folder after replacing " \\". 
                string dir = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                // The same split-and-trim rebuild as in the EML export joins m_MainPath and the
                // colon-free node path into one path with trimmed folder names. Leading
                // backslashes are kept, and empty pieces in the middle are dropped.
                string[] strFinalFolderName = dir.Split('\\');
                string strNewDir = "";
                foreach (string str in strFinalFolderName)
                {
                    if (str == "")// For Root folder name without slashes
                    {
                        strNewDir = strNewDir == "" ? "\\" : strNewDir;
                    }
                    else
                    {
                        if (strNewDir == "")// starting without slash
                            strNewDir = str.Trim();// deleting start and end spaces of folder name
                        else
                            strNewDir = strNewDir + "\\" + str.Trim();// Subfolder name

                    }

                }
                // The cleaned result from funToMakeDirAcceptable is the path handed to
                // strToCreateDirectory below.
                strNewDir = funToMakeDirAcceptable(strNewDir);
                // The Tag must be a FolderIdGetSet listing the EMLX file paths. Any other type
                // throws, and the outer catch ends the method.
                FolderIdGetSet folder_GetSet;

                #region All Item Type
                // It will get all the files present under the particular folder
                folder_GetSet = (FolderIdGetSet)tr.Tag;

                // Migrating EMLX folder level at a time
                try
                {
                    // The label and its tooltip show the full node path, each set through Invoke
                    // on the label's own thread.
                    labelMigratingFolder.Invoke(new Action(delegate ()
                    {
                        labelMigratingFolder.Text = tr.FullPath;
                    }));
                    labelMigratingFolder.Invoke(new Action(delegate ()
                    {
                        this.toolTip1.SetToolTip(this.labelMigratingFolder, tr.FullPath);
                    }));

                    string strFolderPath = "";

                    // iTotal counts every listed file, even when the trial cap will stop after 25.
                    int iTotal = folder_GetSet.files.Length;
                    strFolderPath = strToCreateDirectory(strNewDir, iTotal);

                    // Starts at 1 because the bar value and the label text use it directly.
                    int i = 1;

                    #region Progressbar
                    // Assign n value to progress bar i.e. 100 value to progress bar		
                    progressBar1.Invoke(new Action(delegate ()
                    {
                        // An empty folder sets the maximum to 0, and the loop below then never
                        // runs.
                        progressBar1.Maximum = iTotal;
                    }));

                    // Same loop as the EML export: it can be stopped by m_bool, it is capped at 25
                    // messages per folder for free and expired runs, and it counts file sizes for
                    // licensed runs.
                    foreach (string a in folder_GetSet.files)
                    {
                        if (m_bool == true)
                            break;
                        //Trial limitation
                        if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                        {
                            if (i > 25)
                                break;
                        }
                        else
                        {
                            // Licensed runs add each file's length before loading it.
                            FileInfo fi = new FileInfo(a);
                            UsedSizeForTrial += fi.Length;
                        }

                        progressBar1.Invoke(new Action(delegate ()
                        {
                            progressBar1.Value = i;
                        }));
                        label1.Invoke((MethodInvoker)delegate
                        {
                            label1.Text = "Exporting item No.- " + (i).ToString() + " of " + iTotal.ToString();
                        });



                        string[] EmlxFileName = a.Split('\\');

                        // Only this options type differs from the EML export. The attachment
                        // handling below is the same step for step.
                        var loadOptions = new Aspose.Email.EmlxLoadOptions();
                        loadOptions.PreserveEmbeddedMessageFormat = true;
                        // A message that fails to load is logged and shown, and the loop moves on
                        // to the next one, as in the EML export.
                        MapiAttachmentCollection attachments = null;
                        try
                        {
                            // Only the attachment collection of the loaded message is kept.
                            attachments = Aspose.Email.Mapi.MapiMessage.Load(a, loadOptions).Attachments;
                        }
                        catch (Exception e)
                        {
                            Exception ex = e;
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            objTop.Invoke(new Action(delegate ()
                            {
                                MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }));
                        }
                        // iterate through all attachments in the message
                        if (attachments != null && attachments.Count != 0)
                        {
                            // A null collection after a failed load, or an empty one, means
                            // nothing is saved for this message.
                            foreach (MapiAttachment attachment in attachments)
                            {
                                // Attachments without a LongFileName are skipped.
                                if (String.IsNullOrEmpty(attachment.LongFileName) == false)
                                {
                                    // save an attachment to directory
                                    if (ExtractAttachments.m_BoolFilter == true)
                                    {
                                        // Include mode saves only the extensions listed in
                                        // m_ExtFilter, so an empty list saves nothing.
                                        if (ExtractAttachments.m_BoolInclude == true)
                                        {
                                            bool flagToSaveAttachment = false;
                                            foreach (string fileExt in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(attachment.LongFileName).Equals(fileExt, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    flagToSaveAttachment = true;
                                                }
                                            }
                                            if (flagToSaveAttachment == true)
                                            {
                                                try
                                                {
                                                    // Invalid file name characters become underscores
                                                    // before the name is joined to the folder path.
                                                    string filename = attachment.LongFileName;
                                                    foreach (char cc in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (filename.Contains(cc))
                                                        {
                                                            filename = filename.Replace(cc, '_');
                                                        }
                                                    }
                                                    if (attachment.BinaryData != null)
                                                    {
                                                        // The same "MSG" tag is passed here as in the other
                                                        // exports.
                                                        FunToSaveAttachmentUnique(strFolderPath + "\\" + filename, "MSG", attachment);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    Exception ex = e;
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(delegate ()
                                                    {
                                                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Exclude mode saves an attachment unless its
                                            // extension is listed, so an empty list saves every
                                            // named attachment.
                                            bool flagToSaveAttachment = true;
                                            foreach (string fileExt in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(attachment.LongFileName).Equals(fileExt, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    flagToSaveAttachment = false;
                                                }
                                            }
                                            if (flagToSaveAttachment == true)
                                            {
                                                try
                                                {
                                                    string filename = attachment.LongFileName;
                                                    foreach (char cc in Path.GetInvalidFileNameChars())
                                                    {
                                                        if (filename.Contains(cc))
                                                        {
                                                            filename = filename.Replace(cc, '_');
                                                        }
                                                    }
                                                    if (attachment.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(strFolderPath + "\\" + filename, "MSG", attachment);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    Exception ex = e;
                                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    objTop.Invoke(new Action(delegate ()
                                                    {
                                                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    }));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // With filtering off, every named attachment that has
                                            // binary data is saved after the same name cleanup.
                                            string filename = attachment.LongFileName;
                                            foreach (char cc in Path.GetInvalidFileNameChars())
                                            {
                                                if (filename.Contains(cc))
                                                {
                                                    filename = filename.Replace(cc, '_');
                                                }
                                            }
                                            if (attachment.BinaryData != null)
                                            {
                                                FunToSaveAttachmentUnique(strFolderPath + "\\" + filename, "MSG", attachment);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Exception ex = e;
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            objTop.Invoke(new Action(delegate ()
                                            {
                                                MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }));
                                        }
                                    }
                                }
                            }
                        }
                        // Advances after failed loads and saves too, so the cap and the bar count
                        // attempts.
                        i++;

                    }
                    // As in the EML export, the stored size is updated only for a licensed run in
                    // one of the six listed view types, and only when this folder added a nonzero
                    // total.
                    if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            if (UsedSizeForTrial > 0)
                            {
                                RegistryKey Key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                if (Key == null)
                                {
                                    Key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                                }
                                RegistryKey key3 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                                // Adding to the shared CForLaunchUp.m_UsedSize before encrypting
                                // stores the whole running total, not this folder's share.
                                CForLaunchUp.m_UsedSize += UsedSizeForTrial;
                                string strUsedSize = CForLaunchUp.m_UsedSize.ToString();
                                strUsedSize = AesOperation.Encrypt(strUsedSize, funToIV(), funToAESKEY());
                                Key.SetValue("v12", strUsedSize);
                                key3.SetValue("v12", strUsedSize);
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception exe)
                {
                    // A failure in the loop or the registry update ends this folder only.
                    Exception ex = exe;
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    objTop.Invoke(new Action(delegate ()
                    {
                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));

                }
                #endregion
            }
            catch (Exception e)
            {
                Exception ex = e;
                // Failures from building the path or casting the Tag end up here, before any
                // message has been read.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(delegate ()
                {
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));

            }
        }

        #endregion
        #region MSG Recursive Folder
        /// <summary>
        /// The output path comes from the tree node, as in the EML and EMLX exports, but the
        /// messages are read from the directory given in path, so the two can name different
        /// places. The reading, saving and recursion into subfolders happen in
        /// ExportRecurseMSGFolder.
        /// </summary>
        public void ExportRecursiveMSGFolder(TreeNode tr, string path) // tree view recursion for MSG folders
        {
            try
            {
                // Directory to export contents of PST Folder after replacing " \\". 
                string dir = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                // Same split-and-trim rebuild as the other exports, with colons removed from the
                // node path only.
                string[] strFinalFolderName = dir.Split('\\');
                string strNewDir = "";
                foreach (string str in strFinalFolderName)
                {
                    if (str == "")// For Root folder name without slashes
                    {
                        strNewDir = strNewDir == "" ? "\\" : strNewDir;
                    }
                    else
                    {
                        if (strNewDir == "")// starting without slash
                            strNewDir = str.Trim();// deleting start and end spaces of folder name
                        else
                            strNewDir = strNewDir + "\\" + str.Trim();// Subfolder name

                    }
                }
                // The cleaned path becomes the output root passed to the recursion.
                strNewDir = funToMakeDirAcceptable(strNewDir);
                // Only this top call starts from the tree node. Every deeper call gets output
                // paths built from the source subfolder names.
                ExportRecurseMSGFolder(strNewDir, path);

            }
            catch (Exception e)
            {
                // Only failures while building the path are caught here. Everything inside
                // ExportRecurseMSGFolder sits in its own try and is reported there.
                Exception ex = e;
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(delegate ()
                {
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }
        /// <summary>
        /// This function will call itself recursively for every sub folder found in it's parent directory.
        /// </summary>
        /// <param name="dDir">A directory that will contain all Folders complete with extracted attachment</param>
        /// <param name="sDir">A directory that contain all MSG Folders with attachments</param>
        public void ExportRecurseMSGFolder(string dDir, string sDir)
        {
            // This tally covers only the .msg files directly in sDir, and each nested call keeps
            // its own. Each folder's bytes are therefore written to the registry when that folder
            // finishes, before its subfolders are visited.
            long UsedSizeForTrial = 0;
            #region All Item Type

            // Migrating MSG folder level at a time
            try
            {
                // Unlike the other exports, the label and tooltip show the source directory being
                // read, not a tree node path.
                labelMigratingFolder.Invoke(new Action(delegate ()
                {
                    labelMigratingFolder.Text = sDir;
                }));
                labelMigratingFolder.Invoke(new Action(delegate ()
                {
                    this.toolTip1.SetToolTip(this.labelMigratingFolder, sDir);
                }));

                //Create directory
                string dir = "";

                // The pattern lists only files directly in sDir; files in subfolders are reached
                // by the recursion at the end. As with any three-letter extension pattern,
                // Directory.GetFiles also matches longer extensions that begin with .msg.
                string filter = "*.msg";
                // Directory.GetFiles throws if sDir does not exist. The catch at the end then
                // reports it, and neither this folder nor its subfolders are visited.
                int iTotal = Directory.GetFiles(sDir, filter).Length;
                // strToCreateDirectory gets dDir and the count. Its result is the save folder for
                // this level only; each subfolder gets its own call.
                dir = strToCreateDirectory(dDir, iTotal);

                // Starts at 1 because the bar value and the label text use it directly.
                int i = 1;

                #region Progressbar
                // Assign n value to progress bar i.e. 100 value to progress bar		
                progressBar1.Invoke(new Action(delegate ()
                {
                    // An empty folder sets the maximum to 0, but the recursion into subfolders
                    // still runs after the loop.
                    progressBar1.Maximum = iTotal;
                }));

                // Messages are handled in the order this array lists them, one at a time.
                foreach (string a in Directory.GetFiles(sDir, filter))
                {
                    // A stop request ends this folder's messages. The same check before each
                    // subfolder below keeps the walk from going any deeper.
                    if (m_bool == true)
                        break;
                    //Trial limitation
                    if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                    {
                        // The 25-message cap resets for each folder, so free and expired runs
                        // still walk every subfolder.
                        if (i > 25)
                            break;
                    }
                    else
                    {
                        // Licensed runs add each file's size before it is loaded.
                        FileInfo fi = new FileInfo(a);
                        UsedSizeForTrial += fi.Length;
                    }

                    progressBar1.Invoke(new Action(delegate ()
                    {
                        progressBar1.Value = i;
                    }));
                    label1.Invoke((MethodInvoker)delegate
                    {
                        // Same counter text as the other exports, with "Extracting" in place of
                        // "Exporting".
                        label1.Text = "Extracting item No.- " + (i).ToString() + " of " + iTotal.ToString();
                    });

                    string[] MSG = a.Split('\\');

                    // A new MSG options object is built for each message and passed to
                    // MapiMessage.Load.
                    var loadOptions = new Aspose.Email.MsgLoadOptions();
                    loadOptions.PreserveTnefAttachments = true;
                    // A message that fails to load is logged and shown, and the loop moves on to
                    // the next one, so the size update and the subfolders of sDir still follow.
                    MapiAttachmentCollection attachments = null;
                    try
                    {
                        // Only the attachment collection is kept.
                        attachments = Aspose.Email.Mapi.MapiMessage.Load(a, loadOptions).Attachments;
                    }
                    catch (Exception e)
                    {
                        Exception ex = e;
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        objTop.Invoke(new Action(delegate ()
                        {
                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }));
                    }
                    // iterate through all attachments in the message
                    if (attachments != null && attachments.Count != 0)
                    {
                        // A null collection after a failed load, or an empty one, skips this loop.
                        foreach (Aspose.Email.Mapi.MapiAttachment attachment in attachments)
                        {
                            // Attachments without a LongFileName are skipped.
                            if (String.IsNullOrEmpty(attachment.LongFileName) == false)
                            {
                                // Filter handling matches the EML export: include mode saves only
                                // the listed extensions, exclude mode saves all but them, and with
                                // filtering off every named attachment is saved.
                                if (ExtractAttachments.m_BoolFilter == true)
                                {
                                    if (ExtractAttachments.m_BoolInclude == true)
                                    {
                                        // Include mode with an empty m_ExtFilter saves nothing.
                                        bool flagToSaveAttachment = false;
                                        foreach (string fileExt in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(attachment.LongFileName).Equals(fileExt, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                flagToSaveAttachment = true;
                                            }
                                        }
                                        if (flagToSaveAttachment == true)
                                        {
                                            try
                                            {
                                                string filename = attachment.LongFileName;
                                                foreach (char cc in Path.GetInvalidFileNameChars())
                                                {
                                                    if (filename.Contains(cc))
                                                    {
                                                        filename = filename.Replace(cc, '_');
                                                    }
                                                }
                                                if (attachment.BinaryData != null)
                                                {
                                                    // Attachments of this level go into dir, the folder
                                                    // strToCreateDirectory returned, not directly into
                                                    // dDir.
                                                    FunToSaveAttachmentUnique(dir + "\\" + filename, "MSG", attachment);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                Exception ex = e;
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                objTop.Invoke(new Action(delegate ()
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Exclude mode with an empty m_ExtFilter saves every named
                                        // attachment.
                                        bool flagToSaveAttachment = true;
                                        foreach (string fileExt in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(attachment.LongFileName).Equals(fileExt, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                flagToSaveAttachment = false;
                                            }
                                        }
                                        if (flagToSaveAttachment == true)
                                        {
                                            try
                                            {
                                                string filename = attachment.LongFileName;
                                                foreach (char cc in Path.GetInvalidFileNameChars())
                                                {
                                                    if (filename.Contains(cc))
                                                    {
                                                        filename = filename.Replace(cc, '_');
                                                    }
                                                }
                                                if (attachment.BinaryData != null)
                                                {
                                                    // Same cleanup, BinaryData check and save as the
                                                    // include branch.
                                                    FunToSaveAttachmentUnique(dir + "\\" + filename, "MSG", attachment);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                Exception ex = e;
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                objTop.Invoke(new Action(delegate ()
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        string filename = attachment.LongFileName;
                                        foreach (char cc in Path.GetInvalidFileNameChars())
                                        {
                                            if (filename.Contains(cc))
                                            {
                                                filename = filename.Replace(cc, '_');
                                            }
                                        }
                                        if (attachment.BinaryData != null)
                                        {
                                            // With filtering off, every named attachment that has
                                            // binary data is saved here.
                                            FunToSaveAttachmentUnique(dir + "\\" + filename, "MSG", attachment);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Exception ex = e;
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        objTop.Invoke(new Action(delegate ()
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }));
                                    }
                                }
                            }
                        }
                    }
                    // Advances after failures too, so the 25-message cap counts attempts.
                    i++;
                }

                // This update runs before the subfolders are visited, so a stop request or an
                // error in a subfolder does not lose this folder's bytes.
                if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                {
                    if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                    {
                        if (UsedSizeForTrial > 0)
                        {
                            RegistryKey Key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (Key == null)
                            {
                                Key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            RegistryKey key3 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // The shared total grows before it is encrypted and written, as in the
                            // other exports.
                            CForLaunchUp.m_UsedSize += UsedSizeForTrial;
                            string strUsedSize = CForLaunchUp.m_UsedSize.ToString();
                            strUsedSize = AesOperation.Encrypt(strUsedSize, funToIV(), funToAESKEY());
                            Key.SetValue("v12", strUsedSize);
                            key3.SetValue("v12", strUsedSize);
                        }
                    }
                }

                // Subfolders are read only after this level's messages and registry update. The
                // walk is therefore depth-first, in the order this array lists the subfolders.
                string[] dirs = Directory.GetDirectories(sDir);

                foreach (string directory in dirs)
                {
                    if (m_bool == true)
                        break;
                    // Splitting on both separators and taking the last piece gives the subfolder's
                    // own name: "D:\Mail\Archive" gives "Archive". The name is appended to dDir as
                    // it stands, without the trimming the top-level path gets.
                    string[] parts = directory.Split('\\', '/');
                    string thisDirectory = parts[parts.Length - 1];

                    // Each nested call builds its own output folder and tally and catches its own
                    // errors. A failure in one subfolder is therefore logged, and the walk goes on
                    // with the next.
                    ExportRecurseMSGFolder(dDir + "\\" + thisDirectory, directory);
                }

                #endregion
            }
            catch (Exception exe)
            {
                // A failure here ends this folder and its unvisited subfolders, and the caller
                // goes on with the next sibling folder.
                Exception ex = exe;
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(delegate ()
                {
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));

            }
            #endregion
        }

        #endregion
    }
    #endregion
}
