/*
 * Declares plain value structures and enumerations used when formatting and printing editor text,
 * with all fields public.
 */
using System;

namespace ScintillaNET
{
    #region Public Structures

    public struct CharacterRange
    {
        public int cpMin;
        public int cpMax;
    }

    public enum InformationType
    {
        Nothing = 0,
        PageNumber = 1,
        DocumentName = 2
    }

    public enum PageInformationBorder
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Box = 3
    }

    public enum PrintColorMode
    {
        Normal = 0,
        InvertLight = 1,
        BlackOnWhite = 2,
        ColorOnWhite = 3,
        ColorOnWhiteDefaultBackground = 4
    }

    /// <summary>
    /// Bundles two device context handles, two print rectangles and a character range into one
    /// value describing what to format.
    /// </summary>
    public struct RangeToFormat
    {
        public IntPtr hdc;
        public IntPtr hdcTarget;
        public PrintRectangle rc;
        public PrintRectangle rcPage;
        public CharacterRange chrg;
    }
    #endregion Public Structures
}
