/*
 * Walks a mail store's folder tree depth-first and gathers e-mail addresses from each folder's
 * items into the form's shared address lists. For each folder, RecursePSTAdd tidies the output
 * path and shows it on the form through Invoke. It then reads the folder's item list and sends
 * each item's addresses, with a label such as "To", "Contact" or "Calendar", to
 * add_address_to_list. When ExtractEmailAddresses.m_BoolOmitStructure is set, the lists are
 * cleared first, a directory is made using up to three path forms, and the folder's results are
 * saved before any subfolder is entered.
 */
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Handles one folder and then recurses into its subfolders depth-first. strfull is the
        /// output path for this folder. Any exception in the folder's own work returns before the
        /// subfolder loop, so its subfolders are not visited.
        /// </summary>
        public void RecursePSTAdd(FolderInfo fI, string strfull)
        {
            // Segments are trimmed and rejoined with single backslashes, so "C:\Out \ Inbox"
            // becomes "C:\Out\Inbox". Empty segments leave a leading "\" in place, so
            // "\\server\share" comes out unchanged; further on they are skipped.
            string[] strsplit = strfull.Split('\\');
            string strPath = "";
            try
            {
                // The lists are cleared only in this mode, where each folder is saved on its own
                // at the end. This method never clears them otherwise, so they build up across the
                // walk.
                if (ExtractEmailAddresses.m_BoolOmitStructure == true)
                {
                    // Clearing happens before any item is read, so the save at the end of this
                    // call sees only this folder's results. Because subfolders are entered only
                    // after that save, a child's clear never wipes data its parent still has to
                    // write.
                    EABCC.Clear();
                    EACalendar.Clear();
                    EACC.Clear();
                    EATask.Clear();
                    EAContact.Clear();
                    EATo.Clear();
                    EAFrom.Clear();

                    EAMH.Clear();
                    EAMB.Clear();
                    EAJournal.Clear();
                    emailAddressesCounter.Clear();
                }

                // Example: "C:\Out\" splits into "C:", "Out" and "", and comes out as "C:\Out",
                // because a trailing empty piece adds no separator.
                foreach (string ss in strsplit)
                {
                    // An empty piece comes from a leading, doubled or trailing backslash. Only the
                    // first empty piece changes strPath, and only while strPath is still "".
                    if (ss == "")
                    {
                        strPath = strPath == "" ? @"\" : strPath;
                    }
                    else
                    {
                        if (strPath == "")
                        {
                            // The first non-empty piece starts the path with no separator in
                            // front, so "C:" stays "C:" and the next piece gives "C:\Inbox".
                            strPath = ss.Trim();
                        }
                        else
                        {
                            // Each later piece is trimmed before it is joined, so " Inbox " adds
                            // "\Inbox".
                            strPath = strPath + @"\" + ss.Trim();
                        }
                    }
                }
                // Controls are updated through Invoke so that this method can run on a thread
                // other than the UI thread. The label shows the path relative to m_MainPath, taken
                // before funToMakeDirAcceptable is applied.
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    // Replace removes every match of m_MainPath plus a backslash, not only a
                    // leading one. With m_MainPath "C:\Out", "C:\Out\Inbox" shows as "Inbox",
                    // while the top folder "C:\Out" has no trailing backslash and is shown in
                    // full.
                    labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + @"\", "");
                }));
                this.labelMigratingFolder.Invoke(new Action(() =>
                {
                    // The tooltip is set in a second Invoke from the same expression as the label,
                    // so both show the same relative text.
                    toolTip1.SetToolTip(this.labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + @"\", ""));
                }));

                // Everything after this point, including directory creation and the child paths,
                // uses the returned value rather than the label text.
                strPath = funToMakeDirAcceptable(strPath);

                progressBar1.Invoke(new Action(() =>
                {
                    // Value goes to 0 before Maximum is set to 0 below, so the bar's Value is
                    // never above Maximum while it is being reset.
                    progressBar1.Value = 0;
                }));
                // Per-folder counters start again at zero for each folder visited.
                iProcessing = 0;
                progressBar1.Invoke(new Action(() =>
                {
                    // Maximum stays 0 until iTotal is known. It is set again just before the item
                    // loop.
                    progressBar1.Maximum = 0;
                }));
                // This stays null when the folder holds no items, and the count below allows for
                // that.
                MessageInfoCollection messageCollection = default(MessageInfoCollection);
                // Free and expired copies read only items 0 to 24. A folder with 25 or fewer items
                // is read whole either way. With no items, messageCollection stays null.
                if (fI.ContentCount > 0)
                {
                    if (fI.ContentCount > 25)
                    {
                        // Either flag alone is enough to bring in the 25-item limit.
                        if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                        {
                            messageCollection = fI.GetContents(0, 25);
                        }
                        else
                        {
                            messageCollection = fI.GetContents();
                        }
                    }
                    else
                    {
                        messageCollection = fI.GetContents();
                    }
                }
                // iTotal counts the items the loop will visit, and it can be lower than
                // fI.ContentCount. For example, a folder with 40 items in a free copy is limited
                // to the 25 items requested above.
                int iTotal = 0;
                // When iTotal is 0, the item loop and the save step are both skipped, so an empty
                // folder writes no address file.
                if (messageCollection == null || messageCollection.Count == 0)
                {
                    // A null collection and an empty one are treated the same way.
                    iTotal = 0;
                }
                else
                {
                    iTotal = messageCollection.Count;
                }
                // folderPath is set only when the directory already exists or a CreateDirectory
                // call succeeds. Outside the omit-structure mode it stays "".
                string pathDirFolder = "";
                string folderPath = "";
                // pathDirFolder starts as the adjusted strPath and is then cleaned in place, so
                // folderPath can differ from strPath. The child paths keep using strPath.
                pathDirFolder = strPath;
                // Outside this mode the whole directory block is skipped, so no directory is made
                // for the folder here.
                if (ExtractEmailAddresses.m_BoolOmitStructure == true)
                {

                    // With m_BoolEmptyFolder false, a directory is made for every folder. When it
                    // is true, only folders with at least one item get one.
                    if (ExtractEmailAddresses.m_BoolEmptyFolder == false)
                    {
                        // The existence check uses the path before any dot or character cleanup.
                        // When that raw path exists, none of the steps below run.
                        if (System.IO.Directory.Exists(pathDirFolder) == false)
                        {
                            try
                            {
                                // A loop is needed because one replacement can expose another:
                                // "a..\b" becomes "a.\b" and then "a\b".
                                while (pathDirFolder.Contains(@".\"))
                                {
                                    // Example: "C:\Out\v1.\x" becomes "C:\Out\v1\x", because the
                                    // dot before the separator is dropped.
                                    pathDirFolder = pathDirFolder.Replace(@".\", @"\");
                                }
                                // Windows drops trailing dots from folder names, so they are
                                // removed before the directory is created.
                                pathDirFolder = pathDirFolder.TrimEnd('.');
                                // Characters from Path.GetInvalidPathChars are replaced with '_'
                                // so that CreateDirectory does not reject the path because of
                                // them.
                                foreach (char c in System.IO.Path.GetInvalidPathChars())
                                {
                                    if (pathDirFolder.Contains(c))
                                    {
                                        // Replace changes every occurrence of c in one call, so
                                        // the loop visits each invalid character only once.
                                        pathDirFolder = pathDirFolder.Replace(c, '_');
                                        continue;
                                    }
                                }
                                // CreateDirectory also makes any missing parent directories, so a
                                // deep path is created in one call.
                                System.IO.Directory.CreateDirectory(pathDirFolder);
                                // folderPath is assigned only after CreateDirectory returns. If
                                // the call throws, folderPath stays "" and the catch below decides
                                // what happens next.
                                folderPath = pathDirFolder;
                            }
                            catch (Exception ex)
                            {
                                // Each WriteLog entry holds the local time, "___", the exception
                                // message, the stack trace and a ruled line. Every handler in this
                                // method uses this same shape.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                // This is matched on the exact message text. For that message the
                                // user only sees a dialog, no other path form is tried, and
                                // folderPath stays empty.
                                if (ex.Message == "Illegal characters in path.")
                                {
                                    // Invoke on objTop runs the dialog on the UI thread and blocks
                                    // this thread until the user closes it, so the walk pauses
                                    // while the dialog is open.
                                    objTop.Invoke(new Action(() =>
                                    {
                                        System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    })
                                    );
                                }
                                else
                                {
                                    // The "\\?\" prefix lets Windows accept paths longer than
                                    // MAX_PATH. A prefix that is already there is kept rather than
                                    // doubled.
                                    try
                                    {
                                        string strPathToSave = "";
                                        string p = @"\\?\";
                                        // Contains looks anywhere in the string, not just at the
                                        // start. For example, "C:\Out\Inbox" becomes
                                        // "\\?\C:\Out\Inbox", while a path that already holds
                                        // "\\?\" is used as it is.
                                        if (pathDirFolder.Contains(p) == false)
                                        {
                                            strPathToSave = p + pathDirFolder;
                                        }
                                        else
                                        {
                                            strPathToSave = pathDirFolder;
                                        }
                                        // The same invalid-character pass is run again on the
                                        // prefixed string before it is created.
                                        foreach (char c in System.IO.Path.GetInvalidPathChars())
                                        {
                                            if (strPathToSave.Contains(c))
                                            {
                                                strPathToSave = strPathToSave.Replace(c, '_');
                                                continue;
                                            }
                                        }
                                        System.IO.Directory.CreateDirectory(strPathToSave);
                                        // On success, folderPath holds the prefixed form, and that
                                        // is the form the save step receives.
                                        folderPath = strPathToSave;
                                    }
                                    catch (Exception exLo)
                                    {
                                        // This last attempt uses the "\\?\UNC\" form. Any "\\?\"
                                        // already present is removed first, so the prefix appears
                                        // once, and a share's leading "\\" is left out after it.
                                        // If this CreateDirectory also throws, the exception
                                        // leaves this catch and the outer handler ends the whole
                                        // folder.
                                        WriteLog(DateTime.Now.ToString() + "___" + exLo.Message + "\n" + exLo.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        string strEx = exLo.Message;
                                        string strPathToSave = "";
                                        if (pathDirFolder.Contains(@"\\?\"))
                                        {
                                            pathDirFolder = pathDirFolder.Replace(@"\\?\", "");
                                            // Removing the prefix first means
                                            // GetNetworkPathForLongPath is given the bare path.
                                            // For example, "\\?\C:\Out" is passed on as "C:\Out".
                                            strPathToSave = @"\\?\UNC\" + GetNetworkPathForLongPath(pathDirFolder);
                                        }
                                        else
                                        {
                                            strPathToSave = @"\\?\UNC\" + GetNetworkPathForLongPath(pathDirFolder);
                                        }
                                        // The invalid-character pass runs once more, this time on
                                        // the "\\?\UNC\" string.
                                        foreach (char c in System.IO.Path.GetInvalidPathChars())
                                        {
                                            if (strPathToSave.Contains(c))
                                            {
                                                strPathToSave = strPathToSave.Replace(c, '_');
                                                continue;
                                            }
                                        }
                                        System.IO.Directory.CreateDirectory(strPathToSave);
                                        folderPath = strPathToSave;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An existing directory is reused as it is.
                            folderPath = pathDirFolder;
                        }
                    }
                    else
                    {
                        // With m_BoolEmptyFolder set, a folder whose item list is null or empty
                        // gets no directory at all.
                        if (iTotal > 0)
                        {
                            // The steps below repeat the first branch in the same order: dot
                            // removal, invalid-character replacement, then the "\\?\" form and the
                            // "\\?\UNC\" form. Each step sets folderPath only when it succeeds.
                            if (System.IO.Directory.Exists(pathDirFolder) == false)
                            {
                                try
                                {
                                    while (pathDirFolder.Contains(@".\"))
                                    {
                                        pathDirFolder = pathDirFolder.Replace(@".\", @"\");
                                    }
                                    pathDirFolder = pathDirFolder.TrimEnd('.');
                                    foreach (char c in System.IO.Path.GetInvalidPathChars())
                                    {
                                        if (pathDirFolder.Contains(c))
                                        {
                                            pathDirFolder = pathDirFolder.Replace(c, '_');
                                            continue;
                                        }
                                    }
                                    System.IO.Directory.CreateDirectory(pathDirFolder);
                                    folderPath = pathDirFolder;
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    // The same exact-message match applies here: the user sees a
                                    // dialog, and folderPath stays "" for the save step.
                                    if (ex.Message == "Illegal characters in path.")
                                    {
                                        objTop.Invoke(new Action(() =>
                                        {
                                            System.Windows.Forms.MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        })
                                        );
                                    }
                                    else
                                    {
                                        // This retry uses the "\\?\" prefix, added only when the
                                        // path does not already contain it.
                                        try
                                        {
                                            string strPathToSave = "";
                                            string p = @"\\?\";
                                            if (pathDirFolder.Contains(p) == false)
                                            {
                                                strPathToSave = p + pathDirFolder;
                                            }
                                            else
                                            {
                                                strPathToSave = pathDirFolder;
                                            }
                                            foreach (char c in System.IO.Path.GetInvalidPathChars())
                                            {
                                                if (strPathToSave.Contains(c))
                                                {
                                                    strPathToSave = strPathToSave.Replace(c, '_');
                                                    continue;
                                                }
                                            }
                                            System.IO.Directory.CreateDirectory(strPathToSave);
                                            folderPath = strPathToSave;
                                        }
                                        catch (Exception exLo)
                                        {
                                            // If the "\\?\UNC\" attempt below also throws, the
                                            // outer catch ends this folder, and its subfolders are
                                            // not visited.
                                            WriteLog(DateTime.Now.ToString() + "___" + exLo.Message + "\n" + exLo.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            string strEx = exLo.Message;
                                            string strPathToSave = "";
                                            if (pathDirFolder.Contains(@"\\?\"))
                                            {
                                                pathDirFolder = pathDirFolder.Replace(@"\\?\", "");
                                                strPathToSave = @"\\?\UNC\" + GetNetworkPathForLongPath(pathDirFolder);
                                            }
                                            else
                                            {
                                                strPathToSave = @"\\?\UNC\" + GetNetworkPathForLongPath(pathDirFolder);
                                            }
                                            foreach (char c in System.IO.Path.GetInvalidPathChars())
                                            {
                                                if (strPathToSave.Contains(c))
                                                {
                                                    strPathToSave = strPathToSave.Replace(c, '_');
                                                    continue;
                                                }
                                            }
                                            System.IO.Directory.CreateDirectory(strPathToSave);
                                            folderPath = strPathToSave;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                folderPath = pathDirFolder;
                            }
                        }
                    }
                }
                // Maximum must be iTotal before the loop assigns Value. counter never goes above
                // iTotal - 1, so every Value set below stays within range.
                progressBar1.Invoke(new Action(() =>
                {
                    // When iTotal is 0, Maximum stays 0 and the loop below never runs, so the bar
                    // stays empty for this folder.
                    progressBar1.Maximum = iTotal;
                }));
                // Items are read in chunks of 1000. For iTotal 2500, iFullBatches is 2, iRemainder
                // is 500 and iBatches is 3, giving [0,1000), [1000,2000) and [2000,2500). For
                // iTotal 2000, iRemainder is 0, so iBatches is 2 and the last chunk is a full one.
                // For iTotal 300, iFullBatches is 0 and iBatches is 1, so that single chunk runs
                // [0,300).
                int iFullBatches = (iTotal / 1000);
                // iRemainder is the size of the last, short chunk. It is 0 when iTotal is an exact
                // multiple of 1000.
                int iRemainder = iTotal % 1000;
                int iBatch = 0;
                int iBatches = 0;
                if (iFullBatches == 0)
                {
                    iBatches = 1;
                }
                else
                {
                    
                    if (iRemainder != 0)
                    {
                        iBatches = iFullBatches + 1;
                    }
                    else
                    {
                        iBatches = iFullBatches;
                    }
                }



                // An empty folder skips the loop and the save step. A directory already made for
                // it because m_BoolEmptyFolder is false therefore stays empty.
                if (iTotal > 0)
                {
                    // Every chunk indexes the same messageCollection that was fetched above. The
                    // chunk bounds only split the index range; they do not load any new items.
                    for (iBatch = 0; iBatch < iBatches; iBatch++)
                    {
                        // m_bool stops the walk. It is checked before each chunk, each item and
                        // each subfolder. The save step below still runs after a break, with
                        // whatever was collected so far.
                        if (m_bool == true)
                        {
                            break;
                        }
                        int iStart = 0;
                        int iEnd = 0;
                        // Only the last chunk can be short. It ends at iBatch * 1000 + iRemainder
                        // when the count is not a multiple of 1000.
                        if ((iBatches - 1) == iBatch)
                        {
                            if (iRemainder != 0)
                            {
                                // Example: with iTotal 2500 and iBatch 2, iStart is 2000 and iEnd
                                // is 2500.
                                iStart = iBatch * 1000;
                                iEnd = iStart + iRemainder;
                            }
                            else
                            {
                                // When iRemainder is 0 the last chunk is a full one. For iTotal
                                // 2000 and iBatch 1, the chunk runs from 1000 to 2000.
                                iStart = iBatch * 1000;
                                iEnd = iStart + 1000;
                            }
                        }
                        else
                        {
                            // Every chunk except the last always spans exactly 1000 indexes.
                            iStart = iBatch * 1000;
                            iEnd = iStart + 1000;
                        }
                        // counter runs from iStart up to iEnd - 1. Across all chunks it covers 0
                        // to iTotal - 1, each index once.
                        for (int counter = iStart; counter < iEnd; counter++)
                        {
                            if (m_bool == true)
                            {
                                // This break leaves only the inner loop. The check at the top of
                                // the chunk loop then ends that loop too.
                                break;
                            }
                            // Invoke waits for the UI thread, so the lambda reads counter before
                            // the loop moves it on. counter is zero-based, so the first item is
                            // reported as 0.
                            progressBar1.Invoke(new Action(() =>
                            {
                                progressBar1.Value = counter;
                            }));
                            label1.Invoke(new Action(() =>
                            {
                                // The label counts from 0 as well, so the last item of a 25-item
                                // folder reads "24 of 25".
                                label1.Text = "Extracting item No.- " + counter.ToString() + " of " + iTotal.ToString();
                            }));

                            try
                            {
                                // Any exception from here to the end of the type dispatch goes to
                                // the per-item catch below. It skips only the rest of this item's
                                // steps.
                                MessageInfo minfo = messageCollection[counter];
                                // A null MessageClass would make StartsWith throw, and the
                                // per-item catch would handle it like any other read error.
                                string strmsgclass = minfo.MessageClass;
                                // Mail and posts are matched by prefix in any case, so derived
                                // classes such as "IPM.Note.SMIME" count as mail too.
                                if (strmsgclass.StartsWith("IPM.Note", StringComparison.OrdinalIgnoreCase) || strmsgclass.StartsWith("IPM.Post", StringComparison.OrdinalIgnoreCase))
                                {


                                    // This cast, and the casts in the branches below, sit outside
                                    // the inner tries. A cast that fails therefore ends this item
                                    // in the per-item catch.
                                    MapiMessage mainMsg = (MapiMessage)m_PS.ExtractMessage(minfo).ToMapiMessageItem();
                                    // BCC comes from two sources, the recipient table and the
                                    // display-BCC property. Both are passed on, and any merging of
                                    // repeats is left to add_address_to_list.
                                    if (m_BoolBCC == true)
                                    {
                                        // When the recipient table is empty, only the display-BCC
                                        // property read below can add a BCC address.
                                        if (mainMsg.Recipients.Count() > 0)
                                        {
                                            foreach (MapiRecipient mrRecipt in mainMsg.Recipients)
                                            {
                                                // Only MAPI_BCC rows match here. The same recipient
                                                // table is scanned again for CC and for To, once for
                                                // each enabled option.
                                                if (mrRecipt.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                {
                                                    // Null addresses are skipped, but an empty string is
                                                    // still passed on.
                                                    string strtemp = mrRecipt.EmailAddress;
                                                    if (strtemp != null)
                                                    {
                                                        add_address_to_list(strtemp, "BCC");
                                                    }
                                                }
                                            }
                                        }
                                        // The property is decoded only when the lookup returns
                                        // something non-null.
                                        MapiProperty mph = mainMsg.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                                        if (mph != null)
                                        {
                                            // NUL characters in the raw property bytes are stripped.
                                            // The property text goes on as one string even when it
                                            // names several recipients.
                                            string strtemp = System.Text.Encoding.Unicode.GetString(mph.Data, 0, mph.Data.Length).Replace("\0", "");
                                            add_address_to_list(strtemp, "BCC");
                                        }
                                    }
                                    // The CC block works like the BCC block: recipient rows typed
                                    // MAPI_CC first, then the display-CC property.
                                    if (m_BoolCC == true)
                                    {
                                        if (mainMsg.Recipients.Count() > 0)
                                        {
                                            foreach (MapiRecipient mrRecipt in mainMsg.Recipients)
                                            {
                                                if (mrRecipt.RecipientType.Equals(MapiRecipientType.MAPI_CC))
                                                {
                                                    string strtemp = mrRecipt.EmailAddress;
                                                    if (strtemp != null)
                                                    {
                                                        add_address_to_list(strtemp, "CC");
                                                    }
                                                }
                                            }
                                        }
                                        MapiProperty mph = mainMsg.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                                        if (mph != null)
                                        {
                                            // Encoding.Unicode reads two bytes per character, so
                                            // 10 bytes of Data give 5 characters. A closing pair
                                            // of zero bytes becomes "\0", which Replace removes.
                                            string strtemp = System.Text.Encoding.Unicode.GetString(mph.Data, 0, mph.Data.Length).Replace("\0", "");
                                            add_address_to_list(strtemp, "CC");
                                        }
                                    }
                                    // With this option on, up to four sources feed "To" for one
                                    // message: recipient rows, the display-To property and the two
                                    // received-by properties.
                                    if (m_BoolTo == true)
                                    {
                                        if (mainMsg.Recipients.Count() > 0)
                                        {
                                            foreach (MapiRecipient mrRecipt in mainMsg.Recipients)
                                            {
                                                // Only rows typed MAPI_TO are taken in this pass.
                                                if (mrRecipt.RecipientType.Equals(MapiRecipientType.MAPI_TO))
                                                {
                                                    string strtemp = mrRecipt.EmailAddress;
                                                    if (strtemp != null)
                                                    {
                                                        add_address_to_list(strtemp, "To");
                                                    }
                                                }
                                            }
                                        }
                                        // The display-To text goes on whole, as the BCC and CC
                                        // display properties do.
                                        MapiProperty mpTo = mainMsg.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                                        if (mpTo != null)
                                        {
                                            string strtemp = System.Text.Encoding.Unicode.GetString(mpTo.Data, 0, mpTo.Data.Length).Replace("\0", "");
                                            add_address_to_list(strtemp, "To");
                                        }
                                        // Addresses the message was received by, or received on behalf
                                        // of, are also counted as To.
                                        MapiProperty mpTo2 = mainMsg.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS_W];
                                        if (mpTo2 != null)
                                        {
                                            string strtemp = System.Text.Encoding.Unicode.GetString(mpTo2.Data, 0, mpTo2.Data.Length).Replace("\0", "");
                                            add_address_to_list(strtemp, "To");
                                        }
                                        MapiProperty mpTo3 = mainMsg.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                        if (mpTo3 != null)
                                        {
                                            string strtemp = System.Text.Encoding.Unicode.GetString(mpTo3.Data, 0, mpTo3.Data.Length).Replace("\0", "");
                                            add_address_to_list(strtemp, "To");
                                        }
                                    }
                                    // Each From property is read on its own, so a message that
                                    // lacks one of them still gives the others.
                                    if (m_BoolFrom == true)
                                    {
                                        // The sender is read from three properties, and each one found
                                        // is passed on, so one message can add the same sender up to
                                        // three times.
                                        MapiProperty mpFrom = mainMsg.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                        if (mpFrom != null)
                                        {
                                            string strtemp = System.Text.Encoding.Unicode.GetString(mpFrom.Data, 0, mpFrom.Data.Length).Replace("\0", "");
                                            add_address_to_list(strtemp, "From");
                                        }

                                        MapiProperty mpFrom1 = mainMsg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                        if (mpFrom1 != null)
                                        {
                                            string strtemp = System.Text.Encoding.Unicode.GetString(mpFrom1.Data, 0, mpFrom1.Data.Length).Replace("\0", "");
                                            add_address_to_list(strtemp, "From");
                                        }
                                        MapiProperty mpFrom2 = mainMsg.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                        if (mpFrom2 != null)
                                        {
                                            string strtemp = System.Text.Encoding.Unicode.GetString(mpFrom2.Data, 0, mpFrom2.Data.Length).Replace("\0", "");
                                            add_address_to_list(strtemp, "From");
                                        }
                                    }
                                }
                                else if (strmsgclass.Equals("IPM.Contact"))
                                {
                                    // Only the exact class "IPM.Contact" reaches this branch,
                                    // because Equals is ordinal and case-sensitive. A class such
                                    // as "IPM.Contact.Custom" matches none of the branches, so
                                    // that item adds nothing.
                                    if (m_BoolContact == true)
                                    {
                                        // Each of Email1 to Email3 has its own try, so a failure on
                                        // one slot still lets the others be read. Failures are only
                                        // logged.
                                        MapiContact mpContact = (MapiContact)m_PS.ExtractMessage(minfo).ToMapiMessageItem();
                                        try
                                        {
                                            // If Email1 is null, reading EmailAddress throws. This
                                            // slot's catch logs it, and Email2 is then tried.
                                            string strtemp = mpContact.ElectronicAddresses.Email1.EmailAddress;
                                            if (strtemp != null)
                                            {
                                                add_address_to_list(strtemp, "Contact");
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                        try
                                        {
                                            // The second slot is read even when the first one
                                            // threw.
                                            string strtemp = mpContact.ElectronicAddresses.Email2.EmailAddress;
                                            if (strtemp != null)
                                            {
                                                add_address_to_list(strtemp, "Contact");
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                        try
                                        {
                                            // The third slot is read even when either earlier slot
                                            // threw.
                                            string strtemp = mpContact.ElectronicAddresses.Email3.EmailAddress;
                                            if (strtemp != null)
                                            {
                                                add_address_to_list(strtemp, "Contact");
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                    }
                                }
                                else if (strmsgclass.Equals("IPM.DistList"))
                                {
                                    // Distribution list members are controlled by the contact option
                                    // and stored under "Contact".
                                    if (m_BoolContact == true)
                                    {
                                        // A distribution list item is extracted only when the
                                        // contact option is on. Otherwise the item is skipped
                                        // without being read.
                                        MapiDistributionList mlContact = (MapiDistributionList)m_PS.ExtractMessage(minfo).ToMapiMessageItem();
                                        try
                                        {
                                            // A list with no members adds nothing. Any failure
                                            // while walking the members is logged, and the loop
                                            // moves on to the next item.
                                            if (mlContact.Members.Count > 0)
                                            {
                                                foreach (MapiDistributionListMember memMap in mlContact.Members)
                                                {
                                                    // Null member addresses are skipped, but empty
                                                    // strings are passed on.
                                                    if (memMap.EmailAddress != null)
                                                    {
                                                        add_address_to_list(memMap.EmailAddress, "Contact");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                    }
                                }
                                else if (strmsgclass.Equals("IPM.Task"))
                                {
                                    // Task items are read only when m_BoolTask is set. Otherwise
                                    // nothing is extracted for them.
                                    if (m_BoolTask == true)
                                    {
                                        // Task attendees and task recipients are read in separate
                                        // tries, so a failure in one does not skip the other.
                                        MapiTask mpContact = (MapiTask)m_PS.ExtractMessage(minfo).ToMapiMessageItem();
                                        try
                                        {
                                            // If Users is null, this loop throws. The catch logs
                                            // it, and the Recipients loop below still runs.
                                            foreach (MapiRecipient memMap in mpContact.Users.Attendees)
                                            {
                                                if (memMap.EmailAddress != null)
                                                {
                                                    add_address_to_list(memMap.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                        try
                                        {
                                            // An address listed both as an attendee and as a
                                            // recipient is passed on twice, once from each loop.
                                            foreach (MapiRecipient memMap in mpContact.Recipients)
                                            {
                                                if (memMap.EmailAddress != null)
                                                {
                                                    add_address_to_list(memMap.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                    }
                                }
                                else if (strmsgclass.Equals("IPM.Appointment"))
                                {
                                    // Appointment items are read only when m_BoolCalendar is set.
                                    if (m_BoolCalendar == true)
                                    {
                                        // The organizer, recipients and attendees are read in separate
                                        // tries. An address that appears in more than one of them is
                                        // passed on each time.
                                        MapiCalendar mpContact = (MapiCalendar)m_PS.ExtractMessage(minfo).ToMapiMessageItem();
                                        try
                                        {
                                            // A null Organizer makes this line throw. The catch
                                            // logs it, and the recipient loops still run.
                                            string strtemp = mpContact.Organizer.EmailAddress;
                                            if (strtemp != null)
                                            {
                                                add_address_to_list(strtemp, "Calendar");
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                        try
                                        {
                                            foreach (MapiRecipient memMap in mpContact.Recipients)
                                            {
                                                if (memMap.EmailAddress != null)
                                                {
                                                    add_address_to_list(memMap.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                        try
                                        {
                                            // This loop reads the attendee list that
                                            // Attendees.AppointmentRecipients holds, apart from
                                            // the recipient table above.
                                            foreach (MapiRecipient memMap in mpContact.Attendees.AppointmentRecipients)
                                            {
                                                if (memMap.EmailAddress != null)
                                                {
                                                    add_address_to_list(memMap.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                    }
                                }
                                else if (strmsgclass.Equals("IPM.Activity"))
                                {
                                    // Journal items are read only when m_BoolJournal is set, and
                                    // the results are stored under "Journal".
                                    if (m_BoolJournal == true)
                                    {
                                        MapiJournal mpJournal = (MapiJournal)m_PS.ExtractMessage(minfo).ToMapiMessageItem();
                                        try
                                        {
                                            if (mpJournal.Recipients.Count() > 0)
                                            {
                                                // Recipients typed other than MAPI_TO, such as CC,
                                                // are not collected for a journal entry.
                                                foreach (MapiRecipient mrRecipt in mpJournal.Recipients)
                                                {
                                                    // A journal entry's contacts are its recipients,
                                                    // all typed as To.
                                                    if (mrRecipt.RecipientType.Equals(MapiRecipientType.MAPI_TO))
                                                    {
                                                        string strtemp = mrRecipt.EmailAddress;
                                                        if (strtemp != null)
                                                        {
                                                            add_address_to_list(strtemp, "Journal");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exm)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                            var exmsg = exm.Message;
                                        }
                                    }
                                }
                            }
                            catch (Exception exm)
                            {
                                // An item that cannot be read is reported as the catch below
                                // reports it, but the loop goes on, so the folder's other items,
                                // its save and its subfolders still follow.
                                if (exm.Message.Contains("is not supported by now") || exm.Message == "Unable to read beyond the end of the stream." || exm.Message.Contains("Invalid"))
                                {
                                    // Contains("Invalid") matches that text anywhere in the
                                    // message, so a message such as "Invalid property tag" is only
                                    // logged.
                                    WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                                else
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    // A dialog appears for every failing item that does not match.
                                    // A folder with many such items shows one dialog for each, and
                                    // each dialog pauses the walk until it is closed.
                                    objTop.Invoke(new Action(() =>
                                    {
                                        System.Windows.Forms.MessageBox.Show(objTop, exm.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    })
                                    );
                                }
                            }
                        }
                    }
                    // Saving happens per folder only in this mode, and only when the folder had
                    // items. "outlook" goes through save_outlook_contacts and every other format through
                    // save_email_addresses. After the illegal-characters branch above, folderPath
                    // is still empty here.
                    if (ExtractEmailAddresses.m_BoolOmitStructure == true)
                    {
                        // The comparison is ordinal and case-sensitive, so a value of "Outlook"
                        // goes to save_email_addresses.
                        if (m_SaveFormat == "outlook")
                        {
                            // folderPath can be "", the plain path, or a "\\?\" or "\\?\UNC\"
                            // form, depending on which directory attempt succeeded.
                            save_outlook_contacts(folderPath);
                        }
                        else
                        {
                            save_email_addresses(folderPath);
                        }
                    }
                }
            }
            catch (Exception exm)
            {
                // Read errors with these messages are only logged, while anything else is also
                // shown to the user. Both paths return, so this folder's subfolders are skipped.
                if (exm.Message.Contains("is not supported by now") || exm.Message == "Unable to read beyond the end of the stream." || exm.Message.Contains("Invalid"))
                {
                    WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                }
                else
                {
                    WriteLog(DateTime.Now.ToString() + "___" + exm.Message + "\n" + exm.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                    objTop.Invoke(new Action(() =>
                    {
                        System.Windows.Forms.MessageBox.Show(objTop, exm.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    })
                    );
                }
                // Returning here skips the subfolder loop, so a failure in one folder cuts off its
                // whole subtree. Sibling folders are still visited by the caller.
                return;
            }
            // The child path starts from strPath as returned by funToMakeDirAcceptable, not from
            // strfull. Colons are removed from display names because Windows does not allow them
            // in folder names.
            if (fI.HasSubFolders)
            {
                // GetSubFolders is called only when HasSubFolders reports children.
                List<FolderInfo> subFolderInfoList = fI.GetSubFolders();
                // Subfolders are visited in list order. Each recursive call resets the progress
                // bar and labels, so they show only the folder currently being processed.
                foreach (FolderInfo subfInfo in subFolderInfoList)
                {
                    // A stop request ends the walk here before the next subfolder is entered.
                    if (m_bool == true)
                    {
                        return;
                    }
                    // Example: strPath "C:\Out\Inbox" with display name "Re: Jobs" gives
                    // "C:\Out\Inbox\Re Jobs". A display name that contains a backslash is split
                    // again in the child call and becomes an extra directory level.
                    string folderPath = strPath + "\\" + subfInfo.DisplayName.Replace(":", "");
                    // Recursion depth equals the folder nesting depth. Each level keeps its own
                    // strPath and its own local collection.
                    RecursePSTAdd(subfInfo, folderPath);
                }
            }
        }
    }
}
