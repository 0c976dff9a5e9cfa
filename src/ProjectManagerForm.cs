using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// Lists the project's files in project order, as stored (relative to the project folder), and
    /// lets the user add, remove and reorder them. The changes are made on a copy of the list;
    /// FillProject hands them to the project once the user has chosen OK.
    /// </summary>
    internal class ProjectManagerForm : Form
    {
        private readonly VenomProject project;
        private readonly List<string> files;
        internal ListBox FilesListBox;

        internal ProjectManagerForm(VenomProject project)
        {
            this.project = project;
            files = new List<string>(project.ProjectFiles);
            Text = "Project manager - " + Path.GetFileNameWithoutExtension(project.ProjectFilePathName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(480, 300);
            var label = new Label { Text = "Files in " + project.ProjectFilePathName + ", in project order:", Location = new Point(12, 12), Size = new Size(456, 16), AutoEllipsis = true };
            FilesListBox = new ListBox { Location = new Point(12, 32), Size = new Size(360, 222), HorizontalScrollbar = true };
            var addButton = new Button { Text = "&Add...", Location = new Point(384, 32), Width = 84 };
            var removeButton = new Button { Text = "&Remove", Location = new Point(384, 64), Width = 84 };
            var upButton = new Button { Text = "Move &up", Location = new Point(384, 112), Width = 84 };
            var downButton = new Button { Text = "Move &down", Location = new Point(384, 144), Width = 84 };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(296, 266) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(384, 266), Width = 84 };
            addButton.Click += addButton_Click;
            removeButton.Click += removeButton_Click;
            upButton.Click += (sender, e) => MoveSelected(-1);
            downButton.Click += (sender, e) => MoveSelected(1);
            Controls.AddRange(new Control[] { label, FilesListBox, addButton, removeButton, upButton, downButton, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ShowFiles(0);
        }

        /// <summary>
        /// The edited list becomes the project's file list.
        /// </summary>
        internal void FillProject()
        {
            project.ProjectFiles.Clear();
            project.ProjectFiles.AddRange(files);
        }

        /// <summary>
        /// The file dialog starts in the project folder; the files picked are added at the end,
        /// relative to that folder.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            string[] filePathNames = project.venomIdeMDI.GeneralFileSelectDialogue(project.ProjectFilePathName, "Venom files|*.vnm|All Files (*.*)|*.*");
            if (filePathNames == null) return;
            foreach (string fpn in filePathNames) project.AddFileToSpecificList(fpn, files);
            ShowFiles(files.Count - 1);
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            int index = FilesListBox.SelectedIndex;
            if (index < 0) return;
            files.RemoveAt(index);
            ShowFiles(Math.Min(index, files.Count - 1));
        }

        /// <summary>
        /// Swaps the selected file with its neighbour above (-1) or below (+1).
        /// </summary>
        private void MoveSelected(int step)
        {
            int index = FilesListBox.SelectedIndex;
            int other = index + step;
            if (index < 0 || other < 0 || other >= files.Count) return;
            string file = files[index];
            files[index] = files[other];
            files[other] = file;
            ShowFiles(other);
        }

        private void ShowFiles(int selectedIndex)
        {
            FilesListBox.Items.Clear();
            foreach (string file in files) FilesListBox.Items.Add(file);
            if (selectedIndex >= 0 && selectedIndex < files.Count) FilesListBox.SelectedIndex = selectedIndex;
        }
    }
}
