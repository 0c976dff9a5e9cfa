using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    internal class EditorPrinting
    {
        internal void Print(bool showDialog) { throw new NotImplementedException("Printing: print, print preview, page setup"); }
        internal void PrintPreview(Form owner) { throw new NotImplementedException("Printing: print, print preview, page setup"); }
        internal void ShowPageSetupDialog(Form owner) { throw new NotImplementedException("Printing: print, print preview, page setup"); }
    }
}
