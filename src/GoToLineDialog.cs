using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    internal class GoToLineDialog : Form
    {
        internal GoToLineDialog(EditorForm editorForm) { throw new NotImplementedException("Editor window: open, edit, save and highlight Venom files"); }
    }
}
