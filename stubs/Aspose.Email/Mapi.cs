// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). MAPI messages, their parts and the Outlook item kinds: an own model,
// filled from .msg files (MsgReader) or MIME messages (MimeKit), written through MsgKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;

namespace Aspose.Email.Mapi
{
    public interface IMapiMessageItem { }

    /// <summary>
    /// An Outlook item (mail, contact, appointment, task, journal entry, distribution list...)
    /// with its recipients, attachments and string properties.
    /// </summary>
    public class MapiMessage : IMapiMessageItem
    {
        public string MessageClass { get; set; } = "IPM.Note";
        public string Subject { get; set; } = "";

        /// <summary>The sender's name, or the sender's address when the item gives no name.</summary>
        public string SenderName { get; set; } = "";

        /// <summary>The sender's e-mail address (empty when unknown).</summary>
        public string SenderEmailAddress { get; set; } = "";

        /// <summary>When the item was delivered (else sent, else created), local time; MinValue when unknown.</summary>
        public DateTime DeliveryTime { get; set; }

        /// <summary>The body as plain text (made from the HTML or RTF body when the item has no text body).</summary>
        public string Body { get; set; } = "";

        /// <summary>The HTML body; null when the item has none.</summary>
        public string BodyHtml { get; set; }

        /// <summary>The read flag of a .msg or .emlx; true when the source does not say.</summary>
        public bool IsRead { get; set; } = true;

        public MapiRecipientCollection Recipients { get; set; } = new MapiRecipientCollection();
        public MapiAttachmentCollection Attachments { get; set; } = new MapiAttachmentCollection();
        public MapiPropertyCollection Properties { get; set; } = new MapiPropertyCollection();

        // The kind-specific parts, filled when loading; ToMapiMessageItem hands out the one that
        // fits the message class.
        internal MapiContact Contact { get; set; }
        internal MapiCalendar Calendar { get; set; }
        internal MapiTask Task { get; set; }
        internal MapiJournal Journal { get; set; }
        internal MapiDistributionList DistributionList { get; set; }

        // The MIME message this one was made from, kept so that EML output stays faithful.
        internal MimeMessage SourceMime { get; set; }

        /// <summary>
        /// Loads a .msg (MsgReader), an .eml or an .emlx (MimeKit). The file's first bytes decide
        /// its kind; the options only say what the caller expects.
        /// </summary>
        public static MapiMessage Load(string path, LoadOptions options)
        {
            byte[] data = File.ReadAllBytes(Util.LocalPath(path));
            if (Util.Sniff(data) == Util.FileKind.Msg)
            {
                return MsgFile.Read(data);
            }
            return FromMailMessage(MailMessage.FromBytes(data));
        }

        /// <summary>Makes an IPM.Note from an Internet message.</summary>
        public static MapiMessage FromMailMessage(MailMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            MimeMessage mime = message.Mime;
            var result = new MapiMessage();
            result.SourceMime = mime;
            result.MessageClass = "IPM.Note";
            result.Subject = mime.Subject ?? "";
            MailboxAddress author = MimeParts.FirstMailbox(mime.From) ?? mime.Sender;
            MailboxAddress sender = mime.Sender ?? author;
            result.SenderEmailAddress = author?.Address ?? "";
            result.SenderName = author == null ? "" : (string.IsNullOrWhiteSpace(author.Name) ? author.Address : author.Name.Trim());
            result.DeliveryTime = message.Date;
            result.BodyHtml = mime.HtmlBody;
            result.Body = mime.TextBody ?? Util.HtmlToText(mime.HtmlBody) ?? "";
            result.IsRead = message.ReadFlag ?? true;
            AddRecipients(result, mime.To, MapiRecipientType.MAPI_TO);
            AddRecipients(result, mime.Cc, MapiRecipientType.MAPI_CC);
            AddRecipients(result, mime.Bcc, MapiRecipientType.MAPI_BCC);
            foreach (MimeParts.Item item in MimeParts.Classify(mime))
            {
                var attachment = new MapiAttachment
                {
                    LongFileName = item.Name,
                    FileName = item.Name,
                    DisplayName = item.Name,
                    MimeTag = item.MimeType,
                    ContentId = item.ContentId,
                    IsInline = item.Inline,
                    BinaryData = item.Data,
                };
                if (item.Message != null)
                {
                    attachment.Content = FromMailMessage(new MailMessage(item.Message));
                }
                result.Attachments.Add(attachment);
            }

            MapiPropertyCollection p = result.Properties;
            p.SetString(0x001A, result.MessageClass);
            p.SetString(0x0037, result.Subject);
            p.SetString(0x0042, result.SenderName);
            p.SetString(0x0065, result.SenderEmailAddress);
            p.SetString(0x5D02, result.SenderEmailAddress);
            p.SetString(0x0C1A, sender == null ? null : (string.IsNullOrWhiteSpace(sender.Name) ? sender.Address : sender.Name));
            p.SetString(0x0C1F, sender?.Address);
            p.SetString(0x5D01, sender?.Address);
            p.SetString(0x0E04, result.DisplayList(MapiRecipientType.MAPI_TO));
            p.SetString(0x0E03, result.DisplayList(MapiRecipientType.MAPI_CC));
            p.SetString(0x0E02, result.DisplayList(MapiRecipientType.MAPI_BCC));
            p.SetString(0x1035, mime.MessageId == null ? null : "<" + mime.MessageId + ">");
            string deliveredTo = mime.Headers["Delivered-To"] ?? mime.Headers["X-Original-To"];
            if (!string.IsNullOrWhiteSpace(deliveredTo))
            {
                p.SetString(0x0076, deliveredTo.Trim());
            }
            return result;
        }

        private static void AddRecipients(MapiMessage message, InternetAddressList list, MapiRecipientType type)
        {
            foreach (MailboxAddress box in list.Mailboxes)
            {
                message.Recipients.Add(new MapiRecipient
                {
                    EmailAddress = box.Address,
                    DisplayName = string.IsNullOrWhiteSpace(box.Name) ? box.Address : box.Name.Trim(),
                    RecipientType = type,
                });
            }
        }

        /// <summary>The names of the recipients of one kind joined by "; ", as PR_DISPLAY_TO holds them.</summary>
        internal string DisplayList(MapiRecipientType type)
        {
            return string.Join("; ", Recipients.Where(r => r.RecipientType == type)
                .Select(r => string.IsNullOrEmpty(r.DisplayName) ? r.EmailAddress : r.DisplayName)
                .Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// An Internet message with the same content. A message that came from MIME gives back
        /// that MIME message; others are built: text and HTML bodies, inline images as linked
        /// resources, attachments (an attached item as message/rfc822).
        /// </summary>
        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            if (SourceMime != null)
            {
                return new MailMessage(SourceMime) { ReadFlag = IsRead };
            }
            var mime = new MimeMessage();
            if (!string.IsNullOrEmpty(SenderEmailAddress) || !string.IsNullOrEmpty(SenderName))
            {
                string name = SenderName == SenderEmailAddress ? "" : SenderName;
                mime.From.Add(new MailboxAddress(name ?? "", SenderEmailAddress ?? ""));
            }
            foreach (MapiRecipient r in Recipients)
            {
                string name = r.DisplayName == r.EmailAddress ? "" : (r.DisplayName ?? "");
                var box = new MailboxAddress(name, r.EmailAddress ?? "");
                if (r.RecipientType == MapiRecipientType.MAPI_CC)
                {
                    mime.Cc.Add(box);
                }
                else if (r.RecipientType == MapiRecipientType.MAPI_BCC)
                {
                    mime.Bcc.Add(box);
                }
                else
                {
                    mime.To.Add(box);
                }
            }
            mime.Subject = Subject ?? "";
            if (DeliveryTime != DateTime.MinValue)
            {
                mime.Date = DeliveryTime;
            }
            string messageId = Properties.GetString(0x1035);
            if (!string.IsNullOrWhiteSpace(messageId))
            {
                mime.MessageId = messageId.Trim().Trim('<', '>');
            }
            var builder = new BodyBuilder();
            builder.TextBody = Body ?? "";
            if (!string.IsNullOrEmpty(BodyHtml))
            {
                builder.HtmlBody = BodyHtml;
            }
            foreach (MapiAttachment a in Attachments)
            {
                string name = a.LongFileName ?? a.FileName ?? a.DisplayName ?? "attachment";
                if (a.Content is MapiMessage inner)
                {
                    if (name.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                    {
                        name = name.Substring(0, name.Length - 4) + ".eml";
                    }
                    var part = new MessagePart { Message = inner.ToMailMessage(options).Mime };
                    part.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment) { FileName = name };
                    builder.Attachments.Add(part);
                    continue;
                }
                byte[] data = a.BinaryData ?? new byte[0];
                ContentType type = ContentType.Parse(string.IsNullOrEmpty(a.MimeTag) ? MimeTypes.GetMimeType(name) : a.MimeTag);
                if (a.IsInline && !string.IsNullOrEmpty(a.ContentId) && builder.HtmlBody != null)
                {
                    MimeEntity linked = builder.LinkedResources.Add(name, data, type);
                    linked.ContentId = a.ContentId;
                }
                else
                {
                    builder.Attachments.Add(name, data, type);
                }
            }
            mime.Body = builder.ToMessageBody();
            return new MailMessage(mime) { ReadFlag = IsRead };
        }

        /// <summary>
        /// The item as its kind: MapiContact (IPM.Contact), MapiCalendar (IPM.Appointment),
        /// MapiTask (IPM.Task), MapiJournal (IPM.Activity), MapiDistributionList (IPM.DistList),
        /// or the message itself for any other class.
        /// </summary>
        public IMapiMessageItem ToMapiMessageItem()
        {
            string cls = (MessageClass ?? "").ToUpperInvariant();
            if (cls.StartsWith("IPM.CONTACT", StringComparison.Ordinal))
            {
                return Contact ?? (Contact = new MapiContact { DisplayName = Subject });
            }
            if (cls.StartsWith("IPM.APPOINTMENT", StringComparison.Ordinal))
            {
                if (Calendar == null)
                {
                    Calendar = MapiCalendar.FromMessage(this, null);
                }
                return Calendar;
            }
            if (cls.StartsWith("IPM.TASK", StringComparison.Ordinal) && !cls.StartsWith("IPM.TASKREQUEST", StringComparison.Ordinal))
            {
                if (Task == null)
                {
                    Task = MapiTask.FromMessage(this);
                }
                return Task;
            }
            if (cls.StartsWith("IPM.ACTIVITY", StringComparison.Ordinal))
            {
                if (Journal == null)
                {
                    Journal = new MapiJournal();
                    Journal.Recipients.AddRange(Recipients);
                }
                return Journal;
            }
            if (cls.StartsWith("IPM.DISTLIST", StringComparison.Ordinal))
            {
                if (DistributionList == null)
                {
                    DistributionList = MapiDistributionList.FromRecipients(Recipients);
                }
                return DistributionList;
            }
            return this;
        }

        /// <summary>Saves to a file: EML, MSG (Unicode), MHTML or HTML, as the options say.</summary>
        public void Save(string path, SaveOptions options)
        {
            path = Util.LocalPath(path);
            if (options is HtmlSaveOptions html)
            {
                Render.WriteHtmlFile(this, path, html);
                return;
            }
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                Save(fs, options);
            }
        }

        /// <summary>Writes to a stream: MSG (also for null options), EML, MHTML or HTML.</summary>
        public void Save(Stream stream, SaveOptions options)
        {
            if (options is EmlSaveOptions)
            {
                ToMailMessage(new MailConversionOptions()).WriteEml(stream);
            }
            else if (options is MhtSaveOptions mht)
            {
                Render.WriteMhtml(this, stream, mht);
            }
            else if (options is HtmlSaveOptions html)
            {
                Render.WriteHtml(this, stream, html);
            }
            else
            {
                MsgFile.Write(this, stream);
            }
        }

        /// <summary>The .msg bytes of this item.</summary>
        internal byte[] ToMsgBytes()
        {
            using (var ms = new MemoryStream())
            {
                MsgFile.Write(this, ms);
                return ms.ToArray();
            }
        }
    }

    public class MailConversionOptions
    {
        public bool KeepOriginalEmailAddresses { get; set; }
        public bool PreserveEmbeddedMessageFormat { get; set; }
        public bool PreserveRtfContent { get; set; }
    }

    public class MapiRecipient
    {
        public string EmailAddress { get; set; }
        public MapiRecipientType RecipientType { get; set; }
        internal string DisplayName { get; set; }
    }

    public enum MapiRecipientType { MAPI_ORIG = 0, MAPI_TO = 1, MAPI_CC = 2, MAPI_BCC = 3 }

    public class MapiRecipientCollection : List<MapiRecipient> { }

    /// <summary>An attachment: a file's bytes, or an attached item (Content is then its MapiMessage).</summary>
    public class MapiAttachment
    {
        private byte[] binaryData;

        public string LongFileName { get; set; }
        public string FileName { get; set; }
        public string DisplayName { get; set; }
        public string MimeTag { get; set; }

        /// <summary>The content; for an attached item, its .msg bytes (made when first asked for).</summary>
        public byte[] BinaryData
        {
            get
            {
                if (binaryData == null && Content is MapiMessage inner)
                {
                    binaryData = inner.ToMsgBytes();
                }
                return binaryData;
            }
            set
            {
                binaryData = value;
            }
        }

        /// <summary>Not null when there is content: the attached item's MapiMessage, else the bytes.</summary>
        public object Content
        {
            get { return content ?? binaryData; }
            set { content = value; }
        }

        private object content;

        internal string ContentId { get; set; }
        internal bool IsInline { get; set; }

        public void Save(string path)
        {
            File.WriteAllBytes(Util.LocalPath(path), BinaryData ?? new byte[0]);
        }

        public void Save(Stream stream)
        {
            byte[] data = BinaryData ?? new byte[0];
            stream.Write(data, 0, data.Length);
        }
    }

    public class MapiAttachmentCollection : List<MapiAttachment> { }

    /// <summary>
    /// Properties looked up by tag (id &lt;&lt; 16 | type); an absent tag reads as null. A string
    /// property is held under both string types: 001F as UTF-16LE bytes, 001E as the bytes of
    /// Encoding.Default (the callers decode it so).
    /// </summary>
    public class MapiPropertyCollection
    {
        private readonly Dictionary<long, MapiProperty> items = new Dictionary<long, MapiProperty>();

        public MapiProperty this[long tag]
        {
            get { return items.TryGetValue(tag, out MapiProperty p) ? p : null; }
            set { if (value == null) items.Remove(tag); else items[tag] = value; }
        }

        internal void SetString(int id, string value)
        {
            long unicode = ((long)id << 16) | 0x001F;
            long ansi = ((long)id << 16) | 0x001E;
            if (string.IsNullOrEmpty(value))
            {
                items.Remove(unicode);
                items.Remove(ansi);
                return;
            }
            items[unicode] = new MapiProperty { Data = Encoding.Unicode.GetBytes(value) };
            items[ansi] = new MapiProperty { Data = Encoding.Default.GetBytes(value) };
        }

        internal string GetString(int id)
        {
            MapiProperty p = this[((long)id << 16) | 0x001F];
            return p?.Data == null ? null : Encoding.Unicode.GetString(p.Data).TrimEnd('\0');
        }

        /// <summary>The ids of the string properties held.</summary>
        internal IEnumerable<int> StringIds
        {
            get { return items.Keys.Where(k => (k & 0xFFFF) == 0x001F).Select(k => (int)(k >> 16)).ToList(); }
        }
    }

    public class MapiProperty
    {
        public byte[] Data { get; set; }
    }

    // Property tags (id << 16 | type) as MS-OXPROPS gives them; 001E = string8, 001F = unicode.
    public static class MapiPropertyTag
    {
        public const long PR_SENT_REPRESENTING_EMAIL_ADDRESS_W = 0x0065001F;
        public const long PR_RECEIVED_BY_EMAIL_ADDRESS_W = 0x0076001F;
        public const long PR_RCVD_REPRESENTING_EMAIL_ADDRESS = 0x0078001E;
        public const long PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W = 0x0078001F;
        public const long PR_SENDER_EMAIL_ADDRESS_W = 0x0C1F001F;
        public const long PR_DISPLAY_BCC_W = 0x0E02001F;
        public const long PR_DISPLAY_CC_W = 0x0E03001F;
        public const long PR_DISPLAY_TO_W = 0x0E04001F;
        public const long PR_SENT_REPRESENTING_SMTP_ADDRESS_W = 0x5D02001F;
    }

    /// <summary>A contact: names, company, e-mail addresses, phones and postal addresses.</summary>
    public class MapiContact : IMapiMessageItem
    {
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; set; } = new MapiContactElectronicAddressPropertySet();

        /// <summary>The full name as the contact shows it.</summary>
        public string DisplayName { get; set; }

        internal string GivenName { get; set; }
        internal string MiddleName { get; set; }
        internal string Surname { get; set; }
        internal string CompanyName { get; set; }
        internal string JobTitle { get; set; }
        internal string Department { get; set; }
        internal string BusinessPhone { get; set; }
        internal string HomePhone { get; set; }
        internal string MobilePhone { get; set; }
        internal string BusinessAddress { get; set; }
        internal string HomeAddress { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress Email1 { get; set; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email2 { get; set; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email3 { get; set; } = new MapiContactElectronicAddress();
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }
        internal string DisplayName { get; set; }
    }

    /// <summary>An appointment: time, place and who comes.</summary>
    public class MapiCalendar : IMapiMessageItem
    {
        public MapiRecipient Organizer { get; set; } = new MapiRecipient();
        public MapiRecipientCollection Recipients { get; set; } = new MapiRecipientCollection();
        public MapiCalendarAttendees Attendees { get; set; } = new MapiCalendarAttendees();

        /// <summary>Start, local time; MinValue when unknown.</summary>
        public DateTime StartDate { get; set; }

        /// <summary>End, local time; MinValue when unknown.</summary>
        public DateTime EndDate { get; set; }

        public string Location { get; set; }
        public bool IsRecurring { get; set; }

        internal bool AllDay { get; set; }

        internal static MapiCalendar FromMessage(MapiMessage message, string organizerName)
        {
            var calendar = new MapiCalendar();
            calendar.Organizer = new MapiRecipient
            {
                EmailAddress = message.SenderEmailAddress,
                DisplayName = organizerName ?? message.SenderName,
                RecipientType = MapiRecipientType.MAPI_ORIG,
            };
            calendar.Recipients.AddRange(message.Recipients);
            calendar.Attendees.AppointmentRecipients.AddRange(message.Recipients);
            return calendar;
        }
    }

    public class MapiCalendarAttendees
    {
        public MapiRecipientCollection AppointmentRecipients { get; set; } = new MapiRecipientCollection();
    }

    /// <summary>A task: dates, progress and owner.</summary>
    public class MapiTask : IMapiMessageItem
    {
        public MapiRecipientCollection Recipients { get; set; } = new MapiRecipientCollection();
        public MapiTaskUsers Users { get; set; } = new MapiTaskUsers();

        /// <summary>Start, local time; MinValue when unknown.</summary>
        public DateTime StartDate { get; set; }

        /// <summary>Due date, local time; MinValue when unknown.</summary>
        public DateTime DueDate { get; set; }

        internal string Status { get; set; }
        internal double? PercentComplete { get; set; }
        internal bool Complete { get; set; }
        internal string Owner { get; set; }

        internal static MapiTask FromMessage(MapiMessage message)
        {
            var task = new MapiTask();
            task.Recipients.AddRange(message.Recipients);
            task.Users.Attendees.AddRange(message.Recipients);
            return task;
        }
    }

    public class MapiTaskUsers
    {
        public MapiRecipientCollection Attendees { get; set; } = new MapiRecipientCollection();
    }

    /// <summary>A journal entry.</summary>
    public class MapiJournal : IMapiMessageItem
    {
        public MapiRecipientCollection Recipients { get; set; } = new MapiRecipientCollection();

        internal string EntryType { get; set; }
        internal DateTime StartTime { get; set; }
        internal DateTime EndTime { get; set; }
    }

    /// <summary>A distribution list and its members.</summary>
    public class MapiDistributionList : IMapiMessageItem
    {
        public MapiDistributionListMemberCollection Members { get; set; } = new MapiDistributionListMemberCollection();

        internal static MapiDistributionList FromRecipients(IEnumerable<MapiRecipient> recipients)
        {
            var list = new MapiDistributionList();
            foreach (MapiRecipient r in recipients)
            {
                list.Members.Add(new MapiDistributionListMember { EmailAddress = r.EmailAddress, DisplayName = r.DisplayName });
            }
            return list;
        }
    }

    public class MapiDistributionListMemberCollection : List<MapiDistributionListMember> { }

    public class MapiDistributionListMember
    {
        public string EmailAddress { get; set; }
        internal string DisplayName { get; set; }
    }
}
