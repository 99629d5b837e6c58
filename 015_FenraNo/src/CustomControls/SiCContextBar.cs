/*
 * Manages the items of a bottom context bar, keyed by caller-chosen objects, and exposes them
 * through six filtered views. Back items go on the left, Next items on the right and all others in
 * the centre, each split once for the live items and once for shadow copies. AddItem and
 * RemoveItem keep both dictionaries in step and refresh every view. Each refresh also checks
 * whether a process named TouchinputLock is running and shows or collapses the lock-screen button.
 * An item raising StartHighlight has its type, text and icon mirrored into a template part that is
 * shown for one second.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using FenraNo.Collections;
using FenraNo.Commands;
using FenraNo.Helpers;

// ReSharper disable once IdentifierTypo
namespace FenraNo.CustomControls
{
    /// <summary>
    /// Zeigt die kontextabhängige BottomBar in EVVOVIK an.
    /// Dient zum Verwalten von Elementen wie Button usw.
    /// </summary>
    [TemplatePart(Name = _highlightedItemName, Type = typeof(SiCContextBarItem))]
    public class SiCContextBar : Control
    {
        /// <summary>
        /// Milliseconds the highlighted-item panel stays visible; passed to Task.Delay in
        /// Item_StartHighlight.
        /// </summary>
        private const int _highlightDelay = 1000;
        /// <summary>
        /// Live items exactly as callers added them; each one is subscribed to StartHighlight while
        /// it is stored here.
        /// </summary>
        private readonly SiCObservableDictionary<object, SiCContextBarItem> _contextBarItems;
        /// <summary>
        /// Shadow copies under the same keys, holding only icon flag, geometry, type, text and sort
        /// index; these copies are never subscribed to any event.
        /// </summary>
        private readonly SiCObservableDictionary<object, SiCContextBarItem> _contextBarItemsHidden;

        /// <summary>
        /// The three views without Hidden are built in the constructor over the live values, and
        /// the three Hidden views are built over the shadow copies.
        /// </summary>
        public ICollectionView ContextBarItemsViewLeft { get; private set; }

        public ICollectionView ContextBarItemsViewCenter { get; private set; }

        public ICollectionView ContextBarItemsViewRight { get; private set; }

        public ICollectionView ContextBarItemsViewLeftHidden { get; private set; }

        public ICollectionView ContextBarItemsViewCenterHidden { get; private set; }

        public ICollectionView ContextBarItemsViewRightHidden { get; private set; }

        #region Dependency Properties

        /// <summary>
        /// Typed as a plain DependencyObject, so any dependency object can be supplied here.
        /// </summary>
        public static readonly DependencyProperty ServerStatusProperty = DependencyProperty.Register(
            nameof(ServerStatus),
            typeof(DependencyObject),
            typeof(SiCContextBar));

        public static readonly DependencyProperty PortalChatProperty = DependencyProperty.Register(
            nameof(PortalChat),
            typeof(DependencyObject),
            typeof(SiCContextBar));

        public static readonly DependencyProperty IsPortalChatVisibleProperty = DependencyProperty.Register(
            nameof(IsPortalChatVisible),
            typeof(bool),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(false));

        // ToolTip for Lock screen button
        public static readonly DependencyProperty LockScreenToolTipProperty = DependencyProperty.Register(
            nameof(LockScreenToolTip),
            typeof(string),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(string.Empty));

        // Visibility for LockScreenButton
        public static readonly DependencyProperty LockScreenButtonVisibilityProperty = DependencyProperty.Register(
            nameof(LockScreenButtonVisibility),
            typeof(Visibility),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty BatteryIconGeometryProperty = DependencyProperty.Register(
            nameof(BatteryIconGeometry),
            typeof(Geometry),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(null));


        public static readonly DependencyProperty IsChatIconVisibleProperty = DependencyProperty.Register(
            nameof(IsChatIconVisible),
            typeof(bool),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty CanShowFeatureHintSwitchProperty = DependencyProperty.Register(
            nameof(CanShowFeatureHintSwitch),
            typeof(bool),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty CanShowPermanentHubInfoPopupMessagesProperty = DependencyProperty.Register(
            nameof(CanShowPermanentHubInfoPopupMessages),
            typeof(bool),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty BatteryIconGeometryLayer2Property = DependencyProperty.Register(
            nameof(BatteryIconGeometryLayer2),
            typeof(Geometry),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Name the template must give the SiCContextBarItem that mirrors a highlighted item;
        /// OnApplyTemplate leaves the field null when the part is absent or has another type.
        /// </summary>
        private const string _highlightedItemName = "PART_ClickedItem";

        /// <summary>
        /// Registered under the name BatteryStateText, matching the CLR wrapper below, even though
        /// the field itself has a different name.
        /// </summary>
        public static readonly DependencyProperty IconLabelFrontTextProperty = DependencyProperty.Register(
            nameof(BatteryStateText),
            typeof(string),
            typeof(SiCContextBar));

        /// <summary>
        /// Defaults to Ignore, the first member of the enum.
        /// </summary>
        public static readonly DependencyProperty BatteryWarningLevelProperty = DependencyProperty.Register(
            nameof(BatteryWarningLevel),
            typeof(SiEBatteryWarningLevel),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(SiEBatteryWarningLevel.Ignore));

        /// <summary>
        /// Item_StartHighlight sets this to true for _highlightDelay milliseconds and then back to
        /// false.
        /// </summary>
        public static readonly DependencyProperty ShowHighlightedItemPanelProperty = DependencyProperty.Register(
            nameof(ShowHighlightedItemPanel),
            typeof(bool),
            typeof(SiCContextBar),
            new FrameworkPropertyMetadata(false));

        #endregion

        #region ToggleButton LockPatientScreen command Property

        /// <summary>
        /// Holds the lock-screen command; it is null until LockScreenCommand is first read.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Command für den Click auf den LockScreen-Button.")]
        private SiCRelayCommand _lockScreenCommand;

        #endregion // ToggleButton LockPatientScreen command Property


        #region ServerersStatus

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Informationen für den ServerStatus")]
        public DependencyObject ServerStatus
        {
            get => (DependencyObject)GetValue(ServerStatusProperty);
            set => SetValue(ServerStatusProperty, value);
        }

        #endregion

        #region PortalChatProperty

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Informationen für den PortalChat")]
        public DependencyObject PortalChat
        {
            get => (DependencyObject)GetValue(PortalChatProperty);
            set => SetValue(PortalChatProperty, value);
        }

        #endregion

        #region IsPortalChatVisibleStatus

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob der Portal Chat sichtbar ist.")]
        public bool IsPortalChatVisible
        {
            get => (bool)GetValue(IsPortalChatVisibleProperty);
            set => SetValue(IsPortalChatVisibleProperty, value);
        }

        #endregion

        #region LockScreenToolTip

        /// <summary>
        /// ToolTip für LockScreen-Button
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Der ToolTip für den LockScreen-Button")]
        public string LockScreenToolTip
        {
            get => (string)GetValue(LockScreenToolTipProperty);
            set => SetValue(LockScreenToolTipProperty, value);
        }

        #endregion // LockScreenToolTip

        #region LockScreenButtonVisibility

        /// <summary>
        /// Prop for LockScreenButtonVisibility
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Sichtbarkeit des LockScreen-Buttons")]
        public Visibility LockScreenButtonVisibility
        {
            get => (Visibility)GetValue(LockScreenButtonVisibilityProperty);
            set => SetValue(LockScreenButtonVisibilityProperty, value);
        }

        #endregion // LockScreenButtonVisibility

        public Geometry BatteryIconGeometry
        {
            get => GetValue(BatteryIconGeometryProperty) as Geometry;
            set => SetValue(BatteryIconGeometryProperty, value);
        }

        #region ChatIcon

        /// <summary>
        /// Prop for the Chat Button
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Zeigt oder versteckt PortalChatButton SiCButton")]
        public bool IsChatIconVisible
        {
            get => (bool)GetValue(IsChatIconVisibleProperty);
            set => SetValue(IsChatIconVisibleProperty, value);
        }

        #endregion // ChatIcon

        #region FeatureHint

        /// <summary>
        /// Prop for the FeatureHintButton
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Zeigt oder versteckt FeatureHintButton SiCButton")]
        public bool CanShowFeatureHintSwitch
        {
            get => (bool)GetValue(CanShowFeatureHintSwitchProperty);
            set => SetValue(CanShowFeatureHintSwitchProperty, value);
        }

        #endregion

        #region PopUpMessages

        /// <summary>
        /// Prop for the Hub Popup Messages
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Zeigt oder versteckt Hub Popup-Messages")]
        public bool CanShowPermanentHubInfoPopupMessages
        {
            get => (bool)GetValue(CanShowPermanentHubInfoPopupMessagesProperty);
            set => SetValue(CanShowPermanentHubInfoPopupMessagesProperty, value);
        }

        #endregion

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Die 2. Ebene eines Batterie-Icons, wird bei Anzeige einer zweiten Farbe verwendet.")]
        public Geometry BatteryIconGeometryLayer2
        {
            get => (Geometry)GetValue(BatteryIconGeometryLayer2Property);
            set => SetValue(BatteryIconGeometryLayer2Property, value);
        }

        /// <summary>
        /// Wraps IconLabelFrontTextProperty, whose registered name is this property's name.
        /// </summary>
        public string BatteryStateText
        {
            get => GetValue(IconLabelFrontTextProperty) as string;
            set => SetValue(IconLabelFrontTextProperty, value);
        }

        public SiEBatteryWarningLevel BatteryWarningLevel
        {
            get => (SiEBatteryWarningLevel)GetValue(BatteryWarningLevelProperty);
            set => SetValue(BatteryWarningLevelProperty, value);
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Wenn true, Zeigt das Panel mit dem angeklickten Item")]
        public bool ShowHighlightedItemPanel
        {
            get => (bool)GetValue(ShowHighlightedItemPanelProperty);
            set => SetValue(ShowHighlightedItemPanelProperty, value);
        }

        #region ToggleButton LockPatientScreen command Property

        /// <summary>
        /// Creates the command on first access, passing null as the second argument, and returns
        /// that same instance on every later read.
        /// </summary>
        public SiCRelayCommand LockScreenCommand
        {
            get
            {
                if (this._lockScreenCommand == null)
                {
                    this._lockScreenCommand = new SiCRelayCommand(this.ExecuteLockScreenCommand, null);
                }

                return this._lockScreenCommand;
            }
        }

        #endregion // ToggleButton LockPatientScreen command Property

        /// <summary>
        /// The four lock flags have no metadata, so each defaults to false, the default for bool.
        /// </summary>
        public static readonly DependencyProperty IsLeftItemsLockedProperty =
            DependencyProperty.Register(nameof(IsLeftItemsLocked), typeof(bool), typeof(SiCContextBar));

        public static readonly DependencyProperty IsCenterItemsLockedProperty =
            DependencyProperty.Register(nameof(IsCenterItemsLocked), typeof(bool), typeof(SiCContextBar));

        public static readonly DependencyProperty IsRightItemsLockedProperty =
            DependencyProperty.Register(nameof(IsRightItemsLocked), typeof(bool), typeof(SiCContextBar));

        public static readonly DependencyProperty IsOtherItemsLockedProperty =
            DependencyProperty.Register(nameof(IsOtherItemsLocked), typeof(bool), typeof(SiCContextBar));

        public bool IsLeftItemsLocked
        {
            get => (bool)GetValue(IsLeftItemsLockedProperty);
            set => SetValue(IsLeftItemsLockedProperty, value);
        }

        public bool IsCenterItemsLocked
        {
            get => (bool)GetValue(IsCenterItemsLockedProperty);
            set => SetValue(IsCenterItemsLockedProperty, value);
        }

        public bool IsRightItemsLocked
        {
            get => (bool)GetValue(IsRightItemsLockedProperty);
            set => SetValue(IsRightItemsLockedProperty, value);
        }

        public bool IsOtherItemsLocked
        {
            get => (bool)GetValue(IsOtherItemsLockedProperty);
            set => SetValue(IsOtherItemsLockedProperty, value);
        }

        #region Construction
        static SiCContextBar()
        {
            // Makes WPF look up a theme style keyed by this type instead of the inherited Control
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCContextBar), new FrameworkPropertyMetadata(typeof(SiCContextBar)));
        }

        public SiCContextBar()
        {
            this._contextBarItems = new SiCObservableDictionary<object, SiCContextBarItem>();
            // GetDefaultView returns the collection's shared default view. The left and right
            // views each get their own CollectionViewSource so their filters do not overwrite this
            // one.
            this.ContextBarItemsViewCenter = CollectionViewSource.GetDefaultView(this._contextBarItems.Values);
            // Sorted first by ItemType, then by SortIndex within a type. For example, two items of
            // the same type with SortIndex 2 and 1 appear as 1, 2.
            this.ContextBarItemsViewCenter.SortDescriptions.Add(new SortDescription(nameof(SiCContextBarItem.ItemType), ListSortDirection.Ascending));
            this.ContextBarItemsViewCenter.SortDescriptions.Add(new SortDescription(nameof(SiCContextBarItem.SortIndex), ListSortDirection.Ascending));
            // Keeps everything that is neither Next nor Back, so each item appears in exactly one
            // of the centre, left and right views.
            this.ContextBarItemsViewCenter.Filter =
                o => o is SiCContextBarItem item &&
                     item.ItemType != SiCContextBarItem.SiEContextBarItemType.Next &&
                     item.ItemType != SiCContextBarItem.SiEContextBarItemType.Back;

            this.ContextBarItemsViewLeft = new CollectionViewSource
            {
                // ReSharper disable once WithExpressionModifiesAllMembers
                Source = this._contextBarItems.Values
            }.View;
            // No sort description is added, so Back items follow the order of the source
            // collection.
            this.ContextBarItemsViewLeft.Filter = o => o is SiCContextBarItem item && item.ItemType == SiCContextBarItem.SiEContextBarItemType.Back;

            this.ContextBarItemsViewRight = new CollectionViewSource
            {
                // ReSharper disable once WithExpressionModifiesAllMembers
                Source = this._contextBarItems.Values
            }.View;
            // Next items are ordered by SortIndex alone; for example, SortIndex values 3, 0 and 1
            // are shown as 0, 1, 3.
            this.ContextBarItemsViewRight.SortDescriptions.Add(new SortDescription(nameof(SiCContextBarItem.SortIndex), ListSortDirection.Ascending));
            this.ContextBarItemsViewRight.Filter = o => o is SiCContextBarItem item && item.ItemType == SiCContextBarItem.SiEContextBarItemType.Next;

            // The control is its own DataContext, so template bindings without an explicit source
            // resolve against these views and properties.
            this.DataContext = this;


            // The hidden set repeats the same three-way split over the shadow copies.
            this._contextBarItemsHidden = new SiCObservableDictionary<object, SiCContextBarItem>();
            this.ContextBarItemsViewCenterHidden = CollectionViewSource.GetDefaultView(this._contextBarItemsHidden.Values);
            this.ContextBarItemsViewCenterHidden.SortDescriptions.Add(new SortDescription(nameof(SiCContextBarItem.ItemType), ListSortDirection.Ascending));
            this.ContextBarItemsViewCenterHidden.SortDescriptions.Add(new SortDescription(nameof(SiCContextBarItem.SortIndex), ListSortDirection.Ascending));
            this.ContextBarItemsViewCenterHidden.Filter =
                o => o is SiCContextBarItem item &&
                     item.ItemType != SiCContextBarItem.SiEContextBarItemType.Next &&
                     item.ItemType != SiCContextBarItem.SiEContextBarItemType.Back;

            this.ContextBarItemsViewLeftHidden = new CollectionViewSource
            {
                // ReSharper disable once WithExpressionModifiesAllMembers
                Source = this._contextBarItemsHidden.Values
            }.View;
            this.ContextBarItemsViewLeftHidden.Filter = o => o is SiCContextBarItem item && item.ItemType == SiCContextBarItem.SiEContextBarItemType.Back;

            this.ContextBarItemsViewRightHidden = new CollectionViewSource
            {
                // ReSharper disable once WithExpressionModifiesAllMembers
                Source = this._contextBarItemsHidden.Values
            }.View;
            this.ContextBarItemsViewRightHidden.Filter = o => o is SiCContextBarItem item && item.ItemType == SiCContextBarItem.SiEContextBarItemType.Next;

            this.DataContext = this;
        }

        #endregion

        #region Methods

        public void AddItem(object key, SiCContextBarItem item)
        {
            // A null key or null item is ignored without raising an error, and the views are not
            // refreshed.
            if (key == null || item == null)
            {
                return;
            }

            // Re-adding an existing key replaces the item. The old item is unsubscribed first so
            // it can no longer trigger the highlight, and its live and shadow entries are removed
            // before the new ones are added.
            if (this._contextBarItems.ContainsKey(key))
            {
                this._contextBarItems[key].StartHighlight -= Item_StartHighlight;
                this._contextBarItems.Remove(key);
                this._contextBarItemsHidden.Remove(key);
            }

            // Subscribing here lets the new item's StartHighlight drive the highlight panel for as
            // long as the item stays on the bar.
            item.StartHighlight += Item_StartHighlight;
            this._contextBarItems.Add(key, item);
            // The shadow copy takes the item's values at this moment, so later assignments to the
            // live item's properties are not reflected in it.
            SiCContextBarItem tempItem= new SiCContextBarItem()
            {
                OnlyIcon = item.OnlyIcon,
                ContentGeometry = item.ContentGeometry,
                ItemType = item.ItemType,
                IconText = item.IconText,
                SortIndex = item.SortIndex,
            };
            this._contextBarItemsHidden.Add(key, tempItem);
            // Refreshing reapplies filters and sort order so the new item lands in its view at the
            // right position.
            this.RefreshViews();
        }

        /// <summary>
        /// Declared async void because it is an event handler. When it is raised on the UI thread,
        /// the code after the await resumes there, so the second SetCurrentValue also runs on the
        /// UI thread.
        /// </summary>
        private async void Item_StartHighlight(object sender, EventArgs e)
        {
            var highlightedItem = sender as SiCContextBarItem;
            if (highlightedItem != null)
            {
                // The template part exists only after OnApplyTemplate; without it the copy is
                // skipped, but the panel flag still toggles.
                if (this._highlightedItem != null)
                {
                    this._highlightedItem.ItemType = highlightedItem.ItemType;
                    this._highlightedItem.IconText = highlightedItem.IconText;
                    this._highlightedItem.OnlyIcon = highlightedItem.OnlyIcon;
                }
                // With _highlightDelay at 1000, the panel flag is true for about one second and
                // then reset.
                this.SetCurrentValue(ShowHighlightedItemPanelProperty, true);
                await Task.Delay(_highlightDelay);
                this.SetCurrentValue(ShowHighlightedItemPanelProperty, false);
            }
        }

        public void RemoveItem(object key)
        {
            // Unknown keys return at once without touching either dictionary or refreshing the
            // views.
            if (!this._contextBarItems.ContainsKey(key))
            {
                return;
            }

            var item = this.GetItem(key);
            this._contextBarItems.Remove(key);
            this._contextBarItemsHidden.Remove(key);
            // Unsubscribing means the removed item can no longer show the highlight panel.
            item.StartHighlight -= Item_StartHighlight;
            this.RefreshViews();
        }

        /// <summary>
        /// Checks only the live dictionary; the shadow dictionary is kept under the same keys by
        /// AddItem and RemoveItem.
        /// </summary>
        public bool ContainsItem(object key)
        {
            if (this._contextBarItems.ContainsKey(key))
            {
                return true;
            }

            return false;
        }

        private void RefreshViews()
        {
            this.ContextBarItemsViewCenter.Refresh();
            this.ContextBarItemsViewLeft.Refresh();
            this.ContextBarItemsViewRight.Refresh();
            this.ContextBarItemsViewCenterHidden.Refresh();
            this.ContextBarItemsViewLeftHidden.Refresh();
            this.ContextBarItemsViewRightHidden.Refresh();
            // Because every item change ends here, the lock-screen button's visibility is
            // rechecked whenever items are added or removed.
            this.VerifyLockScreenAppRunning();
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing, which RemoveItem avoids by checking
        /// ContainsKey first.
        /// </summary>
        public SiCContextBarItem GetItem(object key)
        {
            if (this._contextBarItems.ContainsKey(key))
            {
                return this._contextBarItems[key];
            }

            return null;
        }

        #region Helpers

        /// <summary>
        /// Highlighted Item
        /// </summary>
        private SiCContextBarItem _highlightedItem;

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Looked up again on each template application, so a new template replaces the
            // reference, or sets it to null if the part is missing.
            this._highlightedItem = this.GetTemplateChild(_highlightedItemName) as SiCContextBarItem;

            // Initial check so the lock-screen button matches the process state once the template
            // exists.
            this.VerifyLockScreenAppRunning();
        }

        /// <summary>
        /// Gibt die Fenster-Handles des Prozesses mit der angegebenen Id zurück
        /// </summary>
        private static IntPtr[] GetProcessWindows(int process)
        {
            // Starts with room for 256 handles; the array is trimmed to the number actually found
            // before it is returned.
            var apPtrs = new IntPtr[256];      // Array to store window handles for process
            var iFound = 0;            // Index into array ptrs

            var hwnd = IntPtr.Zero;  // Start at the top and look for windows

            // Walks the top-level windows one after another, passing the previous handle back in
            // as the starting point, beginning from zero and stopping when zero comes back.
            do
            {
                hwnd = SiCWin32Helper.FindWindowEx(IntPtr.Zero, hwnd, null, null);  // Get the next window handle
                SiCWin32Helper.GetWindowThreadProcessId(hwnd, out var processId);     // Find the process ID (PID)
                if (processId == process)
                {
                    apPtrs[iFound++] = hwnd; // This window belongs to the process. Save its handle.
                }
            }
            while (hwnd != IntPtr.Zero); // Loop until no more windows found

            // For example, three matching windows leave iFound at 3 and return a three-element
            // array, while no matches return an empty array.
            Array.Resize(ref apPtrs, iFound); //Resize array and return it
            return apPtrs;
        }

        /// <summary>
        /// ExcuteCommand for the LockScreenButton
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteLockScreenCommand(object obj)
        {
            // Unchecks the toggle button that invoked the command, so it does not stay checked
            // after the click.
            if (obj is SiCToggleButton)
            {
                var tempSiCToggleButton = obj as SiCToggleButton;
                tempSiCToggleButton.IsChecked = false;
            }

            Process process = null;
            IntPtr[] apWindows = null;

            // Only the first process with this name is used; the loop breaks as soon as that
            // process's windows are collected.
            var processes = Process.GetProcessesByName("TouchinputLock");
            for (var i = 0; i < processes.Length; i++)
            {
                process = processes[i];
                apWindows = GetProcessWindows(process.Id);
                break;
            }

            // Posts the same message to every window of that process, then tells listeners true.
            if (process != null && apWindows != null && apWindows.Length > 0)
            {
                foreach (var aphWnd in apWindows)
                {
                    SiCWin32Helper.PostMessage(aphWnd, 0xACFF, 0xFFCA, 0);
                }
                this.NotifyScreenLockEvent?.Invoke(this, new SiCEventArgs<bool>(true));
            }

            // If no process was found, listeners get false. A process found with no windows raises
            // no event at all.
            if (process == null)
            {
                this.NotifyScreenLockEvent?.Invoke(this, new SiCEventArgs<bool>(false));
                return;
            }
        }

        /// <summary>
        /// Looks the process up by name on every call: Visible if at least one instance exists,
        /// otherwise Collapsed.
        /// </summary>
        private void VerifyLockScreenAppRunning()
        {
            Process[] processes = Process.GetProcessesByName("TouchinputLock");
            if (processes.Length > 0)
            {
                this.LockScreenButtonVisibility = Visibility.Visible;
            }
            else
            {
                this.LockScreenButtonVisibility = Visibility.Collapsed;
            }
        }

        #endregion

        #endregion Methods

        /// <summary>
        /// Declared in order from Ignore to Critical; Ignore is the default of BatteryWarningLevel.
        /// </summary>
        public enum SiEBatteryWarningLevel
        {
            Ignore,
            Info,
            NoWarning,
            Discharging,
            Warning,
            Critical
        }

        /// <summary>
        /// Raised by the lock-screen command: true after the message is posted, false when no
        /// TouchinputLock process exists.
        /// </summary>
        public event EventHandler<SiCEventArgs<bool>> NotifyScreenLockEvent;
    }
}
