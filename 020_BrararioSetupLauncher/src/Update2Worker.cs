/*
 * Starts Scripts\Update2.cmd elevated and hidden via cmd.exe, redirecting its output to
 * update2Cmd.log in the temp folder. It waits for the script to finish and then raises UpdateDone;
 * the exit code plays no part.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brarario.Setup.Launcher
{
    class Update2Worker
    {
        public event EventHandler UpdateDone;

        public void DoWork()
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            // Unescaping the URI path keeps folder names with spaces or other escaped characters
            // intact.
            var currentAssemblyInfo = new FileInfo(Uri.UnescapeDataString(uri.Path));

            string currentDir = currentAssemblyInfo.DirectoryName;  // Gets the current path              
            string relativePath = @"Scripts\Update2.cmd";
            string installCmdFilePath = Path.Combine(currentDir, relativePath);
            string logFilePath = Path.Combine(Path.GetTempPath(), @"update2Cmd.log");


            var installCmdFileInfo = new FileInfo(installCmdFilePath);
            // If the script is missing, DoWork returns silently without raising the event.
            if (installCmdFileInfo.Exists)
            {               
                var processStartInfo = new ProcessStartInfo
                {
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "cmd.exe",
                    Arguments = "/c \"" + installCmdFilePath + "\" > " + logFilePath
                };

                try
                {
                    // A declined elevation prompt or other start failure throws Win32Exception,
                    // which is caught, so UpdateDone is not raised.
                    using (Process process = Process.Start(processStartInfo))
                    {
                        // wait until installation is ready
                        process.WaitForExit();
                    }
                    // Raised synchronously on the thread that called DoWork, after the script has
                    // exited.
                    if (UpdateDone != null)
                        UpdateDone(this, EventArgs.Empty);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // Do nothing.
                }
            }
        }
    }
}
