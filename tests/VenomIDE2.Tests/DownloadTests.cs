/*
 * Exercises the main window's download, flash and stack-dump commands end to end against a
 * simulated board, comparing the exact bytes the board receives and what its terminal screen
 * shows. WithBoard gives each test a board with known download settings, closes all files and
 * projects around it and restores the shared defaults at the end. Open and Parse load a file and
 * wait for the background parse, since downloads consult its result. Packet rebuilds the header,
 * checksum and body a download must produce, and Received waits for that text and for the board's
 * prompt.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// Downloads, flashing and stack dumps from the main window's menus, toolbar and keys, against
    /// the board stand-in. The parser runs; changes on disk are looked for as the one-second
    /// timer's tick does.
    /// </summary>
    public class DownloadTests
    {
        /// <summary>
        /// Bit flags in a packet header, combined with OR. With the defaults a file gets
        /// DontReport|DeleteOld|NoEcho|ShowWarnings = 0x17; the first file of a download adds 0x100
        /// and the last adds 0x80, so a single file gets 0x197.
        /// </summary>
        private const int DontReport = 0x01, DeleteOld = 0x02, NoEcho = 0x04, AnalyseCode = 0x08, ShowWarnings = 0x10,
                          HandshakeHW = 0x20, LastFile = 0x80, FirstFile = 0x100;

        /// <summary>
        /// A board with the download settings at their defaults and then as the test sets them;
        /// the defaults are put back afterwards. The IDE has no files or project open before and after.
        /// </summary>
        private static void WithBoard(Action<Properties.Settings> settings, Action<Board> test)
        {
            // Defaults are applied to the board's settings before the test's own changes, and
            // again to Properties.Settings.Default in the finally block.
            Action<Properties.Settings> defaults = s =>
            {
                s.TerminalShowCodeAnalysis = s.TerminalShowProcedures = s.ResetBeforeDownload = s.StripCommentsBeforeDownload = s.ClearOnDownload = false;
                s.TerminalShowWarnings = s.DontDownloadIfSyntaxErrors = true;
                s.Handshake = Handshake.None;
                s.TerminalColumns = 160;
            };
            try
            {
                // A null settings action keeps the defaults unchanged, because of the
                // null-conditional Invoke.
                using (var board = new Board(s => { defaults(s); settings?.Invoke(s); }))
                {
                    // Marks every editor at its save point, then closes the project and then all
                    // files, on the IDE's thread. It runs before and after the test, so open files
                    // do not carry over from one test to the next.
                    Action closeAll = () => Ide.Run(() =>
                    {
                        board.Main.EditorForms.ForEach(ef => ef.SetSavePoint());
                        T.Click(board.Main, "Menu_Project_Close_Click");
                        T.Click(board.Main, "Menu_File_Close_all_Click");
                    });
                    closeAll();
                    test(board);
                    closeAll();
                }
            }
            finally
            {
                // Runs even when the test throws, so a failing test leaves no changed settings
                // behind for the others.
                defaults(Properties.Settings.Default);
            }
        }

        private static EditorForm Open(Board board, string path)
        {
            // The array is cast to object so that it goes to OpenListOfFiles as one argument.
            Ide.Run(() => T.Call(board.Main, "OpenListOfFiles", (object)new[] { path }));
            // The file is parsed before the editor is returned, because downloads consult the
            // parse result.
            Parse(board);
            return Ide.Run(() => board.Main.EditFormFromPath(path));
        }

        private static void Parse(Board board)
        {
            // The label is emptied first, so the wait below cannot be satisfied by an earlier
            // parse's result.
            Ide.Run(() => { board.Main.SyntaxErrorToolStripLabel.Text = ""; board.Main.ParsingNeeded = true; });
            // The parse counts as done once ParsingNeeded is cleared and the label shows something
            // other than empty or "Parser busy...". The timeout is 20000 ms.
            Ide.WaitFor(() => !board.Main.ParsingNeeded && !new[] { "", "Parser busy..." }.Contains(board.Main.SyntaxErrorToolStripLabel.Text), 20000, "the parse");
        }

        /// <summary>
        /// A program packet as the board must receive it: the checksum is the byte sum of the text
        /// and its end.
        /// </summary>
        private static string Packet(string path, int start, string text, int flags)
        {
            // The body is the text as given (CR LF included) plus the end marker, and the checksum
            // covers both.
            string body = text + "\rPROGRAM END\r";
            // The checksum is the sum of the code page 1252 bytes, written in upper-case hex. Two
            // spaces come before the flags, so flags 0x197 appear as "  $197".
            return $"PROGRAM \"{path}\" {start} ${Encoding.GetEncoding(1252).GetBytes(body).Sum(b => b):X}  ${flags:X}\r{body}";
        }

        private static void Received(Board board, string expected, string what)
        {
            // On timeout the Assert.Equal runs first, so the failure shows how the received text
            // differs from the expected one; if they do match, the original timeout is rethrown.
            try { Ide.WaitFor(() => board.Received == expected && board.Screen.EndsWith("\n> "), 20000, what); }
            catch { Assert.Equal(expected, board.Received); throw; }
            Assert.DoesNotContain("error", board.Screen);
        }

        [Fact]
        public void CurrentFileGoesAsOnePacketWithTheFlagsOfTheSettingsAfterClearingTheScreen()
        {
            // Turning on code analysis and RTS handshaking adds AnalyseCode and HandshakeHW to the
            // flags; ClearOnDownload should wipe the screen.
            WithBoard(s => { s.TerminalShowCodeAnalysis = s.ClearOnDownload = true; s.Handshake = Handshake.RequestToSend; }, board =>
            {
                // Stripping is off by default, so the comments and CR LF line ends go to the board
                // unchanged.
                const string text = "; first\r\nTo main\r\n  Print \"a;b\" ; say\r\nEnd\r\n";
                Open(board, Ide.Write("a.vnm", text));
                // A command is sent first so that "before" is on the screen. Received is then
                // cleared so that only the download is compared.
                board.Command("Print \"before\"");
                board.ClearReceived();
                // F7 goes through ProcessCmdKey as a WM_KEYDOWN (0x100) message, as a key press
                // would.
                Ide.Run(() => T.Call(board.Main, "ProcessCmdKey", Message.Create(board.Main.Handle, 0x100, (IntPtr)Keys.F7, IntPtr.Zero), Keys.F7));
                // 0x01+0x02+0x04+0x08+0x10+0x20+0x80+0x100 = 0x1BF, which the screen line below
                // also shows.
                int flags = DontReport | DeleteOld | NoEcho | AnalyseCode | ShowWarnings | HandshakeHW | LastFile | FirstFile;
                Received(board, "RxDisable\r" + Packet("a.vnm", 0, text, flags), "the packet");
                Assert.DoesNotContain("before", board.Screen);
                Assert.Matches($@"\nLoaded a\.vnm lines 1-4 \(\$[0-9A-F]+, flags \${flags:X}\)\n> $", board.Screen);
            });
        }

        [Fact]
        public void CurrentFileAsksForOtherFilesIsBlockedBySyntaxErrorsAndLosesItsComments()
        {
            WithBoard(null, board =>
            {
                Open(board, Ide.Write("notes.txt", "Print 1\r\n"));
                // The queued "No" answers the question the download asks about a file that is not
                // Venom code. The assertion then expects that to be the only message so far.
                Ide.Answer("No");
                Ide.Run(() => T.Click(board.Main, "DLFileButton_Click"));
                Assert.StartsWith("'notes.txt' is not a Venom code file", Ide.Messages.Single());

                // Break here makes the parse report errors. Because DontDownloadIfSyntaxErrors is
                // on by default, the download stops with a message.
                EditorForm bad = Open(board, Ide.Write("bad.vnm", "To main\r\n  Break\r\nEnd\r\n"));
                Ide.Run(() => T.Click(board.Main, "mnuPerformDownload_Click"));
                Assert.StartsWith("There are syntax errors in the Venom code.", Ide.Messages.Last());
                Ide.Run(() => bad.Close());

                // Comments go, and so do blanks at the line ends; a text block is left as it is.
                Ide.Run(() => board.Main.StripCommentsBeforeDownload = true);
                // Comments at line starts and line ends, a ';' inside a string and a comment-like
                // line inside a text block test what stripping keeps.
                Open(board, Ide.Write("c.vnm", "; head\r\nTextBlock T:\r\n ; kept \r\nTextBlock End\r\nTo main ; m\r\n  Print \"a;b\" ; say\r\nEnd\r\n"));
                Ide.Run(() => T.Click(board.Main, "downloadButton_Click"));
                // Leading indentation also goes ("  Print" becomes "Print"), while the ';' inside
                // the quotes and the text block line stay. CR LF becomes CR.
                Received(board, "RxDisable\r" + Packet("c.vnm", 0, "\rTextBlock T:\r ; kept \rTextBlock End\rTo main\rPrint \"a;b\"\rEnd\r\r",
                                                        DontReport | DeleteOld | NoEcho | ShowWarnings | LastFile | FirstFile), "the stripped packet");
                // Only the earlier two messages exist; the stripped download added none.
                Assert.Equal(2, Ide.Messages.Count);
            });
        }

        [Fact]
        public void ChangedFilesGoInProjectOrderAndTheWholeProjectAfterAClearingReset()
        {
            WithBoard(null, board =>
            {
                VenomIdeMDI main = board.Main;
                // b defines SIZE and c uses it, so a change to b also makes c count as changed.
                string[] texts = { "To a1\r\nEnd\r\n", "#Define SIZE 4\r\nTo b1\r\nEnd\r\n", "To c1\r\n  Local s\r\n  s := SIZE\r\nEnd\r\n",
                                   "To d1\r\nEnd\r\n" };
                for (int i = 0; i < 4; i++) Ide.Write("p/" + "abcd"[i] + ".vnm", texts[i]);
                string vpj = Ide.Write("p/p.vpj", "<VenomProject><ProjectFiles><string>a.vnm</string><string>b.vnm</string><string>c.vnm</string><string>d.vnm</string></ProjectFiles></VenomProject>");
                Ide.Run(() => main.project.Open(vpj));
                Parse(board);
                // Reduces each packet header to its file letter and flags, such as "b117" for b
                // sent first.
                Func<string, string[]> headers = received => Regex.Matches(received, "PROGRAM \"(.)\\.vnm\" 0 \\$[0-9A-F]+  \\$([0-9A-F]+)\r")
                                                                  .Cast<Match>().Select(m => m.Groups[1].Value + Convert.ToInt32(m.Groups[2].Value, 16).ToString("X")).ToArray();

                // b is edited, c uses b's macro, d is changed on disk and reloaded.
                Ide.Run(() => main.EditorForms.Single(ef => ef.FileName == "b.vnm").Editor.AppendText("; edited\r\n"));
                Parse(board);
                // The modification time is set a minute ahead so the external-change check sees d
                // as newer; the queued "Yes" accepts the reload.
                File.SetLastWriteTime(Ide.Write("p/d.vnm", texts[3] + "; changed\r\n"), DateTime.Now.AddMinutes(1));
                Ide.Answer("Yes");
                Ide.Run(() => T.Call(main, "CheckForExternalFileModification"));
                board.ClearReceived();
                Ide.Run(() => T.Click(main, "mnuDownload_Click"));
                int plain = DontReport | DeleteOld | NoEcho | ShowWarnings;
                Ide.WaitFor(() => board.Screen.Contains("Loaded d.vnm"), 20000, "the changed files");
                // a is unchanged and stays out. b is first (0x117), c is in the middle (0x17) and
                // d is last (0x97).
                Assert.Equal(new[] { "b" + (plain | FirstFile).ToString("X"), "c" + plain.ToString("X"), "d" + (plain | LastFile).ToString("X") }, headers(board.Received));
                Assert.StartsWith("RxDisable\r", board.Received);

                Ide.Messages.Clear();
                // With nothing changed since the last download, this only reports a message. A
                // file in a project asks before going alone, and "No" cancels it.
                Ide.Run(() => T.Click(main, "DLChangedButton_Click"));
                Ide.Answer("No");
                Ide.Run(() => T.Click(main, "DLFileButton_Click"));
                Assert.Equal(new[] { "No files detected that need download.", "This file is part of a project - really download it separately?" }, Ide.Messages);

                // The whole project clears the board first.
                Ide.Run(() => main.ResetBeforeDownload = true);
                board.ClearReceived();
                Ide.Run(() => board.Terminal.ClearTerminalScreen());
                Ide.Run(() => T.Click(main, "downloadProject_Click"));
                Ide.WaitFor(() => board.Screen.Contains("Loaded d.vnm lines 1-3"), 20000, "the project");
                // With ResetBeforeDownload on, a comment line, a 0x03 byte and "Reset 0" come
                // before the first packet.
                Assert.StartsWith("RxDisable\r;VenomIDE: Reset VM2 before download.\r\x03Reset 0\rPROGRAM", board.Received);
                // A whole-project download sends all four files in project order, with FirstFile
                // on a and LastFile on d.
                Assert.Equal(new[] { "a" + (plain | FirstFile).ToString("X"), "b" + plain.ToString("X"), "c" + plain.ToString("X"), "d" + (plain | LastFile).ToString("X") }, headers(board.Received));
                Assert.DoesNotContain("error", board.Screen);

                // Changed files keep the board's memory; a board that does not answer stops the download.
                Ide.Run(() => main.EditorForms.Single(ef => ef.FileName == "a.vnm").Editor.AppendText(" "));
                // After the baud rate changes, the board no longer answers, so the reset gets no
                // reply.
                Ide.Run(() => board.Terminal.ChangeBaudRate(38400));
                board.ClearReceived();
                Ide.Run(() => T.Click(main, "performDownloadToolStripMenuItem_Click"));
                // Messages were cleared before the two at the DLChangedButton step, so the failed
                // reset's message is the third.
                Ide.WaitFor(() => Ide.Messages.Count == 3, 20000, "the reset to fail");
                Assert.Equal("VM2 did not respond to Reset - Please try again.", Ide.Messages.Last());
                // Only "Reset 1" goes out after the reset comment; no packet follows the
                // unanswered reset.
                Assert.Equal("RxDisable\r;VenomIDE: Reset VM2 before download.\r\x03Reset 1\r", board.Received);
            });
        }

        [Fact]
        public void TerminalMenuAsksBeforeDownloading()
        {
            WithBoard(null, board =>
            {
                const string text = "To main\r\nEnd\r\n";
                Open(board, Ide.Write("q.vnm", text));
                board.ClearReceived();
                // Answers are used in order: No for the current file, Yes for the whole project
                // (which then reports no project, answered by OK), and No for the changed files.
                foreach (string button in new[] { "No", "Yes", "OK", "No" })
                    Ide.Answer(button);
                foreach (string item in new[] { "downloadCurrentFileToolStripMenuItem_Click", "downloadWholeProjectToolStripMenuItem_Click", "downloadChangedFilesToolStripMenuItem_Click" })
                    Ide.Run(() => T.Click(board.Main, item));
                Assert.Equal(new[] { "Download the current file to the board?", "Download the whole project to the board?", "There is no project open.",
                                     "Download the project's changed files to the board?" }, Ide.Messages);
                // None of the three menu items sent anything.
                Assert.Equal("", board.Received);

                Ide.Answer("Yes");
                Ide.Run(() => T.Click(board.Main, "downloadCurrentFileToolStripMenuItem_Click"));
                Received(board, "RxDisable\r" + Packet("q.vnm", 0, text, DontReport | DeleteOld | NoEcho | ShowWarnings | LastFile | FirstFile), "the packet");
            });
        }

        [Fact]
        public void SelectedTextGoesAsAPacketFromItsFirstLineThroughTheEditorsContextMenu()
        {
            WithBoard(null, board =>
            {
                EditorForm editor = Open(board, Ide.Write("s.vnm", "To main\r\n  helper\r\nEnd\r\nTo helper\r\n  Print 1\r\nEnd\r\n"));
                Ide.Run(() => editor.Editor.SelectLines(3, 4));
                board.ClearReceived();
                Ide.Run(() => editor.Editor.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Download selected text").PerformClick());
                // A selection sends without DeleteOld, NoEcho or FirstFile: 0x01+0x10+0x80 = 0x91.
                Received(board, "RxDisable\r" + Packet("s.vnm", 3, "To helper\r\n  Print 1\r\n", DontReport | ShowWarnings | LastFile), "the selection");
                // The checksum is taken from the received header, so the screen line must match
                // the bytes actually sent.
                Assert.EndsWith("\n  To helper\nLoaded s.vnm lines 4-5 ($" + Regex.Match(board.Received, @"\$([0-9A-F]+)  ").Groups[1].Value + ", flags $91)\n> ", board.Screen);

                // Syntax errors stop it, as they stop the other downloads: the board hears only
                // the command after it.
                EditorForm bad = Open(board, Ide.Write("e.vnm", "To main\r\n  Break\r\nEnd\r\n"));
                Ide.Run(() => bad.Editor.SelectLines(0, 2));
                board.ClearReceived();
                Ide.Run(() => bad.Editor.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Download selected text").PerformClick());
                Assert.StartsWith("There are syntax errors in the Venom code.", Ide.Messages.Last());
                board.Command("Print 2");
                // Received holds only the later command, showing that nothing went out before it.
                Assert.Equal("Print 2\r", board.Received);
            });
        }

        [Fact]
        public void FlashingSendsCheckedRecordsWithThePortClosedAndReopensIt()
        {
            // Builds an S-record whose count includes the checksum byte. The checksum is the ones'
            // complement of the low byte of count plus data. For record(9, "0000"): count 3, sum
            // 3, ~3 & 0xFF = 0xFC, giving "S9030000FC".
            Func<int, string, string> record = (type, bytes) =>
            {
                byte[] b = Enumerable.Range(0, bytes.Length / 2).Select(i => Convert.ToByte(bytes.Substring(2 * i, 2), 16)).ToArray();
                return $"S{type}{b.Length + 1:X2}{bytes}{~(b.Length + 1 + b.Sum(x => x)) & 0xFF:X2}";
            };
            string[] records = { record(0, "0000414243"), record(1, "10000102030405"), record(9, "0000") };
            string good = Ide.Write("os.s19", string.Join("\n", records) + "\n");
            // The second record is cut to 10 characters and ends in "00", so its count and
            // checksum no longer fit the data. The assertion then expects that nothing is sent.
            string bad = Ide.Write("bad.s19", records[0] + "\n" + records[1].Substring(0, 10) + "00\n" + records[2] + "\n");
            WithBoard(null, board =>
            {
                // Each case gives the handler, the file to pick and the command expected before
                // the records, or "" when nothing may be sent.
                foreach (var (handler, file, sent) in new[] { ("Menu_File_Download_OS_Click", good, "Flash\r"), ("programAuxFlashToolStripMenuItem_Click", good, "Flash auto\r"),
                                                              ("Menu_File_Download_OS_Click", bad, "") })
                {
                    board.ClearReceived();
                    Ide.Messages.Clear();
                    // The file dialog is answered by typing the path into its editable combo box
                    // and pressing Open. The two OKs then answer the 'Load OS' switch messages.
                    Ide.Answer<Form>(dialog =>
                    {
                        dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                        dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                    });
                    Ide.Answer("OK");
                    Ide.Answer("OK");
                    // Started without waiting, because the handler blocks on its dialogs; the wait
                    // below polls until every answer is used.
                    Ide.Start(() => T.Click(board.Main, handler));
                    Ide.WaitFor(() => Ide.PendingAnswers == 0 && Ide.Messages.Count == 2, 30000, "the flash");
                    Assert.StartsWith("Please set the 'Load OS' switch", Ide.Messages[0]);
                    Assert.StartsWith("Set the 'Load OS' switch to OFF", Ide.Messages[1]);
                    // Each record goes to the board followed by CR, after the flash command.
                    Assert.Equal(sent == "" ? "" : sent + string.Concat(records.Select(r => r + "\r")), board.Received);
                    // The terminal's port is open again after each flash, including the refused
                    // one.
                    Assert.True(Ide.Run(() => board.Terminal.serialPort1.IsOpen));
                }
            });
        }

        [Fact]
        public void StackDumpAfterABreakListsTheCallsAndOpensThePickedOne()
        {
            // A 24-column terminal forces each stack-dump entry to wrap onto two lines.
            WithBoard(s => s.TerminalColumns = 24, board =>
            {
                EditorForm editor = Open(board, Ide.Write("t.vnm", "To helper(n)\r\n  Local x\r\n  x := n\r\nEnd\r\nTo main\r\n  helper(3)\r\nEnd\r\n"));
                Ide.Run(() => T.Click(board.Main, "DLFileButton_Click"));
                Ide.WaitFor(() => board.Screen.Contains("Loaded t.vnm"), what: "the download");
                // The editor is closed so that opening an entry must look for the file again.
                Ide.Run(() => editor.Close());
                Ide.Run(() => T.Click(board.Main, "RunButton_Click"));
                Ide.WaitFor(() => board.Screen.EndsWith("\nRunning\n"), what: "the run");
                Ide.Run(() => T.Click(board.Main, "BreakButton_Click"));
                Ide.WaitFor(() => board.Screen.EndsWith("\nEnd of stack dump\n> "), what: "the dump");

                Ide.Run(() => T.Click(board.Main, "analyseStackDumpToolStripMenuItem_Click"));
                // The analyser and its list are private, so they are reached by name through
                // T.Get.
                var analyser = Ide.Run(() => T.Get<VnmStackAnalyser>(board.Terminal, "VSA"));
                ListView list = Ide.Run(() => T.Get<ListView>(analyser, "entryList"));
                // The entries are wider than the terminal and come in two lines each.
                Assert.Equal(new[] { "helper t.vnm 2", "main t.vnm 6" },
                             Ide.Run(() => list.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray()));
                Ide.Run(() => list.Items[1].Selected = true);
                Ide.Run(() => T.Call(analyser, "entryList_ItemActivate", null, EventArgs.Empty));
                Assert.Equal("Could not find source file: t.vnm", Ide.Messages.Single());
                // In a project the file is looked for in its folder; Ignore on its absence opens
                // nothing.
                Ide.Write("dump/u.vnm", "To u\r\nEnd\r\n");
                string vpj = Ide.Write("dump/p.vpj", "<VenomProject><ProjectFiles><string>u.vnm</string></ProjectFiles></VenomProject>");
                Ide.Run(() => board.Main.project.Open(vpj));
                Ide.Answer("Ignore");
                // With a project open, t.vnm is looked for in the project's folder. "Ignore" on
                // the missing-file message leads to the same not-found message as before.
                Ide.Run(() => T.Call(analyser, "entryList_ItemActivate", null, EventArgs.Empty));
                Assert.Equal(new[] { "File does not exist: " + Path.Combine(Ide.Folder, "dump", "t.vnm"), "Could not find source file: t.vnm" },
                             Ide.Messages.Skip(1));
                // Only u.vnm from the project is open; the missing t.vnm opened nothing.
                Assert.Equal(new[] { "u.vnm" }, Ide.Run(() => board.Main.EditorForms.Select(ef => ef.FileName)));

                Ide.Run(() => board.Terminal.ClearTerminalScreen());
                Ide.Run(() => T.Click(board.Main, "analyseStackDumpToolStripMenuItem_Click"));
                // With the screen cleared there is no dump to analyse.
                Assert.StartsWith("No stack dump found", Ide.Messages.Last());
                // The analyser's list window is closed so it does not stay open after the test.
                Ide.Run(() => T.Get<Form>(analyser, "listForm").Close());
            });
        }
    }
}
