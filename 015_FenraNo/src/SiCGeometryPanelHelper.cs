namespace FenraNo
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using FenraNo.Geometry2D;

    /// <summary>
    /// Outline of the laid-out children of a panel.
    /// </summary>
    public static class SiCGeometryPanelHelper
    {
        /// <summary>
        /// The union of the bounds of the visible children that are geometry children (SiCGeometryGrid.IsGeometryChild).
        /// </summary>
        public static Geometry CreateGeometry(Panel panel)
        {
            var geometries = new GeometryCollection();
            foreach (UIElement child in panel.Children)
            {
                if (child == null || child.Visibility != Visibility.Visible || !SiCGeometryGrid.GetIsGeometryChild(child))
                    continue;
                geometries.Add(new RectangleGeometry(new Rect(child.TranslatePoint(new Point(), panel), child.RenderSize)));
            }
            return SiCGeometryCombiner.GetCombinedGeometry(geometries, GeometryCombineMode.Union);
        }
    }
}
