/*
 * Shows the messages of a chosen tree folder in the grid, 50 to a page, and previews the selected
 * one as HTML. A double-click or a paging button sets m_ViewNode and m_nViewPage. funToRunView
 * then runs NodeDualclick on a worker thread while a modal wait form holds the UI thread.
 * NodeDualclick reads the folder with the reader for the node's Type, sets the shared m_View
 * fields, and fills the grid through Invoke. Each row's Tag holds that source's key: an entry ID,
 * an OlmMessageInfo, an mbox index or a file path. The preview uses the Tag with m_ViewType to
 * reopen the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;
using Redemption;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        // Rows shown on one page of the grid, and the page shown.
        private const int m_nPageSize = 50;
        /// <summary>
        /// Zero-based page number. Page 2 starts at item 100. The paging buttons are enabled only
        /// when a page exists in their direction, so the value stays in range.
        /// </summary>
        private int m_nViewPage = 0;

        #region View a folder
        /// <summary>
        /// Opens the double-clicked folder in the grid, from its first page.
        /// </summary>
        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            funToOpenView(e.Node);
        }

        internal void funToOpenView(TreeNode node)
        {
            m_ViewNode = node;
            // Opening a folder always starts at page 0. Back and Forward change only the page and
            // keep m_ViewNode.
            m_nViewPage = 0;
            funToRunView();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            // Back is enabled only while nStart > 0, so the page cannot drop below zero.
            m_nViewPage--;
            funToRunView();
        }

        private void buttonForward_Click(object sender, EventArgs e)
        {
            // Forward is enabled only while items remain beyond the current page.
            m_nViewPage++;
            funToRunView();
        }

        /// <summary>
        /// Runs NodeDualclick on a worker while the wait form is shown, as a filter reset does.
        /// </summary>
        private void funToRunView()
        {
            WaitForm progressDialog = new WaitForm(10);
            Thread t = new Thread(() =>
            {
                // Marks a worker as running for the rest of the form.
                m_instanceBool = true;
                NodeDualclick();
                // The wait form belongs to the UI thread, so it is closed through Invoke. Closing
                // it ends the ShowDialog call below. NodeDualclick catches its own exceptions, so
                // this line is still reached after a failed load.
                progressDialog.Invoke(new Action(() => progressDialog.Close()));
                m_instanceBool = false;
            });
            t.Start();
            // Blocks the UI thread until the worker closes the form, so a second view or page
            // cannot start while one loads.
            progressDialog.ShowDialog();
        }

        /// <summary>
        /// Shows the current page of the items of m_ViewNode's folder in the grid, with all of
        /// them counted, and sets the view fields the tasks read from its Tag. A newly opened
        /// folder starts with an empty filter.
        /// </summary>
        private void NodeDualclick()
        {
            try
            {
                FolderIdGetSet t = (FolderIdGetSet)m_ViewNode.Tag;
                m_ViewType = t.Type;
                m_ViewRootID = t.RootID;
                m_ViewStoreID = t.StoreId;
                // Store-based sources find a folder by its Id. File and folder sources find it by
                // Path.
                m_ViewFolder = t.Type == "Outlook" || t.Type == "OST/PST" || t.Type == "OLM" ? t.Id : t.Path;
                m_ViewFile = t.Path;
                ClassForValueStore.M_FilterStatus = "New";

                // Index of the first item on the page. Page 2 gives 2 × 50 = 100.
                int nStart = m_nViewPage * m_nPageSize;
                int nTotal = 0;
                List<DataGridViewRow> rows = new List<DataGridViewRow>();
                if (t.Type == "Outlook")
                {
                    // One RDO session is created lazily and kept in m_NS. It is logged off and
                    // logged on again with m_ChoosedProfile on every view.
                    if (m_NS == null)
                        m_NS = new RDOSession();
                    if (m_NS.LoggedOn)
                        m_NS.Logoff();
                    m_NS.Logon(m_ChoosedProfile);
                    RDOItems items = m_NS.GetStoreFromID(t.StoreId).GetFolderFromID(t.Id).Items;
                    nTotal = items.Count;
                    // RDO item indexes start at 1, so the window is nStart+1 to min(nTotal,
                    // nStart+50). With nStart 100 and 120 items, items 101 to 120 are shown.
                    for (int i = nStart + 1; i <= Math.Min(nTotal, nStart + m_nPageSize); i++)
                    {
                        RDOMail mail = items[i];
                        rows.Add(funToGridRow(mail.SenderName, mail.Subject, mail.ReceivedTime, mail.EntryID));
                    }
                }
                else if (t.Type == "OST/PST")
                {
                    // The PST is reopened for every page and disposed afterwards. Its rows keep
                    // only the entry ID string.
                    using (PersonalStorage pst = PersonalStorage.FromFile(t.Path, false))
                    {
                        FolderInfo folder = pst.GetFolderById(t.Id);
                        nTotal = folder.ContentCount;
                        // GetContents fetches only this page's window, starting at nStart.
                        foreach (MessageInfo info in folder.GetContents(nStart, m_nPageSize))
                        {
                            MapiMessage msg = pst.ExtractMessage(info);
                            rows.Add(funToGridRow(msg.SenderName, msg.Subject, msg.DeliveryTime, info.EntryIdString));
                        }
                    }
                }
                else if (t.Type == "OLM" && m_ViewNode.Parent != null)
                {
                    using (OlmStorage olm = OlmStorage.FromFile(t.Path))
                    {
                        OlmFolder folder = null;
                        // Id is a backslash path of folder names. "Inbox\Work\" resolves Inbox at
                        // the top, then Work as its subfolder. TrimEnd prevents an empty last
                        // name.
                        foreach (string name in t.Id.TrimEnd('\\').Split('\\'))
                            folder = folder == null ? olm.GetFolder(name, true) : folder.GetSubFolder(name, true);
                        nTotal = folder.MessageCount;
                        foreach (OlmMessageInfo info in folder.EnumerateMessages(nStart, m_nPageSize))
                        {
                            MapiMessage msg = olm.ExtractMapiMessage(info);
                            rows.Add(funToGridRow(msg.SenderName, msg.Subject, msg.DeliveryTime, info));
                        }
                    }
                }
                else if (t.Type == "MBOX File")
                {
                    // The mbox is read from the start on every page. Only indexes inside the
                    // window become rows, and the final index count is the total. The zero-based
                    // index is the row Tag the preview later skips to.
                    using (MboxStorageReader reader = MboxStorageReader.CreateReader(t.Path, false))
                    {
                        int index = 0;
                        foreach (MailMessage msg in reader.EnumerateMessages())
                        {
                            if (index >= nStart && index < nStart + m_nPageSize)
                                rows.Add(funToGridRow(msg.From == null ? "" : msg.From.DisplayName, msg.Subject, msg.Date, index));
                            index++;
                        }
                        nTotal = index;
                    }
                }
                else if (t.Type.EndsWith(" Folder") && t.Type != "MBOX Folder" || t.Type.EndsWith(" File"))
                {
                    string strKind = t.Type.Split(' ')[0];
                    // An explicit file set is used as given. A folder lists only its top-level
                    // files. The Where rechecks the exact extension because a three-letter search
                    // pattern such as *.eml also matches longer extensions like .emlx. Folder
                    // listings are sorted by path so paging stays stable.
                    string[] files = t.files ?? new DirectoryInfo(t.Path).GetFiles("*." + strKind.ToLower())
                        .Where(f => f.Extension.Equals("." + strKind, StringComparison.OrdinalIgnoreCase))
                        .Select(f => t.Path.TrimEnd('\\') + "\\" + f.Name).OrderBy(f => f).ToArray();
                    nTotal = files.Length;
                    foreach (string file in files.Skip(nStart).Take(m_nPageSize))
                    {
                        // The load options follow the first word of the Type.
                        MapiMessage msg = MapiMessage.Load(file, funToLoadOptions(strKind));
                        rows.Add(funToGridRow(msg.SenderName, msg.Subject, msg.DeliveryTime, file));
                    }
                }

                // Grid and label updates run on the UI thread. The rows were built on the worker.
                dataGridView1.Invoke(new Action(() =>
                {
                    funToClearGrid();
                    dataGridView1.Rows.AddRange(rows.ToArray());
                    labelViewedFolder.Text = "Viewed Folder : " + m_ViewNode.FullPath;
                    // nStart 100, 20 rows and 120 items give "101 to 120 items of 120".
                    labelCountShow.Text = rows.Count == 0 ? "0 to 0 items of " + nTotal : (nStart + 1) + " to " + (nStart + rows.Count) + " items of " + nTotal;
                    buttonBack.Enabled = nStart > 0;
                    buttonForward.Enabled = nStart + rows.Count < nTotal;
                }));
            }
            catch (Exception ex)
            {
                // On failure the error is logged and shown, and the grid keeps its previous
                // contents.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                TopMostMessageBox.Show(ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// MSG and EMLX get their own options. Any other kind loads as EML.
        /// </summary>
        private static LoadOptions funToLoadOptions(string strKind)
        {
            if (strKind == "MSG")
                return new MsgLoadOptions();
            if (strKind == "EMLX")
                return new EmlxLoadOptions();
            return new EmlLoadOptions();
        }

        /// <summary>
        /// Empties the grid and gives it its columns: From, Subject and Date.
        /// </summary>
        private void funToClearGrid()
        {
            dataGridView1.Rows.Clear();
            // Columns are added only on the first fill. Later calls only clear the rows.
            if (dataGridView1.Columns.Count == 0)
            {
                dataGridView1.Columns.Add("ColumnFrom", "From");
                dataGridView1.Columns.Add("ColumnSubject", "Subject");
                dataGridView1.Columns.Add("ColumnDate", "Date");
            }
        }

        /// <summary>
        /// A grid row for one item; its Tag is what the selected-row tasks read back.
        /// </summary>
        private DataGridViewRow funToGridRow(string strFrom, string strSubject, DateTime date, object tag)
        {
            DataGridViewRow row = new DataGridViewRow();
            // A DateTime.MinValue date is shown as an empty cell.
            foreach (string strValue in new[] { strFrom, strSubject, date == DateTime.MinValue ? "" : date.ToString("yyyy-MM-dd HH:mm") })
                row.Cells.Add(new DataGridViewTextBoxCell { Value = strValue });
            row.Tag = tag;
            return row;
        }
        #endregion

        #region Preview
        /// <summary>
        /// Shows the selected item in the preview: written as HTML to Preview.html in
        /// m_TempDirectory, where the browser is pointed.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Rows without a Tag, or no current row, leave the preview unchanged.
            if (dataGridView1.CurrentRow == null || dataGridView1.CurrentRow.Tag == null)
                return;
            string strPreview = m_TempDirectory + "\\Preview.html";
            try
            {
                funToWritePreview(dataGridView1.CurrentRow.Tag, strPreview);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // On failure the preview file holds the HTML-encoded error text, so the browser
                // still has a page to show.
                File.WriteAllText(strPreview, "<!DOCTYPE html><html><body>" + System.Net.WebUtility.HtmlEncode(ex.Message) + "</body></html>");
            }
            // The browser gets an absolute file URI built from the full path of the preview file.
            wB.Navigate(new Uri("file:///" + new FileInfo(strPreview).FullName));
        }

        private void funToWritePreview(object tag, string strPreview)
        {
            HtmlSaveOptions options = new HtmlSaveOptions();
            options.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
            // Branches on m_ViewType as set by the last view. The cast of tag matches the key that
            // view stored in the row.
            if (m_ViewType == "Outlook")
            {
                // Reuses the session NodeDualclick logged on, and logs on again only if it is
                // logged off.
                if (!m_NS.LoggedOn)
                    m_NS.Logon(m_ChoosedProfile);
                m_NS.GetStoreFromID(m_ViewStoreID).GetMessageFromID((string)tag).SaveAs(strPreview, rdoSaveAsType.olHTMLEmbeddedImages);
            }
            else if (m_ViewType == "OST/PST")
            {
                using (PersonalStorage pst = PersonalStorage.FromFile(m_ViewFile, false))
                    pst.ExtractMessage((string)tag).Save(strPreview, options);
            }
            else if (m_ViewType == "OLM")
            {
                using (OlmStorage olm = OlmStorage.FromFile(m_ViewFile))
                    olm.ExtractMapiMessage((OlmMessageInfo)tag).Save(strPreview, options);
            }
            else if (m_ViewType == "MBOX File")
            {
                using (MboxStorageReader reader = MboxStorageReader.CreateReader(m_ViewFile, false))
                    reader.EnumerateMessages().Skip((int)tag).First().Save(strPreview, options);
            }
            else
            {
                // The remaining types are file-based. The Tag is the message file's path, and the
                // kind is the first word of the Type.
                MapiMessage.Load((string)tag, funToLoadOptions(m_ViewType.Split(' ')[0])).Save(strPreview, options);
            }
        }
        #endregion
    }
}
