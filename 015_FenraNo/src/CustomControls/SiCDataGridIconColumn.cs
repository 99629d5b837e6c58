/*
 * Builds the cell control for an action column that shows an icon. The control is a DockPanel
 * holding a left separator, an optional right separator, an SiCImage and a Path, with a tooltip
 * that shows the description. Image source, geometry and description each come from a per-row
 * binding when one is set, and otherwise are kept in sync with the matching column property. The
 * panel's height follows the enclosing SiCDataGridRow, and the path's fill follows the
 * DataGridCell's foreground, so the icon's colour changes with the cell's state. Changes to
 * ContentImageSourceBinding are announced by name through NotifyPropertyChanged.
 */
namespace FenraNo.CustomControls {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public class SiCDataGridIconColumn : SiCDataGridActionColumn {

        #region  - Properties

        public const string PropContentImageSource = "ContentImageSource";
        /// <summary>
        /// Has no default value, so it is null unless it is set.
        /// </summary>
        public static readonly DependencyProperty ContentImageSourceProperty
            = DependencyProperty.Register(PropContentImageSource, typeof(ImageSource), typeof(SiCDataGridIconColumn));
        /// <summary>
        /// Gibt zurück oder setzt eine ImageSource, welche als SiCImage für alle Zellen in der jeweiligen Spalte angezeigt werden soll. Diese Geometry wird nur angezeigt wenn die Property ContentGeometry bzw. ContentGeometryBinding leer ist. Wird von ContentImageSourceBinding überschrieben.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt eine ImageSource, welche als SiCImage für alle Zellen in der jeweiligen Spalte angezeigt werden soll. Diese Geometry wird nur angezeigt wenn die Property ContentGeometry bzw. ContentGeometryBinding leer ist. Wird von ContentImageSourceBinding überschrieben.")]
        public ImageSource ContentImageSource {
            get { return (ImageSource)GetValue(ContentImageSourceProperty); }
            set { SetValue(ContentImageSourceProperty, value); }
        }

        public const string PropContentImageSourceBinding = "ContentImageSourceBinding";

        private BindingBase _contentImageSourceBinding;
        /// <summary>
        /// A plain property compared by reference. Only a different instance raises the change
        /// notification.
        /// </summary>
        public virtual BindingBase ContentImageSourceBinding {
            get { return this._contentImageSourceBinding; }
            set {
                if(this._contentImageSourceBinding != value) {
                    BindingBase oldValue = this._contentImageSourceBinding;
                    this._contentImageSourceBinding = value;
                    OnContentImageSourceBindingChanged(oldValue, this._contentImageSourceBinding);
                }
            }
        }

        #endregion

        #region  - Constructors

        public SiCDataGridIconColumn() { }

        #endregion

        #region  - Methods
        protected override FrameworkElement GenerateActionControl() {

            DockPanel dockPanel = new DockPanel();
            dockPanel.Name = "DataGridIconColumn";
            // The panel's visibility is bound per row only when IsVisibleBinding is set; otherwise
            // it keeps its default.
            if(IsVisibleBinding != null) {
                SiCDataGridHelper.ApplyBinding(dockPanel, DockPanel.VisibilityProperty, IsVisibleBinding);
            }
            // The binding path is taken from the property name, so it reads ActualHeight. An
            // ancestor level of 1 selects the nearest SiCDataGridRow above the panel.
            Binding binding = new Binding(DockPanel.ActualHeightProperty.Name);

            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(SiCDataGridRow), 1);
            SiCDataGridHelper.ApplyBinding(dockPanel, DockPanel.HeightProperty, binding);

            SiCHighPerformanceSeparator firstSeperator = new SiCHighPerformanceSeparator();
            firstSeperator.CurrentOrientation = Orientation.Vertical;
            firstSeperator.SetValue(DockPanel.DockProperty, Dock.Left);
            dockPanel.Children.Add(firstSeperator);

            SiCHighPerformanceSeparator secondSeperator = new SiCHighPerformanceSeparator();

            // The right separator uses the column's own binding when one is given. Otherwise it is
            // bound one-way to this column's HasAdditionalActionOnTheRight through the universal
            // visibility converter in inverter mode, with Collapsed passed as the parameter.
            if(HasAdditionalActionOnTheRightBinding != null) {
                SiCDataGridHelper.ApplyBinding(secondSeperator, DockPanel.VisibilityProperty, HasAdditionalActionOnTheRightBinding);
            } else {
                Binding visibilityBinding = new Binding(HasAdditionalActionOnTheRightProperty.Name);
                visibilityBinding.Mode = BindingMode.OneWay;
                visibilityBinding.Source = this;
                visibilityBinding.Converter = new Converter.SiCUniversalVisibilityConverterExtension(Converter.VisibilityConverterMode.BoolToVisibilityInverter);
                visibilityBinding.ConverterParameter = Visibility.Collapsed;
                SiCDataGridHelper.ApplyBinding(secondSeperator, UIElement.VisibilityProperty, visibilityBinding);
            }
            secondSeperator.CurrentOrientation = Orientation.Vertical;
            secondSeperator.SetValue(DockPanel.DockProperty, Dock.Right);

            // Both separators are added before the image and the path. A DockPanel fills its
            // remaining space with the last child, so this order keeps the docked separators at
            // the edges.
            dockPanel.Children.Add(secondSeperator);

            SiCImage img = new SiCImage();

            firstSeperator.SetValue(DockPanel.DockProperty, Dock.Left);
            img.Stretch = Stretch.Uniform;
            img.Name = "currentImage";
            img.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            // The image starts collapsed, while the path is given no visibility of its own.
            img.Visibility = Visibility.Collapsed;

            // A per-row binding replaces the column-wide image source, which matches the property
            // description above.
            if(ContentImageSourceBinding != null) {
                SiCDataGridHelper.ApplyBinding(img, Image.SourceProperty, ContentImageSourceBinding);
            } else {
                SiCDataGridHelper.SyncColumnProperty(this, img, Image.SourceProperty, SiCDataGridIconColumn.ContentImageSourceProperty);
            }
            dockPanel.Children.Add(img);

            Path pathShape = new Path();

            firstSeperator.SetValue(DockPanel.DockProperty, Dock.Left);
            pathShape.Stretch = Stretch.Uniform;
            pathShape.Name = "currentPath";
            // Layout rounding is turned off and device-pixel snapping is turned on for the
            // geometry.
            pathShape.UseLayoutRounding = false;
            pathShape.SnapsToDevicePixels = true;

            if(ContentGeometryBinding != null) {
                SiCDataGridHelper.ApplyBinding(pathShape, Path.DataProperty, ContentGeometryBinding);
            } else {
                SiCDataGridHelper.SyncColumnProperty(this, pathShape, Path.DataProperty, SiCDataGridActionColumn.ContentGeometryProperty);
            }
            // Binds the path's fill to the nearest DataGridCell's foreground, so selection or
            // mouse-over colours reach the icon.
            binding = new Binding(TextElement.ForegroundProperty.Name);
            binding.Mode = BindingMode.OneWay;
            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1);
            SiCDataGridHelper.ApplyBinding(pathShape, Shape.FillProperty, binding);

            dockPanel.Children.Add(pathShape);

            SiCToolTip toolTipElement = new SiCToolTip();
            dockPanel.ToolTip = toolTipElement;

            SiCTextBlock tooltip = new SiCTextBlock();
            toolTipElement.Content = tooltip;
            // The tooltip text takes its colour from the path's fill, except when the current
            // control style is Condensed.
            binding = new Binding(Shape.FillProperty.Name);
            binding.Mode = BindingMode.OneWay;
            binding.Source = pathShape;
            if(SiCThemeSettings.CurrentControlStyle != EControlStyle.Condensed) {
                SiCDataGridHelper.ApplyBinding(tooltip, TextBlock.ForegroundProperty, binding);
            }
            // A per-row description binding takes precedence over the column's Description
            // property.
            if(DescriptionBinding != null) {
                SiCDataGridHelper.ApplyBinding(tooltip, TextBlock.TextProperty, DescriptionBinding);
            } else {
                SiCDataGridHelper.SyncColumnProperty(this, tooltip, TextBlock.TextProperty, SiCDataGridActionColumn.DescriptionProperty);
            }
            // The trigger's two conditions test the geometry and the image source against null,
            // and its setters target the image and the path by their names.
            MultiTrigger trigger = new MultiTrigger();

            Condition contentConditionPathNull = new Condition(SiCDataGridActionColumn.ContentGeometryProperty, null);
            Condition contentConditionImageSourceNull = new Condition(SiCDataGridIconColumn.ContentImageSourceProperty, null);

            trigger.Conditions.Add(contentConditionPathNull);
            trigger.Conditions.Add(contentConditionImageSourceNull);

            Setter imageSetter = new Setter(DockPanel.VisibilityProperty, Visibility.Visible, img.Name);
            Setter pathSetter = new Setter(DockPanel.VisibilityProperty, Visibility.Visible, pathShape.Name);

            trigger.Setters.Add(imageSetter);
            trigger.Setters.Add(pathSetter);

            dockPanel.Triggers.Add(trigger);

            return dockPanel;
        }
        #endregion

        #region - Value Changed Handlers
        /// <summary>
        /// Raises the change notification under PropContentImageSourceBinding. Overrides should
        /// call the base method to keep it.
        /// </summary>
        protected virtual void OnContentImageSourceBindingChanged(BindingBase oldBinding, BindingBase newBinding) {
            NotifyPropertyChanged(PropContentImageSourceBinding);
        }
        #endregion
    }
}
