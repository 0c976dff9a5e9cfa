/*
 * Three download actions share one Yes/No prompt helper, and each awaits the main window's
 * download only when the user answers Yes: changed files, the whole project, or the current edit
 * window.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VenomIDE2
{
    public partial class TerminalForm
    {
        internal bool ShowCommandPrompt;
        internal bool Editing;

        /// <summary>
        /// The Terminal menu's download items ask first; No leaves the board alone.
        /// </summary>
        internal async Task DownloadChangedFilesQuestion()
        {
            // Passing true goes with the changed-files question; the whole-project question below
            // passes false.
            if (DownloadQuestion("Download the project's changed files to the board?"))
                await venomIdeMDI.DownloadProject(true);
        }

        internal async Task DownloadProjectQuestion()
        {
            if (DownloadQuestion("Download the whole project to the board?"))
                await venomIdeMDI.DownloadProject(false);
        }

        internal async Task DownloadCurrentFileQuestion()
        {
            if (DownloadQuestion("Download the current file to the board?"))
                await venomIdeMDI.downloadCurrentEditWindow();
        }

        private static bool DownloadQuestion(string question)
        {
            // Only a Yes result returns true; any other result makes the caller skip the download.
            return MessageBox.Show(question, "Download", MessageBoxButtons.YesNo) == DialogResult.Yes;
        }
    }
}
