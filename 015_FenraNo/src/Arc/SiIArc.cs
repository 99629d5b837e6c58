namespace FenraNo.Arc
{
    /// <summary>
    /// An element placed on an arc by SiCArcPanel.
    /// </summary>
    public interface SiIArc
    {
        SiEArcPosition DefaultArcPosition { get; }

        void UpdateActualArcSegment();
    }
}
