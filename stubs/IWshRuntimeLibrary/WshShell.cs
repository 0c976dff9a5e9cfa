// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which this machine does
// not have: it reads the target path out of a Windows shortcut (.lnk) file itself.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    public class WshShortcut
    {
        public string TargetPath { get; private set; }

        internal WshShortcut(string pathLink)
        {
            TargetPath = ReadTarget(File.ReadAllBytes(pathLink));
        }

        /// <summary>
        /// Shell link layout: a 0x4C byte header whose flags say whether a target id list (skipped)
        /// and a link info block follow; the link info holds the local base path, a
        /// null-terminated ANSI string.
        /// </summary>
        private static string ReadTarget(byte[] link)
        {
            const int HasLinkTargetIdList = 0x01, HasLinkInfo = 0x02;
            int flags = BitConverter.ToInt32(link, 0x14);
            int at = 0x4C;
            if ((flags & HasLinkTargetIdList) != 0) at += 2 + BitConverter.ToUInt16(link, at);
            if ((flags & HasLinkInfo) == 0) return "";
            int localBasePathOffset = BitConverter.ToInt32(link, at + 16);
            int start = at + localBasePathOffset, end = start;
            while (link[end] != 0) end++;
            return Encoding.Default.GetString(link, start, end - start);
        }
    }
}
