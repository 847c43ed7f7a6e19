// Part of a stand-in for Aspose.Words written for this project from its callers (a renderer
// stand-in, see README.md). It is not the maker's code.
// PDFsharp finds no fonts by itself under Mono; this resolver hands it DejaVu Sans.
using System;
using System.IO;
using PdfSharp.Fonts;

namespace Aspose.Words
{
    /// <summary>
    /// Font resolver for the PDF output: every family is served as DejaVu Sans (regular or bold)
    /// from /usr/share/fonts/truetype/dejavu (Debian package fonts-dejavu-core), or from the
    /// system font folder, where Arial stands in when DejaVu is not there (Windows).
    /// </summary>
    internal sealed class PdfFonts : IFontResolver
    {
        public const string Family = "DejaVu Sans";

        private static readonly PdfFonts Instance = new PdfFonts();
        private static readonly object Gate = new object();

        /// <summary>
        /// Makes this the PDFsharp font resolver, unless one is set already (PDFsharp allows one
        /// per application).
        /// </summary>
        public static void Install()
        {
            lock (Gate)
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = Instance;
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            if (bold && Find(true) == null)
            {
                return new FontResolverInfo("Regular", true, italic);
            }
            return new FontResolverInfo(bold ? "Bold" : "Regular", false, italic);
        }

        public byte[] GetFont(string faceName)
        {
            string path = Find(faceName == "Bold") ?? Find(false);
            if (path == null)
            {
                throw new FileNotFoundException("No font for the PDF output: DejaVuSans.ttf is not in /usr/share/fonts/truetype/dejavu (install fonts-dejavu-core).");
            }
            return File.ReadAllBytes(path);
        }

        private static string Find(bool bold)
        {
            string system = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            string[] candidates =
            {
                Path.Combine("/usr/share/fonts/truetype/dejavu", bold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf"),
                system.Length == 0 ? null : Path.Combine(system, bold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf"),
                system.Length == 0 ? null : Path.Combine(system, bold ? "arialbd.ttf" : "arial.ttf")
            };
            foreach (string candidate in candidates)
            {
                if (candidate != null && File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
