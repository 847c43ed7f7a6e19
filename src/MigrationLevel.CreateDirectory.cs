/*
 * Creates the folder for a download path and returns the path that was actually used, trying up to
 * three spellings of it in turn. The path is first cleaned: dots before a backslash and at the end
 * are dropped, and each character from Path.GetInvalidPathChars becomes '_'. If the cleaned name
 * is taken, "(0)", "(1)" and so on are appended until a free name is found. When that attempt
 * throws, the same steps are retried on the "\\?\" extended-length form, and if that throws too,
 * on a "\\?\UNC\" form. A folder that already exists is returned unchanged, and an empty string
 * marks the cases where nothing was created.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel
    {
        /// <summary>
        /// The result is the created path, which may carry a "(n)" suffix or a "\\?\" prefix;
        /// strDownload itself when that folder already exists; or "" when nothing was created.
        /// objTop is used only to show an error box.
        /// </summary>
        public static string strToCreateDirectory(string strDownload, int iTotal, Form objTop)
        {
            // Stays "" until a folder is found or created, and it is the value that every return
            // hands back.
            string strDownloadday = "";
            try
            {
                // With Export_Operation.m_BoolEmptyFolder set, nothing is created unless iTotal is
                // above zero. For example, with the flag set and iTotal 0, all the work is skipped
                // and "" is returned.
                if (Export_Operation.m_BoolEmptyFolder)
                {
                    if (iTotal > 0)
                    {
                        // Only a missing folder is cleaned and created; an existing one skips to
                        // the assignment after this block and is returned exactly as passed.
                        if (!Directory.Exists(strDownload))
                        {
                            try
                            {
                                // Replace is repeated until no ".\" is left, so a whole run of
                                // dots before a backslash goes: "C:\Out\Mail..\Sub" becomes
                                // "C:\Out\Mail.\Sub" and then "C:\Out\Mail\Sub".
                                while (strDownload.Contains(".\\"))
                                {
                                    strDownload = strDownload.Replace(".\\", "\\");
                                }
                                // Dots at the very end are dropped too, so "C:\Out\Re." becomes
                                // "C:\Out\Re".
                                strDownload = strDownload.TrimEnd('.');
                                // Each character that Path.GetInvalidPathChars reports is replaced
                                // with '_', so "C:\Out\A|B" becomes "C:\Out\A_B".
                                char[] invalidPathChars = Path.GetInvalidPathChars();
                                foreach (char item in invalidPathChars)
                                {
                                    if (strDownload.Contains(item))
                                    {
                                        strDownload = strDownload.Replace(item, '_');
                                    }
                                }
                                // Cleanup can turn a missing path into an existing one. Example:
                                // "C:\Out\A|B" is missing but "C:\Out\A_B" exists, so the else
                                // branch creates "C:\Out\A_B(0)", or "C:\Out\A_B(1)" if "(0)" is
                                // taken as well.
                                if (!Directory.Exists(strDownload))
                                {
                                    Directory.CreateDirectory(strDownload);
                                }
                                else
                                {
                                    string str = strDownload;
                                    int value = 0;
                                    while (Directory.Exists(strDownload))
                                    {
                                        // Each try appends the counter to the saved base in str,
                                        // not to the previous try, so the names run "(0)", "(1)",
                                        // "(2)" instead of piling up as "(0)(1)".
                                        strDownload = str + "(" + value + ")";
                                        value++;
                                    }
                                    Directory.CreateDirectory(strDownload);
                                }

                                // The cleaned, possibly suffixed path is returned, not the
                                // caller's string.
                                strDownloadday = strDownload;
                                return strDownloadday;
                            }
                            catch (Exception ex)
                            {
                                // A log line with the time, message and stack trace goes to
                                // WriteLog. strDownload keeps whatever cleanup ran before the
                                // throw, and the fallbacks below build on that value.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                // The message is matched as exact text. On a match the user is
                                // told and no fallback runs, so strDownloadday stays "" and "" is
                                // returned.
                                if (ex.Message.Equals("Illegal characters in path."))
                                {
                                    // Invoke runs MessageBox.Show on the thread that owns objTop
                                    // and waits until the box is closed, so this method can be
                                    // called from a worker thread.
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                }
                                else
                                {
                                    try
                                    {
                                        string strDownloaddayout = "";
                                        // The second try uses the Windows extended-length prefix
                                        // "\\?\", which lifts the usual path length limit. A path
                                        // that already contains the prefix is used as it is, so it
                                        // is never prefixed twice.
                                        string strPrefix = "\\\\?\\";
                                        if (strDownload.Contains(strPrefix))
                                        {
                                            strDownloaddayout = strDownload;
                                        }
                                        else
                                        {
                                            strDownloaddayout = strPrefix + strDownload;
                                        }
                                        // Only invalid characters are replaced here; the dot
                                        // removal is not run again on the prefixed string.
                                        char[] invalidPathChars = Path.GetInvalidPathChars();
                                        foreach (char item in invalidPathChars)
                                        {
                                            if (strDownloaddayout.Contains(item))
                                            {
                                                strDownloaddayout = strDownloaddayout.Replace(item, '_');
                                            }
                                        }
                                        if (!Directory.Exists(strDownloaddayout))
                                        {
                                            Directory.CreateDirectory(strDownloaddayout);
                                        }
                                        else
                                        {
                                            // The same "(n)" search as in the first try, now on
                                            // the prefixed string: if "\\?\C:\Out\Box" is taken,
                                            // "\\?\C:\Out\Box(0)" is created.
                                            string str = strDownloaddayout;
                                            int value = 0;
                                            while (Directory.Exists(strDownloaddayout))
                                            {
                                                strDownloaddayout = str + "(" + value + ")";
                                                value++;
                                            }
                                            Directory.CreateDirectory(strDownloaddayout);
                                        }
                                        // On success the caller receives the prefixed form, with
                                        // "\\?\" still in it.
                                        strDownloadday = strDownloaddayout;
                                    }
                                    catch (Exception exc)
                                    {
                                        // The third try treats the path as a network share. If it
                                        // throws as well, the exception reaches the outer catch at
                                        // the end of the method and "" is returned.
                                        WriteLog(DateTime.Now.ToString() + "___" + exc.Message + "\n" + exc.StackTrace + "\n______________________________________\n\n\n");
                                        string strUncPath = "";
                                        // Any "\\?\" is removed from strDownload itself before the
                                        // UNC prefix is added. In either branch "\\srv\share\Mail"
                                        // becomes "\\?\UNC\srv\share\Mail".
                                        if (strDownload.Contains("\\\\?\\"))
                                        {
                                            strDownload = strDownload.Replace("\\\\?\\", "");
                                            strUncPath = "\\\\?\\UNC\\" + strDownload.TrimStart('\\');
                                        }
                                        else
                                        {
                                            // The same form for a path without the "\\?\" prefix:
                                            // the share's leading "\\" is left out.
                                            strUncPath = "\\\\?\\UNC\\" + strDownload.TrimStart('\\');
                                        }
                                        char[] invalidPathChars = Path.GetInvalidPathChars();
                                        foreach (char item in invalidPathChars)
                                        {
                                            if (strUncPath.Contains(item))
                                            {
                                                strUncPath = strUncPath.Replace(item, '_');
                                            }
                                        }
                                        // The same "(n)" search once more, on the UNC form.
                                        if (!Directory.Exists(strUncPath))
                                        {
                                            Directory.CreateDirectory(strUncPath);
                                        }
                                        else
                                        {
                                            string str = strUncPath;
                                            int value = 0;
                                            while (Directory.Exists(strUncPath))
                                            {
                                                strUncPath = str + "(" + value + ")";
                                                value++;
                                            }
                                            Directory.CreateDirectory(strUncPath);
                                        }
                                        strDownloadday = strUncPath;
                                    }
                                }
                                // Returns the path from the second or third try, or "" when the
                                // error box was shown.
                                return strDownloadday;
                            }
                        }

                        // Reached when the flag is set, iTotal is positive and the folder already
                        // exists; the input is returned without cleanup.
                        strDownloadday = strDownload;
                    }
                }
                else
                {
                    // Without the flag the folder is made whatever iTotal is, even zero or
                    // negative; the steps below mirror the branch above.
                    if (!Directory.Exists(strDownload))
                    {
                        try
                        {
                            // As above, dots before each backslash and then trailing dots are
                            // dropped before invalid characters become '_'.
                            while (strDownload.Contains(".\\"))
                            {
                                strDownload = strDownload.Replace(".\\", "\\");
                            }
                            strDownload = strDownload.TrimEnd('.');
                            char[] invalidPathChars = Path.GetInvalidPathChars();
                            foreach (char item in invalidPathChars)
                            {
                                if (strDownload.Contains(item))
                                {
                                    strDownload = strDownload.Replace(item, '_');
                                }
                            }
                            // Cleanup may land on an existing name, which gets the first free
                            // "(n)" suffix.
                            if (!Directory.Exists(strDownload))
                            {
                                Directory.CreateDirectory(strDownload);
                            }
                            else
                            {
                                string str = strDownload;
                                int value = 0;
                                while (Directory.Exists(strDownload))
                                {
                                    strDownload = str + "(" + value + ")";
                                    value++;
                                }
                                Directory.CreateDirectory(strDownload);
                            }

                            // The cleaned path, with any suffix, is the result rather than the
                            // caller's string.
                            strDownloadday = strDownload;
                            return strDownloadday;
                        }
                        catch (Exception ex2)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n______________________________________\n\n\n");
                            // The same exact-text match: the box is shown and "" is returned
                            // without trying the fallbacks.
                            if (ex2.Message.Equals("Illegal characters in path."))
                            {
                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex2.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                            }
                            else
                            {
                                try
                                {
                                    string strDownloaddayout = "";
                                    string strPrefix = "\\\\?\\";
                                    // Second try with the "\\?\" extended-length form, added only
                                    // if the path does not already contain it.
                                    if (strDownload.Contains(strPrefix))
                                    {
                                        strDownloaddayout = strDownload;
                                    }
                                    else
                                    {
                                        strDownloaddayout = strPrefix + strDownload;
                                    }
                                    // Invalid characters are replaced again, since the prefixed
                                    // string is built from the value that failed.
                                    char[] invalidPathChars = Path.GetInvalidPathChars();
                                    foreach (char item in invalidPathChars)
                                    {
                                        if (strDownloaddayout.Contains(item))
                                        {
                                            strDownloaddayout = strDownloaddayout.Replace(item, '_');
                                        }
                                    }
                                    if (!Directory.Exists(strDownloaddayout))
                                    {
                                        Directory.CreateDirectory(strDownloaddayout);
                                    }
                                    else
                                    {
                                        string str = strDownloaddayout;
                                        int value = 0;
                                        while (Directory.Exists(strDownloaddayout))
                                        {
                                            strDownloaddayout = str + "(" + value + ")";
                                            value++;
                                        }
                                        Directory.CreateDirectory(strDownloaddayout);
                                    }
                                    strDownloadday = strDownloaddayout;
                                }
                                catch (Exception exc2)
                                {
                                    // If the UNC try below fails too, its exception escapes to the
                                    // outer catch, which returns "".
                                    WriteLog(DateTime.Now.ToString() + "___" + exc2.Message + "\n" + exc2.StackTrace + "\n______________________________________\n\n\n");
                                    string strUncPath = "";
                                    // This has the same UNC fallback as above; a "\\?\" left in
                                    // strDownload is removed, and the share's leading "\\" is left
                                    // out, before "\\?\UNC\" is added.
                                    if (strDownload.Contains("\\\\?\\"))
                                    {
                                        strDownload = strDownload.Replace("\\\\?\\", "");
                                        strUncPath = "\\\\?\\UNC\\" + strDownload.TrimStart('\\');
                                    }
                                    else
                                    {
                                        strUncPath = "\\\\?\\UNC\\" + strDownload.TrimStart('\\');
                                    }
                                    char[] invalidPathChars = Path.GetInvalidPathChars();
                                    foreach (char item in invalidPathChars)
                                    {
                                        if (strUncPath.Contains(item))
                                        {
                                            strUncPath = strUncPath.Replace(item, '_');
                                        }
                                    }
                                    // The same "(n)" search on the UNC path.
                                    if (!Directory.Exists(strUncPath))
                                    {
                                        Directory.CreateDirectory(strUncPath);
                                    }
                                    else
                                    {
                                        string str = strUncPath;
                                        int value = 0;
                                        while (Directory.Exists(strUncPath))
                                        {
                                            strUncPath = str + "(" + value + ")";
                                            value++;
                                        }
                                        Directory.CreateDirectory(strUncPath);
                                    }
                                    strDownloadday = strUncPath;
                                }
                            }
                            // Either the path from the second or third try, or "" after the error
                            // box.
                            return strDownloadday;
                        }
                    }

                    // An existing folder is returned as passed, with no cleanup.
                    strDownloadday = strDownload;
                }

                // "" when the flag is set and iTotal is not positive; otherwise the path chosen
                // above.
                return strDownloadday;
            }
            catch (Exception)
            {
            }
            // Reached only through the swallowed exception. strDownloadday is still "" here,
            // because each path is assigned to it only after its CreateDirectory call has
            // succeeded.
            return strDownloadday;
        }
    }
}
