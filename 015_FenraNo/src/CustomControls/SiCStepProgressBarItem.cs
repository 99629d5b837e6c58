/*
 * Holds the display state of one step of a SiCStepProgressBar: its number, its label, and whether
 * it is done or current, all as dependency properties for the step template. The bar sets Number,
 * IsChecked and IsActive during each recalculation, so values set by hand are overwritten on the
 * next run. Text is the only value the bar never touches.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Einzelner Schritt in der SiCStepProgressBar
	/// </summary>
	public class SiCStepProgressBarItem : Control
	{
		static SiCStepProgressBarItem()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCStepProgressBarItem), new FrameworkPropertyMetadata(typeof(SiCStepProgressBarItem)));
		}
		/// <summary>
		/// Marker widths in device-independent units for the classic and Fluent styles. The bar's
		/// margin calculation reads the two active widths.
		/// </summary>
		public static readonly double MARKER_WIDTH = 23;
        public static readonly double ACTIVE_MARKER_WIDTH = 25;
		public static readonly double MARKER_WIDTH_FLUENT = 60;
		public static readonly double ACTIVE_MARKER_WIDTH_FLUENT = 60;

		/// <summary>
		/// Erstellt ein neues SiProgressBarItem
		/// </summary>
		public SiCStepProgressBarItem()
		{
		}

		/// <summary>
		/// Erstellt ein neues SiCProgressBarItem
		/// </summary>
		/// <param name="number"></param>
		/// <param name="text"></param>
		public SiCStepProgressBarItem(int number, string text)
		{
			// The number given here is replaced by the bar's 1-based numbering once the step is
			// visible in a bar and that bar recalculates.
			Number = number;
			Text = text;
		}

		#region Dependency Properties
		/// <summary>
		/// Index des Items
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Index des Items")]
		public int Number
		{
			// Position among the visible steps, starting at 1, as assigned by the bar; it stays 0
			// until then.
			get { return (int)GetValue(NumberProperty); }
			set { SetValue(NumberProperty, value); }
		}
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft Number verwendet. Dient als DependencyProperty Backing Store für Number.
		/// </summary>
		public static readonly DependencyProperty NumberProperty =
			DependencyProperty.Register("Number", typeof(int), typeof(SiCStepProgressBarItem), new FrameworkPropertyMetadata(0));

		/// <summary>
		/// Beschriftung des Items
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Beschriftung des Items")]
		public string Text
		{
			// Label shown for the step; it defaults to an empty string, never null, unless set to
			// null.
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft Text verwendet. Dient als DependencyProperty Backing Store für Text.
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(SiCStepProgressBarItem), new FrameworkPropertyMetadata(string.Empty));

		/// <summary>
		/// Step ist gerade aktiv
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Step ist gerade aktiv")]
		public bool IsActive
		{
			// True only for the step at the bar's current truncated Value.
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft IsActive verwendet. Dient als DependencyProperty Backing Store für IsActive.
		/// </summary>
		public static readonly DependencyProperty IsActiveProperty =
			DependencyProperty.Register("IsActive", typeof(bool), typeof(SiCStepProgressBarItem), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Aktivierungsstatus des Items
		/// </summary>
		[Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Aktivierungsstatus des Items")]
		public bool IsChecked
		{
			// True for steps before the current Value, that is, the completed steps.
			get { return (bool)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}
		/// <summary>
		/// Wird als Dependency Property für die Eigenschaft IsChecked verwendet. Dient als DependencyProperty Backing Store für IsChecked.
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty =
			DependencyProperty.Register("IsChecked", typeof(bool), typeof(SiCStepProgressBarItem), new FrameworkPropertyMetadata(false));
		#endregion
	}
}
