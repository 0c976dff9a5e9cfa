/*
 * Owner-draws tree node text with its own selection colors, and can switch off window redrawing
 * during bulk expand or collapse. OnDrawNode gives a selected node in a focused tree the highlight
 * fill, and a focused or selected node otherwise a gray fill. Unselected nodes use their own or
 * the tree's text color with no fill. SuspendDrawing and ResumeDrawing must be called as a pair.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
namespace VenomIDE2
{
	internal class TreeViewAugmented : TreeView
	{
		#region Private constants
		private const int WM_SETREDRAW = 0x0b;
		#endregion

		#region Constructor
		public TreeViewAugmented() : base()
		{
			// Only the text is owner-drawn; the system still draws lines, buttons and icons.
			this.DrawMode = TreeViewDrawMode.OwnerDrawText;
		}
		#endregion

		#region Overrided methods
		/// <summary>
		/// Modifies drawing to account for node selection
		/// </summary>
		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			var nodeState = e.State;
			var nodeFont = e.Node.NodeFont ?? e.Node.TreeView.Font;

			Brush backgroundBrush;
			Color textColor;

			var drawBackground = false;

			if (nodeState.HasAnyOf(TreeNodeStates.Focused | TreeNodeStates.Selected))
			{
				textColor = SystemColors.HighlightText;

				// Node has focus, use highlight color
				if (e.Node.TreeView.Focused && nodeState.HasFlag(TreeNodeStates.Selected))
				{
					backgroundBrush = SystemBrushes.Highlight;
				}
				// Node lost focus
				else
				{
					backgroundBrush = SystemBrushes.GrayText;
				}

				drawBackground = true;
			}
			else
			{
				textColor = e.Node.ForeColor;

				// Color.Empty means the node has no color of its own.
				if (textColor == Color.Empty) textColor = e.Node.TreeView.ForeColor;

				// Never drawn, because drawBackground stays false on this branch.
				backgroundBrush = SystemBrushes.Window;
			}

			if (drawBackground)
			{
				e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
			}

			TextRenderer.DrawText(e.Graphics, e.Node.Text, nodeFont, e.Bounds, textColor, TextFormatFlags.Default);
		}
		#endregion

		#region Public methods
		public new void ExpandAll()
		{
			this.SuspendDrawing();
			base.ExpandAll();
			this.ResumeDrawing();
		}

		public new void CollapseAll()
		{
			this.SuspendDrawing();
			base.CollapseAll();
			this.ResumeDrawing();
		}
		#endregion

		#region Custom render support
		/// <summary>
		/// Suspends node rendering
		/// <para>
		/// Use this method before modifying any of the nodes
		/// </para>
		/// </summary>
		internal void SuspendDrawing()
		{
			this.DrawMode = TreeViewDrawMode.Normal;
			// A wParam of zero turns redraw off, so changes to the nodes don't repaint one by one.
			WindowsNativeMethodsHelper.SendMessage(this.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
		}
		/// <summary>
		/// Resumes node rendering
		/// </summary>
		internal void ResumeDrawing()
		{
			this.DrawMode = TreeViewDrawMode.OwnerDrawText;
			WindowsNativeMethodsHelper.SendMessage(this.Handle, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);

			// Re-enabling redraw does not repaint by itself, so one full repaint follows.
			this.Refresh();
		}
		#endregion

		#region UI message interception
		protected override void WndProc(ref Message messg)
		{
			// Message 0x14 is rewritten to 0 so that base handling ignores it.
			if (0x14 == messg.Msg)
			{
				messg.Msg = 0x00;
			}

			base.WndProc(ref messg);
		}
		#endregion
	}
}
