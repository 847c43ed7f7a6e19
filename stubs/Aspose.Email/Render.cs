// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). The one HTML rendering of an item (a header block, then the body),
// used for HTML files and, wrapped by MimeKit as multipart/related, for MHTML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mapi;
using MimeKit;

namespace Aspose.Email
{
    /// <summary>
    /// Every writer goes through Build, which finds the attachments whose Content-ID the HTML body
    /// cites as cid: and hands each to a callback that supplies the address the page uses.
    /// WriteHtml and the embedding branch of WriteHtmlFile pass DataUrl, so images become base64
    /// data: addresses. SaveToFile writes each image once into a side folder, renaming clashes, and
    /// links to it. WriteMhtml passes null, keeping cid: links, and adds the collected images as
    /// MIME parts.
    /// </summary>
    internal static class Render
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        /// <summary>The rendered page and the inline images it links to by cid:.</summary>
        internal sealed class Page
        {
            public string Html;
            public List<MapiAttachment> Resources = new List<MapiAttachment>();
        }

        /// <summary>
        /// Renders the item. writeHeader adds the header block (From, Sent, To, Cc, Bcc when
        /// asked, Subject, and for contacts, appointments, tasks, journal entries and lists their
        /// main fields). The body is the HTML body, or the text body escaped in &lt;pre&gt;.
        /// resourceUrl turns an inline image into the address the page uses; null keeps cid:.
        /// </summary>
        internal static Page Build(MapiMessage message, bool writeHeader, bool showBcc, Func<MapiAttachment, string> resourceUrl)
        {
            var page = new Page();
            string header = writeHeader ? Header(message, showBcc) : "";
            string body = message.BodyHtml;

            foreach (MapiAttachment a in message.Attachments)
            {
                if (string.IsNullOrEmpty(a.ContentId) || string.IsNullOrEmpty(body))
                {
                    continue;
                }
                string cid = "cid:" + a.ContentId.Trim('<', '>');
                if (body.IndexOf(cid, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                page.Resources.Add(a);
                if (resourceUrl != null)
                {
                    body = Regex.Replace(body, Regex.Escape(cid), resourceUrl(a).Replace("$", "$$"), RegexOptions.IgnoreCase);
                }
            }

            string title = Util.Html(message.Subject);
            const string meta = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">";
            if (string.IsNullOrEmpty(body))
            {
                string pre = "<pre style=\"white-space:pre-wrap;font-family:Consolas,'Courier New',monospace;\">" + Util.Html(message.Body) + "</pre>";
                page.Html = "<!DOCTYPE html>\r\n<html><head>" + meta + "<title>" + title + "</title></head><body>\r\n" + header + pre + "\r\n</body></html>\r\n";
                return page;
            }

            // The page is written as UTF-8, so a charset the body declares is replaced.
            body = Regex.Replace(body, @"<meta[^>]*charset[^>]*>", "", RegexOptions.IgnoreCase);
            Match bodyTag = Regex.Match(body, @"<body[^>]*>", RegexOptions.IgnoreCase);
            if (bodyTag.Success)
            {
                body = body.Insert(bodyTag.Index + bodyTag.Length, "\r\n" + header);
                Match headTag = Regex.Match(body, @"<head[^>]*>", RegexOptions.IgnoreCase);
                Match htmlTag = Regex.Match(body, @"<html[^>]*>", RegexOptions.IgnoreCase);
                if (headTag.Success)
                {
                    body = body.Insert(headTag.Index + headTag.Length, meta);
                }
                else if (htmlTag.Success)
                {
                    body = body.Insert(htmlTag.Index + htmlTag.Length, "<head>" + meta + "<title>" + title + "</title></head>");
                }
                else
                {
                    body = "<html><head>" + meta + "<title>" + title + "</title></head>" + body + "</html>";
                }
                page.Html = body;
            }
            else
            {
                page.Html = "<!DOCTYPE html>\r\n<html><head>" + meta + "<title>" + title + "</title></head><body>\r\n" + header + body + "\r\n</body></html>\r\n";
            }
            return page;
        }

        private static string Header(MapiMessage message, bool showBcc)
        {
            var rows = new List<KeyValuePair<string, string>>();
            string from = message.SenderName;
            if (!string.IsNullOrEmpty(message.SenderEmailAddress) && message.SenderEmailAddress != message.SenderName)
            {
                from = string.IsNullOrEmpty(from) ? message.SenderEmailAddress : from + " <" + message.SenderEmailAddress + ">";
            }
            Add(rows, "From", from);
            Add(rows, "Sent", Util.FormatDate(message.DeliveryTime));
            Add(rows, "To", Recipients(message, MapiRecipientType.MAPI_TO));
            Add(rows, "Cc", Recipients(message, MapiRecipientType.MAPI_CC));
            if (showBcc)
            {
                Add(rows, "Bcc", Recipients(message, MapiRecipientType.MAPI_BCC));
            }
            Add(rows, "Subject", message.Subject);
            ItemFields(message, rows);

            var sb = new StringBuilder();
            sb.Append("<div class=\"message-header\" style=\"font-family:Arial,Helvetica,sans-serif;font-size:10pt;margin-bottom:12px;\">\r\n");
            sb.Append("<table cellspacing=\"0\" cellpadding=\"2\" style=\"border-collapse:collapse;\">\r\n");
            foreach (KeyValuePair<string, string> row in rows)
            {
                sb.Append("<tr><td style=\"font-weight:bold;vertical-align:top;padding-right:12px;white-space:nowrap;\">")
                  .Append(Util.Html(row.Key)).Append(":</td><td>")
                  .Append(Util.Html(row.Value).Replace("\r\n", "\n").Replace("\n", "<br>"))
                  .Append("</td></tr>\r\n");
            }
            sb.Append("</table>\r\n<hr>\r\n</div>\r\n");
            return sb.ToString();
        }

        private static void ItemFields(MapiMessage message, List<KeyValuePair<string, string>> rows)
        {
            IMapiMessageItem item = message.ToMapiMessageItem();
            if (item is MapiContact c)
            {
                Add(rows, "Full Name", c.DisplayName);
                Add(rows, "Company", c.CompanyName);
                Add(rows, "Job Title", c.JobTitle);
                Add(rows, "Department", c.Department);
                Add(rows, "E-mail", c.ElectronicAddresses?.Email1?.EmailAddress);
                Add(rows, "E-mail 2", c.ElectronicAddresses?.Email2?.EmailAddress);
                Add(rows, "E-mail 3", c.ElectronicAddresses?.Email3?.EmailAddress);
                Add(rows, "Business Phone", c.BusinessPhone);
                Add(rows, "Home Phone", c.HomePhone);
                Add(rows, "Mobile Phone", c.MobilePhone);
                Add(rows, "Business Address", c.BusinessAddress);
                Add(rows, "Home Address", c.HomeAddress);
            }
            else if (item is MapiCalendar cal)
            {
                Add(rows, "Location", cal.Location);
                Add(rows, "Start", Util.FormatDate(cal.StartDate));
                Add(rows, "End", Util.FormatDate(cal.EndDate));
                if (cal.IsRecurring)
                {
                    Add(rows, "Recurrence", "Recurring");
                }
                Add(rows, "Required Attendees", Recipients(message, MapiRecipientType.MAPI_TO));
                Add(rows, "Optional Attendees", Recipients(message, MapiRecipientType.MAPI_CC));
            }
            else if (item is MapiTask t)
            {
                Add(rows, "Start Date", Util.FormatDate(t.StartDate));
                Add(rows, "Due Date", Util.FormatDate(t.DueDate));
                Add(rows, "Status", t.Complete ? "Completed" : t.Status);
                if (t.PercentComplete.HasValue)
                {
                    Add(rows, "% Complete", Math.Round(t.PercentComplete.Value * 100) + "%");
                }
                Add(rows, "Owner", t.Owner);
            }
            else if (item is MapiJournal j)
            {
                Add(rows, "Entry Type", j.EntryType);
                Add(rows, "Start", Util.FormatDate(j.StartTime));
                Add(rows, "End", Util.FormatDate(j.EndTime));
            }
            else if (item is MapiDistributionList d)
            {
                Add(rows, "Members", string.Join("; ", d.Members.Select(m => Person(m.DisplayName, m.EmailAddress))));
            }
        }

        private static void Add(List<KeyValuePair<string, string>> rows, string label, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                rows.Add(new KeyValuePair<string, string>(label, value.Trim()));
            }
        }

        private static string Recipients(MapiMessage message, MapiRecipientType type)
        {
            return string.Join("; ", message.Recipients.Where(r => r.RecipientType == type).Select(r => Person(r.DisplayName, r.EmailAddress)));
        }

        private static string Person(string name, string address)
        {
            if (string.IsNullOrEmpty(address) || name == address)
            {
                return string.IsNullOrEmpty(name) ? address ?? "" : name;
            }
            return string.IsNullOrEmpty(name) ? address : name + " <" + address + ">";
        }

        private static bool HtmlHeader(HtmlSaveOptions options)
        {
            return (options.HtmlFormatOptions & HtmlFormatOptions.WriteHeader) != 0;
        }

        private static bool HtmlBcc(HtmlSaveOptions options)
        {
            return (options.HtmlFormatOptions & HtmlFormatOptions.WriteCompleteBccEmailAddress) != 0;
        }

        /// <summary>HTML to a stream: inline images become data: addresses.</summary>
        internal static void WriteHtml(MapiMessage message, Stream output, HtmlSaveOptions options)
        {
            Page page = Build(message, HtmlHeader(options), HtmlBcc(options), DataUrl);
            byte[] bytes = Utf8.GetBytes(page.Html);
            output.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// HTML to a file. With ResourceRenderingMode.SaveToFile the inline images go into the
        /// folder "name_files" beside the file and the page links to them; else they are embedded.
        /// </summary>
        internal static void WriteHtmlFile(MapiMessage message, string path, HtmlSaveOptions options)
        {
            Page page;
            if (options.ResourceRenderingMode == ResourceRenderingMode.SaveToFile)
            {
                string folderName = Path.GetFileNameWithoutExtension(path) + "_files";
                string folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), folderName);
                var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var written = new Dictionary<MapiAttachment, string>();
                page = Build(message, HtmlHeader(options), HtmlBcc(options), a =>
                {
                    if (!written.TryGetValue(a, out string url))
                    {
                        string name = Util.SafeFileName(a.LongFileName ?? a.FileName, "image");
                        string candidate = name;
                        int n = 2;
                        while (!used.Add(candidate))
                        {
                            candidate = Path.GetFileNameWithoutExtension(name) + "_" + n + Path.GetExtension(name);
                            n++;
                        }
                        Directory.CreateDirectory(folder);
                        File.WriteAllBytes(Path.Combine(folder, candidate), a.BinaryData ?? new byte[0]);
                        url = Uri.EscapeDataString(folderName) + "/" + Uri.EscapeDataString(candidate);
                        written[a] = url;
                    }
                    return url;
                });
            }
            else
            {
                page = Build(message, HtmlHeader(options), HtmlBcc(options), DataUrl);
            }
            File.WriteAllText(path, page.Html, Utf8);
        }

        private static string DataUrl(MapiAttachment a)
        {
            string type = string.IsNullOrEmpty(a.MimeTag) ? MimeTypes.GetMimeType(a.LongFileName ?? a.FileName ?? "x.bin") : a.MimeTag;
            return "data:" + type + ";base64," + Convert.ToBase64String(a.BinaryData ?? new byte[0]);
        }

        /// <summary>
        /// MHTML: a MIME message (MimeKit) whose body is multipart/related with the rendered HTML
        /// first and the inline images after it, each under its Content-ID.
        /// </summary>
        internal static void WriteMhtml(MapiMessage message, Stream output, MhtSaveOptions options)
        {
            bool header = (options.MhtFormatOptions & MhtFormatOptions.WriteHeader) != 0;
            Page page = Build(message, header, false, null);

            var mime = new MimeMessage();
            if (!string.IsNullOrEmpty(message.SenderEmailAddress))
            {
                string name = message.SenderName == message.SenderEmailAddress ? "" : message.SenderName;
                mime.From.Add(new MailboxAddress(name ?? "", message.SenderEmailAddress));
            }
            mime.Subject = message.Subject ?? "";
            if (message.DeliveryTime != DateTime.MinValue)
            {
                mime.Date = message.DeliveryTime;
            }
            var html = new TextPart("html") { Text = page.Html };
            html.ContentType.Charset = "utf-8";
            html.ContentTransferEncoding = ContentEncoding.QuotedPrintable;
            var related = new MultipartRelated();
            related.Add(html);
            related.Root = html;
            foreach (MapiAttachment a in page.Resources)
            {
                string type = string.IsNullOrEmpty(a.MimeTag) ? MimeTypes.GetMimeType(a.LongFileName ?? "x.bin") : a.MimeTag;
                var part = new MimePart(ContentType.Parse(type))
                {
                    Content = new MimeContent(new MemoryStream(a.BinaryData ?? new byte[0], false)),
                    ContentId = a.ContentId.Trim('<', '>'),
                    ContentTransferEncoding = ContentEncoding.Base64,
                    ContentDisposition = new ContentDisposition(ContentDisposition.Inline) { FileName = a.LongFileName ?? a.FileName },
                };
                related.Add(part);
            }
            mime.Body = related;
            var format = FormatOptions.Default.Clone();
            format.NewLineFormat = NewLineFormat.Dos;
            mime.WriteTo(format, output);
        }
    }
}
