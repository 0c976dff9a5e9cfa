using System;
using System.Collections.Generic;

namespace VenomIDE2
{
    internal class VnmStackAnalyser
    {
        internal VnmStackAnalyser(VenomIdeMDI venomIdeMDI) { throw new NotImplementedException("Downloads to the board: current file, changed files, whole project, selection, flashing, stack dump"); }
        internal void ProcessLines(List<string> lines) { throw new NotImplementedException("Downloads to the board: current file, changed files, whole project, selection, flashing, stack dump"); }
        internal void ProcessTerminalQueue(Queue<string> lines) { throw new NotImplementedException("Downloads to the board: current file, changed files, whole project, selection, flashing, stack dump"); }
    }
}
