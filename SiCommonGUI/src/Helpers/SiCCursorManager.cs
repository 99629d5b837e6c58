using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SiCommonGUI.Helpers
{
    /// <summary>
    /// Overrides the mouse cursor of the calling GUI thread and restores the one it replaced.
    /// </summary>
    public static class SiCCursorManager
    {
        [ThreadStatic]
        private static Stack<Cursor> _replacedCursors;

        public static void OverrideCursor(Cursor cursor)
        {
            if (_replacedCursors == null)
            {
                _replacedCursors = new Stack<Cursor>();
            }
            _replacedCursors.Push(Mouse.OverrideCursor);
            Mouse.OverrideCursor = cursor;
        }

        public static void RestoreOverrideCursor()
        {
            Mouse.OverrideCursor = (_replacedCursors != null && _replacedCursors.Count > 0) ? _replacedCursors.Pop() : null;
        }
    }
}
