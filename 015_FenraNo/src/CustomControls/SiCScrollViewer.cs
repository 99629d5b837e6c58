/*
 * Extends ScrollViewer with extra dependency properties and two event hooks. On each scroll change
 * it records whether the vertical offset has reached the end in IsScrolledToEnd. When
 * UseVerticalVisibilityThreshold is on, it swallows mouse-wheel input as long as the scrollable
 * height is at or below a fixed threshold. The remaining properties are only declared and
 * registered. This class never reads them, so they take effect only through whatever binds to
 * them. A static constructor maps the default style key to this type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    public class SiCScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Compared directly with ScrollableHeight, in the same device-independent units. It is
        /// static and shared by all instances.
        /// </summary>
        private static int _verticalVisibilityThreshold = 11;

        /// <summary>
        /// This and the next two flags are never read by this class; their only effect is through
        /// bindings.
        /// </summary>
        public static readonly DependencyProperty IsScrollerOverContentProperty =
            DependencyProperty.Register("IsScrollerOverContent", typeof(bool)
                , typeof(SiCScrollViewer), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IsVisibleOnMouseOverProperty =
            DependencyProperty.Register("IsVisibleOnMouseOver", typeof(bool)
                , typeof(SiCScrollViewer), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IsScrollbarVisibleOnMouseOverProperty =
            DependencyProperty.Register("IsScrollbarVisibleOnMouseOver", typeof(bool)
                , typeof(SiCScrollViewer), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Registered without metadata, so both padding properties default to a Thickness of all
        /// zeros.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarPaddingProperty =
            DependencyProperty.Register("HorizontalScrollBarPadding", typeof(Thickness),
                typeof(SiCScrollViewer));

        public static readonly DependencyProperty VerticalScrollBarPaddingProperty =
            DependencyProperty.Register("VerticalScrollBarPadding", typeof(Thickness),
                typeof(SiCScrollViewer));

        /// <summary>
        /// Publicly settable, but every ScrollChanged overwrites it with the computed value.
        /// </summary>
        public static readonly DependencyProperty IsScrolledToEndProperty =
            DependencyProperty.Register("IsScrolledToEnd", typeof(bool)
                , typeof(SiCScrollViewer), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty UseVerticalVisibilityThresholdProperty =
           DependencyProperty.Register("UseVerticalVisibilityThreshold", typeof(bool)
               , typeof(SiCScrollViewer), new FrameworkPropertyMetadata(false));


        #region Public properties
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob die Scroller über den Content angezeigt werden"
            + " Trueoder ob sie sich ihren eigenen Platz nehmen"
            + " False." +
            " Default ist true.")]
        public bool IsScrollerOverContent
        {
            get
            {
                return (bool)GetValue(IsScrollerOverContentProperty);
            }
            set
            {
                SetValue(IsScrollerOverContentProperty, value);
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt,"
            + " ob die Scroller "
            + "erst angezeigt werden, wenn man mit "
            + "die Maus auf dem SiCScrollViewer liegt (IsMouseOver)."
            + " Default ist true.")]
        public bool IsVisibleOnMouseOver
        {
            get
            {
                return (bool)GetValue(IsVisibleOnMouseOverProperty);
            }
            set
            {
                SetValue(IsVisibleOnMouseOverProperty, value);
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück ob der Mauszeiger über dem ScollViewer liegt (IsScrollbarVisibleOnMouseOver)."
            + " Default ist false.")]
        public bool IsScrollbarVisibleOnMouseOver
        {
            get
            {
                return (bool)GetValue(IsScrollbarVisibleOnMouseOverProperty);
            }
            set
            {
                SetValue(IsScrollbarVisibleOnMouseOverProperty, value);
            }
        }


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt den Abstand der horizontalen Scrollleiste an.")]
        public Thickness HorizontalScrollBarPadding
        {
            get { return (Thickness)GetValue(HorizontalScrollBarPaddingProperty); }
            set { SetValue(HorizontalScrollBarPaddingProperty, value); }
        }


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt den Abstand der vertikalen Scrollleiste an.")]
        public Thickness VerticalScrollBarPadding
        {
            get { return (Thickness)GetValue(VerticalScrollBarPaddingProperty); }
            set { SetValue(VerticalScrollBarPaddingProperty, value); }
        }


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob sich der ScrollViewer am Ende des scrollbaren Bereichs befindet.")]
        public bool IsScrolledToEnd
        {
            get
            {
                return (bool)GetValue(IsScrolledToEndProperty);
            }
            set
            {
                SetValue(IsScrolledToEndProperty, value);
            }
        }



        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob der ScrollViewer erst angezeigt werden soll, nachdem ein bestimmter Schwellenwert an vertikal scrollbarem Inhalt überschritten wird.")]
        public bool UseVerticalVisibilityThreshold
        {
            get
            {
                return (bool)GetValue(UseVerticalVisibilityThresholdProperty);
            }
            set
            {
                SetValue(UseVerticalVisibilityThresholdProperty, value);
            }
        }

        #endregion Public properties


        /// <summary>
        /// Makes the control look for a style keyed by SiCScrollViewer and not reuse the plain
        /// ScrollViewer style.
        /// </summary>
        static SiCScrollViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCScrollViewer),
                         new FrameworkPropertyMetadata(typeof(SiCScrollViewer)));
        }

        /// <summary>
        /// Both handlers are attached to this instance itself, so inside them sender is always this
        /// control.
        /// </summary>
        public SiCScrollViewer()
        {
            this.ScrollChanged += OnScrollChanged;
            this.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // True whenever the offset reaches ScrollableHeight. With content that fits, both are
            // 0, so the flag is true. It reflects only the vertical axis.
            this.IsScrolledToEnd = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight ? true : false;
        }

        /// <summary>
        /// Only the preview (tunnelling) wheel event is handled here. In WPF, marking it handled
        /// also marks the paired bubbling MouseWheel as handled. The ScrollViewer's own wheel
        /// scrolling then does not run for that event.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Example: with the threshold on and ScrollableHeight 8, 8 <= 11, so the wheel event
            // is swallowed. With ScrollableHeight 40 the wheel scrolls as usual.
            if(((SiCScrollViewer)sender)?.UseVerticalVisibilityThreshold == true && ScrollableHeight <= _verticalVisibilityThreshold)
            {
                // The event also stops here for elements outside this viewer, unless they listen
                // for handled events.
                e.Handled = true;
            }
        }
    }
}
