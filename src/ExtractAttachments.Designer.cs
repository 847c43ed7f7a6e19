namespace BelsaNor
{
    partial class ExtractAttachments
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
            this.groupBoxFilter = new System.Windows.Forms.GroupBox();
            this.checkBoxFilter = new System.Windows.Forms.CheckBox();
            this.radioButtonInclude = new System.Windows.Forms.RadioButton();
            this.radioButtonExclude = new System.Windows.Forms.RadioButton();
            this.textBoxExtensions = new System.Windows.Forms.TextBox();
            this.checkBoxWithoutExtension = new System.Windows.Forms.CheckBox();
            this.checkBoxSkipEmptyFolders = new System.Windows.Forms.CheckBox();
            this.checkBoxOpenFolder = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPath
            // 
            this.labelPath.AutoSize = true;
            this.labelPath.Location = new System.Drawing.Point(12, 15);
            this.labelPath.Name = "labelPath";
            this.labelPath.Size = new System.Drawing.Size(140, 13);
            this.labelPath.TabIndex = 0;
            this.labelPath.Text = "Save the attachments in:";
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
            // groupBoxFilter
            // 
            this.groupBoxFilter.Controls.Add(this.checkBoxFilter);
            this.groupBoxFilter.Controls.Add(this.radioButtonInclude);
            this.groupBoxFilter.Controls.Add(this.radioButtonExclude);
            this.groupBoxFilter.Controls.Add(this.textBoxExtensions);
            this.groupBoxFilter.Location = new System.Drawing.Point(12, 65);
            this.groupBoxFilter.Name = "groupBoxFilter";
            this.groupBoxFilter.Size = new System.Drawing.Size(436, 100);
            this.groupBoxFilter.TabIndex = 3;
            this.groupBoxFilter.TabStop = false;
            this.groupBoxFilter.Text = "Attachment types";
            // 
            // checkBoxFilter
            // 
            this.checkBoxFilter.AutoSize = true;
            this.checkBoxFilter.Location = new System.Drawing.Point(12, 20);
            this.checkBoxFilter.Name = "checkBoxFilter";
            this.checkBoxFilter.Size = new System.Drawing.Size(150, 17);
            this.checkBoxFilter.TabIndex = 0;
            this.checkBoxFilter.Text = "Filter by file extension";
            this.checkBoxFilter.UseVisualStyleBackColor = true;
            this.checkBoxFilter.CheckedChanged += new System.EventHandler(this.checkBoxFilter_CheckedChanged);
            // 
            // radioButtonInclude
            // 
            this.radioButtonInclude.AutoSize = true;
            this.radioButtonInclude.Checked = true;
            this.radioButtonInclude.Location = new System.Drawing.Point(30, 43);
            this.radioButtonInclude.Name = "radioButtonInclude";
            this.radioButtonInclude.Size = new System.Drawing.Size(150, 17);
            this.radioButtonInclude.TabIndex = 1;
            this.radioButtonInclude.TabStop = true;
            this.radioButtonInclude.Text = "Only these extensions";
            this.radioButtonInclude.UseVisualStyleBackColor = true;
            // 
            // radioButtonExclude
            // 
            this.radioButtonExclude.AutoSize = true;
            this.radioButtonExclude.Location = new System.Drawing.Point(210, 43);
            this.radioButtonExclude.Name = "radioButtonExclude";
            this.radioButtonExclude.Size = new System.Drawing.Size(160, 17);
            this.radioButtonExclude.TabIndex = 2;
            this.radioButtonExclude.Text = "All but these extensions";
            this.radioButtonExclude.UseVisualStyleBackColor = true;
            // 
            // textBoxExtensions
            // 
            this.textBoxExtensions.Location = new System.Drawing.Point(30, 68);
            this.textBoxExtensions.Name = "textBoxExtensions";
            this.textBoxExtensions.Size = new System.Drawing.Size(390, 20);
            this.textBoxExtensions.TabIndex = 3;
            this.textBoxExtensions.Text = ".pdf; .docx";
            // 
            // checkBoxWithoutExtension
            // 
            this.checkBoxWithoutExtension.AutoSize = true;
            this.checkBoxWithoutExtension.Location = new System.Drawing.Point(12, 175);
            this.checkBoxWithoutExtension.Name = "checkBoxWithoutExtension";
            this.checkBoxWithoutExtension.Size = new System.Drawing.Size(400, 17);
            this.checkBoxWithoutExtension.TabIndex = 4;
            this.checkBoxWithoutExtension.Text = "Save attachments that have no extension (as .png when they are PNG images)";
            this.checkBoxWithoutExtension.UseVisualStyleBackColor = true;
            // 
            // checkBoxSkipEmptyFolders
            // 
            this.checkBoxSkipEmptyFolders.AutoSize = true;
            this.checkBoxSkipEmptyFolders.Location = new System.Drawing.Point(12, 198);
            this.checkBoxSkipEmptyFolders.Name = "checkBoxSkipEmptyFolders";
            this.checkBoxSkipEmptyFolders.Size = new System.Drawing.Size(280, 17);
            this.checkBoxSkipEmptyFolders.TabIndex = 5;
            this.checkBoxSkipEmptyFolders.Text = "Do not create folders for empty mail folders";
            this.checkBoxSkipEmptyFolders.UseVisualStyleBackColor = true;
            // 
            // checkBoxOpenFolder
            // 
            this.checkBoxOpenFolder.AutoSize = true;
            this.checkBoxOpenFolder.Location = new System.Drawing.Point(12, 221);
            this.checkBoxOpenFolder.Name = "checkBoxOpenFolder";
            this.checkBoxOpenFolder.Size = new System.Drawing.Size(280, 17);
            this.checkBoxOpenFolder.TabIndex = 6;
            this.checkBoxOpenFolder.Text = "Open the folder when the extraction is done";
            this.checkBoxOpenFolder.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(292, 252);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(373, 252);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ExtractAttachments
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(460, 287);
            this.Controls.Add(this.labelPath);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.groupBoxFilter);
            this.Controls.Add(this.checkBoxWithoutExtension);
            this.Controls.Add(this.checkBoxSkipEmptyFolders);
            this.Controls.Add(this.checkBoxOpenFolder);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExtractAttachments";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Extract Attachments";
            this.groupBoxFilter.ResumeLayout(false);
            this.groupBoxFilter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelPath;
        protected System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.GroupBox groupBoxFilter;
        protected System.Windows.Forms.CheckBox checkBoxFilter;
        protected System.Windows.Forms.RadioButton radioButtonInclude;
        protected System.Windows.Forms.RadioButton radioButtonExclude;
        protected System.Windows.Forms.TextBox textBoxExtensions;
        protected System.Windows.Forms.CheckBox checkBoxWithoutExtension;
        protected System.Windows.Forms.CheckBox checkBoxSkipEmptyFolders;
        protected System.Windows.Forms.CheckBox checkBoxOpenFolder;
        protected System.Windows.Forms.Button buttonOK;
        protected System.Windows.Forms.Button buttonCancel;
    }
}
