// Stand-in for the ScintillaNET editor control, which no registry here serves and whose native core
// is Windows-only. It is a RichTextBox that keeps Scintilla's own model of the text - positions
// that count "\r\n" as two, lines, a style and indicators at each position, undo in grouped
// actions with a save point - and shows styles, indicators and brace highlights as formatting of
// the text. Only the members the IDE calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ScintillaNET
{
    public partial class Scintilla : RichTextBox
    {
        public const int InvalidPosition = -1;

        /// <summary>
        /// What a run of text is shown with; the default (no font) is a look not yet known. The
        /// back colour is painted (PaintBackColors), the rest is formatting of the text.
        /// </summary>
        private struct Look
        {
            internal int Fore, Back;
            internal Font Font;

            internal bool SameFormattingAs(Look other)
            {
                return Fore == other.Fore && Font == other.Font;
            }
        }

        /// <summary>
        /// Mono's text box scrolls the selection into view whenever it is set and keeps its scroll
        /// bars to itself; formatting goes through the selection, so the bars are read and put back.
        /// </summary>
        private static readonly FieldInfo[] scrollBarFields =
        {
            typeof(TextBoxBase).GetField("vscroll", BindingFlags.Instance | BindingFlags.NonPublic),
            typeof(TextBoxBase).GetField("hscroll", BindingFlags.Instance | BindingFlags.NonPublic)
        };

        // The text as last reported by the control, and per position its style, indicators and look.
        private string text = "";
        private readonly List<byte> styles = new List<byte>();
        private readonly List<uint> indicators = new List<uint>();
        private readonly List<Look> shown = new List<Look>();
        private Look plain;
        private List<int> lineStarts;

        private readonly UndoHistory history = new UndoHistory();
        private bool undoing;
        private bool modified;
        private int editAt = InvalidPosition;
        private int stylingPosition;
        private int endStyled;
        private int braceA = InvalidPosition, braceB = InvalidPosition, braceStyle;
        private int zoom;
        private Color whitespaceFore, whitespaceBack;
        private bool showing;
        private bool showPending;
        private Rectangle paintClip;
        private readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();

        public Lexer Lexer { get; set; }
        public List<Style> Styles { get; } = Enumerable.Range(0, 256).Select(n => new Style()).ToList();
        public List<Indicator> Indicators { get; } = Enumerable.Range(0, 32).Select(n => new Indicator()).ToList();
        public new LineCollection Lines { get; }
        public int IndicatorCurrent { get; set; }
        public bool UseTabs { get; set; } = true;
        public int TabWidth { get; set; } = 8;

        public event EventHandler<ModificationEventArgs> Insert;
        public event EventHandler<ModificationEventArgs> Delete;
        public event EventHandler<UpdateUIEventArgs> UpdateUI;
        public event EventHandler<StyleNeededEventArgs> StyleNeeded;
        public event EventHandler<EventArgs> SavePointLeft;
        public event EventHandler<EventArgs> SavePointReached;

        public Scintilla()
        {
            Lines = new LineCollection(this);
            AcceptsTab = true;
            WordWrap = false;
            HideSelection = false;
            DetectUrls = false;
            ScrollBars = RichTextBoxScrollBars.Both;
        }

        #region Text, lines and positions

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // Text given anew is shown in the control's plain look.
                for (int i = 0; i < shown.Count; i++) shown[i] = plain;
            }
        }

        /// <summary>
        /// Where each line starts, found again after each change of the text.
        /// </summary>
        internal List<int> LineStarts
        {
            get
            {
                if (lineStarts != null) return lineStarts;
                lineStarts = new List<int> { 0 };
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n')))
                        lineStarts.Add(i + 1);
                }
                return lineStarts;
            }
        }

        public int LineFromPosition(int position)
        {
            int line = LineStarts.BinarySearch(Clamp(position));
            return line >= 0 ? line : ~line - 1;
        }

        public string GetTextRange(int position, int length)
        {
            position = Clamp(position);
            return text.Substring(position, Math.Max(0, Math.Min(length, text.Length - position)));
        }

        public int GetCharAt(int position)
        {
            return position >= 0 && position < text.Length ? text[position] : 0;
        }

        /// <summary>
        /// The caret, at the end of the selection.
        /// </summary>
        public int CurrentPosition { get { return SelectionEnd; } }

        public int CurrentLine { get { return LineFromPosition(CurrentPosition); } }

        public int SelectionEnd
        {
            get { return SelectionStart + SelectedText.Length; }
            set
            {
                int start = Math.Min(SelectionStart, value);
                SelectRange(start, value - start);
            }
        }

        /// <summary>
        /// Mono's SelectionLength counts each line end it crosses as one too many, and its Select
        /// goes wrong from some earlier selections; the selected text, and setting the start after
        /// an empty length, are right.
        /// </summary>
        private void SelectRange(int start, int length)
        {
            SelectionLength = 0;
            SelectionStart = start;
            SelectionLength = length;
        }

        public void GotoPosition(int position)
        {
            SelectRange(Clamp(position), 0);
            ScrollToCaret();
        }

        public int FirstVisibleLine
        {
            get { return LineFromPosition(GetCharIndexFromPosition(new Point(1, 1))); }
        }

        public int LinesOnScreen { get { return ClientSize.Height / Font.Height; } }

        /// <summary>
        /// Where the character at the position is drawn, in the control's client coordinates.
        /// </summary>
        public int PointXFromPosition(int position)
        {
            return GetPositionFromCharIndex(Clamp(position)).X;
        }

        public int PointYFromPosition(int position)
        {
            return GetPositionFromCharIndex(Clamp(position)).Y;
        }

        /// <summary>
        /// With onlyWordCharacters, only letters, digits and '_' are passed over; otherwise any run
        /// of characters of the same kind (word, white space, other).
        /// </summary>
        public int WordStartPosition(int position, bool onlyWordCharacters)
        {
            position = Clamp(position);
            int kind = position > 0 ? KindOf(text[position - 1]) : -1;
            if (onlyWordCharacters && kind != 2) return position;
            while (position > 0 && KindOf(text[position - 1]) == kind) position--;
            return position;
        }

        public int WordEndPosition(int position, bool onlyWordCharacters)
        {
            position = Clamp(position);
            int kind = position < text.Length ? KindOf(text[position]) : -1;
            if (onlyWordCharacters && kind != 2) return position;
            while (position < text.Length && KindOf(text[position]) == kind) position++;
            return position;
        }

        private static int KindOf(char c)
        {
            if (char.IsLetterOrDigit(c) || c == '_') return 2;
            return char.IsWhiteSpace(c) ? 0 : 1;
        }

        private int Clamp(int position)
        {
            return Math.Max(0, Math.Min(position, text.Length));
        }

        #endregion

        #region Editing

        public void InsertText(int position, string newText)
        {
            ReplaceKeepingSelection(Clamp(position), 0, newText);
        }

        public void DeleteRange(int position, int length)
        {
            position = Clamp(position);
            ReplaceKeepingSelection(position, Math.Min(length, text.Length - position), "");
        }

        /// <summary>
        /// As Scintilla does, a selection after the change moves with the text around it.
        /// </summary>
        private void ReplaceKeepingSelection(int position, int length, string newText)
        {
            Func<int, int> moved = p => p <= position ? p : p >= position + length ? p - length + newText.Length : position;
            int start = moved(SelectionStart), end = moved(SelectionEnd);
            ReplaceRange(position, length, newText);
            SelectRange(start, end - start);
        }

        public void ReplaceSelection(string newText)
        {
            ReplaceRange(SelectionStart, SelectedText.Length, newText);
        }

        /// <summary>
        /// Every change goes through the control, which reports it (OnTextChanged); the caret ends
        /// after the new text. A read-only text is not changed.
        /// </summary>
        private void ReplaceRange(int position, int length, string newText)
        {
            if (ReadOnly) return;
            editAt = position;
            SelectRange(position, length);
            SelectedText = newText;
            editAt = InvalidPosition;
        }

        /// <summary>
        /// The control reports that its text changed, by the user or by this class, but not where:
        /// the change is what lies between the common start and end of the old and new text. The
        /// start goes no further than where the change is known to be (the edit position, or the
        /// caret after it), which matters only in a run of equal characters.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            string newText = base.Text;
            int limit = Math.Min(text.Length, newText.Length);
            int bound = editAt != InvalidPosition ? editAt : SelectionStart;
            int position = 0;
            while (position < limit && position < bound && text[position] == newText[position]) position++;
            int tail = 0;
            while (tail < limit - position && text[text.Length - 1 - tail] == newText[newText.Length - 1 - tail]) tail++;
            string removed = text.Substring(position, text.Length - position - tail);
            string inserted = newText.Substring(position, newText.Length - position - tail);
            text = newText;
            if (removed.Length > 0 || inserted.Length > 0) Changed(position, removed, inserted);
            base.OnTextChanged(e);
        }

        private void Changed(int position, string removed, string inserted)
        {
            lineStarts = null;
            styles.RemoveRange(position, removed.Length);
            indicators.RemoveRange(position, removed.Length);
            shown.RemoveRange(position, removed.Length);
            styles.InsertRange(position, new byte[inserted.Length]);
            indicators.InsertRange(position, new uint[inserted.Length]);
            shown.InsertRange(position, new Look[inserted.Length]);
            endStyled = Math.Min(endStyled, position);
            braceA = braceB = InvalidPosition;
            if (!undoing) history.Record(position, removed, inserted);
            if (removed.Length > 0) Delete?.Invoke(this, new ModificationEventArgs(position, removed));
            if (inserted.Length > 0) Insert?.Invoke(this, new ModificationEventArgs(position, inserted));
            CheckSavePoint();
            CheckStyleNeeded();
            UpdateUI?.Invoke(this, new UpdateUIEventArgs(UpdateChange.Content | UpdateChange.Selection));
            ShowStylesLater();
        }

        /// <summary>
        /// Enter starts a line with "\r\n" (the control's own Enter gives "\n"); Tab gives spaces to
        /// the next tab stop when tabs are off. The edit keys the main menu has not taken work on
        /// this class's own undo and clipboard, not the control's.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            switch (e.KeyData)
            {
                case Keys.Enter:
                case Keys.Shift | Keys.Enter:
                    ReplaceSelection("\r\n");
                    break;
                case Keys.Tab:
                    if (UseTabs) return;
                    int column = SelectionStart - Lines[LineFromPosition(SelectionStart)].Position;
                    ReplaceSelection(new string(' ', TabWidth - column % TabWidth));
                    break;
                case Keys.Control | Keys.Z: Undo(); break;
                case Keys.Control | Keys.Y: Redo(); break;
                case Keys.Control | Keys.X:
                case Keys.Shift | Keys.Delete:
                    Cut();
                    break;
                case Keys.Control | Keys.C:
                case Keys.Control | Keys.Insert:
                    Copy();
                    break;
                case Keys.Control | Keys.V:
                case Keys.Shift | Keys.Insert:
                    Paste();
                    break;
                default: return;
            }
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        public new void Copy()
        {
            if (SelectedText.Length > 0) Clipboard.SetText(SelectedText);
        }

        public new void Cut()
        {
            Copy();
            ReplaceSelection("");
        }

        /// <summary>
        /// Pasted line ends become "\r\n", as Scintilla converts them to the text's own.
        /// </summary>
        public new void Paste()
        {
            if (Clipboard.ContainsText()) ReplaceSelection(Regex.Replace(Clipboard.GetText(), "\r\n|\r|\n", "\r\n"));
        }

        #endregion

        #region Undo

        public new bool CanUndo { get { return !ReadOnly && history.CanUndo; } }
        public new bool CanRedo { get { return !ReadOnly && history.CanRedo; } }

        /// <summary>
        /// True when the text differs from its state at the save point.
        /// </summary>
        public new bool Modified { get { return history.Modified; } }

        public void BeginUndoAction()
        {
            history.BeginGroup();
        }

        public void EndUndoAction()
        {
            history.EndGroup();
            CheckSavePoint();
        }

        public new void Undo()
        {
            if (!CanUndo) return;
            undoing = true;
            List<UndoHistory.Edit> action = history.TakeUndo();
            for (int i = action.Count - 1; i >= 0; i--)
                ReplaceRange(action[i].Position, action[i].Inserted.Length, action[i].Removed);
            undoing = false;
            CheckSavePoint();
        }

        public new void Redo()
        {
            if (!CanRedo) return;
            undoing = true;
            foreach (UndoHistory.Edit edit in history.TakeRedo())
                ReplaceRange(edit.Position, edit.Removed.Length, edit.Inserted);
            undoing = false;
            CheckSavePoint();
        }

        public void EmptyUndoBuffer()
        {
            history.Clear();
            CheckSavePoint();
        }

        public void SetSavePoint()
        {
            history.SetSavePoint();
            CheckSavePoint();
        }

        private void CheckSavePoint()
        {
            if (history.Modified == modified) return;
            modified = history.Modified;
            (modified ? SavePointLeft : SavePointReached)?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Styles, indicators and braces

        public void StyleResetDefault()
        {
            Styles[Style.Default].Reset();
        }

        /// <summary>
        /// Every style takes the default style's look, which also becomes the control's plain look.
        /// </summary>
        public void StyleClearAll()
        {
            for (int n = 0; n < Styles.Count; n++)
                if (n != Style.Default) Styles[n].CopyFrom(Styles[Style.Default]);
            ShowPlainLook();
        }

        /// <summary>
        /// Whitespace is never shown as visible marks here, so these colours are only kept.
        /// </summary>
        public void SetWhitespaceForeColor(bool use, Color color)
        {
            whitespaceFore = use ? color : Color.Empty;
        }

        public void SetWhitespaceBackColor(bool use, Color color)
        {
            whitespaceBack = use ? color : Color.Empty;
        }

        /// <summary>
        /// Styling goes on from here; the text before it counts as styled.
        /// </summary>
        public void StartStyling(int position)
        {
            stylingPosition = endStyled = Clamp(position);
        }

        public void SetStyling(int length, int style)
        {
            int end = Clamp(stylingPosition + length);
            for (int i = stylingPosition; i < end; i++) styles[i] = (byte)style;
            stylingPosition = endStyled = end;
            ShowStylesLater();
        }

        public int GetStyleAt(int position)
        {
            return position >= 0 && position < text.Length ? styles[position] : 0;
        }

        public int GetEndStyled()
        {
            return endStyled;
        }

        public void IndicatorFillRange(int position, int length)
        {
            SetIndicator(position, length, true);
        }

        public void IndicatorClearRange(int position, int length)
        {
            SetIndicator(position, length, false);
        }

        private void SetIndicator(int position, int length, bool on)
        {
            uint bit = 1u << IndicatorCurrent;
            int end = Clamp(position + length);
            for (int i = Clamp(position); i < end; i++) indicators[i] = on ? indicators[i] | bit : indicators[i] & ~bit;
            ShowStylesLater();
        }

        /// <summary>
        /// The indicators at the position, as bits numbered by indicator.
        /// </summary>
        public uint IndicatorAllOnFor(int position)
        {
            return position >= 0 && position < text.Length ? indicators[position] : 0;
        }

        /// <summary>
        /// The brace that closes or opens the one at the position, skipping braces of other styles;
        /// InvalidPosition when there is none.
        /// </summary>
        public int BraceMatch(int position)
        {
            const string braces = "()[]{}<>";
            int kind = braces.IndexOf((char)GetCharAt(position));
            if (kind < 0) return InvalidPosition;
            char partner = braces[kind ^ 1];
            int step = kind % 2 == 0 ? 1 : -1, depth = 0;
            for (int at = position; at >= 0 && at < text.Length; at += step)
            {
                if (styles[at] != styles[position]) continue;
                if (text[at] == text[position]) depth++;
                else if (text[at] == partner && --depth == 0) return at;
            }
            return InvalidPosition;
        }

        /// <summary>
        /// Shows the braces at the two positions in the BraceLight style; InvalidPosition for none.
        /// </summary>
        public void BraceHighlight(int position1, int position2)
        {
            ShowBraces(position1, position2, Style.BraceLight);
        }

        public void BraceBadLight(int position)
        {
            ShowBraces(position, InvalidPosition, Style.BraceBad);
        }

        private void ShowBraces(int position1, int position2, int style)
        {
            braceA = position1;
            braceB = position2;
            braceStyle = style;
            ShowStylesLater();
        }

        /// <summary>
        /// Points added to the size of every font.
        /// </summary>
        public int Zoom
        {
            get { return zoom; }
            set
            {
                zoom = Math.Max(-10, Math.Min(value, 20));
                ShowPlainLook();
                CheckStyleNeeded();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if ((ModifierKeys & Keys.Control) != 0) Zoom += Math.Sign(e.Delta);
            else base.OnMouseWheel(e);
        }

        #endregion

        #region Showing the styles

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!showing) UpdateUI?.Invoke(this, new UpdateUIEventArgs(UpdateChange.Selection));
        }

        protected override void OnVScroll(EventArgs e)
        {
            base.OnVScroll(e);
            if (showing) return;
            UpdateUI?.Invoke(this, new UpdateUIEventArgs(UpdateChange.VScroll));
            CheckStyleNeeded();
            ShowStylesLater();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            CheckStyleNeeded();
            ShowStylesLater();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ShowStylesLater();
        }

        /// <summary>
        /// With the container lexer, the owner is asked to style the lines in view that are not
        /// styled yet.
        /// </summary>
        private void CheckStyleNeeded()
        {
            int end = Lines[FirstVisibleLine + LinesOnScreen].EndPosition;
            if (Lexer == Lexer.Container && end > endStyled) StyleNeeded?.Invoke(this, new StyleNeededEventArgs(end));
        }

        private void ShowStylesLater()
        {
            if (showPending || !IsHandleCreated) return;
            showPending = true;
            BeginInvoke((Action)ShowStyles);
        }

        /// <summary>
        /// The default style's look becomes the control's own. The control keeps the formatting
        /// of text already formatted (all of it when the font stays the same), so every run counts
        /// as not yet shown and is formatted again as it comes into view.
        /// </summary>
        private void ShowPlainLook()
        {
            int selectionStart = SelectionStart, selectionLength = SelectedText.Length;
            plain = LookFor(Style.Default, new Dictionary<long, Look>());
            base.Font = plain.Font;
            base.ForeColor = Color.FromArgb(plain.Fore);
            base.BackColor = Color.FromArgb(plain.Back);
            // Mono moves the caret to the start of its line on a change of font.
            SelectRange(selectionStart, selectionLength);
            for (int i = 0; i < shown.Count; i++) shown[i] = default(Look);
            ShowStylesLater();
        }

        /// <summary>
        /// Formats the runs in view whose look is not the one shown; runs out of view wait until
        /// they are scrolled in. Formatting goes through the selection, which is put back after.
        /// </summary>
        private void ShowStyles()
        {
            showPending = false;
            int first = Lines[FirstVisibleLine].Position;
            int end = Lines[FirstVisibleLine + LinesOnScreen + 1].EndPosition;
            var looks = new Dictionary<long, Look>();
            int selectionStart = SelectionStart, selectionLength = SelectedText.Length;
            int[] scroll = scrollBarFields.Select(field => (field?.GetValue(this) as ScrollBar)?.Value ?? 0).ToArray();
            bool formatted = false;
            showing = true;
            for (int start = first, stop; start < end; start = stop)
            {
                // Line ends show nothing, and Mono formats the start of the next line as well
                // when a run ends at one, so runs stop before them.
                stop = start + 1;
                if (IsLineEnd(start)) continue;
                long key = LookKeyAt(start);
                bool differs = false;
                for (stop = start; stop < end && !IsLineEnd(stop) && LookKeyAt(stop) == key; stop++)
                    differs |= !shown[stop].SameFormattingAs(LookFor(key, looks));
                if (!differs) continue;
                Look look = LookFor(key, looks);
                SelectRange(start, stop - start);
                SelectionColor = Color.FromArgb(look.Fore);
                SelectionFont = look.Font;
                for (int i = start; i < stop; i++) shown[i] = look;
                formatted = true;
            }
            if (formatted)
            {
                SelectRange(selectionStart, selectionLength);
                for (int n = 0; n < scrollBarFields.Length; n++)
                {
                    var bar = scrollBarFields[n]?.GetValue(this) as ScrollBar;
                    if (bar != null) bar.Value = Math.Min(scroll[n], bar.Maximum);
                }
            }
            showing = false;
            Invalidate();
        }

        /// <summary>
        /// Mono's RichTextBox keeps a back colour of the text but does not draw it, so once the
        /// control has drawn its text, runs with a back colour of their own are painted again
        /// (outside the selection, which the control shows itself): the back colour, then each
        /// character where the control put it. Only within what the control has just drawn (the
        /// clip of its background).
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            paintClip = e.ClipRectangle;
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_PAINT = 0x000F;
            base.WndProc(ref m);
            if (m.Msg != WM_PAINT || paintClip.IsEmpty) return;
            using (Graphics graphics = CreateGraphics())
            {
                graphics.SetClip(paintClip);
                PaintBackColors(graphics);
            }
            paintClip = Rectangle.Empty;
        }

        private void PaintBackColors(Graphics graphics)
        {
            int first = Lines[FirstVisibleLine].Position;
            // A paint can come in the middle of an edit (a scroll bar shown or hidden), when the
            // control's text is new and this class's not yet: only the text known here is painted.
            int end = Math.Min(Lines[FirstVisibleLine + LinesOnScreen + 1].EndPosition, text.Length);
            var looks = new Dictionary<long, Look>();
            for (int start = first, stop; start < end; start = stop)
            {
                stop = start + 1;
                if (IsLineEnd(start) || (start >= SelectionStart && start < SelectionEnd)) continue;
                int back = LookFor(LookKeyAt(start), looks).Back;
                while (stop < end && !IsLineEnd(stop) && stop != SelectionStart && LookFor(LookKeyAt(stop), looks).Back == back) stop++;
                if (back == BackColor.ToArgb()) continue;
                Point from = GetPositionFromCharIndex(start), to = GetPositionFromCharIndex(stop);
                using (var brush = new SolidBrush(Color.FromArgb(back)))
                    graphics.FillRectangle(brush, from.X, from.Y, to.X - from.X, Font.Height);
                for (int i = start; i < stop; i++)
                {
                    Look look = LookFor(LookKeyAt(i), looks);
                    TextRenderer.DrawText(graphics, text[i].ToString(), look.Font, GetPositionFromCharIndex(i), Color.FromArgb(look.Fore),
                                          TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix);
                }
            }
        }

        private bool IsLineEnd(int position)
        {
            return text[position] == '\r' || text[position] == '\n';
        }

        /// <summary>
        /// The style shown at the position (a lit brace's style over its own) and its indicators.
        /// </summary>
        private long LookKeyAt(int position)
        {
            int style = position == braceA || position == braceB ? braceStyle : styles[position];
            return (long)indicators[position] << 8 | (uint)style;
        }

        private Look LookFor(long key, Dictionary<long, Look> looks)
        {
            Look look;
            if (looks.TryGetValue(key, out look)) return look;
            Style style = Styles[(int)(key & 0xFF)];
            FontStyle fontStyle = (style.Bold ? FontStyle.Bold : 0) | (style.Italic ? FontStyle.Italic : 0);
            Color back = style.BackColor;
            for (int n = 0; n < Indicators.Count; n++)
            {
                if ((key >> 8 & 1L << n) == 0) continue;
                if (Indicators[n].Style == IndicatorStyle.StraightBox) back = Indicators[n].ForeColor;
                else fontStyle |= FontStyle.Underline;
            }
            look = new Look { Fore = style.ForeColor.ToArgb(), Back = back.ToArgb(), Font = FontFor(style, fontStyle) };
            looks[key] = look;
            return look;
        }

        private Font FontFor(Style style, FontStyle fontStyle)
        {
            string key = style.Font + "|" + (style.Size + zoom) + "|" + fontStyle;
            Font font;
            if (!fonts.TryGetValue(key, out font))
                fonts[key] = font = new Font(style.Font, Math.Max(1, style.Size + zoom), fontStyle);
            return font;
        }

        #endregion
    }
}
