/*
 * Copies mail into the Aspose PST held in m_PSDes from three kinds of source: an Outlook folder
 * opened through Redemption, a folder of the PST read through m_PS, and a directory of EML or EMLX
 * files. Each export method creates a matching subfolder under the given root and walks the source
 * items. It updates the progress bar and label through Invoke, optionally passes each message
 * through funToFilterDate, and adds it to that subfolder. The form's shared flags steer every
 * method: m_bool stops the work, m_BoolEmptyFolder skips empty sources, and m_BoolSplitPST makes
 * every tenth item check the size of m_LastCreatedPST and roll over to a new PST file. A free or
 * expired state in CForLaunchUp caps a folder at 25 items, and the file-based exports add the
 * bytes they read to a usage total stored in the registry.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using Redemption;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace BelsaNor
{
    public partial class Export_Operation : Form
    {

        #region ExportToPST
        /// <summary>
        /// Exports one Outlook folder, found by store entry ID strStoreID and folder entry ID id,
        /// into a new subfolder strFolToCreate under fRoot. Each item goes through a temporary MSG
        /// file so that Aspose can load it as a MapiMessage. strView is only shown in the label,
        /// and strFileCreatedBackup is the base path handed to FunToReturnAcceptedPath when the PST
        /// is split.
        /// </summary>
        public void ExportOutlookToPST(String id, String strFolToCreate, string strPath, FolderInfo fRoot, String strStoreID, String strFileCreatedBackup, String strView)
        {

            String strFileCreated = strPath;
            RDOFolder objRDOFRoot = null;
            try
            {
                //LOGOUT FROM OUTLOOK
                if (MainFormCustom.m_NS != null)
                {
                    // Any open session is logged off before logging on again with
                    // m_ChoosedProfile, so the store and folder lookups below run under the chosen
                    // profile.
                    if (MainFormCustom.m_NS.LoggedOn)
                    {
                        MainFormCustom.m_NS.Logoff();
                    }
                }
                //LOGIN IN OUTLOOK
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // GetStoreFromID and GetFolderFromID resolve entry IDs. A lookup failure throws
                // into the outer catch, which logs it and shows it, and no destination folder is
                // created.
                objRDOFRoot = MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);
                // Cancellation is checked once the source folder is open, before any UI change or
                // destination folder is made.
                if (m_bool == true)
                    return;

                //CHANGE THE LABEL TO CURRENTLY MIGRATING FOLDER
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strView));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, strView)));
                // The bar is reset to value 0 and maximum 0 here, and gets its real maximum only
                // after the item count (possibly capped) is known.
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));

                RDOItems objRDOItems = null;
                objRDOItems = objRDOFRoot.Items;
                int iTotal = objRDOItems.Count;
                // For a free or expired licence the count is capped. A folder of 300 items gives
                // iTotal 25, and a folder of 10 keeps 10. The item loops below are bounded by
                // iTotal, so only the first 25 items are read.
                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                {
                    if (iTotal > 25)
                    {
                        iTotal = 25;
                    }
                    else
                    {
                        iTotal = objRDOItems.Count;
                    }
                }
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                // Items are processed in batches of 1000. With iTotal 2500, a is 2 and b is 500,
                // so three batches run. With iTotal 2000, b is 0 and two full batches run. With
                // iTotal 0 or anything under 1000, a single batch runs.
                int a = iTotal / 1000;
                int b = iTotal % 1000;
                int iLoopStart = 0;
                int iLoopIteration = 0;
                if (a == 0)
                    iLoopIteration = 1;
                else if (b != 0)
                    iLoopIteration = (a + 1);
                else
                    iLoopIteration = (a);

                FolderInfo fToPushData = null;
                //ADD NEW FOLDER TO THE DESTINATION
                if (m_BoolEmptyFolder == true)
                {
                    // With m_BoolEmptyFolder set, a source folder that has neither items nor
                    // subfolders returns here without creating anything in the destination. A
                    // folder with only subfolders is still created.
                    if (iTotal > 0 || objRDOFRoot.Folders.Count > 0)
                    {
                        fToPushData = fRoot.AddSubFolder(strFolToCreate, true);
                        // The folder class comes from the source's default message class with IPM
                        // swapped for IPF, so IPM.Note becomes IPF.Note and IPM.Contact becomes
                        // IPF.Contact.
                        fToPushData.ChangeContainerClass(objRDOFRoot.DefaultMessageClass.Replace("IPM", "IPF"));
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    fToPushData = fRoot.AddSubFolder(strFolToCreate, true);
                    fToPushData.ChangeContainerClass(objRDOFRoot.DefaultMessageClass.Replace("IPM", "IPF"));
                }
                // With no items the method ends after creating the (possibly empty) destination
                // folder.
                if (objRDOItems.Count > 0)
                {
                    String strFileName = strFileCreatedBackup;
                    FileInfo M_FI_Backup = null;
                    int iLoopToRecreate = 0;
                    // Each pass of this loop handles one batch, and m_bool is checked before each
                    // batch starts.
                    for (; iLoopIteration > iLoopStart; iLoopStart++)
                    {
                        if (m_bool == true)
                            break;
                        int iLimit = 0;
                        int iDummyStart = 0;
                        // Indices here start at 1. With iTotal 2500 the batches cover 1–1000,
                        // 1001–2000, and on the last pass iDummyStart 2001 and iLimit 2501, which
                        // gives 2001–2500.
                        if (iLoopIteration - 1 == iLoopStart)
                        {
                            if (b != 0)
                            {
                                iDummyStart = iLoopStart * 1000 + 1;
                                iLimit = iDummyStart + b;
                            }
                            else
                            {
                                iDummyStart = iLoopStart * 1000 + 1;
                                iLimit = iDummyStart + 1000;
                            }
                        }
                        else
                        {
                            iDummyStart = iLoopStart * 1000 + 1;
                            iLimit = iDummyStart + 1000;
                        }

                        // i is both the item index and the value shown in the progress bar, so the
                        // bar reaches iTotal on the last item.
                        for (int i = iDummyStart; i < iLimit; i++)
                        {
                            if (m_bool == true)
                                break;
                            // The split check runs only on every tenth item, which keeps the file
                            // size query off the per-item path.
                            if (m_BoolSplitPST == true)
                            {
                                iLoopToRecreate = iLoopToRecreate + 1;
                                if (iLoopToRecreate == 10)
                                {
                                    M_FI_Backup = new FileInfo(m_LastCreatedPST);
                                    // FileSize converts the byte length of the current output file
                                    // into the unit compared against m_FileSplitAt. The check uses
                                    // m_LastCreatedPST, so it follows whichever file was opened
                                    // most recently.
                                    if (FileSize(M_FI_Backup.Length) >= m_FileSplitAt)
                                    {
                                        // The display name is read before Dispose, so the new file
                                        // can carry the same store name as the one it replaces.
                                        String m_ActName = m_PSDes.Store.DisplayName;
                                        strFileName = FunToReturnAcceptedPath(strFileCreatedBackup);
                                        // The current storage is disposed before the new one is
                                        // created, and m_PSDes then points at the new file for
                                        // this and every later export call.
                                        m_PSDes.Dispose();
                                        m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(strFileName, FileFormatVersion.Unicode);
                                        M_FI_Backup = new FileInfo(strFileName);
                                        m_LastCreatedPST = strFileName;
                                        m_PSDes.Store.ChangeDisplayName(m_ActName);

                                        // fRoot is rebound to the new file's root, and the
                                        // subfolder with the same name and class is made again.
                                        // Later items land in the new file, and a second rollover
                                        // within this folder also works from the new root.
                                        fRoot = m_PSDes.RootFolder;
                                        fToPushData = fRoot.AddSubFolder(strFolToCreate, true);
                                        fToPushData.ChangeContainerClass(objRDOFRoot.DefaultMessageClass.Replace("IPM", "IPF"));
                                    }
                                    // The counter resets whether or not a split happened, so the
                                    // next size check comes ten items later.
                                    iLoopToRecreate = 0;
                                }
                            }

                            //CHANGE THE PROGRESS BAR STATUS
                            progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                            // Because i is captured by the lambdas and Invoke is synchronous, the
                            // label and bar show the value of i from this iteration.
                            label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i + " of " + iTotal));


                            // The item is fetched outside the inner try. A failure to read it
                            // reaches the outer catch and ends the whole folder rather than just
                            // skipping the item.
                            RDOMail item = objRDOItems[i];
                            try
                            {
                                // Every item is written to the same TempFile.msg in
                                // m_TempDirectory, overwriting the previous one, and is loaded
                                // back straight away.
                                item.SaveAs(MainFormCustom.m_TempDirectory + "\\TempFile.msg", rdoSaveAsType.olMSGUnicode);
                                // PreserveTnefAttachments keeps TNEF attachments as they are
                                // instead of expanding them when the MSG is loaded.
                                MsgLoadOptions opts = new MsgLoadOptions() { PreserveTnefAttachments = true };
                                MapiMessage archived = MapiMessage.Load(MainFormCustom.m_TempDirectory + "\\TempFile.msg", opts);
                                // Items are filtered only when at least one date bound is enabled.
                                // Otherwise every loaded item is added.
                                if (m_BoolFilterFrom == true || m_BoolFilterTo == true)
                                {
                                    if (funToFilterDate(archived, "mapi"))
                                    {
                                        fToPushData.AddMessage(archived);
                                    }
                                }
                                else
                                {
                                    fToPushData.AddMessage(archived);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one item is logged and shown in a message box, then
                                // the loop moves on to the next item.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                objTop.Invoke(new Action(() =>
                           MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-item handler, such as logon, folder lookup or folder
                // creation, end this folder's export after being logged and shown.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                           MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            } }
        #endregion

        #region ExportPSTToPST
        /// <summary>
        /// Copies one folder of the source PST (fSource, read through m_PS) into a subfolder of
        /// fRoot named after fSource's path. The messages are extracted as MapiMessage and added
        /// directly, with no temporary file. strStoreName is the display name given to any new file
        /// created by a split.
        /// </summary>
        public void ExportSubPstToPST(FolderInfo fRoot, FolderInfo fSource, String strView, String strFileCreatedBackup, String strStoreName)
        {
            try
            {
                //CHANGE THE LABEL TO CURRENTLY MIGRATING FOLDER
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strView));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, strView)));
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));

                MessageInfoCollection mInfoCol = null;
                // A folder with no content leaves mInfoCol null, which gives iTotal 0 below. Free
                // or expired licences read only the first 25 entries of a larger folder.
                if (fSource.ContentCount > 0)
                {
                    if (fSource.ContentCount > 25)
                    {
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            mInfoCol = fSource.GetContents(0, 25);
                        }
                        else
                        {
                            mInfoCol = fSource.GetContents();
                        }
                    }
                    else
                    {
                        mInfoCol = fSource.GetContents();
                    }
                }

                int iTotal = 0;
                if (mInfoCol == null || mInfoCol.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = mInfoCol.Count;
                }
                FolderInfo fToPushData = null;

                // The known top-level prefixes are stripped from the full path, so a source path
                // of Top of Personal Folders\Inbox\Sub gives the name Inbox\Sub.
                String fName = fSource.RetrieveFullPath().Replace("Top of Outlook data file\\", "");
                fName = fName.Replace("Top of Personal Folders\\", "");
                fName = fName.Replace("\\Root - Mailbox\\IPM_SUBTREE\\", "");
                if (m_BoolEmptyFolder == true)
                {
                    // A source with no messages and no subfolders is skipped entirely when
                    // m_BoolEmptyFolder is set.
                    if (iTotal > 0 || fSource.HasSubFolders == true)
                    {
                        fToPushData = fRoot.AddSubFolder(fName, true);
                        fToPushData.ChangeContainerClass(fSource.ContainerClass);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    fToPushData = fRoot.AddSubFolder(fName, true);
                    fToPushData.ChangeContainerClass(fSource.ContainerClass);
                }
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                // This is the same 1000-item batching as the Outlook export, but indices start at
                // 0 because mInfoCol is indexed from 0. With iTotal 2500 the batches are 0–999,
                // 1000–1999 and 2000–2499.
                int a = iTotal / 1000;
                int b = iTotal % 1000;
                int iLoopStart = 0;
                int iLoopIteration = 0;
                if (a == 0)
                    iLoopIteration = 1;
                else if (b != 0)
                    iLoopIteration = (a + 1);
                else
                    iLoopIteration = (a);
                if (iTotal > 0)
                {
                    String strFileName = strFileCreatedBackup;
                    FileInfo M_FI_Backup = null;
                    int iLoopToRecreate = 0;
                    for (; iLoopIteration > iLoopStart; iLoopStart++)
                    {
                        if (m_bool == true)
                            break;
                        int iLimit = 0;
                        int iDummyStart = 0;
                        if (iLoopIteration - 1 == iLoopStart)
                        {
                            if (b != 0)
                            {
                                // On the last batch with a remainder, iDummyStart is
                                // iLoopStart*1000 and iLimit adds b. For 2500 items that is 2000
                                // up to, but not including, 2500.
                                iDummyStart = iLoopStart * 1000;
                                iLimit = iDummyStart + b;
                            }
                            else
                            {
                                iDummyStart = iLoopStart * 1000;
                                iLimit = (iDummyStart + 1000);
                            }
                        }
                        else
                        {
                            iDummyStart = iLoopStart * 1000;
                            iLimit = (iDummyStart + 1000);
                        }

                        for (int i = iDummyStart; i < iLimit; i++)
                        {
                            if (m_bool == true)
                                break;
                            // Every tenth message the size of m_LastCreatedPST is compared with
                            // m_FileSplitAt, and a new PST is started once it is reached.
                            if (m_BoolSplitPST == true)
                            {
                                iLoopToRecreate = iLoopToRecreate + 1;
                                if (iLoopToRecreate == 10)
                                {
                                    M_FI_Backup = new FileInfo(m_LastCreatedPST);
                                    if (FileSize(M_FI_Backup.Length) >= m_FileSplitAt)
                                    {
                                        strFileName = FunToReturnAcceptedPath(strFileCreatedBackup);
                                        m_PSDes.Dispose();
                                        m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(strFileName, FileFormatVersion.Unicode);
                                        M_FI_Backup = new FileInfo(strFileName);
                                        m_LastCreatedPST = strFileName;
                                        // Unlike the other exports, the new file is named with the
                                        // strStoreName argument rather than the display name of
                                        // the file being replaced.
                                        m_PSDes.Store.ChangeDisplayName(strStoreName);

                                        fRoot = m_PSDes.RootFolder;
                                        // The subfolder is recreated under the new root with the
                                        // same stripped path and container class.
                                        fToPushData = fRoot.AddSubFolder(fName, true);
                                        fToPushData.ChangeContainerClass(fSource.ContainerClass);
                                    }
                                    iLoopToRecreate = 0;
                                }
                            }

                            //CHANGE THE PROGRESS BAR STATUS
                            progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                            // Progress here starts at 0, so the bar's value ends at iTotal - 1 on
                            // the last message.
                            label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i + " of " + iTotal));

                            MessageInfo msgInfo = mInfoCol[i];
                            // Extraction sits outside the inner try, so a message that cannot be
                            // extracted ends the folder through the outer catch.
                            MapiMessage item = m_PS.ExtractMessage(msgInfo);
                            try
                            {
                                if (m_BoolFilterFrom == true || m_BoolFilterTo == true)
                                {
                                    if (funToFilterDate(item, "mapi"))
                                    {
                                        fToPushData.AddMessage(item);
                                    }
                                }
                                else
                                {
                                    fToPushData.AddMessage(item);
                                }
                            }
                            catch (Exception ex)
                            {

                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                // The error is always logged, but the message box is not shown for
                                // the end-of-stream message.
                                if (ex.Message != "Unable to read beyond the end of the stream.")
                                    objTop.Invoke(new Action(() =>
                           MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // The outer handler applies the same end-of-stream rule as the per-item handler.
                if (ex.Message != "Unable to read beyond the end of the stream.")
                    objTop.Invoke(new Action(() =>
                           MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }

        /// <summary>
        /// Returns whether a message falls inside the enabled date bounds. type selects the cast
        /// and the date property: "mail" is MailMessage.Date, "mapi" is MapiMessage.DeliveryTime,
        /// "rdo" is RDOMail.CreationTime. Both bounds are inclusive. If neither filter flag is set
        /// for a known type the result stays false, so the callers only call it when at least one
        /// flag is on.
        /// </summary>
        public bool funToFilterDate(object item, string type)
        {
            bool bRet = false;
            try
            {
                if (type == "mail")
                {
                    MailMessage mailMessage = (MailMessage)item;
                    // With both bounds on, an item passes only if it is not before
                    // m_DateFilterFrom and not after m_DateFilterTo. A date exactly equal to
                    // either bound gives CompareTo 0 and is kept.
                    if (m_BoolFilterFrom == true && m_BoolFilterTo == true)
                    {
                        if (mailMessage.Date.CompareTo(m_DateFilterFrom) > 0 || mailMessage.Date.CompareTo(m_DateFilterFrom) == 0)
                        {
                            if (mailMessage.Date.CompareTo(m_DateFilterTo) < 0 || mailMessage.Date.CompareTo(m_DateFilterTo) == 0)
                            {
                                bRet = true;
                            }
                            else
                            {
                                bRet = false;
                            }
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else if (m_BoolFilterFrom == true)
                    {
                        if (mailMessage.Date.CompareTo(m_DateFilterFrom) > 0 || mailMessage.Date.CompareTo(m_DateFilterFrom) == 0)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else if (m_BoolFilterTo == true)
                    {
                        if (mailMessage.Date.CompareTo(m_DateFilterTo) < 0 || mailMessage.Date.CompareTo(m_DateFilterTo) == 0)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
                else if (type == "mapi")
                {
                    // MAPI messages are compared by delivery time, using the same three bound
                    // cases as the "mail" branch.
                    MapiMessage mailMessage = (MapiMessage)item;
                    if (m_BoolFilterFrom == true && m_BoolFilterTo == true)
                    {
                        if (mailMessage.DeliveryTime.CompareTo(m_DateFilterFrom) > 0 || mailMessage.DeliveryTime.CompareTo(m_DateFilterFrom) == 0)
                        {
                            if (mailMessage.DeliveryTime.CompareTo(m_DateFilterTo) < 0 || mailMessage.DeliveryTime.CompareTo(m_DateFilterTo) == 0)
                            {
                                bRet = true;
                            }
                            else
                            {
                                bRet = false;
                            }
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else if (m_BoolFilterFrom == true)
                    {
                        if (mailMessage.DeliveryTime.CompareTo(m_DateFilterFrom) > 0 || mailMessage.DeliveryTime.CompareTo(m_DateFilterFrom) == 0)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else if (m_BoolFilterTo == true)
                    {
                        if (mailMessage.DeliveryTime.CompareTo(m_DateFilterTo) < 0 || mailMessage.DeliveryTime.CompareTo(m_DateFilterTo) == 0)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
                else if (type == "rdo")
                {
                    // Redemption items are compared by creation time rather than delivery time.
                    RDOMail mailMessage = (RDOMail)item;
                    if (m_BoolFilterFrom == true && m_BoolFilterTo == true)
                    {
                        if (mailMessage.CreationTime.CompareTo(m_DateFilterFrom) > 0 || mailMessage.CreationTime.CompareTo(m_DateFilterFrom) == 0)
                        {
                            if (mailMessage.CreationTime.CompareTo(m_DateFilterTo) < 0 || mailMessage.CreationTime.CompareTo(m_DateFilterTo) == 0)
                            {
                                bRet = true;
                            }
                            else
                            {
                                bRet = false;
                            }
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else if (m_BoolFilterFrom == true)
                    {
                        if (mailMessage.CreationTime.CompareTo(m_DateFilterFrom) > 0 || mailMessage.CreationTime.CompareTo(m_DateFilterFrom) == 0)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else if (m_BoolFilterTo == true)
                    {
                        if (mailMessage.CreationTime.CompareTo(m_DateFilterTo) < 0 || mailMessage.CreationTime.CompareTo(m_DateFilterTo) == 0)
                        {
                            bRet = true;
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                }
                else
                {
                    // An unrecognised type string is let through unfiltered.
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                // On an exception such as a failed cast or an unreadable date, bRet is still false
                // at this point, so the message is dropped after the error is logged.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                // The message box is skipped for the end-of-stream message and for any message
                // containing "Invalid". Those are only logged.
                if (ex.Message != "Unable to read beyond the end of the stream." && ex.Message.Contains("Invalid") == false)
                    objTop.Invoke(new Action(() =>
                           MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
            return bRet;
        }

        #endregion


        #region  ExportEMLToPST


        /// <summary>
        /// Imports the .eml files found directly in sDir (not in its subdirectories) into a
        /// subfolder strFCreate of fRoot with class IPF.Note. Each file is loaded as a MailMessage
        /// and converted to MapiMessage. After the loop, the total size of files read is added to
        /// the stored usage figure when the licence is neither free nor expired.
        /// </summary>
        public void ExportEMLFolderToPST(string sDir, string strFCreate, FolderInfo fRoot, String strFileCreatedBackup)
        {
            try
            {
                //CHANGE THE LABEL TO CURRENTLY MIGRATING FOLDER
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strFCreate));
                // The label shows the folder name, while the tooltip shows the full source
                // directory.
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, sDir)));
                string p_StrSearchPattern = "*.eml";
                // A three-letter pattern such as *.eml also matches longer extensions like .emlx
                // in Directory.GetFiles, so the results are filtered again on the exact extension,
                // ignoring case.
                string[] arrayOfFiles = Directory.GetFiles(sDir, p_StrSearchPattern).Where(p => Path.GetExtension(p).Equals(".eml", StringComparison.OrdinalIgnoreCase)).ToArray();
                int iTotal = arrayOfFiles.Length;
                FolderInfo fri = null;
                //ADD NEW FOLDER TO THE DESTINATION
                if (m_BoolEmptyFolder == true)
                {
                    // With m_BoolEmptyFolder set, a directory with no .eml files and no
                    // subdirectories is skipped and no folder is created.
                    if (iTotal > 0 || Directory.GetDirectories(sDir).Length != 0)
                    {
                        fri = fRoot.AddSubFolder(strFCreate, true);
                        fri.ChangeContainerClass("IPF.Note");
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    fri = fRoot.AddSubFolder(strFCreate, true);
                    fri.ChangeContainerClass("IPF.Note");
                }
                // i counts files from 1. It drives the progress value, the label and the 25-file
                // limit.
                int i = 1;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                String strFileName = strFileCreatedBackup;
                FileInfo M_FI_Backup = null;
                int iLoopToRecreate = 0;

                // size totals the byte length of every file read in this directory, and it is
                // reported only after the loop finishes.
                long size = 0;

                foreach (string fileName in arrayOfFiles)
                {
                    if (m_bool == true)
                        break;
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {
                        // On a free or expired licence the loop stops before the 26th file, so at
                        // most 25 files are imported.
                        if (i > 25)
                        {
                            break;
                        }
                    }
                    FileInfo fi = new FileInfo(fileName);
                    // The length is added before loading and filtering, so files dropped by the
                    // date filter still count toward size.
                    size += (int)fi.Length;
                    if (m_BoolSplitPST == true)
                    {
                        iLoopToRecreate = iLoopToRecreate + 1;
                        // The split check runs every tenth file, as in the other exports, and
                        // carries the old store's display name over to the new file.
                        if (iLoopToRecreate == 10)
                        {
                            M_FI_Backup = new FileInfo(m_LastCreatedPST);
                            if (FileSize(M_FI_Backup.Length) >= m_FileSplitAt)
                            {
                                String m_ActName = m_PSDes.Store.DisplayName;
                                strFileName = FunToReturnAcceptedPath(strFileCreatedBackup);
                                m_PSDes.Dispose();
                                m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(strFileName, FileFormatVersion.Unicode);
                                M_FI_Backup = new FileInfo(strFileName);
                                m_LastCreatedPST = strFileName;
                                m_PSDes.Store.ChangeDisplayName(m_ActName);

                                // fRoot and fri are rebound to the new file, and the remaining
                                // files of this directory go there.
                                fRoot = m_PSDes.RootFolder;

                                fri = fRoot.AddSubFolder(strFCreate, true);
                                fri.ChangeContainerClass("IPF.Note");

                            }
                            iLoopToRecreate = 0;
                        }
                    }
                    //CHANGE THE PROGRESS BAR STATUS
                    progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                    label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i + " of " + iTotal));


                    // PreserveTnefAttachments keeps TNEF attachments intact when the EML is
                    // parsed.
                    EmlLoadOptions opts = new EmlLoadOptions();
                    opts.PreserveTnefAttachments = true;
                    MailMessage archived = MailMessage.Load(fileName, opts);
                    if (m_BoolFilterFrom == true || m_BoolFilterTo == true)
                    {
                        if (funToFilterDate(archived, "mail"))
                        {
                            // Messages are converted to MapiMessage because the PST folder takes
                            // MAPI messages.
                            fri.AddMessage(MapiMessage.FromMailMessage(archived));
                        }
                    }
                    else
                    {
                        fri.AddMessage(MapiMessage.FromMailMessage(archived));
                    }
                    i = i + 1;
                }
                // The usage total is updated only for a licensed, unexpired copy, and only if at
                // least one byte was read.
                if (CForLaunchUp.m_bFreeVersion == false)
                {
                    if (CForLaunchUp.m_bExpiredVersion == false)
                    {
                        if (size > 0)
                        {
                            // The machine-wide key is opened writable under the native path first,
                            // and under WOW6432Node if that returns null.
                            RegistryKey m_reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (m_reg == null)
                            {
                                m_reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            // A second copy of the same value is kept under the current user's
                            // hive.
                            RegistryKey m_reg1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            // The directory's size is added to the running total held in
                            // CForLaunchUp.m_UsedSize before it is saved.
                            CForLaunchUp.m_UsedSize += size;
                            string m_Key010 = CForLaunchUp.m_UsedSize.ToString();
                            if (m_Key010 != "")
                            {
                                // The total is encrypted with the IV and key from funToIV and
                                // funToAESKEY, and the same ciphertext is written as value v12
                                // under both keys.
                                m_Key010 = AesOperation.Encrypt(m_Key010, funToIV(), funToAESKEY());
                                m_reg.SetValue("v12", m_Key010);
                                m_reg1.SetValue("v12", m_Key010);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Loading is not wrapped per file, so one unreadable file ends the directory here.
                // The usage total is then not updated for the files already imported.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                           MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }

        #endregion

        #region  ExportEMLXToPST


        /// <summary>
        /// Same as the EML export but for *.emlx files, which are loaded with the EMLX options.
        /// </summary>
        public void ExportEMLXFolderToPST(string sDir, string strFCreate, FolderInfo fRoot, String strFileCreatedBackup)
        {
            // This follows the same flow and rules as the EML import, including the 25-file limit,
            // the split check and the usage total.
            try
            {
                //CHANGE THE LABEL TO CURRENTLY MIGRATING FOLDER
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strFCreate));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, sDir)));
                string p_StrSearchPattern = "*.emlx";
                // The four-letter extension in this pattern does not pick up other extensions, so
                // the results are used as returned.
                string[] arrayOfFiles = Directory.GetFiles(sDir, p_StrSearchPattern);
                int iTotal = arrayOfFiles.Length;
                FolderInfo fri = null;
                //ADD NEW FOLDER TO THE DESTINATION
                if (m_BoolEmptyFolder == true)
                {
                    // A directory with no .emlx files and no subdirectories is skipped when
                    // m_BoolEmptyFolder is set.
                    if (iTotal > 0 || Directory.GetDirectories(sDir).Length != 0)
                    {
                        fri = fRoot.AddSubFolder(strFCreate, true);
                        fri.ChangeContainerClass("IPF.Note");
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    fri = fRoot.AddSubFolder(strFCreate, true);
                    fri.ChangeContainerClass("IPF.Note");
                }
                int i = 1;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                String strFileName = strFileCreatedBackup;
                FileInfo M_FI_Backup = null;
                int iLoopToRecreate = 0;

                long size = 0;

                foreach (string fileName in arrayOfFiles)
                {
                    if (m_bool == true)
                        break;
                    // Free or expired licences stop before the 26th file.
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                    {
                        if (i > 25)
                        {
                            break;
                        }
                    }
                    FileInfo fi = new FileInfo(fileName);
                    // Every file read counts toward size, whether or not the date filter later
                    // drops it.
                    size += (int)fi.Length;
                    if (m_BoolSplitPST == true)
                    {
                        iLoopToRecreate = iLoopToRecreate + 1;
                        if (iLoopToRecreate == 10)
                        {
                            M_FI_Backup = new FileInfo(m_LastCreatedPST);
                            // The size of the most recent output file is checked every tenth file,
                            // and when it reaches m_FileSplitAt a new file is started with the old
                            // display name.
                            if (FileSize(M_FI_Backup.Length) >= m_FileSplitAt)
                            {
                                String m_ActName = m_PSDes.Store.DisplayName;
                                strFileName = FunToReturnAcceptedPath(strFileCreatedBackup);
                                m_PSDes.Dispose();
                                m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(strFileName, FileFormatVersion.Unicode);
                                M_FI_Backup = new FileInfo(strFileName);
                                m_LastCreatedPST = strFileName;
                                m_PSDes.Store.ChangeDisplayName(m_ActName);

                                fRoot = m_PSDes.RootFolder;

                                // The subfolder is recreated in the new file with class IPF.Note,
                                // and the rest of the directory goes there.
                                fri = fRoot.AddSubFolder(strFCreate, true);
                                fri.ChangeContainerClass("IPF.Note");
                            }
                            iLoopToRecreate = 0;
                        }
                    }
                    //CHANGE THE PROGRESS BAR STATUS
                    progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                    label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i + " of " + iTotal));


                    // Unlike the EML import, no TNEF option is set on these load options.
                    EmlxLoadOptions opts = new EmlxLoadOptions();
                    // EMLX files carry a byte count before the message and a plist after it, so
                    // they are loaded with the EMLX options.
                    MailMessage archived = MailMessage.Load(fileName, opts);
                    // The "mail" filter type compares MailMessage.Date against the enabled bounds.
                    if (m_BoolFilterFrom == true || m_BoolFilterTo == true)
                    {
                        if (funToFilterDate(archived, "mail"))
                        {
                            fri.AddMessage(MapiMessage.FromMailMessage(archived));
                        }
                    }
                    else
                    {
                        fri.AddMessage(MapiMessage.FromMailMessage(archived));
                    }
                    i = i + 1;
                }
                // For a licensed, unexpired copy that read at least one byte, the directory's size
                // is added to the stored usage total.
                if (CForLaunchUp.m_bFreeVersion == false)
                {
                    if (CForLaunchUp.m_bExpiredVersion == false)
                    {
                        if (size > 0)
                        {
                            // The machine-wide key is tried under the native path first, then
                            // under WOW6432Node.
                            RegistryKey m_reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            if (m_reg == null)
                            {
                                m_reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-DBA90FDEVK0102", true);
                            }
                            RegistryKey m_reg1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-ECA90FDEVK0102", true);
                            CForLaunchUp.m_UsedSize += size;
                            string m_Key010 = CForLaunchUp.m_UsedSize.ToString();
                            if (m_Key010 != "")
                            {
                                // The updated total is encrypted and written as value v12 under
                                // both the machine and user keys.
                                m_Key010 = AesOperation.Encrypt(m_Key010, funToIV(), funToAESKEY());
                                m_reg.SetValue("v12", m_Key010);
                                m_reg1.SetValue("v12", m_Key010);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a single unreadable file, ends this directory's import
                // after being logged and shown, and the usage total is not updated.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() =>
                           MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
        }

        #endregion
    }
}
