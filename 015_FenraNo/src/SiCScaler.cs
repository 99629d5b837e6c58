using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;



namespace FenraNo
{
	public class SiCScaler : Viewbox
	{
		#region public dependency properties

		/// <summary>
		/// Specifies the ScaleX value constrained to range [0, <see cref="double.MaxValue"/>].
		/// </summary>
		public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(SiCScaler),
			new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure, null, ScaleCoerceValueCallback));

		/// <summary>
		/// Specifies the ScaleY value constrained to range [0, <see cref="double.MaxValue"/>].
		/// </summary>
		public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(SiCScaler),
			new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure, null, ScaleCoerceValueCallback));
		#endregion public dependency properties

		#region public properties

		/// <summary>
		/// Gets or sets the horizontal scale.
		/// </summary>
		[Category("Layout")]
		public double		ScaleX				{ get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }

		/// <summary>
		/// Gets or sets the vertical scale.
		/// </summary>
		[Category("Layout")]
		public double		ScaleY				{ get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
		#endregion public properties

		#region dependency properties handling

		public static object ScaleCoerceValueCallback(DependencyObject d, object baseValue)
		{
			if ((double)baseValue < 0)
			{
				return 0d;
			}

			return baseValue;
		}
		#endregion dependency properties handling

		#region interface: FrameworkElemenet
		/// <summary>
		/// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the 
		/// <see cref="FrameworkElement"/>-derived class.
		/// </summary>
		/// <seealso cref="System.Windows.Controls.Viewbox.MeasureOverride"/>
		protected override Size MeasureOverride(Size constraint)
		{
			UIElement child = Child;
			if (child != null)
			{
				double scaleX = ScaleX;
				double scaleY = ScaleY;
				child.Measure(new Size(scaleX > 0 ? constraint.Width / scaleX : double.PositiveInfinity,
					scaleY > 0 ? constraint.Height / scaleY : double.PositiveInfinity));
				Size childSize = child.DesiredSize;
				return new Size(childSize.Width * scaleX, childSize.Height * scaleY);
			}
			return new Size();
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			UIElement child = Child;
			if (child != null)
			{
				ContainerVisual containerVisual = (ContainerVisual) VisualTreeHelper.GetParent(child);
				Size childSize = child.DesiredSize;
				double scaleX = ScaleX;
				double scaleY = ScaleY;

				containerVisual.Transform = new ScaleTransform(scaleX, scaleY);
				child.Arrange(new Rect(childSize));

				return new Size(childSize.Width * scaleX, childSize.Height * scaleY);
			}
			return arrangeSize;
		}
		#endregion interface: FrameworkElement
	}
}
