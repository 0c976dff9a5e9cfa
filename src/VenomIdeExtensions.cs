/*
 * Collects stateless extension methods for the IDE: Scintilla helpers for ranges, lines and
 * selections; string helpers for slicing, parsing, escaping and identifier tests; regex-based find
 * routines; WinForms helpers for forms, menus and grid combo cells; and display text for token and
 * symbol enums. The class holds no fields, so the methods share no state and depend only on their
 * arguments. Several build on each other. FindAt and AllMatches both pass the search term through
 * CreateRegexSearchTermFrom, RegexOptionsFrom and then VaidateRegexPattern.
 * WholeLineSelectionRange chains GetSelectionLines, SelectLines and SelectionRange. Autocompletion
 * filtering runs AddMatchingVenomItems, then AutoCompleteMatch, then AddIfNotPresent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ScintillaNET;
using System.Text.RegularExpressions;
using System.Linq;

namespace VenomIDE2
{
	static class VenomIdeExtensions
	{
		public static void StyleRun(this Scintilla scintilla, int start, int length, int style)
		{
			// StartStyling must come first, because SetStyling applies the style to the given
			// length starting from the position set by StartStyling.
			scintilla.StartStyling(start);
			scintilla.SetStyling(length, style);
		}

		public static Range SelectionRange(this Scintilla scintilla)
		{
			// Scintilla can keep SelectionStart greater than SelectionEnd, so this range follows
			// whatever order the control reports.
			return new Range(scintilla, scintilla.SelectionStart, scintilla.SelectionEnd);
		}

        // Range between start & (exclusive) end positions in the Scintilla control.
		public static Range GetRange(this Scintilla scintilla, Line line)
		{
			return new Range(scintilla, line.Position, line.EndPosition);
		}

		public static Range GetRange(this Scintilla scintilla, int start, int end)
		{
			return new Range(scintilla, start, end);
		}

		public static Range GetRange(this Scintilla scintilla)
		{
			return new Range(scintilla, 0, scintilla.TextLength);
		}

		public static Line LineObjectFromPosition(this Scintilla scintilla, int pos)
		{
			int lineNumber = scintilla.LineFromPosition(pos);
			// Converts a character position into the Line object that contains it, via its
			// zero-based line index.
			return scintilla.Lines[lineNumber];
		}
		public static Line CurrentLineObject(this Scintilla scintilla)
		{
			return scintilla.Lines[scintilla.CurrentLine];
		}

		public static Line LineAfter(this Scintilla scintilla, Line line)
		{
			int nextIndex = line.Index+1;
			// Returns null past the last line, so callers can walk forward until null without
			// checking the line count themselves.
			if (nextIndex >= scintilla.Lines.Count)
				 return null;
			return  scintilla.Lines[nextIndex];
		}
		public static Line LineBefore(this Scintilla scintilla, Line line)
		{
			int previousIndex = line.Index-1;
			if (previousIndex < 0)
				 return null;
			return  scintilla.Lines[previousIndex];
		}

		/// <summary>
		/// Does the same as LineAfter, but is called on the line instead of on the control.
		/// </summary>
		public static Line Next(this Line line, Scintilla scintilla)
		{
			int nextIndex = line.Index+1;
			if (nextIndex >= scintilla.Lines.Count)
				 return null;
			return  scintilla.Lines[nextIndex];
		}

		public static Line Previous(this Line line, Scintilla scintilla)
		{
			int previousIndex = line.Index-1;
			if (previousIndex < 0)
				 return null;
			return  scintilla.Lines[previousIndex];
		}

		public static Range TextRange(this Line line, Scintilla scintilla)
		{
			// Subtracts the length of a CRLF pair from the line's end, so for a line ending in
			// \r\n the range covers only the visible text.
			return new Range(scintilla, line.Position, line.EndPosition-"\r\n".Length);
		}

		public static void ProjectSort(this List<SymbolReference> list)
		{
			// OrderBy followed by ThenBy is a stable sort: references in the same source and on
			// the same line keep their relative order.
			var sortedList = list.OrderBy(x => x.SourceCode.Order)
                                    .ThenBy(x => x.LineNumber)
                                 .ToList();

			// The list is cleared and refilled rather than replaced, so every holder of this list
			// instance sees the sorted order.
			list.Clear();
			list.AddRange(sortedList);
		}

		public static string Venom2PathStyle(this string path)
		{
			return path.Replace('\\', '/');
		}

		public static bool IsDirectory(this string fpn)
		{
			// File.GetAttributes throws if the path does not exist, so callers must pass an
			// existing file or directory.
			FileAttributes fileAttributes = File.GetAttributes(fpn);
			return fileAttributes.HasFlag(FileAttributes.Directory);
		}

		public static void BringToTop(this Form form)
		{
			// Setting TopMost and then clearing it raises the form above other windows without
			// leaving it always on top.
			form.TopMost = true;
			form.TopMost = false;
		}

		// "Canonical" Microsoft solution. See https://msdn.microsoft.com/en-us/library/system.threading.tasks.taskcompletionsource(v=vs.110).aspx
		public static Task WaitForExitAsync(this Process process, CancellationToken cancellationToken = default(CancellationToken))
		{
			var tcs = new TaskCompletionSource<object>();
			// Exited is raised only when EnableRaisingEvents is true, so it is set before the
			// handler is attached.
			process.EnableRaisingEvents = true;
			// TrySetResult and TrySetCanceled never throw if the task is already complete, so exit
			// and cancellation can race without an exception.
			process.Exited += (sender, args) => tcs.TrySetResult(null);
			// A default token can never be cancelled, so no registration is made for it.
			if (cancellationToken != default(CancellationToken))
				cancellationToken.Register(() => tcs.TrySetCanceled());
			return tcs.Task;
		}

		public static string Directory(this FileDialog fileDialog)
		{
			return Path.GetDirectoryName(fileDialog.FileName);
		}

		public static string UniqueSet(this string input)
		{
			// Duplicates are dropped by the HashSet. The output order follows the set's
			// enumeration, which is not guaranteed to match input order.
			var characterSet = new HashSet<char>();

			foreach (char c in input)
			{
				characterSet.Add(c);
			}

			var sb = new StringBuilder();
			foreach (char c in characterSet)
			{
				sb.Append(c);
			}

			return sb.ToString();
		}

        /// <summary>
        /// Moves the first dash found in a string (other than at position 0) to position 0.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
		public static string MoveDashToStart(this string input)
		{
			var dashPos = input.IndexOf('-');
			// A dash at index 0 or no dash at all leaves the input unchanged. Only the first dash
			// moves, e.g. "abc-def" becomes "-abcdef" and "a-b-c" becomes "-ab-c".
			if (dashPos > 0) 
			{
                var lhs = input.Substring(0, dashPos); 
				var rhs = input.Substring(dashPos+1);
				return '-' + lhs + rhs;
			}
			return input;
		}
		public static string CurrentLine(this TextBox textBox)
		{
			// Maps the caret's character index to a line index and returns that entry from the
			// TextBox's Lines array.
			return textBox.Lines[textBox.GetLineFromCharIndex(textBox.SelectionStart)];
		}

		public static bool IsNullOrEmpty(this string str)
		{
			return (str == null || str == "");
		}

        public static void SetValue(this DataGridViewComboBoxEditingControl Control, string text)
        {
            // The item is added first so that the following SelectedItem assignment can find it in
            // Items.
            Control.AddUnique(text);
            Control.SelectedItem = text;
        }

        public static void AddUnique(this DataGridViewComboBoxEditingControl control, string text)
        {
            // Null text is ignored, so SetValue with null adds nothing before setting the
            // selection.
            if (text == null) return;
            if (!control.Items.Contains(text))
            {
                control.Items.Add(text);
            }
        }

        public static void SetValue(this DataGridViewComboBoxCell dgvcb, string text)
        {
            // Same pattern as the editing-control overload: the value must be present in Items
            // before it is assigned to the cell.
            dgvcb.AddUnique(text);
            dgvcb.Value = text;
        }

        public static void AddUnique(this DataGridViewComboBoxCell cell, string text)
        {
            if (text == null) return;
            if (!cell.Items.Contains(text))
            {
                cell.Items.Add(text);
            }
        }

        // With help from https://stackoverflow.com/questions/6047740/how-to-disable-the-top-level-toolstripmenu-when-all-its-items-are-disabled
        public static void EnableAll(this ToolStripMenuItem menu, bool enabled)
        {
            // Only child items that are ToolStripMenuItem change state; separators and other item
            // types are left alone. The parent is set last, so a top-level menu can be greyed out
            // together with its children.
            foreach (ToolStripItem item in menu.DropDownItems)
            {
                var t = item as ToolStripMenuItem;
                if (t != null)
                    t.Enabled = enabled;
            }
            menu.Enabled = enabled;
        }

        public static Rectangle Inverted(this Rectangle r, int WorldHeight)
        {
            // Flips the vertical axis for a world of the given height, e.g. WorldHeight 100 with
            // Top 10 and Height 20 gives a new Top of 100-(10+20)=70.
            return new Rectangle(r.Left, WorldHeight-(r.Top+r.Height), r.Width, r.Height);
        }

        public static bool IsOneOf(this char c, string list)
        {
            // Tests whether the character appears anywhere in the given string of allowed
            // characters.
            return list.Contains(c);
        }

        public static bool IsNotOneOf(this char c, string list)
        {
            return !list.Contains(c);
        }

        public static bool InRange<T>(this int index, List<T> list)
        {
            // True only for a valid zero-based index into the list. Any negative value or a value
            // equal to Count gives false.
            return index >= 0 && index < list.Count;
        }

        // Takes the leftmost N characters of a string.
        public static string Left(this string str, int N)
        {
            // Substring throws ArgumentOutOfRangeException if N is negative or greater than the
            // string length, and the same applies to the three helpers below.
            return str.Substring(0, N);
        }

        // Takes the rightmost N characters of a string.
        public static string Right(this string str, int n)
        {
            return str.Substring(str.Length - n);
        }

        // Takes all except the N rightmost characters of a string.
        public static string ChopOffEnd(this string str, int n)
        {
            return str.Substring(0, str.Length - n);
        }

        // Takes all except the N leftmost characters of a string.
        public static string ChopOffStart(this string str, int n)
        {
            return str.Substring(n);
        }

        internal static bool IsFloat(this string str)
        {
            float f;
            // TryParse here uses the current culture, so whether "1.5" parses depends on the
            // machine's decimal separator.
            return float.TryParse(str, out f);
        }

        internal static bool IsInt(this string str)
        {
            int n;
            return int.TryParse(str, out n);
        }

        internal static bool IsTrueFalse(this string str)
        {
			// Ordinal and case-insensitive, so "TRUE" and "False" both qualify while " true" with
			// a leading space does not.
			return str.UncasedEquals("true") || str.UncasedEquals("false");
        }

        internal static int ToInt(this string str, int defVal)
        {
            int n;
            // Returns defVal for null, empty or non-numeric input and for values outside the int
            // range.
            if (int.TryParse(str, out n))
                return n;
            return defVal;
        }

        internal static int ToInt(this string str)
        {
            return str.ToInt(0);
        }

        internal static string RelativeTo(this string filePathName, string workingDirectory)
        {
            // Appending a trailing backslash makes Uri treat the working directory as a folder.
            // Without it, MakeRelativeUri would resolve against its parent.
            if (!workingDirectory.EndsWith(@"\"))
                workingDirectory += @"\";
            var first = new Uri(workingDirectory);
            var second = new Uri(filePathName);
            // Example: "C:\proj\src\a.v" relative to "C:\proj" gives "src/a.v". Unescaping then
            // turns %20 back into spaces, and the slashes are converted to backslashes.
            var path = first.MakeRelativeUri(second).ToString();
            path = Uri.UnescapeDataString(path);
            path = path.Replace('/', '\\');
            return path;
        }

		public static void DeleteChar(this Scintilla scintilla)
		{
			var cp = scintilla.CurrentPosition;
            // Replacing the one-character range ending at the caret with empty text removes the
            // character just before the caret.
            scintilla.GetRange(cp-1, cp).Text = "";
		}

#region  escape strings for display and debug contexts

		/// <summary>
		/// Turns control characters, backslashes and double quotes into their backslash escape
		/// sequences for display. ConvertEscapedChars performs the reverse mapping.
		/// </summary>
		public static string EscapeOut(this string input)
		{
            var sb = new StringBuilder();

            foreach (var c in input)
            {
                switch (c)
                {
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    case '\v':
                        sb.Append("\\v");
                        break;
                    case '\a':
                        sb.Append("\\a");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    case '\\':
                        sb.Append(@"\\");
                        break;
                    case '"':
                        // The verbatim string @"\""" holds two characters, a backslash and a
                        // quote, so a quote in the input is output as \".
                        sb.Append(@"\""");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public static string ConvertEscapedChars(this string input)
        {
            var sb = new StringBuilder();

            // When escaped is set, the previous character was a backslash and the current
            // character is read as an escape code.
            bool escaped = false;
            foreach (var c in input)
            {
                if (escaped)
                {
                    char a;

                    switch (c)
                    {
                        case 'n':
                            a = '\n';
                            break;
                        case 'r':
                            a = '\r';
                            break;
                        case 't':
                            a = '\t';
                            break;
                        case 'v':
                            a = '\v';
                            break;
                        case 'a':
                            a = '\a';
                            break;
                        case 'f':
                            a = '\f';
                            break;
                        // Unknown escapes yield the character itself, so \\ becomes \ and \"
                        // becomes ". A trailing lone backslash is dropped.
                        default:
                            a = c;
                            break;
                    }
                    sb.Append(a);
                    escaped = false;
                }
                else
                {
                    if (c == '\\')
                        escaped = true;
                    else
                        sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public static void AddMatchingVenomItems<T>(this Dictionary<string, SymbolReference> dest, Dictionary<string, T> source, SymbolUsedAs sua, 
                                                    AutoCompletionContext context)
        {
            bool matchWithinWords = context.MatchWithinWords;
            string incompWord = context.IncompleteWord;
            foreach (var c in source)
            {
                // Only source keys are used; the values are ignored. AddIfNotPresent keeps the
                // first reference added for each identifier, so existing entries in dest win.
                if (AutoCompleteMatch(c.Key, incompWord, matchWithinWords))
                    dest.AddIfNotPresent(new SymbolReference(c.Key, sua));
            }
        }
#endregion


		public static void CentreOn(this Form form, Form parent)
		{
			// Location is honoured only with Manual start position, so it is set before the
			// location is computed.
			form.StartPosition = FormStartPosition.Manual;
			// Aligns the two centres, e.g. a parent at (100,100) sized 800x600 and a form sized
			// 200x100 give (100+400-100, 100+300-50) = (400,350).
			form.Location = parent.Location + parent.HalfSize() - form.HalfSize();
		}

		public static Size HalfSize(this Form form)
		{
			return new Size(form.Width / 2, form.Height / 2);
		}

		public static bool ContainsUncased(this string str, string pattern)
		{
			// A null string counts as containing nothing. The comparison is culture-aware and
			// ignores case.
			if (str == null)
				return false;
			return str.IndexOf(pattern, System.StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		public static Range Reverse(this Range range)
		{
			// Swaps Start and End and returns the same range value.
			var temp = range.Start;
			range.Start = range.End;
			range.End = temp;
			return range;
		}

		public static Match FindAt(this string text, string searchTerm, int startAt, 
                                                    VIDESearchFlags searchFlags)
		{
			// The term is converted before the options, and then validated, in the same order as
			// AllMatches uses.
			searchTerm = CreateRegexSearchTermFrom(searchTerm, searchFlags);
            RegexOptions tgtFlags = RegexOptionsFrom(searchFlags);

		    if (VaidateRegexPattern(searchTerm))
		    {
                // The two-second timeout makes a runaway pattern throw RegexMatchTimeoutException
                // instead of hanging the UI.
                var regEx = new Regex(searchTerm, tgtFlags, TimeSpan.FromSeconds(2));
		        // With RightToLeft from the Backwards flag, Match(text, startAt) searches
		        // leftwards from startAt.
		        return regEx.Match(text, startAt);
		    }
		    // Null means the pattern was invalid, and the user has already seen a message box. A
		    // valid pattern with no hit returns an unsuccessful Match, not null.
		    return null;
		}

		public static List<Match> FindAll(this string text, string searchString, VIDESearchFlags searchFlags)
		{
		    var found = new List<Match>();

		    // Enumerating AllMatches here runs validation and matching immediately, instead of
		    // when a caller iterates.
		    foreach (Match m in text.AllMatches(searchString, searchFlags))
		        found.Add(m);
		    return found;
		}

        // https://stackoverflow.com/questions/17370890/how-to-find-all-matches-in-c-sharp-regular-expression
		public static IEnumerable<Match> AllMatches(this string text, string searchTerm, VIDESearchFlags searchOptions)
		{
            searchTerm = CreateRegexSearchTermFrom(searchTerm, searchOptions);
            RegexOptions tgtFlags = RegexOptionsFrom(searchOptions);

            if (VaidateRegexPattern(searchTerm))
            {
                var matches = Regex.Matches(text, searchTerm, tgtFlags, TimeSpan.FromSeconds(2.0));
                foreach (Match m in matches)
                    yield return m;
            }
        }

		private static bool VaidateRegexPattern(string searchTerm)
		{
			try
			{
				// Matching against an empty string forces the Regex constructor to parse the
				// pattern, which throws ArgumentException for bad syntax.
				Regex.Match("", searchTerm);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Regular expression failure " + ex.Message);
				return false;
			}
			return true;
		}

		private static string CreateRegexSearchTermFrom(string searchTerm, VIDESearchFlags searchOptions)
		{
			if (!searchOptions.HasFlag(VIDESearchFlags.RegExp)) // see http://www.regular-expressions.info/csharp.html
			{
				// Plain text is escaped so characters like '.' or '(' match literally.
				searchTerm = Regex.Escape(searchTerm); // since it is not regex, escape it, because this is a regex case
				// WholeWord takes precedence over WordStart. For example "foo" becomes \bfoo\b, or
				// \bfoo with only WordStart set. In regex mode the user's pattern is used as is.
				if (searchOptions.HasFlag(VIDESearchFlags.WholeWord))
					searchTerm = @"\b" + searchTerm + @"\b"; // create "words with boundaries" regex
				else if (searchOptions.HasFlag(VIDESearchFlags.WordStart))
					searchTerm = @"\b" + searchTerm;
			}
			return searchTerm;
		}

        private static RegexOptions RegexOptionsFrom(VIDESearchFlags searchFlags)
        {
            var tgtFlags = RegexOptions.None;
            if (!searchFlags.HasFlag(VIDESearchFlags.MatchCase))
                tgtFlags = tgtFlags | RegexOptions.IgnoreCase;
            if (searchFlags.HasFlag(VIDESearchFlags.Backwards))
                tgtFlags = tgtFlags | RegexOptions.RightToLeft;
            // Multiline is always set, so ^ and $ match at every line start and line end, not only
            // at the ends of the whole text.
            tgtFlags = tgtFlags | RegexOptions.Multiline;
            return tgtFlags;
        }

        // Not that efficient.
        public static int LineNumberFromIndex(this string str, int index)
        {
            if (str == null)
                throw new NullReferenceException();

            int len = str.Length;
            // An index at or past the end, or any index in an empty string, throws at this check.
            if (len == 0 || index >= len)
                throw new IndexOutOfRangeException();

            var ln = 0;
            for (int n = 0; n < len; n++)
            {
                var ch = str[n];
                // The check comes before counting the newline, so the '\n' at the index itself
                // still belongs to the earlier line. Example: for "ab\ncd", index 2 gives 0 and
                // index 3 gives 1.
                if (n == index)
                    return ln;
                if (ch == '\n')
                    ln++;
            }
            // Reached only for a negative index, since every index from 0 to len-1 returns inside
            // the loop.
            throw new IndexOutOfRangeException();
        }

        public static string DebugText(this char c)
        {
            // Characters below space are shown inside braces: CR and LF by their escape names, all
            // others by decimal code, e.g. a tab becomes "{9}".
            if (c < ' ')
            {
                switch (c)
                {
                    case '\r':
                        return @"{\r}";
                    case '\n':
                        return @"{\n}";
                    default:
                        return "{"+(int)c+"}";
                }
            }

            return c.ToString();
        }

        public static string DebugText(this string str)
        {
            var sb = new StringBuilder();

            foreach (var c in str)
            {
                sb.Append(c.DebugText());
            }
            return sb.ToString();
        }

        /// <summary>
        /// An identifier may start with a letter or an underscore, but not with a digit.
        /// </summary>
        public static bool IsVenomIdStart(this char c)
        {
            if (Char.IsLetter(c))
                return true;
            if (c == '_')
                return true;
            return false;
        }

        public static bool IsVenomId(this char c)
        {
            if (Char.IsLetterOrDigit(c))
                return true;
            if (c == '_')
                return true;
            return false;
        }
        public static bool IsVenomId(this string str)
        {
            int len = str.Length;
            if (len == 0)
                return false;
            // Example: "_a1" passes, "1a" fails on its first character, and "a-b" fails at the
            // dash.
            if (!IsVenomIdStart(str[0]))
                return false;
            for (int n = 1; n < len; n++)
                if (!str[n].IsVenomId())
                    return false;

            return true;
        }

        // This is probably a bit flaky if someone has a keyboard with different key assignments to 
        // standard US/UK keyboards, and it is not really what Venom programs will mainly get. 
        // It is mainly for the editor.
        public static char ToAscii(this Keys KeyCode, bool shift, bool upper)
        {
            // Stays '\0' for any key not mapped below, so callers can treat '\0' as "no
            // character".
            char rv = '\0';
            if (KeyCode >= Keys.A && KeyCode <= Keys.Z)
            {
                char ch ='a';
                if (upper || shift)
                    ch = 'A';
                // The letter is the key's offset from Keys.A added to 'a' or 'A'. Shift and upper
                // each select capitals, and they do not cancel each other.
                rv = (char)(ch + (KeyCode-Keys.A));                
            }
            else if (KeyCode >= Keys.D0 && KeyCode <= Keys.D9)
            {
                if (!shift)
                    rv =(char)('0'+(KeyCode-Keys.D0));
                else
                    rv = @")!""£$%^&*("[KeyCode-Keys.D0];
            }
            else if (KeyCode >= Keys.NumPad0 && KeyCode <= Keys.NumPad9)
            {
                // Numpad digits ignore shift and upper.
                rv = (char)('0'+(KeyCode-Keys.NumPad0));
            }
            else switch (KeyCode)
            {
                case Keys.Space:
                    rv = ' ';
                    break;
                case Keys.Oemcomma:
                    if (shift)
                        rv = '<';
                    else
                        rv = ',';
                    break;
                case Keys.OemPeriod:
                    if (shift)
                        rv = '>';
                    else
                        rv = '.';
                    break;
                case Keys.OemOpenBrackets:
                    if (shift)
                        rv = '{';
                    else
                        rv = '[';
                    break;
                case Keys.OemCloseBrackets:
                    if (shift)
                        rv = '}';
                    else
                        rv = ']';
                    break;
                case Keys.Oemplus:
                    if (shift)
                        rv = '+';
                    else
                        rv = '=';
                    break;
                case Keys.OemMinus:
                    if (shift)
                        rv = '_';
                    else
                        rv = '-';
                    break;
                case Keys.OemSemicolon:
                    if (shift)
                        rv = ':';
                    else
                        rv = ';';
                    break;
                case Keys.OemPipe:
                    if (shift)
                        rv = '|';
                    else
                        rv = '\\';
                    break;
                case Keys.Oemtilde:
                    if (shift)
                        rv = '@';
                    else
                        rv = '\'';
                    break;
                case Keys.OemQuotes:
                    if (shift)
                        rv = '~';
                    else
                        rv = '#';
                    break;
                case Keys.OemQuestion:
                    if (shift)
                        rv = '?';
                    else
                        rv = '/';
                    break;
                case Keys.Subtract:
                    rv = '-';
                    break;
                case Keys.Add:
                    rv = '+';
                    break;
                case Keys.Multiply:
                    rv = '*';
                    break;
                case Keys.Divide:
                    rv = '/';
                    break;
                case Keys.Decimal:
                    rv = '.';
                    break;
            }              
            
            return rv;
        }

        public static string ToText(this SyntaxErrorClass.ErrorLevel level)
        {
            switch (level)
            {
                // Only Warning has its own label. NonFatal, Fatal and any other level all give
                // "Syntax error".
                case SyntaxErrorClass.ErrorLevel.Warning:
                    return "Warning";
                case SyntaxErrorClass.ErrorLevel.NonFatal:
                case SyntaxErrorClass.ErrorLevel.Fatal:
                    break;
            }
            return "Syntax error";
        }

        // Menu based version

        public static ToolStripMenuItem SelectedItem(this ContextMenuStrip menuStrip)
        {
            // Returns the first item whose Selected flag is set, or null if none is selected.
            foreach (ToolStripMenuItem item in menuStrip.Items)
            {
                if (item.Selected)
                    return item;
            }
            return null;
        }

		public static bool AutoCompleteMatch(this string word, string incompleteWord, bool matchWithinWords)
		{
			// In prefix mode, any case-insensitive prefix matches, e.g. "tou" matches "ToutHay".
			if (!matchWithinWords)
				return word.StartsWith(incompleteWord, StringComparison.CurrentCultureIgnoreCase);
			else 
			{
				int p = word.IndexOf(incompleteWord, StringComparison.CurrentCultureIgnoreCase);
				// In within-words mode only a hit after index 0 counts, and IndexOf gives only the
				// first occurrence. It must fall on a capital or just after an underscore: "hay"
				// matches "ToutHay" at 4, and "bar" matches "foo_bar", but "tou" against "ToutHay"
				// returns false here.
				if (p>0)
				{
					// obviously things like ToutHay would match when typed t-o-u, but that's the way we want it if done intentionally.
					if (Char.IsUpper(word[p]))
					{
						return true;
					}
					if (word[p-1] == '_')
					{
						return true;
					}
				}
			}
			return false;
		}

        /// <summary>
        /// This extension method is intended primarily for debug use, though it has some other uses.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string DebugList<T>(this List<T> list)
        {
            var sb = new StringBuilder();
            // The header and footer name the list's runtime type, so nested dumps can be told
            // apart in debug output.
            sb.AppendLine("*** Listing "+list.GetType());
            if (list != null)
            {
                foreach (var item in list)
                    sb.AppendLine("  "+item.ToString());
            }
            sb.AppendLine("END Listing "+list.GetType());
            return sb.ToString();
        }

        // Some extensions introduced mainly for the editor

        public static int WordStartPosExclRhs(this Scintilla scintilla, int pos)
        {
            // if pos is right at the end of a word, the preceding word is the one looked up.
            return scintilla.WordStartPosition(pos, true);
        }

        public static void AddIfNotPresent(this Dictionary<string, SymbolReference> dictionary, SymbolReference sr)
        {
            // Only the first reference for each identifier is kept; later ones with the same key
            // are silently dropped.
            if (!dictionary.ContainsKey(sr.Identifier))
                 dictionary.Add(sr.Identifier, sr);
        }

        public static void PrintDebug(this Dictionary<string, SymbolReference> dictionary)
        {
            Debug.WriteLine("Dictionary PrintDebug:");
            foreach (var kvp in dictionary)
            {
                // Angle brackets make leading or trailing spaces in keys visible in the debug
                // output.
                Debug.WriteLine("  <"+ kvp.Key+">");
            }
            Debug.WriteLine("Dictionary PrintDebug END");
        }

        public static string ToText(this TokType tt)
        {
            switch (tt)
            {
                case TokType.AtSymbol:
                	return "'@'";
                case TokType.Ket:
                	return "']'";
                case TokType.Bra:
                	return "'['";
				case TokType.Lpar:
					return "'('";
				case TokType.Rpar:
					return "')'";
				case TokType.Comma:
					return "','";
				case TokType.Pling:
					return "'!'";
				case TokType.Query:
					return "'?'";
				case TokType.Dot:
					return "'.'";
				case TokType.Colon:
					return "':'";
				case TokType.BecomesEq:
					return "':='";
				case TokType.Tilda:
					return "'~'";
				case TokType.Plus:
					return "'+'";
				case TokType.Minus:
					return "'-'";
				case TokType.Star:
					return "'*'";
				case TokType.Slash:
					return "'/'";
				case TokType.Equals:
					return "'='";
				case TokType.NotEqual:
					return "'<>'";
				case TokType.GreaterThan:
					return "'>'";
				case TokType.LessThan:
					return "'<'";
				case TokType.GreaterThanOrEq:
					return "'>='";
				case TokType.LessThanOrEq:
					return "'<='";
				case TokType.ShiftLeft:
					return "'<<'";
				case TokType.ShiftRight:
					return "'>>'";
				case TokType.Circumflex:
					return "'^'";
				case TokType.GlobalName:
					return "Global name";
				case TokType.MemberName:
					return "Member name";		// these are Venom terms
				case TokType.LocalName:
					return "Local name";
				case TokType.VenomClass:
					return "Venom class";
				case TokType.LateBoundMessage:
					return "Message name";
				case TokType.VenomMessage:
					return "Venom Message";
				case TokType.SystemImpliedMessage:
					return "System-implied message";
				case TokType.Global_Keyword:
					return "Global";
				case TokType.Int_Keyword:
					return "Int";
				case TokType.Float_Keyword:
					return "Float";
			}
        		
        	// Any token type not listed is shown by its enum member name.
        	return tt.ToString();
        }


		public static string ToText(this SymbolUsedAs sua)
		{
			string str;

			switch (sua)
			{
				case SymbolUsedAs.VenomClass: str = "Venom object type"; break;
				case SymbolUsedAs.VenomKeyWord: str = "Venom keyword"; break;
                case SymbolUsedAs.VenomMessage: str = "Venom message"; break;
				// Reuses the token-type label so both enums show the same text for system-implied
				// messages.
				case SymbolUsedAs.SystemImpliedMessage: str = TokType.SystemImpliedMessage.ToText(); break;
				case SymbolUsedAs.PreProcessor: str = "Pre-processor command"; break;
				default: str = sua.ToString(); break;
			}
			return str;
		}

		public static Range VisibleRange(this Scintilla scintilla)
		{
			var lines = scintilla.Lines;
			var firstVisible =  scintilla.FirstVisibleLine;
			var linesOnScreen = scintilla.LinesOnScreen;
			// The range ends at the end of line firstVisible + LinesOnScreen, one line past the
			// last fully shown line, so a partly visible line is included.
			var lastVisible = firstVisible +linesOnScreen;
			return scintilla.GetRange(lines[firstVisible].Position, lines[lastVisible].EndPosition);
		}

		public static bool HasAnyOf<T>(this System.Enum value, T flags)
		{
			// Taken from https://social.msdn.microsoft.com/Forums/vstudio/en-US/9e52d797-0a23-4df6-8a52-d238acea66a8/how-to-check-if-enumerations-flag-has-one-or-more-of-multiple-bits-set?forum=csharpgeneral
			return !((((int)(object)value) & (int)(object)flags) == 0);
		}

		internal static bool HasStyle(this FontStyle fs, FontStyle fs2)
		{
			// True when fs has any of the bits in fs2, not necessarily all of them.
			return ((fs&fs2) != 0);
		}

		internal static FontStyle GetFontStyle(this Font font)
		{
			// Only Bold and Italic are carried over from the font; Underline and Strikeout are not
			// read.
			var style = FontStyle.Regular;
			if (font.Bold)
				style |= FontStyle.Bold;
			if (font.Italic)
				style |= FontStyle.Italic;
			return style;
		}

        internal static void SelectLines(this Scintilla scintilla, int firstLine, int lastLine)
        {
            scintilla.SelectionStart = scintilla.Lines[firstLine].Position;
            // The selection ends at the start of the line after lastLine, so lastLine's line
            // ending is included.
            scintilla.SelectionEnd = scintilla.Lines[lastLine + 1].Position;
        }

        internal static void GetSelectionLines(this Scintilla scintilla, out int firstLine, out int lastLine)
        {
            var sr = scintilla.SelectionRange();
		    firstLine = sr.StartingLineNumber;
            lastLine = sr.EndingLineNumber;
		    if (sr.End == scintilla.Lines[lastLine].Position && lastLine > firstLine)
		        lastLine = lastLine - 1;
        }

        // May be used for pseudo block comment/uncomment, or for tab/shift-tab indent/outdent.
        internal static Range WholeLineSelectionRange(this Scintilla scintilla)
        {
            int firstLine, lastLine;
            scintilla.GetSelectionLines(out firstLine, out lastLine);
            // The selection is widened to whole lines before it is read back, so the returned
            // range and the visible selection agree.
            scintilla.SelectLines(firstLine, lastLine);
            return scintilla.SelectionRange();
        }

        // Note last arg is inclusive just as if you typed the two numbers into the Find and Replace dialog's 'lines' selection:
        // the first line is counted from 0 and the last from 1, so (first - 1, last) covers the lines typed.
        internal static Range RangeFromLines(this Scintilla Editor, int startLineNumber, int endLineNumber)
        {
            Line startLine = Editor.Lines[startLineNumber];
            Line endLine = Editor.Lines[endLineNumber];
            // The range ends at the start of endLineNumber, so that line's text is excluded.
            return Editor.GetRange(startLine.Position, endLine.Position);
        }

        internal static string FileNameInQuotesIfNecessary(this string fileName)
        {
            // Only a space triggers quoting. Names that already have quotes or contain other
            // separators are returned as given.
            if (fileName.Contains(' '))
                return InQuotes(fileName);
            else
                return fileName;
        }

        internal static string InQuotes(this string str)
        {
            return "\"" + str + "\"";
        }

        internal static bool UncasedEquals(this string str, string other)
        {
            return string.Equals(str, other, StringComparison.OrdinalIgnoreCase);
        }

        internal static int ParseLeadingInt(this string input)
        {
            // Leading whitespace is trimmed and digits are taken up to the first non-digit, e.g. "
            // 42abc" gives 42. A sign or no leading digit leaves an empty string, and int.Parse
            // throws FormatException on it.
            return int.Parse(new string(input.Trim().TakeWhile(c => Char.IsDigit(c)).ToArray()));
        }

        internal static string LastSubstringInParentheses(this string str)
        {
            int bra;
            if ((bra = str.LastIndexOf('(')) < 0)
                return null;
            int ket;
            // Null is returned when there is no '(' or when the last ')' comes before the last
            // '('. Example: "f(a)(b)" gives "b".
            if ((ket = str.LastIndexOf(')')) < bra)
                return null;
            return str.Substring(bra + 1, ket - bra - 1);
        }
        internal static int FirstNonWhiteSpaceIndex(this string str)
        {
            for (int n = 0; n < str.Length; n++)
            {
                if (!Char.IsWhiteSpace(str[n]))
                    return n;
            }
            // -1 means the string is empty or all whitespace.
            return -1;
        }

        internal static char FirstNonWhitespaceCharacter(this string str)
        {
            for (int n = 0; n < str.Length; n++)
            {
                char c = str[n];
                if (!Char.IsWhiteSpace(c))
                    return c;
            }
            // '\0' means the string is empty or all whitespace, matching the -1 returned by
            // FirstNonWhiteSpaceIndex.
            return '\0';
        }
	}
}
