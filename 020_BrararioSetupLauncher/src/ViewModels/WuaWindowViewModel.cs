/*
 * Runs the Windows Update window: on start, three updates are installed one after another, each on
 * its own worker thread, while a background thread counts timed progress values for the view. The
 * command handler waits in a nested dispatcher loop that keeps the window live until the
 * background thread shuts the dispatcher down. A reboot counter in the current user's setup
 * registry key picks the start or reset texts and rises each time the first update needs a
 * restart. Every run that gets past the reset check ends by registering the launcher under RunOnce
 * and restarting Windows.
 */
using System;
using System.ComponentModel;
using System.Security.Principal;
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
using System.Runtime.InteropServices;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Resources;

namespace Brarario.Setup.Launcher.ViewModels
{
    /// <summary>
    /// Its fields are shared by the UI thread, the BackgroundJobs thread and the three update
    /// worker threads.
    /// </summary>
    internal class WuaWindowViewModel : ViewModelBase
    {
        ICommand _loadedCommand;
        ICommand _wuaUpdateCommand;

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
        /// <summary>
        /// Toplabel
        /// </summary>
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

        private Visibility _update2Visibility;
        /// <summary>
        /// visibility of update2
        /// </summary>
        public Visibility Update2Visibility
        {
            get { return _update2Visibility; }
            private set
            {
                if (_update2Visibility != value)
                {
                    _update2Visibility = value;
                    RaisePropertyChanged("Update2Visibility");
                }
            }
        }

        private Visibility _update3Visibility;
        /// <summary>
        /// visibility of update3
        /// </summary>
        public Visibility Update3Visibility
        {
            get { return _update3Visibility; }
            private set
            {
                if (_update3Visibility != value)
                {
                    _update3Visibility = value;
                    RaisePropertyChanged("Update3Visibility");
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
        /// Dispatcher of application. Used for Invokes in Setup dialog.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Closed once the nested dispatcher loop returns, after the reboot has been started.
        /// </summary>
        Window _window;
        /// <summary>
        /// Raised once a second by BackgroundJobs up to 360, then set to 360 when its update
        /// reports done.
        /// </summary>
        int _update1Progress;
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

        int _update2Progress;
        public int Update2Progress
        {
            get { return _update2Progress; }
            set
            {
                if (_update2Progress != value)
                {
                    _update2Progress = value;
                    RaisePropertyChanged("Update2Progress");
                }
            }
        }

        int _update3Progress;
        public int Update3Progress
        {
            get { return _update3Progress; }
            set
            {
                if (_update3Progress != value)
                {
                    _update3Progress = value;
                    RaisePropertyChanged("Update3Progress");
                }
            }
        }

        /// <summary>
        /// Copy of the registry counter; the setter does not write back to the registry.
        /// </summary>
        int _rebootCount;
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
        /// Constructor of ViewModel
        /// </summary>
        /// <param name="window">The View (window) itself</param>
        public WuaWindowViewModel(Window window)
        {
            // Captures the UI thread's dispatcher, which BackgroundJobs later shuts down to end
            // the nested loop in executeWuaUpdate.
            WuaWindowViewModel.Dispatcher = Dispatcher.CurrentDispatcher;
            _window = window;

            _closePermitted = true;
            _update1Finished = false;
            _update2Finished = false;
            _update3Finished = false;
            this.Update1Progress = 0;
            this.Update2Progress = 0;
            this.Update3Progress = 0;
            this.Update1Visibility = Visibility.Hidden;
            this.Update2Visibility = Visibility.Hidden;
            this.Update3Visibility = Visibility.Hidden;

            // An absent value keeps the count at 0.
            using (RegistryKey setupKey = RegistryHelper.CreateOrOpenKey(RegistryHelper.REG_SIRONASETUPKEY, RegistryCategory.CurrentUser))
            {
                int rebootCount = 0;
                Object oRebootCount = setupKey.GetValue(RegistryHelper.REG_REBOOTVALUENAME);
                if (oRebootCount != null)
                {
                    // Unparsable text also yields 0, as TryParse outputs 0 on failure.
                    int.TryParse(oRebootCount.ToString(), out rebootCount);
                }
                RebootCount = rebootCount;
            }

            // Below 3 the start texts are shown; from 3 on the button offers to reset the counter.
            if (RebootCount < 3)
            {
                Title = SetupLauncherRes.WUA_WINDOW_TITLE;
                ButtonText = SetupLauncherRes.WUA_WINDOW_START_BUTTON_CONTENT;
                CancelButtonText = SetupLauncherRes.WUA_WINDOW_CANCEL_BUTTON_CONTENT;
                UpdateInfoText = SetupLauncherRes.WUA_WINDOW_UPDATEINFO_TEXT;
            }
            else
            {
                Title = SetupLauncherRes.WUA_WINDOW_TITLE;
                ButtonText = SetupLauncherRes.WUA_WINDOW_RESET_BUTTON_CONTENT;
                CancelButtonText = SetupLauncherRes.WUA_WINDOW_CANCEL_BUTTON_CONTENT;
                UpdateInfoText = SetupLauncherRes.WUA_WINDOW_CLEARREBOOTCOUNTER_TEXT;
            }

        }

        /// <summary>
        /// Windows update command
        /// </summary>
        public ICommand WuaUpdateCommand
        {
            get
            {
                if (_wuaUpdateCommand == null)
                {
                    // Has no can-execute check, so the start button is never disabled by the
                    // command.
                    _wuaUpdateCommand = new RelayCommand(executeWuaUpdate);
                }
                return _wuaUpdateCommand;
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
        /// Blocks in a nested dispatcher loop until BackgroundJobs finishes, then reboots whichever
        /// way that thread ended.
        /// </summary>
        private void executeWuaUpdate()
        {
            // Closing is not permitted while updates are running
            _closePermitted = false;

            // If reboot count reaches the maximum, clear Reboot Counter and trigger reboot
            if (RebootCount >= 3)
            {
                // With the count at 3 or more, the counter is deleted and the machine restarts
                // without installing anything.
                using (RegistryKey setupKey = RegistryHelper.CreateOrOpenKey(RegistryHelper.REG_SIRONASETUPKEY, RegistryCategory.CurrentUser))
                {
                    RegistryHelper.TryDeleteValue(setupKey, RegistryHelper.REG_REBOOTVALUENAME, true);
                }
                // Writes the RunOnce entry before the window closes.
                TriggerReboot(true);
                // close dispatcherframe/window
                _window.Close();
                return;

            }

            // Hide elements of MainWindow and activate Updateprogress elements
            ButtonVisibility = Visibility.Hidden;
            // Only the first bar is shown; the others appear as their updates begin.
            Update1Visibility = Visibility.Visible;
            Update2Visibility = Visibility.Hidden;
            Update3Visibility = Visibility.Hidden;

            // Create new background thread for gui updates
            Thread customContext = new Thread(BackgroundJobs);
            // Must start before Dispatcher.Run, since only this thread shuts the dispatcher down.
            customContext.Start();

            // Main thread is running dispatcher to enable progressbar updates
            // dispatcherframe is ended with call of Dispatcher.InvokeShutdown
            System.Windows.Threading.Dispatcher.Run();

            // Reached on both exits of BackgroundJobs, so a run that stopped after update 1 and a
            // complete run both reboot.
            TriggerReboot(true);
            // close dispatcherframe/window
            _window.Close();
        }

        /// <summary>
        /// False from the start of executeWuaUpdate until BackgroundJobs has finished its work.
        /// </summary>
        private bool _closePermitted;
        private bool _update1Finished;
        private bool _update2Finished;
        private bool _update3Finished;
        /// <summary>
        /// LoadedCommand calls this; it has no effect.
        /// </summary>
        private void loaded()
        {
            // not needed
        }

        /// <summary>
        /// Takes the closing arguments of the window, or null when there are none.
        /// </summary>
        private void closeWindow(CancelEventArgs eventArgs)
        {
            if (!_closePermitted)
            {
                // Close of window is not permitted currently - cancel it
                if (eventArgs != null)
                {
                    // Stops the window from closing while the updates run.
                    eventArgs.Cancel = true;
                }
            }
            else
            {
                // When closing is permitted and arguments are present, the close simply continues.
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
                // Handler attached before the thread starts so the completion event cannot be
                // missed.
                worker1.UpdateDone += new EventHandler(HandleUpdate1Done);
                Thread oThread1 = new Thread(new ThreadStart(worker1.DoWork));
                oThread1.Start();

                // Fake progessbar due to the missing status of running process
                while (!_update1Finished)
                {
                    Thread.Sleep(1000); // This is needed, otherwise operation below executed too often
                    // The count stops at 360 however long the update takes.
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
                    // Reopened before the loop ends so executeWuaUpdate can close the window.
                    _closePermitted = true;

                    // Makes Dispatcher.Run in executeWuaUpdate return, which then reboots; each
                    // such run adds one to the counter, so a counter of 0 reaches 3 after three
                    // reboots.
                    Dispatcher.InvokeShutdown(); // Regular exit of custom DispatcherFrame due to regular updates

                    // Updates 2 and 3 are not started in this run.
                    return; // no reboot at the moment; will be triggered when all actions has been completed
                }

                // DispatcherFrame ended normaly, reset reboot counter for further reboot-required updates
                RegistryHelper.TryDeleteValue(setupKey, RegistryHelper.REG_REBOOTVALUENAME, true);
            }

            // complete progress bar of update 1
            Update1Progress = 360;

            // Update 2
            Update2Worker worker2 = new Update2Worker();
            // Starts only after update 1 ended without needing a reboot, keeping the updates one
            // at a time.
            worker2.UpdateDone += new EventHandler(HandleUpdate2Done);

            Thread oThread2 = new Thread(new ThreadStart(worker2.DoWork));
            // Bar made visible before the worker starts.
            Update2Visibility = Visibility.Visible; // Show progressbar for this update
            oThread2.Start();

            // Fake progessbar due to the missing status of running process
            while (!_update2Finished)
            {
                Thread.Sleep(1000); // This is needed, otherwise operation below executed too often
                // Same capped one-per-second count as update 1.
                if (Update2Progress < 360)
                {
                    Update2Progress++;
                }
            }

            // complete progress bar of update 2
            Update2Progress = 360;

            // Update 3
            Update3Worker worker3 = new Update3Worker();
            worker3.UpdateDone += new EventHandler(HandleUpdate3Done);

            Thread oThread3 = new Thread(new ThreadStart(worker3.DoWork));
            Update3Visibility = Visibility.Visible; // Show progressbar for this update
            oThread3.Start();

            // Fake progessbar due to the missing status of running process
            while (!_update3Finished)
            {
                Thread.Sleep(1000); // This is needed, otherwise operation below executed too often
                if (Update3Progress < 360)
                {
                    Update3Progress++;
                }
            }

            // complete progress bar of update 3
            Update3Progress = 360;

            // All three updates have reported done, so closing is allowed again.
            _closePermitted = true;
            // Ends the nested loop so executeWuaUpdate can reboot and close the window.
            Dispatcher.InvokeShutdown(); // Regular exit of custom DispatcherFrame due to regular updates
            return;
        }


        /// <summary>
        /// Called on the worker thread; only sets the flag polled by BackgroundJobs.
        /// </summary>
        void HandleUpdate1Done(object sender, EventArgs args)
        {
            _update1Finished = true;
        }

        void HandleUpdate2Done(object sender, EventArgs args)
        {
            _update2Finished = true;
        }

        void HandleUpdate3Done(object sender, EventArgs args)
        {
            _update3Finished = true;
        }

        // Reboots Windows. We need to have the process - or application - running
        // again to take control and continue the updates. Therefore we need
        // an entry in the runonce key.
        private void TriggerReboot(bool isForced)
        {
            // Converts the assembly's file URI CodeBase into a local path for the RunOnce entry.
            Uri uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            string path = uri.LocalPath.Replace('/', '\\');

            string rkName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
            // The current user's RunOnce entry starts the launcher once at the next logon and is
            // then removed by Windows.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(rkName, true))
            {
                key.SetValue("EvvovikSetupLauncher", path);
            }

            // /r with /t 0 restarts at once; /f also forces open applications to close.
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
