/*
 * Executes Scripts\Update3.cmd from the launcher's folder through cmd.exe, elevated and with no
 * visible window. Its output goes to update3Cmd.log in the temp folder, and UpdateDone is
 * signalled after the script ends. The script's exit code is never read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brarario.Setup.Launcher
{
    class Update3Worker
    {
        public event EventHandler UpdateDone;

        public void DoWork()
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            var currentAssemblyInfo = new FileInfo(Uri.UnescapeDataString(uri.Path));

            string currentDir = currentAssemblyInfo.DirectoryName;  // Gets the current path              
            string relativePath = @"Scripts\Update3.cmd";
            string installCmdFilePath = Path.Combine(currentDir, relativePath);
            string logFilePath = Path.Combine(Path.GetTempPath(), @"update3Cmd.log");

            var installCmdFileInfo = new FileInfo(installCmdFilePath);
            // When the script is absent, DoWork returns at once and no event fires.
            if (installCmdFileInfo.Exists)
            {
                var processStartInfo = new ProcessStartInfo
                {
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "cmd.exe",
                    Arguments = "/c \"" + installCmdFilePath + "\" > " + logFilePath
                };

                // Failures to start, including a refused elevation prompt, throw Win32Exception;
                // these are ignored and UpdateDone is not raised.
                try
                {
                    using (Process process = Process.Start(processStartInfo))
                    {
                        // Blocks the calling thread for the whole time the script runs.
                        process.WaitForExit();
                    }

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
