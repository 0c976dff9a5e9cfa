// Stand-in for ScintillaNET (see Scintilla.cs): the editor's undo history. The RichTextBox under
// the stand-in has an undo of its own, which Mono keeps unreliably, so it is not used.
using System.Collections.Generic;

namespace ScintillaNET
{
    /// <summary>
    /// Edits of the text in actions: one edit each, or all those made between BeginUndoAction and
    /// EndUndoAction. The save point is the number of actions done when the text was saved; -1
    /// once that state can no longer be reached.
    /// </summary>
    internal class UndoHistory
    {
        internal class Edit
        {
            internal int Position;
            internal string Removed;
            internal string Inserted;
        }

        private readonly List<List<Edit>> done = new List<List<Edit>>();
        private readonly List<List<Edit>> undone = new List<List<Edit>>();
        private List<Edit> group;
        private int groupDepth;
        private int savePoint;

        internal bool CanUndo { get { return done.Count > 0; } }
        internal bool CanRedo { get { return undone.Count > 0; } }
        internal bool Modified { get { return done.Count != savePoint; } }

        internal void BeginGroup()
        {
            if (groupDepth++ == 0) group = new List<Edit>();
        }

        internal void EndGroup()
        {
            if (--groupDepth == 0 && group.Count > 0) Push(group);
        }

        internal void Record(int position, string removed, string inserted)
        {
            var edit = new Edit { Position = position, Removed = removed, Inserted = inserted };
            if (groupDepth > 0) group.Add(edit);
            else Push(new List<Edit> { edit });
        }

        private void Push(List<Edit> action)
        {
            // A new action drops what was undone; if the saved text was among it, it is gone.
            if (savePoint > done.Count) savePoint = -1;
            undone.Clear();
            done.Add(action);
        }

        internal List<Edit> TakeUndo()
        {
            List<Edit> action = done[done.Count - 1];
            done.RemoveAt(done.Count - 1);
            undone.Add(action);
            return action;
        }

        internal List<Edit> TakeRedo()
        {
            List<Edit> action = undone[undone.Count - 1];
            undone.RemoveAt(undone.Count - 1);
            done.Add(action);
            return action;
        }

        internal void SetSavePoint()
        {
            savePoint = done.Count;
        }

        internal void Clear()
        {
            savePoint = Modified ? -1 : 0;
            done.Clear();
            undone.Clear();
        }
    }
}
