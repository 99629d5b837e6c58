using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace FenraNo
{
	/// <summary>
	/// A <see cref="VisualStateManager"/> able to manage the <see cref="VisualStateGroup"/> of the both <see cref="ContentControl"/> and its <see cref="ContentControl.Content"/>.
	/// </summary>
	public class SiCContentControlVisualStateManager : VisualStateManager
	{
		#region protected method: visual state

		/// <summary>
		/// Transitions the control between two states.
		/// </summary>
		/// <param name="control">The current root element used for the control.</param>
		/// <param name="templateRoot">The root element of the <see cref="FrameworkTemplate"/> whose default values are being queried.</param>
		/// <param name="stateName">The name of the state to transition to.</param>
		/// <param name="group">The group that contains both the current and the desired states.</param>
		/// <param name="state">The state being transitioned to.</param>
		/// <param name="useTransitions">True to use a great deal of assumptions about the control's template; otherwise, false.</param>
		protected override bool GoToStateCore(FrameworkElement control, FrameworkElement templateRoot, string stateName, VisualStateGroup group, VisualState state, bool useTransitions)
		{
			if (stateName == null)
			{
				return false;
			}

			bool result = state != null && base.GoToStateCore(control, templateRoot, stateName, group, state, useTransitions);

			Control targetControl = GetTargetControl(control);
			if (targetControl != null)
			{
				return VisualStateManager.GoToState(targetControl, stateName, useTransitions) || result;
			}

			return result;
		}

		private Control GetTargetControl(FrameworkElement control)
		{
			ContentControl content = control as ContentControl;
			if (content == null)
			{
				return null;
			}

			return content.Content as Control;
		}
		#endregion protected method: visual state
	}
}
