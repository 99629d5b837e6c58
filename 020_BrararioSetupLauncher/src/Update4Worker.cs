/*
 * Runs Scripts\Update4.cmd with elevated rights in a hidden cmd.exe and logs its output to
 * update4Cmd.log in the temp folder. DoWork waits for the script synchronously, then raises
 * UpdateDone on the same thread whatever the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brarario.Setup.Launcher
{
    class Update4Worker
    {
        public event EventHandler UpdateDone;

        public void DoWork()
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            // The path is unescaped from the code base URI so that a launcher folder with spaces
            // still resolves.
            var currentAssemblyInfo = new FileInfo(Uri.UnescapeDataString(uri.Path));

            string currentDir = currentAssemblyInfo.DirectoryName;  // Gets the current path              
            string relativePath = @"Scripts\Update4.cmd";
            string installCmdFilePath = Path.Combine(currentDir, relativePath);
            string logFilePath = Path.Combine(Path.GetTempPath(), @"update4Cmd.log");

            var installCmdFileInfo = new FileInfo(installCmdFilePath);
            // Without the script nothing runs, and UpdateDone is not raised.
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
                    // A Win32Exception from the start, such as a declined elevation prompt, is
                    // caught, and DoWork returns without raising the event.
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
