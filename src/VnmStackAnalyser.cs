using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// Reads the board's stack dump out of terminal lines and lists its entries, innermost call
    /// first; picking one (double click or Enter) opens its file at its line. The dump is the
    /// board's "Stack dump:" line, then one line per call, "  at procedure (file, line N)", then
    /// "End of stack dump"; the last dump among the lines is taken.
    /// </summary>
    internal class VnmStackAnalyser
    {
        private const string DumpStart = "Stack dump:";
        private const string DumpEnd = "End of stack dump";
        private readonly VenomIdeMDI venomIdeMDI;
        private Form listForm;
        private ListView entryList;

        internal VnmStackAnalyser(VenomIdeMDI venomIdeMDI)
        {
            this.venomIdeMDI = venomIdeMDI;
        }

        internal void ProcessTerminalQueue(Queue<string> lines)
        {
            ProcessLines(lines.ToList());
        }

        internal void ProcessLines(List<string> lines)
        {
            int start = lines.FindLastIndex(line => line.Trim() == DumpStart);
            if (start < 0)
            {
                MessageBox.Show("No stack dump found - select the board's \"" + DumpStart + "\" lines, or none for the whole terminal.", "Stack dump");
                return;
            }
            ShowList();
            entryList.Items.Clear();
            // An entry wrapped at the terminal's column limit goes on in the next line; it is
            // whole once it ends with its closing parenthesis.
            string entry = "";
            foreach (string line in lines.Skip(start + 1))
            {
                if (line.Trim() == DumpEnd) break;
                entry += line;
                if (!entry.TrimEnd().EndsWith(")")) continue;
                ErrorInformation place = ReadEntry(entry);
                if (place != null)
                {
                    string procedure = entry.Substring(0, entry.LastIndexOf('(')).Trim();
                    if (procedure.StartsWith("at ")) procedure = procedure.Substring("at ".Length);
                    entryList.Items.Add(new ListViewItem(new[] { procedure, place.FileName, place.LineNumber.ToString() }) { Tag = place });
                }
                entry = "";
            }
        }

        /// <summary>
        /// The "(file, line N)" at the end of an entry, as the board's error lines give a place.
        /// </summary>
        private static ErrorInformation ReadEntry(string entry)
        {
            string place = entry.LastSubstringInParentheses();
            int index = place == null ? -1 : place.LastIndexOf(", line ");
            if (index <= 0) return null;
            try
            {
                int line = place.Substring(index + ", line ".Length).ParseLeadingInt();
                return new ErrorInformation(line, line) { FileName = place.Substring(0, index).Trim() };
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private void ShowList()
        {
            if (listForm == null || listForm.IsDisposed)
            {
                listForm = new Form
                {
                    Text = "Stack dump",
                    FormBorderStyle = FormBorderStyle.SizableToolWindow,
                    ShowInTaskbar = false,
                    ClientSize = new Size(480, 200),
                    Owner = venomIdeMDI
                };
                entryList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
                entryList.Columns.Add("Procedure", 160);
                entryList.Columns.Add("File", 220);
                entryList.Columns.Add("Line", 60);
                entryList.ItemActivate += entryList_ItemActivate;
                listForm.Controls.Add(entryList);
                listForm.CentreOn(venomIdeMDI);
            }
            listForm.Show();
            listForm.Activate();
        }

        private void entryList_ItemActivate(object sender, EventArgs e)
        {
            if (entryList.SelectedItems.Count == 0) return;
            venomIdeMDI.NavigateToError((ErrorInformation)entryList.SelectedItems[0].Tag);
        }
    }
}
