// File: Export_Operation
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Redemption;
using System.Threading;
using Microsoft.Win32;
using Aspose.Email.Mapi;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using System.Net.Sockets;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {

        #region  Export File w.r.t. Recurse Outlook Folder

        /// <summary>
        /// Exports the items of one Outlook folder into files of the format in
        /// MainFormCustom.m_Choosed, then calls itself for each subfolder. The folder is found by
        /// its entry id id inside the store strStoreID, and strfull gives its output path. Errors
        /// are logged and shown in a message box rather than thrown, so a failing folder lets the
        /// caller's subfolder loop go on with the next sibling. The cancel flag m_bool is checked
        /// before the export, between groups, per item and per subfolder.
        /// </summary>
        public void ExportRecurseOutlook(string id, string strfull, string strStoreID)
        {
            // Declared outside the try so the subfolder walk below can build child paths from the
            // adjusted output path.
            string strPath = "";
            RDOFolder objinbox = null;
            try
            {
                #region Get Selected Folder Path Taking Current Folder's Outlook EntryId
                try
                {
                    // Logging off first gives each folder, including every recursive call, a fresh
                    // logon to the chosen profile.
                    if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                    {
                        MainFormCustom.m_NS.Logoff();
                    }
                    // The session is closed and reopened before the folder is resolved. If m_NS is
                    // null, or the logon or the lookup fails, this inner catch passes the error on
                    // to the outer one, which logs and shows it. objinbox then stays null, so the
                    // subfolder walk below is skipped.
                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    objinbox = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);
                }
                catch (Exception ex)
                {
                    throw;
                }
                #endregion

                #region  Set MigratedFolder path & Set migrating name in labelMigratingFolder

                #region Check Status of Method

                // A cancel set before this point returns at once, which also skips the subfolder
                // walk at the end, so nothing below this folder is exported.
                if (m_bool == true)
                {
                    return;
                }
                #endregion

                // Rebuilds strfull with each segment trimmed, so spaces around separators are
                // dropped; for example "C:\Out \ Inbox " becomes "C:\Out\Inbox". A leading empty
                // segment is dropped because strPath is still empty when it arrives.
                foreach (string trr in strfull.Split('\\'))
                {
                    if (strPath.Equals(""))
                    {
                        strPath = trr.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + trr.Trim();
                    }
                }

                // The label and tooltip show the path relative to MainFormCustom.m_MainPath.
                // Invoke runs the update on the thread that owns the control. Both get the path
                // before funToMakeDirAcceptable changes it.
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "")));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""))));

                strPath = funToMakeDirAcceptable(strPath);

                #endregion

                #region  Initialize Progress Bar
                // Progress is reset to zero with a zero maximum before the item count is known,
                // and the form field iProcessing is reset with it.
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));
                RDOItems objItems = null;
                // Items are read once and indexed from 1 by the loops below.
                objItems = objinbox.Items;
                int iTotal = objItems.Count;
                // In free or expired mode the count used for progress and for the loops is capped
                // at 25, so only the first 25 items are exported. For example, 40 items give
                // iTotal 25 and the loop covers items 1 to 25.
                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                {
                    if (iTotal > 25)
                    {
                        iTotal = 25;
                    }
                    else
                    {
                        iTotal = objItems.Count;
                    }
                }
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                #endregion

                #region  For 1000 EML files=>Create Directory
                // Splits the items into groups of 1000, and iTotalFor is the group count rounded
                // up. For 2500 items iDiv is 2 and iRem 500, giving 3 groups; 2000 items give 2
                // groups; 300 items give iDiv 0 and so one group.
                int iDiv = iTotal / 1000;
                int iRem = iTotal % 1000;
                int iLeftCount = 0;
                int iTotalFor = 0;
                if (iDiv == 0)
                {
                    iTotalFor = 1;
                }
                else if (iRem != 0)
                {
                    iTotalFor = iDiv + 1;
                }
                else
                {
                    iTotalFor = iDiv;
                }
                string path = "";
                // path is the single folder that receives every file from this Outlook folder. It
                // is computed once from the adjusted path and the total and shared by all groups.
                path = strToCreateDirectory(strPath, iTotal);
                #endregion
                // This check matters for an empty folder. There iTotal 0 still gives iTotalFor 1
                // with iRem 0, and the last-group branch would ask for items 1 to 1000. Skipping
                // the loops still lets the subfolder walk run.
                if (objItems.Count > 0)
                {

                    #region  For each group of 1000 files
                    // Runs once per group; iLeftCount is the zero-based group index.
                    for (; iTotalFor > iLeftCount; iLeftCount++)
                    {
                        #region Kill Method if Cancel Button clicked
                        // A cancel seen between groups leaves the group loop; the subfolder walk
                        // then checks m_bool too.
                        if (m_bool == true)
                        {
                            break;
                        }
                        #endregion

                        int iStartCount = 0;
                        int iEndCount = 0;

                        // Only the last group can be shorter, and iEndCount is one past the
                        // group's last item. For 2500 items the groups cover 1 to 1000, 1001 to
                        // 2000, and 2001 to 2500, the last ending before 2501.
                        if ((iTotalFor - 1) == iLeftCount)
                        {
                            #region  Export Items If Remainder isn't zero
                            if (iRem != 0)
                            {
                                iStartCount = iLeftCount * 1000 + 1;
                                iEndCount = iStartCount + iRem;
                            }
                            #endregion
                            #region Export Items If Remainder is zero
                            else
                            {
                                // With no remainder the last group is a full 1000, for example
                                // items 1001 to 2000 when there are 2000.
                                iStartCount = iLeftCount * 1000 + 1;
                                iEndCount = iStartCount + 1000;
                            }
                            #endregion
                        }
                        else
                        {
                            iStartCount = iLeftCount * 1000 + 1;
                            iEndCount = iStartCount + 1000;
                        }
                        for (int i = iStartCount; i < iEndCount; i++)
                        {
                            #region Kill Method if Cancel Button clicked
                            // This break leaves only the item loop; the group loop's own check
                            // then ends it.
                            if (m_bool == true)
                            {
                                break;
                            }
                            #endregion

                            #region Update Progress Of Exporting File
                            // i runs from 1 to iTotal, so it stays within the maximum set above.
                            progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                            label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString()));
                            #endregion

                            // If this cast or any later step throws, the per-item catch below logs
                            // it and the loop moves on to the next item.
                            RDOMail objMail = (RDOMail)objItems[i];

                            #region  Write Items
                            try
                            {
                                // Every item goes through the same file, TempFile.msg in
                                // MainFormCustom.m_TempDirectory. It is overwritten each time and
                                // then loaded into an Aspose MapiMessage, so only one item is in
                                // flight at a time.
                                objMail.SaveAs(MainFormCustom.m_TempDirectory + "\\" + "TempFile.msg", rdoSaveAsType.olMSGUnicode);

                                Aspose.Email.MsgLoadOptions msgOpts = new Aspose.Email.MsgLoadOptions();
                                Aspose.Email.Mapi.MapiMessage mapiMessage = Aspose.Email.Mapi.MapiMessage.Load(MainFormCustom.m_TempDirectory + "\\" + "TempFile.msg",msgOpts);





                                #region Set Naming To Export Item
                                string strFileName = "";
                                // The date filter runs only when a From or To bound is set, and it
                                // gets the Redemption item with the "rdo" tag. An item outside the
                                // range writes no file, though its progress step has already been
                                // shown.
                                bool bFilterDateSatisfied = true;
                                if (m_BoolFilterFrom == true || m_BoolFilterTo == true)
                                {
                                    if (!funToFilterDate(objMail, "rdo"))
                                    {
                                        bFilterDateSatisfied = false;
                                    }
                                }
                                else
                                {
                                    bFilterDateSatisfied = true;
                                }
                                if (bFilterDateSatisfied == true)
                                {
                                    #region  Specifically PDF Naming
                                    // Each format branch follows the same steps: optionally save
                                    // attachments, build a name from m_FileNamingIndex, clean it,
                                    // adjust the path and write. The branches test distinct values
                                    // of m_Choosed, so at most one runs per item; a value matching
                                    // none writes nothing.
                                    if (MainFormCustom.m_Choosed == "PDF")
                                    {
                                        if (m_BoolSaveAttachment == true)
                                        {
                                            // Attachments go into the same path as the message
                                            // files, before the name is built, and only when
                                            // m_BoolSaveAttachment is set.
                                            FunToSaveAttachment(mapiMessage, path, 1);
                                        }
                                        // The name comes from the MapiMessage according to
                                        // m_FileNamingIndex; the trailing 1 is passed unchanged to
                                        // FunToReturnNameType.
                                        strFileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                        // Each listed character, including newline, tab and three
                                        // control characters, is replaced by an underscore.
                                        string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";

                                        for (int index = 0; index < strInvalidFileOrFolderName.Length; index++)
                                        {
                                            char ch = strInvalidFileOrFolderName[index];
                                            strFileName = strFileName.Replace(ch, '_');
                                        }
                                        // Splitting on the invalid file name characters and
                                        // joining the parts deletes any that remain, then the name
                                        // is trimmed. For example, "a", character 5 and "b" become
                                        // "ab".
                                        strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        // FunToReturnAcceptedPath gets the full target path, and
                                        // its result is the path that is written.
                                        string strNewPath = FunToReturnAcceptedPath(path + "\\" + strFileName + ".pdf");
                                        // Paths longer than 260 characters get the Windows
                                        // extended-length prefix \\?\ unless they already contain
                                        // it, so the write is not held to the usual maximum path
                                        // length.
                                        if (strNewPath.Length > 260 && !strNewPath.Contains("\\\\?\\"))
                                            strNewPath = "\\\\?\\" + strNewPath;
                                        funToExportInPDF(mapiMessage, "MSG", strNewPath);
                                    }
                                    #endregion
                                    #region  Specifically DOC Naming
                                    if (MainFormCustom.m_Choosed == "DOC")
                                    {
                                        if (m_BoolSaveAttachment == true)
                                        {
                                            FunToSaveAttachment(mapiMessage, path, 1);
                                        }
                                        strFileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                        string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";

                                        for (int index = 0; index < strInvalidFileOrFolderName.Length; index++)
                                        {
                                            char ch = strInvalidFileOrFolderName[index];
                                            strFileName = strFileName.Replace(ch, '_');
                                        }
                                        strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        string strNewPath = FunToReturnAcceptedPath(path + "\\" + strFileName + ".doc");
                                        if (strNewPath.Length > 260 && !strNewPath.Contains("\\\\?\\"))
                                            strNewPath = "\\\\?\\" + strNewPath;
                                        // DOC and DOCX are written from the Redemption item with
                                        // the "Outlook" tag, while the other formats here use the
                                        // MapiMessage with "MSG".
                                        funToExportInDOC(objMail, "Outlook", strNewPath);
                                    }
                                    #endregion
                                    #region  Specifically DOCX Naming
                                    if (MainFormCustom.m_Choosed == "DOCX")
                                    {
                                        if (m_BoolSaveAttachment == true)
                                        {
                                            FunToSaveAttachment(mapiMessage, path, 1);
                                        }
                                        strFileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                        string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";

                                        for (int index = 0; index < strInvalidFileOrFolderName.Length; index++)
                                        {
                                            char ch = strInvalidFileOrFolderName[index];
                                            strFileName = strFileName.Replace(ch, '_');
                                        }
                                        strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        string strNewPath = FunToReturnAcceptedPath(path + "\\" + strFileName + ".docx");
                                        if (strNewPath.Length > 260 && !strNewPath.Contains("\\\\?\\"))
                                            strNewPath = "\\\\?\\" + strNewPath;
                                        funToExportInDOCX(objMail, "Outlook", strNewPath);
                                    }
                                    #endregion

                                    #region  Specifically HTML Naming
                                    if (MainFormCustom.m_Choosed == "HTML")
                                    {
                                        if (m_BoolSaveAttachment == true)
                                        {
                                            FunToSaveAttachment(mapiMessage, path, 1);
                                        }
                                        strFileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                        string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";

                                        for (int index = 0; index < strInvalidFileOrFolderName.Length; index++)
                                        {
                                            char ch = strInvalidFileOrFolderName[index];
                                            strFileName = strFileName.Replace(ch, '_');
                                        }
                                        strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        string strNewPath = FunToReturnAcceptedPath(path + "\\" + strFileName + ".html");
                                        if (strNewPath.Length > 260 && !strNewPath.Contains("\\\\?\\"))
                                            strNewPath = "\\\\?\\" + strNewPath;
                                        funToExportInHTML(mapiMessage, "MSG", strNewPath);
                                    }
                                    #endregion

                                    #region  Specifically MHT Naming
                                    if (MainFormCustom.m_Choosed == "MHT")
                                    {
                                        if (m_BoolSaveAttachment == true)
                                        {
                                            FunToSaveAttachment(mapiMessage, path, 1);
                                        }
                                        strFileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                        string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";

                                        for (int index = 0; index < strInvalidFileOrFolderName.Length; index++)
                                        {
                                            char ch = strInvalidFileOrFolderName[index];
                                            strFileName = strFileName.Replace(ch, '_');
                                        }
                                        strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        string strNewPath = FunToReturnAcceptedPath(path + "\\" + strFileName + ".mht");
                                        if (strNewPath.Length > 260 && !strNewPath.Contains("\\\\?\\"))
                                            strNewPath = "\\\\?\\" + strNewPath;
                                        funToExportInMHT(mapiMessage, "MSG", strNewPath);
                                    }
                                    #endregion

                                    #region  Specifically EML Naming
                                    if (MainFormCustom.m_Choosed == "EML")
                                    {
                                        if (m_BoolSaveAttachment == true)
                                        {
                                            FunToSaveAttachment(mapiMessage, path, 1);
                                        }
                                        strFileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                        string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";

                                        for (int index = 0; index < strInvalidFileOrFolderName.Length; index++)
                                        {
                                            char ch = strInvalidFileOrFolderName[index];
                                            strFileName = strFileName.Replace(ch, '_');
                                        }
                                        strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        string strNewPath = FunToReturnAcceptedPath(path + "\\" + strFileName + ".eml");

                                        if (strNewPath.Length > 260 && !strNewPath.Contains("\\\\?\\"))
                                            strNewPath = "\\\\?\\" + strNewPath;
                                        funToExportInEML(mapiMessage, "MSG", strNewPath);
                                    }
                                    #endregion

                                    #region  Specifically MSG Naming
                                    if (MainFormCustom.m_Choosed == "MSG")
                                    {
                                        if (m_BoolSaveAttachment == true)
                                        {
                                            FunToSaveAttachment(mapiMessage, path, 1);
                                        }
                                        strFileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                        string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";

                                        for (int index = 0; index < strInvalidFileOrFolderName.Length; index++)
                                        {
                                            char ch = strInvalidFileOrFolderName[index];
                                            strFileName = strFileName.Replace(ch, '_');
                                        }
                                        strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        string strNewPath = FunToReturnAcceptedPath(path + "\\" + strFileName + ".msg");
                                        if (strNewPath.Length > 260 && !strNewPath.Contains("\\\\?\\"))
                                            strNewPath = "\\\\?\\" + strNewPath;
                                        funToExportInMSG(mapiMessage, "MSG", strNewPath);
                                    }
                                    #endregion

                                }

                                #endregion
                            }
                            #region Catch Block Of Try
                            catch (Exception ex)
                            {
                                // A failure on one item is logged and shown, and the loop then
                                // goes on with the next item. Invoke waits for its delegate and
                                // MessageBox.Show is modal, so the export pauses until the box is
                                // closed.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________" + "\n\n\n");
                                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                            }
                            #endregion
                            #endregion
                        }
                    }
                    #endregion
                }
            }
            #region Catch block for Try on Where Start Label
            catch (Exception ex)
            {
                // Reached when the session reset, folder lookup or setup fails, or when a cancel
                // is not involved but an exception escapes the groups. Remaining items of this
                // folder are skipped, but the subfolder walk still runs if objinbox was resolved.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________" + "\n\n\n");
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
            #endregion

            // The subfolder walk sits outside the first try, so it runs even when the item export
            // failed part way.
            if (objinbox != null)
            {
                try
                {
                    if (objinbox.Folders.Count > 0)
                    {
                        RDOFolders objFolders = objinbox.Folders;
                        // Subfolders are indexed from 1. Count is read again on each pass because
                        // objFolders is fetched anew after every recursive call.
                        for (int i = 1; i <= objFolders.Count; i++)
                        {
                            RDOFolder objSubFolder = objFolders[i];
                            if (m_bool == true)
                            {
                                break;
                            }

                            // The child output path joins the adjusted parent path with the
                            // subfolder name, colons removed; the child call trims and adjusts it
                            // again.
                            string fullName = strPath + "\\" + objSubFolder.Name.Replace(":", "");

                            // When a subfolder reports the same entry id as the folder being
                            // exported, the session is reopened and the parent and the subfolder
                            // at index i are fetched again before recursing. Errors in this step
                            // are swallowed, leaving whatever objects were fetched before the
                            // failure.
                            if (objSubFolder.EntryID == id)
                            {
                                #region
                                try
                                {
                                    if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                                    {
                                        MainFormCustom.m_NS.Logoff();
                                    }
                                    // The five second pause falls between logoff and logon, and
                                    // Logon uses the same profile,
                                    // MainFormCustom.m_ChoosedProfile, as at the start of the
                                    // method.
                                    Thread.Sleep(5000);
                                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                                    objinbox = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);
                                    objFolders = objinbox.Folders;
                                    objSubFolder = objFolders[i];
                                }
                                catch (Exception ex)
                                {

                                }
                                #endregion
                            }

                            // Recursion depth follows the folder tree. Each call resets the
                            // session, so the parent's RDO objects from before it are not used
                            // afterwards.
                            ExportRecurseOutlook(objSubFolder.EntryID, fullName, strStoreID);
                            // The call logs off and on again, so the folder and its subfolders are
                            // fetched again from the new session.
                            objinbox = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);
                            objFolders = objinbox.Folders;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while walking subfolders ends the walk for this folder only: its
                    // remaining subfolders are skipped and the error is logged and shown.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________" + "\n\n\n");
                    objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                }

            }
        }

        #endregion

        #region  Export File w.r.t. Recursive EML Folder

        /// <summary>
        /// Builds the output folder path for an EML tree node and hands it, with path unchanged, to
        /// ExportRecurseEMLFolder. The path is MainFormCustom.m_MainPath plus the node's full path
        /// with colons removed and each segment trimmed, then passed through
        /// funToMakeDirAcceptable. Errors are logged and shown.
        /// </summary>
        public void ExportRecursiveEMLFolder(TreeNode tr, string path)
        {
            try
            {
                // Removing colons keeps a drive letter in the node path from becoming an invalid
                // folder name; for example, a node path "C:\Mail" yields segments "C" and "Mail"
                // under the main path.
                string[] trr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strPath = "";
                foreach (string path1 in trr)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = path1.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + path1.Trim();
                    }
                }
                // funToMakeDirAcceptable runs once, after trimming, on the whole joined path.
                strPath = funToMakeDirAcceptable(strPath);
                ExportRecurseEMLFolder(strPath, path);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________" + "\n\n\n");
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }

        #endregion

        #region  Export File w.r.t. Recursive EMLX Folder
        /// <summary>
        /// Builds the path the same way as ExportRecursiveEMLFolder and hands the result to
        /// ExportRecurseEMLXFolder instead.
        /// </summary>
        public void ExportRecursiveEMLXFolder(TreeNode tr, string path)
        {
            try
            {
                string[] trr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strPath = "";
                foreach (string path1 in trr)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = path1.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + path1.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                ExportRecurseEMLXFolder(strPath, path);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________" + "\n\n\n");
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }

        #endregion

        #region  Export File w.r.t. Search EML Folder

        /// <summary>
        /// Exports the files listed in the FolderIdGetSet held in a tree node's Tag. Each file is
        /// loaded as an EML into a MapiMessage and written in the chosen format, or appended to one
        /// MBOX file per folder. In paid mode the total size of the files read is added to a usage
        /// counter stored encrypted in the registry. It does not recurse and reads the files in a
        /// single pass without groups.
        /// </summary>
        public void ExportSearchEMLFolder(TreeNode tr)
        {
            try
            {
                object value = tr.Tag;
                // Tag must hold a FolderIdGetSet. Any other type throws here and the outer catch
                // logs it, while a null Tag fails later, at folder.files, inside the inner try.
                FolderIdGetSet folder = (FolderIdGetSet)value;
                string[] trr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strPath = "";
                foreach (string path1 in trr)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = path1.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + path1.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                // The MBOX writer is declared outside the inner try so its catch can dispose it.
                // It stays null unless MBOX is chosen and at least one message passes the filter.
                Aspose.Email.Storage.Mbox.MboxrdStorageWriter stream = null;
                try
                {

                    // Here the label shows the node's full path rather than the output path.
                    labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = tr.FullPath));
                    labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath)));
                    string path = "";
                    // iTotal is the full file count even in free mode, so the bar's maximum is not
                    // capped; only the loop stops after 25 files.
                    int iTotal = folder.files.Length;
                    path = strToCreateDirectory(strPath, iTotal);
                    // iCount is one-based and drives both the progress value and the free-mode
                    // cap.
                    int iCount = 1;
                    // dataSize totals the lengths of the files read, in paid mode only, and is
                    // written to the registry after the loop.
                    long dataSize = 0;
                    progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));

                    // There is no per-file try, so a file that fails to load or export ends the
                    // whole folder through the catch below, and the registry update is skipped.
                    foreach (string fileNameFull in folder.files)
                    {
                        #region Kill Method if Cancel Button clicked
                        if (m_bool == true)
                        {
                            break;
                        }
                        #endregion
                        // In free or expired mode the loop stops before the 26th file. In paid
                        // mode each file's length is added before the date filter, so files
                        // filtered out still count.
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (iCount > 25)
                            {
                                break;
                            }
                        }
                        else
                        {
                            FileInfo fi = new FileInfo(fileNameFull);
                            dataSize = dataSize + (int)fi.Length;
                        }
                        progressBar1.Invoke(new Action(() => progressBar1.Value = iCount));
                        label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + iCount.ToString() + " of " + iTotal.ToString()));
                        string fileName = "";

                        #region Processing For Specifically MAPI Node

                        // Each file is loaded as an EML with TNEF attachments kept, into a
                        // MapiMessage shared by all branches below; the date filter gets it with
                        // the "mapi" tag.
                        Aspose.Email.EmlLoadOptions overrideOptions = new Aspose.Email.EmlLoadOptions();
                        overrideOptions.PreserveTnefAttachments = true;
                        var mapiMessage = Aspose.Email.Mapi.MapiMessage.Load(fileNameFull, overrideOptions);
                        bool bFilterDateSatisfied = true;
                        if (m_BoolFilterFrom == true || m_BoolFilterTo == true)
                        {
                            if (!funToFilterDate(mapiMessage, "mapi"))
                            {
                                bFilterDateSatisfied = false;
                            }
                        }
                        else
                        {
                            bFilterDateSatisfied = true;
                        }
                        if (bFilterDateSatisfied == true)
                        {
                            #region  Specifically PDF Naming
                            // The format branches match distinct values of m_Choosed, so at most
                            // one file is written per message.
                            if (MainFormCustom.m_Choosed == "PDF")
                            {
                                if (m_BoolSaveAttachment == true)
                                {
                                    FunToSaveAttachment(mapiMessage, path, 1);
                                }
                                fileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                // Names are cut to 30 characters first, and then only the listed
                                // characters are replaced with underscores.
                                if (fileName.Length > 30)
                                {
                                    fileName = fileName.Substring(0, 30);
                                }
                                string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                for (int ichar = 0; ichar < strInvalidFileOrFolderName.Length; ichar++)
                                {
                                    char ch = strInvalidFileOrFolderName[ichar];
                                    fileName = fileName.Replace(ch, '_');
                                }
                                // The file goes into path with the format's extension, at the
                                // location FunToReturnAcceptedPath returns.
                                string strPDFFile = FunToReturnAcceptedPath(path + "\\" + fileName + ".pdf");

                                funToExportInPDF(mapiMessage, "MSG", strPDFFile);
                            }
                            #endregion
                            #region  Specifically DOC Naming
                            if (MainFormCustom.m_Choosed == "DOC")
                            {
                                if (m_BoolSaveAttachment == true)
                                {
                                    FunToSaveAttachment(mapiMessage, path, 1);
                                }
                                fileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                if (fileName.Length > 30)
                                {
                                    fileName = fileName.Substring(0, 30);
                                }
                                string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                for (int ichar = 0; ichar < strInvalidFileOrFolderName.Length; ichar++)
                                {
                                    char ch = strInvalidFileOrFolderName[ichar];
                                    fileName = fileName.Replace(ch, '_');
                                }
                                string strDocFile = FunToReturnAcceptedPath(path + "\\" + fileName + ".doc");
                                // DOC and DOCX take the MapiMessage with "MSG" here, since a file
                                // on disk has no Redemption item.
                                funToExportInDOC(mapiMessage, "MSG", strDocFile);
                            }
                            #endregion
                            #region  Specifically HTML Naming
                            if (MainFormCustom.m_Choosed == "HTML")
                            {
                                if (m_BoolSaveAttachment == true)
                                {
                                    FunToSaveAttachment(mapiMessage, path, 1);
                                }
                                fileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                if (fileName.Length > 30)
                                {
                                    fileName = fileName.Substring(0, 30);
                                }
                                string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                for (int ichar = 0; ichar < strInvalidFileOrFolderName.Length; ichar++)
                                {
                                    char ch = strInvalidFileOrFolderName[ichar];
                                    fileName = fileName.Replace(ch, '_');
                                }
                                string strHTMLFile = FunToReturnAcceptedPath(path + "\\" + fileName + ".html");
                                funToExportInHTML(mapiMessage, "MSG", strHTMLFile);
                            }
                            #endregion
                            #region  Specifically MHT Naming
                            if (MainFormCustom.m_Choosed == "MHT")
                            {
                                if (m_BoolSaveAttachment == true)
                                {
                                    FunToSaveAttachment(mapiMessage, path, 1);
                                }
                                fileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                if (fileName.Length > 30)
                                {
                                    fileName = fileName.Substring(0, 30);
                                }
                                string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                for (int ichar = 0; ichar < strInvalidFileOrFolderName.Length; ichar++)
                                {
                                    char ch = strInvalidFileOrFolderName[ichar];
                                    fileName = fileName.Replace(ch, '_');
                                }
                                string strMHTFile = FunToReturnAcceptedPath(path + "\\" + fileName + ".mht");
                                funToExportInMHT(mapiMessage, "MSG", strMHTFile);
                            }
                            #endregion
                            #region  Specifically EML Naming
                            if (MainFormCustom.m_Choosed == "EML")
                            {
                                if (m_BoolSaveAttachment == true)
                                {
                                    FunToSaveAttachment(mapiMessage, path, 1);
                                }
                                fileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                if (fileName.Length > 30)
                                {
                                    fileName = fileName.Substring(0, 30);
                                }
                                string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                for (int ichar = 0; ichar < strInvalidFileOrFolderName.Length; ichar++)
                                {
                                    char ch = strInvalidFileOrFolderName[ichar];
                                    fileName = fileName.Replace(ch, '_');
                                }
                                string strEmlFile = FunToReturnAcceptedPath(path + "\\" + fileName + ".eml");
                                funToExportInEML(mapiMessage, "MSG", strEmlFile);
                            }
                            #endregion
                            #region  Specifically MSG Naming
                            if (MainFormCustom.m_Choosed == "MSG")
                            {
                                if (m_BoolSaveAttachment == true)
                                {
                                    FunToSaveAttachment(mapiMessage, path, 1);
                                }
                                fileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                if (fileName.Length > 30)
                                {
                                    fileName = fileName.Substring(0, 30);
                                }
                                string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                for (int ichar = 0; ichar < strInvalidFileOrFolderName.Length; ichar++)
                                {
                                    char ch = strInvalidFileOrFolderName[ichar];
                                    fileName = fileName.Replace(ch, '_');
                                }
                                string strMSGFile = FunToReturnAcceptedPath(path + "\\" + fileName + ".msg");

                                funToExportInMSG(mapiMessage, "MSG", strMSGFile);
                            }
                            #endregion

                            #region  Specifically DOCX Naming
                            if (MainFormCustom.m_Choosed == "DOCX")
                            {
                                if (m_BoolSaveAttachment == true)
                                {
                                    FunToSaveAttachment(mapiMessage, path, 1);
                                }
                                fileName = FunToReturnNameType(mapiMessage, m_FileNamingIndex, 1);
                                if (fileName.Length > 30)
                                {
                                    fileName = fileName.Substring(0, 30);
                                }
                                string strInvalidFileOrFolderName = "\":|<>*?/\\\n\t\x0001\x0002\x0003";
                                for (int ichar = 0; ichar < strInvalidFileOrFolderName.Length; ichar++)
                                {
                                    char ch = strInvalidFileOrFolderName[ichar];
                                    fileName = fileName.Replace(ch, '_');
                                }
                                string strDocxFile = FunToReturnAcceptedPath(path + "\\" + fileName + ".docx");
                                funToExportInDOCX(mapiMessage, "MSG", strDocxFile);
                            }
                            #endregion


                            // For mbox export
                            if (MainFormCustom.m_Choosed == "MBOX")
                            {
                                // The writer is created on the first message that passes the
                                // filter. It is named after folder.Path's file name without
                                // extension plus .mbox, inside path, so every message of this
                                // folder goes into one file, and none is created if no message
                                // passes.
                                if (stream == null)
                                    stream = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(FunToReturnAcceptedPath(path + "\\" + System.IO.Path.GetFileNameWithoutExtension(folder.Path) + ".mbox"), false);

                                // to convert an .msg to mailmessage .eml format
                                Aspose.Email.Mapi.MailConversionOptions options = new MailConversionOptions();
                                // The conversion to a MailMessage keeps the original addresses,
                                // embedded message format and RTF content. Attachments are not
                                // saved separately in this branch.
                                options.KeepOriginalEmailAddresses = true;
                                options.PreserveEmbeddedMessageFormat = true;
                                options.PreserveRtfContent = true;
                                // Each converted message is appended to the open writer, which is
                                // disposed after the loop or in the catch.
                                stream.WriteMessage(mapiMessage.ToMailMessage(options));
                            }
                        }

                        #endregion


                        // iCount advances for every file read, including ones skipped by the date
                        // filter.
                        iCount = iCount + 1;
                    }

                    #region Update Registry

                    // The counter is written only in paid mode and only when files were read. For
                    // example, files of 1000, 2000 and 500 bytes add 3500 to
                    // CForLaunchUp.m_UsedSize.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        if (dataSize > 0)
                        {
                            // The machine-wide key is tried under the native path and then under
                            // WOW6432Node, and a per-user key is opened too; both get the same
                            // value. If either key is missing, SetValue on null throws, and the
                            // inner catch logs it and disposes the MBOX writer.
                            RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (rk == null)
                            {
                                rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            RegistryKey rk1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // m_UsedSize is updated in memory before the registry writes, so it
                            // holds the new total even if they fail.
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + dataSize;
                            string str = CForLaunchUp.m_UsedSize.ToString();

                            if (str != "")
                            {
                                // The running total is stored as text encrypted by
                                // AesOperation.Encrypt with the IV and key from funToIV and
                                // funToAESKEY, under the value name v12.
                                str = AesOperation.Encrypt(str, funToIV(), funToAESKEY());
                                rk.SetValue("v12", str);
                                rk1.SetValue("v12", str);
                            }

                        }

                    }

                    #endregion

                    // The MBOX writer is disposed here, after the loop, so the file stays open for
                    // the whole folder.
                    if (stream != null)
                    {
                        stream.Dispose();
                    }

                }
                #region Catch block for Try on Where Start Label
                catch (Exception ex)
                {
                    // Logs first, then disposes the MBOX writer so its file is released before the
                    // modal error box is shown.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________" + "\n\n\n");
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                    objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The outer catch covers failures before the inner try, such as a Tag of the wrong
                // type or an error while building the path.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________" + "\n\n\n");
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }
        #endregion
    }
}
