using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Check box of this library with visual patterns.
    /// </summary>
    public class SiCCheckBox : CheckBox
    {
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternCheckBox), typeof(SiCCheckBox), new FrameworkPropertyMetadata(SiEStylePatternCheckBox.Default));
        public static readonly DependencyProperty IsContentQuadraticProperty = DependencyProperty.Register("IsContentQuadratic", typeof(bool), typeof(SiCCheckBox), new FrameworkPropertyMetadata(false));

        static SiCCheckBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCCheckBox), new FrameworkPropertyMetadata(typeof(SiCCheckBox)));
        }

        /// <summary>
        /// Gibt zurück oder setzt das visuelle Pattern welches diese CheckBox annehmen soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        public SiEStylePatternCheckBox StylePattern
        {
            get { return (SiEStylePatternCheckBox)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        public bool IsContentQuadratic
        {
            get { return (bool)GetValue(IsContentQuadraticProperty); }
            set { SetValue(IsContentQuadraticProperty, value); }
        }
    }
}
