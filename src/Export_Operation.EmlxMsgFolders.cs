/*
 * Converts Apple Mail .emlx files from a folder tree, or a prepared list of Outlook .msg files,
 * into the output format named by MainFormCustom.m_Choosed: PDF, DOC, DOCX, HTML, MHT, EML, MSG,
 * or a single mbox file per folder. Each file is loaded as a MapiMessage, checked against the
 * optional date filter, given a file name built from the message, and handed to the shared
 * funToExportIn* helpers, while the progress bar and labels are updated through Invoke. The shared
 * flag m_bool stops the loops early. Free or expired versions stop after 25 files per call.
 * Licensed versions add the processed file sizes to CForLaunchUp.m_UsedSize and store that total
 * encrypted in the registry. ExportRecursiveMSGFolder only works out the destination folder and
 * passes the work to ExportRecurseMSGFolder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Microsoft.Win32;
using Aspose.Email.Storage.Mbox;


#region Aspose_Components
using Aspose.Email.Storage.Pst;
#endregion Aspose_Components
namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        #region--Export--EMLX--Files---
        /// <summary>
        /// Method for Export  EMLX Mails
        /// </summary>
        /// <param name="dDir"></param>
        /// <param name="sDir"></param>
        public void ExportRecurseEMLXFolder(string dDir, string sDir)
        {
            // The writer stays null until the first MBOX message is written. It is declared
            // outside the try block so that the catch block can still dispose it and close a
            // partly written mbox file.
            MboxrdStorageWriter writer = null;
            try
            {

                // UI controls are changed only through Invoke, which runs the delegate on the
                // thread that owns the control, so this method can run on a worker thread.
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = sDir;
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, sDir);
                }));
                #region  for in loop
                string sPath = "";
                string extension = "*.emlx";
                // GetFiles lists only the top level of sDir; subfolders are handled by the
                // recursion at the end. This count sets the progress maximum and the "of N" label,
                // and it is also passed to strToCreateDirectory.
                int ifileAll= Directory.GetFiles(sDir, extension).Length;
                // The returned path is the folder that receives every output file, saved
                // attachment and mbox file for this source folder.
                sPath = strToCreateDirectory(dDir, ifileAll);
                // iCount is 1-based, so it serves at once as the progress value (1 to ifileAll),
                // the item number in the label, and the counter for the free-version cap.
                int iCount = 1;
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Maximum = ifileAll;
                    }));
                // This total is collected only in licensed mode and is added to the stored usage
                // figure after the loop.
                Int64 iTotalSize = 0;
                    foreach (string sfile in Directory.GetFiles(sDir, extension))
                    {
                        // When another part of the form sets m_bool, the loop stops before the
                        // next file, and the usage figure is still recorded for the files already
                        // counted.
                        if (m_bool)
                        {
                            break;
                        }

                    // With a free or expired version, the loop runs only while iCount is 25 or
                    // less. The 26th file finds iCount at 26 and ends the loop, so at most 25
                    // files per folder are processed, and filtered-out files count toward that
                    // limit.
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {
                        if (iCount > 25)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // The size is added before the message is loaded or filtered, so files
                        // later skipped by the date filter still count toward the usage total.
                        FileInfo info = new FileInfo(sfile);
                        iTotalSize = iTotalSize + (int)info.Length;
                    }


                    // The progress value is set before the file is processed, so the bar reaches
                    // ifileAll while the last file is still being exported.
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Value =iCount;
                    }));
                    label1.Invoke(new Action(() =>
                    {
                        label1.Text = "Exporting item No.- " + iCount + " of " + ifileAll;
                    }));

                    
                    string[] path = sfile.Split('\\');
                        string sFileName = "";
                    // PreserveEmbeddedMessageFormat keeps messages attached inside the .emlx in
                    // their own format when it is loaded into a MapiMessage.
                    var options = new EmlxLoadOptions();
                    options.PreserveEmbeddedMessageFormat = true;
                        MapiMessage oldMessage = MapiMessage.Load(sfile, options);
                    // Without a From or To date filter every message passes. Otherwise
                    // funToFilterDate decides, and a false result skips all output for this file
                    // while iCount still advances.
                    bool bFilter = true;
                    if (m_BoolFilterFrom || m_BoolFilterTo)
                    {
                        if (!funToFilterDate(oldMessage, "mapi"))
                        {
                            bFilter = false;
                        }
                    }
                    else
                    {
                        bFilter = true;
                    }
                    if (bFilter)
                    {
                            

                        // Each format has its own if block, but m_Choosed can equal only one of
                        // these strings, so at most one block runs per message. An unknown value
                        // writes nothing, yet the file is still counted.
                        if (MainFormCustom.m_Choosed == "PDF")
                        {
                            // Attachments go into the same output folder as the converted
                            // messages, and they are saved before the message file itself.
                            if (m_BoolSaveAttachment)
                                FunToSaveAttachment(oldMessage, sPath, 1);

                            // The base name comes from the message according to the naming choice
                            // in m_FileNamingIndex.
                            sFileName = FunToReturnNameType(oldMessage, m_FileNamingIndex, 1);

                            // The name is cut to its first 30 characters; for example, a
                            // 45-character subject keeps characters 0 to 29.
                            if (sFileName.Length > 30)
                            {
                                sFileName = sFileName.Substring(0, 30);
                            }
                            // Each listed character is replaced one for one with '_', so the
                            // 30-character limit still holds after cleaning. The list covers
                            // characters that Windows does not allow in file names, plus tab,
                            // newline and three control characters.
                            string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                            foreach (char c in invalidChars)
                            {
                                sFileName = sFileName.Replace(c, '_');
                            }
                            // The extension is added after truncation, and the whole path then
                            // goes through FunToReturnAcceptedPath before it is written.
                            string strFilePath = FunToReturnAcceptedPath(sPath + @"\" + sFileName + ".pdf");
                            // Every export helper receives the loaded MapiMessage, the tag "MSG"
                            // and the final path, and does the actual conversion and writing.
                            funToExportInPDF(oldMessage, "MSG", strFilePath);

                        }
                        // The DOC branch has the same steps as the PDF branch; only the ".doc"
                        // extension and funToExportInDOC differ.
                        if (MainFormCustom.m_Choosed == "DOC")
                        {
                            if (m_BoolSaveAttachment)
                                FunToSaveAttachment(oldMessage, sPath, 1);
                            sFileName = FunToReturnNameType(oldMessage, m_FileNamingIndex, 1);

                            if (sFileName.Length > 30)
                            {
                                sFileName = sFileName.Substring(0, 30);
                            }
                            string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                            foreach (char c in invalidChars)
                            {
                                sFileName = sFileName.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(sPath + @"\" + sFileName + ".doc");
                            funToExportInDOC(oldMessage, "MSG", strFilePath);

                        }
                        // The HTML branch writes a ".html" file through funToExportInHTML, using
                        // the same naming and cleaning steps.
                        if (MainFormCustom.m_Choosed == "HTML")
                        {
                            if (m_BoolSaveAttachment)
                                FunToSaveAttachment(oldMessage, sPath, 1);
                            sFileName = FunToReturnNameType(oldMessage, m_FileNamingIndex, 1);

                            if (sFileName.Length > 30)
                            {
                                sFileName = sFileName.Substring(0, 30);
                            }
                            string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                            foreach (char c in invalidChars)
                            {
                                sFileName = sFileName.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(sPath + @"\" + sFileName + ".html");
                            funToExportInHTML(oldMessage, "MSG", strFilePath);
                        }
                        // The MHT branch writes a ".mht" file through funToExportInMHT, using the
                        // same naming and cleaning steps.
                        if (MainFormCustom.m_Choosed == "MHT")
                        {
                            if (m_BoolSaveAttachment)
                                FunToSaveAttachment(oldMessage, sPath, 1);
                            sFileName = FunToReturnNameType(oldMessage, m_FileNamingIndex, 1);

                            if (sFileName.Length > 30)
                            {
                                sFileName = sFileName.Substring(0, 30);
                            }
                            string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                            foreach (char c in invalidChars)
                            {
                                sFileName = sFileName.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(sPath + @"\" + sFileName + ".mht");
							funToExportInMHT(oldMessage, "MSG", strFilePath);
                        }
                        // The EML branch writes a ".eml" file through funToExportInEML, using the
                        // same naming and cleaning steps.
                        if (MainFormCustom.m_Choosed == "EML")
                        {
                            if (m_BoolSaveAttachment)
                                FunToSaveAttachment(oldMessage, sPath, 1);
                            sFileName = FunToReturnNameType(oldMessage, m_FileNamingIndex, 1);

                            if (sFileName.Length > 30)
                            {
                                sFileName = sFileName.Substring(0, 30);
                            }
                            string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                            foreach (char c in invalidChars)
                            {
                                sFileName = sFileName.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(sPath + @"\" + sFileName + ".eml");
                            funToExportInEML(oldMessage, "MSG", strFilePath);
                        }
                        // The MSG branch writes the message back out as ".msg" through
                        // funToExportInMSG.
                        if (MainFormCustom.m_Choosed == "MSG")
                        {
                            if (m_BoolSaveAttachment)
                                FunToSaveAttachment(oldMessage, sPath, 1);
                            sFileName = FunToReturnNameType(oldMessage, m_FileNamingIndex, 1);

                            if (sFileName.Length > 30)
                            {
                                sFileName = sFileName.Substring(0, 30);
                            }
                            string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                            foreach (char c in invalidChars)
                            {
                                sFileName = sFileName.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(sPath + @"\" + sFileName + ".msg");
                            funToExportInMSG(oldMessage, "MSG", strFilePath);
                        }
                        // The DOCX branch writes a ".docx" file through funToExportInDOCX.
                        if (MainFormCustom.m_Choosed == "DOCX")
                        {
                            if (m_BoolSaveAttachment)
                                FunToSaveAttachment(oldMessage, sPath, 1);
                            sFileName = FunToReturnNameType(oldMessage, m_FileNamingIndex, 1);

                            if (sFileName.Length > 30)
                            {
                                sFileName = sFileName.Substring(0, 30);
                            }
                            string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                            foreach (char c in invalidChars)
                            {
                                sFileName = sFileName.Replace(c, '_');
                            }
                            string strFilePath = FunToReturnAcceptedPath(sPath + @"\" + sFileName + ".docx");
                            funToExportInDOCX(oldMessage, "MSG", strFilePath);
                        }



                        // Unlike the other formats, MBOX collects every matched message of this
                        // folder into one file instead of one file per message, and the attachment
                        // option is not applied here.
                        if (MainFormCustom.m_Choosed == "MBOX")
                        {
                            // The writer is opened only when the first matching message arrives,
                            // so a folder with no files, or with all files filtered out, produces
                            // no mbox file.
                            if (writer == null)
                            {
                                // The mbox file is named after the source folder; for example,
                                // sDir "C:\Mail\Inbox" gives "Inbox.mbox". Because
                                // GetFileNameWithoutExtension is used, a folder named "Inbox.old"
                                // gives "Inbox.mbox".
                                writer = new MboxrdStorageWriter(FunToReturnAcceptedPath(sPath + @"\" + Path.GetFileNameWithoutExtension(sDir) + ".mbox"), false);
                            }

                            // These options keep the original addresses, embedded messages and RTF
                            // body when the MAPI message is converted to the MailMessage that the
                            // mbox writer accepts.
                            MailConversionOptions opt = new MailConversionOptions();
                            {
                                opt.KeepOriginalEmailAddresses = true;
                                opt.PreserveEmbeddedMessageFormat = true;
                                opt.PreserveRtfContent = true;
                            }
                            writer.WriteMessage(oldMessage.ToMailMessage(opt));
                        }
                        
                        }
                        // iCount advances for every file that reaches this point, filtered or not,
                        // which keeps the label and the progress bar in step with the file list.
                        iCount = iCount + 1;
                    }
                // Usage is recorded only in licensed mode and only when something was counted, so
                // an empty folder or a capped free run leaves the registry alone.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && iTotalSize > 0)
                {
                    // The machine-wide key is opened for writing at its native path first. If that
                    // path is missing, the WOW6432Node copy under HKLM is tried.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                    if (key == null)
                    {
                        key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                    }
                    // The same value is also written to a per-user key, so the total is kept in
                    // both HKLM and HKCU.
                    RegistryKey key2 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                    // m_UsedSize is shared across calls, so each folder adds its own total to the
                    // running figure. For example, 500 then 300 bytes across two folders leaves
                    // 800 stored.
                    CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iTotalSize;
                    String sValue = CForLaunchUp.m_UsedSize.ToString();
                    if (sValue != "")
                    {
                        // The number is stored as AES-encrypted text under the value name "v12",
                        // using the IV and key that funToIV and funToAESKEY return.
                        sValue = AesOperation.Encrypt(sValue, funToIV(), funToAESKEY());
                        key.SetValue("v12", sValue);
                        key2.SetValue("v12", sValue);
                    }
                }
                    // The writer is disposed after the loop has finished and the volume has been
                    // recorded, and before the recursion into subfolders, so each folder's mbox
                    // file is closed before the next folder opens its own.
                    if (writer != null)
                    {
                        writer.Dispose();
                    }
                    
                

                // Each subfolder is handled by a recursive call whose destination is the current
                // dDir plus that subfolder's name, so the output mirrors the source tree. Each
                // level creates its own output folder, progress range and mbox file.
                foreach (string Folder in Directory.GetDirectories(sDir))
                {
                    // Checking m_bool here as well stops the descent into further subfolders once
                    // a stop has been requested.
                    if (m_bool)
                    {
                        break;
                    }
                    // The last path segment is the subfolder's own name; for example, Folder
                    // "C:\src\A\B" with dDir "D:\out\A" recurses with "D:\out\A\B".
                    string[] path1 = Folder.Split('\\');
                    string fName = path1[path1.Length - 1];
                    ExportRecurseEMLXFolder(dDir + @"\" + fName, Folder);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any failure ends work on this folder, including its subfolders, and logs the
                // message and stack trace with a timestamp. An exception thrown in a nested call
                // is caught inside that call, so the parent goes on with its next subfolder.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (writer != null)
                {
                    // Disposing here closes the mbox file that was open when the failure happened,
                    // so the messages already written are kept.
                    writer.Dispose();
                }
                // The error box is shown on objTop's thread with objTop as its owner.
                objTop.Invoke(new Action(() =>
                {
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }
        #endregion

        #region --Export--MSG-Files--
        /// <summary>
        /// Works out the destination folder for a tree node from the main output path and the
        /// node's full path, then passes it with the source path to ExportRecurseMSGFolder.
        /// </summary>
        public void ExportRecursiveMSGFolder(TreeNode tr, string path)
        {
            try
            {
                // Colons are removed only from the node path, not from m_MainPath. For example,
                // "D:\Out" with FullPath "C:\Inbox \Sub" becomes "D:\Out\C\Inbox \Sub" before the
                // segments are trimmed.
                string[] spPath = (MainFormCustom.m_MainPath + @"\" + tr.FullPath.Replace(":", "")).Split('\\');
                string sPath = "";
                // Each backslash-separated segment is trimmed and joined again, which turns the
                // example into "D:\Out\C\Inbox\Sub". A leading segment that trims to empty is
                // dropped, because sPath is still empty when it is read.
                foreach (string s in spPath)
                {
                    if (sPath.Equals(""))
                    {
                        sPath = s.Trim();
                    }
                    else
                    {
                        sPath = sPath + @"\" + s.Trim();
                    }
                }
                // funToMakeDirAcceptable gets the final say on the joined path before it is used
                // as the destination.
                sPath = funToMakeDirAcceptable(sPath);

                ExportRecurseMSGFolder(sPath, path);
            }
            catch (Exception ex)
            {
                // A failure while building the path or during the export that was handed off is
                // logged and shown in an error box on objTop.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                {
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }
        #endregion

        #region --Export--MSG-Files--For--Search
        /// <summary>
        /// Exports the .msg files listed in a search-result tree node into a single output folder.
        /// Unlike the EMLX export, it takes its file list from the node's Tag and does not recurse.
        /// </summary>
        public void ExportMSGFolderSearch(TreeNode tr)
        {
            try
            {
                // The node's Tag must hold a FolderIdGetSet. Its files array is the list to
                // export, and its Path names the mbox file. A Tag of another type throws here and
                // is handled by the outer catch.
                FolderIdGetSet obj = (FolderIdGetSet)tr.Tag;
                // The destination path is built with the same colon removal, segment trimming and
                // funToMakeDirAcceptable steps used in ExportRecursiveMSGFolder.
                string[] spPath = (MainFormCustom.m_MainPath + @"\" + tr.FullPath.Replace(":", "")).Split('\\');
                string sPath = "";
                foreach (string s in spPath)
                {
                    if (sPath.Equals(""))
                    {
                        sPath = s.Trim();
                    }
                    else
                    {
                        sPath = sPath + @"\" + s.Trim();
                    }
                }
                sPath = funToMakeDirAcceptable(sPath);
                // The writer is declared outside the inner try so that the inner catch can close a
                // partly written mbox file.
                MboxrdStorageWriter writer = null;

                #region try --catch
                // The inner try covers the export itself. The outer try also covers the Tag cast
                // and the path building above.
                try
                {

                    // The label shows the tree path of the node rather than a disk folder.
                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        labelMigratingFolder.Text = tr.FullPath ;
                    }));
                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath);
                    }));


                    #region  for in loop

                    string sFinalPath = "";
                    // The file count comes from the prepared list, not from the disk, and it sets
                    // the progress maximum and the "of N" label.
                    int iTotal = obj.files.Length;
                            // strToCreateDirectory receives the cleaned destination path and the
                            // file count, and its result is the folder for all output from this
                            // node.
                            sFinalPath = strToCreateDirectory(sPath, iTotal);
                            int iCount = 1;
                           

                    Int64 iTotalSize=0;
                    progressBar1.Invoke(new Action(() =>
                            {
                                progressBar1.Maximum = iTotal;
                            }));
                            // Files are processed in the order of the list, and the same stop
                            // flag, free-version cap of 25 files and licensed size count apply as
                            // in the EMLX loop.
                            foreach (string sfile in obj.files)
                            {
                                if (m_bool)
                                {
                                    break;
                                }

                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                {
                                    if(iCount>25)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    FileInfo info = new FileInfo(sfile);
                                    // As in the EMLX loop, the size is added before any filtering,
                                    // so skipped messages still count toward usage.
                                    iTotalSize = iTotalSize + (int)info.Length;
                                }


                        progressBar1.Invoke(new Action(() =>
                                {
                                    progressBar1.Value = iCount;
                                }));
                                label1.Invoke(new Action(() =>
                                {
                                    label1.Text = "Exporting item No.- " + iCount + " of " + iTotal;
                                }));
                                string[] path = sfile.Split('\\');
                                string sFileName = "";
                                // PreserveTnefAttachments is set on the load options for each .msg
                                // file before it is read into a MapiMessage.
                                MsgLoadOptions opt = new MsgLoadOptions();
                                opt.PreserveTnefAttachments = true;
                                MapiMessage msg = MapiMessage.Load(sfile, opt);

                        // The same date filter applies. A message that fails it produces no output
                        // but still advances iCount.
                        bool bFilter = true;
                                        if (m_BoolFilterFrom || m_BoolFilterTo)
                                        {
                                    if (!funToFilterDate(msg, "mapi"))
                                            {
                                                bFilter = false;
                                            }
                                        }
                                        else
                                        {
                                            bFilter = true;
                                        }
                                        if (bFilter)
                                        {


                                            // The format branches mirror those in the EMLX export,
                                            // but they write into sFinalPath. Attachments for each
                                            // message are saved into that folder before the
                                            // converted message is written.
                                            if (MainFormCustom.m_Choosed == "PDF")
                                            {
                                                if (m_BoolSaveAttachment)
                                            {
                                                MailConversionOptions opt1 = new MailConversionOptions();
                                                {
                                                    opt1.KeepOriginalEmailAddresses = true;
                                                    opt1.PreserveEmbeddedMessageFormat = true;
                                                    opt1.PreserveRtfContent = true;
                                                }
                                                FunToSaveAttachment(msg, sFinalPath, 1);
                                            }

                                                sFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);

                                                if (sFileName.Length > 30)
                                                {
                                                    sFileName = sFileName.Substring(0, 30);
                                                }
                                                string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                                                foreach (char c in invalidChars)
                                                {
                                                    sFileName = sFileName.Replace(c, '_');
                                                }
                                                string strFilePath = FunToReturnAcceptedPath(sFinalPath + @"\" + sFileName + ".pdf");
                                                funToExportInPDF(msg, "MSG", strFilePath);

                                            }
                                            if (MainFormCustom.m_Choosed == "DOC")
                                            {
                                                if (m_BoolSaveAttachment)
                                            {
                                                MailConversionOptions opt1 = new MailConversionOptions();
                                                {
                                                    opt1.KeepOriginalEmailAddresses = true;
                                                    opt1.PreserveEmbeddedMessageFormat = true;
                                                    opt1.PreserveRtfContent = true;
                                                }
                                                FunToSaveAttachment(msg, sFinalPath, 1);
                                            }

                                                sFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);

                                                if (sFileName.Length > 30)
                                                {
                                                    sFileName = sFileName.Substring(0, 30);
                                                }
                                                string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                                                foreach (char c in invalidChars)
                                                {
                                                    sFileName = sFileName.Replace(c, '_');
                                                }
                                                string strFilePath = FunToReturnAcceptedPath(sFinalPath + @"\" + sFileName + ".doc");
                                                funToExportInDOC(msg, "MSG", strFilePath);
                                            }
                                            if (MainFormCustom.m_Choosed == "HTML")
                                            {
                                                if (m_BoolSaveAttachment)
                                            {
                                                MailConversionOptions opt1 = new MailConversionOptions();
                                                {
                                                    opt1.KeepOriginalEmailAddresses = true;
                                                    opt1.PreserveEmbeddedMessageFormat = true;
                                                    opt1.PreserveRtfContent = true;
                                                }
                                                FunToSaveAttachment(msg, sFinalPath, 1);
                                            }

                                            sFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);

                                            if (sFileName.Length > 30)
                                                {
                                                    sFileName = sFileName.Substring(0, 30);
                                                }
                                                string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                                                foreach (char c in invalidChars)
                                                {
                                                    sFileName = sFileName.Replace(c, '_');
                                                }
                                                string strFilePath = FunToReturnAcceptedPath(sFinalPath + @"\" + sFileName + ".html");
                                                funToExportInHTML(msg, "MSG", strFilePath);
                                            }
                                            if (MainFormCustom.m_Choosed == "MHT")
                                            {
                                                if (m_BoolSaveAttachment)
                                            {
                                                MailConversionOptions opt1 = new MailConversionOptions();
                                                {
                                                    opt1.KeepOriginalEmailAddresses = true;
                                                    opt1.PreserveEmbeddedMessageFormat = true;
                                                    opt1.PreserveRtfContent = true;
                                                }
                                                FunToSaveAttachment(msg, sFinalPath, 1);
                                            }

                                                sFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);

                                                if (sFileName.Length > 30)
                                                {
                                                    sFileName = sFileName.Substring(0, 30);
                                                }
                                                string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                                                foreach (char c in invalidChars)
                                                {
                                                    sFileName = sFileName.Replace(c, '_');
                                                }
                                                string strFilePath = FunToReturnAcceptedPath(sFinalPath + @"\" + sFileName + ".mht");
                                                funToExportInMHT(msg, "MSG", strFilePath);
                                        }
                                        // The EML, MSG and DOCX branches save attachments directly
                                        // and then write ".eml", ".msg" or ".docx" files, using
                                        // the same 30-character naming rule.
                                        if (MainFormCustom.m_Choosed == "EML")
                                            {
                                                if (m_BoolSaveAttachment)
                                                    FunToSaveAttachment(msg, sFinalPath, 1);

                                                sFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);

                                                if (sFileName.Length > 30)
                                                {
                                                    sFileName = sFileName.Substring(0, 30);
                                                }
                                                string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                                                foreach (char c in invalidChars)
                                                {
                                                    sFileName = sFileName.Replace(c, '_');
                                                }
                                                string strFilePath = FunToReturnAcceptedPath(sFinalPath + @"\" + sFileName + ".eml");
                                                funToExportInEML(msg, "MSG", strFilePath);
                                            }
                                            if (MainFormCustom.m_Choosed == "MSG")
                                            {
                                                if (m_BoolSaveAttachment)
                                                    FunToSaveAttachment(msg, sFinalPath, 1);

                                                sFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);

                                                if (sFileName.Length > 30)
                                                {
                                                    sFileName = sFileName.Substring(0, 30);
                                                }
                                                string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                                                foreach (char c in invalidChars)
                                                {
                                                    sFileName = sFileName.Replace(c, '_');
                                                }
                                                string strFilePath = FunToReturnAcceptedPath(sFinalPath + @"\" + sFileName + ".msg");
                                                funToExportInMSG(msg, "MSG", strFilePath);
                                            }
                                            if (MainFormCustom.m_Choosed == "DOCX")
                                            {
                                                if (m_BoolSaveAttachment)
                                                    FunToSaveAttachment(msg, sFinalPath, 1);

                                                sFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);

                                                if (sFileName.Length > 30)
                                                {
                                                    sFileName = sFileName.Substring(0, 30);
                                                }
                                                string invalidChars = "\":|<>*?/\\\n\t\x01\x02\x03";
                                                foreach (char c in invalidChars)
                                                {
                                                    sFileName = sFileName.Replace(c, '_');
                                                }
                                                string strFilePath = FunToReturnAcceptedPath(sFinalPath + @"\" + sFileName + ".docx");
                                                funToExportInDOCX(msg, "MSG", strFilePath);
                                            }
                                            // In MBOX mode every matched message from the list
                                            // goes into one mbox file in sFinalPath.
                                            if (MainFormCustom.m_Choosed == "MBOX")
                                            {
                                                if (writer == null)
                                                {
                                                    // The mbox file is named from obj.Path without its
                                                    // extension; for example, a Path ending in
                                                    // "Inbox.pst" gives "Inbox.mbox". The file is
                                                    // created only when the first matching message
                                                    // arrives.
                                                    writer = new MboxrdStorageWriter(FunToReturnAcceptedPath(sFinalPath + @"\" + Path.GetFileNameWithoutExtension(obj.Path) + ".mbox"), false);
                                                }

                                                MailConversionOptions opt1 = new MailConversionOptions();
                                                {
                                                    opt1.KeepOriginalEmailAddresses = true;
                                                    opt1.PreserveEmbeddedMessageFormat = true;
                                                    opt1.PreserveRtfContent = true;
                                                }
                                                writer.WriteMessage(msg.ToMailMessage(opt1));
                                            }
                                            
                                    }
                                        // The counter advances for every listed file that was not
                                        // stopped by the cap or the stop flag.
                                        iCount = iCount + 1;
                            }
                    // The licensed usage total is updated exactly as in the EMLX export: it is
                    // added to m_UsedSize, encrypted, and written as "v12" to the HKLM key (with
                    // its WOW6432Node fallback) and to the HKCU key.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && iTotalSize>0)
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        if (key == null)
                        {
                            key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                        }
                        RegistryKey key2 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iTotalSize;
                        String sValue = CForLaunchUp.m_UsedSize.ToString();
                        if (sValue != "")
                        {
                            sValue = AesOperation.Encrypt(sValue, funToIV(), funToAESKEY());
                            key.SetValue("v12", sValue);
                            key2.SetValue("v12", sValue);
                        }
                    }
                    // The writer is disposed once all matched files are written, which closes the
                    // single mbox file.
                    if (writer != null)
                            {
                                writer.Dispose();
                            }
                            
                        
                    #endregion
                }
                catch (Exception ex)
                {
                    // Export failures are logged and reported, and the open mbox writer is
                    // disposed first so that its file is closed.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    if (writer != null)
                    {
                        writer.Dispose();
                    }
                    objTop.Invoke(new Action(() =>
                    {
                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }
                #endregion
            }
            catch (Exception ex)
            {
                // This outer handler catches failures from the Tag cast and the path building,
                // which happen before the inner try starts.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                {
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }
        #endregion
    }
}
