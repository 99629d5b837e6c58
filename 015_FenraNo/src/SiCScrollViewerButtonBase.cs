using System.Windows;
using System.Windows.Controls.Primitives;

namespace FenraNo
{
    /// <summary>
    /// Basis-Klasse für die Buttons des SiCScrollViewers.
    /// </summary>
    public abstract class SiCScrollViewerButtonBase : RepeatButton
    {
        /// <summary>
        /// Richtungen der Scroll-Buttons.
        /// </summary>
        public enum SiEButtonDirections
        {
            /// <summary>
            /// Richtung 'left'.
            /// </summary>
            Left,

            /// <summary>
            /// Richtung 'right'.
            /// </summary>
            Right
        }

        /// <summary>
        /// Identifiziert die ButtonDirection-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty ButtonDirectionProperty = DependencyProperty.Register("ButtonDirection", typeof(SiEButtonDirections), typeof(SiCScrollViewerButtonBase), new FrameworkPropertyMetadata(SiEButtonDirections.Left));

        /// <summary>
        /// Ruft die Buttonrichtung ab oder legt diese fest.
        /// </summary>
        public SiEButtonDirections ButtonDirection
        {
            get { return (SiEButtonDirections)GetValue(ButtonDirectionProperty); }
            set { SetValue(ButtonDirectionProperty, value); }
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SiCScrollViewerButtonBase"/> class.
        /// </summary>
        protected SiCScrollViewerButtonBase()
        {
        }
    }
}
