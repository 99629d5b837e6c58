using System.Windows;

namespace FenraNo
{
    /// <summary>
    /// Called for each child while SiCVisualTreeTools walks a visual tree; set skipChildren to leave out the child's subtree.
    /// </summary>
    public delegate void SiCEnumElementHandler<TParam>(DependencyObject parent, DependencyObject child, TParam parameter, ref bool skipChildren);
}
