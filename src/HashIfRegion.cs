/*
 * Ties a start line and end line to an editor form and turns them into character positions on
 * demand.
 */
namespace VenomIDE2
{
   class HashIfRegion
   {
      internal EditorForm EditForm;
      internal int StartLine;
      internal int EndLine;

      public HashIfRegion(int startLine, int endLine, EditorForm editForm)
      {
         EditForm = editForm;
         StartLine = startLine;
         EndLine = endLine;
      }
      public int Start
      {
         get
         {
            // The position is looked up in the editor's current lines on each read, so it follows
            // later edits rather than being stored once.
            return EditForm.Editor.Lines[StartLine].Position;
         }
      }
      public int End
      {
         get
         {
            return EditForm.Editor.Lines[EndLine].Position;
         }
      }
   }
}
