// Part of a stand-in for Aspose.Words written for this project from its callers (a renderer
// stand-in, see DESIGN.md "Outside code and its stand-ins"). It is not the maker's code.
using System;
using System.IO;

namespace Aspose.Words
{
    internal static class Issues
    {
        public const string Export = "Export the checked folders: ExportFileDialogMain, Export_Operation's run, and the writers behind it";
    }

    public enum SaveFormat
    {
        Doc,
        Docx,
        Html,
        Mhtml,
        Pdf
    }

    public class Document
    {
        public Document(string path)
        {
            throw new NotImplementedException(Issues.Export);
        }

        public Document(Stream s)
        {
            throw new NotImplementedException(Issues.Export);
        }

        public void Save(string path, SaveFormat f)
        {
            throw new NotImplementedException(Issues.Export);
        }
    }
}
