/*
 * A WPF container for one step of a step menu that works out its own arrow shape (first, middle,
 * last or standalone) from its place among its visible siblings, and drives expand, selection and
 * sub-step animations. Arrow types are recomputed whenever visibility, the visual parent or the
 * expanded state changes. Each change sets StepMenuItemType, whose callback reapplies the
 * container style from the owning ItemsControl. Attached properties set on elements inside an item
 * are copied up to the enclosing item and then reported to the owning SiCStepMenu. Sub-step width
 * animations are queued on the dispatcher at Background priority so that they run after layout has
 * produced fresh ActualWidth values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using FenraNo;

namespace FenraNo.StepMenu
{
    /// <summary>
    /// Item container for SiCStepMenu; its template is expected to supply the optional parts
    /// "SubSteps", "PART_SubStepsGrid" and "PART_AnimationBackgroundGrid", and it drives the visual
    /// states "Expanded", "Shrinked" and "Collapsed".
    /// </summary>
    public class SiCStepMenuItem : ContentControl
    {
        #region Constructors

        /// <summary>
        /// Template part whose Width is animated between 0 and the summed width of the sub-step
        /// presenters; it is found in OnApplyTemplate and is null when the template lacks it.
        /// </summary>
        public Grid _subStepsGrid;
        /// <summary>
        /// Template part shown for the length of the sub-step animation and collapsed at its end;
        /// it is looked up in OnLoaded.
        /// </summary>
        public Grid _animationBackgroundGrid;
        /// <summary>
        /// The "SubSteps" template part; its generated containers are measured to get the target
        /// width of the sub-step grid.
        /// </summary>
        private ItemsControl _itemsControl;
        /// <summary>
        /// Length in seconds shared by the width animation and by the key frame that collapses the
        /// background grid, so both end together.
        /// </summary>
        private double _animationDuration = 1;

        /// <summary>
        /// The Visibility override makes every visibility change of an item recompute the arrow
        /// types of its siblings, so a collapsed item drops out of the arrow chain.
        /// </summary>
        static SiCStepMenuItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(typeof(SiCStepMenuItem)));
            VisibilityProperty.OverrideMetadata(typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(VisibilityPropertyChanged));
        }

        /// <summary>
        /// The handlers are attached in the constructor and forward to overridable or protected
        /// methods, so derived classes can react to these events without subscribing themselves.
        /// </summary>
        public SiCStepMenuItem()
        {
            Loaded += (sender, e) => OnLoaded(e);
            Unloaded += (sender, e) => OnUnloaded(e);
            SizeChanged += (sender, e) => OnSizeChanged(e);
        }

        /// <summary>
        /// A top-level item with its sub-step list open re-animates its own grid to its new size. A
        /// sub-step instead asks its enclosing item to re-animate, because the parent's grid width
        /// depends on the sub-step's width.
        /// </summary>
        protected void OnSizeChanged(SizeChangedEventArgs e)
        {
            if (ShowSubItemsList && !IsSubStep)
            {
                AnimateSubSteps();
            }
            else if (IsSubStep)
            {
                var parentItem = SiCVisualTreeTools.FindParent<SiCStepMenuItem>(this);

                if (parentItem != null && parentItem.ShowSubItemsList)
                {
                    // Queued at Background priority so the animation reads widths after the
                    // current layout pass has finished.
                    parentItem.Dispatcher.BeginInvoke(new Action(() => parentItem.AnimateSubSteps()), DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Runs on every Loaded event, so the IsEnabledChanged handler is added here and removed in
        /// OnUnloaded to keep repeated load and unload cycles from stacking handlers.
        /// </summary>
        protected virtual void OnLoaded(RoutedEventArgs e)
        {
            IsEnabledChanged += SiCStepMenuItem_IsEnabledChanged;

            _animationBackgroundGrid = GetTemplateChild("PART_AnimationBackgroundGrid") as Grid;

            // ApplyTemplate triggers OnApplyTemplate if the template has not been built yet, so
            // the part fields are filled before the visual state is set without transitions.
            ApplyTemplate();
            UpdateVisualStates(false);
        }

        protected virtual void OnUnloaded(RoutedEventArgs e)
        {
            // Paired with the subscription in OnLoaded.
            IsEnabledChanged -= SiCStepMenuItem_IsEnabledChanged;
        }

        #endregion

        #region IsExpanded

        /// <summary>
        /// Read-only, three-valued state: true maps to "Expanded", false to "Shrinked", and null to
        /// "Collapsed". The default is true, and it is set only through SetOptionalExpanded.
        /// </summary>
        private static readonly DependencyPropertyKey IsExpandedPropertyKey = DependencyProperty.RegisterReadOnly(
            "IsExpanded",
            typeof(bool?),
            typeof(SiCStepMenuItem),
            new PropertyMetadata(true, IsExpandedPropertyChanged));

        public static readonly DependencyProperty IsExpandedProperty = IsExpandedPropertyKey.DependencyProperty;

        public bool? IsExpanded
        {
            get { return (bool?)GetValue(IsExpandedPropertyKey.DependencyProperty); }
            private set { SetValue(IsExpandedPropertyKey, value); }
        }

        private static void IsExpandedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var item = sender as SiCStepMenuItem;
            if (item != null)
            {
                item.OnIsExpandedChanged((bool?)args.OldValue, (bool?)args.NewValue);
            }
        }

        /// <summary>
        /// Expanding or shrinking can change which siblings count for the arrow chain, so the types
        /// are recomputed before the visual state moves.
        /// </summary>
        private void OnIsExpandedChanged(bool? oldValue, bool? newValue)
        {
            UpdateStepMenuItemTypes();
            UpdateVisualStates(true);
        }

        #endregion

        #region Confirm

        /// <summary>
        /// Marks the item that carries the OK/Cancel confirmation; when the menu hides arrows for
        /// it, the change reshapes the arrows of its neighbours.
        /// </summary>
        public static readonly DependencyProperty IsConfirmVisibleProperty =
            DependencyProperty.Register("IsConfirmVisible", typeof(bool), typeof(SiCStepMenuItem), new PropertyMetadata(false, IsConfirmVisiblePropertyChanged));

        public bool IsConfirmVisible
        {
            get { return (bool)GetValue(IsConfirmVisibleProperty); }
            set { SetValue(IsConfirmVisibleProperty, value); }
        }

        /// <summary>
        /// Passes the new value and the item itself, so UpdateConfirmItems can count the item as
        /// present even when IsVisible does not yet reflect it.
        /// </summary>
        private static void IsConfirmVisiblePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var item = sender as SiCStepMenuItem;
            if (item != null)
                item.UpdateConfirmItems((bool)args.NewValue, item);
        }

        #endregion

        #region IsOptional

        /// <summary>
        /// Optional items follow the menu-wide AreOptionalsExpanded flag; non-optional items are
        /// kept expanded.
        /// </summary>
        public static readonly DependencyProperty IsOptionalProperty =
            DependencyProperty.Register("IsOptional", typeof(bool), typeof(SiCStepMenuItem), new PropertyMetadata(false, IsOptionalPropertyChanged));

        public bool IsOptional
        {
            get { return (bool)GetValue(IsOptionalProperty); }
            set { SetValue(IsOptionalProperty, value); }
        }

        /// <summary>
        /// The menu first refreshes its optional-items bookkeeping, then pushes its current expand
        /// flag onto this item. Both steps are skipped while the item has no owning SiCStepMenu.
        /// </summary>
        private static void IsOptionalPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var item = sender as SiCStepMenuItem;
            if (item != null)
            {
                var menu = ItemsControl.ItemsControlFromItemContainer(item) as SiCStepMenu;
                if (menu != null)
                {
                    menu.UpdateHasOptionalItems();
                    item.SetOptionalExpanded(menu.AreOptionalsExpanded);
                }
            }
        }

        #endregion

        #region IsSubStep
        /// <summary>
        /// Marks an item hosted inside another SiCStepMenuItem; OnSizeChanged and the IsSelected
        /// callback use it to reach the enclosing item.
        /// </summary>
        public static readonly DependencyProperty IsSubStepProperty =
            DependencyProperty.Register("IsSubStep", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("Steuert ob das Item ein SubStep ist, d.h: es gehört einem anderen StepMenuItem.")]
        public bool IsSubStep
        {
            get { return (bool)GetValue(IsSubStepProperty); }
            set { SetValue(IsSubStepProperty, value); }
        }
        #endregion

        #region IsTextCollapsed
        public static readonly DependencyProperty IsTextCollapsedProperty =
            DependencyProperty.Register("IsTextCollapsed", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("Property die angibt, ob der text innerhalb des StepMenuItems collapsed ist")]
        public bool IsTextCollapsed
        {
            get { return (bool)GetValue(IsTextCollapsedProperty); }
            set { SetValue(IsTextCollapsedProperty, value); }
        }
        #endregion

        #region ShowDisabledToolTips

        public static readonly DependencyProperty ShowDisabledToolTipsProperty =
            DependencyProperty.Register("ShowDisabledToolTips", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("Property die angibt, ob Tooltips bei disabled Steps angezeigt werden sollen")]
        public bool ShowDisabledToolTips
        {
            get { return (bool)GetValue(ShowDisabledToolTipsProperty); }
            set { SetValue(ShowDisabledToolTipsProperty, value); }

        }
        #endregion

        #region IsNarrow
        public static readonly DependencyProperty IsNarrowProperty =
            DependencyProperty.Register("IsNarrow", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt, ob das StepMenu-Item in einer schmalen Variante dargestellt werden soll.")]
        public bool IsNarrow
        {
            get { return (bool)GetValue(IsNarrowProperty); }
            set { SetValue(IsNarrowProperty, value); }
        }
        #endregion

        #region IsMouseOverEffectEnabled
        public static readonly DependencyProperty IsMouseOverEffectEnabledProperty =
            DependencyProperty.Register("IsMouseOverEffectEnabled", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("Bestimmt ob der MouseOver-Effekt angezeigt werden soll oder nicht.")]
        public bool IsMouseOverEffectEnabled
        {
            get { return (bool)GetValue(IsMouseOverEffectEnabledProperty); }
            set { SetValue(IsMouseOverEffectEnabledProperty, value); }
        }
        #endregion

        #region IsSelected

        /// <summary>
        /// Besides the visual state update, selecting an item scrolls the menu to it. Any selection
        /// change of a sub-step makes the enclosing item re-animate its sub-step grid.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false, IsSelectedPropertyChanged));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// The scroll happens only on selection, not on deselection. The parent animation is queued
        /// at Background priority, so it runs after the selection has been laid out.
        /// </summary>
        private static void IsSelectedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var item = sender as SiCStepMenuItem;
            if (item != null)
            {
                item.UpdateVisualStates(true);

                var menu = ItemsControl.ItemsControlFromItemContainer(item) as SiCStepMenu;
                if (item.IsSelected && menu != null)
                {
                    menu.ScrollToSelection(item);
                }

                if (item.IsSubStep)
                {
                    var parentItem = SiCVisualTreeTools.FindParent<SiCStepMenuItem>(item);
                    parentItem?.Dispatcher.BeginInvoke(new Action(() => parentItem.AnimateSubSteps()), DispatcherPriority.Background);
                }
            }
        }

        #endregion

        #region ShowSubItemsList

        /// <summary>
        /// Opens or closes the sub-step list of a top-level item; a change animates the sub-step
        /// grid between its current width and either the summed sub-step width or 0.
        /// </summary>
        public static readonly DependencyProperty ShowSubItemsListProperty =
            DependencyProperty.Register("ShowSubItemsList", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false, ShowSubItemsListPropertyChanged));

        [Browsable(true), Category("Evvovik"), Description("MyDescription")]
        public bool ShowSubItemsList
        {
            get { return (bool)GetValue(ShowSubItemsListProperty); }
            set { SetValue(ShowSubItemsListProperty, value); }
        }

        /// <summary>
        /// The menu invalidates its per-item properties right away, while the animation is deferred
        /// to Background priority so that it measures the updated layout.
        /// </summary>
        private static void ShowSubItemsListPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender as SiCStepMenuItem;
            if (element != null)
            {
                var menu = ItemsControl.ItemsControlFromItemContainer(element) as SiCStepMenu;
                if (menu != null)
                {
                    menu.InvalidateItemProperties();
                }

                element.Dispatcher.BeginInvoke(new Action(() => element.AnimateSubSteps()), DispatcherPriority.Background);
            }
        }

        #endregion

        #region IsPressed

        [Browsable(true), Category("Evvovik"), Description("Liefert true wenn die maus auf das control drückt.")]
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register("IsPressed", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false, IsPressedPropertyChanged));

        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        /// <summary>
        /// Only refreshes the visual state; nothing in this class sets IsPressed itself.
        /// </summary>
        private static void IsPressedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var item = sender as SiCStepMenuItem;
            if (item != null)
            {
                item.UpdateVisualStates(true);
            }
        }

        #endregion

        /// <summary>
        /// Plain flag with no change callback in this class.
        /// </summary>
        public static readonly DependencyProperty IsSelectionRequestedProperty =
            DependencyProperty.Register("IsSelectionRequested", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        public bool IsSelectionRequested
        {
            get { return (bool)GetValue(IsSelectionRequestedProperty); }
            set { SetValue(IsSelectionRequestedProperty, value); }
        }

        #region IsConfirmedOK

        public static readonly DependencyProperty IsConfirmedOKProperty =
            DependencyProperty.Register("IsConfirmedOK", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("wird gesetzt wenn OK / Cancel geklickt wurde")]
        public bool IsConfirmedOK
        {
            get { return (bool)GetValue(IsConfirmedOKProperty); }
            set { SetValue(IsConfirmedOKProperty, value); }
        }

        #endregion

        #region IsConfirmedCancel

        public static readonly DependencyProperty IsConfirmedCancelProperty =
            DependencyProperty.Register("IsConfirmedCancel", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("wird gesetzt wenn OK / Cancel geklickt wurde")]
        public bool IsConfirmedCancel
        {
            get { return (bool)GetValue(IsConfirmedCancelProperty); }
            set { SetValue(IsConfirmedCancelProperty, value); }
        }

        #endregion

        #region StepMenuItemType

        /// <summary>
        /// Computed by UpdateStepMenuItemTypes and UpdateConfirmItems and private to set; its
        /// default is Single.
        /// </summary>
        public static readonly DependencyProperty StepMenuItemTypeProperty =
            DependencyProperty.Register("StepMenuItemType", typeof(SiEStepMenuItemType), typeof(SiCStepMenuItem), 
            new PropertyMetadata(SiEStepMenuItemType.Single, StepMenuItemTypePropertyChanged));

        public SiEStepMenuItemType StepMenuItemType
        {
            get { return (SiEStepMenuItemType)GetValue(StepMenuItemTypeProperty); }
            private set { SetValue(StepMenuItemTypeProperty, value); }
        }

        /// <summary>
        /// A type change reselects the container style, so a StyleSelector on the owner can return
        /// a different style for the new arrow shape.
        /// </summary>
        private static void StepMenuItemTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var item = sender as SiCStepMenuItem;
            if (item != null)
            {
                item.UpdateStyle();
            }
        }

        #endregion

        #region InnerMargin

        /// <summary>
        /// Attached Thickness with no change callback; GetInnerMargin and SetInnerMargin read and
        /// write it on any DependencyObject.
        /// </summary>
        public static readonly DependencyProperty InnerMarginProperty =
            DependencyProperty.RegisterAttached("InnerMargin", typeof(Thickness), typeof(SiCStepMenuItem),
            new FrameworkPropertyMetadata(new Thickness()));

        public static Thickness GetInnerMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(InnerMarginProperty);
        }

        public static void SetInnerMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(InnerMarginProperty, value);
        }

        #endregion

        #region ContentMargin

        /// <summary>
        /// This margin and the three below are plain dependency properties without callbacks; their
        /// descriptions say they hold per-type indentation.
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty =
            DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(new Thickness(0)));

        [Browsable(true), Category("Evvovik"), Description("Enthaelt eine Margin um Contentelement je nach SiEStepMenuItemType einzuruecken")]
        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        #endregion

        #region ContentPresenterMargin

        public static readonly DependencyProperty ContentPresenterMarginProperty =
            DependencyProperty.Register("ContentPresenterMargin", typeof(Thickness), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(new Thickness(0)));

        [Browsable(true), Category("Evvovik"), Description("Enthaelt eine Margin um den ContentPresenter je nach SiEStepMenuItemType einzuruecken")]
        public Thickness ContentPresenterMargin
        {
            get { return (Thickness)GetValue(ContentPresenterMarginProperty); }
            set { SetValue(ContentPresenterMarginProperty, value); }
        }

        #endregion

        #region StateBarMargin

        public static readonly DependencyProperty StateBarMarginProperty =
            DependencyProperty.Register("StateBarMargin", typeof(Thickness), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(new Thickness(0)));

        [Browsable(true), Category("Evvovik"), Description("Enthaelt eine Margin um die StateBar je nach SiEStepMenuItemType einzuruecken")]
        public Thickness StateBarMargin
        {
            get { return (Thickness)GetValue(StateBarMarginProperty); }
            set { SetValue(StateBarMarginProperty, value); }
        }

        #endregion

        #region ConfirmMargin

        public static readonly DependencyProperty ConfirmMarginProperty =
            DependencyProperty.Register("ConfirmMargin", typeof(Thickness), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(new Thickness(0)));

        [Browsable(true), Category("Evvovik"), Description("Enthaelt eine Margin um den ConfirmButton / Frame je nach SiEStepMenuItemType einzuruecken")]
        public Thickness ConfirmMargin
        {
            get { return (Thickness)GetValue(ConfirmMarginProperty); }
            set { SetValue(ConfirmMarginProperty, value); }
        }

        #endregion

        #region IsToolbarOption

        /// <summary>
        /// Same pattern as IsRightAligned and IsPlacedOutsideScrollBar: set on a descendant, the
        /// value is copied to the nearest enclosing item, and that copy then notifies the menu.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(SiCStepMenuItem))]
        public static bool GetIsToolbarOption(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsToolbarOptionProperty);
        }

        public static void SetIsToolbarOption(DependencyObject obj, bool value)
        {
            obj.SetValue(IsToolbarOptionProperty, value);
        }

        public static readonly DependencyProperty IsToolbarOptionProperty =
            DependencyProperty.RegisterAttached("IsToolbarOption", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsToolbarOptionChanged)));

        /// <summary>
        /// When the sender is an item, the owning menu recomputes its toolbar state. Any other
        /// element forwards the new value to its enclosing item, which re-enters this callback
        /// through the item branch.
        /// </summary>
        private static void OnIsToolbarOptionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var source = sender as DependencyObject;
            if (source != null)
            {
                if (sender is SiCStepMenuItem)
                {
                    var menu = ItemsControl.ItemsControlFromItemContainer(source) as SiCStepMenu;
                    if (menu != null)
                        menu.UpdateIsToolbar();
                }
                else
                {
                    var item = SiCVisualTreeTools.FindParent<SiCStepMenuItem>(source);
                    if (item != null)
                        SetIsToolbarOption(item, (bool)e.NewValue);
                }
            }
        }

        #endregion

        #region IsIgnoredItem

        /// <summary>
        /// Marker for content that should hide its item.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(SiCStepMenuItem))]
        public static bool GetIsIgnoredItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsIgnoredItemProperty);
        }

        public static void SetIsIgnoredItem(DependencyObject obj, bool value)
        {
            obj.SetValue(IsIgnoredItemProperty, value);
        }

        public static readonly DependencyProperty IsIgnoredItemProperty =
            DependencyProperty.RegisterAttached("IsIgnoredItem", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsIgnoredItemChanged)));

        /// <summary>
        /// Only descendants react: setting the value on an item itself does nothing here. When a
        /// descendant's value changes, its nearest enclosing item is collapsed, which in turn
        /// triggers VisibilityPropertyChanged and an arrow recomputation.
        /// </summary>
        private static void OnIsIgnoredItemChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var source = sender as DependencyObject;
            if (source != null && !(source is SiCStepMenuItem))
            {
                var item = SiCVisualTreeTools.FindParent<SiCStepMenuItem>(source);
                if (item != null)
                    item.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region IsFirstVisualItem

        /// <summary>
        /// Plain flag with no callback here; its description calls it the first item in the menu.
        /// </summary>
        public static readonly DependencyProperty IsFirstVisualItemProperty =
            DependencyProperty.Register("IsFirstVisualItem", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("Property die angibt, ob das Element das erste Item im StepMenu ist")]
        public bool IsFirstVisualItem
        {
            get { return (bool)GetValue(IsFirstVisualItemProperty); }
            set { SetValue(IsFirstVisualItemProperty, value); }
        }
        #endregion

        #region IsLastVisualItem

        /// <summary>
        /// Plain flag with no callback here; its description calls it the last visible item in the
        /// menu.
        /// </summary>
        public static readonly DependencyProperty IsLastVisualItemProperty =
            DependencyProperty.Register("IsLastVisualItem", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description("Property die angibt, ob das Element das letzte sichtbare Item im StepMenu ist")]
        public bool IsLastVisualItem
        {
            get { return (bool)GetValue(IsLastVisualItemProperty); }
            set { SetValue(IsLastVisualItemProperty, value); }
        }
        #endregion

        #region IsRightAligned

        /// <summary>
        /// Attached flag for horizontal alignment. It follows the same copy-up pattern as
        /// IsToolbarOption, and at the item level it asks the menu to update its bounding-box
        /// alignment.
        /// </summary>
        public static readonly DependencyProperty IsRightAlignedProperty =
            DependencyProperty.RegisterAttached("IsRightAligned", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsRightAlignedChanged)));

        [AttachedPropertyBrowsableForType(typeof(SiCStepMenuItem))]
        public static bool GetIsRightAligned(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRightAlignedProperty);
        }

        public static void SetIsRightAligned(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRightAlignedProperty, value);
        }

        /// <summary>
        /// The item branch notifies the menu. The else branch copies the value to the enclosing
        /// item, whose own change then takes the item branch.
        /// </summary>
        private static void OnIsRightAlignedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var source = sender as DependencyObject;
            if (source != null)
            {
                if (sender is SiCStepMenuItem)
                {
                    var menu = ItemsControl.ItemsControlFromItemContainer(source) as SiCStepMenu;
                    if (menu != null)
                        menu.UpdateBoundingBoxHorizontalAlignment();
                }
                else
                {
                    var item = SiCVisualTreeTools.FindParent<SiCStepMenuItem>(source);

                    if (item != null)
                        SetIsRightAligned(item, (bool)e.NewValue);
                }
            }
        }

        #endregion

        #region IsPlacedOutsideScrollBar

        /// <summary>
        /// Attached flag browsable on children. It follows the same copy-up pattern, and at the
        /// item level it makes the menu update its prominent items.
        /// </summary>
        public static readonly DependencyProperty IsPlacedOutsideScrollBarProperty =
            DependencyProperty.RegisterAttached("IsPlacedOutsideScrollBar", typeof(bool), typeof(SiCStepMenuItem), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsPlacedOutsideScrollBarChanged)));

        [AttachedPropertyBrowsableForChildren]
        public static bool GetIsPlacedOutsideScrollBar(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPlacedOutsideScrollBarProperty);
        }

        public static void SetIsPlacedOutsideScrollBar(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPlacedOutsideScrollBarProperty, value);
        }

        /// <summary>
        /// Same two-step flow as OnIsRightAlignedChanged, ending in UpdateProminentItemsVisibility
        /// on the owning menu.
        /// </summary>
        private static void OnIsPlacedOutsideScrollBarChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var source = sender as DependencyObject;
            if (source != null)
            {
                if (sender is SiCStepMenuItem)
                {
                    var menu = ItemsControl.ItemsControlFromItemContainer(source) as SiCStepMenu;
                    if (menu != null)
                        menu.UpdateProminentItemsVisibility();
                }
                else
                {
                    var item = SiCVisualTreeTools.FindParent<SiCStepMenuItem>(source);

                    if (item != null)
                        SetIsPlacedOutsideScrollBar(item, (bool)e.NewValue);
                }
            }
        }

        #endregion

        #region Event-Handling

        /// <summary>
        /// Registered through the Visibility metadata override in the static constructor.
        /// </summary>
        private static void VisibilityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var item = sender as SiCStepMenuItem;

            if (item != null)
            {
                item.UpdateStepMenuItemTypes();
            }
        }

        #region Style / Template

        /// <summary>
        /// Reassigns the owner's ItemContainerStyle. If that is null, it uses the style returned by
        /// the owner's ItemContainerStyleSelector for the data item behind this container. A null
        /// result leaves the current Style in place.
        /// </summary>
        private void UpdateStyle()
        {
            var owner = ItemsControl.ItemsControlFromItemContainer(this);
            if (owner != null)
            {
                Style s = owner.ItemContainerStyle;

                if (s == null)
                {
                    StyleSelector ss = owner.ItemContainerStyleSelector;

                    if (ss != null)
                    {
                        // ItemFromContainer maps this container back to its data item, so the
                        // selector sees the same item it saw when the container was generated.
                        s = ss.SelectStyle(owner.ItemContainerGenerator.ItemFromContainer(this), this);
                    }
                }

                if (s != null)
                {
                    Style = s;
                }
            }
        }

        #endregion

        /// <summary>
        /// Called by the menu with its AreOptionalsExpanded value. For example, with a value of
        /// false, a non-optional item still ends up expanded (true) while an optional item becomes
        /// shrunk (false).
        /// </summary>
        internal void SetOptionalExpanded(bool? value)
        {
            // An item that shows the confirmation is not expanded by this call and keeps its
            // current IsExpanded.
            if (value == true && IsConfirmVisible)
            {
                return;
            }

            // Non-optional items are forced to expanded whatever value the menu passes.
            if (!IsOptional)
            {
                value = true;
            }

            IsExpanded = value;
        }

        /// <summary>
        /// Updates the visual state on an IsSelected change before the base implementation runs,
        /// which also invokes the registered IsSelectedPropertyChanged callback.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == IsSelectedProperty)
            {
                UpdateVisualStates(true);
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Maps IsExpanded to a visual state. Templates without a "Collapsed" state fall back to
        /// "Shrinked" for the null value, because GoToState returns false when the state is
        /// missing.
        /// </summary>
        private void UpdateVisualStates(bool useTransitions)
        {
            if (useTransitions)
            {
                // With no logical parent, transitions are switched off and the state is applied at
                // once.
                if (LogicalTreeHelper.GetParent(this) == null)
                {
                    useTransitions = false;
                }
            }

            var expanded = IsExpanded;
            if (expanded == true)
            {
                VisualStateManager.GoToState(this, "Expanded", useTransitions);
            }
            else if (expanded == false)
            {
                VisualStateManager.GoToState(this, "Shrinked", useTransitions);
            }
            else if (!VisualStateManager.GoToState(this, "Collapsed", useTransitions))
            {
                VisualStateManager.GoToState(this, "Shrinked", useTransitions);    // else-Branch, falls Collapsed nicht konfiguriert ist (rückwärtskompatibel)
            }
        }

        /// <summary>
        /// Fetches the template parts on every template application, so the fields follow a
        /// template swap.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _itemsControl = GetTemplateChild("SubSteps") as ItemsControl;
            _subStepsGrid = GetTemplateChild("PART_SubStepsGrid") as Grid;

            // On template application, an open sub-step list gets its width directly, without
            // animating.
            if (ShowSubItemsList && _subStepsGrid != null)
            {
                _subStepsGrid.Width = CalculateSubStepsGridWidth();
            }

            UpdateVisualStates(true);
        }

        /// <summary>
        /// A new visual parent can change the host panel and this item's place in it, so the arrow
        /// types are recomputed.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            UpdateStepMenuItemTypes();
            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// Walks up the visual tree to the first items-host panel and shapes every element it
        /// holds. If the menu has an arrow end, the walk continues through the enclosing hosts, and
        /// isLast survives only while this branch is the last child of each one. Without
        /// HideArrowForOkCancel, four elements get StartArrow, ContinuousArrow, ContinuousArrow,
        /// StopArrow; with isLast true, the fourth gets ContinuousArrow instead.
        /// </summary>
        private void UpdateStepMenuItemTypes()
        {
            SiCStepMenuItem stepItem = null;
            SiCStepMenu menu = ItemsControl.ItemsControlFromItemContainer(this) as SiCStepMenu;

            // isLast starts true only when the menu has an arrow end; a lone element then gets
            // StartArrow instead of Single, and the last of several gets ContinuousArrow instead
            // of StopArrow.
            bool isLast = menu != null && menu.HasArrowEnd;

            // The walk stops at the owning menu, or at the root when there is no menu.
            DependencyObject currentParent = this;
            IList<DependencyObject> itemsHost = null;
            IList<DependencyObject> relevantElementList = new List<DependencyObject>();

            while (currentParent != null && currentParent != menu)
            {
                var lastParent = currentParent;
                currentParent = VisualTreeHelper.GetParent(currentParent);

                var panel = currentParent as Panel;
                // Only panels that host generated items count; layout panels inside templates are
                // passed over.
                if (panel != null && panel.IsItemsHost)
                {
                    var children = panel.Children;

                    if (itemsHost == null)
                    {
                        // The first host reached is the list of siblings whose types are set
                        // below.
                        itemsHost = SiCWpfTools.ListNotCollapsed(children);

                        // Without an arrow end the outer hosts do not matter, so the walk stops
                        // here.
                        if (isLast)
                            continue;
                        else
                            break;
                    }
                    else if (!Equals(children[children.Count - 1], lastParent))
                    {
                        // In an outer host, this branch is not its last child, so the chain does
                        // not run to the end of the menu.
                        isLast = false;
                        break;
                    }
                }
            }

            // Suche nach Element mit SiCStepMenuItem.IsConfirmVisible == True, wenn HideArrowsForOKCancel aktiv ist
            int indexOKCancel = -1;

            // Scans every host panel holding a container of a top-level menu item for the element
            // that shows OK/Cancel.
            if (menu != null && menu.HideArrowForOkCancel)
            {
                foreach (var item in menu.Items)
                {
                    // Containers that were never generated come back null and are skipped.
                    SiCStepMenuItem container = menu.ItemContainerGenerator.ContainerFromItem(item) as SiCStepMenuItem;

                    if (container != null)
                    {
                        var childPresenterPanel = VisualTreeHelper.GetParent(container) as Panel;
                        if (childPresenterPanel != null && childPresenterPanel.IsItemsHost)
                        {
                            foreach (var child in childPresenterPanel.Children)
                            {
                                UIElement uiChild = child as UIElement;

                                if (uiChild != null)
                                {
                                    // Visible children count. So does the single element of this
                                    // item's host, which covers an item whose IsVisible is not yet
                                    // true.
                                    if (uiChild.IsVisible || (itemsHost.Count == 1) && uiChild.Equals(itemsHost[0]))
                                    {
                                        // Several containers can share one host panel, so the list
                                        // prevents visiting the same child twice.
                                        if (!relevantElementList.Contains(uiChild))
                                        {
                                            relevantElementList.Add(uiChild);

                                            // If more than one child shows the confirmation, the
                                            // last one found wins. Its index refers to this item's
                                            // host list and is -1 when it lives in another host.
                                            if (((SiCStepMenuItem)uiChild).IsConfirmVisible)
                                            {
                                                stepItem = (SiCStepMenuItem)uiChild;
                                                indexOKCancel = itemsHost.IndexOf(stepItem);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Nothing is shaped when no items-host panel was found on the way up.
            if (itemsHost != null)
            {
                int count = itemsHost.Count;

                if (count == 1)
                {
                    SetStepMenuItemType(itemsHost[0], isLast ? SiEStepMenuItemType.StartArrow : SiEStepMenuItemType.Single);
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        SiEStepMenuItemType itemType = SiEStepMenuItemType.Single;

                        // Base type by position: index 0 starts the chain, the last index stops it
                        // unless isLast holds, and everything else continues.
                        itemType = i == 0 ? SiEStepMenuItemType.StartArrow : (!isLast && i + 1 == count ? SiEStepMenuItemType.StopArrow : SiEStepMenuItemType.ContinuousArrow);

                        // Around the confirmation element the chain is split. For example, with 4
                        // elements, the confirmation at index 2 and isLast false, the types are
                        // StartArrow, StopArrow, Single, Single. With indexOKCancel at -1, only
                        // index 0 matches the "after" branch, and it keeps StartArrow.
                        if (menu != null && menu.HideArrowForOkCancel)
                        {
                            // SiCStepMenuItem behandeln, das mit dem Wert IsConfirmVisible=True verknüpft ist.
                            if (i == indexOKCancel)
                            {
                                // The confirmation element itself stands alone.
                                SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.Single);
                            }
                            // SiCStepMenuItem nach dem Element behandeln, das mit dem Wert IsConfirmVisible=True verknüpft ist.
                            else if (i == (indexOKCancel + 1))
                            {
                                // The element after the confirmation starts a new chain when its
                                // base type would have continued it, and stands alone when it
                                // would have ended it.
                                if (itemType == SiEStepMenuItemType.StartArrow ||
                                    itemType == SiEStepMenuItemType.ContinuousArrow)

                                    SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.StartArrow);
                                else
                                    SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.Single);
                            }
                            else
                            {
                                // SiCStepMenuItem vor dem Element behandeln, das mit dem Wert IsConfirmVisible=True verknüpft ist.
                                if (i == (indexOKCancel - 1))
                                {
                                    // The element before the confirmation closes the chain; if it
                                    // would have started one, it stands alone instead.
                                    switch (itemType)
                                    {
                                        case SiEStepMenuItemType.StopArrow:
                                        case SiEStepMenuItemType.ContinuousArrow:
                                            {
                                                SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.StopArrow);
                                                break;
                                            }
                                        case SiEStepMenuItemType.Single:
                                        case SiEStepMenuItemType.StartArrow:
                                        default:
                                            {
                                                SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.Single);
                                                break;
                                            }
                                    }
                                }
                                else
                                {
                                    // Elements away from the confirmation keep their base type.
                                    SetStepMenuItemType(itemsHost[i], itemType);
                                }
                            }
                        }
                        else
                        {
                            // Without HideArrowForOkCancel, every element keeps its base type.
                            SetStepMenuItemType(itemsHost[i], itemType);
                        }
                    }
                }
            }

            // Once the types are set, the menu refreshes its per-item properties and its width
            // division.
            if (menu != null)
            {
                menu.InvalidateItemProperties();
                menu.SetWidthDivisionItemsProperty();
            }
        }

        /// <summary>
        /// The counterpart of UpdateStepMenuItemTypes for IsConfirmVisible changes. It is active
        /// only when the menu hides arrows for OK/Cancel, and it finds the neighbours by reference
        /// in a list of relevant elements instead of by index in the host list.
        /// </summary>
        private void UpdateConfirmItems(bool visibile, SiCStepMenuItem item)
        {
            var menu = ItemsControl.ItemsControlFromItemContainer(this) as SiCStepMenu;

            if (menu != null && menu.HideArrowForOkCancel)
            {
                // Repeats the same upward walk as UpdateStepMenuItemTypes to get this item's host
                // list and isLast.
                bool isLast = menu != null && menu.HasArrowEnd;

                SiCStepMenuItem okcancelItem = null;
                DependencyObject currentParent = this;
                IList<DependencyObject> itemsHost = null;
                IList<DependencyObject> relevantElementList = new List<DependencyObject>();

                while (currentParent != null && currentParent != menu)
                {
                    var lastParent = currentParent;
                    currentParent = VisualTreeHelper.GetParent(currentParent);

                    var panel = currentParent as Panel;
                    if (panel != null && panel.IsItemsHost)
                    {
                        var children = panel.Children;

                        if (itemsHost == null)
                        {
                            itemsHost = SiCWpfTools.ListNotCollapsed(children);

                            if (isLast)
                                continue;
                            else
                                break;
                        }
                        else if (!Equals(children[children.Count - 1], lastParent))
                        {
                            isLast = false;
                            break;
                        }
                    }
                }
                // Collects the relevant elements across every host of the menu's generated
                // containers, keeping their order of discovery.
                if (menu != null)
                {
                    foreach (var i in menu.Items)
                    {
                        SiCStepMenuItem container = menu.ItemContainerGenerator.ContainerFromItem(i) as SiCStepMenuItem;

                        if (container != null)
                        {
                            var childPresenterPanel = VisualTreeHelper.GetParent(container) as Panel;
                            if (childPresenterPanel != null && childPresenterPanel.IsItemsHost)
                            {
                                foreach (var child in childPresenterPanel.Children)
                                {
                                    UIElement uiChild = child as UIElement;

                                    if (uiChild != null)
                                    {
                                        // When the confirmation is being switched on, the item
                                        // itself counts even if IsVisible is still false.
                                        if (uiChild.IsVisible || (visibile && uiChild.Equals(item)))
                                        {
                                            if (!relevantElementList.Contains(uiChild))
                                            {
                                                relevantElementList.Add(uiChild);

                                                // If several elements show the confirmation, the
                                                // last one found is used.
                                                if (((SiCStepMenuItem)uiChild).IsConfirmVisible)
                                                {
                                                    okcancelItem = (SiCStepMenuItem)uiChild;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Nothing happens if the item belongs neither to the relevant elements nor to a
                // host with a confirmation element.
                if (itemsHost != null && itemsHost.Count > 0)
                {
                    if (relevantElementList.Contains(item) || okcancelItem != null)
                    {
                        int count = itemsHost.Count;
                        // IndexOf returns -1 when no confirmation element was found. The "before"
                        // element then stays null because -2 > 0 fails, and the "after" element
                        // stays null through its null check.
                        int indexOKCancel = relevantElementList.IndexOf(okcancelItem);
                        // The "before" element is taken only when the confirmation sits at index 2
                        // or later. For example, in the list A, B, C, D with the confirmation at C
                        // (index 2), the "before" element is B.
                        DependencyObject itemBeforeOKCancel = (indexOKCancel - 1 > 0) ? relevantElementList[indexOKCancel - 1] : null;
                        // Continuing the example, the "after" element is D. A confirmation at the
                        // last index has no "after" element.
                        DependencyObject itemAfterOKCancel = (indexOKCancel + 1 < relevantElementList.Count) && okcancelItem != null ? relevantElementList[indexOKCancel + 1] : null;

                        SiEStepMenuItemType itemType = SiEStepMenuItemType.Single;

                        // A single element follows the same rule as in UpdateStepMenuItemTypes.
                        if (count == 1)
                        {
                            SetStepMenuItemType(itemsHost[0], isLast ? SiEStepMenuItemType.StartArrow : SiEStepMenuItemType.Single);
                        }
                        else
                        {
                            // The base type by position is computed as in UpdateStepMenuItemTypes,
                            // then adjusted by comparing each element with the confirmation
                            // element and its neighbours.
                            for (int i = 0; i < count; i++)
                            {
                                if (i == 0)
                                    itemType = SiEStepMenuItemType.StartArrow;
                                else
                                    itemType = !isLast && i + 1 == count ? SiEStepMenuItemType.StopArrow : SiEStepMenuItemType.ContinuousArrow;

                                // SiCStepMenuItem behandeln, das mit dem Wert IsConfirmVisible=True verknüpft ist.
                                if (itemsHost[i].Equals(okcancelItem))
                                {
                                    // The confirmation element stands alone.
                                    SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.Single);
                                }
                                // SiCStepMenuItem nach dem Element behandeln, das mit dem Wert IsConfirmVisible=True verknüpft ist.
                                else if (itemsHost[i].Equals(itemAfterOKCancel))
                                {
                                    // The element after the confirmation starts a new chain unless
                                    // its base type was StopArrow.
                                    if (itemType == SiEStepMenuItemType.StartArrow ||
                                        itemType == SiEStepMenuItemType.ContinuousArrow)

                                        SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.StartArrow);
                                    else
                                        SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.Single);
                                }
                                else
                                {
                                    // SiCStepMenuItem vor dem Element behandeln, das mit dem Wert IsConfirmVisible=True verknüpft ist.
                                    if (itemsHost[i].Equals(itemBeforeOKCancel))
                                    {
                                        // The element before the confirmation closes the chain, or
                                        // stands alone if it was the start.
                                        switch (itemType)
                                        {
                                            case SiEStepMenuItemType.StopArrow:
                                            case SiEStepMenuItemType.ContinuousArrow:
                                                {
                                                    SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.StopArrow);
                                                    break;
                                                }
                                            case SiEStepMenuItemType.Single:
                                            case SiEStepMenuItemType.StartArrow:
                                            default:
                                                {
                                                    SetStepMenuItemType(itemsHost[i], SiEStepMenuItemType.Single);
                                                    break;
                                                }
                                        }
                                    }
                                    else
                                    {
                                        // Elements elsewhere keep their base type.
                                        SetStepMenuItemType(itemsHost[i], itemType);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Host children that are not SiCStepMenuItem are ignored; for an item, setting the type
        /// runs StepMenuItemTypePropertyChanged and reselects its style.
        /// </summary>
        private static void SetStepMenuItemType(DependencyObject uiElement, SiEStepMenuItemType itemType)
        {
            SiCStepMenuItem stepItem = uiElement as SiCStepMenuItem;
            if (stepItem != null)
            {
                stepItem.StepMenuItemType = itemType;
            }
        }

        #endregion

        /// <summary>
        /// Snaps the container to its current expand state without transitions as it is prepared
        /// for an item.
        /// </summary>
        internal void PrepareForItem(DependencyObject item)
        {
            UpdateVisualStates(false);
        }

        #region Events

        /// <summary>
        /// Enabled and disabled looks come from the template's visual states, so a change reapplies
        /// them with transitions.
        /// </summary>
        private void SiCStepMenuItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisualStates(true);
        }

        #endregion

        /// <summary>
        /// Sums the ActualWidth of the generated "SubSteps" containers. For example, presenters 80,
        /// 120 and 100 wide give 300. The result is 0 without the part, and containers that are
        /// missing or not a ContentPresenter add nothing.
        /// </summary>
        private double CalculateSubStepsGridWidth()
        {
            double width = 0;

            if (_itemsControl == null)
            {
                return width;
            }

            foreach (var i in _itemsControl.Items)
            {
                DependencyObject presenter = _itemsControl.ItemContainerGenerator.ContainerFromItem(i);

                if (presenter is ContentPresenter)
                {
                    width += (presenter as ContentPresenter).ActualWidth;
                }
            }

            return width;
        }

        /// <summary>
        /// Builds and starts a storyboard that animates the sub-step grid's Width from its current
        /// ActualWidth to the summed sub-step width when the list is shown, or to 0 when it is
        /// hidden. Over the same span it shows the background grid and collapses it at the end. It
        /// does nothing until both template parts have been found.
        /// </summary>
        public void AnimateSubSteps()
        {
            if (_subStepsGrid == null || _animationBackgroundGrid == null)
            {
                return;
            }

            Storyboard storyboard = new Storyboard();

            DoubleAnimation subStepsGridWidthAnimation = new DoubleAnimation();
            // Targets are resolved by element name when the storyboard begins with the sub-step
            // grid as its containing object.
            Storyboard.SetTargetName(subStepsGridWidthAnimation, _subStepsGrid.Name);
            Storyboard.SetTargetProperty(subStepsGridWidthAnimation, new PropertyPath(WidthProperty));
            subStepsGridWidthAnimation.Duration = TimeSpan.FromSeconds(_animationDuration);

            ObjectAnimationUsingKeyFrames animationBackgroundGridVisibilityAnimation = new ObjectAnimationUsingKeyFrames();
            Storyboard.SetTargetName(animationBackgroundGridVisibilityAnimation, _animationBackgroundGrid.Name);
            Storyboard.SetTargetProperty(animationBackgroundGridVisibilityAnimation, new PropertyPath(VisibilityProperty));
            // The background grid becomes visible at time 0 and is collapsed when the width
            // animation ends.
            DiscreteObjectKeyFrame frame1 = new DiscreteObjectKeyFrame(Visibility.Visible, TimeSpan.FromSeconds(0));
            DiscreteObjectKeyFrame frame2 = new DiscreteObjectKeyFrame(Visibility.Collapsed, TimeSpan.FromSeconds(_animationDuration));
            animationBackgroundGridVisibilityAnimation.KeyFrames.Add(frame1);
            animationBackgroundGridVisibilityAnimation.KeyFrames.Add(frame2);

            // Measured before the storyboard starts, so the target width reflects the current
            // layout, which is why callers defer this method to Background priority.
            double newGridWidth = CalculateSubStepsGridWidth();
            if (ShowSubItemsList)
            {
                // Starting from ActualWidth continues smoothly from wherever an earlier animation
                // left the grid.
                subStepsGridWidthAnimation.From = _subStepsGrid.ActualWidth;
                subStepsGridWidthAnimation.To = newGridWidth;
            }
            else
            {
                subStepsGridWidthAnimation.To = 0;
                subStepsGridWidthAnimation.From = _subStepsGrid.ActualWidth;
            }

            storyboard.Children.Add(subStepsGridWidthAnimation);
            storyboard.Children.Add(animationBackgroundGridVisibilityAnimation);
            // With the default fill behaviour the animated Width holds its final value after the
            // storyboard ends.
            storyboard.Begin(_subStepsGrid);
        }
    }
}
