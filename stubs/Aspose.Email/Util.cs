// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). Small helpers shared by the other files: paths, file sniffing, text.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using MimeKit.Text;

namespace Aspose.Email
{
    internal static class Util
    {
        /// <summary>
        /// The program writes Windows paths ('\' separators, sometimes the \\?\ long-path
        /// prefix). On other systems the separators become '/' and the prefix goes, so that the
        /// Path methods see the parts.
        /// </summary>
        internal static string LocalPath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            if (Path.DirectorySeparatorChar == '/')
            {
                if (path.StartsWith(@"\\?\", StringComparison.Ordinal))
                {
                    path = path.Substring(4);
                }
                path = path.Replace('\\', '/');
            }
            return path;
        }

        internal enum FileKind { Eml, Emlx, Msg }

        /// <summary>
        /// Tells the kinds apart by their first bytes: an OLE compound file is a .msg, a first
        /// line of digits only is an .emlx, anything else is read as RFC 822.
        /// </summary>
        internal static FileKind Sniff(byte[] data)
        {
            byte[] ole = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };
            if (data.Length >= ole.Length)
            {
                bool same = true;
                for (int i = 0; i < ole.Length; i++)
                {
                    if (data[i] != ole[i])
                    {
                        same = false;
                        break;
                    }
                }
                if (same)
                {
                    return FileKind.Msg;
                }
            }
            int digits = 0;
            int pos = 0;
            while (pos < data.Length && (data[pos] == ' ' || data[pos] == '\t'))
            {
                pos++;
            }
            while (pos < data.Length && data[pos] >= '0' && data[pos] <= '9')
            {
                pos++;
                digits++;
            }
            while (pos < data.Length && (data[pos] == ' ' || data[pos] == '\t' || data[pos] == '\r'))
            {
                pos++;
            }
            if (digits > 0 && pos < data.Length && data[pos] == '\n')
            {
                return FileKind.Emlx;
            }
            return FileKind.Eml;
        }

        internal static string Html(string text)
        {
            return text == null ? "" : WebUtility.HtmlEncode(text);
        }

        internal static string FormatDate(DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                return "";
            }
            return date.ToString("dddd, MMMM d, yyyy h:mm tt", CultureInfo.InvariantCulture);
        }

        /// <summary>Converts a DateTimeOffset that may be absent to local time (MinValue when absent).</summary>
        internal static DateTime Local(DateTimeOffset? value)
        {
            if (!value.HasValue || value.Value == DateTimeOffset.MinValue)
            {
                return DateTime.MinValue;
            }
            return value.Value.LocalDateTime;
        }

        /// <summary>Local (or unspecified) time to UTC for writers that want UTC; null for MinValue.</summary>
        internal static DateTime? Utc(DateTime value)
        {
            if (value == DateTime.MinValue)
            {
                return null;
            }
            return value.Kind == DateTimeKind.Utc ? value : value.ToUniversalTime();
        }

        /// <summary>
        /// The text of an HTML body: tags dropped, block ends turned into line breaks, script
        /// and style content skipped, entities decoded (MimeKit's tokenizer does the parsing).
        /// </summary>
        internal static string HtmlToText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }
            var sb = new StringBuilder();
            var tokenizer = new HtmlTokenizer(new StringReader(html));
            int skip = 0;
            while (tokenizer.ReadNextToken(out HtmlToken token))
            {
                if (token is HtmlTagToken tag)
                {
                    switch (tag.Id)
                    {
                        case HtmlTagId.Script:
                        case HtmlTagId.Style:
                        case HtmlTagId.Head:
                        case HtmlTagId.Title:
                            if (tag.IsEndTag)
                            {
                                skip = Math.Max(0, skip - 1);
                            }
                            else if (!tag.IsEmptyElement)
                            {
                                skip++;
                            }
                            break;
                        case HtmlTagId.Br:
                            sb.Append('\n');
                            break;
                        case HtmlTagId.P:
                        case HtmlTagId.Div:
                        case HtmlTagId.TR:
                        case HtmlTagId.LI:
                        case HtmlTagId.H1:
                        case HtmlTagId.H2:
                        case HtmlTagId.H3:
                        case HtmlTagId.H4:
                        case HtmlTagId.H5:
                        case HtmlTagId.H6:
                        case HtmlTagId.Table:
                        case HtmlTagId.BlockQuote:
                        case HtmlTagId.Pre:
                        case HtmlTagId.HR:
                            if (sb.Length > 0 && sb[sb.Length - 1] != '\n')
                            {
                                sb.Append('\n');
                            }
                            break;
                        case HtmlTagId.TD:
                        case HtmlTagId.TH:
                            if (!tag.IsEndTag && sb.Length > 0 && sb[sb.Length - 1] != '\n')
                            {
                                sb.Append('\t');
                            }
                            break;
                    }
                }
                else if (token is HtmlDataToken data && skip == 0)
                {
                    sb.Append(data.Data);
                }
            }
            // Collapse the runs of blank lines that nested blocks leave.
            string text = sb.ToString().Replace("\r\n", "\n");
            var lines = text.Split('\n');
            var result = new StringBuilder();
            int blank = 0;
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd();
                if (line.Trim().Length == 0)
                {
                    blank++;
                    if (blank > 1 || result.Length == 0)
                    {
                        continue;
                    }
                }
                else
                {
                    blank = 0;
                }
                result.Append(line).Append("\r\n");
            }
            return result.ToString().TrimEnd();
        }

        /// <summary>A file name that the file system accepts, made from any text.</summary>
        internal static string SafeFileName(string name, string fallback)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                name = fallback;
            }
            var sb = new StringBuilder();
            var invalid = Path.GetInvalidFileNameChars();
            foreach (char c in name)
            {
                sb.Append(Array.IndexOf(invalid, c) >= 0 || c == '\\' || c == '/' || c == ':' ? '_' : c);
            }
            string result = sb.ToString().Trim();
            return result.Length == 0 ? fallback : result;
        }

        internal static byte[] ReadAll(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
