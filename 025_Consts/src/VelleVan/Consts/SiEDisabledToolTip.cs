namespace VelleVan.Consts
{
    /// <summary>
    /// Tooltip of a disabled Bagel item; NONE in a record keeps the view model's tooltip.
    /// </summary>
    public enum SiEDisabledToolTip
    {
        SiCOMMON_EDTT_NONE,
        SiCOMMON_EDTT_MES_PREPROCESS_NOT_COMPLETED,
        SiCOMMON_EDTT_START_PROCESS_STEP
    }
}
