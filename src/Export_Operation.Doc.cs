/*
 * Converts one mail item into a Word .doc file at the given path, choosing the conversion by the
 * Type string. EML and MSG items are rendered to MHTML in a memory stream, with header fields
 * included, and that stream is loaded into an Aspose.Words document and saved as Doc. Outlook
 * items are saved by Redemption to an MHTML file in the temporary directory, and that file is
 * loaded from disk instead. Any exception is written to the log, and most are also shown in an
 * error dialog through objTop.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Redemption;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {

        /// <summary>
        /// Type selects how item is cast: "EML" expects a MailMessage, "MSG" a MapiMessage and
        /// "Outlook" a Redemption item read through its MessageClass; any other Type value writes
        /// nothing. myFile is the destination path.
        /// </summary>
        public void funToExportInDOC(dynamic item, string Type, string myFile)
        {
            try
            {


                // A path over 256 characters gets the extended-length prefix unless it already has
                // one, so a 300-character "C:\Out\...\a.doc" becomes "\\?\C:\Out\...\a.doc" before
                // Aspose.Words writes it.
                if (myFile.Length > 256)
                {
                    if (!myFile.Contains("\\\\?\\"))
                    {
                        myFile = @"\\?\" + myFile;

                    }
                }


                if (Type == "EML")
                {

                    Aspose.Email.MailMessage mailMessage = (Aspose.Email.MailMessage)item;

                    MemoryStream memoryStream = new MemoryStream();

                    MhtSaveOptions msgSaveOpts = new MhtSaveOptions();
                    // MHTML is the intermediate format because Aspose.Words can load it, and
                    // WriteHeader keeps the sender, recipients and subject in the resulting
                    // document.
                    msgSaveOpts.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
                    msgSaveOpts.MhtFormatOptions = MhtFormatOptions.WriteHeader;

                    mailMessage.Save(memoryStream, msgSaveOpts);


                    // Saving leaves the stream positioned at its end, so it must be rewound or the
                    // Document constructor would read from the end and find no content.
                    memoryStream.Position = 0;
                    Aspose.Words.Document documentes = new Aspose.Words.Document(memoryStream);
                    documentes.Save(myFile, Aspose.Words.SaveFormat.Doc);

                    memoryStream.Dispose();
                }
                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage msgMailMessage = (Aspose.Email.Mapi.MapiMessage)item;

                    MemoryStream memoryStream = new MemoryStream();

                    MhtSaveOptions msgSaveOpts = new MhtSaveOptions();
                    msgSaveOpts.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;


                    // Both sides are upper-cased, so the match ignores case and is a substring
                    // test. For example, "IPM.TaskRequest" contains "IPM.TASK" and also gets
                    // task-field rendering. Contacts add vCard details, appointments add calendar
                    // details, and any other class renders with headers only.
                    if (msgMailMessage.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        msgSaveOpts.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderVCardInfo;
                    }
                    else if (msgMailMessage.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        msgSaveOpts.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderCalendarEvent;
                    }
                    else if (msgMailMessage.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        msgSaveOpts.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields;
                    }
                    else
                    {
                        msgSaveOpts.MhtFormatOptions = MhtFormatOptions.WriteHeader;
                    }

                    msgMailMessage.Save(memoryStream, msgSaveOpts);
                    memoryStream.Position = 0;
                    Aspose.Words.Document documentes = new Aspose.Words.Document(memoryStream);
                    documentes.Save(myFile, Aspose.Words.SaveFormat.Doc);

                    memoryStream.Dispose();
                }
                else if (Type == "Outlook")
                {

                    // The same temporary file name is used on every call, so each Outlook export
                    // overwrites the MHTML left by the previous one.
                    string FilePath = MainFormCustom.m_TempDirectory + "\\TempFile.mhtml";


                    // The tests run top to bottom on substrings, so their order decides the
                    // outcome. IPM.TaskRequest is checked before IPM.Task because
                    // "IPM.TASKREQUEST" also contains "IPM.TASK". Classes that match nothing are
                    // saved as RDOMail.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        (item as RDOMail).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }

                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as RDOPostItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as RDOContactItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as RDODistListItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as RDODocumentItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }

                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as RDOAppointmentItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as RDOMeetingItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }

                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as RDONoteItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as RDOTaskRequestItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as RDOTaskItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as RDOReportItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }


                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        (item as RDOJournalItem).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        (item as RDOMail).SaveAs(FilePath, rdoSaveAsType.olHTMLEmbeddedImages);
                    }


                    // In this branch an existing destination file is left untouched and no
                    // conversion happens, while the EML and MSG branches save over it.
                    if (!System.IO.File.Exists(myFile))
                    {
                        Aspose.Words.Document doc = new Aspose.Words.Document(FilePath);
                        doc.Save(myFile, Aspose.Words.SaveFormat.Doc);
                    }


                }


            }
            catch (Exception ex)
            {
                // Each log entry holds the current time, the message and the stack trace, followed
                // by a separator line.
                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message.ToString() + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                // Messages equal to the end-of-stream text, or containing "Invalid", are only
                // logged and produce no dialog.
                if (ex.Message.ToString() != "Unable to read beyond the end of the stream." && !ex.Message.Contains("Invalid"))
                {
                    // Invoke runs the dialog on the thread that owns objTop, which is needed when
                    // this method is called from a worker thread. It blocks until the user closes
                    // the dialog.
                    objTop.Invoke(new MethodInvoker(delegate
                    {
                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }


            }
        }
    }
}
