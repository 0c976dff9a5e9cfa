using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    internal class ProjectManagerForm : Form
    {
        internal ProjectManagerForm(VenomProject project) { throw new NotImplementedException("Projects: create, open, switch, close, manage, recent projects, outside changes"); }
        internal void FillProject() { throw new NotImplementedException("Projects: create, open, switch, close, manage, recent projects, outside changes"); }
    }
}
