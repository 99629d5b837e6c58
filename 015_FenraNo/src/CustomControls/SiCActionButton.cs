/*
 * A button derived from SiCButton that adds one bindable flag, HasDynamicWidth, which defaults to
 * false, and gives the control its own default style key.
 */
using System.Windows;

namespace FenraNo.CustomControls
{
    public class SiCActionButton : SiCButton
    {
        #region Properties

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Ob der Button eine Dynamic Width hat.")]
        public bool HasDynamicWidth
        {
            get => (bool) GetValue(HasDynamicWidthProperty);
            set => SetValue(HasDynamicWidthProperty, value);
        }

        #endregion

        #region Registrations

        public static readonly DependencyProperty HasDynamicWidthProperty = DependencyProperty.Register(
            nameof(HasDynamicWidth), typeof(bool), typeof(SiCActionButton),
            new FrameworkPropertyMetadata(false));

        #endregion
        
        static SiCActionButton()
        {
            // Without this override the control keeps its inherited style key, and a theme style
            // keyed to SiCActionButton would not be picked up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCActionButton), new FrameworkPropertyMetadata(typeof(SiCActionButton)));
        }
    }
}
