using System;

namespace VenomIDE2
{
    /// <summary>
    /// One message from the parser, tied to the token it is about. Levels above Warning count as
    /// errors.
    /// </summary>
    internal class SyntaxErrorClass
    {
        internal enum ErrorLevel { Warning, NonFatal, Fatal }
        internal ErrorLevel Level;
        internal Token Token;
        internal string Text;

        internal SyntaxErrorClass(string text, Token token, ErrorLevel level = ErrorLevel.NonFatal)
        {
            Text = text;
            Token = token;
            Level = level;
        }

        /// <summary>
        /// Marks the token's span in its open editor, as a warning or as an error; nothing happens
        /// when the file is not open.
        /// </summary>
        internal void ShowIndicator()
        {
            EditorForm editForm = Token.EditForm;
            if (editForm == null)
                return;
            IndicatorTypes indicator = Level == ErrorLevel.Warning ? IndicatorTypes.Warning : IndicatorTypes.SyntaxError;
            new Range(editForm.Editor, Token.Position, Token.Position + Token.Length).SetIndicator((int)indicator);
        }

        /// <summary>
        /// The text the error list shows, e.g. "Syntax error, line 12: Duplicate Case value."
        /// </summary>
        public override string ToString()
        {
            return Level.ToText() + ", line " + Token.LineNumber + ": " + Text;
        }
    }

    /// <summary>
    /// Thrown by a fatal syntax error to abandon the item being parsed; the parser resynchronises.
    /// </summary>
    internal class SyntaxErrorException : Exception { }

    /// <summary>
    /// Ends the parse of the remaining files of a list (ParseSourceList catches it).
    /// </summary>
    internal class TooManyErrorsexception : Exception { }
}
