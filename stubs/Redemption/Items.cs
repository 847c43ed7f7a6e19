// Part of a stand-in for Redemption written for this project from its callers (Redemption over
// Outlook: profiles are folders on disk, see README.md). It is not the maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Aspose.Email;
using Aspose.Email.Mapi;

namespace Redemption
{
    public interface IRDOMail
    {
        void SaveAs(string path, object type);
    }

    public interface IRDOPostItem : IRDOMail { }
    public interface IRDOContactItem : IRDOMail { }
    public interface IRDODistListItem : IRDOMail { }
    public interface IRDODocumentItem : IRDOMail { }
    public interface IRDOAppointmentItem : IRDOMail { }
    public interface IRDOMeetingItem : IRDOMail { }
    public interface IRDONoteItem : IRDOMail { }
    public interface IRDOTaskRequestItem : IRDOMail { }
    public interface IRDOTaskItem : IRDOMail { }
    public interface IRDOReportItem : IRDOMail { }
    public interface IRDOJournalItem : IRDOMail { }

    /// <summary>
    /// An item of a mail folder: a .msg or .eml file, read through the Aspose.Email stand-in
    /// (MapiMessage). RDOItems and RDOStore.GetMessageFromID return the subclass that fits the
    /// item's message class; RDOMail itself serves IPM.Note and any class without a subclass.
    /// </summary>
    public class RDOMail : IRDOMail
    {
        private string sourcePath;
        private MapiMessage message;

        internal RDOMail()
        {
        }

        public string EntryID { get; private set; }
        public string MessageClass { get; private set; }
        public string Subject { get; private set; }
        public string SenderName { get; private set; }

        /// <summary>The sender's address; null when the item names none.</summary>
        public string SenderEmailAddress { get; private set; }

        /// <summary>The sender as an SMTP address entry; null when the item names no sender.</summary>
        public RDOAddressEntry Sender { get; private set; }

        /// <summary>The delivery time the item carries.</summary>
        public DateTime ReceivedTime { get; private set; }

        /// <summary>The delivery time, or the file's last write time when the item has none.</summary>
        public DateTime CreationTime { get; private set; }

        public RDOAttachments Attachments { get; private set; }
        public RDORecipients Recipients { get; private set; }

        // Loads the item file and builds the object of the fitting subclass.
        internal static RDOMail Open(string path, string entryId)
        {
            bool isMsg = IsMsg(path);
            MapiMessage message = MapiMessage.Load(path, isMsg ? (LoadOptions)new MsgLoadOptions() : new EmlLoadOptions());
            string messageClass = string.IsNullOrWhiteSpace(message.MessageClass) ? "IPM.Note" : message.MessageClass.Trim();
            RDOMail item = Create(messageClass);
            item.sourcePath = path;
            item.message = message;
            item.EntryID = entryId;
            item.MessageClass = messageClass;
            item.Subject = message.Subject ?? "";
            item.SenderName = message.SenderName ?? "";
            item.SenderEmailAddress = !string.IsNullOrWhiteSpace(message.SenderEmailAddress) ? message.SenderEmailAddress.Trim()
                : FirstText(message, MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W, MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W,
                    MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W);
            if (item.SenderEmailAddress != null)
            {
                item.Sender = new RDOAddressEntry(item.SenderEmailAddress);
            }
            item.ReceivedTime = message.DeliveryTime;
            item.CreationTime = message.DeliveryTime != default(DateTime) ? message.DeliveryTime : File.GetLastWriteTime(path);
            item.Attachments = new RDOAttachments(message.Attachments);
            item.Recipients = new RDORecipients(message.Recipients);
            item.Read(message);
            return item;
        }

        // The subclass for a message class: the class itself or one derived from it
        // ("IPM.Schedule.Meeting.Request" is a meeting item, "REPORT.IPM.Note.NDR" a report).
        private static RDOMail Create(string messageClass)
        {
            if (Is(messageClass, "IPM.Post")) return new RDOPostItem();
            if (Is(messageClass, "IPM.Contact")) return new RDOContactItem();
            if (Is(messageClass, "IPM.DistList")) return new RDODistListItem();
            if (Is(messageClass, "IPM.Document")) return new RDODocumentItem();
            if (Is(messageClass, "IPM.Appointment")) return new RDOAppointmentItem();
            if (Is(messageClass, "IPM.Schedule.Meeting")) return new RDOMeetingItem();
            if (Is(messageClass, "IPM.StickyNote")) return new RDONoteItem();
            if (Is(messageClass, "IPM.TaskRequest")) return new RDOTaskRequestItem();
            if (Is(messageClass, "IPM.Task")) return new RDOTaskItem();
            if (Is(messageClass, "REPORT")) return new RDOReportItem();
            if (Is(messageClass, "IPM.Activity")) return new RDOJournalItem();
            return new RDOMail();
        }

        private static bool Is(string messageClass, string baseClass)
        {
            return string.Equals(messageClass, baseClass, StringComparison.OrdinalIgnoreCase)
                || messageClass.StartsWith(baseClass + ".", StringComparison.OrdinalIgnoreCase);
        }

        // Lets a subclass read what only its kind of item carries.
        internal virtual void Read(MapiMessage message)
        {
        }

        /// <summary>
        /// Writes the item to path: rdoSaveAsType.olMSGUnicode as .msg, olRFC822 as an RFC 822
        /// .eml, olHTMLEmbeddedImages as HTML and olMHTMLWithAddresses as MHTML, each with a
        /// header block. An item kept in the asked file format is copied as it is.
        /// </summary>
        public void SaveAs(string path, object type)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("SaveAs needs a file path.", nameof(path));
            }
            switch (SaveType(type))
            {
                case rdoSaveAsType.olMSGUnicode:
                    if (IsMsg(sourcePath))
                    {
                        CopyTo(path);
                    }
                    else
                    {
                        message.Save(path, SaveOptions.DefaultMsgUnicode);
                    }
                    break;
                case rdoSaveAsType.olRFC822:
                    if (IsMsg(sourcePath))
                    {
                        message.Save(path, SaveOptions.DefaultEml);
                    }
                    else
                    {
                        CopyTo(path);
                    }
                    break;
                case rdoSaveAsType.olHTMLEmbeddedImages:
                    message.Save(path, new HtmlSaveOptions
                    {
                        MailMessageSaveType = MailMessageSaveType.HtmlFormat,
                        HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlExtras()
                    });
                    break;
                case rdoSaveAsType.olMHTMLWithAddresses:
                    message.Save(path, new MhtSaveOptions
                    {
                        MailMessageSaveType = MailMessageSaveType.MHtmlFormat,
                        MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtExtras()
                    });
                    break;
            }
        }

        // What HTML and MHTML show besides the header for an item kind.
        internal virtual HtmlFormatOptions HtmlExtras()
        {
            return HtmlFormatOptions.None;
        }

        internal virtual MhtFormatOptions MhtExtras()
        {
            return MhtFormatOptions.None;
        }

        private static rdoSaveAsType SaveType(object type)
        {
            if (type is rdoSaveAsType known)
            {
                return known;
            }
            if (type != null && !(type is string) && Enum.IsDefined(typeof(rdoSaveAsType), Convert.ToInt32(type)))
            {
                return (rdoSaveAsType)Convert.ToInt32(type);
            }
            throw new ArgumentException("SaveAs supports olMSGUnicode, olRFC822, olHTMLEmbeddedImages and olMHTMLWithAddresses, not \"" + type + "\".", nameof(type));
        }

        private void CopyTo(string path)
        {
            if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(sourcePath), StringComparison.Ordinal))
            {
                File.Copy(sourcePath, path, true);
            }
        }

        private static bool IsMsg(string path)
        {
            return string.Equals(Path.GetExtension(path), ".msg", StringComparison.OrdinalIgnoreCase);
        }

        // The first of the given text properties that the message has (the _W tags hold UTF-16LE
        // text), or null.
        private static string FirstText(MapiMessage message, params long[] tags)
        {
            foreach (long tag in tags)
            {
                MapiProperty property = message.Properties[tag];
                if (property != null && property.Data != null)
                {
                    Encoding encoding = (tag & 0xFFFF) == 0x001F ? Encoding.Unicode : Encoding.UTF8;
                    string text = encoding.GetString(property.Data).TrimEnd('\0').Trim();
                    if (text.Length > 0)
                    {
                        return text;
                    }
                }
            }
            return null;
        }

        // The Outlook item the message holds (contact, calendar, task, distribution list), or
        // null when the stand-in cannot turn it into one: the item then keeps only what the
        // message itself carries.
        internal static IMapiMessageItem ItemOf(MapiMessage message)
        {
            try
            {
                return message.ToMapiMessageItem();
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Adds recipients that the Outlook item lists when the message itself lists none.
        internal void AddRecipientsIfNone(IEnumerable<MapiRecipient> recipients)
        {
            if (Recipients.Count == 0 && recipients != null)
            {
                Recipients = new RDORecipients(recipients);
            }
        }
    }

    public class RDOPostItem : RDOMail, IRDOPostItem { }
    public class RDODocumentItem : RDOMail, IRDODocumentItem { }
    public class RDONoteItem : RDOMail, IRDONoteItem { }
    public class RDOReportItem : RDOMail, IRDOReportItem { }

    public class RDOJournalItem : RDOMail, IRDOJournalItem
    {
        internal override void Read(MapiMessage message)
        {
            AddRecipientsIfNone((ItemOf(message) as MapiJournal)?.Recipients);
        }
    }

    /// <summary>A distribution list; its Recipients are the list's members (all of type To).</summary>
    public class RDODistListItem : RDOMail, IRDODistListItem
    {
        internal override void Read(MapiMessage message)
        {
            MapiDistributionList list = ItemOf(message) as MapiDistributionList;
            if (list != null && list.Members != null)
            {
                List<MapiRecipient> members = new List<MapiRecipient>();
                foreach (MapiDistributionListMember member in list.Members)
                {
                    members.Add(new MapiRecipient { EmailAddress = member.EmailAddress, RecipientType = MapiRecipientType.MAPI_TO });
                }
                AddRecipientsIfNone(members);
            }
        }
    }

    public class RDOAppointmentItem : RDOMail, IRDOAppointmentItem
    {
        internal override void Read(MapiMessage message)
        {
            MapiCalendar calendar = ItemOf(message) as MapiCalendar;
            AddRecipientsIfNone(calendar?.Recipients);
            AddRecipientsIfNone(calendar?.Attendees?.AppointmentRecipients);
        }

        internal override HtmlFormatOptions HtmlExtras() => HtmlFormatOptions.RenderCalendarEvent;

        internal override MhtFormatOptions MhtExtras() => MhtFormatOptions.RenderCalendarEvent;
    }

    public class RDOMeetingItem : RDOMail, IRDOMeetingItem
    {
        internal override void Read(MapiMessage message)
        {
            MapiCalendar calendar = ItemOf(message) as MapiCalendar;
            AddRecipientsIfNone(calendar?.Recipients);
            AddRecipientsIfNone(calendar?.Attendees?.AppointmentRecipients);
        }

        internal override HtmlFormatOptions HtmlExtras() => HtmlFormatOptions.RenderCalendarEvent;

        internal override MhtFormatOptions MhtExtras() => MhtFormatOptions.RenderCalendarEvent;
    }

    public class RDOTaskItem : RDOMail, IRDOTaskItem
    {
        internal override void Read(MapiMessage message)
        {
            MapiTask task = ItemOf(message) as MapiTask;
            AddRecipientsIfNone(task?.Recipients);
            AddRecipientsIfNone(task?.Users?.Attendees);
        }

        internal override MhtFormatOptions MhtExtras() => MhtFormatOptions.RenderTaskFields;
    }

    public class RDOTaskRequestItem : RDOMail, IRDOTaskRequestItem
    {
        internal override void Read(MapiMessage message)
        {
            MapiTask task = ItemOf(message) as MapiTask;
            AddRecipientsIfNone(task?.Recipients);
            AddRecipientsIfNone(task?.Users?.Attendees);
        }

        internal override MhtFormatOptions MhtExtras() => MhtFormatOptions.RenderTaskFields;
    }

    /// <summary>A contact; Email1Address..Email3Address come from its electronic addresses.</summary>
    public class RDOContactItem : RDOMail, IRDOContactItem
    {
        public string Email1Address { get; private set; }
        public string Email2Address { get; private set; }
        public string Email3Address { get; private set; }

        internal override void Read(MapiMessage message)
        {
            MapiContactElectronicAddressPropertySet addresses = (ItemOf(message) as MapiContact)?.ElectronicAddresses;
            if (addresses != null)
            {
                Email1Address = addresses.Email1?.EmailAddress;
                Email2Address = addresses.Email2?.EmailAddress;
                Email3Address = addresses.Email3?.EmailAddress;
            }
        }

        internal override HtmlFormatOptions HtmlExtras() => HtmlFormatOptions.RenderVCardInfo;

        internal override MhtFormatOptions MhtExtras() => MhtFormatOptions.RenderVCardInfo;
    }

    /// <summary>
    /// An attachment of an item. Type is olEmbeddedItem for an attached message and olByValue
    /// for any other (file) attachment.
    /// </summary>
    public class RDOAttachment
    {
        private readonly MapiAttachment attachment;

        internal RDOAttachment(MapiAttachment attachment)
        {
            this.attachment = attachment;
            FileName = FirstName(attachment.LongFileName, attachment.FileName) ?? "";
            DisplayName = FirstName(attachment.DisplayName, FileName) ?? "";
            Type = attachment.Content is MapiMessage ? rdoAttachmentType.olEmbeddedItem : rdoAttachmentType.olByValue;
        }

        public string DisplayName { get; }
        public string FileName { get; }
        public rdoAttachmentType Type { get; }

        /// <summary>Writes the attachment's content to path (replacing a file there).</summary>
        public void SaveAsFile(string path)
        {
            attachment.Save(path);
        }

        private static string FirstName(params string[] names)
        {
            foreach (string name in names)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
            }
            return null;
        }
    }

    // RDO collections are 1-based: x[1] .. x[x.Count].
    public class RDOAttachments
    {
        private readonly List<RDOAttachment> list = new List<RDOAttachment>();

        internal RDOAttachments(IEnumerable<MapiAttachment> attachments)
        {
            if (attachments != null)
            {
                foreach (MapiAttachment attachment in attachments)
                {
                    list.Add(new RDOAttachment(attachment));
                }
            }
        }

        public int Count => list.Count;

        public RDOAttachment this[object index] => list[EntryIds.Position(index, list.Count)];
    }

    /// <summary>An address entry; every address here is an SMTP address.</summary>
    public class RDOAddressEntry
    {
        internal RDOAddressEntry(string address)
        {
            Address = address;
            AddressEntryUserType = rdoAddressEntryUserType.olSmtpAddressEntry;
        }

        public string Address { get; }
        public rdoAddressEntryUserType AddressEntryUserType { get; }
    }

    public class RDORecipient
    {
        internal RDORecipient(int type, string address)
        {
            Type = type;
            SMTPAddress = address;
            AddressEntry = new RDOAddressEntry(address);
        }

        // 1 = To, 2 = CC, 3 = BCC.
        public int Type { get; }
        public RDOAddressEntry AddressEntry { get; }
        public string SMTPAddress { get; }
    }

    /// <summary>The To, CC and BCC recipients of an item (1-based; foreach also works).</summary>
    public class RDORecipients : IEnumerable<RDORecipient>
    {
        private readonly List<RDORecipient> list = new List<RDORecipient>();

        internal RDORecipients(IEnumerable<MapiRecipient> recipients)
        {
            if (recipients != null)
            {
                foreach (MapiRecipient recipient in recipients)
                {
                    int type = TypeOf(recipient.RecipientType);
                    if (type != 0)
                    {
                        list.Add(new RDORecipient(type, recipient.EmailAddress));
                    }
                }
            }
        }

        public int Count => list.Count;

        public RDORecipient this[object index] => list[EntryIds.Position(index, list.Count)];

        public IEnumerator<RDORecipient> GetEnumerator() => list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // 1, 2, 3 for To, CC, BCC; 0 for the originator, who is no recipient.
        private static int TypeOf(MapiRecipientType type)
        {
            switch (type)
            {
                case MapiRecipientType.MAPI_TO: return 1;
                case MapiRecipientType.MAPI_CC: return 2;
                case MapiRecipientType.MAPI_BCC: return 3;
                default: return 0;
            }
        }
    }
}
