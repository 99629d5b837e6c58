namespace FenraNo.CustomControls
{
    /// <summary>
    /// Designer categories of the dependency properties of this library.
    /// </summary>
    public static class DependencyPropertyCategory
    {
        public const string Evvovik = ControlInfoManager.EVVOVIK_CATEGORY_NAME;
    }
}
