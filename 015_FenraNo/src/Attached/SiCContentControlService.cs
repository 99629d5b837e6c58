/*
 * Registers an attached bool property that can be set on any dependency object and read back
 * through the static accessors; nothing in this code reacts when it changes.
 */
using System.Windows;

namespace FenraNo.Attached
{
  /// <summary>Service, that provides an attached property marking content as locked.</summary>
  public static class SiCContentControlService
  {
    /// <summary>
    /// Registered without metadata, so an unset object reads as false.
    /// </summary>
    public static readonly DependencyProperty IsContentLockedProperty =
        DependencyProperty.RegisterAttached(
            "IsContentLocked", typeof(bool), typeof(SiCContentControlService));

    public static void SetIsContentLocked(DependencyObject d, bool value) => d.SetValue(IsContentLockedProperty, value);

    public static bool GetIsContentLocked(DependencyObject d) => (bool)d.GetValue(IsContentLockedProperty);
  }
}
