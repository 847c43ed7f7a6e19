// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). MailMessage and what hangs off it; the MIME work is MimeKit's.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mapi;
using MimeKit;

namespace Aspose.Email
{
    /// <summary>
    /// An Internet message. It wraps a MimeKit message; .eml, .emlx and .msg files can be loaded,
    /// and it can be saved as EML, MSG, MHTML or HTML.
    /// </summary>
    public class MailMessage
    {
        internal MailMessage(MimeMessage mime)
        {
            Mime = mime ?? throw new ArgumentNullException(nameof(mime));
            Attachments = new AttachmentCollection();
            foreach (MimeParts.Item item in MimeParts.Classify(mime))
            {
                if (!item.Inline)
                {
                    Attachments.Add(new Attachment(item.Name, item.MimeType, item.Data));
                }
            }
        }

        internal MimeMessage Mime { get; }

        /// <summary>The read flag an .emlx plist gives; null when the file says nothing.</summary>
        internal bool? ReadFlag { get; set; }

        /// <summary>The subject; an empty string when the message has none.</summary>
        public string Subject
        {
            get { return Mime.Subject ?? ""; }
            set { Mime.Subject = value; }
        }

        /// <summary>The Date header in local time; DateTime.MinValue when the message has none.</summary>
        public DateTime Date
        {
            get { return Util.Local(Mime.Date); }
            set { Mime.Date = value; }
        }

        /// <summary>The author (the From header, else the Sender header); null when there is none.</summary>
        public MailAddress From
        {
            get
            {
                MailboxAddress box = MimeParts.FirstMailbox(Mime.From) ?? Mime.Sender;
                return box == null ? null : new MailAddress(box.Name, box.Address);
            }
        }

        /// <summary>The attached files and messages (not the images the HTML body shows inline).</summary>
        public AttachmentCollection Attachments { get; }

        /// <summary>The body as plain text (made from the HTML body when there is no text part).</summary>
        public string Body
        {
            get { return Mime.TextBody ?? Util.HtmlToText(Mime.HtmlBody) ?? ""; }
        }

        /// <summary>The To addresses, separated by "; ".</summary>
        public string ToAddresses
        {
            get { return MimeParts.JoinAddresses(Mime.To); }
        }

        /// <summary>The Cc addresses, separated by "; ".</summary>
        public string CcAddresses
        {
            get { return MimeParts.JoinAddresses(Mime.Cc); }
        }

        /// <summary>The Bcc addresses, separated by "; ".</summary>
        public string BccAddresses
        {
            get { return MimeParts.JoinAddresses(Mime.Bcc); }
        }

        /// <summary>
        /// Loads an .eml, .emlx or .msg file. The options name the kind the caller expects; the
        /// file's first bytes decide, so a file with the wrong extension still loads.
        /// </summary>
        public static MailMessage Load(string path, LoadOptions options)
        {
            byte[] data = File.ReadAllBytes(Util.LocalPath(path));
            return FromBytes(data);
        }

        internal static MailMessage FromBytes(byte[] data)
        {
            switch (Util.Sniff(data))
            {
                case Util.FileKind.Msg:
                    return MsgFile.Read(data).ToMailMessage(new MailConversionOptions());
                case Util.FileKind.Emlx:
                    return FromEmlx(data);
                default:
                    using (var ms = new MemoryStream(data, false))
                    {
                        return new MailMessage(MimeMessage.Load(ms));
                    }
            }
        }

        /// <summary>
        /// An .emlx file: a line with the byte count, that many bytes of RFC 822 message, then an
        /// XML property list whose "flags" integer has the read flag in bit 0.
        /// </summary>
        private static MailMessage FromEmlx(byte[] data)
        {
            int newline = Array.IndexOf(data, (byte)'\n');
            string countText = Encoding.ASCII.GetString(data, 0, newline).Trim();
            int start = newline + 1;
            int count = int.Parse(countText);
            if (count < 0 || start + count > data.Length)
            {
                count = data.Length - start;
            }
            MailMessage message;
            using (var ms = new MemoryStream(data, start, count, false))
            {
                message = new MailMessage(MimeMessage.Load(ms));
            }
            string plist = Encoding.UTF8.GetString(data, start + count, data.Length - start - count);
            Match flags = Regex.Match(plist, @"<key>\s*flags\s*</key>\s*<integer>\s*(\d+)\s*</integer>");
            if (flags.Success && long.TryParse(flags.Groups[1].Value, out long value))
            {
                message.ReadFlag = (value & 1) != 0;
            }
            return message;
        }

        /// <summary>Saves to a file; HTML with ResourceRenderingMode.SaveToFile puts the images in a folder beside it.</summary>
        public void Save(string path, SaveOptions options)
        {
            path = Util.LocalPath(path);
            if (options is HtmlSaveOptions html)
            {
                Render.WriteHtmlFile(MapiMessage.FromMailMessage(this), path, html);
                return;
            }
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                Save(fs, options);
            }
        }

        /// <summary>Writes to a stream: EML (also for null options), MSG, MHTML or HTML.</summary>
        public void Save(Stream stream, SaveOptions options)
        {
            if (options is MsgSaveOptions)
            {
                MapiMessage.FromMailMessage(this).Save(stream, options);
            }
            else if (options is MhtSaveOptions mht)
            {
                Render.WriteMhtml(MapiMessage.FromMailMessage(this), stream, mht);
            }
            else if (options is HtmlSaveOptions html)
            {
                Render.WriteHtml(MapiMessage.FromMailMessage(this), stream, html);
            }
            else
            {
                WriteEml(stream);
            }
        }

        internal void WriteEml(Stream stream)
        {
            var format = FormatOptions.Default.Clone();
            format.NewLineFormat = NewLineFormat.Dos;
            Mime.WriteTo(format, stream);
        }
    }

    /// <summary>A sender's address.</summary>
    public class MailAddress
    {
        internal MailAddress(string name, string address)
        {
            Address = address ?? "";
            DisplayName = string.IsNullOrWhiteSpace(name) ? Address : name.Trim();
        }

        internal string Address { get; }

        /// <summary>The name, or the address itself when the message gives no name.</summary>
        public string DisplayName { get; set; }
    }

    public class AttachmentCollection : Collection<Attachment> { }

    /// <summary>One attachment of a MailMessage, with its decoded content.</summary>
    public class Attachment
    {
        private readonly byte[] data;

        internal Attachment(string name, string mimeType, byte[] data)
        {
            Name = name;
            MimeType = mimeType;
            this.data = data ?? new byte[0];
        }

        internal string MimeType { get; }

        internal byte[] Data
        {
            get { return data; }
        }

        public string Name { get; set; }

        /// <summary>A new read-only stream over the decoded content on every call.</summary>
        public Stream ContentStream
        {
            get { return new MemoryStream(data, false); }
        }

        public void Save(string path)
        {
            File.WriteAllBytes(Util.LocalPath(path), data);
        }

        public void Save(Stream stream)
        {
            stream.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// Sorts the leaf parts of a MIME message into body, attachments and inline resources (the
    /// images an HTML body shows through cid: links), and decodes them.
    /// </summary>
    internal static class MimeParts
    {
        internal sealed class Item
        {
            public string Name;
            public string MimeType;
            public string ContentId;
            public bool Inline;
            public byte[] Data;
            public MimeMessage Message;
        }

        internal static List<Item> Classify(MimeMessage message)
        {
            var items = new List<Item>();
            if (message.Body != null)
            {
                Walk(message.Body, null, items, new bool[2]);
            }
            return items;
        }

        // found[0]: a text body part was met; found[1]: an HTML one.
        private static void Walk(MimeEntity entity, Multipart parent, List<Item> items, bool[] found)
        {
            if (entity is Multipart multipart)
            {
                foreach (MimeEntity child in multipart)
                {
                    Walk(child, multipart, items, found);
                }
                return;
            }
            if (entity is MessagePart messagePart)
            {
                MimeMessage inner = messagePart.Message;
                byte[] bytes;
                using (var ms = new MemoryStream())
                {
                    if (inner != null)
                    {
                        inner.WriteTo(ms);
                    }
                    bytes = ms.ToArray();
                }
                string name = messagePart.ContentDisposition?.FileName ?? messagePart.ContentType.Name;
                if (string.IsNullOrEmpty(name))
                {
                    name = Util.SafeFileName(inner?.Subject, "message") + ".eml";
                }
                items.Add(new Item { Name = name, MimeType = "message/rfc822", Data = bytes, Message = inner });
                return;
            }
            if (!(entity is MimePart part))
            {
                return;
            }
            bool isText = part is TextPart text && (text.IsPlain || text.IsHtml);
            if (!part.IsAttachment && isText && part.FileName == null)
            {
                // A body part; a later text part of the same kind goes with the body too.
                return;
            }
            var item = new Item
            {
                Name = part.FileName,
                MimeType = part.ContentType.MimeType,
                ContentId = part.ContentId,
            };
            item.Inline = !part.IsAttachment && !isText && (parent is MultipartRelated || part.ContentId != null);
            using (var ms = new MemoryStream())
            {
                if (part.Content != null)
                {
                    part.Content.DecodeTo(ms);
                }
                item.Data = ms.ToArray();
            }
            if (string.IsNullOrEmpty(item.Name))
            {
                string ext;
                if (!MimeTypes.TryGetExtension(item.MimeType, out ext))
                {
                    ext = ".dat";
                }
                item.Name = (item.Inline ? "image" + (items.Count + 1) : "attachment" + (items.Count + 1)) + ext;
            }
            items.Add(item);
        }

        internal static MailboxAddress FirstMailbox(InternetAddressList list)
        {
            return list?.Mailboxes.FirstOrDefault();
        }

        internal static string JoinAddresses(InternetAddressList list)
        {
            return string.Join("; ", list.Mailboxes.Select(m => m.Address).Where(a => !string.IsNullOrEmpty(a)));
        }
    }
}
