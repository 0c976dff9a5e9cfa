using System;
using System.Collections.Generic;

namespace VenomIDE2
{
    internal class SymbolReference
    {
        internal string Identifier;
        internal TokType TokenType;
        internal SymbolUsedAs UsedAs;
        internal SymbolUsedFor UsedHereFor;
        internal MemberAccessModifier AccessModifier;
        internal SymbolReference Definition;
        internal SymbolReference Scope;
        internal VenomClassData ClassData;
        internal MacroDefinition MacroDef;
        internal SourceCode SourceCode;
        internal int Position;
        internal int LineNumber;
        internal int LinesLong;
        internal int ParameterCount;
        internal int ReferenceNumber;
        internal bool Visited;

        internal SymbolReference(Token token) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal SymbolReference(string identifier, SymbolUsedAs usedAs) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal void FlagAsDefinitionAndSetScope(SymbolReference scope) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal bool IsTheDefinition() { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal bool ContainsLine(int line) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal void SetEndOfBody(int line) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal Token GenerateToken(VenomLexer lexer) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal bool HasOrInheritsMember(string name) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal bool HasOrInheritsMember(string name, out SymbolReference member) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal bool Inherits(SymbolReference otherClass) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal bool MemberVisibleWithinClass(string name, out SymbolReference member) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal bool NameIs(string name) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal bool IsMapCandidate() { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal string SourceLine() { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
    }

    internal class VenomClassData
    {
        internal Dictionary<string, SymbolReference> Members = new Dictionary<string, SymbolReference>(StringComparer.OrdinalIgnoreCase);
        internal SymbolReference BaseClassRef;
        internal SymbolReference Constructor;
        internal bool Instantiated;
    }

    internal class NavigationNode
    {
        internal string Text;
        internal NavigationNode(SymbolReference symbolReference) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
    }

    internal class MacroDefinition
    {
        internal string Identifier;
        internal MacroDefinition(VenomLexer lexer, SymbolReference macro, string body, Dictionary<string, SymbolReference> parameters) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal void Open() { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal char ReadChar() { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal void ReplaceChar() { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal void Close() { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
    }

    internal class SyntaxErrorClass
    {
        internal enum ErrorLevel { Warning, NonFatal, Fatal }
        internal ErrorLevel Level;
        internal Token Token;
        internal SyntaxErrorClass(string text, Token token, ErrorLevel level = ErrorLevel.NonFatal) { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
        internal void ShowIndicator() { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); }
    }

    internal class SyntaxErrorException : Exception { }
    internal class TooManyErrorsexception : Exception { }

    internal partial class SourceCode
    {
        private string[] cachedLineArray { get { throw new NotImplementedException("Parser core: symbols, syntax errors, macros and the background parse"); } }
    }
}
