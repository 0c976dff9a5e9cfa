/*
 * Builds a fixed-size dialog for one editor form: its label shows the line range from the editor's
 * line count and its box starts at the form's current line. OK passes the typed text to
 * VenomIdeMDI.ReadIntPromptForDefault, with the current line as the default, and the resulting
 * number goes to the form's GotoLine.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// Asks for a line number, counted from 1, and moves the editor's caret to that line.
    /// </summary>
    internal class GoToLineDialog : Form
    {
        private readonly EditorForm editorForm;
        internal TextBox LineNumberBox;

        internal GoToLineDialog(EditorForm editorForm)
        {
            this.editorForm = editorForm;
            Text = "Go to line";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 92);
            // The range is read once, when the dialog is built, from the editor's line count at
            // that moment.
            var label = new Label { Text = "Line number (1 - " + editorForm.Editor.Lines.Count + "):", Location = new Point(12, 12), AutoSize = true };
            // Prefilled with the same CurrentLine value that okButton_Click uses as the default.
            LineNumberBox = new TextBox { Text = editorForm.CurrentLine.ToString(), Location = new Point(12, 32), Width = 236 };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(92, 60) };
            // Cancel has no Click handler, so it never moves the caret.
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(173, 60) };
            okButton.Click += okButton_Click;
            Controls.AddRange(new Control[] { label, LineNumberBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            editorForm.GotoLine(VenomIdeMDI.ReadIntPromptForDefault(LineNumberBox.Text, editorForm.CurrentLine, "line number"));
        }
    }
}
