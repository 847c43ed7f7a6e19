/*
 * Copies the attachments out of a PST/OST mail store into a directory tree under
 * MainFormCustom.m_MainPath, with one directory for each mail folder, and shows progress on this
 * form. An entry method turns a tree node's path into a cleaned disk path and opens the store into
 * the shared m_PS field. It then passes either every top-level folder or the one folder matching
 * the node's id to the recursive walker, and disposes the store afterwards. The walker creates
 * each folder's directory, with long-path fallbacks, reads its messages in batches of up to 1000,
 * filters attachments by extension and saves them, then descends into subfolders. Errors are
 * appended to a log file through WriteLog, and most are also shown in a message box through
 * objTop; setting m_bool ends the loops between folders and between items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Aspose.Email;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Appends strLog as one line to the file at MainFormCustom.m_logFilePath, creating its
        /// directory and then the file when they are absent. A missing file is made by
        /// FileInfo.Create and an existing one is opened with FileMode.Append, so earlier entries
        /// are kept. Closing the StreamWriter also closes the FileStream under it. The callers in
        /// this class build each entry themselves: the time, the message, the stack trace, a
        /// separator line and blank lines.
        /// </summary>
        public static void WriteLog(string strLog)
        {
            FileStream objFilestream = null;
            DirectoryInfo info = null;
            FileInfo objFileInfo = new FileInfo(MainFormCustom.m_logFilePath);
            info = new DirectoryInfo(objFileInfo.DirectoryName);

            if (!info.Exists)
            {
                info.Create();
            }


            if (!objFileInfo.Exists)
            {
                objFilestream = objFileInfo.Create();
            }
            else
            {
                objFilestream = new FileStream(MainFormCustom.m_logFilePath, FileMode.Append);
            }
            StreamWriter objStreamWriter = new StreamWriter(objFilestream);
            objStreamWriter.WriteLine(strLog);
            objStreamWriter.Close();
        }
        /// <summary>
        /// RecursePST sets iProcessing back to 0 for each folder it enters.
        /// </summary>
        public int iMax, iProcessing;
        public string m_MigBool = "";
        public string iFolder = "";
        /// <summary>
        /// The open PST/OST store. The Extract entry methods open and dispose it, and RecursePST
        /// reads messages and attachments from it in between. The FolderInfo objects passed down
        /// must come from this same open store, so RecursePST may only run while an entry method
        /// has it open.
        /// </summary>
        private Aspose.Email.Storage.Pst.PersonalStorage m_PS = null;
        private Aspose.Email.Storage.Olm.OlmStorage m_OLM = null;
        /// <summary>
        /// objTop is set to the form itself here. The error paths below show their message boxes
        /// through it, so it has to be set before any extraction runs.
        /// </summary>
        public MigrationLevel()
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            objTop = this;
            m_BoolFolderOpened = true;
        }


        /// <summary>
        /// Finds a file name not yet on disk by adding "(1)", "(2)" and so on before the extension.
        /// The directory, name and extension are taken once from the original path, so each try
        /// replaces the previous suffix instead of adding to it. If "a.pdf" and "a(1).pdf" both
        /// exist, the result is "a(2).pdf", not "a(1)(1).pdf". A path that does not exist is
        /// returned unchanged.
        /// </summary>
        public string UniquePath(string path)
        {
            try
            {
                string directory = GetDirectoryName(path);
                string filenameWithoutExtension = GetFileNameWithoutExtension(path);
                string extension = GetExtension(path);
                int suffix = 1;
                while (File.Exists(path))
                {
                    path = Path.Combine(directory, filenameWithoutExtension + "(" + suffix + ")" + extension);
                    ++suffix;
                }
                return path;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                    "\n\n\n");
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                return null;
            }
        }
        /// <summary>
        /// Follows the same steps as UniquePath and gives the same result for the same input and
        /// the same files on disk.
        /// </summary>
        public string UniquePathForAll(string path)
        {
            try
            {
                string directory = GetDirectoryName(path);
                string filenameWithoutExtension = GetFileNameWithoutExtension(path);
                string extension = GetExtension(path);
                int suffix = 1;
                while (File.Exists(path))
                {
                    path = Path.Combine(directory, filenameWithoutExtension + "(" + suffix + ")" + extension);
                    ++suffix;
                }
                return path;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                    "\n\n\n");
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                return null;
            }
        }
        /// <summary>
        /// Entry point for one tree node. path is the store file and id the node's folder id. The
        /// node's tree path becomes the target directory. For a node with no parent, every
        /// top-level folder of the store is walked, each in its own subdirectory. For any other
        /// node, only the folder with the given id is walked, straight into that directory. The
        /// store is opened and disposed within this call.
        /// </summary>
        public void ExtractRecursivePST(TreeNode tr, string id, string path)
        {
            try
            {
                // The disk path is the output root plus the tree path with ':' removed. An empty
                // segment at the start, such as that of a "\\server" root, gives a single
                // backslash; one further on keeps the path built so far.
                var pathArray = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(new[] { '\\' });
                var strPath = "";
                foreach (var pa in pathArray)
                {
                    if (pa == "")
                        strPath = strPath == "" ? @"\" : strPath;
                    else
                    {
                        if (strPath == "")
                            strPath = pa.Trim();
                        else
                            strPath = strPath + "\\" + pa.Trim();
                    }
                }
                // The ':' removal above applies only to the tree path, so the drive colon in
                // m_MainPath survives until this call cleans the part below the root.
                strPath = funToMakeDirAcceptable(strPath);
                // A store left open by an earlier call is disposed before m_PS is replaced, so its
                // file handle is not kept.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                m_PS = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);

                // A node without a parent stands for the whole store. Its own text is already the
                // last segment of strPath, so each top-level folder gets a subdirectory under it.
                if (tr.Parent == null)
                {
                    foreach (var fI in m_PS.RootFolder.GetSubFolders())
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        // The display name loses its colons here, just as the tree path did.
                        var path1 = strPath + "\\" + fI.DisplayName.Replace(":", "");
                        RecursePST(fI, path1);
                    }
                }
                else
                {
                    Aspose.Email.Storage.Pst.FolderInfo M_FI = null;
                    // If no folder has this id, nothing is extracted and no message is shown; the
                    // store is still disposed below.
                    if (m_PS.TryToGetFolderById(id, out M_FI))
                    {
                        RecursePST(M_FI, strPath);
                    }
                }
                // The store is disposed and the field set to null only after the whole recursive
                // walk has finished, because RecursePST reads through m_PS the whole time.
                m_PS.Dispose();
                m_PS = null;
            }
            catch (Exception ex)
            {
                // Any failure is logged, the store is disposed and the message is shown. No
                // exception leaves this method.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                    "\n\n\n");
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }
        /// <summary>
        /// Builds the target path and opens the store exactly as ExtractRecursivePST does, but
        /// passes the folders to RecursePSTAdd. strPath is declared outside the try block.
        /// </summary>
        public void ExtractRecursivePSTAdd(TreeNode tr, string id, string path)
        {
            var strPath = "";
            try
            {
                var pathArray = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(new[] { '\\' });
                foreach (var pa in pathArray)
                {
                    if (pa == "")
                        strPath = strPath == "" ? @"\" : strPath;
                    else
                    {
                        if (strPath == "")
                            strPath = pa.Trim();
                        else
                            strPath = strPath + "\\" + pa.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                m_PS = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);

                if (tr.Parent == null)
                {
                    foreach (var fI in m_PS.RootFolder.GetSubFolders())
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        // Unlike ExtractRecursivePST, the top-level folder's display name keeps
                        // any ':' when it is joined to the path.
                        var path1 = strPath + "\\" + fI.DisplayName;
                        RecursePSTAdd(fI, path1);
                    }
                }
                else
                {
                    Aspose.Email.Storage.Pst.FolderInfo M_FI = null;
                    if (m_PS.TryToGetFolderById(id, out M_FI))
                    {
                        RecursePSTAdd(M_FI, strPath);
                    }
                }
                m_PS.Dispose();
                m_PS = null;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                    "\n\n\n");
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                objTop.Invoke(new Action(() => MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }
        /// <summary>
        /// Turns strPath into a usable directory path under the output root. It strips long-path
        /// prefixes, removes ? / * &lt; &gt; | and : from the part below the root, and renames
        /// segments made only of dots and blanks. For example, with root "C:\Out",
        /// "C:\Out\Mail.pst\Re: a?b\.." becomes "C:\Out\Mail.pst\Re ab\__".
        /// </summary>
        public static string funToMakeDirAcceptable(string strPath)
        {
            // The "\\?\UNC\" form is removed before the shorter "\\?\" prefix. In the other order,
            // a UNC path would keep "UNC\" as its first segment. With the prefix gone, a UNC path
            // begins with the server name, without backslashes.
            strPath = strPath.Replace(@"\\?\" + "UNC" + @"\", "");
            strPath = strPath.Replace(@"\\?\", "");
            // Only the part below the output root is cleaned, so the drive colon in m_MainPath is
            // kept. When the input is not under the root, the whole path is cleaned and the root
            // is added in front again. The root itself is returned as the root; rebuilt from its
            // segments it may start with one more backslash (Mono's "\tmp" gives "\\tmp").
            if (strPath.TrimStart('\\') == MainFormCustom.m_MainPath.TrimStart('\\'))
                return MainFormCustom.m_MainPath;
            // Replace removes every occurrence of the root followed by a backslash, not only the
            // one at the start.
            var strfull = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
            // Backslashes are not in this set, because they separate the segments. Each listed
            // character is deleted, not replaced.
            if (strfull.Contains(':') || strfull.Contains('/') || strfull.Contains('?') || strfull.Contains('*') || strfull.Contains('<') || strfull.Contains('>') || strfull.Contains('|'))
            {
                strfull = strfull.Replace(@"?", "");
                strfull = strfull.Replace(@"/", "");
                strfull = strfull.Replace(@"*", "");
                strfull = strfull.Replace(@"<", "");
                strfull = strfull.Replace(@">", "");
                strfull = strfull.Replace(@"|", "");
                strfull = strfull.Replace(@":", "");

            }
            // A segment made only of dots and blanks, such as "." or "..", cannot be a directory
            // name. Each of its dots becomes '_', so ".." gives "__" and " . " gives " _ ". Empty
            // segments, from doubled backslashes, are left as they are.
            var segments = strfull.Split('\\');
            for (int i = 0; i < segments.Length; i++)
            {
                if (segments[i].Length > 0 && segments[i].Trim().Trim('.').Length == 0)
                    segments[i] = segments[i].Replace('.', '_');
            }
            strfull = string.Join("\\", segments);
            strPath = MainFormCustom.m_MainPath + "\\" + strfull;
            return strPath;
        }
        /// <summary>
        /// Saves the attachments of every message in fI into its own folder, then recurses into the
        /// subfolders. strfull is the folder's disk path before it is cleaned. An item that cannot
        /// be read is skipped; any other failure in this folder ends it and all its subfolders.
        /// </summary>
        public void RecursePST(Aspose.Email.Storage.Pst.FolderInfo fI, string strfull)
        {
            // strfull is split on backslashes and rebuilt from the trimmed segments. Empty
            // segments collapse the same way as in ExtractRecursivePST.
            var pathArray = strfull.Split(new[] { '\\' });
            Aspose.Email.Storage.Pst.MessageInfo mi = null;
            var strPath = "";
            try
            {
                foreach (var pa in pathArray)
                {
                    if (pa == "")
                        strPath = strPath == "" ? @"\" : strPath;
                    else
                    {

                        if (strPath == "")
                            strPath = pa.Trim();
                        else
                            strPath = strPath + "\\" + pa.Trim();
                    }
                }
                // The label and its tooltip show the folder's path relative to the output root,
                // taken before cleaning, so the user sees names as they are in the store.
                this.labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", ""); }));
                this.labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(this.labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", "")); }));
                strPath = funToMakeDirAcceptable(strPath);
                // The progress bar is reset for each folder. Maximum is set to the item count only
                // after the directory has been made.
                progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 0; }));
                System.Collections.Generic.List<Aspose.Email.Storage.Pst.MessageInfo> Cont = null;

                if (fI.ContentCount > 0)
                {
                    // The free and expired editions read only the first 25 items of a larger
                    // folder. Any other edition, or a folder of 25 items or fewer, reads all of
                    // them. A folder with no content leaves Cont null.
                    if (fI.ContentCount > 25)
                    {
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            Cont = fI.GetContents(0, 25);
                        }
                        else
                        {
                            Cont = fI.GetContents();
                        }
                    }
                    else
                        Cont = fI.GetContents();
                }

                // iTotal is the number of items actually fetched, which may be less than
                // ContentCount, and 0 when Cont is null or empty.
                var iTotal = 0;
                if (Cont == null || Cont.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = Cont.Count;
                }

                var strFolderPath = "";
                var folderpath = strPath;
                // With m_BoolEmptyFolder set, the directory is made only when the folder has
                // items. Subfolders are still walked below. Because CreateDirectory also makes
                // missing parent directories, a folder with no items still appears on disk when a
                // folder below it has items.
                if (ExtractAttachments.m_BoolEmptyFolder)
                {
                    if (iTotal > 0)
                    {
                        if (!Directory.Exists(folderpath))
                        {
                            try
                            {
                                // Dots at the end of a segment are removed, because the loop
                                // repeats until no ".\" is left. "a..\b" becomes "a.\b" and then
                                // "a\b". Then the dots at the end of the whole path are trimmed.
                                while (folderpath.Contains(@".\"))
                                {
                                    folderpath = folderpath.Replace(@".\", @"\");
                                }
                                folderpath = folderpath.TrimEnd(new char[] { '.' });
                                foreach (char invalidPathChar in Path.GetInvalidPathChars())
                                {
                                    if (folderpath.Contains(invalidPathChar))
                                        folderpath = folderpath.Replace(invalidPathChar, '_');
                                }
                                Directory.CreateDirectory(folderpath);
                                strFolderPath = folderpath;
                            }
                            catch (Exception ex1)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n" + "______________________________________" +
                                    "\n\n\n");
                                // Only an exception whose message is exactly this text is shown to
                                // the user. strFolderPath then stays empty for this folder.
                                if (ex1.Message.Equals("Illegal characters in path."))
                                {
                                    objTop.Invoke(new Action(() =>
                                        MessageBox.Show(objTop, ex1.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                }
                                else
                                {
                                    // The first fallback retries with the "\\?\" long-path prefix
                                    // for paths longer than the normal limit. A second failure
                                    // tries the "\\?\UNC\" form, with a share's leading "\\"
                                    // left out after the prefix. If that also throws, the whole
                                    // folder is abandoned through the outer catch.
                                    try
                                    {
                                        string pathl = "";
                                        string strstart = @"\\?\";
                                        if (folderpath.Contains(strstart))
                                        {
                                            pathl = folderpath;
                                        }
                                        else
                                        {
                                            pathl = strstart + folderpath;
                                        }
                                        foreach (char invalidPathChar in Path.GetInvalidPathChars())
                                        {
                                            if (pathl.Contains(invalidPathChar))
                                                pathl = pathl.Replace(invalidPathChar, '_');
                                        }
                                        Directory.CreateDirectory(pathl);
                                        strFolderPath = pathl;
                                    }
                                    catch (Exception ex2)
                                    {

                                        WriteLog(DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n" + "______________________________________" +
                                            "\n\n\n");
                                        var s = "";
                                        if (folderpath.Contains(@"\\?\"))
                                        {
                                            folderpath = folderpath.Replace(@"\\?\", "");
                                            s = @"\\?\UNC\" + GetNetworkPathForLongPath(folderpath);
                                        }
                                        else
                                        {
                                            s = @"\\?\UNC\" + GetNetworkPathForLongPath(folderpath);
                                        }
                                        foreach (char invalidPathChar in Path.GetInvalidPathChars())
                                        {
                                            if (s.Contains(invalidPathChar))
                                                s = s.Replace(invalidPathChar, '_');
                                        }
                                        Directory.CreateDirectory(s);
                                        strFolderPath = s;
                                    }
                                }
                            }
                        }
                        else
                            strFolderPath = folderpath;
                    }
                }
                else
                {
                    // Without m_BoolEmptyFolder, the directory is made even for a folder with no
                    // items. The fallbacks below follow the same steps as the branch above.
                    if (!Directory.Exists(folderpath))
                    {
                        try
                        {
                            while (folderpath.Contains(@".\"))
                            {
                                folderpath = folderpath.Replace(@".\", @"\");
                            }
                            folderpath = folderpath.TrimEnd(new char[] { '.' });
                            foreach (char invalidPathChar in Path.GetInvalidPathChars())
                            {
                                if (folderpath.Contains(invalidPathChar))
                                    folderpath = folderpath.Replace(invalidPathChar, '_');
                            }
                            Directory.CreateDirectory(folderpath);
                            strFolderPath = folderpath;
                        }
                        catch (Exception ex1)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n" + "______________________________________" +
                                "\n\n\n");
                            if (ex1.Message.Equals("Illegal characters in path."))
                            {
                                objTop.Invoke(new Action(() =>
                                    MessageBox.Show(objTop, ex1.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                            }
                            else
                            {
                                try
                                {
                                    string pathl = "";
                                    string strstart = @"\\?\";
                                    if (folderpath.Contains(strstart))
                                    {
                                        pathl = folderpath;
                                    }
                                    else
                                    {
                                        pathl = strstart + folderpath;
                                    }
                                    foreach (char invalidPathChar in Path.GetInvalidPathChars())
                                    {
                                        if (pathl.Contains(invalidPathChar))
                                            pathl = pathl.Replace(invalidPathChar, '_');
                                    }
                                    Directory.CreateDirectory(pathl);
                                    strFolderPath = pathl;
                                }
                                catch (Exception ex2)
                                {

                                    WriteLog(DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n" + "______________________________________" +
                                        "\n\n\n");
                                    var s = "";
                                    if (folderpath.Contains(@"\\?\"))
                                    {
                                        folderpath = folderpath.Replace(@"\\?\", "");
                                        s = @"\\?\UNC\" + GetNetworkPathForLongPath(folderpath);
                                    }
                                    else
                                    {
                                        s = @"\\?\UNC\" + GetNetworkPathForLongPath(folderpath);
                                    }
                                    foreach (char invalidPathChar in Path.GetInvalidPathChars())
                                    {
                                        if (s.Contains(invalidPathChar))
                                            s = s.Replace(invalidPathChar, '_');
                                    }
                                    Directory.CreateDirectory(s);
                                    strFolderPath = s;
                                }
                            }
                        }
                    }
                    else
                        strFolderPath = folderpath;
                }
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                // Items are processed in batches of 1000. For 2500 items, qt is 2, rm is 500 and
                // it is 3, giving the ranges 0–999, 1000–1999 and 2000–2499. For 2000 items, qt is
                // 2, rm is 0 and it is 2. For 300 items, qt is 0, so it is 1 and the only range is
                // 0–299.
                var qt = iTotal / 1000;
                var rm = iTotal % 1000;
                var i = 0;
                var it = 0;
                if (qt == 0)
                {
                    it = 1;
                }
                else if (rm != 0)
                {
                    it = qt + 1;
                }
                else
                {
                    it = qt;
                }
                // This check is needed: for 0 items, it is still 1 and rm is 0, so the last-batch
                // branch would choose the range 0–999 over an empty list.
                if (iTotal > 0)
                {
                    for (; it > i; i++)
                    {

                        // m_bool is checked before each batch and each item, so a stop takes
                        // effect within one item.
                        if (m_bool)
                        {
                            break;
                        }
                        int iStart = 0;
                        int iEnd = 0;
                        // Only the last batch can be short, and only when the count is not a
                        // multiple of 1000.
                        if (it - 1 == i)
                        {
                            if (rm != 0)
                            {
                                iStart = i * 1000;
                                iEnd = iStart + rm;
                            }
                            else
                            {
                                iStart = i * 1000;
                                iEnd = iStart + 1000;
                            }
                        }
                        else
                        {
                            iStart = i * 1000;
                            iEnd = iStart + 1000;
                        }
                        // p runs over indexes that are always inside Cont, because iEnd never goes
                        // past iTotal.
                        for (int p = iStart; p < iEnd; ++p)
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            // Invoke waits until the UI thread has run the delegate, so the
                            // captured p is read at its current value. The label counts from 0, so
                            // the last item shows as iTotal minus 1.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = p; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + (p).ToString() + " of " + iTotal.ToString(); }));
                            try
                            {
                                Aspose.Email.Storage.Pst.MessageInfo contentInfo = Cont[p];
                                mi = contentInfo;
                                m_PS.ExtractMessage(mi);

                                // Each attachment is handled on its own. A failure while saving
                                // one is logged and shown, and the loop goes on with the next
                                // attachment.
                                Aspose.Email.Mapi.MapiAttachmentCollection lstAttachments = m_PS.ExtractAttachments(contentInfo);

                                if (lstAttachments.Count != 0)
                                {
                                    foreach (Aspose.Email.Mapi.MapiAttachment attachment in lstAttachments)
                                    {
                                        // Attachments without a long file name are skipped,
                                        // because the name is needed for the file on disk.
                                        if (string.IsNullOrEmpty(attachment.LongFileName))
                                            continue;

                                        bool save = true;
                                        // When the filter is on, an attachment matches if its
                                        // extension, as GetExtension gives it, equals any entry in
                                        // m_ExtFilter, ignoring case. In include mode only matches
                                        // are saved; in exclude mode only non-matches are. With an
                                        // entry for "pdf", "a.PDF" is saved in include mode and
                                        // skipped in exclude mode.
                                        if (ExtractAttachments.m_BoolFilter)
                                        {
                                            bool matched = false;
                                            foreach (string ext in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(attachment.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                    matched = true;
                                            }
                                            save = ExtractAttachments.m_BoolInclude ? matched : !matched;
                                        }

                                        if (save)
                                        {
                                            try
                                            {
                                                string fileName = attachment.LongFileName;
                                                // Characters that are invalid in a file name are
                                                // replaced with '_'. The folder part was already
                                                // cleaned, so only the name needs this.
                                                foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                                                {
                                                    if (fileName.Contains(invalidFileNameChar))
                                                        fileName = fileName.Replace(invalidFileNameChar, '_');
                                                }
                                                // An attachment with no binary data, such as one
                                                // that only links to a file, is not written. The
                                                // saver gets the full target path and the "OST/PST"
                                                // label.
                                                if (attachment.BinaryData != null)
                                                {
                                                    FunToSaveAttachmentUnique(strFolderPath + "\\" + fileName, "OST/PST", attachment);
                                                }
                                            }
                                            catch (Exception ex3)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex3.Message + "\n" + ex3.StackTrace + "\n" + "______________________________________" +
                                                    "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                    MessageBox.Show(objTop, ex3.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An item that cannot be read is reported as the catch below
                                // reports it, but the loop goes on, so the folder's other items
                                // and its subfolders still follow.
                                if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                                        "\n\n\n");
                                }
                                else
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                                        "\n\n\n");
                                    objTop.Invoke(new Action(() =>
                                        MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A folder-level failure whose message matches one of these known read errors is
                // only logged; any other failure is also shown. Both return at once, so this
                // folder's subfolders are not walked.
                if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                        "\n\n\n");
                    return;
                }
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                    "\n\n\n");
                objTop.Invoke(new Action(() =>
                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                return;
            }

            // Subfolders are joined to the cleaned strPath, so each one lands under its parent's
            // cleaned directory. Each child is then split, trimmed and cleaned again by its own
            // call.
            if (fI.HasSubFolders)
            {
                foreach (var fIn in fI.GetSubFolders())
                {
                    if (m_bool)
                    {
                        break;
                    }
                    var path = strPath + "\\" + fIn.DisplayName.Replace(":", "");
                    RecursePST(fIn, path);
                }
            }
        }
        /// <summary>
        /// Returns path in "\\?\" long-path form after replacing invalid path characters with '_'.
        /// Paths starting with a backslash become "\\?\UNC\" with the first two characters removed.
        /// Paths with a colon get a plain prefix. Relative paths are first joined to the current
        /// directory. Trailing dots are always trimmed. The prefixes are Windows' own: elsewhere
        /// (Mono on Linux, where the program's paths start with a single '\') the path is only
        /// cleaned.
        /// </summary>
        public static string GetWin32LongPath(string path)
        {
            foreach (char invalidPathChar in Path.GetInvalidPathChars())
            {
                if (path.Contains(invalidPathChar))
                    path = path.Replace(invalidPathChar, '_');
            }
            // A path that already has the prefix is returned as it is, with its trailing dots
            // kept.
            if (path.StartsWith(@"\\?\")) return path;
            if (Path.DirectorySeparatorChar != '\\') return path.TrimEnd(new char[] { '.' });

            try
            {
                // "\\server\share" becomes "\\?\UNC\server\share". A path of only "\" makes
                // Substring(2) throw; the empty catch then lets the cleaned path through without a
                // prefix.
                if (path.StartsWith(@"\")) path = @"\\?\UNC\" + path.Substring(2);
                else if (path.Contains(":")) path = @"\\?\" + path;
                else
                {
                    // A relative path is joined to the current directory, and every "\.\" is
                    // collapsed before the prefix is added.
                    path = Combine(System.Environment.CurrentDirectory, path);
                    while (path.Contains(@"\.\")) path = path.Replace(@"\.\", @"\");
                    path = @"\\?\" + path;
                }
            }
            catch (Exception)
            {
            }
            return path.TrimEnd(new char[] { '.' });
        }
        /// <summary>
        /// Joins two parts with exactly one backslash and trims dots from the end of the second
        /// part. Combine(@"C:\App\", @"out\x.") gives "C:\App\out\x".
        /// </summary>
        private static string Combine(string path1, string path2)
        {
            return path1.TrimEnd('\\') + "\\" + path2.TrimStart('\\').TrimEnd(new char[] { '.' });
        }
        /// <summary>
        /// Returns strLongPath with all its leading backslashes removed, so "\\server\share\a"
        /// gives "server\share\a". On an empty string, or once a path of only backslashes has been
        /// stripped to nothing, Substring throws. The catch logs the error and returns what is
        /// left.
        /// </summary>
        public String GetNetworkPathForLongPath(String strLongPath)
        {
            String strNetworkPath = strLongPath;
            try
            {
                while (String.Compare(strLongPath.Substring(0, 1), @"\", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strLongPath = strLongPath.Substring(1);
                }
                strNetworkPath = strLongPath;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" +
                    "\n\n\n");
                strNetworkPath = strLongPath;
            }
            return strNetworkPath;
        }

        public const String strRKey = "REGISTRATION-KEY-PLACEHOLDER";
        public const String strRKey1 = "REGISTRATION-KEY-PLACEHOLDER-1";
        /// <summary>
        /// The form that RecursePST and the other methods use as the owner of their message boxes
        /// and as the target of Invoke.
        /// </summary>
        private Form objTop;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Shows which item of the current folder is being extracted, out of how many.
        /// </summary>
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.ProgressBar progressBar1;
        /// <summary>
        /// Shows the folder being processed, relative to the output root. toolTip1 repeats the same
        /// text.
        /// </summary>
        private System.Windows.Forms.Label labelMigratingFolder;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
