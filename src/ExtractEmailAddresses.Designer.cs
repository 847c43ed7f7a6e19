namespace BelsaNor
{
    partial class ExtractEmailAddresses
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelPath = new System.Windows.Forms.Label();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.groupBoxKinds = new System.Windows.Forms.GroupBox();
            this.checkBoxTo = new System.Windows.Forms.CheckBox();
            this.checkBoxCC = new System.Windows.Forms.CheckBox();
            this.checkBoxBCC = new System.Windows.Forms.CheckBox();
            this.checkBoxFrom = new System.Windows.Forms.CheckBox();
            this.checkBoxContact = new System.Windows.Forms.CheckBox();
            this.checkBoxCalendar = new System.Windows.Forms.CheckBox();
            this.checkBoxTask = new System.Windows.Forms.CheckBox();
            this.checkBoxJournal = new System.Windows.Forms.CheckBox();
            this.groupBoxFormat = new System.Windows.Forms.GroupBox();
            this.radioButtonCsv = new System.Windows.Forms.RadioButton();
            this.radioButtonOutlook = new System.Windows.Forms.RadioButton();
            this.checkBoxOneFilePerFolder = new System.Windows.Forms.CheckBox();
            this.checkBoxSkipEmptyFolders = new System.Windows.Forms.CheckBox();
            this.checkBoxOpenFolder = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxKinds.SuspendLayout();
            this.groupBoxFormat.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPath
            // 
            this.labelPath.AutoSize = true;
            this.labelPath.Location = new System.Drawing.Point(12, 15);
            this.labelPath.Name = "labelPath";
            this.labelPath.Size = new System.Drawing.Size(130, 13);
            this.labelPath.TabIndex = 0;
            this.labelPath.Text = "Save the addresses in:";
            // 
            // textBoxPath
            // 
            this.textBoxPath.Location = new System.Drawing.Point(12, 33);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(355, 20);
            this.textBoxPath.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(373, 31);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // groupBoxKinds
            // 
            this.groupBoxKinds.Controls.Add(this.checkBoxTo);
            this.groupBoxKinds.Controls.Add(this.checkBoxCC);
            this.groupBoxKinds.Controls.Add(this.checkBoxBCC);
            this.groupBoxKinds.Controls.Add(this.checkBoxFrom);
            this.groupBoxKinds.Controls.Add(this.checkBoxContact);
            this.groupBoxKinds.Controls.Add(this.checkBoxCalendar);
            this.groupBoxKinds.Controls.Add(this.checkBoxTask);
            this.groupBoxKinds.Controls.Add(this.checkBoxJournal);
            this.groupBoxKinds.Location = new System.Drawing.Point(12, 65);
            this.groupBoxKinds.Name = "groupBoxKinds";
            this.groupBoxKinds.Size = new System.Drawing.Size(436, 72);
            this.groupBoxKinds.TabIndex = 3;
            this.groupBoxKinds.TabStop = false;
            this.groupBoxKinds.Text = "Addresses to extract";
            // 
            // checkBoxTo
            // 
            this.checkBoxTo.AutoSize = true;
            this.checkBoxTo.Checked = true;
            this.checkBoxTo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxTo.Location = new System.Drawing.Point(12, 20);
            this.checkBoxTo.Name = "checkBoxTo";
            this.checkBoxTo.Size = new System.Drawing.Size(90, 17);
            this.checkBoxTo.TabIndex = 0;
            this.checkBoxTo.Text = "To";
            this.checkBoxTo.UseVisualStyleBackColor = true;
            // 
            // checkBoxCC
            // 
            this.checkBoxCC.AutoSize = true;
            this.checkBoxCC.Checked = true;
            this.checkBoxCC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCC.Location = new System.Drawing.Point(112, 20);
            this.checkBoxCC.Name = "checkBoxCC";
            this.checkBoxCC.Size = new System.Drawing.Size(90, 17);
            this.checkBoxCC.TabIndex = 1;
            this.checkBoxCC.Text = "CC";
            this.checkBoxCC.UseVisualStyleBackColor = true;
            // 
            // checkBoxBCC
            // 
            this.checkBoxBCC.AutoSize = true;
            this.checkBoxBCC.Checked = true;
            this.checkBoxBCC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBCC.Location = new System.Drawing.Point(212, 20);
            this.checkBoxBCC.Name = "checkBoxBCC";
            this.checkBoxBCC.Size = new System.Drawing.Size(90, 17);
            this.checkBoxBCC.TabIndex = 2;
            this.checkBoxBCC.Text = "BCC";
            this.checkBoxBCC.UseVisualStyleBackColor = true;
            // 
            // checkBoxFrom
            // 
            this.checkBoxFrom.AutoSize = true;
            this.checkBoxFrom.Checked = true;
            this.checkBoxFrom.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFrom.Location = new System.Drawing.Point(312, 20);
            this.checkBoxFrom.Name = "checkBoxFrom";
            this.checkBoxFrom.Size = new System.Drawing.Size(90, 17);
            this.checkBoxFrom.TabIndex = 3;
            this.checkBoxFrom.Text = "From";
            this.checkBoxFrom.UseVisualStyleBackColor = true;
            // 
            // checkBoxContact
            // 
            this.checkBoxContact.AutoSize = true;
            this.checkBoxContact.Checked = true;
            this.checkBoxContact.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxContact.Location = new System.Drawing.Point(12, 45);
            this.checkBoxContact.Name = "checkBoxContact";
            this.checkBoxContact.Size = new System.Drawing.Size(90, 17);
            this.checkBoxContact.TabIndex = 4;
            this.checkBoxContact.Text = "Contacts";
            this.checkBoxContact.UseVisualStyleBackColor = true;
            // 
            // checkBoxCalendar
            // 
            this.checkBoxCalendar.AutoSize = true;
            this.checkBoxCalendar.Checked = true;
            this.checkBoxCalendar.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCalendar.Location = new System.Drawing.Point(112, 45);
            this.checkBoxCalendar.Name = "checkBoxCalendar";
            this.checkBoxCalendar.Size = new System.Drawing.Size(90, 17);
            this.checkBoxCalendar.TabIndex = 5;
            this.checkBoxCalendar.Text = "Calendar";
            this.checkBoxCalendar.UseVisualStyleBackColor = true;
            // 
            // checkBoxTask
            // 
            this.checkBoxTask.AutoSize = true;
            this.checkBoxTask.Checked = true;
            this.checkBoxTask.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxTask.Location = new System.Drawing.Point(212, 45);
            this.checkBoxTask.Name = "checkBoxTask";
            this.checkBoxTask.Size = new System.Drawing.Size(90, 17);
            this.checkBoxTask.TabIndex = 6;
            this.checkBoxTask.Text = "Tasks";
            this.checkBoxTask.UseVisualStyleBackColor = true;
            // 
            // checkBoxJournal
            // 
            this.checkBoxJournal.AutoSize = true;
            this.checkBoxJournal.Checked = true;
            this.checkBoxJournal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxJournal.Location = new System.Drawing.Point(312, 45);
            this.checkBoxJournal.Name = "checkBoxJournal";
            this.checkBoxJournal.Size = new System.Drawing.Size(90, 17);
            this.checkBoxJournal.TabIndex = 7;
            this.checkBoxJournal.Text = "Journal";
            this.checkBoxJournal.UseVisualStyleBackColor = true;
            // 
            // groupBoxFormat
            // 
            this.groupBoxFormat.Controls.Add(this.radioButtonCsv);
            this.groupBoxFormat.Controls.Add(this.radioButtonOutlook);
            this.groupBoxFormat.Location = new System.Drawing.Point(12, 145);
            this.groupBoxFormat.Name = "groupBoxFormat";
            this.groupBoxFormat.Size = new System.Drawing.Size(436, 48);
            this.groupBoxFormat.TabIndex = 4;
            this.groupBoxFormat.TabStop = false;
            this.groupBoxFormat.Text = "File format";
            // 
            // radioButtonCsv
            // 
            this.radioButtonCsv.AutoSize = true;
            this.radioButtonCsv.Checked = true;
            this.radioButtonCsv.Location = new System.Drawing.Point(12, 20);
            this.radioButtonCsv.Name = "radioButtonCsv";
            this.radioButtonCsv.Size = new System.Drawing.Size(170, 17);
            this.radioButtonCsv.TabIndex = 0;
            this.radioButtonCsv.TabStop = true;
            this.radioButtonCsv.Text = "CSV (type and address)";
            this.radioButtonCsv.UseVisualStyleBackColor = true;
            // 
            // radioButtonOutlook
            // 
            this.radioButtonOutlook.AutoSize = true;
            this.radioButtonOutlook.Location = new System.Drawing.Point(212, 20);
            this.radioButtonOutlook.Name = "radioButtonOutlook";
            this.radioButtonOutlook.Size = new System.Drawing.Size(200, 17);
            this.radioButtonOutlook.TabIndex = 1;
            this.radioButtonOutlook.Text = "Outlook contacts CSV (to import)";
            this.radioButtonOutlook.UseVisualStyleBackColor = true;
            // 
            // checkBoxOneFilePerFolder
            // 
            this.checkBoxOneFilePerFolder.AutoSize = true;
            this.checkBoxOneFilePerFolder.Location = new System.Drawing.Point(12, 203);
            this.checkBoxOneFilePerFolder.Name = "checkBoxOneFilePerFolder";
            this.checkBoxOneFilePerFolder.Size = new System.Drawing.Size(300, 17);
            this.checkBoxOneFilePerFolder.TabIndex = 5;
            this.checkBoxOneFilePerFolder.Text = "One file per mail folder, in a copy of the folder tree";
            this.checkBoxOneFilePerFolder.UseVisualStyleBackColor = true;
            this.checkBoxOneFilePerFolder.CheckedChanged += new System.EventHandler(this.checkBoxOneFilePerFolder_CheckedChanged);
            // 
            // checkBoxSkipEmptyFolders
            // 
            this.checkBoxSkipEmptyFolders.AutoSize = true;
            this.checkBoxSkipEmptyFolders.Location = new System.Drawing.Point(12, 226);
            this.checkBoxSkipEmptyFolders.Name = "checkBoxSkipEmptyFolders";
            this.checkBoxSkipEmptyFolders.Size = new System.Drawing.Size(300, 17);
            this.checkBoxSkipEmptyFolders.TabIndex = 6;
            this.checkBoxSkipEmptyFolders.Text = "Do not create folders for empty mail folders";
            this.checkBoxSkipEmptyFolders.UseVisualStyleBackColor = true;
            // 
            // checkBoxOpenFolder
            // 
            this.checkBoxOpenFolder.AutoSize = true;
            this.checkBoxOpenFolder.Location = new System.Drawing.Point(12, 249);
            this.checkBoxOpenFolder.Name = "checkBoxOpenFolder";
            this.checkBoxOpenFolder.Size = new System.Drawing.Size(300, 17);
            this.checkBoxOpenFolder.TabIndex = 7;
            this.checkBoxOpenFolder.Text = "Open the folder when the extraction is done";
            this.checkBoxOpenFolder.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(292, 280);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(373, 280);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ExtractEmailAddresses
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(460, 315);
            this.Controls.Add(this.labelPath);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.groupBoxKinds);
            this.Controls.Add(this.groupBoxFormat);
            this.Controls.Add(this.checkBoxOneFilePerFolder);
            this.Controls.Add(this.checkBoxSkipEmptyFolders);
            this.Controls.Add(this.checkBoxOpenFolder);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExtractEmailAddresses";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Extract E-mail Addresses";
            this.groupBoxKinds.ResumeLayout(false);
            this.groupBoxKinds.PerformLayout();
            this.groupBoxFormat.ResumeLayout(false);
            this.groupBoxFormat.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
            
        }

        #endregion

        private System.Windows.Forms.Label labelPath;
        protected System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.GroupBox groupBoxKinds;
        protected System.Windows.Forms.CheckBox checkBoxTo;
        protected System.Windows.Forms.CheckBox checkBoxCC;
        protected System.Windows.Forms.CheckBox checkBoxBCC;
        protected System.Windows.Forms.CheckBox checkBoxFrom;
        protected System.Windows.Forms.CheckBox checkBoxContact;
        protected System.Windows.Forms.CheckBox checkBoxCalendar;
        protected System.Windows.Forms.CheckBox checkBoxTask;
        protected System.Windows.Forms.CheckBox checkBoxJournal;
        private System.Windows.Forms.GroupBox groupBoxFormat;
        protected System.Windows.Forms.RadioButton radioButtonCsv;
        protected System.Windows.Forms.RadioButton radioButtonOutlook;
        protected System.Windows.Forms.CheckBox checkBoxOneFilePerFolder;
        protected System.Windows.Forms.CheckBox checkBoxSkipEmptyFolders;
        protected System.Windows.Forms.CheckBox checkBoxOpenFolder;
        protected System.Windows.Forms.Button buttonOK;
        protected System.Windows.Forms.Button buttonCancel;
    }
}
