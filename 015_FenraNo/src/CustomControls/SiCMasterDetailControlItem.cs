using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Ein Objekt dieser Klasse repräsentiert ein Item im SiCMasterDetailControl.
    /// </summary>
    public class SiCMasterDetailControlItem : ListBoxItem
    {
        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty = 
        DependencyProperty.Register("DataContext", typeof(SiIMasterDetailControlItem), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(null, DataContextPropertyChanged));

        /// <summary>
        /// Gets or sets the DataContext of the SiCMasterDetailControlItem.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den DataContext, der vorzugsweise fürs Binding verwendet wird.")]
        public SiIMasterDetailControlItem DataContext
        {
            get { return (SiIMasterDetailControlItem)GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        private static void DataContextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender as SiCMasterDetailControlItem;
            var listboxitem = sender as ListBoxItem;
            if (element != null && listboxitem != null)
            {
                listboxitem.DataContext = element.DataContext;
            }
        }

        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty NotificationProperty =
        DependencyProperty.Register("Notification", typeof(SiEMasterDetailControlItemNotification), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(SiEMasterDetailControlItemNotification.NoNotification));

        /// <summary>
        /// Gets or sets a value that represents the notification of the item.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt einen Wert, der die Notification dieses Items angibt.")]
        [Category("Evvovik")]
        public SiEMasterDetailControlItemNotification Notification
        {
            get { return (SiEMasterDetailControlItemNotification)GetValue(NotificationProperty); }
            set { SetValue(NotificationProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty IsBannerVisibleProperty =
        DependencyProperty.Register("IsBannerVisible", typeof(bool), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets ob dieses Control ein ausfahrbares Banner anzeigen soll True oder ob dies nicht gewünscht wird False.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob das Banner angezeigt werden soll True oder nicht False.")]
        [Category("Evvovik")]
        public bool IsBannerVisible
        {
            get { return (bool)GetValue(IsBannerVisibleProperty); }
            set { SetValue(IsBannerVisibleProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty IsBannerCheckedProperty =
        DependencyProperty.Register("IsBannerChecked", typeof(bool), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets ob das Banner angezeigt wird True oder nicht False.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob angezeigt das Banner gecheckt werden soll True oder nicht False.")]
        [Category("Evvovik")]
        public bool IsBannerChecked
        {
            get { return (bool)GetValue(IsBannerCheckedProperty); }
            set { SetValue(IsBannerCheckedProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty IsBannerEnabledProperty =
        DependencyProperty.Register("IsBannerEnabled", typeof(bool), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets ob das Banner ein- oder ausgeschaltet ist.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob das Banner Enabled ist True oder disabled ist False.")]
        [Category("Evvovik")]
        public bool IsBannerEnabled
        {
            get { return (bool)GetValue(IsBannerEnabledProperty); }
            set { SetValue(IsBannerEnabledProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty CanBannerFullExpandedProperty =
        DependencyProperty.Register("CanBannerFullExpanded", typeof(bool), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets ob das Banner voll ausgefahren werden kann und eine Beschreibung anzeigen soll True oder nicht False.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob der Banner voll ausgefahren werden kann True oder nicht False.")]
        [Category("Evvovik")]
        public bool CanBannerFullExpanded
        {
            get { return (bool)GetValue(CanBannerFullExpandedProperty); }
            set { SetValue(CanBannerFullExpandedProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty BannerDescriptionProperty =
        DependencyProperty.Register("BannerDescription", typeof(string), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets ein Wert der angibt, welche Beschreibung im Banner angezeigt wird.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt die Beschreibung, die auf dem ausgefahrenen Banner steht.")]
        [Category("Evvovik")]
        public string BannerDescription
        {
            get { return (string)GetValue(BannerDescriptionProperty); }
            set { SetValue(BannerDescriptionProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty BannerCheckedDescriptionProperty =
        DependencyProperty.Register("BannerCheckedDescription", typeof(string), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets ein Wert der angibt, welche Beschreibung im gecheckten Banner angezeigt wird.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt die Beschreibung, die auf dem ausgefahrenen gecheckten Banner steht.")]
        [Category("Evvovik")]
        public string BannerCheckedDescription
        {
            get { return (string)GetValue(BannerCheckedDescriptionProperty); }
            set { SetValue(BannerCheckedDescriptionProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty BannerVerticalAlignmentProperty =
        DependencyProperty.Register("BannerVerticalAlignment", typeof(VerticalAlignment), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(VerticalAlignment.Top));

        /// <summary>
        /// Gets or sets einen Wert, der die vertikale Ausrichtung des Banners bestimmt.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt einen Wert, der die vertikale Ausrichtung des Banners bestimmt.")]
        [Category("Evvovik")]
        public VerticalAlignment BannerVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(BannerVerticalAlignmentProperty); }
            set { SetValue(BannerVerticalAlignmentProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty BannerGeometryProperty =
        DependencyProperty.Register("BannerGeometry", typeof(Geometry), typeof(SiCMasterDetailControlItem));

        /// <summary>
        /// Gets or sets einen Wert der die links angeordnete Geometry des Banners ist.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt die Geometry, die links neben dem Text angezeigt wird, wenn das Banner ausgefahren ist.")]
        [Category("Evvovik")]
        public Geometry BannerGeometry
        {
            get { return (Geometry)GetValue(BannerGeometryProperty); }
            set { SetValue(BannerGeometryProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty BannerCheckedGeometryProperty =
        DependencyProperty.Register("BannerCheckedGeometry", typeof(Geometry), typeof(SiCMasterDetailControlItem));

        /// <summary>
        /// Gets or sets einen Wert der die links angeordnete Geometry des checked Banners ist.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt die Geometry, die links neben dem Text angezeigt wird, wenn das checked Banner ausgefahren ist.")]
        [Category("Evvovik")]
        public Geometry BannerCheckedGeometry
        {
            get { return (Geometry)GetValue(BannerCheckedGeometryProperty); }
            set { SetValue(BannerCheckedGeometryProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty BannerFlagGeometryProperty =
        DependencyProperty.Register("BannerFlagGeometry", typeof(Geometry), typeof(SiCMasterDetailControlItem));

        /// <summary>
        /// Gets or sets einen Wert der die links angeordnete Geometry des Banners ist.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt die Geometry die angezeigt wird wenn das Banner nicht ausgefahren ist.")]
        [Category("Evvovik")]
        public Geometry BannerFlagGeometry
        {
            get { return (Geometry)GetValue(BannerFlagGeometryProperty); }
            set { SetValue(BannerFlagGeometryProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty BannerCheckedFlagGeometryProperty =
        DependencyProperty.Register("BannerCheckedFlagGeometry", typeof(Geometry), typeof(SiCMasterDetailControlItem));

        /// <summary>
        /// Gets or sets einen Wert der die links angeordnete Geometry des checked Banners ist.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt die Geometry die angezeigt wird wenn das Banner nicht ausgefahren ist.")]
        [Category("Evvovik")]
        public Geometry BannerCheckedFlagGeometry
        {
            get { return (Geometry)GetValue(BannerCheckedFlagGeometryProperty); }
            set { SetValue(BannerCheckedFlagGeometryProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty SelectionVerticalAlignmentAlignmentProperty =
        DependencyProperty.Register("SelectionVerticalAlignment", typeof(VerticalAlignment), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(VerticalAlignment.Top));

        /// <summary>
        /// Gets or sets einen Wert, der die vertikale Ausrichtung des Selektion bestimmt.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt einen Wert, der die vertikale Ausrichtung des Selektion bestimmt.")]
        [Category("Evvovik")]
        public VerticalAlignment SelectionVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(SelectionVerticalAlignmentAlignmentProperty); }
            set { SetValue(SelectionVerticalAlignmentAlignmentProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty SelectionHeightProperty =
        DependencyProperty.Register("SelectionHeight", typeof(double), typeof(SiCMasterDetailControlItem));

        /// <summary>
        /// Gets or sets die Höhe der Selektion.
        /// </summary>
        [Browsable(true)]
        [Description("Gibt zurück oder setzt die Höhe der Selektion")]
        [Category("Evvovik")]
        public double SelectionHeight
        {
            get { return (double)GetValue(SelectionHeightProperty); }
            set { SetValue(SelectionHeightProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets ob dieses Item visuell anders bzw. als ReadOnly dargestellt werden soll.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty ValueTextProperty =
        DependencyProperty.Register(nameof(ValueText), typeof(string), typeof(SiCMasterDetailControlItem),
                                    new FrameworkPropertyMetadata(""));
        /// <summary>
        /// Ein String mit dem Value und unit (nur für Fluent)
        /// </summary>
        [Browsable(true)]
        [Description("Ein String mit dem Value und unit (nur für Fluent)")]
        [Category("Evvovik")]
        public string ValueText
        {
            get { return (string)GetValue(ValueTextProperty); }
            set { SetValue(ValueTextProperty, value); }
        }

        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public SiCMasterDetailControlItem() : this(null) { }

        /// <summary>
        /// Konstruktor mit MasterEditorItemContext 
        /// </summary>
        /// <param name="masterEditorItemContext">DataContext</param>
        public SiCMasterDetailControlItem(SiIMasterDetailControlItem masterEditorItemContext)
        {
            if (masterEditorItemContext != null)
            {
                DataContext = masterEditorItemContext;
            }
        }

        static SiCMasterDetailControlItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMasterDetailControlItem), new FrameworkPropertyMetadata(typeof(SiCMasterDetailControlItem)));
        }

        /// <summary>
        /// Raises the System.Windows.UIElement.PreviewMouseDown routed event by posting a System.Windows.Input.MouseButtonEventArgs
        /// that contains information about the event data.
        /// </summary>
        /// <param name="e">Information about the event.</param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            if (IsEnabled && (DataContext == null || DataContext.IsEnabled))
            {
                SetCurrentValue(IsSelectedProperty, true);
            }
        }

        /// <summary>
        /// This event is raised whenever a ListBoxItem is selected.
        /// </summary>
        /// <param name="e">Information about the event.</param>
        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            BringIntoView();
        }
    }
}
