/*
 * Scroll viewer base that marks horizontal overflow through template parts. After the template is
 * applied, it looks up a left and a right gradient control, a mask target, and a mask element
 * wrapped in a bitmap cache brush. On each scroll change it works out whether content is hidden on
 * the left or the right. It then switches each gradient between its active and inactive visual
 * states and sets or clears the target's opacity mask.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo
{
	public abstract class SiCScrollViewerBase : ScrollViewer
	{
		#region Constructor

		static SiCScrollViewerBase()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCScrollViewerBase), new FrameworkPropertyMetadata(typeof(SiCScrollViewerBase)));
		}

		#endregion

		#region Event overrides

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			ApplyTemplate();

			// Each part is looked up with as-casts or pattern checks, and every later use checks
			// for null, so a template without a part just skips what needs it.
			_leftGradient = Template.FindName("LeftGradient", this) as Control;
			_rightGradient = Template.FindName("RightGradient", this) as Control;

			if (_leftGradient != null)
			{
				_leftGradient.ApplyTemplate();
				VisualStateManager.GoToState(_leftGradient, "GradientInactive", true);
			}
			if (_rightGradient != null)
			{
				_rightGradient.ApplyTemplate();
				VisualStateManager.GoToState(_rightGradient, "GradientInactive", true);
			}

			_gradientTarget = Template.FindName("ScrollPresenterMaskTarget", this) as FrameworkElement;
            if (Template.FindName("ScrollPresenterMask", this) is FrameworkElement tFrameworkElement)
            {
                _gradientMaskBrush = new BitmapCacheBrush { Target = tFrameworkElement };
            }
		}

		protected override void OnScrollChanged(ScrollChangedEventArgs e)
		{
			base.OnScrollChanged(e);

			bool left = false;
			bool right = false;

			// Example: with viewport 100 and extent 300, offset 0 gives left false and right true
			// (300 - 0 > 100). Offset 200 gives left true and right false, because 300 - 200
			// equals the viewport. Without overflow, both stay false.
			if (e.ViewportWidth < e.ExtentWidth)
			{
				if (e.HorizontalOffset > 0)
				{
					left = true;
				}
				if (e.ExtentWidth - e.HorizontalOffset > e.ViewportWidth)
				{
					right = true;
				}
			}

			if (_gradientTarget != null && _gradientMaskBrush != null)
			{
				// The mask is applied only when both gradient controls exist and at least one side
				// overflows; otherwise it is cleared.
				if (_leftGradient != null && _rightGradient != null && (right || left))
				{
					_gradientTarget.OpacityMask = _gradientMaskBrush;
				}
				else
				{
					_gradientTarget.OpacityMask = null;
				}
			}

			if (_leftGradient != null)
			{
				// The gradient's template is applied first so that its visual states are in place
				// before the state switch.
				_leftGradient.ApplyTemplate();
				VisualStateManager.GoToState(_leftGradient, left ? "GradientActive" : "GradientInactive", true);
			}
			if (_rightGradient != null)
			{
				_rightGradient.ApplyTemplate();
				VisualStateManager.GoToState(_rightGradient, right ? "GradientActive" : "GradientInactive", true);
			}
		}

		#endregion

		#region Private fields

		private Control _leftGradient;
		private Control _rightGradient;
		private FrameworkElement _gradientTarget;
		protected BitmapCacheBrush _gradientMaskBrush;

		#endregion
	}
}
