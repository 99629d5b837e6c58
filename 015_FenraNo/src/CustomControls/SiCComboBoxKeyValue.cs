/*
 * A key/value pair of strings, declared as a DependencyObject so both parts can be targets of
 * bindings. ToString returns Value, which is the text WPF shows for an item that has no template.
 */
using System.Windows;

namespace FenraNo.CustomControls
{
    public class SiCComboBoxKeyValue : DependencyObject
    {
        public string Key
        {
            get => (string)GetValue(KeyProperty);
            set => SetValue(KeyProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Returns null when Value was never set, because neither property registers a default.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(nameof(Key), typeof(string), typeof(SiCComboBoxKeyValue));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(string), typeof(SiCComboBoxKeyValue));
    }
}
