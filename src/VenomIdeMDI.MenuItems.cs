/*
 * Handles the main window's menu, toolbar, timer and window-message events for an editor whose MDI
 * children are editor forms, a terminal form and a navigation panel. Most edit commands first
 * check NotFocusedOnEditWindow and then pass the work to the active editor form. Dropped files and
 * WM_COPYDATA messages both go through OpenListOfFiles. It opens a project, offers to install help
 * files, or opens each file and then calls ReconfigureSourceCode, which renumbers editors, syncs
 * the project list, flags a parse and rebuilds the tabs. A parser timer starts the background
 * worker whenever ParsingNeeded is set, and the completion handler restyles editors, shows error
 * indicators and runs any one-shot actions queued in fields. The target type sets the default baud
 * rate, the help and keyword files, and whether parsing runs at all.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Configuration;

namespace VenomIDE2
{
    public partial class VenomIdeMDI : Form
    {
        #region MenuItems
        /// <summary>
        /// Helper windows are undocked before the editor is maximised, so it can take the whole
        /// client area rather than the space left between docked panels.
        /// </summary>
        private void singleFileViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no active editor form the command does nothing, and the helper windows keep
            // their docking.
            if (ActiveEditForm != null)
            {
                terminalForm.UnDock();
                navPanel.UnDock();
                // Brought to the front first: Mono maximises an MDI child that is not the active
                // one in name only, leaving its size as it was.
                ActiveEditForm.Activate();
                ActiveEditForm.WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// Docks the terminal on the left and navigation on the right. Once both are docked, the
        /// Window menu shows this item as checked and disables it.
        /// </summary>
        private void dockedViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            terminalForm.MakeDocked(DockStyle.Left);
            navPanel.MakeDocked(DockStyle.Right);
        }

        private void dockTerminalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // DockStyle.None means the window is currently a floating MDI child, so this toggles
            // between that state and a left dock. The resize that follows fits the content to the
            // new layout either way.
            if (terminalForm.Dock == DockStyle.None) terminalForm.MakeDocked(DockStyle.Left);
            else terminalForm.UnDock();
            terminalForm.ResizeView();
        }

        private void dockNavigationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same toggle as the terminal's, but the navigation panel docks on the right.
            if (navPanel.Dock == DockStyle.None) navPanel.MakeDocked(DockStyle.Right);
            else navPanel.UnDock();
            navPanel.ResizeView();
        }

        #region Edit

        /// <summary>
        /// The toolbar twin of the Comment Block menu item. It does nothing while focus is in the
        /// terminal or the navigation panel, or when no editor is active.
        /// </summary>
        private void CommentButton_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            ActiveEditForm.CommentBlock();
        }

        private void UnCommentButton_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            ActiveEditForm.UnCommentBlock();
        }

        internal void VenomIdeMDI_DragEnter(object sender, DragEventArgs e)
        {
            // Only file-path drops are accepted. With Effect left at None, WinForms does not raise
            // DragDrop for other data, so the drop handler can assume a FileDrop array.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.All;
            else e.Effect = DragDropEffects.None;
        }

        internal void VenomIdeMDI_DragDrop(object sender, DragEventArgs e)
        {
            // FileDrop data arrives as a string array of full paths; passing false asks for that
            // format without conversion.
            var fileNames = (string[])(e.Data.GetData(DataFormats.FileDrop, false));
            OpenListOfFiles(fileNames);
        }

        /// <summary>
        /// Opens a batch of paths in two passes. The first pass stops the whole call at the first
        /// .vpj project file, even if other files were listed; for example [a.vnm, b.vpj, c.chm]
        /// opens only b.vpj. Any .chm or .pdf in the list turns the call into an install run, and
        /// no file is then opened for editing, whether the user chose OK or Cancel. Otherwise the
        /// second pass opens every path for editing.
        /// </summary>
        private void OpenListOfFiles(string[] fileNames)
        {
            bool installStarting = false;
            // Shortcut paths are replaced in place with their target paths, so the extension
            // checks below see the real file type.
            fileNames = resolveLinks(fileNames);

            foreach (var fileName in fileNames)
            {
                var ext = Path.GetExtension(fileName);
                if (ext.UncasedEquals(".vpj"))
                {
                    OpenProject(fileName);
                    // Returning here skips any remaining install prompts and the editing pass.
                    return;
                }
                if (ext.UncasedEquals(".chm") || ext.UncasedEquals(".pdf"))
                {
                    // Set before the prompt, so even a cancelled install stops the editing pass
                    // below.
                    installStarting = true;
                    var res = MessageBox.Show("Install and unblock '" + Path.GetFileName(fileName) + "', over-writing any existing file with the same name? ",
                                              "Install and unblock file", MessageBoxButtons.OKCancel);
                    if (res == DialogResult.OK) InstallFile(fileName);
                }
            }
            if (installStarting) return;

            foreach (var fileName in fileNames)
            {
                // Each path is added to the recent-files list after it is opened, in list order.
                OpenForEditing(fileName);
                RecentFiles.Add(fileName);
            }
            // Reconfiguration runs once for the whole batch, not once per file, so tab order and
            // project numbering are rebuilt a single time.
            ReconfigureSourceCode();
            navPanel.SelectMapTab();
        }
        
        /// <summary>
        /// Rewrites the passed array itself rather than a copy, and returns that same array. The
        /// extension test is a case-insensitive substring check, so ".LNK" matches as well as
        /// ".lnk".
        /// </summary>
        private string[] resolveLinks(string[] fileNames)
        {
            for (int pos = 0; pos < fileNames.Length; pos++)
            {
                string fileName = fileNames[pos];
                if (Path.GetExtension(fileName).IndexOf(".lnk", 0, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    fileName = GetShortcutTargetPathName(fileName);
                    fileNames[pos] = fileName;
                }
            }
            return fileNames;
        }

        private static string GetShortcutTargetPathName(string shortcutFilename)
        {
            // Uses the Windows Script Host shell COM object. CreateShortcut on an existing .lnk
            // path loads that link, and TargetPath gives the path it points at.
            var shell = new IWshRuntimeLibrary.WshShell();
            var link = (IWshRuntimeLibrary.WshShortcut)shell.CreateShortcut(shortcutFilename);
            return link.TargetPath;
        }

        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            // Find and Replace need an active editor with focus. Find in Files, below, has no such
            // guard, so it also works from the terminal or with no editor open.
            showFindDialogue(FindDialog.Modes.Find);
        }

        private void replaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            showFindDialogue(FindDialog.Modes.Replace);
        }

        private void styleTidyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            // Confirms with the file's full path before tidying, because the tidy rewrites the
            // whole buffer.
            var res = MessageBox.Show("Tidy up style of " + ActiveEditForm.FilePathName + "?", "Style tidy", MessageBoxButtons.OKCancel);
            if (res == DialogResult.OK) ActiveEditForm.StyleTidy();
        }

        private void styleTidyOpenFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The guard still requires an active, focused editor, even though the tidy then runs
            // on every open editor form.
            if (NotFocusedOnEditWindow) return;
            var res = MessageBox.Show("Tidy up style of all open files?", "Style tidy", MessageBoxButtons.OKCancel);
            if (res == DialogResult.OK)
            {
                foreach (var file in EditorForms) file.StyleTidy();
            }
        }

        private void openInstallationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The current working directory is treated as the installation folder. The help-file
            // lookup uses the same directory.
            OpenWithDesktop(Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// Shows a folder in the desktop's file manager, or a document in its viewer. Off Windows that
        /// is xdg-open, started by name: Mono's shell execute looks xdg-open up but does not start it.
        /// </summary>
        static void OpenWithDesktop(string path)
        {
            // The path is wrapped in quotes so that a path containing spaces reaches xdg-open as a
            // single argument.
            if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", "\"" + path + "\"");
            else Process.Start(path);
        }

        #endregion

        private void commentBlockToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            ActiveEditForm.CommentBlock();
        }

        private void uncommentBlockToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            ActiveEditForm.UnCommentBlock();
        }

       
        #region Terminal

        private void TerminalSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            terminalForm.ShowSettingsForm();
        }

        private void TerminalOpenCloseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            terminalForm.ToggleComPortOpenClose();
        }

        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            terminalForm.ClearTerminalScreen();
        }

        /// <summary>
        /// Lists the board's stack dump in the terminal's selection, or in its whole history.
        /// </summary>
        private void analyseStackDumpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            terminalForm.processStackDump();
        }

        #endregion

        private void findInFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showFindDialogue(FindDialog.Modes.FindInFiles);
        }

        private async void downloadChangedFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The handler awaits the terminal's confirm-and-download task. Only after it completes
            // is the terminal brought forward, so its output is visible.
            await terminalForm.DownloadChangedFilesQuestion();
            terminalForm.Activate();
        }
        private async void downloadWholeProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await terminalForm.DownloadProjectQuestion();
            terminalForm.Activate();
        }

        private async void downloadCurrentFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await terminalForm.DownloadCurrentFileQuestion();
            terminalForm.Activate();
        }

        private void PercentZoom_100_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            // Setting Zoom to 0 returns the editor to no zoom offset, which this item treats as
            // 100%.
            ActiveEditForm.Editor.Zoom = 0;
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            // When nothing can be undone the command does nothing, and no prompt is shown.
            if (ActiveEditForm.Editor.CanUndo)
            {
                // If the buffer matches the saved file, an undo takes the editor away from what is
                // on disk, so the user is asked first. Cancel leaves the buffer untouched.
                if (!ActiveEditForm.ModifiedSinceSave)
                {
                    var res = MessageBox.Show("You are about to undo changes that have been saved back to the file.  Do you wish to continue?",
                                              "Undo", MessageBoxButtons.OKCancel);
                    if (res != DialogResult.OK) return;
                }
                ActiveEditForm.Editor.Undo();
            }
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            // Redo needs no confirmation, even when the buffer is unmodified since the save.
            if (ActiveEditForm.Editor.CanRedo)
            {
                ActiveEditForm.Editor.Redo();
            }
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            ActiveEditForm.Editor.Cut();
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;
            ActiveEditForm.Editor.Copy();
        }

        /// <summary>
        /// The steps run in order: focus guard, tab check (which may cancel or rewrite the
        /// clipboard), HTML line-ending fix, then the paste. Both fixes change the system clipboard
        /// itself, not just the pasted text.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NotFocusedOnEditWindow) return;

            // CheckForTabs returns false only when the user picks Cancel, and then nothing is
            // pasted.
            if (!CheckForTabs()) return;

            RemoveExtraLineEndingsFromHtmlOnClipboard();

            ActiveEditForm.Editor.Paste();
        }

        /// <summary>
        /// Returns true without asking when the editor uses tabs, when the clipboard holds no text,
        /// or when the text has no tab. "Yes" turns each tab into TabWidth spaces, whatever its
        /// column; with a TabWidth of 4, "a\tb" becomes "a    b". "No" pastes the tabs unchanged.
        /// </summary>
        private bool CheckForTabs()
        {
            if (ActiveEditForm.Editor.UseTabs) return true;     // pasting tabs is OK

            // if not using tabs what's on the clipboard?
            IDataObject idat = Clipboard.GetDataObject();
            // Anything that is not a string, including a missing Text format, counts as "not text"
            // and is allowed through.
            if (!(idat.GetData(DataFormats.Text) is string str)) return true;   // clipboard not text

            if (str.Contains('\t'))
            {
                var resp = MessageBox.Show("The Clipboard contains Tabs, but VenomIDE is set to not use tabs\r\n - convert tabs to spaces?",
                                            "Paste", MessageBoxButtons.YesNoCancel);
                if (resp == DialogResult.Cancel) return false;

                if (resp == DialogResult.Yes)
                {
                    string spaces = new string(' ', ActiveEditForm.Editor.TabWidth);
                    string newClip = str.Replace("\t", spaces);
                    // Clipboard.SetData clears the clipboard before storing the text, so any HTML
                    // or other formats are dropped. The HTML fix that follows then finds no HTML
                    // and leaves the text as it is.
                    Clipboard.SetData(DataFormats.Text, newClip);
                }
            }
            return true;
        }

        /// <summary>
        /// Acts only when the clipboard carries an HTML format. It then replaces the clipboard with
        /// its plain text, with each "\r\n\r\n" pair collapsed, so "a\r\n\r\nb" becomes "a\r\nb".
        /// Every such pair is collapsed, whether or not it was doubled by the paste.
        /// </summary>
        private static void RemoveExtraLineEndingsFromHtmlOnClipboard()
        {
            IDataObject data = Clipboard.GetDataObject();
            if (data.GetDataPresent(DataFormats.Html, false))
            {
                // when HTML is being pasted the LineEnding gets doubled, needs to be a bug with ScintillaNET. 
                // - There may be a better way to fix this issue, but this works
                var text = data.GetData(DataFormats.Text) as string;
                // HTML with no plain-text form is left on the clipboard untouched.
                if (text == null) return;
                Clipboard.SetData(DataFormats.Text, text.Replace("\r\n\r\n", "\r\n"));
            }
        }

        /// <summary>
        /// True when focus is anywhere inside the terminal or the navigation panel, or when no
        /// editor form is active. Edit commands use it to return quietly instead of acting on an
        /// editor the user is not looking at.
        /// </summary>
        private bool NotFocusedOnEditWindow
        {
            get
            {
                if (terminalForm.ContainsFocus) return true;
                if (navPanel.ContainsFocus) return true;
                if (ActiveEditForm == null) return true;
                return false;
            }
        }

        /// <summary>
        /// True exactly when no editor form is active, whatever has focus.
        /// </summary>
        private bool NoEditorWindows
        {
            get
            {
                if (ActiveEditForm == null) return true;
                return false;
            }
        }

        // Event Handlers
        //------------------------

        internal void TerminalActivated()
        {
            // While the terminal is the active window, the whole Edit menu is disabled.
            // TerminalDisActivated turns it back on.
            editToolStripMenuItem.Enabled = false;
        }

        internal void TerminalDisActivated()
        {
            editToolStripMenuItem.Enabled = true;
        }
            

        #endregion

        #region LogFile

        private void OpenLogFileButton_Click(object sender, EventArgs e)
        {
            OpenLogFile();
        }
        private void openLogFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenLogFile();
        }

        private void markLogFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MarkLogFile();
        }
        private void MarkLogButton_Click(object sender, EventArgs e)
        {
            MarkLogFile();
        }

        private void deleteLogFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteLogFile();
        }
        private void deleteLogButton_Click(object sender, EventArgs e)
        {
            DeleteLogFile();
        }

        /// <summary>
        /// Closes the terminal's log file before the editor reads it. It then reloads an editor
        /// already showing that path, or opens a new one. A new editor is made read-only with
        /// change detection off, so the one-second external-modification check skips it. If the
        /// window cannot be opened, the method returns without showing anything.
        /// </summary>
        private void OpenLogFile()
        {
            if (terminalForm.logFileName != null)
            {
                terminalForm.CloseLogFile();
                // An existing editor is found by the log file's path, so opening the log twice
                // reuses the same window.
                EditorForm editorForm = EditFormFromPath(terminalForm.logFileName);
                if (editorForm != null)
                {
                    editorForm.ReLoad();
                }
                else
                {
                    editorForm = EditorWindow(terminalForm.logFileName);
                    if (editorForm == null) return;
                    editorForm.FileModificationDetectionEnabled = false;
                    editorForm.ReadOnly = true;
                    editorForm.DontPersistFile = true;
                    // A new MDI child needs a tab page, so the tabs are rebuilt here; a reload
                    // keeps its existing tab.
                    UpdateTabOrder();
                }
                // Moves to the end of the log, where the newest entries are.
                editorForm.GotoLine(editorForm.Editor.Lines.Count);
            }
            else
            {
                // A null name means the terminal has no log file to show.
                MessageBox.Show("Log file name is null.", "Log file");
            }
        }

        private void MarkLogFile()
        {
            terminalForm.MarkLogFile("Mark log file ");
        }

        private void DeleteLogFile()
        {
            // Clearing the log cannot be undone, so the terminal is asked to delete it only after
            // an OK.
            var res = MessageBox.Show("Delete the contents of the log file?","Log file", MessageBoxButtons.OKCancel);
            if (res != DialogResult.OK) return;
            terminalForm.DeleteLogFile();
        }
        #endregion

        #region print
        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Print commands do nothing when no editor is active. Otherwise they act on that
            // editor's own printing object.
            if (ActiveEditForm != null) ActiveEditForm.Printing.Print(true);
        }

        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveEditForm != null) ActiveEditForm.Printing.PrintPreview(this);
        }

        private void pageSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveEditForm != null) ActiveEditForm.Printing.ShowPageSetupDialog(this);
        }
        #endregion

        private void reformatSelectionfileToolStripMenuItem_Click(object sender, EventArgs e)
        {   
            if (NotFocusedOnEditWindow) return;
            if (ActiveEditForm != null) ActiveEditForm.Selection_ReformatIndentation();
        }

        /// <summary>
        /// Each tick first checks for edits made outside the editor, then lets the navigation panel
        /// do its periodic refresh.
        /// </summary>
        private void OneSecTimer_Tick(object sender, EventArgs e)
        {
            CheckForExternalFileModification();

            navPanel.Periodic1SecUpdate();
        }

        /// <summary>
        /// Works in three stages. Project sources with no open editor check themselves. Open
        /// editors with detection on are reloaded, either automatically or through ReloadOrIgnore.
        /// Last comes the project file. extModLockout is set while a reload or prompt runs; a modal
        /// dialog keeps the message loop, and with it this timer, running, so nested ticks skip the
        /// editor and project stages. The first stage has no such guard.
        /// </summary>
        private void CheckForExternalFileModification()
        {
            // check project source list
            if (project.IsOpen)
            {
                foreach (var sourceCode in project.SourceCodeList)
                {
                    // Sources shown in an editor are skipped here because the editor loop below
                    // handles them.
                    if (sourceCode.EditorForm == null) sourceCode.CheckForExternalModification();
                }
            }

            // check open edit windows
            foreach (var edForm in EditorForms)
            {
                if (extModLockout == false) // -- prevents deadlocking with extember
                {
                    if (edForm.FileModificationDetectionEnabled)
                        if (edForm.sourceCode.IsExternallyModified())
                        {
                            // The flag stays set only around this single reload or prompt; the
                            // next editor is then checked normally.
                            extModLockout = true;
                            if (edForm.sourceCode.AutoLoadExternalMods)
                            {
                                edForm.ReLoad();    // calls sourceCode.SetLocalDateStamp()
                            }
                            else
                            {
                                edForm.ReloadOrIgnore();    // calls sourceCode.SetLocalDateStamp()
                            }
                            extModLockout = false;
                        }
                }
            }

            // check project file
            if (project.IsOpen)
            {
                if (extModLockout == false)
                {
                    if (project.IsExternallyModified())
                    {
                        extModLockout = true;
                        // The project file is checked only when no editor reload is in progress in
                        // this same tick.
                        project.ReloadOrIgnore();
                        extModLockout = false;
                    }
                }
            }
        }

        private void editorSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowEditSettingsForm();
        }

        void ShowEditSettingsForm()
        {
            var editSettings = new EditorSettingsForm(this);
            // The settings dialog is modal and receives this window, so the menu returns only
            // after it closes.
            editSettings.ShowDialog();
        }

        #region Arg Handling
        /// <summary>
        /// WM_COPYDATA (0x004A) is the Win32 message for passing data between processes. The
        /// payload's lpData is taken as a single path and opened exactly like a dropped file. The
        /// window is then restored if minimised and raised. The message is still passed on to
        /// base.WndProc afterwards.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_COPYDATA = 0x004A;

            switch (m.Msg)
            {
                case WM_COPYDATA:
                {
                    var copyData = (WindowsNativeMethodsHelper.COPYDATASTRUCT) m.GetLParam(typeof (WindowsNativeMethodsHelper.COPYDATASTRUCT));

                    OpenListOfFiles(new[] { copyData.lpData });

                    if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;

                    // Setting TopMost true and then false brings the window above other
                    // applications without leaving it pinned on top.
                    TopMost = true; TopMost = false;
                }
                break;
            }
            base.WndProc(ref m);
        }
        #endregion

        private void gotoLineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GoToLineDialogue();
        }

        void GoToLineDialogue()
        {
            // Without an active editor there is no target for the line number, so no dialog is
            // shown.
            if (ActiveEditForm == null) return;
            var gotoForm = new GoToLineDialog(ActiveEditForm);
            gotoForm.ShowDialog();
        }

        private void openSettingsDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenSettingsDirectory();
        }

        static void OpenSettingsDirectory()
        {
            var config = GetOurConfiguration();
            var dir = Path.GetDirectoryName(config.FilePath);
            // CreateDirectory does nothing if the folder already exists. It ensures the file
            // manager has a folder to open even before any settings have been saved.
            Directory.CreateDirectory(dir);
            OpenWithDesktop(dir);
        }

        // See http://msdn.microsoft.com/en-us/library/system.configuration.configurationmanager.openexeconfiguration.aspx
        internal static Configuration GetOurConfiguration()
        {
            // PerUserRoamingAndLocal selects this user's local settings file for the executable,
            // not the application's own .config file.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
        }

        /// <summary>
        /// The order matters: editors are renumbered from the project's path list first, then the
        /// project matches its source list to the open files, then a parse is flagged. The tabs are
        /// sorted last, using the fresh ProjectOrder values.
        /// </summary>
        internal void ReconfigureSourceCode()
        {
            UpdateEditFormProjectFileNumbers();
            project.MatchSourceCodeListToOpenFiles();
            ParsingNeeded = true;
            UpdateTabOrder();
        }

        /// <summary>
        /// ProjectOrder is the 1-based position of the editor's path in the project list, found by
        /// exact string match. With paths [a, b, c], an editor on c gets 3, and an editor on a file
        /// outside the project gets IndexOf's -1 plus 1, which is 0.
        /// </summary>
        internal void UpdateEditFormProjectFileNumbers()
        {
            List<string> projectPaths = project.FilePathNames();

            // update project FilePathName and Order number
            foreach (var edForm in EditorForms)     // all open edit forms
            {

                edForm.ProjectOrder = projectPaths.IndexOf(edForm.FilePathName) + 1;
                edForm.sourceCode.Order = edForm.ProjectOrder;
                edForm.sourceCode.FilePathName = edForm.FilePathName;
            }
        }

        /// <summary>
        /// Reassigns tab pages by index: the floating terminal first, then the floating navigation
        /// panel, then editors by ProjectOrder. Order-0 files outside the project therefore come
        /// before project files. For example, with the terminal floating, navigation docked, and
        /// editors ordered 2, 0, 1, the tabs are terminal, 0, 1, 2. MdiTabControl must already hold
        /// at least that many pages.
        /// </summary>
        internal void UpdateTabOrder()
        {
            // OrderBy is a stable sort, so editors with equal ProjectOrder keep their order in
            // EditorForms.
            var edForms = EditorForms.OrderBy(x => x.ProjectOrder).ToArray();

            // Links are cleared in both directions first, so any page left over beyond the
            // reassigned ones points at no form.
            DisassociateTabsAndChildren();

            int tabNumber = 0;

            if (terminalForm.Dock == DockStyle.None)
            {
                associateTab(tabNumber++, terminalForm);
            }

            if (navPanel.Dock == DockStyle.None)
            {
                associateTab(tabNumber++, navPanel);
            }

            int numE = edForms.Length;
            for (int i = 0; i < numE; i++) associateTab(i + tabNumber, edForms[i]);

            // Every MDI child is cast to TabbedMDIChild here and in DisassociateTabsAndChildren;
            // the active child's page becomes the selected tab.
            if (ActiveMdiChild != null) MdiTabControl.SelectedTab = ((TabbedMDIChild)ActiveMdiChild).MyTabPage;
        }

        /// <summary>
        /// Tag links the page to its form, and MyTabPage links the form back to the page. Editors
        /// set their own tab text, while other children copy their form Text onto the tab.
        /// </summary>
        private void associateTab(int tabNumber, TabbedMDIChild tabbedMdiChild)
        {
            var myTab = MdiTabControl.TabPages[tabNumber];
            myTab.Tag = tabbedMdiChild;        // always set this, for all forms

            // don't do anything about text when this function is called during the Form Constructor process
            tabbedMdiChild.MyTabPage = myTab;
            if (tabbedMdiChild is EditorForm) ((EditorForm)tabbedMdiChild).SetTabText();
            else myTab.Text = tabbedMdiChild.Text;
        }

        private void DisassociateTabsAndChildren()
        {
            foreach (TabPage tab in MdiTabControl.TabPages) tab.Tag = null;
            foreach (Form form in MdiChildren)
            {
                var mdiTabbed = (TabbedMDIChild)form;
                mdiTabbed.MyTabPage = null;
            }
        }

   
        #region Target Type

        private void VM2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeTargetType(TargetType.VM2);
        }

        private void VM1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeTargetType(TargetType.VM1);
        }

        /// <summary>
        /// Does nothing if the target is unchanged. Otherwise it offers the new default baud rate,
        /// retitles the window, flags a parse, and re-creates every editor's style lexer for the
        /// new target.
        /// </summary>
        internal void ChangeTargetType(TargetType newTargetType)
        {
            if (targetType != newTargetType)
            {
                targetType = newTargetType;
                BaudRateQuestion(newTargetType);

                setMdiFormTitle();
                // The status bar and the symbols the styles use follow the new target: VM2 is
                // parsed again, VM1 is not and its status is left empty.
                ParsingNeeded = true;

                foreach (EditorForm edForm in EditorForms)
                {
                    edForm.InitStyleLexer();
                }
            }
        }

        /// <summary>
        /// VM1 defaults to 38400 baud and VM2 to 115200; any other target returns without asking.
        /// The prompt appears only when the port's current rate differs, and "No" leaves the rate
        /// unchanged.
        /// </summary>
        private void BaudRateQuestion(TargetType newTargetType)
        {
            int baudRate;

            switch (newTargetType)
            {
                case TargetType.VM1:
                    baudRate = 38400;
                    break;
                case TargetType.VM2:
                    baudRate = 115200;
                    break;
                default:
                    return;
            }

            if (terminalForm.serialPort1.BaudRate != baudRate)
            {
                DialogResult res = MessageBox.Show("Set Baud Rate to default for new target setting? (" + baudRate + " baud)",
                                                    "", MessageBoxButtons.YesNo);
                if (res == DialogResult.Yes)
                {
                    terminalForm.ChangeBaudRate(baudRate);
                }
            }
        }

        /// <summary>
        /// Only VM1 has a keyword file; every other target returns an empty string.
        /// </summary>
        internal String KeywordFileForTarget()
        {
            string keyFilename = "";
            switch (targetType)
            {
                case TargetType.VM1:
                    keyFilename = @"Venom1Keywords.ini";
                    break;
            }
            return keyFilename;
        }

        /// <summary>
        /// Opens the current target's help file from the installation folder.
        /// </summary>
        private void venomHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The help file is looked up in the current working directory, the same folder that
            // Open Installation shows.
            string filePathName = Path.Combine(Directory.GetCurrentDirectory(), HelpFileForTarget());
            if (File.Exists(filePathName)) OpenWithDesktop(filePathName);
            else MessageBox.Show("Can't find the help file " + filePathName, "Help");
        }

        internal String HelpFileForTarget()
        {
            string helpFileName;
            switch (targetType)
            {
                case TargetType.VM1:
                    helpFileName = @"D017_Venom-SC_Help.chm";
                    break;
                case TargetType.VM2:
                // VM2 and any target not listed share the VM2 help file.
                default:
                    helpFileName = @"D042_Venom2_Help.chm";
                    break;
            }
            return helpFileName;
        }

        /// <summary>
        /// The check marks are refreshed each time the menu opens, so they track target changes
        /// made elsewhere.
        /// </summary>
        private void targetToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            VM2ToolStripMenuItem.Checked = (targetType == TargetType.VM2);
            VM1ToolStripMenuItem.Checked = (targetType == TargetType.VM1);
        }

        
        #endregion

        private void alternativePortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            terminalForm.NextAlternatePort();
        }

        private void newInstanceOfVenomIDeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Starts another copy of this executable with no arguments.
            System.Diagnostics.Process.Start(Application.ExecutablePath);
        }

        internal void ApplyCodeStyles()
        {
            foreach (var edForm in EditorForms)
            {
                // Editors whose style lexer has not been created yet are skipped and keep their
                // current styles.
                if (edForm.vnmStyleLexer!=null) edForm.vnmStyleLexer.ApplyCodeStyles(VenomCodeStyleList);
            }
        }

        internal void ApplyEditorSettings()
        {
            foreach (EditorForm edForm in EditorForms)
            {
                edForm.ApplyGlobalEditSettings();
            }
        }

        /// <summary>
        /// int.Parse throws on null, empty or non-numeric text, and on values outside Int32. Any
        /// such failure shows a message and returns the default. For example, " 12 " gives 12,
        /// because surrounding whitespace is allowed, while "abc" or "3000000000" gives defaultVal.
        /// </summary>
        internal static int ReadIntPromptForDefault(string text, int defaultVal, string paramName)
        {
            try
            {
                return int.Parse(text);
            }
            catch
            {
                MessageBox.Show("Could not read the " + paramName + " field;\na default value of " + defaultVal + " was used.", "Not a number");
                return defaultVal;
            }
        }

        /// <summary>
        /// The syntax list holds errors and warnings together, so errors are the count minus the
        /// warnings. Five entries with two warnings gives "3 errors and 2 warnings", and two
        /// entries that are both warnings gives "2 warnings". An empty list reads "No errors
        /// detected" only for VM2; other targets show a blank label.
        /// </summary>
        internal void UpdateErrorStatus()
        {
            var errList = venomParser.Lex.SyntaxErrorList;
            string message;

            if (errList.Count > 0)
            {
                int numWarnings = venomParser.Lex.SyntaxWarningsCount();
                int numErrs = errList.Count - numWarnings;
                if (numErrs == 0) message = $"{numWarnings} warnings";
                else if (numWarnings>0) message = $"{numErrs} errors and {numWarnings} warnings";
                else message = $"{numErrs} errors";
            }
            else
            {
                if (targetType == TargetType.VM2) message = "No errors detected";
                else message = "";
            }
            SyntaxErrorToolStripLabel.Text = message;
        }

        private void SyntaxErrorToolStripLabel_Click(object sender, EventArgs e)
        {
            // The error panel is refreshed before its tab is selected, so it shows the latest
            // parse.
            navPanel.UpdateErrorPanel();
            navPanel.SelectErrorTab();
        }

        private void CodeContextStatusLabel_Click(object sender, EventArgs e)
        {
            navPanel.SelectMapTab();
        }

        /// <summary>
        /// Chooses what to parse. A newly opened project parses its whole source list; if the
        /// active editor is outside the project, a follow-up parse is flagged, which then parses
        /// just that file. An editor inside the project, or a project with no editor, parses the
        /// project. An editor outside any project parses only its own source, or an empty list if
        /// the file type is not parsable. With no editor and no project, only the reset happens.
        /// Exceptions are written to debug output, and the dialog appears only while
        /// ParserExeptionFlag is true; the dialog call can clear that flag.
        /// </summary>
        internal void ParseSourceCode()
        {
            try
            {
                venomParser.Reset();

                List<SourceCode> localSourceList;
                if (ParseNewlyOpenedProject)
                {
                    ParseNewlyOpenedProject = false;
                    localSourceList = project.SourceCodeList;

                    if (ActiveEditForm != null && !ActiveEditForm.IsInProject) ParsingNeeded = true;
                }
                else if (ActiveEditForm != null && ActiveEditForm.IsInProject || (ActiveEditForm == null && project.IsOpen))
                {
                    localSourceList = project.SourceCodeList;
                }
                else if (ActiveEditForm != null)
                {
                    localSourceList = new List<SourceCode>();
                    if (ActiveEditForm.IsParsableFileType())
                    {
                        localSourceList.Add(ActiveEditForm.sourceCode);
                    }
                }
                else return;

                ParseSourceList(localSourceList);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception in Parsing: " + ex.Message);

                if (ParserExeptionFlag)
                {
                    string title = "Parser exception";
                    string report = ParserExceptionReport(title, ex);
                    MainForm.DeveloperDebugExceptionDialogue(report, title, out ParserExeptionFlag);
                }
            }
        }

        /// <summary>
        /// Parses the sources in list order into the shared parser state. A TooManyErrorsexception
        /// stops parsing the remaining files, but post-processing and dependency checks still run
        /// for every file in the list.
        /// </summary>
        private void ParseSourceList(List<SourceCode> LocalSourceList)
        {
            try
            {
                foreach (var sCode in LocalSourceList)
                {
                    venomParser.Parse(sCode);
                }
            }
            catch (TooManyErrorsexception)
            {
                // break out of source code loop
            }

            venomParser.Lex.PostProcessing();

            foreach (var sourceCode in LocalSourceList)
            {
                sourceCode.CheckForInterFileDependencies();
            }
        }

        private void ParserTimer_Tick(object sender, EventArgs e)
        {
            // After a stall abort, this tick starts nothing; the worker still has to finish.
            if (CheckParserStall()) return;

            if (ParsingNeeded && !ParserBackgroundWorker.IsBusy)
            {
                // The flag is cleared before the worker starts. An edit made during the run sets
                // it again, and the completion handler then skips its work so the next tick
                // re-parses.
                ParsingNeeded = false;
                SyntaxErrorToolStripLabel.Text = "Parser busy...";
                ParserBackgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// When the view scrolls above the topmost line that was styled from parser results, the
        /// visible text of the active editor is restyled.
        /// </summary>
        internal void CheckRestyleOnUpwardScroll()
        {
            var edF = ActiveEditForm;
            if (edF != null)
            {
                if (edF.Editor.FirstVisibleLine < edF.topMostParserLineStyled)
                {
                    edF.ReStyleVisibleText();
                }
            }
        }

        /// <summary>
        /// On each tick while the worker is busy, it compares the lexer's activity hash with the
        /// previous tick. An unchanged hash with no abort pending counts up, and any change resets
        /// the count. On the eleventh unchanged tick in a row, a "[Parser stalled]" error is
        /// recorded at the lexer's position, the lexer is told to abort, and true is returned.
        /// Ticks when the worker is idle leave the counter and the last hash as they are.
        /// </summary>
        bool CheckParserStall()
        {
            if (ParserBackgroundWorker.IsBusy)
            {
                int hash = venomParser.Lex.ActivityHash();
                if (hash == LastActivityHash && !venomParser.Lex.AbortFlag)
                {
                    if (++ActivityCounter > 10)
                    {
                        venomParser.Lex.SyntaxErrorList.Add(new SyntaxErrorClass("[Parser stalled]", Token.FromLexState(venomParser.Lex)));
                        venomParser.Lex.Abort();
                        return true;
                    }
                }
                else
                {
                    ActivityCounter = 0;
                }
                LastActivityHash = hash;
            }
            return false;
        }

        private void ParserBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Only VM2 is parsed. For other targets the worker ends at once, but the completion
            // handler still runs.
            if (targetType == TargetType.VM2) ParseSourceCode();
        }

        /// <summary>
        /// Parses on the calling thread and then calls the completion handler directly. Its sender
        /// and event arguments are passed as null because the handler reads neither.
        /// </summary>
        internal void ForegroundParsing()
        {
            if (targetType == TargetType.VM2)
            {
                ParseSourceCode();
                ParserBackgroundWorker_RunWorkerCompleted(null, null);
            }
        }

        private void ParserBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // If another parse has been requested since this one started, the results are stale,
            // so everything is left for the next run.
            if (ParsingNeeded) return;

            venomParser.SymbolDbValid = true;

            if (ActiveEditForm != null) ActiveEditForm.ReStyleVisibleText();

            // Every editor's old error indicators are cleared before the indicators from the new
            // error list are drawn.
            foreach (EditorForm edForm in EditorForms)
            {
                edForm.ClearSyntaxErrorIndicators();
                edForm.IndicateDependencies();
            }

            foreach (var syntaxError in venomParser.Lex.SyntaxErrorList) syntaxError.ShowIndicator();

            UpdateErrorStatus();

            // These flags mark the navigation panel's views as stale; the panel refreshes them
            // itself.
            navPanel.ErrorMapNeedsUpdate = true;
            navPanel.LimitErrors = true;
            navPanel.sourceMapNeedsUpdate = true;

            // The post-parse actions below are one-shot requests stored in fields. Each runs once
            // and is then cleared, so it will not repeat after the next parse.
            if (UpdateErrorPanelAfterParsing)
            {
                navPanel.UpdateErrorPanel();
                UpdateErrorPanelAfterParsing = false;
            }
            if (UpdateSourceMapAfterParsing)
            {
                navPanel.UpdateSourceMap(false);
                UpdateSourceMapAfterParsing = false;
            }
            if (AutoCompleteEditFormAfterParsing != null)
            {
                AutoCompleteEditFormAfterParsing.Autocomplete();
                AutoCompleteEditFormAfterParsing = null;
            }
            if (AutoIndentAfterParsing != null)
            {
                AutoIndentAfterParsing.structuralIndentAfterParsing();
                AutoIndentAfterParsing = null;
            }
        }

        #region HelperWindows

        private void toggleSecondaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles the secondary-instance flag, then refreshes the title to match it.
            SecondaryInstance = !SecondaryInstance;
            setMdiFormTitle();
        }

        private void exitWithoutSavingSettintgsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExitWithoutSavingSettings();
        }
         
        /// <summary>
        /// Sets SecondaryInstance before calling Close; that flag is all that separates this exit
        /// from a normal close here.
        /// </summary>
        internal void ExitWithoutSavingSettings()
        {
            SecondaryInstance = true;
            Close();
        }

        #endregion

        /// <summary>
        /// Refreshes the Window menu each time it opens. The dock items read "Dock" or "Undock" to
        /// match the current state. Docked View is checked and disabled when both panels are
        /// docked. Terminal View is checked and disabled when the terminal is active and maximised.
        /// </summary>
        private void windowToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (terminalForm.Dock == DockStyle.None)
            {
                dockTerminalToolStripMenuItem.Text = "Dock terminal window";
            }
            else
            {
                dockTerminalToolStripMenuItem.Text = "Undock terminal window";
            }

            if (navPanel.Dock == DockStyle.None)
            {
                dockNavigationToolStripMenuItem.Text = "Dock navigation window";
            }
            else
            {
                dockNavigationToolStripMenuItem.Text = "Undock navigation window";
            }

            dockedViewToolStripMenuItem.Checked = (navPanel.Dock != DockStyle.None && terminalForm.Dock != DockStyle.None);
            dockedViewToolStripMenuItem.Enabled = !dockedViewToolStripMenuItem.Checked;

            terminalViewToolStripMenuItem.Checked = (ActiveMdiChild == terminalForm && terminalForm.MaximisedInMdi());
            terminalViewToolStripMenuItem.Enabled = !terminalViewToolStripMenuItem.Checked;

            // The ?. comparison is false when no editor is active, so the item is then unchecked
            // as well as disabled.
            singleFileViewToolStripMenuItem.Checked = (terminalForm.Dock == DockStyle.None && navPanel.Dock == DockStyle.None
                                                       && ActiveMdiChild == ActiveEditForm
                                                       && ActiveEditForm?.WindowState == FormWindowState.Maximized);
            singleFileViewToolStripMenuItem.Enabled = (ActiveEditForm != null);
        }

        private void searchToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {

        }

        private void testExceptionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Raises an exception on the UI thread from a menu click, so the handlers registered
            // in UnhandledExceptionHandlers can be exercised.
            throw new Exception("Test exception");
        }

        /// <summary>
        /// Application.ThreadException receives exceptions from the Windows Forms message loop.
        /// AppDomain.UnhandledException receives exceptions from other threads, but cannot stop the
        /// process from terminating.
        /// </summary>
        private void UnhandledExceptionHandlers()
        {
            // Add the event handler for handling UI thread exceptions to the event.
            Application.ThreadException += UiThreadUnhandleException;

            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }
    }
}
