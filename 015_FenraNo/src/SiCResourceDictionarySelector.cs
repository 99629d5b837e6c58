using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace FenraNo
{
    public class SiCResourceDictionarySelector : MarkupExtension
    {

        public object CurrentKey { get; set; }

        public List<SiCKeyToResourceMapping> KeyToResourceMapping { get; set; } = new List<SiCKeyToResourceMapping>();

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            var mapping = KeyToResourceMapping.FirstOrDefault(k => k.Key.Equals(CurrentKey));
            if (mapping != null)
                return new Uri(mapping.Value, UriKind.RelativeOrAbsolute);

            throw new ArgumentException($"Es wurde keine ResourceDictionary-URI für den Key \"{CurrentKey}\" definiert.");
        }
    }

    public class SiCKeyToResourceMapping : UIElement
    {
        /// <summary>
        /// Gibt den Schlüssel für Ressourcen zurück oder legt sie fest um ein Wert für Uri zu mappen.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Schlüssel für Ressourcen um ein Wert für Uri zu mappen.")]
        public object Key
        {
            get { return GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        // Using a DependencyProperty as the backing store for KeyProperty. This changes a value for Uri resource.
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(object), typeof(SiCKeyToResourceMapping), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gibt ein Wert für Uri Ressourcen zurück oder legt ihn fest.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt Wert für Uri.")]
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ValueProperty.
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(SiCKeyToResourceMapping), new FrameworkPropertyMetadata(string.Empty));
    }
}
