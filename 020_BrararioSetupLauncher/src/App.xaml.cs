/*
 * Runs the whole launcher from the WPF Startup event. It opens a timestamped log in the temp
 * folder, reads the executable's version details, scans the arguments for a no-UI switch and
 * checks for administrator rights. It then stops on a UNC start path, stops on a no-UI run without
 * admin rights, and shows an update window when the Windows Update Agent library is older than a
 * fixed minimum. Otherwise it shows a splash window and runs the setup checks, then either shows
 * their results or starts the bootstrapper and waits on a named event for its window. Every exit
 * goes through Current.Shutdown, and the Exit handler closes the log.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using Brarario.Setup.Manager;
using Brarario.Setup.Launcher.Views;
using Brarario.Setup.Launcher.ViewModels;
using Brarario.Setup.Launcher.Resources;

namespace Brarario.Setup.Launcher
{
    public partial class SetupLauncher : Application
    {
        /// <summary>
        /// Stays null when the log file could not be opened, and Log then drops every message
        /// without error.
        /// </summary>
        private StreamWriter _logWriter;
        /// <summary>
        /// Holds all arguments joined by single spaces and trimmed. It stays empty when there are
        /// no arguments, and that selects the parameterless BootstrapLaunch constructor.
        /// </summary>
        private string _commandLine = string.Empty;	// Command Line Parameters
        private Brarario.Setup.Launcher.Views.Splash _splash;
        private bool _IsAdmin;
        private bool _ShowErrorWindow;
        private bool _ShowSplashWindow;
        private bool _ShowCheckResultWindow;
        private string _LauncherVersion;
        private string _ProductName;
        /// <summary>
        /// Starts as true and is cleared by any argument containing "/noui". When false, the splash
        /// and check windows are not shown and admin rights become mandatory.
        /// </summary>
        private bool _UIMode = true;

        public Brarario.Setup.Launcher.Views.Splash SplashWindow
        {
            get { return this._splash; }
            private set
            {
                this._splash = value;
            }
        }

        /// <summary>
        /// These setters write each assignment to the log before storing it, so they only leave a
        /// trace after StartLog has opened the writer.
        /// </summary>
        public bool IsAdmin
        {
            get { return this._IsAdmin; }
            private set
            {
                Log("Launcher Properties: Setting IsAdmin = " + value.ToString());
                this._IsAdmin = value;
            }
        }

        public bool ShowErrorWindow
        {
            get { return this._ShowErrorWindow; }
            private set
            {
                Log("Launcher Properties: Setting ShowErrorWindow = " + value.ToString());
                this._ShowErrorWindow = value;
            }
        }

        public bool ShowSplashWindow
        {
            get { return this._ShowSplashWindow; }
            private set
            {
                Log("Launcher Properties: Setting ShowSplashWindow = " + value.ToString());
                this._ShowSplashWindow = value;
            }
        }

        public bool ShowCheckResultWindow
        {
            get { return this._ShowCheckResultWindow; }
            private set
            {
                Log("Launcher Properties: Setting ShowCheckResultWindow = " + value.ToString());
                this._ShowCheckResultWindow = value;
            }
        }

        public string LauncherVersion
        {
            get { return this._LauncherVersion; }
            private set
            {
                Log("Launcher Properties: Setting LauncherVersion = " + value);
                this._LauncherVersion = value;
            }
        }

        public string ProductName
        {
            get { return this._ProductName; }
            private set
            {
                Log("Launcher Properties: Setting ProductName = " + value);
                this._ProductName = value;
            }
        }

        void ApplicationStartupHandler(object sender, StartupEventArgs e)
        {
            // Windows are opened and closed in turn here, with the splash closed before the check
            // window opens. With this mode the process ends only through explicit Current.Shutdown
            // calls, not when the last window closes.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Start Setup Launcher log
            StartLog();
            // StartLog must come first so these steps are logged. The argument scan must precede
            // the _UIMode tests below.
            GetAssemblyDetails();
            EvaluateCommandLineParameters(e);
            CheckAdminRights();

            Uri LocalPath = new Uri(Assembly.GetExecutingAssembly().CodeBase);

            // Beende Setup-Launcher, wenn er von UNC-Pfad ausgefuehrt wird.
            if (LocalPath.IsUnc)
            {
                Log("ERROR: Startet from UNC Path - Evvovik Setup Launcher can not be run from an UNC Location!");
                ErrorWindow errorWindow = new ErrorWindow();
                LaunchErrorViewModel errorViewModel = new LaunchErrorViewModel();
                errorViewModel.ProductText = ProductName;
                errorViewModel.ErrorText = SetupLauncherRes.STARTED_FROM_UNC_PATH;
                errorWindow.DataContext = errorViewModel;
                MainWindow = errorWindow;
                ShowErrorWindow = true;
                errorWindow.ShowDialog();
                Current.Shutdown(0);
                return;
            }
            // Only the pairing of no-UI mode with missing admin rights is rejected. A non-admin
            // run with UI continues.
            if (!_UIMode && !IsAdmin)
            {
                Log("ERROR: No administrator rights - Evvovik Setup Launcher must be executed as administrator if running without UI!");
                ErrorWindow errorWindow = new ErrorWindow();
                LaunchErrorViewModel errorViewModel = new LaunchErrorViewModel();
                errorViewModel.ProductText = ProductName;
                errorViewModel.ErrorText = SetupLauncherRes.NOUI_STARTED_WITHOUT_ADMIN_RIGHTS;
                errorWindow.DataContext = errorViewModel;
                MainWindow = errorWindow;
                ShowErrorWindow = true;
                errorWindow.ShowDialog();
                Current.Shutdown(0);
                return;
            }

            // The agent library is looked up in the system folder. When the file does not exist,
            // the whole version check is skipped and startup goes on.
            string wuaPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "wuaueng.dll");
            Version requiredWUAVersion = new Version("7.6.7601.23453");
            if (new FileInfo(wuaPath).Exists)
            {
                // Version compares part by part. For example, 7.6.7601.18000 is less than the
                // required 7.6.7601.23453 because only the last part differs and it is smaller.
                Version wuaVersion = new Version(FileVersionInfo.GetVersionInfo(wuaPath).ProductVersion);
                Log("INFO WUACheck: wuaVersion = " + wuaVersion);
                if (wuaVersion < requiredWUAVersion)
                {
                    Log("WARNING WUACheck: windows update agent is too old!");
                    WuaWindow wuaWindow = new WuaWindow();
                    // The view model receives the window itself, unlike the other view models
                    // here.
                    WuaWindowViewModel wuaViewModel = new WuaWindowViewModel(wuaWindow);
                    wuaViewModel.ProductText = ProductName;
                    wuaWindow.DataContext = wuaViewModel;
                    MainWindow = wuaWindow;
                    wuaWindow.ShowDialog();
                    // After the update window closes, the launcher always exits with code 0,
                    // whatever happened in that window.
                    Current.Shutdown(0);
                    return;
                }
            }

            // start splash screen
            SplashWindow = new Splash();
            // The splash becomes MainWindow even in no-UI mode, where it is created but never
            // shown.
            MainWindow = SplashWindow;
            if(_UIMode)
            {
                ShowSplashWindow = true;
                SplashWindow.Show();
            }

            // SetupChecks fills this view model during construction. The same object later becomes
            // the check window's DataContext.
            CheckResultViewModel checkResultViewModel = new CheckResultViewModel();
            checkResultViewModel.ProductText = ProductName;

            // Perform basic setup checks
            SetupChecks setupChecks = new SetupChecks(this, checkResultViewModel);

            // If setup checks failed, display the CheckWindow. Otherwise, proceed with bootstrapper execution. 
            if (setupChecks.CheckFailed)
            {
                // A pending patch install ends the launcher with code 0 in both the failed and the
                // passed branch, before anything else is shown.
                if (setupChecks.NeedPatchInstall)
                {
                    // NeedPatchInstall check failed, but WSIS or WOIS already up-to-date; exit Launcher.
                    Current.Shutdown(0);
                    return;
                }
                // The LicenseManagerSetupLaunch object is not kept, so everything it does happens
                // while it is constructed. The splash is closed before that.
                if (setupChecks.Is32bitOS)
                {
                    // if checks fail on 32 bit check if a valid license exists on the machine
                    SplashWindow.Close();
                    new LicenseManagerSetupLaunch(this);
                    Current.Shutdown(0);
                    return;
                }
                else
                {
                    CheckWindow checkWindow = new CheckWindow();
                    SplashWindow.Close();
                    MainWindow = checkWindow;
                    checkWindow.DataContext = checkResultViewModel;
                    if (_UIMode)
                    {
                        ShowCheckResultWindow = true;
                        // ShowDialog blocks until the user closes the check window, so the
                        // Minipack start below only happens after that.
                        checkWindow.ShowDialog();
                        if (setupChecks.IsWUAUpdateNeeded)
                        {
                            FileInfo localPath = new FileInfo(LocalPath.LocalPath);
                            string localDir = localPath.DirectoryName;
                            string Command = "Redist\\Windows Update Minipack.exe";
                            // A failed process start, such as a missing file, is only logged, and
                            // the launcher still exits.
                            try
                            {
                                Log("UpdateMinipackSetupLaunch: Launching Windows Update Minipack.exe");
                                Process.Start(new ProcessStartInfo() { FileName = Path.Combine(localDir, Command) });
                            }
                            catch
                            {
                                Log("UpdateMinipackSetupLaunch: No Windows Update Minipack.exe found");
                            }
                            Current.Shutdown(0);
                        }
                        Current.Shutdown(0);
                        return;
                    }
                    Current.Shutdown(0);
                    return;
                }
            }
            else
            {
                if (setupChecks.NeedPatchInstall)
                {
                    Current.Shutdown(0);
                    return;
                }

                // Setup-Check passed, try to launch Bootstrapper
                BootstrapLaunch bootstrapLaunchObject;

                // If no commandline parameters are present, call parameterless method for Bootstrapper launch
                if (string.IsNullOrEmpty(_commandLine))
                {
                    bootstrapLaunchObject = new BootstrapLaunch(this);
                } else {
                    bootstrapLaunchObject = new BootstrapLaunch(this, _commandLine);
                }
                if (bootstrapLaunchObject.BootstrapperLaunchDenied)
                {
                    Current.Shutdown(0);
                    return;
                }
                // No Bootstrapper to launch (Fehlertext wurde schon angezeigt) oder Test-Bootstrapper(/SILICENS:TESTMODE) wurde gestartet: SetupLauncher beenden
                if (bootstrapLaunchObject.noBootstrapperFound || bootstrapLaunchObject.TestBootstrapperFound)
                {
                    Current.Shutdown(0);
                    return;
                }
                // The splash stays open during this wait, which blocks the UI thread for up to 30
                // seconds before the final Shutdown.
                WaitForBootstrapperUI();
                // Beende Splash Window und Setup Launcher.
                Current.Shutdown(0);
            }
        }

        /// <summary>
        /// Runs after every Current.Shutdown call. All calls in this class pass 0, so that is the
        /// exit code logged.
        /// </summary>
        void ApplicationExitHandler(object sender, ExitEventArgs e)
        {
            if(_logWriter != null)
            {
                Log("Evvovik Setup Launcher exited with Exitcode = " + e.ApplicationExitCode);
                this._logWriter.Close();
            }

        }

        // Get Version and Product Name from executing assembly
        private void GetAssemblyDetails()
        {
            // Both values come from the executable's version resource. ProductName is reused as
            // the product text in every window.
            string exePath = Assembly.GetExecutingAssembly().Location;
            FileVersionInfo exeProperties = FileVersionInfo.GetVersionInfo(exePath);
            LauncherVersion = exeProperties.FileVersion;
            ProductName = exeProperties.ProductName;
            return;
        }

        private void CheckAdminRights()
        {
            // With User Account Control, a member of Administrators who starts the launcher
            // without elevation gets false here, because IsInRole checks the current token.
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            if(principal != null)
            {
                IsAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            } else
            {
                IsAdmin = false;
            }
        }

        // Warte maximal 30 Sekunden auf das Timeout des SiBootstrapperVisibility-Events (wird durch den Bootstrapper gesendet, sobald die Anzeige der Benutzeroberfläche beginnt)
        private void WaitForBootstrapperUI()
        {
            Log("WaitForBootstrapperUI: Waiting a maximum of 30000 milliseconds for bootstrapper UI to be visible.");
            EventWaitHandle BootstrapperVisibilityEvent = NamedEvents.OpenOrWait("SiBootstrapperVisibility", 30000);
            // A null result is logged as a timeout, and the caller proceeds straight to shutdown.
            if (BootstrapperVisibilityEvent == null)
            {
                Log("WaitForBootstrapperUI: Bootstrapper UI timeout reached.");
            }
            else
            {
                // WaitOne has no timeout here, so once the handle is obtained the launcher waits
                // until the event is set.
                BootstrapperVisibilityEvent.WaitOne();
                Log("WaitForBootstrapperUI: Bootstrapper UI started!");
                Log("WaitForBootstrapperUI: Closing EventWaitHandle");
                BootstrapperVisibilityEvent.Close();
            }
        }

        private void EvaluateCommandLineParameters(StartupEventArgs e)
        {
            if (e.Args.Length > 0)	// Es sind Parameter auf der Kommandozeile vorhanden
            {
                foreach (string CommandLineParam in e.Args)
                {
                    // The match is a case-insensitive substring test, so "/NOUI" or "/noui:1" also
                    // switch mode. The argument itself is still kept in _commandLine.
                    if (CommandLineParam.ToLowerInvariant().Contains("/noui"))
                    {
                        this._UIMode = false;
                        Log("EvaluateCommandLineParameters: Running in noUI mode!");
                    }
                    // Arguments are rejoined with spaces and their original quoting is lost. For
                    // example, the arguments "/noui" and "/log x" become "/noui /log x".
                    this._commandLine += CommandLineParam + " ";
                }
                this._commandLine = this._commandLine.Trim();
                Log("EvaluateCommandLineParameters: Command Line Parameters = " + this._commandLine);
            }
            else
            {
                Log("EvaluateCommandLineParameters: No Command Line Parameters present.");
            }
        }

        // Open Log File
        private void StartLog()
        {
            string tempPath = System.IO.Path.GetTempPath();
            DateTime now = DateTime.Now;
            // The timestamp has one-second resolution. Two launches in the same second target the
            // same file name, and the second either overwrites the first log or, while the first
            // is still open, fails and runs without a log.
            string filename = "EvvovikSetupLauncher_" + now.ToString("yyyyMMdd-HHmmss") + ".log";
            // GetTempPath returns a path ending in a separator, so plain concatenation yields a
            // valid file path.
            string logFilePath = tempPath + filename;
            try
            {
                this._logWriter = new StreamWriter(logFilePath);
                this._logWriter.WriteLine("Evvovik Setup Launcher Log started");
                this._logWriter.Flush();
            }
            catch
            {
                // After a failure the writer is cleared, so every later Log call becomes a no-op
                // instead of throwing.
                if (this._logWriter != null)
                {
                    this._logWriter.Close();
                    this._logWriter = null;
                }
            }
            return;
        }

        public void Log(string logMessage)
        {
            if (this._logWriter != null)
            {
                this._logWriter.WriteLine(logMessage);
                // Flushing after every line keeps the file complete up to the last message even if
                // the process ends abruptly.
                this._logWriter.Flush();
            }
        }
    }
}
