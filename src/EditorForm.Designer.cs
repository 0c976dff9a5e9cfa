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
            this.Editor = new ScintillaNET.Scintilla();
            this.SuspendLayout();
            // 
            // Editor
            // 
            this.Editor.AllowDrop = true;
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
            // EditorForm
            // 
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.Editor);
            this.Name = "EditorForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
