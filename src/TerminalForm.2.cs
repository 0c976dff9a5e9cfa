using System;
using System.Threading.Tasks;

namespace VenomIDE2
{
    public partial class TerminalForm
    {
        internal bool ShowCommandPrompt;
        internal bool Editing;

        internal Task DownloadChangedFilesQuestion() { throw new NotImplementedException("Downloads to the board: current file, changed files, whole project, selection, flashing, stack dump"); }
        internal Task DownloadProjectQuestion() { throw new NotImplementedException("Downloads to the board: current file, changed files, whole project, selection, flashing, stack dump"); }
        internal Task DownloadCurrentFileQuestion() { throw new NotImplementedException("Downloads to the board: current file, changed files, whole project, selection, flashing, stack dump"); }
    }
}
