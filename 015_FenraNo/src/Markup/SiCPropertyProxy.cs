/*
 * Registers four attached properties on a static class, with no change callbacks, so any
 * DependencyObject can store an extra object, a double and two flags through the static Get and
 * Set pairs.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace FenraNo.Markup
{

	public static class SiCPropertyProxy
	{
		#region Object-Property
		/// <summary>
		/// Typed as object with a null default, so it accepts any value.
		/// </summary>
		public static readonly DependencyProperty Object1Property =
			DependencyProperty.RegisterAttached("Object1", typeof(object), typeof(SiCPropertyProxy),
												new FrameworkPropertyMetadata(null));
		/// <summary>
		/// A null obj throws NullReferenceException, as in every accessor here.
		/// </summary>
		public static object GetObject1(DependencyObject obj)
		{
			return obj.GetValue(Object1Property);
		}
		public static void SetObject1(DependencyObject obj, object value)
		{
			obj.SetValue(Object1Property, value);
		}
		#endregion

		#region Double-Property
		/// <summary>
		/// The NaN default lets readers tell an unset Double1 apart from an explicit 0.
		/// </summary>
		public static readonly DependencyProperty Double1Property =
			DependencyProperty.RegisterAttached("Double1", typeof(double), typeof(SiCPropertyProxy),
												new FrameworkPropertyMetadata(double.NaN));
		/// <summary>
		/// The cast to double holds because the property is registered with type double and a
		/// double default.
		/// </summary>
		[Bindable(true)]
		public static double GetDouble1(DependencyObject obj)
		{
			return (double)obj.GetValue(Double1Property);
		}
		public static void SetDouble1(DependencyObject obj, double value)
		{
			obj.SetValue(Double1Property, value);
		}
		#endregion Double-Property

		#region IsHighlighted

		/// <summary>
		/// The metadata carries no options, so setting this flag triggers no layout or render
		/// invalidation and is not inherited by children.
		/// </summary>
		public static readonly DependencyProperty IsHighlightedProperty =
			DependencyProperty.RegisterAttached("IsHighlighted",
												typeof(bool),
												typeof(SiCPropertyProxy),
												new FrameworkPropertyMetadata(false));

		public static bool GetIsHighlighted(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsHighlightedProperty);
		}

		public static void SetIsHighlighted(DependencyObject obj, bool value)
		{
			obj.SetValue(IsHighlightedProperty, value);
		}

		#endregion IsHighlighted

		#region IsSelected

		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.RegisterAttached("IsSelected",
												typeof(bool),
												typeof(SiCPropertyProxy),
												new FrameworkPropertyMetadata(false));

		public static bool GetIsSelected(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsSelectedProperty);
		}

		public static void SetIsSelected(DependencyObject obj, bool value)
		{
			obj.SetValue(IsSelectedProperty, value);
		}

		#endregion IsSelected
	}

}
