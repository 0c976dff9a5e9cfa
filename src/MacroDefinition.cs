using System;
using System.Collections.Generic;
using System.Text;

namespace VenomIDE2
{
    /// <summary>
    /// A #Define'd macro. Open starts an expansion: a copy of the definition that the lexer reads
    /// characters from (its CurrentMacro) until the text runs out, when reading goes back to the
    /// macro or file it was opened from. An expansion met inside another one chains to it.
    /// </summary>
    internal class MacroDefinition
    {
        internal string Identifier;
        private VenomLexer lexer;
        private SymbolReference macro;
        private string body;
        private Dictionary<string, SymbolReference> parameters;

        // State of one expansion.
        private string text;
        private int readPoint;
        private MacroDefinition outerMacro;

        /// <summary>
        /// parameters is null for a macro written without a parameter list.
        /// </summary>
        internal MacroDefinition(VenomLexer lexer, SymbolReference macro, string body, Dictionary<string, SymbolReference> parameters)
        {
            this.lexer = lexer;
            this.macro = macro;
            this.body = body;
            this.parameters = parameters;
            Identifier = macro.Identifier;
        }

        /// <summary>
        /// Reads the call's arguments (when the macro has parameters) from where the lexer is
        /// reading, then makes the expansion the lexer's current macro. A macro met again inside
        /// its own expansion is reported and not expanded, since it would never end.
        /// </summary>
        internal void Open()
        {
            for (MacroDefinition open = lexer.CurrentMacro; open != null; open = open.outerMacro)
            {
                if (open.macro == macro)
                {
                    lexer.NonFatalSyntaxError("Macro " + Identifier + " used inside itself");
                    return;
                }
            }

            MacroDefinition expansion = (MacroDefinition)MemberwiseClone();
            expansion.text = parameters == null ? body : SubstituteArguments(lexer.ReadMacroArgs());
            expansion.readPoint = 0;
            expansion.outerMacro = lexer.CurrentMacro;
            lexer.CurrentMacro = expansion;
        }

        /// <summary>
        /// The body with each parameter name replaced by the text of its argument; quoted text is
        /// left as written. A missing argument gives empty text. Example: with "#Define SQ(x) x*x",
        /// SQ(a+1) reads "a+1*a+1 ".
        /// </summary>
        private string SubstituteArguments(List<string> args)
        {
            StringBuilder expanded = new StringBuilder();
            int i = 0;
            while (i < body.Length)
            {
                char ch = body[i];
                int start = i;
                if (ch == '"' || ch == '\'')
                {
                    // Up to and including the closing quote; a backslash takes the next character.
                    for (++i; i < body.Length && body[i] != ch; ++i)
                    {
                        if (body[i] == '\\') ++i;
                    }
                    i = Math.Min(i + 1, body.Length);
                    expanded.Append(body, start, i - start);
                }
                else if (ch.IsVenomId())
                {
                    // A run starting with a digit is a number and is never a parameter name.
                    while (i < body.Length && body[i].IsVenomId()) ++i;
                    string word = body.Substring(start, i - start);
                    SymbolReference parameter;
                    if (ch.IsVenomIdStart() && parameters.TryGetValue(word, out parameter))
                        expanded.Append(parameter.ReferenceNumber < args.Count ? args[parameter.ReferenceNumber] : "");
                    else
                        expanded.Append(word);
                }
                else
                {
                    expanded.Append(ch);
                    ++i;
                }
            }
            return expanded.ToString();
        }

        /// <summary>
        /// The next character of the expansion; when it has run out the expansion closes and the
        /// character comes from the outer macro or the file.
        /// </summary>
        internal char ReadChar()
        {
            if (readPoint < text.Length)
                return text[readPoint++];
            Close();
            return lexer.ReadChar();
        }

        internal void ReplaceChar()
        {
            --readPoint;
        }

        /// <summary>
        /// Ends this expansion; reading resumes in the outer macro or the file, after the call.
        /// </summary>
        internal void Close()
        {
            lexer.CurrentMacro = outerMacro;
        }
    }
}
