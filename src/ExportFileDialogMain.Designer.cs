namespace BelsaNor
{
    public partial class ExportFileDialogMain
    {
        private System.ComponentModel.IContainer components = null;
        internal System.Windows.Forms.Label labelFormat;
        internal System.Windows.Forms.ComboBox comboBoxFormat;
        internal System.Windows.Forms.Label labelDestination;
        internal System.Windows.Forms.TextBox textBoxDestination;
        internal System.Windows.Forms.Button buttonBrowse;
        internal System.Windows.Forms.Label labelNaming;
        internal System.Windows.Forms.ComboBox comboBoxNaming;
        internal System.Windows.Forms.CheckBox checkBoxSaveAttachment;
        internal System.Windows.Forms.CheckBox checkBoxSplitPST;
        internal System.Windows.Forms.NumericUpDown numericUpDownSplitSize;
        internal System.Windows.Forms.Label labelSplitUnit;
        internal System.Windows.Forms.CheckBox checkBoxDateFrom;
        internal System.Windows.Forms.DateTimePicker dateTimePickerFrom;
        internal System.Windows.Forms.CheckBox checkBoxDateTo;
        internal System.Windows.Forms.DateTimePicker dateTimePickerTo;
        internal System.Windows.Forms.CheckBox checkBoxSkipEmptyFolders;
        internal System.Windows.Forms.CheckBox checkBoxOpenFolder;
        internal System.Windows.Forms.Button buttonOK;
        internal System.Windows.Forms.Button buttonCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelFormat = new System.Windows.Forms.Label();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.labelDestination = new System.Windows.Forms.Label();
            this.textBoxDestination = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.labelNaming = new System.Windows.Forms.Label();
            this.comboBoxNaming = new System.Windows.Forms.ComboBox();
            this.checkBoxSaveAttachment = new System.Windows.Forms.CheckBox();
            this.checkBoxSplitPST = new System.Windows.Forms.CheckBox();
            this.numericUpDownSplitSize = new System.Windows.Forms.NumericUpDown();
            this.labelSplitUnit = new System.Windows.Forms.Label();
            this.checkBoxDateFrom = new System.Windows.Forms.CheckBox();
            this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
            this.checkBoxDateTo = new System.Windows.Forms.CheckBox();
            this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
            this.checkBoxSkipEmptyFolders = new System.Windows.Forms.CheckBox();
            this.checkBoxOpenFolder = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSplitSize)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFormat
            // 
            this.labelFormat.Location = new System.Drawing.Point(12, 15);
            this.labelFormat.Name = "labelFormat";
            this.labelFormat.Size = new System.Drawing.Size(110, 20);
            this.labelFormat.Text = "Export to:";
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFormat.Location = new System.Drawing.Point(128, 12);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(120, 21);
            this.comboBoxFormat.TabIndex = 0;
            this.comboBoxFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxFormat_SelectedIndexChanged);
            // 
            // labelDestination
            // 
            this.labelDestination.Location = new System.Drawing.Point(12, 47);
            this.labelDestination.Name = "labelDestination";
            this.labelDestination.Size = new System.Drawing.Size(110, 20);
            this.labelDestination.Text = "Destination folder:";
            // 
            // textBoxDestination
            // 
            this.textBoxDestination.Location = new System.Drawing.Point(128, 44);
            this.textBoxDestination.Name = "textBoxDestination";
            this.textBoxDestination.Size = new System.Drawing.Size(250, 20);
            this.textBoxDestination.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(384, 42);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelNaming
            // 
            this.labelNaming.Location = new System.Drawing.Point(12, 79);
            this.labelNaming.Name = "labelNaming";
            this.labelNaming.Size = new System.Drawing.Size(110, 20);
            this.labelNaming.Text = "File names:";
            // 
            // comboBoxNaming
            // 
            this.comboBoxNaming.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNaming.Location = new System.Drawing.Point(128, 76);
            this.comboBoxNaming.Name = "comboBoxNaming";
            this.comboBoxNaming.Size = new System.Drawing.Size(250, 21);
            this.comboBoxNaming.TabIndex = 3;
            // 
            // checkBoxSaveAttachment
            // 
            this.checkBoxSaveAttachment.Location = new System.Drawing.Point(15, 108);
            this.checkBoxSaveAttachment.Name = "checkBoxSaveAttachment";
            this.checkBoxSaveAttachment.Size = new System.Drawing.Size(400, 20);
            this.checkBoxSaveAttachment.TabIndex = 4;
            this.checkBoxSaveAttachment.Text = "Also save the attachments as separate files";
            this.checkBoxSaveAttachment.UseVisualStyleBackColor = true;
            // 
            // checkBoxSplitPST
            // 
            this.checkBoxSplitPST.Location = new System.Drawing.Point(15, 136);
            this.checkBoxSplitPST.Name = "checkBoxSplitPST";
            this.checkBoxSplitPST.Size = new System.Drawing.Size(150, 20);
            this.checkBoxSplitPST.TabIndex = 5;
            this.checkBoxSplitPST.Text = "Split the PST at";
            this.checkBoxSplitPST.UseVisualStyleBackColor = true;
            this.checkBoxSplitPST.CheckedChanged += new System.EventHandler(this.checkBoxOption_CheckedChanged);
            // 
            // numericUpDownSplitSize
            // 
            this.numericUpDownSplitSize.Location = new System.Drawing.Point(171, 136);
            this.numericUpDownSplitSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownSplitSize.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.numericUpDownSplitSize.Name = "numericUpDownSplitSize";
            this.numericUpDownSplitSize.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownSplitSize.TabIndex = 6;
            this.numericUpDownSplitSize.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // labelSplitUnit
            // 
            this.labelSplitUnit.Location = new System.Drawing.Point(237, 138);
            this.labelSplitUnit.Name = "labelSplitUnit";
            this.labelSplitUnit.Size = new System.Drawing.Size(40, 20);
            this.labelSplitUnit.Text = "GB";
            // 
            // checkBoxDateFrom
            // 
            this.checkBoxDateFrom.Location = new System.Drawing.Point(15, 168);
            this.checkBoxDateFrom.Name = "checkBoxDateFrom";
            this.checkBoxDateFrom.Size = new System.Drawing.Size(107, 20);
            this.checkBoxDateFrom.TabIndex = 7;
            this.checkBoxDateFrom.Text = "Items from";
            this.checkBoxDateFrom.UseVisualStyleBackColor = true;
            this.checkBoxDateFrom.CheckedChanged += new System.EventHandler(this.checkBoxOption_CheckedChanged);
            // 
            // dateTimePickerFrom
            // 
            this.dateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerFrom.Location = new System.Drawing.Point(128, 166);
            this.dateTimePickerFrom.Name = "dateTimePickerFrom";
            this.dateTimePickerFrom.Size = new System.Drawing.Size(120, 20);
            this.dateTimePickerFrom.TabIndex = 8;
            // 
            // checkBoxDateTo
            // 
            this.checkBoxDateTo.Location = new System.Drawing.Point(15, 196);
            this.checkBoxDateTo.Name = "checkBoxDateTo";
            this.checkBoxDateTo.Size = new System.Drawing.Size(107, 20);
            this.checkBoxDateTo.TabIndex = 9;
            this.checkBoxDateTo.Text = "Items up to";
            this.checkBoxDateTo.UseVisualStyleBackColor = true;
            this.checkBoxDateTo.CheckedChanged += new System.EventHandler(this.checkBoxOption_CheckedChanged);
            // 
            // dateTimePickerTo
            // 
            this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerTo.Location = new System.Drawing.Point(128, 194);
            this.dateTimePickerTo.Name = "dateTimePickerTo";
            this.dateTimePickerTo.Size = new System.Drawing.Size(120, 20);
            this.dateTimePickerTo.TabIndex = 10;
            // 
            // checkBoxSkipEmptyFolders
            // 
            this.checkBoxSkipEmptyFolders.Location = new System.Drawing.Point(15, 228);
            this.checkBoxSkipEmptyFolders.Name = "checkBoxSkipEmptyFolders";
            this.checkBoxSkipEmptyFolders.Size = new System.Drawing.Size(400, 20);
            this.checkBoxSkipEmptyFolders.TabIndex = 11;
            this.checkBoxSkipEmptyFolders.Text = "Skip empty folders";
            this.checkBoxSkipEmptyFolders.UseVisualStyleBackColor = true;
            // 
            // checkBoxOpenFolder
            // 
            this.checkBoxOpenFolder.Location = new System.Drawing.Point(15, 254);
            this.checkBoxOpenFolder.Name = "checkBoxOpenFolder";
            this.checkBoxOpenFolder.Size = new System.Drawing.Size(400, 20);
            this.checkBoxOpenFolder.TabIndex = 12;
            this.checkBoxOpenFolder.Text = "Open the destination folder when done";
            this.checkBoxOpenFolder.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(303, 290);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 13;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(384, 290);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 14;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ExportFileDialogMain
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(471, 325);
            this.Controls.Add(this.labelFormat);
            this.Controls.Add(this.comboBoxFormat);
            this.Controls.Add(this.labelDestination);
            this.Controls.Add(this.textBoxDestination);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.labelNaming);
            this.Controls.Add(this.comboBoxNaming);
            this.Controls.Add(this.checkBoxSaveAttachment);
            this.Controls.Add(this.checkBoxSplitPST);
            this.Controls.Add(this.numericUpDownSplitSize);
            this.Controls.Add(this.labelSplitUnit);
            this.Controls.Add(this.checkBoxDateFrom);
            this.Controls.Add(this.dateTimePickerFrom);
            this.Controls.Add(this.checkBoxDateTo);
            this.Controls.Add(this.dateTimePickerTo);
            this.Controls.Add(this.checkBoxSkipEmptyFolders);
            this.Controls.Add(this.checkBoxOpenFolder);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportFileDialogMain";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSplitSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
