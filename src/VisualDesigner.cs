using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    internal class VisualDesigner : Form
    {
        internal VisualDesigner(VenomIdeMDI venomIdeMDI) { throw new NotImplementedException("Visual designer, help, instances, exceptions and the remaining menu jobs"); }
        internal void RealSizeCallBack(string signal) { throw new NotImplementedException("Visual designer, help, instances, exceptions and the remaining menu jobs"); }
    }
}
