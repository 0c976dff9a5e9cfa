using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VenomIDE2.Tests
{
    /// <summary>
    /// Projects, driven through the main window's Project menu handlers.
    /// </summary>
    public class ProjectTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// The main window, with its parser timer stopped until Finish: parser reports would take
        /// the answers meant for the project's questions.
        /// </summary>
        private static VenomIdeMDI Main
        {
            get
            {
                Ide.Run(() => ParserTimer.Stop());
                return Ide.Form;
            }
        }

        private static Timer ParserTimer
        {
            get { return (Timer)typeof(VenomIdeMDI).GetField("ParserTimer", Private).GetValue(Ide.Form); }
        }

        private static string Write(string relativePath, string text)
        {
            string path = Path.Combine(Ide.Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private static string XmlProject(string relativePath, string extra, params string[] files)
        {
            return Write(relativePath, "<?xml version=\"1.0\"?>\r\n<VenomProject>" + extra + "<ProjectFiles>" +
                string.Concat(files.Select(f => "<string>" + f + "</string>")) + "</ProjectFiles></VenomProject>\r\n");
        }

        private static void Call(string handler, params object[] arguments)
        {
            if (arguments.Length == 0) arguments = new object[] { null, EventArgs.Empty };
            MethodInfo method = typeof(VenomIdeMDI).GetMethod(handler, Private);
            Ide.Run(() => method.Invoke(Ide.Form, arguments));
        }

        /// <summary>
        /// Answers the open file dialog as the user would: the name typed, or the one offered.
        /// </summary>
        private static void PickFile(string fileName)
        {
            Form dialog = Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == "DialogForm");
            if (fileName != null) dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
            dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        }

        private static string[] Tabs(VenomIdeMDI main)
        {
            return Ide.Run(() => main.MdiTabControl.TabPages.Cast<TabPage>().Where(t => t.Tag is EditorForm).Select(t => t.Text).ToArray());
        }

        /// <summary>
        /// Closes the project and every file; nothing of them is left to parse.
        /// </summary>
        private static void Finish()
        {
            Ide.Run(() => Ide.Form.EditorForms.ForEach(ef => ef.SetSavePoint()));
            Call("Menu_Project_Close_Click");
            Call("Menu_File_Close_all_Click");
            Ide.Run(() =>
            {
                Ide.Form.ParsingNeeded = false;
                Ide.Form.ParseNewlyOpenedProject = false;
                ParserTimer.Start();
            });
        }

        [Fact]
        public void NewProjectFromTheCurrentFileIsWrittenBesideIt()
        {
            VenomIdeMDI main = Main;
            Ide.Messages.Clear();
            Call("Menu_File_New_Click");
            Call("createNewProjectFromCurrentFileToolStripMenuItem_Click");
            Assert.StartsWith("The current document has not been saved", Ide.Messages.Single());
            Assert.False(Ide.Run(() => main.project.IsOpen));
            Finish();

            string code = Write("create/main.vnm", "To Main\r\nEnd\r\n");
            Call("OpenListOfFiles", (object)new[] { code });
            Ide.Answer<Form>(dialog => PickFile(null));
            Ide.Answer("No");
            Call("createNewProjectFromCurrentFileToolStripMenuItem_Click");
            string project = Path.Combine(Ide.Folder, "create", "main.vpj");
            Assert.Equal(project, Ide.Run(() => main.project.ProjectFilePathName));
            Assert.StartsWith("VenomIDE - Project: main", Ide.Run(() => main.Text));
            Assert.Contains("<string>main.vnm</string>", File.ReadAllText(project));
            Assert.Equal(1, Ide.Run(() => main.EditorForms.Single().ProjectOrder));
            Assert.StartsWith(project, Ide.Run(() => main.RecentProjects.ToString()));
            // The new project notices a change made outside.
            File.SetLastWriteTime(project, DateTime.Now.AddSeconds(5));
            Assert.True(Ide.Run(() => main.project.IsExternallyModified()));
            Ide.Run(() => main.project.CloseProjectOnly());
            Finish();
        }
    }
}
