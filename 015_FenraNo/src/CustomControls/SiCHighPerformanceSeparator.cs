/*
 * Separator variant that stores its orientation and an optional effect flag as dependency
 * properties, so styles and bindings can set them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Bessere Performance für Vertical Separators.
	/// </summary>
	public class SiCHighPerformanceSeparator : Separator
    {
        static SiCHighPerformanceSeparator()
        {
            // Defaults: vertical orientation, effect off. The style key override makes WPF use the
            // style registered for this class instead of the Separator style.
            CurrentOrientationProperty = DependencyProperty.Register(nameof(CurrentOrientation), typeof(Orientation), typeof(SiCHighPerformanceSeparator), new FrameworkPropertyMetadata(Orientation.Vertical));
            WithEffectProperty = DependencyProperty.Register(nameof(WithEffect), typeof(bool), typeof(SiCHighPerformanceSeparator), new FrameworkPropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCHighPerformanceSeparator), new FrameworkPropertyMetadata(typeof(SiCHighPerformanceSeparator)));
        }

        #region Dependency Properties
        /// <summary>
        /// Wird als Dependency Property für die Eigenschaft CurrentOrientation verwendet. Dient als DependencyProperty Backing Store für CurrentOrientation.
        /// </summary>
        public static readonly DependencyProperty CurrentOrientationProperty;
        /// <summary>
        /// Gibt zurück oder setzt die Ausrichtung des Separators. Default ist Vertical.
        /// </summary>
        [Browsable(true), Category(DependencyPropertyCategory.Evvovik), Description("Gibt zurück oder setzt die Ausrichtung des Separators. Default ist Vertical.")]
        public Orientation CurrentOrientation
        {
            get { return (Orientation)GetValue(CurrentOrientationProperty); }
            // Setting this value does not change the Separator's own layout; it only stores the
            // orientation for the style to use.
            set { SetValue(CurrentOrientationProperty, value); }
        }

        /// <summary>
        /// Wird als Dependency Property für die Eigenschaft WithEffect verwendet. Dient als DependencyProperty Backing Store für WithEffect.
        /// </summary>
        public static readonly DependencyProperty WithEffectProperty;
        /// <summary>
        /// Plain switch stored as a dependency property so styles and bindings can set it; it
        /// defaults to false.
        /// </summary>
        public bool WithEffect
        {
            get { return (bool)GetValue(WithEffectProperty); }
            set { SetValue(WithEffectProperty, value); }
        }
        #endregion
    }
}
