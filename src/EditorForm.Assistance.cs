using System;

namespace VenomIDE2
{
    public partial class EditorForm
    {
        internal void StyleTidy() { throw new NotImplementedException("Editor assistance: autocomplete, auto-case, auto-indent, style tidy, go to definition and references"); }
        internal void Selection_ReformatIndentation() { throw new NotImplementedException("Editor assistance: autocomplete, auto-case, auto-indent, style tidy, go to definition and references"); }
        internal void Autocomplete() { throw new NotImplementedException("Editor assistance: autocomplete, auto-case, auto-indent, style tidy, go to definition and references"); }
        internal void structuralIndentAfterParsing() { throw new NotImplementedException("Editor assistance: autocomplete, auto-case, auto-indent, style tidy, go to definition and references"); }
    }
}
