// Stand-in for ScintillaNET (see Scintilla.cs): the style and indicator tables of the editor.
using System.Drawing;

namespace ScintillaNET
{
    /// <summary>
    /// Container: the owner styles the text when StyleNeeded asks it to; Null: nothing does.
    /// </summary>
    public enum Lexer { Null, Container }

    /// <summary>
    /// One entry of the style table; a position shows the look of the style it holds.
    /// </summary>
    public class Style
    {
        public const int Default = 32;
        public const int BraceLight = 34;
        public const int BraceBad = 35;

        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public string Font { get; set; }
        public int Size { get; set; }

        public Style()
        {
            Reset();
        }

        internal void Reset()
        {
            ForeColor = Color.Black;
            BackColor = Color.White;
            Bold = false;
            Italic = false;
            Font = "Verdana";
            Size = 8;
        }

        internal void CopyFrom(Style other)
        {
            ForeColor = other.ForeColor;
            BackColor = other.BackColor;
            Bold = other.Bold;
            Italic = other.Italic;
            Font = other.Font;
            Size = other.Size;
        }
    }

    /// <summary>
    /// Squiggle is drawn as an underline of the text, StraightBox as the back colour of the text.
    /// </summary>
    public enum IndicatorStyle { Squiggle, StraightBox }

    public class Indicator
    {
        public IndicatorStyle Style { get; set; }
        public Color ForeColor { get; set; } = Color.Green;
    }
}
