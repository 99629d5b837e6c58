namespace VelleVan.Consts
{
    /// <summary>
    /// How the items of an acquisition area are selected.
    /// </summary>
    public enum SiEAreaSelectionType
    {
        SEAST_Multi,
        SEAST_AsOneDefectOccurrence
    }
}
