/*
 * Extends the standard progress bar with three bindable values for its look: a style pattern, a
 * caption in ContentText and a flag for whether a surrounding element is selected. The class only
 * stores these values; nothing here reads them, and all progress logic belongs to the base
 * ProgressBar. The static constructor points the default style key at this type, so the theme
 * style and template defined for it replace the base one.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    public class SiCProgressBar : ProgressBar
    {
        public SiCProgressBar() { }

        /// <summary>
        /// Defaults to SiEStylePatternProgressBar.Default when not set.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty =
            DependencyProperty.Register("StylePattern", typeof(SiEStylePatternProgressBar), typeof(SiCProgressBar),
                new FrameworkPropertyMetadata(SiEStylePatternProgressBar.Default));

        /// <summary>
        /// Gibt das visuelle Pattern (visueller Stil auch Erscheinungsbild genannt) welches die ProgressBar annehmen soll zurück oder setzt es.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt das visuelle Pattern welches diese SiCProgressBar annehmen soll.")]
        [System.ComponentModel.Browsable(true)]
        public SiEStylePatternProgressBar StylePattern {
            get => (SiEStylePatternProgressBar) GetValue(StylePatternProperty);
            set => SetValue(StylePatternProperty, value);
        }

        /// <summary>
        /// Dependency Property für den darzustellende Text
        /// </summary>
        public static readonly DependencyProperty ContentTextProperty =
            DependencyProperty.Register("ContentText", typeof(string), typeof(SiCProgressBar),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gibt einen Wert zurück, der den anzuzeigenden Text bestimmt bzw. setzt diesen falls gewünscht.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Text, der an der SiCProgressBar dargestellt werden soll. ")]
        [System.ComponentModel.Browsable(true)]
        public string ContentText {
            // Null by default, so no caption is supplied unless set.
            get => (string)GetValue(ContentTextProperty);
            set => SetValue(ContentTextProperty, value);
        }

        /// <summary>
        /// IsUnderlyingElementSelected
        /// </summary>
        public static readonly DependencyProperty IsUnderlyingElementSelectedProperty =
            DependencyProperty.Register("IsUnderlyingElementSelected", typeof(bool), typeof(SiCProgressBar),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// IsUnderlyingElementSelected
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Über diese Property kann reagiert werden, wenn das umliegende Element selektiert ist.")]
        [System.ComponentModel.Browsable(true)]
        public bool IsUnderlyingElementSelected {
            // False by default and never changed by this class; the value changes only when set or
            // bound from outside.
            get => (bool) GetValue(IsUnderlyingElementSelectedProperty);
            set => SetValue(IsUnderlyingElementSelectedProperty, value);
        }

        static SiCProgressBar() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCProgressBar),
                new FrameworkPropertyMetadata(typeof(SiCProgressBar)));
        }
    }
}
