/*
 * Exercises project handling end to end by calling the main window's Project and File menu
 * handlers through the Ide harness, then checking tabs, the window title, collected messages and
 * the files written to disk. Each test writes its source files and .vpj project files under
 * Ide.Folder. It opens a project through the Open menu, the list-of-files handler or a file drop.
 * Dialogs are answered by Ide.Answer calls made before the call that raises them. All the tests
 * use one main window, so every test but one ends with Finish, which leaves no project or file
 * open for the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// Projects, driven through the main window's Project menu handlers.
    /// </summary>
    public class ProjectTests
    {
        /// <summary>
        /// The main window, its parser timer stopped until Finish: parser reports would take answers.
        /// </summary>
        private static VenomIdeMDI Main => Ide.Quiet;

        /// <summary>
        /// Builds the XML project form: optional extra elements such as a version or target come
        /// first, then a ProjectFiles list with one string element per name. For example, files
        /// a.vnm and b.vnm give
        /// &lt;ProjectFiles&gt;&lt;string&gt;a.vnm&lt;/string&gt;&lt;string&gt;b.vnm&lt;/string&gt;&lt;/ProjectFiles&gt;.
        /// The path that Ide.Write returns is what the tests open and compare with
        /// ProjectFilePathName.
        /// </summary>
        private static string XmlProject(string relativePath, string extra, params string[] files)
        {
            return Ide.Write(relativePath, "<VenomProject>" + extra + "<ProjectFiles>" +
                string.Concat(files.Select(f => "<string>" + f + "</string>")) + "</ProjectFiles></VenomProject>");
        }

        /// <summary>
        /// Answers the file dialog with the name typed, or the one offered.
        /// </summary>
        private static void PickFile(string fileName)
        {
            // Takes the most recently opened form whose type is named DialogForm, so a dialog
            // opened over another one is the one that gets answered.
            Form dialog = Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == "DialogForm");
            // A null name accepts the name the dialog offers; otherwise the name is typed into the
            // first combo box with DropDown style, the kind that takes typed text.
            if (fileName != null) dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
            // Clicks whichever of Open or Save the dialog shows, so one helper serves both open
            // and save dialogs.
            dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        }

        /// <summary>
        /// For a file dialog opened while the harness answers another: its timer waits till then.
        /// </summary>
        private static void PickFileLater(string fileName)
        {
            // A Windows Forms timer ticks on the UI thread's message loop, which a modal dialog
            // keeps pumping, so the check can run after the dialog appears.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                // Until a DialogForm is open and visible, each tick returns and the timer keeps
                // polling every 50 ms.
                if (!Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "DialogForm" && f.Visible)) return;
                // Disposing the timer stops it before PickFile runs, so a later tick cannot answer
                // a second time while the dialog's loop is still pumping.
                timer.Dispose();
                PickFile(fileName);
            };
            timer.Start();
        }

        private static void Open(string path)
        {
            // The cast to object keeps the string array as one argument; otherwise a string[]
            // could be taken as an object[] parameter array and become the argument list itself.
            Ide.Menu("OpenListOfFiles", (object)new[] { path });
        }

        private static EditorForm Editor(VenomIdeMDI main, string fileName)
        {
            // Single throws when no editor, or more than one, has this name, so a file opened
            // twice also fails the test.
            return main.EditorForms.Single(ef => ef.FileName == fileName);
        }

        private static string[] Tabs(VenomIdeMDI main)
        {
            // Only tab pages tagged with an EditorForm count, which leaves out tabs such as an
            // undocked navigation panel; texts come back in tab order.
            return Ide.Run(() => main.MdiTabControl.TabPages.Cast<TabPage>().Where(t => t.Tag is EditorForm).Select(t => t.Text).ToArray());
        }

        private static void Finish()
        {
            // Marking every editor at its save point first means the closes below ask no save
            // questions for which no answer is waiting.
            Ide.Run(() => Ide.Form.EditorForms.ForEach(ef => ef.SetSavePoint()));
            Ide.Menu("Menu_Project_Close_Click");
            Ide.Menu("Menu_File_Close_all_Click");
            // Resume follows the closes, ending the stop on the parser timer that Main's Quiet
            // window began.
            Ide.Resume();
        }

        [Fact]
        public void NewProjectFromTheCurrentFileIsWrittenBesideIt()
        {
            VenomIdeMDI main = Main;
            Ide.Messages.Clear();
            // With a new, unsaved document the command refuses and reports it, and that report is
            // the only message.
            Ide.Menu("Menu_File_New_Click");
            Ide.Menu("createNewProjectFromCurrentFileToolStripMenuItem_Click");
            Assert.StartsWith("The current document has not been saved", Ide.Messages.Single());
            Finish();

            string code = Ide.Write("create/main.vnm", "To Main\r\nEnd\r\n");
            Open(code);
            // Creating the project raises a file dialog, taken with its offered name, which the
            // asserts show is main.vpj beside main.vnm; a question answered No follows it.
            Ide.Answer<Form>(dialog => PickFile(null));
            Ide.Answer("No");
            Ide.Menu("createNewProjectFromCurrentFileToolStripMenuItem_Click");
            string project = Path.Combine(Ide.Folder, "create", "main.vpj");
            Assert.Equal(project, Ide.Run(() => main.project.ProjectFilePathName));
            Assert.StartsWith("VenomIDE - Project: main", Ide.Run(() => main.Text));
            Assert.Contains("<string>main.vnm</string>", File.ReadAllText(project));
            // The current file becomes the project's first file, numbered 1.
            Assert.Equal(1, Ide.Run(() => main.EditorForms.Single().ProjectOrder));
            // The new project notices a change made outside.
            File.SetLastWriteTime(project, DateTime.Now.AddSeconds(5));
            // A write time five seconds ahead is later than when the project wrote the file, and
            // IsExternallyModified reports that as true.
            Assert.True(Ide.Run(() => main.project.IsExternallyModified()));
            Ide.Run(() => main.project.CloseProjectOnly());
            Finish();
        }

        [Fact]
        public void AProjectOpensItsFilesInOrderReportsMissingOnesAndAppliesItsVersion()
        {
            VenomIdeMDI main = Main;
            Ide.Write("open/b.vnm", "Has Private\r\n");
            Ide.Write("open/sub/a.vnm", "A\r\n");
            Ide.Write("lib/c.vnm", "C\r\n");
            // Seven entries: three files that exist, one of them in a subfolder and one in a
            // sibling folder, followed by four missing ones; the version is 20140101.
            string project = XmlProject("open/order.vpj", "<VenomVersion>20140101</VenomVersion>",
                "b.vnm", "sub\\a.vnm", "..\\lib\\c.vnm", "gone1.vnm", "gone2.vnm", "gone3.vnm", "gone4.vnm");
            Ide.Messages.Clear();
            // Queued before the menu call that opens the file dialog, which this answer then fills
            // in with the project path.
            Ide.Answer<Form>(dialog => PickFile(project));
            Ide.Menu("Menu_Project_Open_Click");
            string folder = Path.Combine(Ide.Folder, "open");
            // The first two missing files are reported one by one and the rest share one message,
            // so four missing names give three messages. Missing paths are resolved against the
            // project's folder.
            Assert.Equal(new[] { "Can't find file listed in project: " + Path.Combine(folder, "gone1.vnm"),
                                 "Can't find file listed in project: " + Path.Combine(folder, "gone2.vnm"),
                                 "More files not found - not listed." }, Ide.Messages);
            // Tabs follow project order and show bare file names, whatever folder each file is in.
            Assert.Equal(new[] { "b.vnm", "a.vnm", "c.vnm" }, Tabs(main));
            Assert.Equal(3, Ide.Run(() => main.EditFormFromPath(Path.Combine(Ide.Folder, "lib", "c.vnm")).ProjectOrder));
            // Orders count from 1, and the list has at least four entries although only three
            // files were found, so a missing file keeps a place in the list and its numbering.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Ide.Run(() => main.project.SourceCodeList.Take(4).Select(sc => sc.Order).ToArray()));
            // The open dialog's starting folder becomes the project's folder.
            Assert.Equal(folder, Ide.Run(() => T.Get<FileDialog>(Ide.Form, "openFileDialog1").InitialDirectory));

            // Version 2014 has "Has" but not yet "Private" among its keywords.
            EditorForm b = Ide.Run(() => Editor(main, "b.vnm"));
            // Offset 0 is the start of "Has", which is styled as a keyword; offset 4 starts
            // "Private", which stays at the default style under the 2014 version.
            Assert.Equal(VenomStyleLexer.VENOM_KEYWORD_STYLE, Ide.Run(() => b.Editor.GetStyleAt(0)));
            Assert.Equal(VenomStyleLexer.STYLE_DEFAULT, Ide.Run(() => b.Editor.GetStyleAt(4)));
            Finish();
        }

        [Fact]
        public void ProjectsSavedByOlderVersionsOpenAndAreSavedAsXmlOnlyWhenAgreed()
        {
            VenomIdeMDI main = Main;
            Ide.Write("old/one.vnm", "1\r\n");
            Ide.Write("old/two.vnm", "2\r\n");
            string xml = XmlProject("old/new.vpj", "", "one.vnm");
            // A blank line names no file.
            string lines = Ide.Write("old/lines.vpj", "two.vnm\r\none.vnm\r\n\r\n");
            // Of this file's two File lines, only one yields a file: the drop below opens one.vnm
            // alone.
            string sections = Ide.Write("old/sections.vpj", "[Files]\r\nFile1= one.vnm\r\n\r\nFile2=two.vnm\r\n");
            Open(xml);
            // One inserted character marks one.vnm as modified, so switching projects has to ask
            // about it.
            Ide.Run(() => main.EditorForms.Single().Editor.InsertText(0, "x"));

            // Switching asks about the old project's modified file and closes it first.
            Ide.Messages.Clear();
            // No discards the edit: one.vnm reopens from disk, as the text check shows.
            Ide.Answer("No");
            Open(lines);
            Assert.Equal("Save file 'one.vnm' before closing?", Ide.Messages.Single());
            // The line-per-file project opens in its own order, two before one, and its blank line
            // adds nothing.
            Assert.Equal(new[] { "two.vnm", "one.vnm" }, Tabs(main));
            Assert.Equal("1\r\n", Ide.Run(() => Editor(main, "one.vnm").Editor.Text));

            // Manage asks before overwriting the old format; Cancel leaves the file as it was.
            foreach (string answer in new[] { "Cancel", "OK" })
            {
                // Checked at the start of both rounds, so the Cancel round is shown to leave the
                // old format untouched before the OK round runs.
                Assert.Equal("two.vnm\r\none.vnm\r\n\r\n", File.ReadAllText(lines));
                // The manager is accepted unchanged; the overwrite question that follows gets this
                // round's answer.
                Ide.Answer<ProjectManagerForm>(manager => manager.AcceptButton.PerformClick());
                Ide.Answer(answer);
                Ide.Menu("Menu_Project_Manage_Click");
            }
            // After OK, the file is rewritten in XML form with the same names.
            Assert.Contains("<string>two.vnm</string>", File.ReadAllText(lines));

            // "[Files]" sections take the name after '='; lines not of two words are skipped.
            Ide.Run(() => main.VenomIdeMDI_DragDrop(main, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { sections }), 0, 0, 0, 0, 0)));
            Assert.Equal(new[] { "one.vnm" }, Tabs(main));
            Finish();
        }

        [Fact]
        public void TheManagerAddsRemovesAndReordersFilesAndOnlyOkKeepsTheChanges()
        {
            VenomIdeMDI main = Main;
            Ide.Messages.Clear();
            // With no project open, Manage only reports that, and the files for this test do not
            // exist yet.
            Ide.Menu("Menu_Project_Manage_Click");
            Assert.Equal("There is no project open.", Ide.Messages.Single());
            foreach (string name in new[] { "a", "b", "c" }) Ide.Write("manage/" + name + ".vnm", name + "\r\n");
            string added = Ide.Write("other dir/d.vnm", "d\r\n");
            string project = XmlProject("manage/m.vpj", "", "a.vnm", "b.vnm", "c.vnm");
            Open(project);
            // Buttons are matched on their text with & removed, because accelerator marks are part
            // of the text.
            Action<ProjectManagerForm, string> click = (manager, text) => manager.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == text).PerformClick();

            // Cancel changes nothing.
            Ide.Answer<ProjectManagerForm>(manager => { click(manager, "Remove"); click(manager, "Cancel"); });
            Ide.Menu("Menu_Project_Manage_Click");
            Assert.Equal(new[] { "a.vnm", "b.vnm", "c.vnm" }, Ide.Run(() => main.project.ProjectFiles));

            // c moves up to the top and no further, b goes, d (another folder) comes, last.
            Ide.Answer<ProjectManagerForm>(manager =>
            {
                // Index 2 is c; two Move up clicks take it to index 0, and the third does nothing
                // at the top.
                manager.FilesListBox.SelectedIndex = 2;
                click(manager, "Move up");
                click(manager, "Move up");
                click(manager, "Move up");
                // After the moves the order is c, a, b, so index 2 now selects b.
                manager.FilesListBox.SelectedIndex = 2;
                click(manager, "Remove");
                // The Add dialog opens while this answer is still running, so its answer waits on
                // a timer set up first.
                PickFileLater(added);
                click(manager, "Add...");
                // Move down leaves the result c, a, d, with d still last.
                click(manager, "Move down");
                click(manager, "OK");
            });
            Ide.Menu("Menu_Project_Manage_Click");
            // Names are kept relative to the project's folder, so d from a sibling folder gets ..\
            // and that folder's name.
            string[] files = { "c.vnm", "a.vnm", "..\\other dir\\d.vnm" };
            Assert.Equal(files, Ide.Run(() => main.project.ProjectFiles));
            // The saved file lists the same names, in the same order, as the project in memory.
            Assert.Equal(files, Regex.Matches(File.ReadAllText(project), "<string>(.*)</string>").Cast<Match>().Select(m => m.Groups[1].Value));
            // The added file opens; the removed one stays open, out of the project, first.
            Assert.Equal(new[] { "b.vnm", "c.vnm", "a.vnm", "d.vnm" }, Tabs(main));
            Assert.False(Ide.Run(() => Editor(main, "b.vnm").IsInProject));
            Finish();
        }

        [Fact]
        public void ClosingAProjectAsksAboutModifiedFilesAndClosingItsLastFileAsksToCloseIt()
        {
            VenomIdeMDI main = Main;
            foreach (string name in new[] { "a", "b" }) Ide.Write("close/" + name + ".vnm", name);
            string loose = Ide.Write("close/loose.vnm", "l");
            string project = XmlProject("close/c.vpj", "", "a.vnm", "b.vnm");
            Open(project);
            // This loose file outside the project stays open when the project closes.
            Open(loose);
            Ide.Run(() => Editor(main, "a.vnm").Editor.InsertText(0, "x"));
            // Cancel on the save question for the modified a.vnm stops the close: the project and
            // all three editors remain.
            Ide.Answer("Cancel");
            Ide.Menu("Menu_Project_Close_Click");
            Assert.True(Ide.Run(() => main.project.IsOpen && main.EditorForms.Count == 3));
            // No closes without saving, leaving only the loose file and a title with no project in
            // it.
            Ide.Answer("No");
            Ide.Menu("Menu_Project_Close_Click");
            Assert.Equal(new[] { "loose.vnm" }, Tabs(main));
            Assert.DoesNotContain("Project", Ide.Run(() => main.Text));

            // Closing the project's last file by hand asks whether to close the project.
            Open(project);
            Ide.Messages.Clear();
            // Closing the loose file and one of the project's files asks nothing while another
            // project file is still open.
            Ide.Run(() => main.EditFormFromPath(loose).Close());
            Ide.Run(() => Editor(main, "a.vnm").Close());
            Assert.Empty(Ide.Messages);
            // The question comes only when the project's last file closes, and Yes closes the
            // project as well.
            Ide.Answer("Yes");
            Ide.Run(() => main.EditorForms.Single().Close());
            Assert.StartsWith("You have closed all the files in the project", Ide.Messages.Single());
            Assert.False(Ide.Run(() => main.project.IsOpen));

            // Closing the main window closes them without asking.
            Open(project);
            Ide.Messages.Clear();
            // Closing the main window with a project open raises no message, unlike closing its
            // last file by hand; this test ends here instead of calling Finish.
            Ide.Close();
            Assert.Empty(Ide.Messages);
        }

        [Fact]
        public void RecentProjectsListNewestFirstAndTheMenuFollowsTheProject()
        {
            VenomIdeMDI main = Main;
            string first = XmlProject("recent/first.vpj", ""), second = XmlProject("recent/second.vpj", "");
            // Raises the drop-down opening handler first, which sets the items' texts and enabled
            // states, then reads the four project items with & and ... removed and " (off)" added
            // to each disabled one.
            Func<string[]> menu = () =>
            {
                Ide.Menu("projectToolStripMenuItem_DropDownOpening");
                return Ide.Run(() => new[] { "createNewProjectFromCurrentFile", "openProject", "manageProject", "closeProject" }
                    .Select(name => T.Get<ToolStripMenuItem>(Ide.Form, name + "ToolStripMenuItem"))
                    .Select(item => item.Text.Replace("&", "").Replace("...", "") + (item.Enabled ? "" : " (off)")).ToArray());
            };
            Ide.Menu("Menu_File_New_Click");
            // With no project open, only creating and opening are enabled.
            Assert.Equal(new[] { "New project from current file", "Open a project", "Manage project (off)", "Close project (off)" }, menu());
            Open(first);
            Open(second);
            // With a project open, Open becomes Switch, and creating a project from the current
            // file is disabled.
            Assert.Equal(new[] { "New project from current file (off)", "Switch project", "Manage project", "Close project" }, menu());
            ToolStripItem[] recent = Ide.Run(() => main.recentProjectsToolStripMenuItem.DropDownItems.Cast<ToolStripItem>().ToArray());
            // The most recently opened project comes first, and each item shows the full path.
            Assert.Equal(new[] { second, first }, recent.Take(2).Select(item => item.Text));
            // Clicking the older entry switches back to that project.
            Ide.Run(() => recent[1].PerformClick());
            Assert.Equal(first, Ide.Run(() => main.project.ProjectFilePathName));
            Finish();
        }

        [Fact]
        public void AProjectFileChangedOutsideIsReloadedWithItsTargetOrIgnored()
        {
            VenomIdeMDI main = Main;
            foreach (string name in new[] { "a", "b" }) Ide.Write("reload/" + name + ".vnm", name);
            string project = XmlProject("reload/r.vpj", "", "a.vnm");
            Open(project);
            // Rewrites the project with a VM1 target and a second file, then moves its write time
            // ahead by the given seconds so it reads as changed outside; the second change uses a
            // later time than the first.
            Action<string, int> changeOutside = (file, seconds) =>
            {
                XmlProject("reload/r.vpj", "<TargetType>VM1</TargetType>", "a.vnm", file);
                File.SetLastWriteTime(project, DateTime.Now.AddSeconds(seconds));
            };

            Ide.Messages.Clear();
            // Answers in order: Yes to the reload question, then No to the baud-rate question that
            // the VM1 target raises.
            Ide.Answer("Yes");
            Ide.Answer("No"); // the baud rate for VM1
            changeOutside("b.vnm", 5);
            // The reload comes from a later check, not from this call, so the test waits until the
            // second file is open.
            Ide.WaitFor(() => main.EditorForms.Count == 2);
            Assert.StartsWith("The project file has been modified outside VenomIDE.", Ide.Messages[0]);
            Assert.Equal(TargetType.VM1, Ide.Run(() => main.targetType));
            Assert.StartsWith("VenomIDE (VM1) - Project: r", Ide.Run(() => main.Text));

            // Declined, nothing changes and the same change is not reported again.
            Ide.Answer("No");
            // gone.vnm would join the project only if this reload were accepted.
            changeOutside("gone.vnm", 10);
            // The count reaches three once this second reload question has been asked.
            Ide.WaitFor(() => Ide.Messages.Count == 3);
            // Sleeping 2.5 seconds gives time for further checks, and the count must still be
            // three.
            System.Threading.Thread.Sleep(2500);
            Assert.Equal(3, Ide.Messages.Count);
            Assert.Equal(new[] { "a.vnm", "b.vnm" }, Ide.Run(() => main.project.ProjectFiles));
            // Back on VM2, so the next tests do not start on the VM1 target.
            Ide.Run(() => main.ChangeTargetType(TargetType.VM2));
            Finish();
        }
    }
}
