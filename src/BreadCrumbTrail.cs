/*
 * Keeps a back/forward navigation history of editor positions, like a browser's history.
 * BreadCrumbTrail keeps two BreadCrumbStacks: the top of the back stack is the current crumb, and
 * the forward stack holds crumbs stepped away from by Back. Adding a new crumb clears the forward
 * history. Text edits are passed to both stacks so that stored positions follow inserted and
 * deleted text. Each BreadCrumb resolves its line and scope through its editor form, or through
 * the main form's source lookup by file path when it has no form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using ScintillaNET;

namespace VenomIDE2
{
    class BreadCrumbTrail
    {
        /// <summary>
        /// Oldest crumb first; the last element is the current position.
        /// </summary>
        BreadCrumbStack BackStack = new BreadCrumbStack();
        /// <summary>
        /// The last element is the next crumb Forward will restore.
        /// </summary>
        BreadCrumbStack FwdStack = new BreadCrumbStack();

        public BreadCrumbTrail() { }

        public BreadCrumb CurrentBreadCrumb
        {
            get
            {
                if (BackStack.Count == 0) return null;
                else return BackStack.Top;
            }
        }

        /// <summary>
        /// A crumb on the same file and line as the current one is dropped, so repeated navigation
        /// within one line leaves a single entry and keeps the forward history.
        /// </summary>
        public void Add(EditorForm pageObject, int position)
        {
            BreadCrumb theCrumb = new BreadCrumb(pageObject, position);

            // don't allow two identical crumbs in a row
            if (CurrentBreadCrumb != null && theCrumb.SameFileAndLineAs(CurrentBreadCrumb))
            {
            }
            else
            {
                FwdStack.Clear();
                BackStack.Push(theCrumb);
            }
        }

        public void Back()
        {
            // Back never empties the back stack, because its last crumb is the current position.
            if (BackStack.Count > 1)
            {
                FwdStack.Push(BackStack.Pop());
            }
        }

        public void BackToBase()
        {
            while (BackStack.Count > 1)
            {
                FwdStack.Push(BackStack.Pop());
            }
        }

        /// <summary>
        /// Steps Back or Forward one crumb at a time until bc is current, comparing by reference.
        /// ContainsFB returns -1 when bc is the current crumb too, and the loop then ends at once.
        /// Crumbs found in neither stack are ignored.
        /// </summary>
        internal void WindTo(BreadCrumb bc)
        {
            int fb = ContainsFB(bc);
            if (fb == 0) return;
            while (CurrentBreadCrumb != bc)
            {
                if (fb > 0) Forward();
                else Back();
            }
        }

        public void Forward()
        {
            if (FwdStack.Count > 0) BackStack.Push(FwdStack.Pop());
        }

        /// <summary>
        /// Discards all back history but keeps the current crumb; the forward stack is untouched.
        /// </summary>
        public void RemoveTrailBehind()
        {
            BreadCrumb theLastBC = BackStack.Top;
            if (theLastBC != null)
            {
                BackStack.Clear();
                BackStack.Push(theLastBC);
            }
        }

        public bool CanGoBack { get { return (BackStack.Count>1); } }
        public bool CanGoForward { get { return (FwdStack.Count > 0); } }

        internal void ApplyEdit(BreadCrumb.Edit edit)
        {
            FwdStack.ApplyEdit(edit);
            BackStack.ApplyEdit(edit);
        }

        /// <summary>
        /// Clearing the form reference instead of removing the crumb keeps it usable: Goto reopens
        /// the file by FilePathName, and LineNumber falls back to the main form's source lookup.
        /// </summary>
        internal void RemoveRefsToForm(EditorForm thisForm)
        {
            List<BreadCrumb> all = new List<BreadCrumb>();
            all.AddRange(BackStack.ToArray());
            all.AddRange(FwdStack.ToArray());
            foreach (BreadCrumb bc in all)
                if (bc.EditForm == thisForm) bc.EditForm = null;
        }

        /// <summary>
        /// Returns the trail in order: back stack oldest to current, then the forward stack
        /// reversed, so the next Forward target comes right after the current crumb.
        /// </summary>
        internal List<BreadCrumb> WholeTrail(out BreadCrumb current)
        {
            List<BreadCrumb> whole = new List<BreadCrumb>();
            whole.AddRange(BackStack);
            whole.AddRange(FwdStack.ToArray().Reverse());
            current = null;
            // Same crumb as CurrentBreadCrumb, or null when the back stack is empty.
            if (BackStack.Count > 0) current = BackStack.Last();
            return whole;
        }

        internal int ContainsFB(BreadCrumb bc)
        {
            if (BackStack.Contains(bc)) return -1;
            else if (FwdStack.Contains(bc)) return 1;
            else return 0;
        }
    }

    class BreadCrumb
    {
        public const string displayMemberName = "DisplayText";
        public int Position;
        public EditorForm EditForm;
        public string FilePathName;
        public bool DeleteMe;

        public BreadCrumb(EditorForm editForm, int position)
        {
            EditForm = editForm;
            FilePathName = editForm.FilePathName;
            Position = position;
        }

        public void Goto()
        {
            // A crumb whose form was closed reopens its file first; if that yields no form,
            // nothing happens.
            if (EditForm == null) EditForm = VenomIdeMDI.MainForm.OpenForEditing(FilePathName);
            if (EditForm != null) EditForm.NavigateTo(Position);
        }

        public bool SameFileAndLineAs(BreadCrumb other)
        {
            if (other == null || other.FilePathName != FilePathName) return false;
            return (LineNumber == other.LineNumber);
        }

        public bool SameFileAndSimilarLineAs(BreadCrumb other, int withinLines)
        {
            if (other == null || other.FilePathName != FilePathName) return false;
            // The comparison is strict, so withinLines 3 matches lines that differ by 0, 1 or 2.
            if (Math.Abs(LineNumber - other.LineNumber) < withinLines) return true;
            return false;
        }

        public int LineNumber
        {
            // Returns -1 when neither a live form nor source code for the path can be found.
            get
            {
                if (EditForm != null && !EditForm.IsDisposed)
                    return EditForm.LineNumberFromPosition(Position);
                else
                {
                    SourceCode sc = VenomIdeMDI.MainForm.FindSourceCodeFor(FilePathName);
                    if (sc != null) return sc.LineNumberFromPosition(Position);
                }
                return -1;
            }
        }

        /// <summary>
        /// What a list shows for the crumb (its DisplayMember is displayMemberName).
        /// </summary>
        public string DisplayText { get { return CodeContextString(); } }

        public override string ToString()
        {
            return "BC: " + Path.GetFileName(FilePathName) + ", " + LineNumber + " ► " + SourceLine();
        }

        public string CodeContextString()
        {
            SymbolReference currentClass = null;
            SymbolReference currentProcedure = null;
            GetScope(out currentClass, out currentProcedure);
            string currentClassName = "";
            string currentProcedureName = "";
            int thisLine = LineNumber + 1;
            int lineInScope = thisLine;

            if (currentClass != null)
            {
                currentClassName = currentClass.Identifier;
                lineInScope = thisLine - currentClass.LineNumber + 1;
            }
            if (currentProcedure != null)
            {
                currentProcedureName = currentProcedure.Identifier;
                lineInScope = thisLine - currentProcedure.LineNumber + 1;
            }
            string output = "";
            if (currentClass == null && currentProcedure == null) output = "File " + Path.GetFileName(FilePathName);
            else if (currentClass == null) output = "To " + currentProcedureName;
            else if (currentProcedure == null) output = "Class " + currentClassName;
            else if (lineInScope > 1) output = currentClassName + "." + currentProcedureName;
            else
                output = "Class " + currentClassName;
            string lineStr = "";
            if (lineInScope > 1) lineStr = ", Line " + lineInScope;
            output += lineStr;
            return output;
        }

        public string SourceLine()
        {
            SourceCode sc;
            if (EditForm != null)
                sc = EditForm.sourceCode;
            else
                sc = VenomIdeMDI.MainForm.FindSourceCodeFor(FilePathName);
            // Without any source the line text is empty.
            if (sc == null) return "";
            int line = sc.LineNumberFromPosition(Position);
            return sc.Line(line).Trim();
        }

        private SourceCode SourceCode
        {
            get
            {
                if (EditForm != null && !EditForm.IsDisposed)
                    return EditForm.sourceCode;
                else
                    return VenomIdeMDI.MainForm.FindSourceCodeFor(FilePathName);
            }
        }

        internal void GetScope(out SymbolReference CurrentClass, out SymbolReference CurrentProcedure)
        {
            CurrentProcedure = null;
            CurrentClass = null;
            // Adds one to LineNumber, the same offset CodeContextString uses, before testing each
            // symbol's ContainsLine.
            int thisLine = LineNumber + 1;
            SourceCode theSC = SourceCode;
            if (theSC == null) return;
            try
            {
                // Every symbol is checked and a later matching definition overwrites an earlier
                // one of the same kind, so the result depends on SymbolList order.
                foreach (SymbolReference rf in theSC.SymbolList)
                {
                    if (rf.IsTheDefinition() && rf.ContainsLine(thisLine))
                    {
                        switch (rf.UsedAs)
                        {
                            case SymbolUsedAs.Class:
                                CurrentClass = rf;
                                break;
                            case SymbolUsedAs.Procedure:
                            case SymbolUsedAs.Method:
                            case SymbolUsedAs.Constructor:
                                CurrentProcedure = rf;
                                break;
                            case SymbolUsedAs.Object:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e) { Debug.WriteLine("Exception in GetScope: " + e); }
        }

        /// <summary>
        /// Describes one text change in a form: Length is positive for inserted characters and
        /// negative for the count of deleted ones.
        /// </summary>
        internal struct Edit
        {
            internal EditorForm EditForm;
            internal int Position, Length;
            internal Edit(EditorForm e, int position, int charsAdded)
            {
                EditForm = e;
                Position = position;
                Length = charsAdded;
            }
        }

        internal void ApplyEdit(Edit edit, ref bool deleted)
        {
            // Only crumbs strictly after the edit point move; a crumb exactly at the edit position
            // stays put.
            if (Position > edit.Position)
            {
                if (edit.Length > 0)
                {
                    Position += edit.Length;
                }
                else
                {
                    int neg = -edit.Length;
                    // Example: deleting 5 chars at 100 moves a crumb at 110 to 105, and one at 105 to
                    // 100. A crumb at 104 falls inside the deleted text and is flagged.
                    if (Position >= edit.Position + neg)
                    {
                        Position -= neg;
                    }
                    else
                    {
                        DeleteMe = true;
                        // deleted is shared across a whole stack pass so the stack does one
                        // removal sweep at the end.
                        deleted = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A List used as a stack whose top is the last element; Pop assumes Count is above zero, which
    /// the trail checks before calling it.
    /// </summary>
    class BreadCrumbStack : List<BreadCrumb>
    {
        /// <summary>
        /// Push drops the oldest crumb at index 0 once Count exceeds this, so at most 50 crumbs are
        /// kept per stack.
        /// </summary>
        public int MaxCount = 50;

        public BreadCrumb Pop()
        {
            BreadCrumb bc = this[Count - 1];
            RemoveAt(Count - 1);
            return bc;
        }

        public void Push(BreadCrumb crumb)
        {
            Add(crumb);
            if (Count > MaxCount) RemoveAt(0);
        }


        public void ApplyEdit(BreadCrumb.Edit edit)
        {
            bool anythingDeleted = false;
            foreach (BreadCrumb bc in this)
            {
                // Only crumbs in the edited form are shifted; crumbs with a null form are never
                // updated.
                if (bc.EditForm == edit.EditForm)
                {
                    bc.ApplyEdit(edit, ref anythingDeleted);
                }
            }
            if (anythingDeleted) removeDeletedCrumbs();
        }

        private void removeDeletedCrumbs()
        {
            // Walking from the end means RemoveAt does not shift indices still to be visited.
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].DeleteMe) RemoveAt(i);
            }
        }

        /// <summary>
        /// Null when empty, so callers such as CurrentBreadCrumb and RemoveTrailBehind can test for
        /// no history.
        /// </summary>
        public BreadCrumb Top { get { if (Count == 0) return null; return this[Count - 1]; } }
    }
}
