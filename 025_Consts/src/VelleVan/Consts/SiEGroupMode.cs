namespace VelleVan.Consts
{
    /// <summary>
    /// How a list item is grouped. IGNORE in a record keeps the view model's mode.
    /// </summary>
    public enum SiEGroupMode
    {
        NONE,
        PINNED,
        HIDDEN,
        IGNORE
    }
}
