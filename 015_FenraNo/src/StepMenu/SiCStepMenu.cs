using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using FenraNo.Automation;

namespace FenraNo.StepMenu
{
    /// <summary>
    /// The step menu: a bar of workflow steps (<see cref="SiCStepMenuItem"/>s) shown as arrows. It keeps the items' arrow shapes,
    /// first/last flags, the expanded state of optional steps and the layout flags (toolbar, right-aligned and prominent items).
    /// </summary>
    public class SiCStepMenu : ItemsControl
    {
        public static readonly DependencyProperty AreOptionalsExpandedProperty =
            DependencyProperty.Register("AreOptionalsExpanded", typeof(bool), typeof(SiCStepMenu), new FrameworkPropertyMetadata(false, AreOptionalsExpandedPropertyChanged));

        public static readonly DependencyProperty OptionalsExpanderTypeProperty =
            DependencyProperty.Register("OptionalsExpanderType", typeof(SiEOptionalsExpanderType), typeof(SiCStepMenu), new FrameworkPropertyMetadata(SiEOptionalsExpanderType.Animated));

        public static readonly DependencyProperty HasArrowEndProperty =
            DependencyProperty.Register("HasArrowEnd", typeof(bool), typeof(SiCStepMenu), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HideArrowForOkCancelProperty =
            DependencyProperty.Register("HideArrowForOkCancel", typeof(bool), typeof(SiCStepMenu), new FrameworkPropertyMetadata(false));

        private static readonly DependencyPropertyKey HasOptionalItemsPropertyKey =
            DependencyProperty.RegisterReadOnly("HasOptionalItems", typeof(bool), typeof(SiCStepMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasOptionalItemsProperty = HasOptionalItemsPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsToolbarPropertyKey =
            DependencyProperty.RegisterReadOnly("IsToolbar", typeof(bool), typeof(SiCStepMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsToolbarProperty = IsToolbarPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey BoundingBoxHorizontalAlignmentPropertyKey =
            DependencyProperty.RegisterReadOnly("BoundingBoxHorizontalAlignment", typeof(HorizontalAlignment), typeof(SiCStepMenu), new FrameworkPropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty BoundingBoxHorizontalAlignmentProperty = BoundingBoxHorizontalAlignmentPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey ProminentItemsVisibilityPropertyKey =
            DependencyProperty.RegisterReadOnly("ProminentItemsVisibility", typeof(Visibility), typeof(SiCStepMenu), new FrameworkPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty ProminentItemsVisibilityProperty = ProminentItemsVisibilityPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey WidthDivisionItemsPropertyKey =
            DependencyProperty.RegisterReadOnly("WidthDivisionItems", typeof(int), typeof(SiCStepMenu), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty WidthDivisionItemsProperty = WidthDivisionItemsPropertyKey.DependencyProperty;

        static SiCStepMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCStepMenu), new FrameworkPropertyMetadata(typeof(SiCStepMenu)));
        }

        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt, ob die optionalen Schritte aufgeklappt sind.")]
        public bool AreOptionalsExpanded
        {
            get { return (bool)GetValue(AreOptionalsExpandedProperty); }
            set { SetValue(AreOptionalsExpandedProperty, value); }
        }

        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt die Art des Expanders der optionalen Schritte.")]
        public SiEOptionalsExpanderType OptionalsExpanderType
        {
            get { return (SiEOptionalsExpanderType)GetValue(OptionalsExpanderTypeProperty); }
            set { SetValue(OptionalsExpanderTypeProperty, value); }
        }

        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt, ob das letzte Item als Pfeil weitergeht.")]
        public bool HasArrowEnd
        {
            get { return (bool)GetValue(HasArrowEndProperty); }
            set { SetValue(HasArrowEndProperty, value); }
        }

        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt, ob das Item mit OK/Abbrechen ohne Pfeile dargestellt wird.")]
        public bool HideArrowForOkCancel
        {
            get { return (bool)GetValue(HideArrowForOkCancelProperty); }
            set { SetValue(HideArrowForOkCancelProperty, value); }
        }

        public bool HasOptionalItems => (bool)GetValue(HasOptionalItemsProperty);

        public bool IsToolbar => (bool)GetValue(IsToolbarProperty);

        public HorizontalAlignment BoundingBoxHorizontalAlignment => (HorizontalAlignment)GetValue(BoundingBoxHorizontalAlignmentProperty);

        public Visibility ProminentItemsVisibility => (Visibility)GetValue(ProminentItemsVisibilityProperty);

        /// <summary>
        /// Number of visible items that share the menu's width.
        /// </summary>
        public int WidthDivisionItems => (int)GetValue(WidthDivisionItemsProperty);

        private SiCStepMenuItem[] Containers => Items.Cast<object>().Select(i => ItemContainerGenerator.ContainerFromItem(i) as SiCStepMenuItem).Where(c => c != null).ToArray();

        public void UpdateHasOptionalItems()
        {
            SetValue(HasOptionalItemsPropertyKey, Containers.Any(c => c.IsOptional));
        }

        public void UpdateIsToolbar()
        {
            SetValue(IsToolbarPropertyKey, Containers.Any(SiCStepMenuItem.GetIsToolbarOption));
        }

        public void UpdateBoundingBoxHorizontalAlignment()
        {
            SetValue(BoundingBoxHorizontalAlignmentPropertyKey, Containers.Any(SiCStepMenuItem.GetIsRightAligned) ? HorizontalAlignment.Right : HorizontalAlignment.Left);
        }

        public void UpdateProminentItemsVisibility()
        {
            SetValue(ProminentItemsVisibilityPropertyKey, Containers.Any(SiCStepMenuItem.GetIsPlacedOutsideScrollBar) ? Visibility.Visible : Visibility.Collapsed);
        }

        public void SetWidthDivisionItemsProperty()
        {
            SetValue(WidthDivisionItemsPropertyKey, Containers.Count(c => c.Visibility != Visibility.Collapsed && !c.IsSubStep));
        }

        /// <summary>
        /// Marks the first and the last visible item.
        /// </summary>
        public void InvalidateItemProperties()
        {
            SiCStepMenuItem[] visible = Containers.Where(c => c.Visibility != Visibility.Collapsed).ToArray();
            foreach (SiCStepMenuItem container in Containers)
            {
                container.IsFirstVisualItem = visible.Length > 0 && container == visible[0];
                container.IsLastVisualItem = visible.Length > 0 && container == visible[visible.Length - 1];
            }
        }

        public void ScrollToSelection(SiCStepMenuItem item)
        {
            item.BringIntoView();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SiCStepMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SiCStepMenuItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is SiCStepMenuItem container)
            {
                container.SetOptionalExpanded(AreOptionalsExpanded);
                container.PrepareForItem(item as DependencyObject);
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SiCStepMenuAutomationPeer(this);
        }

        private static void AreOptionalsExpandedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            foreach (SiCStepMenuItem container in ((SiCStepMenu)sender).Containers)
            {
                container.SetOptionalExpanded((bool)args.NewValue);
            }
        }
    }
}
