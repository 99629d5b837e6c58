/*
 * Lets the user pick exactly one option from a row of segments. Each entry is shown in a
 * SiCSegmentedControlItem: data items are wrapped in a new container, and items that already are
 * containers are used as they are. Whenever the collection changes or a container is prepared,
 * InvalidateItemPosition walks the items and marks the first and the last visible one. Subclasses,
 * templates and styles can therefore treat the outer segments differently. A StylePattern set on
 * the control is inherited down to its items.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Diese Klasse stellt eine einfache Auswahl dar. Verhält sich wie ein WPF Button und kann auch als Button verwendet werden. 
	/// </summary>
	public class SiCSegmentedControl : MultiSelector
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der SiCSegmentedControl-Klasse.
        /// </summary>
        public SiCSegmentedControl()
        {
            // Restricts the MultiSelector base to single selection, so selecting one item
            // deselects the previously selected one.
            CanSelectMultipleItems = false;
        }

        static SiCSegmentedControl()
        {
            // Registered as an inheriting attached property, so a pattern set on the control flows
            // down to its items and their contents unless they set their own value.
            StylePatternProperty = DependencyProperty.RegisterAttached("StylePattern", typeof(SiEStylePatternSegmentedControl), typeof(SiCSegmentedControl), new FrameworkPropertyMetadata(SiEStylePatternSegmentedControl.Default, FrameworkPropertyMetadataOptions.Inherits));
            // Off by default, so generated containers keep their inherited DataContext.
            ForwardItemAsDataContextProperty = DependencyProperty.Register(nameof(ForwardItemAsDataContext), typeof(bool), typeof(SiCSegmentedControl), new FrameworkPropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCSegmentedControl), new FrameworkPropertyMetadata(typeof(SiCSegmentedControl)));
        }

        #region Dependency Properties
        /// <summary>
        /// Wird als Dependency Property für die Eigenschaft StylePattern verwendet. Dient als DependencyProperty Backing Store für StylePattern.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty;

        /// <summary>
        /// Gibt das visuelle Pattern, welches diese SiCSegmentedControl annehmen soll, zurück.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(SiCSegmentedControl))]
        [AttachedPropertyBrowsableForType(typeof(SiCSegmentedControlItem))]
        [Category(DependencyPropertyCategory.Evvovik), Description("Gibt das visuelle Pattern, welches diese SiCSegmentedControl annehmen soll, zurück.")]
        public static SiEStylePatternSegmentedControl GetStylePattern(DependencyObject obj)
        {
            return (SiEStylePatternSegmentedControl)obj.GetValue(StylePatternProperty);
        }

        /// <summary>
        /// Wird als Dependency Property für die Eigenschaft ForwardItemAsDataContext verwendet. Dient als DependencyProperty Backing Store für ForwardItemAsDataContext.
        /// </summary>
        public static readonly DependencyProperty ForwardItemAsDataContextProperty;
        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob generierte SiCSegmentedControlItem-Instanzen das zugrunde liegende Item als DataContext bekommen. Der Default ist false.
        /// </summary>
        [Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Gibt zurück oder setzt einen Wert, der festlegt, ob generierte SiCSegmentedControlItem-Instanzen das zugrunde liegende Item als DataContext bekommen. Der Default ist false.")]
        public bool ForwardItemAsDataContext
        {
            get { return (bool)GetValue(ForwardItemAsDataContextProperty); }
            set { SetValue(ForwardItemAsDataContextProperty, value); }
        }
        #endregion
        #region Overridables
        /// <summary>
        /// Wird aufgerufen, wenn die Werte der Eigenschaft Items geändert wird.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Adding, removing or moving items can change which visible item is first or last.
            InvalidateItemPosition();
        }

        /// <summary>
        /// Erhält das/die Element(e), das/die Container für dieses Steuerelement verwendet wird/werden.
        /// </summary>
        /// <returns>Das Element, das als Container für dieses Steuerelement verwendet wird.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Data items that are not SiCSegmentedControlItem get one of these as their container.
            return new SiCSegmentedControlItem();
        }

        /// <summary>
        /// Bestimmt, ob das angegebene Element sein eigenen Container ist. 
        /// </summary>
        /// <returns>
        /// Wenn das Element sein eigener Container, geben <paramref name="true" />. Wenn das Element kann dann auch ohne explizites Format direkt in einen DataTemplate eingetragen <paramref name="item" /> sein und verwendet, sein eigenen Container. Andernfalls wird <paramref name="false" />.
        /// </returns>
        /// <param name="item">Mit dem zu überprüfenden Element.</param>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are SiCSegmentedControlItem are shown directly, without a
            // wrapper.
            return item is SiCSegmentedControlItem;
        }

        /// <summary>
        /// Bereitet das Element zur Anzeige vor. Bei diesem Vorgang wird das Element mit dem übergebenen Element verknüpft.
        /// </summary>
        /// <param name="element">Zu vorbereitendes Element für die Anzeige.</param>
        /// <param name="item">Element, das mit dem angegebenen Container verknüpft wird.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var siCSegmentedControlItem = element as SiCSegmentedControlItem;
            if (siCSegmentedControlItem != null)
            {
                // Set on every container, whether it was generated or is the item itself.
                siCSegmentedControlItem.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);

                if (ForwardItemAsDataContext)
                {
                    // When ForwardItemAsDataContext is on, the container's bindings resolve
                    // against the data item itself, for example a bound string or view model.
                    siCSegmentedControlItem.DataContext = item;
                }
            }

            // Recomputed here as well, because containers for data items are generated after
            // OnItemsChanged, when ContainerFromItem could not yet return them.
            InvalidateItemPosition();
        }

        /// <summary>
        /// wird aufgerufen, wenn die ausgewählte Item(s) geändert werden.
        /// </summary>
        /// <param name="e">Die <see cref="T:System.Windows.Controls.SelectionChangedEventArgs" />, die die Ereignisdaten enthalten.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
        }
        #endregion
        #region Private method(s)
        /// <summary>
        /// Gibt zurück oder setzt die Position des Items, welches innerhalb dieser SiCSegmentedControl angezeigt wird.
        /// </summary>
        private void InvalidateItemPosition()
        {
            bool isFirstVisibleItemVisible = false;

            // First pass: the first Visible item gets IsFirstItem and all others lose it. Every
            // item's IsLastItem is cleared, so the second pass leaves exactly one item marked.
            for (int i = 0; i < Items.Count; i++)
            {
                SiCSegmentedControlItem item = Items[i] as SiCSegmentedControlItem;
                if (item == null)
                {
                    // Data items are resolved to their containers; items with no generated
                    // container yet are skipped in both passes.
                    item = ItemContainerGenerator.ContainerFromItem(Items[i]) as SiCSegmentedControlItem;
                }

                if (item != null)
                {
                    if (item.Visibility == Visibility.Visible && isFirstVisibleItemVisible == false)
                    {
                        item.IsFirstItem = true;
                        isFirstVisibleItemVisible = true;
                    }
                    else
                    {
                        item.IsFirstItem = false;
                    }

                    item.IsLastItem = false;
                }
            }

            // Second pass walks back from the end and marks only the last Visible item. With A
            // collapsed, B and C visible and D collapsed, B is first and C is last; a single
            // visible item is both first and last.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                SiCSegmentedControlItem item = Items[i] as SiCSegmentedControlItem;
                if (item == null)
                {
                    item = ItemContainerGenerator.ContainerFromItem(Items[i]) as SiCSegmentedControlItem;
                }

                if (item != null && item.Visibility == Visibility.Visible)
                {
                    item.IsLastItem = true;
                    break;
                }
            }
        }
        #endregion
        #region Attached Properties() (static)
        /// <summary>
        /// Wird als Attached Property für das zugehörige Set_ und Get_ -Pattern verwendet (Value_Path).
        /// </summary>
        /// <param name="obj">Das Abhängigkeitsobjekt (Objekt darf den Typ <see langword="null" /> nicht haben), dem der Wert der angefügten Eigenschaft festgelegt wird.</param>
        /// <param name="value">Der Wert der betreffenden angefügten Eigenschaft.</param>
        public static void SetStylePattern(DependencyObject obj, SiEStylePatternSegmentedControl value)
        {
            // Sets the attached pattern on any element; its children inherit the value.
            obj.SetValue(StylePatternProperty, value);
        }
        #endregion
    }
}
