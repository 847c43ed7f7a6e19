using System;
using System.IO;
using System.IO.Compression;

namespace BelsaNor.Tests
{
    /// <summary>
    /// Makes small mail sources in a new temporary folder.
    /// </summary>
    internal static class MailFiles
    {
        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "EmailXportTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static string Eml(string from, string subject)
        {
            return "From: " + from + "\r\nTo: bob@example.com\r\nSubject: " + subject +
                "\r\nDate: Mon, 1 Dec 2025 10:00:00 +0000\r\n\r\nBody of " + subject + "\r\n";
        }

        /// <summary>
        /// A message from, to and cc (cc may be null) carrying one attachment per name, each
        /// holding the text "Content of " and its name.
        /// </summary>
        public static string EmlWithAttachments(string from, string to, string cc, string subject, params string[] attachments)
        {
            string text = "From: " + from + "\r\nTo: " + to + "\r\n" + (cc == null ? "" : "Cc: " + cc + "\r\n") +
                "Subject: " + subject + "\r\nDate: Mon, 1 Dec 2025 10:00:00 +0000\r\nMIME-Version: 1.0\r\n" +
                "Content-Type: multipart/mixed; boundary=\"part\"\r\n\r\n--part\r\nContent-Type: text/plain\r\n\r\nBody of " + subject + "\r\n";
            foreach (string name in attachments)
            {
                text += "--part\r\nContent-Type: application/octet-stream; name=\"" + name + "\"\r\nContent-Disposition: attachment; filename=\"" + name +
                    "\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("Content of " + name)) + "\r\n";
            }
            return text + "--part--\r\n";
        }

        /// <summary>An mbox file of the given messages.</summary>
        public static string MboxOf(params string[] messages)
        {
            string text = "";
            foreach (string message in messages)
                text += "From alice@example.com Mon Dec  1 10:00:00 2025\n" + message.Replace("\r\n", "\n") + "\n";
            return text;
        }

        /// <summary>
        /// An .olm file as the stand-in reads it: a ZIP archive whose entries ("Inbox/m1.eml")
        /// are the messages of its folders.
        /// </summary>
        public static string Olm(string path, params (string entry, string text)[] messages)
        {
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach ((string entry, string text) in messages)
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                        writer.Write(text);
                }
            }
            return path;
        }

        /// <summary>Writes the message of the EML text as a .msg file called name in folder.</summary>
        public static string Msg(string folder, string name, string eml)
        {
            string path = Path.Combine(folder, name);
            Directory.CreateDirectory(folder);
            Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(Write(NewFolder(), "m.eml", eml), new Aspose.Email.EmlLoadOptions()))
                .Save(path, Aspose.Email.SaveOptions.DefaultMsgUnicode);
            return path;
        }

        /// <summary>
        /// The bytes of a .msg file with one directory entry damaged (a storage type that does not
        /// exist), so reading it fails with "Invalid storage type: 9.".
        /// </summary>
        public static byte[] Damaged(byte[] msg)
        {
            byte[] bytes = (byte[])msg.Clone();
            bytes[512 + BitConverter.ToInt32(bytes, 0x30) * 512 + 128 + 0x42] = 9;
            return bytes;
        }

        public static string Write(string folder, string name, string text)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        public static string Mbox(params string[] subjects)
        {
            string text = "";
            foreach (string subject in subjects)
                text += "From alice@example.com Mon Dec  1 10:00:00 2025\n" + Eml("alice@example.com", subject).Replace("\r\n", "\n") + "\n";
            return text;
        }

        /// <summary>The program's own form of a path: Windows separators.</summary>
        public static string Win(string path)
        {
            return path.Replace('/', '\\');
        }
    }
}
