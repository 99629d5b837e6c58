/*
 * A Grid that rebuilds a read-only Geometry at the end of every arrange pass, so other elements
 * can bind to an outline derived from its current layout. After the base Grid has placed its
 * children, ArrangeOverride passes the grid to SiCGeometryPanelHelper.CreateGeometry and stores
 * the result. Children carry the attached IsGeometryChild flag, which defaults to true. Because
 * the flag is registered with AffectsParentArrange, changing it on a child re-runs the parent's
 * arrange and so produces a fresh Geometry.
 */
namespace FenraNo
{
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Controls;
	using System.ComponentModel;

    /// <summary>
    /// Implements a Grid which provides a Geometry. You may use the Geometry property to bind to
    /// </summary>
    public class SiCGeometryGrid : Grid
    {
        /// <summary>
        /// Register dependency property for GeometryPropertyKey.
        /// </summary>
        private static readonly DependencyPropertyKey GeometryPropertyKey =
            DependencyProperty.RegisterReadOnly(
            "Geometry", typeof(Geometry), typeof(SiCGeometryGrid),
            new PropertyMetadata(null));

        /// <summary>
        /// Register dependency property for GeometryProperty.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
            GeometryPropertyKey.DependencyProperty;

        /// <summary>
        /// Backed by the read-only key, so only this class can assign it. Bindings and outside code
        /// can only read the value, which stays null until the first arrange.
        /// </summary>
        public Geometry Geometry
        {
            get
            {
                return (Geometry)GetValue(GeometryPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(GeometryPropertyKey, value);
            }
        }

        /// <summary>
        /// These attributes let designers offer IsGeometryChild as an attached property on the
        /// children of this grid.
        /// </summary>
        [Description("Zeigt an ob dieses Element für das übergeordnete Panel zur Geometrie-Berechnung berücksichtigt wird.")]
        [Category("Layout")]
        [AttachedPropertyBrowsableForChildren()]
        [DisplayName("IsGeometryChild")]
        public static bool GetIsGeometryChild(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsGeometryChildProperty);
        }

        public static void SetIsGeometryChild(DependencyObject obj, bool value)
        {
            obj.SetValue(IsGeometryChildProperty, value);
        }

        /// <summary>
        /// Arranges the child elements and updates the Geometry afterwards.
        /// </summary>
        /// <param name="arrangeSize">The size that this object should use to arrange its child elements.</param>
        /// <returns>The actual size used.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // The base arrange runs first so the children have their final positions before the
            // geometry is built. The size the base returns is passed on unchanged.
            Size size = base.ArrangeOverride(arrangeSize);
            Geometry = SiCGeometryPanelHelper.CreateGeometry(this);
            return size;
        }

        /// <summary>
        /// Register dependency property for IsGeometryChild.
        /// </summary>
        public static readonly DependencyProperty IsGeometryChildProperty =
            DependencyProperty.RegisterAttached("IsGeometryChild", typeof(bool), typeof(SiCGeometryGrid),
                 new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsParentArrange));
    }
}
