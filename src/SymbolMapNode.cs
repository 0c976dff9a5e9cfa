/*
 * A tree node that pairs a NavigationNode with a list of child nodes, ordered case-insensitively
 * by the navigation node's text.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace VenomIDE2
{
    internal class SymbolMapNode : IComparable
    {
        public NavigationNode NavNode;
        public List<SymbolMapNode> Nodes;

        public SymbolMapNode(NavigationNode navNode)
        {
            NavNode = navNode;
            Nodes = new List<SymbolMapNode>();
        }
        public SymbolMapNode() : this(null) {}

        #region IComparable Members
        /// <summary>
        /// Both nodes need a non-null NavNode. The parameterless constructor leaves it null. Any
        /// other object, including null, returns 1, which places this node after it.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other is SymbolMapNode)
                return String.Compare(NavNode.Text, ((SymbolMapNode)other).NavNode.Text , true);
            else
                return 1;
        }
        #endregion
    }
}
