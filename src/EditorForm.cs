using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ScintillaNET;

namespace VenomIDE2
{
    public partial class EditorForm : TabbedMDIChild
    {
        internal Scintilla Editor;
        internal SourceCode sourceCode;
        internal VenomIdeMDI venomIdeMDI;
        internal VenomStyleLexer vnmStyleLexer;
        internal string FilePathName;
        internal int ProjectOrder;
        internal bool FormHasBeenClosed;
        internal bool FileModificationDetectionEnabled = true;
        internal bool DontPersistFile;
        internal int topMostParserLineStyled;
        internal List<HashIfRegion> HashIfRegions = new List<HashIfRegion>();
        internal EditorPrinting Printing;

        internal EditorForm(string filePathName, Encoding encoding) { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal string FileName { get { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); } }
        internal bool IsInProject { get { return ProjectOrder > 0; } }
        internal bool ModifiedSinceSave { get { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); } }
        internal bool ReadOnly { get { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); } set { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); } }
        internal int CurrentLine { get { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); } }
        internal void SetSavePoint() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void saveEditText() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void SaveAs() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void SaveOnDownLoadCheck() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void ReLoad() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void ReloadOrIgnore() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void GotoLine(int line) { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void GoToLineAndHighlight(ErrorInformation errorInformation) { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void NavigateTo(int position) { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal int LineNumberFromPosition(int position) { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void GetScope(out SymbolReference currentClass, out SymbolReference currentProcedure) { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void InitStyleLexer() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void SetGlobaFont() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void ReStyleVisibleText() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void ClearSyntaxErrorIndicators() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void IndicateDependencies() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal bool IsParsableFileType() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void CommentBlock() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void UnCommentBlock() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
        internal void SetTabText() { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
    }
}
