using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// What the four filter dialogs share: a column of criteria, each switched on by its check
    /// box, and Apply (stores the criteria, sets MainFormCustom.m_BoolFilter), Reset (clears
    /// them, sets MainFormCustom.m_ResetFilter) and Cancel (neither).
    /// </summary>
    public abstract class FilterDialog : Form
    {
        private readonly FlowLayoutPanel panelCriteria = new FlowLayoutPanel();
        private readonly FlowLayoutPanel panelButtons = new FlowLayoutPanel();
        protected readonly Button buttonApply = new Button();
        protected readonly Button buttonReset = new Button();
        protected readonly Button buttonCancel = new Button();
        // The stored values are shown unless the folder's filter is new.
        protected readonly bool m_bStored = !ClassForValueStore.M_FilterStatus.Equals("New");

        protected FilterDialog(string strTitle)
        {
            panelCriteria.FlowDirection = FlowDirection.TopDown;
            panelCriteria.WrapContents = false;
            panelCriteria.AutoSize = true;
            panelCriteria.Location = new Point(8, 8);
            buttonApply.Text = "Apply";
            buttonReset.Text = "Reset";
            buttonCancel.Text = "Cancel";
            buttonApply.Click += (s, e) => { StoreCriteria(); ClassForValueStore.M_FilterStatus = "Filtered"; MainFormCustom.m_BoolFilter = true; Close(); };
            buttonReset.Click += (s, e) => { ClearCriteria(); MainFormCustom.m_ResetFilter = true; Close(); };
            buttonCancel.Click += (s, e) => Close();
            panelButtons.AutoSize = true;
            panelButtons.Controls.AddRange(new Control[] { buttonApply, buttonReset, buttonCancel });
            Controls.Add(panelCriteria);
            Controls.Add(panelButtons);
            AcceptButton = buttonApply;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = strTitle;
        }

        // The buttons go below the criteria, whose number the dialog decides.
        protected override void OnLoad(EventArgs e)
        {
            panelButtons.Location = new Point(8, panelCriteria.Bottom + 8);
            ClientSize = new Size(Math.Max(panelCriteria.Right, panelButtons.Right) + 8, panelButtons.Bottom + 8);
            base.OnLoad(e);
        }

        protected abstract void StoreCriteria();

        protected abstract void ClearCriteria();

        private CheckBox AddRow(string strName, bool bOn, params Control[] values)
        {
            CheckBox check = new CheckBox { Name = "checkBox" + strName, Text = strName, Checked = bOn, Width = 110 };
            FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            row.Controls.Add(check);
            row.Controls.AddRange(values);
            panelCriteria.Controls.Add(row);
            return check;
        }

        // A text criterion: the check box and the text to find.
        protected CheckBox AddText(string strName, bool bOn, string strValue, out TextBox text)
        {
            text = new TextBox { Name = "textBox" + strName, Width = 240, Text = m_bStored ? strValue : "" };
            return AddRow(strName, bOn, text);
        }

        // A choice between two answers: the check box and the first answer's radio button.
        protected CheckBox AddChoice(string strName, bool bOn, string strFirst, string strSecond, bool bFirst, out RadioButton first)
        {
            first = new RadioButton { Name = "radio" + strFirst.Replace(" ", ""), Text = strFirst, Checked = bFirst, AutoSize = true };
            RadioButton second = new RadioButton { Name = "radio" + strSecond.Replace(" ", ""), Text = strSecond, Checked = !bFirst, AutoSize = true };
            return AddRow(strName, bOn, first, second);
        }

        // A date range: the check box, then a from and a to date, each with its own check box.
        protected CheckBox AddDates(string strName, bool bOn, bool bFrom, DateTime from, bool bTo, DateTime to,
            out CheckBox checkFrom, out DateTimePicker pickFrom, out CheckBox checkTo, out DateTimePicker pickTo)
        {
            checkFrom = new CheckBox { Name = "checkBox" + strName + "From", Text = "from", Checked = bFrom, AutoSize = true };
            pickFrom = new DateTimePicker { Name = "date" + strName + "From", Format = DateTimePickerFormat.Short, Width = 100, Value = m_bStored ? from : DateTime.Today };
            checkTo = new CheckBox { Name = "checkBox" + strName + "To", Text = "to", Checked = bTo, AutoSize = true };
            pickTo = new DateTimePicker { Name = "date" + strName + "To", Format = DateTimePickerFormat.Short, Width = 100, Value = m_bStored ? to : DateTime.Today };
            return AddRow(strName, bOn, checkFrom, pickFrom, checkTo, pickTo);
        }
    }
}
