/*
 * Launches the main program: Main reads the arguments, picks the executable for the running
 * Windows version and runs the launcher application. That application's StartApp event leads to
 * OnDialogClosed. Main keeps the splash screen, executable path and arguments in static fields
 * because the handler runs later and reads them there. After the licence is accepted, RunAsProcess
 * builds a quoted command line, starts the child through a DummyWindow on the same Application,
 * and the child's Exited event shuts that Application down.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using SiConfiguration;


//----------------------------------------------------------------------------

namespace SiInLabStackLauncher
{
    /// <summary>
    /// Represents the class which is used for starting
    /// of the Stack Launcher application.
    /// </summary>
    internal class Starter
    {
        private static readonly PermissionSet domainRules = new PermissionSet(PermissionState.Unrestricted);
        private static readonly Evidence domainEvidence = null;
        private static readonly StrongName[] strongNames = null;

        public static bool IsProcess = false;
        public static bool IsDomain = false;

        private const string SW_ILS = "/inLabCAM";
        private const string IMG_ILS = "Resources/ApplicationSplashScreen.png";
        /// <summary>
        /// Created in Main but only shown in RunAsProcess.
        /// </summary>
        private static SplashScreen splashScreen;
        private static string asmName;
        /// <summary>
        /// All launcher arguments in their original order, forwarded to the child; when used, the
        /// list never starts with /preload, because Main returns in that case.
        /// </summary>
        private static List<string> additionalArgs; // с 15.0 Additional args

        public static AppDomain ApplicationDomain { get; private set; } = null; //to remove SonarQube warning
        private static SiCLauncherApp app;

        //---------------------------------------------------------

        // Старт программы.
        [STAThread]
        private static void Main(string[] Args)
        {
            splashScreen = new SplashScreen(IMG_ILS);
            Mouse.OverrideCursor = Cursors.Wait;

            bool preload = false;
            additionalArgs = new List<string>();
            if (Args != null && Args.Length > 0)
            {
                additionalArgs.AddRange(Args);
            }
            // Only a leading run of /preload arguments counts: ["/preload", "x"] sets preload,
            // while ["x", "/preload"] breaks at index 0 and leaves it false.
            for (int i = 0; i != Args.Length; i++)
            {
                if (String.Equals(Args[i], "/preload", StringComparison.OrdinalIgnoreCase))
                {
                    preload = true;
                } else
                {
                    break;
                }
            }

            if (preload)
            {
                // A preload run ends here, so no dialog appears and nothing is started; the splash
                // was constructed but never shown.
                return;
            }

            // Both executables are looked up in the launcher's own directory.
            if (SiCLauncherApp.IsWindows10())
            {
                asmName = Path.GetDirectoryName(typeof(Starter).Assembly.Location) + "\\" + "inLab CAMWin10.exe";
            } else
            {
                asmName = Path.GetDirectoryName(typeof(Starter).Assembly.Location) + "\\" + "inLab CAM.exe";
            }
        

            app = new SiCLauncherApp();
            app.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/InLabStackApplication.ico"));
            // The handler is attached before Run, which blocks on this thread until the
            // application shuts down.
            app.StartApp += OnDialogClosed;
            app.Run();
        }

        /// <summary>
        /// Method which is called, when the <see cref="SiCLauncherApp"/> is finish and close its dialog.
        /// </summary>
        private static void OnDialogClosed(object sender, EventArgs e)
        {
            if (SiCConfigurationManagerBase.Instance.GetLicenseAgreementAccepted())
            {
                // JIRA CAM-135//JIRA CAM-99
                SiCConfigurationManagerBase.Instance.Deinitialize();
                RunAsProcess(splashScreen, asmName, additionalArgs.ToArray());
            }
        }

        // Запуск программы как отдельного домена.
        private static void RunAsDomainPart(SplashScreen sp, string asmName, string[] additionalArgs)
        {
            // Splash before app domain loaded.
            sp.Show(true, true);

            // Preload assembly in current domain to build up app domain with required assemblies
            Assembly assembly = Assembly.LoadFrom(asmName);

            ApplicationDomain = AppDomain.CreateDomain(SW_ILS, domainEvidence, AppDomain.CurrentDomain.SetupInformation, domainRules, strongNames);
            // run app domain in new thread and close splash-screen in current domain
            IsDomain = true;
            if (ApplicationDomain != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (additionalArgs.Length == 0)
                {
                    ApplicationDomain.ExecuteAssembly(asmName, new string[] { "/LauncherID:" + Process.GetCurrentProcess().Id });
                } else
                {
                    ApplicationDomain.ExecuteAssembly(asmName, additionalArgs);
                }
                AppDomain.Unload(ApplicationDomain);
                Mouse.OverrideCursor = null;
            }
            Mouse.OverrideCursor = null;
        }

        // Запуск программы как отдельного процесса.
        private static void RunAsProcess(SplashScreen sp, string asmName, string[] additionalArgs)
        {
            // Close splash before app domain loaded.
            sp.Show(false, false);

            // Show(false, false) keeps the splash up with no auto-close and not topmost.
            StringBuilder args = new StringBuilder();

            bool addSpaceSeparator = false;
            // Each argument is quoted and separated by one space, so ["a b", "c"] becomes "a b"
            // "c".
            foreach (string arg in additionalArgs)
            {
                if (addSpaceSeparator)
                {
                    args.Append(' ');
                }
                args.Append("\"" + arg + "\"");
                addSpaceSeparator = true;
            }

            // The trailing space separates the forwarded arguments from the launcher identifier;
            // with no arguments, the identifier stands alone.
            if (addSpaceSeparator)
            {
                args.Append(' ');
            }

            Process currentProcess = Process.GetCurrentProcess();

            // Time since this process started, in 100-nanosecond ticks; 2.5 seconds gives
            // 25,000,000.
            TimeSpan startDelay = DateTime.Now - currentProcess.StartTime;
            // JIRA CAM-221 CAM launching issue is in multi-user environment if all users have launched CAM and close it with error message, application starts every hour in the time this was launched first time
            args.Append("/LauncherID:" + currentProcess.Id + ":" + startDelay.Ticks + ":" + currentProcess.StartTime.ToBinary() );

            // The identifier reads /LauncherID:pid:delayTicks:startTimeBinary; ToBinary also keeps
            // the DateTime kind.
            ProcessStartInfo appInfo = new ProcessStartInfo(asmName, args.ToString());
            Process appProcess = new Process();
            appProcess.StartInfo = appInfo;
            IsProcess = true;

            // Status JIRA CAM-99
            appProcess.EnableRaisingEvents = true;

            // Exited fires only because EnableRaisingEvents is set, and it is raised on a worker
            // thread.
            appProcess.Exited += new EventHandler(appProcess_Exited);

            try
            {
                // The window is built, and the child started, before Run is entered, so an
                // InvalidOperationException from Run is ignored with the child already running.
                // Other exceptions, including a failure to start the process, are shown in a
                // message box.
                app.Run(new DummyWindow(appProcess));
            } catch (InvalidOperationException)
            {

            } catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        // Status JIRA CAM-99 CAM 4.0
        private static void appProcess_Exited(object sender, EventArgs e)
        {
            // The shutdown is queued on the dispatcher because this handler runs off the UI
            // thread; it ends the blocking Run and, with it, the launcher.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
            }
        }
    } // Starter
} // SiInLabStackLauncher
