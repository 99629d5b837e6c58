namespace FenraNo.CustomControls
{
    /// <summary>
    /// Information about the build of this library.
    /// </summary>
    public static class SiCBuildInfo
    {
        /// <summary>
        /// <c>true</c> in a debug (development) build, where faults shall surface at once.
        /// </summary>
#if DEBUG
        public static readonly bool IsDevelopmentVersion = true;
#else
        public static readonly bool IsDevelopmentVersion = false;
#endif
    }
}
