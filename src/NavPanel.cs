using System;
using System.Windows.Forms;

namespace VenomIDE2
{
    public class NavPanel : DockableMdiForm
    {
        internal bool sourceMapNeedsUpdate;
        internal bool ErrorMapNeedsUpdate;
        internal bool LimitErrors;
        internal readonly BreadCrumbTrail BreadCrumbs = new BreadCrumbTrail();
        private TabControl tabs;
        private TabPage mapTab, errorTab;

        internal NavPanel(VenomIdeMDI parent)
        {
            DockableMdiFormInit(parent);
            Text = "Navigation";
            TopLevel = false;
            ControlBox = false;
            ShowIcon = false;
            mapTab = new TabPage("Map");
            errorTab = new TabPage("Errors");
            tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.AddRange(new[] { mapTab, errorTab });
            Controls.Add(tabs);
        }

        internal void SetToolTips(ToolTip toolTip) { mapTab.ToolTipText = "Symbol map"; errorTab.ToolTipText = "Syntax errors and warnings"; }
        internal void SelectMapTab() { tabs.SelectedTab = mapTab; }
        internal void SelectErrorTab() { tabs.SelectedTab = errorTab; }
        internal void Periodic1SecUpdate()
        {
            if (sourceMapNeedsUpdate) UpdateSourceMap(false);
            if (ErrorMapNeedsUpdate) UpdateErrorPanel();
        }
        internal void UpdateSourceMap(bool force) { throw new NotImplementedException("Navigation panel and window layout: symbol map, error list, breadcrumbs, docking views"); }
        internal void UpdateErrorPanel() { throw new NotImplementedException("Navigation panel and window layout: symbol map, error list, breadcrumbs, docking views"); }
        internal void AddBreadcrumb(EditorForm editForm, int position, EditorForm fromForm) { throw new NotImplementedException("Navigation panel and window layout: symbol map, error list, breadcrumbs, docking views"); }
    }
}
