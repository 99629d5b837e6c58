/*
 * Declares a templated WPF control whose whole state is six dependency properties: a style
 * pattern, text, watermark text and switch, an emptiness flag and a length limit. The class holds
 * no logic of its own; the default style chosen in the static constructor supplies the visuals,
 * and bindings or callers read and write these values. Nothing here derives IsEmpty from Text or
 * enforces MaxLength, so whoever changes Text must keep the other values in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Derives from Control rather than RichTextBox, so any editing behaviour comes only from what
    /// its template contains.
    /// </summary>
    public class SiCEditableHyperLinkRichTextBox : Control
    {
        /// <summary>
        /// Registered names must match the wrapper names exactly, because XAML and bindings resolve
        /// the property by that string and call GetValue/SetValue directly, bypassing the wrappers
        /// below; logic put into a setter would not run for them.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternTextBox), typeof(SiCEditableHyperLinkRichTextBox), new FrameworkPropertyMetadata(SiEStylePatternTextBox.Default));
        /// <summary>
        /// Defaults to an empty string, not null, and IsEmpty defaults to true so the two agree on
        /// a fresh instance.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(String), typeof(SiCEditableHyperLinkRichTextBox), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(String), typeof(SiCEditableHyperLinkRichTextBox), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ShowWatermarkProperty = DependencyProperty.Register("ShowWatermark", typeof(Boolean), typeof(SiCEditableHyperLinkRichTextBox), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Plain read-write flag with no coercion or change callback: setting Text does not update
        /// it, so it goes stale unless the caller sets both.
        /// </summary>
        public static readonly DependencyProperty IsEmptyProperty = DependencyProperty.Register("IsEmpty", typeof(Boolean), typeof(SiCEditableHyperLinkRichTextBox), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Defaults to 0, and negative values are accepted because no validation callback is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(Int32), typeof(SiCEditableHyperLinkRichTextBox), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButton annehmen soll.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButton annehmen soll.")]
        public SiEStylePatternTextBox StylePattern
        {
            // GetValue returns object, and the cast never sees null because the default is an enum
            // value; SetValue throws on a value of another type.
            get => (SiEStylePatternTextBox)GetValue(SiCEditableHyperLinkRichTextBox.StylePatternProperty);
            set => SetValue(SiCEditableHyperLinkRichTextBox.StylePatternProperty, value);
        }

        /// <summary>
        /// Der Text für den RichTextBox Paragraphen.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Der Text für den RichTextBox Paragraphen.")]
        public String Text { get => (String)this.GetValue(SiCEditableHyperLinkRichTextBox.TextProperty); set => this.SetValue(TextProperty, value); }

        /// <summary>
        /// Gibt zurück oder setzt das Wasserzeichen, dass angezeigt werden soll.
        /// Das Wasserzeichen wird nur angezeigt, wenn ShowWatermark und IsRichTextBoxEmpty auf True sind.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt das Wasserzeichen, dass angezeigt werden soll. Das Wasserzeichen wird nur angezeigt, wenn ShowWatermark und IsRichTextBoxEmpty auf True sind.")]
        public String Watermark { get => (String)this.GetValue(SiCEditableHyperLinkRichTextBox.WatermarkProperty); set => this.SetValue(SiCEditableHyperLinkRichTextBox.WatermarkProperty, value); }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert der angibt, ob ein Wasserzeichen angezeigt werden soll oder nicht.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert der angibt, ob ein Wasserzeichen angezeigt werden soll oder nicht.")]
        public Boolean ShowWatermark { get => (Boolean)this.GetValue(SiCEditableHyperLinkRichTextBox.ShowWatermarkProperty); set => this.SetValue(SiCEditableHyperLinkRichTextBox.ShowWatermarkProperty, value); }

        /// <summary>
        /// Gibt an, ob die RichTextBox leer ist
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob die RichTextBox leer ist.")]
        public Boolean IsEmpty { get => (Boolean)this.GetValue(SiCEditableHyperLinkRichTextBox.IsEmptyProperty); set => this.SetValue(SiCEditableHyperLinkRichTextBox.IsEmptyProperty, value); }

        /// <summary>
        /// Gibt zurück oder setzt eine Einschränkung der Textlänge
        /// Die Textlänge wird nur eingeschränkt, wenn MaxLength größer 0 ist.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt eine Einschränkung der Textlänge Die Textlänge wird nur eingeschränkt, wenn MaxLength größer 0 ist.")]
        public Int32 MaxLength { get => (Int32)this.GetValue(SiCEditableHyperLinkRichTextBox.MaxLengthProperty); set => this.SetValue(SiCEditableHyperLinkRichTextBox.MaxLengthProperty, value); }

        /// <summary>
        /// Runs once, before the type is first used, so the style key is in place before any
        /// instance exists.
        /// </summary>
        static SiCEditableHyperLinkRichTextBox()
        {
            // Without this override the control keeps Control's default style key, finds no
            // template for itself and draws nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCEditableHyperLinkRichTextBox), new FrameworkPropertyMetadata(typeof(SiCEditableHyperLinkRichTextBox)));
        }
    }
}
