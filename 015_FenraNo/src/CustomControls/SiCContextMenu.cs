using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Context menu of this library; its items are <see cref="SiCContextMenuItem"/>s.
    /// </summary>
    public class SiCContextMenu : ContextMenu
    {
        static SiCContextMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCContextMenu), new FrameworkPropertyMetadata(typeof(SiCContextMenu)));
        }

        protected override DependencyObject GetContainerForItemOverride() => new SiCContextMenuItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is MenuItem || item is Separator;
    }
}
