/*
 * Runs Scripts\Update5.cmd elevated in a hidden cmd.exe, writes its output to update5Cmd.log under
 * the temp folder, and raises UpdateDone once the script has finished. The exit code is not
 * examined, so completion is reported whatever the script returned.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brarario.Setup.Launcher
{
    class Update5Worker
    {
        public event EventHandler UpdateDone;

        public void DoWork()
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            var currentAssemblyInfo = new FileInfo(Uri.UnescapeDataString(uri.Path));

            string currentDir = currentAssemblyInfo.DirectoryName;  // Gets the current path              
            string relativePath = @"Scripts\Update5.cmd";
            string installCmdFilePath = Path.Combine(currentDir, relativePath);
            string logFilePath = Path.Combine(Path.GetTempPath(), @"update5Cmd.log");

            var installCmdFileInfo = new FileInfo(installCmdFilePath);
            // If the script file is missing, no process starts and UpdateDone is not raised.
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
                    // "runas" asks for elevation. Declining it, or any other start failure, throws
                    // Win32Exception, which ends DoWork quietly without raising UpdateDone.
                    using (Process process = Process.Start(processStartInfo))
                    {
                        // wait until installation is ready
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
