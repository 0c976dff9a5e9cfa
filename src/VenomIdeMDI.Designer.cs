namespace VenomIDE2
{
    partial class VenomIdeMDI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.MdiTabControl = new VenomIDE2.TabControlX();
            this.tabImageList = new System.Windows.Forms.ImageList(this.components);
            this.ParserTimer = new System.Windows.Forms.Timer(this.components);
            this.OneSecTimer = new System.Windows.Forms.Timer(this.components);
            this.ParserBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recentFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pageSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.downloadOSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.programAuxFlashToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.commentBlockToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uncommentBlockToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reformatSelectionfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.styleTidyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.styleTidyOpenFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.PercentZoom_100_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gotoLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.replaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findInFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.projectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createNewProjectFromCurrentFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recentProjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.performDownloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadButton = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDownloadProject = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPerformDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.terminalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TerminalOpenCloseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TerminalSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alternativePortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enableOutputSyncToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.analyseStackDumpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.downloadChangedFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadWholeProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadCurrentFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.markLogFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLogFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteLogFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.targetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VM2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VM1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editorSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openSettingsDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openInstallationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dockTerminalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dockNavigationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.dockedViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.singleFileViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.terminalViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.venomHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newInstanceOfVenomIDeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toggleSecondaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitWithoutSavingSettintgsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testExceptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NewButton = new System.Windows.Forms.Button();
            this.OpenButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.CommentButton = new System.Windows.Forms.Button();
            this.UnCommentButton = new System.Windows.Forms.Button();
            this.DLChangedButton = new System.Windows.Forms.Button();
            this.DLAllButton = new System.Windows.Forms.Button();
            this.DLFileButton = new System.Windows.Forms.Button();
            this.BreakButton = new System.Windows.Forms.Button();
            this.RunButton = new System.Windows.Forms.Button();
            this.ResetButton = new System.Windows.Forms.Button();
            this.MarkLogButton = new System.Windows.Forms.Button();
            this.OpenLogFileButton = new System.Windows.Forms.Button();
            this.deleteLogButton = new System.Windows.Forms.Button();
            this.SyntaxErrorToolStripLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.CodeContextStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.LineColToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.toolPanel.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.searchToolStripMenuItem,
            this.projectToolStripMenuItem,
            this.downloadToolStripMenuItem,
            this.terminalToolStripMenuItem,
            this.targetToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.windowToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1000, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.recentFilesToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.saveAllToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.closeAllToolStripMenuItem,
            this.toolStripSeparator1,
            this.printToolStripMenuItem,
            this.printPreviewToolStripMenuItem,
            this.pageSetupToolStripMenuItem,
            this.toolStripSeparator2,
            this.downloadOSToolStripMenuItem,
            this.programAuxFlashToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N));
            this.newToolStripMenuItem.Text = "&New";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.Menu_File_New_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O));
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.Menu_File_Open_Click);
            // 
            // recentFilesToolStripMenuItem
            // 
            this.recentFilesToolStripMenuItem.Name = "recentFilesToolStripMenuItem";
            this.recentFilesToolStripMenuItem.Text = "Recent &files";
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S));
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.Menu_File_Save_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Text = "Save &as...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.Menu_File_Save_as_Click);
            // 
            // saveAllToolStripMenuItem
            // 
            this.saveAllToolStripMenuItem.Name = "saveAllToolStripMenuItem";
            this.saveAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.S));
            this.saveAllToolStripMenuItem.Text = "Save a&ll";
            this.saveAllToolStripMenuItem.Click += new System.EventHandler(this.Menu_File_Save_all_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Text = "&Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // closeAllToolStripMenuItem
            // 
            this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            this.closeAllToolStripMenuItem.Text = "Close all";
            this.closeAllToolStripMenuItem.Click += new System.EventHandler(this.Menu_File_Close_all_Click);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P));
            this.printToolStripMenuItem.Text = "&Print...";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Text = "Print pre&view...";
            this.printPreviewToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
            // 
            // pageSetupToolStripMenuItem
            // 
            this.pageSetupToolStripMenuItem.Name = "pageSetupToolStripMenuItem";
            this.pageSetupToolStripMenuItem.Text = "Page set&up...";
            this.pageSetupToolStripMenuItem.Click += new System.EventHandler(this.pageSetupToolStripMenuItem_Click);
            // 
            // downloadOSToolStripMenuItem
            // 
            this.downloadOSToolStripMenuItem.Name = "downloadOSToolStripMenuItem";
            this.downloadOSToolStripMenuItem.Text = "Download &OS...";
            this.downloadOSToolStripMenuItem.Click += new System.EventHandler(this.Menu_File_Download_OS_Click);
            // 
            // programAuxFlashToolStripMenuItem
            // 
            this.programAuxFlashToolStripMenuItem.Name = "programAuxFlashToolStripMenuItem";
            this.programAuxFlashToolStripMenuItem.Text = "Program a&ux flash...";
            this.programAuxFlashToolStripMenuItem.Click += new System.EventHandler(this.programAuxFlashToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripSeparator3,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator4,
            this.commentBlockToolStripMenuItem,
            this.uncommentBlockToolStripMenuItem,
            this.reformatSelectionfileToolStripMenuItem,
            this.styleTidyToolStripMenuItem,
            this.styleTidyOpenFilesToolStripMenuItem,
            this.toolStripSeparator5,
            this.PercentZoom_100_ToolStripMenuItem,
            this.gotoLineToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Text = "&Edit";
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z));
            this.undoToolStripMenuItem.Text = "&Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y));
            this.redoToolStripMenuItem.Text = "&Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X));
            this.cutToolStripMenuItem.Text = "Cu&t";
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C));
            this.copyToolStripMenuItem.Text = "&Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V));
            this.pasteToolStripMenuItem.Text = "&Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // commentBlockToolStripMenuItem
            // 
            this.commentBlockToolStripMenuItem.Name = "commentBlockToolStripMenuItem";
            this.commentBlockToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.OemSemicolon));
            this.commentBlockToolStripMenuItem.Text = "Co&mment block";
            this.commentBlockToolStripMenuItem.Click += new System.EventHandler(this.commentBlockToolStripMenuItem_Click);
            // 
            // uncommentBlockToolStripMenuItem
            // 
            this.uncommentBlockToolStripMenuItem.Name = "uncommentBlockToolStripMenuItem";
            this.uncommentBlockToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.OemSemicolon));
            this.uncommentBlockToolStripMenuItem.Text = "U&ncomment block";
            this.uncommentBlockToolStripMenuItem.Click += new System.EventHandler(this.uncommentBlockToolStripMenuItem_Click);
            // 
            // reformatSelectionfileToolStripMenuItem
            // 
            this.reformatSelectionfileToolStripMenuItem.Name = "reformatSelectionfileToolStripMenuItem";
            this.reformatSelectionfileToolStripMenuItem.Text = "Re&format selection";
            this.reformatSelectionfileToolStripMenuItem.Click += new System.EventHandler(this.reformatSelectionfileToolStripMenuItem_Click);
            // 
            // styleTidyToolStripMenuItem
            // 
            this.styleTidyToolStripMenuItem.Name = "styleTidyToolStripMenuItem";
            this.styleTidyToolStripMenuItem.Text = "Style tid&y";
            this.styleTidyToolStripMenuItem.Click += new System.EventHandler(this.styleTidyToolStripMenuItem_Click);
            // 
            // styleTidyOpenFilesToolStripMenuItem
            // 
            this.styleTidyOpenFilesToolStripMenuItem.Name = "styleTidyOpenFilesToolStripMenuItem";
            this.styleTidyOpenFilesToolStripMenuItem.Text = "Style tidy all open files";
            this.styleTidyOpenFilesToolStripMenuItem.Click += new System.EventHandler(this.styleTidyOpenFilesToolStripMenuItem_Click);
            // 
            // PercentZoom_100_ToolStripMenuItem
            // 
            this.PercentZoom_100_ToolStripMenuItem.Name = "PercentZoom_100_ToolStripMenuItem";
            this.PercentZoom_100_ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D0));
            this.PercentZoom_100_ToolStripMenuItem.Text = "&Zoom 100%";
            this.PercentZoom_100_ToolStripMenuItem.Click += new System.EventHandler(this.PercentZoom_100_ToolStripMenuItem_Click);
            // 
            // gotoLineToolStripMenuItem
            // 
            this.gotoLineToolStripMenuItem.Name = "gotoLineToolStripMenuItem";
            this.gotoLineToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G));
            this.gotoLineToolStripMenuItem.Text = "&Go to line...";
            this.gotoLineToolStripMenuItem.Click += new System.EventHandler(this.gotoLineToolStripMenuItem_Click);
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findToolStripMenuItem,
            this.replaceToolStripMenuItem,
            this.findInFilesToolStripMenuItem});
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Text = "&Search";
            this.searchToolStripMenuItem.DropDownOpening += new System.EventHandler(this.searchToolStripMenuItem_DropDownOpening);
            // 
            // findToolStripMenuItem
            // 
            this.findToolStripMenuItem.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F));
            this.findToolStripMenuItem.Text = "&Find...";
            this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
            // 
            // replaceToolStripMenuItem
            // 
            this.replaceToolStripMenuItem.Name = "replaceToolStripMenuItem";
            this.replaceToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H));
            this.replaceToolStripMenuItem.Text = "&Replace...";
            this.replaceToolStripMenuItem.Click += new System.EventHandler(this.replaceToolStripMenuItem_Click);
            // 
            // findInFilesToolStripMenuItem
            // 
            this.findInFilesToolStripMenuItem.Name = "findInFilesToolStripMenuItem";
            this.findInFilesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.F));
            this.findInFilesToolStripMenuItem.Text = "Find in f&iles...";
            this.findInFilesToolStripMenuItem.Click += new System.EventHandler(this.findInFilesToolStripMenuItem_Click);
            // 
            // projectToolStripMenuItem
            // 
            this.projectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createNewProjectFromCurrentFileToolStripMenuItem,
            this.openProjectToolStripMenuItem,
            this.recentProjectsToolStripMenuItem,
            this.manageProjectToolStripMenuItem,
            this.closeProjectToolStripMenuItem,
            this.toolStripSeparator6,
            this.performDownloadToolStripMenuItem,
            this.downloadProjectToolStripMenuItem,
            this.downloadButton});
            this.projectToolStripMenuItem.Name = "projectToolStripMenuItem";
            this.projectToolStripMenuItem.Text = "&Project";
            this.projectToolStripMenuItem.DropDownOpening += new System.EventHandler(this.projectToolStripMenuItem_DropDownOpening);
            // 
            // createNewProjectFromCurrentFileToolStripMenuItem
            // 
            this.createNewProjectFromCurrentFileToolStripMenuItem.Name = "createNewProjectFromCurrentFileToolStripMenuItem";
            this.createNewProjectFromCurrentFileToolStripMenuItem.Text = "&New project from current file...";
            this.createNewProjectFromCurrentFileToolStripMenuItem.Click += new System.EventHandler(this.createNewProjectFromCurrentFileToolStripMenuItem_Click);
            // 
            // openProjectToolStripMenuItem
            // 
            this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
            this.openProjectToolStripMenuItem.Text = "&Open a project...";
            this.openProjectToolStripMenuItem.Click += new System.EventHandler(this.Menu_Project_Open_Click);
            // 
            // recentProjectsToolStripMenuItem
            // 
            this.recentProjectsToolStripMenuItem.Name = "recentProjectsToolStripMenuItem";
            this.recentProjectsToolStripMenuItem.Text = "&Recent projects";
            // 
            // manageProjectToolStripMenuItem
            // 
            this.manageProjectToolStripMenuItem.Name = "manageProjectToolStripMenuItem";
            this.manageProjectToolStripMenuItem.Text = "&Manage project...";
            this.manageProjectToolStripMenuItem.Click += new System.EventHandler(this.Menu_Project_Manage_Click);
            // 
            // closeProjectToolStripMenuItem
            // 
            this.closeProjectToolStripMenuItem.Name = "closeProjectToolStripMenuItem";
            this.closeProjectToolStripMenuItem.Text = "&Close project";
            this.closeProjectToolStripMenuItem.Click += new System.EventHandler(this.Menu_Project_Close_Click);
            // 
            // performDownloadToolStripMenuItem
            // 
            this.performDownloadToolStripMenuItem.Name = "performDownloadToolStripMenuItem";
            this.performDownloadToolStripMenuItem.Text = "Download changed files";
            this.performDownloadToolStripMenuItem.Click += new System.EventHandler(this.performDownloadToolStripMenuItem_Click);
            // 
            // downloadProjectToolStripMenuItem
            // 
            this.downloadProjectToolStripMenuItem.Name = "downloadProjectToolStripMenuItem";
            this.downloadProjectToolStripMenuItem.Text = "Download whole project";
            this.downloadProjectToolStripMenuItem.Click += new System.EventHandler(this.downloadProject_Click);
            // 
            // downloadButton
            // 
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Text = "Download current file";
            this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
            // 
            // downloadToolStripMenuItem
            // 
            this.downloadToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDownload,
            this.mnuDownloadProject,
            this.mnuPerformDownload});
            this.downloadToolStripMenuItem.Name = "downloadToolStripMenuItem";
            this.downloadToolStripMenuItem.Text = "&Download";
            // 
            // mnuDownload
            // 
            this.mnuDownload.Name = "mnuDownload";
            this.mnuDownload.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F5));
            this.mnuDownload.Text = "Download &changed files";
            this.mnuDownload.Click += new System.EventHandler(this.mnuDownload_Click);
            // 
            // mnuDownloadProject
            // 
            this.mnuDownloadProject.Name = "mnuDownloadProject";
            this.mnuDownloadProject.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F6));
            this.mnuDownloadProject.Text = "Download &whole project";
            this.mnuDownloadProject.Click += new System.EventHandler(this.mnuDownloadProject_Click);
            // 
            // mnuPerformDownload
            // 
            this.mnuPerformDownload.Name = "mnuPerformDownload";
            this.mnuPerformDownload.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F7));
            this.mnuPerformDownload.Text = "Download c&urrent file";
            this.mnuPerformDownload.Click += new System.EventHandler(this.mnuPerformDownload_Click);
            // 
            // terminalToolStripMenuItem
            // 
            this.terminalToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TerminalOpenCloseToolStripMenuItem,
            this.TerminalSettingsToolStripMenuItem,
            this.alternativePortToolStripMenuItem,
            this.clearToolStripMenuItem,
            this.enableOutputSyncToolStripMenuItem,
            this.analyseStackDumpToolStripMenuItem,
            this.toolStripSeparator7,
            this.downloadChangedFilesToolStripMenuItem,
            this.downloadWholeProjectToolStripMenuItem,
            this.downloadCurrentFileToolStripMenuItem,
            this.toolStripSeparator8,
            this.markLogFileToolStripMenuItem,
            this.openLogFileToolStripMenuItem,
            this.deleteLogFileToolStripMenuItem});
            this.terminalToolStripMenuItem.Name = "terminalToolStripMenuItem";
            this.terminalToolStripMenuItem.Text = "&Terminal";
            // 
            // TerminalOpenCloseToolStripMenuItem
            // 
            this.TerminalOpenCloseToolStripMenuItem.Name = "TerminalOpenCloseToolStripMenuItem";
            this.TerminalOpenCloseToolStripMenuItem.Text = "&Open/Close port";
            this.TerminalOpenCloseToolStripMenuItem.Click += new System.EventHandler(this.TerminalOpenCloseToolStripMenuItem_Click);
            // 
            // TerminalSettingsToolStripMenuItem
            // 
            this.TerminalSettingsToolStripMenuItem.Name = "TerminalSettingsToolStripMenuItem";
            this.TerminalSettingsToolStripMenuItem.Text = "Terminal &settings...";
            this.TerminalSettingsToolStripMenuItem.Click += new System.EventHandler(this.TerminalSettingsToolStripMenuItem_Click);
            // 
            // alternativePortToolStripMenuItem
            // 
            this.alternativePortToolStripMenuItem.Name = "alternativePortToolStripMenuItem";
            this.alternativePortToolStripMenuItem.Text = "&Alternative port";
            this.alternativePortToolStripMenuItem.Click += new System.EventHandler(this.alternativePortToolStripMenuItem_Click);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.C));
            this.clearToolStripMenuItem.Text = "&Clear terminal screen";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // enableOutputSyncToolStripMenuItem
            // 
            this.enableOutputSyncToolStripMenuItem.Name = "enableOutputSyncToolStripMenuItem";
            this.enableOutputSyncToolStripMenuItem.Text = "Enable output s&ync";
            this.enableOutputSyncToolStripMenuItem.Click += new System.EventHandler(this.enableOutputSyncToolStripMenuItem_Click);
            // 
            // analyseStackDumpToolStripMenuItem
            // 
            this.analyseStackDumpToolStripMenuItem.Name = "analyseStackDumpToolStripMenuItem";
            this.analyseStackDumpToolStripMenuItem.Text = "Analyse stac&k dump";
            this.analyseStackDumpToolStripMenuItem.Click += new System.EventHandler(this.analyseStackDumpToolStripMenuItem_Click);
            // 
            // downloadChangedFilesToolStripMenuItem
            // 
            this.downloadChangedFilesToolStripMenuItem.Name = "downloadChangedFilesToolStripMenuItem";
            this.downloadChangedFilesToolStripMenuItem.Text = "Download changed files...";
            this.downloadChangedFilesToolStripMenuItem.Click += new System.EventHandler(this.downloadChangedFilesToolStripMenuItem_Click);
            // 
            // downloadWholeProjectToolStripMenuItem
            // 
            this.downloadWholeProjectToolStripMenuItem.Name = "downloadWholeProjectToolStripMenuItem";
            this.downloadWholeProjectToolStripMenuItem.Text = "Download whole project...";
            this.downloadWholeProjectToolStripMenuItem.Click += new System.EventHandler(this.downloadWholeProjectToolStripMenuItem_Click);
            // 
            // downloadCurrentFileToolStripMenuItem
            // 
            this.downloadCurrentFileToolStripMenuItem.Name = "downloadCurrentFileToolStripMenuItem";
            this.downloadCurrentFileToolStripMenuItem.Text = "Download current file...";
            this.downloadCurrentFileToolStripMenuItem.Click += new System.EventHandler(this.downloadCurrentFileToolStripMenuItem_Click);
            // 
            // markLogFileToolStripMenuItem
            // 
            this.markLogFileToolStripMenuItem.Name = "markLogFileToolStripMenuItem";
            this.markLogFileToolStripMenuItem.Text = "&Mark log file";
            this.markLogFileToolStripMenuItem.Click += new System.EventHandler(this.markLogFileToolStripMenuItem_Click);
            // 
            // openLogFileToolStripMenuItem
            // 
            this.openLogFileToolStripMenuItem.Name = "openLogFileToolStripMenuItem";
            this.openLogFileToolStripMenuItem.Text = "Op&en log file";
            this.openLogFileToolStripMenuItem.Click += new System.EventHandler(this.openLogFileToolStripMenuItem_Click);
            // 
            // deleteLogFileToolStripMenuItem
            // 
            this.deleteLogFileToolStripMenuItem.Name = "deleteLogFileToolStripMenuItem";
            this.deleteLogFileToolStripMenuItem.Text = "&Delete log file";
            this.deleteLogFileToolStripMenuItem.Click += new System.EventHandler(this.deleteLogFileToolStripMenuItem_Click);
            // 
            // targetToolStripMenuItem
            // 
            this.targetToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.VM2ToolStripMenuItem,
            this.VM1ToolStripMenuItem});
            this.targetToolStripMenuItem.Name = "targetToolStripMenuItem";
            this.targetToolStripMenuItem.Text = "T&arget";
            this.targetToolStripMenuItem.DropDownOpening += new System.EventHandler(this.targetToolStripMenuItem_DropDownOpening);
            // 
            // VM2ToolStripMenuItem
            // 
            this.VM2ToolStripMenuItem.Name = "VM2ToolStripMenuItem";
            this.VM2ToolStripMenuItem.Text = "VM&2";
            this.VM2ToolStripMenuItem.Click += new System.EventHandler(this.VM2ToolStripMenuItem_Click);
            // 
            // VM1ToolStripMenuItem
            // 
            this.VM1ToolStripMenuItem.Name = "VM1ToolStripMenuItem";
            this.VM1ToolStripMenuItem.Text = "VM&1";
            this.VM1ToolStripMenuItem.Click += new System.EventHandler(this.VM1ToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editorSettingsToolStripMenuItem,
            this.openSettingsDirectoryToolStripMenuItem,
            this.openInstallationToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Text = "Setti&ngs";
            // 
            // editorSettingsToolStripMenuItem
            // 
            this.editorSettingsToolStripMenuItem.Name = "editorSettingsToolStripMenuItem";
            this.editorSettingsToolStripMenuItem.Text = "&Editor settings...";
            this.editorSettingsToolStripMenuItem.Click += new System.EventHandler(this.editorSettingsToolStripMenuItem_Click);
            // 
            // openSettingsDirectoryToolStripMenuItem
            // 
            this.openSettingsDirectoryToolStripMenuItem.Name = "openSettingsDirectoryToolStripMenuItem";
            this.openSettingsDirectoryToolStripMenuItem.Text = "Open &settings folder";
            this.openSettingsDirectoryToolStripMenuItem.Click += new System.EventHandler(this.openSettingsDirectoryToolStripMenuItem_Click);
            // 
            // openInstallationToolStripMenuItem
            // 
            this.openInstallationToolStripMenuItem.Name = "openInstallationToolStripMenuItem";
            this.openInstallationToolStripMenuItem.Text = "Open &installation folder";
            this.openInstallationToolStripMenuItem.Click += new System.EventHandler(this.openInstallationToolStripMenuItem_Click);
            // 
            // windowToolStripMenuItem
            // 
            this.windowToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dockTerminalToolStripMenuItem,
            this.dockNavigationToolStripMenuItem,
            this.toolStripSeparator9,
            this.dockedViewToolStripMenuItem,
            this.singleFileViewToolStripMenuItem,
            this.terminalViewToolStripMenuItem});
            this.windowToolStripMenuItem.Name = "windowToolStripMenuItem";
            this.windowToolStripMenuItem.Text = "&Window";
            this.windowToolStripMenuItem.DropDownOpening += new System.EventHandler(this.windowToolStripMenuItem_DropDownOpening);
            // 
            // dockTerminalToolStripMenuItem
            // 
            this.dockTerminalToolStripMenuItem.Name = "dockTerminalToolStripMenuItem";
            this.dockTerminalToolStripMenuItem.Text = "Dock terminal window";
            this.dockTerminalToolStripMenuItem.Click += new System.EventHandler(this.dockTerminalToolStripMenuItem_Click);
            // 
            // dockNavigationToolStripMenuItem
            // 
            this.dockNavigationToolStripMenuItem.Name = "dockNavigationToolStripMenuItem";
            this.dockNavigationToolStripMenuItem.Text = "Dock navigation window";
            this.dockNavigationToolStripMenuItem.Click += new System.EventHandler(this.dockNavigationToolStripMenuItem_Click);
            // 
            // dockedViewToolStripMenuItem
            // 
            this.dockedViewToolStripMenuItem.Name = "dockedViewToolStripMenuItem";
            this.dockedViewToolStripMenuItem.Text = "&Docked view";
            this.dockedViewToolStripMenuItem.Click += new System.EventHandler(this.dockedViewToolStripMenuItem_Click);
            // 
            // singleFileViewToolStripMenuItem
            // 
            this.singleFileViewToolStripMenuItem.Name = "singleFileViewToolStripMenuItem";
            this.singleFileViewToolStripMenuItem.Text = "&Single file view";
            this.singleFileViewToolStripMenuItem.Click += new System.EventHandler(this.singleFileViewToolStripMenuItem_Click);
            // 
            // terminalViewToolStripMenuItem
            // 
            this.terminalViewToolStripMenuItem.Name = "terminalViewToolStripMenuItem";
            this.terminalViewToolStripMenuItem.Text = "&Terminal view";
            this.terminalViewToolStripMenuItem.Click += new System.EventHandler(this.terminalViewToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.venomHelpToolStripMenuItem,
            this.newInstanceOfVenomIDeToolStripMenuItem,
            this.toggleSecondaryToolStripMenuItem,
            this.exitWithoutSavingSettintgsToolStripMenuItem,
            this.testExceptionToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // venomHelpToolStripMenuItem
            // 
            this.venomHelpToolStripMenuItem.Name = "venomHelpToolStripMenuItem";
            this.venomHelpToolStripMenuItem.Text = "Venom &help";
            this.venomHelpToolStripMenuItem.Click += new System.EventHandler(this.venomHelpToolStripMenuItem_Click);
            // 
            // newInstanceOfVenomIDeToolStripMenuItem
            // 
            this.newInstanceOfVenomIDeToolStripMenuItem.Name = "newInstanceOfVenomIDeToolStripMenuItem";
            this.newInstanceOfVenomIDeToolStripMenuItem.Text = "&New instance of VenomIDE";
            this.newInstanceOfVenomIDeToolStripMenuItem.Click += new System.EventHandler(this.newInstanceOfVenomIDeToolStripMenuItem_Click);
            // 
            // toggleSecondaryToolStripMenuItem
            // 
            this.toggleSecondaryToolStripMenuItem.Name = "toggleSecondaryToolStripMenuItem";
            this.toggleSecondaryToolStripMenuItem.Text = "Toggle secondary instance";
            this.toggleSecondaryToolStripMenuItem.Click += new System.EventHandler(this.toggleSecondaryToolStripMenuItem_Click);
            // 
            // exitWithoutSavingSettintgsToolStripMenuItem
            // 
            this.exitWithoutSavingSettintgsToolStripMenuItem.Name = "exitWithoutSavingSettintgsToolStripMenuItem";
            this.exitWithoutSavingSettintgsToolStripMenuItem.Text = "E&xit without saving settings";
            this.exitWithoutSavingSettintgsToolStripMenuItem.Click += new System.EventHandler(this.exitWithoutSavingSettintgsToolStripMenuItem_Click);
            // 
            // testExceptionToolStripMenuItem
            // 
            this.testExceptionToolStripMenuItem.Name = "testExceptionToolStripMenuItem";
            this.testExceptionToolStripMenuItem.Text = "Test exception";
            this.testExceptionToolStripMenuItem.Click += new System.EventHandler(this.testExceptionToolStripMenuItem_Click);
            // 
            // toolPanel
            // 
            this.toolPanel.AutoSize = true;
            this.toolPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.NewButton,
            this.OpenButton,
            this.SaveButton,
            this.CommentButton,
            this.UnCommentButton,
            this.DLChangedButton,
            this.DLAllButton,
            this.DLFileButton,
            this.BreakButton,
            this.RunButton,
            this.ResetButton,
            this.MarkLogButton,
            this.OpenLogFileButton,
            this.deleteLogButton});
            this.toolPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolPanel.Name = "toolPanel";
            this.toolPanel.TabIndex = 1;
            // 
            // NewButton
            // 
            this.NewButton.AutoSize = true;
            this.NewButton.Name = "NewButton";
            this.NewButton.TabStop = false;
            this.NewButton.Text = "New";
            this.NewButton.UseVisualStyleBackColor = true;
            this.NewButton.Click += new System.EventHandler(this.NewButton_Click);
            // 
            // OpenButton
            // 
            this.OpenButton.AutoSize = true;
            this.OpenButton.Name = "OpenButton";
            this.OpenButton.TabStop = false;
            this.OpenButton.Text = "Open";
            this.OpenButton.UseVisualStyleBackColor = true;
            this.OpenButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.AutoSize = true;
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.TabStop = false;
            this.SaveButton.Text = "Save";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // CommentButton
            // 
            this.CommentButton.AutoSize = true;
            this.CommentButton.Name = "CommentButton";
            this.CommentButton.TabStop = false;
            this.CommentButton.Text = ";";
            this.CommentButton.UseVisualStyleBackColor = true;
            this.CommentButton.Click += new System.EventHandler(this.CommentButton_Click);
            // 
            // UnCommentButton
            // 
            this.UnCommentButton.AutoSize = true;
            this.UnCommentButton.Name = "UnCommentButton";
            this.UnCommentButton.TabStop = false;
            this.UnCommentButton.Text = "Un ;";
            this.UnCommentButton.UseVisualStyleBackColor = true;
            this.UnCommentButton.Click += new System.EventHandler(this.UnCommentButton_Click);
            // 
            // DLChangedButton
            // 
            this.DLChangedButton.AutoSize = true;
            this.DLChangedButton.Name = "DLChangedButton";
            this.DLChangedButton.TabStop = false;
            this.DLChangedButton.Text = "DL changed";
            this.DLChangedButton.UseVisualStyleBackColor = true;
            this.DLChangedButton.Click += new System.EventHandler(this.DLChangedButton_Click);
            // 
            // DLAllButton
            // 
            this.DLAllButton.AutoSize = true;
            this.DLAllButton.Name = "DLAllButton";
            this.DLAllButton.TabStop = false;
            this.DLAllButton.Text = "DL all";
            this.DLAllButton.UseVisualStyleBackColor = true;
            this.DLAllButton.Click += new System.EventHandler(this.DLAllButton_Click);
            // 
            // DLFileButton
            // 
            this.DLFileButton.AutoSize = true;
            this.DLFileButton.Name = "DLFileButton";
            this.DLFileButton.TabStop = false;
            this.DLFileButton.Text = "DL file";
            this.DLFileButton.UseVisualStyleBackColor = true;
            this.DLFileButton.Click += new System.EventHandler(this.DLFileButton_Click);
            // 
            // BreakButton
            // 
            this.BreakButton.AutoSize = true;
            this.BreakButton.Name = "BreakButton";
            this.BreakButton.TabStop = false;
            this.BreakButton.Text = "Break";
            this.BreakButton.UseVisualStyleBackColor = true;
            this.BreakButton.Click += new System.EventHandler(this.BreakButton_Click);
            // 
            // RunButton
            // 
            this.RunButton.AutoSize = true;
            this.RunButton.Name = "RunButton";
            this.RunButton.TabStop = false;
            this.RunButton.Text = "Run";
            this.RunButton.UseVisualStyleBackColor = true;
            this.RunButton.Click += new System.EventHandler(this.RunButton_Click);
            // 
            // ResetButton
            // 
            this.ResetButton.AutoSize = true;
            this.ResetButton.Name = "ResetButton";
            this.ResetButton.TabStop = false;
            this.ResetButton.Text = "Reset";
            this.ResetButton.UseVisualStyleBackColor = true;
            this.ResetButton.Click += new System.EventHandler(this.ResetButton_Click);
            // 
            // MarkLogButton
            // 
            this.MarkLogButton.AutoSize = true;
            this.MarkLogButton.Name = "MarkLogButton";
            this.MarkLogButton.TabStop = false;
            this.MarkLogButton.Text = "Mark log";
            this.MarkLogButton.UseVisualStyleBackColor = true;
            this.MarkLogButton.Click += new System.EventHandler(this.MarkLogButton_Click);
            // 
            // OpenLogFileButton
            // 
            this.OpenLogFileButton.AutoSize = true;
            this.OpenLogFileButton.Name = "OpenLogFileButton";
            this.OpenLogFileButton.TabStop = false;
            this.OpenLogFileButton.Text = "Open log";
            this.OpenLogFileButton.UseVisualStyleBackColor = true;
            this.OpenLogFileButton.Click += new System.EventHandler(this.OpenLogFileButton_Click);
            // 
            // deleteLogButton
            // 
            this.deleteLogButton.AutoSize = true;
            this.deleteLogButton.Name = "deleteLogButton";
            this.deleteLogButton.TabStop = false;
            this.deleteLogButton.Text = "Delete log";
            this.deleteLogButton.UseVisualStyleBackColor = true;
            this.deleteLogButton.Click += new System.EventHandler(this.deleteLogButton_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SyntaxErrorToolStripLabel,
            this.CodeContextStatusLabel,
            this.LineColToolStripStatusLabel});
            this.statusStrip1.AutoSize = false;
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1000, 24);
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.TabIndex = 2;
            // 
            // SyntaxErrorToolStripLabel
            // 
            this.SyntaxErrorToolStripLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.SyntaxErrorToolStripLabel.Name = "SyntaxErrorToolStripLabel";
            this.SyntaxErrorToolStripLabel.Click += new System.EventHandler(this.SyntaxErrorToolStripLabel_Click);
            // 
            // CodeContextStatusLabel
            // 
            this.CodeContextStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.CodeContextStatusLabel.Name = "CodeContextStatusLabel";
            this.CodeContextStatusLabel.Spring = true;
            this.CodeContextStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CodeContextStatusLabel.Click += new System.EventHandler(this.CodeContextStatusLabel_Click);
            // 
            // LineColToolStripStatusLabel
            // 
            this.LineColToolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.LineColToolStripStatusLabel.Name = "LineColToolStripStatusLabel";
            this.LineColToolStripStatusLabel.Click += new System.EventHandler(this.gotoLineToolStripMenuItem_Click);
            // 
            // MdiTabControl
            // 
            this.MdiTabControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.MdiTabControl.ImageList = this.tabImageList;
            this.MdiTabControl.Name = "MdiTabControl";
            this.MdiTabControl.Size = new System.Drawing.Size(1000, 24);
            this.MdiTabControl.TabIndex = 3;
            this.MdiTabControl.TabStop = false;
            this.MdiTabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabImageList
            // 
            this.tabImageList.ImageSize = new System.Drawing.Size(12, 12);
            this.tabImageList.Images.Add(new System.Drawing.Bitmap(12, 12));   // blank placeholder: close box
            this.tabImageList.Images.Add(new System.Drawing.Bitmap(12, 12));   // blank placeholder: close box under the cursor
            // 
            // ParserTimer
            // 
            this.ParserTimer.Enabled = true;
            this.ParserTimer.Interval = 500;
            this.ParserTimer.Tick += new System.EventHandler(this.ParserTimer_Tick);
            // 
            // OneSecTimer
            // 
            this.OneSecTimer.Enabled = true;
            this.OneSecTimer.Interval = 1000;
            this.OneSecTimer.Tick += new System.EventHandler(this.OneSecTimer_Tick);
            // 
            // ParserBackgroundWorker
            // 
            this.ParserBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ParserBackgroundWorker_DoWork);
            this.ParserBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.ParserBackgroundWorker_RunWorkerCompleted);
            // 
            // VenomIdeMDI
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.MdiTabControl);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolPanel);
            this.Controls.Add(this.menuStrip1);
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "VenomIdeMDI";
            this.Text = "VenomIDE";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VenomIdeMDI_FormClosing);
            this.Load += new System.EventHandler(this.VenomIdeMDI_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.VenomIdeMDI_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.VenomIdeMDI_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.VenomIdeMDI_KeyDown);
            this.Resize += new System.EventHandler(this.VenomIdeMDI_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolPanel.ResumeLayout(false);
            this.toolPanel.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.FlowLayoutPanel toolPanel;
        private System.Windows.Forms.StatusStrip statusStrip1;
        internal VenomIDE2.TabControlX MdiTabControl;
        private System.Windows.Forms.ImageList tabImageList;
        private System.Windows.Forms.Timer ParserTimer;
        private System.Windows.Forms.Timer OneSecTimer;
        private System.ComponentModel.BackgroundWorker ParserBackgroundWorker;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem recentFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printPreviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pageSetupToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem downloadOSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem programAuxFlashToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem commentBlockToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uncommentBlockToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reformatSelectionfileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem styleTidyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem styleTidyOpenFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem PercentZoom_100_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gotoLineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem replaceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findInFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem projectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem createNewProjectFromCurrentFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openProjectToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem recentProjectsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manageProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem performDownloadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadButton;
        private System.Windows.Forms.ToolStripMenuItem downloadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuDownload;
        private System.Windows.Forms.ToolStripMenuItem mnuDownloadProject;
        private System.Windows.Forms.ToolStripMenuItem mnuPerformDownload;
        private System.Windows.Forms.ToolStripMenuItem terminalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TerminalOpenCloseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TerminalSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alternativePortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enableOutputSyncToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem analyseStackDumpToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem downloadChangedFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadWholeProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadCurrentFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem markLogFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openLogFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteLogFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem targetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem VM2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem VM1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editorSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openSettingsDirectoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openInstallationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dockTerminalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dockNavigationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem dockedViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem singleFileViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem terminalViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem venomHelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newInstanceOfVenomIDeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toggleSecondaryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitWithoutSavingSettintgsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem testExceptionToolStripMenuItem;
        private System.Windows.Forms.Button NewButton;
        private System.Windows.Forms.Button OpenButton;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Button CommentButton;
        private System.Windows.Forms.Button UnCommentButton;
        private System.Windows.Forms.Button DLChangedButton;
        private System.Windows.Forms.Button DLAllButton;
        private System.Windows.Forms.Button DLFileButton;
        private System.Windows.Forms.Button BreakButton;
        private System.Windows.Forms.Button RunButton;
        private System.Windows.Forms.Button ResetButton;
        private System.Windows.Forms.Button MarkLogButton;
        private System.Windows.Forms.Button OpenLogFileButton;
        private System.Windows.Forms.Button deleteLogButton;
        internal System.Windows.Forms.ToolStripStatusLabel SyntaxErrorToolStripLabel;
        internal System.Windows.Forms.ToolStripStatusLabel CodeContextStatusLabel;
        internal System.Windows.Forms.ToolStripStatusLabel LineColToolStripStatusLabel;
    }
}
