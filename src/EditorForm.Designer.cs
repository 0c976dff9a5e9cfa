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
            this.editorContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.goToDefinitionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findReferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadSelectedTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autocompletionMenuStrip = new VenomIDE2.AutocompletionMenuStrip(this.components);
            this.symbolsMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editorContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // Editor
            // 
            this.Editor.AllowDrop = true;
            this.Editor.ContextMenuStrip = this.editorContextMenuStrip;
            this.Editor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Editor.Location = new System.Drawing.Point(0, 0);
            this.Editor.Name = "Editor";
            this.Editor.Size = new System.Drawing.Size(784, 561);
            this.Editor.TabIndex = 0;
            this.Editor.UpdateUI += new System.EventHandler<ScintillaNET.UpdateUIEventArgs>(this.Editor_UpdateUI);
            this.Editor.StyleNeeded += new System.EventHandler<ScintillaNET.StyleNeededEventArgs>(this.Editor_StyleNeeded);
            this.Editor.SavePointLeft += new System.EventHandler<System.EventArgs>(this.Editor_SavePointChanged);
            this.Editor.SavePointReached += new System.EventHandler<System.EventArgs>(this.Editor_SavePointChanged);
            this.Editor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Editor_KeyDown);
            this.Editor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Editor_KeyPress);
            // 
            // editorContextMenuStrip
            // 
            this.editorContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.goToDefinitionToolStripMenuItem,
            this.findReferencesToolStripMenuItem,
            this.downloadSelectedTextToolStripMenuItem});
            this.editorContextMenuStrip.Name = "editorContextMenuStrip";
            this.editorContextMenuStrip.Size = new System.Drawing.Size(203, 70);
            // 
            // goToDefinitionToolStripMenuItem
            // 
            this.goToDefinitionToolStripMenuItem.Name = "goToDefinitionToolStripMenuItem";
            this.goToDefinitionToolStripMenuItem.ShortcutKeyDisplayString = "F12";
            this.goToDefinitionToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.goToDefinitionToolStripMenuItem.Text = "Go to definition";
            this.goToDefinitionToolStripMenuItem.Click += new System.EventHandler(this.goToDefinitionToolStripMenuItem_Click);
            // 
            // findReferencesToolStripMenuItem
            // 
            this.findReferencesToolStripMenuItem.Name = "findReferencesToolStripMenuItem";
            this.findReferencesToolStripMenuItem.ShortcutKeyDisplayString = "Shift+F12";
            this.findReferencesToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.findReferencesToolStripMenuItem.Text = "Find references";
            this.findReferencesToolStripMenuItem.Click += new System.EventHandler(this.findReferencesToolStripMenuItem_Click);
            // 
            // autocompletionMenuStrip
            // 
            this.autocompletionMenuStrip.Name = "autocompletionMenuStrip";
            this.autocompletionMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.autocompletionMenuStrip.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.autocompletionMenuStrip_PreviewKeyDown);
            // 
            // symbolsMenuStrip
            // 
            this.symbolsMenuStrip.Name = "symbolsMenuStrip";
            this.symbolsMenuStrip.Size = new System.Drawing.Size(61, 4);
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
            this.editorContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip editorContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem goToDefinitionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findReferencesToolStripMenuItem;
        private VenomIDE2.AutocompletionMenuStrip autocompletionMenuStrip;
        private System.Windows.Forms.ContextMenuStrip symbolsMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem downloadSelectedTextToolStripMenuItem;
    }
}
