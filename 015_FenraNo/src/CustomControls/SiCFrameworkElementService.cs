using System.Windows;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Service with attached properties for any framework element.
    /// </summary>
    public static class SiCFrameworkElementService
    {
        /// <summary>
        /// When <c>true</c>, a disabled look is not stacked onto elements whose container already shows it. Inherited down the tree.
        /// </summary>
        public static readonly DependencyProperty PreventVisualEnabledStackingProperty =
            DependencyProperty.RegisterAttached("PreventVisualEnabledStacking", typeof(bool), typeof(SiCFrameworkElementService),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetPreventVisualEnabledStacking(DependencyObject d, bool value) => d.SetValue(PreventVisualEnabledStackingProperty, value);

        public static bool GetPreventVisualEnabledStacking(DependencyObject d) => (bool)d.GetValue(PreventVisualEnabledStackingProperty);
    }
}
