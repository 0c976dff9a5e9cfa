// Stand-in for the ScintillaNET editor control (skeleton until the editor window lands).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
    public enum Lexer { Container }

    public struct PrintRectangle
    {
        public int Left, Top, Right, Bottom;
    }

    public class Style
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
    }

    public class Line
    {
        public int Index { get; }
        public int Position { get { throw new NotImplementedException(); } }
        public int EndPosition { get { throw new NotImplementedException(); } }
        public string Text { get { throw new NotImplementedException(); } }
    }

    public class Scintilla : Control
    {
        public Lexer Lexer { get; set; }
        public List<Style> Styles { get; } = new List<Style>();
        public List<Line> Lines { get; } = new List<Line>();
        public int TextLength { get { throw new NotImplementedException(); } }
        public int CurrentPosition { get { throw new NotImplementedException(); } }
        public int CurrentLine { get { throw new NotImplementedException(); } }
        public int FirstVisibleLine { get { throw new NotImplementedException(); } }
        public int LinesOnScreen { get { throw new NotImplementedException(); } }
        public int SelectionStart { get; set; }
        public int SelectionEnd { get; set; }
        public string SelectedText { get { throw new NotImplementedException(); } }
        public int IndicatorCurrent { get; set; }
        public int Zoom { get; set; }
        public bool UseTabs { get; set; }
        public int TabWidth { get; set; }
        public bool CanUndo { get { throw new NotImplementedException(); } }
        public bool CanRedo { get { throw new NotImplementedException(); } }
        public void StyleResetDefault() { throw new NotImplementedException(); }
        public void StyleClearAll() { throw new NotImplementedException(); }
        public void SetWhitespaceForeColor(bool use, Color color) { throw new NotImplementedException(); }
        public void SetWhitespaceBackColor(bool use, Color color) { throw new NotImplementedException(); }
        public void StartStyling(int position) { throw new NotImplementedException(); }
        public void SetStyling(int length, int style) { throw new NotImplementedException(); }
        public int GetStyleAt(int position) { throw new NotImplementedException(); }
        public int LineFromPosition(int position) { throw new NotImplementedException(); }
        public void GotoPosition(int position) { throw new NotImplementedException(); }
        public string GetTextRange(int position, int length) { throw new NotImplementedException(); }
        public void DeleteRange(int position, int length) { throw new NotImplementedException(); }
        public void InsertText(int position, string text) { throw new NotImplementedException(); }
        public void BeginUndoAction() { throw new NotImplementedException(); }
        public void EndUndoAction() { throw new NotImplementedException(); }
        public void Undo() { throw new NotImplementedException(); }
        public void Redo() { throw new NotImplementedException(); }
        public void Cut() { throw new NotImplementedException(); }
        public void Copy() { throw new NotImplementedException(); }
        public void Paste() { throw new NotImplementedException(); }
        public void IndicatorFillRange(int position, int length) { throw new NotImplementedException(); }
        public void IndicatorClearRange(int position, int length) { throw new NotImplementedException(); }
        public int WordStartPosition(int position, bool onlyWordCharacters) { throw new NotImplementedException(); }
        public int WordEndPosition(int position, bool onlyWordCharacters) { throw new NotImplementedException(); }
    }
}
