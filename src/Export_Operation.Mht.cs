/*
 * Writes one message to an MHT file, choosing the route by the Type string. Aspose MailMessage
 * items save directly. Aspose MapiMessage items are mostly rendered to HTML in memory and then
 * converted to MHTML through Aspose.Words. Redemption items are cast to the RDO type that matches
 * their message class and saved by Redemption. Exceptions are logged and, for most messages, shown
 * to the user instead of being rethrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Redemption;
using Aspose.Email.Mapi;
using Aspose.Email;

namespace BelsaNor

{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Type must be exactly "EML", "MSG" or "Outlook", matched case-sensitively; any other
        /// value writes nothing and returns without error. item is dynamic so the Outlook branch
        /// can read MessageClass before casting.
        /// </summary>
        public void funToExportInMHT(dynamic item, string Type, string myFile)
        {

            try
            {
                // Paths over 256 characters get the Windows \\?\ long-path prefix unless it is
                // already present. For example, a 300-character C:\ path becomes \\?\C:\...,
                // letting the save calls go past the classic path length limit.
                if (myFile.Length > 256 && !myFile.Contains("\\\\?\\"))
                {
                    myFile = "\\\\?\\" + myFile;
                }
                if (Type == "EML")
                {
                    MailMessage mMsg = (MailMessage)item;
                    MhtSaveOptions mhtXml = new MhtSaveOptions();
                    
                    // The EML branch saves straight to MHTML with the library's default options.
                    mMsg.Save(myFile, SaveOptions.DefaultMhtml);     //Saving of EML/MSG format into Mhtml format
                     mhtXml.MailMessageSaveType =  MailMessageSaveType.HtmlFormat;
                    mhtXml.MhtFormatOptions = MhtFormatOptions.WriteHeader;

                }
                else if (Type == "MSG")
                {
                    // Contacts, appointments and ordinary messages take a two-stage route: Save
                    // renders HTML into ms, the stream is rewound, and Aspose.Words loads it and
                    // writes MHTML to myFile.
                    MapiMessage mMsg = (MapiMessage)item;
                    
                    MemoryStream ms = new MemoryStream();
                    HtmlSaveOptions htmlSaveOption = new HtmlSaveOptions();
                    // Class matching uppercases both sides and uses Contains, so it ignores case
                    // and also matches longer classes that include this text, such as
                    // IPM.Contact.Custom.
                    if (mMsg.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        htmlSaveOption.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderVCardInfo;
                        htmlSaveOption.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        mMsg.Save(ms, htmlSaveOption);
                        // Save leaves the stream positioned at the end of what it wrote, so
                        // without this rewind the Document would start reading at the end.
                        ms.Position = 0;
                        Aspose.Words.Document d = new Aspose.Words.Document(ms);
                        d.Save(myFile, Aspose.Words.SaveFormat.Mhtml);
                    }
                    else if (mMsg.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        htmlSaveOption.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                        htmlSaveOption.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        mMsg.Save(ms, htmlSaveOption);
                        ms.Position = 0;
                        Aspose.Words.Document d = new Aspose.Words.Document(ms);
                        d.Save(myFile, Aspose.Words.SaveFormat.Mhtml);
                    }
                    else if (mMsg.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        // Tasks skip the HTML and Words conversion and save directly to MHT with
                        // task fields rendered.
                        mMsg.Save(myFile, new MhtSaveOptions() { MhtFormatOptions =  MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields });
                    }
                    else
                    {
                        // Any class not matched above is handled as mail, writing headers and
                        // complete BCC addresses.
                        htmlSaveOption.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.WriteCompleteBccEmailAddress;
                        htmlSaveOption.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        mMsg.Save(ms, htmlSaveOption);
                        ms.Position = 0;
                        Aspose.Words.Document d = new Aspose.Words.Document(ms);
                        d.Save(myFile, Aspose.Words.SaveFormat.Mhtml);
                    }
                }
                else if (Type == "Outlook")
                {
                    // Branch order matters because matching is by substring. IPM.TaskRequest is
                    // tested before IPM.Task because "IPM.TASKREQUEST" also contains "IPM.TASK"
                    // and would otherwise be cast to RDOTaskItem. Classes that match no branch
                    // fall back to RDOMail.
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

                            (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        
                    }
                }
            }

            catch (Exception EmailExportError)
            {
                // Each failure is logged with a timestamp, the message, the stack trace and a
                // separator. The exception is not rethrown, so the caller carries on as if the
                // export had finished.
                this.WriteLog(DateTime.Now.ToString() + "___" + EmailExportError.Message + "\n" + EmailExportError.StackTrace + "\n" + "______________________________________" + "\n" + "\n" + "\n");

                // Errors whose message is exactly the end-of-stream text, or that contain
                // "Invalid", are only logged; all others also raise a dialog.
                if (EmailExportError.Message != "Unable to read beyond the end of the stream." && !EmailExportError.Message.Contains("Invalid"))
                {
                    // Invoke runs the dialog on the thread that owns objTop, so this method can
                    // run on a worker thread. Invoke blocks until the user dismisses the box.
                    objTop.Invoke(new Action(delegate ()
                    {
                        MessageBox.Show(objTop, EmailExportError.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                }
            }
        }
    }
}
