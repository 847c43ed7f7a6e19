// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). MBOX reading (MimeKit's parser in mbox mode) and mboxrd writing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxLoadOptions
    {
        public bool LeaveOpen { get; set; }
        public Encoding PreferredTextEncoding { get; set; }
    }

    /// <summary>Reads the messages of an MBOX file.</summary>
    public abstract class MboxStorageReader : IDisposable
    {
        /// <summary>Opens the file for reading (others may read it at the same time).</summary>
        public static MboxStorageReader CreateReader(string path, bool leaveOpen)
        {
            var stream = new FileStream(Util.LocalPath(path), FileMode.Open, FileAccess.Read, FileShare.Read);
            return new MboxFileReader(stream, leaveOpen);
        }

        /// <summary>The messages in file order; each enumeration reads from the start.</summary>
        public abstract IEnumerable<MailMessage> EnumerateMessages();

        /// <summary>The number of messages in the file.</summary>
        public abstract int GetTotalItemsCount();

        public abstract void Dispose();
    }

    internal sealed class MboxFileReader : MboxStorageReader
    {
        private Stream stream;
        private readonly bool leaveOpen;

        internal MboxFileReader(Stream stream, bool leaveOpen)
        {
            this.stream = stream;
            this.leaveOpen = leaveOpen;
        }

        public override IEnumerable<MailMessage> EnumerateMessages()
        {
            foreach (MimeMessage message in Parse())
            {
                yield return new MailMessage(message);
            }
        }

        public override int GetTotalItemsCount()
        {
            int count = 0;
            foreach (MimeMessage message in Parse())
            {
                count++;
            }
            return count;
        }

        private IEnumerable<MimeMessage> Parse()
        {
            if (stream == null)
            {
                throw new ObjectDisposedException(nameof(MboxStorageReader));
            }
            stream.Position = 0;
            var parser = new MimeParser(stream, MimeFormat.Mbox);
            while (!parser.IsEndOfStream)
            {
                MimeMessage message;
                try
                {
                    message = parser.ParseMessage();
                }
                catch (FormatException)
                {
                    // No (further) "From " line: the rest is not a message.
                    yield break;
                }
                Unquote(message);
                yield return message;
            }
        }

        /// <summary>
        /// Undoes the mboxrd quoting: in every part whose content is stored as lines (not
        /// base64), a line "&gt;From ", "&gt;&gt;From "... loses one '&gt;'.
        /// </summary>
        private static void Unquote(MimeMessage message)
        {
            foreach (MimeEntity entity in message.BodyParts)
            {
                if (!(entity is MimePart part) || part.Content == null)
                {
                    continue;
                }
                if (part.ContentTransferEncoding == ContentEncoding.Base64 || part.ContentTransferEncoding == ContentEncoding.UUEncode)
                {
                    continue;
                }
                byte[] data;
                using (var ms = new MemoryStream())
                {
                    part.Content.WriteTo(ms);
                    data = ms.ToArray();
                }
                byte[] unquoted = Mboxrd.Unquote(data);
                if (unquoted != data)
                {
                    part.Content = new MimeContent(new MemoryStream(unquoted, false), part.Content.Encoding);
                }
            }
        }

        public override void Dispose()
        {
            if (stream != null && !leaveOpen)
            {
                stream.Dispose();
            }
            stream = null;
        }
    }

    /// <summary>Writes messages to an MBOX file.</summary>
    public abstract class MboxStorageWriter : IDisposable
    {
        public abstract void WriteMessage(MailMessage message);
        public abstract void Dispose();
    }

    /// <summary>
    /// Writes an mboxrd file: each message after a "From sender asctime-date" line, with every
    /// line that starts with '&gt;'* "From " given one more '&gt;', and a blank line after it.
    /// </summary>
    public class MboxrdStorageWriter : MboxStorageWriter
    {
        private Stream stream;
        private readonly bool leaveOpen;

        /// <summary>Creates the file (an existing one is overwritten).</summary>
        public MboxrdStorageWriter(string path, bool leaveOpen)
        {
            stream = new FileStream(Util.LocalPath(path), FileMode.Create, FileAccess.Write, FileShare.Read);
            this.leaveOpen = leaveOpen;
        }

        public override void WriteMessage(MailMessage message)
        {
            if (stream == null)
            {
                throw new ObjectDisposedException(nameof(MboxrdStorageWriter));
            }
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            MimeMessage mime = message.Mime;
            MailboxAddress sender = mime.Sender ?? MimeParts.FirstMailbox(mime.From);
            string address = string.IsNullOrEmpty(sender?.Address) ? "MAILER-DAEMON" : sender.Address.Replace(" ", "");
            DateTime date = mime.Date == DateTimeOffset.MinValue ? DateTime.UtcNow : mime.Date.UtcDateTime;
            string asctime = date.ToString("ddd MMM ", CultureInfo.InvariantCulture) +
                date.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2) +
                date.ToString(" HH:mm:ss yyyy", CultureInfo.InvariantCulture);
            byte[] fromLine = Encoding.ASCII.GetBytes("From " + address + " " + asctime + "\n");

            byte[] body;
            using (var ms = new MemoryStream())
            {
                var format = FormatOptions.Default.Clone();
                format.NewLineFormat = NewLineFormat.Unix;
                mime.WriteTo(format, ms);
                body = Mboxrd.Quote(ms.ToArray());
            }
            stream.Write(fromLine, 0, fromLine.Length);
            stream.Write(body, 0, body.Length);
            if (body.Length > 0 && body[body.Length - 1] != '\n')
            {
                stream.WriteByte((byte)'\n');
            }
            stream.WriteByte((byte)'\n');
            stream.Flush();
        }

        public override void Dispose()
        {
            if (stream != null)
            {
                stream.Flush();
                if (!leaveOpen)
                {
                    stream.Dispose();
                }
            }
            stream = null;
        }
    }

    /// <summary>The mboxrd line quoting, on bytes.</summary>
    internal static class Mboxrd
    {
        private static readonly byte[] From = Encoding.ASCII.GetBytes("From ");

        // Length of the '>' run at a line start when "From " follows it, else -1.
        private static int QuoteDepth(byte[] data, int start)
        {
            int i = start;
            while (i < data.Length && data[i] == '>')
            {
                i++;
            }
            if (i + From.Length > data.Length)
            {
                return -1;
            }
            for (int k = 0; k < From.Length; k++)
            {
                if (data[i + k] != From[k])
                {
                    return -1;
                }
            }
            return i - start;
        }

        internal static byte[] Quote(byte[] data)
        {
            var output = new MemoryStream(data.Length + 16);
            int lineStart = 0;
            while (lineStart < data.Length)
            {
                int end = Array.IndexOf(data, (byte)'\n', lineStart);
                int next = end < 0 ? data.Length : end + 1;
                if (QuoteDepth(data, lineStart) >= 0)
                {
                    output.WriteByte((byte)'>');
                }
                output.Write(data, lineStart, next - lineStart);
                lineStart = next;
            }
            return output.ToArray();
        }

        /// <summary>Returns the same array when nothing is quoted.</summary>
        internal static byte[] Unquote(byte[] data)
        {
            MemoryStream output = null;
            int copied = 0;
            int lineStart = 0;
            while (lineStart < data.Length)
            {
                int end = Array.IndexOf(data, (byte)'\n', lineStart);
                int next = end < 0 ? data.Length : end + 1;
                if (QuoteDepth(data, lineStart) > 0)
                {
                    if (output == null)
                    {
                        output = new MemoryStream(data.Length);
                    }
                    output.Write(data, copied, lineStart - copied);
                    copied = lineStart + 1;
                }
                lineStart = next;
            }
            if (output == null)
            {
                return data;
            }
            output.Write(data, copied, data.Length - copied);
            return output.ToArray();
        }
    }
}
