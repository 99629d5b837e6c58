/*
 * Hosts one child inside a circular segment whose geometry comes from the arc segment attached to
 * this element through SiCArcPanel. UpdateActualArcSegment runs on every render size change and
 * whenever ClipToArcSegment changes. It sets or clears the clip, passes the same segment to the
 * child and requests a new arrange, in which the child is placed through SiCArcPanel.ArrangChild.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

namespace FenraNo.Arc
{
	public class SiCArcSegment :
		Decorator,
		SiIArc
	{
		#region ClipToArcSegment //////////////////////////////////////////////

		[Category("Appearance")]
		[Description("Clippt auf die Arc-Geometrie.")]
		public bool ClipToArcSegment
		{
			get { return (bool)GetValue(ClipToArcSegmentProperty); }
			set { SetValue(ClipToArcSegmentProperty, value); }
		}

		public static readonly DependencyProperty ClipToArcSegmentProperty =
			DependencyProperty.Register("ClipToArcSegment", typeof(bool),
			typeof(SiCArcSegment), new FrameworkPropertyMetadata(false,
				new PropertyChangedCallback(ClipToArcSegmentPropertyChanged)));

		private static void ClipToArcSegmentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			((SiCArcSegment)sender).UpdateActualArcSegment();
		}

		#endregion ClipToArcSegment

		#region SIArc /////////////////////////////////////////////////////////

		public SiEArcPosition DefaultArcPosition => SiEArcPosition.Center;

		public void UpdateActualArcSegment()
		{
			var renderSize = RenderSize;
			var segment = SiCArcPanel.GetArcSegment(this);
			if (ClipToArcSegment)
			{
				// The clip geometry is centred on the middle of the current render size, so it
				// must be rebuilt whenever that size changes. For example, a size of 200×100 gives
				// a centre at (100,50).
				var center = new Point(renderSize.Width / 2.0, renderSize.Height / 2.0);

				Clip = SiCArcGeometry.CreateSegmentGeometryInternal(center, segment);
			}
			else
			{
				Clip = null;
			}

			var child = Child;
			if (child != null)
			{
				// Let the internal feedback element behave like a arc element itself. 
				SiCArcPanel.SetArcSegment(child, segment);
			}

			// A new arrange is requested because the child's placement depends on the segment just
			// copied to it.
			InvalidateArrange();
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			var child = Child;
			if (child != null)
			{
				// * The order must be (1) Clip+Render, (2) Arranging, (3) Positioning
				// * The painting will be done in the (2), not in the (1)
				// * The positioning, must be done, (3), otherwise the HitTest does not work
				var segment = SiCArcPanel.GetArcSegment(this);
				SiCArcPanel.ArrangChild(this, arrangeSize, child, segment);
			}
			// The full arrangeSize is returned whatever the child needs, so this element always
			// takes the whole slot it is given.
			return arrangeSize;
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			UpdateActualArcSegment();
		}

		#endregion SIArc
	}
}
