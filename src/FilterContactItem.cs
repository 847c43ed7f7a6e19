/*
 * Shows the contact filter as two text rows filled from ClassForValueStore, writes their check
 * states and texts back on Apply, and switches both criteria off on Reset.
 */
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The contact filter dialog: name and e-mail address texts.
    /// </summary>
    public class FilterContactItem : FilterDialog
    {
        private CheckBox checkName, checkEmail;
        private TextBox textName, textEmail;

        public FilterContactItem() : base("Filter Contacts")
        {
            checkName = AddText("Name", ClassForValueStore.boolviewFilterName, ClassForValueStore.strFilterName, out textName);
            checkEmail = AddText("E-mail", ClassForValueStore.boolviewFilterEmail, ClassForValueStore.strFilterEmail, out textEmail);
        }

        protected override void StoreCriteria()
        {
            ClassForValueStore.boolviewFilterName = checkName.Checked;
            ClassForValueStore.boolviewFilterEmail = checkEmail.Checked;
            ClassForValueStore.strFilterName = textName.Text;
            ClassForValueStore.strFilterEmail = textEmail.Text;
        }

        protected override void ClearCriteria()
        {
            // The texts stay stored, and the dialog shows them again only while the folder's
            // filter status is not "New".
            ClassForValueStore.boolviewFilterName = ClassForValueStore.boolviewFilterEmail = false;
        }
    }
}
