/// --- File TabControlX.cs
namespace VenomIDE2
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Tab control with close buttons on the tabs.
	/// Closes the form held by a tab when its close button is clicked.
	/// </summary>
	public class TabControlX : TabControl
	{
		/// <summary>
		/// index of the tab with close button that the last OnMouseMove() found
		/// the cursor was over
		/// </summary>
		int lastCloseboxIndex = -1;


		/// <summary>
		/// initialize permanent settings
		/// </summary>
		public TabControlX()
		{
			// Owner drawing makes OnDrawItem responsible for every tab's text and close image;
			// nothing is drawn for a tab otherwise.
			DrawMode = TabDrawMode.OwnerDrawFixed;
		}


		/// <summary>
		/// Duty of this function is to draw close boxes on the tabs and set the text of the tabs
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Draws from each tab's ImageIndex, so the hover state set in OnMouseMove shows up
			// only when the tab is repainted.
			Graphics g = e.Graphics;


			// Get rectangle for the text so it'll be offset from left side of tab
			System.Drawing.Rectangle r = GetTextRectangle(e.Index);
			// Get rectangle for the close box
			System.Drawing.Rectangle r2 = getCloseRectangle(e.Index);

			// Set brush for text to be drawn with
			System.Drawing.Brush b = new SolidBrush(Color.Black);

			// Get the imagine needed for the tab
			Image img = this.ImageList.Images[this.TabPages[e.Index].ImageIndex];

			// Draw the closebox
			DrawCloseBox(g, b, r2, img);

			// Get the text
			String strTitle = this.TabPages[e.Index].Text;
			// Get the font for the title
			Font titleFont = this.Font;
			// Draw it
			g.DrawString(strTitle, titleFont, b, new PointF(r.X, r.Y));
			b.Dispose();

		} // protected override void OnDrawItem(DrawItemEventArgs e)


		/// <summary>
		/// Draw the close box on the tabs
		/// </summary>
		/// <param name="g">Graphics object to do the drawing with</param>
		/// <param name="b">Brush to make the drawing with</param>
		/// <param name="r">Rectangle in whih to drawn close box in</param>
		/// <param name="img">Image to draw in the rectangle</param>
		private void DrawCloseBox(Graphics g, Brush b, System.Drawing.Rectangle r, Image img)
		{
			// Create a pen for drawing with
			Pen p = new Pen(b);

			// Create a point for the top left corner of rectangle to draw icon in
			Point pt = new Point(r.X, r.Y);

			// Draw the tab close icon
			g.DrawImage(img, pt);
			p.Dispose();

		} // private void DrawCloseBox(Graphics g, Brush b, Rectangle r, Image img)


		/// <summary>
		/// Get the rectangle surrounding the close icon
		/// The Microsoft HIG doesn't have exact specifications for close buttons for tabs
		/// so we have to do try to work it out. The image is 12px squared so we'll
		/// draw a rectangle around it 16px squared so it's a bit larger
		/// </summary>
		System.Drawing.Rectangle getCloseRectangle(int i)
		{
			System.Drawing.Rectangle r = this.GetTextRectangle(i);
			// Moves the box to 21px left of the text rectangle's right edge and 1px up; with a
			// 16px box this leaves 5px to the right edge.
			r.Offset(r.Width - 21, -1);

			// Make it 16px squared as this is "larger" but not much for eye
			r.Width = 16;
			r.Height = 16;

			return r;
		}


		/// <summary>
		/// Work out the rectangle for the title of the tab
		/// </summary>
		System.Drawing.Rectangle GetTextRectangle(int i)
		{
			// Unselected tabs are shifted by 2px right and down, so the close box and its hit area
			// sit at slightly different places on selected and unselected tabs.
			System.Drawing.Rectangle r = this.GetTabRect(i);

			// Move the selected tab up 2 px and constrict more toward left
			if (SelectedIndex != i)
			{
				r.Offset(2, 2);
			}
			return r;

		} // System.Drawing.Rectangle GetTextRectangle(int i)


		/// <summary>
		/// Check to see if the cliked-on item is the close button on any tabs
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			// Call MouseClick event in case someone's using it
			base.OnMouseClick(e);

			Point p = e.Location;

			// Every tab is tested, not just the first match, and CloseTab runs inside the loop
			// while the tab count may change.
			for (int  i = 0; i < this.TabCount; i++)
			{
				if (this.getCloseRectangle(i).Contains(p))
				{   // Clicking in the tab close rectangle          
					CloseTab(i);
				}
			} // for (int  i = 0; i < this.TabCount; i++)

		} // protected override void OnMouseClick(MouseEventArgs e)

		/// <summary>
		/// Watch cursor over tabs so that when a close button is crossed the cloinrg on the
		/// close button can be changed
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Call MouseMove event in case someone's using it
			base.OnMouseMove(e);

			// -1 means the cursor is not over the close box of any tab that holds an EditorForm.
			int index = CloseBoxIndex(e);

			// Only do something if no close button was highlighted before or
			// the highlighted button has changed
			if (lastCloseboxIndex == index)
				return;

			if (index >= 0)
			{
				// Moving straight from one close box to another clears the previous highlight.
				ResetCloseBoxImage();
				// If the cursor is on the tab, replace the image on it
				TabPages[index].ImageIndex = 1;
			}
			else
			{
				// Reset the close image on the last tab the cursor was over
				ResetCloseBoxImage();
			}

			lastCloseboxIndex = index;
		}


		/// <summary>
		/// Get the index of the tab the MouseEventArgs is over
		/// </summary>
		private int CloseBoxIndex(MouseEventArgs e)
		{
			for (int i = 0; i < TabPages.Count; i++)
			{
				// Tabs without an EditorForm never report a hovered close box, though clicks on
				// them are still tested in OnMouseClick.
				var editorForm = TabPages[i].Tag as EditorForm;
				if (editorForm == null)
					continue;
				if (getCloseRectangle(i).Contains(e.Location))
					return i;
			}
			return -1;
		}


		/// <summary>
		/// Reset the close button image when the cusor leaves the tabs
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			// Event may have other uses
			base.OnMouseLeave(e);

			// Clears the highlight and sets lastCloseboxIndex to -1, so the next move onto a close
			// box counts as a change.
			ResetCloseBoxImage();
		}


		/// <summary>
		/// Reset tab image from "clicked" status if the last tab was clicked
		/// </summary>
		private void ResetCloseBoxImage()
		{
			if (lastCloseboxIndex >= 0)
			{
				try
				{
					// The stored index can be out of range if tabs were removed after it was
					// recorded, which throws here.
					TabPages[lastCloseboxIndex].ImageIndex = 0;
				}
				catch (Exception)
				{
					// Sometimes an exception occurs:
					// -when the project has just been loaded

				}
			}


			// Reset even when no image was changed, so the next OnMouseMove compares against
			// "nothing highlighted".
			lastCloseboxIndex = -1;
		}

		private void CloseTab(int i)
		{
			// Only an editor's tab closes its form: the terminal and the navigation panel stay,
			// as the main window relies on them (CloseBoxIndex lights no close box on their tabs).
			var form = TabPages[i].Tag as EditorForm;
			if (form != null)
				form.Close();

		}


	} // public class TabControlX 

} // namespace VenomIDE2
/// --- end of file
