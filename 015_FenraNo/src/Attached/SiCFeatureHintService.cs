/*
 * Forwards two attached properties, an edge brush and a preferred width, onto the popup of a
 * SiCFeatureHint. Setting either property runs its changed callback, which copies the new value
 * straight to feature.Popup. The values can be stored on any dependency object, but only a
 * SiCFeatureHint target passes them on to its popup.
 */
using FenraNo.CustomControls;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Attached
{
  /// <summary>
  /// Feature hint service, provides bindable properties of attached feature hints.
  /// </summary>
  internal class SiCFeatureHintService
  {
    public static readonly DependencyProperty PopupEdgeBrushProperty =
  DependencyProperty.RegisterAttached(
    "PopupEdgeBrush",
    typeof(Brush),
    typeof(SiCFeatureHintService),
    new FrameworkPropertyMetadata(OnPopupEdgeBrushChanged));

    /// <summary>
    /// No default is given, so an unset width reads as 0.0; setting 0.0 first raises no callback
    /// and leaves the popup untouched.
    /// </summary>
    public static readonly DependencyProperty PopupPreferredWidthProperty =
  DependencyProperty.RegisterAttached(
    "PopupPreferredWidth",
    typeof(double),
    typeof(SiCFeatureHintService),
    new FrameworkPropertyMetadata(OnPopupPreferredWidthChanged));

    [System.Windows.AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
    public static Brush GetPopupEdgeBrush(DependencyObject obj) => (Brush)obj.GetValue(PopupEdgeBrushProperty);
    public static void SetPopupEdgeBrush(DependencyObject obj, Brush value) => obj.SetValue(PopupEdgeBrushProperty, value);
    private static void OnPopupEdgeBrushChanged(
      object sender,
      DependencyPropertyChangedEventArgs e)
    {
      // On any other element the value is only stored and has no further effect.
      if (sender is SiCFeatureHint feature)
      {
        feature.Popup.EdgeBrush = (Brush)e.NewValue;
      }
    }

    [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
    public static double GetPopupPreferredWidth(DependencyObject obj) => (double)obj.GetValue(PopupPreferredWidthProperty);
    public static void SetPopupPreferredWidth(DependencyObject obj, double value) => obj.SetValue(PopupPreferredWidthProperty, value);
    private static void OnPopupPreferredWidthChanged(
      object sender,
      DependencyPropertyChangedEventArgs e)
    {
      if (sender is SiCFeatureHint feature)
      {
        feature.Popup.PreferredWidth = (double)e.NewValue;
      }
    }

  }
}
