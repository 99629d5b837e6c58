/*
 * Positions a flyout beside the adorned element within the adorner layer and points it at that
 * element. The adorner owns one flyout as its only visual child. Measuring records the constraint.
 * ArrangeOverride finds the anchor point around the target, places the flyout on the side named by
 * Alignment, pushes it back inside the layer, and mirrors the sides when that push is large. It
 * then sets the flyout's indicating corner. Property setters request a new arrange only when the
 * value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

using FenraNo.CustomControls;

namespace FenraNo.Adorners
{
	public class SiCFlyoutAdorner : Adorner
	{
		#region Methods
		/// <summary>
		/// Creating the collection with this adorner as parent makes the flyout a visual child of
		/// the adorner, reported through VisualChildrenCount and GetVisualChild.
		/// </summary>
		public SiCFlyoutAdorner(UIElement adornedElement) : base(adornedElement)
		{
			_visuals = new VisualCollection(this);
			_flyout = new SiCFlyout();
			_visuals.Add(_flyout);
		}

		#region Overrides
		protected override Visual GetVisualChild(int index)
		{
			return _visuals[index];
		}

		/// <summary>
		/// The constraint is kept so that ArrangeOverride can use it as the layer size when the
		/// adorner's parent is not an AdornerLayer.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			_sizeConstraint = constraint;
			_flyout.Measure(constraint);
			return _flyout.DesiredSize;
		}
		#endregion

		#endregion

		protected override int VisualChildrenCount => _visuals.Count;

		#region Properties
		/// <inheritdoc cref="SiCFlyout.Alignment"/>
		public SiECorner Alignment
		{
			get => _alignment;
			set
			{
				if(_alignment != value)
				{
					_alignment = value;
					InvalidateArrange();
				}
			}
		}

		public object Content
		{
			get => _flyout.Content;
			set
			{
				if (_flyout.Content != value)
				{
					_flyout.Content = value;
					InvalidateArrange();
				}
			}
		}

		public SiECornerOrSide AnchorPoint
		{
			get => _anchorPoint;
			set
			{
				if(_anchorPoint != value)
				{
					_anchorPoint = value;
					InvalidateArrange();
				}
			}
		}

		public Thickness DistanceFromTarget
		{
			get => _distance;
			set
			{
				if (_distance != value)
				{
					_distance = value;
					InvalidateArrange();
				}
			}
		}

		public object? PlacementTarget
		{
			get => _flyout.DataContext;
			set
			{
				if(_flyout.DataContext != value)
				{
					_flyout.DataContext = value;
					InvalidateArrange();
				}
			}
		}

		public double FlyoutWidth
		{
			get => _flyout.Width; 
			set
			{
				if(_flyout.Width != value)
				{
					_flyout.Width = value;
					InvalidateArrange();
				}
			}
		}

		#endregion

		/// <summary>
		/// Transforming the origin gives the adorned element's top-left in layer coordinates.
		/// Placement is computed in those coordinates and then shifted back by that offset, because
		/// Arrange takes positions relative to this adorner.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			var adornerTransformLocation = RenderTransform.Transform(new Point(0, 0));
			var adornerLayer = Parent as AdornerLayer;

			var layerRenderSize = adornerLayer != null ? adornerLayer.RenderSize : _sizeConstraint;
			var adornedElementBounds = new Rect(adornerTransformLocation, AdornedElement.RenderSize);
			var calculatedLocation = CalculatePositionWithinAdornerLayer(finalSize,
																		 layerRenderSize,
																		 _distance,
																		 _alignment,
																		 _anchorPoint,
																		 adornedElementBounds);
			var relativeLocationToAdornerLayer = calculatedLocation - adornerTransformLocation;
			var location = new Rect(calculatedLocation, finalSize);
			var relativePosition = new Rect(new Point(relativeLocationToAdornerLayer.X, relativeLocationToAdornerLayer.Y), finalSize);
			_flyout.Arrange(relativePosition);
			// The indicating corner is chosen from the final clamped and possibly flipped bounds,
			// so it follows where the flyout actually ended up.
			_flyout.IndicatingCorner = ComputeOptimalIndicatingCorner(location, _distance, ComputeAnchorPoint(adornedElementBounds, _distance, AnchorPoint));
			return base.ArrangeOverride(finalSize);
		}

		/// <summary>
		/// Picks the flyout corner whose outward-offset point is nearest the target's anchor point.
		/// Only a strictly shorter distance replaces the best so far, so ties keep the earlier
		/// corner in the order TopLeft, TopRight, BottomRight, BottomLeft.
		/// </summary>
		private static SiECorner ComputeOptimalIndicatingCorner(Rect flyoutBounds, Thickness distance, Point anchorPoint)
		{
			return (new List<SiECornerOrSide>()
			{
				SiECornerOrSide.TopLeft,
				SiECornerOrSide.TopRight,
				SiECornerOrSide.BottomRight,
				SiECornerOrSide.BottomLeft,
			}).Aggregate(
				new KeyValuePair<SiECornerOrSide, double>(SiECornerOrSide.TopLeft, double.MaxValue),
				(startValue, current) =>
				{
					var currentLength = (ComputeAnchorPoint(flyoutBounds, distance, current) - anchorPoint).Length;
					if(!(currentLength < startValue.Value))
					{
						return startValue;
					}

					return new KeyValuePair<SiECornerOrSide, double>(current, currentLength);
				}).Key.ToCorner();
		}

		/// <summary>
		/// Returns a corner or edge midpoint of bounds pushed outward by the matching sides of
		/// distance. Example: bounds at (10,20) sized 100x40 with distance 5 on every side gives
		/// TopRight (115,15) and Right (115,40). Any value not listed returns the plain top-left
		/// without offset.
		/// </summary>
		private static Point ComputeAnchorPoint(Rect bounds, Thickness distance, SiECornerOrSide orientation)
		{
			switch (orientation)
			{
				case SiECornerOrSide.Left:
					return new Point(bounds.Left - distance.Left, bounds.Top + bounds.Height / 2);
				case SiECornerOrSide.TopLeft:
					return new Point(bounds.Left - distance.Left, bounds.Top - distance.Top);
				case SiECornerOrSide.Top:
					return new Point(bounds.Left + bounds.Width / 2, bounds.Top - distance.Top);
				case SiECornerOrSide.TopRight:
					return new Point(bounds.Right + distance.Right, bounds.Top - distance.Top);
				case SiECornerOrSide.Right:
					return new Point(bounds.Right + distance.Right, bounds.Top + bounds.Height / 2);
				case SiECornerOrSide.BottomRight:
					return new Point(bounds.Right + distance.Right, bounds.Bottom + distance.Bottom);
				case SiECornerOrSide.Bottom:
					return new Point(bounds.Left + bounds.Width / 2, bounds.Bottom + distance.Bottom);
				case SiECornerOrSide.BottomLeft:
					return new Point(bounds.Left - distance.Left, bounds.Bottom + distance.Bottom);
				default:
					return bounds.TopLeft;
			}
		}

		/// <summary>
		/// Clamps the preferred position into the layer. If clamping moved it by more than half the
		/// target's width or height, it retries with alignment and anchor mirrored on that axis.
		/// The vertical test mirrors from the original values, so when both tests hit, only the
		/// vertical mirror is used. A retry needs a changed alignment, fewer than two earlier flips
		/// and a flyout smaller than the layer on both axes; otherwise the clamped position is
		/// returned.
		/// </summary>
		private static Point CalculatePositionWithinAdornerLayer(Size flyoutSize, Size layerSize,
																 Thickness distance,
																 SiECorner alignment,
																 SiECornerOrSide anchorPoint,
																 Rect targetRect,
																 int flips = 0)
		{
			var targetRelativeLocation = CalculateRelativePosition(targetRect, flyoutSize, distance, alignment, anchorPoint);
			var targetPosition = EnsureWithinBounds(new Rect(targetRelativeLocation, flyoutSize), layerSize);

			var affectedAlignment = alignment;
			var affectedAnchorAlignment = anchorPoint;
			if (Math.Abs(targetRelativeLocation.X - targetPosition.X) > targetRect.Width / 2)
			{
				affectedAlignment = alignment.FlipHorizontal();
				affectedAnchorAlignment = anchorPoint.FlipHorizontal();
			}

			if (Math.Abs(targetRelativeLocation.Y - targetPosition.Y) > targetRect.Height / 2)
			{
				affectedAlignment = alignment.FlipVertical();
				affectedAnchorAlignment = anchorPoint.FlipVertical();
			}

			if (flips < 2 && affectedAlignment != alignment && flyoutSize.Width < layerSize.Width && flyoutSize.Height < layerSize.Height)
			{
				return CalculatePositionWithinAdornerLayer(flyoutSize, layerSize, distance, affectedAlignment, affectedAnchorAlignment,
														   targetRect, ++flips);
			}

			return targetPosition;
		}

		/// <summary>
		/// Alignment names where the flyout lies relative to the anchor: BottomRight puts its
		/// top-left on the anchor, and TopLeft puts its bottom-right there. Example: anchor
		/// (115,15), flyout 50x30, TopRight gives (115,-15). Any other alignment keeps the target's
		/// own top-left.
		/// </summary>
		private static Point CalculateRelativePosition(Rect targetRect, Size flyoutSize, Thickness distance, SiECorner alignment, SiECornerOrSide anchorAlignment)
		{
			var flyoutRelativeLocation = targetRect.Location;
			var anchorPoint = ComputeAnchorPoint(targetRect, distance, anchorAlignment);
			switch (alignment)
			{
				case SiECorner.BottomLeft:
					flyoutRelativeLocation.X = anchorPoint.X - flyoutSize.Width;
					flyoutRelativeLocation.Y = anchorPoint.Y;
					break;
				case SiECorner.BottomRight:
					flyoutRelativeLocation = anchorPoint;
					break;
				case SiECorner.TopLeft:
					flyoutRelativeLocation.X = anchorPoint.X - flyoutSize.Width;
					flyoutRelativeLocation.Y = anchorPoint.Y - flyoutSize.Height;
					break;
				case SiECorner.TopRight:
					flyoutRelativeLocation.X = anchorPoint.X;
					flyoutRelativeLocation.Y = anchorPoint.Y - flyoutSize.Height;
					break;
			}

			return flyoutRelativeLocation;
		}

		/// <summary>
		/// A negative left or top becomes 0, and a right or bottom overflow moves the rectangle
		/// back by that amount. Example: left 380, width 50, bounds width 400 gives X 350. Both
		/// horizontal tests read the original rectangle, so one wider than bounds that starts left
		/// of 0 ends at a negative X.
		/// </summary>
		private static Point EnsureWithinBounds(Rect targetRect, Size bounds)
		{
			var targetPosition = targetRect.Location;
			if(targetRect.Left < 0)
			{
				targetPosition.X = 0;
			}
			if(targetRect.Right > bounds.Width)
			{
				targetPosition.X -= targetRect.Right - bounds.Width;
			}
			if(targetRect.Top < 0)
			{
				targetPosition.Y = 0;
			}
			if(targetRect.Bottom > bounds.Height)
			{
				targetPosition.Y -= targetRect.Bottom - bounds.Height;
			}

			return targetPosition;
		}
		#region Member Fields
		private readonly VisualCollection _visuals;
		private readonly SiCFlyout _flyout;
		#endregion

		private Size _sizeConstraint;
		private SiECorner _alignment;
		private SiECornerOrSide _anchorPoint;
		private Thickness _distance;
	}
}
