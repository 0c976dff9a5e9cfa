/*
 * Tests drive the shared find dialog: the Search menu handlers show it, Term sets its search text
 * and flags, and Click presses its buttons on the UI thread. The dialog is not modal, so it is
 * reached through Ide.Form.FindDialogue, never answered through Ide.Answer. It acts on the active
 * editor, so Open and Activate wait until the editor is active. Selected reports the selection as
 * "start-end". CloseAll closes the dialog first, marks every editor saved, then closes all files
 * and restarts the parser timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// Find, replace and find in files, driven through the Search menu's handlers and the dialog's
    /// buttons.
    /// </summary>
    public class FindTests
    {
        /// <summary>
        /// The main window with its parser timer stopped (until CloseAll): parsing is not tested here.
        /// </summary>
        private static VenomIdeMDI Main => Ide.Quiet;

        private static FindDialog Dialog
        {
            // Read anew on each use from the main window; closing the dialog keeps the same
            // instance, as the last test checks.
            get { return Ide.Run(() => Ide.Form.FindDialogue); }
        }

        private static EditorForm Open(string name, string text)
        {
            EditorForm ef = Ide.Open(Ide.Write(name, text));
            Activate(ef);
            return ef;
        }

        private static void Activate(EditorForm ef)
        {
            Ide.Run(() => ef.Activate());
            // Activation can take effect later, so the test polls until the main window reports
            // this editor as active.
            Ide.WaitFor(() => Ide.Form.ActiveEditForm == ef, what: "the editor to become active");
        }

        private static void Click(Button button)
        {
            Ide.Run(() => button.PerformClick());
        }

        /// <summary>
        /// Sets the term and the flags, all others off.
        /// </summary>
        private static void Term(string term, params Func<FindDialog, CheckBox>[] flags)
        {
            // Each of the five boxes is ticked only if one of the given selectors returns it, so
            // Term("cat") clears them all; Highlight all is left as it was.
            FindDialog fd = Dialog;
            Ide.Run(() =>
            {
                fd.findTextBox.Text = term;
                foreach (CheckBox box in new[] { fd.matchCaseCheckBox, fd.wholeWordCheckBox, fd.wordStartCheckBox, fd.regExpCheckBox, fd.escapedCharsCheckBox })
                    box.Checked = flags.Any(flag => flag(fd) == box);
            });
        }

        private static string Selected(EditorForm ef)
        {
            return Ide.Run(() => ef.Editor.SelectionStart + "-" + ef.Editor.SelectionEnd);
        }

        private static void CloseAll()
        {
            Ide.Run(() =>
            {
                // Closing hides the dialog without disposing it, so the next test's menu call
                // shows the same dialog again.
                Ide.Form.FindDialogue.Close();
                Ide.Form.EditorForms.ForEach(ef => ef.SetSavePoint());
            });
            Ide.Menu("Menu_File_Close_all_Click");
            Ide.Resume();
        }

        [Fact]
        public void FindWithEachKindOfFlagSelectsTheMatchAndHighlightsAll()
        {
            VenomIdeMDI main = Main;
            // Lines start at 0, 9, 21, 38 and 49.
            EditorForm ef = Open("find.vnm", "To Main\r\n  cat := 1\r\n  Cat := concat\r\n\tx := cat\r\nEnd\r\n");
            Ide.Run(() => ef.Editor.GetRange(11, 14).Select());
            // The selected "cat" becomes the search text.
            Ide.Menu("findToolStripMenuItem_Click");
            FindDialog fd = Dialog;
            Assert.Equal("cat", Ide.Run(() => fd.findTextBox.Text));
            Assert.True(Ide.Run(() => fd.Visible && !fd.Modal && fd.Owner == main && !fd.replaceButton.Visible));

            // Next searches from the end of the selection (14); without Match case it finds Cat at
            // 23.
            Click(fd.findNextButton);
            Assert.Equal("23-26", Selected(ef));
            Term("cat", f => f.matchCaseCheckBox);
            Click(fd.findNextButton);
            Assert.Equal("33-36", Selected(ef));
            Term("cat", f => f.matchCaseCheckBox, f => f.wholeWordCheckBox);
            Click(fd.findNextButton);
            Assert.Equal("44-47", Selected(ef));
            Click(fd.findNextButton);
            // There is no later whole-word match, so the search does not wrap: the selection stays
            // and the status says not found.
            Assert.Equal("44-47", Selected(ef));
            Assert.Equal("\"cat\" not found", Ide.Run(() => fd.statusLabel.Text));
            Click(fd.findPreviousButton);
            // Going backward from 44, Match case rules out Cat at 23 and Whole word rules out 33,
            // so the search lands on 11.
            Assert.Equal("11-14", Selected(ef));
            Term("con", f => f.wordStartCheckBox);
            Click(fd.findNextButton);
            Assert.Equal("30-33", Selected(ef));
            Term("C.t", f => f.regExpCheckBox, f => f.matchCaseCheckBox);
            Click(fd.findPreviousButton);
            Assert.Equal("23-26", Selected(ef));
            Term(@"= 1\r\n", f => f.escapedCharsCheckBox);
            Click(fd.findPreviousButton);
            Assert.Equal("16-21", Selected(ef));

            Ide.Messages.Clear();
            Term("c(at", f => f.regExpCheckBox);
            // The broken pattern raises a message box, which the watcher answers itself because no
            // answer is queued; the selection stays.
            Click(fd.findNextButton);
            Assert.StartsWith("Regular expression failure", Ide.Messages.Single());
            Assert.Equal("16-21", Selected(ef));

            // A selection over a line end comes in escaped.
            Ide.Menu("findToolStripMenuItem_Click");
            Assert.Equal(@"= 1\r\n", Ide.Run(() => fd.findTextBox.Text));
            Assert.True(Ide.Run(() => fd.escapedCharsCheckBox.Checked));

            Term("cat");
            Ide.Run(() => fd.highlightAllCheckBox.Checked = true);
            Func<int, bool> lit = position => Ide.Run(() => (ef.Editor.IndicatorAllOnFor(position) & 1u << (int)IndicatorTypes.FindHighlightAll) != 0);
            // Only the characters inside each match are lit: 10, 14 and 30 lie outside every
            // match.
            Assert.Equal(new[] { 11, 13, 23, 33, 44 }, new[] { 10, 11, 13, 14, 23, 30, 33, 44 }.Where(lit));
            Term("cat", f => f.wholeWordCheckBox);
            Click(fd.findNextButton);
            // Whole word drops the match inside concat, so 33 is no longer lit.
            Assert.False(lit(33));
            Click(fd.closeButton);
            // Closing the dialog removes all highlights.
            Assert.False(lit(11));
            CloseAll();
        }

        [Fact]
        public void ReplaceDoesNotMatchItsOwnTextAndReplaceAllIsOneUndoStep()
        {
            VenomIdeMDI main = Main;
            EditorForm ef = Open("replace.vnm", "x 1 2\r\n");
            Ide.Menu("replaceToolStripMenuItem_Click");
            FindDialog fd = Dialog;
            Assert.True(Ide.Run(() => fd.Text == "Replace" && fd.replaceButton.Visible));
            Term(@"\d+", f => f.regExpCheckBox);
            // "$0$0" writes each match twice.
            Ide.Run(() => fd.replaceTextBox.Text = "$0$0");
            Func<string> text = () => Ide.Run(() => ef.Editor.Text);

            // The first press finds, each further one replaces and finds the next.
            Click(fd.replaceButton);
            // The first press only finds; "1" lies at 2-3.
            Assert.Equal("2-3", Selected(ef));
            Click(fd.replaceButton);
            // The replacement makes "x 11 2", and the next match, "2", is now at 5-6.
            Assert.Equal("5-6", Selected(ef));
            Click(fd.replaceButton);
            Click(fd.replaceButton);
            // The search goes on after the inserted "11" and "22", so those are not matched again.
            Assert.Equal("x 11 22\r\n", text());
            Assert.Equal("\"\\d+\" not found", Ide.Run(() => fd.statusLabel.Text));
            Ide.Run(() => ef.Editor.Undo());
            // Undo takes back only the last single replace.
            Assert.Equal("x 11 2\r\n", text());

            Ide.Run(() => ef.Editor.Text = "cat\r\ncat\r\ncat\r\ncat\r\n");
            Term("CAT");
            Ide.Run(() => fd.replaceTextBox.Text = @"a\tb");
            Ide.Run(() => fd.linesRadioButton.Checked = true);
            Ide.Run(() => { fd.firstLineTextBox.Text = "2"; fd.lastLineTextBox.Text = "3"; });
            Click(fd.replaceAllButton);
            Assert.Equal("cat\r\na\\tb\r\na\\tb\r\ncat\r\n", text());
            Assert.Equal("2 replaced", Ide.Run(() => fd.statusLabel.Text));
            Ide.Run(() => ef.Editor.Undo());
            // One Undo takes back both replacements.
            Assert.Equal("cat\r\ncat\r\ncat\r\ncat\r\n", text());

            Ide.Run(() => fd.escapedCharsCheckBox.Checked = true);
            Ide.Run(() => fd.selectionRadioButton.Checked = true);
            // Positions 2 to 13 hold whole matches at 5 and 10 only; the match at 0 starts before
            // 2.
            Ide.Run(() => ef.Editor.GetRange(2, 13).Select());
            Click(fd.replaceAllButton);
            Assert.Equal("cat\r\na\tb\r\na\tb\r\ncat\r\n", text());
            Ide.Run(() => ef.Editor.Undo());

            Ide.Messages.Clear();
            Ide.Run(() => fd.linesRadioButton.Checked = true);
            // An unreadable last-line field raises a message box, which the watcher answers.
            Ide.Run(() => fd.lastLineTextBox.Text = "last");
            Click(fd.replaceAllButton);
            Assert.StartsWith("Could not read the last line field", Ide.Messages.Single());
            Assert.Equal("cat\r\na\tb\r\na\tb\r\na\tb\r\n", text());
            Ide.Run(() => fd.wholeFileRadioButton.Checked = true);
            Click(fd.replaceAllButton);
            Assert.Equal("a\tb\r\na\tb\r\na\tb\r\na\tb\r\n", text());
            CloseAll();
        }

        [Fact]
        public void FindInFilesListsMatchesOfTheProjectOrOfTheOpenFiles()
        {
            VenomIdeMDI main = Main;
            File.WriteAllText(Path.Combine(Ide.Folder, "p1.vnm"), "To A\r\n  cat := 1\r\nEnd\r\n");
            File.WriteAllText(Path.Combine(Ide.Folder, "p2.vnm"), "To B\r\n\r\n\tx := Cat + cat\r\nEnd\r\n");
            string project = Path.Combine(Ide.Folder, "find.vpj");
            File.WriteAllText(project, "<?xml version=\"1.0\"?>\r\n<VenomProject><ProjectFiles><string>p1.vnm</string><string>p2.vnm</string></ProjectFiles></VenomProject>\r\n");
            // The path array is cast to object so it reaches OpenListOfFiles as one argument.
            Ide.Menu("OpenListOfFiles", (object)new[] { project });
            // The open file's text is searched, not what is on disk.
            EditorForm p1 = Open("p1.vnm", File.ReadAllText(Path.Combine(Ide.Folder, "p1.vnm")));
            Ide.Run(() => p1.Editor.InsertText(0, "; Cat\r\n"));
            Open("loose.vnm", "cat\r\n");

            Ide.Menu("findInFilesToolStripMenuItem_Click");
            FindDialog fd = Dialog;
            Assert.True(Ide.Run(() => fd.projectFilesRadioButton.Checked && fd.resultsListView.Visible && !fd.findNextButton.Visible));
            Term("cat");
            // Each row reads as "file|line|text", with the line number counted from 1 and the text
            // shown without its indent.
            Func<string[]> results = () => Ide.Run(() => fd.resultsListView.Items.Cast<ListViewItem>()
                .Select(item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))).ToArray());
            Click(fd.findAllButton);
            // Two matches on one line give two rows; loose.vnm is not in the project, so it is not
            // listed.
            Assert.Equal(new[] { "p1.vnm|1|; Cat", "p1.vnm|3|cat := 1", "p2.vnm|3|x := Cat + cat", "p2.vnm|3|x := Cat + cat" }, results());
            Assert.Equal("4 found in 2 file(s)", Ide.Run(() => fd.statusLabel.Text));

            Ide.Run(() => fd.openFilesRadioButton.Checked = true);
            Term("CAT", f => f.matchCaseCheckBox);
            Click(fd.findAllButton);
            Assert.Empty(results());
            Assert.Equal("\"CAT\" not found", Ide.Run(() => fd.statusLabel.Text));
            Term(@"^\s*cat", f => f.regExpCheckBox);
            Click(fd.findAllButton);
            // Only open files are searched, so p2.vnm is skipped; sorted, because their order is
            // not fixed.
            Assert.Equal(new[] { "loose.vnm|1|cat", "p1.vnm|3|cat := 1" }, results().OrderBy(r => r));
            CloseAll();
            // The project is closed after the editors, so the next test starts with no project.
            Ide.Menu("Menu_Project_Close_Click");
        }

        [Fact]
        public void DialogFollowsTheActiveEditorAndComesBackAfterClosing()
        {
            VenomIdeMDI main = Main;
            EditorForm first = Open("first.vnm", "cat\r\n"), second = Open("second.vnm", "x cat\r\n");
            Activate(first);
            Ide.Menu("findToolStripMenuItem_Click");
            FindDialog fd = Dialog;
            Term("cat");
            Ide.Run(() => fd.highlightAllCheckBox.Checked = true);
            Activate(second);
            // The highlight set while first was active is applied to second's match at 2 once
            // second becomes active.
            Assert.Equal(1u, Ide.Run(() => second.Editor.IndicatorAllOnFor(2)));
            Click(fd.findNextButton);
            Assert.Equal("2-5", Selected(second));
            // The other editor's selection is left untouched.
            Assert.Equal("0-0", Selected(first));

            Click(fd.closeButton);
            // Close hides the dialog; it is neither shown nor disposed.
            Assert.False(Ide.Run(() => fd.Visible || fd.IsDisposed));
            Ide.Menu("replaceToolStripMenuItem_Click");
            Assert.Same(fd, Dialog);
            Assert.True(Ide.Run(() => fd.Visible));
            CloseAll();
        }
    }
}
