// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). PST/OST storage: the store, its folders and their message entries.
// No served package reads or writes Outlook's own format, so a .pst (or .ost) here is this
// stand-in's own container, a ZIP archive (System.IO.Compression):
//   .store                  the store: <store displayName="..."/>
//   .folder                 the root folder's record
//   Inbox/                  one directory entry per folder (names escaped, see EntryName)
//   Inbox/.folder           <folder displayName="Inbox" containerClass="IPF.Note"> with one
//                           <message entry="000001.msg" class="IPM.Note"/> per message
//   Inbox/000001.msg        one Unicode .msg per message, as MapiMessage.Save writes it
// Entry ids are the entry paths: "/" for the root, "Inbox/" for a folder, "Inbox/000001.msg"
// for a message. What Create writes, FromFile reads back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Ansi, Unicode }

    /// <summary>
    /// A personal storage file. Create makes a new one to write (finished by Dispose);
    /// FromFile opens an existing one to read (other readers may have it open too).
    /// </summary>
    public class PersonalStorage : IDisposable
    {
        internal const string RootId = "/";
        internal const string RootName = "Top of Outlook data file";
        private const string StoreEntry = ".store";
        private const string FolderEntry = ".folder";

        private readonly object sync = new object();
        private readonly Dictionary<string, FolderInfo> folders = new Dictionary<string, FolderInfo>(StringComparer.Ordinal);
        private readonly Dictionary<string, MessageInfo> messages = new Dictionary<string, MessageInfo>(StringComparer.Ordinal);
        private FileStream file;
        private ZipArchive zip;

        private PersonalStorage(bool writable)
        {
            Writable = writable;
            Store = new MessageStore();
        }

        internal bool Writable { get; }

        /// <summary>The folder at the top; its path is "Top of Outlook data file".</summary>
        public FolderInfo RootFolder { get; private set; }

        public MessageStore Store { get; private set; }

        /// <summary>Creates a new file, overwriting one that exists; the version is not used.</summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            path = Util.LocalPath(path);
            var storage = new PersonalStorage(true);
            storage.file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            storage.zip = new ZipArchive(storage.file, ZipArchiveMode.Create, true, Encoding.UTF8);
            storage.Store.DisplayName = Path.GetFileNameWithoutExtension(path);
            storage.RootFolder = new FolderInfo(storage, RootId, null, RootName, "IPF.Note");
            storage.folders[RootId] = storage.RootFolder;
            return storage;
        }

        /// <summary>Opens an existing file for reading.</summary>
        public static PersonalStorage FromFile(string path)
        {
            return FromFile(path, false);
        }

        /// <summary>Opens an existing file for reading; the flag is not used (this stand-in never changes a file it opened).</summary>
        public static PersonalStorage FromFile(string path, bool writable)
        {
            path = Util.LocalPath(path);
            var storage = new PersonalStorage(false);
            storage.file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                storage.zip = new ZipArchive(storage.file, ZipArchiveMode.Read, true, Encoding.UTF8);
                storage.Load();
            }
            catch (InvalidDataException e)
            {
                storage.file.Dispose();
                throw new InvalidDataException("'" + path + "' is not a personal storage file that this program wrote.", e);
            }
            catch
            {
                storage.file.Dispose();
                throw;
            }
            return storage;
        }

        private void Load()
        {
            RootFolder = new FolderInfo(this, RootId, null, RootName, "IPF.Note");
            folders[RootId] = RootFolder;
            var listed = new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.Ordinal);
            var found = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            bool isStore = false;
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                string name = entry.FullName.Replace('\\', '/');
                if (name == StoreEntry)
                {
                    isStore = true;
                    XmlElement store = ReadXml(entry);
                    Store.DisplayName = store?.GetAttribute("displayName") ?? "";
                    continue;
                }
                if (name.EndsWith("/", StringComparison.Ordinal))
                {
                    EnsureFolder(name);
                    continue;
                }
                int slash = name.LastIndexOf('/');
                string dir = slash < 0 ? RootId : name.Substring(0, slash + 1);
                string leaf = name.Substring(slash + 1);
                FolderInfo folder = EnsureFolder(dir);
                if (leaf == FolderEntry)
                {
                    XmlElement record = ReadXml(entry);
                    if (record != null)
                    {
                        if (folder != RootFolder && record.HasAttribute("displayName"))
                        {
                            folder.DisplayName = record.GetAttribute("displayName");
                        }
                        if (record.HasAttribute("containerClass"))
                        {
                            folder.ContainerClass = record.GetAttribute("containerClass");
                        }
                        var list = new List<KeyValuePair<string, string>>();
                        foreach (XmlElement m in record.GetElementsByTagName("message"))
                        {
                            list.Add(new KeyValuePair<string, string>(m.GetAttribute("entry"), m.HasAttribute("class") ? m.GetAttribute("class") : null));
                        }
                        listed[folder.EntryIdString] = list;
                    }
                }
                else if (leaf.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                {
                    if (!found.TryGetValue(folder.EntryIdString, out List<string> names))
                    {
                        found[folder.EntryIdString] = names = new List<string>();
                    }
                    names.Add(leaf);
                }
            }
            if (!isStore)
            {
                throw new InvalidDataException("The archive has no " + StoreEntry + " entry.");
            }
            foreach (FolderInfo folder in folders.Values)
            {
                string prefix = folder == RootFolder ? "" : folder.EntryIdString;
                var present = found.TryGetValue(folder.EntryIdString, out List<string> names) ? new HashSet<string>(names, StringComparer.Ordinal) : new HashSet<string>();
                var order = new List<KeyValuePair<string, string>>();
                if (listed.TryGetValue(folder.EntryIdString, out List<KeyValuePair<string, string>> list))
                {
                    foreach (KeyValuePair<string, string> m in list)
                    {
                        if (present.Remove(m.Key))
                        {
                            order.Add(m);
                        }
                    }
                }
                foreach (string leaf in present.OrderBy(n => n, StringComparer.Ordinal))
                {
                    order.Add(new KeyValuePair<string, string>(leaf, null));
                }
                foreach (KeyValuePair<string, string> m in order)
                {
                    var info = new MessageInfo(this, prefix + m.Key, m.Value);
                    folder.Contents.Add(info);
                    messages[info.EntryIdString] = info;
                }
            }
        }

        /// <summary>The folder of a directory path, made (with its parents) when first met.</summary>
        private FolderInfo EnsureFolder(string dir)
        {
            if (dir == RootId || dir.Length == 0)
            {
                return RootFolder;
            }
            if (folders.TryGetValue(dir, out FolderInfo folder))
            {
                return folder;
            }
            string trimmed = dir.TrimEnd('/');
            int slash = trimmed.LastIndexOf('/');
            FolderInfo parent = EnsureFolder(slash < 0 ? RootId : trimmed.Substring(0, slash + 1));
            string name = EntryName.Decode(trimmed.Substring(slash + 1));
            folder = new FolderInfo(this, dir, parent, name, "IPF.Note");
            parent.Children.Add(folder);
            folders[dir] = folder;
            return folder;
        }

        private static XmlElement ReadXml(ZipArchiveEntry entry)
        {
            try
            {
                var doc = new XmlDocument();
                using (Stream s = entry.Open())
                {
                    doc.Load(s);
                }
                return doc.DocumentElement;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        internal void CheckOpen()
        {
            if (zip == null)
            {
                throw new ObjectDisposedException(nameof(PersonalStorage));
            }
        }

        internal void CheckWritable()
        {
            CheckOpen();
            if (!Writable)
            {
                // A storage from FromFile is never writable in this stub, even when it was opened
                // with the writable flag set, while Aspose.Email allows changes to a storage
                // opened that way.
                throw new InvalidOperationException("The personal storage was opened for reading; only a storage made by PersonalStorage.Create can be written.");
            }
        }

        /// <summary>Adds the directory entry of a new folder.</summary>
        internal FolderInfo NewFolder(FolderInfo parent, string name, string containerClass)
        {
            lock (sync)
            {
                CheckWritable();
                string prefix = parent == RootFolder ? "" : parent.EntryIdString;
                string id = prefix + EntryName.Encode(name) + "/";
                var folder = new FolderInfo(this, id, parent, name, containerClass);
                zip.CreateEntry(id);
                folders[id] = folder;
                parent.Children.Add(folder);
                file.Flush();
                return folder;
            }
        }

        /// <summary>Writes a message entry (the .msg bytes) into a folder.</summary>
        internal void WriteMessage(FolderInfo folder, MapiMessage message)
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                message.Save(ms, SaveOptions.DefaultMsgUnicode);
                data = ms.ToArray();
            }
            lock (sync)
            {
                CheckWritable();
                string prefix = folder == RootFolder ? "" : folder.EntryIdString;
                string id = prefix + (folder.Contents.Count + 1).ToString("D6", CultureInfo.InvariantCulture) + ".msg";
                ZipArchiveEntry entry = zip.CreateEntry(id, CompressionLevel.Optimal);
                using (Stream s = entry.Open())
                {
                    s.Write(data, 0, data.Length);
                }
                file.Flush();
                var info = new MessageInfo(this, id, string.IsNullOrEmpty(message.MessageClass) ? "IPM.Note" : message.MessageClass);
                folder.Contents.Add(info);
                messages[id] = info;
            }
        }

        private byte[] ReadEntry(string entryId)
        {
            lock (sync)
            {
                CheckOpen();
                // A storage made by Create cannot have its messages read back in this stub,
                // because messages come only from a file opened by FromFile; Aspose.Email lets a
                // newly created storage be read as well as written.
                if (Writable)
                {
                    throw new InvalidOperationException("Messages are read from a personal storage opened by PersonalStorage.FromFile, not from one being written.");
                }
                ZipArchiveEntry entry = zip.GetEntry(entryId);
                if (entry == null)
                {
                    throw new ArgumentException("No message with the entry id '" + entryId + "'.", nameof(entryId));
                }
                using (Stream s = entry.Open())
                {
                    return Util.ReadAll(s);
                }
            }
        }

        public MapiMessage ExtractMessage(MessageInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            return ExtractMessage(info.EntryIdString);
        }

        public MapiMessage ExtractMessage(string entryId)
        {
            if (entryId == null || !messages.ContainsKey(entryId))
            {
                throw new ArgumentException("No message with the entry id '" + entryId + "'.", nameof(entryId));
            }
            return MsgFile.Read(ReadEntry(entryId));
        }

        public MapiAttachmentCollection ExtractAttachments(MessageInfo info)
        {
            return ExtractMessage(info).Attachments;
        }

        public MapiAttachmentCollection ExtractAttachments(string entryId)
        {
            return ExtractMessage(entryId).Attachments;
        }

        /// <summary>The folder with this entry id; throws when there is none.</summary>
        public FolderInfo GetFolderById(string entryId)
        {
            if (TryToGetFolderById(entryId, out FolderInfo folder))
            {
                return folder;
            }
            throw new ArgumentException("No folder with the entry id '" + entryId + "'.", nameof(entryId));
        }

        /// <summary>The folder with this entry id; false and null when there is none.</summary>
        public bool TryToGetFolderById(string entryId, out FolderInfo folder)
        {
            folder = null;
            if (entryId == null)
            {
                return false;
            }
            lock (sync)
            {
                return folders.TryGetValue(entryId, out folder);
            }
        }

        /// <summary>A storage being written gets its store and folder records and is closed; one being read is closed.</summary>
        public void Dispose()
        {
            lock (sync)
            {
                if (zip == null)
                {
                    return;
                }
                try
                {
                    if (Writable)
                    {
                        WriteXml(StoreEntry, w =>
                        {
                            w.WriteStartElement("store");
                            w.WriteAttributeString("displayName", Store.DisplayName ?? "");
                            w.WriteAttributeString("format", "EmailXport personal storage 1");
                            w.WriteEndElement();
                        });
                        foreach (FolderInfo folder in folders.Values)
                        {
                            string prefix = folder == RootFolder ? "" : folder.EntryIdString;
                            WriteXml(prefix + FolderEntry, w =>
                            {
                                w.WriteStartElement("folder");
                                w.WriteAttributeString("displayName", folder.DisplayName ?? "");
                                w.WriteAttributeString("containerClass", folder.ContainerClass ?? "");
                                foreach (MessageInfo m in folder.Contents)
                                {
                                    w.WriteStartElement("message");
                                    w.WriteAttributeString("entry", m.EntryIdString.Substring(prefix.Length));
                                    w.WriteAttributeString("class", m.MessageClass ?? "");
                                    w.WriteEndElement();
                                }
                                w.WriteEndElement();
                            });
                        }
                    }
                    zip.Dispose();
                }
                finally
                {
                    zip = null;
                    file.Dispose();
                    file = null;
                }
            }
        }

        private void WriteXml(string entryName, Action<XmlWriter> write)
        {
            ZipArchiveEntry entry = zip.CreateEntry(entryName, CompressionLevel.Optimal);
            using (Stream s = entry.Open())
            using (XmlWriter w = XmlWriter.Create(s, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                w.WriteStartDocument();
                write(w);
                w.WriteEndDocument();
            }
        }

        /// <summary>Reads the message class of a message whose record does not name it.</summary>
        internal string ReadMessageClass(string entryId)
        {
            try
            {
                return MsgFile.Read(ReadEntry(entryId)).MessageClass;
            }
            catch (Exception)
            {
                return "IPM.Note";
            }
        }
    }

    /// <summary>Escapes folder names into ZIP path parts and back.</summary>
    internal static class EntryName
    {
        internal static string Encode(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "%00";
            }
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool escape = c < 0x20 || "%/\\:*?\"<>|".IndexOf(c) >= 0 || (i == 0 && c == '.') ||
                    (i == name.Length - 1 && (c == '.' || c == ' '));
                if (escape)
                {
                    foreach (byte b in Encoding.UTF8.GetBytes(c.ToString()))
                    {
                        sb.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        internal static string Decode(string part)
        {
            if (part == "%00")
            {
                return "";
            }
            var bytes = new List<byte>();
            var sb = new StringBuilder();
            for (int i = 0; i < part.Length; i++)
            {
                if (part[i] == '%' && i + 2 < part.Length &&
                    byte.TryParse(part.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte b))
                {
                    bytes.Add(b);
                    i += 2;
                    continue;
                }
                if (bytes.Count > 0)
                {
                    sb.Append(Encoding.UTF8.GetString(bytes.ToArray()));
                    bytes.Clear();
                }
                sb.Append(part[i]);
            }
            if (bytes.Count > 0)
            {
                sb.Append(Encoding.UTF8.GetString(bytes.ToArray()));
            }
            return sb.ToString();
        }
    }

    public class MessageStore
    {
        public string DisplayName { get; set; }

        public void ChangeDisplayName(string name)
        {
            DisplayName = name ?? "";
        }
    }

    /// <summary>A folder of a personal storage: its messages and subfolders.</summary>
    public class FolderInfo
    {
        private readonly PersonalStorage storage;
        private readonly FolderInfo parent;

        internal FolderInfo(PersonalStorage storage, string entryId, FolderInfo parent, string displayName, string containerClass)
        {
            this.storage = storage;
            this.parent = parent;
            EntryIdString = entryId;
            DisplayName = displayName;
            ContainerClass = containerClass;
        }

        internal List<MessageInfo> Contents { get; } = new List<MessageInfo>();
        internal List<FolderInfo> Children { get; } = new List<FolderInfo>();

        /// <summary>The folder's entry id ("/" for the root, else its entry path such as "Inbox/Sub/").</summary>
        public string EntryIdString { get; }

        public string DisplayName { get; internal set; }

        /// <summary>The kind of items the folder holds (IPF.Note when not set).</summary>
        public string ContainerClass { get; internal set; }

        public int ContentCount
        {
            get { return Contents.Count; }
        }

        public bool HasSubFolders
        {
            get { return Children.Count > 0; }
        }

        /// <summary>
        /// Adds a subfolder, or returns the one of that name. With createHierarchy a name such as
        /// "Inbox\Sub" makes each level of the path.
        /// </summary>
        public FolderInfo AddSubFolder(string name, bool createHierarchy)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (!createHierarchy)
            {
                return AddOne(name, null);
            }
            FolderInfo folder = this;
            foreach (string part in name.Split('\\'))
            {
                if (part.Length > 0)
                {
                    folder = folder.AddOne(part, null);
                }
            }
            return folder;
        }

        /// <summary>Adds a subfolder with the container class, or returns the one of that name.</summary>
        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            return AddOne(name, containerClass);
        }

        private FolderInfo AddOne(string name, string containerClass)
        {
            FolderInfo existing = GetSubFolder(name);
            if (existing != null)
            {
                return existing;
            }
            return storage.NewFolder(this, name, string.IsNullOrEmpty(containerClass) ? (ContainerClass ?? "IPF.Note") : containerClass);
        }

        /// <summary>Stores the message (as .msg) at the end of this folder.</summary>
        public void AddMessage(MapiMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            storage.WriteMessage(this, message);
        }

        public void ChangeContainerClass(string containerClass)
        {
            ContainerClass = containerClass ?? "";
        }

        /// <summary>The messages in the order they were added.</summary>
        public MessageInfoCollection GetContents()
        {
            var result = new MessageInfoCollection();
            result.AddRange(Contents);
            return result;
        }

        /// <summary>count messages from startIndex on (fewer at the end of the folder).</summary>
        public MessageInfoCollection GetContents(int startIndex, int count)
        {
            var result = new MessageInfoCollection();
            int start = Math.Max(0, startIndex);
            int end = Math.Min(Contents.Count, start + Math.Max(0, count));
            for (int i = start; i < end; i++)
            {
                result.Add(Contents[i]);
            }
            return result;
        }

        /// <summary>The subfolder with this display name (case is ignored); null when there is none.</summary>
        public FolderInfo GetSubFolder(string name)
        {
            return Children.FirstOrDefault(f => string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase));
        }

        public FolderInfoCollection GetSubFolders()
        {
            var result = new FolderInfoCollection();
            result.AddRange(Children);
            return result;
        }

        /// <summary>"Top of Outlook data file" followed by "\" and each folder name down to this one.</summary>
        public string RetrieveFullPath()
        {
            if (parent == null)
            {
                return PersonalStorage.RootName;
            }
            return parent.RetrieveFullPath() + "\\" + DisplayName;
        }
    }

    public class FolderInfoCollection : List<FolderInfo> { }

    /// <summary>A message entry of a folder.</summary>
    public class MessageInfo
    {
        private readonly PersonalStorage storage;
        private string messageClass;

        internal MessageInfo(PersonalStorage storage, string entryId, string messageClass)
        {
            this.storage = storage;
            EntryIdString = entryId;
            this.messageClass = messageClass;
        }

        /// <summary>The message's entry id (its entry path).</summary>
        public string EntryIdString { get; }

        public string MessageClass
        {
            get
            {
                if (string.IsNullOrEmpty(messageClass))
                {
                    messageClass = storage.ReadMessageClass(EntryIdString);
                }
                return messageClass;
            }
            set
            {
                messageClass = value;
            }
        }
    }

    public class MessageInfoCollection : List<MessageInfo> { }
}
