// Stand-in for ScintillaNET (see Scintilla.cs): the lines of the editor's text.
using System;
using System.Collections.Generic;

namespace ScintillaNET
{
    /// <summary>
    /// A line ends after "\r\n", "\n" or a lone "\r"; there is always one line more than there are
    /// line ends, so text ending in a line end has an empty last line.
    /// </summary>
    public class LineCollection
    {
        private readonly Scintilla scintilla;

        internal LineCollection(Scintilla scintilla)
        {
            this.scintilla = scintilla;
        }

        public int Count { get { return scintilla.LineStarts.Count; } }

        /// <summary>
        /// A negative index gives the first line; an index past the last line gives an empty line
        /// at the end of the text, as Scintilla's position of the line after the last is the end of
        /// the text.
        /// </summary>
        public Line this[int index] { get { return new Line(scintilla, Math.Max(0, index)); } }
    }

    public class Line
    {
        private readonly Scintilla scintilla;

        public int Index { get; }

        internal Line(Scintilla scintilla, int index)
        {
            this.scintilla = scintilla;
            Index = index;
        }

        public int Position { get { return StartOf(Index); } }

        /// <summary>
        /// The position after the line end, which is where the next line starts.
        /// </summary>
        public int EndPosition { get { return StartOf(Index + 1); } }

        /// <summary>
        /// The text of the line with its line end.
        /// </summary>
        public string Text { get { return scintilla.GetTextRange(Position, EndPosition - Position); } }

        /// <summary>
        /// Every line is as high as the control's plain look.
        /// </summary>
        public int Height { get { return scintilla.Font.Height; } }

        private int StartOf(int index)
        {
            List<int> starts = scintilla.LineStarts;
            return index < starts.Count ? starts[index] : scintilla.TextLength;
        }
    }
}
