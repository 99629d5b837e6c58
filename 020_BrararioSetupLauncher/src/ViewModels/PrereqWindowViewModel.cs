/*
 * Runs the prerequisite window, which installs three updates in a fixed order, each on its own
 * worker thread, while a background thread raises timed progress values that the view binds to.
 * The start command blocks in a nested dispatcher loop so the window keeps repainting, and the
 * background thread ends that loop with InvokeShutdown. A reboot counter in the current user's
 * setup registry key picks the start or reset texts and is raised when the first update asks for a
 * restart. After the loop the handler closes the window and, if a reboot is pending or all updates
 * finished, registers the launcher under RunOnce and restarts Windows.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using Brarario.Setup.Launcher.Resources;
using System.Windows.Threading;
using System.Diagnostics;
using System.Reflection;

namespace Brarario.Setup.Launcher.ViewModels
{
    /// <summary>
    /// Its state is written from three threads: the UI thread, the BackgroundJobs thread and each
    /// update worker's thread.
    /// </summary>
    internal class PrereqWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Names the subkey created under the setup key once all three updates have finished.
        /// </summary>
        private readonly Guid _PrereqGuid;
        /// <summary>
        /// The three commands are created on first read of their properties and then reused.
        /// </summary>
        ICommand _loadedCommand;
        ICommand _installPrereqCommand;
        ICommand _closeWindowCommand;

        private string _title;
        /// <summary>
        /// Title of application
        /// </summary>
        public string Title
        {
            get { return _title; }
            private set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        private string _productText;
        public string ProductText
        {
            get { return _productText; }
            set
            {
                if (_productText != value)
                {
                    _productText = value;
                    RaisePropertyChanged("ProductText");
                }
            }

        }

        private string _buttonText;
        /// <summary>
        /// Text of start button
        /// </summary>
        public string ButtonText
        {
            get { return _buttonText; }
            private set
            {
                if (_buttonText != value)
                {
                    _buttonText = value;
                    RaisePropertyChanged("ButtonText");
                }
            }
        }

        private string _cancelButtonText;
        /// <summary>
        /// Text of cancel button
        /// </summary>
        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            private set
            {
                if (_cancelButtonText != value)
                {
                    _cancelButtonText = value;
                    RaisePropertyChanged("CancelButtonText");
                }
            }
        }

        private string _updateInfoText;
        /// <summary>
        /// Information text about the updates
        /// </summary>
        public string UpdateInfoText
        {
            get { return _updateInfoText; }
            private set
            {
                if (_updateInfoText != value)
                {
                    _updateInfoText = value;
                    RaisePropertyChanged("UpdateInfoText");
                }
            }
        }

        private Visibility _update1Visibility;
        /// <summary>
        /// visibility of update1
        /// </summary>
        public Visibility Update1Visibility
        {
            get { return _update1Visibility; }
            private set
            {
                if (_update1Visibility != value)
                {
                    _update1Visibility = value;
                    RaisePropertyChanged("Update1Visibility");
                }
            }
        }

        private Visibility _update4Visibility;
        /// <summary>
        /// visibility of update4
        /// </summary>
        public Visibility Update4Visibility
        {
            get { return _update4Visibility; }
            private set
            {
                if (_update4Visibility != value)
                {
                    _update4Visibility = value;
                    RaisePropertyChanged("Update4Visibility");
                }
            }
        }

        private Visibility _update5Visibility;
        /// <summary>
        /// visibility of update5
        /// </summary>
        public Visibility Update5Visibility
        {
            get { return _update5Visibility; }
            private set
            {
                if (_update5Visibility != value)
                {
                    _update5Visibility = value;
                    RaisePropertyChanged("Update5Visibility");
                }
            }
        }

        private Visibility _buttonVisibility;
        /// <summary>
        /// visibility of start button
        /// </summary>
        public Visibility ButtonVisibility
        {
            get { return _buttonVisibility; }
            private set
            {
                if (_buttonVisibility != value)
                {
                    _buttonVisibility = value;
                    RaisePropertyChanged("ButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Closed by installPrereq once the nested dispatcher loop returns or the reset path has
        /// started a reboot.
        /// </summary>
        private Window _window;
        /// <summary>
        /// Raised by one each second while its update runs and stopped at 360; a run of 90 seconds
        /// leaves it at 90, and it jumps to 360 when the worker reports done.
        /// </summary>
        private int _update1Progress;
        public int Update1Progress
        {
            get { return _update1Progress; }
            set
            {
                if (_update1Progress != value)
                {
                    _update1Progress = value;
                    RaisePropertyChanged("Update1Progress");
                }
            }
        }
        private int _update4Progress;
        public int Update4Progress
        {
            get { return _update4Progress; }
            set
            {
                if (_update4Progress != value)
                {
                    _update4Progress = value;
                    RaisePropertyChanged("Update4Progress");
                }
            }
        }
        private int _update5Progress;
        public int Update5Progress
        {
            get { return _update5Progress; }
            set
            {
                if (_update5Progress != value)
                {
                    _update5Progress = value;
                    RaisePropertyChanged("Update5Progress");
                }
            }
        }

        /// <summary>
        /// Mirrors the RebootCount registry value; the setter alone does not write the registry.
        /// </summary>
        private int _rebootCount;
        public int RebootCount
        {
            get { return _rebootCount; }
            set
            {
                if (_rebootCount != value)
                {
                    _rebootCount = value;
                    RaisePropertyChanged("RebootCount");
                }
            }
        }

        /// <summary>
        /// Set only after all three updates ran; the run that stops early for a reboot leaves it
        /// false.
        /// </summary>
        private bool _updatesInstalled;
        public bool UpdatesInstalled
        {
            get { return _updatesInstalled; }
            set
            {
                if (_updatesInstalled != value)
                {
                    _updatesInstalled = value;
                    RaisePropertyChanged("UpdatesInstalled");
                }
            }
        }

        /// <summary>
        /// Set only when update 1 reports that it needs a reboot, so in one run at most one of this
        /// and UpdatesInstalled becomes true.
        /// </summary>
        private bool _rebootPending;
        public bool RebootPending
        {
            get { return _rebootPending; }
            set
            {
                if (_rebootPending != value)
                {
                    _rebootPending = value;
                    RaisePropertyChanged("RebootPending");
                }
            }
        }

        /// <summary>
        /// Dispatcher of application. Used for Invokes in Setup dialog.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Must run on the UI thread, because it stores that thread's dispatcher in the static
        /// property that BackgroundJobs later shuts down.
        /// </summary>
        public PrereqWindowViewModel(Window window, Guid prereqGuid)
        {
            PrereqWindowViewModel.Dispatcher = Dispatcher.CurrentDispatcher;
            _PrereqGuid = prereqGuid;
            _window = window;

            _closePermitted = true;
            UpdatesInstalled = false;
            RebootPending = false;
            _update1Finished = false;
            _update4Finished = false;
            _update5Finished = false;
            this.Update1Progress = 0;
            this.Update4Progress = 0;
            this.Update5Progress = 0;
            this.Update1Visibility = Visibility.Hidden;
            this.Update4Visibility = Visibility.Hidden;
            this.Update5Visibility = Visibility.Hidden;

            // A missing value leaves the count at 0.
            using (RegistryKey setupKey = RegistryHelper.CreateOrOpenKey(RegistryHelper.REG_SIRONASETUPKEY, RegistryCategory.CurrentUser))
            {
                int rebootCount = 0;
                Object oRebootCount = setupKey.GetValue(RegistryHelper.REG_REBOOTVALUENAME);
                if (oRebootCount != null)
                {
                    // A value that does not parse also gives 0, because TryParse sets its out
                    // argument to 0 on failure; a stored 2 gives 2.
                    int.TryParse(oRebootCount.ToString(), out rebootCount);
                }
                RebootCount = rebootCount;
            }

            // Counts 0 to 2 show the start texts; 3 or more show the reset button and the text
            // about clearing the counter.
            if (RebootCount < 3)
            {
                Title = SetupLauncherRes.PREREQ_WINDOW_TITLE;
                ButtonText = SetupLauncherRes.PREREQ_WINDOW_START_BUTTON_CONTENT;
                CancelButtonText = SetupLauncherRes.PREREQ_WINDOW_CANCEL_BUTTON_CONTENT;
                UpdateInfoText = SetupLauncherRes.PREREQ_WINDOW_UPDATEINFO_TEXT;
            }
            else
            {
                Title = SetupLauncherRes.PREREQ_WINDOW_TITLE;
                ButtonText = SetupLauncherRes.PREREQ_WINDOW_RESET_BUTTON_CONTENT;
                CancelButtonText = SetupLauncherRes.PREREQ_WINDOW_CANCEL_BUTTON_CONTENT;
                UpdateInfoText = SetupLauncherRes.PREREQ_WINDOW_CLEARREBOOTCOUNTER_TEXT;
            }

        }

        /// <summary>
        /// Install prerequisites command
        /// </summary>
        public ICommand InstallPrereqCommand
        {
            get
            {
                if (_installPrereqCommand == null)
                {
                    // RelayCommand without a can-execute delegate, so the button is always
                    // enabled.
                    _installPrereqCommand = new RelayCommand(installPrereq);
                }
                return _installPrereqCommand;
            }
        }

        /// <summary>
        /// Loaded command
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                if (_loadedCommand == null)
                {
                    _loadedCommand = new RelayCommand(loaded);
                }
                return _loadedCommand;
            }
        }
        /// <summary>
        /// Close / Cancel command
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeWindowCommand == null)
                {
                    _closeWindowCommand = new RelayCommand<CancelEventArgs>(closeWindow);
                }
                return _closeWindowCommand;
            }
        }

        /// <summary>
        /// Blocks the UI thread's command call until BackgroundJobs shuts the dispatcher down, then
        /// decides whether to reboot; it never returns to a live window.
        /// </summary>
        private void installPrereq()
        {
            // Closing is not permitted while updates are running
            _closePermitted = false;

            // If reboot count reaches the maximum, clear Reboot Counter and trigger reboot
            if (RebootCount >= 3)
            {
                // Reset path: at a count of 3 or more nothing is installed, the counter is removed
                // and the machine restarts.
                using (RegistryKey setupKey = RegistryHelper.CreateOrOpenKey(RegistryHelper.REG_SIRONASETUPKEY, RegistryCategory.CurrentUser))
                {
                    RegistryHelper.TryDeleteValue(setupKey, RegistryHelper.REG_REBOOTVALUENAME, true);
                }
                // RunOnce is written before the window closes, so the launcher starts again after
                // the restart.
                TriggerReboot(true);
                // close dispatcherframe/window
                _window.Close();
                return;

            }

            // Hide elements of MainWindow and activate Updateprogress elements
            ButtonVisibility = Visibility.Hidden;
            // Only update 1's bar shows at first; BackgroundJobs reveals the bars for updates 4
            // and 5 as each one starts.
            Update1Visibility = Visibility.Visible;
            Update4Visibility = Visibility.Hidden;
            Update5Visibility = Visibility.Hidden;

            // Create new background thread for gui updates
            Thread customContext = new Thread(BackgroundJobs);
            // Started before the nested loop, because that loop returns only when this thread
            // calls InvokeShutdown.
            customContext.Start();

            // Main thread is running dispatcher to enable progressbar updates
            // dispatcherframe is ended with call of Dispatcher.InvokeShutdown
            System.Windows.Threading.Dispatcher.Run();

            // Reached only after Dispatcher.Run has returned, which happens once BackgroundJobs
            // calls InvokeShutdown on either of its exit paths.
            if (UpdatesInstalled)
            {
                _window.Close();
                TriggerReboot(true);
            }
            // Reboot after update 1 asked for one; updates 4 and 5 have not run yet and are
            // expected from the run that RunOnce starts.
            if (RebootPending)
            {
                _window.Close();
                TriggerReboot(true);
            }

            // close dispatcherframe/window
            _window.Close();
        }

        /// <summary>
        /// True except while installPrereq runs; BackgroundJobs sets it back to true just before
        /// shutting the dispatcher down.
        /// </summary>
        private bool _closePermitted;
        /// <summary>
        /// Set by the UpdateDone handlers on the worker threads and polled once per second by
        /// BackgroundJobs.
        /// </summary>
        private bool _update1Finished;
        private bool _update4Finished;
        private bool _update5Finished;
        /// <summary>
        /// Target of LoadedCommand; does nothing.
        /// </summary>
        private void loaded()
        {
            // not needed
        }

        /// <summary>
        /// Receives the window's closing arguments, or null when invoked without them.
        /// </summary>
        private void closeWindow(CancelEventArgs eventArgs)
        {
            if (!_closePermitted)
            {
                // Close of window is not permitted currently - cancel it
                if (eventArgs != null)
                {
                    // Cancelling the event keeps the window open while updates run.
                    eventArgs.Cancel = true;
                }
            }
            else
            {
                // With permission and real closing arguments nothing is done, so that close goes
                // ahead.
                if (eventArgs == null)
                {
                    // No window handle is given - close application
                    SetupLauncher.Current.MainWindow.Close();
                }
            }

        }

        /// <summary>
        /// background updates; must be executed in separate thread to ensure gui update
        /// In order to finish our custom DispatcherFrame, we have to call InvokeShutdown() function.
        /// </summary>
        private void BackgroundJobs()
        {

            // Update 1
            using (RegistryKey setupKey = RegistryHelper.CreateOrOpenKey(RegistryHelper.REG_SIRONASETUPKEY, RegistryCategory.CurrentUser))
            {
                // Create worker for update1
                Update1Worker worker1 = new Update1Worker();
                // Subscribed before the thread starts, so a worker that finishes at once still
                // sets the flag.
                worker1.UpdateDone += new EventHandler(HandleUpdate1Done);
                Thread oThread1 = new Thread(new ThreadStart(worker1.DoWork));
                oThread1.Start();

                // Fake progessbar due to the missing status of running process
                while (!_update1Finished)
                {
                    Thread.Sleep(1000); // This is needed, otherwise operation below executed too often
                    // Caps the timed progress at 360, however long the worker runs.
                    if (Update1Progress < 360)
                    {
                        Update1Progress++;
                    }
                }


                // Reboot is required to finalize this msi
                if (worker1.RebootRequired)
                {
                    // complete progress bar
                    Update1Progress = 360;

                    // Set Flag to identify overall reboot-required when workflow has been finished
                    setupKey.SetValue(RegistryHelper.REG_REBOOTVALUENAME, ++RebootCount);
                    // Allows closing again before the dispatcher loop ends, because installPrereq
                    // then closes the window.
                    _closePermitted = true;
                    // Read by installPrereq after the loop returns, where it triggers the reboot.
                    RebootPending = true;

                    // Uses the static Dispatcher property set by the constructor, which makes the
                    // UI thread's Dispatcher.Run return.
                    Dispatcher.InvokeShutdown(); // Regular exit of custom DispatcherFrame due to regular updates

                    // Updates 4 and 5 are skipped in this run and the marker subkey is not
                    // created.
                    return; // no reboot at the moment; will be triggered when all actions has been completed
                }

                // DispatcherFrame ended normaly, reset reboot counter for further reboot-required updates
                RegistryHelper.TryDeleteValue(setupKey, RegistryHelper.REG_REBOOTVALUENAME, true);
            }

            // complete progress bar of update 1
            Update1Progress = 360;

            // Update 4
            Update4Worker worker4 = new Update4Worker();
            // Update 4 starts only after update 1 finished without asking for a reboot, so the
            // updates never overlap.
            worker4.UpdateDone += new EventHandler(HandleUpdate4Done);

            Thread oThread4 = new Thread(new ThreadStart(worker4.DoWork));
            // The bar is shown before the worker starts, so it is visible from the first tick.
            Update4Visibility = Visibility.Visible; // Show progressbar for this update
            oThread4.Start();

            // Fake progessbar due to the missing status of running process
            while (!_update4Finished)
            {
                Thread.Sleep(1000); // This is needed, otherwise operation below executed too often
                // Same one-per-second count capped at 360 as for update 1.
                if (Update4Progress < 360)
                {
                    Update4Progress++;
                }
            }

            // complete progress bar of update 4
            Update4Progress = 360;

            // Update 5
            Update5Worker worker5 = new Update5Worker();
            worker5.UpdateDone += new EventHandler(HandleUpdate5Done);

            Thread oThread5 = new Thread(new ThreadStart(worker5.DoWork));
            Update5Visibility = Visibility.Visible; // Show progressbar for this update
            oThread5.Start();

            // Fake progessbar due to the missing status of running process
            while (!_update5Finished)
            {
                Thread.Sleep(1000); // This is needed, otherwise operation below executed too often
                if (Update5Progress < 360)
                {
                    Update5Progress++;
                }
            }

            // complete progress bar of update 5
            Update5Progress = 360;

            // All background update processes have been finished
            using (RegistryKey setupKey = Registry.CurrentUser.CreateSubKey(RegistryHelper.REG_SIRONASETUPKEY + "\\" + _PrereqGuid.ToString()))
            {
                // Set while the GUID subkey is open; creating that subkey writes no values.
                UpdatesInstalled = true;
            }

            // Closing is allowed again only now, after every worker has reported done.
            _closePermitted = true;
            // Ends the nested loop, so installPrereq sees UpdatesInstalled true and reboots.
            Dispatcher.InvokeShutdown(); // Regular exit of custom DispatcherFrame due to regular updates
            return;
        }


        /// <summary>
        /// Raised on the worker's thread; it only sets the flag that the polling loop reads.
        /// </summary>
        void HandleUpdate1Done(object sender, EventArgs args)
        {
            _update1Finished = true;
        }

        void HandleUpdate4Done(object sender, EventArgs args)
        {
            _update4Finished = true;
        }

        void HandleUpdate5Done(object sender, EventArgs args)
        {
            _update5Finished = true;
        }

        // Reboots Windows. We need to have the process - or application - running
        // again to take control and continue the updates. Therefore we need
        // an entry in the runonce key.
        private void TriggerReboot(bool isForced)
        {
            // CodeBase is a file URI of the running assembly; LocalPath turns it into a file path.
            Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            string path = uri.LocalPath.Replace('/', '\\');

            string rkName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
            // RunOnce under the current user starts the stored path once at that user's next
            // logon, then Windows removes the entry.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(rkName, true))
            {
                // A fixed value name, so each reboot replaces the same entry instead of adding
                // another.
                key.SetValue("EvvovikSetupLauncher", path);
            }

            // /r restarts and /t 0 removes the delay; /f also closes running applications without
            // asking.
            if (isForced)
            {
                // Forced shutdown with reboot
                Process.Start("shutdown.exe", "/r /f /t 0");
            }
            else
            {
                // Hardware and software are notified of the shutdown
                Process.Start("shutdown.exe", "/r /t 0");

            }
        }

    }
}
