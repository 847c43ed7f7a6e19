/*
 * Saves one message item as an MHTML file, choosing the save path by a caller-supplied type tag:
 * "EML" and "MSG" items go through Aspose.Email, and "Outlook" items go through Redemption's
 * SaveAs. For MSG and Outlook items, the MAPI message class picks the render options or the
 * interface to cast to. Failures never propagate; each is logged, and most are also shown in an
 * error dialog owned by objTop.
 */
#define TRACE

using System;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Redemption;

namespace BelsaNor
{

    public partial class Export_Operation : Form
    {
        #region Redemption

        /// <summary>
        /// Unknown Type values match no branch, so nothing is written and no error is raised.
        /// </summary>
        public void funToExportInMHT1(dynamic item, string Type, string myFile)
        {
            try
            {
                // Adds the extended-length prefix only once: a 300-character path becomes "\\?\"
                // plus the path, while a 256-character path or one already holding the prefix is
                // left as it is.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }
                if (Type == "EML")
                {
                    MailMessage eml = item;
                    MhtSaveOptions saveOptions = new MhtSaveOptions();
                    saveOptions.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                    saveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader;
                    // Writes the message as MHTML using the library's predefined DefaultMhtml
                    // options.
                    eml.Save(myFile, SaveOptions.DefaultMhtml);
                }
                else if (Type == "MSG")
                {
                    MapiMessage mapimsg = item;
                    MhtSaveOptions saveOptions = new MhtSaveOptions();
                    // Message classes are matched as case-insensitive substrings, so a class such
                    // as "IPM.Contact.Custom" still gets vCard rendering; the first match wins.
                    if (mapimsg.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        saveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderVCardInfo;
                    }
                    else if (mapimsg.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        saveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderCalendarEvent;
                    }
                    else if (mapimsg.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        saveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields;
                    }
                    else
                    {
                        // Any other class, mail included, gets the header with the extra print
                        // header hidden.
                        saveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.HideExtraPrintHeader;
                    }
                    mapimsg.Save(myFile, saveOptions);
                }
                else if (Type == "Outlook")
                {
                    // The checks run in order and the first substring match decides the cast.
                    // "IPM.TaskRequest" is tested before "IPM.Task" because "IPM.TASKREQUEST" also
                    // contains "IPM.TASK"; swapping them would send task requests to the task-item
                    // branch. If the item does not implement the chosen interface, the as cast
                    // yields null, the SaveAs call throws, and the catch below handles it.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as RDOPostItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as RDOContactItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as RDODistListItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as RDODocumentItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as RDOAppointmentItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as RDOMeetingItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as RDONoteItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as RDOTaskRequestItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as RDOTaskItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as RDOReportItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        (item as RDOJournalItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else
                    {
                        // Classes matching none of the listed prefixes are saved as a plain
                        // RDOMail.
                        RDOMail mail1 = (RDOMail)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("02ABB20A-FB8A-4433-8D66-135C6CCD0F32")));

                        (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is appended to the log with a timestamp, the message and the stack
                // trace, whether or not a dialog follows.
                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // End-of-stream errors and any message containing "Invalid" are only logged and
                // get no dialog, so the export continues silently for those items.
                if (ex.Message != "Unable to read beyond the end of the stream." && !ex.Message.Contains("Invalid"))
                {
                    // Invoke runs the dialog on the thread that owns objTop, with objTop as the
                    // owner window.
                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                }
            }
        }
        #endregion;
    }
}
