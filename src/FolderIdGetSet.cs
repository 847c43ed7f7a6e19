namespace BelsaNor
{
    /// <summary>
    /// What every tree node's Tag holds: where the source or folder is (Path, or the store and
    /// folder ids of mail stores), which kind it is (Type, e.g. "EML Folder" or "OST/PST"), the
    /// identity of the root it belongs to (RootID, the same on every node of one source) and, for
    /// a set of files, their paths (files).
    /// </summary>
    public class FolderIdGetSet
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Path { get; set; }
        public string StoreId { get; set; }
        public string Type { get; set; }
        public string RootID { get; set; }
        public string[] files { get; set; }
    }
}
