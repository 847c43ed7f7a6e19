// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). OLM storage (read only): folders and their message entries. An .olm
// here is a ZIP archive of folders holding .eml messages (a folder is a directory path of the
// archive, such as "Inbox/Work/"); the messages are read with MimeKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Olm
{
    /// <summary>An OLM file opened for reading.</summary>
    public class OlmStorage : IDisposable
    {
        private readonly object sync = new object();
        private readonly List<OlmFolder> topFolders = new List<OlmFolder>();
        private readonly Dictionary<string, OlmFolder> byPath = new Dictionary<string, OlmFolder>(StringComparer.Ordinal);
        private FileStream file;
        private ZipArchive zip;

        private OlmStorage() { }

        public static OlmStorage FromFile(string path)
        {
            path = Util.LocalPath(path);
            var storage = new OlmStorage();
            storage.file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                storage.zip = new ZipArchive(storage.file, ZipArchiveMode.Read, true, Encoding.UTF8);
                storage.Load();
            }
            catch (InvalidDataException e)
            {
                storage.file.Dispose();
                throw new InvalidDataException("'" + path + "' is not an OLM file (a ZIP archive of folders with .eml messages).", e);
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
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                string name = entry.FullName.Replace('\\', '/');
                if (name.EndsWith("/", StringComparison.Ordinal))
                {
                    EnsureFolder(name.TrimEnd('/'));
                    continue;
                }
                int slash = name.LastIndexOf('/');
                if (slash <= 0)
                {
                    // A message outside every folder has no place in the tree.
                    continue;
                }
                OlmFolder folder = EnsureFolder(name.Substring(0, slash));
                if (name.EndsWith(".eml", StringComparison.OrdinalIgnoreCase))
                {
                    folder.Messages.Add(new OlmMessageInfo(entry.FullName, "IPM.Note"));
                }
            }
        }

        private OlmFolder EnsureFolder(string path)
        {
            path = path.Trim('/');
            if (path.Length == 0)
            {
                return null;
            }
            if (byPath.TryGetValue(path, out OlmFolder folder))
            {
                return folder;
            }
            int slash = path.LastIndexOf('/');
            OlmFolder parent = slash < 0 ? null : EnsureFolder(path.Substring(0, slash));
            folder = new OlmFolder(path.Substring(slash + 1));
            if (parent == null)
            {
                topFolders.Add(folder);
            }
            else
            {
                parent.SubFolders.Add(folder);
            }
            byPath[path] = folder;
            return folder;
        }

        /// <summary>The top-level folders, each with its subfolders.</summary>
        public List<OlmFolder> GetFolders()
        {
            return new List<OlmFolder>(topFolders);
        }

        /// <summary>The top-level folder of that name; null when there is none.</summary>
        public OlmFolder GetFolder(string name, bool ignoreCase)
        {
            return OlmFolder.Find(topFolders, name, ignoreCase);
        }

        /// <summary>Reads the message of an entry.</summary>
        public MapiMessage ExtractMapiMessage(OlmMessageInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            byte[] data;
            lock (sync)
            {
                if (zip == null)
                {
                    throw new ObjectDisposedException(nameof(OlmStorage));
                }
                ZipArchiveEntry entry = zip.GetEntry(info.EntryName);
                if (entry == null)
                {
                    throw new ArgumentException("The OLM file has no entry '" + info.EntryName + "'.", nameof(info));
                }
                using (Stream s = entry.Open())
                {
                    data = Util.ReadAll(s);
                }
            }
            return MapiMessage.FromMailMessage(MailMessage.FromBytes(data));
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (zip != null)
                {
                    zip.Dispose();
                    zip = null;
                }
                if (file != null)
                {
                    file.Dispose();
                    file = null;
                }
            }
        }
    }

    /// <summary>A folder of an OLM file.</summary>
    public class OlmFolder
    {
        internal OlmFolder(string name)
        {
            Name = name;
        }

        internal List<OlmMessageInfo> Messages { get; } = new List<OlmMessageInfo>();

        public string Name { get; }

        /// <summary>The number of messages directly in this folder.</summary>
        public int MessageCount
        {
            get { return Messages.Count; }
        }

        public List<OlmFolder> SubFolders { get; } = new List<OlmFolder>();

        /// <summary>The subfolder of that name; null when there is none.</summary>
        public OlmFolder GetSubFolder(string name, bool ignoreCase)
        {
            return Find(SubFolders, name, ignoreCase);
        }

        internal static OlmFolder Find(IEnumerable<OlmFolder> folders, string name, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return folders.FirstOrDefault(f => string.Equals(f.Name, name, comparison));
        }

        /// <summary>The messages of this folder in archive order.</summary>
        public IEnumerable<OlmMessageInfo> EnumerateMessages()
        {
            return Messages.ToList();
        }

        /// <summary>count messages from startIndex on (fewer at the end of the folder).</summary>
        public IEnumerable<OlmMessageInfo> EnumerateMessages(int startIndex, int count)
        {
            return Messages.Skip(Math.Max(0, startIndex)).Take(Math.Max(0, count)).ToList();
        }
    }

    /// <summary>A message entry of an OLM folder.</summary>
    public class OlmMessageInfo
    {
        internal OlmMessageInfo(string entryName, string messageClass)
        {
            EntryName = entryName;
            MessageClass = messageClass;
        }

        /// <summary>The archive entry that holds the message.</summary>
        internal string EntryName { get; }

        public string MessageClass { get; }
    }
}
