/*
 * Main window of the product: it drives the splash screen's progress through startup, starts the
 * product-wide managers, and binds the five workflow tab shortcuts and commands. The constructor
 * reports 30, OnSourceInitialized schedules the splash to fade out once the window has a native
 * handle, Loaded reports 80 and then 90, and StartGui reports 100. Every API-facing override
 * forwards to the product interface singleton, so its result is exactly what that interface
 * reports. The window starts fully transparent and fades in over half a second through the
 * storyboard attached to Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using VelleVan;
using SiCommonGUI;
using SiCommonGUI.Managers;
using SiCommonGUI.Commands.WorkflowMessage.Level1;
using SiCalronorAPI;
using SiCalronorGUI.Windows;

namespace SiCalronorGUI
{
    // *****************************************************************
    /// <summary>
    ///     Class for main window.
    /// </summary>
    // *****************************************************************
    [SiCLuaAutoRegister("cadcam")]
    public partial class SiCMainWindow : SiCCommonMainWindow
    {
        // *****************************************************************
        /// <summary>
        ///     Konstruktor.
        /// </summary>
        // *****************************************************************
        public SiCMainWindow()
        {
            InitializeComponent();
            // The Loaded storyboard animates Opacity from this value to 1; without this line the
            // window would already be at 1 and the fade-in would have no visible effect.
            Opacity = 0;

            // The splash clamps progress to 0..100, and once its fade-out has finished
            // SetProgressInfo ignores further values.
            SiCSplashScreenWindow.SetInfoByResKey("SplashInitApplication", 30);

            // position window
            SetInitialWindowPosition();
        }

        // *****************************************************************
        /// <summary>
        ///     Window loaded event handler.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        // *****************************************************************
        private void MainWindow_Loaded( object sender, RoutedEventArgs e )
        {
            // WPF raises Loaded after SourceInitialized, so these updates run while the delayed
            // splash close started there is pending. They reach the splash only while it still
            // exists.
            SiCSplashScreenWindow.SetInfoByResKey("SplashInitWorkflows", 80);

            _lastWindowState = WindowState;

            SiCSplashScreenWindow.SetInfoByResKey("SplashStartingGUI", 90);

            // set cached background
            SetCachedBackgroundImage(BackgroundLayerInstance, "background.png");
        }

        // *****************************************************************
        /// <summary>
        ///     Raises the System.Windows.Window.SourceInitialized event.
        /// </summary>
        /// <param name="e">Argument of the event being raised.</param>
        // *****************************************************************
        protected override void OnSourceInitialized( EventArgs e )
        {
            // The base call must run first and the splash close follows it, so the splash stays up
            // until this window has a native handle. CloseSplashScreen only starts a timer, so the
            // splash begins fading about 500 ms later from a pool thread.
            base.OnSourceInitialized(e);

            // splashscreen has to be closed after base call
            SiCSplashScreenWindow.CloseSplashScreen();
        }

        // *****************************************************************
        /// <summary>
        ///     Initialize the common product managers.
        /// </summary>
        // *****************************************************************
        protected override void InitProductManagers()
        {
            // Init MillStatusManager
            SiCommonGUI.Controls.Mill.Status.SiCMillStatusManager.InitInstance();

            SiCommonGUI.Controls.Mill.SiCMillDeviceConfigurationManager.InitInstance();

            // Start thumbnail drag&drop thread
            SiCThumbnailDragDropManager.InitInstance();

            // Start device change handler
            SiCDeviceChangeManager.InitInstance();

            // Start media player manager
            SiCMediaPlayerManager.InitInstance();
        }

        // *****************************************************************
        /// <summary>
        ///     Initializes the product specific inputbindings.
        /// </summary>
        // *****************************************************************
        protected override void InitProductInputBindings()
        {
            // Registers the keyboard shortcuts for the same five workflow tabs whose commands are
            // bound in InitProductCommandBindings.
            SiCShortcutManager.Instance.RegisterShortcut(SiCWFM1Tabs.AdministrationActivate);
            SiCShortcutManager.Instance.RegisterShortcut(SiCWFM1Tabs.AcquisitionActivate);
            SiCShortcutManager.Instance.RegisterShortcut(SiCWFM1Tabs.MarginActivate);
            SiCShortcutManager.Instance.RegisterShortcut(SiCWFM1Tabs.RestorationActivate);
            SiCShortcutManager.Instance.RegisterShortcut(SiCWFM1Tabs.MillActivate);
        }

        // *****************************************************************
        /// <summary>
        ///     Initializes product specific command bindings.
        /// </summary>
        // *****************************************************************
        protected override void InitProductCommandBindings()
        {
            // All five tab commands share one executed handler and one can-execute handler. Any
            // per-tab behaviour therefore has to come from the command carried in the event
            // arguments.
            CommandBindings.Add(new CommandBinding(SiCWFM1.TabAdministrationActivate, OnActivateTabExecuted, OnActivateTabCanExecute));
            CommandBindings.Add(new CommandBinding(SiCWFM1.TabAcquisitionActivate, OnActivateTabExecuted, OnActivateTabCanExecute));
            CommandBindings.Add(new CommandBinding(SiCWFM1.TabMarginActivate, OnActivateTabExecuted, OnActivateTabCanExecute));
            CommandBindings.Add(new CommandBinding(SiCWFM1.TabRestorationActivate, OnActivateTabExecuted, OnActivateTabCanExecute));
            CommandBindings.Add(new CommandBinding(SiCWFM1.TabMillActivate, OnActivateTabExecuted, OnActivateTabCanExecute));
        }

        // *****************************************************************
        /// <summary>
        ///     Returns the common API handler.
        /// </summary>
        // *****************************************************************
        public override VelleVan.SiICommonAPIHandler ApiHandler
        {
            // Looked up on every access rather than cached, so callers always get the handler of
            // the current interface instance.
            get { return SiCCalronorAPI.Instance.GetHandler(); }
        }

        // *****************************************************************
        /// <summary>
        ///     Returns a detail code for the last app requirement fail result. 
        /// </summary>
        /// <returns>detail code int64 like version number</returns>
        // *****************************************************************
        public override int GetAppRequirementsDetailCode()
        {
            // Per its own documentation, this is meant to be read after IsAppRequirements has
            // returned false.
            return SiCCalronorAPI.Instance.GetAppRequirementsDetailCode();
        }

        // *****************************************************************
        /// <summary>
        ///     Returns TRUE if the application is ready for production.
        ///     Use GetAppRequirementsDetailCode().
        /// </summary>
        /// <returns>true if app requirements are fullfilled, false otherwise</returns>
        // *****************************************************************
        public override bool IsAppRequirements()
        {
            return SiCCalronorAPI.Instance.IsAppRequirements();
        }

        // *****************************************************************
        /// <summary>
        ///     Returns TRUE if the GUI is started.
        /// </summary>
        // *****************************************************************
        public override bool IsGuiStarted()
        {
            return SiCCalronorAPI.Instance.IsGUIStarted();
        }

        // *****************************************************************
        /// <summary>
        ///     Starts the interface with the lowest level.
        /// </summary>
        /// <returns>TRUE if the interface startup is successful otherwise FALSE.</returns>
        // *****************************************************************
        public override bool StartGui()
        {
            // The splash bar is set to 100 whether or not the start succeeded; the start result is
            // returned to the caller unchanged.
            bool ok = SiCCalronorAPI.Instance.StartGUI();
            SiCSplashScreenWindow.SetProgressInfo(100);
            return ok;
        }

        // *****************************************************************
        /// <summary>
        ///     Check startup conditions.
        /// </summary>
        /// <returns>TRUE if the interface startup is successful otherwise FALSE.</returns>
        // *****************************************************************
        public override bool CheckStartupConditions()
        {
            return SiCCalronorAPI.Instance.CheckStartupConditions();
        }

        // *****************************************************************
        /// <summary>
        ///     Stops the interface with the lowest level.
        /// </summary>
        /// <returns>TRUE if the interface stop is successful otherwise FALSE.</returns>
        // *****************************************************************
        public override bool StopGui()
        {
            // Unlike StartGui, stopping does not touch the splash screen.
            return SiCCalronorAPI.Instance.StopGUI();
        }

        // *****************************************************************
        /// <summary>
        ///     OnFadeInAnimationCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // *****************************************************************
        private void OnFadeInAnimationCompleted(object sender, EventArgs e)
        {
        }
    }
}
