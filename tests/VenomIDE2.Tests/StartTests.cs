using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartDocksTerminalLeftAndNavigationRightAndRestoresTheLayout()
        {
            Ide.Close();
            Ide.Messages.Clear();
            VenomIdeMDI main = Ide.Form;
            Assert.Contains("Can't open COM port with selected properties.", Ide.Messages);
            Assert.Equal(DockStyle.Left, Ide.Run(() => main.terminalForm.Dock));
            Assert.Same(main, Ide.Run(() => main.terminalForm.Parent));
            Assert.Equal(DockStyle.Right, Ide.Run(() => main.navPanel.Dock));
            Assert.Equal("VenomIDE", Ide.Run(() => main.Text));

            // Undocked, the navigation panel is an MDI child with its own tab; so it comes back.
            Ide.Run(() => main.navPanel.UnDock());
            Ide.Close();
            main = Ide.Form;
            Assert.Same(main, Ide.Run(() => main.navPanel.MdiParent));
            Assert.Equal("Navigation", Ide.Run(() => main.MdiTabControl.TabPages[0].Text));
            Assert.Equal(DockStyle.Left, Ide.Run(() => main.terminalForm.Dock));

            Ide.Run(() => main.navPanel.MakeDocked(DockStyle.Right));
            Assert.Equal(0, Ide.Run(() => main.MdiTabControl.TabCount));
        }
    }
}
