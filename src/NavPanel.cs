using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// The navigation panel: a map of the parsed files' symbols, the list of syntax errors and
    /// warnings, and the trail of places jumped between (breadcrumbs) with Back and Forward. Each
    /// jump it makes, and each jump made elsewhere through AddBreadcrumb, leaves a crumb.
    /// </summary>
    public partial class NavPanel : DockableMdiForm
    {
        /// <summary>
        /// Set after each parse; the map is built again when it can be seen (Periodic1SecUpdate),
        /// or when its tab is brought up.
        /// </summary>
        internal bool sourceMapNeedsUpdate;
        internal bool ErrorMapNeedsUpdate;
        /// <summary>
        /// Set after each parse: the error list then shows only the first MaxErrorsShown, and a
        /// last line that shows the whole list when clicked.
        /// </summary>
        internal bool LimitErrors;
        internal readonly BreadCrumbTrail BreadCrumbs = new BreadCrumbTrail();

        private const int MaxErrorsShown = 100;
        /// <summary>
        /// A place jumped from that lies within this many lines of the current crumb is taken to
        /// be that crumb, so small moves around a place do not fill the trail.
        /// </summary>
        private const int SimilarLines = 5;
        /// <summary>
        /// Set while the trail list is filled, so that selecting the current crumb there is no
        /// jump.
        /// </summary>
        private bool showingTrail;

        internal NavPanel(VenomIdeMDI parent)
        {
            InitializeComponent();
            DockableMdiFormInit(parent);
            TopLevel = false;
        }

        internal void SetToolTips(ToolTip toolTip)
        {
            toolTip.SetToolTip(BackButton, "Back to the place before");
            toolTip.SetToolTip(ForwardButton, "Forward to the place gone back from");
            toolTip.SetToolTip(BaseButton, "Back to the start of the trail");
            toolTip.SetToolTip(ClearTrailButton, "Forget the trail behind the current place");
            mapTab.ToolTipText = "Symbol map";
            errorTab.ToolTipText = "Syntax errors and warnings";
            trailTab.ToolTipText = "Places visited";
        }

        internal void SelectMapTab() { tabs.SelectedTab = mapTab; }
        internal void SelectErrorTab() { tabs.SelectedTab = errorTab; }

        internal void Periodic1SecUpdate()
        {
            if (sourceMapNeedsUpdate) UpdateSourceMap(false);
            if (ErrorMapNeedsUpdate) UpdateErrorPanel();
            // Edits and closed editors change the trail without telling the panel.
            UpdateTrail();
        }

        private void tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabs.SelectedTab == mapTab && sourceMapNeedsUpdate) UpdateSourceMap(true);
        }

        #region Symbol map

        /// <summary>
        /// Builds the map from the last parse: a node for each parsed file, under it its classes
        /// (holding their members and methods), procedures, arrays, text blocks and macros, each
        /// list sorted by its text. Nodes open before stay open. Unless forced, a map out of sight
        /// waits; nothing is read while a parse runs.
        /// </summary>
        internal void UpdateSourceMap(bool force)
        {
            if (!force && !(Visible && tabs.SelectedTab == mapTab)) return;
            VenomParser parser = venomIdeMDI.venomParser;
            if (!parser.SymbolDbValid) return;
            sourceMapNeedsUpdate = false;

            var known = new HashSet<string>();
            var expanded = new HashSet<string>();
            NoteNodeStates(mapTreeView.Nodes, known, expanded);
            string selected = mapTreeView.SelectedNode?.FullPath;
            string top = mapTreeView.TopNode?.FullPath;

            mapTreeView.SuspendDrawing();
            mapTreeView.Nodes.Clear();
            foreach (SourceCode sourceCode in parser.Lex.UserSymbolList.Select(sr => sr.SourceCode).Distinct())
            {
                var fileNode = new TreeNode(sourceCode.FilePathNameInProjectOrNew(venomIdeMDI.project)) { Tag = sourceCode };
                AddMapNodes(fileNode.Nodes, SymbolMap(sourceCode));
                mapTreeView.Nodes.Add(fileNode);
            }
            RestoreNodeStates(mapTreeView.Nodes, known, expanded);
            mapTreeView.ResumeDrawing();

            TreeNode topNode = FindNode(mapTreeView.Nodes, top);
            if (topNode != null) mapTreeView.TopNode = topNode;
            mapTreeView.SelectedNode = FindNode(mapTreeView.Nodes, selected);
        }

        /// <summary>
        /// The file's map entries as a tree: members and methods under their class, the rest at
        /// the top, each list sorted (SymbolMapNode.CompareTo).
        /// </summary>
        private static SymbolMapNode SymbolMap(SourceCode sourceCode)
        {
            var root = new SymbolMapNode();
            var nodes = sourceCode.NavigationNodeList().Select(nn => new SymbolMapNode(nn)).ToList();
            var classes = nodes.Where(n => n.NavNode.SymbolRef.UsedAs == SymbolUsedAs.Class).ToDictionary(n => n.NavNode.SymbolRef);
            foreach (SymbolMapNode node in nodes)
            {
                SymbolMapNode parent;
                SymbolReference scope = node.NavNode.SymbolRef.Scope;
                if (scope == null || !classes.TryGetValue(scope, out parent)) parent = root;
                parent.Nodes.Add(node);
            }
            root.Nodes.Sort();
            foreach (SymbolMapNode classNode in classes.Values) classNode.Nodes.Sort();
            return root;
        }

        private static void AddMapNodes(TreeNodeCollection treeNodes, SymbolMapNode mapNode)
        {
            foreach (SymbolMapNode child in mapNode.Nodes)
            {
                var treeNode = new TreeNode(child.NavNode.Text) { Tag = child.NavNode };
                AddMapNodes(treeNode.Nodes, child);
                treeNodes.Add(treeNode);
            }
        }

        private static void NoteNodeStates(TreeNodeCollection nodes, HashSet<string> known, HashSet<string> expanded)
        {
            foreach (TreeNode node in nodes)
            {
                known.Add(node.FullPath);
                if (node.IsExpanded) expanded.Add(node.FullPath);
                NoteNodeStates(node.Nodes, known, expanded);
            }
        }

        /// <summary>
        /// A node shown before is opened as it was; a new file is opened, a new class is not.
        /// </summary>
        private static void RestoreNodeStates(TreeNodeCollection nodes, HashSet<string> known, HashSet<string> expanded)
        {
            foreach (TreeNode node in nodes)
            {
                RestoreNodeStates(node.Nodes, known, expanded);
                if (known.Contains(node.FullPath) ? expanded.Contains(node.FullPath) : node.Tag is SourceCode) node.Expand();
            }
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, string fullPath)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.FullPath == fullPath) return node;
                TreeNode found = FindNode(node.Nodes, fullPath);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// A click on a symbol's text (not on its expand box) goes to the symbol, opening its file
        /// if need be.
        /// </summary>
        private void mapTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var navNode = e.Node.Tag as NavigationNode;
            if (navNode == null || !e.Node.Bounds.Contains(e.Location)) return;
            SymbolReference symbol = navNode.SymbolRef;
            EditorForm fromForm = venomIdeMDI.ActiveEditForm;
            EditorForm editForm = symbol.SourceCode.OpenForEditing();
            if (editForm == null || editForm.IsDisposed) return;
            AddBreadcrumb(editForm, symbol.Position, fromForm);
            editForm.NavigateTo(symbol.Position);
        }

        #endregion

        #region Error list

        /// <summary>
        /// Lists the errors and warnings of the last parse, in file and line order, with the file
        /// each is in. Nothing is read while a parse runs.
        /// </summary>
        internal void UpdateErrorPanel()
        {
            VenomParser parser = venomIdeMDI.venomParser;
            if (!parser.SymbolDbValid) return;
            ErrorMapNeedsUpdate = false;

            List<SyntaxErrorClass> errors = parser.Lex.SyntaxErrorList;
            int shown = LimitErrors ? Math.Min(errors.Count, MaxErrorsShown) : errors.Count;
            errorListView.BeginUpdate();
            errorListView.Items.Clear();
            foreach (SyntaxErrorClass error in errors.Take(shown))
            {
                string file = error.Token.SourceCode.FilePathNameInProjectOrNew(venomIdeMDI.project);
                errorListView.Items.Add(new ListViewItem(new[] { file, error.ToString() }) { Tag = error });
            }
            if (shown < errors.Count)
                errorListView.Items.Add(new ListViewItem(new[] { "", "... " + (errors.Count - shown) + " more: click to show all" }));
            errorListView.EndUpdate();
        }

        /// <summary>
        /// A click on an error goes to its line, opening its file if need be; a click on the last
        /// line of a shortened list shows the whole list.
        /// </summary>
        private void errorListView_Click(object sender, EventArgs e)
        {
            if (errorListView.SelectedItems.Count == 0) return;
            var error = errorListView.SelectedItems[0].Tag as SyntaxErrorClass;
            if (error == null)
            {
                LimitErrors = false;
                UpdateErrorPanel();
                return;
            }
            int line = error.Token.LineNumber;
            EditorForm fromForm = venomIdeMDI.ActiveEditForm;
            EditorForm editForm = error.Token.SourceCode.OpenForEditing();
            if (editForm == null || editForm.IsDisposed) return;
            AddBreadcrumb(editForm, editForm.Editor.Lines[line - 1].Position, fromForm);
            editForm.GoToLineAndHighlight(new ErrorInformation(line, line));
        }

        #endregion

        #region Breadcrumbs

        /// <summary>
        /// Called before a jump: the caret of the editor jumped from (if any) is left as a crumb,
        /// unless it is near the current crumb, then the place jumped to.
        /// </summary>
        internal void AddBreadcrumb(EditorForm editForm, int position, EditorForm fromForm)
        {
            if (fromForm != null)
            {
                var from = new BreadCrumb(fromForm, fromForm.Editor.CurrentPosition);
                if (!from.SameFileAndSimilarLineAs(BreadCrumbs.CurrentBreadCrumb, SimilarLines))
                    BreadCrumbs.Add(fromForm, from.Position);
            }
            BreadCrumbs.Add(editForm, position);
            UpdateTrail();
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            BreadCrumbs.Back();
            GoToCurrentCrumb();
        }

        private void ForwardButton_Click(object sender, EventArgs e)
        {
            BreadCrumbs.Forward();
            GoToCurrentCrumb();
        }

        private void BaseButton_Click(object sender, EventArgs e)
        {
            BreadCrumbs.BackToBase();
            GoToCurrentCrumb();
        }

        private void ClearTrailButton_Click(object sender, EventArgs e)
        {
            BreadCrumbs.RemoveTrailBehind();
            UpdateTrail();
        }

        /// <summary>
        /// Picking a crumb in the trail list winds the trail to it and goes there.
        /// </summary>
        private void trailListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var crumb = trailListBox.SelectedItem as BreadCrumb;
            if (showingTrail || crumb == null) return;
            BreadCrumbs.WindTo(crumb);
            GoToCurrentCrumb();
        }

        private void GoToCurrentCrumb()
        {
            BreadCrumb crumb = BreadCrumbs.CurrentBreadCrumb;
            if (crumb != null) crumb.Goto();
            UpdateTrail();
        }

        /// <summary>
        /// Shows the trail in visiting order with the current crumb selected, and which way the
        /// buttons can go. The list is filled again only when its crumbs changed; otherwise their
        /// texts are redrawn.
        /// </summary>
        private void UpdateTrail()
        {
            BreadCrumb current;
            List<BreadCrumb> trail = BreadCrumbs.WholeTrail(out current);
            BackButton.Enabled = BaseButton.Enabled = ClearTrailButton.Enabled = BreadCrumbs.CanGoBack;
            ForwardButton.Enabled = BreadCrumbs.CanGoForward;
            if (trail.SequenceEqual(trailListBox.Items.Cast<BreadCrumb>()) && trailListBox.SelectedItem == current)
            {
                trailListBox.Invalidate();
                return;
            }
            showingTrail = true;
            trailListBox.BeginUpdate();
            trailListBox.Items.Clear();
            trailListBox.Items.AddRange(trail.ToArray());
            trailListBox.SelectedItem = current;
            trailListBox.EndUpdate();
            showingTrail = false;
        }

        #endregion
    }
}
