using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace VenomIDE2
{
    #region Main class

    public partial class VenomIdeMDI : Form
    {

        #region Constructor and basic IDE stuff

        internal static VenomIdeMDI MainForm;

        internal TerminalForm terminalForm;
        internal NavPanel navPanel;
        internal VenomProject project;
        internal VenomParser venomParser;
        internal TargetType targetType;
        internal Properties.Settings settings;
        internal Encoding VideEncoding = Encoding.GetEncoding(1252);
        internal List<VenomCodeStyle> VenomCodeStyleList;
        internal RecentFileList RecentFiles;
        internal RecentFileList RecentProjects;
        internal VenomIdeInvokationData videArgumentList;
        internal bool SecondaryInstance;
        internal volatile bool ParsingNeeded;
        internal bool ParseNewlyOpenedProject;
        internal bool ParserExeptionFlag = true;
        private bool UnhandledExceptionFlag = true;
        private int LastActivityHash;
        private int ActivityCounter;
        internal bool UpdateErrorPanelAfterParsing;
        internal bool UpdateSourceMapAfterParsing;
        internal EditorForm AutoCompleteEditFormAfterParsing;
        internal EditorForm AutoIndentAfterParsing;
        private bool extModLockout;
        private EditorForm _lastActiveEditForm;
        private FindDialog _findDialogue;
        private VisualDesigner VisualDesigner;
        internal Form ActiveFormAtClose;
        internal bool StripCommentsBeforeDownload;
        internal bool ResetBeforeDownload;

        /// <summary>
        /// MainForm and the project come first: the parser's lexer reads the project's Venom version
        /// and VenomNativeNames.txt while it is built, and the terminal reads the settings when it
        /// loads.
        /// </summary>
        internal VenomIdeMDI(VenomIdeInvokationData invokationData)
        {
            MainForm = this;
            videArgumentList = invokationData;
            SecondaryInstance = invokationData.SecondaryInstance;
            settings = Properties.Settings.Default;
            InitializeComponent();

            project = new VenomProject(this);
            venomParser = new VenomParser();
            targetType = settings.TargetType;
            ResetBeforeDownload = settings.ResetBeforeDownload;
            StripCommentsBeforeDownload = settings.StripCommentsBeforeDownload;
            VenomCodeStyleList = ReadStylesFromEmbeddedXML();
            if (VenomCodeStyleList.Count == 0) VenomCodeStyleList = VenomStyleLexer.DefaultCodeStyleList();
            RecentFiles = new RecentFileList(recentFilesToolStripMenuItem, settings.RecentFiles, path => OpenForEditingAsUser(path));
            RecentProjects = new RecentFileList(recentProjectsToolStripMenuItem, settings.RecentProjects, OpenProject);

            terminalForm = new TerminalForm(this);
            navPanel = new NavPanel(this);
            setMdiFormTitle();
        }

        private void VenomIdeMDI_Load(object sender, EventArgs e)
        {
            RestoreChildWindows();
            ToolTips();
            UnhandledExceptionHandlers();
            // Files on the command line open in place of the last session's; -L is a line of the first.
            if (videArgumentList.FilePathNames.Count > 0) OpenListOfFiles(videArgumentList.FilePathNames.ToArray());
            if (videArgumentList.GotoLineNumber > 0) EditFormFromPath(videArgumentList.FirstFileName())?.GotoLine(videArgumentList.GotoLineNumber);
        }

        private void VenomIdeMDI_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!SaveModifiedFiles_PreCheck(EditorForms))
            {
                e.Cancel = true;
                return;
            }
            ActiveFormAtClose = ActiveMdiChild;
            // Docked, the terminal is no MDI child and gets no FormClosing of its own to close the
            // port and its log.
            if (terminalForm.Dock != DockStyle.None) terminalForm.CloseSerialPort();
            if (SecondaryInstance) return;
            SaveChildWindowState();
            terminalForm.SaveInSettings(settings);
            settings.TargetType = targetType;
            settings.ResetBeforeDownload = ResetBeforeDownload;
            settings.StripCommentsBeforeDownload = StripCommentsBeforeDownload;
            WriteStylesToEmbeddedXML(VenomCodeStyleList);
            settings.RecentFiles = RecentFiles.ToString();
            settings.RecentProjects = RecentProjects.ToString();
            settings.Save();
        }

        /// <summary>
        /// Shows a report with a "show again" choice; the caller keeps the choice in its own flag.
        /// Reports from other threads are shown on the UI thread.
        /// </summary>
        internal void DeveloperDebugExceptionDialogue(string report, string title, out bool again)
        {
            if (InvokeRequired)
            {
                bool showAgain = true;
                Invoke((Action)(() => DeveloperDebugExceptionDialogue(report, title, out showAgain)));
                again = showAgain;
                return;
            }
            using (var dialogue = new Form { Text = title, Size = new System.Drawing.Size(640, 420), StartPosition = FormStartPosition.CenterParent,
                                             MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                var reportBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                                              Dock = DockStyle.Fill, Text = report };
                var againBox = new CheckBox { Text = "Show reports like this again", Checked = true, Dock = DockStyle.Bottom };
                var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                dialogue.Controls.AddRange(new Control[] { reportBox, againBox, okButton });
                dialogue.AcceptButton = okButton;
                dialogue.ShowDialog(this);
                again = againBox.Checked;
            }
        }

        internal string ParserExceptionReport(string title, Exception exception)
        {
            SourceCode sourceCode = venomParser.Lex.SourceCode;
            string where = sourceCode == null ? "" : " in " + sourceCode.FileName + ", line " + venomParser.Lex.LineNumber;
            return title + where + ":\r\n" + exception;
        }

        private void UiThreadUnhandleException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            if (UnhandledExceptionFlag)
                DeveloperDebugExceptionDialogue(e.Exception.ToString(), "Unhandled exception", out UnhandledExceptionFlag);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (UnhandledExceptionFlag)
                DeveloperDebugExceptionDialogue(e.ExceptionObject.ToString(), "Unhandled exception (other thread)", out UnhandledExceptionFlag);
        }

        private void ToolTips()
        {
            toolTip1 = new ToolTip
            {
                AutoPopDelay = 5000,
                InitialDelay = 1000,
                ReshowDelay = 500,
                ShowAlways = true
            };

            // Set up the ToolTip text for the Button and Checkbox.
            toolTip1.SetToolTip(DLChangedButton, "Download changed files (F5)");
            toolTip1.SetToolTip(DLAllButton, "Download all project files (F6)");
            toolTip1.SetToolTip(DLFileButton, "Download current file (F7)");
            toolTip1.SetToolTip(BreakButton, "Ctrl-C Break (F9)");
            toolTip1.SetToolTip(RunButton, "Run (F10)");
            toolTip1.SetToolTip(ResetButton, "Reset (F11)");
            toolTip1.SetToolTip(NewButton, "New file (Ctrl + N)");
            toolTip1.SetToolTip(OpenButton, "Open file (Ctrl + O)");
            toolTip1.SetToolTip(SaveButton, "Save file (Ctrl + S)");
            toolTip1.SetToolTip(MarkLogButton, "Mark log file");
            toolTip1.SetToolTip(OpenLogFileButton, "Open/reload log file");
            toolTip1.SetToolTip(deleteLogButton, "Delete log file");

            toolTip1.SetToolTip(CommentButton, "Comment out block of text (Ctrl + ;)");
            toolTip1.SetToolTip(UnCommentButton, "Un-Comment out block of text (Shift + Ctrl + ;)");
            // Set up the ToolTip text for the Form's Child Windows
            navPanel.SetToolTips(toolTip1);
            terminalForm.SetToolTips(toolTip1);
            CodeContextStatusLabel.ToolTipText = "Cursor context. Click to select Map tab";
            SyntaxErrorToolStripLabel.ToolTipText = "Syntax errors. Click to select Error list tab";
            LineColToolStripStatusLabel.ToolTipText = "Click for Go To Line dialog [Ctrl+G]";
        }

        internal EditorForm ActiveEditForm
        {
            // A disposed form is reported as null, so callers only need a null check after the
            // last active editor has been closed.
            get { return _lastActiveEditForm != null && !_lastActiveEditForm.IsDisposed ? _lastActiveEditForm : null; }
            set { _lastActiveEditForm = value; }
        }
        #endregion

        #region Main IDE menu functions

        private void Menu_File_New_Click(object sender, EventArgs e)
        {
            NewEditorWindow();
        }

        private void NewEditorWindow()
        {
            EditorWindow();
            // The following ensures that the new window contains the correct syntax highlighting styles
            ReconfigureSourceCode();
        }

        private void Menu_File_Open_Click(object sender, EventArgs e)
        {
            FileOpenDialogue();
        }

        private void Menu_File_Save_Click(object sender, EventArgs e)
        {
            if (NoEditorWindows) return;
            ActiveEditForm.saveEditText();
        }

        private void Menu_File_Save_all_Click(object sender, EventArgs e)
        {
            SaveAll();
        }

        internal void SaveAll()
        {
            // Save contents of edit windows
            foreach (EditorForm f in EditorForms) f.saveEditText();
        }

        private void Menu_File_Save_as_Click(object sender, EventArgs e)
        {
            if (NoEditorWindows) return;
            ActiveEditForm.SaveAs();
        }

        internal void AddToProjectQuery(EditorForm ef)
        {
            // If the newly saved file is not in the current project then maybe we should query whether it should be added to the current project
            DialogResult dr = MessageBox.Show("Do you want to add this file to the current project?", "Project", MessageBoxButtons.YesNo);
            if (dr != DialogResult.Yes) return;
            project.Add(ef.FilePathName);
            project.Manage();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveEditForm != null) ActiveEditForm.Close();
        }

        private void Menu_File_Close_all_Click(object sender, EventArgs e)
        {
            // The check runs over a snapshot of the list so every modified file is asked about
            // before any window closes; Cancel on any file closes none.
            if (SaveModifiedFiles_PreCheck(EditorForms.ToList()))
            {
                foreach (var f in EditorForms) f.Close();
            }
        }

        internal bool SaveModifiedFiles_PreCheck(List<EditorForm> list)
        {
            foreach (var ef in list)
            {
                if (ef.ModifiedSinceSave)
                {
                    switch (MessageBox.Show("Save file '" + ef.FileName + "' before closing?", "Unsaved Changes", MessageBoxButtons.YesNoCancel))
                    {
                        case DialogResult.Cancel: return false;
                        case DialogResult.Yes: ef.saveEditText(); break;
                        // Choosing No marks the text as unmodified so the form's own close
                        // handling does not ask about the same file again.
                        case DialogResult.No: ef.SetSavePoint(); break;
                    }
                }
            }
            return true;
        }

        private void Menu_File_Download_OS_Click(object sender, EventArgs e)
        {
            terminalForm.ProgramVM2Flash(true);
        }

        private void programAuxFlashToolStripMenuItem_Click(object sender, EventArgs e)
        {
            terminalForm.ProgramVM2Flash(false);
        }

        private void createNewProjectFromCurrentFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This handler reads ActiveEditForm without a null check; the Project menu only
            // enables this item when an editor is active and no project is open.
            if (ActiveEditForm.FilePathName == null)
            {
                MessageBox.Show("The current document has not been saved - please save it in the folder you wish to use as the project folder.", "New project");
                return;
            }
            project = new VenomProject(this);
            if (!project.CreateProjectFromFile(ActiveEditForm.FilePathName)) return;
            project.Add(ActiveEditForm.FilePathName);
            project.Save();
            DialogResult dr = MessageBox.Show("Open project manager?", "New project", MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes) project.Manage();
            ReconfigureSourceCode();
            setMdiFormTitle();
        }

        private void Menu_Project_Open_Click(object sender, EventArgs e)
        {
            string projectPathName = project.ShowOpenProjectDialog();
            if (projectPathName != null)
            {
                OpenProject(projectPathName);
            }
        }

        private void OpenProject(string filePathName)
        {
            // The old project closes its files before the new one is created, so no editor stays
            // tied to the previous project.
            if (project.IsOpen) project.CloseProjectAndFiles();
            // Create an entirely new project each time - otherwise the old one might be in the main program loop,
            // and there is no way of cleanly stopping that loop
            project = new VenomProject(this);
            project.Open(filePathName);
            setMdiFormTitle();
            // Set default media dir to same as default file dir
            openFileDialog1.InitialDirectory = Path.GetDirectoryName(filePathName);
            navPanel.SelectMapTab();
        }

        // Takes care of files that lie outside the installation folder.
        // Creates a new copy in the install folder, ready for the 'ieU' command
        private void InstallFile(string sourceFilePathName)
        {
            string fileName = Path.GetFileName(sourceFilePathName);
            string currDirPath = Directory.GetCurrentDirectory();
            string currDirFilePathName = Path.Combine(currDirPath, fileName);
            // An existing copy in the current directory is overwritten, and the copy is then
            // unblocked so it can be used without a security prompt.
            File.Copy(sourceFilePathName, currDirFilePathName, true);
            FileUnblocker unblocker = new FileUnblocker();
            unblocker.Unblock(currDirFilePathName);
        }

        private void Menu_Project_Close_Click(object sender, EventArgs e)
        {
            if (project.IsOpen)
            {
                project.CloseProjectAndFiles();
            }
            setMdiFormTitle();
        }

        private void Menu_Project_Manage_Click(object sender, EventArgs e)
        {
            if (project.IsOpen) project.Manage();
            else MessageBox.Show("There is no project open.", "Project manager");
        }

        // When the "Project" drop down menu is accessed, this routine enables and disables menu items, depending on whether or
        // not a project is open.
        private void projectToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            bool open = project.IsOpen;
            manageProjectToolStripMenuItem.Enabled = open;
            closeProjectToolStripMenuItem.Enabled = open;
            createNewProjectFromCurrentFileToolStripMenuItem.Enabled = (ActiveEditForm != null && !open);
            openProjectToolStripMenuItem.Text = open ? "&Switch project..." : "&Open a project...";
            recentProjectsToolStripMenuItem.Enabled = RecentProjects.Count > 0;
        }

        // This is called every time a project is opened or closed in order to display the appropriate title
        internal void setMdiFormTitle()
        {
            StringBuilder s = new StringBuilder();
            s.Append("VenomIDE");
            if (targetType == TargetType.VM1) s.Append(" (VM1)");
            if (SecondaryInstance) s.Append(" (2nd)");
            if (project.IsOpen)
            {
                s.Append(" - Project: ");
                s.Append(Path.GetFileNameWithoutExtension(project.ProjectFilePathName));
            }
            Text = s.ToString();
        }

        #endregion

        #region Generic open file functions

        /// <summary>
        /// Shows the file-open dialog box and opens the selected files for editing.
        /// </summary>
        private void FileOpenDialogue()
        {
            // Only the file name is kept, so the dialog reopens in its current folder rather than
            // a path from an earlier selection.
            openFileDialog1.FileName = Path.GetFileName(openFileDialog1.FileName);
            // bug fix: this next line is important - setting MultiSelect then resetting it prevents the user from
            // typing his own multiple selection in the Filename field. (With it, he gets an 'Illegal Filename' erro.)
            openFileDialog1.Multiselect = true;
            openFileDialog1.DefaultExt = "vnm";
            openFileDialog1.Filter = "Venom files|*.vnm|Venom projects|*.vpj|All Files (*.*)|*.*";
            // FilterIndex is 1-based; 0 leaves the first filter, Venom files, selected.
            openFileDialog1.FilterIndex = 0;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The File Dialog Box will have ensured that the returned file does exist (unless it has been moved just now),
                // so there is no need to re-check for existence. Just open the file for editing.
                OpenListOfFiles(openFileDialog1.FileNames);
            }
        }

        /// <summary>
        /// Opens a file dialogue based on the file-open dialog box.
        /// </summary>
        /// <returns>Selected filename of file from file open dialog</returns>
        internal string[] GeneralFileSelectDialogue(string filePathName, string filter)
        {
            // When a path is given the dialog starts in its folder; otherwise the previous file
            // name is trimmed to its name.
            if (filePathName != null)
                openFileDialog1.InitialDirectory = Path.GetDirectoryName(filePathName);
            else
                openFileDialog1.FileName = Path.GetFileName(openFileDialog1.FileName);
            // bug fix: this next line is important - setting MultiSelect then resetting it prevents the user from
            // typing his own multiple selection in the Filename field. (With it, he gets an 'Illegal Filename' erro.)
            openFileDialog1.Multiselect = true;

            openFileDialog1.DefaultExt = "vnm";
            if (filter != null)
            {
                openFileDialog1.Filter = filter;
                openFileDialog1.FilterIndex = 0;
            }
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                return openFileDialog1.FileNames;
            }
            // Null means the dialog was cancelled; callers must check for it.
            return null;
        }
        #endregion

        #region Editor windows

        internal EditorForm EditorWindow(string filePathName = null)
        {
            EditorForm form;
            if (filePathName != null)
            {
                // If the file is already open...
                form = EditFormFromPath(filePathName);
                // An already open file is returned as is, so the same path is never opened in two
                // editor windows.
                if (form != null)
                {
                    return form;
                }
                // This throws AbortException or IgnoreException unless the file appears; callers
                // such as window restore catch these, so the File.Exists check after it covers
                // only a file removed in between.
                CheckFileExistsAbortRetryIgnore(filePathName, "File does not exist: {0}", "File open");
                if (!File.Exists(filePathName))
                {
                    MessageBox.Show("File does not exist: " + filePathName, "Load file");
                    return null;
                }
            }
            form = new EditorForm(filePathName, VideEncoding);
            // A new window opens maximised if there are no child windows yet or any existing one
            // is maximised, so new windows match the current layout.
            if (ShouldOpenClientFormMaximised())
                form.WindowState = FormWindowState.Maximized;
            form.MdiParent = this;
            form.AddTabForMeTo(MdiTabControl);
            form.Show();
            return form;
        }

        /// <summary>
        /// Null when the file is missing and the user answers Abort or Ignore.
        /// </summary>
        internal EditorForm OpenForEditing(string filePathName)
        {
            EditorForm ef;
            try { ef = EditorWindow(filePathName); }
            catch (AbortException) { return null; }
            catch (IgnoreException) { return null; }
            ReconfigureSourceCode();    // just to ensure that it is configured properly!
            return ef;
        }

        internal EditorForm OpenForEditingAsUser(string filePathName)
        {
            RecentFiles.Add(filePathName);
            return OpenForEditing(filePathName);
        }

        private bool ShouldOpenClientFormMaximised()
        {
            if (MdiChildren.Length == 0)
                return true;
            foreach (var form in MdiChildren)
                if (form.WindowState == FormWindowState.Maximized)
                    return true;
            return false;
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            TabPage page = MdiTabControl.SelectedTab;
            if (page != null)
            {
                // Each tab's Tag holds its MDI child; selecting the child brings the window
                // forward to match the tab.
                TabbedMDIChild t = (TabbedMDIChild)page.Tag;
                t.Select();
            }
        }

        /// <summary>
        /// The tab strip follows the active child. Mono raises this for every change of the active
        /// child, but not always the child's own Activated (TabbedMDIChild.OnActivated).
        /// </summary>
        protected override void OnMdiChildActivate(EventArgs e)
        {
            base.OnMdiChildActivate(e);
            var child = ActiveMdiChild as TabbedMDIChild;
            if (child != null && child.MyTabPage != null) MdiTabControl.SelectedTab = child.MyTabPage;
        }
        #endregion

        #region Downloads and comms

        // Commands of the board's command line.
        internal const string VenomRunCommand = "Run";
        internal const string VenomResetCommand = "Reset";
        internal const string VenomRxDisableString = "RxDisable";
        /// <summary>
        /// How long ResetVM2 and InstallHelperInTarget wait for the board's '#' answer.
        /// </summary>
        private const int SignalTimeoutMs = 5000;
        private TaskCompletionSource<string> awaitedSignal;

        internal void SendVm2Line(string line)
        {
            terminalForm.SendString(line + "\r");
        }

        /// <summary>
        /// Sends a command line and completes once everything queued has left for the board.
        /// </summary>
        internal async Task ExplicitSubmitCommand(string command)
        {
            SendVm2Line(command);
            while (terminalForm.OutputQueueSize() > 0)
                await Task.Delay(10);
        }

        /// <summary>
        /// Breaks into the board and resets it; false when no '#' answer comes back in time.
        /// </summary>
        internal async Task<bool> ResetVM2(VM2ResetType resetType)
        {
            await Ctrl_C_Break();
            return await AwaitSignalAfter(() => ExplicitSubmitCommand(VenomResetCommand + " " + (int)resetType));
        }

        /// <summary>
        /// Downloads a helper program from the installation folder; true once the board answers
        /// '#' after loading it.
        /// </summary>
        internal async Task<bool> InstallHelperInTarget(string fileName)
        {
            string filePathName = Path.Combine(Directory.GetCurrentDirectory(), fileName);
            if (!File.Exists(filePathName))
            {
                MessageBox.Show("Can't find " + filePathName, "Install helper");
                return false;
            }
            if (!terminalForm.CanTransmit()) return false;
            if (!await PrepareForDownload()) return false;
            var helper = new SourceCode(filePathName, 0);
            return await AwaitSignalAfter(() => { helper.Download(true, true, project); return Task.CompletedTask; });
        }

        private async Task<bool> AwaitSignalAfter(Func<Task> send)
        {
            var signal = awaitedSignal = new TaskCompletionSource<string>();
            await send();
            Task first = await Task.WhenAny(signal.Task, Task.Delay(SignalTimeoutMs));
            awaitedSignal = null;
            return first == signal.Task;
        }

        /// <summary>
        /// A '#' line from the board answers whatever is waiting for it.
        /// </summary>
        internal void SignalCallBack(string signal)
        {
            awaitedSignal?.TrySetResult(signal);
        }

        /// <summary>
        /// A 'V' line reports where a single-stepped program stands: "V&lt;file&gt;,&lt;line&gt;".
        /// </summary>
        internal void SingleSteppingCallBack(string signal)
        {
            int comma = signal.LastIndexOf(',');
            if (comma < 0) return;
            int line = signal.Substring(comma + 1).ToInt();
            NavigateToError(new ErrorInformation(line, line) { FileName = signal.Substring(1, comma - 1).Trim() });
        }

        private bool CheckForSyntaxErrors()
        {
            if (terminalForm.DontDownloadIfSyntaxErrors && MainForm.venomParser.Lex.SyntaxErrorsCount() > 0)
            {
                MessageBox.Show("There are syntax errors in the Venom code.\r\nPlease correct the errors before downloading." +
                    "\r\n\r\n(This check may be turned off in 'Terminal settings'.)", "Syntax errors detected");
                return true;
            }
            return false;
        }

        private List<SourceCode> ProjectDownLoadList(bool ChangedOnly)
        {
            if (!ChangedOnly)
                return project.SourceCodeList;
            var list = new List<SourceCode>();
            foreach (var ele in project.SourceCodeList)
                if (ele.NeedsDownloading)
                    list.Add(ele);
            return list;
        }

        /// <summary>
        /// This procedure preforms various jobs whenever a download is initiated.
        /// It must be run by download procedures that download source code or that send files to the SD card.
        /// False when syntax errors stop the download; the caller then sends nothing.
        /// </summary>
        private async Task<bool> PrepareForDownload()
        {
            terminalForm.ShowCommandPrompt = false;

            if (CheckForSyntaxErrors()) return false;

            terminalForm.CheckClearScreen();

            // If we are in RTF mode, then hide the breakpoint column and save the marker state
            terminalForm.Editing = false;

            // We must allow the program to disable serial input on download.  Otherwise logfile transmit messages are
            // interspersed within the .hex file
            await ExplicitSubmitCommand(VenomRxDisableString);
            return true;
        }

        // Encodes a program for sending to the VM: a header line with the file path, start line, checksum and flags,
        // followed by the program text and a terminating line.
        public string VenomProgramPacket(VenomProgramPacketInfo vps)
        {
            DLflags flags = GetDownloadFlags(ref vps);

            string end = "\rPROGRAM END\r";
            // The checksum is a plain byte sum in the IDE encoding, e.g. "AB" gives 65 + 66 = 131,
            // sent as $83; it grows without wrapping and fits an int up to about 8 MB of text.
            int lineSum = textChecksum(vps.DownloadText);
            lineSum += textChecksum(end);

            StringBuilder textBd = new StringBuilder();
            textBd.Append("PROGRAM ");
            textBd.Append(vps.FilePathInQuotes());
            textBd.Append(" " + vps.StartLine);
            // The checksum and flags are written in hexadecimal with a leading '$'; note the extra
            // space before the flags field.
            textBd.AppendFormat(" $" + lineSum.ToString("X") + " ");
            textBd.Append(" $" + ((int)flags).ToString("X"));
            textBd.Append("\r");
            textBd.Append(vps.DownloadText);
            textBd.Append(end);
            return textBd.ToString();
        }

        private DLflags GetDownloadFlags(ref VenomProgramPacketInfo vps)
        {
            // DontReport is always set; the other flags are ORed onto it, so no combination clears
            // it.
            DLflags flags = DLflags.DontReport;  // Default is just download silently
            if (vps.DeleteOldFile) flags |= DLflags.DeleteOld;
            if (!vps.EchoProcNames) flags |= DLflags.NoEcho;
            if (terminalForm.ShowCodeAnalysis) flags |= DLflags.AnalyseCode;
            if (terminalForm.ShowWarnings) flags |= DLflags.ShowWarnings;
            // If we are "talking to" an FS USB2 then download type is handshake by default. But user
            // has ability to switch to SW if he wishes.
            if (terminalForm.serialPort1.Handshake == Handshake.RequestToSend) flags |= DLflags.HandshakeHW;
            else if (terminalForm.serialPort1.Handshake == Handshake.XOnXOff) flags |= DLflags.HandshakeSW;
            if (vps.LastFile) flags |= DLflags.LastFile;
            if (vps.FirstFile) flags |= DLflags.FirstFile;
            return flags;
        }

        private int textChecksum(string text)
        {
            byte[] lineBytes = MainForm.VideEncoding.GetBytes(text);
            int sum = 0;
            int len = lineBytes.Length;
            for (int i = 0; i < len; i++)
            {
                sum += lineBytes[i];
            }
            return sum;
        }
        #endregion

        #region Access to edit windows

        internal EditorForm EditFormFromPath(string filePathName)
        {
            if (filePathName == null) return null;
            foreach (var edwin in EditorForms)
            {
                // Path matching ignores case, consistent with Windows file names.
                if (edwin.FilePathName != null && edwin.FilePathName.UncasedEquals(filePathName))
                {
                    return edwin;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the file name is compared, so with two open files of the same name in different
        /// folders the first one found is returned.
        /// </summary>
        internal EditorForm EditFormFromFileName(string fileName)
        {
            foreach (var edwin in EditorForms)
            {
                if (edwin.FilePathName == null) continue;
                if (Path.GetFileName(edwin.FilePathName).UncasedEquals(fileName)) return edwin;
            }
            return null;
        }

        /// <summary>
        /// The open editor's source first, then the project's.
        /// </summary>
        internal SourceCode FindSourceCodeFor(string filePathName)
        {
            EditorForm ef = EditFormFromPath(filePathName);
            if (ef != null) return ef.sourceCode;
            if (!project.IsOpen) return null;
            return project.SourceCodeList.FirstOrDefault(sc => sc.FilePathName.UncasedEquals(filePathName));
        }

        /// <summary>
        /// A project may name its own target and Venom version. The keywords depend on the version,
        /// so the parser (and with it every editor's word list) is built again for it.
        /// </summary>
        internal void ProjectOverrides(VenomProject newProject)
        {
            if (newProject.TargetType != TargetType.None) ChangeTargetType(newProject.TargetType);
            venomParser = new VenomParser();
            foreach (EditorForm edForm in EditorForms) edForm.InitStyleLexer();
        }

        internal bool AlreadyOpen(string filePathName)
        {
            return EditFormFromPath(filePathName) != null;
        }
        #endregion

        #region Key handling 

        private void VenomIdeMDI_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
            }
            else if (e.Alt)
            {
                switch (e.KeyCode)
                {
                    case Keys.D:
                        e.SuppressKeyPress = true;      // Stop bell
                        ShowVisualDesigner();
                        break;
                }
            }
            else
            {
                switch (e.KeyCode)
                {
                    // 0x03 is Ctrl-C, the same break character sent by the Break button.
                    case Keys.F9: terminalForm.SendCommandThenFocus(new string((char)0x03, 1)); break;   // Break
                    // SuppressKeyPress stops F10 from also activating the main menu.
                    case Keys.F10: e.SuppressKeyPress = true; SendCommandAfterBreak(VenomRunCommand); break;    // Break&Run
                    case Keys.F11: SendCommandAfterBreak(VenomResetCommand); break;    // Break&Reset
                }
            }
        }

        /// <summary>
        /// async void lets key and button handlers start the break-then-command sequence without
        /// awaiting it; exceptions here are not seen by the caller.
        /// </summary>
        private async void BreakThenCommand(string command)
        {
            await Ctrl_C_Break();
            terminalForm.SendCommandThenFocus(command);
        }

        private void ShowVisualDesigner()
        {
            var ef = ActiveEditForm;
            if (ef != null)
            {
                SymbolReference classRef, levelOneRef;
                ef.GetScope(out classRef, out levelOneRef);
                if (classRef == null)
                {
                    MessageBox.Show("Please move the cursor inside a Class you want to design.", "Visual Designer");
                    return;
                }

                try
                {
                    if (VisualDesigner == null || VisualDesigner.IsDisposed)
                        VisualDesigner = new VisualDesigner(this);
                    VisualDesigner.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Visual Designer");
                }
            }
        }
            #endregion

        #region Search, replace, navigate

        internal FindDialog FindDialogue
        {
            get
            {
                if (_findDialogue == null)
                {
                    _findDialogue = new FindDialog(this);
                    VenomIdeExtensions.CentreOn(_findDialogue, this);
                }
                return _findDialogue;
            }
        }

        internal void showFindDialogue(FindDialog.Modes mode)
        {
            FindDialog f = FindDialogue;

            if (ActiveEditForm != null)   // Search using new Search function
            {
                var ed = ActiveEditForm.Editor;
                if (ed.SelectedText.Length > 0)
                {
                    f.InitialiseSearchTerm(ed.SelectedText);
                }
            }
            f.SetMode(mode);
            f.lastReplacePosition = -1;
            f.Visible = false;
            f.Show();
            f.Focus();
        }

        internal void NavigateToError(ErrorInformation errorInformation)
        {
            if (errorInformation == null) return;
            EditorForm ef = EditFormFromFileName(errorInformation.FileName);
            if (ef == null && project.IsOpen)
            {
                // A file not already open is looked up in the project folder; without an open
                // project the error cannot be located.
                ef  = OpenForEditing(project.FullPathName(errorInformation.FileName));
            }
            if (ef == null) MessageBox.Show("Could not find source file: " + errorInformation.FileName, "Find error source");
            else
            {
                // Error line numbers are 1-based while the editor's Lines collection is 0-based.
                int LinePos = ef.Editor.Lines[errorInformation.LineNumber - 1].Position;
                // A breadcrumb for the current position is added before jumping, so the user can
                // navigate back.
                navPanel.AddBreadcrumb(ef, LinePos, ActiveEditForm);
                ef.GoToLineAndHighlight(errorInformation);
            }
        }
        #endregion

        #region Persist window state / settings

        // The data that persists includes both the child window state (vnm files open, point, the terminal window) and
        // the configurable user settings, both of which are stored as xml in the user config settings.

        private void SaveChildWindowState()
        {
            // Create static data for persisting
            List<PersistWindowData> list = new List<PersistWindowData>();
            // We are now persisting the terminal and nav panel floating locations, sizes etc
            list.Add(new PersistWindowData(terminalForm));
            list.Add(new PersistWindowData(navPanel));

            // Populate the static data
            foreach (var s in EditorForms)
            {
                var windowData = new PersistWindowData(s);
                // Terminal and nav panel are always saved; untitled editors and those marked
                // DontPersistFile are left out.
                if (s.FilePathName != null && !s.DontPersistFile) list.Add(windowData);
            }
            
            // Write all data to the settings as XML
            WriteChildWinStateToEmbeddedXML(list);
        }

        private void RestoreChildWindows()
        {
            // Editors are restored only on a normal start with no command line and in the primary
            // instance; terminal and nav panel settings are applied in every case.
            bool restore = RestoreStateAtStartup;
            var list = ReadChildWinStateFromEmbeddedXML();
            foreach (var pwinData in list)
            {
                switch (pwinData.WinType)
                {
                    case PersistWindowData.RecordType.Editor:
                        if (restore)
                        {
                            try
                            {
                                RecreateEditWindow(pwinData);
                            }
                            catch (AbortException)
                            {
                                // Abort on a missing file exits without saving settings, so the
                                // stored window list is kept for the next start.
                                ExitWithoutSavingSettings();
                            }
                            catch (IgnoreException)
                            { }
                        }
                        break;
                    case PersistWindowData.RecordType.Terminal:
                        terminalForm.ApplyPersistentSettings(pwinData);
                        break;
                    case PersistWindowData.RecordType.NavPanel:
                        navPanel.ApplyPersistentSettings(pwinData);
                        break;
                }
            }
            // The restored editors are parsed as opened files are.
            if (restore) ReconfigureSourceCode();
            // Dock the two child windows that do not belong to EditorForms.        
            terminalForm.SetUpPostCheck(DockStyle.Left);
            navPanel.SetUpPostCheck(DockStyle.Right);

            // Open the serial port unless this is a secondary instance
            if (!SecondaryInstance)
                terminalForm.InitialiseSerialPort();

            // Once the main window is up: Mono activates the last child shown when it first
            // appears.
            BeginInvoke((Action)RetrieveActiveForm);
        }

        private bool RestoreStateAtStartup
        {
            get { return !videArgumentList.GotCommandLine && !SecondaryInstance; }
        }

        internal static void CheckFileExistsAbortRetryIgnore(string fpn, string msgFormatStr, string title)
        {
            string msgStr = string.Format(msgFormatStr, fpn);
            // This loops while the user chooses Retry; it returns normally only once the file
            // exists, and Ignore or closing the box throws IgnoreException.
            while (!File.Exists(fpn))
            {
                switch(MessageBox.Show(msgStr, title, MessageBoxButtons.AbortRetryIgnore))
                {
                    case DialogResult.Retry: continue;
                    case DialogResult.Abort: throw new AbortException(msgStr);
                    case DialogResult.Ignore: default: throw new IgnoreException(msgStr);
                }
            }
        }

        private List<PersistWindowData> ReadChildWinStateFromEmbeddedXML()
        {
            XmlSerializer deserializer =  new XmlSerializer(typeof(List<PersistWindowData>));
            var list = new List<PersistWindowData>();
            // Settings in XML format are stored in the user config settings file
            byte[] txtBytes = Encoding.UTF8.GetBytes(settings.ChildWindowState);
            MemoryStream stream = new MemoryStream(txtBytes);
            TextReader reader = new StreamReader(stream);
            try
            {
                list = (List<PersistWindowData>)deserializer.Deserialize(reader);
            }
            catch { }
            return list;
        }

        private void WriteChildWinStateToEmbeddedXML(List<PersistWindowData> list)
        {
            MemoryStream stream = new MemoryStream();
            TextWriter textWriter = new StreamWriter(stream);
            XmlSerializer serializer = new XmlSerializer(typeof(List<PersistWindowData>));
            serializer.Serialize(textWriter, list);
            stream.Seek(0, SeekOrigin.Begin);
            var bytes = new byte[stream.Length];
            // Writing is not flushed before reading back, so the byte count depends on what the
            // StreamWriter has already written to the stream.
            stream.Read(bytes, 0, (int)stream.Length);
            settings.ChildWindowState = Encoding.UTF8.GetString(bytes);
        }

        private List<VenomCodeStyle> ReadStylesFromEmbeddedXML()
        {
            XmlSerializer deserializer =  new XmlSerializer(typeof(List<VenomCodeStyle>));
            var list = new List<VenomCodeStyle>();
            // Settings in XML format are stored in the user config settings file
            byte[] txtBytes = Encoding.UTF8.GetBytes(settings.VenomCodeStyles);
            MemoryStream stream = new MemoryStream(txtBytes);
            TextReader reader = new StreamReader(stream);
            try
            {
                list = (List<VenomCodeStyle>)deserializer.Deserialize(reader);
            }
            catch { }
            return list;
        }

        private void WriteStylesToEmbeddedXML(List<VenomCodeStyle> list)
        {
            MemoryStream stream = new MemoryStream();
            TextWriter textWriter = new StreamWriter(stream);
            XmlSerializer serializer = new XmlSerializer(typeof(List<VenomCodeStyle>));
            serializer.Serialize(textWriter, list);
            stream.Seek(0, SeekOrigin.Begin);
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, (int)stream.Length);
            settings.VenomCodeStyles = Encoding.UTF8.GetString(bytes);
        }

        private void RetrieveActiveForm()
        {
            foreach (TabbedMDIChild child in MdiChildren)
            {
                // Restored windows are selected only after all have been created, so the window
                // saved as active ends up in front.
                if (child.MakeActiveLater) child.Select();    // Select() both makes it active window and moves tab to front
            }
        }

        private void RecreateEditWindow(PersistWindowData ewd)
        {
            // Create form
            var form = EditorWindow(ewd.FilePathName);
            if (form == null) return;
            // Assign attributes
            form.Location = ewd.Location;
            form.Size = ewd.Size;
            if (ewd.Maximised)
            {
                form.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            }
            form.MakeActiveLater = ewd.ActiveForm;
            // The saved line is applied after size and state so scrolling uses the final window
            // size.
            form.GotoLine(ewd.LineNumber);
        }
        #endregion

        #region Functions for basic windows functions (maximise/minimise etc)
        
        internal List<string> PathNames()
        {
            List<string> paths = new List<string>();
            foreach (var form in EditorForms)
            {
                paths.Add(form.FilePathName);
            }
            return paths;
        }
        #endregion

        #region Tool Bar Buttons

        private async void DLChangedButton_Click(object sender, EventArgs e)
        {
            await DownloadProject(true);
        }

        private async void DLAllButton_Click(object sender, EventArgs e)
        {
            await DownloadProject(false);
        }

        private async void DLFileButton_Click(object sender, EventArgs e)
        {
            await downloadCurrentEditWindow();
        }

        private void BreakButton_Click(object sender, EventArgs e)
        {
            terminalForm.SendCommandThenFocus(new string((char)0x03, 1));
        }

        private void RunButton_Click(object sender, EventArgs e)
        {
            SendCommandAfterBreak(VenomRunCommand);
        }

        private void ResetButton_Click(object sender, EventArgs e)
        {
            SendCommandAfterBreak(VenomResetCommand);
        }

        private void NewButton_Click(object sender, EventArgs e)
        {
            NewEditorWindow();
        }

        private void OpenButton_Click(object sender, EventArgs e)
        {
            FileOpenDialogue();
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Unlike the menu Save item, this button saves only when an editor window has focus.
            if (NotFocusedOnEditWindow) return;
            ActiveEditForm.saveEditText();
        }

        private void VenomIdeMDI_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The list is rebuilt on every access from the current MDI children, so callers may close
        /// forms while iterating it.
        /// </summary>
        internal List<EditorForm> EditorForms
        {
            get
            {
                List<EditorForm> c = new List<EditorForm>();
                foreach (Form form in MdiChildren)
                {
                    if (form is EditorForm)
                    {
                        c.Add((EditorForm)form);
                    }
                }
                return c;
            }
        }
        #endregion

        private void terminalViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            terminalForm.UnDock();
            navPanel.UnDock();
            // Both panels are undocked first so the maximised terminal can fill the whole client
            // area. Undocking may have brought the navigation panel to the front, and Mono
            // maximises an MDI child that is not the active one in name only.
            terminalForm.Activate();
            terminalForm.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        }
    }

    #endregion
}
