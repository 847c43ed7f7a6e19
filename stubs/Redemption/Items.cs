// Part of a stand-in for Redemption written for this project from its callers (Redemption over
// Outlook: profiles will be folders on disk, see DESIGN.md). It is not the maker's code.
using System;
using System.Collections;
using System.Collections.Generic;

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

    public class RDOMail : IRDOMail
    {
        public string MessageClass { get; set; }
        public RDOAttachments Attachments { get; set; } = new RDOAttachments();
        public RDORecipients Recipients { get; set; } = new RDORecipients();
        public DateTime CreationTime { get; set; }
        public RDOAddressEntry Sender { get; set; }
        public string SenderEmailAddress { get; set; }

        // type is an rdoSaveAsType.
        public void SaveAs(string path, object type)
        {
            throw new NotImplementedException(Issues.Sources);
        }
    }

    public class RDOPostItem : RDOMail, IRDOPostItem { }
    public class RDODistListItem : RDOMail, IRDODistListItem { }
    public class RDODocumentItem : RDOMail, IRDODocumentItem { }
    public class RDOAppointmentItem : RDOMail, IRDOAppointmentItem { }
    public class RDOMeetingItem : RDOMail, IRDOMeetingItem { }
    public class RDONoteItem : RDOMail, IRDONoteItem { }
    public class RDOTaskRequestItem : RDOMail, IRDOTaskRequestItem { }
    public class RDOTaskItem : RDOMail, IRDOTaskItem { }
    public class RDOReportItem : RDOMail, IRDOReportItem { }
    public class RDOJournalItem : RDOMail, IRDOJournalItem { }

    public class RDOContactItem : RDOMail, IRDOContactItem
    {
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
    }

    public class RDOAttachment
    {
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public rdoAttachmentType Type { get; set; }

        public void SaveAsFile(string path)
        {
            throw new NotImplementedException(Issues.Sources);
        }
    }

    // RDO collections are 1-based: x[1] .. x[x.Count].
    public class RDOAttachments
    {
        internal readonly List<RDOAttachment> List = new List<RDOAttachment>();

        public int Count => List.Count;

        public RDOAttachment this[object index] => List[Convert.ToInt32(index) - 1];
    }

    public class RDOAddressEntry
    {
        public string Address { get; set; }
        public rdoAddressEntryUserType AddressEntryUserType { get; set; }
    }

    public class RDORecipient
    {
        // 1 = To, 2 = CC, 3 = BCC.
        public int Type { get; set; }
        public RDOAddressEntry AddressEntry { get; set; }
        public string SMTPAddress { get; set; }
    }

    public class RDORecipients : IEnumerable<RDORecipient>
    {
        internal readonly List<RDORecipient> List = new List<RDORecipient>();

        public int Count => List.Count;

        public RDORecipient this[object index] => List[Convert.ToInt32(index) - 1];

        public IEnumerator<RDORecipient> GetEnumerator() => List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
