// Stand-in for ScintillaNET (see Scintilla.cs): printing. Scintilla formats a range of its text
// onto a device context; Mono's printing and print preview give a Graphics that has none (its
// GetHdc handle does not make a Graphics again), so here the range is drawn with that Graphics.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ScintillaNET
{
    /// <summary>
    /// A rectangle of the page, in the units of the Graphics the page is drawn with.
    /// </summary>
    public struct PrintRectangle
    {
        public int Left, Top, Right, Bottom;

        public PrintRectangle(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public partial class Scintilla
    {
        /// <summary>
        /// Gives each character its own advance, spaces included, and the height of its line.
        /// </summary>
        private static readonly StringFormat printFormat = new StringFormat(StringFormat.GenericTypographic)
        {
            FormatFlags = StringFormat.GenericTypographic.FormatFlags | StringFormatFlags.MeasureTrailingSpaces
        };

        /// <summary>
        /// Draws the text of range.chrg into range.rc in the colours and fonts of its styles (the
        /// zoom left out), row under row, as many whole rows as fit (one at least), and returns
        /// where the next page starts: the position after the last row drawn. A line wider than rc
        /// goes on in the next row; a tab reaches to the next tab stop. As Scintilla does, text the
        /// container lexer has not styled yet is asked for first (StyleNeeded). The graphics
        /// stands for the device contexts hdc and hdcTarget, which are not used, nor is rcPage.
        /// Sizes are measured on the graphics, whose transform Font.GetHeight would not follow.
        /// </summary>
        public int FormatRange(Graphics graphics, RangeToFormat range)
        {
            int position = Clamp(range.chrg.cpMin), end = Clamp(range.chrg.cpMax);
            if (Lexer == Lexer.Container && end > endStyled) StyleNeeded?.Invoke(this, new StyleNeededEventArgs(end));
            var looks = new Dictionary<int, Look>();
            var sizes = new Dictionary<(Font, char), SizeF>();
            Look plainLook = PrintLook(Style.Default, looks);
            SizeF space = Measure(graphics, ' ', plainLook.Font, sizes);
            float tabWidth = TabWidth * space.Width;
            var cells = new List<(int Position, float X, float Width)>();
            float y = range.rc.Top;
            while (position < end)
            {
                float x = range.rc.Left, height = space.Height;
                int stop = position;
                cells.Clear();
                for (; stop < end && !IsLineEnd(stop); stop++)
                {
                    Look look = PrintLook(styles[stop], looks);
                    SizeF size = Measure(graphics, text[stop], look.Font, sizes);
                    float width = text[stop] == '\t' ? tabWidth - (x - range.rc.Left) % tabWidth : size.Width;
                    if (x + width > range.rc.Right && stop > position) break;
                    cells.Add((stop, x, width));
                    x += width;
                    height = Math.Max(height, size.Height);
                }
                if (y + height > range.rc.Bottom && y > range.rc.Top) break;
                DrawRow(graphics, cells, y, height, looks);
                y += height;
                // A row that reaches the end of its line goes on after the line end.
                position = stop < end && IsLineEnd(stop) ? Math.Min(Lines[LineFromPosition(stop) + 1].Position, end) : stop;
            }
            foreach (Look look in looks.Values) look.Font.Dispose();
            return position;
        }

        /// <summary>
        /// Each run of one back colour is filled, then each character drawn in its own place.
        /// </summary>
        private void DrawRow(Graphics graphics, List<(int Position, float X, float Width)> cells, float y, float height, Dictionary<int, Look> looks)
        {
            for (int first = 0, next; first < cells.Count; first = next)
            {
                int back = PrintLook(styles[cells[first].Position], looks).Back;
                for (next = first + 1; next < cells.Count && PrintLook(styles[cells[next].Position], looks).Back == back; next++) { }
                using (var brush = new SolidBrush(Color.FromArgb(back)))
                    graphics.FillRectangle(brush, cells[first].X, y, cells[next - 1].X + cells[next - 1].Width - cells[first].X, height);
            }
            foreach (var cell in cells)
            {
                if (char.IsWhiteSpace(text[cell.Position])) continue;
                Look look = PrintLook(styles[cell.Position], looks);
                using (var brush = new SolidBrush(Color.FromArgb(look.Fore)))
                    graphics.DrawString(text[cell.Position].ToString(), look.Font, brush, cell.X, y, printFormat);
            }
        }

        private Look PrintLook(int style, Dictionary<int, Look> looks)
        {
            Look look;
            if (looks.TryGetValue(style, out look)) return look;
            Style shown = Styles[style];
            FontStyle fontStyle = (shown.Bold ? FontStyle.Bold : 0) | (shown.Italic ? FontStyle.Italic : 0);
            look = new Look { Fore = shown.ForeColor.ToArgb(), Back = shown.BackColor.ToArgb(), Font = new Font(shown.Font, shown.Size, fontStyle) };
            looks[style] = look;
            return look;
        }

        private static SizeF Measure(Graphics graphics, char c, Font font, Dictionary<(Font, char), SizeF> sizes)
        {
            SizeF size;
            if (!sizes.TryGetValue((font, c), out size))
                sizes[(font, c)] = size = graphics.MeasureString(c.ToString(), font, PointF.Empty, printFormat);
            return size;
        }
    }
}
