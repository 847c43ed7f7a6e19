// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). Only the members the project calls exist.
namespace Aspose.Email
{
    // Titles of the issues that fill in the members which still throw.
    internal static class Pending
    {
        internal const string Sources = "PST/OST, OLM and Outlook sources: their stand-ins, and adding them to the tree";
        internal const string Reading = "View a folder: its items in the grid, paging, and the preview";
        internal const string Writing = "Export the checked folders: ExportFileDialogMain, Export_Operation's run, and the writers behind it";
        internal const string Attachments = "Extract attachments and e-mail addresses: the four option dialogs and MigrationLevel's run";
    }
}
