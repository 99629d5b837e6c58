/*
 * Starts LicenseManager\Setup\LicenseManagerSetup.exe from the launcher's folder within the
 * constructor, without waiting for it to finish. Afterwards, NoLicenseManagerSetupFound tells the
 * caller whether the file was there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brarario.Setup.Launcher
{
    internal class LicenseManagerSetupLaunch
    {
        private SetupLauncher _launcherApp;

        private bool _noLicenseManagerSetupFound;
        /// <summary>
        /// Set on every run, false when the setup exe exists and true when it does not; the setter
        /// logs each value.
        /// </summary>
        public bool NoLicenseManagerSetupFound
        {
            get
            {
                return _noLicenseManagerSetupFound;
            }
            private set
            {
                Log("LicenseManagerSetupLaunch Properties: Setting NoLicenseManagerSetupFound = " + value.ToString());
                _noLicenseManagerSetupFound = value;
            }
        }

        public LicenseManagerSetupLaunch(SetupLauncher app)
        {
            _launcherApp = app;
            // The command line is always empty, so the setup runs with no arguments.
            this.ExecuteLicenseManagerSetup(string.Empty);
        }

        void ExecuteLicenseManagerSetup(string commandLine)
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            var currentAssemblyInfo = new FileInfo(Uri.UnescapeDataString(uri.Path));

            string currentDir = currentAssemblyInfo.DirectoryName;  // Gets the current path
            string relativePath = @"LicenseManager\Setup\LicenseManagerSetup.exe";
            var installCmdFilePath = Path.Combine(currentDir, relativePath);
            if (new FileInfo(installCmdFilePath).Exists)
            {
                NoLicenseManagerSetupFound = false;
                Log("LicenseManagerSetupLaunch: Launching LicenseManagerSetup.exe with commandline = " + commandLine);

                var startInfo = new ProcessStartInfo();
                // Elevation is requested only when the launcher lacks admin rights, and
                // _launcherApp must be non-null at this point.
                if (!_launcherApp.IsAdmin)
                    startInfo.Verb = "runas";       // needed on x86Net, after adding visible error for missing admin rights

                startInfo.FileName = installCmdFilePath;
                startInfo.Arguments = commandLine;

                // This call is not wrapped in a try, so a declined elevation prompt surfaces as a
                // Win32Exception thrown from the constructor to the caller.
                Process.Start(startInfo);                
            }
            else
            {
                NoLicenseManagerSetupFound = true;
                Log("LicenseManagerSetupLaunch: No LicenseManagerSetup.exe found");
            }
        }

        private void Log(string logMessage)
        {
            if (_launcherApp != null)
                _launcherApp.Log(logMessage);
        }
    }
}
