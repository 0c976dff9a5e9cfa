using System.Text.RegularExpressions;

namespace VenomIDE2
{
    internal partial class SourceCode
    {
        /// <summary>
        /// The closed file's text split into lines, each keeping its line ending as editor lines
        /// do, so summing lengths gives positions. Built on first use and kept in _cachedLines
        /// until the file is read again.
        /// </summary>
        private string[] cachedLineArray
        {
            get
            {
                if (_cachedLines == null)
                    _cachedLines = Regex.Split(closedFileText, "(?<=\n)");
                return _cachedLines;
            }
        }
    }
}
