namespace FenraNo.Geometry2D
{
    using System.Windows.Media;

    /// <summary>
    /// Combines several geometries into one.
    /// </summary>
    public static class SiCGeometryCombiner
    {
        /// <summary>
        /// The geometries combined one after another with the mode (empty for no geometry).
        /// </summary>
        public static Geometry GetCombinedGeometry(GeometryCollection geometries, GeometryCombineMode mode)
        {
            Geometry result = null;
            foreach (var geometry in geometries)
                result = result == null ? geometry : Geometry.Combine(result, geometry, mode, null);
            return result ?? Geometry.Empty;
        }
    }
}
