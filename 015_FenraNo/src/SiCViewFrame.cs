using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace FenraNo
{
	public class SiCViewFrame : Viewbox
	{
		#region Public Properties

		/// <summary>
		/// Get or sets the Ratio for child size
		/// </summary>
		public Size Ratio
		{
			get { return (Size)GetValue(RatioProperty); }
			set { SetValue(RatioProperty, value); }
		}

		/// <summary>
		/// Dependency property for <see cref="Ratio"/> property
		/// </summary>
		public static readonly DependencyProperty RatioProperty =
				DependencyProperty.Register("Ratio", typeof(Size), typeof(SiCViewFrame),
				new FrameworkPropertyMetadata(Size.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure));

		#endregion

		#region Private Fields

		private Size _desiredSize;

		#endregion

		#region Private Methods

		/// <summary>
		/// Determines whether value is 0
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns></returns>
		internal static bool IsZero(double value)
		{
			return Math.Abs(value) < 2.2204460492503131E-15;
		}

		/// <summary>
		/// Computes scale factor for a given Stretch mode
		/// </summary>
		/// <param name="availableSize">available size</param>
		/// <param name="contentSize">Size of the content</param>
		/// <param name="stretch">Stretch mode</param>
		/// <param name="stretchDirection">Stretch direction</param>
		/// <returns></returns>
		internal static Size ComputeScaleFactor(Size availableSize, Size contentSize, Stretch stretch, StretchDirection stretchDirection)
		{
			double scaleX = 1, scaleY = 1;
			bool isConstrainedWidth = !double.IsPositiveInfinity(availableSize.Width);
			bool isConstrainedHeight = !double.IsPositiveInfinity(availableSize.Height);
			if ((stretch == Stretch.Uniform || stretch == Stretch.UniformToFill || stretch == Stretch.Fill)
				&& (isConstrainedWidth || isConstrainedHeight))
			{
				scaleX = (IsZero(contentSize.Width) ? 0.0 : (availableSize.Width / contentSize.Width));
				scaleY = (IsZero(contentSize.Height) ? 0.0 : (availableSize.Height / contentSize.Height));
				if (!isConstrainedWidth)
				{
					scaleX = scaleY;
				}
				else if (!isConstrainedHeight)
				{
					scaleY = scaleX;
				}
				else
				{
					switch (stretch)
					{
						case Stretch.Uniform:
							double minscale = (scaleX < scaleY ? scaleX : scaleY);
							scaleY = minscale;
							scaleX = minscale;
							break;
						case Stretch.UniformToFill:
							double maxscale = (scaleX > scaleY ? scaleX : scaleY);
							scaleY = maxscale;
							scaleX = maxscale;
							break;
					}
				}
				switch (stretchDirection)
				{
					case StretchDirection.UpOnly:
						if (scaleX < 1.0)
						{
							scaleX = 1.0;
						}
						if (scaleY < 1.0)
						{
							scaleY = 1.0;
						}
						break;
					case StretchDirection.DownOnly:
						if (scaleX > 1.0)
						{
							scaleX = 1.0;
						}
						if (scaleY > 1.0)
						{
							scaleY = 1.0;
						}
						break;
				}
			}
			return new Size(scaleX, scaleY);
		}

		/// <summary>
		/// Provides the behavior for the Measure pass of Avalon layout. Classes can override this method to
		/// define their own Measure pass behavior.
		/// </summary>
		/// <param name="constraint">The size available to this Viewbox element.</param>
		/// <returns>The size desired by this Viewbox element.</returns>
		protected override Size MeasureOverride(Size constraint)
		{
			UIElement child = Child;
			Size size = new Size(0.0, 0.0);
			if (child != null)
			{
				Size availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
				child.Measure(availableSize);
				this._desiredSize = child.DesiredSize;

				// adjust desired size to match the calculated ratio
				Size ratio = this.Ratio;
				if (ratio.Width > 0 && ratio.Height > 0)
				{
					double h = this._desiredSize.Width * ratio.Height / ratio.Width;
					if (_desiredSize.Height < h)
					{
						_desiredSize.Height = h;
					}
					else
					{
						_desiredSize.Width = _desiredSize.Height * ratio.Width / ratio.Height;
					}
				}

				Size scale = ComputeScaleFactor(constraint, this._desiredSize, this.Stretch, this.StretchDirection);
				size.Width = scale.Width * this._desiredSize.Width;
				size.Height = scale.Height * this._desiredSize.Height;
			}
			return size;
		}

		/// <summary>
		/// When overridden in a derived class, positions child elements and determines a size.
		/// </summary>
		/// <param name="arrangeSize">The size that this <see cref="T:System.Windows.Controls.Decorator"/> element should use to arrange its child elements.</param>
		/// <returns>The size that this element determines it needs during layout, based on its calculations of child element sizes.</returns>
		protected override Size ArrangeOverride(Size arrangeSize)
		{
			UIElement child = Child;
			if (child != null)
			{
				Size scale = ComputeScaleFactor(arrangeSize, this._desiredSize, this.Stretch, this.StretchDirection);
				arrangeSize.Width = scale.Width * this._desiredSize.Width;
				arrangeSize.Height = scale.Height * this._desiredSize.Height;
				child.Arrange(new Rect(arrangeSize));
			}
			return arrangeSize;
		}

		#endregion
	}
}
