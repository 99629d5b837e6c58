using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace FenraNo.Manager
{
    /// <summary>
    /// Keyboard state queries of the windows of this library.
    /// </summary>
    public static class SiCKeyboardManager
    {
        /// <summary>
        /// Keys that, held together with Alt, make a key combination of their own (Ctrl+Alt is also AltGr), so Alt is not taken as a lone Alt press.
        /// </summary>
        public static IEnumerable<Key> ShortcutIndicatorTriggerKeys { get; } = new[] { Key.LeftCtrl, Key.RightCtrl };

        /// <summary>
        /// <c>true</c> when one of <paramref name="keys"/> is down on <paramref name="keyboardDevice"/> (a <see cref="KeyboardDevice"/>; the primary keyboard if <c>null</c>).
        /// </summary>
        public static bool IsAnyKeyPressed(object keyboardDevice, IEnumerable<Key> keys)
        {
            KeyboardDevice device = keyboardDevice as KeyboardDevice ?? Keyboard.PrimaryDevice;
            return keys.Any(device.IsKeyDown);
        }
    }
}
