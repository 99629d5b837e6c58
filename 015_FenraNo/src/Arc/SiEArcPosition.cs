namespace FenraNo.Arc
{
    /// <summary>
    /// How a child of SiCArcPanel is placed.
    /// </summary>
    public enum SiEArcPosition
    {
        Default,
        Ignore,
        Arc,
        Center
    }
}
