/*
 * Extends the WPF ComboBox with template-part wiring, typed-text matching, reselection handling,
 * error and watermark state, popup repositioning, hover-driven opening and closing, and raw touch
 * handling for its popup. OnApplyTemplate looks up the popup, toggle button and editable text box
 * by part name, detaches handlers from the previous parts and attaches new ones, and later logic
 * reads these cached fields. Opening the drop-down runs a prefix search, records the selection for
 * reselection tracking and queues a deferred SelectedItemContainer refresh; closing can push a
 * repeated selection to the binding source, refreshes the watermark and may replay a left click.
 * While the popup is open, its screen anchor is recorded so layout passes can nudge it after the
 * combo box moves, and its root visual receives touch messages until it closes.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using FenraNo.Helpers;
using FenraNo.Manager;
using FenraNo.Touch;
using SiEffects.Behavior;

namespace FenraNo.CustomControls
{
    /// <summary> Represents a Evvovik combo box control. </summary>
    [TemplatePart(Name = TemplatePartNamePopup, Type = typeof (SiCPopupNonTopmost))]
    [TemplatePart(Name = TemplatePartNameToggleButton, Type = typeof (ToggleButton))]
    [TemplatePart(Name = TemplatePartNameTextBox, Type = typeof (TextBox))]
    public class SiCComboBox : ComboBox
    {
        #region Fields

        // names of parts
        private const string TemplatePartNamePopup = "PART_Popup";
        private const string TemplatePartNameToggleButton = "PART_ToggleButton";
        private const string TemplatePartNameTextBox = "PART_EditableTextBox";

        /// <summary>
        /// Static, so one value is shared by every SiCComboBox in the process; the static
        /// constructor seeds it with a fresh GUID and InitializeOwnerBlurID overwrites it with the
        /// ID of whichever owning window was processed last.
        /// </summary>
        private static string BlurId;
        /// <summary>
        /// Template parts cached by OnApplyTemplate; handlers stay attached to these instances
        /// until the next template application swaps them.
        /// </summary>
        private Popup _currentPopup;
        private ToggleButton _currentToggleButton;
        private TextBox _currentTextBox;
        /// <summary>
        /// Owning window found during blur setup; set back to null whenever the drop-down closes.
        /// </summary>
        private Window _ownerCache;
        /// <summary>
        /// SelectedItem captured on opening when UpdateSelectedItemBindingOnReselection is on;
        /// compared with SelectedItem on close to detect a reselection, then reset to null.
        /// </summary>
        private object _selectedItemWhenDropDownOpened;

        // keeps track if the selected item has been clicked
        private bool _hasSelectedItemBeenClicked;

        // keeps track of what combo box item container has the events registered
        private ComboBoxItem _selectedItemWithRegisteredEvents;
        /// <summary>
        /// Root visual of the popup content while it is registered for raw touch messages; null
        /// when nothing is registered.
        /// </summary>
        private Visual _currentPopupRoot;
        /// <summary>
        /// Set by the mouse-down preview in the condensed style, then read and reset in
        /// OnDropDownClosed.
        /// </summary>
        private bool _simulateLeftMouseClickOnDropDownClosed;
        /// <summary>
        /// Screen position of this control's top-left corner when the popup opened or last moved,
        /// or null while the popup is closed; RepositionPopup compares against it.
        /// </summary>
        private Point? _popupOpenLocation;
        /// <summary>
        /// Re-entrancy guard for TextBox_OnTextChanged, raised while that handler changes the
        /// selection or Text itself so the TextChanged events this causes are ignored.
        /// </summary>
        private bool _textBoxUpdating;
        /// <summary>
        /// Latched to true once a PresentationSource exists and never reset.
        /// </summary>
        private bool _hasPresentationSource;

        #endregion Fields

        #region Dependency Properties

        /// <summary>
        /// Attached and inherited, so a pattern set on a combo box flows down the element tree to
        /// its items and other descendants unless they set their own.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.RegisterAttached("StylePattern", typeof (SiEStylePatternComboBox), typeof (SiCComboBox),
                                                                                                              new FrameworkPropertyMetadata(SiEStylePatternComboBox.Default, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty IsFadedProperty = DependencyProperty.Register("IsFaded", typeof (bool), typeof (SiCComboBox),
                                                                                                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Read by OnApplyTemplate and InitializeOwnerBlurID at template time; turning it off later
        /// does not remove an ID already written onto the popup child.
        /// </summary>
        public static readonly DependencyProperty IsBlurringEnabledProperty = DependencyProperty.Register("IsBlurringEnabled", typeof (bool), typeof (SiCComboBox),
                                                                                                          new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Consulted in PrepareContainerForItemOverride each time a container is prepared, so a
        /// change affects only containers prepared afterwards.
        /// </summary>
        public static readonly DependencyProperty ForwardItemAsDataContextProperty = DependencyProperty.Register("ForwardItemAsDataContext", typeof (bool), typeof (SiCComboBox),
                                                                                                                  new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty AutoClosePopupProperty = DependencyProperty.Register("AutoClosePopup", typeof (bool), typeof (SiCComboBox),
                                                                                                       new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty AutoOpenOnToggleButtonMouseEnterProperty = DependencyProperty.Register("AutoOpenOnToggleButtonMouseEnter", typeof (bool), typeof (SiCComboBox),
                                                                                                                         new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty SetPreviewTouchDownEventForToggleButtonAsHandledProperty = DependencyProperty.Register("SetPreviewTouchDownEventForToggleButtonAsHandled", typeof (bool), typeof (SiCComboBox),
                                                                                                                                          new FrameworkPropertyMetadata(false));

        /// <summary>
        /// SelectionStart and SelectionLength are mirrored onto the editable text box by their
        /// change callbacks when that box exists.
        /// </summary>
        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register("SelectionStart", typeof (int), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(0, selectionStartChanged));

        public static readonly DependencyProperty SelectionLengthProperty =
            DependencyProperty.Register("SelectionLength", typeof (int), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(0, selectionLengthChanged));

        public static readonly DependencyProperty IsChangedProperty =
            DependencyProperty.Register("IsChanged", typeof (bool), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Read at both ends of an opening, in OnDropDownOpened and OnDropDownClosed; switching it
        /// off while the drop-down is open skips the source update on close.
        /// </summary>
        public static readonly DependencyProperty UpdateSelectedItemBindingOnReselectionProperty =
            DependencyProperty.Register("UpdateSelectedItemBindingOnReselection", typeof (bool), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof (string), typeof (SiCComboBox), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsWatermarkVisibleProperty =
            DependencyProperty.Register("IsWatermarkVisible", typeof (bool), typeof (SiCComboBox), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IsVirtualizingProperty =
            DependencyProperty.Register("IsVirtualizing", typeof (bool), typeof (SiCComboBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof (int), typeof (SiCComboBox), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// The change callback releases mouse capture when the value becomes true;
        /// OnLostMouseCapture sets it back to false.
        /// </summary>
        public static readonly DependencyProperty MouseCaptureReleaseProperty =
            DependencyProperty.Register("MouseCaptureRelease", typeof (bool), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(false, MouseCaptureReleasePropertyChanged));

        public static readonly DependencyProperty IsMandatoryProperty =
            DependencyProperty.Register("IsMandatory", typeof (bool), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Read-only key pattern: only this class can write SelectedItemContainer, while outside
        /// code sees the public property below.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedItemContainerPropertyKey =
            DependencyProperty.RegisterReadOnly("SelectedItemContainer", typeof (DependencyObject), typeof (SiCComboBox), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty SelectedItemContainerProperty = SelectedItemContainerPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ErrorTextProperty =
            DependencyProperty.Register("ErrorText", typeof (string), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(string.Empty, OnErrorTextChanged));

        /// <summary>
        /// HasError is read-only and derived; UpdateHasError recomputes it whenever ErrorText
        /// changes.
        /// </summary>
        private static readonly DependencyPropertyKey HasErrorPropertyKey =
            DependencyProperty.RegisterReadOnly("HasError", typeof (bool), typeof (SiCComboBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasErrorProperty = HasErrorPropertyKey.DependencyProperty;

        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register("Geometry", typeof (object), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedItemToolTipEnabledProperty =
            DependencyProperty.Register("IsSelectedItemToolTipEnabled", typeof (bool), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsSetCaretToLastIndexOnFocusProperty =
            DependencyProperty.Register("IsSetCaretToLastIndexOnFocus", typeof (bool), typeof (SiCComboBox),
                                        new FrameworkPropertyMetadata(false));

        #endregion Dependency Properties

        #region Getter/Setter

        #region StylePattern

        [AttachedPropertyBrowsableForType(typeof (SiCComboBox))]
        [AttachedPropertyBrowsableForType(typeof (SiCComboBoxItem))]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt das visuelle Pattern, welches diese SiCComboBox annehmen soll, zurück.")]
        public static SiEStylePatternComboBox GetStylePattern(DependencyObject obj)
        {
            return (SiEStylePatternComboBox) obj.GetValue(StylePatternProperty);
        }

        public static void SetStylePattern(DependencyObject obj, SiEStylePatternComboBox value)
        {
            obj.SetValue(StylePatternProperty, value);
        }

        #endregion StylePattern

        #region IsFaded

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob die Ränder des Separator ausgefaded werden. Der Default ist false.")]
        public bool IsFaded
        {
            get { return (bool) GetValue(IsFadedProperty); }
            set { SetValue(IsFadedProperty, value); }
        }

        #endregion IsFaded

        #region IsBlurringEnabledProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob das Blurring für das Popup-Fenster aktiviert ist. Der Default ist true.")]
        public bool IsBlurringEnabled
        {
            get { return (bool) GetValue(IsBlurringEnabledProperty); }
            set { SetValue(IsBlurringEnabledProperty, value); }
        }

        #endregion IsBlurringEnabledProperty

        #region ForwardItemAsDataContextProperty

        /// <summary>Forwards the given item as DataContext to SiCComboBoxItem.</summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob generierte SiCComboBoxItem-Instanzen das zugrunde liegende Item als DataContext bekommen. Der Default ist false.")]
        public bool ForwardItemAsDataContext
        {
            get { return (bool) GetValue(ForwardItemAsDataContextProperty); }
            set { SetValue(ForwardItemAsDataContextProperty, value); }
        }

        #endregion ForwardItemAsDataContextProperty

        #region AutoClosePopupProperty

        /// <summary>Defines whether the popup should be closed on a mouse leave.</summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Boolean der angibt, ob das Popup beim MouseLeave automatisch geschlossen wird.")]
        public bool AutoClosePopup
        {
            get { return (bool) GetValue(AutoClosePopupProperty); }
            set { SetValue(AutoClosePopupProperty, value); }
        }

        #endregion AutoClosePopupProperty

        #region AutoOpenOnToggleButtonMouseEnterProperty

        /// <summary>Defines, whether the popup should be opened, when the mouse pointer enters the toggle button.</summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Boolean der angibt, ob das Popup beim MouseEnter auf dem ToggleButton automatisch geoeffnet wird..")]
        public bool AutoOpenOnToggleButtonMouseEnter
        {
            get { return (bool) GetValue(AutoOpenOnToggleButtonMouseEnterProperty); }
            set { SetValue(AutoOpenOnToggleButtonMouseEnterProperty, value); }
        }

        #endregion AutoOpenOnToggleButtonMouseEnterProperty

        #region SetPreviewTouchDownEventForToggleButtonAsHandledProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Sets the PreviewTouchDown event of the toggle button as handled.")]
        public bool SetPreviewTouchDownEventForToggleButtonAsHandled
        {
            get { return (bool) GetValue(SetPreviewTouchDownEventForToggleButtonAsHandledProperty); }
            set { SetValue(SetPreviewTouchDownEventForToggleButtonAsHandledProperty, value); }
        }

        #endregion SetPreviewTouchDownEventForToggleButtonAsHandledProperty

        #region SelectionStartProperty

        /// <summary><see cref="TextBox.SelectionStart"/></summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("<see cref=\"TextBox.SelectionStart\"/>")]
        public int SelectionStart
        {
            // When the template supplied a text box, its live selection is returned and the stored
            // dependency value is ignored; the stored value is used only before a template is
            // applied or when the template has no such part. Example: the user selects from index
            // 2 while nobody set the property, so the stored value is still 0 but the getter
            // returns 2.
            get
            {
                if (_currentTextBox != null)
                    return _currentTextBox.SelectionStart;

                return (int) GetValue(SelectionStartProperty);
            }
            set { SetValue(SelectionStartProperty, value); }
        }

        /// <summary>
        /// Pushes the new value onto the text box. It runs only when the stored value changes, so
        /// setting the same number again after the user moved the caret does not move the caret.
        /// </summary>
        private static void selectionStartChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = sender as SiCComboBox;

            if (control != null)
            {
                if (control._currentTextBox != null)
                    control._currentTextBox.SelectionStart = (int) args.NewValue;
            }
        }

        #endregion SelectionStartProperty

        #region SelectionLengthProperty

        /// <summary><see cref="TextBox.SelectionLength"/></summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("<see cref=\"TextBox.SelectionLength\"/>")]
        public int SelectionLength
        {
            get
            {
                if (_currentTextBox != null)
                    return _currentTextBox.SelectionLength;

                return (int) GetValue(SelectionLengthProperty);
            }
            set { SetValue(SelectionLengthProperty, value); }
        }

        /// <summary>
        /// Same mirroring as selectionStartChanged, for the selection length.
        /// </summary>
        private static void selectionLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = sender as SiCComboBox;

            if (control != null)
            {
                if (control._currentTextBox != null)
                    control._currentTextBox.SelectionLength = (int) args.NewValue;
            }
        }

        #endregion SelectionLengthProperty

        #region IsChangedProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt ob die ComboBox vom Benutzer geändert wurde. Der Default ist false.")]
        public bool IsChanged
        {
            get { return (bool) GetValue(IsChangedProperty); }
            set { SetValue(IsChangedProperty, value); }
        }

        #endregion IsChangedProperty

        #region UpdateSelectedItemBindingOnReselectionProperty

        /// <summary>
        ///     Gets or sets a value that indicates whether the binding should update the source even
        ///     when the selection has not changed and the selected item has been reselected.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt, ob das Binding für die SelectedItem-Property aktualisiert werden soll, wenn das bereits selektierte Item erneut angeklickt wurde.")]
        public bool UpdateSelectedItemBindingOnReselection
        {
            get { return (bool) GetValue(UpdateSelectedItemBindingOnReselectionProperty); }
            set { SetValue(UpdateSelectedItemBindingOnReselectionProperty, value); }
        }

        #endregion UpdateSelectedItemBindingOnReselectionProperty

        #region WatermarkProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Watermark")]
        public string Watermark
        {
            get { return (string) GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        #endregion WatermarkProperty

        #region IsWatermarkVisibleProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Sichtbarkeit der Watermark")]
        public bool IsWatermarkVisible
        {
            get { return (bool) GetValue(IsWatermarkVisibleProperty); }
            set { SetValue(IsWatermarkVisibleProperty, value); }
        }

        #endregion IsWatermarkVisibleProperty

        #region IsVirtualisingProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Aktiviert die Virtualisierung für das Popup. Damit werden Performanceprobleme bei ComboBoxen mit sehr vielen Elementen verhindert")]
        public bool IsVirtualizing
        {
            get { return (bool) GetValue(IsVirtualizingProperty); }
            set { SetValue(IsVirtualizingProperty, value); }
        }

        #endregion IsVirtualisingProperty

        #region MaxLengthProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Maximale Zeichenanzahl für manuell eingegebenen Text (bei IsEditable=true). 0=unendlich")]
        public int MaxLength
        {
            get { return (int) GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        #endregion MaxLengthProperty

        #region MouseCaptureReleaseProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Wenn True, setzt IsMouseCaptured als False, für Bug 37120")]
        public bool MouseCaptureRelease
        {
            get { return (bool) GetValue(MouseCaptureReleaseProperty); }
            set { SetValue(MouseCaptureReleaseProperty, value); }
        }

        /// <summary>
        /// Acts only on a change to true. Because a change callback fires only when the value
        /// differs, OnLostMouseCapture resets the property to false so a later true can trigger the
        /// release again.
        /// </summary>
        private static void MouseCaptureReleasePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = sender as SiCComboBox;
            if ((control == null) || !(args.NewValue is bool) || !(bool) args.NewValue)
                return;

            // Capture is released through Mouse.Capture(null), and only when this control itself
            // holds it.
            if (control.IsMouseCaptured)
                Mouse.Capture(null);
        }

        #endregion MouseCaptureReleaseProperty

        #region IsMandatoryProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob ein Pflichtfeldhinweis angezeigt werden soll, wenn kein Item ausgewählt ist. ")]
        public bool IsMandatory
        {
            get { return (bool) GetValue(IsMandatoryProperty); }
            set { SetValue(IsMandatoryProperty, value); }
        }

        #endregion IsMandatoryProperty

        /// <summary>
        /// Holds the container of SelectedItem as found by the deferred work in
        /// UpdateSelectedItemContainer; it can lag behind the selection until the dispatcher
        /// reaches idle priority.
        /// </summary>
        public DependencyObject SelectedItemContainer
        {
            get { return (DependencyObject) GetValue(SelectedItemContainerProperty); }
            private set { SetValue(SelectedItemContainerPropertyKey, value); }
        }

        /// <summary>
        /// Replaced on each matching message from the popup's message hook; null until the first
        /// one arrives.
        /// </summary>
        public SiCMessageTouchDevice MessageTouchDevice { get; private set; }

        #region ErrorTextProperty

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Enthält den Fehlertext, der für dieses Control angezeigt werden soll.")]
        public string ErrorText
        {
            get { return (string) GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        /// <summary>
        /// The static change callback forwards to the instance method so HasError follows
        /// ErrorText.
        /// </summary>
        private static void OnErrorTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var control = sender as SiCComboBox;
            if (control != null)
                control.OnErrorTextChanged(args);
        }

        private void OnErrorTextChanged(DependencyPropertyChangedEventArgs args)
        {
            UpdateHasError();
        }

        #endregion ErrorTextProperty

        #region HasErrorProperty

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob für diese ComboBoxText ein Fehler angezeigt werden soll.")]
        public bool HasError
        {
            get { return (bool) GetValue(HasErrorProperty); }
            private set { SetValue(HasErrorPropertyKey, value); }
        }

        #endregion HasErrorProperty

        #region GeometryProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Das Icon, welches in der ComboBox angezeigt werden soll.")]
        public object Geometry
        {
            get { return GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        #endregion GeometryProperty

        #region IsSelectedItemToolTipEnabledProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob ein ToolTip für das selektierte Item bei geöffneter Combobox aktiviert ist oder nicht.")]
        public bool IsSelectedItemToolTipEnabled
        {
            get { return (bool) GetValue(IsSelectedItemToolTipEnabledProperty); }
            set { SetValue(IsSelectedItemToolTipEnabledProperty, value); }
        }

        #endregion IsSelectedItemToolTipEnabledProperty

        #region IsSetCaretToLastIndexOnFocusProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, dass der Textcursor beim Erlangen des Fokus an das Ende des vorhandenen Textes gesetzt werden soll.")]
        public bool IsSetCaretToLastIndexOnFocus
        {
            get { return (bool) GetValue(IsSetCaretToLastIndexOnFocusProperty); }
            set { SetValue(IsSetCaretToLastIndexOnFocusProperty, value); }
        }

        #endregion IsSetCaretToLastIndexOnFocusProperty

        #endregion Getter/Setter
      
        #region Constructor

        /// <summary>Creates a new instance of the <see cref="SiCComboBox"/> class.</summary>
        public SiCComboBox()
        {
            // Text is empty at construction, so the watermark starts visible.
            UpdateWatermarkVisibility();
        }

        #endregion Constructor

        #region Class Constructor

        static SiCComboBox()
        {
            // Makes the control look up the default style keyed by its own type instead of the
            // ComboBox style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (SiCComboBox), new FrameworkPropertyMetadata(typeof (SiCComboBox)));

            // Initial shared blur ID, used when no owning window has been processed yet.
            BlurId = Guid.NewGuid().ToString();
        }

        #endregion Class Constructor

        #region Methods

        /// <summary>
        /// Links the popup's blur effect to its owning window, and does nothing unless
        /// IsBlurringEnabled is on and a parent Window is found. The window's first visual child is
        /// clipped to its bounds, the window's effect layer source ID is reused or, when blank or
        /// whitespace, replaced by a new GUID written back to the window, and the resulting ID goes
        /// into the shared BlurId and onto the popup child's effect sources.
        /// </summary>
        private void InitializeOwnerBlurID()
        {
            if (IsBlurringEnabled)
            {
                _ownerCache = SiCVisualTreeTools.FindParent<Window>(this, false);

                if (_ownerCache != null)
                {
                    // Read before the ID check so an ID already on the window is adopted rather
                    // than replaced; several combo boxes in one window therefore share that
                    // window's ID.
                    var ownerCheck = _ownerCache.GetValue(SiCEffectLayerManager.EffectLayerSourceIDProperty) as string;

                    // Set current clipping
                    var owner = VisualTreeHelper.GetChild(_ownerCache, 0) as FrameworkElement;
                    if (owner != null)
                    {
                        owner.ClipToBounds = true;
                    }

                    // Check and setting the ID
                    if (string.IsNullOrWhiteSpace(ownerCheck))
                    {
                        // A new GUID is generated only when the window had none, so the first
                        // combo box processed in a window decides its ID.
                        BlurId = Guid.NewGuid().ToString();
                        _ownerCache.SetValue(SiCEffectLayerManager.EffectLayerSourceIDProperty, BlurId);
                    }
                    else
                    {
                        BlurId = ownerCheck;
                    }

                    // If Popup Child wants to use Blur the ID is prepared for this.
                    if (_currentPopup != null && _currentPopup.Child != null)
                        _currentPopup.Child.SetValue(SiCManagedEffectLayerPresenter.EffectSourcesProperty, BlurId);
                }
            }
        }

        /// <summary>
        /// One-shot handler for the reselection path: once containers exist it unsubscribes itself
        /// and attaches the mouse-up hook. Other statuses, such as GeneratingContainers, leave it
        /// subscribed.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged_ForReselection(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged_ForReselection;
                RegisterForSelectedItemContainerMouseUp();
            }
        }

        /// <summary>
        /// Attaches a PreviewMouseUp hook to the container of the current SelectedItem and
        /// remembers that container so OnDropDownClosed can detach the hook. With no selection, or
        /// a container that is not a ComboBoxItem, nothing is attached and no click can be
        /// recorded.
        /// </summary>
        private void RegisterForSelectedItemContainerMouseUp()
        {
            // get the ComboBoxItem of the selected item
            var newSelectedItemContainer = ItemContainerGenerator.ContainerFromItem(SelectedItem) as ComboBoxItem;
            if (newSelectedItemContainer != null)
            {
                newSelectedItemContainer.PreviewMouseUp += selectedItemContainer_PreviewMouseUp;
                _selectedItemWithRegisteredEvents = newSelectedItemContainer;
            }
        }

        /// <summary>
        /// Records that the mouse was released over the selected item's container during this
        /// opening; OnDropDownClosed uses it to tell a reselection from simply closing.
        /// </summary>
        private void selectedItemContainer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _hasSelectedItemBeenClicked = true;
            UpdateWatermarkVisibility();
        }

        /// <summary>
        /// Overwrites IsWatermarkVisible from Text on each call, so a value set from outside lasts
        /// only until the next text change, drop-down close, template application or click on the
        /// selected item.
        /// </summary>
        private void UpdateWatermarkVisibility()
        {
            this.SetValue(IsWatermarkVisibleProperty, string.IsNullOrEmpty(Text));
        }

        /// <summary>
        /// Refreshes SelectedItemContainer after every selection change; if the generator has not
        /// finished, the refresh waits for a later status change.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (AreAllContainersGenerated())
            {
                UpdateSelectedItemContainer();
            }
            else
            {
                ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged_ForSelectedItemContainer;
            }
        }

        /// <summary>
        /// Unsubscribes itself on the first status that AreAllContainersGenerated accepts, then
        /// queues the refresh.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged_ForSelectedItemContainer(object sender, EventArgs e)
        {
            if (AreAllContainersGenerated())
            {
                ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged_ForSelectedItemContainer;
                UpdateSelectedItemContainer();
            }
        }

        /// <summary>
        /// Each call queues its own dispatcher operation, and each reads SelectedItem when it runs,
        /// so several queued calls all settle on the latest selection.
        /// </summary>
        private void UpdateSelectedItemContainer()
        {
            // setting a value synchronously triggers binding-refresh for SelectedItemContainer binding while ContainerFromItem 
            // is not updated yet => we need to retrieve ContainerFromItem asynchronously 
            Dispatcher.BeginInvoke(new Action(() => { SelectedItemContainer = ItemContainerGenerator.ContainerFromItem(SelectedItem); }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Error counts as finished as well as ContainersGenerated, so waiting handlers also stop
        /// after a failed generation. A null generator is treated as NotStarted and yields false.
        /// </summary>
        private bool AreAllContainersGenerated()
        {
            var generatorStatus = ItemContainerGenerator?.Status ?? GeneratorStatus.NotStarted;
            return generatorStatus == GeneratorStatus.ContainersGenerated || generatorStatus == GeneratorStatus.Error;
        }

        /// <summary>
        /// A null or empty ErrorText clears HasError; any other text, even whitespace, sets it.
        /// </summary>
        private void UpdateHasError()
        {
            HasError = !string.IsNullOrEmpty(ErrorText);
        }

        /// <summary>
        /// Runs independent steps on opening: prefix search for editable boxes, reselection
        /// tracking, focus correction and a deferred SelectedItemContainer refresh.
        /// </summary>
        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);

            #region Search and Mark - Implementation

            // Search and Mark
            if (IsEditable)
            {
                // Prefix search runs only when the editable text box holds text. Items are checked
                // in collection order with the default case-sensitive, culture-sensitive
                // StartsWith, and the first match becomes SelectedItem; for text "Ap" over items
                // "Apricot", "Apple", Apricot wins. Items without a generated SiCComboBoxItem
                // container are skipped.
                if (!_currentTextBox.Text.IsNullOrEmpty())
                {
                    var tmpString = _currentTextBox.Text;

                    foreach (var item in Items)
                    {
                        // get the ComboBoxItem of the selected item
                        var comboboxItem = ItemContainerGenerator.ContainerFromItem(item) as SiCComboBoxItem;

                        if (comboboxItem?.Content?.ToString().StartsWith(tmpString) == true)
                        {
                            SetCurrentValue(SelectedItemProperty, item);
                            break;
                        }
                    }

                    IsDropDownOpen = true;
                }
            }

            #endregion

            // Selecteditem Reselection option
            if (UpdateSelectedItemBindingOnReselection)
            {
                // Snapshot and reset on each opening, so a click from an earlier opening cannot
                // count as a reselection now.
                _selectedItemWhenDropDownOpened = SelectedItem;
                _hasSelectedItemBeenClicked = false;

                // Only ContainersGenerated attaches the hook at once; any other status defers to
                // the one-shot status handler.
                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    RegisterForSelectedItemContainerMouseUp();
                }
                else
                {
                    ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged_ForReselection;
                }
            }

            // Focus change issue at the performance open, select and close jobs.
            if (!(Keyboard.FocusedElement is SiCComboBoxItem) && !IsEditable)
            {
                // Keyboard focus is moved to the combo box when it is not on an item and the box
                // is not editable.
                Focus();
            }

            // Called on every opening, so SelectedItemContainer is looked up again once the opened
            // list may have its containers.
            UpdateSelectedItemContainer();
        }

        /// <summary>
        /// Undoes the per-opening state, pushes a reselection to the binding source when one
        /// happened, refreshes the watermark and may replay a left click.
        /// </summary>
        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            // Deregister previous combobox item event handlers
            if (_selectedItemWithRegisteredEvents != null)
            {
                // Detaches the hook from the container that was last registered.
                _selectedItemWithRegisteredEvents.PreviewMouseUp -= selectedItemContainer_PreviewMouseUp;
            }

            // All three must hold: the option is on, the selected container got a mouse up, and
            // SelectedItem equals the value captured on opening by Equals, so equal values count
            // as well as the same instance. The source then receives the unchanged item again,
            // which a binding does not push by itself because the property never changed.
            if (UpdateSelectedItemBindingOnReselection && _hasSelectedItemBeenClicked &&
                Equals(_selectedItemWhenDropDownOpened, SelectedItem))
            {
                var bindingExpression = GetBindingExpression(SelectedItemProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
            }

            // Cleared after the check so the next opening starts fresh; the owner cache is dropped
            // here too.
            _selectedItemWhenDropDownOpened = null;
            _ownerCache = null;
            UpdateWatermarkVisibility();

            /// ==========================================================================
            /// Fix with Bug 49232
            /// ==========================================================================
            if (_simulateLeftMouseClickOnDropDownClosed)
                SiCWin32Helper.PerformMouseAction(MouseAction.LeftClick);
            // The flag is reset on every close, so each flag set by OnPreviewMouseLeftButtonDown
            // leads to at most one replayed left click.
            _simulateLeftMouseClickOnDropDownClosed = false;

        }

        /// <summary>
        /// In the condensed control style, decides whether a press should be replayed as a left
        /// click after the drop-down closes; other styles leave the flag as it is. The replay flag
        /// is set only when the mouse is over some application window and not over the popup or
        /// toggle button (when open) or this combo box (when closed). The base handler runs
        /// afterwards in every case.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {

            /// ==========================================================================
            /// Fix with Bug 49232
            /// ==========================================================================
            if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Condensed)
            {
                var isOtherWindowFocused = false;
                // Application.Current is null when no WPF Application exists, in which case no
                // window is checked and isOtherWindowFocused stays false.
                var windowCollection = System.Windows.Application.Current?.Windows;
                if (windowCollection != null)
                    foreach (var window in windowCollection)
                        if (((Window)window).IsMouseOver)
                            isOtherWindowFocused = true;

                bool isMouseOverPopupBorToggleButton;
                if (IsDropDownOpen)
                {
                    isMouseOverPopupBorToggleButton = false;
                    if (_currentPopup != null)
                        isMouseOverPopupBorToggleButton = _currentPopup.IsMouseOver;
                    if (_currentToggleButton != null)
                        isMouseOverPopupBorToggleButton = isMouseOverPopupBorToggleButton || _currentToggleButton.IsMouseOver;
                }
                else
                {
                    isMouseOverPopupBorToggleButton = IsMouseOver;
                }
                // Example: drop-down open, mouse over the same window but outside the popup and
                // toggle button, so the window check gives true, the part check gives false, and
                // the replay flag is set.
                _simulateLeftMouseClickOnDropDownClosed = isOtherWindowFocused && !isMouseOverPopupBorToggleButton;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Re-templating detaches every handler from the old popup, toggle button and text box
        /// before looking up the new parts, so discarded parts stop calling into this control and
        /// handlers are not attached twice. LayoutUpdated is tied to the popup: attached only when
        /// a popup part exists, detached along with the old popup.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Deregister handler 
            if (_currentPopup != null)
            {
                _currentPopup.MouseLeave -= CurrentPopup_MouseLeave;
                _currentPopup.Opened -= CurrentPopup_Opened;
                _currentPopup.Closed -= CurrentPopup_Closed;
                // Clearing the placement callback drops the old popup's reference back to this
                // control.
                _currentPopup.CustomPopupPlacementCallback = null;
                LayoutUpdated -= OnLayoutUpdated;
            }

            if (_currentToggleButton != null)
            {
                _currentToggleButton.MouseLeave -= CurrentToggleButton_MouseLeave;
                _currentToggleButton.MouseEnter -= CurrentToggleButton_MouseEnter;
                _currentToggleButton.PreviewTouchDown -= CurrentToggleButton_PreviewTouchDown;
            }

            if (_currentTextBox != null)
            {
                _currentTextBox.TextChanged -= this.TextBox_OnTextChanged;
            }

            // Get the new Popup
            _currentPopup = GetTemplateChild(TemplatePartNamePopup) as Popup;
            // Parts are looked up by name and cast with as, so a missing or differently typed part
            // leaves the field null and its features inactive.
            if (_currentPopup != null)
            {
                _currentPopup.MouseLeave += CurrentPopup_MouseLeave;
                _currentPopup.Opened += CurrentPopup_Opened;
                _currentPopup.Closed += CurrentPopup_Closed;
                _currentPopup.CustomPopupPlacementCallback = Popup_CustomPlacement;
                LayoutUpdated += OnLayoutUpdated;

                // Blur setup is done only when the popup has content, since the shared ID is
                // written onto the popup child.
                if (_currentPopup.Child != null && IsBlurringEnabled)
                {
                    InitializeOwnerBlurID();
                }
            }

            // Get new ToggleButton
            _currentToggleButton = GetTemplateChild(TemplatePartNameToggleButton) as ToggleButton;
            if (_currentToggleButton != null)
            {
                _currentToggleButton.MouseLeave += CurrentToggleButton_MouseLeave;
                _currentToggleButton.MouseEnter += CurrentToggleButton_MouseEnter;
                _currentToggleButton.PreviewTouchDown += CurrentToggleButton_PreviewTouchDown;
            }

            _currentTextBox = GetTemplateChild(TemplatePartNameTextBox) as TextBox;
            if (_currentTextBox != null)
            {
                _currentTextBox.TextChanged += this.TextBox_OnTextChanged;
                // Refreshes the watermark for any text the new box already holds.
                UpdateWatermarkVisibility();
            }
        }

        /// <summary>
        /// Runs on every layout pass while a popup part exists. PointToScreen needs the control
        /// connected to a PresentationSource, so nothing happens until one exists; after that the
        /// check is skipped and repositioning is attempted on each pass.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (!_hasPresentationSource)
            {
                var source = PresentationSource.FromVisual(this);
                if (source == null)
                    return;

                _hasPresentationSource = true;
            }

            RepositionPopup();
        }

        /// <summary>
        /// Re-anchors an open popup after this control moves on screen. The current top-left screen
        /// point is compared with the one recorded on opening or at the last move; when they
        /// differ, the new point is stored and VerticalOffset goes to 0.1 and back to 0.0 so the
        /// Popup recomputes its placement, leaving the offset at 0.0. Example: recorded (400, 300),
        /// window dragged so the control is at (450, 300): the points differ and the popup moves
        /// once; the next pass sees (450, 300) again and does nothing.
        /// </summary>
        private void RepositionPopup()
        {
            if (_currentPopup.IsOpen && _popupOpenLocation.HasValue)
            {
                // ReSharper disable once UnusedVariable
                var openedLocation = _popupOpenLocation.Value;

                var newLocation = PointToScreen(new Point(0.0, 0.0));

                // Determine if popup vertical repositioning is necessary
                if (_currentPopup != null && (newLocation != _popupOpenLocation))
                {
                    _popupOpenLocation = newLocation;

                    _currentPopup.VerticalOffset = 0.1;
                    _currentPopup.VerticalOffset = 0.0;
                }
            }
        }

        /// <summary>When overridden in a derived class, this member can return an instance of a class that is derived from <see cref="SiCComboBoxItem"/> to display it as an item in an <see cref="SiCComboBox"/> control.</summary>
        /// <returns>An instance of <see cref="SiCComboBoxItem"/>.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container carries a back reference to this combo box through
            // DropDownParent.
            return new SiCComboBoxItem {DropDownParent = this};
        }

        /// <summary>When overridden in a derived class, this member can verify whether the item is an instance of <see cref="SiCComboBoxItem"/>.</summary>
        /// <returns>true if the item is an instance of <see cref="SiCComboBoxItem"/>; otherwise, false.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are SiCComboBoxItem instances are used as their own containers,
            // so GetContainerForItemOverride is not called for them; OnItemsChanged sets their
            // DropDownParent instead.
            return item is SiCComboBoxItem;
        }

        /// <summary>Prepares an item to be displayed in an SiCComboBox.</summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            /* Forwarding the given item in case it's a SiCComboBoxItem instance.
             * Setting the DataContext again causes it to revert to the initial binding.
             * This way it's possible to bind the ItemSource of a SiCComboBox to a worker object
             * and have access to it from within the SiCComboBoxItem templates's bindings.
            */
            if (element is SiCComboBoxItem && ForwardItemAsDataContext)
            {
                (element as SiCComboBoxItem).DataContext = item;
            }
        }

        /// <summary>Returns an automation peer class that is appropriate for the SiCComboBox control.</summary>
        /// <returns>The automation peer provided by the base <see cref="ComboBox"/>.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Adds nothing to the base peer; UI automation sees the standard ComboBox peer.
            return base.OnCreateAutomationPeer();
        }

        /// <summary>
        /// After any collection change, items that serve as their own containers get DropDownParent
        /// set, and a deferred SelectedItemContainer refresh is queued because containers may have
        /// been added or removed.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            foreach (var item in Items.OfType<SiCComboBoxItem>())
            {
                item.DropDownParent = this;
            }

            UpdateSelectedItemContainer();
        }

        /// <summary>
        /// Keeps the selection in step with text typed into an editable box; the watermark refresh
        /// runs on every change, including those this handler causes. Matching uses exact,
        /// case-sensitive, ordinal equality with a container's Content string. Example: items
        /// "Apple" and "Apricot"; typing "Apple" selects Apple with the caret at 5, while typing
        /// "Ap" clears the selection, writes "Ap" back to Text and puts the caret at 2.
        /// </summary>
        private void TextBox_OnTextChanged(object sender, EventArgs e)
        {
            UpdateWatermarkVisibility();

            if (_currentTextBox != null && !_textBoxUpdating && IsEditable)
            {
                // In case a user types a value that is equal to one of the items
                // it will select that item
                // ========================================
                var userText = _currentTextBox.Text ?? string.Empty;

                // Raised before any selection change, because SetCurrentValue and the Text
                // assignment below can raise TextChanged on this same handler again.
                _textBoxUpdating = true;
                foreach (var item in Items)
                {
                    // get the ComboBoxItem of the selected item
                    var comboboxItem = ItemContainerGenerator.ContainerFromItem(item) as SiCComboBoxItem;

                    // Only items with a generated SiCComboBoxItem container can match; items with
                    // no generated container, such as those virtualized out of view, are skipped.
                    if (comboboxItem?.Content?.ToString()?.Equals(userText) == true)
                    {
                        SetCurrentValue(SelectedItemProperty, item);
                        _currentTextBox.CaretIndex = userText.Length;
                        _textBoxUpdating = false;
                        return;
                    }
                }

                // No match: clearing the selection can change the box's text, so the typed text is
                // written back afterwards.
                SetCurrentValue(SelectedIndexProperty, -1);

                // Empty entries are not written back, leaving whatever text clearing the selection
                // produced; the guard is lowered on both exits.
                if (userText != string.Empty)
                {
                    Text = userText; // Triggers the manipulation of the TextBox
                    _currentTextBox.CaretIndex = userText.Length;
                }
                _textBoxUpdating = false;

            }
        }

        /// <inheritdoc />
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            var currentTextbox = _currentTextBox;
            // With the option on, an editable box and existing text, the caret moves to the end
            // with nothing selected. Example: text "Berlin" gives caret index 6 and selection
            // length 0.
            if (IsSetCaretToLastIndexOnFocus && IsEditable && currentTextbox != null && !string.IsNullOrEmpty(currentTextbox.Text))
            {
                currentTextbox.Select(currentTextbox.Text.Length, 0);
            }
        }

        /// <summary>
        /// With AutoClosePopup on, leaving the popup closes the drop-down unless the mouse went
        /// onto the toggle button or touch input is active; nothing happens without a toggle button
        /// part. The sender test uses is, so popup types derived from Popup qualify.
        /// </summary>
        private void CurrentPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!AutoClosePopup || !(sender is Popup))
                return;

            if (_currentToggleButton != null)
            {
                if (!_currentToggleButton.IsMouseOver && !SiCTouchManager.Instance.IsTouchInputActive)
                {
                    // SetCurrentValue changes the value without replacing a binding or local value
                    // set on IsDropDownOpen.
                    SetCurrentValue(IsDropDownOpenProperty, false);
                }
            }
        }

        /// <summary>
        /// Counterpart of CurrentPopup_MouseLeave for the toggle button: the drop-down closes
        /// unless the mouse moved onto the popup or touch input is active. The sender check
        /// compares the exact runtime type, so a part of a type derived from ToggleButton never
        /// passes it.
        /// </summary>
        private void CurrentToggleButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!AutoClosePopup || sender.GetType() != typeof (ToggleButton))
                return;

            if (_currentPopup != null)
            {
                if (!_currentPopup.IsMouseOver && !SiCTouchManager.Instance.IsTouchInputActive)
                {
                    SetCurrentValue(IsDropDownOpenProperty, false);
                }
            }
        }

        /// <summary>
        /// Handled equals the property on every touch-down, so true stops the event for handlers
        /// that skip handled events, and false sets Handled to false explicitly.
        /// </summary>
        private void CurrentToggleButton_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = SetPreviewTouchDownEventForToggleButtonAsHandled;
        }

        /// <summary>
        /// With AutoOpenOnToggleButtonMouseEnter on, hovering the toggle button opens a closed
        /// drop-down, but not while touch input is active; the same exact-type sender check as on
        /// mouse leave applies.
        /// </summary>
        private void CurrentToggleButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!AutoOpenOnToggleButtonMouseEnter || sender.GetType() != typeof (ToggleButton))
                return;

            if (!IsDropDownOpen && !SiCTouchManager.Instance.IsTouchInputActive)
            {
                SetCurrentValue(IsDropDownOpenProperty, true);
            }
        }

        /// <summary>
        ///     Used for positioning the popup depending on the location of the <see cref="ToggleButton" />
        ///     inside the <see cref="SiCComboBox" />.
        /// </summary>
        private CustomPopupPlacement[] Popup_CustomPlacement(Size popupSize, Size targetSize, Point target)
        {
            // WPF tries custom placements in order and uses the first that fits on screen. Offsets
            // are relative to the target's top-left: the first puts the popup's top-left there,
            // the second aligns its bottom edge with the target's bottom, the third its right edge
            // with the target's right, the fourth both right and bottom edges. Example: popup
            // 200x150, target 100x25 gives (0,0), (0,-125), (-100,0) and (-100,-125).
            return new[]
                   {
                       // Bottom
                       new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Vertical),
                       // Top
                       new CustomPopupPlacement(new Point(0, -popupSize.Height + targetSize.Height), PopupPrimaryAxis.Vertical),
                       // Right
                       new CustomPopupPlacement(new Point(-popupSize.Width + targetSize.Width, 0), PopupPrimaryAxis.Horizontal),
                       // Left
                       new CustomPopupPlacement(new Point(-popupSize.Width + targetSize.Width, -popupSize.Height + targetSize.Height), PopupPrimaryAxis.Horizontal)
                   };
        }

        /// <summary>
        /// Records the screen anchor used by RepositionPopup and starts routing raw touch messages
        /// from the popup; CurrentPopup_Closed undoes both.
        /// </summary>
        private void CurrentPopup_Opened(object sender, EventArgs e)
        {
            _popupOpenLocation = PointToScreen(new Point(0.0, 0.0));

            RegisterTouchOnPopupRoot();
        }

        private void CurrentPopup_Closed(object sender, EventArgs e)
        {
            _popupOpenLocation = null;

            UnregisterTouchOnPopupRoot();
        }

        /// <summary>
        ///     Overridden, because when popup is opened, focus may be moved onto the popup. Since it's
        ///     not part of the
        ///     ComboBox at that moment, LosMouseCapture event is fired and the popup is closed and we
        ///     don't select any
        ///     item.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            // When capture has left this control and all its descendants, a pending
            // MouseCaptureRelease is reset to false and an open popup is closed directly on the
            // part rather than through IsDropDownOpen.
            base.OnLostMouseCapture(e);
            if (!IsMouseCaptureWithin)
            {
                // a workaround for Bug 37120 - Mouse Capture Fix
                if ((bool) GetValue(MouseCaptureReleaseProperty))
                    SetCurrentValue(MouseCaptureReleaseProperty, false);

                if (_currentPopup != null && _currentPopup.IsOpen)
                    _currentPopup.IsOpen = false;
            }
        }

        #region Touch fix methodes

        /// <summary>
        /// Registers a message hook on the root visual of the popup content. Skipped when the popup
        /// or its child is missing, in which case _currentPopupRoot keeps its previous value.
        /// </summary>
        private void RegisterTouchOnPopupRoot()
        {
            if (_currentPopup == null || _currentPopup.Child == null)
                return;

            var visual = SiCVisualTreeTools.GetRootVisual(_currentPopup.Child);
            if (visual != null)
            {
                _currentPopupRoot = visual;
                SiCMessageTouchDevice.RegisterTouchVisual(_currentPopupRoot, CurrentPopupRootVisual_WndProc);
            }
        }

        /// <summary>
        /// Unregisters with the same root and callback used at registration, then forgets the root,
        /// so a second call does nothing.
        /// </summary>
        private void UnregisterTouchOnPopupRoot()
        {
            if (_currentPopupRoot != null)
            {
                SiCMessageTouchDevice.UnregisterTouchVisual(_currentPopupRoot, CurrentPopupRootVisual_WndProc);
                _currentPopupRoot = null;
            }
        }

        /// <summary>
        /// Hook callback for the popup root. Only the single message number tested below is passed
        /// to HandleTouchRaw, which sets handled and yields the device stored in
        /// MessageTouchDevice; every message returns zero.
        /// </summary>
        private IntPtr CurrentPopupRootVisual_WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // touch down
            if (msg == 0x240)
            {
                SiCMessageTouchDevice messageTouchDevice;

                handled = SiCMessageTouchDevice.HandleTouchRaw(wParam, lParam, _currentPopupRoot, true, out messageTouchDevice);
                MessageTouchDevice = messageTouchDevice;
            }

            return IntPtr.Zero;
        }

        #endregion Touch fix methodes

        #endregion Methods
    }
}
