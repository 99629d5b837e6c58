/*
 * Splash window that runs on its own STA thread with its own dispatcher, so it keeps animating
 * while the main thread is busy starting up. ShowSplashScreen starts that thread and busy-waits
 * until the window has a native handle or its startup has thrown. The static instance, the abort
 * flag and the external-close flag are the state shared between the two threads. Other code
 * reports progress through static setters that marshal onto the splash dispatcher, and a native
 * message hook lets other processes post progress or hide the window. Closing runs through a
 * delayed timer, a half-second fade-out and then Close, which ends the splash dispatcher and its
 * thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;

using VelleVan.Consts;
using SiCommonGUI.Consts;

namespace SiCalronorGUI.Windows
{
    // *****************************************************************
    /// <summary>
    ///     SplashScreen Control
    /// </summary>
    // *****************************************************************
    public partial class SiCSplashScreenWindow : Window
    {
        // *****************************************************************
        /// <summary>
        ///     Window message constants.
        /// </summary>
        // *****************************************************************
        public const int WM_USER = 1024;
        /// <summary>
        /// Used by HwndSourceHook: mouse messages from 512 to 525 are swallowed except 512 itself
        /// (mouse move), and so are the four key messages.
        /// </summary>
        public const int WM_MOUSEFIRST = 512;
        public const int WM_MOUSELAST = 525;
        public const int WM_MOUSEMOVE = 512;
        public const int WM_KEYDOWN = 256;
        public const int WM_KEYUP = 257;
        public const int WM_SYSKEYDOWN = 260;
        public const int WM_SYSKEYUP = 261;
        /// <summary>
        /// Custom message numbers for other processes: the notify message carries a module ID in
        /// wParam and a percentage in lParam, and the close message hides the window.
        /// </summary>
        public const int WM_SPLASH_SCREEN_NOTIFY = 2135;
        public const int WM_SPLASH_SCREEN_CLOSE = 2136;

        // *****************************************************************
        /// <summary>
        ///     Delay in milliseconds before the splashscreen is closed.
        /// </summary>
        // *****************************************************************
        protected const int CloseSplashScreenDelay = 500;

        // *****************************************************************
        /// <summary>
        ///     Module info identifiers.
        /// </summary>
        // *****************************************************************
        public enum EModuleInfoID
        {
            /// <summary>
            /// This is the only ID that SetModuleInfo(EModuleInfoID) maps to text; any other value
            /// posted in wParam leaves the module text unchanged.
            /// </summary>
            SPLASH_SCREEN_MODULE_ID_SICOMMONRT = 1,
        }

        // *****************************************************************
        /// <summary>
        ///     Close animation completed flag.
        /// </summary>
        // *****************************************************************
        private bool closeCompleted = false;

        // *****************************************************************
        /// <summary>
        ///     Source initialized flag.
        /// </summary>
        // *****************************************************************
        private bool isInitialized = false;

        // *****************************************************************
        /// <summary>
        ///     SplashScreen instance.
        /// </summary>
        // *****************************************************************
        private static SiCSplashScreenWindow _SplashScreen = null;

        // *****************************************************************
        /// <summary>
        ///     SplashScreen init flag.
        /// </summary>
        // *****************************************************************
        private static bool _SplashScreenInitAborted = false;

        // *****************************************************************
        /// <summary>
        ///     This node constant causes SUGOS to exteneral close splashscreen.
        /// </summary>
        // *****************************************************************
        private static int? _launcherID = null;
        /// <summary>
        /// Set once the launcher process has been looked up without an exception, whether or not
        /// its name matched. From then on the setters stop calling CloseExternSplashscreen. Without
        /// a launcher ID it stays false, so the call is repeated on every update but returns at
        /// once.
        /// </summary>
        private static bool externalCloseCompleted = false;

        // *****************************************************************
        /// <summary>
        ///     ModuleInfo dependency property.
        /// </summary>
        // *****************************************************************
        private static readonly DependencyProperty ModuleInfoProperty = DependencyProperty.Register(
            "ModuleInfo",
            typeof(string),
            typeof(SiCSplashScreenWindow),
            new FrameworkPropertyMetadata
            (
                "",
                FrameworkPropertyMetadataOptions.AffectsParentArrange
                | FrameworkPropertyMetadataOptions.AffectsRender
                | FrameworkPropertyMetadataOptions.Inherits,
                null,
                null,
                false,
                System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            )
        );

        // *****************************************************************
        /// <summary>
        ///     ModuleInfo property.
        /// </summary>
        [Category("Layout"),
        Description("ModuleInfo")]
        // *****************************************************************
        private string ModuleInfo
        {
            get {return (string)GetValue(ModuleInfoProperty);}
            set {SetValue(ModuleInfoProperty, value);}
        }

        // *****************************************************************
        /// <summary>
        ///     StartScreenVersionInfo dependency property.
        /// </summary>
        // *****************************************************************
        private static readonly DependencyProperty StartScreenVersionInfoProperty = DependencyProperty.Register(
            "StartScreenVersionInfo",
            typeof(string),
            typeof(SiCSplashScreenWindow),
            new FrameworkPropertyMetadata
            (
                "",
                FrameworkPropertyMetadataOptions.AffectsParentArrange
                | FrameworkPropertyMetadataOptions.AffectsRender
                | FrameworkPropertyMetadataOptions.Inherits,
                null,
                null,
                false,
                System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            )
        );

        // *****************************************************************
        /// <summary>
        ///     StartScreenVersionInfo property.
        /// </summary>
        [Category("Layout"),
        Description("StartScreenVersionInfo")]
        // *****************************************************************
        private string StartScreenVersionInfo
        {
            get { return (string)GetValue(StartScreenVersionInfoProperty); }
            set { SetValue(StartScreenVersionInfoProperty, value); }
        }

        // *****************************************************************
        /// <summary>
        ///     ProgressInfo dependency property.
        /// </summary>
        // *****************************************************************
        private static readonly DependencyProperty ProgressInfoProperty = DependencyProperty.Register(
            "ProgressInfo",
            typeof(int),
            typeof(SiCSplashScreenWindow),
            new FrameworkPropertyMetadata
            (
                0,
                FrameworkPropertyMetadataOptions.AffectsParentArrange
                | FrameworkPropertyMetadataOptions.AffectsRender
                | FrameworkPropertyMetadataOptions.Inherits,
                null,
                null,
                false,
                System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            )
        );

        // *****************************************************************
        /// <summary>
        ///     ProgressInfo property.
        /// </summary>
        [Category("Progress"),
        Description("Completed")]
        // *****************************************************************
        private int ProgressInfo
        {
            get { return (int)GetValue(ProgressInfoProperty); }
            set 
            {
                // Clamps to the bar's 0..100 range; for example, 130 is stored as 100 and -5 as 0.
                if (value < 0 )
                {
                    value = 0;
                }
                if (value > 100 )
                {
                    value = 100;
                }
                SetValue(ProgressInfoProperty, value); 
            }
        }

        // *****************************************************************
        /// <summary>
        ///     Constructor.
        /// </summary>
        // *****************************************************************
        protected SiCSplashScreenWindow()
        {
            // Init culture of ResourceManager
            try
            {
                // A missing or empty setting falls back to English. An unknown culture name makes
                // GetCultureInfo throw; that exception is swallowed and the thread keeps its
                // current UI culture.
                string NewCultureName = SiCalronorGUI.Properties.Settings.Default.Culture;
                if (String.IsNullOrEmpty(NewCultureName))
                {
                    NewCultureName = @"en";
                }
                CultureInfo newCulture = CultureInfo.GetCultureInfo(NewCultureName);
                Thread.CurrentThread.CurrentUICulture = newCulture;
            }
            catch (Exception)
            {
            }

            // set version info
            try
            {
                // Any failure here, such as a version string with fewer than three dot-separated
                // parts, leaves the version line at its empty default.
                StartScreenVersionInfo = GetVersionText();
            }
            catch (Exception) { }

            InitializeComponent();

            // init initial language resources
            string resText = GetResByKey("SplashInit");
            // If the key is not found, the module line keeps its empty default.
            if (resText != null)
            {
                ModuleInfo = resText;
            }

            // test treads
            Thread mainThread = Thread.CurrentThread;
            DataContext = new
            {
                mainThreadID = mainThread.ManagedThreadId
            };
        }

        // *****************************************************************
        /// <summary>
        ///     Raises the System.Windows.Window.SourceInitialized event.
        /// </summary>
        /// <param name="args"> Argument of the event being raised.</param>
        // *****************************************************************
        protected override void OnSourceInitialized(EventArgs args)
        {
            // The hook can only be attached after the base call, once the native window exists.
            // isInitialized is set last because ShowSplashScreen's wait loop returns as soon as it
            // sees the flag, and the window must be fully prepared by then.
            base.OnSourceInitialized(args);
            HwndSource hwnd = PresentationSource.FromVisual(this) as HwndSource;
            if (hwnd != null)
            {
                hwnd.AddHook(HwndSourceHook);
            }

            // Set mundane cursor within splashscreen thread
            Cursor = Cursors.Wait;

            // splashscreen initialized
            isInitialized = true;
        }

        #region PublicMethods

        // *****************************************************************
        /// <summary>
        ///     Shows the splashscreen in own graphics thread.
        /// </summary>
        // *****************************************************************
        public static bool ShowSplashScreen(int? launcherProcId = null)
        {
            // A second call while a splash exists returns false, and Main treats false as a reason
            // to exit.
            if (_SplashScreen != null)
            {
                return false;
            }

            // Kept in a static so CloseExternSplashscreen can read it from either thread.
            _launcherID = launcherProcId;

            // create seperate thread for splashscreen rendering and handling
            Thread splashThread = new Thread(() =>
            {
                // hope this is enough for thread syncing
                _SplashScreenInitAborted = false;

                // SplashScreen must be created within same thread
                _SplashScreen = new SiCSplashScreenWindow();
                // A WPF owner has to belong to the same thread, and the main window is created
                // later on another thread, so the splash has no owner.
                _SplashScreen.Owner = null;

                // Set standard mundane cursor within main sugui thread
                SiCommonGUI.Helpers.SiCCursorManager.OverrideCursor(Cursors.Wait);

                // An exception while positioning, showing or running the splash dispatcher lands
                // in the catch. The catch closes the launcher's window and sets the abort flag,
                // which releases the waiting main thread with a false result.
                try
                {
                    // Manual start within screen
                    _SplashScreen.WindowStartupLocation = WindowStartupLocation.Manual;

                    //window position code
                    double outputDeviceScreenWidth = SystemParameters.PrimaryScreenWidth;
                    // Centres the window on the primary screen using its XAML size of 600 by 400;
                    // on a 1920 by 1080 screen, Left is 960 - 300 = 660 and Top is 540 - 200 =
                    // 340.
                    double outputDeviceScreenHeight = SystemParameters.PrimaryScreenHeight;
                    double windowWidth = _SplashScreen.Width;
                    double windowHeight = _SplashScreen.Height;
                    _SplashScreen.Left = (outputDeviceScreenWidth / 2) - (windowWidth / 2);
                    _SplashScreen.Top = (outputDeviceScreenHeight / 2) - (windowHeight / 2);

                    // When the app domain has this friendly name, the image is hidden and only the
                    // progress bar and text show; Hidden still reserves the image row's space.
                    if (AppDomain.CurrentDomain.FriendlyName == "/CALRONOR")
                    {
                        // show secondary display
                        _SplashScreen.Splash.Visibility = Visibility.Hidden;
                    }

                    // Closing the window shuts down this thread's dispatcher, which is what makes
                    // Dispatcher.Run below return.
                    _SplashScreen.Closed += (sender1, e1) =>
                    {
                        _SplashScreen.Dispatcher.InvokeShutdown();
                    };
                    // Starts at 0.2 opacity so the Loaded storyboard fades it up to 1 over half a
                    // second.
                    _SplashScreen.Opacity = 0.2;
                    _SplashScreen.Show();
                    // Blocks here, pumping messages for the splash, until the Closed handler shuts
                    // the dispatcher down.
                    System.Windows.Threading.Dispatcher.Run();

                    // After the splash is gone, the static is cleared on the main thread, which
                    // then activates the main window if it is not already active.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _SplashScreen = null;
                        if (!Application.Current.MainWindow.IsActive)
                        {
                            Application.Current.MainWindow.Activate();
                        }
                    });
                }
                catch (Exception)
                {
                    // close extern splashscreen
                    CloseExternSplashscreen();
                    // hard exit
                    _SplashScreenInitAborted = true;
                    _SplashScreen = null;
                }

                // Runs on both the normal and the failure path and undoes the cursor override made
                // at the top of the thread.
                SiCommonGUI.Helpers.SiCCursorManager.RestoreOverrideCursor();
            });

            // Configure the thread to be a foreground thread in single-threaded apartment
            splashThread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive once the foreground threads have
            // ended.
            splashThread.Priority = ThreadPriority.Highest;
            splashThread.IsBackground = true;

            // Start the thread
            splashThread.Start();

            // Polls every 10 ms until the thread has either failed or the window has reached
            // OnSourceInitialized; only after that do the static setters find an instance to
            // update.
            while (_SplashScreenInitAborted == false && (_SplashScreen == null || _SplashScreen.isInitialized == false))
            {
                Thread.Sleep(10);
            }

            // True means the splash is up; false means its startup threw.
            bool result = !_SplashScreenInitAborted;
            return result;
        }

        static private void CloseExternSplashscreen()
        {
            // Does nothing without a launcher ID. Otherwise it finds that process and, only if the
            // process name contains the expected marker, asks it to close its main window and then
            // kills it. If the process is gone, GetProcessById throws and the empty catch swallows
            // it. The completed flag then stays false, so the lookup is tried again on the next
            // update.
            if (_launcherID != null)
            {
                try
                {
                    using (Process pr = Process.GetProcessById((int)_launcherID))
                    if (pr.ProcessName.Contains(@"FONASW"))
                    {
                        pr.CloseMainWindow();
                        pr.Kill();
                    }
                    externalCloseCompleted = true;
                }
                catch
                {
                }
            }
        }

        // *****************************************************************
        /// <summary>
        ///     Hwnd message source hook.
        /// </summary>
        // *****************************************************************
        protected IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // close splash screen message received
            if (msg == WM_SPLASH_SCREEN_CLOSE)
            {
                // Hide keeps the window and its thread alive; only the CloseSplashScreen path ends
                // them.
                Hide();
            }

            // set infos message received
            if (msg == WM_SPLASH_SCREEN_NOTIFY)
            {
                // Example: wParam 1 with lParam 45 sets the module text from its resource key and
                // moves the bar to 45, while an lParam of 150 changes only the text.
                SetModuleInfo((EModuleInfoID)wParam.ToInt32());
                int progress = lParam.ToInt32();
                if (progress >= 0 && progress <= 100)
                {
                    SetProgressInfo(progress);
                }
                handled = true;
            }

            // eat some mouse and keyboard messages
            if (msg >= WM_MOUSEFIRST && msg <= WM_MOUSELAST && msg != WM_MOUSEMOVE ||
                msg == WM_KEYDOWN || msg == WM_KEYUP || msg == WM_SYSKEYDOWN || msg == WM_SYSKEYUP)
            {
                // && binds tighter than ||, so the mouse-move exclusion applies only to the mouse
                // range. Clicks and key presses on the splash are swallowed, while mouse moves
                // still pass through.
                handled = true;
            }

            // With handled set, WPF treats the message as consumed. When handled is not set, this
            // return value is ignored and normal processing continues.
            return IntPtr.Zero;
        }

        // *****************************************************************
        /// <summary>
        ///     Sets module info and progress. 
        /// </summary>
        // *****************************************************************
        public static void SetInfo(string moduleInfo, int progressInfo)
        {
            SetModuleInfo(moduleInfo);
            SetProgressInfo(progressInfo);
        }

        // *****************************************************************
        /// <summary>
        ///     Sets module info via resourcekey and progress. 
        /// </summary>
        // *****************************************************************
        public static void SetInfoByResKey(string resKey, int progressInfo)
        {
            SetModuleInfoByResKey(resKey);
            SetProgressInfo(progressInfo);
        }

        // *****************************************************************
        /// <summary>
        ///     Sets the progress info for the splashscreen. 
        /// </summary>
        // *****************************************************************
        public static void SetProgressInfo(int progressInfo)
        {
            // Has no effect once the fade-out has finished or when no splash exists. Invoke blocks
            // the caller until the splash thread has applied the value. The launcher's splash is
            // also closed here, so it disappears as soon as this window starts reporting progress.
            if ((_SplashScreen != null) && (_SplashScreen.closeCompleted == false))
            {
                _SplashScreen.Dispatcher.Invoke(() =>
                {
                    if (!externalCloseCompleted)
                    {
                        CloseExternSplashscreen();
                    }
                    _SplashScreen.ProgressInfo = progressInfo;
                });
            }
        }

        // *****************************************************************
        /// <summary>
        ///     Sets the module info for the splashscreen. 
        /// </summary>
        // *****************************************************************
        public static void SetModuleInfo(string moduleInfo)
        {
            {
                // Unlike SetProgressInfo, this does not check closeCompleted and does not close
                // the launcher's splash.
                if (_SplashScreen != null)
                {
                    _SplashScreen.Dispatcher.Invoke(() =>
                    {
                        _SplashScreen.ModuleInfo = moduleInfo;
                    });
                }
            }
        }

        // *****************************************************************
        /// <summary>
        ///     Sets the module info via resource key for the splashscreen. 
        /// </summary>
        // *****************************************************************
        public static void SetModuleInfoByResKey(string resKey)
        {
            {
                if (_SplashScreen != null)
                {
                    _SplashScreen.Dispatcher.Invoke(() =>
                    {
                        string resText = _SplashScreen.GetResByKey(resKey);
                        // An unknown key leaves the current text unchanged and also skips closing
                        // the launcher's splash.
                        if (resText != null)
                        {
                            if (!externalCloseCompleted)
                            {
                                CloseExternSplashscreen();
                            }
                            _SplashScreen.ModuleInfo = resText;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Looks in the window's own resources first, then uses FindResource, which also searches
        /// the application and theme resources. A missing key or a non-string value yields null
        /// instead of throwing, because both exceptions are caught.
        /// </summary>
        string GetResByKey(string resKey)
        {
            string result = null;
            try
            {
                result = (string)Resources[resKey];
            }
            catch (Exception)
            {
            }
            if (result == null)
            {
                try
                {
                    result = (string)FindResource(resKey);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        // *****************************************************************
        /// <summary>
        ///     Sets the module info for the splashscreen. 
        /// </summary>
        // *****************************************************************
        public static void SetModuleInfo(EModuleInfoID eID)
        {
            switch (eID)
            {
                case EModuleInfoID.SPLASH_SCREEN_MODULE_ID_SICOMMONRT:
                    SetModuleInfoByResKey(@"SplashInitCommonRT");
                    break;
                default:
                    break;
            }
        }

        // *****************************************************************
        /// <summary>
        ///     Closes the splashscreen.
        /// </summary>
        // *****************************************************************
        public static void CloseSplashScreen()
        {
            // This Timer constructor passes the timer itself as the callback state, which is how
            // DelayedCloseSplashScreen gets it back to dispose. A period of 0 makes the callback
            // run once, after 500 ms, on a thread-pool thread.
            Timer delayCloseSplashScreenTimer = new Timer(new TimerCallback(DelayedCloseSplashScreen));
            delayCloseSplashScreenTimer.Change(CloseSplashScreenDelay, 0);
        }

        // *****************************************************************
        /// <summary>
        ///     Delay method closes the splashscreen.
        /// <param name="state">pass the timer instance</param>
        /// </summary>
        // *****************************************************************
        public static void DelayedCloseSplashScreen(object state)
        {
            // Disposes the one-shot timer; a call with any other state skips the disposal and
            // still closes the splash.
            Timer timer = state as Timer;
            if (timer != null)
            {
                timer.Dispose();
            }

            if (_SplashScreen != null)
            {
                // The fade has to begin on the splash thread, so the pool thread invokes it there
                // and waits until it has started.
                _SplashScreen.Dispatcher.Invoke(() =>
                {
                    _SplashScreen.FadeOutAndClose();
                });
            }
        }

        #endregion

        #region ProtectedMethods

        // *****************************************************************
        /// <summary>
        ///     Returns a formated version info string.
        /// </summary>
        // *****************************************************************
        private string GetVersionText()
        {
            // Example: a product version of 4.6.1.2000 gives the tokens 4, 6 and 1. The fourth
            // part is replaced by the changeset, so the text is a colon and a space, then 4.6.1, a
            // dot and the changeset number.
            Assembly assembly = Assembly.GetExecutingAssembly();
            string versionString = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;

            // Fallback
            if (string.IsNullOrEmpty(versionString))
            {
                // Falls back to the assembly version when the file carries no product version
                // string.
                versionString = assembly.GetName().Version.ToString();
            }

            // Ausgabestring formatieren
            string[] VersionTokens = versionString.ToString().Split('.');
            string SVNVersion = SiCommonGUI.Consts.PlasticSCM.GetChangeset();
            string versionText = string.Format(": {0}.{1}.{2}.{3}", VersionTokens[0], VersionTokens[1], VersionTokens[2], SVNVersion);

            return versionText;
        }

        private void Window_Loaded(object sender, RoutedEventArgs args)
        {

        }

        /// <summary>
        /// The first close request is cancelled and turned into a fade-out. When the fade
        /// completes, closeCompleted is true and the second Close, from FormFadeOut_Completed, goes
        /// through.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs args)
        {
            if (closeCompleted == false)
            {
                FadeOutAndClose();
                args.Cancel = true;
            }
        }

        // *****************************************************************
        /// <summary>
        ///     Closes the splashscreen with a fade out animation.
        /// </summary>
        // *****************************************************************
        private void FadeOutAndClose()
        {
            // Skips the fade only after it has finished; a call while the fade is still running
            // begins the storyboard again.
            if (closeCompleted == false)
            {
                ((Storyboard)Resources["FormFadeOut"]).Begin(this);
            }
        }

        // *****************************************************************
        /// <summary>
        ///     FormFadeOut Completed.
        /// </summary>
        // *****************************************************************
        private void FormFadeOut_Completed(object sender, EventArgs e)
        {
            // Set before Close so Window_Closing lets this close through and SetProgressInfo stops
            // updating the window. The main window is then activated synchronously on the main
            // thread while this thread waits.
            closeCompleted = true;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.MainWindow.Activate();
            });

            // Close raises Closed, whose handler shuts down this dispatcher and so ends
            // Dispatcher.Run on the splash thread.
            Close();
        }

        #endregion


    }
}
