/*
 * Runs the PrepareHardware.exe redistributable from the launcher's folder, waits for it to finish,
 * and chooses the next step from its exit code. All of this happens inside the constructor, so
 * creating a PrepareHardwareSetupLaunch is the whole call. Exit code 3010 registers the launcher
 * to run again at the next logon through RunOnce. Exit code 0 goes straight on to BootstrapLaunch,
 * and any other code is only logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace Brarario.Setup.Launcher
{
    internal class PrepareHardwareSetupLaunch
    {
        /// <summary>
        /// Used here only for logging and passed on to BootstrapLaunch; when it is null, logging is
        /// silently skipped.
        /// </summary>
        private SetupLauncher _launcherApp;

        public PrepareHardwareSetupLaunch(SetupLauncher app)
        {
            _launcherApp = app;
            ExecutePrepareHardwareSetup(string.Empty);
        }

        void ExecutePrepareHardwareSetup(string commandLine)
        {
            // Uri.LocalPath turns the file: code base into a plain Windows path, and that path is
            // also the value written to RunOnce.
            Uri codeBase = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            string localPath = codeBase.LocalPath;

            var currentAssemblyInfo = new FileInfo(localPath);
            string currentDir = currentAssemblyInfo.DirectoryName;  // Gets the current path              

            string relativePath = @"Redist\PrepareHardware.exe";
            try
            {

                var installCmdFilePath = Path.Combine(currentDir, relativePath);
                var installCmdFileInfo = new FileInfo(installCmdFilePath);
                // One retry after two seconds covers an exe that is not yet visible at the first
                // check; after that, a missing file is only logged.
                if (!installCmdFileInfo.Exists)
                {
                    Thread.Sleep(2000);
                    installCmdFileInfo = new FileInfo(installCmdFilePath);
                }
                
                if (installCmdFileInfo.Exists)
                {
                    Log("PrepareHardwareSetupLaunch: Launching PrepareHardware.exe with commandline = " + commandLine);

                    var startInfo = new ProcessStartInfo
                    {
                        FileName = installCmdFilePath,
                        Arguments = commandLine
                    };

                    using (Process process = Process.Start(startInfo))
                    {
                    // wait until installation is ready
                    process.WaitForExit();

                    Log("PrepareHardwareSetupLaunch: PrepareHardware.exe exit code = " + process.ExitCode);
                    // The code treats 3010 as a reboot request: the launcher's own exe path goes
                    // into the current user's RunOnce key, so the launcher starts once after the
                    // next logon.
                    if (process.ExitCode == 3010)
                    {                        
                        Log("PrepareHardwareSetupLaunch: Reboot needed! - Creating RunOnce Entry");

                        // Turns any forward slashes into backslashes, so the registry value holds
                        // a Windows-style path.
                        string path = localPath.Replace('/', '\\');
                        string runOnceRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
                        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(runOnceRegPath, true))
                        {
                            key.SetValue("EvvovikSetupLauncher", path);
                        }
                    }
                    if (process.ExitCode == 0)
                    {                        
                        Log("PrepareHardwareSetupLaunch: No Reboot needed! - Launching Bootstrapper");

                        // BootstrapLaunch finds and starts the bundle in its constructor, so the
                        // instance does not need to be kept.
                        var bootstrapLaunch = new BootstrapLaunch(_launcherApp);                        
                    }
                    }
                }
                else
                {
                    Log("PrepareHardwareSetupLaunch: No PrepareHardware.exe found");
                }

            }

            catch (Exception ex)
            {
                // Any failure, such as a failed start or a failed registry write, is logged and
                // swallowed, so the caller gets no signal.
                Log("PrepareHardwareSetupLaunch: Exception = " + ex.Message);
            }
        }

        private void Log(string logMessage)
        {
            if (_launcherApp != null)
                _launcherApp.Log(logMessage);
        }
    }
}
