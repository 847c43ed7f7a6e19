using System;
using System.IO;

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
