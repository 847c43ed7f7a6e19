/*
 * Writes one mail item to a file in RFC 822 (EML) form, choosing the save path from a type tag: an
 * Aspose MailMessage, an Aspose MapiMessage, or a Redemption RDO item dispatched on its message
 * class. Long target paths get the Windows extended-length prefix before any save runs. Failures
 * are never rethrown; they are logged and usually shown in a dialog marshalled to the objTop form.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Redemption;
using Aspose.Email.Mapi;
using Aspose.Words;
using System.Diagnostics;
using Aspose.Email;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Type must be exactly "EML", "MSG" or "Outlook" (case-sensitive); any other value writes
        /// nothing and raises no error, and since exceptions are swallowed the caller cannot tell a
        /// failed save from a successful one.
        /// </summary>
        public void funToExportInEML(dynamic item, string Type, string myFile)
        {
            try
            {
                #region All Exports

                // Paths over 256 characters, e.g. a 300-character path, get the \\?\
                // extended-length prefix so the save is not cut off by the classic MAX_PATH limit;
                // the Contains check stops a second prefix being added.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }
                if (Type == "EML")
                {
                    // The cast throws InvalidCastException if the caller's Type tag does not match
                    // the object, which lands in the catch below.
                    MailMessage mailMessage = ((MailMessage)item);
                    // These options keep embedded messages in their own format, leave signed
                    // content untouched and keep TNEF attachments as they are.
                    EmlSaveOptions emlSaveOptions = new EmlSaveOptions(MailMessageSaveType.EmlFormat);
                    emlSaveOptions.PreserveEmbeddedMessageFormat = true;
                    emlSaveOptions.PreserveSignedContent = true;
                    emlSaveOptions.FileCompatibilityMode = FileCompatibilityMode.PreserveTnefAttachments;
                    mailMessage.Save(myFile, emlSaveOptions);
                }
                else if (Type == "MSG")
                {
                    ((MapiMessage)item).Save(myFile, Aspose.Email.SaveOptions.DefaultEml);
                }
                else if (Type == "Outlook")
                {
                    // Matching is case-insensitive and by substring, so a class such as
                    // IPM.Note.SMIME matches the first branch; order matters, as IPM.TaskRequest
                    // must be tested before IPM.Task, which it contains. Classes matching no
                    // branch are saved as plain RDOMail.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        ((IRDOMail)(item as RDOMail)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        ((IRDOPostItem)(item as RDOPostItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        ((IRDOContactItem)(item as RDOContactItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        ((IRDODistListItem)(item as RDODistListItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        ((IRDODocumentItem)(item as RDODocumentItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        ((IRDOAppointmentItem)(item as RDOAppointmentItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        ((IRDOMeetingItem)(item as RDOMeetingItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        ((IRDONoteItem)(item as RDONoteItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        ((IRDOTaskRequestItem)(item as RDOTaskRequestItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        ((IRDOTaskItem)(item as RDOTaskItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        ((IRDOReportItem)(item as RDOReportItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        ((IRDOJournalItem)(item as RDOJournalItem)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else
                    {
                        ((IRDOMail)(item as RDOMail)).SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                }
                #endregion All Exports
            }
            catch (Exception ex)
            {
                // Every failure is logged with a timestamp, message, stack trace and a separator
                // line, whether or not a dialog follows.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // End-of-stream errors and any message containing "Invalid" are logged only and
                // get no dialog.
                if (ex.Message != "Unable to read beyond the end of the stream." && !ex.Message.Contains("Invalid"))
                {
                    // Invoke runs the dialog on objTop's thread with objTop as owner and blocks
                    // this thread until the box is dismissed.
                    objTop.Invoke(new Action(delegate ()
                    {
                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }
            }
        }
    }
}
