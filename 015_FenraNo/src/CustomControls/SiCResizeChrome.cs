/*
 * Declares a templatable control with no logic of its own. It holds the element to resize and
 * three resize-mode settings as dependency properties, with the same defaults as the resizable
 * content control. It also points its default style key at its own type, so its look comes from
 * the style found for that key. Nothing in this class reads these properties; only what binds to
 * them uses them.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    public class SiCResizeChrome : Control
    {
        public SiCResizeChrome()
        {

        }


        /// <summary>
        /// Registered in a field initializer. C# runs static field initializers before the body of
        /// the static constructor below.
        /// </summary>
        public static readonly DependencyProperty ElementToResizeProperty =
            DependencyProperty.Register("ElementToResize", typeof(FrameworkElement),
                typeof(SiCResizeChrome), new FrameworkPropertyMetadata(default(FrameworkElement)));

        /// <summary>
        /// These three fields are readonly and have no initializer, so they can only be assigned in
        /// the static constructor, which registers them.
        /// </summary>
        public static readonly DependencyProperty HorizontalResizeModesProperty;
        public static readonly DependencyProperty VerticalResizeModesProperty;
        public static readonly DependencyProperty DiagonalResizeModesProperty;


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("MyDescription")]
        public FrameworkElement ElementToResize
        {
            get { return (FrameworkElement)GetValue(ElementToResizeProperty); }
            set { SetValue(ElementToResizeProperty, value); }
        }


        public SiEHorizontalResizeModes HorizontalResizeModes
        {
            get { return (SiEHorizontalResizeModes)GetValue(HorizontalResizeModesProperty); }
            set { SetValue(HorizontalResizeModesProperty, value); }
        }

        public SiEVerticalResizeModes VerticalResizeModes
        {
            get { return (SiEVerticalResizeModes)GetValue(VerticalResizeModesProperty); }
            set { SetValue(VerticalResizeModesProperty, value); }
        }

        public SiEDiagonalResizeModes DiagonalResizeModes
        {
            get { return (SiEDiagonalResizeModes)GetValue(DiagonalResizeModesProperty); }
            set { SetValue(DiagonalResizeModesProperty, value); }
        }


        /// <summary>
        /// Runs once per AppDomain, before any instance exists or any static member is used, so
        /// every property is registered before a SiCResizeChrome is created.
        /// </summary>
        static SiCResizeChrome()
        {

            HorizontalResizeModesProperty = DependencyProperty.Register
                ("HorizontalResizeModes", typeof(SiEHorizontalResizeModes), typeof(SiCResizeChrome),
                new FrameworkPropertyMetadata(SiEHorizontalResizeModes.Right));

            VerticalResizeModesProperty = DependencyProperty.Register
               ("VerticalResizeModes", typeof(SiEVerticalResizeModes), typeof(SiCResizeChrome),
               new FrameworkPropertyMetadata(SiEVerticalResizeModes.Bottom));

            DiagonalResizeModesProperty = DependencyProperty.Register
              ("DiagonalResizeModes", typeof(SiEDiagonalResizeModes), typeof(SiCResizeChrome),
              new FrameworkPropertyMetadata(SiEDiagonalResizeModes.BottomRight));


            // Without this override the control would use the Control base type's style key and
            // not pick up a style made for this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCResizeChrome),
                         new FrameworkPropertyMetadata(typeof(SiCResizeChrome)));
        }
    }
}
