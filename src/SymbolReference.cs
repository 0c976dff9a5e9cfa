using System;
using System.Collections.Generic;

namespace VenomIDE2
{
    /// <summary>
    /// One use or definition of a name found by the lexer. A definition points at itself through
    /// Definition; a use points at the definition it was linked to, or null while none is known.
    /// LineNumber is one-based, as on the token it was made from.
    /// </summary>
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

        /// <summary>
        /// Takes the name from the token's value, and its type, place and source from the token.
        /// </summary>
        internal SymbolReference(Token token)
        {
            Identifier = Convert.ToString(token.Value);
            TokenType = token.Type;
            SourceCode = token.SourceCode;
            Position = token.Position;
            LineNumber = token.LineNumber;
        }

        /// <summary>
        /// A name with no place in the source, such as a keyword or native name offered by
        /// autocompletion.
        /// </summary>
        internal SymbolReference(string identifier, SymbolUsedAs usedAs)
        {
            Identifier = identifier;
            UsedAs = usedAs;
        }

        /// <summary>
        /// A null scope means global; otherwise the procedure, class or macro the name belongs to.
        /// </summary>
        internal void FlagAsDefinitionAndSetScope(SymbolReference scope)
        {
            Definition = this;
            Scope = scope;
        }

        internal bool IsTheDefinition()
        {
            return Definition == this;
        }

        /// <summary>
        /// True for the one-based lines from the definition's line through LinesLong lines; a
        /// symbol with no body (LinesLong 0) contains no line.
        /// </summary>
        internal bool ContainsLine(int line)
        {
            return line >= LineNumber && line < LineNumber + LinesLong;
        }

        /// <summary>
        /// The body ends on the given one-based line, counted inclusively: a procedure on line 4
        /// ending on line 9 is 6 lines long.
        /// </summary>
        internal void SetEndOfBody(int line)
        {
            LinesLong = line - LineNumber + 1;
        }

        /// <summary>
        /// A token standing at this symbol's place, so an error can be reported where the symbol
        /// was written rather than where the lexer is now.
        /// </summary>
        internal Token GenerateToken(VenomLexer lexer)
        {
            Token token = new Token(lexer, TokenType, Identifier);
            token.SourceCode = SourceCode;
            token.LineNumber = LineNumber;
            token.Position = Position;
            token.Length = Identifier.Length;
            return token;
        }

        internal bool HasOrInheritsMember(string name)
        {
            SymbolReference member;
            return HasOrInheritsMember(name, out member);
        }

        /// <summary>
        /// Looks in this class's members, then up the base classes; the nearest class that has the
        /// name gives the member.
        /// </summary>
        internal bool HasOrInheritsMember(string name, out SymbolReference member)
        {
            if (ClassData.Members.TryGetValue(name, out member))
                return true;
            if (ClassData.BaseClassRef != null)
                return ClassData.BaseClassRef.HasOrInheritsMember(name, out member);
            return false;
        }

        /// <summary>
        /// True when otherClass is a base class of this one, at any depth; a class does not
        /// inherit itself.
        /// </summary>
        internal bool Inherits(SymbolReference otherClass)
        {
            for (SymbolReference baseClass = ClassData.BaseClassRef; baseClass != null; baseClass = baseClass.ClassData.BaseClassRef)
            {
                if (baseClass == otherClass)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Code inside this class sees all of its own members and the inherited ones that are not
        /// Private.
        /// </summary>
        internal bool MemberVisibleWithinClass(string name, out SymbolReference member)
        {
            if (ClassData.Members.TryGetValue(name, out member))
                return true;
            if (ClassData.BaseClassRef != null && ClassData.BaseClassRef.HasOrInheritsMember(name, out member)
                && member.AccessModifier != MemberAccessModifier.Private)
                return true;
            member = null;
            return false;
        }

        internal bool NameIs(string name)
        {
            return Identifier.UncasedEquals(name);
        }

        /// <summary>
        /// The definitions the symbol map lists: classes with their members and methods,
        /// procedures, arrays, text blocks and macros.
        /// </summary>
        internal bool IsMapCandidate()
        {
            if (!IsTheDefinition())
                return false;
            switch (UsedAs)
            {
                case SymbolUsedAs.Class:
                case SymbolUsedAs.Procedure:
                case SymbolUsedAs.Method:
                case SymbolUsedAs.Constructor:
                case SymbolUsedAs.Member:
                case SymbolUsedAs.Array:
                case SymbolUsedAs.TextBlock:
                    return true;
            }
            return TokenType == TokType.MacroName;
        }

        /// <summary>
        /// The trimmed text of the line the symbol is on.
        /// </summary>
        internal string SourceLine()
        {
            return SourceCode.Line(LineNumber - 1).Trim();
        }

        public override string ToString()
        {
            return UsedAs.ToText() + " " + Identifier + " (" + TokenType + ") Line " + LineNumber;
        }
    }

    /// <summary>
    /// What a class definition holds: its members and methods by name (case ignored), its base
    /// class's definition, its Initialise method and whether any code makes one.
    /// </summary>
    internal class VenomClassData
    {
        internal Dictionary<string, SymbolReference> Members = new Dictionary<string, SymbolReference>(StringComparer.OrdinalIgnoreCase);
        internal SymbolReference BaseClassRef;
        internal SymbolReference Constructor;
        internal bool Instantiated;
    }
}
