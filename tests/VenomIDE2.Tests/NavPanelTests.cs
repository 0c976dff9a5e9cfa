/*
 * Tests the navigation panel's symbol map, error list and breadcrumb trail, and the Window menu's
 * dock and view layouts along with their return at the next start. Each test builds a fresh
 * project with Open: it closes the window, writes the files and a .vpj, opens the project through
 * the private OpenProject, and waits for a parse. Private controls are then read by reflection
 * with Get, and private handlers are driven with Call, always on the UI thread through Ide.Run.
 * Tree, Trail, Row, Tabs and Menu flatten what is shown into strings so each assertion compares a
 * whole view. Finish closes the editors unsaved and then the window, so the next test starts
 * clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// The navigation panel and the window layout, on projects opened and parsed by the main form.
    /// </summary>
    public class NavPanelTests
    {
        /// <summary>
        /// Only non-public instance members are found with these flags; Get and Call both rely on
        /// them.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// Counts the projects opened so each one gets its own folder (nav1, nav2, ...).
        /// </summary>
        private static int projects;

        private static VenomIdeMDI Main { get { return Ide.Form; } }
        private static NavPanel Nav { get { return Ide.Form.navPanel; } }

        private static T Get<T>(object owner, string field)
        {
            // A wrong field name gives null from GetField and fails here with a
            // NullReferenceException.
            return (T)owner.GetType().GetField(field, Private).GetValue(owner);
        }

        private static void Call(object owner, string method, params object[] arguments)
        {
            // With no arguments given, the handler gets (null, EventArgs.Empty), which fits a
            // (sender, e) event signature.
            if (arguments.Length == 0) arguments = new object[] { null, EventArgs.Empty };
            MethodInfo info = owner.GetType().GetMethod(method, Private);
            Ide.Run(() => info.Invoke(owner, arguments));
        }

        /// <summary>
        /// Writes the files (name, text pairs) and a project of them, opens it alone in a fresh
        /// main window on VM2 as the Project menu does, waits for the parse; gives the editors.
        /// </summary>
        private static EditorForm[] Open(params string[] files)
        {
            Ide.Close();
            CloseAll();
            Ide.Run(() => Main.ChangeTargetType(TargetType.VM2));
            string folder = Path.Combine(Ide.Folder, "nav" + ++projects);
            Directory.CreateDirectory(folder);
            string list = "";
            // files alternates name and text, so it is read two at a time. Texts are written with
            // \r\n line ends, and each name goes into the project's file list.
            for (int i = 0; i < files.Length; i += 2)
            {
                File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1].Replace("\n", "\r\n"));
                list += "<string>" + files[i] + "</string>";
            }
            string vpj = Path.Combine(folder, "nav.vpj");
            File.WriteAllText(vpj, "<VenomProject><ProjectFiles>" + list + "</ProjectFiles></VenomProject>");
            Call(Main, "OpenProject", vpj);
            Reparse();
            // Only the even entries are names, so the editors come back in the order the files
            // were given.
            return Ide.Run(() => files.Where((f, i) => i % 2 == 0).Select(f => Main.EditFormFromPath(Path.Combine(folder, f))).ToArray());
        }

        private static void Reparse()
        {
            Ide.Run(() => { Main.SyntaxErrorToolStripLabel.Text = ""; Main.ParsingNeeded = true; });
            // The label was emptied just before, so the wait ends only when this parse has written
            // a result other than "Parser busy...".
            Ide.WaitFor(() => !Main.ParsingNeeded && !new[] { "", "Parser busy..." }.Contains(Main.SyntaxErrorToolStripLabel.Text), 20000, "the parse");
        }

        /// <summary>
        /// The project's files and any other editors are closed unsaved.
        /// </summary>
        private static void CloseAll()
        {
            Ide.Run(() =>
            {
                // Save points mark each editor unmodified, so the closes below ask nothing.
                foreach (EditorForm ef in Main.EditorForms) ef.SetSavePoint();
                Main.project.CloseProjectAndFiles();
                // Closes the editors that were outside the project.
                foreach (EditorForm ef in Main.EditorForms) ef.Close();
            });
        }

        private static void Finish()
        {
            CloseAll();
            Ide.Close();
        }

        private static string Tree(TreeNodeCollection nodes)
        {
            // Children follow their parent in brackets, e.g. "a.vnm[To alpha,To zeta]".
            return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? "[" + Tree(n.Nodes) + "]" : "")));
        }

        private static List<string> Trail()
        {
            BreadCrumb current;
            // The current crumb is starred. LineNumber counts from zero and is shown from one, so
            // index 8 reads "a.vnm:9".
            return Ide.Run(() => Nav.BreadCrumbs.WholeTrail(out current).Select(c => (c == current ? "*" : "") + c.EditForm.FileName + ":" + (c.LineNumber + 1)).ToList());
        }

        private static int Caret(EditorForm ef)
        {
            return Ide.Run(() => ef.CurrentLine);
        }

        private static string Tab()
        {
            return Ide.Run(() => Get<TabControl>(Nav, "tabs").SelectedTab.Text);
        }

        private static string Row(ListView list, int item)
        {
            return Ide.Run(() => list.Items[item].Text + "|" + list.Items[item].SubItems[1].Text);
        }

        private static string Tabs()
        {
            return Ide.Run(() => string.Join(",", Main.MdiTabControl.TabPages.Cast<TabPage>().Select(t => t.Text)));
        }

        private static string Menu()
        {
            // The menu handler runs first so the checks and enabled states are up to date before
            // they are read.
            Call(Main, "windowToolStripMenuItem_DropDownOpening");
            // Each item reads "+" if checked and "-" if disabled, then its text without the '&'
            // mnemonic.
            return Ide.Run(() => string.Join("|", Get<ToolStripMenuItem>(Main, "windowToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>()
                                                  .Select(i => (i.Checked ? "+" : "") + (i.Enabled ? "" : "-") + i.Text.Replace("&", ""))));
        }

        private static void ClickCloseBox(int tab)
        {
            Ide.Run(() =>
            {
                // The click lands 8 pixels inside the close box of the given tab, which goes
                // through the tab control's own mouse handling.
                var box = (System.Drawing.Rectangle)typeof(TabControlX).GetMethod("getCloseRectangle", Private).Invoke(Main.MdiTabControl, new object[] { tab });
                typeof(TabControlX).GetMethod("OnMouseClick", Private).Invoke(Main.MdiTabControl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, box.X + 8, box.Y + 8, 0) });
            });
        }

        [Fact]
        public void MapShowsTheParsedFilesSymbolsSortedFollowsEachParseAndGoesToTheSymbolClicked()
        {
            EditorForm[] ed = Open("a.vnm", "Class Shape\n  sides Int\n  To Grow\n  End\n  Private area Int\nEnd\nTo zeta\nEnd\nTo alpha\nEnd\nArray Table(2) 1, 2 End\n",
                                   "b.vnm", "To main\n  zeta\nEnd\n");
            var map = Get<TreeView>(Nav, "mapTreeView");
            Ide.WaitFor(() => map.Nodes.Count == 2, what: "the map");
            Assert.Equal("a.vnm[Array Table(2) 1, 2 End,Class Shape[Private area Int,sides Int,To Grow],To alpha,To zeta],b.vnm[To main]",
                         Ide.Run(() => Tree(map.Nodes)));
            // The file node starts expanded and the class node collapsed.
            Assert.True(Ide.Run(() => map.Nodes[0].IsExpanded && !map.Nodes[0].Nodes[1].IsExpanded));

            // Built again after each parse, keeping what was opened.
            Ide.Run(() => map.Nodes[0].Nodes[1].Expand());
            Ide.Run(() => ed[0].Editor.InsertText(ed[0].Editor.TextLength, "To beta\r\nEnd\r\n"));
            Reparse();
            // The rebuilt file node has five symbols, with beta sorted between alpha and zeta at
            // index 3, and the class node is still open.
            Ide.WaitFor(() => map.Nodes[0].Nodes.Count == 5, what: "beta");
            Assert.Equal("To beta", Ide.Run(() => map.Nodes[0].Nodes[3].Text));
            Assert.True(Ide.Run(() => map.Nodes[0].Nodes[1].IsExpanded));

            // Out of sight the map waits; the status bar's context label brings it up.
            Ide.Run(() => Nav.SelectErrorTab());
            Ide.Run(() => ed[0].Editor.InsertText(ed[0].Editor.TextLength, "To gamma\r\nEnd\r\n"));
            Reparse();
            // The wait leaves time for any update; the map must still show five symbols and carry
            // the needs-update flag.
            Thread.Sleep(1500);
            Assert.True(Ide.Run(() => Nav.sourceMapNeedsUpdate && map.Nodes[0].Nodes.Count == 5));
            Call(Main, "CodeContextStatusLabel_Click");
            Assert.Equal("Map", Tab());
            Assert.Equal(6, Ide.Run(() => map.Nodes[0].Nodes.Count));

            // A click on a symbol goes there, leaving crumbs for both places.
            Ide.Run(() => ed[1].NavigateTo(0));
            // With gamma added, index 2 is still "To alpha": Array, Class, alpha, beta, gamma,
            // zeta.
            TreeNode alpha = Ide.Run(() => map.Nodes[0].Nodes[2]);
            var click = Ide.Run(() => new TreeNodeMouseClickEventArgs(alpha, MouseButtons.Left, 1, alpha.Bounds.X + 2, alpha.Bounds.Y + 2));
            Call(Nav, "mapTreeView_NodeMouseClick", map, click);
            Assert.Same(ed[0], Ide.Run(() => Main.ActiveEditForm));
            Assert.Equal(9, Caret(ed[0]));
            Assert.Equal(new[] { "b.vnm:1", "*a.vnm:9" }, Trail());
            Finish();
        }

        [Fact]
        public void ErrorListShowsTheFirstHundredAfterAParseOrAllOnRequestAndGoesToTheErrorClicked()
        {
            EditorForm[] ed = Open("a.vnm", "To main\n" + string.Concat(Enumerable.Repeat("  Break\n", 120)) + "End\n", "b.vnm", "Print 1\n");
            var list = Get<ListView>(Nav, "errorListView");
            Call(Main, "SyntaxErrorToolStripLabel_Click");
            Assert.Equal("Errors", Tab());
            // Rows 0 to 99 are entries and row 100 is the more row: 121 minus 100 leaves 21.
            Assert.Equal(101, Ide.Run(() => list.Items.Count));
            Assert.Equal("a.vnm|Syntax error, line 2: Break used outside of loop.", Row(list, 0));
            Assert.Equal("|... 21 more: click to show all", Row(list, 100));

            Ide.Run(() => list.Items[100].Selected = true);
            Call(Nav, "errorListView_Click");
            // Clicking the more row lists every entry, with b.vnm's warning last at index 120.
            Assert.Equal(121, Ide.Run(() => list.Items.Count));
            Assert.Equal("b.vnm|Warning, line 1: Unenclosed code will execute during download", Row(list, 120));

            // The next parse bounds the list again.
            Reparse();
            Ide.WaitFor(() => list.Items.Count == 101, what: "the bounded list");

            Ide.Run(() => ed[0].NavigateTo(0));
            Ide.Run(() => list.Items[50].Selected = true);
            Call(Nav, "errorListView_Click");
            Assert.Same(ed[0], Ide.Run(() => Main.ActiveEditForm));
            Assert.Equal(52, Caret(ed[0]));
            Assert.Equal(new[] { "a.vnm:1", "*a.vnm:52" }, Trail());
            Finish();
        }

        [Fact]
        public void CrumbsTakeBackForwardTheTrailListStartAndClearAndKeepRightOverEditsAndClosedEditors()
        {
            string body = string.Concat(Enumerable.Repeat("  Print 1\n", 10));
            EditorForm[] ed = Open("a.vnm", "To first\n" + body + "End\nTo second\n" + body + "End\n", "b.vnm", "To other\n  Print 2\n  Print 3\nEnd\n");
            // A jump goes through NavigateToError as an error click would, with the same line as
            // start and end.
            Action<string, int> jump = (file, line) => Ide.Run(() => Main.NavigateToError(new ErrorInformation(line, line) { FileName = file }));
            var trail = Get<ListBox>(Nav, "trailListBox");
            Ide.Run(() => ed[0].NavigateTo(0));
            jump("a.vnm", 15);
            jump("b.vnm", 2);
            Assert.Equal(new[] { "a.vnm:1", "a.vnm:15", "*b.vnm:2" }, Trail());
            Ide.Run(() => Nav.Periodic1SecUpdate());
            Assert.Equal(new[] { "To first", "To second, Line 3", "To other, Line 2" }, Ide.Run(() => trail.Items.Cast<object>().Select(trail.GetItemText)));

            Call(Nav, "BackButton_Click");
            Call(Nav, "BackButton_Click");
            Assert.Equal(1, Caret(ed[0]));
            Call(Nav, "ForwardButton_Click");
            Assert.Equal(new[] { "a.vnm:1", "*a.vnm:15", "b.vnm:2" }, Trail());
            Assert.Equal(1, Ide.Run(() => trail.SelectedIndex));
            Assert.True(Ide.Run(() => Get<Button>(Nav, "ForwardButton").Enabled));

            // A new jump drops the way forward; a place left near the current crumb adds none.
            Ide.Run(() => ed[0].GotoLine(22));
            jump("b.vnm", 3);
            Ide.Run(() => ed[1].GotoLine(1));
            jump("a.vnm", 2);
            Assert.Equal(new[] { "a.vnm:1", "a.vnm:15", "a.vnm:22", "b.vnm:3", "*a.vnm:2" }, Trail());
            Assert.False(Ide.Run(() => Get<Button>(Nav, "ForwardButton").Enabled));

            // Choosing a list row makes that crumb current and moves the caret to it.
            Ide.Run(() => trail.SelectedIndex = 2);
            Assert.Equal(new[] { "a.vnm:1", "a.vnm:15", "*a.vnm:22", "b.vnm:3", "a.vnm:2" }, Trail());
            Assert.Equal(22, Caret(ed[0]));
            Call(Nav, "BaseButton_Click");
            Assert.Equal("*a.vnm:1", Trail()[0]);
            Call(Nav, "ForwardButton_Click");
            Call(Nav, "ClearTrailButton_Click");
            // Clear drops the crumbs before the current one and keeps it and all that follow.
            Assert.Equal(new[] { "*a.vnm:15", "a.vnm:22", "b.vnm:3", "a.vnm:2" }, Trail());

            // Text put in moves the crumbs after it; a crumb in text taken out goes.
            Func<int, int> line = n => ed[0].Editor.Lines[n - 1].Position;
            Ide.Run(() => ed[0].Editor.InsertText(line(3), "\r\n\r\n"));
            Assert.Equal(new[] { "*a.vnm:17", "a.vnm:24", "b.vnm:3", "a.vnm:2" }, Trail());
            Ide.Run(() => ed[0].Editor.DeleteRange(line(23), line(25) - line(23)));
            Assert.Equal(new[] { "*a.vnm:17", "b.vnm:3", "a.vnm:2" }, Trail());
            Ide.Run(() => Nav.Periodic1SecUpdate());
            Assert.Equal(3, Ide.Run(() => trail.Items.Count));

            // A crumb of a closed editor opens its file again.
            Ide.Run(() => ed[1].Close());
            Call(Nav, "ForwardButton_Click");
            Assert.Equal("b.vnm", Ide.Run(() => Main.ActiveEditForm.FileName));
            Assert.Equal(3, Ide.Run(() => Main.ActiveEditForm.CurrentLine));
            Finish();
        }

        [Fact]
        public void WindowMenuDocksAndUndocksThePanelsAndSetsItsViewsWithTheirChecks()
        {
            EditorForm[] ed = Open("a.vnm", "To a\nEnd\n", "b.vnm", "To b\nEnd\n");
            // In the docked view its own item is checked and disabled.
            Assert.Equal("Undock terminal window|Undock navigation window|+-Docked view|Single file view|Terminal view", Menu());
            Assert.Equal("a.vnm,b.vnm", Tabs());

            // Undocked and docked again, each panel leaves the editors as they were: the active one
            // active and maximised (Mono gives the maximised state to the active MDI child alone).
            Func<object[]> editors = () => Ide.Run(() => new object[] { ed[0].WindowState, ed[1].WindowState, Main.ActiveMdiChild, Main.ActiveEditForm });
            object[] before = editors();
            // Only the second editor's state and the active child are pinned, since Mono maximises
            // the active child alone.
            Assert.Equal(new object[] { FormWindowState.Maximized, ed[1] }, new[] { before[1], before[2] });
            foreach (string toggle in new[] { "dockTerminalToolStripMenuItem_Click", "dockNavigationToolStripMenuItem_Click" })
            {
                // Toggling twice undocks the panel and docks it again.
                Call(Main, toggle);
                Call(Main, toggle);
                Assert.Equal(before, editors());
            }

            Call(Main, "terminalViewToolStripMenuItem_Click");
            Assert.Equal("Terminal,Navigation,a.vnm,b.vnm", Tabs());
            // In terminal view both panels become tabs in front of the editors, and the terminal
            // is active and widened past 900.
            Assert.True(Ide.Run(() => Main.ActiveMdiChild == Main.terminalForm && Main.terminalForm.Width > 900));
            Assert.Equal("Dock terminal window|Dock navigation window|Docked view|Single file view|+-Terminal view", Menu());

            // Docking the navigation panel alone moves it to the right and out of the tabs, while
            // the terminal stays a tab.
            Call(Main, "dockNavigationToolStripMenuItem_Click");
            Assert.Equal(DockStyle.Right, Ide.Run(() => Nav.Dock));
            Assert.Equal("Terminal,a.vnm,b.vnm", Tabs());
            Assert.StartsWith("Dock terminal window|Undock navigation window|", Menu());

            EditorForm last = Ide.Run(() => Main.ActiveEditForm);
            Call(Main, "singleFileViewToolStripMenuItem_Click");
            // In single file view the navigation panel becomes an MDI child of the main form
            // again.
            Assert.Same(Main, Ide.Run(() => Nav.MdiParent));
            Assert.True(Ide.Run(() => Main.ActiveMdiChild == last && last.WindowState == FormWindowState.Maximized && last.Width > 900));
            Assert.Equal("Terminal,Navigation,a.vnm,b.vnm", Tabs());
            Assert.Equal("Dock terminal window|Dock navigation window|Docked view|+Single file view|Terminal view", Menu());

            // A close box closes an editor's tab, not a panel's.
            ClickCloseBox(1);
            ClickCloseBox(2);
            Ide.WaitFor(() => Main.MdiTabControl.TabCount == 3, what: "the close");
            Assert.Equal("Terminal,Navigation,b.vnm", Tabs());
            Assert.False(Ide.Run(() => Nav.IsDisposed));

            Call(Main, "dockedViewToolStripMenuItem_Click");
            // The docked view puts the terminal on the left and the navigation panel on the right,
            // leaving only editor tabs.
            Assert.Equal(new[] { DockStyle.Left, DockStyle.Right }, Ide.Run(() => new[] { Main.terminalForm.Dock, Nav.Dock }));
            Assert.Equal("b.vnm", Tabs());
            Assert.Equal("Undock terminal window|Undock navigation window|+-Docked view|Single file view|Terminal view", Menu());
            Finish();
        }

        [Fact]
        public void LayoutOpenEditorsTheirLinesAndTheActiveWindowComeBackAtTheNextStart()
        {
            EditorForm[] ed = Open("a.vnm", "To a\n\n\n\nEnd\n", "b.vnm", "To b\n\n\nEnd\n");
            // The navigation panel is undocked so that its floating place and state can be checked
            // after the restart.
            Call(Main, "dockNavigationToolStripMenuItem_Click");
            Ide.Run(() =>
            {
                ed[0].GotoLine(4);
                ed[1].GotoLine(3);
                Main.MdiTabControl.SelectedTab = ed[0].MyTabPage;
            });
            // The panel's place is noted before the close so the restarted window can be compared
            // with it.
            var place = Ide.Run(() => Nav.Location);
            Ide.Close();

            // The test waits for an editor to become the active child before reading the restored
            // layout.
            Ide.WaitFor(() => Main.ActiveMdiChild is EditorForm, what: "the active window");
            Assert.Equal("Navigation,a.vnm,b.vnm", Tabs());
            Assert.Equal(new[] { "a.vnm:4", "b.vnm:3" }, Ide.Run(() => Main.EditorForms.Select(f => f.FileName + ":" + f.CurrentLine)));
            Assert.True(Ide.Run(() => Main.ActiveMdiChild.Text == "a.vnm" && Main.ActiveMdiChild.WindowState == FormWindowState.Maximized
                                      && Main.MdiTabControl.SelectedTab.Text == "a.vnm"));
            Assert.Equal(place, Ide.Run(() => Nav.Location));
            Assert.True(Ide.Run(() => Nav.Dock == DockStyle.None && Nav.WindowState == FormWindowState.Normal));

            // Docking again before Finish keeps this undocked layout from carrying over to the
            // next start.
            Call(Main, "dockNavigationToolStripMenuItem_Click");
            Finish();
        }
    }
}
