using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Olm;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        #region Shared steps
        /// <summary>
        /// The output folder that mirrors the tree node: m_MainPath plus the node's path without
        /// ':', each segment trimmed, then made acceptable, as the attachment exporters build it.
        /// </summary>
        private string funToMirrorPath(TreeNode tr)
        {
            string[] strSegments = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
            string strPath = "";
            foreach (string strSegment in strSegments)
            {
                if (strSegment == "")
                    strPath = strPath == "" ? @"\" : strPath;
                else if (strPath == "")
                    strPath = strSegment.Trim();
                else
                    strPath = strPath + "\\" + strSegment.Trim();
            }
            return funToMakeDirAcceptable(strPath);
        }

        // The last segment of a folder path; Mono returns the entries of "\a\b" as "\a\b/c".
        private static string funToLastSegment(string strPath)
        {
            string[] strParts = strPath.Split('\\', '/');
            return strParts[strParts.Length - 1];
        }

        private void funToShowFolder(string strText)
        {
            labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = strText; }));
            labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, strText); }));
        }

        private void funToShowItem(int i, int iTotal)
        {
            progressBar1.Invoke(new Action(() => { progressBar1.Value = Math.Min(i, progressBar1.Maximum); }));
            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));
        }

        private void funToReportError(Exception ex)
        {
            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
        }

        /// <summary>
        /// Saves one attachment into strDir when the extension filter lets it through: with the
        /// filter on, include mode keeps only names whose extension (any case) is in m_ExtFilter
        /// and exclude mode keeps all others. Names without a file name are skipped. type is
        /// passed on to FunToSaveAttachmentUnique.
        /// </summary>
        private void funToSaveFilteredAttachment(string strDir, string strName, string type, dynamic attachment)
        {
            if (string.IsNullOrEmpty(strName))
                return;
            if (ExtractAttachments.m_BoolFilter)
            {
                bool matched = false;
                foreach (string ext in ExtractAttachments.m_ExtFilter)
                {
                    if (GetExtension(strName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                        matched = true;
                }
                if (ExtractAttachments.m_BoolInclude ? !matched : matched)
                    return;
            }
            try
            {
                string fileName = strName;
                foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                {
                    if (fileName.Contains(invalidFileNameChar))
                        fileName = fileName.Replace(invalidFileNameChar, '_');
                }
                FunToSaveAttachmentUnique(strDir + "\\" + fileName, type, attachment);
            }
            catch (Exception ex)
            {
                funToReportError(ex);
            }
        }

        /// <summary>
        /// Adds the addresses of one item, chosen by the m_Bool* switches. The message class picks
        /// what is read, as in the OLM branch of ExtractEmails: contacts and distribution lists
        /// give "Contact", tasks "Task", appointments "Calendar", journal entries "Journal" (their
        /// contacts, the recipients typed as To); any other class is read as mail: the
        /// recipient table and the display and address properties give "To", "CC", "BCC" and
        /// "From".
        /// </summary>
        private void funToAddAddresses(MapiMessage msg)
        {
            string strClass = msg.MessageClass ?? "";
            try
            {
                if (strClass.Equals("IPM.Contact"))
                {
                    if (m_BoolContact)
                    {
                        MapiContact contact = (MapiContact)msg.ToMapiMessageItem();
                        add_address_to_list(contact.ElectronicAddresses.Email1?.EmailAddress, "Contact");
                        add_address_to_list(contact.ElectronicAddresses.Email2?.EmailAddress, "Contact");
                        add_address_to_list(contact.ElectronicAddresses.Email3?.EmailAddress, "Contact");
                    }
                }
                else if (strClass.Equals("IPM.DistList"))
                {
                    if (m_BoolContact)
                    {
                        foreach (MapiDistributionListMember member in ((MapiDistributionList)msg.ToMapiMessageItem()).Members)
                            add_address_to_list(member.EmailAddress, "Contact");
                    }
                }
                else if (strClass.Equals("IPM.Task"))
                {
                    if (m_BoolTask)
                    {
                        MapiTask task = (MapiTask)msg.ToMapiMessageItem();
                        foreach (MapiRecipient objRec in task.Users.Attendees.Concat(task.Recipients))
                            add_address_to_list(objRec.EmailAddress, "Task");
                    }
                }
                else if (strClass.Equals("IPM.Appointment"))
                {
                    if (m_BoolCalendar)
                    {
                        MapiCalendar calendar = (MapiCalendar)msg.ToMapiMessageItem();
                        if (calendar.Organizer != null)
                            add_address_to_list(calendar.Organizer.EmailAddress, "Calendar");
                        foreach (MapiRecipient objRec in calendar.Recipients.Concat(calendar.Attendees.AppointmentRecipients))
                            add_address_to_list(objRec.EmailAddress, "Calendar");
                    }
                }
                else if (strClass.Equals("IPM.Activity"))
                {
                    if (m_BoolJournal)
                    {
                        foreach (MapiRecipient objRec in ((MapiJournal)msg.ToMapiMessageItem()).Recipients)
                        {
                            if (objRec.RecipientType.Equals(MapiRecipientType.MAPI_TO))
                                add_address_to_list(objRec.EmailAddress, "Journal");
                        }
                    }
                }
                else
                {
                    if (m_BoolBCC)
                        funToAddMailAddresses(msg, MapiRecipientType.MAPI_BCC, "BCC", MapiPropertyTag.PR_DISPLAY_BCC_W);
                    if (m_BoolCC)
                        funToAddMailAddresses(msg, MapiRecipientType.MAPI_CC, "CC", MapiPropertyTag.PR_DISPLAY_CC_W);
                    if (m_BoolTo)
                        funToAddMailAddresses(msg, MapiRecipientType.MAPI_TO, "To", MapiPropertyTag.PR_DISPLAY_TO_W,
                            MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W, MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W);
                    if (m_BoolFrom)
                        funToAddMailAddresses(msg, null, "From", MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W,
                            MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W, MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W);
                }
            }
            catch (Exception excp)
            {
                // A damaged item part is only logged, as in the inline branches.
                WriteLog(DateTime.Now.ToString() + "___" + excp.Message + "\n" + excp.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        // The recipients of one type (none for null), then the text of the given properties, with
        // NUL characters removed as the inline branches read them.
        private void funToAddMailAddresses(MapiMessage msg, MapiRecipientType? recipientType, string strCategory, params long[] tags)
        {
            if (recipientType != null)
            {
                foreach (MapiRecipient objRec in msg.Recipients)
                {
                    if (objRec.RecipientType.Equals(recipientType.Value) && objRec.EmailAddress != null)
                        add_address_to_list(objRec.EmailAddress, strCategory);
                }
            }
            foreach (long tag in tags)
            {
                MapiProperty property = msg.Properties[tag];
                if (property != null && property.Data != null)
                    add_address_to_list(System.Text.Encoding.Unicode.GetString(property.Data, 0, property.Data.Length).Replace("\0", ""), strCategory);
            }
        }

        /// <summary>
        /// Ends one folder of an address run: with one file per folder its addresses are saved in
        /// its own output folder; otherwise they stay in the lists for the file of the run.
        /// </summary>
        private void funToEndAddressFolder(string strFolder)
        {
            if (ExtractEmailAddresses.m_BoolOmitStructure)
                save_email_addresses(strFolder);
        }

        /// <summary>
        /// Starts one folder of an address run: with one file per folder the lists start empty
        /// and the output folder is made (honouring the empty-folder option); otherwise no folder
        /// is made and "" is returned.
        /// </summary>
        private string funToStartAddressFolder(string strPath, int iTotal)
        {
            if (!ExtractEmailAddresses.m_BoolOmitStructure)
                return "";
            funToClearAddresses();
            return strToCreateDirectory(strPath, iTotal);
        }
        #endregion

        #region EML, EMLX and MSG folders
        private void ExportRecursiveEMLFolderAdd(TreeNode tr, string path)
        {
            ExportRecursiveFolderAdd(tr, path, "*.eml", new EmlLoadOptions { PreserveTnefAttachments = true });
        }

        private void ExportRecursiveEMLXFolderAdd(TreeNode tr, string path)
        {
            ExportRecursiveFolderAdd(tr, path, "*.emlx", new EmlxLoadOptions { PreserveEmbeddedMessageFormat = true });
        }

        private void ExportRecursiveMSGFolderAdd(TreeNode tr, string path)
        {
            ExportRecursiveFolderAdd(tr, path, "*.msg", new MsgLoadOptions { PreserveTnefAttachments = true });
        }

        /// <summary>
        /// The address counterpart of ExportRecursiveEMLFolder and its EMLX and MSG twins: the
        /// folder on disk at path and all its subfolders, mirrored under the node's output path.
        /// </summary>
        private void ExportRecursiveFolderAdd(TreeNode tr, string path, string searchPattern, LoadOptions options)
        {
            try
            {
                ExportRecurseFolderAdd(funToMirrorPath(tr), path, searchPattern, options);
            }
            catch (Exception ex)
            {
                funToReportError(ex);
            }
        }

        /// <summary>
        /// Collects the addresses of the messages directly in sDir (25 per folder in the trial),
        /// then recurses into its subfolders with dDir extended by each subfolder's name. A
        /// message that cannot be read is reported and the next one is read, as in the attachment
        /// exporters.
        /// </summary>
        private void ExportRecurseFolderAdd(string dDir, string sDir, string searchPattern, LoadOptions options)
        {
            try
            {
                funToShowFolder(sDir);
                string[] files = Directory.GetFiles(sDir, searchPattern).Where(p => Path.GetExtension(p).Equals(searchPattern.Substring(1), StringComparison.OrdinalIgnoreCase)).ToArray();
                int iTotal = files.Length;
                string strFolder = funToStartAddressFolder(dDir, iTotal);
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                int i = 1;
                foreach (string file in files)
                {
                    if (m_bool)
                        break;
                    if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && i > 25)
                        break;
                    funToShowItem(i, iTotal);
                    try
                    {
                        funToAddAddresses(MapiMessage.FromMailMessage(MailMessage.Load(file, options)));
                    }
                    catch (Exception ex)
                    {
                        funToReportError(ex);
                    }
                    i++;
                }
                funToEndAddressFolder(strFolder);

                foreach (string subDir in Directory.GetDirectories(sDir))
                {
                    if (m_bool)
                        break;
                    ExportRecurseFolderAdd(dDir + "\\" + funToLastSegment(subDir), subDir, searchPattern, options);
                }
            }
            catch (Exception ex)
            {
                funToReportError(ex);
            }
        }

        private void ExportSearchEMLFolderAdd(TreeNode tr)
        {
            ExportSearchFolderAdd(tr, new EmlLoadOptions { PreserveTnefAttachments = true });
        }

        private void ExportSearchEMLXFolderAdd(TreeNode tr)
        {
            ExportSearchFolderAdd(tr, new EmlxLoadOptions { PreserveEmbeddedMessageFormat = true });
        }

        private void ExportSearchMSGFolderAdd(TreeNode tr)
        {
            ExportSearchFolderAdd(tr, new MsgLoadOptions { PreserveTnefAttachments = true });
        }

        /// <summary>
        /// The address counterpart of ExportSearchEMLFolder: the files of a file-set node (Tag
        /// files), 25 in the trial, as one folder under the node's output path.
        /// </summary>
        private void ExportSearchFolderAdd(TreeNode tr, LoadOptions options)
        {
            try
            {
                string[] files = ((FolderIdGetSet)tr.Tag).files;
                funToShowFolder(tr.FullPath);
                int iTotal = files.Length;
                string strFolder = funToStartAddressFolder(funToMirrorPath(tr), iTotal);
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                int i = 1;
                foreach (string file in files)
                {
                    if (m_bool)
                        break;
                    if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && i > 25)
                        break;
                    funToShowItem(i, iTotal);
                    try
                    {
                        funToAddAddresses(MapiMessage.FromMailMessage(MailMessage.Load(file, options)));
                    }
                    catch (Exception ex)
                    {
                        funToReportError(ex);
                    }
                    i++;
                }
                funToEndAddressFolder(strFolder);
            }
            catch (Exception ex)
            {
                funToReportError(ex);
            }
        }

        /// <summary>
        /// The MSG twin of ExportSearchEMLFolder: saves the attachments of the .msg files of a
        /// file-set node (25 in the trial, as the twin takes) into the node's output folder.
        /// </summary>
        private void ExportSearchMSGFolder(TreeNode tr)
        {
            try
            {
                string[] files = ((FolderIdGetSet)tr.Tag).files;
                funToShowFolder(tr.FullPath);
                int iTotal = files.Length;
                string strFolder = strToCreateDirectory(funToMirrorPath(tr), iTotal);
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                int i = 1;
                foreach (string file in files)
                {
                    if (m_bool)
                        break;
                    if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && i > 25)
                        break;
                    funToShowItem(i, iTotal);
                    try
                    {
                        foreach (MapiAttachment attachment in MapiMessage.Load(file, new MsgLoadOptions { PreserveTnefAttachments = true }).Attachments)
                        {
                            if (attachment.BinaryData != null)
                                funToSaveFilteredAttachment(strFolder, attachment.LongFileName, "MSG", attachment);
                        }
                    }
                    catch (Exception ex)
                    {
                        funToReportError(ex);
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                funToReportError(ex);
            }
        }
        #endregion

        #region MBOX
        /// <summary>
        /// Saves the attachments of the messages of the MBOX file at path (25 in the trial), as
        /// the MBOX branch of ExtractAllAttachments does for a partly checked node.
        /// </summary>
        private void ExportMBOXFolder(TreeNode tr, string id, string path)
        {
            ExportMBOX(tr, path, false);
        }

        /// <summary>
        /// Collects the addresses of the messages of the MBOX file at path (25 in the trial), as
        /// the MBOX branch of ExtractEmails does for a partly checked node.
        /// </summary>
        private void ExportMBOXFolderAdd(TreeNode tr, string id, string path)
        {
            ExportMBOX(tr, path, true);
        }

        /// <summary>
        /// Reads the MBOX file at path. Its output folder is the node's output path plus one level
        /// named after the text after the last dot of the file name, as the inline MBOX branches
        /// make it. bAddresses chooses between saving attachments and collecting addresses.
        /// </summary>
        private void ExportMBOX(TreeNode tr, string path, bool bAddresses)
        {
            try
            {
                funToShowFolder(path);
                using (MboxStorageReader reader = MboxStorageReader.CreateReader(path, false))
                {
                    int iCount = reader.GetTotalItemsCount();
                    string[] strNameParts = funToLastSegment(path).Split('.');
                    string strPath = funToMirrorPath(tr) + "\\" + strNameParts[strNameParts.Length - 1];
                    string strFolder = bAddresses ? funToStartAddressFolder(strPath, iCount) : strToCreateDirectory(strPath, iCount);
                    if (iCount > 0)
                    {
                        List<MailMessage> messages = reader.EnumerateMessages().ToList();
                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iCount; }));
                        int itr = 0;
                        foreach (MailMessage message in messages)
                        {
                            if (m_bool)
                                break;
                            // itr counts from 0, so the break at 25 leaves 25 messages.
                            if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && itr == 25)
                                break;
                            funToShowItem(itr, iCount);
                            MapiMessage msg = MapiMessage.FromMailMessage(message);
                            if (bAddresses)
                            {
                                funToAddAddresses(msg);
                            }
                            else
                            {
                                foreach (MapiAttachment attachment in msg.Attachments)
                                {
                                    if (attachment.BinaryData != null)
                                        funToSaveFilteredAttachment(strFolder, attachment.LongFileName, "MSG", attachment);
                                }
                            }
                            itr++;
                        }
                    }
                    if (bAddresses)
                        funToEndAddressFolder(strFolder);
                }
            }
            catch (Exception ex)
            {
                funToReportError(ex);
            }
        }
        #endregion

        #region OLM
        /// <summary>
        /// Collects the addresses of an OLM folder and its subfolders (10 messages a folder in the
        /// trial). The root node walks every top-level folder of the file; any other node opens
        /// its folder by id, the folder path inside the file with a trailing '\'.
        /// </summary>
        private void ExportRecursiveOLMAdd(TreeNode tr, string id, string path)
        {
            try
            {
                string strPath = funToMirrorPath(tr);
                if (m_OLM != null)
                    m_OLM.Dispose();
                m_OLM = OlmStorage.FromFile(path);
                if (tr.Parent == null)
                {
                    foreach (OlmFolder objChild in m_OLM.GetFolders())
                    {
                        if (m_bool)
                            break;
                        RecurseOLMAdd(objChild, strPath + "\\" + objChild.Name.Replace(":", ""));
                    }
                }
                else
                {
                    OlmFolder folder = null;
                    foreach (string name in id.Substring(0, id.Length - 1).Split('\\'))
                        folder = folder == null ? m_OLM.GetFolder(name, true) : folder.GetSubFolder(name, true);
                    RecurseOLMAdd(folder, strPath);
                }
                m_OLM.Dispose();
                m_OLM = null;
            }
            catch (Exception ex)
            {
                if (m_OLM != null)
                {
                    m_OLM.Dispose();
                    m_OLM = null;
                }
                funToReportError(ex);
            }
        }

        private void RecurseOLMAdd(OlmFolder folder, string strPath)
        {
            strPath = funToMakeDirAcceptable(strPath);
            funToShowFolder(strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
            List<OlmMessageInfo> messages = new List<OlmMessageInfo>();
            if (folder.MessageCount > 10 && (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion))
                messages = folder.EnumerateMessages(0, 10).ToList();
            else if (folder.MessageCount > 0)
                messages = folder.EnumerateMessages().ToList();
            int iTotal = messages.Count;
            string strFolder = funToStartAddressFolder(strPath, iTotal);
            progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
            for (int i = 0; i < iTotal; i++)
            {
                if (m_bool)
                    break;
                funToShowItem(i, iTotal);
                try
                {
                    funToAddAddresses(m_OLM.ExtractMapiMessage(messages[i]));
                }
                catch (Exception ex)
                {
                    funToReportError(ex);
                }
            }
            funToEndAddressFolder(strFolder);

            foreach (OlmFolder subFolder in folder.SubFolders)
            {
                if (m_bool)
                    break;
                RecurseOLMAdd(subFolder, strPath + "\\" + subFolder.Name.Replace(":", ""));
            }
        }
        #endregion
    }
}
