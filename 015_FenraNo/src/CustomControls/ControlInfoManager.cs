namespace FenraNo.CustomControls
{
    /// <summary>
    /// Names under which the controls of this library show up in a designer.
    /// </summary>
    public static class ControlInfoManager
    {
        public const string EVVOVIK_CATEGORY_NAME = "Evvovik";
    }
}
