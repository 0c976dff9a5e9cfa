namespace VenomIDE2
{
    public partial class EditorForm
    {
        /// <summary>
        /// Takes the editor settings again: tabs or spaces and the tab width, and the font, which
        /// a new style lexer puts in the default style and from there in every style before the
        /// code styles go on.
        /// </summary>
        internal void ApplyGlobalEditSettings()
        {
            Editor.UseTabs = venomIdeMDI.settings.EditorUseTabs;
            Editor.TabWidth = venomIdeMDI.settings.EditorTabWidth;
            InitStyleLexer();
        }
    }
}
