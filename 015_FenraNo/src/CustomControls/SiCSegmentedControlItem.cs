/*
 * Represents one selectable segment: a list item that also tracks a pressed state and selects
 * itself when the left button is released. IsPressed is raised on left-button down and dropped on
 * button up or when the mouse leaves, which gives templates press feedback. The selection itself
 * happens on the up event, after the item takes focus. IsFirstItem and IsLastItem are assigned
 * only by the owning SiCSegmentedControl. IsChecked is a plain property that this class never
 * links to IsSelected.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Diese Klasse stellt ein Auswahlelement der SiCSegmentedControl dar.
	/// </summary>
	public class SiCSegmentedControlItem : ListBoxItem
	{
		static SiCSegmentedControlItem()
		{
			IsFirstItemProperty = DependencyProperty.Register(nameof(IsFirstItem), typeof(bool), typeof(SiCSegmentedControlItem), new FrameworkPropertyMetadata(false));
			IsLastItemProperty = DependencyProperty.Register(nameof(IsLastItem), typeof(bool), typeof(SiCSegmentedControlItem), new FrameworkPropertyMetadata(false));
			// IsPressed is read-only to outside code; only a holder of the key, which here is this
			// class alone, can change it.
			IsPressedPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsPressed), typeof(bool), typeof(SiCSegmentedControlItem), new FrameworkPropertyMetadata(false));
			IsPressedProperty = IsPressedPropertyKey.DependencyProperty;
			IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(SiCSegmentedControlItem), new FrameworkPropertyMetadata(false));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCSegmentedControlItem), new FrameworkPropertyMetadata(typeof(SiCSegmentedControlItem)));
		}

		#region Dependency Properties
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft IsFirstItem verwendet. Dient als DependencyProperty Backing Store für IsFirstItem.
		/// </summary>
		public static readonly DependencyProperty IsFirstItemProperty;

		/// <summary>
		/// Gibt einen Wert zurück, der festlegt, der festlegt, ob dieses Item das Erste in der Ansicht ist.
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Gibt einen Wert zurück, der festlegt, der festlegt, ob dieses Item das Erste in der Ansicht ist.")]
		public bool IsFirstItem
		{
			get { return (bool)GetValue(IsFirstItemProperty); }
			// The internal setter lets only code in this assembly, such as the owning control,
			// assign the value.
			internal set { SetValue(IsFirstItemProperty, value); }
		}

		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft IsLastItem verwendet. Dient als DependencyProperty Backing Store für IsLastItem.
		/// </summary>
		public static readonly DependencyProperty IsLastItemProperty;

		/// <summary>
		/// Gibt einen Wert zurück, der festlegt, ob dieses Item das Letzte in der Ansicht ist
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Gibt einen Wert zurück, der festlegt, ob dieses Item das Letzte in der Ansicht ist")]
		public bool IsLastItem
		{
			get { return (bool)GetValue(IsLastItemProperty); }
			internal set { SetValue(IsLastItemProperty, value); }
		}

		/// <summary>
		/// Wird als Dependency Property IsPressedPropertyKey für die Eigenschaft IsPressed mit einem geänderten Wert verwendet, der Wert vorhanden ist, ruft den Wert von IsPressed ab.
		/// </summary>
		private static readonly DependencyPropertyKey IsPressedPropertyKey;

		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft IsPressed verwendet. Dient als DependencyProperty Backing Store für IsPressed.
		/// </summary>
		public static readonly DependencyProperty IsPressedProperty;

		public bool IsPressed
		{
			get { return (bool)GetValue(IsPressedProperty); }
			private set { SetValue(IsPressedPropertyKey, value); }
		}

		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft IsChecked verwendet. Dient als DependencyProperty Backing Store für IsChecked.
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty;
		/// <summary>
		/// Ist gleich wie IsSelected außer wenn es vom Kern angesteuert wird. Dann wird es vom Kern angesteuert.
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Ist gleich wie IsSelected außer wenn es vom Kern angesteuert wird. Dann wird es vom Kern angesteuert.")]
		public bool IsChecked
		{
			get { return (bool)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }

		}
		#endregion
		#region Overridables
		/// <summary>
		/// Wird beim Drücken der linken Maustaste für dieses Element aufgerufen
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Set before the base handler runs, so the pressed state is already in place while
			// ListBoxItem processes the click.
			IsPressed = true;
			base.OnMouseLeftButtonDown(e);
		}
		/// <summary>
		/// Wird beim Loslassen der linken Maustaste für dieses Element aufgerufen
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// Only an unhandled release selects the item. Marking it handled stops parent elements
			// from handling the same release again.
			if (!e.Handled)
			{
				e.Handled = true;
				// Selection requires the item to take keyboard focus; if Focus fails, nothing is
				// selected. An item that is already selected is left as it is.
				if (Focus())
				{
					if (!IsSelected)
					{
						Selector.SetIsSelected(this, true);
					}
				}
			}
            // Cleared in every case, even when the release had already been handled.
            IsPressed = false;
            base.OnMouseLeftButtonUp(e);
		}

		/// <summary>
		/// Wird aufgerufen, wenn die Maus dieses Element verlässt
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			// Moving the mouse off the item ends the pressed state, even while the button is still
			// held down.
			IsPressed = false;
			base.OnMouseLeave(e);
		}
		#endregion
	}
}
