using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: VenomIDE2.Tests.FreshIde]

namespace VenomIDE2.Tests
{
    /// <summary>
    /// Each test starts with no IDE running and nothing saved by an earlier test (settings, window
    /// layout, recent files, target), as on a new machine.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class FreshIdeAttribute : BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            Ide.Close();
            Properties.Settings.Default.Reset();
        }
    }

    /// <summary>
    /// The IDE started as Program starts it, on a UI thread of its own, in a working folder and
    /// settings store of its own. Tests run code on that thread and answer the dialogs it raises.
    /// </summary>
    public static class Ide
    {
        private static readonly object gate = new object();
        private static VenomIdeMDI form;
        private static Thread uiThread;
        private static readonly Queue<Func<Form, bool>> answers = new Queue<Func<Form, bool>>();
        /// <summary>
        /// Pool threads running work that the IDE's UI thread started: its context flows to them.
        /// The terminal's receive worker never ends (one per run of the program), and every test
        /// starts an IDE of its own; Mono's pool adds threads slowly once its own are taken, so
        /// workers left by a closed IDE are ended, or the parser's and the terminal's wait.
        /// </summary>
        private static readonly HashSet<Thread> ideWork = new HashSet<Thread>();
        private static readonly AsyncLocal<object> ideContext = new AsyncLocal<object>(change =>
        {
            if (!change.ThreadContextChanged) return;
            lock (ideWork)
                if (change.CurrentValue != null) ideWork.Add(Thread.CurrentThread);
                else ideWork.Remove(Thread.CurrentThread);
        });
        /// <summary>
        /// Texts of the message boxes shown, in order.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();
        public static readonly string Folder;
        /// <summary>
        /// What the next start is given on its command line, as VenomIdeInvokationData reads it.
        /// </summary>
        internal static Action<VenomIdeInvokationData> Invocation;

        static Ide()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Folder = Path.Combine(Path.GetTempPath(), "venomide-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            foreach (string data in new[] { "VenomNativeNames.txt", "Venom1Keywords.ini" })
                File.Copy(Path.Combine(bin, data), Path.Combine(Folder, data));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "settings"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "settings"));
            Directory.SetCurrentDirectory(Folder);
            // Closed on its own thread before the test domain goes: left to the finalizers, the
            // window's disposal lays out its controls on the finalizer thread, which Mono fails.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Close();
        }

        internal static VenomIdeMDI Form
        {
            get
            {
                lock (gate)
                {
                    if (form == null || form.IsDisposed) Start();
                    return form;
                }
            }
        }

        private static void Start()
        {
            var started = new ManualResetEvent(false);
            Exception failure = null;
            uiThread = new Thread(() =>
            {
                try
                {
                    // Mono's WindowsFormsSynchronizationContext posts (await continuations, worker
                    // completions) through one static control made on the first UI thread; each IDE
                    // here has a UI thread of its own, so the control is made anew on it.
                    ideContext.Value = new object();
                    var invoker = new Control();
                    invoker.CreateControl();
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(WindowsFormsSynchronizationContext).TypeHandle);
                    typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, invoker);
                    // Made without its constructor: the test runner's own arguments are not files
                    // for the IDE, and copies of the IDE running on the machine do not make it secondary.
                    var invokationData = (VenomIdeInvokationData)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(VenomIdeInvokationData));
                    invokationData.FilePathNames = new List<string>();
                    Invocation?.Invoke(invokationData);
                    Invocation = null;
                    form = new VenomIdeMDI(invokationData);
                    var watcher = new System.Windows.Forms.Timer { Interval = 50 };
                    watcher.Tick += (s, e) => AnswerDialogs();
                    watcher.Start();
                    form.Shown += (s, e) => started.Set();
                    Application.Run(form);
                    watcher.Dispose();
                }
                catch (Exception e)
                {
                    failure = e;
                    started.Set();
                }
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            Assert.True(started.WaitOne(30000), "the main window did not open");
            if (failure != null) throw new Exception("start failed", failure);
        }

        /// <summary>
        /// Closes the main window as the user would (settings are saved) and waits for it to go.
        /// </summary>
        internal static void Close()
        {
            lock (gate)
            {
                if (form == null || form.IsDisposed) return;
                // Mono ignores closing a window that a modal dialog disables, and a dialog just
                // answered disables it until its loop ends: asked again until it goes.
                VenomIdeMDI closing = form;
                DateTime end = DateTime.Now.AddSeconds(30);
                do
                {
                    try { closing.BeginInvoke((Action)(() => closing.Close())); }
                    catch (InvalidOperationException) { }
                    Assert.True(DateTime.Now < end, "the main window did not close");
                }
                while (!uiThread.Join(500));
                form = null;
                lock (ideWork)
                {
                    foreach (Thread worker in ideWork) worker.Abort();
                    ideWork.Clear();
                }
            }
        }

        internal static void Run(Action action)
        {
            Exception failure = null;
            Form.Invoke((Action)(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
            }));
            if (failure != null) throw new TargetInvocationException(failure);
        }

        internal static T Run<T>(Func<T> function)
        {
            T result = default(T);
            Run(() => { result = function(); });
            return result;
        }

        internal static System.Windows.Forms.Timer ParserTimer => (System.Windows.Forms.Timer)typeof(VenomIdeMDI).GetField("ParserTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);

        /// <summary>
        /// The main window with its parser timer stopped until Resume: the parser's reports would
        /// take the answers meant for the questions a test is about.
        /// </summary>
        internal static VenomIdeMDI Quiet
        {
            get
            {
                Run(() => ParserTimer.Stop());
                return Form;
            }
        }

        /// <summary>
        /// Nothing of the test's files is left to parse, and the parser timer runs again.
        /// </summary>
        internal static void Resume()
        {
            Run(() =>
            {
                Form.ParsingNeeded = false;
                ParserTimer.Start();
            });
        }

        /// <summary>
        /// Runs a handler (or other private method) of the main window on the UI thread; a handler
        /// is given no sender and empty event arguments.
        /// </summary>
        internal static void Menu(string handler, params object[] arguments)
        {
            if (arguments.Length == 0) arguments = new object[] { null, EventArgs.Empty };
            MethodInfo method = typeof(VenomIdeMDI).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
            Run(() => method.Invoke(Form, arguments));
        }

        /// <summary>
        /// Writes a file below the test folder, making its folders; gives its full path.
        /// </summary>
        internal static string Write(string relativePath, string text)
        {
            string path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Opens the file as the Open dialog hands over the files the user picked; gives its editor.
        /// </summary>
        internal static EditorForm Open(string path)
        {
            Menu("OpenListOfFiles", (object)new[] { path });
            return Run(() => Form.EditFormFromPath(path));
        }

        /// <summary>
        /// Runs on the UI thread without waiting: for actions that open a modal dialog.
        /// </summary>
        internal static IAsyncResult Start(Action action)
        {
            return Form.BeginInvoke(action);
        }

        /// <summary>
        /// Waits while the UI thread goes on, until the condition (checked on the UI thread) holds.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, int milliseconds = 10000, string what = "condition")
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The next message box is answered with this button (its text, as "Yes" or "OK").
        /// </summary>
        internal static void Answer(string button)
        {
            lock (answers)
                answers.Enqueue(f => f.GetType().Name == "MessageBoxForm" && Click(f, button));
        }

        /// <summary>
        /// The next modal dialog of this type is handed to the action (which closes it).
        /// </summary>
        internal static void Answer<T>(Action<T> handle) where T : Form
        {
            lock (answers)
                answers.Enqueue(f =>
                {
                    if (!(f is T)) return false;
                    handle((T)f);
                    return true;
                });
        }

        internal static int PendingAnswers
        {
            get { lock (answers) return answers.Count; }
        }

        private static void AnswerDialogs()
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!dialog.Modal || !dialog.Visible) continue;
                bool isMessageBox = dialog.GetType().Name == "MessageBoxForm";
                if (isMessageBox)
                    Messages.Add((string)dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
                Func<Form, bool> answer = null;
                lock (answers)
                    if (answers.Count > 0) answer = answers.Dequeue();
                if (answer != null && answer(dialog)) continue;
                // Not what the test expected: closed so that the test fails on its checks, not hangs.
                if (isMessageBox && !new[] { "OK", "No", "Cancel" }.Any(b => Click(dialog, b))) dialog.Close();
                if (!isMessageBox) dialog.Close();
            }
        }

        private static bool Click(Form dialog, string button)
        {
            Button target = dialog.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == button);
            if (target == null) return false;
            target.PerformClick();
            return true;
        }
    }
}
