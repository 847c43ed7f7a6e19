/*
 * Exports one mail item to an HTML file, picking the rendering route from the Type string and,
 * within that, from the item's message class. "EML" items are saved through Aspose's MailMessage
 * HTML output, and "MSG" items through MapiMessage with options chosen per class. MSG tasks
 * instead go through an in-memory MHT rendering that Aspose.Words reloads and writes as HTML.
 * "Outlook" items are cast to the matching Redemption type and saved with embedded images. Every
 * exception is logged through WriteLog and not rethrown, and most are also shown in a dialog.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Aspose.Email.Mapi;

using Aspose.Email;
using Aspose.Words;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// item is dynamic so one signature can take an Aspose or a Redemption object; the cast or
        /// member access inside each branch decides at runtime whether it fits, and a mismatch
        /// lands in the catch below.
        /// </summary>
        public void funToExportInHTML(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths longer than 256 characters get the Windows extended-length prefix \\?\, so
                // a 300-character "C:\out\..." becomes "\\?\C:\out\..."; a path of exactly 256
                // characters is left as is, and a path already carrying the prefix is not prefixed
                // twice.
                if (myFile.Length > 256)
                {
                    if (!myFile.Contains("\\\\?\\"))
                    {
                        myFile = "\\\\?\\" + myFile;
                    }
                }

                // Type is compared case-sensitively; any value other than "EML", "MSG" or
                // "Outlook" writes nothing and raises nothing.
                if (Type == "EML")
                {
                    MailMessage objOutlookEMLMsg = (MailMessage)item;

                    HtmlSaveOptions opts = new HtmlSaveOptions();
                    opts.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                    opts.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                    opts.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                    objOutlookEMLMsg.Save(myFile, opts);
                }
                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage objOutlookMsg = (Aspose.Email.Mapi.MapiMessage)item;

                    HtmlSaveOptions opts = new HtmlSaveOptions();
                    opts.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                    // Both sides are upper-cased so the class match ignores case, and Contains
                    // also accepts derived classes such as "IPM.Contact.Custom"; a null
                    // MessageClass throws here and is handled by the catch.
                    if (objOutlookMsg.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        opts.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderVCardInfo;
                        opts.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        objOutlookMsg.Save(myFile, opts);
                    }
                    else if (objOutlookMsg.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        opts.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                        opts.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        objOutlookMsg.Save(myFile, opts);
                    }
                    else if (objOutlookMsg.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        opts.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                        MemoryStream msTemp = new MemoryStream();
                        string strTempFilePath = MainFormCustom.m_TempDirectory + "\\TempFile.mht";
                        MhtSaveOptions options = new MhtSaveOptions();
                        // Task fields are rendered into MHT in memory, then Aspose.Words turns
                        // that MHT into the HTML file.
                        options.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields;

                        objOutlookMsg.Save(msTemp, options);
                        // Save leaves the stream positioned at its end, so it is rewound before
                        // Aspose.Words reads it.
                        msTemp.Position = 0;
                        //Load mht file into Aspose.Words.Document object
                        Aspose.Words.Document document = new Aspose.Words.Document(msTemp);
                        document.Save(myFile, Aspose.Words.SaveFormat.Html);
                    }
                    else
                    {
                        opts.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.DisplayAsOutlook;
                        opts.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        objOutlookMsg.Save(myFile, opts);
                    }
                }
                else if (Type == "Outlook")
                {
                    // Matching uses Contains on the upper-cased class, so branch order matters:
                    // "IPM.TaskRequest" is tested before "IPM.Task" because
                    // "IPM.TASKREQUEST.ACCEPT" also contains "IPM.TASK" and would otherwise be
                    // saved as a plain task item.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {

                        (item as Redemption.RDOMail).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as Redemption.RDOPostItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as Redemption.RDOContactItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as Redemption.RDODistListItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as Redemption.RDODocumentItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as Redemption.RDOAppointmentItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as Redemption.RDOMeetingItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as Redemption.RDONoteItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as Redemption.RDOTaskRequestItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as Redemption.RDOTaskItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as Redemption.RDOReportItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        // Journal and activity classes share the journal item type; every class
                        // not matched above is saved as a plain mail item.
                        if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) ||
                            item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                        {
                            (item as Redemption.RDOJournalItem).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                        }
                        else
                        {
                            (item as Redemption.RDOMail).SaveAs(myFile, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Each failure is logged with time, message and stack trace before any dialog, so
                // suppressed errors still leave a record.
                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // The dialog is skipped when the message is exactly the end-of-stream text or
                // contains "Invalid" (case-sensitive); those errors are only logged, and the
                // caller gets no signal either way.
                if (ex.Message != ("Unable to read beyond the end of the stream.") && !ex.Message.Contains("Invalid"))
                {
                    // Invoke runs the dialog on the thread that owns objTop and blocks until it
                    // closes, so the export waits for the user to dismiss the error.
                    objTop.Invoke(new Action(() =>
                    {
                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }));
                }
            }
        }
    }
}
