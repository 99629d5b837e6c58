using System.Windows.Input;

namespace SiCommonGUI.Commands
{
    /// <summary>
    /// A keyboard shortcut: the command and the key gesture that runs it.
    /// </summary>
    public class SiCShortcut
    {
        public SiCShortcut(RoutedCommand command, KeyGesture gesture)
        {
            Command = command;
            Gesture = gesture;
        }

        public RoutedCommand Command { get; private set; }

        public KeyGesture Gesture { get; private set; }
    }
}
