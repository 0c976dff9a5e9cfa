using System;

namespace VenomIDE2
{
    public partial class EditorForm
    {
        internal void ApplyGlobalEditSettings() { throw new NotImplementedException("Settings: editor settings and code styles, target VM1 / VM2"); }
    }
}
