/*
 * A date-filter popup that offers predefined ranges (today, last week, last month, whole period)
 * through radio buttons, and a custom range picked across two linked calendars that show
 * consecutive months. Each choice rebuilds FilterDateRange as one entry per day of the range and
 * raises FilterDateRangeChanged; the whole-period choice and a reset leave the list empty.
 * OnApplyTemplate finds the two calendars and the whole-period radio button by part name and hooks
 * their events. The handlers keep the two calendars in step: the displayed month, selection mode
 * and the selected span. Closing the popup while the calendar is shown applies the custom
 * selection, and a press in the main window outside the control closes the popup; handlers are
 * detached on Unloaded and attached again on the next Loaded.
 */
using FenraNo.Commands;
using FenraNo.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    [TemplatePart(Name = _templatePartCurrentCalendarName, Type = typeof(SiCCalendar))]
    [TemplatePart(Name = _templatePartPreviousCalendarName, Type = typeof(SiCCalendar))]
    [TemplatePart(Name = _templatePartShowWholePeriodRadioButtonName, Type = typeof(SiCRadioButton))]
    public class SiCFilterDateControl : Control
    {
        #region Private constants

        /// <summary>
        /// Part names looked up in OnApplyTemplate; the as-casts yield null when a part is missing
        /// or has another type.
        /// </summary>
        private const string _templatePartCurrentCalendarName = "PART_CurrentMonthCalendar";
        private const string _templatePartPreviousCalendarName = "PART_PreviousMonthCalendar";
        private const string _templatePartShowWholePeriodRadioButtonName = "PART_ShowAllFilter";
        /// <summary>
        /// Names of the predefined-choice radio buttons, compared with the Name of the button
        /// passed as the command parameter; they are not looked up as template parts.
        /// </summary>
        private const string _showIndividualRadioButtonName = "ShowIndividualFilter";
        private const string _showTodayRadioButtonName = "ShowTodayFilter";
        private const string _showLastWeekRadioButtonName = "ShowLastWeekFilter";
        private const string _showLastMonthRadioButtonName = "ShowLastMonthFilter";

        #endregion

        /* Class variables */
        #region Private members

        private SiCCalendar _currentMonthCalendar = null;
        /// <summary>
        /// Shows the month before _currentMonthCalendar; the display-date handler keeps it one
        /// month behind.
        /// </summary>
        private SiCCalendar _previousMonthCalendar = null;
        /// <summary>
        /// Reentrancy flag for OnCalendarDisplayDateChanged.
        /// </summary>
        private bool _userChangedDisplayedDate = false;
        /// <summary>
        /// Set once a selection step finishes in OnInSelectionModeChanged and cleared when a new
        /// selection starts or on reset. ApplyDateFilter only turns the calendar selection into a
        /// filter while it is true.
        /// </summary>
        private bool _userSelectedDates = false;
        /// <summary>
        /// The whole-period part, which ResetDateFilter uses as the fallback choice.
        /// </summary>
        private SiCRadioButton _showWholePeriodRadioButton = null;
        /// <summary>
        /// The predefined radio button chosen last; it is checked again when a custom selection is
        /// abandoned or comes out empty.
        /// </summary>
        private SiCRadioButton _selectedPredefinedDateRadioButton = null;

        #endregion

        #region Registrations

        /// <summary>
        /// Starts Hidden; OnInSelectionModeChanged shows the buttons only when neither calendar is
        /// in selection mode and at least one has selected dates.
        /// </summary>
        public static readonly DependencyProperty CalendarFilterManipulationButtonsVisibilityProperty =
            DependencyProperty.Register(nameof(CalendarFilterManipulationButtonsVisibility), typeof(Visibility),
                typeof(SiCFilterDateControl), new FrameworkPropertyMetadata(Visibility.Hidden));

        public static readonly DependencyProperty FilterButtonTextProperty =
            DependencyProperty.Register(nameof(FilterButtonText), typeof(string), typeof(SiCFilterDateControl), 
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ShowCalendarProperty =
            DependencyProperty.Register(nameof(ShowCalendar), typeof(bool), typeof(SiCFilterDateControl),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Its change callback applies a pending calendar selection when the popup closes.
        /// </summary>
        public static readonly DependencyProperty ShowDateFilterPopupProperty =
            DependencyProperty.Register(nameof(ShowDateFilterPopup), typeof(bool), typeof(SiCFilterDateControl),
                new FrameworkPropertyMetadata(false, ShowDateFilterPopupPropertyChanged));

        public static readonly DependencyProperty CustomDateRadioButtonTextProperty =
            DependencyProperty.Register(nameof(CustomDateRadioButtonText), typeof(string), typeof(SiCFilterDateControl),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Each command is created on first access and cached, so every read of the property
        /// returns the same instance.
        /// </summary>
        private SiCRelayCommand _selectDateChoiceCommand = null;
        private SiCRelayCommand _applyFilterCommand = null;
        private SiCRelayCommand _resetFilterCommand = null;

        #endregion

        #region Properties

        /// <summary>
        /// Steuert die Sichtbarkeit der 'Apply' und 'Reset' Buttons unter den Calendar
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Steuert die Sichtbarkeit der 'Apply' und 'Reset' Buttons unter den Calendar")]
        public Visibility CalendarFilterManipulationButtonsVisibility
        {
            get { return (Visibility)GetValue(CalendarFilterManipulationButtonsVisibilityProperty); }
            set { SetValue(CalendarFilterManipulationButtonsVisibilityProperty, value); }
        }

        /// <summary>
        /// Enthält der Text des FilterButtons. 
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Enthält der Text des FilterButtons. ")]
        public string FilterButtonText
        {
            get { return (string)GetValue(FilterButtonTextProperty); }
            set { SetValue(FilterButtonTextProperty, value); }
        }

        /// <summary>
        /// Steuert die Sichtbarkeit der Calendar.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Steuert die Sichtbarkeit der Calendar.")]
        public bool ShowCalendar
        {
            get { return (bool)GetValue(ShowCalendarProperty); }
            set { SetValue(ShowCalendarProperty, value); }
        }

        /// <summary>
        /// Steuert die Sichtbarkeit der DateFilterPopup.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Steuert die Sichtbarkeit der DateFilterPopup.")]
        public bool ShowDateFilterPopup
        {
            get { return (bool)GetValue(ShowDateFilterPopupProperty); }
            set { SetValue(ShowDateFilterPopupProperty, value); }
        }

        /// <summary>
        /// Acts only on a change to false while the calendar is shown: it applies the calendar
        /// selection, then hides the calendar.
        /// </summary>
        private static void ShowDateFilterPopupPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFilterDateControl date = sender as SiCFilterDateControl;
            if (date != null && (!(bool)args.NewValue) && date.ShowCalendar)
            {
                date.ApplyDateFilter();
                date.ShowCalendar = false;
            }
        }

        /// <summary>
        /// Enthält den Text für den Button, der die Calendar anzeigt
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Enthält den Text für den Button, der die Calendar anzeigt")]
        public string CustomDateRadioButtonText
        {
            get { return (string)GetValue(CustomDateRadioButtonTextProperty); }
            set { SetValue(CustomDateRadioButtonTextProperty, value); }
        }

        /// <summary>
        /// One entry per day of the active range, empty for the whole period. The methods here
        /// clear and refill this same list before they raise FilterDateRangeChanged.
        /// </summary>
        public List<DateTime> FilterDateRange { get; set; } = new List<DateTime>();

        public SiCRelayCommand SelectDateChoiceCommand
        {
            get
            {
                if (_selectDateChoiceCommand == null) _selectDateChoiceCommand = new SiCRelayCommand(DoSelectDateChoiceCommand, null);
                return _selectDateChoiceCommand;
            }
        }

        public SiCRelayCommand ApplyFilterCommand
        {
            get
            {
                if (_applyFilterCommand == null) _applyFilterCommand = new SiCRelayCommand(DoApplyFilterCommand, null);
                return _applyFilterCommand;
            }
        }

        public SiCRelayCommand ResetFilterCommand
        {
            get
            {
                if (_resetFilterCommand == null) _resetFilterCommand = new SiCRelayCommand(DoResetFilterCommand, null);
                return _resetFilterCommand;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with the translated whole-period and individual-choice texts, the same ones
        /// ResetDateFilter restores.
        /// </summary>
        public SiCFilterDateControl()
        {
            FilterButtonText = SiCLanguageManager.TranslateString("IDS_FilterWholeTimePeriod");
            CustomDateRadioButtonText = SiCLanguageManager.TranslateString("IDS_DateFilterShowIndividual");
        }

        static SiCFilterDateControl()
        {
            // Lets a theme style keyed to this type be applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCFilterDateControl), new FrameworkPropertyMetadata(typeof(SiCFilterDateControl)));
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after FilterDateRange is rebuilt by ApplyDateFilter, ResetDateFilter or
        /// DoSelectDateChoiceCommand; the args carry no data, so handlers read FilterDateRange.
        /// </summary>
        public event EventHandler FilterDateRangeChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Turns the pending calendar state into the filter. With a finished user selection it
        /// builds the range and the texts; without one it discards any half-made selection on both
        /// calendars. When the result is empty it checks the last predefined radio button again,
        /// and it always clears the hover highlight.
        /// </summary>
        public void ApplyDateFilter()
        {
            if (_currentMonthCalendar != null && _previousMonthCalendar != null)
            {
                // The else-if catches only the negation of _userSelectedDates, so a finished
                // selection whose SelectedDates collections are null does nothing except clear the
                // highlight.
                if (_userSelectedDates && _currentMonthCalendar.SelectedDates != null && _previousMonthCalendar.SelectedDates != null)
                {
                    //current
                    if (_currentMonthCalendar.SelectedDates.Count > 0 && _previousMonthCalendar.SelectedDates.Count > 0)
                    {
                        // The span is read from the current-month calendar only, although
                        // OnInSelectionModeChanged adds it to both. A selection from the 28th of a
                        // 31-day month to the 3rd of the next month gives seven entries.
                        DateTime? firstDate = _currentMonthCalendar.SelectedDates.Min();
                        DateTime? lastDate = _currentMonthCalendar.SelectedDates.Max();

                        this.FilterDateRange.Clear();
                        // Both ends are included, and because firstDate is the minimum and
                        // lastDate the maximum, the loop runs at least once.
                        for (DateTime date = (DateTime)firstDate; date <= lastDate; date = date.AddDays(1))
                        {
                            this.FilterDateRange.Add(date);
                        }
                        FilterDateRangeChanged?.Invoke(this, new EventArgs());

                        // Day, abbreviated month name and two-digit year; in a .NET custom format
                        // the slash is replaced by the culture's date separator.
                        string firstDateText = ((DateTime)firstDate).ToString("dd/MMM/yy", SiCLanguageManager.CurrentCulture);
                        string lastDateText = ((DateTime)lastDate).ToString("dd/MMM/yy", SiCLanguageManager.CurrentCulture);
                        FilterButtonText = firstDateText + " - " + lastDateText;
                        // Only the start date is shown here, followed by an ellipsis, after the
                        // translated individual-choice label.
                        CustomDateRadioButtonText = string.Format("{0} ({1} - ...)", SiCLanguageManager.TranslateString("IDS_DateFilterShowIndividual"), firstDateText);
                    }
                    else
                        _selectedPredefinedDateRadioButton.IsChecked = true;

                    // The calendar is hidden before the popup closes, so the ShowDateFilterPopup
                    // callback finds ShowCalendar false and does not apply the filter a second
                    // time.
                    ShowCalendar = false;
                    ShowDateFilterPopup = false;
                }
                else if (!_userSelectedDates)
                {
                    // Discards a half-made selection on both calendars: the selected dates, the
                    // first clicked date, the first-selection flag and selection mode.
                    _currentMonthCalendar.ResetSelectedDates();
                    _previousMonthCalendar.ResetSelectedDates();

                    _currentMonthCalendar.ClickedDate = null;
                    _previousMonthCalendar.ClickedDate = null;
                    
                    _currentMonthCalendar.HasFirstSelection = false;
                    _previousMonthCalendar.HasFirstSelection = false;

                    _currentMonthCalendar.InSelectionMode = false;
                    _previousMonthCalendar.InSelectionMode = false;

                    // Checked after ResetSelectedDates, so the fallback applies only when neither
                    // calendar still holds selected dates.
                    if (_currentMonthCalendar.SelectedDates.Count == 0 && _previousMonthCalendar.SelectedDates.Count == 0)
                        _selectedPredefinedDateRadioButton.IsChecked = true;
                }
                // Runs whenever both calendars exist, whichever branch was taken, to clear the
                // hover preview.
                _currentMonthCalendar.HighlightedDate = null;
                _previousMonthCalendar.HighlightedDate = null;
            }
        }

        /// <summary>
        /// Returns to the whole period. It empties the range and notifies, restores both default
        /// texts, clears the calendar selections, moves the current calendar to today (the
        /// display-date handler carries the previous calendar along) and checks the whole-period
        /// button.
        /// </summary>
        public void ResetDateFilter()
        {
            this.FilterDateRange.Clear();
            FilterDateRangeChanged?.Invoke(this, new EventArgs());

            FilterButtonText = SiCLanguageManager.TranslateString("IDS_FilterWholeTimePeriod");
            CustomDateRadioButtonText = SiCLanguageManager.TranslateString("IDS_DateFilterShowIndividual");

            ClearCalendarSelections();
            ResetCalendersDisplayDate();

            // Makes whole period the remembered choice, so a custom selection abandoned later
            // falls back to it.
            _selectedPredefinedDateRadioButton = _showWholePeriodRadioButton;
            _selectedPredefinedDateRadioButton.IsChecked = true;

            // Cleared at the end so the next ApplyDateFilter takes the discard branch.
            _userSelectedDates = false;
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Looks up the parts after the template is applied and subscribes to their events.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // OnUnloaded detaches everything subscribed below and subscribes OnLoaded to attach it
            // again.
            this.Unloaded += OnUnloaded;
            this._currentMonthCalendar = this.GetTemplateChild(_templatePartCurrentCalendarName) as SiCCalendar;
            if (_currentMonthCalendar != null)
            {
                _currentMonthCalendar.DisplayDateChanged += OnCalendarDisplayDateChanged;
                _currentMonthCalendar.InSelectionModeChanged += OnInSelectionModeChanged;
                _currentMonthCalendar.DayButtonHasMouseOver += OnDayButtonHasMouseOver;
            }

            this._previousMonthCalendar = this.GetTemplateChild(_templatePartPreviousCalendarName) as SiCCalendar;
            if (_previousMonthCalendar != null && _currentMonthCalendar != null)
            {
                // Set before this calendar's DisplayDateChanged handler is attached, so the
                // assignment does not push the current calendar back in turn.
                _previousMonthCalendar.DisplayDate = _currentMonthCalendar.DisplayDate.AddMonths(-1);
                _previousMonthCalendar.DisplayDateChanged += OnCalendarDisplayDateChanged;
                _previousMonthCalendar.InSelectionModeChanged += OnInSelectionModeChanged;
                _previousMonthCalendar.DayButtonHasMouseOver += OnDayButtonHasMouseOver;
            }

            this._showWholePeriodRadioButton = this.GetTemplateChild(_templatePartShowWholePeriodRadioButtonName) as SiCRadioButton;
            // Whole period becomes the initial predefined choice.
            if (_showWholePeriodRadioButton != null)
                _selectedPredefinedDateRadioButton = _showWholePeriodRadioButton;
            
            // Listens on the main window so a press anywhere outside this control can close the
            // popup.
            if (System.Windows.Application.Current?.MainWindow != null)
                System.Windows.Application.Current.MainWindow.PreviewMouseDown += OnMainWindowPreviewMouseDown;
        }

        /// <summary>
        /// PreviewMouseDown tunnels, so this runs before elements handle the press. Closing the
        /// popup goes through its change callback, which also applies a pending calendar selection.
        /// </summary>
        private void OnMainWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);


            if (!this.IsMouseOver)
                ShowDateFilterPopup = false;
        }

        /// <summary>
        /// Subscribed only from OnUnloaded, so it runs when the control is loaded again after an
        /// unload. Each handler is removed before it is added so it is never attached twice, and
        /// OnLoaded unsubscribes itself.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnLoaded;
            this.Unloaded -= OnUnloaded;
            this.Unloaded += OnUnloaded;
            // Skips calendars the template did not provide.
            foreach (SiCCalendar cal in new[] { _currentMonthCalendar, _previousMonthCalendar })
            {
                if (cal == null)
                    continue;
                cal.DisplayDateChanged -= OnCalendarDisplayDateChanged;
                cal.DisplayDateChanged += OnCalendarDisplayDateChanged;
                cal.InSelectionModeChanged -= OnInSelectionModeChanged;
                cal.InSelectionModeChanged += OnInSelectionModeChanged;
                cal.DayButtonHasMouseOver -= OnDayButtonHasMouseOver;
                cal.DayButtonHasMouseOver += OnDayButtonHasMouseOver;
            }

            if (System.Windows.Application.Current?.MainWindow != null)
            {
                System.Windows.Application.Current.MainWindow.PreviewMouseDown -= OnMainWindowPreviewMouseDown;
                System.Windows.Application.Current.MainWindow.PreviewMouseDown += OnMainWindowPreviewMouseDown;
            }
        }

        /// <summary>
        /// Detaches the calendar and main-window handlers so the main window stops calling into
        /// this control while it is unloaded, then subscribes OnLoaded to restore them.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= OnUnloaded;
            this.Loaded -= OnLoaded;
            this.Loaded += OnLoaded;
            if (_currentMonthCalendar != null)
            {
                _currentMonthCalendar.DisplayDateChanged -= OnCalendarDisplayDateChanged;
                _currentMonthCalendar.InSelectionModeChanged -= OnInSelectionModeChanged;
                _currentMonthCalendar.DayButtonHasMouseOver -= OnDayButtonHasMouseOver;
            }
            if (_previousMonthCalendar != null)
            {
                _previousMonthCalendar.DisplayDateChanged -= OnCalendarDisplayDateChanged;
                _previousMonthCalendar.InSelectionModeChanged -= OnInSelectionModeChanged;
                _previousMonthCalendar.DayButtonHasMouseOver -= OnDayButtonHasMouseOver;
            }

            if (System.Windows.Application.Current?.MainWindow != null)
                System.Windows.Application.Current.MainWindow.PreviewMouseDown -= OnMainWindowPreviewMouseDown;
        }

        /// <summary>
        /// Keeps the calendars one month apart: paging the current calendar to May sets the
        /// previous one to April, and paging the previous calendar sets the current one to the
        /// month after.
        /// </summary>
        private void OnCalendarDisplayDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            if (_userChangedDisplayedDate)
                return;

            SiCCalendar cal = sender as SiCCalendar;
            if (cal != null && _currentMonthCalendar != null && _previousMonthCalendar != null)
            {
                SiCCalendar otherCal;
                int add;
                if (cal.Equals(_currentMonthCalendar))
                {
                    otherCal = _previousMonthCalendar;
                    add = -1;
                }
                else
                {
                    otherCal = _currentMonthCalendar;
                    add = 1;
                }

                // The flag makes the DisplayDateChanged raised by this assignment return at the
                // check above, instead of moving the first calendar again.
                _userChangedDisplayedDate = true;
                otherCal.DisplayDate = cal.DisplayDate.AddMonths(add);
                _userChangedDisplayedDate = false;
            }
        }

        /// <summary>
        /// Reacts to a calendar entering or leaving selection mode. It mirrors the mode onto the
        /// other calendar and shows the Apply/Reset buttons only when both calendars are out of
        /// selection mode and a selection exists. It then either starts a new selection or finishes
        /// one and copies the span to both calendars.
        /// </summary>
        private void OnInSelectionModeChanged(object sender, EventArgs e)
        {
            if (_currentMonthCalendar == null || _previousMonthCalendar == null)
                return;

            SiCCalendar cal = sender as SiCCalendar;
            if (cal == null)
                return;

            SiCCalendar otherCal;
            if (cal.Equals(_currentMonthCalendar))
                otherCal = _previousMonthCalendar;
            else
                otherCal = _currentMonthCalendar;

            // Keeps both calendars in or out of selection mode together.
            otherCal.InSelectionMode = cal.InSelectionMode;

            if (!_currentMonthCalendar.InSelectionMode && !_previousMonthCalendar.InSelectionMode
                && ((_currentMonthCalendar.SelectedDates.Count > 0) || (_previousMonthCalendar.SelectedDates.Count > 0)))
            {
                CalendarFilterManipulationButtonsVisibility = Visibility.Visible;
            }
            else
            {
                CalendarFilterManipulationButtonsVisibility = Visibility.Hidden;
            }

            if (cal.InSelectionMode)
            {
                // Entering selection mode first saves the other calendar's dates, then clears
                // them, and marks the selection as unfinished so ApplyDateFilter would discard it.
                otherCal.TemporarilySaveSelectedDates();
                otherCal.SelectedDates.Clear();

                _userSelectedDates = false;
            }
            else
            {
                if (!cal.HasFirstSelection) //second click
                {
                    // Pairs the date clicked on the other calendar with the one clicked here, adds
                    // that span to both calendars so a range crossing the month boundary shows on
                    // each, then clears both clicked dates.
                    DateTime? firstClick = otherCal.ClickedDate;
                    DateTime? secondClick = cal.ClickedDate;
                    if (firstClick != null && secondClick != null)
                    {
                        cal.SelectedDates.AddRange((DateTime)firstClick, (DateTime)secondClick);
                        otherCal.SelectedDates.AddRange((DateTime)firstClick, (DateTime)secondClick);

                        otherCal.ClickedDate = null;
                        cal.ClickedDate = null;
                    }
                }
                else // first click
                {
                    // Copies the span selected on this calendar to the other one.
                    otherCal.SelectedDates.AddRange(cal.SelectedDates.Min(), cal.SelectedDates.Max());
                }
                // In both cases the selection counts as finished, and both first-selection flags
                // are cleared for the next range.
                _userSelectedDates = true;

                _previousMonthCalendar.HasFirstSelection = false;
                _currentMonthCalendar.HasFirstSelection = false;
            }
        }

        /// <summary>
        /// Updates the selection preview while the pointer moves over day buttons, on the same
        /// two-calendar pattern as OnInSelectionModeChanged.
        /// </summary>
        private void OnDayButtonHasMouseOver(object sender, EventArgs e)
        {
            if (_currentMonthCalendar == null || _previousMonthCalendar == null)
                return;

            SiCCalendar cal = sender as SiCCalendar;
            if (cal == null)
                return;

            SiCCalendar otherCal;
            if (cal.Equals(_currentMonthCalendar))
                otherCal = _previousMonthCalendar;
            else
                otherCal = _currentMonthCalendar;

            // Without a first selection here, the span runs from the other calendar's clicked date
            // to the hovered date and is added to both calendars.
            if (!cal.HasFirstSelection)
            {
                DateTime? firstClick = otherCal.ClickedDate;
                DateTime? secondClick = (DateTime?)cal.HighlightedDate;

                cal.SelectedDates.AddRange(firstClick.Value, secondClick.Value);
                otherCal.SelectedDates.AddRange(firstClick.Value, secondClick.Value);
            }
            else
            {
                // Otherwise the other calendar's dates are replaced by this calendar's span.
                otherCal.SelectedDates.Clear();
                otherCal.SelectedDates.AddRange(cal.SelectedDates.Min(), cal.SelectedDates.Max());
            }
        }

        /// <summary>
        /// Clears both calendars and hides Apply/Reset, since nothing is left to apply.
        /// </summary>
        private void ClearCalendarSelections()
        {
            if (_previousMonthCalendar != null)
                _previousMonthCalendar.ClearSelectedDates();
            if (_currentMonthCalendar != null)
                _currentMonthCalendar.ClearSelectedDates();
            CalendarFilterManipulationButtonsVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only the current calendar is set; the previous one follows through
        /// OnCalendarDisplayDateChanged while that handler is attached.
        /// </summary>
        private void ResetCalendersDisplayDate()
        {
            if (_currentMonthCalendar != null)
            {
                _currentMonthCalendar.DisplayDate = DateTime.Today;
            }
        }

        private void DoApplyFilterCommand(object obj)
        {
            ApplyDateFilter();
        }

        private void DoResetFilterCommand(object obj)
        {
            ResetDateFilter();
        }

        /// <summary>
        /// The command parameter is the clicked radio button. The individual choice only opens the
        /// calendar. Every other choice sets FilterDateRange at once, updates the texts, closes the
        /// popup, discards calendar selections and becomes the remembered predefined choice.
        /// </summary>
        private void DoSelectDateChoiceCommand(object obj)
        {
            SiCRadioButton btn = obj as SiCRadioButton;
            if (btn != null)
            {
                if (_showIndividualRadioButtonName.Equals(btn.Name))
                {
                    ShowCalendar = true;
                    return;
                }
                // The defaults describe the whole period: a MinValue start builds no range, so the
                // whole-period button and any name not matched below leave FilterDateRange empty.
                DateTime beginDate = DateTime.MinValue;
                string btnText = SiCLanguageManager.TranslateString("IDS_FilterWholeTimePeriod");
                DateTime endDate = DateTime.Today;

                if (_showTodayRadioButtonName.Equals(btn.Name))
                {
                    beginDate = DateTime.Today;
                    btnText = SiCLanguageManager.TranslateString("IDS_DateFilterShowToday");
                }
                else if (_showLastWeekRadioButtonName.Equals(btn.Name))
                {
                    // Both ends are included, so on the 15th last week runs from the 8th to the
                    // 15th, eight entries. Last month likewise runs from the same day one month
                    // earlier through today.
                    beginDate = DateTime.Today.AddDays(-7);
                    btnText = SiCLanguageManager.TranslateString("IDS_DateFilterShowLastWeek");
                }
                else if (_showLastMonthRadioButtonName.Equals(btn.Name))
                {
                    beginDate = DateTime.Today.AddMonths(-1);
                    btnText = SiCLanguageManager.TranslateString("IDS_DateFilterShowLastMonth");
                }

                this.FilterDateRange.Clear();
                if (beginDate != DateTime.MinValue && beginDate <= endDate)
                {
                    for (DateTime date = beginDate; date <= endDate; date = date.AddDays(1))
                    {
                        this.FilterDateRange.Add(date);
                    }
                }
                FilterDateRangeChanged?.Invoke(this, new EventArgs());

                FilterButtonText = btnText;
                CustomDateRadioButtonText = SiCLanguageManager.TranslateString("IDS_DateFilterShowIndividual");

                ShowDateFilterPopup = false;

                // Calendar selections are cleared after the filter is set, and the current
                // calendar returns to today's month.
                ClearCalendarSelections();
                ResetCalendersDisplayDate();

                // Remembered so that a custom selection abandoned later checks this button again.
                _selectedPredefinedDateRadioButton = btn;
            }
        }

        #endregion
    }
}
