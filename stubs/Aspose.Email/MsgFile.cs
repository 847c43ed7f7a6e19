// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). Reads .msg files into MapiMessage (MsgReader, plus OpenMcdf for what
// MsgReader does not hand out) and writes MapiMessage as .msg (MsgKit, then OpenMcdf to set the
// message class, the read flag and the string properties MsgKit does not write).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.Mapi;
using MimeKit;
using OpenMcdf;
using McdfStorage = OpenMcdf.Storage;
using ReaderStorage = MsgReader.Outlook.Storage;
using ReaderRecipientType = MsgReader.Outlook.RecipientType;
using ReaderMessageType = MsgReader.Outlook.MessageType;
using KitAddressType = MsgKit.Enums.AddressType;

namespace Aspose.Email
{
    internal static class MsgFile
    {
        // Top-level string properties copied into MapiMessage.Properties (ids, MS-OXPROPS).
        private static readonly int[] StringIds =
        {
            0x001A, // message class
            0x0037, // subject
            0x0040, // received by name
            0x0042, // sent representing name
            0x0044, // received representing name
            0x0065, // sent representing e-mail address
            0x0075, // received by address type
            0x0076, // received by e-mail address
            0x0078, // received representing e-mail address
            0x0C1A, // sender name
            0x0C1F, // sender e-mail address
            0x0E02, // display bcc
            0x0E03, // display cc
            0x0E04, // display to
            0x1035, // internet message id
            0x3001, // display name
            0x3A16, // company name
            0x3A17, // title
            0x5D01, // sender smtp address
            0x5D02, // sent representing smtp address
        };

        private const int MSGFLAG_READ = 0x0001;

        #region Reading

        internal static MapiMessage Read(byte[] data)
        {
            using (var msg = new ReaderStorage.Message(new MemoryStream(data, false), FileAccess.Read, false))
            {
                MapiMessage result = FromStorage(msg);
                if (result.DistributionList != null && result.DistributionList.Members.Count == 0)
                {
                    List<MapiDistributionListMember> members = DistListMembers(data);
                    if (members.Count > 0)
                    {
                        result.DistributionList.Members.AddRange(members);
                    }
                    else
                    {
                        result.DistributionList = MapiDistributionList.FromRecipients(result.Recipients);
                    }
                }
                return result;
            }
        }

        private static MapiMessage FromStorage(ReaderStorage.Message msg)
        {
            // MsgReader fills Contact/Appointment/Task only after Type has been read.
            ReaderMessageType type = msg.Type;
            var result = new MapiMessage();
            // Only the twenty string properties listed in StringIds are copied into Properties,
            // with any trailing NUL characters removed; Aspose.Email, by contrast, loads every
            // property of a .msg file, of every type, into MapiMessage.Properties.
            foreach (int id in StringIds)
            {
                object value = SafeProperty(msg, id.ToString("X4"));
                if (value is string s)
                {
                    result.Properties.SetString(id, s.TrimEnd('\0'));
                }
            }
            result.MessageClass = result.Properties.GetString(0x001A) ?? "IPM.Note";
            result.Subject = msg.Subject ?? "";
            string senderEmail = msg.Sender?.Email;
            string senderName = msg.Sender?.DisplayName;
            if (string.IsNullOrEmpty(senderEmail))
            {
                senderEmail = result.Properties.GetString(0x5D01) ?? result.Properties.GetString(0x0C1F) ?? result.Properties.GetString(0x0065) ?? "";
            }
            if (string.IsNullOrWhiteSpace(senderName))
            {
                senderName = result.Properties.GetString(0x0C1A) ?? result.Properties.GetString(0x0042);
            }
            result.SenderEmailAddress = senderEmail ?? "";
            result.SenderName = string.IsNullOrWhiteSpace(senderName) ? result.SenderEmailAddress : senderName.Trim();
            result.DeliveryTime = Util.Local(msg.ReceivedOn ?? msg.SentOn ?? msg.CreationTime);

            string html = null;
            string text = null;
            try
            {
                html = msg.BodyHtml;
            }
            catch (Exception)
            {
                html = null;
            }
            try
            {
                text = msg.BodyText;
            }
            catch (Exception)
            {
                text = null;
            }
            if (string.IsNullOrEmpty(html) && string.IsNullOrEmpty(text))
            {
                try
                {
                    string rtf = msg.BodyRtf;
                    if (!string.IsNullOrEmpty(rtf))
                    {
                        html = RtfPipe.Rtf.ToHtml(rtf);
                    }
                }
                catch (Exception)
                {
                    html = null;
                }
            }
            result.BodyHtml = string.IsNullOrEmpty(html) ? null : html;
            result.Body = !string.IsNullOrEmpty(text) ? text : (Util.HtmlToText(result.BodyHtml) ?? "");

            object flags = SafeProperty(msg, "0E07");
            if (flags is int f)
            {
                result.IsRead = (f & MSGFLAG_READ) != 0;
            }

            foreach (ReaderStorage.Recipient r in msg.Recipients)
            {
                string email = r.Email;
                if (string.IsNullOrEmpty(email) && r.DisplayName != null && r.DisplayName.Contains("@"))
                {
                    email = r.DisplayName;
                }
                result.Recipients.Add(new MapiRecipient
                {
                    EmailAddress = email,
                    DisplayName = string.IsNullOrWhiteSpace(r.DisplayName) ? email : r.DisplayName,
                    RecipientType = RecipientType(r.Type),
                });
            }

            foreach (object attachment in msg.Attachments)
            {
                if (attachment is ReaderStorage.Attachment a)
                {
                    string name = a.FileName;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = "attachment" + (result.Attachments.Count + 1);
                    }
                    string mime = a.MimeType;
                    if (string.IsNullOrEmpty(mime))
                    {
                        mime = MimeTypes.GetMimeType(name);
                    }
                    result.Attachments.Add(new MapiAttachment
                    {
                        LongFileName = name,
                        FileName = name,
                        DisplayName = name,
                        MimeTag = mime,
                        BinaryData = a.Data,
                        ContentId = a.ContentId,
                        IsInline = a.IsInline,
                    });
                }
                else if (attachment is ReaderStorage.Message inner)
                {
                    MapiMessage item = FromStorage(inner);
                    string name = Util.SafeFileName(item.Subject, "message") + ".msg";
                    result.Attachments.Add(new MapiAttachment
                    {
                        LongFileName = name,
                        FileName = name,
                        DisplayName = string.IsNullOrEmpty(item.Subject) ? name : item.Subject,
                        MimeTag = "application/vnd.ms-outlook",
                        Content = item,
                    });
                }
            }

            string cls = result.MessageClass.ToUpperInvariant();
            if (cls.StartsWith("IPM.CONTACT", StringComparison.Ordinal) && msg.Contact != null)
            {
                result.Contact = ReadContact(msg.Contact, result);
            }
            else if (cls.StartsWith("IPM.APPOINTMENT", StringComparison.Ordinal) && msg.Appointment != null)
            {
                ReaderStorage.Appointment ap = msg.Appointment;
                MapiCalendar calendar = MapiCalendar.FromMessage(result, null);
                calendar.Location = ap.Location;
                calendar.StartDate = Util.Local(ap.Start);
                calendar.EndDate = Util.Local(ap.End);
                calendar.IsRecurring = ap.RecurrenceType != MsgReader.Outlook.AppointmentRecurrenceType.None;
                result.Calendar = calendar;
            }
            else if (cls.StartsWith("IPM.TASK", StringComparison.Ordinal) && !cls.StartsWith("IPM.TASKREQUEST", StringComparison.Ordinal) && msg.Task != null)
            {
                ReaderStorage.Task t = msg.Task;
                MapiTask task = MapiTask.FromMessage(result);
                task.StartDate = Util.Local(t.StartDate);
                task.DueDate = Util.Local(t.DueDate);
                task.Status = t.StatusText;
                task.PercentComplete = t.PercentageComplete;
                task.Complete = t.Complete ?? false;
                task.Owner = t.Owner;
                result.Task = task;
            }
            else if (cls.StartsWith("IPM.ACTIVITY", StringComparison.Ordinal))
            {
                var journal = new MapiJournal();
                journal.Recipients.AddRange(result.Recipients);
                ReaderStorage.Log log = msg.Log;
                if (log != null)
                {
                    journal.EntryType = string.IsNullOrEmpty(log.TypeDescription) ? log.Type : log.TypeDescription;
                    journal.StartTime = Util.Local(log.Start);
                    journal.EndTime = Util.Local(log.End);
                }
                result.Journal = journal;
            }
            else if (cls.StartsWith("IPM.DISTLIST", StringComparison.Ordinal))
            {
                result.DistributionList = new MapiDistributionList();
            }
            return result;
        }

        private static MapiContact ReadContact(ReaderStorage.Contact c, MapiMessage message)
        {
            var contact = new MapiContact();
            contact.DisplayName = FirstText(c.DisplayName, message.Properties.GetString(0x3001), message.Subject);
            contact.GivenName = c.GivenName;
            contact.MiddleName = c.MiddleName;
            contact.Surname = c.SurName;
            contact.CompanyName = FirstText(c.Company, message.Properties.GetString(0x3A16));
            contact.JobTitle = FirstText(c.Function, message.Properties.GetString(0x3A17));
            contact.Department = c.Department;
            contact.BusinessPhone = c.BusinessTelephoneNumber;
            contact.HomePhone = c.HomeTelephoneNumber;
            contact.MobilePhone = c.CellularTelephoneNumber;
            contact.BusinessAddress = FirstText(c.WorkAddress, JoinAddress(c.BusinessAddressStreet, c.BusinessAddressCity, c.BusinessAddressState, c.BusinessAddressPostalCode, c.BusinessAddressCountry));
            contact.HomeAddress = FirstText(c.HomeAddress, JoinAddress(c.HomeAddressStreet, c.HomeAddressCity, c.HomeAddressState, c.HomeAddressPostalCode, c.HomeAddressCountry));
            contact.ElectronicAddresses.Email1 = new MapiContactElectronicAddress { EmailAddress = c.Email1EmailAddress, DisplayName = c.Email1DisplayName };
            contact.ElectronicAddresses.Email2 = new MapiContactElectronicAddress { EmailAddress = c.Email2EmailAddress, DisplayName = c.Email2DisplayName };
            contact.ElectronicAddresses.Email3 = new MapiContactElectronicAddress { EmailAddress = c.Email3EmailAddress, DisplayName = c.Email3DisplayName };
            return contact;
        }

        private static string JoinAddress(params string[] parts)
        {
            string joined = string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
            return joined.Length == 0 ? null : joined;
        }

        private static string FirstText(params string[] values)
        {
            return values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
        }

        private static object SafeProperty(ReaderStorage storage, string id)
        {
            try
            {
                return storage.GetMapiProperty(id);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static MapiRecipientType RecipientType(ReaderRecipientType? type)
        {
            switch (type)
            {
                case ReaderRecipientType.Cc:
                    return MapiRecipientType.MAPI_CC;
                case ReaderRecipientType.Bcc:
                case ReaderRecipientType.Resource:
                case ReaderRecipientType.Room:
                    return MapiRecipientType.MAPI_BCC;
                default:
                    return MapiRecipientType.MAPI_TO;
            }
        }

        /// <summary>
        /// The one-off members of a distribution list (PidLidDistributionListOneOffMembers, a
        /// named property of PSETID_Address, lid 0x8054, multi-valued binary), found through the
        /// named-property map of the compound file.
        /// </summary>
        private static List<MapiDistributionListMember> DistListMembers(byte[] data)
        {
            var members = new List<MapiDistributionListMember>();
            try
            {
                using (RootStorage root = RootStorage.Open(new MemoryStream(data, false), StorageModeFlags.None))
                {
                    int? propertyId = NamedPropertyId(root, new Guid("00062004-0000-0000-C000-000000000046"), 0x8054);
                    if (propertyId == null)
                    {
                        return members;
                    }
                    string name = "__substg1.0_" + propertyId.Value.ToString("X4") + "1102";
                    byte[] lengths = StreamBytes(root, name);
                    if (lengths == null)
                    {
                        return members;
                    }
                    for (int i = 0; i < lengths.Length / 8; i++)
                    {
                        byte[] entry = StreamBytes(root, name + "-" + i.ToString("X8"));
                        MapiDistributionListMember member = OneOffMember(entry);
                        if (member != null)
                        {
                            members.Add(member);
                        }
                    }
                }
            }
            catch (Exception)
            {
                members.Clear();
            }
            return members;
        }

        private static int? NamedPropertyId(RootStorage root, Guid guid, int lid)
        {
            if (!root.TryOpenStorage("__nameid_version1.0", out McdfStorage names))
            {
                return null;
            }
            byte[] guids = StreamBytes(names, "__substg1.0_00020102") ?? new byte[0];
            byte[] entries = StreamBytes(names, "__substg1.0_00030102") ?? new byte[0];
            for (int i = 0; i + 8 <= entries.Length; i += 8)
            {
                int nameOrOffset = BitConverter.ToInt32(entries, i);
                int indexAndKind = BitConverter.ToUInt16(entries, i + 4);
                int propertyIndex = BitConverter.ToUInt16(entries, i + 6);
                if ((indexAndKind & 1) != 0 || nameOrOffset != lid)
                {
                    continue;
                }
                int guidIndex = indexAndKind >> 1;
                if (guidIndex < 3 || (guidIndex - 3) * 16 + 16 > guids.Length)
                {
                    continue;
                }
                byte[] g = new byte[16];
                Array.Copy(guids, (guidIndex - 3) * 16, g, 0, 16);
                if (new Guid(g) == guid)
                {
                    return 0x8000 + propertyIndex;
                }
            }
            return null;
        }

        /// <summary>A one-off entry id (MS-OXCDATA 2.2.5.1): flags, provider uid, version, flags, then display name, address type and address.</summary>
        private static MapiDistributionListMember OneOffMember(byte[] entry)
        {
            if (entry == null || entry.Length < 26)
            {
                return null;
            }
            int pos = 24;
            bool unicode = entry[pos + 1] == 0 && entry[pos] != 0;
            var parts = new List<string>();
            while (parts.Count < 3 && pos < entry.Length)
            {
                int start = pos;
                if (unicode)
                {
                    while (pos + 1 < entry.Length && (entry[pos] != 0 || entry[pos + 1] != 0))
                    {
                        pos += 2;
                    }
                    parts.Add(Encoding.Unicode.GetString(entry, start, pos - start));
                    pos += 2;
                }
                else
                {
                    while (pos < entry.Length && entry[pos] != 0)
                    {
                        pos++;
                    }
                    parts.Add(Encoding.Default.GetString(entry, start, pos - start));
                    pos++;
                }
            }
            if (parts.Count < 3)
            {
                return null;
            }
            return new MapiDistributionListMember { DisplayName = parts[0], EmailAddress = parts[2] };
        }

        private static byte[] StreamBytes(McdfStorage storage, string name)
        {
            if (!storage.TryOpenStream(name, out CfbStream stream))
            {
                return null;
            }
            using (stream)
            {
                return Util.ReadAll(stream);
            }
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes the item as a Unicode .msg. Contacts, appointments and tasks are written as
        /// those kinds (MsgKit can); every other class as a mail whose message class is then set
        /// to the item's own.
        /// </summary>
        internal static void Write(MapiMessage message, Stream output)
        {
            string cls = string.IsNullOrEmpty(message.MessageClass) ? "IPM.Note" : message.MessageClass;
            string upper = cls.ToUpperInvariant();
            var sender = new MsgKit.Sender(message.SenderEmailAddress ?? "", message.SenderName ?? "");
            MsgKit.Email email;
            var extra = new Dictionary<int, string>();
            foreach (int id in message.Properties.StringIds)
            {
                extra[id] = message.Properties.GetString(id);
            }

            if (upper.StartsWith("IPM.CONTACT", StringComparison.Ordinal))
            {
                MapiContact c = message.Contact ?? (MapiContact)message.ToMapiMessageItem();
                var contact = new MsgKit.Contact(sender, message.Subject ?? "");
                contact.GivenName = c.GivenName;
                contact.MiddleName = c.MiddleName;
                contact.SurName = c.Surname;
                contact.Title = c.JobTitle;
                contact.DepartmentName = c.Department;
                contact.MobileTelephoneNumber = c.MobilePhone;
                if (!string.IsNullOrEmpty(c.CompanyName))
                {
                    contact.CompanyMain = new MsgKit.ContactCompanyMain { Name = c.CompanyName };
                }
                if (!string.IsNullOrEmpty(c.BusinessPhone))
                {
                    contact.Business = new MsgKit.ContactBusiness { TelephoneNumber = c.BusinessPhone };
                }
                if (!string.IsNullOrEmpty(c.BusinessAddress))
                {
                    contact.Work = new MsgKit.ContactWork { Address = c.BusinessAddress };
                }
                if (!string.IsNullOrEmpty(c.HomePhone) || !string.IsNullOrEmpty(c.HomeAddress))
                {
                    contact.Home = new MsgKit.ContactHome { TelephoneNumber = c.HomePhone, Address = c.HomeAddress };
                }
                contact.Email1 = KitAddress(c.ElectronicAddresses?.Email1, c.DisplayName);
                contact.Email2 = KitAddress(c.ElectronicAddresses?.Email2, c.DisplayName);
                contact.Email3 = KitAddress(c.ElectronicAddresses?.Email3, c.DisplayName);
                SetIfText(extra, 0x3001, c.DisplayName);
                SetIfText(extra, 0x3A16, c.CompanyName);
                SetIfText(extra, 0x3A17, c.JobTitle);
                email = contact;
            }
            else if (upper.StartsWith("IPM.APPOINTMENT", StringComparison.Ordinal))
            {
                MapiCalendar c = message.Calendar ?? (MapiCalendar)message.ToMapiMessageItem();
                var appointment = new MsgKit.Appointment(sender, message.Subject ?? "");
                appointment.Location = c.Location;
                appointment.AllDay = c.AllDay;
                DateTime? start = Util.Utc(c.StartDate);
                DateTime? end = Util.Utc(c.EndDate);
                if (start.HasValue)
                {
                    appointment.MeetingStart = start.Value;
                }
                if (end.HasValue)
                {
                    appointment.MeetingEnd = end.Value;
                }
                email = appointment;
            }
            else if (upper.StartsWith("IPM.TASK", StringComparison.Ordinal) && !upper.StartsWith("IPM.TASKREQUEST", StringComparison.Ordinal))
            {
                MapiTask t = message.Task ?? (MapiTask)message.ToMapiMessageItem();
                var task = new MsgKit.Task(sender, message.Subject ?? "");
                task.StartDate = Util.Utc(t.StartDate);
                task.DueDate = Util.Utc(t.DueDate);
                task.PercentageComplete = t.PercentComplete;
                task.Complete = t.Complete;
                task.Owner = t.Owner;
                task.Status = TaskStatus(t.Status, t.Complete);
                email = task;
            }
            else
            {
                email = new MsgKit.Email(sender, message.Subject ?? "");
            }

            using (email)
            {
                IEnumerable<MapiRecipient> recipients = message.Recipients;
                if (upper.StartsWith("IPM.DISTLIST", StringComparison.Ordinal) && message.Recipients.Count == 0 && message.DistributionList != null)
                {
                    // MsgKit cannot write the member list; the members go in as recipients, which
                    // the reader falls back to.
                    recipients = message.DistributionList.Members.Select(m => new MapiRecipient
                    {
                        EmailAddress = m.EmailAddress,
                        DisplayName = m.DisplayName,
                        RecipientType = MapiRecipientType.MAPI_TO,
                    });
                }
                foreach (MapiRecipient r in recipients)
                {
                    string address = r.EmailAddress ?? "";
                    string name = r.DisplayName ?? address;
                    if (r.RecipientType == MapiRecipientType.MAPI_CC)
                    {
                        email.Recipients.AddCc(address, name);
                    }
                    else if (r.RecipientType == MapiRecipientType.MAPI_BCC)
                    {
                        email.Recipients.AddBcc(address, name);
                    }
                    else
                    {
                        email.Recipients.AddTo(address, name);
                    }
                }
                email.BodyText = message.Body ?? "";
                if (!string.IsNullOrEmpty(message.BodyHtml))
                {
                    email.BodyHtml = message.BodyHtml;
                }
                DateTime? when = Util.Utc(message.DeliveryTime);
                if (when.HasValue)
                {
                    email.SentOn = when.Value;
                    email.ReceivedOn = when.Value;
                }
                string messageId = message.Properties.GetString(0x1035);
                if (!string.IsNullOrEmpty(messageId))
                {
                    email.InternetMessageId = messageId;
                }
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (MapiAttachment a in message.Attachments)
                {
                    string name = Util.SafeFileName(a.LongFileName ?? a.FileName ?? a.DisplayName, "attachment");
                    name = UniqueName(names, name);
                    byte[] data = a.BinaryData ?? new byte[0];
                    // Each attachment is written with only its file name, its data and its inline
                    // flag and content id; Aspose.Email writes an attachment's full set of
                    // properties.
                    email.Attachments.Add(new MemoryStream(data, false), name, -1, a.IsInline && !string.IsNullOrEmpty(a.ContentId), a.IsInline ? (a.ContentId ?? "") : "");
                }

                using (var buffer = new MemoryStream())
                {
                    // Each kind hides Email.Save with its own, which writes the kind's properties.
                    if (email is MsgKit.Contact contactItem)
                    {
                        contactItem.Save(buffer);
                    }
                    else if (email is MsgKit.Appointment appointmentItem)
                    {
                        appointmentItem.Save(buffer);
                    }
                    else if (email is MsgKit.Task taskItem)
                    {
                        taskItem.Save(buffer);
                    }
                    else
                    {
                        email.Save(buffer);
                    }
                    buffer.Position = 0;
                    Patch(buffer, cls, message.IsRead, extra);
                    buffer.Position = 0;
                    buffer.CopyTo(output);
                }
            }
        }

        private static void SetIfText(Dictionary<int, string> extra, int id, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                extra[id] = value;
            }
        }

        private static MsgKit.Address KitAddress(MapiContactElectronicAddress address, string fallbackName)
        {
            if (address == null || string.IsNullOrEmpty(address.EmailAddress))
            {
                return null;
            }
            return new MsgKit.Address(address.EmailAddress, address.DisplayName ?? fallbackName ?? address.EmailAddress, KitAddressType.Smtp);
        }

        private static MsgKit.Enums.TaskStatus TaskStatus(string status, bool complete)
        {
            if (complete)
            {
                return MsgKit.Enums.TaskStatus.Completed;
            }
            string s = (status ?? "").Replace(" ", "").ToUpperInvariant();
            foreach (MsgKit.Enums.TaskStatus value in Enum.GetValues(typeof(MsgKit.Enums.TaskStatus)))
            {
                if (value.ToString().ToUpperInvariant() == s)
                {
                    return value;
                }
            }
            return MsgKit.Enums.TaskStatus.NotStarted;
        }

        private static string UniqueName(HashSet<string> names, string name)
        {
            string candidate = name;
            int n = 2;
            while (!names.Add(candidate))
            {
                candidate = Path.GetFileNameWithoutExtension(name) + " (" + n + ")" + Path.GetExtension(name);
                n++;
            }
            return candidate;
        }

        /// <summary>
        /// Sets in a written .msg what MsgKit fixes itself: the message class, the read bit of
        /// PR_MESSAGE_FLAGS, and the top-level Unicode string properties it left out.
        /// </summary>
        private static void Patch(MemoryStream buffer, string messageClass, bool isRead, Dictionary<int, string> strings)
        {
            using (RootStorage root = RootStorage.Open(buffer, StorageModeFlags.LeaveOpen))
            {
                byte[] props = StreamBytes(root, "__properties_version1.0");
                var entries = new List<byte[]>();
                if (props != null)
                {
                    for (int i = 32; i + 16 <= props.Length; i += 16)
                    {
                        byte[] e = new byte[16];
                        Array.Copy(props, i, e, 0, 16);
                        entries.Add(e);
                    }
                }
                var tags = new HashSet<uint>(entries.Select(e => BitConverter.ToUInt32(e, 0)));

                strings = new Dictionary<int, string>(strings);
                strings[0x001A] = messageClass;
                // Beyond what MsgKit writes itself, only non-empty string properties with ids
                // below 0x8000 reach the file, always as Unicode (type 0x001F); Aspose.Email's
                // save writes the message's whole property set, including named and non-string
                // properties.
                foreach (KeyValuePair<int, string> s in strings)
                {
                    if (string.IsNullOrEmpty(s.Value) || s.Key >= 0x8000)
                    {
                        continue;
                    }
                    uint tag = ((uint)s.Key << 16) | 0x001F;
                    bool exists = tags.Contains(tag) || tags.Contains(((uint)s.Key << 16) | 0x001E);
                    if (exists && s.Key != 0x001A)
                    {
                        continue;
                    }
                    byte[] value = Encoding.Unicode.GetBytes(s.Value);
                    string name = "__substg1.0_" + tag.ToString("X8");
                    CfbStream stream;
                    if (!root.TryOpenStream(name, out stream))
                    {
                        stream = root.CreateStream(name);
                    }
                    using (stream)
                    {
                        stream.SetLength(0);
                        stream.Write(value, 0, value.Length);
                    }
                    byte[] entry = entries.FirstOrDefault(e => BitConverter.ToUInt32(e, 0) == tag);
                    if (entry == null)
                    {
                        entry = new byte[16];
                        Array.Copy(BitConverter.GetBytes(tag), 0, entry, 0, 4);
                        Array.Copy(BitConverter.GetBytes(6), 0, entry, 4, 4);
                        entries.Add(entry);
                        tags.Add(tag);
                    }
                    Array.Copy(BitConverter.GetBytes(value.Length + 2), 0, entry, 8, 4);
                }

                const uint flagsTag = 0x0E070003;
                byte[] flags = entries.FirstOrDefault(e => BitConverter.ToUInt32(e, 0) == flagsTag);
                if (flags == null)
                {
                    flags = new byte[16];
                    Array.Copy(BitConverter.GetBytes(flagsTag), 0, flags, 0, 4);
                    Array.Copy(BitConverter.GetBytes(6), 0, flags, 4, 4);
                    entries.Add(flags);
                }
                int value32 = BitConverter.ToInt32(flags, 8);
                value32 = isRead ? (value32 | MSGFLAG_READ) : (value32 & ~MSGFLAG_READ);
                Array.Copy(BitConverter.GetBytes(value32), 0, flags, 8, 4);

                if (props != null)
                {
                    CfbStream propStream = root.OpenStream("__properties_version1.0");
                    using (propStream)
                    {
                        propStream.SetLength(0);
                        propStream.Write(props, 0, 32);
                        foreach (byte[] e in entries)
                        {
                            propStream.Write(e, 0, 16);
                        }
                    }
                }
                root.Flush(true);
            }
        }

        #endregion
    }
}
