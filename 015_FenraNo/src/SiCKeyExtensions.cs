/*
 * Provides two checks on WPF Key values. IsModifierKey is true for the left and right Windows,
 * Alt, Shift and Ctrl keys and for None. IsDefinedKey tests whether a value lies in the enum range
 * from None to OemClear.
 */
using System.Windows.Input;

namespace FenraNo
{
  /// <summary>
  /// Tastatureingabeerweiterung <see cref="Key"/>.
  /// </summary>
  public static class SiCKeyExtensions
  {
    /// <summary>
    /// Definiert ob <paramref name="currentKey"/> ein Modifier Key (oder <see cref="Key.None"/>) ist.
    /// </summary>
    /// <param name="currentKey">Der aktuelle Key</param>
    /// <returns><c>true</c> wenn <paramref name="currentKey"/> ein Modifier Key ist; ansonsten <c>false</c>.</returns>
    public static bool IsModifierKey(this Key currentKey)
    {
      bool retVal = false;

      // Key.System, which WPF reports while Alt is held, is not in this list and returns false.
      if (
          currentKey == Key.LWin
          || currentKey == Key.RWin
          || currentKey == Key.LeftAlt
          || currentKey == Key.RightAlt
          || currentKey == Key.LeftShift
          || currentKey == Key.RightShift
          || currentKey == Key.LeftCtrl
          || currentKey == Key.RightCtrl
          || currentKey == Key.None
      )
      {
        retVal = true;
      }

      return retVal;
    }

    /// <summary>
    /// Definiert ob <paramref name="key"/> gesetzt ist.
    /// </summary>
    /// <returns>bool. <c>true</c> wenn <paramref name="key"/> gesetzt ist; ansonsten <c>false</c>.</returns>
    public static bool IsDefinedKey(this Key key)
    {
      // Relies on the Key enum order; integers cast to Key outside this range, including members
      // after OemClear, return false.
      return key >= Key.None && key <= Key.OemClear;
    }
  }
}
