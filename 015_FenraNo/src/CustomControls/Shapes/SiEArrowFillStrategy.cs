namespace FenraNo.CustomControls.Shapes
{
    /// <summary>
    /// Specifies how to fill the arrow.
    /// </summary>
    public enum SiEArrowFillStrategy
    {
        /// <summary>
        /// Nothing is filled at all and no brush will be used to fill in the arrow.
        /// </summary>
        None,

        /// <summary>
        /// A single colored brush will be used to fill in the entire arrow.
        /// </summary>
        Flat,

        /// <summary>
        /// A radial brush will be used to give a sort of glow effect.
        /// </summary>
        RadialGlow
    }
}
