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
		private static string ToFolderSegment(string name)
		{
			string trimmed = name.Trim();
			if (trimmed.Length > 0 && trimmed.Trim('.').Length == 0)
			{
				return new string('_', trimmed.Length);
			}
			return name;
		}

		private static string DisplayNameToFolderSegment(string displayName)
		{
			return ToFolderSegment((displayName ?? "").Replace(":", "").Replace('\\', '_').Replace('/', '_'));
		}

		public void ExportRecursivePST(TreeNode tr, string id, string path)
		{
			try
			{
				string[] array = (MainFormCustom.m_MainPath + "\\" + string.Join("\\", tr.FullPath.Replace(":", "").Split('\\').Select(ToFolderSegment))).Split(new char[]
				{
					'\\'
				});
				string text = "";
				foreach (string text2 in array)
				{
					if (text.Equals(""))
					{
						text = text2.Trim();
					}
					else
					{
						text = text + "\\" + text2.Trim();
					}
				}
				text = funToMakeDirAcceptable(text);
				if (this.m_PS != null)
				{
					this.m_PS.Dispose();
				}
				this.m_PS = PersonalStorage.FromFile(path);
				if (tr.Parent == null)
				{
					if (Path.GetExtension(path).ToUpper() == ".PST")
					{
						foreach (FolderInfo folderInfo in this.m_PS.RootFolder.GetSubFolders())
						{
							if(Export_Operation.m_bool)
							{
								break;
							}
							string strfull = text + "\\" + DisplayNameToFolderSegment(folderInfo.DisplayName);
							this.ExportRecursePST(folderInfo, strfull);
						}
					}
					else
					{
						FolderInfo folderInfo2 = this.m_PS.RootFolder.GetSubFolder("Root - Mailbox");
						FolderInfo folderInfo3 = null;
						if (folderInfo2 == null)
						{
							foreach (FolderInfo folderInfo4 in this.m_PS.RootFolder.GetSubFolders())
							{
								folderInfo3 = folderInfo4.GetSubFolder("IPM_SUBTREE");
								if (folderInfo3 != null && folderInfo3.HasSubFolders)
								{
									break;
								}
							}
						}
						else
						{
							folderInfo3 = folderInfo2.GetSubFolder("IPM_SUBTREE");
						}
						if (folderInfo3 == null)
						{
							TopMostMessageBox.Show(path + "\nIPM_SUBTREE not found under 'Root - Mailbox'.", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						else
						{
							foreach (FolderInfo folderInfo5 in folderInfo3.GetSubFolders())
							{
								if(Export_Operation.m_bool)
								{
									break;
								}
								string strfull2 = text + "\\" + DisplayNameToFolderSegment(folderInfo5.DisplayName);
								this.ExportRecursePST(folderInfo5, strfull2);
							}
						}
					}
				}
				else
				{
					var fi = (FolderIdGetSet)tr.Tag;
					FolderInfo fI1 = null;
					if (this.m_PS.TryToGetFolderById(fi.Id, out fI1))
						ExportRecursePST(fI1, text);
				}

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
				this.objTop.Invoke(new System.Action(() => MessageBox.Show(this.objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Hand)));
			}
		}

		public void ExportRecursePST(FolderInfo fI, string strfull)
		{
			string[] array = strfull.Split(new char[]
			{
				'\\'
			});
			string text = "";
			MboxStorageWriter mboxStorageWriter = null;

			try
			{
				foreach (string text2 in array)
				{
					if (text.Equals(""))
					{
						text = text2.Trim();
					}
					else
					{
						text = text + "\\" + text2.Trim();
					}
				}
				this.labelMigratingFolder.Invoke(new System.Action(() => this.labelMigratingFolder.Text = text.Replace(MainFormCustom.m_MainPath + "\\", "")));
				this.labelMigratingFolder.Invoke(new System.Action(() => this.toolTip1.SetToolTip(this.labelMigratingFolder, text.Replace(MainFormCustom.m_MainPath + "\\", ""))));
				text = this.funToMakeDirAcceptable(text);
				this.progressBar1.Invoke(new System.Action(() => this.progressBar1.Value = 0));
				this.iProcessing = 0;
				this.progressBar1.Invoke(new System.Action(() => this.progressBar1.Maximum = 0));
				MessageInfoCollection messageInfoCollection = null;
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
				int num;
				if (messageInfoCollection == null || messageInfoCollection.Count == 0)
				{
					num = 0;
				}
				else
				{
					num = messageInfoCollection.Count;
				}
				string text3 = "";
				text3 = this.strToCreateDirectory(text, num);
				this.progressBar1.Invoke(new System.Action(() => this.progressBar1.Maximum = num));
				int num2 = num / 1000;
				int num3 = num % 1000;
				int num4 = 0;
				int num5;
				if (num2 == 0)
				{
					num5 = 1;
				}
				else if (num3 != 0)
				{
					num5 = num2 + 1;
				}
				else
				{
					num5 = num2;
				}
				if (num > 0)
				{
					while (num5 > num4)
					{
						if(Export_Operation.m_bool)
						{
							break;
						}
						int num6 = 0;
						int num7 = 0;
						if (num5 - 1 == num4)
						{
							if (num3 != 0)
							{
								num6 = num4 * 1000;
								num7 = num6 + num3;
							}
							else
							{
								num6 = num4 * 1000;
								num7 = num6 + 1000;
							}
						}
						else
						{
							num6 = num4 * 1000;
							num7 = num6 + 1000;
						}
						mboxStorageWriter = null;
						for (int num8 = num6; num8 < num7; num8++)
						{
							if(Export_Operation.m_bool)
							{
								break;
							}
							this.progressBar1.Invoke(new System.Action(() => this.progressBar1.Value = num8));
							this.label1.Invoke(new System.Action(() => this.label1.Text = "Exporting item No.- " + num8.ToString() + " of " + num.ToString()));
							MessageInfo messageInfo = messageInfoCollection[num8];
							MapiMessage mapiMessage = this.m_PS.ExtractMessage(messageInfo);
							bool flag = true;
							if (Export_Operation.m_BoolFilterFrom || Export_Operation.m_BoolFilterTo)
							{
								if (!this.funToFilterDate(mapiMessage, "mapi"))
								{
									flag = false;
								}
							}
							else
							{
								flag = true;
							}
							if (flag)
							{
								string text4 = "";
								if (MainFormCustom.m_Choosed == "PDF")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, text3, 1);
									}
									text4 = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string text5 = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < text5.Length; i++)
									{
										char c = text5[i];
										text4 = text4.Replace(c, '_');
									}
									text4 = string.Concat(text4.Split(Path.GetInvalidFileNameChars())).Trim();
									string text6 = this.FunToReturnAcceptedPath(text3 + "\\" + text4 + ".pdf");
									if (text6.Length > 260 && !text6.Contains("\\\\?\\"))
									{
										text6 = "\\\\?\\" + text6;
									}
									this.funToExportInPDF(mapiMessage, "MSG", text6);
								}
								if (MainFormCustom.m_Choosed == "DOC")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, text3, 1);
									}
									text4 = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string text5 = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < text5.Length; i++)
									{
										char c = text5[i];
										text4 = text4.Replace(c, '_');
									}
									text4 = string.Concat(text4.Split(Path.GetInvalidFileNameChars())).Trim();
									string text7 = this.FunToReturnAcceptedPath(text3 + "\\" + text4 + ".doc");
									if (text7.Length > 260 && !text7.Contains("\\\\?\\"))
									{
										text7 = "\\\\?\\" + text7;
									}
									this.funToExportInDOC(mapiMessage, "MSG", text7);
								}
								if (MainFormCustom.m_Choosed == "HTML")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, text3, 1);
									}
									text4 = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string text5 = "";
									for (int i = 0; i < text5.Length; i++)
									{
										char c = text5[i];
										text4 = text4.Replace(c, '_');
									}
									text4 = string.Concat(text4.Split(Path.GetInvalidFileNameChars())).Trim();
									string text8 = this.FunToReturnAcceptedPath(text3 + "\\" + text4 + ".html");
									if (text8.Length > 260 && !text8.Contains("\\\\?\\"))
									{
										text8 = "\\\\?\\" + text8;
									}
									this.funToExportInHTML(mapiMessage, "MSG", text8);
								}
								if (MainFormCustom.m_Choosed == "MHT")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, text3, 1);
									}
									text4 = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string text5 = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < text5.Length; i++)
									{
										char c = text5[i];
										text4 = text4.Replace(c, '_');
									}
									text4 = string.Concat(text4.Split(Path.GetInvalidFileNameChars())).Trim();
									string text9 = this.FunToReturnAcceptedPath(text3 + "\\" + text4 + ".mht");
									if (text9.Length > 260 && !text9.Contains("\\\\?\\"))
									{
										text9 = "\\\\?\\" + text9;
									}
									this.funToExportInMHT(mapiMessage, "MSG", text9);
								}
								if (MainFormCustom.m_Choosed == "EML")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, text3, 1);
									}
									text4 = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string text5 = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < text5.Length; i++)
									{
										char c = text5[i];
										text4 = text4.Replace(c, '_');
									}
									text4 = string.Concat(text4.Split(Path.GetInvalidFileNameChars())).Trim();
									string text10 = text3 + "\\" + text4 + ".eml";
									text10 = this.FunToReturnAcceptedPath(text10);
									this.funToExportInEML(mapiMessage, "MSG", text10);
								}
								if (MainFormCustom.m_Choosed == "MSG")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, text3, 1);
									}
									text4 = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string text5 = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < text5.Length; i++)
									{
										char c = text5[i];
										text4 = text4.Replace(c, '_');
									}
									text4 = string.Concat(text4.Split(Path.GetInvalidFileNameChars())).Trim();
									string text11 = this.FunToReturnAcceptedPath(text3 + "\\" + text4 + ".msg");
									if (text11.Length > 260 && !text11.Contains("\\\\?\\"))
									{
										text11 = "\\\\?\\" + text11;
									}
									this.funToExportInMSG(mapiMessage, "MSG", text11);
								}
								if (MainFormCustom.m_Choosed == "DOCX")
								{
									if (Export_Operation.m_BoolSaveAttachment)
									{
										this.FunToSaveAttachment(mapiMessage, text3, 1);
									}
									text4 = this.FunToReturnNameType(mapiMessage, Export_Operation.m_FileNamingIndex, 1);
									string text5 = "\":|<>*?/\\\n\t\u0001\u0002\u0003";
									for (int i = 0; i < text5.Length; i++)
									{
										char c = text5[i];
										text4 = text4.Replace(c, '_');
									}
									text4 = string.Concat(text4.Split(Path.GetInvalidFileNameChars())).Trim();
									string text12 = this.FunToReturnAcceptedPath(text3 + "\\" + text4 + ".docx");
									if (text12.Length > 260 && !text12.Contains("\\\\?\\"))
									{
										text12 = "\\\\?\\" + text12;
									}
									this.funToExportInDOCX(mapiMessage, "MSG", text12);
								}
								if (MainFormCustom.m_Choosed == "MBOX")
								{
									if (mapiMessage.MessageClass.ToUpper().Contains("IPM.NOTE") || mapiMessage.MessageClass.ToUpper().Contains("IPM.IMAP"))
									{
										if (mboxStorageWriter == null)
										{
											mboxStorageWriter = new MboxrdStorageWriter(this.FunToReturnAcceptedPath(text3 + "\\" + Path.GetFileNameWithoutExtension(text3) + ".mbox"), false);
										}
										MailConversionOptions mailConversionOptions = new MailConversionOptions();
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
						num4++;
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
					string strfull2 = text + "\\" + DisplayNameToFolderSegment(folderInfo.DisplayName);
					this.ExportRecursePST(folderInfo, strfull2);
				}
			}
		}

		public void ExportRecursiveOutlook(TreeNode tr, string id, string strStoreID)
		{
            try
            {
				string[] array = (MainFormCustom.m_MainPath + "\\" + string.Join("\\", tr.FullPath.Replace(":", "").Split('\\').Select(ToFolderSegment))).Split(new char[]
				{
					'\\'
				});
				string text = "";
				foreach (string text2 in array)
				{
					if (text.Equals(""))
					{
						text = text2.Trim();
					}
					else
					{
						text = text + "\\" + text2.Trim();
					}
				}
				text = this.funToMakeDirAcceptable(text);
				this.ExportRecurseOutlook(id, text, strStoreID);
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
