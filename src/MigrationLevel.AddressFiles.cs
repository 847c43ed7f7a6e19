using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Mapi;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        #region Variables
        // The addresses collected per kind, saved by save_email_addresses.
        public static List<string> EAContact = new List<string>();
        public static List<string> EACalendar = new List<string>();
        public static List<string> EATask = new List<string>();
        public static List<string> EAFrom = new List<string>();
        public static List<string> EATo = new List<string>();
        public static List<string> EABCC = new List<string>();
        public static List<string> EACC = new List<string>();
        public static List<string> EAMH = new List<string>();
        public static List<string> EAMB = new List<string>();
        public static List<string> EAJournal = new List<string>();
        public static List<int> emailAddressesCounter = new List<int>();

        /// <summary>
        /// The address kinds to collect, the address file format and the attachment options,
        /// set by the extraction dialogs. m_bool is the stop flag of this run.
        /// </summary>
        public static bool m_BoolFolderOpened = true;
        public static bool m_BoolContact = false;
        public static bool m_BoolJournal = false;
        public static bool m_BoolCalendar = false;
        public static bool m_BoolTask = false;
        public static bool m_BoolTo = false;
        public static bool m_BoolCC = false;
        public static bool m_BoolBCC = false;
        public static bool m_BoolFrom = false;
        public static bool m_boolWithoutExtension = false;
        public static string m_SaveFormat = "";
        public volatile bool m_bool = false;
        // The worker that runs the extraction chosen in MainFormCustom.m_Choosed.
        internal Thread m_ThreadWorker;
        #endregion

        public string strToCreateDirectory(string strDownload, int iTotal)
        {
            return strToCreateDirectory(strDownload, iTotal, objTop);
        }

        private void FindCheckedNodesOthers(List<TreeNode> list, TreeNodeCollection nodes)
        {
            MainFormCustom.FindCheckedNodesOthers(list, nodes);
        }

        // The licence's IV and key; a trial has none.
        private byte[] funToIV()
        {
            return CForLaunchUp.m_AESIV;
        }

        private byte[] funToAESKEY()
        {
            return CForLaunchUp.m_AESKey;
        }

        /// <summary>
        /// Returns the extension with its dot, or "" when there is none. Unlike Path.GetExtension
        /// it never throws on characters that are not allowed in a path.
        /// </summary>
        public string GetExtension(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
                return "";
            int nDot = strPath.LastIndexOf('.');
            if (nDot < 0 || nDot < strPath.LastIndexOf('\\') || nDot == strPath.Length - 1)
                return "";
            return strPath.Substring(nDot);
        }

        public string GetFileNameWithoutExtension(string strPath)
        {
            string strName = strPath.Substring(strPath.LastIndexOf('\\') + 1);
            return strName.Substring(0, strName.Length - GetExtension(strName).Length);
        }

        public string GetDirectoryName(string strPath)
        {
            int nSep = strPath.LastIndexOf('\\');
            return nSep < 0 ? "" : strPath.Substring(0, nSep);
        }

        /// <summary>
        /// Starts the run chosen in MainFormCustom.m_Choosed on a worker thread, as the worker
        /// methods expect. When the addresses were gathered across all folders (no file per
        /// folder, or selected rows), they are saved as one file in m_MainPath at the end. The
        /// button reads "Done" afterwards even when the run failed.
        /// </summary>
        private void MigrationLevel_Load(object sender, EventArgs e)
        {
            m_ThreadWorker = new Thread(() =>
            {
                try
                {
                    switch (MainFormCustom.m_Choosed)
                    {
                        case "Attachment":
                            ExtractAllAttachments();
                            break;
                        case "Email":
                            ExtractEmails();
                            if (!ExtractEmailAddresses.m_BoolOmitStructure)
                                save_email_addresses(MainFormCustom.m_MainPath);
                            break;
                        case "Attachment_Selected":
                            ExtractAttachmentSelected();
                            break;
                        case "Email_Selected":
                            ExtractEmailSelected();
                            save_email_addresses(MainFormCustom.m_MainPath);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
                }
                finally
                {
                    // The worker methods set "Done" themselves, except when an error reached
                    // their outer catch; the window must not stay in the running state then,
                    // because closing it is refused while it runs.
                    button1.Invoke(new Action(() =>
                    {
                        if (button1.Text != "Done")
                        {
                            label1.Text = m_bool ? "Data extraction aborted by the user." : "Extraction stopped by an error.";
                            button1.Text = "Done";
                        }
                    }));
                }
            });
            m_ThreadWorker.IsBackground = true;
            m_ThreadWorker.Start();
        }

        private void funToOpenFolder(string strFolder)
        {
            funToOpenFolder(strFolder, objTop);
        }

        /// <summary>
        /// Opens the output folder for the user; the export's window uses it too. Where the system
        /// cannot open a folder (Mono without a file manager), the user is told where the data is
        /// instead, so Done still closes the window.
        /// </summary>
        public static void funToOpenFolder(string strFolder, Form objTop)
        {
            strFolder = strFolder.Replace('\\', Path.DirectorySeparatorChar);
            try
            {
                System.Diagnostics.Process.Start(strFolder);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                MessageBox.Show(objTop, "The data is in " + strFolder + ".", "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The address list of a kind, by the names the callers pass; null for any other name.
        /// </summary>
        private static List<string> funToAddressList(string strCategory)
        {
            switch (strCategory)
            {
                case "To": return EATo;
                case "CC": return EACC;
                case "BCC": return EABCC;
                case "From": return EAFrom;
                case "Contact": return EAContact;
                case "Calendar": return EACalendar;
                case "Task": return EATask;
                case "Journal": return EAJournal;
                default: return null;
            }
        }

        // The kinds in the order the address files list them.
        private static readonly string[] m_AddressKinds = { "To", "CC", "BCC", "From", "Contact", "Calendar", "Task", "Journal" };

        /// <summary>
        /// Adds the SMTP addresses found in strText to the list of strCategory. The text may be a
        /// single address, a display list such as "Bob; Carol &lt;carol@example.com&gt;" or an
        /// Exchange (X.500) address: it is split on ';' and ',', a part in angle brackets is taken
        /// from inside them, and only parts shaped like name@domain.tld are kept. An address
        /// already in the list (in any case) is not added again.
        /// </summary>
        private void add_address_to_list(string strText, string strCategory)
        {
            List<string> list = funToAddressList(strCategory);
            if (list == null || string.IsNullOrEmpty(strText))
                return;
            foreach (string strPart in strText.Split(';', ','))
            {
                string strAddress = strPart.Trim();
                int nOpen = strAddress.LastIndexOf('<');
                int nClose = strAddress.LastIndexOf('>');
                if (nOpen >= 0 && nClose > nOpen)
                    strAddress = strAddress.Substring(nOpen + 1, nClose - nOpen - 1);
                strAddress = strAddress.Trim().Trim('"', '\'', ' ');
                if (strAddress.StartsWith("smtp:", StringComparison.OrdinalIgnoreCase) || strAddress.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
                    strAddress = strAddress.Substring(strAddress.IndexOf(':') + 1);
                if (!Regex.IsMatch(strAddress, @"^[^@\s<>()\[\]\\,;:""]+@[^@\s<>()\[\]\\,;:""]+\.[^@\s<>()\[\]\\,;:"".]+$"))
                    continue;
                if (!list.Any(a => a.Equals(strAddress, StringComparison.OrdinalIgnoreCase)))
                    list.Add(strAddress);
            }
        }

        /// <summary>
        /// Clears the address lists; a run that saves one file per folder does this per folder.
        /// </summary>
        private static void funToClearAddresses()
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

        /// <summary>
        /// Saves the collected addresses in the folder strDir in the format chosen in the dialog:
        /// m_SaveFormat "outlook" hands over to save_outlook_contacts; any other value writes
        /// "Email Addresses.csv" with one "Type,Email Address" row per address and kind. Nothing
        /// is written when strDir is "" (strToCreateDirectory gives "" for an empty folder that
        /// is skipped, and after path errors) or when no address was found. An existing file is
        /// overwritten, so saving one folder twice leaves one file.
        /// </summary>
        private void save_email_addresses(string strDir)
        {
            if (m_SaveFormat == "outlook")
            {
                save_outlook_contacts(strDir);
                return;
            }
            if (string.IsNullOrEmpty(strDir) || m_AddressKinds.All(k => funToAddressList(k).Count == 0))
                return;
            try
            {
                StringBuilder sbFile = new StringBuilder();
                sbFile.AppendLine("Type,Email Address");
                foreach (string strKind in m_AddressKinds)
                {
                    foreach (string strAddress in funToAddressList(strKind))
                        sbFile.AppendLine(strKind + "," + funToCsvField(strAddress));
                }
                Directory.CreateDirectory(strDir);
                File.WriteAllText(strDir + "\\" + "Email Addresses.csv", sbFile.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

        /// <summary>
        /// The Outlook variant: "Outlook Contacts.csv" in strDir with the columns of Outlook's
        /// contact import ("E-mail Address", "E-mail Display Name", "Categories"), one row per
        /// address, whatever kinds it was found as; Categories lists those kinds, separated by
        /// ';' as Outlook separates categories. The same rules as save_email_addresses apply to
        /// an empty strDir, to no addresses and to an existing file.
        /// </summary>
        private void save_outlook_contacts(string strDir)
        {
            if (string.IsNullOrEmpty(strDir) || m_AddressKinds.All(k => funToAddressList(k).Count == 0))
                return;
            try
            {
                // Address -> kinds, in the order the addresses were first met.
                List<string> lstAddresses = new List<string>();
                Dictionary<string, List<string>> dictKinds = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                foreach (string strKind in m_AddressKinds)
                {
                    foreach (string strAddress in funToAddressList(strKind))
                    {
                        if (!dictKinds.ContainsKey(strAddress))
                        {
                            dictKinds[strAddress] = new List<string>();
                            lstAddresses.Add(strAddress);
                        }
                        dictKinds[strAddress].Add(strKind);
                    }
                }
                StringBuilder sbFile = new StringBuilder();
                sbFile.AppendLine("E-mail Address,E-mail Display Name,Categories");
                foreach (string strAddress in lstAddresses)
                    sbFile.AppendLine(funToCsvField(strAddress) + "," + funToCsvField(strAddress) + "," + funToCsvField(string.Join(";", dictKinds[strAddress])));
                Directory.CreateDirectory(strDir);
                File.WriteAllText(strDir + "\\" + "Outlook Contacts.csv", sbFile.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                objTop.Invoke(new Action(() => { MessageBox.Show(objTop, ex.Message, "EmailXport Tool", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
            }
        }

        // A CSV field, quoted when it holds a comma, a quote or a line break.
        private static string funToCsvField(string strValue)
        {
            if (strValue.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return strValue;
            return "\"" + strValue.Replace("\"", "\"\"") + "\"";
        }
    }
}
