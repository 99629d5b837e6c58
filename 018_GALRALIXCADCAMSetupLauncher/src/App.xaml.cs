using GALRALIX.CADCAM.Setup.Launcher.Enums;
using GALRALIX.CADCAM.Setup.Launcher.Viewmodels;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace GALRALIX.CADCAM.Setup.Launcher
{
    public class App : Application
    {
        private static Logger logger;
        private Guid prereqGuid = new Guid("{A076CE3C-E2E4-4CD6-9ADA-15F388439507}");
        private string cmdLine = String.Empty;
        private string launcherVersion = String.Empty;
        private string productName = String.Empty;
        private int exitCode { get; set; }
        private bool debugLogging { get; set; }
        private bool traceLogging { get; set; }
        private bool showHelp { get; set; }
        private Product product { get; set; } = Product.unknown;
        private Displaymode displaymode { get; set; }
        private CheckModel checkModel { get; set; }
        private EventWaitHandle ewhSetupLauncher { get; set; }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Parse Commandline
            parseCommandLine(e.Args);

            // Logging konfigurieren
            initLogging();

            if (!String.IsNullOrEmpty(cmdLine))
            {
                logger.Info("Setup started with Commandline = {0}", cmdLine);
            }

            if (showHelp && displaymode == Displaymode.normal)
            {
                logger.Debug("Set Current.MainWindow to HelpWindow");
                Current.MainWindow = new HelpWindow();

                var helpViewModel = new HelpViewModel();
                helpViewModel.CloseAction = delegate { Current.MainWindow.Close(); };

                Current.MainWindow.DataContext = helpViewModel;
                logger.Debug("Calling Current.MainWindow.ShowDialog()");
                Current.MainWindow.ShowDialog();
                logger.Info("SetupLauncher finished with exitcode={0}", exitCode);
                Current.Shutdown(exitCode);
                return;
            }

            // Assemblydetails auslesen
            logger.Debug("Calling getAssemblyDetails()");
            getAssemblyDetails();

            // DI-Container konfigurieren
            logger.Debug("Get MVVM Light SimpleIoc provider");
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            logger.Debug("Register CheckModel with IOC");
            SimpleIoc.Default.Register<CheckModel>(() =>
            {
                return new CheckModel(displaymode, prereqGuid);
            });

            checkModel = ServiceLocator.Current.GetInstance<CheckModel>();

            // MainWindow mit StatusViewModel instanzieren und anzeigen
            logger.Debug("Creating new statusWindow");
            var statusWindow = new StatusWindow();
            logger.Debug("Register StatusViewModel with IOC");
            SimpleIoc.Default.Register<StatusViewModel>();
            logger.Debug("Set statusWindow.DataContext to StatusViewModel instance from IOC");
            statusWindow.DataContext = ServiceLocator.Current.GetInstance<StatusViewModel>();
            logger.Debug("Set Current.MainWindow to statusWindow");
            Current.MainWindow = statusWindow;
            logger.Debug("Set Mouse.OverrideCursor to Cursors.AppStarting");
            Mouse.OverrideCursor = Cursors.AppStarting;
            logger.Debug("Calling startCheckThread()");
            startCheckThread();
            logger.Debug("Calling Current.MainWindow.Show()");
            Current.MainWindow.Show();
            Dispatcher.Run();

            // Neustart?
            if (checkModel.RebootNeeded == true)
            {
                logger.Info("System will restart! The Setup will continue afterwards.");
                restartSetupLauncher();
            }

            logger.Info("SetupLauncher finished with exitcode={0}", exitCode);
            Current.Shutdown(exitCode);
        }

        private void parseCommandLine(string[] args)
        {
            foreach (string arg in args)
            {
                cmdLine += string.Format(" {0}", arg);

                if (String.Equals(arg, "/?", StringComparison.OrdinalIgnoreCase)
                    || String.Equals(arg, "/help", StringComparison.OrdinalIgnoreCase))
                {
                    showHelp = true;
                }

                if (String.Equals(arg, "/Log=Trace", StringComparison.OrdinalIgnoreCase))
                {
                    traceLogging = true;
                }

                if (String.Equals(arg, "/Log=Debug", StringComparison.OrdinalIgnoreCase))
                {
                    debugLogging = true;
                }

                if (String.Equals(arg, "/s", StringComparison.OrdinalIgnoreCase)
                    || String.Equals(arg, "/silent", StringComparison.OrdinalIgnoreCase)
                    || String.Equals(arg, "/q", StringComparison.OrdinalIgnoreCase)
                    || String.Equals(arg, "/quiet", StringComparison.OrdinalIgnoreCase))
                {
                    displaymode = Displaymode.quiet;
                }
            }

            if (!String.IsNullOrEmpty(cmdLine))
            { cmdLine = cmdLine.Trim(); }
        }

        private void getAssemblyDetails()
        {
            logger.Trace("Begin getAssemblyDetails()");

            FileVersionInfo fv = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            launcherVersion = fv.FileVersion; // Version des Setups
            logger.Debug("launcherVersion = {0}", launcherVersion);
            productName = fv.ProductName;     // Produktname
            logger.Debug("productName = {0}", productName);

            string prodName = productName.ToUpperInvariant();

            switch (Regex.Replace(prodName, @"\s+", ""))
            {
                case "CEREC":
                    product = Product.CEREC;
                    break;
                case "CERECORTHO":
                    product = Product.CERECOrtho;
                    break;
                case "CERECCAM":
                    product = Product.CERECCAM;
                    break;
                case "MYCROWNDESIGN":
                    product = Product.MyCrownDesign;
                    break;
                case "INLAB":
                    product = Product.inLab;
                    break;
                case "INLABCAM":
                    product = Product.inLabCAM;
                    break;
                default:
                    product = Product.unknown;
                    break;
            }

            logger.Info("Product is {0}", product);

            logger.Trace("End getAssemblyDetails()");
        }

        private void initLogging()
        {
            LoggingConfiguration config = new LoggingConfiguration();

            FileTarget fileTarget = new FileTarget();

            // SetupLauncher Tempordner
            string tempFolder = Path.GetTempPath();
            // Dateiname mit Timestamp: SetupLauncher_20160104121312.log
            string dateStamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            string fileName = "SetupLauncher_" + dateStamp + ".log";
            string absoluteFile = Path.Combine(tempFolder, fileName);

            fileTarget.FileNameKind = NLog.Targets.FilePathKind.Absolute;
            fileTarget.FileName = absoluteFile;
            config.AddTarget("file", fileTarget);

            // Loggingstufe
            if (traceLogging)
            {
                var loggingRule = new LoggingRule("*", LogLevel.Trace, fileTarget);
                loggingRule.Final = true;
                config.LoggingRules.Add(loggingRule);
            }

            if (debugLogging)
            {
                var loggingRule = new LoggingRule("*", LogLevel.Debug, fileTarget);
                loggingRule.Final = true;
                config.LoggingRules.Add(loggingRule);
            }

            if (!traceLogging && !debugLogging)
            {
                var loggingRule = new LoggingRule("*", LogLevel.Info, fileTarget);
                loggingRule.Final = true;
                config.LoggingRules.Add(loggingRule);
            }

            // Konfiguration in LogManager setzen
            NLog.LogManager.Configuration = config;
            logger = NLog.LogManager.GetLogger("SetupLauncherApplication");

            logger.Trace("Logging Configuration:");
            logger.Trace("Targets:");

            if (traceLogging)
            { logger.Trace("Loglevel = Trace"); }
            if (debugLogging)
            { logger.Debug("Loglevel = Debug"); }
            if (!traceLogging && !debugLogging)
            { logger.Info("Loglevel = Info"); }
        }

        private void startCheckThread()
        {
            Thread thread = new Thread(new ThreadStart(runChecks));
            thread.Start();
        }

        private void runChecks()
        {
            // Eventhandler registrieren
            checkModel.StartedFromUNCPath += new EventHandler(onStartedFromUNCPath);
            checkModel.InsufficientRights += new EventHandler(onInsufficientRights);
            checkModel.UnsupportedOSVersion += new EventHandler(onUnsupportedOSVersion);
            checkModel.Windows7RTM += new EventHandler(onWindows7RTM);
            checkModel.X86_OS += new EventHandler(onX86_OS);
            checkModel.PrerequisitesInstall += new EventHandler(onPrerequisitesInstall);
            checkModel.PrerequisitesInstallSuccess += new EventHandler(onPrerequisitesInstallSuccess);
            checkModel.PrerequisitesInstallFailed += new EventHandler(onPrerequisitesInstallFailed);
            checkModel.RestartRequired += new EventHandler(onRestartRequired);
            checkModel.VerifyError += new EventHandler(onVerifyError);
            checkModel.InstallspaceMissing += new EventHandler(onInstallspaceMissing);
            checkModel.CachespaceMissing += new EventHandler(onCachespaceMissing);
            checkModel.CheckFinished += new EventHandler(onCheckFinished);
            checkModel.CbaVisible += new EventHandler(onCbaVisible);

            checkModel.RunChecks();
        }

        private void onCachespaceMissing(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var errorWindow = new ErrorWindow();

                var errorViewModel = new ErrorViewModel(ErrorReason.CacheSpaceShortage);

                exitCode = 1;

                errorViewModel.CloseAction = delegate { errorWindow.Close(); };

                errorWindow.DataContext = errorViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;

                if (Current.MainWindow.IsVisible)
                { Current.MainWindow.Close(); }

                errorWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onInstallspaceMissing(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var errorWindow = new ErrorWindow();

                var errorViewModel = new ErrorViewModel(ErrorReason.InstallSpaceShortage);

                exitCode = 1;

                errorViewModel.CloseAction = delegate { errorWindow.Close(); };

                errorWindow.DataContext = errorViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;

                if (Current.MainWindow.IsVisible)
                { Current.MainWindow.Close(); }

                errorWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onVerifyError(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var errorWindow = new ErrorWindow();

                var errorViewModel = new ErrorViewModel(ErrorReason.VerificationError);

                exitCode = 1;

                errorViewModel.CloseAction = delegate { errorWindow.Close(); };

                errorWindow.DataContext = errorViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;

                if (Current.MainWindow.IsVisible)
                { Current.MainWindow.Close(); }

                errorWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onRestartRequired(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var restartWindow = new RestartWindow();

                var restartViewModel = new RestartViewModel();

                restartViewModel.CloseAction = delegate { restartWindow.Close(); };

                restartWindow.DataContext = restartViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;

                restartWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onPrerequisitesInstallFailed(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var errorWindow = new ErrorWindow();

                var errorViewModel = new ErrorViewModel(ErrorReason.PrerequisitesError);

                exitCode = 1;

                errorViewModel.CloseAction = delegate { errorWindow.Close(); };

                errorWindow.DataContext = errorViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;

                if (Current.MainWindow.IsVisible)
                { Current.MainWindow.Close(); }

                errorWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onPrerequisitesInstallSuccess(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                Current.MainWindow.Show();
            });
        }

        private void onPrerequisitesInstall(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                Current.MainWindow.Hide();
            });
        }

        private void onX86_OS(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                Current.MainWindow.Close();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onWindows7RTM(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var errorWindow = new ErrorWindow();

                var errorViewModel = new ErrorViewModel(ErrorReason.Windows7RTM);

                exitCode = 1;

                errorViewModel.CloseAction = delegate { errorWindow.Close(); };

                errorWindow.DataContext = errorViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;
                Current.MainWindow.Close();
                errorWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onUnsupportedOSVersion(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var errorWindow = new ErrorWindow();

                var errorViewModel = new ErrorViewModel(ErrorReason.UnsupportedOSVersion);

                exitCode = 1;

                errorViewModel.CloseAction = delegate { errorWindow.Close(); };

                errorWindow.DataContext = errorViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;
                Current.MainWindow.Close();
                errorWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onStartedFromUNCPath(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var errorWindow = new ErrorWindow();

                var errorViewModel = new ErrorViewModel(ErrorReason.StartedFromUNCPath);

                exitCode = 1;

                errorViewModel.CloseAction = delegate { errorWindow.Close(); };

                errorWindow.DataContext = errorViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;
                Current.MainWindow.Close();
                errorWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onInsufficientRights(object sender, EventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                var errorWindow = new ErrorWindow();

                var errorViewModel = new ErrorViewModel(ErrorReason.InsufficientRights);

                exitCode = 1;

                errorViewModel.CloseAction = delegate { errorWindow.Close(); };

                errorWindow.DataContext = errorViewModel;

                Mouse.OverrideCursor = Cursors.Arrow;
                Current.MainWindow.Close();
                errorWindow.ShowDialog();
                Current.Dispatcher.InvokeShutdown();
            });
        }

        private void onCheckFinished(object sender, EventArgs e)
        {
            // Synchronisationsobjekt für SetupLauncherApplication erzeugen
            ewhSetupLauncher = Brarario.Setup.Launcher.NamedEvents.OpenOrCreate("DSSetupLauncher", true, EventResetMode.ManualReset);

            StartApplicationsService.RunCbaExe(cmdLine);
        }

        private void onCbaVisible(object sender, EventArgs e)
        {
            if (ewhSetupLauncher != null)
            { ewhSetupLauncher.Close(); }
            Current.Dispatcher.InvokeShutdown();
        }

        private void restartSetupLauncher()
        {
            // Absolutanteil des SetupLauncer-Pfades herausfinden.
            Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            var dosstyleSetupLauncherPath = uri.LocalPath.Replace('/', '\\');

            // Setup-Neustart in den RunOnce Registry-Eintrag schreiben
            if (String.IsNullOrEmpty(cmdLine))
            {
                RegistryService.SetHKCURunOnceEntry(dosstyleSetupLauncherPath);
            }
            else
            {
                RegistryService.SetHKCURunOnceEntry(dosstyleSetupLauncherPath, cmdLine);
            }

            // Neustart auslösen
            try
            {
                Process.Start(new ProcessStartInfo() { UseShellExecute = false, CreateNoWindow = true, FileName = "shutdown.exe", Arguments = "/r /f /t 0" });
            }
            catch
            {
                logger.Error("Exception while executing shutdown!");
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.Startup += new System.Windows.StartupEventHandler(this.OnStartup);
        }

        /// <summary>
        /// Main-Einstiegspunkt
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            // Splash anzeigen
            SplashScreen splashScreen = new SplashScreen("resources/splash.png");
            splashScreen.Show(true);

            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
