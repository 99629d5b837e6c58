/*
 * Overrides the default style key so that WPF looks up the theme style for this ContentControl by
 * its own type instead of the base ContentControl style.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
  /// <summary>
  /// Marquee-Control.
  /// </summary>
  public class SiCMarqueeControl : ContentControl
  {
    /// <summary>
    /// Initialisiert die statischen Eigenschaften von <see cref="SiCMarqueeControl"/>.
    /// </summary>
    static SiCMarqueeControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMarqueeControl),
          new FrameworkPropertyMetadata(typeof(SiCMarqueeControl)));
    }
  }
}
