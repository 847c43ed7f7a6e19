// Part of a stand-in for Redemption written for this project from its callers (Redemption over
// Outlook: profiles will be folders on disk, see DESIGN.md). It is not the maker's code.

namespace Redemption
{
    internal static class Issues
    {
        public const string Sources = "PST/OST, OLM and Outlook sources: their stand-ins, and adding them to the tree";
    }
}
