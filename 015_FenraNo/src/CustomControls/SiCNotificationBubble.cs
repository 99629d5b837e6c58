/*
 * Shows a small window that pins itself to the lower-right corner of the application's main window
 * and keeps that position as things move. The constructor takes the main window as Owner and
 * subscribes to its size, location and state changes. These events, along with the bubble's own
 * Loaded and SizeChanged, all lead to UpdatePosition. UpdatePosition reads the owner's bounds
 * through SiCWindowService.GetBounds and subtracts the bubble's size and a margin. The template's
 * close button closes the bubble. If no main window exists at construction, Owner stays null and
 * the bubble is never repositioned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    [TemplatePart(Name = PART_CloseButton, Type = typeof(Button))]
    public class SiCNotificationBubble : SiCWindow
    {
        #region Privates/Constants

        /// <summary>
        /// Name für den CloseButton-TemplatePart.
        /// </summary>
        private const string PART_CloseButton = "PART_CloseButton";

        #endregion

        #region Privates

        /// <summary>
        /// Gap kept to the owner's right and bottom edges outside the Fluent style; only Right and
        /// Bottom are read. Being static, the same gap applies to every bubble.
        /// </summary>
        public static readonly Thickness WindowMargin = new Thickness(24);

        /// <summary>
        /// Die Schließschaltfläche aus dem Template.
        /// </summary>
        private Button _closeButton;

        #endregion

        #region Abhängigkeitseigenschaften

        /// <summary>
        /// Diese Abhängigkeitseigenschaft zeigt den Text, der im Header angezeigt wird.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register("HeaderText", typeof(string), typeof(SiCNotificationBubble),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Setzt den Text, der im Header angezeigt werden soll, oder gibt diesen zurück.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Setzt den Text, der im Header angezeigt werden soll, oder gibt diesen zurück.")]
        [System.ComponentModel.Browsable(true)]
        public string HeaderText {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        /// <summary>
        /// Diese Abhängigkeitseigenschaft zeigt das Icon, dass im Header angezeigt werden soll.
        /// </summary>
        public static readonly DependencyProperty HeaderIconProperty =
            DependencyProperty.Register("HeaderIcon", typeof(ImageSource), typeof(SiCNotificationBubble),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Setzt oder gibt das Icon zurück, das im Header angezeigt werden soll.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Setzt oder gibt das Icon zurück, das im Header angezeigt werden soll.")]
        [System.ComponentModel.Browsable(true)]
        public ImageSource HeaderIcon {
            get => (ImageSource)GetValue(HeaderIconProperty);
            set => SetValue(HeaderIconProperty, value);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gibt die ID der SiCNotificationBubble.
        /// </summary>
        public string Id { get; set; }

        #endregion
        
        /// <summary>
        /// Points the default style key at this type, so the theme style and template defined for
        /// the bubble are used instead of those of the base window class.
        /// </summary>
        static SiCNotificationBubble() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCNotificationBubble),
                                                     new FrameworkPropertyMetadata(typeof(SiCNotificationBubble)));
        }

        /// <summary>
        /// Content and HeaderText get placeholder values as local values, so a caller replaces them
        /// by setting them after construction. Owner is fixed here, at construction time. A bubble
        /// created before the main window is assigned, or with no Application object, receives no
        /// owner events and stays wherever the window system puts it.
        /// </summary>
        public SiCNotificationBubble()
        {
            Content = "Content";
            HeaderText = "Header";

            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;

            Owner = Application.Current?.MainWindow;

            if (Owner != null) {
                var owner = Owner;
                owner.SizeChanged += OnOwnerSizeChanged;
                owner.LocationChanged += OnOwnerLocationChanged;
                owner.StateChanged += OnOwnerWindowStateChanged;
                Closed += (s, args) => {
                    owner.SizeChanged -= OnOwnerSizeChanged;
                    owner.LocationChanged -= OnOwnerLocationChanged;
                    owner.StateChanged -= OnOwnerWindowStateChanged;
                };
            }
        }

        
        /// <summary>
        /// Each of these virtual handlers only re-runs UpdatePosition; an override that skips the
        /// base call removes that trigger for recalculation.
        /// </summary>
        protected virtual void OnLoaded(object sender, RoutedEventArgs e) {
            UpdatePosition();
        }

        protected virtual void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            UpdatePosition();
        }

        protected virtual void OnOwnerLocationChanged(object sender, EventArgs e) {
            UpdatePosition();
        }

        protected virtual void OnOwnerSizeChanged(object sender, SizeChangedEventArgs e) {
            UpdatePosition();
        }

        protected virtual void OnOwnerWindowStateChanged(object sender, EventArgs e) {
            UpdatePosition();
        }

        /// <summary>
        /// Verwendet die Template-Abfrage, um das Klickereignis der Schließschaltfläche zu abonnieren.
        /// </summary>
        public override void OnApplyTemplate() {
            // The base call must come first so the template is built before its parts are looked
            // up. A missing part, or one that isn't a Button, gives null, and the bubble then has
            // no built-in way to close by click.
            base.OnApplyTemplate();
            _closeButton = GetTemplateChild(PART_CloseButton) as Button;
            if (_closeButton != null) {
                _closeButton.Click += _closeButton_Click;
            }
        }

        /// <summary>
        /// Places the bubble's bottom-right corner inside the owner's bottom-right corner, offset
        /// by the margin. Example outside Fluent: owner bounds Left 100, Top 50, Width 800, Height
        /// 600 and a bubble of 300 by 120 give Left = 100 + 800 - 300 - 24 = 576 and Top = 50 + 600
        /// - 120 - 24 = 506. Without an owner nothing changes.
        /// </summary>
        private void UpdatePosition()
        {
            if (Owner != null) {
                // Before the first layout pass ActualWidth and ActualHeight are 0, so GetSizeValue
                // falls back to the requested Width and Height.
                var myWidth = GetSizeValue(ActualWidth, Width);
                var myHeight = GetSizeValue(ActualHeight, Height);

                var ownerBounds = SiCWindowService.GetBounds(Owner);

                // In the Fluent style the same sizes give Left = 100 + 800 - 300 - 15 = 585 and
                // Top = 50 + 600 - 120 - 15 - 44 = 471. The extra 44 is subtracted from Top only.
                if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent) {
                    //Bei Events hat diese Lösung immer funktioniert; beim ersten Aufruf scheint aber was nicht zu stimmen. 
                    //Für den ersten Aufruf muss die Anzeige noch mal aktualisiert werden mit zusätzlichen Abständen; ich hab aber leider nichts gefunden woren man das fest macht, dass es der erste Aufruf ist.
                    //workaround: die beiden Abstände führen dazu, dass es am Anfang richtig gesetzt wird und sich dann auch beim Größe-ändern der Form richtig neu berechnet und nicht aus dem Fenster rutscht
                    var margin1 = 15;

                    Left = ownerBounds.Left + ownerBounds.Width - myWidth - margin1;
                    Top = ownerBounds.Top + ownerBounds.Height - myHeight - margin1 - 44;
                }
                else {
                    Left = ownerBounds.Left + ownerBounds.Width - myWidth - WindowMargin.Right;
                    Top = ownerBounds.Top + ownerBounds.Height - myHeight - WindowMargin.Bottom;
                }
            }
        }

        private void _closeButton_Click(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// Picks the measured size, falls back to the requested size when the measured one is 0,
        /// and turns an unset size (NaN) into 0. Examples: actual 280 gives 280 whatever the
        /// request; actual 0 with Width 300 gives 300; actual 0 with Width NaN gives 0, which puts
        /// the bubble's top-left corner at the margin point.
        /// </summary>
        private double GetSizeValue(double actualSize, double size) {
            var rt = actualSize;
            if (rt == 0) {
                rt = size;
            }
            if (double.IsNaN(rt)) {
                rt = 0;
            }
            return rt;
        }
    }
}
