// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). MAPI messages, their parts and the Outlook item kinds.
using System;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Email.Mapi
{
    public interface IMapiMessageItem { }

    public class MapiMessage : IMapiMessageItem
    {
        public string MessageClass { get; set; }
        public string Subject { get; set; }
        public string SenderName { get; set; }
        public DateTime DeliveryTime { get; set; }
        public MapiRecipientCollection Recipients { get; set; } = new MapiRecipientCollection();
        public MapiAttachmentCollection Attachments { get; set; } = new MapiAttachmentCollection();
        public MapiPropertyCollection Properties { get; set; } = new MapiPropertyCollection();

        public static MapiMessage Load(string path, LoadOptions options) { throw new NotImplementedException(Pending.Reading); }
        public static MapiMessage FromMailMessage(MailMessage message) { throw new NotImplementedException(Pending.Reading); }
        public MailMessage ToMailMessage(MailConversionOptions options) { throw new NotImplementedException(Pending.Reading); }
        public IMapiMessageItem ToMapiMessageItem() { throw new NotImplementedException(Pending.Reading); }
        public void Save(string path, SaveOptions options) { throw new NotImplementedException(Pending.Writing); }
        public void Save(Stream stream, SaveOptions options) { throw new NotImplementedException(Pending.Writing); }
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
    }

    public enum MapiRecipientType { MAPI_ORIG = 0, MAPI_TO = 1, MAPI_CC = 2, MAPI_BCC = 3 }

    public class MapiRecipientCollection : List<MapiRecipient> { }

    public class MapiAttachment
    {
        public string LongFileName { get; set; }
        public string FileName { get; set; }
        public string DisplayName { get; set; }
        public string MimeTag { get; set; }
        public byte[] BinaryData { get; set; }
        public object Content { get; set; }

        public void Save(string path) { throw new NotImplementedException(Pending.Attachments); }
        public void Save(Stream stream) { throw new NotImplementedException(Pending.Attachments); }
    }

    public class MapiAttachmentCollection : List<MapiAttachment> { }

    // Looked up by property tag; an absent tag reads as null.
    public class MapiPropertyCollection
    {
        private readonly Dictionary<long, MapiProperty> items = new Dictionary<long, MapiProperty>();

        public MapiProperty this[long tag]
        {
            get { return items.TryGetValue(tag, out MapiProperty p) ? p : null; }
            set { if (value == null) items.Remove(tag); else items[tag] = value; }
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

    public class MapiContact : IMapiMessageItem
    {
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; set; } = new MapiContactElectronicAddressPropertySet();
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
    }

    public class MapiCalendar : IMapiMessageItem
    {
        public MapiRecipient Organizer { get; set; } = new MapiRecipient();
        public MapiRecipientCollection Recipients { get; set; } = new MapiRecipientCollection();
        public MapiCalendarAttendees Attendees { get; set; } = new MapiCalendarAttendees();
    }

    public class MapiCalendarAttendees
    {
        public MapiRecipientCollection AppointmentRecipients { get; set; } = new MapiRecipientCollection();
    }

    public class MapiTask : IMapiMessageItem
    {
        public MapiRecipientCollection Recipients { get; set; } = new MapiRecipientCollection();
        public MapiTaskUsers Users { get; set; } = new MapiTaskUsers();
    }

    public class MapiTaskUsers
    {
        public MapiRecipientCollection Attendees { get; set; } = new MapiRecipientCollection();
    }

    public class MapiJournal : IMapiMessageItem
    {
        public MapiRecipientCollection Recipients { get; set; } = new MapiRecipientCollection();
    }

    public class MapiDistributionList : IMapiMessageItem
    {
        public MapiDistributionListMemberCollection Members { get; set; } = new MapiDistributionListMemberCollection();
    }

    public class MapiDistributionListMemberCollection : List<MapiDistributionListMember> { }

    public class MapiDistributionListMember
    {
        public string EmailAddress { get; set; }
    }
}
