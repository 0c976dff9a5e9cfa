/*
 * Records one lexed token with its type, value, source location and length, taken from the lexer's
 * state when it is built. It lazily creates a symbol reference for itself, can move the editor to
 * its position, reports whether its type falls in the name-like ranges of TokType, and can change
 * its type while keeping the symbol reference in step.
 */
using System;

namespace VenomIDE2
{
   internal class Token {
      public TokType Type;
      public object Value;
      public SourceCode SourceCode;
      public int LineNumber;
      public int Column;
      public int Position;
      public int Length;
      public StructuralIndentation Indent;
		
		
      private SymbolReference _SymbolRef;
		
      /// <summary>
      /// The line, column, position and length all come from the lexer's current token state, so
      /// the token must be built while the lexer is still on that token.
      /// </summary>
      public Token(VenomLexer lex, TokType type, object val) {
         Type = type;
         Value = val;
         LineNumber = lex.TokenStartLine;
         Column = lex.TokenStartColumn;
         Position = lex.TokenStartPosition;
         this.SourceCode = lex.SourceCode;
         Length = lex.CurrentTokenLength();
      }
      public Token(VenomLexer lex, TokType type)
      : this(lex, type, null) {
      }
      public Token(VenomLexer lex)
      : this(lex, TokType.Unknown) {
      }
	  
      public static Token FromLexState(VenomLexer lex) {
         return new Token(lex);
      }

      /// <summary>
      /// Created on first read and then reused, so each token has at most one symbol reference.
      /// </summary>
      public SymbolReference SymbolRef {
         get {
            if(_SymbolRef == null)
               _SymbolRef = new SymbolReference(this);
            return _SymbolRef;
         }
      }

      public override string ToString() {
         return Type + " (" + (Value == null ? "" : Value.ToString()) + ") Line " + LineNumber + ", " + Column;
      }
      /// <summary>
      /// Does nothing when the source code has no editor form to navigate in.
      /// </summary>
      internal void Goto() {
         if(EditForm != null) EditForm.NavigateTo(Position);
      }

      internal EditorForm EditForm { get { return this.SourceCode.EditorForm; } }

      internal bool IsNameLike() {
         // Name-like token types sit between NamelikeTokensStart and NamelikeTokensEnd in TokType.
         return Type > TokType.NamelikeTokensStart && Type < TokType.NamelikeTokensEnd;
      }

      internal bool IsAssignableName() {
         // Only the name-like types before NameLikeTokensAssignmentEnd can be assigned to, a
         // subset of IsNameLike.
         return Type > TokType.NamelikeTokensStart && Type < TokType.NameLikeTokensAssignmentEnd;
      }
      public string SourceLine() {
         return this.SourceCode.Line(LineNumber - 1).Trim();
      }
		
      /// <summary>
      /// Reading SymbolRef here creates the reference if needed, so its token type always matches
      /// the new type.
      /// </summary>
      internal void ChangeType(TokType newType) {
         Type = newType;
         SymbolRef.TokenType = newType;
      }

   }
}
