// Part of a stand-in for Redemption written for this project from its callers (Redemption over
// Outlook: profiles will be folders on disk, see DESIGN.md). It is not the maker's code.
using System;
using System.Collections.Generic;

namespace Redemption
{
    public class RDOSession
    {
        public RDOSession()
        {
        }

        // False until Logon works.
        public bool LoggedOn { get; private set; }

        public void Logoff()
        {
            throw new NotImplementedException(Issues.Sources);
        }

        public void Logon(object profile = null, object password = null, object showDialog = null,
            object newSession = null, object parentWindowHandle = null, object noMapiInit = null)
        {
            throw new NotImplementedException(Issues.Sources);
        }

        public RDOStore GetStoreFromID(string storeId, object flags = null)
        {
            throw new NotImplementedException(Issues.Sources);
        }
    }

    public class RDOStore
    {
        public string Name { get; set; }

        public RDOFolder GetFolderFromID(string entryId, object flags = null)
        {
            throw new NotImplementedException(Issues.Sources);
        }

        public RDOMail GetMessageFromID(string entryId, object flags = null)
        {
            throw new NotImplementedException(Issues.Sources);
        }
    }

    public class RDOFolder
    {
        public string Name { get; set; }
        public string EntryID { get; set; }
        public string DefaultMessageClass { get; set; }
        public RDOFolders Folders { get; set; } = new RDOFolders();
        public RDOItems Items { get; set; } = new RDOItems();
    }

    // RDO collections are 1-based: x[1] .. x[x.Count].
    public class RDOFolders
    {
        internal readonly List<RDOFolder> List = new List<RDOFolder>();

        public int Count => List.Count;

        public RDOFolder this[object index] => List[Convert.ToInt32(index) - 1];
    }

    public class RDOItems
    {
        internal readonly List<RDOMail> List = new List<RDOMail>();

        public int Count => List.Count;

        public RDOMail this[object index] => List[Convert.ToInt32(index) - 1];
    }
}
