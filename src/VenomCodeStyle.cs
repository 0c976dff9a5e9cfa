/*
 * Holds one user-editable colour and font style as plain values and copies them onto WinForms
 * controls or onto another instance. Colours are stored as ARGB integers and turned back into
 * Color values each time they are applied.
 */
using System.Windows.Forms;
using System.Drawing;

namespace VenomIDE2
{
    // Holds one user style stored in a Scintilla Style class
    public class VenomCodeStyle
    {
        public int StyleNumber;
        public string StyleName;
        public int ForeArgb;
        public int BackArgb;
        public FontStyle FontStyle;

        internal void ApplyTo(System.Windows.Forms.TextBox textBox)
        {
            textBox.Text = StyleName;
            textBox.ForeColor = Color.FromArgb(ForeArgb);
            textBox.BackColor = Color.FromArgb(BackArgb);
            // A new Font is built from the control's current font, so only the style flags change
            // while the family and size stay the same.
            textBox.Font = new Font(textBox.Font, FontStyle);
        }

        internal void ApplyTo(Label label)
        {
            label.Text = StyleName;
            label.ForeColor = Color.FromArgb(ForeArgb);
            label.BackColor = Color.FromArgb(BackArgb);
            label.Font = new Font(label.Font, FontStyle);
        }

        internal VenomCodeStyle()
        {
        } 

        internal VenomCodeStyle(string styleName, int styleNumber,
            Color fore, FontStyle style)
        {
            this.StyleNumber = styleNumber;
            this.StyleName = styleName;
            this.ForeArgb = fore.ToArgb();
            // The background always starts as white, so callers wanting another background set
            // BackArgb afterwards.
            this.BackArgb = Color.White.ToArgb();
            this.FontStyle = style;
        }

        internal VenomCodeStyle Copy()
        {
            VenomCodeStyle item = new VenomCodeStyle(this.StyleName,
                this.StyleNumber, Color.FromArgb(ForeArgb), FontStyle);
            // The constructor resets the background to white, so the copy's BackArgb is restored
            // here.
            item.BackArgb = BackArgb;
            return item;
        }

        internal void CopyFrom(VenomCodeStyle other)
        {
            this.StyleNumber = other.StyleNumber;
            this.StyleName = other.StyleName;
            this.ForeArgb = other.ForeArgb;
            this.BackArgb = other.BackArgb;
            this.FontStyle = other.FontStyle;
        }
    }
}
