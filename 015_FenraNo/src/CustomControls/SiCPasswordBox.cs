/*
 * Wraps a templated PasswordBox and can mirror its text into the bindable UnsafePassword property
 * in both directions. When the user types, the inner box raises PasswordChanged. Its handler
 * copies the text to UnsafePassword under a lock flag, updates IsPasswordSet and re-raises
 * PasswordChanged from this control. An outside change of UnsafePassword is pushed into the box
 * unless the lock is set. UnsetAllowUnsafePassword turns mirroring off, but only before loading.
 * Setting SetFocusSwitch to true focuses the box, and the value is then reset. Everything touching
 * the box waits for OnApplyTemplate to find PART_Password.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    [TemplatePart(Name = TemplatePartNamePassword, Type = typeof(PasswordBox))]
    public sealed class SiCPasswordBox : System.Windows.Controls.Control
    {
        /// <summary>
        /// The template must contain a PasswordBox with this name. Without it, every password
        /// member here returns null or does nothing.
        /// </summary>
        private const string TemplatePartNamePassword = "PART_Password";

        /// <summary>
        /// Null until OnApplyTemplate finds the part.
        /// </summary>
        private PasswordBox _currentPasswordBox;

        //Verhindert, dass das Übernehmen des eingegebenen Passworts in UnsafePassword das Password erneut setzt.
        private bool _isUnsafePasswordChangedLocked;

        /// <summary>
        /// True from the constructor. Once UnsetAllowUnsafePassword clears it, it is never set
        /// again, so both directions of mirroring stop for good and UnsafePassword keeps its last
        /// value.
        /// </summary>
        private bool _allowUnsafePassword;

        /// <summary>
        /// Dependency Property for the password.
        /// </summary>
        public static readonly DependencyProperty UnsafePasswordProperty = DependencyProperty.RegisterAttached("UnsafePassword", typeof(string),
                                                                                                               typeof(SiCPasswordBox),
                                                                                                               new FrameworkPropertyMetadata(
                                                                                                                                             string.Empty,
                                                                                                                                             UnsafePasswordPropertyChanged));

        /// <summary>
        /// Das Password im Klartext welches dann im PasswordBox angezeigt wird.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Zeichen, dass anstelle des Passwords angezeigt werden soll.")]
        [System.ComponentModel.Browsable(true)]
        public string UnsafePassword {
            get => (string)GetValue(UnsafePasswordProperty);
            set => SetValue(UnsafePasswordProperty, value);
        }

        /// <summary>
        /// Runs on every change of UnsafePassword on any element, since the property is registered
        /// as attached, but acts only for this control. A null value leaves the box as it is. The
        /// lock flag filters out changes that came from the box itself, so text just typed isn't
        /// written back into the box. If the part isn't there yet, nothing is lost, because
        /// OnApplyTemplate pushes the current value once the template is applied.
        /// </summary>
        private static void UnsafePasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var siCPasswordBox = sender as SiCPasswordBox;
            if (siCPasswordBox != null && args.NewValue != null && !siCPasswordBox._isUnsafePasswordChangedLocked
                && siCPasswordBox._currentPasswordBox != null) {
                siCPasswordBox.InvalidatePassword();
            }
        }


        /// <summary>
        /// Defaults to '*'. The value is only stored; no code in this class reads it.
        /// </summary>
        public static readonly DependencyProperty PasswordCharProperty = DependencyProperty.RegisterAttached("PasswordChar", typeof(char), typeof(SiCPasswordBox),new FrameworkPropertyMetadata('*', null));

        /// <summary>
        /// Setzt oder gibt das Zeichen zurück, das anstelle des Passwords angezeigt werden soll.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Zeichen, dass anstelle des Passwords angezeigt werden soll.")]
        [System.ComponentModel.Browsable(true)]
        public char PasswordChar {
            get => (char)GetValue(PasswordCharProperty);
            set => SetValue(PasswordCharProperty, value);
        }

        /// <summary>
        /// Das Password als SecureString, welches zurückgegeben wird.
        /// </summary>
        public SecureString SecurePassword {
            // Null before the template is applied.
            get => _currentPasswordBox != null ? _currentPasswordBox.SecurePassword : null;
        }

        /// <summary>
        /// Das Password im Klartext, welches zurückgegeben wird.
        /// </summary>
        public string Password {
            get => _currentPasswordBox != null ? _currentPasswordBox.Password : null;
            // Ignored while there is no inner box. Setting it raises the box's PasswordChanged, so
            // UnsafePassword, IsPasswordSet and this control's PasswordChanged follow. Unlike
            // UnsafePassword, this is a plain property and cannot be bound.
            set {
                if (_currentPasswordBox != null) {
                    _currentPasswordBox.Password = value;
                }
            }
        }

        /// <summary>
        /// Defaults to SiEStylePatternTextBox.Default. Like the watermark properties it is only
        /// stored; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty =
            DependencyProperty.Register("StylePattern", typeof(SiEStylePatternTextBox), typeof(SiCPasswordBox),
                new FrameworkPropertyMetadata(SiEStylePatternTextBox.Default));

        /// <summary>
        /// Gibt das visuelle Pattern (visueller Stil auch Erscheinungsbild genannt) welches diese SiCPasswordBox annehmen soll zurück oder setzt es.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButton annehmen soll.")]
        [System.ComponentModel.Browsable(true)]
        public SiEStylePatternTextBox StylePattern {
            get => (SiEStylePatternTextBox) GetValue(StylePatternProperty);
            set => SetValue(StylePatternProperty, value);
        }

        /// <summary>
        /// Diese Property ist nur internaler Natur und wird genutzt um die Funktion Focus via XAML nutzen zu können.
        /// </summary>
        public static readonly DependencyProperty SetFocusSwitchProperty =
            DependencyProperty.Register("SetFocusSwitch", typeof(bool), typeof(SiCPasswordBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SetFocusSwitchPropertyChanged));

        /// <summary>
        /// Gibt einen Wert zurück, der wie ein Tastschalter zu bedienen ist, bzw. setzt diesen falls gewünscht.
        /// Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus. Diese Property ist nur internaler Natur und wird genutzt um die Funktion Focus via XAML nutzen zu können.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.")]
        [System.ComponentModel.Browsable(true)]
        public bool SetFocusSwitch {
            get => (bool) GetValue(SetFocusSwitchProperty);
            set => SetValue(SetFocusSwitchProperty, value);
        }

        /// <summary>
        /// Acts only when the new value is true. A dependency property callback fires only on a
        /// change, so the value must be reset to false afterwards, or a second true would not focus
        /// again. The box is focused only if this control is enabled and focusable, and its whole
        /// text is selected first so that typing replaces it. The reset is queued in every true
        /// case, including when focusing was skipped.
        /// </summary>
        private static void SetFocusSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender as SiCPasswordBox;
            if (element != null && args.NewValue != null && (bool) args.NewValue) {
                if (element.IsEnabled && element.Focusable && element._currentPasswordBox != null) {
                    element._currentPasswordBox.SelectAll();
                    element._currentPasswordBox.Focus();
                }
                //wenn die Methode Focus (z.B.per XAML) aufgerufen wird, muss BindsTwoWayByDefault aktiv sein, damit die Focus-Funktion der Textbox aufgerufen wird.
                //und gleich hinterher muss diese Property dann wieder zurückgesetzt werden, damit der Focus beim nächsten Anzeigen von SiCPasswordBox nicht wieder gesetzt wird.
                //da beim Setzten auf false der Focus ansonsten scheinbar wieder verlohren geht - aus diesem Grund erfolgt die Umsetzung mit dem Dispatcher
                element.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                    // SetCurrentValue keeps an existing binding in place. Because the property
                    // binds two-way by default, the false also reaches the bound source. The
                    // change to false re-enters this callback, which ignores it.
                    element.SetCurrentValue(SetFocusSwitchProperty, false);
                }));
            }
        }

        /// <summary>
        /// Gibt an ob ein Passwort gesetzt ist oder nicht.
        /// </summary>
        public static readonly DependencyProperty IsPasswordSetProperty = DependencyProperty.Register("IsPasswordSet", typeof(bool), typeof(SiCPasswordBox),
                                                                                                      new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Kept in step by the box's PasswordChanged handler. It is true exactly when the box holds
        /// at least one character, and it keeps its default false until the template is applied.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der angibt ob ein Passwort gesetzt ist.")]
        [System.ComponentModel.Browsable(true)]
        public bool IsPasswordSet {
            get => (bool) GetValue(IsPasswordSetProperty);
            private set => SetValue(IsPasswordSetProperty, value);
        }

        /// <summary>
        /// Muss das Wasserzeichen der Textbox bestimmen
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(SiCPasswordBox),
                                                                                                  new FrameworkPropertyMetadata(string.Empty,
                                                                                                                                null));

        /// <summary>
        /// Muss anzeigen ob das Wasserzeichen angezeigt werden soll
        /// </summary>
        public static readonly DependencyProperty ShowWatermarkProperty = DependencyProperty.Register("ShowWatermark", typeof(bool), typeof(SiCPasswordBox),
                                                                                                      new FrameworkPropertyMetadata(false, null));

        /// <summary>
        /// Setzt oder holt den Wert der die Property Watermark bestimmt
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt das Wasserzeichen, dass angezeigt werden soll. Das Wasserzeichen wird nur angezeigt, wenn AcceptsReturn auf false sowie ShowWatermark auf True ist.")]
        [System.ComponentModel.Browsable(true)]
        public string Watermark {
            get => (string) GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        /// <summary>
        /// Setzt oder holt den Wert der die Property ShowWatermark bestimmt
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert der angibt, ob ein Wasserzeichen angezeigt werden soll oder nicht.")]
        [System.ComponentModel.Browsable(true)]
        public bool ShowWatermark {
            get => (bool) GetValue(ShowWatermarkProperty);
            set => SetValue(ShowWatermarkProperty, value);
        }

        /// <summary>
        /// Bubbling event raised after each change of the inner box's text. It comes after
        /// UnsafePassword and IsPasswordSet have been updated, so handlers see the new state.
        /// </summary>
        public static readonly RoutedEvent PasswordChangedEvent = EventManager.RegisterRoutedEvent("PasswordChanged", RoutingStrategy.Bubble,
                                                                                                   typeof(RoutedEventHandler), typeof(SiCPasswordBox));

        [System.ComponentModel.Description("Dieses Event wird gefeuert, wenn sich das Password geändert hat.")]
        [System.ComponentModel.Browsable(true)]
        public event RoutedEventHandler PasswordChanged
        {
            add => AddHandler(PasswordChangedEvent, value);
            remove => RemoveHandler(PasswordChangedEvent, value);
        }

        /// <summary>
        /// Mirroring into UnsafePassword stays on unless UnsetAllowUnsafePassword is called before
        /// loading.
        /// </summary>
        public SiCPasswordBox() {
            _allowUnsafePassword = true;
        }

        /// <summary>
        /// Points the default style key at this type so the theme template, which has to supply
        /// PART_Password, is used.
        /// </summary>
        static SiCPasswordBox() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCPasswordBox),
                new FrameworkPropertyMetadata(typeof(SiCPasswordBox)));
        }

        /// <summary>
        /// Copies UnsafePassword into the box and serves both the property callback and
        /// OnApplyTemplate. Example: UnsafePassword is bound to "abc" before the template exists.
        /// OnApplyTemplate calls this, and the box's text becomes "abc". The box's handler then
        /// writes "abc" back to UnsafePassword under the lock, which changes nothing, sets
        /// IsPasswordSet to true and raises PasswordChanged.
        /// </summary>
        private void InvalidatePassword()
        {
            if (_currentPasswordBox != null && _allowUnsafePassword) {
                _currentPasswordBox.Password = UnsafePassword;
            }
        }

        /// <summary>
        /// Takes effect only before Loaded; a later call silently does nothing. Calling it before
        /// the template is applied also stops OnApplyTemplate from pushing UnsafePassword into the
        /// box.
        /// </summary>
        public void UnsetAllowUnsafePassword() {
            if (!IsLoaded) {
                _allowUnsafePassword = false;
            }
        }

        /// <summary>
        /// Fokussiert die PasswordBox und markiert den angegebenen Bereich.
        /// </summary>
        /// <param name="start">Startindex ab dem markiert werden soll</param>
        /// <param name="length">Länge</param>
        public void Select(int start, int length) {
            // Does nothing without an inner box. Focus comes first so the selection shows in the
            // focused box.
            if (_currentPasswordBox != null) {
                _currentPasswordBox.Focus();
                var siCTextBoxType = _currentPasswordBox.GetType();
                // PasswordBox offers no public way to select a range. So its non-public instance
                // method named Select is looked up on the runtime type and invoked with start and
                // length.
                var selectMethod = siCTextBoxType.GetMethod("Select", BindingFlags.NonPublic | BindingFlags.Instance);
                selectMethod.Invoke(_currentPasswordBox, new object[] { start, length });
            }
        }

        /// <summary>
        /// Muss aufgerufen werden wenn die Control-Vorlage angewendet wird.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // The base call has built the template by now. A missing or wrongly typed part leaves
            // the control without a box, and the steps below are skipped.
            _currentPasswordBox = GetTemplateChild(TemplatePartNamePassword) as PasswordBox;
            if (_currentPasswordBox != null) {
                // The handler is attached before InvalidatePassword, so any change made by the
                // initial push already updates IsPasswordSet and raises PasswordChanged.
                _currentPasswordBox.PasswordChanged += CurrentPasswordBox_PasswordChanged;
                InvalidatePassword();
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn das Control den Tastaturfokus erhält, und gibt diesen weiter.
        /// </summary>
        /// <param name="e">Datenereignis, das Fokus gewinnt</param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
            // When the wrapper gets keyboard focus and a box exists, a Down traversal request
            // moves focus on, away from the wrapper itself.
            base.OnGotKeyboardFocus(e);
            if (_currentPasswordBox != null && ReferenceEquals(e.NewFocus, this)) {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }
        }

        /// <summary>
        /// Wenn die Eigenschafts-Änderung der Kennwortfeld-PasswordBox Component ausgelöst wird, Kennwort aktualisiert.
        /// </summary>
        private void CurrentPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            if (passwordBox != null) {
                // Runs only while mirroring is allowed. The lock is held just for the assignment,
                // so the UnsafePassword change callback skips writing the same text back into the
                // box.
                if (_allowUnsafePassword) {
                    _isUnsafePasswordChangedLocked = true;
                    UnsafePassword = passwordBox.Password;
                    _isUnsafePasswordChangedLocked = false;
                }

                // Recomputed on every change: one or more characters give true, and an empty box
                // gives false.
                if (passwordBox.Password.Length > 0) {
                    SetCurrentValue(IsPasswordSetProperty, true);
                }
                else {
                    SetCurrentValue(IsPasswordSetProperty, false);
                }
            }

            RaiseEvent(new RoutedEventArgs(PasswordChangedEvent));
        }
    }
}
