using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    internal class TerminalSettings : Form
    {
        internal TerminalSettings(TerminalForm terminalForm) { throw new NotImplementedException("Terminal and the board stand-in: port, settings, display, keys, log, break/run/reset, signals"); }
    }
}
