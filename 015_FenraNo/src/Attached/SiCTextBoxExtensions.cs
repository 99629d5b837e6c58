/*
 * Attached properties that change how a TextBox commits, selects or reverts its Text. Each
 * property's change callback subscribes or unsubscribes a small group of handlers on the box.
 * Every group also listens for Unloaded, where it drops its handlers and waits for the next
 * Loaded. That Loaded handler re-subscribes them only if the property is still set, so a box
 * removed from the tree and added back keeps working without duplicate subscriptions. Binding
 * updates go through the binding expression on TextBox.TextProperty and do nothing when Text is
 * not bound.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace FenraNo.Attached
{
	public static class SiCTextBoxExtensions
	{
		/// <summary>
		/// Flags, so Enter and Tab can be combined; None switches the behaviour off.
		/// </summary>
		[Flags]
		public enum SiEConfirmKeys
		{
			None = 0,
			Enter = 1,
			Tab = 2
		}

		/// <summary>
		/// <see cref="UpdatesBindingSourceOnKeysProperty"/>
		/// </summary>
		[AttachedPropertyBrowsableForChildren]
		public static SiEConfirmKeys GetUpdatesBindingSourceOnKeys(DependencyObject obj)
		{
			return (SiEConfirmKeys)obj.GetValue(UpdatesBindingSourceOnKeysProperty);
		}

		/// <summary>
		/// <see cref="UpdatesBindingSourceOnKeysProperty"/>
		/// </summary>
		public static void SetUpdatesBindingSourceOnKeys(DependencyObject obj, SiEConfirmKeys value)
		{
			obj.SetValue(UpdatesBindingSourceOnKeysProperty, value);
		}

		/// <summary>
		/// The registered name is the getter's name with "Get" removed, e.g.
		/// "UpdatesBindingSourceOnKeys", which matches the Get/Set accessor pair that XAML looks
		/// up.
		/// </summary>
		public static readonly DependencyProperty UpdatesBindingSourceOnKeysProperty = DependencyProperty.RegisterAttached(
			nameof(GetUpdatesBindingSourceOnKeys).Replace("Get", ""),
			typeof(SiEConfirmKeys),
			typeof(SiCTextBoxExtensions),
			new FrameworkPropertyMetadata(SiEConfirmKeys.None, UpdatesBindingSourceOnKeysPropertyChanged));

		/// <summary>
		/// Handlers are added only on a change from None to some keys. A change between non-empty
		/// sets, such as Enter to Enter|Tab, keeps the existing subscription, because each handler
		/// reads the current flags on every key event. Returning to None removes them.
		/// </summary>
		private static void UpdatesBindingSourceOnKeysPropertyChanged(DependencyObject sender,
													  DependencyPropertyChangedEventArgs args)
		{
			if (sender is TextBox confirmKeyTextBox && args.NewValue != null)
			{
				var newKeySet = (SiEConfirmKeys)args.NewValue;
				var oldKeySet = (SiEConfirmKeys)args.OldValue;
				if (newKeySet != SiEConfirmKeys.None)
				{
					if (oldKeySet == SiEConfirmKeys.None)
					{
						RegisterConfirmKeyEvents(confirmKeyTextBox);
					}
				}
				else
				{
					UnregisterConfirmKeyEvents(confirmKeyTextBox);
				}
			}
		}

		private static void RegisterConfirmKeyEvents(TextBox confirmKeyTextBox)
		{
			// PreviewKeyUp, KeyUp and KeyDown each re-check the flags themselves, so a registered
			// box only reacts to the keys that are enabled.
			confirmKeyTextBox.PreviewKeyUp += confirmKeyTextBox_PreviewKeyUp;
			confirmKeyTextBox.KeyUp += confirmKeyTextBox_KeyUp;
			confirmKeyTextBox.KeyDown += confirmKeyTextBox_KeyDown;
			confirmKeyTextBox.Unloaded += confirmKeyTextBox_Unloaded;
		}

		private static void UnregisterConfirmKeyEvents(TextBox confirmKeyTextBox)
		{
			confirmKeyTextBox.PreviewKeyUp -= confirmKeyTextBox_PreviewKeyUp;
			confirmKeyTextBox.KeyUp -= confirmKeyTextBox_KeyUp;
			confirmKeyTextBox.KeyDown -= confirmKeyTextBox_KeyDown;
			confirmKeyTextBox.Unloaded -= confirmKeyTextBox_Unloaded;
		}

		/// <summary>
		/// Removing Loaded before adding it keeps at most one Loaded subscription, however often
		/// the box is unloaded.
		/// </summary>
		private static void confirmKeyTextBox_Unloaded(object sender, RoutedEventArgs e)
		{
			UnregisterConfirmKeyEvents((sender as TextBox)!);
			((TextBox)sender).Loaded -= confirmKeyTextBox_Loaded;
			((TextBox)sender).Loaded += confirmKeyTextBox_Loaded;
		}

		/// <summary>
		/// Loaded detaches itself so it runs once per reload, and unsubscribing before subscribing
		/// leaves the key handlers attached at most once.
		/// </summary>
		private static void confirmKeyTextBox_Loaded(object sender, RoutedEventArgs e)
		{
			var confirmKeyTextBox = (TextBox)sender;
			confirmKeyTextBox.Loaded -= confirmKeyTextBox_Loaded;
			UnregisterConfirmKeyEvents(confirmKeyTextBox);
			if (GetUpdatesBindingSourceOnKeys(confirmKeyTextBox) != SiEConfirmKeys.None)
			{
				RegisterConfirmKeyEvents(confirmKeyTextBox);
			}
		}

		/// <summary>
		/// With Enter enabled, the Text binding is pushed to its source when Enter is released.
		/// KeyUp then selects all text, so further typing replaces the committed value.
		/// </summary>
		private static void confirmKeyTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && (GetUpdatesBindingSourceOnKeys((DependencyObject)sender)).HasFlag(SiEConfirmKeys.Enter))
			{
				UpdateTextBinding(sender);
			}
		}

		private static void confirmKeyTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && (GetUpdatesBindingSourceOnKeys((DependencyObject)sender)).HasFlag(SiEConfirmKeys.Enter))
			{
				if (sender is TextBox tbox)
				{
					tbox.SelectAll();
				}
			}
		}

		/// <summary>
		/// Tab commits on key down, before focus moves away. Enter's key down is marked handled so
		/// later handlers along the route skip it; the Enter commit itself waits for key up.
		/// </summary>
		private static void confirmKeyTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Tab && (GetUpdatesBindingSourceOnKeys((DependencyObject)sender)).HasFlag(SiEConfirmKeys.Tab))
			{
				UpdateTextBinding(sender);
			}

			if (e.Key == Key.Return && (GetUpdatesBindingSourceOnKeys((DependencyObject)sender)).HasFlag(SiEConfirmKeys.Enter))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Does nothing when the sender is not a TextBox or when Text has no binding.
		/// </summary>
		private static void UpdateTextBinding(object? sender)
		{
			if (sender is TextBox tbox)
			{
				var binding = BindingOperations.GetBindingExpression(tbox, TextBox.TextProperty);
				binding?.UpdateSource();
			}
		}

		/// <summary>
		/// <see cref="UpdateOnLostFocusProperty"/>
		/// </summary>
		[AttachedPropertyBrowsableForChildren]
		public static bool GetUpdateOnLostFocus(DependencyObject obj)
		{
			return (bool)obj.GetValue(UpdateOnLostFocusProperty);
		}

		/// <summary>
		/// <see cref="UpdateOnLostFocusProperty"/>
		/// </summary>
		public static void SetUpdateOnLostFocus(DependencyObject obj, bool value)
		{
			obj.SetValue(UpdateOnLostFocusProperty, value);
		}

		public static readonly DependencyProperty UpdateOnLostFocusProperty = DependencyProperty.RegisterAttached(
			nameof(GetUpdateOnLostFocus).Replace("Get", ""),
			typeof(bool),
			typeof(SiCTextBoxExtensions),
			new FrameworkPropertyMetadata(false, UpdateOnLostFocusPropertyChanged));

		/// <summary>
		/// True subscribes and false unsubscribes. The callback runs only when the value actually
		/// changes, so the handlers are not added twice in a row.
		/// </summary>
		private static void UpdateOnLostFocusPropertyChanged(DependencyObject sender,
															  DependencyPropertyChangedEventArgs args)
		{
			if (sender is TextBox lostFocusTextBox && args.NewValue != null)
			{
				var newValue = (bool)args.NewValue;
				if (newValue)
				{
					RegisterLostFocusEvents(lostFocusTextBox);
				}
				else
				{
					UnregisterLostFocusEvents(lostFocusTextBox);
				}
			}
		}

		private static void RegisterLostFocusEvents(TextBox? lostFocusTextBox)
		{
			if (lostFocusTextBox != null)
			{
				lostFocusTextBox.Unloaded += UpdateValueOnLostFocus_Unloaded;
				lostFocusTextBox.LostKeyboardFocus += UpdateValueOnLostFocus_LostKeyboardFocus;
			}
		}

		private static void UnregisterLostFocusEvents(TextBox? lostFocusTextBox)
		{
			if (lostFocusTextBox != null)
			{
				lostFocusTextBox.Unloaded -= UpdateValueOnLostFocus_Unloaded;
				lostFocusTextBox.LostKeyboardFocus -= UpdateValueOnLostFocus_LostKeyboardFocus;
			}
		}

		private static void UpdateValueOnLostFocus_Unloaded(object sender, RoutedEventArgs e)
		{
			UnregisterLostFocusEvents(sender as TextBox);
			((TextBox)sender).Loaded -= UpdateValueOnLostFocus_Loaded;
			((TextBox)sender).Loaded += UpdateValueOnLostFocus_Loaded;
		}

		private static void UpdateValueOnLostFocus_Loaded(object sender, RoutedEventArgs e)
		{
			var lostFocusTextBox = (TextBox)sender;
			lostFocusTextBox.Loaded -= UpdateValueOnLostFocus_Loaded;
			UnregisterLostFocusEvents(lostFocusTextBox);
			if (GetUpdateOnLostFocus(lostFocusTextBox))
			{
				RegisterLostFocusEvents(lostFocusTextBox);
			}
		}

		/// <summary>
		/// LostKeyboardFocus is routed, so it also arrives when focus leaves an element inside the
		/// box. Comparing with OldFocus pushes Text to the source only when the box itself loses
		/// focus.
		/// </summary>
		private static void UpdateValueOnLostFocus_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (sender is TextBox tbox)
			{
				var binding = BindingOperations.GetBindingExpression(tbox, TextBox.TextProperty);
				if (tbox == e.OldFocus && binding != null)
				{
					binding.UpdateSource();
				}
			}
		}

		public static readonly DependencyProperty SelectsAllOnFocusProperty = DependencyProperty.RegisterAttached(
			nameof(GetSelectsAllOnFocus).Replace("Get", ""),
			typeof(bool),
			typeof(SiCTextBoxExtensions),
			new FrameworkPropertyMetadata(false, SelectsAllOnFocusPropertyChanged));

		/// <summary>
		/// <see cref="SelectsAllOnFocusProperty"/>
		/// </summary>
		[AttachedPropertyBrowsableForChildren]
		public static bool GetSelectsAllOnFocus(DependencyObject obj)
		{
			return (bool)obj.GetValue(SelectsAllOnFocusProperty);
		}

		/// <summary>
		/// <see cref="SelectsAllOnFocusProperty"/>
		/// </summary>
		public static void SetSelectsAllOnFocus(DependencyObject obj, bool value)
		{
			obj.SetValue(SelectsAllOnFocusProperty, value);
		}

		private static void SelectsAllOnFocusPropertyChanged(DependencyObject sender,
													  DependencyPropertyChangedEventArgs args)
		{
			if (sender is TextBox selectAllTextBox && args.NewValue != null)
			{
				var newValue = (bool)args.NewValue;
				if (newValue)
				{
					RegisterSelectAllEvents(selectAllTextBox);

				}
				else
				{
					UnregisterSelectAllEvents(selectAllTextBox);
				}
			}
		}

		/// <summary>
		/// Five handlers work together. Keyboard focus selects all, and losing it collapses the
		/// selection. A mouse press on an unfocused box is swallowed and replaced by Focus(), whose
		/// GotFocus handler selects all.
		/// </summary>
		private static void RegisterSelectAllEvents(TextBox? selectAllTextBox)
		{
			if (selectAllTextBox != null)
			{
				selectAllTextBox.Unloaded += selectAllTextBox_Unloaded;
				selectAllTextBox.GotKeyboardFocus += selectAllTextBox_GotKeyboardFocus;
				selectAllTextBox.LostKeyboardFocus += selectAllTextBox_LostKeyboardFocus;
				selectAllTextBox.GotFocus += SelectAll;
				selectAllTextBox.PreviewMouseDown += IgnoreMouseButton;
			}
		}

		private static void UnregisterSelectAllEvents(TextBox? selectAllTextBox)
		{
			if (selectAllTextBox != null)
			{
				selectAllTextBox.Unloaded -= selectAllTextBox_Unloaded;
				selectAllTextBox.GotKeyboardFocus -= selectAllTextBox_GotKeyboardFocus;
				selectAllTextBox.LostKeyboardFocus -= selectAllTextBox_LostKeyboardFocus;
				selectAllTextBox.GotFocus -= SelectAll;
				selectAllTextBox.PreviewMouseDown -= IgnoreMouseButton;
			}
		}

		private static void selectAllTextBox_Unloaded(object sender, RoutedEventArgs e)
		{
			UnregisterSelectAllEvents(sender as TextBox);
			((TextBox)sender).Loaded -= selectAllTextBox_Loaded;
			((TextBox)sender).Loaded += selectAllTextBox_Loaded;
		}

		private static void selectAllTextBox_Loaded(object sender, RoutedEventArgs e)
		{
			var selectAllTextBox = (TextBox)sender;
			selectAllTextBox.Loaded -= selectAllTextBox_Loaded;
			UnregisterSelectAllEvents(selectAllTextBox);
			if (GetSelectsAllOnFocus(selectAllTextBox))
			{
				RegisterSelectAllEvents(selectAllTextBox);
			}
		}

		/// <summary>
		/// Skipped while any mouse button is down, so focus gained by a click is not handled here;
		/// that path goes through IgnoreMouseButton and SelectAll instead.
		/// </summary>
		private static void selectAllTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (sender is TextBox tbox && tbox == e.NewFocus
				&& !(Mouse.LeftButton == MouseButtonState.Pressed
					 || Mouse.RightButton == MouseButtonState.Pressed
					 || Mouse.MiddleButton == MouseButtonState.Pressed))
			{
				tbox.SelectAll();
			}
		}

		/// <summary>
		/// Leaves the caret at the end of the text with nothing selected once focus has left the
		/// box itself.
		/// </summary>
		private static void selectAllTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (sender is TextBox tbox && tbox == e.OldFocus)
			{
				tbox.Select(tbox.Text.Length, 0);
			}
		}

		/// <summary>
		/// GotFocus bubbles; checking OriginalSource selects only when the element that received
		/// focus is a TextBox.
		/// </summary>
		private static void SelectAll(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is not TextBox textBox)
			{
				return;
			}

			textBox.SelectAll();
		}

		/// <summary>
		/// Only a press on a box without keyboard focus is intercepted. Marking it handled keeps it
		/// from normal mouse-down handlers along the route, and Focus() then triggers the
		/// select-all. Once the box has focus, presses pass through and place the caret as usual.
		/// </summary>
		private static void IgnoreMouseButton(object sender, MouseButtonEventArgs e)
		{
			if (sender is not TextBox textBox || textBox.IsKeyboardFocusWithin)
			{
				return;
			}

			e.Handled = true;
			textBox.Focus();
		}

		public static readonly DependencyProperty SelectAllTextProperty = DependencyProperty.RegisterAttached(
			nameof(GetSelectAllText).Replace("Get", ""),
			typeof(bool),
			typeof(SiCTextBoxExtensions),
			new FrameworkPropertyMetadata(false, onSiCSelectAllTextBehaviorChanged));

		/// <summary>
		/// Runs on every change, to true or to false, and only schedules the work. SelectAll runs
		/// later on the dispatcher at Input priority, after the current property change has
		/// completed. It requires a focusable box, and any exception from SelectAll is ignored.
		/// </summary>
		private static void onSiCSelectAllTextBehaviorChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
		{
			if (element is not TextBox target) return;

			target.Dispatcher.BeginInvoke(new Action(() =>
										{
											if (target.Focusable)
											{
												try
												{
													target.SelectAll();
												}
												catch
												{
												}
											}
										}),
										DispatcherPriority.Input);
		}

		/// <summary>
		/// A null element reads as false, and the setter ignores a null element.
		/// </summary>
		public static bool GetSelectAllText(DependencyObject element)
		{
			return element != null && (bool)element.GetValue(SelectAllTextProperty);
		}

		public static void SetSelectAllText(DependencyObject element, bool value)
		{
			element?.SetValue(SelectAllTextProperty, value);
		}

		/// <summary>
		/// <see cref="ResetTextAfterLostFocusProperty"/>
		/// </summary>
		[AttachedPropertyBrowsableForChildren]
		public static bool GetResetTextAfterLostFocus(DependencyObject obj)
		{
			return (bool)obj.GetValue(ResetTextAfterLostFocusProperty);
		}

		/// <summary>
		/// <see cref="ResetTextAfterLostFocusProperty"/>
		/// </summary>
		public static void SetResetTextAfterLostFocus(DependencyObject obj, bool value)
		{
			obj.SetValue(ResetTextAfterLostFocusProperty, value);
		}

		public static readonly DependencyProperty ResetTextAfterLostFocusProperty = DependencyProperty.RegisterAttached(
			nameof(GetResetTextAfterLostFocus).Replace("Get", ""),
			typeof(bool),
			typeof(SiCTextBoxExtensions),
			new FrameworkPropertyMetadata(false, ResetTextAfterLostFocusPropertyChanged));

		private static void ResetTextAfterLostFocusPropertyChanged(DependencyObject sender,
															 DependencyPropertyChangedEventArgs args)
		{
			if (sender is TextBox resetValueLostFocusTextBox && args.NewValue != null)
			{
				var newValue = (bool)args.NewValue;
				if (newValue)
				{
					RegisterLostFocusForResetEvents(resetValueLostFocusTextBox);
				}
				else
				{
					UnregisterLostFocusForResetEvents(resetValueLostFocusTextBox);
				}
			}
		}

		private static void RegisterLostFocusForResetEvents(TextBox? lostFocusTextBox)
		{
			if (lostFocusTextBox != null)
			{
				lostFocusTextBox.Unloaded += ResetValueOnLostFocus_Unloaded;
				lostFocusTextBox.LostKeyboardFocus += ResetValueOnLostFocus_LostKeyboardFocus;
			}
		}

		private static void UnregisterLostFocusForResetEvents(TextBox? lostFocusTextBox)
		{
			if (lostFocusTextBox != null)
			{
				lostFocusTextBox.Unloaded -= ResetValueOnLostFocus_Unloaded;
				lostFocusTextBox.LostKeyboardFocus -= ResetValueOnLostFocus_LostKeyboardFocus;
			}
		}

		private static void ResetValueOnLostFocus_Unloaded(object sender, RoutedEventArgs e)
		{
			UnregisterLostFocusForResetEvents(sender as TextBox);
			((TextBox)sender).Loaded -= ResetValueOnLostFocus_Loaded;
			((TextBox)sender).Loaded += ResetValueOnLostFocus_Loaded;
		}

		private static void ResetValueOnLostFocus_Loaded(object sender, RoutedEventArgs e)
		{
			var lostFocusTextBox = (TextBox)sender;
			lostFocusTextBox.Loaded -= ResetValueOnLostFocus_Loaded;
			UnregisterLostFocusForResetEvents(lostFocusTextBox);
			if (GetResetTextAfterLostFocus(lostFocusTextBox))
			{
				RegisterLostFocusForResetEvents(lostFocusTextBox);
			}
		}

		/// <summary>
		/// When the box itself loses focus, UpdateTarget reloads Text from the current source value
		/// and discards edits that were never pushed to the source.
		/// </summary>
		private static void ResetValueOnLostFocus_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (sender is TextBox tbox)
			{
				var binding = BindingOperations.GetBindingExpression(tbox, TextBox.TextProperty);
				if (tbox == e.OldFocus && binding != null)
				{
					binding.UpdateTarget();
				}
			}
		}
	}
}
