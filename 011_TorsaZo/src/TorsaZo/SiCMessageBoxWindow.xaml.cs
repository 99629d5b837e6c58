/*
 * Hosts the message box control in a borderless, transparent modal window laid over the owner's
 * client area. The static Show first looks in the configuration for an answer remembered under the
 * caption and text. If none is stored, it builds the window, places it and runs ShowDialog.
 * Window_Loaded passes the data to the control, whose Result event sets DialogResult to true and
 * closes the window. Closing with Escape leaves the result false, and the box then reports the
 * control's ResultESC instead.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using TorsaZo;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace TorsaZo
{
    public partial class SiCMessageBoxWindow : Window
    {
        protected SiSMessageBoxData data;
        protected IntPtr ptrData = IntPtr.Zero;

        /// <summary>
        /// Owner is assigned before InitializeComponent; without an owner argument, the
        /// application's main window is used. WPF refuses an owner that has never been shown, and
        /// the empty catch then leaves the box without an owner.
        /// </summary>
        protected SiCMessageBoxWindow(Window owner, SiSMessageBoxData data, IntPtr ptrData)
        {
            this.data = data;
            this.ptrData = ptrData;

            Owner = null;
            if (owner == null)
            {
                try
                {
                    Owner = Application.Current.MainWindow;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    Owner = owner;
                }
                catch (Exception)
                {
                }
            }
            InitializeComponent();
        }

        /// <summary>
        /// The hook can only be attached once the window has its native handle, which exists when
        /// this override runs.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(HwndSourceHook);
            }
        }

        protected IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {   // MsgCode.WM_SHOWWINDOW == 
            // On each show message this passes a system-menu item and flag to EnableMenuItem.
            // Returning zero with handled left false lets WPF process the message as usual.
            if (msg == 0x0018)
            {
                var systemMenu = SiCWin32Helper.GetSystemMenu(hwnd, false);
                if (systemMenu != IntPtr.Zero)
                {
                    SiCWin32Helper.EnableMenuItem(systemMenu, 0xF060, 0x0001);
                }
            }
            return IntPtr.Zero;
        }

        #region public static methods
        /// <summary>
        /// Shows a placed message box control internally hosted in a modal window
        /// </summary>
        /// <param name="data">SiCMessageBoxData structure containing all information of the requested message</param>
        /// <param name="ptrData">
        /// ptrData allows busy message boxes to realize the abort button by callback mechanism
        /// let the client set back the variable with the MsgBoxBusyAbortCallback and handle
        /// the cancellation from outside the UI. The callback must not be handled in the UI context,
        /// because this blocks the UI (!!). Instead a thread must be created to handle this which
        /// then may perform callbacks with intervals
        /// </param>
        public static void Show(Window owner, SiSMessageBoxData data, IntPtr ptrData)
        {
            // With eMBF_RememberAnswer set, a stored answer skips the dialog. 32000 is the default
            // returned when no entry exists; any other value is cast to EMessageBoxResult and
            // returned in data.eResult without showing anything.
            if ((data.eFlags & EMessageBoxFlags.eMBF_RememberAnswer) == EMessageBoxFlags.eMBF_RememberAnswer)
            {
                var nUndefiniedValue = 32000;
                var nRememberedResult = SiCConfigurationManager.Instance.GetConfigInt(SiCConfigurationManager.SiEConfigSection.RememberedAnswers, GenerateRememberKey(data), nUndefiniedValue);
                if (nRememberedResult != nUndefiniedValue)
                {
                    try
                    {
                        data.eResult = (EMessageBoxResult)nRememberedResult;
                    }
                    catch (Exception eEx)
                    {
                        throw new ApplicationException("SiCAPIMessageGUIShowMessageBox.Confirm(Remembered Answer)", eEx);
                    }
                    return;
                }
            }


            // Create message box window that internally encapsulates the message box control
            var window = new SiCMessageBoxWindow(owner, data, ptrData);

            // Set custom location
            var bSuccess = false;
            // The window covers the owner's client rectangle in screen coordinates, so the
            // control's backdrop dims exactly that area. Placement counts as successful only if
            // the owner is visible. Otherwise, or after any exception, the box is centred at 800
            // by 600 and gets its own taskbar entry.
            if (owner != null)
            {
                try
                {
                    IntPtr hwnd = new WindowInteropHelper(owner).Handle;
                    if (hwnd != IntPtr.Zero)
                    {
                        SiCWin32Helper.Types.RECT rc =
                            SiCWin32Helper.GetClientRectScreenCoords(hwnd);
                        window.Left = rc.left + 0;
                        window.Top = rc.top + 0;
                        window.Width = rc.right - rc.left; // Actually not necessary
                        window.Height = rc.bottom - rc.top; // Actually not necessary
                        bSuccess = owner.IsVisible;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!bSuccess)
            {
                window.ShowInTaskbar = true;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Width = 800;
                window.Height = 600;
            }

            // Show message box as modal window
            try
            {
                // ShowDialog returns true only when the control's Result handler set DialogResult.
                // Any other close gives ResultESC as the answer, e.g. No for a YesNo box closed
                // with Escape. The remembered answer is saved only on the true path.
                var res = window.ShowDialog();
                if (res.HasValue && res.Value)
                {
                    data.eResult = window.data.eResult;
                    if (window.SiCMessageBox.IsRememberAnswerChecked())
                    {
                        SiCConfigurationManager.Instance.SetConfigInt(SiCConfigurationManager.SiEConfigSection.RememberedAnswers,
                            GenerateRememberKey(data),(int)data.eResult);
                    }
                }
                else
                {
                    data.eResult = window.SiCMessageBox.ResultESC;
                }
            }
            catch (Exception)
            {
                data.eResult = window.SiCMessageBox.ResultESC;
            }
        }
        #endregion

        #region event handling
        /// <summary>
        /// This is the only place where the data reaches the control. Because the control is
        /// already initialized, its Show opens the floater at once.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.SiCMessageBox.Show(data, ptrData);
        }

        /// <summary>
        /// The control is the sender, and its Data now carries the answer; it replaces the window's
        /// copy before the window closes.
        /// </summary>
        void SiCMessageBox_Result(object sender, RoutedEventArgs e)
        {
            SiCMessageBoxControl msgbox = (SiCMessageBoxControl)sender;
            data = msgbox.Data;
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Handles an Escape the control left unhandled, as in YesNo or AbortRetryIgnore boxes, by
        /// closing without a dialog result.
        /// </summary>
        void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                this.Close();
            }
        }
        #endregion

        /// <summary>
        /// Caption and text are joined with no separator, e.g. "Delete" and "Sure?" give
        /// "DeleteSure?", so the same message always shares one remembered answer.
        /// </summary>
        private static String GenerateRememberKey(SiSMessageBoxData data)
        {
            return data.sCaption + data.sText;
        }
    }
}
