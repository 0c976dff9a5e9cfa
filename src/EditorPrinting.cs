using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using ScintillaNET;

namespace VenomIDE2
{
    /// <summary>
    /// Prints an editor's text page by page in its styles, with the file name in a header and the
    /// page number in a footer. The document keeps the printer chosen and the page setup (margins,
    /// orientation) for the editor's next print and preview.
    /// </summary>
    internal class EditorPrinting
    {
        /// <summary>
        /// What a header or footer shows at its left, centre and right, and the line that sets it
        /// off from the text (or the box around it).
        /// </summary>
        private class PageInformation
        {
            internal PageInformationBorder Border;
            internal InformationType Left, Center, Right;
        }

        /// <summary>
        /// Above and below the page information within its band, and between the band and the
        /// text; in the page's units (hundredths of an inch).
        /// </summary>
        private const int InformationGap = 5;

        private readonly EditorForm editorForm;
        private readonly PrintDocument printDocument = new PrintDocument();
        private readonly PageInformation header = new PageInformation { Border = PageInformationBorder.Bottom, Left = InformationType.DocumentName };
        private readonly PageInformation footer = new PageInformation { Border = PageInformationBorder.Top, Center = InformationType.PageNumber };
        private readonly Font informationFont = new Font(FontFamily.GenericSansSerif, 9);
        // Where the next page's text starts, and the number of the page being printed.
        private int position;
        private int pageNumber;

        internal EditorPrinting(EditorForm editorForm)
        {
            this.editorForm = editorForm;
            printDocument.BeginPrint += printDocument_BeginPrint;
            printDocument.PrintPage += printDocument_PrintPage;
        }

        /// <summary>
        /// Prints on the printer last chosen (the default one at first); with the dialog, the user
        /// chooses the printer first or cancels.
        /// </summary>
        internal void Print(bool showDialog)
        {
            if (showDialog)
            {
                using (var printDialog = new PrintDialog { Document = printDocument, UseEXDialog = true })
                {
                    if (printDialog.ShowDialog() != DialogResult.OK) return;
                }
            }
            printDocument.Print();
        }

        /// <summary>
        /// Mono's preview leaves its own controller in the document, which would preview again in
        /// place of printing, so the document's own is put back after. Mono previews every page
        /// upright on the paper, so a landscape page is shown meanwhile as upright paper of the
        /// landscape page's size.
        /// </summary>
        internal void PrintPreview(Form owner)
        {
            PrintController controller = printDocument.PrintController;
            PageSettings settings = printDocument.DefaultPageSettings;
            PaperSize paper = settings.PaperSize;
            bool landscape = settings.Landscape;
            if (landscape)
            {
                settings.PaperSize = new PaperSize(paper.PaperName, paper.Height, paper.Width);
                settings.Landscape = false;
            }
            // Over the owner: the dialog's own size is too small to read a page.
            using (var previewDialog = new PrintPreviewDialog { Document = printDocument, StartPosition = FormStartPosition.Manual, Bounds = owner.Bounds })
            {
                previewDialog.ShowDialog(owner);
            }
            settings.PaperSize = paper;
            settings.Landscape = landscape;
            printDocument.PrintController = controller;
        }

        internal void ShowPageSetupDialog(Form owner)
        {
            using (var pageSetupDialog = new PageSetupDialog { Document = printDocument })
            {
                pageSetupDialog.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Every print and preview starts at the top of the text, under the file's present name.
        /// </summary>
        private void printDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            printDocument.DocumentName = editorForm.FileName;
            position = 0;
            pageNumber = 0;
        }

        /// <summary>
        /// The header and footer take the top and bottom of the margin bounds; the editor draws the
        /// text from where the last page ended into what is left between them. Mono's printing
        /// places and sizes text in points whatever the page unit, so a printed page is drawn in
        /// points scaled to hundredths of an inch, its own unit, in which text and lines then meet
        /// (the preview's pages meet already).
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (!printDocument.PrintController.IsPreview)
            {
                e.Graphics.PageUnit = GraphicsUnit.Point;
                // Mono keeps one graphics for all the pages of a print.
                e.Graphics.ResetTransform();
                e.Graphics.ScaleTransform(0.72f, 0.72f);
            }
            pageNumber++;
            Rectangle bounds = e.MarginBounds;
            int informationHeight = (int)e.Graphics.MeasureString(printDocument.DocumentName, informationFont).Height + 2 * InformationGap;
            DrawPageInformation(e.Graphics, header, new Rectangle(bounds.Left, bounds.Top, bounds.Width, informationHeight));
            DrawPageInformation(e.Graphics, footer, new Rectangle(bounds.Left, bounds.Bottom - informationHeight, bounds.Width, informationHeight));
            var range = new RangeToFormat
            {
                rc = new PrintRectangle(bounds.Left, bounds.Top + informationHeight + InformationGap, bounds.Right, bounds.Bottom - informationHeight - InformationGap),
                rcPage = new PrintRectangle(e.PageBounds.Left, e.PageBounds.Top, e.PageBounds.Right, e.PageBounds.Bottom),
                chrg = new ScintillaNET.CharacterRange { cpMin = position, cpMax = editorForm.Editor.TextLength }
            };
            position = editorForm.Editor.FormatRange(e.Graphics, range);
            e.HasMorePages = position < editorForm.Editor.TextLength;
        }

        /// <summary>
        /// The area is the page information's band at the top or bottom of the page; a border
        /// line runs along the band's edge.
        /// </summary>
        private void DrawPageInformation(Graphics graphics, PageInformation information, Rectangle area)
        {
            switch (information.Border)
            {
                case PageInformationBorder.Top:
                    graphics.DrawLine(Pens.Black, area.Left, area.Top, area.Right, area.Top);
                    break;
                case PageInformationBorder.Bottom:
                    graphics.DrawLine(Pens.Black, area.Left, area.Bottom, area.Right, area.Bottom);
                    break;
                case PageInformationBorder.Box:
                    graphics.DrawRectangle(Pens.Black, area);
                    break;
            }
            DrawInformationItem(graphics, information.Left, area, StringAlignment.Near);
            DrawInformationItem(graphics, information.Center, area, StringAlignment.Center);
            DrawInformationItem(graphics, information.Right, area, StringAlignment.Far);
        }

        private void DrawInformationItem(Graphics graphics, InformationType type, Rectangle area, StringAlignment alignment)
        {
            string text = type == InformationType.DocumentName ? printDocument.DocumentName
                        : type == InformationType.PageNumber ? "Page " + pageNumber
                        : "";
            using (var format = new StringFormat { Alignment = alignment, LineAlignment = StringAlignment.Center })
            {
                graphics.DrawString(text, informationFont, Brushes.Black, area, format);
            }
        }
    }
}
