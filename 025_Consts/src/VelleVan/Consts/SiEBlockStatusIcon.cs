namespace VelleVan.Consts
{
    /// <summary>
    /// Status icon of a block; UNKNOWN in a record keeps the view model's icon.
    /// </summary>
    public enum SiEBlockStatusIcon
    {
        SiCOMMON_EBST_UNKNOWN,
        SiCOMMON_EBST_NOT_PROCESSED,
        SiCOMMON_EBST_BLOCK_NOT_FINISHED
    }
}
