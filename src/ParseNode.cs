/*
 * Forms a binary syntax tree node from a token, copying its type and value, with optional left and
 * right children and a debug dump of the subtree.
 */
using System;
using System.Diagnostics;

namespace VenomIDE2
{
   class ParseNode
   {
      internal TokType Type;
      internal ParseNode LHS, RHS;
      internal object Value;
      internal Token Token;

      internal ParseNode(Token tok)
      {
         Token = tok;
         Type = tok.Type;
         Value = tok.Value;
      }
      internal ParseNode(Token tok, ParseNode lhs, ParseNode rhs) : this(tok)
      {
         LHS = lhs;
         RHS = rhs;
      }
      

      internal void DebugPrint()
      {
         Debug.WriteLine("-----NODE------");
         DebugPrint("", 0);
         Debug.WriteLine("-----END-------");
      }
      
      /// <summary>
      /// Walks the tree recursively and indents two spaces per level, so a root with one child at
      /// level 1 prints that child after two spaces.
      /// </summary>
      internal void DebugPrint(string prefix, int level)
      {
         string pad = new string(' ', level * 2);
         Debug.WriteLine(pad + prefix + this.Token);
         // A leaf prints only its own token line, with no child placeholders.
         if(LHS == null && RHS == null)
            return;
         // A missing child prints "---" at the parent's indent, so a lone RHS is not mistaken for
         // the LHS.
         if(LHS == null)
            Debug.WriteLine(pad + "---");
         else
            LHS.DebugPrint("LHS: ", level + 1);
         if(RHS == null)
            Debug.WriteLine(pad + "---");
         else
            RHS.DebugPrint("RHS: ", level + 1);
      }
      public override string ToString()
      {
         return "[ParseNode " + Type.ToText() + "]";
      }
   }
}
