/*
 * Tests drive the editor through the main window's private handlers, called by name with Ide.Menu.
 * Every read or change of a control goes through Ide.Run, so it happens on the IDE's own UI
 * thread. Each test takes Main first, which stops the parser timer. It then writes its files under
 * Ide.Folder, opens them and checks text, caret positions, styles, tab titles or the texts of
 * message boxes. It ends with CloseAll. An answer to a dialog must be queued with Ide.Answer
 * before the call that shows the dialog, because the watcher hands out queued answers in order to
 * the modal dialogs it finds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// The editor window's jobs, driven through the main window's menu handlers.
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// Reaches protected and private instance members, such as Control.OnKeyDown and
        /// TabControlX.getCloseRectangle, which the tests call by reflection.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// The main window, with its parser timer stopped until CloseAll: parsing is not what these
        /// tests are about, and its reports would take the answers meant for the editor's questions.
        /// </summary>
        private static VenomIdeMDI Main => Ide.Quiet;

        private static void PressKey(Control control, Keys keys)
        {
            // Calls the protected OnKeyDown, so the control's own key handling runs as if the key
            // had been pressed; callers do this inside Ide.Run, on the UI thread.
            typeof(Control).GetMethod("OnKeyDown", Private).Invoke(control, new object[] { new KeyEventArgs(keys) });
        }

        /// <summary>
        /// Closes the test's files, and the parser runs again.
        /// </summary>
        private static void CloseAll()
        {
            // Marking every editor as at its save point means Close all finds nothing modified and
            // asks no "Save file" question that no queued answer would meet.
            Ide.Run(() => Ide.Form.EditorForms.ForEach(ef => ef.SetSavePoint()));
            Ide.Menu("Menu_File_Close_all_Click");
            // Clears ParsingNeeded and restarts the timer that Main stopped.
            Ide.Resume();
        }

        [Fact]
        public void OpenEditAndSaveKeepCrlfLineEnds()
        {
            VenomIdeMDI main = Main;
            // "To Main\r\n" takes positions 0 to 8, so line index 1 starts at 9, and its '\r' is
            // at 9 + 8 = 17.
            string path = Ide.Write("roundtrip.vnm", "To Main\r\n  x := 1\r\nEnd\r\n");
            EditorForm ef = Ide.Open(path);
            // Opening a file makes its editor the active one.
            Assert.Same(ef, Ide.Run(() => main.ActiveEditForm));
            Assert.Equal("roundtrip.vnm", Ide.Run(() => ef.MyTabPage.Text));
            // The opened file's path heads the recent-files text.
            Assert.StartsWith(path, Ide.Run(() => main.RecentFiles.ToString()));
            // "\r\n" counts as two positions, as the parser counts them.
            Assert.Equal(9, Ide.Run(() => ef.Editor.Lines[1].Position));
            // Position 17 is the '\r' that ends "  x := 1", so it still belongs to line index 1.
            Assert.Equal(1, Ide.Run(() => ef.LineNumberFromPosition(17)));
            Assert.Equal("  x := 1\r\n", Ide.Run(() => ef.Editor.Lines[1].Text));

            // Enter at the end of line 2 starts a line with "\r\n".
            Ide.Run(() =>
            {
                ef.Editor.GotoPosition(17);
                PressKey(ef.Editor, Keys.Enter);
                ef.Editor.InsertText(ef.Editor.CurrentPosition, "  y := 2");
            });
            // A modified editor's tab title gains " *", and saving removes it again.
            Assert.Equal("roundtrip.vnm *", Ide.Run(() => ef.MyTabPage.Text));
            // The status label counts from 1, while Lines[] and LineNumberFromPosition count from
            // 0.
            Assert.Equal("Line 3, Col 1", Ide.Run(() => main.LineColToolStripStatusLabel.Text));
            // A single edit flags the main window for a parse and marks the source as needing
            // download.
            Assert.True(Ide.Run(() => main.ParsingNeeded && ef.sourceCode.NeedsDownloading));

            Ide.Menu("Menu_File_Save_Click");
            // Every line end on disk is "\r\n", including the one that Enter made.
            Assert.Equal("To Main\r\n  x := 1\r\n  y := 2\r\nEnd\r\n", File.ReadAllText(path));
            Assert.Equal("roundtrip.vnm", Ide.Run(() => ef.MyTabPage.Text));
            // Saving is not taken for a change made outside.
            Assert.False(Ide.Run(() => ef.sourceCode.IsExternallyModified()));
            CloseAll();
        }

        [Fact]
        public void SaveAsWritesTheTextUnderTheNameGivenAndDoesNothingWithoutAnEditor()
        {
            // Called while no editor is open: it must show nothing. A dialog shown here would get
            // no queued answer, and the watcher would close it.
            Ide.Menu("Menu_File_Save_as_Click");
            EditorForm ef = Ide.Open(Ide.Write("saveas/first.vnm", "To Main\r\nEnd\r\n"));
            string copy = Path.Combine(Ide.Folder, "saveas", "second.vnm");
            // Fills the dialog's editable combo box (the file name) with the full path and presses
            // Save. This answer is queued before the second call, which opens the dialog.
            Ide.Answer<Form>(dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = copy;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
            });
            Ide.Menu("Menu_File_Save_as_Click");
            Assert.Equal("To Main\r\nEnd\r\n", File.ReadAllText(copy));
            // After Save as, the editor holds the new path and its tab shows the new file's name.
            Assert.Equal(new[] { copy, "second.vnm" }, Ide.Run(() => new[] { ef.FilePathName, ef.MyTabPage.Text }));
            CloseAll();
        }

        [Fact]
        public void DroppedFilesOpenAndADroppedProjectOpensTheProject()
        {
            VenomIdeMDI main = Main;
            string first = Ide.Write("dropA.vnm", "A\r\n"), second = Ide.Write("dropB.vnm", "B\r\n");
            // Builds a drop that carries two paths in FileDrop format and passes it straight to
            // the window's DragDrop handler.
            var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { first, second }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Ide.Run(() => main.VenomIdeMDI_DragDrop(main, drop));
            // Sorted, because the test does not fix the order in which the dropped files are
            // opened.
            Assert.Equal(new[] { "dropA.vnm", "dropB.vnm" }, Ide.Run(() => main.EditorForms.Select(ef => ef.MyTabPage.Text).OrderBy(t => t).ToArray()));
            CloseAll();

            string project = Ide.Write("dropped.vpj", "<?xml version=\"1.0\"?>\r\n<VenomProject><ProjectFiles /></VenomProject>\r\n");
            // The project is dropped together with a .vnm file: the project opens and no editor
            // does.
            drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { project, first }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Ide.Run(() => main.VenomIdeMDI_DragDrop(main, drop));
            Assert.Equal("VenomIDE - Project: dropped", Ide.Run(() => main.Text));
            Assert.Empty(Ide.Run(() => main.EditorForms));
            // The project is closed before CloseAll so the next test starts without it.
            Ide.Menu("Menu_Project_Close_Click");
            CloseAll();
        }

        [Fact]
        public void CloseAllAsksAboutEachModifiedFileAndCancelClosesNone()
        {
            VenomIdeMDI main = Main;
            string a = Ide.Write("closeA.vnm", "A\r\n"), b = Ide.Write("closeB.vnm", "B\r\n");
            EditorForm efA = Ide.Open(a), efB = Ide.Open(b);
            // Edits both files, so each one counts as modified and each one is asked about.
            Ide.Run(() => { efA.Editor.InsertText(0, "x"); efB.Editor.InsertText(0, "y"); });

            // Clears earlier messages so Ide.Messages holds only this step's questions.
            Ide.Messages.Clear();
            // The first question shown gets No and the second gets Cancel; Cancel stops the whole
            // Close all, so both editors stay open.
            Ide.Answer("No");
            Ide.Answer("Cancel");
            Ide.Menu("Menu_File_Close_all_Click");
            // Sorted, because either file may be asked about first.
            Assert.Equal(new[] { "Save file 'closeA.vnm' before closing?", "Save file 'closeB.vnm' before closing?" }, Ide.Messages.OrderBy(m => m));
            Assert.Equal(2, Ide.Run(() => main.EditorForms.Count));

            // The file answered No is no longer asked about; the other is saved and both close.
            Ide.Messages.Clear();
            // Only one question comes this time, so the single Yes goes to the file that answered
            // Cancel before.
            Ide.Answer("Yes");
            Ide.Menu("Menu_File_Close_all_Click");
            Assert.Empty(Ide.Run(() => main.EditorForms));
            // savedA tells which file was asked and saved. If closeA was asked, a holds "xA\r\n"
            // and b keeps "B\r\n"; otherwise a keeps "A\r\n" and b holds "yB\r\n".
            bool savedA = Ide.Messages.Single().Contains("closeA");
            Assert.Equal(savedA ? "xA\r\n" : "A\r\n", File.ReadAllText(a));
            Assert.Equal(savedA ? "B\r\n" : "yB\r\n", File.ReadAllText(b));

            // A recent file opens again from its menu item, and its tab's close box closes it.
            Ide.Run(() => main.recentFilesToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().First(item => item.Text == a).PerformClick());
            Assert.Equal(a, Ide.Run(() => main.EditorForms.Single().FilePathName));
            Ide.Run(() =>
            {
                // Gets the close box of tab 0 by reflection and clicks 4 pixels inside its corner,
                // which is enough to close that tab's editor.
                var close = (System.Drawing.Rectangle)typeof(TabControlX).GetMethod("getCloseRectangle", Private).Invoke(main.MdiTabControl, new object[] { 0 });
                typeof(Control).GetMethod("OnMouseClick", Private).Invoke(main.MdiTabControl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, close.X + 4, close.Y + 4, 0) });
            });
            Assert.Empty(Ide.Run(() => main.EditorForms));

            // A recent file gone from the disk is asked about; Ignore opens nothing.
            File.Delete(b);
            Ide.Messages.Clear();
            Ide.Answer("Ignore");
            Ide.Run(() => main.recentFilesToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().First(item => item.Text == b).PerformClick());
            // The question quotes the missing path; Ignore leaves no editor open.
            Assert.Equal("File does not exist: " + b, Ide.Messages.Single());
            Assert.Empty(Ide.Run(() => main.EditorForms));
            CloseAll();
        }

        [Fact]
        public void CommentBlockAndUncommentBlockWorkOnWholeLines()
        {
            VenomIdeMDI main = Main;
            // The lines start at 0, 9, 19 and 29.
            const string code = "To Main\r\n  x := 1\r\n  y := 2\r\nEnd\r\n";
            EditorForm ef = Ide.Open(Ide.Write("comment.vnm", code));
            // From inside line 2 to the start of line 4: lines 2 and 3.
            Ide.Run(() =>
            {
                ef.Editor.SelectionStart = 12;
                ef.Editor.SelectionEnd = 29;
            });
            Ide.Menu("commentBlockToolStripMenuItem_Click");
            Assert.Equal("To Main\r\n;  x := 1\r\n;  y := 2\r\nEnd\r\n", Ide.Run(() => ef.Editor.Text));
            Assert.Equal(VenomStyleLexer.COMMENT_STYLE, Ide.Run(() => ef.Editor.GetStyleAt(20)));

            // One undo takes the whole block back.
            Ide.Menu("undoToolStripMenuItem_Click");
            Assert.Equal(code, Ide.Run(() => ef.Editor.Text));
            Ide.Menu("redoToolStripMenuItem_Click");
            Ide.Run(() =>
            {
                ef.Editor.SelectionStart = 12;
                ef.Editor.SelectionEnd = 25;
            });
            // UnCommentButton removes the leading ';' from both lines.
            Ide.Menu("UnCommentButton_Click");
            Assert.Equal(code, Ide.Run(() => ef.Editor.Text));

            // On the last line, without a line end.
            Ide.Run(() =>
            {
                // Position 4 is the end of "b", on a last line that has no line end.
                ef.Editor.Text = "a\r\nb";
                ef.Editor.GotoPosition(4);
            });
            // With no selection, CommentButton comments only the caret's line, the same as the
            // menu's block command does.
            Ide.Menu("CommentButton_Click");
            Assert.Equal("a\r\n;b", Ide.Run(() => ef.Editor.Text));
            CloseAll();
        }

        [Fact]
        public void GoToLineMovesTheCaretToTheLineAsked()
        {
            VenomIdeMDI main = Main;
            // The lines start at 0, 5, 10, 17 and 23; a fifth, empty line follows the last "\r\n".
            EditorForm ef = Ide.Open(Ide.Write("goto.vnm", "one\r\ntwo\r\nthree\r\nfour\r\n"));
            // Queued before the handler, because that handler shows the dialog modally and waits
            // for it.
            Ide.Answer<GoToLineDialog>(dialog =>
            {
                dialog.LineNumberBox.Text = "3";
                dialog.AcceptButton.PerformClick();
            });
            Ide.Menu("gotoLineToolStripMenuItem_Click");
            Assert.Equal(3, Ide.Run(() => ef.CurrentLine));
            Assert.Equal(10, Ide.Run(() => ef.Editor.CurrentPosition));
            Assert.Equal("Line 3, Col 1", Ide.Run(() => main.LineColToolStripStatusLabel.Text));

            // A line past the end goes to the end.
            Ide.Answer<GoToLineDialog>(dialog =>
            {
                dialog.LineNumberBox.Text = "99";
                dialog.AcceptButton.PerformClick();
            });
            Ide.Menu("gotoLineToolStripMenuItem_Click");
            Assert.Equal(5, Ide.Run(() => ef.CurrentLine));
            CloseAll();
        }

        [Fact]
        public void HighlightingStylesKeywordsNumbersStringsCommentsAndEmbeddedText()
        {
            VenomIdeMDI main = Main;
            const string code = "; note\r\nClass Box\r\nTo Main\r\n  Local t := New Timer\r\n  s := \"hi\" + 'x'\r\n" +
                                "  x := $1F + 12 + %101\r\n  Print Length\r\n  e := <<<:\r\nraw text\r\n>>>\r\nEnd\r\n";
            EditorForm ef = Ide.Open(Ide.Write("styles.vnm", code));
            // Reads the style at the word's first place in the original code, so it holds only
            // until the text changes.
            Func<string, int> styleOf = word => Ide.Run(() => ef.Editor.GetStyleAt(code.IndexOf(word)));
            Assert.Equal(VenomStyleLexer.COMMENT_STYLE, styleOf("note"));
            Assert.Equal(VenomStyleLexer.VENOM_KEYWORD_STYLE, styleOf("Class"));
            // A class's own name after Class keeps the default style; only a name that follows
            // New, as Timer does, gets the class style.
            Assert.Equal(VenomStyleLexer.STYLE_DEFAULT, styleOf("Box"));
            Assert.Equal(VenomStyleLexer.VENOM_KEYWORD_STYLE, styleOf("Local"));
            Assert.Equal(VenomStyleLexer.VENOM_CLASS_STYLE, styleOf("Timer"));
            Assert.Equal(VenomStyleLexer.SYMBOL_STYLE, styleOf(":="));
            Assert.Equal(VenomStyleLexer.QUOTE_STYLE, styleOf("hi"));
            Assert.Equal(VenomStyleLexer.QUOTE_STYLE, styleOf("'x'"));
            // Checks the digits after '$' and '%', not the sign characters themselves.
            Assert.Equal(VenomStyleLexer.NUMBER_STYLE, styleOf("1F"));
            Assert.Equal(VenomStyleLexer.NUMBER_STYLE, styleOf("12"));
            Assert.Equal(VenomStyleLexer.NUMBER_STYLE, styleOf("101"));
            Assert.Equal(VenomStyleLexer.VENOM_MESSAGE_STYLE, styleOf("Length"));
            Assert.Equal(VenomStyleLexer.EMBEDDED_TEXT_STYLE, styleOf("raw"));

            // An edit restyles from its line on: a ';' makes the rest of the line a comment.
            Ide.Run(() => ef.Editor.InsertText(code.IndexOf("x :="), ";"));
            // The inserted ';' moves later text on by one, hence the +1. The rest of the edited
            // line turns comment, while Print on the next line keeps its keyword style.
            Assert.Equal(VenomStyleLexer.COMMENT_STYLE, Ide.Run(() => ef.Editor.GetStyleAt(code.IndexOf("12") + 1)));
            Assert.Equal(VenomStyleLexer.VENOM_KEYWORD_STYLE, Ide.Run(() => ef.Editor.GetStyleAt(code.IndexOf("Print") + 1)));
            CloseAll();
        }

        [Fact]
        public void AFileChangedOutsideIsReloadedOrIgnored()
        {
            VenomIdeMDI main = Main;
            string path = Ide.Write("outside.vnm", "One\r\n");
            EditorForm ef = Ide.Open(path);
            // Each call sets the file's write time further ahead (5, 10, then 15 seconds), so
            // every change is newer than the one before it.
            Action<string, int> changeOutside = (text, seconds) =>
            {
                File.WriteAllText(path, text);
                File.SetLastWriteTime(path, DateTime.Now.AddSeconds(seconds));
            };

            Ide.Messages.Clear();
            Ide.Answer("Yes");
            changeOutside("Two\r\n", 5);
            // Polled, because the IDE notices the change on its own schedule rather than during
            // this call.
            Ide.WaitFor(() => ef.Editor.Text == "Two\r\n", what: "the reload");
            Assert.StartsWith("The file " + path + " has been modified outside VenomIDE.", Ide.Messages.Single());
            // Reloading leaves the editor unmodified.
            Assert.False(Ide.Run(() => ef.ModifiedSinceSave));

            // Declined, the text stays and the same change is not reported again.
            Ide.Answer("No");
            changeOutside("Three\r\n", 10);
            // Waits for the second question and then gives the IDE time to ask again; the count
            // staying at 2 shows the same change is not reported twice.
            Ide.WaitFor(() => Ide.Messages.Count == 2, what: "the question");
            Thread.Sleep(2500);
            Assert.Equal(2, Ide.Messages.Count);
            Assert.Equal("Two\r\n", Ide.Run(() => ef.Editor.Text));

            // A file set to load outside changes does so without asking.
            Ide.Run(() => ef.sourceCode.AutoLoadExternalMods = true);
            changeOutside("Four\r\n", 15);
            Ide.WaitFor(() => ef.Editor.Text == "Four\r\n", what: "the silent reload");
            // Still 2: the silent reload showed no message.
            Assert.Equal(2, Ide.Messages.Count);
            CloseAll();
        }

        [Fact]
        public void UndoGroupsEditsAndAsksBeforeUndoingSavedText()
        {
            VenomIdeMDI main = Main;
            EditorForm ef = Ide.Open(Ide.Write("undo.vnm", "abc\r\n"));
            // A range's new text (a delete and an insert) is undone in one step, back to the save point.
            Ide.Run(() => ef.Editor.GetRange(0, 3).Text = "xyz");
            Ide.Menu("undoToolStripMenuItem_Click");
            Assert.Equal("abc\r\n", Ide.Run(() => ef.Editor.Text));
            Assert.False(Ide.Run(() => ef.ModifiedSinceSave));
            Assert.Equal("undo.vnm", Ide.Run(() => ef.MyTabPage.Text));
            Ide.Menu("redoToolStripMenuItem_Click");
            Assert.Equal("xyz\r\n", Ide.Run(() => ef.Editor.Text));
            Ide.Menu("Menu_File_Save_Click");

            Ide.Messages.Clear();
            // Undoing past the save point asks first; Cancel keeps the saved text.
            Ide.Answer("Cancel");
            Ide.Menu("undoToolStripMenuItem_Click");
            Assert.Contains("undo changes that have been saved", Ide.Messages.Single());
            Assert.Equal("xyz\r\n", Ide.Run(() => ef.Editor.Text));
            Ide.Answer("OK");
            Ide.Menu("undoToolStripMenuItem_Click");
            Assert.Equal("abc\r\n", Ide.Run(() => ef.Editor.Text));
            // Going back past the save point leaves the editor modified.
            Assert.True(Ide.Run(() => ef.ModifiedSinceSave));

            // A new edit drops what could be redone, and with it the way back to the saved text.
            Ide.Run(() => ef.Editor.InsertText(0, "q"));
            Assert.False(Ide.Run(() => ef.Editor.CanRedo));
            // Undoing "q" returns to "abc\r\n", which is not the saved "xyz\r\n", so the editor
            // stays modified.
            Ide.Menu("undoToolStripMenuItem_Click");
            Assert.True(Ide.Run(() => ef.ModifiedSinceSave));

            // Nothing is undone in a read-only file.
            Ide.Run(() => ef.ReadOnly = true);
            Ide.Menu("undoToolStripMenuItem_Click");
            Assert.Equal("abc\r\n", Ide.Run(() => ef.Editor.Text));
            CloseAll();
        }

        [Fact]
        public void PasteOffersToTurnTabsIntoSpacesAndEndsLinesWithCrlf()
        {
            VenomIdeMDI main = Main;
            // An empty file, so the paste result is the editor's whole text.
            EditorForm ef = Ide.Open(Ide.Write("paste.vnm", ""));
            Ide.Run(() =>
            {
                // With spaces in place of tabs and a width of 4, the pasted "a\tb" becomes "a"
                // plus four spaces plus "b", and the "\n" becomes "\r\n".
                ef.Editor.UseTabs = false;
                ef.Editor.TabWidth = 4;
                Clipboard.SetText("a\tb\nc");
            });
            Ide.Answer("Yes");
            Ide.Menu("pasteToolStripMenuItem_Click");
            Assert.Equal("a    b\r\nc", Ide.Run(() => ef.Editor.Text));
            // No answer is left in the queue, so the question was asked and took the Yes.
            Assert.Equal(0, Ide.PendingAnswers);

            // Cancel pastes nothing; with tabs on, nothing is asked.
            Ide.Run(() => Clipboard.SetText("\t"));
            Ide.Answer("Cancel");
            Ide.Menu("pasteToolStripMenuItem_Click");
            Assert.Equal("a    b\r\nc", Ide.Run(() => ef.Editor.Text));
            Ide.Run(() => ef.Editor.UseTabs = true);
            // With tabs on, nothing is asked and the tab is pasted as it is.
            Ide.Menu("pasteToolStripMenuItem_Click");
            Assert.Equal("a    b\r\nc\t", Ide.Run(() => ef.Editor.Text));
            CloseAll();
        }

        [Fact]
        public void ErrorNavigationLandsOnTheLinesAndMarksThem()
        {
            VenomIdeMDI main = Main;
            EditorForm ef = Ide.Open(Ide.Write("nav.vnm", "one\r\ntwo\r\nthree\r\nfour\r\n"));
            // True when the navigation-target indicator's bit is set at that position.
            Func<int, bool> marked = position => Ide.Run(() => (ef.Editor.IndicatorAllOnFor(position) & 1u << (int)IndicatorTypes.NavigationTarget) != 0);
            // Given 2 and 3, the caret goes to position 5, the start of "two". The mark covers
            // positions 5 to 15, through "three", but not 4 or 17.
            Ide.Run(() => ef.GoToLineAndHighlight(new ErrorInformation(2, 3) { FileName = "nav.vnm" }));
            Assert.Equal(5, Ide.Run(() => ef.Editor.CurrentPosition));
            Assert.False(marked(4));
            Assert.True(marked(5) && marked(15));
            Assert.False(marked(17));

            // The next target takes the place of the last.
            Ide.Run(() => ef.GoToLineAndHighlight(new ErrorInformation(4, 4) { FileName = "nav.vnm" }));
            Assert.False(marked(5));
            Assert.True(marked(17));
            Assert.Equal(4, Ide.Run(() => ef.CurrentLine));
            CloseAll();
        }

        [Fact]
        public void ARestoredEditorOpensAtItsSavedLine()
        {
            VenomIdeMDI main = Main;
            string path = Ide.Write("restore.vnm", "one\r\ntwo\r\nthree\r\nfour\r\n");
            EditorForm ef = Ide.Open(path);
            // Ide.Close closes the window as a user would, which saves the editor's line. The
            // settings are reset only before each test, so the next Main starts an IDE that
            // restores the editor.
            Ide.Run(() => ef.GotoLine(3));
            Ide.Close();
            main = Main;
            EditorForm restored = Ide.Run(() => main.EditFormFromPath(path));
            Assert.Equal(3, Ide.Run(() => restored.CurrentLine));
            CloseAll();
        }
    }
}
