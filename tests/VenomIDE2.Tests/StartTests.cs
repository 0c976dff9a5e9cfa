/*
 * Checks how the IDE starts: a new main window's docking, the layout it restores after the
 * navigation panel was undocked, and start.sh passing a file name relative to the caller's folder
 * to mono as an absolute path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartDocksTerminalLeftAndNavigationRightAndRestoresTheLayout()
        {
            // Closing first lets Ide.Form build a new window, whose start-up messages land in the
            // cleared list.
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

            // Docking the panel again removes its tab, which leaves no tabs.
            Ide.Run(() => main.navPanel.MakeDocked(DockStyle.Right));
            Assert.Equal(0, Ide.Run(() => main.MdiTabControl.TabCount));
        }

        [Fact]
        public void StartScriptHandsOnAFileNamedFromTheCallersFolderAsAnAbsolutePath()
        {
            // A mono of our own, first on the path, notes what start.sh starts it with.
            string bin = Path.Combine(Ide.Folder, "mono"), noted = Path.Combine(bin, "noted.txt");
            Directory.CreateDirectory(bin);
            // The script writes each argument it is given on its own line to noted.txt.
            File.WriteAllText(Path.Combine(bin, "mono"), "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/noted.txt\"\n");
            Process.Start(new ProcessStartInfo("chmod", "+x " + bin + "/mono") { UseShellExecute = false }).WaitForExit();
            // The folder five levels above the test binaries holds start.sh.
            string project = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            var start = new ProcessStartInfo("bash", "\"" + Path.Combine(project, "start.sh") + "\" demo.vnm -L3")
            {
                UseShellExecute = false,
                WorkingDirectory = Ide.Folder,
            };
            // This folder comes first on the script's PATH, so its mono is the one run.
            start.EnvironmentVariables["PATH"] = bin + ":" + start.EnvironmentVariables["PATH"];
            using (Process script = Process.Start(start))
                Assert.True(script.WaitForExit(120000), "start.sh did not end");
            // demo.vnm, given relative to the working folder, arrives joined to Ide.Folder, and
            // the other argument follows unchanged.
            Assert.Equal(new[] { "VenomIDE2.exe", Path.Combine(Ide.Folder, "demo.vnm"), "-L3" }, File.ReadAllLines(noted));
        }
    }
}
