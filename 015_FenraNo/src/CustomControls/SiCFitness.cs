/*
 * Shows a level bar. Value, read as a percentage, sets the width of the template's
 * PART_ValueRectangle relative to the control's ActualWidth, and State is derived from Value in
 * three bands. The Value change callback sets State and resizes the rectangle, and SizeChanged
 * resizes it too. The rectangle is looked up on Loaded, so until then the width updates do
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace FenraNo.CustomControls
{
    [TemplatePart(Name = TemplatePartNameValueRectangle, Type = typeof(Rectangle))]
    public class SiCFitness : Control
    {
        #region Members

        private const string TemplatePartNameValueRectangle = "PART_ValueRectangle";

        /// <summary>
        /// Null until OnLoaded finds the part; UpdateValueRectangle skips its work while it is
        /// null.
        /// </summary>
        private Rectangle _valueRectangle;

        #endregion

        #region Registrations

        /// <summary>
        /// The default Good matches the default Value of 100, which is above 50. State can be set
        /// directly, but the next change of Value overwrites it.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register(nameof(State), typeof(SiEFitnessState), typeof(SiCFitness),
                new FrameworkPropertyMetadata(SiEFitnessState.Good));

        /// <summary>
        /// No coercion is registered, so values outside 0 to 100 pass through and
        /// UpdateValueRectangle scales them as given.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value),
            typeof(double), typeof(SiCFitness),
            new FrameworkPropertyMetadata(100.0, OnValueChanged));

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            nameof(CornerRadius), typeof(double), typeof(SiCFitness), new FrameworkPropertyMetadata(0.0));

        #endregion

        #region Constructor

        static SiCFitness()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCFitness),
                new FrameworkPropertyMetadata(typeof(SiCFitness)));
        }

        public SiCFitness()
        {
            // Subscribed once per instance; the SizeChanged lambda keeps the bar proportional when
            // the control is resized.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            SizeChanged += (s, e) => UpdateValueRectangle();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     State des Controls
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("State des Controls")]
        public SiEFitnessState State
        {
            get => (SiEFitnessState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public enum SiEFitnessState
        {
            Good,
            Ok,
            Bad
        }

        /// <summary>
        ///     Der Wert für das Control
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Der Wert für das Control")]
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Bands: above 50 is Good, above 20 up to 50 is Ok, and 20 or less is Bad. So 50 gives Ok,
        /// 50.1 gives Good and 20 gives Bad; NaN fails both comparisons and gives Bad.
        /// </summary>
        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SiCFitness control = sender as SiCFitness;

            if (control == null)
            {
                return;
            }

            if (control.Value > 50)
            {
                control.State = SiEFitnessState.Good;
            }
            else if (control.Value > 20)
            {
                control.State = SiEFitnessState.Ok;
            }
            else
            {
                control.State = SiEFitnessState.Bad;
            }

            control.UpdateValueRectangle();
        }

        /// <summary>
        ///     CornerRadius für die Rectangles
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("CornerRadius für die Rectangles")]
        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        #endregion

        #region Methods

        public void UpdateValueRectangle()
        {
            if (_valueRectangle != null)
            {
                // Width is Value percent of ActualWidth, so a Value of 40 on a control 200 units
                // wide gives 80.
                _valueRectangle.Width = Value / 100.0 * ActualWidth;
            }
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Removes both lifetime handlers; the SizeChanged lambda stays attached.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Looked up by name after load, when the template has been applied.
            _valueRectangle = GetTemplateChild(TemplatePartNameValueRectangle) as Rectangle;

            UpdateValueRectangle();
        }
        #endregion
    }
}
