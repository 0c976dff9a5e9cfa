/*
 * Drives the editor settings dialog, the code styles, target switching and the settings-folder
 * commands through the main window. It checks both what open editors show and what
 * Properties.Settings keeps across a restart. A restart means closing the harness window with
 * Ide.Close, reloading the settings and taking a new window from Main. Dialogs are answered by
 * Ide.Answer callbacks; a dialog raised from inside such a callback is answered through
 * AnswerNested, which posts to the message queue.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// Editor settings, code styles, the target and the settings menu, through the main window.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Private instance members, used to read the message box's text field and to call the
        /// dialog's SelectStyle.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// The main window with its parser timer stopped: parsing is not tested here.
        /// </summary>
        private static VenomIdeMDI Main => Ide.Quiet;

        private static EditorForm Open(string name, string text)
        {
            return Ide.Open(Ide.Write(name, text));
        }

        /// <summary>
        /// The watcher does not run while a dialog's answer runs, so a dialog the answer raises is
        /// answered from the queue of the dialog's own message loop.
        /// </summary>
        private static void AnswerNested(Form owner, Action<Form> answer)
        {
            // BeginInvoke only queues the call. The nested dialog, opened afterwards, runs its own
            // modal loop, which pumps the queued call, and by then that dialog is the last open
            // form.
            owner.BeginInvoke((Action)(() => answer(Application.OpenForms.Cast<Form>().Last())));
        }

        private static void Click(Form dialog, string button)
        {
            // Buttons are matched on their text with & removed, since accelerator marks are part
            // of it.
            dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
        }

        private static void CloseAll()
        {
            Ide.Menu("Menu_File_Close_all_Click");
            Ide.Resume();
        }

        [Fact]
        public void EditorSettingsApplyToOpenEditorsAndPersist()
        {
            VenomIdeMDI main = Main;
            EditorForm ef = Open("settings.vnm", "To Main\r\nEnd\r\n");
            string message = null;
            Ide.Answer<EditorSettingsForm>(dialog =>
            {
                dialog.FontNameBox.Text = "DejaVu Sans Mono";
                dialog.FontSizeBox.Text = "14";
                // A tab width that is not a number brings a message box and the default width of
                // 4.
                dialog.TabWidthBox.Text = "wide";
                dialog.UseTabsBox.Checked = true;
                // The message box opens from the OK click inside this answer, so it is answered as
                // a nested dialog, and its text is read from its private msgbox_text field.
                AnswerNested(dialog, box =>
                {
                    message = (string)box.GetType().GetField("msgbox_text", Private).GetValue(box);
                    Click(box, "OK");
                });
                dialog.AcceptButton.PerformClick();
            });
            Ide.Menu("editorSettingsToolStripMenuItem_Click");
            Assert.Equal("Could not read the tab width field;\na default value of 4 was used.", message);
            // The font goes from the default style to every style.
            Func<object[]> applied = () => Ide.Run(() => new object[] { ef.Editor.Styles[VenomStyleLexer.STYLE_DEFAULT].Font,
                ef.Editor.Styles[VenomStyleLexer.VENOM_KEYWORD_STYLE].Size, ef.Editor.UseTabs, ef.Editor.TabWidth });
            // Reads the font name from the default style but the size from the keyword style; tabs
            // are on, and the width is 4 after the unreadable entry.
            Assert.Equal(new object[] { "DejaVu Sans Mono", 14, true, 4 }, applied());

            // Closing the window stores the settings; after a reload, a new window and a new
            // editor show them read back from storage.
            CloseAll();
            Ide.Close();
            Properties.Settings.Default.Reload();
            main = Main;
            ef = Open("settings2.vnm", "");
            Assert.Equal(new object[] { "DejaVu Sans Mono", 14, true, 4 }, applied());
            // Reset is called so that later tests do not see these values.
            Ide.Run(() => main.settings.Reset());
            CloseAll();
        }

        [Fact]
        public void SettingsLeftAtTheirDefaultsAreSavedWithTheirValuesWhenTheMainWindowCloses()
        {
            string path = Ide.Write("recent.vnm", "");
            Ide.Open(path);
            Ide.Close();
            // A new Settings instance reads what was stored rather than the Default instance held
            // in memory.
            var saved = new Properties.Settings();
            Assert.Equal(new object[] { "Courier New", 10, 4, false }, new object[] { saved.EditorFontName, saved.EditorFontSize, saved.EditorTabWidth, saved.EditorUseTabs });
            // Opening a file puts its path in the recent files list, which is stored as well.
            Assert.Contains(path, saved.RecentFiles);
        }

        [Fact]
        public void CodeStylesAreShownChangedResetAndLeftAloneOnCancel()
        {
            VenomIdeMDI main = Main;
            EditorForm ef = Open("styles.vnm", "x := 12\r\n");
            // SelectStyle is called by reflection to show one style in the dialog, with no list
            // control being clicked.
            MethodInfo selectStyle = typeof(EditorSettingsForm).GetMethod("SelectStyle", Private);
            // Looked up from the window's live list each time, so every check sees the current
            // state.
            Func<VenomCodeStyle> numbers = () => main.VenomCodeStyleList.Single(s => s.StyleNumber == VenomStyleLexer.NUMBER_STYLE);
            object[] sample = null;
            Ide.Answer<EditorSettingsForm>(dialog =>
            {
                selectStyle.Invoke(dialog, new object[] { numbers() });
                // Captured before anything changes: the number style's sample text, foreground
                // colour and bold box.
                sample = new object[] { dialog.SampleBox.Text, dialog.SampleBox.ForeColor.ToArgb(), dialog.BoldBox.Checked };
                dialog.ItalicBox.Checked = true;
                // The background button opens a colour dialog modally; the nested answer sets the
                // form's ColourDialog colour and then clicks OK.
                AnswerNested(dialog, colours =>
                {
                    dialog.ColourDialog.Color = Color.Purple;
                    Click(colours, "OK");
                });
                dialog.BackColourButton.PerformClick();
                dialog.AcceptButton.PerformClick();
            });
            Ide.Menu("editorSettingsToolStripMenuItem_Click");
            Assert.Equal(new object[] { "Numbers", Color.Red.ToArgb(), false }, sample);
            Assert.Equal(FontStyle.Italic, numbers().FontStyle);
            // The open editor takes the purple background and the italic, and keeps the red
            // foreground.
            Assert.Equal(new object[] { Color.Purple.ToArgb(), Color.Red.ToArgb(), true }, Ide.Run(() => new object[]
            {
                ef.Editor.Styles[VenomStyleLexer.NUMBER_STYLE].BackColor.ToArgb(), ef.Editor.Styles[VenomStyleLexer.NUMBER_STYLE].ForeColor.ToArgb(),
                ef.Editor.Styles[VenomStyleLexer.NUMBER_STYLE].Italic
            }));

            // Cancel puts back what was changed, the defaults too.
            Ide.Answer<EditorSettingsForm>(dialog =>
            {
                selectStyle.Invoke(dialog, new object[] { numbers() });
                // Bold and then the default styles are applied in the dialog, and Cancel has to
                // undo both.
                dialog.BoldBox.Checked = true;
                dialog.DefaultStylesButton.PerformClick();
                dialog.CancelButton.PerformClick();
            });
            Ide.Menu("editorSettingsToolStripMenuItem_Click");
            Assert.Equal(new object[] { Color.Purple.ToArgb(), FontStyle.Italic }, new object[] { numbers().BackArgb, numbers().FontStyle });

            Ide.Answer<EditorSettingsForm>(dialog =>
            {
                // Default styles with OK put the number style back to a white background and a
                // regular font, both in the list and in the open editor.
                dialog.DefaultStylesButton.PerformClick();
                dialog.AcceptButton.PerformClick();
            });
            Ide.Menu("editorSettingsToolStripMenuItem_Click");
            Assert.Equal(new object[] { Color.White.ToArgb(), FontStyle.Regular }, new object[] { numbers().BackArgb, numbers().FontStyle });
            Assert.Equal(Color.White.ToArgb(), Ide.Run(() => ef.Editor.Styles[VenomStyleLexer.NUMBER_STYLE].BackColor.ToArgb()));
            CloseAll();
        }

        [Fact]
        public void DefaultStylesHaveTheirOwnNumbersAndBackgroundsThatCopiesKeep()
        {
            var defaults = VenomStyleLexer.DefaultCodeStyleList();
            Func<int, int> back = number => defaults.Single(s => s.StyleNumber == number).BackArgb;
            // The number of distinct style numbers equals the number of styles, so no two default
            // styles share a number.
            Assert.Equal(defaults.Count, defaults.Select(s => s.StyleNumber).Distinct().Count());
            Assert.Equal(new[] { Color.FromArgb(245, 245, 245).ToArgb(), Color.Yellow.ToArgb(), Color.White.ToArgb() },
                         new[] { back(VenomStyleLexer.EMBEDDED_TEXT_STYLE), back(VenomStyleLexer.STYLE_BRACELIGHT), back(VenomStyleLexer.COMMENT_STYLE) });
            // The copy keeps the name, the background and the font style.
            VenomCodeStyle copy = defaults.Single(s => s.StyleNumber == VenomStyleLexer.STYLE_BRACEBAD).Copy();
            Assert.Equal(new object[] { "Brace no match", Color.FromArgb(255, 190, 190).ToArgb(), FontStyle.Bold },
                         new object[] { copy.StyleName, copy.BackArgb, copy.FontStyle });
        }

        [Fact]
        public void StylesGoThroughTheSettingsAndUnreadableOnesGiveTheDefaults()
        {
            VenomIdeMDI main = Main;
            // Changes made directly to the window's list, without the dialog, are still stored
            // when the window closes.
            Ide.Run(() =>
            {
                VenomCodeStyle comments = main.VenomCodeStyleList.Single(s => s.StyleNumber == VenomStyleLexer.COMMENT_STYLE);
                comments.ForeArgb = Color.Teal.ToArgb();
                comments.FontStyle = FontStyle.Bold | FontStyle.Italic;
            });
            Ide.Close();
            Properties.Settings.Default.Reload();
            main = Main;
            VenomCodeStyle stored = Ide.Run(() => main.VenomCodeStyleList.Single(s => s.StyleNumber == VenomStyleLexer.COMMENT_STYLE));
            // The foreground and font style come back as they were set, and the background stays
            // at its default white.
            Assert.Equal(new object[] { Color.Teal.ToArgb(), FontStyle.Bold | FontStyle.Italic, Color.White.ToArgb() },
                         new object[] { stored.ForeArgb, stored.FontStyle, stored.BackArgb });
            Assert.Equal(VenomStyleLexer.DefaultCodeStyleList().Count, Ide.Run(() => main.VenomCodeStyleList.Count));

            // What does not read as a style list gives the default styles.
            Ide.Close();
            // Set after closing, so the next window reads a value that is not a valid style list;
            // comments then get the default green.
            Properties.Settings.Default.VenomCodeStyles = "<ArrayOfVenomCodeStyle><broken";
            main = Main;
            Assert.Equal(Color.Green.ToArgb(), Ide.Run(() => main.VenomCodeStyleList.Single(s => s.StyleNumber == VenomStyleLexer.COMMENT_STYLE).ForeArgb));
        }

        [Fact]
        public void TargetSwitchRetitlesAsksTheBaudRateRestylesAndPersists()
        {
            VenomIdeMDI main = Main;
            // "Start" sits at offset 0 and "Sqrt" at offset 6.
            EditorForm ef = Open("target.vnm", "Start Sqrt\r\n");
            Func<int[]> styles = () => Ide.Run(() => new[] { ef.Editor.GetStyleAt(0), ef.Editor.GetStyleAt(6) });
            Assert.Equal(new[] { VenomStyleLexer.VENOM_KEYWORD_STYLE, VenomStyleLexer.VENOM_KEYWORD_STYLE }, styles());

            Ide.Messages.Clear();
            // Yes to the baud-rate question that switching raises, which sets the terminal's port
            // to 38400.
            Ide.Answer("Yes");
            Ide.Menu("VM1ToolStripMenuItem_Click");
            Assert.Equal("Set Baud Rate to default for new target setting? (38400 baud)", Ide.Messages[0]);
            Assert.Equal(38400, Ide.Run(() => main.terminalForm.serialPort1.BaudRate));
            Assert.StartsWith("VenomIDE (VM1)", Ide.Run(() => main.Text));
            // VM1's words come from Venom1Keywords.ini.
            Assert.Equal(new[] { VenomStyleLexer.VENOM_MESSAGE_STYLE, VenomStyleLexer.STYLE_DEFAULT }, styles());
            Ide.Menu("targetToolStripMenuItem_DropDownOpening");
            // The opening handler checks only the item for the current target.
            Assert.Equal(new[] { false, true }, Ide.Run(() => new[] { "VM2ToolStripMenuItem", "VM1ToolStripMenuItem" }.Select(item => T.Get<ToolStripMenuItem>(Ide.Form, item).Checked).ToArray()));

            // VM1 is not parsed; the status bar is left empty.
            Assert.True(Ide.Run(() => main.ParsingNeeded));
            // The flag is cleared and the worker's two handlers are called directly with null
            // arguments, to show that VM1 leaves the status label empty.
            Ide.Run(() => main.ParsingNeeded = false);
            Ide.Menu("ParserBackgroundWorker_DoWork", null, null);
            Ide.Menu("ParserBackgroundWorker_RunWorkerCompleted", null, null);
            Assert.Equal("", Ide.Run(() => main.SyntaxErrorToolStripLabel.Text));

            // The target survives a restart: the new window reads VM1 and titles itself to match.
            Ide.Close();
            Properties.Settings.Default.Reload();
            main = Main;
            Assert.Equal(TargetType.VM1, Ide.Run(() => main.targetType));
            Assert.StartsWith("VenomIDE (VM1)", Ide.Run(() => main.Text));

            // Back on VM2 the port's rate is asked again; the same target again asks nothing.
            Ide.Messages.Clear();
            Ide.Answer("Yes");
            Ide.Menu("VM2ToolStripMenuItem_Click");
            // The second click, on the target already chosen, asks nothing, so only one baud
            // question is asked.
            Ide.Menu("VM2ToolStripMenuItem_Click");
            Assert.Single(Ide.Messages, m => m.StartsWith("Set Baud Rate"));
            Assert.Equal("Set Baud Rate to default for new target setting? (115200 baud)", Ide.Messages[0]);
            Assert.Equal(115200, Ide.Run(() => main.terminalForm.serialPort1.BaudRate));
            Assert.DoesNotContain("VM1", Ide.Run(() => main.Text));
            CloseAll();
        }

        [Fact]
        public void SettingsAndInstallationFoldersOpenInTheDesktopsFileManager()
        {
            VenomIdeMDI main = Main;
            // An opener of our own, first on the path, notes what it is asked to open.
            string bin = Path.Combine(Ide.Folder, "opener"), opened = Path.Combine(bin, "opened.txt");
            Directory.CreateDirectory(bin);
            // The script appends its first argument, one line per call, to opened.txt in its own
            // folder.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"$(dirname \"$0\")/opened.txt\"\n");
            // WaitForExit makes sure the script is executable before PATH is pointed at it.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", "+x " + bin + "/xdg-open") { UseShellExecute = false }).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Putting the folder first in the colon-separated PATH means a lookup of xdg-open
            // finds this script before any other.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                // The IDE's private GetOurConfiguration gives the settings file's path; its folder
                // is deleted so that the command has to create it, as checked below.
                object config = typeof(VenomIdeMDI).GetMethod("GetOurConfiguration", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                string settingsFolder = Path.GetDirectoryName((string)config.GetType().GetProperty("FilePath").GetValue(config));
                if (Directory.Exists(settingsFolder)) Directory.Delete(settingsFolder, true);
                // Each opener runs on its own; the second is asked for once the first has run.
                Ide.Menu("openSettingsDirectoryToolStripMenuItem_Click");
                // The second command runs only after the first opener has written its line, so the
                // two lines arrive in order.
                Ide.WaitFor(() => File.Exists(opened), what: "the first opener");
                Ide.Menu("openInstallationToolStripMenuItem_Click");
                Ide.WaitFor(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 2, what: "the opener");
                Assert.Equal(new[] { settingsFolder, Ide.Folder }, File.ReadAllLines(opened));
                Assert.True(Directory.Exists(settingsFolder));
            }
            finally
            {
                // PATH is restored even when an assert fails.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
