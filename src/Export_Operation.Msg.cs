/*
 * Writes one item to an MSG file in Unicode format, choosing the writer by the Type string. "EML"
 * items are saved as an Aspose.Email MailMessage and "MSG" items as a MapiMessage. "Outlook" items
 * are saved as a Redemption RDO object picked from the item's message class. Any other Type writes
 * nothing. Exceptions are logged through WriteLog, and most are also shown in an error box on
 * objTop's thread.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Redemption;
using Aspose.Email;
using Aspose.Email.Mapi;
using System.Diagnostics;


namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        public void funToExportInMSG(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths over 256 characters get the Windows extended-length prefix \\?\ so the
                // save is not cut off by the classic path limit. For example, a 300-character
                // "C:\..." path becomes "\\?\C:\...". The Contains check stops a path from being
                // prefixed twice.
                if (myFile.Length > 256 && !(myFile.Contains("\\\\?\\")))
                {
                    myFile = ("\\\\?\\" + myFile);
                }
                //Need to convert to MSG using Aspose.Email. It will be saved in MSG with unicode format
                
                    if (Type == "EML")
                    {
                        // The cast throws if the item is not a MailMessage, and the catch block
                        // below handles that exception.
                        var mailMessage = (MailMessage)item;
                        mailMessage.Save(myFile, SaveOptions.DefaultMsgUnicode);
                    }
                    else if (Type == "MSG")
                    {
                        // Same rule as the EML branch: an item that is not a MapiMessage fails the
                        // cast and goes to the catch block.
                        var mapiMessage = (MapiMessage)item;
                        mapiMessage.Save(myFile, SaveOptions.DefaultMsgUnicode);
                    }
                    else if (Type == "Outlook")
                    {
                        // Both sides are upper-cased, so the match ignores case. Contains also
                        // matches subclasses, so "IPM.Note.SMIME" takes the note branch. Order
                        // matters here: "IPM.TaskRequest" is tested before "IPM.Task", because
                        // "IPM.TASKREQUEST" also contains "IPM.TASK". Message classes that match
                        // none of the tests fall back to RDOMail.
                        if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                        {
                            (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                        {
                            (item as RDOPostItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                        {
                            (item as RDOContactItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                        {
                            (item as RDODistListItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                        {
                            (item as RDODocumentItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                        {
                            (item as RDOAppointmentItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                        {
                            (item as RDOMeetingItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                        {
                            (item as RDONoteItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                        {
                            (item as RDOTaskRequestItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                        {
                            (item as RDOTaskItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                        {
                            (item as RDOReportItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                        {
                            (item as RDOJournalItem).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);
                        }
                        else
                        {
                            (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olMSGUnicode);

                        }
                    }
                
            }
            catch (Exception ex)
            {
                // Each log entry holds a timestamp, "___", the message, the stack trace and then a
                // separator line.
                WriteLog((DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n"));
                // Errors whose message is the end-of-stream text, or contains "Invalid", are only
                // logged and never shown to the user.
                if (ex.Message != "Unable to read beyond the end of the stream." && !ex.Message.Contains("Invalid"))
                {
                    // Invoke runs the dialog on objTop's thread and waits for it to return, so
                    // this method stays blocked until the user closes the box.
                    objTop.Invoke(new Action(() =>
                    {
                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }
            }
        }

    }
}
