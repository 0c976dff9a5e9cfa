using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// An MDI child with a page of its own in the main window's tab strip. The main window hands
    /// the pages out again in its own order (UpdateTabOrder), so a page is not tied to a form for
    /// good: each page's Tag names the form it stands for.
    /// </summary>
    public class TabbedMDIChild : Form
    {
        internal TabPage MyTabPage;
        /// <summary>
        /// Set on a restored window that was active when the IDE closed, to be selected once all
        /// windows are back.
        /// </summary>
        internal bool MakeActiveLater;

        internal void AddTabForMeTo(TabControl tabControl)
        {
            MyTabPage = new TabPage(Text) { Tag = this, ImageIndex = 0 };
            tabControl.TabPages.Add(MyTabPage);
        }

        /// <summary>
        /// Takes a page off the strip; which page does not matter, since the pages are handed out
        /// again afterwards.
        /// </summary>
        internal void RemoveMyTab()
        {
            if (MyTabPage == null) return;
            var tabControl = MyTabPage.Parent as TabControl;
            if (tabControl != null) tabControl.TabPages.Remove(MyTabPage);
            MyTabPage = null;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            var tabControl = MyTabPage?.Parent as TabControl;
            if (tabControl != null && tabControl.SelectedTab != MyTabPage) tabControl.SelectedTab = MyTabPage;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            var mdiParent = MdiParent as VenomIdeMDI;
            RemoveMyTab();
            base.OnFormClosed(e);
            // Once this form has left the MDI children, the remaining pages are handed out again.
            if (mdiParent != null && !mdiParent.IsDisposed)
                mdiParent.BeginInvoke((Action)mdiParent.UpdateTabOrder);
        }
    }
}
