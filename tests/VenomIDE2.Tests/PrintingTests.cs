using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// File > Print, Print preview and Page setup on the active editor, through the main window's
    /// menu handlers. They need a printer: the cups-pdf queue as the default (see the README).
    /// </summary>
    public class PrintingTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Venom code of 150 numbered lines, a tab and a line far wider than a page ending in TAIL.
        /// </summary>
        private static readonly string Code = "Class Box\r\nTo Main\r\n\tPrint Length\r\n" +
            string.Concat(Enumerable.Range(1, 145).Select(n => "  x" + n + " := " + n + " ; line " + n + "\r\n")) +
            "  y := " + string.Join(" + ", Enumerable.Range(1, 90)) + " ; TAIL\r\nEnd\r\n";

        /// <summary>
        /// The file opened as the Open dialog hands it over, the parser timer stopped (parsing is
        /// not what these tests are about).
        /// </summary>
        private static EditorForm Open(string name)
        {
            string path = Ide.Write(name, Code);
            Ide.Run(() => Ide.ParserTimer.Stop());
            return Ide.Open(path);
        }

        private static void CloseAll()
        {
            Ide.Menu("Menu_File_Close_all_Click");
            Ide.Resume();
        }

        /// <summary>
        /// Starts a File menu item whose dialog the test answers, and waits for the answer.
        /// </summary>
        private static void Menu(string handler)
        {
            MethodInfo method = typeof(VenomIdeMDI).GetMethod(handler, Private);
            Ide.Start(() => method.Invoke(Ide.Form, new object[] { null, EventArgs.Empty }));
            Ide.WaitFor(() => Ide.PendingAnswers == 0, 20000, "the dialog");
        }

        private static void Click(Control dialog, string button)
        {
            foreach (Control control in dialog.Controls)
            {
                if (control is Button && control.Text == button) ((Button)control).PerformClick();
                else Click(control, button);
            }
        }

        private static PrintDocument Document(EditorForm ef)
        {
            return (PrintDocument)typeof(EditorPrinting).GetField("printDocument", Private).GetValue(ef.Printing);
        }

        /// <summary>
        /// The preview of the file, page by page: where each page's text ended, the page's margin
        /// and page bounds, and the pages as shown.
        /// </summary>
        private static (List<int> Ends, List<Rectangle> Margins, List<Rectangle> Pages, List<Bitmap> Shown) Preview(EditorForm ef)
        {
            var ends = new List<int>();
            var margins = new List<Rectangle>();
            var pages = new List<Rectangle>();
            PrintPageEventHandler record = (s, e) =>
            {
                ends.Add((int)typeof(EditorPrinting).GetField("position", Private).GetValue(ef.Printing));
                margins.Add(e.MarginBounds);
                pages.Add(e.PageBounds);
            };
            List<Bitmap> images = null;
            Ide.Run(() => Document(ef).PrintPage += record);
            // The pages as the dialog makes them when first painted; copies, as it disposes of its own.
            Ide.Answer<PrintPreviewDialog>(dialog =>
            {
                dialog.PrintPreviewControl.Refresh();
                var shown = (PreviewPageInfo[])typeof(PrintPreviewControl).GetField("page_infos", Private).GetValue(dialog.PrintPreviewControl);
                images = shown.Select(p => new Bitmap(p.Image)).ToList();
                dialog.Close();
            });
            Menu("printPreviewToolStripMenuItem_Click");
            Ide.Run(() => Document(ef).PrintPage -= record);
            return (ends, margins, pages, images);
        }

        [Fact]
        public void PreviewShowsTheFileInItsColoursPageByPage()
        {
            EditorForm ef = Open("preview.vnm");
            var preview = Preview(ef);
            int length = Ide.Run(() => ef.Editor.TextLength);
            Assert.Equal(preview.Ends.Count, preview.Shown.Count);
            Assert.Equal(3, preview.Shown.Count);
            Assert.Equal(length, preview.Ends.Last());

            // The first page holds whole lines from the start of the file, as many as fit.
            string first = Code.Substring(0, preview.Ends[0]);
            Assert.StartsWith("Class Box\r\nTo Main\r\n\tPrint Length\r\n  x1 := 1 ; line 1\r\n", first);
            Assert.EndsWith("\r\n", first);
            Assert.InRange(first.Split('\n').Length, 40, 100);

            // Keywords are drawn in blue, numbers in red.
            Bitmap page = preview.Shown[0];
            var colours = new HashSet<string>();
            for (int x = 0; x < page.Width; x++)
                for (int y = 0; y < page.Height / 2; y++)
                {
                    Color c = page.GetPixel(x, y);
                    if (c.B > 200 && c.R < 60 && c.G < 60) colours.Add("blue");
                    if (c.R > 200 && c.G < 60 && c.B < 60) colours.Add("red");
                }
            Assert.Equal(new[] { "blue", "red" }, colours.OrderBy(c => c));
            CloseAll();
        }

        [Fact]
        public void PageSetupMarginsAndOrientationServeTheNextPreview()
        {
            EditorForm ef = Open("setup.vnm");
            var before = Preview(ef);
            Assert.True(before.Pages[0].Height > before.Pages[0].Width);

            Ide.Answer<Form>(dialog =>
            {
                dialog.Controls.Find("textbox_left", true)[0].Text = "50";
                dialog.Controls.Find("textbox_top", true)[0].Text = "40";
                ((RadioButton)dialog.Controls.Find("radio_landscape", true)[0]).Checked = true;
                Click(dialog, "OK");
            });
            Menu("pageSetupToolStripMenuItem_Click");
            var after = Preview(ef);
            // Millimetres in the dialog, hundredths of an inch in the page settings.
            Assert.InRange(after.Margins[0].Left, 196, 197);
            Assert.InRange(after.Margins[0].Top, 157, 158);
            Assert.True(after.Pages[0].Width > after.Pages[0].Height);
            Assert.True(after.Shown[0].Width > after.Shown[0].Height);
            // Fewer, longer rows: more pages.
            Assert.True(after.Shown.Count > before.Shown.Count);

            // A page setup cancelled keeps them.
            Ide.Answer<Form>(dialog =>
            {
                dialog.Controls.Find("textbox_left", true)[0].Text = "10";
                Click(dialog, "Cancel");
            });
            Menu("pageSetupToolStripMenuItem_Click");
            Assert.InRange(Preview(ef).Margins[0].Left, 196, 197);
            CloseAll();
        }

        [Fact]
        public void PrintGoesThroughThePrintDialogToTheDefaultPrinter()
        {
            EditorForm ef = Open("printed.vnm");
            // A preview first: what it leaves in the document must not make the print a preview.
            Preview(ef);
            int printed = 0;
            Ide.Run(() => Document(ef).BeginPrint += (s, e) => printed++);

            // Cancelled in the dialog, nothing is printed.
            Ide.Answer<Form>(dialog => Click(dialog, "Cancel"));
            Menu("printToolStripMenuItem_Click");
            Ide.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f.Modal));
            Assert.Equal(0, printed);

            // cups-pdf writes each job to the PDF folder of the user's home.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            DateTime start = DateTime.Now.AddSeconds(-1);
            Ide.Answer<Form>(dialog => Click(dialog, "OK"));
            Menu("printToolStripMenuItem_Click");
            Ide.WaitFor(() => printed == 1);
            string pdf = null;
            for (int wait = 0; wait < 600 && pdf == null; wait++)
            {
                Thread.Sleep(100);
                pdf = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= start) : null;
            }
            Assert.True(pdf != null, "no PDF came from the print in " + folder);
            Thread.Sleep(1000);
            string text = Run("pdftotext", "\"" + pdf + "\" -");
            // The file name in the header and the page numbers in the footers, the text whole: the
            // end of the wide line goes on in the next row.
            Assert.Contains("printed.vnm", text);
            Assert.Contains("x1 := 1 ; line 1", text);
            Assert.Contains("x145 := 145 ; line 145", text);
            Assert.Contains("TAIL", text);
            Assert.Equal(new[] { "Page 1", "Page 2", "Page 3" }, text.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Page ")));
            CloseAll();
        }

        private static string Run(string program, string arguments)
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
