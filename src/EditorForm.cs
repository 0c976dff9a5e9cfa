using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ScintillaNET;

namespace VenomIDE2
{
    /// <summary>
    /// An editor window on one file, or on a new file not saved yet (no path). While it is open its
    /// SourceCode reads the text from the editor; the style lexer colours the text in view.
    /// </summary>
    public partial class EditorForm : TabbedMDIChild
    {
        internal Scintilla Editor;
        internal SourceCode sourceCode;
        internal VenomIdeMDI venomIdeMDI;
        internal VenomStyleLexer vnmStyleLexer;
        internal string FilePathName;
        internal int ProjectOrder;
        internal bool FormHasBeenClosed;
        private bool closingWithMainWindow;
        internal bool FileModificationDetectionEnabled = true;
        internal bool DontPersistFile;
        internal int topMostParserLineStyled;
        internal List<HashIfRegion> HashIfRegions = new List<HashIfRegion>();
        internal EditorPrinting Printing;
        private readonly Encoding encoding;

        /// <summary>
        /// The file is read in the given encoding and kept as it is, "\r\n" line ends included.
        /// </summary>
        internal EditorForm(string filePathName, Encoding encoding)
        {
            InitializeComponent();
            venomIdeMDI = VenomIdeMDI.MainForm;
            this.encoding = encoding;
            FilePathName = filePathName;
            sourceCode = new SourceCode(this);
            Printing = new EditorPrinting(this);
            InitIndicators();
            Editor.UseTabs = venomIdeMDI.settings.EditorUseTabs;
            Editor.TabWidth = venomIdeMDI.settings.EditorTabWidth;
            InitStyleLexer();
            if (FilePathName != null) LoadFile();
            // Edits are followed from here on; loading the file is not one.
            Editor.Insert += Editor_Insert;
            Editor.Delete += Editor_Delete;
            Editor.DragEnter += venomIdeMDI.VenomIdeMDI_DragEnter;
            Editor.DragDrop += venomIdeMDI.VenomIdeMDI_DragDrop;
            venomIdeMDI.MdiChildActivate += venomIdeMDI_MdiChildActivate;
            SetTabText();
        }

        /// <summary>
        /// "[New]" for a file not saved yet, as SourceCode names it.
        /// </summary>
        internal string FileName { get { return FilePathName == null ? "[New]" : Path.GetFileName(FilePathName); } }
        internal bool IsInProject { get { return ProjectOrder > 0; } }
        internal bool ModifiedSinceSave { get { return Editor.Modified; } }
        internal bool ReadOnly { get { return Editor.ReadOnly; } set { Editor.ReadOnly = value; } }

        /// <summary>
        /// Counted from 1, as GotoLine takes it.
        /// </summary>
        internal int CurrentLine { get { return Editor.CurrentLine + 1; } }

        #region File

        private void LoadFile()
        {
            Editor.Text = File.ReadAllText(FilePathName, encoding);
            Editor.EmptyUndoBuffer();
            SetSavePoint();
            sourceCode.SetLocalDateStamp();
        }

        internal void SetSavePoint()
        {
            Editor.SetSavePoint();
        }

        /// <summary>
        /// A file not saved yet is saved as a new one. The file's new time stamp is taken as this
        /// editor's own, so saving is not seen as a change made outside.
        /// </summary>
        internal void saveEditText()
        {
            if (FilePathName == null)
            {
                SaveAs();
                return;
            }
            File.WriteAllText(FilePathName, Editor.Text, encoding);
            SetSavePoint();
            sourceCode.SetLocalDateStamp();
        }

        internal void SaveAs()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Save as",
                DefaultExt = "vnm",
                Filter = "Venom files|*.vnm|All Files (*.*)|*.*",
                FileName = Path.GetFileName(FilePathName)
            };
            if (FilePathName != null) saveFileDialog.InitialDirectory = Path.GetDirectoryName(FilePathName);
            if (saveFileDialog.ShowDialog() != DialogResult.OK) return;
            FilePathName = saveFileDialog.FileName;
            sourceCode.FileInfo = new FileInfo(FilePathName);
            saveEditText();
            // The project order and the tab follow the new path.
            venomIdeMDI.ReconfigureSourceCode();
            if (venomIdeMDI.project.IsOpen && !IsInProject) venomIdeMDI.AddToProjectQuery(this);
        }

        /// <summary>
        /// A download sends the editor's text; the file is saved with it.
        /// </summary>
        internal void SaveOnDownLoadCheck()
        {
            if (ModifiedSinceSave) saveEditText();
        }

        /// <summary>
        /// Reads the file again; the caret stays on its line.
        /// </summary>
        internal void ReLoad()
        {
            int line = CurrentLine;
            LoadFile();
            GotoLine(line);
        }

        /// <summary>
        /// Declining the reload takes the new write time as current, so the same outside change is
        /// not reported again.
        /// </summary>
        internal void ReloadOrIgnore()
        {
            string msg = "The file " + FilePathName + " has been modified outside VenomIDE.\r\nDo you want to reload it?\r\n";
            DialogResult response = MessageBox.Show(msg, "External modification", MessageBoxButtons.YesNo);
            if (response == DialogResult.Yes) ReLoad();
            else sourceCode.SetLocalDateStamp();
        }

        internal bool IsParsableFileType()
        {
            return FilePathName == null || Path.GetExtension(FilePathName).UncasedEquals(".vnm");
        }

        #endregion

        #region Window

        /// <summary>
        /// The file name, with a star while the text differs from the saved file.
        /// </summary>
        internal void SetTabText()
        {
            Text = FileName + (ModifiedSinceSave ? " *" : "");
            if (MyTabPage != null) MyTabPage.Text = Text;
        }

        /// <summary>
        /// After parsing, a file that must be downloaded again because a file it depends on changed
        /// gets its tab brought up to date.
        /// </summary>
        internal void IndicateDependencies()
        {
            if (!sourceCode.UpdateTabIndicator) return;
            sourceCode.UpdateTabIndicator = false;
            SetTabText();
        }

        /// <summary>
        /// The main window reports every change of its active child; Mono does not raise Activated
        /// on the first child shown.
        /// </summary>
        private void venomIdeMDI_MdiChildActivate(object sender, EventArgs e)
        {
            if (venomIdeMDI.ActiveMdiChild != this) return;
            // A parse covers the project, or the active loose file alone.
            EditorForm last = venomIdeMDI.ActiveEditForm;
            if (last != this && (!IsInProject || last == null || !last.IsInProject)) venomIdeMDI.ParsingNeeded = true;
            venomIdeMDI.ActiveEditForm = this;
            ShowCaretContext();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Mono hands FormClosed the user's reason when the main window closes; FormClosing has it right.
            closingWithMainWindow = e.CloseReason == CloseReason.MdiFormClosing;
            if (!venomIdeMDI.SaveModifiedFiles_PreCheck(new List<EditorForm> { this })) e.Cancel = true;
        }

        /// <summary>
        /// The project reads the file from disk again and breadcrumbs keep only its path. Closing the
        /// last open file of the project asks whether to close the project, unless the whole IDE is
        /// closing.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            FormHasBeenClosed = true;
            venomIdeMDI.MdiChildActivate -= venomIdeMDI_MdiChildActivate;
            venomIdeMDI.project.CloseSourceCode(this);
            venomIdeMDI.navPanel.BreadCrumbs.RemoveRefsToForm(this);
            base.OnFormClosed(e);
            if (IsInProject && !closingWithMainWindow
                && !venomIdeMDI.EditorForms.Any(ef => ef.IsInProject && !ef.FormHasBeenClosed))
                venomIdeMDI.project.ProjectCloseQuestionBox();
        }

        #endregion

        #region Editing

        private void Editor_Insert(object sender, ModificationEventArgs e)
        {
            TextEdited(e.Position, e.Text.Length);
        }

        private void Editor_Delete(object sender, ModificationEventArgs e)
        {
            TextEdited(e.Position, -e.Text.Length);
        }

        /// <summary>
        /// An edit moves the breadcrumbs after it, calls for parsing and marks the file for
        /// download.
        /// </summary>
        private void TextEdited(int position, int charsAdded)
        {
            venomIdeMDI.navPanel.BreadCrumbs.ApplyEdit(new BreadCrumb.Edit(this, position, charsAdded));
            venomIdeMDI.ParsingNeeded = true;
            sourceCode.NeedsDownloading = true;
        }

        private void Editor_SavePointChanged(object sender, EventArgs e)
        {
            SetTabText();
        }

        /// <summary>
        /// Puts ';' at the start of each line the selection touches; one undo takes them all off.
        /// </summary>
        internal void CommentBlock()
        {
            Range range = Editor.WholeLineSelectionRange();
            range.Text = Regex.Replace(range.Text, "(?m)^(?=.)", ";");
            range.Select();
        }

        /// <summary>
        /// Takes a ';' off the start of each line the selection touches.
        /// </summary>
        internal void UnCommentBlock()
        {
            Range range = Editor.WholeLineSelectionRange();
            range.Text = Regex.Replace(range.Text, "(?m)^;", "");
            range.Select();
        }

        /// <summary>
        /// The selection goes to the board as a program packet of this file, from the selection's
        /// first line on.
        /// </summary>
        private async void downloadSelectedTextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Editor.SelectedText.Length == 0) return;
            await venomIdeMDI.DownloadSelectedText(Editor.SelectedText, sourceCode.FilePathNameInProject(venomIdeMDI.project),
                                                   Editor.LineFromPosition(Editor.SelectionStart));
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Lines are counted from 1.
        /// </summary>
        internal void GotoLine(int line)
        {
            Editor.GotoPosition(Editor.Lines[line - 1].Position);
        }

        internal void NavigateTo(int position)
        {
            Activate();
            Editor.GotoPosition(position);
            Editor.Focus();
        }

        /// <summary>
        /// Marks the error's lines (counted from 1) as the navigation target, in place of any
        /// earlier one, and goes to the first.
        /// </summary>
        internal void GoToLineAndHighlight(ErrorInformation errorInformation)
        {
            Editor.GetRange().ClearIndicator((int)IndicatorTypes.NavigationTarget);
            Range lines = Editor.RangeFromLines(errorInformation.LineNumber - 1, errorInformation.EndLineNumber);
            lines.SetIndicator((int)IndicatorTypes.NavigationTarget);
            NavigateTo(lines.Start);
        }

        /// <summary>
        /// Counted from 0, as the editor's lines are.
        /// </summary>
        internal int LineNumberFromPosition(int position)
        {
            return Editor.LineFromPosition(position);
        }

        /// <summary>
        /// The class and the procedure or method the caret is in, from the last parse.
        /// </summary>
        internal void GetScope(out SymbolReference currentClass, out SymbolReference currentProcedure)
        {
            new BreadCrumb(this, Editor.CurrentPosition).GetScope(out currentClass, out currentProcedure);
        }

        private void Editor_UpdateUI(object sender, UpdateUIEventArgs e)
        {
            if ((e.Change & UpdateChange.VScroll) != 0) venomIdeMDI.CheckRestyleOnUpwardScroll();
            MatchBraces();
            if (venomIdeMDI.ActiveEditForm == this) ShowCaretContext();
        }

        /// <summary>
        /// The caret's line and column, and the class and procedure it is in, on the status bar.
        /// </summary>
        private void ShowCaretContext()
        {
            int position = Editor.CurrentPosition;
            int line = Editor.LineFromPosition(position);
            venomIdeMDI.LineColToolStripStatusLabel.Text = "Line " + (line + 1) + ", Col " + (position - Editor.Lines[line].Position + 1);
            venomIdeMDI.CodeContextStatusLabel.Text = new BreadCrumb(this, position).CodeContextString();
        }

        /// <summary>
        /// Lights the bracket just before or at the caret together with its partner, or shows it as
        /// bad when it has none. Brackets in comments, strings and switched-off code are left alone.
        /// </summary>
        private void MatchBraces()
        {
            int position = Editor.CurrentPosition;
            int brace = IsBraceAt(position - 1) ? position - 1 : IsBraceAt(position) ? position : Scintilla.InvalidPosition;
            int match = Editor.BraceMatch(brace);
            if (brace == Scintilla.InvalidPosition || match != Scintilla.InvalidPosition) Editor.BraceHighlight(brace, match);
            else Editor.BraceBadLight(brace);
        }

        private bool IsBraceAt(int position)
        {
            return "()[]".IndexOf((char)Editor.GetCharAt(position)) >= 0 && !vnmStyleLexer.NonBraceMatchStyleAt(position);
        }

        #endregion

        #region Styling and indicators

        /// <summary>
        /// A new style lexer takes the present target's keywords and the code styles; the text in
        /// view is styled again with it.
        /// </summary>
        internal void InitStyleLexer()
        {
            vnmStyleLexer = new VenomStyleLexer(this);
            ReStyleVisibleText();
        }

        internal void SetGlobaFont()
        {
            Editor.Styles[VenomStyleLexer.STYLE_DEFAULT].Font = venomIdeMDI.settings.EditorFontName;
            Editor.Styles[VenomStyleLexer.STYLE_DEFAULT].Size = venomIdeMDI.settings.EditorFontSize;
        }

        /// <summary>
        /// Styles the lines in view, with the symbols of the last parse; scrolling up above the
        /// first of them styles again (VenomIdeMDI.CheckRestyleOnUpwardScroll).
        /// </summary>
        internal void ReStyleVisibleText()
        {
            vnmStyleLexer.ApplyStyleToRange(Editor.VisibleRange());
            topMostParserLineStyled = Editor.FirstVisibleLine;
        }

        /// <summary>
        /// Lines coming into view, and lines from an edit on, are styled as the editor asks.
        /// </summary>
        private void Editor_StyleNeeded(object sender, StyleNeededEventArgs e)
        {
            vnmStyleLexer.ApplyStyleToRange(Editor.GetRange(Editor.GetEndStyled(), e.Position));
        }

        /// <summary>
        /// Search hits and the navigation target are shown with a back colour, errors and
        /// warnings underlined.
        /// </summary>
        private void InitIndicators()
        {
            Editor.Indicators[(int)IndicatorTypes.FindHighlightAll].Style = IndicatorStyle.StraightBox;
            Editor.Indicators[(int)IndicatorTypes.FindHighlightAll].ForeColor = Color.LightGreen;
            Editor.Indicators[(int)IndicatorTypes.NavigationTarget].Style = IndicatorStyle.StraightBox;
            Editor.Indicators[(int)IndicatorTypes.NavigationTarget].ForeColor = Color.LightSkyBlue;
            Editor.Indicators[(int)IndicatorTypes.SyntaxError].Style = IndicatorStyle.Squiggle;
            Editor.Indicators[(int)IndicatorTypes.SyntaxError].ForeColor = Color.Red;
            Editor.Indicators[(int)IndicatorTypes.Warning].Style = IndicatorStyle.Squiggle;
            Editor.Indicators[(int)IndicatorTypes.Warning].ForeColor = Color.Orange;
        }

        internal void ClearSyntaxErrorIndicators()
        {
            Range all = Editor.GetRange();
            all.ClearIndicator((int)IndicatorTypes.SyntaxError);
            all.ClearIndicator((int)IndicatorTypes.Warning);
        }

        #endregion
    }
}
