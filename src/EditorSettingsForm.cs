using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    internal class EditorSettingsForm : Form
    {
        internal EditorSettingsForm(VenomIdeMDI venomIdeMDI) { throw new NotImplementedException("Settings: editor settings and code styles, target VM1 / VM2"); }
    }
}
