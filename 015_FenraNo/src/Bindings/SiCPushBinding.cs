using System.Windows;
using System.Windows.Data;

namespace FenraNo.Bindings
{
    /// <summary>
    /// Pushes the value of a property of the element it is attached to (TargetProperty, e.g. a read-only
    /// "ActualWidth") into Value, whose binding carries it on to the source.
    /// </summary>
    public class SiCPushBinding : Freezable
    {
        public static readonly DependencyProperty TargetPropertyProperty =
            DependencyProperty.Register("TargetProperty", typeof(string), typeof(SiCPushBinding));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(SiCPushBinding),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private static readonly DependencyProperty TargetValueProperty =
            DependencyProperty.Register("TargetValue", typeof(object), typeof(SiCPushBinding),
                new PropertyMetadata(null, (d, e) => d.SetCurrentValue(ValueProperty, e.NewValue)));

        /// <summary>
        /// Path of the property of the target element.
        /// </summary>
        public string TargetProperty
        {
            get { return (string)GetValue(TargetPropertyProperty); }
            set { SetValue(TargetPropertyProperty, value); }
        }

        /// <summary>
        /// The pushed value; bind it to the source.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Follows TargetProperty of the element from now on.
        /// </summary>
        public void SetupTargetBinding(FrameworkElement targetObject)
        {
            if (targetObject == null || string.IsNullOrEmpty(TargetProperty))
                return;
            BindingOperations.SetBinding(this, TargetValueProperty, new Binding(TargetProperty) { Source = targetObject, Mode = BindingMode.OneWay });
        }

        protected override Freezable CreateInstanceCore()
        {
            return new SiCPushBinding();
        }
    }
}
