// Part of a stand-in for the Aspose.Email library, written for this project from its callers
// (not the maker's code). Load/save option bags and the enums they carry.
using System;

namespace Aspose.Email
{
    public abstract class LoadOptions { }

    public class EmlLoadOptions : LoadOptions
    {
        public bool PreserveTnefAttachments { get; set; }
        public bool PreserveEmbeddedMessageFormat { get; set; }
    }

    public class EmlxLoadOptions : LoadOptions
    {
        public bool PreserveEmbeddedMessageFormat { get; set; }
    }

    public class MsgLoadOptions : LoadOptions
    {
        public bool PreserveTnefAttachments { get; set; }
    }

    public abstract class SaveOptions
    {
        public static EmlSaveOptions DefaultEml => new EmlSaveOptions(MailMessageSaveType.EmlFormat);
        public static MhtSaveOptions DefaultMhtml => new MhtSaveOptions { MailMessageSaveType = MailMessageSaveType.MHtmlFormat, MhtFormatOptions = MhtFormatOptions.WriteHeader };
        public static MsgSaveOptions DefaultMsgUnicode => new MsgSaveOptions();
    }

    public class MsgSaveOptions : SaveOptions { }

    public class EmlSaveOptions : SaveOptions
    {
        /// <summary>
        /// The save type passed in is dropped in this stub, while Aspose.Email's constructor keeps
        /// it as the format the options save to; nothing here records which format was asked for.
        /// </summary>
        public EmlSaveOptions(MailMessageSaveType saveType) { }
        public bool PreserveEmbeddedMessageFormat { get; set; }
        public bool PreserveSignedContent { get; set; }
        public FileCompatibilityMode FileCompatibilityMode { get; set; }
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public MailMessageSaveType MailMessageSaveType { get; set; }
        public HtmlFormatOptions HtmlFormatOptions { get; set; }
        public ResourceRenderingMode ResourceRenderingMode { get; set; }
    }

    public class MhtSaveOptions : SaveOptions
    {
        public MailMessageSaveType MailMessageSaveType { get; set; }
        public MhtFormatOptions MhtFormatOptions { get; set; }
    }

    public sealed class MailMessageSaveType
    {
        private MailMessageSaveType() { }
        public static MailMessageSaveType EmlFormat { get; } = new MailMessageSaveType();
        public static MailMessageSaveType HtmlFormat { get; } = new MailMessageSaveType();
        public static MailMessageSaveType MHtmlFormat { get; } = new MailMessageSaveType();
    }

    [Flags]
    public enum MhtFormatOptions
    {
        None = 0,
        WriteHeader = 1,
        HideExtraPrintHeader = 2,
        RenderCalendarEvent = 4,
        RenderTaskFields = 8,
        RenderVCardInfo = 16,
    }

    [Flags]
    public enum HtmlFormatOptions
    {
        None = 0,
        WriteHeader = 1,
        DisplayAsOutlook = 2,
        RenderCalendarEvent = 4,
        RenderVCardInfo = 8,
        WriteCompleteBccEmailAddress = 16,
    }

    // 0 is left unnamed so that an unset property does not read as "preserve".
    public enum FileCompatibilityMode { PreserveTnefAttachments = 1 }

    public enum ResourceRenderingMode { EmbedIntoHtml, SaveToFile }
}
