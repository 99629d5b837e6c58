/*
 * Runs Scripts\Update1.cmd from the launcher's folder through an elevated, hidden cmd.exe,
 * redirecting its output to update1Cmd.log in the temp folder. DoWork blocks until the script
 * ends, then sets RebootRequired when the exit code is 1 and raises UpdateDone. Read the flag from
 * the handler or after DoWork returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brarario.Setup.Launcher
{
    internal class Update1Worker
    {
        public event EventHandler UpdateDone;
        /// <summary>
        /// Stays false unless the script exits with code 1, and it is never reset.
        /// </summary>
        public bool RebootRequired;

        public void DoWork()
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            // UnescapeDataString restores characters, such as spaces, that the code base URI
            // stores in escaped form like %20.
            var currentAssemblyInfo = new FileInfo(Uri.UnescapeDataString(uri.Path));

            string currentDir = currentAssemblyInfo.DirectoryName;  // Gets the current path              
            string relativePath = @"Scripts\Update1.cmd";
            string installCmdFilePath = Path.Combine(currentDir, relativePath);
            string logFilePath = Path.Combine(Path.GetTempPath(), @"update1Cmd.log");

            var installCmdFileInfo = new FileInfo(installCmdFilePath);
            // A missing script is skipped, and UpdateDone is not raised.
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
                    // Process.Start throws Win32Exception when the elevation prompt is declined or
                    // the start fails; that case is swallowed and UpdateDone is not raised.
                    using (Process process = Process.Start(processStartInfo))
                    {
                        // wait until installation is ready
                        process.WaitForExit();
                        if (process.ExitCode == 1)
                            RebootRequired = true;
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
