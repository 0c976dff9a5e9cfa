namespace VenomIDE2
{
    partial class NavPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.crumbPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.BackButton = new System.Windows.Forms.Button();
            this.ForwardButton = new System.Windows.Forms.Button();
            this.BaseButton = new System.Windows.Forms.Button();
            this.ClearTrailButton = new System.Windows.Forms.Button();
            this.tabs = new System.Windows.Forms.TabControl();
            this.mapTab = new System.Windows.Forms.TabPage();
            this.mapTreeView = new VenomIDE2.TreeViewAugmented();
            this.errorTab = new System.Windows.Forms.TabPage();
            this.errorListView = new System.Windows.Forms.ListView();
            this.fileColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.errorColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.trailTab = new System.Windows.Forms.TabPage();
            this.trailListBox = new System.Windows.Forms.ListBox();
            this.crumbPanel.SuspendLayout();
            this.tabs.SuspendLayout();
            this.mapTab.SuspendLayout();
            this.errorTab.SuspendLayout();
            this.trailTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // crumbPanel
            // 
            this.crumbPanel.AutoSize = true;
            this.crumbPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.BackButton,
            this.ForwardButton,
            this.BaseButton,
            this.ClearTrailButton});
            this.crumbPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.crumbPanel.Name = "crumbPanel";
            this.crumbPanel.TabIndex = 0;
            // 
            // BackButton
            // 
            this.BackButton.AutoSize = true;
            this.BackButton.Enabled = false;
            this.BackButton.Name = "BackButton";
            this.BackButton.TabStop = false;
            this.BackButton.Text = "< Back";
            this.BackButton.UseVisualStyleBackColor = true;
            this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
            // 
            // ForwardButton
            // 
            this.ForwardButton.AutoSize = true;
            this.ForwardButton.Enabled = false;
            this.ForwardButton.Name = "ForwardButton";
            this.ForwardButton.TabStop = false;
            this.ForwardButton.Text = "Forward >";
            this.ForwardButton.UseVisualStyleBackColor = true;
            this.ForwardButton.Click += new System.EventHandler(this.ForwardButton_Click);
            // 
            // BaseButton
            // 
            this.BaseButton.AutoSize = true;
            this.BaseButton.Enabled = false;
            this.BaseButton.Name = "BaseButton";
            this.BaseButton.TabStop = false;
            this.BaseButton.Text = "<< Start";
            this.BaseButton.UseVisualStyleBackColor = true;
            this.BaseButton.Click += new System.EventHandler(this.BaseButton_Click);
            // 
            // ClearTrailButton
            // 
            this.ClearTrailButton.AutoSize = true;
            this.ClearTrailButton.Enabled = false;
            this.ClearTrailButton.Name = "ClearTrailButton";
            this.ClearTrailButton.TabStop = false;
            this.ClearTrailButton.Text = "Clear";
            this.ClearTrailButton.UseVisualStyleBackColor = true;
            this.ClearTrailButton.Click += new System.EventHandler(this.ClearTrailButton_Click);
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.mapTab);
            this.tabs.Controls.Add(this.errorTab);
            this.tabs.Controls.Add(this.trailTab);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.ShowToolTips = true;
            this.tabs.TabIndex = 1;
            this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
            // 
            // mapTab
            // 
            this.mapTab.Controls.Add(this.mapTreeView);
            this.mapTab.Name = "mapTab";
            this.mapTab.Text = "Map";
            this.mapTab.UseVisualStyleBackColor = true;
            // 
            // mapTreeView
            // 
            this.mapTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapTreeView.HideSelection = false;
            this.mapTreeView.Name = "mapTreeView";
            this.mapTreeView.TabIndex = 0;
            this.mapTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.mapTreeView_NodeMouseClick);
            // 
            // errorTab
            // 
            this.errorTab.Controls.Add(this.errorListView);
            this.errorTab.Name = "errorTab";
            this.errorTab.Text = "Errors";
            this.errorTab.UseVisualStyleBackColor = true;
            // 
            // errorListView
            // 
            this.errorListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileColumnHeader,
            this.errorColumnHeader});
            this.errorListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorListView.FullRowSelect = true;
            this.errorListView.HideSelection = false;
            this.errorListView.MultiSelect = false;
            this.errorListView.Name = "errorListView";
            this.errorListView.TabIndex = 0;
            this.errorListView.UseCompatibleStateImageBehavior = false;
            this.errorListView.View = System.Windows.Forms.View.Details;
            this.errorListView.Click += new System.EventHandler(this.errorListView_Click);
            // 
            // fileColumnHeader
            // 
            this.fileColumnHeader.Text = "File";
            this.fileColumnHeader.Width = 80;
            // 
            // errorColumnHeader
            // 
            this.errorColumnHeader.Text = "Error";
            this.errorColumnHeader.Width = 400;
            // 
            // trailTab
            // 
            this.trailTab.Controls.Add(this.trailListBox);
            this.trailTab.Name = "trailTab";
            this.trailTab.Text = "Trail";
            this.trailTab.UseVisualStyleBackColor = true;
            // 
            // trailListBox
            // 
            this.trailListBox.DisplayMember = BreadCrumb.displayMemberName;
            this.trailListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trailListBox.IntegralHeight = false;
            this.trailListBox.Name = "trailListBox";
            this.trailListBox.TabIndex = 0;
            this.trailListBox.SelectedIndexChanged += new System.EventHandler(this.trailListBox_SelectedIndexChanged);
            // 
            // NavPanel
            // 
            this.ClientSize = new System.Drawing.Size(300, 560);
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.crumbPanel);
            this.ControlBox = false;
            this.Name = "NavPanel";
            this.ShowIcon = false;
            this.Text = "Navigation";
            this.crumbPanel.ResumeLayout(false);
            this.crumbPanel.PerformLayout();
            this.mapTab.ResumeLayout(false);
            this.errorTab.ResumeLayout(false);
            this.trailTab.ResumeLayout(false);
            this.tabs.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel crumbPanel;
        private System.Windows.Forms.Button BackButton;
        private System.Windows.Forms.Button ForwardButton;
        private System.Windows.Forms.Button BaseButton;
        private System.Windows.Forms.Button ClearTrailButton;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage mapTab;
        private VenomIDE2.TreeViewAugmented mapTreeView;
        private System.Windows.Forms.TabPage errorTab;
        private System.Windows.Forms.ListView errorListView;
        private System.Windows.Forms.ColumnHeader fileColumnHeader;
        private System.Windows.Forms.ColumnHeader errorColumnHeader;
        private System.Windows.Forms.TabPage trailTab;
        private System.Windows.Forms.ListBox trailListBox;
    }
}
