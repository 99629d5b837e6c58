/*
 * Finds and starts the first installer bundle in the launcher's folder, checking the test bundle
 * first, then Bundle.exe, then cba.exe. The search runs inside the constructor, so the found flags
 * and BootstrapperLaunchDenied are already set when construction returns. The chosen bundle is
 * started without waiting for it, with the "runas" verb when the launcher is not already admin. A
 * refused elevation sets BootstrapperLaunchDenied instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brarario.Setup.Launcher
{
    internal class BootstrapLaunch
    {
        /// <summary>
        /// Supplies IsAdmin and logging. IsAdmin is read without a null check, so this must be
        /// non-null whenever a bundle file exists.
        /// </summary>
        private SetupLauncher _launcherApp;

        private bool _noBootstrapperFound;
        /// <summary>
        /// True only when none of the three files exist; it becomes false once any file is found,
        /// even if that launch is then denied.
        /// </summary>
        public bool noBootstrapperFound
        {
            get
            {
                return _noBootstrapperFound;
            }
            // Each private setter logs the new value before storing it, so the log traces which
            // branch the search took.
            private set
            {
                Log("BootstrapLaunch Properties: Setting noBootstrapperFound = " + value.ToString());
                _noBootstrapperFound = value;
            }
        }

        private bool _TestBootstrapperFound;
        /// <summary>
        /// True only when the test bundle was found and chosen.
        /// </summary>
        public bool TestBootstrapperFound
        {
            get
            {
                return _TestBootstrapperFound;
            }
            private set
            {
                Log("BootstrapLaunch Properties: Setting TestBootstrapperFound = " + value.ToString());
                _TestBootstrapperFound = value;
            }
        }

        private bool _bootstrapperLaunchDenied;
        /// <summary>
        /// Set when Process.Start throws Win32Exception, which is what a declined elevation prompt
        /// raises.
        /// </summary>
        public bool BootstrapperLaunchDenied
        {
            get
            {
                return _bootstrapperLaunchDenied;
            }
            private set
            {
                Log("BootstrapLaunch Properties: Setting BootstrapperLaunchDenied = " + value.ToString());
                _bootstrapperLaunchDenied = value;
            }
        }

        public BootstrapLaunch(SetupLauncher app)
        {
            _launcherApp = app;
            Log("BootstrapLaunch: Constructor(App app)");
            // Passes an empty command line, so the bundle starts with no arguments.
            this.ExecuteSetupBootstrapper(string.Empty);
        }

        public BootstrapLaunch(SetupLauncher app, string commandLine)
        {
            _launcherApp = app;
            Log("BootstrapLaunch: Constructor(App app, string commandLine)");
            // The command line is passed unchanged as the bundle's Arguments.
            this.ExecuteSetupBootstrapper(commandLine);
        }

        void ExecuteSetupBootstrapper(string commandLine)
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            var currentAssemblyInfo = new FileInfo(Uri.UnescapeDataString(uri.Path));

            string currentDir = currentAssemblyInfo.DirectoryName;  // Gets the current path
            
            // The test bundle takes priority; when it exists, the other bundles are never
            // considered.
            var testBootstrapPath = "EvvovikTestBundle.exe";
            var testBootstrapFilePath = Path.Combine(currentDir, testBootstrapPath);
            if (new FileInfo(testBootstrapFilePath).Exists)
            {
                noBootstrapperFound = false;
                TestBootstrapperFound = true;
                Log("BootstrapLaunch: Launching EvvovikTestBundle.exe with commandline = " + commandLine);

                var startInfo = new ProcessStartInfo
                {
                    FileName = testBootstrapFilePath,
                    Arguments = commandLine
                };
                // An admin launcher starts the bundle directly; otherwise "runas" requests
                // elevation.
                if (!_launcherApp.IsAdmin)
                    startInfo.Verb = "runas";       // needed on x86Net, after adding visible error for missing admin rights

                try
                {
                    Process.Start(startInfo);
                }                
                catch (System.ComponentModel.Win32Exception)
                {
                    BootstrapperLaunchDenied = true;
                    Log("BootstrapLaunch: ERROR - User denied administrator rights!");
                }
                // Returns after the first bundle found, whether or not its start succeeded.
                return;
            }

            var relativePath = "Bundle.exe";
            var installCmdFilePath = Path.Combine(currentDir, relativePath);
            if (new FileInfo(installCmdFilePath).Exists)
            {
                noBootstrapperFound = false;
                Log("BootstrapLaunch: Launching SiSetupBundle.exe with commandline = " + commandLine);

                var startInfo = new ProcessStartInfo
                {
                    FileName = installCmdFilePath,
                    Arguments = commandLine
                };
                if (!_launcherApp.IsAdmin)
                    startInfo.Verb = "runas";       // needed on x86Net, after adding visible error for missing admin rights

                try
                {
                    Process.Start(startInfo);
                }                
                catch (System.ComponentModel.Win32Exception)
                {
                    BootstrapperLaunchDenied = true;
                    Log("BootstrapLaunch: ERROR - User denied administrator rights!");
                }
                return;
            }

            // cba.exe is the last fallback; if it is missing too, noBootstrapperFound becomes
            // true.
            relativePath = "cba.exe";
            installCmdFilePath = Path.Combine(currentDir, relativePath);
            if (new FileInfo(installCmdFilePath).Exists)
            {
                noBootstrapperFound = false;
                Log("BootstrapLaunch: Launching cba.exe with commandline = " + commandLine);

                var startInfo = new ProcessStartInfo
                {
                    FileName = installCmdFilePath,
                    Arguments = commandLine
                };
                if (!_launcherApp.IsAdmin)
                    startInfo.Verb = "runas";       // needed on x86Net, after adding visible error for missing admin rights

                try
                {
                    Process.Start(startInfo);
                }                
                catch (System.ComponentModel.Win32Exception)
                {
                    BootstrapperLaunchDenied = true;
                    Log("BootstrapLaunch: ERROR - User denied administrator rights!");
                }
            }
            else
            {
                noBootstrapperFound = true;
            }
        }

        private void Log(string logMessage)
        {
            if (_launcherApp != null)
                _launcherApp.Log(logMessage);
        }
    }
}
