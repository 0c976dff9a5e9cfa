using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VenomIDE2
{
    /// <summary>
    /// Window messages, the command line and the search for another running copy of the IDE.
    /// Where user32 is not there (Mono on Linux), a message still reaches a window of this process.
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

        internal static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                return User32SendMessage(hWnd, msg, wParam, lParam);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                Control target = Control.FromHandle(hWnd);
                if (target == null) return IntPtr.Zero;
                object[] message = { Message.Create(hWnd, msg, wParam, lParam) };
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, message);
                return ((Message)message[0]).Result;
            }
        }

        internal string[] CommandLineArgs()
        {
            return Environment.GetCommandLineArgs().Skip(1).ToArray();
        }

        /// <summary>
        /// Nonzero when another process of that name runs: its main window, or its process id where
        /// the system shows no window handles of other processes.
        /// </summary>
        internal int FirstWindowHandleFromProcessName(string processName)
        {
            int me = Process.GetCurrentProcess().Id;
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                if (process.Id == me) continue;
                IntPtr window = process.MainWindowHandle;
                return window != IntPtr.Zero ? window.ToInt32() : process.Id;
            }
            return 0;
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
