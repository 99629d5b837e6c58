/*
 * Drives the message box panel. Show takes a SiSMessageBoxData and fills caption, text and error
 * code, then picks the colour, the button set, the default button and the Escape answer, and
 * ShowDelayed selects an icon floater. Visibility runs through visual states: ShowFloater jumps to
 * InitMessage, and when that storyboard completes, InitCompleted moves on to the state named in
 * TargetSwitch while TempBGOn fades in the dark backdrop. A button click or an accepted Escape
 * writes the answer into Data.eResult and raises the bubbling Result event. Instances can be
 * reused, so CanCloseESC, ResultESC and the button contents carry over between calls, and Show
 * resets them first.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace TorsaZo
{
    public partial class SiCMessageBoxControl : UserControl, INotifyPropertyChanged
    {
        #region Members
        private Brush _backgroundBrush;
        /// <summary>
        /// Tint colour of the panel. The setter raises PropertyChanged because both tint rectangles
        /// bind to it by element name, so assigning a new brush repaints them.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set { _backgroundBrush = value; RaisePropertyChanged("BackgroundBrush"); }
        }
        /// <summary>
        /// Name of the visual state that InitCompleted moves to once an Init storyboard finishes.
        /// It holds an icon state such as Error or Info while opening, and Intermediate while
        /// closing.
        /// </summary>
        private String TargetSwitch;
        /// <summary>
        /// Records whether the open box is an error or a message, so the close path replays the
        /// matching storyboard. InitError also fades in the error details area.
        /// </summary>
        private ELastInitWindow LastInitWindow;

        /// <summary>
        /// Message data of the current Show. The button and Escape handlers write the chosen answer
        /// into its eResult before raising Result, and the hosting window reads it back from here.
        /// </summary>
        public SiSMessageBoxData Data;
        #endregion

        #region Event handling
        /// <summary>
        /// Bubbling routed event raised once an answer is in Data.eResult, either from a button
        /// click or from Escape when CanCloseESC allows it.
        /// </summary>
        public event RoutedEventHandler Result
        {
            add { AddHandler(ResultEvent, value); }
            remove { RemoveHandler(ResultEvent, value); }
        }
        public static readonly RoutedEvent ResultEvent = EventManager.RegisterRoutedEvent("Result", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SiCMessageBoxControl));
        #endregion Event handling

        #region constructors
        private enum ELastInitWindow : int
        {
            eLIW_InitMessage = 0,
            eLIW_InitError = 1
        };
        /// <summary>
        /// Whether Escape inside the control answers the box. Show sets it for each button set;
        /// when it is false, the key is left unhandled and bubbles on to the parent.
        /// </summary>
        public Boolean CanCloseESC = true;
        /// <summary>
        /// Answer written into Data.eResult when Escape is accepted. The hosting window also falls
        /// back to it when the dialog closes without a button.
        /// </summary>
        public EMessageBoxResult ResultESC = EMessageBoxResult.eMBR_Cancel;
        /// <summary>
        /// Pointer passed in through Show; this class only stores it.
        /// </summary>
        public IntPtr PtrData = IntPtr.Zero;

        public SiCMessageBoxControl()
        {
            InitializeComponent();
            // Starts at the hidden state, so a storyboard that completes before any Show leaves
            // the panel invisible.
            TargetSwitch = "Intermediate";
        }
        #endregion Constructors

        /// <summary>
        /// On load this forces the hidden state without transitions and removes the backdrop, then
        /// runs the same icon selection that Show uses. Exceptions are swallowed, so none escapes
        /// the Loaded handler.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ApplyTemplate();
                VisualStateManager.GoToState(this, "Intermediate", false);
                LastInitWindow = ELastInitWindow.eLIW_InitError;

                VisualStateManager.GoToState(this, "TempBGOff", false);

                ShowTestButtons(false);

                ShowDelayed();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True when the user ticked the remember checkbox, which is visible only when
        /// eMBF_RememberAnswer was set.
        /// </summary>
        public Boolean IsRememberAnswerChecked()
        {
            return RememberAnswer.IsChecked.Value;
        }

        /// <summary>
        /// Only applies for static functions of this class. If the client creates individual
        /// instances of SiCMessageBoxControl and uses them repeatedly, the user control will remain
        /// loaded between immediately subsequent calls. Show is the manual replacement for Loaded
        /// in these cases.
        /// </summary>
        /// <param name="data">contains information about buttons, messages and icons</param>
        public void Show(SiSMessageBoxData data, IntPtr ptrData)
        {
            // Data is stored first because ShowDelayed and both answer handlers read the field,
            // not the parameter.
            Data = data;
            // Schemes other than Default, Dark and Mint keep whatever brush was set before, which
            // is none on a fresh instance.
            if (Data != null && Data.useColorScheme == EColorSchemes.Default)
            {
                BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3A68AC"));
            }
            else if (Data != null && Data.useColorScheme == EColorSchemes.Dark)
            {
                BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E9E9E"));
            }
            else if (Data != null && Data.useColorScheme == EColorSchemes.Mint)
            {
                BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9EB4B9"));
            }
            PtrData = ptrData;

            // A null or empty caption falls back to the main window's title.
            if (string.IsNullOrEmpty(data.sCaption)) WindowHeadline.Text = Application.Current.MainWindow.Title; else WindowHeadline.Text = data.sCaption;
            WindowMainText.Text = data.sText;
            ErrorCode.Text = data.sErrorCode;
            // Initialize buttons
            Button1.Content = "";
            // Every content is cleared because ShowButtons later collapses each button whose
            // content text is empty. A button the chosen set leaves out therefore stays hidden,
            // even on a reused instance.
            Button2.Content = "";
            Button3.Content = "";
            Button4.Content = "";
            // IsDefault is cleared on all four buttons so that only the button picked below reacts
            // to Enter.
            Button1.IsDefault = false;
            Button2.IsDefault = false;
            Button3.IsDefault = false;
            Button4.IsDefault = false;
            // The checkbox is collapsed again when the flag is missing, because a reused instance
            // may still show it from the previous call.
            if ((data.eFlags & EMessageBoxFlags.eMBF_RememberAnswer) == EMessageBoxFlags.eMBF_RememberAnswer)
            {
                RememberAnswer.Visibility = Visibility.Visible;
            }
            else
            {
                RememberAnswer.Visibility = Visibility.Collapsed;
            }
            // The default-button bits are tested in the order 2, 3, 4 and the first match wins;
            // with none set, Button1 is the default. Example: an eType containing
            // eMBT_DefaultButton3 makes Button3 the Enter target and gives it focus.
            if ((data.eType & EMessageBoxType.eMBT_DefaultButton2) == EMessageBoxType.eMBT_DefaultButton2)
            {
                Button2.IsDefault = true;
                Button2.Focus();
            }
            else if ((data.eType & EMessageBoxType.eMBT_DefaultButton3) == EMessageBoxType.eMBT_DefaultButton3)
            {
                Button3.IsDefault = true;
                Button3.Focus();
            }
            else if ((data.eType & EMessageBoxType.eMBT_DefaultButton4) == EMessageBoxType.eMBT_DefaultButton4)
            {
                Button4.IsDefault = true;
                Button4.Focus();
            }
            else
            {

                 Button1.IsDefault = true;
                 Button1.Focus();
            }
            // With eMBF_HideButtons all four contents stay empty, so ShowButtons collapses every
            // button. CanCloseESC and ResultESC then keep their values from the previous Show, or
            // their initial true and Cancel.
            if ((Data.eFlags & EMessageBoxFlags.eMBF_HideButtons) == EMessageBoxFlags.eMBF_HideButtons)
            {
                // e.g. setup wizard "Please Wait..." message. No interaction possible, except
                // all code of the client window stops and then somehow the timer message must
                // be closed in the internal coordination
            }
            else
            {
                // Only the low four bits select the button set, and any bits outside 0x0F are
                // ignored here. A value that matches no case leaves every button empty and
                // collapsed.
                EMessageBoxType eType = data.eType & ((EMessageBoxType)0x0F);
                // Reset before the switch so each box starts with Escape allowed and answering
                // Cancel. Only the OK, AbortRetryIgnore and YesNo sets change this.
                ResultESC = EMessageBoxResult.eMBR_Cancel;
                CanCloseESC = true;
                switch (eType)
                {
                    // The value matching eMBT_DefaultButton1 yields a single OK button, so Escape
                    // answers Ok.
                    case EMessageBoxType.eMBT_DefaultButton1:
                        Button1.Content = FindResource("IDS_Button_OK");
                        Button1.Result = EMessageBoxResult.eMBR_Ok;
                        ResultESC = EMessageBoxResult.eMBR_Ok; // ESC definition only relevant for error messages
                        break;
                    case EMessageBoxType.eMBT_OkCancel:
                        Button1.Content = FindResource("IDS_Button_OK");
                        Button1.Result = EMessageBoxResult.eMBR_Ok;
                        Button2.Content = FindResource("IDS_Button_Cancel");
                        Button2.Result = EMessageBoxResult.eMBR_Cancel;
                        break;
                    // Escape is refused inside the control here, so the key bubbles to the window.
                    // The window closes without a dialog result, and its Show then reports
                    // ResultESC, which is Abort.
                    case EMessageBoxType.eMBT_AbortRetryIgnore:
                        Button1.Content = FindResource("IDS_Button_Abort");
                        Button1.Result = EMessageBoxResult.eMBR_Abort;
                        Button2.Content = FindResource("IDS_Button_Retry");
                        Button2.Result = EMessageBoxResult.eMBR_Retry;
                        Button3.Content = FindResource("IDS_Button_Ignore");
                        Button3.Result = EMessageBoxResult.eMBR_Ignore;
                        ResultESC = EMessageBoxResult.eMBR_Abort; // ESC definition only relevant for error messages
                        CanCloseESC = false;
                        break;
                    // Same Escape handling as AbortRetryIgnore: the window's Escape close ends up
                    // reporting No.
                    case EMessageBoxType.eMBT_YesNo:
                        Button1.Content = FindResource("IDS_Button_Yes");
                        Button1.Result = EMessageBoxResult.eMBR_Yes;
                        Button2.Content = FindResource("IDS_Button_No");
                        Button2.Result = EMessageBoxResult.eMBR_No;
                        ResultESC = EMessageBoxResult.eMBR_No;
                        CanCloseESC = false;
                        break;
                    case EMessageBoxType.eMBT_YesNoCancel:
                        Button1.Content = FindResource("IDS_Button_Yes");
                        Button1.Result = EMessageBoxResult.eMBR_Yes;
                        Button2.Content = FindResource("IDS_Button_No");
                        Button2.Result = EMessageBoxResult.eMBR_No;
                        Button3.Content = FindResource("IDS_Button_Cancel");
                        Button3.Result = EMessageBoxResult.eMBR_Cancel;
                        break;
                    case EMessageBoxType.eMBT_RetryCancel:
                        Button1.Content = FindResource("IDS_Button_Retry");
                        Button1.Result = EMessageBoxResult.eMBR_Retry;
                        Button2.Content = FindResource("IDS_Button_Cancel");
                        Button2.Result = EMessageBoxResult.eMBR_Cancel;
                        break;
                    case EMessageBoxType.eMBT_CancelRetryContinue:
                        Button1.Content = FindResource("IDS_Button_Cancel");
                        Button1.Result = EMessageBoxResult.eMBR_Cancel;
                        Button2.Content = FindResource("IDS_Button_Retry");
                        Button2.Result = EMessageBoxResult.eMBR_Retry;
                        Button3.Content = FindResource("IDS_Button_Continue");
                        Button3.Result = EMessageBoxResult.eMBR_Continue;
                        break;
                }
            }

            // On an already initialized control, such as a reused instance or a call from the
            // window's Loaded handler, the floater is shown right away.
            if (this.IsInitialized)
            {
                ShowDelayed();
            }
        }

        /// <summary>
        /// The control takes focus first and the default button is focused again afterwards;
        /// otherwise focusing the control would leave the button without keyboard focus.
        /// </summary>
        private void ShowDelayed()
        {
            Focus();
            // Determine final floater state and make it visible
            if ((Data.eType & EMessageBoxType.eMBT_DefaultButton2) == EMessageBoxType.eMBT_DefaultButton2)
            {
                Button2.Focus();
            }
            else if ((Data.eType & EMessageBoxType.eMBT_DefaultButton3) == EMessageBoxType.eMBT_DefaultButton3)
            {
                Button3.Focus();
            }
            else if ((Data.eType & EMessageBoxType.eMBT_DefaultButton4) == EMessageBoxType.eMBT_DefaultButton4)
            {
                Button4.Focus();
            }
            else
            {
                Button1.Focus();
            }

            // The tests run in order and the first match wins. Besides the three error icons, a
            // full match of eMBT_RetryCancel's bits also selects the error floater. With no icon
            // bit set, the box falls back to the info floater.
            if ((Data.eType & EMessageBoxType.eMBT_IconStop) == EMessageBoxType.eMBT_IconStop
                || (Data.eType & EMessageBoxType.eMBT_IconError) == EMessageBoxType.eMBT_IconError
                || (Data.eType & EMessageBoxType.eMBT_IconHand) == EMessageBoxType.eMBT_IconHand
                || (Data.eType & EMessageBoxType.eMBT_RetryCancel) == EMessageBoxType.eMBT_RetryCancel)
            {
                ShowErrorFloater();
            }
            else if ((Data.eType & EMessageBoxType.eMBT_IconWarning) == EMessageBoxType.eMBT_IconWarning
                  || (Data.eType & EMessageBoxType.eMBT_IconExclamation) == EMessageBoxType.eMBT_IconExclamation)
            {
                ShowWarningFloater();
            }
            else if ((Data.eType & EMessageBoxType.eMBT_IconQuestion) == EMessageBoxType.eMBT_IconQuestion)
            {
                ShowConfirmationFloater();
            }
            else // Information
            {
                ShowInfoFloater();
            }
        }

        /// <summary>
        /// A button is shown only when its content text is non-empty. Example: for OkCancel,
        /// Button3 and Button4 keep empty content and collapse.
        /// </summary>
        private void ShowButtons()
        {
            Button1.Visibility = (Button1.Content.ToString().Length > 0) ? Visibility.Visible : Visibility.Collapsed;
            Button2.Visibility = (Button2.Content.ToString().Length > 0) ? Visibility.Visible : Visibility.Collapsed;
            Button3.Visibility = (Button3.Content.ToString().Length > 0) ? Visibility.Visible : Visibility.Collapsed;
            Button4.Visibility = (Button4.Content.ToString().Length > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Error floaters show the error code area and close through InitError; message floaters
        /// collapse it and close through InitMessage.
        /// </summary>
        private void ShowErrorFloater()
        {
            TargetSwitch = "Error";
            LastInitWindow = ELastInitWindow.eLIW_InitError;

            ErrorSpecific.Visibility = Visibility.Visible;
            ShowFloater();
        }

        private void ShowFatalFloater()
        {
            TargetSwitch = "Fatal";
            LastInitWindow = ELastInitWindow.eLIW_InitError;

            ErrorSpecific.Visibility = Visibility.Visible;
            ShowFloater();
        }

        private void ShowConfirmationFloater()
        {
            TargetSwitch = "Confirmation";
            LastInitWindow = ELastInitWindow.eLIW_InitMessage;

            ErrorSpecific.Visibility = Visibility.Collapsed;
            ShowFloater();
        }

        private void ShowWarningFloater()
        {
            TargetSwitch = "Warning";
            LastInitWindow = ELastInitWindow.eLIW_InitMessage;

            ErrorSpecific.Visibility = Visibility.Collapsed;
            ShowFloater();
        }

        private void ShowInfoFloater()
        {
            TargetSwitch = "Info";
            LastInitWindow = ELastInitWindow.eLIW_InitMessage;

            ErrorSpecific.Visibility = Visibility.Collapsed;
            ShowFloater();
        }

        /// <summary>
        /// Every floater opens the same way. It collapses unused buttons and makes the control
        /// visible. It then jumps to InitMessage, whose storyboard fades the panel in over 0.2 s
        /// and, on completion, lets InitCompleted switch to TargetSwitch. Finally the backdrop
        /// fades to half opacity.
        /// </summary>
        private void ShowFloater() 
        {
            ShowButtons();
            if (Visibility != Visibility.Visible) Visibility = Visibility.Visible;

            // Set to non transition state and go to destination state
            // No transition animations required so false is the fastest possible value for this
            VisualStateManager.GoToState(this, "InitMessage", false);

            // Show background fader and determine TargetSwitch for internal completion after background fader
            VisualStateManager.GoToState(this, "TempBGOn", true);
        }

        /// <summary>
        /// Closing replays the opening storyboard with TargetSwitch already set to Intermediate, so
        /// when that storyboard completes, InitCompleted hides the panel; meanwhile TempBGOff fades
        /// out the backdrop.
        /// </summary>
        private void OnMessageBoxButton(object sender, RoutedEventArgs e)
        {
            TargetSwitch = "Intermediate"; // Go back to initial hidden state, after that member variable allows first state "In..."
            VisualStateManager.GoToState(this, "TempBGOff", true);
            switch (this.LastInitWindow)
            {
                case ELastInitWindow.eLIW_InitMessage:
                    VisualStateManager.GoToState(this, "InitMessage", true);
                    break;
                case ELastInitWindow.eLIW_InitError:
                    VisualStateManager.GoToState(this, "InitError", true);
                    break;
            }
            // Only a click from a SiCMessageBoxButton records an answer, and the type test is
            // exact. The button's Result is copied into Data.eResult before Result is raised, so
            // the window finds the answer already set.
            if (sender.GetType() == typeof(SiCMessageBoxButton))
            {
                SiCMessageBoxButton button = (SiCMessageBoxButton)sender;
                Data.eResult = button.Result;
                CanCloseESC = false; // Don't let the user make another ESC result after closing
                RaiseEvent(new RoutedEventArgs(ResultEvent, this));
            }
        }

        /// <summary>
        /// Empty body; calls to it have no effect.
        /// </summary>
        private void ShowTestButtons(Boolean bShow)
        {
        }
        private void HideTempTriggers(object sender, RoutedEventArgs e)
        {
            ShowTestButtons(false);
        }
        #region Notification
        /// <summary>
        /// Public entry for change notification that defers to the overridable OnPropertyChanged.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // test and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Completion handler of the InitMessage and InitError storyboards. It moves on to
        /// TargetSwitch, which is an icon state when opening and Intermediate when closing.
        /// </summary>
        private void InitCompleted(object sender, EventArgs e)
        {
            VisualStateManager.GoToState(this, TargetSwitch, true);
        }

        /// <summary>
        /// Escape answers only when CanCloseESC is true. Marking the key handled keeps the window's
        /// own Escape handler from closing the dialog as well. Example: in an OK box ResultESC is
        /// Ok, so Escape ends the box as if OK were clicked.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (CanCloseESC && e.Key == Key.Escape)
            {
                e.Handled = true;
                Data.eResult = ResultESC;
                RaiseEvent(new RoutedEventArgs(ResultEvent, this));
            }
        }

        private void SendReport_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
