/*
 * Converts one mail item into a Word DOCX file at the given path, choosing the route by the Type
 * string. Aspose Email messages (EML and MSG) are rendered to MHTML in a memory stream, which
 * Aspose Words then loads and saves as DOCX. Redemption Outlook items are first saved as HTML with
 * embedded images to a temp file, which Aspose Words then loads and converts. Any exception is
 * logged and, for most messages, shown in a dialog, and the method returns without rethrowing.
 */
using Aspose.Email;
using Aspose.Words;
using Redemption;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {

        public void funToExportInDOCX(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths longer than 256 characters get the \\?\ prefix so that Windows file APIs
                // accept them beyond the usual length limit. For example, a 300-character C:\...
                // path becomes \\?\C:\..., and a path that already contains the prefix is left as
                // it is.
                if (myFile.Length > 256)
                {
                    if (!myFile.Contains(@"\\?\"))
                    {
                        myFile = @"\\?\" + myFile;
                    }

                }



                // Type is compared exactly and case-sensitively, so a value other than "EML",
                // "MSG" or "Outlook" skips every branch and writes nothing.
                if (Type == "EML")
                {
                    Aspose.Email.MailMessage message = (Aspose.Email.MailMessage)(item);
                    // The MHTML rendering stays in memory, so the EML and MSG routes need no temp
                    // file.
                    MemoryStream stream = new MemoryStream();
                    MhtSaveOptions e = new MhtSaveOptions();
                    e.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
                    e.MhtFormatOptions = MhtFormatOptions.WriteHeader;
                    message.Save(stream, e);
                    // Save leaves the stream positioned at its end, so it must be rewound before
                    // Aspose Words reads it.
                    stream.Position = 0;
                    new Aspose.Words.Document(stream).Save(myFile, Aspose.Words.SaveFormat.Docx);
                    stream.Dispose();
                }
                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage message = (Aspose.Email.Mapi.MapiMessage)(item);
                    MemoryStream stream = new MemoryStream();
                    MhtSaveOptions e = new MhtSaveOptions();
                    e.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
                    // MessageClass is matched case-insensitively by upper-casing both sides and
                    // using Contains. A derived class such as "IPM.Contact.Custom" therefore also
                    // matches. Each matched class adds a render flag so that contact, calendar or
                    // task fields appear beside the header.
                    if (message.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        e.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderVCardInfo;
                    }
                    else if (message.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        e.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderCalendarEvent;
                    }
                    else if (message.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        e.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields;
                    }
                    else
                    {
                        e.MhtFormatOptions = MhtFormatOptions.WriteHeader;
                    }

                    message.Save(stream, e);
                    stream.Position = 0;
                    new Aspose.Words.Document(stream).Save(myFile, Aspose.Words.SaveFormat.Docx);
                    stream.Dispose();
                }
                else if (Type == "Outlook")
                {
                    // Every Outlook export writes to this same temp file name and overwrites the
                    // last one, so two calls running at once would clash on it.
                    string savefilemhtml = MainFormCustom.m_TempDirectory + "\\" + "TempFile.mhtml";


                    // item is dynamic, so MessageClass is resolved at runtime. Because the tests
                    // use Contains, branch order matters: the first class whose text appears in
                    // MessageClass wins.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        Redemption.RDOMail message = item as Redemption.RDOMail;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        Redemption.RDOPostItem message = item as Redemption.RDOPostItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        Redemption.RDOContactItem message = item as Redemption.RDOContactItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        Redemption.RDODistListItem message = item as Redemption.RDODistListItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        Redemption.RDODocumentItem message = item as Redemption.RDODocumentItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        Redemption.RDOAppointmentItem message = item as Redemption.RDOAppointmentItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        Redemption.RDOMeetingItem message = item as Redemption.RDOMeetingItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        Redemption.RDONoteItem message = item as Redemption.RDONoteItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        Redemption.RDOTaskRequestItem message = item as Redemption.RDOTaskRequestItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        // Reached only for task classes not already taken by the TaskRequest
                        // branch, since "IPM.TASKREQUEST" also contains "IPM.TASK".
                        Redemption.RDOTaskItem message = item as Redemption.RDOTaskItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        Redemption.RDOReportItem message = item as Redemption.RDOReportItem;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) == true)
                    {
                        Redemption.RDOJournalItem message = item as Redemption.RDOJournalItem;
                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        // Activity classes are handled as journal items, the same as the branch
                        // above.
                        Redemption.RDOJournalItem message = item as Redemption.RDOJournalItem;
                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        // Any class not listed above is treated as a plain mail item.
                        Redemption.RDOMail message = item as Redemption.RDOMail;

                        message.SaveAs(savefilemhtml, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }

                    // On this route, an existing file at the target path is kept, and no
                    // conversion is done for it.
                    if (!File.Exists(myFile))
                    {
                        new Aspose.Words.Document(savefilemhtml).Save(myFile, Aspose.Words.SaveFormat.Docx);
                    }

                }

            }
            catch (Exception eR)
            {
                // Each log entry holds a timestamp, the message, the stack trace and a separator
                // line.
                WriteLog(DateTime.Now.ToString() + "___" + eR.Message + "\n" + eR.StackTrace + "\n" + "______________________________________" + "\n\n\n");

                // End-of-stream errors, and any message containing "Invalid", are only logged and
                // never shown to the user.
                if (eR.Message != "Unable to read beyond the end of the stream." && eR.Message.Contains("Invalid") == false)
                {
                    // The dialog is run through objTop's Invoke, so it opens on the thread that
                    // owns objTop, with objTop as its owner.
                    objTop.Invoke((Action)(() =>
                    {
                        MessageBox.Show(objTop, eR.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }

                // Callers never see the exception, so a failure shows up only in the log or the
                // dialog.
                return;
            }
        }

    }
}
