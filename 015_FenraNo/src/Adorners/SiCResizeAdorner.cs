using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

using FenraNo.CustomControls;

namespace FenraNo.Adorners
{
	/// <summary>
	/// Lays a <see cref="SiCResizeChrome"/> with resize handles over the adorned element; the resize modes say which edges and corners get one.
	/// </summary>
	public class SiCResizeAdorner : Adorner
	{
		public static readonly DependencyProperty HorizontalResizeModesProperty = SiCResizeChrome.HorizontalResizeModesProperty.AddOwner(typeof(SiCResizeAdorner));
		public static readonly DependencyProperty VerticalResizeModesProperty = SiCResizeChrome.VerticalResizeModesProperty.AddOwner(typeof(SiCResizeAdorner));
		public static readonly DependencyProperty DiagonalResizeModesProperty = SiCResizeChrome.DiagonalResizeModesProperty.AddOwner(typeof(SiCResizeAdorner));

		private readonly VisualCollection _visuals;
		private readonly SiCResizeChrome _chrome;

		public SiCResizeAdorner(UIElement adornedElement) : base(adornedElement)
		{
			_visuals = new VisualCollection(this);
			_chrome = new SiCResizeChrome { ElementToResize = adornedElement as FrameworkElement };
			_chrome.SetBinding(SiCResizeChrome.HorizontalResizeModesProperty, new Binding(nameof(HorizontalResizeModes)) { Source = this });
			_chrome.SetBinding(SiCResizeChrome.VerticalResizeModesProperty, new Binding(nameof(VerticalResizeModes)) { Source = this });
			_chrome.SetBinding(SiCResizeChrome.DiagonalResizeModesProperty, new Binding(nameof(DiagonalResizeModes)) { Source = this });
			_visuals.Add(_chrome);
		}

		public SiEHorizontalResizeModes HorizontalResizeModes
		{
			get => (SiEHorizontalResizeModes)GetValue(HorizontalResizeModesProperty);
			set => SetValue(HorizontalResizeModesProperty, value);
		}

		public SiEVerticalResizeModes VerticalResizeModes
		{
			get => (SiEVerticalResizeModes)GetValue(VerticalResizeModesProperty);
			set => SetValue(VerticalResizeModesProperty, value);
		}

		public SiEDiagonalResizeModes DiagonalResizeModes
		{
			get => (SiEDiagonalResizeModes)GetValue(DiagonalResizeModesProperty);
			set => SetValue(DiagonalResizeModesProperty, value);
		}

		protected override int VisualChildrenCount => _visuals.Count;

		protected override Visual GetVisualChild(int index)
		{
			return _visuals[index];
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			_chrome.Arrange(new Rect(finalSize));
			return finalSize;
		}
	}
}
