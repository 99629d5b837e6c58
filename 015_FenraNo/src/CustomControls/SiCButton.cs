using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Button of this library: shows a content geometry and takes one of several visual patterns.
    /// </summary>
    public class SiCButton : Button
    {
        public static readonly DependencyProperty ContentGeometryProperty = DependencyProperty.Register("ContentGeometry", typeof(object), typeof(SiCButton));
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternButton), typeof(SiCButton), new FrameworkPropertyMetadata(SiEStylePatternButton.Default));
        public static readonly DependencyProperty IsContentQuadraticProperty = DependencyProperty.Register("IsContentQuadratic", typeof(bool), typeof(SiCButton), new FrameworkPropertyMetadata(true));

        static SiCButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCButton), new FrameworkPropertyMetadata(typeof(SiCButton)));
        }

        /// <summary>
        /// Gibt zurück oder setzt eine Geometry (SingleColor) oder einen DrawingBrush (MultiColor) Object, wird nur angezeigt wenn die Property Content leer ist.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        public object ContentGeometry
        {
            get { return GetValue(ContentGeometryProperty); }
            set { SetValue(ContentGeometryProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt das visuelle Pattern welches dieser Button annehmen soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        public SiEStylePatternButton StylePattern
        {
            get { return (SiEStylePatternButton)GetValue(StylePatternProperty); }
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
