/*
 * Holds one source file's text, taken from disk while the file is closed or from its EditorForm
 * while it is open, and serves that text, single lines and line numbers to the rest of the IDE.
 * When an editor form turns out to be disposed, the file is reread from disk and the form is
 * dropped. Parsing results are kept here: PrepareForParsing clears them and AddSymbol refills
 * them. Download builds the packet sent to the terminal, optionally stripping comments first; that
 * step needs CommentPositions and DontStripTextPositions to match the current text.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;   // List<>
using System.IO;
using System.Diagnostics;

namespace VenomIDE2
{
	internal partial class SourceCode
	{
		/// <summary>
		/// Disk copy of the text, used whenever EditorForm is null; empty if the last read failed.
		/// </summary>
		private string closedFileText;
		internal EditorForm EditorForm;
		internal string FilePathName;
		/// <summary>
		/// One-based index into the project's file list; 0 means it is not in the list (see
		/// FilePathNameInProject).
		/// </summary>
		internal int Order;
        internal bool NeedsDownloading;
        internal bool UpdateTabIndicator;
		internal DateTime localDateStamp;
		internal FileInfo FileInfo;
        internal bool AutoLoadExternalMods;
        /// <summary>
        /// Only created by the EditorForm constructor; for files opened from a path it stays null,
        /// so SymbolAt always returns null for them.
        /// </summary>
        private Dictionary<int, SymbolReference> SymbolsByPosition;
		internal List<SymbolReference> SymbolList;
		internal List<Token> TokenList = new List<Token>();
		/// <summary>
		/// Set by EditorText to the caret position, or to -1 when the editor lacks focus.
		/// </summary>
		internal int CursorPosition;
        private string[] _cachedLines;
        internal List<int> CommentPositions;
        internal List<LiteralTextArea> DontStripTextPositions;

        internal SourceCode(string filePathName, int order)
		{
			FilePathName = filePathName;
			Order = order;
			SymbolList = new List<SymbolReference>();
			ReadTextFromFile();
			SetFileInfo();
        }

        internal SourceCode(EditorForm editform)
		{
			this.EditorForm = editform;
			FilePathName = editform.FilePathName;
			Order = editform.ProjectOrder;
			SymbolList = new List<SymbolReference>();
			SymbolsByPosition = new Dictionary<int, SymbolReference>();
			SetFileInfo();
		}

		private void SetFileInfo()
		{
			try
			{
				FileInfo = new FileInfo(FilePathName);
				SetLocalDateStamp();
			}
			catch (Exception)
			{
			}
		}

		private void ReadTextFromFile()
		{
            // Reset because the text these lines came from is about to be replaced.
            _cachedLines = null;
			try
			{
				closedFileText = File.ReadAllText(FilePathName, VenomIdeMDI.MainForm.VideEncoding);
			}
			catch (Exception)
			{
				closedFileText = "";
				System.Diagnostics.Debug.WriteLine("Couldn't open file: " + FilePathName);
			}
		}

		internal string Text
		{
			get
			{
				if (EditorForm == null)
					return closedFileText;
				else
					return EditorForm.Editor.Text;
			}
		}

		/// <summary>
		/// Safe from worker threads: it reads the editor through Invoke, and if the form was
		/// disposed it falls back to a fresh disk read.
		/// </summary>
		internal string ThreadAccessibleText
		{
			get
			{
				if (EditorForm == null)
					return closedFileText;
				else if (EditorForm.IsDisposed)
				{
					ReadTextFromFile();
					EditorForm = null;
					return closedFileText;
				}
				else
					return (string)EditorForm.Invoke(new DelegateStringFromVoid(EditorText));
			}
		}

        internal void PrepareForParsing()
		{
			ClearSymbols();
			TokenList.Clear();
			if (EditorForm != null)
				EditorForm.HashIfRegions.Clear();
		}

		public string FileName
		{
			get
			{
				return Path.GetFileName(FilePathName);
			}
		}

		delegate string DelegateStringFromInt(int i);
		delegate string DelegateStringFromVoid();

		internal string Line(int LineNumber)
		{
			// Works in three cases: a closed file, an editor that was disposed (reload and forget
			// it), or a live editor, marshalled through Invoke when called off the UI thread.
			string S;
			if (EditorForm == null)
			{
                S = lineFromClosedFile(LineNumber);
			}
			else if (EditorForm.IsDisposed)
			{
				ReadTextFromFile();
				EditorForm = null;
                S = lineFromClosedFile(LineNumber);
			}
			else
			{
				if (EditorForm.InvokeRequired)
					S = (string)EditorForm.Invoke(new DelegateStringFromInt(EditorLine), LineNumber);
				else
					S = EditorForm.Editor.Lines[LineNumber].Text;
			}

			return S;
		}

        internal int LineNumberFromPosition(int pos)
        {
            if (EditorForm != null && !EditorForm.IsDisposed)
                return EditorForm.LineNumberFromPosition(pos);
            int nchars = 0;
            int line = 0;
            foreach (string linestuff in cachedLineArray)
            {
                nchars += linestuff.Length;
                if (nchars > pos)
                    return line;
                line++;
            }
            return 0;
        }

        internal string TextLines(int startLine, int nLines)
		{
			StringBuilder sb = new StringBuilder();
			// Lines are joined with no separator added between them.
			for (int line = startLine, done = 0; done < nLines; line++, done++)
			{
				sb.Append(Line(line));
			}
			return sb.ToString();
		}
		
		private string EditorText()
		{
			CursorPosition = EditorForm.Editor.Focused ? EditorForm.Editor.CurrentPosition : -1;
			return EditorForm.Editor.Text;
		}

		private string EditorLine(int lineNumber)
		{
			return EditorForm.Editor.Lines[lineNumber].Text;
		}

        private string lineFromClosedFile(int lineNo)
        {
            string[] lines = cachedLineArray;
            if (lineNo >= 0 && lineNo < lines.Length)
                return lines[lineNo];
            else
                return "[no line]";
        }

        internal List<NavigationNode> NavigationNodeList()
		{
			List<NavigationNode> nnl = new List<NavigationNode>();
			foreach (SymbolReference sr in SymbolList)
			{
				if (sr.IsMapCandidate())
				{
					NavigationNode nn = new NavigationNode(sr);
					nn.Text = sr.SourceLine();
					nnl.Add(nn);
				}
			}
			return nnl;
		}

        internal void NavigateTo(int position)
		{
			if (EditorForm == null)
				OpenForEditing();
			if (EditorForm != null)
				EditorForm.NavigateTo(position);
		}

		internal EditorForm OpenForEditing()
		{
			if (EditorForm == null)
				EditorForm = VenomIdeMDI.MainForm.OpenForEditing(FilePathName);
			return EditorForm;
		}

		internal void CloseForEditing()
		{
			EditorForm = null;
			ReadTextFromFile();
		}

		internal void CheckForInterFileDependencies()
		{
            // Once a file is marked, there is no need to check its symbols again.
            if (NeedsDownloading)
                return; // no change needed
            foreach (SymbolReference sr in SymbolList)
            {
                bool directDependency = false;
                SymbolReference otherSr = sr.Definition;
                if (otherSr == null || otherSr.SourceCode == this)
                    continue; // no dependency on some other file
                // Only macro uses and inheritance from a global count as direct dependencies;
                // other uses of another file's symbols don't force a re-download.
                switch (sr.TokenType)
                {
                    case TokType.MacroName:
                        directDependency = true;
                        break;
                    case TokType.GlobalName:
                        if (sr.UsedHereFor == SymbolUsedFor.Inheritance)
                            directDependency = true;
                        break;
                }
                if (directDependency && otherSr.SourceCode.NeedsDownloading)
                {
                    UpdateTabIndicator = true;
                    NeedsDownloading = true;
                    return;
                }
            }
		}

		internal void Download(bool lastOne, bool firstOne, VenomProject project)
		{
			TerminalForm termForm = VenomIdeMDI.MainForm.terminalForm;
			string text = closedFileText;
			// Cleared before sending, so CheckForInterFileDependencies on other files sees this
			// one as already handled.
			NeedsDownloading = false;
			if (EditorForm != null)
			{
				// An open editor may hold unsaved edits, so its text is what gets sent, not the
				// disk copy.
				text = EditorForm.Editor.Text;
				EditorForm.SaveOnDownLoadCheck();
			}
			if (VenomIdeMDI.MainForm.StripCommentsBeforeDownload)
				text = StripCommentsFromText(text);
            VenomIdeMDI.VenomProgramPacketInfo vppi = new VenomIdeMDI.VenomProgramPacketInfo();
            vppi.DownloadFilePath = FilePathNameInProject(project);
            vppi.DownloadText = text;
            vppi.StartLine = 0;
            vppi.LastFile = lastOne;
            vppi.FirstFile = firstOne;
            vppi.EchoProcNames = termForm.ShowProceduresDownloading;
            vppi.DeleteOldFile = true;
            termForm.SendString(VenomIdeMDI.MainForm.VenomProgramPacket(vppi));
        }
        private string StripCommentsFromText(string text)
		{
			try
			{
				string[] textLines = text.Split('\n');
				int offsetBeginningOfLine = 0;
				int commentAt = 0;       // index to CommentPositions
				int textAreaAt = 0;		// index to DontStripTextPositions
				for (int line = 0; line < textLines.Length; line++)
				{
					if (textAreaAt < DontStripTextPositions.Count)
					{
						LiteralTextArea area = DontStripTextPositions[textAreaAt];
						if (line == area.Line)
						{
							// Together with the loop's own increment, this skips LinesLong lines.
							// An area at line 4 that is 3 lines long skips lines 4, 5 and 6
							// untouched, without trimming or "\r"; their lengths still count in the
							// offsets of the comments after them.
							for (int skipped = line; skipped < line + area.LinesLong; skipped++)
								offsetBeginningOfLine += textLines[skipped].Length + 1;
							line += area.LinesLong - 1;
							textAreaAt++;
							continue;		// skip strings
						}
					}
					if (commentAt < CommentPositions.Count)
					{
						string lineContents = textLines[line];
						int lineLong = lineContents.Length;
						int commentAbs = CommentPositions[commentAt];
						// Offsets only advance here while comments remain; once they are used up,
						// later lines are just trimmed.
						if (commentAbs < offsetBeginningOfLine + lineLong)
						{
							int commentIndex = commentAbs - offsetBeginningOfLine;
							if (lineContents[commentIndex] != ';')
								throw new Exception("Expected ';'");
							textLines[line] = lineContents.Substring(0, commentIndex);
							commentAt++;
						}
						offsetBeginningOfLine += lineLong + 1;
					}
					// Every kept line loses its surrounding whitespace and ends in a lone "\r", so
					// CRLF input comes out with CR line ends.
					textLines[line] = textLines[line].Trim() + "\r";
				}
				return String.Concat(textLines);
			}
			catch (Exception)
			{
				// Any mismatch between the positions and the text, such as an index out of range
				// or a missing ';', sends the text unstripped.
				return text;
			}
		}

		internal string FilePathNameInProject(VenomProject project)
		{
			if (project.IsOpen && Order > 0)
			{
				// Order 3 picks ProjectFiles[2]; a closed project or Order 0 falls back to the
				// bare file name.
				return project.ProjectFiles[Order - 1];
			}
			else
				return FileName;
		}

		internal string FilePathNameInProjectOrNew(VenomProject project)
		{
			// A FilePathName of null marks an editor that has never been saved.
			if (FilePathName == null)
				return "[New]";
			return FilePathNameInProject(project);
		}

		internal void CheckForExternalModification()
		{
			if (IsExternallyModified())
			{
				// The disk text is reloaded and the stamp is reset, so one external write triggers
				// this only once.
				NeedsDownloading = true;
				ReadTextFromFile();
				VenomIdeMDI.MainForm.ParsingNeeded = true;
				SetLocalDateStamp();
			}
		}

		internal bool IsExternallyModified()
		{
			if (FileInfo == null)
				return false;
			FileInfo.Refresh();
			// A missing file is not reported as modified.
			if (!FileInfo.Exists)
				return false;
			return (FileInfo.LastWriteTime != localDateStamp);
		}

		private DateTime GetFileDatestamp()
		{
			// Stays default(DateTime) when there is no FileInfo or the file is missing.
			DateTime d = new DateTime();
			if (FileInfo != null)
			{
				FileInfo.Refresh();
				if (FileInfo.Exists)
					d = FileInfo.LastWriteTime;
			}
			return d;
		}

		internal void SetLocalDateStamp()
		{
			localDateStamp = GetFileDatestamp();
		}

		internal void AddSymbol(SymbolReference sr)
		{
			if (SymbolsByPosition != null)
				SymbolsByPosition.Add(sr.Position, sr);
			SymbolList.Add(sr);
		}

		internal void ClearSymbols()
		{
			if (SymbolsByPosition != null)
				SymbolsByPosition.Clear();
			SymbolList.Clear();
		}

        internal SymbolReference SymbolAt(int position)
		{
			SymbolReference sr;
			if (SymbolsByPosition != null && SymbolsByPosition.TryGetValue(position, out sr))
				return sr;
			return null;
		}
	}

	/// <summary>
	/// Marks lines that comment stripping must pass over unchanged. Line is a zero-based index into
	/// the text split on '\n', and LinesLong is how many lines to skip.
	/// </summary>
	internal struct LiteralTextArea
	{
		internal int Line;
		internal int LinesLong;

		internal LiteralTextArea(int line, int lineslong)
		{
			Line = line;
			LinesLong = lineslong;
		}
    }
}
