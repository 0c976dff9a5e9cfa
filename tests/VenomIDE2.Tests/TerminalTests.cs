/*
 * Drives the IDE's terminal window end to end against a Python board script that serves port COM7
 * and records every byte it receives. Each test builds a Board, which sets the port settings,
 * starts the script and a fresh IDE, and waits for the port to open. Disposing the Board undoes
 * all of this, so tests share no live objects, only the settings and the files in Ide.Folder.
 * Private handlers and fields of the forms are reached through T's reflection helpers, and all
 * work on the forms goes through Ide.Run. Dialogs and message boxes are answered by handlers
 * queued with Ide.Answer before the action that raises them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// The board stand-in (stubs/board/board.py) linked as port COM7 in the IDE's working folder,
    /// the port setting pointed at it, and the IDE started afresh; the modem-line shim is preloaded
    /// by test.sh. Disposing closes the IDE, ends the stand-in and gives the setting back.
    /// </summary>
    internal sealed class Board : IDisposable
    {
        internal const string Port = "COM7";
        /// <summary>
        /// Code page 28591 (ISO-8859-1) maps each byte to the char of the same value, so Received
        /// can be compared with strings such as "\x03Reset\r" byte for byte.
        /// </summary>
        private static readonly Encoding Bytes = Encoding.GetEncoding(28591);
        private readonly Process process;
        /// <summary>
        /// The script writes what it receives to this file, and Received reads it back.
        /// </summary>
        private readonly string record = Path.Combine(Ide.Folder, "board-record.bin");
        internal VenomIdeMDI Main;
        internal TerminalForm Terminal;

        /// <summary>
        /// The optional callback runs after the defaults below are set, so a test overrides only
        /// the settings it names, for example TerminalColumns = 10.
        /// </summary>
        internal Board(Action<Properties.Settings> settings = null)
        {
            // Closes any IDE still running before the script is started and the settings change,
            // so the next IDE starts with the new settings.
            Ide.Close();
            // Deleting the old record makes Received start as "" for this test.
            File.Delete(record);
            // The path climbs five folders from the test binaries to reach the repository's stubs
            // folder.
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/board/board.py");
            process = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" {Port} --record \"{record}\"")
            {
                WorkingDirectory = Ide.Folder, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            // Blocks until the script prints its first line, so the IDE is only started after
            // that.
            process.StandardOutput.ReadLine();
            var s = Properties.Settings.Default;
            s.SerialPortName = Port; s.BaudRate = 115200; s.Handshake = Handshake.None;
            s.TerminalColumns = 160; s.TerminalHistoryLength = 500; s.LogToAFile = false; s.ClearOnDownload = false;
            settings?.Invoke(s);
            Start();
        }

        /// <summary>
        /// Also called after Ide.Close to reopen the IDE on the saved settings. It clears the
        /// recorded messages first, so Ide.Messages holds only what this run raises.
        /// </summary>
        internal void Start()
        {
            Ide.Messages.Clear();
            Main = Ide.Form;
            Terminal = Main.terminalForm;
            // Returns only once the terminal's port reports open, so a test never starts on a
            // closed port.
            Ide.WaitFor(() => Terminal.serialPort1.IsOpen, what: "the port to open");
        }

        /// <summary>
        /// Every byte the board has received.
        /// </summary>
        internal string Received => File.Exists(record) ? File.ReadAllText(record, Bytes) : "";

        /// <summary>
        /// Truncates the record so the next Received holds only bytes sent after this call.
        /// </summary>
        internal void ClearReceived() => File.WriteAllText(record, "");

        /// <summary>
        /// Joins the history rows with the line being written, so a screen that waits at the prompt
        /// ends in "\n&gt; ".
        /// </summary>
        internal string Screen => Ide.Run(() => string.Join("\n", T.Get<Queue<string>>(Terminal, "lineHistoryQueue").Append(Terminal.CurrentLine())));

        /// <summary>
        /// Sends a command line to the board and waits for its prompt after the answer.
        /// </summary>
        internal string Command(string line)
        {
            // Clearing first makes the returned screen hold only this command's echo and its
            // answer.
            Ide.Run(() => Terminal.ClearTerminalScreen());
            Ide.Run(() => Terminal.SendString(line + "\r"));
            // Needs at least one history row as well as a current line of "> ", so a prompt left
            // from before the clear does not count as the answer.
            Ide.WaitFor(() => T.Get<Queue<string>>(Terminal, "lineHistoryQueue").Count > 0 && Terminal.CurrentLine() == "> ", what: "the prompt");
            return Screen;
        }

        public void Dispose()
        {
            // Mono leaves the progress bar's own control undisposed; its finalizer would then draw
            // on after X is gone, when the test domain unloads.
            Ide.Run(() => T.Get<ToolStripProgressBar>(Terminal, "terminalProgressBar").ProgressBar.Dispose());
            // The IDE is closed before the script is stopped, so the port is closed by the IDE
            // first.
            Ide.Close();
            process.StandardInput.Close();
            // Closing stdin is what this class does to end the script; the wait gives up after
            // 5000 ms, and a script still running then is left as it is.
            process.WaitForExit(5000);
            // Puts back COM1 as the port setting for runs outside these tests.
            Properties.Settings.Default.SerialPortName = "COM1";
        }
    }

    /// <summary>
    /// Reflection on the forms' private members.
    /// </summary>
    internal static class T
    {
        /// <summary>
        /// Instance members of both kinds, so private handlers and fields can be found by name.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// GetMethod looks up by name alone, so an overloaded name throws AmbiguousMatchException
        /// and an unknown name gives null and then a NullReferenceException.
        /// </summary>
        internal static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method, Any).Invoke(target, args);

        /// <summary>
        /// Calls an event handler with a null sender and EventArgs.Empty, as a click would.
        /// </summary>
        internal static void Click(object target, string handler) => Call(target, handler, null, EventArgs.Empty);

        /// <summary>
        /// The field is cast straight to TValue, so asking for the wrong type throws
        /// InvalidCastException.
        /// </summary>
        internal static TValue Get<TValue>(object target, string field) => (TValue)target.GetType().GetField(field, Any).GetValue(target);
    }

    public class TerminalTests
    {
        /// <summary>
        /// Feeds a key to the terminal's key handler, so it takes the same path as a key typed into
        /// the picture box.
        /// </summary>
        private static void Key(Board board, Keys keys)
        {
            Ide.Run(() => T.Call(board.Terminal, "pictureBox1_PreviewKeyDown", null, new PreviewKeyDownEventArgs(keys)));
        }

        /// <summary>
        /// The connection state and the port description are joined by one space, for example "Open
        /// COM7: 115200 Bd, No handshake".
        /// </summary>
        private static string StatusText(Board board) => Ide.Run(() => T.Get<ToolStripStatusLabel>(board.Terminal, "ConnectionStatus").Text + " "
                                                                        + T.Get<ToolStripStatusLabel>(board.Terminal, "terminalConnectionLabel").Text);

        [Fact]
        public void PortOpensAtStartAndTogglesFromTheMenuAndTheStatusLabel()
        {
            using (var board = new Board())
            {
                // A clean start raises no message box.
                Assert.Empty(Ide.Messages);
                Assert.Equal("Open COM7: 115200 Bd, No handshake", StatusText(board));
                Assert.Contains("VM2 ready (2)", board.Command("Reset 2"));

                // The main menu's toggle closes the open port, and the status label's click opens
                // it again; the final command shows that the board hears it after reopening.
                Ide.Run(() => T.Click(board.Main, "TerminalOpenCloseToolStripMenuItem_Click"));
                Assert.Equal("Closed COM7: 115200 Bd, No handshake", StatusText(board));
                // The yellow background is what marks the port as closed.
                Assert.Equal(System.Drawing.Color.Yellow, Ide.Run(() => T.Get<ToolStripStatusLabel>(board.Terminal, "ConnectionStatus").BackColor));
                Ide.Run(() => T.Click(board.Terminal, "ConnectionStatus_Click"));
                Assert.True(Ide.Run(() => board.Terminal.serialPort1.IsOpen));
                Assert.Contains("Unknown command: Hello", board.Command("Hello"));
            }
        }

        [Fact]
        public void AlternativePortIsSetSwitchedAndClearedFromTheSettings()
        {
            using (var board = new Board())
            {
                // Asking for the alternative port before one is set only raises a message.
                Ide.Run(() => T.Click(board.Main, "alternativePortToolStripMenuItem_Click"));
                Assert.Equal("No alternative port has been set.", Ide.Messages.Last());

                Ide.Answer<TerminalSettings>(f =>
                {
                    T.Get<ComboBox>(f, "baudComboBox").Text = "38400";
                    T.Get<Button>(f, "altPortButton").PerformClick();
                    // The fields show the main port again.
                    Assert.Equal("115200", T.Get<ComboBox>(f, "baudComboBox").Text);
                    T.Get<Button>(f, "okButton").PerformClick();
                });
                Ide.Run(() => board.Terminal.ShowSettingsForm());
                // The alternative port keeps the 38400 baud typed before altPortButton, even
                // though the fields then showed the main port. Its label turns yellow while it is
                // in use.
                Assert.Equal("Open Alt: COM7: 38400 Bd, No handshake", StatusText(board));
                Assert.Equal(System.Drawing.Color.Yellow, Ide.Run(() => T.Get<ToolStripStatusLabel>(board.Terminal, "terminalConnectionLabel").BackColor));

                // The main form's item switches back to the main port, and the terminal's own item
                // switches to the alternative port again.
                Ide.Run(() => T.Click(board.Main, "alternativePortToolStripMenuItem_Click"));
                Assert.Equal("Open COM7: 115200 Bd, No handshake", StatusText(board));
                Ide.Run(() => T.Click(board.Terminal, "alternativePortToolStripMenuItem_Click"));
                Assert.Equal("Open Alt: COM7: 38400 Bd, No handshake", StatusText(board));

                Ide.Answer<TerminalSettings>(f =>
                {
                    // Clearing the alternative port disables its button. The dialog is then closed
                    // without OK, yet the test still expects the clear to take effect.
                    T.Get<Button>(f, "clearAltPortButton").PerformClick();
                    Assert.False(T.Get<Button>(f, "clearAltPortButton").Enabled);
                    f.Close();
                });
                Ide.Run(() => board.Terminal.ShowSettingsForm());
                Assert.Equal("Open COM7: 115200 Bd, No handshake", StatusText(board));
                Assert.False(Ide.Run(() => board.Terminal.AltPortAvailable()));
            }
        }

        [Fact]
        public void SettingsDialogAppliesReadsNumbersWithADefaultAndPersists()
        {
            using (var board = new Board())
            {
                // The status label and the context menu open the same dialog as the menu.
                Ide.Answer<TerminalSettings>(f => f.Close());
                Ide.Answer<TerminalSettings>(f => f.Close());
                Ide.Run(() => T.Click(board.Terminal, "TStatLabel1_Click"));
                Ide.Run(() => T.Click(board.Terminal, "settingsToolStripMenuItem_Click"));
                // Each click is expected to use up one of the two queued answers, which proves
                // that both open the dialog.
                Assert.Equal(0, Ide.PendingAnswers);

                Ide.Answer<TerminalSettings>(f =>
                {
                    // A columns value that is not a number is replaced by 160, and one message box
                    // says so.
                    T.Get<TextBox>(f, "columnsTextBox").Text = "eighty";
                    T.Get<TextBox>(f, "historyTextBox").Text = "50";
                    T.Get<ComboBox>(f, "baudComboBox").Text = "57600";
                    T.Get<ComboBox>(f, "handshakeComboBox").SelectedItem = Handshake.XOnXOff;
                    foreach (string box in new[] { "logToFileCheckBox", "resetBeforeDownloadCheckBox", "stripCommentsCheckBox", "codeAnalysisCheckBox" })
                        T.Get<CheckBox>(f, box).Checked = true;
                    T.Get<CheckBox>(f, "syntaxErrorsCheckBox").Checked = false;
                    // Clicked after this answer returns, so that the message box it raises is answered too.
                    f.BeginInvoke((Action)T.Get<Button>(f, "okButton").PerformClick);
                });
                Ide.Run(() => T.Click(board.Main, "TerminalSettingsToolStripMenuItem_Click"));
                Assert.Equal("Could not read the columns field;\na default value of 160 was used.", Ide.Messages.Single());
                Assert.Equal("Open COM7: 57600 Bd, XON/XOFF", StatusText(board));

                // Restarting the IDE checks that every value was saved, not just applied. The
                // array order is columns, history, log, code analysis, syntax-error check, reset
                // before download, strip comments, baud, handshake.
                Ide.Close();
                board.Start();
                TerminalForm t = board.Terminal;
                Assert.Equal(new object[] { 160, 50, true, true, false, true, true, 57600, Handshake.XOnXOff },
                             Ide.Run(() => new object[] { t.TerminalColumns, t.HistoryLength, t.LogToAFile, t.ShowCodeAnalysis, t.DontDownloadIfSyntaxErrors,
                                                          board.Main.ResetBeforeDownload, board.Main.StripCommentsBeforeDownload,
                                                          t.serialPort1.BaudRate, t.serialPort1.Handshake }));
            }
        }

        [Fact]
        public void DisplayRulesEscapesOverwriteWrapAndHistory()
        {
            // Ten columns and four history rows keep the expected screens short enough to write
            // out in full.
            using (var board = new Board(s => { s.TerminalColumns = 10; s.TerminalHistoryLength = 4; }))
            {
                // The echoed command wraps every 10 columns into three rows. ERROR is then
                // printed, carriage return goes back to column 0, and OK overwrites the first two
                // letters, giving OKROR.
                Assert.Equal("Print \"ERR\nOR\";Chr(13\n);\"OK\"\nOKROR\n> ", board.Command("Print \"ERROR\";Chr(13);\"OK\""));
                // Backspace steps back over c so X takes its place. The tab then moves on, and y
                // lands at column 5.
                Assert.EndsWith("\nabX  y\n> ", board.Command("Print \"abc\";Chr(8);\"X\";Chr(9);\"y\""));
                // The two ESC[D sequences move left from column 5 to 3, and ESC[C moves to 4.
                // ESC[K erases from there, dropping e, and X is written at column 4.
                Assert.EndsWith("\nabcdX\n> ", board.Command("Print \"abcde\";Chr(27);\"[D\";Chr(27);\"[D\";Chr(27);\"[C\";Chr(27);\"[K\";\"X\""));
                // The form feed clears the screen, echo included, so only the twelve letters
                // remain, wrapped after ten.
                Assert.Equal("abcdefghij\nkl\n> ", board.Command("Print Chr(12);\"abcdefghijkl\""));
                // An escape sequence the terminal does not know is swallowed whole.
                Assert.EndsWith("\nab\n> ", board.Command("Print \"a\";Chr(27);\"[12;4m\";\"b\""));
                // The history keeps only its four newest rows, so the command's echo has scrolled
                // out.
                Assert.EndsWith("\n1\n2\n3\n> ", board.Command("Print \"1\";Chr(13);Chr(10);\"2\";Chr(13);Chr(10);\"3\""));
                Assert.Equal(4, Ide.Run(() => T.Get<Queue<string>>(board.Terminal, "lineHistoryQueue").Count));
            }
        }

        [Fact]
        public void DisplayScrollsSelectsCopiesPastesClearsResizesAndZooms()
        {
            // Thirty columns keep each "line n" on one row, so 60 printed lines make 60 rows.
            using (var board = new Board(s => s.TerminalColumns = 30))
            {
                TerminalForm t = board.Terminal;
                board.Command("Print \"" + string.Join("\";Chr(13);Chr(10);\"", Enumerable.Range(1, 60).Select(n => "line " + n)) + "\"");
                VScrollBar bar = Ide.Run(() => T.Get<VScrollBar>(t, "vScrollBar1"));
                // The largest value a WinForms scroll bar reaches by scrolling is Maximum -
                // LargeChange + 1, which is the view at the newest row.
                int bottom = Ide.Run(() => bar.Maximum - bar.LargeChange + 1);
                Assert.Equal(bottom, Ide.Run(() => bar.Value));
                // A wheel delta of 120 scrolls up one row. The two -120 deltas after it only come
                // back to the bottom, because the value stops there.
                Ide.Run(() => T.Call(t, "pictureBox1_MouseWheel", null, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120)));
                Assert.Equal(bottom - 1, Ide.Run(() => bar.Value));
                Ide.Run(() => T.Call(t, "pictureBox1_MouseWheel", null, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120)));
                Ide.Run(() => T.Call(t, "pictureBox1_MouseWheel", null, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120)));
                Assert.Equal(bottom, Ide.Run(() => bar.Value));

                // A drag from column 5 of the top row to column 4 of the next row.
                int h = Ide.Run(() => T.Get<int>(t, "fontHeight"));
                float w = Ide.Run(() => T.Get<float>(t, "fontWidth"));
                int left = Ide.Run(() => T.Get<int>(t, "xposHScroll"));
                // The scroll value is the history index of the top visible row.
                string top = Ide.Run(() => T.Get<Queue<string>>(t, "lineHistoryQueue").ElementAt(bar.Value));
                foreach (var step in new[] { "pictureBox1_MouseDown", "pictureBox1_MouseMove", "pictureBox1_MouseUp" })
                {
                    // Half a char width past column 5 or 4, offset by xposHScroll, and half a row
                    // into row 0 or row 1, puts each point clearly inside one cell.
                    int x = step == "pictureBox1_MouseDown" ? (int)(5.5 * w) + left : (int)(4.5 * w) + left;
                    int y = step == "pictureBox1_MouseDown" ? h / 2 : h + h / 2;
                    Ide.Run(() => T.Call(t, step, null, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)));
                }
                Ide.Run(() => T.Click(t, "copyToolStripMenuItem_Click"));
                string next = Ide.Run(() => T.Get<Queue<string>>(t, "lineHistoryQueue").ElementAt(bar.Value + 1));
                // The selection runs from column 5 of the top row to just before column 4 of the
                // next, with CRLF between the rows.
                Assert.Equal(top.Substring(5) + "\r\n" + next.Substring(0, 4), Ide.Run(() => Clipboard.GetText()));

                Ide.Run(() => Clipboard.SetText("Print 1\r\nPrint 2\r\n"));
                ToolStripMenuItem paste = Ide.Run(() => T.Get<ToolStripMenuItem>(t, "pasteToolStripMenuItem"));
                // Opening the context menu is what sets the paste item's text from the clipboard's
                // line count.
                Ide.Run(() => T.Call(t, "contextMenuStrip1_Opening", null, new CancelEventArgs()));
                Assert.Equal("Paste 2 lines to Terminal", Ide.Run(() => paste.Text));
                board.ClearReceived();
                Ide.Run(() => T.Click(t, "pasteToolStripMenuItem_Click"));
                // The board gets the clipboard text exactly, CRLFs included, and answers the
                // second line.
                Ide.WaitFor(() => board.Received == "Print 1\r\nPrint 2\r\n" && board.Screen.EndsWith("\n2\n> "), what: "the paste");

                Ide.Run(() => T.Click(board.Main, "clearToolStripMenuItem_Click"));
                Assert.Equal("", board.Screen);
                board.Command("Print 1");
                // Sends a key-down message (0x100) for Ctrl+Shift+C through the main form's
                // command-key hook. The test expects this to clear the screen, as the menu item
                // does.
                Ide.Run(() => T.Call(board.Main, "ProcessCmdKey", Message.Create(T.Get<PictureBox>(t, "pictureBox1").Handle, 0x100, (IntPtr)Keys.C, IntPtr.Zero), Keys.Control | Keys.Shift | Keys.C));
                Assert.Equal("", board.Screen);

                // Resizing makes exactly the columns fit beside the scroll bar.
                Func<int> columns = () => Ide.Run(() => (int)Math.Round((T.Get<PictureBox>(t, "pictureBox1").Width - bar.Width - 6) / T.Get<float>(t, "fontWidth")));
                Ide.Run(() => T.Click(t, "resizeToColumnWidthToolStripMenuItem_Click"));
                Assert.Equal(30, columns());
                // A form feed first clears the command line away.
                board.Command("Print Chr(12);\"" + new string('w', 22) + "\"");
                Ide.Run(() => T.Click(t, "resizeToWidestTextToolStripMenuItem_Click"));
                Assert.Equal(22, columns());

                // A size of 20 changes the char width, so the same width no longer fits 22
                // columns; Zoom 100% brings back the width used before.
                Ide.Run(() => T.Call(t, "ChangeFont", 20));
                Assert.NotEqual(22, columns());
                Ide.Run(() => T.Click(t, "Zoom100PcToolStripMenuItem_Click"));
                Assert.Equal(22, columns());

                // A long send (more than the pty holds) shows its progress, and the bar empties when it has gone.
                ToolStripProgressBar progress = Ide.Run(() => T.Get<ToolStripProgressBar>(t, "terminalProgressBar"));
                // The send is long enough to queue output, so the bar fills. The test passes once
                // the bar is back at 0 and the queue is empty, or fails after 30000.
                Ide.Run(() => t.SendString("Print \"" + new string('p', 100000) + "\"\r"));
                Ide.WaitFor(() => progress.Value > 0, what: "the progress bar");
                Ide.WaitFor(() => progress.Value == 0 && t.OutputQueueSize() == 0, 30000, "the send to end");
            }
        }

        [Fact]
        public void KeysReachTheBoardOnlyThroughAnOpenUnblockedPort()
        {
            using (var board = new Board())
            {
                // Traced in order, the keys send: A, b, a double quote, ESC[D, DEL, BS, ESC[;1H,
                // ESC[E, ESC[C, ESC[A, Ctrl+B as 0x02, a tab, 0x03 for Escape, and CR.
                foreach (Keys key in new[] { Keys.A | Keys.Shift, Keys.B, Keys.D2 | Keys.Shift, Keys.Left, Keys.Delete, Keys.Back, Keys.Home, Keys.End,
                                             Keys.Right, Keys.Up, Keys.Control | Keys.B, Keys.Tab, Keys.Escape, Keys.Return })
                    Key(board, key);
                const string sent = "Ab\"\x1b[D\x7f\x08\x1b[;1H\x1b[E\x1b[C\x1b[A\x02\t\x03\r";
                Ide.WaitFor(() => board.Received == sent, what: "the keys");
                Ide.WaitFor(() => board.Screen == "A ^C\n> \n> ", what: "the echo");

                // A closed port asks to open it; Cancel sends nothing, OK opens it and sends.
                Ide.Run(() => board.Terminal.CloseSerialPort());
                // Each queued answer serves one message box: Cancel leaves X unsent, and OK
                // reopens the port so that only y arrives.
                Ide.Answer("Cancel");
                Key(board, Keys.X);
                Ide.Answer("OK");
                Key(board, Keys.Y);
                Assert.Equal(Enumerable.Repeat("The serial port is closed - open it to complete this action?", 2), Ide.Messages);
                Ide.WaitFor(() => board.Received == sent + "y", what: "the key after opening");

                // RTS/CTS with CTS low: refused.
                Ide.Run(() => board.Terminal.UseAltPortSettings(0, new ComPortSettings(Board.Port, 115200, Handshake.RequestToSend)));
                Environment.SetEnvironmentVariable("PTYMODEM_CTS", "0");
                // The finally clears the variable even if the key throws, so the second Z is sent
                // with it unset.
                try { Key(board, Keys.Z); }
                finally { Environment.SetEnvironmentVariable("PTYMODEM_CTS", null); }
                Assert.StartsWith("The serial port handshake input (CTS) is not asserted.", Ide.Messages.Last());
                Key(board, Keys.Z);
                Ide.WaitFor(() => board.Received == sent + "yz", what: "the key with CTS high");
            }
        }

        [Fact]
        public void BreakRunAndResetSendABreakThenTheCommand()
        {
            using (var board = new Board(s => s.ClearOnDownload = true))
            {
                // The local functions build the actions run by Ide.Run below: an F-key through the
                // main form's KeyDown handler, or a toolbar click handler.
                Action key(Keys k) => () => T.Call(board.Main, "VenomIdeMDI_KeyDown", null, new KeyEventArgs(k));
                Action click(string handler) => () => T.Click(board.Main, handler);
                // The keyboard and toolbar forms of one action must send the same bytes. Run and
                // Reset send a break (0x03) first and then their command; without a loaded
                // program, Run answers "No program loaded".
                var steps = new[] { (key(Keys.F9), "\x03", "^C\n> "), (click("BreakButton_Click"), "\x03", "^C\n> "),
                                    (key(Keys.F10), "\x03Run\r", "> Run\nNo program loaded\n> "), (click("RunButton_Click"), "\x03Run\r", "> Run\nNo program loaded\n> "),
                                    (key(Keys.F11), "\x03Reset\r", "VM2 ready (1)\n> "), (click("ResetButton_Click"), "\x03Reset\r", "VM2 ready (1)\n> ") };
                foreach (var (act, sent, answer) in steps)
                {
                    board.ClearReceived();
                    Ide.Run(act);
                    // Each step waits until the bytes sent match exactly, and the screen ends with
                    // the expected answer.
                    Ide.WaitFor(() => board.Received == sent && board.Screen.EndsWith(answer), what: sent);
                }

                // Output sync clears the screen (Clear on download is set) and breaks.
                board.ClearReceived();
                // The item is found by name under the Terminal menu and clicked as a user would
                // click it.
                Ide.Run(() => T.Get<ToolStripMenuItem>(board.Main, "terminalToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>()
                                .Single(i => i.Name == "enableOutputSyncToolStripMenuItem").PerformClick());
                // The whole screen must equal the break's echo, which shows it was cleared before
                // the break.
                Ide.WaitFor(() => board.Received == "\x03" && board.Screen == "^C\n> ", what: "the cleared screen and the break");
            }
        }

        [Fact]
        public void LogKeepsLinesAndStampsAndIsDeletedOnlyWhenConfirmed()
        {
            // The log name is built from the port name inside Ide.Folder, and deleting it first
            // means only this test's lines are checked.
            string log = Path.Combine(Ide.Folder, "VenomIDE_" + Board.Port + "_logfile.txt");
            File.Delete(log);
            using (var board = new Board(s => s.LogToAFile = true))
            {
                Action toggle = () => Ide.Run(() => T.Click(board.Main, "TerminalOpenCloseToolStripMenuItem_Click"));
                board.Command("Print \"first\"");
                Ide.Run(() => T.Click(board.Main, "markLogFileToolStripMenuItem_Click"));
                // Cancel keeps the log, so the lines read back after the close still include the
                // first command.
                Ide.Answer("Cancel");
                Ide.Run(() => T.Click(board.Main, "deleteLogButton_Click"));
                Assert.Equal(new[] { "Delete the contents of the log file?" }, Ide.Messages);
                toggle();
                // Stamped lines start with "[" and are cut to 9 chars, so their times do not
                // matter.
                Assert.Equal(new[] { "[Open log", "Print \"first\"", "first", "[Mark log", "[Close lo" },
                             File.ReadAllLines(log).Select(l => l.StartsWith("[") ? l.Substring(0, 9) : l));
                // Open log: a read-only editor at the log's end.
                Ide.Run(() => T.Click(board.Main, "openLogFileToolStripMenuItem_Click"));
                // The editor is expected to be read-only, on the log's full path, with 6 lines and
                // the caret on the last one.
                Assert.Equal((true, log, 6, 6), Ide.Run(() => { EditorForm ef = board.Main.ActiveEditForm;
                                                                 return (ef.ReadOnly, Path.GetFullPath(ef.FilePathName), ef.CurrentLine, ef.Editor.Lines.Count); }));

                toggle();
                // OK confirms the delete, so afterwards the log holds only what came after it: the
                // "[Open log" line written when the port reopened is gone.
                Ide.Answer("OK");
                Ide.Run(() => T.Click(board.Main, "deleteLogFileToolStripMenuItem_Click"));
                board.Command("Print \"second\"");
                toggle();
                Assert.Equal(new[] { "Print \"second\"", "second", "[Close lo" }, File.ReadAllLines(log).Select(l => l.StartsWith("[") ? l.Substring(0, 9) : l));

                // Closing keeps only the last MaxLogSize bytes.
                File.WriteAllText(log, new string('x', 600000) + "\nlast line\n");
                // The first toggle opens the port and writes the "[Open log" stamp; the second
                // closes it, writes "[Close lo..." and trims the file.
                toggle();
                toggle();
                // The cut leaves exactly the last 500000 bytes, so the first line is a partial run
                // of x's and Skip(1) steps over it.
                Assert.Equal(500000, new FileInfo(log).Length);
                Assert.Equal(new[] { "last line", "[Open log", "[Close lo" }, File.ReadAllLines(log).Skip(1).Select(l => l.StartsWith("[") ? l.Substring(0, 9) : l));
            }
        }

        [Fact]
        public void ErrorLinesNameTheFileAndLines()
        {
            using (var board = new Board(s => s.TerminalColumns = 40))
            {
                TerminalForm t = board.Terminal;
                // The board's answer is line 2, below the command's two lines.
                board.Command("Print \"Error: no such name (main.vnm, line 12)\"");
                int h = Ide.Run(() => T.Get<int>(t, "fontHeight"));
                // A y of 2h + h/2 is the middle of row 2, where the board's answer is. An x of 10
                // is inside its first column.
                Ide.Run(() => T.Call(t, "pictureBox1_MouseDoubleClick", null, new MouseEventArgs(MouseButtons.Left, 2, 10, 2 * h + h / 2, 0)));
                Assert.Equal("Could not find source file: main.vnm", Ide.Messages.Single());
                // Once the file is open, the double-click takes it to the line.
                string main = Path.Combine(Ide.Folder, "main.vnm");
                File.WriteAllText(main, string.Concat(Enumerable.Range(1, 20).Select(n => "' line " + n + "\r\n")));
                EditorForm ef = Ide.Run(() => board.Main.OpenForEditing(main));
                Ide.Run(() => T.Call(t, "pictureBox1_MouseDoubleClick", null, new MouseEventArgs(MouseButtons.Left, 2, 10, 2 * h + h / 2, 0)));
                Assert.Equal(12, Ide.Run(() => ef.CurrentLine));

                // ReadErrorFrom takes a row index and returns null when that row starts no error
                // location.
                Func<int, string> error = line => Ide.Run(() => T.Call(t, "ReadErrorFrom", line)?.ToString());
                board.Command("Print \"W (my-lib.vnm, line 3-5)\"");
                Assert.Equal("ErrorInformation: <my-lib.vnm>, 3, 5", error(1));
                // A message wrapped at the column limit is read on from the next line.
                board.Command("Print \"Syntax error in procedure Motor (c:\\src\\a.vnm, line 204)\"");
                // At 40 columns the 56-char answer fills row 2 and goes on for 16 chars into row
                // 3. A single line number gives first and last line both as 204.
                Assert.Equal("ErrorInformation: <c:\\src\\a.vnm>, 204, 204", error(2));
                Assert.Null(error(3));
                Assert.Null(error(9));
                board.Command("Print \"(no location)\"");
                Assert.Null(error(1));
            }
        }

        [Fact]
        public void BoardSignalsReachTheMainForm()
        {
            using (var board = new Board())
            {
                // The reset is sent as a break and then "Reset 1". The "#Reset" reply that the
                // test expects the board to give is kept off the screen.
                Assert.True(Ide.Run(() => board.Main.ResetVM2(VM2ResetType.ClearMemoryNo)).Result);
                Assert.EndsWith("\x03Reset 1\r", board.Received);
                Assert.DoesNotContain("#Reset", board.Screen);

                // Everything from the escape up to the line feed is taken off the screen, leaving
                // only "after". It names main.vnm, which is not open, so one message box follows.
                Assert.Equal("Print Chr(27);\"<Vmain.vnm,7\";Chr(10);\"after\"\nafter\n> ",
                             board.Command("Print Chr(27);\"<Vmain.vnm,7\";Chr(10);\"after\""));
                Assert.Equal("Could not find source file: main.vnm", Ide.Messages.Single());
                // Without an open visual designer a size signal is dropped.
                Assert.EndsWith("\nafter\n> ", board.Command("Print Chr(27);\"<S12,34\";Chr(10);\"after\""));

                // On the wrong baud rate the board hears noise and never answers the reset.
                Ide.Run(() => board.Terminal.ChangeBaudRate(38400));
                Assert.False(Ide.Run(() => board.Main.ResetVM2(VM2ResetType.ClearMemoryYes)).Result);
            }
        }
    }
}
