/*
 * Implements a dockable serial terminal. A background worker polls the serial port and marshals
 * received bytes onto the UI thread, where ProcessSerialInputChars turns control codes and escape
 * sequences into currentLine and the capped lineHistoryQueue, and DrawScreen paints both onto
 * pictureBox1 under two scroll bars. Keystrokes, pastes and other callers go through SendData into
 * SerialOutQueue, which a second worker drains in chunks of at most 1000 while OutputQueueSize
 * drives the status-strip progress bar. Mouse drags build a selection over the same history
 * indices for copying and stack analysis, and double-clicking a line parses a file and line
 * reference from it. Settings for a main and an alternative port sit in ComPortDataArray, and
 * received lines can go to a size-limited log file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Media;
using System.IO.Ports;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace VenomIDE2
{
    public partial class TerminalForm : DockableMdiForm
    {
        #region Private fields

        /// <summary>
        /// Pixels kept free below the last text row; SetDisplayForFont subtracts this, together
        /// with the horizontal scroll bar's height, before working out how many rows fit.
        /// </summary>
        private const int BottomMargin      = 2;
        private const int TopMargin         = 0;
        private const int defaultFontSize   = 11;
        /// <summary>
        /// NoPrefix keeps '&amp;' in received text from being drawn as a mnemonic underline, and
        /// NoPadding lets TextRenderer place column 0 exactly at xposHScroll, which the column
        /// arithmetic in TerminalPointFromPoint and DrawCursor depends on.
        /// </summary>
        private const TextFormatFlags TermFormatFlags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
        /// <summary>
        /// Pixel offset of column 0 when the horizontal scroll is at zero; ControlWidthForColumns
        /// also reserves it on both sides.
        /// </summary>
        private const int LeftMargin        = 3;
        /// <summary>
        /// Largest font size Ctrl+wheel can reach; the wheel handler stops at this value instead of
        /// calling ChangeFont.
        /// </summary>
        private const int MaxFontSize       = 40;
        /// <summary>
        /// The smallest font size Ctrl+wheel can reach.
        /// </summary>
        private const int MinFontSize       = 1;
        /// <summary>
        /// The cursor's blink period, in timer ticks.
        /// </summary>
        private const int flashSetting      = 20;
        /// <summary>
        /// "Resize to widest" makes the terminal at least this many columns wide.
        /// </summary>
        private const int MinWidestColumns  = 20;
        /// <summary>
        /// A clipboard with more line feeds than this is not shown in the paste item's tool tip.
        /// </summary>
        private const int MaxToolTipLines   = 20;

        /// <summary>
        /// Number of bytes CloseLogFileAndLimitSize keeps from the end of the log file when it has
        /// grown past this size.
        /// </summary>
        private const int MaxLogSize = 500000;

        private VScrollBar vScrollBar1;
        private HScrollBar hScrollBar1;

        /// <summary>
        /// Pixel y of the first visible row; SetDisplayForFont resets it to TopMargin, and
        /// getLineFromYPos subtracts it before dividing by fontHeight.
        /// </summary>
        int text_Y_Top = 2;
        /// <summary>
        /// Number of whole text rows that fit in pictureBox1, used as the vertical scroll bar's
        /// page size.
        /// </summary>
        int displayLines;
        /// <summary>
        /// Current point size of termFont; Ctrl+wheel keeps it between MinFontSize and MaxFontSize,
        /// and Zoom100pc restores defaultFontSize.
        /// </summary>
        int _fontSize = defaultFontSize;
        /// <summary>
        /// Timer ticks since the cursor last changed state; the cursor toggles when this reaches
        /// flashSetting, and setCursorState resets it so a fresh state is held for a full blink
        /// period.
        /// </summary>
        int cursorFlashCount = 0;
        bool cursorState = false;

        /// <summary>
        /// Completed lines, oldest first. Q_InputLine trims it to HistoryLength by dropping from
        /// the front, so every history index used by selections and scrolling shifts down when a
        /// line is dropped. ElementAt walks the queue from the start each time.
        /// </summary>
        Queue<string> lineHistoryQueue = new Queue<string>();
        Font termFont;
        /// <summary>
        /// The line still being received; it has no slot in lineHistoryQueue and is shown on the
        /// row after the last history line, so code that maps rows to lines treats index
        /// lineHistoryQueue.Count as this line.
        /// </summary>
        StringBuilder currentLine = new StringBuilder();
        /// <summary>
        /// Number of characters between the edit cursor and the end of currentLine; 0 means the
        /// cursor is after the last character and new characters append, larger values mean they
        /// overwrite in place.
        /// </summary>
        private int editCursorBackPos = 0;

        public bool DiscardDataOnWriteTimeout = false;

        // Horizontal scrollbar values
        private int xposHScroll;

        /// <summary>
        /// A position in the terminal text: Line indexes lineHistoryQueue, with Line equal to its
        /// Count meaning currentLine, and Column is a character offset in that line.
        /// </summary>
        struct TerminalPoint
        {
            public TerminalPoint(int l, int c) { Line = l; Column = c; }
            public int Line;
            public int Column;
            public override string ToString()
            {
                return "(L:" + Line + ", C:" + Column + ")";
            }
        }
        /// <summary>
        /// Two TerminalPoints plus a flag. In selection, Start always precedes End once
        /// SetSelection has run; drag keeps the raw points in the order the mouse produced them.
        /// </summary>
        struct Selection
        {
            public Selection(TerminalPoint Start, TerminalPoint End) { this.Start = Start; this.End = End; Active = false; }
            public TerminalPoint Start;
            public TerminalPoint End;
            public bool Active;
            public override string ToString()
            {
                if (Active)
                    return "Selection " + Start + "-" + End;
                return "Selection not selected";
            }
        }
        /// <summary>
        /// Endpoints of the drag in progress; Active is true only while the left button is held.
        /// </summary>
        Selection drag;
        /// <summary>
        /// The ordered, highlighted region shown by DrawScreen and used by copying and stack
        /// analysis; any received data clears it.
        /// </summary>
        Selection selection;

        /// <summary>
        /// Pixel height of one text row, taken from termFont.Height.
        /// </summary>
        int fontHeight;
        /// <summary>
        /// Average pixel width of one character, measured in SetDisplayForFont; all column-to-pixel
        /// conversions multiply or divide by it.
        /// </summary>
        float fontWidth;
        /// <summary>
        /// Focus state seen on the previous timer tick; DummyTerminalActivationEventProcessing
        /// compares against it to detect changes.
        /// </summary>
        bool _focused;
        private bool _logToAFile;

        /// <summary>
        /// Pending output: each item is a string or a byte[] queued by SendData. Every access is
        /// locked on SyncRoot because the UI thread enqueues and the transmit worker dequeues.
        /// </summary>
        Queue SerialOutQueue = new Queue();
        /// <summary>
        /// Set while CancelSerialtransmission is closing and reopening the port so that a nested
        /// call does nothing.
        /// </summary>
        bool cancelReentrancyFlag = false;

        /// <summary>
        /// Created on the first stack dump request and reused for later ones.
        /// </summary>
        VnmStackAnalyser VSA;

        private PictureBox pictureBox1;
        private System.Windows.Forms.Timer timer1;
        private StatusStrip TermStatusStrip;
        public SerialPort serialPort1;
        private ToolStripStatusLabel terminalConnectionLabel;
        private ToolStripStatusLabel ConnectStatus;
        private ToolStripStatusLabel ConnectionStatus;
        private OpenFileDialog openFileDialog1;
        private ToolStripProgressBar terminalProgressBar;
        private BackgroundWorker TerminalTxBackgroundWorker;
        private BackgroundWorker TerminalRxBackgroundWorker;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem resizeToColumnWidthToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripMenuItem zoomToolStripMenuItem;
        private ToolStripMenuItem Zoom100PcToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem clearToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem alternativePortToolStripMenuItem;
        private ToolStripMenuItem smallTextToolStripMenuItem;
        private ToolStripMenuItem resizeToWidestTextToolStripMenuItem;
        private IContainer components = null;
        // -------------------------------------------------

        private TextWriter logFile;
        /// <summary>
        /// Log file path, built from the port name each time OpenSerialPort runs; logging writes
        /// nothing while it is null.
        /// </summary>
        internal string logFileName;

        /// <summary>
        /// Maximum number of completed lines kept in lineHistoryQueue.
        /// </summary>
        internal int HistoryLength = 500;
        /// <summary>
        /// Line length at which received text wraps to a new history line, and the width that
        /// "Resize to columns" aims for; ValidateSettings keeps it at 2 or more.
        /// </summary>
        internal int TerminalColumns = 160;
        internal bool ClearOnDownload;
        internal bool ShowCodeAnalysis;
        internal bool ShowWarnings;
        internal bool ShowProceduresDownloading;
        internal bool DontDownloadIfSyntaxErrors;
        internal VisualDesigner Designer;
        /// <summary>
        /// Number of spaces a received tab inserts.
        /// </summary>
        int TabNSpaces = 2;
        /// <summary>
        /// Characters of the item being transmitted that have not yet been handed to the port. The
        /// transmit worker sets it and OutputQueueSize adds it, so an item still counts as pending
        /// after it leaves SerialOutQueue.
        /// </summary>
        private int chunkLeft;
        /// <summary>
        /// Whether logFileWriteLine writes; LogToAFile sets it, and OpenLogFile clears it when the
        /// file cannot be opened.
        /// </summary>
        private bool loggingEnabled;
        /// <summary>
        /// Index into ComPortDataArray of the settings in use: 0 is the main port, 1 the
        /// alternative.
        /// </summary>
        private int AltPortIndex;
        /// <summary>
        /// Slot 0 holds the main port settings from the application settings; slot 1 holds an
        /// optional alternative port and is null when none is set.
        /// </summary>
        private ComPortSettings[] ComPortDataArray;

        #endregion

        #region Construction / GUI

        public TerminalForm(VenomIdeMDI parent)
            : base()
        {
            // Runs first so pictureBox1, the workers and the other designer controls exist before
            // the scroll bars are attached to them.
            InitializeComponent();

            DockableMdiFormInit(parent);

            MinimumSize = new Size(30, 10);

            vScrollBar1 = new VScrollBar();
            vScrollBar1.Dock = DockStyle.Right;
            vScrollBar1.Scroll += new ScrollEventHandler(vScrollBar1_Scroll);

            hScrollBar1 = new HScrollBar();
            hScrollBar1.Dock = DockStyle.Bottom;
            hScrollBar1.Scroll += new ScrollEventHandler(hScrollBar1_Scroll);

            // The scroll bars are children of pictureBox1 and dock inside it, so they cover its
            // right and bottom edges; SetDisplayForFont subtracts the horizontal bar's height when
            // counting rows, and ControlWidthForColumns adds the vertical bar's width.
            pictureBox1.Controls.Add(hScrollBar1);
            pictureBox1.Controls.Add(vScrollBar1);
            pictureBox1.MouseWheel += new MouseEventHandler(pictureBox1_MouseWheel);
            pictureBox1.MouseDoubleClick += pictureBox1_MouseDoubleClick;

            TopLevel = false;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            // Gets rid of the close to box on top of the main, tile and other MDI anchored windows
            ControlBox = false; 

            // Must run before setBothScrollValues, which uses the displayLines and fontWidth
            // computed here.
            SetDisplayForFont();
                            
            setBothScrollValues();

            // The receive worker starts with the form and loops for the form's lifetime, polling
            // whether the port is open, so reading needs no separate start when the port is opened
            // later.
            TerminalRxBackgroundWorker.RunWorkerAsync();

            Show();
        }

        private void TerminalForm_Load(object sender, EventArgs e)
        {
            TermStatusStrip.SendToBack();
            // Allocated before LoadSettings, which writes the main port settings into slot 0.
            ComPortDataArray = new ComPortSettings[2];
            LoadSettings(venomIdeMDI.settings);
                        
            RecolourTerminal();
        }

        /// <summary>
        /// Ctrl+wheel zooms one point per notch, bounded by MinFontSize and MaxFontSize; the plain
        /// wheel scrolls one line per notch, and each direction stops at its end of the scroll
        /// range without changing the value.
        /// </summary>
        private void pictureBox1_MouseWheel(object sender, MouseEventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                if (e.Delta > 0)
                {
                    if (_fontSize >= MaxFontSize) return;
                    ChangeFont(++_fontSize);
                }
                else
                {
                    if (_fontSize <= MinFontSize) return;

                    ChangeFont(--_fontSize);
                }
            }
            else
            {
                if (e.Delta > 0)
                {
                    if (vScrollBar1.Value <= 0) return;
                    vScrollBar1.Value -= 1;
                    pictureBox1.Invalidate();
                }
                else
                {
                    // Keeps Value at or below Maximum - LargeChange + 1, the same top line
                    // scrollToBottom uses. With 100 history lines and 20 display rows, Maximum is
                    // 100 and LargeChange 20, so scrolling down stops once Value reaches 81.
                    if (vScrollBar1.Value > vScrollBar1.Maximum - vScrollBar1.LargeChange) return;
                    vScrollBar1.Value += 1;
                    pictureBox1.Invalidate();
                }
            }
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            DrawScreen(e);
        }

        /// <summary>
        /// Paints in three layers: the selection highlight first so text is drawn over it, then
        /// each history line from the top visible index, then currentLine on the following row, and
        /// finally the cursor if it is in its visible blink phase and the terminal has focus.
        /// </summary>
        private void DrawScreen(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Brush selectionBrush = Brushes.DarkGray;
            // Horizontal scroll is in columns, so a scroll value of 10 with a fontWidth of 9 draws
            // column 0 at 3 - 90 = -87 pixels, off the left edge.
            xposHScroll = LeftMargin - (int)(hScrollBar1.Value * fontWidth);
            int count = lineHistoryQueue.Count;
            int line = vScrollBar1.Value;
            int yPos;

            if (selection.Active)
            {
                // Rows above the top visible line get negative y and are painted outside the
                // control, so a selection that starts above the view still highlights correctly.
                yPos = text_Y_Top + (selection.Start.Line - line) * fontHeight;
                for (int l = selection.Start.Line; l <= selection.End.Line; l++, yPos += fontHeight)
                {
                    int xStart = 0;
                    // Whole lines inside the selection are highlighted to the form's width; only
                    // the first and last lines are cut at their columns.
                    int xEnd = Width;
                    if (l == selection.Start.Line)
                        xStart = (int)(selection.Start.Column * fontWidth) + xposHScroll;
                    if (l == selection.End.Line)
                        xEnd = (int)(selection.End.Column * fontWidth) + xposHScroll;
                    g.FillRectangle(selectionBrush, xStart, yPos, xEnd - xStart, fontHeight);
                }
            }

            yPos = text_Y_Top;
            // Drawing continues past the bottom of the control for every remaining history line;
            // yPos ends on the row after the last history line, which is where currentLine and the
            // cursor go.
            for (; line < count; line++, yPos += fontHeight)
            {
                string s = lineHistoryQueue.ElementAt(line);
                TextRenderer.DrawText(g, s, termFont, new Point(xposHScroll, yPos), Color.White, TermFormatFlags);
            }
            TextRenderer.DrawText(g, currentLine.ToString(), termFont, new Point(xposHScroll, yPos), Color.White, TermFormatFlags);

            if (cursorState && pictureBox1.Focused)
                DrawCursor(g, yPos);
        }

        /// <summary>
        /// The cursor column is currentLine.Length - editCursorBackPos. While the cursor sits
        /// inside the line it is a vertical bar on the left edge of the character it will
        /// overwrite; at the end of the line it is an underline half a row-height wide.
        /// </summary>
        private void DrawCursor(Graphics g, int textYpos)
        {
            int column = currentLine.Length - editCursorBackPos;
            int xPos = (int)(column * fontWidth) + xposHScroll;
            using (Pen pen = new Pen(Brushes.Yellow))
            {
                if (editCursorBackPos > 0)
                    g.DrawLine(pen, new Point(xPos, textYpos), new Point(xPos, textYpos + fontHeight));
                else
                    g.DrawLine(pen, new Point(xPos, textYpos + fontHeight), new Point(xPos + fontHeight / 2, textYpos + fontHeight));
            }
        }
        
        /// <summary>
        /// Runs every 25 ms, as set in InitializeComponent. Any exception inside the try is
        /// swallowed, so the tick can fire while the form is closing without raising an error.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {            
            // Focus changes are found by polling here rather than through focus events.
            DummyTerminalActivationEventProcessing();

            // catch reentrant cases or when terminal closing
            try
            {
                // With a 25 ms tick and flashSetting of 20, the cursor changes state every 500 ms,
                // giving a one-second blink cycle.
                if (++cursorFlashCount >= flashSetting)
                {
                    cursorFlashCount = 0;
                    cursorState = !cursorState;
                    pictureBox1.Invalidate();
                }

                ProgressBarUpdate();
            }
            catch
            {
            }
        }


        /// <summary>
        /// The bar's Maximum is raised to the largest backlog seen and Value shows how much has
        /// been sent since then. For example, 5000 pending characters set Maximum to 5000 and Value
        /// to 0; at 2000 pending Value is 3000.
        /// </summary>
        private void ProgressBarUpdate()
        {
            if (serialPort1.IsOpen)
            {
                int pendingOutput = OutputQueueSize();
                // Backlogs of 1000 characters or fewer do not move the bar, so short keystroke
                // output leaves it alone.
                if (pendingOutput > 1000)
                {
                    if (pendingOutput > terminalProgressBar.Maximum)
                    {
                        terminalProgressBar.Maximum = pendingOutput;
                    }
                    terminalProgressBar.Value = terminalProgressBar.Maximum - pendingOutput;
                }

                // Once everything is sent the bar is emptied and its Maximum shrunk to 1, so the
                // next large transfer starts a new scale.
                if (pendingOutput == 0 && terminalProgressBar.Value > 0)
                {
                    terminalProgressBar.Value = 0;
                    terminalProgressBar.Maximum = 1;
                }
            }
        }

        /// <summary>
        /// Moves currentLine into history, writes it to the log, drops the oldest lines beyond
        /// HistoryLength and scrolls to the end. Callers reset editCursorBackPos themselves when
        /// they need to.
        /// </summary>
        private void Q_InputLine()
        {
            string ss = currentLine.ToString();
            currentLine.Clear();
            lineHistoryQueue.Enqueue(ss);
            logFileWriteLine(ss);

            while (lineHistoryQueue.Count > HistoryLength)
                    lineHistoryQueue.Dequeue();

            setVScrollValues();
            scrollToBottom();
        }

        /// <summary>
        /// Forces the cursor visible or hidden and restarts the blink count, so a keystroke shows
        /// the cursor at once for a full blink period.
        /// </summary>
        private void setCursorState(bool state)
        {
            cursorState = state;
            cursorFlashCount = 0;
        }

        /// <summary>
        /// Recomputes the rows that fit, rescales both scroll bars and jumps to the end of the text
        /// whenever the display area changes size.
        /// </summary>
        private void pictureBox1_Resize(object sender, EventArgs e)
        {
            SetDisplayForFont();
            setBothScrollValues();
            scrollToBottom();
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// I had to wrap these up, because VS's designer insists that only certain
        /// scroll bar structs are assigned correctly.
        /// Why keep recalculating, when the net effect is more code!
        /// </summary>
        private void setVScrollValues()
        {
            vScrollBar1.Minimum = 0;
            vScrollBar1.SmallChange = 1;
            vScrollBar1.LargeChange = displayLines > 1 ? displayLines : 1;
            // Maximum equals the number of history lines rather than that count minus one, which
            // makes one extra row reachable for currentLine.
            vScrollBar1.Maximum = lineHistoryQueue.Count - 1 + 1; 
        }

        private void setHScrollValues()
        {
            hScrollBar1.Minimum = 0;
            hScrollBar1.SmallChange = 1;
            // Page size is the number of columns that fit across pictureBox1.
            hScrollBar1.LargeChange = (int)(pictureBox1.Width / fontWidth);
            // Two columns more than the wrap width, so the longest line can be scrolled fully into
            // view.
            hScrollBar1.Maximum = TerminalColumns + 2;
        }

        private void setBothScrollValues()
        {
            setVScrollValues();
            setHScrollValues();
        }

        /// <summary>
        /// Puts the last history line plus the currentLine row at the bottom of the view. With 100
        /// lines and 20 rows this gives 100 - 20 + 1 = 81; with fewer lines than rows the result is
        /// negative and is clamped to 0.
        /// </summary>
        private void scrollToBottom()
        {
            int newScroll = vScrollBar1.Maximum - vScrollBar1.LargeChange + 1;
            vScrollBar1.Value = newScroll < 0 ? 0 : newScroll;
        }

        private void hScrollHome()
        {
            hScrollBar1.Value = 0;
        }

        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            pictureBox1.Invalidate();
        }

        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            pictureBox1.Invalidate();
        }

        private void pictureBox1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            TerminalKeyBoardInput(e);
        }

        /// <summary>
        /// A character typed in the terminal has gone to the board already (PreviewKeyDown); it is
        /// no menu mnemonic, which Mono's menu strip would otherwise take without Alt. Alt keys
        /// still reach the menus.
        /// </summary>
        protected override bool ProcessDialogChar(char charCode)
        {
            return (pictureBox1.Focused && (ModifierKeys & Keys.Alt) == 0) || base.ProcessDialogChar(charCode);
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            ActiveControl = pictureBox1;
        }

        /// <summary>
        /// Left-click starts a new drag at the click point; Shift+left-click keeps the previous
        /// drag start and only moves the end, extending an active selection. The right button opens
        /// the context menu.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                terminalRightClick(e);
            }
            else
            {
                drag.Active = true;
                if (Control.ModifierKeys == Keys.Shift)
                {
                    if (selection.Active)
                        drag.End = TerminalPointFromPoint(e.Location);
                }
                else
                {
                    drag.Start = TerminalPointFromPoint(e.Location);
                    drag.End = drag.Start;
                }
            }
        }

        /// <summary>
        /// Releasing the button fixes the last end point and rebuilds the selection from the drag.
        /// </summary>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            if (drag.Active)
            {
                drag.End = TerminalPointFromPoint(e.Location);
                drag.Active = false;
                SetSelection();
            }
            pictureBox1.Invalidate();
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (drag.Active)
            {
                drag.End = TerminalPointFromPoint(e.Location);
                SetSelection();
                pictureBox1.Invalidate();
            }
        }

        /// <summary>
        /// Orders the two drag points by line, then by column, so selection.Start never comes after
        /// selection.End; a drag that ends on the starting character leaves nothing selected.
        /// </summary>
        private void SetSelection()
        {
            selection.Active = true;
            if (drag.Start.Line < drag.End.Line)
            {
                selection.Start = drag.Start;
                selection.End = drag.End;
            }
            else if (drag.Start.Line > drag.End.Line)
            {
                selection.Start = drag.End;
                selection.End = drag.Start;
            }
            else
            {
                if (drag.Start.Column < drag.End.Column)
                {
                    selection.Start = drag.Start;
                    selection.End = drag.End;
                }
                else if (drag.Start.Column > drag.End.Column)
                {
                    selection.Start = drag.End;
                    selection.End = drag.Start;
                }
                else selection.Active = false;
            }
        }

        /// <summary>
        /// Builds the selected text line by line, joining lines with CRLF, and places it on the
        /// clipboard only when it is not empty. Line index lineHistoryQueue.Count stands for
        /// currentLine and anything beyond stops the copy.
        /// </summary>
        private void CopySelection()
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            for ( int i = selection.Start.Line; i <= selection.End.Line; i++ )
            {
                string s;
                if (i < lineHistoryQueue.Count)
                    s = lineHistoryQueue.ElementAt(i);
                else if (i == lineHistoryQueue.Count)
                    s = currentLine.ToString();
                else break;
                int startChar = 0;
                int endChar = s.Length;
                if (i == selection.Start.Line)
                    startChar = selection.Start.Column;
                if (i == selection.End.Line)
                    endChar = selection.End.Column;
                // A first line whose start column is past its end contributes nothing and does not
                // add a separator. An end column past the text is cut back, so selecting from
                // column 3 to column 50 of "abcdef" copies "def".
                if (startChar > s.Length) continue;
                if (endChar > s.Length) endChar = s.Length;
                s = s.Substring(startChar, endChar - startChar);
                if (!first)
                    sb.Append("\r\n");
                sb.Append(s);
                first = false;
            }

            string str = sb.ToString();
            if (str != null && str.Length > 0)
                Clipboard.SetText(str);
        }

        /// <summary>
        /// Go from point on canvas to location in history
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private TerminalPoint TerminalPointFromPoint(Point point)
        {
            int yLine = vScrollBar1.Value + getLineFromYPos(point.Y);
            int x = (int)((point.X - xposHScroll) / fontWidth);
            if (x < 0) x = 0;
            return new TerminalPoint(yLine, x);
        }

        /// <summary>
        /// Integer division maps every pixel of a row to that row; with fontHeight 17, y values 0
        /// to 16 give row 0 and 17 to 33 give row 1.
        /// </summary>
        private int getLineFromYPos(int yPos)
        {
            return (yPos - text_Y_Top) / fontHeight;
        }

        private void pasteClipboard()
        {
            // Clipboard text goes through the same queue as typed output, so nothing is sent when
            // the port is closed.
            SendString(Clipboard.GetText());
        }

        private void clearTerminal_Click(object sender, EventArgs e)
        {
            ClearTerminalScreen();
        }

        /// <summary>
        /// Empties both history and currentLine and resets the edit cursor and horizontal scroll.
        /// The vertical scroll bar is rescaled but not moved, since DrawScreen starts from the
        /// scroll value.
        /// </summary>
        internal void ClearTerminalScreen()
        {
                editCursorBackPos = 0;
                currentLine.Clear();
                lineHistoryQueue.Clear();
                setVScrollValues();
                hScrollHome();
                pictureBox1.Invalidate();
                pictureBox1.Focus();
        }

        /// <summary>
        /// Locate the VDI file, line and column where a mouse double click occurred.
        /// </summary>
        private void pictureBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Any exception during parsing or navigation is only written to debug output.
            try
            {
                Point p = e.Location;
                int yLine = vScrollBar1.Value + getLineFromYPos(p.Y);
                ErrorInformation errorInfo = ReadErrorFrom(yLine);
                venomIdeMDI.NavigateToError(errorInfo);
            }
            catch (Exception)
            {
                Debug.WriteLine("Error during error location code!");
            }
        }

        /// <summary>
        /// Looks for a parenthesised "file, line N" reference on the clicked history line and,
        /// failing that, on that line joined with the next one, so a message that AddToInputLine
        /// wrapped at TerminalColumns is rejoined without a separator. Returns null for a negative
        /// line, a line past the history, no parenthesised text, or text with "line" too near its
        /// start.
        /// </summary>
        private ErrorInformation ReadErrorFrom(int terminalLineNumber)
        {   // read two lines
            if (terminalLineNumber < 0) return null;
            StringBuilder sb = new StringBuilder();
            string parenthesesString = null;
            for (int i=0; i<2; i++, terminalLineNumber++)
            {
                if (terminalLineNumber >= lineHistoryQueue.Count) return null;
                sb.Append(lineHistoryQueue.ElementAt(terminalLineNumber));
                parenthesesString = sb.ToString().LastSubstringInParentheses();
                if (parenthesesString != null) break;
            }
            // (c:\temp2\test.spp, line 3)
            if (parenthesesString == null) return null;
            // The last "line" is used, so a file name that itself contains "line" is still split
            // at the reference.
            int index = parenthesesString.LastIndexOf("line");
            // "line" must appear with at least two characters before it. The ", " just before
            // "line" is dropped from the file name.
            if (index <= 1) return null;
            ErrorInformation error = new ErrorInformation();
            error.FileName = parenthesesString.Substring(0, index-1).TrimEnd(',');
            string locationString = parenthesesString.Substring(index+"lines".Length);
            error.LineNumber = locationString.ParseLeadingInt();
            error.EndLineNumber = error.LineNumber;
            // A "-" after the line number gives an end line for a range. Otherwise the end line
            // equals the start line.
            if ((index = locationString.LastIndexOf("-")) > 0)
            {
                string endLoc = locationString.Substring(index + "-".Length);
                error.EndLineNumber = endLoc.ParseLeadingInt();
            }
            return error;
        }

        /// <summary>
        /// This allows the other panels to put the focus on the terminal without alienating the focus from them.
        /// The (generic) focus setting in the main app (setting the docking panel to focus) happens internally
        /// to the docking panel as a result of a mouse hit...so this lets you coherently set the focus there and 
        /// forwards it on to the terminal.
        /// </summary>
        public void ExplicitFocus()
        {
            Focus();
            pictureBox1.Focus();
        }

        //----- Port opening and closing

        private void updateStatusStrip()
        {
            string prefix;
            if (AltPortIndex < 1)
            {
                terminalConnectionLabel.BackColor = SystemColors.ControlLightLight;
                prefix = "";
            }
            else
            {
                terminalConnectionLabel.BackColor = Color.Yellow;
                prefix = "Alt: ";
            }

            terminalConnectionLabel.Text = prefix + serialPort1.PortName + ": "
                              + serialPort1.BaudRate + " Bd, " + HandshakeString(serialPort1.Handshake);
            if (serialPort1.IsOpen)
            {
                ConnectionStatus.Text = "Open";
                ConnectionStatus.BackColor = SystemColors.ControlLightLight;
            }
            else
            {
                ConnectionStatus.Text = "Closed";
                ConnectionStatus.BackColor = Color.Yellow;
            }
        }

        /// <summary>
        /// Handshake modes without a case here are also shown as "No handshake".
        /// </summary>
        string HandshakeString(Handshake handshake)
        {
            switch (handshake)
            {
                case Handshake.None:
                    return "No handshake";
                case Handshake.RequestToSend:
                    return "RTS/CTS";
                case Handshake.XOnXOff:
                    return "XON/XOFF";
                case Handshake.RequestToSendXOnXOff:
                    return "RTS/CTS & XON/XOFF";
            }
            return "No handshake";
        }

        private void ConnectionStatus_Click(object sender, EventArgs e)
        {
            ToggleComPortOpenClose();
        }

        private void TStatLabel1_Click(object sender, EventArgs e)
        {
            ShowSettingsForm();
        }

        internal void ShowSettingsForm()
        {
            TerminalSettings tpw = new TerminalSettings(this);
            tpw.ShowDialog();
            // The dialog is modal, so this runs only after it closes.
            setBothScrollValues(); // in case history length has changed
        }

        /// <summary>
        /// Only the main port's settings in slot 0 are saved; an alternative port in slot 1 is not
        /// written to the settings.
        /// </summary>
        internal void SaveInSettings(Properties.Settings settings)
        {
            settings.TerminalColumns = TerminalColumns;
            settings.TerminalHistoryLength = HistoryLength;
            settings.ClearOnDownload = ClearOnDownload;
            settings.TerminalShowCodeAnalysis = ShowCodeAnalysis; 
            settings.TerminalShowWarnings = ShowWarnings; 
            settings.TerminalShowProcedures = ShowProceduresDownloading;
            settings.DontDownloadIfSyntaxErrors = DontDownloadIfSyntaxErrors;
            settings.LogToAFile = LogToAFile;
         
            ComPortSettings P = ComPortDataArray[0];
            settings.BaudRate = P.BaudRate;
            settings.SerialPortName = P.PortName;
            settings.Handshake = P.Handshake;
        }

        /// <summary>
        /// Requires ComPortDataArray to exist, since slot 0 is replaced here. Setting LogToAFile
        /// also sets loggingEnabled.
        /// </summary>
        internal void LoadSettings(Properties.Settings settings)
        {
            ComPortDataArray[0] = new ComPortSettings(settings.SerialPortName, settings.BaudRate, settings.Handshake);

            HistoryLength = settings.TerminalHistoryLength;
            TerminalColumns = settings.TerminalColumns;
            ClearOnDownload = settings.ClearOnDownload;
            ShowCodeAnalysis = settings.TerminalShowCodeAnalysis; 
            ShowWarnings = settings.TerminalShowWarnings; 
            ShowProceduresDownloading = settings.TerminalShowProcedures;
            DontDownloadIfSyntaxErrors = settings.DontDownloadIfSyntaxErrors;
            LogToAFile = settings.LogToAFile;

            ValidateSettings();
        }

        internal void ValidateSettings()
        {
            // Keeps at least 2 columns, so the wrap width and the divisor in SetDisplayForFont
            // stay positive.
            if (TerminalColumns < 2) TerminalColumns = 2;
        }

        internal void CheckClearScreen()
        {
            if (ClearOnDownload) ClearTerminalScreen();
        }

        internal void SetToolTips(ToolTip toolTip1)
        {
            terminalConnectionLabel.ToolTipText = "Click for terminal settings";
            ConnectionStatus.ToolTipText = "Click to toggle COM port connection";
        }

        /// <summary>
        /// Replaces termFont, disposing the old one first, and derives the cell size. The width of
        /// TerminalColumns 'x' characters is measured and divided by the count, so rounding per
        /// character averages out; for example 160 columns measuring 1440 pixels give a fontWidth
        /// of 9.
        /// </summary>
        private void SetDisplayForFont()
        {
            using (Graphics graphicsObject = pictureBox1.CreateGraphics())
            {
                termFont?.Dispose();
                termFont = new Font("Courier New", _fontSize);
                string measureString = new string('x', TerminalColumns);
                SizeF size = TextRenderer.MeasureText(graphicsObject, measureString, termFont, new Size(10000, 1000), TermFormatFlags);
                fontWidth = size.Width / TerminalColumns;
                fontHeight = termFont.Height;
            }

            // Rows hidden behind the horizontal scroll bar and the bottom margin are not counted.
            int pHeight = pictureBox1.Height - hScrollBar1.Height - BottomMargin;
            displayLines = pHeight / fontHeight;
            text_Y_Top = TopMargin;
        }

        /// <summary>
        /// The new size is stored before SetDisplayForFont reads it; the scroll ranges are rebuilt
        /// because both depend on the cell size.
        /// </summary>
        private void ChangeFont(int fontSize)
        {
            _fontSize = fontSize;
            SetDisplayForFont();
            setBothScrollValues();
            pictureBox1.Invalidate();
        }

        #endregion

        #region Events etc

        /// <summary>
        /// Compares pictureBox1's focus with the last tick's value and fires an activation or
        /// deactivation only when it has changed, so each change is handled once.
        /// </summary>
        private void DummyTerminalActivationEventProcessing()
        {
            if (pictureBox1.Focused != _focused)
            {
                _focused = pictureBox1.Focused;

                if (_focused)
                {
                    TerminalActivatedEvent();
                }
                else
                {
                    TerminalDisActivatedEvent();
                }
            }
        }

        private void TerminalActivatedEvent()
        {
            venomIdeMDI.TerminalActivated();
            setCursorState(true);
            RecolourTerminal();
            pictureBox1.Invalidate();
        }

        private void TerminalDisActivatedEvent()
        {
            venomIdeMDI.TerminalDisActivated();
            setCursorState(false);
            // The background is set here and then set again by RecolourTerminal from the focus
            // state, which is also false at this point.
            pictureBox1.BackColor = Color.DarkSlateGray;
            RecolourTerminal();
            pictureBox1.Invalidate();
        }

        private void RecolourTerminal()
        {
            // Black while the terminal has focus, dark slate grey otherwise.
            pictureBox1.BackColor = pictureBox1.Focused ? Color.Black : Color.DarkSlateGray;
        }

        public override string ToString()
        {
            return "Terminal form";
        }
        #endregion



        /// <summary>
        /// Setting this also switches loggingEnabled, so a value set here overrides an earlier
        /// failure to open the log file and the next written line tries to open it again.
        /// </summary>
        public bool LogToAFile
        {   // this is called from the settings form
            get { return _logToAFile; }
            set
            {
                _logToAFile = value;
                this.loggingEnabled = value;
            }
        }

        private void TerminalForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // close the port - no more messages present here
            CloseSerialPort();
        }

        #region stack analysis

        /// <summary>
        /// Analyses only the selected history lines when a selection exists, otherwise the whole
        /// history queue.
        /// </summary>
        internal void processStackDump()
        {
            if (VSA == null)
                VSA = new VnmStackAnalyser(venomIdeMDI);

            if (selection.Active)
            {
                VSA.ProcessLines(getSelectionLines());
            }
            else
            {
                VSA.ProcessTerminalQueue(lineHistoryQueue);
            }
        }

        /// <summary>
        /// Collects the selected history lines without cutting by column, and never includes
        /// currentLine. The start index is clamped into the history range, so an empty history
        /// gives an empty list.
        /// </summary>
        private List<string> getSelectionLines()
        {
            List<string> lines = new List<string>();
            for ( int i = Math.Max(0, Math.Min(selection.Start.Line, lineHistoryQueue.Count-1)); i <= selection.End.Line && i < lineHistoryQueue.Count; i++ )
            {
                string line = lineHistoryQueue.ElementAt(i);
                lines.Add(line);
            }
            return lines;
        }
        #endregion

        #region Terminal contextmenu

        private void terminalRightClick(MouseEventArgs e)
        {
            ActiveControl = pictureBox1;
            contextMenuStrip1.Show(this, e.Location);
        }

        private void resizeToColumnWidthToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TerminalSetToColumnWidth(TerminalColumns);
        }                

        /// <summary>
        /// Fits the terminal to the longest line visible from the top of the view downward.
        /// </summary>
        private void resizeToWidestTextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int widestColumn = GetWidestColumnUsed(false);
            // Never shrinks below MinWidestColumns (20) columns, even when the visible text is
            // narrower.
            if (widestColumn < MinWidestColumns) // arbitrary number - less than a typical welcome message
                widestColumn = MinWidestColumns;

            TerminalSetToColumnWidth(widestColumn);
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopySelection();
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pasteClipboard();
        }

        /// <summary>
        /// Refreshes each item just before the menu shows, since selection, clipboard, port state
        /// and widths may have changed since it last opened.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            copyToolStripMenuItem.Enabled = selection.Active;
            pasteToolStripMenuItem.Enabled = Clipboard.ContainsText();
            Control widthControl = WidthSettingControl();

            resizeToColumnWidthToolStripMenuItem.Enabled = canExpandToColumnWidth(TerminalColumns, widthControl);
            resizeToColumnWidthToolStripMenuItem.Text = "Resize to " + TerminalColumns + " columns";

            // Uses the unclamped widest line, so the item can be disabled even though clicking it
            // would have raised the width to MinWidestColumns.
            resizeToWidestTextToolStripMenuItem.Enabled = canExpandToColumnWidth(GetWidestColumnUsed(false), widthControl);

            closeToolStripMenuItem.Text = serialPort1.IsOpen ? "Close port" : "Open port";
            alternativePortToolStripMenuItem.Enabled = AltPortAvailable();
            pasteToolStripMenuItem.Text = PasteMenuAnnotation();
            pasteToolStripMenuItem.ToolTipText = PasteMenuToolTipText();
        }

        private string PasteMenuToolTipText()
        {
            string cb = Clipboard.GetText();
            // Counts line feeds, so CRLF text counts one line per CRLF.
            int lines = cb.Count(c => c == '\n');
            // A clipboard with more than MaxToolTipLines (20) line feeds is replaced by a placeholder
            // in the tool tip.
            if (lines > MaxToolTipLines)
                cb = "(Clipboard too large to show in tool tip)";
            return cb;
        }

        /// <summary>
        /// Labels the paste item by line feeds in the clipboard: "abc" gives "Paste 3 characters",
        /// "a\nb" gives "Paste 1 line" and "a\nb\nc" gives "Paste 2 lines", because text after the
        /// last line feed is not counted as a line.
        /// </summary>
        private string PasteMenuAnnotation()
        {
            // retrieve data from clipboard 
            string cb = Clipboard.GetText();
            int chars = cb.Length;
            int lines = cb.Count(c => c == '\n');
            int count;
            string s;
            if (lines == 0)
            {
                count = chars;
                s = "characters";
            }
            else if (lines == 1)
            {
                count = 1;
                s = "line";
            }
            else
            {
                count = lines;
                s = "lines";
            }
            return string.Format("Paste {0} {1} to Terminal", count, s);
        }

        /// <summary>
        /// Sizes the control returned by WidthSettingControl so the given number of columns fits,
        /// never wider than maxTerminalWidth.
        /// </summary>
        private void TerminalSetToColumnWidth(int cols)
        {
            Control widthControl = WidthSettingControl(); // changes width of 'this' (maybe not set)

            int setWidth = ControlWidthForColumns(cols, widthControl);
            int maxWidth = maxTerminalWidth();
            setWidth = Math.Min(setWidth, maxWidth);

            if (MaximisedInMdi())
            {                
                // When the terminal is maximised in the main window, the main window's width is
                // set instead. If it sits right of the screen centre it is moved left by the growth
                // so it grows toward the centre.
                int xShift = setWidth - venomIdeMDI.Width;
                // For example, a main window 1000 pixels wide at x 1200 on a 1920-pixel screen has
                // its middle at 1700, right of 960, so widening it to 1300 moves it to x 900.
                int mainX = venomIdeMDI.Location.X;
                int middleMain = mainX + venomIdeMDI.Width / 2;
                int middleScreen = Screen.PrimaryScreen.Bounds.Width / 2;
                if (middleMain > middleScreen)
                {
                    Point mainLocation = venomIdeMDI.Location;
                    venomIdeMDI.Location = new Point(mainLocation.X - xShift, mainLocation.Y);
                }
            }

            widthControl.Width = setWidth;
        }

        /// <summary>
        /// True when the width needed for the columns fits within maxTerminalWidth.
        /// </summary>
        private bool canExpandToColumnWidth(int cols, Control container)
        {
            return maxTerminalWidth() >= ControlWidthForColumns(cols, container);
        }

        /// <summary>
        /// Whatever the container adds around pictureBox1 (borders, status strip sides or the whole
        /// main window layout) is taken from the current widths and added to the text width. With
        /// fontWidth 9 and 80 columns the text needs 720 pixels, plus the scroll bar, that
        /// difference and 6 pixels of margin.
        /// </summary>
        private int ControlWidthForColumns(int columns, Control container)
        {
            int marginsEtc = container.Width - pictureBox1.Width;
            // leave a margin either side, and give room for the vertical scroll bar
            return (int)(fontWidth * columns) + vScrollBar1.Width + marginsEtc + LeftMargin*2;
        }

        private int maxTerminalWidth()
        {
            // A terminal maximised in the main window may grow to the primary screen's width;
            // otherwise it may grow only to the main window's width.
            return MaximisedInMdi() ? Screen.PrimaryScreen.Bounds.Width : venomIdeMDI.Width;
        }

        /// <summary>
        /// Returns the length of the longest history line from the top of the view, or from the
        /// start of history when wholeHistory is true; currentLine is not considered and an empty
        /// range gives 0.
        /// </summary>
        private int GetWidestColumnUsed(bool wholeHistory)
        {
            int count = lineHistoryQueue.Count;
            int startScreen = wholeHistory ? 0 : vScrollBar1.Value;
            int widest = 0;
            for (int i = startScreen; i < count; i++)
            {
                string line = lineHistoryQueue.ElementAt(i);
                if (line.Length > widest)
                    widest = line.Length;
            }
            return widest;
        }

        /// <summary>
        /// The terminal form itself is resized normally, but when it is maximised inside the main
        /// window the main window is resized instead.
        /// </summary>
        private Control WidthSettingControl()
        {
            Control container;
            if (!MaximisedInMdi())
                container = this;
            else
                container = venomIdeMDI;
            return container;
        }

        private void Zoom100PcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Zoom100pc();
        }

        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearTerminalScreen();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToggleComPortOpenClose();
        }
        
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSettingsForm();
        }

        private void alternativePortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NextAlternatePort();
        }

        #endregion

        #region Designer Generated Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // termFont is created in code, not through components, so it is disposed here
            // separately.
            if (disposing && (termFont != null))
            {
                termFont.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.TermStatusStrip = new System.Windows.Forms.StatusStrip();
            this.ConnectionStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.terminalConnectionLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ConnectStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.terminalProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.TerminalTxBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.TerminalRxBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alternativePortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.resizeToColumnWidthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resizeToWidestTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.smallTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Zoom100PcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.TermStatusStrip.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.ControlText;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(485, 298);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            this.pictureBox1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.pictureBox1_PreviewKeyDown);
            this.pictureBox1.Resize += new System.EventHandler(this.pictureBox1_Resize);
            // 
            // timer1
            // 
            this.timer1.Interval = 25;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // TermStatusStrip
            // 
            this.TermStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ConnectionStatus,
            this.terminalConnectionLabel,
            this.ConnectStatus,
            this.terminalProgressBar});
            this.TermStatusStrip.Location = new System.Drawing.Point(0, 276);
            this.TermStatusStrip.Name = "TermStatusStrip";
            this.TermStatusStrip.ShowItemToolTips = true;
            this.TermStatusStrip.Size = new System.Drawing.Size(485, 22);
            this.TermStatusStrip.SizingGrip = false;
            this.TermStatusStrip.TabIndex = 1;
            this.TermStatusStrip.Text = "statusStrip1";
            // 
            // ConnectionStatus
            // 
            this.ConnectionStatus.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ConnectionStatus.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.ConnectionStatus.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
            this.ConnectionStatus.Name = "ConnectionStatus";
            this.ConnectionStatus.Size = new System.Drawing.Size(51, 17);
            this.ConnectionStatus.Text = "Connect";
            this.ConnectionStatus.Click += new System.EventHandler(this.ConnectionStatus_Click);
            // 
            // terminalConnectionLabel
            // 
            this.terminalConnectionLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.terminalConnectionLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right) 
            | System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
            this.terminalConnectionLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenInner;
            this.terminalConnectionLabel.Name = "terminalConnectionLabel";
            this.terminalConnectionLabel.Size = new System.Drawing.Size(50, 17);
            this.terminalConnectionLabel.Text = "Settings";
            this.terminalConnectionLabel.Click += new System.EventHandler(this.TStatLabel1_Click);
            // 
            // ConnectStatus
            // 
            this.ConnectStatus.Name = "ConnectStatus";
            this.ConnectStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // terminalProgressBar
            // 
            this.terminalProgressBar.Margin = new System.Windows.Forms.Padding(1, 3, 1, 2);
            this.terminalProgressBar.Name = "terminalProgressBar";
            this.terminalProgressBar.Size = new System.Drawing.Size(100, 17);
            this.terminalProgressBar.Step = 1;
            this.terminalProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.terminalProgressBar.ToolTipText = "Download progress";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = global::VenomIDE2.Properties.Settings.Default.BaudRate;
            this.serialPort1.DtrEnable = true;
            this.serialPort1.Handshake = global::VenomIDE2.Properties.Settings.Default.Handshake;
            this.serialPort1.RtsEnable = true;
            // 
            // TerminalTxBackgroundWorker
            // 
            this.TerminalTxBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.TerminalTxBgwDoWork);
            this.TerminalTxBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.TerminalTxBgwWorkDone);
            // 
            // TerminalRxBackgroundWorker
            // 
            this.TerminalRxBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.TerminalRxBackgroundWorker_DoWork);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.alternativePortToolStripMenuItem,
            this.toolStripSeparator3,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator2,
            this.resizeToColumnWidthToolStripMenuItem,
            this.resizeToWidestTextToolStripMenuItem,
            this.zoomToolStripMenuItem,
            this.toolStripSeparator1,
            this.settingsToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(151, 242);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.clearToolStripMenuItem.Text = "Clear terminal screen";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.closeToolStripMenuItem.Text = "[Close]";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // alternativePortToolStripMenuItem
            // 
            this.alternativePortToolStripMenuItem.Name = "alternativePortToolStripMenuItem";
            this.alternativePortToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.alternativePortToolStripMenuItem.Text = "Alternative port";
            this.alternativePortToolStripMenuItem.Click += new System.EventHandler(this.alternativePortToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(147, 6);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.pasteToolStripMenuItem.Text = "[Paste]";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(147, 6);
            // 
            // resizeToColumnWidthToolStripMenuItem
            // 
            this.resizeToColumnWidthToolStripMenuItem.Name = "resizeToColumnWidthToolStripMenuItem";
            this.resizeToColumnWidthToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.resizeToColumnWidthToolStripMenuItem.Text = "[Resize to columns]";
            this.resizeToColumnWidthToolStripMenuItem.Click += new System.EventHandler(this.resizeToColumnWidthToolStripMenuItem_Click);
            // 
            // resizeToWidestTextToolStripMenuItem
            // 
            this.resizeToWidestTextToolStripMenuItem.Name = "resizeToWidestTextToolStripMenuItem";
            this.resizeToWidestTextToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.resizeToWidestTextToolStripMenuItem.Text = "Resize to widest text";
            this.resizeToWidestTextToolStripMenuItem.Click += new System.EventHandler(this.resizeToWidestTextToolStripMenuItem_Click);
            // 
            // zoomToolStripMenuItem
            // 
            this.zoomToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.smallTextToolStripMenuItem,
            this.Zoom100PcToolStripMenuItem});
            this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            this.zoomToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.zoomToolStripMenuItem.Text = "Zoom";
            // 
            // smallTextToolStripMenuItem
            // 
            this.smallTextToolStripMenuItem.Enabled = false;
            this.smallTextToolStripMenuItem.Name = "smallTextToolStripMenuItem";
            this.smallTextToolStripMenuItem.Size = new System.Drawing.Size(247, 22);
            this.smallTextToolStripMenuItem.Text = "Tip: Use Ctrl + mousewheel to zoom";
            // 
            // Zoom100PcToolStripMenuItem
            // 
            this.Zoom100PcToolStripMenuItem.Name = "Zoom100PcToolStripMenuItem";
            this.Zoom100PcToolStripMenuItem.Size = new System.Drawing.Size(247, 22);
            this.Zoom100PcToolStripMenuItem.Text = "Reset to 100%";
            this.Zoom100PcToolStripMenuItem.Click += new System.EventHandler(this.Zoom100PcToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(147, 6);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
            this.settingsToolStripMenuItem.Text = "Terminal settings...";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // TerminalForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(485, 298);
            this.Controls.Add(this.TermStatusStrip);
            this.Controls.Add(this.pictureBox1);
            this.Name = "TerminalForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Terminal";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TerminalForm_FormClosing);
            this.Load += new System.EventHandler(this.TerminalForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.TermStatusStrip.ResumeLayout(false);
            this.TermStatusStrip.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Serial port

        /// <summary>
        /// Opens the port with the current name, baud rate and handshake. On failure the port is
        /// closed again and a message is shown; the status strip is updated in both cases.
        /// </summary>
        internal void OpenSerialPort()
        {
            // Set before Open so string writes use the IDE's encoding.
            serialPort1.Encoding = venomIdeMDI.VideEncoding;

            try
            {
                // Each port gets its own log file name.
                logFileName = "VenomIDE_" + serialPort1.PortName + "_logfile.txt";
                // An infinite write timeout makes serial writes on the transmit worker block while
                // handshaking holds output instead of throwing a timeout.
                serialPort1.WriteTimeout = SerialPort.InfiniteTimeout;
                serialPort1.Open();
                MarkLogFile("Open log file ");
                // timer1 drives cursor blinking, focus tracking and the progress bar;
                // CloseSerialPort stops it.
                timer1.Start();
            }
            catch
            {
                CloseSerialPort();
                CantOpenComPortMessageBox();
            }
            updateStatusStrip();
        }

        /// <summary>
        /// Applying settings can throw, for example when the port name is changed on an open port,
        /// which is why ConfigureSerialPort closes the port first. Failures here only show the
        /// message box.
        /// </summary>
        internal void OpenSerialPort(ComPortSettings comSettings)
        {
            try
            {
                ApplyComSettings(comSettings);
                OpenSerialPort();
            }
            catch
            {
                CantOpenComPortMessageBox();
            }
        }

        internal void InitialiseSerialPort()
        {
            OpenSerialPort(ComPortDataArray[0]);
        }

        void ApplyComSettings(ComPortSettings comSettings)
        {
            serialPort1.PortName = comSettings.PortName;
            serialPort1.BaudRate = comSettings.BaudRate; 
            serialPort1.Handshake = comSettings.Handshake;
        }

        private static void CantOpenComPortMessageBox()
        {
            MessageBox.Show("Can't open COM port with selected properties.", "COM Port");
        }

        /// <summary>
        /// Changes the main port's baud rate and reopens with the main port, leaving
        /// alternative-port use.
        /// </summary>
        internal void ChangeBaudRate(int BaudRate)
        {
            ComPortDataArray[0].BaudRate = BaudRate;
            SetAltPort(0);
        }

        /// <summary>
        /// The timer is stopped first so ticks do not touch the port while it closes. Pending
        /// output is discarded before the port closes, and the log file is closed and trimmed even
        /// when the port was already closed.
        /// </summary>
        internal void CloseSerialPort()
        {
            timer1.Stop();
            if (serialPort1.IsOpen)
            {
                CancelSerialtransmission();
                serialPort1.Close();
            }

            CloseLogFileAndLimitSize();
            updateStatusStrip();
        }

        private void ConfigureSerialPort(ComPortSettings P)
        {
            CloseSerialPort();
            OpenSerialPort(P);
        }

        /// <summary>
        /// Polls every 10 ms and runs each read on the UI thread through Invoke, so currentLine,
        /// history and selection are only changed on that thread. Any exception is written to debug
        /// output and polling pauses for a second before going on.
        /// </summary>
        void TerminalRxBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            void_delegate_void readChars = new void_delegate_void(ProcessSerialInputChars);
            while (true)
            {
                try
                {
                    while (serialPort1.IsOpen && serialPort1.BytesToRead > 0)
                        this.Invoke(readChars);
                    System.Threading.Thread.Sleep(10);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Exception in RxThreadWorker: "+ex.Message);
                    Thread.Sleep(1000);
                }
            }
        }

        private delegate void void_delegate_void();

        /// <summary>
        /// Decodes received bytes one at a time. Each byte becomes the char of the same value, so
        /// the port's Encoding does not apply here. Control codes move the edit cursor, end or
        /// clear lines, beep or start escape sequences; every other byte is written at the cursor.
        /// The selection is cleared first because new lines and history trimming move lines under
        /// its stored indices.
        /// </summary>
        private void ProcessSerialInputChars()
        {
            selection.Active = false;

            while (serialPort1.BytesToRead > 0)
            {
                char ch = (char)serialPort1.ReadByte();
                switch (ch)
                {
                    case (char)0x00: break;
                    case (char)0x0a:
                        // The line is committed and the cursor moved to the end of the new empty
                        // line; the cursor is also hidden until the next blink tick.
                        Q_InputLine();
                        editCursorBackPos = 0;
                        setCursorState(false);
                        break;
                    case (char)0x07:
                        SystemSounds.Beep.Play();
                        break;
                    case (char)0x08:
                        // Backspace only moves the edit cursor left and deletes nothing; the next
                        // character overwrites. It cannot move past the start of the line.
                        editCursorBackPos++;
                        if (editCursorBackPos > currentLine.Length) editCursorBackPos = currentLine.Length;
                        break;
                    case (char)0x09:
                        for (int i = 0; i < TabNSpaces; i++) AddToInputLine(' ');
                        break;
                    case (char)0x0B: // VT
                        break;
                    case (char)0x0C: // FF
                        ClearTerminalScreen();
                        break;
                    case (char)0x0D: // CR
                        // Carriage return moves the edit cursor to the start of the line without
                        // clearing it, so following text overwrites the old text in place.
                        editCursorBackPos = currentLine.Length;
                        break;
                    case (char)0x1B: // ESC
                        process_ESC();
                        break;
                    default:
                        AddToInputLine(ch);
                        break;
                }
            }
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// When the edit cursor is inside the line, the character replaces the one at the cursor
        /// and the cursor moves right. For example, "hello" after CR has editCursorBackPos 5, so
        /// 'J' writes at index 0, giving "Jello" with editCursorBackPos 4. At the end of the line
        /// characters append, and reaching TerminalColumns commits the line, wrapping long output.
        /// </summary>
        private void AddToInputLine(char c)
        {
            if (editCursorBackPos > 0)
            {
                currentLine[currentLine.Length - editCursorBackPos] = c;
                editCursorBackPos--;
            }
            else
            {
                currentLine.Append(c);
                if (currentLine.Length >= TerminalColumns)
                {
                    Q_InputLine();
                }
            }
        }

        internal string CurrentLine()
        {
            return currentLine.ToString();
        }

        /// <summary>
        /// Reads the byte after ESC, waiting for it if it has not arrived. ESC &lt; starts an IDE
        /// signal line and ESC [ starts a cursor sequence; any other byte after ESC is consumed and
        /// ignored.
        /// </summary>
        private void process_ESC()
        {
            char ch = (char)serialPort1.ReadByte();
            switch(ch)
            {
                case '<':
                    VenomIdeSignaling();
                    break;
                case '[':
                    ch = (char)serialPort1.ReadByte();
                    switch (ch)
                    {
                        case 'C':
                            // Cursor right moves toward the end of the line and stops there.
                            if (editCursorBackPos > 0) editCursorBackPos--;
                            break;
                        case 'D':
                            // Cursor left moves toward the start of the line and stops there.
                            editCursorBackPos++;
                            if (editCursorBackPos > currentLine.Length) editCursorBackPos = currentLine.Length;
                            break;
                        case 'K':
                            // Erase to end of line removes every character from the cursor onward,
                            // leaving the cursor at the new end.
                            if (editCursorBackPos > 0)
                            {
                                currentLine.Remove(currentLine.Length - editCursorBackPos, editCursorBackPos);
                                editCursorBackPos = 0;
                            }
                            break;
                        default:
                            // Any other CSI sequence is swallowed: digits and ';' are parameters,
                            // and the first other byte is the final character, which is consumed
                            // too (with no parameters, it is the byte already read).
                            while (((ch >= '0') && (ch <= '9')) || (ch == ';'))
                                ch = (char)serialPort1.ReadByte();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads up to the next line feed, which is consumed but not kept, and dispatches the text
        /// by its first character: 'S' goes to the designer when one is set, 'V' and '#' go to the
        /// main window, and anything else is dropped. This text never enters the history.
        /// </summary>
        private void VenomIdeSignaling()
        {
            StringBuilder sb = new StringBuilder();
            char ch;

            while ((ch = (char)serialPort1.ReadByte()) != (char)0x0A)
            {
                sb.Append(ch);
            }
            string sig = sb.ToString();
            switch (sig[0])
            {
                case 'S':
                    if (Designer != null) Designer.RealSizeCallBack(sig);
                    break;
                case 'V':
                    venomIdeMDI.SingleSteppingCallBack(sig);
                    break;
                case '#':
                    venomIdeMDI.SignalCallBack(sig);
                    break;
            }
        }

        /// <summary>
        /// async void, so callers continue before the carriage return is queued and cannot observe
        /// failures.
        /// </summary>
        internal async void SendDelayedCommand(string command)
        {
            SendString(command);
            await Task.Delay(10); // command seems to need it, although it's not documented
            SendString("\r");
            ExplicitFocus();
        }

        internal void SendCommandThenFocus(string command)
        {
            SendString(command);
            ExplicitFocus();
        }

        #region Serial tx context menus

        internal void sendChar(char c)
        {
            SendString(c.ToString());
        }

        internal void SendString(string str)
        {
            SendData(str);
        }

        internal void SendByteArray(byte[] byteArray)
        {
            SendData(byteArray);
        }

        /// <summary>
        /// Output is dropped while the port is closed. The worker is started only when idle; a
        /// running worker picks the new item up from the queue.
        /// </summary>
        private void SendData(object obj)
        {
            if (!serialPort1.IsOpen) return;

            lock (SerialOutQueue.SyncRoot)
            {
                SerialOutQueue.Enqueue(obj);
            }
            if (!TerminalTxBackgroundWorker.IsBusy)  TerminalTxBackgroundWorker.RunWorkerAsync();
        }

        internal bool SerialHandshakeIsBlocked()
        {
            // Only plain RTS/CTS mode is checked; in that mode output is held while CTS is low.
            return serialPort1.Handshake == Handshake.RequestToSend && !serialPort1.CtsHolding;
        }

        /// <summary>
        /// Drains the queue one item at a time and returns when it is empty. chunkLeft is set under
        /// the same lock as the dequeue, so OutputQueueSize never misses an item between the queue
        /// and the port.
        /// </summary>
        private void TerminalTxBgwDoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                object obj;
                lock (SerialOutQueue.SyncRoot)
                {
                    if (SerialOutQueue.Count == 0) return;
                    obj = SerialOutQueue.Dequeue();
                    chunkLeft = LengthOfSerialDataObject(obj);
                }
                
                WriteToSerial(obj);
            }
        }

        /// <summary>
        /// Writes in pieces of at most 1000 and updates chunkLeft after each piece. For 2500
        /// characters the pieces are 1000, 1000 and 500, leaving chunkLeft at 1500, 500 and 0.
        /// </summary>
        private void WriteToSerial(object obj)
        {
            int totalLength, offset, xferLength;
            if (obj is string)  // string chunks for terminal test, downloader
            {
                string ds = (string)obj;
                totalLength = ds.Length;
                offset = 0;
                while (offset < totalLength)
                {
                    xferLength = 1000;
                    if (offset + xferLength > totalLength) xferLength = totalLength - offset;
                    string dsNext = ds.Substring(offset, xferLength);
                    offset += xferLength;
                    chunkLeft = totalLength - offset;
                    serialPort1.Write(dsNext);
                }
            }
            else if (obj is byte[]) // currently only grep hex SendData text (direct tx command)
            {
                byte[] ba = (byte[]) obj;
                totalLength = ba.Length;
                offset = 0;
                while (offset < totalLength)
                {
                    xferLength = 1000;
                    if (offset + xferLength > totalLength) xferLength = totalLength - offset;
                    int chunkStart = offset;
                    offset += xferLength;
                    chunkLeft = totalLength - offset;
                    serialPort1.Write(ba, chunkStart, xferLength);
                }
            }
        }

        /// <summary>
        /// Items queued while the worker was returning are missed by SendData, which sees it as
        /// still busy; restarting here sends them. A cancelled or failed run does not restart.
        /// </summary>
        private void TerminalTxBgwWorkDone(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled) return;
            if (e.Error != null) return;

            if (SerialOutQueue.Count > 0)
            {
                TerminalTxBackgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Drops all pending output: the driver's buffer is discarded, the port is closed and
        /// reopened, and the queue is emptied in between. Errors are written to debug output, and
        /// the flag is cleared in finally so a later cancel can run.
        /// </summary>
        private void CancelSerialtransmission()
        {
            if (!cancelReentrancyFlag)
            {
                cancelReentrancyFlag = true;
                try
                {
                    serialPort1.DiscardOutBuffer();
                    serialPort1.Close();
                    lock (SerialOutQueue.SyncRoot)
                    {
                        SerialOutQueue.Clear();
                    }
                    serialPort1.Open();
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Exception:\r\n" + e);
                }
                finally
                {
                    cancelReentrancyFlag = false;
                }
            }
        }

        /// <summary>
        /// Total characters still to send: everything queued, the unsent part of the item being
        /// written, and what the driver's output buffer holds.
        /// </summary>
        internal int OutputQueueSize()
        {
            int i = 0;
            lock (SerialOutQueue.SyncRoot)
            {
                foreach (Object obj in SerialOutQueue)
                {
                    i += LengthOfSerialDataObject(obj);
                }
                i += chunkLeft;
                i += serialPort1.BytesToWrite;
            }
            return i;
        }


        /// <summary>
        /// Only strings and byte arrays are counted; any other object counts as 0.
        /// </summary>
        private static int LengthOfSerialDataObject(Object obj)
        {
            if (obj is string) return ((string)obj).Length;
            else if (obj is byte[]) return ((byte[])obj).Length;
            else return 0;
        }

        #endregion
        #endregion

        #region Miscellaneous
        internal void ToggleComPortOpenClose()
        {
            if (serialPort1.IsOpen)
                CloseSerialPort();
            else
                OpenSerialPort();
        }

        /// <summary>
        /// Lets the user pick an S-record file, asks them to put the board into boot mode, then
        /// frees the serial port and runs vflash.cmd in a console with the file and port name. /K
        /// keeps the console open, so WaitForExit returns only after the user closes it, and the
        /// port is then reopened.
        /// </summary>
        internal void ProgramVM2Flash(bool eraseAll)
        {
            string flashMode = "Program VM2 Flash" + (eraseAll ? ", Erase All" : ", Partial Erase");
            openFileDialog1.Title = flashMode;
            openFileDialog1.FileName = "";
            openFileDialog1.Multiselect = false;
            openFileDialog1.DefaultExt = "s19";
            openFileDialog1.Filter = "S-record files|*.s19";

            DialogResult openRes = openFileDialog1.ShowDialog();
            if (openRes == DialogResult.OK)
            {
                const string questionMessage = 
                    "Please set the 'Load OS' switch on the Application board to ON" + 
                    " (or pull high the 'Boot' link on the VM2) and then reset or power-on.";
                DialogResult flashContinue = MessageBox.Show(questionMessage, flashMode, MessageBoxButtons.OKCancel);
                if (flashContinue != DialogResult.OK) return;
                CloseSerialPort();
                Process cmd = new Process();
                cmd.StartInfo.FileName = "cmd.exe";
                string runArgs = "/K vflash.cmd " + openFileDialog1.FileName.InQuotes() + " -p " + serialPort1.PortName;
                if (!eraseAll)
                {
                    // Without erase-all, the flash tool is passed "-e auto".
                    runArgs += " -e auto";
                }
                cmd.StartInfo.Arguments = runArgs;
                cmd.Start();
                cmd.WaitForExit();
                cmd.Close();
                OpenSerialPort();
                MessageBox.Show("Set the 'Load OS' switch to OFF (or release the 'Boot' link on the VM2) and then reset or power-on.", flashMode);
            }
        }
        #endregion

        #region Keyboard input

        /// <summary>
        /// Handles each key before normal processing. Alt keys and Ctrl+Shift combinations are left
        /// alone. Ctrl keys run local actions or send control codes; other keys send ANSI
        /// sequences, control characters or the typed character, each only after CanTransmit
        /// agrees.
        /// </summary>
        private void TerminalKeyBoardInput(PreviewKeyDownEventArgs e)
        {
            bool isCaps = Control.IsKeyLocked(Keys.Capital);
            bool isShift = e.Shift;

            if (e.Alt) return;            
            if (e.Control & e.Shift) return; // all thru to VS - not available on master tty

            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.C:
                        if (isShift)
                        {
                            ClearTerminalScreen();
                            return;
                        }
                        // Ctrl+C tries three local actions in order: copy a selection, cancel
                        // output still being written, or home the horizontal scroll. Only in the
                        // last case is 0x03 also sent.
                        if (selection.Active)
                        {
                            CopySelection();
                            return;
                        }

                        if (serialPort1.IsOpen && serialPort1.BytesToWrite > 0)
                        {
                            CancelSerialtransmission();
                            return;
                        }
                        hScrollHome();
                        break;
                    case Keys.P:
                        if (e.Shift)
                        {
                            return;
                        }
                        break;
                    case Keys.V:
                        pasteClipboard();
                        return;
                    case Keys.D0:
                        Zoom100pc();
                        return;
                }
                // Maps Ctrl+letter to its control code: Ctrl+A gives 1, Ctrl+C gives 3, Ctrl+Z
                // gives 26. Keys outside A to Z give a value that wraps or exceeds 26 and are not
                // sent; Ctrl+1, for example, gives 0x31 - 0x41 + 1 = -15, which wraps to a large
                // char.
                char ch2 = (char)(1 + (e.KeyCode - Keys.A));
                if (ch2 > 26) return;
                SendCharWithCheck(ch2);
                return;
            }

            // The cursor is shown at once and its blink restarted on every non-Ctrl key.
            setCursorState(true);

            switch (e.KeyCode)
            {
                case Keys.Back:      //Backspace
                    SendCharWithCheck((char)0x08);
                    return;
                case Keys.Return:        //Enter
                    SendStringWithCheck("\r");
                    hScrollHome();
                    return;
                case Keys.Tab:
                    SendStringWithCheck("\t");
                    // IsInputKey stops Tab and the arrow keys from moving focus away from the
                    // terminal.
                    e.IsInputKey = true;
                    return;
                case Keys.Up:
                    SendStringWithCheck("\x1B[A");
                    e.IsInputKey = true;
                    break;
                case Keys.Down:
                    SendStringWithCheck("\x1B[B");
                    e.IsInputKey = true;
                    break;
                case Keys.Right:
                    SendStringWithCheck("\x1B[C");
                    e.IsInputKey = true;
                    break;
                case Keys.Left:
                    SendStringWithCheck("\x1B[D");
                    e.IsInputKey = true;
                    break;
                case Keys.End:
                    SendStringWithCheck("\x1B[E");
                    e.IsInputKey = true;
                    break;
                case Keys.Home:
                    SendStringWithCheck("\x1B[;1H");
                    e.IsInputKey = true;
                    break;
                case Keys.Delete:
                    SendCharWithCheck((char)0x7F);
                    return;
                case Keys.Escape:
                    // Escape first cancels a mouse drag in progress; otherwise it sends 0x03.
                    if (drag.Active)
                        drag.Active = false;
                    else
                        SendCharWithCheck((char)0x03); // CTRL+C
                    return;
                default:
                    // Keys with no character mapping give 0 and are not sent.
                    char c = e.KeyCode.ToAscii(isShift, isCaps);
                    if (c != (char)0x00)
                    {
                        SendCharWithCheck(c);
                        return;
                    }
                    break;
            }
        }

        private void Zoom100pc()
        {
            ChangeFont(defaultFontSize);
        }

        private void SendStringWithCheck(string s)
        {
            if (CanTransmit()) SendString(s);
        }

        private void SendCharWithCheck(char c)
        {
            if (CanTransmit()) sendChar(c);
        }

        /// <summary>
        /// Offers to open a closed port and returns true only when it is open and, in RTS/CTS mode,
        /// CTS is asserted; otherwise it explains why in a message box.
        /// </summary>
        internal bool CanTransmit()
        {
            const string title = "Serial port transmission blocked";
            if (!serialPort1.IsOpen)
            {
                DialogResult dr = MessageBox.Show("The serial port is closed - open it to complete this action?", title, MessageBoxButtons.OKCancel);
                if (dr != DialogResult.OK) return false;
                OpenSerialPort();
            }
            if (!serialPort1.IsOpen)
                return false;
            else if (SerialHandshakeIsBlocked())
            {
                MessageBox.Show("The serial port handshake input (CTS) is not asserted.\r\nPlease check target power and serial connection.", title);
                return false;
            }
            return true;
        }

        #endregion

        #region Log file etc
        /// <summary>
        /// Truncates or appends depending on overWrite. Nothing opens while logFileName is null,
        /// and a failure turns logging off and tells the user.
        /// </summary>
        private void OpenLogFile(bool overWrite)
        {
            try
            {
                if (logFileName != null)
                {
                    if (overWrite)
                        logFile = File.CreateText(logFileName);
                    else
                        logFile = File.AppendText(logFileName);
                }
            }
            catch (Exception e)
            {
                loggingEnabled = false;
                MessageBox.Show("Could not open log file: " + logFileName + "\r\n" + e.Message, "Terminal log error");
            }
        }

        internal void MarkLogFile(string mark)
        {
            DateTime now = DateTime.Now;
            // Writes a bracketed marker with the current date and time, so each open and close of
            // the port shows in the log.
            logFileWriteLine("[" + mark + now.ToShortDateString() + " " + now.ToLongTimeString() + "]");
        }

        /// <summary>
        /// The log file is opened on the first line written, in append mode, so earlier sessions
        /// are kept.
        /// </summary>
        private void logFileWriteLine(string line)
        {
            if (loggingEnabled)
            {
                if (logFile == null)
                    OpenLogFile(false);
                if (logFile != null)
                    logFile.WriteLine(line);
            }
        }

        /// <summary>
        /// Reopening with CreateText empties the file.
        /// </summary>
        internal void DeleteLogFile()
        {
            CloseLogFile();
            OpenLogFile(true);
        }

        internal void CloseLogFile()
        {
            if (logFile != null)
            {
                logFile.Close();
                logFile = null;
            }
        }

        /// <summary>
        /// As files may contain 100kB / hour it is important to control their size.
        /// So on closing, make the file smaller if needs be.
        /// </summary>
        internal void CloseLogFileAndLimitSize()
        {
            try
            {
                MarkLogFile("Close log file ");
                CloseLogFile();
                if (logFileName == null) return;
                FileInfo fileInfo = new FileInfo(logFileName);
                if (!fileInfo.Exists) return;
                if (fileInfo.Length > MaxLogSize)
                {
                    // The tail is copied to a temporary file that then replaces the log.
                    string tempFile = logFileName + ".temp";
                    using (StreamReader reader = new StreamReader(logFileName))
                    {
                        reader.BaseStream.Position = fileInfo.Length - MaxLogSize;
                        // The reader's buffer is discarded so reading starts from the new stream
                        // position.
                        reader.DiscardBufferedData();


                        using (StreamWriter writer = new StreamWriter(tempFile))
                        {
                            writer.Write(reader.ReadToEnd());
                        }
                    }
                    File.Delete(logFileName);
                    File.Move(tempFile, logFileName);
                    File.Delete(tempFile);
                }
            }
            catch
            {
                // it doesn't matter if this fails
            }
        }
        #endregion

        #region Alternate ports
        /// <summary>
        /// Switches to the settings in the given slot, closing and reopening the port with them.
        /// </summary>
        internal void SetAltPort(int altIndex)
        {
            AltPortIndex = altIndex;
            ConfigureSerialPort(ComPortDataArray[AltPortIndex]);
        }

        /// <summary>
        /// Stores settings in a slot and switches to them at once.
        /// </summary>
        internal void UseAltPortSettings(int altIndex, ComPortSettings cps)
        {
            ComPortDataArray[altIndex] = cps;
            SetAltPort(altIndex);
        }

        /// <summary>
        /// Removes the alternative port and goes back to the main port.
        /// </summary>
        internal void ClearAltPorts()
        {
            AltPortIndex = 0;
            ComPortDataArray[1] = null;
            SetAltPort(0);
        }

        /// <summary>
        /// Cycles through the two slots, 0 to 1 and back to 0, reopening the port each time; does
        /// nothing but warn when no alternative port is set.
        /// </summary>
        internal void NextAlternatePort()
        {
            if (ComPortDataArray[1] == null)
            {
                MessageBox.Show("No alternative port has been set.", "Terminal");
                return;
            }
            ++AltPortIndex;
            if (AltPortIndex >= ComPortDataArray.Length)
                AltPortIndex = 0;
            ConfigureSerialPort(ComPortDataArray[AltPortIndex]);
        }

        internal bool AltPortAvailable()
        {
            return ComPortDataArray[1] != null;
        }

        internal ComPortSettings GetMainPortSettings()
        {
            return ComPortDataArray[0];
        }

        #endregion

    }
}
