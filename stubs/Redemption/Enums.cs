// Part of a stand-in for Redemption written for this project from its callers (Redemption over
// Outlook: profiles will be folders on disk, see DESIGN.md). It is not the maker's code.

namespace Redemption
{
    public enum rdoSaveAsType
    {
        olMSGUnicode,
        olRFC822,
        olHTMLEmbeddedImages,
        olMHTMLWithAddresses
    }

    public enum rdoAttachmentType
    {
        olEmbeddedItem,
        olOLE
    }

    public enum rdoAddressEntryUserType
    {
        olExchangeUserAddressEntry,
        olExchangeRemoteUserAddressEntry,
        olSmtpAddressEntry
    }
}
