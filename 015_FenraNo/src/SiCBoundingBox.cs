/*
 * Places one child in the arrange box at optional edge offsets (Left/Top/Right/Bottom), keeps it
 * within BoundingMargin widened by the child's attached Padding, and reports a desired size
 * blended between MinWidth/MinHeight and the child's size. Measuring merges margin and padding in
 * GetBoundingMargin, sums them with GetSize, measures the child in the reduced constraint and then
 * applies WidthFactor/HeightFactor. Arranging picks an anchor and alignment per axis, then shrinks
 * and shifts the child back into the bounds. NaN or infinite values mean "unset": an unset offset
 * falls back to alignment, and an unset margin side sets no limit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;



namespace FenraNo
{
	public class SiCBoundingBox : Decorator
	{
		#region public dependency properties

		/// <summary>
		/// One boxed NaN is the default for all four offsets; NaN marks an offset as unset, so
		/// ArrangeOverride falls back to alignment for that axis.
		/// </summary>
		private static readonly object		NaNBox = Double.NaN;

		public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(SiCBoundingBox),
				new FrameworkPropertyMetadata(NaNBox, FrameworkPropertyMetadataOptions.AffectsMeasure)
			);
		public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(SiCBoundingBox),
				new FrameworkPropertyMetadata(NaNBox, FrameworkPropertyMetadataOptions.AffectsMeasure)
			);
		public static readonly DependencyProperty RightProperty = DependencyProperty.Register("Right", typeof(double), typeof(SiCBoundingBox),
				new FrameworkPropertyMetadata(NaNBox, FrameworkPropertyMetadataOptions.AffectsMeasure)
			);
		public static readonly DependencyProperty BottomProperty = DependencyProperty.Register("Bottom", typeof(double), typeof(SiCBoundingBox),
				new FrameworkPropertyMetadata(NaNBox, FrameworkPropertyMetadataOptions.AffectsMeasure)
			);

		public static readonly DependencyProperty BoundingMarginProperty =
			DependencyProperty.Register("BoundingMargin", typeof(Thickness), typeof(SiCBoundingBox), 
				new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.AffectsMeasure)
			);

		public static readonly DependencyProperty WidthFactorProperty =
			DependencyProperty.Register("WidthFactor", typeof(double), typeof(SiCBoundingBox),
				new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure, null, new CoerceValueCallback(CheckFactor))
			);
		public static readonly DependencyProperty HeightFactorProperty =
			DependencyProperty.Register("HeightFactor", typeof(double), typeof(SiCBoundingBox),
				new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure, null, new CoerceValueCallback(CheckFactor))
			);
		#endregion public dependency properties

		#region public properties

		/// <summary>
		/// Gets or sets the distance between the left edge of the child element and the bounding margin defined by <see cref="BoundingMargin"/>.
		/// </summary>
		[Description("Linke Position des Child-Elements")]
		[Category("Child-Layout")]
		[TypeConverter("System.Windows.LengthConverter, PresentationFramework")]
		public double		Left				{ get { return (double)GetValue(LeftProperty); } set { SetValue(LeftProperty, value); } }

		/// <summary>
		/// Gets or sets the distance between the top edge of the child element and the bounding margin defined by <see cref="BoundingMargin"/>.
		/// </summary>
		[Description("Obere Position des Child-Elements")]
		[Category("Child-Layout")]
		[TypeConverter("System.Windows.LengthConverter, PresentationFramework")]
		public double		Top					{ get { return (double)GetValue(TopProperty); } set { SetValue(TopProperty, value); } }

		/// <summary>
		/// Gets or sets the distance between the right edge of the child element and the bounding margin defined by <see cref="BoundingMargin"/>.
		/// </summary>
		[Description("Rechte Position des Child-Elements")]
		[Category("Child-Layout")]
		[TypeConverter("System.Windows.LengthConverter, PresentationFramework")]
		public double		Right				{ get { return (double)GetValue(RightProperty); } set { SetValue(RightProperty, value); } }

		/// <summary>
		/// Gets or sets the distance between the bottom edge of the child element and the bounding margin defined by <see cref="BoundingMargin"/>.
		/// </summary>
		[Description("Untere Position des Child-Elements")]
		[Category("Child-Layout")]
		[TypeConverter("System.Windows.LengthConverter, PresentationFramework")]
		public double		Bottom				{ get { return (double)GetValue(BottomProperty); } set { SetValue(BottomProperty, value); } }

		/// <summary>
		/// Gets or sets the bounding margin where child elements in this <see cref="SiCBoundingBox"/> are confined.
		/// </summary>
		[Description("Die Grenzen in denen die Kind-Elemente bleiben")]
		[Category("Child-Layout")]
		public Thickness BoundingMargin	{ get { return (Thickness)GetValue(BoundingMarginProperty); } set { SetValue(BoundingMarginProperty, value); } }


		/// <summary>
		/// Gets or sets the width factor. Child will interpolate between <see cref="FrameworkElement.MinWidth"/> and the measured width with <see cref="WidthFactor"/>.
		/// </summary>
		[Category("Layout")]
		[Description("Width-Factor: Interpoliert zwischen MinWidth und erechneter Breite")]
		public double		WidthFactor			{ get { return (double)GetValue(WidthFactorProperty); } set { SetValue(WidthFactorProperty, value); } }

		/// <summary>
		/// Gets or sets the height factor. Child will interpolate between <see cref="FrameworkElement.MinHeight"/> and the measured height with <see cref="HeightFactor"/>.
		/// </summary>
		[Category("Layout")]
		[Description("Height-Factor: Interpoliert zwischen MinHeight und erechneter Höhe")]
		public double		HeightFactor		{ get { return (double)GetValue(HeightFactorProperty); } set { SetValue(HeightFactorProperty, value); } }
		#endregion public properties


		#region dependency properties handling

		/// <summary>
		/// NaN or infinite factors become 1.0 and negatives become 0 (e.g. -0.5 gives 0); there is
		/// no upper limit, so a factor of 2 doubles the measured excess over the minimum.
		/// </summary>
		private static object CheckFactor(DependencyObject d, object baseValue)
		{
			double value = (double)baseValue;
			if (Double.IsNaN(value) || Double.IsInfinity(value))
			{
				return 1.0;
			}
			return value < 0 ? 0 : value;
		}
		#endregion dependency properties handling

		#region helper methods

		/// <summary>
		/// Infinity counts as unset too, in every check of this class.
		/// </summary>
		private static bool IsNaN(double value)
		{
			return Double.IsNaN(value) || Double.IsInfinity(value);
		}

		/// <summary>
		/// Sums BoundingMargin and the child's attached Padding per side, e.g. Left 10 plus padding
		/// 5 gives 15; a NaN or infinite part makes that side NaN, i.e. unbounded. Without a child
		/// the margin is returned as is.
		/// </summary>
		private Thickness GetBoundingMargin(UIElement child)
		{
			Thickness bounds = BoundingMargin;
			if (child != null)
			{
				Thickness padding = SiCBoundingBox.GetPadding(child);
				if (IsNaN(bounds.Left) || IsNaN(padding.Left))
				{
					bounds.Left = Double.NaN;
				}
				else
				{
					bounds.Left += padding.Left;
				}
				if (IsNaN(bounds.Top) || IsNaN(padding.Top))
				{
					bounds.Top = Double.NaN;
				}
				else
				{
					bounds.Top += padding.Top;
				}
				if (IsNaN(bounds.Right) || IsNaN(padding.Right))
				{
					bounds.Right = Double.NaN;
				}
				else
				{
					bounds.Right += padding.Right;
				}
				if (IsNaN(bounds.Bottom) || IsNaN(padding.Bottom))
				{
					bounds.Bottom = Double.NaN;
				}
				else
				{
					bounds.Bottom += padding.Bottom;
				}
			}
			return bounds;
		}
		#endregion helper methods

		#region interface: UIElement

		protected override Size MeasureOverride(Size constraint)
		{
			// measure child
			UIElement child = Child;

			// An unset side makes the inset infinite, which the branches below turn into an
			// unlimited constraint for the child.
			Size offsetSize = GetSize(GetBoundingMargin(child));

			// shrink constrain
			if (IsNaN(constraint.Width) || IsNaN(offsetSize.Width))
			{
				offsetSize.Width = Double.PositiveInfinity;
			}
			else
			{
				// E.g. constraint 300 minus inset 40 leaves 260; a constraint of 30 leaves 0,
				// never a negative size.
				offsetSize.Width = Math.Max(0, constraint.Width - offsetSize.Width);
			}
			if (IsNaN(constraint.Height) || IsNaN(offsetSize.Height))
			{
				offsetSize.Height = Double.PositiveInfinity;
			}
			else
			{
				offsetSize.Height = Math.Max(0, constraint.Height - offsetSize.Height);
			}

			// measure element with shrunk constraint
			offsetSize = base.MeasureOverride(offsetSize);


			// The base result is the child's desired size (zero without a child) and excludes the
			// inset; a negative, NaN or infinite MinWidth counts as 0.
			double min = this.MinWidth;
			if (min < 0 || Double.IsNaN(min) || Double.IsInfinity(min))
			{
				min = 0;
			}
			// Blend: MinWidth 20, child 100, factor 0.5 gives (100-20)*0.5+20 = 60. A child of 10
			// with factor 1 gives 10 here, which the floor below raises to 20.
			offsetSize.Width = ((offsetSize.Width - min) * WidthFactor) + min;
			if (offsetSize.Width < min)
			{
				offsetSize.Width = min;
			}


			min = this.MinHeight;
			if (min < 0 || Double.IsNaN(min) || Double.IsInfinity(min))
			{
				min = 0;
			}
			offsetSize.Height = ((offsetSize.Height - min) * HeightFactor) + min;
			if (offsetSize.Height < min)
			{
				offsetSize.Height = min;
			}


			return offsetSize;
		}

		/// <summary>
		/// Per-axis sum of opposite sides: Left 10 and Right 30 give 40, Left -5 and Right 2 give 0
		/// after clamping, and an unset side gives infinity.
		/// </summary>
		private static Size GetSize(Thickness t)
		{
			Size size = new Size();

			if (IsNaN(t.Left) || IsNaN(t.Right))
			{
				size.Width = Double.PositiveInfinity;
			}
			else
			{
				size.Width = Math.Max(t.Left + t.Right, 0);
			}

			if (IsNaN(t.Top) || IsNaN(t.Bottom))
			{
				size.Height = Double.PositiveInfinity;
			}
			else
			{
				size.Height = Math.Max(t.Top + t.Bottom, 0);
			}

			return size;
		}

		/// <summary>
		/// Returns the full arranged size; only the child's rectangle inside it is computed.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeSize)
		{
			// arrange child
			UIElement child = Child;
			if (child == null)
			{
				return arrangeSize;
			}

			// The extent is the room between two set bounds, e.g. width 200 with Left 10 and Right
			// 30 gives 160; it is NaN if either side is unset, so the size is not limited on that
			// axis.
			Thickness bounds = GetBoundingMargin(child);

			// size for child
			var extentWidth = IsNaN(bounds.Left) || IsNaN(bounds.Right) ? Double.NaN : arrangeSize.Width - bounds.Left - bounds.Right;
			var extentHeight = IsNaN(bounds.Top) || IsNaN(bounds.Bottom) ? Double.NaN : arrangeSize.Height - bounds.Top - bounds.Bottom;

			// actually position
			Size childSize = child.DesiredSize;
			double x = 0, y = 0;
			var horzAlign = System.Windows.HorizontalAlignment.Stretch;
			var vertAlign = System.Windows.VerticalAlignment.Stretch;

			// from inside bounds
			double pos;
			// Left wins over Right. The assignment in each condition leaves pos as Left, as the
			// right anchor's x, or as NaN if neither is set. Left is an x from the box's own edge,
			// not from the bounds, which only clamp later.
			if (!IsNaN(pos = Left))
			{
				horzAlign = System.Windows.HorizontalAlignment.Left;
			}
			else if (!IsNaN(pos = Right))
			{
				// Width 200 and Right 20 give an anchor at x 180.
				pos = arrangeSize.Width - pos;
				horzAlign = System.Windows.HorizontalAlignment.Right;
			}

			// from inside bounds
			double pos2;
			if (!IsNaN(pos2 = Top))
			{
				vertAlign = System.Windows.VerticalAlignment.Top;
			}
			else if (!IsNaN(pos2 = Bottom))
			{
				pos2 = arrangeSize.Height - pos2;
				vertAlign = System.Windows.VerticalAlignment.Bottom;
			}

			// check for explicit alignment in FrameworkElement
			FrameworkElement fragmentWrapper = child as FrameworkElement;
			// With no offset the child's own alignment is used; with an offset only a non-Stretch
			// alignment replaces the one from the offset, so Center centers the child on the
			// anchor. Stretch takes the full arranged size, which the extent trims later.
			if (fragmentWrapper != null)
			{
				if (IsNaN(pos) || fragmentWrapper.HorizontalAlignment != System.Windows.HorizontalAlignment.Stretch)
				{
					horzAlign = fragmentWrapper.HorizontalAlignment;
				}
				if (horzAlign == System.Windows.HorizontalAlignment.Stretch)
				{
					childSize.Width = arrangeSize.Width;
				}
				if (IsNaN(pos2) || fragmentWrapper.VerticalAlignment != System.Windows.VerticalAlignment.Stretch)
				{
					vertAlign = fragmentWrapper.VerticalAlignment;
				}
				if (vertAlign == System.Windows.VerticalAlignment.Stretch)
				{
					childSize.Height = arrangeSize.Height;
				}
			}

			// horizontal positioning
			if (IsNaN(pos))
			{
				// Left and Stretch keep x at 0; Center with width 200 and child 50 gives 75.
				switch (horzAlign)
				{
				case System.Windows.HorizontalAlignment.Center:
					x = (arrangeSize.Width - childSize.Width) / 2;
					break;
				case System.Windows.HorizontalAlignment.Right:
					x = (arrangeSize.Width - childSize.Width);
					break;
				}
			}
			else
			{
				// Width 200, Right 20 and child 50 give x = 180 - 50 = 130. A set offset always
				// leaves a non-Stretch alignment here.
				switch (horzAlign)
				{
				case System.Windows.HorizontalAlignment.Left:		x = pos; break;
				case System.Windows.HorizontalAlignment.Center:		x = pos - (childSize.Width / 2); break;
				case System.Windows.HorizontalAlignment.Right:		x = pos - (childSize.Width); break;
				}
			}

			// vertical positioning
			if (IsNaN(pos2))
			{
				switch (vertAlign)
				{
				case System.Windows.VerticalAlignment.Center:
					y = (arrangeSize.Height - childSize.Height) / 2;
					break;
				case System.Windows.VerticalAlignment.Bottom:
					y = (arrangeSize.Height - childSize.Height);
					break;
				}
			}
			else
			{
				switch (vertAlign)
				{
				case System.Windows.VerticalAlignment.Top:		y = pos2; break;
				case System.Windows.VerticalAlignment.Center:	y = pos2 - (childSize.Height / 2); break;
				case System.Windows.VerticalAlignment.Bottom:	y = pos2 - (childSize.Height); break;
				}
			}

			// outer bounds
			if (!IsNaN(extentWidth) && extentWidth < childSize.Width)
			{
				// The size is trimmed before the position clamps so they use the final width:
				// extent 160 turns a 180-wide child into 160.
				childSize.Width = Math.Max(0, extentWidth);
			}
			if (!IsNaN(bounds.Left) && (bounds.Left > x))
			{
				x = bounds.Left;
			}
			// This clamp runs after the left one and wins on conflict: width 200, Right 30 and a
			// child of 160 at x 50 move it to x 10.
			if (!IsNaN(bounds.Right))
			{
				double max = arrangeSize.Width - bounds.Right - childSize.Width;
				if (max < x)
				{
					x = max;
				}
			}

			// Vertical bounds follow the same order as horizontal ones.
			if (!IsNaN(extentHeight) && extentHeight < childSize.Height)
			{
				childSize.Height = Math.Max(0, extentHeight);
			}
			if (!IsNaN(bounds.Top) && (bounds.Top > y))
			{
				y = bounds.Top;
			}
			if (!IsNaN(bounds.Bottom))
			{
				double max = arrangeSize.Height - bounds.Bottom - childSize.Height;
				if (max < y)
				{
					y = max;
				}
			}

			child.Arrange(new Rect(new Point(x, y), childSize));

			return arrangeSize;
		}

		#endregion interface: UIElement

		#region paddings

		/// <summary>
		/// Set on the child to widen BoundingMargin just for it; AffectsParentMeasure re-measures
		/// the box when it changes.
		/// </summary>
		public static readonly DependencyProperty PaddingProperty = 
			DependencyProperty.RegisterAttached("Padding", typeof(Thickness), typeof(SiCBoundingBox), 
				new FrameworkPropertyMetadata((Thickness)new Thickness(), FrameworkPropertyMetadataOptions.AffectsParentMeasure));

		[System.Windows.AttachedPropertyBrowsableForChildren]
		[Category("Layout")]
		public static Thickness GetPadding(DependencyObject obj)
		{
			return (Thickness)obj.GetValue(PaddingProperty);
		}

		public static void SetPadding(DependencyObject obj, Thickness value)
		{
			obj.SetValue(PaddingProperty, value);
		}
		#endregion paddings
	}
}
