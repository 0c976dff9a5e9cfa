/*
 * Holds the data used by autocompletion. VenomNativeName pairs a name with an index and a Type,
 * and tags the names String, Class and Array with an IsName kind. AutoCompletionContext takes a
 * snapshot at construction of the partial word, its symbol and its start position. It also records
 * the class and procedure scope from the EditorForm and flags derived from the symbol's token type
 * and the current line's text.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace VenomIDE2
{
    internal class VenomNativeName
    {
        internal string Name;
        internal int index;
        internal Type type;
        internal IsName isName;

        internal enum IsName { None, Class, Array, String };
        internal enum Type { None, ClassName, MessageName, SystemImpliedMessage };

        internal VenomNativeName(string n, int i, Type t)
        {
            Name = n;
            index = i;
            type = t;
            SetSpecialType();
        }

        /// <summary>
        /// Compares the name with String, Class and Array through UncasedEquals. Any other name
        /// gets IsName.None, so it runs once per instance from the constructor after Name is set.
        /// </summary>
        private void SetSpecialType()
        {
            // Set a Special type for some names
            if (Name.UncasedEquals("String"))
                isName = IsName.String;
            else if (Name.UncasedEquals("Class"))
                isName = IsName.Class;
            else if (Name.UncasedEquals("Array"))
                isName = IsName.Array;
            else
                isName = IsName.None;
        }
        /// <summary>
        /// Returns only Name, so any string conversion of the item shows the bare name without
        /// index or type.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }



    internal class AutoCompletionContext
    {
        public string IncompleteWord;
        public SymbolReference IncompleteSymbol;
        public bool MatchWithinWords;
        public SymbolReference CurrentClass;
        public SymbolReference CurrentProcedure;
        public bool LateBoundMessage;
        public bool PreProcessorContext;
        public int WordStartPosition;
        public bool NoSymbolContext; // No Variable, Local, Class, Etc - Just typing :  
        public bool IsDefinition;
        public bool IsMethodDefinition;

        internal AutoCompletionContext(EditorForm editForm, string IncompleteWord, SymbolReference IncompleteSymbol, int WordStartPosition)
        {
            this.IncompleteWord = IncompleteWord;
            this.IncompleteSymbol = IncompleteSymbol;
            this.WordStartPosition = WordStartPosition;
            MatchWithinWords = false;
            // SymbolContextFrom reads IncompleteSymbol, so it has to run after the field
            // assignments above.
            SymbolContextFrom(editForm);
            editForm.GetScope(out CurrentClass, out CurrentProcedure);
            // The null check short-circuits, so a missing symbol gives false without calling
            // IsTheDefinition.
            IsDefinition = IncompleteSymbol != null && IncompleteSymbol.IsTheDefinition();
            IsMethodDefinition = IsDefinition && (IncompleteSymbol.UsedAs == SymbolUsedAs.Method);
            // True when there is no symbol at all or the token is an UnknownName, meaning plain
            // typing with nothing resolved.
            NoSymbolContext = IncompleteSymbol == null || IncompleteSymbol.TokenType == TokType.UnknownName;
        }

        private void SymbolContextFrom(EditorForm editForm)
        {
            LateBoundMessage = IncompleteSymbol != null && (IncompleteSymbol.TokenType == TokType.LateBoundMessage ||
                                        IncompleteSymbol.TokenType == TokType.VenomMessage);
            char firstChar = VenomIdeExtensions.CurrentLineObject(editForm.Editor).Text.FirstNonWhitespaceCharacter();
            // Only a line whose first non-whitespace character is '#' and which has no symbol
            // counts. For example, "  #def" with IncompleteSymbol null sets PreProcessorContext to
            // true.
            if (firstChar == '#' && IncompleteSymbol == null)
                PreProcessorContext = true;
            else
                PreProcessorContext = false;
        }

        /// <summary>
        /// Writes one field per line and ends with an END Context marker.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(base.ToString() + ":");
            sb.AppendLine("IncompleteWord: " + IncompleteWord);
            sb.AppendLine("MatchWithinWords: " + MatchWithinWords);
            sb.AppendLine("CurrentClass: " + CurrentClass);
            sb.AppendLine("CurrentProcedure: " + CurrentProcedure);
            sb.AppendLine("LateBoundMessage: " + LateBoundMessage);
            sb.AppendLine("PreProcessorContext: " + PreProcessorContext);
            sb.AppendLine("WordStartPosition: " + WordStartPosition);
            sb.AppendLine("NoSymbolContext: " + NoSymbolContext);
            sb.AppendLine("IsDefinition: " + IsDefinition);

            sb.AppendLine("END Context");
            return sb.ToString();
        }

    }


}
