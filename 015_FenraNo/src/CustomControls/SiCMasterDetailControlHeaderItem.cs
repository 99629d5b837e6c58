/*
 * Serves as the container that SiCMasterDetailControlHeader creates for each header entry. It has
 * a typed DataContext that is copied into the ordinary one, and a StylePattern that the control's
 * template can react to.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Ein Objekt dieser Klasse repräsentiert ein Item im SiCMasterDetailControlHeader.
    /// </summary>
    public class SiCMasterDetailControlHeaderItem : ListBoxItem
    {
        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
        DependencyProperty.Register("DataContext", typeof(SiIMasterDetailControlHeaderItem), typeof(SiCMasterDetailControlHeaderItem),
                                    new FrameworkPropertyMetadata(null, DataContextPropertyChanged));

        /// <summary>
        /// Gets or sets the DataContext of the SiCMasterDetailControlHeaderItem.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den DataContext, der vorzugsweise fürs Binding verwendet wird.")]
        public SiIMasterDetailControlHeaderItem DataContext
        {
            get { return (SiIMasterDetailControlHeaderItem)GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        private static void DataContextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender as SiCMasterDetailControlHeaderItem;
            // Both casts point to the same object. Writing through the ListBoxItem reference sets
            // the inherited FrameworkElement.DataContext rather than this hiding property, so
            // template bindings see the item and this callback does not run again.
            var listboxitem = sender as ListBoxItem;
            if (element != null && listboxitem != null)
            {
                listboxitem.DataContext = element.DataContext;
            }
        }

        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty =
        DependencyProperty.Register("StylePattern", typeof(SiEMasterDetailControlHeaderItemStylePattern), typeof(SiCMasterDetailControlHeaderItem),
                                    new FrameworkPropertyMetadata(SiEMasterDetailControlHeaderItemStylePattern.Default));

        /// <summary>
        /// Gets or sets das visuelle Pattern dieses Items.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButton annehmen soll.")]
        public SiEMasterDetailControlHeaderItemStylePattern StylePattern
        {
            // Stays Default unless changed. The header's container preparation sets Content rather
            // than this DataContext, and picks Button, ToggleButton or TextBox from the item's
            // interface. When none of those interfaces match, it leaves Default.
            get { return (SiEMasterDetailControlHeaderItemStylePattern)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }

        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public SiCMasterDetailControlHeaderItem() : this(null) { }

        /// <summary>
        /// Konstruktor mit DataContext
        /// </summary>
        /// <param name="dataContext">DataContext</param>
        public SiCMasterDetailControlHeaderItem(SiIMasterDetailControlHeaderItem dataContext)
        {
            // A null argument leaves the property at its null default, so the change callback does
            // not run and the inherited DataContext is left alone.
            if (dataContext != null)
            {
                DataContext = dataContext;
            }
        }

        static SiCMasterDetailControlHeaderItem()
        {
            // Points the default style key at this type, so a theme style keyed by
            // SiCMasterDetailControlHeaderItem is used instead of the plain ListBoxItem style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMasterDetailControlHeaderItem), new FrameworkPropertyMetadata(typeof(SiCMasterDetailControlHeaderItem)));
        }
    }
}
