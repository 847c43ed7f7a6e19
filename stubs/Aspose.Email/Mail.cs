// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). MailMessage and what hangs off it.
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Aspose.Email
{
    public class MailMessage
    {
        public string Subject { get; set; }
        public DateTime Date { get; set; }
        public MailAddress From { get; set; }
        public AttachmentCollection Attachments { get; set; } = new AttachmentCollection();

        public static MailMessage Load(string path, LoadOptions options) { throw new NotImplementedException(Pending.Reading); }
        public void Save(string path, SaveOptions options) { throw new NotImplementedException(Pending.Writing); }
        public void Save(Stream stream, SaveOptions options) { throw new NotImplementedException(Pending.Writing); }
    }

    public class MailAddress
    {
        public string DisplayName { get; set; }
    }

    public class AttachmentCollection : Collection<Attachment> { }

    public class Attachment
    {
        public string Name { get; set; }
        public Stream ContentStream { get; set; }

        public void Save(string path) { throw new NotImplementedException(Pending.Attachments); }
        public void Save(Stream stream) { throw new NotImplementedException(Pending.Attachments); }
    }
}
