/*
 * Exports email files from one mail folder into the format held in MainFormCustom.m_Choosed,
 * writing either one output file per message or one mbox file per folder. ExportSearchEMLXFolder
 * works through the file list stored in a tree node's Tag, while ExportRecurseEMLFolder reads the
 * .eml files of a disk folder and then calls itself for each subfolder. Both load each file as an
 * Aspose MapiMessage, apply the optional date filter, save attachments when asked and write the
 * item. Progress and folder labels are updated through Control.Invoke, which runs each update on
 * the thread that owns the control. After each folder, licensed runs add the bytes read to
 * CForLaunchUp.m_UsedSize and store it in the registry, while free or expired runs stop after 25
 * items per folder.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Aspose.Email.Storage.Mbox;
namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Exports the files listed in the FolderIdGetSet stored in tr.Tag to an output folder
        /// built from MainFormCustom.m_MainPath plus the node's tree path. The inner try owns the
        /// mbox writer so it can be disposed on failure. The outer try catches errors raised before
        /// that point, such as a Tag that is not a FolderIdGetSet. Any error is logged and shown in
        /// a message box on objTop, and a failure on one file ends the export of every remaining
        /// file of this node.
        /// </summary>
        public void ExportSearchEMLXFolder(TreeNode tr) {
            try
            {
                FolderIdGetSet s = (FolderIdGetSet)tr.Tag;
                // Colons are removed only from the tree path, not from m_MainPath, so a drive
                // letter in the tree such as "C:" becomes a plain folder "C" under the output
                // root. The combined string is split on backslashes so that each part can be
                // trimmed.
                string[] strPathParts = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(Convert.ToChar(@"\"));
                string strFolderPath = "";
                // Rejoins the trimmed parts with backslashes: for m_MainPath "D:\Out" and FullPath
                // "C:\Mail \ Inbox" the parts are "D:", "Out", "C", "Mail " and " Inbox", giving
                // "D:\Out\C\Mail\Inbox". Empty parts at the start are dropped, because while
                // strFolderPath is still empty the current part simply replaces it.
                foreach (string iter in strPathParts)
                {
                    if (strFolderPath.Equals(""))
                    {
                        strFolderPath = iter.Trim();
                    }
                    else
                    {
                        strFolderPath = strFolderPath + "\\" + iter.Trim();
                    }
                }
                strFolderPath = funToMakeDirAcceptable(strFolderPath);
                // Created on demand by the MBOX branch for the first message that passes the
                // filter, so no mbox file appears when no message passes. It is declared outside
                // the try so the catch can dispose it.
                Aspose.Email.Storage.Mbox.MboxrdStorageWriter mboxrdStorageWriter = null;
                try
                {
                    labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = tr.FullPath; }));
                    labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(this.labelMigratingFolder, tr.FullPath); }));
                    string f = "";
                    // The node's file count sets both the progress maximum and the denominator
                    // shown in the label, even when the trial limit or the filter means fewer
                    // files are written.
                    int iTotal = s.files.Length;
                    // strToCreateDirectory receives the item count and returns the folder f that
                    // every output file and saved attachment for this node goes into.
                    f = strToCreateDirectory(strFolderPath, iTotal);
                    // i is the 1-based position of the current file and drives the progress bar,
                    // the label and the trial limit. It advances for every file reached, including
                    // files the date filter skips.
                    int i = 1;

                    // Total bytes of the source files reached in a licensed run, added to the
                    // stored used size after the loop.
                    long db = 0;

                    progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                    foreach (string fileName in s.files)
                    {
                        // m_bool is checked before each file. Once it is set the loop stops, and
                        // the code after the loop still records the bytes counted so far and
                        // closes the mbox writer.
                        if (m_bool)
                        {
                            break;
                        }
                        // Free or expired versions stop once i reaches 26, so at most 25 files are
                        // exported, and their sizes are not counted. In licensed runs the size of
                        // every reached file is counted, whether or not the date filter later
                        // keeps it.
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (i > 25)
                                break;
                        }
                        else
                        {
                            FileInfo fi = new FileInfo(fileName);
                            db += fi.Length;
                        }
                        // Control.Invoke waits for the delegate to finish, so the captured i is
                        // read before it is incremented; with 40 files the label reads "Exporting
                        // item No.- 3 of 40" on the third.
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                        label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));
                        string[] message = fileName.Split(Convert.ToChar(@"\"));
                        string fileNM = "";
                        Aspose.Email.EmlxLoadOptions opt;
                        Aspose.Email.Mapi.MapiMessage emlxMessage;

                        // EMLX files are loaded with PreserveEmbeddedMessageFormat set, and the
                        // result is a MapiMessage. Every exporter below therefore receives it with
                        // the source kind "MSG", and the date filter receives "mapi".
                        opt = new Aspose.Email.EmlxLoadOptions();
                        opt.PreserveEmbeddedMessageFormat = true;

                        emlxMessage = Aspose.Email.Mapi.MapiMessage.Load(fileName, opt);

                        // The date filter is consulted only when a From or To bound is set. When
                        // funToFilterDate returns false the message is skipped, but it still
                        // counts toward i and the progress bar.
                        bool Boolean_Filter = true;
                        if (m_BoolFilterFrom || m_BoolFilterTo)
                        {
                            bool bool_Filter = funToFilterDate(emlxMessage, "mapi");
                            if (bool_Filter == false)
                            {
                                Boolean_Filter = false;
                            }
                        }
                        else
                        {
                            Boolean_Filter = true;
                        }
                        if (Boolean_Filter)
                        {
                            // Each branch compares m_Choosed with a different literal, so for a
                            // given value only one branch runs; an unmatched value exports nothing
                            // while the loop still advances. The per-file branches share the same
                            // steps: save attachments into f when m_BoolSaveAttachment is set,
                            // build a name with FunToReturnNameType, cut it to 30 characters,
                            // replace characters Windows file names reject with '_', and pass the
                            // joined path through FunToReturnAcceptedPath before calling the
                            // exporter.
                            if (MainFormCustom.m_Choosed == "PDF")
                            {
                                if (m_BoolSaveAttachment)
                                {
                                    // Attachments are written into the same folder f as the
                                    // message output, before the message itself is exported.
                                    FunToSaveAttachment(emlxMessage, f, 1);
                                }

                                fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                                // Truncation happens before character replacement, and each
                                // replacement swaps one character for one, so the name stays at
                                // most 30 characters; a 45-character name keeps its first 30.
                                if (fileNM.Length > 30)
                                {
                                    fileNM = fileNM.Substring(0, 30);
                                }
                                // The characters replaced with '_' are the quote, colon, pipe,
                                // angle brackets, asterisk, question mark, slash, backslash,
                                // newline, tab and the control characters U+0001 to U+0003.
                                string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                                for (int i2 = 0; i2 < regexSearch.Length; i2++)
                                {
                                    char stringChecks = regexSearch[i2];
                                    fileNM = fileNM.Replace(stringChecks, '_');
                                }
                                // The extension is appended after the cut, so it does not count
                                // toward the 30 characters.
                                string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".pdf");
                                funToExportInPDF(emlxMessage, "MSG", tempFullPath2);
                            }
                            // Same steps as the PDF branch, writing a .doc file through
                            // funToExportInDOC.
                            if (MainFormCustom.m_Choosed == "DOC")
                            {
                                if (m_BoolSaveAttachment)
                                {
                                    FunToSaveAttachment(emlxMessage, f, 1);
                                }

                                fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                                if (fileNM.Length > 30)
                                {
                                    fileNM = fileNM.Substring(0, 30);
                                }
                                string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                                for (int i2 = 0; i2 < regexSearch.Length; i2++)
                                {
                                    char stringChecks = regexSearch[i2];
                                    fileNM = fileNM.Replace(stringChecks, '_');
                                }
                                string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".doc");
                                funToExportInDOC(emlxMessage, "MSG", tempFullPath2);
                            }
                            // Same steps, writing .html through funToExportInHTML.
                            if (MainFormCustom.m_Choosed == "HTML")
                            {
                                if (m_BoolSaveAttachment)
                                {
                                    FunToSaveAttachment(emlxMessage, f, 1);
                                }

                                fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                                if (fileNM.Length > 30)
                                {
                                    fileNM = fileNM.Substring(0, 30);
                                }
                                string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                                for (int i2 = 0; i2 < regexSearch.Length; i2++)
                                {
                                    char stringChecks = regexSearch[i2];
                                    fileNM = fileNM.Replace(stringChecks, '_');
                                }
                                string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".html");
                                funToExportInHTML(emlxMessage, "MSG", tempFullPath2);
                            }
                            if (MainFormCustom.m_Choosed == "MHT")
                            {
                                if (m_BoolSaveAttachment)
                                {
                                    FunToSaveAttachment(emlxMessage, f, 1);
                                }

                                fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                                if (fileNM.Length > 30)
                                {
                                    fileNM = fileNM.Substring(0, 30);
                                }
                                string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                                for (int i2 = 0; i2 < regexSearch.Length; i2++)
                                {
                                    char stringChecks = regexSearch[i2];
                                    fileNM = fileNM.Replace(stringChecks, '_');
                                }
                                string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".mht");
                                funToExportInMHT(emlxMessage, "MSG", tempFullPath2);
                            }
                            // Same steps, writing .eml through funToExportInEML even though the
                            // source is EMLX.
                            if (MainFormCustom.m_Choosed == "EML")
                            {
                                if (m_BoolSaveAttachment)
                                {
                                    FunToSaveAttachment(emlxMessage, f, 1);
                                }

                                fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                                if (fileNM.Length > 30)
                                {
                                    fileNM = fileNM.Substring(0, 30);
                                }
                                string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                                for (int i2 = 0; i2 < regexSearch.Length; i2++)
                                {
                                    char stringChecks = regexSearch[i2];
                                    fileNM = fileNM.Replace(stringChecks, '_');
                                }
                                string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".eml");
                                funToExportInEML(emlxMessage, "MSG", tempFullPath2);
                            }
                            if (MainFormCustom.m_Choosed == "MSG")
                            {
                                if (m_BoolSaveAttachment)
                                {
                                    FunToSaveAttachment(emlxMessage, f, 1);
                                }

                                fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                                if (fileNM.Length > 30)
                                {
                                    fileNM = fileNM.Substring(0, 30);
                                }
                                string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                                for (int i2 = 0; i2 < regexSearch.Length; i2++)
                                {
                                    char stringChecks = regexSearch[i2];
                                    fileNM = fileNM.Replace(stringChecks, '_');
                                }
                                string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".msg");
                                funToExportInMSG(emlxMessage, "MSG", tempFullPath2);
                            }
                            if (MainFormCustom.m_Choosed == "DOCX")
                            {
                                if (m_BoolSaveAttachment)
                                {
                                    FunToSaveAttachment(emlxMessage, f, 1);
                                }

                                fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                                if (fileNM.Length > 30)
                                {
                                    fileNM = fileNM.Substring(0, 30);
                                }
                                string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                                for (int i2 = 0; i2 < regexSearch.Length; i2++)
                                {
                                    char stringChecks = regexSearch[i2];
                                    fileNM = fileNM.Replace(stringChecks, '_');
                                }
                                string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".docx");
                                funToExportInDOCX(emlxMessage, "MSG", tempFullPath2);
                            }
                            // MBOX gathers every passing message of this node into one file
                            // instead of one file per message. m_BoolSaveAttachment is not
                            // consulted here, so attachments are not saved separately.
                            if (MainFormCustom.m_Choosed == "MBOX")
                            {
                                if (mboxrdStorageWriter == null)
                                {
                                    // The mbox file is named after FolderIdGetSet.Path without its
                                    // extension, so a Path ending in "Inbox" gives "Inbox.mbox"
                                    // inside f.
                                    string fName = FunToReturnAcceptedPath(f + "\\" + Path.GetFileNameWithoutExtension(s.Path) + ".mbox");
                                    mboxrdStorageWriter = new MboxrdStorageWriter(fName, false);
                                }

                                // Each message is converted to a MailMessage for the writer,
                                // keeping original email addresses, embedded message format and
                                // RTF content.
                                Aspose.Email.Mapi.MailConversionOptions opt2 = new Aspose.Email.Mapi.MailConversionOptions();
                                opt2.KeepOriginalEmailAddresses = true;
                                opt2.PreserveEmbeddedMessageFormat = true;
                                opt2.PreserveRtfContent = true;
                                mboxrdStorageWriter.WriteMessage(emlxMessage.ToMailMessage(opt2));
                            }
                        }
                        // i is advanced outside the filter check so that skipped messages still
                        // move the progress bar.
                        i += 1;
                    }

                    // Runs after the loop, including when m_bool stopped it early, so a partial
                    // export still adds the bytes of the files it reached.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        if (db > 0)
                        {
                            // OpenSubKey with writable set returns null when the key does not
                            // exist, so the HKLM path is tried first and then its WOW6432Node
                            // counterpart.
                            RegistryKey newRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (newRegistryKey == null)
                            {
                                newRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            // A second copy of the same value is kept under HKEY_CURRENT_USER.
                            RegistryKey newRegistryKeyHKLM = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // The running total grows by this node's bytes; for example, 1,000,000
                            // already stored plus 250,000 read here gives 1,250,000, and that
                            // decimal text is what gets encrypted.
                            CForLaunchUp.m_UsedSize += (db);
                            string data1 = CForLaunchUp.m_UsedSize.ToString();
                            if (data1 != "")
                            {
                                // The text is passed through AesOperation.Encrypt with funToIV()
                                // and funToAESKEY(), then written as value "v12" to both keys, the
                                // HKLM key first.
                                data1 = AesOperation.Encrypt(data1, funToIV(), funToAESKEY());
                                newRegistryKey.SetValue("v12", data1);
                                newRegistryKeyHKLM.SetValue("v12", data1);
                            }
                        }
                    }
                    // The writer is disposed only after the registry update; if that update
                    // throws, the catch below disposes it instead.
                    if (mboxrdStorageWriter != null)
                    {
                        mboxrdStorageWriter.Dispose();
                        mboxrdStorageWriter = null;
                    }

                }
                catch (Exception ex)
                {
                    // Logs a timestamp, the message and the stack trace followed by a separator
                    // line, disposes any open mbox writer, and shows the error on objTop through
                    // Invoke so the box appears on that form's thread.
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    if (mboxrdStorageWriter != null)
                    {
                        mboxrdStorageWriter.Dispose();
                    }
                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                }
            }
            catch (Exception ex)
            {
                // Reached for errors raised before the writer exists, such as casting tr.Tag or
                // building the folder path.
                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

        /// <summary>
        /// Exports the .eml files directly inside sDir into a folder built from dDir, then calls
        /// itself for each subfolder of sDir with dDir extended by that subfolder's name, so the
        /// output tree mirrors the source tree. Each call has its own mbox writer, byte total and
        /// counter. Each call also has its own try, so an error in one folder stops that folder and
        /// its subfolders while sibling folders still run.
        /// </summary>
        public void ExportRecurseEMLFolder(string dDir, string sDir)
        {
            // Local to this call, so in MBOX mode each source folder produces its own mbox file.
            // The writer is closed before subfolders are visited.
            Aspose.Email.Storage.Mbox.MboxrdStorageWriter mboxrdStorageWriter = null;
            try
            {
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = sDir; }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(this.labelMigratingFolder, sDir); }));
                string f = "";
                string emlFile = "*.eml";
                // On Windows the "*.eml" search pattern also matches longer extensions that begin
                // with .eml, such as .emlx, so each extension is rechecked exactly, ignoring case.
                // The loop below repeats the same filter so that its items match this count.
                int iTotal = Directory.GetFiles(sDir, emlFile).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)).Count();
                // strToCreateDirectory gets dDir and the count, and returns the folder f for this
                // folder's outputs.
                f = strToCreateDirectory(dDir, iTotal);
                // Starts at 1 in every call and drives the progress bar, the label and the trial
                // limit, so the 25-file limit applies to each folder separately.
                int i = 1;
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                // Bytes read in this folder only; subfolders keep their own totals.
                long db = 0;

                foreach (string fileName in Directory.GetFiles(sDir, emlFile).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)))
                {
                    if (m_bool)
                    {
                        break;
                    }
                    // Same trial limit as in ExportSearchEMLXFolder: free or expired runs stop
                    // after 25 files, and only licensed runs count file sizes.
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {
                        if (i > 25)
                            break;
                    }
                    else
                    {
                        FileInfo fi = new FileInfo(fileName);
                        db += fi.Length;
                    }
                    progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                    label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));
                    string[] message = fileName.Split(Convert.ToChar(@"\"));
                    string fileNM = "";
                    Aspose.Email.EmlLoadOptions opt;
                    Aspose.Email.Mapi.MapiMessage emlxMessage;

                    // EML files are loaded with PreserveTnefAttachments set and become a
                    // MapiMessage, so the exporters again receive the source kind "MSG".
                    opt = new Aspose.Email.EmlLoadOptions();
                    opt.PreserveTnefAttachments = true;

                    emlxMessage = Aspose.Email.Mapi.MapiMessage.Load(fileName, opt);
                    // The same date filter rule applies: only with a From or To bound set, and a
                    // skipped file still advances i.
                    bool Boolean_Filter = true;
                    if (m_BoolFilterFrom || m_BoolFilterTo)
                    {
                        bool bool_Filter = funToFilterDate(emlxMessage, "mapi");
                        if (bool_Filter == false)
                        {
                            Boolean_Filter = false;
                        }
                    }
                    else
                    {
                        Boolean_Filter = true;
                    }
                    if (Boolean_Filter)
                    {
                        // Same per-format steps as ExportSearchEMLXFolder: optional attachment
                        // save into f, a name cut to 30 characters with rejected characters
                        // replaced by '_', the path passed through FunToReturnAcceptedPath, then
                        // the matching exporter.
                        if (MainFormCustom.m_Choosed == "PDF")
                        {
                            if (m_BoolSaveAttachment)
                            {
                                FunToSaveAttachment(emlxMessage, f, 1);
                            }

                            fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                            if (fileNM.Length > 30)
                            {
                                fileNM = fileNM.Substring(0, 30);
                            }
                            string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                            for (int i2 = 0; i2 < regexSearch.Length; i2++)
                            {
                                char stringChecks = regexSearch[i2];
                                fileNM = fileNM.Replace(stringChecks, '_');
                            }
                            string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".pdf");
                            funToExportInPDF(emlxMessage, "MSG", tempFullPath2);
                        }
                        if (MainFormCustom.m_Choosed == "DOC")
                        {
                            if (m_BoolSaveAttachment)
                            {
                                FunToSaveAttachment(emlxMessage, f, 1);
                            }

                            fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                            if (fileNM.Length > 30)
                            {
                                fileNM = fileNM.Substring(0, 30);
                            }
                            string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                            for (int i2 = 0; i2 < regexSearch.Length; i2++)
                            {
                                char stringChecks = regexSearch[i2];
                                fileNM = fileNM.Replace(stringChecks, '_');
                            }
                            string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".doc");
                            funToExportInDOC(emlxMessage, "MSG", tempFullPath2);
                        }
                        if (MainFormCustom.m_Choosed == "HTML")
                        {
                            if (m_BoolSaveAttachment)
                            {
                                FunToSaveAttachment(emlxMessage, f, 1);
                            }

                            fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                            if (fileNM.Length > 30)
                            {
                                fileNM = fileNM.Substring(0, 30);
                            }
                            string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                            for (int i2 = 0; i2 < regexSearch.Length; i2++)
                            {
                                char stringChecks = regexSearch[i2];
                                fileNM = fileNM.Replace(stringChecks, '_');
                            }
                            string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".html");
                            funToExportInHTML(emlxMessage, "MSG", tempFullPath2);
                        }
                        if (MainFormCustom.m_Choosed == "MHT")
                        {
                            if (m_BoolSaveAttachment)
                            {
                                FunToSaveAttachment(emlxMessage, f, 1);
                            }

                            fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                            if (fileNM.Length > 30)
                            {
                                fileNM = fileNM.Substring(0, 30);
                            }
                            string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                            for (int i2 = 0; i2 < regexSearch.Length; i2++)
                            {
                                char stringChecks = regexSearch[i2];
                                fileNM = fileNM.Replace(stringChecks, '_');
                            }
                            string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".mht");
                            funToExportInMHT(emlxMessage, "MSG", tempFullPath2);
                        }

                        if (MainFormCustom.m_Choosed == "EML")
                        {
                            if (m_BoolSaveAttachment)
                            {
                                FunToSaveAttachment(emlxMessage, f, 1);
                            }

                            fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                            if (fileNM.Length > 30)
                            {
                                fileNM = fileNM.Substring(0, 30);
                            }
                            string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                            for (int i2 = 0; i2 < regexSearch.Length; i2++)
                            {
                                char stringChecks = regexSearch[i2];
                                fileNM = fileNM.Replace(stringChecks, '_');
                            }
                            string tempFullPath2 = FunToReturnAcceptedPath(f + "\\" + fileNM + ".eml");
                            funToExportInEML(emlxMessage, "MSG", tempFullPath2);
                        }

                        if (MainFormCustom.m_Choosed == "MSG")
                        {
                            if (m_BoolSaveAttachment)
                            {
                                FunToSaveAttachment(emlxMessage, f, 1);
                            }
                            fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                            if (fileNM.Length > 30)
                            {
                                fileNM = fileNM.Substring(0, 30);
                            }
                            string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                            for (int i2 = 0; i2 < regexSearch.Length; i2++)
                            {
                                char stringChecks = regexSearch[i2];
                                fileNM = fileNM.Replace(stringChecks, '_');
                            }
                            string tempFullPath = FunToReturnAcceptedPath(f + "\\" + fileNM + ".msg");
                            funToExportInMSG(emlxMessage, "MSG", tempFullPath);
                        }

                        if (MainFormCustom.m_Choosed == "DOCX")
                        {
                            if (m_BoolSaveAttachment)
                            {
                                FunToSaveAttachment(emlxMessage, f, 1);
                            }
                            fileNM = FunToReturnNameType(emlxMessage, m_FileNamingIndex, 1);
                            if (fileNM.Length > 30)
                            {
                                fileNM = fileNM.Substring(0, 30);
                            }
                            string regexSearch = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
                            for (int i2 = 0; i2 < regexSearch.Length; i2++)
                            {
                                char stringChecks = regexSearch[i2];
                                fileNM = fileNM.Replace(stringChecks, '_');
                            }
                            string tempFullPath = FunToReturnAcceptedPath(f + "\\" + fileNM + ".docx");
                            funToExportInDOCX(emlxMessage, "MSG", tempFullPath);
                        }

                        // One mbox per source folder collects every passing message of that
                        // folder; attachments are not saved separately in this branch.
                        if (MainFormCustom.m_Choosed == "MBOX")
                        {
                            if (mboxrdStorageWriter == null)
                            {
                                // The mbox takes the source folder's name without extension, so
                                // sDir "C:\Mail\Inbox" gives "Inbox.mbox" in f, and a folder named
                                // "Old.bak" gives "Old.mbox".
                                string fName = FunToReturnAcceptedPath(f + "\\" + Path.GetFileNameWithoutExtension(sDir) + ".mbox");
                                mboxrdStorageWriter = new MboxrdStorageWriter(fName, false);
                            }

                            Aspose.Email.Mapi.MailConversionOptions opt2 = new Aspose.Email.Mapi.MailConversionOptions();
                            opt2.KeepOriginalEmailAddresses = true;
                            opt2.PreserveEmbeddedMessageFormat = true;
                            opt2.PreserveRtfContent = true;
                            mboxrdStorageWriter.WriteMessage(emlxMessage.ToMailMessage(opt2));
                        }
                    }
                    i += 1;
                }
                // Runs once per folder before the subfolders are visited, so each call adds only
                // its own files' bytes to CForLaunchUp.m_UsedSize.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (db > 0)
                    {
                        // Same two-step HKLM lookup as above, falling back to the WOW6432Node path
                        // when the first key is absent.
                        RegistryKey newRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (newRegistryKey == null)
                        {
                            newRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        }
                        RegistryKey newRegistryKeyHKLM = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                        CForLaunchUp.m_UsedSize += (db);
                        string data1 = CForLaunchUp.m_UsedSize.ToString();
                        if (data1 != "")
                        {
                            // The total is written as encrypted text under "v12" to both keys,
                            // HKLM first.
                            data1 = AesOperation.Encrypt(data1, funToIV(), funToAESKEY());
                            newRegistryKey.SetValue("v12", data1);
                            newRegistryKeyHKLM.SetValue("v12", data1);
                        }
                    }
                }
                // Closing the writer here finishes this folder's mbox before the recursive calls
                // open their own.
                if (mboxrdStorageWriter != null)
                {
                    mboxrdStorageWriter.Dispose();
                    mboxrdStorageWriter = null;
                }
                // Subfolders are visited after this folder's files, and m_bool is checked before
                // each one. The last backslash-separated part of the path becomes the output
                // subfolder name, so "C:\Mail\Inbox\Work" appends "\Work" to dDir.
                foreach (string folder1 in Directory.GetDirectories(sDir))
                {
                    if (m_bool)
                    {
                        break;
                    }
                    string[] message = folder1.Split(Convert.ToChar(@"\"));
                    string foldername = message[message.Length - 1];
                    ExportRecurseEMLFolder(dDir + "\\" + foldername, folder1);
                }
            }
            catch (Exception ex)
            {
                // Also reached for errors while creating the output folder or listing files. A
                // failure in a recursive call is caught inside that call, so the loop that called
                // it continues with the next subfolder.
                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (mboxrdStorageWriter != null)
                {
                    mboxrdStorageWriter.Dispose();
                }
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
    }
}
