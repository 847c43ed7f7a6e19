/*
 * Saves one mail attachment to disk under a name that never replaces an existing file, and builds
 * the folder path for an Outlook folder export from a tree node. The `type` string decides how the
 * `dynamic` attachment is cast: "Outlook" gives a Redemption RDOAttachment, "MAILMESSAGE" gives an
 * Aspose.Email.Attachment, and any other value gives a MapiAttachment. A save first makes the name
 * unique, then shortens or prefixes paths over 256 characters, and then writes the file. An
 * attachment without an extension is written only when `m_boolWithoutExtension` is set and its
 * bytes look like a PNG. Errors go to WriteLog and to a message box raised through
 * `objTop.Invoke`, and are not thrown to the caller.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Redemption;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// `strPath` is the intended target file. The method returns nothing. A failed save is
        /// reported and logged, never thrown, so a caller cannot tell whether a file was written.
        /// </summary>
        public void FunToSaveAttachmentUnique(string strPath, string type, dynamic attachment)
        {
            try
            {
                string WithPath = this.GetDirectoryName(strPath);
                string OnlyName = this.GetFileNameWithoutExtension(strPath);
                // `nameWithExt` is the name from before any counter is added. The branch for
                // folders over 230 characters uses it, so the counter is dropped there and the
                // second loop below makes the name unique again.
                string nameWithExt = Path.GetFileName(strPath);
                string ExtensionAtt = this.GetExtension(strPath);
                int count = 1;
                // Appends (1), (2) and so on until the name is free, so an existing file is never
                // overwritten. For example, a.txt becomes a(1).txt, then a(2).txt. The parts are
                // taken from the original name, so the counters do not stack. A name without an
                // extension is saved with ".png" added below, so that name must be free too.
                while (File.Exists(strPath) || (ExtensionAtt.Equals("") && File.Exists(strPath + ".png")))
                {
                    strPath = Path.Combine(WithPath, OnlyName + "(" + count.ToString() + ")" + ExtensionAtt);
                    count++;
                }
                //if attachment file length is greater than 256 then changes is made to fill the directory
                if (!strPath.Contains(@"\\?\") && strPath.Length > 256)
                {
                    // These parts come from the path after the first loop, so they already carry
                    // any (n) counter.
                    string DirOnly = this.GetDirectoryName(strPath);
                    string FileNameOnly = Path.GetFileName(strPath);
                    string extension = "";
                    extension = this.GetExtension(strPath);
                    //To make the path long enough
                    if (DirOnly.Length > 256)
                    {
                        // A path with a drive colon only gets the `\\?\` prefix. One without a
                        // colon is treated as a network path and rewritten by
                        // `GetNetworkPathForLongPath` under `\\?\UNC\`. The folder and name are
                        // kept as they are.
                        if (strPath.Contains(":"))
                        {
                            strPath = @"\\?\" + strPath;
                        }
                        else
                        {
                            strPath = @"\\?\UNC\" + GetNetworkPathForLongPath(strPath);
                        }
                    }
                    //to add specific folder name if the path is length is bigger than 230
                    else if (DirOnly.Length > 230)
                    {
                        string strTemp = "";
                        if (DirOnly.Contains(":"))
                        {
                            // The extra folder sits inside `DirOnly` and carries the long-path
                            // prefix, so the file lands one level deeper, such as
                            // `C:\...\FolderToSaveLongLengthAttachmentName\a.txt`.
                            strTemp = @"\\?\" + DirOnly + @"\" + "FolderToSaveLongLengthAttachmentName";
                        }
                        else
                        {
                            strTemp = @"\\?\UNC\" + GetNetworkPathForLongPath(DirOnly) + @"\" + "FolderToSaveLongLengthAttachmentName";
                        }
                        // The folder is created only when missing. In both branches the file then
                        // goes into it under the name from before the first loop.
                        if (!Directory.Exists(strTemp))
                        {
                            Directory.CreateDirectory(strTemp);
                            strPath = strTemp + @"\" + nameWithExt;
                        }
                        else
                        {
                            strPath = strTemp + @"\" + nameWithExt;
                        }
                    }
                    else
                    {
                        // For a directory of 230 characters or less, the file name is cut short
                        // and tagged. With no extension it keeps 14 characters plus "(Sorted)".
                        // With an extension it keeps 10 characters plus "(Sorted).temp", and the
                        // real extension is dropped. FileNameOnly holds the full name
                        // including its extension, and it must be at least that long or Substring
                        // throws.
                        int sub = 0;
                        string nametotake = "";
                        if (extension == null || extension.Equals(""))
                        {
                            sub = 22;
                            // Example: "attachment_without_extension_name" keeps "attachment_wit"
                            // and becomes "attachment_wit(Sorted)".
                            nametotake = (FileNameOnly.Substring(0, sub - 8)) + "(Sorted)" + extension;
                        }
                        else
                        {
                            // Example: "quarterly_summary_of_accounts.pdf" keeps "quarterly_" and
                            // becomes "quarterly_(Sorted).temp".
                            nametotake = (FileNameOnly.Substring(0, 10)) + "(Sorted).temp";
                        }
                        strPath = Path.Combine(DirOnly, nametotake);
                    }
                    // The folder or the name may have changed above, so the name is made unique
                    // again where the file now goes.
                    string strLongPath = strPath;
                    count = 1;
                    while (File.Exists(strPath) || (ExtensionAtt.Equals("") && File.Exists(strPath + ".png")))
                    {
                        // Each try rebuilds from `strLongPath`, so the counter replaces the last
                        // one instead of adding to it. For example, `x(Sorted).temp` becomes
                        // `x(Sorted)(1).temp`, then `x(Sorted)(2).temp`. The .png test still uses
                        // the caller's original extension.
                        strPath = Path.Combine(this.GetDirectoryName(strLongPath), this.GetFileNameWithoutExtension(strLongPath) + "(" + count.ToString() + ")" + this.GetExtension(strLongPath));
                        count++;
                    }
                }
                //Check if file name does not have extension then file open the same file in image format that will
                // leads it to memory stream and will check some of the known starting and ending byte of the png file format
                //This is done using soapbinary also where file is read uisng file [ReadallBytes] and will
                // transform it to string using soapbinary and by using tostring of soapbinary
                if (ExtensionAtt == null || ExtensionAtt.Equals(""))
                {
                    // With no extension, nothing is saved unless this flag is true and the PNG
                    // test below passes. In every other case the attachment is skipped without a
                    // message.
                    if (m_boolWithoutExtension == true)
                    {
                        if (type.Equals("Outlook"))
                        {
                            // The attachment is written to a fixed temp file beside the executing
                            // assembly and read back. An earlier copy is deleted first so the
                            // check sees only this attachment's bytes.
                            RDOAttachment objRD = attachment;
                            string strAssembly = Assembly.GetExecutingAssembly().Location;
                            string directoryname = GetDirectoryName(strAssembly);
                            if (File.Exists(directoryname + "\\" + MainFormCustom.m_TempDirectory + "\\TempWithoutExt.png"))
                            {
                                File.Delete(directoryname + "\\" + MainFormCustom.m_TempDirectory + "\\TempWithoutExt.png");
                            }
                            objRD.SaveAsFile(directoryname + "\\" + MainFormCustom.m_TempDirectory + "\\TempWithoutExt.png");
                            // SoapHexBinary turns each byte into two hex digits, so 16 digits are
                            // 8 bytes. The test needs more than 32 digits, which is over 16 bytes.
                            // It then compares the first and last 8 bytes, in upper case, with
                            // fixed PNG markers.
                            string strValue = (new SoapHexBinary(File.ReadAllBytes(directoryname + "\\" + MainFormCustom.m_TempDirectory + "\\TempWithoutExt.png"))).ToString();
                            if (strValue.Length > 32 && strValue.Substring(0, 16).ToUpper().Equals("89504E470D0A1A0A") && strValue.Substring(strValue.Length - 16).ToUpper().Equals("49454E44AE426082"))
                            {
                                try
                                {
                                    // The file is saved under the unique path with ".png" added.
                                    // Both uniqueness loops already checked that this name is
                                    // free.
                                    string mypath = strPath + ".png";
                                    objRD.SaveAsFile(mypath);
                                }
                                catch (Exception ex)
                                {
                                    // This error covers only the final save. A failure while
                                    // writing or reading the temp file reaches the outer catch.
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                            }
                        }
                        else if (type.Equals("MAILMESSAGE"))
                        {
                            Aspose.Email.Attachment objRD = attachment;
                            // The attachment is saved into memory and rewound to position 0, so
                            // the reader returns every byte. Disposing the reader also closes
                            // `ms`.
                            System.IO.Stream ms = new System.IO.MemoryStream();
                            objRD.Save(ms);
                            ms.Position = 0;
                            byte[] fileData;
                            using (BinaryReader reader = new BinaryReader(ms))
                            {
                                fileData = reader.ReadBytes((int)ms.Length);
                            }
                            string strValue = (new SoapHexBinary(fileData)).ToString();
                            if (strValue.Length > 32 && strValue.Substring(0, 16).ToUpper().Equals("89504E470D0A1A0A") && strValue.Substring(strValue.Length - 16).ToUpper().Equals("49454E44AE426082"))
                            {
                                try
                                {
                                    string mypath = strPath + ".png";
                                    // The attachment is saved a second time, now to disk. The
                                    // first save went to memory only, for the check.
                                    objRD.Save(mypath);
                                }
                                catch (Exception ex)
                                {
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                            }
                        }
                        else
                        {
                            // This is the same memory check and .png save, done for a
                            // MapiAttachment.
                            Aspose.Email.Mapi.MapiAttachment objRD = attachment;
                            System.IO.Stream ms = new System.IO.MemoryStream();
                            objRD.Save(ms);
                            ms.Position = 0;
                            byte[] fileData;
                            using (BinaryReader reader = new BinaryReader(ms))
                            {
                                fileData = reader.ReadBytes((int)ms.Length);
                            }
                            string strValue = (new SoapHexBinary(fileData)).ToString();
                            if (strValue.Length > 32 && strValue.Substring(0, 16).ToUpper().Equals("89504E470D0A1A0A") && strValue.Substring(strValue.Length - 16).ToUpper().Equals("49454E44AE426082"))
                            {
                                try
                                {
                                    string mypath = strPath + ".png";
                                    objRD.Save(mypath);
                                }
                                catch (Exception ex)
                                {
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (type.Equals("Outlook"))
                    {
                        RDOAttachment objRD = attachment;
                        // Embedded items are skipped in this branch, so no file is written for
                        // them here.
                        if (objRD.Type != rdoAttachmentType.olEmbeddedItem)
                        {
                            try
                            {
                                objRD.SaveAsFile(GetWin32LongPath(strPath));
                            }
                            catch (Exception ex)
                            {
                                // Only this exact message leads to the fallback below. Any other
                                // error is shown and logged.
                                if (ex.Message.Equals("Cannot save the attachment."))
                                {
                                    try
                                    {
                                        // The fallback keeps the unique name and adds "(UnSaved)"
                                        // before the extension, so `a.txt` becomes
                                        // `a(UnSaved).txt` inside
                                        // `m_MainPath\Unsaved_Attachments`.
                                        string UnsavedName = this.GetFileNameWithoutExtension(strPath);
                                        string UnsavedExt = this.GetExtension(strPath);

                                        // The folder is created when missing. The save call is the
                                        // same in both branches.
                                        if (Directory.Exists(MainFormCustom.m_MainPath + "\\Unsaved_Attachments"))
                                        {
                                            objRD.SaveAsFile(MainFormCustom.m_MainPath + "\\" + "Unsaved_Attachments\\" + UnsavedName + "(UnSaved)" + UnsavedExt);
                                        }
                                        else
                                        {
                                            Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Unsaved_Attachments");
                                            objRD.SaveAsFile(MainFormCustom.m_MainPath + "\\" + "Unsaved_Attachments\\" + UnsavedName + "(UnSaved)" + UnsavedExt);
                                        }
                                    }
                                    catch (Exception exx)
                                    {
                                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, exx.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                        WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                                else
                                {
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                            }
                        }
                    }
                    else if (type.Equals("MAILMESSAGE"))
                    {
                        Aspose.Email.Attachment objRD = attachment;
                        // There is no inner handler here, so a failed save goes to the outer
                        // catch. That catch writes the log before showing the message.
                        objRD.Save(GetWin32LongPath(strPath));
                    }
                    else
                    {
                        Aspose.Email.Mapi.MapiAttachment objRD = attachment;
                        try
                        {
                            objRD.Save(GetWin32LongPath(strPath));
                        }
                        catch (Exception ex)
                        {
                            objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // This catches what the inner handlers do not. Examples are a Substring on a name
                // too short, a folder that cannot be created, a failed temp file read, or the
                // MAILMESSAGE save.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
        /// <summary>
        /// Turns a tree node's path into a folder under `MainFormCustom.m_MainPath` and passes it,
        /// with the entry id and store id, to RecurseOutlook. It then logs the shared session in
        /// `MainFormCustom.m_NS` off if it is still logged on. Colons are removed from the node
        /// path only, so a drive colon in `m_MainPath` stays.
        /// </summary>
        public void ExtractRecursiveOutlook(TreeNode tr, string id, string strStoreID)
        {
            try
            {
                // Example: `m_MainPath` "C:\Out" and node path "Mail: Inbox\ Work" give
                // "C:\Out\Mail Inbox\ Work". That splits into "C:", "Out", "Mail Inbox" and "
                // Work", which join, trimmed, as "C:\Out\Mail Inbox\Work".
                string[] strArr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string path = "";
                foreach (string strFine in strArr)
                {
                    // An empty part at the start, such as from a leading "\\" in a UNC path, gives
                    // a single backslash and the next part is added after it. An empty part further
                    // on keeps the path built so far.
                    if (strFine == "")
                    {
                        path = path == "" ? @"\" : path; //This was added because actual path to save should not have \ at the end before the subsequent folder name since it leads to error of directory name invalid "\\myfolder"
                    }
                    else if (path == "")
                    {
                        path = strFine.Trim();
                    }
                    else
                    {
                        path = path + @"\" + strFine.Trim();
                    }
                }
                // The joined path goes through `funToMakeDirAcceptable` before RecurseOutlook
                // receives it.
                path = funToMakeDirAcceptable(path);
                RecurseOutlook(id, path, strStoreID);
                // The logoff runs only when RecurseOutlook returns normally. After an exception,
                // the catch below leaves the session as it is.
                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                {
                    MainFormCustom.m_NS.Logoff();
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

       

        /// <summary>
        /// Builds the folder path the same way as ExtractRecursiveOutlook, but hands it to
        /// RecurseOutlookAdd. The logoff afterwards follows the same rule: it runs only after a
        /// normal return.
        /// </summary>
        public void ExtractRecursiveOutlookAdd(TreeNode tr, string id, string strStoreID)
        {
            try
            {
                // A UNC main path such as "\\srv\share" splits into two empty parts first. The
                // first gives "\", the second keeps it, and "srv" is then added after it as
                // "\\srv", so the double backslash survives.
                string[] strArr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string path = "";
                foreach (string strFine in strArr)
                {
                    if (strFine == "")
                    {
                        // An empty part later in the path adds nothing, so a doubled backslash
                        // inside the path is joined as a single one.
                        path = path == "" ? @"\" : path; //This was added because actual path to save should not have \ at the end before the subsequent folder name since it leads to error of directory name invalid "\\myfolder"
                    }
                    else if (path == "")
                    {
                        path = strFine.Trim();
                    }
                    else
                    {
                        path = path + @"\" + strFine.Trim();
                    }
                }
                path = funToMakeDirAcceptable(path);
                // The path handed on is the one already passed through `funToMakeDirAcceptable`,
                // with each folder name trimmed of surrounding spaces.
                RecurseOutlookAdd(id, path, strStoreID);
                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                {
                    MainFormCustom.m_NS.Logoff();
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }
    }
}
