using System.Windows;

namespace FenraNo
{
    /// <summary>
    /// Large Buttons (150x160 Templates) vom SiCScrollViewer.
    /// </summary>
    public class SiCScrollViewerButtonHuge : SiCScrollViewerButtonBase
    {
        /// <summary>
        /// Initializes the <see cref="SiCScrollViewerButtonHuge"/> class.
        /// </summary>
        static SiCScrollViewerButtonHuge()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCScrollViewerButtonHuge), new FrameworkPropertyMetadata(typeof(SiCScrollViewerButtonHuge)));
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SiCScrollViewerButtonHuge"/> Klasse.
        /// </summary>
        public SiCScrollViewerButtonHuge(): base()
        {
        }
    }
}
