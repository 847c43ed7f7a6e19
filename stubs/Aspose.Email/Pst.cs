// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). PST/OST storage: the store, its folders and their message entries.
using System;
using System.Collections.Generic;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Ansi, Unicode }

    public class PersonalStorage : IDisposable
    {
        public FolderInfo RootFolder { get; set; }
        public MessageStore Store { get; set; }

        public static PersonalStorage Create(string path, FileFormatVersion version) { throw new NotImplementedException(Pending.Sources); }
        public static PersonalStorage FromFile(string path) { throw new NotImplementedException(Pending.Sources); }
        public static PersonalStorage FromFile(string path, bool writable) { throw new NotImplementedException(Pending.Sources); }
        public MapiMessage ExtractMessage(MessageInfo info) { throw new NotImplementedException(Pending.Sources); }
        public MapiMessage ExtractMessage(string entryId) { throw new NotImplementedException(Pending.Sources); }
        public MapiAttachmentCollection ExtractAttachments(MessageInfo info) { throw new NotImplementedException(Pending.Sources); }
        public MapiAttachmentCollection ExtractAttachments(string entryId) { throw new NotImplementedException(Pending.Sources); }
        public FolderInfo GetFolderById(string entryId) { throw new NotImplementedException(Pending.Sources); }
        public bool TryToGetFolderById(string entryId, out FolderInfo folder) { throw new NotImplementedException(Pending.Sources); }
        public void Dispose() { }
    }

    public class MessageStore
    {
        public string DisplayName { get; set; }

        public void ChangeDisplayName(string name) { throw new NotImplementedException(Pending.Sources); }
    }

    public class FolderInfo
    {
        public string DisplayName { get; set; }
        public string ContainerClass { get; set; }
        public int ContentCount { get; set; }
        public bool HasSubFolders { get; set; }

        public FolderInfo AddSubFolder(string name, bool createHierarchy) { throw new NotImplementedException(Pending.Sources); }
        public FolderInfo AddSubFolder(string name, string containerClass) { throw new NotImplementedException(Pending.Sources); }
        public void AddMessage(MapiMessage message) { throw new NotImplementedException(Pending.Sources); }
        public void ChangeContainerClass(string containerClass) { throw new NotImplementedException(Pending.Sources); }
        public MessageInfoCollection GetContents() { throw new NotImplementedException(Pending.Sources); }
        public MessageInfoCollection GetContents(int startIndex, int count) { throw new NotImplementedException(Pending.Sources); }
        public FolderInfo GetSubFolder(string name) { throw new NotImplementedException(Pending.Sources); }
        public FolderInfoCollection GetSubFolders() { throw new NotImplementedException(Pending.Sources); }
        public string RetrieveFullPath() { throw new NotImplementedException(Pending.Sources); }
    }

    public class FolderInfoCollection : List<FolderInfo> { }

    public class MessageInfo
    {
        public string MessageClass { get; set; }
    }

    public class MessageInfoCollection : List<MessageInfo> { }
}
