/*
 * Walks an Outlook folder tree through the Redemption session in MainFormCustom.m_NS, handling one
 * folder per call and then recursing into its subfolders. RecurseOutlook passes each item to
 * funToSaveAttachmentOut with a directory built from the folder path. RecurseOutlookAdd passes
 * each item to GetEmailAndAddEX; when ExtractEmailAddresses.m_BoolOmitStructure is set, it clears
 * the address collections at the start of a folder and saves them at its end. Both methods log on
 * again at the start of every call, logging off first when a session is open, so a parent fetches
 * its folder and subfolder list again after each child returns. Items are read in batches of 1000,
 * capped at 25 when CForLaunchUp.m_bFreeVersion or m_bExpiredVersion is set, and progress goes to
 * the form's controls through Invoke. The shared flag m_bool is checked at the start of a folder
 * and before each batch, item and subfolder, and ends the walk when set.
 */
using Aspose.Email;
using Redemption;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;


namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Exports the items of the folder with entry ID id, in the store with entry ID strStoreID,
        /// to a directory derived from strfull. It then calls itself for each subfolder, with the
        /// child's name appended to the path. Exceptions in the item export and in the subfolder
        /// walk are caught, logged and shown in a message box, so a failure in one folder lets the
        /// caller go on with its next sibling.
        /// </summary>
        public void RecurseOutlook(string id, string strfull, string strStoreID)
        {
            // Declared outside the try because the subfolder walk after it builds child paths from
            // it. If the try fails before the path is rebuilt, it is still empty and children get
            // paths of the form "\Name".
            string strPath = "";
            // Declared outside the try so the subfolder walk can run even when the item export
            // failed, provided the folder itself was fetched.
            Redemption.RDOFolder objSubFolder = null;

            try
            {


                // The session is restarted at the start of every call: logged off when a logon is
                // open, then logged on again. The parent's re-fetch after each child call in the
                // subfolder walk pairs with this.
                if (MainFormCustom.m_NS != null) { if (MainFormCustom.m_NS.LoggedOn) { MainFormCustom.m_NS.Logoff(); } }

                // Logs on with the profile in MainFormCustom.m_ChoosedProfile; Type.Missing fills
                // the optional COM arguments that are left unset.
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);


                // Fetches the store and then the folder by entry ID. If either lookup throws,
                // objSubFolder stays null, the catch below logs it, and the subfolder walk is
                // skipped.
                objSubFolder = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);


                // When m_bool is set, the return leaves the whole method, so neither the items nor
                // any subfolder of this folder are processed.
                if (m_bool == true)
                {
                    return;
                }

                string strSplit = @"\";
                // Rebuilds the path one segment at a time, trimming spaces around each name. An
                // empty segment, from a leading or doubled backslash, gives a single backslash at
                // the start and keeps what is built further on. Example: "\\server\share\x" splits
                // into "", "", "server", "share", "x"; the two empties leave "\", "server" then
                // gives "\\server", and the result is "\\server\share\x", so a UNC root survives.
                string[] sArray = strfull.Split(strSplit.ToCharArray());
                foreach (string k in sArray)
                {
                    if (k == "")
                    {
                        strPath = strPath == "" ? "\\" : strPath;
                    }
                    else
                    {
                        if (strPath == "")
                        {
                            strPath = k.Trim();
                        }
                        else
                        {
                            strPath = strPath + "\\" + k.Trim();
                        }
                    }
                }


                // Shows the path relative to MainFormCustom.m_MainPath by removing that path and
                // its trailing backslash. Example: m_MainPath "C:\Out" and strPath
                // "C:\Out\Inbox\Sub" show "Inbox\Sub". Invoke runs the update on the thread that
                // owns the label and waits for it to finish.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = strPath.Replace((MainFormCustom.m_MainPath + "\\"), ""); }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace((MainFormCustom.m_MainPath + "\\"), "")); }));

                // The label above shows the path before funToMakeDirAcceptable. The directory
                // steps below and the child paths in the subfolder walk use its result.
                strPath = funToMakeDirAcceptable(strPath);

                /// Handling of progress bar updation
                progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));
                // iProcessing is reset to 0 for each folder, along with the progress bar.
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 0; }));


                Redemption.RDOItems mailItems = null;
                mailItems = objSubFolder.Items;
                int iTotal = mailItems.Count;
                // With CForLaunchUp.m_bFreeVersion or m_bExpiredVersion set, only the first 25
                // items are processed. Example: a folder of 40 items gives iTotal 25, so the loop
                // below reads indexes 1 to 25, while a folder of 10 keeps 10.
                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                {
                    if (iTotal > 25)
                    {
                        iTotal = 25;
                    }
                    else
                    {
                        iTotal = mailItems.Count;
                    }
                }

                // The maximum equals the last index the item loop reaches, so setting Value to j
                // stays in range. For iTotal 2500 the last j is 2500.
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));

                // Splits iTotal into batches of 1000. iBatches is the number of batches, and
                // iRemainder is the size of the last batch when iTotal is not a multiple of 1000.
                // Example: 2500 gives iFullBatches = 2, iRemainder = 500 and iBatches = 3, for items
                // 1-1000, 1001-2000 and 2001-2500. 2000 gives iBatches = 2 with two full batches.
                // Anything under 1000 gives one batch of iRemainder items.
                int iFullBatches = iTotal / 1000;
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
                        iBatches = (iFullBatches + 1);
                    }
                    else
                    {
                        iBatches = iFullBatches;
                    }
                }



                // strWorking is the directory handed to funToSaveAttachmentOut, and it is set only
                // once a directory exists or was created. It stays empty when the
                // illegal-characters case below ends the attempts, or when m_BoolEmptyFolder skips
                // an empty folder; in that second case no item reads it.
                string strWorking = "";
                string saveLocation = "";

                saveLocation = strPath;

                // With ExtractAttachments.m_BoolEmptyFolder set, a directory is made only for a
                // folder that has items, so empty folders get no directory here. iTotal is 0 only
                // for an empty folder, because the cap never lowers it below 25.
                if (ExtractAttachments.m_BoolEmptyFolder == true)
                {
                    if (iTotal > 0)
                    {
                        // An existing directory is used as it stands (see the else below), and the
                        // cleanup steps apply only to a path that must be created. The check runs
                        // on the path before cleanup.
                        if (!Directory.Exists(saveLocation))
                        {
                            try
                            {
                                // Loops because one Replace pass can leave a new ".\" behind.
                                // Example: "Old..\Sub" becomes "Old.\Sub" on the first pass and
                                // "Old\Sub" on the second, so dots that end a segment are removed.
                                while (saveLocation.Contains(".\\"))
                                {
                                    saveLocation = saveLocation.Replace(@".\", @"\");
                                }

                                // Only dots at the very end of the path are trimmed:
                                // "C:\Out\Notes..." becomes "C:\Out\Notes".
                                saveLocation = saveLocation.TrimEnd('.');

                                // Each character that Path.GetInvalidPathChars reports is replaced
                                // with an underscore; for example "a|b" becomes "a_b".
                                foreach (char chr in Path.GetInvalidPathChars())
                                {
                                    if (saveLocation.Contains(chr))
                                    {
                                        saveLocation = saveLocation.Replace(chr, '_');
                                    }
                                }
                                // CreateDirectory also makes any missing parent directories, so a
                                // deep path needs only this one call.
                                Directory.CreateDirectory(saveLocation);
                                strWorking = saveLocation;
                            }
                            catch (Exception exy)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + exy.Message + "\n" + exy.StackTrace + "\n______________________________________\n\n\n");
                                // Only an exception whose message is exactly this text ends the
                                // attempts here: it is shown to the user and strWorking stays
                                // empty. Any other failure moves on to the \\?\ forms below, which
                                // start from the saveLocation already cleaned above.
                                if (exy.Message.Equals("Illegal characters in path."))
                                {
                                    // Invoke waits for the call to return, so this thread stays
                                    // blocked until the message box is closed.
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, exy.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                                }
                                else
                                {
                                    try
                                    {
                                        string path = "";
                                        // Second attempt: the extended-length \\?\ prefix goes in
                                        // front of the cleaned path unless the path already has
                                        // one. Example: "C:\Out\Inbox" becomes "\\?\C:\Out\Inbox".
                                        string prefix = @"\\?\";
                                        if (saveLocation.Contains(prefix))
                                        {
                                            path = saveLocation;
                                        }
                                        else
                                        {
                                            path = prefix + saveLocation;
                                        }

                                        foreach (char chr in Path.GetInvalidPathChars())
                                        {
                                            if (path.Contains(chr))
                                            {
                                                path = path.Replace(chr, '_');
                                            }
                                        }
                                        Directory.CreateDirectory(path);
                                        strWorking = path;
                                    }
                                    catch (Exception ex)
                                    {


                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                                        string path1 = ex.Message;
                                        // Third attempt: the \\?\UNC\ form. Any \\?\ already in
                                        // the location is removed first so the two prefixes don't
                                        // stack, and a share's leading \\ is left out after the
                                        // prefix. A failure here is caught by the outer handler,
                                        // which abandons this folder's items.
                                        if (saveLocation.Contains(@"\\?\"))
                                        {
                                            saveLocation = saveLocation.Replace(@"\\?\", "");
                                            path1 = @"\\?\UNC\" + GetNetworkPathForLongPath(saveLocation);
                                        }
                                        else
                                        {
                                            path1 = @"\\?\UNC\" + GetNetworkPathForLongPath(saveLocation);
                                        }

                                        foreach (char chr in Path.GetInvalidPathChars())
                                        {
                                            if (path1.Contains(chr))
                                            {
                                                path1 = path1.Replace(chr, '_');
                                            }
                                        }
                                        Directory.CreateDirectory(path1);
                                        strWorking = path1;

                                    }
                                }
                            }
                        }
                        else
                        {
                            // The directory already exists, so its path is used unchanged, without
                            // the dot and character cleanup.
                            strWorking = saveLocation;
                        }
                    }


                }
                else
                {
                    // Same cleanup and three-stage creation as the branch above, but a directory
                    // is made for this folder whether or not it has items.
                    if (!Directory.Exists(saveLocation))
                    {
                        try
                        {
                            while (saveLocation.Contains(".\\"))
                            {
                                saveLocation = saveLocation.Replace(@".\", @"\");
                            }

                            saveLocation = saveLocation.TrimEnd('.');

                            foreach (char chr in Path.GetInvalidPathChars())
                            {
                                if (saveLocation.Contains(chr))
                                {
                                    saveLocation = saveLocation.Replace(chr, '_');
                                }
                            }
                            Directory.CreateDirectory(saveLocation);
                            strWorking = saveLocation;
                        }
                        catch (Exception exy)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + exy.Message + "\n" + exy.StackTrace + "\n______________________________________\n\n\n");
                            // As above, this exact message is shown and ends the attempts, leaving
                            // strWorking empty.
                            if (exy.Message.Equals("Illegal characters in path."))
                            {
                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, exy.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                            }
                            else
                            {
                                try
                                {
                                    string path = "";
                                    string prefix = @"\\?\";
                                    if (saveLocation.Contains(prefix))
                                    {
                                        path = saveLocation;
                                    }
                                    else
                                    {
                                        path = prefix + saveLocation;
                                    }

                                    foreach (char chr in Path.GetInvalidPathChars())
                                    {
                                        if (path.Contains(chr))
                                        {
                                            path = path.Replace(chr, '_');
                                        }
                                    }
                                    Directory.CreateDirectory(path);
                                    strWorking = path;
                                }
                                catch (Exception ex)
                                {


                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                                    string path1 = ex.Message;
                                    // Third attempt, with the same prefix handling as in the
                                    // branch above.
                                    if (saveLocation.Contains(@"\\?\"))
                                    {
                                        saveLocation = saveLocation.Replace(@"\\?\", "");
                                        path1 = @"\\?\UNC\" + GetNetworkPathForLongPath(saveLocation);
                                    }
                                    else
                                    {
                                        path1 = @"\\?\UNC\" + GetNetworkPathForLongPath(saveLocation);
                                    }

                                    foreach (char chr in Path.GetInvalidPathChars())
                                    {
                                        if (path1.Contains(chr))
                                        {
                                            path1 = path1.Replace(chr, '_');
                                        }
                                    }
                                    Directory.CreateDirectory(path1);
                                    strWorking = path1;

                                }
                            }
                        }
                    }
                    else
                    {
                        strWorking = saveLocation;
                    }
                }


                // This guard uses the uncapped count. Without it, an empty folder would still run
                // the one-batch loop below over 1000 indexes, because iRemainder is 0 when iTotal is
                // 0.
                if (mailItems.Count > 0)
                {
                    // Runs once per batch. m_bool is checked before each batch and before each
                    // item, so setting it stops the export once the current item is done.
                    while (iBatches > iBatch)
                    {
                        if (m_bool == true)
                        {
                            break;
                        }
                        int intStart = 0;
                        int intCount = 0;


                        // On the last batch the end depends on iRemainder, which is 0 only when
                        // iTotal is a whole multiple of 1000; every other batch takes a full 1000.
                        if ((iBatches - 1) == iBatch)
                        {
                            if (iRemainder != 0)
                            {
                                intStart = (iBatch * 1000) + 1;
                                // intCount is an exclusive end. Example: iTotal 25 in one batch
                                // gives intStart 1 and intCount 26, so j runs from 1 to 25.
                                intCount = intStart + (iRemainder);
                            }
                            else
                            {
                                intStart = (iBatch * 1000) + 1;
                                intCount = intStart + 1000;
                            }
                        }
                        else
                        {
                            intStart = (iBatch * 1000) + 1;
                            intCount = intStart + 1000;
                        }

                        // j starts at 1 because the item collection is indexed from 1, as the
                        // subfolder loop below also assumes.
                        for (int j = intStart; j < intCount; j++)
                        {
                            if (m_bool == true)
                            {
                                break;
                            }
                            // Invoke runs the update synchronously, so the lambda reads the
                            // current j rather than a later value of the shared loop variable.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = j; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + j.ToString() + " of " + iTotal.ToString(); }));
                            // The item is fetched outside the try, so a failure here goes to the
                            // outer handler and ends this folder's items. A failure inside
                            // funToSaveAttachmentOut skips only that item.
                            Redemption.RDOMail mailItem = mailItems[j];
                            try
                            {
                                funToSaveAttachmentOut(strWorking, mailItem);
                            }
                            catch (Exception ex)
                            {
                                // The error is logged and shown, and the loop goes on with the
                                // next index once the message box is closed.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));

                            }


                        }

                        // iBatch advances even after an m_bool break; the while then stops at its
                        // own m_bool check.
                        iBatch++;
                    }


                }

            }
            catch (Exception ex)
            {
                // Failures not handled above end up here. The method then still walks the
                // subfolders below if the folder was fetched.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));

            }



            // objSubFolder is non-null only when the fetch at the top succeeded, so a folder that
            // could not be opened has none of its subfolders walked.
            if (objSubFolder != null)
            {
                try
                {
                    if (objSubFolder.Folders.Count > 0)
                    {


                        Redemption.RDOFolders subFolders = objSubFolder.Folders;
                        // The loop condition reads Count from the collection fetched again after
                        // each child, so it follows any change in the number of subfolders.
                        for (int i = 1; i <= subFolders.Count; i++)
                        {
                            Redemption.RDOFolder subFolder = subFolders[i];

                            // Checked after the child is read but before it is processed. Setting
                            // m_bool stops the remaining siblings here and, through the same check
                            // in each parent, at every level above.
                            if (m_bool == true)
                            {
                                break;
                            }
                            // The child's path is the parent's adjusted path plus the child's name
                            // with colons removed. Example: strPath "C:\Out\Inbox" and a child
                            // named "Re: Projects" give "C:\Out\Inbox\Re Projects".
                            string path = strPath + "\\" + subFolder.Name.Replace(":", "");
                            // When the child reports the same entry ID as this folder, the session
                            // is restarted after a five-second pause. The folder, its subfolder
                            // list and the child at the same index i are then read again before
                            // the recursive call.
                            if (subFolder.EntryID == id)
                            {
                                if (MainFormCustom.m_NS != null) { if (MainFormCustom.m_NS.LoggedOn) { MainFormCustom.m_NS.Logoff(); } }
                                Thread.Sleep(5000);
                                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);


                                objSubFolder = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);
                                subFolders = objSubFolder.Folders;
                                subFolder = subFolders[i];
                            }
                            // Each recursive call logs off and on again, which closes the objects
                            // of this session, so the folder and its subfolders are fetched again
                            // from the new session before the loop goes on with the next index.
                            RecurseOutlook(subFolder.EntryID, path, strStoreID);
                            objSubFolder = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);
                            subFolders = objSubFolder.Folders;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the walk ends only the remaining siblings at this level. The
                    // parent call sees a normal return, re-fetches its folder and goes on with its
                    // next child.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));

                }
            }



        }

        /// <summary>
        /// Passes the folder's items, up to the cap, to GetEmailAndAddEX, then recurses into the
        /// subfolders as RecurseOutlook does. With ExtractEmailAddresses.m_BoolOmitStructure set,
        /// each folder starts with cleared address collections and ends by saving to its own
        /// directory. Without that flag, this method makes no directory and saves nothing.
        /// </summary>
        public void RecurseOutlookAdd(string id, string strfull, string strStoreID)
        {
            string strPath = "";
            Redemption.RDOFolder objSubFolder = null;

            try
            {
                // Same session restart as in RecurseOutlook, so the parent's re-fetch after each
                // child call is needed here too.
                if (MainFormCustom.m_NS != null) { if (MainFormCustom.m_NS.LoggedOn) { MainFormCustom.m_NS.Logoff(); } }
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);


                objSubFolder = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);




                // Clears the address collections and emailAddressesCounter before this folder's
                // items are read, so entries from an earlier folder are gone. The clear runs even
                // when m_bool is set just below. Without m_BoolOmitStructure nothing is cleared
                // here, and whatever the collections hold carries over from folder to folder.
                if (ExtractEmailAddresses.m_BoolOmitStructure == true)
                {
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

                // The return skips this folder's items, its save and its subfolders.
                if (m_bool == true)
                {
                    return;
                }

                // Same path rebuild as in RecurseOutlook; the example there applies here too.
                string strSplit = @"\";
                string[] sArray = strfull.Split(strSplit.ToCharArray());
                foreach (string k in sArray)
                {
                    if (k == "")
                    {
                        strPath = strPath == "" ? "\\" : strPath;
                    }
                    else
                    {
                        if (strPath == "")
                        {
                            strPath = k.Trim();
                        }
                        else
                        {
                            strPath = strPath + "\\" + k.Trim();
                        }
                    }
                }

                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = strPath.Replace((MainFormCustom.m_MainPath + "\\"), ""); }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace((MainFormCustom.m_MainPath + "\\"), "")); }));

                // The adjusted path feeds both this folder's directory and the child paths built
                // in the subfolder walk.
                strPath = funToMakeDirAcceptable(strPath);



                Redemption.RDOItems mailItems = null;
                mailItems = objSubFolder.Items;
                int iTotal = mailItems.Count;
                // Same cap as in RecurseOutlook: with either flag set, at most 25 items reach
                // GetEmailAndAddEX.
                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                {
                    if (iTotal > 25)
                    {
                        iTotal = 25;
                    }
                    else
                    {
                        iTotal = mailItems.Count;
                    }
                }



                // strWorking is the directory passed to the save calls at the end. Without
                // m_BoolOmitStructure it stays empty, and in that mode the save calls are skipped
                // as well.
                string strWorking = "";
                string saveLocation = "";

                saveLocation = strPath;


                // A directory is made only in this mode, because only this mode saves from this
                // method.
                if (ExtractEmailAddresses.m_BoolOmitStructure == true)
                {
                    // With ExtractEmailAddresses.m_BoolEmptyFolder set, a folder without items
                    // gets no directory; iTotal is 0 only for an empty folder.
                    if (ExtractEmailAddresses.m_BoolEmptyFolder == true)
                    {
                        if (iTotal > 0)
                        {
                            // Same steps as in RecurseOutlook: remove ".\" and trailing dots,
                            // replace invalid characters, then retry with \\?\ and after that with
                            // \\?\UNC\.
                            if (!Directory.Exists(saveLocation))
                            {
                                try
                                {
                                    while (saveLocation.Contains(".\\"))
                                    {
                                        saveLocation = saveLocation.Replace(@".\", @"\");
                                    }

                                    saveLocation = saveLocation.TrimEnd('.');

                                    foreach (char chr in Path.GetInvalidPathChars())
                                    {
                                        if (saveLocation.Contains(chr))
                                        {
                                            saveLocation = saveLocation.Replace(chr, '_');
                                        }
                                    }
                                    Directory.CreateDirectory(saveLocation);
                                    strWorking = saveLocation;
                                }
                                catch (Exception exy)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + exy.Message + "\n" + exy.StackTrace + "\n______________________________________\n\n\n");
                                    // An exact match on this message ends the attempts, leaving
                                    // strWorking empty for the save at the end.
                                    if (exy.Message.Equals("Illegal characters in path."))
                                    {
                                        objTop.Invoke(new Action(() => { MessageBox.Show(objTop, exy.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                                    }
                                    else
                                    {
                                        try
                                        {
                                            string path = "";
                                            string prefix = @"\\?\";
                                            if (saveLocation.Contains(prefix))
                                            {
                                                path = saveLocation;
                                            }
                                            else
                                            {
                                                path = prefix + saveLocation;
                                            }

                                            foreach (char chr in Path.GetInvalidPathChars())
                                            {
                                                if (path.Contains(chr))
                                                {
                                                    path = path.Replace(chr, '_');
                                                }
                                            }
                                            Directory.CreateDirectory(path);
                                            strWorking = path;
                                        }
                                        catch (Exception ex)
                                        {


                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                                            string path1 = ex.Message;
                                            // Third attempt, the same \\?\UNC\ form as in
                                            // RecurseOutlook.
                                            if (saveLocation.Contains(@"\\?\"))
                                            {
                                                saveLocation = saveLocation.Replace(@"\\?\", "");
                                                path1 = @"\\?\UNC\" + GetNetworkPathForLongPath(saveLocation);
                                            }
                                            else
                                            {
                                                path1 = @"\\?\UNC\" + GetNetworkPathForLongPath(saveLocation);
                                            }

                                            foreach (char chr in Path.GetInvalidPathChars())
                                            {
                                                if (path1.Contains(chr))
                                                {
                                                    path1 = path1.Replace(chr, '_');
                                                }
                                            }
                                            Directory.CreateDirectory(path1);
                                            strWorking = path1;

                                        }
                                    }
                                }
                            }
                            else
                            {
                                strWorking = saveLocation;
                            }
                        }


                    }
                    else
                    {
                        // Same creation steps, but the directory is made whether or not the folder
                        // has items.
                        if (!Directory.Exists(saveLocation))
                        {
                            try
                            {
                                while (saveLocation.Contains(".\\"))
                                {
                                    saveLocation = saveLocation.Replace(@".\", @"\");
                                }

                                saveLocation = saveLocation.TrimEnd('.');

                                foreach (char chr in Path.GetInvalidPathChars())
                                {
                                    if (saveLocation.Contains(chr))
                                    {
                                        saveLocation = saveLocation.Replace(chr, '_');
                                    }
                                }
                                Directory.CreateDirectory(saveLocation);
                                strWorking = saveLocation;
                            }
                            catch (Exception exy)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + exy.Message + "\n" + exy.StackTrace + "\n______________________________________\n\n\n");
                                if (exy.Message.Equals("Illegal characters in path."))
                                {
                                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, exy.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));
                                }
                                else
                                {
                                    try
                                    {
                                        string path = "";
                                        string prefix = @"\\?\";
                                        if (saveLocation.Contains(prefix))
                                        {
                                            path = saveLocation;
                                        }
                                        else
                                        {
                                            path = prefix + saveLocation;
                                        }

                                        foreach (char chr in Path.GetInvalidPathChars())
                                        {
                                            if (path.Contains(chr))
                                            {
                                                path = path.Replace(chr, '_');
                                            }
                                        }
                                        Directory.CreateDirectory(path);
                                        strWorking = path;
                                    }
                                    catch (Exception ex)
                                    {


                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                                        string path1 = ex.Message;
                                        if (saveLocation.Contains(@"\\?\"))
                                        {
                                            saveLocation = saveLocation.Replace(@"\\?\", "");
                                            path1 = @"\\?\UNC\" + GetNetworkPathForLongPath(saveLocation);
                                        }
                                        else
                                        {
                                            path1 = @"\\?\UNC\" + GetNetworkPathForLongPath(saveLocation);
                                        }

                                        foreach (char chr in Path.GetInvalidPathChars())
                                        {
                                            if (path1.Contains(chr))
                                            {
                                                path1 = path1.Replace(chr, '_');
                                            }
                                        }
                                        Directory.CreateDirectory(path1);
                                        strWorking = path1;

                                    }
                                }
                            }
                        }
                        else
                        {
                            strWorking = saveLocation;
                        }
                    }
                }



                /// Handling of progress bar updation
                progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));
                // The progress bar is reset and given the capped count here, after the directory
                // work; RecurseOutlook sets it before that work.
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 0; }));
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));

                // Same batching as in RecurseOutlook. Example: iTotal 1200 gives one full batch of
                // 1000 and a last batch of 200, covering items 1 to 1200.
                int iFullBatches = iTotal / 1000;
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
                        iBatches = (iFullBatches + 1);
                    }
                    else
                    {
                        iBatches = iFullBatches;
                    }
                }




                // Uses the uncapped count, as in RecurseOutlook; an empty folder skips both the
                // loops and the save.
                if (mailItems.Count > 0)
                {
                    while (iBatches > iBatch)
                    {
                        if (m_bool == true)
                        {
                            break;
                        }
                        int intStart = 0;
                        int intCount = 0;


                        if ((iBatches - 1) == iBatch)
                        {
                            if (iRemainder != 0)
                            {
                                intStart = (iBatch * 1000) + 1;
                                intCount = intStart + (iRemainder);
                            }
                            else
                            {
                                intStart = (iBatch * 1000) + 1;
                                intCount = intStart + 1000;
                            }
                        }
                        else
                        {
                            intStart = (iBatch * 1000) + 1;
                            intCount = intStart + 1000;
                        }

                        // j runs over indexes from 1 up to intCount - 1.
                        for (int j = intStart; j < intCount; j++)
                        {
                            if (m_bool == true)
                            {
                                break;
                            }

                            progressBar1.Invoke(new Action(() => { progressBar1.Value = j; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + j.ToString() + " of " + iTotal.ToString(); }));
                            // Unlike RecurseOutlook, there is no per-item try here. An exception
                            // from the fetch or from GetEmailAndAddEX goes to the outer catch,
                            // which ends this folder's items and skips its save.
                            Redemption.RDOMail mailItem = mailItems[j];
                            GetEmailAndAddEX(mailItem);


                        }

                        // After an m_bool break, the while stops at its next check and execution
                        // falls through to the save below.
                        iBatch++;
                    }

                    // The save runs after the loops whether they finished or were stopped by
                    // m_bool, so a stopped folder still calls the save for the items read before
                    // the stop.
                    if (ExtractEmailAddresses.m_BoolOmitStructure == true)
                    {
                        // The value "outlook" selects save_outlook_contacts. Any other format,
                        // empty included, goes to save_email_addresses.
                        if (m_SaveFormat == "outlook")
                        {
                            save_outlook_contacts(strWorking);
                        }
                        else
                        {
                            save_email_addresses(strWorking);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Logged and shown; the subfolder walk below still runs when the folder was
                // fetched.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));

            }



            // Same subfolder walk as in RecurseOutlook, recursing into RecurseOutlookAdd.
            if (objSubFolder != null)
            {
                try
                {
                    if (objSubFolder.Folders.Count > 0)
                    {


                        Redemption.RDOFolders subFolders = objSubFolder.Folders;
                        // Count is read again on each pass from the re-fetched collection.
                        for (int i = 1; i <= subFolders.Count; i++)
                        {
                            Redemption.RDOFolder subFolder = subFolders[i];

                            // Setting m_bool stops the remaining siblings and, because each parent
                            // checks it too, the levels above.
                            if (m_bool == true)
                            {
                                break;
                            }
                            // The child path is the adjusted parent path plus the name without
                            // colons; "Drafts: old" under "C:\Out" gives "C:\Out\Drafts old".
                            string path = strPath + "\\" + subFolder.Name.Replace(":", "");
                            // Same-entry-ID case, handled as in RecurseOutlook: the session
                            // restarts after five seconds, and the folder, its subfolders and the
                            // child at index i are read again.
                            if (subFolder.EntryID == id)
                            {
                                if (MainFormCustom.m_NS != null) { if (MainFormCustom.m_NS.LoggedOn) { MainFormCustom.m_NS.Logoff(); } }
                                Thread.Sleep(5000);
                                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);


                                objSubFolder = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);
                                subFolders = objSubFolder.Folders;
                                subFolder = subFolders[i];
                            }
                            // The call logs off and on again, as in RecurseOutlook, so the folder
                            // and its subfolders are fetched again from the new session.
                            RecurseOutlookAdd(subFolder.EntryID, path, strStoreID);
                            objSubFolder = MainFormCustom.m_NS.GetStoreFromID(strStoreID, Type.Missing).GetFolderFromID(id, Type.Missing);
                            subFolders = objSubFolder.Folders;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the walk ends this level's remaining siblings, and the parent
                    // goes on with its next child.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand); }));

                }
            }




        }

    }
}
