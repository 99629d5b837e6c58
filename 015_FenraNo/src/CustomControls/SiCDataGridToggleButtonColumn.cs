/*
 * Defines a DataGrid column whose cells each show a toggle button between two vertical separators,
 * with a tooltip that shows a description. For each cell, GenerateActionControl builds the element
 * tree. It applies a column-level binding to each button property when one is set, and otherwise
 * syncs the column's own dependency property onto the button. The binding properties are plain
 * fields that raise a change notification when a different instance is assigned.
 * OnCoerceIsReadOnly reads those same fields to decide whether the column is forced read-only.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using FenraNo.Converter;

namespace FenraNo.CustomControls
{
	public class SiCDataGridToggleButtonColumn : SiCDataGridActionColumn
	{
		public const string PropIsChecked = "IsChecked";
		/// <summary>
		/// Used as the registered name of the dependency property in the static constructor.
		/// </summary>
		public const string PropCheckedContentGeometry = "CheckedContentGeometry";
		/// <summary>
		/// Raised by OnIsCheckedBindingChanged when the IsCheckedBinding setter stores a different
		/// binding instance.
		/// </summary>
		public const string PropIsCheckedBinding = "IsCheckedBinding";
		public const string PropCheckedContentGeometryBinding = "CheckedContentGeometryBinding";
		/// <summary>
		/// Plain fields rather than dependency properties, so a binding is stored as an object and
		/// applied to each generated button instead of being evaluated on the column.
		/// </summary>
		private BindingBase _isCheckedBinding;
		private BindingBase _checkedContentGeometryBinding;

		public SiCDataGridToggleButtonColumn() { }

		/// <summary>
		/// Assigns the dependency property fields declared below; they have no initializers, so
		/// their textual position after this constructor does not matter.
		/// </summary>
		static SiCDataGridToggleButtonColumn()
		{
			// With no value set, StylePattern falls back to SiEStylePatternToggleButton.Default.
			StylePatternProperty = DependencyProperty.Register(
				"StylePattern", typeof(SiEStylePatternToggleButton), typeof(SiCDataGridToggleButtonColumn),
				new FrameworkPropertyMetadata(SiEStylePatternToggleButton.Default));

            CheckedContentGeometryProperty = DependencyProperty.Register(
                PropCheckedContentGeometry, typeof(Geometry), typeof(SiCDataGridToggleButtonColumn));
        }

		public static readonly DependencyProperty StylePatternProperty;
		[Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt das visuelle Pattern welches dieser SiCButton annehmen soll.")] public SiEStylePatternToggleButton StylePattern
		{
			get { return (SiEStylePatternToggleButton)GetValue(StylePatternProperty); }
			set { SetValue(StylePatternProperty, value); }
		}

		public virtual BindingBase IsCheckedBinding
		{
			get { return _isCheckedBinding; }
			set
			{
				// The check compares instances, so a new Binding with the same path still counts
				// as a change and raises a notification.
				if (ReferenceEquals(_isCheckedBinding, value)) return;
				BindingBase oldValue = _isCheckedBinding;
				_isCheckedBinding = value;
				OnIsCheckedBindingChanged(oldValue, _isCheckedBinding);
			}
		}

		public virtual BindingBase CheckedContentGeometryBinding
		{
			get { return _checkedContentGeometryBinding; }
			set
			{
				if (ReferenceEquals(_checkedContentGeometryBinding, value)) return;
				BindingBase oldValue = _checkedContentGeometryBinding;
				_checkedContentGeometryBinding = value;
				OnCheckedContentGeometryBindingChanged(oldValue, _checkedContentGeometryBinding);
			}
		}

		public static readonly DependencyProperty CheckedContentGeometryProperty;
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt die Geometry, die als Flat-Optik dargestellt werden soll. Diese Geometry wird nur angezeigt wenn die Property Content leer ist. Wird von CheckedContentGeometryBinding überschrieben.")]
        public Geometry CheckedContentGeometry
        {
	        get { return (Geometry) GetValue(CheckedContentGeometryProperty); }
	        set { SetValue(CheckedContentGeometryProperty, value); }
        }

		/// <summary>
		/// DockPanel fills with its last child by default, so the toggle button, added after both
		/// separators, takes the space left between the left and right separators.
		/// </summary>
		protected override FrameworkElement GenerateActionControl()
		{
			// **************
			// Documentation:
			// DockPanel
			// -> Separator
			// -> Separator
			// -> ToggleButton
			// -> ToolTip
			//        -> TextBlock 

			DockPanel dockPanel = new DockPanel() { Name = "DataGridToggleButtonColumn" };
			// Without IsVisibleBinding, the panel's visibility is left untouched.
			if (IsVisibleBinding != null) SiCDataGridHelper.ApplyBinding(dockPanel, UIElement.VisibilityProperty, IsVisibleBinding);
			// AncestorLevel 1 selects the nearest SiCDataGridRow, so the panel height follows that
			// row's rendered height.
			Binding bindingActualHeight = new Binding(FrameworkElement.ActualHeightProperty.Name)
			{
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(SiCDataGridRow), 1),
			};
			SiCDataGridHelper.ApplyBinding(dockPanel, FrameworkElement.HeightProperty, bindingActualHeight);
			// Separator
			SiCHighPerformanceSeparator separatorLeft = new SiCHighPerformanceSeparator { CurrentOrientation = Orientation.Vertical };
			separatorLeft.SetValue(DockPanel.DockProperty, Dock.Left);
			dockPanel.Children.Add(separatorLeft);
			
			SiCHighPerformanceSeparator separatorRight = new SiCHighPerformanceSeparator();
			// A supplied binding is applied as is; otherwise the separator follows this column's
			// HasAdditionalActionOnTheRight through the inverting visibility converter, with
			// Collapsed as its parameter.
			if (HasAdditionalActionOnTheRightBinding != null) SiCDataGridHelper.ApplyBinding(separatorRight, UIElement.VisibilityProperty, HasAdditionalActionOnTheRightBinding);
			else
			{
				Binding bindingHasAdditionalActionOnTheRight = new Binding(HasAdditionalActionOnTheRightProperty.Name)
				{
					Mode = BindingMode.OneWay,
					Source = this,
					Converter = new SiCUniversalVisibilityConverterExtension(VisibilityConverterMode.BoolToVisibilityInverter),
					ConverterParameter = Visibility.Collapsed
				};
				SiCDataGridHelper.ApplyBinding(separatorRight, UIElement.VisibilityProperty, bindingHasAdditionalActionOnTheRight);
			}
			separatorRight.CurrentOrientation = Orientation.Vertical;
			separatorRight.SetValue(DockPanel.DockProperty, Dock.Right);
			dockPanel.Children.Add(separatorRight);

			SiCToggleButton toggleButton = new SiCToggleButton
			{
				IsTabStop = false,
				CheckedContentAsContent = false,
				IsContentQuadratic = false,
				HorizontalAlignment = HorizontalAlignment.Stretch,
			};
			toggleButton.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);
			if (CommandBinding != null) SiCDataGridHelper.ApplyBinding(toggleButton, ButtonBase.CommandProperty, CommandBinding);
			if (CommandParameterBinding != null) SiCDataGridHelper.ApplyBinding(toggleButton, ButtonBase.CommandParameterProperty, CommandParameterBinding);
			// A binding takes precedence, so each row can differ; without one, every row shows the
			// column's single ContentGeometry value.
			if (ContentGeometryBinding != null) SiCDataGridHelper.ApplyBinding(toggleButton, SiCToggleButton.ContentGeometryProperty, ContentGeometryBinding); else SiCDataGridHelper.SyncColumnProperty(this, toggleButton, SiCToggleButton.ContentGeometryProperty, ContentGeometryProperty);
            if (CheckedContentGeometryBinding != null) SiCDataGridHelper.ApplyBinding(toggleButton, SiCToggleButton.CheckedContentGeometryProperty, CheckedContentGeometryBinding); else SiCDataGridHelper.SyncColumnProperty(this, toggleButton, SiCToggleButton.CheckedContentGeometryProperty, CheckedContentGeometryProperty);
            // IsChecked has no column-level fallback, so without a binding each button keeps its
            // own unbound checked state.
            if (IsCheckedBinding != null) SiCDataGridHelper.ApplyBinding(toggleButton, ToggleButton.IsCheckedProperty, IsCheckedBinding);
			// StylePattern is always taken from the column, never per row.
			SiCDataGridHelper.SyncColumnProperty(this, toggleButton, SiCToggleButton.StylePatternProperty, StylePatternProperty);
			// The button takes its foreground from the nearest enclosing DataGridCell, so it
			// follows the cell's text color.
			Binding bindingFG = new Binding(TextElement.ForegroundProperty.Name)
			{
				Mode = BindingMode.OneWay,
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1)
			};
			SiCDataGridHelper.ApplyBinding(toggleButton, Control.ForegroundProperty, bindingFG);
			toggleButton.SetValue(DockPanel.DockProperty, Dock.Left);
			dockPanel.Children.Add(toggleButton);

			SiCToolTip toolTip = new SiCToolTip();
			toggleButton.ToolTip = toolTip;

			SiCTextBlock textBlock = new SiCTextBlock();
			toolTip.Content = textBlock;
			// Reuses the variable for a second binding: the tooltip text takes the button's
			// foreground.
			bindingFG = new Binding(TextElement.ForegroundProperty.Name)
			{
				Mode = BindingMode.OneWay,
				Source = toggleButton
			};
			// In the Condensed control style, the tooltip text keeps its own foreground.
			if (SiCThemeSettings.CurrentControlStyle != EControlStyle.Condensed) SiCDataGridHelper.ApplyBinding(textBlock, TextBlock.ForegroundProperty, bindingFG);
			// Falls back to the column's Description when no per-row binding is given.
			if (DescriptionBinding != null) SiCDataGridHelper.ApplyBinding(textBlock, TextBlock.TextProperty, DescriptionBinding);
			else SiCDataGridHelper.SyncColumnProperty(this, textBlock, TextBlock.TextProperty, DescriptionProperty);
			return dockPanel;
		}

		/// <summary>
		/// Worked cases: a one-way IsCheckedBinding forces true. With IsCheckedBinding null and a
		/// one-way CheckedContentGeometryBinding, the result is also true. A non-one-way
		/// IsCheckedBinding makes the geometry binding irrelevant, and the base rule decides.
		/// </summary>
		protected override bool OnCoerceIsReadOnly(bool baseValue)
		{
			if (SiCDataGridHelper.IsOneWay(_isCheckedBinding)) return true;
			if (_isCheckedBinding == null && SiCDataGridHelper.IsOneWay(_checkedContentGeometryBinding)) return true;
			return base.OnCoerceIsReadOnly(baseValue);
		}

		/// <summary>
		/// Called only after the field already holds the new binding; the base implementation only
		/// raises the notification, so an override that skips it also skips the notification.
		/// </summary>
		protected virtual void OnIsCheckedBindingChanged(BindingBase oldBinding, BindingBase newBinding)
		{
			NotifyPropertyChanged(PropIsCheckedBinding);
		}

		/// <summary>
		/// Same contract as OnIsCheckedBindingChanged, for the CheckedContentGeometryBinding
		/// setter.
		/// </summary>
		protected virtual void OnCheckedContentGeometryBindingChanged(BindingBase oldBinding, BindingBase newBinding)
		{
			NotifyPropertyChanged(PropCheckedContentGeometryBinding);
		}
	}
}
