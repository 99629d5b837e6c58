/*
 * Defines a Button subclass that carries image, geometry and text values plus two flags as
 * dependency properties. None of these properties has a change callback, so this class only stores
 * their values for styles, templates or other code to read. While the button is loaded, it listens
 * to the static CultureChanged event of SiCLanguageManager and re-reads the binding on Text each
 * time, so a localized string is pulled again. The event is static, so it is subscribed in Loaded
 * and removed in Unloaded: a handler left behind would keep the button referenced and keep
 * refreshing it after it has left the visual tree.
 */
using FenraNo.Manager;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FenraNo
{
    /// <summary>
    /// Button ähnliches Steuerelement das zusätzlich ein Bild darstellen kann.
    /// </summary>
    public class SiCImageButton : Button
    {
        #region Public Static Fields


        /// <summary>
        /// Typed as object with no validation, so nothing in this class checks which of the
        /// documented kinds, such as a brush, image source or color, is actually set.
        /// </summary>
        public static readonly DependencyProperty ImageOrBrushProperty = DependencyProperty.Register(
                                                                                                     "ImageOrBrush",
                                                                                                     typeof(object),
                                                                                                     typeof(SiCImageButton),
                                                                                                     new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty GeometryProperty =
        DependencyProperty.Register("Geometry",
                                     typeof(object),
                                     typeof(SiCImageButton),
                                     new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
                                                                                             typeof(string),
                                                                                             typeof(SiCImageButton),
                                                                                             new FrameworkPropertyMetadata(null));

        /// <summary>
        /// HighlightAfterClick and IsSubStep default to false, and nothing in this class reacts
        /// when they change.
        /// </summary>
        public static readonly DependencyProperty HighlightAfterClickProperty = DependencyProperty.Register("HighlightAfterClick",
                                                                                                           typeof(bool),
                                                                                                           typeof(SiCImageButton),
                                                                                                           new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsSubStepProperty = DependencyProperty.Register("IsSubStep",
                                                                                                  typeof(bool),
                                                                                                  typeof(SiCImageButton),
                                                                                                  new FrameworkPropertyMetadata(false));
        #endregion Public Static Fields

        /// <summary>
        /// Hooking Loaded and Unloaded here ties each instance's culture subscription to the time
        /// it spends in a visual tree rather than to its whole object lifetime.
        /// </summary>
        public SiCImageButton()
            : base()
        {
            Loaded += SiCImageButton_Loaded;
            Unloaded += SiCImageButton_Unloaded;
        }

        static SiCImageButton()
        {
            // Makes WPF look up a default style keyed by SiCImageButton instead of reusing the
            // Button style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCImageButton),
                    new FrameworkPropertyMetadata(typeof(SiCImageButton)));
        }

        private void SiCImageButton_Loaded(object sender, RoutedEventArgs e)
        {
            SiCLanguageManager.CultureChanged += SiCLanguageManager_CultureChanged;
        }

        private void SiCImageButton_Unloaded(object sender, RoutedEventArgs e)
        {
            SiCLanguageManager.CultureChanged -= SiCLanguageManager_CultureChanged;
        }

        private void SiCLanguageManager_CultureChanged(object sender, CultureChangeEventArgs e)
        {
            // Only a Text that is set through a binding can be refreshed; a literal Text has no
            // binding expression, so the result is null and the text stays as it is.
            var textExpression = BindingOperations.GetBindingExpression(this, TextProperty);
            if (textExpression != null)
            {
                // Forces the binding to read its source again, for example a converter or source
                // that returns the string for the new culture, without the source having to raise
                // a change notification.
                textExpression.UpdateTarget();
            }
        }

        #region Attached Properties Ersatz

        #region Public Properties

        /// <summary>
        /// Kann ein Brush, ImageSource, Visual(ContainerVisual), Color, ein Color-String, ein Path, ein DrawingBrush oder null sein.
        /// </summary>
        [DefaultValue(null)]
        [Description("Kann ein Brush, ImageSource, Color, Visual, Color oder Color-String sein.")]
        public object ImageOrBrush
        {
            get { return (object)GetValue(ImageOrBrushProperty); }
            set { SetValue(ImageOrBrushProperty, value); }
        }

        /// <summary>
        ///  Ein Flat Icon (Einfarbig: Path oder mehrfarbig: DrawingBrush) zur Anzeige als Bild im Button
        /// </summary>
        [DefaultValue(null)]
        [Description("Ein Flat Icon (Einfarbig: Path oder mehrfarbig: DrawingBrush) zur Anzeige als Bild im Button")]
        public object Geometry
        {
            get { return (object)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        [DefaultValue(null)]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        [Browsable(true), Category("Evvovik"), Description("MyDescription")]
        public bool HighlightAfterClick
        {
            get { return (bool)GetValue(HighlightAfterClickProperty); }
            set { SetValue(HighlightAfterClickProperty, value); }
        }

        [Browsable(true),Category("Evvovik"), Description("Steuert ob das Button ein SubStep ist")]
        public bool IsSubStep
        {
            get { return (bool)GetValue(IsSubStepProperty); }
            set { SetValue(IsSubStepProperty, value); }
        }
        #endregion Public Properties

        #endregion Attached Properties Ersatz
    }
}
