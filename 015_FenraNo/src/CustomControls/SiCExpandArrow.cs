/*
 * Declares a templated arrow control whose only input is a direction; the default style chosen in
 * the static constructor draws it.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    public class SiCExpandArrow : Control
    {
        /// <summary>
        /// Has no change callback, so the template must react to the direction itself.
        /// </summary>
        public static readonly DependencyProperty ArrowDirectionProperty = DependencyProperty.Register("ArrowDirection", typeof(SiEConnectorDirection), typeof(SiCExpandArrow), new FrameworkPropertyMetadata(SiEConnectorDirection.None));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, in welche Richtung der Pfeil zeigen soll.")]
        public SiEConnectorDirection ArrowDirection { get => (SiEConnectorDirection)GetValue(ArrowDirectionProperty); set => SetValue(ArrowDirectionProperty, value); }

        static SiCExpandArrow()
        {
            // Without this override the control keeps Control's style key and shows no template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCExpandArrow), new FrameworkPropertyMetadata(typeof(SiCExpandArrow)));
        }
    }
}
