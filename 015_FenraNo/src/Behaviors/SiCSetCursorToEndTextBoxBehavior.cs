/*
 * Moves a TextBox's caret to the end of its text each time the box gets focus. The TextBox is
 * cached on attach, and the same reference is used to unhook the handler on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FenraNo.Behaviors
{
    public class SiCSetCursorToEndTextBoxBehavior : Behavior<UIElement>
    {
        private TextBox _textBox;

        protected override void OnAttached()
        {
            base.OnAttached();
            // If the behavior is attached to a UIElement that is not a TextBox, the cast yields
            // null and nothing is subscribed.
            _textBox = AssociatedObject as TextBox;

            if (_textBox != null)
            {
                _textBox.GotFocus += OnTextBoxGotFocus;
            }
        }

        protected override void OnDetaching()
        {
            if (_textBox != null)
            {
                _textBox.GotFocus -= OnTextBoxGotFocus;
            }

            base.OnDetaching();
        }

        private void OnTextBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // The text length is the index just past the last character. For example, "abc" puts
            // the caret at 3.
            _textBox.CaretIndex = _textBox.Text.Length;
        }
    }
}
