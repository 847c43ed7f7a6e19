/*
 * Exports mail folders from a storage file or an Outlook store into a directory tree under
 * MainFormCustom.m_MainPath, writing each message in the format named by MainFormCustom.m_Choosed.
 * ExportRecursivePST turns a tree node's path into a target directory, opens the file into the
 * shared m_PS field, chooses the starting folders and hands each to ExportRecursePST.
 * ExportRecursePST writes a folder's messages in batches of 1000 and then recurses into its
 * subfolders. It reads messages through m_PS, so m_PS must stay open until the recursion returns.
 * The static flag Export_Operation.m_bool, checked before each folder and each item, stops the
 * export.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Xml.Serialization;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;


namespace BelsaNor
{
	public partial class Export_Operation : System.Windows.Forms.Form
	{
		/// <summary>
		/// Turns a name made only of dots, once surrounding whitespace is trimmed, into the same
		/// number of underscores, e.g. " .. " trims to ".." and becomes "__". This keeps "." and
		/// ".." from acting as current or parent directory segments. Any other name, including an
		/// empty or whitespace-only one, comes back unchanged and untrimmed.
		/// </summary>
		private static string ToFolderSegment(string name)
		{
			string trimmed = name.Trim();
			if (trimmed.Length > 0 && trimmed.Trim('.').Length == 0)
			{
				return new string('_', trimmed.Length);
			}
			return name;
		}

		/// <summary>
		/// A null name becomes empty. Colons are dropped and both slash kinds become underscores,
		/// so a display name such as "A/B" yields the single segment "A_B" rather than nested
		/// directories.
		/// </summary>
		private static string DisplayNameToFolderSegment(string displayName)
		{
			return ToFolderSegment((displayName ?? "").Replace(":", "").Replace('\\', '_').Replace('/', '_'));
		}

		public void ExportRecursivePST(TreeNode tr, string id, string path)
		{
			try
			{
				// Removes colons from the node's full path only, so a drive colon in m_MainPath
				// survives. Each node segment passes through ToFolderSegment. Example: m_MainPath
				// "D:\Out" and FullPath "Store:\Inbox" give "D:\Out\Store\Inbox".
				string[] array = (MainFormCustom.m_MainPath + "\\" + string.Join("\\", tr.FullPath.Replace(":", "").Split('\\').Select(ToFolderSegment))).Split(new char[]
				{
					'\\'
				});
				string strFolderPath = "";
				// Rejoins the segments with each one trimmed, so spaces at the edges of any folder
				// name are dropped from the directory path.
				foreach (string strPart in array)
				{
					if (strFolderPath.Equals(""))
					{
						strFolderPath = strPart.Trim();
					}
					else
					{
						strFolderPath = strFolderPath + "\\" + strPart.Trim();
					}
				}
				strFolderPath = funToMakeDirAcceptable(strFolderPath);
				// m_PS is a field shared across calls, so any store left open is released before
				// the next file is opened.
				if (this.m_PS != null)
				{
					this.m_PS.Dispose();
				}
				this.m_PS = PersonalStorage.FromFile(path);
				// A node with no parent stands for the whole file, so its top-level folders are
				// exported. Any other node exports only the folder it refers to.
				if (tr.Parent == null)
				{
					// A ".PST" extension, matched case-insensitively, exports the root's direct
					// subfolders. Any other extension takes the mailbox layout, where the visible
					// folders sit under IPM_SUBTREE.
					if (Path.GetExtension(path).ToUpper() == ".PST")
					{
						foreach (FolderInfo folderInfo in this.m_PS.RootFolder.GetSubFolders())
						{
							// Checked before each folder, so a stop request ends the loop after
							// the folder currently being exported.
							if(Export_Operation.m_bool)
							{
								break;
							}
							string strfull = strFolderPath + "\\" + DisplayNameToFolderSegment(folderInfo.DisplayName);
							this.ExportRecursePST(folderInfo, strfull);
						}
					}
					else
					{
						FolderInfo rootMailbox = this.m_PS.RootFolder.GetSubFolder("Root - Mailbox");
						FolderInfo ipmSubtree = null;
						if (rootMailbox == null)
						{
							// Without "Root - Mailbox", each root subfolder is searched for an
							// IPM_SUBTREE that has subfolders. If none matches, ipmSubtree keeps
							// whatever the last subfolder returned, which may be null or an empty
							// IPM_SUBTREE.
							foreach (FolderInfo rootSubFolder in this.m_PS.RootFolder.GetSubFolders())
							{
								ipmSubtree = rootSubFolder.GetSubFolder("IPM_SUBTREE");
								if (ipmSubtree != null && ipmSubtree.HasSubFolders)
								{
									break;
								}
							}
						}
						else
						{
							ipmSubtree = rootMailbox.GetSubFolder("IPM_SUBTREE");
						}
						if (ipmSubtree == null)
						{
							TopMostMessageBox.Show(path + "\nIPM_SUBTREE not found under 'Root - Mailbox'.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						else
						{
							foreach (FolderInfo subFolder in ipmSubtree.GetSubFolders())
							{
								if(Export_Operation.m_bool)
								{
									break;
								}
								string strSubFolderPath = strFolderPath + "\\" + DisplayNameToFolderSegment(subFolder.DisplayName);
								this.ExportRecursePST(subFolder, strSubFolderPath);
							}
						}
					}
				}
				else
				{
					// The node's Tag is expected to hold a FolderIdGetSet. If its Id is not found
					// in the opened store, nothing is exported and no message is shown.
					var fi = (FolderIdGetSet)tr.Tag;
					FolderInfo fI1 = null;
					if (this.m_PS.TryToGetFolderById(fi.Id, out fI1))
						ExportRecursePST(fI1, strFolderPath);
				}

				// Disposed and nulled only after the whole recursion has finished, because
				// ExportRecursePST extracts every message through m_PS.
				if (this.m_PS != null)
				{
					this.m_PS.Dispose();
					this.m_PS = null;
				}
			}
			catch (Exception ex)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
				if (this.m_PS != null)
				{
					this.m_PS.Dispose();
				}
				// The error box is marshalled through objTop.Invoke so that it is shown on that
				// control's thread.
				this.objTop.Invoke(new System.Action(() => MessageBox.Show(this.objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand)));
			}
		}

		/// <summary>
		/// strfull is the target directory for fI. Its subfolders are exported to paths built from
		/// it after this folder's own messages.
		/// </summary>
		public void ExportRecursePST(FolderInfo fI, string strfull)
		{
			string[] array = strfull.Split(new char[]
			{
				'\\'
			});
			string strFolderPath = "";
			MboxStorageWriter mboxStorageWriter = null;

			try
			{
				foreach (string strPart in array)
				{
					if (strFolderPath.Equals(""))
					{
						strFolderPath = strPart.Trim();
					}
					else
					{
						strFolderPath = strFolderPath + "\\" + strPart.Trim();
					}
				}
				// The label and tooltip show the path relative to m_MainPath. They are set before
				// funToMakeDirAcceptable runs, so they show the unadjusted path.
				this.labelMigratingFolder.Invoke(new System.Action(() => this.labelMigratingFolder.Text = strFolderPath.Replace(MainFormCustom.m_MainPath + "\\", "")));
				this.labelMigratingFolder.Invoke(new System.Action(() => this.toolTip1.SetToolTip(this.labelMigratingFolder, strFolderPath.Replace(MainFormCustom.m_MainPath + "\\", ""))));
				strFolderPath = this.funToMakeDirAcceptable(strFolderPath);
				this.progressBar1.Invoke(new System.Action(() => this.progressBar1.Value = 0));
				this.iProcessing = 0;
				this.progressBar1.Invoke(new System.Action(() => this.progressBar1.Maximum = 0));
				MessageInfoCollection messageInfoCollection = null;
				// When the item count is above 25 and CForLaunchUp marks a free or expired
				// version, only the first 25 items are fetched. For example, 40 items give 25. An
				// empty folder leaves the collection null and iTotal 0.
				if (fI.ContentCount > 0)
				{
					if (fI.ContentCount > 25)
					{
						if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
						{
							messageInfoCollection = fI.GetContents(0, 25);
						}
						else
						{
							messageInfoCollection = fI.GetContents();
						}
					}
					else
					{
						messageInfoCollection = fI.GetContents();
					}
				}
				int iTotal;
				if (messageInfoCollection == null || messageInfoCollection.Count == 0)
				{
					iTotal = 0;
				}
				else
				{
					iTotal = messageInfoCollection.Count;
				}
				string strExportFolder = "";
				// strToCreateDirectory receives the item count and returns the directory that
				// every output file of this folder is written into.
				strExportFolder = this.strToCreateDirectory(strFolderPath, iTotal);
				this.progressBar1.Invoke(new System.Action(() => this.progressBar1.Maximum = iTotal));
				// Splits the items into chunks of 1000, and iTotalFor counts the chunks. For 2500
				// items, iDiv is 2 and iRem is 500, giving 3 chunks: 0–999, 1000–1999 and
				// 2000–2499. For 2000 items there are exactly 2 chunks. For 300 items there is 1
				// chunk, 0–299.
				int iDiv = iTotal / 1000;
				int iRem = iTotal % 1000;
				int iLeftCount = 0;
				int iTotalFor;
				if (iDiv == 0)
				{
					iTotalFor = 1;
				}
				else if (iRem != 0)
				{
					iTotalFor = iDiv + 1;
				}
				else
				{
					iTotalFor = iDiv;
				}
				if (iTotal > 0)
				{
					while (iTotalFor > iLeftCount)
					{
						if(Export_Operation.m_bool)
						{
							break;
						}
						int iStartCount = 0;
						int iEndCount = 0;
						// Only the last chunk can be short. It ends at iStartCount + iRem when
						// there is a remainder and otherwise takes a full 1000.
						if (iTotalFor - 1 == iLeftCount)
						{
							if (iRem != 0)
							{
								iStartCount = iLeftCount * 1000;
								iEndCount = iStartCount + iRem;
							}
							else
							{
								iStartCount = iLeftCount * 1000;
								iEndCount = iStartCount + 1000;
							}
						}
						else
						{
							iStartCount = iLeftCount * 1000;
							iEndCount = iStartCount + 1000;
						}
						// A fresh mbox writer is opened lazily in each chunk and disposed at the
						// end of that chunk.
						mboxStorageWriter = null;
						for (int iItem = iStartCount; iItem < iEndCount; iItem++)
						{
							if(Export_Operation.m_bool)
							{
								break;
							}
							// iItem is zero-based, so the label reads "Exporting item No.- 0 of
							// 300" for the first of 300 items.
							this.progressBar1.Invoke(new System.Action(() => this.progressBar1.Value = iItem));
							this.label1.Invoke(new System.Action(() => this.label1.Text = "Exporting item No.- " + iItem.ToString() + " of " + iTotal.ToString()));
							MessageInfo messageInfo = messageInfoCollection[iItem];
							// Extraction goes through the store that ExportRecursivePST opened, so
							// this method relies on m_PS being open.
							MapiMessage mapiMessage = this.m_PS.ExtractMessage(messageInfo);
							bool bInDateRange = true;
							// The date filter runs only when at least one bound is enabled. A
							// message that funToFilterDate rejects is skipped entirely,
							// attachments included.
							if (Export_Operation.m_BoolFilterFrom || Export_Operation.m_BoolFilterTo)
							{
								if (!this.funToFilterDate(mapiMessage, "mapi"))
								{
									bInDateRange = false;
								}
							}
							else
							{
								bInDateRange = true;
							}
							if (bInDateRange)
							{
								string strFileName = "";
								// Each format branch works the same way. Attachments are saved
								// first if enabled, the name comes from the naming option, listed
								// characters become '_', and any remaining invalid file-name
								// characters are removed. The result is then trimmed and passed
								// through FunToReturnAcceptedPath.
								if (MainFormCustom.m_Choosed == "PDF")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, strExportFolder, 1);
									}
									strFileName = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string strInvalidChars = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < strInvalidChars.Length; i++)
									{
										char c = strInvalidChars[i];
										strFileName = strFileName.Replace(c, '_');
									}
									strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
									string strFilePath = this.FunToReturnAcceptedPath(strExportFolder + "\\" + strFileName + ".pdf");
									// Paths longer than 260 characters get the "\\?\"
									// extended-length prefix, which Windows file APIs accept for
									// long paths. A path that already carries the prefix is left
									// alone.
									if (strFilePath.Length > 260 && !strFilePath.Contains("\\\\?\\"))
									{
										strFilePath = "\\\\?\\" + strFilePath;
									}
									this.funToExportInPDF(mapiMessage, "MSG", strFilePath);
								}
								if (MainFormCustom.m_Choosed == "DOC")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, strExportFolder, 1);
									}
									strFileName = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string strInvalidChars = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < strInvalidChars.Length; i++)
									{
										char c = strInvalidChars[i];
										strFileName = strFileName.Replace(c, '_');
									}
									strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
									string strFilePath = this.FunToReturnAcceptedPath(strExportFolder + "\\" + strFileName + ".doc");
									if (strFilePath.Length > 260 && !strFilePath.Contains("\\\\?\\"))
									{
										strFilePath = "\\\\?\\" + strFilePath;
									}
									this.funToExportInDOC(mapiMessage, "MSG", strFilePath);
								}
								if (MainFormCustom.m_Choosed == "HTML")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, strExportFolder, 1);
									}
									strFileName = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									// This replacement list is empty, so for HTML any invalid
									// characters are removed by the next step rather than replaced
									// with '_'.
									string strInvalidChars = "";
									for (int i = 0; i < strInvalidChars.Length; i++)
									{
										char c = strInvalidChars[i];
										strFileName = strFileName.Replace(c, '_');
									}
									strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
									string strFilePath = this.FunToReturnAcceptedPath(strExportFolder + "\\" + strFileName + ".html");
									if (strFilePath.Length > 260 && !strFilePath.Contains("\\\\?\\"))
									{
										strFilePath = "\\\\?\\" + strFilePath;
									}
									this.funToExportInHTML(mapiMessage, "MSG", strFilePath);
								}
								if (MainFormCustom.m_Choosed == "MHT")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, strExportFolder, 1);
									}
									strFileName = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string strInvalidChars = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < strInvalidChars.Length; i++)
									{
										char c = strInvalidChars[i];
										strFileName = strFileName.Replace(c, '_');
									}
									strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
									string strFilePath = this.FunToReturnAcceptedPath(strExportFolder + "\\" + strFileName + ".mht");
									if (strFilePath.Length > 260 && !strFilePath.Contains("\\\\?\\"))
									{
										strFilePath = "\\\\?\\" + strFilePath;
									}
									this.funToExportInMHT(mapiMessage, "MSG", strFilePath);
								}
								if (MainFormCustom.m_Choosed == "EML")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, strExportFolder, 1);
									}
									strFileName = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string strInvalidChars = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < strInvalidChars.Length; i++)
									{
										char c = strInvalidChars[i];
										strFileName = strFileName.Replace(c, '_');
									}
									strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
									// The EML path goes through FunToReturnAcceptedPath but does
									// not get the long-path prefix.
									string strFilePath = strExportFolder + "\\" + strFileName + ".eml";
									strFilePath = this.FunToReturnAcceptedPath(strFilePath);
									this.funToExportInEML(mapiMessage, "MSG", strFilePath);
								}
								if (MainFormCustom.m_Choosed == "MSG")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, strExportFolder, 1);
									}
									strFileName = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string strInvalidChars = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < strInvalidChars.Length; i++)
									{
										char c = strInvalidChars[i];
										strFileName = strFileName.Replace(c, '_');
									}
									strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
									string strFilePath = this.FunToReturnAcceptedPath(strExportFolder + "\\" + strFileName + ".msg");
									if (strFilePath.Length > 260 && !strFilePath.Contains("\\\\?\\"))
									{
										strFilePath = "\\\\?\\" + strFilePath;
									}
									this.funToExportInMSG(mapiMessage, "MSG", strFilePath);
								}
								if (MainFormCustom.m_Choosed == "DOCX")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, strExportFolder, 1);
									}
									strFileName = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string strInvalidChars = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < strInvalidChars.Length; i++)
									{
										char c = strInvalidChars[i];
										strFileName = strFileName.Replace(c, '_');
									}
									strFileName = string.Concat(strFileName.Split(Path.GetInvalidFileNameChars())).Trim();
									string strFilePath = this.FunToReturnAcceptedPath(strExportFolder + "\\" + strFileName + ".docx");
									if (strFilePath.Length > 260 && !strFilePath.Contains("\\\\?\\"))
									{
										strFilePath = "\\\\?\\" + strFilePath;
									}
									this.funToExportInDOCX(mapiMessage, "MSG", strFilePath);
								}
								if (MainFormCustom.m_Choosed == "MBOX")
								{
									// Only message classes containing IPM.NOTE or IPM.IMAP,
									// ignoring case, are written to the mbox file. Other items
									// produce nothing in MBOX mode.
									if (mapiMessage.MessageClass.ToUpper().Contains("IPM.NOTE") || mapiMessage.MessageClass.ToUpper().Contains("IPM.IMAP"))
									{
										if (mboxStorageWriter == null)
										{
											// The mbox file is named after the export folder's
											// last segment and placed inside it. "...\Inbox" gives
											// "Inbox.mbox", but a folder named "v1.2" gives
											// "v1.mbox" because the text after the dot is treated
											// as an extension.
											mboxStorageWriter = new MboxrdStorageWriter(this.FunToReturnAcceptedPath(strExportFolder + "\\" + Path.GetFileNameWithoutExtension(strExportFolder) + ".mbox"), false);
										}
										MailConversionOptions mailConversionOptions = new MailConversionOptions();
										// Keeps the RTF body when the MAPI message is converted to
										// a MailMessage for the mbox writer.
										mailConversionOptions.PreserveRtfContent = true;
										MailMessage msg = mapiMessage.ToMailMessage(mailConversionOptions);
										mboxStorageWriter.WriteMessage(msg);
									}
								}
							}
						}
						if (mboxStorageWriter!=null)
						{
							mboxStorageWriter.Dispose();
						}
						iLeftCount++;
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
				if (mboxStorageWriter != null)
				{
					mboxStorageWriter.Dispose();
				}
				// An exception with this exact message is only logged, and the code then falls
				// through to export the subfolders. Any other error is shown, and the method
				// returns without visiting them.
				if (ex.Message!= "Unable to read beyond the end of the stream.")
                {
					this.objTop.Invoke(new System.Action(() => MessageBox.Show(this.objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand)));
					return;
                }				
			}
			if (fI.HasSubFolders)
			{
				foreach (FolderInfo folderInfo in fI.GetSubFolders())
				{
					if(Export_Operation.m_bool)
					{
						break;
					}
					// Subfolder paths start from the adjusted strFolderPath, so each level's
					// directory adjustment carries down to its children.
					string strSubFolderPath = strFolderPath + "\\" + DisplayNameToFolderSegment(folderInfo.DisplayName);
					this.ExportRecursePST(folderInfo, strSubFolderPath);
				}
			}
		}

		/// <summary>
		/// Builds the target directory from the tree node exactly as ExportRecursivePST does. It
		/// then delegates to ExportRecurseOutlook with the folder id and store id, and afterwards
		/// logs off the shared Outlook session if it is still logged on.
		/// </summary>
		public void ExportRecursiveOutlook(TreeNode tr, string id, string strStoreID)
		{
            try
            {
				string[] array = (MainFormCustom.m_MainPath + "\\" + string.Join("\\", tr.FullPath.Replace(":", "").Split('\\').Select(ToFolderSegment))).Split(new char[]
				{
					'\\'
				});
				string strFolderPath = "";
				foreach (string strPart in array)
				{
					if (strFolderPath.Equals(""))
					{
						strFolderPath = strPart.Trim();
					}
					else
					{
						strFolderPath = strFolderPath + "\\" + strPart.Trim();
					}
				}
				strFolderPath = this.funToMakeDirAcceptable(strFolderPath);
				this.ExportRecurseOutlook(id, strFolderPath, strStoreID);
				if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
				{
					MainFormCustom.m_NS.Logoff();
				}
			}
			catch (Exception ex)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
				this.objTop.Invoke(new System.Action(() => MessageBox.Show(this.objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand)));
			}
		}
	}
}
