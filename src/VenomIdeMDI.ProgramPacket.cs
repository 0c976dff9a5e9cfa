/*
 * Holds the settings for one program packet and sends a block of selected text to the terminal as
 * a single packet. Nothing is sent unless PrepareForDownload returns true.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VenomIDE2
{
    public partial class VenomIdeMDI : Form
    {
        public class VenomProgramPacketInfo
        {
            public string DownloadText;
            public int StartLine;
            public bool LastFile;
            public bool FirstFile;
            public bool EchoProcNames;
            public bool DeleteOldFile;
            public string DownloadFilePath;

            /// <summary>
            /// A null path is replaced with the empty string and stored. Each backslash is then
            /// doubled before InQuotes is applied, so C:\a.vnm becomes C:\\a.vnm.
            /// </summary>
            public string FilePathInQuotes()
            {
                if (DownloadFilePath == null)
                    DownloadFilePath = "";
                return VenomIdeExtensions.InQuotes(DownloadFilePath.Replace("\\", "\\\\"));
            }
        }

        internal async Task DownloadSelectedText(String text, String fileName, int LineNumber)
        {
            if (!await PrepareForDownload()) return;

            // FirstFile is not set here, so it stays false, while LastFile is true.
            VenomProgramPacketInfo info = new VenomProgramPacketInfo
            {
                DownloadFilePath = fileName,
                DownloadText = text,
                StartLine = LineNumber,
                LastFile = true,
                EchoProcNames =  true,
                DeleteOldFile = false
            };

            String packet = VenomProgramPacket(info);

            terminalForm.SendString(packet);
            terminalForm.ExplicitFocus();
        }
    }
}
