namespace VelleVan.Consts
{
    /// <summary>
    /// Tooltip of a Bagel item; NONE in a record keeps the view model's tooltip.
    /// </summary>
    public enum SiEToolTip
    {
        SiCOMMON_ETT_NONE,
        SiCOMMON_ETT_COMPACT_VIEW,
        SiCOMMON_ETT_MUST_INPUT_VALUE
    }
}
