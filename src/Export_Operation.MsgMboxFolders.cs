/*
 * Exports mail either from a tree of folders holding .msg files or from one MBOX store, writing
 * each message in the format named by MainFormCustom.m_Choosed: PDF, DOC, DOCX, HTML, MHT, EML or
 * MSG as separate files, or MBOX as one file per folder. Both export methods handle each message
 * the same way. They check the stop flag and the 25-item cap, apply the optional date filter,
 * optionally save attachments, build and clean a file name, and make it unique through
 * FunToReturnAcceptedPath before calling the matching funToExportIn method. They share form state
 * (m_bool, the filter and attachment flags, m_FileNamingIndex) and report progress through Invoke
 * calls on the form's controls. The .msg export also recurses into subfolders and adds the
 * exported byte count to an encrypted usage total in the registry.
 */
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        #region MSG Files Export

        /// <summary>
        /// Exports every .msg file directly inside sDir into a folder derived from dDir, then calls
        /// itself for each subfolder with a matching subfolder name under dDir. Any exception ends
        /// only this call, including its remaining subfolders. Because the catch is inside the
        /// method, a failing subfolder does not stop the parent's loop over its other siblings.
        /// </summary>
        public void ExportRecurseMSGFolder(String dDir, String sDir)
        {
            // Stays null unless the MBOX format is chosen and at least one message passes the
            // filter. It is disposed before the recursion, so each source folder gets its own MBOX
            // file.
            MboxrdStorageWriter mbxOut = null;
            try
            {
                // Each UI update goes through Invoke so it runs on the control's owning thread,
                // which lets this export run off the UI thread.
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = sDir;
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, sDir);
                }));

                string dirPath_New = "";
                // Only files directly in sDir are listed; subfolders are handled by the recursive
                // loop at the end.
                string[] allPath = Directory.GetFiles(sDir, "*.msg");
                int iTotal = allPath.Length;
                // Every output of this call, including attachments and the MBOX file, goes into
                // the folder path returned here.
                dirPath_New = strToCreateDirectory(dDir, iTotal);
                // Starts at 1 so it can serve directly as the progress value and the "item No."
                // shown to the user; the first file shows "1 of N".
                int count = 1;
                // Running byte total for this folder only. Subfolders keep their own totals in
                // their own recursive calls.
                long Total_Size_of_Msg = 0;
                progressBar1.Invoke(new Action(() =>
                {
                    progressBar1.Maximum = iTotal;
                }));
                foreach (string strPath in allPath)
                {
                    // m_bool acts as a stop request. Once it is set, no further file here is
                    // exported and the subfolder loop also ends.
                    if (m_bool == true)
                    {
                        break;
                    }
                    // With either flag set, the loop ends when count reaches 26, so files 1 to 25
                    // are processed. A folder of 40 files exports only its first 25. The cap
                    // applies per folder, because each recursive call starts count again at 1.
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {
                        if (count > 25)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Sizes are summed only when neither cap flag is set, so capped runs never
                        // add to the registry total below.
                        FileInfo cnt_ = new FileInfo(strPath);
                        Total_Size_of_Msg += (int)cnt_.Length;
                    }
                    // The progress bar moves for every file, including those the date filter skips
                    // afterwards.
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Value = count;
                    }));

                    label1.Invoke(new Action(() =>
                    {
                        label1.Text = "Exporting item No.- " + count + " of " + iTotal;
                    }));

                    string strNumberedFolderPath = "";

                    MsgLoadOptions msgLoadOptions = new MsgLoadOptions();
                    // The whole message is loaded before filtering, so the date filter can read
                    // it.
                    MapiMessage msg = MapiMessage.Load(strPath, msgLoadOptions);

                    bool boolEntered_Filter = true;

                    // The date filter runs only when a From or To bound is enabled; otherwise
                    // every message is exported.
                    if ((m_BoolFilterFrom == true) || (m_BoolFilterTo == true))
                    {
                        if (funToFilterDate(msg, "mapi") == false)
                        {
                            boolEntered_Filter = false;
                        }
                    }
                    else
                    {
                        boolEntered_Filter = true;
                    }

                    if (boolEntered_Filter == true)
                    {
                        // m_Choosed holds a single value, so exactly one of the following format
                        // blocks runs per message even though they are separate ifs.
                        if (MainFormCustom.m_Choosed == "PDF")
                        {
                            // Attachments are written into the same output folder before the
                            // message itself.
                            if (m_BoolSaveAttachment == true)
                            {
                                FunToSaveAttachment(msg, dirPath_New, 1);
                            }
                            strNumberedFolderPath = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                            // Names are cut to their first 30 characters. A 45-character
                            // subject-based name keeps only the leading 30.
                            if (strNumberedFolderPath.Length > 30)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Substring(0, 30);
                            }
                            // Quote, colon, pipe, angle brackets, asterisk, question mark, both
                            // slashes, newline, tab and three control characters are each replaced
                            // by an underscore, so the name can be used as a single path segment.
                            string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                            foreach (char c in strReplacer_)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Replace(c, '_');
                            }
                            // FunToReturnAcceptedPath adds "(1)", "(2)" and so on when the name
                            // already exists, so two messages with the same subject do not
                            // overwrite each other.
                            string strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strNumberedFolderPath + ".pdf");
                            funToExportInPDF(msg, "MSG", strFilePath);
                        }
                        // DOC follows the same name building as PDF; only the extension and the
                        // export call differ.
                        if (MainFormCustom.m_Choosed == "DOC")
                        {
                            if (m_BoolSaveAttachment == true)
                            {
                                FunToSaveAttachment(msg, dirPath_New, 1);
                            }
                            strNumberedFolderPath = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                            if (strNumberedFolderPath.Length > 30)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Substring(0, 30);
                            }
                            string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                            foreach (char c in strReplacer_)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strNumberedFolderPath + ".doc");
                            funToExportInDOC(msg, "MSG", strFilePath);
                        }
                        // HTML uses the same truncation, character replacement and unique-path
                        // steps with a .html extension.
                        if (MainFormCustom.m_Choosed == "HTML")
                        {
                            if (m_BoolSaveAttachment == true)
                            {
                                FunToSaveAttachment(msg, dirPath_New, 1);
                            }
                            strNumberedFolderPath = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                            if (strNumberedFolderPath.Length > 30)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Substring(0, 30);
                            }
                            string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                            foreach (char c in strReplacer_)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strNumberedFolderPath + ".html");
                            funToExportInHTML(msg, "MSG", strFilePath);
                        }
                        // MHT repeats the same naming steps with a .mht extension.
                        if (MainFormCustom.m_Choosed == "MHT")
                        {
                            if (m_BoolSaveAttachment == true)
                            {
                                FunToSaveAttachment(msg, dirPath_New, 1);
                            }
                            strNumberedFolderPath = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                            if (strNumberedFolderPath.Length > 30)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Substring(0, 30);
                            }
                            string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                            foreach (char c in strReplacer_)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strNumberedFolderPath + ".mht");
                            funToExportInMHT(msg, "MSG", strFilePath);
                        }
                        // EML repeats the same naming steps with a .eml extension.
                        if (MainFormCustom.m_Choosed == "EML")
                        {
                            if (m_BoolSaveAttachment == true)
                            {
                                FunToSaveAttachment(msg, dirPath_New, 1);
                            }
                            strNumberedFolderPath = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                            if (strNumberedFolderPath.Length > 30)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Substring(0, 30);
                            }
                            string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                            foreach (char c in strReplacer_)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strNumberedFolderPath + ".eml");
                            funToExportInEML(msg, "MSG", strFilePath);
                        }
                        // MSG output re-saves the loaded message under a new cleaned name with the
                        // same naming steps.
                        if (MainFormCustom.m_Choosed == "MSG")
                        {
                            if (m_BoolSaveAttachment == true)
                            {
                                FunToSaveAttachment(msg, dirPath_New, 1);
                            }
                            strNumberedFolderPath = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                            if (strNumberedFolderPath.Length > 30)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Substring(0, 30);
                            }
                            string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                            foreach (char c in strReplacer_)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strNumberedFolderPath + ".msg");
                            funToExportInMSG(msg, "MSG", strFilePath);
                        }
                        // MBOX collects all passing messages of this folder into one file.
                        // Attachments are not saved separately in this branch.
                        if (MainFormCustom.m_Choosed == "MBOX")
                        {
                            // The writer is opened on the first exported message, so a folder
                            // whose messages are all filtered out gets no MBOX file.
                            if (mbxOut == null)
                            {
                                // The file is named after the source folder. For sDir
                                // "C:\Data\Inbox" it becomes "Inbox.mbox" in the output folder.
                                string strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + Path.GetFileNameWithoutExtension(sDir) + ".mbox");
                                mbxOut = new MboxrdStorageWriter(strFilePath, false);
                            }

                            MailConversionOptions cnvopt = new MailConversionOptions();
                            // The MAPI message is converted to a MailMessage because the MBOX
                            // writer takes that type.
                            mbxOut.WriteMessage(msg.ToMailMessage(cnvopt));

                        }

                        if (MainFormCustom.m_Choosed == "DOCX")
                        {
                            if (m_BoolSaveAttachment == true)
                            {
                                FunToSaveAttachment(msg, dirPath_New, 1);
                            }
                            strNumberedFolderPath = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                            if (strNumberedFolderPath.Length > 30)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Substring(0, 30);
                            }
                            string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                            foreach (char c in strReplacer_)
                            {
                                strNumberedFolderPath = strNumberedFolderPath.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strNumberedFolderPath + ".docx");
                            funToExportInDOCX(msg, "MSG", strFilePath);
                        }
                    }
                    // count advances for filtered-out messages too, so they still count toward the
                    // 25-item cap and the progress value.
                    count++;
                }

                // Usage is recorded only for runs without the cap flags, and only when at least
                // one byte was counted.
                if ((CForLaunchUp.m_bFreeVersion == false) && (CForLaunchUp.m_bExpiredVersion == false))
                {
                    if (Total_Size_of_Msg > 0)
                    {
                        // The LocalMachine key is looked up first at its plain path and then under
                        // WOW6432Node, covering both registry views.
                        RegistryKey hklm = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (hklm == null)
                            hklm = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        RegistryKey hkcu = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                        // The folder's byte total is added to the shared in-memory total, so each
                        // recursive call adds its own folder on top of earlier ones.
                        CForLaunchUp.m_UsedSize += Total_Size_of_Msg;
                        string KVal = CForLaunchUp.m_UsedSize.ToString(); // SET REG Valaue
                        if (KVal != "")
                        {
                            // The updated total is encrypted with the AES key and IV from
                            // funToAESKEY and funToIV. The same value is stored as "v12" in both
                            // the LocalMachine and CurrentUser keys.
                            KVal = AesOperation.Encrypt(KVal, funToIV(), funToAESKEY());
                            hklm.SetValue("v12", KVal);
                            hkcu.SetValue("v12", KVal);
                        }
                    }
                }
                // The MBOX file is closed before recursing, so a subfolder's writer never shares
                // this one.
                if (mbxOut != null)
                    mbxOut.Dispose();

                // Each subfolder is exported into a same-named folder under dDir, not under
                // dirPath_New.
                foreach (string sDir_ in Directory.GetDirectories(sDir))
                {
                    if (m_bool == true)
                    {
                        break;
                    }
                    // The last backslash-separated segment is the folder name.
                    // "C:\Data\Inbox\Work" gives "Work", so its output goes to dDir + "\Work".
                    string[] pathParts = sDir_.Split('\\');
                    String single_folder = pathParts[pathParts.Length - 1];
                    ExportRecurseMSGFolder(dDir + "\\" + single_folder, sDir_);
                }
            }

            catch (Exception ex)
            {
                // On failure the error is logged with its stack trace, the open MBOX writer is
                // released, and a message box is shown on objTop's thread.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (mbxOut != null)
                    mbxOut.Dispose();
                objTop.Invoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }));
                // Returning here ends this folder and its unvisited subfolders. A parent call's
                // loop then moves on to its next subfolder.
                return;
            }
        }

        /// <summary>
        /// Exports the messages of the MBOX file behind one tree node into a folder built from
        /// MainFormCustom.m_MainPath and the node's path. The per-message steps match the .msg
        /// export, but reading starts from a MailMessage and names are not cut to 30 characters.
        /// </summary>
        public void ExportMBOXFolder(TreeNode tr, string path)
        {
            MboxrdStorageWriter mbxOut = null;
            try
            {
                // The node's Tag must hold a FolderIdGetSet; its Path is the MBOX file opened
                // below.
                FolderIdGetSet folder = (FolderIdGetSet)tr.Tag;
                // Colons are removed only from the node path, not from m_MainPath. The result is
                // split on backslashes, and each segment is trimmed and rejoined. For m_MainPath
                // "D:\Out" and node path "Mail: \ Inbox ", this gives "D:\Out\Mail\Inbox".
                string[] fullpath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string completePath = "";
                foreach (string str in fullpath)
                {
                    if (completePath.Equals(""))
                    {
                        completePath = str.Trim();
                    }
                    else
                    {
                        completePath = completePath + "\\" + str.Trim();
                    }
                }

                // funToMakeDirAcceptable gets the final joined path before the output folder is
                // created from it.
                completePath = funToMakeDirAcceptable(completePath);

                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = tr.FullPath;
                }));

                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath);
                }));

                // The reader is disposed when this block ends, whether the export finishes or
                // throws.
                using (MboxStorageReader cntnr = MboxStorageReader.CreateReader(folder.Path, false))
                {
                    int iCount = cntnr.GetTotalItemsCount();

                    string dirPath_New = "";

                    // The output folder is requested even when the store is empty;
                    // strToCreateDirectory receives the message count.
                    dirPath_New = strToCreateDirectory(completePath, iCount);

                    // An empty store ends here with no messages read and no MBOX writer created.
                    if (iCount > 0)
                    {
                        // All messages are read into memory first, so the loop below works on a
                        // list rather than a live reader.
                        List<MailMessage> mapimsg = cntnr.EnumerateMessages().ToList();
                        // Starts at 0, unlike the .msg export, so the cap check below uses >= 25.
                        // Items 0 to 24 are processed, still 25 messages.
                        int count = 0;
                        progressBar1.Invoke(new Action(() =>
                        {
                            progressBar1.Maximum = iCount;
                        }));
                        foreach (var msg in mapimsg)
                        {
                            // The MAPI copy is used for naming, attachments and every format
                            // except MBOX, which writes the original MailMessage.
                            MapiMessage mes = MapiMessage.FromMailMessage(msg);
                            if (m_bool == true)
                            {
                                break;
                            }
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (count >= 25)
                                {
                                    break;
                                }
                            }
                            bool boolEntered_Filter = true;

                            // The filter receives the MailMessage with "mail", where the .msg
                            // export passes a MapiMessage with "mapi".
                            if ((m_BoolFilterFrom == true) || (m_BoolFilterTo == true))
                            {
                                if (funToFilterDate(msg, "mail") == false)
                                {
                                    boolEntered_Filter = false;
                                }
                            }
                            else
                            {
                                boolEntered_Filter = true;
                            }
                            // Progress and the item label update only for messages that pass the
                            // filter, so skipped messages leave the bar where it was.
                            if (boolEntered_Filter == true)
                            {
                                progressBar1.Invoke(new Action(() =>
                                {
                                    progressBar1.Value = count;
                                }));

                                label1.Invoke(new Action(() =>
                                {
                                    label1.Text = "Exporting item No.- " + count + " of " + iCount;
                                }));

                                // This subject value is replaced in every file-format branch by
                                // FunToReturnNameType's result.
                                string strFileName = mes.Subject;

                                if (MainFormCustom.m_Choosed == "PDF")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(mes, dirPath_New, 1);
                                    }
                                    // Unlike the .msg export, the name is not cut to 30 characters
                                    // here.
                                    strFileName = FunToReturnNameType(mes, m_FileNamingIndex, 1);
                                    string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                    foreach (char c in strReplacer_)
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                    // Splitting on the platform's invalid file-name characters and
                                    // concatenating the pieces removes those characters entirely,
                                    // and Trim drops edge spaces.
                                    strFileName = (String.Concat(strFileName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                    // If the unique path is still longer than 260 characters, it
                                    // gets the "\\?\" prefix so the export call can use it. A
                                    // 270-character path is prefixed; a 260-character one is left
                                    // alone.
                                    var strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strFileName + ".pdf");
                                    // Long path prefix for paths over 260 characters
                                    if ((strFilePath.Length > 260) && (!strFilePath.Contains(@"\\?\")))
                                    {
                                        strFilePath = @"\\?\" + strFilePath;
                                    }
                                    funToExportInPDF(mes, "MSG", strFilePath);
                                }
                                // DOC repeats the PDF steps with a .doc extension and the same
                                // long-path prefix check.
                                if (MainFormCustom.m_Choosed == "DOC")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(mes, dirPath_New, 1);
                                    }
                                    strFileName = FunToReturnNameType(mes, m_FileNamingIndex, 1);
                                    string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                    foreach (char c in strReplacer_)
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                    strFileName = (String.Concat(strFileName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                    var strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strFileName + ".doc");
                                    // Long path prefix for paths over 260 characters
                                    if ((strFilePath.Length > 260) && (!strFilePath.Contains(@"\\?\")))
                                    {
                                        strFilePath = @"\\?\" + strFilePath;
                                    }
                                    funToExportInDOC(mes, "MSG", strFilePath);

                                }
                                // HTML repeats the same naming and prefix steps with a .html
                                // extension.
                                if (MainFormCustom.m_Choosed == "HTML")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(mes, dirPath_New, 1);
                                    }
                                    strFileName = FunToReturnNameType(mes, m_FileNamingIndex, 1);
                                    string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                    foreach (char c in strReplacer_)
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                    strFileName = (String.Concat(strFileName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                    var strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strFileName + ".html");
                                    // Long path prefix for paths over 260 characters
                                    if ((strFilePath.Length > 260) && (!strFilePath.Contains(@"\\?\")))
                                    {
                                        strFilePath = @"\\?\" + strFilePath;
                                    }
                                    funToExportInHTML(mes, "MSG", strFilePath);
                                }
                                // MHT repeats the same naming and prefix steps with a .mht
                                // extension.
                                if (MainFormCustom.m_Choosed == "MHT")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(mes, dirPath_New, 1);
                                    }
                                    strFileName = FunToReturnNameType(mes, m_FileNamingIndex, 1);
                                    string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                    foreach (char c in strReplacer_)
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                    strFileName = (String.Concat(strFileName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                    var strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strFileName + ".mht");
                                    // Long path prefix for paths over 260 characters
                                    if ((strFilePath.Length > 260) && (!strFilePath.Contains(@"\\?\")))
                                    {
                                        strFilePath = @"\\?\" + strFilePath;
                                    }
                                    funToExportInMHT(mes, "MSG", strFilePath);
                                }
                                // EML repeats the same naming and prefix steps with a .eml
                                // extension.
                                if (MainFormCustom.m_Choosed == "EML")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(mes, dirPath_New, 1);
                                    }
                                    strFileName = FunToReturnNameType(mes, m_FileNamingIndex, 1);
                                    string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                    foreach (char c in strReplacer_)
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                    strFileName = (String.Concat(strFileName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                    var strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strFileName + ".eml");
                                    // Long path prefix for paths over 260 characters
                                    if ((strFilePath.Length > 260) && (!strFilePath.Contains(@"\\?\")))
                                    {
                                        strFilePath = @"\\?\" + strFilePath;
                                    }
                                    funToExportInEML(mes, "MSG", strFilePath);
                                }
                                // MSG writes each MBOX message as a standalone .msg file using the
                                // same naming steps.
                                if (MainFormCustom.m_Choosed == "MSG")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(mes, dirPath_New, 1);
                                    }
                                    strFileName = FunToReturnNameType(mes, m_FileNamingIndex, 1);
                                    string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                    foreach (char c in strReplacer_)
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                    strFileName = (String.Concat(strFileName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                    var strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strFileName + ".msg");
                                    // Long path prefix for paths over 260 characters
                                    if ((strFilePath.Length > 260) && (!strFilePath.Contains(@"\\?\")))
                                    {
                                        strFilePath = @"\\?\" + strFilePath;
                                    }
                                    funToExportInMSG(mes, "MSG", strFilePath);
                                }

                                // DOCX repeats the same naming and prefix steps with a .docx
                                // extension.
                                if (MainFormCustom.m_Choosed == "DOCX")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(mes, dirPath_New, 1);
                                    }
                                    strFileName = FunToReturnNameType(mes, m_FileNamingIndex, 1);
                                    string strReplacer_ = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                    foreach (char c in strReplacer_)
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                    strFileName = (String.Concat(strFileName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                    var strFilePath = FunToReturnAcceptedPath(dirPath_New + "\\" + strFileName + ".docx");
                                    // Long path prefix for paths over 260 characters
                                    if ((strFilePath.Length > 260) && (!strFilePath.Contains(@"\\?\")))
                                    {
                                        strFilePath = @"\\?\" + strFilePath;
                                    }
                                    funToExportInDOCX(mes, "MSG", strFilePath);
                                }

                                // MBOX output rewrites the passing messages of this store into a
                                // single new MBOX file, without saving attachments separately.
                                if (MainFormCustom.m_Choosed == "MBOX")
                                {
                                    if (mbxOut == null)
                                    {
                                        // The file takes the name of the output folder itself. An
                                        // output folder "D:\Out\Mail\Inbox" yields "Inbox.mbox"
                                        // inside it.
                                        string mbxPath = FunToReturnAcceptedPath(dirPath_New + "\\" + Path.GetFileNameWithoutExtension(dirPath_New) + ".mbox");
                                        mbxOut = new MboxrdStorageWriter(mbxPath, false);
                                    }

                                    mbxOut.WriteMessage(msg);
                                }
                            }
                            // count advances for filtered-out messages as well, so they count
                            // toward the 25-item cap.
                            count++;
                        }

                        // The writer is closed after the last message so the MBOX file is complete
                        // before the reader is disposed.
                        if (mbxOut != null)
                            mbxOut.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the error, releases the MBOX writer if one was opened, and shows the
                // message on objTop's thread. Messages already written stay on disk.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (mbxOut != null)
                    mbxOut.Dispose();
                objTop.Invoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }));
                return;
            }
        }
        #endregion

        #region **** GENERIC FUNCTION ****

        /// <summary>
        /// Splits a file path into folder, base name and extension, shortens or prefixes it for
        /// long paths, and then adds "(n)" until no existing file has that name. On any exception
        /// it logs, shows the error and returns strPath as it stood when the exception was thrown.
        /// </summary>
        public string FunToReturnAcceptedPath(string strPath)
        {
            try
            {
                // Only the last dot counts as the extension start, so "a.b.pdf" keeps "a.b" as the
                // name and ".pdf" as the extension.
                int indexOfextension = strPath.LastIndexOf(".");
                int indexOfLastBackSlash = strPath.LastIndexOf("\\");
                string beforePath;
                beforePath = strPath.Substring(0, indexOfLastBackSlash);
                int fileNameLength = strPath.Length - (indexOfLastBackSlash + 1);
                int extensionLength = strPath.Length - indexOfextension;
                // For "C:\Out\Report.pdf" the last backslash is at 6 and the dot at 13. This gives
                // fileNameLength 10 and extensionLength 4, so strTemp is "Report" and extension__
                // is ".pdf".
                string strTemp = strPath.Substring(indexOfLastBackSlash + 1, fileNameLength - extensionLength);
                string extension__ = strPath.Substring(indexOfextension, strPath.Length - indexOfextension);
                // Long path prefix for folders over 248 characters
                if (((beforePath.Length) <= 248) || (!beforePath.Contains(@"\\?\")))
                {
                    // A folder part over 248 characters without the prefix is only prefixed and
                    // its name is left at full length. Otherwise, a whole path over 260 characters
                    // has its name shortened instead.
                    if (((beforePath.Length) > 248) && (!beforePath.Contains(@"\\?\")))
                    {
                        beforePath = @"\\?\" + beforePath;
                    }
                    else if ((strPath.Length) > 260)
                    {
                        // The name keeps 260 minus the folder length, the extension and 2. A
                        // 240-character folder with ".pdf" and a 40-character name (285 in total)
                        // keeps 14 characters, giving a 259-character path.
                        strTemp = strTemp.Substring(0, (260 - (beforePath.Length + extension__.Length + 2)));
                    }
                }
                strPath = beforePath + "\\" + strTemp + extension__;
                // The counter restarts at 1 on each call. If "Report.pdf" exists, "Report(1).pdf"
                // is tried, then "Report(2).pdf", until a free name is found.
                int num = 1;
                while (System.IO.File.Exists(strPath))
                {
                    strPath = beforePath + "\\" + strTemp + "(" + num + ")" + extension__;
                    num++;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported but not rethrown, so callers always get a string back and
                // carry on with it.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }));
            }
            return strPath;
        }

        /// <summary>
        /// Same job as FunToReturnAcceptedPath, but it splits the path with the Path helpers and
        /// only shortens the name; it never adds the long-path prefix.
        /// </summary>
        public string FunToReturnAcceptedPath1(string strPath)
        {
            try
            {
                string dir = Path.GetDirectoryName(strPath);
                string fileName = Path.GetFileNameWithoutExtension(strPath);
                string extension = Path.GetExtension(strPath);
                // The name is shortened only when the whole path exceeds 260 characters and the
                // folder itself is under 260; otherwise the name stays as given.
                if (strPath.Length > 260 && dir.Length < 260)
                {
                    // The base name keeps 260 minus the folder length, less 4 more characters and
                    // the extension. For example, a 200-character folder leaves 60, so with ".pdf"
                    // the name keeps 52 characters.
                    int lengthLeft__ = 260 - dir.Length;
                    if (lengthLeft__ > 12)
                    {
                        fileName = fileName.Substring(0, lengthLeft__ - 4 - extension.Length);
                        // -4 for 3 (1)
                    }
                    else
                    {
                        // When 12 or fewer characters are left after the folder, the name becomes
                        // "Sorted". A 250-character folder leaves 10, so the file becomes "Sorted"
                        // plus the extension.
                        fileName = "Sorted";
                    }
                }
                // The path is rebuilt with a backslash even when nothing was shortened.
                strPath = dir + "\\" + fileName + extension;
                int num = 1;
                // Adds "(1)", "(2)" and so on as in FunToReturnAcceptedPath; the 4 characters kept
                // free above leave room for a short suffix like "(1)".
                while (File.Exists(strPath))
                {
                    strPath = dir + "\\" + fileName + "(" + num + ")" + extension;
                    num++;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown, and the path is returned as it stood when the error
                // occurred.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }));
            }
            return strPath;
        }
        #endregion
    }
}
