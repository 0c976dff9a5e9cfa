namespace VenomIDE2
{
    partial class TerminalSettings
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
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.portLabel = new System.Windows.Forms.Label();
            this.portComboBox = new System.Windows.Forms.ComboBox();
            this.baudLabel = new System.Windows.Forms.Label();
            this.baudComboBox = new System.Windows.Forms.ComboBox();
            this.handshakeLabel = new System.Windows.Forms.Label();
            this.handshakeComboBox = new System.Windows.Forms.ComboBox();
            this.altPortPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.altPortButton = new System.Windows.Forms.Button();
            this.clearAltPortButton = new System.Windows.Forms.Button();
            this.columnsLabel = new System.Windows.Forms.Label();
            this.columnsTextBox = new System.Windows.Forms.TextBox();
            this.historyLabel = new System.Windows.Forms.Label();
            this.historyTextBox = new System.Windows.Forms.TextBox();
            this.clearOnDownloadCheckBox = new System.Windows.Forms.CheckBox();
            this.codeAnalysisCheckBox = new System.Windows.Forms.CheckBox();
            this.warningsCheckBox = new System.Windows.Forms.CheckBox();
            this.proceduresCheckBox = new System.Windows.Forms.CheckBox();
            this.syntaxErrorsCheckBox = new System.Windows.Forms.CheckBox();
            this.logToFileCheckBox = new System.Windows.Forms.CheckBox();
            this.resetBeforeDownloadCheckBox = new System.Windows.Forms.CheckBox();
            this.stripCommentsCheckBox = new System.Windows.Forms.CheckBox();
            this.buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.layoutPanel.SuspendLayout();
            this.altPortPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutPanel
            // 
            this.layoutPanel.AutoSize = true;
            this.layoutPanel.ColumnCount = 2;
            this.layoutPanel.Controls.Add(this.portLabel, 0, 0);
            this.layoutPanel.Controls.Add(this.portComboBox, 1, 0);
            this.layoutPanel.Controls.Add(this.baudLabel, 0, 1);
            this.layoutPanel.Controls.Add(this.baudComboBox, 1, 1);
            this.layoutPanel.Controls.Add(this.handshakeLabel, 0, 2);
            this.layoutPanel.Controls.Add(this.handshakeComboBox, 1, 2);
            this.layoutPanel.Controls.Add(this.altPortPanel, 1, 3);
            this.layoutPanel.Controls.Add(this.columnsLabel, 0, 4);
            this.layoutPanel.Controls.Add(this.columnsTextBox, 1, 4);
            this.layoutPanel.Controls.Add(this.historyLabel, 0, 5);
            this.layoutPanel.Controls.Add(this.historyTextBox, 1, 5);
            this.layoutPanel.Controls.Add(this.clearOnDownloadCheckBox, 1, 6);
            this.layoutPanel.Controls.Add(this.codeAnalysisCheckBox, 1, 7);
            this.layoutPanel.Controls.Add(this.warningsCheckBox, 1, 8);
            this.layoutPanel.Controls.Add(this.proceduresCheckBox, 1, 9);
            this.layoutPanel.Controls.Add(this.syntaxErrorsCheckBox, 1, 10);
            this.layoutPanel.Controls.Add(this.logToFileCheckBox, 1, 11);
            this.layoutPanel.Controls.Add(this.resetBeforeDownloadCheckBox, 1, 12);
            this.layoutPanel.Controls.Add(this.stripCommentsCheckBox, 1, 13);
            this.layoutPanel.Controls.Add(this.buttonPanel, 1, 14);
            this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.Padding = new System.Windows.Forms.Padding(8);
            this.layoutPanel.RowCount = 15;
            this.layoutPanel.TabIndex = 0;
            // 
            // portLabel
            // 
            this.portLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.portLabel.AutoSize = true;
            this.portLabel.Name = "portLabel";
            this.portLabel.Text = "Port:";
            // 
            // portComboBox
            // 
            this.portComboBox.Name = "portComboBox";
            this.portComboBox.Size = new System.Drawing.Size(180, 21);
            this.portComboBox.TabIndex = 1;
            // 
            // baudLabel
            // 
            this.baudLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.baudLabel.AutoSize = true;
            this.baudLabel.Name = "baudLabel";
            this.baudLabel.Text = "Baud rate:";
            // 
            // baudComboBox
            // 
            this.baudComboBox.Items.AddRange(new object[] {
            "9600",
            "19200",
            "38400",
            "57600",
            "115200",
            "230400"});
            this.baudComboBox.Name = "baudComboBox";
            this.baudComboBox.Size = new System.Drawing.Size(180, 21);
            this.baudComboBox.TabIndex = 2;
            // 
            // handshakeLabel
            // 
            this.handshakeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.handshakeLabel.AutoSize = true;
            this.handshakeLabel.Name = "handshakeLabel";
            this.handshakeLabel.Text = "Handshake:";
            // 
            // handshakeComboBox
            // 
            this.handshakeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.handshakeComboBox.Name = "handshakeComboBox";
            this.handshakeComboBox.Size = new System.Drawing.Size(180, 21);
            this.handshakeComboBox.TabIndex = 3;
            // 
            // altPortPanel
            // 
            this.altPortPanel.AutoSize = true;
            this.altPortPanel.Controls.Add(this.altPortButton);
            this.altPortPanel.Controls.Add(this.clearAltPortButton);
            this.altPortPanel.Name = "altPortPanel";
            this.altPortPanel.TabIndex = 4;
            // 
            // altPortButton
            // 
            this.altPortButton.AutoSize = true;
            this.altPortButton.Name = "altPortButton";
            this.altPortButton.TabIndex = 0;
            this.altPortButton.Text = "Use as alternative port";
            this.altPortButton.UseVisualStyleBackColor = true;
            this.altPortButton.Click += new System.EventHandler(this.altPortButton_Click);
            // 
            // clearAltPortButton
            // 
            this.clearAltPortButton.AutoSize = true;
            this.clearAltPortButton.Name = "clearAltPortButton";
            this.clearAltPortButton.TabIndex = 1;
            this.clearAltPortButton.Text = "Clear alternative port";
            this.clearAltPortButton.UseVisualStyleBackColor = true;
            this.clearAltPortButton.Click += new System.EventHandler(this.clearAltPortButton_Click);
            // 
            // columnsLabel
            // 
            this.columnsLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.columnsLabel.AutoSize = true;
            this.columnsLabel.Name = "columnsLabel";
            this.columnsLabel.Text = "Columns:";
            // 
            // columnsTextBox
            // 
            this.columnsTextBox.Name = "columnsTextBox";
            this.columnsTextBox.Size = new System.Drawing.Size(80, 20);
            this.columnsTextBox.TabIndex = 5;
            // 
            // historyLabel
            // 
            this.historyLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.historyLabel.AutoSize = true;
            this.historyLabel.Name = "historyLabel";
            this.historyLabel.Text = "History length (lines):";
            // 
            // historyTextBox
            // 
            this.historyTextBox.Name = "historyTextBox";
            this.historyTextBox.Size = new System.Drawing.Size(80, 20);
            this.historyTextBox.TabIndex = 6;
            // 
            // clearOnDownloadCheckBox
            // 
            this.clearOnDownloadCheckBox.AutoSize = true;
            this.clearOnDownloadCheckBox.Name = "clearOnDownloadCheckBox";
            this.clearOnDownloadCheckBox.TabIndex = 7;
            this.clearOnDownloadCheckBox.Text = "Clear the terminal on download";
            this.clearOnDownloadCheckBox.UseVisualStyleBackColor = true;
            // 
            // codeAnalysisCheckBox
            // 
            this.codeAnalysisCheckBox.AutoSize = true;
            this.codeAnalysisCheckBox.Name = "codeAnalysisCheckBox";
            this.codeAnalysisCheckBox.TabIndex = 8;
            this.codeAnalysisCheckBox.Text = "Show code analysis";
            this.codeAnalysisCheckBox.UseVisualStyleBackColor = true;
            // 
            // warningsCheckBox
            // 
            this.warningsCheckBox.AutoSize = true;
            this.warningsCheckBox.Name = "warningsCheckBox";
            this.warningsCheckBox.TabIndex = 9;
            this.warningsCheckBox.Text = "Show warnings";
            this.warningsCheckBox.UseVisualStyleBackColor = true;
            // 
            // proceduresCheckBox
            // 
            this.proceduresCheckBox.AutoSize = true;
            this.proceduresCheckBox.Name = "proceduresCheckBox";
            this.proceduresCheckBox.TabIndex = 10;
            this.proceduresCheckBox.Text = "Show procedures while downloading";
            this.proceduresCheckBox.UseVisualStyleBackColor = true;
            // 
            // syntaxErrorsCheckBox
            // 
            this.syntaxErrorsCheckBox.AutoSize = true;
            this.syntaxErrorsCheckBox.Name = "syntaxErrorsCheckBox";
            this.syntaxErrorsCheckBox.TabIndex = 11;
            this.syntaxErrorsCheckBox.Text = "Don't download with syntax errors";
            this.syntaxErrorsCheckBox.UseVisualStyleBackColor = true;
            // 
            // logToFileCheckBox
            // 
            this.logToFileCheckBox.AutoSize = true;
            this.logToFileCheckBox.Name = "logToFileCheckBox";
            this.logToFileCheckBox.TabIndex = 12;
            this.logToFileCheckBox.Text = "Log to file";
            this.logToFileCheckBox.UseVisualStyleBackColor = true;
            // 
            // resetBeforeDownloadCheckBox
            // 
            this.resetBeforeDownloadCheckBox.AutoSize = true;
            this.resetBeforeDownloadCheckBox.Name = "resetBeforeDownloadCheckBox";
            this.resetBeforeDownloadCheckBox.TabIndex = 13;
            this.resetBeforeDownloadCheckBox.Text = "Reset the board before download";
            this.resetBeforeDownloadCheckBox.UseVisualStyleBackColor = true;
            // 
            // stripCommentsCheckBox
            // 
            this.stripCommentsCheckBox.AutoSize = true;
            this.stripCommentsCheckBox.Name = "stripCommentsCheckBox";
            this.stripCommentsCheckBox.TabIndex = 14;
            this.stripCommentsCheckBox.Text = "Strip comments before download";
            this.stripCommentsCheckBox.UseVisualStyleBackColor = true;
            // 
            // buttonPanel
            // 
            this.buttonPanel.AutoSize = true;
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.okButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.TabIndex = 15;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Name = "okButton";
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // TerminalSettings
            // 
            this.AcceptButton = this.okButton;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.layoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TerminalSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Terminal settings";
            this.layoutPanel.ResumeLayout(false);
            this.layoutPanel.PerformLayout();
            this.altPortPanel.ResumeLayout(false);
            this.altPortPanel.PerformLayout();
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel layoutPanel;
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.ComboBox portComboBox;
        private System.Windows.Forms.Label baudLabel;
        private System.Windows.Forms.ComboBox baudComboBox;
        private System.Windows.Forms.Label handshakeLabel;
        private System.Windows.Forms.ComboBox handshakeComboBox;
        private System.Windows.Forms.FlowLayoutPanel altPortPanel;
        private System.Windows.Forms.Button altPortButton;
        private System.Windows.Forms.Button clearAltPortButton;
        private System.Windows.Forms.Label columnsLabel;
        private System.Windows.Forms.TextBox columnsTextBox;
        private System.Windows.Forms.Label historyLabel;
        private System.Windows.Forms.TextBox historyTextBox;
        private System.Windows.Forms.CheckBox clearOnDownloadCheckBox;
        private System.Windows.Forms.CheckBox codeAnalysisCheckBox;
        private System.Windows.Forms.CheckBox warningsCheckBox;
        private System.Windows.Forms.CheckBox proceduresCheckBox;
        private System.Windows.Forms.CheckBox syntaxErrorsCheckBox;
        private System.Windows.Forms.CheckBox logToFileCheckBox;
        private System.Windows.Forms.CheckBox resetBeforeDownloadCheckBox;
        private System.Windows.Forms.CheckBox stripCommentsCheckBox;
        private System.Windows.Forms.FlowLayoutPanel buttonPanel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
    }
}
