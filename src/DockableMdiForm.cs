using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// A panel of the main window (terminal, navigation) that stands either docked, as a plain
    /// child control beside the MDI area with a splitter, or undocked, as an MDI child with its own
    /// tab.
    /// </summary>
    public class DockableMdiForm : TabbedMDIChild
    {
        internal VenomIdeMDI venomIdeMDI;
        private Splitter splitter;
        private int dockedWidth = 300;
        private PersistWindowData persisted;

        internal void DockableMdiFormInit(VenomIdeMDI parent)
        {
            venomIdeMDI = parent;
            // Until SetUpPostCheck places it, the panel counts as docked: it has no tab yet.
            Dock = DockStyle.Fill;
        }

        internal void MakeDocked(DockStyle dockStyle)
        {
            if (MdiParent != null)
            {
                // The maximised state, which the MDI children share, leaves with the panel: the
                // editor last active is brought to the front and given it back.
                EditorForm lastEditForm = venomIdeMDI.ActiveEditForm;
                bool maximised = MaximisedInMdi();
                RemoveMyTab();
                WindowState = FormWindowState.Normal;
                DetachMdiWindowManager();
                MdiParent = null;
                lastEditForm?.Activate();
                if (maximised && lastEditForm != null) lastEditForm.WindowState = FormWindowState.Maximized;
            }
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = dockStyle;
            Width = dockedWidth;
            if (splitter == null) splitter = new Splitter();
            splitter.Dock = dockStyle;
            // Docked just inside the menu, tool and status bars and any panel docked before, outside
            // the tab strip and the MDI area: the front-most controls dock last.
            if (Parent != venomIdeMDI) venomIdeMDI.Controls.Add(this);
            if (splitter.Parent != venomIdeMDI) venomIdeMDI.Controls.Add(splitter);
            BringToFront();
            splitter.BringToFront();
            venomIdeMDI.MdiTabControl.BringToFront();
            foreach (MdiClient mdiClient in venomIdeMDI.Controls.OfType<MdiClient>()) mdiClient.BringToFront();
            Show();
            venomIdeMDI.UpdateTabOrder();
        }

        internal void UnDock()
        {
            if (MdiParent != null) return;
            if (Parent == venomIdeMDI) dockedWidth = Width;
            // Taking a panel that holds the focus out of the main window moves the focus on, and
            // Mono activates the first MDI child with it; the editor last active stays the one the
            // edit commands work on.
            EditorForm lastEditForm = venomIdeMDI.ActiveEditForm;
            venomIdeMDI.Controls.Remove(splitter);
            venomIdeMDI.Controls.Remove(this);
            Dock = DockStyle.None;
            // The border comes after the MDI parent: set on a form that is no MDI child yet, a tool
            // window border makes it a floating tool window instead.
            MdiParent = venomIdeMDI;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            AddTabForMeTo(venomIdeMDI.MdiTabControl);
            Show();
            venomIdeMDI.ActiveEditForm = lastEditForm;
            venomIdeMDI.UpdateTabOrder();
        }

        /// <summary>
        /// Gives the panel back the size it had in its present state: the docked width, or the
        /// window size it was saved with.
        /// </summary>
        internal void ResizeView()
        {
            if (Dock != DockStyle.None) Width = dockedWidth;
            else if (persisted != null && persisted.Dock == DockStyle.None && WindowState == FormWindowState.Normal)
                Size = persisted.Size;
            venomIdeMDI.PerformLayout();
        }

        internal void ApplyPersistentSettings(PersistWindowData data)
        {
            persisted = data;
            MakeActiveLater = data.ActiveForm;
            if (data.Dock != DockStyle.None && data.Size.Width > 0) dockedWidth = data.Size.Width;
        }

        /// <summary>
        /// Puts the panel where it was saved, or docks it on the given side when nothing was saved.
        /// </summary>
        internal void SetUpPostCheck(DockStyle defaultDock)
        {
            if (persisted == null || persisted.Dock != DockStyle.None)
            {
                MakeDocked(persisted == null ? defaultDock : persisted.Dock);
                return;
            }
            // The bounds come before the form is shown: shown beside a maximised child, it comes
            // up maximised too, and keeps the bounds it had then for when it is restored.
            StartPosition = FormStartPosition.Manual;
            Location = persisted.Location;
            Size = persisted.Size;
            UnDock();
            if (persisted.Maximised) WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Mono leaves the handlers of a form's MDI window manager attached once the form leaves
        /// the MDI area, and they then fail on the missing MDI parent; they are taken off first.
        /// (The framework on Windows has no such manager.)
        /// </summary>
        private void DetachMdiWindowManager()
        {
            object manager = typeof(Form).GetProperty("WindowManager", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this);
            if (manager == null) return;
            var events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
            var keys = typeof(Control).GetFields(BindingFlags.Static | BindingFlags.NonPublic)
                       .Concat(typeof(Form).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                       .Where(field => field.FieldType == typeof(object)).Select(field => field.GetValue(null));
            foreach (object key in keys)
                foreach (Delegate handler in events[key]?.GetInvocationList() ?? new Delegate[0])
                    if (handler.Target == manager) events.RemoveHandler(key, handler);
        }

        internal bool MaximisedInMdi()
        {
            return MdiParent != null && WindowState == FormWindowState.Maximized;
        }
    }
}
