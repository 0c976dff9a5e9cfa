/*
 * Parses venom source text into symbol data and layout indentation for the editor, and carries on
 * past syntax errors instead of stopping. Parse gives the text to the lexer and then calls
 * ParseTopLevelItem over and over. That method sends each item to the procedure, class, array or
 * text-block parser, and these descend through GetStatement, GetExpression, GetPrePostFix and
 * GetFactor, all reading from the one shared Lex. Parser and lexer share changing state, such as
 * lexer Mode, NextTokenIsStrict, CurrentClassRef, CurrentProcRef, IndentLevel and LoopNestLevel,
 * so methods that switch a mode or scope put it back before returning. Once parsing is done, the
 * lookup methods search Lex.UserSymbolList to answer definition and reference queries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>A parser for the BASIC-like venom language.</summary>
    internal class VenomParser
    {
        #region " ---- Stuff ---- "

        /// <summary>
        /// The single lexer this parser reads tokens from. Much of the parsing state lives on it:
        /// Mode, CurrentClassRef, CurrentProcRef, LastToken and the symbol list.
        /// </summary>
        internal VenomLexer Lex;

        /// <summary>
        /// Cleared by Reset. It is volatile, so a read on another thread sees the latest write
        /// without a lock.
        /// </summary>
        internal volatile bool SymbolDbValid;
        /// <summary>
        /// How many loops enclose the statement being parsed. Break, Index and Index0 report an
        /// error when it is zero. ParseProcedure sets it back to 0 at the start of every procedure.
        /// </summary>
        private int LoopNestLevel;
        /// <summary>
        /// Structural indentation depth, written onto End and Ket tokens as StructuralIndentation.
        /// It is 0 at top level and 1 inside a class body, and it rises by one for each procedure,
        /// block or indented statement being parsed.
        /// </summary>
        internal int IndentLevel;

        #endregion

        #region " ---- Neutral ---- "

        /// <summary>Initialise the parser and lexer.</summary>
        internal VenomParser()
        {
            // Lexer and parser are paired: the lexer is given this parser instance, and Reset
            // resets the two together.
            this.Lex = new VenomLexer(this);
        }

        /// <summary>Reset the parser.</summary>
        internal void Reset()
        {
            // Parser counters are cleared first and then the lexer, so the next Parse starts at
            // indent 0 with no loop nesting.
            this.SymbolDbValid = false;
            this.LoopNestLevel = 0;
            this.IndentLevel = 0;
            this.Lex.Reset();
        }

        /// <summary>try to get whole of sourceCode to parse</summary>
        /// <param name="sourceCode"></param>
        internal void Parse(SourceCode sourceCode)
        {
            // The text is loaded before anything else because every later step reads its tokens
            // from it.
            this.Lex.SetText(sourceCode);
            // Parses one top-level item per pass. A SyntaxErrorException from any depth below is
            // caught here, the lexer skips ahead to the next item start, and the loop goes on, so
            // one broken procedure does not hide errors later in the text. The loop ends only when
            // ParseTopLevelItem returns false at EndOfText.
            while (true)
                try
                {

                    if (!this.ParseTopLevelItem())
                        break;

                }
                catch (SyntaxErrorException)
                {
                    this.ReSyncWithToplevelItems();
                }

            // Runs once after all items, whether or not any errors were recovered from.
            this.Lex.FinalisingChecks();
        }

        /// <summary>Parse a top level item.</summary>
        /// <returns>False once the end of sourceCode is reached.</returns>
        private bool ParseTopLevelItem()
        {
            // Per-item lexer state is reset at the start of every item, including the first item
            // after error recovery.
            this.Lex.ResetForNextTopLevelItem();

            // Local to this call, and the call returns after each procedure, class, array or text
            // block. The warning is therefore given once for each run of consecutive unenclosed
            // statements.
            bool GlobalCodeWarningGiven = false;
            // Position of the last token handed back to the lexer. It stops the same token from
            // being handed back twice in a row.
            int lastCodePosition = -1;

            this.Lex.Mode = LexModes.ProcedureBody;
            while (true)
            {
                // Closes any procedure whose parse was cut short, using the current line as the
                // end of its body.
                this.CheckForOpenProcedureScope();
                this.IndentLevel = 0;

                // Only accept Venom command's after starting-text ($)
                this.Lex.NextTokenIsStrict = true;
                Token tok = this.Lex.GetToken();
                switch (tok.Type)
                {
                    case TokType.EndOfText: // the sourceCode is finished.
                        return false;

                    case TokType.To:        // procedure
                        this.ParseProcedure(false, MemberAccessModifier.None);
                        return true;

                    case TokType.TextBlock: //  Parse first line of a message/text field
                        this.ParseTextBlock();
                        return true;

                    // A built-in name starts an item only when it is the Class or Array name. Any
                    // other built-in name is consumed and the loop reads on.
                    case TokType.VenomClass:
                        if (((VenomNativeName)tok.Value).isName == VenomNativeName.IsName.Class)
                        {
                            this.ParseClass();
                            return true;
                        }
                        else if (((VenomNativeName)tok.Value).isName == VenomNativeName.IsName.Array)
                        {
                            this.ParseArray();
                            return true;
                        }
                        break;

                    // A stray End is reported, and parsing continues with the next token.
                    case TokType.End:		// Not mentioned in Basic-Manual.pdf.
                        this.Lex.NonFatalSyntaxError("Unexpected 'End'");
                        break;

                    default:		        // Global code to run at download

                        // If the loop meets the token at the same position again, it is not handed
                        // back a second time, so GetStatement starts from the token after it and
                        // the loop cannot spin on one token. Example: a token at position 40 is
                        // handed back once; if the next pass reads position 40 again, it is passed
                        // over.
                        if (lastCodePosition != tok.Position)
                        {
                            this.Lex.ReplaceToken();
                            lastCodePosition = tok.Position;
                        }

                        // Unenclosed statements are parsed in this same loop without returning,
                        // until a top-level keyword or the end of the text appears.
                        this.GetStatement();
                        if (!GlobalCodeWarningGiven)
                        {
                            this.Lex.Warning("Unenclosed code will execute during download", tok);
                            GlobalCodeWarningGiven = true;
                            continue;
                        }

                        continue;
                }
            }
        }

        /// <summary>Procedures being syntax-checked as editor list are terminated when a new one is found.</summary>
        private void CheckForOpenProcedureScope()
        {
            // CurrentProcRef is still set here when ParseProcedure was cut short before it cleared
            // the reference, for instance by an exception.
            if (this.Lex.CurrentProcRef != null)
            {
                this.Lex.CurrentProcRef.SetEndOfBody(this.Lex.LineNumber);
                this.Lex.CurrentProcRef = null;
            }
        }

        /// <summary>Lose stream synchronisation after syntax error. Attempt rescue at sourceCode level definitions.</summary>
        private void ReSyncWithToplevelItems()
        {
            // Skipping reads tokens in Mode None. Each later parse step sets the mode it needs
            // itself.
            this.Lex.Mode = LexModes.None;
            try
            {
                while (true)
                {
                    Token tok = this.Lex.GetToken();
                    if (tok.Type == TokType.EndOfText)
                        return;

                    // An End closes the broken item. It is consumed and marked with indent 0, so
                    // the next item starts after it.
                    if (tok.Type == TokType.End)
                    {
                        tok.Indent = new StructuralIndentation(0);
                        return;
                    }

                    // A token that starts a new item is handed back, so ParseTopLevelItem reads it
                    // first.
                    if (this.IsTopLevelItem(tok))
                    {
                        this.Lex.ReplaceToken();
                        return;
                    }
                }
            }
            catch (SyntaxErrorException) { }
        }

        /// <summary>Check whether a token starts a sourceCode level item.</summary>
        /// <param name="tok">token to check</param>
        /// <returns>True for a top level item</returns>
		private bool IsTopLevelItem(Token tok)
        {
            // Must accept the same tokens that ParseTopLevelItem dispatches on. Otherwise recovery
            // could stop at tokens the main loop then treats as unenclosed code, or skip past real
            // items.
            switch (tok.Type)
            {
                case TokType.To:                    // Fn
                case TokType.TextBlock:     // message
                    return true;

                case TokType.VenomClass:
                    VenomNativeName nName = (VenomNativeName)tok.Value;
                    return nName.isName == VenomNativeName.IsName.Class || nName.isName == VenomNativeName.IsName.Array;
            }
            return false;
        }

        /// <summary>Used to resume parsing after an error reported.</summary>
		private void ReadUntilNextEndToken()
        {
            // Used after an error inside a class method. Tokens are consumed up to and including
            // the next End, or until EndOfText. Any exception while reading is swallowed, and
            // reading continues.
            this.Lex.Mode = LexModes.None;
            while (true)
                try
                {
                    Token tok = this.Lex.GetToken();
                    if (tok.Type == TokType.End)
                        return;
                    if (tok.Type == TokType.EndOfText)
                        return;
                }
                catch { }
        }

		internal void ShowSymbols()
        {
            // Output goes through Debug.WriteLine, so it appears only in builds with DEBUG
            // defined.
            Debug.WriteLine("\n*** Symbols: ***");
            foreach (SymbolReference sr in this.Lex.UserSymbolList)
                Debug.WriteLine(sr);
        }

        #endregion

        #region " ---- Classes ---- "

        /// <summary>Parse a class definition.</summary>
        private void ParseClass()
        {
            // The class layout accepted is: name, an optional ': BaseName', an optional Global
            // list of names, then members and methods up to End. NewClass runs before any token of
            // the class is read.
            this.Lex.NewClass();

            this.IndentLevel = 1; // indenting after 'End'

            this.Lex.Mode = LexModes.SeeAndDefineGlobals;
            // The class name must be a global name. Its symbol becomes a global-scope definition
            // and CurrentClassRef, which member and method parsing depend on until it is cleared
            // at the end.
            Token tok = this.Lex.MustHaveToken(TokType.GlobalName);
            SymbolReference cNameRef = tok.SymbolRef;
            cNameRef.FlagAsDefinitionAndSetScope(null);
            this.Lex.SetGlobalDefinition(cNameRef, SymbolUsedAs.Class);
            this.Lex.CurrentClassRef = cNameRef;
            // New class data is created on every parse of the class. The base class is filled in
            // below, and the constructor by ParseProcedure.
            cNameRef.ClassData = new VenomClassData();

            // The name after the colon is resolved through its Definition. Example: 'Class Dog :
            // Dog' is reported as self-inheritance, and a base name with no definition as
            // 'Undefined Class'. In both cases BaseClassRef stays null, so Base messages in this
            // class go to BaseGoesToClassDefault.
            if (this.Lex.TryForToken(TokType.Colon, LexModes.DefineMembers))
            {
                this.Lex.MustHaveToken(TokType.GlobalName);
                SymbolReference baseName = this.Lex.LastToken.SymbolRef;
                baseName.UsedHereFor = SymbolUsedFor.Inheritance;
                SymbolReference baseCSR = baseName.Definition;
                if (baseCSR == null) this.Lex.NonFatalSyntaxError("Undefined Class");
                else if (baseCSR == cNameRef) this.Lex.NonFatalSyntaxError("Class can't Inherit itself");
                else cNameRef.ClassData.BaseClassRef = baseCSR;
            }

            this.Lex.NextTokenIsStrict = true;
            // Class-level globals are one or more global names separated by commas, each read in
            // ClassGlobalDeclaration mode.
            if (this.Lex.TryForToken(TokType.Global_Keyword, LexModes.DefineMembers))
            {
                do
                {
                    this.Lex.MustHaveToken(TokType.GlobalName, LexModes.ClassGlobalDeclaration);
                } while (this.Lex.TryForToken(TokType.Comma, LexModes.DefineMembers));
            }

            // Each pass resets indent, mode and strictness, because parsing a member or method may
            // leave them changed.
            while (true)
            {
                this.IndentLevel = 1;
                this.Lex.Mode = LexModes.DefineMembers;
                this.Lex.NextTokenIsStrict = true;
                Token memberTok = this.Lex.GetToken();
                TokType tokType = memberTok.Type;

                // End closes the class at indent 0. Reaching the end of the text instead is
                // reported, but the class is still finished normally.
                if (tokType == TokType.End)
                {
                    memberTok.Indent = new StructuralIndentation(0);
                    break;
                }
                if (tokType == TokType.EndOfText)
                {
                    this.Lex.NonFatalSyntaxError("Missing End to Class " + cNameRef.Identifier);
                    break;
                }

                // Errors inside one member are caught here, so the loop goes on to the next member
                // instead of abandoning the whole class.
                try
                {
                    this.CheckForOpenProcedureScope();
                    // An access modifier is optional. Without one the member is Public and the
                    // current token is already To or the member name; with one, the next token is
                    // read as the kind. Example: 'Private To Speak' reads Private and then To.
                    MemberAccessModifier tokAccessibility = GetAccessibility(tokType);

                    if (tokAccessibility == MemberAccessModifier.None)
                        tokAccessibility = MemberAccessModifier.Public;
                    else
                        tokType = this.Lex.GetToken().Type;

                    switch (tokType)
                    {
                        case TokType.To:	// method
                            // A method with a syntax error is skipped up to its End, so the
                            // remaining members of the class are still parsed.
                            try
                            { this.ParseProcedure(true, tokAccessibility); }
                            catch (SyntaxErrorException) { this.ReadUntilNextEndToken(); }
                            break;

                        case TokType.MemberName:
                            this.ParseMember(tokAccessibility);
                            break;

                        default:
                            this.Lex.NonFatalSyntaxError("Expected member or method");
                            break;
                    }
                }
                catch (SyntaxErrorException) { }
            }

            cNameRef.LinesLong = this.Lex.LastToken.LineNumber - tok.LineNumber + 1;
            this.Lex.CurrentClassRef = null;
        }

        /// <summary>
        /// Maps Private, Public and Protected to their modifiers. Any other token gives None, which
        /// ParseClass reads as 'no modifier present'.
        /// </summary>
        private static MemberAccessModifier GetAccessibility(TokType tokenType)
        {
            MemberAccessModifier tokAccessibility = MemberAccessModifier.None;
            switch (tokenType)
            {
                case TokType.Private:
                    tokAccessibility = MemberAccessModifier.Private;
                    break;
                case TokType.Public:
                    tokAccessibility = MemberAccessModifier.Public;
                    break;
                case TokType.Protected:
                    tokAccessibility = MemberAccessModifier.Protected;
                    break;
            }
            return tokAccessibility;
        }

        /// <summary>Parse a member definition for class, that has been detected by caller.</summary>
        /// <param name="accessibility"></param>
        private void ParseMember(MemberAccessModifier accessibility)
        {
            // ParseClass has just read the member name, so LastToken is that name.
            SymbolReference memberNameRef = this.Lex.LastToken.SymbolRef;
            memberNameRef.UsedAs = SymbolUsedAs.Member;
            memberNameRef.AccessModifier = accessibility;

            // CurrentClassRef is set here, because ParseMember is called only from inside
            // ParseClass's member loop.
            SymbolReference baseCSR = this.Lex.CurrentClassRef.ClassData.BaseClassRef;
            if (baseCSR != null)
            {
                // Overriding is allowed; it only draws a warning.
                if (baseCSR.HasOrInheritsMember(memberNameRef.Identifier))
                    this.Lex.Warning("Member overrides member/method in base class");
            }

            // member typing, venom is strung - so any instance can be assigned to a member
            Token tok = this.Lex.GetToken();
            // One type word must follow the name. Int may carry an integer constant, New needs a
            // built-in class name and optional arguments, and Float, Any or a built-in name stand
            // alone. Anything else goes to FatalSyntaxError.
            switch (tok.Type)
            {
                case TokType.Int_Keyword:
                    this.Lex.TryForToken(TokType.IntegerConstant);
                    break;
                case TokType.Float_Keyword:
                case TokType.Any:
                case TokType.VenomClass:         // string
                    break;
                case TokType.New:
                    this.Lex.MustHaveToken(TokType.VenomClass);
                    this.OptionalParameterList();
                    break;
                default:
                    this.Lex.FatalSyntaxError("Expected a data type", tok);
                    break;
            }

            // The member is flagged as a definition only after its type is parsed, with the
            // enclosing class as its scope.
            memberNameRef.FlagAsDefinitionAndSetScope(this.Lex.CurrentClassRef);

            // Autodestruct may optionally follow the type.
            this.Lex.TryForToken(TokType.Autodestruct);

            // Any number of '.message' suffixes may follow. Each message name is read in
            // LateBoundMessages mode, and the previous mode is restored at once, so later tokens
            // are lexed as member definitions again.
            while (this.Lex.TryForToken(TokType.Dot))
            {
                LexModes oldLexMode = this.Lex.Mode;

                this.Lex.Mode = LexModes.LateBoundMessages;
                tok = this.Lex.GetToken();
                this.Lex.Mode = oldLexMode; // request it back again

                if (tok.Type == TokType.LateBoundMessage || tok.Type == TokType.Print)
                {
                    // A member message named PrintF gets the same hint as a method named PrintF.
                    if (((string)tok.Value).UncasedEquals("PrintF"))
                        this.PrintFnameWarning();
                }
                else
                    this.Lex.FatalSyntaxError("Expected message name.");
            }
        }

        #endregion

        #region " ---- Procedures ---- "

        /// <summary>Parse a procedure definition as either a global function or class method.</summary>
        /// <param name="Method">Boolean that parse result will represent a method</param>
        /// <param name="accessibility"></param>

        private void ParseProcedure(bool Method, MemberAccessModifier accessibility)
        {
            // Loop counting restarts for every procedure. This also clears any count left raised
            // when an exception cut a loop parse short.
            this.LoopNestLevel = 0;
            // Examples: a global procedure goes from level 0 to 1, and a method goes from the
            // class level 1 to 2. In both cases the End ends up one level lower.
            this.IndentLevel += 1; // Methods and Functions all 'Tools'

            this.Lex.NewProcedure();
            // Methods read their name in member mode and procedures in global mode, matching the
            // MemberName or GlobalName token that must follow.
            this.Lex.Mode = (Method ? LexModes.DefineMembers : LexModes.SeeAndDefineGlobals);
            Token nameTok = this.Lex.MustHaveToken(Method ? TokType.MemberName : TokType.GlobalName);
            SymbolReference fNameRef = nameTok.SymbolRef;
            // Set before the parameters and body are parsed, because parameter and local scoping,
            // Return and Exit all depend on it.
            this.Lex.CurrentProcRef = fNameRef;

            if (Method)
            {
                fNameRef.FlagAsDefinitionAndSetScope(this.Lex.CurrentClassRef);
                fNameRef.AccessModifier = accessibility;
                #region " special methods "
                // A method named Initialise becomes the class constructor. If a class has two of
                // them, the later one replaces the earlier in ClassData.Constructor.
                if (fNameRef.NameIs("Initialise"))
                {
                    fNameRef.UsedAs = SymbolUsedAs.Constructor;
                    this.Lex.CurrentClassRef.ClassData.Constructor = fNameRef;
                }
                else
                    fNameRef.UsedAs = SymbolUsedAs.Method;
                #endregion
                if (fNameRef.Identifier.UncasedEquals("PrintF")) this.PrintFnameWarning();
            }
            else
            {
                // Global procedures have no scope owner and are registered as global Procedure
                // definitions.
                fNameRef.FlagAsDefinitionAndSetScope(null);
                this.Lex.SetGlobalDefinition(fNameRef, SymbolUsedAs.Procedure);
            }

            // Methods and procedures use different body modes. GetFormalParams and
            // GetLocalDeclarations run in that mode and put it back when they finish.
            this.Lex.Mode = (Method ? LexModes.MethodBody : LexModes.ProcedureBody);
            fNameRef.ParameterCount = this.GetFormalParams();

            this.GetLocalDeclarations();

            // Statements are read until End, or until GetStatement returns false. In the second
            // case the last token may not be End, and then no End indent is written.
            while (true)
            {
                this.Lex.NextTokenIsStrict = true;
                if (this.Lex.TryForToken(TokType.End)) break;
                if (!this.GetStatement())
                    break;
            }

            // The End sits one level below the body. For a method body at level 2 the End gets 1,
            // which is the class's member level.
            this.StructuralIndentAtEndToken(this.IndentLevel - 1);

            // Records the line where the body ends, then clears CurrentProcRef so
            // CheckForOpenProcedureScope does not close it a second time.
            fNameRef.SetEndOfBody(this.Lex.LineNumber);
            this.Lex.CurrentProcRef = null;
        }

        /// <summary>
        /// Sets IndentLevel to the given level, and stores that level on the last token read only
        /// when that token is End.
        /// </summary>
        private void StructuralIndentAtEndToken(int level)
        {
            this.IndentLevel = level;
            Token tok = this.Lex.LastToken;
            if (tok.Type == TokType.End)
            {
                tok.Indent = new StructuralIndentation(level);
            }
        }

        private void PrintFnameWarning()
        {
            // Hint shared by methods and member messages named PrintF.
            this.Lex.Warning("Did you mean 'AcceptPrintJob'?");
        }

        #endregion

        #region " ---- Alternative Objects ---- "

        private void ParseArray()
        {
            this.IndentLevel = 1; // moving away after 'End'

            this.Lex.Mode = LexModes.SeeAndDefineGlobals;
            Token tok = this.Lex.MustHaveToken(TokType.GlobalName);
            SymbolReference arrayNameRef = tok.SymbolRef;

            this.Lex.SetGlobalDefinition(arrayNameRef, SymbolUsedAs.Array);
            arrayNameRef.LinesLong = 2; // to get the '$'

            // A parenthesised header list comes first, with optional commas, so '(1 2)' and '(1,
            // 2)' parse the same way. Then the elements follow, also with optional commas, up to
            // End.
            this.Lex.MustHaveToken(TokType.Lpar);
            while (!this.Lex.TryForToken(TokType.Rpar))
            {
                this.GetExpression();
                this.Lex.TryForToken(TokType.Comma);
            }

            while (!this.Lex.TryForToken(TokType.End))
            {
                this.GetExpression();
                this.Lex.TryForToken(TokType.Comma);
            }

            // End is placed at indent 0, and the array's length is recomputed from the line of its
            // name to the line of End, inclusive.
            this.StructuralIndentAtEndToken(0);
            arrayNameRef.LinesLong = this.Lex.LastToken.LineNumber - arrayNameRef.LineNumber + 1;
        }

        private void ParseTextBlock()
        {
            // One less than the lexer's current line. It is stored with the block's length in
            // LiteralTextAreas.
            int startOfTextBlock = this.Lex.LineNumber - 1;
            this.Lex.Mode = LexModes.SeeAndDefineGlobals;

            Token tok = this.Lex.MustHaveToken(TokType.GlobalName);
            SymbolReference textBlockNameRef = tok.SymbolRef;
            textBlockNameRef.FlagAsDefinitionAndSetScope(null);
            this.Lex.SetGlobalDefinition(textBlockNameRef, SymbolUsedAs.TextBlock);

            // An optional string may follow the name, then a colon is required. After that the
            // lexer consumes the block's text itself until the block ends.
            this.Lex.TryForToken(TokType.StringConstant);
            this.Lex.MustHaveToken(TokType.Colon);
            this.Lex.ReadUntilTextBlockTermination(null);

            // Number of lines from the name's line to the lexer's line after the text, inclusive.
            textBlockNameRef.LinesLong = this.Lex.LineNumber - textBlockNameRef.LineNumber + 1;
            this.Lex.LiteralTextAreas.Add(new LiteralTextArea(startOfTextBlock, textBlockNameRef.LinesLong));
        }

        #endregion

        #region " ---- Statements ---- "

        /// <summary>Parse a statement, or set of statements, returns when an unexpected token (outside scope) is detected.</summary>
        /// <returns>Any Token is a statement, but once you go through the "End" token, code moves to the next procedure.</returns>
        private bool GetStatement()
        {
            // Every statement begins with a strict read.
            this.Lex.NextTokenIsStrict = true;

            Token tok = this.Lex.GetToken();

            int oldIndnt;
            ParseNode expr;
            Token catchTok, nameTok;

            // used to detect Indent by step & sequence of blocks
            switch (tok.Type)
            {
                // A Bra opens a block: statements are parsed one level deeper until the matching
                // Ket, and the Ket token is then marked with the outer level so it lines up with
                // the line that opened the block. Example: at level 1 the contents sit at 2 and
                // the Ket at 1.
                case TokType.Bra:
                    oldIndnt = this.IndentLevel;
                    // Increment Indent & Recurse Sequence of Statements to End Of Block
                    this.IndentLevel += 1;
                    while (true)
                    {
                        this.Lex.NextTokenIsStrict = true;
                        if (this.Lex.TryForToken(TokType.Ket)) break;
                        if (!this.GetStatement()) break;
                    }
                    this.IndentLevel = oldIndnt;
                    this.Lex.LastToken.Indent = new StructuralIndentation(oldIndnt);
                    break;

                // For Break only the loop nesting is checked. Outside any loop it is reported, and
                // parsing continues.
                case TokType.Break:
                    if (this.LoopNestLevel == 0)
                        this.Lex.NonFatalSyntaxError("Break used outside of loop.", tok);
                    break;

                case TokType.Swap:
                case TokType.Nop:
                    break;

                case TokType.Wait:
                case TokType.Await:
                    this.GetExpression();
                    break;

                // Return and Exit both need an enclosing procedure, and both are always followed
                // by an expression.
                case TokType.Return:
                case TokType.Exit:
                    if (this.Lex.CurrentProcRef == null)
                        this.Lex.FatalSyntaxError(tok.Type.ToText() + " used outside procedure");
                    expr = this.GetExpression();

                    // Inside a class's Initialise method, a Return whose expression node is
                    // anything but This gets a warning; for example 'Return 0' is flagged.
                    if (tok.Type == TokType.Return)
                        if (this.Lex.CurrentClassRef != null)
                            if (this.Lex.CurrentProcRef != null)
                                if (this.Lex.CurrentProcRef.UsedAs == SymbolUsedAs.Constructor)
                                    if (expr.Type != TokType.This)
                                        this.Lex.Warning("Initialise method returning a value other than 'This'!", tok);
                    break;

                case TokType.Forever:
                    this.GetLoopBody(tok);
                    break;

                // The count or interval expression is parsed before the loop level rises, so Index
                // inside it counts as outside this loop. While and Until raise the level first, so
                // Index in their condition is accepted.
                case TokType.Repeat:
                case TokType.Every:
                    this.GetExpression();
                    this.GetLoopBody(tok);
                    break;

                case TokType.While:
                case TokType.Until:
                    this.LoopNestLevel += 1;
                    this.GetExpression();
                    this.GetIndentedStatementFor(tok);
                    this.LoopNestLevel -= 1;
                    break;

                // The Do body comes first, then Until or While with its condition. The condition
                // is parsed while still counted as inside the loop.
                case TokType.Do:
                    this.LoopNestLevel += 1;
                    this.GetIndentedStatementFor(tok);
                    if (!this.Lex.TryForToken(TokType.Until))
                        this.Lex.MustHaveToken(TokType.While);
                    this.GetExpression();
                    this.LoopNestLevel -= 1;
                    break;

                // Accepts a condition, an optional Then, one indented statement, and an optional
                // Else with its own indented statement. Indentation for the Else statement is
                // measured from the Else token's line.
                case TokType.If:
                    this.GetExpression();
                    this.Lex.NextTokenIsStrict = true;
                    this.Lex.TryForToken(TokType.Then);
                    this.GetIndentedStatementFor(tok);
                    this.Lex.NextTokenIsStrict = true;
                    if (this.Lex.TryForToken(TokType.Else))
                    {
                        Token elseTok = this.Lex.LastToken;
                        this.GetIndentedStatementFor(elseTok);
                    }
                    break;

                case TokType.Select:
                    this.ParseSelectCase();
                    break;

                // Catch takes a local or global name before its statement.
                case TokType.Try:
                    this.GetIndentedStatementFor(tok);
                    if (this.Lex.TryForToken(TokType.Catch))
                    {
                        catchTok = this.Lex.LastToken;
                        if (!this.Lex.TryForToken(TokType.LocalName))
                            this.Lex.MustHaveToken(TokType.GlobalName);
                        this.GetIndentedStatementFor(catchTok);
                    }
                    break;

                // Make defines a global object: the name becomes a global Object definition, then
                // a class name and optional arguments follow.
                case TokType.Make:
                    nameTok = this.Lex.MustHaveToken(TokType.GlobalName);
                    nameTok.SymbolRef.FlagAsDefinitionAndSetScope(null);
                    this.Lex.SetGlobalDefinition(nameTok.SymbolRef, SymbolUsedAs.Object);
                    this.GetClassName();
                    this.OptionalParameterList();
                    break;

                // Stop takes either All or an expression.
                case TokType.Stop:
                    if (!this.Lex.TryForToken(TokType.All))
                        this.GetExpression();
                    break;

                case TokType.List:
                    this.ListCommand();
                    break;

                // Delete takes a single factor, so operators and message sends after it are not
                // part of its operand.
                case TokType.Delete:
                    this.GetFactor(true);
                    break;

                case TokType.Print:
                    this.GetPrintList();
                    break;

                // Anything else must be an expression statement. The token is handed back so
                // GetStatementExpression can read it; a null result means no operand could start
                // there.
                default:
                    {
                        this.Lex.ReplaceToken();
                        ParseNode node = this.GetStatementExpression();

                        if (node == null)
                        {
                            // re-evaluate the token being ignored: to report an error
                            this.Lex.NextTokenIsStrict = true;
                            this.Lex.GetToken();
                            this.Lex.FatalSyntaxError("Expected a statement");
                            return false;
                        }

                        // An assignment marks its target as assigned and then parses the value.
                        // Without BecomesEq, the expression must be a kind that may stand alone as
                        // a statement.
                        if (this.Lex.TryForToken(TokType.BecomesEq))
                        {
                            this.RecordItemAssignedTo(node);
                            this.GetExpression();
                        }
                        else
                            this.CheckExpressionStatement(node);

                        break;
                    }
            }

            // True tells the caller to keep reading statements. False comes only after a failed
            // expression statement.
            return true;
        }

        /// <summary>
        /// Rejects expressions whose value would be thrown away: plain names, constants, Nil, Any,
        /// This, Index, Index0, ParamCount and Parameter. Example: 'count' alone is reported;
        /// 'Speak' as a method is accepted; 'This.count' is reported at 'count' when count is
        /// neither a method nor a constructor; 'obj.count' is accepted because late-bound messages
        /// cannot be checked. Operator nodes and other node types pass.
        /// </summary>
        private void CheckExpressionStatement(ParseNode pNode)
        {
            Token tok = pNode.Token;

            switch (pNode.Type)
            {
                case TokType.LocalName:
                case TokType.Index:
                case TokType.Index0:
                case TokType.IntegerConstant:
                case TokType.FloatConstant:
                case TokType.StringConstant:
                case TokType.Nil:
                case TokType.Any:
                case TokType.This:
                case TokType.ParamCount:
                case TokType.Parameter:
                    goto complain_message;

                case TokType.MemberName:
                    {
                        if (pNode.Token.SymbolRef.Definition.UsedAs == SymbolUsedAs.Method)
                            break;
                        goto complain_message;
                    }
                case TokType.Dot:
                    {
                        if (pNode.LHS.Type == TokType.This)
                        {
                            if (pNode.RHS.Type == TokType.MemberName)
                            {
                                SymbolUsedAs usedAs = pNode.RHS.Token.SymbolRef.Definition.UsedAs;
                                if (usedAs != SymbolUsedAs.Method && usedAs != SymbolUsedAs.Constructor)
                                {
                                    tok = pNode.RHS.Token;
                                    goto complain_message;
                                }
                            }
                        }
                        break;
                    }
            }

            return;

            complain_message:
            this.Lex.NonFatalSyntaxError("Expected a statement", tok);
        }

        /// <summary>
        /// Example: with 'If x Then' and y on the next line, y is parsed one level deeper, while
        /// 'If x Then y' on one line keeps the level. A Bra block is left to the Bra case, which
        /// adds its own level. The level is restored afterwards in every case.
        /// </summary>
        private void GetIndentedStatementFor(Token keywordToken)
        {
            int oldIndent = this.IndentLevel;
            Token nextToken = this.Lex.PeekToken();
            if (nextToken.Type != TokType.Bra)
                this.IndentIfOnDifferentLines(keywordToken, nextToken);
            this.GetStatement();
            this.IndentLevel = oldIndent;
        }

        private void IndentIfOnDifferentLines(Token keywordToken, Token newToken)
        {
            if (keywordToken.LineNumber != newToken.LineNumber)
                this.IndentLevel += 1;
        }

        /// <summary>
        /// Select must be followed by Case and the selector expression, then by Case clauses one
        /// level deeper until a token other than Case appears. One HashSet is shared by all
        /// clauses, so duplicates are caught across clauses.
        /// </summary>
        private void ParseSelectCase()
        {
            HashSet<int> cases = new HashSet<int>();
            this.Lex.MustHaveToken(TokType.Case);
            this.GetExpression();

            int oldIndent;

            this.IndentLevel = (oldIndent = this.IndentLevel) + 1;
            while (true)
            {
                this.Lex.NextTokenIsStrict = true;
                if (this.Lex.TryForToken(TokType.Case))
                    this.ParseCase(cases);
                else
                    break;
            }
            this.IndentLevel = oldIndent;
        }

        /// <summary>
        /// 'Case Else' takes no values. Otherwise a comma list of expressions follows, and each is
        /// folded to a constant and checked for integer type and duplicates. Example: 'Case 1, 2'
        /// followed by 'Case 1+1' reports a duplicate, because 1+1 folds to 2. True folds to 1,
        /// since GetFactor rewrites it as an integer.
        /// </summary>
        private void ParseCase(HashSet<int> cases)
        {
            Token tok = this.Lex.LastToken; // the 'Case' token
            if (!this.Lex.TryForToken(TokType.Else))
            {
                do
                {
                    ParseNode consNode = this.GetExpression();
                    consNode = this.EvaluateConstantExpression(consNode);
                    if (consNode == null)
                        this.Lex.NonFatalSyntaxError("Case value not constant.");
                    else
                        if (!(consNode.Value is int))
                            this.Lex.NonFatalSyntaxError("Case value not integer.");
                        else
                            if (!cases.Add((int)consNode.Value))
                                this.Lex.NonFatalSyntaxError("Duplicate Case value.");
                } while (this.Lex.TryForToken(TokType.Comma));
            }

            // Indentation of the clause body is measured from the Case token.
            this.GetIndentedStatementFor(tok);
        }

        /// <summary>
        /// Raises the loop level only around the body.
        /// </summary>
        private void GetLoopBody(Token tok)
        {
            this.LoopNestLevel += 1;
            this.GetIndentedStatementFor(tok);
            this.LoopNestLevel -= 1;
        }

        /// <summary>
        /// Marks a plain assignable name as assigned here, or the member on the right of a dot as
        /// in 'This.count = 1'. Other targets are left unmarked.
        /// </summary>
        private void RecordItemAssignedTo(ParseNode node)
        {
            Token tok = node.Token;

            if (tok.IsAssignableName())
            {
                tok.SymbolRef.UsedHereFor = SymbolUsedFor.Assignment;
            }
            else if (tok.Type == TokType.Dot && node.RHS.Token.IsAssignableName())
            {
                node.RHS.Token.SymbolRef.UsedHereFor = SymbolUsedFor.Assignment;
            }

        }

        /// <summary>
        /// Read in global mode. A user class name is marked as an instantiation, which
        /// FindDefinitionsOfSymbolAt and FindImplicitConstructorCalls use to link it to a
        /// constructor. Built-in classes are accepted without a mark.
        /// </summary>
        private void GetClassName()
        {
            Token tok = this.Lex.GetToken(LexModes.SeeAndDefineGlobals);
            switch (tok.Type)
            {
                case TokType.GlobalName:
                    SymbolReference classGlob = this.Lex.LastToken.SymbolRef;
                    classGlob.UsedHereFor = SymbolUsedFor.Instantiation;
                    break;

                case TokType.VenomClass:
                    break;

                default:
                    this.Lex.FatalSyntaxError("Expected class name");
                    break;
            }
        }

        /// <summary>
        /// List accepts only All, Task, Word or a global name.
        /// </summary>
        private void ListCommand()
        {
            Token tok = this.Lex.GetToken();
            switch (tok.Type)
            {
                case TokType.All:
                case TokType.Task:
                case TokType.Word:
                case TokType.GlobalName:   // file
                    break;
                default:
                    this.Lex.FatalSyntaxError("Can't be listed.");
                    break;
            }
        }

        #endregion

        #region " ---- Expressions ---- "

        /// <summary>can make a statement by itself?</summary>
        /// <returns></returns>
        private ParseNode GetStatementExpression()
        {
            // With statement set to true, GetFactor hands back a token it cannot use and returns
            // null instead of reporting 'Expected a value', so GetStatement can give its own
            // message.
            this.Lex.NextTokenIsStrict = true;
            return this.GetPrePostFix(statement: true);
        }

        /// <summary>Expressions are prefixed by unary operators or unary minus, are followed by post-fixes or a several binary operators & factors.</summary>
        /// <returns></returns>
        internal ParseNode GetExpression()
        {
            // Binary operators have no precedence here: each one wraps everything parsed so far.
            // So '1 + 2 * 3' becomes Star(Plus(1, 2), 3), which folds to 9. If the operand after
            // an operator is null, the operator is dropped and the left side is kept.
            ParseNode lhs = this.GetPrePostFix(false); // Allow unary minus to nest: Abs -3.

            while (true)
            {
                if (this.GetBinaryOp())
                {
                    Token operatorTok = this.Lex.LastToken;
                    ParseNode rhs = this.GetPrePostFix(false);
                    if (rhs != null)
                    {
                        lhs = new ParseNode(operatorTok, lhs, rhs);
                    }
                }
                else
                    break;
            }

            return lhs;
        }

        /// <summary>
        /// Message sends and postfix operators attach to the operand first and prefix operators
        /// last. So '- a.b' is UnaryMinus over the Dot node, and 'Abs - x' is Abs over UnaryMinus
        /// over x.
        /// </summary>
        private ParseNode GetPrePostFix(bool statement)
        {
            ParseNode prefixOp = null, firstPrefixOp = null, prevPrefixOp = null;

            // Prefix operators are gathered first, each one the LHS of the one before, and linked
            // after the factor: the last one's LHS becomes the factor, and the first one is
            // returned as the root.
            while ((prefixOp = this.GetPrefixOp()) != null)
            {
                if (firstPrefixOp == null) firstPrefixOp = prefixOp;
                else prevPrefixOp.LHS = prefixOp;
                prevPrefixOp = prefixOp;
            }

            if (statement) this.Lex.NextTokenIsStrict = true;
            ParseNode pNode = this.GetFactor(statement);

            if (pNode != null)
            {
                ParseNode postfixOp = null;
                while (true)
                {
                    // A dot always starts a message send. Otherwise a postfix operator wraps the
                    // current node, and the loop stops at the first token that is neither.
                    if (this.Lex.TryForToken(TokType.Dot))
                    {
                        pNode = this.GetMessageSend(pNode);
                    }
                    else
                    {
                        postfixOp = this.GetPostfixOp();
                        if (postfixOp == null)
                        {
                            break;
                        }
                        postfixOp.LHS = pNode;
                        pNode = postfixOp;
                    }
                }
            }

            if (firstPrefixOp != null)
            {
                prevPrefixOp.LHS = pNode;
                pNode = firstPrefixOp;
            }

            return pNode;
        }

        /// <summary>
        /// Reads one operand. Names and several keywords take an optional argument list. The node
        /// returned wraps the final token, which for the Global form is the name token and for @ is
        /// whatever TakeAtReference returns.
        /// </summary>
        private ParseNode GetFactor(bool statement)
        {
            Token tok = this.Lex.GetToken();

            switch (tok.Type)
            {
                case TokType.LocalName:
                    goto Ok;

                case TokType.MemberName:
                    // Only a member defined as a method takes arguments; a data member is a plain
                    // value.
                    if (tok.SymbolRef.Definition.UsedAs == SymbolUsedAs.Method) this.OptionalParameterList();
                    goto Ok;

                case TokType.GlobalName:
                case TokType.SystemImpliedMessage:
                    this.OptionalParameterList();
                    goto Ok;

                // Parentheses return the inner node itself, with no node for the brackets, and may
                // be followed by an argument list.
                case TokType.Lpar:
                    {
                        ParseNode pNode = this.GetExpression();
                        this.Lex.MustHaveToken(TokType.Rpar);
                        this.OptionalParameterList();
                        return pNode;
                    }
                case TokType.New:
                    this.GetClassName();
                    this.OptionalParameterList();
                    goto Ok;

                case TokType.Index:		// The current iteration of the innermost loop containing Index
                case TokType.Index0:	// Same as Index but numbered from 0 instead of 1
                    if (this.LoopNestLevel == 0)
                        this.Lex.NonFatalSyntaxError("Index used outside loop", tok);
                    goto Ok;

                case TokType.Task:
                case TokType.Nil:
                case TokType.Any:
                case TokType.ParamCount:
                case TokType.Assignment:
                case TokType.IntegerConstant:
                case TokType.FloatConstant:
                case TokType.StringConstant:
                    goto Ok;

                case TokType.Parameter:
                    this.Lex.MustHaveToken(TokType.Lpar);
                    this.GetExpression();
                    this.Lex.MustHaveToken(TokType.Rpar);
                    goto Ok;

                // True and False are rewritten in place as the integer constants 1 and 0, so
                // constant folding and Case checks see ordinary integers.
                case TokType.True:
                case TokType.False:
                    bool isTrue = tok.Type == TokType.True;
                    tok.Type = TokType.IntegerConstant;
                    tok.Value = isTrue ? 1 : 0;
                    goto Ok;

                case TokType.This:
                case TokType.Derived:
                case TokType.Base:
                    this.CheckForTokensValidOnlyInsideClass(tok);
                    goto Ok;

                // Of the built-in names only String can be a value. Any other falls through to the
                // error path below.
                case TokType.VenomClass:
                    if (((VenomNativeName)tok.Value).isName == VenomNativeName.IsName.String) goto Ok;
                    break;

                case TokType.Unsigned:
                    this.Lex.MustHaveToken(TokType.Int_Keyword);
                    this.Lex.TryForToken(TokType.IntegerConstant);
                    goto Ok;

                case TokType.Int_Keyword:
                    this.Lex.TryForToken(TokType.IntegerConstant);
                    goto Ok;

                case TokType.Float_Keyword:
                case TokType.Char:
                    goto Ok;

                // Start is followed by a statement, parsed with the usual indentation rule.
                case TokType.Start:
                    this.GetIndentedStatementFor(tok);
                    goto Ok;

                case TokType.Global_Keyword:
                    this.Lex.MustHaveToken(TokType.Dot);
                    tok = this.Lex.MustHaveToken(TokType.GlobalName, LexModes.SeeAndDefineGlobals);
                    this.OptionalParameterList();
                    goto Ok;

                case TokType.AtSymbol:
                    tok = this.TakeAtReference(tok);
                    goto Ok;

                case TokType.Call:
                    this.OptionalParameterList();
                    goto Ok;
            }

            // In statement mode the token is handed back and null is returned for GetStatement to
            // report. Otherwise 'Expected a value' is reported.
            if (!statement)
                this.Lex.FatalSyntaxError("Expected a value");
            else
                this.Lex.ReplaceToken();
            return null;

            Ok: return new ParseNode(tok);
        }

        /// <summary>
        /// Shared check for This, Derived and Base.
        /// </summary>
        private void CheckForTokensValidOnlyInsideClass(Token tok)
        {
            if (this.Lex.CurrentClassRef == null)
                this.Lex.FatalSyntaxError(tok.Type.ToString() + " used outside Class", tok);
        }

        /// <summary>
        /// Called just after a dot, so LastToken is the dot. Base and Derived have their own
        /// handling. For other objects the accepted forms are '.(args)', '.!(expr)', '.Bra
        /// assertion Ket name' and '.name', each optionally followed by arguments. Names after This
        /// are looked up as members; names after anything else are late-bound messages.
        /// </summary>
        private ParseNode GetMessageSend(ParseNode objectExpression)
        {
            switch (objectExpression.Type)
            {
                case TokType.Base:
                    {
                        return this.BaseMessageProcessing(objectExpression);
                    }
                case TokType.Derived:
                    {
                        return this.DerivedMessageProcessing(objectExpression);
                    }
                default:
                    {
                        Token dotTok = this.Lex.LastToken;

                        bool MessageToThis = (objectExpression.Type == TokType.This);
                        LexModes oldLexMode = this.Lex.Mode;
                        LexModes MessageMode = (MessageToThis ? LexModes.SeeMembers : LexModes.LateBoundMessages);
                        this.Lex.Mode = MessageMode;

                        // 'obj.(1, 2)' is element access. No name is read, and a LateBoundMessage
                        // token named Element is built for the right-hand side.
                        if (this.Lex.TryForToken(TokType.Lpar))
                        {
                            this.Lex.Mode = oldLexMode; // recover for things like 'this( 12 halt length )'

                            while (!this.Lex.TryForToken(TokType.Rpar))
                            {
                                this.GetExpression();
                                this.Lex.TryForToken(TokType.Comma);
                            }

                            ParseNode rhsVenomMsg = new ParseNode(new Token(this.Lex, TokType.LateBoundMessage, "Element"));

                            return new ParseNode(dotTok, objectExpression, rhsVenomMsg);
                        }

                        bool ClassAssertion = false, DefaultBaseClassMessage = false;

                        this.Lex.Mode = MessageMode;
                        if (this.Lex.TryForToken(TokType.Pling))
                        {
                            //appears to be : this!( msg )
                            this.Lex.Mode = oldLexMode; // recover for syntax detection sake
                            this.Lex.MustHaveToken(TokType.Lpar);
                            this.GetExpression();
                            this.Lex.MustHaveToken(TokType.Rpar);
                        }
                        else
                        {
                            if (this.Lex.TryForToken(TokType.Bra))
                            {
                                this.ClassAssertionSyntax(ref MessageToThis, ref MessageMode, ref ClassAssertion, ref DefaultBaseClassMessage);
                                this.Lex.MustHaveToken(TokType.Ket);
                            }

                            this.Lex.Mode = MessageMode;
                            // After This a member name is required, unless a class assertion
                            // selected the built-in default messages. In that case the name must
                            // be a known Venom message, and its token is retyped as VenomMessage.
                            if (MessageToThis)
                            {
                                if (!ClassAssertion && this.Lex.TryForToken(TokType.MemberName))
                                {
                                }
                                else if (DefaultBaseClassMessage)
                                {
                                    if (this.Lex.TryForToken(TokType.MemberName) || this.Lex.TryForToken(TokType.UnknownName))
                                        if (this.Lex.VenomMessages.ContainsKey(this.Lex.LastToken.SymbolRef.Identifier))
                                            this.Lex.LastToken.ChangeType(TokType.VenomMessage);
                                        else
                                            this.Lex.NonFatalSyntaxError("Expected Venom message");
                                    else
                                        this.Lex.NonFatalSyntaxError("Expected Venom message");
                                }
                                else
                                {
                                    this.Lex.NonFatalSyntaxError("Expected member name");
                                }
                            }
                            else
                            {
                                // Any name-like token is accepted here as a late-bound message.
                                this.Lex.MustHaveToken_ForceNameLikeSymbols(TokType.LateBoundMessage);
                            }
                        }
                        Token messageTok = this.Lex.LastToken;
                        // The lexer mode is restored before the argument list, so the arguments
                        // are lexed in the surrounding context.
                        this.Lex.Mode = oldLexMode; // request it back again
                        this.OptionalParameterList();
                        return new ParseNode(dotTok, objectExpression, new ParseNode(messageTok));
                    }
            }
        }

        /// <summary>
        /// Parses the token after a Bra in a message send, and reports through its ref arguments
        /// how the message name should be read. CurrentClassRef may change while this runs, but the
        /// finally block puts the original back on every exit, including errors. The default case
        /// is not an assertion: its token is handed back and the message becomes late bound.
        /// </summary>
        private void ClassAssertionSyntax(ref bool MessageToThis, ref LexModes MessageMode, ref bool ClassAssertion, ref bool ClassDefaultMessage)
        {
            SymbolReference oldCSR = this.Lex.CurrentClassRef;
            try
            {
            ClassAssertion = true;
            this.Lex.Mode = LexModes.SeeAndDefineGlobals;
            Token tok = this.Lex.GetToken();
            switch (tok.Type)
            {
                // Circumflex names the parent class. When there is no base class, the built-in
                // default messages are used instead.
                case TokType.Circumflex: // parent class
                    if (oldCSR != null)
                    {
                        SymbolReference baseCSR = oldCSR.ClassData.BaseClassRef;
                        if (baseCSR == null)
                            ClassDefaultMessage = true;
                        this.Lex.CurrentClassRef = baseCSR;
                    }
                    else
                    {
                        this.Lex.NonFatalSyntaxError("Not valid outside a Class definition");
                    }
                    this.DeprecatedFeature(20150901, "Use Base.<msg>");
                    break;

                // A global name counts as an assertion only on This inside a class whose ancestry
                // includes that class.
                case TokType.GlobalName:
                    if (this.Lex.CurrentClassRef != null && MessageToThis)
                    {
                        SymbolReference classCSR = tok.SymbolRef.Definition;
                        if (this.Lex.CurrentClassRef.Inherits(classCSR))
                            this.Lex.CurrentClassRef = classCSR;
                        else
                            this.Lex.NonFatalSyntaxError("Not a base class.");
                    }
                    this.DeprecatedFeature(20150901, "No direct replacement.");
                    break;

                // Only the built-in Class name is valid here, and it selects the built-in default
                // messages.
                case TokType.VenomClass:
                    if (((VenomNativeName)tok.Value).isName != VenomNativeName.IsName.Class)
                        this.Lex.NonFatalSyntaxError("Not a base class.");
                    this.Lex.CurrentClassRef = null;
                    ClassDefaultMessage = true;
                    break;

                default:
                    this.DeprecatedFeature(20150901, "Use Derived.<msg>");
                    MessageToThis = false;
                    MessageMode = LexModes.LateBoundMessages;
                    this.Lex.ReplaceToken();
                    ClassAssertion = false;
                    break;
            }
            // A real assertion on an object other than This is reported, unless it selects the
            // built-in default messages.
            if (ClassAssertion && !MessageToThis && !ClassDefaultMessage)
                this.Lex.NonFatalSyntaxError("Object must be 'This' when asserting base class.");
            }
            finally
            {
                this.Lex.CurrentClassRef = oldCSR;
            }
        }

        /// <summary>
        /// The warning appears only when the lexer's Venom version is at or above the version
        /// number passed in.
        /// </summary>
        private void DeprecatedFeature(int version, string useInstead)
        {
            if (this.Lex.VenomVersion >= version)
            {
                this.Lex.Warning(String.Format("Feature deprecated from {0}. {1}", version, useInstead));
            }
        }

        /// <summary>
        /// Derived messages are always late bound, the same as messages sent to other objects.
        /// </summary>
        private ParseNode DerivedMessageProcessing(ParseNode objectExpression)
        {
            Token dotTok = this.Lex.LastToken;
            LexModes oldLexMode = this.Lex.Mode;

            this.Lex.Mode = LexModes.LateBoundMessages;
            Token messageTok = this.Lex.MustHaveToken_ForceNameLikeSymbols(TokType.LateBoundMessage);
            this.Lex.Mode = oldLexMode; // request it back again
            this.OptionalParameterList();
            return new ParseNode(dotTok, objectExpression, new ParseNode(messageTok));
        }

        /// <summary>
        /// The message name is looked up as a member of the base class. CurrentClassRef points at
        /// the base only while that one token is read.
        /// </summary>
        private ParseNode BaseMessageProcessing(ParseNode objectExpression)
        {
            Token dotTok = this.Lex.LastToken;
            SymbolReference oldCSR = this.Lex.CurrentClassRef; //confirmed not null
            SymbolReference baseCSR = oldCSR.ClassData.BaseClassRef;


            // With no base class, the name must be a built-in Venom message.
            if (baseCSR == null)
                return this.BaseGoesToClassDefault(objectExpression);

            LexModes oldLexMode = this.Lex.Mode;

            // The lexer looks up names in the base class while the message name is read, then the
            // current class is put back, also when the name is a syntax error.
            this.Lex.CurrentClassRef = baseCSR;	//used if Lex mode is update
            this.Lex.Mode = LexModes.SeeMembers;
            Token messageTok;
            try { messageTok = this.Lex.MustHaveToken_ForceNameLikeSymbols(TokType.MemberName); }
            finally { this.Lex.CurrentClassRef = oldCSR; }
            this.Lex.Mode = oldLexMode; // request it back again

            this.OptionalParameterList();
            return new ParseNode(dotTok, objectExpression, new ParseNode(messageTok));
        }

        /// <summary>
        /// The name is read as late bound and then checked against VenomMessages. An unknown name
        /// is reported, but the node is still built, around a new Dot token rather than LastToken.
        /// </summary>
        private ParseNode BaseGoesToClassDefault(ParseNode objectExpression)
        {
            LexModes oldLexMode = this.Lex.Mode;

            this.Lex.Mode = LexModes.LateBoundMessages;
            Token messageTok = this.Lex.MustHaveToken_ForceNameLikeSymbols(TokType.LateBoundMessage);
            this.Lex.Mode = oldLexMode; // request it back again

            if (!this.Lex.VenomMessages.ContainsKey(messageTok.SymbolRef.Identifier))
                this.Lex.NonFatalSyntaxError("No explicit Base class: expected Venom message");

            this.OptionalParameterList();
            return new ParseNode(new Token(this.Lex, TokType.Dot), objectExpression, new ParseNode(messageTok));
        }

        /// <summary>
        /// Accepts an optional 'To expr,' destination, then comma-separated items. CLS, CR, BS,
        /// Beep, Left, Right, Centre and Home stand alone. Htab, Vtab, Chr and Font take one
        /// expression, and GotoXY takes an argument list. A Tilda (optionally doubled) or any other
        /// start is parsed as an expression plus optional colon parts. Example: 'Print CR, x:4,
        /// Htab 10' reads three items.
        /// </summary>
        private void GetPrintList()
        {
            int oldIndentLevel = this.IndentLevel;

            if (this.Lex.TryForToken(TokType.To))
            {
                this.GetExpression();
                this.Lex.MustHaveToken(TokType.Comma);
            }

            while (true)
            {
                Token tok = this.Lex.GetToken();
                switch (tok.Type)
                {
                    case TokType.CLS:
                    case TokType.CR:
                    case TokType.BS:
                    case TokType.Beep:
                    case TokType.Left:
                    case TokType.Right:
                    case TokType.Centre:
                    case TokType.Home:
                        break;

                    case TokType.Htab:
                    case TokType.Vtab:
                    case TokType.Chr:
                    case TokType.Font:
                        this.GetExpression();
                        break;

                    case TokType.GotoXY:
                        this.OptionalParameterList();
                        break;

                    case TokType.Tilda:
                        this.Lex.TryForToken(TokType.Tilda);
                        this.GetExpression();
                        this.GetOptionalColonList();
                        break;

                    case TokType.List:
                    case TokType.Justified:
                    case TokType.Delete:
                    default:
                        this.Lex.ReplaceToken();
                        this.GetExpression();
                        this.GetOptionalColonList();
                        break;
                }

                if (!this.Lex.TryForToken(TokType.Comma))
                    break;
            }

            this.IndentLevel = oldIndentLevel;
        }

        /// <summary>
        /// Reads zero or more ':expr' parts; for example 'x:8:2' gives x, then 8, then 2.
        /// </summary>
        private void GetOptionalColonList()
        {
            while (this.Lex.TryForToken(TokType.Colon))
                this.GetExpression();
        }

        /// <summary>Check optional parameter list. Doesn't actually validate types - let Venom do that</summary>
        private void OptionalParameterList()
        {
            // Commas between arguments are optional, and '()' is an empty list. Neither types nor
            // counts are checked.
            if (this.Lex.TryForToken(TokType.Lpar))
            {
                while (!this.Lex.TryForToken(TokType.Rpar))
                {
                    this.GetExpression();
                    this.Lex.TryForToken(TokType.Comma);
                }
            }
        }

        /// <summary>returns number of actual parameters detecting possible keyword Optional/Default, following a list of formal parameter declartions.</summary>
        /// <returns></returns>
        private int GetFormalParams()
        {
            // Returns the number of names in the list, optional ones included. A Bra starts an
            // optional run that ends at a Ket after a name; the optional flag is used only while
            // parsing and is not stored on the symbols. Example: 'a, Bra b, c Ket' gives 3. A
            // 'BecomesEq name' after the list defines one more local, used as SetValue, and is not
            // counted.
            int parCount = 0;
            LexModes oldLexMode = this.Lex.Mode;
            SymbolReference localSR;
            if (this.Lex.TryForToken(TokType.Lpar))
            {
                this.Lex.Mode = LexModes.DefineLocals;

                bool optional = false;
                while (!this.Lex.TryForToken(TokType.Rpar))
                {
                    if (!optional)
                    {
                        if (this.Lex.TryForToken(TokType.Bra))
                            optional = true;
                    }

                    // Each parameter is a local of the current procedure, which ParseProcedure
                    // sets before calling this method.
                    this.Lex.MustHaveToken(TokType.LocalName);
                    localSR = this.Lex.LastToken.SymbolRef;
                    localSR.FlagAsDefinitionAndSetScope(this.Lex.CurrentProcRef);
                    localSR.UsedAs = SymbolUsedAs.Parameter;
                    parCount += 1;

                    if (optional)
                    {
                        if (this.Lex.TryForToken(TokType.Ket))
                            optional = false;
                    }

                    this.Lex.TryForToken(TokType.Comma);
                }
            }

            this.Lex.Mode = oldLexMode;
            if (this.Lex.TryForToken(TokType.BecomesEq))
            {
                this.Lex.MustHaveToken(TokType.LocalName, LexModes.DefineLocals);
                localSR = this.Lex.LastToken.SymbolRef;
                localSR.FlagAsDefinitionAndSetScope(this.Lex.CurrentProcRef);
                localSR.UsedAs = SymbolUsedAs.SetValue;
            }
            this.Lex.Mode = oldLexMode;
            return parCount;
        }

        /// <summary>
        /// Reads the declarations that open a body: lists such as 'Local a = 1, b', where a leading
        /// Comma continues the previous Local, plus Autodestruct words. The first other token is
        /// handed back to the statement loop, and the caller's mode is restored.
        /// </summary>
        private void GetLocalDeclarations()
        {
            LexModes localLexMode = this.Lex.Mode;
            while (true)
            {
                this.Lex.Mode = localLexMode;
                this.Lex.NextTokenIsStrict = true;
                Token tok = this.Lex.GetToken();
                switch (tok.Type)
                {
                    case TokType.Local:
                    case TokType.Comma:
                        this.Lex.Mode = LexModes.DefineLocals;
                        this.Lex.MustHaveToken(TokType.LocalName);
                        // The name is defined in DefineLocals mode, then the mode goes back so any
                        // initial value is lexed as body code. An initial value marks the local as
                        // assigned.
                        SymbolReference localSR = this.Lex.LastToken.SymbolRef;
                        localSR.FlagAsDefinitionAndSetScope(this.Lex.CurrentProcRef);
                        localSR.UsedAs = SymbolUsedAs.Local;
                        this.Lex.Mode = localLexMode;
                        if (this.Lex.TryForToken(TokType.BecomesEq))
                        {
                            this.GetExpression();
                            localSR.UsedHereFor = SymbolUsedFor.Assignment;
                        }
                        break;

                    case TokType.Autodestruct:
                        break;

                    default:
                        this.Lex.ReplaceToken();
                        goto ExitFunction;
                }
            }

            ExitFunction: this.Lex.Mode = localLexMode;
        }

        #endregion

        #region " ---- Pre/Post/Binary Ops ---- "

        /// <summary>Get binary operator token, no relation to Lex mode, so 'div' or 'eor', etc. can still be a name</summary>
        /// <returns></returns>
        private bool GetBinaryOp()
        {
            // Binary operators are recognised by their place in the enum: any TokType declared
            // strictly between BinaryOperators and BinaryOperatorsEnd counts, so a new operator
            // must be declared inside that range. Non-operators are handed back.
            Token tok = this.Lex.GetToken();
            if (tok.Type > TokType.BinaryOperators && tok.Type < TokType.BinaryOperatorsEnd)
                return true;
            this.Lex.ReplaceToken();
            return false;
        }

        /// <summary>Unary operators that the return only one operand.</summary>
        /// <returns></returns>
        internal ParseNode GetPrefixOp()
        {
            // A Minus read where an operand should start is unary, and the token itself is retyped
            // as UnaryMinus. So 'a - - b' gives Minus(a, UnaryMinus(b)).
            Token tok = this.Lex.GetToken();
            if (tok.Type == TokType.Minus)
            {
                tok.Type = TokType.UnaryMinus;
                return new ParseNode(tok);
            }
            if (IsPrefixOperator(tok.Type))
                return new ParseNode(tok);
            this.Lex.ReplaceToken();
            return null;
        }

        /// <summary>
        /// Prefix and postfix operators use the same rule of exclusive enum markers as GetBinaryOp.
        /// </summary>
        private static bool IsPrefixOperator(TokType tokenType)
        {
            return tokenType > TokType.PrefixOperators && tokenType < TokType.PrefixOperatorsEnd;
        }

        private static bool IsPostfixOperator(TokType tokenType)
        {
            return tokenType > TokType.PostfixOperators && tokenType < TokType.PostfixOperatorsEnd;
        }

        /// <summary>
        /// Some postfix operators consume a following word. As needs Int or Float; Is needs a
        /// global or built-in class name, read in global mode; Has needs a late-bound message name.
        /// The returned node holds only the operator token, and the caller sets its LHS.
        /// </summary>
        internal ParseNode GetPostfixOp()
        {
            Token tok = this.Lex.GetToken();
            if (IsPostfixOperator(tok.Type))
            {
                Token tok2;
                switch (tok.Type)
                {
                    case TokType.As:
                        tok2 = this.Lex.GetToken();
                        if (tok2.Type != TokType.Int_Keyword && tok2.Type != TokType.Float_Keyword)
                        {
                            this.Lex.NonFatalSyntaxError("Expected Int or Float, got " + tok2.Type.ToString());
                        }
                        break;
                    case TokType.Is:
                        LexModes oldMode = this.Lex.Mode;
                        this.Lex.Mode = LexModes.SeeAndDefineGlobals;
                        if (!this.Lex.TryForToken(TokType.GlobalName))
                            this.Lex.MustHaveToken(TokType.VenomClass);
                        this.Lex.Mode = oldMode;
                        break;
                    case TokType.Has:
                        tok2 = this.Lex.GetToken(LexModes.LateBoundMessages);
                        if (tok2.Type != TokType.LateBoundMessage) this.Lex.NonFatalSyntaxError("Expected " + TokType.LateBoundMessage);
                        break;
                }
                return new ParseNode(tok);
            }
            this.Lex.ReplaceToken();
            return null;
        }

        #endregion

        #region " ---- Cross Tab ---- "

        /// <param name="tok"></param>
        /// <returns>the token passed plus possible naming syntax after @</returns>
        private Token TakeAtReference(Token tok)
        {
            // Three forms are accepted: '@.message', '@global.name' and '@name'. The first two
            // return the @ token itself, and '@name' returns the name token. A token that is not a
            // name is reported, handed back, and still returned.
            if (this.Lex.TryForToken(TokType.Dot)) // @.message
            {
                this.Lex.MustHaveToken(TokType.LateBoundMessage, LexModes.LateBoundMessages);
            }
            else if (this.Lex.TryForToken(TokType.Global_Keyword)) // @global.name
            {
                this.Lex.MustHaveToken(TokType.Dot);
                this.Lex.MustHaveToken(TokType.GlobalName, LexModes.SeeAndDefineGlobals);
            }
            else
            {
                tok = this.Lex.GetToken();
                switch (tok.Type)
                {
                    case TokType.GlobalName:
                    case TokType.LocalName:
                        break;

                    default:
                        this.Lex.NonFatalSyntaxError("Expected variable name.", tok);
                        this.Lex.ReplaceToken();
                        break;
                }
            }
            return tok;
        }

        #endregion

        #region " ---- Symbol Look up ---- "

        /// <summary>Offer suggestions of code element of symbol at certain code point. <br />
        /// Guessing implies context doesn't yet determine definitions (explicitely)</summary>
        /// <param name="editForm">the editor holding the source code.</param>
        /// <param name="symbolStart">Pin point of request</param>
        /// <param name="guess">true when only members matching a late bound message were found</param>
        /// <param name="noInfo">true when no symbol is known at that point</param>
        /// <returns>a list of possible definitions corresponding to code point of</returns>
        internal List<SymbolReference> FindDefinitionsOfSymbolAt(EditorForm editForm, int symbolStart, out bool guess, out bool noInfo)
        {
            // noInfo becomes false as soon as a symbol exists at the position, even when nothing
            // is found for it. A resolved symbol gives its definition, plus the class's
            // constructor when the symbol instantiates a class. An unresolved late-bound message
            // gives the matching members of instantiated classes and sets guess.
            guess = false;
            noInfo = true;
            List<SymbolReference> symbols = new List<SymbolReference>();
            SymbolReference symbol = editForm.sourceCode.SymbolAt(symbolStart);
            if (symbol != null)
            {
                noInfo = false;
                SymbolReference definition = symbol.Definition;
                if (definition != null)
                {
                    symbols.Add(definition);
                    if (symbol.UsedHereFor == SymbolUsedFor.Instantiation)
                    {
                        SymbolReference cons = this.ConstructorForClass(symbol);
                        if (cons != null) symbols.Add(cons);
                    }
                }
                else
                {
                    if (symbol.TokenType == TokType.LateBoundMessage)
                    {
                        symbols = this.FindMembersThatMatchLateBoundMessage(symbol);
                        guess = true;
                        return symbols;
                    }
                }
            }
            return symbols;
        }

        /// <summary>
        /// Walks up the base-class chain until a class with an Initialise method is found. Example:
        /// C inherits B, which inherits A, and only A has Initialise; C, B and then A are checked,
        /// and A's Initialise is returned. Returns null when no class in the chain has one or the
        /// symbol has no definition.
        /// </summary>
        private SymbolReference ConstructorForClass(SymbolReference ClassSymbol)
        {
            ClassSymbol = ClassSymbol.Definition;
            if (ClassSymbol == null)
                return null;
            SymbolReference cons = ClassSymbol.ClassData.Constructor;
            if (cons != null)
                return cons;
            else if (ClassSymbol.ClassData.BaseClassRef != null)
                return this.ConstructorForClass(ClassSymbol.ClassData.BaseClassRef);
            else
                return null;
        }

        /// <summary>
        /// Scans every reference marked as an instantiation and keeps those whose constructor,
        /// after the base-class walk, is initMeth. Instantiating a subclass that inherits that
        /// Initialise counts as well.
        /// </summary>
        internal List<SymbolReference> FindImplicitConstructorCalls(SymbolReference initMeth)
        {
            List<SymbolReference> instantiations = new List<SymbolReference>();
            foreach (SymbolReference sr in this.Lex.UserSymbolList)
            {
                if (sr.UsedHereFor == SymbolUsedFor.Instantiation)
                {
                    if (this.ConstructorForClass(sr) == initMeth)
                        instantiations.Add(sr);
                }
            }
            return instantiations;
        }

        /// <summary>Find usages 'linked' to definition statement at code point.</summary>
        /// <param name="lookingFor"></param>
        /// <returns>list of the references sharing the definition</returns>
        internal List<SymbolReference> FindExactReferencesTo(SymbolReference lookingFor)
        {
            // A defined symbol gives every reference with the same definition. An undefined global
            // name falls back to matching by name among global-name references, so uses of a
            // missing global are still found together. Any other undefined symbol gives an empty
            // list.
            List<SymbolReference> refs = new List<SymbolReference>();
            SymbolReference definition = lookingFor.Definition;
            if (definition != null)
            {
                foreach (SymbolReference sr in this.Lex.UserSymbolList)
                {
                    if (sr.Definition == lookingFor.Definition)
                    {
                        refs.Add(sr);
                    }
                }
            }
            else
            {
                if (lookingFor.TokenType == TokType.GlobalName)
                {
                    foreach (SymbolReference sr in this.Lex.UserSymbolList)
                    {
                        if (sr.TokenType == TokType.GlobalName)
                            if (sr.NameIs(lookingFor.Identifier))
                            {
                                refs.Add(sr);
                            }
                    }
                }
            }
            return refs;
        }

        /// <summary>
        /// Returns true at the first late-bound message reference with this name.
        /// </summary>
        internal bool AnyLateBoundMessagesNamed(string msgName)
        {
            foreach (SymbolReference sr in this.Lex.UserSymbolList)
            {
                if (sr.TokenType == TokType.LateBoundMessage)
                    if (sr.NameIs(msgName))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Collects member references and late-bound message references with the same name, both
        /// definitions and uses, regardless of class.
        /// </summary>
        internal List<SymbolReference> FindPossibleMatchesToLateBoundMessage(SymbolReference lateBound)
        {
            List<SymbolReference> matches = new List<SymbolReference>();
            foreach (SymbolReference sr in this.Lex.UserSymbolList)
            {
                if (sr.TokenType == TokType.MemberName)
                {
                    if (sr.NameIs(lateBound.Identifier))
                    {
                        matches.Add(sr);
                    }
                }
                else if (sr.TokenType == TokType.LateBoundMessage)
                {
                    if (sr.NameIs(lateBound.Identifier))
                    {
                        matches.Add(sr);
                    }
                }
            }
            return matches;
        }

        /// <summary>Find definitions, if they exist, simple search, that liberal search on methods with equal name, not yet 'qualifed' as eg. declared in class</summary>
        /// <param name="lateBound"></param>
        /// <returns>members as explained above.</returns>
        internal List<SymbolReference> FindMembersThatMatchLateBoundMessage(SymbolReference lateBound)
        {
            // Searches only class definitions flagged as instantiated, and each class reports the
            // member it has or inherits. Example: if B and C both inherit method m from A, both
            // yield A's m, which is added once.
            List<SymbolReference> matches = new List<SymbolReference>();
            SymbolReference refMember;
            foreach (SymbolReference sr in this.Lex.UserSymbolList)
            {
                if (sr.UsedAs == SymbolUsedAs.Class)
                {
                    if (sr.IsTheDefinition() && sr.ClassData.Instantiated)
                    {
                        if (sr.HasOrInheritsMember(lateBound.Identifier, out refMember))
                        {
                            if (!matches.Contains(refMember))
                                // declared classes can be added multiple times
                                matches.Add(refMember); // class could have been listed multiple source locations
                        }
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// Works like AnyLateBoundMessagesNamed but returns every match.
        /// </summary>
        internal List<SymbolReference> LateBoundMessagesNamed(string msgName)
        {
            List<SymbolReference> msgs = new List<SymbolReference>();
            foreach (SymbolReference sr in this.Lex.UserSymbolList)
            {
                if (sr.TokenType == TokType.LateBoundMessage)
                    if (sr.NameIs(msgName))
                    {
                        msgs.Add(sr);
                    }
            }
            return msgs;
        }

        #endregion

        #region " ---- Development Debugging ----"
        /// <summary>
        /// Folds an expression tree to a single integer constant, or returns null when it cannot.
        /// The result is the leftmost leaf node itself with its Value overwritten, so the tree
        /// passed in is changed. At the top, constant leaves of any type come back unchanged; below
        /// an operator only integers are accepted. Example: '2 + 3' writes 5 into the node for 2
        /// and returns that node.
        /// </summary>
        internal ParseNode EvaluateConstantExpression(ParseNode node)
        {
            if (node == null) return null;
            switch (node.Type)
            {
                case TokType.IntegerConstant:
                case TokType.FloatConstant:
                case TokType.StringConstant:
                    return node;
            }

            ParseNode lhs = this.EvaluateConstantExpression(node.LHS);
            if (lhs == null)
            {
                return null;
            }

            // assuming int result for now..
            if (lhs.Type != TokType.IntegerConstant)
            {
                this.Lex.NonFatalSyntaxError("[Can only evaluate integer expressions, currently.]");
                return null;
            }

            // Prefix and postfix nodes use only their LHS. Examples: UnaryMinus 5 gives -5,
            // IsFalse 0 gives 1, IsFalse 5 gives 0, and Inv 5 gives -6.
            if (IsPrefixOperator(node.Type) || IsPostfixOperator(node.Type))
            {
                switch (node.Type)
                {
                    case TokType.UnaryMinus: lhs.Value = -(int)lhs.Value; break;
                    case TokType.IsFalse: lhs.Value = (int)lhs.Value == 0 ? 1 : 0; break;
                    case TokType.Inv: lhs.Value = ~(int)lhs.Value; break;
                    case TokType.Abs: lhs.Value = Math.Abs((int)lhs.Value); break;

                    default: EvalNotImplemented(node, lhs); break;
                }
            }
            else
            {
                ParseNode rhs = this.EvaluateConstantExpression(node.RHS);
                if (rhs == null)
                {
                    this.Lex.NonFatalSyntaxError("Null in expression RHS??");
                    return null;
                }

                if (rhs.Type != TokType.IntegerConstant)
                {
                    this.Lex.NonFatalSyntaxError("Expected constant integer expression");
                    return null;
                }

                // Comparisons give 1 or 0. GreaterThanOrEq and LessThanOrEq invert the strict
                // opposite test: 3 >= 3 is 'not 3 < 3', so 1. Shift counts follow C#, which uses
                // only the low five bits of the count for an int, so 1 << 33 gives 2.
                switch (node.Type)
                {
                    case TokType.Minus: lhs.Value = (int)lhs.Value - (int)rhs.Value; break;
                    case TokType.Plus: lhs.Value = (int)lhs.Value + (int)rhs.Value; break;
                    case TokType.Star: lhs.Value = (int)lhs.Value * (int)rhs.Value; break;
                    case TokType.Slash:
                    // Slash and Div both use integer division: 7/2 gives 3. A zero right operand
                    // is an error, and the expression is not constant.
                    case TokType.Div:
                        if ((int)rhs.Value == 0)
                        {
                            this.Lex.NonFatalSyntaxError("Division by zero.", node.Token);
                            return null;
                        }
                        // C# integer division truncates toward zero, so -7 / 2 gives -3.
                        lhs.Value = (int)lhs.Value / (int)rhs.Value; break;
                    case TokType.Equals: lhs.Value = (int)lhs.Value == (int)rhs.Value ? 1 : 0; break;
                    case TokType.GreaterThan: lhs.Value = (int)lhs.Value > (int)rhs.Value ? 1 : 0; break;
                    case TokType.GreaterThanOrEq: lhs.Value = (int)lhs.Value < (int)rhs.Value ? 0 : 1; break;
                    case TokType.LessThan: lhs.Value = (int)lhs.Value < (int)rhs.Value ? 1 : 0; break;
                    case TokType.LessThanOrEq: lhs.Value = (int)lhs.Value > (int)rhs.Value ? 0 : 1; break;
                    case TokType.And: lhs.Value = (int)lhs.Value & (int)rhs.Value; break;
                    case TokType.Or: lhs.Value = (int)lhs.Value | (int)rhs.Value; break;
                    case TokType.Eor: lhs.Value = (int)lhs.Value ^ (int)rhs.Value; break;
                    case TokType.ShiftLeft: lhs.Value = (int)lhs.Value << (int)rhs.Value; break;
                    case TokType.ShiftRight: lhs.Value = (int)lhs.Value >> (int)rhs.Value; break;

                    default: EvalNotImplemented(node, lhs); break;
                }
            }

            return lhs;
        }

        /// <summary>
        /// After the report, the operand is set to 1 and still returned as a constant, so a caller
        /// such as ParseCase carries on with 1. A later Case value that also folds to 1 is then
        /// reported as a duplicate.
        /// </summary>
        private void EvalNotImplemented(ParseNode node, ParseNode lhs)
        {
            this.Lex.NonFatalSyntaxError(String.Format("Constant folding '{0}' not yet implemented.", node.Type.ToText()), node.Token);
            lhs.Value = 1; // try to stop further errors.
        }
        #endregion
    }
}
