// Part of a stand-in for Redemption written for this project from its callers (Redemption over
// Outlook: profiles are folders on disk, see README.md). It is not the maker's code.

namespace Redemption
{
    public enum rdoSaveAsType
    {
        olMSGUnicode,
        olRFC822,
        olHTMLEmbeddedImages,
        olMHTMLWithAddresses
    }

    // olByValue is an ordinary file attachment (the kind this stand-in's items carry besides
    // attached messages); olOLE is listed because the program compares with it.
    public enum rdoAttachmentType
    {
        olByValue,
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
