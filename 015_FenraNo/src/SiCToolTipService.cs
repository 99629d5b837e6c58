/*
 * Declares four attached properties that any FrameworkElement can carry to describe tooltip
 * dimming: whether to dim while a tooltip shows, the target opacity, whether the dimming is
 * animated, and the animation duration. Each property has a static Get and Set accessor pair that
 * reads or writes the value on the element. Unset elements get the registered defaults of 250.0,
 * false, false and 0.0. No change callbacks are registered, so setting a value only stores it on
 * the element; code that reads it through the Get accessors decides what happens.
 */
using System.Windows;

namespace FenraNo
{
  /// <summary>
  /// Erweiterung für den <see cref="ToolTipService"/>.
  /// </summary>
  public static class SiCToolTipService
  {
    // Using a DependencyProperty as the backing store for DimAnimationDuration.
    // This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DimAnimationDurationProperty =
        DependencyProperty.RegisterAttached("DimAnimationDuration",
                                            typeof(double),
                                            typeof(SiCToolTipService),
                                            new FrameworkPropertyMetadata(250.0));

    /// <summary>
    /// AttachedPropertyBrowsableForType makes design tools offer this property only on
    /// FrameworkElement instances, matching the parameter type of the accessors.
    /// </summary>
    [System.Windows.AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
    public static double GetDimAnimationDuration(FrameworkElement obj)
    {
      // The cast to double holds because the property is registered as double and the setter only
      // accepts double; an element that never set it returns 250.0.
      return (double)obj.GetValue(DimAnimationDurationProperty);
    }

    public static void SetDimAnimationDuration(FrameworkElement obj, double value)
    {
      obj.SetValue(DimAnimationDurationProperty, value);
    }

    // Using a DependencyProperty as the backing store for IsDimAnimated.
    // This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsDimAnimatedProperty =
        DependencyProperty.RegisterAttached("IsDimAnimated",
                                            typeof(bool),
                                            typeof(SiCToolTipService),
                                            new FrameworkPropertyMetadata(false));

    [System.Windows.AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
    public static bool GetIsDimAnimated(FrameworkElement obj)
    {
      // Returns false for elements that never set it, so animation is off unless asked for.
      return (bool)obj.GetValue(IsDimAnimatedProperty);
    }

    public static void SetIsDimAnimated(FrameworkElement obj, bool value)
    {
      obj.SetValue(IsDimAnimatedProperty, value);
    }

    // Using a DependencyProperty as the backing store for DimOnToolTip.
    // This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DimOnToolTipProperty =
        DependencyProperty.RegisterAttached("DimOnToolTip",
                                            typeof(bool),
                                            typeof(SiCToolTipService),
                                            new FrameworkPropertyMetadata(false));

    [System.Windows.AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
    public static bool GetDimOnToolTip(FrameworkElement obj)
    {
      // Returns false by default, so elements are not dimmed unless they opt in.
      return (bool)obj.GetValue(DimOnToolTipProperty);
    }

    public static void SetDimOnToolTip(FrameworkElement obj, bool value)
    {
      obj.SetValue(DimOnToolTipProperty, value);
    }

    // Using a DependencyProperty as the backing store for DimOpacity.
    // This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DimOpacityProperty =
        DependencyProperty.RegisterAttached("DimOpacity",
                                            typeof(double),
                                            typeof(SiCToolTipService),
                                            new FrameworkPropertyMetadata(0.0));

    [System.Windows.AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
    public static double GetDimOpacity(FrameworkElement obj)
    {
      // An unset element reads 0.0.
      return (double)obj.GetValue(DimOpacityProperty);
    }

    public static void SetDimOpacity(FrameworkElement obj, double value)
    {
      // No validation or coercion callback is registered, so any double, including negatives or
      // values above one, is stored as given.
      obj.SetValue(DimOpacityProperty, value);
    }
  }
}
