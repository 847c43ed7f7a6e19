// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). MBOX reading and mboxrd writing.
using System;
using System.Collections.Generic;
using System.Text;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxLoadOptions
    {
        public bool LeaveOpen { get; set; }
        public Encoding PreferredTextEncoding { get; set; }
    }

    public abstract class MboxStorageReader : IDisposable
    {
        public static MboxStorageReader CreateReader(string path, bool leaveOpen) { throw new NotImplementedException(Pending.Reading); }
        public virtual IEnumerable<MailMessage> EnumerateMessages() { throw new NotImplementedException(Pending.Reading); }
        public virtual int GetTotalItemsCount() { throw new NotImplementedException(Pending.Reading); }
        public virtual void Dispose() { }
    }

    public abstract class MboxStorageWriter : IDisposable
    {
        public abstract void WriteMessage(MailMessage message);
        public virtual void Dispose() { }
    }

    public class MboxrdStorageWriter : MboxStorageWriter
    {
        public MboxrdStorageWriter(string path, bool leaveOpen) { throw new NotImplementedException(Pending.Writing); }
        public override void WriteMessage(MailMessage message) { throw new NotImplementedException(Pending.Writing); }
    }
}
