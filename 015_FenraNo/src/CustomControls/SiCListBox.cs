using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// List box of this library; its items are <see cref="SiCListBoxItem"/>s.
    /// </summary>
    public class SiCListBox : ListBox
    {
        /// <summary>
        /// When <c>true</c>, a right click on an item acts like a click on its main button. Inherited by the items.
        /// </summary>
        public static readonly DependencyProperty IsRightClickEnabledProperty =
            DependencyProperty.RegisterAttached("IsRightClickEnabled", typeof(bool), typeof(SiCListBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        static SiCListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCListBox), new FrameworkPropertyMetadata(typeof(SiCListBox)));
        }

        public static void SetIsRightClickEnabled(DependencyObject d, bool value) => d.SetValue(IsRightClickEnabledProperty, value);

        public static bool GetIsRightClickEnabled(DependencyObject d) => (bool)d.GetValue(IsRightClickEnabledProperty);

        protected override DependencyObject GetContainerForItemOverride() => new SiCListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is SiCListBoxItem;
    }
}
