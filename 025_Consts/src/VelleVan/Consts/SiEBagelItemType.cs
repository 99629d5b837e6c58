namespace VelleVan.Consts
{
    /// <summary>
    /// Art eines Bagel-Elements
    /// </summary>
    public enum SiEBagelItemType
    {
        SiCOMMON_EBIT_NONE,
        SiCOMMON_EBIT_RESET_TABLE,
        SiCOMMON_EBIT_PASTE
    }
}
