/*
 * Attaches to a UIElement and computes ActualPoint, a point between a start and an end point set
 * by XFactor and YFactor and offset by RelationPoint. SetPosition stores both points and their
 * deltas. It then sets both factors to 1 to jump to the end, or to 0 so that changing the factors
 * can drive the movement. The Animate option also raises the bubbling StartMoving event from the
 * attached element. BeginInit and EndInit keep a nesting counter that holds back recalculation
 * until the outermost EndInit, so several property changes produce a single update.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
	public class SiCTranslateBehavior : DependencyObject, ISupportInitialize
	{
		private UIElement uiElement;

		public static readonly DependencyProperty TranslateBehaviorProperty =
			DependencyProperty.RegisterAttached("TranslateBehavior", typeof(SiCTranslateBehavior), typeof(SiCTranslateBehavior), new FrameworkPropertyMetadata(null, TranslateBehaviorPropertyChanged));

		public static SiCTranslateBehavior GetTranslateBehavior(DependencyObject obj)
		{
			return (SiCTranslateBehavior)obj.GetValue(TranslateBehaviorProperty);
		}

		public static void SetTranslateBehavior(DependencyObject obj, SiCTranslateBehavior value)
		{
			obj.SetValue(TranslateBehaviorProperty, value);
		}

		/// <summary>
		/// The old behavior's element is cleared only if it still points at this sender, so a
		/// behavior already moved to another element keeps that link. If the sender is not a
		/// UIElement, the new behavior gets a null element, and StartMoving is then never raised.
		/// </summary>
		private static void TranslateBehaviorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			UIElement uiElement = sender as UIElement;
			SiCTranslateBehavior oldBehavior = args.OldValue as SiCTranslateBehavior;
			if (oldBehavior != null && oldBehavior.uiElement == uiElement)
			{
				oldBehavior.uiElement = null;
			}
			SiCTranslateBehavior newTranslateBehavior = args.NewValue as SiCTranslateBehavior;
			if (newTranslateBehavior != null)
			{
				newTranslateBehavior.uiElement = uiElement;
			}
		}

		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register("Name", typeof(string), typeof(SiCTranslateBehavior), new FrameworkPropertyMetadata(null));

		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		public static readonly DependencyProperty RelationPointProperty =
			DependencyProperty.Register("RelationPoint", typeof(Point), typeof(SiCTranslateBehavior), new FrameworkPropertyMetadata(new Point(), RelationPointPropertyChanged));

		public Point RelationPoint
		{
			get { return (Point)GetValue(RelationPointProperty); }
			set { SetValue(RelationPointProperty, value); }
		}

		private static void RelationPointPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SiCTranslateBehavior translateBehavior = sender as SiCTranslateBehavior;
			if (translateBehavior != null)
			{
				translateBehavior.UpdateCurrentPoint();
			}
		}

		public static readonly DependencyProperty XFactorProperty =
			DependencyProperty.Register("XFactor", typeof(double), typeof(SiCTranslateBehavior), new FrameworkPropertyMetadata(0.0, XFactorPropertyChanged));

		public double XFactor
		{
			get { return (double)GetValue(XFactorProperty); }
			set { SetValue(XFactorProperty, value); }
		}

		/// <summary>
		/// The new value is passed in explicitly and the other factor is read from its property, so
		/// each change recomputes ActualPoint with both current factors.
		/// </summary>
		private static void XFactorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SiCTranslateBehavior translateBehavior = sender as SiCTranslateBehavior;
			if (translateBehavior != null)
			{
				translateBehavior.UpdateCurrentPoint((double)args.NewValue, translateBehavior.YFactor);
			}
		}

		public static readonly DependencyProperty YFactorProperty =
			DependencyProperty.Register("YFactor", typeof(double), typeof(SiCTranslateBehavior), new FrameworkPropertyMetadata(0.0, YFactorPropertyChanged));

		public double YFactor
		{
			get { return (double)GetValue(YFactorProperty); }
			set { SetValue(YFactorProperty, value); }
		}

		private static void YFactorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SiCTranslateBehavior translateBehavior = sender as SiCTranslateBehavior;
			if (translateBehavior != null)
			{
				translateBehavior.UpdateCurrentPoint(translateBehavior.XFactor, (double)args.NewValue);
			}
		}

		private static readonly DependencyPropertyKey ActualPointPropertyKey =
			DependencyProperty.RegisterReadOnly("ActualPoint", typeof(Point), typeof(SiCTranslateBehavior), new PropertyMetadata(new Point()));

		public static readonly DependencyProperty ActualPointProperty = ActualPointPropertyKey.DependencyProperty;

		public Point ActualPoint
		{
			get { return (Point)GetValue(ActualPointPropertyKey.DependencyProperty); }
			private set { SetValue(ActualPointPropertyKey, value); }
		}

		public static readonly RoutedEvent StartMovingEvent =
			EventManager.RegisterRoutedEvent("StartMoving", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SiCTranslateBehavior));

		static SiCTranslateBehavior()
		{
			EventManager.RegisterClassHandler(typeof(UIElement), StartMovingEvent, new RoutedEventHandler(TEST));
		}

		private static void TEST(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Casts to UIElement, so adding a handler to any other DependencyObject throws
		/// InvalidCastException.
		/// </summary>
		public static void AddStartMovingEventHandler(DependencyObject obj, RoutedEventHandler handler)
		{
			((UIElement)obj).AddHandler(StartMovingEvent, handler);
		}

		public static void RemoveStartMovingEventHandler(DependencyObject obj, RoutedEventHandler handler)
		{
			((UIElement)obj).RemoveHandler(StartMovingEvent, handler);
		}

		private void OnStartMoving()
		{
			if (uiElement != null)
			{
				uiElement.RaiseEvent(new RoutedEventArgs(StartMovingEvent, this));
			}
		}

		private Point startPoint, endPoint;
		private double xDelta, yDelta;

		/// <summary>
		/// Counts nested BeginInit calls; ActualPoint is recalculated only while this is zero.
		/// </summary>
		private int initLevel = 0;

		private void UpdateCurrentPoint()
		{
			UpdateCurrentPoint(this.XFactor, this.YFactor);
		}

		private void UpdateCurrentPoint(double xFactor, double yFactor)
		{
			if (initLevel == 0)
			{
				ActualPoint = GetCurrentPoint(xFactor, yFactor);
			}
		}

		private Point GetCurrentPoint()
		{
			return GetCurrentPoint(this.XFactor, this.YFactor);
		}

		/// <summary>
		/// Interpolates each axis linearly and subtracts the relation offset. Example: start
		/// (10,20) and end (110,60) give deltas 100 and 40. With factors 0.5 and RelationPoint
		/// (5,5), the result is (100*0.5+10-5, 40*0.5+20-5) = (55,35).
		/// </summary>
		private Point GetCurrentPoint(double xFactor, double yFactor)
		{
			Point relationPoint = this.RelationPoint;
			return new Point(
				xDelta * xFactor + startPoint.X - relationPoint.X,
				yDelta * yFactor + startPoint.Y - relationPoint.Y);
		}

		/// <summary>
		/// Starts from the point computed now, so a move issued during an animation continues from
		/// where it is instead of jumping back.
		/// </summary>
		public void SetPosition(Point endPoint, SiEAnimateOptions animate)
		{
			SetPosition(GetCurrentPoint(), endPoint, animate);
		}

		public void SetPosition(Point startPoint, Point endPoint, SiEAnimateOptions animate)
		{
			// The init bracket keeps each factor assignment from recalculating ActualPoint from
			// half-updated state. EndInit in finally recalculates once, even if an assignment
			// throws.
			BeginInit();
			try
			{
				this.startPoint = startPoint;
				this.endPoint = endPoint;
				xDelta = endPoint.X - startPoint.X;
				yDelta = endPoint.Y - startPoint.Y;
				// NoAnimation sets both factors to 1, so ActualPoint is at the end point at once.
				// Any other option sets them to 0, which leaves ActualPoint at the start until the
				// factors change.
				if (animate == SiEAnimateOptions.NoAnimation)
				{
					XFactor = 1.0;
					YFactor = 1.0;
				}
				else
				{
					XFactor = 0.0;
					YFactor = 0.0;
				}
			}
			finally
			{
				EndInit();
			}
			// Only Animate raises StartMoving, and it does so after EndInit, so handlers already
			// see ActualPoint at the new start.
			if (animate == SiEAnimateOptions.Animate)
			{
				OnStartMoving();
			}
		}

		/// <summary>
		/// Moves the start onto the last end point with factors 1, so ActualPoint becomes endPoint
		/// minus RelationPoint. Both deltas are then zero, so later factor changes do not move it.
		/// </summary>
		public void InitMoving()
		{
			SetPosition(endPoint, endPoint, SiEAnimateOptions.NoAnimation);
		}

		public void BeginInit()
		{
			initLevel++;
		}

		public void EndInit()
		{
			initLevel--;
			if (initLevel == 0)
			{
				UpdateCurrentPoint();
			}
		}
	}
}
