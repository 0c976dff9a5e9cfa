/*
 * Keeps a Venom IDE project: the file list, target type and version. These are saved as XML, and
 * any project file that fails XML reading is parsed as one of two older line-based text formats.
 * Opening a project loads the file, opens an editor for each listed file not already open, then
 * asks the MDI form to reconfigure source code. A cached SourceCode list is built from project
 * order, patched with open editors' objects, and dropped on load, close and manage. The file's
 * last write time is stored on load and save so that a later outside change can be detected and
 * offered for reload.
 */
using System;
using System.Collections.Generic;
using System.Deployment;

using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace VenomIDE2 {
    /// <summary>
    /// Pairs an indent level with a strict flag; the constructor always sets Strict, and ToString
    /// marks it with '*', so level 3 prints "Indent: 3*".
    /// </summary>
    internal struct StructuralIndentation {
        internal int Level; internal bool Strict;
        internal StructuralIndentation(int level) { Level = level; Strict = true; }
        public override string ToString() {
            return "Indent: " + Level + (Strict ? "*": "");
        }
    }
        public class VenomProject {
        /// <summary>
        /// Serves as VenomVersion until CopyFieldsFrom takes the value read from a project file.
        /// </summary>
        internal const int DefaultVenomVersion = 20991231;
        public int VenomVersion = DefaultVenomVersion;
        /// <summary>
        /// Entries are paths relative to the project file's directory, as written by Add;
        /// FullPathName resolves them. Only the public fields are written by XmlSerializer, so the
        /// internal and private state below is never saved.
        /// </summary>
        public List<string> ProjectFiles;
        public TargetType TargetType = TargetType.None;
        internal string ProjectFilePathName;
        internal VenomIdeMDI venomIdeMDI;
        /// <summary>
        /// Set when the project came from a legacy text file, and cleared by Save and by each load;
        /// while set, Manage asks before overwriting the file in XML form.
        /// </summary>
        bool warnBeforeSavingInNewFormat;
        /// <summary>
        /// Null means stale; the SourceCodeList getter rebuilds it on the next read.
        /// </summary>
        List<SourceCode> _sourceCodeList;
        /// <summary>
        /// DateStamp holds the last write time seen at load, save or ignored reload, and
        /// IsExternallyModified compares the file against it.
        /// </summary>
        FileInfo FileInfo; DateTime DateStamp;
        public VenomProject(VenomIdeMDI venomIdeMDI) {
            this.venomIdeMDI = venomIdeMDI;
            ProjectFiles = new List<string>();
        }
        public VenomProject() { }    // for the XmlSerializer
        /// <summary>
        /// Copies only the serialized fields; the ProjectFiles list object itself is taken over,
        /// not its items.
        /// </summary>
        void CopyFieldsFrom(VenomProject vp) {
            ProjectFiles = vp.ProjectFiles;
            TargetType = vp.TargetType;
            VenomVersion = vp.VenomVersion;
        }
        internal bool IsOpen { get { return ProjectFilePathName != null; } }
        /// <summary>
        /// The path is set before Save because Save writes to ProjectFilePathName; the current,
        /// possibly empty, file list is written at once. Cancel returns false and changes nothing.
        /// </summary>
        bool Create(string directoryPath, string SuggestedFileName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = directoryPath;
            saveFileDialog.FileName = SuggestedFileName;
            saveFileDialog.DefaultExt = "vpj";
            saveFileDialog.Title = "New project: create project file";
            saveFileDialog.Filter = "Venom project files|*.vpj";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                ProjectFilePathName = saveFileDialog.FileName;
                Save();
                venomIdeMDI.RecentFiles.Add(saveFileDialog.FileName);
                venomIdeMDI.RecentProjects.Add(saveFileDialog.FileName);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// A file "C:\src\main.vs" suggests directory "C:\src" and name "main", to which the dialog
        /// adds the default "vpj" extension.
        /// </summary>
        internal bool CreateProjectFromFile(string filePathName) {
            return Create(Path.GetDirectoryName(filePathName), Path.GetFileNameWithoutExtension(filePathName));
        }
        internal string ShowOpenProjectDialog() {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.FileName = Path.GetFileName(openFileDialog.FileName);
            openFileDialog.Title = "Open project";
            openFileDialog.DefaultExt = "vpj";
            openFileDialog.Filter = "Venom project files|*.vpj";
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                return openFileDialog.FileName;
            }
            else return null;
        }
        /// <summary>
        /// Order matters: the file list must be loaded before editors open, and the editors before
        /// the MDI form reconfigures. Any exception in these steps is reduced to one failure
        /// message.
        /// </summary>
        public void Open(string filePathName) {
            try {
                LoadProjectFromPathName(filePathName);
                OpenProjectsFiles();
                venomIdeMDI.ReconfigureSourceCode();
                venomIdeMDI.RecentFiles.Add(filePathName);
                venomIdeMDI.RecentProjects.Add(filePathName);
            }
            catch {
                ProjectOpenFailMessage();
            }
        }
        void ProjectOpenFailMessage() { MessageBox.Show("Could not open Project " + ProjectFilePathName, "Project"); }
        /// <summary>
        /// Cancelling the format warning returns before FillProject, so nothing from the dialog
        /// reaches the project. On OK the project is saved, the cache dropped, and any newly listed
        /// files opened.
        /// </summary>
        public void Manage() {
            ProjectManagerForm projectManager = new ProjectManagerForm(this);
            DialogResult result = projectManager.ShowDialog();
            if (result == DialogResult.OK) {
                // warn if saving in new format
                if (warnBeforeSavingInNewFormat) {
                    DialogResult r = MessageBox.Show("Save your Venom project in the latest format, overwriting the original format?",
                        "Save project", MessageBoxButtons.OKCancel);
                    if (r != DialogResult.OK) return;
                }
                projectManager.FillProject(); Save();
                InvalidateSourceCodeList();
                OpenProjectsFiles();
                venomIdeMDI.ReconfigureSourceCode();
            }
        }
        /// <summary>
        /// Full paths from FilePathNames are compared with the MDI's open paths, so only files not
        /// yet open get an editor. With five missing files, the first two get their own message,
        /// the third the summary, and the last two none.
        /// </summary>
        void OpenProjectsFiles() {
            List<string> files = FilePathNames();
            List<string> pathNames = venomIdeMDI.PathNames();
            int missing = 0;
            foreach (string fpn in files) {
                if (!pathNames.Contains(fpn)) {
                    // check file exists
                    if (File.Exists(fpn))
                    {
                        // include editor Window
                        venomIdeMDI.EditorWindow(fpn);
                        
                    }
                    else 
                    {
                        missing++;
                        if (missing < 3) MessageBox.Show("Can't find file listed in project: " + fpn, "Project");
                        else if (missing == 3) MessageBox.Show("More files not found - not listed.", "Project");
                    }
                }
            }
        }
        /// <summary>
        /// An empty or null path returns with all state unchanged. The list is cleared before
        /// reading, so the legacy fallback starts from an empty list.
        /// </summary>
        internal void LoadProjectFromPathName(string projectFilePathName) {
            if (projectFilePathName.IsNullOrEmpty()) return;
            // reset
            ProjectFiles.Clear();
            warnBeforeSavingInNewFormat = false;
            try {
                // The Abort and Ignore outcomes of this check arrive as the exceptions caught
                // below; Ignore returns before the timestamp and overrides are set.
                VenomIdeMDI.CheckFileExistsAbortRetryIgnore(projectFilePathName, "File does not exist: {0}", "Load project");
                // The extra types match those in Save, so files written there read back here.
                XmlSerializer serializer = new XmlSerializer(typeof(VenomProject), new Type[] {
                    typeof(TargetType)
                });
                using (TextReader tr = new StreamReader(projectFilePathName)) {
                    VenomProject vp = (VenomProject)serializer.Deserialize(tr);
                    CopyFieldsFrom(vp);
                    InvalidateSourceCodeList();
                    venomIdeMDI.ParseNewlyOpenedProject = true;
                    ProjectFilePathName = projectFilePathName;
                }
            } catch (VenomIdeMDI.AbortException) {
                venomIdeMDI.ExitWithoutSavingSettings();
                return;
            } catch (VenomIdeMDI.IgnoreException) {
                return;
            } catch (InvalidOperationException) {
                LoadVIDEv2FormatProjectFile(projectFilePathName);
            }
            FileInfo = new FileInfo(projectFilePathName);
            SetLocalDateStamp();
            venomIdeMDI.ProjectOverrides(this); // Perform any in-memory pre-open processing specific to this project version.
        }

        private void SetLocalDateStamp() {
            DateStamp = GetProjectFileDatestamp();
        }

        /// <summary>
        /// Returns the default DateTime (MinValue) when no file is tracked or the file no longer
        /// exists.
        /// </summary>
        private DateTime GetProjectFileDatestamp() {
            DateTime t = new DateTime();
            if (FileInfo != null) { 
                FileInfo.Refresh(); 
                if (FileInfo.Exists) t = FileInfo.LastWriteTime; 
            }
            return t;
        }

        /// <summary>
        /// A deleted or untracked file reports false; any different write time, earlier or later,
        /// reports true.
        /// </summary>
        internal bool IsExternallyModified() {
            if (FileInfo == null) return false;
            FileInfo.Refresh();
            if (!FileInfo.Exists) return false;
            return FileInfo.LastWriteTime != DateStamp;
        }

        /// <summary>
        /// Answering No keeps the current project but takes the new timestamp, so the same change
        /// is not reported again.
        /// </summary>
        internal void ReloadOrIgnore() {
            string msg = "The project file has been modified outside VenomIDE.\r\nDo you want to reload the project?\r\n";
            DialogResult response = MessageBox.Show(msg, "External modification", MessageBoxButtons.YesNo);
            if (response == DialogResult.Yes) {
                ReLoad();
            }
            else {
                SetLocalDateStamp();
            }
        }

        private void ReLoad() {
            // The path is saved first because CloseProjectOnly sets ProjectFilePathName to null.
            string fpn = ProjectFilePathName;
            CloseProjectOnly();
            Open(fpn);
        }

        /// <summary>
        /// Each line not starting with '[' is one relative file name. Other bracketed lines are
        /// skipped, but "[Files]" as the very first line, in any case, hands the rest of the reader
        /// to the v1 parser. On any exception ProjectFilePathName ends null, so IsOpen is false.
        /// </summary>
        internal void LoadVIDEv2FormatProjectFile(string projectFilePathName) {
            warnBeforeSavingInNewFormat = true;
            try {
                using (TextReader tr = new StreamReader(projectFilePathName)) {
                    int lineNum = 0;
                    while (true) {
                        string s = tr.ReadLine(); lineNum++;
                        if (s == null) break;
                        // An empty line, such as a trailing one, names no file.
                        if (s.Length == 0) continue;
                        if (s[0] != '[') {
                            ProjectFiles.Add(s);

                        } else {
                            if (lineNum == 1 && string.Compare(s,"[Files]",true) == 0) {
                                LoadVIDEv1FormatProjectFile(tr);
                                break;
                            }
                        } 
                    }
                }
                InvalidateSourceCodeList();
                venomIdeMDI.ParseNewlyOpenedProject = true;
                ProjectFilePathName = projectFilePathName; // last
            }
            catch {
                ProjectOpenFailMessage();
                ProjectFilePathName = null;
            }
        }
        // For ultra-old IDE v1 project files. When new format is saved, they are overwritten.
        void LoadVIDEv1FormatProjectFile(TextReader tr) {
            while (true) {
                string line = tr.ReadLine();
                if (line == null) return;
                string[] ss = line.Split(); // Split() splits on any whitespace
                // Only lines of exactly two tokens count: "1 File1=main.vs" gives "File1=main.vs",
                // and the text after '=' is "main.vs". Without '=', IndexOf gives -1, so the whole
                // token is kept.
                if (ss.Length == 2) {
                    line = ss[1];
                    line = line.Substring(line.IndexOf('=')+1);
                    ProjectFiles.Add(line);
                }
            }
        }
        /// <summary>
        /// ProjectFilePathName must be set; StreamWriter replaces any existing file. The timestamp
        /// is refreshed afterwards so this save is not later reported as an outside change.
        /// </summary>
        public void Save() {
            XmlSerializer serializer = new XmlSerializer(typeof(VenomProject), new Type[] {
                typeof(TargetType)
            });
            using (TextWriter writer = new StreamWriter(ProjectFilePathName)) {
                serializer.Serialize(writer, this);
            }
            warnBeforeSavingInNewFormat = false;
            FileInfo = new FileInfo(ProjectFilePathName);
            SetLocalDateStamp();
        }
        internal List<string> FilePathNames() {
            return FullPathNames(ProjectFiles);
        }
        internal List<string> FullPathNames(List<string> fileNameList) {
            List<string> l = new List<string>();
            foreach(string s in fileNameList) l.Add(FullPathName(s));
            return l;
        }
        /// <summary>
        /// With the project at "C:\p\x.vpj", "..\lib\a.vs" becomes "C:\p\..\lib\a.vs", which
        /// GetFullPath turns into "C:\lib\a.vs".
        /// </summary>
        internal string FullPathName(string fileName) {
            string p = ProjectPath(); p += "\\"; p += fileName;
            return Path.GetFullPath(p);
        }
        /// <summary>
        /// Path.GetDirectoryName returns null for a null path, so with no project open this is
        /// null.
        /// </summary>
        internal string ProjectPath() { return Path.GetDirectoryName(ProjectFilePathName); }        
        /// <summary>
        /// The project's editors are collected before closing; if the save pre-check returns false,
        /// the project and all its editors stay open.
        /// </summary>
        public void CloseProjectAndFiles() {
            List<EditorForm> projList = ProjectEditorForms();
            if (venomIdeMDI.SaveModifiedFiles_PreCheck(projList)) {
                CloseProjectOnly();
                foreach (EditorForm ef in projList) {
                    ef.Close();
                }
            }
        }
        /// <summary>
        /// Editors stay open; the MDI form renumbers their project positions, retitles itself and
        /// is told to parse again.
        /// </summary>
        public void CloseProjectOnly() {
            ProjectFilePathName = null;
            ProjectFiles.Clear();
            venomIdeMDI.UpdateEditFormProjectFileNumbers(); // to 0
            venomIdeMDI.setMdiFormTitle();
            InvalidateSourceCodeList();
            venomIdeMDI.ParsingNeeded = true;
        }
        internal void ProjectCloseQuestionBox() {
            DialogResult result = MessageBox.Show("You have closed all the files in the project - do you want to close the project?", "Project",
                MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes) CloseProjectOnly();
        }
        List<EditorForm> ProjectEditorForms() {
            List<EditorForm> list = new List<EditorForm>();
            foreach(EditorForm ef in venomIdeMDI.EditorForms) if (ef.IsInProject) list.Add(ef);
            return list;
        }
        // To promote re-use of previously parsed source code unless project has changed or file has changed.
        internal List<SourceCode> SourceCodeList {
            // _sourceCodeList is assigned before MatchSourceCodeListToOpenFiles runs, so that
            // method's own read of SourceCodeList returns the new list instead of recursing.
            get {
                if (_sourceCodeList == null) { // clear on load, close project
                    _sourceCodeList = buildDefaultSourceList();
                    MatchSourceCodeListToOpenFiles();
                }
                return _sourceCodeList;
            }
        }

        /// <summary>
        /// One entry per project file in ProjectFiles order, with Order counting from 1, so the
        /// third file gets Order 3.
        /// </summary>
        private List<SourceCode> buildDefaultSourceList() {
            List<SourceCode> list = new List<SourceCode>();
            // Based on default project ordering
            List<string> fpns = FilePathNames();
            for (int index = 0; index < fpns.Count; index++) {
                SourceCode sc = new SourceCode(fpns[index], index+1);
                list.Add(sc);
            }
            return list;
        }

        internal void InvalidateSourceCodeList() { _sourceCodeList = null; }

        /// <summary>
        /// Does nothing while the list is not built; every entry tied to this editor is closed for
        /// editing.
        /// </summary>
        internal void CloseSourceCode(EditorForm ef) {
            if (_sourceCodeList != null) {
                foreach (SourceCode sc in _sourceCodeList) {
                    if (sc.EditorForm == ef) {
                        sc.CloseForEditing();
					}
				}
            }
        }
        /// <summary>
        /// Replaces entries of the _sourceCodeList with the SourceCode of each open project editor,
        /// matched by project order, carrying over the download state of the replaced entry.
        /// </summary>
        internal void MatchSourceCodeListToOpenFiles() {
            // Reading the property builds the list when it is null; when called from the getter
            // the list already exists.
            List<SourceCode> scList = SourceCodeList;
            foreach (EditorForm ef in venomIdeMDI.EditorForms) { 
                if (ef.IsInProject && !ef.FormHasBeenClosed) {
                    // ef.ProjectOrder runs 1-n as does _sourceCodeList.Count, so match those
                    int idxInList = ef.ProjectOrder-1;
                    SourceCode sc = ef.sourceCode; // sc should match _sourceCodeList[idxInList]
                    SourceCode listed = _sourceCodeList[idxInList];
                    if (listed != sc) { // correct it
                        _sourceCodeList[idxInList] = sc;
                        sc.Order = ef.ProjectOrder;
                        // The new entry takes over the replaced entry's download flag, so a
                        // pending download is not lost.
                        sc.NeedsDownloading = listed.NeedsDownloading;
                    }
                }
            }
        }
        /// <summary>
        /// Writes the list to the debug output and flags any open entry whose Order differs from
        /// its editor's ProjectOrder.
        /// </summary>
        void ListSCList_Debug(string title, List<SourceCode> localList) {
            System.Diagnostics.Debug.WriteLine("### SC list: " + title);
            foreach (SourceCode sc in localList) {
                System.Diagnostics.Debug.WriteLine("  " + sc.FilePathName + ": " + sc.Order + ", " + (sc.EditorForm != null ? "Open":"Closed"));
                if (sc.EditorForm != null) {
                    if (sc.Order != sc.EditorForm.ProjectOrder) System.Diagnostics.Debug.WriteLine("Inconsistent order! in " + sc.FilePathName);
                }
            }
            System.Diagnostics.Debug.WriteLine("### END SC list for " + title);
        }

        internal void Add(string fpn) { AddFileToSpecificList(fpn, ProjectFiles); }
        internal void AddFileToSpecificList(string fpn, List<string> list) {
            // Stored relative to the project directory, the inverse of FullPathName.
            list.Add(fpn.RelativeTo(ProjectPath()));
        }

    }
}
