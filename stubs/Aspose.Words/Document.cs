// Part of a stand-in for Aspose.Words written for this project from its callers (a renderer
// stand-in, see README.md). It is not the maker's code.
// It reads HTML or MHTML and writes it as HTML, MHTML (MimeKit), DOCX (DocumentFormat.OpenXml),
// PDF (PDFsharp) or, for Doc, RTF: the document formats get the text, one paragraph per block.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using MimeKit;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Doc,
        Docx,
        Html,
        Mhtml,
        Pdf
    }

    /// <summary>
    /// A document loaded from HTML or MHTML. It keeps the HTML, the encoding it came in, the
    /// parts an MHTML carried beside it (pictures and the like) and, for MHTML, the message it
    /// was read from, and saves them in one of the <see cref="SaveFormat"/> formats.
    /// </summary>
    public class Document
    {
        private string html;
        private Encoding encoding;
        private MimeMessage source;
        private readonly List<MimePart> resources = new List<MimePart>();
        private List<Paragraph> paragraphs;

        /// <summary>
        /// Reads the HTML or MHTML file at the path. Whether it is MHTML is told from its content,
        /// not from its name.
        /// </summary>
        public Document(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            Load(File.ReadAllBytes(LocalPath(path)));
        }

        /// <summary>
        /// Reads HTML or MHTML from the stream, from its current position to its end. A seekable
        /// stream that stands at its end (written and not rewound) is read from its start. The
        /// stream is left open.
        /// </summary>
        public Document(Stream s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }
            if (s.CanSeek && s.Position >= s.Length)
            {
                s.Position = 0;
            }
            using (var copy = new MemoryStream())
            {
                s.CopyTo(copy);
                Load(copy.ToArray());
            }
        }

        /// <summary>
        /// Writes the document to the path in the given format. An existing file is replaced.
        /// </summary>
        public void Save(string path, SaveFormat f)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            path = LocalPath(path);
            switch (f)
            {
                case SaveFormat.Html:
                    File.WriteAllBytes(path, encoding.GetBytes(InlineResources()));
                    break;
                case SaveFormat.Mhtml:
                    SaveMhtml(path);
                    break;
                case SaveFormat.Docx:
                    SaveDocx(path);
                    break;
                case SaveFormat.Pdf:
                    SavePdf(path);
                    break;
                case SaveFormat.Doc:
                    SaveRtf(path);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(f));
            }
        }

        // Loading.

        private void Load(byte[] data)
        {
            if (LooksLikeMime(data))
            {
                LoadMime(data);
            }
            else
            {
                int bom;
                encoding = DetectEncoding(data, out bom);
                html = encoding.GetString(data, bom, data.Length - bom);
            }
        }

        /// <summary>
        /// True when the data opens with a block of header lines that names a Content-Type or a
        /// MIME-Version, as an MHTML file does; HTML opens with markup instead.
        /// </summary>
        private static bool LooksLikeMime(byte[] data)
        {
            string head = Encoding.GetEncoding("iso-8859-1").GetString(data, 0, Math.Min(data.Length, 16384));
            head = head.TrimStart('\uFEFF', '\u00EF', '\u00BB', '\u00BF', ' ', '\t', '\r', '\n');
            if (!Regex.IsMatch(head, @"^[!-9;-~]+:"))
            {
                return false;
            }
            Match end = Regex.Match(head, @"\r?\n\r?\n");
            string headers = end.Success ? head.Substring(0, end.Index) : head;
            return Regex.IsMatch(headers, @"^(Content-Type|MIME-Version)\s*:", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }

        private void LoadMime(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                source = MimeMessage.Load(stream);
            }
            List<MimePart> parts = source.BodyParts.OfType<MimePart>().ToList();
            TextPart root = (source.Body as MultipartRelated)?.Root as TextPart;
            if (root == null || !root.IsHtml)
            {
                root = parts.OfType<TextPart>().FirstOrDefault(p => p.IsHtml && !p.IsAttachment)
                    ?? parts.OfType<TextPart>().FirstOrDefault(p => !p.IsAttachment);
            }
            if (root == null)
            {
                html = "<html><body></body></html>";
                encoding = new UTF8Encoding(false);
            }
            else if (root.IsHtml)
            {
                html = root.GetText(out encoding);
            }
            else
            {
                html = "<html><body><pre>" + WebUtility.HtmlEncode(root.GetText(out encoding)) + "</pre></body></html>";
            }
            if (encoding is UTF8Encoding)
            {
                encoding = new UTF8Encoding(false);
            }
            // Pictures and other parts the HTML refers to; a plain-text alternative of the body
            // is left out.
            resources.AddRange(parts.Where(p => p != root
                && (!(p is TextPart) || p.ContentId != null || p.ContentLocation != null)));
        }

        /// <summary>
        /// The encoding of an HTML file: its byte order mark, else the charset its markup declares,
        /// else UTF-8 when the bytes are valid UTF-8, else Windows-1252.
        /// </summary>
        private static Encoding DetectEncoding(byte[] data, out int bom)
        {
            bom = 0;
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
            {
                bom = 3;
                return new UTF8Encoding(false);
            }
            if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
            {
                bom = 2;
                return Encoding.Unicode;
            }
            if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
            {
                bom = 2;
                return Encoding.BigEndianUnicode;
            }
            string head = Encoding.ASCII.GetString(data, 0, Math.Min(data.Length, 4096));
            Match m = Regex.Match(head, @"<meta[^>]*charset\s*=\s*[""']?([A-Za-z0-9_:.\-]+)", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                try
                {
                    Encoding declared = Encoding.GetEncoding(m.Groups[1].Value);
                    return declared is UTF8Encoding ? new UTF8Encoding(false) : declared;
                }
                catch (ArgumentException)
                {
                }
            }
            try
            {
                new UTF8Encoding(false, true).GetString(data);
                return new UTF8Encoding(false);
            }
            catch (DecoderFallbackException)
            {
                return CodePage1252();
            }
        }

        private static Encoding CodePage1252()
        {
            try
            {
                return Encoding.GetEncoding(1252);
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException)
            {
                return Encoding.GetEncoding("iso-8859-1");
            }
        }

        /// <summary>
        /// A path as the file system takes it: under Mono the Windows long-path prefix \\?\ that
        /// callers put before long paths is dropped.
        /// </summary>
        private static string LocalPath(string path)
        {
            if (Path.DirectorySeparatorChar == '/' && path.StartsWith(@"\\?\", StringComparison.Ordinal))
            {
                return path.Substring(4);
            }
            return path;
        }

        // Html and Mhtml.

        /// <summary>
        /// The HTML with each reference to a part of the MHTML (by cid: or by its Content-Location)
        /// replaced by a data: URI holding that part, so that the HTML stands alone.
        /// </summary>
        private string InlineResources()
        {
            if (resources.Count == 0)
            {
                return html;
            }
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            bool changed = false;
            foreach (HtmlNode node in doc.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element).ToList())
            {
                foreach (HtmlAttribute attribute in node.Attributes.Where(a => a.Name == "src" || a.Name == "href" || a.Name == "background").ToList())
                {
                    MimePart part = FindResource(HtmlEntity.DeEntitize(attribute.Value ?? "").Trim());
                    if (part != null && part.Content != null)
                    {
                        using (var bytes = new MemoryStream())
                        {
                            part.Content.DecodeTo(bytes);
                            attribute.Value = "data:" + part.ContentType.MimeType + ";base64," + Convert.ToBase64String(bytes.ToArray());
                        }
                        changed = true;
                    }
                }
            }
            return changed ? doc.DocumentNode.OuterHtml : html;
        }

        private MimePart FindResource(string reference)
        {
            if (reference.Length == 0)
            {
                return null;
            }
            if (reference.StartsWith("cid:", StringComparison.OrdinalIgnoreCase))
            {
                string id = Uri.UnescapeDataString(reference.Substring(4)).Trim('<', '>');
                return resources.FirstOrDefault(p => string.Equals(p.ContentId, id, StringComparison.OrdinalIgnoreCase));
            }
            return resources.FirstOrDefault(p => p.ContentLocation != null
                && (string.Equals(p.ContentLocation.OriginalString, reference, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Uri.UnescapeDataString(p.ContentLocation.OriginalString), Uri.UnescapeDataString(reference), StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Writes a multipart/related message: the HTML first (as the root), then the parts the
        /// MHTML it came from carried. Subject and date come from that MHTML, or the subject from
        /// the HTML's title.
        /// </summary>
        private void SaveMhtml(string path)
        {
            var root = new TextPart("html");
            root.SetText(encoding, html);
            root.ContentTransferEncoding = ContentEncoding.QuotedPrintable;
            var related = new MultipartRelated();
            related.ContentType.Parameters["type"] = "text/html";
            related.Add(root);
            foreach (MimePart part in resources)
            {
                related.Add(part);
            }
            var message = new MimeMessage();
            if (source != null)
            {
                message.Subject = source.Subject ?? "";
                message.Date = source.Date;
                message.From.AddRange(source.From);
            }
            else
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(html);
                HtmlNode title = doc.DocumentNode.SelectSingleNode("//title");
                message.Subject = title == null ? "" : HtmlEntity.DeEntitize(title.InnerText).Trim();
            }
            if (message.From.Count == 0)
            {
                message.Headers.Remove(HeaderId.From);
            }
            message.Body = related;
            message.WriteTo(path);
        }

        // The text, for Docx, Pdf and Doc.

        private sealed class Paragraph
        {
            public string Text;
            public bool Heading;
        }

        /// <summary>
        /// The text of the HTML as paragraphs: each heading, paragraph, list item, table row and
        /// other block becomes one paragraph, a line break ends one, the cells of a row are parted
        /// by tabs, and text in pre keeps its lines. Scripts, styles and the head are left out.
        /// </summary>
        private List<Paragraph> Paragraphs()
        {
            if (paragraphs == null)
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(html);
                var collector = new TextCollector();
                collector.Walk(doc.DocumentNode);
                collector.Flush(false);
                paragraphs = collector.Result;
            }
            return paragraphs;
        }

        private sealed class TextCollector
        {
            private static readonly HashSet<string> Skipped = new HashSet<string>
            {
                "head", "title", "script", "style", "noscript", "template", "xml", "meta", "link", "object", "iframe"
            };
            private static readonly HashSet<string> Blocks = new HashSet<string>
            {
                "html", "body", "p", "div", "table", "thead", "tbody", "tfoot", "tr", "caption", "ul", "ol", "dl", "dt", "dd",
                "blockquote", "pre", "address", "center", "section", "article", "header", "footer", "nav", "aside", "main",
                "form", "fieldset", "legend", "figure", "figcaption", "h1", "h2", "h3", "h4", "h5", "h6", "li"
            };

            public readonly List<Paragraph> Result = new List<Paragraph>();
            private readonly StringBuilder line = new StringBuilder();
            private int pre;
            private int heading;

            public void Walk(HtmlNode node)
            {
                if (node.NodeType == HtmlNodeType.Text)
                {
                    Append(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text));
                    return;
                }
                if (node.NodeType == HtmlNodeType.Comment)
                {
                    return;
                }
                if (node.NodeType == HtmlNodeType.Document)
                {
                    WalkChildren(node);
                    return;
                }
                string name = node.Name.ToLowerInvariant();
                if (Skipped.Contains(name))
                {
                    return;
                }
                if (name == "br")
                {
                    Flush(true);
                    return;
                }
                if (name == "hr")
                {
                    Flush(false);
                    return;
                }
                if (name == "td" || name == "th")
                {
                    if (line.Length > 0)
                    {
                        line.Append('\t');
                    }
                    WalkChildren(node);
                    return;
                }
                if (!Blocks.Contains(name))
                {
                    WalkChildren(node);
                    return;
                }
                Flush(false);
                bool isHeading = name.Length == 2 && name[0] == 'h' && name[1] >= '1' && name[1] <= '6';
                heading += isHeading ? 1 : 0;
                pre += name == "pre" ? 1 : 0;
                if (name == "li")
                {
                    HtmlNode list = node.ParentNode;
                    if (list != null && list.Name.Equals("ol", StringComparison.OrdinalIgnoreCase))
                    {
                        line.Append(list.ChildNodes.TakeWhile(c => c != node).Count(c => c.Name.Equals("li", StringComparison.OrdinalIgnoreCase)) + 1).Append(". ");
                    }
                    else
                    {
                        line.Append("\u2022 ");
                    }
                }
                WalkChildren(node);
                Flush(false);
                heading -= isHeading ? 1 : 0;
                pre -= name == "pre" ? 1 : 0;
            }

            private void WalkChildren(HtmlNode node)
            {
                foreach (HtmlNode child in node.ChildNodes)
                {
                    Walk(child);
                }
            }

            /// <summary>
            /// Adds text to the current line. Outside pre, runs of white space become one space
            /// and none starts a line; a no-break space is kept, so that a paragraph holding only
            /// one still makes an empty line. Inside pre each line break ends a paragraph.
            /// </summary>
            private void Append(string text)
            {
                foreach (char c in text)
                {
                    if (pre > 0 && c == '\n')
                    {
                        Flush(true);
                    }
                    else if (c == '\r' && pre > 0)
                    {
                    }
                    else if (pre > 0 && c == '\t')
                    {
                        line.Append("    ");
                    }
                    else if (c == '\u00A0')
                    {
                        line.Append(c);
                    }
                    else if (char.IsWhiteSpace(c))
                    {
                        if (pre > 0)
                        {
                            line.Append(' ');
                        }
                        else if (line.Length > 0 && line[line.Length - 1] != ' ' && line[line.Length - 1] != '\t')
                        {
                            line.Append(' ');
                        }
                    }
                    else if (c >= ' ' && c != '\uFFFE' && c != '\uFFFF')
                    {
                        line.Append(c);
                    }
                }
            }

            /// <summary>
            /// Ends the current paragraph. An empty line is only kept when asked (a line break);
            /// between blocks it is dropped.
            /// </summary>
            public void Flush(bool keepEmpty)
            {
                if (line.Length == 0 && !keepEmpty)
                {
                    return;
                }
                string text = line.ToString();
                if (pre == 0)
                {
                    text = Regex.Replace(text, " *\t *", "\t").Trim(' ', '\t');
                }
                text = text.Replace('\u00A0', ' ').TrimEnd();
                Result.Add(new Paragraph { Text = text, Heading = heading > 0 });
                line.Clear();
            }
        }

        // Docx.

        private void SaveDocx(string path)
        {
            var body = new W.Body();
            foreach (Paragraph paragraph in Paragraphs())
            {
                var run = new W.Run();
                if (paragraph.Heading)
                {
                    run.AppendChild(new W.RunProperties(new W.Bold(), new W.FontSize { Val = "28" }));
                }
                string[] pieces = paragraph.Text.Split('\t');
                for (int i = 0; i < pieces.Length; i++)
                {
                    if (i > 0)
                    {
                        run.AppendChild(new W.TabChar());
                    }
                    run.AppendChild(new W.Text(pieces[i]) { Space = SpaceProcessingModeValues.Preserve });
                }
                body.AppendChild(new W.Paragraph(run));
            }
            // A4 with 2 cm margins, as the PDF.
            body.AppendChild(new W.SectionProperties(
                new W.PageSize { Width = 11906U, Height = 16838U },
                new W.PageMargin { Top = 1134, Right = 1134U, Bottom = 1134, Left = 1134U, Header = 708U, Footer = 708U, Gutter = 0U }));
            using (WordprocessingDocument package = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = package.AddMainDocumentPart();
                main.Document = new W.Document(body);
            }
        }

        // Pdf.

        /// <summary>
        /// Writes the paragraphs on A4 pages with 2 cm margins, wrapping lines at word bounds (a
        /// word wider than the line is cut) and starting a new page when one is full.
        /// </summary>
        private void SavePdf(string path)
        {
            PdfFonts.Install();
            const double Margin = 56.7;
            var text = new XFont(PdfFonts.Family, 10, XFontStyleEx.Regular);
            var title = new XFont(PdfFonts.Family, 13, XFontStyleEx.Bold);
            using (var pdf = new PdfDocument())
            {
                PdfPage page = null;
                XGraphics graphics = null;
                double y = 0;
                Action newPage = () =>
                {
                    graphics?.Dispose();
                    page = pdf.AddPage();
                    page.Size = PdfSharp.PageSize.A4;
                    graphics = XGraphics.FromPdfPage(page);
                    y = Margin;
                };
                newPage();
                double width = page.Width.Point - 2 * Margin;
                foreach (Paragraph paragraph in Paragraphs())
                {
                    XFont font = paragraph.Heading ? title : text;
                    double height = font.GetHeight();
                    foreach (string row in Wrap(graphics, paragraph.Text.Replace("\t", "    "), font, width))
                    {
                        if (y + height > page.Height.Point - Margin)
                        {
                            newPage();
                        }
                        graphics.DrawString(row, font, XBrushes.Black, Margin, y, XStringFormats.TopLeft);
                        y += height;
                    }
                    y += height * 0.4;
                }
                graphics.Dispose();
                pdf.Save(path);
            }
        }

        private static IEnumerable<string> Wrap(XGraphics graphics, string text, XFont font, double width)
        {
            var row = new StringBuilder();
            foreach (string word in text.Split(' '))
            {
                string candidate = row.Length == 0 ? word : row + " " + word;
                if (graphics.MeasureString(candidate, font).Width <= width)
                {
                    row.Clear().Append(candidate);
                    continue;
                }
                if (row.Length > 0)
                {
                    yield return row.ToString();
                    row.Clear();
                }
                foreach (char c in word)
                {
                    if (row.Length > 0 && graphics.MeasureString(row.ToString() + c, font).Width > width)
                    {
                        yield return row.ToString();
                        row.Clear();
                    }
                    row.Append(c);
                }
            }
            yield return row.ToString();
        }

        // Doc: no served package writes Word 97, so the text is written as RTF, which Word opens.

        private void SaveRtf(string path)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0\uc1{\fonttbl{\f0\fswiss\fcharset0 Arial;}}");
            rtf.Append(@"\paperw11906\paperh16838\margl1134\margr1134\margt1134\margb1134").Append("\r\n");
            foreach (Paragraph paragraph in Paragraphs())
            {
                rtf.Append(paragraph.Heading ? @"\pard\sa120\f0\fs28\b " : @"\pard\sa120\f0\fs20 ");
                foreach (char c in paragraph.Text)
                {
                    if (c == '\\' || c == '{' || c == '}')
                    {
                        rtf.Append('\\').Append(c);
                    }
                    else if (c == '\t')
                    {
                        rtf.Append(@"\tab ");
                    }
                    else if (c > 127)
                    {
                        rtf.Append(@"\u").Append((int)(short)c).Append('?');
                    }
                    else
                    {
                        rtf.Append(c);
                    }
                }
                rtf.Append(paragraph.Heading ? @"\b0\par" : @"\par").Append("\r\n");
            }
            rtf.Append('}');
            File.WriteAllText(path, rtf.ToString(), Encoding.ASCII);
        }
    }
}
