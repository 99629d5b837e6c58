using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FenraNo.Animation;

namespace FenraNo
{
    /// <summary>
    /// Baseclass for Evvovik's Wheel and DoubleWheel. Builds a Scene (SiCSceneControl) which does drawing
    /// and animating.
    /// </summary>
    public class SiCSpinningWheel : Control
    {
        private static Dictionary<Uri, BitmapImage> _cachedImages = new Dictionary<Uri, BitmapImage>();
        private static object _cachedImagesLock = new object();

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft WheelSize an.
        /// </summary>
        public static readonly DependencyProperty WheelSizeProperty;

        /// <summary>
        /// Gibt den Identifizierer für die Abhängigkeitseigenschaft FrameUris an.
        /// </summary>
        public static readonly DependencyProperty FrameUrisProperty;

        /// <summary>
        /// Initializes the <see cref="SiCSpinningWheel"/> class.
        /// </summary>
        static SiCSpinningWheel()
        {
            WheelSizeProperty = DependencyProperty.Register("WheelSize", typeof(SiESpinningWheelSize), typeof(SiCSpinningWheel), new FrameworkPropertyMetadata(SiESpinningWheelSize.Default));
            FrameUrisProperty = DependencyProperty.Register("FrameUris", typeof(List<Uri>), typeof(SiCSpinningWheel), new FrameworkPropertyMetadata(null));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCSpinningWheel), new FrameworkPropertyMetadata(typeof(SiCSpinningWheel)));
        }

        /// <summary>
        /// Größe des SpinningWheel
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Größe des SpinningWheel")]
        public SiESpinningWheelSize WheelSize
        {
            get
            {
                return (SiESpinningWheelSize)GetValue(WheelSizeProperty);
            }

            set
            {
                SetValue(WheelSizeProperty, value);
            }
        }

        /// <summary>
        /// Legt die URIs der Bilder fest, die vom SpinningWheel angezeigt werden sollen.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Legt die URIs der Bilder fest, die vom SpinningWheel angezeigt werden sollen.")]
        public List<Uri> FrameUris
        {
            get
            {
                return (List<Uri>)GetValue(FrameUrisProperty);
            }

            set
            {
                SetValue(FrameUrisProperty, value);
            }
        }

        /// <summary>
        /// Wenn implementiert wird in abgeleiteten Klassen wenn das Template angesprungen wird.
        /// In der Implementierung kommt von der abgeleiteten Klasse die Information der Bilderreihenfolge.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var spinningWheel = this.Template.FindName("PART_SceneControl", this) as SiCSceneControl;

            if (spinningWheel != null)
            {
                var sceneImages = new List<BitmapImage>();

                if (this.FrameUris != null)
                {
                    // SiCSceneControl freezed language, so we have to reconstruct new BitmapImages
                    foreach (var uri in this.FrameUris)
                    {
                        BitmapImage image;

                        lock (_cachedImagesLock)
                        {
                            if (!_cachedImages.TryGetValue(uri, out image))
                            {
                                image = new BitmapImage(uri);
                                image.Freeze();
                                _cachedImages.Add(uri, image);
                            }
                        }

                        sceneImages.Add(image);
                    }
                }

                var sceneFrames = new SiCSceneFrames()
                {
                    Frames = sceneImages
                };

                spinningWheel.SiCSceneImages = sceneFrames;
            }
        }
    }
}
