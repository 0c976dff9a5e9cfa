/*
 * Tests the parser end to end: each test writes Venom source files and a project listing them,
 * opens the project in the main form, then reads back what the parse left. Parse and Reparse are
 * the entry points, and every check comes after them. Reparse waits until the ParsingNeeded flag
 * is cleared and the status label shows a final result. Form state is read through Ide.Run, and
 * then each test asserts on the symbol links, the syntax error list, the status text, editor
 * indicators or #If regions. Each test ends with Ide.Close or the Close all menu handler.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// Projects of closed files, opened in the main form and parsed by its parser timer and
    /// background worker, as the program does after a project is opened.
    /// </summary>
    public class ParserTests
    {
        /// <summary>
        /// Counts Parse calls across the class so that every project gets its own folder, never
        /// reusing one written earlier.
        /// </summary>
        private static int projects;

        private static VenomIdeMDI Main { get { return Ide.Form; } }

        /// <summary>
        /// Writes the files (name, text pairs; lines end in CR LF) and a project listing them, opens
        /// the project and waits for the parser timer to parse it.
        /// </summary>
        private static List<SourceCode> Parse(params string[] files)
        {
            // The counter is incremented before it is used, so the first call writes to project1,
            // the second to project2.
            string folder = Path.Combine(Ide.Folder, "project" + ++projects);
            Directory.CreateDirectory(folder);
            string list = "";
            // The arguments come as name, text pairs, so the step is 2: Parse("a.vnm", "...") runs
            // once with i = 0, and an odd count fails on files[i + 1].
            for (int i = 0; i < files.Length; i += 2)
            {
                // The test texts use bare \n, so "To main\nEnd\n" is written as "To
                // main\r\nEnd\r\n"; the expected line numbers count these lines from 1.
                File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1].Replace("\n", "\r\n"));
                list += "<string>" + files[i] + "</string>";
            }
            string vpj = Path.Combine(folder, "test.vpj");
            // Only the ProjectFiles element is written; the file names go in as string elements,
            // in argument order.
            File.WriteAllText(vpj, "<?xml version=\"1.0\"?><VenomProject><ProjectFiles>" + list + "</ProjectFiles></VenomProject>");
            VenomIdeMDI main = Main;
            Ide.Run(() =>
            {
                // The label is cleared before opening, so the wait in Reparse cannot be met by the
                // previous project's status text.
                main.SyntaxErrorToolStripLabel.Text = "";
                main.project = new VenomProject(main);
                main.project.Open(vpj);
            });
            // No parse is requested here. The wait relies on the parse that follows opening the
            // project.
            Reparse(false);
            // Tests index the returned list in the order the files were passed, for example
            // files[0] for a.vnm.
            return Ide.Run(() => main.project.SourceCodeList);
        }

        /// <summary>
        /// Waits until the parser timer has run a parse and the status bar shows its outcome.
        /// </summary>
        private static void Reparse(bool request = true)
        {
            VenomIdeMDI main = Main;
            // Clearing the label before raising the flag keeps the wait from ending on the status
            // of the parse before.
            if (request)
                Ide.Run(() =>
                {
                    main.SyntaxErrorToolStripLabel.Text = "";
                    main.ParsingNeeded = true;
                });
            // A parse counts as finished only when the flag is down and the label is neither empty
            // nor "Parser busy...". The wait gives up after 20000.
            Ide.WaitFor(() => !main.ParsingNeeded && !new[] { "", "Parser busy..." }.Contains(main.SyntaxErrorToolStripLabel.Text), 20000, "the parse");
        }

        private static object Private(string field)
        {
            // GetField returns null for an unknown name, so a misspelt field name ends in a
            // NullReferenceException from GetValue.
            return typeof(VenomIdeMDI).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Main);
        }

        private static string Status { get { return Ide.Run(() => Main.SyntaxErrorToolStripLabel.Text); } }

        /// <summary>
        /// "file:line message" for each error and warning.
        /// </summary>
        private static List<string> Errors()
        {
            // Each entry takes the form file name, ':', token line, space, message, for example
            // "a.vnm:8 Break used outside of loop.".
            return Ide.Run(() => Main.venomParser.Lex.SyntaxErrorList.Select(e => e.Token.SourceCode.FileName + ":" + e.Token.LineNumber + " " + e.Text).ToList());
        }

        private static SymbolReference Symbol(SourceCode sc, string name, int line)
        {
            // First throws if no symbol has both that identifier and that line; where several
            // match, the earliest in SymbolList is used.
            return sc.SymbolList.First(s => s.Identifier == name && s.LineNumber == line);
        }

        private static bool Defined(string name)
        {
            // A non-null global symbol shows that a procedure was defined, which is how the #If
            // tests tell which branches were kept.
            return Ide.Run(() => Main.venomParser.Lex.GlobalSymbol(name)) != null;
        }

        [Fact]
        public void SyntaxCheckReportsErrorsOnTheirLinesAndCountsThemInTheStatusBar()
        {
            List<SourceCode> files = Parse("a.vnm", "Class Shape\n  sides Int\n  To Grow\n    area := 3\n  End\nEnd\n" +
                           "To check(n)\n  Break\n  Select Case n\n    Case 1 Print \"one\"\n    Case 2, 1 Print \"two\"\n    Case 4 / 0 Print \"none\"\n  Print \"open\nEnd\n",
                  "b.vnm", "Print \"hi\"\nTo main\n  #If 1\n  check(1)\nEnd\n");
            Assert.Equal(new[]
            {
                "a.vnm:4 Undeclared Local, Member or Global variable used inside Class",
                "a.vnm:8 Break used outside of loop.",
                "a.vnm:11 Duplicate Case value.",
                "a.vnm:12 Division by zero.",
                "a.vnm:13 Unbalanced quotation mark",
                "b.vnm:1 Unenclosed code will execute during download",
                "b.vnm:6 Missing #EndIf? : 1",
            }, Errors());
            // Seven entries are listed, and the b.vnm:1 line about unenclosed code is the single
            // warning, leaving 6 errors.
            Assert.Equal("6 errors and 1 warnings", Status);
            Assert.Equal("Syntax error, line 11: Duplicate Case value.", Ide.Run(() => Main.venomParser.Lex.SyntaxErrorList[2].ToString()));
            // Each error's span carries its indicator in the file's open editor; a warning its own.
            Ide.Run(() =>
            {
                ScintillaNET.Scintilla a = files[0].EditorForm.Editor, b = files[1].EditorForm.Editor;
                int breakAt = a.Lines[7].Position + 2;
                // IndicatorAllOnFor returns a bit mask, so one indicator shows as 1 shifted left
                // by its number.
                Assert.Equal(1u << (int)IndicatorTypes.SyntaxError, a.IndicatorAllOnFor(breakAt));
                Assert.Equal(1u << (int)IndicatorTypes.SyntaxError, a.IndicatorAllOnFor(breakAt + 4));
                // "Break" is 5 characters long, so positions breakAt to breakAt + 4 are marked and
                // breakAt + 5 is not.
                Assert.Equal(0u, a.IndicatorAllOnFor(breakAt + 5));
                // Position 0 of b.vnm is the top-level Print that drew the warning.
                Assert.Equal(1u << (int)IndicatorTypes.Warning, b.IndicatorAllOnFor(0));
            });

            // A new, clean project replaces the error status with the no-errors text.
            Parse("c.vnm", "To main\nEnd\n");
            Assert.Equal("No errors detected", Status);
            Ide.Close();
        }

        [Fact]
        public void UsesAreLinkedToMembersInheritedMembersLocalsParametersProceduresAndMacros()
        {
            List<SourceCode> files = Parse(
                "a.vnm", "#Define LIMIT 10\nClass Animal\n  legs Int\n  Private secret Int\n  To Initialise\n    legs := 4\n    Return This\n  End\nEnd\n" +
                         "To helper(count)\n  Local total\n  total := count + LIMIT\n  Return total\nEnd\n",
                "b.vnm", "Class Dog : Animal\n  To Speak\n    Local n\n    n := legs + secret\n    Return n\n  End\nEnd\n" +
                         "To main\n  Make rex Dog\n  helper(LIMIT)\nEnd\n",
                "c.vnm", "Class Cat : Animal\n  To Purr\n    Base.1\n  End\n  tail Int\nEnd\n");
            Ide.Run(() =>
            {
                SourceCode a = files[0], b = files[1];
                SymbolReference animal = Symbol(a, "Animal", 2), dog = Symbol(b, "Dog", 1), legs = Symbol(a, "legs", 3);
                Assert.Same(legs, Symbol(a, "legs", 6).Definition);
                Assert.Same(legs, Symbol(b, "legs", 4).Definition);
                Assert.Same(Symbol(b, "n", 3), Symbol(b, "n", 4).Definition);
                Assert.Same(Symbol(b, "Speak", 2), Symbol(b, "n", 3).Scope);
                Assert.Same(Symbol(a, "total", 11), Symbol(a, "total", 12).Definition);
                Assert.Same(Symbol(a, "count", 10), Symbol(a, "count", 12).Definition);
                Assert.Equal(SymbolUsedAs.Parameter, Symbol(a, "count", 10).UsedAs);
                Assert.Same(Symbol(a, "helper", 10), Symbol(b, "helper", 10).Definition);
                Assert.Same(Symbol(a, "LIMIT", 1), Symbol(a, "LIMIT", 12).Definition);
                Assert.Same(Symbol(a, "LIMIT", 1), Symbol(b, "LIMIT", 10).Definition);
                Assert.Same(animal, dog.ClassData.BaseClassRef);
                Assert.Same(Symbol(a, "Initialise", 5), animal.ClassData.Constructor);
                Assert.Same(dog, Symbol(b, "Dog", 9).Definition);
                Assert.True(dog.ClassData.Instantiated);
                // A Private member of the base class is not seen from the derived class.
                Assert.Null(Symbol(b, "secret", 4).Definition);
                // After a Base send's bad message name, members go on into their own class.
                Assert.Same(Symbol(files[2], "Cat", 1), Symbol(files[2], "tail", 5).Scope);
                // The symbol map of a closed file: definitions with their source lines.
                Assert.Equal(new[] { "#Define LIMIT 10", "Class Animal", "legs Int", "Private secret Int", "To Initialise", "To helper(count)" },
                             a.NavigationNodeList().Select(nn => nn.Text));
                Assert.Equal(9, a.LineNumberFromPosition(Symbol(a, "helper", 10).Position));
            });
            Assert.Equal(new[] { "b.vnm:4 Undeclared Local, Member or Global variable used inside Class", "c.vnm:3 Expected Member name" }, Errors());
            Ide.Close();
        }

        [Fact]
        public void CodeWalkFromStartupOrInitAndMainDefinesTheGlobalsAssignedInReachedProcedures()
        {
            List<SourceCode> files = Parse("w.vnm", "To init\n  a := 1\nEnd\nTo main\n  b := 2\n  helper\nEnd\nTo helper\n  c := a + b\nEnd\nTo unused\n  d := c\nEnd\n");
            Ide.Run(() =>
            {
                SourceCode w = files[0];
                Assert.Same(Symbol(w, "a", 2), Symbol(w, "a", 9).Definition);
                Assert.Same(Symbol(w, "b", 5), Symbol(w, "b", 9).Definition);
                Assert.Same(Symbol(w, "c", 9), Symbol(w, "c", 12).Definition);
                // unused follows helper directly, yet is not reached.
                Assert.Null(Symbol(w, "d", 12).Definition);
            });

            files = Parse("s.vnm", "To init\n  y := 1\nEnd\nTo startup\n  x := y\nEnd\n");
            Ide.Run(() =>
            {
                // An assignment that itself defines a global is its own Definition.
                Assert.Same(Symbol(files[0], "x", 5), Symbol(files[0], "x", 5).Definition);
                // With startup present, the assignment to y in init gets no definition.
                Assert.Null(Symbol(files[0], "y", 2).Definition);
            });
            Ide.Close();
        }

        [Fact]
        public void MacrosExpandWithArgumentsAndInsideOtherMacrosUntilUndefined()
        {
            Parse("m.vnm", "#Define TWO 2\n#Define DOUBLE(x) (x) * TWO\n#Define QUAD(v) DOUBLE(v) * TWO\n#Define PICK(a, b) b\n" +
                           "#If (QUAD(1 + 2) = 12) And (PICK(\"a,b\", 7) = 7)\nTo nested\nEnd\n#EndIf\n" +
                           "#Undef TWO\n#If TWO\n#EndIf\n#Define LOOP LOOP + 1\n#If LOOP\n#EndIf\nTo after\nEnd\n");
            Assert.True(Defined("nested"));
            // after, defined past both errors, shows the parse goes on to the end of the file.
            Assert.True(Defined("after"));
            Assert.Equal(new[] { "m.vnm:10 Expected a value", "m.vnm:13 Macro LOOP used inside itself, in macro LOOP" }, Errors());
            Ide.Close();
        }

        [Fact]
        public void HashIfElIfAndElseKeepOnlyTheFirstTrueBranch()
        {
            // An #Else inside a switched-off branch stays off.
            EditorForm h = Parse("h.vnm", "#Define VERSION 3\n#If VERSION > 5\n#If 0\n#Else\nTo high\nEnd\n#EndIf\n#ElIf VERSION = 3\nTo three\n" +
                           "  #If 0\n  Break\n  #ElIf 1\n  Nop\n  #Else\n  Break\n  #EndIf\nEnd\n" +
                           "#ElIf 1\nTo later\nEnd\n#Else\nTo other\nEnd\n#EndIf\n#Else\n#EndIf\n")[0].EditorForm;
            Assert.True(Defined("three"));
            Assert.False(Defined("high") || Defined("later") || Defined("other"));
            Assert.Equal(new[] { "h.vnm:25 #Else without #If", "h.vnm:26 Unexpected #EndIf" }, Errors());
            // The switched-off lines (counted from 0, the end exclusive) form the editor's regions.
            Assert.Equal(new[] { "2-7", "10-11", "14-15", "18-23" },
                         Ide.Run(() => h.HashIfRegions.Select(r => r.StartLine + "-" + r.EndLine).ToArray()));
            Assert.Equal(VenomStyleLexer.HASHIFOFF_STYLE, Ide.Run(() => h.Editor.GetStyleAt(h.Editor.Lines[19].Position)));
            Ide.Close();
        }

        [Fact]
        public void EveryOperatorTheLexerMakesIsAccepted()
        {
            Parse("o.vnm", "To main(a, b, x)\n  Local t\n  t := a Mod b + (x << 2) - (x >> 1)\n  If a <> b Then t := Sqrt x\n" +
                           "  t := -x + Abs a - Inv b Div 2 * 3 / 4\n  t := a And b Or x Eor 1 AndAlso b OrElse x\n" +
                           "  t := (a >= b) + (a <= b) + (a > b) + (a < b) + (a = b) + a ^ 2\n" +
                           "  t := Sin x + Cos x + Tan x + Asin x + Acos x + Atan x + Exp x + Log x\n" +
                           "  t := Typeof x + (x As Int) + (x Is String) + (x IsFalse) + (x Has Length)\nEnd\n" +
                           "#If 1 << 4 >> 2 = 4\nTo shifted\nEnd\n#EndIf\n");
            Assert.Empty(Errors());
            Assert.Equal("No errors detected", Status);
            // 1 << 4 is 16 and 16 >> 2 is 4, so the #If is true and shifted is defined.
            Assert.True(Defined("shifted"));
            Ide.Close();
        }

        [Fact]
        public void FilesUsingMacrosOrBaseClassesOfAChangedFileAreMarkedForDownload()
        {
            List<SourceCode> files = Parse("base.vnm", "#Define SIZE 4\nClass Vehicle\n  v Int\nEnd\nTo tool\nEnd\n",
                                           "m.vnm", "To usesMacro\n  Local s\n  s := SIZE\nEnd\n",
                                           "k.vnm", "Class Car : Vehicle\n  w Int\nEnd\n",
                                           "p.vnm", "To callsTool\n  tool\nEnd\n");
            // Opening and parsing alone leave every file unmarked.
            Assert.False(Ide.Run(() => files.Any(f => f.NeedsDownloading)));

            // Marking base.vnm as changed stands in for an edit; the reparse then spreads the
            // mark.
            Ide.Run(() => files[0].NeedsDownloading = true);
            Reparse();
            // m.vnm uses SIZE and k.vnm derives from Vehicle, so both are marked. p.vnm only calls
            // tool and stays unmarked.
            Assert.Equal(new[] { true, true, true, false }, Ide.Run(() => files.Select(f => f.NeedsDownloading).ToArray()));
            Ide.Close();
        }

        [Fact]
        public void AnEditorRestoredAtStartIsParsedWithoutAnEdit()
        {
            string path = Ide.Write("restored.vnm", "Class Helper\r\nEnd\r\nTo main\r\nEnd\r\n");
            Ide.Open(path);
            Reparse(false);
            Ide.Close();
            // Main and the editor are looked up only after Ide.Close, so the checks apply to the
            // form and editor present after closing.
            VenomIdeMDI main = Main;
            SourceCode restored = Ide.Run(() => main.EditFormFromPath(path).sourceCode);
            TreeView map = T.Get<TreeView>(main.navPanel, "mapTreeView");
            // The map holds one root node, and its children list the file's definitions.
            Ide.WaitFor(() => map.Nodes.Count == 1, 20000, "the map");
            Assert.Equal(new[] { "Class Helper", "To main" }, Ide.Run(() => map.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text)));
            Assert.Contains(Ide.Run(() => restored.SymbolList), s => s.Identifier == "Helper");
            Assert.Equal("No errors detected", Status);
            Ide.Menu("Menu_File_Close_all_Click");
        }

        [Fact]
        public void ActivatingAnotherLooseFileShowsItsOwnResult()
        {
            EditorForm warned = Ide.Open(Ide.Write("warned.vnm", "Print 1\r\nTo main\r\nEnd\r\n"));
            Ide.Open(Ide.Write("clean.vnm", "To main\r\nEnd\r\n"));
            // Waiting for the clean file's result first means the later wait can only be met by
            // switching tabs.
            Ide.WaitFor(() => Main.SyntaxErrorToolStripLabel.Text == "No errors detected", 20000, "the parse of clean.vnm");
            Ide.Run(() => Main.MdiTabControl.SelectedTab = warned.MyTabPage);
            // warned.vnm has one top-level Print, which gives one warning and no errors.
            Ide.WaitFor(() => Main.SyntaxErrorToolStripLabel.Text == "1 warnings", 20000, "the parse of warned.vnm");
            Ide.Menu("Menu_File_Close_all_Click");
        }

        [Fact]
        public void StalledParseIsReportedAndAbortedAndAParserExceptionIsReportedUntilTheUserSaysNo()
        {
            Parse("s.vnm", "To main\nEnd\n");
            BackgroundWorker worker = (BackgroundWorker)Private("ParserBackgroundWorker");
            // After the program's own parse the worker goes on with a lexer that reads nothing
            // more, as a parse caught in a loop would. (Its abort exception is caught here: under
            // Mono an exception leaving DoWork keeps the test run from ending.)
            DoWorkEventHandler stall = (s, e) =>
            {
                try { Main.venomParser.Lex.Stall(); }
                catch { }
            };
            // The handler is attached for this one parse only and removed afterwards, so later
            // parses run as normal.
            worker.DoWork += stall;
            Reparse();
            worker.DoWork -= stall;
            Assert.Equal(new[] { "s.vnm:3 [Parser stalled]" }, Errors());
            Assert.Equal("1 errors", Status);
            // The stalled worker has been aborted rather than left running.
            Assert.False(Ide.Run(() => worker.IsBusy));

            // A fault inside the parse (here the file's token list taken away) throws out of the
            // parser.
            SourceCode x = Parse("x.vnm", "To main\nEnd\n")[0];
            var reports = new List<string>();
            // The answer records the dialog's title and first text box, clears the first check box
            // (the user's No) and clicks the first button.
            Ide.Answer<Form>(f =>
            {
                reports.Add(f.Text + ": " + f.Controls.OfType<TextBox>().First().Text);
                f.Controls.OfType<CheckBox>().First().Checked = false;
                f.Controls.OfType<Button>().First().PerformClick();
            });
            // A null token list makes the parse throw, giving the NullReferenceException expected
            // below.
            Ide.Run(() => x.TokenList = null);
            Reparse();
            Assert.Matches(@"^Parser exception: Parser exception in x\.vnm, line \d+:\r\nSystem\.NullReferenceException", Assert.Single(reports));
            Assert.False(Main.ParserExeptionFlag);
            // Reports are switched off, so this answer should never be used and the count stays at
            // one.
            Ide.Answer<Form>(f => { reports.Add(f.Text); f.Close(); });
            Reparse();
            Assert.Single(reports);
            // An empty token list is put back so later parses of x.vnm do not throw.
            Ide.Run(() => x.TokenList = new List<Token>());
            // The answer left for a second report is used up here.
            Ide.Start(() => Main.DeveloperDebugExceptionDialogue("", "drain", out bool again));
            // Waiting until no answer is pending keeps a leftover answer from reaching the next
            // test.
            Ide.WaitFor(() => Ide.PendingAnswers == 0);
            Ide.Close();
        }
    }
}
