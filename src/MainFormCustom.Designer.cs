namespace BelsaNor
{
    partial class MainFormCustom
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
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.addSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExport = new System.Windows.Forms.ToolStripMenuItem();
            this.tasksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAttachment = new System.Windows.Forms.ToolStripMenuItem();
            this.panelTreeview = new System.Windows.Forms.Panel();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.imageListState = new System.Windows.Forms.ImageList(this.components);
            this.imageListButtons = new System.Windows.Forms.ImageList(this.components);
            this.panelTreeButtons = new System.Windows.Forms.Panel();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonRemoveAll = new System.Windows.Forms.Button();
            this.cmsRemove = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelMainBack = new System.Windows.Forms.Panel();
            this.labelStart = new System.Windows.Forms.Label();
            this.panelMainLower = new System.Windows.Forms.Panel();
            this.splitContainerView = new System.Windows.Forms.SplitContainer();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.cmsGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.extractAttachmentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extractEmailAddressesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wB = new System.Windows.Forms.WebBrowser();
            this.panelViewBar = new System.Windows.Forms.Panel();
            this.labelViewedFolder = new System.Windows.Forms.Label();
            this.labelCountShow = new System.Windows.Forms.Label();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonForward = new System.Windows.Forms.Button();
            this.buttonSettingView = new System.Windows.Forms.Button();
            this.panelTasks = new System.Windows.Forms.Panel();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonAttachment = new System.Windows.Forms.Button();
            this.buttonEmail = new System.Windows.Forms.Button();
            this.label1A = new System.Windows.Forms.Label();
            this.label2A = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.menuStrip1.SuspendLayout();
            this.panelTreeview.SuspendLayout();
            this.panelTreeButtons.SuspendLayout();
            this.panelMainBack.SuspendLayout();
            this.panelMainLower.SuspendLayout();
            this.splitContainerView.Panel1.SuspendLayout();
            this.splitContainerView.Panel2.SuspendLayout();
            this.splitContainerView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.cmsGrid.SuspendLayout();
            this.panelViewBar.SuspendLayout();
            this.panelTasks.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addSourceToolStripMenuItem,
            this.toolStripMenuItemExport,
            this.tasksToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1084, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // addSourceToolStripMenuItem: one item a source kind; its Tag is the node Type it adds.
            // 
            this.addSourceToolStripMenuItem.Name = "addSourceToolStripMenuItem";
            this.addSourceToolStripMenuItem.Text = "Add Source";
            foreach (string[] source in new[] {
                new[] { "EML Folder", "EML Folder" }, new[] { "EMLX Folder", "EMLX Folder" }, new[] { "MSG Folder", "MSG Folder" },
                new[] { "MBOX File", "MBOX File" }, new[] { "MBOX Folder", "MBOX Folder" },
                new[] { "EML Files", "EML File" }, new[] { "EMLX Files", "EMLX File" }, new[] { "MSG Files", "MSG File" },
                new[] { "PST/OST File", "OST/PST" }, new[] { "OLM File", "OLM" }, new[] { "Outlook Profile", "Outlook" } })
            {
                System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem(source[0]);
                item.Tag = source[1];
                item.Click += new System.EventHandler(this.addSourceToolStripMenuItem_Click);
                this.addSourceToolStripMenuItem.DropDownItems.Add(item);
            }
            // 
            // toolStripMenuItemExport
            // 
            this.toolStripMenuItemExport.Enabled = false;
            this.toolStripMenuItemExport.Name = "toolStripMenuItemExport";
            this.toolStripMenuItemExport.Text = "Export";
            this.toolStripMenuItemExport.Click += new System.EventHandler(this.toolStripMenuItemExport_Click);
            // 
            // tasksToolStripMenuItem
            // 
            this.tasksToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemAttachment});
            this.tasksToolStripMenuItem.Enabled = false;
            this.tasksToolStripMenuItem.Name = "tasksToolStripMenuItem";
            this.tasksToolStripMenuItem.Text = "Tasks";
            this.tasksToolStripMenuItem.Click += new System.EventHandler(this.tasksToolStripMenuItem_Click);
            // 
            // toolStripMenuItemAttachment
            // 
            this.toolStripMenuItemAttachment.Name = "toolStripMenuItemAttachment";
            this.toolStripMenuItemAttachment.Text = "Extract Attachments";
            this.toolStripMenuItemAttachment.Click += new System.EventHandler(this.toolStripMenuItemAttachment_Click);
            // 
            // panelTreeview
            // 
            this.panelTreeview.Controls.Add(this.treeView1);
            this.panelTreeview.Controls.Add(this.panelTreeButtons);
            this.panelTreeview.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelTreeview.Name = "panelTreeview";
            this.panelTreeview.Size = new System.Drawing.Size(280, 637);
            this.panelTreeview.TabIndex = 1;
            this.panelTreeview.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTreeview_Paint);
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageList = this.imageList2;
            this.treeView1.Name = "treeView1";
            this.treeView1.ShowNodeToolTips = false;
            this.treeView1.StateImageList = this.imageListState;
            this.treeView1.TabIndex = 0;
            this.treeView1.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.treeView1_NodeMouseHover);
            this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
            this.treeView1.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
            // 
            // imageList2, imageListState, imageListButtons: blank tree icons, and drawn check
            // boxes for the node states (0 unchecked, 1 checked, 2 partly) and the select/remove
            // buttons (0 none, 1 some, 2 all).
            // 
            this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
            for (int i = 0; i < 8; i++)
                this.imageList2.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.imageListState.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListState.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListState.Images.AddRange(new System.Drawing.Image[] { CheckBoxImage(0), CheckBoxImage(1), CheckBoxImage(2) });
            this.imageListButtons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListButtons.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListButtons.Images.AddRange(new System.Drawing.Image[] { CheckBoxImage(0), CheckBoxImage(2), CheckBoxImage(1) });
            // 
            // panelTreeButtons
            // 
            this.panelTreeButtons.Controls.Add(this.buttonSelectAll);
            this.panelTreeButtons.Controls.Add(this.buttonRemoveAll);
            this.panelTreeButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelTreeButtons.Name = "panelTreeButtons";
            this.panelTreeButtons.Size = new System.Drawing.Size(280, 36);
            this.panelTreeButtons.TabIndex = 1;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonSelectAll.ImageIndex = 0;
            this.buttonSelectAll.ImageList = this.imageListButtons;
            this.buttonSelectAll.Location = new System.Drawing.Point(6, 6);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(110, 25);
            this.buttonSelectAll.TabIndex = 0;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonRemoveAll
            // 
            this.buttonRemoveAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonRemoveAll.ImageIndex = 0;
            this.buttonRemoveAll.ImageList = this.imageListButtons;
            this.buttonRemoveAll.Location = new System.Drawing.Point(122, 6);
            this.buttonRemoveAll.Name = "buttonRemoveAll";
            this.buttonRemoveAll.Size = new System.Drawing.Size(150, 25);
            this.buttonRemoveAll.TabIndex = 1;
            this.buttonRemoveAll.Text = "Select to Remove";
            this.buttonRemoveAll.Click += new System.EventHandler(this.buttonRemoveAll_Click);
            // 
            // cmsRemove
            // 
            this.cmsRemove.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeToolStripMenuItem});
            this.cmsRemove.Name = "cmsRemove";
            this.cmsRemove.Opening += new System.ComponentModel.CancelEventHandler(this.cmsRemove_Opening);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // panelMainBack
            // 
            this.panelMainBack.Controls.Add(this.labelStart);
            this.panelMainBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMainBack.Name = "panelMainBack";
            this.panelMainBack.TabIndex = 2;
            // 
            // labelStart
            // 
            this.labelStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelStart.Name = "labelStart";
            this.labelStart.Text = "Add a mail source to begin.";
            this.labelStart.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelMainLower
            // 
            this.panelMainLower.Controls.Add(this.splitContainerView);
            this.panelMainLower.Controls.Add(this.panelViewBar);
            this.panelMainLower.Controls.Add(this.panelTasks);
            this.panelMainLower.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMainLower.Name = "panelMainLower";
            this.panelMainLower.TabIndex = 3;
            this.panelMainLower.Visible = false;
            // 
            // splitContainerView
            // 
            this.splitContainerView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerView.Name = "splitContainerView";
            this.splitContainerView.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerView.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainerView.Panel2.Controls.Add(this.wB);
            this.splitContainerView.Size = new System.Drawing.Size(804, 541);
            this.splitContainerView.SplitterDistance = 260;
            this.splitContainerView.TabIndex = 0;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ContextMenuStrip = this.cmsGrid;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.MultiSelect = true;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // cmsGrid
            // 
            this.cmsGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.extractAttachmentsToolStripMenuItem,
            this.extractEmailAddressesToolStripMenuItem});
            this.cmsGrid.Name = "cmsGrid";
            // 
            // extractAttachmentsToolStripMenuItem
            // 
            this.extractAttachmentsToolStripMenuItem.Name = "extractAttachmentsToolStripMenuItem";
            this.extractAttachmentsToolStripMenuItem.Text = "Extract Attachments";
            this.extractAttachmentsToolStripMenuItem.Click += new System.EventHandler(this.extractAttachmentsToolStripMenuItem_Click);
            // 
            // extractEmailAddressesToolStripMenuItem
            // 
            this.extractEmailAddressesToolStripMenuItem.Name = "extractEmailAddressesToolStripMenuItem";
            this.extractEmailAddressesToolStripMenuItem.Text = "Extract E-mail Addresses";
            this.extractEmailAddressesToolStripMenuItem.Click += new System.EventHandler(this.extractEmailAddressesToolStripMenuItem_Click);
            // 
            // wB
            // 
            this.wB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wB.Name = "wB";
            this.wB.TabIndex = 0;
            // 
            // panelViewBar
            // 
            this.panelViewBar.Controls.Add(this.labelViewedFolder);
            this.panelViewBar.Controls.Add(this.labelCountShow);
            this.panelViewBar.Controls.Add(this.buttonBack);
            this.panelViewBar.Controls.Add(this.buttonForward);
            this.panelViewBar.Controls.Add(this.buttonSettingView);
            this.panelViewBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelViewBar.Name = "panelViewBar";
            this.panelViewBar.Size = new System.Drawing.Size(804, 32);
            this.panelViewBar.TabIndex = 1;
            // 
            // labelViewedFolder
            // 
            this.labelViewedFolder.Location = new System.Drawing.Point(6, 8);
            this.labelViewedFolder.Name = "labelViewedFolder";
            this.labelViewedFolder.Size = new System.Drawing.Size(380, 17);
            this.labelViewedFolder.Text = "Viewed Folder :";
            // 
            // labelCountShow
            // 
            this.labelCountShow.Location = new System.Drawing.Point(392, 8);
            this.labelCountShow.Name = "labelCountShow";
            this.labelCountShow.Size = new System.Drawing.Size(180, 17);
            this.labelCountShow.Text = "0 to 0 items of 0";
            // 
            // buttonBack
            // 
            this.buttonBack.Enabled = false;
            this.buttonBack.Location = new System.Drawing.Point(578, 4);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(60, 24);
            this.buttonBack.TabIndex = 0;
            this.buttonBack.Text = "< Back";
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonForward
            // 
            this.buttonForward.Enabled = false;
            this.buttonForward.Location = new System.Drawing.Point(642, 4);
            this.buttonForward.Name = "buttonForward";
            this.buttonForward.Size = new System.Drawing.Size(70, 24);
            this.buttonForward.TabIndex = 1;
            this.buttonForward.Text = "Forward >";
            this.buttonForward.Click += new System.EventHandler(this.buttonForward_Click);
            // 
            // buttonSettingView
            // 
            this.buttonSettingView.Location = new System.Drawing.Point(716, 4);
            this.buttonSettingView.Name = "buttonSettingView";
            this.buttonSettingView.Size = new System.Drawing.Size(80, 24);
            this.buttonSettingView.TabIndex = 2;
            this.buttonSettingView.Text = "Filter";
            this.buttonSettingView.Click += new System.EventHandler(this.buttonSettingView_Click);
            // 
            // panelTasks
            // 
            this.panelTasks.Controls.Add(this.buttonExport);
            this.panelTasks.Controls.Add(this.buttonAttachment);
            this.panelTasks.Controls.Add(this.buttonEmail);
            this.panelTasks.Controls.Add(this.label1A);
            this.panelTasks.Controls.Add(this.label2A);
            this.panelTasks.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelTasks.Name = "panelTasks";
            this.panelTasks.Size = new System.Drawing.Size(804, 40);
            this.panelTasks.TabIndex = 2;
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(6, 8);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(110, 25);
            this.buttonExport.TabIndex = 0;
            this.buttonExport.Text = "Export";
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonAttachment
            // 
            this.buttonAttachment.Location = new System.Drawing.Point(122, 8);
            this.buttonAttachment.Name = "buttonAttachment";
            this.buttonAttachment.Size = new System.Drawing.Size(140, 25);
            this.buttonAttachment.TabIndex = 1;
            this.buttonAttachment.Text = "Extract Attachments";
            this.buttonAttachment.Click += new System.EventHandler(this.buttonAttachment_Click);
            // 
            // buttonEmail
            // 
            this.buttonEmail.Location = new System.Drawing.Point(268, 8);
            this.buttonEmail.Name = "buttonEmail";
            this.buttonEmail.Size = new System.Drawing.Size(160, 25);
            this.buttonEmail.TabIndex = 2;
            this.buttonEmail.Text = "Extract E-mail Addresses";
            this.buttonEmail.Click += new System.EventHandler(this.buttonEmail_Click);
            // 
            // label1A
            // 
            this.label1A.Location = new System.Drawing.Point(440, 12);
            this.label1A.Name = "label1A";
            this.label1A.Size = new System.Drawing.Size(350, 17);
            this.label1A.Visible = false;
            // 
            // label2A
            // 
            this.label2A.Location = new System.Drawing.Point(440, 12);
            this.label2A.Name = "label2A";
            this.label2A.Size = new System.Drawing.Size(350, 17);
            // 
            // MainFormCustom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1084, 661);
            this.Controls.Add(this.panelMainLower);
            this.Controls.Add(this.panelMainBack);
            this.Controls.Add(this.panelTreeview);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainFormCustom";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EmailXport";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormCustom_FormClosing);
            this.Load += new System.EventHandler(this.MainFormCustom_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panelTreeview.ResumeLayout(false);
            this.panelTreeButtons.ResumeLayout(false);
            this.panelMainBack.ResumeLayout(false);
            this.panelMainLower.ResumeLayout(false);
            this.splitContainerView.Panel1.ResumeLayout(false);
            this.splitContainerView.Panel2.ResumeLayout(false);
            this.splitContainerView.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.cmsGrid.ResumeLayout(false);
            this.panelViewBar.ResumeLayout(false);
            this.panelTasks.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem addSourceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExport;
        private System.Windows.Forms.ToolStripMenuItem tasksToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAttachment;
        private System.Windows.Forms.Panel panelTreeview;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.ImageList imageListState;
        private System.Windows.Forms.ImageList imageListButtons;
        private System.Windows.Forms.Panel panelTreeButtons;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Button buttonRemoveAll;
        private System.Windows.Forms.ContextMenuStrip cmsRemove;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.Panel panelMainBack;
        private System.Windows.Forms.Label labelStart;
        private System.Windows.Forms.Panel panelMainLower;
        private System.Windows.Forms.SplitContainer splitContainerView;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.ContextMenuStrip cmsGrid;
        private System.Windows.Forms.ToolStripMenuItem extractAttachmentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem extractEmailAddressesToolStripMenuItem;
        private System.Windows.Forms.WebBrowser wB;
        private System.Windows.Forms.Panel panelViewBar;
        private System.Windows.Forms.Label labelViewedFolder;
        private System.Windows.Forms.Label labelCountShow;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonForward;
        private System.Windows.Forms.Button buttonSettingView;
        private System.Windows.Forms.Panel panelTasks;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.Button buttonAttachment;
        private System.Windows.Forms.Button buttonEmail;
        private System.Windows.Forms.Label label1A;
        private System.Windows.Forms.Label label2A;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
