using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    static class Program
    {
        /// <summary>
        /// Reads the command line first: a file handed to an already running copy ends this one
        /// before any window opens.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var invokationData = new VenomIdeInvokationData();
            if (invokationData.PassedToPrimaryInstance) return;
            Application.Run(new VenomIdeMDI(invokationData));
        }
    }
}
