/*
 * Records a window's kind, restore geometry, maximised state, dock style and focus state in public
 * fields, along with an editor's file path and current line. Both form-specific constructors first
 * call EncodeFormState for the shared geometry, then fill in their own fields. The parameterless
 * constructor leaves every field at its default.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VenomIDE2
{
    public class PersistWindowData
    {
        public enum RecordType
        {
            Editor                              = 0,
            Terminal                            = 2,
            NavPanel                          = 3,
        };

        public RecordType                           WinType;
        public string                               FilePathName;
        public Point                                Location;
        public Size                                 Size;
        public bool                                 Maximised;
        public DockStyle                            Dock;
        public bool                                 ActiveForm;
        public int                                  LineNumber;

        public PersistWindowData()
        {}

        public PersistWindowData(EditorForm form)
        {
            EncodeFormState(form);
            FilePathName    = form.FilePathName;
            LineNumber      = form.CurrentLine;
            WinType = RecordType.Editor;
        }

        public PersistWindowData(DockableMdiForm form)
        {
            EncodeFormState(form);

            // Any dockable form that is not a NavPanel is recorded as a Terminal.
            if (form is NavPanel)
                WinType = RecordType.NavPanel;
            else
                WinType = RecordType.Terminal;

            Dock = form.Dock;
        }

        private void EncodeFormState(Form form)
        {
            // When the form is minimised or maximised, RestoreBounds holds its normal-state
            // bounds, so those are stored instead of the current geometry.
            if (form.WindowState != FormWindowState.Normal)
            {
                Location = form.RestoreBounds.Location;
                Size = form.RestoreBounds.Size;
            }
            else
            {
                Location = form.Location;
                Size = form.Size;
            }
            Maximised    = form.WindowState == FormWindowState.Maximized;
            // This is true only for the form the main window recorded as active at close, so that
            // value must be set before these records are built.
            ActiveForm  = (form == VenomIdeMDI.MainForm.ActiveFormAtClose);
        }

        public override string ToString()
        {
            // FilePathName, LineNumber and ActiveForm are not included in this text.
            return string.Format("PersistWindowData: {0} {1} {2} {3} {4}", WinType, Location, Size, Maximised ? "Maximised" : "Not max", Dock);
        }
    }
}
