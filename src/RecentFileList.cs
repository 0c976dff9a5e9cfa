using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// Paths opened before, newest first, shown as the items of a menu; picking one opens it again.
    /// Kept in the settings as one path per line (ToString).
    /// </summary>
    internal class RecentFileList
    {
        private const int MaxCount = 10;
        private readonly List<string> paths;
        private readonly ToolStripMenuItem menu;
        private readonly Action<string> open;

        internal RecentFileList(ToolStripMenuItem menu, string stored, Action<string> open)
        {
            this.menu = menu;
            this.open = open;
            paths = (stored ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            FillMenu();
        }

        internal int Count { get { return paths.Count; } }

        internal void Add(string path)
        {
            paths.RemoveAll(p => p.UncasedEquals(path));
            paths.Insert(0, path);
            if (paths.Count > MaxCount) paths.RemoveAt(MaxCount);
            FillMenu();
        }

        private void FillMenu()
        {
            menu.DropDownItems.Clear();
            foreach (string path in paths)
            {
                string target = path;
                menu.DropDownItems.Add(path, null, (sender, e) => open(target));
            }
            menu.Enabled = paths.Count > 0;
        }

        public override string ToString()
        {
            return string.Join("\n", paths);
        }
    }
}
