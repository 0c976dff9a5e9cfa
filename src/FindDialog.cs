using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    public class FindDialog : Form
    {
        internal enum Modes { Find, Replace, FindInFiles }
        internal int lastReplacePosition;

        internal FindDialog(VenomIdeMDI venomIdeMDI) { throw new NotImplementedException("Find, replace and find in files"); }
        internal void InitialiseSearchTerm(string searchTerm) { throw new NotImplementedException("Find, replace and find in files"); }
        internal void SetMode(Modes mode) { throw new NotImplementedException("Find, replace and find in files"); }
    }
}
