/*
 * Builds file names for exported messages, saves message attachments to disk, and exports mail
 * folders to .mbox files, all as part of the Export_Operation form. FunToReturnNameType turns a
 * MailMessage or MapiMessage into a name from its subject, sender and date. FunToSaveAttachment
 * writes a message's attachments into an "Attachments_Stored" folder beneath a given directory.
 * FunForPstToMboxRecurse writes one PST folder's messages into a .mbox file and then recurses into
 * its subfolders, while ExportRecursiveOutlookToMBOX builds an output path from a tree node and
 * hands off to ExportRecurseOutlookToMBOX. These methods share the form's state: progress controls
 * updated through Invoke, the m_bool flag that stops an export, objTop as the owner of error
 * dialogs, and WriteLog for error entries.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Aspose.Email;
using System.Diagnostics;
using Aspose.Email.Storage.Mbox;
using Microsoft.Win32;
using Aspose.Email.Mapi;



namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Builds a file name for one message. An iMessageType of 0 means msg1 is a MailMessage, and
        /// any other iMessageType means a MapiMessage. iNamingIndex picks one of nine patterns, 0 to 8.
        /// Any other iNamingIndex leaves the name empty before cleanup. On an exception the error is
        /// logged and shown, and the name built so far is returned.
        /// </summary>
        public string FunToReturnNameType(dynamic msg1, int iNamingIndex , int iMessageType)
        {

            string strFilename = "";

            try
            {
                // The dynamic msg1 is converted to the typed local at run time, so if its real
                // type does not match iMessageType the conversion throws and the catch below
                // handles it.
                if (iMessageType == 0)
                {
                    MailMessage msg = msg1;
                    if (iNamingIndex == 0)   // msg.Subject
                    {

                        string strSubject = msg.Subject;
                        // Only an exactly empty subject becomes "Empty" in this branch, since the
                        // check compares with "" alone.
                        if (strSubject == "")
                        {
                            strFilename = "Empty";
                        }
                        else
                        {
                            strFilename = strSubject;
                        }


                    }
                    else if (iNamingIndex == 1) //msg.Subject+date
                    {
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.Date;
                        // "dd-MM-yyyy" gives a two-digit day, a two-digit month and a four-digit
                        // year joined by dashes, so subject "Report" yields "Report_dd-MM-yyyy"
                        // with those fields filled in.
                        string strda = dateoutlook.ToString("dd-MM-yyyy");
                        if (strSubject == "")
                        {
                            strFilename = "Empty_" + strda;
                        }
                        else
                        {
                            strFilename = strSubject + "_" + strda;
                        }


                    }
                    else if (iNamingIndex == 2) // sender+ msg.Subject+Date(yyyy-MM-dd)
                    {

                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.Date;
                        string strda = dateoutlook.ToString("yyyy-MM-dd");
                        // The sender defaults to "Empty" and is replaced only when From is set and
                        // its DisplayName is not empty, so a message with no sender and an empty
                        // subject gives "Empty_Empty_yyyy-MM-dd".
                        string sender = "Empty";
                        if (strSubject == "")
                        {
                            strSubject = "Empty";
                        }

                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            sender = msg.From.DisplayName;
                        }

                        strFilename = sender + "_" + strSubject + "_" + strda;




                    }

                    else if (iNamingIndex == 3) // sender+ msg.Subject+Date(dd-MM-yyyy)
                    {


                        // Patterns 2 and 3 build the same sender_subject_date order and differ
                        // only in the date format.
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.Date;
                        string strda = dateoutlook.ToString("dd-MM-yyyy");
                        string sender = "Empty";
                        if (strSubject == "")
                        {
                            strSubject = "Empty";
                        }

                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            sender = msg.From.DisplayName;
                        }

                        strFilename = sender + "_" + strSubject + "_" + strda;

                    }
                    else if (iNamingIndex == 4)//Date(dd-MM-yyyy)+sender+ msg.Subject
                    {
                        // Patterns 4 and 5 put the date first and differ only in the date format,
                        // so pattern 5 names sort by date when compared as text.
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.Date;
                        string strda = dateoutlook.ToString("dd-MM-yyyy");
                        string sender = "Empty";
                        if (strSubject == "")
                        {
                            strSubject = "Empty";
                        }

                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            sender = msg.From.DisplayName;
                        }

                        strFilename = strda + "_" + sender + "_" + strSubject;

                    }

                    else if (iNamingIndex == 5)  // Date(yyyy-MM-dd) +  sender+ msg.Subject
                    {

                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.Date;
                        string strda = dateoutlook.ToString("yyyy-MM-dd");
                        string sender = "Empty";
                        if (strSubject == "")
                        {
                            strSubject = "Empty";
                        }

                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            sender = msg.From.DisplayName;
                        }

                        strFilename = strda + "_" + sender + "_" + strSubject;

                    }

                    else if (iNamingIndex == 6) // yyyy-MM-dd-HH-mm-ss  + msg.Subject
                    {
                        DateTime dateoutlook = msg.Date;
                        // HH is the 24-hour clock and every field is zero-padded, from largest to
                        // smallest, so these names sort in time order as plain text.
                        string strda = dateoutlook.ToString("yyyy-MM-dd-HH-mm-ss");
                        string strSubject = msg.Subject;
                        if (strSubject == "") {
                            strSubject = "Empty";
                        }
                        strFilename = strda + "_" + strSubject;
                    }
                    else if (iNamingIndex == 7) // sender + yyyy-MM-dd-HH-mm-ss
                    {
                        // Pattern 7 leaves the subject out entirely and uses only the sender and
                        // the full timestamp.
                        DateTime dateoutlook = msg.Date;
                        string strda = dateoutlook.ToString("yyyy-MM-dd-HH-mm-ss");
                        string sender = "Empty";
                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            sender = msg.From.DisplayName;
                        }
                        strFilename = sender + "_" + strda;
                    }
                    else if (iNamingIndex == 8) // MM-dd-yyyy + msg.Subject + sender
                    {
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.Date;
                        // "MM-dd-yyyy" puts the month before the day, unlike patterns 1, 3 and 4.
                        string strda = dateoutlook.ToString("MM-dd-yyyy");
                        string sender = "Empty";

                        if (strSubject == "")
                        {
                            strSubject = "Empty";
                        }
                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            sender = msg.From.DisplayName;
                        }

                        strFilename = strda + "_" + strSubject + "_" + sender;
                    }

                    // In this verbatim string the doubled quote is a single '"', so the set is the
                    // nine characters \ | / : * ? < > and ".
                    string unwantedChars = @"\|/:*?<>""";

                    // Each of the nine characters becomes '_', so subject "Re: Q1?" turns into
                    // "Re_ Q1_".
                    for (int j = 0; j < unwantedChars.Length; j++)
                    {
                        char c = unwantedChars[j];
                        if (strFilename.Contains(c))
                        {
                            strFilename = strFilename.Replace(c, '_');
                        }

                        // This check sits inside the loop, so any '\n' in the name is also turned
                        // into '_'.
                        if (strFilename.Contains('\n'))
                        {
                            strFilename = strFilename.Replace('\n', '_');
                        }

                    }

                    // Splitting on Path.GetInvalidFileNameChars and joining the pieces removes,
                    // rather than replaces, every remaining invalid character, such as '\r' or
                    // '\t'. Trim then strips leading and trailing whitespace.
                    strFilename = String.Concat(strFilename.Split(Path.GetInvalidFileNameChars())).Trim();

                    // A name that ended up empty after removal and trimming, such as a subject
                    // made only of spaces under pattern 0, falls back to "Empty_Name".
                    if (string.IsNullOrEmpty(strFilename))
                    {
                        strFilename = "Empty_Name";
                    }
                }
                else
                {
                    // The MapiMessage branch takes its date from DeliveryTime and its sender from
                    // SenderName, and most patterns here treat a null subject the same as an empty
                    // one.
                    MapiMessage msg = msg1;
                    if (iNamingIndex == 0)
                    {
                        string strSubject = msg.Subject;
                        // Both null and "" count as a missing subject here, so either one yields
                        // "Empty".
                        if (strSubject == "" || strSubject == null)
                        {
                            strFilename = "Empty";
                        }
                        else
                        {
                            strFilename = strSubject;
                        }
                    }
                    else if (iNamingIndex == 1)
                    {
                        string strSubject = msg.Subject;
                        // DeliveryTime supplies the date for every pattern in this branch, where
                        // the MailMessage branch uses Date.
                        DateTime dateoutlook = msg.DeliveryTime;
                        string strda = dateoutlook.ToString("dd-MM-yyyy");
                        if (strSubject == "" || strSubject == null)
                        {
                            strFilename = "Empty_" + strda;
                        }
                        else
                        {
                            strFilename = strSubject + "_" + strda;
                        }

                    }
                    else if (iNamingIndex == 2)
                    {
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.DeliveryTime;
                        string strda = dateoutlook.ToString("yyyy-MM-dd");
                        string sender = "Empty";

                        if (strSubject == "" || strSubject == null)
                        {
                            strSubject = "Empty";
                        }

                        // A sender that is null or empty stays "Empty", so a nameless sender with
                        // subject "Hi" gives "Empty_Hi_yyyy-MM-dd".
                        if (msg.SenderName != "" && msg.SenderName != null)
                        {
                            sender = msg.SenderName;
                        }

                        strFilename = sender + "_" + strSubject + "_" + strda;
                    }
                    else if (iNamingIndex == 3)
                    {
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.DeliveryTime;
                        string strda = dateoutlook.ToString("dd-MM-yyyy");
                        string sender = "Empty";

                        if (strSubject == "" || strSubject == null)
                        {
                            strSubject = "Empty";
                        }

                        if (msg.SenderName != "" && msg.SenderName != null)
                        {
                            sender = msg.SenderName;
                        }

                        strFilename = sender + "_" + strSubject + "_" + strda;
                    }
                    else if (iNamingIndex == 4)
                    {
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.DeliveryTime;
                        string strda = dateoutlook.ToString("dd-MM-yyyy");
                        string sender = "Empty";

                        if (strSubject == "" || strSubject == null)
                        {
                            strSubject = "Empty";
                        }

                        if (msg.SenderName != "" && msg.SenderName != null)
                        {
                            sender = msg.SenderName;
                        }

                        strFilename = strda + "_" + sender + "_" + strSubject;
                    }
                    else if (iNamingIndex == 5)
                    {
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.DeliveryTime;
                        string strda = dateoutlook.ToString("yyyy-MM-dd");
                        string sender = "Empty";

                        if (strSubject == "")
                        {
                            strSubject = "Empty";
                        }

                        if (msg.SenderName != null && msg.SenderName != "")
                        {
                            sender = msg.SenderName;
                        }

                        strFilename = strda + "_" + sender + "_" + strSubject;
                    }
                    else if (iNamingIndex == 6)
                    {
                        // Pattern 6 puts the full timestamp before the subject, with the same
                        // format as pattern 6 in the MailMessage branch.
                        string strSubject = msg.Subject;
                        if (strSubject == "")
                        {
                            strSubject = "Empty";
                        }
                        DateTime dateoutlook = msg.DeliveryTime;
                        string strda = dateoutlook.ToString("yyyy-MM-dd-HH-mm-ss");
                        strFilename = strda + "_" + strSubject;
                    }
                    else if (iNamingIndex == 7)
                    {
                        // Pattern 7 uses only the sender name and the timestamp, so the subject
                        // has no effect on the name.
                        DateTime dateoutlook = msg.DeliveryTime;
                        string strda = dateoutlook.ToString("yyyy-MM-dd-HH-mm-ss");
                        string sender = "Empty";

                        if (msg.SenderName != null && msg.SenderName != "")
                        {
                            sender = msg.SenderName;
                        }

                        strFilename = sender + "_" + strda;
                    }
                    else if (iNamingIndex == 8)
                    {
                        string strSubject = msg.Subject;
                        DateTime dateoutlook = msg.DeliveryTime;
                        // As in the other branch, pattern 8 writes the month first and puts the
                        // sender last.
                        string strda = dateoutlook.ToString("MM-dd-yyyy");

                        string sender = "Empty";

                        if (strSubject == "" || strSubject == null)
                        {
                            strSubject = "Empty";
                        }

                        if (msg.SenderName != "" && msg.SenderName != null)
                        {
                            sender = msg.SenderName;
                        }

                        strFilename = strda + "_" + strSubject + "_" + sender;
                    }

                    // This branch replaces the same nine characters with '_' and returns the
                    // result as is.
                    string unwantedChars = @"\|/:*?<>""";


                    for (int j = 0; j < unwantedChars.Length; j++)
                    {
                        char c = unwantedChars[j];
                        if (strFilename.Contains(c))
                        {
                            strFilename = strFilename.Replace(c, '_');
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                // Each log entry is the current time, "___", the exception message, a newline, the
                // stack trace and a separator line.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                // Control.Invoke runs the dialog on the thread that owns objTop, with objTop as
                // its owner, and waits for it, so this method returns only after the modal box is
                // closed.
                objTop.Invoke(new System.Action(() =>
                {
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));

            }

            return strFilename;
        }
        /// <summary>
        /// Saves the attachments of one message into "Attachments_Stored" under directory str,
        /// creating that folder first if needed. A type of 0 means item is a MailMessage, and any
        /// other type means a MapiMessage.
        /// </summary>
        public void FunToSaveAttachment(dynamic item, string str, int type)
        {
            try
            {
                if (type == 0)
                {
                    MailMessage msg_item = item;

                    // With str "C:\Out\Inbox" the folder is "C:\Out\Inbox\Attachments_Stored", and
                    // it is shared by every message exported into that directory.
                    string strAttachmentFolder = str + "\\" + "Attachments_Stored";
                    if (!Directory.Exists(strAttachmentFolder))
                    {
                        Directory.CreateDirectory(strAttachmentFolder);
                    }

                    foreach (Attachment att in msg_item.Attachments)
                    {
                        // A MailMessage attachment with a null name, or a name without '.', is not
                        // saved.
                        if (att.Name != null && att.Name.Contains("."))
                        {
                            // Path.GetFileName keeps only the part after the last separator, so a
                            // name like "x/y.pdf" is saved as "y.pdf" directly in the attachment
                            // folder.
                            string strAttachmentPath = System.IO.Path.Combine(strAttachmentFolder, System.IO.Path.GetFileName(att.Name));
                            // The path actually written is whatever FunToReturnAcceptedPath
                            // returns for the combined path.
                            strAttachmentPath = FunToReturnAcceptedPath(strAttachmentPath);
                            // The per-attachment try logs a failed save and moves on, so one bad
                            // attachment does not stop the others.
                            try
                            {
                                att.Save(strAttachmentPath);

                            }
                            catch (Exception e)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                            }
                        }
                    }

                }
                else
                {
                    MapiMessage msg_item = item;

                    string strAttachmentFolder = str + "\\" + "Attachments_Stored";
                    if (!Directory.Exists(strAttachmentFolder))
                    {
                        Directory.CreateDirectory(strAttachmentFolder);
                    }

                    foreach (MapiAttachment att in msg_item.Attachments)
                    {
                        // FileName is preferred and DisplayName is the fallback; when both are
                        // null the name stays "" and the attachment matches neither branch below,
                        // so it is skipped.
                        string nameString = "";
                        if (att.FileName != null)
                        {
                            nameString = att.FileName;
                        }
                        else if (att.DisplayName != null)
                        {
                            nameString = att.DisplayName;
                        }
                        
                        // A name without an extension gets the MIME subtype appended, so "report"
                        // with "application/pdf" becomes "report.pdf". A name without '.' and
                        // without a MimeTag, or with a MimeTag that has no subtype, is skipped.
                        if (nameString != "" && !nameString.Contains(".") && att.MimeTag != null )
                        {
                            string[] extention_splits = att.MimeTag.Split('/');
                            string strAttachmentName = "";
                            // "application/pdf" splits into two parts and gives ".pdf". A tag such
                            // as "text" (one part), "a/b/c" (three parts) or "image/" (empty
                            // subtype) goes to continue.
                            if (extention_splits != null && extention_splits.Length == 2 && !(extention_splits[1].Equals("")))
                            {
                                strAttachmentName = nameString + "." + extention_splits[1];
                            }
                            else
                            {
                                // continue moves straight on to the next attachment without saving
                                // this one.
                                continue;
                            }

                            string strAttachmentPath = System.IO.Path.Combine(strAttachmentFolder, System.IO.Path.GetFileName(strAttachmentName));
                            strAttachmentPath = FunToReturnAcceptedPath(strAttachmentPath);
                            try
                            {
                                att.Save(strAttachmentPath);

                            }
                            catch (Exception e)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                            }
                        }
                        else if (nameString != "" && nameString.Contains("."))
                        {
                            string strAttachmentPath = System.IO.Path.Combine(strAttachmentFolder, System.IO.Path.GetFileName(nameString));
                            strAttachmentPath = FunToReturnAcceptedPath(strAttachmentPath);
                            try
                            {
                                att.Save(strAttachmentPath);
                            }
                            catch (Exception e)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // The outer catch only logs, with no dialog. A failure here, such as being unable
                // to create the folder, ends the saving for this whole message.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

            }
        }
        /// <summary>
        /// Exports the messages of folder fI into a .mbox file under the path strfull, updating the
        /// progress controls as it goes, and then calls itself for each subfolder.
        /// </summary>
        public void FunForPstToMboxRecurse(FolderInfo fI, string strfull)
        {
            // Each backslash-separated segment is trimmed and the segments are joined again, so
            // "C:\Out\ Inbox " becomes "C:\Out\Inbox".
            string[] SubPath = strfull.Split('\\');
            string strPath = "";
            MboxrdStorageWriter smtpWriter = null;
            try
            {
                foreach (string path in SubPath)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = path.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + path.Trim();
                    }
                }


                // The label and its tooltip show the path relative to MainFormCustom.m_MainPath,
                // so with m_MainPath "C:\Out" and path "C:\Out\Inbox\Sent" they show "Inbox\Sent".
                labelMigratingFolder.Invoke(new System.Action(() =>
                {
                    labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
                }));

                labelMigratingFolder.Invoke(new System.Action(() =>
                {
                    this.toolTip1.SetToolTip(this.labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                }));

                // funToMakeDirAcceptable runs after the label update, so the label shows the path
                // before that call changes it.
                strPath = funToMakeDirAcceptable(strPath);

                // The progress bar is reset to 0 with a Maximum of 0 until the item count for this
                // folder is known.
                progressBar1.Invoke(new System.Action(() =>
                {
                    progressBar1.Value = 0;
                }));

                iProcessing = 0;

                progressBar1.Invoke(new System.Action(() =>
                {
                    progressBar1.Maximum = 0;
                }));


                MessageInfoCollection cc = null;
                // The free and expired versions read only the first 10 items of a folder that
                // holds more than 10, while the full version reads all of them.
                if (fI.ContentCount > 0)
                {

                    if (fI.ContentCount > 10)
                    {
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            cc = fI.GetContents(0, 10);
                        }
                        else
                        {
                            cc = fI.GetContents();
                        }
                    }
                    else
                    {
                        cc = fI.GetContents();
                    }

                }

                int iTotal = 0;

                // An empty folder leaves cc null, and a null cc or an empty collection both give
                // an iTotal of 0.
                if (cc == null || cc.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = cc.Count;
                }



                // strToCreateDirectory receives the path and the item count, and the directory it
                // returns is where the .mbox file is written.
                string pDir = strToCreateDirectory(strPath, iTotal);


                // These seven characters are removed from the folder name rather than replaced;
                // backslash and double quote are not among them.
                string strFolderName = fI.DisplayName;
                if (strFolderName.Contains(":") || strFolderName.Contains("/") || strFolderName.Contains("?") || strFolderName.Contains("*") || strFolderName.Contains("<") || strFolderName.Contains(">") || strFolderName.Contains("|"))
                {
                    strFolderName = strFolderName.Replace("?", "");
                    strFolderName = strFolderName.Replace("/", "");
                    strFolderName = strFolderName.Replace("*", "");
                    strFolderName = strFolderName.Replace("<", "");
                    strFolderName = strFolderName.Replace(">", "");
                    strFolderName = strFolderName.Replace("|", "");
                    strFolderName = strFolderName.Replace(":", "");
                }
                // The file name is the cleaned display name plus ".mbox", so a folder named
                // "Inbox" is written to "Inbox.mbox".
                smtpWriter = new MboxrdStorageWriter(pDir + "\\" + strFolderName + ".mbox", false);


                // Maximum is set to iTotal, while Value runs from 0 to iTotal - 1 in the loop
                // below.
                progressBar1.Invoke(new System.Action(() =>
                {
                    progressBar1.Maximum = iTotal;
                }));


                // Items are read in batches of 1000, so itr is iTotal/1000 rounded up, and at
                // least 1. With 2500 items, quotient is 2 and mod is 500, so itr is 3 and the
                // batches cover 0-999, 1000-1999 and 2000-2499. With 2000 items, itr is 2 and both
                // batches are full.
                int quotient = iTotal / 1000;
                int mod = iTotal % 1000;

                int count = 0;
                // itr counts the batches, and count is the index of the current batch.
                int itr = 0;

                if (quotient == 0)
                {
                    itr = 1;
                }
                else if (mod != 0)
                {
                    itr = quotient + 1;
                }
                else
                {
                    itr = quotient;
                }


                // With no items the batch loop is skipped and only the writer is disposed.
                if (iTotal > 0)
                {
                    for (; count < itr; count++)
                    {

                        // m_bool is checked before each batch and before each item. Once it is
                        // true the loops end, the writer is disposed, and the subfolder loop below
                        // returns.
                        if (m_bool == true)
                        {
                            break;
                        }


                        int start = 0;
                        int end = 0;

                        // Only the last batch may be short. It holds mod items when iTotal is not
                        // a multiple of 1000. With 10 items, quotient is 0, so the single batch runs
                        // from 0 up to 10.
                        if (itr - 1 == count)
                        {
                            if (mod != 0)
                            {
                                start = count * 1000;
                                end = start + mod;
                            }
                            else
                            {
                                start = count * 1000;
                                end = start + 1000;
                            }

                        }
                        else
                        {
                            start = count * 1000;
                            end = start + 1000;
                        }


                        // The second of three batches for 2500 items runs i from 1000 to 1999.
                        for (int i = start; i < end; i++)
                        {

                            if (m_bool == true)
                            {
                                break;
                            }

                            // Invoke waits for the UI thread, so the lambda reads i before the
                            // loop changes it.
                            progressBar1.Invoke(new System.Action(() =>
                            {
                                progressBar1.Value = i;
                            }));

                            this.label1.Invoke(new System.Action(() =>
                            {
                                // The label shows the zero-based index, so the first item reads
                                // "Exporting item No.- 0 of N".
                                this.label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal + "";
                            }));


                            // cc already holds every item, and the batches only split the index
                            // range, so cc[i] uses the item's absolute position.
                            MessageInfo message = cc[i];
                            // Each item is extracted through m_PS as a MapiMessage and converted
                            // to a MailMessage for the mbox writer. The options keep the original
                            // email addresses, the format of embedded messages and the RTF
                            // content.
                            MapiMessage mPst = m_PS.ExtractMessage(message);

                            Aspose.Email.Mapi.MailConversionOptions op = new Aspose.Email.Mapi.MailConversionOptions();
                            op.KeepOriginalEmailAddresses = true;
                            op.PreserveEmbeddedMessageFormat = true;
                            op.PreserveRtfContent = true;

                            MailMessage eml = mPst.ToMailMessage(op);

                            // Only the write is inside this try. An exception from the extraction
                            // or conversion above goes to the outer catch instead, which ends this
                            // folder.
                            try
                            {
                                smtpWriter.WriteMessage(eml);

                            }
                            catch (Exception e)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                                // An exception with exactly this message is only logged, while any
                                // other message is also shown in a dialog and the export goes on
                                // with the next item.
                                if (e.Message != "Unable to read beyond the end of the stream.")
                                {
                                    objTop.Invoke(new System.Action(() =>
                                    {
                                        MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }));
                                }
                            }
                        }

                    }
                }

                // The writer is disposed after all batches, before any subfolder is visited.
                smtpWriter.Dispose();

            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // smtpWriter is still null when the failure came before the writer was created,
                // which is why it is checked first.
                if (smtpWriter != null)
                {
                    smtpWriter.Dispose();
                }
                // For any other error the method returns after the dialog, so the subfolders of
                // this folder are not exported. An end-of-stream error falls through to the
                // subfolder loop.
                if (ex.Message != "Unable to read beyond the end of the stream.")
                {
                    objTop.Invoke(new System.Action(() =>
                    {
                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));

                    return;
                }


            }


            // Each subfolder gets its own .mbox file, under strPath plus the subfolder's display
            // name with colons removed, so the output directories follow the folder tree.
            if (fI.HasSubFolders)
            {


                foreach (FolderInfo fii in fI.GetSubFolders())
                {

                    // m_bool is checked before each subfolder, so a stop request ends the whole
                    // remaining tree walk.
                    if (m_bool == true)
                    {
                        return;
                    }

                    // strPath here is the value after funToMakeDirAcceptable, and that path is
                    // split and trimmed again in the recursive call.
                    string fullpath = strPath + "\\" + fii.DisplayName.Replace(":", "");
                    FunForPstToMboxRecurse(fii, fullpath);
                }

            }

        }
        /// <summary>
        /// Builds the output directory for the Outlook folder shown by tree node tr, then calls
        /// ExportRecurseOutlookToMBOX with id, strStoreID and recursive, and logs off
        /// MainFormCustom.m_NS afterwards.
        /// </summary>
        public void ExportRecursiveOutlookToMBOX(TreeNode tr, string id, string strStoreID, bool recursive)
        {
            try
            {
                // Colons are removed only from tr.FullPath and not from m_MainPath, so a drive
                // colon is kept. With m_MainPath "C:\Out" and FullPath "Mailbox\Inbox" the path is
                // "C:\Out\Mailbox\Inbox" before its segments are trimmed.
                string[] SubPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strPath = "";
                foreach (string path in SubPath)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = path.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + path.Trim();
                    }
                }

                // The trimmed path is passed through funToMakeDirAcceptable before the export uses
                // it as its output root.
                strPath = funToMakeDirAcceptable(strPath);

                ExportRecurseOutlookToMBOX(id, strPath, strStoreID, recursive);

                // Logoff runs only when m_NS exists and reports that it is logged on.
                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn == true)
                {
                    MainFormCustom.m_NS.Logoff();
                }

            }
            catch (Exception e)
            {
                // A failure in building the path, in the export or in Logoff is logged and shown
                // in a dialog owned by objTop.
                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new System.Action(() =>
                {
                    MessageBox.Show(objTop, e.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }

        }

    }

}
