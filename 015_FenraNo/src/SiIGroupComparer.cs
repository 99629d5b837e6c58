namespace FenraNo
{
    /// <summary>
    /// Decides whether two items belong to one group on a grouping level.
    /// </summary>
    public interface SiIGroupComparer
    {
        /// <summary>
        /// null when the items are not in one group on this level, else their order inside it.
        /// </summary>
        int? CompareGroupItems(object x, object y, int level);
    }
}
