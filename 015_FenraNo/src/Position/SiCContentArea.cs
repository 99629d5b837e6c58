/*
 * Lets a XAML author flag one element inside a visual subtree as the part whose content counts,
 * and measures that part's content bounds in the coordinates of another visual.
 * GetVisualContentBounds walks the descendants of source and takes the first flagged one it meets,
 * falling back to source itself. It gets that visual's content bounds from
 * SiCWpfTools.GetContentBounds and maps them into target, which defaults to source.
 */
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Position
{
    public static class SiCContentArea
    {
        /// <summary>
        /// Attached flag that defaults to false. GetVisualContentBounds reads it on each descendant
        /// of the source.
        /// </summary>
        public static readonly DependencyProperty IsVisualContentAreaProperty =
        DependencyProperty.RegisterAttached("IsVisualContentArea", typeof(bool), typeof(SiCContentArea),
                                            new FrameworkPropertyMetadata(false));

        public static bool GetIsVisualContentArea(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsVisualContentAreaProperty);
        }

        public static void SetIsVisualContentArea(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVisualContentAreaProperty, value);
        }

        public static Rect GetVisualContentBounds(Visual source, Visual target)
        {
            Visual visual = source;
            // The first flagged element in the enumeration order of GetChildrenRecursive wins, and
            // the search stops there. If no element is flagged, source is measured.
            foreach (DependencyObject current in SiCVisualTreeTools.GetChildrenRecursive(source))
            {
                if (GetIsVisualContentArea(current))
                {
                    visual = (current as Visual);
                    break;
                }
            }
            Rect contentBounds = SiCWpfTools.GetContentBounds(visual);
            // A null target means the result is in the coordinate space of source.
            if (target == null)
            {
                target = source;
            }
            Rect result;
            // TransformToAncestor requires target to be an ancestor of the chosen visual and
            // throws otherwise. When the chosen visual is the target itself, no transform is
            // needed and the local bounds are returned as they are.
            if (visual != target)
            {
                result = visual.TransformToAncestor(target).TransformBounds(contentBounds);
            }
            else
            {
                result = contentBounds;
            }
            return result;
        }
    }
}
