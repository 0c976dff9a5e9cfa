/*
 * Connects menu and toolbar handlers to the two download paths. The handlers that pass true to
 * DownloadProject send only changed files, those that pass false send the whole project, and the
 * rest send the active editor's file. Helpers send the Ctrl+C control character to the terminal,
 * either alone or before a command, so other traffic follows it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VenomIDE2
{
    public partial class VenomIdeMDI : Form
    {
        internal class AbortException : Exception
        {
            internal AbortException(string message) : base(message)
            {
            }
        }

        internal class IgnoreException : Exception
        {
            internal IgnoreException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// Sends ASCII 0x03 (the Ctrl+C character), then waits 50 ms, so any awaiting caller
        /// continues only after that pause.
        /// </summary>
        private async Task Ctrl_C_Break()
        {
            terminalForm.sendChar((char)0x03);
            await Task.Delay(50);
        }

        private async Task enableOutputSyncClick()
        {
            // The screen check runs before the break, so the break is sent after the terminal has
            // been handled.
            terminalForm.CheckClearScreen();
            await Ctrl_C_Break();

        }

        private async void enableOutputSyncToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await enableOutputSyncClick();
        }

        /// <summary>
        /// Being async void, callers cannot await this, and they return before the command is
        /// queued; the command goes out only after the break and its delay.
        /// </summary>
        private async void SendCommandAfterBreak(string command)
        {
            await Ctrl_C_Break();
            terminalForm.SendDelayedCommand(command);
        }

        private async void mnuDownload_Click(object sender, EventArgs e)
        {
            await DownloadProject(true);
        }

        private async void mnuDownloadProject_Click(object sender, EventArgs e)
        {
            await DownloadProject(false);
        }

        private async void mnuPerformDownload_Click(object sender, EventArgs e)
        {
            await this.downloadCurrentEditWindow();
        }

        private async void performDownloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await DownloadProject(true);
        }

        private async void downloadProject_Click(object sender, EventArgs e)
        {
            await DownloadProject(false);
        }

        private async void downloadButton_Click(object sender, EventArgs e)
        {
            await downloadCurrentEditWindow();
        }
    }
}
