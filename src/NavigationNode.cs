namespace VenomIDE2
{
    /// <summary>
    /// An entry of the symbol map: the symbol to go to and the text shown for it, which starts as
    /// the symbol's name.
    /// </summary>
    internal class NavigationNode
    {
        internal SymbolReference SymbolRef;
        internal string Text;

        internal NavigationNode(SymbolReference symbolReference)
        {
            SymbolRef = symbolReference;
            Text = symbolReference.Identifier;
        }
    }
}
