using System.Collections.Generic;

using SiCommonGUI.Commands;

namespace SiCommonGUI.Managers
{
    /// <summary>
    /// Keeps the keyboard shortcuts the product registers; the main window binds them.
    /// </summary>
    public sealed class SiCShortcutManager
    {
        private static readonly SiCShortcutManager _instance = new SiCShortcutManager();
        private readonly List<SiCShortcut> _shortcuts = new List<SiCShortcut>();

        public static SiCShortcutManager Instance
        {
            get { return _instance; }
        }

        public IEnumerable<SiCShortcut> Shortcuts
        {
            get { return _shortcuts; }
        }

        public void RegisterShortcut(SiCShortcut shortcut)
        {
            if (!_shortcuts.Contains(shortcut))
            {
                _shortcuts.Add(shortcut);
            }
        }
    }
}
