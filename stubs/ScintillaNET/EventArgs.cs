// Stand-in for ScintillaNET (see Scintilla.cs): the data of the editor's events.
using System;

namespace ScintillaNET
{
    /// <summary>
    /// Text inserted at, or deleted from, Position.
    /// </summary>
    public class ModificationEventArgs : EventArgs
    {
        public int Position { get; }
        public string Text { get; }

        internal ModificationEventArgs(int position, string text)
        {
            Position = position;
            Text = text;
        }
    }

    [Flags]
    public enum UpdateChange
    {
        Content = 1,
        Selection = 2,
        VScroll = 4
    }

    public class UpdateUIEventArgs : EventArgs
    {
        public UpdateChange Change { get; }

        internal UpdateUIEventArgs(UpdateChange change)
        {
            Change = change;
        }
    }

    /// <summary>
    /// The text up to Position is about to be shown and is styled only up to GetEndStyled().
    /// </summary>
    public class StyleNeededEventArgs : EventArgs
    {
        public int Position { get; }

        internal StyleNeededEventArgs(int position)
        {
            Position = position;
        }
    }
}
