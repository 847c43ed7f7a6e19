/*
 * Converts one mail item into a PDF file at the given path. The Type string picks the form of the
 * item: an Aspose MailMessage for "EML", an Aspose MapiMessage for "MSG", or a Redemption RDO item
 * for "Outlook". The first two are rendered to MHTML in a memory stream, and the third to an MHTML
 * temp file in MainFormCustom.m_TempDirectory. Aspose.Words then loads that MHTML and saves it as
 * PDF. Failures are logged with WriteLog and, apart from some messages, shown in a message box on
 * objTop's thread.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Words;
using BelsaNor;
using Microsoft.CSharp.RuntimeBinder;
using Redemption;

namespace BelsaNor
{
	public partial class Export_Operation : Form
	{
		/// <summary>
		/// Type must match "EML", "MSG" or "Outlook" exactly, case included; any other value
		/// returns without writing anything.
		/// </summary>
		public void funToExportInPDF(dynamic item, string Type, string myFile)
		{
			try
			{
				// Paths longer than 256 characters get the Windows extended-length prefix so long
				// paths can be written, and the Contains check keeps the prefix from being added
				// twice.
				if (myFile.Length > 256 && !myFile.Contains("\\\\?\\"))
				{
					myFile = "\\\\?\\" + myFile;
				}
				if (Type == "EML")
				{
					MailMessage mailMessage = (MailMessage)item;
					MemoryStream memoryStream = new MemoryStream(); MhtSaveOptions mhtSaveOptions = new MhtSaveOptions();
					mhtSaveOptions.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
					mailMessage.Save(memoryStream, mhtSaveOptions);
					// Saving leaves the stream positioned at its end, so it is rewound for
					// Document to read the MHTML from the start.
					memoryStream.Position = 0L;
					new Document(memoryStream).Save(myFile, Aspose.Words.SaveFormat.Pdf);
					memoryStream.Dispose();
					return;
				}
				if (Type == "MSG")
				{
					MapiMessage mapiMessage = (MapiMessage)item;
					MemoryStream memoryStream2 = new MemoryStream(); MhtSaveOptions mhtSaveOptions2 = new MhtSaveOptions();
					mhtSaveOptions2.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
					// The message class is matched without regard to case and as a substring, so a
					// class such as "IPM.Contact.Custom" still gets vCard rendering; WriteHeader
					// is set in every branch.
					if (mapiMessage.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
					{
						mhtSaveOptions2.MhtFormatOptions = (MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderVCardInfo);
					}
					else if (mapiMessage.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
					{
						mhtSaveOptions2.MhtFormatOptions = (MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderCalendarEvent);
					}
					else if (mapiMessage.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
					{
						mhtSaveOptions2.MhtFormatOptions = (MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields);
					}
					else
					{
						mhtSaveOptions2.MhtFormatOptions = MhtFormatOptions.WriteHeader;
					}
					mapiMessage.Save(memoryStream2, mhtSaveOptions2);
					memoryStream2.Position = 0L;
					new Document(memoryStream2).Save(myFile, Aspose.Words.SaveFormat.Pdf);
					memoryStream2.Dispose();
					return;
				}
				if (Type == "Outlook")
				{
					// Each Outlook export writes to this same file name, so the previous temp file
					// is overwritten.
					string strTempFile = MainFormCustom.m_TempDirectory + "\\TempFile.mhtml";
					// item is dynamic, so MessageClass is resolved at runtime; because matching
					// uses Contains, "IPM.TaskRequest" must be tested before "IPM.Task", or task
					// requests would fall into the task branch, and any class not listed other
					// than journal or activity is saved as RDOMail.
					if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
					{
						(item as RDOMail).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
					{
						(item as RDOPostItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
					{
						(item as RDOContactItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
					{
						(item as RDODistListItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
					{
						(item as RDODocumentItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
					{
						(item as RDOAppointmentItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
					{
						(item as RDOMeetingItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
					{
						(item as RDONoteItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
					{
						(item as RDOTaskRequestItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
					{
						(item as RDOTaskItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
					{
						(item as RDOReportItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (!(item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper())))
					{
						(item as RDOMail).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else
					{
						(item as RDOJournalItem).SaveAs(strTempFile, rdoSaveAsType.olHTMLEmbeddedImages);
					}
					// If a file already exists at myFile, no PDF is written and nothing is
					// reported.
					if (!File.Exists(myFile))
					{
						new Document(strTempFile).Save(myFile, Aspose.Words.SaveFormat.Pdf);
						return;
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
				// End-of-stream errors and any message containing "Invalid" are only logged and
				// are not shown to the user.
				if (ex.Message != "Unable to read beyond the end of the stream." && !ex.Message.Contains("Invalid"))
				{
					// Invoke runs the message box on objTop's UI thread and blocks this caller
					// until the box is dismissed.
					objTop.Invoke(new Action(() =>
					{
						MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}));
				}
			}
		}
	}
}
