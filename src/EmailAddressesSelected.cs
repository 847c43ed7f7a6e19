namespace BelsaNor
{
    /// <summary>
    /// The e-mail address extraction options for the selected grid rows; OK runs MigrationLevel.
    /// The choices are those of ExtractEmailAddresses without the folder ones: the addresses of
    /// the selected rows go into one file in the chosen folder.
    /// </summary>
    public class EmailAddressesSelected : ExtractEmailAddresses
    {
        public EmailAddressesSelected()
        {
            Name = "EmailAddressesSelected";
            Text = "Extract E-mail Addresses from Selected Items";
            checkBoxOneFilePerFolder.Checked = false;
            checkBoxOneFilePerFolder.Visible = false;
            checkBoxSkipEmptyFolders.Checked = false;
            checkBoxSkipEmptyFolders.Visible = false;
            checkBoxOpenFolder.Visible = false;
            ExtractAttachments.funToCloseGap(this, 3, buttonOK, buttonCancel);
        }
    }
}
