/*
 * Declares a control with no members of its own, whose look comes from its default style.
 */
using System.Windows.Controls;
using System.Windows;

namespace FenraNo.CustomControls.ToothSelector.Controls
{
    public class SiCToothSelector : Control
    {
        #region Construction

        static SiCToothSelector()
        {
            // Keys the default style to this type so WPF applies the SiCToothSelector style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCToothSelector), new FrameworkPropertyMetadata(typeof(SiCToothSelector)));
        }
        #endregion
    }
}
