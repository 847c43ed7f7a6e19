// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). OLM storage (read only): folders and their message entries.
using System;
using System.Collections.Generic;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Olm
{
    public class OlmStorage : IDisposable
    {
        public static OlmStorage FromFile(string path) { throw new NotImplementedException(Pending.Sources); }
        public List<OlmFolder> GetFolders() { throw new NotImplementedException(Pending.Sources); }
        public OlmFolder GetFolder(string name, bool ignoreCase) { throw new NotImplementedException(Pending.Sources); }
        public MapiMessage ExtractMapiMessage(OlmMessageInfo info) { throw new NotImplementedException(Pending.Sources); }
        public void Dispose() { }
    }

    public class OlmFolder
    {
        public string Name { get; set; }
        public int MessageCount { get; set; }
        public List<OlmFolder> SubFolders { get; set; } = new List<OlmFolder>();

        public OlmFolder GetSubFolder(string name, bool ignoreCase) { throw new NotImplementedException(Pending.Sources); }
        public IEnumerable<OlmMessageInfo> EnumerateMessages() { throw new NotImplementedException(Pending.Sources); }
        public IEnumerable<OlmMessageInfo> EnumerateMessages(int startIndex, int count) { throw new NotImplementedException(Pending.Sources); }
    }

    public class OlmMessageInfo
    {
        public string MessageClass { get; set; }
    }
}
