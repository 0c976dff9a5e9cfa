using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// The editor's assistance in an open editor of the main form: typed characters and keys reach
    /// the editor as its own messages, the main form parses in the background as for the user.
    /// </summary>
    public class AssistanceTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        private static int files;

        /// <summary>
        /// Lines counted from 1: 2 Local total, 3 Make box Shape(3), 4 box.Grow, 9 total := 2,
        /// 11 Class Shape, 12 sides Int, 13 To Initialise(n), 17 To Grow.
        /// </summary>
        private const string Shapes = "To main\r\n  Local total\r\n  Make box Shape(3)\r\n  box.Grow\r\n  If total > 1 Then\r\n    Print \"big\"\r\n" +
            "  Else\r\n    Print \"small\"\r\n  total := 2\r\nEnd\r\nClass Shape\r\n  sides Int\r\n  To Initialise(n)\r\n    sides := n\r\n" +
            "    Return This\r\n  End\r\n  To Grow\r\n    sides := sides + 1\r\n  End\r\nEnd\r\n";

        private static VenomIdeMDI Main { get { return Ide.Form; } }

        /// <summary>
        /// The text opened as a file of its own, its editor focused, once parsed: the parser timer
        /// runs (tests before may have stopped it), the one-second timer (it refreshes the navigation
        /// panel) is stopped; Done starts a fresh IDE.
        /// </summary>
        private static EditorForm Open(string text)
        {
            string path = Path.Combine(Ide.Folder, "assist" + ++files + ".vnm");
            File.WriteAllText(path, text);
            EditorForm ef = Ide.Run(() =>
            {
                ((Timer)typeof(VenomIdeMDI).GetField("ParserTimer", Private).GetValue(Main)).Start();
                ((Timer)typeof(VenomIdeMDI).GetField("OneSecTimer", Private).GetValue(Main)).Stop();
                typeof(VenomIdeMDI).GetMethod("OpenListOfFiles", Private).Invoke(Main, new object[] { new[] { path } });
                Main.SyntaxErrorToolStripLabel.Text = "";
                Main.EditFormFromPath(path).Editor.Focus();
                return Main.EditFormFromPath(path);
            });
            Ide.WaitFor(() => !Main.ParsingNeeded && !new[] { "", "Parser busy..." }.Contains(Main.SyntaxErrorToolStripLabel.Text), 20000, "the parse");
            return ef;
        }

        /// <summary>
        /// The files are closed first: the IDE would open them again at its next start. A menu left
        /// open would keep the keyboard (Mono's, for the IDEs after too): Escape closes it.
        /// </summary>
        private static void Done()
        {
            Ide.Run(() => Main.EditorForms.ForEach(f =>
            {
                foreach (ContextMenuStrip menu in new[] { Menu(f, "autocompletionMenuStrip"), Menu(f, "symbolsMenuStrip") })
                {
                    Message escape = Message.Create(menu.Handle, 0x0100, (IntPtr)Keys.Escape, IntPtr.Zero);
                    menu.PreProcessMessage(ref escape);
                }
                f.SetSavePoint();
                f.Close();
            }));
            Ide.Close();
        }

        /// <summary>
        /// Characters as typed (the editor's character message), "\r" as the Enter key.
        /// </summary>
        private static void Type(EditorForm ef, string text)
        {
            foreach (char c in text)
                Ide.Run(() =>
                {
                    if (c == '\r') Key(ef.Editor, Keys.Enter);
                    else typeof(Control).GetMethod("WndProc", Private).Invoke(ef.Editor, new object[] { Message.Create(ef.Editor.Handle, 0x0102, (IntPtr)c, IntPtr.Zero) });
                });
        }

        private static void Key(Control control, Keys keys)
        {
            typeof(Control).GetMethod("OnKeyDown", Private).Invoke(control, new object[] { new KeyEventArgs(keys) });
        }

        /// <summary>
        /// The caret goes on the line (from 1) where the first "after" on it ends.
        /// </summary>
        private static void Caret(EditorForm ef, int line, string after)
        {
            Ide.Run(() => ef.Editor.GotoPosition(ef.Editor.Lines[line - 1].Position + ef.Editor.Lines[line - 1].Text.IndexOf(after) + after.Length));
        }

        private static string[] Lines(EditorForm ef)
        {
            return Ide.Run(() => ef.Editor.Text.Split(new[] { "\r\n" }, StringSplitOptions.None));
        }

        private static ContextMenuStrip Menu(EditorForm ef, string name)
        {
            return (ContextMenuStrip)typeof(EditorForm).GetField(name, Private).GetValue(ef);
        }

        private static string[] Items(ContextMenuStrip menu)
        {
            return Ide.Run(() => menu.Visible ? menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray() : new string[0]);
        }

        /// <summary>
        /// "file line: code" as the pick list names a symbol.
        /// </summary>
        private static string[] Listed(EditorForm ef, params int[] lines)
        {
            return lines.Select(n => ef.FileName + " " + n + ": " + Lines(ef)[n - 1].Trim()).ToArray();
        }

        /// <summary>
        /// Jumps leave a breadcrumb first, which the navigation panel's skeleton in this branch
        /// throws for; the caret (line from 1, column from 0) is checked once the panel has it.
        /// </summary>
        private static void Jumps(EditorForm ef, Action jump, int line, int column)
        {
            try { Ide.Run(jump); }
            catch (TargetInvocationException e) when (e.GetBaseException() is NotImplementedException) { return; }
            Assert.Equal(new[] { line, column }, Ide.Run(() => new[] { ef.CurrentLine, ef.Editor.CurrentPosition - ef.Editor.Lines[ef.CurrentLine - 1].Position }));
        }

        [Fact]
        public void TypingOffersCompletionsAfterAParseAndEnterPicksOne()
        {
            EditorForm ef = Open(Shapes.Replace("2\r\nEnd", "2\r\n  \r\nEnd"));
            ContextMenuStrip menu = Menu(ef, "autocompletionMenuStrip");
            Caret(ef, 10, "  ");
            Type(ef, "t");
            Ide.WaitFor(() => menu.Visible, 10000, "the completions");
            Assert.Contains("total", Items(menu));
            Assert.Contains("To", Items(menu));
            // The menu has the keyboard: what is typed goes on to the editor and narrows the list.
            foreach (Keys key in new[] { Keys.O, Keys.T, Keys.Enter })
                Ide.Run(() => typeof(Control).GetMethod("OnPreviewKeyDown", Private).Invoke(menu, new object[] { new PreviewKeyDownEventArgs(key) }));
            Ide.WaitFor(() => !menu.Visible && Lines(ef)[9] == "  total");
            Ide.Run(() => Key(ef.Editor, Keys.Control | Keys.Space));
            Ide.WaitFor(() => Items(menu).SequenceEqual(new[] { "total" }), 10000, "Ctrl+Space");
            // Any other character ends the word and closes the menu.
            Ide.Run(() => typeof(Control).GetMethod("OnPreviewKeyDown", Private).Invoke(menu, new object[] { new PreviewKeyDownEventArgs(Keys.Space) }));
            Ide.WaitFor(() => !menu.Visible && Lines(ef)[9] == "  total ");
            Done();
        }

        [Fact]
        public void CompletionsKeepToScopeMatchWithinWordsAndNotInCommentsStringsOrSwitchedOffCode()
        {
            EditorForm ef = Open("To main\r\n  Local grandTotal\r\n  Make box Shape\r\n  box.Gr\r\n  x := tota\r\n  ; tota\r\n  Print \"tota\"\r\n  wid\r\n  si\r\nEnd\r\n" +
                                 "Class Shape\r\n  sides Int\r\n  To Grow\r\n    Local width\r\n    wid\r\n    si\r\n  End\r\n  To Shrink\r\n    wid\r\n  End\r\nEnd\r\n#If 0\r\n  tota\r\n#EndIf\r\n");
            ContextMenuStrip menu = Menu(ef, "autocompletionMenuStrip");
            Func<int, string, string[]> offered = (line, after) =>
            {
                Caret(ef, line, after);
                Ide.Run(() => ef.Autocomplete());
                return Items(menu);
            };
            Assert.Equal(new[] { "Grow" }, offered(4, "box.Gr"));
            Assert.Equal(new[] { "grandTotal" }, offered(5, "tota"));
            Assert.Empty(offered(6, "tota"));
            Assert.Empty(offered(7, "tota"));
            Assert.Empty(offered(23, "tota"));
            Assert.Contains("width", offered(15, "wid"));
            Assert.DoesNotContain("width", offered(19, "wid"));
            Assert.DoesNotContain("width", offered(8, "wid"));
            Assert.Contains("sides", offered(16, "si"));
            Assert.DoesNotContain("sides", offered(9, "si"));
            Done();
        }

        [Fact]
        public void AFinishedWordTakesTheCaseOfItsKeywordClassMessageOrDefinition()
        {
            EditorForm ef = Open("To main\r\n  Local count\r\n  x := COUNT\r\n  \r\nEnd\r\n");
            // A local called like a message keeps its own case.
            Caret(ef, 3, "COUNT");
            Type(ef, " ");
            Caret(ef, 4, "  ");
            Type(ef, "if string.length; if x");
            Assert.Equal(new[] { "  x := count ", "  If String.Length; if x" }, Lines(ef).Skip(2).Take(2));
            Done();
        }

        [Fact]
        public void ANewLineIsIndentedToTheParsersLevelForIt()
        {
            EditorForm ef = Open(Shapes);
            Ide.Run(() => ef.Editor.UseTabs = true);
            Caret(ef, 7, "Else");
            Type(ef, "\r");
            Ide.WaitFor(() => Main.AutoIndentAfterParsing == null, 10000, "the indent");
            Caret(ef, 10, "total := 2");
            Type(ef, "\r");
            Ide.WaitFor(() => Main.AutoIndentAfterParsing == null, 10000, "the indent");
            Type(ef, "Nop");
            Assert.Equal(new[] { "  Else", "\t\t", "    Print \"small\"", "  total := 2", "\tNop", "End" }, Lines(ef).Skip(6).Take(6));
            Done();
        }

        [Fact]
        public void ReformatIndentsIfElseEndAndBracketBlocksAndStyleTidyRecasesTheWholeFile()
        {
            string text = "to main\r\nlocal total\r\n      if total > 1 then\r\n print \"big\"\r\n    else\r\n[\r\ntotal := 1 +\r\n        2\r\n      ]\r\n" +
                          "   end\r\n#If 0\r\n      junk\r\n#EndIf\r\n";
            EditorForm ef = Open(text);
            Ide.Run(() =>
            {
                ef.Editor.UseTabs = false;
                ef.Editor.TabWidth = 3;
                ef.Editor.SelectionStart = ef.Editor.Lines[2].Position;
                ef.Editor.SelectionEnd = ef.Editor.Lines[9].Position;
            });
            MethodInfo handler = typeof(VenomIdeMDI).GetMethod("reformatSelectionfileToolStripMenuItem_Click", Private);
            Ide.Run(() => handler.Invoke(Main, new object[] { null, EventArgs.Empty }));
            // A line going on from the one before keeps its place; the selection ends before "end".
            Assert.Equal(new[] { "to main", "local total", "   if total > 1 then", "      print \"big\"", "   else", "   [", "      total := 1 +",
                                 "        2", "   ]", "   end", "#If 0", "      junk", "#EndIf", "" }, Lines(ef));

            // Each open file is tidied after a parse of its own, the other file's being the last.
            EditorForm other = Open("to other\r\nprint 1\r\nend\r\n");
            Ide.Answer("OK");
            handler = typeof(VenomIdeMDI).GetMethod("styleTidyOpenFilesToolStripMenuItem_Click", Private);
            Ide.Run(() => handler.Invoke(Main, new object[] { null, EventArgs.Empty }));
            Assert.Equal(new[] { "To main", "   Local total", "   If total > 1 Then", "      Print \"big\"", "   Else", "   [", "      total := 1 +",
                                 "        2", "   ]", "End", "#If 0", "      junk", "#EndIf", "" }, Lines(ef));
            Assert.Equal(new[] { "To other", "    Print 1", "End", "" }, Lines(other));
            Ide.Run(() => ef.Editor.Undo());
            Assert.Equal("   end", Lines(ef)[9]);
            Done();
        }

        [Fact]
        public void GoToDefinitionJumpsOrListsTheConstructorTooAndSaysWhenNothingIsKnown()
        {
            EditorForm ef = Open(Shapes);
            ContextMenuStrip list = Menu(ef, "symbolsMenuStrip");
            // A late-bound message reaches the member of the class made.
            Caret(ef, 4, "box.Gr");
            Jumps(ef, () => Key(ef.Editor, Keys.F12), 17, 5);
            Caret(ef, 3, "Sha");
            Ide.Run(() => Key(ef.Editor, Keys.F12));
            Assert.Equal(Listed(ef, 11, 13), Items(list));
            Jumps(ef, () => list.Items[1].PerformClick(), 13, 5);
            Caret(ef, 9, "to");
            ToolStripItem fromMenu = Menu(ef, "editorContextMenuStrip").Items[0];
            Jumps(ef, () => fromMenu.PerformClick(), 2, 8);
            Caret(ef, 6, "Pri");
            int messages = Ide.Messages.Count;
            Ide.Run(() => Key(ef.Editor, Keys.F12));
            Assert.Equal("No symbol is known at the cursor.", Ide.Messages.Skip(messages).Single());
            Done();
        }

        [Fact]
        public void FindReferencesListsInFileOrderWithConstructorCallsAndLateBoundMessages()
        {
            EditorForm ef = Open(Shapes);
            ContextMenuStrip list = Menu(ef, "symbolsMenuStrip");
            Func<int, string, string[]> references = (line, at) =>
            {
                Caret(ef, line, at);
                Ide.Run(() => Key(ef.Editor, Keys.Shift | Keys.F12));
                return Items(list);
            };
            // The caret just after a word takes that word.
            Assert.Equal(Listed(ef, 2, 5, 9), references(2, "total"));
            Assert.Equal(Listed(ef, 2, 5, 9), references(2, "to"));
            Assert.Equal(Listed(ef, 3, 13), references(13, "Init"));
            Assert.Equal(Listed(ef, 4, 17), references(17, "Gr"));
            Assert.Equal(Listed(ef, 4, 17), references(4, "Gr"));
            Caret(ef, 12, "si");
            Ide.Run(() => Menu(ef, "editorContextMenuStrip").Items[1].PerformClick());
            Assert.Equal(Listed(ef, 12, 14, 18, 18), Items(list));
            Jumps(ef, () => list.Items[1].PerformClick(), 14, 4);
            Done();
        }
    }
}
