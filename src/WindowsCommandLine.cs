/*
 * Runs an external program with no window, either synchronously, capturing its standard output and
 * exit code, or without waiting. The Run overloads all funnel into the four-argument version,
 * passing null when there is no working directory and discarding output the caller did not ask
 * for. Any exception while starting or reading the process is rethrown as
 * WindowsCommandLineException, carrying the command, the arguments and the original message.
 */
using System;
using System.Diagnostics;

namespace VenomIDE2
{
    /// <summary>
    /// A wrapper class for executing shell commands
    /// </summary>
    public class WindowsCommandLine
    {
        internal static int Run(string command, string arguments)
        {
            string output;
            return Run(command, arguments, null, out output);
        }

        internal static int Run(string command, string arguments, string dir)
        {
            string output;
            return Run(command, arguments, dir, out output);
        }

        internal static int Run(string command, string arguments, out string output)
        {
            return Run(command, arguments, null, out output);
        }

        internal static int Run(string command, string arguments, string dir, out string output)
        {
            Process p = new Process();

            p.StartInfo.FileName = command;
            // Working directory is optopnal
            if (dir != null)
                p.StartInfo.WorkingDirectory = dir;


            if (arguments != null)
                p.StartInfo.Arguments = arguments;
            
            // Redirecting standard output requires UseShellExecute to be false.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.RedirectStandardOutput = true;



            int result = 0;
            try
            {
                p.Start();

                // Read the output
                output = p.StandardOutput.ReadToEnd();

                // Output has already been read to its end, so waiting here cannot stall on a full
                // output pipe; a nonzero exit code is returned, not thrown.
                p.WaitForExit();
                result = p.ExitCode;
                p.Close();
            }
            catch (Exception ex)
            {
                string error = string.Format("Exception in process {0} {1}:\r\n{2}",
                    command, arguments, ex.Message);
                throw new WindowsCommandLineException(error) ;
            }
            return result;
        }

        internal static void Start(string command, string arguments, string dir)
        {
            Process p = new Process();

            p.StartInfo.FileName = command;
            // Working directory is optopnal
            if (dir != null)
                p.StartInfo.WorkingDirectory = dir;

            if (arguments != null)
                p.StartInfo.Arguments = arguments;

            p.StartInfo.UseShellExecute = false;
            p.StartInfo.CreateNoWindow = true;
      

            try
            {
                p.Start();
             }
            catch (Exception ex)
            {
                string error = string.Format("Exception in process {0} {1}:\r\n{2}",
                    command, arguments, ex.Message);
                throw new WindowsCommandLineException(error);
            }
            // Disposing only releases this Process object; the launched program keeps running and
            // its exit is never awaited.
            p.Dispose();
        }
    }


    public class WindowsCommandLineException : Exception
    {
        internal WindowsCommandLineException( string msg) : base(msg)
        {
            
        }
    }
}
