/*
 * Holds a start/end position pair on one Scintilla control so callers can select, read, replace,
 * style or mark that span. Length is always End minus Start, so every call that takes a length
 * follows whatever Start and End hold at that moment; nothing here checks that End is not before
 * Start.
 */
using System;

using ScintillaNET;

namespace VenomIDE2
{
    class Range
    {
        internal int Start;
        internal int End;
        internal ScintillaNET.Scintilla scintilla;

        internal Range(Scintilla sc, int st, int en)
        {            
            scintilla=sc;
            Start=st;
            End=en;
        }

        internal void Select()
        {
            scintilla.SelectionStart=Start;
            scintilla.SelectionEnd=End;
        }

        internal void GotoEnd(bool gotoStart)
        {
            scintilla.GotoPosition(gotoStart?Start:End);
        }

        internal string Text
        {
            get {return scintilla.GetTextRange(Start, Length);}
            set {ReplaceText(value);}
        }
        
        /// <summary>
        /// The delete and insert form one undo action so they undo as a single step, and the
        /// finally closes that action even if an edit throws. End is then recomputed from the new
        /// text: Start 5 with "abc" gives End 8.
        /// </summary>
        public void ReplaceText(string newText)
        {
            try
            {
                scintilla.BeginUndoAction();
                scintilla.DeleteRange(Start, Length);
                scintilla.InsertText(Start, newText);
                End = Start + newText.Length;
            }
            finally
            {
                scintilla.EndUndoAction();
            }
        }
        
        public int Length
        {
            get {return (End-Start);}
        }
        
        public bool IsMultiLine // (=spans lines)
        {
            get {return (scintilla.LineFromPosition(Start)!=scintilla.LineFromPosition(End));}
        }
        internal void SetStyle(int style)
        {
            // Skips styling without notice when the span falls outside the document.
            if ((Start<0)||(End>scintilla.TextLength)) return; // sanity check
            scintilla.StartStyling(Start);
            scintilla.SetStyling(Length, style);
        }

        /// <summary>
        /// Only Start moves, back to the first position of its line, so Length grows: Start 15 on a
        /// line beginning at 10 becomes 10.
        /// </summary>
        public void AlignStartToLine()
        {
            Start=scintilla.LineObjectFromPosition(Start).Position;
        }

        public int StartingLineNumber
        {get{return scintilla.LineFromPosition(Start);}}

        public int EndingLineNumber
        {get{return scintilla.LineFromPosition(End);}}

        public Line StartingLineObject
        {get{return scintilla.Lines[scintilla.LineFromPosition(Start)];}}

        public Line EndingLineObject
        {get{return scintilla.Lines[scintilla.LineFromPosition(End)];}}

        /// <summary>
        /// Sets the current indicator first because the fill and clear calls act on whichever
        /// indicator is current.
        /// </summary>
        public void SetIndicator(int ind)
        {
            scintilla.IndicatorCurrent=ind;
            scintilla.IndicatorFillRange(Start, Length);
        }

        public void ClearIndicator(int ind)
        {
            scintilla.IndicatorCurrent=ind;
            scintilla.IndicatorClearRange(Start, Length);
        }

        public override string ToString()
        {
            return String.Format("Range: {0}-{1} [{2}]", Start, End, End-Start);
        }
    }
}
