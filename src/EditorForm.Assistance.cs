using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ScintillaNET;

namespace VenomIDE2
{
    /// <summary>
    /// The editor's help with the code, from the symbols and tokens of the last parse:
    /// autocompletion, auto-case, structural indentation, style tidy, go to definition and find
    /// references.
    /// </summary>
    public partial class EditorForm
    {
        #region Typing

        /// <summary>
        /// F12 and Shift+F12 go to the definition and find the references of the symbol at the
        /// caret, Ctrl+Space offers completions. Enter ends a word, which takes its case, and the new
        /// line is indented once the parser has read it.
        /// </summary>
        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F12) GoToDefinition();
            else if (e.KeyData == (Keys.Shift | Keys.F12)) FindReferences();
            else if (e.KeyData == (Keys.Control | Keys.Space)) AutocompleteAfterParsing();
            else
            {
                if (e.KeyCode == Keys.Enter)
                {
                    EndWord();
                    venomIdeMDI.AutoIndentAfterParsing = this;
                }
                return;
            }
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Comes before the character goes in: a character of a word asks for completions once the
        /// parser has read it; any other ends the word before the caret.
        /// </summary>
        private void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar.IsVenomId()) AutocompleteAfterParsing();
            else if (!char.IsControl(e.KeyChar)) EndWord();
        }

        /// <summary>
        /// The word before the caret is ended: no completions are offered for it any more, and it
        /// takes its case.
        /// </summary>
        private void EndWord()
        {
            venomIdeMDI.AutoCompleteEditFormAfterParsing = null;
            AutoCaseWordBefore(Editor.CurrentPosition);
        }

        /// <summary>
        /// The word that ends at the position takes the case of its keyword, class, message or
        /// definition; not in comments, strings, numbers or switched-off code.
        /// </summary>
        private void AutoCaseWordBefore(int position)
        {
            int start = Editor.WordStartPosition(position, true);
            if (start < position && !vnmStyleLexer.NonAutoCompleteStyleAt(start))
                venomIdeMDI.venomParser.Lex.AutoCase(Editor.GetRange(start, position), this);
        }

        #endregion

        #region Autocompletion

        /// <summary>
        /// The completions are offered when a parse of the text as it now is has finished.
        /// </summary>
        private void AutocompleteAfterParsing()
        {
            venomIdeMDI.AutoCompleteEditFormAfterParsing = this;
            venomIdeMDI.ParsingNeeded = true;
        }

        /// <summary>
        /// Offers the names that start with the word before the caret or, when none do, those with a
        /// part that does (at a capital or after '_'), in a menu under the word, the first lit.
        /// Nothing is offered in comments, strings, numbers or switched-off code.
        /// </summary>
        internal void Autocomplete()
        {
            int position = Editor.CurrentPosition;
            int wordStart = Editor.WordStartPosition(position, true);
            var context = new AutoCompletionContext(this, Editor.GetTextRange(wordStart, position - wordStart), sourceCode.SymbolAt(wordStart), wordStart);
            List<SymbolReference> matches = new List<SymbolReference>();
            if (!vnmStyleLexer.NonAutoCompleteStyleAt(wordStart))
            {
                matches = venomIdeMDI.venomParser.Lex.MatchingSymbols(context);
                context.MatchWithinWords = true;
                if (matches.Count == 0) matches = venomIdeMDI.venomParser.Lex.MatchingSymbols(context);
            }
            autocompletionMenuStrip.Items.Clear();
            foreach (SymbolReference match in matches)
                autocompletionMenuStrip.Items.Add(new ToolStripMenuItem(match.Identifier, null, autocompletionItem_Click) { ToolTipText = match.UsedAs.ToText() });
            if (matches.Count == 0) CloseAutocompletion();
            else
            {
                ShowUnder(autocompletionMenuStrip, wordStart);
                autocompletionMenuStrip.Items[0].Select();
            }
        }

        /// <summary>
        /// The name picked takes the place of the word before the caret, which needs no more
        /// completions.
        /// </summary>
        private void autocompletionItem_Click(object sender, EventArgs e)
        {
            venomIdeMDI.AutoCompleteEditFormAfterParsing = null;
            int position = Editor.CurrentPosition;
            Range word = Editor.GetRange(Editor.WordStartPosition(position, true), position);
            word.Text = ((ToolStripItem)sender).Text;
            word.GotoEnd(false);
        }

        /// <summary>
        /// The menu has the keyboard while it is open (its key events do not come through, the
        /// preview does): the arrows and Escape work it, Enter and Tab pick the name lit. Backspace and
        /// the characters typed go on to the editor, where a word goes on being completed and any
        /// other character ends it and closes the menu. That is done once the menu has finished
        /// with the key, which Mono's message loop goes on handing to the menu after the preview.
        /// </summary>
        private void autocompletionMenuStrip_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            char typed = e.Control || e.Alt ? '\0' : e.KeyCode.ToAscii(e.Shift, Control.IsKeyLocked(Keys.Capital));
            ToolStripMenuItem lit = autocompletionMenuStrip.SelectedItem();
            Keys key = e.KeyCode;
            e.IsInputKey = key == Keys.Back || typed != '\0' || ((key == Keys.Enter || key == Keys.Tab) && lit != null);
            if (!e.IsInputKey) return;
            BeginInvoke((Action)(() =>
            {
                if (key == Keys.Back) Editor.DeleteChar();
                else if (typed == '\0') lit.PerformClick();
                else
                {
                    if (!typed.IsVenomId()) EndWord();
                    Editor.ReplaceSelection(typed.ToString());
                }
                if (typed.IsVenomId() || key == Keys.Back) Autocomplete();
                else CloseAutocompletion();
            }));
        }

        /// <summary>
        /// Closed as Escape closes it, which gives the keyboard back to the editor: Mono keeps it with
        /// a menu closed any other way.
        /// </summary>
        private void CloseAutocompletion()
        {
            const int WM_KEYDOWN = 0x0100;
            Message escape = Message.Create(autocompletionMenuStrip.Handle, WM_KEYDOWN, (IntPtr)Keys.Escape, IntPtr.Zero);
            autocompletionMenuStrip.PreProcessMessage(ref escape);
        }

        /// <summary>
        /// Menus for the text open under the word or line at the position.
        /// </summary>
        private void ShowUnder(ContextMenuStrip menu, int position)
        {
            menu.Show(Editor, Editor.PointXFromPosition(position), Editor.PointYFromPosition(position) + Editor.LineObjectFromPosition(position).Height);
        }

        #endregion

        #region Indentation and style tidy

        /// <summary>
        /// The line the caret is on is indented to the level the parser found for the code at the
        /// caret, and the caret goes after the indent; not in switched-off code or embedded text.
        /// </summary>
        internal void structuralIndentAfterParsing()
        {
            Line line = Editor.CurrentLineObject();
            if (!vnmStyleLexer.AutoIndentStyleAt(line.Position)) return;
            Range indent = SetIndentation(line, venomIdeMDI.venomParser.Lex.CursorIndent.Level);
            if (Editor.CurrentPosition < indent.End) Editor.GotoPosition(indent.End);
        }

        /// <summary>
        /// Indents the lines the selection touches, after a parse of the text as it is.
        /// </summary>
        internal void Selection_ReformatIndentation()
        {
            int firstLine, lastLine;
            Editor.GetSelectionLines(out firstLine, out lastLine);
            venomIdeMDI.ForegroundParsing();
            vnmStyleLexer.ApplyStyleToRange(Editor.GetRange(Editor.Lines[firstLine].Position, Editor.Lines[lastLine].EndPosition));
            Editor.BeginUndoAction();
            for (int line = lastLine; line >= firstLine; line--) ReformatLine(Editor.Lines[line]);
            Editor.EndUndoAction();
        }

        /// <summary>
        /// Indents every line of the file and gives every word its case, after a parse of the text as
        /// it is; the parse is of the active editor's file, so this editor is made active. One undo
        /// takes it all back; the caret stays on its line.
        /// </summary>
        internal void StyleTidy()
        {
            int caretLine = CurrentLine;
            Activate();
            venomIdeMDI.ForegroundParsing();
            vnmStyleLexer.ApplyStyleToRange(Editor.GetRange());
            Editor.BeginUndoAction();
            // From the end back, so what is changed does not move what is still to be done.
            for (int n = Editor.Lines.Count - 1; n >= 0; n--)
            {
                Line line = Editor.Lines[n];
                foreach (Match word in Regex.Matches(line.Text, @"\b[A-Za-z_]\w*").Cast<Match>().Reverse())
                    AutoCaseWordBefore(line.Position + word.Index + word.Length);
                ReformatLine(line);
            }
            Editor.EndUndoAction();
            GotoLine(caretLine);
        }

        /// <summary>
        /// A line is indented to the level the parser gave its first token, a comment line to that of
        /// the code after it. Blank lines, lines that go on from the line before (their first token
        /// does not start a statement), and lines of switched-off code or embedded text stay as they
        /// are.
        /// </summary>
        private void ReformatLine(Line line)
        {
            int start = line.Position + line.Text.FirstNonWhiteSpaceIndex();
            if (start < line.Position || !vnmStyleLexer.AutoIndentStyleAt(start)) return;
            Token token = sourceCode.TokenList.FirstOrDefault(t => t.Position >= start);
            if (token != null && token.Indent.Strict) SetIndentation(line, token.Indent.Level);
        }

        /// <summary>
        /// The white space at the start of the line becomes the level's indent: a tab a level, or the
        /// tab width in spaces, as the editor's UseTabs says. Returns the indent's range.
        /// </summary>
        private Range SetIndentation(Line line, int level)
        {
            string text = line.Text;
            Range indent = Editor.GetRange(line.Position, line.Position + text.Length - text.TrimStart(' ', '\t').Length);
            string wanted = Editor.UseTabs ? new string('\t', level) : new string(' ', level * Editor.TabWidth);
            if (indent.Text != wanted) indent.Text = wanted;
            return indent;
        }

        #endregion

        #region Definitions and references

        private void goToDefinitionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GoToDefinition();
        }

        private void findReferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FindReferences();
        }

        /// <summary>
        /// The symbol the caret is at the start of, inside or just after.
        /// </summary>
        private int SymbolStartAtCaret { get { return Editor.WordStartPosExclRhs(Editor.CurrentPosition); } }

        /// <summary>
        /// Jumps to the definition of the symbol at the caret. An instantiation offers the class's
        /// constructor too, and a late-bound message the members of instantiated classes it may
        /// reach; several are picked from a list.
        /// </summary>
        internal void GoToDefinition()
        {
            bool guess, noInfo;
            List<SymbolReference> definitions = venomIdeMDI.venomParser.FindDefinitionsOfSymbolAt(this, SymbolStartAtCaret, out guess, out noInfo);
            if (definitions.Count == 1) JumpTo(definitions[0]);
            else PickSymbol(definitions, noInfo ? "No symbol is known at the cursor." : "No definition found.", "Go to definition");
        }

        /// <summary>
        /// Lists in project order the references to the definition of the symbol at the caret, to
        /// jump to the one picked: for an Initialise method also the instantiations that call it, for
        /// a member also the late-bound messages of its name, for a late-bound message the members
        /// and messages of its name.
        /// </summary>
        internal void FindReferences()
        {
            VenomParser parser = venomIdeMDI.venomParser;
            SymbolReference symbol = sourceCode.SymbolAt(SymbolStartAtCaret);
            List<SymbolReference> references = new List<SymbolReference>();
            if (symbol != null && symbol.TokenType == TokType.LateBoundMessage) references = parser.FindPossibleMatchesToLateBoundMessage(symbol);
            else if (symbol != null)
            {
                references = parser.FindExactReferencesTo(symbol);
                if (symbol.Definition != null && symbol.Definition.UsedAs == SymbolUsedAs.Constructor)
                    references.AddRange(parser.FindImplicitConstructorCalls(symbol.Definition));
                if (symbol.TokenType == TokType.MemberName) references.AddRange(parser.LateBoundMessagesNamed(symbol.Identifier));
            }
            references.ProjectSort();
            PickSymbol(references, symbol == null ? "No symbol is known at the cursor." : "No references found.", "Find references");
        }

        /// <summary>
        /// A list under the caret's line names each symbol by file, line and the line's code; the one
        /// picked is jumped to. With none, the message says so.
        /// </summary>
        private void PickSymbol(List<SymbolReference> symbols, string noneFound, string title)
        {
            if (symbols.Count == 0)
            {
                MessageBox.Show(noneFound, title);
                return;
            }
            symbolsMenuStrip.Items.Clear();
            foreach (SymbolReference symbol in symbols)
                symbolsMenuStrip.Items.Add(new ToolStripMenuItem(symbol.SourceCode.FileName + " " + symbol.LineNumber + ": " + symbol.SourceLine(), null, symbolItem_Click) { Tag = symbol });
            ShowUnder(symbolsMenuStrip, Editor.CurrentPosition);
        }

        private void symbolItem_Click(object sender, EventArgs e)
        {
            JumpTo((SymbolReference)((ToolStripItem)sender).Tag);
        }

        /// <summary>
        /// Opens the symbol's file if need be and goes to the symbol; a breadcrumb is left first, so
        /// the navigation panel can come back.
        /// </summary>
        private void JumpTo(SymbolReference target)
        {
            EditorForm targetForm = target.SourceCode.OpenForEditing();
            if (targetForm == null) return;
            venomIdeMDI.navPanel.AddBreadcrumb(targetForm, target.Position, this);
            targetForm.NavigateTo(target.Position);
        }

        #endregion
    }
}
