namespace VenomIDE2
{
    partial class EditorForm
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
            this.components = new System.ComponentModel.Container();
            this.Editor = new ScintillaNET.Scintilla();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.downloadSelectedTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Editor
            // 
            this.Editor.AllowDrop = true;
            this.Editor.ContextMenuStrip = this.contextMenuStrip1;
            this.Editor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Editor.Location = new System.Drawing.Point(0, 0);
            this.Editor.Name = "Editor";
            this.Editor.Size = new System.Drawing.Size(784, 561);
            this.Editor.TabIndex = 0;
            this.Editor.UpdateUI += new System.EventHandler<ScintillaNET.UpdateUIEventArgs>(this.Editor_UpdateUI);
            this.Editor.StyleNeeded += new System.EventHandler<ScintillaNET.StyleNeededEventArgs>(this.Editor_StyleNeeded);
            this.Editor.SavePointLeft += new System.EventHandler<System.EventArgs>(this.Editor_SavePointChanged);
            this.Editor.SavePointReached += new System.EventHandler<System.EventArgs>(this.Editor_SavePointChanged);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadSelectedTextToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(199, 26);
            // 
            // downloadSelectedTextToolStripMenuItem
            // 
            this.downloadSelectedTextToolStripMenuItem.Name = "downloadSelectedTextToolStripMenuItem";
            this.downloadSelectedTextToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.downloadSelectedTextToolStripMenuItem.Text = "Download selected text";
            this.downloadSelectedTextToolStripMenuItem.Click += new System.EventHandler(this.downloadSelectedTextToolStripMenuItem_Click);
            // 
            // EditorForm
            // 
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.Editor);
            this.Name = "EditorForm";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem downloadSelectedTextToolStripMenuItem;
    }
}
