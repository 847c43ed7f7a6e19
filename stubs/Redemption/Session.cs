// Part of a stand-in for Redemption written for this project from its callers (Redemption over
// Outlook: profiles are folders on disk, see README.md). It is not the maker's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Redemption
{
    /// <summary>
    /// A session over the Outlook profiles kept as folders on disk. The profiles root folder is
    /// named by the environment variable EMAILXPORT_OUTLOOK_PROFILES; when it is unset, it is the
    /// folder "Profiles" beside Redemption.dll. Each subfolder of the root is a profile, each
    /// subfolder of a profile is a store, each subfolder of a store is a mail folder (at any
    /// depth), and each .msg or .eml file in a mail folder is an item.
    /// </summary>
    public class RDOSession
    {
        private string profileFolder;

        public RDOSession()
        {
        }

        /// <summary>True between a successful Logon and the next Logoff.</summary>
        public bool LoggedOn
        {
            get { return profileFolder != null; }
        }

        /// <summary>Closes the open profile. Nothing happens when no profile is open.</summary>
        public void Logoff()
        {
            profileFolder = null;
        }

        /// <summary>
        /// Opens the profile with the given name (a subfolder of the profiles root). Only the
        /// profile is used; the other arguments are accepted (the program passes Type.Missing)
        /// and ignored. Throws when the name is missing or no such profile folder exists.
        /// </summary>
        public void Logon(object profile = null, object password = null, object showDialog = null,
            object newSession = null, object parentWindowHandle = null, object noMapiInit = null)
        {
            string name = profile as string;
            string root = ProfileFolders.Root();
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Logon needs the name of an Outlook profile (a folder under \"" + root + "\").", nameof(profile));
            }
            if (!Directory.Exists(root))
            {
                throw new DirectoryNotFoundException("The Outlook profiles folder \"" + root + "\" does not exist. Set "
                    + ProfileFolders.Variable + " to a folder that holds one subfolder per profile.");
            }
            string folder = EntryIds.IsPlainName(name) ? ProfileFolders.Child(root, name) : null;
            if (folder == null)
            {
                throw new ArgumentException("The Outlook profile \"" + name + "\" does not exist: there is no folder of that name in \"" + root + "\".", nameof(profile));
            }
            profileFolder = folder;
        }

        /// <summary>The stores of the open profile, sorted by name (1-based).</summary>
        public RDOStores Stores
        {
            get
            {
                string folder = OpenFolder();
                return new RDOStores(ProfileFolders.SubFolders(folder).Select(d => new RDOStore(folder, Path.GetFileName(d))));
            }
        }

        /// <summary>The store with the given entry id (its RDOStore.EntryID); throws for an unknown id.</summary>
        public RDOStore GetStoreFromID(string storeId, object flags = null)
        {
            string folder = OpenFolder();
            string[] parts = EntryIds.Split(storeId);
            string store = parts != null && parts.Length == 1 ? ProfileFolders.Child(folder, parts[0]) : null;
            if (store == null)
            {
                throw new ArgumentException("No store of the open profile has the entry id \"" + storeId + "\".", nameof(storeId));
            }
            return new RDOStore(folder, Path.GetFileName(store));
        }

        private string OpenFolder()
        {
            string folder = profileFolder;
            if (folder == null)
            {
                throw new InvalidOperationException("No Outlook profile is open: call Logon first.");
            }
            return folder;
        }
    }

    /// <summary>
    /// A store: a subfolder of the profile folder. Its entry id is its folder name; the entry
    /// ids of its folders and items are their paths relative to the profile folder, joined
    /// with '\'.
    /// </summary>
    public class RDOStore
    {
        private readonly string profileFolder;

        internal RDOStore(string profileFolder, string name)
        {
            this.profileFolder = profileFolder;
            Name = name;
            EntryID = name;
        }

        public string Name { get; }

        public string EntryID { get; }

        /// <summary>The store's top folder; its Folders are the store's mail folders.</summary>
        public RDOFolder IPMRootFolder
        {
            get { return new RDOFolder(Path.Combine(profileFolder, Name), Name, EntryID); }
        }

        /// <summary>The folder of this store with the given entry id; throws for an unknown id.</summary>
        public RDOFolder GetFolderFromID(string entryId, object flags = null)
        {
            string path = Resolve(entryId, false);
            if (path == null)
            {
                throw new ArgumentException("The store \"" + Name + "\" has no folder with the entry id \"" + entryId + "\".", nameof(entryId));
            }
            string[] parts = EntryIds.Split(entryId);
            return parts.Length == 1 ? IPMRootFolder : new RDOFolder(path, Path.GetFileName(path), EntryIds.Of(profileFolder, path));
        }

        /// <summary>The item of this store with the given entry id; throws for an unknown id.</summary>
        public RDOMail GetMessageFromID(string entryId, object flags = null)
        {
            string path = Resolve(entryId, true);
            if (path == null)
            {
                throw new ArgumentException("The store \"" + Name + "\" has no item with the entry id \"" + entryId + "\".", nameof(entryId));
            }
            return RDOMail.Open(path, EntryIds.Of(profileFolder, path));
        }

        // The full path of the folder or item file that the id names inside this store, or null.
        private string Resolve(string entryId, bool item)
        {
            string[] parts = EntryIds.Split(entryId);
            if (parts == null || (item && parts.Length < 2) || !string.Equals(parts[0], Name, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string path = Path.Combine(profileFolder, Name);
            int folders = item ? parts.Length - 1 : parts.Length;
            for (int i = 1; i < folders && path != null; i++)
            {
                path = ProfileFolders.Child(path, parts[i]);
            }
            if (path != null && item)
            {
                path = ProfileFolders.ItemFile(path, parts[parts.Length - 1]);
            }
            return path;
        }
    }

    /// <summary>The stores of a profile (1-based).</summary>
    public class RDOStores
    {
        private readonly List<RDOStore> list;

        internal RDOStores(IEnumerable<RDOStore> stores)
        {
            list = stores.ToList();
        }

        public int Count => list.Count;

        public RDOStore this[object index] => list[EntryIds.Position(index, list.Count)];
    }

    /// <summary>A mail folder: a subfolder of a store folder (or the store's top folder).</summary>
    public class RDOFolder
    {
        private readonly string path;
        private RDOFolders folders;
        private RDOItems items;

        internal RDOFolder(string path, string name, string entryId)
        {
            this.path = path;
            Name = name;
            EntryID = entryId;
        }

        public string Name { get; }

        public string EntryID { get; }

        /// <summary>
        /// The kind of item the folder holds, from its name: "IPM.Contact" for Contacts,
        /// "IPM.Appointment" for Calendar, "IPM.Task" for Tasks, "IPM.Note" for any other.
        /// </summary>
        public string DefaultMessageClass
        {
            get
            {
                switch (Name.ToLowerInvariant())
                {
                    case "contacts": return "IPM.Contact";
                    case "calendar": return "IPM.Appointment";
                    case "tasks": return "IPM.Task";
                    default: return "IPM.Note";
                }
            }
        }

        /// <summary>The subfolders, sorted by name; listed once, on first use.</summary>
        public RDOFolders Folders
        {
            get
            {
                if (folders == null)
                {
                    folders = new RDOFolders(ProfileFolders.SubFolders(path)
                        .Select(d => new RDOFolder(d, Path.GetFileName(d), EntryIds.Join(EntryID, Path.GetFileName(d)))));
                }
                return folders;
            }
        }

        /// <summary>The folder's .msg and .eml files, sorted by name; listed once, on first use.</summary>
        public RDOItems Items
        {
            get
            {
                if (items == null)
                {
                    items = new RDOItems(ProfileFolders.ItemFiles(path)
                        .Select(f => new KeyValuePair<string, string>(f, EntryIds.Join(EntryID, Path.GetFileName(f)))));
                }
                return items;
            }
        }
    }

    // RDO collections are 1-based: x[1] .. x[x.Count].
    public class RDOFolders
    {
        private readonly List<RDOFolder> list;

        internal RDOFolders(IEnumerable<RDOFolder> folders)
        {
            list = folders.ToList();
        }

        public int Count => list.Count;

        public RDOFolder this[object index] => list[EntryIds.Position(index, list.Count)];
    }

    /// <summary>
    /// The items of a folder (1-based). Each read of x[i] loads the item's file and returns the
    /// RDOMail subclass that fits its message class.
    /// </summary>
    public class RDOItems
    {
        // Item file path and entry id.
        private readonly List<KeyValuePair<string, string>> files;

        internal RDOItems(IEnumerable<KeyValuePair<string, string>> files)
        {
            this.files = files.ToList();
        }

        public int Count => files.Count;

        public RDOMail this[object index]
        {
            get
            {
                KeyValuePair<string, string> file = files[EntryIds.Position(index, files.Count)];
                return RDOMail.Open(file.Key, file.Value);
            }
        }
    }

    // Where the profiles are and what is in their folders.
    internal static class ProfileFolders
    {
        public const string Variable = "EMAILXPORT_OUTLOOK_PROFILES";

        // The profiles root: the variable's folder, else "Profiles" beside this assembly. When
        // the assembly runs from a shadow copy, its original folder (CodeBase) is preferred.
        public static string Root()
        {
            string named = Environment.GetEnvironmentVariable(Variable);
            if (!string.IsNullOrWhiteSpace(named))
            {
                return Path.GetFullPath(named.Trim());
            }
            List<string> candidates = new List<string>();
            Assembly assembly = typeof(ProfileFolders).Assembly;
            try
            {
                Uri codeBase = new Uri(assembly.CodeBase);
                if (codeBase.IsFile)
                {
                    candidates.Add(Path.GetDirectoryName(codeBase.LocalPath));
                }
            }
            catch (Exception)
            {
                // No usable CodeBase: the assembly's location below serves.
            }
            if (!string.IsNullOrEmpty(assembly.Location))
            {
                candidates.Add(Path.GetDirectoryName(assembly.Location));
            }
            candidates.Add(AppDomain.CurrentDomain.BaseDirectory);
            List<string> roots = candidates.Where(c => !string.IsNullOrEmpty(c)).Select(c => Path.Combine(c, "Profiles")).ToList();
            return roots.FirstOrDefault(Directory.Exists) ?? roots[0];
        }

        // The subfolder of folder called name (an exact match first, else one that differs
        // only in case), or null. The result carries the name as it is on disk.
        public static string Child(string folder, string name)
        {
            return Find(SubFolders(folder), name);
        }

        // The item file of folder called name, found like Child, or null.
        public static string ItemFile(string folder, string name)
        {
            return IsItemFile(name) ? Find(ItemFiles(folder), name) : null;
        }

        private static string Find(List<string> paths, string name)
        {
            return paths.FirstOrDefault(p => string.Equals(Path.GetFileName(p), name, StringComparison.Ordinal))
                ?? paths.FirstOrDefault(p => string.Equals(Path.GetFileName(p), name, StringComparison.OrdinalIgnoreCase));
        }

        // Subfolders sorted by name; hidden ones (names starting with '.') are left out.
        public static List<string> SubFolders(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return new List<string>();
            }
            return Directory.GetDirectories(folder)
                .Where(d => !Path.GetFileName(d).StartsWith(".", StringComparison.Ordinal))
                .OrderBy(d => Path.GetFileName(d), StringComparer.OrdinalIgnoreCase)
                .ThenBy(d => Path.GetFileName(d), StringComparer.Ordinal)
                .ToList();
        }

        // The .msg and .eml files sorted by name.
        public static List<string> ItemFiles(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return new List<string>();
            }
            return Directory.GetFiles(folder)
                .Where(f => IsItemFile(Path.GetFileName(f)))
                .OrderBy(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)
                .ThenBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                .ToList();
        }

        public static bool IsItemFile(string name)
        {
            string extension = Path.GetExtension(name);
            return !name.StartsWith(".", StringComparison.Ordinal)
                && (string.Equals(extension, ".msg", StringComparison.OrdinalIgnoreCase) || string.Equals(extension, ".eml", StringComparison.OrdinalIgnoreCase));
        }
    }

    // Entry ids are paths relative to the profile folder, their parts joined with '\'; either
    // separator is accepted when an id is read.
    internal static class EntryIds
    {
        public static string Join(string parent, string name)
        {
            return parent + "\\" + name;
        }

        // The id of a folder or file inside the profile folder.
        public static string Of(string profileFolder, string path)
        {
            string root = Path.GetFullPath(profileFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path);
            return full.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '\\').Replace(Path.AltDirectorySeparatorChar, '\\');
        }

        // The parts of an id, or null when it is empty or has a part that is not a plain name.
        public static string[] Split(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }
            string[] parts = id.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 0 && parts.All(IsPlainName) ? parts : null;
        }

        // A single folder or file name: no separator, not "." or "..".
        public static bool IsPlainName(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".."
                && name.IndexOfAny(new[] { '\\', '/', '\0' }) < 0;
        }

        // The 0-based list position of a 1-based RDO index (int or a boxed number).
        public static int Position(object index, int count)
        {
            int i = Convert.ToInt32(index);
            if (i < 1 || i > count)
            {
                throw new IndexOutOfRangeException("Index " + i + " is outside 1.." + count + ".");
            }
            return i - 1;
        }
    }
}
