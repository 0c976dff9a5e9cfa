/*
 * Turns Venom source text into tokens on demand for a recursive-descent parser. Each word is
 * classified against keywords, native class and message names loaded from a text file, macros, and
 * whichever locals, members and globals the current LexModes allow. Characters come from ReadChar,
 * which tracks line and column, keeps a one-character pushback and can be redirected into an open
 * macro's text; GetToken adds a one-token pushback on top. SkipNonCodeText swallows comments,
 * blank space and '#' directive lines, and it keeps a #If/#Else stack that decides whether text is
 * live code. SetText must be called before any read. After all files are read, FinalisingChecks
 * and PostProcessing link symbol uses to their definitions, mark reachable procedures and sort the
 * collected errors; fatal errors throw to unwind the parser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;

using ScintillaNET;

namespace VenomIDE2
{
    /// <summary>
    /// Holds all scanning state for one file at a time. SetText rebinds it to each file while the
    /// symbol tables persist until Reset, so globals, macros and the user symbol list cover every
    /// file parsed in between.
    /// </summary>
    class VenomLexer        //  Venom Language Scanner 
    {
        /// <summary>
        /// Column counts from 0 at a line's start and is advanced after each character is read, so
        /// SetTokenStart subtracts one to get the column of the character just read.
        /// </summary>
        const int InitialColumn = 0;

        /// <summary>
        /// A relative path, so the constructor resolves it against the process's current directory
        /// when it reads the file; a missing file makes the constructor throw.
        /// </summary>
        const string venomNativeNamesFile = "VenomNativeNames.txt";

        /// <summary>
        /// Native message names from the file's [M section; autocompletion offers them and AutoCase
        /// uses them, but they play no part in classifying tokens.
        /// </summary>
        internal Dictionary<string, VenomNativeName> VenomMessages;

        /// <summary>
        /// Directive names that may follow '#', matched without regard to case, as filled by
        /// AddPreProcSymbols.
        /// </summary>
        internal Dictionary<string, PreProcSymbol> VenomPreProcSymbols;
        /// <summary>
        /// Names from the [S section; in SeeGlobals mode a word found here becomes a
        /// SystemImpliedMessage before any global lookup is made.
        /// </summary>
        internal Dictionary<string, VenomNativeName> SystemImpliedMessages;

        /// <summary>
        /// On means the current region is live, SeenOn that a branch of this #If has already been
        /// taken, SeenElse that its #Else has been met. Example: '#If 0', '#ElIf 1', '#Else' move
        /// the state through None, On|SeenOn, then SeenOn|SeenElse.
        /// </summary>
        [FlagsAttribute]
        enum HashIfState : int { None = 0, On = 1, SeenOn = 2, SeenElse = 4 };

        /// <summary>
        /// Built once by the constructor; a word found here becomes a keyword token in ReadWord,
        /// ahead of native classes and every user-symbol table.
        /// </summary>
        Dictionary<string, TokType> Keywords;
        /// <summary>
        /// Native class names from the [C section; ReadWord checks these after keywords and before
        /// any user name, so a user symbol of the same spelling never gets a user token.
        /// </summary>
        Dictionary<string, VenomNativeName> VenomClasses;
        /// <summary>
        /// Cleared by NewProcedure and swapped for a fresh dictionary while a macro's parameter
        /// list is read.
        /// </summary>
        Dictionary<string, SymbolReference> LocalNames;   // Keep track of locals during variable declaration phase
        /// <summary>
        /// A key mapped to null is a name declared in DefineGlobals mode whose definition is not
        /// yet known; SetGlobalDefinition fills it in.
        /// </summary>
        Dictionary<string, SymbolReference> GlobalNames;   // Keep track of globals during variable declaration phase
        /// <summary>
        /// Globals declared inside the current class, stored with null values; NewClass clears it
        /// and RestrictToClassGlobals mode checks uses against it.
        /// </summary>
        Dictionary<string, SymbolReference> ClassGlobalNames;
        /// <summary>
        /// Serves as a set of every member name defined in any class; the stored value is always 0.
        /// </summary>
        internal Dictionary<string, int> GlobalClassMemberNames;

        /// <summary>
        /// A key with a null value marks a name removed by #Undef, which stops ReadWord from
        /// expanding it while the key stays.
        /// </summary>
        internal Dictionary<string, SymbolReference> MacroNames;   // macros names and definitions

        /// <summary>
        /// Every user-symbol occurrence in the order it was scanned, except those read inside a
        /// macro expansion; codeWalk depends on this order to find the symbols that lie within a
        /// procedure's lines.
        /// </summary>
        internal List<SymbolReference> UserSymbolList;

        /// <summary>
        /// A tab advances Column by this many places, wherever on the line the tab falls.
        /// </summary>
        int TabWidth                                   = 2;
        /// <summary>
        /// One-character pushback: while set, the next ReadChar returns LastCharRead without
        /// advancing ReadPoint.
        /// </summary>
        bool CharWasReplaced                           = false;
        /// <summary>
        /// Set on reading '\n'. LineNumber is only incremented on the following read, so the
        /// newline itself, and any token ending at it, still report the line they were on.
        /// </summary>
        bool NewLineFlag                               = false;

        string Text;
        int TextLength;
        /// <summary>
        /// Index into Text of the next character; it is moved past the end once the text is
        /// exhausted.
        /// </summary>
        int ReadPoint;

        /// <summary>
        /// ReadPoint after the last character actually fetched from Text. Pushbacks and end-of-text
        /// returns leave it unchanged, and CurrentTokenLength relies on that.
        /// </summary>
        internal int RealCharReadPoint;
        internal int LineNumber;
        internal int Column;
        public int TokenStartLine;  // - 1 for zero-based.
        internal int TokenStartColumn;  // - 1 for zero-based.
        public int TokenStartPosition;
        /// <summary>
        /// While set, ReadChar and ReplaceChar work on this macro's text instead of the file, token
        /// start positions stay at the macro name, and user symbols are not recorded.
        /// </summary>
        public MacroDefinition CurrentMacro = null;

        internal SourceCode SourceCode;
        /// <summary>
        /// Flags the parser sets, often through the temporary-mode overloads below, that decide how
        /// ReadWord classifies a word.
        /// </summary>
        internal LexModes Mode = LexModes.None;
        /// <summary>
        /// The token most recently scanned. ReplaceToken makes the next GetToken return it again,
        /// and the error overloads without a token argument point at it.
        /// </summary>
        internal Token LastToken;
        /// <summary>
        /// One-deep token pushback flag, checked and cleared by GetToken.
        /// </summary>
        bool TokenWasReplaced;
        /// <summary>
        /// Line of the last recorded error; SyntaxError uses it to keep to one message per line.
        /// </summary>
        int LastErrorLine;
        /// <summary>
        /// The class whose members are visible in SeeMembers mode and which receives new members in
        /// DefineMembers mode; nothing in this class assigns it.
        /// </summary>
        internal SymbolReference CurrentClassRef;
        internal SymbolReference CurrentProcRef;
        
        internal List<SyntaxErrorClass> SyntaxErrorList;

        /// <summary>
        /// Holds the enclosing region's state for each open #If, so its depth is the current #If
        /// nesting.
        /// </summary>
        Stack<HashIfState> HashIfStack;
        /// <summary>
        /// State of the innermost #If region; the On flag means the text is live code.
        /// </summary>
        HashIfState CurrentHashIfState;
        VenomParser MyParser;
        /// <summary>
        /// Checked by every ReadChar and GetToken, which then throw a plain Exception to unwind the
        /// whole parse.
        /// </summary>
        internal bool AbortFlag; // Set by UI thread to end parsing.


        /// <summary>
        /// Indentation of the first token at or after the editor cursor, captured by GetToken when
        /// that token is returned.
        /// </summary>
        internal StructuralIndentation CursorIndent;
        /// <summary>
        /// Null while the first token at or past the cursor is still being looked for. For a file
        /// with no editor cursor it is a fresh token that equals no scanned token, which turns the
        /// search off.
        /// </summary>
        Token FirstTokenAfterCursor;
        /// <summary>
        /// -1 when the file has no editor form or its cursor position is negative.
        /// </summary>
        int CursorPosition;

        bool _ReadLineOnly;
        /// <summary>
        /// While true, ReadChar turns the first '\n' into '\0' and latches AlwaysReadEOT so every
        /// later read also returns '\0'. Parser calls over a directive therefore stop at the line's
        /// end.
        /// </summary>
        internal bool RestrictToCurrentLine
        {
            get { return _ReadLineOnly; }
            set
            {
                _ReadLineOnly = value;

                if (!value) // we relinquish control when restriction is released - reset flags.
                {
                    // Dropping the latch lets reading carry on past the restricted line.
                    AlwaysReadEOT = false;
                    if (CharWasReplaced && LastCharRead == '\0')
                        LastCharRead = '\n'; // the terminated line must end with '\n' - the parser will be expecting it.
                    
                    if (TokenWasReplaced && LastToken.Type == TokType.EndOfText)
                        TokenWasReplaced = false; // the parser will be expecting to get another token
                }
            }
        }
       
        // used for fast line by line parsing
        List<int> CommentPositions;
        /// <summary>
        /// Line ranges of &lt;&lt;&lt; ... &gt;&gt;&gt; embedded text, with zero-based start lines;
        /// FinalisingChecks hands them to the SourceCode.
        /// </summary>
        internal List<LiteralTextArea> LiteralTextAreas;
        /// <summary>
        /// The character returned by the last ReadChar, after CRLF folding and any newline-to-'\0'
        /// substitution; a pushback returns it again.
        /// </summary>
        private char LastCharRead;
        /// <summary>
        /// Latched by ReadChar at a newline under RestrictToCurrentLine; while set, every read
        /// outside a macro returns '\0'.
        /// </summary>
        bool AlwaysReadEOT;
        /// <summary>
        /// Set at every newline. Only a non-blank character skipped in a dead #If region clears it,
        /// so in a dead region a '#' that follows other text on the line is not taken as a
        /// directive.
        /// </summary>
        bool OnlyWhiteSpaceSoFar;

        /// <summary>
        /// Read from the open project on each access. AddVenomKeywords uses it, so a project must
        /// be loaded before a lexer is constructed.
        /// </summary>
        internal int VenomVersion { get { return VenomIdeMDI.MainForm.project.VenomVersion; } }

        /// <summary>
        /// Applies to the next token only: GetToken copies it into that token's Indent.Strict and
        /// then clears it.
        /// </summary>
        public bool NextTokenIsStrict = false;
        
        
        /// <summary>
        /// The keyword, native-name and directive tables are built once here; the native-name file
        /// is read at this point, and ResetSymbolTables supplies the first set of empty user
        /// tables.
        /// </summary>
        public VenomLexer(VenomParser myParser)
        {
            MyParser = myParser;
            AddVenomKeywords();
            AddVenomNativeNames();
            AddPreProcSymbols();
            ResetSymbolTables();
            SyntaxErrorList = new List<SyntaxErrorClass>();
        }

        /// <summary>
        /// Starts a fresh whole-project parse: the user symbol tables and the error list are
        /// emptied, while the keyword and native tables stay.
        /// </summary>
        internal void Reset()
        {
            ResetSymbolTables();
            SyntaxErrorList.Clear();
        }

        /// <summary>
        /// Every user table compares names ordinally and ignores case, so 'Count' and 'COUNT' are
        /// one symbol.
        /// </summary>
        internal void ResetSymbolTables()
        {
            GlobalNames = new Dictionary<string, SymbolReference>(StringComparer.OrdinalIgnoreCase);
            LocalNames = new Dictionary<string, SymbolReference>(StringComparer.OrdinalIgnoreCase);
            GlobalClassMemberNames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            ClassGlobalNames = new Dictionary<string, SymbolReference>(StringComparer.OrdinalIgnoreCase);         
            MacroNames = new Dictionary<string, SymbolReference>(StringComparer.OrdinalIgnoreCase);
            UserSymbolList = new List<SymbolReference>();
        }

        /// <summary>
        /// Run after a file's last token. A region left dead or any unclosed #If is reported once,
        /// with the open depth appended; for example two unclosed levels give 'Missing #EndIf? :
        /// 2'. The comment and literal positions gathered are then handed to the SourceCode.
        /// </summary>
        internal void FinalisingChecks()
        {
            if (!CurrentHashIfState.HasFlag(HashIfState.On) || HashIfStack.Count > 0)
            {
                NonFatalSyntaxError("Missing #EndIf? : " + HashIfStack.Count);

                if (SourceCode.EditorForm != null)
                {
                    // EndHashIfRregion stores LineNumber - 1, so this increment makes the grey
                    // region end on the last line read.
                    ++LineNumber;
                    EndHashIfRregion(SourceCode.EditorForm);
                }
            }
            
                SourceCode.CommentPositions = CommentPositions;
                SourceCode.DontStripTextPositions = LiteralTextAreas;
            
        }

        /// <summary>
        /// The parser calls this at each procedure start so that locals from the previous procedure
        /// can no longer be found.
        /// </summary>
        internal void NewProcedure()
        {
            // procedure level symbol clean up here:
            LocalNames.Clear();
        }

        /// <summary>
        /// Called at each class start so that RestrictToClassGlobals checks only this class's own
        /// global declarations.
        /// </summary>
        internal void NewClass()
        {
            // class level symbol clean up here:
            ClassGlobalNames.Clear();
        }

        /// <summary>
        /// Binds the lexer to one file and resets all per-file reading state. Symbol tables are not
        /// touched, so names from files already parsed stay visible.
        /// </summary>
        internal void SetText(SourceCode sourceCode)
        {
            SourceCode = sourceCode;
            // Must run before ThreadAccessibleText is read below.
            sourceCode.PrepareForParsing();

            Text = sourceCode.ThreadAccessibleText;

            TextLength = Text.Length;
            ReadPoint = 0;
            LineNumber = 1;
            Column = InitialColumn;
            LastErrorLine = 0;
            TokenStartColumn = Column;
            TokenStartLine = LineNumber;
            TokenStartPosition = ReadPoint;

            TokenWasReplaced = false;

            CharWasReplaced = false;
            NewLineFlag = false;
            OnlyWhiteSpaceSoFar = true;
            // Going through the setter also clears the AlwaysReadEOT latch.
            RestrictToCurrentLine = false;
            NextTokenIsStrict = false;

            // Gives the error overloads that use LastToken a token to point at before anything has
            // been read.
            LastToken = Token.FromLexState(this);
            CursorPosition = -1;
            if (sourceCode.EditorForm != null)
                CursorPosition = sourceCode.CursorPosition;
            // With a cursor, FirstTokenAfterCursor starts null so ReadNextToken records the first
            // token at or past it; CursorIndent starts at level 0 in case no token follows the
            // cursor.
            if (CursorPosition >= 0)
            {
                FirstTokenAfterCursor = null;
                CursorIndent = new StructuralIndentation(0);
            }
            else
                FirstTokenAfterCursor = new Token(this);

            // A fresh #If stack, with the file's top level live.
            HashIfStack = new Stack<HashIfState>();
            CurrentHashIfState = HashIfState.On;

            


            AbortFlag = false;

            CommentPositions = new List<int>();
            LiteralTextAreas = new List<LiteralTextArea>();
            
        }

        /// <summary>
        /// Records symbolReference as the definition of its global name unless the existing entry
        /// is a class, procedure, array or text block. In that case the earlier definition is kept
        /// and both places get a warning. Any other existing value, including the null of a merely
        /// declared name, is replaced, and symbolReference takes the given usage.
        /// </summary>
        internal void SetGlobalDefinition(SymbolReference symbolReference, SymbolUsedAs globalVarUsedAs)
        {
            SymbolReference DefinedGlobal = GlobalNames[symbolReference.Identifier];
            if (DefinedGlobal != null && (DefinedGlobal.UsedAs == SymbolUsedAs.Class || DefinedGlobal.UsedAs == SymbolUsedAs.Procedure || DefinedGlobal.UsedAs == SymbolUsedAs.Array || DefinedGlobal.UsedAs == SymbolUsedAs.TextBlock))
            {
                string WhatId = DefinedGlobal.UsedAs.ToString() + " " + DefinedGlobal.Identifier;
                Warning("This definition of " + WhatId + " is overwritten by a later one.", DefinedGlobal.GenerateToken(this));
                Warning("Re-definition of " + WhatId,symbolReference.GenerateToken(this));
            }
            else
            {
                GlobalNames[symbolReference.Identifier] = symbolReference;
                symbolReference.UsedAs = globalVarUsedAs;
            }
        }

        /// <summary>
        /// Links uses to definitions, marks reachable procedures, then sorts errors. An exception
        /// here goes on to the parse's caller, which reports it.
        /// </summary>
        internal void PostProcessing()
        {
            try
            {
            // Definitions must be linked before codeWalk follows them. Errors are sorted last so
            // that warnings raised during the walk are ordered too.
            BuildSymbolDatabases();
            codeWalk();
            RationaliseSyntaxErrors();
            }
            catch
            {
                Debug.WriteLine("Exception during parser post processing!");
                throw;
            }
        }

        /// <summary>
        /// Global-name uses are linked here, after every file has been read, because a global may
        /// be defined after its first use. A use that instantiates a class marks that class as
        /// instantiated, and every symbol is handed to its own SourceCode.
        /// </summary>
        private void BuildSymbolDatabases()
        {
            foreach (SymbolReference sr in UserSymbolList)
            {
                if (sr.TokenType == TokType.GlobalName)
                {
                    sr.Definition = GlobalNames[sr.Identifier];
                    if (sr.UsedHereFor == SymbolUsedFor.Instantiation)
                    {
                        if (sr.Definition != null && sr.Definition.ClassData != null)
                            sr.Definition.ClassData.Instantiated = true;
                    }
                }
                sr.SourceCode.AddSymbol(sr);
            }
        }

        private void RationaliseSyntaxErrors()
        {
            // Orders errors by file, then by line. OrderBy and ThenBy are stable, so errors on one
            // line keep the order in which they were raised.
            SyntaxErrorList = SyntaxErrorList.OrderBy(x => x.Token.SourceCode.Order).ThenBy(x => x.Token.LineNumber).ToList();
        }

        /// <summary>
        /// Starts the reachability walk from 'startup' if that global exists, otherwise from 'init'
        /// and then 'main' when they are present. Afterwards every global use with no usage is
        /// relinked, which picks up the definitions the walk created for undeclared assignments.
        /// </summary>
        private void codeWalk()
        {
            SymbolReference ep;

            if (GlobalNames.TryGetValue("startup", out ep))
                codeWalk(ep);
            else
            {
                if (GlobalNames.TryGetValue("init", out ep))
                    codeWalk(ep);
                if (GlobalNames.TryGetValue("main", out ep))
                    codeWalk(ep);
            }

            foreach (SymbolReference sr in UserSymbolList)
            {
                if (sr.TokenType == TokType.GlobalName && sr.UsedAs == SymbolUsedAs.None)
                {
                    sr.Definition = GlobalNames[sr.Identifier];
                }
            }

        }

        private void codeWalk(SymbolReference proc)
        {
            // The Visited flag stops recursion cycles and repeat walks of procedures that are
            // called from several places.
            if (proc == null || proc.Visited) return;
            proc.Visited = true;
            // The definition's own index in the list; scanning starts just after it.
            int iIndex = UserSymbolList.IndexOf(proc);
            int iStartLine = proc.LineNumber;
            int iEndLine = iStartLine + proc.LinesLong - 1;
            SourceCode sourceCode = proc.SourceCode;
            for (int i = iIndex + 1; i < UserSymbolList.Count; i++)
            {
                SymbolReference sr = UserSymbolList[i];
                // Relies on UserSymbolList being in scan order, so that a procedure's symbols
                // follow its definition without gaps.
                if (sourceCode != sr.SourceCode || sr.LineNumber > iEndLine)
                {
                    break;
                }
                else if (sr.TokenType == TokType.GlobalName)
                {
                    if (sr.Definition != null && sr.Definition.UsedAs == SymbolUsedAs.Procedure)
                    {
                        // This tests the use's own Visited flag; the callee's flag is tested at
                        // the top of the recursive call.
                        if (!sr.Visited)
                            codeWalk(sr.Definition);
                    }
                    else if (sr.UsedHereFor == SymbolUsedFor.Assignment && GlobalNames[sr.Identifier] == null)
                    {
                        // assignment with no previous declaration
                        sr.FlagAsDefinitionAndSetScope(null);
                        SetGlobalDefinition(sr, SymbolUsedAs.None);
                    }
                }
            }
        }

        /// <summary>
        /// FatalSyntaxError throws, so a returned token always has the requested type.
        /// </summary>
        internal Token MustHaveToken(TokType type)
        {
            Token tok = GetToken();

            if (tok.Type != type)
            {
                FatalSyntaxError(ExpectedErrorString(type), tok);
            }

            return tok;
        }

        /// <summary>
        /// For a name-like token of the wrong type the error is non-fatal and only its SymbolRef is
        /// retyped, while tok.Type keeps the scanned type. Any other mismatch throws.
        /// </summary>
        internal Token MustHaveToken_ForceNameLikeSymbols(TokType type)
        {
            Token tok = GetToken();

            if (tok.Type != type)
            {
                if(tok.IsNameLike())
                {
                    NonFatalSyntaxError(ExpectedErrorString(type), tok);
                    tok.SymbolRef.TokenType = type;
                }
                else
                    FatalSyntaxError(ExpectedErrorString(type), tok);
            }
            return tok;
        }

        private string ExpectedErrorString(TokType type)
        {
            return "Expected " + type.ToText();
        }

        /// <summary>
        /// Reads one token under temporaryMode and puts the previous mode back when it returns.
        /// </summary>
        internal Token MustHaveToken(TokType type, LexModes temporaryMode)
        {
            LexModes origMode = Mode;
            Mode = temporaryMode;
            Token T = MustHaveToken(type);
            Mode = origMode;
            return T;
        }

        /// <summary>
        /// On a mismatch the token is pushed back so the next GetToken returns it; a match is
        /// consumed.
        /// </summary>
        internal bool TryForToken(TokType type)
        {
            Token tok = GetToken();

            if (tok.Type != type)
            {
                ReplaceToken();
                return false;
            }
            else
                return true;
        }

        internal bool TryForToken(TokType type, LexModes temporaryMode)
        {
            LexModes origMode = Mode;
            Mode = temporaryMode;

            bool ret = TryForToken(type);

            Mode = origMode;

            return ret;
        }

        /// <summary>
        /// Pushback is one token deep. A second call before the next GetToken only writes a debug
        /// line, and GetToken still returns LastToken just once more.
        /// </summary>
        internal void ReplaceToken()
        {
            if (TokenWasReplaced)
            {
                Debug.WriteLine("Replaced twice: " + LastToken);
            }
            TokenWasReplaced = true;
        }

        /// <summary>
        /// Reads a token and pushes it back, so the following GetToken returns the same token
        /// object.
        /// </summary>
        internal Token PeekToken()
        {

            Token t = GetToken();
            ReplaceToken();
            return t;
        }

        /// <summary>
        /// Returns the pushed-back token if there is one, otherwise scans a new one. Indentation is
        /// stamped on every return, so a token read twice takes the parser's indent level at the
        /// second read.
        /// </summary>
        internal Token GetToken()
        {
            if (AbortFlag)
                ThrowAbortParsingException();

            Token t;

            if (TokenWasReplaced)
            {
                t = LastToken;
                TokenWasReplaced = false;
            }
            else
            {
                t = ReadNextToken();
                LastToken = t;
            }

            t.Indent.Level = MyParser.IndentLevel;
            t.Indent.Strict = NextTokenIsStrict;
            NextTokenIsStrict = false;

            // Reference comparison: true only for the first token found at or past the cursor.
            if (t == FirstTokenAfterCursor)
                CursorIndent = t.Indent;

            return t;
        }

        internal Token GetToken(LexModes temporaryMode)
        {

            LexModes origMode = Mode;
            Mode = temporaryMode;
            Token ret = GetToken();
            Mode = origMode;
            return ret;
        }

                       
        /// <summary>
        /// Skips comments, blank space and directives, then peeks at the first code character and
        /// pushes it back, so the word, number or symbol reader starts from that character.
        /// </summary>
        private Token ReadNextToken()
        {
            char ch = NextCodeChar();

            ReplaceChar();

            
            // Inside a macro the start stays at the macro name, so every token of the expansion
            // reports the name's place in the file.
            if (CurrentMacro == null)
            {
                SetTokenStart();
            }

            Token t;

            // '\0' means end of text; a line-restricted read also returns it at the line's end.
            if (ch == '\0')
                t=new Token(this, TokType.EndOfText);
            
            else
                if (char.IsLetter(ch) || ch == '_')
                    t=ReadWord();
                
                else if (char.IsDigit(ch))
                    t=ReadDecimalNumber();
                else
                    t=ReadSymbol();

            // Positions are file offsets. Example: with the cursor at 40, a token starting at 38
            // is passed over and the first one starting at 40 or later is taken.
            if (FirstTokenAfterCursor == null && t.Position >= CursorPosition)
                FirstTokenAfterCursor = t;

            // Every scanned token is logged once; a token pushed back and re-read is not logged
            // twice. A macro's name is not logged: the first token of its expansion, logged by the
            // nested call that read it, stands at the name's position.
            if (SourceCode.TokenList.LastOrDefault() != t)
                SourceCode.TokenList.Add(t);
            return t;
        }

        /// <summary>
        /// Called just after a token's first character has been read, so ReadPoint and Column are
        /// one past it. Example: for 'abc' at the very start of the text, ReadPoint and Column are
        /// both 1 after reading 'a', giving position 0 and column 0.
        /// </summary>
        private void SetTokenStart()
        {
            TokenStartLine = LineNumber;
            TokenStartColumn = Column - 1;
            TokenStartPosition = ReadPoint - 1;
        }

        /// <summary>
        /// SkipNonCodeText may run a #If condition through the parser, which calls GetToken. Saving
        /// and restoring these values keeps that inner read from using up the strict flag or
        /// claiming the cursor token.
        /// </summary>
        private char NextCodeChar()
        {
            bool StrictWas = NextTokenIsStrict;
            Token TokenAfterCurWas = FirstTokenAfterCursor;

            try
            {
                SkipNonCodeText();
            }
            finally
            {
                NextTokenIsStrict = StrictWas;
                FirstTokenAfterCursor = TokenAfterCurWas;
            }

            return ReadChar();
        }

        /// <summary>
        /// Maps punctuation to token types, reading up to two more characters and pushing back the
        /// one that does not belong. For example '&lt;=' is LessThanOrEq, while '&lt;x' gives
        /// LessThan and leaves 'x' for the next read.
        /// </summary>
        private Token ReadSymbol()
        {
            char ch1 = ReadChar();
            TokType toktype;
            int value = 0;
            switch (ch1)
            {
                case '.':
                    toktype = TokType.Dot;
                    break;
                case '(':
                    toktype = TokType.Lpar;
                    break;
                case ')':
                    toktype = TokType.Rpar;
                    break;
                case '[':
                    toktype = TokType.Bra;
                    break;
                case ']':
                    toktype = TokType.Ket;
                    break;
                case '+':
                    toktype = TokType.Plus;
                    break;
                case '-':
                    toktype = TokType.Minus;
                    break;
                case '*':
                    toktype = TokType.Star;
                    break;
                case '/':
                    toktype = TokType.Slash;
                    break;
                case '=':
                    toktype = TokType.Equals;
                    break;
                case ',':
                    toktype = TokType.Comma;
                    break;
                case ':':
                    // ':=' is assignment; a ':' followed by anything else pushes that character
                    // back and gives Colon.
                    if (ReadChar() == '=')
                        toktype = TokType.BecomesEq;
                    else
                    {
                        ReplaceChar();
                        toktype = TokType.Colon;
                    }
                    break;
                case '>':
                    // '>=' and '>>' are two-character operators; any other second character is
                    // pushed back and the token is GreaterThan.
                    char ch2 = ReadChar();
                    switch (ch2)
                    {
                        case '=':
                            toktype = TokType.GreaterThanOrEq;
                            break;
                        case '>':
                            toktype = TokType.ShiftRight;
                            break;
                        default:
                            ReplaceChar();
                            toktype = TokType.GreaterThan;
                            break;
                    }
                    break;
                case '<':
                    ch2=ReadChar();
                    switch (ch2)
                    {
                        case '=':
                            toktype = TokType.LessThanOrEq;
                            break;
                        case '>':
                            toktype = TokType.NotEqual;
                            break;
                        case '<':
                            // A third '<' opens embedded text that becomes one string token;
                            // exactly two give a left shift.
                            char ch3=ReadChar();
                            if (ch3 == '<')
                            {
                                ReadEmbeddedText();     // these seems to be a 3rd case - where the text isn't supposed to be tokenised.
                                toktype = TokType.StringConstant;
                            }
                            else
                            {
                                ReplaceChar();
                                toktype = TokType.ShiftLeft;
                            }
                            break;
                        default:
                            ReplaceChar();
                            toktype = TokType.LessThan;
                            break;
                    }
                    break;
                case '"':
                    ReadQuotedString();
                    toktype = TokType.StringConstant;
                    break;
                // A character constant is an integer token holding the character's code; for
                // example 'A' gives 65.
                case '\'':
                    value = ReadCharacterConstant();
                    toktype = TokType.IntegerConstant;
                    break;
                // These readers build and return their own tokens, so no Token is made below for
                // them.
                case '$':
                    return ReadHexNumber();
                case '%':
                    return ReadBinaryNumber();
                case '!':
                    toktype = TokType.Pling;
                    break;
                case '@':
                    toktype = TokType.AtSymbol;
                    break;
                case '~':
                    toktype = TokType.Tilda;
                    break;
                case '^':
                    toktype = TokType.Circumflex;
                    break;
                // A run of any number of '?' forms one Query token.
                case '?':
                    ReadQuery();
                    toktype = TokType.Query;
                    break;
                // The offending character is carried as the token's value.
                default:
                    return new Token(this, TokType.Unknown, ch1);
            }
            return new Token(this, toktype, value);
        }

        /// <summary>
        /// Consumes further '?' characters and pushes back the first other one.
        /// </summary>
        private void ReadQuery()
        {
            do
            {
            } while (ReadChar() == '?');
            ReplaceChar();
        }

        /// <summary>
        /// After '&lt;&lt;&lt;', reads an identifier up to ':' and then every character until three
        /// '&gt;' in a row, recording the lines covered as literal text.
        /// </summary>
        private void ReadEmbeddedText()
        {
            int gtCount = 0;
            int startLine = LineNumber;

            char ch;

            // Get Text Identifier First
            do
            {
                ch = ReadChar();
                if (ch == '\0' || ch == ':' || ch == '\n')
                    break;
            } while (true);

            // Reached at ':', at a newline or at end of text; only a colon lets the body follow.
            if (ch != ':')
                FatalSyntaxError("Expected colon after <<< and ID text", Token.FromLexState(this));

            // read to >>>
            while (true)
            {
                ch = ReadChar();
                if (ch == '\0')
                {
                    FatalSyntaxError("Unterminated <<<", Token.FromLexState(this));
                    break;
                }
                // gtCount counts consecutive '>'. The first other character after three or more of
                // them ends the loop, so in 'abc>>>>x' the fourth '>' only extends the run and the
                // 'x' ends it.
                if (ch == '>')
                    ++gtCount;
                else
                if (gtCount >= 3)
                    break;
                else
                    gtCount = 0;
            }

            ReplaceChar();      // push back the last '>'

            int length = LineNumber - startLine + 1;

            LiteralTextAreas.Add(new LiteralTextArea(startLine - 1, length));

        }

        /// <summary>
        /// Reads to the closing quote, then looks past blanks, comments and line breaks for another
        /// quote. If one follows, that string is read as well and the token start moves to it, so
        /// adjacent strings form one token.
        /// </summary>
        private void ReadQuotedString()
        {
            while (true)
            {
                char ch;
                while (true)
                {
                    ch = ReadChar();
                    // A backslash consumes the character after it whatever that character is, so
                    // an escaped quote does not close the string.
                    if ((ch == '\\') && (ReadChar() == '"')) // allow escaped double quotes
                        continue;
                    else if (ch == '\n' || ch == '\0')
                    {
                        // The string stops at a line end or at end of text with a non-fatal error;
                        // the newline has already been consumed.
                        NonFatalSyntaxError("Unbalanced quotation mark", new Token(this, TokType.NoToken));
                        break;
                    }
                    else
                    if (ch == '"') break;
                }
                // Another quote after skipped non-code text continues the same string token.
                ch = NextCodeChar();
                if (ch == '"')
                {
                    SetTokenStart();
                }
                else
                {
                    ReplaceChar();
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the code of the single character or of an escape. \n, \r, \t and \a map to their
        /// control characters, while any other escaped character, such as \s, stands for itself.
        /// </summary>
        private int ReadCharacterConstant()
        {
            char ch = ReadChar();
            if (ch == '\\')
            {
                ch = ReadChar();
                switch (ch)
                {
                    case 'n':
                        ch = '\n';
                        break;
                    case 'r':
                        ch = '\r';
                        break;
                    case 't':
                        ch = '\t';
                        break;
                    case 'a':
                        ch = '\a';
                        break;
                    case 's':
                        break;
                }
            }
            char ch2 = ReadChar();
            // A missing closing quote is reported, but the character read in its place is not
            // pushed back.
            if (ch2 != '\'')
            {
                Token tok = new Token(this, TokType.IntegerConstant);
                NonFatalSyntaxError("Badly formed character constant.", tok);
            }
            return ch;
        }

        /// <summary>
        /// Reads digits, an optional fraction and an optional signed exponent; a fraction or
        /// exponent makes a float. Example: '2e3' gives float 2000 and '42' gives integer 42. A
        /// value that int.Parse or float.Parse rejects, such as '99999999999', becomes integer 0
        /// with a non-fatal error.
        /// </summary>
        private Token ReadDecimalNumber()
        {
            StringBuilder charBuff = new StringBuilder();
            bool isFloat = false;

            ReadDecimalDigits(charBuff);

            if (TryForCharInSet(".", charBuff))
            {
                isFloat = true;
                ReadDecimalDigits(charBuff);
            }

            if (TryForCharInSet("eE", charBuff))
            {
                isFloat = true;
                TryForCharInSet("-+", charBuff);
                ReadDecimalDigits(charBuff);
            }

            string number = charBuff.ToString();

            Token tok = null;

            try
            {
                if (isFloat)
                {

                    tok = new Token(this, TokType.FloatConstant, float.Parse(number));
                }
                else
                {
                    tok = new Token(this, TokType.IntegerConstant, int.Parse(number));
                }
            }
            catch
            {
                tok = new Token(this, TokType.IntegerConstant, 0);
                NonFatalSyntaxError("Badly formed numeric constant", tok);
            }

            return tok;
        }

        /// <summary>
        /// Appends zero or more ASCII digits; the loop body is empty because TryForChar does the
        /// work.
        /// </summary>
        private void ReadDecimalDigits(StringBuilder charBuff)
        {
            Func<char, bool> IsDecimal = (c) => (c >= '0' && c <= '9');

            do
            {

            } while (TryForChar(IsDecimal, charBuff));
        }

        /// <summary>
        /// Example: '%101' gives 5.
        /// </summary>
        private Token ReadBinaryNumber()
        {
            Func<char, bool> IsBinaryChar = (c) => c == '0' || c == '1';
            return GetGeneralIntegerToken(IsBinaryChar, 2);
        }

        /// <summary>
        /// Example: '$FF' gives 255. Convert.ToInt32 with base 16 reads eight digits as a
        /// two's-complement value, so '$FFFFFFFF' gives -1.
        /// </summary>
        private Token ReadHexNumber()
        {
            Func<char,bool> IsHexChar=(c) => (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
            return GetGeneralIntegerToken(IsHexChar, 16);
        }

        /// <summary>
        /// Collects the digits that IsDigit accepts and converts them in the given base. If Convert
        /// rejects the text, for example because it overflows 32 bits, the token is 0 with a
        /// non-fatal error.
        /// </summary>
        private Token GetGeneralIntegerToken(Func<char, bool> IsDigit,  int numberBase)
        {
            StringBuilder charBuff = new StringBuilder();

            do
            {

            } while (TryForChar(IsDigit, charBuff));

            Token tok;
            
            try
            {

                tok = new Token(this, TokType.IntegerConstant, Convert.ToInt32(charBuff.ToString(), numberBase));
            }
            catch
            {
                tok = new Token(this, TokType.IntegerConstant, 0);
                NonFatalSyntaxError("Badly formed numeric constant", tok);
            }

            return tok;
        }

        private bool TryForCharInSet(string charSet, StringBuilder buffer)
        {
            Func<char, bool> charTest = (c) => charSet.Contains(c);

            return TryForChar(charTest, buffer);

        }

        /// <summary>
        /// Consumes the next character only if it passes the test and appends it to buffer;
        /// otherwise the character is pushed back and false is returned.
        /// </summary>
        private bool TryForChar(Func<char, bool> IsInCharSet, StringBuilder buffer)
        {
            char ch = ReadChar();

            if (IsInCharSet(ch))
            {
                buffer.Append(ch);
                return true;
            }
            
            ReplaceChar();
            return false;
        }

        private void BadNumberError(Token tok)
        {
            NonFatalSyntaxError("Badly formed numeric constant ", tok);
        }

        /// <summary>
        /// Reads a word and classifies it in a fixed order: macro-definition mode, macro expansion,
        /// keywords, native classes, then locals, members, late-bound messages and globals as far
        /// as Mode allows. Any word left over becomes an UnknownName.
        /// </summary>
        private Token ReadWord()
        {
            int idPosition = ReadPoint;
            Token tok;
            string name = ReadIdentifier();

            // In this mode every word is a macro name, whether or not a macro of that name exists.
            if ((Mode == LexModes.DefineMacros))
            {
                tok = new Token(this, TokType.MacroName, name);

                SymbolReference sr = tok.SymbolRef;

                AddUserSymbol(sr);
                return tok;
            }
            else
            {
                SymbolReference MacroDef;
                // A null value stands for a macro removed by #Undef, which is not expanded.
                if (MacroNames.TryGetValue(name, out MacroDef) && MacroDef != null)
                {
                    // Expand macro
                    tok = new Token(this, TokType.MacroName, name);

                    LastToken = tok;           // echo back macro name before expansion - allows feature to work - Go to def/ref of macro.
                    SymbolReference MacroName = tok.SymbolRef;
                    MacroName.Definition = MacroDef;
                    AddUserSymbol(MacroName);
                    // Opening the macro redirects ReadChar, so the recursive call returns the
                    // first token of the expansion in place of the name.
                    MacroDef.MacroDef.Open();
                    return ReadNextToken();
                }


                if (Keywords.TryGetValue(name, out TokType type))
                {
                    // In these modes Print is let through as an ordinary word and falls to the
                    // checks below.
                    if ((type == TokType.Print) && Mode.HasAnyOf(LexModes.DefineMembers | LexModes.LateBoundMessages))
                    {
                        // allow use of PrintX for field name, subordinate, ect.
                    }
                    else
                        return new Token(this, type); // return a Venom language symbol - e.g. 'if' or 'exit'.
                }
                // The identifier is replaced by the native name's own spelling, so every case
                // variant in the source is stored one way.
                if (VenomClasses.ContainsKey(name))
                {
                    tok = new Token(this, TokType.VenomClass, VenomClasses[name]);
                    SymbolReference sr = tok.SymbolRef;
                    sr.Identifier = VenomClasses[name].ToString();
                    AddUserSymbol(sr);
                    return tok;
                }
                else if (Mode.HasFlag(LexModes.DefineLocals))
                {
                    tok = new Token(this, TokType.LocalName, name);

                    if (LocalNames.ContainsKey(name))
                    {
                        NonFatalSyntaxError("Repeated Local or Param!", tok);
                    }
                    else
                    {
                        SymbolReference sr = tok.SymbolRef;
                        AddUserSymbol(sr);
                        LocalNames.Add(name, sr);
                    }
                    return tok;
                }
                else
                {
                    SymbolReference sr;
                    // A local found here shadows members and globals of the same name.
                    if (Mode.HasFlag(LexModes.SeeLocals))
                    {
                        if (LocalNames.TryGetValue(name, out sr))
                        {
                            tok = new Token(this, TokType.LocalName, name);

                            SymbolReference sr2 = tok.SymbolRef;
                            AddUserSymbol(sr2);
                            sr2.Definition = sr;
                            return tok;
                        }
                    }
                    // Members visible from the current class come after locals.
                    if (Mode.HasFlag(LexModes.SeeMembers) && CurrentClassRef != null)
                    {
                        if (CurrentClassRef.MemberVisibleWithinClass(name, out sr))
                        {
                            tok = new Token(this, TokType.MemberName, name);
                            SymbolReference sr2 = tok.SymbolRef;
                            sr2.Definition = sr;
                            AddUserSymbol(sr2);
                            return tok;
                        }

                    }

                    // Defining a member. A redefinition is an error only when the earlier entry
                    // was used as a Member, and in every case the new symbol replaces it.
                    // CurrentClassRef must be set in this mode.
                    if (Mode.HasFlag(LexModes.DefineMembers))
                    {
                        Dictionary<string, SymbolReference> Members = CurrentClassRef.ClassData.Members;

                        tok = new Token(this, TokType.MemberName, name);
                        if (Members.ContainsKey(name))
                        {
                            if (Members[name].UsedAs == SymbolUsedAs.Member) // Allow late-bound messages and fieldnames in print statements to be repeated
                                NonFatalSyntaxError("Member redefined.", tok);
                            sr = tok.SymbolRef;
                            Members[name] = sr;
                            AddUserSymbol(sr);
                        }
                        else
                        {
                            sr = tok.SymbolRef;
                            AddUserSymbol(sr);
                            Members.Add(name, sr);
                        }
                        if (!GlobalClassMemberNames.ContainsKey(name)) GlobalClassMemberNames.Add(name, 0);
                        return tok;
                    }
                    else if (Mode.HasFlag(LexModes.LateBoundMessages))
                    {
                        tok = new Token(this, TokType.LateBoundMessage, name);
                        AddUserSymbol(tok.SymbolRef);
                        return tok;
                    }
                    else if (Mode.HasFlag(LexModes.SeeGlobals))
                    {
                        if (SystemImpliedMessages.ContainsKey(name))
                        {
                            tok = new Token(this, TokType.SystemImpliedMessage, name);
                            AddUserSymbol(tok.SymbolRef);
                            return tok;
                        }

                        tok = new Token(this, TokType.GlobalName, name);

                        sr = tok.SymbolRef;

                        bool isGlobal = GlobalNames.TryGetValue(name, out SymbolReference sr2);
                        if (isGlobal)
                        {
                            sr.Definition = sr2;
                        }
                        else if (Mode.HasFlag(LexModes.DefineGlobals))
                        {
                            // In DefineGlobals mode an unknown name is declared with a null value,
                            // which SetGlobalDefinition later fills in.
                            GlobalNames.Add(name,null);
                            isGlobal = true;
                        }

                        if (isGlobal)
                        {
                            // Only a name that is global is recorded as one; any other becomes
                            // the unknown name below.
                            AddUserSymbol(sr);
                            // Records the name as declared in the current class, with a warning
                            // when it is declared there twice.
                            if (Mode.HasFlag(LexModes.SetClassGlobals))
                            {
                                if (ClassGlobalNames.ContainsKey(name))
                                    this.Warning("Repeated Global declaration",Token.FromLexState(this));
                                else
                                    ClassGlobalNames.Add(name, null);
                            }


                            // Inside a class, a global not declared in it gives a non-fatal error;
                            // the token is still returned as a GlobalName.
                            if (Mode.HasFlag(LexModes.RestrictToClassGlobals))
                            {
                                if (!ClassGlobalNames.ContainsKey(name))
                                    NonFatalSyntaxError("Undeclared Local, Member or Global variable used inside Class", tok);
                            }

                            return tok;
                        }
                    }

                    // Reached when no mode accepted the word, or in SeeGlobals mode for a name
                    // that was never declared.
                    tok = new Token(this, TokType.UnknownName, name);
                    AddUserSymbol(tok.SymbolRef);
                    return tok;
                }
            }
        }

        /// <summary>
        /// Reads letters, digits and underscores, following Unicode letter rules, and pushes back
        /// the first other character. The result is an empty string when the first character is
        /// none of these.
        /// </summary>
        private string ReadIdentifier()
        {
            StringBuilder charBuff = new StringBuilder();
            char ch;
            while (true)
            {
                ch = ReadChar();
                if (ch != '_' && !char.IsLetterOrDigit(ch))
                {
                    ReplaceChar();
                    break;

                }
                charBuff.Append(ch);
            }
            return charBuff.ToString();
        }

        /// <summary>
        /// Symbols met while a macro is being expanded are not recorded, so codeWalk and
        /// autocompletion see only names written in the file.
        /// </summary>
        private void AddUserSymbol(SymbolReference sr)
        {
            if (CurrentMacro == null)
            {
                UserSymbolList.Add(sr);
            }
        }

        #region Pre-Processor Handling

        /// <summary>
        /// Handles one '#' line. Define, Redefine and Undef take effect only in live regions, while
        /// If, ElIf, Else and EndIf are tracked even in dead ones so the nesting stays balanced.
        /// The rest of the line is then discarded and, in the editor, a grey region is opened or
        /// closed when liveness changes.
        /// </summary>
        private void ReadPreproc()
        {
            Token tok;
            SymbolReference sr;
            LexModes OrigMode = Mode;
            // No user-symbol lookup happens while directive words are read, except where a call
            // below asks for a mode.
            Mode = LexModes.None;
            bool cond = false;

            bool CondStateWasTrue = CurrentHashIfState.HasFlag(HashIfState.On); // Used to detect line from non-comment to comment - so that a background highlight can be added to unseen text

            PreProcSymbol sym = GetPreProcSymbol();

            switch (sym)
            {
                case PreProcSymbol.Define:
                case PreProcSymbol.Redefine:
                    if (CurrentHashIfState.HasFlag(HashIfState.On))
                    {
                        // The name, the parameters and the body must all come from this line;
                        // reads past its end return '\0'.
                        RestrictToCurrentLine = true;
                        tok = MustHaveToken(TokType.MacroName, LexModes.DefineMacros);

                        sr = tok.SymbolRef;
                        sr.FlagAsDefinitionAndSetScope(null);

                        Dictionary<string, SymbolReference> paramList = TryForMacroParameterList(sr);

                        string body = ReadMacroBody();
                        sr.MacroDef = new MacroDefinition(this, sr, body, paramList);
                        // Releasing the restriction turns the pushed-back '\0' at the body's end
                        // back into '\n', so DiscardRestOfLine below still finds the line end.
                        RestrictToCurrentLine = false;
                        // Redefine behaves like Define here: a later definition replaces an
                        // earlier one.
                        if (!MacroNames.ContainsKey(sr.Identifier))
                            MacroNames.Add(sr.Identifier, sr);
                        else
                            MacroNames[sr.Identifier] = sr;
                    }
                    break;
                case PreProcSymbol.Undef:
                    if (CurrentHashIfState.HasFlag(HashIfState.On))
                    {
                        tok = MustHaveToken(TokType.MacroName, LexModes.DefineMacros);
                        sr = tok.SymbolRef;
                        // A name not currently defined gets a warning, but it is still marked as
                        // undefined below.
                        if (MacroNames.TryGetValue(sr.Identifier, out SymbolReference MacroDef) && MacroDef != null)
                            sr.Definition = MacroDef;
                        else
                            Warning("expected macro name", new Token(this));
                        // The key is kept with a null value rather than removed, so ReadWord
                        // treats the name as undefined.
                        MacroNames[sr.Identifier] = null;
                    }
                    break;
                case PreProcSymbol.If:
                    // The enclosing state is pushed. In a dead region the state stays dead without
                    // SeenOn and no condition is read, so neither this #If nor its #ElIf or #Else
                    // can turn on.
                    HashIfStack.Push(CurrentHashIfState);
                    if (CurrentHashIfState.HasFlag(HashIfState.On))
                    {
                        cond = ReadHashIfCondition();
                        if (cond)
                        {
                            CurrentHashIfState = HashIfState.On | HashIfState.SeenOn;
                        }
                        else
                        {
                            CurrentHashIfState = HashIfState.None;
                        }
                    }
                    break;
                // Once a branch of this #If has been taken, later #ElIf branches are switched off
                // without their condition being read; otherwise the condition decides. Under a
                // dead enclosing region nothing changes.
                case PreProcSymbol.ElIf:
                    if (HashIfStack.Count == 0)
                    {
                        NonFatalSyntaxError("#ElIf without #If", new Token(this, TokType.PreProc));
                    }
                    else
                    {
                        if (CurrentHashIfState.HasFlag(HashIfState.SeenElse))
                        {
                            NonFatalSyntaxError("#ElIf after #Else", new Token(this, TokType.PreProc));
                        }
                        if (HashIfStack.Peek().HasFlag(HashIfState.On))
                        {
                            if (CurrentHashIfState.HasFlag(HashIfState.SeenOn))
                            {
                                CurrentHashIfState &= ~HashIfState.On;
                            }
                            else
                            {
                                cond = ReadHashIfCondition();
                                if (cond)
                                {
                                    CurrentHashIfState = HashIfState.On | HashIfState.SeenOn;
                                }
                            }
                        }
                    }
                    break;
                case PreProcSymbol.Else:
                    // An #Else with no open #If is treated as having a live enclosing region.
                    if (HashIfStack.Count == 0)
                        NonFatalSyntaxError("#Else without #If", new Token(this, TokType.PreProc));
                    if (CurrentHashIfState.HasFlag(HashIfState.SeenElse))
                        NonFatalSyntaxError("Too many #Elses", new Token(this, TokType.PreProc));
                    // #Else turns on only when no earlier branch of this #If was taken and the
                    // enclosing region is live. SeenElse makes a later #ElIf or second #Else an
                    // error.
                    if (CurrentHashIfState.HasFlag(HashIfState.SeenOn))
                    {
                        CurrentHashIfState &= ~HashIfState.On;
                    }
                    else if (HashIfStack.Count == 0 || HashIfStack.Peek().HasFlag(HashIfState.On))
                    {
                        CurrentHashIfState |= HashIfState.On;
                    }
                    CurrentHashIfState |= HashIfState.SeenElse;
                    break;
                case PreProcSymbol.EndIf:
                    if (HashIfStack.Count == 0)
                    {
                        NonFatalSyntaxError("Unexpected #EndIf", new Token(this, TokType.PreProc));
                    }
                    else
                    {
                        // Popping restores the enclosing region's state.
                        CurrentHashIfState = HashIfStack.Pop();
                    }
                    break;
            }
            // Anything after the directive's operands, such as a trailing comment, is skipped
            // together with the newline.
            DiscardRestOfLine();
            Mode = OrigMode;
            // LineNumber is still the directive's line here, because the newline just read only
            // increments it on the next read. Going dead opens a region that starts on this line;
            // going live closes the last region on the line before.
            if (SourceCode.EditorForm != null)
                if(CondStateWasTrue != CurrentHashIfState.HasFlag (HashIfState.On ))
                {
                    if (CondStateWasTrue) StartHashIfRegion(SourceCode.EditorForm); else EndHashIfRregion(SourceCode.EditorForm);
                }
        }

        private void StartHashIfRegion(EditorForm EditForm)
        {
            EditForm.HashIfRegions.Add(new HashIfRegion(LineNumber, LineNumber, EditForm));
        }

        private void EndHashIfRregion(EditorForm EditForm)
        {
            if (EditForm.HashIfRegions.Count > 0)
                EditForm.HashIfRegions.Last().EndLine = LineNumber - 1;
        }

        /// <summary>
        /// Reads the word after '#' and logs a PreProc token with zero indent for it; an unknown or
        /// empty word is a fatal error.
        /// </summary>
        private PreProcSymbol GetPreProcSymbol()
        {
            SetTokenStart();
            string symbol = ReadIdentifier();
            if (VenomPreProcSymbols.TryGetValue(symbol, out PreProcSymbol type))
            {
                Token T = new Token(this, TokType.PreProc);
                T.Indent = new StructuralIndentation(0);
                SourceCode.TokenList.Add(T);
                return type;
            }
            else
            {
                FatalSyntaxError("expected preprocessor command", Token.FromLexState(this));
                return PreProcSymbol.None;
            }
        }

        /// <summary>
        /// Parses the rest of the line as an expression and folds it to a constant; only a nonzero
        /// integer counts as true, so '#If 2-2' is false. Text that does not parse, or does not
        /// fold to an int, gives an error and counts as false.
        /// </summary>
        private bool ReadHashIfCondition()
        {
            ParseNode cond = null;
            HashIfState savedState = CurrentHashIfState;
            // Marks the region live for the parser's reads, so that SkipNonCodeText does not
            // discard the condition as dead text.
            CurrentHashIfState = HashIfState.On;
            RestrictToCurrentLine = true;
            try
            {
                cond = MyParser.GetExpression();
            }
            catch (Exception)
            {
                ;
            }
            // The restriction and the saved state are restored whether or not the parse threw.
            RestrictToCurrentLine = false;
            CurrentHashIfState = savedState;
            cond = MyParser.EvaluateConstantExpression(cond);
            if (cond == null || !(cond.Value is int))
            {
                Token T = new Token(this, TokType.If);
                NonFatalSyntaxError("Expected integer constant", T);
                return false;
            }

            return ((int)cond.Value) != 0;
        }

        /// <summary>
        /// Reads '(' name, name ... ')' straight after the macro name. The '(' must follow with no
        /// space, so '#define F (x)' has no parameters and the body '(x)'. Parameters are numbered
        /// 0, 1, 2 in order and scoped to the macro.
        /// </summary>
        private Dictionary<string, SymbolReference> TryForMacroParameterList(SymbolReference macro)
        {
            if (ReadChar() != '(')
            {
                ReplaceChar();
                return null;
            }

            int argCount = 0;
            LexModes origMode = Mode;
            Mode = LexModes.DefineLocals;
            SymbolReference sr;

            Dictionary<string, SymbolReference> oldlocalNames = LocalNames;

            // A fresh dictionary, so parameters neither clash with nor get added to the current
            // procedure's locals; the old dictionary is put back after the list.
            Dictionary<string, SymbolReference> ret=LocalNames = new Dictionary<string, SymbolReference>();

            while (!TryForToken(TokType.Rpar))
            {
                MustHaveToken(TokType.LocalName);
                sr = LastToken.SymbolRef;
                sr.FlagAsDefinitionAndSetScope(null);
                sr.UsedAs = SymbolUsedAs.Parameter;
                sr.ReferenceNumber = argCount++;
                sr.Scope = macro;
                // Commas between parameters are optional.
                TryForToken(TokType.Comma);
            }
            Mode = origMode;
            LocalNames = oldlocalNames;
            return ret;
        }

        /// <summary>
        /// Skips leading blanks and collects the body up to the line end or an unquoted ';',
        /// keeping quoted text and backslash escapes whole, then pushes back the terminator.
        /// Example: for '#define A 1+2 ; sum' the body is '1+2' followed by two spaces, its own
        /// trailing blank and the appended one.
        /// </summary>
        private string ReadMacroBody()
        {
            StringBuilder charBuff = new StringBuilder();
            char ch;
            char quote = '\0';

            skipWhiteSpaceOnLine();

            // Marks the body's start, so the unbalanced-quote error below points there.
            SetTokenStart();

            do
            {
                ch = ReadChar();
                if (ch == '\0' || ch == '\n')
                {
                    break;
                }
                if (quote == '\0')
                {
                    if (ch == ';')
                    {
                        break;
                    }

                    if ("\"'".Contains(ch))
                        quote = ch;
                }
                else
                {
                    if (ch == '\\')
                    {
                        charBuff.Append(ch);
                        ch = ReadChar();
                    }
                    else if (ch == quote)
                        quote = '\0';
                }
                charBuff.Append(ch);
            } while (true);

            ReplaceChar();

            if (quote != '\0')
                NonFatalSyntaxError("Unbalanced quote in macro body", new Token(this));

            charBuff.Append(" ");    // tactical to prevent role-over of macro names.
            return charBuff.ToString();
        }

        /// <summary>
        /// Reads '(' and then comma-separated argument texts up to the matching ')', keeping
        /// spacing and nested brackets. Example: '(a, (b,c), "x,y")' yields 'a', ' (b,c)' and '
        /// "x,y"'; '()' yields no arguments; a missing '(' is an error with an empty list.
        /// </summary>
        internal List<string> ReadMacroArgs()
        {
            List<string> args = new List<string>();
            if (ReadChar() != '(')
            {
                NonFatalSyntaxError("Expected macro parameter list");
                return args;
            }
            while (true)
            {
                char ch = ReadChar();
                if (ch == ')')
                {
                    break;
                }
                else if (ch == '\0')
                {
                    break;
                }
                else
                    if (ch != ',') ReplaceChar();
                // The first argument's opening character was pushed back above; a separating comma
                // is dropped.
                args.Add(ReadMacroArgText());

            }

            return args;
        }

        /// <summary>
        /// Collects one argument up to a ',' or ')' at bracket depth 0 outside a string and pushes
        /// that stop character back; a line end or end of text also ends the argument.
        /// </summary>
        private string ReadMacroArgText()
        {
            StringBuilder charBuff = new StringBuilder();
            bool inStr = false;
            int nested = 0;

            while (true)
            {
                char ch = ReadChar();

                if (ch == '\n' || ch == '\0')
                    break;
                if (inStr)
                {
                    if (ch == '\\')
                    {
                        charBuff.Append(ch);
                        ch = ReadChar();
                    }
                    else if (ch == '"')
                        inStr = false;
                }
                else
                {
                    if (nested == 0 && (ch == ')' || ch == ','))
                    {
                        ReplaceChar();
                        break;
                    }
                    switch (ch)
                    {
                        case '(':
                            ++nested;
                            break;
                        case ')':
                            --nested;
                            break;
                        case '"':
                            inStr = true;
                            break;
                    }
                }

                charBuff.Append(ch);
            }
            return charBuff.ToString();
        }
        #endregion

        /// <summary>
        /// Consumes up to and including the newline, or to end of text.
        /// </summary>
        private void DiscardRestOfLine()
        {
            char ch;

            do
            {
                ch = ReadChar();
            } while (ch != '\n' && ch != '\0');
        }

        /// <summary>
        /// Consumes everything before the next live code character: comments, line breaks, blanks,
        /// directive lines and all text in dead #If regions. The stopping character, or '\0' at the
        /// end, is pushed back.
        /// </summary>
        private void SkipNonCodeText()
        {
            while (true)
            {
                char ch = ReadChar();

                if (ch == '\0')
                    break;

                if (ch == ';')
                {
                    // The offset of the ';' in Text; the comment text itself is skipped.
                    CommentPositions.Add(ReadPoint - 1);
                    DiscardRestOfLine(); // Skip comments our quickly!
                    continue;
                }
                if (ch == '\n')
                    continue;

                // A '#' starts a directive whenever OnlyWhiteSpaceSoFar is still set; only within
                // a dead region does it lose that role after other text on the line.
                if (ch == '#' && OnlyWhiteSpaceSoFar)
                {
                    ReadPreproc();
                }
                else
                if (char.IsWhiteSpace(ch))
                    continue;
                else if (CurrentHashIfState.HasFlag(HashIfState.On))
                    break;
                else
                    OnlyWhiteSpaceSoFar = false;
            }

            ReplaceChar();
        }

        private void skipWhiteSpaceOnLine()
        {
            while (true)
            {
                char ch = ReadChar();

                if (ch == '\0' || ch == '\n')
                    break;
                if (!char.IsWhiteSpace(ch))
                    break;
            }

            ReplaceChar();
        }

        /// <summary>
        /// Checks run in a fixed order: abort, open macro, end-of-line latch, pushback, pending
        /// line increment, end of text, then the fetch. A CRLF pair is folded into one '\n', and
        /// Column follows tabs and other characters.
        /// </summary>
        internal char ReadChar()
        {
            if (AbortFlag)
                ThrowAbortParsingException();
            char ch;

            if (CurrentMacro != null)
            {
                return CurrentMacro.ReadChar();
            }
            else if (AlwaysReadEOT)
                return '\0';

            // A pushback is served without touching the pending line increment, which waits for
            // the next real read.
            if (CharWasReplaced)
            {
                CharWasReplaced = false;
                return LastCharRead;  // Note: LastCharRead may not be what we expect at file end (see above)
            }

            if (NewLineFlag)
            {
                ++LineNumber;
                Column = InitialColumn;
                NewLineFlag = false;
            }

            if (ReadPoint >= TextLength)
            {
                ReadPoint = TextLength + 1; // to prevent re-reading the last character after an eltipsis "..." - lexer bug fix!
                LastCharRead = '\0';
                return '\0';
            }

            ch = Text[ReadPoint++];

            RealCharReadPoint = ReadPoint;

            // '\r\n' counts as one '\n' with ReadPoint advanced by two. A '\r' followed by
            // anything else gets a warning and the following character is returned in its place; a
            // '\r' at the very end reads as end of text.
            if (ch == '\r')
            {
                if (ReadPoint >= TextLength)
                {
                    LastCharRead = '\0';
                    return '\0';
                }
                ch = Text[ReadPoint++];
                if (ch != '\n')
                    LineEndingError(1);
            }

            switch (ch)
            {
                case '\t':
                    Column += TabWidth;
                    break;
                case '\n':
                    NewLineFlag = true;
                    OnlyWhiteSpaceSoFar = true;
                    Column++;
                    // Under the line restriction the newline itself comes back as '\0', and the
                    // latch makes every later read do the same.
                    if (RestrictToCurrentLine)
                    {
                        AlwaysReadEOT = true;
                        ch = '\0';
                    }
                    break;
                // Vertical tab and form feed leave Column unchanged.
                case '\v':
                case '\f':
                    break;
                // Only reached for a second '\r' straight after the first.
                case '\r':
                    LineEndingError(2);
                    break;
                default:
                    Column++;
                    break;
            }


            LastCharRead = ch;
            return ch;
        }

        /// <summary>
        /// The pushback goes to the open macro if there is one, otherwise to the one-character file
        /// pushback.
        /// </summary>
        internal void ReplaceChar()
        {
            if (CurrentMacro != null)
                CurrentMacro.ReplaceChar();
            else
                CharWasReplaced = true;
        }

        private void SyntaxError(string text, Token tok, SyntaxErrorClass.ErrorLevel level)
        {
            if ((LastErrorLine != tok.LineNumber) || // Only one message per line, 
            ((level > SyntaxErrorClass.ErrorLevel.Warning) && (SyntaxErrorList.Last().Level == SyntaxErrorClass.ErrorLevel.Warning)))
            // Except over-ride that for fatal errors when there is only a preceeding warning
            {
                LastErrorLine = tok.LineNumber;
                // An error inside a macro names the macro and closes it, so reading resumes from
                // the file.
                if (CurrentMacro != null)
                {
                    text += ", in macro " + CurrentMacro.Identifier;
                    CurrentMacro.Close();
                }
                SyntaxErrorClass SE = new SyntaxErrorClass(text, tok, level);
                SyntaxErrorList.Add(SE);
            }
            if (level == SyntaxErrorClass.ErrorLevel.Fatal)
            {
                throw new SyntaxErrorException();
            }
        }

        internal void FatalSyntaxError(string text, Token tok)
        {
            SyntaxError(text, tok, SyntaxErrorClass.ErrorLevel.Fatal);
        }

        /// <summary>
        /// The overloads without a token argument point the error at LastToken.
        /// </summary>
        internal void FatalSyntaxError(string text)
        {
            SyntaxError(text, LastToken, SyntaxErrorClass.ErrorLevel.Fatal);
        }

        internal void NonFatalSyntaxError(string text)
        {
            SyntaxError(text, LastToken, SyntaxErrorClass.ErrorLevel.NonFatal);
        }

        internal void NonFatalSyntaxError(string text, Token tok)
        {
            SyntaxError(text, tok, SyntaxErrorClass.ErrorLevel.NonFatal);
        }

        internal void Warning(string text, Token tok)
        {
            SyntaxError(text, tok, SyntaxErrorClass.ErrorLevel.Warning);
        }

        internal void Warning(string text)
        {
            SyntaxError(text, LastToken, SyntaxErrorClass.ErrorLevel.Warning);
        }

        /// <summary>
        /// True for keywords and native class names only; native messages do not count.
        /// </summary>
        internal bool IsVenomKeyword(string symbol)
        {
            if (Keywords.ContainsKey(symbol))
                return true;
            else
            if (VenomClasses.ContainsKey(symbol))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Skips raw text up to and including a terminator that starts a line. With no terminator
        /// given, 'textblock end' is matched ignoring case. Example: a match at index 150 sets the
        /// end at 165, just past the 15-character search string. A match at index 0, or none at
        /// all, reads to the end of Text.
        /// </summary>
        internal void ReadUntilTextBlockTermination(string terminationString)
        {
            string searchStr;
            StringComparison strComp;

            if (terminationString == null)
            {
                searchStr = "\r\ntextblock end";
                strComp = StringComparison.CurrentCultureIgnoreCase;
            }
            else
            {
                searchStr = "\r\n" + terminationString;
                strComp = StringComparison.CurrentCulture;
            }

            int end = Text.Length;

            if (ReadPoint < end)
            {
                end = Text.IndexOf(searchStr, ReadPoint, strComp);
                if (end > 0)
                    end += searchStr.Length;
                else
                    end = Text.Length;

            }
            // Reading through ReadChar keeps the line and column counts right across the skipped
            // block.
            while (ReadPoint < end)
                ReadChar();
        }

        /// <summary>
        /// Builds the autocompletion list. A definition site gets nothing unless it is a method; a
        /// directive context gets directive names only. Otherwise keywords, native classes and
        /// system messages are offered unless a late-bound message or method definition is being
        /// typed, user symbols are always added, and native messages are added for late-bound,
        /// method-definition or context-free positions.
        /// </summary>
        internal List<SymbolReference> MatchingSymbols(AutoCompletionContext context)
        {
            if (context.IsDefinition && context.IncompleteSymbol.UsedAs != SymbolUsedAs.Method) return new List<SymbolReference>();

            Dictionary<string, SymbolReference> result = new Dictionary<string, SymbolReference>();

            if (context.PreProcessorContext)
            {
                result.AddMatchingVenomItems(VenomPreProcSymbols, SymbolUsedAs.PreProcessor, context);

            }
            else
            {
                if ((!context.LateBoundMessage && !context.IsMethodDefinition) || context.NoSymbolContext)

                {
                    result.AddMatchingVenomItems(Keywords, SymbolUsedAs.VenomKeyWord, context);
                    result.AddMatchingVenomItems(VenomClasses, SymbolUsedAs.VenomClass, context);
                    result.AddMatchingVenomItems(SystemImpliedMessages, SymbolUsedAs.SystemImpliedMessage, context);
                }

                AddMatchingUserSymbols(result, context);

                if (context.LateBoundMessage || context.NoSymbolContext || context.IsMethodDefinition)
                {
                    result.AddMatchingVenomItems(VenomMessages, SymbolUsedAs.VenomMessage, context);
                }
            }

            // The result is sorted by identifier.
            return result.Values.OrderBy(sr => sr.Identifier).ToList();
        }

        /// <summary>
        /// Offers only definitions, never the symbol being typed. After a late-bound send only
        /// members with access of at least Public are offered; elsewhere a symbol must also be in
        /// scope.
        /// </summary>
        private void AddMatchingUserSymbols(Dictionary<string, SymbolReference> dic, AutoCompletionContext context)
        {
            string IncompleteWord = context.IncompleteWord;
            SymbolReference IncompleteSymbol = context.IncompleteSymbol;
            bool WithinWords = context.MatchWithinWords;
            SymbolReference CurrentClass = context.CurrentClass;
            SymbolReference CurrentProcedure = context.CurrentProcedure;

            foreach (SymbolReference sr in UserSymbolList)
            {
                if (sr.IsTheDefinition())
                {
                    if (sr == IncompleteSymbol) continue;
                    if (context.LateBoundMessage)
                    {
                        if (sr.TokenType == TokType.MemberName && sr.AccessModifier >= MemberAccessModifier.Public && sr.Identifier.AutoCompleteMatch(IncompleteWord, WithinWords)) dic.AddIfNotPresent(sr);
                    }
                    else
                    {
                        bool ScopeIsOK = true;
                        // A symbol with no scope is visible everywhere. A scoped one is visible in
                        // its own procedure or class, or in a class that inherits its class when
                        // its access is above Protected.
                        if (sr.Scope != null)
                        {
                            ScopeIsOK = false;
                            if (sr.Scope == CurrentProcedure)
                                ScopeIsOK = true;
                            else if (sr.Scope == CurrentClass)
                                ScopeIsOK = true;
                            else if (CurrentClass != null && sr.AccessModifier > MemberAccessModifier.Protected && sr.Scope.UsedAs == SymbolUsedAs.Class && CurrentClass.Inherits(sr.Scope))
                                ScopeIsOK = true;
                        }

                        if (ScopeIsOK && sr.Identifier.AutoCompleteMatch(IncompleteWord, WithinWords)) dic.AddIfNotPresent(sr);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites a typed word in its canonical spelling: a keyword's text, a native class or
        /// native message name, or else the spelling of the user definition it refers to. A local
        /// with a definition is not matched against native messages.
        /// </summary>
        internal void AutoCase(Range wordRange, EditorForm ef)
        {
            TokType type;
            if (wordRange == null) return;

            Scintilla scintilla = ef.Editor;

            SymbolReference sr;

            VenomNativeName VMN;
            string DefinitionText;

            sr = ef.sourceCode.SymbolAt(wordRange.Start);

            if (sr != null && sr.Definition == sr) return;  // don't autocase the definition!

            if (Keywords.TryGetValue(wordRange.Text, out type))
            {
                DefinitionText = type.ToText();
                autoCaseReplaceText(wordRange, scintilla, DefinitionText);
            }
            else if (VenomClasses.TryGetValue(wordRange.Text, out VMN))
            {
                DefinitionText = VMN.ToString();
                autoCaseReplaceText(wordRange, scintilla, DefinitionText);
            }
            else
            {
                if (!(sr != null && sr.Definition != null && sr.TokenType == TokType.LocalName)) // Locals shadow Messages
                    if (VenomMessages.TryGetValue(wordRange.Text, out VMN))
                    {
                        DefinitionText = VMN.ToString();
                        autoCaseReplaceText(wordRange, scintilla, DefinitionText);
                        return;
                    }

                if ((sr != null) && (sr.Definition != null))
                {
                    DefinitionText = sr.Definition.Identifier;
                    // The word is replaced only when the lengths match, so the edit is a change of
                    // case alone.
                    if (wordRange.Length == DefinitionText.Length)
                    {
                        autoCaseReplaceText(wordRange, scintilla, DefinitionText);
                    }
                }
            }
        }

        /// <summary>
        /// Edits only when the spelling differs, then moves the caret to the end of the word.
        /// </summary>
        private static void autoCaseReplaceText(Range wordRange, Scintilla scintilla, string DefinitionText)
        {
            if (DefinitionText != wordRange.Text)
            {
                wordRange.Text = DefinitionText;
                scintilla.GotoPosition(wordRange.End);
            }
        }


        /// <summary>
        /// Null both for unknown names and for names declared but not yet defined.
        /// </summary>
        internal SymbolReference GlobalSymbol(string name)
        {
            if (GlobalNames.TryGetValue(name, out SymbolReference symbol))
                return symbol;
            else
                return null;
        }

        /// <summary>
        /// Thrown as a plain Exception rather than a SyntaxErrorException.
        /// </summary>
        private static void ThrowAbortParsingException()
        {
            throw new Exception("Parsing aborted!");
        }

        /// <summary>
        /// Warning is the lowest level; every higher level is counted as an error below.
        /// </summary>
        internal int SyntaxWarningsCount()
        {
            return SyntaxErrorList.Count(x => x.Level == SyntaxErrorClass.ErrorLevel.Warning);
        }
        internal int SyntaxErrorsCount()
        {
            return SyntaxErrorList.Count(x => x.Level > SyntaxErrorClass.ErrorLevel.Warning);
        }

        /// <summary>
        /// Each line starting with '[C', '[M' or '[S' begins the class, message or system-implied
        /// section and restarts the id at 0. Each line whose first character can start an
        /// identifier is a name, numbered in its section. Example: '[C', 'Foo', 'Bar' give Foo id 0
        /// and Bar id 1. Names before any header use up ids but are not stored, and a repeated name
        /// within a section makes Add throw.
        /// </summary>
        private void AddVenomNativeNames()
        {
            VenomClasses = new Dictionary<string, VenomNativeName>(StringComparer.OrdinalIgnoreCase);
            VenomMessages = new Dictionary<string, VenomNativeName>(StringComparer.OrdinalIgnoreCase);
            SystemImpliedMessages = new Dictionary<string, VenomNativeName>(StringComparer.OrdinalIgnoreCase);

            using (StreamReader sr = new StreamReader(venomNativeNamesFile))
            {
                VenomNativeName.Type type = VenomNativeName.Type.None;
                int nativeID = 0;

                while (true)
                {
                    string line = sr.ReadLine();
                    if (line == null)
                        break;

                    if (line.Length > 0)
                    {
                        if (line[0].IsVenomIdStart())
                        {
                            VenomNativeName nativeName = new VenomNativeName(line, nativeID++, type);

                            if (type == VenomNativeName.Type.MessageName)
                            {
                                VenomMessages.Add(line, nativeName);
                            }
                            else if (type == VenomNativeName.Type.ClassName)
                            {
                                VenomClasses.Add(line, nativeName);
                            }
                            else if (type == VenomNativeName.Type.SystemImpliedMessage)
                            {
                                SystemImpliedMessages.Add(line, nativeName);
                            }
                        }
                        else
                        {
                            if (line.StartsWith("[C"))
                            {
                                type = VenomNativeName.Type.ClassName;
                                nativeID = 0;
                            }
                            else if (line.StartsWith("[M"))
                            {
                                type = VenomNativeName.Type.MessageName;
                                nativeID = 0;
                            }
                            else if (line.StartsWith("[S"))
                            {
                                type = VenomNativeName.Type.SystemImpliedMessage;
                                nativeID = 0;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// The seven directive names, matched without regard to case.
        /// </summary>
        private void AddPreProcSymbols()
        {
            VenomPreProcSymbols = new Dictionary<string, PreProcSymbol>(StringComparer.OrdinalIgnoreCase);
            VenomPreProcSymbols.Add("Define", PreProcSymbol.Define);
            VenomPreProcSymbols.Add("Redefine", PreProcSymbol.Redefine);
            VenomPreProcSymbols.Add("Undef", PreProcSymbol.Undef);
            VenomPreProcSymbols.Add("If", PreProcSymbol.If);
            VenomPreProcSymbols.Add("Else", PreProcSymbol.Else);
            VenomPreProcSymbols.Add("ElIf", PreProcSymbol.ElIf);
            VenomPreProcSymbols.Add("EndIf", PreProcSymbol.EndIf);
        }

        /// <summary>
        /// Fills the keyword table with a base set, then adds further words when the project's
        /// version value reaches each threshold below. Note that 'Int', 'Float' and 'Global' map to
        /// the _Keyword token types.
        /// </summary>
        private void AddVenomKeywords()
        {
            Keywords = new Dictionary<string, TokType>(StringComparer.OrdinalIgnoreCase);
            Keywords.Add("To", TokType.To);
            Keywords.Add("Local", TokType.Local);
            Keywords.Add("Return", TokType.Return);
            Keywords.Add("End", TokType.End);
            Keywords.Add("Inv", TokType.Inv);
            Keywords.Add("Div", TokType.Div);
            Keywords.Add("Mod", TokType.Mod);
            Keywords.Add("Try", TokType.Try);
            Keywords.Add("Catch", TokType.Catch);
            Keywords.Add("If", TokType.If);
            Keywords.Add("While", TokType.While);
            Keywords.Add("Repeat", TokType.Repeat);
            Keywords.Add("Every", TokType.Every);
            Keywords.Add("Else", TokType.Else);
            Keywords.Add("Start", TokType.Start);
            Keywords.Add("And", TokType.And);
            Keywords.Add("Or", TokType.Or);
            Keywords.Add("Eor", TokType.Eor);
            Keywords.Add("CLS", TokType.CLS);
            Keywords.Add("CR", TokType.CR);
            Keywords.Add("BS", TokType.BS);
            Keywords.Add("GotoXY", TokType.GotoXY);
            Keywords.Add("Beep", TokType.Beep);
            Keywords.Add("Chr", TokType.Chr);
            Keywords.Add("List", TokType.List);
            Keywords.Add("Delete", TokType.Delete);
            Keywords.Add("Font", TokType.Font);
            Keywords.Add("All", TokType.All);
            Keywords.Add("Task", TokType.Task);
            Keywords.Add("Word", TokType.Word);
            Keywords.Add("Make", TokType.Make);
            Keywords.Add("Exit", TokType.Exit);
            Keywords.Add("Print", TokType.Print);
            Keywords.Add("Forever", TokType.Forever);
            Keywords.Add("Index", TokType.Index);
            Keywords.Add("Index0", TokType.Index0);
            Keywords.Add("True", TokType.True);
            Keywords.Add("False", TokType.False);
            Keywords.Add("Nil", TokType.Nil);
            Keywords.Add("Stop", TokType.Stop);
            Keywords.Add("Case", TokType.Case);
            Keywords.Add("Wait", TokType.Wait);
            Keywords.Add("Await", TokType.Await);
            Keywords.Add("Select", TokType.Select);
            Keywords.Add("Call", TokType.Call);
            Keywords.Add("Help", TokType.Help);
            Keywords.Add("Left", TokType.Left);
            Keywords.Add("Right", TokType.Right);
            Keywords.Add("Centre", TokType.Centre);
            Keywords.Add("Justified", TokType.Justified);
            Keywords.Add("Home", TokType.Home);
            Keywords.Add("Swap", TokType.Swap);
            Keywords.Add("Then", TokType.Then);
            Keywords.Add("Abs", TokType.Abs);
            Keywords.Add("Int", TokType.Int_Keyword);
            Keywords.Add("Float", TokType.Float_Keyword);
            Keywords.Add("As", TokType.As);
            Keywords.Add("New", TokType.New);
            Keywords.Add("Do", TokType.Do);
            Keywords.Add("Until", TokType.Until);
            Keywords.Add("Any", TokType.Any);
            Keywords.Add("Break", TokType.Break);
            Keywords.Add("Sqrt", TokType.Sqrt);
            Keywords.Add("Exp", TokType.Exp);
            Keywords.Add("Log", TokType.Log);
            Keywords.Add("Sin", TokType.Sin);
            Keywords.Add("Cos", TokType.Cos);
            Keywords.Add("Tan", TokType.Tan);
            Keywords.Add("Asin", TokType.Asin);
            Keywords.Add("Acos", TokType.Acos);
            Keywords.Add("Atan", TokType.Atan);
            Keywords.Add("Nop", TokType.Nop);
            Keywords.Add("Typeof", TokType.Typeof);
            Keywords.Add("Is", TokType.Is);
            Keywords.Add("Autodestruct", TokType.Autodestruct);
            Keywords.Add("AndAlso", TokType.AndAlso);
            Keywords.Add("OrElse", TokType.OrElse);
            Keywords.Add("IsFalse", TokType.IsFalse);
            Keywords.Add("Htab", TokType.Htab);
            Keywords.Add("Vtab", TokType.Vtab);
            Keywords.Add("This", TokType.This);
            Keywords.Add("ParamCount", TokType.ParamCount);
            Keywords.Add("TextBlock", TokType.TextBlock);
            Keywords.Add("Assignment", TokType.Assignment);
            Keywords.Add("Global", TokType.Global_Keyword);
            Keywords.Add("Unsigned", TokType.Unsigned);
            Keywords.Add("Char", TokType.Char);

            // Venom 2.0 Additional Keywords
            if (VenomVersion >= 20130312)
            {
                // The table is built once per lexer, so these conditional words reflect the
                // project version at construction time.
                Keywords.Add("Has", TokType.Has);
            }
            if (VenomVersion >= 20150318)
            {
                Keywords.Add("Parameter", TokType.Parameter);
            }
            if (VenomVersion >= 20150901)
            {
                Keywords.Add("Derived", TokType.Derived);
                Keywords.Add("Base", TokType.Base);
                Keywords.Add("Private", TokType.Private);
                Keywords.Add("Public", TokType.Public);
                Keywords.Add("Protected", TokType.Protected);
            }

        }

        /// <summary>
        /// The length runs from the token start to the last fetched character, less one while a
        /// character is pushed back. Example: for 'abc ' at offset 0 the space is read and pushed
        /// back, giving 4 - 0 - 1 = 3.
        /// </summary>
        internal int CurrentTokenLength()
        {
            int result = RealCharReadPoint - TokenStartPosition;
            if (CharWasReplaced) --result; // accounts for the push back above - when not at the end of file
            return result;
        }

        /// <summary>
        /// Type 1 is a '\r' without '\n' and type 2 a doubled '\r'. The token start is moved to the
        /// current position so the warning points at it.
        /// </summary>
        private void LineEndingError(int type)
        {
            SetTokenStart();
            string suffix = "";
            switch (type)
            {
                case 1:
                    suffix = ": \\r without \\n";
                    break;
                case 2:
                    suffix = ": multiple \\r's";
                    break;
            }
            Warning("Bad line ending" + suffix, new Token(this));
        }

        /// <summary>
        /// Sets the flag that makes the next ReadChar or GetToken throw and end the parse.
        /// </summary>
        internal void Abort()
        {
            AbortFlag = true;
        }

        /// <summary>
        /// Releases any line restriction still in force, for example one left set when a syntax
        /// error thrown while reading a #Define line unwound past the code that clears it.
        /// </summary>
        internal void ResetForNextTopLevelItem()
        {
            RestrictToCurrentLine = false;
        }
        /// <summary>
        /// Combines the file path and read offset, so two calls give equal values while both are
        /// unchanged and different values once reading moves on.
        /// </summary>
        internal int ActivityHash()
        {
            if (SourceCode == null) return 0;
            return (SourceCode.FilePathName + ReadPoint.ToString()).GetHashCode();
        }

        /// <summary>
        /// Loops reading and pushing back the same character, returning only by an exception, such
        /// as the one ReadChar throws once AbortFlag is set.
        /// </summary>
        internal void Stall()
        {
            do
            {
                ReadChar();
                ReplaceChar();
            } while (true);
        }

        /// <summary>
        /// Returns copies of the table keys, so callers cannot change the tables through them.
        /// </summary>
        internal string[] KeywordList()
        {
            return Keywords.Keys.ToArray();
        }

        internal string[] ClassList()
        {
            return VenomClasses.Keys.ToArray();
        }

        internal string[] MessageList()
        {
            return VenomMessages.Keys.ToArray();
        }

        internal string[] PreprocList()
        {
            return VenomPreProcSymbols.Keys.ToArray();
        }
    }
}
