/*
 * Supplies a button's command that moves keyboard focus to an element found by name. The private
 * expression tracks that element through SiCElementBinding and watches its Focusable and IsEnabled
 * changes. It then asks the CommandManager to requery, so the button's enabled state follows the
 * target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using FenraNo.Markup;

namespace FenraNo.Markup
{

	public class SiCSetFocusCommandExtension :SiCAdapterExtension<ButtonBase, ICommand>
	{
		private class SetFocusCommandExpression : SiCCommandExpression<ButtonBase>
		{
			private SiCElementBinding<DependencyObject> elementBinding;

			private IInputElement target;

			/// <summary>
			/// Swapping the target moves both event subscriptions, so a replaced element no longer
			/// holds handlers; assigning the same element returns early and avoids subscribing
			/// twice.
			/// </summary>
			private IInputElement Target
			{
				get
				{
					return target;
				}
				set
				{
					if (target == value)
						return;

					UIElement targetElement;

					if (target is UIElement)
					{
						targetElement = (UIElement)target;
						targetElement.FocusableChanged -= target_FocusableChanged;
						targetElement.IsEnabledChanged -= target_FocusableChanged;
					}
					target = value;
					if (target is UIElement)
					{
						targetElement = (UIElement)target;
						targetElement.FocusableChanged += target_FocusableChanged;
						targetElement.IsEnabledChanged += target_FocusableChanged;
					}
				}
			}

			internal SetFocusCommandExpression(ButtonBase targetObject, DependencyProperty targetProperty, string elementName) :
				base(targetObject, targetProperty)
			{
				elementBinding = new SiCElementBinding<DependencyObject>(targetObject, elementName, EElementBindingSource.Default, elementBinding_ElementChanged);
			}

			private void elementBinding_ElementChanged(object sender, SiCObjectChangedEventArgs<DependencyObject> args)
			{
				// An element that is not an IInputElement sets Target to null, which disables the
				// command.
				IInputElement inputElement = args.NewElement as IInputElement;
				Target=inputElement;
			}

			private void target_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
			{
				// Both events route here because either change can flip CanExecute.
				CommandManager.InvalidateRequerySuggested();
			}

			protected override bool CanExecute(object parameter)
			{
				return Target != null && Target.Focusable && Target.IsEnabled;
			}

			protected override void Execute(object parameter)
			{
				// CanExecute is rechecked since Execute can be invoked without a preceding query.
				if (CanExecute(parameter))
					Target.Focus();
			}
		}

		[ConstructorArgument("elementName")]
		public string ElementName { get; set; }

		public SiCSetFocusCommandExtension()
		{ }

		public SiCSetFocusCommandExtension(string elementName)
		{ ElementName = elementName; }

		protected override object BindProperty(ButtonBase targetObject, DependencyProperty targetProperty, IServiceProvider serviceProvider)
		{
			return new SetFocusCommandExpression(targetObject, targetProperty, ElementName);
		}
	}

}
