/*
 * Saves the attachments of one Redemption item into a download folder. The item's MessageClass,
 * upper-cased and searched for a known class marker, picks the Redemption type the item is cast
 * to; the first marker that matches wins, and a class matching none saves nothing. Each attachment
 * with a file name has the characters barred from file names replaced, passes the shared
 * ExtractAttachments extension filter, and goes to FunToSaveAttachmentUnique with the folder path.
 * OLE attachments are saved only when they are the device-independent bitmap. A failed single save
 * is logged with WriteLog and shown on objTop, and the loop goes on; a failure outside those saves
 * ends work on the item.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// strTempDownload is the target folder. Every path below is this folder, one backslash and
        /// a name, so a value that already ends in a backslash gives a doubled separator. item is
        /// dynamic, so MessageClass is bound at run time, and each branch then converts item with
        /// as to one Redemption item type. The method returns nothing. Its only results are the
        /// files FunToSaveAttachmentUnique writes, the WriteLog entries and the message boxes.
        /// </summary>
        public void funToSaveAttachmentOut(string strTempDownload, dynamic item)
        {
            // This outer try catches failures that happen outside the per-attachment saves. These
            // are the cast, reading Attachments and a null MessageClass.
            // Any of them abandons the rest of this item's attachments.
            try
            {
                // Both sides are upper-cased, so the test ignores case. Contains finds the marker
                // anywhere in the class, so IPM.Note and IPM.Note.Anything both take this branch.
                // The else-if chain stops at the first hit, so a class holding IPM.NOTE and also a
                // marker tested later, such as IPM.REPORT, is handled here as mail.
                if (item.MessageClass.ToUpper().Contains("IPM.note".ToUpper()))
                {
                    // When the bound object is not an RDOMail, as gives null instead of throwing.
                    // The first Attachments read below then raises a NullReferenceException, which
                    // the outer catch logs and shows.
                    Redemption.RDOMail itemSource = item as Redemption.RDOMail;
                    // Redemption attachment collections are indexed from 1, so i runs from 1
                    // through Count inclusive. With no attachments Count is 0 and the body never
                    // runs. Attachments and Count are read again on every pass, and Attachments[i]
                    // again at each use below, instead of being held in a local.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // Every attachment type other than olOLE takes the named-file path below.
                        // olOLE attachments go to the else at the bottom of this loop body, where
                        // one bitmap kind is saved and all others are passed over with no log
                        // entry.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            // On this path FileName, not DisplayName, names the saved file;
                            // DisplayName is read only for olOLE attachments. Two attachments with
                            // the same FileName reach FunToSaveAttachmentUnique with the same
                            // path.
                            var strFileName = itemSource.Attachments[i].FileName;

                            // A null or empty name ends work on this attachment with no log line
                            // or message, so that attachment is simply missing from the folder.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                // Every character the platform bars from file names becomes an
                                // underscore. On Windows that includes \ / : * ? " < > | and the
                                // control characters, so Q1: plan?.docx turns into Q1_ plan_.docx.
                                // Both slash kinds are in the set, so the cleaned name holds no
                                // separator and cannot name a subfolder of strTempDownload.
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    // Contains is only a check before Replace. Replace swaps every
                                    // occurrence of c in one call, so a name with three colons
                                    // gets three underscores in a single pass of the outer loop.
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }

                                // With m_BoolFilter false, every cleaned name is saved with no
                                // extension test (the else further down). With it true,
                                // m_BoolInclude decides whether m_ExtFilter lists extensions to
                                // keep or extensions to drop. The settings are read for each
                                // attachment, so each save follows whatever they hold at that
                                // moment.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    // True selects include mode just below; false selects exclude
                                    // mode in the matching else. Both modes test the same
                                    // m_ExtFilter entries in the same way.
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode starts from false, so a file is kept only
                                        // if its extension equals at least one entry. An empty
                                        // m_ExtFilter therefore saves nothing in this mode.
                                        bool boolSave = false;

                                        // There is no break. Once an entry matches and sets the
                                        // flag, later entries cannot clear it, so the outcome is
                                        // the same as stopping at the first match. The filter test
                                        // sits outside the inner try, so an exception from reading
                                        // m_ExtFilter goes to the outer catch and the item's
                                        // remaining attachments are not processed.
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            // GetExtension receives the full joined path, not the
                                            // bare name, and is called again for every entry, so a
                                            // list of five entries means five calls per
                                            // attachment. The comparison uses the current culture
                                            // and ignores case, so an entry that differs from
                                            // GetExtension's result only in letter case still
                                            // matches. Entries must be written in whatever form
                                            // GetExtension returns.
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        // A file that matched no entry is skipped here, and
                                        // nothing is logged.
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // The target is the folder, one backslash and the
                                                // cleaned name: C:\Temp with a.pdf gives
                                                // C:\Temp\a.pdf. Every call this method makes passes
                                                // the same "Outlook" string as the second argument.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                // Each entry is the local time as DateTime.ToString
                                                // formats it, three underscores, the exception
                                                // message, a newline, the stack trace, a newline, a
                                                // rule of underscores and three newlines. The rule
                                                // and blank lines keep entries visibly apart in the
                                                // log.
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // Control.Invoke runs the delegate on the thread
                                                // that owns objTop's window handle and waits for it
                                                // to finish. This works when the method runs on a
                                                // worker thread, and it holds the loop until the
                                                // user closes the box. The next attachment is tried
                                                // after that.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    // objTop is passed as owner, so the box is modal to
                                                    // that window and stays in front of it. Only
                                                    // ex.Message is shown; the file name and stack trace
                                                    // are not.
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    // This return only leaves the lambda. The catch then
                                                    // ends and the for loop goes on with the next index.
                                                    return;
                                                }));
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Exclude mode starts from true, and any matching entry
                                        // clears it. An empty m_ExtFilter therefore saves every
                                        // file, while a file whose extension matches any entry is
                                        // never saved.
                                        bool boolSave = true;
                                        // This is the same scan as include mode, also without a
                                        // break. A single match anywhere in the list decides the
                                        // file.
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            // The test is identical to include mode: the full path
                                            // goes to GetExtension, and the comparison is
                                            // culture-aware and ignores case. It also sits outside
                                            // the try, so a throw here ends the item in the outer
                                            // catch.
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        // A file whose extension matched an entry is left out here
                                        // with no log line.
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // The call and path layout are the same as in
                                                // include mode. A failure is caught just below, and
                                                // the loop continues.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                // The log entry has the same layout as include-mode
                                                // failures. The stack trace goes only to the log;
                                                // the box shows just the message.
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // As in include mode, this thread waits on objTop's
                                                // thread until the box is dismissed.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    // This return leaves only the lambda, and the loop
                                                    // resumes.
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // With the filter off, this try is the only guard around the
                                    // save. Its catch keeps one failed attachment from stopping
                                    // the rest.
                                    try
                                    {
                                        // When filtering is off, every named, cleaned attachment
                                        // reaches this call, whatever its extension.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The log entry has the same layout as in the filtered
                                        // branches and is written before the box appears, so it
                                        // exists even while the box is still open.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        // The box blocks this thread until dismissed, one box for
                                        // each failed attachment, so ten failures mean ten clicks.
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }



                            }

                        }
                        else
                        {

                            // The name test is exact and case-sensitive, and olOLE attachments
                            // with any other display name are dropped silently. This save ignores
                            // the extension filter, so the bitmap is written even in include mode
                            // with no matching entry. The call has no try of its own here, so an
                            // exception it lets through reaches the outer catch, and the item's
                            // later attachments are skipped.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // The file name is fixed, so a bitmap already saved in the folder
                                // makes the next one a (1), (2) and so on; a failure is shown and
                                // logged there, and the next attachment is tried.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }


                }
                else if (item.MessageClass.ToUpper().Contains("IPM.post".ToUpper()))
                {
                    // This branch is reached when the class holds IPM.POST in any case and not
                    // IPM.NOTE. The item is taken as an RDOPostItem; an object of another type
                    // becomes null, so the first Count read below throws into the outer catch.
                    Redemption.RDOPostItem itemSource = item as Redemption.RDOPostItem;
                    // This is the same 1-based walk as the mail branch, with Count read on each
                    // pass. Zero attachments means no iterations.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // olOLE attachments skip naming, cleaning and filtering and go to the
                        // bitmap check at the end of this loop body.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            // The saved file takes FileName. DisplayName matters here only in the
                            // olOLE else.
                            var strFileName = itemSource.Attachments[i].FileName;
                            // Missing or empty names are passed over quietly, with no log entry.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                // As a cleaning example, a<b>.txt becomes a_b_.txt. Characters
                                // outside the barred set, spaces and dots included, stay as they
                                // are.
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }
                                // When m_BoolFilter is false, the extension test is skipped
                                // entirely and the name goes straight to the unfiltered save
                                // further down.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    // True keeps only listed extensions; false drops the listed
                                    // ones.
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // The flag starts false, so with no matching entry, or
                                        // with an empty list, the attachment is not saved.
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            // The extension comparison works as in the mail
                                            // branch: case is ignored under the current culture,
                                            // and GetExtension gets the full path.
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        // Files that matched no entry end here with no record.
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // The file is saved to the folder, a backslash and
                                                // the cleaned name.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failed save is logged with timestamp, message
                                                // and stack trace before the user is told.
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // The synchronous Invoke pauses this loop until the
                                                // user clicks OK; then the next attachment is tried.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    // This returns from the lambda only.
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The flag starts true and only a match clears it, so an
                                        // empty list saves everything.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            // The comparison rule is the same as in include mode,
                                            // with the opposite effect on the flag.
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        // A file with a matched extension is left unsaved and
                                        // unlogged.
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the same save call as in include mode,
                                                // with its own catch.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // The box is shown through objTop as elsewhere, one
                                                // box per failed attachment.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // This is the unfiltered save: every named attachment of a
                                    // post reaches the call below.
                                    try
                                    {
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The log layout is the same as in every other catch in
                                        // this method.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }

                            }

                        }
                        else
                        {

                            // Only this exact display name text matches. Other olOLE attachments
                            // of the post are left out, and the extension filter is not consulted.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if (item.MessageClass.ToUpper().Contains("IPM.contact".ToUpper()))
                {
                    // Contact items arrive here when the class holds IPM.CONTACT and no earlier
                    // marker. Anything as cannot turn into an RDOContactItem becomes null and
                    // fails on the first Count read, ending the item in the outer catch.
                    Redemption.RDOContactItem itemSource = item as Redemption.RDOContactItem;
                    // The loop walks the contact's attachments from 1 through Count; a Count of 0
                    // skips it.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // The split is the same as elsewhere: every type but olOLE takes the
                        // named-file path.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            // Null or empty names are skipped with no trace.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                // Cleaning is the same as in the other branches. A name made only
                                // of barred characters, such as ??, becomes __ and is still saved.
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }

                                // The filter settings are read for each attachment, as in the
                                // other branches.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // In include mode the attachment is saved only on a match,
                                        // and nothing is saved when the list is empty.
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save. A failure is caught
                                                // right below and does not stop the loop.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                // The entry is logged before the box is shown, so it
                                                // exists even while the box is still open.
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // Invoke waits for the box, and work resumes after
                                                // OK.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In exclude mode the attachment is saved unless an entry
                                        // matches, and every file is saved when the list is empty.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        // Files with a matched extension are skipped silently.
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // The exclude-mode save is guarded like the
                                                // include-mode one.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // This is the unfiltered save for contact attachments;
                                        // only a missing name keeps one out.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The log entry layout is the same, with the stack trace
                                        // kept out of the box.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }



                            }

                        }
                        else
                        {

                            // The bitmap check uses the exact name. The filter is not applied, and
                            // there is no local try around the save, so an escaping exception ends
                            // the item.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                {
                    // This branch takes classes holding IPM.DISTLIST. The contact branch is tested
                    // earlier, so a class holding IPM.CONTACT as well would be handled there
                    // instead. A failed as cast leaves null, and the first Count read sends the
                    // item to the outer catch.
                    Redemption.RDODistListItem itemSource = item as Redemption.RDODistListItem;
                    // The loop runs from index 1 to Count inclusive; an empty list runs nothing.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // olOLE attachments go to the bitmap check, and all others are named and
                        // filtered.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            // Attachments without a name are skipped, and nothing is logged.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                // Each barred character becomes '_' before the path is built.
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }

                                // The filter switch and mode are read fresh for this attachment.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode keeps only listed extensions, so an empty
                                        // list keeps none.
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            // GetExtension of the full path is compared with each
                                            // entry, ignoring case. A throw here is outside the
                                            // inner try and reaches the outer catch.
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save, caught locally.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // The box blocks this thread until closed, then the
                                                // loop continues.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Exclude mode drops listed extensions, so an empty list
                                        // drops none.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the exclude-mode save, caught locally.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // With the filter off, every named attachment is saved
                                        // here.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The entry goes into the log before the box is shown.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }

        }

                        }
                        else
                        {

                            // Only the exact bitmap display name is saved for olOLE, with the
                            // filter bypassed and no local catch.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                {
                    // Document items come here when the class holds IPM.DOCUMENT and no earlier
                    // marker. A null from as sends the item to the outer catch on the first Count
                    // read.
                    Redemption.RDODocumentItem itemSource = item as Redemption.RDODocumentItem;
                    // The loop runs from 1 to Count inclusive, reading Count again each pass.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // The named-file path is used for every attachment type except olOLE.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            // Nameless attachments are skipped with no log entry.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                // Barred characters become underscores, so the saved name can
                                // differ from the attachment's own FileName.
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }

                                // The filter toggle is read here for each attachment.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            // Include test: the full path goes to GetExtension,
                                            // and the result must equal an entry under
                                            // culture-aware, case-insensitive comparison.
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save with its own catch.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // Invoke blocks until OK is clicked on objTop's
                                                // thread.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            // The exclude test uses the same comparison; a match
                                            // prevents the save.
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the exclude-mode save, caught so the loop
                                                // continues.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // This is the unfiltered save for document attachments.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }


                            }

                        }
                        else
                        {

                            // The bitmap save requires the exact DisplayName and bypasses the
                            // filter. Exceptions it lets through end the item in the outer catch.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if (item.MessageClass.ToUpper().Contains("IPM.appointment".ToUpper()))
                {
                    // This branch takes classes holding IPM.APPOINTMENT; classes holding
                    // IPM.SCHEDULE.MEETING but not this marker go to the next branch. A null from
                    // as leads to the outer catch.
                    Redemption.RDOAppointmentItem itemSource = item as Redemption.RDOAppointmentItem;
                    // This is a 1-based walk over the appointment's attachments, with Count
                    // re-read each pass.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // olOLE attachments drop to the bitmap check, and the rest are named
                        // files.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                // Barred name characters become underscores, each one replaced in
                                // every place it occurs.
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }
                                // With the filter off, the code goes straight to the unfiltered
                                // save at the bottom.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // The flag starts false, so only a matching extension
                                        // saves the file.
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save; its failure is
                                                // logged and shown, then the loop moves on.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // The synchronous box on objTop's thread pauses the
                                                // walk.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The flag starts true, so only a matching extension stops
                                        // the save.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // Every named attachment is saved here when filtering is
                                        // off.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }

                            }

                        }
                        else
                        {

                            // The exact-name bitmap save runs outside the filter and outside any
                            // local catch.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Schedule.Meeting".ToUpper()))
                {
                    // Meeting branch: requests, responses and cancellations, whose classes start
                    // with IPM.Schedule.Meeting.
                    Redemption.RDOMeetingItem itemSource = item as Redemption.RDOMeetingItem;
                    // The cast above gives null for an object that is not an RDOMeetingItem, and
                    // this first Count read then throws into the outer catch. Otherwise the loop
                    // runs from 1 through Count.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // The olOLE split is the same as in the other branches.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            // Null or empty names leave the attachment unsaved without a log line.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                // Barred characters are replaced by '_', so a:b.ics becomes
                                // a_b.ics.
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }
                                // The filter on/off switch decides between the extension tests and
                                // the plain save.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // In include mode, an empty list or no match means no
                                        // save.
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save, caught per
                                                // attachment.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                // The loop waits for the user to close the box
                                                // before going on.
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In exclude mode, only a match prevents the save, so an
                                        // empty list saves all.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // This is the unfiltered save for meeting attachments.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }


                            }

                        }
                        else
                        {

                            // The bitmap test needs the exact, case-sensitive display name. The
                            // save is unfiltered and has no local catch.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if (item.MessageClass.ToUpper().Contains("IPM.taskrequest".ToUpper()))
                {
                    // This test must stay ahead of the IPM.task branch. IPM.TASKREQUEST contains
                    // IPM.TASK, so with the order swapped, task requests would enter the task
                    // branch and be cast with as to RDOTaskItem instead. A null here sends the
                    // item to the outer catch.
                    Redemption.RDOTaskRequestItem itemSource = item as Redemption.RDOTaskRequestItem;
                    // The loop runs from 1 to Count inclusive over the request's attachments.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // Non-olOLE attachments go through naming and filtering.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            // Empty and null names are skipped quietly.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                // Every barred character in the name is turned into '_'.
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }
                                // Filtering is decided per attachment from the shared settings.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // In include mode, the file must match an entry to be
                                        // saved.
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save with its own
                                                // log-and-show catch.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                // The log gets the timestamped entry with the stack
                                                // trace.
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In exclude mode, the file is saved unless an entry
                                        // matches.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // This is the unfiltered save.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }

                            }

                        }
                        else
                        {

                            // The exact bitmap name is saved without filtering; an escaping
                            // exception ends the item.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if (item.MessageClass.ToUpper().Contains("IPM.task".ToUpper()))
                {
                    // This branch is reached by IPM.Task classes and by any other class holding
                    // IPM.TASK that did not already match IPM.TASKREQUEST or an earlier marker. A
                    // failed as cast ends in the outer catch.
                    Redemption.RDOTaskItem itemSource = item as Redemption.RDOTaskItem;
                    // This is a 1-based walk with Count re-read on each pass.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // olOLE attachments are handled only by the bitmap check below.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            // Attachments without a name are left out with no record.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }
                                // The filter switch is read for each attachment.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save, reached only after
                                                // a matching extension.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The flag starts true; a match clears it and skips the
                                        // save.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // With no filter, every named task attachment is saved
                                        // here.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }

                            }

                        }
                        else
                        {

                            // The bitmap save applies the exact name test, skips the filter and
                            // has no local catch.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                {
                    // Report classes land here only if no earlier marker matched; one that also
                    // holds IPM.NOTE goes to the mail branch instead. A null from as leads to the
                    // outer catch.
                    Redemption.RDOReportItem itemSource = item as Redemption.RDOReportItem;
                    // The loop runs from 1 to Count inclusive; a report with no attachments does
                    // nothing.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // Every type but olOLE follows the named-file path.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            // Null or empty names are skipped without logging.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }
                                // The include or exclude filtering follows when the switch is on.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save for a matching
                                                // extension.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In exclude mode, saving is the default and a match
                                        // cancels it.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // This is the unfiltered save for report attachments.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }

                            }

                        }
                        else
                        {

                            // The exact bitmap display name is saved unfiltered; an escaping
                            // exception skips the rest of the item.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }
                else if ((item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || (item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))))
                {
                    // Both IPM.JOURNAL and IPM.ACTIVITY classes are cast to RDOJournalItem here. A
                    // class matching neither this nor any earlier marker falls off the end of the
                    // chain, and the method returns with nothing saved and nothing logged.
                    Redemption.RDOJournalItem itemSource = item as Redemption.RDOJournalItem;
                    // The loop runs from 1 through Count, reading Count again each pass.
                    for (int i = 1; i <= itemSource.Attachments.Count; i++)
                    {

                        // olOLE attachments skip to the bitmap check.
                        if (itemSource.Attachments[i].Type != Redemption.rdoAttachmentType.olOLE)
                        {

                            var strFileName = itemSource.Attachments[i].FileName;
                            // Nameless attachments are skipped silently.
                            if (strFileName != null && !strFileName.Equals(""))
                            {
                                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                                {
                                    if (strFileName.Contains(c))
                                    {
                                        strFileName = strFileName.Replace(c, '_');
                                    }
                                }
                                // The filter switch is read for each attachment, as in every
                                // branch.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        bool boolSave = false;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = true;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                // This is the include-mode save, caught locally so
                                                // the loop continues.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Exclude mode starts by saving and drops the file on any
                                        // matching entry.
                                        bool boolSave = true;
                                        foreach (string ExtFilter in ExtractAttachments.m_ExtFilter)
                                        {
                                            if (GetExtension(strTempDownload + "\\" + strFileName).Equals(ExtFilter, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                boolSave = false;
                                            }
                                        }
                                        if (boolSave)
                                        {
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                                objTop.Invoke(new Action(() =>
                                                {
                                                    MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    return;
                                                }));
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    try
                                    {
                                        // This is the unfiltered save for journal and activity
                                        // attachments.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + strFileName, "Outlook", itemSource.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        objTop.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return;
                                        }));
                                    }
                                }

                            }

                        }
                        else
                        {

                            // Only the exact bitmap display name is saved for olOLE, with no
                            // filter and no local catch.
                            if (itemSource.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                            {
                                // Same fixed bitmap name, made unique, as in the mail branch.
                                FunToSaveAttachmentUnique(strTempDownload + "\\Picture (Device Independent Bitmap).dib", "Outlook", itemSource.Attachments[i]);
                            }
                        }
                    }

                }

            }

            catch (Exception ex)
            {
                // Every exception that escapes the branches is logged in the same entry layout as
                // the per-attachment saves, before any box is considered.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                // Only this exact message text, the default .NET wording for an end-of-stream
                // exception, is kept off the screen, and it is still logged above. The comparison
                // is exact and case-sensitive, so any other wording shows the box.
                if (!ex.Message.Equals("Unable to read beyond the end of the stream.")) 
                   {
          // The box goes through objTop's thread and is waited on, as with the per-attachment
          // boxes. After it closes, the method returns without touching the item's remaining
          // attachments.
          objTop.Invoke(new Action(() =>
                  {
                       MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                      // This return leaves only the lambda, and the method then ends because
                      // nothing follows the catch.
                      return;
                    }));
                }

            }

        }

    }


}
