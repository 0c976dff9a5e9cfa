/*
 * Drives the running IDE window through the Ide harness to cover five areas: the visual designer
 * opened by Alt+D, the help menu, files dropped on the window, secondary-instance startup with
 * command-line parsing, and the unhandled-exception report. Each test gets the form from Ide.Form
 * and does UI work inside Ide.Run. Answers to dialogs are queued with Ide.Answer before the action
 * that opens them, and the texts those dialogs showed are checked in Ide.Messages. Private
 * handlers are reached by name through T.Call and T.Click. Some tests call Ide.Close, and later
 * ones set Ide.Invocation before the next Ide.Form is used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// The visual designer, help, dropped help files, instances and the command line, and the
    /// unhandled-exception report.
    /// </summary>
    public class MiscTests
    {
        private static VenomIdeMDI Main()
        {
            return Ide.Form;
        }

        /// <summary>
        /// Runs an action that opens modal dialogs and waits until it has returned.
        /// </summary>
        private static void Modal(Action action)
        {
            // A modal dialog blocks the action until an answer queued beforehand closes it, so the
            // test only polls for completion, for up to 20000 ms.
            IAsyncResult done = Ide.Start(action);
            Ide.WaitFor(() => done.IsCompleted, 20000, "the dialog to close");
        }

        /// <summary>
        /// The next designer stays open until ready holds; it is then handed to the action.
        /// </summary>
        private static void AnswerWhen(Func<VisualDesigner, bool> ready, Action<VisualDesigner> handle)
        {
            // When ready is false the form is not handled and the same pair is queued again, so
            // handle runs only on a designer for which ready holds.
            Ide.Answer<VisualDesigner>(f => { if (ready(f)) handle(f); else AnswerWhen(ready, handle); });
        }

        [Fact]
        public void AltDOpensTheDesignerOfTheClassUnderTheCaretWhichLogsInAndTakesTheDisplaySize()
        {
            // The board fixture keeps what the IDE sends in Received, and ClearReceived empties
            // it.
            using (var board = new Board())
            {
                VenomIdeMDI main = Main();
                string path = Ide.Write("screen.vnm", "; screen\r\nClass Screen\r\n  title String\r\n  count Int\r\n  To Show\r\n    Print title\r\n  End\r\nEnd\r\nTo Main\r\nEnd\r\n");
                EditorForm ef = Ide.Run(() => main.OpenForEditing(path));
                // The label is emptied first, so a "No errors" left over from an earlier parse
                // can't satisfy the wait.
                Ide.Run(() => { main.SyntaxErrorToolStripLabel.Text = ""; main.ParsingNeeded = true; });
                Ide.WaitFor(() => !main.ParsingNeeded && main.SyntaxErrorToolStripLabel.Text.StartsWith("No errors"), 20000, "the parse");
                // The private KeyDown handler gets Alt+D directly, and it runs inside Modal
                // because it opens a message box or the designer.
                Action altD = () => Modal(() => T.Call(main, "VenomIdeMDI_KeyDown", main, new KeyEventArgs(Keys.Alt | Keys.D)));

                Ide.Run(() => ef.GotoLine(9));
                altD();
                Assert.Equal("Please move the cursor inside a Class you want to design.", Ide.Messages.Single());

                // The designer needs DesignerHelper.vnm in the working folder; the later check
                // finds it sent to the board as a PROGRAM command.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DesignerHelper.vnm"), Path.Combine(Ide.Folder, "DesignerHelper.vnm"), true);
                Ide.Run(() => ef.GotoLine(5));
                // It is opened twice to show that a closed designer can be opened again once the
                // terminal form has let go of it.
                for (int show = 0; show < 2; show++)
                {
                    string seen = null;
                    // The designer is only checked after its status has moved past the login text.
                    AnswerWhen(f => f.StatusLabel.Text != "Logging in to the board...", f =>
                    {
                        // All visible facts are packed into one string so a single comparison
                        // checks the title, members, status, size, surface, and the terminal
                        // form's link to this designer.
                        seen = string.Join("|", f.Text, string.Join(",", f.MemberList.Items.Cast<string>()), f.StatusLabel.Text, f.SizeLabel.Text,
                                           f.DesignSurface.Visible, f.DesignSurface.Size, main.terminalForm.Designer == f);
                        f.Close();
                    });
                    // The received text is cleared so the PROGRAM check applies to this opening
                    // only.
                    board.ClearReceived();
                    altD();
                    // The members appear in declaration order (title, count, Show), and the
                    // display size is 320 x 240.
                    Assert.Equal("Visual Designer - Screen|title,count,Show|Logged in to the board.|Display 320 x 240 pixels|True|{Width=320, Height=240}|True", seen);
                    Assert.Null(Ide.Run(() => main.terminalForm.Designer));
                    Assert.Contains("PROGRAM \"DesignerHelper.vnm\" 0 $", board.Received);
                }
                Assert.Single(Ide.Messages);
                Ide.Run(() => ef.Close());
            }
        }

        [Fact]
        public void HelpOpensTheTargetsHelpFileFromTheInstallationFolderInTheDesktopsViewer()
        {
            VenomIdeMDI main = Main();
            // An opener of our own, first on the path, notes what it is asked to open.
            string bin = Path.Combine(Ide.Folder, "help-opener"), opened = Path.Combine(bin, "opened.txt");
            // The script appends its first argument to opened.txt beside itself, so each open
            // request becomes one line there.
            Ide.Write("help-opener/xdg-open", "#!/bin/sh\necho \"$1\" >> \"$(dirname \"$0\")/opened.txt\"\n");
            Process.Start(new ProcessStartInfo("chmod", "+x " + bin + "/xdg-open") { UseShellExecute = false }).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH entries are joined with ':' here, and the finally block puts the old PATH back
            // even if an assertion fails.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                string help = Path.Combine(Ide.Folder, "D042_Venom2_Help.chm");
                // With no help file in the folder the menu item only reports it and opens nothing.
                File.Delete(help);
                Ide.Messages.Clear();
                Ide.Run(() => T.Click(main, "venomHelpToolStripMenuItem_Click"));
                Assert.Equal("Can't find the help file " + help, Ide.Messages.Single());

                File.WriteAllText(help, "help");
                Ide.Run(() => T.Click(main, "venomHelpToolStripMenuItem_Click"));
                Ide.WaitFor(() => File.Exists(opened), what: "the opener");
                // Exactly one line means one open request, carrying the help file's full path.
                Assert.Equal(new[] { help }, File.ReadAllLines(opened));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void DroppedHelpFilesAreInstalledOverTheOldCopyAfterTheQuestionAndNoEditorOpens()
        {
            VenomIdeMDI main = Main();
            // Wraps the files as FileDrop data and calls the drop handler inside Modal, since each
            // help-like file raises a question.
            Action<string[]> drop = files => Modal(() => main.VenomIdeMDI_DragDrop(main,
                new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.None)));
            string chm = Ide.Write("dropped/D042_Venom2_Help.chm", "new help"), pdf = Ide.Write("dropped/manual.pdf", "pdf"), vnm = Ide.Write("dropped/a.vnm", "To a\r\nEnd\r\n");
            string installed = Ide.Write("D042_Venom2_Help.chm", "old help");
            // manual.pdf is removed first, so its absence later shows that Cancel installed
            // nothing.
            File.Delete(Path.Combine(Ide.Folder, "manual.pdf"));
            Ide.Messages.Clear();

            // OK answers the one question of this drop; a.vnm in the same drop raises none and
            // opens no editor, as the message list and the final check show.
            Ide.Answer("OK");
            drop(new[] { vnm, chm });
            Assert.Equal("new help", File.ReadAllText(installed));
            Ide.Answer("Cancel");
            drop(new[] { pdf });
            Assert.False(File.Exists(Path.Combine(Ide.Folder, "manual.pdf")));
            // Exactly two questions were asked, one for each non-source file, each ending in a
            // space.
            Assert.Equal(new[] { "Install and unblock 'D042_Venom2_Help.chm', over-writing any existing file with the same name? ",
                                 "Install and unblock 'manual.pdf', over-writing any existing file with the same name? " }, Ide.Messages);
            Assert.Empty(Ide.Run(() => main.EditorForms));
        }

        [Fact]
        public void SecondaryCopyOpensItsCommandLineTakesFilesFromOthersAndExitsWithoutSavingSettings()
        {
            string first = Ide.Write("cmd/first.vnm", "To a\r\n  Print 1\r\n  Print 2\r\nEnd\r\n"), sent = Ide.Write("cmd/sent.vnm", "To b\r\nEnd\r\n");
            string missing = Path.Combine(Ide.Folder, "cmd", "missing.vnm"), later = Ide.Write("cmd/later.vnm", "To c\r\nEnd\r\n");
            // The window is closed so the next Ide.Form starts with the invocation data set below.
            Ide.Close();
            Ide.Messages.Clear();
            // Recent files are kept to show that exiting without saving leaves the settings as
            // they were.
            string recent = Properties.Settings.Default.RecentFiles;
            Ide.Invocation = d => { d.SecondaryInstance = d.GotCommandLine = true; d.FilePathNames.AddRange(new[] { first, missing, later }); d.GotoLineNumber = 3; };
            // A missing file is asked about; Ignore leaves it out and the files after it open.
            Ide.Answer("Ignore");
            VenomIdeMDI main = Main();
            Assert.StartsWith("VenomIDE (2nd)", Ide.Run(() => main.Text));
            Assert.Equal(new[] { "File does not exist: " + missing }, Ide.Messages);     // no port is opened (COM1 is not there)
            Assert.False(Ide.Run(() => main.terminalForm.serialPort1.IsOpen));
            Assert.Equal(3, Ide.Run(() => main.EditFormFromPath(first).CurrentLine));
            Assert.True(Ide.Run(() => main.AlreadyOpen(later)));

            // Another copy hands a file over as WM_COPYDATA.
            var data = new WindowsNativeMethodsHelper.COPYDATASTRUCT { cbData = sent.Length + 1, lpData = sent };
            // The struct is marshalled into unmanaged memory. DestroyStructure then frees the
            // string memory made for lpData before FreeHGlobal releases the block.
            IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, pointer, false);
            // SendMessage is synchronous, so the file is already open when this returns.
            Ide.Run(() => WindowsNativeMethodsHelper.SendMessage(main.Handle, 0x004A, IntPtr.Zero, pointer));
            Marshal.DestroyStructure(pointer, typeof(WindowsNativeMethodsHelper.COPYDATASTRUCT));
            Marshal.FreeHGlobal(pointer);
            Assert.True(Ide.Run(() => main.AlreadyOpen(sent)));

            Ide.Run(() => T.Click(main, "toggleSecondaryToolStripMenuItem_Click"));
            Assert.False(Ide.Run(() => main.Text.Contains("(2nd)")));
            // After the window closes, RecentFiles must match the value read before startup.
            Ide.Run(() => T.Click(main, "exitWithoutSavingSettintgsToolStripMenuItem_Click"));
            Ide.WaitFor(() => main.IsDisposed || !main.Visible, what: "the window to close");
            Assert.Equal(recent, Properties.Settings.Default.RecentFiles);
            // Closed again so later tests don't start from this secondary window.
            Ide.Close();
        }

        [Fact]
        public void ArgumentsGiveFilesLineAndAnswerAndARunningCopyIsFoundFromItsCommandLine()
        {
            // The object is made without running a constructor, so FilePathNames must be created
            // by hand before ParseArguments adds to it.
            var data = (VenomIdeInvokationData)FormatterServices.GetUninitializedObject(typeof(VenomIdeInvokationData));
            data.FilePathNames = new System.Collections.Generic.List<string>();
            T.Call(data, "ParseArguments", (object)new[] { "a.vnm", "-L42", "-Nn", "-", "-X", "b.vpj" });
            Assert.Equal(new[] { "a.vnm", "-", "b.vpj" }, data.FilePathNames);
            Assert.Equal(42, data.GotoLineNumber);
            Assert.Equal('n', data.CreateNewInstance);
            Assert.True(data.GotCommandLine);
            // On the same object a line option that isn't a number leaves GotoLineNumber at 0, not
            // the earlier 42.
            T.Call(data, "ParseArguments", (object)new[] { "-Lx" });
            Assert.Equal(0, data.GotoLineNumber);

            // Mono names the process of another program by its runtime; the program is on its command line.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VenomIDE2.exe");
            // A real copy is started under mono with "-Nn" in the temp folder.
            Process copy = Process.Start(new ProcessStartInfo("mono", "--debug \"" + exe + "\" -Nn") { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() });
            try
            {
                // A nonzero handle means the lookup by program name found the running copy.
                Assert.NotEqual(0, new WindowsNativeMethodsHelper().FirstWindowHandleFromProcessName("VenomIDE2"));
            }
            finally
            {
                // The copy is killed and awaited even if the lookup fails, so no process outlives
                // the test.
                copy.Kill();
                copy.WaitForExit();
            }
        }

        [Fact]
        public void UnhandledExceptionsShowTheReportUntilShowAgainIsCleared()
        {
            VenomIdeMDI main = Main();
            // The exception comes back wrapped twice, once by each layer of invocation, so the
            // thrown one is two InnerExceptions down.
            Exception thrown = Assert.Throws<TargetInvocationException>(() => Ide.Run(() => T.Click(main, "testExceptionToolStripMenuItem_Click")));
            Exception test = thrown.InnerException.InnerException;
            Assert.Equal("Test exception", test.Message);
            string report = null;
            // Queues a handler for the next form. It records the title and the single text box,
            // sets the single check box to again, and clicks the only button.
            Action<bool> answer = again => Ide.Answer<Form>(f =>
            {
                report = f.Text + ": " + f.Controls.OfType<TextBox>().Single().Text;
                f.Controls.OfType<CheckBox>().Single().Checked = again;
                f.Controls.OfType<Button>().Single().PerformClick();
            });

            // From another thread the report is shown on the UI thread.
            answer(true);
            T.Call(main, "CurrentDomain_UnhandledException", this, new UnhandledExceptionEventArgs(test, false));
            Assert.StartsWith("Unhandled exception (other thread): System.Exception: Test exception", report);
            // Clearing the check box here turns off the reports that follow.
            answer(false);
            Modal(() => T.Call(main, "UiThreadUnhandleException", this, new ThreadExceptionEventArgs(test)));
            Assert.StartsWith("Unhandled exception: System.Exception: Test exception", report);

            // With showing turned off, neither handler shows a form, so report stays null and no
            // queued answer is left or used.
            report = null;
            Modal(() => T.Call(main, "UiThreadUnhandleException", this, new ThreadExceptionEventArgs(test)));
            T.Call(main, "CurrentDomain_UnhandledException", this, new UnhandledExceptionEventArgs(test, false));
            Assert.Null(report);
            Assert.Equal(0, Ide.PendingAnswers);
            Ide.Close();
        }
    }
}
