using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// The visual designer of the class under the caret (Alt+D): a modal window with the class's
    /// members beside a surface the size of the board's display. Each time it is shown it takes the
    /// class afresh and logs in to the board (Login installs DesignerHelper.vnm there); while it is
    /// shown the terminal hands it the board's 'S' signals, which give the display's real size.
    /// </summary>
    internal class VisualDesigner : Form
    {
        private readonly VenomIdeMDI venomIdeMDI;
        internal SymbolReference DesignedClass;
        internal Size RealSize;
        internal ListBox MemberList;
        internal Panel DesignSurface;
        internal Label SizeLabel;
        internal Label StatusLabel;

        internal VisualDesigner(VenomIdeMDI venomIdeMDI)
        {
            this.venomIdeMDI = venomIdeMDI;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(760, 440);
            var surfaceArea = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = SystemColors.AppWorkspace };
            SizeLabel = new Label { Location = new Point(12, 8), AutoSize = true };
            DesignSurface = new Panel { Location = new Point(12, 30), BackColor = Color.Black, BorderStyle = BorderStyle.FixedSingle };
            surfaceArea.Controls.AddRange(new Control[] { SizeLabel, DesignSurface });
            MemberList = new ListBox { Dock = DockStyle.Left, Width = 200, IntegralHeight = false };
            var bottomPanel = new Panel { Dock = DockStyle.Bottom, Height = 36, Padding = new Padding(6) };
            StatusLabel = new Label { Location = new Point(12, 10), AutoSize = true };
            var closeButton = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            bottomPanel.Controls.AddRange(new Control[] { StatusLabel, closeButton });
            Controls.AddRange(new Control[] { surfaceArea, MemberList, bottomPanel });
            CancelButton = closeButton;
            VisibleChanged += VisualDesigner_VisibleChanged;
        }

        /// <summary>
        /// Shown: takes the class under the caret, joins the terminal's 'S' signals and logs in.
        /// Hidden: leaves the signals.
        /// </summary>
        private async void VisualDesigner_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
            {
                venomIdeMDI.terminalForm.Designer = null;
                return;
            }
            SymbolReference levelOneRef;
            venomIdeMDI.ActiveEditForm.GetScope(out DesignedClass, out levelOneRef);
            Text = "Visual Designer - " + DesignedClass.Identifier;
            MemberList.Items.Clear();
            foreach (var member in DesignedClass.ClassData.Members.Values.OrderBy(m => m.LineNumber))
                MemberList.Items.Add(member.Identifier);
            DesignSurface.Visible = false;
            SizeLabel.Text = "Display size not known yet";
            StatusLabel.Text = "Logging in to the board...";
            venomIdeMDI.terminalForm.Designer = this;
            bool loggedIn = await venomIdeMDI.Login();
            StatusLabel.Text = loggedIn ? "Logged in to the board." : "Not logged in to the board.";
        }

        /// <summary>
        /// An 'S' signal from the helper on the board: "S&lt;width&gt;,&lt;height&gt;", the real
        /// size of its display in pixels.
        /// </summary>
        internal void RealSizeCallBack(string signal)
        {
            string[] size = signal.Substring(1).Split(',');
            RealSize = new Size(size[0].ToInt(), size[1].ToInt());
            DesignSurface.Size = RealSize;
            DesignSurface.Visible = true;
            SizeLabel.Text = "Display " + RealSize.Width + " x " + RealSize.Height + " pixels";
        }
    }
}
