using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// Window messages, the command line and the search for another running copy of the IDE.
    /// Off Windows (Mono on Linux) a message reaches only a window of this process.
    /// </summary>
    internal class WindowsNativeMethodsHelper
    {
        private const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        internal struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr User32SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Off Windows, Mono's own user32 stand-in takes the call and drops the message, so there the
        /// message is handed to the window's WndProc directly.
        /// </summary>
        internal static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix) return User32SendMessage(hWnd, msg, wParam, lParam);
            Control target = Control.FromHandle(hWnd);
            if (target == null) return IntPtr.Zero;
            object[] message = { Message.Create(hWnd, msg, wParam, lParam) };
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, message);
            return ((Message)message[0]).Result;
        }

        internal string[] CommandLineArgs()
        {
            return Environment.GetCommandLineArgs().Skip(1).ToArray();
        }

        /// <summary>
        /// Nonzero when another process of that name runs: its main window, or its process id where
        /// the system shows no window handles of other processes. Mono names the process of another
        /// program by its runtime (mono-sgen), so there the program is read from the command line.
        /// </summary>
        internal int FirstWindowHandleFromProcessName(string processName)
        {
            int me = Process.GetCurrentProcess().Id;
            var runtimes = new[] { "mono", "mono-sgen" }.SelectMany(Process.GetProcessesByName);
            foreach (Process process in Process.GetProcessesByName(processName).Concat(runtimes.Where(p => RunsProgram(p, processName))))
            {
                if (process.Id == me) continue;
                IntPtr window = process.MainWindowHandle;
                return window != IntPtr.Zero ? window.ToInt32() : process.Id;
            }
            return 0;
        }

        /// <summary>
        /// True when the runtime's process runs the named program, the first ".exe" on its command
        /// line ("mono VenomIDE2.exe" runs VenomIDE2).
        /// </summary>
        private static bool RunsProgram(Process runtime, string processName)
        {
            string commandLine;
            try
            {
                commandLine = File.ReadAllText("/proc/" + runtime.Id + "/cmdline");
            }
            catch (IOException)
            {
                return false;   // it has ended meanwhile
            }
            string program = commandLine.Split('\0').Skip(1).FirstOrDefault(arg => arg.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
            return program != null && Path.GetFileNameWithoutExtension(program).UncasedEquals(processName);
        }

        /// <summary>
        /// Hands a text (a file to open) to the first other copy's main window as WM_COPYDATA.
        /// </summary>
        internal void SendMsg(string processName, string text)
        {
            int window = FirstWindowHandleFromProcessName(processName);
            if (window == 0) return;
            var data = new COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = text.Length + 1, lpData = text };
            IntPtr pointer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            try
            {
                Marshal.StructureToPtr(data, pointer, false);
                SendMessage((IntPtr)window, WM_COPYDATA, IntPtr.Zero, pointer);
            }
            finally
            {
                Marshal.DestroyStructure(pointer, typeof(COPYDATASTRUCT));
                Marshal.FreeHGlobal(pointer);
            }
        }
    }
}
