using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ScintillaNET;

namespace VenomIDE2
{
    /// <summary>
    /// Find, replace and find in files. The dialog is modeless and owned by the main window, so it
    /// stays beside the editors; Find and Replace work on whichever editor is active when a button
    /// is pressed. Closing only hides it, and the main window shows it again in the mode asked for.
    /// </summary>
    public class FindDialog : Form
    {
        internal enum Modes { Find, Replace, FindInFiles }

        /// <summary>
        /// Where the text last put in by Replace ends, -1 for none: Replace looks on from there, so
        /// it does not match that text again. The find buttons, another editor and showing the
        /// dialog again clear it.
        /// </summary>
        internal int lastReplacePosition = -1;

        private readonly VenomIdeMDI venomIdeMDI;
        private Panel findRow, replaceRow, flagsRow;
        private GroupBox replaceScopeGroup, filesScopeGroup;
        internal TextBox findTextBox, replaceTextBox, firstLineTextBox, lastLineTextBox;
        internal CheckBox matchCaseCheckBox, wholeWordCheckBox, wordStartCheckBox, regExpCheckBox, escapedCharsCheckBox, highlightAllCheckBox;
        internal RadioButton wholeFileRadioButton, selectionRadioButton, linesRadioButton, openFilesRadioButton, projectFilesRadioButton;
        internal Button findNextButton, findPreviousButton, replaceButton, replaceAllButton, findAllButton, closeButton;
        internal Label statusLabel;
        internal ListView resultsListView;

        internal FindDialog(VenomIdeMDI venomIdeMDI)
        {
            this.venomIdeMDI = venomIdeMDI;
            InitializeComponent();
            Owner = venomIdeMDI;
            venomIdeMDI.MdiChildActivate += venomIdeMDI_MdiChildActivate;
        }

        private void InitializeComponent()
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            var findLabel = new Label { Text = "Find what:", Location = new Point(0, 3), AutoSize = true };
            findTextBox = new TextBox { Location = new Point(90, 0), Width = 290 };
            findRow = new Panel { Size = new Size(380, 26) };
            findRow.Controls.AddRange(new Control[] { findLabel, findTextBox });

            var replaceLabel = new Label { Text = "Replace with:", Location = new Point(0, 3), AutoSize = true };
            replaceTextBox = new TextBox { Location = new Point(90, 0), Width = 290 };
            replaceRow = new Panel { Size = new Size(380, 26) };
            replaceRow.Controls.AddRange(new Control[] { replaceLabel, replaceTextBox });

            matchCaseCheckBox = new CheckBox { Text = "Match case", Location = new Point(0, 0), Width = 150 };
            wholeWordCheckBox = new CheckBox { Text = "Whole word", Location = new Point(150, 0), Width = 125 };
            wordStartCheckBox = new CheckBox { Text = "Word start", Location = new Point(275, 0), Width = 105 };
            regExpCheckBox = new CheckBox { Text = "Regular expression", Location = new Point(0, 24), Width = 150 };
            escapedCharsCheckBox = new CheckBox { Text = @"Escapes \t \n", Location = new Point(150, 24), Width = 125 };
            highlightAllCheckBox = new CheckBox { Text = "Highlight all", Location = new Point(275, 24), Width = 105 };
            highlightAllCheckBox.CheckedChanged += highlightAllCheckBox_CheckedChanged;
            flagsRow = new Panel { Size = new Size(380, 46) };
            flagsRow.Controls.AddRange(new Control[] { matchCaseCheckBox, wholeWordCheckBox, wordStartCheckBox,
                                                       regExpCheckBox, escapedCharsCheckBox, highlightAllCheckBox });

            wholeFileRadioButton = new RadioButton { Text = "Whole file", Location = new Point(8, 18), Width = 85, Checked = true };
            selectionRadioButton = new RadioButton { Text = "Selection", Location = new Point(95, 18), Width = 82 };
            linesRadioButton = new RadioButton { Text = "Lines", Location = new Point(180, 18), Width = 60 };
            firstLineTextBox = new TextBox { Location = new Point(245, 16), Width = 50 };
            var toLabel = new Label { Text = "to", Location = new Point(300, 19), AutoSize = true };
            lastLineTextBox = new TextBox { Location = new Point(322, 16), Width = 50 };
            replaceScopeGroup = new GroupBox { Text = "Replace all in", Size = new Size(380, 48) };
            replaceScopeGroup.Controls.AddRange(new Control[] { wholeFileRadioButton, selectionRadioButton, linesRadioButton,
                                                                firstLineTextBox, toLabel, lastLineTextBox });

            openFilesRadioButton = new RadioButton { Text = "Open files", Location = new Point(8, 18), Width = 110, Checked = true };
            projectFilesRadioButton = new RadioButton { Text = "Project files", Location = new Point(125, 18), Width = 120 };
            filesScopeGroup = new GroupBox { Text = "Look in", Size = new Size(380, 48) };
            filesScopeGroup.Controls.AddRange(new Control[] { openFilesRadioButton, projectFilesRadioButton });

            statusLabel = new Label { Size = new Size(380, 20) };

            findNextButton = new Button { Text = "Find next", Width = 110, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            findPreviousButton = new Button { Text = "Find previous", Width = 110, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            replaceButton = new Button { Text = "Replace", Width = 110, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            replaceAllButton = new Button { Text = "Replace all", Width = 110, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            findAllButton = new Button { Text = "Find all", Width = 110, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            closeButton = new Button { Text = "Close", Width = 110, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            findNextButton.Click += findNextButton_Click;
            findPreviousButton.Click += findPreviousButton_Click;
            replaceButton.Click += replaceButton_Click;
            replaceAllButton.Click += replaceAllButton_Click;
            findAllButton.Click += findAllButton_Click;
            closeButton.Click += closeButton_Click;

            resultsListView = new ListView
            {
                View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            resultsListView.Columns.Add("File", 120);
            resultsListView.Columns.Add("Line", 50, HorizontalAlignment.Right);
            resultsListView.Columns.Add("Text", 320);
            resultsListView.ItemActivate += resultsListView_ItemActivate;

            ClientSize = new Size(528, 200);
            Controls.AddRange(new Control[] { findRow, replaceRow, flagsRow, replaceScopeGroup, filesScopeGroup, statusLabel,
                                              findNextButton, findPreviousButton, replaceButton, replaceAllButton, findAllButton, closeButton,
                                              resultsListView });
            CancelButton = closeButton;
        }

        #region Mode and search term

        /// <summary>
        /// Shows the rows and buttons the mode uses; find in files lists its results below them.
        /// Project files are looked in only while a project is open.
        /// </summary>
        internal void SetMode(Modes mode)
        {
            bool replacing = mode == Modes.Replace, inFiles = mode == Modes.FindInFiles;
            Text = replacing ? "Replace" : inFiles ? "Find in files" : "Find";
            highlightAllCheckBox.Visible = !inFiles;
            resultsListView.Visible = inFiles;
            AcceptButton = inFiles ? findAllButton : findNextButton;
            projectFilesRadioButton.Enabled = venomIdeMDI.project.IsOpen;
            if (inFiles) (venomIdeMDI.project.IsOpen ? projectFilesRadioButton : openFilesRadioButton).Checked = true;
            statusLabel.Text = "";

            int left = Stack(12, (findRow, true), (replaceRow, replacing), (flagsRow, true), (replaceScopeGroup, replacing),
                             (filesScopeGroup, inFiles), (statusLabel, true));
            int right = Stack(ClientSize.Width - 122, (findNextButton, !inFiles), (findPreviousButton, !inFiles), (replaceButton, replacing),
                              (replaceAllButton, replacing), (findAllButton, inFiles), (closeButton, true));
            int top = Math.Max(left, right) + 4;
            MinimumSize = Size.Empty;
            ClientSize = new Size(ClientSize.Width, top + (inFiles ? 260 : 0));
            resultsListView.Bounds = new Rectangle(12, top, ClientSize.Width - 24, ClientSize.Height - top - 12);
            MinimumSize = Size - new Size(0, inFiles ? 200 : 0);
            ActiveControl = findTextBox;
            findTextBox.SelectAll();
        }

        /// <summary>
        /// Shows the controls given, one under another from the top, and hides the others; returns
        /// where the next would go.
        /// </summary>
        private static int Stack(int x, params (Control control, bool shown)[] controls)
        {
            int y = 12;
            foreach (var c in controls)
            {
                c.control.Visible = c.shown;
                c.control.Location = new Point(x, y);
                if (c.shown) y += c.control.Height + 4;
            }
            return y;
        }

        /// <summary>
        /// A term with tabs or line ends in it is shown with its escapes, and escapes are then read.
        /// </summary>
        internal void InitialiseSearchTerm(string searchTerm)
        {
            if (searchTerm.Any(char.IsControl)) escapedCharsCheckBox.Checked = true;
            findTextBox.Text = escapedCharsCheckBox.Checked ? searchTerm.EscapeOut() : searchTerm;
        }

        private string SearchTerm
        {
            get { return escapedCharsCheckBox.Checked ? findTextBox.Text.ConvertEscapedChars() : findTextBox.Text; }
        }

        private VIDESearchFlags SearchFlags
        {
            get
            {
                var flags = VIDESearchFlags.None;
                if (matchCaseCheckBox.Checked) flags |= VIDESearchFlags.MatchCase;
                if (wholeWordCheckBox.Checked) flags |= VIDESearchFlags.WholeWord;
                if (wordStartCheckBox.Checked) flags |= VIDESearchFlags.WordStart;
                if (regExpCheckBox.Checked) flags |= VIDESearchFlags.RegExp;
                return flags;
            }
        }

        /// <summary>
        /// The replace text, with its escapes read; with a regular expression, $1 and the like take
        /// the match's groups.
        /// </summary>
        private string ReplacementFor(Match match)
        {
            string replacement = escapedCharsCheckBox.Checked ? replaceTextBox.Text.ConvertEscapedChars() : replaceTextBox.Text;
            return regExpCheckBox.Checked ? match.Result(replacement) : replacement;
        }

        private void NotFound()
        {
            statusLabel.Text = "\"" + findTextBox.Text + "\" not found";
        }

        #endregion

        #region Find and highlight in the active editor

        private void findNextButton_Click(object sender, EventArgs e)
        {
            EditorForm ef = venomIdeMDI.ActiveEditForm;
            if (ef == null) return;
            lastReplacePosition = -1;
            FindFrom(ef, ef.Editor.SelectionEnd, false);
        }

        private void findPreviousButton_Click(object sender, EventArgs e)
        {
            EditorForm ef = venomIdeMDI.ActiveEditForm;
            if (ef == null) return;
            lastReplacePosition = -1;
            FindFrom(ef, ef.Editor.SelectionStart, true);
        }

        /// <summary>
        /// Selects the first match after startAt, or backwards the last one ending before it, and
        /// scrolls to it. A bad pattern has already been reported by FindAt.
        /// </summary>
        private void FindFrom(EditorForm ef, int startAt, bool backwards)
        {
            if (SearchTerm.Length == 0) return;
            VIDESearchFlags flags = SearchFlags | (backwards ? VIDESearchFlags.Backwards : VIDESearchFlags.None);
            Match match = ef.Editor.Text.FindAt(SearchTerm, startAt, flags);
            if (match == null) return;
            HighlightAll(ef);
            if (!match.Success)
            {
                NotFound();
                return;
            }
            Range found = ef.Editor.GetRange(match.Index, match.Index + match.Length);
            found.GotoEnd(false);
            found.Select();
            statusLabel.Text = "";
        }

        /// <summary>
        /// Takes the marks of an earlier highlight off, and with Highlight all on marks every match.
        /// </summary>
        private void HighlightAll(EditorForm ef)
        {
            ef.Editor.GetRange().ClearIndicator((int)IndicatorTypes.FindHighlightAll);
            if (!highlightAllCheckBox.Checked || SearchTerm.Length == 0) return;
            foreach (Match match in ef.Editor.Text.AllMatches(SearchTerm, SearchFlags))
                ef.Editor.GetRange(match.Index, match.Index + match.Length).SetIndicator((int)IndicatorTypes.FindHighlightAll);
        }

        private void highlightAllCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EditorForm ef = venomIdeMDI.ActiveEditForm;
            if (ef != null) HighlightAll(ef);
        }

        /// <summary>
        /// Another editor brought forward is the one searched from now on; it gets the highlights,
        /// and a replace there starts afresh.
        /// </summary>
        private void venomIdeMDI_MdiChildActivate(object sender, EventArgs e)
        {
            var ef = venomIdeMDI.ActiveMdiChild as EditorForm;
            if (ef == null) return;
            lastReplacePosition = -1;
            if (Visible) HighlightAll(ef);
        }

        #endregion

        #region Replace

        /// <summary>
        /// The selection, when it is a match not before the end of the last replacement, is
        /// replaced; then the next match is found, from the end of the replacement on.
        /// </summary>
        private void replaceButton_Click(object sender, EventArgs e)
        {
            EditorForm ef = venomIdeMDI.ActiveEditForm;
            if (ef == null || SearchTerm.Length == 0) return;
            Range selection = ef.Editor.SelectionRange();
            Match match = ef.Editor.Text.FindAt(SearchTerm, selection.Start, SearchFlags);
            if (match == null) return;
            if (match.Success && match.Index == selection.Start && match.Length == selection.Length
                && selection.Start >= lastReplacePosition)
            {
                selection.Text = ReplacementFor(match);
                lastReplacePosition = selection.End;
            }
            // The text may have been cut short since the last replacement.
            FindFrom(ef, Math.Min(Math.Max(selection.End, lastReplacePosition), ef.Editor.TextLength), false);
        }

        /// <summary>
        /// Every match in the file, the selection or the lines given (counted from 1, both
        /// included) is replaced, last first so the earlier positions hold, as one undo step.
        /// </summary>
        private void replaceAllButton_Click(object sender, EventArgs e)
        {
            EditorForm ef = venomIdeMDI.ActiveEditForm;
            if (ef == null || SearchTerm.Length == 0) return;
            Scintilla editor = ef.Editor;
            Range scope;
            if (selectionRadioButton.Checked) scope = editor.SelectionRange();
            else if (linesRadioButton.Checked)
            {
                int firstLine = VenomIdeMDI.ReadIntPromptForDefault(firstLineTextBox.Text, 1, "first line");
                int lastLine = VenomIdeMDI.ReadIntPromptForDefault(lastLineTextBox.Text, editor.Lines.Count, "last line");
                scope = editor.RangeFromLines(firstLine - 1, lastLine);
            }
            else scope = editor.GetRange();

            List<Match> matches = scope.Text.FindAll(SearchTerm, SearchFlags);
            if (matches.Count == 0)
            {
                NotFound();
                return;
            }
            editor.BeginUndoAction();
            try
            {
                for (int n = matches.Count - 1; n >= 0; n--)
                {
                    Match match = matches[n];
                    editor.GetRange(scope.Start + match.Index, scope.Start + match.Index + match.Length).Text = ReplacementFor(match);
                }
            }
            finally
            {
                editor.EndUndoAction();
            }
            HighlightAll(ef);
            statusLabel.Text = matches.Count + " replaced";
        }

        #endregion

        #region Find in files

        /// <summary>
        /// Lists every match in the open files or the project's files (their text from the editor
        /// when open, else from disk) with its file, line (counted from 1) and the line's text.
        /// </summary>
        private void findAllButton_Click(object sender, EventArgs e)
        {
            resultsListView.Items.Clear();
            if (SearchTerm.Length == 0) return;
            List<SourceCode> files = projectFilesRadioButton.Checked ? venomIdeMDI.project.SourceCodeList
                                                                     : venomIdeMDI.EditorForms.Select(ef => ef.sourceCode).ToList();
            int filesWithMatches = 0;
            foreach (SourceCode sc in files)
            {
                string text = sc.Text;
                Match match = text.FindAt(SearchTerm, 0, SearchFlags);
                if (match == null) return;
                if (match.Success) filesWithMatches++;
                for (; match.Success; match = match.NextMatch())
                {
                    int lineStart = match.Index == 0 ? 0 : text.LastIndexOf('\n', match.Index - 1) + 1;
                    int lineEnd = text.IndexOf('\n', match.Index);
                    string line = text.Substring(lineStart, (lineEnd < 0 ? text.Length : lineEnd) - lineStart);
                    var item = new ListViewItem(new[] { sc.FileName, (text.LineNumberFromIndex(match.Index) + 1).ToString(), line.Trim() });
                    item.Tag = Tuple.Create(sc, match.Index, match.Length);
                    resultsListView.Items.Add(item);
                }
            }
            if (resultsListView.Items.Count == 0) NotFound();
            else statusLabel.Text = resultsListView.Items.Count + " found in " + filesWithMatches + " file(s)";
        }

        /// <summary>
        /// Opens the file of the result picked, leaving a breadcrumb to come back by, and selects
        /// the match.
        /// </summary>
        private void resultsListView_ItemActivate(object sender, EventArgs e)
        {
            if (resultsListView.SelectedItems.Count == 0) return;
            var result = (Tuple<SourceCode, int, int>)resultsListView.SelectedItems[0].Tag;
            EditorForm fromForm = venomIdeMDI.ActiveEditForm;
            EditorForm ef = result.Item1.OpenForEditing();
            if (ef == null || ef.IsDisposed) return;
            venomIdeMDI.navPanel.AddBreadcrumb(ef, result.Item2, fromForm);
            ef.NavigateTo(result.Item2);
            ef.Editor.GetRange(result.Item2, result.Item2 + result.Item3).Select();
        }

        #endregion

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The user's close hides the dialog, taking its highlights off, to be shown again; it goes
        /// with the main window.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason != CloseReason.UserClosing) return;
            e.Cancel = true;
            highlightAllCheckBox.Checked = false;
            Hide();
        }
    }
}
